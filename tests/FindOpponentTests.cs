using System.Collections.Generic;
using System.Linq;
using Xunit;

public class FindOpponentTests : StateRestoringTest
{
	// refid:name:picture:last active:t:nopg, then (full profiles) elo:case:display:score:games:expected:ngp:avatar.
	private const string Players =
		"me:Me:pic0:100:0:0," +
		"p1:Ann:pic1:100:0:0," +
		"p2:Bob::100:0:0," +
		"p3:::100:0:0," +
		"p4:Cid:pic4:100:0:1:1200:2:3:500:7:250:3:av4";

	private static UIController Scene()
	{
		SharedFixture.FreshSaves();
		UserWrapper.SyncId = "me";
		SharedFixture.SetTotalTurnCount(30);
		FriendsDataManager.fbPlayingFriends.Clear();
		FriendsDataManager.psMutualFriends.Clear();
		GameEvents.OnRealPlayersFetched = null;
		// As loaded with the player's data: nobody blocked.
		SharedFixture.SetStatic(typeof(Game), "blockedRefids", new HashSet<string>());
		SharedFixture.SetStatic(typeof(Game), "blockedByRefids", new HashSet<string>());
		return SharedFixture.UIController();
	}

	[Fact]
	public void DownloadedPlayersFillTheBestMatchList()
	{
		var ui = Scene();
		bool created = false;
		RandomPlayersDataManager.BestMatchListCreated = () => created = true;

		RandomPlayersDataManager.DecodeRandomPlayers(Players);

		var refids = BestMatchScroll.BestMatchList.Select(p => p.GetField("r").str).ToList();
		Assert.True(created);
		Assert.Equal(refids.Count, refids.Distinct().Count());
		Assert.Contains("p1", refids);
		Assert.Contains("p2", refids);
		Assert.Contains("p4", refids);
		Assert.DoesNotContain("me", refids);   // never oneself
		Assert.DoesNotContain("p3", refids);   // neither name nor picture
		Assert.Equal(new[] { "p1", "p2", "p3", "p4" }, ui.randomPlayerRefids.OrderBy(r => r));
		// A full entry also becomes a profile.
		Assert.Equal("Cid", ProfileManager.profileMap["p4"].Name);
	}

	// A full entry with the elite pass start (19 fields) also becomes a profile.
	[Fact]
	public void AnEntryWithTheElitePassStartBecomesAProfile()
	{
		var ui = Scene();

		RandomPlayersDataManager.DecodeRandomPlayers("p5:Dee:pic5:100:0:1:1200:2:3:500:7:250:3:av5:0:ok:Pro:2:1700000000");

		Assert.Equal(new[] { "p5" }, ui.randomPlayerRefids);
		Assert.Equal("Dee", ProfileManager.profileMap["p5"].Name);
	}

	[Fact]
	public void PlayersWithOpenGamesOrBlocksAreNotSuggestedAndTheListIsKeptForTheNextStart()
	{
		var ui = Scene();
		ui.openGameRidMap.Add("p1");
		SharedFixture.SetStatic(typeof(Game), "blockedByRefids", new HashSet<string> { "p4" });
		RandomPlayersDataManager.DecodeRandomPlayers(Players);
		var suggested = BestMatchScroll.BestMatchList.Select(p => p.GetField("r").str).ToList();
		Assert.DoesNotContain("p1", suggested);
		Assert.DoesNotContain("p4", suggested);
		Assert.Contains("p2", suggested);

		ui.randomPlayersFromServer = null;
		RandomPlayersDataManager.LoadRandomPlayersFromLocal();

		Assert.Equal(new[] { "p1", "p2", "p3", "p4" }, ui.randomPlayersFromServer.list.Select(p => p.GetField("r").str).OrderBy(r => r));
	}

	[Theory]
	[InlineData(4 * 86400, true)]   // away over three days: welcome back
	[InlineData(2 * 86400, false)]
	public void WelcomeBackAfterThreeDaysAway(long away, bool welcomed)
	{
		ReturningPlayer.instance = null;
		Game.LastLaunchTime = SharedFixture.Now - away;

		Assert.Equal(welcomed, ReturningPlayer.CheckForReturningPlayer());
	}

	// After a turn on the board against a real opponent, offer to start more games.
	[Theory]
	[InlineData("opp", 4, false, 0, true)]
	[InlineData("opp", 3, false, 0, false)]    // too early
	[InlineData("%BOT%", 6, false, 0, false)]  // a bot game
	[InlineData("opp", 6, true, 0, false)]     // in cooldown
	[InlineData("opp", 6, false, 1, false)]    // a game is waiting for the player's move
	public void StartMoreGamesOffer(string opponent, int turns, bool cooldown, int gamesWaiting, bool offered)
	{
		Scene();
		UIController.ymList = new List<MultiPlayerGame>();
		for (int i = 0; i < gamesWaiting; i++) UIController.ymList.Add(new MultiPlayerGame());
		GameController.currentGame = new MultiPlayerGame { Player1RefId = "me", Player2RefId = opponent };
		GameController.IsStartMoreGamesPopupInCd = cooldown;
		SharedFixture.SetTotalTurnCount(turns);
		Game.Created = (SharedFixture.Now - 5 * 86400).ToString();   // installed days ago: no install-day offer

		Assert.Equal(offered, StartMoreGames.CanShowStartMoreGamesPopup());
		GameController.currentGame = null;
	}
}
