/*
 * Waits until a game action event whose enum name equals param1 is raised, listening from start
 * until the wait ends; an empty param1 completes at once.
 */
using System.Collections;
using UnityEngine;

public class WaitForNextGameAction : GameAction
{
    public override void StartGameAction(bool isSubSequence = false)
    {
        base.StartGameAction(isSubSequence);
        GameEvents.OnGameActionRaised += OnEventReceived;
    }

    public void OnEventReceived(Constants.GameActionType param)
    {
        // The match compares enum name text, so param1 must spell a Constants.GameActionType value
        // exactly.
        if (param.ToString() == param1)
        {
            isCompleted = true;
        }
    }

    public override IEnumerator GameActionLogicEnumerator()
    {       
        GameActionLogic();
        yield return new WaitUntil(() => isCompleted);
        GameEvents.OnGameActionRaised -= OnEventReceived;
        OnGameActionCompleted();
        yield return null;
    }


    private void GameActionLogic()
    {
        if(string.IsNullOrEmpty(param1))
        {
            isCompleted = true;
        }
    }
}
