/*
 * The constructor builds a profile scene, sets the user to me, adds a connection and a
 * UIController, and clears FirebaseDB.initializationNeeded. One test expects InitializeDBRefs to
 * write my last-played game under mpgames_st2/opponent/game id with gi, lp and a positive st,
 * while a bot game stays in OpenGames only. The other writes an opponent's notice into my list and
 * expects lastGameUpdateFetched to equal its st.
 */
using Firebase.Database;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OpenGamesTests : GameTest
{
	public OpenGamesTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		SceneKit.SilentConnection();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		FirebaseDB.initializationNeeded = false;
	}

	private static Dictionary<string, object> Node(string path)
	{
		// The as cast yields null for a node that is not a dictionary.
		return SceneKit.DatabaseNode(path) as Dictionary<string, object>;
	}

	[Fact]
	public void DatabaseStartWritesMyLastMovesToTheOpponentsList()
	{
		var game = new MultiPlayerGame();
		game.CreateNewGame("opp-db", "", "Opponent");
		game.LastPlayedBy = "me";
		var botGame = new MultiPlayerGame();
		botGame.CreateNewGame("%BOT%", "", "Bot");
		botGame.LastPlayedBy = "me";
		UIController.instance.mlGameList.Add(game);
		UIController.instance.mlGameList.Add(botGame);

		FirebaseDB.InitializeDBRefs();

		var written = Node("mpgames_st2/opp-db/" + game.GameId);
		Assert.Equal(game.GameId, written["gi"]);
		Assert.Equal(game.LastPlayed, System.Convert.ToInt64(written["lp"]));
		Assert.True(System.Convert.ToInt64(written["st"]) > 0);
		// A bot's game is kept locally only.
		Assert.Null(Node("mpgames_st2/%BOT%/" + botGame.GameId));
		Assert.Equal(botGame.LastPlayed, OpenGames.getOpenGames().GetLastPlayedForGame(botGame.GameId));
	}

	[Fact]
	public void OpponentsMoveNoticeMovesTheFetchMarkOn()
	{
		var openGames = OpenGames.getOpenGames();
		openGames.subscribeForNewData();
		long before = openGames.lastGameUpdateFetched;

		// The opponent's client writes its move into this player's list.
		var notice = new Dictionary<string, object> { { "gi", "opp_me_g1" }, { "lp", 1700000000L }, { "st", ServerValue.Timestamp } };
		// Wait blocks until the write completes, then two frames pass before the fetch mark is
		// read.
		FirebaseDatabase.DefaultInstance.GetReference("mpgames_st2/me/opp_me_g1").SetValueAsync(notice).Wait();
		FrameLoop.Run(2);

		Assert.True(openGames.lastGameUpdateFetched > before);
		Assert.Equal(System.Convert.ToInt64(Node("mpgames_st2/me/opp_me_g1")["st"]), openGames.lastGameUpdateFetched);
	}
}
