using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The social and event screens as the host builds them: from the host's start, with the servers' stand-in and a
/// returning player on the home list, each opens through the game's own call, comes into focus and logs no exception.
/// </summary>
public class EventAndSocialScreensTests : StateRestoringTest
{
	string exceptions;

	// Runs frames until done, what is waited for.
	void Until(string waitedFor, System.Func<bool> done) => exceptions += StartTests.RunFrames(waitedFor, done);

	// On a first visit to the message center a bot asks for help and the tutorial points at its row; helping fills the
	// bar, and its reward flies into the coins.
	[Fact]
	public void OnAFirstVisitToTheMessageCenterHelpingABotEarnsCoins()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		exceptions = StartTests.StartAReturningPlayer();
		UIController.instance.ShowMessageCenter(Util.CurScreen);
		Until("the message center's tutorial", () => PSScreenManager.IsTopBaseScreenOfType(typeof(MessageCenter)) && MessageCenter.instance.contextualFtuePanel.activeSelf);
		var help = MessageCenter.instance.helpTokenUserObjects.Single();
		Assert.Equal(help.transform, MessageCenter.instance.contextualFtuePanel.transform.parent);
		int coins = Economy.TotalCash;
		help.action.onClick.Invoke();
		Until("the help's coins", () => Economy.TotalCash > coins);

		Assert.Equal(coins + (int)Mathf.Floor(Runtime.AlliancePowerupPrice / 3), Economy.TotalCash);
		Assert.True(exceptions == "", exceptions);
	}

	// The device's back key (Escape, on the console the engine reads) closes the message center.
	[Fact]
	public void TheBackKeyClosesTheMessageCenter()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		exceptions = StartTests.StartAReturningPlayer();
		UIController.instance.ShowMessageCenter(Util.CurScreen);
		Until("the message center", () => PSScreenManager.IsTopBaseScreenOfType(typeof(MessageCenter)));
		exceptions += StartTests.Escape("the home list", () => PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)));

		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)), exceptions);
		Assert.True(exceptions == "", exceptions);
	}

	// The chat from bob's board: the suggestions show once the chat has slid in, and a tap on one sends it as a bubble.
	[Fact]
	public void AChatSuggestionTappedOnTheBoardsChatIsSent()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		exceptions = HomeAndBoardScreensTests.Board(0);
		Pointer.Press(GameBoardTopHUD.instance.transform.Find("ChatButtonClicked").gameObject);
		Until("the chat's suggestions", () => PSScreenManager.IsTopBaseScreenOfType(typeof(ChatScreen)) && Suggestion() != "");
		string suggestion = Suggestion();
		ChatScreen.instance.chatSuggestion_1.GetComponent<Button>().onClick.Invoke();

		Assert.Equal(suggestion, ChatScreen.instance.chatPanelContainer.GetComponentInChildren<ChatBubble>(true).chatText.text.Trim());
		Assert.True(exceptions == "", exceptions);
	}

	// On bob's board the chat options' block (ChatOptionsPanel.ShowBlockPanel) opens the block panel with no profile: its
	// confirm blocks the board's opponent on the device and on the servers, whose reply to his next profile save names her.
	[Fact]
	public void OpponentBlockedFromTheChatIsBlockedOnTheServer()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		exceptions = HomeAndBoardScreensTests.Board(0);
		var block = PSScreenManager.ShowPopupImmediate<BlockPanel>();
		Until("the block panel", () => PSScreenManager.IsTopBaseScreenOfType(typeof(BlockPanel)));
		block.confirmButton.onClick.Invoke();
		Assert.Contains("bob", Game.BlockedRefids);
		Assert.True(FrameLoop.WaitForWebRequests(System.TimeSpan.FromSeconds(Waits.Seconds)), Waits.Seconds + " s passed waiting for the block's request to be answered");
		// Her start's replies, all in by now, are taken (ConnectionWrapper reads each a frame after it comes) before the test is
		// bob: the reply to her daily ping sets her sync id again, and the game turns away a profile's reply for another id.
		FrameLoop.Run(2);

		UserWrapper.SyncId = "bob";
		Game.syncToServer(true);
		Until("bob's profile save blocked by ann", () => Game.BlockedByRefids.Contains("ann"));
		Assert.True(exceptions == "", exceptions);
	}

	// Word Strike: the events (fetched by the game's own request), the live event's intro, and its board once paid, which takes
	// the tutorial's tiles tapped onto its rack and plays them; its back button resigns, and the game-over screen's see more
	// opens the event's leaderboard.
	[Fact]
	public void TheLiveWordStrikeEventsBoardOpensOncePaidPlaysAWordAndResignsAndItsLeaderboardShowsItsPlayers()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		exceptions = StartTests.StartAReturningPlayer();
		EventsDataManager.FetchEventsConfig();
		Until("a live event", () => EventsDataManager.EventsMap.Values.Any(e => e.IsLive()));
		UIController.instance.ShowEventsScreen();
		Until("the events screen with the event's panel", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(EventScreen)) && Object.FindObjectOfType<EventPanelLarge>() != null);
		Object.FindObjectOfType<EventPanelLarge>().GetComponent<Button>().onClick.Invoke();
		Until("the event's intro", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameIntroScreen)) && GameWorld.Shown(PSScreenManager.GetTopMostBaseScreen()));
		((Button)GameWorld.Get(Object.FindObjectOfType<WSGameIntroScreen>(), "playNow")).onClick.Invoke();
		Until("the Word Strike board's tutorial", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameboardScreen)) && WSGameboardScreen.IsFtueVisible());

		var board = Object.FindObjectOfType<WSGameboardScreen>();
		Assert.Equal(((WordStrike)GameWorld.Get(board, "associatedGame")).Player1TileRack, string.Concat(board._uiTiles.Select(t => t.Ch)));
		var tile = board._uiTiles.First(t => t.Ch == WSGameboardScreen.GetNextFtueCharacterToPlay());
		Pointer.Press(tile.gameObject);
		Until("the tile on the rack", () => tile.WSTileRackSlot != null);

		// The rest of the tutorial's word laid, the play button plays it and the round moves on; the shuffle moves the full
		// rack's tiles between their places, and the turn's timer passes the next two turns. The top bar's back button opens
		// the resign, whose back to the game closes it and whose yes ends the game.
		var strike = WordStrikeManager.Instance.CurrentGame;
		for (string next = tile.Ch; next != ""; )
		{
			Until("the tutorial's " + next + " in the word", () => WSGameboardScreen.GetNextFtueCharacterToPlay() != next);
			next = WSGameboardScreen.GetNextFtueCharacterToPlay();
			if (next != "") Pointer.Press(board._uiTiles.First(t => t.Ch == next && t.WSTileRackSlot == null).gameObject);
		}
		Pointer.Press((GameObject)GameWorld.Get(Object.FindObjectOfType<WSGameboardBottomHUD>(), "playButtonEnabled"));
		Until("Word Strike's second round", () => strike.CurrRound == 2);
		var rack = board._uiSlots.Select(s => s.WSUiTile).ToList();
		// A shuffle may give back the order it had (one in 5,040 for seven tiles); one of three must change it.
		for (int taps = 0; taps < 3 && rack.SequenceEqual(board._uiSlots.Select(s => s.WSUiTile)); taps++)
		{
			Pointer.Press((GameObject)GameWorld.Get(Object.FindObjectOfType<WSGameboardBottomHUD>(), "shuffleButton"));
			float at = Time.time;
			Until("the shuffled tiles in their places", () => Time.time > at + 0.25f);
		}
		Assert.False(rack.SequenceEqual(board._uiSlots.Select(s => s.WSUiTile)), "three shuffles left the rack's order as it was");
		Until("the fourth round, the timer having passed two turns", () => strike.CurrRound == 4);
		var back = Object.FindObjectOfType<WSGameboardTopHUD>().transform.Find("BackButtonClicked").gameObject;
		Pointer.Press(back);
		Until("the resign popup", () => Object.FindObjectOfType<ResignPopUp>() != null);
		// Back on the board well before the turn's timer, which closes popups too, runs out.
		float tapped = Time.time;
		Pointer.Press((GameObject)GameWorld.Get(Object.FindObjectOfType<ResignPopUp>(), "backToGame"));
		Until("the board again, or 5 s", () => PSScreenManager.IsTopBaseScreenOfType(typeof(WSGameboardScreen)) || Time.time > tapped + 5);
		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(WSGameboardScreen)), "the resign popup still up 5 s after its back to the game");
		Pointer.Press(back);
		Until("the resign popup", () => Object.FindObjectOfType<ResignPopUp>() != null);
		Pointer.Press((GameObject)GameWorld.Get(Object.FindObjectOfType<ResignPopUp>(), "yesButton"));
		Until("the game resigned", () => strike.GameOver);
		// Its game-over screen's see more opens the event's leaderboard: a row for each player, and no other.
		Until("the game-over screen", () => Object.FindObjectOfType<WSGameOverScreen>() != null);
		Pointer.Press(Stored(Object.FindObjectOfType<WSGameOverScreen>(), nameof(WSGameOverScreen.SeeMoreClicked)));
		Until("the leaderboard", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(WSLeaderboardScreen)) && GameWorld.Shown(PSScreenManager.GetTopMostBaseScreen()));
		var players = EventsDataManager.EventDataMap[WordStrikeManager.Instance.currentEventId].GetSortedLeaderboardList();
		Assert.Equal(players.Count, Object.FindObjectOfType<WSLeaderboardScreen>().GetComponentsInChildren<WsLeaderboardPanel>().Length);
		Assert.True(exceptions == "", exceptions);
	}

	// The player's profile, and its edit popup from the top bar's edit: a gender tapped there and saved is on again when
	// the popup reopens.
	[Fact]
	public void TheProfilesEditSavesTheGenderTapped()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		exceptions = StartTests.StartAReturningPlayer();
		UIController.instance.ShowProfileScreen(null, true, "footer");
		Until("the profile", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)));
		var editButton = Object.FindObjectOfType<ProfileScreenV3>().transform.Find("TopNavEditClicked").gameObject;
		Pointer.Press(editButton);
		Until("the edit profile popup", () => PSScreenManager.IsTopBaseScreenOfType(typeof(EditProfileV2)) && GameWorld.Shown(PSScreenManager.GetTopMostBaseScreen()));
		var edit = Object.FindObjectOfType<EditProfileV2>();
		Pointer.Press(edit.toggle[1].gameObject);
		Pointer.Press(edit.doneButton.gameObject);
		Pointer.Press(edit.transform.Find("SaveClicked").gameObject);
		Until("the profile again", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)));
		Pointer.Press(editButton);
		Until("the edit profile popup again", () => PSScreenManager.IsTopBaseScreenOfType(typeof(EditProfileV2)) && GameWorld.Shown(PSScreenManager.GetTopMostBaseScreen()));

		Assert.Equal("Female", Game.Gender);
		Assert.True(Object.FindObjectOfType<EditProfileV2>().toggle[1].isOn);
		Assert.True(exceptions == "", exceptions);
	}

	[Fact]
	public void TheWordOfTheDayOpensInTheDictionary()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		exceptions = StartTests.StartAReturningPlayer();
		UIController.instance.ShowWotdScreen();
		Until("the dictionary", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(DictionaryScreen)));
		Assert.True(exceptions == "", exceptions);
	}

	// Ann looks up house, garden and river on the dictionary screen (the home list header's settings, its dictionary, each
	// word typed and ended with the keyboard's Done), then the misspelt rivre, and leaves it by the back key; on bob's board,
	// after her move, the more panel's dictionary shows the meanings of her word.
	[Fact]
	public void TheBoardsDictionaryShowsItsMeaningsAfterWordsLookedUpOnTheDictionaryScreen()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// Last seen four days ago, as in a process of her own: the board holds its popups for a player back after days, so no
		// quest an earlier test left completed shows its claim ahead of the meanings.
		exceptions = StartTests.StartAReturningPlayer(saved: () => Game.LastLaunchTime = PSUtil.GetCurrentTimestamp() - 4 * 86400);
		Pointer.Press(Stored(Object.FindObjectOfType<MpGameListHeader>(), nameof(MpGameListHeader.ShowSettingsPanelButton)));
		Until("the settings panel", () => Object.FindObjectOfType<SettingsPanel>() != null);
		Pointer.Press(Stored(Object.FindObjectOfType<SettingsPanel>(), nameof(SettingsPanel.DictionaryButtonClicked)));
		Until("the dictionary's search field focused", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(DictionaryScreen)) && Object.FindObjectOfType<DictionaryScreen>().searchInputfieldV2.Selected);
		var screen = Object.FindObjectOfType<DictionaryScreen>();
		foreach (string word in new[] { "house", "garden", "river" })
		{
			screen.searchInputfieldV2.Select();
			exceptions += WiredTapsTests.Type(new string('\b', screen.searchInputfieldV2.text.Length) + word + "\r", word + "'s lookup sent",
				() => (bool)GameWorld.Get(screen, "waitingForWordMeaning"));
			Assert.True(FrameLoop.WaitForWebRequests(System.TimeSpan.FromSeconds(Waits.Seconds)), Waits.Seconds + " s passed waiting for " + word + "'s lookup to be answered");
			Until(word + "'s meaning", () => ((WordInstance)GameWorld.Get(screen, "wd"))?.Wotd == word && !(bool)GameWorld.Get(screen, "waitingForWordMeaning"));
		}
		// A misspelt word gets its notice, and no share button to share it with.
		screen.searchInputfieldV2.Select();
		exceptions += WiredTapsTests.Type(new string('\b', screen.searchInputfieldV2.text.Length) + "rivre\r", "rivre's notice", () => screen.invalidText.gameObject.activeSelf);
		Assert.False(screen.shareButton.activeInHierarchy);
		exceptions += StartTests.Escape("the home list", StartTests.Home);
		exceptions += HomeListAndBoardTests.Play(StartTests.GameWith("bob"));
		Pointer.Press(GameController.data.transform.Find("MoreButtonClicked").gameObject);
		Until("the more panel", () => Object.FindObjectOfType<GameBoardMorePanel>() != null);
		Pointer.Press(Stored(Object.FindObjectOfType<GameBoardMorePanel>(), nameof(GameBoardMorePanel.DictionaryButtonClicked)));
		Until("the meanings popup", () => Object.FindObjectOfType<DictionaryMeaningPopup>() != null);

		Assert.True(exceptions == "", exceptions);
	}

	// The button whose stored call is the handler named, under root.
	internal static GameObject Stored(Component root, string handler)
		=> root.gameObject.GetComponentsInChildren<Button>(true).First(b => b.onClick.GetPersistentEventCount() > 0 && b.onClick.GetPersistentMethodName(0) == handler).gameObject;

	static string Suggestion() => ChatScreen.instance.chatSuggestion_1.GetComponentInChildren<TMPro.TMP_Text>().text;
}
