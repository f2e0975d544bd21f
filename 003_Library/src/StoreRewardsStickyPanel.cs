/*
 * Drives the store's sticky reward panel, which has two claim buttons: a once-per-period free
 * powerup and coins for watching a rewarded video. Nothing is set up until StoreScreenV2 raises
 * its initialised event, whose parameters supply the tracking tag, the store screen, the coin
 * prefab and the counter targets; init then lays out both buttons. A tap subscribes exactly one
 * grant handler to AdNetwork.rewardedVideoWatchSuccessful and asks for a video. When the video
 * succeeds, that handler updates the cooldown state in Game, grants the reward, plays a
 * fly-to-counter animation and re-runs the button setup. Each button redraws itself through its
 * Timer's OnTimerEnd when a cooldown runs out.
 */
using System.Text;
using DG.Tweening;
using UnityEngine;
using WELREREN;
using Coffee.UIExtensions;
using TMPro;
using UnityEngine.UI;


public class StoreRewardsStickyPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in the Inspector, but replaced by each instance that ShowPowerupRewardAnimation
    /// creates.
    /// </summary>
    [Space, Header("GAMEOBJECT REFERENCES"), SerializeField]
    private GameObject powerupRewardAniObj = null;
    [SerializeField] private GameObject powerupRewardButton = null;
    [SerializeField] private WELRERENText powerupRewardText = null;
    [SerializeField] private GameObject powerupVideoIcon = null;
     [SerializeField] private WELRERENGradient powerupRewardButtonGradient = null;
    [SerializeField] private GameObject powerupDisabledIcon = null;
    [SerializeField] private GameObject powerupEnabledIcon = null;

    [SerializeField] private GameObject coinRewardButton = null;
    [SerializeField] private WELRERENText coinRewardText = null;
    [SerializeField] private GameObject coinVideoIcon = null;
    [SerializeField] private WELRERENGradient coinRewardButtonGradient = null;
    [SerializeField] private GameObject coinEnabledIcon = null;


    /// <summary>
    /// Parent for the instantiated powerup reward animation; copied from the StoreScreenV2 passed
    /// to init.
    /// </summary>
    private Transform storeScreenTansform;
    private StoreScreenV2 _storeScreenV2;
    GameObject _coinPrefab = null;

    /// <summary>
    /// Tracking tag from init parameters[0], sent as the last field of the store click counters.
    /// </summary>
    private string trackG = "";

    /// <summary>
    /// Chosen only in the claim branch of InitPowerupButton, from Game.FreePowerupGrantType.
    /// GrantPowerupForWatchingRewardedVideo reads it later, so the button must be set up before a
    /// video can grant anything.
    /// </summary>
    PowerupTypes powerupType;
    private int powerupToGrant = -1;
    private CoinsCounterObj _coinsCounterObj;
    private PowerUpCounterContainer _powerUpCounterContainer;

    /// <summary>
    /// Timer components on the two reward texts. They count down to the next allowed claim and call
    /// back into the matching Init method when they end.
    /// </summary>
    private Timer powerupTimer;
    private Timer coinRewardTimer; 

    //localisation 
    private const string LOCKED_TEXT = "  LOCKED";
    /// <summary>
    /// Shared by both coin label builders, giving for example "x10 FREE".
    /// </summary>
    private const string FREE_TEXT = "FREE";
    private const string FONT_SIZE_COINS_VALUE = "55f";
    private const string FONT_SIZE_FREE = "41f";
    private const string SIZE_OPEN_TAG = "<size=%FONT_VALUE%>";
    private const string SIZE_CLOSE_TAG = "</size>";

    /// <summary>
    /// Number of powerups added per successful video, also sent to tracking.
    /// </summary>
    private const int POWERUP_REWARD_COUNT_AFTER_W2E = 1;
    /// <summary>
    /// Coins added per successful video, shown in the label and used as the number of coins in the
    /// burst animation.
    /// </summary>
    private const int REWARDED_VIDEO_COINS_COUNT = 10;
    private const string CLAIM_TEXT = "  CLAIM";
    
    /// <summary>
    /// One signature serves both static events below, each carrying the powerup type involved.
    /// </summary>
    public delegate void OnRewardedVideoSucessfullyWatched(PowerupTypes powerupType);

    /// <summary>
    /// Static, so raising it reaches every live panel and any other subscriber, whichever object
    /// raises it.
    /// </summary>
    public static OnRewardedVideoSucessfullyWatched onRewardedVideoSucessfullyWatched;
    /// <summary>
    /// Each panel subscribes PostPowerupAnim to this in Awake, so the quest follow-up runs when the
    /// claim animation reports that it is done.
    /// </summary>
    public static OnRewardedVideoSucessfullyWatched PowerupAnimComplete;

    #region Rasie Toast After W2E video finsihed

    public static void RaiseOnSuccessfullPowerupPurchase(PowerupTypes powerupType)
    {
        onRewardedVideoSucessfullyWatched?.Invoke(powerupType);
    }

    public static void RaiseOnPowerupAnimComplete(PowerupTypes powerupType)
    {
        PowerupAnimComplete?.Invoke(powerupType);
    }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Subscribes early, so the panel is ready before the store screen announces that it is
    /// initialised.
    /// </summary>
    void Awake()
    {
        StoreScreenV2.onStoreScreenV2Initialised += init;
        PowerupAnimComplete += PostPowerupAnim;
    }
    void OnDestroy()
    {
        StoreScreenV2.onStoreScreenV2Initialised -= init;
        // Removes the grant handlers, so a video that ends after this panel is destroyed does not
        // call into it.
        AdNetwork.rewardedVideoWatchSuccessful -= GrantCoinsForWatchingRewardedVideo;
        AdNetwork.rewardedVideoWatchSuccessful -= GrantPowerupForWatchingRewardedVideo;
        PowerupAnimComplete -= PostPowerupAnim;
    }

    #endregion

    /// <summary>
    /// Expects at least five parameters in a fixed order. Fewer throw IndexOutOfRangeException. A
    /// wrong type at index 0 or 1 throws on the cast, while indexes 2 to 4 use "as" and quietly
    /// become null.
    /// </summary>
    private void init(params object[] parameters)
    {
        _storeScreenV2 = (StoreScreenV2)parameters[1];
        _coinPrefab = parameters[2] as GameObject;
        storeScreenTansform = _storeScreenV2.transform;
        trackG = ((string)parameters[0]);
        _coinsCounterObj = parameters[3] as CoinsCounterObj;
        _powerUpCounterContainer = parameters[4] as PowerUpCounterContainer;
        // The powerup button must be set up first, because the coin button's pulse check reads the
        // powerup availability.
        InitPowerupButton();
        InitFreeCoinsButton();
    }

    #region Powerup

    /// <summary>
    /// Sets the powerup button to one of three states: locked (powerups not unlocked), claimable
    /// (cooldown over), or cooling down (disabled, with a countdown). Each state sets its own
    /// icons, colours, label, tween and interactable flag. The timer callback re-runs this method,
    /// so the button changes state by itself when the countdown ends.
    /// </summary>
    private void InitPowerupButton()
    {
        powerupTimer = powerupRewardText.GetComponent<Timer>();
        // A zero-duration DOScale sets the button scale at once instead of animating it.
        powerupRewardButton.GetComponent<RectTransform>().DOScale(1.09375f, 0);
        if (PowerupDataManager.ArePowerupsUnlocked())
        {
            if (CanWatchRewardedVideoForPowerups())
            {
                powerupRewardButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._5);
                powerupRewardButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._6);
                powerupRewardButtonGradient.OnThemedSetup();

                // The pulse tween is stopped only when no rewarded video, video interstitial or
                // static interstitial is loaded. Otherwise it keeps running to draw attention to
                // the claim.
                if (!AdNetwork.IsVideoAdLoaded() && !AdNetwork.IsVideoInterstitialLoaded() && !AdNetwork.IsStaticInterstitialLoaded())
                    powerupRewardButton.GetComponent<DOTweenAnimation>().DOKill();
                powerupVideoIcon.SetActive(true);
                powerupDisabledIcon.SetActive(false);
                powerupEnabledIcon.SetActive(true);
                powerupRewardText.text = CLAIM_TEXT;
                powerupType = Game.FreePowerupGrantType;
                powerupRewardText.textColor = WELRERENTextColors.AlwaysWhiteMax;
                powerupRewardText.OnThemedSetup();
                // Only WordRadar gets its own sprite. Every other grant type shows the SuperSwap
                // sprite.
                if (powerupType == PowerupTypes.WordRadar)
                {
                    powerupEnabledIcon.GetComponent<WELRERENImage>().sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.WordRadar, true);
                }
                else
                {
                    powerupEnabledIcon.GetComponent<WELRERENImage>().sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.SuperSwap, true);
                }
                powerupTimer.enabled = false;
                // The button is interactable only in this branch. PowerUpClaimClicked has no
                // cooldown check of its own and relies on this.
                powerupRewardButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                powerupRewardButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
                powerupRewardButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
                powerupRewardButtonGradient.OnThemedSetup();
                powerupEnabledIcon.SetActive(false);
                powerupDisabledIcon.SetActive(true);
                powerupVideoIcon.SetActive(false);
                // Removing before adding keeps a single subscription however often this branch
                // runs again, so one timer end does not trigger several re-initialisations.
                powerupTimer.OnTimerEnd -= InitPowerupButton;
                powerupTimer.OnTimerEnd += InitPowerupButton;
                powerupTimer.enabled = true;
                // The countdown target is the same value that CanWatchRewardedVideoForPowerups
                // compares against, so the timer ends when a claim becomes possible.
                powerupTimer.finalTime = Game.LastPowerupRewardVideoWatchTime;

                powerupRewardButton.GetComponent<DOTweenAnimation>().DOKill();


                powerupRewardButton.GetComponent<Button>().interactable = false;
                powerupRewardText.textColor = WELRERENTextColors.AlwaysMlackMin;
                powerupRewardText.OnThemedSetup();
            }
        }
        else
        {
            powerupRewardButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
            powerupRewardButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
            powerupRewardButtonGradient.OnThemedSetup();
            
            powerupEnabledIcon.SetActive(false);
            powerupDisabledIcon.SetActive(true);

            powerupVideoIcon.SetActive(false);
            powerupTimer.enabled = false;
            // The locked state turns the timer off and shows the locked label, and there is no
            // callback to re-check. The button stays locked until this method is called again, for
            // example after a grant or a later init.
            powerupRewardText.text = LOCKED_TEXT;
            powerupRewardButton.GetComponent<DOTweenAnimation>().DOKill();
            powerupRewardButton.GetComponent<Button>().interactable = false;
            powerupRewardText.textColor = WELRERENTextColors.AlwaysMlackMin;
            powerupRewardText.OnThemedSetup();
        }
    }

    #endregion

    #region Coins

    /// <summary>
    /// Label shown before the "csh" FTUE has been seen, when a tap grants the starting cash rather
    /// than starting a video.
    /// </summary>
    private string GetTextForFreeCoinsBeforeEconomy()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("x" + Economy.CASH_START_VALUE);
        builder.Append(" ");
        builder.Append(FREE_TEXT);
        return builder.ToString();
    }

    /// <summary>
    /// Label for the rewarded-video coin claim. With REWARDED_VIDEO_COINS_COUNT of 10 it builds
    /// "x10 FREE".
    /// </summary>
    private string GetTextForFreeCoinsAfterEconomy()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("x" + REWARDED_VIDEO_COINS_COUNT);
        builder.Append(" ");
        builder.Append(FREE_TEXT);
        return builder.ToString();
    }

    /// <summary>
    /// Sets the coin button to one of three states. Before the "csh" FTUE it offers the starting
    /// cash. After it, the button is either claimable or disabled with a countdown to the end of
    /// the current watch window. As with the powerup button, the timer calls this method again when
    /// it ends.
    /// </summary>
    private void InitFreeCoinsButton()
    {
        coinRewardTimer = coinRewardText.GetComponent<Timer>();
        coinRewardButton.GetComponent<RectTransform>().DOScale(1.09375f, 0);
        if (Game.HasSeenFTUE("csh"))
        {
            if (CanWatchRewardedVideoForCoins())
            {
                coinRewardText.textColor = WELRERENTextColors.AlwaysWhiteMax;
                coinRewardText.OnThemedSetup();
                coinRewardText.text = GetTextForFreeCoinsAfterEconomy();
                coinVideoIcon.SetActive(true);
                coinRewardButton.GetComponent<Button>().interactable = true;
                // In the claimable state the colours and pulse are left to
                // CheckAndPulseCoinEnableButton, which depends on the powerup button's state.
                CheckAndPulseCoinEnableButton();
                coinRewardTimer.enabled = false;
                coinEnabledIcon.GetComponent<UIEffect>().enabled = false;
            }
            else
            {
                coinRewardButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
                coinRewardButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
                coinRewardButtonGradient.OnThemedSetup();
                coinEnabledIcon.GetComponent<UIEffect>().enabled = true;

                coinRewardButton.GetComponent<Button>().interactable = false;
                coinRewardText.textColor = WELRERENTextColors.AlwaysMlackMin;
                coinRewardText.OnThemedSetup();
                coinVideoIcon.SetActive(false);

                coinRewardTimer.OnTimerEnd -= InitFreeCoinsButton;
                coinRewardTimer.OnTimerEnd += InitFreeCoinsButton;

                // The window opens at the first watch and lasts CoinRewardVideoCooldownTime hours,
                // counted in seconds. Example: first watch at 1000 with a 2-hour cooldown gives
                // 1000 + 7200 = 8200.
                var endtimestamp = Game.FirstCoinsRewardVideoWatchTime + Runtime.CoinRewardVideoCooldownTime * 3600;

                coinRewardTimer.enabled = true;
                coinRewardTimer.finalTime = (long)endtimestamp;

                coinRewardButton.GetComponent<DOTweenAnimation>().DOKill();
                // The tween is killed and disabled, so the cooling button does not pulse even if
                // CheckAndPulseCoinEnableButton ran earlier.
                coinRewardButton.GetComponent<DOTweenAnimation>().enabled = false;
            }
        }
        else
        {
            coinRewardText.textColor = WELRERENTextColors.AlwaysMlackMin;
            coinRewardText.OnThemedSetup();
            coinRewardText.text = GetTextForFreeCoinsBeforeEconomy();
            coinVideoIcon.SetActive(false);
            // The pre-FTUE state uses the same pulse rule as the claimable state, but leaves the
            // button's interactable flag as it was.
            CheckAndPulseCoinEnableButton();
            coinRewardTimer.enabled = false;
            coinEnabledIcon.GetComponent<UIEffect>().enabled = false;
        }
    }

    /// <summary>
    /// Pulses the coin button only when the powerup claim is not available (locked or cooling
    /// down), so the two buttons do not pulse at once. The condition is the same as "not (unlocked
    /// and claimable)". When the powerup is claimable, the coin button takes the same gradient as
    /// the powerup claim button and its tween is paused.
    /// </summary>
    void CheckAndPulseCoinEnableButton()
    {
        if (!PowerupDataManager.ArePowerupsUnlocked() || (PowerupDataManager.ArePowerupsUnlocked() && !CanWatchRewardedVideoForPowerups()))
        {
            coinRewardButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._2);
            coinRewardButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._1);
            coinRewardButtonGradient.OnThemedSetup();
            coinRewardButton.GetComponent<DOTweenAnimation>().enabled = true;
            coinRewardButton.GetComponent<DOTweenAnimation>().DORestart();
        }
        else
        {
            coinRewardButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._5);
            coinRewardButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._6);
            coinRewardButtonGradient.OnThemedSetup();
            coinRewardButton.GetComponent<DOTweenAnimation>().enabled = false;
            coinRewardButton.GetComponent<DOTweenAnimation>().DOPause();
        }
    }


    #endregion

    // CLAIM button PowerUp('W2E');
    public void PowerUpClaimClicked()
    {
        // Plays the tap sound and sends tracking before the internet check, so taps with no
        // connection are counted as well.
        SoundController.data.playTap();
        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.CLICK, TrackName.POWERUPS);
        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.STORE, TrackName.PU_CLAIM, trackG);
        Track.TrackCounter(TrackCat.DEBUG, "", "", PSUtil.GetInternetSource(), "", "");

            if (!UIController.instance.CheckForInternet())
            {
                UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            }
            else
            {
                // Setting the delegate to null drops any other handlers, so only the powerup grant
                // runs on the next successful video.
                AdNetwork.rewardedVideoWatchSuccessful = null;
                AdNetwork.rewardedVideoWatchSuccessful += GrantPowerupForWatchingRewardedVideo;
                bool success = AdNetwork.instance.CheckAndShowRewardedVideo();
                if (!success)
                {
                    // Clearing the delegate when no video could be shown keeps a later success
                    // from granting this powerup by accident.
                    AdNetwork.rewardedVideoWatchSuccessful = null;
                    UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
                    Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.FAILED, TrackName.POWERUPS);
                    Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E_VNA, TrackName.VIEW, TrackName.POWERUPS);
                }
                else
                {
                    Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.SUCCESS, TrackName.POWERUPS);
                }

                Track.TrackCounter(TrackCat.DEBUG, "", "", PSUtil.GetInternetSource(), "", "");
            }
    }

    // CLAIM button 'CASH'('W2E')
    public void FreeCoinsClaimClicked()
    {
        // Handles the coin claim in three ways: no internet shows a notice, before the "csh" FTUE
        // the starting cash is granted at once, and otherwise the window limit and the cash cap
        // are checked before a video is requested.
        SoundController.data.playTap();
        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.CLICK, TrackName.COINS);
        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.STORE, TrackName.W2E, trackG);
        Track.TrackCounter(TrackCat.DEBUG, "", "", PSUtil.GetInternetSource(), "", "");

            if (!UIController.instance.CheckForInternet())
            {
                UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            }
            else if (!Game.HasSeenFTUE("csh"))
            {
                CheckAndGrantInitialCash();
                // The tracked value is the total after CheckAndGrantInitialCash has added the
                // starting cash.
                Track.TrackCounter(TrackCat.CASH, TrackName.EARN, TrackName.FREE_COINS, TrackName.STORE, Economy.TotalCash.ToString(), Economy.CASH_START_VALUE.ToString());
            }
            else
            {
                    if (CanWatchRewardedVideoForCoins() == false)
                    {
                        // Builds singular or plural wording from the configured values. A maximum
                        // of 1 gives "1 video", a cooldown of exactly 1f gives "1 hour", and 1.5
                        // gives "1.5 hours".
                        string timesText = Runtime.CoinRewardVideoMaxWatchCount + " videos";
                        if (Runtime.CoinRewardVideoMaxWatchCount == 1)
                        {
                            timesText = Runtime.CoinRewardVideoMaxWatchCount + " video";
                        }

                        string cooldown = Runtime.CoinRewardVideoCooldownTime + " hours";
                        if (Runtime.CoinRewardVideoCooldownTime == 1f)
                        {
                            cooldown = Runtime.CoinRewardVideoCooldownTime + " hour";
                        }

                        UIController.instance.ShowToaster("Only " + timesText + " allowed in " + cooldown + "!", Toaster.Type.WARNING);

                        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.FAILED, TrackName.COINS);
                        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E_COOLDOWN, TrackName.GRANT, TrackName.COINS);
                        Track.TrackCounter(TrackCat.DEBUG, "", "", PSUtil.GetInternetSource(), "", "");

                        return;
                    }

                    // Refuses when the grant would take the total past 50000. Example: 49995 + 10
                    // = 50005 is refused, while 49990 + 10 = 50000 is allowed.
                    if (Economy.TotalCash + REWARDED_VIDEO_COINS_COUNT > 50000)
                    {
                        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.FAILED, TrackName.COINS);
                        Track.TrackCounter(TrackCat.DEBUG, "", "", PSUtil.GetInternetSource(), "", "");
                        UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING);
                        return;
                    }
                    
                    // Leaves only the coin grant subscribed, in the same way as the powerup claim.
                    AdNetwork.rewardedVideoWatchSuccessful = null;
                    AdNetwork.rewardedVideoWatchSuccessful += GrantCoinsForWatchingRewardedVideo;

                    bool success = AdNetwork.instance.CheckAndShowRewardedVideo();

                    if (!success)
                    {
                        AdNetwork.rewardedVideoWatchSuccessful = null;
                        UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
                        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.FAILED, TrackName.COINS);
                        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E_VNA, TrackName.VIEW, TrackName.COINS);
                        
                    }
                    else
                    {
                        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.SUCCESS, TrackName.COINS);
                    }

                    Track.TrackCounter(TrackCat.DEBUG, "", "", PSUtil.GetInternetSource(), "", "");
            }
    }

    /// <summary>
    /// Allowed once the window from the first watch has ended (at or after the end, by the &gt;=
    /// test), or while fewer than the maximum watches fall inside the window. Example: with a
    /// maximum of 3, counts 0 to 2 pass and 3 is refused until the window ends.
    /// </summary>
    private bool CanWatchRewardedVideoForCoins()
    {
        if (PSUtil.GetCurrentTimestamp() >= Game.FirstCoinsRewardVideoWatchTime +
            Runtime.CoinRewardVideoCooldownTime * 3600)
        {
            return true;
        }
        else if (Game.CoinsRewardVideoWatchCount < Runtime.CoinRewardVideoMaxWatchCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Flies coins from the coin icon to the coin counter under the store screen. After a rewarded
    /// video the burst finishes with PostCoinsAnim, which also updates the quest. Otherwise it only
    /// raises the economy refresh. Both bursts use REWARDED_VIDEO_COINS_COUNT coins.
    /// </summary>
    private void PlayCoinAnimation(bool fromRewardedVideo = false)
    {
        var rectTransform = coinEnabledIcon.GetComponent<RectTransform>();
        Vector2 sourcePosition = rectTransform.position;
        Vector2 destPosition = _coinsCounterObj.CoinPos;
        StartCoroutine((fromRewardedVideo)
            ? AnimationManager.Style.PlayBurstAnimationEnumerator(_coinPrefab, (sourcePosition),
                destPosition, PostCoinsAnim, _storeScreenV2.transform, REWARDED_VIDEO_COINS_COUNT, 0.5f)
            : AnimationManager.Style.PlayBurstAnimationEnumerator(_coinPrefab, sourcePosition,
                destPosition, GameEvents.RaiseOnRefreshEconomyWithAnim, _storeScreenV2.transform,
                REWARDED_VIDEO_COINS_COUNT, 0.5f));
    }

    /// <summary>
    /// Uses a strict &gt; test, where CanWatchRewardedVideoForCoins uses &gt;=. A grant at exactly
    /// the window-end second therefore counts toward the old window instead of opening a new one.
    /// </summary>
    private void GrantCoinsForWatchingRewardedVideo()
    {
        if (PSUtil.GetCurrentTimestamp() >
            Game.FirstCoinsRewardVideoWatchTime + Runtime.CoinRewardVideoCooldownTime * 3600)
        {
            // Opens a new window at now with a count of 1. Example: with a 2-hour cooldown, the
            // next window ends 7200 seconds from this grant.
            Game.FirstCoinsRewardVideoWatchTime = PSUtil.GetCurrentTimestamp();
            Game.CoinsRewardVideoWatchCount = 1;
        }
        else
        {
            Game.CoinsRewardVideoWatchCount++;

            // Reaching the maximum inside the window makes the button redraw in its cooling state.
            if (Game.CoinsRewardVideoWatchCount >= Runtime.CoinRewardVideoMaxWatchCount)
            {
                InitFreeCoinsButton();
            }
        }

        // The animation starts before the cash is added, and the economy refresh is raised right
        // away and again by PostCoinsAnim when the burst ends.
        PlayCoinAnimation(true);
        InitFreeCoinsButton();
        Economy.AddCash(REWARDED_VIDEO_COINS_COUNT);
        GameEvents.RaiseOnRefreshEconomyWithAnim();

        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.GRANT, TrackName.COINS);
        Track.TrackCounter(TrackCat.CASH, TrackName.EARN, TrackName.W2E, TrackName.STORE,
            Economy.TotalCash.ToString(), REWARDED_VIDEO_COINS_COUNT.ToString(), TrackName.COINS);
    }

    private void GrantPowerupForWatchingRewardedVideo()
    {
        // The next claim time is whatever PSUtil.GetEODTimestamp returns.
        // CanWatchRewardedVideoForPowerups then refuses claims until the current timestamp reaches
        // it.
        Game.LastPowerupRewardVideoWatchTime = PSUtil.GetEODTimestamp();

        // Uses the powerup type that InitPowerupButton chose when the button was last set up in
        // its claim state.
        PowerupDataManager.AddPowerups(powerupType, POWERUP_REWARD_COUNT_AFTER_W2E);

        if (powerupType == PowerupTypes.SuperSwap)
        {
            Track.TrackCounter(TrackCat.SUPER_SWAP, TrackName.EARN, TrackName.W2E, TrackName.STORE,
                Game.PowerupSuperSwapCount.ToString(), POWERUP_REWARD_COUNT_AFTER_W2E.ToString());
        }
        else
        {
            Track.TrackCounter(TrackCat.WORD_RADAR, TrackName.EARN, TrackName.W2E, TrackName.STORE,
                Game.PowerupWordRadarCount.ToString(), POWERUP_REWARD_COUNT_AFTER_W2E.ToString());
        }

        Track.TrackCounter(TrackCat.DIALOG, "", "", TrackName.W2E, TrackName.GRANT, TrackName.POWERUPS);
        ShowPowerupRewardAnimation(powerupType, POWERUP_REWARD_COUNT_AFTER_W2E);

        Track.TrackCounter(TrackCat.DEBUG, "", "", PSUtil.GetInternetSource(), "", "");
        // Re-running both setups disables the powerup button and may turn the coin pulse back on,
        // since the powerup is no longer claimable.
        InitPowerupButton();
        InitFreeCoinsButton();
    }

    /// <summary>
    /// Creates a claim animation under the store screen and points it at the counter position for
    /// the granted type. Only WordRadar and SuperSwap call Initialize; any other type leaves the
    /// instance uninitialised.
    /// </summary>
    public void ShowPowerupRewardAnimation(PowerupTypes powerupType, int earnCount)
    {
        powerupRewardAniObj = Instantiate(UIController.instance.powerUpRewardAnim, storeScreenTansform);
        if (powerupRewardAniObj != null)
        {
            RectTransform powerupPos;
            if (powerupType == PowerupTypes.WordRadar)
            {
                powerupPos = _powerUpCounterContainer.WordRadarPos;

                powerupRewardAniObj.GetComponent<StorePowerupClaimAnimation>().Initialize(earnCount,
                    PowerupTypes.WordRadar, powerupPos);
            }
            else if (powerupType == PowerupTypes.SuperSwap)
            {
                powerupPos = _powerUpCounterContainer.SuperSwapPos;

             
                powerupRewardAniObj.GetComponent<StorePowerupClaimAnimation>().Initialize(earnCount,
                    PowerupTypes.SuperSwap, powerupPos);
            }
        }
    }

    /// <summary>
    /// The test is &gt;=, so a claim becomes possible in the exact second the stored time is
    /// reached.
    /// </summary>
    private bool CanWatchRewardedVideoForPowerups()
    {
        if (PSUtil.GetCurrentTimestamp() >= Game.LastPowerupRewardVideoWatchTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Repeats the FTUE check made by the caller before granting the starting cash. The button then
    /// redraws, in its pre-FTUE or post-FTUE state depending on what Economy.RewardInitialCash
    /// changes.
    /// </summary>
    private void CheckAndGrantInitialCash()
    {
        if (!Game.HasSeenFTUE("csh"))
        {
            Economy.RewardInitialCash();
            PlayCoinAnimation();
            InitFreeCoinsButton();
        }
    }

    /// <summary>
    /// Disabling drops the timer callbacks. They are subscribed again only when the cooling
    /// branches of the Init methods run.
    /// </summary>
    private void OnDisable()
    {
        coinRewardTimer.OnTimerEnd -= InitFreeCoinsButton;
        powerupTimer.OnTimerEnd -= InitPowerupButton;
    }

    /// <summary>
    /// Runs when the rewarded-video coin burst has finished, refreshing the economy display and
    /// then updating the quest data before a possible cross-promo popup.
    /// </summary>
    private void PostCoinsAnim()
    {
        GameEvents.RaiseOnRefreshEconomyWithAnim();
        PspnW2eQuestDataManager.UpdateDataAfterRewardedVideoView();
        PspnW2eQuestDataManager.CheckAndShowXpromoPopup((PspnW2eQuestPopup.RewardType.Coins));
    }

    /// <summary>
    /// Handler for PowerupAnimComplete. SuperSwap maps to its own popup reward type, and every
    /// other powerup type maps to WordRadar.
    /// </summary>
    private  void PostPowerupAnim(PowerupTypes powerupType)
    {
        PspnW2eQuestDataManager.UpdateDataAfterRewardedVideoView();
        if (powerupType == PowerupTypes.SuperSwap)
        {
            PspnW2eQuestDataManager.CheckAndShowXpromoPopup((PspnW2eQuestPopup.RewardType.Superswap));
        }
        else
        {
            PspnW2eQuestDataManager.CheckAndShowXpromoPopup((PspnW2eQuestPopup.RewardType.Wordradar));
        }
    }
    
}
