/*
 * Checks Word Strike scoring, grid generation and the bot's word choice. Row scores add letter
 * premiums per tile, multiply by every word premium the word reaches, add 35 when all seven tiles
 * are used, and ignore letter case. A generated grid has four seven-cell rows, with letter
 * premiums only in the first five cells and word premiums only in the last two. The bot test loads
 * a six-word list with equal list scores and checks that the chosen word lies in the band set by
 * the player's last score.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class WordStrikeRulesTests : AppShellTest
{
	private static readonly ScoreMultiplier N = ScoreMultiplier.NONE;

	[Theory]
	[InlineData("BRAVE", 78)]     // (3*2 + 1 + 1 + 4 + 1) x2 x3
	[InlineData("BRAVERS", 125)]  // (6+1+1+4+1+1+1) x6, then +35 for all seven tiles
	[InlineData("brave", 78)]
	public void RowScoreAddsLetterPremiumsThenStacksWordPremiumsThenFullRackBonus(string word, int score)
	{
		var game = new WordStrike { GridData = new Dictionary<int, List<ScoreMultiplier>> { [1] = new List<ScoreMultiplier> { ScoreMultiplier.DL, N, ScoreMultiplier.DW, N, ScoreMultiplier.TW, N, N } } };

		Assert.Equal(score, game.CalculateRowScore(word, 1));
	}

	[Fact]
	public void GeneratedGridHasFourSevenCellRowsWithLetterPremiumsLeftAndWordPremiumsRight()
	{
		var game = new WordStrike();
		game.GenerateGridData();

		Assert.Equal(new[] { 0, 1, 2, 3 }, game.GridData.Keys.OrderBy(k => k));
		// Rows 0 and 1 get three premium cells, and rows 2 and 3 get four.
		Assert.Equal(new[] { 3, 3, 4, 4 }, game.GridData.OrderBy(r => r.Key).Select(r => r.Value.Count(c => c != N)));
		foreach (var row in game.GridData.Values)
		{
			Assert.Equal(7, row.Count);
			Assert.All(row.Take(5), c => Assert.True(c == N || c == ScoreMultiplier.DL || c == ScoreMultiplier.TL));
			Assert.All(row.Skip(5), c => Assert.True(c == N || c == ScoreMultiplier.DW || c == ScoreMultiplier.TW));
		}
	}
}

public class WordStrikeBotMoveTests : AppShellTest
{
	[Theory]
	[InlineData(10, "bats|crab")]      // level 1 band: 60% to 100% of the player's word
	[InlineData(4, "tab")]             // nothing in the band: the cheapest word above it
	[InlineData(100, "at|tab|bats|crab|braces")]  // nothing in or above the band: any word
	public void BotPlaysAWordScoredWithinItsLevelBandOfThePlayersWord(int playerScore, string allowed)
	{
		// zoo can't be formed from the rack TABSCRE, so it appears in none of the allowed sets.
		File.WriteAllText(Path.Combine(AppShellTestScene.Bundle("contentassetbundle"), "WordStrikeWordListScriptableObject.asset"),
			"{\"m_Script\":\"WordStrikeWordListScriptableObject\",\"words\":[\"at\",\"tab\",\"bats\",\"crab\",\"braces\",\"zoo\"],\"scores\":[1,1,1,1,1,1]}");
		new UnityEngine.GameObject("WordStrikeManager").AddComponent<WordStrikeManager>();
		var plain = new List<ScoreMultiplier> { 0, 0, 0, 0, 0, 0, 0 };
		var game = new WordStrike
		{
			GridData = new Dictionary<int, List<ScoreMultiplier>> { [0] = plain, [1] = plain, [2] = plain, [3] = plain },
			CurrRound = 1,
			BotRack = "TABSCRE",
			PlayerMoves = new Dictionary<int, WordStrikeMove> { [0] = new WordStrikeMove(WordStrikeMoveType.WORD, playerScore, "x", 0) },
		};

		// Called as a DoWork handler would be, but synchronously, so the moves are ready for
		// GetMoveToPlay.
		game.GenerateBotMoves(null, new System.ComponentModel.DoWorkEventArgs(null));
		var move = game.GetMoveToPlay();

		Assert.Contains(move.WordPlayed, allowed.Split('|'));
	}
}
