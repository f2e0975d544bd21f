/*
 * Checks the home list's status texts: the result label from the user's seat, and the line naming
 * the last move. Game builds a two-seat game around the user "me". The label comes from an
 * inactive UIController, and the last-move line from a static method.
 */
using UnityEngine;
using Xunit;

public class GameStatusTextTests : AppShellTest
{
	private static MultiPlayerGame Game(bool meFirst, int status = 5, string lastBy = "them", string lastWord = "", bool over = false, int turns = 4)
	{
		UserWrapper.SyncId = "me";
		var game = new MultiPlayerGame { Player1RefId = meFirst ? "me" : "them", Player2RefId = meFirst ? "them" : "me", GameStatus = status, LastPlayedBy = lastBy, GameOver = over, TurnCount = turns };
		game.Player1Info["nm"] = meFirst ? "Ann Lee" : "Bob Stone";
		game.Player2Info["nm"] = meFirst ? "Bob Stone" : "Ann Lee";
		// The value after the comma in "wl" is the last word, and the cases use it as a move code:
		// "-1" reads as a pass and "-2" as a swap.
		foreach (var info in new[] { game.Player1Info, game.Player2Info }) { info["wl"] = "12," + lastWord; info["sl"] = "20,0"; }
		return game;
	}

	// A scene UIController that has not woken yet: the status text needs none of its state.
	private static UIController Controller()
	{
		var go = new GameObject("UIController");
		go.SetActive(false);
		return go.AddComponent<UIController>();
	}

	[Theory]
	[InlineData(true, GameStatus.WonP1, "YOU WON!")]
	[InlineData(false, GameStatus.WonP1, "YOU LOST!")]
	[InlineData(true, GameStatus.Rejected, "THEY DECLINED")]
	[InlineData(false, GameStatus.Rejected, "YOU DECLINED!")]
	[InlineData(false, GameStatus.ResignedP2, "YOU RESIGNED!")]
	[InlineData(true, GameStatus.ResultTimedOutP2, "THEY TIMED OUT!")]
	[InlineData(true, GameStatus.Draw, "IT'S A DRAW!")]
	[InlineData(true, GameStatus.Started, "")]
	public void ResultLabelIsWordedFromThePlayersSeat(bool meFirst, int status, string label)
	{
		Assert.Equal(label, Controller().GetGameStatus(Game(meFirst, status)));
	}

	/// <summary>
	/// Players are named by first name. With zero turns and the last move the user's, the line
	/// tells that it is the opponent's turn instead.
	/// </summary>
	[Theory]
	[InlineData(true, "me", "-1", 4, "You Passed your turn")]
	[InlineData(false, "them", "-2", 4, "Bob used Swap")]
	[InlineData(true, "them", "-1", 4, "Bob Passed their turn")]
	[InlineData(false, "me", "-1", 0, "It's opponent's turn to play")]
	public void LastMoveLineNamesWhoMovedAndHow(bool meFirst, string lastBy, string word, int turns, string line)
	{
		Assert.Equal(line, UIController.SetLastPlayedString(Game(meFirst, lastBy: lastBy, lastWord: word, turns: turns)));
	}

	/// <summary>
	/// For a finished game, -4 shows "YOU WON!" only to player 1. -5 shows it only to player 2, and
	/// only with 5 turns: with 2 turns the line reads "GAME OVER".
	/// </summary>
	[Theory]
	[InlineData(true, -4, 5, "YOU WON!")]
	[InlineData(false, -4, 5, "GAME OVER")]
	[InlineData(false, -5, 5, "YOU WON!")]
	[InlineData(false, -5, 2, "GAME OVER")]
	public void FinishedGameLineShowsWinOnlyForTheWinningSeat(bool meFirst, int status, int turns, string line)
	{
		Assert.Equal(line, UIController.SetLastPlayedString(Game(meFirst, status, lastWord: "-1", over: true, turns: turns)));
	}
}
