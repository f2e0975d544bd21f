/*
 * Uses MiniGameStateMachineManager with WordStrike games. Assigning CurrentlyPlayedMiniGame loads
 * that game's GameStatus into the machine, and a new game begins on the player's turn. ApplyTurn
 * fires an event and writes the resulting state back to the game. An event the current state has
 * no transition for leaves the state unchanged.
 */
using StateMachine;
using UnityEngine;
using Xunit;
using States = StateMachine.MiniGameStateMachineManager.GameStates;
using Events = StateMachine.MiniGameStateMachineManager.Events;

public class MiniGameStateMachineTests : StateRestoringTest
{
	[Fact]
	public void NewGameStartsOnThePlayersTurnAndTurnsPassBetweenPlayerAndBot()
	{
		var manager = new GameObject("MiniGameStateMachine").AddComponent<MiniGameStateMachineManager>();
		var game = new WordStrike();

		manager.CurrentlyPlayedMiniGame = game;
		Assert.Equal(States.PlayerTurnState, game.GameStatus);

		manager.ApplyTurn(game, Events.PassToBot);
		Assert.Equal(States.BotTurnState, game.GameStatus);

		manager.ApplyTurn(game, Events.PassToPlayer);
		Assert.Equal(States.PlayerTurnState, game.GameStatus);
		Assert.Equal(States.PlayerTurnState, manager.currentStateExtension.CurrentGameState);
	}

	[Fact]
	public void SwitchingToASavedGameLoadsItsStateAndIgnoresEventsItsStateDoesNotTake()
	{
		var manager = new GameObject("MiniGameStateMachine").AddComponent<MiniGameStateMachineManager>();
		manager.CurrentlyPlayedMiniGame = new WordStrike();
		// Assigned after a first game, so the switch must load WaitForTurnState instead of keeping
		// the first game's state.
		var saved = new WordStrike { GameStatus = States.WaitForTurnState };

		manager.CurrentlyPlayedMiniGame = saved;
		Assert.Equal(States.WaitForTurnState, manager.currentStateExtension.CurrentGameState);

		// Waiting for the opponent: passing to the bot is not a move from here.
		manager.GetStateMachine().Fire(Events.PassToBot);
		Assert.Equal(States.WaitForTurnState, saved.GameStatus);

		manager.ApplyTurn(saved, Events.Complete);
		Assert.Equal(States.CompletedState, saved.GameStatus);
	}
}
