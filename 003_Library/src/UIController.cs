/*
 * Acts as the singleton entry point of the app's UI layer. Awake publishes the instance, records
 * first-run state and launch times in PlayerPrefs, creates the game lists and subscribes handlers
 * to GameEvents and ExperimentWrapper. OnDestroy undoes the runtime, quest, economy, ad-wall,
 * pause and experiment subscriptions. Start branches on whether the FIRST_LAUNCH key existed:
 * returning users get their local data loaded, and new users get the Facebook login screen and
 * first-launch tracking. Both paths then schedule repeating syncs, timed tasks and the adwall
 * setup. Prefabs load lazily through getters that cache into private fields, and profile sync
 * collects opponent and random-player refids through handlers added to ProfileManager.addProfiles.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using Library;
using WELREREN;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class UIController : MonoBehaviour
{
    // Constants

    private const string IENUMERATOR_SHOW_GAMEBOARD = "ShowGameBoard";
    /// <summary>
    /// Held as a string because Invoke finds the method by name, so it must stay equal to the
    /// CheckForRefId method name or the delayed call will not reach it.
    /// </summary>
    private const string INVOKE_METHOD_CHECK_FOR_REFID = "CheckForRefId";
    /// <summary>
    /// Five seconds: the delay before CheckForRefId runs, and also the first delay of the repeating
    /// attemptSyncs call in Start.
    /// </summary>
    private const float INVOKE_METHOD_TIME_INTERVAL = 5f;

    /// <summary>
    /// Assigned in Awake together with instanceSet, so both stay at their defaults until this
    /// component wakes.
    /// </summary>
    public static UIController instance;
    public static bool instanceSet;
    
    // Prefabs (Instantiable without specific order)

    private GameObject usernameScreenPrefab;
    private GameObject scrabblePrefabContainer;
    private GameObject gameStartScreen;
    private GameObject quitScreenPrefabV2;
    private GameObject settingsPanelPrefab;
    private GameObject bottomPanelV2Prefab;
    private GameObject bottomPanelV3Prefab;
    private GameObject toasterPrefab;
    private GameObject coinToasterPrefab;
    private GameObject coinPrefab;
    private GameObject loadingWelcomeScreen;

    // UI objs

    [Space] [Header("INSTANTIATED OBJECTS REFERENCES")]
    public GameObject iPhoneXBlockerCanvas;
    public GameObject dictViewScreen;
    public GameObject questCompPopup;
    public GameObject scrabblePrefab;
    private GameObject fbLoginScreen;
    private GameObject anonymousLoginScreen;
    private GameObject forceUpgradePopup;
    private GameObject dictionaryView;
    private GameObject randomClickContactsRequestPanel;
    private GameObject randomClickContactsGamePanel;
    private GameObject usernameScreen;
    private GameObject profileCard;
    private GameObject mysteryBoxRewardPopup;
    private GameObject multiplayerScreen;

    private GameObject bottomPanel;

    private GameObject friendsScreen;
    private GameObject weeklyQuestNotifDot;
    [Space] [Header("GAME OBJECTS REFERENCES")]
    public GameObject adBannerBg;
    public GameObject loadingAnimationPanel;
    public GameObject inputFeildCanvas;
    public GameObject mainCamera;
    public GameObject mainCanvas;
    public GameObject animatingCanvas;
    public GameObject ftueBottomPanel;
    public GameObject homeCanvas;
    public GameObject notifPanel;
    public NotifPanel notifPanelComp;
    public GameObject loadingIconScreen;
    public GameObject eventSystem;
    public GameObject questCompletePopup;
    public GameObject settingsPanel;
    public GameObject FAQPanel;
    public Transform multiplayerGameListParent;
    public Transform createScreenParent;
    public Transform fbListParent;
    public Transform bottomPanelParent;
    public GameObject powerUpRewardAnim;
    public int previousCreateScreenID;

    // Booleans

    [Space] [Header("Booleans")]
    private bool internetAvailable;
    private bool friendsButtonFloating;
    private bool userIsNetworkConnected;
    public bool networkAvailable;
    public bool dontShowGameOver;
    public bool showCoinNotif;

    // Strings

    [Space] [Header("STRINGS")]
    private string letterText;
    [Space] [Header("STRINGS")]
    private string letterScore;
    
    // Heavy classes

    [Space] [Header("CLASSES")]
    public Messenger messenger;
    
    // Lists

    [Space] [Header("LISTS")]
    public List<MultiPlayerGame> mlGameList;
    public List<MultiPlayerGame> compGameList;
    public static List<MultiPlayerGame> ymList;
    public static List<MultiPlayerGame> tmList;
    public static List<MultiPlayerGame> grList;
    public static List<MultiPlayerGame> cmpList;
    /// <summary>
    /// Created on first read by the ReturningPanelGameIds getter, so readers never get null, even
    /// after null has been assigned through the setter.
    /// </summary>
    private List<string> returningPanelGameIds;
    private JSONObject fbFriendsJson;

    // Sprites

    [Space] [Header("SPRITES/IMAGES")]
    public Sprite notifProfileImage;
    public Sprite defaultPlayerImage;
    public Image orgColor;

    // Texts
    [Space]
    [Header("TMP/TEXT")]
    public WELRERENText loadingText;
    
    // Button Objects
    [Space]
    [Header("BUTTONS")]
    public Button gamesButton;
    public Button createButton;
    public Button friendsButton;
    public Button profileButton;

    // Misc

    [Space] [Header("MISC")]
    public AspectRatioFitter aspectRatioFitter;
    public TextAsset dictionary;
    public static ShowQuestCompletePopup showQuestCompletePopup;
    public static ShowQuestDescPopup showQuestDescPopup;
    public GameObject welcomeScreenPrefab;
    private Texture2D screenShot;
    private Vector2 minimumBoardPoz;
    /// <summary>
    /// Loads the prefab through WarsAssetLoader with the names "UsernameSearchViewPanel" and
    /// "common" on first use and caches it in the field. The same load-and-cache pattern backs each
    /// prefab getter in this file. Unity's overloaded null check also treats a destroyed cached
    /// object as null, which triggers a fresh load.
    /// </summary>
    public GameObject UsernameScreenPrefabGetter
    {
        get
        {
            if (usernameScreenPrefab == null)
            {
                usernameScreenPrefab =
                    (GameObject) WarsAssetLoader.LoadAsset(usernameScreenPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "UsernameSearchViewPanel", "common");
            }

            return usernameScreenPrefab;
        }
    }
    
    public GameObject ScrabblePrefabContainerGetter
    {
        get
        {
            if (scrabblePrefabContainer == null)
            {
                scrabblePrefabContainer =
                    (GameObject) WarsAssetLoader.LoadAsset(scrabblePrefabContainer, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "ScrabblePrefab", "gameboard");
            }

            return scrabblePrefabContainer;
        }
    }

    public GameObject GameStartScreenPrefab
    {
        get
        {
            if (gameStartScreen == null)
            {
                gameStartScreen =
                    (GameObject) WarsAssetLoader.LoadAsset(gameStartScreen, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "GameStartScreen", "home");
            }

            return gameStartScreen;
        }
    }
    
    public GameObject SettingsPanelPrefabGetter
    {
        get
        {
            if (settingsPanelPrefab == null)
            {
                // Unlike the other prefab getters, this one passes null as the last LoadAsset
                // argument.
                settingsPanelPrefab =
                    (GameObject) WarsAssetLoader.LoadAsset(settingsPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "Settings", null);
            }

            return settingsPanelPrefab;
        }
    }
    
    public GameObject BottomPanelPrefabV2
    {
        get
        {
            if (bottomPanelV2Prefab == null)
            {
                bottomPanelV2Prefab =
                    (GameObject) WarsAssetLoader.LoadAsset(bottomPanelV2Prefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BottomPanelV2", "home");
            }

            return bottomPanelV2Prefab;
        }
    }
    
    public GameObject ToasterPrefabGetter
    {
        get
        {
            if (toasterPrefab == null)
            {
                toasterPrefab =
                    (GameObject) WarsAssetLoader.LoadAsset(toasterPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "Toaster", "common");
            }

            return toasterPrefab;
        }
    }
    
    public GameObject CoinToasterPrefabGetter
    {
        get
        {
            if (coinToasterPrefab == null)
            {
                coinToasterPrefab =
                    (GameObject) WarsAssetLoader.LoadAsset(coinToasterPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "CoinToaster", "common");
            }

            return coinToasterPrefab;
        }
    }
    
    public GameObject CoinPrefabGetter
    {
        get
        {
            if (coinPrefab == null)
            {
                coinPrefab =
                    (GameObject) WarsAssetLoader.LoadAsset(coinPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "Coin", "common");
            }

            return coinPrefab;
        }
    }
    
    public GameObject BottomPanelPrefabV3
    {
        get
        {
            if (bottomPanelV3Prefab == null)
            {
                bottomPanelV3Prefab =
                    (GameObject) WarsAssetLoader.LoadAsset(bottomPanelV3Prefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BottomPanelV3", "home");
            }

            return bottomPanelV3Prefab;
        }
    }

    public GameObject BottomPanel => bottomPanel;

    public bool RescheduleBotMove
    {
        get => rescheduleBotMove;
        set => rescheduleBotMove = value;
    }

    public bool AppLoaded => appLoaded;

    public string LetterText
    {
        get => letterText;
        set => letterText = value;
    }

    public string LetterScore
    {
        get => letterScore;
        set => letterScore = value;
    }

    public List<string> ReturningPanelGameIds
    {
        get
        {
            if (returningPanelGameIds == null)
            {
                returningPanelGameIds = new List<string>();
            }

            return returningPanelGameIds;
        }
        set => returningPanelGameIds = value;
    }

    public bool IsHomeScreenFtue3Shown => isHomeScreenFtue3Shown;

    public GameObject FbLoginScreen => fbLoginScreen;

    public GameObject AnonymousLoginScreen => anonymousLoginScreen;

    public GameObject UserNamePanel => usernameScreen;

    private GameObject LoadingWelcomeScreen
    {
        get
        {
            if (loadingWelcomeScreen == null)
            {
                loadingWelcomeScreen =
                    (GameObject) WarsAssetLoader.LoadAsset(loadingWelcomeScreen, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "WelcomeScreen", "login");
            }

            return loadingWelcomeScreen;
        }
    }

    /// <summary>
    /// Runs before Start, so the instance, the game lists, the event subscriptions and isOldUser
    /// are all in place when Start reads them.
    /// </summary>
    void Awake ()
    {
        instance = this;
        instanceSet = true;
        internetAvailable = true;
        networkAvailable = true;
        // Uses the Android native class, so this call runs only on an Android
        // runtime.
        if (Application.platform == RuntimePlatform.Android)
        using (AndroidJavaClass unityNotificationUtil = new AndroidJavaClass("unitynotification.Util"))
        {
            unityNotificationUtil.CallStatic("NativeLogError", $"UI Controller Load Complete: {PSUtil.GetCurrentTimestamp()}");
        }
        // Runs only while no user_state is stored. It fires the install event and records the
        // sign-in already present, checking Facebook first, then Apple, then Google, and falling
        // back to "ng". Later launches skip this block because the key then exists.
        if (!PlayerPrefs.HasKey("user_state"))
        {
            FirebaseEvents.FireFirebaseEvent("ww_install");
            string state = "ng";
            if (Util.IsFbLoggedIn())
            {
                state = "ofb";
            }
            else if (AppleSignIn.AppleIdConnected)
            {
                state = "oal";
            }
            else if (Google.GoogleSignIn.GoogleIdConnected)
            {
                state = "os";
            }
            PlayerPrefs.SetString("user_state", state);
            PlayerPrefs.Save();
        }

        CheckForInternet(true);
        mlGameList = new List<MultiPlayerGame>();
        compGameList = new List<MultiPlayerGame>();
        ymList = new List<MultiPlayerGame>();
        tmList = new List<MultiPlayerGame>();
        grList = new List<MultiPlayerGame>();
        cmpList = new List<MultiPlayerGame>();
        // LAST_LAUNCH_TIME in PlayerPrefs is only a marker holding 1; the timestamp itself lives
        // in Game.LastLaunchTime.
        if (!PlayerPrefs.HasKey("LAST_LAUNCH_TIME"))
        {
            Game.LastLaunchTime = PSUtil.GetCurrentTimestamp();
            PlayerPrefs.SetInt("LAST_LAUNCH_TIME", 1);
            PlayerPrefs.Save();
        }
        else
        {
            // The stored launch time moves forward only when the previous launch was less than
            // three days ago. For example, with a last launch at T, a launch at T plus two days
            // stores the new time, while a launch at T plus four days leaves T in place.
            if (PSUtil.GetCurrentTimestamp() - Game.LastLaunchTime < GeneralConstants.SECONDS_IN_THREE_DAYS)
            {
                Game.LastLaunchTime = PSUtil.GetCurrentTimestamp();
            }
        }

        // Values below 1, such as zero when nothing was stored, count as unset and receive the
        // current timestamp; any later launch keeps the first value.
        if (Game.FirstLaunchTime < 1L)
        {
            Game.FirstLaunchTime = PSUtil.GetCurrentTimestamp();
        }

        // Captured here so that Start can branch on whether the FIRST_LAUNCH key existed when the
        // app came up.
        isOldUser = PlayerPrefs.HasKey("FIRST_LAUNCH");
        // Calls the pause handler with false by hand once during Awake, so its unpaused path also
        // runs at startup.
        OnApplicationPause(false);
        // OnDestroy removes the subscriptions it lists using the same handler references, so a
        // handler added here that must be released needs a matching removal line there.
        GameEvents.OnApplicationPaused += QuestsWrapper.ResetCrossGameDataAvailable;
        GameEvents.OnGameInitialised += PowerupDataManager.SetFreeRewardPowerupType;
        GameEvents.onOpenGameUrlForAdWall += Util.OpenGameUrlAdwall;
        GameEvents.OnRefreshEconomyWithAnim += TriggerQuestCenterAnimation.OnEconomyRefresh;
        GameEvents.OnQuickRefreshEconomy += TriggerQuestCenterAnimation.OnEconomyRefresh;
        GameEvents.QuestCenterOpened += TriggerQuestCenterAnimation.OnQuestCenterOpened;
        // QuestCenterOpened gets two handlers, and a multicast delegate invokes them in the order
        // they were added.
        GameEvents.QuestCenterOpened += TriggerQuestCenterAnimation.QcOpen;
        GameEvents.OnApplicationResumed += CheckAndShowCharityRewardClaimPopup;
        GameEvents.OnRuntimesLoaded += OnRuntimeLoaded;
        GameEvents.OnRuntimesLoaded += SpellTestManager.SetSpellTestRuntime;
        GameEvents.OnRuntimesLoaded += LevelProgressionManager.UpdateParametersOnReinstall;
        ExperimentWrapper.OnExperimentsLoaded += OnExperimentsLoaded;
        InitializeDelegates();
        commonInfra.Unity.CCPAv3.Initialize();
    }
    
    /// <summary>
    /// Registers this controller's two refid collectors on ProfileManager.addProfiles and then
    /// calls each data manager's Initialize in a fixed sequence.
    /// </summary>
    private void InitializeDelegates()
    {
        ProfileManager.OnOnlineStatusChanged += UpdateOnlineStatusFriendsScreen;
        InitializeForGameLists();
        InitializeForRandomPlayers();
        Game.InitializeForBlockedRefids();
        FriendsDataManager.Initialize();
        LeaderboardDataManager.Initialize();
        BroadcastDataManager.Initialize();
        MessageCenterDataManager.Initialize();
        MatchOfTheDay.Initialize();
        DailyQuestsManager.Initialize();
        Economy.Initialize();
        EventsDataManager.Initialize();
        BubblePopDataManager.Initialize();
        SoloPlayManager.InitializeCallback();
    }

    private void OnDestroy()
    {
        GameEvents.OnApplicationPaused -= QuestsWrapper.ResetCrossGameDataAvailable;
        GameEvents.OnGameInitialised -= PowerupDataManager.SetFreeRewardPowerupType;
        GameEvents.onOpenGameUrlForAdWall -= Util.OpenGameUrlAdwall; 
        GameEvents.OnRefreshEconomyWithAnim -= TriggerQuestCenterAnimation.OnEconomyRefresh;
        GameEvents.OnQuickRefreshEconomy -= TriggerQuestCenterAnimation.OnEconomyRefresh;
        GameEvents.QuestCenterOpened -= TriggerQuestCenterAnimation.OnQuestCenterOpened;
        GameEvents.QuestCenterOpened -= TriggerQuestCenterAnimation.QcOpen;
        GameEvents.OnRuntimesLoaded -= OnRuntimeLoaded;
        GameEvents.OnRuntimesLoaded -= SpellTestManager.SetSpellTestRuntime;
        GameEvents.OnRuntimesLoaded -= LevelProgressionManager.UpdateParametersOnReinstall;
        ExperimentWrapper.OnExperimentsLoaded -= OnExperimentsLoaded;
    }

    /// <summary>
    /// The returning-user branch loads local data with true and the new-user branch with false;
    /// everything after the if/else runs for both.
    /// </summary>
    void Start ()
    {
        Setup();
        Util.CheckCurrentConnectivityStatus();
        FirebaseDynamicLink.instance.HandleDynamicLinkReceivedManually(IntentReceiver.dynamicLinkData);
        if (isOldUser)
        {
            CheckAndLoadLocalData(true);
            if (User.WillShowD0FtueFlow)
            {
                User.ShowD0FtueFlow();
            }
            // Any missing or non-zero D0_DROP_OFF value becomes 1, so only a stored 0 is left
            // unchanged.
            if (!PlayerPrefs.HasKey("D0_DROP_OFF") ||
                PlayerPrefs.GetInt("D0_DROP_OFF") != 0)
            {
                PlayerPrefs.SetInt("D0_DROP_OFF", 1);
            }
            // Returning users without this key start the counter at 3, while new users start it at
            // 0 in the other branch.
            if (!PlayerPrefs.HasKey("TRACK_GAMES_COMPLETED"))
            {
                PlayerPrefs.SetInt("TRACK_GAMES_COMPLETED", 3);
                PlayerPrefs.Save();
            }

            ShowWeeklyQuestNotifDot();
        }
        else
        {
            // Resets the quest fields once, guarded by the WQ_V2 marker, so the reset happens only
            // while that marker is absent.
            if (!PlayerPrefs.HasKey("WQ_V2"))
            {
                Game.QuestsCompleted = string.Empty;
                Game.CurrentQuestId = -1;
                Game.CurrentQuestProgress = string.Empty;
                Game.CurrentQuestInfo = string.Empty;
                PlayerPrefs.SetInt("WQ_V2", 1);
                PlayerPrefs.Save();
            }

            if (!PlayerPrefs.HasKey("TRACK_GAMES_COMPLETED"))
            {
                PlayerPrefs.SetInt("TRACK_GAMES_COMPLETED", 0);
                PlayerPrefs.Save();
            }

            // A stored INITIAL_DATA key marks all syncs as done up front.
            if (PlayerPrefs.HasKey("INITIAL_DATA"))
            {
                User.SetAllSyncsDone(true);
            }

            // isReferrerInstall also forwards a non-Facebook referrer to the dynamic-link handler,
            // so calling it does more than return a value.
            if (isReferrerInstall())
            {
                Track.TrackCounter("install", "apps.facebook.com", "", "", "", "", "", "", "");
                isFbInviteInstall = true;
            }
            CheckAndLoadLocalData(false);
            ShowFbLoginScreen();
            // First-launch login tracking fires only when no refid is stored yet.
            if (String.IsNullOrEmpty(UserWrapper.SyncId))
            {
                Util.FireFirstLaunchTracking("login_view");
            }
            LocalSessionDataManager.FireD0ExperimentTracking();
        }

        // Null and empty SyncId are treated alike; without a refid, no experiment sync is
        // requested.
        if (UserWrapper.SyncId != null && UserWrapper.SyncId != "")
        {
            InitialSyncs();
        }
        Library.PrivacyPolicy.CheckAndRequestForPrivacyStatus();
        // Both flags turn true only after the branches above and the initial sync request, so
        // anything reading AppLoaded during those earlier steps still sees false.
        appLoaded = true;
        dictionaryLoaded = true;
        GameEvents.ResetDayChange();
        CheckAndSendOnlinePlayerList();
        // attemptSyncs runs first after five seconds and then every ten seconds. It is looked up
        // by name, so renaming that method breaks this schedule.
        InvokeRepeating("attemptSyncs", INVOKE_METHOD_TIME_INTERVAL, 10.0f);
        // The 24_HOUR_INTERVAL timestamp is written on the first run and rewritten only when
        // passesBasicSyncChecks accepts the stored value against one day's seconds. A stored
        // string that fails to parse leaves refreshInterval at 0, because TryParse sets its out
        // value to 0 on failure.
        if (!PlayerPrefs.HasKey("24_HOUR_INTERVAL"))
        {
            PlayerPrefs.SetString("24_HOUR_INTERVAL", PSUtil.GetCurrentTimestamp().ToString());
            PlayerPrefs.Save();
        }
        else
        {
            long.TryParse(PlayerPrefs.GetString("24_HOUR_INTERVAL"), out refreshInterval);
            if (PSUtil.passesBasicSyncChecks(refreshInterval, GeneralConstants.SECONDS_IN_DAY))
            {
                PlayerPrefs.SetString("24_HOUR_INTERVAL", PSUtil.GetCurrentTimestamp().ToString());
                PlayerPrefs.Save();
            }
        }

        // The online player list is sent once earlier in Start and again after each completed
        // friends sync.
        FriendsDataManager.FriendsSyncComplete += CheckAndSendOnlinePlayerList;
        CheckAndShowForceUpgradePopup();
        // Reports the sizes of the four static game lists as they stand at this point in Start.
        Track.TrackCounter("session", "start", ymList.Count.ToString(),
            tmList.Count.ToString(), grList.Count.ToString(), cmpList.Count.ToString(), "", "", "");
        FirebasePredictions.trackSessions();
        // ExecutePreMinimizeTasks runs once, fifteen seconds short of the minute constant after
        // Start.
        Invoke(nameof(ExecutePreMinimizeTasks), GeneralConstants.SECONDS_IN_MINUTE - 15f);
        InitializeAdwall();
        messenger.RunScammersCheckOnOldMessages();
        ToggleBugsnagInitializationPlayerPrefs();
        // If the game or the experiments are not ready yet, CheckAndShowBubbles waits for
        // OnExperimentsLoaded. Removing the handler before adding it keeps a single subscription
        // even if this path runs more than once.
        if (Game.GameLoaded && ExperimentWrapper.ExpLoaded)
        {
            CheckAndShowBubbles();
        }
        else
        {
            ExperimentWrapper.OnExperimentsLoaded -= CheckAndShowBubbles;
            ExperimentWrapper.OnExperimentsLoaded += CheckAndShowBubbles;
        }
        
        Application.lowMemory += FireLowMemoryTracking;
    }

    /// <summary>
    /// Stores 1 only when BugsnagInitialize is exactly 1 and 0 for any other value, then saves so
    /// the value persists.
    /// </summary>
    private void ToggleBugsnagInitializationPlayerPrefs()
    {
        if (Experiments.BugsnagInitialize == 1)
        {
            PlayerPrefs.SetInt(Constants.PLAYERPREF_KEY_BUGSNAG, 1);
        }
        else
        {
            PlayerPrefs.SetInt(Constants.PLAYERPREF_KEY_BUGSNAG, 0);
        }
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Unsubscribes itself from GameEvents.OnSequenceComplete on its first call, so each
    /// subscription handles one completed sequence. Only FTUE_Sequence_1 also unpauses the game and
    /// resets help timers; every sequence name is added to the FTUE seen list.
    /// </summary>
    public void OnSequenceComplete(string sequenceName)
    {
        if (sequenceName == "FTUE_Sequence_1")
        {
            GameController.data.paused = false;
            Game.AddToFtueSeenList("FTUE_Sequence_1");
            GameController.ResetHelpTimers();
        }
        GameEvents.OnSequenceComplete -= OnSequenceComplete;
        Game.AddToFtueSeenList(sequenceName);
    }

    /// <summary>
    /// Builds a route/controller/action JSON message whose initAdwall payload carries game,
    /// platform, refid and advertiser data plus two callbacks that name UIController methods as
    /// text. The message is sent through the Flutter bridge only when GetPlatform returns 0; for
    /// any other value it is built and then dropped.
    /// </summary>
    private void InitializeAdwall()
    {
        JSONObject jsonAction = new JSONObject();
        jsonAction.AddField("route", "pspn");
        jsonAction.AddField("controller", "adwall");
        jsonAction.AddField("action", "initialize");
        
        JSONObject initAdwall = new JSONObject();
        initAdwall.AddField("gameName", QuestsWrapper.PSGAMES[10][2]);
        initAdwall.AddField("gameId", 10);
        initAdwall.AddField("clientId", PSUtil.GetPlatform());
        initAdwall.AddField("refId", UserWrapper.SyncId);
        initAdwall.AddField("adId", UserWrapper.AdvertiserId);
        initAdwall.AddField("adwallBucket", 121);
        initAdwall.AddField("isTablet", Util.IsTablet());
        
        JSONObject adwallActionCallbacks = new JSONObject();

        JSONObject redirectToStore = new JSONObject();
        redirectToStore.AddField("exit", true);
        // These callbacks name methods as plain text, so renaming SetGameId or
        // UpdateQuestStautusForAdwall leaves these strings pointing at nothing.
        redirectToStore.AddField("callback", "UIController.SetGameId");
        adwallActionCallbacks.AddField("redirectToStore", redirectToStore);

        JSONObject updateCrossGameQuestStatus = new JSONObject();
        updateCrossGameQuestStatus.AddField("exit", false);
        updateCrossGameQuestStatus.AddField("callback",
            "UIController.UpdateQuestStautusForAdwall");
        adwallActionCallbacks.AddField("updateCrossGameQuestStatus",
            updateCrossGameQuestStatus);

        initAdwall.AddField("callbacks", adwallActionCallbacks);
        
        jsonAction.AddField("initAdwall", initAdwall);
        
        if (PSUtil.GetPlatform() == 0)
        {
            using (AndroidJavaClass flutterBridge =
                new AndroidJavaClass("in.obsario.flutter.FlutterBridge"))
            {
                // Print serializes the JSON tree to a string before it is passed to the Java side.
                flutterBridge.CallStatic("sendDataToFlutterModule", jsonAction.Print(), false);
            }
        }
    }

    /// <summary>
    /// Returns true only when the stored consent string equals the name of the Denied value and the
    /// CCPA opt-out dialog has not been seen yet.
    /// </summary>
    public bool CanShowOptOutPopup()
    {
        if (UserWrapper.ConsentStatus == UserWrapper.UserConsentStatus.Denied.ToString() && !Game.CcpaOptOutDialogSeen)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing when MoPub reports UnableToCollect. Otherwise it grants partner consent when
    /// GetPlatform returns 1 or 0. The data argument is not read.
    /// </summary>
    public void CCPAv3GrantMopubConsent(string data)
    {
        Debug.LogWarning("CCPAv3GrantMopubConsent called. Current status : " + MoPub.CurrentConsentStatus);
        if (MoPub.CurrentConsentStatus == global::MoPubBase.Consent.Status.UnableToCollect)
        {
            // No need to pass the consent value
        }
        else if (PSUtil.GetPlatform() == 1
                 || PSUtil.GetPlatform() == 0)
        {
            global::MoPub.PartnerApi.GrantConsent();
        }
    }

    /// <summary>
    /// Revokes partner consent only when GetPlatform returns 1; for other values only the log line
    /// runs.
    /// </summary>
    public void CCPAv3RevokeMopubConsent(string data)
    {
        Debug.LogError("CCPA: Flutter - mopub revoke consent");
        if (PSUtil.GetPlatform() == 1)
        {
            global::MoPub.PartnerApi.RevokeConsent();
        }
    }

    /// <summary>
    /// Schedules a single CheckForRefId call five seconds later, which reports whether a refid
    /// exists by then.
    /// </summary>
    public void CheckIfRefIdIsAllocated()
    {
        Invoke(INVOKE_METHOD_CHECK_FOR_REFID, INVOKE_METHOD_TIME_INTERVAL);
    }

    /// <summary>
    /// Fires missing_refid for a null or empty SyncId and refid_allocate otherwise, once per
    /// scheduled call.
    /// </summary>
    private void CheckForRefId()
    {
        if (String.IsNullOrEmpty(UserWrapper.SyncId))
        {
            FirebaseEvents.FireFirebaseEvent("missing_refid");
        }
        else
        {
            FirebaseEvents.FireFirebaseEvent("refid_allocate");
        }
    }
    
    /// <summary>
    /// On Android, the install referrer is fetched from the Java class named by className and
    /// stored in referrer. On other platforms, referrer keeps whatever value it already held.
    /// </summary>
    private bool isReferrerInstall()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass UnityPlayer = new AndroidJavaClass(className);
            referrer = UnityPlayer.CallStatic<string>("getInstallReferrer");
            Debug.Log("refererr is: " + referrer);
        }

        if (referrer == "apps.facebook.com")
        {
            return true;
        }
        else
        {
            // The referrer goes to the dynamic-link handler only when neither dynamic-link install
            // flag is set.
            if (!isDLinkInviteInstall && !isDefaultDLinkInstall)
            {
                FirebaseDynamicLink.instance.HandleDynamicLinkReceivedManually(referrer);
            }
            return false;
        }
    }

    /// <summary>
    /// Narrows Unity's logger filter to LogType.Exception unless the debug console is to be
    /// spawned; in that case the existing filter stays.
    /// </summary>
    public void Setup ()
    {
        if (!DebugConsoleSpawner.ShouldSpawnConsole)
        {
            Debug.unityLogger.filterLogType = LogType.Exception;
        }
    }

    public void InitialSyncs ()
    {
        ExperimentWrapper.syncToServer();
    }

    /// <summary>
    /// Loads experiments, then the game lists, then the messenger, open games and friends, in that
    /// order. The messenger field is replaced by whatever getMessenger returns.
    /// </summary>
    public void InitialLoad ()
    {
        ExperimentWrapper.Load();
        LoadGameLists();
        messenger = Messenger.getMessenger();
        messenger.Load();
        openGames = OpenGames.getOpenGames(true);
        LoadFriendsInBackground();
    }

    /// <summary>
    /// Each collector added to ProfileManager.addProfiles contributes its refids whenever
    /// ProfileManager raises that event.
    /// </summary>
    private void InitializeForGameLists()
    {
        ProfileManager.addProfiles += AddGamesListRefidsForProfileSync;
        Logger.Log(15, "ADD method attached : GAMELIST");
    }

    private void InitializeForRandomPlayers()
    {
        ProfileManager.addProfiles += AddRandomPlayersRefidsForProfileSync;
        Logger.Log(15, "ADD method attached : RANDOM");
    }

    /// <summary>
    /// A null result from LoadAllOpenGames becomes an empty list and starts the open-games data
    /// request. Otherwise, each open game adds one key to openGameRidMap, chosen by invite type.
    /// </summary>
    void LoadGameLists()
    {
        mlGameList = LoadAllOpenGames();
        if (mlGameList == null)
        {
            mlGameList = new List<MultiPlayerGame>();
            MultiPlayerGame.GetOpenMultiPlayerGamesData();
        }
        else
        {
            foreach (var game in mlGameList)
            {
                // Facebook invites are keyed by the opponent's fid, contact invites by nm, and all
                // other games by the opponent refid.
                if(game.isFBInviteGame())
                {
                    openGameRidMap.Add(game.Player2Info["fid"]);
                }
                else if(game.isContactInviteGame())
                {
                    openGameRidMap.Add(game.Player2Info["nm"]);
                }
                else
                {
                    openGameRidMap.Add(game.GetOpponentRefId());
                }
            }
        }

        // Completed games follow the same null rule, but they add nothing to openGameRidMap.
        compGameList = LoadAllCompletedGames();
        if (compGameList == null)
        {
            compGameList = new List<MultiPlayerGame>();
            MultiPlayerGame.GetCompletedGamesData();
        }
    }

    /// <summary>
    /// Merges opponent refids from open and completed games into one set, skipping ids that
    /// Util.IsStringEmptyOrPresentInHashSet flags. For example, opponents A and B in open games
    /// plus A and C in completed games hand {A, B, C} to ProfileManager. Both lists must be
    /// non-null, which Awake and LoadGameLists arrange.
    /// </summary>
    public void AddGamesListRefidsForProfileSync()
    {
        Logger.Log(15, "ADD method called : GAMELIST");
        HashSet<string> GamesListRefids = new HashSet<string>();

        string tempStoreRefId;

        foreach (MultiPlayerGame multiPlayerGame in mlGameList)
        {
            tempStoreRefId = multiPlayerGame.GetOpponentRefId();

            if(Util.IsStringEmptyOrPresentInHashSet(tempStoreRefId, GamesListRefids)) continue;

            GamesListRefids.Add(tempStoreRefId);
        }

        foreach (MultiPlayerGame multiPlayerGame in compGameList)
        {
            tempStoreRefId = multiPlayerGame.GetOpponentRefId();

            if(Util.IsStringEmptyOrPresentInHashSet(tempStoreRefId, GamesListRefids)) continue;

            GamesListRefids.Add(tempStoreRefId);
        }
        
        ProfileManager.AddToProfilesToSync(GamesListRefids);
    }
    
    /// <summary>
    /// Collects the r field of each record in randomPlayersFromServer.list into a set. When the
    /// list check reports the list null or empty, an empty set is still passed to ProfileManager.
    /// </summary>
    public void AddRandomPlayersRefidsForProfileSync()
    {
        Logger.Log(15, "ADD method called : RANDOM");
        HashSet<string> RandomPlayersRefids = new HashSet<string>();

        if (PSUtil.CheckIfListIsNullAndEmpty(randomPlayersFromServer.list) == false)
        {
            string tempStoreRefId;
            foreach (var record in randomPlayersFromServer.list)
            {
                // Reads the r field as a string through .str, and applies the same skip rule as
                // the game-list collector.
                tempStoreRefId = record.GetField("r").str;

                if(Util.IsStringEmptyOrPresentInHashSet(tempStoreRefId, RandomPlayersRefids)) continue;

                RandomPlayersRefids.Add(tempStoreRefId);
            }
        }

        ProfileManager.AddToProfilesToSync(RandomPlayersRefids);
    }
}
