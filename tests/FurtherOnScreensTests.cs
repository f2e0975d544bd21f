using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A returning player further on, from the host's start with the servers' stand-in, by taps and drags on bob's game: the
/// day's word's quest and the claim popup of a day's quest, word radar, and bob's profile compared with hers; her row on the
/// leaderboard and its friends tab. No exception is logged.
/// </summary>
public class FurtherOnScreensTests : StateRestoringTest
{
	// The day's quests, which these tests make anew and move on, are put back as an earlier test left them.
	readonly object dailyQuests = GameWorld.Get(typeof(DailyQuestsManager), "dailyQuests");
	readonly object lastQuestsEnd = GameWorld.Get(typeof(DailyQuestsManager), "lastDailyQuestEndTime");
	readonly bool questsPopup = DailyQuestsManager.showAutoPopupOnGameboard;
	// So are the free booster's window, which one test ends in the day's first second, and the count of popups open on a board.
	readonly object berserkStart = GameWorld.Get(typeof(Runtime), "leaderboardBerserkModeStartTimeSeconds"), berserkLength = GameWorld.Get(typeof(Runtime), "leaderboardBerserkModeDurationSeconds");
	readonly object boardPopups = GameWorld.Get(typeof(GameController), "popupsOpen");

	protected override void CleanUp()
	{
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "dailyQuests", dailyQuests);
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "lastDailyQuestEndTime", lastQuestsEnd);
		DailyQuestsManager.showAutoPopupOnGameboard = questsPopup;
		GameWorld.Runtime("lb_berserk_start," + berserkStart, "lb_berserk_dur," + berserkLength);
		SharedFixture.SetStatic(typeof(BerserkModeTimer), "_instance", null);
		SharedFixture.SetStatic(typeof(GameController), "popupsOpen", boardPopups);
	}

	// Past 20 turns, with the day's word fetched at the start (her device has not fetched it yet) and the day's quests then
	// made anew, so that they hold it: a move on bob's board holding a letter of the word moves the word's quest on.
	[Fact]
	public void AMoveHoldingALetterOfTheDaysWordMovesItsQuestOn()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		SharedFixture.SetStatic(typeof(WOTDManager), "wotd", null);
		SharedFixture.SetStatic(typeof(WOTDManager), "lastSyncTime", 0L);
		string exceptions = StartTests.StartAReturningPlayer(20, "the day's word and its quest", () => WOTDManager.Wotd?.Wotd.Length > 0
			&& QuestsWrapper.CurrQuestsDict.Values.Any(quest => quest.QuestType == nameof(DailyQuestType.dailyWarsFormWotd)));
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "lastDailyQuestEndTime", 0L);
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "dailyQuests", new Dictionary<DailyQuestType, DailyQuest>());
		string wotd = WOTDManager.Wotd.Wotd.ToUpper();
		exceptions += HomeListAndBoardTests.Play(StartTests.GameWith("bob"), m => m.Word.ToUpper().Any(wotd.Contains));
		exceptions += StartTests.RunFrames("the day's word's quest moved on", () => DailyQuestsManager.GetCurrentDailyQuests()
			.TryGetValue(DailyQuestType.dailyWarsFormWotd, out var quest) && quest.miscProgress.Any(wotd.Contains));
		Assert.True(exceptions == "", exceptions);
	}

	// Her day's tile quest a tile short, a move on bob's board completes it, and the claim popup after the move pays it with
	// the board's input off while its coins fly. The back key then, or its cross once they have landed, closes it, and the
	// board's shuffle takes a tap.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheQuestClaimPopupClosedByTheBackKeyOrItsCrossLeavesTheBoardTakingTaps(bool cross)
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// A popup an earlier test showed in this process does not hold this one back.
		PSScreenManager.lastPopupSeenAt = 0;
		string exceptions = HomeListAndBoardTests.Start(20, "the home list and Firebase", () => StartTests.Home() && FirebaseDynamicLink.firebaseInitialized);
		TileQuest(1);
		exceptions += HomeListAndBoardTests.Play(StartTests.GameWith("bob"));
		exceptions += StartTests.RunFrames("the claim's coins", () => Object.FindObjectOfType<DailyQuestAutoClaimPopup>() != null && !UIController.instance.eventSystem.activeSelf);
		var popup = Object.FindObjectOfType<DailyQuestAutoClaimPopup>();
		if (cross)
		{
			var crossButton = (GameObject)GameWorld.Get(popup, "crossButton");
			exceptions += StartTests.RunFrames("its cross", () => crossButton.activeInHierarchy);
			Pointer.Press(crossButton);
			exceptions += StartTests.RunFrames("the popup closed", () => popup == null);
		}
		else exceptions += StartTests.Escape("the popup closed", () => popup == null);
		int shuffles = PowerupPromptsManager.RecallShuffleCountInATurn;
		Assert.True(UIController.instance.eventSystem.activeSelf, "the board's input is off");
		Pointer.Tap(GameBoardBottomHUD.instance.shuffleButton);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal(shuffles + 1, PowerupPromptsManager.RecallShuffleCountInATurn);
	}

	// Her day's one quest: to play the tiles given, none played yet.
	static void TileQuest(int tiles)
	{
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "lastDailyQuestEndTime", PSUtil.GetCurrentTimestamp() + 3600);
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "dailyQuests", new Dictionary<DailyQuestType, DailyQuest>
			{ [DailyQuestType.dailyWarsPlayTiles] = new DailyQuest("tiles", DailyQuestType.dailyWarsPlayTiles, "Play " + tiles + " tile" + (tiles == 1 ? "" : "s"), 0, tiles, "", "", 20, DailyQuest.Status.IN_PROGRESS, 127) });
	}

	// Past the power-ups' unlock, with word radars in stock: word radar, pressed and released on bob's board as soon as it
	// opens, marks where a word goes.
	[Fact]
	public void WordRadarOnABoardJustOpenedMarksWhereAWordGoes()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = WiredTapsTests.HoldOnBobsBoard("word radar", () => PowerupManager.instance.wordRadarPowerup, () => Game.PowerupWordRadarCount = 2, () => Game.PowerupWordRadarCount == 2);
		exceptions += StartTests.RunFrames("word radar's slots", () => StartTests.GameWith("bob").wordRadarSlotIds?.Count > 0);
		Assert.True(exceptions == "", exceptions);
	}

	// Bob, who plays on a device of his own, has won 12 games. On her next start, her device holding his profile from her
	// first, his picture on his panel opens his profile, compared with hers.
	[Fact]
	public void BobsPictureOpensHisProfileComparedWithHers()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		Device("user", "login2", "{\"syncId\":\"bob\",\"name\":\"Bob Stone\"}");
		Device("game", "save", "{\"syncId\":\"bob\",\"pname\":\"Bob Stone\",\"lvl\":7,\"wgc\":12,\"lgc\":5,\"ttc\":1}");
		string exceptions = StartTests.StartAReturningPlayer(0, "bob's profile", () => ProfileManager.GetProfileData("bob", false) != null);
		exceptions += StartTests.StartAgain("bob's panel", () => StartTests.Home() && MpGameList.instance.HomePanelMap.ContainsKey(StartTests.GameWith("bob").GameId));
		var picture = MpGameList.instance.HomePanelMap[StartTests.GameWith("bob").GameId].GetComponentInChildren<QuestPanelProfileImage>();
		Pointer.Press(((Button)GameWorld.Get(picture, "loadProfileButton")).gameObject);
		List<TMPro.TMP_Text> Theirs() => (List<TMPro.TMP_Text>)GameWorld.Get(Object.FindObjectOfType<ProfileScreenV3>(), "theirStats");
		exceptions += StartTests.RunFrames("bob's profile with his stats", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)) && Theirs()[0].text != "");
		Assert.Equal("12", Theirs()[0].text);
		Assert.True(exceptions == "", exceptions);
	}

	// At level 8, the leaderboards fetched at her start: her first move against the bot puts her in a bucket and her next
	// scores there; the leaderboard, from the bar's tab, lists her row with that score.
	[Fact]
	public void TheLeaderboardFromTheBarListsHerRowWithTheScoreOfHerMoves()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		foreach (var time in new[] { "lastConfigDownloadTime", "lastAllocateRequestTime" }) SharedFixture.SetStatic(typeof(LeaderboardDataManager), time, 0L);
		StartTests.SaveReturningPlayer(60, ("%BOT%", g => { }));
		LevelProgressionManager.CurrentLevel = 8;
		LevelProgressionManager.Save();
		string exceptions = StartTests.RunStart("the home list", StartTests.Home);
		var game = StartTests.GameWith("%BOT%");
		exceptions += HomeListAndBoardTests.Play(game);
		exceptions += StartTests.RunFrames("the board on her turn after the bot's answer", () => StartTests.YourMove(2));
		StartTests.Move(game);
		exceptions += StartTests.RunFrames("a leaderboard score from her second move and the bot's answer", () => Game.LeaderboardScore > 0 && game.TurnCount == 4 && game.MovesComputedForTurn == 4);
		// Back home: the back key first closes what her moves brought up (a daily quest done, its claim).
		while (PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen())
			exceptions += StartTests.Escape("the popup closed", () => !PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen());
		exceptions += StartTests.Escape("the home list", StartTests.Home);
		Pointer.Press(((BottomPanelSingleButton)GameWorld.Get(BottomButtonPanel.instance, "leaderboardSingleButton")).ThisButton.gameObject);
		exceptions += StartTests.RunFrames("her leaderboard row with her score", () => Object.FindObjectsOfType<LeaderboardPlayerPanelLp>().Any(row =>
			(string)GameWorld.Get(GameWorld.Get(row, "lbPlayerModel"), "refId") == UserWrapper.SyncId && ((TMPro.TMP_Text)GameWorld.Get(row, "playerLbScore")).text == Game.LeaderboardScore.ToString()));
		// Her friends tab lists her friends' scores: she alone, having none.
		Pointer.Press(((Button)GameWorld.Get(((GameObject)GameWorld.Get(Object.FindObjectOfType<LeaderboardTabSection>(), "friendsTab")).GetComponent<LeaderboardTab>(), "button")).gameObject);
		exceptions += StartTests.RunFrames("her row in the friends list", () => Object.FindObjectsOfType<LeaderboardPlayerPanelLp>().Any(row =>
			(string)GameWorld.Get(GameWorld.Get(row, "lbPlayerModel"), "refId") == UserWrapper.SyncId && (LeaderboardScreen.TAB_STATE)GameWorld.Get(GameWorld.Get(row, "lbPlayerModel"), "tabState") == LeaderboardScreen.TAB_STATE.FRIENDS));
		Assert.True(exceptions == "", exceptions);
	}

	// The day's free-booster window over (in its first second), the leaderboards fetched at her start (she has played since
	// before the levels came, so 60 turns unlock them): bob's board, the day's first, shows the in-play notice that she missed
	// the free booster.
	[Fact]
	public void ABoardOpenedAfterTheFreeBoostersWindowShowsTheMissedBoosterNotice()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// A popup an earlier test showed in this process, or left open on its board, does not hold this one back.
		PSScreenManager.lastPopupSeenAt = 0;
		SharedFixture.SetStatic(typeof(GameController), "popupsOpen", 0);
		foreach (var time in new[] { "lastConfigDownloadTime", "lastAllocateRequestTime" }) SharedFixture.SetStatic(typeof(LeaderboardDataManager), time, 0L);
		GameWorld.Runtime("lb_berserk_start,0", "lb_berserk_dur,1");
		SharedFixture.SetStatic(typeof(BerserkModeTimer), "_instance", null);
		LevelProgressionManager.CurrentLevel = -1;
		string exceptions = HomeListAndBoardTests.Start(60, "the leaderboard", LeaderboardDataManager.IsLeaderBoardActive);
		exceptions += HomeListAndBoardTests.OpenBoard(StartTests.GameWith("bob"));
		exceptions += StartTests.RunFrames("the leaderboard's notice", () => NotifPanel.instance.LeaderboardNotifInView);

		Assert.True(exceptions == "", exceptions);
		Assert.Contains("You missed the free booster today.", ((GameObject)GameWorld.Get(NotifPanel.instance, "leaderboardNotif")).GetComponentsInChildren<TMPro.TMP_Text>().Select(text => text.text));
	}

	// Ann, 31 turns in since before the levels came, has not seen the response-time tutorial; her day's one quest is a hundred
	// tiles away. Her move on bob's board, where he moved a minute ago at turn 2, brings the tutorial up.
	[Fact]
	public void AMoveOnAPlayersBoardPastTurnTwoShowsTheResponseTimeTutorial()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		LevelProgressionManager.CurrentLevel = -1;
		string exceptions = HomeListAndBoardTests.Start(31, "the home list and Firebase", () => StartTests.Home() && FirebaseDynamicLink.firebaseInitialized,
			("bob", game => { game.TurnCount = 2; game.LastPlayed = PSUtil.GetCurrentTimestamp() - 60; }));
		TileQuest(100);
		exceptions += HomeListAndBoardTests.Play(StartTests.GameWith("bob"));
		exceptions += StartTests.RunFrames("her move and the tutorial no longer due", () => Game.TotalTurnCount == 32 && !ResponseTimeTraining.instance.ShowFtue);

		Assert.True(exceptions == "", exceptions);
		Assert.True(Object.FindObjectOfType<ResponseTimeFtue>()?.gameObject.activeInHierarchy == true, "no response-time tutorial shown");
	}

	// Another player's device: a request to the servers, as the game sends one unencrypted.
	internal static void Device(string controller, string action, string data)
	{
		using var http = new System.Net.Http.HttpClient();
		http.PostAsync(Constants.GAME_SERVER, new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = "{\"c\":\"" + controller + "\",\"a\":\"" + action + "\",\"d\":" + data + "}" })).Wait();
	}
}
