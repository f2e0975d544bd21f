/*
 * Shows a three-page carousel explaining tracking before the system prompt, and records each
 * showing on IosIDFAV2.GameData. Initialize picks one of three text sets by view count and fills
 * the page 2 and page 3 bodies as well. It then decides whether the no and close buttons exist and
 * updates the stored view state: a soft-gated showing bumps ViewsCount and stamps the turn count
 * and time, while a hard-gated one sets HardGate. It subscribes to the carousel's screen changes,
 * so per-page visit counts grow as the player swipes. Every tracking event carries the current
 * page number and that page's count, and OnDestroy removes the subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using DG.Tweening;
using WELREREN;

public class iosIdfaV2Var2Popup : PopupScreen
{
    public struct IosIdfaV2Var2PopupData
    {
        public Dictionary<string, string> TextData;
        public bool SoftGate;
        public float SoftGateTime;

        public IosIdfaV2Var2PopupData(Dictionary<string, string> textData, bool softGate, float softGateTime)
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
    /// Page 1 starts at 1 and the others at 0, so the first page counts as seen before any screen
    /// change arrives.
    /// </summary>
    int _page1ViewCount = 1;
    int _page2ViewCount = 0;
    int _page3ViewCount = 0;

    /// <summary>
    /// Screen 1 maps to page 1 and screen 2 to page 2. Any other value, including 0, maps to page
    /// 3.
    /// </summary>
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

    /// <summary>
    /// Example: on screen 2, after the player has reached it twice, this returns "2".
    /// </summary>
    string TrackC
    {
        get { return CurrentPageViewCount.ToString() ?? ""; }
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay).OnComplete(() =>
        {
            // A negative SoftGateTime skips the delayed fade. Otherwise both buttons fade to full
            // alpha over one second, after waiting that many seconds.
            if (_softGateTime >= 0)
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

    string TrackP
    {
        get { return onboardingInstructions.currentScreen.ToString() ?? ""; }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is IosIdfaV2Var2PopupData)
        {
            var data = (IosIdfaV2Var2PopupData)parameters[0];

            // The text set is chosen from the count before this showing increments it, so the
            // first soft showing uses the set ending in 1.
            switch (IosIDFAV2.GameData.ViewsCount)
            {
                case 0:
                    titleText.text = data.TextData["title1"];
                    bodyText.text = data.TextData["subtitle1"];
                    ctaYesText.text = data.TextData["yes1"];
                    ctaNoText.text = data.TextData["no1"];
                    body2Text.text = data.TextData["subtitle1Page2"];
                    body3Text.text = data.TextData["subtitle1Page3"];
                    break;
                case 1:
                    titleText.text = data.TextData["title2"];
                    bodyText.text = data.TextData["subtitle2"];
                    ctaYesText.text = data.TextData["yes2"];
                    ctaNoText.text = data.TextData["no2"];
                    body2Text.text = data.TextData["subtitle2Page2"];
                    body3Text.text = data.TextData["subtitle2Page3"];
                    break;
                default:
                    titleText.text = data.TextData["title3"];
                    bodyText.text = data.TextData["subtitle3"];
                    ctaYesText.text = data.TextData["yes3"];
                    ctaNoText.text = data.TextData["no3"];
                    body2Text.text = data.TextData["subtitle3Page2"];
                    body3Text.text = data.TextData["subtitle3Page3"];
                    break;
            }

            _softGate = data.SoftGate;
            _softGateTime = data.SoftGateTime;


            if (_softGate)
            {
                crossBtnCanvas.alpha = 1f;
                noCtaCanvas.alpha = 1f;
            }
            // A non-negative delay also makes the popup soft, which both shows the buttons and
            // routes the bookkeeping below through the soft branch.
            if (_softGateTime >= 0)
            {
                _softGate = true;
            }

            crossBtn.SetActive(_softGate);
            noCta.SetActive(_softGate);

            // Computed before the increment, so it equals the new ViewsCount after a soft showing.
            // A count of 0 gives "1" and leaves ViewsCount at 1.
            _trackG = (IosIDFAV2.GameData.ViewsCount + 1).ToString() ?? "";
            if (_softGate)
            {
                IosIDFAV2.GameData.ViewsCount++;
                IosIDFAV2.GameData.TtcLastShownAt = Game.TotalTurnCount;
                IosIDFAV2.GameData.LastShownTs = PSUtil.GetCurrentTimestamp();
            }
            else
            {
                // A hard-gated showing leaves ViewsCount and both timestamps untouched.
                IosIDFAV2.GameData.HardGate = true;
            }

            Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help", "view", _trackG);
            onboardingInstructions.OnCarouselScreenChanged += OnCarouselScreenChanged;
        }
        return base.Initialize(parameters);
    }


    private void OnDestroy()
    {
        onboardingInstructions.OnCarouselScreenChanged -= OnCarouselScreenChanged;
    }

    /// <summary>
    /// Uses the same screen-to-page mapping as CurrentPageViewCount, so each count matches the page
    /// it is reported for.
    /// </summary>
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
        // The dismissal runs first, but TrackP and TrackC still read the carousel page at the
        // moment of the click.
        HardwareBackButtonPressed();
        Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help", "turn_on", _trackG);
        IosIDFAV2.ShowNativePopup2(2, false, false, true, false);
    }

    public void NoCtaClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help", "no", _trackG);
        HardwareBackButtonPressed();
    }

    public void CrossButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", TrackP, TrackC, "idfa_track_help", "close", _trackG);
        HardwareBackButtonPressed();
    }

}
