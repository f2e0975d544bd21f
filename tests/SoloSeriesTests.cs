using UnityEngine;
using Xunit;

/// <summary>The solo series as the board and the game's load and save carry it.</summary>
public class SoloSeriesTests : GameRulesTest
{
	private const string SoloBot = "%SOLOPLAY%1";

	/// <summary>A series at the given level, its game on the board with the player to make the last move.</summary>
	private MultiPlayerGame LastMoveOfASoloGame(int experiment, int level)
	{
		SharedFixture.SetStatic(typeof(SoloPlayManager), "_instance", null);
		SoloPlayManager.ManagerData.SavedExperiment = experiment;
		SoloPlayManager.ManagerData.CurrentLevel = level;
		var game = NewBotGame("CATUUUU", SoloBot);
		BotIdle();
		PutRack(game, "CAT");
		game.Player1Info["wl"] = "1,2,3";   // some turns into the game, as its save holds it
		game.LetterBag = new int[27];
		game.UpdateLettersList();
		board.UpdateGameBoard(game);
		BotIdle();
		return game;
	}

	private void WinIt(MultiPlayerGame game)
	{
		Place("CAT", 7, 6);
		Assert.True(board.ApplyTurn());
		Assert.True(game.GameOver);
		BotIdle();
	}

	[Fact]
	public void WinningASoloGameMovesTheSeriesOnAndGrantsTheLevelsCoinsAfterTheCelebration()
	{
		SharedFixture.SyncRuntimes("smart_bot_level1_coin_reward,25");
		var game = LastMoveOfASoloGame(0, 1);
		int cash = Economy.TotalCash, granted = 0;
		SoloPlayManager.coinsGrantedAction = count => granted = count;

		WinIt(game);
		Assert.Equal(2, SoloPlayManager.ManagerData.CurrentLevel);
		FrameLoop.Run(60 * 6);
		Assert.Equal(cash, Economy.TotalCash);
		GameWorld.RunFramesUntil("the coins granted", 60 * 3, () => granted != 0);

		Assert.Equal(cash + 25, Economy.TotalCash);
		Assert.Equal(25, granted);
	}

	[Theory]
	[InlineData(0, 5, true)]    // five-level series: the fifth win ends it
	[InlineData(1, 5, false)]   // ten-level series goes on
	[InlineData(1, 10, true)]
	public void SeriesLengthFollowsTheSavedExperiment(int experiment, int level, bool completed)
	{
		var game = LastMoveOfASoloGame(experiment, level);
		SoloPlayManager.coinsGrantedAction = null;

		WinIt(game);

		Assert.Equal(completed, SoloPlayManager.IsSoloPlaySeriesCompleted);
		FrameLoop.Run(60 * 9);   // let the delayed level reward land within this test
	}

	[Fact]
	public void AFiveRoundGameEndsWithTheBotsMoveOfTheFifthRound()
	{
		SharedFixture.SetStatic(typeof(SoloPlayManager), "_instance", null);
		SoloPlayManager.ManagerData.CurrentLevel = 1;
		SoloPlayManager.ManagerData.Is5ModeGameplayEnabledForCurrentLevel = true;   // as a game of experiments 1 and 2 starts
		var game = NewBotGame("CATUUUU", SoloBot);
		BotIdle();
		game.TurnCount = 8;   // four rounds played
		Place("CAT", 7, 6);
		Assert.True(board.ApplyTurn());
		Assert.False(game.GameOver);
		BotIdle();
		board.PlayBotMove(null);

		Assert.True(game.GameOver);
		Assert.Equal(GameStatus.WonP1, game.GameStatus);
		Assert.Equal(2, SoloPlayManager.ManagerData.CurrentLevel);
		FrameLoop.Run(60 * 9);   // let the delayed level reward land within this test
	}

	[Fact]
	public void ASeriesIsStartedWithTheRunningExperimentAndKeptWithTheGameData()
	{
		ServerValues.Experiment("solo_series_v2", 2);
		try
		{
			SharedFixture.SetStatic(typeof(SoloPlayManager), "_instance", null);
			Game.SaveGameData();   // game data saved before the series existed
			Assert.True(Game.LoadGameData());
			var data = SoloPlayManager.ManagerData;
			Assert.Equal(2, data.SavedExperiment);
			Assert.Equal(System.DateTime.Now.Date, data.CurrentDayStartTime);
			data.CurrentLevel = 4;
			data.RandomSeed = 77;
			data.OwlPosition = 112;
			data.RoundNo = 3;
			data.OwlCatchStatus = "10:01";
			data.RoundInfoPopupSeen = true;
			Game.SaveGameData();

			SharedFixture.SetStatic(typeof(SoloPlayManager), "_instance", null);
			Assert.True(Game.LoadGameData());
			var loaded = SoloPlayManager.ManagerData;
			Assert.Equal(4, loaded.CurrentLevel);
			Assert.Equal(77, loaded.RandomSeed);
			Assert.Equal(112, loaded.OwlPosition);
			Assert.Equal(3, loaded.RoundNo);
			Assert.Equal("10:01", loaded.OwlCatchStatus);
			Assert.True(loaded.RoundInfoPopupSeen);
			Assert.Equal(2, loaded.SavedExperiment);
		}
		finally
		{
			ServerValues.ExperimentNames.Remove("solo_series_v2");
			((System.Collections.Generic.Dictionary<string, Experiment>)PrivateFields.GetStatic(typeof(ExperimentWrapper), "_experimentsMap")).Remove("solo_series_v2");
		}
	}
}
