/*
 * Runs the state-machine state for the bot's turn. On entry it asks the inherited completion check
 * first and hands control to the mini game's bot-turn entry tasks only when that check returns
 * false. On exit it runs the bot-turn exit tasks. In both cases the base entry or exit runs first,
 * and any exception from the task step goes to Crashlytics and the Unity log instead of
 * propagating.
 */
using System;
using StateMachine;
using Firebase.Crashlytics;

public class BotTurnState : GenericMiniGameState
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
            UnityEngine.Debug.LogError("MiniGame : Exception Occured in BotTurnState :-" + e.Message);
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
            UnityEngine.Debug.LogError("MiniGame : Exception Occured in BotTurnState :-" + e.Message);
        }
    }

    private void PerformOnEntryTasks()
    {
        var dealWinCheckResponse = CheckForGameCompletion();
        if (!(dealWinCheckResponse))
        {
            miniGame.PerformBotTurnStateEntryTasks();
        }
    }

    private void PerformOnExitTasks()
    {
        miniGame.PerformBotTurnStateExitTasks();
    }

    public override void TriggerState(MiniGameStateMachineManager.Events events)
    {
        miniGameStateMachineManager.GetStateMachine().Fire(events);
    }

}
