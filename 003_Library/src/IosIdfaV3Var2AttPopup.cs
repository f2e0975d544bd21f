/*
 * Runs the system tracking-permission prompt for the second flow variant, mirroring
 * IosIdfaV3Var1AttPopup but with a subheader in place of the footer title. After the overlay fades
 * in, the prompt is requested through Adjust and the returned status is stored in
 * IosIDFAV2.CurrentAttStatus. Authorized goes to the allow handler and every other status to
 * not-allow; both track with the variant tag and hide. While shown, the game is paused with its
 * camera off; hiding restores both and clears UIController.BlockInPlayNotif.
 */
using System;
using com.adjust.sdk;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IosIdfaV3Var2AttPopup : PopupScreen
{
    [SerializeField]
    private WELRERENText header1Text;

    [SerializeField]
    private WELRERENText header2Text;

    [SerializeField]
    private WELRERENText subheaderText;

    [SerializeField]
    private WELRERENText footerText;

    [SerializeField]
    private WELRERENText header1TextPad;

    [SerializeField]
    private WELRERENText header2TextPad;

    [SerializeField]
    private WELRERENText subheaderTextPad;

    [SerializeField]
    private WELRERENText footerTextPad;

    [SerializeField]
    private GameObject iphoneGo;

    [SerializeField]
    private GameObject ipadGo;

    [SerializeField]
    private WELRERENImage backgroundOverlay;

    /// <summary>
    /// Variant tag for the att_track_native counters; it is replaced by a non-empty string passed
    /// as the first parameter.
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
        // Marked when the intro starts, ahead of the player's answer.
        Game.CompletedAttIdfa = true;
        backgroundOverlay.DOFade(0.95f, 0.4f).OnComplete(
            () =>
            {
                Adjust.requestTrackingAuthorizationWithCompletionHandler(
                    (status) =>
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
            }
        );
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Counted before the parameters are read, so the view carries whatever _trackC holds at
        // this point ("1" on a fresh instance), while the answer carries the passed tag.
        Track.TrackCounter("dialog", "", _trackC, "att_track_native", "view");
        bool ipad = Util.IsDeviceIPad();
        // Only the layout matching the reported device is shown.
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

        // Expects at least four strings in the first set; a missing entry stops the assignment
        // there and leaves later labels with their prefab text.
        try
        {
            var texts = IosIdfaV3.RuntimeText.PopupTexts[this.GetType()][0];
            header1Text.text = texts[0];
            header2Text.text = texts[1];
            subheaderText.text = texts[2];
            footerText.text = texts[3];

            header1TextPad.text = texts[0];
            header2TextPad.text = texts[1];
            subheaderTextPad.text = texts[2];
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
