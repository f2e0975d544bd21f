/*
 * Tells the active D0FtueScreen which letter to place and where, and with a score parameter also
 * shows the score and enables play.
 */
using System;
using System.Collections;

public class PlaceLetterAction : GameAction
{
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        D0FtueScreen screen = ActionSequenceManager.instance.CurrentlyActiveScreen as D0FtueScreen;
        int position = 0;
        // A non-numeric param2 leaves position 0; an active screen of another type makes screen
        // null and the next call throws.
        Int32.TryParse(param2, out position);
        screen.SetupLetterToBePlaced(param1, position);
        screen.SetupBoardSlots(position);

        //this is the 3rd move and has score
        if (!string.IsNullOrEmpty(param3))
        {
            screen.SetupScoreOnWord(param3, true);
            screen.EnablePlayButton();
            screen.PlayFillAnimation();
        }

    }
}
