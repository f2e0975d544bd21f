/*
 * Shows the first pre-prompt of the second flow variant: two headers, a subheader, an extra text
 * block, a footer and Yes/No buttons, in iPad and iPhone layouts. Initialize fills both layouts
 * from the first text set for this type. It then either counts a view in IosIdfaV3.GameData or,
 * under a hard gate, only sets HardGate. Yes opens IosIdfaV3Var2AttPopup and No opens
 * IosIdfaV3Var2Popup3, each before this popup hides. PostShow sets UIController.BlockInPlayNotif,
 * which this popup leaves set; the system prompt popup clears it when it hides.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IosIdfaV3Var2Popup1 : PopupScreen
{
    [SerializeField]
    private WELRERENText header1Text;

    [SerializeField]
    private WELRERENText header2Text;

    [SerializeField]
    private WELRERENText subHeaderText;

    [SerializeField]
    private WELRERENText pseudoText;

    [SerializeField]
    private WELRERENText ctaYesText;

    [SerializeField]
    private WELRERENText ctaNoText;

    [SerializeField]
    private WELRERENText footerText;

    [SerializeField]
    private WELRERENText header1TextPad;

    [SerializeField]
    private WELRERENText header2TextPad;

    [SerializeField]
    private WELRERENText subHeaderTextPad;

    [SerializeField]
    private WELRERENText pseudoTextPad;

    [SerializeField]
    private WELRERENText ctaYesTextPad;

    [SerializeField]
    private WELRERENText ctaNoTextPad;

    [SerializeField]
    private WELRERENText footerTextPad;

    [SerializeField]
    private GameObject iphoneGo;

    [SerializeField]
    private GameObject ipadGo;

    /// <summary>
    /// Soft unless HardGatePopup is true and GateDelaySecs is negative; for example, true with 0
    /// still counts as soft.
    /// </summary>
    private bool IsSoftGated
    {
        get { return ((IosIdfaV3.RuntimeData.HardGatePopup == false || !(IosIdfaV3.RuntimeData.GateDelaySecs < 0))); }
    }

    public override void PostShow()
    {
        UIController.BlockInPlayNotif = true;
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

    public override BaseScreen Initialize(params object[] parameters)
    {
        Track.TrackCounter("dialog", "", "", "ios14_idfa_1", "view");
        bool ipad = Util.IsDeviceIPad();
        ipadGo.SetActive(ipad);
        iphoneGo.SetActive(!ipad);

        try
        {
            // Seven strings are read in order: two headers, subheader, extra text, footer, Yes,
            // No. A short list stops the assignment where it runs out and leaves later labels with
            // their prefab text.
            var texts = IosIdfaV3.RuntimeText.PopupTexts[this.GetType()][0];
            header1Text.text = texts[0];
            header2Text.text = texts[1];
            subHeaderText.text = texts[2];
            pseudoText.text = texts[3];
            footerText.text = texts[4];
            ctaYesText.text = texts[5];
            ctaNoText.text = texts[6];

            header1TextPad.text = texts[0];
            header2TextPad.text = texts[1];
            subHeaderTextPad.text = texts[2];
            pseudoTextPad.text = texts[3];
            footerTextPad.text = texts[4];
            ctaYesTextPad.text = texts[5];
            ctaNoTextPad.text = texts[6];
        }
        catch (Exception e)
        {
        }

        // A soft-gated showing is counted now, storing the view count, turn count and timestamp; a
        // hard-gated showing only sets HardGate.
        if (IsSoftGated)
        {
            IosIdfaV3.GameData.ViewsCount++;
            IosIdfaV3.GameData.TtcLastShownAt = Game.TotalTurnCount;
            IosIdfaV3.GameData.LastShownTs = PSUtil.GetCurrentTimestamp();
        }
        else
        {
            IosIdfaV3.GameData.HardGate = true;
        }
        return base.Initialize(parameters);
    }

    public void YesCtaClicked()
    {
        Track.TrackCounter("dialog", "", "", "ios14_idfa_1", "turn_on");
        SoundController.data.playTap();
        // No variant string is passed, so the prompt popup tracks with its default "1".
        PSScreenManager.ShowPopup<IosIdfaV3Var2AttPopup>();
        CheckHide();
    }

    public void NoCtaClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "ios14_idfa_1", "no");
        PSScreenManager.ShowPopup<IosIdfaV3Var2Popup3>();
        CheckHide();
    }
}
