/*
 * Runs the multiplayer home screen: it builds one panel per game from UIController's result,
 * your-move, their-move and completed lists, keeps them in HomePanelMap by game id, and lays them
 * out under panelContainer in a fixed order with the mystery box, match-of-the-day, best-match and
 * button sections. PanelMaker creates the panels, and RepopulateMainList detaches every child and
 * reattaches them section by section, queuing games that lack a panel for UIController to create.
 * PostShow enables repopulation, then chooses between the ad wall, FTUE handling and a chain that
 * shows at most one auto-trigger popup. Static helpers keep the shared best-match list free of
 * opponents with open games or blocked surfacing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELREREN;
using WellaLor;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MpGameList : TweenedScreen
{
    /// <summary>
    /// Height pairs chosen by BroadcastDataManager.CheckIfBroadcastUnlocked().
    /// CheckAndAdjustHeaderHeight writes the parent-header value into a LayoutElement's preferred
    /// height, and CheckAndAdjustScrollViewHeight pushes the scroll view's top edge down by the
    /// scroll-view value, for example an offsetMax of (0, -900) when broadcasts are unlocked and
    /// (0, -610) when they are not.
    /// </summary>
    private const int PARENT_HEADER_HEIGHT_WITH_BROADCAST = 874;
    private const int PARENT_HEADER_HEIGHT_WITHOUT_BROADCAST = 634;
    private const int HEADER_HEIGHT_WITH_BROADCAST = 740;
    private const int HEADER_HEIGHT_WITHOUT_BROADCAST = 426;
    private const int SCROLL_VIEW_HEIGHT_WITH_BROADCAST = 900;
    private const int SCROLL_VIEW_HEIGHT_WITHOUT_BROADCAST = 610;
    private const int MAX_YM_PANEL_LIMIT_FOR_CAROUSEL = 5;

    //gameobject references
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERNECES")]
    public Transform animatingCanvas;

    public GameObject bestMatchContainer;
    public GameObject bestMatchCanvas;
    public GameObject bestMatchListContainer;
    public GameObject bestMatchType;
    public GameObject buttonPanel;
    public GameObject completedGameType;
    public GameObject fbButton;

    /// <summary>
    /// ToggleFbAndSmartBotButton shows exactly one of fbButton and fbButtonAlternate, depending on
    /// the Facebook login state, and hides smartBotButton every time it runs.
    /// </summary>
    [SerializeField]
    private GameObject smartBotButton = null;
    [SerializeField]
    private GameObject fbButtonAlternate = null;
    public GameObject carouselPanel;
    public GameObject gameResultType;
    public GameObject panelContainer;
    public Button coins;
    public TMP_Text coinsCount;
    /// <summary>
    /// PostShow turns vertical scrolling on outside FTUE. GetYourMovePanelForFtue disables the
    /// whole ScrollRect component and ResetYourMovePanelForFtue enables it again.
    /// </summary>
    public ScrollRect scrollView;
    public GameObject coinNotifDot;
    public GameObject theirMoveType;
    public GameObject yourMoveType;
    public GameObject mysteryBoxClaimPanel;
    public GameObject emptyPanel;
    /// <summary>
    /// Template cloned for each section container by MakeYourMovePanels, MakeTheirMovePanels,
    /// MakeGameResultsPanel and MakeCompletedGamesPanel, and by EnableYourMoveSection when no
    /// your-move container exists yet.
    /// </summary>
    public GameObject mpGameContainerPrefab;
    /// <summary>
    /// The section containers are replaced with fresh clones each time the matching Make method
    /// runs. CheckAndShowYourMoveSection and CheckAndShowTheirMoveSection return at once while
    /// their container field is null.
    /// </summary>
    public GameObject yourMovePanelContainer;
    public GameObject theirMovePanelContainer;
    public GameObject completedGamesPanelContainer;
    public GameObject resultsPanelContainer;
    public RectTransform header;
    public RectTransform parentHeader;
    public GameObject broadcastCarousel;

    //prefabs references
    [Space]
    [Header("PREFAB REFERENCES")]
    private GameObject completedGamePrefab = null;

    /// <summary>
    /// Prefab caches start null and are filled on the first read of the matching property further
    /// down.
    /// </summary>
    private GameObject returnPlayerPrefabV2 = null;
    private GameObject theirMovePanelPrefab = null;
    private GameObject rateGamePrefab = null;
    private GameObject yourMovePanelPrefab = null;
    private GameObject motdPanelPrefab = null;

    //gameobjects created
    public static List<GameObject> bestMatchPanels;

    private GameObject screen;
    private GameObject mysteryBoxIntroPopup;
    /// <summary>
    /// Static, so it counts PostShow calls across every instance for the life of the process.
    /// CheckAndTriggerAdWall only fires when it equals 2, that is, on the second home-list show.
    /// </summary>
    public static int MpGameListViewCount = 0;
    /// <summary>
    /// Games the section builders found with no panel in HomePanelMap and an unblocked opponent.
    /// PopulateMainList clears it, lets the sections fill it, hands each entry to UIController once
    /// every section has run, and then clears it again.
    /// </summary>
    protected List<MultiPlayerGame> gamePanelsToCreate = new List<MultiPlayerGame>();
    /// <summary>
    /// Shared by the section builders. It is set when a section placed at least one existing panel,
    /// and that decides whether the section's header is activated. CheckAndShowYourMoveSection,
    /// CheckAndShowTheirMoveSection and CheckAndShowCompletedSection reset it to false before their
    /// loops.
    /// </summary>
    protected bool showTypePanel = false;
    /// <summary>
    /// Maps a game id to its panel GameObject. Values can be destroyed while their keys stay:
    /// PanelMaker destroys panels without removing keys, and the section builders destroy panels of
    /// blocked opponents. Readers therefore null-check the value, relying on Unity's == treating
    /// destroyed objects as null.
    /// </summary>
    protected Dictionary<string, GameObject> homePanelMap = new Dictionary<string, GameObject>();
    /// <summary>
    /// False from Awake until the first PostShow. While it is false, RepopulateMainList returns
    /// without doing anything, so panel layout waits for the screen's first PostShow even if
    /// PanelMaker runs earlier.
    /// </summary>
    private bool screenInitialized;

    // Motd
    protected GameObject motdPanel = null;

    /// <summary>
    /// Makes OnEnable build the best-match list only on the first enable of this instance.
    /// </summary>
    private bool firstView = true;
    private GameObject returningPlayerPopup;
    /// <summary>
    /// Limits the MOTD view tracking in CheckAndShowMotdPanel to once per instance lifetime,
    /// however often the list is repopulated.
    /// </summary>
    private bool isMotdTrackingFired = false;
    /// <summary>
    /// Panel lifted above the rest of the UI by GetYourMovePanelForFtue. ResetYourMovePanelForFtue
    /// undoes the changes on it, so both must be called with the same isDialogA value.
    /// </summary>
    private GameObject homeFtuePanel = null;

    /// <summary>
    /// Static access always resolves to MpGameListV2.instance. Calls made through
    /// MpGameList.instance, such as the delayed PanelMaker invoke in Start, therefore reach
    /// whatever object that field holds, which need not be this one.
    /// </summary>
    public static MpGameList instance
    {
        get
        {
            return MpGameListV2.instance;
        }
    }

    public delegate void voidFunction();

    /// <summary>
    /// Raised from OnEnable every time the screen is enabled, before the best-match list is built
    /// and the online status is refreshed.
    /// </summary>
    public static event voidFunction DestroyScreens;

    /// <summary>
    /// One-shot callback. PostShow invokes it with (false, false) and then sets it to null, so a
    /// WOTD request queued from a local notification runs at most once.
    /// </summary>
    public static callback OnWotdLocalNotifClicked;

    public delegate void callback(bool showWotdinGameBoard = false, bool fromSettings = false);

    /// <summary>
    /// Lazy loader: on the first read it loads the named prefab from the "home" group through
    /// WarsAssetLoader and caches it in the field, so later reads reuse the same prefab. The four
    /// properties below follow the same pattern. This one serves both result panels and
    /// completed-game panels.
    /// </summary>
    public GameObject CompletedGamePrefab
    {
        get
        {
            if (completedGamePrefab == null)
            {
                completedGamePrefab = (GameObject)WarsAssetLoader.LoadAsset(completedGamePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "CompletedGamePanel", "home");
            }

            return completedGamePrefab;
        }
    }

    public GameObject RateGamePrefab
    {
        get
        {
            if (rateGamePrefab == null)
            {
                rateGamePrefab = (GameObject)WarsAssetLoader.LoadAsset(rateGamePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "RatePopup", "home");
            }

            return rateGamePrefab;
        }
    }

    public GameObject TheirMovePanelPrefab
    {
        get
        {
            if (theirMovePanelPrefab == null)
            {
                theirMovePanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(theirMovePanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "TheirMovePanel", "home");
            }

            return theirMovePanelPrefab;
        }
    }

    public GameObject YourMovePanelPrefab
    {
        get
        {
            if (yourMovePanelPrefab == null)
            {
                yourMovePanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(yourMovePanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "YourMovePanel", "home");
            }

            return yourMovePanelPrefab;
        }
    }

    public GameObject MotdPanelPefab
    {
        get
        {
            if (motdPanelPrefab == null)
            {
                motdPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(motdPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "MotdPanel", "home");
            }

            return motdPanelPrefab;
        }
    }

    public delegate void OnSuccessfullyInvitedPlayer(MysteryBox.Mbox boxType, bool showInsideGameBoard = false, bool claimSingleBox = true, bool claimAllClicked = false, bool inviterReward = false);

    /// <summary>
    /// A non-null value is the only condition CheckForMysteryBoxRewardInviteScreen checks.
    /// ShowMysteryBoxRewardInviteScreen invokes it once and resets it to null.
    /// </summary>
    public static OnSuccessfullyInvitedPlayer onSuccessfullyInvitedPlayer;

    public delegate void ResetUnreadCountForPanelDelegate(string refid);

    public static ResetUnreadCountForPanelDelegate ResetUnreadCountForPanelEvent;

    /// <summary>
    /// The null check avoids invoking the delegate when nothing is subscribed. Each instance
    /// subscribes resetUnreadCountForPanels in Awake and removes it in OnDestroy.
    /// </summary>
    public static void RaiseResetUnreadCountForPanelEvent(string refid)
    {
        if (ResetUnreadCountForPanelEvent != null)
        {
            ResetUnreadCountForPanelEvent(refid);
        }
    }

    /// <summary>
	/// Raises the check and disable type panel event.
	/// </summary>
    /// 
    public static Action CheckAndDisableTypePanelEvent;
    /// <summary>
    /// The null-conditional invoke does nothing without subscribers. Each live instance has
    /// CheckAndDisableTypePanels attached from Awake.
    /// </summary>
    public static void RaiseCheckAndDisableTypePanelEvent() 
    {
        CheckAndDisableTypePanelEvent?.Invoke();
    }

    public Dictionary<string, GameObject> HomePanelMap
    {
        get
        {
            return homePanelMap;
        }

        set
        {
            homePanelMap = value;
        }
    }

    public GameObject Screen
    {
        get
        {
            return screen;
        }
    }

    public GameObject ReturningPlayerPopup
    {
        get
        {
            return returningPlayerPopup;
        }
    }

    /// <summary>
    /// Caches this GameObject as the screen used by Show, Hide and the Screen property. It attaches
    /// this instance to the static unread-count and type-panel events and to the ProfileManager,
    /// best-match scroll and carousel events, then seeds the persisted launch and rate timers.
    /// </summary>
    protected virtual void Awake()
    {
        screen = this.gameObject;
        ResetUnreadCountForPanelEvent += resetUnreadCountForPanels;
        CheckAndDisableTypePanelEvent += CheckAndDisableTypePanels;
        ProfileManager.OnProfilePicChanged += UpdateGameListProfilePics;
        ProfileManager.OnOnlineStatusChanged += updateOnlineStatus;

        // The LAST_LAUNCH_TIME pref is only a marker that Game.LastLaunchTime has been seeded. The
        // first run stores the current timestamp in it.
        if (!PlayerPrefs.HasKey("LAST_LAUNCH_TIME"))
        {
            Game.LastLaunchTime = PSUtil.GetCurrentTimestamp();
            PlayerPrefs.SetInt("LAST_LAUNCH_TIME", 1);
            PlayerPrefs.Save();
        }
        else
        {
            // Checking if last launch time is greater than 72 hours (3 days).
            if (PSUtil.GetCurrentTimestamp() - Game.LastLaunchTime < 259200)
            {
                // Runs only when less than 259200 seconds have passed since the stored launch
                // time. For example, after 10 hours (36000 s) the stored time moves to now,
                // whereas after 100 hours (360000 s) the older value is left in place.
                Game.LastLaunchTime = PSUtil.GetCurrentTimestamp();
            }
        }

        // The RATE_TIME marker makes RateTimer and OldbuildVersion be seeded once, on the first
        // Awake that finds the key missing. Later launches leave both values untouched.
        if (!PlayerPrefs.HasKey("RATE_TIME"))
        {
            Game.RateTimer = PSUtil.GetCurrentTimestamp();
            Game.OldbuildVersion = Util.GetVersionCode();
            PlayerPrefs.SetInt("RATE_TIME", 1);
            PlayerPrefs.Save();
        }

        Logger.Log("instance : " + instance);
        // Both subscriptions are removed again in OnDestroy.
        BestMatchScroll.BestMatchScrollStart += ResetBestMatchScrollPosition;
        GameEvents.OnUpdateCarouselSection += CheckAndShowCarouselPanel;
        // Reset here so that RepopulateMainList stays inert until PostShow sets the flag.
        screenInitialized = false;
    }

    /// <summary>
    /// Unless the level-progression FTUE or its unlock popup is pending, shows the loading spinner
    /// with a message and defers PostLoadingAnimationComplete to SpinnerLoading's
    /// showAutoTriggerPopup event. It then schedules PanelMaker by name on the shared instance two
    /// seconds later; that name string must match the method, which subclasses may override.
    /// </summary>
    protected override void Start()
    {
        if (!LevelProgressionManager.CanShowLevelProgressionFtue() && !PSScreenManager.IsScreenAlive(typeof(LpFeatureUnlockPopup)))
        {
            UIController.instance.loadingIconScreen.SetActive(true);
            UIController.instance.loadingText.text = "Finding online players for you";

            // While the spinner is showing, the FTUE final-screen check waits for SpinnerLoading
            // to raise showAutoTriggerPopup; otherwise it runs immediately.
            if (UIController.instance.loadingIconScreen.activeSelf)
            {
                SpinnerLoading.showAutoTriggerPopup += PostLoadingAnimationComplete;
            }
            else
            {
                PostLoadingAnimationComplete();
            }
        }
        
        // CANVAS RESIZING BUG FIX
        instance.Invoke("PanelMaker", 2.0f);
        base.Start();
    }

    public virtual void Help()
    {
        Logger.Log("HELP CALLED");
    }

    /// <summary>
    /// Runs in this order on every enable: header height, DestroyScreens subscribers, the one-time
    /// best-match list build, and the online-status refresh through InitScreen.
    /// </summary>
    protected virtual void OnEnable()
    {
        CheckAndAdjustHeaderHeight();

        if (DestroyScreens != null)
        {
            DestroyScreens();
        }

        if (firstView)
        {
            CheckAndMakeBestMatchList();
            firstView = false;
        }
        InitScreen();
    }

    /// <summary>
    /// Sets the preferred height of parentHeader's LayoutElement to 874 with broadcasts unlocked
    /// and 634 without. parentHeader must carry a LayoutElement.
    /// </summary>
    private void CheckAndAdjustHeaderHeight()
    {
        int setHeightValue = BroadcastDataManager.CheckIfBroadcastUnlocked() ? PARENT_HEADER_HEIGHT_WITH_BROADCAST : PARENT_HEADER_HEIGHT_WITHOUT_BROADCAST;
        parentHeader.GetComponent<LayoutElement>().preferredHeight = setHeightValue;
    }

    /// <summary>
    /// Resets the bottom-left offset to zero and sets the top-right offset to (0, -height), so the
    /// scroll view fills its parent except for a band at the top. Without broadcasts, that band is
    /// 610 units tall.
    /// </summary>
    private void CheckAndAdjustScrollViewHeight()
    {
        Vector2 pos = scrollView.GetComponent<RectTransform>().anchoredPosition;
        int setHeightValue = BroadcastDataManager.CheckIfBroadcastUnlocked() ? SCROLL_VIEW_HEIGHT_WITH_BROADCAST : SCROLL_VIEW_HEIGHT_WITHOUT_BROADCAST;
        scrollView.GetComponent<RectTransform>().offsetMin = Constants.VECTOR3_ZERO;
        scrollView.GetComponent<RectTransform>().offsetMax = new Vector2(0f, setHeightValue * (-1));
    }

    /// <summary>
    /// Detaches the unread-count, type-panel, best-match scroll and carousel handlers, so those
    /// static events stop calling into this screen once it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        ResetUnreadCountForPanelEvent -= resetUnreadCountForPanels;
        CheckAndDisableTypePanelEvent -= CheckAndDisableTypePanels;
        BestMatchScroll.BestMatchScrollStart -= ResetBestMatchScrollPosition;
        GameEvents.OnUpdateCarouselSection -= CheckAndShowCarouselPanel;
    }

    /// <summary>
    /// Builds the shared best-match list from the server's random players only when the list is
    /// empty. An existing list, possibly already refilled, survives later enables.
    /// </summary>
    private void CheckAndMakeBestMatchList()
    {
        if (BestMatchScroll.BestMatchList.Count == 0)
        {
            BestMatchScroll.BestMatchList = RandomPlayersDataManager.MakeBestMatchListNew(UIController.instance.randomPlayersFromServer);
        }
    }

    public void Show()
    {
        screen.SetActive(true);
    }

    /// <summary>
    /// Detaches every section child before deactivating the screen. The panels are kept, not
    /// destroyed, and the next RepopulateMainList can reattach them.
    /// </summary>
    public void Hide()
    {
        UnpopulateMainList();
        screen.SetActive(false);
    }

    /// <summary>
    /// Empties panelContainer and hides the bottom panel before the screen goes away. If the home
    /// FTUE is showing, it also raises its close event.
    /// </summary>
    public override void DoBeforeHide()
    {
        UnpopulateMainList();
        UIController.instance.ToggleBottomPanel(false);
        if (HomeFtue.isFtueShown)
        {
            HomeFtue.RaiseOnCloseFtue();
        }
    }

    /// <summary>
    /// Waits for the end of the current frame before checking and showing the FTUE final screen, so
    /// the check runs after this frame's UI has been rendered.
    /// </summary>
    private IEnumerator FtueVar3Coroutine()
    {
        // bad code, but required for 60fps button
        yield return new WaitForEndOfFrame();
        if (CheckForFtueVar3FinalScreen())
        {
            UIController.instance.ShowFtueVar3FinalScreen();
        }
    }

    /// <summary>
    /// screenInitialized must be set before RepopulateMainList, because that method returns
    /// immediately while the flag is false. The method then lays out panels, refreshes elapsed
    /// times, sets up the Facebook buttons and counts the view before any popup logic runs.
    /// </summary>
    public override void PostShow()
    {
        screenInitialized = true;

        RepopulateMainList();
        UpdateTimeForPanels();

        ToggleFbAndSmartBotButton();

        // Increment mpgamelist view count.
        MpGameListViewCount++;

        // View bookkeeping for MpGameListV2's quest panel. Only when that panel exists and is
        // active does it count a view, store the server time as a date string and fire the panel's
        // own view tracking.
        if (MpGameListV2.yourMoveQuestPanel != null && MpGameListV2.yourMoveQuestPanel.activeSelf)
        {
            LocalSessionDataManager.YourMoveQuestPanelViews += 1;
            LocalSessionDataManager.YourMoveQuestPanelLastView = Util.ConvertTimestampToDateString2(Game.ServerTime);
            MpGameListV2.yourMoveQuestPanel.GetComponent<XpromoYourMovePanel>().FireViewTracking();
        }

        if (!FTUE.Ftue)
        {
            // This will check and resume ftue if the ftue flags are shown but not interacted with.
            FTUE.instance.CheckAndResumeFTUE();
            // The rest of this block is skipped while FTUE.Ftue is set. Players still in the FTUE
            // therefore get neither the ad wall nor auto-trigger popups on this show.
            scrollView.vertical = true;
            Util.InitializeNotification();

            // The ad wall is checked first. Its result blocks the immediate popup call below, so
            // one show never schedules both the ad wall and a direct auto-trigger popup.
            bool adwallTriggered = CheckAndTriggerAdWall();
            GetSessionAndViewCount();

            // Popups are considered only if the CCPA lock screen check returns false, the third
            // home-screen FTUE is not shown, the home list is the top base screen (or
            // Util.CurScreen is 2), and the forced-upgrade check returns false.
            if (!commonInfra.Unity.CCPAv3.HandleLockScreen() && !UIController.instance.IsHomeScreenFtue3Shown && (PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)) || Util.CurScreen == 2) && !UIController.instance.CheckAndShowForceUpgradePopup())
            {
                // While the spinner is up, the popup check is deferred to SpinnerLoading's
                // showAutoTriggerPopup event. Otherwise it runs now, but only if no other base
                // screen is above the list and the ad wall was not scheduled.
                if (UIController.instance.loadingIconScreen.activeSelf)
                {
                    SpinnerLoading.showAutoTriggerPopup += CheckAndShowAutoTriggerPopup;
                }
                else if (!isAnyPopupActiveInAnimatingCanvas() && !adwallTriggered)
                {
                    CheckAndShowAutoTriggerPopup();
                }
            }
        }

        // The RUX game is attempted at most once, because the session flag is set right after the
        // attempt, whatever its outcome.
        if (Requirements.IsRUXFlowEnabled && LocalSessionDataManager.RuxGameCreated == false)
        {
            CheckAndCreateGameForRUX();
            LocalSessionDataManager.RuxGameCreated = true;
        }

        // The spinner is hidden on every PostShow, including the shows where Start turned it on.
        UIController.instance.loadingIconScreen.SetActive(false);

        // Showing WOTD from local notificatin click
        if (OnWotdLocalNotifClicked != null)
        {
            // Cleared straight after the call, so the same notification action never repeats on a
            // later show.
            OnWotdLocalNotifClicked(false, false);
            OnWotdLocalNotifClicked = null;
        }
        AdjustForNotch();
    }

    /// <summary>
    /// Runs from Start, either directly or through SpinnerLoading's event. When the FTUE
    /// final-screen condition holds, the screen is opened at the end of the frame by
    /// FtueVar3Coroutine, which checks the condition once more.
    /// </summary>
    private void PostLoadingAnimationComplete()
    {
        if (CheckForFtueVar3FinalScreen())
        {
            // bad code, but required for 60fps button
            StartCoroutine(FtueVar3Coroutine());
        }
    }

    /// <summary>
    /// Waits for the end of the frame so the layout of newly attached panels is applied, then
    /// scrolls to the top; 1 is the top position for a vertical ScrollRect.
    /// </summary>
    protected IEnumerator ResetScrollRect()
    {
        yield return new WaitForEndOfFrame();
        scrollView.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Every one of these must hold: the ad wall is off cooldown, this is exactly the second list
    /// view, today's session count has reached the cooldown, the experiment is 1, there is
    /// internet, the RUX moves condition is not satisfied, and the payer status matches.
    /// </summary>
    private bool CheckAndTriggerAdWall()
    {
        // Payer flag compared with Runtime.AdwallPayerStatus: 2 matches everyone, otherwise the
        // value must equal this flag. A non-payer (0) therefore passes with status 0 or 2 and
        // fails with 1.
        int _payerPre = Game.IsPayer ? 1 : 0;

        if (Util.IsAdWallOffCooldown() && MpGameListViewCount == 2 && Game.PerDaySessionCount >= Runtime.AdwallSessionCooldown && Experiments.AdWall == 1)
        {
            if (UIController.instance.CheckForInternet(false) && !Requirements.IsMovesConditionForPopupRUXSatisfied && (Runtime.AdwallPayerStatus == 2 || Runtime.AdwallPayerStatus == _payerPre))
            {
                // Shown 0.1 s later through Invoke. Returning true makes PostShow skip the
                // immediate popup check.
                Invoke("ShowAdwall", 0.1f);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stores the show time in LocalSessionDataManager before the ad wall is displayed.
    /// </summary>
    private void ShowAdwall()
    {
        LocalSessionDataManager.AdWallLastSeenAt = PSUtil.GetCurrentTimestamp();
        Util.ShowAdwall();
    }

    /// <summary>
    /// Shows at most one popup per call. Nothing happens while the solo-play game-over animation
    /// runs, or when CheckAndGrantUserActionSpecificRewards granted a reward or opened a mystery
    /// box popup. After that, the level-progression unlock popup takes precedence; unless the FTUE
    /// final screen applies, one popup is chosen by the RUX path, the popup manager or the fixed
    /// chain below.
    /// </summary>
    public void CheckAndShowAutoTriggerPopup()
    {
        // show grant rewards and let the onFirstPopupCchanged delegate do the rest.
        if (!GameOverScreen.soloPlayAnimInProgress && !CheckAndGrantUserActionSpecificRewards())
        {
            if (LevelProgressionManager.CanShowLevelProgressionFtue())
            {
                PSScreenManager.ShowPopup<LpFeatureUnlockPopup>();
            }
            else if (!CheckForFtueVar3FinalScreen())
            {
                // When the RUX moves condition is satisfied, only the returning-player popup is
                // considered.
                if (Requirements.IsMovesConditionForPopupRUXSatisfied)
                {
                    if (ReturningPlayer.CheckForReturningPlayer())
                    {
                        PSScreenManager.ShowPopup<ReturningPlayer>();
                    }
                }
                else
                {
                    // A nonzero PopupManager experiment hands the whole choice to
                    // CheckAndQueuePopups. Zero uses the if/else chain, where the first true
                    // condition shows its popup and ends the chain, so the order of the branches
                    // is their priority.
                    if (Experiments.PopupManager != 0)
                    {
                        CheckAndQueuePopups();
                    }
                    else
                    {
                        // The Christmas check is evaluated before the chain starts but is only
                        // consulted at its own place in the order, after the charity popups.
                        KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType> cTPopupType = CanShowChristmasPopup();

                        // The first branch that holds wins. Several of these conditions are method
                        // calls, so the checks later in the chain only run when all earlier ones
                        // returned false.
                        if (Library.PrivacyPolicy.RecheckAndTriggerPrivacyPolicy())
                        {
                            PSScreenManager.ShowPopup<PrivacyPolicyPopup>();
                        }
                        else if ((IosIdfaV3.GameData.HardGate && IosIdfaV3.CheckAndShowHardGatedPopup() && IosIdfaV3.ShowIDFAV3Popup()) || IosIdfaV3.CheckAndShowPopup())
                        {
                            // do nothing
                        }
                        else if (UIController.instance.CanShowOptOutPopup())
                        {
                            PSScreenManager.ShowPopup<CCPAv3DataSharingPopup>();
                        }
                        else if (DailyLoginRewardsManager.CanShowDailyLoginRewardsPopup())
                        {
                            PSScreenManager.ShowPopup<DailyLoginPopup>("main");
                        }
                        else if (CanShowCharityPopup())
                        {
                            PSScreenManager.ShowPopup<CharityPopup>();
                        }
                        else if (UIController.instance.CanShowCharityRewardClaimPopup)
                        {
                            PSScreenManager.ShowPopup<CharityRewardClaimPopup>();
                        }
                        else if (cTPopupType.Key)
                        {
                            PSScreenManager.ShowPopup<ChristmasThemeDiscoveryPopup>(cTPopupType.Value);
                        }
                        else if (BroadcastController.instance.CanShowBroadcastFtue())
                        {
                            PSScreenManager.ShowPopup<BroadcastFtue>();
                        }
                        else if (BroadcastController.showBroadcastScrollPanel)
                        {
                            BroadcastController.instance.ShowBroadcastScrollPanel(0);
                        }
                        else if (CheckAndShowInvitePopup())
                        {
                            PSScreenManager.ShowPopup<MysteryBoxDescPopup>(4, "");
                        }
                        else if (ReturningPlayer.CheckForReturningPlayer())
                        {
                            PSScreenManager.ShowPopup<ReturningPlayer>();
                        }
                        else if (VintageThemeRevealPopup.CanShowPopupOnMpGameList)
                        {
                            PSScreenManager.ShowPopup<VintageThemeRevealPopup>();
                        }
                        else if (WSEventTryPopup.CanShowPopupOnMpGameList())
                        {
                            PSScreenManager.ShowPopup<WSEventTryPopup>();
                        }
                        else if (UIController.instance.CheckForQuestDescPopup())
                        {
                            PSScreenManager.ShowPopup<QuestDescription>(WeeklyQuests.CurrentQuest, true);
                        }
                        else if (RatePopupV2.CheckForRateUsPopup())
                        {
                            PSScreenManager.ShowPopup<RatePopupV2>();
                        }
                        else if (InstagramQuestManager.CanShowPopup())
                        {
                            PSScreenManager.ShowPopup<InstagramPopup>();
                        }
                        else if (EventToasterPopup.CanShowPopup())
                        {
                            PSScreenManager.ShowPopup<EventToasterPopup>();
                        }
                    }
                }
            }
            else
            {
                // When the FTUE final screen applies, no popup is shown from here. On install day,
                // if today's reward is still claimable, the daily login reward is processed
                // without a popup: the streak reset check, the calendar update and the claim run
                // in that order, followed by an economy refresh event.
                if (Util.GetDaysSinceInstall() == 0 && DailyLoginRewardsManager.Instance.CanClaimTodaysRewards())
                {
                    DailyLoginRewardsManager.Instance.CheckAndSetResetLoginStreak(true);
                    DailyLoginRewardsManager.Instance.CheckAndUpdateCalenderDays();
                    DailyLoginRewardsManager.Instance.CheckAndClaimReward();
                    GameEvents.RaiseOnQuickRefreshEconomy();
                }
            }
        }
    }

    /// <summary>
    /// Checks and grants xpromo rewards and shows mystery box reward popups.
    /// </summary>
    private bool CheckAndGrantUserActionSpecificRewards()
    {
        // Tries the grants in order and stops at the first check that returns true; each of those
        // calls does its granting itself. With PopupManager 0, a grant returns true at once;
        // otherwise the mystery box popups are still tried. A true result makes the caller show no
        // other popup.
        bool didGrantReward = true;
        if (GameOverXpromo.CheckAndGrantRewardsForXpromoInstall())
        {
            // do nothing;
        }
        else if (XpromoYourMovePanel.CheckAndGrantRewardsForXpromoInstall())
        {

        }
        else if (PSPNProfileOptimization.IsRewardExperimentOn() && PSPNProfileOptimization.IsUserEligibleForReward())
        {
            // For this reward the only UI shown here is a coin toaster lasting two seconds.
            UIController.instance.ShowCoinToaster(PSPNProfileOptimization.GetToasterText(), CoinToaster.Type.COINS, 2f);
        }
        else if (PspnW2eQuestDataManager.CheckAndGrantRewardsForXpromoInstall())
        {

        }
        else if (BubblePopDataManager.CheckAndGrantRewardsForXpromoInstall())
        {

        }
        else
        {
            didGrantReward = false;
        }
        // With the popup manager off, a reward grant alone counts as this show's popup, so the
        // mystery box screens below are not reached.
        if (Experiments.PopupManager == 0 && didGrantReward)
        {
            return true;
        }
        // Mystery box popups in priority order: the inviter reward callback first, then the
        // invitee reward.
        bool didShowMysteryBoxPopup = true;
        if (CheckForMysteryBoxRewardInviteScreen())
        {
            ShowMysteryBoxRewardInviteScreen();
        }
        else if (CheckForMysteryBoxRewardJoinee())
        {
            UIController.instance.ShowMysteryBoxJoineePopup();
        }
        else
        {
            didShowMysteryBoxPopup = false;
        }

        return didGrantReward || didShowMysteryBoxPopup;
    }

    /// <summary>
    /// A stored timestamp of 0 means the popup was never shown, so the elapsed time defaults to
    /// exactly the cooldown and passes the check. For example, with a 24-hour cooldown (86400 s), a
    /// popup shown 20 hours ago (72000 s) fails and one shown 30 hours ago passes.
    /// </summary>
    public static bool CanShowCharityPopup()
    {
        bool returnVal = false;
        long timeDelaySinceLastShown = Runtime.CharityPopupCoolDown * 3600;
        if (LocalSessionDataManager.LastCharityPopupShownTimeStamp != 0)
        {
            timeDelaySinceLastShown = PSUtil.GetCurrentTimestamp() - LocalSessionDataManager.LastCharityPopupShownTimeStamp;
        }
        // Also needs the shown counter below its maximum, the experiment set to 1 and at least 100
        // total turns.
        if ((LocalSessionDataManager.CharityPopupShownCounter < Runtime.CharityMaxCounter)
            && timeDelaySinceLastShown >= (Runtime.CharityPopupCoolDown * 3600)
            && Experiments.CharityPopup == 1
            && Game.TotalTurnCount >= 100)
        {
            // DateTime.Today carries no time of day, so the popup is still allowed on the day
            // CharityPopupMaxDate falls on when that date's time part is midnight.
            DateTime toDate = DateTime.Today;
            if (toDate <= Runtime.CharityPopupMaxDate)
            {
                returnVal = true;
            }
        }
        return returnVal;
    }
    // This is for user who has opened via a invite url
    private bool CheckForMysteryBoxRewardJoinee()
    {
        // Reads Game.EligibleForInviteeMysteryBox as is.
        return Game.EligibleForInviteeMysteryBox;
    }

    private bool CheckForMysteryBoxRewardInviteScreen()
    {
        // True exactly while the invite callback is set.
        if (onSuccessfullyInvitedPlayer != null)
        {
            return true;
        }

        return false;
    }

    private bool CheckForFtueVar3FinalScreen()
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, which matches none of
        // the four states, so the result is false. True needs one of the listed states and the
        // FTUE_HOME_SCREEN key.
        string userState = PlayerPrefs.GetString("user_state");
        if ((userState == "nfb" ||
            userState == "ng" ||
            userState == "nal" ||
            userState == "nos") &&
            PlayerPrefs.HasKey("FTUE_HOME_SCREEN"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing until PostShow has run and login has completed. The carousel is refreshed
    /// first, then every panelContainer child is detached and the sections are added again.
    /// </summary>
    public void RepopulateMainList()
    {
        if (!screenInitialized || !User.LoginCompleted)
        {
            return;
        }

        CheckAndShowCarouselPanel();
        UnpopulateMainList();
        PopulateMainList();
    }

    /// <summary>
    /// The order of the calls below is the top-to-bottom order on screen, because each section
    /// moves its header and container to the end of panelContainer; the MOTD panel goes inside the
    /// your-move container. Reordering the calls changes the layout.
    /// </summary>
    public virtual void PopulateMainList()
    {
        Logger.Log("populate main list  Called from child class");

        // Starts from an empty queue, so the sections only collect games for this pass.
        gamePanelsToCreate.Clear();

        // Information about the mystery box claim panel present.
        CheckAndShowMysteryBoxClaimPanel();

        CheckAndShowGameResultsSection();

        CheckAndShowYourMoveSection();

        CheckAndShowMotdPanel();

        CheckAndShowBestMatchSection();

        CheckAndShowButtonPanelSection();

        CheckAndShowTheirMoveSection();

        CheckAndShowCompletedSection();

        // Create Mp games in case there are any panels to be created
        foreach (MultiPlayerGame g in gamePanelsToCreate)
        {
            // Finished games are created through UpdateGameAsCompleted and the rest through
            // UpdateMpGameList, all with their flags false.
            if (g.GameOver)
            {
                UIController.instance.UpdateGameAsCompleted(g, false, false, false);
            }
            else
            {
                UIController.instance.UpdateMpGameList(g, false, false);
            }
        }

        // Cleared again, so the queue never holds games between passes.
        gamePanelsToCreate.Clear();

        // Refreshes the online indicator of every panel in HomePanelMap.
        updateOnlineStatus();
    }

    /// <summary>
    /// Existing panels with no CompletedGamePanel, or whose game has Results set, go through
    /// FixPanelPosition. Panels of blocked opponents are destroyed, and the rest are placed
    /// directly in panelContainer rather than in resultsPanelContainer.
    /// </summary>
    protected virtual void CheckAndShowGameResultsSection()
    {
        // Iterates a copy of UIController.grList, so the loop is unaffected if the shared list
        // changes meanwhile.
        List<MultiPlayerGame> gr = new List<MultiPlayerGame>(UIController.grList);
        if (gr.Count > 0)
        {
            int i = 0;
            gameResultType.transform.SetParent(panelContainer.transform, false);
            gameResultType.transform.SetAsLastSibling();

            foreach (MultiPlayerGame game in gr)
            {
                GameObject homePanel = null;
                HomePanelMap.TryGetValue(game.GameId, out homePanel);

                // Make new panel
                if (homePanel == null)
                {
                    if (!Game.BlockedRefids.Contains(game.GetOpponentRefId()))
                    {
                        gamePanelsToCreate.Add(game);
                    }
                }
                else
                {
                    CompletedGamePanel panel = homePanel.GetComponent<CompletedGamePanel>();
                    if (panel == null || game.Results)
                    {
                        FixPanelPosition(homePanel);
                    }
                    else
                    {
                        if (Game.BlockedRefids.Contains(panel.oppRefId))
                        {
                            Destroy(homePanel);
                        }
                        else
                        {
                            showTypePanel = true;

                            // i counts only the panels placed so far, so the first panel placed
                            // hides its fourth child and every later one shows it, even if earlier
                            // games were queued or destroyed.
                            if (i == 0)
                            {
                                homePanel.transform.GetChild(3).gameObject.SetActive(false);
                            }
                            else
                            {
                                homePanel.transform.GetChild(3).gameObject.SetActive(true);
                            }

                            homePanel.transform.SetParent(panelContainer.transform, false);
                            homePanel.transform.SetAsLastSibling();
                            homePanel.SetActive(true);
                            i++;
                        }
                    }
                }
            }

            if (showTypePanel)
            {
                gameResultType.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Puts the header and container at the end of panelContainer before the loop, after the
    /// results section. Existing panels are moved into the container in list order. Panels without
    /// YourMovePanel go through FixPanelPosition, and panels of blocked opponents or solo-play
    /// games are destroyed.
    /// </summary>
    protected void CheckAndShowYourMoveSection()
    {
        if (yourMovePanelContainer == null)
        {
            return;
        }

        // Reset so the header reflects only this section's placements.
        showTypePanel = false;
        List<MultiPlayerGame> ym = new List<MultiPlayerGame>(UIController.instance.GetYourMoveList());
        if (ym.Count > 0)
        {
            int i = 0;
            yourMoveType.transform.SetParent(panelContainer.transform, false);
            yourMoveType.transform.SetAsLastSibling();
            yourMovePanelContainer.transform.SetParent(panelContainer.transform, false);

            yourMovePanelContainer.transform.localScale = Constants.VECTOR3_ONE;
            yourMovePanelContainer.transform.SetAsLastSibling();
            yourMovePanelContainer.SetActive(true);

            foreach (MultiPlayerGame game in ym)
            {
                GameObject homePanel = null;
                HomePanelMap.TryGetValue(game.GameId, out homePanel);

                // Make new panel
                if (homePanel == null)
                {
                    if (!Game.BlockedRefids.Contains(game.GetOpponentRefId()))
                    {
                        gamePanelsToCreate.Add(game);
                    }
                }
                else
                {
                    YourMovePanel panel = homePanel.GetComponent<YourMovePanel>();
                    if (panel == null)
                    {
                        FixPanelPosition(homePanel);
                    }
                    else
                    {
                        if (Game.BlockedRefids.Contains(panel.oppRefId) || game.isSoloPlayGame())
                        {
                            Destroy(homePanel);
                        }
                        else
                        {
                            showTypePanel = true;

                            // Divider rule: with a MOTD panel following, every your-move panel
                            // keeps its divider. Without one, the panel placed when i reaches
                            // ym.Count - 1 has it removed. For example, three games that all have
                            // panels and no MOTD give dividers on the first two only.
                            if (i >= 0 && ShouldShowMotdPanel)
                            {
                                panel.CheckAndShowDivider(true);
                            }
                            else if (!ShouldShowMotdPanel && i == ym.Count - 1)
                            {
                                panel.CheckAndShowDivider(false);
                            }
                            else
                            {
                                panel.CheckAndShowDivider(true);
                            }
                            homePanel.transform.SetParent(yourMovePanelContainer.transform, false);
                            homePanel.transform.SetAsLastSibling();
                            homePanel.SetActive(true);
                            panel.CheckAndShowExpiryText();
                            i++;
                        }
                    }
                }
            }

            if (showTypePanel)
            {
                yourMoveType.SetActive(true);
                // The count is i, the number of existing panels placed, so queued games are not
                // included. For example, four games with one queued show "YOUR MOVE: 3".
                yourMoveType.GetComponentInChildren<TMP_Text>().text = "YOUR MOVE: " + i.ToString();
            }
        }

        // The container is hidden when no existing panel was placed, which includes an empty list.
        if (!showTypePanel)
        {
            yourMovePanelContainer.SetActive(false);
        }
    }

    // to show your move type and container outside of allymoves list.
    protected void EnableYourMoveSection()
    {
        // Used when a MOTD must show but no your-move panel activated the header. It puts the
        // header and container at the end of panelContainer, clones a container from the prefab if
        // none exists, and sets plain "YOUR MOVE" text with no count.
        yourMoveType.transform.SetParent(panelContainer.transform, false);
        yourMoveType.transform.SetAsLastSibling();
        yourMoveType.SetActive(true);

        if (yourMovePanelContainer == null)
        {
            yourMovePanelContainer = Instantiate(mpGameContainerPrefab);
        }
        yourMovePanelContainer.transform.SetParent(panelContainer.transform, false);
        yourMovePanelContainer.transform.localScale = Constants.VECTOR3_ONE;
        yourMovePanelContainer.transform.SetAsLastSibling();
        yourMovePanelContainer.SetActive(true);

        yourMoveType.GetComponentInChildren<TMP_Text>().text = "YOUR MOVE";
    }

    /// <summary>
    /// The MOTD lives inside the your-move container, so the your-move header and container are
    /// enabled here when no your-move panel turned them on. In PopulateMainList this runs after
    /// CheckAndShowYourMoveSection and before the best-match section, which fixes its place on
    /// screen.
    /// </summary>
    public void CheckAndShowMotdPanel()
    {
        if (ShouldShowMotdPanel)
        {
            MatchOfTheDay motd = MatchOfTheDay.GetMOTD();

            if (motd == null)
            {
                return;
            }

            // Tracking for motd. This is to be tracked only once.
            if (!isMotdTrackingFired)
            {
                Track.TrackCounter("game", "motd", "", "", FriendsDataManager.TypeOfFriend(motd.RefId), "", motd.RefId, "", "");
                SendMotdDebugTracking();
                isMotdTrackingFired = true;
            }

            // UnpopulateMainList deactivated the header, so during a full pass it is active here
            // only if CheckAndShowYourMoveSection placed panels.
            if (!yourMoveType.activeSelf)
            {
                EnableYourMoveSection();
            }
            ShowMOTDPanel(motd);
        }
        else
        {
            // Without a MOTD, the panel is detached to the scene root and kept in motdPanel for
            // reuse.
            if (motdPanel != null)
            {
                motdPanel.transform.SetParent(null);
            }
        }
    }

    public bool ShouldShowMotdPanel
    {
        get
        {
            // Calls MatchOfTheDay.GetMOTD() on every read. The your-move section reads this
            // property for each panel it places, and CheckAndShowMotdPanel reads it again before
            // calling GetMOTD itself.
            bool shouldShowMotdPanel = false;

            if (Game.TotalTurnCount >= 0)
            {
                // MOTD and DOTD will be shown irrespective of your moves in the home screen.
                if (MatchOfTheDay.GetMOTD() != null)
                {
                    shouldShowMotdPanel = true;

                }
            }

            return shouldShowMotdPanel;
        }
    }

    /// <summary>
    /// The best-match section is always shown. Its header and canvas move to the end of
    /// panelContainer, and the shared list is refilled and shuffled when
    /// UIController.shuffleBestMatchList is set.
    /// </summary>
    protected void CheckAndShowBestMatchSection()
    {
        bestMatchType.transform.SetParent(panelContainer.transform, false);
        bestMatchType.transform.SetAsLastSibling();
        bestMatchType.SetActive(true);
        bestMatchCanvas.transform.SetParent(panelContainer.transform, false);
        bestMatchCanvas.transform.SetAsLastSibling();
        // Refills in place: the returned list is the same object as BestMatchScroll.BestMatchList,
        // so the assignment does not swap lists.
        BestMatchScroll.BestMatchList = CheckAndRefillBestMatchList(UIController.shuffleBestMatchList);

        // first best match and contacts priority list should be in sync
        if (ContactManager.instance.priorityContact == null) ContactManager.instance.ContactListSurfacing();
        bestMatchCanvas.SetActive(true);
        bestMatchContainer.SetActive(true);

        // The scroll view is told about the new item count only after BestMatchScroll reports it
        // is initialised; before that, only the list data changes.
        if (BestMatchScroll.initialisedScrollMainScreen)
        {
            bestMatchContainer.GetComponent<BestMatchScroll>().OnItemCountChangeRequested(BestMatchScroll.BestMatchList.Count, BestMatchScroll.BestMatchList);
            ResetBestMatchScrollPosition();
            UIController.instance.BestMatchContactsView(bestMatchContainer.GetComponent<BestMatchScroll>());
        }
    }

    private void ResetBestMatchScrollPosition()
    {
        // StartCoroutine cannot run on an inactive GameObject, so the reset is skipped while this
        // object is inactive. This handler is also attached to
        // BestMatchScroll.BestMatchScrollStart.
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(ResetBestMatchScroll());
        }
    }

    private IEnumerator ResetBestMatchScroll()
    {
        // Waits for the end of the frame so the scroll's own layout is finished, then pins the
        // pivot to the left-middle and leaves a 10-unit left offset.
        yield return new WaitForEndOfFrame();
        bestMatchContainer.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
        bestMatchContainer.GetComponent<RectTransform>().offsetMin = new Vector2(10, 0);
    }

    /// <summary>Lays the their-move section out again, so each expiring game shows in its own panel.</summary>
    public void ExpandExpiringGames()
    {
        CheckAndShowTheirMoveSection();
    }

    /// <summary>
    /// Same flow as the your-move section, with three differences: the games are sorted first,
    /// solo-play games are not removed, and the panel placed when i equals tm.Count - 1 loses its
    /// divider. ExpandExpiringGames also calls this outside PopulateMainList.
    /// </summary>
    protected void CheckAndShowTheirMoveSection()
    {
        if (theirMovePanelContainer == null)
        {
            return;
        }
        // Copied, so the sort below leaves the order of UIController's list untouched.
        List<MultiPlayerGame> tm = new List<MultiPlayerGame>(UIController.instance.GetTheirMoveList());
        showTypePanel = false;

        if (tm != null && tm.Count > 0)
        {
            theirMoveType.transform.SetParent(panelContainer.transform, false);
            theirMoveType.transform.SetAsLastSibling();
            theirMovePanelContainer.transform.SetParent(panelContainer.transform, false);

            theirMovePanelContainer.transform.localScale = Constants.VECTOR3_ONE;
            theirMovePanelContainer.transform.SetAsLastSibling();
            theirMovePanelContainer.SetActive(true);

            // Sorting by MultiPlayerGame.ModifiedCompareToDecreasing fixes the on-screen order,
            // because each placed panel is moved to the end of the container.
            tm.Sort(MultiPlayerGame.ModifiedCompareToDecreasing);
            int i = 0;

            foreach (MultiPlayerGame game in tm)
            {
                GameObject homePanel = null;
                HomePanelMap.TryGetValue(game.GameId, out homePanel);

                // Make new panel
                if (homePanel == null)
                {
                    if (!Game.BlockedRefids.Contains(game.GetOpponentRefId()))
                    {
                        gamePanelsToCreate.Add(game);
                    }
                }
                else
                {
                    TheirMovePanel panel = homePanel.GetComponent<TheirMovePanel>();
                    if (panel == null)
                    {
                        FixPanelPosition(homePanel);
                    }
                    else
                    {
                        if (Game.BlockedRefids.Contains(panel.OppRefId))
                        {
                            Destroy(homePanel);
                        }
                        else
                        {
                            showTypePanel = true;
                            // For example, with three placed panels the first two keep their
                            // divider and the third loses it.
                            if (i >= 0 && i == tm.Count - 1)
                            {
                                panel.CheckAndShowDivider(false);
                            }
                            else
                            {
                                panel.CheckAndShowDivider(true);
                            }

                            homePanel.transform.SetParent(theirMovePanelContainer.transform, false);
                            homePanel.SetActive(true);
                            homePanel.transform.SetAsLastSibling();
                            i++;
                        }
                    }
                }
            }

            if (showTypePanel)
            {
                theirMoveType.SetActive(true);
                theirMoveType.GetComponentInChildren<TMP_Text>().text = "THEIR MOVE: " + i.ToString();
            }
        }

        if (!showTypePanel)
        {
            theirMovePanelContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Same flow for UIController.cmpList into the completed container. There is no divider
    /// handling, and unlike the results section, a set Results flag does not send a panel to
    /// FixPanelPosition.
    /// </summary>
    protected virtual void CheckAndShowCompletedSection()
    {
        showTypePanel = false;
        // Works on a copy, so changes to UIController.cmpList during the loop do not break the
        // foreach.
        List<MultiPlayerGame> cmp = new List<MultiPlayerGame>(UIController.cmpList);
        if (cmp != null && cmp.Count > 0)
        {
            int i = 0;
            completedGameType.transform.SetParent(panelContainer.transform, false);
            completedGameType.transform.SetAsLastSibling();
            completedGamesPanelContainer.transform.SetParent(panelContainer.transform, false);

            completedGamesPanelContainer.transform.SetAsLastSibling();

            foreach (MultiPlayerGame game in cmp)
            {
                GameObject homePanel = null;
                HomePanelMap.TryGetValue(game.GameId, out homePanel);

                // Make new panel
                if (homePanel != null)
                {
                    CompletedGamePanel panel = homePanel.GetComponent<CompletedGamePanel>();
                    if (panel == null)
                    {
                        FixPanelPosition(homePanel);
                    }
                    else
                    {
                        if (Game.BlockedRefids.Contains(panel.oppRefId))
                        {
                            Destroy(homePanel);
                        }
                        else
                        {
                            showTypePanel = true;
                            homePanel.transform.SetParent(completedGamesPanelContainer.transform, false);
                            homePanel.SetActive(true);
                            homePanel.transform.SetAsLastSibling();
                            i++;
                        }
                    }
                }
                else
                {
                    if (!Game.BlockedRefids.Contains(game.GetOpponentRefId()))
                    {
                        gamePanelsToCreate.Add(game);
                    }
                }
            }

            if (showTypePanel)
            {
                completedGameType.SetActive(true);
            }
        }
    }

    protected void CheckAndShowButtonPanelSection()
    {
        // The button panel is always shown, between the best-match section and the their-move
        // section.
        buttonPanel.transform.SetParent(panelContainer.transform, false);
        buttonPanel.SetActive(true);
        buttonPanel.transform.SetAsLastSibling();
    }

    public void FixPanelPosition(GameObject g)
    {
        // Rebuilds a panel that does not belong where the section found it. It drops the map entry
        // for the panel's game, asks UIController to create the panel again, and deactivates the
        // old object without destroying it. Components are checked in the order YourMovePanel,
        // TheirMovePanel, CompletedGamePanelV2; any other panel is left unchanged.
        if (g != null)
        {
            YourMovePanel panel = g.GetComponent<YourMovePanel>();
            if (panel != null)
            {
                HomePanelMap.Remove(panel.selfGame.GameId);
                UIController.instance.UpdateMpGameList(panel.selfGame, false, false);
                g.SetActive(false);
            }
            else
            {
                TheirMovePanel tmPanel = g.GetComponent<TheirMovePanel>();
                if (tmPanel != null)
                {
                    HomePanelMap.Remove(tmPanel.selfGame.GameId);
                    UIController.instance.UpdateMpGameList(tmPanel.selfGame, false, false);
                    g.SetActive(false);
                }
                else
                {
                    CompletedGamePanelV2 cgPanel = g.GetComponent<CompletedGamePanelV2>();
                    if (cgPanel != null)
                    {
                        HomePanelMap.Remove(cgPanel.selfGame.GameId);
                        UIController.instance.UpdateGameAsCompleted(cgPanel.selfGame, false, false, false);
                        g.SetActive(false);
                    }
                }
            }
        }
    }

    public void CheckForSelfBestPanelAndFillNew()
    {
        // Forces a shuffled refill of the shared best-match list.
        BestMatchScroll.BestMatchList = CheckAndRefillBestMatchList(true);
    }

    public void UnpopulateMainList()
    {
        Logger.Log("Unpopulate main list Called from child class");
        // This function just removes the panels from the containers, instead of destroying them.
        GameObject childObj = null;
        // Walks the children from the last index down. Each child is deactivated and moved to the
        // scene root; the section fields and HomePanelMap keep them referenced for the next pass.
        int childCount = panelContainer.transform.childCount;

        while (childCount > 0)
        {
            childObj = panelContainer.transform.GetChild(childCount - 1).gameObject;
            if (childObj != null)
            {
                childObj.SetActive(false);
                childObj.transform.SetParent(null, false);
                childCount--;
            }
        }

        // The immediate rebuild makes panelContainer collapse in the same frame instead of waiting
        // for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(panelContainer.GetComponent<RectTransform>());
    }

    private void ToggleFbAndSmartBotButton()
    {
        // The smart-bot button is hidden on every call, whatever the login state.
        smartBotButton.gameObject.SetActive(false);
        if (!Util.IsFbLoggedIn())
        {
            fbButton.SetActive(true);
            fbButtonAlternate.SetActive(false);
            // Listeners are removed before adding, so repeated PostShow calls leave one handler on
            // the button.
            fbButton.GetComponent<Button>().onClick.RemoveAllListeners();
            fbButton.GetComponent<Button>().onClick.AddListener(FbConnectButtonClicked);
        }
        else
        {
            fbButton.SetActive(false);
            fbButtonAlternate.SetActive(true);
            fbButtonAlternate.GetComponent<Button>().onClick.RemoveAllListeners();
            fbButtonAlternate.GetComponent<Button>().onClick.AddListener(ShowFriendListScreenFromMain);
            fbButtonAlternate.GetComponent<Button>().GetComponentInChildren<TMP_Text>().text = "FACEBOOK\nFRIENDS";
        }
    }

    public void FbConnectButtonClicked()
    {
        // Offline, only the notice is shown: no tap sound, no tracking and no login attempt.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        SoundController.data.playTap();

        // Tracks the footer Facebook-connect click before starting the Facebook login.
        Track.TrackCounter("main", "footer", "game", "fb_connect", "", "", "", "", "");

        FaceBookInitializer.Instance.Login();
    }

    public void ShowFriendListScreenFromMain()
    {
        // Same offline guard as the connect button; online, it plays the tap, tracks and opens the
        // friends screen.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        SoundController.data.playTap();

        Track.TrackCounter("main", "footer", "game", "friends", "", "", "", "", "");

        ShowFriendListScreen();
    }

    public void ShowFriendListScreenFromFloating()
    {
        // Shared entry point for the floating button, differing only in the fromFloating flag
        // passed to ShowFriendsScreen.
        ShowFriendListScreen(true);
    }

    public void ShowFriendListScreen(bool fromFloating = false)
    {
        UIController.instance.ShowFriendsScreen(false, fromFloating, true);
    }

    public void SmartBotClick()
    {
        // Hides the keyboard before starting a bot game with the source tag "solo".
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();

        Track.TrackCounter("main", "footer", "game", "solo", "", "", "", "", "");

        UIController.instance.CreateNewBotGame("", "", false, false, "solo", "");
    }

    public void RandomOpponentClick(bool fromFtue = false)
    {
        // The tap sound plays before the internet check. Offline shows a notice, a due contacts
        // popup takes precedence, and only otherwise does the random game start.
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else if (UIController.instance.CheckForContactsPopup())
        {
            UIController.instance.ShowContactPopup();
        }
        else
            StartRandomOpponentGame(fromFtue);
    }

    public void StartRandomOpponentGame(bool fromFtue = false)
    {
        // Checks internet again because this method can also be called directly, not only from
        // RandomOpponentClick.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("main", "footer", "game", "random_opponent", "", "", "", "", "");
            // The first random game started from the FTUE fires both an Adjust event and a
            // Firebase event named "first_random".
            if (fromFtue)
            {
                Util.fireAdjustEvent("ADJUST_EVENT_TOKEN", "first_random");
                Library.FirebaseEvents.FireFirebaseEvent("first_random");
            }

            // During FTUE, the mid-resume key is removed before the FTUE step is tracked, so a
            // later launch does not resume the FTUE mid-flow.
            if (FTUE.Ftue)
            {
                PlayerPrefs.DeleteKey("FTUE_MID_RESUME");
                PlayerPrefs.Save();
                Track.TrackCounter("ftue", "ftue_7", "random_opponent", "", "", "", "", "", "");
                PlayerPrefs.Save();
            }
            // Starts the random game with "best_match" as its type and "main" as its source.
            UIController.instance.StartRandomGame("best_match", "main", false, fromFtue, "random_opponent", "main");
        }
    }

    public void SmartMatchClick()
    {
        // Offline shows the notice; online starts a random game of type "create_plus".
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
            UIController.instance.StartRandomGame("create_plus", "", true);
    }

    public void SoloPlayClick()
    {
        // Starts a bot game of type "create_plus" with the solo flag and a final argument of 0.
        UIController.instance.CreateNewBotGame("create_plus", "", false, true, "", "", 0);
    }

    public void ContinueGame(MultiPlayerGame mObj)
    {
        // Offline, the notice is shown and only a bot game whose opponent refid is "%BOT%"
        // continues; every other game stops here.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            if (!mObj.Bot || mObj.GetOpponentRefId() != "%BOT%")
            {
                return;
            }
        }

        UIController.instance.ContinueGame(mObj);

        // Continuing any game while FTUE is on ends the FTUE: both flags are cleared and FTUE=1 is
        // persisted.
        if (FTUE.Ftue)
        {
            Track.TrackCounter("ftue", "ftue_11", "play", "", "", "", "", "", "");

            FTUE.Ftue = false;

            FTUE.FtueStarted = false;

            PlayerPrefs.SetInt("FTUE", 1);

            PlayerPrefs.Save();
        }
    }

    public void Rematch(MultiPlayerGame mObj)
    {
        // Offline handling matches ContinueGame: only a "%BOT%" bot game goes on to the checks
        // below.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");

            if (!mObj.Bot || mObj.GetOpponentRefId() != "%BOT%")
            {
                return;
            }
        }

        // When the opponent's surfacing is blocked, a "Maxed out" popup and its view tracking
        // replace the rematch.
        if (Game.BlockUserSurfacing(mObj.GetOpponentRefId()))
        {
            PSScreenManager.ShowPopup<ConfirmationInfoPopup>();
            // msg and rid should not be an issue here, because it will never be spewed when blockUserSuraceing is true

            ConfirmationInfoPopup.instance.Show("Maxed out", "Wow! This player has reached maximum limit on number of games. They cannot be challenged until they finish one. Try challenging another friend.", "", "Okay", null, ConfirmationInfoPopup.instance.OkayClicked, "maxed_games");
            Track.TrackCounter("dialog", "", "", "maxed_games", "view", "", "", "", "");
            return;
        }

        // Tracking reports the opponent: Player2 when this user is Player1, otherwise Player1.
        if (UserWrapper.SyncId == mObj.Player1RefId)
        {
            Track.TrackCounter("main", "footer", "game", "rematch", "", FriendsDataManager.TypeOfFriend(mObj.Player2RefId), mObj.Player2RefId, "", "");
        }
        else
        {
            Track.TrackCounter("main", "footer", "game", "rematch", "", FriendsDataManager.TypeOfFriend(mObj.Player1RefId), mObj.Player1RefId, "", "");
        }
        UIController.instance.RematchButtonClicked(mObj);
    }

    public void UpdateTimeForPanels()
    {
        // Refreshes elapsed time on every live mapped panel that has a YourMovePanel or
        // TheirMovePanel; other panels are skipped.
        foreach (KeyValuePair<string, GameObject> entry in HomePanelMap)
        {
            string gameId = entry.Key;
            GameObject homePanel = entry.Value;

            // Destroyed panels read as null in Unity, so stale map entries are skipped.
            if (homePanel == null)
            {
                // Issue with gameover where the panel was null
                continue;
            }
            YourMovePanel panel = homePanel.GetComponent<YourMovePanel>();
            if (panel != null)
            {
                panel.UpdateLapsedTime();
            }
            TheirMovePanel tmpanel = homePanel.GetComponent<TheirMovePanel>();
            if (tmpanel != null)
            {
                tmpanel.UpdateLapsedTime();
            }
        }
    }

    public virtual void PanelMaker()
    {
        // Destroys every mapped panel and creates fresh section containers and panels from
        // UIController's lists, skipping empty lists, then lays them out. Results are made before
        // completed games, so MakeCompletedGamesPanel sees the already trimmed grList.
        Logger.Log("Panel maker called from super class");
        // Destroy all panels created and repopulate them from the lists of the datamanager.

        foreach (KeyValuePair<string, GameObject> entry in HomePanelMap)
        {
            if (entry.Value != null)
            {
                // Unparented before Destroy because Destroy only takes effect at the end of the
                // frame; detaching takes the object out of layouts at once. The map keys stay and
                // are overwritten by the Make methods.
                entry.Value.transform.SetParent(null);
                Destroy(entry.Value);
            }
        }



        // Panels are created only for non-empty lists.
        if (UIController.grList.Count > 0)
        {
            MakeGameResultsPanel();
        }

        if (UIController.ymList.Count > 0)
        {
            MakeYourMovePanels();
        }

        // The best-match header and container are switched on whatever the state of the game
        // lists.
        bestMatchType.SetActive(true);
        bestMatchContainer.SetActive(true);

        if (UIController.tmList.Count > 0)
        {
            MakeTheirMovePanels();
        }

        if (UIController.cmpList.Count > 0)
        {
            MakeCompletedGamesPanel();
        }

        // Layout happens only if PostShow has already run and login has completed; otherwise the
        // new panels wait, parented under their containers, for the next repopulation.
        RepopulateMainList();
        UpdateTimeForPanels();
        UIController.instance.CheckAndMoveResultPanelsToCompleted();
    }

    public void MakeYourMovePanels()
    {
        // Replaces the your-move container with a fresh clone under panelContainer. Each game gets
        // a new panel, even if one was already mapped for its id.
        yourMovePanelContainer = Instantiate(mpGameContainerPrefab, panelContainer.transform);
        yourMovePanelContainer.transform.localScale = Constants.VECTOR3_ONE;
        yourMovePanelContainer.transform.SetAsLastSibling();

        foreach (MultiPlayerGame g in UIController.ymList)
        {
            GameObject newYmPanel = Instantiate(YourMovePanelPrefab, yourMovePanelContainer.transform);
            newYmPanel.transform.SetAsLastSibling();
            // An existing key is overwritten rather than added, because Dictionary.Add throws for
            // a duplicate key.
            if (HomePanelMap.ContainsKey(g.GameId))
            {
                HomePanelMap[g.GameId] = newYmPanel;
            }
            else
            {
                HomePanelMap.Add(g.GameId, newYmPanel); // keeping a copy of all active home screen panels
            }

            // selfGame is set on the GamePanel component before init, and ContinueGame is passed
            // as the panel's delegate.
            GamePanel panel = newYmPanel.GetComponent<GamePanel>();
            panel.selfGame = g;

            YourMovePanel ym = newYmPanel.GetComponent<YourMovePanel>() as YourMovePanel;
            ym.init(g, new BasicMovePanel.delegateFunction(ContinueGame));
        }
    }

    public void MakeTheirMovePanels()
    {
        // Same flow as MakeYourMovePanels for their-move games. These panels are not moved to the
        // end of the container one by one.
        theirMovePanelContainer = Instantiate(mpGameContainerPrefab, panelContainer.transform);
        theirMovePanelContainer.transform.localScale = Constants.VECTOR3_ONE;
        theirMovePanelContainer.transform.SetAsLastSibling();

        foreach (MultiPlayerGame g in UIController.tmList)
        {
            GameObject newTmPanel = Instantiate(TheirMovePanelPrefab, theirMovePanelContainer.transform);
            if (HomePanelMap.ContainsKey(g.GameId))
            {
                HomePanelMap[g.GameId] = newTmPanel;
            }
            else
            {
                HomePanelMap.Add(g.GameId, newTmPanel); // keeping a copy of all active home screen panels
            }

            GamePanel panel = newTmPanel.GetComponent<GamePanel>();
            panel.selfGame = g;

            TheirMovePanel tm = newTmPanel.GetComponent<TheirMovePanel>() as TheirMovePanel;
            tm.init(g, new BasicMovePanel.delegateFunction(ContinueGame));
        }
    }

    public virtual void MakeGameResultsPanel()
    {
        // Trims the shared grList to its last five entries by removing from the front; for
        // example, eight entries lose the first three.
        if (UIController.grList.Count > 5)
        {
            int deleteElements = UIController.grList.Count - 5;
            UIController.grList.RemoveRange(0, deleteElements);
        }

        // The results container is placed last among panelContainer's children at the time of
        // creation; RepopulateMainList later moves the result panels straight into panelContainer.
        resultsPanelContainer = Instantiate(mpGameContainerPrefab, panelContainer.transform);
        resultsPanelContainer.transform.localScale = Constants.VECTOR3_ONE;
        resultsPanelContainer.transform.SetAsLastSibling();

        foreach (MultiPlayerGame g in UIController.grList)
        {
            GameObject newResultsPanel = Instantiate(CompletedGamePrefab, resultsPanelContainer.transform);
            if (HomePanelMap.ContainsKey(g.GameId))
            {
                HomePanelMap[g.GameId] = newResultsPanel;
            }
            else
            {
                HomePanelMap.Add(g.GameId, newResultsPanel); // keeping a copy of all active home screen panels
            }

            GamePanel panel = newResultsPanel.GetComponent<GamePanel>();
            panel.selfGame = g;

            CompletedGamePanel cg = newResultsPanel.GetComponent<CompletedGamePanel>() as CompletedGamePanel;
            // Result panels get Rematch as their rematch callback, in addition to ContinueGame
            // passed to init.
            cg.rematchCallback = new BasicMovePanel.delegateFunction(Rematch);
            cg.init(g, new BasicMovePanel.delegateFunction(ContinueGame));
        }
    }

    public virtual void MakeCompletedGamesPanel()
    {
        // Caps results plus completed games at ten by removing from the front of cmpList only. For
        // example, 4 results and 9 completed games give 13, so 3 are removed and 6 stay. With
        // grList already cut to at most five, the removal count stays below cmpList's size.
        if (UIController.grList.Count + UIController.cmpList.Count > 10)
        {
            int deleteElements = UIController.grList.Count + UIController.cmpList.Count - 10;
            UIController.cmpList.RemoveRange(0, deleteElements);
        }

        // Sorted after the trim, so the trim removes by the list's previous order and the panels
        // follow the sorted order.
        UIController.cmpList.Sort(MultiPlayerGame.CompareToDecreasing);

        completedGamesPanelContainer = Instantiate(mpGameContainerPrefab, panelContainer.transform);
        completedGamesPanelContainer.transform.localScale = Constants.VECTOR3_ONE;
        completedGamesPanelContainer.transform.SetAsLastSibling();

        foreach (MultiPlayerGame g in UIController.cmpList)
        {
            GameObject newCompletedGamePanel = Instantiate(CompletedGamePrefab, completedGamesPanelContainer.transform);
            if (HomePanelMap.ContainsKey(g.GameId))
            {
                HomePanelMap[g.GameId] = newCompletedGamePanel;
            }
            else
            {
                HomePanelMap.Add(g.GameId, newCompletedGamePanel); // keeping a copy of all active home screen panels
            }

            GamePanel panel = newCompletedGamePanel.GetComponent<GamePanel>();
            panel.selfGame = g;

            CompletedGamePanel cg = newCompletedGamePanel.GetComponent<CompletedGamePanel>() as CompletedGamePanel;
            cg.rematchCallback = new BasicMovePanel.delegateFunction(Rematch);
            cg.init(g, new BasicMovePanel.delegateFunction(ContinueGame));
        }
    }

    public void FillMissingBestMatchList(JSONObject inputList)
    {
        // Replacement candidates must not be opponents of any game in mlGameList.
        HashSet<string> ridSet = new HashSet<string>();

        for (int i = 0; i < UIController.instance.mlGameList.Count; i++)
        {
            ridSet.Add(UIController.instance.mlGameList[i].GetOpponentRefId());
        }

        // Reads the static bestMatchPanels list, which must be non-null.
        if (bestMatchPanels.Count > 0)
        {
            string nextPlayerRid = "";
            HashSet<string> currentBestMatchPanelsRid = new HashSet<string>();
            for (int j = 0; j < bestMatchPanels.Count; j++)
            {
                currentBestMatchPanelsRid.Add(bestMatchPanels[j].GetComponent<BestMatchPanel>().Info.refId);
            }

            // Only inactive panels are refilled. The choice depends on the friend type of the
            // player the panel held before.
            for (int i = 0; i < bestMatchPanels.Count; i++)
            {
                GameObject panel = bestMatchPanels[i];
                if (panel.activeSelf == false)
                { // came to the inactive panel to replace

                    BestMatchPanel bestMatchPanel = panel.GetComponent<BestMatchPanel>();
                    if (bestMatchPanel != null)
                    {
                        nextPlayerRid = bestMatchPanel.Info.refId;
                    }
                    string type = FriendsDataManager.TypeOfFriend(nextPlayerRid);
                    JSONObject obj = new JSONObject();

                    // Multi-bot slot: takes the first bot of indices 0 to 55 that is not shown and
                    // has no game in mlGameList.
                    if (FriendsDataManager.CheckIfFriendTypeMultiBot(type))
                    {
                        for (int j = 0; j < 56; j++)
                        { // some bot which is not there in the active list
                            Dictionary<string, string> info = Constants.GET_BOT_INFO(j);
                            string rid = info["refid"];
                            if (!currentBestMatchPanelsRid.Contains(rid) && !ridSet.Contains(rid))
                            {
                                obj.AddField("n", info["name"]);
                                obj.AddField("fb", info["pic"]);
                                obj.AddField("r", info["refid"]);
                                break;
                            }
                        }
                    }
                    else if (type == "friends")
                    {
                        for (int j = 0; j < FriendsDataManager.fbPlayingFriends.Count; j++)
                        { // some fb that's not there in active list
                            string rid = FriendsDataManager.fbPlayingFriends[j];
                            if (!currentBestMatchPanelsRid.Contains(rid) && !ridSet.Contains(rid))
                            {
                                ProfileData data = ProfileManager.GetProfileData(rid);
                                if (data == null)
                                {
                                    continue;
                                }

                                obj.AddField("n", data.Name);
                                obj.AddField("fb", data.FbId);
                                obj.AddField("r", data.RefId);
                                break;
                            }
                        }
                    }

                    // The server's random list is used when the old type is "random_opponent" or
                    // no bot or friend was found. obj then refers to the list's own JSONObject.
                    if (type == "random_opponent" || !obj.HasField("n"))
                    {
                        // both of the above conditions failed
                        for (int j = 0; j < inputList.list.Count; j++)
                        { // any random player
                            string rid = inputList.list[j].GetField("r").str;
                            if (!currentBestMatchPanelsRid.Contains(rid) && !ridSet.Contains(rid))
                            {
                                obj = inputList.list[j];
                                break;
                            }
                        }
                    }

                    // Last resort: the first bot not currently shown, this time ignoring the
                    // open-game set.
                    if (!obj.HasField("n"))
                    { // if all the active random players were already there. This is an improbable condition.
                        for (int j = 0; j < 56; j++)
                        { // bot random list
                            Dictionary<string, string> info = Constants.GET_BOT_INFO(j);
                            string rid = info["refid"];
                            if (!currentBestMatchPanelsRid.Contains(rid))
                            {
                                obj.AddField("n", info["name"]);
                                obj.AddField("fb", info["pic"]);
                                obj.AddField("r", info["refid"]);
                                break;
                            }
                        }
                    }

                    // A panel is reinitialised only when a candidate was found; otherwise it keeps
                    // its old player and stays inactive.
                    if (obj.HasField("n"))
                    {
                        string name = obj.GetField("n").str;
                        string refId = obj.GetField("r").str;
                        string fbId = obj.GetField("fb").str;

                        Library.PlayerInfo p = new Library.PlayerInfo(name, fbId, refId);

                        if (bestMatchPanel != null)
                        {
                            bestMatchPanel.Info = p;

                        }
                        bestMatchPanel.init(false);
                        // The chosen refid is recorded so the next inactive panel in this loop
                        // gets a different player.
                        currentBestMatchPanelsRid.Add(obj.GetField("r").str); //to save from getting same thing again
                    }
                }
            }
        }
    }

    private void GetSessionAndViewCount()
    {
        // Game.CheckForSession runs before the VIEW count is bumped.
        Game.CheckForSession();

        // VIEW counts the PostShows outside FTUE that reach this point, starting at 1;
        // hasSeenQuestIntro reads it.
        if (PlayerPrefs.HasKey("VIEW"))
        {
            PlayerPrefs.SetInt("VIEW", PlayerPrefs.GetInt("VIEW") + 1);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.SetInt("VIEW", 1);
            PlayerPrefs.Save();
        }
    }

    public void updateOnlineStatus()
    {
        // Runs on ProfileManager.OnOnlineStatusChanged, at the end of PopulateMainList and from
        // InitScreen; every live mapped panel with a GamePanel re-evaluates its online indicator.
        GamePanel panel = null;
        foreach (KeyValuePair<string, GameObject> entry in HomePanelMap)
        {
            if (entry.Value != null)
            {
                panel = entry.Value.GetComponent<GamePanel>();
                if (panel != null)
                {
                    panel.checkAndShowOnline();
                }
            }
        }
    }

    public void resetUnreadCountForPanels(string oppRefId)
    {
        // Called through ResetUnreadCountForPanelEvent. For each your-move and their-move game
        // against oppRefId with a live panel of the matching type, the chat icon is re-evaluated.
        // TryGetValue writes null for a missing key, so the reused variable never carries a panel
        // over from an earlier game.
        GameObject panel = null;
        if (UIController.ymList.Count > 0)
        {
            foreach (MultiPlayerGame g in UIController.ymList)
            {
                HomePanelMap.TryGetValue(g.GameId, out panel);
                if (g.GetOpponentRefId() == oppRefId && panel != null && panel.GetComponent<YourMovePanel>() != null)
                {
                    panel.GetComponent<YourMovePanel>().CheckAndShowChatIcon();
                }
            }
        }

        if (UIController.tmList.Count > 0)
        {
            foreach (MultiPlayerGame g in UIController.tmList)
            {
                HomePanelMap.TryGetValue(g.GameId, out panel);
                if (g.GetOpponentRefId() == oppRefId && panel != null && panel.GetComponent<TheirMovePanel>() != null)
                {
                    panel.GetComponent<TheirMovePanel>().CheckAndShowChatIcon();
                }
            }
        }
    }

    public void updateNudgeButtonForTheirMovePanels(string oppRefId)
    {
        // Re-evaluates the nudge state only on their-move panels whose game's opponent is
        // oppRefId.
        List<MultiPlayerGame> theirMoveList = UIController.instance.GetTheirMoveList();
        int count = theirMoveList.Count;
        TheirMovePanel panel = null;
        for (int i = 0; i < count; i++)
        {
            GameObject homePanel = null;
            HomePanelMap.TryGetValue(theirMoveList[i].GameId, out homePanel);
            if (homePanel != null)
            {
                panel = homePanel.GetComponent<TheirMovePanel>();
                if (panel != null && panel.selfGame.GetOpponentRefId() == oppRefId)
                {
                    panel.updateNudgeStatus();
                }
            }
        }
    }

    private bool hasSeenQuestIntro()
    {
        // Returns false only when QUEST_INTRO is missing and the VIEW count is even. A missing
        // VIEW reads as 0, which is even. For example, VIEW 4 gives false and VIEW 5 gives true.
        if (!PlayerPrefs.HasKey("QUEST_INTRO"))
        {
            int views = PlayerPrefs.GetInt("VIEW");
            if (views % 2 == 0)
            {
                return false;
            }
        }
        return true;
    }

    private bool hasClickedQuestPanelOnce()
    {
        // A missing QUEST_PANEL_CLICKED reads as 0, which gives false.
        int isClicked = PlayerPrefs.GetInt("QUEST_PANEL_CLICKED");
        if (isClicked > 0)
        {
            return true;
        }

        return false;
    }

    public void UpdateGamePanelReference(string oldGameId, string newGameId)
    {
        // Moves the panel from the old id key to the new one. If the new id is already mapped, the
        // old entry is still removed and the existing mapping kept; a missing old id changes
        // nothing.
        if (HomePanelMap.ContainsKey(oldGameId))
        {
            GameObject panel;
            HomePanelMap.TryGetValue(oldGameId, out panel);
            HomePanelMap.Remove(oldGameId);
            if (!HomePanelMap.ContainsKey(newGameId))
            {
                HomePanelMap.Add(newGameId, panel);
            }
        }
    }

    public void CheckAndDisableTypePanels()
    {
        // Headers are only ever turned off here, never on; the section builders turn them on.
        if (UIController.instance.GetYourMoveList().Count == 0)
        {
            yourMoveType.SetActive(false);
        }

        if (UIController.instance.GetTheirMoveList().Count == 0)
        {
            theirMoveType.SetActive(false);
        }
    }

    public static int CompareToDecreasing(GameObject panel1, GameObject panel2)
    {
        // Null inputs return -1 instead of throwing.
        if (panel1 == null || panel2 == null)
        {
            return -1;
        }

        // Newest LastPlayed first. For example, 200 against 100 gives CompareTo 1, negated to -1,
        // so panel1 sorts first. Both objects need a TheirMovePanel.
        long lastPlayed1 = panel1.GetComponent<TheirMovePanel>().selfGame.LastPlayed;
        long lastPlayed2 = panel2.GetComponent<TheirMovePanel>().selfGame.LastPlayed;
        return -1 * lastPlayed1.CompareTo(lastPlayed2);
    }

    protected void CheckAndShowCarouselPanel()
    {
        // Runs on GameEvents.OnUpdateCarouselSection and at the start of each repopulation.
        bool showInvitePanel = false;
        bool showQuestPanel = false;
        bool showWotdPanel = false;
        // The invite slide appears after more than 10 total turns, so exactly 10 does not qualify.
        if (Game.TotalTurnCount > 10)
        {
            showInvitePanel = true;
        }
        if ((WOTDManager.Wotd != null) && !string.IsNullOrEmpty(WOTDManager.Wotd.Wotd))
        {
            showWotdPanel = true;
        }
        if (Quests.IsQuestCenterActive && (WeeklyQuests.CurrentQuest != null) && WeeklyQuests.questProgressLoaded)
        {
            showQuestPanel = true;
        }

        // The carousel is hidden when no slide applies; otherwise HomeCarousel gets all three
        // flags.
        if (showInvitePanel
            || showQuestPanel
            || showWotdPanel
            )
            ShowCarousel(showInvitePanel, showQuestPanel, showWotdPanel);
        else
            HideCarousel();
    }

    private void ShowCarousel(bool showInvitePanel, bool showQuestPanel, bool showWotdPanel)
    {
        // Without a carouselPanel reference, both showing and hiding do nothing.
        if (carouselPanel != null)
        {
            carouselPanel.SetActive(true);
            carouselPanel.GetComponent<HomeCarousel>().Initialize(showInvitePanel, showQuestPanel, showWotdPanel);
        }
    }

    public void HideCarousel()
    {
        if (carouselPanel != null)
        {
            carouselPanel.SetActive(false);
        }
    }

    public void Back()
    {
        // Closes the first visible overlay in this order; when none is open, the back press has no
        // effect.
        if (QuestDescription.instance != null && QuestDescription.instance.Screen.activeSelf)
        {
            QuestDescription.instance.DismissQuestDescPopup();
        }
        else if (RatePopupV2.screen != null && RatePopupV2.screen.activeSelf)
        {
            RatePopupV2.instance.CloseClicked();
        }
        else if (BroadcastController.instance != null && BroadcastController.instance.broadcastFtue != null && BroadcastController.instance.broadcastFtue.activeSelf)
        {
            BroadcastController.instance.HideBroadcastFtue();
        }
        else if (BroadcastController.instance != null && BroadcastController.instance.BroadcastScrollPanel != null && BroadcastController.instance.BroadcastScrollPanel.activeSelf)
        {
            BroadcastController.instance.BroadcastScrollPanel.GetComponent<BroadcastPanel>().Hide();
        }
        else if (ReturningPlayer.instance != null && ReturningPlayer.instance.gameObject.activeSelf)
        {
            ReturningPlayer.instance.Hide();
        }
        else if ((HowToPlay.instance != null && HowToPlay.instance.Screen.activeSelf) || (HowToPlayV3.instance != null && HowToPlayV3.instance.screen.activeSelf) || (HowToPlayV4.instance != null && HowToPlayV4.instance.Screen.activeSelf))
        {
            // The skip goes to the first non-null instance in the order HowToPlay, V3, V4, checked
            // independently of which one is active.
            if (HowToPlay.instance != null)
            {
                HowToPlay.instance.FtueSkipButtonClicked();
            }
            else if (HowToPlayV3.instance != null)
            {
                HowToPlayV3.instance.FtueSkipButtonClicked();
            }
            else
            {
                HowToPlayV4.instance.SkipClicked();
            }
        }
        else if (ConfirmationInfoPopup.instance != null && ConfirmationInfoPopup.screen.activeSelf)
        {
            ConfirmationInfoPopup.instance.Hide();
        }
        else if (SettingsPanel.instance != null && SettingsPanel.screen.activeSelf)
        {
            SettingsPanel.instance.Close();
        }
        else if (BroadcastController.instance.broadcastFtue != null && BroadcastController.instance.broadcastFtue.activeSelf)
        {
            BroadcastController.instance.HideBroadcastFtue();
        }
        else if (RerollPopup.instance != null && RerollPopup.instance.Screen.activeSelf)
        {
            RerollPopup.instance.CloseButtonClicked();
        }
    }

    // variant of CheckAndRefillBestMatchList to replace bestmatch tiles and bestmatch scroll.
    // only works with main list.
    // conditions to fill --> has opponent, game to open is in games list
    private static List<JSONObject> FillMissingBestMatchListNew(HashSet<string> ridSet, JSONObject inputList = null)
    {
        // bmlist is the shared list itself, so replacements are written straight into
        // BestMatchScroll.BestMatchList and the returned reference is that same list.
        List<JSONObject> bmlist = BestMatchScroll.BestMatchList;
        JSONObject player = null;
        string pRid = "";
        int count = bmlist.Count;
        for (int i = 0; i < count; i++)
        {
            player = bmlist[i];
            pRid = player.GetField("r").str;
            if (ridSet.Contains(pRid))
            {
                bmlist[i] = FindNewPlayerForBestMatch(player);
            }
        }
        return bmlist;
    }

    // conditions to check: has no open game with them || should not be blocked
    public static List<JSONObject> CheckAndRefillBestMatchList(bool shuffleList = true)
    {
        // Marks entries whose refid has an open game or blocked surfacing and replaces them in
        // place when any are found. Either way the result is the shared list object, so shuffling
        // reorders BestMatchScroll.BestMatchList itself.
        bool canSwitch = false;
        HashSet<string> ridSet = new HashSet<string>();
        List<JSONObject> newList = new List<JSONObject>();

        List<JSONObject> bmList = BestMatchScroll.BestMatchList;
        int listSize = bmList.Count;
        JSONObject player = null;

        // An empty list is returned as it is, or shuffled if asked, with no refill.
        if (listSize > 0)
        {
            for (int j = 0; j < listSize; j++)
            {
                player = bmList[j];
                if (UIController.instance.openGameRidMap.Contains(player.GetField("r").str) || Game.BlockUserSurfacing(player.GetField("r").str))
                {
                    ridSet.Add(player.GetField("r").str);
                }
            }

            if (ridSet.Count > 0)
            {
                canSwitch = true;
            }
        }

        if (canSwitch)
        {
            newList = FillMissingBestMatchListNew(ridSet);
        }
        else
        {
            newList = bmList;
        }

        // PSUtil.Shuffle works on newList in place, and newList is the shared list.
        if (shuffleList)
        {
            PSUtil.Shuffle<JSONObject>(newList);
        }

        return newList;
    }

    // Keeping a similar logic to FillMissingBestMatchList
    // priority is given to already visible players
    // changes the same active list and gives the list over!
    private static JSONObject FindNewPlayerForBestMatch(JSONObject oldPlayer)
    {

        // nextPlayer starts as oldPlayer itself. The bot and friend cases call SetField on it,
        // which changes the entry already in the list, while the random cases swap in a reference
        // to the server list's object.
        JSONObject nextPlayer = oldPlayer;
        string currentRid = oldPlayer.GetField("r").str;
        string nextPlayerRid = nextPlayer.GetField("r").str;
        string type = FriendsDataManager.TypeOfFriend(nextPlayerRid);
        // Uses randomPlayersFromServer.list directly, so that list must be non-null.
        List<JSONObject> randomList = UIController.instance.randomPlayersFromServer.list;
        int randomListCount = randomList.Count;
        int botCount = 56;

        // Refids shown now, including the one being replaced.
        HashSet<string> visiblePanelRids = new HashSet<string>();
        int panelCount = BestMatchScroll.BestMatchList.Count;
        for (int j = 0; j < panelCount; j++)
        {
            JSONObject oldPanel = BestMatchScroll.BestMatchList[j];
            visiblePanelRids.Add(oldPanel.GetField("r").str);
        }

        string newRid;
        // A candidate must differ from the current refid, not be shown, have no open game and not
        // be blocked; bots must also not be "%BOT%". The "random" case and the default case behave
        // the same.
        switch (type)
        {
            case "multi_bot":
                for (int j = 0; j < botCount; j++)
                { // some bot which is not there in the active list
                    Dictionary<string, string> info = Constants.GET_BOT_INFO(j);
                    string botRid = info["refid"];
                    if (!nextPlayerRid.Equals(botRid) && !visiblePanelRids.Contains(botRid) && !UIController.instance.openGameRidMap.Contains(botRid) && !Game.BlockUserSurfacing(botRid) && botRid != "%BOT%")
                    {
                        nextPlayer.SetField("n", info["name"]);
                        nextPlayer.SetField("fb", info["pic"]);
                        nextPlayer.SetField("r", info["refid"]);
                        break;
                    }
                }
                break;

            case "friends":
                for (int j = 0; j < FriendsDataManager.fbPlayingFriends.Count; j++)
                { // some fb that's not there in active list
                    string fbRid = FriendsDataManager.fbPlayingFriends[j];
                    if (!nextPlayerRid.Equals(fbRid) && !visiblePanelRids.Contains(fbRid) && !UIController.instance.openGameRidMap.Contains(fbRid) && !Game.BlockUserSurfacing(fbRid))
                    {
                        ProfileData data = ProfileManager.GetProfileData(fbRid);
                        if (data == null)
                        {
                            continue;
                        }

                        nextPlayer.SetField("n", data.Name);
                        nextPlayer.SetField("fb", data.FbId);
                        nextPlayer.SetField("r", data.RefId);
                        break;
                    }
                }
                break;

            case "random":
                for (int j = 0; j < randomListCount; j++)
                { // any random player
                    newRid = randomList[j].GetField("r").str;
                    if (!nextPlayerRid.Equals(newRid) && !visiblePanelRids.Contains(newRid) && !UIController.instance.openGameRidMap.Contains(newRid) && !Game.BlockUserSurfacing(newRid))
                    {
                        nextPlayer = randomList[j];
                        break;
                    }
                }
                break;

            default:
                for (int j = 0; j < randomListCount; j++)
                { // any random player
                    newRid = randomList[j].GetField("r").str;
                    if (!nextPlayerRid.Equals(newRid) && !visiblePanelRids.Contains(newRid) && !UIController.instance.openGameRidMap.Contains(newRid) && !Game.BlockUserSurfacing(newRid))
                    {
                        nextPlayer = randomList[j];
                        break;
                    }
                }
                break;
        }

        newRid = nextPlayer.GetField("r").str;
        // special case
        if (newRid == currentRid)
        {
            // Fallback when nothing changed the refid. The loop walks the random list from its
            // end, continuing on every miss, and only once it is exhausted walks the bots from
            // index 55 down with the same checks.
            randomListCount = randomList.Count;
            botCount = 56; // total number of bots

            // find "not best match back" by looping in reverse in random list
            while (newRid == currentRid)
            {
                if (randomListCount > 0)
                {
                    randomListCount--;
                    string randomRid = randomList[randomListCount].GetField("r").str;
                    if (!nextPlayerRid.Equals(randomRid) && !visiblePanelRids.Contains(randomRid) && !UIController.instance.openGameRidMap.Contains(randomRid) && !Game.BlockUserSurfacing(randomRid))
                    {
                        nextPlayer = randomList[randomListCount];
                        break;
                    }
                    else continue;
                }

                if (botCount > 0)
                {
                    botCount--;
                    Dictionary<string, string> info = Constants.GET_BOT_INFO(botCount);
                    string botRid = info["refid"];
                    if (!nextPlayerRid.Equals(botRid) && !visiblePanelRids.Contains(botRid) && !UIController.instance.openGameRidMap.Contains(botRid) && !Game.BlockUserSurfacing(botRid) && botRid != "%BOT%")
                    {
                        nextPlayer.SetField("n", info["name"]);
                        nextPlayer.SetField("fb", info["pic"]);
                        nextPlayer.SetField("r", info["refid"]);
                        break;
                    }
                    else continue;
                }

                // Reached only when both the random list and the bots are exhausted;
                // PSUtil.ThrowException is called and the loop ends, leaving the old player in
                // place.
                PSUtil.ThrowException("All bots have been blocked..");
                break;
            }
        }
        return nextPlayer;
    }

    private void SendMotdDebugTracking()
    {
        // Any source list that is null counts as 0 in the tracking call.
        int fbCount = 0;
        if (FriendsDataManager.fbPlayingFriends != null)
        {
            fbCount = FriendsDataManager.fbPlayingFriends.Count;
        }

        int mutualFriendCount = 0;
        if (FriendsDataManager.psMutualFriends != null)
        {
            mutualFriendCount = FriendsDataManager.psMutualFriends.Count;
        }

        int bestMatchCount = 0;
        if (UIController.instance.randomPlayersFromServer != null && UIController.instance.randomPlayersFromServer.list != null)
        {
            bestMatchCount = UIController.instance.randomPlayersFromServer.list.Count;
        }

        Track.TrackCounter("debug", "motd", fbCount.ToString(), mutualFriendCount.ToString(), bestMatchCount.ToString(), "", "", "", "");
    }

    protected void ShowMOTDPanel(MatchOfTheDay motd)
    {
        // Needs a non-empty RefId and Name. The panel is reused if it exists, otherwise
        // instantiated once, then placed last inside yourMovePanelContainer after the your-move
        // panels and initialised with the new MOTD. yourMovePanelContainer must be non-null at
        // this point.
        if (motd != null && !string.IsNullOrEmpty(motd.RefId) && !string.IsNullOrEmpty(motd.Name))
        {
            if (motdPanel != null)
            {
                motdPanel.SetActive(true);
            }
            else
            {
                motdPanel = Instantiate(MotdPanelPefab);
            }
            motdPanel.transform.SetParent(yourMovePanelContainer.transform, false);
            motdPanel.transform.localScale = Constants.VECTOR3_ONE;
            motdPanel.transform.SetAsLastSibling();
            motdPanel.GetComponent<MOTDPanel>().init(motd);
        }
    }

    public void RefreshLastPlayedInPanel(MultiPlayerGame mpGame)
    {
        // Only unfinished games with a live mapped panel are refreshed. A your-move panel takes
        // precedence and returns before the their-move check.
        if (!mpGame.GameOver)
        {
            if (HomePanelMap.ContainsKey(mpGame.GameId))
            {
                GameObject homePanel = HomePanelMap[mpGame.GameId];
                if (homePanel != null)
                {
                    YourMovePanel ym = homePanel.GetComponent<YourMovePanel>();
                    if (ym != null)
                    {
                        ym.UpdateLapsedTime();
                        return;
                    }

                    TheirMovePanel tm = homePanel.GetComponent<TheirMovePanel>();
                    if (tm != null)
                    {
                        tm.UpdateLapsedTime();
                    }
                }
            }
        }
    }

    protected void CheckAndShowMysteryBoxClaimPanel()
    {
        // The claim panel shows when any entry in Game.MysteryBoxList is positive. For example,
        // [0, 0, 2] shows it, while [0, 0] or an empty list hides it.
        int mBoxListSize = Game.MysteryBoxList.Count;
        int mbox = 0;
        bool show = false;
        for (int jj = 0; jj < mBoxListSize; jj++)
        {
            mbox = Game.MysteryBoxList[jj];
            if (mbox > 0)
            {
                show = true;
                break;
            }
            else
            {
                show = false;
            }
        }

        // When shown, the panel is placed last in panelContainer and re-initialised on every pass.
        if (show)
        {
            mysteryBoxClaimPanel.transform.SetParent(panelContainer.transform, false);
            mysteryBoxClaimPanel.transform.SetAsLastSibling();
            mysteryBoxClaimPanel.SetActive(true);
            mysteryBoxClaimPanel.GetComponent<MysteryBoxClaimPanel>().init();
        }
        else
        {
            mysteryBoxClaimPanel.SetActive(false);
        }
    }

    public static bool canShowMysteryBoxIntroPopup()
    {
        // Always returns false.
        return false;
    }

    private bool isAnyPopupActiveInAnimatingCanvas()
    {
        // "Popup active" here means any screen other than MpGameListV2 is the top base screen.
        return !PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2));
    }

    // can show "invite your loved ones to play WarZ" popup on homepage
    public static bool CheckAndShowInvitePopup()
    {
        // The invite popup schedule is kept in PlayerPrefs. The current timestamp is cast to int,
        // because the stored appear time is read with GetInt.
        int curTimestamp = (int)PSUtil.GetCurrentTimestamp();

        // First appearance: enough total turns and no appear time stored yet.
        if (Game.TotalTurnCount >= Runtime.InvitePopupFirstViewCount && !PlayerPrefs.HasKey("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP"))
        {
            return true;
        }

        if (PlayerPrefs.HasKey("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP"))
        {
            if (!PlayerPrefs.HasKey("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT"))
            {
                // The first call at or after the stored appear time only records the current
                // TotalTurnCount as a baseline and returns false.
                if (curTimestamp >= Convert.ToInt32(PlayerPrefs.GetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP")))
                {
                    PlayerPrefs.SetInt("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT", Game.TotalTurnCount);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                if (curTimestamp >= PlayerPrefs.GetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP"))
                {
                    int viewCountOfPopup = PlayerPrefs.GetInt("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT");

                    // For example, a baseline of 40 with InvitePopupConsecutiveViewCount 20 makes
                    // this true from 60 total turns on.
                    if (Game.TotalTurnCount >= (viewCountOfPopup + Runtime.InvitePopupConsecutiveViewCount))
                    {
                        return true;
                    }
                }
            }
        }

        PlayerPrefs.Save();
        return false;
    }

    private void CheckAndCreateGameForRUX()
    {
        // Scans the completed games in order and picks the first opponent whose profile synced
        // within 172800 s (48 hours). For example, a sync 30 hours ago qualifies and one 50 hours
        // ago does not.
        List<MultiPlayerGame> games = UIController.instance.compGameList;
        long currentTime = PSUtil.GetCurrentTimestamp();
        ProfileData p = null;

        if (games.Count > 0)
        {
            foreach (MultiPlayerGame g in games)
            {
                ProfileData tempP = ProfileManager.GetProfileData(g.GetOpponentRefId());
                if (tempP != null)
                {
                    if ((currentTime - tempP.LastSync) <= 172800)
                    {
                        p = tempP;
                        break;
                    }
                }
            }
        }

        // With such an opponent, a classic game is created and synced; otherwise a bot game is
        // requested from UIController.
        if (p != null)
        {
            MultiPlayerGame newGame = new MultiPlayerGame();
            newGame.CreateNewGame(p.RefId, p.FbId, p.Name, GRIDTYPE.CLASSIC);
            newGame.syncToServer(false, false);
        }
        else
        {
            MultiPlayerGame newGame = UIController.instance.SendRequestForBotGame();
        }
    }

    private void ShowMysteryBoxRewardInviteScreen()
    {
        // claimSingleBox becomes false when more than one GOLD box is held.
        int mysteryBoxCount = Game.MysteryBox.GetMysterBoxCount(MysteryBox.Mbox.GOLD);
        bool claimSingleBox = true;
        if (mysteryBoxCount > 1)
        {
            claimSingleBox = false;
        }
        // The callback is invoked once as the inviter reward and then cleared.
        onSuccessfullyInvitedPlayer(MysteryBox.Mbox.GOLD, claimSingleBox: claimSingleBox, inviterReward: true);
        onSuccessfullyInvitedPlayer = null;
    }

    public void InitScreen()
    {
        // Only refreshes the online indicators of the mapped panels.
        updateOnlineStatus();
    }

    public void UpdateGameListProfilePics()
    {
        // Runs on ProfileManager.OnProfilePicChanged. Your-move, their-move and completed panels
        // reload the opponent image; completed panels only do so when they carry
        // CompletedGamePanelV2.
        foreach (MultiPlayerGame g in UIController.instance.GetYourMoveList())
        {
            GameObject panel = null;
            HomePanelMap.TryGetValue(g.GameId, out panel);
            if (panel != null)
            {
                YourMovePanel ym = panel.GetComponent<YourMovePanel>();
                if (ym != null)
                {
                    ym.ReloadOpponentImage();
                }
            }
        }

        foreach (MultiPlayerGame g in UIController.instance.GetTheirMoveList())
        {
            GameObject panel = null;
            HomePanelMap.TryGetValue(g.GameId, out panel);
            if (panel != null)
            {
                TheirMovePanel tm = panel.GetComponent<TheirMovePanel>();
                if (tm != null)
                {
                    tm.ReloadOpponentImage();
                }
            }
        }

        foreach (MultiPlayerGame g in UIController.instance.compGameList)
        {
            GameObject panel = null;
            HomePanelMap.TryGetValue(g.GameId, out panel);
            if (panel != null)
            {
                CompletedGamePanelV2 cgm = panel.GetComponent<CompletedGamePanelV2>();
                if (cgm != null)
                {
                    cgm.ReloadOpponentImage();
                }
            }
        }
    }

    // christmas popup logic
    public static KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType> CanShowChristmasPopup()
    {
        // Too few turns or the experiment off yields (false, NONE) without checking any dates.
        if (Game.TotalTurnCount < Runtime.UnlockTurnCountTheme || Experiments.ChristmasTheme == 0)
        {
            return new KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType>(false, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.NONE);
        }

        // The phases use server time, not device time.
        long curTimestamp = Game.ServerTime;
        KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType> popupShownKvp = new KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType>(false, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.NONE);

        // Phases: BUY before the free period starts, FREE_CLAIM inside the free window if not yet
        // claimed, FREE_CLAIM_EXPIRED once a claimed free period is over. Each needs that type
        // unseen and the theme not purchased, and the first match wins.
        if (!LocalSessionDataManager.ContainsInChristmasPopupSeenList(ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.BUY) && (curTimestamp < Runtime.ChristmasThemeFreeStartTime) && !LocalSessionDataManager.IsChristmasThemePurchased())
        {
            popupShownKvp = new KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType>(true, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.BUY);
        }
        else if (!LocalSessionDataManager.ContainsInChristmasPopupSeenList(ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM) && (curTimestamp < Runtime.ChristmasThemeFreeEndTime) && (curTimestamp >= Runtime.ChristmasThemeFreeStartTime) && !LocalSessionDataManager.IsChristmasThemePurchased() && !LocalSessionDataManager.ChristmasThemeFreeClaimed)
        {
            popupShownKvp = new KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType>(true, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM);
        }
        else if (!LocalSessionDataManager.ContainsInChristmasPopupSeenList(ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM_EXPIRED) && LocalSessionDataManager.ChristmasThemeFreeClaimed && LocalSessionDataManager.IsChristmasThemeFreePeriodOver() && !LocalSessionDataManager.IsChristmasThemePurchased())
        {
            popupShownKvp = new KeyValuePair<bool, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType>(true, ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM_EXPIRED);
        }

        return popupShownKvp;
    }

    // to change your move panel style for ftue A/B dialogs
    public void GetYourMovePanelForFtue(bool isDialogA)
    {
        // Lifts one panel and one header above the rest of the UI for the FTUE dialogs and stops
        // scrolling. Dialog A adds new Canvas and GraphicRaycaster components; dialog B expects a
        // Canvas already present on the best-match object.
        GameObject selectedType = null;
        if (isDialogA)
        {
            // Dialog A uses the second child of the your-move container, index 1, so that
            // container needs at least two children.
            this.homeFtuePanel = yourMovePanelContainer.transform.GetChild(1).gameObject;
            homeFtuePanel.AddComponent<Canvas>();
            homeFtuePanel.AddComponent<GraphicRaycaster>();

            selectedType = yourMoveType;
            selectedType.AddComponent<Canvas>();
            selectedType.transform.GetChild(0).GetComponent<WELRERENText>().textColor = WELRERENTextColors.WhiteMed;
        }
        else
        {
            // Dialog B only gets a new Canvas on the header; the best-match panel's existing
            // Canvas is reused.
            this.homeFtuePanel = bestMatchContainer.GetComponent<BestMatchScroll>().gameObject;
            selectedType = bestMatchType;
            selectedType.AddComponent<Canvas>();
            selectedType.transform.GetChild(0).GetComponent<WELRERENText>().textColor = WELRERENTextColors.WhiteMed;
        }

        // The header text colour is changed first, then OnThemedSetup applies it.
        selectedType.transform.GetChild(0).GetComponent<WELRERENText>().OnThemedSetup();
        Canvas panelCanvas = homeFtuePanel.GetComponent<Canvas>();
        // With overrideSorting and sortingOrder 2, these canvases render above canvases with a
        // lower sorting order. The normal, tangent and extra texture-coordinate channels are added
        // to whatever channels the canvas already had.
        panelCanvas.overrideSorting = true;
        panelCanvas.sortingOrder = 2;
        panelCanvas.additionalShaderChannels = panelCanvas.additionalShaderChannels | AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.Tangent | AdditionalCanvasShaderChannels.TexCoord1 | AdditionalCanvasShaderChannels.TexCoord2 | AdditionalCanvasShaderChannels.TexCoord3;

        Canvas typeCanvas = selectedType.GetComponent<Canvas>();
        typeCanvas.overrideSorting = true;
        typeCanvas.sortingOrder = 2;
        typeCanvas.additionalShaderChannels = typeCanvas.additionalShaderChannels | AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.Tangent | AdditionalCanvasShaderChannels.TexCoord1 | AdditionalCanvasShaderChannels.TexCoord2 | AdditionalCanvasShaderChannels.TexCoord3;

        // Scrolling is disabled while the highlight is up, and ResetYourMovePanelForFtue enables
        // it again.
        scrollView.GetComponent<ScrollRect>().enabled = false;
    }

    // to change your move panel style for ftue A/B dialogs
    public void ResetYourMovePanelForFtue(bool isDialogA)
    {
        // Dialog A removes the raycaster and both canvases added earlier and restores the header
        // text colour. Dialog B only turns off the best-match canvas's sorting override and
        // destroys the header canvas. Destroy on components takes effect at the end of the frame.
        if (isDialogA)
        {
            Canvas yourMoveTypeCanvas = yourMoveType.transform.GetComponent<Canvas>();
            yourMoveTypeCanvas.transform.GetChild(0).GetComponent<WELRERENText>().textColor = WELRERENTextColors.BlackMed;
            yourMoveTypeCanvas.transform.GetChild(0).GetComponent<WELRERENText>().OnThemedSetup();
            Destroy(homeFtuePanel.GetComponent<GraphicRaycaster>());
            Destroy(yourMoveTypeCanvas);
            Destroy(homeFtuePanel.GetComponent<Canvas>());
        }
        else
        {
            // The best-match Canvas is kept because it existed before the FTUE; only its sorting
            // override is turned off.
            homeFtuePanel.GetComponent<Canvas>().overrideSorting = false;

            Canvas bestMatchCanvas = bestMatchType.transform.GetComponent<Canvas>();
            bestMatchCanvas.transform.GetChild(0).GetComponent<WELRERENText>().textColor = WELRERENTextColors.BlackMed;
            bestMatchCanvas.transform.GetChild(0).GetComponent<WELRERENText>().OnThemedSetup();
            Destroy(bestMatchCanvas);
        }

        // Scrolling comes back in both dialog variants.
        scrollView.GetComponent<ScrollRect>().enabled = true;
    }
}
