/*
 * Shows in-play notification banners: one sliding panel holds several sub-panels (player message,
 * weekly quest, quest center, response time, leaderboard, social quest, store, daily quest, level
 * progression). Callers either call init with one of the type constants or fire the static Raise
 * events, which Awake wires to private Show methods. Most Show methods hide the other sub-panels,
 * switch on their own, set timeToShow and start a coroutine that slides the panel in with DOTween,
 * waits, slides it out, then clears the in-view flags and hides the sub-panels. panelButton,
 * timeToShow, the tween and the flags are shared, so a newer notif overwrites what an older one
 * set. A swipe through NotifSliderController or a cross button ends a notif early.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Text;
using WELREREN;
using Library;

public class NotifPanel : MonoBehaviour
{
    // NOTE: Make sure that these constant types are NOT changed in between versions so that it doesnt crash in OLD already installed apps.
    public const int NOTIF_TYPE_DEFAULT = 0;
    public const int NOTIF_TYPE_WEEKLY_QUEST = 1;
    public const int NOTIF_TYPE_RESPONSE_TIME = 2;
    public const int NOTIF_TYPE_QUEST_CENTER = 3;
    public const int NOTIF_TYPE_LEADERBOARD_BOOSTER_END = 4;
    public const int NOTIF_TYPE_LEADERBOARD_END = 5;
    public const int NOTIF_TYPE_DAILY_QUEST_WOTD_NOTIF = 6;
    public const int NOTIF_TYPE_LEADERBOARD_BERSERK_END = 8;
    public const int NOTIF_TYPE_PLAYER_LEVEL_PROGRESSION = 9;
    /// <summary>
    /// Set in Awake, so it holds the last panel to wake; NotifSliderController reaches the panel
    /// through it.
    /// </summary>
    public static NotifPanel instance;

    [Space]
    [Header("WEEKLY QUEST NOTIF REFERENCES")]
    public Button questNotifPanel;
    public Image badgeImage;
    public TMP_Text questNotifText;

    [Space]
    [Header("QUEST CENTER NOTIF REFERENCES")]
    [SerializeField]
    private Image genericImage;
    [SerializeField]
    private GameObject questCenterNotif;
    [SerializeField]
    private Button questCenterNotifButton;
    [SerializeField]
    private TMP_Text questCenterNotifText;

    [Space]
    [Header("DAILY QUESTS NOTIF REFERENCES")]
    [SerializeField]
    private GameObject dailyQuestReminderNotif;
    [SerializeField]
    private GameObject dailyQuestWotdNotif;

    [Space]
    [Header("DEFAULT NOTIF REFERENCES")]
    public Button scrollView;
    public GameObject defaultPanel;
    public Sprite defaultUserImage;
    public Image playerImage;
    public TMP_Text nameLetter;
    public GameObject onlineIcon;
    public TMP_Text notifText;
    public GameObject imageBlock;
    public Image noWifiImage;

    [Space]
    [Header("SOCIAL NOTIF REFERENCES")]
    public GameObject createButton;
    public GameObject socialInGameNotif;
    public Image socialPlayerImage;
    public TMP_Text socialPlayerNameLetter;
    public TMP_Text socialNotifText;

    [Space]
    [Header("LEADERBOARD NOTIF REFERENCES")]
    [SerializeField]
    private GameObject leaderboardNotif;

    [Space]
    [Header("STORE SCREEN NOTIF REFERENCES")]
    [SerializeField]
    private GameObject storeNotif;

    [Space]
    [Header("RESPONSE TIME NOTIF REFERENCES")]
    public Button responseNotifPanel;
    public Image responseTimeBadge;
    public TMPro.TMP_Text notifTitle;
    public Image fillBar;
    public GameObject goldenMBox;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject notifCanvas;
    public RectTransform notifPanel;
    public NotifSliderController notifSliderController;


    [Space]
    [Header("SOCIAL QUEST NOTIF REFERENCES")]
    [SerializeField]
    private GameObject socialQuestNotif;

    [Space]
    [Header("LEVEL PROGRESSION NOTIF REFERENCES")]
    [SerializeField]
    private GameObject levelProgressionNotif;

    /// <summary>
    /// Read-only views of the flags that record which notif is on screen; they are set when a notif
    /// starts and cleared when its coroutine ends or a close method runs.
    /// </summary>
    public bool DefaultNotifInView => defaultNotifInView;

    public bool QuestNotifInView => questNotifInView;

    public bool ResponseTimeNotifInView => responseTimeNotifInView;

    /// <summary>
    /// Unlike the other flags, this one can also be written from outside the class.
    /// </summary>
    public bool LeaderboardNotifInView
    {
        get { return leaderboardNotifInView; }
        set { leaderboardNotifInView = value; }
    }

    public bool SocialQuestNotifInView => socialQuestNotifInView;

    public bool StoreScreenNotifInView => storeScreenNotifInView;

    public bool LevelProgressionNotifInView => levelProgressionNotifInView;

    /// <summary>
    /// Button of the notif being shown. Show methods reassign it, and PlayQuestNotifAnimation,
    /// ShowResponseTimeNotif and CloseResponeTimeNotif act on whichever button it holds at that
    /// moment.
    /// </summary>
    private Button panelButton;
    private string refId;
    /// <summary>
    /// Seconds PlayNotifAnimation holds the panel in place before sliding it out; every path that
    /// starts that coroutine sets this value first.
    /// </summary>
    private float timeToShow;
    /// <summary>
    /// Created once in Awake and emptied before each use in InitResponseTimeNotifPanel.
    /// </summary>
    private StringBuilder stringBuilder;
    /// <summary>
    /// Latest slide tween from PlayNotifAnimation, kept so CrossButtonClickedOnInPlayNotif can kill
    /// it before starting its own close slide.
    /// </summary>
    private Tween notifTween;
    /// <summary>
    /// Filled from the atlas on the first no-internet notif and reused after that.
    /// </summary>
    private Sprite noInternetSprite;

    /// <summary>
    /// Last type or text passed to ShowDefaultNotif or ShowQuestCenterNotif.
    /// </summary>
    public string msgTypeOrMessage;
    /// <summary>
    /// Copy of the message type that ShowDefaultNotif keeps for tracking; "moveNotif" is stored as
    /// "your_turn" instead.
    /// </summary>
    public string trackO;

    /// <summary>
    /// Static, so subscribers stay attached beyond any single panel; the Raise helpers invoke them
    /// only when something has subscribed.
    /// </summary>
    public static Action OnFreePowerupAvaiable;
    public static Action ToShowDailyQuestInGameNotif;
    public static Action OnIngameNotifClicked;

    bool defaultNotifInView = false;
    bool questNotifInView = false;
    bool responseTimeNotifInView = false;
    bool leaderboardNotifInView = false;
    bool socialQuestNotifInView = false;
    bool storeScreenNotifInView = false;
    bool levelProgressionNotifInView = false;


    public static void RaiseOnFreePowerupAvailable()
    {
        OnFreePowerupAvaiable?.Invoke();
    }

    public static void RaiseToShowDailyQuestInGameNotif()
    {
        ToShowDailyQuestInGameNotif?.Invoke();
    }
    public static void RaiseOnIngameNotifClicked()
    {
        OnIngameNotifClicked?.Invoke();
    }


    /// <summary>
    /// Subscribes the Show handlers to the static and game events, so later Raise calls reach this
    /// panel.
    /// </summary>
    void Awake()
    {
        instance = this;
        stringBuilder = new StringBuilder();

        GameEvents.NoPopupsOpen += ShowSocialQuestNotif;
        ToShowDailyQuestInGameNotif += ShowDailyQuestReminderNotif;
        OnFreePowerupAvaiable += ShowFreePowerupRewardNotif;
        OnIngameNotifClicked += CrossButtonClickedOnInPlayNotif;
        GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
    }

    /// <summary>
    /// Removes the same five handlers, so static events don't call into a destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        OnFreePowerupAvaiable -= ShowFreePowerupRewardNotif;
        OnIngameNotifClicked -= CrossButtonClickedOnInPlayNotif;
        ToShowDailyQuestInGameNotif -= ShowDailyQuestReminderNotif;
        GameEvents.NoPopupsOpen -= ShowSocialQuestNotif;
        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
    }

    /// <summary>
    /// Clears scrollView's click listeners and hides the quest center sub-panel before dispatching,
    /// so a callback left by an earlier notif can't fire on this one. The response-time type
    /// ignores refId and clickFunction and goes through ShowDefaultNotif with the "responsetime"
    /// type. An unknown type is only logged, and nothing is shown.
    /// </summary>
    public void init(string refId, string msgTypeOrMessage, UnityAction clickFunction, int notifType = NOTIF_TYPE_DEFAULT, params object[] parameters)
    {
        //Reset the now sticky on click function
        scrollView.onClick.RemoveAllListeners();
        questCenterNotif.SetActive(false);

        switch (notifType)
        {
            case NOTIF_TYPE_DEFAULT:
                ShowDefaultNotif(refId, msgTypeOrMessage, clickFunction);
                break;
            case NOTIF_TYPE_WEEKLY_QUEST:
                ShowQuestPanelNotif(msgTypeOrMessage, clickFunction);
                break;
            case NOTIF_TYPE_RESPONSE_TIME:
                ShowDefaultNotif(string.Empty, "responsetime", null);
                break;
            case NOTIF_TYPE_QUEST_CENTER:
                ShowQuestCenterNotif(refId, msgTypeOrMessage, clickFunction, parameters);
                break;
            case NOTIF_TYPE_LEADERBOARD_END:
                ShowLeaderboardNotif(NOTIF_TYPE_LEADERBOARD_END);
                break;
            case NOTIF_TYPE_LEADERBOARD_BOOSTER_END:
                ShowLeaderboardNotif(NOTIF_TYPE_LEADERBOARD_BOOSTER_END);
                break;
            case NOTIF_TYPE_LEADERBOARD_BERSERK_END:
                ShowLeaderboardNotif(NOTIF_TYPE_LEADERBOARD_BERSERK_END);
                break;
            case NOTIF_TYPE_DAILY_QUEST_WOTD_NOTIF:
                // This type expects parameters[0] to be a DailyQuest; the cast throws if it is
                // missing or of another type.
                ShowWotdProgressNotif((DailyQuest)parameters[0]);
                break;
            case NOTIF_TYPE_PLAYER_LEVEL_PROGRESSION:
                ShowLevelProgressionNotif();
                break;
            default:
                Logger.LogError(Area.DEFAULT, "Wrong notif type passed : " + notifType);
                break;
        }
    }
    /// <summary>
    /// Handler for finished badge downloads: only a badge whose id matches the current weekly quest
    /// replaces the sprite.
    /// </summary>
    public void LoadBadgeForQuest(int id, Sprite s)
    {
        if (WeeklyQuests.CurrentQuest != null && WeeklyQuests.CurrentQuest.Id == id)
        {
            if(badgeImage != null)
            {
                badgeImage.sprite = s;
            }
        }
    }
    /// <summary>
    /// Shows the weekly quest panel with its own slide coroutine. The current weekly quest's Id is
    /// read directly, so a current quest must exist.
    /// </summary>
    private void ShowQuestPanelNotif(string msgTypeOrMessage, UnityAction clickFunction)
    {
        panelButton = questNotifPanel;
        badgeImage.sprite = WeeklyQuests.GetSpriteForQuestId(WeeklyQuests.CurrentQuest.Id);
        badgeImage.GetComponent<WELRERENImage>().themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
        badgeImage.GetComponent<WELRERENImage>().OnThemedSetup();

        // Hides the badge's first three children, so the badge object needs at least three
        // children.
        badgeImage.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        badgeImage.gameObject.transform.GetChild(1).gameObject.SetActive(false);
        badgeImage.gameObject.transform.GetChild(2).gameObject.SetActive(false);

        questNotifText.text = msgTypeOrMessage;
        notifCanvas.SetActive(true);
        panelButton.gameObject.SetActive(true);

        // The callback goes on scrollView, followed by RemoveOnClickListeners, so after one click
        // both have run and scrollView has no listeners left.
        if (clickFunction != null)
        {
            scrollView.onClick.AddListener(clickFunction);
            scrollView.onClick.AddListener(RemoveOnClickListeners);
        }


        Debug.Log("Showing quest in-play notif");
        // Started by name so that CrossButtonClickedOnQuestNotif can stop it with the name
        // overload.
        StartCoroutine("PlayQuestNotifAnimation");
    }
    /// <summary>
    /// Shows the quest-completed banner with a fixed message; the caller's message is only stored.
    /// </summary>
    private void ShowQuestCenterNotif(string refId, string msgTypeOrMessage, UnityAction clickFunction, params object[] parameters)
    {
        this.refId = refId;
        this.msgTypeOrMessage = msgTypeOrMessage;

        questCenterNotif.SetActive(true);
        notifCanvas.SetActive(true);
        panelButton = this.questCenterNotifButton;
        panelButton.gameObject.SetActive(true);
        responseNotifPanel.gameObject.SetActive(false);
        socialInGameNotif.SetActive(false);
        // Clears the quest center button's own listeners; the click callback is attached to
        // scrollView instead.
        panelButton.onClick.RemoveAllListeners();
        timeToShow = 5f;

        if (clickFunction != null)
        {
            scrollView.onClick.AddListener(clickFunction);
            scrollView.onClick.AddListener(RemoveOnClickListeners);
        }
        imageBlock.SetActive(false);

        questCenterNotifText.text = "You have completed a quest and earned rewards!";

        genericImage.gameObject.SetActive(false);

        // An optional string in parameters[0] is treated as a sprite name in the main atlas; any
        // other value leaves the image hidden.
        if (parameters != null && parameters.Length > 0)
        {
            if (parameters[0] is String)
            {
                genericImage.gameObject.SetActive(true);
                genericImage.sprite = WarsAssetLoader.mainAtlas.GetSprite(parameters[0] as String);
            }
        }

        StartCoroutine("PlayNotifAnimation");
    }

    /// <summary>
    /// Shows notif UI by changing icon and text
    /// </summary>
    /// <param name="refId">Ref Id</param>
    /// <param name="msgTypeOrMessage">Msg type or message like noInternet</param>
    /// <param name="clickFunction">Function to call on notif click</param>
    private void ShowDefaultNotif(string refId, string msgTypeOrMessage, UnityAction clickFunction)
    {
        // Switches the default panel on and the other sub-panels off before choosing content, so
        // the content chosen below starts from a clean panel.
        this.refId = refId;
        this.msgTypeOrMessage = msgTypeOrMessage;
        trackO = msgTypeOrMessage;
        defaultPanel.SetActive(true);
        leaderboardNotif.SetActive(false);
        responseNotifPanel.gameObject.SetActive(false);
        socialQuestNotif.SetActive(false);
        levelProgressionNotif.SetActive(false);
        storeNotif.SetActive(false);
        dailyQuestReminderNotif.SetActive(false);
        panelButton = scrollView;
        socialInGameNotif.SetActive(false);
        panelButton.onClick.RemoveAllListeners();
        timeToShow = 5f;

        // These message types are about a player and need a resolvable player name.
        if (msgTypeOrMessage == "chat" || msgTypeOrMessage == "moveNotif" || msgTypeOrMessage == "nudgeNotif" || msgTypeOrMessage == "recentNudge" || msgTypeOrMessage == "online status notif")
        {
            string playerPic = "";
            string playerName = "";
            // Name lookup order: a stored profile with a name, then bot info for "solo", then the
            // solo-play bot for "solo_series", then a name from UIController. Only the first three
            // paths set a picture; the last leaves playerPic empty.
            ProfileData profile = ProfileManager.GetProfileData(refId.Trim());
            if (profile != null && !string.IsNullOrEmpty(profile.Name))
            {
                playerName = profile.Name;
                playerPic = profile.FbId;
            }
            else if (FriendsDataManager.TypeOfFriend(refId) == "solo")
            {
                playerName = Constants.GET_BOT_INFO(-1)["name"];
                playerPic = Constants.GET_BOT_INFO(-1)["pic"];
            }
            else if (FriendsDataManager.TypeOfFriend(refId) == "solo_series")
            {
                Dictionary<string, string> botInfo = SoloPlayManager.BotInfo;
                playerName = botInfo["name"];
                playerPic = botInfo["pic"];
            }
            else
            {
                playerName = UIController.instance.GetPnameFromRefId(refId.Trim());
            }
            // With no name, the method returns before listeners are added and before the animation
            // starts, so nothing slides in, even though the sub-panels have already been toggled
            // and the button listeners cleared.
            if (string.IsNullOrEmpty(playerName))
            {
                return;
            }


            imageBlock.SetActive(true);
            // The image block uses a different profile style for "solo_series" opponents than for
            // everyone else.
            if (FriendsDataManager.TypeOfFriend(refId) == "solo_series")
            {
                imageBlock.GetComponent<QuestPanelProfileImage>().ChangeToSoloPlayProfile();
            }
            else
            {
                imageBlock.GetComponent<QuestPanelProfileImage>().ChangeToDefaultProfile();
            }
            noWifiImage.gameObject.SetActive(false);
            playerImage.sprite = defaultUserImage;
            LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, playerPic, playerName, "", null, true , 0, null, 0, true);

            Debug.Log("Showing in-play notif for " + msgTypeOrMessage);

            if (msgTypeOrMessage == "chat")
            {
                notifText.text = Util.getFirstName(playerName) + " messaged you";
            }
            else if (msgTypeOrMessage == "moveNotif")
            {
                this.trackO = "your_turn";
                notifText.text = Util.getFirstName(playerName) + " played their move";
            }
            else if (msgTypeOrMessage == "nudgeNotif")
            {
                string temp = Util.getFirstName(playerName) + " nudged you! Play your turn";
                notifText.text = temp;
            }
            else if (msgTypeOrMessage == "recentNudge")
            {
                // Uses the first space-separated word, so "Ana Lee" gives "Ana was recently
                // nudged, please try after some time".
                string name = playerName.Split(' ')[0];
                notifText.text = name + " was recently nudged, please try after some time";
            }
            else if (msgTypeOrMessage == "online status notif")
            {
                LoadImage.instance.LoadLocalImage(socialPlayerImage, socialPlayerNameLetter, refId, playerPic, playerName, "", null);
                socialInGameNotif.SetActive(true);
                // Names longer than 12 characters put the line break before "is online". A
                // 13-letter name gives "<name>\nis online. Start a game?", while a short name
                // stays on the first line with the question moved down.
                if (playerName.Length > 12)
                {
                    socialNotifText.text = playerName + "\nis online. Start a game?";
                }
                else
                {
                    socialNotifText.text = playerName + " is online.\nStart a game?";
                }
                // The online-status banner stays 6 seconds, one more than the other notifs.
                timeToShow = 6f;
            }
        }
        else if (msgTypeOrMessage == "noInternet")
        {
            imageBlock.SetActive(false);
            // Loaded from the atlas only once, then reused from the field.
            if (noInternetSprite == null)
            {
                noInternetSprite = WarsAssetLoader.mainAtlas.GetSprite("No Wifi");
            }
            noWifiImage.sprite = noInternetSprite;

            noWifiImage.gameObject.SetActive(true);
            notifText.text = "No internet detected";

            // The event name is built by concatenation, e.g. "error_overlaynoInternet_" followed
            // by the current screen value.
            FirebaseEvents.FireFirebaseEvent("error_overlay" + msgTypeOrMessage + "_" + Util.CurScreen.ToString());
            Track.TrackCounter("debug", "noInternet", Util.CurScreen.ToString(), Util.IsBatterySaverOn().ToString(), "", "", "", "", "");
        }
        else if (msgTypeOrMessage == "internetConnected")
        {
            notifText.text = "Connected to internet";
        }
        else if (msgTypeOrMessage == "responsetime")
        {
            // The default panel stays on, and ShowResponseTimeNotif may add the response panel;
            // the animation below runs in either case.
            ShowResponseTimeNotif();
        }
        else
        {
            // Any other value is shown as literal text. The picture is the default sprite when
            // there is no refId; otherwise it is loaded with the profile's picture and name when a
            // profile exists, and with empty values when it doesn't.
            notifText.text = msgTypeOrMessage;
            if (string.IsNullOrEmpty(refId))
            {
                playerImage.sprite = defaultUserImage;
            }
            else
            {
                ProfileData profile = ProfileManager.GetProfileData(refId);
                if (profile == null)
                {
                    LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, "", "", "", null);
                }
                else
                {
                    LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, profile.FbId, profile.Name, "", null);
                }
            }
        }

        if (clickFunction != null)
        {
            scrollView.onClick.AddListener(clickFunction);
            scrollView.onClick.AddListener(RemoveOnClickListeners);
        }

        StartCoroutine("PlayNotifAnimation");
    }

    /// <summary>
    /// Added after the caller's callback, so a click runs that callback and then clears scrollView
    /// for the next notif.
    /// </summary>
    void RemoveOnClickListeners()
    {
        scrollView.onClick.RemoveAllListeners();
    }


    /// <summary>
    /// Slides the shared panel in, holds it for timeToShow seconds, and slides it out. While the
    /// top ad banner is visible, the target is y -150 and every duration doubles: in over 0.6s
    /// instead of 0.3s and out over 0.4s instead of 0.2s. 0.1s after the slide-out starts, it
    /// resets the player image, clears every in-view flag except the weekly quest one, and hides
    /// the optional sub-panels.
    /// </summary>
    private IEnumerator PlayNotifAnimation()
    {
        // Re-centres the swipe slider and re-enables its button, so a swipe on a previous notif
        // doesn't leave this one offset.
        notifSliderController.Init();
        defaultNotifInView = true;

        int posY = 0;
        float delayMultiplier = 1.0f;

        if (AdNetwork.instance.topAdBannerBG.activeSelf)
        {
            posY = -150;
            delayMultiplier = 2.0f;
        }
        else
        {
            posY = 0;
        }

        var panel = notifPanel.GetComponent<RectTransform>();
        notifTween = panel.DOAnchorPosY(posY, 0.3f * delayMultiplier, false);

        yield return new WaitForSeconds(timeToShow);
        // y 230 is the hidden position, the same one CrossButtonClickedOnInPlayNotif slides to.
        notifTween = panel.DOAnchorPosY(230.0f, 0.2f * delayMultiplier, false);

        yield return new WaitForSeconds(0.1f);
        playerImage.GetComponent<Image>().sprite = defaultUserImage;
        defaultNotifInView = false;
        responseTimeNotifInView = false;
        leaderboardNotifInView = false;
        storeScreenNotifInView = false;
        levelProgressionNotifInView = false;
        leaderboardNotif.SetActive(false);
        socialQuestNotifInView = false;
        socialQuestNotif.SetActive(false);
        storeNotif.SetActive(false);
        dailyQuestReminderNotif.SetActive(false);
        dailyQuestWotdNotif.SetActive(false);
        levelProgressionNotif.SetActive(false);
    }

    /// <summary>
    /// Same timing as PlayNotifAnimation, but it moves panelButton instead of the shared panel. It
    /// first snaps the button to y 140, the hidden position, so the slide always starts from above,
    /// then holds for a fixed 5 seconds and returns it to 140.
    /// </summary>
    private IEnumerator PlayQuestNotifAnimation()
    {
        questNotifInView = true;

        int posY = 0;
        float delayMultiplier = 1.0f;

        if (AdNetwork.instance.topAdBannerBG.activeSelf)
        {
            posY = -150;
            delayMultiplier = 2.0f;
        }
        else
        {
            posY = 0;
        }

        var panel = panelButton.GetComponent<RectTransform>();
        panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, 140f);
        panel.DOAnchorPosY(posY, 0.3f * delayMultiplier, false);

        yield return new WaitForSeconds(5f);
        panel.DOAnchorPosY(140f, 0.3f * delayMultiplier, false);

        yield return new WaitForSeconds(0.1f);
        questNotifPanel.gameObject.SetActive(false);
        questNotifInView = false;
    }

    private IEnumerator PlayInternetNotifAnimation()
    {

        yield return new WaitForSeconds(1f);
        panelButton.GetComponent<RectTransform>().DOAnchorPosY(92f, 0.3f, false);
        panelButton.gameObject.SetActive(false);
    }


    /// <summary>
    /// Ends the shared panel early, for a swipe or a cross button. It stops the timed coroutine and
    /// its slide, sends the panel to the hidden y 230 over 0.3s, and resets the same flags and
    /// sub-panels as the end of PlayNotifAnimation, plus the weekly quest flag.
    /// </summary>
    public void CrossButtonClickedOnInPlayNotif()
    {
        // Stopping by name only affects coroutines started with the string overload, as in
        // ShowDefaultNotif, ShowQuestCenterNotif and ShowLeaderboardNotif.
        StopCoroutine("PlayNotifAnimation");

        // Killing the running slide first keeps the close tween from competing with it on the same
        // anchor.
        notifTween.Kill(false);
        notifPanel.GetComponent<RectTransform>().DOAnchorPosY(230.0f, 0.3f, false).OnComplete(() =>
        {
        });
        defaultNotifInView = false;
        questNotifInView = false;
        responseTimeNotifInView = false;
        leaderboardNotifInView = false;
        storeScreenNotifInView = false;
        levelProgressionNotifInView = false;
        leaderboardNotif.SetActive(false);
        socialQuestNotifInView = false;
        socialQuestNotif.SetActive(false);
        levelProgressionNotif.SetActive(false);
        storeNotif.SetActive(false);
        dailyQuestReminderNotif.SetActive(false);
    }

    /// <summary>
    /// Stops the weekly quest coroutine and sends that panel back to its hidden y 140.
    /// </summary>
    public void CrossButtonClickedOnQuestNotif()
    {
        StopCoroutine("PlayQuestNotifAnimation");

        questNotifPanel.GetComponent<RectTransform>().DOAnchorPosY(140f, 0.3f, false);

        playerImage.GetComponent<Image>().sprite = defaultUserImage;
        questNotifInView = false;
    }

    /// <summary>
    /// Runs only when either response-time tutorial flag has been seen; otherwise no response panel
    /// is set up. It also resets the in-game notif player pref to 0 and records a counter when a
    /// game is loaded and Util.CurScreen is 3.
    /// </summary>
    private void ShowResponseTimeNotif()
    {
        if (Game.HasSeenFTUE("rt") || Game.HasSeenFTUE("rtV2"))
        {
            ResponseTimeTraining.instance.SetPlayerPrefValueForIngameNotif(0);
            panelButton = responseNotifPanel;
            panelButton.gameObject.SetActive(true);
            responseTimeNotifInView = true;
            InitResponseTimeNotifPanel();
            if (GameController.data != null && GameController.currentGame != null)
            {
                if (Util.CurScreen == 3)
                {
                    Track.TrackCounter("local", GameController.currentGame.GameId, "in_game", "rt", "", "", "", "", "");
                }
            }
        }
    }

    /// <summary>
    /// Builds the progress line and bar. With a target of 100 and 70 collected points, the text
    /// reads "You are 30 gems away from ..." and the fill is 70/100 = 0.7. When the next level is
    /// the bonus one, the golden box is shown; otherwise the badge is refreshed.
    /// </summary>
    private void InitResponseTimeNotifPanel()
    {
        string moreTxt = string.Empty;
        if (ResponseTimeTraining.instance.NextLevel == ResponseTimeTraining.PlayerLevel.Bonus)
        {
            goldenMBox.SetActive(true);
            moreTxt = "gems away from unlocking golden mystery box!";
        }
        else
        {
            goldenMBox.SetActive(false);
            ResponseTimeTraining.CheckAndShowResponseTimeBadge(UserWrapper.SyncId, Game.TotalResponseTimePoints, responseTimeBadge, true, true);
            moreTxt = "gems away from your next Quick Response bolt!";
        }
        // Setting Length to 0 empties the shared builder, so text from an earlier call doesn't
        // remain.
        stringBuilder.Length = 0;
        int currentCollectedGems = Game.TotalResponseTimePoints;
        int collectGems = ResponseTimeTraining.instance.GetTargetPoints();
        int moreGemsNeeded = collectGems - currentCollectedGems;
        stringBuilder.Append("You are");
        stringBuilder.Append(" ");
        stringBuilder.Append(moreGemsNeeded);
        stringBuilder.Append(" ");
        stringBuilder.Append(moreTxt);
        notifTitle.text = stringBuilder.ToString();
        fillBar.fillAmount = (float)currentCollectedGems / (float)collectGems;
    }
    /// <summary>
    /// Hides whatever panelButton holds at the moment, which is the response panel only if
    /// ShowResponseTimeNotif was the last method to assign it.
    /// </summary>
    public void CloseResponeTimeNotif()
    {
        playerImage.GetComponent<Image>().sprite = defaultUserImage;
        responseTimeNotifInView = false;
        panelButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// Hides the other sub-panels and hands the type to LeaderboardNotif, which tells the
    /// round-end, booster-end and berserk-end cases apart.
    /// </summary>
    private void ShowLeaderboardNotif(int notifType)
    {
        leaderboardNotif.SetActive(true);
        defaultPanel.SetActive(false);
        questCenterNotifButton.gameObject.SetActive(false);
        responseNotifPanel.gameObject.SetActive(false);
        levelProgressionNotif.SetActive(false);
        socialInGameNotif.SetActive(false);
        storeNotif.SetActive(false);
        dailyQuestReminderNotif.SetActive(false);

        LeaderboardNotif.instance.Init(notifType);
        timeToShow = 5f;
        StartCoroutine("PlayNotifAnimation");
        leaderboardNotifInView = true;
    }

    /// <summary>
    /// Handler for GameEvents.NoPopupsOpen; each check below can end it silently.
    /// </summary>
    private void ShowSocialQuestNotif()
    {
        //Check if on D0/D0s we can show the quest
        if (GameController.currentGame != null && GameController.currentGame.isD0FtueGame() && GameController.currentGame.TurnCount <=20)
        {
            return;
        }
        //if not enough turns have been played in total, dont show social quests
        else if(Game.TotalTurnCount <= 40)
        {
            return;
        }

        // Needs the experiment value 2, an active quest center and a pending cross-game install
        // quest. It then needs the sync check against the last time this notif was shown, and a
        // top friend to invite.
        if (Experiments.SocialQuest == 2 && Quests.IsQuestCenterActive && Quests.IsAnyCrossGameInstallQuestPending()) //first quest center started check
        {
            if(PSUtil.passesBasicSyncChecks(Quests.LastSocialQuestNotifShownTs, 259200L))
            {
                var friend = Quests.GetTopFriendForSocialQuest();
                if(friend == null)
                {
                    return;
                }

                timeToShow = 5f;
                socialQuestNotif.SetActive(true);
                defaultPanel.SetActive(false);
                questCenterNotifButton.gameObject.SetActive(false);
                levelProgressionNotif.SetActive(false);
                responseNotifPanel.gameObject.SetActive(false);
                socialInGameNotif.SetActive(false);
                leaderboardNotif.SetActive(false);
                socialQuestNotif.GetComponent<SocialQuestNotif>().Init(friend);
                StartCoroutine("PlayNotifAnimation");
                socialQuestNotifInView = true;
            }
        }
    }

    /// <summary>
    /// The existing comment lists the conditions. The Subscriptions experiment must also be
    /// non-zero, and the store screen must report that a rewarded video can still be watched.
    /// </summary>
    private void ShowFreePowerupRewardNotif()
    {
        if (Game.LastPowerupRewardVideoWatchTime > 0 && PSUtil.passesBasicSyncChecks(Game.FreePowerupLastViewTs, PSUtil.SECONDS_IN_12_HOURS) && Experiments.Subscriptions != 0 &&  StoreScreenV3.CanWatchRewardedVideoForPowerups()) //at least one powerup video has been watched and its been more than 12 hours since the last potion was claimed or the game was installed
        {
            Logger.Log(Area.SHOP, "User can watch the rewarded video and in-game notif will be shown for the same");
            storeNotif.SetActive(true);
            defaultPanel.SetActive(false);
            questCenterNotifButton.gameObject.SetActive(false);
            responseNotifPanel.gameObject.SetActive(false);
            levelProgressionNotif.SetActive(false);
            socialInGameNotif.SetActive(false);
            leaderboardNotif.SetActive(false);

            timeToShow = 5f;
            StartCoroutine(PlayNotifAnimation());
            storeScreenNotifInView = true;
        }
    }

    /// <summary>
    /// Fired through ToShowDailyQuestInGameNotif. It sets no in-view flag and records a view
    /// counter each time it is shown.
    /// </summary>
    private void ShowDailyQuestReminderNotif()
    {
        storeNotif.SetActive(false);
        defaultPanel.SetActive(false);
        levelProgressionNotif.SetActive(false);
        questCenterNotifButton.gameObject.SetActive(false);
        responseNotifPanel.gameObject.SetActive(false);
        socialInGameNotif.SetActive(false);
        leaderboardNotif.SetActive(false);

        dailyQuestReminderNotif.SetActive(true);
        timeToShow = 5f;
        StartCoroutine(PlayNotifAnimation());
        Track.TrackCounter("dialog", "", "", "dq_reminder", "view", "", "", "", "");
    }

    /// <summary>
    /// Called from init with the DailyQuest from parameters; DailyQuestWotdNotif fills in the
    /// content.
    /// </summary>
    private void ShowWotdProgressNotif(DailyQuest dq)
    {
        storeNotif.SetActive(false);
        defaultPanel.SetActive(false);
        levelProgressionNotif.SetActive(false);
        questCenterNotifButton.gameObject.SetActive(false);
        responseNotifPanel.gameObject.SetActive(false);
        socialInGameNotif.SetActive(false);
        leaderboardNotif.SetActive(false);
        dailyQuestReminderNotif.SetActive(false);

        dailyQuestWotdNotif.SetActive(true);
        dailyQuestWotdNotif.GetComponent<DailyQuestWotdNotif>().Init(dq);
        timeToShow = 5f;
        StartCoroutine(PlayNotifAnimation());
    }

    /// <summary>
    /// Shows the level progress banner and tracks how far the player is from the next level.
    /// </summary>
    private void ShowLevelProgressionNotif()
    {
        storeNotif.SetActive(false);
        defaultPanel.SetActive(false);
        questCenterNotifButton.gameObject.SetActive(false);
        responseNotifPanel.gameObject.SetActive(false);
        socialInGameNotif.SetActive(false);
        leaderboardNotif.SetActive(false);
        dailyQuestReminderNotif.SetActive(false);
        dailyQuestWotdNotif.SetActive(false);

        levelProgressionNotif.SetActive(true);
        levelProgressionNotif.GetComponent<PlayerLevelProgressionNotif>().Init();
        timeToShow = 5f;
        StartCoroutine(PlayNotifAnimation());
        levelProgressionNotifInView = true;
        
        // The difference is truncated to int; a target of 250 with 180 progress records "70".
        int remainingProgress = (int)(LevelProgressionManager.NextLevelTarget - LevelProgressionManager.CurrentLevelProgress);
        Track.TrackCounter("dialog", "", remainingProgress.ToString(), "level_progress_ingame", "view", LevelProgressionManager.CurrentLevel.ToString(), "system_triggered", "", "");
    }
}
