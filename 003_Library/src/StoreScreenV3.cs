/*
 * Drives the store screen. Initialize runs init, which may redirect the entry to the rewards tab.
 * init then appends the screen, the coin prefab, the coin counter and the powerup container to the
 * parameter array and raises onStoreScreenV3Initialised, so that listeners such as the IAP scroll
 * can build from that array. After that it sets up the coin counter, subscription popup and
 * carousel, and picks the starting tab. The static delegates are relays that other store classes
 * raise. Tab clicks and scrolling move or read the content position against fixed Y offsets, which
 * depend on whether the carousel is active.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using WELREREN;
using WellaLor;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class StoreScreenV3 : TweenedScreen
{
    /// <summary>
    /// Created with value 0 on the first store visit only.
    /// </summary>
    public const string PLAYERPREF_KEY_STORE_SCREEN_VISIT = "FIRST_TIME_STORE_SCREEN_VISIT";

    [SerializeField]
    private GameObject coinsCounterObj;

    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private GameObject carouselSection;

    /// <summary>
    /// Set when the store opens on the rewards tab while a powerup video can be watched. It is
    /// consumed the next time the rewards tab is highlighted.
    /// </summary>
    private bool showNotifDot = false;
    [SerializeField]
    private GameObject subsPopup;
    [SerializeField]
    private GameObject notifDot;

    [SerializeField]
    private List<WELRERENText> tabList;

    [SerializeField]
    private GameObject powerupContainer;
    public GameObject freeCoinRewardCard;

    [SerializeField]
    private RectTransform powerupHeader;
    [SerializeField]
    private RectTransform rewardsHeader;

    /// <summary>
    /// These are the content anchored Y positions for each tab, with and without the carousel.
    /// UpdateScroll also uses the rewards values as thresholds.
    /// </summary>
    int POWERUPS_POS_Y = 380;
    int POWERUPS_POS_Y_WO_BANNER = 0;
    int REWARDS_POS_Y = 2055;
    int REWARDS_POS_Y_WO_BANNER = 1685;
    
    public delegate void OnStoreScreenV3Initialised(params object[] args);
    public delegate void OnInAppInitialised(params object[] args);
    public delegate void OnSubscriptionSuccessfullyAvailed(params object[] args);
    public delegate void OnPowerupGranted(PowerupTypes powerupType);

    public static OnStoreScreenV3Initialised onStoreScreenV3Initialised;
    public static OnInAppInitialised onInAppInitialised;
    public static OnSubscriptionSuccessfullyAvailed onSubscriptionSuccessfullyAvailed;
    public static OnPowerupGranted onPowerupGranted;

    public static void RaiseOnStoreScreenV3Initialised(params object[] args)
    {
        onStoreScreenV3Initialised?.Invoke(args);
    }

    public static void RaiseOnInAppInitialised(params object[] args)
    {
        onInAppInitialised?.Invoke(args);
    }

    public static void RaiseOnSubscriptionSuccessfullyAvailed(params object[] args)
    {
        onSubscriptionSuccessfullyAvailed?.Invoke(args);
        ScreenManager.RefreshBannerAds(-1);
    }

    public static void RaiseOnPowerupGranted(PowerupTypes powerupType)
    {
        onPowerupGranted?.Invoke(powerupType);
    }

    /// <summary>
    /// This is static, so the entry source outlives the screen instance until OnDestroy clears it.
    /// </summary>
    private static string track_g = string.Empty;    

    public static string TrackG
    {
        get => track_g;
    }

    private void Awake()
    {
        // IAP initialisation and subscription completion rerun init with their own event
        // arguments, which rebuilds everything listening to the store-initialised event.
        onInAppInitialised += init;
        onSubscriptionSuccessfullyAvailed += init;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        init(parameters);
        AdNetwork.instance.CheckAndRequestRewardedVideo(3f);
        CheckAndHideStoreTabNotifDot();
        return base.Initialize(parameters);
    }

    public void init(params object[] parameters)
    {
        // parameters[0] is the entry source, and it becomes null if it is not a string. Index 1 is
        // written below, so callers must pass at least two elements.
        track_g = parameters[0] as string;
        notifDot.SetActive(false);

        // using this string[] while initialize a screen to redirect to the appropriate screen or popup with the proper flow.
        if (Subscriptions.IsSubscriptionActive() && ((Experiments.DailyLoginRewards == 0 && !SubscriptionDataManager.CheckIfDailyRewardClaimed()) || (Experiments.DailyLoginRewards != 0 && DailyLoginRewardsManager.Instance.CanClaimTodaysRewards())))
        {            
            parameters[1] = "rewards";
        }

        IAPManager.instance.InitializePurchasing();

        if (parameters.Length > 0)
        {
            // Listeners read the appended items by position. For example ["profile", "rewards"]
            // becomes [source, target, this, coin prefab, counter, container], so
            // StoreScreenV3Scroll finds this screen at index 2.
            List<object> _tempParams = parameters.ToList();
            _tempParams.Add(this);
            _tempParams.Add(UIController.instance.CoinPrefabGetter);
            _tempParams.Add(coinsCounterObj.GetComponent<CoinsCounterObj>());
            _tempParams.Add(powerupContainer.GetComponent<PowerupsContainer>());
            parameters = _tempParams.ToArray();
        }

        GameEvents.RaiseOnGameInitialised();
        // Raised before the carousel and tab setup, so listeners receive the extended array.
        RaiseOnStoreScreenV3Initialised(parameters);
        coinsCounterObj.GetComponent<CoinsCounterObj>().Init();

        CheckAndSetPlayerPrefValue();

        DailyLoginRewardsManager.Instance.CheckAndUpdateCalenderDays();        
        DailyLoginRewardsManager.Instance.CheckAndSetResetLoginStreak(true);      
        
        UIController.instance.ToggleBottomPanel(true);

        subsPopup.GetComponent<SubscriptionPopup>().init("store", parameters);

        Track.TrackCounter("dialog", "", "", "subscription_popup", "view", "store", "", "", "");
        
        // The carousel must be initialised before choosing a tab, because Init may deactivate it
        // and the tab offsets depend on carouselSection.activeSelf.
        carouselSection.GetComponent<StoreCarousel>().Init();
        if (parameters[1] is string && parameters[1].ToString() == "rewards")
        {
            ShowRewardsTab();
            if (StoreV3FreeRewardCard.CanWatchRewardedVideoForPowerups())
            {
                showNotifDot = true;
            }
        }

        // Opening from the game board hides the bottom panel that was shown above. Opening from
        // the profile puts the Christmas page first.
        if (track_g == "game_board")
        {
            UIController.instance.ToggleBottomPanel(false);
        }else if (track_g == "profile")
        {
            carouselSection.GetComponent<StoreCarousel>().SetPriority(true);
        }

        Track.TrackCounter("dialog", "", "", "store", "view", track_g, "", "", "");
    }

    public override void PostShow()
    {
        PspnW2eQuestDataManager.CheckAndGrantRewardsForXpromoInstall();
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            PspnW2eQuestDataManager.CheckAndGrantRewardsForXpromoInstall();
        }
    }

    private void CheckAndSetPlayerPrefValue()
    {
        if (!PlayerPrefs.HasKey(PLAYERPREF_KEY_STORE_SCREEN_VISIT))
        {
            PlayerPrefs.SetInt(PLAYERPREF_KEY_STORE_SCREEN_VISIT, 0); //Setting the initial value to 0
            PlayerPrefs.Save();
        }
    }

    public static bool CanWatchRewardedVideoForPowerups()
    {
        // A powerup video is available once powerups are unlocked and the current timestamp is
        // later than the stored last-watch time.
        if (PowerupDataManager.ArePowerupsUnlocked() && PSUtil.GetCurrentTimestamp() > Game.LastPowerupRewardVideoWatchTime)
        {
            return true;
        }
        return false;
    }
    public static bool CanWatchRewardedVideoForCoins()
    {
        // The cooldown is in hours, scaled to seconds; a cooldown of 24 needs 86400 seconds since
        // the first watch. Before that, watching is still allowed while the watch count is below
        // the maximum.
        if(PSUtil.GetCurrentTimestamp() >= Game.FirstCoinsRewardVideoWatchTime + (Runtime.CoinRewardVideoCooldownTime * 3600d))
        {
            return true;
        }
        else if(Game.CoinsRewardVideoWatchCount < Runtime.CoinRewardVideoMaxWatchCount)
        {
            return true;
        }
        return false;
    }

    public void CheckAndHideStoreTabNotifDot()
    {
        if(BottomButtonPanel.instance != null)
        {
            BottomButtonPanel.ShowOrHideStoreTabNotifDot(false);
        }
    }

    public override void HardwareBackButtonPressed()
    {
        SoundController.data.playTap();
        base.HardwareBackButtonPressed();

        Track.TrackCounter("dialog", "", "", "store", "back", "", "", "", "");
    }

    public void PowerupsTabClicked()
    {
        Track.TrackCounter("dialog", "", "", "store", "pu_coins_tab", "", "", "", "");
        DisableOtherTabs(0);
        if (!carouselSection.activeSelf)
        {
            SetViewPosition(POWERUPS_POS_Y_WO_BANNER);
        }
        else
        {
            SetViewPosition(POWERUPS_POS_Y);
        }        
    }

    public void RewardsTabClicked()
    {
        Track.TrackCounter("dialog", "", "", "store", "rewards_tab", "", "", "", "");
        ShowRewardsTab();
    }

    private void ShowRewardsTab()
    {
        DisableOtherTabs(1);
        if (!carouselSection.activeSelf)
        {
            SetViewPosition(REWARDS_POS_Y_WO_BANNER);
        }
        else
        {
            SetViewPosition(REWARDS_POS_Y);
        }
    }

    /// <summary>
    /// Index 0 is the powerups tab and 1 is the rewards tab. The active tab gets BlackMed, the
    /// others get BlackMin, and OnThemedSetup reapplies the colour.
    /// </summary>
    private void DisableOtherTabs(int enabledTabIndex)
    {
        for (int i = 0; i < tabList.Count; ++i)
        {
            if (i != enabledTabIndex)
            {
                tabList[i].textColor = WELREREN.WELRERENTextColors.BlackMin;
                tabList[i].OnThemedSetup();
            }
            else
            {
                tabList[i].textColor = WELREREN.WELRERENTextColors.BlackMed;
                tabList[i].OnThemedSetup();
            }
        }

        // Each time the rewards tab is highlighted, the store-seen timestamp is updated. The
        // notification dot shows at most once per pending flag.
        if(enabledTabIndex == 1)
        {
            SubscriptionDataManager.UpdateLastPopupSeenOnStoreTimestamp();
            if (showNotifDot)
            {
                notifDot.SetActive(true);
                showNotifDot = false;
            }
        }
        else if (enabledTabIndex == 0)
        {
            notifDot.SetActive(false);
        }
    }

    private void SetViewPosition(int posY)
    {
        // Tweens the content over half a second without snapping.
        content.DOAnchorPosY(posY, 0.5f, false);
    }

    public void UpdateScroll()
    {
        // Scrolling at or past the rewards offset highlights rewards. With the carousel, y = 2100
        // is past 2055 and selects rewards, while y = 1800 selects powerups.
        if (carouselSection.activeSelf && content.anchoredPosition.y >= REWARDS_POS_Y)
        {
            DisableOtherTabs(1);
        }else if(!carouselSection.activeSelf && content.anchoredPosition.y >= REWARDS_POS_Y_WO_BANNER)
        {
            DisableOtherTabs(1);
        }
        else
        {
            DisableOtherTabs(0);
        }
    }
    public override void DoBeforeHide()
    {
        UIController.instance.ToggleBottomPanel(false);
    }
    private void OnDestroy()
    {
        // Removes the Awake subscriptions and clears the static entry source so the next store
        // visit starts empty.
        onInAppInitialised -= init;
        onSubscriptionSuccessfullyAvailed -= init;
        track_g = string.Empty;
    }
}
