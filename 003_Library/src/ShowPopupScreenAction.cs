/*
 * Shows or hides one named popup for an action sequence and completes immediately. param1 picks
 * the popup, param2 equal to show shows it and any other value hides it, and param3 and param4 go
 * to popups that take arguments. The shown popup is stored in the manager's
 * CurrentlyShownPopupScreen, the single slot every hide branch reads back.
 */
using System.Collections;
using UnityEngine;

public class ShowPopupScreenAction : GameAction
{
    private float durationInSecs;
    public const string D0FTUE_TURN_POPUP = "D0ftueTurnPopup";
    public const string D0FTUE_GAME_START_SCREEN = "D0FtueGameStartScreen";
    public const string D0FTUE_WIN_INFO_POPUP = "D0ftueHowtoWin";
    public const string D0FTUE_AMAZING_POPUP = "D0ftueAmazing";
    public const string D0FTUE_NEXT_MOVE_POPUP = "D0ftueNextMoveIntro";
    public const string D0FTUE_NEXT_GAME_POPUP = "NextGamePanel";
    public const string WORD_STRIKE_FTUE_POPUP = "WSFtuePopup";
    public const string SHOW = "show";
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        ActionSequenceManager inst = ActionSequenceManager.instance;
        // Without a manager there is nowhere to keep the popup, so the action logs and returns;
        // the enumerator still marks it complete.
        if(inst == null)
        {
            Debug.LogError("OpenPopupScreen: Unable to execute because action sequence manager is null");
            return;
        }
        bool show = param2 == SHOW;
        WellaLor.PopupScreen popup;

        // An unknown param1 matches no case and nothing happens.
        switch (param1)
        {
            case D0FTUE_TURN_POPUP:
                if (show)
                {
                    // Showing overwrites CurrentlyShownPopupScreen, so only the latest popup can
                    // later be hidden through this action.
                    inst.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<RoundInfoPopup>(new object[] {
                    RoundInfoPopup.PopupType.D0FTUE_TURN_POPUP,
                    param3,
                    param4});
                }
                else
                {
                    // Hiding acts only when the stored popup is of the named type; a null or a
                    // different type leaves everything as is.
                    popup = inst.CurrentlyShownPopupScreen as RoundInfoPopup;
                    if (popup != null)
                        (popup as RoundInfoPopup).CheckHide();
                }
                break;
            case D0FTUE_GAME_START_SCREEN:
                if (show)
                {
                    // Only param3 is passed to the start screen; param4 is not used here.
                    inst.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<D0FtueGameStartScreen>(new object[] { param3 });
                }
                else
                {
                    popup = inst.CurrentlyShownPopupScreen as D0FtueGameStartScreen;
                    if (popup != null)
                        (popup as D0FtueGameStartScreen).CheckHide();
                }
                break;
            case D0FTUE_WIN_INFO_POPUP:
                if (show)
                {
                    // No arguments are passed, and showing this popup also sets
                    // GameController.data.paused to true.
                    inst.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<D0ftueHowtoWin>();
                    GameController.data.paused = true;
                }
                else
                {
                    popup = inst.CurrentlyShownPopupScreen as D0ftueHowtoWin;
                    if (popup != null)
                        (popup as D0ftueHowtoWin).CheckHide();
                }
                break;
            case D0FTUE_AMAZING_POPUP:
                if (show)
                {
                    // Unlike the other cases this popup uses ShowPopupImmediate and receives both
                    // param3 and param4.
                    inst.CurrentlyShownPopupScreen = PSScreenManager.ShowPopupImmediate<D0ftueAmazing>(new object[] { param3,param4 });
                }
                else
                {
                    popup = inst.CurrentlyShownPopupScreen as D0ftueAmazing;
                    if (popup != null)
                        (popup as D0ftueAmazing).CheckHide();
                }
                break;
            case D0FTUE_NEXT_MOVE_POPUP:
                if (show)
                {
                    // No arguments are passed; param3 and param4 are not used for this popup.
                    inst.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<D0ftueNextMoveIntro>();
                }
                else
                {
                    popup = inst.CurrentlyShownPopupScreen as D0ftueNextMoveIntro;
                    if (popup != null)
                        (popup as D0ftueNextMoveIntro).CheckHide();
                }
                break;
            case D0FTUE_NEXT_GAME_POPUP:
                if (show)
                {
                    // No arguments are passed to this popup either.
                    inst.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<NextGamePanel>();
                }
                else
                {
                    popup = inst.CurrentlyShownPopupScreen as NextGamePanel;
                    if (popup != null)
                        (popup as NextGamePanel).CheckHide();
                }
                break;
            case WORD_STRIKE_FTUE_POPUP:
                if (show)
                {
                    inst.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<WSFtuePopup>(new object[] { param3 });
                }
                else
                {
                    popup = inst.CurrentlyShownPopupScreen as WSFtuePopup;
                    if (popup != null)
                        (popup as WSFtuePopup).CheckHide();
                }
                break;
        }
    }
}
