using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Taps on the controls that the host's prefabs wire as their stored wiring does, from the host's start with the servers'
/// stand-in and a returning player on the home list: each reaches the handler the game has for it, and only while shown.
/// </summary>
public class WiredTapsTests : StateRestoringTest
{
	static BottomPanelSingleButton Tab(string name) => (BottomPanelSingleButton)GameWorld.Get(BottomButtonPanel.instance, name);

	// On the home list of her next start, her device holding the experiments her first start synced (the level progression's
	// among them), the quest center's tab, locked at level 0, shows its toaster.
	[Fact]
	public void ALockedBottomBarTabShowsItsToaster()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer(0, "the level progression on", () => LevelProgressionManager.IsFeatureOn);
		exceptions += StartTests.StartAgain("the home list with the bar's quest center tab shown locked", () => StartTests.Home() && !Quests.IsQuestCenterActive
			&& BottomButtonPanel.instance != null && Tab("questsSingleButton") is BottomPanelSingleButton tab && ((GameObject)GameWorld.Get(tab, "LockedIcon")).activeInHierarchy);
		Pointer.Press(Tab("questsSingleButton").ThisButton.gameObject);
		var toaster = ((GameObject)GameWorld.Get(BottomButtonPanel.instance, "toasterGo")).GetComponent<LevelProgressionLockedToaster>();
		Assert.Equal("Unlocks at level " + LevelProgressionManager.GetRewardUnlockLevel(LevelReward.UnlockQC), ((TMPro.TMP_Text)GameWorld.Get(toaster, "toasterText")).text);
		Assert.True(toaster.gameObject.activeInHierarchy);
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));
		Assert.True(exceptions == "", exceptions);
	}

	// On bob's board, the chat's send button sends the line typed on the keyboard.
	[Fact]
	public void TheChatsSendButtonSendsTheLineTyped()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer();
		exceptions += HomeListAndBoardTests.OpenBoard(StartTests.GameWith("bob"));
		Pointer.Press(GameBoardTopHUD.instance.transform.Find("ChatButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the chat taking input", () => PSScreenManager.IsTopBaseScreenOfType(typeof(ChatScreen)) && UIController.instance.eventSystem.activeSelf);
		var chat = ChatScreen.instance;
		chat.chatInputfield.Select();
		exceptions += Type("Good luck Bob", "the line typed", () => chat.chatInputfield.text == "Good luck Bob");
		Pointer.Press((GameObject)GameWorld.Get(chat, "sendButton"));
		Assert.Equal("Good luck Bob", chat.chatPanelContainer.GetComponentInChildren<ChatBubble>(true)?.chatText.text.Trim());
		Assert.True(exceptions == "", exceptions);
	}

	// Bob, suggested to the player, gets his profile's add friend: a tap adds him, and the add is then hidden, so a second
	// tap sends nothing.
	[Fact]
	public void TheProfilesAddFriendAddsOnceAndIsThenHidden()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer();
		FriendsDataManager.AddAsSuggestedFriend("bob");
		UIController.instance.ShowOpponentProfile(new ProfileData("bob"));
		GameObject Add() => ((Component)GameWorld.Get(Object.FindObjectOfType<ProfileScreenV3>(), "friendButton")).gameObject;
		exceptions += StartTests.RunFrames("bob's profile with its add friend", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)) && Add().activeInHierarchy);
		var add = Add();
		Pointer.Press(add);
		exceptions += StartTests.RunFrames("bob added as a friend", () => FriendsDataManager.IsGameFriend("bob"));
		Assert.False(add.activeInHierarchy);
		Pointer.Press(add);
		Assert.Empty((System.Collections.IList)GameWorld.Get(typeof(FriendsDataManager), "gameFriendsToSync"));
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
		string exceptions = StartTests.StartAReturningPlayer(0, "the Christmas theme's experiment", () => Experiments.ChristmasTheme != 0);
		UIController.instance.ShowProfileScreen(null, true, "footer");
		exceptions += StartTests.RunFrames("the profile", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)));
		var profile = Object.FindObjectOfType<ProfileScreenV3>();
		Pointer.Press(profile.transform.Find("InventoryTabPressed").gameObject);
		var previews = profile.gameObject.GetComponentsInChildren<Button>(true).Where(b => b.onClick.GetPersistentEventCount() > 0 && b.onClick.GetPersistentMethodName(0) == nameof(ProfileScreenV3.ChristmasPreviewClicked)).ToList();
		foreach (var preview in previews) Pointer.Press(preview.gameObject);
		FrameLoop.Run(60);
		Assert.Null(Object.FindObjectOfType<ThemePreviewPopup>());
		Pointer.Press((GameObject)GameWorld.Get(profile, "moreThemesTab"));
		exceptions += StartTests.RunFrames("the store", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)));
		Assert.True(exceptions == "", exceptions);
	}

	// The Spell Test from bob's board: the right spelling of the first puzzle, played, brings the second.
	[Fact]
	public void ACorrectSpellTestAnswerLoadsTheNextPuzzle()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// The test's data as this player's start loads it, not an earlier test's.
		SharedFixture.SetStatic(typeof(SpellTestManager), "_instance", null);
		string exceptions = StartTests.StartAReturningPlayer(1, "the spell test open", () => SpellTestManager.CanShowSpellTest());
		exceptions += HomeListAndBoardTests.OpenBoard(StartTests.GameWith("bob"));
		Pointer.Press(SpellTestButton.instance.gameObject);
		exceptions += StartTests.RunFrames("the spell test's intro", () => PSScreenManager.IsTopBaseScreenOfType(typeof(SpellTestIntroPopup)));
		Pointer.Press((GameObject)GameWorld.Get(Object.FindObjectOfType<SpellTestIntroPopup>(), "playButton"));
		var screen = (SpellTestGameScreen)null;
		exceptions += StartTests.RunFrames("the spell test's tiles dealt", () => (screen = Object.FindObjectOfType<SpellTestGameScreen>()) != null && GameWorld.Shown(screen) && screen.tiles.All(t => t.TileLetter != ""));
		Assert.Equal("1/4", screen.puzzleText.text);
		foreach (char letter in (string)GameWorld.Get(GameWorld.Get(screen, "puzzle"), "correctChoice"))
			Pointer.Press(screen.tiles.First(t => t.TileLetter == letter.ToString() && t.StGridSlot == null).gameObject);
		exceptions += StartTests.RunFrames("the spell test's play enabled", () => screen.playButtonEnabled.activeSelf);
		Pointer.Press(screen.transform.Find("PlayButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the second puzzle", () => screen.puzzleText.text == "2/4");
		Assert.Equal("2/4", screen.puzzleText.text);
		Assert.True(exceptions == "", exceptions);
	}

	// A player past the power-ups' unlock, with a super swap in stock, taps it on bob's board: the super swap opens, and its
	// confirm changes the rack; the board's search then finds the moves of the new rack.
	[Fact]
	public void AConfirmedSuperSwapChangesTheRack()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = HoldOnBobsBoard("the super swap", () => PowerupManager.instance.superSwapPowerup, () => Game.PowerupSuperSwapCount = 1, () => Game.PowerupSuperSwapCount == 1);
		var game = StartTests.GameWith("bob");
		string rack = game.Rack;
		exceptions += StartTests.RunFrames("the super swap popup", () => GameBoardSuperSwapPopup.instance != null && GameBoardSuperSwapPopup.instance.gameObject.activeInHierarchy);
		Pointer.Press(GameBoardSuperSwapPopup.instance.transform.Find("panel/ConfirmButton").gameObject);
		var worker = (System.ComponentModel.BackgroundWorker)GameWorld.Get(BotMoveManager.instance, "bw");
		exceptions += StartTests.RunFrames("the rack changed and its moves found", () => game.Rack != rack && !worker.IsBusy && game.PossibleMoves.Count > 0);
		Assert.NotEqual(rack, game.Rack);
		Assert.Equal(game.TurnCount, game.PowerupSuperSwapTurn);
		Assert.All(game.PossibleMoves, m => Assert.True(StartTests.MadeOf(game, game.Rack, m, true), m.Word + " is not made of " + game.Rack));
		Assert.True(exceptions == "", exceptions);
	}

	// A player past the power-ups' unlock, with the power-up named in stock (as stock saves it, and stocked holds once she has
	// started), opens bob's board and, once the power-up can be used, presses and releases it; answers the exceptions logged.
	internal static string HoldOnBobsBoard(string name, System.Func<PowerUp> powerup, System.Action stock, System.Func<bool> stocked)
	{
		string exceptions = StartTests.StartAReturningPlayer(25, name + " in stock", stocked, stock);
		exceptions += HomeListAndBoardTests.OpenBoard(StartTests.GameWith("bob"));
		exceptions += StartTests.RunFrames(name + " usable", () => powerup().interactable);
		Pointer.Hold(powerup().gameObject);
		return exceptions;
	}

	// Characters typed on the console's keyboard, then frames until done, what is waited for.
	internal static string Type(string text, string waitedFor, System.Func<bool> done)
	{
		var keyboard = System.Console.In;
		System.Console.SetIn(new System.IO.StringReader(text));
		try { return StartTests.RunFrames(waitedFor, done); }
		finally { System.Console.SetIn(keyboard); }
	}
}
