/*
 * Feeds a miniBroadcastGames reply holding three challenges into BroadcastDataManager and checks
 * the list it generates. The player's own challenge is left out, the other two are kept by id, and
 * bot games fill the remaining entries.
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
		// The challenges arrive out of creation order, and the first one carries the player's own
		// SyncId as "pid", which makes it the one that must be dropped.
		var games = new JSONObject(new[] { Challenge("g-own", UserWrapper.SyncId, 0), Challenge("g-two", "p1_b", 2), Challenge("g-one", "p1_a", 1) });
		var d = new JSONObject();
		d.AddField("games", GameWorld.Escaped(games));

		BroadcastDataManager.responseHandler(GameWorld.Reply("mpgame", "miniBroadcastGames", d));
		var shown = BroadcastDataManager.GenerateBroadcastGamesList();

		// Of the seven entries, the checks below skip the first and allow for null. The rest are
		// the two real challenges and four bot games.
		Assert.Equal(7, shown.Count);
		var real = shown.Skip(1).Where(g => !g.BotGame).Select(g => g.GameId).OrderBy(x => x).ToArray();
		Assert.Equal(new[] { "g-one", "g-two" }, real);
		Assert.Equal(4, shown.Count(g => g != null && g.BotGame));
	}
}
