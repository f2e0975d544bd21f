/*
 * EventsDataTests checks the Word Strike rank rewards. EventsAllocationTests builds a profile
 * scene with server time set to now, 50 turns and no event data. It feeds event config rows
 * through HandleDownloadedData, which gives live events and a stored config file. A first
 * leaderboard score brings bots, and a bucket comes in the allocation reply. The last test plays a
 * full Word Strike match from an allocated event and checks the medals stored with the event.
 */
using UnityEngine;
using Xunit;

public class EventsDataTests : GameTest
{
	[Theory]
	[InlineData(1, 100)]
	[InlineData(2, 75)]
	[InlineData(3, 50)]
	[InlineData(10, 25)]
	[InlineData(11, 0)]
	public void RankRewardsFollowTheWordStrikeTable(int rank, int coins)
	{
		// Worked: rank 1 gives 100, 2 gives 75, 3 gives 50, 10 gives 25 and 11 gives 0.
		Assert.Equal(coins, EventsDataManager.GetRewardValue(rank));
	}
}

public class EventsAllocationTests : GameTest
{
	/// <summary>
	/// Taken once per test instance, so the time given to TimeManager and the row times share one
	/// clock.
	/// </summary>
	private readonly long now = PSUtil.GetCurrentTimestamp();

	public EventsAllocationTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		SceneKit.SilentConnection();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		TimeManager.CheckAndUpdateTime(now);
		Game.TotalTurnCount = 50;
		EventsDataManager.ResetEventsData();
		EventsDataManager.EventsMap.Clear();
	}

	/// <summary>
	/// One config row in schema order: eventId, mini_game, st, et, then fixed pcount 20, bot_perc
	/// 50, min_build 0, pay "all" and ttc 0.
	/// </summary>
	private string Row(int id, string game, long start, long end)
	{
		return "[" + id + ",\"" + game + "\"," + start + "," + end + ",20,50,0,\"all\",0]";
	}

	[Fact]
	public void DownloadedConfigGivesLiveEventsAndAScoreGetsALeaderboardBucket()
	{
		EventsDataManager.HandleDownloadedData("{\"version\":3,\"generatedTs\":1,\"schema\":[\"eventId\",\"mini_game\",\"st\",\"et\",\"pcount\",\"bot_perc\",\"min_build\",\"pay\",\"ttc\"]," +
			"\"config\":[" + Row(7, "WORD_STRIKE", now - 3600, now + 3600) + "," + Row(8, "WORD_STRIKE", now - 7200, now - 3600) + "," +
			Row(9, "NO_SUCH_GAME", now - 3600, now + 3600) + "]}");

		// Worked: 7 ran from an hour ago to an hour ahead, so it is live. 8 ended an hour ago, so
		// it is kept but not live. 9 names an unknown game and is dropped.
		Assert.Equal(new[] { 7 }, EventsDataManager.GetLiveEvents().ToArray());
		Assert.True(EventsDataManager.EventsMap.ContainsKey(8));
		Assert.False(EventsDataManager.EventsMap.ContainsKey(9));
		Assert.False(string.IsNullOrEmpty(Util.LoadTextFromFile("eventConfig.cfg", true)));

		// A score given before any allocation fills 10 bots and leaves the bucket id empty.
		EventsDataManager.UpdateUserLeaderboardScoreForEvent(7, 40);
		var data = EventsDataManager.EventDataMap[7];
		Assert.Equal(40, data.LeaderboardScore);
		Assert.Equal(10, data.LeaderboardBots.Count);
		Assert.Equal("", data.LeaderboardBucketId);

		EventsDataManager.ResponseHandler("{\"s\":true,\"c\":\"mgEvents\",\"a\":\"allocateMgEvent\",\"d\":{\"bucketId\":\"wseb_1_7\"}}");

		// The bucket arrives later in the allocateMgEvent reply, and the score is kept.
		Assert.Equal("wseb_1_7", data.LeaderboardBucketId);
		Assert.Equal(40, data.LeaderboardScore);
	}

	// A Word Strike match as the event's play button starts it (the allocation and its reply, the scene's managers'
	// CreateNewGame), played through its four rounds each way with the default runtime (no "mvst"): the end grants
	// a win's medals.
	[Fact]
	public void WordStrikeMatchPlayedToTheEndGrantsTheMedals()
	{
		// A player new to Word Strike: the first match deals the tutorial's rack, which plays BRAVE.
		Game.Reset();
		// The Word Strike screens as the host builds them: the match opens its start screen and ends on the game-over popup.
		AppShellTestScene.StartScreenManager(new[] { typeof(WSGameStartScreen), typeof(WSGameOverScreen) }, (type, go) => Prefabs.Blank(go, type));
		new GameObject("LoadImage").AddComponent<LoadImage>();
		AppShellTestScene.Bundle("popupassetbundle");
		string content = System.IO.Path.Combine(Application.streamingAssetsPath, "contentassetbundle");
		System.IO.Directory.CreateDirectory(content);
		// Only brave and to are in the Word Strike list, written before WarsAssetLoader is created
		// on the main thread.
		System.IO.File.WriteAllText(System.IO.Path.Combine(content, "WordStrikeWordListScriptableObject.asset"), "{\"m_Script\":\"WordStrikeWordListScriptableObject\",\"words\":[\"brave\",\"to\"],\"scores\":[120,10]}");
		System.IO.File.WriteAllText(System.IO.Path.Combine(content, "WordStrikeTileRackScriptableObject.asset"), "{\"m_Script\":\"WordStrikeTileRackScriptableObject\",\"words\":[\"outline\",\"abolish\",\"breathe\",\"created\",\"antlers\",\"bottles\"]}");
		MainThread.Run(() => new GameObject("WarsAssetLoader").AddComponent<WarsAssetLoader>());
		EventsDataManager.HandleDownloadedData("{\"version\":3,\"generatedTs\":1,\"schema\":[\"eventId\",\"mini_game\",\"st\",\"et\",\"pcount\",\"bot_perc\",\"min_build\",\"pay\",\"ttc\"],\"config\":[" + Row(7, "WORD_STRIKE", now - 3600, now + 3600) + "]}");
		// The allocation and its reply happen before the manager is initialised for event 7.
		EventsDataManager.AllocateUser(EventsDataManager.EventsMap[7]);
		EventsDataManager.ResponseHandler("{\"s\":true,\"c\":\"mgEvents\",\"a\":\"allocateMgEvent\",\"d\":{\"bucketId\":\"wseb_1_7\"}}");
		new GameObject("Managers").AddComponent<Managers>();
		var manager = WordStrikeManager.Instance;
		manager.InitialiseWsManager(7);
		manager.CreateNewGame();
		var game = manager.CurrentGame;

		for (int row = 0; row < WordStrike.NO_OF_ROUNDS; row++)
		{
			// Each side moves once its moves are worked out in the background, as the board waits for them.
			Assert.True(System.Threading.SpinWait.SpinUntil(game.AreSelfMovesGenerated, Waits.Seconds * 1000), Waits.Seconds + " s passed waiting for the player's moves");
			// false marks the player's turn. The bot's turn with true follows only after the bot
			// manager has picked up this game.
			game.PlayTurn(row, new WordStrikeMove(WordStrikeMoveType.WORD, game.CalculateRowScore("BRAVE", row), "BRAVE", row), false);
			Assert.True(System.Threading.SpinWait.SpinUntil(() => WordStrikeBotMoveManager.instance.gameToPerform == game, Waits.Seconds * 1000), Waits.Seconds + " s passed waiting for the bot's move");
			game.PlayTurn(row, new WordStrikeMove(WordStrikeMoveType.WORD, game.CalculateRowScore("TO", row), "TO", row), true);
		}

		// The match ends completed, and the medal count, 3, is stored as a string under Medals in
		// the event's data.
		Assert.Equal(StateMachine.MiniGameStateMachineManager.GameStates.CompletedState, game.GameStatus);
		Assert.Equal(manager.Medals.ToString(), EventsDataManager.EventDataMap[7].EncodedDataJson.GetField("Medals").str);
		Assert.Equal(3, manager.Medals);
	}
}
