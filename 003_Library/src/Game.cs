using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public static partial class Game {

    #region events
    /// <summary>
    /// Invoked once the saved profile has finished loading; see GameLoaded.
    /// </summary>
    public static GameDataLoadedDelegate GameDataLoadedAction;
    /// <summary>
    /// The null check lets this run safely when nothing has subscribed yet.
    /// </summary>
    static void RaiseGameDataLoaded() {
        if (GameDataLoadedAction != null) {
            GameDataLoadedAction();
        }
    }
    #endregion

    /// <summary>
    /// Zero-based alphabet positions (A = 0), so J = 9 and Z = 25.
    /// </summary>
    const int LETTER_ID_J = 9;
    const int LETTER_ID_Q = 16;
    const int LETTER_ID_X = 23;
    const int LETTER_ID_Z = 25;

    /// <summary>
    /// Ids for the premium board squares: double letter, triple letter, double word and triple
    /// word.
    /// </summary>
    const int TILE_ID_DL = 0;
    const int TILE_ID_TL = 1;
    const int TILE_ID_DW = 2;
    const int TILE_ID_TW = 3;

    private const string BEST_MATCH_URL = "https://www.wordgame.example/misc_web_server/wordwars/randomPlayers/production/";
    private const string FILE_TIER_1_LIST = "tier1Random.info";
    private const string FILE_GLOBAL_LIST = "globalRandom.info";

    private static long serverTime;
    private static long rateTimer = 0;
    private static long lastLaunchTime;
    private static long currentLaunchTime;

    private static int daysSinceInstall;
    /// <summary>
    /// Set by almost every setter below so the profile gets synced. Setters that leave it untouched
    /// do not, by themselves, get their change synced.
    /// </summary>
    public static bool dirtyBit;
    private static bool gameLoaded;
    private static string refId;
    private static string pushId;
    private static int lastSync;
    private static string name;
    private static string created;
    private static long lastRandomPlayerSync;
    private static bool notifyFriends;
    private static string firstName;
    private static string lastName;
    private static string email;
    private static string phoneNumber;
    private static string gender;
    private static string dateOfBirth;
    private static string username;
    private static int totalWordScore;
    private static int totalWordsPlayed;
    private static int highestScore;
    private static int drawValue;
    private static int lossValue;
    private static int winValue;
    private static int bestWordId;
    private static int bestWordScore;
    private static int longestWordId;
    private static int longestWordScore;
    private static int longestWordLength;
    private static int sumAverageWordScore;
    private static List<int> uniqueWordsFormed;
    private static HashSet<string> blockedRefids;
    private static List<string> chatSuggestedRefids;
    private static HashSet<string> blockedByRefids;
    private static bool isChatBlocked;
    private static bool isScammer;
    private static bool adminUnblock;
    private static string questsCompleted;
    private static int currentQuestId;
    private static int currentQuestSubId;
    private static string currentQuestProgress;
    private static string currentQuestInfo;
    private static long rateCoolDownTime;
    private static int sessionCount;
    private static int perDaySessionCount;
    private static bool rateCoolDown;
    private static int oldbuildVersion;
    private static bool rated;
    private static bool lifeTimeCoinSpent;
    private static bool miniPowerupCardSeen;
    private static int randomGameStarts;
    private static int botAnimShown;
    private static string country;

    private static long miniBotGameCooldownTime;
    private static int miniBotGameCreatedCount;

    private static PowerupTypes freePowerupGrantType;
    private static long freePowerupEodTs;
    private static long freePowerupLastViewTs;
    private static bool fbConnectRewardCollected;
    private static int w2eTileRackShownCount;
    private static long w2eTileRackShowCooldownTs;
    private static long w2eTileRackFirstShownTs;
    private static long uniqueWordsLastSync;
    private static long botStatsLastSync;
    private static int lastMoveSeenPersonalBestAt;
    private static int lastMoveSeenBingoAt;
    private static bool seenOneTimeBingo;
    private static bool eligibleForInviteeMysteryBox;
    private static string referrer;
    private static string settingsPanelButtonString;
    private static string instagramPopupDataString;
    private static long lastSeenNotifPermissionPopupTimeStamp;
    private static int lastMoveNotifPermissionPopupSeenAt;
    private static long firstLaunchTime;
    private static int installStateForMultipleLogin;
    private static bool isSubscriber;
    private static bool isJoiningBonusGiven;
    private static bool isFreeTrialUsed;
    private static long subscriptionEndTime;
    private static string lastSubPowerupClaimDate;
    private static long subscriptionPurchaseTime;
    private static long lastSeenIdfaPopup;
    private static int timesSeenIdfaPopup;
    private static bool idfaPseudoPermissionGranted;
    private static bool ccpaOptOutDialogSeen;
    private static long adFreeDaysEndTimestamp;
    private static string lastTenDauDays;
    private static string lastTenDaysMoves;

    private static readonly Dictionary<WowMomentsTypes, float> wowMomentsBackFillTtcMultiplierDictionary;

    public static HashSet<string> nudgedPlayers;
    public static long randomSyncStart;
    public static bool oldUserFound;
    public static JSONObject gameData;
    private static bool loadTried;


    public static bool IsServerTimeSet {
        get;
        set;
    }
    public static bool userSearchInProgress = false;
    private static string wowMomentsStr;
    private static string about;
    /// <summary>
    /// An empty or null value is replaced by the default greeting and stored, so the getter never
    /// returns an empty string.
    /// </summary>
    public static string About {
        get {
            if (String.IsNullOrEmpty(about))
                about = "Hey there! Let's get the battle started!";
            return about;
        }

        set {
            about = value;
            dirtyBit = true;
        }
    }

    private static int openChallengeWinCount = 0;
    public static int OpenChallengeWinCount {
        get {
            return openChallengeWinCount;
        }

        set {
            openChallengeWinCount = value;
            dirtyBit = true;
        }
    }

    private static int openChallengeLossCount = 0;
    public static int OpenChallengeLossCount {
        get {
            return openChallengeLossCount;
        }

        set {
            openChallengeLossCount = value;
            dirtyBit = true;
        }
    }

    private static List<float> averageWordScoreList;
    /// <summary>
    /// When nothing is recorded yet, this returns a new one-item list holding the current overall
    /// average. That list is not stored, so items added to it are lost; assign through the setter
    /// instead.
    /// </summary>
    public static List<float> AverageWordScoreList {
        get {
            if (averageWordScoreList.Count == 0) {
                var tempList = new List<float>();
                tempList.Add(GetAverageWordScoreFloat());
                return tempList;
            } else {
                return averageWordScoreList;
            }
        }

        set {
            averageWordScoreList = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// The getter returns the live list, so changing its items does not set dirtyBit. Only
    /// assigning a new list does.
    /// </summary>
    public static List<int> SessionTurnCountList {
        get {
            return sessionTurnCountList;
        }

        set {
            sessionTurnCountList = value;
            dirtyBit = true;
        }
    }

    private static List<float> averageGameScoreList;
    /// <summary>
    /// Same fallback as AverageWordScoreList: an empty store yields a throwaway list holding the
    /// current average game score.
    /// </summary>
    public static List<float> AverageGameScoreList {
        get {
            if (averageGameScoreList.Count == 0) {
                var tempList = new List<float>();
                tempList.Add(GetAverageGameScoreFloat());
                return tempList;
            } else {
                return averageGameScoreList;
            }
        }

        set {
            averageGameScoreList = value;
            dirtyBit = true;
        }
    }

    private static int dlPercentageUsed;
    private static int dwPercentageUsed;
    private static int tlPercentageUsed;
    private static int twPercentageUsed;
    private static int completedGamesForBonusTiles;

    private static string pspnGamesInstalled;
    public static string PspnGamesInstalled {
        get {
            return pspnGamesInstalled;
        }

        set {
            pspnGamesInstalled = value;
            dirtyBit = true;
        }
    }

    private static int daysCombinedInList;
    private static int currentDaysCombined;
    private static long lastAverageUpdatedTime;


    private static int miniGameWinCount = 0;
    private static int miniGameLossCount = 0;
    private static int totalCompletedMiniGameScore = 0;
    private static int totalCompletedMiniGameCount = 0;
    private static int totalMiniGameWordScore = 0;
    private static int totalMiniGameWordsPlayed = 0;
    private static int highestMiniGameScore = 0;

    public static bool onlineStatusNotifShown = false;
    private static int leaderboardScore = 0;
    private static int boosterCount = 5;
    private static int berserkBoostedScore = 0;
    private static long lastBerserkScoreUpdateTs = 0;
    private static long lastBerserkStartNotifShownTs = 0;
    private static long lastBerserkEndNotifShownTs = 0;
    private static string leaderboadCurrentBucketId = "";
    private static string leaderboardNextBucketId = "";
    private static int totalMovesPlayedInSevenDays = 0;
    private static int leaderboardCurrentEventId = 0;
    private static bool leaderboardRewardClaimed = false;

    private static List<int> sessionTurnCountList = new List<int>();
    private static HashSet<string> mutedPlayers = new HashSet<string>();
    private static string movesPlayedPerDayList = "";
    private static string moveScoresPerDayList = "";
    private static int movesPlayedToday = 0;
    private static int moveScoresToday = 0;
    private static int lastSyncDay = 0;
    private static string dwPlacedPerDayList = "";
    private static string twPlacedPerDayList = "";
    private static string dlPlacedPerDayList = "";
    private static string tlPlacedPerDayList = "";
    private static int dwPlacedToday = 0;
    private static int twPlacedToday = 0;
    private static int dlPlacedToday = 0;
    private static int tlPlacedToday = 0;


    public static int DaysPassed = 0;

    /// <summary>
    /// This and the other "Today" counters below do not set dirtyBit. Changing them does not, by
    /// itself, mark the profile for syncing.
    /// </summary>
    public static int MovesPlayedToday {
        get {
            return movesPlayedToday;
        }
        set {
            movesPlayedToday = value;
        }
    }
    public static int DwPlacedToday {
        get {
            return dwPlacedToday;
        }
        set {
            dwPlacedToday = value;
        }
    }

    public static int TwPlacedToday {
        get {
            return twPlacedToday;
        }
        set {
            twPlacedToday = value;
        }
    }

    public static int DlPlacedToday {
        get {
            return dlPlacedToday;
        }
        set {
            dlPlacedToday = value;
        }
    }

    public static int TlPlacedToday {
        get {
            return tlPlacedToday;
        }
        set {
            tlPlacedToday = value;
        }
    }
    /// <summary>
    /// Read-only reference to the live set. Adding or removing entries does not set dirtyBit.
    /// </summary>
    public static HashSet<string> MutedPlayers {
        get {
            return mutedPlayers;
        }
    }

    public static int MoveScoresToday {
        get {
            return moveScoresToday;
        }
        set {
            moveScoresToday = value;
        }
    }
    /// <summary>
    /// Call on every accept
    /// </summary>
    public static void RecordAccept() {
        ClassifierDataTracking.UpdateNewGameAccepts(1);
        // Capped at 10: once an add brings the list to 10, the oldest entry is dropped, so at most
        // 9 entries remain between calls.
        historicalAcceptRejectList.Add(1);
        if (historicalAcceptRejectList.Count == 10)
            historicalAcceptRejectList.RemoveAt(0);
        CheckForSurfacingCoolDown();

        dirtyBit = true;
    }

    /// <summary>
    /// Mirror of RecordAccept. A decline is stored as -1.
    /// </summary>
    public static void RecordDecline() {
        ClassifierDataTracking.UpdateNewGameDeclines(1);
        historicalAcceptRejectList.Add(-1);
        if (historicalAcceptRejectList.Count == 10)
            historicalAcceptRejectList.RemoveAt(0);
        CheckForSurfacingCoolDown();

        dirtyBit = true;
    }

    /// <summary>
    /// The denominator is always 10. acceptCount starts at 10 and loses one per decline, so
    /// declineCount + acceptCount stays 10, and accept entries only matter by taking up slots.
    /// Example: 3 declines in the history give 3 / 10 = 0.3. An empty history gives 0.
    /// </summary>
    public static float GetDeclinePercentage() {
        // May trim the history first. That method calls back into this one while coolDown is set.
        CheckAndTriggerCoolDown();

        int declineCount = 0;
        int acceptCount = 10;
        foreach (int val in historicalAcceptRejectList) {
            if (val == -1) {
                declineCount++;
                acceptCount--;
            }
        }

        var percentage = (float)declineCount / (float)(declineCount + acceptCount);

        return percentage;
    }

    /// <summary>
    /// Returns false straight away while a cooldown is already active. It returns true only on the
    /// call that starts one, when the decline share goes above Runtime.DeclinePercentageBenchmark.
    /// </summary>
    public static bool CheckForSurfacingCoolDown() {
        if (coolDown) {
            return false;
        }
        var declinePercentage = GetDeclinePercentage();
        if (declinePercentage > Runtime.DeclinePercentageBenchmark) {
            coolDown = true;
            // Marks the start of the cooldown. CheckAndTriggerCoolDown measures elapsed time from
            // this value.
            coolDownStart = PSUtil.GetCurrentTimestamp();
        }
        return coolDown;
    }

    /// <summary>
    /// While cooldown is active and the stored start differs from now by more than 259200, the
    /// oldest history entries are dropped until the decline share is 0.5 or lower. Removing a -1
    /// lowers the share, while removing a +1 leaves it unchanged, so several entries may go.
    /// </summary>
    public static void CheckAndTriggerCoolDown() {
        if (coolDown) {
            if (coolDownStart - PSUtil.GetCurrentTimestamp() > 259200L) {
                var declinePercentage = GetDeclinePercentage();
                while (declinePercentage > 0.5f) {
                    historicalAcceptRejectList.RemoveAt(0);
                    declinePercentage = GetDeclinePercentage();
                }
            }
        }
    }

    private static int sessionTurnCount;
    public static int SessionTurnCount {
        get {
            return sessionTurnCount;
        }

        set {
            sessionTurnCount = value;
        }
    }

    private static int totalTurnCount = 0;
    public static int TotalTurnCount {
        get {
            return totalTurnCount;
        }

        set {
            // Best-match reordering only happens when the old count is exactly 10, 20 or 50 and
            // the new value is larger.
            var shouldReorderBestMatch = false;
            if (!(totalTurnCount != 10 && totalTurnCount != 20) || totalTurnCount == 50) {
                if (value > totalTurnCount) {
                    shouldReorderBestMatch = true;
                }
            }


            // Assigned before the event and the reorder, so both see the new count.
            totalTurnCount = value;

            GameEvents.RaiseOnMovePlayed();

            if (shouldReorderBestMatch && totalTurnCount > 0) {
                // Rebuilds the best-match list from the players most recently fetched from the
                // server, so suggestions can change at these move milestones.
                BestMatchScroll.BestMatchList = RandomPlayersDataManager.MakeBestMatchListNew(UIController.instance.randomPlayersFromServer);
            }
            // On the first move, the word strength meter state is set to 1 once. The CHANGED key
            // stops it from running again. GetInt returns 0 for a missing key, so both branches
            // behave the same.
            if (value >= 1 && !PlayerPrefs.HasKey("WORD_STRENGTH_METER_STATE_CHANGED")) {

                if (!PlayerPrefs.HasKey("WORD_STRENGTH_METER_STATE")) {
                    if (PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE") == 0) {
                        PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE", 1);
                        PlayerPrefs.Save();
                        PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE_CHANGED", 0);
                        PlayerPrefs.Save();

                    }
                } else {

                    if (PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE") == 0) {
                        PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE", 1);
                        PlayerPrefs.Save();
                        PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE_CHANGED", 0);
                        PlayerPrefs.Save();

                    }
                }
            }

            // Unlocking response-time training only runs after the profile has loaded. The FTUE
            // check runs on every change.
            if (gameLoaded) {
                ResponseTimeTraining.instance.CheckAndUnlockResponseTimeTraining();
            }
            ResponseTimeTraining.instance.CheckForFtue();
            dirtyBit = true;
        }
    }


    private static int profilePic;
    public static int ProfilePic {
        get {
            return profilePic;
        }
        set {
            profilePic = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Each new upload uses a new numbered file name. Example: with profilePic 3, the next name is
    /// "&lt;SyncId&gt;_4.jpg".
    /// </summary>
    public static int GetNextProfilePicId() {

        return profilePic + 1;
    }

    public static string GetNextProfilePicName() {
        var nextPicId = GetNextProfilePicId();
        // The name is built from UserWrapper.SyncId, so that id must be set before an upload name
        // is requested.
        return UserWrapper.SyncId + "_" + nextPicId.ToString() + ".jpg";
    }

    public static string GetCurrentProfilePicName() {
        return UserWrapper.SyncId + "_" + profilePic.ToString() + ".jpg";
    }

    private static string localProfilePicPath;

    public static string LocalProfilePicPath {
        get {
            return localProfilePicPath;
        }
        set {
            dirtyBit = true;
            localProfilePicPath = value;
        }
    }

    private static bool uploadPhoto;
    public static bool UploadPhoto {
        get {
            return uploadPhoto;
        }
        set {
            dirtyBit = true;
            uploadPhoto = value;
        }
    }
    public static bool uploadPhotoInProgress = false;

    public static int TotalCompletedGameCount {
        get {
            return totalCompletedGameCount;
        }
        set {
            totalCompletedGameCount = value;
            dirtyBit = true;
        }
    }

    public static int CurrentWinStreak {
        get {
            return currentWinStreak;
        }
        set {
            currentWinStreak = value;
            dirtyBit = true;
        }
    }

    public static int BestWinStreak {
        get {
            return bestWinStreak;
        }
        set {
            bestWinStreak = value;
            dirtyBit = true;
        }
    }

    public static int HighestWinMargin {
        get {
            return highestWinMargin;
        }
        set {
            highestWinMargin = value;
            dirtyBit = true;
        }
    }

    public static int SumTotalCompletedGameScore {
        get {
            return sumTotalCompletedGameScore;
        }
        set {
            sumTotalCompletedGameScore = value;
            dirtyBit = true;
        }
    }

    public static int FbPopupMoveIndex {
        get {
            return fbPopupMoveIndex;
        }
        set {
            fbPopupMoveIndex = value;
            dirtyBit = true;
        }
    }

    public static long PrevFbPopupTime {
        get {
            return prevFbPopupTime;
        }
        set {
            prevFbPopupTime = value;
            dirtyBit = true;
        }
    }

    public static long PrevSMGPopupTime {
        get {
            return prevSMGPopupTime;
        }
        set {
            prevSMGPopupTime = value;
            dirtyBit = true;
        }
    }

    public static int FbPopupCount {
        get {
            return fbPopupCount;
        }
        set {
            fbPopupCount = value;
            dirtyBit = true;
        }
    }

    public static int ResultPanelViewCount {
        get {
            return resultPanelViewCount;
        }
        set {
            resultPanelViewCount = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Unlike the other view counters, this setter does not set dirtyBit.
    /// </summary>
    public static int InvitePanelViewCount {
        get {
            return invitePanelViewCount;
        }
        set {
            invitePanelViewCount = value;
        }
    }

    public static string Country {
        get {
            return country;
        }
        set {
            country = value;
            dirtyBit = true;
        }
    }

    public static string PushId {
        get {
            return pushId;
        }
        set {
            pushId = value;
            dirtyBit = true;
        }
    }

    public static string Created {
        get {
            return created;
        }
        set {
            created = value;
            dirtyBit = true;
        }
    }

    public static int LastSync {
        get {
            return lastSync;
        }
        set {
            lastSync = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Falls back to UserWrapper.Name when empty and caches the result in the field.
    /// </summary>
    public static string Name {
        get {
            if (string.IsNullOrEmpty(name)) {
                name = UserWrapper.Name;
            }
            return name;
        }
        set {
            // Trim throws on null. A value that is empty after trimming is ignored, leaving the
            // name, first/last split and dirtyBit unchanged.
            value = value.Trim();
            if (!string.IsNullOrEmpty(value)) {
                name = value;
                // Keeps FirstName and LastName in step with the full name.
                SetFirstAndLastName(name);
                dirtyBit = true;
            }
        }
    }

    public static string Username {
        get {
            return username;
        }
    }

    public static bool NotifyFriends {
        get {
            return notifyFriends;
        }
        set {
            notifyFriends = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Every win, loss or draw assignment marks the data dirty and then runs the game-complete
    /// checks. They run on each assignment, even if the value did not change.
    /// </summary>
    public static int DrawValue {
        get {
            return drawValue;
        }
        set {
            drawValue = value;
            dirtyBit = true;
            CheckAndFireGameCompleteEvents();
        }
    }

    /// <summary>
    /// Draws are measured against all results. Example: 2 draws, 5 wins, 3 losses give 20%. With no
    /// results it returns 0.
    /// </summary>
    public static float DrawPercentage {
        get {
            if (DrawValue + LossValue + WinValue > 0) {
                return (float)DrawValue / (float)(WinValue + DrawValue + LossValue) * 100f;
            } else {
                return 0f;
            }
        }
    }

    public static int HighestScore {
        get {
            return highestScore;
        }
        set {
            highestScore = value;
            dirtyBit = true;
        }
    }

    public static int LossValue {
        get {
            return lossValue;
        }
        set {
            lossValue = value;
            dirtyBit = true;
            CheckAndFireGameCompleteEvents();
        }
    }

    /// <summary>
    /// Draws are left out here. Example: 6 wins and 2 losses give 25% losses and 75% wins, even if
    /// draws were also played.
    /// </summary>
    public static float LossPercentage {
        get {
            if (LossValue + WinValue > 0) {
                return (float)LossValue / (float)(WinValue + LossValue) * 100f;
            } else {
                return 0f;
            }
        }
    }

    public static int WinValue {
        get {
            return winValue;
        }
        set {
            winValue = value;
            dirtyBit = true;
            CheckAndFireGameCompleteEvents();
        }
    }

    public static float WinPercentage {
        get {
            if (LossValue + WinValue > 0) {
                return (float)WinValue / (float)(WinValue + LossValue) * 100f;
            } else {
                return 0f;
            }
        }
    }

    public static int TotalWordsPlayed {
        get {
            return totalWordsPlayed;
        }
        set {
            totalWordsPlayed = value;
            dirtyBit = true;
        }
    }

    public static int TotalWordScore {
        get {
            return totalWordScore;
        }
        set {
            totalWordScore = value;
            dirtyBit = true;
        }
    }

    public static int BestWordId {
        get {
            return bestWordId;
        }
        set {
            bestWordId = value;
            dirtyBit = true;
        }
    }

    public static int BestWordScore {
        get {
            return bestWordScore;
        }
        set {
            bestWordScore = value;
            dirtyBit = true;
        }
    }

    public static int LongestWordId {
        get {
            return longestWordId;
        }
        set {
            longestWordId = value;
            dirtyBit = true;
        }
    }

    public static int LongestWordScore {
        get {
            return longestWordScore;
        }
        set {
            longestWordScore = value;
            dirtyBit = true;
        }
    }

    public static int LongestWordLength {
        get {
            return longestWordLength;
        }
        set {
            longestWordLength = value;
            dirtyBit = true;
        }
    }

    public static List<int> UniqueWordsFormed {
        get {
            return uniqueWordsFormed;
        }
    }

    public static HashSet<string> BlockedRefids {
        get {
            return blockedRefids;
        }
    }

    public static HashSet<string> BlockedByRefids {
        get {
            return blockedByRefids;
        }
        set {
            blockedByRefids = value;
            dirtyBit = true;
        }
    }

    public static bool IsChatBlocked {
        get => isChatBlocked;
    }

    public static bool IsScammer {
        get => isScammer;
        set {
            isScammer = value;
            dirtyBit = true;
        }
    }

    public static bool AdminUnblock {
        get {
            return adminUnblock;
        }
        set {
            adminUnblock = value;
            dirtyBit = true;
        }
    }

    public static List<string> ChatSuggestedRefids {
        get {
            return chatSuggestedRefids;
        }
    }

    public static int SumAvgWordScore {
        get {
            return sumAverageWordScore;
        }
        set {
            sumAverageWordScore = value;
            dirtyBit = true;
        }
    }

    public static long LastLaunchTime {
        get {
            return lastLaunchTime;
        }
        set {
            lastLaunchTime = value;
            dirtyBit = true;
        }
    }

    public static long CurrentLaunchTime {
        get {
            return currentLaunchTime;
        }
        set {
            currentLaunchTime = value;
            dirtyBit = true;
        }
    }

    public static int SessionCount {
        get {
            return sessionCount;
        }
        set {
            sessionCount = value;
            dirtyBit = true;
        }
    }

    public static int PerDaySessionCount {
        get {
            return perDaySessionCount;
        }
        set {
            perDaySessionCount = value;
            dirtyBit = true;
        }
    }

    public static bool RateCoolDown {
        get {
            return rateCoolDown;
        }
        set {
            rateCoolDown = value;
            dirtyBit = true;
        }
    }

    public static long RateCoolDownTime {
        get {
            return rateCoolDownTime;
        }
        set {
            rateCoolDownTime = value;
            dirtyBit = true;
        }
    }

    public static int OldbuildVersion {
        get {
            return oldbuildVersion;
        }
        set {
            oldbuildVersion = value;
            dirtyBit = true;
        }
    }

    public static bool Rated {
        get {
            return rated;
        }
        set {
            rated = value;
            dirtyBit = true;
        }
    }

    public static bool LifetimeCoinSpent {
        get {
            return lifeTimeCoinSpent;
        }
        set {
            lifeTimeCoinSpent = value;
            dirtyBit = true;
        }
    }

    public static bool MiniPowerupCardSeen {
        get {
            return miniPowerupCardSeen;
        }
        set {
            miniPowerupCardSeen = value;
            dirtyBit = true;
        }
    }

    public static int RandomGameStarts {
        get {
            return randomGameStarts;
        }
        set {
            randomGameStarts = value;
            dirtyBit = true;
        }
    }

    public static long RateTimer {
        get {
            return rateTimer;
        }
        set {
            rateTimer = value;
            dirtyBit = true;
        }
    }

    public static int BotAnimShown {
        get {
            return botAnimShown;
        }
        set {
            botAnimShown = value;
            dirtyBit = true;
        }
    }

    public static string QuestsCompleted {
        get {
            return questsCompleted;
        }
        set {
            questsCompleted = value;
            dirtyBit = true;
        }
    }

    public static int CurrentQuestId {
        get {
            return currentQuestId;
        }
        set {
            currentQuestId = value;
            dirtyBit = true;
        }
    }

    public static int CurrentQuestSubId {
        get {
            return currentQuestSubId;
        }
        set {
            currentQuestSubId = value;
            dirtyBit = true;
        }
    }

    public static string CurrentQuestProgress {
        get {
            return currentQuestProgress;
        }
        set {
            currentQuestProgress = value;
            dirtyBit = true;
        }
    }

    public static string CurrentQuestInfo {
        get {
            return currentQuestInfo;
        }
        set {
            currentQuestInfo = value;
            dirtyBit = true;
        }
    }

    public static int QuestNotifFlag {
        get {
            return questNotifFlag;
        }
        set {
            questNotifFlag = value;
            dirtyBit = true;
        }
    }

    public static string FirstName {
        get {
            return firstName;
        }
        set {
            // Trim throws on null, so callers must pass a string. The same applies to LastName.
            firstName = value.Trim();
            dirtyBit = true;
        }
    }

    public static string LastName {
        get {
            return lastName;
        }
        set {
            lastName = value.Trim();
            dirtyBit = true;
        }
    }

    public static string Email {
        get {
            return email;
        }
        set {
            email = value;
            dirtyBit = true;
        }
    }

    public static string PhoneNumber {
        get {
            return phoneNumber;
        }
        set {
            phoneNumber = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// The first letter is upper-cased and the rest kept as is: "male" becomes "Male". Empty input
    /// is stored unchanged. Null throws on Length.
    /// </summary>
    public static string Gender {
        get {
            return gender;
        }
        set {
            gender = value;
            if (value.Length > 0) {
                gender = value.First().ToString().ToUpper() + value.Substring(1);
            }
            dirtyBit = true;
        }
    }

    private static int questNotifFlag;
    private static int resultPanelViewCount;
    private static int invitePanelViewCount;
    /// <summary>
    /// Rolling history of +1 (accept) and -1 (decline) used for the decline cooldown.
    /// </summary>
    private static List<int> historicalAcceptRejectList;


    private static bool coolDown;
    private static long coolDownStart;
    private static int oldLastSync;
    private static int totalCompletedGameCount;
    private static int currentWinStreak;
    private static int bestWinStreak;
    private static int highestWinMargin;
    private static int sumTotalCompletedGameScore;
    private static int totalGamesCreated;
    private static long lastPauseTime;
    private static string botNudgeGameId;
    private static long botNudgeTime;
    private static long botChatMpGameTriggerTime;
    private static long botChtaMpGameLastPlayedTime;
    private static string botChatMpGameGid;
    private static string latestMovesPlayedScores;
    private static int botGamesCreated;

    private static int fbPopupMoveIndex;
    private static long prevFbPopupTime;
    private static int fbPopupCount;
    private static long prevSMGPopupTime;
    private static long prevCreateBroadcastPopupTime;
    private static long prevBroadcastSMGPopupTime;
    private static bool questUpdateInProgress;

    /// <summary>
    /// The wow-moment counters share one '$'-separated string: index 0 is 30+ bingos, 1 is 50+, 2
    /// is seven tiles and 3 is 100+. Example: "4$2$1$0". A backing field below 0 means "not parsed
    /// yet".
    /// </summary>
    public static int WowThirtyPlusBingos {
        get
        {
            var _30PlusBingos = 0;
            // A comma-separated string is converted to the '$' form before parsing.
            if (wowMomentsStr.Contains(','))

            {
                wowMomentsStr = WowMomentStringBuilderConvertToDollar();
            }
            if (_wowThirtyPlusBingos < 0)
            {
                if (!string.IsNullOrEmpty(wowMomentsStr))
                {
                    // TryParse leaves 0 for an unreadable field. The parsed value is cached, so
                    // later reads skip the string.
                    int.TryParse(wowMomentsStr.Split('$')[0], out _30PlusBingos);
                    _wowThirtyPlusBingos = _30PlusBingos;
                }
            }
            else
            {
                _30PlusBingos = _wowThirtyPlusBingos;
            }
            return _30PlusBingos;
        }
        set
        {
            // Every setter rewrites the shared string so the other counters stay in their
            // positions.
            _wowThirtyPlusBingos = value;
            UpdateWowMomentString();
        }
    }

    public static int WowHundredPlusBingo
    {
        get
        {
            var hundredPlusBingos = 0;
            if (wowMomentsStr.Contains(','))
            {
                wowMomentsStr = WowMomentStringBuilderConvertToDollar();
            }
            if (_wowHundredPlusBingo < 0)
            {
                if (!string.IsNullOrEmpty(wowMomentsStr))
                {
                    // Strings with fewer than four fields have no 100+ slot. The counter starts at
                    // 0 and the string is rewritten with it.
                    if (wowMomentsStr.Split('$').Length < 4)
                    {
                        _wowHundredPlusBingo = 0;
                        UpdateWowMomentString();
                    }
                    else
                    {
                        int.TryParse(wowMomentsStr.Split('$')[3], out hundredPlusBingos);
                        _wowHundredPlusBingo = hundredPlusBingos;
                    }

                }
            }
            else
            {
                hundredPlusBingos = _wowHundredPlusBingo;
            }
            return hundredPlusBingos;
        }
        set
        {
            _wowHundredPlusBingo = value;

            UpdateWowMomentString();
        }

    }
    private static int _wowThirtyPlusBingos;
    private static int _wowHundredPlusBingo;

    public static int WowFiftyPlusBingos
    {
        get
        {
            var fiftyPlus = 0;
            if (wowMomentsStr.Contains(','))
            {
                wowMomentsStr = WowMomentStringBuilderConvertToDollar();
            }
            if (_wowFiftyPlusBingos < 0)
            {
                if (!string.IsNullOrEmpty(wowMomentsStr))
                {

                    int.TryParse(wowMomentsStr.Split('$')[1], out fiftyPlus);
                    _wowFiftyPlusBingos = fiftyPlus;
                }
            }
            else
            {
                fiftyPlus = _wowFiftyPlusBingos;
            }
            return fiftyPlus;
        }
        set
        {
            _wowFiftyPlusBingos = value;
            UpdateWowMomentString();
        }
    }
    private static int _wowFiftyPlusBingos;

    public static int WowSevenTiles
    {
        get
        {
            var sevenTiles = 0;
            if (wowMomentsStr.Contains(','))
            {
                wowMomentsStr = WowMomentStringBuilderConvertToDollar();
            }
            if (_wowSevenTilesBingo < 0)
            {
                if (!string.IsNullOrEmpty(wowMomentsStr))
                {
                    int.TryParse(wowMomentsStr.Split('$')[2], out sevenTiles);
                    _wowSevenTilesBingo = sevenTiles;
                }
            }
            else
            {
                sevenTiles = _wowSevenTilesBingo;
            }
            return sevenTiles;
        }
        set
        {
            _wowSevenTilesBingo = value;
            UpdateWowMomentString();
        }
    }
    private static int _wowSevenTilesBingo;

    private static int userCohortId;

    private static int totalTilesUsed;
    private static List<int> wordsPerLength;
    private static int totalTimes7Letters;
    private static int total30Score;
    private static int total50Score;
    private static int total100Score;
    private static int totalJQXZUsed;
    private static string weeklyTotalPointsScored;
    private static string weeklyTotalMovesPlayed;
    private static int currentWeeklyTotalPointsScored;
    private static int currentWeeklyTotalMovesPlayed;
    private static bool isAlternateQuestInUse;



    /// <summary>
    /// Only a change to true raises GameDataLoaded. Setting it to false is silent.
    /// </summary>
    public static bool GameLoaded {
        get => gameLoaded;
        private set
        {
            gameLoaded = value;
            if (gameLoaded)
            {
                RaiseGameDataLoaded();
            }
        }
    }

    private static bool firstSync = false;
    public static bool syncInProgress = false;
    private static long lastSyncGameStart;

    /// <summary>
    /// Neither getter nor setter sets dirtyBit. RecordAccept and RecordDecline do that after
    /// changing the list.
    /// </summary>
    public static List<int> HistoricalAcceptRejectList {
        get {
            return historicalAcceptRejectList;
        }

        set {
            historicalAcceptRejectList = value;
        }
    }

    public static long LastPauseTime {
        get {
            return lastPauseTime;
        }

        set {
            lastPauseTime = value;
            dirtyBit = true;
        }
    }

    public static int OldLastSync {
        get {
            return oldLastSync;
        }
        set {
            oldLastSync = value;
            dirtyBit = true;
        }
    }

    private static Dictionary<string, long> lastMessageNotif = new Dictionary<string, long>();

    private static bool isPayer;


    #region Powerup related stuff
    private static int powerupWordRadarCount;
    private static int powerupSuperSwapCount;
    private static int powerupAllianceCount;

    #endregion

    #region Mystery Box
    private static List<int> mysteryBoxList = new List<int>();
    /// <summary>
    /// With no stored box, a fresh MysteryBox is returned on every read and never kept; it holds no
    /// counts of its own (they are in MysteryBoxList).
    /// </summary>
    public static MysteryBox MysteryBox {
        get {
            if (mysteryBox == null) {
                var tempBox = new MysteryBox();
                return tempBox;
            } else {
                return mysteryBox;
            }
        }
    }

    /// <summary>
    /// An empty store is filled with three zeros and read as such, so a count added to it is kept.
    /// </summary>
    public static List<int> MysteryBoxList {
        get {
            if (mysteryBoxList.Count == 0) {
                var tempList = mysteryBoxList;
                tempList.Add(0);
                tempList.Add(0);
                tempList.Add(0);
                return tempList;
            } else {
                return mysteryBoxList;
            }
        }
        set {
            mysteryBoxList = value;
            dirtyBit = true;
        }
    }

    private static MysteryBox mysteryBox;

    #endregion

    private static string chattedUsersForQuest;
    private static string chattedUsersForQuestCenter;
    private static int totalResponseTimePoints;
    private static int dailyResponseTimePoints;
    private static long startResponseTimeTs;
    private static long endResponseTimeTs;
    private static Dictionary<string, int> botResponseTimeLevelDict;
    private static long lastBotResponseTimeRefreshTs;
    private static int botResponseTimeDaysToRefresh;
    private static int lastPanelViewResponseTimePoints;

    private static double turnCountSinceLastAd;
    private static long timeOfLastAd;

    private static int currentLevel;
    private static int currentLevelProgress;
    private static int nextLevelTarget;


    private static string createdBroadcastId;
    private static long createdBroadcastStartTime;
    private static Dictionary<string, int> blockedRidsSpamOptionMap = new Dictionary<string, int>();

    private static int messageCenterTokensEarned = 20;

    private static HashSet<string> ftueSeenList = new HashSet<string>();



    private static long lastPowerupRewardVideoWatchTime = 0;
    private static long firstCoinsRewardVideoWatchTime = 0;
    private static int coinsRewardVideoWatchCount = 0;


    #region New Account Info Bar stats

    private static long dauDays = 0;
    private static string lastUpdatedDauDate;
    private static string lastDauDays = "";
    #endregion



    #region SmartBot

    private static string soloPlayManagerData;
    private static bool smartBotAlreadySetToSleep;
    private static int smartBotMovesPlayedBeforeSleep;
    private static long smartBotWakeupTime;

    #endregion


    private static bool profileInventorySeen = false;

    #region IDFAV2 experiment
    private static string iosIdfaV2Data;
    private static bool completedAttIdfaV2;
    #endregion

    #region IDFAV3 experiment
    private static string iosIdfaV3Data;
    #endregion

    private static string questCenterAnimationData;

    private static bool charityRewardClaimed;
}
