/*
 * Shows a one-page explanation before the system tracking prompt, with text chosen by how often
 * the prompt has been viewed. Initialize reads an IosIdfaV2Var1PopupData from its first parameter
 * and fills the title, body and two button labels. It also decides whether the no and close
 * buttons exist, and logs a view with a count string that every later event reuses. IntroAnimation
 * slides the panel up and, when the delay is non-negative, fades those buttons in afterwards. Yes
 * hands over to IosIDFAV2.ShowNativePopup2; no and close only dismiss the popup. While the popup
 * is shown, the game stays paused with its camera off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using DG.Tweening;
using WELREREN;

public class iosIdfaV2Var1Popup : PopupScreen
{
    /// <summary>
    /// Passed as the first Initialize parameter. TextData must hold title, subtitle, yes and no
    /// keys whose suffix matches the chosen text set.
    /// </summary>
    public struct IosIdfaV2Var1PopupData
    {
        public Dictionary<string, string> TextData;
        public bool SoftGate;
        public float SoftGateTime;

        public IosIdfaV2Var1PopupData(Dictionary<string, string> textData, bool softGate, float softGateTime)
        {
            TextData = textData;
            SoftGate = softGate;
            SoftGateTime = softGateTime;
        }
    }

    [SerializeField] Image blackOverlay;
    [SerializeField] RectTransform panel;

    [SerializeField] WELRERENText titleText;
    [SerializeField] WELRERENText bodyText;
    [SerializeField] WELRERENText ctaYesText;
    [SerializeField] WELRERENText ctaNoText;
    [SerializeField] GameObject noCta;
    [SerializeField] CanvasGroup noCtaCanvas;
    [SerializeField] GameObject crossBtn;
    [SerializeField] CanvasGroup crossBtnCanvas;

    string _trackG = "";
    bool _softGate;
    float _softGateTime;
    
    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay).OnComplete(() =>
        {
            
            // A negative SoftGateTime skips the fade. With a value of 2, both buttons fade to full
            // alpha over one second, starting two seconds after the slide-up ends.
            if(_softGateTime >= 0)
            {
                noCtaCanvas.DOFade(1f, 1f).SetDelay(_softGateTime);
                crossBtnCanvas.DOFade(1f, 1f).SetDelay(_softGateTime);
            }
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

    public override BaseScreen Initialize(params object[] parameters)
    {
        // When the first parameter is missing or of another type, no text or gate state is set,
        // but the base initialization still runs.
        if (parameters.Length > 0 && parameters[0] is IosIdfaV2Var1PopupData)
        {
            var data = (IosIdfaV2Var1PopupData)parameters[0];

            // A view count of 0 selects keys ending in 1, a count of 1 selects keys ending in 2,
            // and any other count, negative included, selects keys ending in 3.
            switch (IosIDFAV2.GameData.ViewsCount)
            {
                case 0:
                    titleText.text = data.TextData["title1"];
                    bodyText.text = data.TextData["subtitle1"];
                    ctaYesText.text = data.TextData["yes1"];
                    ctaNoText.text = data.TextData["no1"];
                    break;
                case 1:
                    titleText.text = data.TextData["title2"];
                    bodyText.text = data.TextData["subtitle2"];
                    ctaYesText.text = data.TextData["yes2"];
                    ctaNoText.text = data.TextData["no2"];
                    break;
                default:
                    titleText.text = data.TextData["title3"];
                    bodyText.text = data.TextData["subtitle3"];
                    ctaYesText.text = data.TextData["yes3"];
                    ctaNoText.text = data.TextData["no3"];
                    break;
            }

            _softGate = data.SoftGate;
            _softGateTime = data.SoftGateTime;

            if (_softGate)
            {
                crossBtnCanvas.alpha = 1f;
                noCtaCanvas.alpha = 1f;
            }
            // A non-negative delay makes the popup soft even when SoftGate is false. Only SoftGate
            // false with a negative delay leaves it hard-gated, which records StepHardGate 1 and
            // hides both buttons.
            if (_softGateTime >= 0)
            {
                _softGate = true;
            }
            if(!_softGate)
            {
                IosIDFAV2.GameData.StepHardGate = 1;
            }


            crossBtn.SetActive(_softGate);
            noCta.SetActive(_softGate);

            // Example: ViewsCount 1 with IsPopupHardGated true gives "2". This popup never changes
            // ViewsCount itself.
            _trackG = (IosIDFAV2.GameData.ViewsCount + (IosIDFAV2.VarData.IsPopupHardGated ? 1 : 0)).ToString() ?? "";

            Track.TrackCounter("dialog", string.Empty, string.Empty, "idfa_track_help", "view", _trackG);
        }
        return base.Initialize(parameters);
    }

    public void YesCtaClicked()
    {
        SoundController.data.playTap();
        // The popup is dismissed before the turn_on event is logged and before the native prompt
        // is requested.
        HardwareBackButtonPressed();
        Track.TrackCounter("dialog", string.Empty, string.Empty, "idfa_track_help", "turn_on", _trackG);
        IosIDFAV2.ShowNativePopup2(1, true, false, false, false);
    }

    public void NoCtaClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", string.Empty, string.Empty, "idfa_track_help", "no", _trackG);
        HardwareBackButtonPressed();
    }

    public void CrossButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", string.Empty, string.Empty, "idfa_track_help", "close", _trackG);
        HardwareBackButtonPressed();
    }
}
