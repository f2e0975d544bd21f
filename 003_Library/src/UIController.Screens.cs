/*
 * Screen-level helpers for the main UI controller: they trim and reorder the your-move,
 * their-move, completed and solo game lists, open screens and popups while setting Util.CurScreen
 * and sending tracking counters, and show toasters and notification dots. Several values persist
 * in PlayerPrefs, where the mere presence of a key can act as a flag. Delayed work runs through
 * Unity's Invoke and InvokeRepeating by method name, so those names must stay in step with the
 * methods. Two one-shot load callbacks share a pair of flags and raise a combined event only after
 * both experiments and runtimes have loaded, whichever arrives second.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class UIController : MonoBehaviour
{
    [Space]
    [Header("INTEGERS")]
    public int timerCount = 0;
    public int screenNo = 0;

    [Space]
    [Header("LONGS")]
    public long appResume = 0, refreshInterval = 0, sessionStartTime = 0;
    public bool dictionaryLoaded = false;
    public bool fbMsgrInstalled = true;
    bool appLoaded = false;
    public bool isHomeScreenFtue3Shown = false;
    bool rescheduleBotMove = false;
    public OpenGames openGames = null;
    /// <summary>
    /// A set, so adding the same refid twice keeps a single entry.
    /// </summary>
    public HashSet<string> openGameRidMap = new HashSet<string>();
    List<int> requestCreatedBotIds = new List<int>();


    [Space]
    [Header("JSON OBJECTS")]
    public JSONObject randomPlayersFromServer = new JSONObject();
    public JSONObject randomOpponentList = new JSONObject();
    public HashSet<string> randomPlayerRefids = new HashSet<string>();

    [HideInInspector]
    public bool firstLaunch = false;
    string className = "unitynotification.Util";
    string referrer = "";
    public long lastCheckAndWakeUpSmartBotTime = 0L;
    long lastInternetChecked = -1;

    bool launchStuffDone = false;
    bool backgroundTasksTriggered = false;
    int tick = 0;
    int navigationBarHeight = 0;
    /// <summary>
    /// Item1 becomes true once experiments load and Item2 once runtimes load; tuples are immutable,
    /// so each callback builds a new one and carries the other flag over.
    /// </summary>
    private Tuple<bool,bool> _expAndRuntimeLoaded = new Tuple<bool, bool>(false, false);
    /// <summary>
    /// Latches after the first low-memory event so the tracking counter goes out at most once per
    /// instance.
    /// </summary>
    private bool _lowMemoryTrackingSent = false;


    /// <summary>
    /// Removes games with specific refid.
    /// </summary>
    /// <returns></returns>
    public void RemoveGamesForRefid(string refId)
    {
        // Matches are first collected into removelist and only removed after each scan, because
        // removing from a List while a foreach walks it throws InvalidOperationException.
        // gameListToBeDestroyed gathers matches from all four lists so their home rows can be torn
        // down in one pass.
        List<MultiPlayerGame> gameListToBeDestroyed = new List<MultiPlayerGame>();
        List<MultiPlayerGame> removelist = new List<MultiPlayerGame>();
        foreach (var mpGame in ymList)
        {
            if (mpGame.GetOpponentRefId().Equals(refId))
            {
                gameListToBeDestroyed.Add(mpGame);
                removelist.Add(mpGame);
            }
        }
        foreach (var game in removelist)
        {
            ymList.Remove(game);
        }
        removelist.Clear();
        foreach (var mpGame in tmList)
        {
            if (mpGame.GetOpponentRefId().Equals(refId))
            {
                gameListToBeDestroyed.Add(mpGame);
                removelist.Add(mpGame);
            }
        }
        foreach (var game in removelist)
        {
            tmList.Remove(game);
        }
        removelist.Clear();
        foreach (var mpGame in grList)
        {
            if (mpGame.GetOpponentRefId().Equals(refId))
            {
                gameListToBeDestroyed.Add(mpGame);
                removelist.Add(mpGame);
            }
        }
        foreach (var game in removelist)
        {
            grList.Remove(game);
        }
        removelist.Clear();
        foreach (var mpGame in cmpList)
        {
            if (mpGame.GetOpponentRefId().Equals(refId))
            {
                gameListToBeDestroyed.Add(mpGame);
                removelist.Add(mpGame);
            }
        }
        foreach (var game in removelist)
        {
            cmpList.Remove(game);
        }
        // A row is destroyed only when the home list panel exists and has a row keyed by this
        // GameId; otherwise the game just leaves the data lists.
        foreach (var game in gameListToBeDestroyed)
        {
            if (MpGameList.instance != null && MpGameList.instance.HomePanelMap.ContainsKey(game.GameId))
            {
                var rowObj = MpGameList.instance.HomePanelMap[game.GameId];
                MpGameList.instance.HomePanelMap.Remove(game.GameId);
                Destroy(rowObj);
            }
        }
        // Both stores are written back, since matches may have come from the open lists and from
        // the completed list.
        SaveAllOpenGames();
        SaveAllCompletedGames();
    }

    /// <summary>
    /// Returns share type based on previous current share option for different experiment
    /// </summary>
    /// <returns></returns>
    public int GetTypeOfShareOptions()
    {
        // Alternates between 0 and 1 on every call and persists the choice: with no stored key it
        // returns 0, then stored 0 gives (0+1)%2 = 1, and stored 1 gives (1+1)%2 = 0.
        int n = 0;
        if (PlayerPrefs.HasKey("SHARE_OPTIONS_TYPE"))
        {
            n = (PlayerPrefs.GetInt("SHARE_OPTIONS_TYPE") + 1) % 2;
        }
        PlayerPrefs.SetInt("SHARE_OPTIONS_TYPE", n);
        PlayerPrefs.Save();
        return n;
    }
    /// <summary>
    /// returns true if quest new should be enabled here
    /// </summary>
    /// <returns></returns>
    public bool CheckToEnableNewButton()
    {
        // The button stays off whenever the auto-popup experiment is on while D0Ftue is 0,
        // whatever the game lists hold.
        if (Experiments.NextGameAutoPopup != 0 && Experiments.D0Ftue == 0)
            return false;
        // Beyond that, it is off when two or more your-move games exist, or exactly one exists
        // that is not the game currently open; an empty list, or a single entry that is the
        // current game, enables it.
        if (ymList.Count > 1 || (ymList.Count == 1 && ymList[0].GameId != GameController.currentGame.GameId))
            return false;
        return true;
    }




    /// <summary>
    /// Sorts the your move list.
    /// </summary>
    public void SortYourMoveList(List<MultiPlayerGame> gameList)
    {
        // Sorts gameList in place. During FTUE the whole list uses the increasing comparer;
        // otherwise expiring games go into l1 and the rest into l2, and the list is rebuilt as l1
        // ascending followed by l2 descending, so expiring games always lead.
        List<MultiPlayerGame> l1 = new List<MultiPlayerGame>();
        List<MultiPlayerGame> l2 = new List<MultiPlayerGame>();
        int i = 0;
        if (FTUE.Ftue)
        {
            gameList.Sort(MultiPlayerGame.CompareToIncreasing);
        }
        else
        {
            for (i = 0; i < gameList.Count; i++)
            {
                if (gameList[i].IsGameExpiring())
                {
                    l1.Add(gameList[i]);
                }
                else
                {
                    l2.Add(gameList[i]);
                }
            }
            l1.Sort(MultiPlayerGame.CompareToIncreasing);
            l2.Sort(MultiPlayerGame.CompareToDecreasing);
            gameList.Clear();
            for (i = 0; i < l1.Count; i++)
            {
                gameList.Add(l1[i]);
            }
            for (i = 0; i < l2.Count; i++)
            {
                gameList.Add(l2[i]);
            }
        }
    }

    /// <summary>
    /// Passes the current weekly quest and both reward counts to the popup as one object array, in
    /// that order.
    /// </summary>
    public static void ShowQuestCompletePopupWithRewards(int wordRadarEarnedCount, int superSwapEarnedCount)
    {
        PSScreenManager.ShowPopupImmediate<QuestCompletePanel>(new object[] { WeeklyQuests.CurrentQuest, wordRadarEarnedCount, superSwapEarnedCount });
    }

    /// <summary>
    /// Rebuilds the game lists when the basic sync checks pass.
    /// Return true if screen should updated
    /// </summary>
    /// <returns></returns>
    private bool RefreshMpGameList()
    {
        bool shouldRefreshScreen = false;
        // Rebuilds the lists only when PSUtil.passesBasicSyncChecks accepts the last pause time
        // with 600; otherwise nothing runs and false is returned.
        if (PSUtil.passesBasicSyncChecks(Game.LastPauseTime, 600))
        {
            Logger.Log(-1, "Will refresh the screen list again");
            shouldRefreshScreen = true;

            // Completed lists are rebuilt before the your-move and their-move lists, and the
            // visible list is repopulated only when the game list screen is on top and its
            // instance exists.
            MakeGrCmList();
            MakeYmTmLists();
            
            if (PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)) && MpGameList.instance != null)
            {
                MpGameList.instance.RepopulateMainList();
            }

            // Invoke resolves the method by its string name at run time, so renaming
            // VerifyOldGamesState or ForfeitExpiredGames silently stops these calls instead of
            // failing to compile; the 2 and 4 second delays stagger the verification and forfeit
            // passes.
            Invoke("VerifyOldGamesState", 2);
            // Try to forfeit games in yours turns list after 4 seconds.
            Invoke("ForfeitExpiredGames", 4);
        }
        return shouldRefreshScreen;
    }

    /// <summary>
    /// Fetch info for games in te list after some time to see if user still has it active and reflect that one the ui list.
    /// </summary>
    private void VerifyOldGamesState()
    {
        // Works on a copy of tmList so the list can change while syncs are started.
        List<MultiPlayerGame> tempList = new List<MultiPlayerGame>(tmList);
        if (tempList == null || tempList.Count == 0) return;

        long now = PSUtil.GetCurrentTimestamp();
        foreach (MultiPlayerGame mpGame in tempList)
        {
            // verify the game state only if it is not a bot and difference between last verification time and now is greater than 1 day 
            if (!mpGame.Bot && (now - mpGame.lastVerificationTime > 1 * 24 * 60 * 60))
            {
                mpGame.stateVerification = true;
                mpGame.syncToServer(false, false, false);
            }
        }
    }



    public void ShowChatOptionsPanel(ProfileData pd, bool fromBottomPanel = false)
    {
        PSScreenManager.ShowPopupImmediate<ProfileChatOptionsPanel>(new object[] { pd });
    }

    public void OpenSettingsPanel()
    {
        PSScreenManager.ShowPopupImmediate<SettingsPanel>();
    }

    public void SetFriendsLastScreen(int screen)
    {
        FriendsScreen.LastScreen = screen;
    }

    /// <summary>
    /// Raise OnUpdateOpponentOnlineStatus if it's not null. 
    /// Call the methods that are subscribed to that event.
    /// </summary>
    public void UpdateOnlineStatusFriendsScreen()
    {
        FriendsScreen.RaiseUpdateOpponentOnlineStatus();
    }

    public string GetFriendsScreenSearchedName()
    {
        return FriendsScreen.searchedName;
    }
    public void FriendsScreenOnSuccessfullUsernameFetch(Dictionary<string, object> usernameProfileMap)
    {
        if (FriendsScreen.onsuccessfullUsernameFetch != null)
        {
            FriendsScreen.onsuccessfullUsernameFetch(usernameProfileMap);
        }
    }

    /// <summary>
    /// Starts Weekly Quest Notification Dot.
    /// Called when weekly quest notif is not running.
    /// </summary>
    public void InitializeWeeklyQuestNotifDot()
    {
        // Only the key's presence matters to ShowWeeklyQuestNotifDot and HideWeeklyQuestNotifDot,
        // not the stored 1.
        PlayerPrefs.SetInt("WEEKLY_QUEST_COMPLETION_NOTIF", 1);
        PlayerPrefs.Save();
        ShowWeeklyQuestNotifDot();
    }

    /// <summary>
    /// Shows Weekly Quest Notification Dot. 
    /// Called when weekly quest notif is already running OR when loads in home screen. 
    /// </summary>
    public void ShowWeeklyQuestNotifDot()
    {
        // Refreshes the dot reference from the profile panel first; if the panel instance is gone
        // the previously stored reference is kept, and the method returns when there is none.
        GetWeeklyQuestNotifDotObject();
        if (weeklyQuestNotifDot == null)
            return;
        if (PlayerPrefs.HasKey("WEEKLY_QUEST_COMPLETION_NOTIF"))
        {
            weeklyQuestNotifDot.SetActive(true);
        }
        else
        {
            weeklyQuestNotifDot.SetActive(false);
        }
    }

    /// <summary>
    /// Hides Weekly Quest Notification Dot.
    /// </summary>
    public void HideWeeklyQuestNotifDot()
    {
        GetWeeklyQuestNotifDotObject();
        if (weeklyQuestNotifDot == null)
            return;
        // The key is deleted and the dot hidden only when the key exists, so a dot shown with no
        // key behind it stays visible.
        if (PlayerPrefs.HasKey("WEEKLY_QUEST_COMPLETION_NOTIF"))
        {
            PlayerPrefs.DeleteKey("WEEKLY_QUEST_COMPLETION_NOTIF");
            PlayerPrefs.Save();
            weeklyQuestNotifDot.SetActive(false);
        }
    }

    private void GetWeeklyQuestNotifDotObject()
    {
        // Leaves weeklyQuestNotifDot unchanged when no profile panel instance exists.
        if (ProfilePanelV2.instance != null)
        {
            weeklyQuestNotifDot = ProfilePanelV2.instance.weeklyQuestNotifDot;
        }
    }

    public MultiPlayerGame SendRequestForBotGame(Dictionary<string, string> botInfo = null)
    {
        if (botInfo == null)
        {
            // With no bot info passed in, a default is fetched, so callers may omit the argument.
            botInfo = GetBotInfoForBotGameStart();
        }
        MultiPlayerGame mp = CreateBotStartGameWithBot(botInfo);
        mp.syncToServer(false, false, false);
        // The in-play notification carries a callback that reopens this new game when acted on.
        ShowInPlayNotif(mp.GetOpponentRefId(), "moveNotif", () => instance.ContinueGame(mp));
        return mp;
    }

    public Dictionary<string, string> GetRandomBotInfo()
    {
        // Random.Range with int bounds excludes the upper bound, so indexes 0 to 55 are drawn; a
        // bot whose refid Game.BlockUserSurfacing rejects is rerolled until an allowed one comes
        // up.
        var botsIndex = UnityEngine.Random.Range(0, 56);
        var botInfo = Constants.GET_BOT_INFO(botsIndex);
        while(Game.BlockUserSurfacing(botInfo["refid"]))
        {
            botsIndex = UnityEngine.Random.Range(0, 56);
            botInfo = Constants.GET_BOT_INFO(botsIndex);
        }
        return botInfo;
    }

    public Dictionary<string, string> GetRandomBroadcastBotInfo()
    {
        // Same reroll scheme over the broadcast bot table, drawing indexes 0 to 27.
        var botsIndex = UnityEngine.Random.Range(0, 28);
        var botInfo = Constants.GET_BROADCAST_BOT_INFO(botsIndex);
        while (Game.BlockUserSurfacing(botInfo["refid"]))
        {
            botsIndex = UnityEngine.Random.Range(0, 28);
            botInfo = Constants.GET_BROADCAST_BOT_INFO(botsIndex);
        }
        return botInfo;
    }

    public void ShowToaster(string message, Toaster.Type type)
    {
        // A toaster still waiting on its scheduled hide is cancelled and destroyed first, so a new
        // toast replaces the old one instead of stacking on it.
        if (Toaster.instance != null && Toaster.instance.IsInvoking(nameof(Toaster.HideToaster)))
        {
            Toaster.instance.CancelInvoke(nameof(Toaster.HideToaster));
            Toaster.instance.DestroyPanel();
        }

        var parentTransform = animatingCanvas.transform;
        // Parent choice: the animating canvas by default, the letter-tile canvas on screens 3 or
        // 10 when game data exists, and the stretched letter-tile canvas whenever the next-game
        // panel or game-over screen is the top base screen, which overrides the earlier choice.
        if ((Util.CurScreen == 3 || Util.CurScreen == 10) && GameController.data != null)
        {
            parentTransform = GameController.data.letterTileCanvas.transform;
        }

        if (PSScreenManager.IsTopBaseScreenOfType(typeof(NextGamePanel)) ||
            PSScreenManager.IsTopBaseScreenOfType(typeof(GameOverScreen)))
        {
            parentTransform = GameController.data.letterTileCanvasStreched.transform;

        }

        var toasterObject = Instantiate(ToasterPrefabGetter, parentTransform);
        toasterObject.SetActive(true);
        toasterObject.GetComponent<Toaster>().ShowToaster(message, type);
    }

    public void ShowCoinToaster(string message, CoinToaster.Type type, float duration = 2f, bool forPspn = false, bool genericCoinsToaster = false)
    {
        // Same replace-then-parent logic as ShowToaster, without the next-game and game-over
        // override; duration and both flags pass straight to the coin toaster.
        if (CoinToaster.instance != null && CoinToaster.instance.IsInvoking(nameof(CoinToaster.HideToaster)))
        {
            CoinToaster.instance.CancelInvoke(nameof(CoinToaster.HideToaster));
            CoinToaster.instance.DestroyPanel();
        }

        var parentTransform = animatingCanvas.transform;
        if ((Util.CurScreen == 3 || Util.CurScreen == 10) && GameController.data != null)
        {
            parentTransform = GameController.data.letterTileCanvas.transform;
        }

        var toasterObject = Instantiate(CoinToasterPrefabGetter, parentTransform);
        toasterObject.SetActive(true);
        toasterObject.GetComponent<CoinToaster>().ShowToaster(message, type, duration, forPspn, genericCoinsToaster);
    }

    public MultiPlayerGame GetSelfCreatedBroadcastGame()
    {
        MultiPlayerGame game = null;
        // Returns the first game whose id matches the recorded created broadcast. When no
        // broadcast is recorded but a creation time above zero is, the first broadcast-initiated
        // game is taken instead. game is reset each pass, so null comes back when nothing matches.
        var mlGameCount = mlGameList.Count;
        for (var i = 0; i < mlGameCount; i++)
        {
            game = mlGameList[i];
            if (BroadcastDataManager.CreatedBroadcast != null
                && game.GameId == BroadcastDataManager.CreatedBroadcast.GameId)
            {
                return game;
            }
            else if (game.IsBroadcastInitatedGame()
                && BroadcastDataManager.BroadcastGameCreatedTime > 0
                && BroadcastDataManager.CreatedBroadcast == null)
            {
                return game;
            }
            game = null;
        }
        return game;
    }

    public void ImageSelectionFailed()
    {
        ShowInPlayNotif("", "Error with image", null, 0);
    }

    public void ShowMessageCenter(int lastScreen, string trackG = "friends")
    {
        // When returning to screen 7 and the screen manager is elsewhere, the friends screen is
        // shown first so it sits beneath the message center.
        if (lastScreen == 7 && PSScreenManager.ScreenManagerCurrentScreen != lastScreen)
            ShowFriendsScreen(false, false, true);

        Util.CurScreen = 25;
        PSScreenManager.ShowPopupImmediate<MessageCenter>(new object[] { trackG, lastScreen });
    }

    public void ShowLastScreen(int lastScreen, bool dontShuffle = false)
    {
        // The shuffle flag is stored before branching, so it is set even for screen 7, which
        // returns without showing anything.
        shuffleBestMatchList = dontShuffle;
        if (lastScreen == 7)
        {
            return;
        }
        else if (lastScreen == 3)
        {
            GameController.data.RestoreGameBoard();
        }
        else if (lastScreen == 2)
        {
            ShowMultipleGameScreen();
        }
        else if (lastScreen == 4)
        {
            ShowCreateGameScreen();
        }
        else if (lastScreen == 30)
        {
            LeaderboardButtonClicked();
        }
        else
        {
            // Only screens 7, 3, 2, 4 and 30 are handled; any other value goes to
            // PSUtil.ThrowException.
            PSUtil.ThrowException("Wrong screen clicked");
        }
    }

    public void CreateEngagementBot()
    {
        // An engagement bot is requested only when the your-move list is empty.
        if (ymList.Count == 0)
        {
            LocalNotifHandler.instance.TriggerEngagementBot();
        }
    }

    public void ShowStoreScreen(MultiPlayerGame previousGame = null, string trackG = "", string tabToShow = "")
    {
        // Returns early when the store is already the top base screen, so it is not pushed twice.
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(StoreScreenV3)))
        {
            return;
        }
        string track_g = trackG;
        // Picks the tracking source from the screen on top. For the game list and game board a
        // caller-supplied trackG is kept and a default is used only when it is empty; the board
        // branch also needs previousGame. Quest center and events always overwrite trackG.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)) || Util.CurScreen == 2)
        {
            Track.TrackCounter("main", "footer", "game", "store", "", "", "", "", "");
            if (string.IsNullOrEmpty(track_g))
            {
                track_g = "main";
            }
        }
        else if ((PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) || Util.CurScreen == 3) && previousGame != null)
        {
            Track.TrackCounter("game", previousGame.GameIdForTracking, "store", "", Economy.TotalCash.ToString(), "", previousGame.GetOpponentRefId(), "", "");
            if (string.IsNullOrEmpty(track_g))
            {
                track_g = "game_board";
            }
        }
        else if (PSScreenManager.IsTopTweenedScreenOfType(typeof(QuestCenterScreen)))
        {
            track_g = "quest_center";
            Track.TrackCounter("main", "footer", "quest_center", "store", "", "", "", "", "");
        }
        else if (PSScreenManager.IsTopTweenedScreenOfType(typeof(EventScreen)))
        {
            track_g = "events";
            Track.TrackCounter("main", "footer", "events", "store", "", "", "", "", "");
        }

        // A "footer" source, whether passed in or kept, adds a store-view counter on top of any
        // sent above.
        if (track_g == "footer")
        {
            Track.TrackCounter("main", "footer", "store", "view", "", "", "", "", "");
        }

        ShowStoreScreen(track_g, tabToShow);
    }

    void ShowStoreScreen(string track_g = "", string tabToShow = "")
    {
        // The store opens only when the Subscriptions experiment is non-zero; with 0 nothing is
        // shown and Util.CurScreen is left unchanged.
        if (Experiments.Subscriptions != 0)
        {
            Util.CurScreen = 32;
            PSScreenManager.ShowScreen<StoreScreenV3>(new object[] { track_g, tabToShow });
        }
    }

    private void CheckAndSetCoinNotifDot()
    {
        // The dot is considered only after the stored reward-video time has passed; before that it
        // is forced off.
        if (PSUtil.GetCurrentTimestamp() > Game.LastPowerupRewardVideoWatchTime)
        {
            if (PlayerPrefs.HasKey("COIN_NOTIF_DOT"))
            {
                int lastTimeShown = PlayerPrefs.GetInt("COIN_NOTIF_DOT");
                // Shows at most once per 86400 seconds: stamped at T, a check at T+90000 shows the
                // dot and restamps, while one at T+3600 leaves showCoinNotif unchanged. The
                // timestamp is stored cast to int because PlayerPrefs holds ints.
                if (PSUtil.GetCurrentTimestamp() - lastTimeShown >= 24 * 60 * 60)
                {
                    showCoinNotif = true;
                    PlayerPrefs.SetInt("COIN_NOTIF_DOT", (int)PSUtil.GetCurrentTimestamp());
                }
            }
            else
            {
                PlayerPrefs.SetInt("COIN_NOTIF_DOT", (int)PSUtil.GetCurrentTimestamp());
                showCoinNotif = true;
            }
            PlayerPrefs.Save();
        }
        else
        {
            showCoinNotif = false;
        }
    }

    //Quest Center Functions Start


    public void QuestCenterButtonClicked(string sourceForTracking)
    {
        SoundController.data.playTap();
        ShowQuestCenterScreen(true, sourceForTracking);
    }
    public void ShowQuestCenterScreen(bool runHideCurScreen = true, string sourceForTracking = "", bool showDqFtue = false)
    {
        Logger.Log(9, "Will Show the quest center screen.");
        // Screen number 28 is set before the screen opens; runHideCurScreen is not read here.
        Util.CurScreen = 28;
        Track.TrackCounter("main", "footer", "quest_center", "view", "", "", "", "", "");
        PSScreenManager.ShowScreen<QuestCenterScreen>(new object[] { sourceForTracking, showDqFtue });
    }

    public void CheckAndStartD1ReturnerBotGames()
    {
        Segmentation.CheckAndStartD1ReturnerBotGames();
    }

    public void SetDateInEditScreen(string date = "")
    {
        EditProfileV2.RaiseDateOfBirthSetterFromDroid(date);
    }



    public void SetGameId(string gameId)
    {
        // Forwards the id to ad-wall listeners through GameEvents.
        Debug.LogError("message recieved to app trigger:"+gameId);
        GameEvents.RaiseOnOpenGameUrlForAdWall(gameId);
    }

    public void UpdateQuestStautusForAdwall(string gameId)
    {

        Debug.LogError("message recieved to update quest:" + gameId);
        // Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
        // text.
        Quests.CheckAndUpdateQuestStatusToStarted(Convert.ToInt32(gameId));
    }


    public static bool IsInternetAvailableWithNotif()
    {
        // Reports false when the controller instance is missing or CheckForInternet(false) fails;
        // the no-internet notice can only be shown when the instance exists.
        if (instance == null || !instance.CheckForInternet(false))
        {
            if (instance != null)
                instance.ShowInPlayNotif("", "noInternet");
            return false;
        }
        return true;
    }


    public void ToggleLoadingIconScreen(bool showScreen, Transform parent = null, string value="")
    {
        // Falls back to the animating canvas as parent; the text is replaced even when hiding.
        parent = parent == null ? animatingCanvas.transform : parent;
        loadingIconScreen.transform.SetParent(parent);
        loadingIconScreen.SetActive(showScreen);
        loadingText.text = value;
    }



    public void ExpireAllSoloPlayGames()
    {
        var soloGamesCount = mlGameList.Count;
        // Walking from the end keeps the indexes of unvisited entries valid if completing a game
        // removes it from mlGameList.
        for (var i = soloGamesCount - 1; i > -1; i--)
        {
            var soloPlayGame = mlGameList[i];
            if (soloPlayGame.isSoloPlayGame())
            {
                UpdateGameAsCompleted(soloPlayGame, true, false, false);
            }
        }
    }

    public MultiPlayerGame GetCurrentSoloPlayGame()
    {
        var mlGameListCount = mlGameList.Count;
        for (var i = 0; i < mlGameListCount; i++)
        {
            var game = mlGameList[i];
            if (game.isSoloPlayGame())
            {
                return game;
            }
        }
        return null;
    }

    public MultiPlayerGame GetCurrentSmartBotGame()
    {
        var mlGameListCount = mlGameList.Count;
        for (var i = 0; i < mlGameListCount; i++)
        {
            var game = mlGameList[i];
            // "%BOT%" is the opponent refid that marks smart bot games in these lookups; the first
            // such game in list order wins.
            if (game.GetOpponentRefId() == "%BOT%")
            {
                return game;
            }
        }
        return null;
    }

    public bool IsLargeSmartBotGameActive()
    {
        var mlGameListCount = mlGameList.Count;
        for (var i = 0; i < mlGameListCount; i++)
        {
            var game = mlGameList[i];
            if (game.GetOpponentRefId() == "%BOT%" && !game.IsMiniGame())
            {
                return true;
            }
        }
        return false;
    }

    public MultiPlayerGame GetMiniSmartBotActiveGame()
    {
        // Scans a copy held in a local that shadows the field, so the field can change during the
        // scan; a match must be a mini game, flagged Bot, and have the smart bot refid.
        var mlGameList = new List<MultiPlayerGame>(this.mlGameList);
        var mlGameListCount = mlGameList.Count;
        for (var i = 0; i < mlGameListCount; i++)
        {
            var mpGame = mlGameList[i];
            if (mpGame.IsMiniGame() && mpGame.Bot && mpGame.GetOpponentRefId() == "%BOT%")
            {
                return mpGame;
            }
        }
        return null;
    }

    public void CapturePrivacyPolicyEvents(string eventInfo)
    {
        // Dispatches on the JSON "type" field; payloads without it, or with an unrecognised type,
        // are ignored.
        JSONObject jsonData = new JSONObject(eventInfo);
        if (jsonData.HasField("type"))
        {
            string type = jsonData.GetField("type").str;
            if (type.Equals("updateCountry"))
            {
                Library.PrivacyPolicy.UpdateCountry(jsonData);
            }
            else if (type.Equals("updateAgeRange"))
            {
                Library.PrivacyPolicy.UpdateAgeRange(jsonData);
            }
            else if (type.Equals("acceptPrivacyPolicy"))
            {
                Library.PrivacyPolicy.AcceptPrivacyPolicy();
            }
        }
    }

    public bool CheckIfAnyMiniGameExists()
    {
        bool hasMiniGame = false;
        // Null entries are skipped, and the scan stops at the first mini game, returning true.
        for (var i = 0; i < mlGameList.Count; i++)
        {
            var game = mlGameList[i];
            if (game == null)
            {
                hasMiniGame = false;
            }
            else if (game.IsMiniGame())
            {
                hasMiniGame = true;
                break;
            }
        }
        return hasMiniGame;
    }


    //Leaderboard Functions START

    public void LeaderboardButtonClicked()
    {
        SoundController.data.playTap();
        Logger.Log(11, "Will Show the Leaderboard screen.");

        // The screen number is set and any in-game notification closed before the leaderboard is
        // shown.
        Util.CurScreen = 30;


        Util.CheckAndCloseInGameNotif();

        LeaderboardUIManager.instance.ShowLeaderboardScreen();
    }


    public void HideBottomPanel()
    {
        if (bottomPanel != null)
            bottomPanel.SetActive(false);
    }


    public string GetProfileDataFromMpGame(string oppRefid)
    {
        StringBuilder sb = new StringBuilder();
        MultiPlayerGame gameInfo = null;
        var mlGameListCount = mlGameList.Count;
        // Appends "name:fid" for every game whose opponent matches, with no separator, so two
        // matching games give both pairs back to back and no match gives an empty string.
        for (var i = 0; i < mlGameListCount; i++)
        {
            gameInfo = mlGameList[i];
            if (oppRefid == gameInfo.GetOpponentRefId())
            {
                sb.Append(gameInfo.GetOpponentName());
                sb.Append(":");
                sb.Append(gameInfo.GetOpponentInfo()["fid"]);
            }
        }
        return sb.ToString();
    }

    private void RefreshIAPProducts()
    {
        IAPManager.RefreshProducts();
    }

    public void ShowEventsScreen(string trackF = "")
    {
        PSScreenManager.ShowScreen<EventScreen>(new object[] { trackF });
    }

    public void FireScammerTracking()
    {
        //spammer ids
        var counters = messenger.CalculateChatData();
        // The first two counters are joined with a dash: 12 and 3 give "12-3".
        long sender = counters[0];
        long reply = counters[1];
        string spammer_ids = sender.ToString() + "-" + reply.ToString();
        Track.TrackCounter("scammer", spammer_ids, Game.TotalTurnCount.ToString(), Game.WinValue.ToString(), Game.LossValue.ToString(), Game.OpenGamesCount().ToString(), Game.Country, "", "");
    }

    /// <summary>
    /// Reads as 0 when ymList is null.
    /// </summary>
    public static int GamesInYmList => ymList?.Count ?? 0;

    public static bool QueueIdfaV3Flows()
    {
        // Shows the popup only once both game data and experiments have loaded; otherwise it
        // subscribes itself to both load events and returns false, and whichever event fires later
        // re-runs the check.
        if (Game.GameLoaded && ExperimentWrapper.ExpLoaded)
        {
            return CheckAndShowIdfaPopup();
        }
        else
        {
            // Removing before adding keeps exactly one subscription per event when this runs
            // several times before loading finishes.
            Game.GameDataLoadedAction -= QueueIdfaV3Flows;
            Game.GameDataLoadedAction += QueueIdfaV3Flows;
            ExperimentWrapper.OnExperimentsLoaded -= QueueIdfaV3Flows;
            ExperimentWrapper.OnExperimentsLoaded += QueueIdfaV3Flows;
            return false;
        }
    }

    static bool CheckAndShowIdfaPopup()
    {
        // Unsubscribes from both events before showing, so later load events do not bring the
        // popup up again.
        Game.GameDataLoadedAction -= QueueIdfaV3Flows;
        ExperimentWrapper.OnExperimentsLoaded -= QueueIdfaV3Flows;
        return IosIdfaV3.CheckAndShowPopup();
    }

    /// <summary>
    /// For every Bubble Pop trigger - get its time from experiment and invoke Bubble
    /// Bubble Pop Experiment
    /// </summary>
    private bool CheckAndShowBubbles()
    {
        // Only variants 3 and 4 schedule bubbles; any other variant returns false with nothing
        // scheduled.
        if (Experiments.BubblePop != (int)BubblePopDataManager.BubblePopVariant.Variant3 && Experiments.BubblePop != (int)BubblePopDataManager.BubblePopVariant.Variant4)
        {
            return false;
        }

        // Slots 3, 2, 1 and 0 map to the IAP, cross-promo, watch-to-earn and coin checks. A slot
        // is scheduled only when its time trigger is set and its move-number trigger is -1, using
        // the same value as first delay and repeat period: 120 fires at 120 seconds and then every
        // 120 seconds.
        if(BubblePopDataManager.PspnBubblePopTimeBasedTrigger[3] != -1 && BubblePopDataManager.PspnBubblePopTriggerMoveNumberToday[3] == -1)
        {
            InvokeRepeating(nameof(CheckIapBubble), BubblePopDataManager.PspnBubblePopTimeBasedTrigger[3], BubblePopDataManager.PspnBubblePopTimeBasedTrigger[3]);
        }

        if (BubblePopDataManager.PspnBubblePopTimeBasedTrigger[2] != -1 && BubblePopDataManager.PspnBubblePopTriggerMoveNumberToday[2] == -1)
        {
            InvokeRepeating(nameof(CheckXPromoBubble), BubblePopDataManager.PspnBubblePopTimeBasedTrigger[2], BubblePopDataManager.PspnBubblePopTimeBasedTrigger[2]);
        }

        if (BubblePopDataManager.PspnBubblePopTimeBasedTrigger[1] != -1 && BubblePopDataManager.PspnBubblePopTriggerMoveNumberToday[1] == -1)
        {
            InvokeRepeating(nameof(CheckW2EBubble), BubblePopDataManager.PspnBubblePopTimeBasedTrigger[1], BubblePopDataManager.PspnBubblePopTimeBasedTrigger[1]);
        }

        if (BubblePopDataManager.PspnBubblePopTimeBasedTrigger[0] != -1 && BubblePopDataManager.PspnBubblePopTriggerMoveNumberToday[0] == -1)
        {
            InvokeRepeating(nameof(CheckCoinBubble), BubblePopDataManager.PspnBubblePopTimeBasedTrigger[0], BubblePopDataManager.PspnBubblePopTimeBasedTrigger[0]);
        }
        return true;
    }

    private void CheckIapBubble()
    {
        // Skips while another bubble is pending. Since the index is -1 on entry, the inner
        // comparison succeeds only when it has changed to the IAP trigger's value by then.
        if (Bubble.index != -1)
            return;

        if (BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.Iap) && BubblePopDataManager.timeBasedTrigger)
        {
            if (Bubble.index == (int)BubblePopDataManager.BubblePopTrigger.Iap)
            {
                CheckAndShowBubble();
            }
        }
    }

    private void CheckXPromoBubble()
    {
        // Same gate as the IAP check, for the cross-promo trigger.
        if (Bubble.index != -1)
            return;

        if (BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.XPromo) && BubblePopDataManager.timeBasedTrigger)
        {
            if (Bubble.index == (int)BubblePopDataManager.BubblePopTrigger.XPromo)
            {
                CheckAndShowBubble();
            }
        }
    }

    private void CheckW2EBubble()
    {
        // Same gate as the IAP check, for the watch-to-earn trigger.
        if (Bubble.index != -1)
            return;

        if (BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.W2E) && BubblePopDataManager.timeBasedTrigger)
        {
            if (Bubble.index == (int)BubblePopDataManager.BubblePopTrigger.W2E)
            {
                CheckAndShowBubble();
            }
        }
    }

    private void CheckCoinBubble()
    {
        // Same gate as the IAP check, for the coin trigger.
        if (Bubble.index != -1)
            return;

        if (BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.Coin) && BubblePopDataManager.timeBasedTrigger)
        {
            if (Bubble.index == (int)BubblePopDataManager.BubblePopTrigger.Coin)
            {
                CheckAndShowBubble();
            }
        }
    }

    public static void CheckAndShowBubble()
    {
        // The popup shows only on the game board with an unfinished current game and a chosen
        // bubble index; in every other case the index is reset to -1, so a later timer tick can
        // choose again.
        var isGameActive = GameController.currentGame != null && !GameController.currentGame.GameOver;
        var currentScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (currentScreen != null && currentScreen.GetType() == typeof(GameboardScreen) && isGameActive && Bubble.index != -1)
        {
            PSScreenManager.ShowPopup<Bubble>();
        }
        else
        {
            Bubble.index = -1;
        }
    }

    public void LoadOpenGames()
    {
        openGames = OpenGames.getOpenGames();
    }

    void OnRuntimeLoaded()
    {
        // Unsubscribes itself so it acts once, then records the runtime half of the pair.
        GameEvents.OnRuntimesLoaded -= OnRuntimeLoaded;
        _expAndRuntimeLoaded = new Tuple<bool, bool>(_expAndRuntimeLoaded.Item1, true);
        TryRaiseExpAndRuntimeLoaded();
    }

    bool OnExperimentsLoaded()
    {
        // Records the experiment half and tries the combined event before setting up level
        // progression; returns true to match the event's bool signature.
        ExperimentWrapper.OnExperimentsLoaded -= OnExperimentsLoaded;
        _expAndRuntimeLoaded = new Tuple<bool, bool>(true, _expAndRuntimeLoaded.Item2);
        TryRaiseExpAndRuntimeLoaded();
        // Levels new - Logic related to level progression
        LevelProgressionManager.SetRuntimeValues();
        LevelProgressionManager.CheckAndInitializeFirstLevel();
        return true;
    }

    void TryRaiseExpAndRuntimeLoaded()
    {
        // Raises the combined event only after both flags are true, so it fires from whichever
        // callback runs second.
        if (_expAndRuntimeLoaded.Item1 && _expAndRuntimeLoaded.Item2)
        {
            GameEvents.RaiseExperimentsAndRuntimesLoaded();
        }
    }
    private void FireLowMemoryTracking()
    {
        if (!_lowMemoryTrackingSent)
        {
            _lowMemoryTrackingSent = true;
            // Sends device model, memory size, device type and operating system with the counter.
            Track.TrackCounter("low_memory", SystemInfo.deviceModel, SystemInfo.systemMemorySize.ToString(), SystemInfo.deviceType.ToString(), SystemInfo.operatingSystem, "", "", "", "");
        }
    }

    public static long TimeSpentInCurrentSession()
    {
        // The first call stamps the start and so returns 0; later calls return the seconds elapsed
        // since that stamp.
        if (instance.sessionStartTime == 0)
            instance.sessionStartTime = PSUtil.GetCurrentTimestamp();
        return PSUtil.GetCurrentTimestamp() - instance.sessionStartTime;
    }
}
