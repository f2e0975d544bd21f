/*
 * Shows a daily reward claim popup whose content comes from a DlrClaimPopupData passed to
 * Initialize, which fills texts, backgrounds and reward art through Setup. Reward art and count
 * come from the DailyLoginRewardsManager.rewardsData entry at the streak day. The banner follows
 * the live subscription status. The CTA button hooks GrantW2EReward to the static
 * AdNetwork.rewardedVideoWatchSuccessful event and then shows a rewarded video. Both buttons close
 * the popup through CheckHide, and DoBeforeHide then runs the caller's onPopupClose callback.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class DlrClaimPopup : PopupScreen {
    [SerializeField] private Image blackOverlay;
    [SerializeField] private RectTransform panel;

    [SerializeField] private WELRERENText streakText;
    [SerializeField] private WELRERENImage rewardArt;
    [SerializeField] private WELRERENText rewardQty;
    [SerializeField] private WELRERENText w2eCTAText;

    [SerializeField] private WELRERENText subsDisplayText;
    [SerializeField] private GameObject subsDisplaySection;
    [SerializeField] private WELRERENImage subsDisplayArt;

    [SerializeField] private GameObject bgSubs;
    [SerializeField] private GameObject bgNonSubs;

    [SerializeField] private CanvasGroup ntyButtonCanvasGroup;
    [SerializeField] private GameObject panelOutline;
    [SerializeField] private WELRERENImage banner;
    [SerializeField] private Sprite subsHeader;
    [SerializeField] private Sprite nonSubsHeader;

    /// <summary>
    /// Placeholders are filled with plain string Replace, so a streakDays of 5 yields "You are on a
    /// 5-day streak!" and a subsRewardItemQty of 3 yields "3x " followed by the mapped powerup
    /// name.
    /// </summary>
    private const string STREAK_SUBTITLE_TEXT = "You are on a %QTY%-day streak!";
    private const string CTA_W2E_COINS_TEXT = "Watch video for       %QTY%";
    private const string SUBS_REWARD_DISPLAY_TEXT = "%QTY%x %RWD%";
    private const string REWARD_COIN_TOASTER_TEXT = "You earned %QTY% coins!";

    /// <summary>
    /// Set only when the first Initialize parameter is a DlrClaimPopupData; otherwise it stays null
    /// and Setup is skipped.
    /// </summary>
    private DlrClaimPopupData _popupData;

    /// <summary>
    /// Carries what the caller supplies for one showing; onPopupClose runs once the popup starts
    /// hiding.
    /// </summary>
    public class DlrClaimPopupData {
        public int w2ECoinQty;
        public DailyLoginRewardType rewardType;
        public bool subsToasterEnabled;
        public PowerupTypes subsRewardItemText;
        public int subsRewardItemQty;
        public int streakDays;
        public System.Action onPopupClose;
    }

    /// <summary>
    /// Needs _popupData to be set; the two background objects are toggled as opposites, so exactly
    /// one of them is active.
    /// </summary>
    private void Setup() {
        streakText.text = STREAK_SUBTITLE_TEXT.Replace("%QTY%", _popupData.streakDays + "");
        w2eCTAText.text = CTA_W2E_COINS_TEXT.Replace("%QTY%", _popupData.w2ECoinQty + "");

        bgSubs.SetActive(_popupData.subsToasterEnabled);
        bgNonSubs.SetActive(!_popupData.subsToasterEnabled);

        if(_popupData.subsToasterEnabled) {
            subsDisplaySection.SetActive(true);
            subsDisplayText.text = SUBS_REWARD_DISPLAY_TEXT
                .Replace("%QTY%", _popupData.subsRewardItemQty + "")
                .Replace("%RWD%", DailyLoginPopup.PowerupNameMap[_popupData.subsRewardItemText]);

            subsDisplayArt.sprite = PowerupUIManager.LoadPowerupSprite(_popupData.subsRewardItemText, false);
        } else {
            subsDisplaySection.SetActive(false);
        }
        // The reward type and count are read from rewardsData at the streakDays entry, not from
        // _popupData.rewardType.
        var rewardType = DailyLoginRewardsManager.rewardsData[_popupData.streakDays].Type;
        switch(rewardType) {
            case DailyLoginRewardType.COIN:
                // Coin rewards use an addressable sprite loaded synchronously, so the art is in
                // place before the popup animates in.
                rewardArt.sprite = (Sprite)AddressableBBEvents.LoadAssetSpriteSynchronously("Coin stack 6", "reward");
                rewardQty.text = DailyLoginRewardsManager.rewardsData[_popupData.streakDays].RewardCount.ToString();
                break;
            case DailyLoginRewardType.SUPER_SWAP:
            case DailyLoginRewardType.WORD_RADAR:
            case DailyLoginRewardType.WORD_REVEAL:
                rewardQty.text = DailyLoginRewardsManager.rewardsData[_popupData.streakDays].RewardCount.ToString();
                switch(rewardType) {
                    case DailyLoginRewardType.SUPER_SWAP:
                        rewardArt.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.SuperSwap, false);
                        break;
                    case DailyLoginRewardType.WORD_RADAR:
                        rewardArt.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.WordRadar, false);
                        break;
                    case DailyLoginRewardType.WORD_REVEAL:
                        // WORD_REVEAL is shown with the Alliance powerup sprite.
                        rewardArt.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.Alliance, false);
                        break;
                }
                break;
            // Mystery box types get their box sprite; any other type gets its count but keeps
            // whatever sprite rewardArt already had.
            default:
                rewardQty.text = DailyLoginRewardsManager.rewardsData[_popupData.streakDays].RewardCount.ToString();
                switch(rewardType) {
                    case DailyLoginRewardType.BRONZE_MYSTERY_BOX:
                        rewardArt.sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.BRONZE);
                        break;
                    case DailyLoginRewardType.SILVER_MYSTERY_BOX:
                        rewardArt.sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.SILVER);
                        break;
                    case DailyLoginRewardType.GOLD_MYSTERY_BOX:
                        rewardArt.sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.GOLD);
                        break;
                }
                break;
        }

        // Decided by the current subscription state, separately from subsToasterEnabled in the
        // popup data, so banner and background can differ.
        bool isSubsBannerEnabled = Subscriptions.IsSubscriptionActive();
        if(isSubsBannerEnabled) {
            banner.sprite = subsHeader;
            banner.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
        } else {
            banner.sprite = nonSubsHeader;
            banner.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._1);
        }
        // Called after both sprite and themedColor are assigned so the themed setup uses the new
        // palette entry.
        banner.OnThemedSetup();
        panelOutline.SetActive(isSubsBannerEnabled);
    }

    public override BaseScreen Initialize(params object[] parameters) {
        if(parameters != null && parameters.Length > 0 && parameters[0] is DlrClaimPopupData) {
            _popupData = parameters[0] as DlrClaimPopupData;

            if(_popupData != null) {
                Setup();
            }
        }

        // The seen date and the view event are recorded even when no valid data was passed.
        DailyLoginRewardsManager.Instance.UpdateDlrW2ePopupSeenDate();

        Track.TrackCounter("dialog", "", "", "reward_claim_popup", "view", "", "", "", "");

        return base.Initialize(parameters);
    }

    public void W2ECtaPressed() {
        SoundController.data.playTap();

        // Without internet the popup stays open and only a notification is shown.
        if(!UIController.instance.CheckForInternet(false)) {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }

        Track.TrackCounter("dialog", "", "", "reward_claim_popup", "w2e", "", "", "", "");
        Track.TrackCounter("dialog", "", "", "w2e", "click", "daily_reward", "", "", "");

        CheckHide();

        // Clearing the event before adding the handler leaves GrantW2EReward as its only
        // subscriber, so a repeated press cannot grant coins twice.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += GrantW2EReward;

        var success = AdNetwork.instance.CheckAndShowRewardedVideo();
        if(!success) {
            // On failure the handler is removed so a later video from elsewhere does not grant
            // this popup's coins.
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "daily_reward", "", "", "");
        } else {
            Track.TrackCounter("dialog", "", "", "w2e", "success", "daily_reward", "", "", "");
        }
    }

    private void GrantW2EReward() {
        // The handler detaches itself first, so each successful video grants the coins once; for
        // w2ECoinQty 50 the toaster reads "You earned 50 coins!" and 50 cash is added.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        UIController.instance.ShowCoinToaster(REWARD_COIN_TOASTER_TEXT.Replace("%QTY%", _popupData.w2ECoinQty.ToString()),
            CoinToaster.Type.COINS, 2, false, false);
        Economy.AddCash(_popupData.w2ECoinQty);
    }

    public void NoThanksPresssed() {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "reward_claim_popup", "close", "", "", "", "");
        CheckHide();
    }

    /// <summary>
    /// Left empty, so the hardware back button does nothing and the popup closes only through its
    /// buttons.
    /// </summary>
    public override void HardwareBackButtonPressed() { }

    public override void IntroAnimation() {
        // The no-thanks button starts invisible and fades in over one second after a one-second
        // delay, so it is fully shown about two seconds after opening.
        ntyButtonCanvasGroup.alpha = 0f;
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
        ntyButtonCanvasGroup.DOFade(1f, 1f).SetDelay(1f);
    }

    public override void OutroAnimation(System.Action outroCallback) {
        // The outro callback runs only after the close slide finishes.
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() => {
            outroCallback?.Invoke();
        });
    }

    public override void DoBeforeHide() {
        // Null-conditional calls allow hiding even when no data or no callback was supplied.
        _popupData?.onPopupClose?.Invoke();

        base.DoBeforeHide();
    }

    private void OnDestroy() {
        // Detaches the handler if the popup is destroyed while a video is still pending.
        AdNetwork.rewardedVideoWatchSuccessful -= GrantW2EReward;
    }
}
