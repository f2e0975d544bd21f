/*
 * Waits param1 seconds before completing; text that does not parse as a float gives a zero-second
 * wait.
 */
using System.Collections;
using UnityEngine;

public class WaitForTimeGameAction : GameAction
{
    private float durationInSecs;
    public override IEnumerator GameActionLogicEnumerator()
    {
        if (!float.TryParse(param1, out durationInSecs))
            durationInSecs = 0f;

        yield return new WaitForSeconds(durationInSecs);
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }
}
