/*
 * Exercises the board's popups against a real MultiPlayerGame. The constructor builds the scene
 * pieces GameController uses, a small dictionary and a new game laid out on the board. Each test
 * attaches a prefab, opens it through the board, presses a button and runs frames so the close can
 * finish. The checks cover whose turn it is, the paused flag, the rack and the game's status.
 */
using System.Reflection;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardPopupTests : GameTest
{
	private readonly GameController board;
	private readonly MultiPlayerGame game;

	public BoardPopupTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		Game.LoadGameData();
		SceneKit.SilentConnection();
		SceneKit.Dictionary("cat", "act", "at", "ta", "tea", "eat", "ate", "rat", "tar", "art");
		SceneKit.Sound();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
		new GameObject("LoadImage").AddComponent<LoadImage>();
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		var hud = new GameObject("GameBoardBottomHUD").AddComponent<GameBoardBottomHUD>();
		hud.swapConfirmationPanel = new GameObject("swapConfirmationPanel").AddComponent<RectTransform>();
		hud.swapConfirmationPanel.gameObject.AddComponent<CanvasGroup>();
		hud.swap = new GameObject("swap").AddComponent<Button>();
		hud.superSwap = new GameObject("superSwap").AddComponent<Button>();

		board = new GameObject("GameController").AddComponent<GameController>();
		board.letterTileCanvas = new GameObject("letterTileCanvas");
		game = new MultiPlayerGame();
		game.CreateNewGame("opp", "", "Opponent");
		// The static current game and the board's game are the same object, so checks on game see
		// what the board changed.
		GameController.currentGame = game;
		board.UpdateGameBoard(game);
	}

	/// <summary>A popup prefab as the board scene holds it: inactive, its panel and background set.</summary>
	private static GameObject Prefab<T>() where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		var popup = go.AddComponent<T>();
		var panel = new GameObject("panel").AddComponent<RectTransform>();
		panel.transform.SetParent(go.transform);
		var background = new GameObject("background").AddComponent<Image>();
		background.transform.SetParent(go.transform);
		// The panel and background fields are private, so reflection sets them. For a popup type
		// without fields of exactly these names, GetField returns null and SetValue throws.
		typeof(T).GetField("panel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, panel);
		typeof(T).GetField("popupBackground", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, background);
		return go;
	}

	[Fact]
	public void PassPopupPassesTheTurn()
	{
		board.passPopupPrefab = Prefab<GameBoardPassPopup>();
		board.PassButtonClicked();
		var popup = Object.FindObjectOfType<GameBoardPassPopup>();
		Assert.True(board.paused);

		popup.PassButtonClicked();
		// The 120 frames let the popup close. By then the turn has passed, the board is unpaused
		// and the popup is destroyed, which Unity's bool check reports as false.
		FrameLoop.Run(120);

		Assert.False(game.CheckIfSelfTurn());
		Assert.False(board.paused);
		Assert.False(popup);
	}

	[Fact]
	public void ClosingThePassPopupKeepsTheTurn()
	{
		board.passPopupPrefab = Prefab<GameBoardPassPopup>();
		board.PassButtonClicked();
		var popup = Object.FindObjectOfType<GameBoardPassPopup>();

		// Closing leaves the turn with the player and only unpauses the board and removes the
		// popup.
		popup.CloseButtonClicked();
		FrameLoop.Run(120);

		Assert.True(game.CheckIfSelfTurn());
		Assert.False(board.paused);
		Assert.False(popup);
	}

	[Fact]
	public void ResignPopupEndsTheGameForTheOpponent()
	{
		board.resignPopupPrefab = Prefab<GameBoardResignGamePopup>();
		board.ResignButtonClicked();
		var popup = Object.FindObjectOfType<GameBoardResignGamePopup>();

		popup.ResignButtonClicked();
		FrameLoop.Run(120);

		// Resigning as the first player ends the game with status ResignedP1.
		Assert.True(game.GameOver);
		Assert.Equal(GameStatus.ResignedP1, game.GameStatus);
	}

	[Fact]
	public void ConfirmationDialogAsksBeforePassingAndCancelKeepsTheTurn()
	{
		var prefab = new GameObject("GameBoardConfirmationDialog");
		prefab.SetActive(false);
		var dialog = prefab.AddComponent<GameBoardConfirmationDialog>();
		dialog.confirmationDialogText = new GameObject("text").AddComponent<TMPro.TextMeshProUGUI>();
		dialog.panel = new GameObject("panel");
		dialog.panel.AddComponent<RectTransform>();
		dialog.blackOverlay = new GameObject("overlay").AddComponent<Image>();
		board.confirmationDialogPrefab = prefab;

		// With only the confirmation dialog prefab set, pass opens that dialog. Cancel keeps the
		// turn, while a second pass followed by yes gives the turn away.
		board.PassButtonClicked();
		var shown = Object.FindObjectOfType<GameBoardConfirmationDialog>();
		Assert.Equal("Would you like to pass your turn?", shown.confirmationDialogText.text);
		shown.CancelButtonClicked();
		FrameLoop.Run(120);
		Assert.True(game.CheckIfSelfTurn());
		Assert.False(board.paused);

		board.PassButtonClicked();
		Object.FindObjectOfType<GameBoardConfirmationDialog>().YesButtonClicked();
		FrameLoop.Run(120);
		Assert.False(game.CheckIfSelfTurn());
	}

	[Fact]
	public void SuperSwapPopupConfirmedGivesANewRackAndKeepsTheTurn()
	{
		board.superSwapPrefab = Prefab<GameBoardSuperSwapPopup>();
		board.superSwapPrefab.GetComponent<GameBoardSuperSwapPopup>().superSwapDottedLines = new GameObject[0];
		string rack = game.Rack;
		// EnableSuperSwap opens the popup, and after 60 frames the board allows swapping. Closing
		// it with true deals a new rack, records the current turn as the super swap turn and keeps
		// the turn.
		board.EnableSuperSwap();
		var popup = Object.FindObjectOfType<GameBoardSuperSwapPopup>();
		FrameLoop.Run(60);
		Assert.True(board.canSwapTiles);

		popup.CloseSuperSwap(true);
		FrameLoop.Run(120);

		Assert.NotEqual(rack, game.Rack);
		Assert.Equal(game.TurnCount, game.PowerupSuperSwapTurn);
		Assert.True(game.CheckIfSelfTurn());
		Assert.False(board.paused);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void SuperSwapConfirmedOnTheBroadcastBarSpendsOne()
	{
		// Three super swaps are in stock, and confirming one from the broadcast bar must leave
		// two.
		Game.PowerupSuperSwapCount = 3;
		new GameObject("BroadcastTopHUD").AddComponent<BroadcastTopHUD>().ripples = new GameObject("ripples");
		var bar = new GameObject("BroadcastBottomHUD");
		// The bar stays inactive while its fields are filled and is switched on afterwards, so its
		// startup code finds them all set.
		bar.SetActive(false);
		var hud = bar.AddComponent<BroadcastBottomHUD>();
		hud.swapConfirmationPanel = new GameObject("swapConfirmationPanel", typeof(RectTransform), typeof(CanvasGroup)).GetComponent<RectTransform>();
		hud.swap = new GameObject("swap").AddComponent<Button>();
		hud.superSwap = new GameObject("superSwap").AddComponent<Button>();
		hud.makeYourMoveButton = new GameObject("makeYourMoveButton", typeof(Image));
		hud.makeYourMoveButtonWELRERENGradient = hud.makeYourMoveButton.AddComponent<WELREREN.WELRERENGradient>();
		hud.makeYourMoveButtonWELRERENGradient.useTheme = false;
		hud.moreSection = new GameObject("moreSection").AddComponent<CanvasGroup>();
		hud.moreButton = new GameObject("moreButton", typeof(Button));
		bar.SetActive(true);
		board.superSwapPrefab = Prefab<GameBoardSuperSwapPopup>();
		board.superSwapPrefab.GetComponent<GameBoardSuperSwapPopup>().superSwapDottedLines = new GameObject[0];
		var broadcast = new MultiPlayerGame();
		broadcast.CreateNewGame("mbna", "", "Broadcast");
		// The board is switched to a game against the broadcast opponent id, and the super swap is
		// confirmed through the broadcast bar's SuperSwapApplied.
		board.UpdateGameBoard(broadcast);
		string rack = broadcast.Rack;
		board.EnableSuperSwap();
		FrameLoop.Run(60);

		hud.SuperSwapApplied();
		FrameLoop.Run(120);

		Assert.Equal(2, Game.PowerupSuperSwapCount);
		Assert.NotEqual(rack, broadcast.Rack);
		Assert.True(broadcast.CheckIfSelfTurn());
		Assert.False(board.canSwapTiles);
	}

	[Fact]
	public void SuperSwapPopupClosedKeepsTheRack()
	{
		board.superSwapPrefab = Prefab<GameBoardSuperSwapPopup>();
		string rack = game.Rack;
		board.EnableSuperSwap();
		FrameLoop.Run(60);
		// Closing without confirming keeps the rack and turns swap mode off.
		Object.FindObjectOfType<GameBoardSuperSwapPopup>().CloseButtonClicked();
		FrameLoop.Run(120);

		Assert.Equal(rack, game.Rack);
		Assert.False(board.canSwapTiles);
	}

	[Fact]
	public void BlankTileTakesTheLetterPickedForIt()
	{
		board.selectJokerPrefab = new GameObject("GameBoardSelectJoker");
		board.selectJokerPrefab.SetActive(false);
		Prefabs.Blank(board.selectJokerPrefab, typeof(GameBoardSelectJoker));
		// The asterisk is the blank tile and comes first in the rack, so UITiles[0] is the blank.
		game.Rack = "*ATERSN";
		board.UpdateGameBoard(game);
		// This is the index of the middle square in the flattened grid. For example, a GridDim of
		// 15 gives 7 * 15 + 7 = 112.
		int centre = game.GridDim / 2 * game.GridDim + game.GridDim / 2;
		var blank = board.UITiles[0].GetComponent<UITile>();

		// Dropping the blank pauses the board and opens the letter picker. Tapping C assigns that
		// letter to the tile, marks it as a joker, unpauses the board and closes the picker.
		Pointer.Drag(blank.gameObject, board.BoardSlots[centre].transform.position);
		Assert.True(board.paused);
		Assert.True(board.IsGameBoardSelectJokerLetterEnabled());
		FrameLoop.Run(60);
		Pointer.Tap(GameBoardSelectJoker.instance.GetComponentsInChildren<WELREREN.WELRERENText>().First(t => t.text == "C").gameObject);
		FrameLoop.Run(60);

		BoardTile tile = blank.boardTile;
		Assert.Equal("C", tile.letter);
		Assert.True(tile.isJoker);
		Assert.False(board.paused);
		Assert.True(board.CheckIfAnyTilePlacedOnGameboard());
		Assert.False(board.IsGameBoardSelectJokerLetterEnabled());
	}

	[Fact]
	public void LetterBagViewerShowsWhatIsLeftAndDimsUsedUpLetters()
	{
		var prefab = new GameObject("GameBoardLetterBagViewer");
		prefab.SetActive(false);
		var viewer = prefab.AddComponent<GameBoardLetterBagViewer>();
		int letters = game.LetterBag.Length;
		var texts = new WELREREN.WELRERENText[letters];
		var groups = new CanvasGroup[letters];
		for (int i = 0; i < letters; i++)
		{
			texts[i] = new GameObject("left" + i).AddComponent<WELREREN.WELRERENText>();
			groups[i] = new GameObject("tile" + i).AddComponent<CanvasGroup>();
		}
		// The viewer's text and canvas group arrays are private and set by reflection, with one
		// entry per letter in the bag.
		typeof(GameBoardLetterBagViewer).GetField("letterTilesLeft", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewer, texts);
		typeof(GameBoardLetterBagViewer).GetField("tileContainerCanvasGroup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewer, groups);
		viewer.panel = new GameObject("panel");
		viewer.panel.AddComponent<RectTransform>();
		viewer.blackOverlay = new GameObject("overlay").AddComponent<Image>();
		board.letterBagViewerPrefab = prefab;
		// One letter's count is set to 0, so that tile must dim to alpha 0.25. All other tiles
		// stay at 1, and every text shows its count.
		game.LetterBag[letters - 2] = 0;

		board.ViewTileBagClicked();

		Assert.Equal(0.25f, groups[letters - 2].alpha);
		for (int i = 0; i < letters; i++)
		{
			Assert.Equal(game.LetterBag[i].ToString(), texts[i].text);
			Assert.Equal(game.LetterBag[i] == 0 ? 0.25f : 1f, groups[i].alpha);
		}
		Assert.True(board.IsGameBoardLetterBagViewerEnabled());
	}
}
