/*
 * Drives the mini-game state machine with a recording game whose turn hooks append to a list, so
 * each test can compare the exact order of state entry and exit tasks. Passing to the bot exits
 * the player state before entering the bot state. A game that is already finished skips the bot's
 * entry task and goes on to completed. An exception from the bot's entry task leaves the machine
 * in the bot state.
 */
using System.Collections.Generic;
using StateMachine;
using Xunit;

public class WordStrikeStatesTests : FreshStartTest
{
	/// <summary>A mini game that records which of its turn tasks the states ran.</summary>
	class RecordingGame : MiniGame
	{
		public readonly List<string> Ran = new List<string>();
		/// <summary>
		/// Returned by CheckForGameCompletion; setting it true makes the bot turn end the game.
		/// </summary>
		public bool Finished;
		public bool BotTaskThrows;
		public override bool CheckForGameCompletion() => Finished;
		public override void PerformPlayerTurnStateEntryTasks() => Ran.Add("player in");
		public override void PerformPlayerTurnStateExitTasks() => Ran.Add("player out");
		/// <summary>
		/// The entry is recorded before the throw, so the log shows the task ran even when it
		/// fails.
		/// </summary>
		public override void PerformBotTurnStateEntryTasks() { Ran.Add("bot in"); if (BotTaskThrows) throw new System.InvalidOperationException("bot failed"); }
		public override void PerformBotTurnStateExitTasks() => Ran.Add("bot out");
		public override CompletionType GetGameCompletionType() => CompletionType.WON;
		public override void PerFormCompletedGameTasks() => Ran.Add("completed");
	}

	[Fact]
	public void TurnPassesToBotAndBackRunningEachStatesTasks()
	{
		var manager = GameWorld.Add<MiniGameStateMachineManager>();
		var game = new RecordingGame { GameId = "ws-1" };

		manager.CurrentlyPlayedMiniGame = game;
		manager.ApplyTurn(game, MiniGameStateMachineManager.Events.PassToBot);
		manager.ApplyTurn(game, MiniGameStateMachineManager.Events.PassToPlayer);

		// The log begins with player in before any bot task, so the game starts in the player turn
		// state.
		Assert.Equal(new[] { "player in", "player out", "bot in", "bot out", "player in" }, game.Ran);
		Assert.Equal(MiniGameStateMachineManager.GameStates.PlayerTurnState, game.GameStatus);
	}

	[Theory]
	[InlineData(true, false, new[] { "player in", "player out", "bot out", "completed" })]   // finished before the bot moves: on to completed
	[InlineData(false, true, new[] { "player in", "player out", "bot in" })]      // a failing bot task is logged, the machine goes on
	public void BotTurnEndsFinishedGameAndSurvivesFailingTask(bool finishedOnBotTurn, bool botThrows, string[] ran)
	{
		var manager = GameWorld.Add<MiniGameStateMachineManager>();
		var game = new RecordingGame { GameId = "ws-2", BotTaskThrows = botThrows };
		manager.CurrentlyPlayedMiniGame = game;
		game.Finished = finishedOnBotTurn;

		manager.ApplyTurn(game, MiniGameStateMachineManager.Events.PassToBot);

		Assert.Equal(ran, game.Ran);
		Assert.Equal(finishedOnBotTurn ? MiniGameStateMachineManager.GameStates.CompletedState : MiniGameStateMachineManager.GameStates.BotTurnState, game.GameStatus);
	}
}
