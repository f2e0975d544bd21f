/*
 * Decides whether a berserk start or end notice is due and shows it. GetRequirements and
 * GetAlternateCallback test the same two conditions, so they must stay in step: a start notice
 * while berserk mode is active, and an end notice after BerserkModeTimer reports the window over.
 * Each applies only if that notice was last shown on an earlier day. GetRequirements also requires
 * that no turn has been played on the gameboard.
 */
using WellaLor;
using Library;
using UnityEngine;
using WELREREN;
using DG.Tweening;

public class BerserkPopup : PopupScreen
{
	
    public static void GetAlternateCallback()
    {
	    // A day difference above zero limits each notice to at most once per server day.
	    if (LeaderboardDataManager.CanShowLbScoreInGameboard() && Game.IsBerserkModeActive() &&
	        Util.GetDayDiffBetweenTimestamps(Game.LastBerserkStartNotifShownTs, Game.ServerTime) > 0)
	    {
		    GameboardLbScore.instance.ShowBerserkStartedToaster();
		    // Reports the toaster to the topmost screen as if this popup had been shown.
		    PSScreenManager.GetTopMostTweenedScreen().OnPopupShownFromScreenManager(typeof(BerserkPopup));
	    }
	    else if (!Game.IsBerserkModeActive() && BerserkModeTimer.Instance.HasBerserkModeTimeEnded &&
	             Util.GetDayDiffBetweenTimestamps(Game.LastBerserkEndNotifShownTs, Game.ServerTime) > 0 &&
	             LeaderboardDataManager.IsLeaderBoardActive() && LeaderboardDataManager.IsLeaderboardUnlocked())
	    {
		    // The full end popup appears only when a positive boosted score was last updated on
		    // the current server day; otherwise only an in-play notification is shown.
		    if (Game.BerserkBoostedScore > 0 &&
		        Util.GetDayDiffBetweenTimestamps(Game.LastBerserkScoreUpdateTs, Game.ServerTime) == 0)
		    {
			    PSScreenManager.ShowPopup<LeaderboardBerserkOverPopup>();
		    }
		    else
		    {
			    UIController.instance.ShowInPlayNotif("", "", null, 8);
		    }
	    }
    }
    
    public static bool GetRequirements()
    {
	    if (LeaderboardDataManager.CanShowLbScoreInGameboard() && Game.IsBerserkModeActive() &&
	        Util.GetDayDiffBetweenTimestamps(Game.LastBerserkStartNotifShownTs, Game.ServerTime) > 0)
	    {
		    return !GameController.turnPlayedOnGameboard;
	    }
	    else if (!Game.IsBerserkModeActive() && BerserkModeTimer.Instance.HasBerserkModeTimeEnded &&
	             Util.GetDayDiffBetweenTimestamps(Game.LastBerserkEndNotifShownTs, Game.ServerTime) > 0 &&
	             LeaderboardDataManager.IsLeaderBoardActive() && LeaderboardDataManager.IsLeaderboardUnlocked())
	    {
		    return !GameController.turnPlayedOnGameboard;
	    }

	    return false;
    }
}
