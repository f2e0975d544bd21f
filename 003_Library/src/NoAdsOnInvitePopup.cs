/*
 * Popup offering ad-free days for inviting someone, showing Runtime.NoAdsDayCount in its text and
 * logging view, close and invite counters. PostShow pauses the game and turns the camera off, and
 * DoBeforeHide reverses both, so the two stay paired. Each button updates the invite popup
 * cooldown, passing true on invite and false on close.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;

public class NoAdsOnInvitePopup : PopupScreen
{
	[SerializeField] GameObject panel;
	[SerializeField] WELRERENText dayText;
	private string DAY_TEXT = "For %qty% days";
	[SerializeField] GameObject getPositionY;
	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(this.panel, null);
	}
	public override BaseScreen Initialize(params object[] parameters)
	{
		dayText.text = DAY_TEXT.Replace("%qty%", Runtime.NoAdsDayCount.ToString());
		Track.TrackCounter("dialog", "", "", "ads_free", "view", "", "", "", "");


		return base.Initialize(parameters);
	}
	public override void PostShow()
	{
		if (GameController.data != null)
		{
			GameController.data.paused = true;
			GameController.data.ToggleCamera(false);
		}
		// Records when the popup was last seen: the current day number, plus a zeroed count of ads
		// since then.
		LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo = Game.DauDays;
		LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup = 0;
	}
	public void CloseButtonClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "ads_free", "close", "", "", "", "");
		LocalSessionDataManager.UpdateNoAdsInvitePopupCooldown(false);
		if (GameBoardBottomHUD.instance != null)
		{
			float x = GameBoardBottomHUD.instance.nextGamePositionFromCenter();
			// The target is the HUD's next-game x and this marker's y plus 70; the panel shrinks
			// to one-eighth scale toward it, then fades out before hiding.
			Vector2 newPos = new Vector2(x, getPositionY.transform.localPosition.y + 70);
			panel.transform.DOLocalMove(newPos, 0.5f);
			panel.transform.DOScale(Vector3.one * 0.125f, 0.5f).OnComplete(() =>
			{
				panel.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
				{
					CheckHide();
				});
			});
		}
		else
		{
			AnimationManager.Style.CloseSlideupPopupNew(this.panel, null);
		}
	}
	public void InviteNowClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "ads_free", "invite", "", "", "", "");
		LocalSessionDataManager.UpdateNoAdsInvitePopupCooldown(true);
		// Without a connection only a notification is shown and the popup stays open, even though
		// the cooldown was already updated.
		if (!UIController.instance.CheckForInternet(false))
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
		}
		else
		{
			CheckHide();
			UIController.instance.CheckAndDisableGameBoard();
			UIController.instance.StartInviteGame("ads_free");
		}

	}
	public override void DoBeforeHide()
	{
		if (GameController.data != null)
		{
			GameController.data.paused = false;
			GameController.data.ToggleCamera(true);
		}
	}
}
