/*
 * Loads the signed-in user's saved data at startup and creates new multiplayer games, moving the
 * UI to the right screen for each. CheckAndLoadLocalData either loads every data manager and shows
 * the home screen, or shows the login screen when no user data exists. Most game creators follow
 * one pattern: build a MultiPlayerGame, store it in GameController.currentGame, save the current
 * screen into screenNo through GetScreenNo, set Util.CurScreen to 8, then call
 * ShowGameStartScreen. The PlayerPrefs key "first_initiate_id" is written only when absent, so it
 * records just the first game started. PopulateMultiplayerGameList merges paged server results
 * into mlGameList.
 */
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using TMPro;
using DG.Tweening;

public partial class UIController : MonoBehaviour {

    /// <summary>
    /// Runs the user's local load. If no user data exists, it falls back to the Facebook login
    /// screen. When showScreen is false, data still loads but no screen is pushed.
    /// </summary>
    public void CheckAndLoadLocalData (bool showScreen = true) {
        // Screen 1 is set before anything loads, so code reading Util.CurScreen during the load
        // sees the login-level screen.
        Util.CurScreen = 1;
        bool loadedFlag = UserWrapper.LoadUserData ();

        if (loadedFlag) {
            PlayerPrefs.SetInt ("INITIAL_DATA", 1);
            PlayerPrefs.Save ();
            FirebaseCrashlyticsManager.SetUserId ();

            // loadedFlag is reused here for the game-data result. A missing game save triggers a
            // server sync. A present save fires referral and wallet/level tracking instead.
            loadedFlag = Game.LoadGameData ();
            if (!loadedFlag) {
                Game.syncToServer ();
            } else {
                Game.GetReferrals ();
                SendWalletBalanceTracking();
                LevelProgressionManager.SendCurrentLevelTracking();
            }
            
            // Best-match players are requested whether or not game data was found.
            Game.GetBestMatchPlayers ();

            InitialLoad ();
            Inventory.Load ();
            Inventory.SyncToServer ();
            QuestsWrapper.Load ();
            PspnW2eQuestDataManager.Load();
            QuestsWrapper.SyncToServer ();
            PSPNSkAdNetwork.Init();

            MakeGrCmList ();
            MakeYmTmLists ();

            LocalSessionDataManager.LoadLocalData ();
            ProfileManager.Load ();
            BroadcastDataManager.Load ();
            MessageCenterDataManager.Load();
            WOTDManager.FetchWordData();
            WOTDManager.LoadWordOfTheDay();
            UpdateBotNudgeInfo ();
            WeeklyQuests.instance.LoadQuestData();
            Game.CheckAndUpdateQuestInProgress();
            FriendsDataManager.CheckAndSyncPSFriends();

            // DaysSinceInstall is computed before SetDaysPassed runs. The block below runs only
            // when SetDaysPassed leaves DaysPassed positive, so bot stats, tracking resets and the
            // device_dau counter happen at most on a day change.
            Game.DaysSinceInstall = Util.GetDaysSinceInstall ();
            Util.SetDaysPassed ();
            if (Game.DaysPassed > 0) {
                ProfileManager.IncrementBotStats ();
                Quests.ResetAdjustTrackingsFiredMap();
                Track.TrackCounter("device_dau", SystemInfo.operatingSystem, Screen.width.ToString(), Screen.height.ToString(), Game.Country, SystemInfo.deviceModel, TrackS_IsDarkMode, "", "");
            }

            // The home screen is deferred through DoOnStart. It is skipped when the day-zero FTUE
            // flow will show instead.
            if (showScreen && !User.WillShowD0FtueFlow) {
                PSScreenManager.DoOnStart(ShowMultipleGameScreen);
            }

            ResponseTimeTraining.instance.CheckAndUnlockResponseTimeTraining();
            ResponseTimeTraining.instance.GetStartAndEndTime();

            Game.CheckAndUpdateAlliancePowerupCount();
            VersusStatManager.Load(false);

            CheckAndShowQuestCenterNotif();
            LeaderboardDataManager.Load();
            DailyQuestsManager.Load();
            BubblePopDataManager.Load();
            SubscriptionDataManager.Load();
            Subscriptions.Load();
            EventsDataManager.Load();
            PowerupPromptsManager.Load();
            FirebaseCrashlyticsManager.Log("Local data loaded");
        } else {
            // No stored user: the user record is synced, login is shown if requested, and the
            // messenger is loaded.
            UserWrapper.syncToServer ();
            if (showScreen) {
                ShowFbLoginScreen ();
            }
            messenger = Messenger.getMessenger ();
            messenger.Load (false);
            FirebaseCrashlyticsManager.Log("No Local data found");
        }
        // These two checks run in both branches, after either load path finishes.
        ClassifierDataTracking.CheckForDateChange ();
        LocalSessionDataManager.CheckAndSetNewUserAdsFlag ();
    }

    /// <summary>
    /// Sends the total cash as the fourth field of a "wallet" counter event.
    /// </summary>
    private void SendWalletBalanceTracking() {
        Track.TrackCounter ("wallet", "", "", Economy.TotalCash.ToString(), "", "", "", "", "");
    }
    
    /// <summary>
    /// Raises at most one quest-completed event, even when several quests are complete, because the
    /// loop breaks on the first match. The early return for an inactive quest center also skips the
    /// daily-quest dot check at the end.
    /// </summary>
    public void CheckAndShowQuestCenterNotif () {
        if (!Quests.IsQuestCenterActive) return;
        List<Quests.QuestCenterParsedQuestData> questCenterParsedQuestDatas = new List<Quests.QuestCenterParsedQuestData> ();
        questCenterParsedQuestDatas = Quests.GetAllQuestParsedData ();
        if (questCenterParsedQuestDatas != null) {
            for (int i = 0; i < questCenterParsedQuestDatas.Count; i++) {
                Quests.QuestCenterParsedQuestData questData = questCenterParsedQuestDatas[i];
                if (questData.Status == Quests.QuestCenterQuestStatus.QuestCompleted) {
                    GameEvents.RaiseQuestCenterQuestCompleted ();
                    break;
                }
            }
        }
        // The daily-quest dot event is decided separately from the quest-center scan above.
        if (DailyQuestsManager.showQuestCenterNotifDot) GameEvents.RaiseDailyQuestCompleted ();
    }

    /// <summary>
    /// Runs FriendsDataManager.Load on a BackgroundWorker. FriendsLoadingCompleted fires only after
    /// that load returns, so old in-game friends are merged after the data exists.
    /// </summary>
    private void LoadFriendsInBackground () {
        BackgroundWorker bw = new BackgroundWorker ();
        bw.DoWork += new DoWorkEventHandler (LoadFriends);
        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler (FriendsLoadingCompleted);
        bw.RunWorkerAsync ();
    }

    private void LoadFriends (object sender, DoWorkEventArgs e) {
        FriendsDataManager.Load();
    }

    private void FriendsLoadingCompleted (object sender, RunWorkerCompletedEventArgs e) {
        Debug.Log ("Friends data local load complete");
        FriendsDataManager.AddOldInGameFriends ();
    }

    /// <summary>
    /// LoginButtonClick is reset after the screen is shown, so each visit to the login screen
    /// starts its click count at zero.
    /// </summary>
    public void ShowFbLoginScreen () {
        Util.CurScreen = 1;
        PSScreenManager.ShowScreen<FbLogin> ();
        FbLogin.LoginButtonClick = 0;
    }

    /// <summary>
    /// Screen 11 is recorded before the anonymous-login popup is pushed.
    /// </summary>
    public void ShowAnonymousLoginScreen () {
        Util.CurScreen = 11;
        PSScreenManager.ShowPopupImmediate<AnonymousLogin> ();
    }

    /// <summary>
    /// Does nothing unless the board prefab exists and is active. Otherwise it hides the board and
    /// re-enables the main camera and canvas.
    /// </summary>
    public void CheckAndDisableGameBoard () {
        if (scrabblePrefab != null && scrabblePrefab.activeSelf) {
            scrabblePrefab.SetActive (false);
            mainCamera.SetActive (true);
            mainCanvas.SetActive (true);
        }
    }

    /// <summary>
    /// Throttled to one pass per 5 seconds: each pass sets lastCheckAndWakeUpSmartBotTime to now +
    /// 5. A pass at t=100 stores 105, calls up to t=105 return early, and t=106 runs again. Nothing
    /// happens unless the bot was put to sleep.
    /// </summary>
    private void CheckAndWakeUpSmartBot () {
        if (!Game.SmartBotAlreadySetToSleep || lastCheckAndWakeUpSmartBotTime >= PSUtil.GetCurrentTimestamp()) return;
        lastCheckAndWakeUpSmartBotTime = PSUtil.GetCurrentTimestamp() + 5;

        // The wake-up runs only once a nonzero wake time has passed. It clears the sleep counters
        // and flag, then queues bot moves.
        if (Game.SmartBotWakeupTime > 0 && Game.SmartBotWakeupTime < PSUtil.GetCurrentTimestamp ()) {
            Game.SmartBotMovesPlayedBeforeSleep = 0;
            Game.SmartBotWakeupTime = 0;
            Game.SmartBotAlreadySetToSleep = false;

            int l = mlGameList.Count;
            for (int i = 0; i < l; i++) {
                // Queues only smart-bot, non-mini games. The inner check adds a game only when it
                // is not the player's own turn and it is not already in gamesToPerform, so the
                // queue holds no duplicates.
                if (mlGameList[i].IsSmartBotGame() && !mlGameList[i].IsMiniGame() && (!PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) || GameController.data == null || !BotMoveManager.gamesToPerform.Contains(mlGameList[i]))) {
                    if (!mlGameList[i].CheckIfSelfTurn () && !BotMoveManager.gamesToPerform.Contains (mlGameList[i])) {
                        BotMoveManager.gamesToPerform.Add (mlGameList[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the start screen first, then picks tracking fields. Explicit trackO/trackF win.
    /// Otherwise best-match games use "best_match" with the screen's tracking name. All others use
    /// the opponent's friend type with "rematch". For example, trackO="" and trackF="" with
    /// fromBestMatch=true stores ("best_match", trackS).
    /// </summary>
    public void ShowGameStartScreen (MultiPlayerGame obj, int screenNo = 0, bool fromBestMatch = false, bool rematch = false, string trackO = "", string trackF = "", string trackG = "", bool fromPopup = false) {
        string trackS = Util.CheckTrackingScreen (screenNo);

        CheckAndShowGameStartScreen (obj, screenNo);
        string mT = "", st = "";
        if (trackO != "" || trackF != "") {
            mT = trackO;
            st = trackF;
        } else if (fromBestMatch) {
            mT = "best_match";
            st = trackS;
        } else {
            mT = FriendsDataManager.TypeOfFriend (obj.GetOpponentRefId ());
            st = "rematch";
        }
        // Popup-started games store an empty medium but keep the chosen source.
        if (fromPopup) {
            obj.StoreGameStartTracking ("", st, trackG);
        } else {
            obj.StoreGameStartTracking (mT, st, trackG);
        }
        Util.CheckAndCloseInGameNotif ();
    }

    /// <summary>
    /// Uses GameStartScreenV2 when the W2E tile-rack offer qualifies. Otherwise it reuses the
    /// GameStartScreen singleton, or instantiates the prefab under animatingCanvas the first time.
    /// </summary>
    private void CheckAndShowGameStartScreen (MultiPlayerGame mpGame, int screenNo = -1) {
        if (CanShowW2ETileRackGameStart(mpGame, screenNo)) {
            PSScreenManager.ShowScreen<GameStartScreenV2> (mpGame);
            return;
        }

        if (GameStartScreen.instance == null) {
            GameObject g = (GameObject) Instantiate (GameStartScreenPrefab, animatingCanvas.transform);
            GameStartScreen gsScript = g.GetComponent<GameStartScreen> ();
            gsScript.Show (mpGame);
        } else {
            GameStartScreen.instance.Show (mpGame);
        }
    }

    /// <summary>
    /// Every clause must hold: the screen is not 9, the experiment is on, and enough games have
    /// been created. The show cap of -1 means no cap. Otherwise the shown count must be under the
    /// cap and the cooldown, given in hours, must pass; 2 hours becomes 7200 seconds. The
    /// first-shown timestamp must be unset or must fail the one-day (86400 s) check. An ad must be
    /// loaded, or join variant 2 must apply with cash above the coin value. The game must not be an
    /// invite, broadcast or mini game, and must not already have the free premium rack perk.
    /// </summary>
    private bool CanShowW2ETileRackGameStart(MultiPlayerGame mpGame, int screenNo = -1) {
        return screenNo != 9 &&
               Experiments.W2eTileRack != 0 &&
               Game.TotalGamesCreated > Runtime.W2eTileRackGameCount &&
               (Runtime.W2eTileRackShowCount == -1 || (Game.W2ETileRackShownCount < Runtime.W2eTileRackShowCount && PSUtil.passesBasicSyncChecks(Game.W2ETileRackShowCooldownTs, (long)(Runtime.W2eTileRackShowCooldown * 3600)) && (Game.W2ETileRackFirstShownTs == 0 || !PSUtil.passesBasicSyncChecks(Game.W2ETileRackFirstShownTs, 86400)))) &&
               (AdNetwork.IsVideoAdLoaded() || AdNetwork.IsVideoInterstitialLoaded() || AdNetwork.IsStaticInterstitialLoaded() || (Economy.TotalCash > Runtime.W2ECoinValue && Experiments.W2ETileRackJoin == 2)) && !mpGame.isFBInviteGame() && !mpGame.isHomeInviteFNAGame() &&
               !mpGame.isContactInviteGame() && !mpGame.IsBroadcastInitatedGame() && !mpGame.IsMiniGame() &&
               (!LevelProgressionManager.IsFeatureOn || !LevelProgressionManager.ManagerData.FreePremiumTileRackPerkActivatedGameIds.Contains(mpGame.GameId));
    }

    /// <summary>
    /// Hides the bottom panel before pushing the create screen, and tracks a footer "create" view.
    /// </summary>
    public void ShowCreateGameScreen () {
        ToggleBottomPanel (false);
        Util.CurScreen = 4;
        PSScreenManager.ShowScreen<CreateScreen> ();
        Util.CheckAndCloseInGameNotif ();
        Track.TrackCounter ("main", "footer", "create", "view", "", "", "", "", "");
    }

    public void ShowMultipleGameScreen () {
        PSScreenManager._instance.ShowHomeScreen();
    }

    /// <summary>
    /// Sends the current sizes of ymList and tmList with the footer game view.
    /// </summary>
    public void MultipleGameScreenTrackCall () {
        Track.TrackCounter ("main", "footer", "game", "view", ymList.Count.ToString (), tmList.Count.ToString (), "", "", "");
    }

    /// <summary>
    /// Works over a copy of grList taken at entry. Under the RUX flow, games with status -5 or -6
    /// are moved on every call. Separately, ResultPanelViewCount counts calls 0, 1, 2, and at 3 all
    /// result games are moved and the counter resets. So a full flush happens on every fourth call
    /// that finds a non-empty grList.
    /// </summary>
    public void CheckAndMoveResultPanelsToCompleted () {
        int l = grList.Count;
        if (l > 0) {
            List<MultiPlayerGame> nm = new List<MultiPlayerGame> (grList);
            if (Requirements.IsRUXFlowEnabled) {
                for (int i = 0; i < l; i++) {
                    if (nm[i].GameStatus == -5 || nm[i].GameStatus == -6) {
                        nm[i].SetResults (true, "move_result_panel");
                        nm[i].syncToServer (false, false, false);
                    }
                }
            }
            if (Game.ResultPanelViewCount == 3) {
                for (int i = 0; i < l; i++) {
                    nm[i].SetResults (true, "move_result_panel");
                    nm[i].syncToServer (false, false, false);
                }
                Game.ResultPanelViewCount = 0;
            } else {
                Game.ResultPanelViewCount++;
            }
        }
    }

    /// <summary>
    /// Opens the player's own profile as screen 5, passing the panel and inventory options through
    /// ProfileScreenV3Data.
    /// </summary>
    public void ShowProfileScreen (MultiPlayerGame prevOpenMpGame = null, bool fromBottomPanel = false, string sourceForTracking = "", bool directlyOpenInventory = false, bool highlightPerksPanel = false) {
        Util.CurScreen = 5;
        var data = new ProfileScreenV3Data { isMyProfile = true, fromBottomPanel = fromBottomPanel, sourceForTracking = sourceForTracking, directlyOpenInventory = directlyOpenInventory, highlightPerksPanel = highlightPerksPanel};
        PSScreenManager.ShowScreen<ProfileScreenV3>(data);

        Track.TrackCounter ("main", "footer", "profile", "view", "", "", "", "", "");
        Util.CheckAndCloseInGameNotif ();
    }

    /// <summary>
    /// The previous screen number is read before CurScreen is overwritten with 5, so the profile
    /// screen knows where it came from.
    /// </summary>
    public void ShowOpponentProfile (ProfileData pd, MultiPlayerGame prevOpenMpGame = null, ProfileScreenV2.BottomButtonState bbS = ProfileScreenV2.BottomButtonState.PLAY, bool fromMyProfile = false, string trackG = "", UnityEngine.Events.UnityAction buttonCTA = null, string sourceForTracking = "") {
        int prevScreen = Util.CurScreen;
        Util.CurScreen = 5;
        var data = new ProfileScreenV3Data { isMyProfile = false, pd = pd, bbState = bbS, fromMyProfile = fromMyProfile, source = trackG, prevScreen = prevScreen, buttonCta = buttonCTA, sourceForTracking = sourceForTracking};
        PSScreenManager.ShowScreen<ProfileScreenV3>(data);
        Track.TrackCounter ("dialog", "", "", "opp_profile", "view", trackG, pd.RefId, "", "");
    }

    /// <summary>
    /// Offline calls show the in-play notice and stop. A null profile shows an error message. The
    /// card's Show goes to the UIController instance when it exists, otherwise to the in-game
    /// instance.
    /// </summary>
    public void ShowProfileCard (string refId, UnityEngine.Events.UnityAction playFunction = null, ProfileScreenV2.BottomButtonState bbS = ProfileScreenV2.BottomButtonState.PLAY, string source = "") {
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
            return;
        }
        ProfileData pd = ProfileManager.GetProfileData (refId);
        if (pd == null) {
            Util.ShowMessage ("Oops! Some error occured. Please try again after some time.");
            return;
        }

        ProfileCard pc = PSScreenManager.ShowPopupImmediate<ProfileCard>(new object[] { false });
        if (ProfileCard.uiControllerInstance != null) {
            ProfileCard.uiControllerInstance.Show (pd, source, ProfileScreenV2.PreviousScreenData.none, playFunction, pd.Name, bbS);
        } else {
            ProfileCard.inGameInstance.Show (pd, source, ProfileScreenV2.PreviousScreenData.none, playFunction, pd.Name, bbS);
        }
    }

    /// <summary>
    /// When the D0Ftue experiment is 0 and a HomeFtue screen is alive, the FTUE is closed before
    /// the card opens. Unlike ShowProfileCard, Show is called on the returned popup directly, with
    /// the motd previous-screen marker.
    /// </summary>
    public void ShowMotdProfileCard (string refId, UnityEngine.Events.UnityAction playFunction = null, ProfileScreenV2.BottomButtonState bbS = ProfileScreenV2.BottomButtonState.PLAY, string source = "") {
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
            return;
        }
        if (Experiments.D0Ftue == 0 && PSScreenManager.IsScreenAlive(typeof(HomeFtue))) {
            HomeFtue.RaiseOnCloseFtue();
        }
        ProfileData pd = ProfileManager.GetProfileData (refId);
        if (pd == null) {
            Util.ShowMessage ("Oops! Some error occured. Please try again after some time.");
            return;
        }
        
        MotdProfileCard pc = PSScreenManager.ShowPopupImmediate<MotdProfileCard>(new object[] { false });
        pc.Show (pd, source, ProfileScreenV2.PreviousScreenData.motd, playFunction, pd.Name, bbS);
    }

    public void InstantiateBottomPanel () {
    }

    /// <summary>
    /// The panel is rebuilt when EventsDataManager.IsEventsEnabled differs from the flag recorded
    /// in isMiniGameExp. It is also built on the first call when no panel exists yet. On a change,
    /// the old panel is destroyed and the flag updated. Events-on uses the V3 prefab, otherwise V2.
    /// Any other call just reinitializes the existing panel.
    /// </summary>
    public void ToggleBottomPanel (bool state) {
        bool isOnNow = EventsDataManager.IsEventsEnabled;
        bool stateSame = isOnNow == ScreenManager.instance.isMiniGameExp;
        if (!stateSame || !InitializedBottomPanelOnce && bottomPanel == null) {
            InitializedBottomPanelOnce = true;

            if (!stateSame) {
                Destroy(bottomPanel);
                ScreenManager.instance.isMiniGameExp = isOnNow;
            }

            if (EventsDataManager.IsEventsEnabled) {
                bottomPanel = (GameObject) Instantiate (BottomPanelPrefabV3, bottomPanelParent);
            } else {
                bottomPanel = (GameObject) Instantiate (BottomPanelPrefabV2, bottomPanelParent);
            }
            
            bottomPanel.transform.SetAsLastSibling ();
            bottomPanel.SetActive (true);
            BottomButtonPanel buttonPanel = bottomPanel.GetComponent<BottomButtonPanel> ();
            buttonPanel.InitializeBottomPanel ();
            buttonPanel.SetCreateGameButtonState (false);
        } else {
            bottomPanel.GetComponent<BottomButtonPanel> ().ReinitializeBottomPanel ();
        }
        // SetActive runs only when the visibility actually differs from the request.
        if (bottomPanel.activeSelf == state) return;
        bottomPanel.SetActive (state);
    }

    public void SetFtueBottomPanel (bool value) {
        ftueBottomPanel.SetActive (value);
    }

    /// <summary>
    /// The argument is ignored. The result is Util.CurScreen when it is 2, 4, 7, 9 or 10, and 0 for
    /// any other screen. For example, CurScreen 5 gives 0.
    /// </summary>
    public int GetScreenNo (int number) {
        if (Util.CurScreen == 2) {
            return 2;
        } else if (Util.CurScreen == 4) {
            return 4;
        } else if (Util.CurScreen == 10) {
            return 10;
        } else if (Util.CurScreen == 7) {
            return 7;
        } else if (Util.CurScreen == 9) {
            return 9;
        } else return 0;
    }

    /// <summary>
    /// The MOTD "play" counter fires before the internet check, so it is sent even when offline. A
    /// refId starting with "%BOT" creates a bot game instead of a real one.
    /// </summary>
    public void StartNewGame (Library.PlayerInfo fObj, bool fromBestMatch = false, string trackO = "", string trackF = "", bool isMotdGame = false) {
        if (isMotdGame) {
            Track.TrackCounter ("dialog", "", "", "motd", "play", "", "", "", "");
        }
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
            return;
        }
        MultiPlayerGame a = new MultiPlayerGame ();
        if (Util.CustomStartsWith (fObj.refId, "%BOT")) {
            a.CreateNewBotGame (fObj.refId, fObj.fbId, fObj.name, GRIDTYPE.CLASSIC, isMotdGame);
        } else {
            a.CreateNewGame (fObj.refId, fObj.fbId, fObj.name, GRIDTYPE.CLASSIC, isMotdGame);
        }

        // screenNo must be captured before CurScreen becomes 8. Otherwise the start screen would
        // always see screen 0.
        screenNo = GetScreenNo (Util.CurScreen);
        GameController.currentGame = a;
        Util.CurScreen = 8;
        if (isMotdGame) {
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsStartMotdGame, 1);
        }
        // The first game ever started fires the first_initiate event once and stores its id. It
        // also resets the login popup's shown flag.
        if (!PlayerPrefs.HasKey ("first_initiate_id")) {
            Library.FirebaseEvents.FireFirebaseEvent ("first_initiate", false);
            PlayerPrefs.SetString ("first_initiate_id", a.GameId);
            PlayerPrefs.Save ();
            FbLoginPopup.firstTimePopupShown = false;
        }
        ShowGameStartScreen (a, screenNo, fromBestMatch, false, trackO, trackF);
    }

    /// <summary>
    /// Starts a game against a random server player, or against a bot. A bot is used when the
    /// player has no bot game yet, when forced from FTUE, when the server list has one entry or
    /// fewer, or when no candidate qualifies.
    /// </summary>
    public void StartRandomGame (string track_c = "", string track_k = "main", bool fromFloating = false, bool fromFtue = false, string track_o = "", string track_f = "", bool forceBotGameFromFtue = false) {
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
            return;
        }
        if (AdNetwork.instance.topAdBannerBG.activeSelf)
        {
            AdNetwork.instance.HideBannerAd();
        }

        var list = randomPlayersFromServer.list.ToArray ();
        MultiPlayerGame a = new MultiPlayerGame ();
        bool botGame = false;

        int botGameCount = GetMultiPlayerBotGameCount ();
        // The non-short-circuit | evaluates both operands. The result equals || because neither
        // has side effects.
        if (botGameCount < 1 | forceBotGameFromFtue) {
            botGame = true;
        }
        string rkey = "";
        if (!botGame && list.Length > 1) {
            bool found = false;
            int i = 0;
            // Scans candidates, skipping the player's own id, opponents of open games, and blocked
            // users. The loop breaks on a match before i++ runs, so i still indexes the chosen
            // player afterward.
            for (i = 0; i < randomPlayersFromServer.Count && !found; i++) {                
                string foundId = list[i].GetField ("r").str;
                if (foundId == UserWrapper.SyncId || openGameRidMap.Contains (foundId) || Game.BlockUserSurfacing(foundId)) {
                    found = false;
                    continue;
                }
                rkey = "random_opponent" + foundId;
                if (PlayerPrefs.HasKey (rkey)) {
                    long tt = (int) PlayerPrefs.GetInt (rkey);
                    // An opponent is skipped for 1296000 seconds (15 days) after being picked.
                    // Picked at T=1000000, it is reusable only once now minus T reaches 1296000.
                    if (PSUtil.GetCurrentTimestamp () - tt < 1296000) {
                        found = false;
                        continue;
                    }
                }
                found = true;
                break;
            }
            if (!found) {
                botGame = true;
                Debug.Log ("Not enough real players to start a game with");
            } else {
                // Stores the pick time as an int under "random_opponent" + id. This is what feeds
                // the 15-day check above.
                rkey = "random_opponent" + list[i].GetField ("r").str;
                PlayerPrefs.SetInt (rkey, (int) PSUtil.GetCurrentTimestamp ());
                PlayerPrefs.Save ();
                Library.PlayerInfo pIObj = new Library.PlayerInfo (list[i].GetField ("n").str, list[i].GetField ("fb").str, list[i].GetField ("r").str);
                a.CreateNewGame (pIObj.refId, pIObj.fbId, pIObj.name, GRIDTYPE.CLASSIC, false, 0);
            }
        } else {
            botGame = true;
        }

        // Bot games take a random bot profile and count toward Game.RandomGameStarts.
        if (botGame) {
            Dictionary<string, string> botInfo = GetRandomBotInfo ();
            a.CreateNewGame (botInfo["refid"], botInfo["pic"], botInfo["name"], GRIDTYPE.CLASSIC, false);
            ++Game.RandomGameStarts;
        }
        // The FTUE path records first_initiate_id without firing the Firebase event, and also
        // records the first random-move game id. The normal path fires first_initiate once.
        if (fromFtue) {
            if(!PlayerPrefs.HasKey ("first_initiate_id")){
                PlayerPrefs.SetString ("first_initiate_id", a.GameId);
                PlayerPrefs.Save ();
                FbLoginPopup.firstTimePopupShown = false;    
            }            
            string key = "first_random_move_id";
            if (!PlayerPrefs.HasKey (key)){
                PlayerPrefs.SetString (key, a.GameId);
                PlayerPrefs.Save ();
            }
        } else {
            if (!PlayerPrefs.HasKey ("first_initiate_id")) {
                Library.FirebaseEvents.FireFirebaseEvent ("first_initiate", false);
                PlayerPrefs.SetString ("first_initiate_id", a.GameId);
                PlayerPrefs.Save ();
                FbLoginPopup.firstTimePopupShown = false;
            }            
        }
        GameController.currentGame = a;
        // Floating-button starts report screen 15 instead of the current screen.
        if (fromFloating) {
            screenNo = 15;
        } else {
            screenNo = GetScreenNo (Util.CurScreen);
        }
        Util.CurScreen = 8;
        PSScreenManager.ShowPopupImmediate<RandomOpponentSelector> (a, screenNo, false, false, track_o, track_f);
        // The start counter is skipped for best-match, create-plus, progress-map and quest-center
        // FTUE sources. The daily random-game quest progresses in every case.
        if (!track_c.Equals ("best_match") && !track_c.Equals ("create_plus") && !track_f.Equals ("progress_map") && !track_f.Equals("qc_ftue")) {
            Track.TrackCounter (track_k, "start", track_c, "random", FriendsDataManager.TypeOfFriend (a.Player2RefId), a.Player2RefId, "", "", "");
        }
        DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsStartRandomGame, 1);
    }

    /// <summary>
    /// An open UIController profile card is closed through the back action first. The game list is
    /// hidden when leaving screen 2.
    /// </summary>
    public void CreateNewGame (Library.PlayerInfo obj, string track_o = "", string track_f = "", string track_g = "") {
        if (ProfileCard.uiControllerInstance != null && ProfileCard.uiControllerCard.activeSelf) {
            PSScreenManager.BackActionOnFocus();
        }
        if (Util.CurScreen == 2 && MpGameList.instance != null) {
            MpGameList.instance.Hide ();
        }
        var a = new MultiPlayerGame ();
        a.CreateNewGame (obj.RefId, obj.FbId, obj.Name, GRIDTYPE.CLASSIC, false);

        GameController.currentGame = a;
        screenNo = GetScreenNo (Util.CurScreen);
        Util.CurScreen = 8;

        ShowGameStartScreen (a, screenNo, false, false, track_o, track_f, track_g);
    }

    /// <summary>
    /// Non-app opponents use the refId "na", with their name passed as both the Facebook id and the
    /// name.
    /// </summary>
    public void CreateNewGameWithNonApp (Library.PlayerInfo obj, string trackO = "", string trackF = "", string trackG = "", bool fromPopup = false) {
        MultiPlayerGame a = new MultiPlayerGame ();
        a.CreateNewGame ("na", obj.Name, obj.Name, GRIDTYPE.CLASSIC, false);

        GameController.currentGame = a;
        screenNo = GetScreenNo (Util.CurScreen);
        Util.CurScreen = 8;

        ShowGameStartScreen (a, screenNo, false, false, trackO, trackF, trackG, fromPopup);
    }

    /// <summary>
    /// The contact start time and the BM_Contact_View reset are written before the internet check,
    /// so they are stored even when offline. The game uses refId "cna", with the phone number in
    /// the Facebook-id slot. The priority contact is cleared after the start screen opens.
    /// </summary>
    public void CreateNewGameWithContact (Contact obj, string trackO = "", string trackF = "", string trackG = "", callback Hide = null) {
        PlayerPrefs.SetString ("contactMatchStartTime", PSUtil.GetCurrentTimestamp ().ToString ());
        PlayerPrefs.SetInt ("BM_Contact_View", 0);
        PlayerPrefs.Save ();
        SoundController.data.playTap ();
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
        } else {
            if (Hide != null)
                Hide ();

            MultiPlayerGame a = new MultiPlayerGame ();
            a.CreateNewGame ("cna", obj.phoneNo, obj.name, GRIDTYPE.CLASSIC, false);

            GameController.currentGame = a;
            screenNo = GetScreenNo (Util.CurScreen);
            Util.CurScreen = 8;

            ShowGameStartScreen (a, screenNo, false, false, trackO, trackF, trackG);
            Track.TrackCounter ("dialog", "", "", "contacts", "click", "", "", "", "");
            ContactManager.instance.priorityContact = null;
        }
    }

    /// <summary>
    /// fromFriends is read from CurScreen before it becomes 8. Friends-screen starts track as
    /// recommended invites. A trackF of "random_invite" gets its own medium. All others use
    /// "invite" with trackF as the source.
    /// </summary>
    public void CreateNewGameFNA (string trackF = "") {
        SoundController.data.playTap ();
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
        } else {
            MultiPlayerGame newGame = new MultiPlayerGame ();
            newGame.CreateNewGame ("fna", "", "Friend", GRIDTYPE.CLASSIC, false);

            GameController.currentGame = newGame;
            screenNo = GetScreenNo (Util.CurScreen);
            bool fromFriends = false;
            if (Util.CurScreen == 7) {
                fromFriends = true;
            }
            Util.CurScreen = 8;
            if (fromFriends) {
                Track.TrackCounter ("main", "footer", "friends", "invite_recommended", "", "", "", "", "");
                ShowGameStartScreen (newGame, screenNo, false, false, "recommended", "friend_screen", "invite");
            } else if (trackF == "random_invite") {
                Track.TrackCounter ("main", "footer", "game", "invite", "", "", "", "", "");
                ShowGameStartScreen (newGame, screenNo, false, false, "random_invite", "", "invite");
            } else {
                Track.TrackCounter ("main", "footer", "game", "invite", "", "", "", "", "");
                ShowGameStartScreen (newGame, screenNo, false, false, "invite", trackF, "invite");
            }
        }
    }

    /// <summary>
    /// Unlike the other creators, this keeps the stored screenNo and does not change
    /// Util.CurScreen. GameType is set on the same object already stored in currentGame, so the
    /// start screen sees "cna_multiple".
    /// </summary>
    public void CreateNewGameCNA (string trackF = "", bool multipleInvites = false) {
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
            return;
        }
        var a = new MultiPlayerGame ();
        a.CreateNewGame ("cna", "", "Friend", GRIDTYPE.CLASSIC, false);
        GameController.currentGame = a;
        if (multipleInvites)
            a.GameType = "cna_multiple";
        ShowGameStartScreen (a, screenNo, false, false, "invite", trackF, "cna");
    }

    /// <summary>
    /// Creates a friend-invite game and syncs it straight to the server with "more_games" tracking.
    /// It shows no screen and leaves GameController.currentGame unchanged.
    /// </summary>
    public void CreateNewInviteGame (string trackF) {
        var newGame = new MultiPlayerGame ();
        newGame.CreateNewGame ("fna", "", "Friend", GRIDTYPE.CLASSIC, false);
        newGame.syncToServer (true, false);
        newGame.StoreGameStartTracking ("fna", "more_games", "", "fna");
    }

    public void CreateNewGameWithFbFriend (Library.PlayerInfo obj, string trackO = "", string trackF = "", string trackG = "", bool fromPopup = false) {
        if (!CheckForInternet ()) {
            ShowInPlayNotif ();
        } else {
            MultiPlayerGame a = new MultiPlayerGame ();
            a.CreateNewGame (obj.RefId, obj.FbId, obj.Name, GRIDTYPE.CLASSIC, false);

            GameController.currentGame = a;
            screenNo = GetScreenNo (Util.CurScreen);
            Util.CurScreen = 8;

            ShowGameStartScreen (a, screenNo, false, false, trackO, trackF, trackG, fromPopup);
        }
    }

    /// <summary>
    /// Shortcut that passes only var through to CreateNewBotGame, with empty tracking and no FTUE.
    /// </summary>
    public void CreateBotGame (int var = 0) {
        CreateNewBotGame ("", "", false, false, "", "", var);
    }

    /// <summary>
    /// FTUE games use bot profile 56 and skip the daily bot-game quest. Other bot games take the
    /// default bot info and count toward that quest.
    /// </summary>
    public void CreateNewBotGame (string track_c = "", string track_k = "main", bool isFtue = false, bool fromFloating = false, string track_o = "", string track_f = "", int var = 0) {
        MultiPlayerGame a = new MultiPlayerGame ();
        Dictionary <string, string> opponentUserInfo;

        if (isFtue) {
            opponentUserInfo = Constants.GET_BOT_INFO (56);
        } else {
            opponentUserInfo = Constants.GET_BOT_INFO ();
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsStartBotGame, 1);
        }

        a.CreateNewBotGame (opponentUserInfo["refid"], opponentUserInfo["pic"], opponentUserInfo["name"], GRIDTYPE.CLASSIC, false, var);

        GameController.currentGame = a;
        if (fromFloating) {
            screenNo = 15;
        } else {
            screenNo = GetScreenNo (Util.CurScreen);
        }
        Util.CurScreen = 8;
        
        Track.TrackCounter ("main", "start", track_c, "solo", FriendsDataManager.TypeOfFriend (a.Player2RefId), a.Player2RefId, "", "", "");

        if (isFtue) {
            // Each rack letter removes one tile from LetterBag[tile - 65], so 'A' maps to index 0
            // and 'I' to 8. The two 7-letter racks remove 14 tiles in total before the board opens
            // directly, bypassing the start screen.
            GameController.currentGame.Rack = "IFIRSTE";

            string rack = GameController.currentGame.Rack;
            foreach (char tile in rack) {
                // In FTUE case, rack is deducted directly from letter bag
                GameController.currentGame.LetterBag[tile - 65]--;
            }
            GameController.currentGame.BotRack = "EBATXLE";
            string botRack = GameController.currentGame.BotRack;
            foreach (char tile in botRack) {
                GameController.currentGame.LetterBag[tile - 65]--;
            }
            ShowGameBoardScreen (false);
        } else {
            if (!PlayerPrefs.HasKey ("first_initiate_id")) {
                Library.FirebaseEvents.FireFirebaseEvent ("first_initiate", false);
                PlayerPrefs.SetString ("first_initiate_id", a.GameId);
                PlayerPrefs.Save ();
                FbLoginPopup.firstTimePopupShown = false;
            }
            ShowGameStartScreen (a, screenNo, false, false, track_o, track_f);
        }
    }

    /// <summary>
    /// An empty page changes nothing, even when marked first. The first non-empty page clears
    /// mlGameList and openGameRidMap before appending. The last page flags a bot-move reschedule
    /// and saves all open games. The ym/tm lists are rebuilt on the first and last pages only.
    /// </summary>
    public void PopulateMultiplayerGameList (List<MultiPlayerGame> list, bool firstResponse, bool lastResponse) {
        if (list.Count > 0) {
            if (firstResponse) {
                mlGameList.Clear ();
                openGameRidMap.Clear ();
            }
            foreach (MultiPlayerGame key in list) {
                mlGameList.Add (key);
            }
            if (lastResponse) {
                rescheduleBotMove = true;
                SaveAllOpenGames ();
            }
            if (firstResponse || lastResponse)
                MakeYmTmLists ();
        }
    }
}
