/*
 * Checks how the home controller orders the your-move list and splits open games by who played
 * last. Games are stamped against one shared timestamp that also serves as server time, so their
 * ages are exact.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameListTests : AppShellTest
{
	/// <summary>
	/// Now is read once, so every game's LastPlayed and Game.ServerTime share one reference point.
	/// </summary>
	private static readonly long Now = PSUtil.GetCurrentTimestamp();

	private static MultiPlayerGame Played(string id, long secondsAgo) => new MultiPlayerGame { GameId = id, LastPlayed = Now - secondsAgo };

	/// <summary>
	/// The games are 1 hour, 1 day, 8 days and 20 days old. The 20-day and 8-day games lead, oldest
	/// first. The rest follow newest first, or oldest first under FTUE.
	/// </summary>
	[Theory]
	[InlineData(false, "old,week,hour,day")]
	[InlineData(true, "old,week,day,hour")]
	public void YourMoveListPutsExpiringGamesFirstOldestFirstThenTheRestNewestFirst(bool ftue, string order)
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		Game.ServerTime = Now;
		FTUE.Ftue = ftue;
		var games = new List<MultiPlayerGame> { Played("hour", 3600), Played("week", 8 * 86400), Played("day", 86400), Played("old", 20 * 86400) };

		AppShellTestScene.SleepingController().SortYourMoveList(games);
		// FTUE is cleared before the asserts, so a failed assert does not leave it set for other
		// tests.
		FTUE.Ftue = false;

		Assert.Equal(order, string.Join(",", games.Select(g => g.GameId)));
	}

	[Fact]
	public void OpenGamesSplitIntoYourMoveAndTheirMoveByWhoPlayedLast()
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		Game.ServerTime = Now;
		new GameObject("LocalNotifHandler").AddComponent<LocalNotifHandler>();
		UserWrapper.SyncId = "me";
		MultiPlayerGame Open(string id, string opponent, string lastBy)
		{
			var game = Played(id, 3600);
			game.Player1RefId = "me";
			game.Player2RefId = opponent;
			game.LastPlayedBy = lastBy;
			game.TurnCount = 4;
			return game;
		}
		var ui = AppShellTestScene.SleepingController();
		UIController.ymList = new List<MultiPlayerGame>();
		UIController.tmList = new List<MultiPlayerGame>();
		// g1 was last played by the user, so it is their move. g2 and g3 are the user's move. g2
		// appears twice but is expected once in the list, and every opponent goes into
		// openGameRidMap.
		ui.mlGameList = new List<MultiPlayerGame> { Open("g1", "ann", "me"), Open("g2", "bob", "bob"), Open("g2", "bob", "bob"), Open("g3", "cy", "cy") };

		ui.MakeYmTmLists();

		Assert.Equal(new[] { "g1" }, UIController.tmList.Select(g => g.GameId));
		Assert.Equal(new[] { "g2", "g3" }, UIController.ymList.Select(g => g.GameId).OrderBy(g => g));
		Assert.Subset(ui.openGameRidMap, new HashSet<string> { "ann", "bob", "cy" });
	}
}
