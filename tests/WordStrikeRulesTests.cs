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
		Assert.Equal(new[] { 3, 3, 4, 4 }, game.GridData.OrderBy(r => r.Key).Select(r => r.Value.Count(c => c != N)));
		foreach (var row in game.GridData.Values)
		{
			Assert.Equal(7, row.Count);
			Assert.All(row.Take(5), c => Assert.True(c == N || c == ScoreMultiplier.DL || c == ScoreMultiplier.TL));
			Assert.All(row.Skip(5), c => Assert.True(c == N || c == ScoreMultiplier.DW || c == ScoreMultiplier.TW));
		}
	}
}
