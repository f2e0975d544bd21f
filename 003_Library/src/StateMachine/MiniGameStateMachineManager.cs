/*
 * Drives a mini-game's turn flow with an Appccelerate passive state machine whose states are
 * components added to this GameObject. Awake sets the singleton, adds the state components, and
 * then builds and starts the machine, whose entry and exit actions call those components.
 * Assigning CurrentlyPlayedMiniGame either fires StartGame for a fresh game or loads the game's
 * stored state into the machine. The nested extension records the current state id and saves it
 * back into the current MiniGame after every switch or load.
 */
using System;
using System.Collections.Generic;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Extensions;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Machine;
using Appccelerate.StateMachine.Machine.States;
using Appccelerate.StateMachine.Syntax;
using UnityEngine;

namespace StateMachine
{
	public class MiniGameStateMachineManager : MonoBehaviour
	{
		#region MachineConfig
		
		public enum GameStates
		{
			NotSet,
			PlayerTurnState,
			WaitForTurnState,
			BotTurnState,
			CompletedState
		}

		public enum Events
		{
			StartGame,
			PassToBot,
			PassToOpponent,
			PassToPlayer,
			Complete
		}

		public enum GameConfigType
		{
			FirstTurn
		}

		private PassiveStateMachine<GameStates, Events> machine;
		/// <summary>
		/// The extension finds the manager through this field instead of holding a reference, so it
		/// must be set before the machine raises any switch or load.
		/// </summary>
		public static MiniGameStateMachineManager Instance;

		private Dictionary<GameStates,GenericMiniGameState> allStates;
		private MiniGame _currentlyPlayedMiniGame;
		/// <summary>
		/// Created and attached in CreateGameConfig; it is null until Awake has run.
		/// </summary>
		public CurrentStateExtension currentStateExtension;

		public Dictionary<GameStates, GenericMiniGameState> AllStates { get => allStates; set => allStates = value; }

		private void Awake()
		{
			Instance = this;
			// Must run before CreateGameConfig, because the transition table reads these
			// dictionary entries for its entry and exit actions.
			CreateAllStates();
			CreateGameConfig();
		}

		private void CreateAllStates()
		{
			allStates = new Dictionary<GameStates, GenericMiniGameState>();
			allStates[GameStates.PlayerTurnState] = gameObject.AddComponent<PlayerTurnState>();
			allStates[GameStates.WaitForTurnState] = gameObject.AddComponent<WaitForTurnState>();
			allStates[GameStates.BotTurnState] = gameObject.AddComponent<BotTurnState>();
			allStates[GameStates.CompletedState] = gameObject.AddComponent<CompletedGameState>();
		}

		public MiniGame CurrentlyPlayedMiniGame
		{
			get => _currentlyPlayedMiniGame;
			set
			{
				//if empty, reset
				if (value == null)
				{
					_currentlyPlayedMiniGame = null;
					return;
				}

				//machine starting but had no minigame so set it
				if (_currentlyPlayedMiniGame == null)
				{
					_currentlyPlayedMiniGame = value;
					// Only a status-less game on a machine still in NotSet starts fresh. StartGame
					// moves the machine to PlayerTurnState, and SwitchedState then saves that
					// state into the game.
					if (_currentlyPlayedMiniGame.GameStatus == GameStates.NotSet && currentStateExtension.CurrentGameState == GameStates.NotSet)
					{
						machine.Fire(Events.StartGame);
					}
					else
					{
						if (_currentlyPlayedMiniGame.GameStatus == GameStates.NotSet)
						{
							// A status-less game given to a machine that has already left NotSet
							// resumes at the player's turn.
							_currentlyPlayedMiniGame.GameStatus = GameStates.PlayerTurnState;
						}
						LoadExistingGameContent(_currentlyPlayedMiniGame);
					}

					return;
				}

				//machine already working and minigame being changed
				_currentlyPlayedMiniGame = value;

				// Any later assignment replaces the game and loads its content without firing
				// StartGame.
				if (_currentlyPlayedMiniGame.GameStatus == GameStates.NotSet)
				{
					_currentlyPlayedMiniGame.GameStatus = GameStates.PlayerTurnState;
				}

				LoadExistingGameContent(_currentlyPlayedMiniGame);
			}
		}

		public void LoadExistingGameContent(MiniGame game)
		{
			if (machine == null || game == null)
			{
				Debug.LogError("LoadMiniGameState : machine not started/game is null/game status not set");
			}

			// The game is handed to Appccelerate as the loader, which then calls the extension's
			// Loaded override.
			machine.Load(game);
		}

		public void SaveStateContent(MiniGame game)
		{
			if (machine == null || game == null)
			{
				Debug.LogError("SaveStateContent : machine not started/passing empty game/game status not yet set");
			}

			// The game acts as the saver and receives the machine's current state and history.
			machine.Save(game);
		}

		public void ApplyTurn(MiniGame game, Events events)
		{
			if (machine == null || game == null)
			{
				Debug.LogError("ApplyTurn : machine not started/passing empty game/game status not yet set");
			}

			// The event goes to the component registered for the game's stored status. NotSet has
			// no entry in allStates, so the game needs a real status first.
			allStates[game.GameStatus].TriggerState(events);
		}

		private void CreateGameConfig(GameConfigType type = GameConfigType.FirstTurn)
		{
			StateMachineDefinitionBuilder<GameStates, Events> builder = new StateMachineDefinitionBuilder<GameStates, Events>();
			try
			{
				builder.WithInitialState(GameStates.NotSet);

				// NotSet goes to PlayerTurnState on StartGame. PlayerTurnState goes to
				// WaitForTurnState on PassToOpponent or to BotTurnState on PassToBot, and both of
				// those return on PassToPlayer. Complete from any of the three turn states ends in
				// CompletedState, which has no outgoing transitions.
				builder.In(GameStates.NotSet).On(Events.StartGame).Goto(GameStates.PlayerTurnState);
				// The entry and exit actions are the components' methods, so those components must
				// already exist in allStates.
				builder.In(GameStates.PlayerTurnState).ExecuteOnEntry(allStates[GameStates.PlayerTurnState].OnEntry).
					ExecuteOnExit(allStates[GameStates.PlayerTurnState].OnExit).On(Events.PassToOpponent).Goto(GameStates.WaitForTurnState);
				builder.In(GameStates.PlayerTurnState).On(Events.Complete).Goto(GameStates.CompletedState);
				
				builder.In(GameStates.WaitForTurnState).ExecuteOnEntry(allStates[GameStates.WaitForTurnState].OnEntry)
					.ExecuteOnExit(allStates[GameStates.WaitForTurnState].OnExit).On(Events.PassToPlayer).Goto(GameStates.PlayerTurnState);
				builder.In(GameStates.WaitForTurnState).On(Events.Complete).Goto(GameStates.CompletedState);
				
				builder.In(GameStates.CompletedState).ExecuteOnEntry(allStates[GameStates.CompletedState].OnEntry);
				
				builder.In(GameStates.PlayerTurnState).On(Events.PassToBot).Goto(GameStates.BotTurnState);
				builder.In(GameStates.BotTurnState).ExecuteOnEntry(allStates[GameStates.BotTurnState].OnEntry).
					ExecuteOnExit(allStates[GameStates.BotTurnState].OnExit).On(Events.PassToPlayer).Goto(GameStates.PlayerTurnState);
				builder.In(GameStates.BotTurnState).On(Events.Complete).Goto(GameStates.CompletedState);

			}
			catch (Exception e)
			{
				Debug.LogError("MiniGameStateMachine : Exception while creating config");
			}

			// The extension is added before Start so that EnteredInitialState records NotSet.
			machine = builder.Build().CreatePassiveStateMachine();
			currentStateExtension = new CurrentStateExtension();
			machine.AddExtension(currentStateExtension);
			machine.Start();
		}

        #region Extension

        public class CurrentStateExtension : ExtensionBase<GameStates, Events>
        {
	        private MiniGameStateMachineManager _miniGameStateMachineManager;
            public GameStates CurrentGameState { get; private set; }

            public override void SwitchedState(IStateMachineInformation<GameStates, Events> stateMachine, IStateDefinition<GameStates, Events> oldState, IStateDefinition<GameStates, Events> newState)
            {
                // The id is updated before saving, so the game always receives the state that was
                // just entered.
                CurrentGameState = newState.Id;
                _miniGameStateMachineManager = MiniGameStateMachineManager.Instance;
                if (_miniGameStateMachineManager.CurrentlyPlayedMiniGame != null)
                {
                    _miniGameStateMachineManager.SaveStateContent(_miniGameStateMachineManager.CurrentlyPlayedMiniGame);
                }
            }

            public override void Loaded(IStateMachineInformation<GameStates, Events> stateMachineInformation, IInitializable<GameStates> loadedCurrentState, IReadOnlyDictionary<GameStates, GameStates> loadedHistoryStates, IReadOnlyCollection<EventInformation<Events>> events)
            {
	            _miniGameStateMachineManager = MiniGameStateMachineManager.Instance;
	            // With no current game, the base call is skipped and CurrentGameState keeps its
	            // previous value.
	            if (_miniGameStateMachineManager.CurrentlyPlayedMiniGame == null)
	            {
		            return;
	            }
	            base.Loaded(stateMachineInformation, loadedCurrentState, loadedHistoryStates, events);
                // Throws if the loader supplied no current state.
                CurrentGameState = loadedCurrentState.ExtractOrThrow();
                // Loading does not run entry actions, so the state component is notified through
                // OnEntryFromStorage instead.
                _miniGameStateMachineManager.allStates[CurrentGameState].OnEntryFromStorage();
                _miniGameStateMachineManager.SaveStateContent(_miniGameStateMachineManager.CurrentlyPlayedMiniGame);
            }

            public override void EnteredInitialState(
                IStateMachineInformation<GameStates, Events> stateMachine,
                GameStates state,
                ITransitionContext<GameStates, Events> context)
            {
                base.EnteredInitialState(stateMachine, state, context);
                // Records NotSet at Start, which the CurrentlyPlayedMiniGame setter compares
                // against before any event is fired.
                CurrentGameState = state;
            }

        }

        #endregion

        #endregion

        #region GetStateMachine

        public PassiveStateMachine<GameStates, Events> GetStateMachine()
        {
            return machine;
        }
        #endregion
	}
}
