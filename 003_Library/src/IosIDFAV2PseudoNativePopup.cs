/*
 * Runs an iOS ad-tracking consent flow as a native dialog over a dimmed in-game backdrop.
 * Initialize picks the iPad or iPhone layout, fills both with the same Var3 texts, stores the
 * passed IosIDFAV2PseudoNativePopupData and opens the native dialog at once. The dialog reopens
 * when the app resumes if none is on screen. The native callbacks either chain to the second
 * native popup or the Var1 in-game popup, or close this screen. View counts, turn counts and
 * timestamps live in IosIDFAV2.GameData and are updated at show time for popup 1 and at hide time
 * for flows marked by the From flags.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;

public class IosIDFAV2PseudoNativePopup : PopupScreen
{
    [SerializeField] private WELRERENImage backgroundOverlay;
    
    [SerializeField] private GameObject iphoneGo;
    [SerializeField] private GameObject ipadGo;

    [SerializeField] private WELRERENText headerIph;
    [SerializeField] private WELRERENText subheaderIph;
    [SerializeField] private WELRERENText bodyIph;
    
    [SerializeField] private WELRERENText headerIpd;
    [SerializeField] private WELRERENText subheaderIpd;
    [SerializeField] private WELRERENText bodyIpd;
    
    /// <summary>
    /// Set only when Initialize receives the data object. ShowNativeDialog, both callbacks and
    /// DoBeforeHide read it, so it must arrive as the first parameter.
    /// </summary>
    private IosIDFAV2PseudoNativePopupData _popupData;

    public class IosIDFAV2PseudoNativePopupData
    {
        public int PlayerVariant;
        public string TitleText;
        public string SubtitleText;
        public string YesCtaText;
        public string NoCtaText;
        
        public int PopupNumber;
        
        public bool FromNoOnFirstNative;
        public bool FromYesOnFirstNative;
        public bool FromYesOnInGameVar2;
        public bool FromYesOnInGameVar3;
    }

    /// <summary>
    /// Tracking key that carries the popup number under variant 1, for example
    /// "idfa_track_native_2", and stays "idfa_track_native" otherwise.
    /// </summary>
    private string TrackO
    {
        get
        {
            var track1 = "idfa_track_native";
            if (IosIDFAV2.Variant == 1)
            {
                track1 = track1 + "_" + _popupData.PopupNumber;
            }

            return track1;
        }
    }
    
    public override void IntroAnimation()
    {
        // Snaps the overlay to transparent, then fades it to 75% opacity over 0.25 seconds.
        backgroundOverlay.DOFade(0f, 0f);
        backgroundOverlay.DOFade(0.75f, 0.25f);
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        var isIpad = Util.IsDeviceIPad();
        ipadGo.SetActive(isIpad);
        iphoneGo.SetActive(!isIpad);
        if (parameters.Length > 0 && parameters[0] is IosIDFAV2PseudoNativePopupData p)
        {
            _popupData = p;
            headerIpd.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["title2"];
            subheaderIpd.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["subtitle2"];
            bodyIpd.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["body2"];
            headerIph.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["title2"];
            subheaderIph.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["subtitle2"];
            bodyIph.text = IosIDFAV2.Var3Data.InGamePopupVar3TextDict["body2"];

            ShowNativeDialog();
            
            // popup number 1
            if (p.PopupNumber == 1)
            {
                // When the popup is not hard gated, the view is counted now; when it is, the hard
                // gate is armed and its step reset instead of counting.
                if (!IosIDFAV2.Var1Data.IsPopupHardGated)
                {
                    IosIDFAV2.GameData.ViewsCount++;
                    IosIDFAV2.GameData.TtcLastShownAt = Game.TotalTurnCount;
                    IosIDFAV2.GameData.LastShownTs = PSUtil.GetCurrentTimestamp();
                }
                else
                {
                    IosIDFAV2.GameData.HardGate = true;
                    IosIDFAV2.GameData.StepHardGate = 0;
                }
                
            }
        }
        
        Track.TrackCounter("dialog", "", "", TrackO, "view");
        return base.Initialize(parameters);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Acts only on resume, and the lookup keeps a second native dialog from opening over one
        // still present.
        if (!pauseStatus)
        {
            var goObj = FindObjectOfType<pingak9.MobileDialogConfirm>();
            if (goObj == null)
            {
                ShowNativeDialog();
            }
        }
    }

    private void ShowNativeDialog()
    {
        pingak9.NativeDialog.OpenDialog(_popupData.TitleText, _popupData.SubtitleText, _popupData.NoCtaText,
            _popupData.YesCtaText, NativeYesClicked, NativeNoClicked);
    }

    private void NativeNoClicked()
    {
        Track.TrackCounter("dialog", "", "", TrackO, "allow");
        if (_popupData.PopupNumber == 1)
        {
            // Closes this screen before asking IosIDFAV2 to show the second native popup for the
            // same player variant.
            HardwareBackButtonPressed();
            IosIDFAV2.ShowNativePopup2(_popupData.PlayerVariant, false, true);
        }
        else
        {
            if (_popupData.PopupNumber == 2)
            {
                HardwareBackButtonPressed();
            }
            HardwareBackButtonPressed();
        }
    }
    
    private void NativeYesClicked()
    {
        // Only popup 1 leads on to the Var1 in-game popup. That popup is soft gated unless Var1 is
        // set to hard gate, and it uses GateDelaySecs as its delay.
        if (_popupData.PopupNumber == 1)
        {
            // show in-game popup with text as received
            var iosIdfaV2Var1PopupData = new iosIdfaV2Var1Popup.IosIdfaV2Var1PopupData
            {
                TextData = IosIDFAV2.Var1Data.InGamePopupVar1TextDict,
                SoftGate = !IosIDFAV2.Var1Data.HardGatePopup,
                SoftGateTime = IosIDFAV2.Var1Data.GateDelaySecs
            };
            PSScreenManager.ShowPopup<iosIdfaV2Var1Popup>(iosIdfaV2Var1PopupData);
        }
        Track.TrackCounter("dialog", "", "", TrackO, "not_allow");

        HardwareBackButtonPressed();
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
        // Reaching the end of popup 2 marks the whole flow as done.
        if (_popupData.PopupNumber == 2)
        {
            IosIDFAV2.GameData.CompletedIdfaFlows = true;
        }
        // Popups opened from an earlier answer record their view here at close, rather than at
        // show time as popup 1 does, and they also clear any hard gate.
        if (_popupData.FromNoOnFirstNative ||
            _popupData.FromYesOnFirstNative ||
            _popupData.FromYesOnInGameVar2 ||
            _popupData.FromYesOnInGameVar3)
        {
            IosIDFAV2.GameData.TtcLastShownAt = Game.TotalTurnCount;
            IosIDFAV2.GameData.ViewsCount++;
            IosIDFAV2.GameData.LastShownTs = PSUtil.GetCurrentTimestamp();
            IosIDFAV2.GameData.HardGate = false;
        }
        
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }
}
