/*
 * Pauses the game while shown, fades in a dark overlay, and only then asks for tracking permission
 * through Adjust. The answer is stored in IosIDFAV2.CurrentAttStatus, tracked as allow or
 * not_allow, and the popup hides. Hiding unpauses the game and turns the camera back on.
 */
using com.adjust.sdk;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;

public class IosIdfaV3NoBgAttPopup : PopupScreen
{
    #region UIElements

    [SerializeField] private WELRERENImage backgroundOverlay;

    #endregion

    #region PopupScreenOverrides

    private string TrackO => "att_track_native";

    public override void PostShow()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
    }

    public override void DoBeforeHide()
    {
        // Cleared before the null check, so it is reset even when there is no game data to
        // unpause.
        UIController.BlockInPlayNotif = false;
        if (GameController.data == null) return;

        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
    }

    #endregion

    #region IDFATrack

    public override void IntroAnimation()
    {
        Track.TrackCounter("dialog", "", _trackC, "att_track_native", "view", "", "", "", "");
        // Set before any answer arrives, so the IosIdfaV3 show checks fail from now on, even if
        // the prompt is never answered.
        Game.CompletedAttIdfa = true;

        backgroundOverlay.DOFade(0.95f, 0.4f).OnComplete((() =>
        {
            Adjust.requestTrackingAuthorizationWithCompletionHandler(status =>
            {
                IosIDFAV2.CurrentAttStatus = (IosIDFAV2.AttStatus)status;
                switch (IosIDFAV2.CurrentAttStatus)
                {
                    case IosIDFAV2.AttStatus.Authorized:
                        NativeYesClicked();
                        break;
                    // Every status except Authorized is tracked as not_allow, including a status
                    // that stays not determined.
                    default:
                        NativeNoClicked();
                        break;
                }
            }, "Adjust");
        }));
    }

    public void NativeYesClicked()
    {
        Track.TrackCounter("dialog", "", _trackC, "att_track_native", "allow", "", "", "", "");
        SoundController.data.playTap();
        CheckHide();
    }

    public void NativeNoClicked()
    {
        Track.TrackCounter("dialog", "", _trackC, "att_track_native", "not_allow", "", "", "", "");
        SoundController.data.playTap();
        CheckHide();
    }

    private string _trackC = "1";

    #endregion
}
