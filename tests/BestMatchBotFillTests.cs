using System.Collections.Generic;
using System.Linq;
using Xunit;

// The best-match list behind the carousel: slots the server's players leave
// free are filled with numbered bots, never the bare smart bot "%BOT%".
public class BestMatchBotFillTests : StateRestoringTest
{
	[Fact]
	public void FreeBestMatchSlotsAreFilledWithDistinctNumberedBots()
	{
		SharedFixture.FreshSaves();
		UserWrapper.SyncId = "me";
		SharedFixture.SetTotalTurnCount(30);
		FriendsDataManager.fbPlayingFriends.Clear();
		FriendsDataManager.psMutualFriends.Clear();
		GameEvents.OnRealPlayersFetched = null;
		SharedFixture.SetStatic(typeof(Game), "blockedRefids", new HashSet<string>());
		SharedFixture.SetStatic(typeof(Game), "blockedByRefids", new HashSet<string> { "%BOT%_3" });
		SharedFixture.UIController();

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
