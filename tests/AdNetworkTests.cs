using UnityEngine;
using Xunit;

public class AdNetworkTests : FreshStartTest
{
	[Theory]
	[InlineData(6, 1, 0L, true)]       // past the unlock turn, banner experiment on, no ad-free days
	[InlineData(5, 1, 0L, false)]      // the unlock turn itself is not past it
	[InlineData(6, 0, 0L, false)]      // banner experiment off
	[InlineData(6, 1, 100L, false)]    // ad-free days still running
	public void BannerShowsOnlyPastUnlockTurnWithExperimentAndNoAdFreeDays(int turns, int experiment, long adFreeDaysLeft, bool shown)
	{
		var ads = GameWorld.AdNetwork(1);
		GameWorld.ServerTime(1_700_000_000);
		GameWorld.Runtime("ad_unlock,5:8");
		GameWorld.Experiment("ads_banner_new", experiment);
		Game.TotalTurnCount = turns;
		Game.AdFreeDaysEndTimestamp = Game.ServerTime + adFreeDaysLeft;
		var home = new GameObject("Home", typeof(RectTransform));
		AdNetwork.curActiveScreen = home;
		ads.topAdBannerBG.SetActive(false);

		ads.CheckAndShowBannerAd(2);   // the home screen: a banner screen

		Assert.Equal(shown, ads.topAdBannerBG.activeSelf);
		Assert.Equal(shown ? -150f : 0f, home.GetComponent<RectTransform>().offsetMax.y);
	}

	[Fact]
	public void WatchedRewardedVideoGrantsTheCallersRewardOnce()
	{
		var ads = GameWorld.AdNetwork(1);
		int grants = 0;
		int seen = LocalSessionDataManager.W2ESeenCount;
		AdNetwork.rewardedVideoWatchSuccessful = null;
		AdNetwork.rewardedVideoWatchSuccessful += () => grants++;

		bool shown = ads.CheckAndShowRewardedVideo();
		FrameLoop.Run(5);

		Assert.True(shown);
		Assert.Equal(1, grants);
		Assert.Null(AdNetwork.rewardedVideoWatchSuccessful);
		Assert.True(LocalSessionDataManager.W2ESeenCount > seen);
	}

	[Theory]
	[InlineData("p1_human", true, true)]     // against a player: after the player's own move
	[InlineData("p1_human", false, false)]
	[InlineData("%BOT%", false, true)]       // against the bot: after the bot's move
	[InlineData("%BOT%", true, false)]
	public void InterstitialFollowsOnlyTheRightMove(string opponent, bool playerMovedLast, bool shown)
	{
		var ads = GameWorld.AdNetwork(1);
		GameWorld.Runtime("ad_unlock,0:2");
		GameWorld.Experiment("ads_interstital_new", 1);
		Game.TotalTurnCount = 50;
		Game.TurnCountSinceLastAd = 50;
		Game.TimeOfLastAd = 0;
		Game.AdFreeDaysEndTimestamp = 0;
		LocalSessionDataManager.RuxFlowsEnabled = false;    // not a returning player's ad-free moves
		GameWorld.Add<GameController>();
		var game = new MultiPlayerGame();
		game.CreateNewGame(opponent, "", "Rival", GRIDTYPE.WxW, false, 0);
		game.LastPlayedBy = playerMovedLast ? game.Player1RefId : game.Player2RefId;
		GameController.currentGame = game;
		try
		{
			ads.RequestInterstitial();
			FrameLoop.Run(60 * 11);

			Assert.Equal(shown, ads.CheckAndShowInterstitialAd());
			Assert.Equal(shown ? 0 : 50, Game.TurnCountSinceLastAd);
		}
		finally { GameController.currentGame = null; }
	}
}
