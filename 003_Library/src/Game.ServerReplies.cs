/*
 * Applies server replies to the static Game state. responseHandler parses each reply, reads its
 * action field "a" and routes it to a handler. A "sync" reply goes to consumeServerJson. That
 * method unwraps the escaped "game" string with UnescapeOnce and rejects replies whose refid
 * doesn't match the current sync id. It then merges account status, cash and, for pushed data
 * only, a long list of profile, stats and feature fields into static fields. The firstSync flag
 * gates first-sync steps and is cleared at the end of the normal path, after SaveGameData has
 * stored the merged state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Library;
using UnityEngine.Purchasing;

public static partial class Game {

    /// <summary>
    /// Returns false only when the refid check rejects the reply. Returns true both from the early
    /// "ufb" new-record path and from the full merge. Required fields are read with GetField and
    /// Convert without guards, so the payload shape must match what each branch reads.
    /// </summary>
    public static bool consumeServerJson(JSONObject gameData) {

        // oldLastSync is taken from the wrapper only on the first sync of a session. Later syncs
        // leave the earlier value in place.
        if (firstSync) {
            if (gameData.HasField("oldLastSync")) {
                oldLastSync = Convert.ToInt32(gameData.GetField("oldLastSync").str);
            }
        }

        JSONObject game = gameData.GetField("game");

        //syncAhead means this is a push data not pull
        bool syncAhead = Convert.ToBoolean(gameData.GetField("syncAhead").str);

        // The "game" field arrives as an escaped JSON string, so one level of escaping is removed
        // and the text is parsed again. Escapes that belong inside a string value are kept.
        string gameDataStr = UnescapeOnce(game.str);
        // After UnescapeOnce, a wrapper value such as {\"refid\":\"x\"} parses as the object
        // {"refid":"x"}, so the fields below can be read directly.
        game = new JSONObject(gameDataStr);

        // The comparison with UserWrapper.SyncId runs before the emptiness test. Either failure
        // drops the whole reply before any state is touched, including server time.
        if (game.GetField("refid").str != UserWrapper.SyncId || string.IsNullOrEmpty(game.GetField("refid").str)) {
            Debug.LogWarning("Empty refid or Response received for an old request, rejecting");
            return false;
        }

        string gamecreated = System.Convert.ToString(game.GetField("c").i);
        // The "ls" value is stored as serverTime and passed to TimeManager before any branch.
        // Every accepted reply therefore updates the clock, even on the early-return path.
        serverTime = (int)game.GetField("ls").i;

        TimeManager.CheckAndUpdateTime(serverTime);
        IsServerTimeSet = true;

        string currentServerTime = System.Convert.ToString(serverTime);
        string oldServerTimeSetting = PlayerPrefs.GetString("user_state");
        string userState = oldServerTimeSetting;
        // The new-record path runs when the "c" and "ls" values print the same, for example 500
        // and 500. Any difference, such as 480 and 500, takes the existing-user branch.
        if (gamecreated == currentServerTime) {

            UIController.instance.firstLaunch = true;
            PlayerPrefs.SetInt("predictions", 1);
            PlayerPrefs.Save();
            notifyFriends = true;

            // A fresh record while user_state is "ufb" switches to "nfb". Local data is reloaded
            // and the old sync id restored. The method saves and returns here, so none of the
            // server fields below are applied on this path.
            if ("ufb".Equals(oldServerTimeSetting)) {
                userState = "nfb";
                LoadGameData();
                User.ResetSyncIdToOld();

                Name = UserWrapper.Name;
                email = UserWrapper.Email;
                if (!String.IsNullOrEmpty(UserWrapper.Gender)) {
                    gender = UserWrapper.Gender;
                }


                Track.TrackCounter("user", "fb_connect", "success", "", "old_othergame", User.oldRefId);
			    Util.FireInstallTracking(User.oldRefId);
			    FirebaseEvents.FireFirebaseEvent("ufb_" + userState);


                // firstSync is set to true rather than cleared, because the method returns before
                // reaching the reset at its end. The next accepted sync still runs the first-sync
                // steps.
                firstSync = true;
                FTUE.Ftue = true;
                FTUE.FtueStarted = false;

                ExperimentWrapper.TrackExpAllocation();
                PlayerPrefs.SetString("user_state", userState);
                PlayerPrefs.Save();

                User.ProceedWithSuccessfulNewFbLogin();
                SaveGameData();
                return true;
            }
        }
        else {
            //existing user
            if ("ufb".Equals(oldServerTimeSetting)) {
                // An existing record reached from "ufb" becomes "ofb". SyncOthers and the FTUE
                // dismissal run only for this transition.
                userState = "ofb";

                Track.TrackCounter("user", "fb_connect", "success", "", "old_wordwars", User.OldSyncId);
			    FirebaseEvents.FireFirebaseEvent("ufb_" + userState);

                User.SyncOthers(); //sync the other games data in this wordwars account
				FTUE.DismissFtueForOldUser();
            }

            // The FTUE flag is turned off only on the first sync of an existing account. It is
            // persisted as "FTUE" = 1 so that a restart keeps it off.
            if (FTUE.Ftue && firstSync) {
                FTUE.Ftue = false;
                PlayerPrefs.SetInt("FTUE", 1);
                PlayerPrefs.Save();
            }


            if (!gameLoaded) {
                PlayerPrefs.SetInt("BGQ_COMPLETE", 1);
            }

            notifyFriends = false;

            if (PlayerPrefs.HasKey("FIRST_LAUNCH"))
                Util.InitializeNotification();

            PlayerPrefs.SetString("user_state", userState);
            PlayerPrefs.Save();
        }

        created = gamecreated;

        // currentServerTime came from an int-cast value, so this parse always fits in Int32 and
        // lastSync matches serverTime.
        Int32.TryParse(currentServerTime, out lastSync);

        // A blank or whitespace-only "nm" falls back to the wrapper's name instead of overwriting
        // Name with an empty string.
        if (!string.IsNullOrEmpty(game.GetField("nm").str.Trim())) {
            Name = game.GetField("nm").str.Trim();
        } else {
            Name = UserWrapper.Name;
        }

        // A missing "un" clears username to "", so a name from an earlier account doesn't carry
        // over.
        if (game.HasField("un")) {
            username = game.GetField("un").str;
        } else {
            username = "";
        }

        if (game.HasField("bbyrids")) {
            blockedByRefids = PSUtil.ConvertStringToStringHashset(game.GetField("bbyrids").str, "|");
        }

        if (game.HasField("icb")) {
            isChatBlocked = game.GetField("icb").b;
        }

        if (game.HasField("unblk")) {
            adminUnblock = game.GetField("unblk").b;
        }

        if(game.HasField("referrer")) {
            string referrer = game.GetField("referrer").str;

            if(!string.IsNullOrEmpty(referrer)) {
                Game.referrer = referrer;
            }
        }

        if (game.HasField("csh")) {
            int serverCash = (int)game.GetField("csh").i;
            // The client total counts pending changes not yet confirmed by the server. For
            // example, Cash 100 plus increment 20 minus decrement 5 gives 115. Against a server
            // value of 110, the mismatch is tracked with "true" and Cash becomes 115.
            int cash = Economy.Cash + Economy.CashIncrement - Economy.CashDecrement;
            if (cash != serverCash) {
                // Track mismatch
                Track.TrackCounter("debug", "cash_mismatch", "game_sync", cash.ToString(), serverCash.ToString(), (cash > serverCash).ToString().ToLower());
            }

            // The higher amount of cash between client and server is the cash value (we don't track pvp rewards so assume client is correct)
            Economy.Cash = (cash > serverCash) ? cash : serverCash; 
            // ResetCashValues runs only after the merged total is stored, so the increment and
            // decrement still count in the comparison above.
            Economy.ResetCashValues();
        }
        // Everything in this block runs only for pushed data. A pulled reply keeps the local
        // profile and stats and only logs the new_user event in the else branch.
        if (syncAhead) {
            if (game.HasField("ftue")) {
                ftueSeenList = PSUtil.ConvertStringToStringHashset(game.GetField("ftue").str, "|");
            }


            totalWordScore = (int)game.GetField("tws").i;
            totalWordsPlayed = (int)game.GetField("twp").i;
            highestScore = (int)game.GetField("hs").i;
            drawValue = (int)game.GetField("dgc").i;
            lossValue = (int)game.GetField("lgc").i;
            winValue = (int)game.GetField("wgc").i;

            totalCompletedGameCount = (int)game.GetField("tcgc").i;
            sumTotalCompletedGameScore = (int)game.GetField("stcg").i;

            ProfilePic = (int)game.GetField("pp").i;
            TotalTurnCount = (int)game.GetField("ttc").i;

            bestWordId = (int)game.GetField("bw").i;
            bestWordScore = (int)game.GetField("bws").i;

            longestWordId = (int)game.GetField("lwi").i;
            longestWordLength = (int)game.GetField("lwl").i;
            longestWordScore = (int)game.GetField("lws").i;
            localProfilePicPath = "";


            // This back-fills the longest-word stats from the best-word stats. For example, lwi 0
            // and bw 42 give longestWordId 42, the score from "bws", and the length from the word
            // list entry at index 42.
            if (longestWordId < 1 && bestWordId > 0) { //update longest word stats from best word stats
                longestWordId = bestWordId;
                longestWordScore = bestWordScore;
                longestWordLength = WordListManager.GetWordForIndex(longestWordId).Length;
            }

            // A missing or empty "uwf" resets the list to empty. A value that decompresses to an
            // empty string leaves the current list unchanged.
            if (game.HasField("uwf") && game.GetField("uwf").str.Length > 0) {

                string inflatedUWF = PSUtil.decompressText(game.GetField("uwf").str);
                if (!string.IsNullOrEmpty(inflatedUWF)) {
                    // A decode failure is passed to PSUtil.ThrowException with a fixed message.
                    // The list keeps its previous contents because the assignment never completes.
                    try {
                        uniqueWordsFormed = PSUtil.StringToIntArray(inflatedUWF).ToList();
                    }
                    catch (Exception e) {
                        PSUtil.ThrowException("Issue with decoding unique words formed - invalid string");
                    }
                }
            }
            else {
                uniqueWordsFormed = new List<int>();
            }

            DownloadUwf();
            DownloadBotStats();

            //optional
            if (game.HasField("brids")) {
                blockedRefids = PSUtil.ConvertStringToStringHashset(game.GetField("brids").str, "|");
            }

            if (game.HasField("qc")) {
                questsCompleted = game.GetField("qc").str;
                currentQuestId = (int)game.GetField("cqi").i;
                currentQuestProgress = game.GetField("cqp").str;
            }

            if (game.HasField("wms")) {
                wowMomentsStr = game.GetField("wms").str;
            }
            else {
                // When "wms" is absent, the string is rebuilt from the back-fill multipliers and
                // the turn count just read from "ttc".
                wowMomentsStr = WowMomentStringBuilderConvertToDollar();
            }

            if (game.HasField("tgc")) {
                totalGamesCreated = (int)game.GetField("tgc").i;
            }

            if (game.HasField("cwstk")) {
                currentWinStreak = (int)game.GetField("cwstk").i;
                bestWinStreak = (int)game.GetField("bwstk").i;
                highestWinMargin = (int)game.GetField("hwm").i;
            }
            if (FbLogin.LoginButtonClick == 1) {
                FirebaseEvents.FireFirebaseEvent("returning_user", false);
                FbLogin.LoginButtonClick = 0;
            }
            if (game.HasField("cqsi")) {
                currentQuestSubId = (int)game.GetField("cqsi").i;
                if (currentQuestSubId == -1) // Migration code
                {
                    currentQuestSubId = 0;
                }
            }

            // Entries are separated by "$" and the value is taken after the colon in each entry.
            // For example, "x:3$y:5" sets the first two counts to 3 and 5 and leaves
            // powerupAllianceCount unchanged, because it is read only when a third entry exists.
            if (game.HasField("pupc") && !string.IsNullOrEmpty(game.GetField("pupc").str)) {
                string[] powerupCounts = game.GetField("pupc").str.Split('$');
                powerupWordRadarCount = Convert.ToInt32(powerupCounts[0].Split(':')[1]);
                powerupSuperSwapCount = Convert.ToInt32(powerupCounts[1].Split(':')[1]);
                if (powerupCounts.Length > 2) {
                    powerupAllianceCount = Convert.ToInt32(powerupCounts[2].Split(':')[1]);
                }
            }

            if (UIController.instance != null) {
                BestMatchScroll.BestMatchList = RandomPlayersDataManager.MakeBestMatchListNew(UIController.instance.randomPlayersFromServer);
            }

            if (game.HasField("ttu")) {
                totalTilesUsed = (int)game.GetField("ttu").i;

                int[] wordUsageStats = PSUtil.StringToIntArray(game.GetField("tps").str);
                // Fewer than four values leave all four totals at their previous values rather
                // than setting some of them.
                if (wordUsageStats.Length >= 4) {
                    totalTimes7Letters = wordUsageStats[0];
                    total30Score = wordUsageStats[1];
                    total50Score = wordUsageStats[2];
                    total100Score = wordUsageStats[3];
                }

                wordsPerLength = PSUtil.StringToIntArray(game.GetField("wls").str).ToList();
                totalJQXZUsed = (int)game.GetField("tjqxz").i;
            }

            if (game.HasField("wtps")) {
                weeklyTotalPointsScored = game.GetField("wtps").str;
                weeklyTotalMovesPlayed = game.GetField("wtmp").str;
                SetCurrentWeekStats();
            }

            if (game.HasField("mBox")) {
                // The MysteryBox instance is created before its list is replaced, so it exists
                // whenever "mBox" was present.
                if (mysteryBox == null) {
                    mysteryBox = new MysteryBox();
                }
                mysteryBoxList = PSUtil.ConvertStringToIntList(game.GetField("mBox").str, ",");
            }

            if (game.HasField("trtp")) {
                // int.TryParse and long.TryParse write 0 when the text doesn't parse.
                // ResponseTimeTraining then works from zeros rather than from stale values.
                int.TryParse(game.GetField("trtp").str, out totalResponseTimePoints);
                int.TryParse(game.GetField("drtp").str, out dailyResponseTimePoints);
                long.TryParse(game.GetField("ertt").str, out endResponseTimeTs);

                ResponseTimeTraining.instance.GetStartAndEndTime();
                ResponseTimeTraining.instance.UpdateUserProgress();
            }


            if (game.HasField("lvl")) {
                currentLevel = (int)game.GetField("lvl").i;
                currentLevelProgress = (int)game.GetField("lvlprog").i;
            }

            if (game.HasField("cbid")) {
                createdBroadcastId = game.GetField("cbid").str;
                createdBroadcastStartTime = game.GetField("cbst").i;
            }

            if (game.HasField("mcte")) {
                messageCenterTokensEarned = (int)game.GetField("mcte").i;
            }

            if (game.HasField("iaqiu")) {
                isAlternateQuestInUse = game.GetField("iaqiu").b;
            }

            if (game.HasField("ip")) {
                isPayer = game.GetField("ip").b;
            }

            // An "ab" that unsanitizes to an empty string is replaced with the default greeting.
            // Without "ab", the current about text stays.
            if (game.HasField("ab")) {
                about = Util.UnsanitizeStringData(game.GetField("ab").str);

                if (string.IsNullOrEmpty(about)) {
                    about = "Hey there! Let's get the battle started!";
                }
            }

            // "7$2" sets 7 wins and 2 losses. Both parts must be present and numeric, or Convert
            // throws.
            if (game.HasField("ocwl") && !string.IsNullOrEmpty(game.GetField("ocwl").str)) {
                string[] wlCount = game.GetField("ocwl").str.Split('$');
                openChallengeWinCount = Convert.ToInt32(wlCount[0]);
                openChallengeLossCount = Convert.ToInt32(wlCount[1]);
            }

            if (game.HasField("awsl")) {
                averageWordScoreList = PSUtil.ConvertStringToFloatList(game.GetField("awsl").str, ",");
            }

            if (game.HasField("agsl")) {
                averageGameScoreList = PSUtil.ConvertStringToFloatList(game.GetField("agsl").str, ",");
            }

            // The three "$" parts are read in order as int, int and long, for example "3$1$1000".
            if (game.HasField("acmb") && !string.IsNullOrEmpty(game.GetField("acmb").str)) {
                string[] awl = game.GetField("acmb").str.Split('$');
                daysCombinedInList = Convert.ToInt32(awl[0]);
                currentDaysCombined = Convert.ToInt32(awl[1]);
                lastAverageUpdatedTime = Convert.ToInt64(awl[2]);
            }

            if (game.HasField("btu") && !string.IsNullOrEmpty(game.GetField("btu").str)) {

                // Only the "$" form with five parts is parsed. A value containing any comma is
                // skipped and the five bonus-tile fields keep their values.
                if (!game.GetField("btu").str.Contains(","))
                {
                    string[] bonusTileStr = game.GetField("btu").str.Split('$');
                    dlPercentageUsed = Convert.ToInt32(bonusTileStr[0]);
                    dwPercentageUsed = Convert.ToInt32(bonusTileStr[1]);
                    tlPercentageUsed = Convert.ToInt32(bonusTileStr[2]);
                    twPercentageUsed = Convert.ToInt32(bonusTileStr[3]);
                    completedGamesForBonusTiles = Convert.ToInt32(bonusTileStr[4]);
                }
            }
            if (game.HasField("mgwc")) {
                miniGameWinCount = (int)game.GetField("mgwc").i;
                miniGameLossCount = (int)game.GetField("mglc").i;
                totalCompletedMiniGameScore = (int)game.GetField("tcmgs").i;
                totalCompletedMiniGameCount = (int)game.GetField("tcmgc").i;
                totalMiniGameWordScore = (int)game.GetField("tmws").i;
                totalMiniGameWordsPlayed = (int)game.GetField("tmwp").i;
                highestMiniGameScore = (int)game.GetField("hms").i;
            }

            //leaderboard score details
            if (game.HasField("lbs")) {
                leaderboardScore = (int)game.GetField("lbs").i;
                boosterCount = (int)game.GetField("bc").i;
                leaderboadCurrentBucketId = game.GetField("lbcbid").str;
                leaderboardNextBucketId = game.GetField("lbnbid").str;
                leaderboardCurrentEventId = (int)game.GetField("lcei").i;
                leaderboardRewardClaimed = game.GetField("lrc").b;
            }

            //berserk data profile
            if (game.HasField("bbs")) {
                berserkBoostedScore = (int)game.GetField("bbs").i;
                // Inside the "bbs" block, only "lbsu" is optional. The two notification timestamps
                // are read unconditionally.
                if (game.HasField("lbsu")) {
                    lastBerserkScoreUpdateTs = game.GetField("lbsu").i;
                }
                lastBerserkStartNotifShownTs = game.GetField("lbsns").i;

                lastBerserkEndNotifShownTs = game.GetField("lbens").i;
            }

            if (game.HasField("mpdl")) {
                movesPlayedPerDayList = game.GetField("mpdl").str;

                // An empty list becomes seven zeros, one per day, before
                // RegisterAndCheckForDayChange runs on it.
                if(string.IsNullOrEmpty(movesPlayedPerDayList)) {
                    movesPlayedPerDayList = "0,0,0,0,0,0,0";
                }

                moveScoresPerDayList = game.GetField("msdl").str;

                if (string.IsNullOrEmpty(moveScoresPerDayList)) {
                    moveScoresPerDayList = "0,0,0,0,0,0,0";
                }

                RegisterAndCheckForDayChange();
            }


			if(game.HasField("fbcrc")) {
				fbConnectRewardCollected = game.GetField("fbcrc").b;
			}

            // Without "mpl", the muted set is replaced with an empty one, so earlier mutes do not
            // survive a pushed sync.
            if (game.HasField("mpl")) {
                mutedPlayers = new HashSet<string>(PSUtil.ConvertStringToStringList(game.GetField("mpl").str, ","));
            }
            else {
                mutedPlayers = new HashSet<string>();
            }

            if (game.HasField("isub")) {
                isSubscriber = game.GetField("isub").b;
                isJoiningBonusGiven = game.GetField("ijbg").b;
                isFreeTrialUsed = game.GetField("iftu").b;
                subscriptionEndTime = game.GetField("subet").i;
                lastSubPowerupClaimDate = game.GetField("lspcd").str;
                subscriptionPurchaseTime = game.GetField("spt").i;
            }

	        if (game.HasField("dd")) {
		        dauDays = game.GetField("dd").i;
	        }

	        if (game.HasField("ludd")) {
		        lastUpdatedDauDate = game.GetField("ludd").str;
	        }

            if (game.HasField("afdet")) {
                adFreeDaysEndTimestamp = game.GetField("afdet").i;
            }

            if (game.HasField("dlrcd")) {
                DailyLoginRewardsManager.Instance.CalenderDays = (int)game.GetField("dlrcd").i;
                DailyLoginRewardsManager.Instance.LoginRewardsCalenderStartTimeStamp = game.GetField("dlrcst").i;
                DailyLoginRewardsManager.Instance.LastDailyLoginRewardClaimTimeStamp = game.GetField("dlrlcts").i;
            }

            if (game.HasField("crc")) {
                charityRewardClaimed = game.GetField("crc").b;
            }


            if (PSPNProfileOptimization.IsRewardExperimentOn() && game.HasField("pspngir")) {
                PSPNProfileOptimization.MakePSPNProfileOptimizationMapFromString(game.GetField("pspngir").str);
            }

            if (game.HasField("tkt")) {
                Economy.Tickets = Convert.ToInt32(game.GetField("tkt").i);
            }

            if (game.HasField("isc")) {
                IsScammer = game.GetField("isc").b;
            }

            LevelProgressionManager.LoadDataFromServer(game);

        }
        else {
            if (FbLogin.LoginButtonClick == 1) {
                FirebaseEvents.FireFirebaseEvent("new_user", false);
                FbLogin.LoginButtonClick = 0;
            }
        }


        // A player whose game data came from the server alone starts the solo series here.
        if (!global::SoloPlayManagerData.ManagerDataLoaded) {
            LoadSoloSeries();
        }

        GameLoaded = true;

        SaveGameData();

        // Both the first sync and a sync during login mark User.GameSyncDone. A pending anonymous
        // upload key is consumed once: the local picture path is set and the key is deleted.
        if (firstSync || User.LoginInProgress) {
            User.GameSyncDone = true;
            if (PlayerPrefs.HasKey("anonymousImageUpload")) {
                LocalProfilePicPath = "mypic.jpeg";
                PlayerPrefs.DeleteKey("anonymousImageUpload");
                PlayerPrefs.Save();
            }

            if (Application.platform == RuntimePlatform.Android) {
                Util.InitializeNotification();
            }


        }

        // This check runs only on the first sync, just before firstSync is cleared. Later syncs
        // skip it.
        if (firstSync) {
            LocalSessionDataManager.CheckForClearDataAndUpdateStatus();
        }

        firstSync = false;
        dirtyBit = true;
        return true;
    }

    /// <summary>
    /// Actions are compared as exact strings. An action that matches no branch is ignored.
    /// </summary>
    public static void responseHandler(string data) {
        JSONObject jsonData = new JSONObject(data);
        string action = jsonData.GetField("a").str;
        if (action == "sync") {
            // While a player choice is in progress, a sync reply is dropped before syncInProgress
            // and loadTried are reset, and before any data is merged.
            if(User.playerChooseInProgress) {
                return;
            }
            syncInProgress = false;
            JSONObject gameData = jsonData.GetField("d");
            bool saveSuccess = consumeServerJson(gameData);
            loadTried = false;
        }
        else if (action == "randomPlayers3" || action == "randomPlayers4" || action == "randomPlayers5") {
            // The timestamp is recorded before the null check, so an empty reply still counts as a
            // completed random-player fetch.
            lastRandomPlayerSync = PSUtil.GetCurrentTimestamp();

            JSONObject idJson = jsonData.GetField("d");

            if (idJson.ToString() == "null") {
                return;
            }

            string rndListStr = idJson.GetField("plArr").str;
            RandomPlayersDataManager.DecodeRandomPlayers(rndListStr);

        }
        else if (action == "uniqueId") {

            JSONObject idJson = jsonData.GetField("d");
        }
        else if (action == "getOnlineStatus" || action == "getSingleOnlineStatus" || action == "getImportantFieldsProfile") {
            ProfileManager.ProfileResponseHandler(data);
        }
        else if (action == "getPlayerStatus2") {
            FriendsDataManager.UpdatePlayerStatus(data);
        }
        else if (action == "findOldUser") {
            // This branch unwraps the payload the same way consumeServerJson does, but only reads
            // the refid and name.
            gameData = jsonData.GetField("d");
            JSONObject game = gameData.GetField("game");
            bool syncAhead = Convert.ToBoolean(gameData.GetField("syncAhead").str);
            string gameDataStr = UnescapeOnce(game.str);
            game = new JSONObject(gameDataStr);

            string old_syncid = game.GetField("refid").str;
            string new_user = "";


            // An empty refid marks a new account as "ng" and clears gameData. Otherwise the
            // account is "og" and the old sync id and name are adopted.
            if (old_syncid == "") {
                new_user = "ng";
                gameData = null;
            }
            else {
                new_user = "og";
                UserWrapper.SyncId = old_syncid;
                Name = game.GetField("nm").str;

                if (Util.CurScreen == (int)ScreenType.AnonymousLoginScreen) {
                    AnonymousLogin.instance.updateUserId(name);
                }

            }


            PlayerPrefs.SetString("user_state", new_user);
            PlayerPrefs.Save();

            // A new account pushes its state at once unless the install came from a quest center
            // invite.
            if (new_user == "ng" && !UIController.isQuestCenterInviteInstall) {
                UserWrapper.syncToServer();
            }
        }
        else if (action == "searchByUsername") {
            JSONObject idJson = jsonData.GetField("d");

            if (idJson.ToString() == "null") {
                return;
            }

            string res = idJson.GetField("users").str;

            DecodeUserData(res);
        }
        else if (action == "getUwf" && jsonData.GetField("d").HasField("uwf")) {
            uniqueWordsFormed = PSUtil.StringToIntArray(PSUtil.decompressText(jsonData.GetField("d").GetField("uwf").str)).ToList();
        }
        else if (action == "getBotStats" && jsonData.GetField("d").HasField("bs")) {
            ProfileManager.DecodeDownloadedBotStats(jsonData.GetField("d").GetField("bs").str);
        }

        else if (action == "getReferrals") {
            JSONObject idJson = jsonData.GetField("d");

            int referralCounter = 0;
            int.TryParse(idJson.GetField("refCount").str, out referralCounter);
            // Each referral grants one gold mystery box and advances the weekly and in-game invite
            // tasks once. For example, refCount 3 runs the loop three times.
            if (referralCounter > 0) {
                for (int i = 0; i < referralCounter; i++) {
                    MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.GOLD, "invite"); // Adding 1 gold medal per friend referral 
                    UpdateWeeklyQuestTaskProgress((int)WeeklyQuestTask.INVITE, null);
                    Quests.UpdateInGameQuestStatusFromType("inviteFriends", 2.ToString());
                }
                ClassifierDataTracking.UpdateInvitesSuccessfulCount(referralCounter);
                // The popup handler is attached only when no handler is registered yet, which
                // keeps repeated replies from stacking duplicate subscriptions.
                if (MpGameList.onSuccessfullyInvitedPlayer == null && UIController.instance != null) {
                    MpGameList.onSuccessfullyInvitedPlayer += new MpGameList.OnSuccessfullyInvitedPlayer(UIController.instance.ShowMysteryBoxRewardPopup);
                }
            }
            // QuestUpdateInProgress is cleared for every getReferrals reply, including one with
            // zero referrals.
            QuestUpdateInProgress = false;
        }
        else if (action == "searchForLoginData") {
            JSONObject idJson = jsonData.GetField("d");

            MultipleLoginPopupServerData multipleLoginPopupServerData;
            multipleLoginPopupServerData = new MultipleLoginPopupServerData();

            string profileString = idJson.GetField("userData").str;

            // userData must hold seven colon-separated parts. Parts four to seven must be
            // integers, or int.Parse throws.
            string[] profileStringArray = profileString.Split(':');

            multipleLoginPopupServerData.Id = profileStringArray[0];
            multipleLoginPopupServerData.Name = profileStringArray[1];
            multipleLoginPopupServerData.Fbid = profileStringArray[2];
            multipleLoginPopupServerData.ProfilePicId = int.Parse(profileStringArray[3]);
            multipleLoginPopupServerData.Cash = int.Parse(profileStringArray[4]);
            multipleLoginPopupServerData.AverageWordScore = int.Parse(profileStringArray[5]);
            multipleLoginPopupServerData.CurrentLvl = int.Parse(profileStringArray[6]);
            MultipleLoginsPopup.RaseMultipleLoginPopupServerData(multipleLoginPopupServerData);

        }


        else if(action == "getTime") {
            // The "st" value is a string parsed to long, then handed to TimeManager before
            // listeners are told the server time has arrived.
            JSONObject idJson = jsonData.GetField("d");
            string st = idJson.GetField("st").str;
            serverTime = Convert.ToInt64(st);
            TimeManager.CheckAndUpdateTime(serverTime);
            TimeManager.RaiseOnServerTimeFetched();
        }

    }

    private static string UnescapeOnce(string s) {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++) {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length) {
                char n = s[++i];
                if (n == 'u') {
                    sb.Append('\\');
                }
                sb.Append(n);
            }
            else {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

   /// <summary>
   /// Logs an error on each call. It builds one "$"-terminated count per dictionary entry from the
   /// entry's multiplier times totalTurnCount.
   /// </summary>
   public static string WowMomentStringBuilderConvertToDollar() {
        Debug.LogError("String builder wow moment");
        string ret = "";
        foreach (KeyValuePair<WowMomentsTypes, float> entry in wowMomentsBackFillTtcMultiplierDictionary) {
            // With multipliers 0.1 and 0.25 and totalTurnCount 40, the result is "4$10$".
            // Math.Round rounds halves to even, so 2.5 becomes 2.
            ret = ret + ((int)Math.Round(entry.Value * totalTurnCount)).ToString() + "$";
        }
        return ret;
    }
   public static void UpdateWowMomentString() {
       if (wowMomentsStr.Contains(',')) {
           wowMomentsStr = WowMomentStringBuilderConvertToDollar();
       }
       // The four counters are joined with "$" without a trailing separator. For example, 3, 1, 5
       // and 0 give "3$1$5$0".
       wowMomentsStr = WowThirtyPlusBingos.ToString() + "$" + WowFiftyPlusBingos.ToString() + "$" + WowSevenTiles.ToString() + "$" +
                    WowHundredPlusBingo.ToString();
       dirtyBit = true;
   }
}
