/*
 * Header bar for the multiplayer game list: it starts the coin counter each time it is enabled and
 * passes each button press to the parent MpGameListV2, which opens the screens.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MpGameListHeader : MonoBehaviour
{
	public MpGameListV2 parent;

	[SerializeField]
	public CoinsCounterObj coinsCounterObj;

	[SerializeField]
	public GameObject ccpaJewelNotif;

	[SerializeField]
	public GameObject friendsButton;

	private void OnEnable()
	{
		// Runs on every enable, so the counter is set up again whenever the header reappears.
		coinsCounterObj.Init();
	}

	public void ShowProfileScreenButton()
	{
		parent.ShowProfileScreen();
	}

	public void ShowLevelProgressionScreen()
	{
		parent.ShowLevelProgressionScreen();
	}

	public void ShowSettingsPanelButton()
	{
		parent.ShowSettingsPanel();
	}

	public void ShowFriendsScreenButton()
	{
		// Calls ShowFriendListScreen with false.
		parent.ShowFriendListScreen(false);
	}
}
