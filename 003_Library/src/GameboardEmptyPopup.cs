/*
 * Runs the fallback for a gameboard with no popup: raises super swap for an in-progress game,
 * signals that no popup is open, then informs the top screen.
 */
using WellaLor;
using UnityEngine;

public class GameboardEmptyPopup : PopupScreen
{
	public static void PerformWhenNoPopupShown()
	{
		if (GameController.IsCurrentGameInProgress)
		{
			GameBoardBottomHUD.RaiseOnSuperSwapClicked(GameController.currentGame.GameId);
		}
		
		GameEvents.RaiseOnNoPopupOpen();

		if (NotifPanel.instance != null && NotifPanel.instance.SocialQuestNotifInView)
		{
			PSScreenManager.GetTopMostTweenedScreen().OnPopupShownFromScreenManager(typeof(GameboardEmptyPopup));
		}
	}
}
