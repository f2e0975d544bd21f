/*
 * Runs the store screen: a rewarded-video powerup reward, a rewarded-video coin reward,
 * coin-priced powerup packs and real-money coin packs, each drawn into a fixed slot of the
 * packages list. Initialize draws every panel from Economy, Game and Runtime values. Each button
 * handler checks connectivity and limits, then spends or grants through UpdateCashAndScreen, which
 * also redraws the powerup panels. Ad and purchase grants arrive later through the static
 * AdNetwork and IAPManager callbacks. Each handler clears that callback and attaches only its own
 * grant method before starting the video or purchase, so one completion grants exactly one reward.
 * Coin grants animate through two coroutines: a coin burst, then a counter roll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Coffee.UIExtensions;
using DG.Tweening;
using WELREREN;

public class StoreScreen : TweenedScreen
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently woken store screen.
    /// </summary>
    public static StoreScreen instance;

    [Header("Prefab References")]
    public List<GameObject> glitters = new List<GameObject>();
    public List<StoreItemPanel> packages = new List<StoreItemPanel>();

    [Header("Screen Data")]
    public MultiPlayerGame previousGame;
    public int previousScreen;

    [Header("Powerup Reward")]
    public Button powerupRewardAction;
    public TMP_Text powerupRewardTitle;
    public TMP_Text powerupRewardInfo;
    public WELRERENImage powerupRewardBG;
    [SerializeField] private WELRERENImage powerupRewardWaveBG;
    public GameObject powerupRewardSuperswap;
    public GameObject powerupRewardWordRadar;
    public GameObject powerupRewardDisabled;
    [SerializeField] private GameObject powerupRewardPlusShaped;
    [SerializeField] private List<WELRERENImage> powerupPlusIcons;

    [Header("Runtime References")]
    public GameObject powerupRewardAniObj;
    [SerializeField]
    private GameObject _coinsCounterObj;

    [Header("Store Packages")]
    public TMP_Text coinsCount;
    public GameObject coinPrefab;
    /// <summary>
    /// The PACKAGE_* constants are indices into packages. Coin purchase panels take slot 3 and
    /// every slot after it, one per coin package.
    /// </summary>
    public const int PACKAGE_COIN_REWARD = 0;
    public const int PACKAGE_BUY_SUPERSWAP = 1;
    public const int PACKAGE_BUY_WORDRADAR = 2;
    public const int PACKAGE_BUY_COINS_1 = 3;
    const int POWERUP_REWARD_COUNT_AFTER_W2E = 1;
    const int REWARDED_VIDEO_COINS_COUNT = 10;
    public const int POWERUPS_IN_PACKAGE = 3;

    /// <summary>
    /// Maps an IAP product id to its panel index. GrantCoinsAfterPurchase uses it to start the coin
    /// burst from the matching panel's art.
    /// </summary>
    Dictionary <string, int> productIndexMap = new Dictionary<string, int>();
    /// <summary>
    /// Is -1 until SetRandomPowerupToGrant picks a value. After that, 1 means Super Swap and any
    /// other value means Word Radar. It is never reset to -1 in this class.
    /// </summary>
    private int powerupToGrant = -1;

    /// <summary>
    /// Tracking tag taken from Initialize's first parameter and attached to the store tracking
    /// events.
    /// </summary>
    string trackG = "";

    public enum PackageCategories
    {
        COIN_REWARD,
        POWERUP_PURCHASE,
        COIN_PURCHASE,
        POWERUP_REWARD
    }

    private IEnumerator playCoinsAnimationCoroutine = null;
    private IEnumerator playCoinsCounterAnimCoroutine = null;

    Color32 GREEN_PLUS_COLOR = new Color32(158, 237, 101, 255);
    Color32 RED_PLUS_COLOR = new Color32(252, 168, 193, 255);

    void Awake()
    {
        instance = this;
    }

    void OnApplicationPause(bool pause)
    { // handler to hide loading icon if app goes in background
        // The pause flag is not checked, so the loading overlay shown during a purchase is also
        // hidden when the app resumes.
        if (UIController.instance.loadingIconScreen.activeSelf)
            UIController.instance.loadingIconScreen.SetActive(false);
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        string tg = "";

        // Only a string in the first slot is used as the tag. Any other value or an empty array
        // leaves the tag empty.
        if (parameters.Length > 0 && parameters[0] is string) {
            tg = parameters[0] as string;
        }

        trackG = tg;

        AdNetwork.instance.CheckAndRequestRewardedVideo(3f);
        IAPManager.instance.InitializePurchasing();

        Util.CurScreen = Screens.STORE;
        // Zeroing both offsets stretches the screen to fill its parent rect.
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;

        UpdateCoinsValue(Economy.TotalCash);

        SetupPowerupRewardPanel();
        InitializePackagePanels();

        UIController.instance.showCoinNotif = false;

        // Calls TwinkleAnimation by name at once and then every 1.25 seconds for as long as this
        // object runs.
        InvokeRepeating("TwinkleAnimation", 0f, 1.25f);

        Track.TrackCounter("dialog", "", "", "store", "view", trackG);
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

        _coinsCounterObj.GetComponent<CoinsCounterObj>().Init(true);

        CheckAndSetPlayerPrefValue();
        return base.Initialize(parameters);
    }

    void CheckAndSetPlayerPrefValue()
    {
        // Writes 0 only when the key is absent, so an existing value is never overwritten.
        if(!PlayerPrefs.HasKey("FIRST_TIME_STORE_SCREEN_VISIT")){
            PlayerPrefs.SetInt("FIRST_TIME_STORE_SCREEN_VISIT",0);
            PlayerPrefs.Save();
        }
    }

    public void OnBackButtonPressed()
    {
        Track.TrackCounter("dialog", "", "", "store", "back", "");

        SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
    }

    public void RewardedVideoForPowerupsClicked()
    { // gets powerups from watching rewarded video

        SoundController.data.playTap();

        Track.TrackCounter("dialog", "", "", "w2e", "click", "powerups");
        Track.TrackCounter("dialog", "", "", "store", "pu_claim", trackG);
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }

        // Replacing the whole delegate with null before adding the grant method drops any handler
        // left by the coin flow. A completed video then grants only a powerup.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += GrantPowerupForWatchingRewardedVideo;
        bool notLoaded = AdNetwork.instance.CheckAndShowRewardedVideo();

        // A false result from CheckAndShowRewardedVideo is treated as no video being available.
        // The handler is cleared so a later video cannot trigger this grant.
        if (!notLoaded)
        {
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);

            Track.TrackCounter("dialog", "", "", "w2e", "failed", "powerups");
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "powerups");
        }
        else Track.TrackCounter("dialog", "", "", "w2e", "success", "powerups");

        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());
    }

    public void RewardedVideoForCoinsClicked()
    { // gets coins from watching rewarded video

        SoundController.data.playTap();

        Track.TrackCounter("dialog", "", "", "w2e", "click", "coins");
        Track.TrackCounter("dialog", "", "", "store", "w2e", trackG);
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }

        // For example, a maximum of 1 and a cooldown of 4 produce "Only 1 video allowed in 4
        // hours!".
        if (!CanWatchRewardedVideoForCoins())
        {
            string countString = Runtime.CoinRewardVideoMaxWatchCount + " videos";
            if (Runtime.CoinRewardVideoMaxWatchCount == 1)
            {
                countString = Runtime.CoinRewardVideoMaxWatchCount + " video";
            }

            string timeString = Runtime.CoinRewardVideoCooldownTime + " hours";
            if (Runtime.CoinRewardVideoCooldownTime == 1)
            {
                timeString = Runtime.CoinRewardVideoCooldownTime + " hour";
            }
            UIController.instance.ShowToaster("Only " + countString + " allowed in " + timeString + "!", Toaster.Type.WARNING);
            
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "coins");
            Track.TrackCounter("dialog", "", "", "w2e_cooldown", "grant", "coins");
            Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

            return;
        }

        // Coins are refused if the grant would push the balance above 50000. For example, 49995 +
        // 10 = 50005 is refused.
        if (Economy.TotalCash + REWARDED_VIDEO_COINS_COUNT > 50000)
        {
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "coins");
            Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING);
            return;
        }

        // Same single-handler setup as the powerup flow, but the grant method here is the coin
        // one.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += GrantCoinsForWatchingRewardedVideo;
        bool notLoaded = AdNetwork.instance.CheckAndShowRewardedVideo();

        if (!notLoaded)
        {
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
            
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "coins");
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "coins");
        }
        else Track.TrackCounter("dialog", "", "", "w2e", "success", "coins");

        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());
    }

    public void BuyWordRadarClicked()
    {
        SoundController.data.playTap();

        Track.TrackCounter("dialog", "", "", "store", "b_word_radar", trackG);

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }

        // Spends only when the balance covers the price. The pack adds POWERUPS_IN_PACKAGE (3)
        // Word Radar powerups.
        if (Economy.TotalCash < Runtime.WordradarPowerupPrice)
        {
            UIController.instance.ShowToaster("Not enough coins!", Toaster.Type.WARNING);
            return;
        }

        UpdateCashAndScreen(Runtime.WordradarPowerupPrice, false);
        Game.AddWordRadarPowerups(POWERUPS_IN_PACKAGE);

        Track.TrackCounter("word_radar", "purchase", "", "", Game.PowerupWordRadarCount.ToString(), POWERUPS_IN_PACKAGE.ToString());
        Track.TrackCounter("cash", "spend", "powerups", "word_radar", Economy.TotalCash.ToString(), Runtime.WordradarPowerupPrice.ToString());
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

        // Type 0 equals PACKAGE_COIN_REWARD, so this reaches the Initialize(earnCount, 0) branch
        // of ShowPowerupRewardAnimation.
        ShowPowerupRewardAnimation(0, POWERUPS_IN_PACKAGE);
    }

    public void BuySuperSwapClicked()
    {
        SoundController.data.playTap();

        Track.TrackCounter("dialog", "", "", "store", "b_super_swap", trackG);

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }

        if (Economy.TotalCash < Runtime.SuperswapPowerupPrice)
        {
            UIController.instance.ShowToaster("Not enough coins!", Toaster.Type.WARNING);
            return;
        }

        UpdateCashAndScreen(Runtime.SuperswapPowerupPrice, false);
        Game.AddSuperSwapPowerups(POWERUPS_IN_PACKAGE);

        Track.TrackCounter("super_swap", "purchase", "", "", Game.PowerupSuperSwapCount.ToString(), POWERUPS_IN_PACKAGE.ToString());
        Track.TrackCounter("cash", "spend", "powerups", "super_swap", Economy.TotalCash.ToString(), Runtime.SuperswapPowerupPrice.ToString());
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

        // PACKAGE_BUY_SUPERSWAP (1) reaches the Initialize(earnCount, 1) branch.
        ShowPowerupRewardAnimation(PACKAGE_BUY_SUPERSWAP, POWERUPS_IN_PACKAGE);
    }

    public void BuyCoinsClicked(string productId)
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }

        IAPPackage iAPPackage = IAPManager.GetCoinPackageFromId(productId);

        Track.TrackCounter("dialog", "", "", "store", "b_" + iAPPackage.grantValue, trackG);

        // Uses the same 50000 balance limit as the coin video, checked against the package's
        // grantValue before any purchase starts.
        if (Economy.TotalCash + iAPPackage.grantValue > 50000)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING);
            return;
        }

        // The purchase callback is cleared and set to GrantCoinsAfterPurchase before BuyProductID
        // runs, so any completion it reports grants coins through this screen.
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;
        bool purchaseStatus = IAPManager.BuyProductID(productId);

        // The loading overlay stays up until OnApplicationPause hides it or other code does.
        if (purchaseStatus)
        {
            UIController.instance.loadingText.text = "Loading..";
            UIController.instance.loadingIconScreen.SetActive(true);
        }
        else
        {
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
    }

    public void UpdateCoinsValue(int coinValue, bool animate = false)
    {
        if (animate)
        {
            // The animated path ignores coinValue. It parses the number now on screen and rolls it
            // to Economy.TotalCash, so the label must hold a plain integer.
            int currentValue = Convert.ToInt32(coinsCount.text);
            playCoinsCounterAnimCoroutine = PlayCoinsCounterAnim(currentValue, Economy.TotalCash);
            StartCoroutine(playCoinsCounterAnimCoroutine);
        }
        else
        {
            coinsCount.text = coinValue.ToString();
        }
    }

    /// <summary>
    /// Rolls the label over 0.5 seconds by linear interpolation. For example, 100 to 110 shows 105
    /// at 0.25 s. The last line then writes the exact final value, since the loop ends before
    /// progress reaches 1.
    /// </summary>
    private IEnumerator PlayCoinsCounterAnim(int current, int finalValue)
    {
        float duration = 0.5f;
        float timer = 0f;
        while (timer < duration)
        {
            float progress = timer / duration;
            coinsCount.text = ((int)Mathf.Lerp(current, finalValue, progress)).ToString();

            yield return null;
            timer += Time.deltaTime;
        }
        coinsCount.text = finalValue.ToString();

    }

    /// <summary>
    /// Fires REWARDED_VIDEO_COINS_COUNT (10) coin sprites from the art of packages[index] to the
    /// coin counter. It starts the counter roll after 0.75 s and shows the toaster 0.5 s after
    /// that.
    /// </summary>
    IEnumerator PlayCoinsAnimation(int index, int cashToAdd)
    {
        Vector2 startPos = packages[index].art.GetComponent<RectTransform>().position;
        Vector2 endPos = _coinsCounterObj.GetComponent<CoinsCounterObj>().CoinPos;

        StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(coinPrefab, startPos, endPos, null, transform, REWARDED_VIDEO_COINS_COUNT, 0.5f, true));
        SoundController.data.BuyCoins();
        yield return new WaitForSeconds(0.75f);

        UpdateCoinsValue(cashToAdd, true);

        yield return new WaitForSeconds(0.5f);
        UIController.instance.ShowToaster("Congratulations! You earned \n" + cashToAdd + " coins!", Toaster.Type.SUCCESS);
    }

    void InitializePackagePanels()
    {
        InitCoinRewardPanel();
        InitPowerupPurchasePanels();
        InitCoinPurchasePanels();
    }

    public void InitCoinRewardPanel()
    {
        // The timer component stays off unless the cooldown branch below turns it on through
        // ShowTimer.
        packages[PACKAGE_COIN_REWARD].info.gameObject.GetComponent<Timer>().enabled = false;
        packages[PACKAGE_COIN_REWARD].Init("10", "Coins", "FREE", RewardedVideoForCoinsClicked);

        if (CanWatchRewardedVideoForCoins())
            packages[PACKAGE_COIN_REWARD].SetState();
        else
        {
            packages[PACKAGE_COIN_REWARD].SetState(false);

            // The panel unlocks when the window that began with the first watch ends. For example,
            // a first watch at 1000 with a 4-hour cooldown gives 1000 + 14400 = 15400.
            long finalTime = (long)(Game.FirstCoinsRewardVideoWatchTime + ((Runtime.CoinRewardVideoCooldownTime * 3600d)));
            packages[PACKAGE_COIN_REWARD].ShowTimer(finalTime);
        }
    }

    private void InitPowerupPurchasePanels()
    {
        packages[PACKAGE_BUY_WORDRADAR].Init(POWERUPS_IN_PACKAGE.ToString(), "Word Radar", Runtime.WordradarPowerupPrice.ToString(), BuyWordRadarClicked);
        // A panel is enabled when the balance is at least the price. This runs after every cash
        // change, through UpdateCashAndScreen.
        if (!(Economy.TotalCash < Runtime.WordradarPowerupPrice))
        {
            packages[PACKAGE_BUY_WORDRADAR].SetState();
        }
        else
        {
            packages[PACKAGE_BUY_WORDRADAR].SetState(false);
        }

        packages[PACKAGE_BUY_SUPERSWAP].Init(POWERUPS_IN_PACKAGE.ToString(), "Super Swap", Runtime.SuperswapPowerupPrice.ToString(), BuySuperSwapClicked);
        if (!(Economy.TotalCash < Runtime.SuperswapPowerupPrice))
        {
            packages[PACKAGE_BUY_SUPERSWAP].SetState();
        }
        else
        {
            packages[PACKAGE_BUY_SUPERSWAP].SetState(false);
        }
    }

    public void ShowPowerupRewardAnimation(int powerupType, int earnCount)
    {
        // A new animation object is created for each call. Powerup types other than 0 and 1 get no
        // Initialize call.
        powerupRewardAniObj = Instantiate(UIController.instance.powerUpRewardAnim, transform);

        if (powerupRewardAniObj != null)
        {
            if (powerupType == PACKAGE_COIN_REWARD)
            {
                powerupRewardAniObj.GetComponent<StorePowerupClaimAnimation>().Initialize(earnCount, 0);
            }
            else if (powerupType == PACKAGE_BUY_SUPERSWAP)
            {
                powerupRewardAniObj.GetComponent<StorePowerupClaimAnimation>().Initialize(earnCount, 1);
            }
        }
    }

    public void InitCoinPurchasePanels()
    {
        Dictionary<string, IAPPackage> CoinPackages = IAPManager.CoinPackages;
        int index = PACKAGE_BUY_COINS_1;
        // The map is cleared first so that running this again does not add the same product id
        // twice.
        productIndexMap.Clear();

        // Panels follow the dictionary's enumeration order, starting at slot 3. The lambda uses
        // the current iteration's package, so each button buys its own product.
        foreach (KeyValuePair<string, IAPPackage> p in CoinPackages)
        {
            IAPPackage cp = p.Value;

            packages[index].Init(cp.grantValue.ToString(), cp.description, cp.price, () => BuyCoinsClicked(cp.productId));

            productIndexMap.Add(cp.productId, index);
            
            index++;
        }
    }

    public void SetupPowerupRewardPanel()
    {
        Timer cur_time = powerupRewardInfo.gameObject.GetComponent<Timer>();
        cur_time.enabled = false;

        powerupRewardTitle.text = "FREE REWARD";
        // Setup runs again after each grant, so the listener is removed before being added to keep
        // exactly one handler per tap.
        powerupRewardAction.onClick.RemoveListener(RewardedVideoForPowerupsClicked);
        powerupRewardAction.onClick.AddListener(RewardedVideoForPowerupsClicked);


        if (CanWatchRewardedVideoForPowerups())
        {
            // Chooses the reward type only while the reward is available. The value is kept across
            // later setups.
            SetRandomPowerupToGrant();
            powerupRewardAction.transform.GetChild(1).gameObject.SetActive(true);
            powerupRewardBG.GetComponent<UIShiny>().enabled = true;

            powerupRewardPlusShaped.SetActive(true);

            // Super Swap and Word Radar share the same themed background indices. They differ in
            // the plus-icon colour (red for Super Swap, green for Word Radar) and in which icon is
            // shown.
            if(powerupToGrant == 1){
                powerupRewardInfo.text = "Super Swap";
                powerupRewardBG.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._17);
                powerupRewardWaveBG.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._15);
                foreach(WELRERENImage image in powerupPlusIcons){
                     image.color = RED_PLUS_COLOR;
                }
                powerupRewardBG.OnThemedSetup();
                powerupRewardWaveBG.OnThemedSetup();
                powerupRewardAction.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.ENABLE;
                powerupRewardSuperswap.SetActive(true);
                powerupRewardWordRadar.SetActive(false);
                powerupRewardDisabled.SetActive(false);
            } else{
                powerupRewardInfo.text = "Word Radar";
                powerupRewardBG.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._17);
                powerupRewardWaveBG.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._15);
                powerupRewardWaveBG.OnThemedSetup();
                powerupRewardBG.OnThemedSetup();
                foreach(WELRERENImage image in powerupPlusIcons){
                     image.color = GREEN_PLUS_COLOR;
                }
                powerupRewardAction.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.ENABLE;
                powerupRewardSuperswap.SetActive(false);
                powerupRewardDisabled.SetActive(false);
                powerupRewardWordRadar.SetActive(true);
            }
        }
        else
        {
            powerupRewardBG.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._7);
            powerupRewardWaveBG.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._6);
            powerupRewardBG.OnThemedSetup();
            powerupRewardWaveBG.OnThemedSetup();
            powerupRewardPlusShaped.SetActive(false);
            powerupRewardAction.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;
            powerupRewardSuperswap.SetActive(false);
            powerupRewardWordRadar.SetActive(false);
            powerupRewardDisabled.SetActive(true);
            powerupRewardBG.GetComponent<UIShiny>().enabled = false;
            // In the locked state the timer counts down to LastPowerupRewardVideoWatchTime, the
            // end-of-day timestamp set when the last reward was granted.
            cur_time.forPowerupReward = true;
            cur_time.enabled = true;
            cur_time.finalTime = Game.LastPowerupRewardVideoWatchTime;
        }
    }

    private bool CanWatchRewardedVideoForPowerups()
    { // return a true/false to show the Video icon in button
        // Because the comparison is strict, the reward unlocks only after the stored timestamp has
        // passed.
        if (PSUtil.GetCurrentTimestamp() > Game.LastPowerupRewardVideoWatchTime)
            return true;
        else
            return false;
    }

    private bool CanWatchRewardedVideoForCoins()
    { // return a true/false to show the Video icon in button
        // Allowed once the cooldown window from the first watch has ended, or while the count in
        // the current window is below the maximum.
        if (PSUtil.GetCurrentTimestamp() > (Game.FirstCoinsRewardVideoWatchTime + (Runtime.CoinRewardVideoCooldownTime * 3600d)))
            return true;
        else if (Game.CoinsRewardVideoWatchCount < Runtime.CoinRewardVideoMaxWatchCount)
            return true;
        else
            return false;
    }

    private void GrantPowerupForWatchingRewardedVideo()
    { //called after a successful video watch

        // Locks the reward until the end-of-day timestamp. SetupPowerupRewardPanel at the end then
        // redraws the panel in its locked state.
        Game.LastPowerupRewardVideoWatchTime = PSUtil.GetEODTimestamp();
        if (powerupToGrant == 1)
        {
            Game.AddSuperSwapPowerups(POWERUP_REWARD_COUNT_AFTER_W2E);
            Track.TrackCounter("super_swap", "earn", "w2e", "store", Game.PowerupSuperSwapCount.ToString(), POWERUP_REWARD_COUNT_AFTER_W2E.ToString());
        }
        else
        {
            Game.AddWordRadarPowerups(POWERUP_REWARD_COUNT_AFTER_W2E);
            Track.TrackCounter("word_radar", "earn", "w2e", "store", Game.PowerupWordRadarCount.ToString(), POWERUP_REWARD_COUNT_AFTER_W2E.ToString());
        }
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "powerups");
        // A value of 1 reaches the Super Swap branch of the animation. A value of 0 reaches the
        // type-0 branch.
        ShowPowerupRewardAnimation(powerupToGrant, POWERUP_REWARD_COUNT_AFTER_W2E);
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

        SetupPowerupRewardPanel();
    }

    private void GrantCoinsForWatchingRewardedVideo()
    { //called after a successful video watch

        // An expired window starts a new one at the current time with a count of 1. Otherwise the
        // count goes up. For example, with a maximum of 3 the third watch in a window reaches 3
        // and the panel is redrawn disabled with its timer.
        if (PSUtil.GetCurrentTimestamp() > (Game.FirstCoinsRewardVideoWatchTime + (Runtime.CoinRewardVideoCooldownTime * 3600d)))
        {
            Game.FirstCoinsRewardVideoWatchTime = PSUtil.GetCurrentTimestamp();
            Game.CoinsRewardVideoWatchCount = 1;
        }
        else
        {
            Game.CoinsRewardVideoWatchCount++;

            if (Game.CoinsRewardVideoWatchCount >= Runtime.CoinRewardVideoMaxWatchCount)
            {
                InitCoinRewardPanel();
            }
        }
        // Index 0 is PACKAGE_COIN_REWARD, so the burst starts from the reward panel.
        UpdateCashAndScreen(REWARDED_VIDEO_COINS_COUNT, true, true);

        Track.TrackCounter("dialog", "", "", "w2e", "grant", "coins");
        Track.TrackCounter("cash", "earn", "w2e", "store", Economy.TotalCash.ToString(), REWARDED_VIDEO_COINS_COUNT.ToString(), "coins");
    }

    private void GrantCoinsAfterPurchase(string productId){
        IAPPackage iapPackage = IAPManager.GetCoinPackageFromId(productId);
        try
        {   
            // The map lookup is evaluated before UpdateCashAndScreen runs. If the id is missing,
            // the KeyNotFoundException is caught, no cash is added here and only the debug event
            // is logged.
            UpdateCashAndScreen(iapPackage.grantValue, true, true, productIndexMap[productId]);
        } catch {
            //Do logs where it is deliverd but throws an exception
            Track.TrackCounter("debug", "purchase", "delayed_callback", productId, "store");
        }
        // Drops the first character of each price string and trims it before tracking.
        Track.TrackCounter("cash", "purchase", iapPackage.price.Substring(1).Trim(), iapPackage.dollarPrice.Substring(1).Trim(), Economy.TotalCash.ToString(), iapPackage.grantValue.ToString());
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

    }

    private void UpdateCashAndScreen(int cashDiff, bool addCash, bool animate = false, int index = 0)
    { // common function to run when either gets, spends, rolls back or refreshes cash

        // Adds or subtracts first, so the later redraw and the panel enable checks see the new
        // balance.
        if (addCash)
            Economy.AddCash(cashDiff);
        else
            Economy.SubtractCash(cashDiff);

        if (animate)
        {
            playCoinsAnimationCoroutine = PlayCoinsAnimation(index, cashDiff);
            StartCoroutine(playCoinsAnimationCoroutine);
        }
        else
            UpdateCoinsValue(Economy.TotalCash);

        InitPowerupPurchasePanels();
    }

    public void TwinkleAnimation()
    {
        // Picks a random glitter. If it is already active, it is skipped and nothing twinkles this
        // tick.
        GameObject glitter = glitters[PSUtil.getRandomIntInRange(0, glitters.Count)];

        if (!glitter.activeSelf)
        {
            glitter.SetActive(true);
            glitter.GetComponent<Image>().DOFade(1, 0.5f);
            glitter.transform.eulerAngles = Vector3.zero;
            glitter.transform.DORotate(new Vector3(0, 0, 180), 0.5f);
            // Fades in, spins and grows over 0.5 s, then shrinks and fades out over 0.5 s and
            // deactivates. Each twinkle lasts about 1 second.
            glitter.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                glitter.transform.DOScale(Vector3.zero, 0.5f);
                glitter.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() =>
                {
                    glitter.SetActive(false);
                });
            });
        }
    }

    private void SetRandomPowerupToGrant()
    {
        // The stored value has the form expiry:choice. If its expiry is still in the future, the
        // saved choice is reused, so the reward type stays the same through the day even across
        // restarts.
        if(powerupToGrant == -1){
            if(PlayerPrefs.HasKey("POWERUP_TO_GRANT_FOR_VIDEO")){
                string powerupData = PlayerPrefs.GetString("POWERUP_TO_GRANT_FOR_VIDEO");
                string[] data  = powerupData.Split(':');
                if(Convert.ToInt64(data[0]) > PSUtil.GetCurrentTimestamp()){
                    powerupToGrant = Convert.ToInt32(data[1]);
                    return;
                }
            }
            // An expired or missing entry gets a fresh random choice, saved with the end-of-day
            // timestamp as its expiry.
            powerupToGrant = PSUtil.getRandomIntInRange(0, 2);
            PlayerPrefs.SetString("POWERUP_TO_GRANT_FOR_VIDEO", PSUtil.GetEODTimestamp() + ":" + powerupToGrant);
            PlayerPrefs.Save();
        }
    }

    void OnDestroy()
    {
        // Removes both grant methods, so a video finishing after the screen is destroyed does not
        // reach this object.
        AdNetwork.rewardedVideoWatchSuccessful -= GrantPowerupForWatchingRewardedVideo;
        AdNetwork.rewardedVideoWatchSuccessful -= GrantCoinsForWatchingRewardedVideo;
    }
}
