/*
 * Each time the object is enabled, it shows a contact-book panel if the user is logged in to
 * Facebook, or a Facebook connect panel otherwise. It also handles the connect, contact and invite
 * buttons.
 */
using UnityEngine;

public class LeaderboardNoFriendsObj : MonoBehaviour
{
	[SerializeField] private GameObject fbConncetPanel;
	[SerializeField] private GameObject contactPanel;

	private void OnEnable()
	{
		Init();
	}

	private void Init()
	{
		CheckAndShowFbOrContactPanel();
	}

	private void CheckAndShowFbOrContactPanel()
	{
		// Both panels are hidden first, so exactly one ends up active.
		contactPanel.SetActive(false);
		fbConncetPanel.SetActive(false);
		if (Util.IsFbLoggedIn())
		{
			contactPanel.SetActive(true);
		}
		else
		{
			fbConncetPanel.SetActive(true);
		}
	}

	public void FbConnectButtonClicked()
	{
		SoundController.data.playTap();
		// Without a connection, a no-internet notice is shown instead of starting the login.
		if (!UIController.instance.CheckForInternet(false))
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
		}
		else
		{
			FaceBookInitializer.instance.Login();
		}
	}

	public void ContactButtonClicked()
	{
		SoundController.data.playTap();
		UIController.instance.ContactBookOptionClicked("");
	}

	public void InvitePanelClicked()
	{
		var shareMessage = Library.Strings.DYNAMIC_LINK_TEXT + " " + PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
		Util.OpenNativeShareDialog(shareMessage, "leaderboard");
	}
}
