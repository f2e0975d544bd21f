/*
 * Shows the iOS tracking-permission popup. Initialize picks the iPad or iPhone layout and fills
 * the texts of both layouts. The intro fades in the overlay and then asks the tracking SDK for
 * authorization. The status it returns is stored in IosIDFAV2.CurrentAttStatus, and either answer
 * closes the popup. The game is paused while the popup shows, and only when GameController.data
 * exists.
 */
using Newtonsoft.Json.Linq;
using WellaLor;
using WELREREN;
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class IosIdfaV3VarAttPopup : PopupScreen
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

    public override void PostShow()
    {
        if(GameController.data != null)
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

    public override void IntroAnimation()
    {
        // Set as soon as the intro starts, before the user answers.
        Game.CompletedAttIdfa = true;
        // The instant fade to 0 makes the 0.4-second fade to 0.95 always start from transparent.
        backgroundOverlay.DOFade(0, 0);

        backgroundOverlay.DOFade(0.95f, 0.4f).OnComplete(() =>
        {
            com.adjust.sdk.Adjust.requestTrackingAuthorizationWithCompletionHandler(
                delegate (int status) {
                    // The SDK reports the status as an int, which is cast to the AttStatus enum.
                    IosIDFAV2.CurrentAttStatus = (IosIDFAV2.AttStatus)status;

                    // Only Authorized counts as yes; any other status takes the no path.
                    if (IosIDFAV2.CurrentAttStatus == IosIDFAV2.AttStatus.Authorized)
                    {
                        NativeYesClicked();
                    } else
                    {
                        NativeNoClicked();
                    }
                }, "Adjust"
            );
        });
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        bool isiPad = Util.IsDeviceIPad();

        ipadGo.SetActive(isiPad);
        iphoneGo.SetActive(isiPad == false);

        try
        {
            // Uses the first text list for this popup type. Index 2 goes to the footer title and
            // index 3 to the footer text. If the lookup or indexing throws, the fields keep their
            // current text and initialization continues.
            List<string> texts = IosIdfaV3.RuntimeText.PopupTexts[typeof(IosIdfaV3VarAttPopup)][0];

            header1Text.text = texts[0];
            header2Text.text = texts[1];
            footerTitle.text = texts[2];
            footerText.text = texts[3];

            header1TextPad.text = texts[0];
            header2TextPad.text = texts[1];
            footerTitlePad.text = texts[2];
            footerTextPad.text = texts[3];
        }
        catch (Exception)
        {

        }

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Both answers play a tap and call CheckHide; the outcome is recorded only in
    /// CurrentAttStatus.
    /// </summary>
    public void NativeYesClicked()
    {
        SoundController.data.playTap();
        CheckHide();
    }

    public void NativeNoClicked()
    {
        SoundController.data.playTap();
        CheckHide();
    }
}
