/*
 * Checks the best-match list refill. Players already in an open game or blocked are swapped for
 * the first server players who are neither and not already listed. The list is returned unchanged
 * when nobody needs swapping.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class HomeScreenTests : ServerValuesTest
{
	private static JSONObject Player(string refId) => new JSONObject("{\"r\":\"" + refId + "\",\"n\":\"" + refId + "\",\"fb\":\"\"}");

	[Fact]
	public void BestMatchPlayersInOpenGamesOrBlockedAreSwappedForTheFirstFreeServerPlayers()
	{
		// p1 has an open game and p3 is blocked. The server order is p2, p1, p4, p5, p6. p2 is
		// already listed and p1 is excluded, so p1 becomes p4 and p3 becomes p5, giving p4, p2,
		// p5.
		var ui = ServerValues.Controller();
		ui.openGameRidMap = new HashSet<string> { "p1" };
		PrivateFields.SetStatic(typeof(Game), "blockedRefids", new HashSet<string> { "p3" });
		ui.randomPlayersFromServer = new JSONObject("[" + string.Join(",", new[] { "p2", "p1", "p4", "p5", "p6" }.Select(r => Player(r).Print(false))) + "]");
		BestMatchScroll.BestMatchList = new List<JSONObject> { Player("p1"), Player("p2"), Player("p3") };

		var list = MpGameList.CheckAndRefillBestMatchList(false);

		Assert.Equal(new[] { "p4", "p2", "p5" }, list.Select(p => p.GetField("r").str));
	}

	[Fact]
	public void BestMatchListIsKeptWhenNobodyNeedsSwapping()
	{
		var ui = ServerValues.Controller();
		ui.randomPlayersFromServer = new JSONObject("[" + Player("p9").Print(false) + "]");
		var before = new List<JSONObject> { Player("p1"), Player("p2") };
		BestMatchScroll.BestMatchList = before;

		// When nothing needs swapping, the very same list instance comes back.
		Assert.Same(before, MpGameList.CheckAndRefillBestMatchList(false));
	}
}
