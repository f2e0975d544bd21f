using System.Linq;
using UnityEngine;
using Xunit;

public class FbConnectPromptTests : GameTest
{
	public FbConnectPromptTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		SceneKit.SilentConnection();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		PlayerPrefs.SetString("first_initiate_id", "install-1");
		Game.TotalTurnCount = Runtime.FbPopupUnlockTurnCount;
		Game.FbPopupCount = 0;
		Game.FbPopupMoveIndex = 0;
		Game.PrevFbPopupTime = 0;
		FbLoginPopup.firstTimePopupShown = false;
	}

	private static void OnBoardAgainst(string opponent)
	{
		var game = new MultiPlayerGame();
		game.CreateNewGame(opponent, "", "Opponent");
		GameController.currentGame = game;
	}

	[Fact]
	public void PromptShowsOnceUnlockedAndThenWaitsForMovesAndHours()
	{
		OnBoardAgainst("pal");
		Assert.True(FbLoginPopup.CanShowPopupOnGameboard());

		// As the prompt's PostShow leaves it: shown now, no moves since.
		FbLoginPopup.firstTimePopupShown = true;
		Game.FbPopupCount = 1;
		Game.PrevFbPopupTime = PSUtil.GetCurrentTimestamp();
		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());

		Game.FbPopupMoveIndex = Runtime.FbPopupMoves;
		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());
		Game.PrevFbPopupTime = PSUtil.GetCurrentTimestamp() - Runtime.FbPopupHours * 3600 - 1;
		Assert.True(FbLoginPopup.CanShowPopupOnGameboard());

		Game.FbPopupCount = FbLoginPopup.MAX_POPUP_COUNT;
		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());
	}

	[Theory]
	[InlineData("%BOT%", 0, true)]
	[InlineData("pal", -1, true)]
	[InlineData("pal", 0, false)]
	public void PromptIsNotShownAgainstTheBotBeforeUnlockOrWithoutAnInstallId(string opponent, int turnsShort, bool hasInstallId)
	{
		OnBoardAgainst(opponent);
		Game.TotalTurnCount = Runtime.FbPopupUnlockTurnCount + turnsShort;
		if (!hasInstallId) PlayerPrefs.DeleteKey("first_initiate_id");

		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());
	}
}

/// <summary>The Facebook prompt on the board, from the host's start with the servers' stand-in.</summary>
public class FbConnectPromptOnTheBoardTests : StateRestoringTest
{
	// The day's quests an earlier test left, which this one makes anew, are put back.
	readonly object dailyQuests = GameWorld.Get(typeof(DailyQuestsManager), "dailyQuests");

	protected override void CleanUp() => SharedFixture.SetStatic(typeof(DailyQuestsManager), "dailyQuests", dailyQuests);

	// Ann, 15 turns in, last here yesterday, her prompt due (her first game's id kept, the prompt's moves since played) and the
	// day's quests, made anew once her start is done, all claimed, plays a move on bob's board by taps: the prompt comes up
	// after it, and its later leaves the board playable: it takes a tile.
	[Fact]
	public void ThePromptsLaterAfterAMoveLeavesTheBoardPlayable()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = HomeListAndBoardTests.Start(15, "the home list and Firebase", () => StartTests.Home() && FirebaseDynamicLink.firebaseInitialized);
		PlayerPrefs.SetString("first_initiate_id", StartTests.GameWith("bob").GameId);
		Game.FbPopupMoveIndex = Runtime.FbPopupMoves;
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "dailyQuests", new System.Collections.Generic.Dictionary<DailyQuestType, DailyQuest>());
		foreach (var quest in DailyQuestsManager.GetCurrentDailyQuests().Values) quest.status = DailyQuest.Status.CLAIMED;
		exceptions += HomeListAndBoardTests.Play(StartTests.GameWith("bob"));
		exceptions += StartTests.RunFrames("the Facebook prompt after the move", () => FbLoginPopup.instance != null && FbLoginPopup.instance.gameObject.activeInHierarchy);
		Pointer.Press(FbLoginPopup.instance.transform.Find(nameof(FbLoginPopup.DismissFbPopup)).gameObject);
		exceptions += StartTests.RunFrames("the prompt closed", () => !PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen());
		var tile = GameController.data.UITiles.Select(t => t.GetComponent<UITile>()).First(t => !t.IsPlaced && !t.finished);
		Pointer.Drag(tile.gameObject, GameController.data.BoardSlots.First(s => !s.GetComponent<BoardSlot>().completed).transform.position);

		Assert.True(exceptions == "", exceptions);
		Assert.True(tile.IsPlaced);
	}
}
