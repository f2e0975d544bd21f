/*
 * Mini-game state for the player's turn. Each hook first runs the base refresh of miniGame, then
 * its own task inside a try/catch. The catch reports any exception to Crashlytics and logs it, so
 * it never escapes into the state machine. On entry, normal or from storage, the game is checked
 * for completion first, and only an unfinished game runs its turn-entry tasks. TriggerState
 * forwards events to the manager's state machine, so the Complete event from the completion check
 * causes a real transition.
 */
using UnityEngine;
using StateMachine;
public class PlayerTurnState : GenericMiniGameState
{
    #region CALLBACKS FUNCTIONS

    public override void OnEntry()
    {
        // The base call must come first so miniGame holds the current game before the tasks use
        // it.
        base.OnEntry();
        try
        {
            PerformOnEntryTasks();
        }
        catch (System.Exception ex)
        {
            Firebase.Crashlytics.Crashlytics.LogException(ex);
            Debug.LogError("MiniGame : Exception Occured in PlayerTurnState :-" + ex.Message);
        }
    }

    public override void OnExit()
    {
        base.OnExit();

        try
        {
            PerformOnExitTasks();
        }
        catch (System.Exception ex)
        {
            Firebase.Crashlytics.Crashlytics.LogException(ex);
            Debug.LogError("MiniGame : Exception Occured in PlayerTurnState :-" + ex.Message);
        }
    }

    public override void OnEntryFromStorage()
    {
        base.OnEntryFromStorage();
        try
        {
            PerformOnEntryTasks();
        }
        catch (System.Exception ex)
        {
            Firebase.Crashlytics.Crashlytics.LogException(ex);
            Debug.LogError("MiniGame : Exception Occured in PlayerTurnState :-" + ex.Message);
        }
    }

    #endregion

    #region UTILITY FUNCTIONS

    private void PerformOnEntryTasks()
    {
        // A finished game has already fired Complete inside the check, so turn setup is skipped.
        if (!CheckForGameCompletion())
        {
            if(miniGame == null)
            {
                Debug.LogError("MiniGame object was null");
            }
            else
            miniGame.PerformPlayerTurnStateEntryTasks();
        }
    }

    private void PerformOnExitTasks()
    {
        // There is no null check here; a null game throws, and OnExit's handler catches it.
        miniGame.PerformPlayerTurnStateExitTasks();
    }

    #endregion

    #region UI FUNCTIONS

    public override void TriggerState(MiniGameStateMachineManager.Events events)
    {
        miniGameStateMachineManager.GetStateMachine().Fire(events);
    }

    #endregion
}
