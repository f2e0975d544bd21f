/*
 * Abstract base for one mini-game: subclasses provide turn-entry, turn-exit and completion rules,
 * while the base stores the state machine's state. It uses the Appccelerate saver and loader
 * interfaces so that saving copies the current state into GameStatus and loading rebuilds it from
 * there. History states and queued events are not kept: saving them does nothing, and loading them
 * returns null. Games sort by LastPlayed with the newest first, and two games count as equal when
 * their GameId values match.
 */
using System;
using Appccelerate.StateMachine.Infrastructure;
using System.Collections.Generic;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Persistence;
using StateMachine;

public abstract class MiniGame : IStateMachineSaver<MiniGameStateMachineManager.GameStates, MiniGameStateMachineManager.Events>, IStateMachineLoader<MiniGameStateMachineManager.GameStates, MiniGameStateMachineManager.Events>, IComparable<MiniGame>, IEqualityComparer<MiniGame>
{
    
    /// <summary>
    /// Returned by GetGameCompletionType to report how a finished game ended.
    /// </summary>
    public enum CompletionType
    {
        NONE,
        WON,
        LOST,
        DRAW
    }

    // Each kind of mini-game supplies its own rules; the turn states call these on entry and exit.
    public abstract bool CheckForGameCompletion();
    public abstract void PerformPlayerTurnStateEntryTasks();
    public abstract void PerformPlayerTurnStateExitTasks();
    public abstract void PerformBotTurnStateEntryTasks();
    public abstract void PerformBotTurnStateExitTasks();
    public abstract CompletionType GetGameCompletionType();
    public abstract void PerFormCompletedGameTasks();

    public void SaveCurrentState(IInitializable<MiniGameStateMachineManager.GameStates> currentStateId)
    {
        // Only an initialized state is copied; an uninitialized one leaves GameStatus unchanged.
        if (currentStateId.IsInitialized)
        {
            MiniGameStateMachineManager.GameStates state = currentStateId.ExtractOrThrow();
            if (GameStatus != state)
            {
                GameStatus = state;
            }
        }
    }

    public void SaveHistoryStates(IReadOnlyDictionary<MiniGameStateMachineManager.GameStates, MiniGameStateMachineManager.GameStates> historyStates)
    {
    }

    public void SaveEvents(IReadOnlyCollection<EventInformation<MiniGameStateMachineManager.Events>> events)
    {
    }

    public IInitializable<MiniGameStateMachineManager.GameStates> LoadCurrentState()
    {
        // Always returns an initialized state, even when GameStatus is still NotSet.
        var initializableState = Initializable<MiniGameStateMachineManager.GameStates>.Initialized(GameStatus);

        return initializableState;
    }

    public IReadOnlyDictionary<MiniGameStateMachineManager.GameStates, MiniGameStateMachineManager.GameStates> LoadHistoryStates()
    {
        return null;
    }

    public IReadOnlyCollection<EventInformation<MiniGameStateMachineManager.Events>> LoadEvents()
    {
        return null;
    }

    public int CompareTo(MiniGame other)
    {
        // A null game sorts after any real one.
        if (other == null)
        {
            return -1;
        }

        // The arguments are reversed, so a later LastPlayed sorts first.
        return other.LastPlayed.CompareTo(LastPlayed);
    }

    public bool Equals(MiniGame x, MiniGame y)
    {
        // Equality and the hash code both use GameId only, so games with the same id match even if
        // other fields differ.
        return x.GameId.Equals(y.GameId);
    }

    public int GetHashCode(MiniGame obj)
    {
        return obj.GameId.GetHashCode();
    }

    private string _gameId;
    public string GameId { get => _gameId; set => _gameId = value; }


    private long _lastPlayed;
    public long LastPlayed { get => _lastPlayed; set => _lastPlayed = value; }
    private MiniGameStateMachineManager.GameStates _gameStatus = MiniGameStateMachineManager.GameStates.NotSet;

    public MiniGameStateMachineManager.GameStates GameStatus
    {
        get => _gameStatus;
        set
        {
            if (_gameStatus == MiniGameStateMachineManager.GameStates.NotSet || _gameStatus != value)
            {
                _gameStatus = value;
            }
        }
    }
}
