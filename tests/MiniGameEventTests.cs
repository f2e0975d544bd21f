/*
 * Covers MiniGameEvent eligibility and the bot leaderboard kept in MiniGameEventData. Eligibility
 * is judged with 3 turns played against each case's build minimum, turn minimum and payer group.
 * The bot tests move the server clock, which Dispose clears along with the base state.
 */
using System;
using System.Linq;
using Xunit;

public class MiniGameEventTests : ServerValuesTest, IDisposable
{
	public new void Dispose()
	{
		ServerValues.ClearServerClock();
		base.Dispose();
	}

	/// <summary>
	/// Only the first row shows: a minimum version of 1, a need for five turns against three
	/// played, or a payer group that excludes the player each hide the event.
	/// </summary>
	[Theory]
	[InlineData(0, 0, "all", false, true)]
	[InlineData(1, 0, "all", false, false)]
	[InlineData(0, 5, "all", false, false)]
	[InlineData(0, 0, "payer", false, false)]
	[InlineData(0, 0, "non_payer", true, false)]
	public void EventIsShownByBuildTurnsAndPayerGroup(int minVersion, int minTurns, string payer, bool isPayer, bool shown)
	{
		PrivateFields.SetStatic(typeof(Game), "totalTurnCount", 3);
		Game.IsPayer = isPayer;
		long now = PSUtil.GetCurrentTimestamp();

		var ev = new MiniGameEvent(4, "WORD_STRIKE", now - 60, now + 60, 20, 50, minVersion, payer, minTurns);

		Assert.Equal(shown, ev.CanShowEvent());
		Assert.True(ev.IsLive());
		Assert.Equal((int)MiniGameType.WORD_STRIKE, ev.MiniGameId);
	}

	[Fact]
	public void BotsBelowThePlayerCloseTheirShareOfTheGapEachIntervalAndSurviveSaving()
	{
		UserWrapper.SyncId = "me";
		ServerValues.Controller();
		// Under this mini_lb_bot setting, bots stay put until more than 600 s of server time pass,
		// then close half their gap to the player.
		ServerValues.Runtime("mini_lb_bot", "0$600$0.5$0.5");
		long now = PSUtil.GetCurrentTimestamp();
		ServerValues.ServerClock(now);
		var data = new MiniGameEventData(4, "bucket-1");
		data.CreateLeaderboardBotList(10, 20);
		data.UpdateLeaderboardRealPlayers(new[] { "p1:150", "p2:40" });
		data.LeaderboardScore = 100;
		var before = data.LeaderboardBots.ToDictionary(b => b.Key, b => b.Value);
		Assert.Equal(2, before.Count);
		// Two bots and real players at 150 and 40 leave the player's 100 in second place.
		Assert.Equal(2, data.GetUserRank());

		data.CheckAndUpdateLeaderboardBotScores();
		Assert.Equal(before, data.LeaderboardBots);
		ServerValues.ServerClock(now + 601);
		data.CheckAndUpdateLeaderboardBotScores();

		// For example, a bot at 60 moves to 60 + (100 - 60) / 2 = 80.
		foreach (var bot in before) Assert.Equal(bot.Value + (100 - bot.Value) / 2, data.LeaderboardBots[bot.Key]);
		var saved = new MiniGameEventData();
		// Printing and decoding again must keep bots and real players, and p1 at 150 must still
		// sort above the player.
		saved.DecodeJsonObject(new JSONObject(data.GetJsonObject().Print(false)));
		Assert.Equal(data.LeaderboardBots, saved.LeaderboardBots);
		Assert.Equal(data.LeaderboardRealPlayers, saved.LeaderboardRealPlayers);
		Assert.Equal(new[] { "p1", "me" }, saved.GetSortedLeaderboardList().Take(2).Select(e => e.Key));
	}

	[Fact]
	public void ABlockedBotLeavesTheFullBotListOneShortInsteadOfHanging()
	{
		UserWrapper.SyncId = "me";
		ServerValues.Controller();
		string blocked = Constants.GET_BOT_INFO(3)["refid"];
		PrivateFields.SetStatic(typeof(Game), "blockedRefids", new System.Collections.Generic.HashSet<string> { blocked });
		try
		{
			var data = new MiniGameEventData(4, "bucket-1");
			// Runs on a task with a five-second wait, so a fill that never finishes fails the test
			// instead of blocking it.
			var fill = System.Threading.Tasks.Task.Run(() => data.CreateLeaderboardBotList(100, 60));

			Assert.True(fill.Wait(5000), "the bot list was never filled");
			Assert.Equal(55, data.LeaderboardBots.Count);
			Assert.DoesNotContain(blocked, data.LeaderboardBots.Keys);
		}
		finally
		{
			// Reset in finally so the blocked refid never reaches later tests.
			PrivateFields.SetStatic(typeof(Game), "blockedRefids", new System.Collections.Generic.HashSet<string>());
		}
	}
}
