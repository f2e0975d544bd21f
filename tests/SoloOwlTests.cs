using System.Linq;
using Xunit;

/// <summary>Where the solo series hides the owl, and the rounds of a catch-the-owl game on the board.</summary>
public class SoloOwlTests : GameRulesTest
{
	[Fact]
	public void EachRoundPutsTheOwlOnAPlayersMoveAwayFromTheCentreAndAWordOverItCatchesIt()
	{
		SharedFixture.SetStatic(typeof(SoloPlayManager), "_instance", null);
		var solo = SoloPlayManager.ManagerData;
		solo.CurrentLevel = 1;
		solo.IsCatchOwlEnabledForCurrentLevel = true;   // as a game of the owl variant starts
		solo.Is5ModeGameplayEnabledForCurrentLevel = true;
		var game = NewBotGame("CATSEQQ", "%SOLOPLAY%1", GRIDTYPE.MINI_9);
		BotIdle();
		int n = game.GridDim;
		Move move = null;

		for (int draw = 0; draw < 20; draw++)   // the move and the cell are drawn at random, once a round
		{
			solo.RoundNo = 0;
			board.UpdateGameBoard(game);
			BotIdle();

			move = solo.OwlCatchingMove;
			int owl = solo.OwlPosition;
			var cells = Enumerable.Range(0, move.Word.Length).Select(i => move.IsAcross ? move.X * n + move.Y + i : (move.X + i) * n + move.Y);
			Assert.Equal(1, solo.RoundNo);
			Assert.Contains(owl, cells);
			Assert.NotEqual(40, owl);   // the centre cell the first word must cover
		}
		Place(move.Word.ToUpper(), move.X, move.Y, move.IsAcross);
		Assert.True(board.ApplyTurn());
		Assert.Equal("1:", solo.OwlCatchStatus);
		BotIdle();
		board.PlayBotMove(null);   // the bot passes: no owl for it

		Assert.Equal("1:0", solo.OwlCatchStatus);
		Assert.Equal(2, solo.RoundNo);
		BotIdle();
	}
}
