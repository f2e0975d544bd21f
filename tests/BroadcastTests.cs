/*
 * Sends the broadcast data manager server replies built as test JSON, then checks the list it
 * generates and what a bot's reply does to the player's own challenge. Challenge builds one
 * challenge object. The first test sends a batch of challenges as one games reply and reads the
 * generated list. The second sends a single update for a challenge whose game is on the home list,
 * then runs the bot move that the update schedules as a local notification.
 */
using System.Linq;
using Xunit;

public class BroadcastTests : FreshStartTest
{
	static JSONObject Challenge(string id, string player, int created)
	{
		var j = new JSONObject();
		j.AddField("id", id);
		j.AddField("pid", player);
		j.AddField("pname", "Player " + player);
		j.AddField("pfbid", "");
		j.AddField("ppid", 1);
		j.AddField("aws", 20);
		j.AddField("wr", 50);
		j.AddField("st", 1_700_000_000);
		j.AddField("wp", "QUIZ");
		j.AddField("ws", 40);
		j.AddField("ut", "hi");
		j.AddField("cc", created);
		return j;
	}

	[Fact]
	public void ServerChallengesAreListedWithBotsAndWithoutPlayersOwn()
	{
		GameWorld.UI();
		GameWorld.Runtime("bclc,6");
		BroadcastDataManager.Load();
		// The created values are 0, 2 and 1 and the ids are sorted before they are compared, so
		// the check holds whatever order the list gives.
		var games = new JSONObject(new[] { Challenge("g-own", UserWrapper.SyncId, 0), Challenge("g-two", "p1_b", 2), Challenge("g-one", "p1_a", 1) });
		var d = new JSONObject();
		d.AddField("games", GameWorld.Escaped(games));

		BroadcastDataManager.responseHandler(GameWorld.Reply("mpgame", "miniBroadcastGames", d));
		var shown = BroadcastDataManager.GenerateBroadcastGamesList();

		// Seven entries: a leading one that the next line skips, the two other players' challenges
		// and four bot games. The player's own g-own is not among them.
		Assert.Equal(7, shown.Count);
		var real = shown.Skip(1).Where(g => !g.BotGame).Select(g => g.GameId).OrderBy(x => x).ToArray();
		Assert.Equal(new[] { "g-one", "g-two" }, real);
		Assert.Equal(4, shown.Count(g => g != null && g.BotGame));
	}

	// The player's open challenge holds her word; the bot that joins it plays its reply on a copy of that game, and her
	// challenge keeps its board.
	[Fact]
	public void BotJoiningTheOpenChallengeLeavesTheChallengesBoard()
	{
		GameWorld.Dictionary("cat", "at");
		var ui = GameWorld.UI();
		ui.notifPanelComp.imageBlock.AddComponent<QuestPanelProfileImage>();
		SceneKit.SilentConnection();
		GameWorld.Add<BotMoveManager>();
		var mine = new MultiPlayerGame();
		mine.CreateNewGame("mbna", "", "Broadcast");
		// The board gets A and T side by side, and the bot's rack gets a C with the dictionary
		// holding cat and at.
		mine.GridMatrix[7, 7] = 'A';
		mine.GridMatrix[7, 8] = 'T';
		mine.EncodeGrid();
		// A snapshot of the encoded board, taken before any reply arrives, for the final
		// comparison.
		string board = mine.Grid;
		mine.BotRack = "CQQQQQQ";
		mine.LastPlayedBy = UserWrapper.SyncId;
		ui.mlGameList.Add(mine);
		var d = new JSONObject();
		d.AddField("game", GameWorld.Escaped(Challenge(mine.GameId, UserWrapper.SyncId, 0)));
		BroadcastDataManager.responseHandler(GameWorld.Reply("mpgame", "updateMiniBroadcastData", d));
		// Single also asserts that exactly one bot-move notification was scheduled.
		string notif = LocalNotifHandler.instance.LocalNotifInfo.Single(n => n.Value.Contains("BROADCAST_BOT_MOVE")).Value;

		LocalNotifHandler.instance.HandleLocalNotifWithData(notif);

		Assert.Equal('A', mine.GridMatrix[7, 7]);
		// The grid is encoded again so the whole board, not just one cell, is compared with the
		// snapshot.
		mine.EncodeGrid();
		Assert.Equal(board, mine.Grid);
	}
}
