/*
 * The constructor fixes the sync id, the runtime values, a turn count of 10 and a server clock of
 * now, and clears any schedule and bucket ids; Dispose clears them again. Config builds a schedule
 * in which leaderboard 7 spans now and leaderboard 8 starts two days later. The tests load it,
 * send allocation replies through ResponseHandler, and move the clock to switch leaderboards.
 */
using System;
using System.Linq;
using Xunit;

public class LeaderboardTests : ServerValuesTest, IDisposable
{
	/// <summary>
	/// Read once per test instance; every schedule time and clock setting is an offset from it, in
	/// seconds (86400 to a day).
	/// </summary>
	private readonly long now = PSUtil.GetCurrentTimestamp();

	public LeaderboardTests()
	{
		UserWrapper.SyncId = "me";
		ServerValues.Runtime("mtulb", "5");
		ServerValues.Experiment("player_level_progression", 0);
		PrivateFields.SetStatic(typeof(Game), "totalTurnCount", 10);
		ServerValues.Controller();
		ServerValues.ServerClock(now);
		LeaderboardDataManager.LeaderboardsMap.Clear();
		LeaderboardDataManager.ResetLeaderboardData();
		Game.SetLeaderboardCurrentBucketId("");
		Game.SetLeaderboardNextBucketId("");
	}

	/// <summary>Leaves no schedule to the next test: a frame tick would make one of its leaderboards current.</summary>
	public new void Dispose()
	{
		LeaderboardDataManager.LeaderboardsMap.Clear();
		LeaderboardDataManager.ResetLeaderboardData();
		ServerValues.ClearServerClock();
		base.Dispose();
	}

	/// <summary>
	/// Rows follow the schema order id, st, et, days, name, pcount, bot_perc; the malformed bad row
	/// must not stop rows 7 and 8 from loading.
	/// </summary>
	private string Config() =>
		"{\"version\":1,\"schema\":[\"id\",\"st\",\"et\",\"days\",\"name\",\"pcount\",\"bot_perc\"],\"config\":[" +
		"[7," + (now - 3 * 86400) + "," + (now + 86400) + ",2,\"Week 7\",10,20]," +
		"[8," + (now + 2 * 86400) + "," + (now + 9 * 86400) + ",5,\"Week 8\",10,20]," +
		"[\"bad\"]]}";

	[Fact]
	public void ScheduleThenBucketForNextWeekBecomesCurrentWithBotsAndRanks()
	{
		LeaderboardDataManager.HandleDownloadedData(Config());

		Assert.Equal(7, LeaderboardDataManager.CurrentLeaderboard.Id);
		// Leaderboard 7 is current but INACTIVE, so the next start time reported is leaderboard
		// 8's st, now plus two days.
		Assert.Equal(LEADERBOARD_STATE.INACTIVE, LeaderboardDataManager.CurrentLeaderboard.State);
		Assert.False(LeaderboardDataManager.IsLeaderBoardActive());
		Assert.Equal(now + 2 * 86400, LeaderboardDataManager.GetNextLeaderboardStartTime());

		// A successful allocateLb for leaderboard 8 only records the next bucket, and nothing can
		// be viewed until 8 starts.
		LeaderboardDataManager.ResponseHandler("{\"s\":true,\"a\":\"allocateLb\",\"d\":{\"lbId\":\"8\",\"bucketId\":\"b8\"}}");
		Assert.Equal("b8", Game.LeaderboardNextBucketId);
		Assert.False(LeaderboardDataManager.CanViewLeaderboard());

		// One minute past 8's start, the check makes 8 current and moves b8 from the next bucket
		// to the current one.
		ServerValues.ServerClock(now + 2 * 86400 + 60);
		LeaderboardDataManager.CheckAndSetCurrentLeaderboard("tasks");

		Assert.Equal(8, LeaderboardDataManager.CurrentLeaderboard.Id);
		Assert.True(LeaderboardDataManager.IsLeaderBoardActive());
		Assert.Equal("b8", Game.LeaderboardCurrentBucketId);
		Assert.True(LeaderboardDataManager.CanShowLbScoreInGameboard());
		Game.SetLeaderboardScore(100, "test");
		var list = LeaderboardDataManager.GetSortedLeaderboardList();
		Assert.Equal(3, list.Count);
		Assert.Equal("me", list[0].Key);
		Assert.Equal(1, LeaderboardDataManager.GetPlayerPosInCurrentLeaderboard());
		// The last-placed entry sits below the player's 100, so adding 200 lifts it above the
		// player, who drops to second.
		LeaderboardDataManager.AddLeaderboardScoreForBot(list[2].Key, 200);
		Assert.Equal(2, LeaderboardDataManager.GetPlayerPosInCurrentLeaderboard());
		Assert.Equal(1, LeaderboardDataManager.GetIntroPopupIndex());
	}

	[Fact]
	public void AllocationForUnknownLeaderboardOrWithoutBucketIsIgnored()
	{
		LeaderboardDataManager.HandleDownloadedData(Config());

		// Three replies that must all be rejected: an id missing from the schedule, an empty
		// bucket, and s false.
		LeaderboardDataManager.ResponseHandler("{\"s\":true,\"a\":\"allocateLb\",\"d\":{\"lbId\":\"99\",\"bucketId\":\"x\"}}");
		LeaderboardDataManager.ResponseHandler("{\"s\":true,\"a\":\"allocateLb\",\"d\":{\"lbId\":\"8\",\"bucketId\":\"\"}}");
		LeaderboardDataManager.ResponseHandler("{\"s\":false,\"a\":\"allocateLb\",\"d\":{\"lbId\":\"8\",\"bucketId\":\"y\"}}");

		Assert.Equal("", Game.LeaderboardNextBucketId);
	}
}
