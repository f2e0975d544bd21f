/*
 * Shows the first pre-prompt explaining tracking, with a Yes button leading to the system prompt
 * popup and a No button leading to IosIdfaV3Var1Popup3. Initialize picks the iPad or iPhone layout
 * and fills both from the first text set for this type. It then either records a view in
 * IosIdfaV3.GameData or, when hard gated, only marks HardGate. PostShow sets
 * UIController.BlockInPlayNotif and pauses the game; this popup does not clear the flag, which is
 * left to the popup that follows.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IosIdfaV3Var1Popup1 : PopupScreen
{
    [SerializeField]
    private WELRERENText header1Text;

    [SerializeField]
    private WELRERENText header2Text;

    [SerializeField]
    private WELRERENText ctaYesText;

    [SerializeField]
    private WELRERENText ctaNoText;

    [SerializeField]
    private WELRERENText footerText;

    [SerializeField]
    private GameObject noCta;

    [SerializeField]
    private WELRERENText header1TextPad;

    [SerializeField]
    private WELRERENText header2TextPad;

    [SerializeField]
    private WELRERENText ctaYesTextPad;

    [SerializeField]
    private WELRERENText ctaNoTextPad;

    [SerializeField]
    private WELRERENText footerTextPad;

    [SerializeField]
    private GameObject noCtaPad;

    [SerializeField]
    private GameObject iphoneGo;

    [SerializeField]
    private GameObject ipadGo;

    /// <summary>
    /// Hard gating needs both HardGatePopup true and a negative GateDelaySecs. For example, true
    /// with -1 is hard, while true with 0 is still soft.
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
            var texts = IosIdfaV3.RuntimeText.PopupTexts[this.GetType()][0];
            header1Text.text = texts[0];
            header2Text.text = texts[1];
            footerText.text = texts[2];
            ctaYesText.text = texts[3];
            ctaNoText.text = texts[4];

            header1TextPad.text = texts[0];
            header2TextPad.text = texts[1];
            footerTextPad.text = texts[2];
            ctaYesTextPad.text = texts[3];
            ctaNoTextPad.text = texts[4];
        }
        catch (Exception e)
        {
        }

        // Under a hard gate the view isn't counted here; IosIdfaV3Var1Popup3 counts it when it
        // hides and resets HardGate.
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
        PSScreenManager.ShowPopup<IosIdfaV3Var1AttPopup>();
        CheckHide();
    }

    public void NoCtaClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "ios14_idfa_1", "no");
        PSScreenManager.ShowPopup<IosIdfaV3Var1Popup3>();
        CheckHide();
    }
}
