using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The word strength meter on the classic board (WordStrengthMeterPanel).
public class WordStrengthMeterTests : FreshStartTest
{
	// The panel as the board prefab holds it: a header, and a meter whose second child holds 20 blocks.
	private static (WordStrengthMeterPanel panel, Transform blocks) Panel()
	{
		var go = new GameObject("WordStrengthMeterPanel");
		go.SetActive(false);
		go.AddComponent<Canvas>();
		var panel = go.AddComponent<WordStrengthMeterPanel>();
		panel.header = new GameObject("header");
		panel.headerText = new GameObject("headerText").AddComponent<TextMeshProUGUI>();
		panel.wordsFormedText = new GameObject("wordsFormed").AddComponent<TextMeshProUGUI>();
		panel.wordMeter = new GameObject("wordMeter");
		new GameObject("frame").transform.SetParent(panel.wordMeter.transform);
		var blocks = new GameObject("blocks").transform;
		blocks.SetParent(panel.wordMeter.transform);
		for (int i = 0; i < 20; i++) new GameObject("block" + i).transform.SetParent(blocks);
		go.SetActive(true);
		return (panel, blocks);
	}

	[Theory]
	[InlineData(35, 6)]     // 35 of a best move of 100 is level 3: 6 blocks
	[InlineData(0, 2)]      // level 0 is raised to 1
	[InlineData(150, 20)]   // above the best move is capped at 10
	public void MeterLightsTwoBlocksPerStrengthLevelOfTheBestMove(int score, int blocksLit)
	{
		GameWorld.Add<GameController>();
		FrameLoop.Run(1);   // the board's start, with no tiles laid, before the panel opens
		var game = new MultiPlayerGame();
		game.CreateNewGame("opp", "", "Rival", GRIDTYPE.WxW, false, 0);
		game.PossibleMoves.Add(new Move { Score = 100 });
		GameController.currentGame = game;
		try
		{
			var (panel, blocks) = Panel();
			panel.init(true, new List<string> { "CAT", "AT" }, score);
			panel.PlayWordStrengthMeterAnimation();
			FrameLoop.Run(90);

			Assert.Equal("CAT + AT ", panel.wordsFormedText.text);
			Assert.False(panel.header.activeSelf);
			Assert.Equal(blocksLit, Enumerable.Range(0, 20).Count(i => blocks.GetChild(i).gameObject.activeSelf));
		}
		finally { GameController.currentGame = null; }
	}

	[Fact]
	public void InvalidWordsShowTheHeaderAndNoMeter()
	{
		var (panel, _) = Panel();
		panel.init(false, new List<string> { "XQ", "QZ" });

		Assert.True(panel.header.activeSelf);
		Assert.Equal("Invalid Words", panel.headerText.text);
		Assert.False(panel.wordMeter.activeSelf);
	}
}

// The meter on bob's board, from the host's start with the servers' stand-in: ann, a returning player, lays on their new game's
// board the tiles of a move the board's own search found.
public class WordStrengthMeterBoardTests : StateRestoringTest
{
	string exceptions;

	// Ann's meter stored on as her last move left it, bob's board open on her turn with her moves found.
	MultiPlayerGame Board()
	{
		exceptions = StartTests.StartAReturningPlayer(1, null, null, () => PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE", WordStrengthMeterPanel.WSM_METER_ON));
		var game = StartTests.GameWith("bob");
		exceptions += HomeListAndBoardTests.OpenBoard(game);
		exceptions += StartTests.RunFrames("the board's moves found", () => !game.IsBackgroundWorkerRunnning && game.MovesComputedForTurn == game.TurnCount && game.PossibleMoves.Count > 0);
		return game;
	}

	// A word laid shows the meter's icon valid and its first-time toaster, which, tapped, opens the meter's panel of the words
	// formed; the tiles taken back close it. The word laid backwards, no word, shows the icon invalid.
	[Fact]
	public void TheIconRatesTheWordLaidAndItsToasterOpensThePanelOfTheWordsFormed()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		var game = Board();
		string Backwards(Move m) => new string(m.Word.Reverse().ToArray());
		var move = game.PossibleMoves.First(m => StartTests.MadeOf(game, game.Rack, m, false) && !WordListManager.CheckIfWordPlayable(Backwards(m)));
		StartTests.Lay(game, move);
		var icon = GameController.data.wordStrengthMeterIcon.GetComponent<WSMIcon>();
		Assert.True(icon.gameObject.activeSelf);
		Assert.Equal(WordStrengthMeterPanel.WSM_METER_VALID_SPRITE, icon.icon.sprite?.name);
		exceptions += StartTests.RunFrames("the meter's toaster", () => icon.FtuePanel != null && icon.FtuePanel.activeSelf);
		Pointer.Press(icon.FtuePanel);
		exceptions += StartTests.RunFrames("the meter's panel", () => WordStrengthMeterPanel.instance != null && WordStrengthMeterPanel.instance.gameObject.activeInHierarchy);
		Assert.Equal(move.Word.ToUpper() + " ", WordStrengthMeterPanel.instance.wordsFormedText.text);

		Pointer.Tap(GameBoardBottomHUD.instance.recallButton);
		Assert.False(WordStrengthMeterPanel.instance.gameObject.activeSelf);
		StartTests.Lay(game, new Move { Word = Backwards(move), X = move.X, Y = move.Y, IsAcross = move.IsAcross });
		Assert.True(icon.gameObject.activeSelf);
		Assert.Equal(WordStrengthMeterPanel.WSM_METER_INVALID_SPRITE, icon.icon.sprite?.name);
		Assert.True(exceptions == "", exceptions);
	}

	// Ann lays a word's first letters, a word too, and while its first-time pulse runs the last ones (FOR, then D): 3 s on, one
	// toaster, which, tapped, opens the meter's panel; the last tile taken back, the others left, closes it.
	[Fact]
	public void AWordLaidOnItsFirstLettersMakesOneToasterAndATileTakenBackClosesThePanel()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		var game = Board();
		var (move, first) = game.PossibleMoves.Where(m => StartTests.MadeOf(game, game.Rack, m, false))
			.SelectMany(m => game.PossibleMoves.Where(p => p.X == m.X && p.Y == m.Y && p.IsAcross == m.IsAcross && p.Word.Length < m.Word.Length && m.Word.StartsWith(p.Word)).Select(p => (m, p))).First();
		int k = first.Word.Length;
		StartTests.Lay(game, first);
		float laid = Time.time;
		exceptions += StartTests.RunFrames("a second of the first-time pulse", () => Time.time > laid + 1);
		StartTests.Lay(game, new Move { Word = move.Word.Substring(k), X = move.X + (move.IsAcross ? 0 : k), Y = move.Y + (move.IsAcross ? k : 0), IsAcross = move.IsAcross });
		laid = Time.time;
		exceptions += StartTests.RunFrames("the toaster's 3 s", () => Time.time > laid + 3.5f);
		var icon = GameController.data.wordStrengthMeterIcon.GetComponent<WSMIcon>();
		Assert.Single(GameController.data.letterTileCanvas.GetComponentsInChildren<UnityEngine.EventSystems.EventTrigger>(true), t => t.name == icon.ftueToasterPrefab.name + "(Clone)");

		Pointer.Press(icon.FtuePanel);
		exceptions += StartTests.RunFrames("the meter's panel", () => WordStrengthMeterPanel.instance != null && WordStrengthMeterPanel.instance.gameObject.activeInHierarchy);
		var last = GameController.data.UITiles.Select(t => t.GetComponent<UITile>()).Where(t => t.IsPlaced && t.boardTile != null).OrderByDescending(t => t.boardTile.slotId).First();
		Pointer.Drag(last.boardTile.gameObject, last.transform.parent.position);
		Assert.True(icon.gameObject.activeSelf);
		Assert.False(WordStrengthMeterPanel.instance.gameObject.activeSelf);
		Assert.True(exceptions == "", exceptions);
	}

	// Ann turns the meter off with the more panel's switch: the word she lays next shows no icon.
	[Fact]
	public void TheMeterSwitchedOffShowsNoIconForTheNextWord()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		var game = Board();
		Pointer.Press(GameController.data.transform.Find("MoreButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the more panel taking input", () => Object.FindObjectOfType<GameBoardMorePanel>() != null && UIController.instance.eventSystem.activeSelf);
		var more = Object.FindObjectOfType<GameBoardMorePanel>();
		Pointer.Press(more.transform.Find("WordStrengthMeterButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the switch moved off", () => !more.wsmToggleSwitch.state && UIController.instance.eventSystem.activeSelf);
		exceptions += StartTests.Escape("the more panel closed", () => !GameController.data.IsGameBoardMorePanelEnabled() && UIController.instance.eventSystem.activeSelf);
		StartTests.Lay(game, game.PossibleMoves.First(m => StartTests.MadeOf(game, game.Rack, m, false)));

		Assert.True(GameController.data.CheckIfAnyTilePlacedOnGameboard());
		Assert.False(GameController.data.wordStrengthMeterIcon.activeSelf);
		Assert.True(exceptions == "", exceptions);
	}
}
