/*
 * Asks the player on the game board to enable notifications, using a slide-up panel. Initialize
 * reads the last seen turn count and timestamp before overwriting them with the current values. It
 * combines those old values with the opponent details from an optional MultiPlayerGame to choose
 * between a bot-game message and a message showing the opponent's picture. The Yes button closes
 * the popup and requests permission, and CanShowPopupOnGameboard tells callers when the popup may
 * appear.
 */
using I2.Loc;
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;

public class NotifPermissionGameboardPopup : PopupScreen
{
    [SerializeField] private RectTransform panel;
    [SerializeField] private Image blackOverlay;
    [SerializeField] private QuestPanelProfileImage playerProfile;
    [SerializeField] private GameObject botGameLogo;
    [SerializeField] private TMP_Text popupBodyText;

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // outroCallback is called only once the closing slide finishes.
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() => outroCallback());
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Evaluated before both values are overwritten below, and true when either stored value is
        // below 1.
        bool popupSeenYet = Game.LastMoveNotifPermissionPopupSeenAt < 1 || Game.LastSeenNotifPermissionPopupTimeStamp < 1;
        bool isOpponentOnline = false;

        Game.LastMoveNotifPermissionPopupSeenAt           = Game.TotalTurnCount;
        Game.LastSeenNotifPermissionPopupTimeStamp        = PSUtil.GetCurrentTimestamp();
        // Without a MultiPlayerGame argument, isOppBot stays true but isOpponentOnline stays
        // false, so the opponent branch is taken.
        bool isOppBot = true;
        if (parameters.Length > 0)
        {
            var multiPlayerGame = parameters[0] as MultiPlayerGame;
            if (multiPlayerGame != null)
            {
                isOppBot = multiPlayerGame.Bot;
                if (multiPlayerGame.GetOpponentProfileData() != null)
                {
                    isOpponentOnline = multiPlayerGame.GetOpponentProfileData().isOnline();
                }
            }
        }
        // The bot message needs all three conditions: a bot opponent, reported online, and
        // popupSeenYet.
        if (isOppBot && isOpponentOnline && popupSeenYet)
        {
            popupBodyText.text = "Get notified when someone new challenges you!";
            playerProfile.gameObject.SetActive(false);
            botGameLogo.SetActive(true);
        }
        else
        {
            popupBodyText.text = "Get notified when they play their move!";
            playerProfile.gameObject.SetActive(true);
            if (parameters.Length > 0)
            {
                var multiPlayerGame = parameters[0] as MultiPlayerGame;
                if (multiPlayerGame != null)
                {
                    if (multiPlayerGame.GetOpponentProfileData() != null)
                    {
                        // Without a game or a profile, the profile object is shown but never set
                        // up.
                        playerProfile.Setup(multiPlayerGame.GetOpponentProfileData().RefId);
                    }
                }
            }
            botGameLogo.SetActive(false);
        }
        
        Track.TrackCounter("dialog", "", "", "notif_permission", "view", "game_board", "", "", "");
        return base.Initialize(parameters);
    }

    public override void DoBeforeHide()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    public void YesButtonPressed()
    {
        Track.TrackCounter("dialog", "", "", "notif_permission", "click", "game_board", "", "", "");
        // The popup is closed before the permission request starts.
        HardwareBackButtonPressed();
        Util.RequestForNotificationPermission();
    }

    public void CloseButtonPressed()
    {
        Track.TrackCounter("dialog", "", "", "notif_permission", "close", "game_board", "", "", "");
        HardwareBackButtonPressed();
    }

    public static bool CanShowPopupOnGameboard
    {
        // Requires a current game that is neither a smart-bot game nor a solo game, with
        // resurfacing turned on and its cooldown over.
        get =>
            GameController.currentGame != null
            && !GameController.currentGame.IsSmartBotGame()
            && Requirements.IsNotifPermissionResurfacingOn
            && !Requirements.IsNotifPermissionResurfacingPopupInCooldown
            && !(GameController.currentGame.isSoloPlayGame());
    }
}
