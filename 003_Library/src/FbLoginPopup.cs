/*
 * Popup on the game board that asks the player to connect Facebook. CanShowPopupOnGameboard
 * decides when it may appear. PostShow pauses the board, turns off its camera and records the show
 * count, time and move index that the next check reads. Dismissing resumes play; the login button
 * hides the popup, starts Facebook login and shows a loading screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Firebase;
using DG.Tweening;

public class FbLoginPopup : WellaLor.PopupScreen
{

    public static FbLoginPopup instance;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject screen;
    public Button fbLoginButton;
    public Button continueButton;
    public GameObject panel;

    [Space]
    [Header("NEW UI LAYOUT REFERENCES")]
    public Image overlay;

    
    /// <summary>
    /// The popup may show while FbPopupCount is 0, 1 or 2, so this counter allows it at most three
    /// times.
    /// </summary>
    public const int MAX_POPUP_COUNT = 3;
    /// <summary>
    /// When false, CanShowPopupOnGameboard skips the move-count and time-gap requirement; PostShow
    /// sets it back to true.
    /// </summary>
    public static bool firstTimePopupShown = true;

    void Awake()
    {
        instance = this;
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, overlay);
    }

    public void ToggleLoginButtonStates(bool value)
    {
        this.fbLoginButton.enabled = value;
        this.continueButton.enabled = value;
    }

    public override void PostShow()
    {
        long curTime = PSUtil.GetCurrentTimestamp();
        GameController.data.ToggleCamera(false);
        GameController.data.paused = true;
        Game.PrevFbPopupTime = curTime;
        Game.FbPopupMoveIndex = 0;
        Game.FbPopupCount++;
        firstTimePopupShown = true;
        // The count sent is FbPopupCount + 1, read after the increment above.
        Track.TrackCounter("dialog", GameController.currentGame.GameId, (Game.FbPopupCount + 1).ToString(), "fb_connect", "view");
        GameController.data.ignoreTouchLayer.SetActive(false);
    }

    public void DismissFbPopup()
    {
        CheckHide();
        GameController.data.ToggleCamera(true);
        GameController.data.paused = false;
        Track.TrackCounter("dialog", GameController.currentGame.GameId, Game.FbPopupCount.ToString(), "fb_connect", "later");
        GameController.data.CheckAndShowChatSuggestionsPopupVar1(true);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, overlay).OnComplete(outroCallback.Invoke);
    }

    /// <summary>
    /// Without a connection the popup stays open and a debug counter is sent.
    /// </summary>
    public void LoginButtonClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            Track.TrackCounter("debug", "fb_login_play", "fb_no_internet");
            return;
        }
        CheckHide();
        FaceBookInitializer.instance.Login();
        Track.TrackCounter("dialog", GameController.currentGame.GameId, Game.FbPopupCount.ToString(), "fb_connect", "fb_connect");
        Util.fireAdjustEvent("ADJUST_EVENT_TOKEN", "fb_login", null);
        Library.FirebaseEvents.FireFirebaseEvent("fb_login");
        GameController.data.ShowLoadingScreen();
    }

    /// <summary>
    /// Allowed only when no quest-complete popup is open, in a game that is neither against a bot
    /// nor solo. The player must not be logged in, first_initiate_id must be stored, the show limit
    /// must not be reached and the unlock turn count must be passed. Hours are converted to
    /// seconds: with FbPopupHours 2, more than 7200 must have passed since PrevFbPopupTime, along
    /// with FbPopupMoves moves.
    /// </summary>
    public static bool CanShowPopupOnGameboard()
    {
        if (UIController.instance.questCompletePopup == null && GameController.currentGame != null && GameController.currentGame.GetOpponentRefId() != "%BOT%" && !GameController.currentGame.isSoloPlayGame())
        {
            if (!Util.IsFbLoggedIn() && PlayerPrefs.HasKey("first_initiate_id") && Game.FbPopupCount < FbLoginPopup.MAX_POPUP_COUNT
            && Game.TotalTurnCount >= Runtime.FbPopupUnlockTurnCount
            && (!FbLoginPopup.firstTimePopupShown || (Game.FbPopupMoveIndex >= Runtime.FbPopupMoves && (PSUtil.GetCurrentTimestamp() - Game.PrevFbPopupTime) > (Runtime.FbPopupHours * 3600))))
            {
                return true;
            }
        }
        return false;
    }
}
