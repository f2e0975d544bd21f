/*
 * Tries to show an IDFA popup from the multiplayer game list or the gameboard; when nothing is
 * shown, it advances the top screen's popup queue.
 */
using WellaLor;

public class IosIdfaEmptyPopup : PopupScreen
{
    public static void TriggerIDFAPopupOnMpGameList()
    {
        var shownPopup = true;
        // If any step of the hard-gated path returns false, CheckAndShowPopup is tried next.
        if (IosIdfaV3.GameData.HardGate && IosIdfaV3.CheckAndShowHardGatedPopup() && IosIdfaV3.ShowIDFAV3Popup())
        {
        }
        else if (!IosIdfaV3.CheckAndShowPopup())
        {
            shownPopup = false;
        }
        
        if (!shownPopup)
        {
            PSScreenManager.GetTopMostTweenedScreen().ShowNextPopupInQueue();
        }
    }
    
    public static void TriggerIDFAPopupOnGameboard()
    {
        var shownPopup = true;
        if (GameController.IsCurrentGameInProgress && GameController.CompletedOrSkippedD0FtueOnGameboard() && IosIdfaV3.CheckAndShowPopup())
        {
        }
        else
        {
            shownPopup = false;
        }
        
        if (!shownPopup)
        {
            PSScreenManager.GetTopMostTweenedScreen().ShowNextPopupInQueue();
        }
    }
}
