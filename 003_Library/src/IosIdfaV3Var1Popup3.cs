/*
 * Shows the second-chance pre-prompt after the player declined the first, with text that varies by
 * how many times the prompt has been seen. Initialize reads IosIdfaV3.GameData.ViewsCount to pick
 * one of three text sets and decides how the No button appears. Soft-gated with HardGatePopup
 * false shows it at once; soft-gated otherwise reveals it after a progress bar fills over
 * GateDelaySecs; hard-gated hides it. Yes opens IosIdfaV3Var1AttPopup with variant "2", and No
 * just closes. Hiding unpauses the game, clears UIController.BlockInPlayNotif and, for a hard
 * gate, records the view that IosIdfaV3Var1Popup1 skipped.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IosIdfaV3Var1Popup3 : PopupScreen
{
    [SerializeField]
    private RectTransform panel;

    [SerializeField]
    private Image blackOverlay;

    [SerializeField]
    private WELRERENText headerText;

    [SerializeField]
    private WELRERENText headerTextLine2;

    [SerializeField]
    private WELRERENText ctaYesText;

    [SerializeField]
    private WELRERENText ctaNoText;

    [SerializeField]
    private WELRERENText bodyText;

    [SerializeField]
    private WELRERENText footerText;

    [SerializeField]
    private GameObject progressBar;

    [SerializeField]
    private CanvasGroup noCtaTransparency;

    /// <summary>
    /// Same rule as in IosIdfaV3Var1Popup1: hard only when HardGatePopup is true and GateDelaySecs
    /// is negative.
    /// </summary>
    private bool IsSoftGated
    {
        get { return ((IosIdfaV3.RuntimeData.HardGatePopup == false || !(IosIdfaV3.RuntimeData.GateDelaySecs < 0))); }
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay).OnComplete(
            () =>
            {
                if (IsSoftGated)
                {
                    var progressObj = progressBar.GetComponent<UnityEngine.UI.Slider>();
                    // The slider fills to 1 over the gate delay, and only then does the No button
                    // fade in and the bar disappear. With HardGatePopup false the No button is
                    // already active at full alpha, so this fade leaves it unchanged.
                    progressObj.DOValue(1, IosIdfaV3.RuntimeData.GateDelaySecs, false).OnComplete(
                        () =>
                        {
                            noCtaTransparency.gameObject.SetActive(true);
                            noCtaTransparency.DOFade(1, 0.5f);
                            progressBar.SetActive(false);
                        });
                }
            });
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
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
        UIController.BlockInPlayNotif = false;
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }

        // In a hard gate IosIdfaV3Var1Popup1 skipped the view bookkeeping, so it is done here once
        // the player leaves, and HardGate is cleared.
        if (!IsSoftGated)
        {
            IosIdfaV3.GameData.ViewsCount++;
            IosIdfaV3.GameData.TtcLastShownAt = Game.TotalTurnCount;
            IosIdfaV3.GameData.LastShownTs = PSUtil.GetCurrentTimestamp();
            IosIdfaV3.GameData.HardGate = false;
        }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        Track.TrackCounter("dialog", "", "", "ios14_idfa", "view");
        // Text set index. Under a soft gate IosIdfaV3Var1Popup1 has already counted this showing,
        // so one is subtracted below. For example, ViewsCount 1 gives set 0, 3 gives set 2, and 5
        // is clamped to 2.
        int idx = IosIdfaV3.GameData.ViewsCount;
        progressBar.SetActive(IosIdfaV3.RuntimeData.ShowProgressBar);

        if (!IsSoftGated)
        {
            IosIdfaV3.GameData.StepHardGate = 1;
            progressBar.SetActive(false);
            noCtaTransparency.gameObject.SetActive(false);
        }
        else
        {
            if (IosIdfaV3.RuntimeData.HardGatePopup == false)
            {
                progressBar.SetActive(false);
                noCtaTransparency.alpha = 1;
            }
            idx--;
            noCtaTransparency.gameObject.SetActive(true);
        }

        try
        {
            // Clamping keeps the index inside the three text sets, 0 to 2; a first soft-gated
            // count of 0 would otherwise give -1.
            if (idx < 0)
            {
                idx = 0;
            }
            if (idx > 2)
            {
                idx = 2;
            }

            // Six strings are read in order: header, second header line, body, Yes, No, footer. A
            // short list stops the assignment where it runs out.
            var texts = IosIdfaV3.RuntimeText.PopupTexts[this.GetType()][idx];
            headerText.text = texts[0];
            headerTextLine2.text = texts[1];
            bodyText.text = texts[2];
            ctaYesText.text = texts[3];
            ctaNoText.text = texts[4];
            footerText.text = texts[5];
        }
        catch (Exception e)
        {
        }

        return base.Initialize(parameters);
    }

    public void YesCtaClicked()
    {
        Track.TrackCounter("dialog", "", "", "ios14_idfa", "turn_on");
        SoundController.data.playTap();
        PSScreenManager.ShowPopup<IosIdfaV3Var1AttPopup>("2");
        CheckHide();
    }

    public void NoCtaClicked()
    {
        Track.TrackCounter("dialog", "", "", "ios14_idfa", "no");
        SoundController.data.playTap();
        CheckHide();
    }
}
