using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A returning player further on (60 turns, level 8, a live Word Strike event, the day's word among her daily quests, two word
/// radars) from the host's start, by taps, drags and the back key, through the parts the host's prefabs give what the
/// game's code reads of them. No exception is logged.
/// </summary>
public class FurtherOnScreensTests : Part5Test
{
	[Fact]
	public void APlayerFurtherOnPlaysThroughTheHomeListBoardLeaderboardQuestCenterFriendsAndWordStrike()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// Bob plays on a device of his own; Ann's has not fetched the day's word or the leaderboards yet, nor played the event.
		Device("user", "login2", "{\"syncId\":\"bob\",\"name\":\"Bob Stone\"}");
		Device("game", "save", "{\"syncId\":\"bob\",\"pname\":\"Bob Stone\",\"lvl\":7,\"wgc\":12,\"lgc\":5,\"ttc\":1}");
		StartTests.SaveReturningPlayer(60, ("%BOT%", g => { }), ("bob", g => { }));
		Game.PowerupWordRadarCount = 2;
		Game.SaveGameData();
		// At level 8 the bar's quest center and events are unlocked.
		LevelProgressionManager.CurrentLevel = 8;
		LevelProgressionManager.Save();
		Part5Fixture.SetStatic(typeof(WOTDManager), "wotd", null);
		Part5Fixture.SetStatic(typeof(WOTDManager), "lastSyncTime", 0L);
		EventsDataManager.EventDataMap.Clear();
		Part5Fixture.SetStatic(typeof(LeaderboardDataManager), "lastConfigDownloadTime", 0L);
		string exceptions = StartTests.RunStart(() => Home() && EventsDataManager.IsAnyEventLive() && WOTDManager.Wotd?.Wotd.Length > 0);
		// The day's quests run out: the next ones, made with the day's word known, hold it.
		Part5Fixture.SetStatic(typeof(DailyQuestsManager), "lastDailyQuestEndTime", 0L);
		Part5Fixture.SetStatic(typeof(DailyQuestsManager), "dailyQuests", new Dictionary<DailyQuestType, DailyQuest>());

		// With the event live, the home list comes back from a board with its game panels, which open their boards.
		exceptions += Open("bob");
		exceptions += StartTests.Escape(Home);
		exceptions += Open("%BOT%");
		var game = GameWith("%BOT%");
		Assert.Same(game, GameController.currentGame);

		// A move holding a letter of the day's word moves its quest on, and the bot answers.
		string wotd = WOTDManager.Wotd.Wotd.ToUpper();
		exceptions += Play(game, word => word.Any(wotd.Contains));
		Assert.Equal(2, game.TurnCount);
		Assert.Contains(DailyQuestsManager.GetCurrentDailyQuests()[DailyQuestType.dailyWarsFormWotd].miscProgress, wotd.Contains);

		// Word radar, pressed and released on the bar, marks where a word goes.
		var radar = PowerupManager.instance.wordRadarPowerup.gameObject;
		radar.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData(EventSystem.current));
		radar.GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData(EventSystem.current));
		exceptions += StartTests.RunFrames(() => game.wordRadarSlotIds?.Count > 0);
		Assert.NotEmpty(game.wordRadarSlotIds);
		// The first move got her a leaderboard bucket: the next one scores there.
		exceptions += Play(game, word => true);
		Assert.True(Game.LeaderboardScore > 0, "no leaderboard score from the second move");
		exceptions += StartTests.Escape(Home);

		// The leaderboard from the bar lists her row with that score; its guide opens on the first visit.
		Bar("leaderboardSingleButton");
		exceptions += Until(() => Object.FindObjectsOfType<LeaderboardPlayerPanelLp>().FirstOrDefault(Hers) is var row && row != null
			&& ((TMPro.TMP_Text)Part1World.Get(row, "playerLbScore")).text == Game.LeaderboardScore.ToString(), "her leaderboard row with her score");
		exceptions += Until(() => PSScreenManager.IsTopBaseScreenOfType(typeof(LeaderboardFTUEPopup)), "the leaderboard's guide");
		exceptions += StartTests.Escape(() => PSScreenManager.IsTopBaseScreenOfType(typeof(LeaderboardScreen)));
		exceptions += StartTests.Escape(Home);

		// The quest center with its daily quests and its cards; the friends screen.
		Bar("questsSingleButton");
		exceptions += StartTests.RunFrames(() => Object.FindObjectOfType<QuestCenterScreen>()?.GetComponentsInChildren<QuestCenterCard>().Length > 0);
		Assert.Equal(3, Object.FindObjectOfType<QuestCenterScreen>().GetComponentsInChildren<DailyQuestPanel>().Length);
		exceptions += StartTests.Escape(Home);
		Bar("friendsSingleButton");
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)));
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)));
		exceptions += StartTests.Escape(Home);

		// Bob's picture on his panel opens his profile, compared with hers.
		exceptions += StartTests.RunFrames(() => ProfileManager.GetProfileData("bob", false) != null);
		var picture = MpGameList.instance.HomePanelMap[GameWith("bob").GameId].GetComponentInChildren<QuestPanelProfileImage>();
		Pointer.Press(((Button)Part1World.Get(picture, "loadProfileButton")).gameObject);
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)));
		Assert.Equal("12", ((List<TMPro.TMP_Text>)Part1World.Get(Object.FindObjectOfType<ProfileScreenV3>(), "theirStats"))[0].text);
		exceptions += StartTests.Escape(Home);

		// Word Strike from the bar: the live event's panel, its intro's play, and the tutorial's tile tapped onto the rack.
		Bar("eventsSingleButton");
		exceptions += StartTests.RunFrames(() => Object.FindObjectOfType<EventPanelLarge>() != null);
		Pointer.Press(Object.FindObjectOfType<EventPanelLarge>().gameObject);
		exceptions += StartTests.RunFrames(() => Object.FindObjectOfType<WSGameIntroScreen>() != null);
		Pointer.Press(((Button)Part1World.Get(Object.FindObjectOfType<WSGameIntroScreen>(), "playNow")).gameObject);
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameboardScreen)) && WSGameboardScreen.IsFtueVisible());
		var tile = Object.FindObjectOfType<WSGameboardScreen>()._uiTiles.First(t => t.Ch == WSGameboardScreen.GetNextFtueCharacterToPlay());
		Pointer.Press(tile.gameObject);
		exceptions += StartTests.RunFrames(() => tile.WSTileRackSlot != null);
		Assert.Same(WSTileRack.instance.TileRackParent, tile.WSTileRackSlot.transform.parent);

		// The tutorial's word laid, the play button plays it and the round moves on; the top bar's back button opens the
		// resign, whose yes ends the game.
		var strike = WordStrikeManager.Instance.CurrentGame;
		for (string next = tile.Ch; next != ""; )
		{
			exceptions += Until(() => WSGameboardScreen.GetNextFtueCharacterToPlay() != next, "the tutorial's " + next + " in the word");
			next = WSGameboardScreen.GetNextFtueCharacterToPlay();
			if (next != "") Pointer.Press(Object.FindObjectOfType<WSGameboardScreen>()._uiTiles.First(t => t.Ch == next && t.WSTileRackSlot == null).gameObject);
		}
		Pointer.Press((GameObject)Part1World.Get(Object.FindObjectOfType<WSGameboardBottomHUD>(), "playButtonEnabled"));
		exceptions += Until(() => strike.CurrRound == 2, "Word Strike's second round");
		Pointer.Press(Object.FindObjectOfType<WSGameboardTopHUD>().transform.Find("BackButtonClicked").gameObject);
		exceptions += Until(() => Object.FindObjectOfType<ResignPopUp>() != null, "the resign popup");
		Pointer.Press((GameObject)Part1World.Get(Object.FindObjectOfType<ResignPopUp>(), "yesButton"));
		exceptions += Until(() => strike.GameOver, "the game resigned");
		Assert.True(exceptions == "", exceptions);
	}

	// Runs frames until done, which must then hold.
	static string Until(System.Func<bool> done, string what)
	{
		string exceptions = StartTests.RunFrames(done);
		Assert.True(done(), "no " + what + exceptions);
		return exceptions;
	}

	static bool Hers(LeaderboardPlayerPanelLp row) => (string)Part1World.Get(Part1World.Get(row, "lbPlayerModel"), "refId") == UserWrapper.SyncId;

	// A move whose word (in capitals) the filter takes, its letters on the empty cells dragged from the rack on the open board;
	// the bot answers.
	static string Play(MultiPlayerGame game, System.Func<string, bool> which)
	{
		var board = GameController.data;
		int turn = game.TurnCount + 2;
		List<(int x, int y, char letter)> Laid(Move m) => m.Word.ToUpper().Select((l, i) => (m.X + (m.IsAcross ? 0 : i), m.Y + (m.IsAcross ? i : 0), l)).Where(c => game.GridMatrix[c.Item1, c.Item2] == '?').ToList();
		var move = game.PossibleMoves.First(m => which(m.Word.ToUpper()) && Laid(m).GroupBy(c => c.letter).All(l => game.Rack.Count(c => c == l.Key) >= l.Count()));
		foreach (var (x, y, letter) in Laid(move))
			Pointer.Drag(board.UITiles.Select(t => t.GetComponent<UITile>()).First(t => t.Letter == letter.ToString() && !t.IsPlaced).gameObject, board.BoardSlots[x * game.GridDim + y].transform.position);
		Pointer.Tap(GameBoardBottomHUD.instance.playButtonEnabled);
		Pointer.Tap(Object.FindObjectOfType<GameBoardConfirmationDialog>().panel.transform.Find("YesButton").gameObject);
		return Until(() => game.TurnCount == turn && !board.paused && game.MovesComputedForTurn == turn, "the bot's answer");
	}

	static bool Home() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2));

	static MultiPlayerGame GameWith(string opponent) => UIController.instance.mlGameList.Find(g => g.GetOpponentRefId() == opponent);

	// The game's panel on the home list, tapped, opens its board, ready for a move.
	static string Open(string opponent)
	{
		var game = GameWith(opponent);
		return HomeListAndBoardTests.OpenBoard(game) + StartTests.RunFrames(() => GameController.currentGame == game && !GameController.data.paused
			&& game.MovesComputedForTurn == game.TurnCount && game.PossibleMoves.Count > 0);
	}

	// The bottom bar's tab for one of its screens.
	static void Bar(string tab) => Pointer.Press(((BottomPanelSingleButton)Part1World.Get(BottomButtonPanel.instance, tab)).ThisButton.gameObject);

	// Another player's device: a request to the servers, as the game sends one unencrypted.
	static void Device(string controller, string action, string data)
	{
		using var http = new System.Net.Http.HttpClient();
		http.PostAsync(Constants.GAME_SERVER, new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = "{\"c\":\"" + controller + "\",\"a\":\"" + action + "\",\"d\":" + data + "}" })).Wait();
	}
}
