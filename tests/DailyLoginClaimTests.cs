using System.Reflection;
using UnityEngine;
using WELREREN;
using Xunit;

// The daily login reward claim popup: the streak's reward shown, and watch-to-earn coins for a watched video.
public class DailyLoginClaimTests : Part1Test
{
	[Fact]
	public void ClaimPopupShowsTheStreakRewardAndAWatchedVideoGrantsItsCoinsOnce()
	{
		var ads = Part1World.AdNetwork(1);
		Part1World.ServerTime(1_700_049_600);
		Part1World.Runtime("dbca,100", "dbic,20");
		typeof(DailyLoginRewardsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Assert.NotNull(DailyLoginRewardsManager.Instance);   // the player's login rewards, set up as at the game's start
		Part2Kit.Sound();
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		Part1World.Bundle("common");
		AssetBundle.RegisterPrefab("CoinToaster", g => { g.AddComponent<RectTransform>(); g.AddComponent<CanvasGroup>(); Part1World.Wire(g.AddComponent<CoinToaster>()); });

		var go = new GameObject("DlrClaimPopup", typeof(RectTransform));
		go.SetActive(false);
		var popup = go.AddComponent<DlrClaimPopup>();
		Part1World.Wire(popup);
		foreach (var f in new[] { "streakText", "rewardQty", "w2eCTAText", "subsDisplayText" })
			Part1World.Set(popup, f, Part1World.Add<WELRERENText>(go, f));
		foreach (var f in new[] { "rewardArt", "subsDisplayArt", "banner" })
			Part1World.Set(popup, f, Part1World.Add<WELRERENImage>(go, f));
		go.SetActive(true);
		bool closed = false;
		var data = new DlrClaimPopup.DlrClaimPopupData { streakDays = 3, w2ECoinQty = 40, rewardType = DailyLoginRewardType.COIN, onPopupClose = () => closed = true };

		popup.Initialize(data);

		Assert.Equal("You are on a 3-day streak!", ((WELRERENText)Part1World.Get(popup, "streakText")).text);
		Assert.Equal(DailyLoginRewardsManager.rewardsData[3].RewardCount.ToString(), ((WELRERENText)Part1World.Get(popup, "rewardQty")).text);
		Assert.Contains("40", ((WELRERENText)Part1World.Get(popup, "w2eCTAText")).text);

		int cash = Economy.TotalCash;
		popup.W2ECtaPressed();
		FrameLoop.Run(60);
		AdNetwork.rewardedVideoWatchSuccessful?.Invoke();   // a late second success from the ad network

		Assert.True(closed);
		Assert.Equal("You earned 40 coins!", CoinToaster.instance.toasterText.text);
		Assert.Equal(cash + 40, Economy.TotalCash);
	}
}
