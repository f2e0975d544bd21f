/*
 * Shows an invite prompt for a random opponent and turns the player's choice into either a new
 * classic game or the usual game start screen. Initialize stores the game and start-screen
 * arguments that the not-now path later passes back to ShowGameStartScreen. The popupDisabled flag
 * links the buttons to OnDisable: it is set on initialize and cleared by either button, so
 * disabling the popup without a choice is handled as not now.
 */
using UnityEngine;
using DG.Tweening;
using WellaLor;
using Library;
using System;
using UnityEngine.UI;

public class RandomOpponentInvitePopup : PopupScreen
{
    private MultiPlayerGame mp;
    private int screenNo;
    private bool fromBestMatch;
    private bool rematch;
    private string track_o;
    private string track_f;
    /// <summary>
    /// True only between Initialize and a button press; OnDisable reads it to decide whether to run
    /// the not-now path.
    /// </summary>
    private bool popupDisabled = false;

    [SerializeField]
    private GameObject panel;

    /// <summary>
    /// Expects parameters in this order: game, screen number, best-match flag, rematch flag, then
    /// two tracking values converted with ToString; other types make the casts throw.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        mp = (MultiPlayerGame)parameters[0];
        screenNo = (int)parameters[1];
        fromBestMatch = (bool)parameters[2];
        rematch = (bool)parameters[3];
        track_o = parameters[4].ToString();
        track_f = parameters[5].ToString();
        popupDisabled = true;
        LocalSessionDataManager.fromRandomInvite = false; //will be set to true when invite clicked
        Track.TrackCounter("dialog", "", "", "random_invite", "view", "", "", "", "");
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, null);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, null).OnComplete(new TweenCallback(outroCallback));
    }

    public void InviteClicked()
    {
        popupDisabled = false;
        LocalSessionDataManager.fromRandomInvite = true;
        Track.TrackCounter("dialog", "", "", "random_invite", "invite", "", "", "", "");
        // Without a connection the click falls through to the not-now path, so the 1.5 cooldown
        // applies instead of 1.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            NotNowClicked();
        }
        else
        {
            CheckHide();
            UIController.instance.CheckAndDisableGameBoard();
            UIController.instance.StartInviteGame("random_invite");
            ProfileData profileData = ProfileManager.GetProfileData(mp.GetOpponentRefId(), false);
            PlayerInfo pi = null;
            // If no profile is found for the opponent, no game is created but the cooldown is
            // still set.
            if (profileData != null)
            {
                pi = new PlayerInfo(profileData.Name, profileData.FbId, profileData.RefId);
                MultiPlayerGame newMP = new MultiPlayerGame();
                newMP.CreateNewGame(pi.RefId, pi.FbId, pi.Name, GRIDTYPE.CLASSIC, false, 0);
                newMP.StoreGameStartTracking(track_o, track_f, "", "");
                newMP.FireGameStartTracking();
                UIController.instance.UpdateMpGameList(newMP, false, true);
            }
            LocalSessionDataManager.UpdateRandomInviteClickCooldown(1);
        }
    }

    public void NotNowClicked()
    {
        // Cleared before CheckHide so that, if hiding disables the popup, OnDisable does not run
        // this method a second time.
        popupDisabled = false;

        Track.TrackCounter("dialog", "", "", "random_invite", "not_now", "", "", "", "");
        CheckHide();
        if (RandomOpponentSelector.instance != null && RandomOpponentSelector.instance.gameObject.activeSelf)
        {
            RandomOpponentSelector.instance.gameObject.SetActive(false);
        }
        UIController.instance.ShowGameStartScreen(mp, screenNo, fromBestMatch, rematch, track_o, track_f, "", false);
        LocalSessionDataManager.UpdateRandomInviteClickCooldown(1.5);
    }

    private void OnDisable()
    {
        if (popupDisabled)
        {
            NotNowClicked();
        }
    }
}
