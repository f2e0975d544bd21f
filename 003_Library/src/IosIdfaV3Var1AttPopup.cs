/*
 * Runs the system tracking-permission prompt behind a dark overlay and records the player's
 * answer. The overlay fade is the intro; once it finishes, the prompt is requested through Adjust.
 * The returned status is stored in IosIDFAV2.CurrentAttStatus and routed to the allow or not-allow
 * handler, both of which hide the popup. A string passed as the first parameter becomes the
 * tracking variant, so callers can tell apart where the prompt came from. While shown, the game is
 * paused with its camera off; hiding restores both and clears UIController.BlockInPlayNotif.
 */
using System;
using com.adjust.sdk;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IosIdfaV3Var1AttPopup : PopupScreen
{
    [SerializeField]
    private WELRERENText header1Text;

    [SerializeField]
    private WELRERENText header2Text;

    [SerializeField]
    private WELRERENText footerText;

    [SerializeField]
    private WELRERENText footerTitle;

    [SerializeField]
    private WELRERENText header1TextPad;

    [SerializeField]
    private WELRERENText header2TextPad;

    [SerializeField]
    private WELRERENText footerTextPad;

    [SerializeField]
    private WELRERENText footerTitlePad;

    [SerializeField]
    private GameObject iphoneGo;

    [SerializeField]
    private GameObject ipadGo;

    [SerializeField]
    private WELRERENImage backgroundOverlay;

    /// <summary>
    /// Variant tag for the att_track_native counters; it stays "1" unless Initialize gets a
    /// non-empty string, such as "2" from IosIdfaV3Var1Popup3.
    /// </summary>
    private string _trackC = "1";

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
        UIController.BlockInPlayNotif = false;
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    public override void IntroAnimation()
    {
        // Set as soon as the intro starts, ahead of the player's answer to the system prompt.
        Game.CompletedAttIdfa = true;
        backgroundOverlay.DOFade(0.95f, 0.4f).OnComplete(
            () =>
            {
                Adjust.requestTrackingAuthorizationWithCompletionHandler(
                    (status) =>
                {
                    // Every status other than Authorized takes the not-allow path.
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
            }
        );
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        bool ipad = Util.IsDeviceIPad();
        // Both layouts carry the same texts; only the one matching the device is active.
        ipadGo.SetActive(ipad);
        iphoneGo.SetActive(!ipad);

        if (parameters.Length > 0)
        {
            string param1 = parameters[0] as string;
            if (!string.IsNullOrEmpty(param1))
            {
                _trackC = param1;
            }
        }
        // The view is tracked after parameters are read, so it carries the same variant as the
        // answer.
        Track.TrackCounter("dialog", "", _trackC, "att_track_native", "view");

        // A missing entry for this type, or fewer than four strings, ends the assignment where it
        // fails and leaves the remaining labels with their prefab text.
        try
        {
            var texts = IosIdfaV3.RuntimeText.PopupTexts[this.GetType()][0];
            header1Text.text = texts[0];
            header2Text.text = texts[1];
            footerTitle.text = texts[2];
            footerText.text = texts[3];

            header1TextPad.text = texts[0];
            header2TextPad.text = texts[1];
            footerTitlePad.text = texts[2];
            footerTextPad.text = texts[3];
        }
        catch (Exception e)
        {
        }

        return base.Initialize(parameters);
    }

    public void NativeYesClicked()
    {
        Track.TrackCounter("dialog", "", _trackC, "att_track_native", "allow");
        SoundController.data.playTap();
        CheckHide();
    }

    public void NativeNoClicked()
    {
        Track.TrackCounter("dialog", "", _trackC, "att_track_native", "not_allow");
        SoundController.data.playTap();
        CheckHide();
    }
}
