/*
 * Checks response-time training points and ranks. StartTraining seeds the runtime thresholds and
 * penalties and the player's total and daily points, then builds a training component, unlocks it
 * and refreshes its progress. UpdateDailyProgress is the call under test. The asserts read back
 * the static Game point counters and the training's rank fields, so every test goes through
 * StartTraining first to reset that shared state.
 */
using UnityEngine;
using Xunit;

public class ResponseTimeTests : StateRestoringTest
{
	// Bronze 3, silver 6, gold 9, bonus 12 points; penalties bronze 1, silver 2, gold 3, forfeit 5, bonus 4.
	private static ResponseTimeTraining StartTraining(int total, int daily)
	{
		// The RESPONSE_TIME_TRAINING pref is zeroed before the unlock check, and the progress
		// refresh comes after it, so the rank fields already reflect the seeded total before any
		// game is scored.
		SharedFixture.SyncRuntimes("resp_time,3#6#9#12:1#2#3#5#4");
		UserWrapper.SyncId = "me";
		Game.TotalResponseTimePoints = total;
		Game.DailyResponseTimePoints = daily;
		PlayerPrefs.SetInt("RESPONSE_TIME_TRAINING", 0);
		var training = new GameObject("ResponseTimeTraining").AddComponent<ResponseTimeTraining>();
		training.CheckAndUnlockResponseTimeTraining();
		training.UpdateUserProgress();
		return training;
	}

	/// <summary>
	/// A five-turn game between "me" and the opponent, last played lastPlayedAgo seconds before the
	/// fixture clock. The default of 60 s keeps it far inside the one-day window that the staleness
	/// case crosses with two days.
	/// </summary>
	private static MultiPlayerGame Game1(string opponent = "opp", long lastPlayedAgo = 60) => new MultiPlayerGame
	{
		Player1RefId = "me", Player2RefId = opponent, TurnCount = 5, LastPlayed = SharedFixture.Now - lastPlayedAgo,
	};

	[Fact]
	public void QuickMoveEarnsAPointAndRaisesTheRank()
	{
		// Worked case: 2 points is below bronze (3). One quick move adds 1, giving 3, which
		// reaches bronze, so the rank changes to Speedy with Flashy next and LevelUpdated is set.
		var training = StartTraining(2, 0);

		training.UpdateDailyProgress(Game1(), 0);

		Assert.Equal(3, Game.TotalResponseTimePoints);
		Assert.Equal(1, Game.DailyResponseTimePoints);
		Assert.Equal(ResponseTimeTraining.PlayerLevel.Speedy, training.CurrentLevel);
		Assert.Equal(ResponseTimeTraining.PlayerLevel.Flashy, training.NextLevel);
		Assert.True(training.LevelUpdated);
	}

	[Theory]
	[InlineData(8, 0, -10, -5, 60, "opp", 3, 0)]      // forfeit: the forfeit penalty
	[InlineData(8, 0, 0, 5, 2 * 86400, "opp", 5, 0)]  // a move older than a day: the next level's penalty
	[InlineData(4, 0, -3, 5, 60, "opp", 4, 0)]        // move type -3 earns nothing
	[InlineData(4, 10, 0, 5, 60, "opp", 4, 10)]       // the daily cap is reached
	[InlineData(4, 0, 0, 5, 60, "%BOT%", 4, 0)]       // games against the plain bot never count
	public void PointsFollowMoveTypeForfeitStalenessCapAndBot(int total, int daily, int moveType, int status, long lastPlayedAgo, string opponent, int totalAfter, int dailyAfter)
	{
		// Forfeit case: 8 minus the forfeit penalty 5 leaves 3. Stale case: 8 sits in silver (6),
		// so the next level's penalty, gold's 3, applies and leaves 5. The bot case also sets the
		// game's Bot flag alongside the opponent id.
		var training = StartTraining(total, daily);
		var game = Game1(opponent, lastPlayedAgo);
		game.GameStatus = status;
		if (opponent == "%BOT%") game.Bot = true;

		training.UpdateDailyProgress(game, moveType);

		Assert.Equal(totalAfter, Game.TotalResponseTimePoints);
		Assert.Equal(dailyAfter, Game.DailyResponseTimePoints);
	}

	[Fact]
	public void PointsNeverDropBelowZeroAndTheRankFallsWithThem()
	{
		// 3 points minus the forfeit penalty 5 would be -2, but the total clamps at 0. The drop
		// back to NONE does not count as a level update. The call relies on the default move type.
		var training = StartTraining(3, 0);
		var game = Game1();
		game.GameStatus = -5;

		training.UpdateDailyProgress(game);

		Assert.Equal(0, Game.TotalResponseTimePoints);
		Assert.Equal(ResponseTimeTraining.PlayerLevel.NONE, training.CurrentLevel);
		Assert.False(training.LevelUpdated);
	}

	[Fact]
	public void BadgeLevelFromPointsTopsOutAtSupersonic()
	{
		// With thresholds 3/6/9/12, 2 is under bronze, 6 meets silver exactly, and 50, far above
		// the bonus 12, still maps to the top rank.
		var training = StartTraining(0, 0);

		Assert.Equal(ResponseTimeTraining.PlayerLevel.NONE, training.GetPlayerCurrentLevelFromProgress(2));
		Assert.Equal(ResponseTimeTraining.PlayerLevel.Flashy, training.GetPlayerCurrentLevelFromProgress(6));
		Assert.Equal(ResponseTimeTraining.PlayerLevel.Supersonic, training.GetPlayerCurrentLevelFromProgress(50));
	}
}
