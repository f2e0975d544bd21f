/*
 * A first-time-user popup about bonus tiles that records its view and click. Its button completes
 * the waiting OnButtonPressed game action.
 */
using WellaLor;
using WELREREN;
using UnityEngine;

public class D0ftueHowtoWin : PopupScreen
{
    public void ButtonClick()
    {
        SoundController.data.playTap();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        Track.TrackCounter("dialog", "", "", "bonus_tiles_ftue", "click", "", "", "", "");
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "bonus_tiles_ftue", "view", "", "", "", "");
    }

    /// <summary>
    /// The back button is ignored so the tutorial step cannot be skipped.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        //ignored
    }
}
