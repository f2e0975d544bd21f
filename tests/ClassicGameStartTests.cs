/*
 * Checks how StartRandomGame picks an opponent from the server's random player list. It skips the
 * player, anyone with an open game and anyone offered within the last fifteen days, and records
 * each pick in PlayerPrefs. When nobody is left, or the player has no bot game yet, a %BOT%
 * opponent is used.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ClassicGameStartTests : AppShellTest
{
	private UIController Controller()
	{
		UserWrapper.SyncId = "me";
		// The player's synced block lists: nobody blocked.
		typeof(Game).GetField("blockedRefids", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new HashSet<string>());
		Game.BlockedByRefids = new HashSet<string>();
		var ad = new GameObject("AdNetwork").AddComponent<AdNetwork>();
		ad.topAdBannerBG = new GameObject("TopBannerBG");
		ad.topAdBannerBG.SetActive(false);
		var ui = AppShellTestScene.SleepingController();
		ui.networkAvailable = true;
		var botGame = new MultiPlayerGame { Player1RefId = "me", Player2RefId = "%BOT%12", GameId = "b1" };
		ui.mlGameList = new List<MultiPlayerGame> { botGame };
		// "ann" already has an open game with the player and is passed over.
		ui.openGameRidMap.Add("ann");
		ui.randomPlayersFromServer = new JSONObject("[{\"r\":\"me\",\"n\":\"Me\",\"fb\":\"\"},{\"r\":\"ann\",\"n\":\"Ann\",\"fb\":\"\"},{\"r\":\"bob\",\"n\":\"Bob\",\"fb\":\"\"},{\"r\":\"cy\",\"n\":\"Cy\",\"fb\":\"\"}]");
		// "bob" was offered three days ago, which keeps him out and leaves "cy" as the only pick.
		PlayerPrefs.SetInt("random_opponent" + "bob", (int)(PSUtil.GetCurrentTimestamp() - 3 * 86400));
		return ui;
	}

	[Fact]
	public void RandomGameSkipsSelfOpenGameAndRecentOpponentsThenFallsBackToABot()
	{
		var ui = Controller();

		ui.StartRandomGame();
		Assert.Equal("cy", GameController.currentGame.Player2RefId);
		Assert.True(PlayerPrefs.HasKey("random_opponentcy"));

		// The first pick was recorded, so "cy" is now recent as well and only a bot remains.
		ui.StartRandomGame();
		Assert.Contains("%BOT%", GameController.currentGame.Player2RefId);
	}

	[Fact]
	public void OpponentOfferedOverFifteenDaysAgoIsOfferedAgain()
	{
		var ui = Controller();
		PlayerPrefs.SetInt("random_opponent" + "bob", (int)(PSUtil.GetCurrentTimestamp() - 16 * 86400));

		ui.StartRandomGame();

		Assert.Equal("bob", GameController.currentGame.Player2RefId);
	}

	[Fact]
	public void PlayerWithoutABotGameYetGetsABot()
	{
		var ui = Controller();
		ui.mlGameList.Clear();

		ui.StartRandomGame();

		Assert.Contains("%BOT%", GameController.currentGame.Player2RefId);
	}

	/// <summary>
	/// currentGame is static; clearing it keeps one test's game from reaching the next.
	/// </summary>
	protected override void PutBack() => GameController.currentGame = null;
}
