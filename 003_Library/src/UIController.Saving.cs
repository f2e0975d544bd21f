using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public partial class UIController : MonoBehaviour
{
    // Screen numbers kept in Util.CurScreen for the screens the contact and bottom-panel flows return to.
    public const int MULTIGAME_SCREEN_ID = 2;
    public const int CREATE_SCREEN_ID = 4;
    public const int PROFILE_SCREEN_ID = 5;
    public const int FRIEND_SCREEN_ID = 7;
    public const int CONTACT_DIALOG_SCREEN_ID = 21;
    public const int LEADERBOARD_SCREEN_ID = 30;
    public const int SHOP_PANEL_ID = 32;

    // Reachability is read again at most this often unless a check is forced.
    private const long INTERNET_CHECK_INTERVAL = 5;

    // The settings panel shows its debug options when the in-game debug console is on.
    public static bool showDebugOnSettings => DebugConsoleSpawner.ShouldSpawnConsole;
    // Their-move games about to expire, for the expiring-games panel.
    public static List<MultiPlayerGame> tmexpList => tmList.FindAll(g => g.IsGameExpiring());

    public GameObject tileImage;

    public string TrackS_IsDarkMode => IOSBridge.isDarkMode() ? "dark" : "light";

    /// <summary>
    /// True while the device reports a network (networkAvailable, set by the native connectivity callback) and the
    /// player has internet reachability. A forced check (launch, resume, connectivity change) shows the in-play notice
    /// when the state has changed: "noInternet" when it went away, "internetConnected" when it came back.
    /// </summary>
    public bool CheckForInternet(bool force = false)
    {
        long now = PSUtil.GetCurrentTimestamp();
        if (!force && lastInternetChecked >= 0 && now - lastInternetChecked < INTERNET_CHECK_INTERVAL)
        {
            return internetAvailable;
        }
        lastInternetChecked = now;
        bool wasAvailable = internetAvailable;
        userIsNetworkConnected = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
                                 Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        internetAvailable = networkAvailable && userIsNetworkConnected;
        if (force && wasAvailable != internetAvailable)
        {
            ShowInPlayNotif("", internetAvailable ? "internetConnected" : "noInternet");
        }
        return internetAvailable;
    }

    /// <summary>
    /// Shows the in-play notification banner through the scene's NotifPanel. Called without arguments after a failed
    /// internet check, so the default message is the no-internet notice.
    /// </summary>
    public void ShowInPlayNotif(string refId = "", string msgTypeOrMessage = "noInternet", UnityAction clickFunction = null, int notifType = NotifPanel.NOTIF_TYPE_DEFAULT, params object[] parameters)
    {
        if (BlockInPlayNotif || notifPanelComp == null)
        {
            return;
        }
        notifPanel.SetActive(true);
        notifPanelComp.init(refId ?? "", msgTypeOrMessage ?? "", clickFunction, notifType, parameters);
    }

    public void SaveAll()
    {
        SaveAllOpenGames();
        SaveAllCompletedGames();
        Game.SaveGameData();
        UserWrapper.SaveUserData();
        FriendsDataManager.Save();
        ProfileManager.Save();
        Messenger messenger = Messenger.getMessenger();
        if (messenger != null)
        {
            messenger.Save();
        }
        LocalSessionDataManager.SaveLocalData();
        LoadImage.instance.Save();
        VersusStatManager.Save();
        // The managers that load their own files with the player's data save them here too.
        if (!string.IsNullOrEmpty(UserWrapper.SyncId))
        {
            Inventory.Save();
            PspnW2eQuestDataManager.Save();
            BroadcastDataManager.Save();
            MessageCenterDataManager.Save();
            DailyQuestsManager.Save();
            BubblePopDataManager.Save();
            SubscriptionDataManager.Save();
            EventsDataManager.SaveEventsData();
            PowerupPromptsManager.Save();
            LevelProgressionManager.Save();
            SpellTestManager.Save();
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the completed games the same way SaveAllOpenGames saves the open ones.
    /// </summary>
    public void SaveAllCompletedGames()
    {
        if (compGameList == null)
        {
            return;
        }

        try
        {
            compGameList.Sort();
            var gameJsonList = new List<string>();
            foreach (var obj in compGameList)
            {
                var json = obj.GetLocalMultiplayerGameObject();
                if (json != null)
                {
                    gameJsonList.Add(json.Print());
                }
            }

            Util.WriteTextToFile("completedGames2.dat", PSUtil.ConvertStringListToString(gameJsonList, "[*]"));
            saveForCompletedGames = false;
        }
        catch (Exception e)
        {
            PSUtil.ThrowException("Exception occured while saving completed games is : " + e.Message);
        }
    }

    /// <summary>
    /// Null when nothing was stored, so LoadGameLists asks the server for the completed games.
    /// </summary>
    private List<MultiPlayerGame> LoadAllCompletedGames()
    {
        try
        {
            var stringOut = Util.LoadTextFromFile("completedGames2.dat", true);
            if (string.IsNullOrEmpty(stringOut))
            {
                return null;
            }
            var list = new List<MultiPlayerGame>();
            foreach (var jsonGameObj in PSUtil.ConvertStringToStringList(stringOut, "[*]"))
            {
                var order = new MultiPlayerGame();
                order.LoadLocalGameObj(jsonGameObj);
                if (Game.IsUserBlocked(order.GetOpponentRefId())) continue;
                list.Add(order);
            }
            return list;
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Moves a finished game out of the open lists into the completed lists (results or completed, by its Results
    /// flag), puts a completed panel in place of its home panel while the home list is alive, and saves both stores
    /// unless the caller saves later.
    /// </summary>
    public void UpdateGameAsCompleted(MultiPlayerGame mpGameObj, bool forceUpdate = false, bool repopulateList = true, bool save = true)
    {
        mlGameList.RemoveAll(g => g.GameId == mpGameObj.GameId);
        ymList.RemoveAll(g => g.GameId == mpGameObj.GameId);
        tmList.RemoveAll(g => g.GameId == mpGameObj.GameId);
        openGameRidMap.Remove(mpGameObj.isContactInviteGame() ? mpGameObj.Player2Info["nm"] : mpGameObj.GetOpponentRefId());

        int index = compGameList.FindIndex(g => g.GameId == mpGameObj.GameId);
        if (index < 0)
        {
            compGameList.Add(mpGameObj);
        }
        else if (forceUpdate || compGameList[index] != mpGameObj)
        {
            compGameList[index] = mpGameObj;
        }
        grList.RemoveAll(g => g.GameId == mpGameObj.GameId);
        cmpList.RemoveAll(g => g.GameId == mpGameObj.GameId);
        MakeGrCmList();

        if (MpGameList.instance != null && MpGameList.instance.HomePanelMap.TryGetValue(mpGameObj.GameId, out GameObject panel))
        {
            MpGameList.instance.HomePanelMap.Remove(mpGameObj.GameId);
            if (panel != null)
            {
                panel.transform.SetParent(null);
                panel.SetActive(false);
                Destroy(panel);
            }
        }

        bool result = grList.Contains(mpGameObj);
        if (MpGameList.instance != null && (result || cmpList.Contains(mpGameObj)))
        {
            MpGameList list = MpGameList.instance;
            GameObject container = result ? list.resultsPanelContainer : list.completedGamesPanelContainer;
            if (container == null)
            {
                container = Instantiate(list.mpGameContainerPrefab, list.panelContainer.transform);
                if (result) list.resultsPanelContainer = container;
                else list.completedGamesPanelContainer = container;
            }
            GameObject panelToAdd = Instantiate(list.CompletedGamePrefab, container.transform);
            panelToAdd.GetComponent<GamePanel>().selfGame = mpGameObj;
            list.HomePanelMap.Add(mpGameObj.GameId, panelToAdd);
            CompletedGamePanelV2 completedPanel = panelToAdd.GetComponent<CompletedGamePanelV2>();
            completedPanel.selfGame = mpGameObj;
            completedPanel.rematchCallback = list.Rematch;
            completedPanel.init(mpGameObj, list.ContinueGame);
        }

        if (save)
        {
            SaveAllOpenGames();
            SaveAllCompletedGames();
        }

        if (repopulateList && MpGameList.instance != null && (Util.CurScreen == (int)ScreenNumbers.GameListScreen ||
                                                              PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2))))
        {
            MpGameList.instance.RepopulateMainList();
        }
    }

    /// <summary>
    /// Called as a finished game's result is marked seen (its Results turns true right after): the game leaves the
    /// results list for the completed list.
    /// </summary>
    public void UpdateGameData(MultiPlayerGame mpGameObj)
    {
        UpdateGameAsCompleted(mpGameObj, true, false, false);
        grList.Remove(mpGameObj);
        if (!cmpList.Contains(mpGameObj))
        {
            cmpList.Add(mpGameObj);
        }
        saveForCompletedGames = true;
    }

    public void CheckAndSyncDirtyGames()
    {
        foreach (var game in mlGameList.FindAll(g => g.IsDirty))
        {
            game.syncToServer(true);
        }
    }

    /// <summary>
    /// Work done once per session before the app may be sent to the background: dirty games and the profile are sent
    /// and everything is saved. Resuming after a long pause arms it again.
    /// </summary>
    public void ExecutePreMinimizeTasks()
    {
        if (backgroundTasksTriggered)
        {
            return;
        }
        backgroundTasksTriggered = true;
        CheckAndSyncDirtyGames();
        if (Game.dirtyBit)
        {
            Game.syncToServer();
        }
        SaveAll();
    }

    public void ResetMpGameData()
    {
        mlGameList.Clear();
        compGameList.Clear();
        ymList.Clear();
        tmList.Clear();
        grList.Clear();
        cmpList.Clear();
        openGameRidMap.Clear();
        SaveAllOpenGames();
        SaveAllCompletedGames();
    }

    public void PlayWithBestMatch(Library.PlayerInfo playerInfo, int index)
    {
        HideKeyboard();
        StartNewGame(playerInfo, true, "best_match", index.ToString());
    }

    /// <summary>
    /// Acts on a received dynamic link once. An invite link fetches the game it carries; any other link
    /// ("fbid:firstName:refid:type") opens the game with its sender, continuing an open one or starting a new one.
    /// </summary>
    public void ParseDataAndStartDynamicLinkGame(string url, bool receivedWhileRunning = false)
    {
        FirebaseDynamicLink.LinkReceived = false;
        int type = FirebaseDynamicLink.getLinkType(url);
        if (type == FirebaseDynamicLink.LINK_TYPE_NON_APP_INVITE || type == FirebaseDynamicLink.LINK_TYPE_FRIEND_NON_APP_INVITE ||
            type == FirebaseDynamicLink.LINK_TYPE_CONTACT_NON_APP_INVITE || type == FirebaseDynamicLink.LINK_TYPE_BROADCAST_GAME)
        {
            MultiPlayerGame.fetchDLinkGame(MultiPlayerGame.DecodeDataForNewGameStart(url), url);
            return;
        }
        if (FirebaseDynamicLink.instance.DynamicLinksList.Contains(url))
        {
            return;
        }
        string[] tokens = url.Split('=')[1].Split(':');
        string refId = tokens[2].Split('&')[0];
        if (refId == UserWrapper.SyncId)
        {
            ShowInPlayNotif("", "You can't start a game with yourself");
            return;
        }
        FirebaseDynamicLink.instance.appendLink(url);
        MultiPlayerGame openGame = mlGameList.Find(g => !g.GameOver && g.GetOpponentRefId() == refId);
        if (openGame != null)
        {
            ContinueGame(openGame);
        }
        else
        {
            StartNewGame(new Library.PlayerInfo(tokens[1], tokens[0], refId), false, "deep_link", receivedWhileRunning ? "app_open" : "launch");
        }
    }

    public void GamesButtonClicked()
    {
        SoundController.data.playTap();
        Util.CurScreen = MULTIGAME_SCREEN_ID;
        ShowMultipleGameScreen();
        MultipleGameScreenTrackCall();
    }

    public void ProfileButtonClicked(bool fromBottomPanel = false, string sourceForTracking = "")
    {
        SoundController.data.playTap();
        ShowProfileScreen(null, fromBottomPanel, sourceForTracking);
    }

    public void CreateScreenButtonClicked(bool playTapSound = true)
    {
        if (playTapSound)
        {
            SoundController.data.playTap();
        }
        ShowCreateGameScreen();
    }

    public void FriendsButtonClicked()
    {
        SoundController.data.playTap();
        ShowFriendsScreen(false, false, true);
    }

    /// <param name="fromNotif">opened from a notification: back leads to the home screen</param>
    /// <param name="fromFloating">opened from the floating friends button</param>
    /// <param name="setLastScreen">record the current screen as the one back leads to</param>
    public void ShowFriendsScreen(bool fromNotif = false, bool fromFloating = false, bool setLastScreen = false)
    {
        friendsButtonFloating = fromFloating;
        if (setLastScreen)
        {
            SetFriendsLastScreen(fromNotif ? MULTIGAME_SCREEN_ID : Util.CurScreen);
        }
        Util.CurScreen = FRIEND_SCREEN_ID;
        PSScreenManager.ShowScreen<FriendsScreen>();
        Util.CheckAndCloseInGameNotif();
    }

    public void ShowContactListDialog()
    {
        Util.CurScreen = CONTACT_DIALOG_SCREEN_ID;
        PSScreenManager.ShowScreen<ContactListDialog>();
    }
}
