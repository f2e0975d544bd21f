/*
 * Base component for mini-game states. Each entry or exit hook copies the manager's currently
 * played mini-game into miniGame. CheckForGameCompletion asks that game whether it is finished
 * and, if so, fires the Complete event through TriggerState. Subclasses override the hooks and
 * call the base first, so miniGame is current before they use it. TriggerState does nothing here,
 * so completion only causes a transition where a subclass overrides it.
 */
using UnityEngine;
using StateMachine;
public class GenericMiniGameState : MonoBehaviour
{
    
    #region PUBLIC_VARIABLES

    public MiniGame miniGame;
    /// <summary>
    /// If left null in the inspector, this is filled from the manager's singleton in Awake.
    /// </summary>
    public MiniGameStateMachineManager miniGameStateMachineManager;
    
    #endregion
    
    #region CALLBACK FUNCTIONS

    private void Awake()
    {
        // A manager assigned in the inspector wins; the singleton is only a fallback, and if it is
        // also null the hooks below just log an error.
        if (miniGameStateMachineManager == null)
        {
            miniGameStateMachineManager = MiniGameStateMachineManager.Instance;
        }
    }

    #endregion

    #region VIRTUAL FUNCTIONS

    /// <summary>
    /// Hook for a state restored from storage; here it does the same refresh as OnEntry.
    /// </summary>
    public virtual void OnEntryFromStorage()
    {
        if (miniGameStateMachineManager != null)
        {
            miniGame = miniGameStateMachineManager.CurrentlyPlayedMiniGame;
        }
        else
        {
            Debug.LogError("MiniGameStateManager is NULL");
        }
    }
    public virtual void OnEntry()
    {
        if (miniGameStateMachineManager != null)
        {
            miniGame = miniGameStateMachineManager.CurrentlyPlayedMiniGame;
        }
        else
        {
            Debug.LogError("MiniGameStateManager is NULL");
        }
    }

    /// <summary>
    /// Re-reads the game on exit too, so exit work in subclasses uses the current game rather than
    /// the one seen at entry.
    /// </summary>
    public virtual void OnExit()
    {
        if (miniGameStateMachineManager != null)
        {
            miniGame = miniGameStateMachineManager.CurrentlyPlayedMiniGame;
        }
        else
        {
            Debug.LogError("MiniGameStateManager is NULL");
        }
    }

    #endregion

    #region CHECK FUNCTIONS
    /// <summary>
    /// miniGame must already be set by an entry hook, since it is used without a null check. On
    /// true, Complete is fired before returning, so a caller that skips its turn work on true finds
    /// the transition already requested.
    /// </summary>
    public bool CheckForGameCompletion()
    {
        var gameCompleted = miniGame.CheckForGameCompletion();

        if (gameCompleted)
            TriggerState(MiniGameStateMachineManager.Events.Complete);
        return gameCompleted;
    }

    #endregion
    
    #region UI FUNCTIONS

    /// <summary>
    /// Empty by default; subclasses override it to forward the event to the state machine.
    /// </summary>
    public virtual void TriggerState(MiniGameStateMachineManager.Events events)
    {
        
    }
    
    #endregion
}
