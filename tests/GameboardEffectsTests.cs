/*
 * Builds the bingo celebration's texts and its special-bingo word panel by hand, then runs Init
 * with a score and a word. The panel copies a hidden tile template once per letter and fills the
 * score bubble and the shield text. It opens its container only after the last tile has appeared.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Gameboard effects that carry logic, the special-bingo word panel.</summary>
public class GameboardEffectsTests : FreshStartTest
{
	[Fact]
	public void SpecialBingoSpellsTheWordInScoredTilesThenShowsItsScore()
	{
		var bingo = GameWorld.Add<BingoDataController>();
		GameWorld.Set(bingo, "displayHeadingText", GameWorld.Add<TextMeshProUGUI>(bingo.gameObject));
		GameWorld.Set(bingo, "displaySubHeadingText", GameWorld.Add<TextMeshProUGUI>(bingo.gameObject));
		GameWorld.Set(bingo, "plusIcon", new GameObject("Plus"));
		var shield = GameWorld.Add<TextMeshProUGUI>(bingo.gameObject);
		GameWorld.Set(bingo, "bingoSheildText", shield);
		GameWorld.Set(bingo, "bingoSheildSubText", GameWorld.Add<TextMeshProUGUI>(bingo.gameObject));
		// The word panel as the celebration prefab holds it: a hidden tile template, the score bubble, the container.
		var panel = GameWorld.Add<SpecialBingoWordPanel>(bingo.gameObject, "SpecialBingoWordPanel");
		// The template has no parent, is hidden and starts at alpha 0. The panel's copies are
		// every tile under the panel except this one.
		var tile = GameWorld.Add<RectTransform>(null, "Tile").gameObject;
		tile.SetActive(false);
		GameWorld.Add<RectTransform>(tile, "Face");
		tile.AddComponent<CanvasGroup>().alpha = 0;
		var tileComp = tile.AddComponent<LetterTileDisplayTile>();
		GameWorld.Set(tileComp, "letterText", GameWorld.Add<TextMeshProUGUI>(tile, "Letter"));
		GameWorld.Set(tileComp, "scoreText", GameWorld.Add<TextMeshProUGUI>(tile, "Score"));
		var bubble = GameWorld.Add<RectTransform>(panel.gameObject, "Bubble").gameObject;
		bubble.SetActive(false);
		var container = new GameObject("Container");
		container.SetActive(false);
		GameWorld.Set(panel, "tileImage", tile);
		GameWorld.Set(panel, "bubbleScore", bubble);
		GameWorld.Set(panel, "bubbleScoreText", GameWorld.Add<TextMeshProUGUI>(bubble));
		GameWorld.Set(panel, "animationContainer", container);
		GameWorld.Set(bingo, "_specialBingoWordPanel", panel.gameObject);

		// For "quiz" the tiles read Q, U, I, Z. The first shows LETTER_SCORE at index 'Q' - 'A' =
		// 16, and both the bubble and the shield show 72.
		bingo.Init(BingoTypes.SpecialBingo, 72, "quiz");
		FrameLoop.RunFrame();

		var tiles = panel.GetComponentsInChildren<LetterTileDisplayTile>().Where(t => t.gameObject != tile).ToList();
		// Each tile's first text is its letter and its second its score, following the order
		// Letter, then Score.
		Assert.Equal(new[] { "Q", "U", "I", "Z" }, tiles.Select(t => t.GetComponentsInChildren<TMP_Text>()[0].text));
		Assert.Equal(Constants.LETTER_SCORE['Q' - 'A'].ToString(), tiles[0].GetComponentsInChildren<TMP_Text>()[1].text);
		Assert.True(bubble.activeSelf);
		Assert.Equal("72", bubble.GetComponentInChildren<TMP_Text>().text);
		Assert.Equal("72", shield.text);
		Assert.False(container.activeSelf);   // the container opens once the last tile has popped in
		GameWorld.RunFramesUntil("the container open", 60, () => container.activeSelf);
		// Once the container is open, the last tile is fully visible.
		Assert.Equal(1f, tiles[3].GetComponent<CanvasGroup>().alpha);
	}
}
