/*
 * Shows the first of two carousel popups explaining tracking, always with the first text set, and
 * records the showing on IosIDFAV2.GameData. A soft-gated showing bumps ViewsCount and stamps the
 * turn count and time, while a hard-gated one sets HardGate. Yes hands over to the native prompt.
 * No and close each hide this popup and open iosIdfaV2Var3Popup2, configured from
 * IosIDFAV2.VarData. Per-page visit counts grow with carousel screen changes and go into every
 * idfa_track_help_1 event together with the current page number. While the popup is shown, the
 * game is paused with its camera off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using DG.Tweening;
using WELREREN;

public class iosIdfaV2Var3Popup1 : PopupScreen
{
    public struct IosIdfaV2Var3Popup1Data
    {
        public Dictionary<string, string> TextData;
        public bool SoftGate;
        public float SoftGateTime;

        public IosIdfaV2Var3Popup1Data(Dictionary<string, string> textData, bool softGate, float softGateTime)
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
    [SerializeField] WELRERENText body2Text;
    [SerializeField] WELRERENText body3Text;
    [SerializeField] WELRERENText ctaYesText;
    [SerializeField] WELRERENText ctaNoText;
    [SerializeField] GameObject noCta;
    [SerializeField] CanvasGroup noCtaCanvas;
    [SerializeField] GameObject crossBtn;
    [SerializeField] CanvasGroup crossBtnCanvas;

    [SerializeField] OnboardingInstructions onboardingInstructions;

    string _trackG = "";
    bool _softGate;
    float _softGateTime;
    
    /// <summary>
    /// Page 1 starts at 1, so it counts as seen before any change event. Pages 2 and 3 count only
    /// visits reported by the carousel.
    /// </summary>
    int _page1ViewCount = 1;
    int _page2ViewCount = 0;
    int _page3ViewCount = 0;
    
    int CurrentPageViewCount
    {
        get
        {
            switch (onboardingInstructions.currentScreen)
            {
                case 1:
                    return _page1ViewCount;
                case 2:
                    return _page2ViewCount;
                default:
                    return _page3ViewCount;
            }
        }
    }
    
    string TrackC
    {
        get
        {
            return CurrentPageViewCount.ToString() ?? "";
        }
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay).OnComplete(() =>
        {
            // The no and close buttons fade in over 0.1 seconds right after the slide-up, whatever
            // the gate settings, so SoftGateTime never delays them here.
            noCtaCanvas.DOFade(1f, 0.1f);
            crossBtnCanvas.DOFade(1f, 0.1f);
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

    string TrackP
    {
        get { return onboardingInstructions.currentScreen.ToString() ?? ""; }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is IosIdfaV2Var3Popup1Data)
        {
            var data = (IosIdfaV2Var3Popup1Data)parameters[0];
            
             // The view count does not pick the text here. The keys ending in 1 are always used
             // and must exist in TextData.
             titleText.text = data.TextData["title1"];
             bodyText.text = data.TextData["subtitle1"];
             ctaYesText.text = data.TextData["yes1"];
             ctaNoText.text = data.TextData["no1"];
             body2Text.text = data.TextData["subtitle1Page2"];
             body3Text.text = data.TextData["subtitle1Page3"];

            _softGate = data.SoftGate;
            _softGateTime = data.SoftGateTime;
            
            // SoftGateTime here only decides the bookkeeping branch below; it has no effect on
            // button visibility.
            if(_softGateTime >= 0)
            {
                _softGate = true;
            }

            // Both buttons are always active, so even a hard-gated showing can be declined.
            crossBtn.SetActive(true);
            noCta.SetActive(true);
            
            // Example: ViewsCount 2 gives "3", and a soft showing then raises ViewsCount to 3.
            _trackG = (IosIDFAV2.GameData.ViewsCount + 1).ToString() ?? "";
                        if (_softGate)
                        {
                            IosIDFAV2.GameData.ViewsCount++;
                            IosIDFAV2.GameData.TtcLastShownAt = Game.TotalTurnCount;
                            IosIDFAV2.GameData.LastShownTs = PSUtil.GetCurrentTimestamp();
                        }
                        else
                        {
                            // A hard-gated showing leaves ViewsCount and both timestamps
                            // untouched.
                            IosIDFAV2.GameData.HardGate = true;
                        }
            
                        Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help_1", "view", _trackG);

            // Page counts grow through OnCarouselScreenChanged, and OnDestroy removes this
            // subscription.
            onboardingInstructions.OnCarouselScreenChanged += OnCarouselScreenChanged;
        }
        return base.Initialize(parameters);
    }

    private void OnDestroy()
    {
        onboardingInstructions.OnCarouselScreenChanged -= OnCarouselScreenChanged;
    }

    private void OnCarouselScreenChanged(int newScreenNumber)
    {
        switch (newScreenNumber)
        {
            case 1:
                _page1ViewCount++;
                break;
            case 2:
                _page2ViewCount++;
                break;
            default:
                _page3ViewCount++;
                break;
        }
    }
    
    public void YesCtaClicked()
    {
        SoundController.data.playTap();
        // CheckHide runs first, but the event still reads the carousel page at the moment of the
        // click.
        CheckHide();
        Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help_1", "turn_on", _trackG);
        IosIDFAV2.ShowNativePopup2(2, false, false, false, true);
    }

    public void NoCtaClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help_1", "no", _trackG);
        CheckHide();
        // SoftGate is the inverse of HardGatePopup and the delay comes from GateDelaySecs. The
        // second popup's gate therefore follows VarData rather than this popup's own data.
        var popUp2Data = new iosIdfaV2Var3Popup2.IosIdfaV2Var3Popup2Data()
        {
            TextData = IosIDFAV2.VarData.InGamePopupVar3TextDict,
            SoftGate = !IosIDFAV2.VarData.HardGatePopup,
            SoftGateTime = IosIDFAV2.VarData.GateDelaySecs,
        };
        PSScreenManager.ShowPopup<iosIdfaV2Var3Popup2>(popUp2Data);
    }

    public void CrossButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help_1", "close", _trackG);
        CheckHide();
        // Same hand-off as NoCtaClicked; only the logged action differs.
        var popUp2Data = new iosIdfaV2Var3Popup2.IosIdfaV2Var3Popup2Data()
        {
            TextData = IosIDFAV2.VarData.InGamePopupVar3TextDict,
            SoftGate = !IosIDFAV2.VarData.HardGatePopup,
            SoftGateTime = IosIDFAV2.VarData.GateDelaySecs,
        };
        PSScreenManager.ShowPopup<iosIdfaV2Var3Popup2>(popUp2Data);
    }
    
}
