/*
 * Shows the system tracking-permission prompt behind a darkened overlay and reports the player's
 * answer. Initialize logs a view and fills both the iPhone and iPad layouts with the same title,
 * subtitle and body texts. IntroAnimation fades the overlay in and, once the fade ends, asks the
 * Adjust SDK for authorization. The returned status is stored on IosIDFAV2 and logged as allow or
 * not_allow, and then the popup closes itself. PostShow pauses the game and turns its camera off,
 * and DoBeforeHide reverses both.
 */
using UnityEngine;
using WellaLor;
using DG.Tweening;
using WELREREN;
using UnityEngine.UI;
using com.adjust.sdk;

public class IosIdfaAttPopup : PopupScreen
{
    [SerializeField] GameObject iphoneGo;
    [SerializeField] GameObject ipadGo;

    [SerializeField] WELRERENText headerIph;
    [SerializeField] WELRERENText subheaderIph;
    [SerializeField] WELRERENText bodyIph;
    
    [SerializeField] WELRERENText headerIpd;
    [SerializeField] WELRERENText subheaderIpd;
    [SerializeField] WELRERENText bodyIpd;

    [SerializeField] WELRERENImage backgroundOverlay;

    /// <summary>
    /// Shared tracking label, so the view, allow and not_allow events all group under one dialog
    /// id.
    /// </summary>
    string TrackO
    {
        get { return "att_track_native"; }
    }

    private void Awake()
    {
        bool isIpad = false;
        Debug.LogWarning("Device is Ipad: " + isIpad.ToString());
        ipadGo.SetActive(isIpad);
        iphoneGo.SetActive(!isIpad);
    }

    public override void IntroAnimation()
    {
        // This zero-duration fade snaps the overlay to transparent, so the 0.4 second fade to 0.95
        // always starts from alpha 0.
        backgroundOverlay.DOFade(0f, 0f);
        // The flag is set as soon as the intro starts, before the player has answered the prompt.
        Game.CompletedAttIdfa = true;
        backgroundOverlay.DOFade(0.95f, 0.4f).OnComplete(() =>
        {
            // The status arrives as an int and is cast to AttStatus. Only Authorized counts as a
            // yes; every other value takes the not_allow path.
            Adjust.requestTrackingAuthorizationWithCompletionHandler((status) =>
            {
                IosIDFAV2.CurrentAttStatus = (IosIDFAV2.AttStatus)status;
                if (IosIDFAV2.CurrentAttStatus == IosIDFAV2.AttStatus.Authorized)
                {
                    NativeYesClicked();
                }
                else
                {
                    NativeNoClicked();
                }
            });
        });
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, TrackO, "view");
        // The dictionary indexer throws if a key is missing, so the text set must contain title2,
        // subtitle2 and body2.
        headerIpd.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["title2"];
        subheaderIpd.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["subtitle2"];
        bodyIpd.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["body2"];
        
        headerIph.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["title2"];
        subheaderIph.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["subtitle2"];
        bodyIph.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["body2"];

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Called from the authorization callback rather than from a button. Both answer handlers log
    /// first and then close through CheckHide.
    /// </summary>
    void NativeYesClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, TrackO, "allow");
        CheckHide();
    }

    void NativeNoClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, TrackO, "not_allow");
        CheckHide();
    }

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
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }
}
