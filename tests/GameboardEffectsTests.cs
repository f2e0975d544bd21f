using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Gameboard effects that carry logic, the special-bingo word panel.</summary>
public class GameboardEffectsTests : Part1Test
{
	[Fact]
	public void SpecialBingoSpellsTheWordInScoredTilesThenShowsItsScore()
	{
		var bingo = Part1World.Add<BingoDataController>();
		Part1World.Set(bingo, "displayHeadingText", Part1World.Add<TextMeshProUGUI>(bingo.gameObject));
		Part1World.Set(bingo, "displaySubHeadingText", Part1World.Add<TextMeshProUGUI>(bingo.gameObject));
		Part1World.Set(bingo, "plusIcon", new GameObject("Plus"));
		var shield = Part1World.Add<TextMeshProUGUI>(bingo.gameObject);
		Part1World.Set(bingo, "bingoSheildText", shield);
		Part1World.Set(bingo, "bingoSheildSubText", Part1World.Add<TextMeshProUGUI>(bingo.gameObject));
		// The word panel as the celebration prefab holds it: a hidden tile template, the score bubble, the container.
		var panel = Part1World.Add<SpecialBingoWordPanel>(bingo.gameObject, "SpecialBingoWordPanel");
		var tile = Part1World.Add<RectTransform>(null, "Tile").gameObject;
		tile.SetActive(false);
		Part1World.Add<RectTransform>(tile, "Face");
		tile.AddComponent<CanvasGroup>().alpha = 0;
		var tileComp = tile.AddComponent<LetterTileDisplayTile>();
		Part1World.Set(tileComp, "letterText", Part1World.Add<TextMeshProUGUI>(tile, "Letter"));
		Part1World.Set(tileComp, "scoreText", Part1World.Add<TextMeshProUGUI>(tile, "Score"));
		var bubble = Part1World.Add<RectTransform>(panel.gameObject, "Bubble").gameObject;
		bubble.SetActive(false);
		var container = new GameObject("Container");
		container.SetActive(false);
		Part1World.Set(panel, "tileImage", tile);
		Part1World.Set(panel, "bubbleScore", bubble);
		Part1World.Set(panel, "bubbleScoreText", Part1World.Add<TextMeshProUGUI>(bubble));
		Part1World.Set(panel, "animationContainer", container);
		Part1World.Set(bingo, "_specialBingoWordPanel", panel.gameObject);

		bingo.Init(BingoTypes.SpecialBingo, 72, "quiz");
		FrameLoop.RunFrame();

		var tiles = panel.GetComponentsInChildren<LetterTileDisplayTile>().Where(t => t.gameObject != tile).ToList();
		Assert.Equal(new[] { "Q", "U", "I", "Z" }, tiles.Select(t => t.GetComponentsInChildren<TMP_Text>()[0].text));
		Assert.Equal(Constants.LETTER_SCORE['Q' - 'A'].ToString(), tiles[0].GetComponentsInChildren<TMP_Text>()[1].text);
		Assert.True(bubble.activeSelf);
		Assert.Equal("72", bubble.GetComponentInChildren<TMP_Text>().text);
		Assert.Equal("72", shield.text);
		Assert.False(container.activeSelf);   // the container opens once the last tile has popped in
		Part1World.RunFramesUntil("the container open", 60, () => container.activeSelf);
		Assert.Equal(1f, tiles[3].GetComponent<CanvasGroup>().alpha);
	}
}
