using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The home list's and the board's screens, opened through the game's own calls from the host's start with the
/// servers' stand-in, each with the parts its code reads from the host's prefabs. The player is a returning one past
/// 80 turns: the home list shows the subscription banner and the challenge carousel.
/// </summary>
public class HomeAndBoardScreensTests : StateRestoringTest
{
	// The store opens with the subscription experiment, which the login's experiment sync brings.
	[Fact]
	public void TheStoreOpensInFocusWithACardForEachCoinPack()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer(81, "the subscriptions' experiment", () => Experiments.Subscriptions != 0);
		UIController.instance.ShowStoreScreen(null, "footer", "");
		exceptions += StartTests.RunFrames("the store", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)));

		Assert.True(exceptions == "", exceptions);
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)));
		Assert.Equal(IAPManager.CoinPackages.Count, Object.FindObjectOfType<StoreScreenV3>().GetComponentsInChildren<StoreV3IAPCard>().Length);
	}

	// A player outside the holiday theme's experiment, whose subscription the login server's sync reports active, opens
	// the store on its rewards tab, as the subscription popup does once she subscribes: with no page left to show, the
	// carousel hides, and the view scrolls to the rewards without the banner's height.
	[Fact]
	public void TheStoreOpenedOnItsRewardsForASubscriberScrollsPastNoBanner()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer(81, "the subscriptions' experiment", () => Experiments.Subscriptions != 0);
		GameWorld.Experiment("christmas_theme", 0);
		try
		{
			Subscriptions.ResponseHandler("{\"s\":true,\"a\":\"sync\",\"c\":\"subs\",\"d\":{\"sub\":{\"s\":\"sub-1\",\"p\":\"pack.monthly\",\"g\":\"10\",\"cl\":1,\"a\":true,\"ls\":4,\"lu\":5,\"l\":6,\"cs\":true,\"c\":0,\"tc\":0,\"j\":false}}}");
			UIController.instance.ShowStoreScreen(null, "", "rewards");
			exceptions += StartTests.RunFrames("the store", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)));
			FrameLoop.Run(60);   // the half-second scroll
			var store = Object.FindObjectOfType<StoreScreenV3>();

			Assert.True(exceptions == "", exceptions);
			Assert.False(((GameObject)GameWorld.Get(store, "carouselSection")).activeSelf);
			Assert.Equal(1685f, ((RectTransform)GameWorld.Get(store, "content")).anchoredPosition.y);
		}
		finally
		{
			SharedFixture.SetStatic(typeof(Subscriptions), "activeOnServer", false);
		}
	}

	// The home list's header is made anew at each show: with no data of hers retrieved, its help center jewel is off.
	[Fact]
	public void TheHomeListsHeaderShowsNoHelpCenterJewelWithNothingRetrieved()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer();
		var header = (MpGameListHeader)GameWorld.Get(MpGameListV2.instance, "mpGameListHeader");

		Assert.True(exceptions == "", exceptions);
		Assert.False(header.ccpaJewelNotif.activeSelf);
	}

	// The weekly quest comes with the quests' download. Its panel on the home carousel, shown while the quest center is open,
	// opens the quest center (QuestPanel.cs:242-249), whose weekly bar offers the reroll of the task in progress.
	[Fact]
	public void TheWeeklyQuestsPanelLeadsToTheRerollOfItsTask()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = StartTests.StartAReturningPlayer(81, "the carousel's quest page", () => Object.FindObjectOfType<HomeCarousel>()?.questPage.activeInHierarchy == true);
		Pointer.Press(Object.FindObjectOfType<HomeCarousel>().questPage.GetComponent<QuestPanel>().panelButton.gameObject);
		exceptions += StartTests.RunFrames("the quest center", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(QuestCenterScreen)));
		var bar = Object.FindObjectOfType<QuestCenterScreen>().GetComponentInChildren<ProgressBarQuest>();
		Pointer.Press(bar.rerollButton);
		exceptions += StartTests.RunFrames("the reroll popup", () => PSScreenManager.IsTopBaseScreenOfType(typeof(RerollPopup)));
		Assert.True(exceptions == "", exceptions);
	}

	// The day's word, fetched at her start, is on the home carousel's word page: a tile for each of its letters, and its first
	// definition.
	[Fact]
	public void TheHomeCarouselsWordPageShowsTheDaysWord()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		SharedFixture.SetStatic(typeof(WOTDManager), "wotd", null);
		SharedFixture.SetStatic(typeof(WOTDManager), "lastSyncTime", 0L);
		string exceptions = StartTests.StartAReturningPlayer(0, "the carousel's word page", () => StartTests.Home() && Object.FindObjectOfType<HomeCarousel>()?.wotdPage.activeInHierarchy == true);
		var page = Object.FindObjectOfType<HomeCarousel>().wotdPage;

		Assert.True(exceptions == "", exceptions);
		Assert.Equal(WOTDManager.Wotd.Wotd.ToUpper().Select(letter => letter.ToString()), page.GetComponentsInChildren<LetterTileDisplayTile>().Select(tile => ((TMPro.TMP_Text)GameWorld.Get(tile, "letterText")).text));
		Assert.Contains(WOTDManager.Wotd.PosDefMap.Values.First().Split("$$")[0], page.GetComponentsInChildren<TMPro.TMP_Text>().Select(text => text.text));
	}

	// The board's more button, its panel closed by the back key and opened again: its pass and the pass popup's pass; then the
	// more panel's resign and the resign popup's resign.
	[Fact]
	public void AGameResignedFromTheBoardShowsTheGameOverDialog()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string exceptions = Board();
		Pointer.Press(GameController.data.transform.Find("MoreButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the more panel", () => Object.FindObjectOfType<GameBoardMorePanel>() != null);
		exceptions += StartTests.Escape("the more panel closed", () => Object.FindObjectOfType<GameBoardMorePanel>() == null);
		Pointer.Press(GameController.data.transform.Find("MoreButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the more panel again", () => Object.FindObjectOfType<GameBoardMorePanel>() != null);
		Pointer.Press(Object.FindObjectOfType<GameBoardMorePanel>().passButton);
		exceptions += StartTests.RunFrames("the pass popup", () => Object.FindObjectOfType<GameBoardPassPopup>() != null);
		Pointer.Press(Object.FindObjectOfType<GameBoardPassPopup>().transform.Find("PassButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the turn passed", () => GameController.currentGame.TurnCount == 1);
		Pointer.Press(Object.FindObjectOfType<GameBoardMorePanel>().transform.Find("ResignButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the resign popup", () => Object.FindObjectOfType<GameBoardResignGamePopup>() != null);
		Pointer.Press(Object.FindObjectOfType<GameBoardResignGamePopup>().transform.Find("ResignButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the game over panel", () => GameController.data.gameOverPanel.activeInHierarchy);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal("YOU RESIGNED!", GameController.data.gameOverPanel.GetComponent<GameOverScrabble>().gameStatusText.text);
	}

	// A returning player with the turns given opens bob's game from its panel on the home list; answers the exceptions logged.
	internal static string Board(int turns = 81)
		=> StartTests.StartAReturningPlayer(turns) + HomeListAndBoardTests.OpenBoard(StartTests.GameWith("bob"));
}
