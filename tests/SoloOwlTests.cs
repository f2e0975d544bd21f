using System.Linq;
using Xunit;

/// <summary>Part 5 J8: where the solo series hides the owl the bot may catch.</summary>
public class SoloOwlTests : GameRulesTest
{
	[Fact]
	public void OwlSitsOnACellOfAPossibleMoveAwayFromTheCentreOnTheFirstTurn()
	{
		var game = NewGame("CATSEQQ");
		typeof(SoloPlayManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		SoloPlayManagerData.ManagerDataLoaded = false;
		int n = game.GridDim;

		for (int draw = 0; draw < 30; draw++)   // the move and the cell are drawn at random
		{
			SoloPlayManager.CalculateOwlPosition(game);

			var move = SoloPlayManager.ManagerData.OwlCatchingMove;
			int owl = SoloPlayManager.ManagerData.OwlPosition;
			var cells = Enumerable.Range(0, move.Word.Length).Select(i => move.IsAcross ? move.X * n + move.Y + i : (move.X + i) * n + move.Y);
			Assert.Contains(move, game.PossibleMoves);
			Assert.Contains(owl, cells);
			Assert.NotEqual(40, owl);   // the centre cell the first word must cover
			if (!move.IsAcross) Assert.True(owl > 40);
		}
	}
}
