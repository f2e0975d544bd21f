/*
 * Sets up the ad network, runtime values for the turn cooldown and the mini-game multiplier, and a
 * one-word list. It then requests an interstitial and runs 660 frames before asking whether one is
 * shown. Mini-game turns are doubled and added to main-game turns. A shown ad resets the mini-game
 * turn count, while a skipped one leaves it as it was.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The Word Strike interstitial rules (WSAdsManager.CheckAndShowInterstitial).
public class WordStrikeInterstitialTests : FreshStartTest
{
	[Theory]
	[InlineData(3, 4, 0L, true)]     // 3 mini-game turns x2 + 4 main-game turns = 10 reaches the cooldown of 10
	[InlineData(3, 3, 0L, false)]    // 9 falls short
	[InlineData(9, 9, 100L, false)]  // ad-free days still running
	public void InterstitialWeighsMiniGameTurnsAgainstTheCooldown(int wsTurns, int mainTurns, long adFreeDaysLeft, bool shown)
	{
		var ads = GameWorld.AdNetwork(1);
		GameWorld.Runtime("ad_unlock,0:2", "inter_cooldown_turn,10", "minigame_inter_cooldown_multiplier,2");
		GameWorld.Experiment("ads_interstital_new", 1);
		Game.TotalTurnCount = 50;
		Game.TurnCountSinceLastAd = mainTurns;
		// Any positive offset leaves the ad-free period running past the server time, which blocks
		// the ad even at 9 + 9 x 2 = 27 turns.
		Game.AdFreeDaysEndTimestamp = Game.ServerTime + adFreeDaysLeft;
		File.WriteAllText(Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE, "WordStrikeWordListScriptableObject.asset"),
			"{\"m_Script\":\"WordStrikeWordListScriptableObject\",\"words\":[\"brave\"],\"scores\":[120]}");
		var manager = new GameObject("WordStrikeManager").AddComponent<WordStrikeManager>();
		manager.TurnCountSinceLastAd = wsTurns;
		ads.RequestInterstitial();
		FrameLoop.Run(60 * 11);

		Assert.Equal(shown, WSAdsManager.Instance.CheckAndShowInterstitial());
		Assert.Equal(shown ? 0 : wsTurns, manager.TurnCountSinceLastAd);
	}
}
