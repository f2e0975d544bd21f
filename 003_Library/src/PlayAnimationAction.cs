/*
 * Starts one animation on the active D0FtueScreen, chosen by param1 as score, rack or word; any
 * other value does nothing.
 */
using System;
using System.Collections;

public class PlayAnimationAction : GameAction
{
    private const string SCORE = "score";
    private const string WORD = "word";
    private const string PLAYER = "player";
    private const string OPPONENT = "opponent";
    private const string RACK = "rack";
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
        // Only the exact text player counts as the player; anything else, including opponent,
        // animates the opponent side.
        bool isPlayer = param2 == PLAYER;

        if (param1 == SCORE)
        {
            int score = 0;
            Int32.TryParse(param3, out score);
            screen.PlayScoreAnimation(isPlayer, score);
        }
        else if (param1 == RACK)
        {
            // For rack, param2 holds new tiles to animate in; an empty param2 plays the plain rack
            // animation instead.
            if (!string.IsNullOrEmpty(param2))
            {
                screen.ReInitTileRackWithAnimation(param2);
                screen.FadeInactiveTiles();
            }
            else
                screen.PlayTileRackAnimation();
        }
        else if(param1 == WORD)
        {
            screen.PlayOpponentWordPlayedAnimation(param2,param3);
        }
    }
}
