/*
 * Builds the local player's profile as a JSON object with short keys and sends it, and related
 * requests, to the game server through ConnectionWrapper.Conn. Every request wraps its payload
 * under "d" with "game" under "c" and the operation name under "a". syncToServer drops a save when
 * there is no sync id, the account is locked, or a sync started too recently. It also consumes
 * pending gameData before uploading. Nudge, SendNotifForMessage and GetBestMatchPlayers throttle
 * their server calls through shared state: nudgedPlayers, lastMessageNotif and
 * lastRandomPlayerSync.
 */
using System;
using System.Linq;
using commonInfra.Unity;
using UnityEngine;

public static partial class Game
{
    /// <summary>
    /// Collects the full profile snapshot that syncToServer uploads as a "save". User info and
    /// economy fields go in first, then the stats and manager state below. Numbers, booleans and
    /// timestamps are converted to strings, so the server receives text values rather than JSON
    /// numbers.
    /// </summary>
    public static JSONObject GetGameObject()
    {
        var gameObject = new JSONObject();
        UserWrapper.GetUserInfo(gameObject);
        Economy.AddEconomyFields(gameObject);
        gameObject.AddField("pushid", pushId);
        gameObject.AddField("lastsync", lastSync.ToString());
        gameObject.AddField("fbid", UserWrapper.FbId);
        gameObject.AddField("created", created);
        gameObject.AddField("lastPlayersSync", lastRandomPlayerSync.ToString());
        gameObject.AddField("notifyFriends", notifyFriends.ToString());
        gameObject.AddField("pname", Name);
        gameObject.AddField("un", username);
        gameObject.AddField("tws", totalWordScore.ToString());
        gameObject.AddField("twp", totalWordsPlayed.ToString());
        gameObject.AddField("hs", highestScore.ToString());
        gameObject.AddField("dgc", drawValue.ToString());
        gameObject.AddField("lgc", lossValue.ToString());
        gameObject.AddField("wgc", winValue.ToString());
        gameObject.AddField("bw", bestWordId.ToString());
        gameObject.AddField("bws", bestWordScore.ToString());
        gameObject.AddField("lwi", longestWordId.ToString());
        gameObject.AddField("lwl", longestWordLength.ToString());
        gameObject.AddField("lws", longestWordScore.ToString());
        // The average is computed at call time by GetAverageWordScore rather than read from a
        // stored field.
        gameObject.AddField("avg", GetAverageWordScore().ToString());
        gameObject.AddField("co", country);
        // Both open-game counts are also computed at call time instead of being cached.
        gameObject.AddField("nopg", OpenGamesNotPlayed().ToString());
        gameObject.AddField("opg", OpenGamesCount().ToString());
        gameObject.AddField("adid", PSUtil.getAdvertiserId());
        gameObject.AddField("stcg", SumTotalCompletedGameScore.ToString());
        gameObject.AddField("tcgc", TotalCompletedGameCount.ToString());
        gameObject.AddField("pp", ProfilePic.ToString());
        gameObject.AddField("qc", questsCompleted);
        gameObject.AddField("wms", wowMomentsStr);
        gameObject.AddField("cqi", currentQuestId.ToString());
        gameObject.AddField("cqsi", currentQuestSubId.ToString());
        gameObject.AddField("cqp", currentQuestProgress);
        gameObject.AddField("ttc", totalTurnCount.ToString());
        gameObject.AddField("qnf", questNotifFlag.ToString());
        gameObject.AddField("tgc", totalGamesCreated.ToString());
        // "brids" is left out entirely when the blocked set is empty, so the server sees no key
        // rather than an empty string.
        if (blockedRefids.Count > 0)
        {
            gameObject.AddField("brids", PSUtil.ConvertStringHashsetToString(blockedRefids, "|"));
        }
        gameObject.AddField("dgp", GetDeclinePercentage().ToString());
        // "uwf" is always sent as an empty string.
        gameObject.AddField("uwf", "");
        gameObject.AddField("ttu", totalTilesUsed.ToString());
        // Four counters are joined with commas in fixed order: 7-letter plays, then 30-, 50- and
        // 100-point scores. For example 3, 10, 2 and 0 produce "3,10,2,0".
        gameObject.AddField("tps", totalTimes7Letters.ToString() + "," + total30Score.ToString() + "," + total50Score.ToString() + "," + total100Score.ToString());
        gameObject.AddField("wls", PSUtil.IntArrayToString(wordsPerLength.ToArray()));
        gameObject.AddField("tjqxz", totalJQXZUsed.ToString());
        gameObject.AddField("wtps", weeklyTotalPointsScored);
        gameObject.AddField("wtmp", weeklyTotalMovesPlayed);
        gameObject.AddField("cwstk", currentWinStreak.ToString());
        gameObject.AddField("bwstk", bestWinStreak.ToString());
        gameObject.AddField("hwm", highestWinMargin.ToString());
        // Each power-up count is written as "index:count" and the pairs are joined with '$'. Word
        // radar 4, super swap 0 and alliance 2 give "0:4$1:0$2:2".
        gameObject.AddField("pupc", 0.ToString() + ":" + powerupWordRadarCount.ToString() + '$' + 1.ToString() + ":" + powerupSuperSwapCount.ToString() + '$' + 2.ToString() + ":" + powerupAllianceCount.ToString());
        gameObject.AddField("mBox", PSUtil.ConvertIntListToString(mysteryBoxList, ","));
        gameObject.AddField("trtp", totalResponseTimePoints.ToString());
        gameObject.AddField("drtp", dailyResponseTimePoints.ToString());
        gameObject.AddField("ertt", endResponseTimeTs.ToString());
        gameObject.AddField("lvl", currentLevel.ToString());
        gameObject.AddField("lvlprog", currentLevelProgress.ToString());
        gameObject.AddField("cbid", createdBroadcastId);
        gameObject.AddField("cbst", createdBroadcastStartTime.ToString());
        gameObject.AddField("mcte", messageCenterTokensEarned.ToString());
        // Like "brids", "ftue" is only added when at least one entry has been seen.
        if (ftueSeenList.Count > 0)
        {
            gameObject.AddField("ftue", PSUtil.ConvertStringHashsetToString(ftueSeenList, "|"));
        }
        gameObject.AddField("iaqiu", isAlternateQuestInUse.ToString());
        gameObject.AddField("ip", isPayer.ToString());
        // The free-text about field passes through Util.SanitizeStringData before being added.
        gameObject.AddField("ab", Util.SanitizeStringData(about));
        // Packed as "wins$losses", so 5 wins and 3 losses give "5$3".
        gameObject.AddField("ocwl", openChallengeWinCount.ToString() + "$" + openChallengeLossCount.ToString());
        gameObject.AddField("awsl", PSUtil.ConvertFloatListToString(averageWordScoreList, ","));
        gameObject.AddField("agsl", PSUtil.ConvertFloatListToString(averageGameScoreList, ","));
        gameObject.AddField("acmb", daysCombinedInList.ToString() + "$" + currentDaysCombined.ToString() + "$" + lastAverageUpdatedTime.ToString());
        // Five '$'-separated values in fixed order: the four bonus-tile percentages (DL, DW, TL,
        // TW), then the completed-game count.
        gameObject.AddField("btu", dlPercentageUsed.ToString() + "$" + dwPercentageUsed.ToString() + "$" + tlPercentageUsed.ToString() + "$" + twPercentageUsed.ToString() + "$" + completedGamesForBonusTiles.ToString());
        gameObject.AddField("mgwc", miniGameWinCount.ToString());
        gameObject.AddField("mglc", miniGameLossCount.ToString());
        gameObject.AddField("tcmgs", totalCompletedMiniGameScore.ToString());
        gameObject.AddField("tcmgc", totalCompletedMiniGameCount.ToString());
        gameObject.AddField("tmws", totalMiniGameWordScore.ToString());
        gameObject.AddField("tmwp", totalMiniGameWordsPlayed.ToString());
        gameObject.AddField("hms", highestMiniGameScore.ToString());
        gameObject.AddField("lbs", leaderboardScore.ToString());
        gameObject.AddField("bc", boosterCount.ToString());
        gameObject.AddField("bbs", berserkBoostedScore.ToString());
        gameObject.AddField("lbsu", lastBerserkScoreUpdateTs.ToString());
        gameObject.AddField("lbsns", lastBerserkStartNotifShownTs.ToString());
        gameObject.AddField("lbens", lastBerserkEndNotifShownTs.ToString());
        gameObject.AddField("lbcbid", leaderboadCurrentBucketId);
        gameObject.AddField("lbnbid", leaderboardNextBucketId);
        gameObject.AddField("lcei", leaderboardCurrentEventId.ToString());
        gameObject.AddField("lrc", leaderboardRewardClaimed.ToString());

        gameObject.AddField("mpdl", movesPlayedPerDayList);
        gameObject.AddField("msdl", moveScoresPerDayList);
        gameObject.AddField("fbcrc", fbConnectRewardCollected.ToString());

        gameObject.AddField("referrer", referrer.ToString());
        gameObject.AddField("mpl", PSUtil.ConvertStringListToString(mutedPlayers.ToList(), ","));

        // The install-reward field is only present while the reward experiment is on.
        if (PSPNProfileOptimization.IsRewardExperimentOn())
        {
            gameObject.AddField("pspngir", PSPNProfileOptimization.GetPSPNInstallGameDataString());
        }

        gameObject.AddField("ijbg", isJoiningBonusGiven.ToString());
        gameObject.AddField("iftu", isFreeTrialUsed.ToString());
        gameObject.AddField("isub", isSubscriber.ToString());
        gameObject.AddField("subet", subscriptionEndTime.ToString());
        gameObject.AddField("lspcd", lastSubPowerupClaimDate);
        gameObject.AddField("spt", subscriptionPurchaseTime.ToString());

        // The DailyLoginRewardsManager singleton is dereferenced without a null check.
        gameObject.AddField("dlrcd", DailyLoginRewardsManager.Instance.CalenderDays.ToString());
        gameObject.AddField("dlrlcts", DailyLoginRewardsManager.Instance.LastDailyLoginRewardClaimTimeStamp.ToString());
        gameObject.AddField("dlrcst", DailyLoginRewardsManager.Instance.LoginRewardsCalenderStartTimeStamp.ToString());

        gameObject.AddField("dd", dauDays.ToString());
        gameObject.AddField("ludd", lastUpdatedDauDate);
        gameObject.AddField("afdet", adFreeDaysEndTimestamp.ToString());
        gameObject.AddField("isc", isScammer.ToString());
        gameObject.AddField("crc", charityRewardClaimed.ToString());

        // LevelProgressionManager appends its own fields to the same object last, just before it
        // is returned.
        LevelProgressionManager.SaveGameDataFields(gameObject);
        return gameObject;
    }

    /// <summary>
    /// Asks the server to find an earlier account that used this device's advertiser id.
    /// </summary>
    public static void CheckForExistingUsers()
    {
        var advId = PSUtil.getAdvertiserId();

        // Without an advertiser id there is nothing to look up, so it goes straight to a normal
        // UserWrapper sync.
        if (string.IsNullOrEmpty(advId))
        {
            UserWrapper.syncToServer();
            return;
        }

        var findOldUserRequest = new JSONObject();
        findOldUserRequest.AddField("adid", advId);

        var data = new JSONObject();
        data.AddField("d", findOldUserRequest);
        data.AddField("c", "game");
        data.AddField("a", "findOldUser");

        var conn = ConnectionWrapper.Conn;
        // No callback is passed here, so the reply is not handled by this method.
        conn.SendRequest(Constants.GAME_SERVER, data, null, true);
    }

    /// <summary>
    /// Clears local game and profile state, then forces a save. Force skips the timing guards but
    /// not the empty sync id or locked-account check.
    /// </summary>
    public static void SyncAdditionalUser()
    {
        Reset();
        ResetProfileParameters();
        syncToServer(true);
    }

    public static void syncToServer(bool force = false)
    {
        // Refuses to sync without a sync id or while the account is locked, even when force is
        // true.
        if (UserWrapper.SyncId == "" || CCPAv3.StaticIsAccountLocked)
        {
            Debug.LogWarning("Cannot sync to server with empty refid");
            return;
        }

        // A non-forced call stops here when PSUtil.passesBasicSyncChecks rejects the last start
        // time with limit 30.
        if (!PSUtil.passesBasicSyncChecks(lastSyncGameStart, 30) && !force)
            return;

        // Drops a non-forced call while an earlier sync is still flagged and started less than 20
        // GetCurrentTimestamp units ago. A start at 1000 blocks a call at 1015 but not one at
        // 1025.
        if (!force && syncInProgress && (PSUtil.GetCurrentTimestamp() - lastSyncGameStart < 20))
        {
            return;
        }

        // Reaching here with a sync still flagged means it was forced or has gone stale, so cash
        // values are checked first.
        if (syncInProgress)
            CheckAndForceUpdateCashValues("sync");

        // Pending server data is consumed and cleared before anything is uploaded. If
        // consumeServerJson reports success, no save is sent this round.
        if (gameData)
        {
            var consumed = consumeServerJson(gameData);
            gameData = null;
            if (consumed)
            {
                return;
            }
        }

        // The flag and start time are set before the payload is built, so calls arriving inside
        // the window are dropped by the check above.
        syncInProgress = true;
        lastSyncGameStart = PSUtil.GetCurrentTimestamp();

        // Runs before GetGameObject so the "dd" and "ludd" fields reflect the updated values.
        UpdateDauDays();

        var gameObject = GetGameObject();
        // The app version and IP address are added only to save requests, not to GetGameObject's
        // output.
        gameObject.AddField("cbv", Application.version);
        gameObject.AddField("ipAddr", Util.GetIpAddress());

        var mainObj = new JSONObject();
        mainObj.AddField("d", gameObject);
        mainObj.AddField("c", "game");
        mainObj.AddField("a", "save");
        var conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, mainObj, false, null, true);
    }

    /// <summary>
    /// Sends a nudge push to an opponent at most once per id held in nudgedPlayers. A repeat only
    /// shows the "recentNudge" notice and tracks "not_sent".
    /// </summary>
    public static void Nudge(string oppRefId, MultiPlayerGame mpGame, GameObject panel = null, UIController.callback playNudgeAnimation = null, bool isInGame = false)
    {
        SoundController.data.playTap();
        if (nudgedPlayers.Contains(oppRefId))
        {
            UIController.instance.ShowInPlayNotif(oppRefId, "recentNudge");
            if (panel != null)
            {
                panel.GetComponent<TheirMovePanel>().updateNudgeStatus();
            }
            Track.TrackCounter("push", "not_sent", "in_game", "nudge", "player", "text");
        }
        else
        {
            // With no connection it returns before the id is recorded, so the nudge can be tried
            // again later.
            if (!UIController.instance.CheckForInternet(false))
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
                return;
            }
            // In-game nudges are tracked against the game id and refresh the their-move panels.
            // Nudges from the main list are tracked with the friend type instead.
            if (isInGame)
            {
                Track.TrackCounter("game", mpGame.GameIdForTracking, "nudge", "", "", "", oppRefId);
                if (MpGameList.instance != null)
                {
                    MpGameList.instance.updateNudgeButtonForTheirMovePanels(oppRefId);
                }
            }
            else
            {
                Track.TrackCounter("main", "play", "their_move", "nudge", "", FriendsDataManager.TypeOfFriend(oppRefId), oppRefId);
            }

            // The id is recorded before the push check, so it counts as nudged even when no push
            // is sent.
            nudgedPlayers.Add(oppRefId);

            // Ids containing "%BOT%" and players who have blocked this user get no push, but
            // tracking and the animation still run.
            if (!oppRefId.Contains("%BOT%") && !blockedByRefids.Contains(oppRefId))
            {
                PushNotifNudge(oppRefId, Name + " nudged you! Play your turn", mpGame.GameId, Name, panel);
            }
            if (playNudgeAnimation != null)
            {
                playNudgeAnimation();
            }
        }
    }

    /// <summary>
    /// Shows the same feedback as a repeated nudge without sending anything.
    /// </summary>
    public static void DisabledNudge(string refId)
    {
        UIController.instance.ShowInPlayNotif(refId, "recentNudge");
        Track.TrackCounter("push", "not_sent", "in_game", "nudge", "player", "text");
    }

    /// <summary>
    /// Sends a chat push to one recipient at most once every 600000 ms (ten minutes).
    /// </summary>
    public static void SendNotifForMessage(string refid, string message)
    {
        if (message == "" || message == null)
            return;
        var now = PSUtil.GetCurrentTimestampInMs();
        // The stored time only changes when a notification actually goes out. With the last send
        // at 1,000,000 ms, a message at 1,300,000 is suppressed and one at 1,700,000 is sent and
        // recorded.
        if (lastMessageNotif.ContainsKey(refid))
        {
            var last = lastMessageNotif[refid];
            if (now - last < 600000)
            {
                return;
            }
            else
            {
                lastMessageNotif[refid] = now;
            }
        }
        else
        {
            lastMessageNotif.Add(refid, now);
        }

        string coolMessage = message;
        // Prefixes the sender's name, or "Opponent" when the name is empty or null.
        if (Name != "" && Name != null)
        {
            coolMessage = Name + " : " + message;
        }
        else
        {
            coolMessage = "Opponent : " + message;
        }
        ChatPushNotif(refid, coolMessage);
    }

    /// <summary>
    /// Uses the SendRequest overload that takes the action and category as arguments. The sender's
    /// name, Facebook id and picture id let the recipient see who wrote.
    /// </summary>
    public static void ChatPushNotif(string localRefId, string message)
    {
        var data = new JSONObject();
        data.AddField("push_refid", localRefId);
        data.AddField("message", message);
        data.AddField("oppName", Name);
        data.AddField("oppFbId", UserWrapper.FbId);
        data.AddField("oppPicId", ProfilePic.ToString());
        var conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, "chatPushNotif", "game", data, true, true);
    }

    public static void PushNotifNudge(string localRefId, string message, string gameId, string name, GameObject panel = null)
    {
        var data = new JSONObject();
        // The nudge data carries this user's own sync id, not the recipient's. It is stringified
        // into the "data" field alongside version "10".
        var message_data = GetNudgeData(UserWrapper.SyncId, gameId, name);
        data.AddField("push_refid", localRefId);
        data.AddField("message", message);
        data.AddField("version", "10");
        data.AddField("data", PSUtil.StringifyInnerJson(message_data));
        var conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, "nudge", "game", data, true, true);
    }

    /// <summary>
    /// refId and name describe the sender of the nudge. "cli" carries the tracking client value as
    /// a string.
    /// </summary>
    public static JSONObject GetNudgeData(string refId, string gameId, string name)
    {
        var nObj = new JSONObject();
        nObj.AddField("gameId", gameId);
        nObj.AddField("refId", refId);
        nObj.AddField("oppName", name);
        nObj.AddField("oppFbId", UserWrapper.FbId);
        nObj.AddField("oppPicId", ProfilePic.ToString());
        nObj.AddField("cli", PSUtil.GetTrackingClient().ToString());
        return nObj;
    }

    /// <summary>
    /// Always loads the cached random players first. It only requests a fresh list when more than
    /// 3600 has passed since lastRandomPlayerSync, or when forced. A last sync at 10,000 and now
    /// 13,700 gives 3700, so a request is sent.
    /// </summary>
    public static void GetBestMatchPlayers(bool force = false)
    {
        RandomPlayersDataManager.LoadRandomPlayersFromLocal();
        long ts = PSUtil.GetCurrentTimestamp();
        if ((ts - lastRandomPlayerSync > 3600) | force)
        {
            var request2 = new JSONObject();
            var userObj = new JSONObject();
            userObj = UserWrapper.GetUserInfo(userObj);
            userObj.AddField("co", country);
            // The sender's country and average word score go with the request.
            userObj.AddField("aws", GetAverageWordScore().ToString());
            request2.AddField("c", "game");
            request2.AddField("a", "randomPlayers5");
            request2.AddField("d", userObj);
            var conn = ConnectionWrapper.Conn;
            conn.SendRequest(Constants.GAME_SERVER, request2, false, null, true);
            // Only randomSyncStart is updated here; lastRandomPlayerSync is left unchanged by this
            // method.
            randomSyncStart = ts;
        }
    }
}
