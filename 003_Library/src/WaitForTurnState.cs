/*
 * Mini-game state whose entry and exit only refresh miniGame through the base hooks. Each hook
 * then calls an empty task method inside a try/catch that logs any exception; unlike
 * PlayerTurnState, nothing is sent to Crashlytics. Entry from storage uses the base hook
 * unchanged. TriggerState forwards events to the manager's state machine.
 */
using UnityEngine;
using StateMachine;
public class WaitForTurnState : GenericMiniGameState
{
    #region CALLBACK FUNCTIONS

    public override void OnEntry()
    {
        
        base.OnEntry();
        try
        {
            PerformOnEntryTasks();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("MiniGame : Exception Occured in WaitForTurnState :-" + ex.Message);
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
            Debug.LogError("MiniGame : Exception Occured in WaitForTurnState :-" + ex.Message);
        }
    }

    #endregion

    #region UTILITY FUNCTIONS

    private void PerformOnEntryTasks()
    {
    }

    private void PerformOnExitTasks()
    {
    }

    #endregion

    #region UI FUNCTIONS

    public override void TriggerState(MiniGameStateMachineManager.Events events)
    {
        miniGameStateMachineManager.GetStateMachine().Fire(events);
    }

    #endregion
}
