/*
 * Builds an inactive tile template whose letter and value texts are private fields, plus a hidden
 * score bubble, then calls Init with the word qu-z and the score 31. Each character becomes its
 * own child tile showing the uppercase letter and its value, so qu gives two tiles and the hyphen
 * is worth 0. The bubble turns on and shows the score.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class LetterTileTests : ServerValuesTest
{
	[Fact]
	public void WordBecomesTilesWithLetterValuesAndScoreBubble()
	{
		var tile = new GameObject("Tile", typeof(RectTransform));
		tile.SetActive(false);
		new GameObject("Bg", typeof(RectTransform)).transform.SetParent(tile.transform);
		var letter = new GameObject("Letter").AddComponent<TextMeshProUGUI>();
		var value = new GameObject("Value").AddComponent<TextMeshProUGUI>();
		letter.transform.SetParent(tile.transform); value.transform.SetParent(tile.transform);
		tile.AddComponent<LetterTileDisplayTile>().Set("letterText", letter).Set("scoreText", value);
		var display = new GameObject("Word", typeof(RectTransform)).AddComponent<LetterTileDisplay>();
		var bubble = new GameObject("Bubble", typeof(RectTransform));
		// Starts hidden, so the later activeSelf check shows that Init turned it on.
		bubble.SetActive(false);
		display.tileImage = tile;
		display.Set("bubbleScore", bubble).Set("bubbleScoreText", new GameObject("BubbleText").AddComponent<TextMeshProUGUI>());

		display.Init("qu-z", "31");

		var tiles = display.GetComponentsInChildren<LetterTileDisplayTile>().ToList();
		Assert.Equal(4, tiles.Count);
		string Text(LetterTileDisplayTile t, string f) => ((TMP_Text)PrivateFields.Get(t, f)).text;
		Assert.Equal(new[] { "Q", "U", "-", "Z" }, tiles.Select(t => Text(t, "letterText")));
		Assert.Equal(new[] { "10", "1", "0", "10" }, tiles.Select(t => Text(t, "scoreText")));
		Assert.True(bubble.activeSelf);
		Assert.Equal("31", ((TMP_Text)PrivateFields.Get(display, "bubbleScoreText")).text);
	}
}
