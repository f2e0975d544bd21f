using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The home list's and the board's screens, opened through the game's own calls from the host's start with the
/// servers' stand-in, each with the parts its code reads from the host's prefabs.
/// </summary>
public class HomeAndBoardScreensTests : Part5Test
{
	// A returning player past 80 turns (the home list shows the subscription banner and the challenge carousel) opens
	// the store, the weekly quest and a panel's board, where the spell test opens from its button and a resigned game
	// shows the game-over dialog; back on the home list the game has a completed panel. No exception is logged.
	[Fact]
	public void ScreensOfTheHomeListAndTheBoardOpenInFocus()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		StartTests.SaveReturningPlayer(81);
		// The store opens with the subscription experiment, which the login's experiment sync brings, as the weekly
		// quest comes with the quests' download.
		string exceptions = StartTests.RunStart(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)) && Experiments.Subscriptions != 0 && WeeklyQuests.CurrentQuest != null);

		UIController.instance.ShowStoreScreen(null, "footer", "");
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)));
		var store = Object.FindObjectOfType<StoreScreenV3>();
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)), exceptions);
		Assert.Equal(IAPManager.CoinPackages.Count, store.GetComponentsInChildren<StoreV3IAPCard>().Length);
		Assert.Equal(3, store.GetComponentsInChildren<StoreScreenV3Card>().Length);
		Assert.Equal(3, store.GetComponentsInChildren<StoreV3FreeRewardCard>().Length);
		PSScreenManager.BackActionOnFocus();
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)));

		UIController.instance.ShowQuestDescriptionPopup(WeeklyQuests.CurrentQuest, true);
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(QuestDescription)));
		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(QuestDescription)));
		PSScreenManager.BackActionOnFocus();
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)));

		var game = UIController.ymList.Find(g => g.GetOpponentRefId() == "bob");
		((Button)Part1World.Get(MpGameList.instance.HomePanelMap[game.GameId].GetComponent<YourMovePanel>(), "button")).onClick.Invoke();
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)));
		Assert.Same(game, GameController.currentGame);

		SpellTestButton.instance.GetComponent<Button>().onClick.Invoke();
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(SpellTestIntroPopup)));
		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(SpellTestIntroPopup)));
		Pointer.Press((GameObject)Part1World.Get(Object.FindObjectOfType<SpellTestIntroPopup>(), "playButton"));
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(SpellTestGameScreen)));
		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(SpellTestGameScreen)));
		Assert.All(Object.FindObjectOfType<SpellTestGameScreen>().tiles, tile => Assert.NotEqual("", tile.TileLetter));
		PSScreenManager.BackActionOnFocus();
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardScreen)));

		// The board's more button, the more panel's resign and the resign popup's resign.
		Pointer.Press(GameController.data.transform.Find("MoreButtonClicked").gameObject);
		exceptions += StartTests.RunFrames(() => Object.FindObjectOfType<GameBoardMorePanel>() != null);
		Pointer.Press(Object.FindObjectOfType<GameBoardMorePanel>().transform.Find("ResignButtonClicked").gameObject);
		exceptions += StartTests.RunFrames(() => Object.FindObjectOfType<GameBoardResignGamePopup>() != null);
		Pointer.Press(Object.FindObjectOfType<GameBoardResignGamePopup>().transform.Find("ResignButtonClicked").gameObject);
		exceptions += StartTests.RunFrames(() => GameController.data.gameOverPanel.activeInHierarchy && UIController.instance.eventSystem.activeSelf);
		Assert.Equal("YOU RESIGNED!", GameController.data.gameOverPanel.GetComponent<GameOverScrabble>().gameStatusText.text);
		// Back closes the more panel, still open over the finished game, then leaves the board.
		PSScreenManager.BackActionOnFocus();
		exceptions += StartTests.RunFrames(() => Object.FindObjectOfType<GameBoardMorePanel>() == null && UIController.instance.eventSystem.activeSelf);
		PSScreenManager.BackActionOnFocus();
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));

		Assert.True(exceptions == "", exceptions);
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));
		Assert.NotNull(MpGameList.instance.HomePanelMap[game.GameId].GetComponent<CompletedGamePanelV2>());
	}
}
