/*
 * Builds and runs the first-time-user opponent picker. It gathers up to 16 candidates from
 * Facebook friends, recommended players and server-supplied players, tops the set up with built-in
 * bots, and shows one FtueGamePanel per entry. PostShow drives the flow: CreateFriendsList fills
 * the static customFriendsList, CreatePanels instantiates the rows, and in pick-opponent mode
 * AutoSelect marks the first three rows. A later RepopulateList, triggered by an event or a
 * 4-second timer, rebuilds the set and reloads the existing rows in place. The skip, random and
 * row play handlers hide the screen and branch on experiment and runtime flags to start a game or
 * open the how-to-play screen.
 */
using System.Collections.Generic;
using WellaLor;
using UnityEngine;
using Library;
using System;
using TMPro;
using Facebook.Unity;
using WELREREN;
using System.Linq;
using UnityEngine.Events;

public class FtueListScreen : TweenedScreen
{
    public static FtueListScreen instance;
    /// <summary>
    /// Guards RepopulateList so the rebuild runs only once for this component, however many of its
    /// triggers (two events and the timed Invoke) fire.
    /// </summary>
    private bool repopulateCalled = false;

    private const string COUNTRY_CODE_INDIA = "in";
    private const string COUNTRY_CODE_PHILIPPINES = "ph";
    /// <summary>
    /// The cap that isCustomListFull and CheckTotalListCount check; the builders stop adding once
    /// the set holds this many entries.
    /// </summary>
    private const int MAX_CUSTOM_LIST_LIMIT = 16;

    [SpaceAttribute]
    [HeaderAttribute("PREFAB REFERENCES")]
    public GameObject ftueGamePanelPrefab;



    [SpaceAttribute]
    [HeaderAttribute("PUBLIC GAMEOBJECT REFERNECES")]
    public GameObject listContent;
    public GameObject screen;
    public GameObject fbLoginPanel;
    [SerializeField] public RectTransform scrollView;
    [SerializeField] public GameObject extendedHeader;
    [SerializeField] public WELRERENText skipButtonText;


    /// <summary>
    /// Refids of the rows currently marked selected; static and shared with every FtueGamePanel,
    /// and this class never clears it.
    /// </summary>
    public static HashSet<string> SelectedPlayerInfo = new HashSet<string>();

    List<GameObject> FtueGamePanels;
    List<String> fbOnlineFriends;
    List<String> fbOfflineFriends;
    List<String> psnNonFbOnlineFriends;
    List<JSONObject> otherFbConnectedOnlinePlayers;
    List<JSONObject> onlineGuestWithValidName;

    /// <summary>
    /// Static, so the set is shared across instances; Awake replaces it and CreateFriendsList
    /// clears it before each build.
    /// </summary>
    static HashSet<PlayerInfo> customFriendsList;
    PlayerInfo info;
    /// <summary>
    /// Rows created so far, in creation order; RepopulateList reuses them by position.
    /// </summary>
    List<GameObject> friendPanels;

    /// <summary>
    /// Player chosen from a row; FtueGamePanel sets it before a game is started with it.
    /// </summary>
    public PlayerInfo Info
    {
        get
        {
            return this.info;
        }
        set
        {
            this.info = value;
        }
    }
    private static bool randomGame = true;
    private static bool startGameSkipped = false;
    private static bool randomClicked = false;
    public static bool StartGameSkipped
    {
        get
        {
            return startGameSkipped;
        }
    }
    public static bool RandomGame
    {
        get
        {
            return randomGame;
        }
        set
        {
            randomGame = value;
        }
    }

    public static bool RandomClicked
    {
        get
        {
            return randomClicked;
        }
        set
        {
            randomClicked = value;
        }
    }
    /// <summary>
    /// Selected-row count as text, sent with the tracking counters; it stays empty unless PostShow
    /// took the auto-select path.
    /// </summary>
    private static string trackS = "";

    void Awake()
    {
        // The static instance is set first because FtueGamePanel reaches this screen through it
        // when a row's play button is pressed.
        instance = this;
        // Marks this as the current screen; RepopulateList returns early once another screen has
        // taken over.
        Util.CurScreen = (int)ScreenNames.FTUE_LIST_SCREEN;
        friendPanels = new List<GameObject>();
        fbOnlineFriends = new List<string>();
        fbOfflineFriends = new List<string>();
        psnNonFbOnlineFriends = new List<string>();
        otherFbConnectedOnlinePlayers = new List<JSONObject>();
        onlineGuestWithValidName= new List<JSONObject>();
        customFriendsList = new HashSet<PlayerInfo>();
        screen = this.gameObject;
    }
    void OnEnable()
    {
        if (Util.IsFbLoggedIn())
        {
            fbLoginPanel.SetActive(false);
        }

        // In pick-opponent mode for a logged-in Facebook user, the extended header is hidden and
        // the scroll view's top edge is moved to 185 units below its parent's top, so the list
        // takes the freed space.
        if (Experiments.NextGameAutoPopup != 0 && !Experiments.D0FtueFlow && Runtime.PickOpponent == 1 && Util.IsFbLoggedIn())
        {
            extendedHeader.SetActive(false);
            scrollView.GetComponent<RectTransform>().offsetMax = new Vector2(FtueListScreen.instance.scrollView.offsetMax.x, -185);
        }

        //special case for theme
        if (WELRERENThemeEngine.currentTheme.Theme == WELRERENThemes.VintageTheme)
        {
            skipButtonText.useTheme = false;
            skipButtonText.textColor = WELRERENTextColors.WhiteMed;
        }
    }
    public void MainSkipButtonClicked()
    {
        Debug.Log("Main Skip button clicked");
        SoundController.data.playTap();
        // Exposed through StartGameSkipped for other code to read.
        startGameSkipped = true;
        HideFtueListScreen();
        Track.TrackCounter("ftue",
                              "first_screen",
                              "skip",
                              "",
                              "",
                              "",
                              trackS
                             );
        // Clears choices that a row or the random button may have recorded, so the skip path is
        // not mistaken for them later.
        FtueGamePanel.PlayClicked = false;
        randomClicked = false;

        // Branch order matters. The pick-opponent auto-popup case is checked first and either
        // starts a random game with a bot request at once (v4 flow) or goes to how-to-play. The
        // later branches open the multiple-game screen in the v4 flow, and anything else falls
        // back to how-to-play.
        if (!Experiments.D0FtueFlow && Experiments.NextGameAutoPopup != 0 && Runtime.PickOpponent == 1)
        {
            if (Runtime.HowToPlayV4Flow == 1)
            {
                FTUE.instance.HideFTUE();
                UIController.instance.StartRandomGame();
                PickOpponentV2.SendBotGameRequest(2);
            }
            else
            {
                UIController.instance.ShowHowToPlayScreen((int)ScreenNames.FTUE_LIST_SCREEN);
            }
        }
        else if((Runtime.PickOpponent == 0 && Runtime.HowToPlayV4Flow == 1) || (!Experiments.D0FtueFlow && Experiments.NextGameAutoPopup == 0 && Runtime.HowToPlayV4Flow == 1))
        {
            FTUE.instance.HideFTUE();
            UIController.instance.ShowMultipleGameScreen();
        }
        else if(!Experiments.D0FtueFlow && Runtime.PickOpponent == 0 && Runtime.HowToPlayV4Flow == 1 && Experiments.NextGameAutoPopup != 0)
        {
            FTUE.instance.HideFTUE();
            UIController.instance.ShowMultipleGameScreen();
        }
        else
        {
            UIController.instance.ShowHowToPlayScreen((int)ScreenNames.FTUE_LIST_SCREEN);
        }
    }

    public override void PostShow()
    {
        // Installs that came from a Facebook invite (while logged in), a deep-link invite, a
        // default deep link or a quest-center invite bypass the list entirely and go through the
        // skip path.
        if (!((Util.IsFbLoggedIn() && UIController.isFbInviteInstall) ||
             UIController.isDLinkInviteInstall || UIController.isDefaultDLinkInstall || UIController.isQuestCenterInviteInstall))
        {
            CreateFriendsList();
            CreatePanels();
            if (Runtime.PickOpponent == 1 && Experiments.NextGameAutoPopup != 0 && !Experiments.D0FtueFlow)
            {
                // Lets a later real-player fetch rebuild the list; the handler is removed again in
                // RepopulateList and OnDisable.
                GameEvents.OnRealPlayersFetched += RepopulateList;
                AutoSelect();
                // AutoSelect has to run before this line so the count reflects the preselected
                // rows: three, or fewer if fewer rows exist.
                trackS = SelectedPlayerInfo.Count.ToString();
            }
            Track.TrackCounter("ftue",
                              "first_screen",
                              "view",
                              "",
                              "",
                              "",
                              trackS
                              );
        }
        else
        {
            MainSkipButtonClicked();
        }
    }

    public void FBButtonClicked()
    {
            // Tracking is sent before the internet check, so a tap is counted even when offline.
            Track.TrackCounter("ftue",
                              "first_screen",
                              "fb_connect",
                              "",
                              "",
                              "",
                              trackS);

        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            FaceBookInitializer.instance.Login();
            FaceBookInitializer.GrantCoinsOnSuccess = false;
        }
    }

    public void RandomButtonClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("ftue",
                               "first_screen",
                               "random"
                              );
            HideFtueListScreen();
            // In the v4 flow the random game starts at once; otherwise randomClicked records the
            // choice for the how-to-play screen that opens next.
            if (Runtime.HowToPlayV4Flow == 1)
            {
                FTUE.instance.HideFTUE();
                UIController.instance.StartRandomGame("start", "ftue", false, true, "random_opponent", "ftue", true);
            }
            else
            {
                randomClicked = true;
                UIController.instance.ShowHowToPlayScreen((int)ScreenNames.FTUE_LIST_SCREEN);
            }
        }
    }
    /// <summary>
    /// By default only this screen object is hidden; passing true hides the whole FTUE instead and
    /// leaves this object's active state unchanged.
    /// </summary>
    public void HideFtueListScreen(bool hideFtue = false)
    {
        if (hideFtue) { FTUE.instance.HideFTUE(); }
        else { screen.SetActive(false); }
    }

    void CreateFriendsList()
    {
        // Cleared first so each build starts empty and entries from an earlier build do not
        // linger.
        customFriendsList.Clear();
        // Users below the new-user turn threshold get a bot-filled list only, with no friend or
        // server sources.
        if (Game.TotalTurnCount < Runtime.NewUserPropertyTurnCount)
        {
            CheckTotalListCount();
        }

        else
        {
            // Source order sets priority. Each builder stops at the 16-entry limit, so sources
            // called earlier fill the list first: Facebook users start with their friends, and
            // others start with online server players.
            if (Util.IsFbLoggedIn())
            {
                if (FriendsDataManager.fbPlayingFriends != null && FriendsDataManager.fbPlayingFriends.Count > 0)
                {
                    CreateFbList();
                }
                if (FriendsDataManager.psMutualFriends != null && FriendsDataManager.psMutualFriends.Count > 0)
                {
                    CreateMutualFbConnectedList();
                }
                if (FriendsDataManager.psRecommendedFriends != null && FriendsDataManager.psRecommendedFriends.Count > 0)
                {
                    CreatePsList();
                }
                if (UIController.instance.randomPlayersFromServer != null && UIController.instance.randomPlayersFromServer.Count > 0)
                {
                    CreateOtherFbConnectedList();
                    CreateGuestWithValidNameList();
                }

            }
            else
            {
                if (UIController.instance.randomPlayersFromServer != null && UIController.instance.randomPlayersFromServer.Count > 0)
                {
                    CreateOtherFbConnectedList();
                    CreateGuestWithValidNameList();
                }
                if (FriendsDataManager.psRecommendedFriends != null && FriendsDataManager.psRecommendedFriends.Count > 0)
                {
                    CreatePsList();
                }
            }

            // Bots top up whatever space the friend and server sources left.
            CheckTotalListCount();
        }
        
    }

    private void AddElementToCustomList(string refId, string name, string fbId)
    {
        // A new PlayerInfo is built on every call, so the Contains check relies on PlayerInfo's
        // own equality to catch a player who appears in two sources.
        PlayerInfo info = new PlayerInfo(name, fbId, refId);
        if (!customFriendsList.Contains(info))
        {
            customFriendsList.Add(info);
        }
    }

    private void CheckTotalListCount()
    {
        // Nothing happens once the list already holds 16 entries.
        if (customFriendsList.Count < MAX_CUSTOM_LIST_LIMIT)
        {
            // Number of country-matched bots to take before general filling; used only for India
            // and the Philippines.
            int botslots = 3;
            string Country = Game.Country;
            if(Country == COUNTRY_CODE_INDIA)
            {
                Country = COUNTRY_CODE_INDIA;
            }
            else if(Country== COUNTRY_CODE_PHILIPPINES)
            {
                Country = COUNTRY_CODE_PHILIPPINES;
            }

            HashSet<int> customFtueUsedBots = new HashSet<int>();
            // The bot whose refid is stored under this key is left out of every bot pass below.
            string ftueVar4RefId = PlayerPrefs.GetString("FTUE_VAR_4_REFID");
            int remainingSlots;
            // Two passes over the 56 bot entries. The first takes online bots whose "co" field
            // matches the country, the second takes any matching bot, and both stop once three are
            // taken; customFtueUsedBots keeps the second pass from picking an index twice.
            if (Country.Equals(COUNTRY_CODE_INDIA) || (Country.Equals(COUNTRY_CODE_PHILIPPINES) && botslots > 0)) //for these countries we need to prefer online bots
            {
                int i;


                //get online country match with ftue var4 EXCLUDING the FTUE var4 bot if its online
                for (i = 0; (botslots > 0) && i < 56; ++i)
                {
                    Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(i);
                    if (!ftueVar4RefId.Equals(botInfo["refid"]) && isPlayerOnline(botInfo["refid"])
                        && !customFtueUsedBots.Contains(i) && botInfo.ContainsKey("co") && botInfo["co"] == Country
                        )
                    {
                        // The bot's "pic" value goes into the fbId slot of PlayerInfo, which
                        // LoadImage later receives as fbId.
                        AddElementToCustomList(botInfo["refid"], botInfo["name"], botInfo["pic"]);
                        customFtueUsedBots.Add(i);
                        --botslots;
                    }
                }

                //get ftue bot info with ftue var4 
                for (i = 0; (botslots > 0) && i < 56; ++i)
                {
                    Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(i);
                    if (!ftueVar4RefId.Equals(botInfo["refid"]) && !customFtueUsedBots.Contains(i)
                       && botInfo.ContainsKey("co") && botInfo["co"] == Country
                       )
                    {
                        AddElementToCustomList(botInfo["refid"], botInfo["name"], botInfo["pic"]);
                        customFtueUsedBots.Add(i);
                        --botslots; ;
                    }
                }
            }

            // Example: with 4 friends in the list and 3 country bots taken, the set holds 7 and
            // the used-bot set holds 3, giving 16 - (7 + 3) = 6 remaining slots.
            remainingSlots = (MAX_CUSTOM_LIST_LIMIT - (customFriendsList.Count + customFtueUsedBots.Count));

            // General filling again takes online bots first and then any bot, across all
            // countries, skipping the stored FTUE bot and indices already used.
            if (remainingSlots > 0)
            {
                //get online bot info with ftue var4 EXCLUDING the FTUE var4 bot if its online
                for (int i = 0; (remainingSlots > 0) && i < 56; ++i)
                {
                    Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(i);
                    if (!ftueVar4RefId.Equals(botInfo["refid"]) && isPlayerOnline(botInfo["refid"])
                        && !customFtueUsedBots.Contains(i)
                        )
                    {
                        AddElementToCustomList(botInfo["refid"], botInfo["name"], botInfo["pic"]);
                        customFtueUsedBots.Add(i);
                        --remainingSlots;
                    }
                }

                //get bot info with ftue var4 
                for (int i = 0; (remainingSlots > 0) && i < 56; ++i)
                {
                    Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(i);
                    if (!ftueVar4RefId.Equals(botInfo["refid"])
                        && !customFtueUsedBots.Contains(i)
                       )
                    {
                        AddElementToCustomList(botInfo["refid"], botInfo["name"], botInfo["pic"]);
                        customFtueUsedBots.Add(i);
                        --remainingSlots;
                    }
                }
            }

            // Finally, one player picked at random from the server list is added, provided that
            // list is non-empty.
            if (UIController.instance != null && UIController.instance.randomPlayersFromServer != null && UIController.instance.randomPlayersFromServer.Count > 0)
            {
                List<JSONObject> players = new List<JSONObject>(UIController.instance.randomPlayersFromServer.list);
                JSONObject info = players[PSUtil.getRandomIntInRange(0, players.Count)];
                string oppRefId = info.GetField("r").str;
                string oppFbId = info.GetField("fb").str;
                string oppName = info.GetField("n").str;
                AddElementToCustomList(oppRefId, oppName, oppFbId);
            }
        }
    }

    void CreatePanels()
    {
        // The set is copied to a list and shuffled, so row order is random on each show.
        List<PlayerInfo> finalCustomList = customFriendsList.ToList<PlayerInfo>();

        PSUtil.Shuffle(finalCustomList);

        foreach (var player in finalCustomList)
        {
            GameObject mPanel = Instantiate(ftueGamePanelPrefab, listContent.transform);
            mPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            FtueGamePanel mPanelScript = (FtueGamePanel)mPanel.GetComponent("FtueGamePanel");
            mPanelScript.LoadAll(player, this);
            mPanel.SetActive(true);
            friendPanels.Add(mPanel);
        }

        string state = PlayerPrefs.GetString("user_state");
        bool flag_new_game = !state.Equals("ng");
        flag_new_game = true;
        // When mutual-friend data has not arrived and there are no recommended friends yet, a
        // loading overlay is shown and RepopulateList is wired both to the mutual-friend
        // completion event and to a 4-second timeout. Whichever comes first rebuilds the list, and
        // the repopulateCalled guard turns the second trigger into a no-op.
        if (flag_new_game && !FriendsDataManager.mutualFriendCallback
            && (FriendsDataManager.psRecommendedFriends == null || FriendsDataManager.psRecommendedFriends.Count == 0))
        {
            FriendsDataManager.MutualFriendComplete += RepopulateList;
            UIController.instance.loadingIconScreen.SetActive(true);
            UIController.instance.loadingText.text = "Finding online players";
            Invoke(nameof(RepopulateList), 4f);
        }
    }

    private void RepopulateList()
    {
        // Ignored if the user has already left this screen; the guard flag is not set in that
        // case, so a later trigger can still run.
        if (Util.CurScreen != (int)ScreenNames.FTUE_LIST_SCREEN)
        {
            return;
        }
        if (repopulateCalled) return;
        repopulateCalled = true;

        // Rebuilds the set; unlike CreatePanels, the result is not shuffled.
        CreateFriendsList();

        int count = 0;
        foreach (PlayerInfo player in customFriendsList)
        {
            GameObject mPanel = null;
            // Existing rows are reloaded in place by position, and extra rows are created only if
            // the new set is larger; rows beyond the new count keep their old data.
            if (count < friendPanels.Count)
            {
                mPanel = friendPanels[count];
            }
            else
            {
                mPanel = Instantiate(ftueGamePanelPrefab, listContent.transform);
                mPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }

            FtueGamePanel mPanelScript = (FtueGamePanel)mPanel.GetComponent("FtueGamePanel");
            mPanelScript.LoadAll(player, this);
            count++;
            // Rows for players whose refid lacks the "%BOT%" marker are moved to sibling index 1,
            // which pulls real players near the top of the list.
            if (!player.refId.Contains("%BOT%"))
            {
                mPanel.transform.SetSiblingIndex(1);
            }
        }

        // Unsubscribing and hiding the overlay happen whichever trigger ran; the
        // OnRealPlayersFetched handler is removed here only in pick-opponent mode, where PostShow
        // added it.
        FriendsDataManager.MutualFriendComplete -= RepopulateList;
        UIController.instance.loadingIconScreen.SetActive(false);
        if (Runtime.PickOpponent == 1 && Experiments.NextGameAutoPopup != 0 && !Experiments.D0FtueFlow)
        {
            GameEvents.OnRealPlayersFetched -= RepopulateList;
            // Reselects the first three rows in their new order.
            AutoSelect();
        }
    }

    private void CreateFbList()
    {
        foreach (string oppRefId in FriendsDataManager.fbPlayingFriends)
        {
            var oppProfileData = ProfileManager.GetProfileData(oppRefId);
            if (oppProfileData == null)
                continue;
            // Online friends are taken as they come in loop order; offline friends qualify only if
            // they synced within the last seven days. The full check comes before the add, so the
            // loop stops once 16 entries exist.
            if (isPlayerOnline(oppRefId))
            {
                fbOnlineFriends.Add(oppRefId);
                if (isCustomListFull())
                {
                    break;
                }
                AddElementToCustomList(oppRefId, oppProfileData.Name, oppProfileData.FbId);
            }
            else if (hasPlayedInLast7Days(oppRefId))
            {
                fbOfflineFriends.Add(oppRefId);
                if (isCustomListFull())
                {
                    break;
                }
                AddElementToCustomList(oppRefId, oppProfileData.Name, oppProfileData.FbId);
            }
        }
    }

    private void CreateMutualFbConnectedList()
    {
        foreach (KeyValuePair<string, string> pair in FriendsDataManager.psMutualFriends)
        {
            string oppRefId = pair.Key;
            var oppProfileData = ProfileManager.GetProfileData(oppRefId);
            if (oppProfileData == null)
                continue;
            // Mutual friends count only if they are also Facebook playing friends, currently
            // online, and not the local user's own sync id.
            if (FriendsDataManager.fbPlayingFriends != null && FriendsDataManager.fbPlayingFriends.Contains(oppRefId) && isPlayerOnline(oppRefId) && oppRefId != UserWrapper.SyncId)
            {
                if (isCustomListFull())
                {
                    break;
                }
                AddElementToCustomList(oppRefId, oppProfileData.Name, oppProfileData.FbId);
            }
        }
    }

    private void CreatePsList()
    {
        foreach (string oppRefId in FriendsDataManager.psRecommendedFriends)
        {
            var oppProfileData = ProfileManager.GetProfileData(oppRefId);
            if (oppProfileData == null)
                continue;
            // Recommended players must be someone other than the local user and must be either
            // online or seen within the last seven days.
            if (oppRefId != UserWrapper.SyncId && (isPlayerOnline(oppRefId) || hasPlayedInLast7Days(oppRefId)))
            {
                psnNonFbOnlineFriends.Add(oppRefId);
                if (isCustomListFull())
                {
                    break;
                }
                AddElementToCustomList(oppRefId, oppProfileData.Name, oppProfileData.FbId);
            }
        }
    }

    private void CreateOtherFbConnectedList()
    {
        List<JSONObject> players = new List<JSONObject>(UIController.instance.randomPlayersFromServer.list);
        foreach (JSONObject info in players)
        {
            string oppRefId = info.GetField("r").str;
            string oppFbId = info.GetField("fb").str;
            string oppName = info.GetField("n").str;
            // Only online players with both a Facebook id and a name qualify here; online players
            // without a Facebook id are handled by CreateGuestWithValidNameList.
            if (isPlayerOnline(oppRefId) && oppFbId != "" && oppName != "")
            {
                otherFbConnectedOnlinePlayers.Add(info);
                if (isCustomListFull())
                {
                    break;
                }
                AddElementToCustomList(oppRefId, oppName, oppFbId);
            }
        }
    }

    private void CreateGuestWithValidNameList()
    {
        List<JSONObject> players = new List<JSONObject>(UIController.instance.randomPlayersFromServer.list);
        foreach (JSONObject info in players)
        {
            string oppRefId = info.GetField("r").str;
            string oppFbId = info.GetField("fb").str;
            string oppName = info.GetField("n").str;
            // Takes online players with no Facebook id whose name is non-empty and does not start
            // with "ww_".
            if (isPlayerOnline(oppRefId) && oppFbId == "" && isPlayerGuestWithValidName(oppName) && oppName != "")
            {
                onlineGuestWithValidName.Add(info);
                if (isCustomListFull())
                {
                    break;
                }
                AddElementToCustomList(oppRefId, oppName, oppFbId);
            }
        }
    }

    private bool isPlayerOnline(string oppRefId)
    {
        ProfileData profileData = ProfileManager.GetProfileData(oppRefId);
        // Returns false both for unknown profiles and for offline ones.
        if (profileData != null && profileData.isOnline())
        {
            return profileData.isOnline();
        }
        return false;
    }

    private bool hasPlayedInLast7Days(string refid)
    {
        ProfileData profileData = ProfileManager.GetProfileData(refid);
        if (profileData == null)
        {
            return false;
        }
        long lastSyncTime = profileData.LastSync;
        long currTimeStamp = PSUtil.GetCurrentTimestamp();
        
        // 7 * 24 * 3600 = 604800, which is seven days in seconds, so LastSync and the current
        // timestamp have to share that second-based unit. Example: a sync 3 days ago gives a
        // difference of 259200 and counts as recent.
        if ((currTimeStamp - lastSyncTime) <= 7 * 24 * 3600)
        {
            return true;
        }
        return false;
    }

    private bool isPlayerGuestWithValidName(string name)
    {
        // Names with the "ww_" prefix are rejected; any other name passes, including an empty one,
        // which is why callers also check for empty names.
        if (name.StartsWith("ww_"))
        {
            return false;
        }
        return true;
    }

    private bool isCustomListFull()
    {
        if (customFriendsList.Count < MAX_CUSTOM_LIST_LIMIT)
        {
            return false;
        }
        return true;
    }

    private void OnDisable()
    {
        // Removes the real-player handler when the screen is disabled so a late fetch does not
        // reach it; removing a handler that was never added has no effect.
        GameEvents.OnRealPlayersFetched -= RepopulateList;
    }

    public void AutoSelect()
    {
        // Walks the list container's children in current sibling order: the first three rows are
        // selected and added to the shared set, and all others are deselected and removed from it.
        for (int i = 0; i < listContent.transform.childCount; i++)
        {
            GameObject panel = listContent.transform.GetChild(i).gameObject;
            if (i < 3)
            {
                panel.GetComponent<FtueGamePanel>().Selected(i);
            }
            else
            {
                panel.GetComponent<FtueGamePanel>().Deselected();
            }
        }
    }

    public override void HardwareBackButtonPressed()
    {
        //need to override to so that it does NOT close
        //disable back button
    }
}
