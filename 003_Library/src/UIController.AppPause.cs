/*
 * Handles the app going to background and returning, then runs the recurring sync work and the
 * game-list, bot-game, loading-screen and onboarding helpers of the UI controller. On pause it
 * records session time, saves state and schedules local notifications per platform. On resume it
 * tells a first launch (appResume still 0) from a real resume, refreshes server data and picks at
 * most one home-screen popup. attemptSyncs uses a wrapping tick counter so each task runs on its
 * own multiple of ticks. Game lookups search mlGameList first and then compGameList, which these
 * methods share with the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class UIController : MonoBehaviour
{
    /// <summary>
    /// Unity calls this with true when the app goes to background and false when it comes back. The
    /// two branches share LastPauseTime and appResume, so each one's time maths depends on what the
    /// other stored.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            FirebaseCrashlyticsManager.Log("Application Paused");
            Debug.Log("pausing application");

            // Stored before anything else so the time-spent figure below and the resume delta in
            // the other branch both measure from this moment.
            Game.LastPauseTime = PSUtil.GetCurrentTimestamp();

            appVisible = false;
            Util.contactsPermGranted = -1;
            AdNetwork.adShown = false;
            if (MessageCenter.instance != null && MessageCenter.instance.contextualFtuePanel != null && MessageCenter.instance.contextualFtuePanel.activeSelf)
            {
                MessageCenter.instance.HideFTUEPanel();
            }


            // Session length is pause time minus the last resume time. Example: resumed at 1000
            // and paused at 1600 gives 600; with GameboardSessionTime 400, 400 goes to board time
            // and 200 to time outside the board.
            long timeSpent = Game.LastPauseTime - appResume;
            ClassifierDataTracking.UpdateTimeSpentForDay((int)timeSpent);
            ClassifierDataTracking.UpdateTotalTimeOnGameBoard((int)ClassifierDataTracking.GameboardSessionTime);
            ClassifierDataTracking.UpdateTotalTimeOutsideGameBoard((int)(timeSpent - ClassifierDataTracking.GameboardSessionTime));
            // Cleared so the next session's board time starts from zero and is not counted twice.
            ClassifierDataTracking.GameboardSessionTime = 0;

            if (ResponseTimeTraining.instance != null)
            {
                ResponseTimeTraining.instance.ResetProgressFromBonusLevel();
            }

            GameEvents.RaiseOnAppicationPause();

            ExecutePreMinimizeTasks();

            // Keeps the server time seen at pause so later sync logic can compare against it.
            Game.OldLastSync = (int)Game.ServerTime;
            SaveAll();
            FirebaseNotificationInitializer.instance.MessageReceived.Clear();
            // FIRST_LAUNCH is dropped only while INITIAL_DATA has never been written, and the
            // deletion is saved right away because the process may be killed in the background.
            if (!PlayerPrefs.HasKey("INITIAL_DATA"))
            {
                PlayerPrefs.DeleteKey("FIRST_LAUNCH");
                PlayerPrefs.Save();
            }
            LocalNotification.CheckAndScheduleMpBotRepeatingNotif();
            // iOS gets every reminder scheduled here at pause time, while Android only schedules
            // the D1/D2 set (when a launch time exists) and the forfeit alarm.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                LocalNotification.RescheduleAllNotifsIos();
                LocalNotification.ScheduleQuestReminderNotifForIOS();
                LocalNotification.ScheduleWordOfTheDayDailyNotifForIOS();
                LocalNotification.ScheduleLeaderboardNotifs();
                LocalNotification.ScheduleBerserkModeNotif();
                LocalNotification.ScheduleEventNotifsForIOS();
                LocalNotification.ScheduleSoloChallengeNotif();
                LocalNotification.ScheduleSoloChallengeActiveGameNotif();
                LocalNotification.ScheduleSoloChallengeActiveGame3HrNotif();
                // Daily quest notifications are touched only while that feature is active; the
                // reminder also needs its own check, while the lapser one is always rescheduled.
                if(DailyQuestsManager.IsDailyQuestsActive)
                {
                    if(LocalNotification.CheckForDailyQuestsReminderNotif())
                        LocalNotification.ScheduleDailyQuestsReminderNotif();
                    LocalNotification.ScheduleDailyQuestsLapserNotif();
                }
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                if (PlayerPrefs.HasKey("LAUNCH_TIME"))
                {
                    LocalNotification.ScheduleD1D2Notifs();
                }
                LocalNotification.ScheduleMiniForfeitAlarm();
            }
            Segmentation.CheckAndScheduleD1NonReturnerNotif();
            Segmentation.CheckAndScheduleD0QuickDropOffNotif();
            LocalNotifHandler.instance.ExportNotifInfo();
            // Fires a single "minimize" event per install, suffixed with the current screen number
            // (for example "minimize3"), guarded by the saved "minimize" flag.
            if (!PlayerPrefs.HasKey("minimize"))
            {
                Library.FirebaseEvents.FireFirebaseEvent("minimize" + Util.CurScreen.ToString());
                PlayerPrefs.SetInt("minimize", 1);
                PlayerPrefs.Save();
            }
            // If the dictionary FTUE overlay is open on screen 3 it is reset, and its loading
            // spinner hidden, so the app does not come back into a half-finished overlay.
            if (Util.CurScreen == 3)
            {
                if (GameController.data != null)
                {
                    if (GameController.data.dictFtueOverlay.activeSelf == true)
                    {
                        GameController.data.ResetDictFtue();
                        if (GameController.data.spinnerLoadingScreen.activeSelf == true)
                        {
                            GameController.data.HideSpinnerLoadingScreen();
                        }
                    }
                }
            }
            // A null result means no game qualifies for a bot nudge, so nothing is scheduled.
            MultiPlayerGame botNudgeGame = CheckForBotNudgeScheduling();
            if (botNudgeGame != null)
            {
                LocalNotification.ScheduleBotNudgeNotif(botNudgeGame);
            }

            // Without BGQ_REMINDER the beginner quest reminder is scheduled; once the key exists
            // the reminder is only removed when BGQ_COMPLETE reads 1.
            if (!PlayerPrefs.HasKey("BGQ_REMINDER"))
            {
                LocalNotification.ScheduleBeginnerQuestNotif();
            }
            else
            {
                int isBGQCompleted = PlayerPrefs.GetInt("BGQ_COMPLETE");
                if (isBGQCompleted == 1)
                {
                    LocalNotification.UnschdeuleBeginnerReminderNotif();
                }
            }
            MessageCenterDataManager.SavePlayerPrefForNotification();
            // The session length is worked out again here from the same two timestamps as
            // timeSpent above.
            Track.TrackCounter("session", "app_pause", (Game.LastPauseTime - appResume).ToString(), "", "", "", "", "", "");
            Chat.DeleteSelfChat();
            FirebasePredictions.onPause();
            
            QuestsWrapper.ShareDataBetweenGamesCalled();
            QuestsWrapper.MarkSharedDataUnfetched();
        }
        else
        {
            // Resume branch, which also runs on the very first focus after start, when appResume
            // is still 0.
            GameEvents.RaiseOnAppicationResumed();
            IosIDFAV2.UpdateAttStatus();
            // Invoke looks the method up by name, so the string must match
            // PSPNProfileUpdateInstallGameData below; the call runs half a second later.
            if(PSPNProfileOptimization.IsRewardExperimentOn())
                Invoke("PSPNProfileUpdateInstallGameData", 0.5f);

            bool forceShowCrossPromo = false;

            // appResume is only set at the end of this branch, so 0 here means the app has just
            // launched rather than resumed.
            if (appResume > 0)
            {
                FirebaseCrashlyticsManager.Log("Application Resumed");

                long cuttentUnixtime = PSUtil.GetCurrentTimestamp();
                // Gap between this resume and the last pause, in the same units as
                // GetCurrentTimestamp.
                long appDeltaResume = cuttentUnixtime - Game.LastPauseTime;

                // A background gap over 60 marks a new session: the flag resets, background tasks
                // are re-armed after 45 seconds, and the turn count is flushed further down.
                if (appDeltaResume > 60)
                {
                    forceShowCrossPromo = true;
                    backgroundTasksTriggered = false;
                    Invoke("ExecutePreMinimizeTasks", 45);
                }

                UpdateBotNudgeInfo();

                if (PSUtil.GetTrackingClient() == 1)
                {
                    WOTDManager.FetchWordData();
                }
                WOTDManager.LoadWordOfTheDay();

                CheckAndSendOnlinePlayerList();
                bool shouldSendSync = true;
                RuntimeWrapper.SyncToServer(false);
                shouldSendSync = false;
                if (MpGameList.instance != null)
                {
                    shouldSendSync = RefreshMpGameList();
                }

                if (!shouldSendSync)
                {
                    UpdateGamesInResultSection();
                }
                LocalNotifHandler.instance.CreateBotStartedGames();
                LocalNotifHandler.instance.TriggerLocalNotif();
                if (!FTUE.Ftue)
                {
                    if (MpGameList.instance != null)
                    {
                        if (PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)))
                        {
                            // At most one popup flow is started. Order: daily login rewards, then
                            // the PSPN reward, then rate-us (only if the player is neither
                            // returning nor due the quest popup), then the returning-player flow
                            // (only when the server sent random players), then the quest
                            // description popup.
                            if (isHomeScreenFtue3Shown == false && CheckAndShowForceUpgradePopup() == false)
                            {
                                bool isDailyLoginRewardsSuccessful = DailyLoginRewardsManager.CanShowDailyLoginRewardsPopup();
                                bool showRandomPlayersPopup = CheckForQuestDescPopup();
                                bool isReturningPlayer = ReturningPlayer.CheckForReturningPlayer();
                                bool isPspnPopupEligible = PSPNProfileOptimization.IsUserEligibleForReward();
                            
                                if(isDailyLoginRewardsSuccessful)
                                {
                                    MpGameList.instance.PostShow();
                                }
                                else if (isPspnPopupEligible)
                                {
                                    MpGameList.instance.PostShow();
                                }
                                else if (!isReturningPlayer && !showRandomPlayersPopup && RatePopupV2.CheckForRateUsPopup())
                                {
                                    MpGameList.instance.PostShow();
                                }
                                else
                                {
                                    if (isReturningPlayer)
                                    {
                                        if (randomPlayersFromServer.list.Count > 0)
                                        {
                                            MpGameList.instance.PostShow();
                                        }
                                    }
                                    else if (showRandomPlayersPopup)
                                    {
                                        MpGameList.instance.PostShow();
                                    }
                                }
                            }
                            // Runs after the eligibility checks above, so they are evaluated
                            // before the launch time is updated.
                            ReturningPlayer.SetLastLaunchTime();
                        }
                    }
                }
                BroadcastDataManager.FetchNewBroadcastGames();
                // The flag is true only on the iPhone player.
                bool setIncludeAlliancePowerUp = Application.platform == RuntimePlatform.IPhonePlayer ? true : false;
                MessageCenterDataManager.FetchMessageCenterTokensFromServer(setIncludeAlliancePowerUp);
                Game.GetBestMatchPlayers(false);
                Game.syncToServer(false);
                Inventory.SyncToServer();
                // Cancelling first means repeated resumes restart the 15-second timer instead of
                // stacking several pending calls.
                if (IsInvoking("CheckAndStartD1ReturnerBotGames"))
                {
                    CancelInvoke("CheckAndStartD1ReturnerBotGames");
                }
                Invoke("CheckAndStartD1ReturnerBotGames", 15);

                Track.TrackCounter("session", "app_resume", (cuttentUnixtime - Game.LastPauseTime).ToString(), "", "", "", "", "", "");
                FirebasePredictions.trackSessions();
                ClassifierDataTracking.CheckForDateChange();
                if(AdNetwork.instance != null)
                {
                    AdNetwork.instance.CheckAndRefreshBanner();

                    if (PSUtil.GetPlatform() == Platform.Android)
                    {
                        AdNetwork.instance.CheckAndRequestRewardedVideo(3f);
                    }
                }
                if(MessageCenter.instance != null && MessageCenter.instance.screen.activeSelf)
                {
                    MessageCenter.instance.RefreshTokenPanels();
                }
                Game.UpdateAverageWordAndGameScoreLists();
                Game.DaysSinceInstall = Util.GetDaysSinceInstall();
                Util.SetDaysPassed();
                // Work that should happen once per new day runs only when at least one day has
                // passed.
                if(Game.DaysPassed > 0)
                {
                    ProfileManager.IncrementBotStats();
                    Quests.ResetAdjustTrackingsFiredMap();
                    Track.TrackCounter("device_dau", SystemInfo.operatingSystem, Screen.width.ToString(), Screen.height.ToString(), Game.Country, SystemInfo.deviceModel, TrackS_IsDarkMode, "", "");
                }
                LeaderboardDataManager.CheckAndSetCurrentLeaderboard("resume");
                DailyQuestsManager.CheckAndSetDailyQuests("resume");
                // Unlike the bot-games timer, a pending IAP refresh is left as is, so quick
                // repeated resumes do not keep delaying it.
                if(!IsInvoking("RefreshIAPProducts"))
                {
                    Invoke("RefreshIAPProducts", 10);
                }
                // Only after a long background gap is the session's turn count pushed to the list
                // and reset to 0.
                if(forceShowCrossPromo)
                {
                    Game.UpdateSessionTurncountList(Game.SessionTurnCount);
                    Game.SessionTurnCount = 0;
                }
            }
            else
            {
                // First launch counts as a new session, so the day-change check and engagement bot
                // below also run.
                forceShowCrossPromo = true;
                Track.TrackCounter("session", "app_launch", (PSUtil.GetCurrentTimestamp() - Game.LastPauseTime).ToString(), "", "", "", "", "", "");
                FirebaseCrashlyticsManager.Log("Application Started");
            }
            if(forceShowCrossPromo)
            {
                GameEvents.CheckForDayChange();
            }
            // The engagement bot is scheduled for 60 seconds later only on a new session and only
            // when the RetentionBot experiment value is 2.
            if (forceShowCrossPromo && Experiments.RetentionBot == 2)
            {
                Invoke("CreateEngagementBot", 60);
            }
            Segmentation.CheckAndResetD0QuickDropOffNotifPrefs();
            appVisible = true;
            // Set here, after all the checks above, so those checks still saw the previous value;
            // the pause branch measures time spent from it.
            appResume = PSUtil.GetCurrentTimestamp();
            // The board timer restarts only when the app comes back on screen 3 or 12 with a
            // GameController present.
            if (GameController.data != null && (Util.CurScreen == 3 || Util.CurScreen == 12))
            {
                ClassifierDataTracking.GameboardLaunchTimestamp = appResume;
            }
            Util.ClearLocalNotifications();
            CheckForInternet(true);
            if (openGames != null)
            {
                openGames.subscribeForNewData(UserWrapper.SyncId);
            }
            // LastLaunchTime is refreshed only when the stored value is within three days (259200
            // seconds) of now.
            if (PSUtil.GetCurrentTimestamp() - Game.LastLaunchTime < 3 * 24 * 3600)
            {
                Game.LastLaunchTime = PSUtil.GetCurrentTimestamp();
            }
            LocalNotification.CheckAndUnscheduleRepeatingBotNotif();
            Util.isAppInstalled.Clear();
            QuestsWrapper.GettingSharedData();
            Game.CheckAndResetW2eGameParams();
        }
    }

    /// <summary>
    /// Target of the delayed Invoke in OnApplicationPause; it must stay public with this exact name
    /// for the string lookup to find it.
    /// </summary>
    public void PSPNProfileUpdateInstallGameData()
    {
        PSPNProfileOptimization.UpdatePSPNInstallGameData();
    }

    /// <summary>
    /// Called repeatedly; each call bumps tick, and a task runs when tick is a multiple of its
    /// period. Example: tick 12 runs the 2-, 3-, 4- and 6-step blocks but not the 5- or 10-step
    /// ones; tick 30 runs the 2, 3, 5, 6 and 10 blocks.
    /// </summary>
    public void attemptSyncs()
    {

        tick++;
        FriendsDataManager.SyncFriendLists();
        FirebaseRemoteConfig.sync();


        // Every fourth tick on the home screen, chat buttons in your-move panels and invite and
        // chat buttons in their-move panels are refreshed for games that have a panel in
        // HomePanelMap.
        if (tick % 4 == 0)
        {

            if (Util.CurScreen == 2)//screen 2 is homescreen
            {

                if (MpGameList.instance != null)
                {

                    if (ymList.Count > 0)
                    {
                        foreach (MultiPlayerGame mp in ymList)
                        {
                            GameObject home = null;
                            if (MpGameList.instance.HomePanelMap.TryGetValue(mp.GameId, out home))
                            {
                                if (home != null)
                                {
                                    YourMovePanel yourMove = home.GetComponent<YourMovePanel>();
                                    if (yourMove != null)
                                    {
                                        yourMove.checkAndAnimateChatButton();
                                    }
                                }
                            }
                        
                        }
                    }

                    if (tmList.Count > 0)
                    {
                        foreach (MultiPlayerGame mp in tmList)
                        {
                            GameObject home = null;
                            if (MpGameList.instance.HomePanelMap.ContainsKey(mp.GameId))
                            {
                                home = MpGameList.instance.HomePanelMap[mp.GameId];
                            }
                            if (home != null && home.GetComponent<TheirMovePanel>() != null)
                            {
                                TheirMovePanel theirMove = home.GetComponent<TheirMovePanel>();
                                if (theirMove != null)
                                {
                                    theirMove.checkAndShowInvitebutton();
                                    theirMove.checkAndAnimateChatButton();
                                }
                            }
                        }
                    }
                }
            }
        }

        // Every third tick all local data is saved and the server syncs run; Game is only pushed
        // to the server when its dirtyBit is set.
        if (tick % 3 == 0)
        {
            FriendsDataManager.Save();
            if (FirebaseDynamicLink.instance != null) 
            {
                FirebaseDynamicLink.instance.Save();
            }

            ProfileManager.SyncFullProfiles();
            ProfileManager.SyncImportantFieldsForAllProfiles();
            ProfileManager.Save();

            Messenger messenger = Messenger.getMessenger();
            if (messenger != null)
            {
                messenger.Save();
            }

            if (Game.dirtyBit)
            {
                Game.syncToServer();
            }

            Game.SaveGameData();
            LocalSessionDataManager.SaveLocalData();
            LoadImage.instance.Save();

            VersusStatManager.Save();
            QuestsWrapper.SyncToServer();
            Subscriptions.SyncToServer(); 
            Inventory.SyncToServer();
        }

        if (tick % 6 == 0)
        {
            float fps = 1.0f / Time.deltaTime;
            string curQuality = PlayerPrefs.GetString("UI_QUALITY");
        }
        // Every fifth tick, games in grList whose Results is false are copied to a separate list
        // before CheckAndMarkGameAsCompleted runs on them, so grList is not walked while that call
        // may change it.
        if (tick % 5 == 0)
        {
            if (MpGameList.instance != null)
            {
                List<MultiPlayerGame> completedGames = new List<MultiPlayerGame>();
                foreach (MultiPlayerGame mp in grList)
                {
                    if (mp.Results == false)
                    {
                        completedGames.Add(mp);
                    }
                }

                foreach (MultiPlayerGame mpsray in completedGames)
                {
                    mpsray.CheckAndMarkGameAsCompleted(true);
                }

                completedGames.Clear();
                // Dirty games are only synced once the app has loaded and launch work is done.
                if (appLoaded && launchStuffDone)
                {
                   CheckAndSyncDirtyGames();
                }



            }
        }

        if(tick % 10 == 0)
        {
            BroadcastDataManager.RefreshStatusofFetchedBroadcastGames();
            if(BroadcastDataManager.CreatedBroadcast != null)
            {
                BroadcastDataManager.FetchBroadcastInfoForGameId(BroadcastDataManager.CreatedBroadcast.GameId);
            }
        }

        if(tick % 5 == 0)
        {
            if (PowerupManager.CheckIfAlliancePowerupUnlocked())
                MessageCenterDataManager.FetchMessageCenterTokensFromServer();
            AdNetwork.instance.CheckAndRequestExpiredAds();
        }

        if(tick % 3 == 0)
        {
            LeaderboardDataManager.PerformLeaderboardTasks();
            EventsDataManager.PerformEventsTasks();
        }

        if(LocalNotifHandler.instance != null)
        {
            LocalNotifHandler.instance.TriggerLocalNotif();
        }

        if (tick % 2 == 0)
        {
            if(PlayerPrefs.HasKey("vstat_failure_flag"))
            {
                VersusStatManager.FetchVersusStatsFromS3();
            }
        }
        if (tick % 1 == 0)
        {
            TimeManager.Instance.GetTimeFromServer();
            Economy.CheckAndRefillTickets();
        }

        // Keeps tick bounded: 10001 becomes 1. Values 0 to 10000 are left as they are, so all the
        // period checks keep working across the reset.
        if (tick > 10000)
        {
            tick = tick % 10000;
        }
    }

    /// <summary>
    /// Returns a clone of the first matching game in mlGameList, or null; completed games are not
    /// searched, and changing the result does not touch the stored game.
    /// </summary>
    public MultiPlayerGame GetGameCloneFromGameId(string gameId)
    {
        MultiPlayerGame res = null;
        foreach (MultiPlayerGame mp in mlGameList)
        {
            if (mp.GameId == gameId)
            {
                res = mp.Clone();
                break;
            }
        }
        return res;
    }

    //to be called only when we are not changing something inside this mp object. use this for reading purpose only
    public MultiPlayerGame GetGameReferenceFromGameId(string gameId)
    {
        // Unlike the clone lookup, this returns the stored object itself and falls back to
        // compGameList when the active list has no match.
        MultiPlayerGame res = null;
        foreach (MultiPlayerGame mp in mlGameList)
        {
            if (mp.GameId == gameId)
            {
                res = mp;
                break;
            }
        }
        if (res == null)
        {
            foreach (MultiPlayerGame mp in compGameList)
            {
                if (mp.GameId == gameId)
                {
                    res = mp;
                    break;
                }
            }
        }
        return res;
    }
    /// <summary>
    /// Returns one game id for an opponent refId, or an empty string when no active game is against
    /// that opponent.
    /// </summary>
    public string GetGameReferenceFromRefIdForOnlineNotif(string refId)
    {
        MultiPlayerGame res = null;
        int count = mlGameList.Count;
        List<MultiPlayerGame> filterGames = new List<MultiPlayerGame>();
        for(int i = 0; i < count; i++)
        {
            res = mlGameList[i];
            if(refId == res.GetOpponentRefId())
            {
                filterGames.Add(res);
            }
        }
        int filterGameCount = filterGames.Count;
        if(filterGameCount == 0)
        {
            return "";
        }

        List<string> myTurnGameList = new List<string>();
        List<string> opponentTurnGameList = new List<string>();
        for(int i = 0; i < filterGameCount; i++)
        {
            res = filterGames[i];
            // Games whose last move was made by the local user (LastPlayedBy equals SyncId) go in
            // the first list, which is preferred; otherwise the first game from the other list is
            // returned.
            if (res.LastPlayedBy == UserWrapper.SyncId)
            {
                myTurnGameList.Add(res.GameId);
            }
            else
            {
                opponentTurnGameList.Add(res.GameId);
            }
        }

        int myTurnGames = myTurnGameList.Count;
        int opponenTurnGames = opponentTurnGameList.Count;
        string returnString = "";
        if(myTurnGames > 0)
        {
            returnString = myTurnGameList[0];
        }
        else if(opponenTurnGames > 0)
        {
            returnString = opponentTurnGameList[0];
        }
        return returnString;
    }

    /// <summary>
    /// Fires "loading_fb" or "loading_guest", then shows the plain loading panel for old users or
    /// when the welcome screen is not wanted.
    /// </summary>
    public void ShowLoadingAnimation(bool showWelcomeScreen = true)
    {
        string eventName = "loading";

        string fbSuffix = (Util.IsFbLoggedIn() ? "fb" : "guest");

        eventName = eventName + "_" + fbSuffix;

        Library.FirebaseEvents.FireFirebaseEvent(eventName);

        if (isOldUser || !showWelcomeScreen)
        {
            loadingAnimationPanel.SetActive(true);
        }

        else if (Experiments.D0Ftue == 0  & showWelcomeScreen )
        {
            // The welcome screen is created only once; a second call while it exists does nothing.
            if (welcomeScreenPrefab == null)
            {
                welcomeScreenPrefab = Instantiate(LoadingWelcomeScreen, animatingCanvas.transform);
            }
        }

    }

    public void HideLoadingAnimation()
    {
        // Returns when neither the panel nor the welcome screen is showing, so the hide event is
        // only logged when something was visible.
        if ((!loadingAnimationPanel.activeSelf) && welcomeScreenPrefab == null)
        {
            return;
        }

        string eventName = "hide_loading";

        string fbSuffix = (Util.IsFbLoggedIn() ? "fb" : "guest");

        eventName = eventName + "_" + fbSuffix;

        Library.FirebaseEvents.FireFirebaseEvent(eventName);
        loadingAnimationPanel.SetActive(false);
        Destroy(welcomeScreenPrefab);
        
    }

    /// <summary>
    /// Tells whether an incoming game differs from the local copy enough to redraw. A game absent
    /// from both lists counts as an update.
    /// </summary>
    public bool CheckForUpdate(MultiPlayerGame mp)
    {
        bool update = false;
        MultiPlayerGame cur = null;
        foreach (MultiPlayerGame mpg in mlGameList)
        {
            if (mpg.GameId == mp.GameId)
            {
                cur = mpg;
                break;
            }
        }

        if (cur == null)
        {
            foreach (MultiPlayerGame mpg in compGameList)
            {
                if (mpg.GameId == mp.GameId)
                {
                    cur = mpg;
                    break;
                }
            }
            if (cur == null)
            {
                update = true;
            }
            //when we have new game the results section will not be dirty ever since we arent showing results section for new game
            else if (cur.GameStatus != mp.GameStatus || ((cur.Results != mp.Results) && mp.Results == true && cur.Results == false))
            {
                update = true;
            }
        }
        else
        {
            // For an active game, a finished game, a higher turn count or a status change counts
            // as an update; an older or equal TurnCount with the same status does not.
            if (mp.GameOver == true)
            {
                update = true;
            }
            else if ((mp.TurnCount > cur.TurnCount) || (mp.GameStatus != cur.GameStatus))
            {
                update = true;
            }
        }
        return update;
    }



    /// <summary>
    /// Counts active games whose opponent refId contains "%BOT%" but is not exactly "%BOT%".
    /// </summary>
    public int GetMultiPlayerBotGameCount()
    {
        int count = 0;
        foreach (MultiPlayerGame mpg in mlGameList)
        {
            if (mpg.GetOpponentRefId().Contains("%BOT%") && mpg.GetOpponentRefId() != "%BOT%")
            {
                count++;
            }
        }
        return count;
    }


    /// <summary>
    /// Goes to the first your-move game if there is one, else the running solo series game, else
    /// the home screen.
    /// </summary>
    public void EventLbRedirect()
    {
        if (ymList.Count != 0)
        {
            MultiPlayerGame mp = ymList[0];
            ContinueGame(mp);
        }
        else if (SoloPlayManager.IsSoloSeriesGameActive)
        {
            ContinueGame(GetCurrentSoloPlayGame());
        }
        else
        {
            ScreenManager.instance.ShowHomeScreen();
        }
    }

    /// <summary>
    /// Chooses a bot not already in use and builds a game where that bot has opened with a word; an
    /// empty word means a random one is picked.
    /// </summary>
    public MultiPlayerGame CreateBotStartGame(string word = "")
    {
        Dictionary<string, string> botInfo = GetBotInfoForBotGameStart();
        MultiPlayerGame mp = CreateBotStartGameWithBot(botInfo, word);
        return mp;
    }

    /// <summary>
    /// Builds a list of bot indices to avoid, picks a random index outside it, and remembers the
    /// pick in requestCreatedBotIds so later calls do not pick it again.
    /// </summary>
    public Dictionary<string,string> GetBotInfoForBotGameStart()
    {
        //exclude bots from list continaining in mp games and blockedrefids
        List<int> excludeList = Constants.EXCLUDED_MP_BOTS;
        int mpgCount = mlGameList.Count;
        for (int i = 0; i < mpgCount; i++)
        {
            MultiPlayerGame mp = mlGameList[i];
            string refid = mp.GetOpponentRefId();
            if (FriendsDataManager.TypeOfFriend(refid) == "multi_bot")
            {
                // The index is the number after the first underscore in the opponent's "fid",
                // minus one; a value ending in "_7" gives 6.
                int temp = Convert.ToInt32(mp.GetOpponentInfo()["fid"].Split('_')[1]) - 1;
                if (!excludeList.Contains(temp))
                {
                    excludeList.Add(temp);
                }
            }
        }
        foreach(string refid in Game.BlockedRefids)
        {
        
            if(FriendsDataManager.TypeOfFriend(refid) == "multi_bot")
            {
                Dictionary<string, string> botInfo = Util.GetAnyBotInfo(refid);
                // Blocked bots are excluded the same way, reading the number after the underscore
                // in their "pic" value.
                int temp = Convert.ToInt32(botInfo["pic"].Split('_')[1]) - 1;
                if (!excludeList.Contains(temp))
                {
                    excludeList.Add(temp);
                }
            }
        }
        foreach(int botId in requestCreatedBotIds)
        {
            if(!excludeList.Contains(botId))
            {
                excludeList.Add(botId);
            }
        
        }
        int suitableBotid = Util.RandomIntExcept(56, excludeList);
        requestCreatedBotIds.Add(suitableBotid);
        Dictionary<string, string> botInfoRes = Constants.GET_BOT_INFO(suitableBotid);
        return botInfoRes;
    }
    /// <summary>
    /// Builds a fresh classic-grid game where the bot has played one word through the grid centre,
    /// then deals both racks from the letter bag.
    /// </summary>
    public MultiPlayerGame CreateBotStartGameWithBot(Dictionary<string,string> botInfo, string word = "")
    {
        MultiPlayerGame mp = new MultiPlayerGame();
        mp.CreateNewBotGameWithBotStart(botInfo["refid"], botInfo["pic"], botInfo["name"],GRIDTYPE.CLASSIC);

        System.Random r = PSUtil.randomObj;
        if (String.IsNullOrEmpty(word))
        {
            // The word list is loaded on demand if it is still empty, so the random pick below has
            // something to index.
            if (!(WordListManager.GoodWords.Count > 0))
            {
                WordListManager.LoadWordDictionaryNew(WarsAssetLoader.instance.DictionaryScriptableObject);
            }
            word = WordListManager.GoodWords[r.Next(0, WordListManager.GoodWords.Count)].ToUpper();
        }

        bool vertical;
        if (r.Next() % 2 == 0)
        {
            vertical = true;
        }
        else
        {
            vertical = false;
        }
        int wordLen = word.Length;

        int gridLen = mp.GridDim;
        // The word starts at the centre cell, gridLen / 2 in both directions; with GridDim 11 that
        // is row 5, col 5.
        int row = gridLen / 2;
        int col = gridLen / 2;

        int score = 0;
        int wordFactor = 1;

        List<int> wordBlockList = new List<int>();

        for (int i = 0; i < wordLen; i++)
        {
            // Letters map to bag slots by offset from 'A', so 'C' takes one from slot 2.
            mp.LetterBag[((int)word[i] - (int)'A')]--;

            mp.GridMatrix[row, col] = word[i];


            // Each letter's score is multiplied by its cell's letter factor, and the cell word
            // factors are multiplied together. Example: letters worth 1 and 2 on factors 1 and 2
            // give 5; with word factors 1 and 3 the total is 15.
            score = score + (Constants.LETTER_SCORE[((int)word[i] - (int)'A')] * mp.LETTER_FACTORS[row, col]);

            wordFactor = wordFactor * mp.WORD_FACTORS[row, col];

            // Cells are stored as flat indices row * GridDim + col; with GridDim 11, cell (5, 5)
            // is 60.
            wordBlockList.Add(((row * mp.GridDim) + col));
       
            if (vertical == true)
            {
                col++;
                
            }
            else
            {
                row = row + 1;
            }
        }
        wordBlockList.Add(wordBlockList[wordBlockList.Count - 1]);
        int wordId = WordListManager.GetWordId(word);
        // The word multiplier is applied once, after every letter has been summed.
        score = score * wordFactor;
            mp.Player1Info["wl"] = mp.Player1Info["wl"] + wordId;
            mp.Player1Info["sl"] = mp.Player1Info["sl"] + score;
            mp.Player1Info["sc"] = score.ToString();

        // The word info entry has the form wordId$firstCell$direction, using 0 when vertical is
        // true and 1 otherwise.
        string indentifierInWordInfo = WordListManager.GetWordId(word).ToString();
        indentifierInWordInfo = indentifierInWordInfo + "$" + wordBlockList[0].ToString();

        if (vertical)
        {
            indentifierInWordInfo = indentifierInWordInfo + "$0";
        }
        else
        {
            indentifierInWordInfo = indentifierInWordInfo + "$1";
        }

         mp.Player1Info["wi"] += indentifierInWordInfo;
        mp.NewLetterIds = wordBlockList.ToArray();
        mp.LastPlayedBy = mp.Player1RefId;

      

            mp.UpdateLettersList();                    


            mp.Rack = mp.GenerateNewLettersForRack("");
            mp.BotRack = mp.GenerateNewLettersForRack("");

            string rack = mp.Rack;

            for (int i = 0; i < rack.Length; i++)
            {
                char temp = rack[i];

                // Rack letters map to slots 0 to 25, and the blank '*' uses slot 26.
                int ct = (int)temp - (int)('A');

                if (temp == '*')
                {
                    ct = 26;
                }

                mp.LetterBag[ct]--;
            }

            string botRack = mp.BotRack;

            for (int i = 0; i < botRack.Length; i++)
            {
                char temp = botRack[i];

                int ct = (int)temp - (int)('A');

                if (temp == '*')
                {
                    ct = 26;
                }

                mp.LetterBag[ct]--;
            }

            
            mp.UpdateLettersList();


        // The game starts at turn 1 with status 0; the grid is encoded after all letters are
        // placed so the encoded form includes the opening word.
        mp.TurnCount = 1;
        mp.EncodeGrid();
        mp.GameStatus = 0;

        mp.LastWordPlayed = word;
        return mp;
    }


    /// <summary>
    /// With no game given, a random word is picked and a new bot game built; either way the game is
    /// wrapped as "d" in a request with c "mpgame" and a "start", and the request URL for the game
    /// server is returned.
    /// </summary>
    public string CreateRequestForBotGame(MultiPlayerGame mp = null)
    {
        if (mp == null)
        {
            System.Random r = PSUtil.randomObj;
            if (!(WordListManager.GoodWords.Count > 0))
            {
                WordListManager.LoadWordDictionaryNew(WarsAssetLoader.instance.DictionaryScriptableObject);
            }
            String word = WordListManager.GoodWords[r.Next(0, WordListManager.GoodWords.Count)].ToUpper();
            mp = CreateBotStartGame(word);
        }

        JSONObject m = mp.GetLocalMultiplayerGameObject();

        m.AddField("lwp", mp.LastWordPlayed);
        m = UserWrapper.GetUserInfo(m);
        JSONObject d = new JSONObject();
        d.AddField("d", m);
        d.AddField("c", "mpgame");

        d.AddField("a", "start");
        String url = ConnectionWrapper.Conn.GetRequestURL(Constants.GAME_SERVER, d);

        return url;
    }

    public void HideHomeScreenInfo()
    {
        PSScreenManager.BackActionOnFocus();

    }

    public void HideNonFtueScreen()
    {
        HideBottomPanel();
        HideLoadingAnimation();
    }

    /// <summary>
    /// Clears the FTUE and sets FTUE_HOME_SCREEN, then opens the first install-source game that
    /// exists: Facebook invite (only when logged in), deep-link invite, default deep link,
    /// quest-center invite. Otherwise it shows the game list if the start was skipped, or starts a
    /// random or chosen game.
    /// </summary>
    public void StartFtueGame()
    {

        FTUE.instance.HideFTUE();
        PlayerPrefs.SetInt("FTUE_HOME_SCREEN", 1);
        PlayerPrefs.Save();

        if (Util.IsFbLoggedIn() && isFbInviteInstall && FacebookRequests.inviteGameToLaunch != null)
        {
            ContinueGame(FacebookRequests.inviteGameToLaunch);
        }
        else if (isDLinkInviteInstall && MultiPlayerGame.inviteGameToLaunch != null)
        {
            ContinueGame(MultiPlayerGame.inviteGameToLaunch);
        }
        else if (isDefaultDLinkInstall && MultiPlayerGame.defaultLinkGameToLaunch != null)
        {
            ContinueGame(MultiPlayerGame.defaultLinkGameToLaunch);
        }
        else if (isQuestCenterInviteInstall && MultiPlayerGame.defaultLinkGameToLaunch != null)
        {
            ContinueGame(MultiPlayerGame.defaultLinkGameToLaunch);
        }
        else if (FtueListScreen.StartGameSkipped)
        {
            ShowMultipleGameScreen();
        }
        else
        {
            if (FtueListScreen.RandomGame)
            {
                StartRandomGame("start", "ftue", false, true, "random_opponent", "ftue", false);
            }
            else
            {
                StartNewGame(FtueListScreen.instance.Info, false, "active", "ftue", false);
            }
        }
    }

    /// <summary>
    /// True under the same four invite conditions that StartFtueGame checks first, so the two must
    /// be changed together.
    /// </summary>
    public static bool IsInviteLinkInstall()
    {

        return (((isDLinkInviteInstall == true) && (MultiPlayerGame.inviteGameToLaunch != null)) || (Util.IsFbLoggedIn() == true
            && isFbInviteInstall == true && FacebookRequests.inviteGameToLaunch != null) || ((isDefaultDLinkInstall == true) && (MultiPlayerGame.defaultLinkGameToLaunch != null) || (isQuestCenterInviteInstall == true) && (MultiPlayerGame.defaultLinkGameToLaunch != null)));

    }



    /// <summary>
    /// Which popup opens depends on the D0Ftue experiment; FTUE_HOME_SCREEN is removed and the flag
    /// set so the resume popups are not chained on top.
    /// </summary>
    public void ShowFtueVar3FinalScreen()
    {

        GameObject finalFtueScreen;
        if (Experiments.D0Ftue == 0)
            finalFtueScreen = PSScreenManager.ShowPopup<HomeFtue>().gameObject;
        else
            finalFtueScreen = PSScreenManager.ShowPopup<HomeScreenInfo>().gameObject;

        PlayerPrefs.DeleteKey("FTUE_HOME_SCREEN");
        PlayerPrefs.Save();
        isHomeScreenFtue3Shown = true;

    }

    public void ShowHowToPlayScreen(int prevScreen, bool fromSettings = false)
    {
        if (fromSettings)
        {
            Track.TrackCounter("main", "footer", "game", "settings", "help", "", "", "", "");

        }
        else
        {
            Track.TrackCounter("main", "footer", "game", "help", "", "", "", "", "");
        }

        // V4 is shown only when both D0Ftue is 0 and HowToPlay is 1; any other mix falls back to
        // V3.
        if (Experiments.D0Ftue == 0 && Experiments.HowToPlay == 1)
        {
            PSScreenManager.ShowScreen<HowToPlayV4>(prevScreen);
        }
        else
        {
            PSScreenManager.ShowScreen<HowToPlayV3>(prevScreen);
        }
    }

    /// <summary>
    /// Uses the static instance, so it needs the controller to exist; true only for exactly one
    /// active game and no completed ones.
    /// </summary>
    public static bool OnlyOneGamePresent()
    {
        if ((instance.mlGameList.Count == 1) && (instance.compGameList.Count == 0))
        {
            return true;
        }
        return false;
    }

    public GameObject GetBestMatchPanelObject()
    {     
        return null;
    }

    public void RestartApp()
    {
        SceneManager.LoadScene(0);
    }

    public void NewImageLoaded(string filename)
    {
        // Screen 5 refreshes the profile picture with an empty name, screen 18 passes the new file
        // name, screen 11 forwards it to the anonymous login screen, and other screens ignore it.
        if (Util.CurScreen == 5)
        {
            ProfileScreenV2.RaiseUpdatedProfilePic("");
            
        }
        else if (Util.CurScreen == 18) {
            ProfileScreenV2.RaiseUpdatedProfilePic(filename);

        }
        else if (Util.CurScreen == 11) {
            AnonymousLogin.instance.NewImageLoaded(filename);
        }
    }   

    public void FbMsgFail(string text)
    {
        
        Firebase.Analytics.FirebaseAnalytics.LogEvent("fbMsgrAbsent");
        Track.TrackCounter("dialog", "", "", "messenger_frame", "absent", "", "", "", "");
        // Marks the messenger as absent so later calls can avoid it, then shares the text through
        // the general share path.
        fbMsgrInstalled = false;
        Util.ShareCompleteTextWithLink(text);
    }

    public void WhatsappInviteFail(string text)
    {
        Track.TrackCounter("dialog", "", "", "whatsapp_frame", "absent", "", "", "", "");
        Util.ShareCompleteTextWithLink(text);
    }

    public void SmsInviteFail(string text)
    {
        Track.TrackCounter("dialog", "", "", "sms_frame", "absent", "", "", "", "");
        Util.ShareCompleteTextWithLink(text);
    }
    
    //expects "true" or "false": pass true if the device has internet
    public void InternetConnectivityChangeDetected(string param)
    {
        // Any value other than "true" counts as offline; force is only set when the state actually
        // flips, so repeat reports of the same state do not force a check.
        bool prev = networkAvailable;
        if(param == "true")
        {
            networkAvailable = true;
        }
        else
        {
            networkAvailable = false;
        }

        bool force = false;
        if(networkAvailable != prev)
        {
            force = true;
        }
        CheckForInternet(force);
    }

    public    void uploadPhotoToServer(string filename)
    {
        // UploadPhoto is set before the SyncId check, so the request is recorded even when it
        // returns early; the in-progress flag keeps a second coroutine from starting while one
        // runs.
        Game.UploadPhoto = true;
        if (string.IsNullOrEmpty(UserWrapper.SyncId))
        {
            return;
        }
        if (!Game.uploadPhotoInProgress)
        {
            Game.uploadPhotoInProgress = true;
            StartCoroutine(UploadPhoto(filename));
        }
    }

}
