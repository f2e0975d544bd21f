/*
 * Opens the daily login claim popup for a three-day coin streak. It checks the streak line, the
 * reward quantity from the manager's rewards table, and the watch-to-earn offer of 40 coins.
 * Pressing watch-to-earn closes the popup, toasts the coins and adds them. A second success
 * callback arriving later adds nothing more.
 */
using System.Reflection;
using UnityEngine;
using WELREREN;
using Xunit;

// The daily login reward claim popup: the streak's reward shown, and watch-to-earn coins for a watched video.
public class DailyLoginClaimTests : FreshStartTest
{
	[Fact]
	public void ClaimPopupShowsTheStreakRewardAndAWatchedVideoGrantsItsCoinsOnce()
	{
		var ads = GameWorld.AdNetwork(1);
		GameWorld.ServerTime(1_700_049_600);
		GameWorld.Runtime("dbca,100", "dbic,20");
		// Clearing the private singleton makes Instance build a fresh manager under the server
		// time and runtime values set just above.
		typeof(DailyLoginRewardsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Assert.NotNull(DailyLoginRewardsManager.Instance);   // the player's login rewards, set up as at the game's start
		SceneKit.Sound();
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		GameWorld.Bundle("common");
		// The toaster prefab is registered so the coin toast can be created and its text read.
		AssetBundle.RegisterPrefab("CoinToaster", g => { g.AddComponent<RectTransform>(); g.AddComponent<CanvasGroup>(); GameWorld.Wire(g.AddComponent<CoinToaster>()); });

		// Kept inactive while its text and image fields are assigned, then activated.
		var go = new GameObject("DlrClaimPopup", typeof(RectTransform));
		go.SetActive(false);
		var popup = go.AddComponent<DlrClaimPopup>();
		GameWorld.Wire(popup);
		foreach (var f in new[] { "streakText", "rewardQty", "w2eCTAText", "subsDisplayText" })
			GameWorld.Set(popup, f, GameWorld.Add<WELRERENText>(go, f));
		foreach (var f in new[] { "rewardArt", "subsDisplayArt", "banner" })
			GameWorld.Set(popup, f, GameWorld.Add<WELRERENImage>(go, f));
		go.SetActive(true);
		bool closed = false;
		var data = new DlrClaimPopup.DlrClaimPopupData { streakDays = 3, w2ECoinQty = 40, rewardType = DailyLoginRewardType.COIN, onPopupClose = () => closed = true };

		popup.Initialize(data);

		Assert.Equal("You are on a 3-day streak!", ((WELRERENText)GameWorld.Get(popup, "streakText")).text);
		Assert.Equal(DailyLoginRewardsManager.rewardsData[3].RewardCount.ToString(), ((WELRERENText)GameWorld.Get(popup, "rewardQty")).text);
		Assert.Contains("40", ((WELRERENText)GameWorld.Get(popup, "w2eCTAText")).text);

		int cash = Economy.TotalCash;
		popup.W2ECtaPressed();
		FrameLoop.Run(60);
		AdNetwork.rewardedVideoWatchSuccessful?.Invoke();   // a late second success from the ad network

		Assert.True(closed);
		Assert.Equal("You earned 40 coins!", CoinToaster.instance.toasterText.text);
		Assert.Equal(cash + 40, Economy.TotalCash);
	}
}
