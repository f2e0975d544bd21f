/*
 * Holds a popup-manager callback that shows the leaderboard's booster-end in-game notification,
 * then tells the topmost tweened screen that a BoosterEndedEmptyPopup was shown.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using TMPro;

public class BoosterEndedEmptyPopup : PopupScreen
{
    public static void PopupManagerAlternateCallback()
    {
        LeaderboardUIManager.instance.ShowLeaderboardBoosterEndInGameNotif();
        PSScreenManager.GetTopMostTweenedScreen().OnPopupShownFromScreenManager(typeof(BoosterEndedEmptyPopup));
    }
}
