using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The word strength meter on the classic board (WordStrengthMeterPanel).
public class WordStrengthMeterTests : Part1Test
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
		Part1World.Add<GameController>();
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
