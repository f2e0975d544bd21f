/*
 * Renders a player profile screen in two modes, the local player's own profile or an opponent's,
 * and handles its buttons, scrolling and tracking. Initialize reads a positional parameter array
 * and routes to SetupMyData or SetupOppData. Each of these stores the ProfileData in _data, sets
 * the mode flags and then calls SetupUi, which fills every section and picks which ones to show
 * through SetupBadges, SetupFriends, SetupMomentum, SetupVersusStatObjs and the two other-games
 * builders. Static events let other code push name, picture, about and friend changes to every
 * live instance; Awake subscribes to them and OnDestroy removes the subscriptions. FixedUpdate
 * polls the scroll position to slide the compact top nav in or out, and fires a single
 * view-tracking event once the cross-promo section enters the viewport.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Library;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Linq;
using WELREREN;
using System.Text;
using System.Security.Cryptography;
using Coffee.UIExtensions;
using WellaLor;

public class ProfileScreenV2 : TweenedScreen
{
    /// <summary>
    /// Read-only view of the static field that Initialize fills from the parameter array. Because
    /// the field is static, it reflects whichever profile screen was initialized last, across all
    /// instances.
    /// </summary>
    public static string SourceForTracking
    {
        get => sourceForTracking;
    }
    [Space]
    [Header("ProfileV2 Properties")]

    [SerializeField] private RectTransform contentVerticalLayoutGroup;
    /// <summary>
    /// Rebuilt together with contentVerticalLayoutGroup when the name changes, so a wider or
    /// narrower name reflows the header before the outer list is measured.
    /// </summary>
    [SerializeField] private RectTransform playerDetails;
    /// <summary>
    /// Both detailed-stats markers are hidden for opponents. In experiment 1 of
    /// PSPNProfileOptimization, the other-games section is moved under myDetailedStatsStart at
    /// sibling index 1.
    /// </summary>
    [SerializeField] private GameObject myDetailedStatsStart;
    [SerializeField] private GameObject myDetailedStatsEnd;

    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private TMP_Text playerName;
    [SerializeField] private QuestPanelProfileImage playerImage;

    [SerializeField] private ProfileScreenV2ProgressBarSection classicWinLoss;
    [SerializeField] private ProfileScreenV2ProgressBarSection miniWinLoss;

    [SerializeField] private LetterTileDisplay highestScoringWord;
    [SerializeField] private GameObject highestWordGameObject;

    [SerializeField] private LetterTileDisplay longestScoringWord;
    [SerializeField] private GameObject longestWordGameObject;

    /// <summary>
    /// The four wow-moment labels are filled only on the own profile, from counts kept in Game.
    /// </summary>
    [SerializeField] private TMP_Text wowMoment30Text;
    [SerializeField] private TMP_Text wowMoment50Text;
    [SerializeField] private TMP_Text wowMoment100Text;
    [SerializeField] private TMP_Text wowMoment7Text;

    [SerializeField] private TMP_Text uniqueWordsCount;

    [SerializeField] private GameObject bonusTilesSection;
    [SerializeField] private ProfileScreenV2BarGraphSection bonusTilesBarGraph;

    [SerializeField] private TMP_Text joinedOn;
    [SerializeField] private TMP_Text aboutMe;

    /// <summary>
    /// Hidden when an opponent has no head-to-head games, is not a friend of a listed kind, or sits
    /// in the first momentum band.
    /// </summary>
    [SerializeField] private GameObject sectionDividerForIncompleteProfile;

    [Space]
    [Header("Basic Info")]

    [SerializeField] private TMP_Text profileLevel;
    [SerializeField] private GameObject xpPopup;
    [SerializeField] private Slider xpBar;
    [SerializeField] private TMP_Text profileXpText;
    [SerializeField] private Button levelIconButton;
    [SerializeField] private TMP_Text xpBarHeader;
    /// <summary>
    /// Shown instead of levelIconButton when the level progression feature is on; SetupUi toggles
    /// the two as a pair.
    /// </summary>
    [SerializeField] private LevelBadge LpLevelBadge;

    [Space]
    [Header("Stats Comparision")]

    [SerializeField] private GameObject statsContainer;

    /// <summary>
    /// Indexed by position: 0 is average word score, 1 is average game score and 2 is wins, so each
    /// list needs at least three entries.
    /// </summary>
    [SerializeField] private List<TMP_Text> myStats;
    [SerializeField] private List<TMP_Text> theirStats;

    [SerializeField] private QuestPanelProfileImage myStatPic;
    [SerializeField] private QuestPanelProfileImage theirStatPic;

    [Space]
    [Header("HeadToHead")]

    [SerializeField] private GameObject seeFullProfilePrompt;
    [SerializeField] private GameObject h2hStats;
    /// <summary>
    /// Same positional layout for head-to-head totals: 0 is wins, 1 is played words and 2 is game
    /// score.
    /// </summary>
    [SerializeField] private List<TMP_Text> myH2Hstats;
    [SerializeField] private List<TMP_Text> theirH2Hstats;

    [Space]
    [Header("Badges")]

    [SerializeField] private GameObject badgesParentContainer;
    [SerializeField] private Sprite defaultBadgeSprite;
    /// <summary>
    /// SetupBadges addresses slots 0 to 2 directly. Each slot needs a Button component and at least
    /// three children, which are shown for the placeholder look and hidden once a real badge sprite
    /// is set.
    /// </summary>
    [SerializeField] private List<WELRERENImage> badgePlaceHolder;
    /// <summary>
    /// Parallel to badgePlaceHolder; the date for slot n goes into entry n.
    /// </summary>
    [SerializeField] private List<TMP_Text> badgeDateText;
    [SerializeField] private TMP_Text seeAll;
    [SerializeField] private Button seeAllBadgesButton;
    [SerializeField] private Sprite disabledBadgeSprite;
    [SerializeField] private Image arrowAllBadges;

    [Space]
    [Header("Friends")]

    [SerializeField] private List<QuestPanelProfileImage> _profileImages;
    [SerializeField] private TMP_Text friendsQtyLabel;

    [SerializeField] private GameObject friendsContainer;
    [SerializeField] private GameObject fbConnectContainer;
    [SerializeField] private GameObject friendsSectionDivider;
    [SerializeField] private GameObject guestFbContainer;

    /// <summary>
    /// Used only for the first momentum band on the own profile, as a blurred preview.
    /// </summary>
    public const string MOMENTUM_BLUR_FILE_NAME = "buckingham-palace_blur";
    /// <summary>
    /// Indexed by momentum band: the band between MOMENTUM_GOALS[i-1] and MOMENTUM_GOALS[i] uses
    /// entry i-2, and the top band uses entry MOMENTUM_GOALS.Length-2. The array therefore needs at
    /// least MOMENTUM_GOALS.Length-1 entries.
    /// </summary>
    public static readonly string[] MOMENTUM_FILE_NAMES = new string[] { "buckingham-palace", "colloseum", "Taj-mahal", "giza", "eifel", "CN-TOWER", "burj-khalifa", "Sydney-Harbour-Bridge", "brooklyn-bridge", "golden-gate-bridge", "Mount-fuji", "Denali", "everest", "OZONE", "stratosphere", "Mesosphere", "thermosphere", "past-thermosphere" };

    [Space]
    [Header("Momentum")]

    [SerializeField] private Image imageview;
    [SerializeField] private WELRERENText tileDistanceRef;
    [SerializeField] private UIEffect blurr;
    [SerializeField] private Image lockImage;
    [SerializeField] private TMP_Text quote;
    [SerializeField] private GameObject momentumGo;

    [Space]
    [Header("PSPN")]

    [SerializeField] private RectTransform otherGamesSectionRT;
    [SerializeField] private TMP_Text otherGamesLabel;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private GameObject textPanel;
    [SerializeField] private GameObject profileV2CrossPromoPrefab;
    [SerializeField] private Transform profileV2CrossPromoParent;
    [SerializeField] private GameObject incentiveBanner;

    /// <summary>
    /// Static so any screen or popup can notify every open profile screen; the Raise helpers below
    /// invoke them.
    /// </summary>
    public static Action<string> OnUpdatedProfilePic;
    public static Action OnUpdatedPlayerName;
    public static Action OnUpdatedAbout;
    public static Action OnFriendAdded;

    /// <summary>
    /// Profile being shown. Most setup, tracking and button handlers read _data.RefId, so they need
    /// it set by SetupMyData or SetupOppData first.
    /// </summary>
    protected ProfileData _data;
    /// <summary>
    /// Set only by SetupMyData. It decides the footer spacer and bottom panel visibility, and it is
    /// passed to the options panel and the unique-words popup.
    /// </summary>
    private bool fromBottomPanel = false;
    protected bool isMyProfile = false;
    protected bool fromMyProfile;
    protected string source = "";
    /// <summary>
    /// Set to true when the source string is "best_match", which makes the back button reopen the
    /// best-match carousel.
    /// </summary>
    protected bool fromBestMatch = false;
    /// <summary>
    /// Set by SetupVersusStatObjs when head-to-head games exist; it picks the scroll threshold for
    /// opponent profiles.
    /// </summary>
    protected bool isVsDataAvilable = false;
    /// <summary>
    /// Static across instances. Once the other-games setup sets it, later setups skip per-game
    /// install tracking and ad-signature fetches for as long as it stays true.
    /// </summary>
    public static bool sameProfileSession = false;
    protected static string sourceForTracking = string.Empty;

    [Space]
    [Header("Top Nav")]

    [SerializeField] private ProfileV2NavButton editButton;
    [SerializeField] private ProfileV2NavButton shareButton;
    [SerializeField] private ProfileV2NavButton moreButton;
    [SerializeField] private ProfileV2NavButton friendButton;
    [SerializeField] private Sprite addFriendIcon;
    [SerializeField] private AnimationClip clip;
    [SerializeField] private AnimationClip clipReverse;
    [SerializeField] private GameObject animObj;
	[SerializeField] private ProfileV2NavButton editSlidingButton;
    [SerializeField] private ProfileV2NavButton shareSlidingButton;
	[SerializeField] private ProfileV2NavButton moreSlidingButton;
	[SerializeField] private QuestPanelProfileImage slidingProfileImage;
	[SerializeField] private ProfileV2NavButton slidingFriendButton;
	[SerializeField] private Sprite boltImage1;
	[SerializeField] private Sprite boltImage2;

    [Space]
    [Header("Sliding Panel")]

    protected bool _doScrollAnimation = false;
    protected bool _isScrollingEmbedded = false;
    protected float timeCheck = 0;
    /// <summary>
    /// Counts up toward the 1.5 second visibility check until _trackingFiredForThisView is set.
    /// </summary>
    protected float _trackingTimeCheck = 0;
    protected bool _trackingFiredForThisView = false;

    [Space]
    [Header("Sliding Panel")]

    protected MultiPlayerGame inProgressGame = null;

    [Space]
    [Header("Top Nav")]

    [SerializeField] private GameObject footerPanel;
    [SerializeField] private GameObject footerSpacer;

    /// <summary>
    /// Chooses the bottom button label and width in RefreshBottomCta and the action in
    /// BottomCtaAction.
    /// </summary>
    public BottomButtonState bottomButtonState = BottomButtonState.PLAY;

    #region events

    /// <summary>
    /// The null-conditional invoke turns each raise into a no-op when nothing is subscribed.
    /// </summary>
    public static void RaiseUpdatedProfilePic(string filename = "") => OnUpdatedProfilePic?.Invoke(filename);
    public static void RaiseUpdatedPlayerName() => OnUpdatedPlayerName?.Invoke();
    public static void RaiseUpdatedAbout() => OnUpdatedAbout?.Invoke();
    public static void FriendAdded() => OnFriendAdded?.Invoke();

    /// <summary>
    /// Mini board counts come from the local Game, so the section is offered only on the own
    /// profile and only when broadcast is unlocked.
    /// </summary>
    protected bool IsMiniGameboardEnabled
    {
        get
        {
            return isMyProfile && BroadcastDataManager.CheckIfBroadcastUnlocked();
        }
    }

    protected int MiniGameboardWinCount
    {
        get
        {
            return Game.MiniGameWinCount;
        }
    }

    protected int MiniGameboardLostCount
    {
        get
        {
            return Game.MiniGameLossCount;
        }
    }

    /// <summary>
    /// Instance handlers are attached to static events, so every live profile screen reacts to each
    /// broadcast. OnDestroy must detach the same handlers, or the static events keep destroyed
    /// instances referenced.
    /// </summary>
    public virtual void Awake()
    {
        scrollRect.onValueChanged.AddListener(OnScroll);
        OnUpdatedProfilePic += LoadImage;
        OnUpdatedPlayerName += UpdatePlayerName;
        OnUpdatedAbout += UpdateAbout;
        OnFriendAdded += HideAddFriendButton;

        GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
    }

    protected virtual void OnDestroy()
    {
        if (imageview != null)
        {
            imageview = null;
        }

        // Removes every listener on this scrollRect, not only OnScroll.
        scrollRect.onValueChanged.RemoveAllListeners();
        OnUpdatedProfilePic -= LoadImage;
        OnUpdatedPlayerName -= UpdatePlayerName;
        OnUpdatedAbout -= UpdateAbout;
        OnFriendAdded -= HideAddFriendButton;

        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
    }

    #endregion

    #region Ui

    /// <summary>
    /// Backbutton on header
    /// </summary>
    public void OnBackButtonPressed()
    {
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// Hardwarebutton backpress
    /// </summary>

    public override void HardwareBackButtonPressed()
    {
        // track back button
        if (isMyProfile)
            Track.TrackCounter("main", "footer", "profile", "back", "", "", "", "", "");
        else
            Track.TrackCounter("dialog", "", "", "opp_profile", "back", source, _data.RefId, "", "");

        SoundController.data.playTap();

        // Runs after the base handling, so the checks below see the screen stack as the base call
        // left it.
        base.HardwareBackButtonPressed();

        // When another profile screen (V2 or V3) is now on top, nothing is reopened.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV2)) || PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)))
        {
            // don't take back.
        }
        else if (!fromMyProfile && !isMyProfile)
        {
            // Only opponent profiles that were not opened from the own profile return to the card
            // or carousel they came from.
            if (fromBestMatch)
            {
                UIController.instance.OpenBestMatchCarousel(BestMatchRecyclerElement.indexToShow);
            }
            else if (!PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
            {
                // Reopens the match-of-the-day card only when the current match of the day is the
                // same player the last such card showed; otherwise the regular card is restored
                // with its stored ref id, action and button state.
                if (MatchOfTheDay.GetMOTD() != null && MatchOfTheDay.GetMOTD().RefId == MotdProfileCard.PrevRefId)
                {
                    UIController.instance.ShowMotdProfileCard(MotdProfileCard.PrevRefId, MotdProfileCard.PrevButtonAction, MotdProfileCard.PrevBottomButtonState);
                }
                else
                {
                    UIController.instance.ShowProfileCard(ProfileCard.PrevRefId, ProfileCard.PrevButtonAction, ProfileCard.PrevBottomButtonState);
                }
            }
        }
    }

    /// <summary>
    /// On Click/Drag Anywhere On the Screen
    /// </summary>
    public void OnClickOrDrag()
    {
        HideXpPopup();
    }

    /// <summary>
    /// Expected layout: parameters[0] is a bool. When it is true, [1] is the from-bottom-panel bool
    /// and [2] is the tracking source. When it is false, [1] is the ProfileData, [2] the
    /// BottomButtonState, [3] fromMyProfile, [4] the source, [5] an int, [6] the CTA and [7] the
    /// tracking source. Wrong types throw on the casts, and a short array throws on indexing. Any
    /// other first parameter skips setup.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is bool)
        {
            // Cleared before either branch, so an own-profile setup never keeps a rematch action
            // from an earlier opponent setup of this instance.
            _bottomButtonCTA = null;
            if ((bool) parameters[0])
            {
                sourceForTracking = (string) parameters[2];
                SetupMyData((bool) parameters[1]);
            }
            else
            {
                sourceForTracking = (string) parameters[7];
                SetupOppData(parameters[1] as ProfileData, (BottomButtonState) parameters[2], (bool) parameters[3], (string) parameters[4], (int) parameters[5], (UnityAction) parameters[6]);
            }
        }
        return base.Initialize();
    }

    /// <summary>
    /// Own data is looked up by UserWrapper.SyncId. When that returns null, the method leaves
    /// before any flag or UI changes, so whatever was shown before stays.
    /// </summary>
    public void SetupMyData(bool fbp)
    {
        _data = ProfileManager.GetProfileData(UserWrapper.SyncId, false);
        if (_data == null)
            return;
        fromBottomPanel = fbp;
        isMyProfile = true;
        SetupUi();

        UIController.instance.ToggleBottomPanel(fbp);
    }

    /// <summary>
    /// The bottom panel is switched off before the screen hides, whatever mode it was opened in.
    /// </summary>
    public override void DoBeforeHide()
    {
        UIController.instance.ToggleBottomPanel(false);
    }

    /// <summary>
    /// Fields are stored before SetupUi because SetupUi and RefreshBottomCta read source,
    /// bottomButtonState and _data.
    /// </summary>
    public void SetupOppData(ProfileData pd, BottomButtonState bbState, bool _fromMyProfile = false, string src = "", int prevScreen = -1, UnityAction buttonCTA = null)
    {
        source = src;
        fromMyProfile = _fromMyProfile;
        bottomButtonState = bbState;
        _data = pd;
        _bottomButtonCTA = buttonCTA;
        if (src == "best_match") fromBestMatch = true;
        SetupUi();
        UIController.instance.ToggleBottomPanel(false);
    }

    /// <summary>
    /// Load Profile Image From File
    /// </summary>
    /// <param name="filename">The path to the file to load</param>
    public void LoadImage(string filename = "")
    {
        // The header image and the sliding top-nav image are both rebuilt from _data, so they stay
        // in step whenever the profile-pic event fires.
        playerImage.Setup(_data, false, "", false);
        slidingProfileImage.Setup(_data, false, "", false);
    }

    /// <summary>
    /// Update Player's Name on Profile
    /// </summary>
    public void UpdatePlayerName()
    {
        // Reads the local Game.Name, not _data, and keeps the first name trimmed to 16 characters,
        // as SetupUi does.
        playerName.text = Util.GetTrimmedName(Util.getFirstName(Game.Name), 16);
        // The inner group is rebuilt first so the outer vertical list measures the new header
        // size.
        LayoutRebuilder.ForceRebuildLayoutImmediate(playerDetails);
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentVerticalLayoutGroup);
    }

    /// <summary>
    /// Update Player's About Session on Profile
    /// </summary>
    public void UpdateAbout()
    {
        aboutMe.text = Game.About;
    }

    /// <summary>
    /// Setup UI Properties
    /// </summary>
    public void SetupUi()
    {
        // In experiment 1, the other-games block is moved into the own detailed-stats area as its
        // second child before the sections are filled.
        if (isMyProfile) {
            if (Experiments.PSPNProfileOptimization == 1) {
                otherGamesSectionRT.SetParent(myDetailedStatsStart.transform);
                otherGamesSectionRT.SetSiblingIndex(1);
            }
        }

        HideXpPopup();

        if (_data != null)
        {
            playerName.text = Util.GetTrimmedName(Util.getFirstName(_data.Name), 16);
            if(Experiments.Subscriptions != 0) {
                playerImage.CheckAndShowSubscriptionIcon(_data.RefId);
            }
            // LoadImage also refreshes the sliding nav image, so both pictures match the new
            // _data.
            LoadImage();
            // joined on
            if (_data.JoinedOn > 0)
            {
                joinedOn.text = "JOINED: %date%".Replace("%date%", PSUtil.ConvertTimestampToDateString(_data.JoinedOn));
            }
            else
            {
                // A JoinedOn of zero or less hides the label instead of printing a date.
                joinedOn.gameObject.SetActive(false);
            }
            // about me
            aboutMe.text = _data.About;
            // xp progression stuff
            profileLevel.text = _data.CurrentLevel.ToString();

            // Either the new badge or the old level icon is shown, never both.
            LpLevelBadge.gameObject.SetActive(LevelProgressionManager.IsFeatureOn);
            levelIconButton.gameObject.SetActive(!LevelProgressionManager.IsFeatureOn);

            if (isMyProfile)
            {
                float xpBarValue = Util.NormalizedProgressValue(Game.CurrentLevelProgress, Game.NextLevelTarget);
                // Nonzero progress is raised to 0.08 so a sliver stays visible: 0.025 becomes
                // 0.08, while 0 stays empty and 0.5 is unchanged.
                if (xpBarValue < 0.08 && xpBarValue > 0) xpBarValue = 0.08f;
                xpBar.value = xpBarValue;
                profileXpText.text = Game.CurrentLevelProgress.ToString() + "/" +  Game.NextLevelTarget.ToString() + " xp";
                xpBarHeader.text = "Level: %lvl%".Replace("%lvl%", _data.CurrentLevel.ToString());

                // The own badge uses LevelProgressionManager.CurrentLevel, while the opponent
                // badge below uses _data.CurrentLevel.
                LpLevelBadge.SetText(LevelProgressionManager.CurrentLevel.ToString());
            }
            else
            {
                levelIconButton.enabled = false;

                // The opponent level is capped at the total: with TotalLevels 50 and a stored
                // level of 63, the badge reads 50.
                if (_data.CurrentLevel > LevelProgressionManager.TotalLevels)
                {
                    LpLevelBadge.SetText(LevelProgressionManager.TotalLevels.ToString());
                }
                else
                {
                    LpLevelBadge.SetText(_data.CurrentLevel.ToString());
                }
            }

            // classic setup
            var pDataClassic = new ProfileScreenV2ProgressBarSection.ProfileScreenV2ProgressBarSectionData();
            pDataClassic.HeaderText = "Classic Board";
            pDataClassic.WinCount = _data.WinValue;
            pDataClassic.LostCount = _data.LossValue;
            // The classic section is always filled from _data's win and loss totals.
            classicWinLoss.Setup(pDataClassic);

            // mini setup
            if (IsMiniGameboardEnabled)
            {
                var pDataOpenChallenge = new ProfileScreenV2ProgressBarSection.ProfileScreenV2ProgressBarSectionData();
                pDataOpenChallenge.HeaderText = "Open Challenge";
                pDataOpenChallenge.WinCount = MiniGameboardWinCount;
                pDataOpenChallenge.LostCount = MiniGameboardLostCount;
                miniWinLoss.Setup(pDataOpenChallenge);
            }
            else
            {
                // Hidden rather than filled with zeros when mini counts are not offered.
                miniWinLoss.gameObject.SetActive(false);
            }
            
            // stats comparison
            if (!isMyProfile)
            {
                statsContainer.SetActive(true);

                // The left picture always shows the local player's own profile data, beside the
                // opponent's picture.
                myStatPic.Setup(ProfileManager.GetProfileData(UserWrapper.SyncId));
                theirStatPic.Setup(_data);
                myStats[0].text = Game.GetAverageWordScore().ToString();
                theirStats[0].text = _data.AvgWordScore.ToString();
                myStats[1].text = Game.GetAverageGameScore().ToString();
                theirStats[1].text = _data.AvgGameScore.ToString();
                myStats[2].text = Game.WinValue.ToString();
                theirStats[2].text = _data.WinValue.ToString();
            }
            else
            {
                statsContainer.SetActive(false);
            }

            // highest scoring word and longest scoring word
            // highest word
            if (!isMyProfile || Game.BestWordId < 1)
            {
                // Best and longest words come from local Game stats, so they appear only on the
                // own profile and only when the stored word id is 1 or more.
                highestWordGameObject.SetActive(false);
            }
            else
            {
                string word = WordListManager.GetWordForIndex(Game.BestWordId);
                highestWordGameObject.SetActive(true);
                highestScoringWord.Init(word, Game.BestWordScore.ToString(), true);
            }

            // longest word
            if (!isMyProfile || Game.LongestWordId < 1)
            {
                longestWordGameObject.SetActive(false);
            }
            else
            {
                string word = WordListManager.GetWordForIndex(Game.LongestWordId);
                longestWordGameObject.SetActive(true);
                longestScoringWord.Init(word, Game.LongestWordScore.ToString(), true);
            }

            // Both friend buttons start hidden; the opponent branch shows them again only for
            // suggested friends.
            HideAddFriendButton();

            RectTransform footerSpacerRect = footerSpacer.GetComponent<RectTransform>();
            // 230 is the spacer height for the own profile; the opponent branch overrides it to
            // 185 when the bottom CTA footer is shown.
            footerSpacerRect.sizeDelta = new Vector2(footerSpacerRect.sizeDelta.x, 230.0f);

            if (isMyProfile)
            {
                // hide the bottom js Panel
                footerPanel.SetActive(false);

                // setup wowMomentsData
                wowMoment30Text.text = Game.WowThirtyPlusBingos.ToString();
                wowMoment50Text.text = Game.WowFiftyPlusBingos.ToString();
                wowMoment100Text.text = Game.WowHundredPlusBingo.ToString();
                wowMoment7Text.text = Game.WowSevenTiles.ToString();

                // Shows the size of the unique-words collection, not a stored counter.
                uniqueWordsCount.text = Game.UniqueWordsFormed.Count.ToString();

                // setup bonus tiles section
                if (bonusTilesBarGraph.BarGraphSectionEnabled)
                {
                    bonusTilesSection.SetActive(true);
                    bonusTilesBarGraph.Setup();
                }
                else
                {
                    bonusTilesSection.SetActive(false);
                }

                // badges
                SetupBadges();

                // friends
                SetupFriends();

                // is Fb logged in
                if (Util.IsFbLoggedIn())
                {
                    fbConnectContainer.SetActive(false);
                }
                else
                {
                    fbConnectContainer.SetActive(true);
                }
                seeFullProfilePrompt.SetActive(false);
                // The prompt was just hidden, so in experiment 1 this branch always runs and
                // shrinks the other-games section by the prompt's height. Experiment 2 grows it by
                // the banner's height instead. Both changes are relative to the current height.
                if (Experiments.PSPNProfileOptimization == 1 && !this.seeFullProfilePrompt.activeSelf) {
                    otherGamesSectionRT.sizeDelta = new Vector2(otherGamesSectionRT.sizeDelta.x, otherGamesSectionRT.sizeDelta.y - this.seeFullProfilePrompt.GetComponent<RectTransform>().sizeDelta.y);
                }
                else if (Experiments.PSPNProfileOptimization == 2) {
                    incentiveBanner.SetActive(true);
                    otherGamesSectionRT.sizeDelta = new Vector2(otherGamesSectionRT.sizeDelta.x, otherGamesSectionRT.sizeDelta.y + incentiveBanner.GetComponent<RectTransform>().sizeDelta.y);
                }

                // head to head stats display
                h2hStats.SetActive(false);

                // setup my momentum
                SetupMomentum();

                // setup other games
                SetupMyOtherGames();

                // hide spacer
                if (fromBottomPanel)
                {
                    // The spacer and bottom panel follow fromBottomPanel, so an own profile opened
                    // from elsewhere has neither.
                    footerSpacer.SetActive(true);
                    UIController.instance.ToggleBottomPanel(true);
                }
                else
                {
                    footerSpacer.SetActive(false);
                    UIController.instance.ToggleBottomPanel(false);
                }
            }
            else
            {
                // The badge list arrow and button are switched off, so opponents cannot open the
                // full badge screen.
                arrowAllBadges.gameObject.SetActive(false);
                seeAllBadgesButton.enabled = false;
                footerPanel.SetActive(true);
                footerSpacerRect.sizeDelta = new Vector2(footerSpacerRect.sizeDelta.x, 185.0f);
                footerSpacer.SetActive(true);
                // Sets the bottom button text and width from bottomButtonState before the footer
                // is seen.
                RefreshBottomCta();
                guestFbContainer.SetActive(false);
                myDetailedStatsStart.SetActive(false);
                myDetailedStatsEnd.SetActive(false);
                // hide my profile sections
                friendsContainer.SetActive(false);
                friendsSectionDivider.SetActive(false);
            
                friendButton.gameObject.SetActive(false);
				slidingFriendButton.gameObject.SetActive(false);

                // Head-to-head, badges and momentum can only appear for suggested, game or
                // Facebook-playing friends; anyone else gets those sections hidden.
                if (FriendsDataManager.IsSuggestedFriend(_data.RefId) || FriendsDataManager.IsGameFriend(_data.RefId) || FriendsDataManager.IsFbPlayingFriend(_data.RefId))
                {
                    // setup head to head stats
                    SetupVersusStatObjs();
                }
                else
                {
                    sectionDividerForIncompleteProfile.SetActive(false);
                    badgesParentContainer.SetActive(false);
                    h2hStats.SetActive(false);
                    momentumGo.SetActive(false);
                }

				// add as friend
                if (FriendsDataManager.IsSuggestedFriend(_data.RefId))
                {
                    // A suggested friend gets the add-friend action in both the full and the
                    // sliding nav.
                    friendButton.gameObject.SetActive(true);
					slidingFriendButton.gameObject.SetActive(true);
                    friendButton.Refresh(addFriendIcon, "Add Friend");
                    slidingFriendButton.Refresh(addFriendIcon, "Add Friend");
                }

				editButton.gameObject.SetActive(false);
                editSlidingButton.gameObject.SetActive(false);

                shareButton.gameObject.SetActive(false);
                shareSlidingButton.gameObject.SetActive(false);

				// setup opponent other games
				SetupOppOtherGames();
			}
			
			// Rebuilt once more after all sections are toggled, so the scroll content height
			// matches what is visible.
			LayoutRebuilder.ForceRebuildLayoutImmediate(contentVerticalLayoutGroup);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(contentVerticalLayoutGroup);
    }

    /// <summary>
    /// once added as friend, close the add friend option in Top Nav
    /// </summary>
    public void HideAddFriendButton()
    {
        // Also subscribed to OnFriendAdded, so adding a friend from any open profile hides these
        // buttons on every instance.
        friendButton.gameObject.SetActive(false);
		slidingFriendButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// share one's profile on mobile's native share option
    /// </summary>
    public static void MyProfileShare()
    {
        // Static and built only from Game and Strings, so it shares the local player's stats no
        // matter which profile is on screen.
        string shareText = Strings.PROFILE_SHARE_TEXT + "\n\n"; 
        shareText += "Games won: %val1% | Average Word Score: %val2% | Average Game Score: %val3% | Highest game score: %val4%"
            .Replace("%val1%", Game.WinValue.ToString())
            .Replace("%val2%", Game.GetAverageWordScore().ToString())
            .Replace("%val3%", Game.GetAverageGameScore().ToString())
            .Replace("%val4%", Game.HighestScore.ToString());
        // PlayerPrefs.GetString returns an empty string when the key is missing, so the text then
        // ends in two newlines.
        shareText += "\n\n" + PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK"); 
        // Fills placeholders that may appear in PROFILE_SHARE_TEXT: a WinPercentage of 57.6
        // becomes "58%".
        shareText = shareText.Replace("%PERCENTAGE%", Mathf.RoundToInt(Game.WinPercentage) + "%");
        shareText = shareText.Replace("%HIGHEST SCORE%", Mathf.RoundToInt(Game.HighestScore).ToString());
        Util.OpenNativeShareDialog(shareText, "profile");
    }

    /// <summary>
    /// click on top nav share button
    /// </summary>
    public void TopNavShareClicked()
    {
        Track.TrackCounter("main", "footer", "profile", "share", "", "", "", "", "");
        SoundController.data.playTap();
        MyProfileShare();
    }

    /// <summary>
    /// click on top nao friend button to send a friendRequest to opponent
    /// </summary>
    public void TopNavFriendAction()
    {
        Track.TrackCounter("dialog", "", "", "opp_profile", "add_friend", source, _data.RefId, "", "");
        SoundController.data.playTap();

        // Without a connection, only a notification is shown and no friend is added.
        if (!UIController.instance.CheckForInternet(false)) 
        { 
            UIController.instance.ShowInPlayNotif("", "noInternet"); 
        }
        else
        {
            // Adds the friend, then raises FriendAdded so every subscribed screen hides its
            // add-friend buttons before the confirmation is shown.
            FriendsDataManager.AddAsGameFriend(_data.RefId);
            FriendAdded();
            UIController.instance.ShowInPlayNotif(_data.RefId, Util.getFirstName(_data.Name) + " has been added as your friend");
            Track.TrackCounter("push", "receive", "in_game", "add_friend", "", "", "", "", "");
        }
    }

    /// <summary>
    /// click on top nav report/settings option
    /// </summary>
    public void TopNavMoreClicked()
    {
        if (isMyProfile)
        {
            Track.TrackCounter("main", "footer", "profile", "profile_settings", "", "", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "opp_profile", "profile_settings", source, _data.RefId, "", "");
        }
        SoundController.data.playTap();
        // Opens the options panel for whichever profile is shown, with the bottom-panel flag.
        UIController.instance.ShowChatOptionsPanel(_data, fromBottomPanel);
    }

    /// <summary>
    /// click on top nav edit to open the edit profile panel
    /// </summary>
    public void TopNavEditClicked()
    {
        Track.TrackCounter("main", "footer", "profile", "edit", "", "", "", "", "");
        PSScreenManager.ShowPopupImmediate<EditProfileV2>(new object[] { });
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "profile", "edit", "", "", "", "", "");
        Util.CurScreen = 18;
    }

    /// <summary>
    /// Returns false for a fixed set of exact ref ids and for any id containing the solo-play
    /// marker; every other string returns true. A null argument throws on the first Equals call.
    /// </summary>
    public static bool IsRefIdValidForProfile(string refIdToCheck)
    {
        bool isValid = true;
        if (refIdToCheck.Equals("cna"))
        {
            isValid = false;
        }
        else if (refIdToCheck.Equals("%BOT%"))
        {
            isValid = false;
        }
        else if (refIdToCheck.Contains("%SOLOPLAY%"))
        {
            isValid = false;
        }
        else if (refIdToCheck.Equals("%D0FTUEBOT%"))
        {
            isValid = false;
        }
        else if (refIdToCheck.Equals("na"))
        {
            isValid = false;
        }
        else if (refIdToCheck.Equals("fna"))
        {
            isValid = false;
        }

        return isValid;
    }

    /// <summary>
    /// show/setup head to head stats if available
    /// </summary>
    protected void SetupVersusStatObjs()
    {
        // The returned object is used without a null check, and its TotalGames decides between the
        // full and the hidden layout.
        VersusStat vsObj = VersusStatManager.GetVersusStatObject(_data.RefId, true);
        if (vsObj.TotalGames > 0)
        {
            // Set before SetupMomentum and also used later by the scroll threshold, so unlocked
            // opponent profiles switch the nav at 0.9375.
            isVsDataAvilable = true;
            SetupMomentum();
            // show h2h stats
            seeFullProfilePrompt.SetActive(false);
            h2hStats.SetActive(true);
            myH2Hstats[0].text = vsObj.TotalSelfWins.ToString();
            myH2Hstats[1].text = vsObj.TotalSelfPlayedWords.ToString();
            myH2Hstats[2].text = vsObj.TotalSelfGameScore.ToString();
            theirH2Hstats[0].text = vsObj.TotalOppWins.ToString();
            theirH2Hstats[1].text = vsObj.TotalOppPlayedWords.ToString();
            theirH2Hstats[2].text = vsObj.TotalOppGameScore.ToString();

            // Badges are filled only for opponents with at least one head-to-head game.
            SetupBadges();
        }
        else
        {
            // With no games played together, the same four parts are hidden as for non-friends.
            sectionDividerForIncompleteProfile.SetActive(false);
            badgesParentContainer.SetActive(false);
            h2hStats.SetActive(false);
            momentumGo.SetActive(false);
        }
    }

    protected void SetupMomentum()
    {
        // Distance is 0.05 of total tiles, truncated: 1234 tiles gives 61.7, stored as 61.
        int tileMeters = (int) (_data.TotalTilesUsed * 0.05);
        tileDistanceRef.text = "" + tileMeters;

        // In the first band the own profile shows the blurred preview with the lock left as it is,
        // while an opponent's momentum section and divider are hidden.
        if (tileMeters >= Constants.MOMENTUM_GOALS[0] && tileMeters < Constants.MOMENTUM_GOALS[1])
        {
            if (isMyProfile)
            {
                imageview.sprite = WarsAssetLoader.LoadAsset(imageview.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, MOMENTUM_BLUR_FILE_NAME, "popupassetbundle") as Sprite;
            }
            else
            {
                momentumGo.SetActive(false);
                sectionDividerForIncompleteProfile.SetActive(false);
            }
		}
        else if (tileMeters >= Constants.MOMENTUM_GOALS[Constants.MOMENTUM_GOALS.Length - 1])
        {
            // At or above the last goal, the image is MOMENTUM_FILE_NAMES at
            // MOMENTUM_GOALS.Length-2 and the lock is removed.
            string spriteName = MOMENTUM_FILE_NAMES[Constants.MOMENTUM_GOALS.Length - 2];
            imageview.sprite = WarsAssetLoader.LoadAsset(imageview.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, spriteName, "popupassetbundle") as Sprite;

            lockImage.gameObject.SetActive(false);

            if (isMyProfile)
            {
                // The last quote shows meters beyond the final goal: with a last goal of 1000 and
                // 1250 meters, %meters% becomes 250.
                quote.text = Strings.mySmallText + Strings.MOMENTUM_QUOTES[Strings.MOMENTUM_QUOTES.Length - 1].Replace("%meters%", "" + (tileMeters - Constants.MOMENTUM_GOALS[Constants.MOMENTUM_GOALS.Length - 1]));
            }
            else
            {
                quote.text = Strings.opponentSmallText + Strings.MOMENTUM_QUOTES[Strings.MOMENTUM_QUOTES.Length - 1].Replace("%meters%", "" + (tileMeters - Constants.MOMENTUM_GOALS[Constants.MOMENTUM_GOALS.Length - 1]));
            }
        }
        else
        {
            // Checks each band from goals[1] upward; band i uses quote and image i-2, so the band
            // just after the blurred first band shows the first, unblurred image. Values below
            // goals[0] match no branch and leave image, quote and lock as they were.
            for (int i = 2; i < Constants.MOMENTUM_GOALS.Length; i++)
            {
                if (tileMeters >= Constants.MOMENTUM_GOALS[i - 1] && tileMeters < Constants.MOMENTUM_GOALS[i])
                {
                    lockImage.gameObject.SetActive(false);

                    if (isMyProfile)
                    {
                        quote.text = Strings.myText + Strings.MOMENTUM_QUOTES[i - 2];
                    }
                    else
                    {
                        quote.text = Strings.opponentText + Strings.MOMENTUM_QUOTES[i - 2];
                    }

                    string spriteName = MOMENTUM_FILE_NAMES[i - 2];
                    imageview.sprite = WarsAssetLoader.LoadAsset(imageview.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, spriteName, "popupassetbundle") as Sprite;
                }
            }
        }
    }

    /// <summary>
    /// Seeds Unity's shared Random with the first four bytes of the MD5 hash of the profile's
    /// RefId, so a given player always yields the same pick. The pick is weighted: for weights
    /// [3,1,6] the sum is 10, and a draw of 4 goes 4-3=1, then 1-1=0, which selects index 1. An
    /// empty list or a zero sum returns 0, and a zero weight is never chosen while the sum is
    /// positive. Callers must reseed afterwards if later draws should differ.
    /// </summary>
    public int SelectWeightedRiggedRandom(List<int> weightsArray)
    {
        int randomIndex = 0;
        int sumOfWeights = 0;
        int randomOutcomeIndex;
        MD5 md5 = MD5.Create();
        var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_data.RefId));
        int intByte = BitConverter.ToInt32(hash, 0);
        UnityEngine.Random.InitState(intByte);
        for (int i = 0; i < weightsArray.Count; i++)
        {
            sumOfWeights += weightsArray[i];
        }
        if (sumOfWeights > 0)
        {
            // Range with int bounds excludes the upper bound, so the draw is 1 through
            // sumOfWeights inclusive.
            randomOutcomeIndex = UnityEngine.Random.Range(1, sumOfWeights + 1);
            for (int i = 0; i < weightsArray.Count; i++)
            {
                randomOutcomeIndex -= weightsArray[i];
                if (randomOutcomeIndex <= 0)
                {
                    randomIndex = i;
                    break;
                }
            }
        }

        return randomIndex;
    }

	/// <summary>
    /// setup opponent other games info
    /// </summary>
	protected void SetupOppOtherGames()
    {
		// The label starts with three spaces, followed by the opponent's first name.
		otherGamesLabel.text = "   " +  "%name% playing other games".Replace("%name%", Util.getFirstName(_data.Name));

        List<int> eligibleOtherGames = new List<int>();
        List<int> installedGames = new List<int>();
        HashSet<int> prohibitedOthergames = new HashSet<int>();

        // Id 10 is always left out, and three more ids are left out on iOS; all other keys of
        // PSGAMES are considered.
        prohibitedOthergames.Add(10);

        // ios specific
        if (PSUtil.GetPlatform() == Platforms.iOS)
        {
            prohibitedOthergames.Add(12);
            prohibitedOthergames.Add(17);
            prohibitedOthergames.Add(20);
        }

        List<int> gamesCtaToFetch = new List<int>();

        // Each allowed game is either installed, and shown as is, or eligible for promotion. Only
        // eligible games are tracked and queued for ad signatures, and only while
        // sameProfileSession is false.
        foreach (var item in QuestsWrapper.PSGAMES)
        {
            if (!prohibitedOthergames.Contains(item.Key))
            {
                if (ProfileV2CrossPromo.IsGameInstalled(item.Key))
                {
                    installedGames.Add(item.Key);
                }
                else
                {
                    eligibleOtherGames.Add(item.Key);
                    if (!sameProfileSession)
                    {
                        gamesCtaToFetch.Add(item.Key);
                        Quests.HitAdjustTracking((int)PSConstants.SOURCE_ADJUST_EVENT_TRACK.GAME_INSTALL_PROFILE, item.Key.ToString());
                    }
                }
            }
        }

        // Called even when the list is empty, which is every time after sameProfileSession is set.
        PSPNSkAdNetwork.FetchAdSignatureDelayed(gamesCtaToFetch, PSConstants.SKADNETWORK_CAMPAIGNS.PROFILE);
        sameProfileSession = true;
        
        // Weights are cut to the eligible count so the pick indexes eligibleOtherGames: 4 eligible
        // and 6 weights use the first 4. If there are fewer weights than games, only the first
        // games can be picked.
        int weightIndex = eligibleOtherGames.Count;
        if (Runtime.PspnGamesInstallProbablities.Count < weightIndex)
        {
            weightIndex = Runtime.PspnGamesInstallProbablities.Count;
        }
        int randomIndex = SelectWeightedRiggedRandom(Runtime.PspnGamesInstallProbablities.Take(weightIndex).ToList());

        // set seed
        UnityEngine.Random.InitState((int)PSUtil.GetCurrentTimestamp());
        // A single not-installed game is appended after the installed ones, which makes it the
        // last item.
        if (eligibleOtherGames.Count > 0) installedGames.Add(eligibleOtherGames[randomIndex]);

        if (eligibleOtherGames.Count > 0) {
            descriptionText.text = "";
            // The description belongs to that appended pick, since it sits at the end of
            // installedGames.
            if (Strings.OTHERGAMES.ContainsKey(installedGames[installedGames.Count - 1])) {
                descriptionText.text = Strings.OTHERGAMES[installedGames[installedGames.Count - 1]];
            }
        }
        else
        {
            textPanel.SetActive(false);
        }

        // Tiles are instantiated under the shared parent for the installed games plus the picked
        // one, skipping id 10.
        foreach (var gameId in installedGames)
        {
            if (gameId != 10)
            {
                GameObject objProfileCrossPromo = Instantiate(profileV2CrossPromoPrefab, profileV2CrossPromoParent);
                objProfileCrossPromo.SetActive(true);
                ProfileV2CrossPromo objProfileCrossPromoComp = objProfileCrossPromo.GetComponent<ProfileV2CrossPromo>();
                objProfileCrossPromoComp.Setup(gameId, delegate () { objProfileCrossPromoComp.setAllActive(); }, true, true);
            }
        }
    }

    /// <summary>
    /// setup other games info for my profile screen
    /// </summary>
    protected void SetupMyOtherGames()
    {
        // Uses the same split as the opponent version, but fetches ad signatures one game at a
        // time and then shows every eligible game, not just one pick.
        List<int> installedGames = new List<int>();
        List<int> eligibleOtherGames = new List<int>();
        HashSet<int> prohibitedOthergames = new HashSet<int>();

        prohibitedOthergames.Add(10);

        // ios specific
        if (PSUtil.GetPlatform() == Platforms.iOS)
        {
            prohibitedOthergames.Add(12);
            prohibitedOthergames.Add(17);
            prohibitedOthergames.Add(20);
        }

        foreach (var item in QuestsWrapper.PSGAMES)
        {
            if (!prohibitedOthergames.Contains(item.Key))
            {
                if (ProfileV2CrossPromo.IsGameInstalled(item.Key))
                {
                    installedGames.Add(item.Key);
                }
                else
                {
                    eligibleOtherGames.Add(item.Key);
                    if(!sameProfileSession)
                    {
                        PSPNSkAdNetwork.FetchAdSignatureDelayed(item.Key, PSConstants.SKADNETWORK_CAMPAIGNS.PROFILE);
                        Quests.HitAdjustTracking((int)PSConstants.SOURCE_ADJUST_EVENT_TRACK.GAME_INSTALL_PROFILE, item.Key.ToString());
                    }
                }
            }
        }
        sameProfileSession = true;
        List<int> combinedGames = new List<int>();

        // description of the first eligible game
        if (eligibleOtherGames.Count > 0) {
            // Describes eligibleOtherGames[0], which is second in the combined order when any game
            // is installed.
            descriptionText.text = "";
            if (Strings.OTHERGAMES.ContainsKey(eligibleOtherGames[0])) {
                descriptionText.text = Strings.OTHERGAMES[eligibleOtherGames[0]];
            }
        }
        else
        {
            textPanel.SetActive(false);
        }

        // Interleaves the two lists one from each side per pass: installed [A,B,C] with eligible
        // [X] gives A,X,B,C. Each pass takes at least one item while totalCount is above zero, so
        // the loop ends.
        int installedGamesIterator = 0;
        int eligibleOtherGamesIterator = 0;
        int totalCount = (installedGames.Count + eligibleOtherGames.Count);
        while (totalCount > 0)
        {
            if (installedGames.Count > installedGamesIterator)
            {
                combinedGames.Add(installedGames[installedGamesIterator]);
                installedGamesIterator += 1;
                totalCount -= 1;
            }
            if (eligibleOtherGames.Count > eligibleOtherGamesIterator)
            {
                combinedGames.Add(eligibleOtherGames[eligibleOtherGamesIterator]);
                eligibleOtherGamesIterator += 1;
                totalCount -= 1;
            }
        }

        foreach (var gameId in combinedGames)
        {
            if (gameId != 10)
            {
                GameObject objProfileCrossPromo = Instantiate(profileV2CrossPromoPrefab, profileV2CrossPromoParent);
                objProfileCrossPromo.SetActive(true);
                ProfileV2CrossPromo objProfileCrossPromoComp = objProfileCrossPromo.GetComponent<ProfileV2CrossPromo>();
                objProfileCrossPromoComp.Setup(gameId, delegate () { objProfileCrossPromoComp.setAllActive(); }, false, false);
            }
        }
        // When the reward experiment is on, the final tile order is recorded for it.
        if (PSPNProfileOptimization.IsRewardExperimentOn())
        {
            PSPNProfileOptimization.SetPSPNInstallGameData(combinedGames);
        }
    }

    /// <summary>
    /// update friends info on my profile: friends & friend count
    /// </summary>
    protected void SetupFriends()
    {
        // Up to three friends are picked by walking the sorted list from its end; entries whose
        // profile data is missing are skipped and the scan continues.
        List<VersusStat> versusFriendsList = FriendsDataManager.GetSortedVersusFriends(FriendsDataManager.FriendsSortingBy.SortingByGameCount);
        List<ProfileData> dataList = new List<ProfileData>();

        int maxCount = 3;
        if (versusFriendsList.Count < maxCount)
            maxCount = versusFriendsList.Count;

        int count = 0;

        for (int c = 0; c < versusFriendsList.Count && count < maxCount; c++)
        {
            var pd = ProfileManager.GetProfileData(versusFriendsList[versusFriendsList.Count - 1 - c].OppRefId);
            if (pd == null)
                continue;
            dataList.Add(pd);

            count++;
        }

        // With no usable friend, the container is hidden. The guest prompt and divider appear only
        // when the player is not logged in to Facebook.
        if (dataList.Count < 1)
        {
            friendsContainer.SetActive(false);
            friendsSectionDivider.SetActive(false);

            if (Util.IsFbLoggedIn())
            {
                guestFbContainer.SetActive(false);
            }
            else
            {
                friendsSectionDivider.SetActive(true);
                guestFbContainer.SetActive(true);
            }
        }
        else
        {
            guestFbContainer.SetActive(false);

            // The number shown counts all friends, not only the three pictured.
            friendsQtyLabel.text = FriendsDataManager.GetAllFriends(false, false).Count.ToString();

            for (int i = 0; i < _profileImages.Count; ++i)
            {
                _profileImages[i].gameObject.SetActive(false);
            }

            // Each shown image is set up with its friend's data; the rest stay hidden from the
            // loop above.
            for (int d = 0; d < dataList.Count && d < 3; d++)
            {
                _profileImages[d].gameObject.SetActive(true);
                _profileImages[d].Setup(dataList[d], true, "profile", true);
            }
        }
    }
    #endregion

    #region Controller

    /// <summary>
    /// Update Badges based on user's live status.
    /// </summary>
    protected void SetupBadges()
    {
        // The container is shown first, and each branch below may hide it again.
        badgesParentContainer.SetActive(true);
        string questsCompletedString;

        // Date labels start hidden, and only slots that get a quest show one.
        foreach (var dateText in badgeDateText)
        {
            dateText.gameObject.SetActive(false);
        }

        questsCompletedString = _data.QuestsCompleted;
        // A null or empty QuestsCompleted string hides the whole badge section.
        if (!string.IsNullOrEmpty(questsCompletedString))
        {
            var questsCompletedArray = Game.GetQuestsCompletedArray(questsCompletedString);

            // An empty parsed array hides the container, but the slots are still reset below.
            if (questsCompletedArray.Length == 0)
            {
                badgesParentContainer.SetActive(false);
            }

            // The count is parsed from _data.QuestsCompleted with a trailing comma removed.
            seeAll.text = GetBadgeCount(questsCompletedString).ToString();

            // set all badge button texture
            int numShown = 0;

            // All three slots are first reset to the default sprite, palette index _13 and visible
            // children, so slots without a quest keep the placeholder look.
            badgePlaceHolder[0].gameObject.SetActive(true);
            badgePlaceHolder[1].gameObject.SetActive(true);
            badgePlaceHolder[2].gameObject.SetActive(true);

            badgePlaceHolder[0].sprite = defaultBadgeSprite;
            badgePlaceHolder[0].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._13);
            badgePlaceHolder[0].OnThemedSetup();
            badgePlaceHolder[0].gameObject.transform.GetChild(0).gameObject.SetActive(true);
            badgePlaceHolder[0].gameObject.transform.GetChild(1).gameObject.SetActive(true);
            badgePlaceHolder[0].gameObject.transform.GetChild(2).gameObject.SetActive(true);

            badgePlaceHolder[1].sprite = defaultBadgeSprite;
            badgePlaceHolder[1].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._13);
            badgePlaceHolder[1].OnThemedSetup();
            badgePlaceHolder[1].gameObject.transform.GetChild(0).gameObject.SetActive(true);
            badgePlaceHolder[1].gameObject.transform.GetChild(1).gameObject.SetActive(true);
            badgePlaceHolder[1].gameObject.transform.GetChild(2).gameObject.SetActive(true);

            badgePlaceHolder[2].sprite = defaultBadgeSprite;
            badgePlaceHolder[2].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._13);
            badgePlaceHolder[2].OnThemedSetup();
            badgePlaceHolder[2].gameObject.transform.GetChild(0).gameObject.SetActive(true);
            badgePlaceHolder[2].gameObject.transform.GetChild(1).gameObject.SetActive(true);
            badgePlaceHolder[2].gameObject.transform.GetChild(2).gameObject.SetActive(true);


            // load latest 3 badges
            for (int p = questsCompletedArray.Length - 1; p >= 0 && numShown < 3; p--)
            {
                int questId = questsCompletedArray[p];
                Sprite spriteToSet = WeeklyQuests.GetSpriteForQuestId(questId);
                // A quest whose sprite is the disabled badge keeps the placeholder look, but still
                // gets a date and still uses up a slot.
                if (spriteToSet != disabledBadgeSprite)
                {
                    badgePlaceHolder[numShown].sprite = spriteToSet;
                    badgePlaceHolder[numShown].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
                    badgePlaceHolder[numShown].OnThemedSetup();
                    badgePlaceHolder[numShown].gameObject.transform.GetChild(0).gameObject.SetActive(false);
                    badgePlaceHolder[numShown].gameObject.transform.GetChild(1).gameObject.SetActive(false);
                    badgePlaceHolder[numShown].gameObject.transform.GetChild(2).gameObject.SetActive(false);
                }

                badgeDateText[numShown].gameObject.SetActive(true);

                // Quest id 0 is dated from Game.Created; every other quest is dated from its
                // StartTs.
                if (questId == 0)
                {
                    badgeDateText[numShown].text = PSUtil.ConvertTimestampToDateString(System.Convert.ToInt64(Game.Created));
                }
                else
                {
                    badgeDateText[numShown].text = PSUtil.ConvertTimestampToDateString(WeeklyQuests.GetQuestFromAllQuestsList(questId).StartTs);
                }

                Button button = badgePlaceHolder[numShown].gameObject.GetComponent<Button>();
                // Listeners are cleared first, so repeated setups do not stack click handlers.
                button.onClick.RemoveAllListeners();
                if (isMyProfile)
                {
                    // questId is declared inside the loop body, so each lambda keeps its own
                    // value.
                    button.onClick.AddListener(() => BadgeClick(questId));
                }
                else
                {
                    // On opponent profiles the slot is made unclickable, both as a raycast target
                    // and as a button.
                    button.gameObject.GetComponent<Image>().raycastTarget = false;
                    button.enabled = false;
                }
                numShown++;
            }

            // add button handler so that other badges can be seen
            for (int p = numShown; p < 3; p++)
            {
                Button button = badgePlaceHolder[p].gameObject.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                if (isMyProfile)
                {
                    button.onClick.AddListener(() => BadgeClick());
                }
                else
                {
                    button.gameObject.GetComponent<Image>().raycastTarget = false;
                    button.enabled = false;
                }
            }
        }
        else
        {
            badgesParentContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Load badge for a quest ID.
    /// </summary>
    /// <param name="id">The ID of the quest of which the badge is to be loaded.</param>
    /// <param name="s">Sprite to be loaded.</param>
    public void LoadBadgeForQuest(int id, Sprite s)
    {
        // Runs on every badge download. Only slots whose quest id matches the downloaded id are
        // overwritten, and num_shown counts every slot, as in SetupBadges.
        if (_data.QuestsCompleted.Length == 0)
            return;

        // process my quests
        string processedQuestsCompletedString = ParseQuestCompletedString(_data.QuestsCompleted);
        // The trailing comma is removed before StringToIntArray, the same way GetBadgeCount
        // parses: "4,9," becomes "4,9".
        int[] myQuestsCompleted = PSUtil.StringToIntArray(processedQuestsCompletedString);

        // set all badge button texture
        int num_shown = 0;

        // load latest 3 badges
        for (int p = myQuestsCompleted.Length - 1; p >= 0 && num_shown < 3; p--)
        {
            int qid = myQuestsCompleted[p];
            if (qid == id)
            {
                badgePlaceHolder[num_shown].sprite = s;
                badgePlaceHolder[num_shown].themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
                badgePlaceHolder[num_shown].OnThemedSetup();
                badgePlaceHolder[num_shown].gameObject.transform.GetChild(0).gameObject.SetActive(false);
                badgePlaceHolder[num_shown].gameObject.transform.GetChild(1).gameObject.SetActive(false);
                badgePlaceHolder[num_shown].gameObject.transform.GetChild(2).gameObject.SetActive(false);
            }
            num_shown++;
        }
    }

    /// <summary>
    /// Remove the comma from questCompleteInfo string.
    /// </summary>
    /// <param name="questInfo">The quests ID string from which comma is to be removed.</param>
    /// <returns>The quests ID string without the ending comma.</returns>
    public string ParseQuestCompletedString(string questInfo)
    {
        // Removes a single trailing comma, and only when something is left: "3,7,," becomes "3,7,"
        // and "," stays ",".
        string noCommaString = questInfo;

        if (noCommaString.EndsWith(",") && noCommaString.Length - 1 > 0)
        {
            noCommaString = noCommaString.Substring(0, noCommaString.Length - 1);
        }

        return noCommaString;
    }

    /// <summary>
    /// Get the count of badges.
    /// </summary>
    /// <param name="questsCompletedString">The string which contains quests completed info, separated by ','</param>
    /// <returns>The count of badges.</returns>
    public int GetBadgeCount(string questsCompletedString)
    {
        int numBadges = 0;

        // This check is true whenever QuestsCompleted is non-empty; an empty string counts as zero
        // badges.
        if ((_data.QuestsCompleted.Length - 1) >= 0)
        {
            string processedQuestsCompletedString = ParseQuestCompletedString(_data.QuestsCompleted);
            int[] questsCompletedArray = PSUtil.StringToIntArray(processedQuestsCompletedString);
            numBadges = questsCompletedArray.Length;
        }
        return numBadges;
    }

    /// <summary>
    /// Handles the click of badge buttons and opens the badge screen.
    /// </summary>
    public void BadgeClick(int questId = -1)
    {
        SoundController.data.playTap();
        // A questId of -1 is tracked when the slot had no quest behind it.
        Track.TrackCounter("main", "footer", "profile", "badge", questId.ToString(), "", "", "", "");
        UIController.instance.ShowBadgeScreen();
    }

    /// <summary>
    /// Called on clicking connect facebook button.
    /// </summary>
    public void ConnectFacebookClicked()
    {
        Track.TrackCounter("main", "footer", "profile", "fb_connect", "", "", "", "", "");

        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // Facebook login is started only after the internet check passes.
            FaceBookInitializer.Instance.Login();
            SoundController.data.playTap();
        }
    }

    public void OnLevelUpIconClick()
    {
        Track.TrackCounter("main", "footer", "profile", "xp", "", "", "", "", "");

        SoundController.data.playTap();

        // Toggles the popup; HideXpPopup and OnClickOrDrag close it.
        if (!xpPopup.activeSelf)
        {
            xpPopup.SetActive(true);
        }
        else
        {
            xpPopup.SetActive(false);
        }
    }

    // hide xp popup
    public void HideXpPopup()
    {
        if (xpPopup.activeSelf)
        {
            xpPopup.SetActive(false);
        }
    }

    // unique words formed
    public void UniqueWordsFormedPopupClicked()
    {
        Track.TrackCounter("main", "footer", "profile", "unique_words", "", "", "", "", "");

        SoundController.data.playTap();

        // The popup gets fromBottomPanel so it can match the current bottom panel state.
        PSScreenManager.ShowPopupImmediate<UniqueWordsFormedPopup>(new object[] { fromBottomPanel });

        Track.TrackCounter("dialog", "", "", "unique_words", "view", "", "", "", "");
    }

    /// <summary>
    /// open my friend screen on friend crand being clicked
    /// </summary>
    public void OnFriendsClick()
    {
        Track.TrackCounter("main", "footer", "profile", "all_friends", "", "", "", "", "");
        SoundController.data.playTap();
        UIController.instance.FriendsButtonClicked();
    }

    /// <summary>
    /// Thresholds on the vertical normalized scroll position, picked by
    /// ScrollerConstSwitchingValue: the own profile uses 0.9623, opponents with head-to-head data
    /// 0.9375, and others 0.8191.
    /// </summary>
    protected const float ScrollerMyProfileValue = 0.9623f;
    protected const float ScrollerLockedProfileValue = 0.8191f;
    protected const float ScrollerUnlockedProfileValue = 0.9375f;

	protected float ScrollerConstSwitchingValue
	{
		get
		{
			if (isMyProfile)
				return ScrollerMyProfileValue;
			else
			{
				if (isVsDataAvilable)
					return ScrollerUnlockedProfileValue;
				else
					return ScrollerLockedProfileValue;
			}
		}
	}

	/// <summary>
	/// when scrolling, show/hide top nav
	/// </summary>
	/// <param name="scrollVector"></param>
	public void OnScroll(Vector2 scrollVector)
    {
        // A change is requested only when the state is wrong: below the threshold but not
        // embedded, or at or above it while embedded. FixedUpdate then plays the matching clip.
        if (scrollVector.y < ScrollerConstSwitchingValue)
        {
            if (!(_isScrollingEmbedded))
            {
                _doScrollAnimation = true;
            }
        }
        else
        {
            if ((_isScrollingEmbedded))
            {
                _doScrollAnimation = true;
            }
        }
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed step, so both timers count physics
    /// steps.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        timeCheck += Time.deltaTime;

        if (!_trackingFiredForThisView)
        {
            _trackingTimeCheck += Time.deltaTime;

            if (_trackingTimeCheck > 1.5f)
            {
                _trackingTimeCheck = 0;
                // The visibility check runs every 1.5 seconds until it fires once.
                CheckForTracking();
            }
        }

        if (timeCheck > 3)
        {
            timeCheck = 0;
            // Every 3 seconds the current scroll position is checked again, so the nav state is
            // corrected even without a scroll event.
            OnScroll(scrollRect.normalizedPosition);
        }

        if (_doScrollAnimation)
        {
			// The fourth child of the sliding image is resized to suit the current icon: 128 at
			// (-10,-60) by default, 150 at (-40,-90) for boltImage1, and 128 at y -80 for
			// boltImage2.
			RectTransform rt = slidingProfileImage.transform.GetChild(3).GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(128, 128);
            rt.localPosition = new Vector3(-10.0f, -60.0f, 0.0f);
			Sprite sliderDiamondImage = slidingProfileImage.transform.GetChild(3).GetComponent<WELRERENImage>().sprite;
			if (sliderDiamondImage == boltImage1)
            {
                rt.sizeDelta = new Vector2(150, 150);
                rt.localPosition = new Vector3(-40.0f, -90.0f, 0.0f);
			}
			else if (sliderDiamondImage == boltImage2)
            {
                rt.localPosition = new Vector3(rt.localPosition.x, -80, 0.0f);
			}

			Animation animation = animObj.GetComponent<Animation>();
			// While animObj still carries an Animation component, the method returns with
			// _doScrollAnimation left set, so the toggle is tried again on a later step.
			if (animation != null)
			{
				return;
			}
			// Plays the forward clip when leaving the embedded state and the reverse clip when
			// entering it, flipping the flag to match.
			if ((_isScrollingEmbedded))
			{
				AnimationManager.Style.PlayAnimationClipOnGoAndDestroy(clip, animObj, animObj);
                _isScrollingEmbedded = false;
            }
            else if (!(_isScrollingEmbedded))
            {
                AnimationManager.Style.PlayAnimationClipOnGoAndDestroy(clipReverse, animObj, animObj);
                _isScrollingEmbedded = true;
            }
            _doScrollAnimation = false;
        }
    }

    public delegate void XpromoSectionInView(bool isMyProfile);
    /// <summary>
    /// Static delegate, raised with whether the shown profile is the player's own when the
    /// cross-promo section is first seen.
    /// </summary>
    public static XpromoSectionInView OnXpromoSectionInView;

    public void RaiseOnXpromoSectionInView() => OnXpromoSectionInView?.Invoke(isMyProfile);

    protected void CheckForTracking()
    {
        // Tests the section's pivot position against the viewport rect with no camera. Once it is
        // inside, the flag stops further checks from FixedUpdate.
        if (RectTransformUtility.RectangleContainsScreenPoint(viewPort, otherGamesSectionRT.position))
        {
            _trackingFiredForThisView = true;
            Track.TrackCounter("xpromo", "", "", "profile", "view", isMyProfile ? "profile_user" : "opp_profile", "", "", "");
            RaiseOnXpromoSectionInView();
        }
    }

    protected bool isYmOrTmGame()
    {
        // Searches the your-move list, then the their-move list, for a game against this RefId.
        // The first match is stored; with no match, inProgressGame is left unchanged.
        foreach (var game in UIController.instance.GetYourMoveList())
        {
            if (game.GetOpponentRefId() == _data.RefId)
            {
                inProgressGame = game;
                return true;
            }
        }
        foreach (var game in UIController.instance.GetTheirMoveList())
        {
            if (game.GetOpponentRefId() == _data.RefId)
            {
                inProgressGame = game;
                return true;
            }
        }

        return false;
    }

    public void RefreshBottomCta()
    {
        // The width is reset to the normal size first, so only CREATE ends up stretched after
        // repeated refreshes.
        RectTransform rt = buttonText.transform.parent.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(PLAY_BUTTON_SIZE_NORMAL, rt.sizeDelta.y);

        if (bottomButtonState == BottomButtonState.PLAY)
        {
            buttonText.text = "PLAY";
        }
        else if (bottomButtonState == BottomButtonState.REMATCH)
        {
            buttonText.text = "REMATCH";
        }
        else if (bottomButtonState == BottomButtonState.CREATE)
        {
            buttonText.text = "CREATE GAME";
            rt.sizeDelta = new Vector2(PLAY_BUTTON_SIZE_STRETCHED, rt.sizeDelta.y);
        }
        else if (bottomButtonState == BottomButtonState.RESUME)
        {
            buttonText.text = "RESUME";
        }
        else if (bottomButtonState == BottomButtonState.ACCEPT)
        {
            buttonText.text = "ACCEPT";
        }
    }

    /// <summary>
    /// Button widths: 423.68 for short labels and 640 for "CREATE GAME".
    /// </summary>
    protected const float PLAY_BUTTON_SIZE_NORMAL = 423.68f;
    protected const float PLAY_BUTTON_SIZE_STRETCHED = 640.0f;

    [SerializeField] private TMP_Text buttonText;
    /// <summary>
    /// The rectangle used by CheckForTracking to decide when the other-games section counts as
    /// seen.
    /// </summary>
    [SerializeField] private RectTransform viewPort;
    /// <summary>
    /// Rematch callback supplied through SetupOppData; BottomCtaAction uses it only in the REMATCH
    /// state.
    /// </summary>
    protected UnityAction _bottomButtonCTA;

    public void SafeStartNewGame()
    {
        if (_data != null)
        {
            // Does nothing when _data is null. The game is flagged as match of the day when the
            // current one's RefId equals this profile's.
            PlayerInfo playerInfo = new PlayerInfo(_data.Name, _data.FbId, _data.RefId);
            bool isMotd = MatchOfTheDay.GetMOTD() != null && MatchOfTheDay.GetMOTD().RefId == _data.RefId;
            UIController.instance.StartNewGame(playerInfo, false, "", "", isMotd);
        }
    }

    /// <summary>
    /// Checked in order: REMATCH with a callback runs the callback, REMATCH without one or CREATE
    /// starts a new game, and any other state continues an ongoing game with this player or
    /// otherwise starts a new one. Nothing runs without internet.
    /// </summary>
    public void BottomCtaAction()
    {
        SoundController.data.playTap();

        if (!UIController.IsInternetAvailableWithNotif())
        {
            return;
        }
        if (bottomButtonState == BottomButtonState.REMATCH && _bottomButtonCTA != null)
        {
            Track.TrackCounter("dialog", "", "", "opp_profile", "rematch", source, _data.RefId, "", "");
            _bottomButtonCTA();
        }
        else if (bottomButtonState == BottomButtonState.CREATE || bottomButtonState == BottomButtonState.REMATCH)
        {
            Track.TrackCounter("dialog", "", "", "opp_profile", "create", source, _data.RefId, "", "");
            SafeStartNewGame();
        }
        else if (isYmOrTmGame())
        {
            if (inProgressGame != null)
            {
                Track.TrackCounter("dialog", "", "", "opp_profile", "play", source, _data.RefId, "", "");
                UIController.instance.ContinueGame(inProgressGame);
            }
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "opp_profile", "create", source, _data.RefId, "", "");
            SafeStartNewGame();
        }
    }

    /// <summary>
    /// Label mapping lives in RefreshBottomCta, and the action mapping in BottomCtaAction.
    /// </summary>
    public enum BottomButtonState
    {
        PLAY,
        REMATCH,
        CREATE,
        RESUME,
        ACCEPT
    }

    /// <summary>Card types the profile cards take: 0 plain, 2 opened from the match of the day.</summary>
    public static class PreviousScreenData
    {
        public const int none = 0, motd = 2;
    }
    #endregion
}
