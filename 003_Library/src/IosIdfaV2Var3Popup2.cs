/*
 * Shows the second tracking-permission prompt of its variant. While it is open, the game is paused
 * and its camera is off: PostShow does both and DoBeforeHide undoes them, each only when
 * GameController.data exists. Every tracked event carries the view count read in Initialize. Yes
 * hides the popup and then asks for the native prompt; no only hides the popup.
 */
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Second screen of variant 3, opened when the first is declined: it asks once more with the third
/// text set ("title3", "subtitle3", "yes3", "no3"). The no button fades in after SoftGateTime.
/// </summary>
public class iosIdfaV2Var3Popup2 : PopupScreen
{
    public class IosIdfaV2Var3Popup2Data
    {
        public Dictionary<string, string> TextData;
        public bool SoftGate;
        public float SoftGateTime;
    }

    [SerializeField] private Image blackOverlay;
    [SerializeField] private RectTransform panel;
    [SerializeField] private WELRERENText titleText;
    [SerializeField] private WELRERENText bodyText;
    [SerializeField] private WELRERENText ctaYesText;
    [SerializeField] private WELRERENText ctaNoText;
    [SerializeField] private CanvasGroup noCtaCanvas;

    private float _softGateTime;
    private string _trackG = "";

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Without a data object, the texts keep their prefab values and the delay stays 0, so the
        // no button fades in right after the intro.
        if (parameters.Length > 0 && parameters[0] is IosIdfaV2Var3Popup2Data data)
        {
            // The Dictionary indexer throws KeyNotFoundException for a missing key, so TextData
            // must hold all four keys.
            titleText.text = data.TextData["title3"];
            bodyText.text = data.TextData["subtitle3"];
            ctaYesText.text = data.TextData["yes3"];
            ctaNoText.text = data.TextData["no3"];
            // Example: a SoftGateTime of -2 becomes 0, while 3 keeps the no button invisible for 3
            // s after the slide-up finishes.
            _softGateTime = Mathf.Max(0f, data.SoftGateTime);
        }
        _trackG = IosIDFAV2.GameData.ViewsCount.ToString();
        // Only the alpha is set, and the fade in IntroAnimation raises it back to 1.
        noCtaCanvas.alpha = 0f;
        Track.TrackCounter("dialog", "", "", "idfa_track_help_2", "view", _trackG);
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay).OnComplete(() =>
        {
            // The delay starts only after the slide-up tween completes, not when the popup opens.
            noCtaCanvas.DOFade(1f, 0.1f).SetDelay(_softGateTime);
        });
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() => outroCallback());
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

    public void YesCtaClicked()
    {
        SoundController.data.playTap();
        CheckHide();
        Track.TrackCounter("dialog", "", "", "idfa_track_help_2", "turn_on", _trackG);
        IosIDFAV2.ShowNativePopup2(2, false, false, false, true);
    }

    public void NoCtaClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "idfa_track_help_2", "no", _trackG);
        CheckHide();
    }
}
