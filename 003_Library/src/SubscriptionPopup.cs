/*
 * Builds and runs the subscription popup. It shows one of three layouts: an offer to new users, a
 * renewal view for lapsed subscribers, or a rewards view for active ones. Initialize or init reads
 * the caller's arguments and the subscription state, then hands off to ShowNewSubscriptionPopup,
 * ShowRenewSubscriptionPopup or ShowRewardsScreen. The rewards view fills the five-day reward
 * calendar and the claim button, and starts timed coroutines for particles, the automatic
 * joining-bonus grant and the daily login popup. Purchase buttons register
 * PostSubscriptionPurchased as the one success callback before buying. powerUpType is written by
 * SetUpDailyRewardSection and read by GrantRewardPowerup, so the calendar must be built before a
 * claim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Screen behaviour whose UI fields are wired in the Unity inspector; the layout methods only
/// toggle, recolour and fill these references, so every serialized field used on a chosen path must
/// be assigned.
/// </summary>
public class SubscriptionPopup : WellaLor.PopupScreen
{
    #region UI Fields

    #region Header Section
    [Space]
    [Header("HEADER SECTION")]
    [SerializeField] GameObject closeButton;
    [SerializeField] GameObject faqButton;
    /// <summary>
    /// Hidden in every layout except the cancelled-subscription rewards view, where it appears once
    /// after a purchase through the CanShowFeedbackText flag.
    /// </summary>
    [SerializeField] private WELRERENText notifText;
    #endregion

    #region Premium Section
    [Space]
    [Header("PREMIUM SECTION")]
    [SerializeField] GameObject premiumSection;
    /// <summary>
    /// Its children at index 0 and 1 receive the same text as this label, and child 2 is an extra
    /// element shown only when trackG is not "game_board".
    /// </summary>
    [SerializeField] private WELRERENText headerText;
    [SerializeField] private WELRERENText subtitleText;
    [SerializeField] private WELRERENImage premiumIcon;
    #endregion

    #region Perks section
    [Space]
    [Header("PERKS SECTION")]
    [SerializeField] GameObject perksSection;
    /// <summary>
    /// The bonus section and its two separator objects are always hidden together in the renewal
    /// and cancelled layouts.
    /// </summary>
    [SerializeField] GameObject bonusSection;
    [SerializeField] GameObject bonusSectionSeparator;
    [SerializeField] GameObject bonusSectionSeparatorSpace;
    #endregion

    #region Free Trial Section
    [Space]
    [Header("FREE TRIAL")]
    [SerializeField] GameObject freeTrialSection;
    
    [SerializeField] private WELRERENText freeTrialSubtitle;
    #endregion

    #region New subscription section
    [Space]
    [Header("NEW SUBSCRIPTION")]

    [SerializeField] GameObject newSubsSection;
    /// <summary>
    /// Pack objects for the offer layout; their text and price labels are filled by
    /// ShowNewSubscriptionPopup from runtime bonus values and store prices.
    /// </summary>
    [SerializeField] GameObject monthlyPack;
    [SerializeField] private WELRERENText monthlyPackText;
    [SerializeField] private WELRERENText monthlyPackPrice;
    [SerializeField] GameObject yearlyPack;
    [SerializeField] private WELRERENText yearlyPackText;
    [SerializeField] private WELRERENText yearlyPackPrice;
    /// <summary>
    /// Children are used by index: 0 is the info text, 1 the privacy link and 3 the terms link, so
    /// reordering them in the prefab breaks ShowNewSubscriptionPopup.
    /// </summary>
    [SerializeField] GameObject infoPanel;

    #endregion

    #region Renew Subscription Section

    [Space]
    [Header("RENEW SUBSCRIPTION")]
    [SerializeField] GameObject renewSubsSection;
    /// <summary>
    /// Renewal pack objects sit inside renewSubsSection and are shown or hidden with it.
    /// </summary>
    [SerializeField] GameObject monthlyPackRenew;
    [SerializeField] GameObject yearlyPackRenew;

    #endregion

    #region joining bonus section

    [Space]
    [Header("DAILY REWARD SECTION")]
    [SerializeField] GameObject joiningBonusSection;
    /// <summary>
    /// Background recoloured by SetUpJoiningBonusSection depending on whether the free trial has
    /// ended.
    /// </summary>
    [SerializeField] WELRERENImage joiningBonusBg;
    [SerializeField] GameObject joiningBonusTick;
    [SerializeField] private WELRERENText joiningBonusText;
    [SerializeField] private WELRERENText joiningBonusSubtitle;
    [SerializeField] GameObject claimButton;
    [SerializeField] private WELRERENText claimButtonText;
    /// <summary>
    /// Recoloured only when the daily reward is already claimed and no joining bonus is claimable,
    /// to mark the disabled countdown state.
    /// </summary>
    [SerializeField] WELRERENGradient claimButtonGradient;
    [SerializeField] GameObject dailyRewardSection;
    /// <summary>
    /// SetUpDailyRewardSection indexes each of these lists from 0 to 4, so each needs five entries;
    /// frontArrow is never used at index 4 and backArrow never at index 0.
    /// </summary>
    [SerializeField] List<WELRERENText> todayText;
    [SerializeField] List<WELRERENText> dayText;
    [SerializeField] List<WELRERENImage> dailyReward;
    [SerializeField] List<WELRERENImage> dailyRewardBg;
    [SerializeField] List<WELRERENImage> frontArrow;
    [SerializeField] List<WELRERENImage> backArrow;
    [SerializeField] List<WELRERENImage> rewardClaimTick;
    #endregion

    #region Daily Login Rewards Sections

    [Space]
    [Header("DAILY LOGIN REWARDS")]
    [SerializeField] GameObject dailyLoginRewardsSection;
    /// <summary>
    /// Optional filler; it is null-checked and shown only when the daily login rewards section
    /// replaces the calendar.
    /// </summary>
    [SerializeField] GameObject emptySpace;
    #endregion

    #region Animation Sections
    [Space]
    [Header("ANIMATION")]
    [SerializeField] GameObject bgParticles;
    /// <summary>
    /// Its first child holds the ParticleSystem that PlayRewardAnim starts and stops.
    /// </summary>
    [SerializeField] GameObject rewardParticles;
    #endregion
    #endregion

    #region const referects to strings
    /// <summary>
    /// Each template has a %QTY% placeholder that is replaced with a number or price string, for
    /// example 500 turns the joining bonus template into "500 Coins".
    /// </summary>
    const string MONTH_PACK_BONUS = "%QTY%        Joining bonus";
    const string YEAR_PACK_BONUS = "%QTY%        Joining bonus";
    const string FREE_TRIAL_TEXT = "3 days for free, then %QTY% per Month";
    const string JOINING_BONUS_TEXT = "%QTY% Coins";
    const string JOINING_BONUS_FREE_TRIAL_SUBTITLE = "Claim after the Free Trial is over";
    const string JOINING_BONUS_SUBTITLE = "Joining bonus";
    const string CLAIM_BUTTON_TEXT = "CLAIM BOTH";
    const string PREMIUM_TEXT = "PREMIUM MEMBER";
    /// <summary>
    /// These three names are matched against the cached reward name in rewardForDay[0]; the
    /// ALLIANCE text maps to PowerupTypes.Alliance.
    /// </summary>
    const string SUPER_SWAP = "SuperSwap";
    const string ALLIANCE = "Word Reveal";
    const string WORD_RADAR = "WordRadar";
    const string PRIVACY_POLICY_URL = "https://wordgame.example/privacy";
    const string TERMS_OF_USE_URL = "https://wordgame.example/terms-of-service";
    #endregion

    /// <summary>
    /// Product ids stay empty until init assigns them, so the buy buttons depend on init having
    /// run.
    /// </summary>
    string monthlySubId = "";
    string yearlySubId = "";
    /// <summary>
    /// Set only when a subscription is active; otherwise it stays None and every bonus lookup
    /// switch falls through with a bonus of 0.
    /// </summary>
    Subscriptions.Type currentSubscriptionType = Subscriptions.Type.None;
    /// <summary>
    /// Selects the tracking action, "renew" or "subscribe", in the monthly and yearly click
    /// handlers.
    /// </summary>
    bool renew = false;
    /// <summary>
    /// Tracking source passed to init; when it is not "game_board" the rewards header also gets its
    /// extra element and a right margin.
    /// </summary>
    private string trackG = "";
    StoreScreenV3 _storeScreenV3;
    Transform storeScreenV3Transform;
    private CoinsCounterObj _coinsCounterObj;
    private GameObject _coinPrefab;
    private PowerupsContainer _powerupsContainer;
    /// <summary>
    /// Last power-up type chosen while building the calendar; GrantRewardPowerup grants this type,
    /// so it reflects whatever SetUpDailyRewardSection last wrote.
    /// </summary>
    private PowerupTypes powerUpType;
    /// <summary>
    /// True only when the daily login rewards experiment is on and the popup is on the store
    /// screen; it then replaces the five-day calendar and claim button.
    /// </summary>
    bool _showDailyLoginSection = false;

    #region Event Actions

    /// <summary>
    /// Static event, so handlers survive popup instances and subscribers must unregister
    /// themselves.
    /// </summary>
    public static Action onDailyRewardSuccessfullyGrant;
    public static void RaiseOnDailyRewardSuccessfullyGrant()
    {
        onDailyRewardSuccessfullyGrant?.Invoke();
    }
    #endregion

    /// <summary>
    /// Off the store screen it tracks a view, calls init with "game_board" and no arguments,
    /// updates the view cooldown and resets the ad view counter; on the store screen it does none
    /// of these and goes straight to the base setup.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (Util.CurScreen != PSScreen.STORE)
        {
            Track.TrackCounter("dialog", "", "", "subscription_popup", "view", "game_board", "", "", "");
            init("game_board", parameters);
            SubscriptionDataManager.UpdateSubscriptionPopupViewCooldown();
            AdNetwork.adViewCount = 0;
        }
        Debug.LogError("Subscription Popup initialised at " + PSUtil.GetCurrentTimestamp());
        return base.Initialize(parameters);

    }

    /// <summary>
    /// args[2] to args[5] are read only when args is non-empty, so callers passing arguments must
    /// supply at least six in this order: store screen, coin prefab, coin counter, power-up
    /// container.
    /// </summary>
    public void init(string trackg, params object[] args)
    {
        if (args.Length > 0)
        {
            _storeScreenV3 = args[ 2 ] as StoreScreenV3;
            storeScreenV3Transform = _storeScreenV3.transform;
            _coinPrefab = args[ 3 ] as GameObject;
            _coinsCounterObj = args[ 4 ] as CoinsCounterObj;
            _powerupsContainer = args[ 5 ] as PowerupsContainer;
        }
        trackG = trackg;
        monthlySubId = "com.eldavex.wordpal.subscription.coins_monthly2";
        yearlySubId = "com.eldavex.wordpal.subscription.coins_yearly1";
        // This flag must be set before the layout methods run, because ShowRewardsScreen branches
        // on it.
        _showDailyLoginSection = Experiments.DailyLoginRewards != DlrType.None && Util.CurScreen == PSScreen.STORE;
        dailyLoginRewardsSection.SetActive(_showDailyLoginSection);
        if (_showDailyLoginSection)
        {
            DailyLoginRewardProgressBar.RaiseOnRefreshDailyLoginProgress(false);
        }

        // Active subscription leads to the rewards view, with renewal options when cancelled;
        // inactive but marked as subscriber leads to renewal; everyone else sees the
        // new-subscription offer.
        if (Subscriptions.IsSubscriptionActive())
        {
            currentSubscriptionType = Subscriptions.GetSubscriptionType(IAPManager.CurrentActiveSubscription, true);
            ShowRewardsScreen(Subscriptions.IsSubscriptionCancelled());
        }
        else if (!Subscriptions.IsSubscriptionActive() && Game.IsSubscriber)
        {
            ShowRenewSubscriptionPopup();
        }
        else
        {
            ShowNewSubscriptionPopup();
        }
    }

    #region Set up Popup UI
    private void ShowNewSubscriptionPopup()
    {
        // renew is false here, so purchases from this layout are tracked as "subscribe".
        renew = false;
        faqButton.SetActive(true);
        closeButton.SetActive(true);
        notifText.gameObject.SetActive(false);
        // Both buttons are enabled first and the close button is then turned off again on the
        // store screen.
        if (Util.CurScreen == PSScreen.STORE)
        {
            closeButton.SetActive(false);
        }
        // The free trial section is only ever hidden here, so when a trial is allowed it keeps its
        // prefab visibility.
        if (!SubscriptionDataManager.CanAvailFreeTrial())
        {
            freeTrialSection.SetActive(false);
        }
        // Index 0 holds the monthly value and index 1 the yearly value; every bonus lookup in this
        // class follows that order.
        List<int> joiningBonus = Runtime.SubsJoiningBonus;
        monthlyPackText.text = MONTH_PACK_BONUS.Replace("%QTY%", joiningBonus[ 0 ].ToString());
        yearlyPackText.text = YEAR_PACK_BONUS.Replace("%QTY%", joiningBonus[ 1 ].ToString());
        // Prices are read by product id from the purchase manager's package table, so the ids set
        // in init must be present there.
        monthlyPackPrice.text = IAPManager.SubscriptionPackages[ monthlySubId ].price;
        yearlyPackPrice.text = IAPManager.SubscriptionPackages[ yearlySubId ].price;
        // The free trial line reuses the monthly price, so a price string of "4.99" gives "3 days
        // for free, then 4.99 per Month".
        freeTrialSubtitle.text = FREE_TRIAL_TEXT.Replace("%QTY%", IAPManager.SubscriptionPackages[ monthlySubId ].price);
        // For platform 0 one store name in the info text is swapped for another by plain text
        // replacement.
        int platform = PSUtil.GetPlatform();
        if (platform == 0)
        {
            string infoText = infoPanel.transform.GetChild(0).GetComponent<WELRERENText>().text;
            infoPanel.transform.GetChild(0).GetComponent<WELRERENText>().text = infoText.Replace("iTunes", "Google Play");

        }
        // The hyperlink components receive their target addresses here, using the same constants
        // as the open-page buttons.
        TMP_HyperLink privacyLink = infoPanel.transform.GetChild(1).GetComponent<TMP_HyperLink>();
        privacyLink.Setup(PRIVACY_POLICY_URL);
        TMP_HyperLink termsLink = infoPanel.transform.GetChild(3).GetComponent<TMP_HyperLink>();
        termsLink.Setup(TERMS_OF_USE_URL);
        renewSubsSection.SetActive(false);
        joiningBonusSection.SetActive(false);
        dailyRewardSection.SetActive(false);
        bgParticles.SetActive(true);
        rewardParticles.SetActive(false);
    }

    private void ShowRenewSubscriptionPopup()
    {
        // renew is true here, so purchases from this layout are tracked as "renew".
        renew = true;
        faqButton.SetActive(true);
        closeButton.SetActive(true);
        if (Util.CurScreen == PSScreen.STORE)
        {
            closeButton.SetActive(false);
        }
        notifText.gameObject.SetActive(false);
        bonusSection.SetActive(false);
        bonusSectionSeparator.SetActive(false);
        bonusSectionSeparatorSpace.SetActive(false);
        freeTrialSection.SetActive(false);
        newSubsSection.SetActive(false);
        infoPanel.SetActive(false);
        joiningBonusSection.SetActive(false);
        dailyRewardSection.SetActive(false);
        bgParticles.SetActive(false);

    }


    /// <summary>
    /// showRenewOptions is the cancelled state: true keeps the renewal packs visible, false shows
    /// the premium header for a running subscription.
    /// </summary>
    void ShowRewardsScreen(bool showRenewOptions)
    {
        faqButton.SetActive(true);
        closeButton.SetActive(false);
        freeTrialSection.SetActive(false);
        newSubsSection.SetActive(false);
        infoPanel.SetActive(false);
        if (showRenewOptions)
        {
            renew = true;
            notifText.gameObject.SetActive(false);
            // One-shot flag: PostSubscriptionPurchased sets it and this branch clears it after
            // showing the notification once.
            if (SubscriptionDataManager.CanShowFeedbackText)
            {
                notifText.gameObject.SetActive(true);
                SubscriptionDataManager.CanShowFeedbackText = false;
            }
            subtitleText.gameObject.SetActive(true);
            premiumSection.SetActive(false);
            perksSection.SetActive(true);
            bonusSection.SetActive(false);
            bonusSectionSeparator.SetActive(false);
            bonusSectionSeparatorSpace.SetActive(false);
            renewSubsSection.SetActive(true);
            // The joining bonus row appears in the cancelled view only while the bonus is still
            // claimable.
            if (!Subscriptions.CanClaimJoiningBonus())
            {
                joiningBonusSection.SetActive(false);
            }
            else
            {
                SetUpJoiningBonusSection();
            }
        }
        else
        {
            renew = false;
            notifText.gameObject.SetActive(false);
            premiumSection.SetActive(true);
            // The first name is written to the label and to its two child text copies so all
            // layers match.
            headerText.text = Game.FirstName;
            headerText.transform.GetChild(0).GetComponent<WELRERENText>().text = Game.FirstName;
            headerText.transform.GetChild(1).GetComponent<WELRERENText>().text = Game.FirstName;
            if (trackG != "game_board")
            {
                // Right margin of 95 leaves room for the extra header element enabled on the next
                // line.
                headerText.margin = new Vector4(0, 0, 95, 0);
                headerText.transform.GetChild(2).gameObject.SetActive(true);
            }
            subtitleText.text = PREMIUM_TEXT;
            subtitleText.transform.GetChild(0).GetComponent<WELRERENText>().text = PREMIUM_TEXT;
            premiumIcon.gameObject.SetActive(false);
            // GetComponentInParent checks the object itself first, so this gets the text's own
            // RectTransform when it has one; its height is set to zero and its width is kept.
            RectTransform notifTextRect = notifText.gameObject.GetComponentInParent<RectTransform>();
            notifTextRect.sizeDelta = new Vector2(notifTextRect.sizeDelta.x, 0);


            perksSection.SetActive(false);
            renewSubsSection.SetActive(false);
            SetUpJoiningBonusSection();

        }

        // Either the calendar and claim button or the daily login rewards section is shown, never
        // both.
        if (!_showDailyLoginSection)
        {
            SetUpDailyRewardSection();
            SetUpClaimButton();
        }
        else
        {
            dailyRewardSection.SetActive(false);
        }
        if (emptySpace != null)
        {
            emptySpace.SetActive(_showDailyLoginSection);
        }
        bgParticles.SetActive(false);
        // Each queued animation pushes the daily login popup back: base 2 seconds, plus 2 for the
        // reward particles, plus 2 for the auto-grant, so with both it opens after 6 seconds.
        float delay = 2;
        // The reward particles play only on subscription day 0 and only until SeenRewardAnim is
        // saved at the end of the coroutine.
        if (Subscriptions.GetDaysSinceSubscription() == 0 && !SubscriptionDataManager.SeenRewardAnim)
        {
            StartCoroutine(PlayRewardAnim());
            delay += 2;
        }
        if (Experiments.DailyLoginRewards != DlrType.None && Subscriptions.CanClaimJoiningBonus())
        {
            StartCoroutine(AutoGrantJoiningBonus());
            delay += 2;
        }
        // DlrAutoPopped makes the popup open once; PostSubscriptionPurchased resets it so the next
        // purchase shows it again.
        if (Experiments.DailyLoginRewards != DlrType.None && !SubscriptionDataManager.DlrAutoPopped)
        {
            StartCoroutine(ShowDailyLoginPopup(delay));
            SubscriptionDataManager.DlrAutoPopped = true;
        }
    }

    /// <summary>
    /// Waits 1 second, enables the particle child and its parent, lets it run 2 seconds, then stops
    /// it with its children and records that it was seen.
    /// </summary>
    private IEnumerator PlayRewardAnim()
    {
        yield return new WaitForSeconds(1f);
        rewardParticles.transform.GetChild(0).gameObject.SetActive(true);
        rewardParticles.SetActive(true);
        ParticleSystem ps = rewardParticles.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
        yield return new WaitForSeconds(2f);
        ps.Stop(true);
        SubscriptionDataManager.SeenRewardAnim = true;
    }

    /// <summary>
    /// After 3 seconds it grants the joining bonus without a tap. The amount comes from the
    /// subscription type, with 0 for any type other than monthly or yearly. The coin animation
    /// coroutine starts before the bonus is marked granted. After 1.5 more seconds the bonus row is
    /// redrawn, or hidden if the subscription was cancelled.
    /// </summary>
    private IEnumerator AutoGrantJoiningBonus()
    {
        yield return new WaitForSeconds(3f);
        List<int> values = Runtime.SubsJoiningBonus;
        int bonus = 0;
        switch (currentSubscriptionType)
        {
            case Subscriptions.Type.Monthly:
                bonus = values[ 0 ];
                break;
            case Subscriptions.Type.Yearly:
                bonus = values[ 1 ];
                break;
        }

        StartCoroutine(PlayCoinAnimation(bonus));
        Subscriptions.JoiningBonusGranted();
        Track.TrackCounter("dialog", "", "", "store", "claim_joining_bonus", "", "rewards", "", "");
        yield return new WaitForSeconds(1.5f);
        if (!Subscriptions.IsSubscriptionCancelled())
        {
            SetUpJoiningBonusSection();
        }
        else
        {
            joiningBonusSection.SetActive(false);
        }
    }

    /// <summary>
    /// Waits for the delay worked out in ShowRewardsScreen, opens the daily login popup, then after
    /// 1 more second raises its day-0 subscriber grant event.
    /// </summary>
    private IEnumerator ShowDailyLoginPopup(float delay)
    {
        yield return new WaitForSeconds(delay);
        PSScreenManager.ShowPopupImmediate<DailyLoginPopup>("store");
        yield return new WaitForSeconds(1f);
        DailyLoginPopup.RaiseOnAutoGrantSubscriberD0Reward();
    }
    /// <summary>
    /// Before the free trial ends the row uses palette colour 9 and the "claim after" subtitle;
    /// after it ends it uses colour 19 and the plain subtitle. The tick follows
    /// Game.IsJoiningBonusGiven, and the amount follows the same monthly and yearly lookup as the
    /// grant.
    /// </summary>
    private void SetUpJoiningBonusSection()
    {

        if (Subscriptions.IsFreeTrialEnded())
        {
            joiningBonusBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._19);
            joiningBonusBg.OnThemedSetup();
            joiningBonusSubtitle.text = JOINING_BONUS_SUBTITLE;
        }
        else
        {
            joiningBonusBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._9);
            joiningBonusBg.OnThemedSetup();
            joiningBonusSubtitle.text = JOINING_BONUS_FREE_TRIAL_SUBTITLE;
        }
        joiningBonusSection.SetActive(true);
        joiningBonusTick.SetActive(false);
        if (Game.IsJoiningBonusGiven)
        {
            joiningBonusTick.SetActive(true);
        }
        List<int> values = Runtime.SubsJoiningBonus;
        int bonus = 0;
        switch (currentSubscriptionType)
        {
            case Subscriptions.Type.Monthly:
                bonus = values[ 0 ];
                break;
            case Subscriptions.Type.Yearly:
                bonus = values[ 1 ];
                break;
        }
        joiningBonusText.text = JOINING_BONUS_TEXT.Replace("%QTY%", bonus.ToString());
    }

    /// <summary>
    /// The calendar shows five-day blocks. For example, 7 days since subscribing gives day 2 and
    /// startDay 1, so the labels read Day6 to Day10, slot 2 is "Today" and slot 3 is "Tomorrow".
    /// </summary>
    private void SetUpDailyRewardSection()
    {
        dailyRewardSection.SetActive(true);
        int numDays = Subscriptions.GetDaysSinceSubscription();
        int day = numDays % 5;
        int startDay = Convert.ToInt32(Math.Floor((float)numDays / 5)); //to fetch startDay and start the daily reward calendar
        int textDay = (startDay * 5) + 1;
        // The cached rewards are reset whenever the block number has not been fetched yet, so each
        // new five-day block starts with an empty list.
        if (!SubscriptionDataManager.CheckIfDailyRewardFetched(startDay))
        {
            SubscriptionDataManager.ResetRewardList(startDay);
        }

        // Each slot is first reset to the default look, then restyled below as today, a past day
        // or a future day.
        for (int i = 0; i < 5; i++)
        {
            dayText[i].text = "Day" + textDay;
            textDay++;
            dayText[i].textColor = WELRERENTextColors.AlwaysMlackMin;
            dayText[i].OnThemedSetup();
            dailyRewardBg[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._9);
            dailyReward[i].OnThemedSetup();
            if (i != 4)
            {
                frontArrow[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._9);
                frontArrow[i].OnThemedSetup();
            }
            if (i != 0)
            {
                backArrow[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._9);
                backArrow[i].OnThemedSetup();
            }
            rewardClaimTick[i].gameObject.SetActive(false);
            todayText[i].gameObject.SetActive(false);
            dailyReward[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);
            dailyReward[i].OnThemedSetup();
            dailyReward[i].transform.GetChild(0).gameObject.SetActive(true);
            if (i == day) //curr day
            {
                // A cached entry holds the reward name at [0] and "Y" at [1] when claimed; an
                // empty entry means none was chosen yet, so one is requested, cached under the
                // slot index and shown.
                List<string> rewardForDay = SubscriptionDataManager.FetchRewardForDay(i); //check if reward is cached for curday
                if (rewardForDay.Count == 0)
                {
                    powerUpType = PowerupDataManager.GetPowerupReward();
                    SubscriptionDataManager.AddRewardToList(powerUpType, i.ToString());
                    dailyReward[i].sprite = PowerupUIManager.LoadPowerupSprite(powerUpType, false);
                }
                // if reward is cached then the sprite and claim tick will be set according to cache
                else
                {
                    // A name matching none of the three constants leaves both the sprite and
                    // powerUpType unchanged.
                    switch (rewardForDay[ 0 ])
                    {
                        case SUPER_SWAP:
                            dailyReward[i].sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.SuperSwap, false);
                            powerUpType = PowerupTypes.SuperSwap;
                            break;
                        case WORD_RADAR:
                            dailyReward[i].sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.WordRadar, false);
                            powerUpType = PowerupTypes.WordRadar;
                            break;
                        case ALLIANCE:
                            dailyReward[i].sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.Alliance, false);
                            powerUpType = PowerupTypes.Alliance;
                            break;
                    }
                    if (rewardForDay[ 1 ] == "Y") //the current day's reward has been claimed
                    {
                        rewardClaimTick[i].gameObject.SetActive(true);
                    }
                }
                //cancell gradient
                dailyReward[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
                dailyReward[i].OnThemedSetup();
                dailyReward[i].transform.GetChild(0).gameObject.SetActive(false);
                //Set the "CURRENT DAY TEXTCOLOR"
                dayText[i].textColor = WELRERENTextColors.AlwaysBlackMed;
                dayText[i].OnThemedSetup();
                todayText[i].text = "Today";
                todayText[i].textColor = WELRERENTextColors.AlwaysWhiteMax;
                todayText[i].OnThemedSetup();
                todayText[i].gameObject.SetActive(true);
                // Set the "BOX COLOR" as CURRENT DAY COLOR
                dailyRewardBg[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._19);
                dailyRewardBg[i].OnThemedSetup();
                if (i != 4)
                {
                    frontArrow[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._19);
                    frontArrow[i].OnThemedSetup();
                }
                //set tick if reward is already fetched
                if (SubscriptionDataManager.CheckIfDailyRewardClaimed())
                {
                    rewardClaimTick[i].gameObject.SetActive(true);
                }

            }
            else if (i < day) //previous day
            {
                string sprite = dailyReward[i].sprite.name;
                dailyReward[i].transform.GetChild(0).gameObject.SetActive(false);

                List<string> rewardForDay = SubscriptionDataManager.FetchRewardForDay(i);
                dailyReward[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
                dailyReward[i].OnThemedSetup();

                // Past slots with no cached reward get a type assigned and cached here as well.
                // This also writes powerUpType, but the loop runs in ascending order, so today's
                // slot is handled later and its type wins.
                if (rewardForDay.Count == 0)
                {
                    powerUpType = PowerupDataManager.GetPowerupReward();
                    dailyReward[i].sprite = PowerupUIManager.LoadDisbaledPowerupSprite(powerUpType);
                    SubscriptionDataManager.AddRewardToList(powerUpType, i.ToString());
                }

                else
                {
                    switch (rewardForDay[ 0 ])
                    {
                        case SUPER_SWAP:
                            dailyReward[i].sprite = PowerupUIManager.LoadDisbaledPowerupSprite(PowerupTypes.SuperSwap);
                            break;
                        case WORD_RADAR:
                            dailyReward[i].sprite = PowerupUIManager.LoadDisbaledPowerupSprite(PowerupTypes.WordRadar);
                            break;
                        case ALLIANCE:
                            dailyReward[i].sprite = PowerupUIManager.LoadDisbaledPowerupSprite(PowerupTypes.Alliance);
                            break;
                    }
                    // Claimed past days show a tick recoloured with palette colour 5, unlike
                    // today's tick.
                    if (rewardForDay[ 1 ] == "Y")
                    {
                        rewardClaimTick[i].gameObject.SetActive(true);
                        rewardClaimTick[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._5);
                        rewardClaimTick[i].OnThemedSetup();
                    }
                }
            }
            else //rest of the week
            {
                // Only the slot after today is labelled "Tomorrow", so when today is slot 4 no
                // slot gets it.
                if (i == day + 1)
                {
                    todayText[i].text = "Tomorrow";
                    todayText[i].textColor = WELRERENTextColors.AlwaysWhiteMin;
                    todayText[i].OnThemedSetup();
                    todayText[i].gameObject.SetActive(true);
                    if (i != 0)
                    {
                        backArrow[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._19);
                        backArrow[i].OnThemedSetup();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The button is made interactable first. An unclaimed daily reward plus a claimable bonus
    /// shows "CLAIM BOTH". A claimed daily reward with no bonus shows the countdown, a greyed
    /// gradient and a disabled button. Any other combination keeps the previous text and gradient.
    /// </summary>
    private void SetUpClaimButton()
    {
        claimButton.GetComponent<Button>().interactable = true;
        bool dailyRewardClaimtick = SubscriptionDataManager.CheckIfDailyRewardClaimed();
        bool joiningBonusClaimtick = Subscriptions.CanClaimJoiningBonus();

        if (!dailyRewardClaimtick && joiningBonusClaimtick)
        {
            claimButtonText.text = CLAIM_BUTTON_TEXT;
            return;
        }
        else if (dailyRewardClaimtick && !joiningBonusClaimtick)
        {
            claimButtonGradient.m_Color1_In_Palette =  new WELRERENColorInPalette( WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
            claimButtonGradient.m_Color2_In_Palette =  new WELRERENColorInPalette( WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
            claimButtonGradient.OnThemedSetup();
            claimButtonText.text = GetTimeForNextReward();
            claimButton.GetComponent<Button>().interactable = false;
        }
    }
    /// <summary>
    /// Converts server seconds since the Unix epoch to local time, takes the next local midnight
    /// and formats the remaining seconds as hours and minutes. For example, 5400 seconds gives "1h
    /// 30m".
    /// </summary>
    private string GetTimeForNextReward()
    {

        long currentTimestamp = Game.ServerTime;
        DateTime tomorrow;
        System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        dateTime = dateTime.AddSeconds(currentTimestamp).ToLocalTime();
        tomorrow = dateTime.Date;
        long tomorrowTimeStamp = Facebook.Unity.Utilities.TotalSeconds(tomorrow.AddDays(1));
        double timeToMidnighttemp = tomorrowTimeStamp - currentTimestamp;
        string timeToMidnight = "";
        int hours = Convert.ToInt32(Math.Floor(timeToMidnighttemp / (double)3600));
        // Convert.ToInt32 rounds instead of truncating, so 3599 seconds gives 60 minutes, which
        // the next check turns into 1 hour and 0 minutes.
        int minutes = Convert.ToInt32((timeToMidnighttemp - (hours * 3600)) / (double)60);
        if (minutes == 60)
        {
            hours++;
            minutes = 0;
        }
        if (hours > 0)
        {
            timeToMidnight += hours + "h ";
        }
        if (minutes > 0)
        {
            timeToMidnight += minutes + "m";
        }
        // When under half a minute remains, both parts are 0 and "1m" is returned instead of an
        // empty string.
        if (hours == 0 && minutes == 0)
        {
            timeToMidnight += "1m";
        }
        return timeToMidnight;
    }

    #endregion

    #region Button Actions
    /// <summary>
    /// Purchase success callback: it re-arms the daily login auto-popup and rewards, queues the
    /// one-shot feedback text, then either opens the store screen on its rewards tab or, on the
    /// store screen, raises the store's subscription event.
    /// </summary>
    private void PostSubscriptionPurchased()
    {
        if (Experiments.DailyLoginRewards != DlrType.None)
        {
            SubscriptionDataManager.DlrAutoPopped = false;
            DailyLoginRewardsManager.Instance.CheckAndSetRewards();
        }
        SubscriptionDataManager.CanShowFeedbackText = true;
        if (Util.CurScreen != PSScreen.STORE)
        {
            UIController.instance.ShowStoreScreen(null, "", "rewards");
        }
        else
        {
            StoreScreenV3.RaiseOnSubscriptionSuccessfullyAvailed("", "rewards");
        }
    }
    public void MonthlySubscriptionClicked()
    {
        // Checks connectivity before tracking or buying, so offline taps only show the no-internet
        // notice.
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        if (!renew)
        {
            Track.TrackCounter("dialog", "", "", "subscription_popup", "subscribe", trackG, "monthly", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "subscription_popup", "renew", trackG, "monthly", "", "");
        }
        // Setting the delegate to null before adding drops any earlier handlers, so repeated taps
        // leave exactly one PostSubscriptionPurchased callback.
        IAPManager.subscriptionPurchaseSuccessful = null;
        IAPManager.subscriptionPurchaseSuccessful += new IAPManager.SubscriptionPurchaseSuccessful(PostSubscriptionPurchased);
        // The return value only tells whether the purchase flow started; completion arrives
        // through the callback registered above.
        bool startedProcess = IAPManager.BuyProductID(monthlySubId);
        if (startedProcess)
        {
            Debug.LogError("Success");
        }
        else
        {
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }

    }

    /// <summary>
    /// Same flow as the monthly handler, with the yearly product id and "yearly" tracking label.
    /// </summary>
    public void YearlySubscriptionClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        if (!renew)
        {
            Track.TrackCounter("dialog", "", "", "subscription_popup", "subscribe", trackG, "yearly", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "subscription_popup", "renew", trackG, "yearly", "", "");
        }
        IAPManager.subscriptionPurchaseSuccessful = null;
        IAPManager.subscriptionPurchaseSuccessful += new IAPManager.SubscriptionPurchaseSuccessful(PostSubscriptionPurchased);
        bool startedProcess = IAPManager.BuyProductID(yearlySubId);
        if (startedProcess)
        {
            Debug.LogError("Success");
        }
        else
        {
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }


    }

    /// <summary>
    /// Same purchase flow, but with its own fixed product id, and the tracking event carries no
    /// trackG source.
    /// </summary>
    public void FreeTrialClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Track.TrackCounter("dialog", "", "", "subscription_popup", "free_trial", "", "", "", "");
        IAPManager.subscriptionPurchaseSuccessful = null;
        IAPManager.subscriptionPurchaseSuccessful += new IAPManager.SubscriptionPurchaseSuccessful(PostSubscriptionPurchased);
        bool startedProcess = IAPManager.BuyProductID("com.eldavex.wordpal.subscription.coins_monthly1");
        if (startedProcess)
        {
            Debug.LogError("Success");
        }
        else
        {
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
    }

    public void ClaimButtonClicked()
    {
        SoundController.data.playTap();
        // True here means the daily reward is not yet claimed, the inverse of what
        // SetUpClaimButton's similarly named variable holds.
        bool dailyRewardClaimtick = !SubscriptionDataManager.CheckIfDailyRewardClaimed();
        bool joiningBonusClaimtick = Subscriptions.CanClaimJoiningBonus();
        // Only one tracking event is sent, chosen from the most specific matching case: both,
        // daily only, or bonus only.
        if (dailyRewardClaimtick && joiningBonusClaimtick)
        {
            Track.TrackCounter("dialog", "", "", "store", "claim_both", "", "rewards", "", "");
        }
        else if (dailyRewardClaimtick)
        {
            Track.TrackCounter("dialog", "", "", "store", "claim_daily_reward", "", "rewards", "", "");
        }
        else if (joiningBonusClaimtick)
        {
            Track.TrackCounter("dialog", "", "", "store", "claim_joining_bonus", "", "rewards", "", "");
        }

        if (dailyRewardClaimtick)
        {
            // Grants the type held in powerUpType, which the last SetUpDailyRewardSection call set
            // for today's slot, before marking the day claimed.
            GrantRewardPowerup();
            SubscriptionDataManager.DailyRewardClaimed();

        }

        if (joiningBonusClaimtick)
        {
            List<int> values = Runtime.SubsJoiningBonus;
            int bonus = 0;
            switch (currentSubscriptionType)
            {
                case Subscriptions.Type.Monthly:
                    bonus = values[ 0 ];
                    break;
                case Subscriptions.Type.Yearly:
                    bonus = values[ 1 ];
                    break;
            }
            // The coin animation starts before the bonus is marked granted; the coroutine itself
            // adds the cash after a short delay.
            StartCoroutine(PlayCoinAnimation(bonus));
            Subscriptions.JoiningBonusGranted();
        }

        if (!Subscriptions.IsSubscriptionCancelled())
        {
            SetUpJoiningBonusSection();
        }
        else
        {
            joiningBonusSection.SetActive(false);
        }
        // All three sections are rebuilt after claiming so the ticks, colours and button state
        // show the new claimed flags.
        SetUpDailyRewardSection();
        SetUpClaimButton();
    }

    private void GrantRewardPowerup()
    {
        // Tracked day is one-based, so 0 days since subscribing is reported as "1".
        string day = (Subscriptions.GetDaysSinceSubscription() + 1).ToString();
        List<int> values = Runtime.SubsDailyBonus;
        int bonus = 0;
        // The daily amount uses the same monthly and yearly index order as the joining bonus;
        // other types grant 0.
        switch (currentSubscriptionType)
        {
            case Subscriptions.Type.Monthly:
                bonus = values[ 0 ];
                break;
            case Subscriptions.Type.Yearly:
                bonus = values[ 1 ];
                break;
        }
        // A type outside the three handled ones grants nothing, and no tracking or animation
        // happens.
        switch (powerUpType)
        {
            case PowerupTypes.SuperSwap:
                PowerupDataManager.AddPowerups(PowerupTypes.SuperSwap, bonus);
                Track.TrackCounter("super_swap", "earn", "daily_reward", "subscription", Game.PowerupSuperSwapCount.ToString(), bonus.ToString(), day);
                ShowPowerupRewardAnimation(PowerupTypes.SuperSwap, bonus);
                break;
            case PowerupTypes.WordRadar:
                PowerupDataManager.AddPowerups(PowerupTypes.WordRadar, bonus);
                Track.TrackCounter("word_radar", "earn", "daily_reward", "subscription", Game.PowerupWordRadarCount.ToString(), bonus.ToString(), day);
                ShowPowerupRewardAnimation(PowerupTypes.WordRadar, bonus);
                break;
            case PowerupTypes.Alliance:
                PowerupDataManager.AddPowerups(PowerupTypes.Alliance, bonus);
                Track.TrackCounter("alliance", "earn", "daily_reward", "subscription", Game.PowerupAllianceCount.ToString(), bonus.ToString(), day);
                ShowPowerupRewardAnimation(PowerupTypes.Alliance, bonus);
                break;
        }
    }
    
    /// <summary>
    /// Picks the on-screen target for the claim animation from the power-up container given to
    /// init; for an unhandled type the target stays null.
    /// </summary>
    private void ShowPowerupRewardAnimation(PowerupTypes powerupType, int earnCount)
    {
        RectTransform powerupContainer = null;
        if (powerupType == PowerupTypes.WordRadar)
        {
            powerupContainer = _powerupsContainer.WordRadarPos;
        }
        else if (powerupType == PowerupTypes.SuperSwap)
        {
            powerupContainer = _powerupsContainer.SuperSwapPos;
        }
        else if (powerupType == PowerupTypes.Alliance)
        {
            powerupContainer = _powerupsContainer.AlliancePos;
        }
        PSScreenManager.ShowPopupImmediate<StorePowerupClaimAnimation>(earnCount, powerupType, powerupContainer);
    }

    /// <summary>
    /// After 0.5 seconds it bursts 10 coin prefabs from the joining bonus row to the coin counter,
    /// refreshing the economy through the burst callback. Cash is added right after the burst
    /// starts, not when it ends, and is then tracked with the new total. It needs the coin prefab,
    /// counter and store transform from init's arguments.
    /// </summary>
    private IEnumerator PlayCoinAnimation(int rewardCoins)
    {
        yield return new WaitForSeconds(0.5f);
        Vector2 startPos = joiningBonusSection.gameObject.transform.position;
        Vector2 endPos = _coinsCounterObj.CoinPos;
        StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(_coinPrefab, startPos, endPos, GameEvents.RaiseOnRefreshEconomyWithAnim, storeScreenV3Transform, 10));
        Economy.AddCash(Convert.ToInt32(rewardCoins));
        Track.TrackCounter("cash", "purchase", "joining_bonus", "subscription", Economy.TotalCash.ToString(), rewardCoins.ToString());
    }
    public void CloseButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "subscription_popup", "close", "", "", "", "");
        // Tracks the close event before CheckHide, which comes from the base popup.
        CheckHide();
    }

    public void FAQButtonClicked()
    {
        SoundController.data.playTap();
        PSScreenManager.ShowPopupImmediate<SubscriptionsHelp>();
        Track.TrackCounter("dialog", "", "", "subscription_popup", "info", "", "", "", "");
    }

    public void OpenPrivacyPage()
    {
        Application.OpenURL(PRIVACY_POLICY_URL);
    }
    public void OpenTermsAndServicePage()
    {
        Application.OpenURL(TERMS_OF_USE_URL);
    }
    #endregion

    public static bool CanShowSubscriptionPopupOnGameboard()
    {
        // True only while a game is in progress, the store's static TrackG is "game_board" and the
        // data manager's cooldown check passes.
        return GameController.IsCurrentGameInProgress && StoreScreenV3.TrackG == "game_board" && SubscriptionDataManager.CanShowSubscriptionPopup();
    }
}
