/*
 * A first-time-user popup introducing the next-game panel. "Next" completes the waiting action and
 * opens the panel, while "Back" skips to the home screen.
 */
using WellaLor;
using WELREREN;
using UnityEngine;

public class D0ftueNextMoveIntro : PopupScreen
{
    public void NextButtonClick()
    {
        SoundController.data.playTap();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        PSScreenManager.ShowPopup<NextGamePanel>();
        Track.TrackCounter("dialog", "", "", "next_game_ftue", "click", "", "", "", "");
    }

    public void BackButtonClicked()
    {
        SoundController.data.playTap();
        // FTUE_Sequence_3 is marked seen before the action completes, so the tutorial sequence is
        // not shown again after the player opts out.
        Game.AddToFtueSeenList("FTUE_Sequence_3");
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        PSScreenManager._instance.ShowHomeScreen();
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "next_game_ftue", "view", "", "", "", "");
    }

    public override void HardwareBackButtonPressed()
    {

    }
}
