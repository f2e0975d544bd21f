/*
 * Checks what one scored move on the board feeds into: the leaderboard score and booster count,
 * and daily quest progress that survives a save and reload. It also covers the counters the
 * power-up prompts read. Each test restores the shared static state it changed.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>What the player's moves on the board count toward: the leaderboard, the daily quests, the power-up prompts.</summary>
public class BoardProgressTests : GameRulesTest
{
	[Fact]
	public void AScoredMoveRaisesTheLeaderboardScoreAndSpendsABooster()
	{
		long now = PSUtil.GetCurrentTimestamp();
		// The server clock is pinned to now, so a leaderboard running from a day before to a day
		// after is current.
		ServerValues.ServerClock(now);
		Game.TotalTurnCount = 1;
		LeaderboardDataManager.LeaderboardsMap.Clear();
		try
		{
			LeaderboardDataManager.HandleDownloadedData("{\"version\":1,\"schema\":[\"id\",\"st\",\"et\",\"days\",\"name\",\"pcount\",\"bot_perc\"],\"config\":[[7," +
				(now - 86400) + "," + (now + 86400) + ",2,\"Week 7\",10,20]]}");
			// The allocate reply puts the player in leaderboard 7, bucket b7, so the move's score
			// counts toward it.
			LeaderboardDataManager.ResponseHandler("{\"s\":true,\"a\":\"allocateLb\",\"d\":{\"lbId\":\"7\",\"bucketId\":\"b7\"}}");
			Game.AddBoosterPowerups(2);
			NewGame("CATUUUU");
			Place("CAT", 7, 6);
			Assert.True(board.ApplyTurn());

			Assert.Equal(15, Game.LeaderboardScore);   // 10, and half of it again for the booster
			Assert.Equal(1, Game.BoosterCount);
		}
		finally
		{
			LeaderboardDataManager.LeaderboardsMap.Clear();
			LeaderboardDataManager.ResetLeaderboardData();
			Game.SetLeaderboardCurrentBucketId("");
			ServerValues.ClearServerClock();
		}
	}

	[Fact]
	public void AMoveProgressesTheTileQuestAndTheSaveKeepsIt()
	{
		DailyQuestsTests.ForgetQuests();
		// Three daily quests are loaded, and the move must take the tile quest's progress to 3,
		// one for each letter of CAT.
		QuestsWrapper.CurrQuestsDict = new Dictionary<string, QuestConfigData>
		{
			["games"] = new QuestConfigData { Id = "games", QuestType = "dailyWarsStartGame", BucketId = 125, Params = "2", Reward = 1f, Desc = "%value%" },
			["watch"] = new QuestConfigData { Id = "watch", QuestType = "dailyWarsWatchToEarn", BucketId = 126, Params = "1", Reward = 1f, Desc = "%value%" },
			["tiles"] = new QuestConfigData { Id = "tiles", QuestType = "dailyWarsPlayTiles", BucketId = 127, Params = "4:10", Reward = 1f, Desc = "%value%" },
		};
		try
		{
			NewGame("CATUUUU");
			Place("CAT", 7, 6);
			Assert.True(board.ApplyTurn());

			Assert.Equal(3, DailyQuestsManager.GetCurrentDailyQuests()[DailyQuestType.dailyWarsPlayTiles].curProgress);
			Assert.Equal(10, Game.MoveScoresToday);
			Assert.Equal(10, Game.CurrentWeeklyTotalPointsScored);
			Assert.Equal(1, Game.DwPlacedToday);   // the centre square
			UIController.instance.SaveAll();   // what the app does when it pauses
			// The in-memory quests are dropped and read again. Still getting 3 shows that SaveAll
			// wrote the progress.
			DailyQuestsTests.ForgetQuests();
			Assert.Equal(3, DailyQuestsManager.GetCurrentDailyQuests()[DailyQuestType.dailyWarsPlayTiles].curProgress);
		}
		finally
		{
			QuestsWrapper.CurrQuestsDict = new Dictionary<string, QuestConfigData>();
			DailyQuestsTests.ForgetQuests();
		}
	}

	[Fact]
	public void RecallsPowerupUseAndTheTurnPlayedAreCountedForThePrompts()
	{
		// Clearing the cached prompt data makes PowerupPromptsManager.GameData start fresh for
		// this test.
		PrivateFields.SetStatic(typeof(PowerupPromptsManager), "_gameData", null);
		Game.PowerupWordRadarCount = 1;
		NewGame("CATUUUU");
		// Five recalls give a count of 5. Applying the turn resets the count to 0 and records one
		// power-up use for this move, from the word radar.
		for (int i = 0; i < 5; i++) board.RecallButtonClicked();
		Assert.Equal(5, PowerupPromptsManager.RecallShuffleCountInATurn);
		board.WordRadarSelected();
		Place("CAT", 7, 6);
		Assert.True(board.ApplyTurn());

		Assert.Equal(0, PowerupPromptsManager.RecallShuffleCountInATurn);
		Assert.Equal(new List<long> { 1 }, PowerupPromptsManager.GameData.PowerupsUsedInLast50Moves);
		PrivateFields.SetStatic(typeof(PowerupPromptsManager), "_gameData", null);
	}
}
