/*
 * Popup that invites the player to the game's Instagram page, in one of two forms. When
 * InstagramQuestManager reports an open quest with a positive reward, it shows the reward scroll
 * and follow text; otherwise it shows a plain link form. The scroll's active state then tells the
 * click handlers which tracking name to use and whether to mark the quest completed.
 */
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class InstagramPopup : PopupScreen
{
	[SerializeField] GameObject panel;
	[SerializeField] Image blackOverlay;
	[SerializeField] TMP_Text headerText, buttonText, buttonScrollText;
	[SerializeField] GameObject buttonScroll;

	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
	}

	public override void OutroAnimation(System.Action outroCallback)
	{
		// outroCallback runs only once the close tween completes.
		AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() => outroCallback());
	}

	public override void PostShow()
	{
		if (InstagramQuestManager.CanShowReward() && InstagramQuestManager.GetRewardValue() > 0)
		{
			headerText.text = "FOLLOW US ON INSTAGRAM";
			buttonScroll.SetActive(true);
			buttonScrollText.text = "+" + InstagramQuestManager.GetRewardValue().ToString();
			buttonText.text = "Follow now!";
			Track.TrackCounter("dialog", "", "", "ig_follow", "view");
		}
		else
		{
			headerText.text = "CHECK OUT OUR INSTAGRAM";
			buttonScroll.SetActive(false);
			buttonText.text = "@wordwarsgame";
			Track.TrackCounter("dialog", "", "", "ig", "view");
		}
		// Records the view time and count that InstagramQuestManager.CanShowPopup uses for its
		// cooldown.
		InstagramQuestManager.SetPopupViewFields();
	}

	public void InstagramButtonClicked()
	{
		SoundController.data.playTap();
		// Without internet, shows a notice and returns before any tracking, quest update or hide.
		if(!UIController.instance.CheckForInternet(false)) {
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}
		
		if (buttonScroll.activeSelf)
		{
			Track.TrackCounter("dialog", "", "", "ig_follow", "click");
			// The quest is marked completed on click, before the page opens.
			InstagramQuestManager.UpdateInstagramQuestToCompleted();
		}
		else
		{
			Track.TrackCounter("dialog", "", "", "ig", "click");
		}
		
		InstagramQuestManager.OpenWordwarsInstagramPage();
		CheckHide();
	}
	
	public void CloseClicked()
	{
		SoundController.data.playTap();
		if (buttonScroll.activeSelf)
		{
			Track.TrackCounter("dialog", "", "", "ig_follow", "close");
		}
		else
		{
			Track.TrackCounter("dialog", "", "", "ig", "close");
		}
		
		CheckHide();
	}
}
