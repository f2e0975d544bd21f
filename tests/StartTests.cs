using System;
using System.IO;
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
	// Loads the host's scene 0 with the host's data and runs frames until done. A process starts the game once:
	// the store's tables, the runtime, the experiments, the player, the screen manager's queued actions and the bottom
	// panel of an earlier start in this process are not held against this one.
	internal static string RunStart(Func<bool> done)
	{
		UIController.isOldUser = false;
		UserWrapper.ResetUser();
		UserWrapper.SyncId = "";
		foreach (var table in typeof(IAPManager).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
			(table.GetValue(null) as System.Collections.IDictionary)?.Clear();
		RuntimeWrapper.Reset();
		ExperimentTests.ForgetExperiments();
		typeof(PSScreenManager).GetField("pendingActions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		typeof(UIController).GetField("InitializedBottomPanelOnce", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
		Program.RegisterScenes();
		SceneManager.LoadScene(0);
		return RunFrames(done);
	}

	// Runs frames until done (at most 20 s, as replies come in on their own time) and answers every exception logged.
	internal static string RunFrames(Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		var console = Console.Out;
		var filter = Debug.unityLogger.filterLogType;
		var log = new StringWriter();
		Console.SetOut(log);
		try
		{
			FrameLoop.Run(int.MaxValue, () => done() || clock.Elapsed.TotalSeconds > 20);
		}
		finally
		{
			Console.SetOut(console);
			Debug.unityLogger.filterLogType = filter;
		}
		int at = log.ToString().IndexOf("[Exception]", StringComparison.Ordinal);
		return at < 0 ? "" : log.ToString().Substring(at);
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
			exceptions = RunStart(() => UIController.instance != null && UIController.instance.AppLoaded && loginShown >= 1);
			Assert.True(exceptions == "", exceptions);
			Assert.NotNull(UIController.instance);
			Assert.True(UIController.instance.AppLoaded);
			Assert.False(UIController.isOldUser);
			Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)));
			Assert.True(UnityEngine.Object.FindObjectOfType<FbLogin>().gameObject.activeInHierarchy);

			exceptions = RunFrames(() => loginShown >= 2);
		}
		finally { GameEvents.OnScreenChanged -= count; }

		Assert.True(exceptions == "", exceptions);
		Assert.True(loginShown >= 2, "the login screen was shown " + loginShown + " time(s)");
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)));
	}

	// With the servers' stand-in, the start's silent login makes a new guest: the game's login chain takes the id
	// (user/login2), syncs the profile, experiments, runtime and game lists, and the login waits only on the name.
	[Fact]
	public void WithTheServersStandInTheStartLogsANewGuestIn()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string before = UserWrapper.PsId;
		string exceptions = RunStart(() => UserWrapper.PsId != before && User.DataSyncDone && RuntimeWrapper.GetRuntimeString("dtf") != "");

		Assert.True(exceptions == "", exceptions);
		Assert.NotEqual("", UserWrapper.PsId);
		Assert.Equal(UserWrapper.PsId, UserWrapper.SyncId);
		Assert.Equal("ng", PlayerPrefs.GetString("user_state"));
		Assert.True(User.GameSyncDone && User.ExpSyncDone && User.OpenGamesSyncDone && User.CompletedGamesSyncDone);
		Assert.True(ExperimentWrapper.ExpLoaded);
		Assert.Equal("14", RuntimeWrapper.GetRuntimeString("dtf"));
		Assert.Empty(UIController.instance.mlGameList);
		Assert.False(User.LoginCompleted);
		// The login's reset gives the new player the game's start values: five leaderboard boosters.
		Assert.Equal(5, Game.BoosterCount);
	}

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
		SaveReturningPlayer();
		string exceptions = RunStart(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));

		Assert.True(exceptions == "", exceptions);
		Assert.True(UIController.isOldUser);
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));
		var panels = MpGameList.instance.HomePanelMap;
		Assert.NotNull(panels[UIController.ymList.Find(g => g.GetOpponentRefId() == "bob").GameId].GetComponent<YourMovePanel>());
		Assert.NotNull(panels[UIController.tmList.Find(g => g.GetOpponentRefId() == "cy").GameId].GetComponent<TheirMovePanel>());
	}

	// A returning player ann with the given turns played, saved by the game's own saves: a login and two games.
	internal static void SaveReturningPlayer(int turns = 0)
	{
		Game.Reset();
		typeof(Game).GetField("totalTurnCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, turns);
		UserWrapper.PsId = UserWrapper.SyncId = "ann";
		UserWrapper.Name = "Ann Lee";
		UserWrapper.SaveUserData();
		var games = new System.Collections.Generic.List<string>();
		foreach (var (id, myMove) in new[] { ("bob", true), ("cy", false) })
		{
			var game = new MultiPlayerGame();
			game.CreateNewGame(id, "", id);
			if (!myMove) game.LastPlayedBy = "ann";
			games.Add(game.GetLocalMultiplayerGameObject().Print());
		}
		Util.WriteTextToFile("openGames2.dat", PSUtil.ConvertStringListToString(games, "[*]"));
		Game.SaveGameData();
		PlayerPrefs.SetInt("FIRST_LAUNCH", 1);
		PlayerPrefs.Save();
	}

	// A new guest, with the servers' stand-in: the login screen's guest button (twice: the first shows the
	// lose-progress warning), a name on the guest login popup, and the game's tutorial opens.
	[Fact]
	public void WithTheServersStandInTheTutorialOpensForANewGuestWhoGivesAName()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = RunStart(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)) && PlayerPrefs.GetString("user_state") == "ng");
		var login = UnityEngine.Object.FindObjectOfType<FbLogin>();
		login.GuestLogin();
		login.GuestLogin();
		exceptions += RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(AnonymousLogin)));
		var guest = UnityEngine.Object.FindObjectOfType<AnonymousLogin>();
		guest.inputfield.text = "Alice Smith";
		guest.Login();
		exceptions += RunFrames(() => PlayerPrefs.GetInt("FTUE_MID_RESUME") == 1 && !PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)));

		Assert.True(exceptions == "", exceptions);
		Assert.Equal("Alice Smith", Game.Name);
		Assert.True(User.LoginCompleted);
		Assert.Equal(1, PlayerPrefs.GetInt("FTUE_MID_RESUME"));
		Assert.False(PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin)));
	}
}
