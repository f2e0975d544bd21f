using System.Collections.Generic;
using System.Linq;
using Xunit;

// The best-match list behind the carousel: slots the server's players leave
// free are filled with numbered bots, never the bare smart bot "%BOT%".
public class BestMatchBotFillTests : Part5Test
{
	[Fact]
	public void FreeBestMatchSlotsAreFilledWithDistinctNumberedBots()
	{
		Part5Fixture.FreshSaves();
		UserWrapper.SyncId = "me";
		Part5Fixture.SetTotalTurnCount(30);
		FriendsDataManager.fbPlayingFriends.Clear();
		FriendsDataManager.psMutualFriends.Clear();
		GameEvents.OnRealPlayersFetched = null;
		Part5Fixture.SetStatic(typeof(Game), "blockedRefids", new HashSet<string>());
		Part5Fixture.SetStatic(typeof(Game), "blockedByRefids", new HashSet<string> { "%BOT%_3" });
		Part5Fixture.UIController();

		RandomPlayersDataManager.DecodeRandomPlayers("p1:Ann:pic1:100:0:0,p2:Bob:pic2:100:0:0");

		var refids = BestMatchScroll.BestMatchList.Select(p => p.GetField("r").str).ToList();
		var bots = refids.Where(r => r.StartsWith("%BOT%")).ToList();
		Assert.Equal(31, refids.Count);
		Assert.Equal(29, bots.Count);
		Assert.Equal(bots.Count, bots.Distinct().Count());
		Assert.All(bots, r => Assert.Matches(@"^%BOT%_\d+$", r));
		Assert.DoesNotContain("%BOT%_3", bots);   // a bot that blocked the player is not surfaced
		Assert.Contains("p1", refids);
	}
}
