/*
 * Runs another named action sequence and waits until the manager reports it completed; the
 * completion handler is attached at start and removed once the wait ends.
 */
using System.Collections;
using UnityEngine;

public class ExecuteNestedSequenceAction : GameAction
{
    public override void StartGameAction(bool isPartOfSubSequence)
    {
        base.StartGameAction(isPartOfSubSequence);
        GameEvents.OnSequenceComplete += OnSequenceComplete;
    }

    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        yield return new WaitUntil(() => isCompleted);
        GameEvents.OnSequenceComplete -= OnSequenceComplete;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        // Inside a sub-sequence, or with no sequence name or no manager, nothing is started and
        // the action completes at once.
        if (!string.IsNullOrEmpty(param1) && ActionSequenceManager.instance != null && !IsPartOfSubSequence)
            ActionSequenceManager.instance.ExecuteSubSequence(param1);
        else
            isCompleted = true;
    }

    private void OnSequenceComplete(string seqName)
    {
        if (ActionSequenceManager.instance.IsSequenceCompleted(param1))
        {
            isCompleted = true;
        }
    }
}
