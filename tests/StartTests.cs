using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start as the player runs it: the host's scenes (the splash, then LoginScene), the scene's controllers,
/// and a new player's first screen, with the game's data from the host's StreamingAssets.
/// </summary>
public class StartTests : GameTest
{
	// Loads the host's scene 0 with the host's data and runs frames until done, what is waited for; done is first asked once
	// the scene has loaded, so that an earlier start's objects do not answer it. A process starts the game once: the store's
	// tables, the runtime, the experiments, the player, her level data, the other players' profiles and when they were last
	// fetched, the boards seen, the word list loaded, a login left waiting on a new guest's name (which holds back the home
	// list's refills), the screen manager's queued actions, the bottom panel, the weekly quests' download, a game start
	// left running and the main atlas of an earlier start in this process are not held against this one.
	internal static string RunStart(string waitedFor, Func<bool> done)
	{
		UIController.isOldUser = false;
		WarsAssetLoader.mainAtlas = null;
		UserWrapper.ResetUser();
		UserWrapper.SyncId = "";
		User.LoginCompleted = true;
		foreach (var table in typeof(IAPManager).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
			(table.GetValue(null) as System.Collections.IDictionary)?.Clear();
		RuntimeWrapper.Reset();
		typeof(LevelProgressionManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		GameboardScreen.GameBoardScreenViewCount = 0;
		ProfileManager.profileMap.Clear();
		ProfileManager.profileDataLoaded = false;
		SharedFixture.SetStatic(typeof(ProfileManager), "lastSyncTime", 0L);
		SharedFixture.SetStatic(typeof(WordListManager), "dictionaryLoaded", false);
		foreach (var synced in new[] { "lastSyncTimeForProfile", "lastSyncStartTimeForProfile" })
			((System.Collections.IDictionary)GameWorld.Get(typeof(ProfileManager), synced)).Clear();
		ExperimentTests.ForgetExperiments();
		typeof(PSScreenManager).GetField("pendingActions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		typeof(UIController).GetField("InitializedBottomPanelOnce", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		typeof(WeeklyQuests).GetField("isBundleLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		GameStartScreen.gameStartAnimInProgress = false;
		Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
		Program.RegisterScenes();
		SceneManager.LoadScene(0);
		int frames = 0;
		return RunFrames(waitedFor, () => frames++ > 0 && done());
	}

	// Runs frames until done (at most Waits.Seconds, as replies come in on their own time) and answers every exception logged; fails
	// there, naming what it waited for, if done does not come.
	internal static string RunFrames(string waitedFor, Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		var console = Console.Out;
		var filter = Debug.unityLogger.filterLogType;
		var log = new StringWriter();
		// A worker's line may be written on its own thread while this one reads the log: both hold its lock.
		var synced = TextWriter.Synchronized(log);
		Console.SetOut(synced);
		bool met = false;
		try
		{
			FrameLoop.Run(int.MaxValue, () => (met = done()) || clock.Elapsed.TotalSeconds > Waits.Seconds);
		}
		finally
		{
			Console.SetOut(console);
			Debug.unityLogger.filterLogType = filter;
		}
		string text;
		lock (synced) text = log.ToString();
		int at = text.IndexOf("[Exception]", StringComparison.Ordinal);
		string exceptions = at < 0 ? "" : text.Substring(at);
		if (!met) Assert.Fail(Waits.Seconds + " s passed waiting for " + waitedFor + " (on top: " + PSScreenManager.GetTopMostBaseScreen()?.GetType().Name + ")\n" + exceptions);
		return exceptions;
	}

	// The game starts once a process, as the player does (its managers fill static tables on Start), so one run
	// checks both the first screen and the start's error path: no server can be reached here, and each request
	// that fails (the clock, the new player's login) brings the player back to the login screen.
	[Fact]
	public void NewPlayerReachesTheLoginScreenAndIsBroughtBackWhenTheServerCannotBeReached()
	{
		int loginShown = 0;
		GameEvents.OnScreenChangedDelegate count = args => { if (PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin))) loginShown++; };
		GameEvents.OnScreenChanged += count;
		string exceptions;
		try
		{
			exceptions = RunStart("the app loaded on the login screen", () => UIController.instance != null && UIController.instance.AppLoaded && loginShown >= 1);
			Assert.True(exceptions == "", exceptions);
			Assert.NotNull(UIController.instance);
			Assert.True(UIController.instance.AppLoaded);
			Assert.False(UIController.isOldUser);
			Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)));
			Assert.True(UnityEngine.Object.FindObjectOfType<FbLogin>().gameObject.activeInHierarchy);

			exceptions = RunFrames("the login screen shown again", () => loginShown >= 2);
		}
		finally { GameEvents.OnScreenChanged -= count; }

		Assert.True(exceptions == "", exceptions);
		Assert.True(loginShown >= 2, "the login screen was shown " + loginShown + " time(s)");
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)));
	}

	// A new guest, with the servers' stand-in: the start's silent login makes her. The game's login chain takes the id
	// (user/login2), syncs the profile, experiments, runtime and game lists, and the login waits only on the name.
	[Fact]
	public void WithTheServersStandInTheStartsSilentLoginMakesANewGuest()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = NewGuest();

		Assert.True(exceptions == "", exceptions);
		Assert.NotEqual("", UserWrapper.PsId);
		Assert.Equal(UserWrapper.PsId, UserWrapper.SyncId);
		Assert.Equal("ng", PlayerPrefs.GetString("user_state"));
		Assert.True(User.GameSyncDone && User.ExpSyncDone && User.OpenGamesSyncDone && User.CompletedGamesSyncDone);
		Assert.True(ExperimentWrapper.ExpLoaded);
		Assert.NotEqual("", RuntimeWrapper.GetRuntimeString("dtf"));
		Assert.Empty(UIController.instance.mlGameList);
		Assert.False(User.LoginCompleted);
		// The login's reset gives the new player the game's start values: five leaderboard boosters.
		Assert.Equal(5, Game.BoosterCount);
	}

	[Fact]
	public void ANewGuestGivesANameByTapsAndTheTutorialOpens()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = NamedGuest();

		Assert.True(exceptions == "", exceptions);
		Assert.Equal("Alice Smith", Game.Name);
		Assert.True(User.LoginCompleted);
		Assert.Equal(1, PlayerPrefs.GetInt("FTUE_MID_RESUME"));
		Assert.False(PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)));
	}

	// The guest, whose device holds the how-to-play tutorial's V3 (how_to_play 0), leaves in the middle of it and starts the
	// game twice more: each start has the tutorial on top, without the home list's hint, which the home list that resumes it
	// would show at the end of the frame that destroys it; no start begins a game for her, as only a player back after three
	// days away gets one.
	[Fact]
	public void AGuestBackMidTutorialHasItOnTopAndNoGameStarted()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = NamedGuest(() => { GameWorld.Experiment("how_to_play", 0); ExperimentWrapper.Save(); });
		for (int start = 0; start < 2; start++)
		{
			FrameLoop.SendPause(true);
			exceptions += RunStart("the tutorial resumed", () => UIController.instance != null && UIController.instance.AppLoaded && Tutorial());
			Assert.IsType<HowToPlayV3>(PSScreenManager.GetTopMostBaseScreen());
			Assert.Null(UnityEngine.Object.FindObjectOfType<HomeFtue>());
		}

		Assert.True(exceptions == "", exceptions);
		Assert.Empty(UIController.instance.mlGameList);
	}

	// Starts a new device, which holds no player's data but what saved saves, until the silent login has made a new guest,
	// who waits on the login screen; answers the exceptions logged.
	static string NewGuest(Action saved = null)
	{
		Game.Reset();
		saved?.Invoke();
		return RunStart("a new guest on the login screen", () => UserWrapper.PsId != "" && User.DataSyncDone && RuntimeWrapper.GetRuntimeString("dtf") != ""
			&& PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)) && PlayerPrefs.GetString("user_state") == "ng");
	}

	// A new guest (on a device with what saved saves), then taps on the login screen's guest button (twice: the first shows
	// the lose-progress warning), a name typed on the keyboard into the guest login popup, which the popup's submit takes
	// once the typing has enabled it, until the game's tutorial opens; answers the exceptions logged.
	static string NamedGuest(Action saved = null)
	{
		string exceptions = NewGuest(saved);
		var guestButton = UnityEngine.Object.FindObjectOfType<FbLogin>().transform.Find("guestLoginButtonAndroid").gameObject;
		Pointer.Press(guestButton);
		Pointer.Press(guestButton);
		exceptions += RunFrames("the guest login popup", () => PSScreenManager.IsTopBaseScreenOfType(typeof(AnonymousLogin)));
		var guest = UnityEngine.Object.FindObjectOfType<AnonymousLogin>();
		exceptions += RunFrames("the name field selected", () => guest.inputfield.Selected);
		var keyboard = Console.In;
		Console.SetIn(new StringReader("Alice Smith"));
		try { exceptions += RunFrames("the name typed and the submit enabled", () => guest.inputfield.text == "Alice Smith" && guest.submitButton.interactable); }
		finally { Console.SetIn(keyboard); }
		Pointer.Press(guest.submitButton.gameObject);
		return exceptions + RunFrames("the login completed and the tutorial", () => User.LoginCompleted && PlayerPrefs.GetInt("FTUE_MID_RESUME") == 1 && Tutorial());
	}

	// One of the tutorial's screens, as the experiments and runtimes pick it, is up.
	static bool Tutorial() => new[] { typeof(HowToPlayV3), typeof(HowToPlayV4), typeof(PickOpponentV2), typeof(FtueListScreen) }.Any(screen => UnityEngine.Object.FindObjectOfType(screen) != null);

	// A new player's first start in a process of its own (the class data as a new process holds it), run past the
	// first profile sync (the sync loop's third run, 25 s in): the game data of a player with no saved profile holds it up.
	[Fact]
	public void NewPlayersStartRunsPastTheFirstProfileSync()
	{
		var start = new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" 1560") { RedirectStandardOutput = true };
		start.Environment["UNITY_STREAMING_ASSETS_PATH"] = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		start.Environment["SERVER_ROOT"] = "http://127.0.0.1:9/";
		start.Environment["DEBUG_CONSOLE"] = "1";
		using var host = System.Diagnostics.Process.Start(start);
		string log = host.StandardOutput.ReadToEnd();
		host.WaitForExit();

		Assert.Contains("ADD method called : BLOCKED", log);
		Assert.DoesNotContain("[Exception]", log);
		Assert.Contains("Host: 1560 frames run.", log);
	}

	// A returning player (a login and two games saved by the game's own saves) opens on the home list, which makes a
	// panel for each game: bob's move is the player's, cy waits on the player's move.
	[Fact]
	public void AReturningPlayerReachesTheHomeListWithItsGamePanels()
	{
		GameObject Panel(string opponent)
		{
			var game = GameWith(opponent);
			return game != null && MpGameList.instance.HomePanelMap.TryGetValue(game.GameId, out var panel) ? panel : null;
		}
		string exceptions = StartAReturningPlayer(0, "bob's and cy's panels", () => Panel("bob") != null && Panel("cy") != null);

		Assert.True(exceptions == "", exceptions);
		Assert.True(UIController.isOldUser);
		Assert.NotNull(Panel("bob").GetComponent<YourMovePanel>());
		Assert.NotNull(Panel("cy").GetComponent<TheirMovePanel>());
	}

	// A returning player's random game by taps: the home list's random, the opponent selector until its clip ends, the game
	// start screen, and the board, which takes a move.
	[Fact]
	public void ARandomGameFromTheHomeListReachesTheBoardThroughTheSelector()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartAReturningPlayer();
		Pointer.Press(UnityEngine.Object.FindObjectOfType<MpGameListV2>().transform.Find("RandomOpponentClick").gameObject);
		exceptions += RunFrames("the board on the player's first turn", () => YourMove(0));
		var game = GameController.currentGame;
		Move(game);

		Assert.True(exceptions == "", exceptions);
		Assert.StartsWith("%BOT%_", game.GetOpponentRefId());
		Assert.Equal(1, game.TurnCount);
	}

	// A returning player's smart bot game by taps, the bottom bar's create and the create screen's solo: after the bot's
	// reply its popup closes as its clip ends, and the board takes the next move.
	[Fact]
	public void AfterTheSmartBotsReplyTheBoardTakesTheNextMove()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartAReturningPlayer();
		Pointer.Press(UnityEngine.Object.FindObjectOfType<BottomButtonPanel>().transform.Find("createButton").gameObject);
		exceptions += RunFrames("the create screen", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)));
		Pointer.Press(UnityEngine.Object.FindObjectOfType<CreateScreen>().transform.Find("SoloBotClicked").gameObject);
		exceptions += RunFrames("the board on the player's first turn", () => YourMove(0));
		var game = GameController.currentGame;
		Move(game);
		exceptions += RunFrames("the board on the player's turn after the bot's reply", () => YourMove(2));
		Move(game);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal("%BOT%", game.GetOpponentRefId());
		Assert.Equal(3, game.TurnCount);
	}

	// The board is up on the player's turn, free to take a move, and the game's own search has found the player's moves.
	internal static bool YourMove(int turn)
	{
		var game = GameController.currentGame;
		return game != null && game.TurnCount == turn && PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) && !GameController.data.paused
			&& UIController.instance.eventSystem.activeSelf
			&& !game.IsBackgroundWorkerRunnning && game.MovesComputedForTurn == turn && game.PossibleMoves.Count > 0;
	}

	// Drags the tiles of a move the search found (one the rack's letters make without a blank, and which picks, if given) and
	// plays it.
	internal static void Move(MultiPlayerGame game, Func<Move, bool> which = null)
	{
		Lay(game, game.PossibleMoves.First(m => (which == null || which(m)) && MadeOf(game, game.Rack, m, false)));
		Pointer.Tap(GameBoardBottomHUD.instance.playButtonEnabled);
		Pointer.Tap(UnityEngine.Object.FindObjectOfType<GameBoardConfirmationDialog>().panel.transform.Find("YesButton").gameObject);
	}

	// Drags the rack's tiles of a move's letters onto its empty cells.
	internal static void Lay(MultiPlayerGame game, Move move)
	{
		var board = GameController.data;
		for (int i = 0; i < move.Word.Length; i++)
			if (!board.IsBoardSlotCompleted(Cell(game, move, i)))
			{
				var tile = board.UITiles.Select(t => t.GetComponent<UITile>()).First(t => t.Letter == char.ToUpper(move.Word[i]).ToString() && !t.IsPlaced && !t.finished);
				Pointer.Drag(tile.gameObject, board.BoardSlots[Cell(game, move, i)].transform.position);
			}
	}

	// The move's letters on the board's empty cells are tiles of the rack, each letter it lacks a blank of it where blanks count.
	internal static bool MadeOf(MultiPlayerGame game, string rack, Move m, bool blanks) => Enumerable.Range(0, m.Word.Length).Where(i => !GameController.data.IsBoardSlotCompleted(Cell(game, m, i)))
		.GroupBy(i => char.ToUpper(m.Word[i])).Sum(g => Math.Max(0, g.Count() - rack.Count(c => c == g.Key))) <= (blanks ? rack.Count(c => c == '*') : 0);

	static int Cell(MultiPlayerGame game, Move m, int i) => (m.X + (m.IsAcross ? 0 : i)) * game.GridDim + m.Y + (m.IsAcross ? i : 0);

	// Starts a returning player with the turns given (and what saved sets saved too) until the home list shows and done, what
	// is waited for, holds; answers the exceptions logged.
	internal static string StartAReturningPlayer(int turns = 0, string waitedFor = null, Func<bool> done = null, Action saved = null)
	{
		SaveReturningPlayer(turns);
		saved?.Invoke();
		Game.SaveGameData();
		return RunStart("the home list" + (done == null ? "" : " and " + waitedFor), () => Home() && (done == null || done()));
	}

	// The player's app closed and started again on her device until done, what is waited for, holds: what a new process would
	// not hold is let go, so that no reply to the last start's requests comes into this one. Answers the exceptions logged.
	internal static string StartAgain(string waitedFor, Func<bool> done)
	{
		HomeListAndBoardTests.Device(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"));
		return RunStart(waitedFor, done);
	}

	// The player's game with the opponent named.
	internal static MultiPlayerGame GameWith(string opponent) => UIController.instance.mlGameList.Find(g => g.GetOpponentRefId() == opponent);

	// The home list is the screen on top, shown.
	internal static bool Home() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)) && GameWorld.Shown(PSScreenManager.GetTopMostTweenedScreen());

	// A returning player, ann, with the given turns played, as the game's own saves leave her: her login, her profile and
	// her open games, each made by CreateNewGame against the opponent named and then set as the action given sets it
	// (by default two: bob's move is hers, cy waits on her).
	internal static MultiPlayerGame[] SaveReturningPlayer(int turns = 0, params (string opponent, Action<MultiPlayerGame> set)[] games)
	{
		if (games.Length == 0) games = new (string, Action<MultiPlayerGame>)[] { ("bob", game => { }), ("cy", game => game.LastPlayedBy = "ann") };
		Game.Reset();
		typeof(Game).GetField("totalTurnCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, turns);
		UserWrapper.PsId = UserWrapper.SyncId = "ann";
		UserWrapper.Name = "Ann Lee";
		UserWrapper.SaveUserData();
		var made = Array.ConvertAll(games, g => { var game = new MultiPlayerGame(); game.CreateNewGame(g.opponent, "", g.opponent); g.set(game); return game; });
		Util.WriteTextToFile("openGames2.dat", PSUtil.ConvertStringListToString(new System.Collections.Generic.List<string>(Array.ConvertAll(made, g => g.GetLocalMultiplayerGameObject().Print())), "[*]"));
		Game.SaveGameData();
		PlayerPrefs.SetInt("FIRST_LAUNCH", 1);
		PlayerPrefs.Save();
		return made;
	}

	// A returning player, three turns into a bot game whose bag is empty and whose board is full from a long game, opens it
	// from its panel and, once the game's search of her moves is over, plays EAT with her E and A: the game goes on while
	// the bot's search, its two blanks tried all over the board's top rows, has found no move yet. So it does after the
	// bot's move, and she ends it with her S. The next-game panel lists her game with bob, where it is her move, and not
	// cy's, which waits on him. Back on the home list, the finished game is on a completed panel.
	[Fact]
	public void AGameFinishedOnTheBoardIsOnACompletedPanelBackHome()
	{
		string id = SaveReturningPlayer(0, ("%BOT%", game => { game.Player1Info["wl"] = "1,2,3"; game.LetterBag = new int[27]; game.UpdateLettersList(); game.Rack = "EAS"; game.BotRack = "RWAZN**";
			game.Grid = "14G$13NO$12TO$8E1DRAW$7PAIR1X1F$1JOB1BEAR1O3O$3ICE2L1POWER$SING1D1EYE2E1U$T8Y2R1M$A4DANCE1MEG$I3T3U2E$D3AVAST1LEFT$4I2H3TOOK$4L1LUSH2U$7N4RAN$"; }),
			("bob", game => { }), ("cy", game => game.LastPlayedBy = "ann"))[0].GameId;
		string exceptions = RunStart("the game's panel on the home list", () => Home() && MpGameList.instance.HomePanelMap.ContainsKey(id));
		((UnityEngine.UI.Button)GameWorld.Get(MpGameList.instance.HomePanelMap[id].GetComponent<YourMovePanel>(), "button")).onClick.Invoke();
		var worker = (System.ComponentModel.BackgroundWorker)GameWorld.Get(BotMoveManager.instance, "bw");
		exceptions += RunFrames("the board on her turn, the search done", () => GameController.currentGame != null && YourMove(GameController.currentGame.TurnCount) && !worker.IsBusy);
		var game = GameController.currentGame;
		int turn = game.TurnCount;
		Move(game, m => m.Word == "eat" && m.X == 10);
		Assert.False(game.GameOver);
		exceptions += RunFrames("the bot's move and her moves found", () => game.GameOver || YourMove(turn + 2));
		FrameLoop.Run(1);   // the game's own check of the end is answered with the search, in the frame after it
		Assert.False(game.GameOver);
		Move(game);
		Assert.True(game.GameOver);
		exceptions += RunFrames("the next-game panel", () => PSScreenManager.IsTopBaseScreenOfType(typeof(NextGamePanel)));
		var listed = UnityEngine.Object.FindObjectOfType<NextGamePanel>().list.GetComponentsInChildren<NextGameUserPanel>().Select(row => row.oppRefId);
		Assert.Contains("bob", listed);
		Assert.DoesNotContain("cy", listed);
		// Back home: the back key first closes the next-game panel and what her moves brought up (a daily quest done, its claim).
		for (var top = PSScreenManager.GetTopMostTweenedScreen().Popups; top.Count > 0; )
		{
			var popup = top[top.Count - 1];
			exceptions += Escape(popup.GetType().Name + " closed", () => !top.Contains(popup));
		}
		exceptions += Escape("the home list", Home);

		Assert.True(exceptions == "", exceptions);
		Assert.Contains(UIController.cmpList, g => g.GameId == id);
		Assert.NotNull(MpGameList.instance.HomePanelMap[id].GetComponent<CompletedGamePanelV2>());
	}

	// Bob's move reaches Ann, a returning player waiting on him in their game on the servers: his device sends it while
	// her app is in the background, and the game's own check of its their-move games when she comes back, eleven
	// minutes later (its last check of this game two days old), brings it to her list: CAT through her AT, her turn.
	[Fact]
	public void AMoveTheOtherPlayerSendsReachesAReturningPlayerWhenSheComesBack()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		var game = SaveReturningPlayer(0, ("bob", g =>
		{
			g.GridMatrix[7, 7] = 'A';
			g.GridMatrix[7, 8] = 'T';
			g.TurnCount = 1;
			g.LastPlayedBy = "ann";
			g.GameId = Send("ann", "start", g);
			g.LastPlayed = g.lastVerificationTime = PSUtil.GetCurrentTimestamp() - 2 * 86400;
		}))[0];
		string exceptions = RunStart("the home list", Home);
		FrameLoop.SendPause(true);
		var bobs = game.Clone();
		bobs.GridMatrix[7, 6] = 'C';
		bobs.TurnCount = 2;
		bobs.LastPlayedBy = "bob";
		Send("bob", "updategame", bobs);
		Game.LastPauseTime -= 11 * 60;
		FrameLoop.SendPause(false);
		MultiPlayerGame Mine() => UIController.instance.mlGameList.Find(g => g.GameId == game.GameId);
		exceptions += RunFrames("bob's move, on a your-move panel", () => Mine().TurnCount == 2
			&& MpGameList.instance.HomePanelMap.TryGetValue(game.GameId, out var panel) && panel.GetComponent<YourMovePanel>() != null);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal('C', Mine().GridMatrix[7, 6]);
		Assert.True(Mine().CheckIfSelfTurn());
	}

	// Bob's move reaches Ann's board, open on their game, as his device sends it: to the servers and into her list of games.
	// His E takes the bag's last tile, and no letter fits anywhere: each empty cell has Qs and Js above and below. Her rack,
	// two blanks in it, keeps the board's search of her moves running when the game's own check of the end meets it; the
	// game ends once that search is over.
	[Fact]
	public void BobsMoveThatEmptiesTheBagEndsTheGameOnHerBoardWhereNoLetterFits()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		var game = SaveReturningPlayer(0, ("bob", g =>
		{
			for (int x = 0; x < 15; x++)
				for (int y = 0; y < 15; y++)
					g.GridMatrix[x, y] = x == 8 ? '?' : (x + y) % 2 == 0 ? 'Q' : 'J';
			g.LetterBag = new int[27];
			g.LetterBag[0] = 1;
			g.UpdateLettersList();
			g.Rack = "AERST**";
			g.TurnCount = 1;
			g.LastPlayedBy = "ann";
			g.GameId = Send("ann", "start", g);
			g.LastPlayed = PSUtil.GetCurrentTimestamp() - 60;   // her move a minute ago, before the servers' whole seconds
		}))[0];
		// As in a new process: no earlier start's listeners on the database, her games' record read from her device, Firebase
		// not up yet.
		SharedFixture.SetStatic(typeof(Firebase.Database.FirebaseDatabase), "_default", null);
		SharedFixture.SetStatic(typeof(OpenGames), "openGames", null);
		FirebaseDynamicLink.firebaseInitialized = false;
		string exceptions = RunStart("the game's panel on the home list", () => Home() && FirebaseDynamicLink.firebaseInitialized && MpGameList.instance.HomePanelMap.ContainsKey(game.GameId));
		Pointer.Press(((UnityEngine.UI.Button)GameWorld.Get(MpGameList.instance.HomePanelMap[game.GameId].GetComponent<TheirMovePanel>(), "panelButton")).gameObject);
		exceptions += RunFrames("her board on bob's turn", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) && GameController.currentGame?.GameId == game.GameId);
		var mine = GameController.currentGame;
		var bobs = mine.Clone();
		bobs.GridMatrix[8, 7] = 'E';
		bobs.LetterBag = new int[27];
		bobs.TurnCount = 2;
		bobs.LastPlayedBy = "bob";
		bobs.LastPlayed = mine.LastPlayed + 1;
		Send("bob", "updategame", bobs);
		Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("mpgames_st2/ann/" + mine.GameId).SetValueAsync(new System.Collections.Generic.Dictionary<string, object>
			{ { "gi", mine.GameId }, { "lp", bobs.LastPlayed }, { "st", Firebase.Database.ServerValue.Timestamp } }).Wait();
		var worker = (System.ComponentModel.BackgroundWorker)GameWorld.Get(BotMoveManager.instance, "bw");
		exceptions += RunFrames("bob's move on her board and the search of her moves over", () => mine.TurnCount == 2 && mine.MovesComputedForTurn == 2 && !worker.IsBusy);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal(0, mine.GetTilesLeftCount());
		Assert.Empty(mine.PossibleMoves);
		Assert.True(mine.GameOver);
		Assert.True(GameController.data.gameOverPanel.activeInHierarchy);
	}

	// Ann resigns her game with the smart bot while it thinks over its reply. The bot's turn, when it comes, finds the game
	// over; the board shows the end once, so the next-game panel that the back key closed does not come back.
	[Fact]
	public void AGameResignedWhileTheBotThinksShowsItsEndOnce()
	{
		string id = SaveReturningPlayer(0, ("%BOT%", game => { }))[0].GameId;
		string exceptions = RunStart("the game's panel on the home list", () => Home() && MpGameList.instance.HomePanelMap.ContainsKey(id));
		Pointer.Press(((UnityEngine.UI.Button)GameWorld.Get(MpGameList.instance.HomePanelMap[id].GetComponent<YourMovePanel>(), "button")).gameObject);
		exceptions += RunFrames("the board on her turn", () => YourMove(0));
		Move(GameController.currentGame);
		Pointer.Press(GameController.data.transform.Find("MoreButtonClicked").gameObject);
		exceptions += RunFrames("the more panel", () => UnityEngine.Object.FindObjectOfType<GameBoardMorePanel>() != null);
		Pointer.Press(UnityEngine.Object.FindObjectOfType<GameBoardMorePanel>().transform.Find("ResignButtonClicked").gameObject);
		exceptions += RunFrames("the resign popup", () => UnityEngine.Object.FindObjectOfType<GameBoardResignGamePopup>() != null);
		Pointer.Press(UnityEngine.Object.FindObjectOfType<GameBoardResignGamePopup>().transform.Find("ResignButtonClicked").gameObject);
		exceptions += RunFrames("the next-game panel", () => PSScreenManager.IsTopBaseScreenOfType(typeof(NextGamePanel)));
		exceptions += Escape("the more panel closed", () => !GameController.data.IsGameBoardMorePanelEnabled());
		exceptions += Escape("the next-game panel closed", () => !PSScreenManager.IsTopBaseScreenOfType(typeof(NextGamePanel)));
		int frames = 0;
		exceptions += RunFrames("the next-game panel again or 5 s", () => PSScreenManager.IsTopBaseScreenOfType(typeof(NextGamePanel)) || ++frames == 300);

		Assert.True(exceptions == "", exceptions);
		Assert.False(PSScreenManager.IsTopBaseScreenOfType(typeof(NextGamePanel)), "the next-game panel came back after the back key closed it");
	}

	// A player's device sends the game (as MultiPlayerGame sends it, by that player) to the servers' stand-in; the
	// game's id on the servers.
	static string Send(string player, string action, MultiPlayerGame game)
	{
		string me = UserWrapper.SyncId;
		UserWrapper.SyncId = player;
		game.EncodeGrid();
		var d = game.GetMultiplayerGameObject();
		UserWrapper.SyncId = me;
		d.AddField("syncId", player);
		var request = new JSONObject();
		request.AddField("c", "mpgame");
		request.AddField("a", action);
		request.AddField("d", d);
		using var http = new System.Net.Http.HttpClient();
		var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "data", request.Print() } });
		string reply = http.PostAsync(Constants.GAME_SERVER, form).Result.Content.ReadAsStringAsync().Result;
		return new JSONObject(new JSONObject(reply).GetField("d").GetField("mpGame").str.Replace("\\", "")).GetField("id").str;
	}

	// The device's back key (Escape on the console the game reads), then frames until done, what is waited for.
	internal static string Escape(string waitedFor, Func<bool> done)
	{
		var console = Console.In;
		Console.SetIn(new StringReader("\u001b"));
		try { return RunFrames(waitedFor, done); }
		finally { Console.SetIn(console); }
	}
}
