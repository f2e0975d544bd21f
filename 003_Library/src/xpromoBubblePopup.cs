/*
 * Shows a cross-promotion popup for another game, with the game and quest ids taken from static
 * fields on BubblePopDataManager. Initialize works out the coin reward, fills in the texts and
 * images, wires the earn button and logs a view. Clicking earn logs the click, hides the popup and
 * records the click with the reward. It then opens the store, or shows a no-internet notice when
 * offline. Whenever the popup is disabled, it asks the data manager to check for install rewards.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class xpromoBubblePopup : PopupScreen
{
	[SerializeField]
	private GameObject panel;

	[SerializeField]
	private WELRERENImage backgroundOverlay;

	[SerializeField]
	private WELRERENText subtitleText;

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Button earnButton;

	[SerializeField]
	private WELRERENImage gameIcon;

	[SerializeField]
	private WELRERENImage gameImage;

	[SerializeField]
	private WELRERENText ribbonText;

	[SerializeField]
	private WELRERENText xpromoText;

	private int rewardCoins = 0;

	public override BaseScreen Initialize(params object[] parameters)
	{
		int gameIdToShow = BubblePopDataManager.gameIdToShow;
		string questIdToShow = BubblePopDataManager.questIdToShow;
		// Must run before the ribbon text is set, because that text reads rewardCoins.
		SetUpReward();
		SetUpXpromoContent(gameIdToShow);
		// The caller must pass at least one parameter, the coins already earned, or indexing
		// fails.
		subtitleText.text = "You earned         %QTY% coins".Replace("%QTY%", parameters[0].ToString());
		ribbonText.text = "Earn\t      %QTY% Coins".Replace("%QTY%", rewardCoins.ToString());
		xpromoText.text = "Install and play " + XpromoUtil.GetPsGameName(gameIdToShow);
		// Clearing first keeps a re-initialized popup from stacking handlers, which would fire one
		// click several times.
		earnButton.onClick.RemoveAllListeners();
		earnButton.onClick.AddListener(delegate
		{
			EarnMoreClickedBubblePopped(gameIdToShow, questIdToShow);
		});
		Track.TrackCounter("dialog", "", "", "bubble_xpromo", "view");
		Track.TrackCounter("xpromo", BubblePopDataManager.questIdToShow, "", "bubble_pop", "view");
		PSPNSkAdNetwork.FetchAdSignatureDelayed(gameIdToShow, PSConstants.SKADNETWORK_CAMPAIGNS.BUBBLE_POP);
		Quests.HitAdjustTracking(new object[2] { 5, gameIdToShow.ToString() });
		return base.Initialize(parameters);
	}

	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, backgroundOverlay);
	}

	/// <summary>
	/// Starts from the third base multiplier and scales it by each condition that applies. For
	/// example, a base of 100 for a payer gives 100 × 0.7 = 70.
	/// </summary>
	private void SetUpReward()
	{
		double num = BubblePopDataManager.PspnBubblePopRewardMultiplier[2];
		if ((float)Game.GetLastTenDauDays() < BubblePopDataManager.PspnBubblePopForLowEngagedUsers && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4) && Game.DaysSinceInstall > 10)
		{
			num *= BubblePopDataManager.PspnBubblePopRewardMultipleForLowEngaged[2];
		}
		if (Game.IsPayer)
		{
			num *= 0.7;
		}
		if (Game.DaysSinceInstall > BubblePopDataManager.PspnBubblePopDxDays && BubblePopDataManager.totalInstalledGames < 2 && (Experiments.BubblePop == 3 || Experiments.BubblePop == 4))
		{
			num *= BubblePopDataManager.PspnBubblePopDxRewardMultiplier;
		}
		// Convert.ToInt32 rounds to the nearest integer, and a .5 goes to the even one, so 70.5
		// gives 70.
		rewardCoins = Convert.ToInt32(num);
	}

	private void SetUpXpromoContent(int gameId)
	{
		// Adds zeroed view and click counters for a game seen for the first time, before its view
		// count is incremented.
		if (!BubblePopDataManager.xpromoGameShowCooldowns.HasField(gameId.ToString()))
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("views", 0);
			jSONObject.AddField("clicks", 0);
			BubblePopDataManager.xpromoGameShowCooldowns.SetField(gameId.ToString(), jSONObject);
		}
		BubblePopDataManager.IncrementGameViewCount(gameId);
		gameIcon.sprite = BubblePopDataManager.gameIcon;
		gameIcon.color = Constants.COLOR_TEXT_WHITE;
		gameImage.sprite = BubblePopDataManager.gameCreative;
		gameImage.color = Constants.COLOR_TEXT_WHITE;
	}

	private void EarnMoreClickedBubblePopped(int gameId, string questId)
	{
		Track.TrackCounter("dialog", "", "", "bubble_xpromo", "click");
		Track.TrackCounter("xpromo", BubblePopDataManager.questIdToShow, "", "bubble_pop", "click");
		SoundController.data.playTap();
		CheckHide();
		// Passes the reward computed in Initialize along with the click.
		BubblePopDataManager.UpdateDataAfterGameClicked(gameId, questId, rewardCoins);
		if (!UIController.instance.CheckForInternet(false))
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
		}
		else
		{
			XpromoUtil.RedirectToStore(gameId, PSConstants.SKADNETWORK_CAMPAIGNS.BUBBLE_POP);
		}
	}

	public void CloseButtonClicked()
	{
		Track.TrackCounter("dialog", "", "", "bubble_xpromo", "close");
		SoundController.data.playTap();
		CheckHide();
	}

	public override void OutroAnimation(Action outroCallback)
	{
		// The caller's callback runs only after the close tween completes.
		AnimationManager.Style.CloseSlideupPopupNew(panel, backgroundOverlay).OnComplete(delegate
		{
			outroCallback();
		});
	}

	private void OnDisable()
	{
		BubblePopDataManager.CheckAndGrantRewardsForXpromoInstall();
	}
}
