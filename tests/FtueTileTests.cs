/*
 * Builds a tutorial tile inactive and sets its private letter and score texts through reflection.
 * Setup is then expected to show the letter and that letter's score, with "*" scoring 0.
 */
using System.Reflection;
using UnityEngine;
using WELREREN;
using Xunit;

public class FtueTileTests : GameTest
{
	[Theory]
	[InlineData("Q", "10")]
	[InlineData("E", "1")]
	[InlineData("K", "5")]
	[InlineData("*", "0")]
	public void TutorialTileShowsItsLetterAndScore(string letter, string score)
	{
		// The tile stays inactive so its component does not wake before the private text fields
		// are set.
		var tile = new GameObject("FtueUiTile");
		tile.SetActive(false);
		var ftueTile = tile.AddComponent<FtueUiTile>();
		var letterText = new GameObject("letter").AddComponent<WELRERENText>();
		var scoreText = new GameObject("score").AddComponent<WELRERENText>();
		typeof(FtueUiTile).GetField("letter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ftueTile, letterText);
		typeof(FtueUiTile).GetField("score", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ftueTile, scoreText);

		ftueTile.Setup(letter);

		Assert.Equal(letter, ftueTile.LetterString);
		Assert.Equal(letter, letterText.text);
		Assert.Equal(score, scoreText.text);
	}
}
