/*
 * Runs the player's login and the setup that follows it. PreSync records the ids held before
 * login. PostLoginResponse2 turns the server result into a stored user_state string, then either
 * shows a MultipleLoginsPopup or calls PostLoginConfirm to reset local data and start the needed
 * server syncs. Four static flags track the game, experiment, open-games and completed-games
 * syncs, and each flag's setter calls TriggerNextSync when set true. TriggerNextSync goes through
 * only when all four are true, CurrentLoginInProgress is false and triggerDone is false; it then
 * loads the remaining data, sets triggerDone and routes to a screen or onboarding flow. The file
 * also retries stalled syncs, sends daily-activity and mini-game requests, builds deep-link
 * payloads and caches ATT flags as a '$'-separated string.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;
using Firebase.DynamicLinks;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using Library;

public class User : UserWrapper
{
    /// <summary>
    /// Backing flags for the four sync properties. DataSyncDone's setter, SetAllSyncsDone and one
    /// branch of PostLoginResponse2 write these fields directly, so those writes never call
    /// TriggerNextSync.
    /// </summary>
    private static bool gameSyncDone = false;
    private static bool expSyncDone = false;
    private static bool openGamesSyncDone = false;
    private static bool completedGamesSyncDone = false;

    /// <summary>
    /// Backing field for LoginInProgress. CheckLoginStatus writes it directly so that the setter,
    /// called right after, sees a false-to-true change.
    /// </summary>
    private static bool loginInProgress = false;
    public static bool syncInProgress = false;
    /// <summary>
    /// Holds UserWrapper.SyncId from before the login request, copied by PreSync. After the
    /// response it is compared with the new SyncId to tell whether the player switched accounts,
    /// and ResetSyncIdToOld writes it back.
    /// </summary>
    public static string OldSyncId { get; set; } = "";
    public static bool oldUser = false;

    /// <summary>
    /// Holds UserWrapper.PsId from before login. When it is empty, PostLoginResponse2 fires
    /// first-launch tracking; it is also sent with the "og" guest tracking counter.
    /// </summary>
    public static string oldRefId = "";

    /// <summary>
    /// Invoked at the end of each TriggerNextSync pass that gets past the invite and deep-link
    /// checks.
    /// </summary>
    public static System.Action TriggerNextSyncDoneAction;

    /// <summary>
    /// Setting this to true logs the event and calls TriggerNextSync. Setting it to false only
    /// stores the value.
    /// </summary>
    public static bool GameSyncDone
    {
        get
        {
            return gameSyncDone;
        }

        set
        {
            gameSyncDone = value;
            if (value)
            {
                Debug.LogWarning("game sync done");
                TriggerNextSync();
			}
		}
    }

    /// <summary>
    /// The player's category from the Facebook friends fetch (Friends.FriendListCallback): whether any of
    /// their Facebook friends play.
    /// </summary>
    public static string UserCategory { get; private set; } = "";

    /// <summary>
    /// Reads Friends.playingFriends, so it gives a meaningful category only once that list has been
    /// filled; a count of zero gives "no_fb_friends_playing".
    /// </summary>
    public static void SetUserCategory()
    {
        UserCategory = Friends.playingFriends.Count > 0 ? "fb_friends_playing" : "no_fb_friends_playing";
    }

    public static void RaiseTriggerNextSyncDoneAction()
    {
        TriggerNextSyncDoneAction?.Invoke();
    }

    /// <summary>
    /// Same pattern as GameSyncDone: a true value calls TriggerNextSync, a false value only stores.
    /// </summary>
    public static bool ExpSyncDone
    {
        get
        {
            return expSyncDone;
        }

        set
        {
            expSyncDone = value;
            if (value)
            {
                Debug.LogWarning("exp sync done");
                TriggerNextSync();
            }
        }
    }

    public static bool OpenGamesSyncDone
    {
        get
        {
            return openGamesSyncDone;
        }

        set
        {
            openGamesSyncDone = value;
            if (value)
            {
                Debug.LogWarning("open game sync done");
                TriggerNextSync();
            }
        }
    }

    public static bool CompletedGamesSyncDone
    {
        get
        {
            return completedGamesSyncDone;
        }

        set
        {
            completedGamesSyncDone = value;
            if (value)
            {
                Debug.LogWarning("completed game sync done");
                TriggerNextSync();
            }
        }
    }

    /// <summary>
    /// Reads true only when all four syncs are done. The setter writes the four backing fields
    /// directly, so setting it never calls TriggerNextSync; callers that need the next step call
    /// TriggerNextSync themselves.
    /// </summary>
    public static bool DataSyncDone
    {
        get
        {
            return GameSyncDone && ExpSyncDone && OpenGamesSyncDone && CompletedGamesSyncDone;
        }

        set
        {
            completedGamesSyncDone = gameSyncDone = expSyncDone = openGamesSyncDone = value;
        }
    }

    /// <summary>
    /// Starts true, so TriggerNextSync does nothing until PostLoginResponse2 or ResetData sets it
    /// false. TriggerNextSync sets it true again once its one-time routing has run.
    /// </summary>
    static private bool triggerDone = true;

    /// <summary>
    /// The UIController calls happen only when the value changes. true to false cancels the login
    /// checks, false to true starts the repeating check, and assigning the current value changes
    /// nothing.
    /// </summary>
    public static bool LoginInProgress
    {
        get
        {
            return loginInProgress;
        }

        set
        {
            if (loginInProgress != value)
            {
                if (loginInProgress)
                {
                    UIController.instance.CancelLoginChecks();
                }
                else
                {
                    UIController.instance.TriggerRepeatingCheckForLogin();
                }
            }
            loginInProgress = value;
        }
    }

    /// <summary>
    /// Must run before the login request is answered, because PostLoginResponse2 compares the new
    /// ids with the ones captured here.
    /// </summary>
    public static void PreSync()
    {
        string type = "guest";
        if (Util.IsFbLoggedIn())
            type = "fb";

        FirebaseCrashlyticsManager.Log("User Login start: " + type);

        oldRefId = UserWrapper.PsId;
        OldSyncId = UserWrapper.SyncId;
    }

    /// <summary>
    /// True while a MultipleLoginsPopup is waiting for the player's choice; PostLoginConfirm clears
    /// it.
    /// </summary>
    public static bool playerChooseInProgress = false;

    /// <summary>
    /// userCreated and userUpdated come from the login response, and lt is the login type as a
    /// numeric string. The method updates the stored user_state, then either defers to
    /// MultipleLoginsPopup or calls PostLoginConfirm with the sync scope it chose.
    /// </summary>
    public static void PostLoginResponse2(bool userCreated, bool userUpdated, string lt)
    {
        if (userCreated || userUpdated)
        {
            // The key includes PsId, so the device counters below fire once per account id on this
            // device.
            string prefKey = string.Format("install_{0}", UserWrapper.PsId);
            if (!PlayerPrefs.HasKey(prefKey))
            {
                Track.TrackCounter("device", SystemInfo.operatingSystem, Screen.width.ToString(), Screen.height.ToString(), Game.Country, SystemInfo.deviceName);

                // Game.Country is put back after the call, so whatever TrackCounter leaves in it
                // is replaced by the value read before.
                string cached_country_code = Game.Country; // cache to preserve
                Track.TrackCounter("device_info", SystemInfo.deviceModel, SystemInfo.systemMemorySize.ToString(), SystemInfo.deviceType.ToString(), cached_country_code, SystemInfo.deviceName);
                Game.Country = cached_country_code; // recover from cache
                Util.fireAdjustEvent("d3uab9", "custom_install");

                PlayerPrefs.SetString(prefKey, "true");
                PlayerPrefs.Save();
            }

            if (MpGameList.instance != null)
                MpGameList.instance.CheckForSelfBestPanelAndFillNew();
        }

        // Fires on the first login of an install: either no PsId existed before login, or
        // INITIAL_DATA was never stored. INITIAL_DATA is written just below once a PsId exists, so
        // later logins skip this.
        if (oldRefId == "" || !PlayerPrefs.HasKey("INITIAL_DATA"))
        {
            Util.FireFirstLaunchTracking("refid_allocation");
        }

        Track.SyncPendingTracking(false);

        if (UserWrapper.PsId != "")
        {
            PlayerPrefs.SetInt("INITIAL_DATA", 1);
            PlayerPrefs.Save();
        }

        if (Util.CurScreen == (int)ScreenName.GAME_LIST_SCREEN)
        {
            UIController.instance.ShowMultipleGameScreen();
        }

        // The previous state drives the branches below. For example, an FB login that keeps the
        // same SyncId on a device stored as "ng" becomes "nfb".
        string curUserState = PlayerPrefs.GetString("user_state");
        string userState = curUserState;

        // A null or empty lt is cast from 0; any other value goes through int.Parse.
        UserWrapper.LoginTypeEnum lt_e = (UserWrapper.LoginTypeEnum)(string.IsNullOrEmpty(lt) ? 0 : int.Parse(lt));

        switch (lt_e)
        {
            // Starts at "ofb". If SyncId is unchanged, the stored state picks "nfb", "ofb" or
            // "ual". If SyncId changed and an old id existed, it becomes "ufb". If SyncId changed
            // with no old id, it stays "ofb".
            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB:
                userState = "ofb";
                if (UserWrapper.SyncId == OldSyncId)
                {
                    if ("ng".Equals(curUserState))
                    {
                        userState = "nfb";
                        Track.TrackCounter("user", "fb_connect", "success", "", "new_user");
                    }
                    else if ("og".Equals(curUserState))
                    {
                        userState = "ofb";
                        Track.TrackCounter("user", "fb_connect", "success", "", "new_user");
                    }
                    else
                    {
                        userState = "ual";
                    }
                }
                else if (OldSyncId != "")
                {
                    userState = "ufb";
                }
                break;
            // Same decision shape as the FB case, with Apple states. A changed SyncId with a
            // non-empty OldSyncId gives "ual".
            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE:
                AppleSignIn.RefreshCredentialState();

                userState = "oal";
                if (UserWrapper.SyncId == OldSyncId)
                {
                    if ("ng".Equals(curUserState))
                    {
                        userState = "nal";
                        Track.TrackCounter("user", "apple_login", "success", "", "new_user");
                    }
                    else if ("og".Equals(curUserState))
                    {
                        userState = "oal";
                        Track.TrackCounter("user", "apple_login", "success", "", "new_user");
                    }
                    else
                    {
                        userState = "ual";
                    }
                }
                else if (OldSyncId != "")
                {
                    userState = "ual";
                }
                break;
            // Only a stored "ng" with an unchanged SyncId turns "os" into "nos". The tracking
            // counter fires for every Google login.
            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_GOOGLE:
                userState = "os";
                if (UserWrapper.SyncId == OldSyncId)
                {
                    if ("ng".Equals(curUserState))
                    {
                        userState = "nos";
                    }
                }
                Track.TrackCounter("user", "google_login", "success", "", "new_user");
                break;
            // Other login types are guests. A newly created user whose PsId equals SyncId is "ng";
            // everything else, including any updated user, is "og".
            default:
                if (userCreated && UserWrapper.PsId == UserWrapper.SyncId)
                    userState = "ng";
                else
                    userState = "og";
                if (userUpdated)
                    userState = "og";
                if (userState == "og")
                    Track.TrackCounter("user", "guest", "success", "", "old_wordwars", oldRefId);
                else if (userState == "ng")
                    Track.TrackCounter("user", "guest", "success", "", "new_user");
                break;
        }

        Debug.Log("New user state = " + userState);

        PlayerPrefs.SetString("user_state", userState);
        PlayerPrefs.Save();


        // The event name carries the state, e.g. "refid_allocate_ng".
        Library.FirebaseEvents.FireFirebaseEvent("refid_allocate_" + userState, true);

        bool isMultipleLoginPopup = false;
        bool syncEverything = false;
        bool syncFriends = false;

        if (Util.CurScreen == (int) ScreenName.HOME_SCREEN)
            PSScreenManager._instance.ShowHomeScreen();

        // The branches below are checked in order and the first match sets the sync scope.
        // Example: a guest who logs into FB and gets a different SyncId becomes "ufb" and lands
        // here. The popup appears only if InstallStateForMultipleLogin is not NONE; otherwise
        // PostLoginConfirm runs with a full sync.
        if ((userState == "ufb" || userState == "ual" || userState == "os") && UserWrapper.SyncId != OldSyncId)
        {
            syncEverything = true;
            syncFriends = true;

            if (Game.InstallStateForMultipleLogin != Game.InstallStateEnum.NONE)
            {
                isMultipleLoginPopup = true;
                var o = PSScreenManager.ShowScreen<MultipleLoginsPopup>(new object[] { OldSyncId, UserWrapper.SyncId, syncEverything, syncFriends, GameSyncDone });
            }
        }
        else if ((userCreated && UserWrapper.PsId == UserWrapper.SyncId))
        {
            syncEverything = true;
            openGamesSyncDone = true;
            completedGamesSyncDone = true;

        }
        else if ((UserWrapper.SyncId != OldSyncId) && curUserState != "ng")
        {
            syncEverything = true;
            syncFriends = true;

            isMultipleLoginPopup = true;
            var o = PSScreenManager.ShowScreen<MultipleLoginsPopup>(new object[] { OldSyncId, UserWrapper.SyncId, syncEverything, syncFriends });
        }
        else if (UserWrapper.SyncId != OldSyncId)
        {

            syncEverything = true;
            syncFriends = true;

        }
        else if (lt_e == UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB && UserWrapper.SyncId == OldSyncId)
        {
            Game.UpdateProfileInformationWithFbInfo(UserWrapper.Name);
            syncFriends = true;
            DataSyncDone = true;
        }
        else if ((lt_e == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE || lt_e == UserWrapper.LoginTypeEnum.LOGIN_TYPE_GOOGLE) && UserWrapper.SyncId == OldSyncId)
        {
            DataSyncDone = true;
        }

        // When a popup is shown, PostLoginConfirm is not called here. playerChooseInProgress stays
        // true until PostLoginConfirm runs.
        if (!isMultipleLoginPopup)
        {
           triggerDone = false;
           // While this is true, TriggerNextSync's gate stays closed even after every sync flag is
           // set.
           UserWrapper.CurrentLoginInProgress = userCreated;
           PostLoginConfirm(syncEverything, syncFriends);
        }
        else
        {
            playerChooseInProgress = true;
        }
    }

    /// <summary>
    /// Goes through the setter, so if a login was in progress the repeating login check is
    /// cancelled.
    /// </summary>
    public static void OnChooseDeviceProgress()
    {
        LoginInProgress = false;
    }

    /// <summary>
    /// With syncEverything, local data is wiped and all server syncs restart. The closing
    /// TriggerNextSync then only goes through when no sync was needed, as when DataSyncDone was
    /// already set true by the caller.
    /// </summary>
    public static void PostLoginConfirm(bool syncEverything, bool syncFriends)
    {
        playerChooseInProgress = false;
        if (syncEverything)
        {
            // ResetData clears all four flags, so each fetch below is issued. Each flag's setter
            // later calls TriggerNextSync as its data arrives.
            ResetData();
            LoginInProgress = true;

            if (!GameSyncDone)
                Game.syncToServer(true);

            if (!ExpSyncDone)
                ExperimentWrapper.syncToServer(true);

            if (!OpenGamesSyncDone)
                MultiPlayerGame.GetOpenMultiPlayerGamesData(0, true);

            if (!CompletedGamesSyncDone)
                MultiPlayerGame.GetCompletedGamesData(true);

            Messenger.getMessenger().Load(false);

            // A new data subscription is opened only when the account identity changed.
            if (OldSyncId != UserWrapper.SyncId)
                Messenger.getMessenger().subscribeForNewData();

            LocalNotifHandler.instance.CancelLocalNotifications();
        }

        if (syncFriends)
            FriendsDataManager.SyncFriendLists(true);

        // With a full sync this returns without effect, because DataSyncDone was just cleared.
        TriggerNextSync();

        UserWrapper.SaveUserData();
        Util.SyncExistingTrackings();

        // call this after the login to get the user country from server 
        Util.FireLaunchInstallTracking();

        // IAP pricing needs loaded game data. If it isn't ready, the check is deferred to the
        // GameDataLoadedAction handler.
        if (Game.GameLoaded)
        {
            LocalSessionDataManager.CheckAndEnableIapPricing();
        }
        else
        {
            Game.GameDataLoadedAction += OnGameDataLoaded;
        }
    }

    /// <summary>
    /// Unsubscribes itself first, so it runs once per subscription. It returns true as the delegate
    /// type requires.
    /// </summary>
    private static bool OnGameDataLoaded()
    {
        Debug.LogError("Game data loaded");
        Game.GameDataLoadedAction -= OnGameDataLoaded;
        LocalSessionDataManager.CheckAndEnableIapPricing();
        return true;
    }

    /// <summary>
    /// Handles the current screen according to user_state, then wipes local data and reloads
    /// experiments, open and completed games, messages and friends. Game.syncToServer is not among
    /// these calls.
    /// </summary>
    public static void SyncOthers()
    {
        string user_state = PlayerPrefs.GetString("user_state");
        if (GameController.data != null && Util.CurScreen == (int)ScreenName.MULTIPLE_GAME_SCREEN)
        {
            GameController.data.HideLoadingScreen();
            if (user_state == "ofbm" || user_state == "ofb")
            {
                GameController.data.BackButtonClicked();
            }
            else if (user_state == "nfb")
            {
                GameBoardTopHUD.RaiseOnPlayerNameUpdated();
            }

        }

        ResetData();

        ExperimentWrapper.syncToServer(true);
        MultiPlayerGame.GetOpenMultiPlayerGamesData(0, true);
        MultiPlayerGame.GetCompletedGamesData(true);
        Messenger.getMessenger().Load(true);
        FriendsDataManager.SyncFriendLists(true);


    }

    /// <summary>
    /// Sends the daily ping only when a PsId exists and GameEvents reports a day change.
    /// </summary>
    private static void CheckAndSendDailyActivityEvent()
    {
        if (string.IsNullOrEmpty(UserWrapper.PsId)) //if no user id, probably logged out. no need to send ping then
            return;

        if (GameEvents.DayChangeFlag)
            SendDailyActivityEvent();
    }

    /// <summary>
    /// Wraps the user object, tagged with v "2", under "d", and sends it to the login server with
    /// "c" set to "user" and "a" set to "dailyPing2".
    /// </summary>
    public static void SendDailyActivityEvent()
    {
        var user_package = UserWrapper.GetUserObject();
        user_package.AddField("v", "2");

        var daily_package = new JSONObject();
        daily_package.AddField("d", user_package);
        daily_package.AddField("c", "user");
        daily_package.AddField("a", "dailyPing2");

        var conn = ConnectionWrapper.Conn;
        conn.SendRequest(PSConstants.LOGIN_SERVER_LOGIN, daily_package);
    }


    /// <summary>
    /// Exposes triggerDone directly. Setting it false reopens TriggerNextSync's gate for the next
    /// time all syncs finish.
    /// </summary>
    public static bool LoginCompleted
    {
        get
        {
            return triggerDone;
        }
        set
        {
            triggerDone = value;
        }
    }

    /// <summary>
    /// Called by every sync-flag setter and by the login paths, so it can run many times. Only the
    /// call where all four flags are true, CurrentLoginInProgress is false and triggerDone is false
    /// does any work.
    /// </summary>
    public static void TriggerNextSync()
    {
        if (DataSyncDone && !UserWrapper.CurrentLoginInProgress && !triggerDone)
        {
            // Any later login on this install is treated as an old guest when deciding on the
            // MultipleLoginsPopup.
            Game.InstallStateForMultipleLogin = Game.InstallStateEnum.GUEST_OLD;

            LoginInProgress = false;
            VersusStatManager.Load();

            // A new FB user who came from an FB invite must wait for the invite games. Returning
            // here leaves triggerDone false, so a later call can finish the work.
            if (Util.IsFbLoggedIn() && PlayerPrefs.GetString("user_state") == "nfb" &&
                UIController.isFbInviteInstall)
            {
                if (!FacebookRequests.inviteGamesFetched)
                {
                    return;
                }
            }
            // If fetchDLinkGame returns true, this pass stops with triggerDone still false, and
            // the work resumes on a later call.
            if (UIController.isDLinkInviteInstall && FirebaseDynamicLink.LinkReceived)
            {
                Dictionary<string, string> dict = MultiPlayerGame.DecodeDataForNewGameStart(FirebaseDynamicLink.receivedUrl);
                if (MultiPlayerGame.fetchDLinkGame(dict, FirebaseDynamicLink.receivedUrl))
                {
                    return;
                }
            }

            // A deep-link invite install waits until its invite games are fetched.
            if (UIController.isDLinkInviteInstall && !MultiPlayerGame.inviteGamesFetched)
            {
                return;
            }

            if (FirebaseDynamicLink.LinkReceived)
            {
                Debug.Log("Method called to create the game");
                UIController.instance.ParseDataAndStartDynamicLinkGame(FirebaseDynamicLink.receivedUrl);
            }

            if (UIController.isQuestCenterInviteInstall)
            {
                MultiPlayerGame.defaultLinkGameToLaunch = Quests.CreateGameFromQuestCenterInvite();
                MultiPlayerGame.defaultLinkGameToLaunch?.syncToServer();
            }

            // Pre-builds short links for five link types. Each payload comes from
            // EncodeDataForDeepLink, so it depends on FbId, Game.Name and SyncId as they stand
            // now.
            if (FirebaseDynamicLink.firebaseInitialized)
            {
                FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(EncodeDataForDeepLink((int)DynamicLinkAPI.QuickInviteButton), true, true, (int)DynamicLinkAPI.QuickInviteButton);
                FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(EncodeDataForDeepLink((int)DynamicLinkAPI.FriendsScreenGameCardsRematchClicked), true, true, (int)DynamicLinkAPI.FriendsScreenGameCardsRematchClicked);
                FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(EncodeDataForDeepLink((int)DynamicLinkAPI.ChallengeUsingWords), true, true, (int)DynamicLinkAPI.ChallengeUsingWords);
                FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(EncodeDataForDeepLink((int)DynamicLinkAPI.QuestCenterGameRematchClicked), true, true, (int)DynamicLinkAPI.QuestCenterGameRematchClicked);
                FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(EncodeDataForDeepLink((int)DynamicLinkAPI.DearMessage), true, true, (int)DynamicLinkAPI.DearMessage);
            }

            Game.GetBestMatchPlayers(false);
            WOTDManager.FetchWordData();
            UIController.instance.LoadOpenGames();

            WeeklyQuests.instance.LoadQuestData();
            Game.CheckAndUpdateQuestInProgress();

            ResponseTimeTraining.instance.CheckAndUnlockResponseTimeTraining();
            ResponseTimeTraining.instance.CheckForFtue();

            BroadcastDataManager.Load();
            BroadcastController.instance.CheckAndSetUserCreatedBroadcast();

            MessageCenterDataManager.ClearData();
            MessageCenterDataManager.FetchMessageCenterTokensFromServer(true);

            LeaderboardDataManager.Load();
            LeaderboardDataManager.CheckAndAllocateUser();
            EventsDataManager.FetchEventsConfig();

            QuestsWrapper.SyncToServer(false);
            Subscriptions.CheckAndGrantSubscription();
            Subscriptions.CheckAndActivateSubscription();
            Inventory.GetInventoryData();

            LocalSessionDataManager.CheckIfUserEligibleForSpecialFeedback();
            FirebaseCrashlyticsManager.Log("User Login complete");

            OpenGames og = OpenGames.getOpenGames(false);
            og.subscribeForNewData(null);
            // If triggerDone has become true by this point, everything below is skipped.
            // Segmentation prefs and screen routing therefore run at most once each time
            // triggerDone is cleared.
            if (triggerDone)
                return;

            SetD0D1SegmentationPlayerPrefs();

            // Set before showing the FTUE, so a call made while the FTUE or a screen opens finds
            // the gate closed.
            triggerDone = true;
            bool ftueShown = checkAndShowFTUE();

            // When no onboarding took over, the player returns to the screen they were on.
            // Profile, friends and leaderboard are reopened; home and loading are left alone; a
            // new FB user on the quick-select screen gets an opponent or FTUE list; anything else
            // goes to the multiple-game screen.
            if (!ftueShown)
            {
                UIController.instance.HideLoadingAnimation();
                if (Util.CurScreen == (int)ScreenName.PROFILE_SCREEN)
                {
                    UIController.instance.ShowProfileScreen(null);
                }
                else if (Util.CurScreen == (int)ScreenName.FRIENDS_SCREEN)
                {
                    //if the screen is already visible ignore calling again. will be done after friend list fetched
                    if (!PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)))
                    {
                        UIController.instance.ShowFriendsScreen(false, false, true);
                    }
                    FriendsScreen.RaiseFriendsScreenRefreshEvent();
                }
                else if (Util.CurScreen == (int)ScreenName.LEADERBOARD_SCREEN)
                {
                    UIController.instance.LeaderboardButtonClicked();
                }
                else if (Util.CurScreen == (int)ScreenName.HOME_SCREEN || Util.CurScreen == (int)ScreenName.LOADING_SCREEN)
                {
                    //do nothing
                }
                else if (PlayerPrefs.GetString("user_state") == "nfb" && (Util.CurScreen == (int)ScreenName.QUICK_SELECT_OPPONENT_SCREEN))
                {
                    if (Runtime.PickOpponent != 0 && Experiments.NextGameAutoPopup != 0)
                        PSScreenManager.ShowScreen<PickOpponentV2>();
                    else
                        PSScreenManager.ShowScreen<FtueListScreen>();
                }
                else
                {
                    UIController.instance.ShowMultipleGameScreen();
                }

                // Refreshes the profile panel with the data loaded for the account that just
                // logged in.
                if(ProfilePanelV2.instance != null)
				{
                    ProfilePanelV2.instance.UpdatePlayerName();
                    ProfilePanelV2.instance.UpdatePlayerProfilePic("");
                    ProfilePanelV2.instance.UpdatePlayerStats();
		}
            }

            FirebaseCrashlyticsManager.SetUserId();
			RaiseTriggerNextSyncDoneAction();
            BottomButtonPanel.OnRefreshBottomPanel();
        }
    }

    /// <summary>
    /// Joins FbId, the first space-separated word of Game.Name, SyncId and a DynamicLinkType number
    /// with ':' separators. Example: FbId "123", Name "Ann Lee", SyncId "abc" and
    /// QuickInviteButton, which has no branch of its own, give "123:Ann:abc:" plus the OPEN_GAME
    /// number.
    /// </summary>
    public static string EncodeDataForDeepLink(int linkType)
    {
        StringBuilder s = new StringBuilder();
        s.Append(UserWrapper.FbId + ":");
        s.Append(Regex.Split(Game.Name, " ")[0] + ":");
        s.Append(UserWrapper.SyncId + ":");

        if (linkType == (int)DynamicLinkAPI.FriendsScreenGameCardsRematchClicked)
        {
            s.Append((int)DynamicLinkType.FRIENDS_SCREEN_REMATCH);
        }
        else if (linkType == (int)DynamicLinkAPI.ChallengeUsingWords)
        {
            s.Append((int)DynamicLinkType.FRIEND_QUICK_SELECT);
        }
        else if (linkType == (int)DynamicLinkAPI.QuestCenterGameRematchClicked)
        {
            s.Append((int)DynamicLinkType.Quest_Center_Quick_select);
        }
        else if (
                linkType == (int)DynamicLinkAPI.DearMessage
                )
        {
            s.Append((int)DynamicLinkType.WELCOME_INVITE_LINK);
        }
        else
            s.Append((int)DynamicLinkType.OPEN_GAME);

        return s.ToString();
    }

    /// <summary>
    /// Returns true when onboarding controls the screen, so TriggerNextSync skips its own routing.
    /// The D0 flow is checked first, then an unstarted FTUE, then a started one. Otherwise the FTUE
    /// is marked finished, "FTUE" is stored as 1 in PlayerPrefs, and the method returns false.
    /// </summary>
    public static bool checkAndShowFTUE()
    {
        if (WillShowD0FtueFlow)
        {
            ShowD0FtueFlow();
            return true;
        }
        else if (FTUE.Ftue && !FTUE.FtueStarted)
        {
            UIController.instance.HideBottomPanel();
            UIController.instance.HideLoadingAnimation();
            Util.fireAdjustEvent("agcc11", "ftue_start");
            string eventName = "ftue_start";
            var user_state = PlayerPrefs.GetString("user_state");
            // Appends the stored state, e.g. "ftue_start_ng".
            eventName = $"{eventName}_{user_state}";
            FirebaseEvents.FireFirebaseEvent(eventName, false);
            FTUE.instance.StartFTUE();
            return true;
        }
        else if (FTUE.FtueStarted)
        {
            UIController.instance.HideLoadingAnimation();
            if (FTUE.instance.IsFTUEVisible())
            {
            }
            return true;
        }
        else
        {
            FTUE.Ftue = false;
            PlayerPrefs.SetInt("FTUE", 1);
            PlayerPrefs.Save();
            return false;
        }
    }

    /// <summary>
    /// True only when the D0FtueFlow experiment is on, "FTUE_Sequence_1" is unseen and the player
    /// has no turns yet.
    /// </summary>
    public static bool WillShowD0FtueFlow
    {
        get
        {
            return Experiments.D0FtueFlow && !Game.HasSeenFTUE("FTUE_Sequence_1") && Game.TotalTurnCount == 0;
        }
    }
    /// <summary>
    /// Runs the onboarding sequence and marks the classic FTUE as done, so checkAndShowFTUE won't
    /// start it on a later pass.
    /// </summary>
    public static void ShowD0FtueFlow()
    {
        UIController.instance.HideLoadingAnimation();

        ActionSequenceManager.instance.ExecuteSequence("OnboardingScreenSequence");
        GameEvents.OnSequenceComplete += UIController.instance.OnSequenceComplete;
        FTUE.Ftue = false;
        PlayerPrefs.SetInt("FTUE", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes the backing fields directly, so, as with the DataSyncDone setter, no TriggerNextSync
    /// call happens.
    /// </summary>
    public static void SetAllSyncsDone(bool value)
    {
        gameSyncDone = value;
        expSyncDone = value;
        openGamesSyncDone = value;
        completedGamesSyncDone = value;
    }

    /// <summary>
    /// Clears the sync flags and triggerDone first, so TriggerNextSync stays blocked until every
    /// sync reports done again. It then wipes each feature's local data.
    /// </summary>
    public static void ResetData()
    {
        User.DataSyncDone = false;
        User.triggerDone = false;

        Game.Reset();
        Game.ResetProfileParameters();
        Inventory.ResetData();
        ExperimentWrapper.Reset();
        RuntimeWrapper.Reset();

        UIController.instance.ResetMpGameData();
        FriendsDataManager.Reset();
        WeeklyQuests.instance.ResetQuestProgressLoaded();
        MatchOfTheDay.ResetMOTDLocalData();
        BroadcastDataManager.ResetData();

        ClassifierDataTracking.ResetData();
        ResponseTimeTraining.ResetData();
        QuestsWrapper.ResetData();
        PspnW2eQuestDataManager.ResetData();
        LeaderboardDataManager.ResetLeaderboardData();
        EventsDataManager.ResetEventsData();

        VersusStatManager.ResetLocalInformation();
        PSPNProfileOptimization.ResetData();
        BubblePopDataManager.ResetData();
        SubscriptionDataManager.ResetData();
        Subscriptions.ResetActivatedOnServer();

        SoloPlayManager.ExpireAndResetCurrentSeries();

        LevelProgressionManager.ResetData();
    }

    public static void CreateMpGameListInstance()
    {
        UIController.instance.ShowMultipleGameScreen();
        UIController.instance.HideBottomPanel();
    }

    /// <summary>
    /// Counts stalled-login checks. Post-increment compares the old value: the first four calls (0
    /// to 3) log a warning and every later call logs an error. It is not reset in this file.
    /// </summary>
    private static int loginCheckCount = 0;
    public static void CheckLoginStatus()
    {
        // Skipped while the player is still choosing an account in the popup.
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(MultipleLoginsPopup)))
            return;

        if (loginCheckCount++ > 3)
        {
            Debug.LogError("User stuck in login");
        }
        else
        {
            Debug.LogWarning("User stuck in login");
        }

        string user_state = PlayerPrefs.GetString("user_state");

        // Clearing the field directly lets the LoginInProgress = true below pass the setter's
        // change test, which restarts the repeating login check.
        loginInProgress = false;
        if (DataSyncDone)
        {
            TriggerNextSync();
        }
        else
        {
            LoginInProgress = true;

            if (!GameSyncDone)
            {
                Debug.Log("Issue with game sync");
                Game.syncToServer(true);
            }

            // for facebook login, assume sync everything will be done again
            if (user_state != "ufb")
            {
                if (!ExpSyncDone)
                {
                    Debug.Log("Issue with exp sync");
                    ExperimentWrapper.syncToServer(true);
                }
                if (!OpenGamesSyncDone)
                {
                    Debug.Log("Issue with open game sync");
                    MultiPlayerGame.GetOpenMultiPlayerGamesData(0, true);
                }
                if (!CompletedGamesSyncDone)
                {
                    Debug.Log("Issue with completed game sync");
                    MultiPlayerGame.GetCompletedGamesData(true);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when there is no advertiser id. Otherwise it asks the REST endpoint for the
    /// request data tied to that id.
    /// </summary>
    public static void CheckForMiniGame()
    {

        string advertiserId = PSUtil.getAdvertiserId();
        if (!string.IsNullOrEmpty(advertiserId))
        {
            var miniGamePackage = new JSONObject();
            miniGamePackage.AddField("receiverAdId", advertiserId);
            miniGamePackage.AddField("env", "staging");

            var daily_package = new JSONObject();
            daily_package.AddField("d", miniGamePackage);
            daily_package.AddField("c", "requests");
            daily_package.AddField("a", "getRequestsData");

            var conn = ConnectionWrapper.Conn;
            conn.SendRequest(PSConstants.LOGIN_SERVER_REST, daily_package);
        }

    }

    /// <summary>
    /// Sends the given request list back as oldRequestList with requestsProcessed "0", keyed by the
    /// same advertiser id as CheckForMiniGame.
    /// </summary>
    public static void UpdateMiniGameRequests(string requests)
    {
        string advertiserId = PSUtil.getAdvertiserId();
        if (!string.IsNullOrEmpty(advertiserId))
        {
            var miniGamePackage = new JSONObject();
            miniGamePackage.AddField("receiverAdId", advertiserId);
            miniGamePackage.AddField("env", "staging");
            miniGamePackage.AddField("oldRequestList", requests);
            miniGamePackage.AddField("requestsProcessed", "0");

            var daily_package = new JSONObject();
            daily_package.AddField("d", miniGamePackage);
            daily_package.AddField("c", "requests");
            daily_package.AddField("a", "updateRequests");

            var conn = ConnectionWrapper.Conn;
            conn.SendRequest(PSConstants.LOGIN_SERVER_REST, daily_package);
        }
    }

    /// <summary>
    /// Acts only for "nfb" and "ng" states. NEW_USER_LOGIN_TIME is written only if absent, so it
    /// keeps the first login time. Both the D0 and D1 check flags are set to 1.
    /// </summary>
    private static void SetD0D1SegmentationPlayerPrefs()
    {
        string userState = PlayerPrefs.GetString("user_state");
        if (userState == "nfb" || userState == "ng")
        {
            {
                UIController.instance.sessionStartTime = PSUtil.GetCurrentTimestamp();
                if (!PlayerPrefs.HasKey("NEW_USER_LOGIN_TIME"))
                {
                    PlayerPrefs.SetString("NEW_USER_LOGIN_TIME", "" + PSUtil.GetCurrentTimestamp());
                }
                PlayerPrefs.SetInt("CHECK_D0_QUICK_DROP_OFF", 1);
                PlayerPrefs.Save();
            }
        }
        if (userState == "nfb" || userState == "ng")
        {
            if (!PlayerPrefs.HasKey("NEW_USER_LOGIN_TIME"))
            {
                PlayerPrefs.SetString("NEW_USER_LOGIN_TIME", "" + PSUtil.GetCurrentTimestamp());
            }
            PlayerPrefs.SetInt("CHECK_D1_NON_RETURNER", 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Puts back the SyncId that PreSync captured and persists it.
    /// </summary>
    public static void ResetSyncIdToOld()
    {
        UserWrapper.SyncId = OldSyncId;
        UserWrapper.SaveUserData();
    }

    /// <summary>
    /// Setting DataSyncDone does not trigger anything by itself, so TriggerNextSync is called
    /// explicitly. It still needs CurrentLoginInProgress false and triggerDone false to go through.
    /// </summary>
    public static void ProceedWithSuccessfulNewFbLogin()
    {
        DataSyncDone = true;
        SendDailyActivityEvent();
        TriggerNextSync();
    }

    /// <summary>
    /// Responses from the login URL always count as user info. For any other URL the answer comes
    /// from jObj.HasFields over the five listed keys.
    /// </summary>
    public static bool DoesContainUserInfo(string url, JSONObject jObj)
    {
        if (url == PSConstants.LOGIN_SERVER_LOGIN)
            return true;
        else
        {
			var exists = jObj.HasFields(new[] { "refid", "email", "createdAt", "gid","trackingRefId" });
            return exists;
        }
    }

    public static void UpdateUserConsent(bool consentGranted,string chosenReason="")
    {
        Debug.LogWarning("CONSENT_STATUS : " + consentGranted.ToString());
        // Stores the enum member's name as a string and saves it.
        UserWrapper.ConsentStatus = consentGranted ? UserWrapper.UserConsentStatus.Consented.ToString() : UserWrapper.UserConsentStatus.Denied.ToString();
        Debug.LogWarning("CONSENT_STATUS String Value: " + ConsentStatus);
        UserWrapper.SaveUserData();
    }
    /// <summary>
    /// Builds one "1$" or "0$" entry per AttStatus value, in Enum.GetValues order, by reading
    /// FanAdvertiserTrackingMap by position. Example: entries "true", "false", "true", "true" for
    /// four statuses give "1$0$1$1$". If the list is shorter or null, the exception is caught and
    /// the cache keeps whatever was appended before it.
    /// </summary>
    public static void UpdateAttFanRuntimeCache()
    {
        try
        {
            List<string> values = Runtime.FanAdvertiserTrackingMap;
            UserWrapper.cachedAttFanMap = "";
            int fc = 0;
            foreach (var item in (IosIDFAV2.AttStatus[])Enum.GetValues(typeof(IosIDFAV2.AttStatus)))
            {
                UserWrapper.cachedAttFanMap += (values[fc++] == "true" ? 1 : 0) + "$";
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Maps every integer from the smallest to the largest AttStatus value to its '$' entry, where
    /// any entry other than "0" means true. The trailing '$' yields an extra empty entry that is
    /// ignored. Example: "1$0$1$1$" over values 0 to 3 gives true, false, true, true. It returns
    /// null when there are fewer entries than statuses.
    /// </summary>
    public static Dictionary<IosIDFAV2.AttStatus, bool> AttFanFromRuntimeCache
    {
        get
        {
            Dictionary<IosIDFAV2.AttStatus, bool> retDictReq = new Dictionary<IosIDFAV2.AttStatus, bool>();
            string[] attLevel = UserWrapper.cachedAttFanMap.Split('$');
            var items = System.Enum.GetValues(typeof(IosIDFAV2.AttStatus));

            int min = int.MaxValue;
            int max = int.MinValue;
            foreach (var flag in items)
            {
                if ((int)flag > max)
                    max = (int)flag;
                if ((int)flag < min)
                    min = (int)flag;
            }

            List<IosIDFAV2.AttStatus> attStatuses = new List<IosIDFAV2.AttStatus>();
            for (int i = min; i <= max; i++)
            {
                attStatuses.Add((IosIDFAV2.AttStatus)i);
            }

            if (attLevel.Length < attStatuses.Count)
                return null;

            for (int var = 0; var < attStatuses.Count; var++)
            {
                retDictReq.Add(attStatuses[var], attLevel[var] != "0");
            }
            return retDictReq;
        }
    }
}
