using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameListTests : GameTest
{
	private const long Now = 1_700_000_000;

	private static MultiPlayerGame Played(string id, long secondsAgo) => new MultiPlayerGame { GameId = id, LastPlayed = Now - secondsAgo };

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
		FTUE.Ftue = false;

		Assert.Equal(order, string.Join(",", games.Select(g => g.GameId)));
	}
}
