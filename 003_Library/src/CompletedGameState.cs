/*
 * Runs the state-machine state for a finished mini game. Entering it runs the mini game's
 * completed-game tasks, and leaving it adds nothing beyond the base exit. As in the bot-turn
 * state, the base call runs first, and any exception from the task step goes to Crashlytics and
 * the Unity log instead of escaping.
 */
using System;
using StateMachine;
using Firebase.Crashlytics;

public class CompletedGameState : GenericMiniGameState
{
    public override void OnEntry()
    {
        base.OnEntry();
        try
        {
            PerformOnEntryTasks();
        }
        catch (Exception e)
        {
            Crashlytics.LogException(e);
            UnityEngine.Debug.LogError("MiniGame : Exception Occured in CompletedGameState :-" + e.Message);
        }
    } 

    public override void OnExit()
    {
        base.OnExit();
        try
        {
            PerformOnExitTasks();
        }
        catch (Exception e)
        {
            Crashlytics.LogException(e);
            UnityEngine.Debug.LogError("MiniGame : Exception Occured in CompletedGameState :-" + e.Message);
        }
    }

    //Perform Any Necessary Tasks
    private void PerformOnEntryTasks()
    {
        miniGame.PerFormCompletedGameTasks();
    }

    /// <summary>
    /// Left empty, so leaving this state does nothing beyond base.OnExit.
    /// </summary>
    private void PerformOnExitTasks()
    {

    }

    public override void TriggerState(MiniGameStateMachineManager.Events events)
    {
        miniGameStateMachineManager.GetStateMachine().Fire(events);
    }
}
