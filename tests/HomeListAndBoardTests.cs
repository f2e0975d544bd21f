using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A returning player's boards and home list from the host's start with the servers' stand-in: a board opened from a
/// panel of the home list, a reply between two players' devices, and the home list's popups on a later return.
/// </summary>
public class HomeListAndBoardTests : StateRestoringTest
{
	// Ann, back a day after her last launch, taps bob's panel: the board that opens takes a rack tile dragged onto its
	// centre at once.
	[Fact]
	public void ABoardOpenedFromTheHomeListTakesADragAtOnce()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Start(0, "the home list", StartTests.Home);
		exceptions += OpenBoard(StartTests.GameWith("bob"));
		var tile = GameController.data.UITiles[0].GetComponent<UITile>();
		Pointer.Drag(tile.gameObject, GameController.data.BoardSlots[7 * 15 + 7].transform.position);

		Assert.True(exceptions == "", exceptions);
		Assert.True(tile.IsPlaced);
	}

	// Ann opens bob's board and comes back by the back key: the home list's loading overlay, put on by the list's start, is
	// off once the list shows, and a second (60 frames) later.
	[Fact]
	public void BackOnTheHomeListFromABoardTheLoadingOverlayIsOff()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Start(0, "the home list", StartTests.Home);
		exceptions += OpenBoard(StartTests.GameWith("bob"));
		exceptions += StartTests.Escape("the home list", StartTests.Home);
		int frames = 0;
		exceptions += StartTests.RunFrames("60 frames on the home list", () => ++frames == 60);

		Assert.True(exceptions == "", exceptions);
		Assert.False(UIController.instance.loadingIconScreen.activeSelf);
	}

	// Ann plays the first move of her game with bob; bob's device, started next, takes it from his home list and replies a
	// second later (the servers' times are whole seconds); Ann's device, started again, has the reply on her home list:
	// her turn, turn 2; the board she opens shows it.
	[Fact]
	public void AReplyReachesTheOtherPlayersHomeList()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string ann = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
		StartTests.SaveReturningPlayer(0, ("bob", g => { }));
		string exceptions = StartTests.RunStart("the home list and Firebase", () => StartTests.Home() && FirebaseDynamicLink.firebaseInitialized);
		var game = StartTests.GameWith("bob");
		exceptions += Play(game);
		exceptions += StartTests.RunFrames("ann's move sent", () => !game.GameId.Contains("nogid") && !game.IsDirty);

		Device(Path.Combine(Folder, "bob"));
		Game.Reset();
		UserWrapper.PsId = UserWrapper.SyncId = "bob";
		UserWrapper.Name = "Bob Ray";
		UserWrapper.SaveUserData();
		Game.SaveGameData();
		PlayerPrefs.SetInt("FIRST_LAUNCH", 1);
		exceptions += StartTests.RunStart("the game's panel on bob's home list", () => MpGameList.instance != null && MpGameList.instance.HomePanelMap.ContainsKey(game.GameId));
		var bobs = UIController.ymList.Find(g => g.GameId == game.GameId);
		System.Threading.Thread.Sleep(1000);
		exceptions += Play(bobs);
		exceptions += StartTests.RunFrames("bob's reply sent", () => bobs.TurnCount == 2 && !bobs.IsDirty);

		Device(ann);
		exceptions += StartTests.RunStart("the game on a your-move panel on ann's home list", () => MpGameList.instance != null
			&& MpGameList.instance.HomePanelMap.TryGetValue(game.GameId, out var panel) && panel.GetComponent<YourMovePanel>() != null);
		exceptions += OpenBoard(StartTests.GameWith("bob"));

		Assert.True(exceptions == "", exceptions);
		Assert.Contains(UIController.ymList, g => g.GameId == game.GameId && g.TurnCount == 2);
		// Her first board after the start shows his reply, with no bot thinking.
		Assert.StartsWith("bob played ", GameBoardTopHUD.instance.lastPlayedWordText.text);
		Assert.False(GameBoardTopHUD.instance.thinkingIndicator.activeSelf);
	}

	// Ann, past 80 turns, meets the broadcast tutorial on the home list at the start. She closes it, opens a board and
	// comes back: the list, shown a second time, still shows its popups, here the invite popup, within two seconds (120
	// frames).
	[Fact]
	public void TheHomeListShownASecondTimeStillShowsItsPopups()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// A popup an earlier test showed in this process does not hold this list's popups back.
		PSScreenManager.lastPopupSeenAt = 0;
		string exceptions = Start(81, "the broadcast tutorial", () => PSScreenManager.IsTopBaseScreenOfType(typeof(BroadcastFtue)) && GameWorld.Shown(PSScreenManager.GetTopMostBaseScreen()));
		exceptions += StartTests.Escape("the home list", () => PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)));
		exceptions += OpenBoard(StartTests.GameWith("bob"));
		int frames = 0;
		exceptions += StartTests.Escape("the invite popup or 120 frames", () => PSScreenManager.IsTopBaseScreenOfType(typeof(MysteryBoxDescPopup)) || ++frames == 120);

		Assert.True(exceptions == "", exceptions);
		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(MysteryBoxDescPopup)), "120 frames passed waiting for the invite popup");
	}

	// Ann starts a game with the smart bot by taps (the bottom bar's create, the create screen's solo) and leaves its board
	// by the back key while its start animation runs: bob's panel on the home list then opens his board.
	[Fact]
	public void ABoardLeftInItsStartAnimationLetsTheNextBoardOpen()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer();
		Pointer.Press(UnityEngine.Object.FindObjectOfType<BottomButtonPanel>().transform.Find("createButton").gameObject);
		exceptions += StartTests.RunFrames("the create screen", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)));
		Pointer.Press(UnityEngine.Object.FindObjectOfType<CreateScreen>().transform.Find("SoloBotClicked").gameObject);
		exceptions += StartTests.RunFrames("the board in its start animation", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) && GameStartScreen.gameStartAnimInProgress);
		exceptions += StartTests.Escape("the home list", StartTests.Home);
		exceptions += OpenBoard(StartTests.GameWith("bob"));

		Assert.True(exceptions == "", exceptions);
		Assert.Equal("bob", GameController.currentGame.GetOpponentRefId());
	}

	// Ann's home list shows her best matches: a player's card shows the player's first name, and a tap on its play opens the
	// best-match carousel.
	[Fact]
	public void ABestMatchCardShowsItsPlayerAndItsPlayOpensTheCarousel()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Start(0, "the home list", StartTests.Home);
		var card = MpGameList.instance.bestMatchContainer.GetComponentsInChildren<BestMatchPanel>().First(p => p.Index != ContactManager.instance.contactIndex);
		card.playButton.onClick.Invoke();
		exceptions += StartTests.RunFrames("the best-match carousel", () => PSScreenManager.IsTopBaseScreenOfType(typeof(BestMatchCarouselPopup)));

		Assert.True(exceptions == "", exceptions);
		Assert.Equal(Util.getFirstName(BestMatchScroll.BestMatchList[card.Index].GetField("n").str, true), card.title.text);
	}

	// Ann with the given turns (and games, as SaveReturningPlayer makes them), last launched yesterday, past the tutorial, started
	// until done, what is waited for.
	internal static string Start(int turns, string waitedFor, Func<bool> done, params (string opponent, Action<MultiPlayerGame> set)[] games)
	{
		StartTests.SaveReturningPlayer(turns, games);
		Game.LastLaunchTime = PSUtil.GetCurrentTimestamp() - 86400;
		Game.SaveGameData();
		PlayerPrefs.SetInt("FTUE", 1);
		return StartTests.RunStart(waitedFor, done);
	}

	// A tap on the game's panel of the home list, once it shows, then frames until its board is up and takes input; answers
	// the exceptions logged.
	internal static string OpenBoard(MultiPlayerGame game)
	{
		string exceptions = StartTests.RunFrames("the game's panel shown", () => MpGameList.instance.HomePanelMap.TryGetValue(game.GameId, out var panel) && panel.activeInHierarchy);
		Pointer.Press(((Button)GameWorld.Get(MpGameList.instance.HomePanelMap[game.GameId].GetComponent<YourMovePanel>(), "button")).gameObject);
		return exceptions + StartTests.RunFrames("the board taking input", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) && GameController.data.UITiles.Count > 0
			&& UIController.instance.eventSystem.activeSelf && GameWorld.Shown(PSScreenManager.GetTopMostTweenedScreen()));
	}

	// Opens the game's board from its panel and plays a move the game's own search found (one which picks, if given).
	internal static string Play(MultiPlayerGame game, Func<Move, bool> which = null)
	{
		string exceptions = OpenBoard(game);
		exceptions += StartTests.RunFrames("the board's moves found", () => !game.IsBackgroundWorkerRunnning && game.MovesComputedForTurn == game.TurnCount && game.PossibleMoves.Count > 0);
		StartTests.Move(game, which);
		return exceptions;
	}

	// The app goes to the background and this process becomes the device whose folder is given: what a new process would
	// not hold (the frame loop's objects, the cached save folder, the open games' record) is let go.
	internal static void Device(string folder)
	{
		FrameLoop.SendPause(true);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		FrameLoop.Reset();
		typeof(Util).GetField("persistentDataPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");
		IntentReceiver.internalPath = string.Empty;
		typeof(OpenGames).GetField("openGames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}
}
