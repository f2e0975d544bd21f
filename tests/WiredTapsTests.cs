using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Taps on the controls that the host's prefabs wire as their stored wiring does, from the host's start with the servers'
/// stand-in and a returning player on the home list: each reaches the handler the game has for it, and only while shown.
/// </summary>
public class WiredTapsTests : Part5Test
{
	// A returning player's start (with what saved sets saved too), until the home list shows and done; a game start an earlier
	// test left running is not this one's.
	static string Start(System.Func<bool> done, int turns = 0, System.Action saved = null)
	{
		StartTests.SaveReturningPlayer(turns);
		saved?.Invoke();
		Game.SaveGameData();
		GameStartScreen.gameStartAnimInProgress = false;
		return StartTests.RunStart(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)) && done());
	}

	static BottomPanelSingleButton Tab(string name) => (BottomPanelSingleButton)Part1World.Get(BottomButtonPanel.instance, name);

	// The bottom bar's friends tab opens the friends screen; back home, the quest center's tab, locked at level 0, shows its
	// toaster.
	[Fact]
	public void ABottomBarTabOpensItsScreenAndALockedOneShowsItsToaster()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Start(() => LevelProgressionManager.IsFeatureOn && !Quests.IsQuestCenterActive);
		Pointer.Press(Tab("friendsSingleButton").ThisButton.gameObject);
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)));
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)));
		exceptions += StartTests.Escape(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));
		Pointer.Press(Tab("questsSingleButton").ThisButton.gameObject);
		var toaster = ((GameObject)Part1World.Get(BottomButtonPanel.instance, "toasterGo")).GetComponent<LevelProgressionLockedToaster>();
		Assert.Equal("Unlocks at level " + LevelProgressionManager.GetRewardUnlockLevel(LevelReward.UnlockQC), ((TMPro.TMP_Text)Part1World.Get(toaster, "toasterText")).text);
		Assert.True(toaster.gameObject.activeInHierarchy);
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));
		Assert.True(exceptions == "", exceptions);
	}

	// On bob's board, the chat's send button sends the line typed on the keyboard.
	[Fact]
	public void TheChatsSendButtonSendsTheLineTyped()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Start(() => true);
		OpenBoard("bob");
		Pointer.Press(GameBoardTopHUD.instance.transform.Find("ChatButtonClicked").gameObject);
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(ChatScreen)) && UIController.instance.eventSystem.activeSelf);
		var chat = ChatScreen.instance;
		chat.chatInputfield.Select();
		exceptions += Type("Good luck Bob", () => chat.chatInputfield.text == "Good luck Bob");
		Pointer.Press((GameObject)Part1World.Get(chat, "sendButton"));
		Assert.Equal("Good luck Bob", chat.chatPanelContainer.GetComponentInChildren<ChatBubble>(true)?.chatText.text.Trim());
		Assert.True(exceptions == "", exceptions);
	}

	// Bob, suggested to the player, gets his profile's add friend: a tap adds him, and the add is then hidden, so a second
	// tap sends nothing.
	[Fact]
	public void TheProfilesAddFriendAddsOnceAndIsThenHidden()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Start(() => true);
		FriendsDataManager.AddAsSuggestedFriend("bob");
		UIController.instance.ShowOpponentProfile(new ProfileData("bob"));
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)));
		var add = ((Component)Part1World.Get(Object.FindObjectOfType<ProfileScreenV3>(), "friendButton")).gameObject;
		Assert.True(add.activeInHierarchy, exceptions);
		Pointer.Press(add);
		exceptions += StartTests.RunFrames(() => FriendsDataManager.IsGameFriend("bob"));
		Assert.True(FriendsDataManager.IsGameFriend("bob"), exceptions);
		Assert.False(add.activeInHierarchy);
		Pointer.Press(add);
		Assert.Empty((System.Collections.IList)Part1World.Get(typeof(FriendsDataManager), "gameFriendsToSync"));
		Assert.True(exceptions == "", exceptions);
	}

	// The Christmas theme is not the player's: its card, with its preview, is hidden on the profile's themes, so no tap
	// previews or applies it; the more-themes tab offers it in the store.
	[Fact]
	public void TheChristmasCardCannotBeReachedWhileTheThemeIsNotOwned()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		Inventory.ResetData();
		LocalSessionDataManager.ChristmasThemeFreeClaimed = false;
		string exceptions = Start(() => Experiments.ChristmasTheme != 0);
		UIController.instance.ShowProfileScreen(null, true, "footer");
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)));
		var profile = Object.FindObjectOfType<ProfileScreenV3>();
		Pointer.Press(profile.transform.Find("InventoryTabPressed").gameObject);
		var previews = profile.gameObject.GetComponentsInChildren<Button>(true).Where(b => b.onClick.GetPersistentEventCount() > 0 && b.onClick.GetPersistentMethodName(0) == nameof(ProfileScreenV3.ChristmasPreviewClicked)).ToList();
		Assert.NotEmpty(previews);
		foreach (var preview in previews) Pointer.Press(preview.gameObject);
		FrameLoop.Run(60);
		Assert.Null(Object.FindObjectOfType<ThemePreviewPopup>());
		Pointer.Press((GameObject)Part1World.Get(profile, "moreThemesTab"));
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)));
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)), exceptions);
		Assert.True(exceptions == "", exceptions);
	}

	// The Spell Test from bob's board: the right spelling of the first puzzle, played, brings the second.
	[Fact]
	public void ACorrectSpellTestAnswerLoadsTheNextPuzzle()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// The test's data as this player's start loads it, not an earlier test's.
		Part5Fixture.SetStatic(typeof(SpellTestManager), "_instance", null);
		string exceptions = Start(() => SpellTestManager.CanShowSpellTest(), 1);
		OpenBoard("bob");
		Pointer.Press(SpellTestButton.instance.gameObject);
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(SpellTestIntroPopup)));
		Pointer.Press((GameObject)Part1World.Get(Object.FindObjectOfType<SpellTestIntroPopup>(), "playButton"));
		var screen = (SpellTestGameScreen)null;
		exceptions += StartTests.RunFrames(() => (screen = Object.FindObjectOfType<SpellTestGameScreen>()) != null && screen.tiles.All(t => t.TileLetter != ""));
		Assert.Equal("1/4", screen.puzzleText.text);
		foreach (char letter in (string)Part1World.Get(Part1World.Get(screen, "puzzle"), "correctChoice"))
			Pointer.Press(screen.tiles.First(t => t.TileLetter == letter.ToString() && t.StGridSlot == null).gameObject);
		exceptions += StartTests.RunFrames(() => screen.playButtonEnabled.activeSelf);
		Pointer.Press(screen.transform.Find("PlayButtonClicked").gameObject);
		exceptions += StartTests.RunFrames(() => screen.puzzleText.text == "2/4");
		Assert.Equal("2/4", screen.puzzleText.text);
		Assert.True(exceptions == "", exceptions);
	}

	// A player past the power-ups' unlock, with a super swap in stock, taps it on bob's board: the super swap opens, and its
	// confirm changes the rack.
	[Fact]
	public void AConfirmedSuperSwapChangesTheRack()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Start(() => Game.PowerupSuperSwapCount == 1, 25, () => Game.PowerupSuperSwapCount = 1);
		var game = OpenBoard("bob");
		string rack = game.Rack;
		var powerup = PowerupManager.instance.superSwapPowerup;
		exceptions += StartTests.RunFrames(() => powerup.interactable);
		powerup.OnPointerDown(new PointerEventData(EventSystem.current));
		powerup.OnPointerUp(new PointerEventData(EventSystem.current));
		exceptions += StartTests.RunFrames(() => GameBoardSuperSwapPopup.instance != null && GameBoardSuperSwapPopup.instance.gameObject.activeInHierarchy);
		Pointer.Press(GameBoardSuperSwapPopup.instance.transform.Find("panel/ConfirmButton").gameObject);
		exceptions += StartTests.RunFrames(() => game.Rack != rack);
		Assert.NotEqual(rack, game.Rack);
		Assert.Equal(game.TurnCount, game.PowerupSuperSwapTurn);
		Assert.True(exceptions == "", exceptions);
	}

	// The opponent's game from its home panel, up to its board.
	static MultiPlayerGame OpenBoard(string opponent)
	{
		var game = UIController.ymList.Find(g => g.GetOpponentRefId() == opponent);
		StartTests.RunFrames(() => MpGameList.instance.HomePanelMap.ContainsKey(game.GameId));
		((Button)Part1World.Get(MpGameList.instance.HomePanelMap[game.GameId].GetComponent<YourMovePanel>(), "button")).onClick.Invoke();
		StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)));
		return game;
	}

	// Characters typed on the console's keyboard, then frames until done.
	static string Type(string text, System.Func<bool> done)
	{
		var keyboard = System.Console.In;
		System.Console.SetIn(new System.IO.StringReader(text));
		try { return StartTests.RunFrames(done); }
		finally { System.Console.SetIn(keyboard); }
	}
}
