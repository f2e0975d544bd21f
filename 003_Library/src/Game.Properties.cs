/*
 * Holds player, progress, monetization and social state as static properties on the partial Game
 * class. Most setters store the value and then set the shared dirtyBit flag, so one flag records
 * that some value changed. A few setters store the value without setting it. Some getters derive
 * or lazily cache their result instead of returning a stored field: ServerTime, UserCohortId,
 * WordsPerLength, NextLevelTarget and DaysSinceInstall. The methods at the end count open games
 * from the UIController move lists and update the blocked-user, FTUE and chat-suggestion
 * collections. Those updates act only when the item is new, and most of them then raise a
 * GameEvents notification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;

/// <summary>
/// All game related variables
/// </summary>
public static partial class Game
{
    public static string DateOfBirth
    {
        get => dateOfBirth;
        // Assigning sets dirtyBit even when the new value equals the old one; none of the property
        // setters in this class compare before flagging.
        set
        {
            dateOfBirth = value;
            dirtyBit = true;
        }
    }

    public static long ServerTime
    {
        get
        {
            // While serverTime is still 0, reads fall back to PSUtil's current timestamp; once it
            // is nonzero, reads come from TimeManager.ServerTime rather than from the stored
            // field. Assigning 0 puts the getter back on the fallback.
            if (serverTime == 0)
                return PSUtil.GetCurrentTimestamp();

            return TimeManager.ServerTime;
        }

        set
        {
            dirtyBit = true;
            serverTime = value;
            // The field is stored first and then handed to TimeManager.CheckAndUpdateTime; the
            // getter's switch to TimeManager depends only on this field being nonzero.
            TimeManager.CheckAndUpdateTime(serverTime);
        }
    }
    public static long PrevCreateBroadcastPopupTime { get => prevCreateBroadcastPopupTime;
        set {
            prevCreateBroadcastPopupTime = value;
            dirtyBit = true; } }

    public static long PrevBroadcastSMGPopupTime { get => prevBroadcastSMGPopupTime;
        set {
            prevBroadcastSMGPopupTime = value;
            dirtyBit = true; } }
    /// <summary>
    /// Assignments set dirtyBit before storing the count; nothing waits between the two steps, so
    /// the order has no visible effect here.
    /// </summary>
    public static int TotalGamesCreated
    {
        get
        {
            return totalGamesCreated;
        }

        set
        {
            dirtyBit = true;
            totalGamesCreated = value;
        }
    }

    public static string BotNudgeGameId
    {
        get
        {
            return botNudgeGameId;
        }

        set
        {
            botNudgeGameId = value;
            dirtyBit = true;
        }
    }

    public static long BotNudgeTime
    {
        get => botNudgeTime;
        set
        {
            botNudgeTime = value;
            dirtyBit = true;
        }
    }

    public static long BotChatMpGameTriggerTime
    {
        get => botChatMpGameTriggerTime;
        set
        {
            botChatMpGameTriggerTime = value;
            dirtyBit = true;
        }
    }


    public static long BotChtaMpGameLastPlayedTime
    {
        get => botChtaMpGameLastPlayedTime;
        set
        {
            botChtaMpGameLastPlayedTime = value;
            dirtyBit = true;
        }
    }


    public static string BotChatMpGameGid
    {
        get => botChatMpGameGid;
        set
        {
            botChatMpGameGid = value;
            dirtyBit = true;
        }
    }

    public static string LatestMovesPlayedScores
    {
        get => latestMovesPlayedScores;
        set
        {
            latestMovesPlayedScores = value;
            dirtyBit = true;
        }
    }

    public static int BotGamesCreated
    {
        get => botGamesCreated;
        set
        {
            botGamesCreated = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Unlike most setters here, this one does not set dirtyBit, so a change to this flag alone is
    /// not marked as a change.
    /// </summary>
    public static bool QuestUpdateInProgress
    {
        get => questUpdateInProgress;
        set
        {
            questUpdateInProgress = value;
        }
    }

    public static int UserCohortId
    {
        // The getter never returns userCohortId directly; it calls GetUserInstallDayCohortId on
        // every read, while the setter only writes the field and sets dirtyBit.
        get => GetUserInstallDayCohortId();
        set
        {
            userCohortId = value;
            dirtyBit = true;
        }
    }

    public static int TotalTilesUsed
    {
        get { return totalTilesUsed; }
        // This setter and the statistic setters below it, through CurrentWeeklyTotalPointsScored,
        // assign without setting dirtyBit.
        set { totalTilesUsed = value; }
    }

    public static List<int> WordsPerLength
    {
        get
        {
            // When the stored list is empty, the getter returns a new list of fourteen zeros
            // instead. The inline markers give the mapping: index 0 is word length 2 and index 13
            // is length 15, so length n sits at index n minus 2. For example, a 7-letter word is
            // at index 5.
            if (wordsPerLength.Count == 0)
            {
                List<int> prefilled = new List<int>();
                prefilled.Add(0);//2
                prefilled.Add(0);//3
                prefilled.Add(0);//4
                prefilled.Add(0);//5
                prefilled.Add(0);//6
                prefilled.Add(0);//7
                prefilled.Add(0);//8
                prefilled.Add(0);//9
                prefilled.Add(0);//10
                prefilled.Add(0);//11
                prefilled.Add(0);//12
                prefilled.Add(0);//13
                prefilled.Add(0);//14
                prefilled.Add(0);//15
                return prefilled;
            }
            return wordsPerLength;
        }
        set
        {
            // The setter replaces the whole list; a list with at least one element is then
            // returned as is by the getter.
            wordsPerLength = value;
        }
    }


    public static int TotalTimes7Letters
    {
        get { return totalTimes7Letters; }
        set { totalTimes7Letters = value; }
    }

    public static int Total30Score {
        get => total30Score;
        set => total30Score = value;
    }

    public static int Total50Score {
        get => total50Score;
        set => total50Score = value;
    }

    public static int Total100Score {
        get => total100Score;
        set => total100Score = value;
    }

    public static int TotalJQXZUsed
    {
        get { return totalJQXZUsed; }
        set { totalJQXZUsed = value; }
    }

    public static string WeeklyTotalPointsScored
    {
        get { return weeklyTotalPointsScored; }
        set { weeklyTotalPointsScored = value; }
    }

    public static string WeeklyTotalMovesPlayed
    {
        get { return weeklyTotalMovesPlayed; }
        set { weeklyTotalMovesPlayed = value; }
    }

    public static int CurrentWeeklyTotalMovesPlayed
    {
        get { return currentWeeklyTotalMovesPlayed; }
        set { currentWeeklyTotalMovesPlayed = value; }
    }
    public static int CurrentWeeklyTotalPointsScored
    {
        get { return currentWeeklyTotalPointsScored; }
        set { currentWeeklyTotalPointsScored = value; }
    }
    public static bool IsAlternateQuestInUse { 
        get { return isAlternateQuestInUse; }
        set
        {
            isAlternateQuestInUse = value;
            dirtyBit = true;
        }
    }

    public static bool IsPayer
    {
        get { return isPayer; }
        set
        {
            isPayer = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// AddWordRadarPowerups below changes this count through the setter, so those additions also
    /// set dirtyBit.
    /// </summary>
    public static int PowerupWordRadarCount
    {
        get { return powerupWordRadarCount; }
        set
        {
            powerupWordRadarCount = value;
            dirtyBit = true;
        }
    }

    public static int PowerupSuperSwapCount
    {
        get { return powerupSuperSwapCount; }
        set
        {
            powerupSuperSwapCount = value;
            dirtyBit = true;
        }
    }

    public static int PowerupAllianceCount
    {
        get { return powerupAllianceCount; }
        set
        {
            powerupAllianceCount = value;
            dirtyBit = true;
        }
    }

    public static int TotalResponseTimePoints
    {
        get { return totalResponseTimePoints; }
        set
        {
            totalResponseTimePoints = value;
            dirtyBit = true;
        }
    }

    public static int DailyResponseTimePoints
    {
        get { return dailyResponseTimePoints; }
        set
        {
            dailyResponseTimePoints = value;
            dirtyBit = true;
        }
    }

    public static long StartResponseTimeTs
    {
        get { return startResponseTimeTs; }
        // StartResponseTimeTs is stored without setting dirtyBit, while the matching
        // EndResponseTimeTs setter below does set it.
        set { startResponseTimeTs = value; }
    }

    public static long EndResponseTimeTs
    {
        get { return endResponseTimeTs; }
        set
        {
            endResponseTimeTs = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Only reassigning the dictionary sets dirtyBit; adding or changing entries in the instance
    /// returned by the getter does not.
    /// </summary>
    public static Dictionary<string,int> BotResponseTimeLevelDict
    {
        get { return botResponseTimeLevelDict; }
        set {
            botResponseTimeLevelDict = value;
            dirtyBit = true;
        }
    }

    public static long LastBotResponseTimeRefreshTs
    {
        get { return lastBotResponseTimeRefreshTs; }
        set
        {
            lastBotResponseTimeRefreshTs = value;
            dirtyBit = true;
        }
    }

    public static int BotResponseTimeDaysToRefresh
    {
        get { return botResponseTimeDaysToRefresh; }
        set
        {
            botResponseTimeDaysToRefresh = value;
            dirtyBit = true;
        }
    }

    public static int LastPanelViewResponseTimePoints
    {
        get { return lastPanelViewResponseTimePoints; }
        set
        {
            lastPanelViewResponseTimePoints = value; 
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Held as a double, so the counter can carry fractional values, unlike the int counters around
    /// it.
    /// </summary>
    public static double TurnCountSinceLastAd
    {
        get { return turnCountSinceLastAd; }
        set
        {
            turnCountSinceLastAd = value;
            dirtyBit = true;
        }
    }

    public static long TimeOfLastAd {
        get => timeOfLastAd; 
        set
        {
            timeOfLastAd = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// NextLevelTarget below is derived from currentLevel, but only while its own cached value is
    /// 0.
    /// </summary>
    public static int CurrentLevel
    {
        get { return currentLevel; }
        set
        {
            currentLevel = value;
            dirtyBit = true;
        }
    }

    public static int CurrentLevelProgress
    {
        get { return currentLevelProgress; }
        set
        {
            currentLevelProgress = value;
            dirtyBit = true;
        }
    }

    public static int NextLevelTarget
    {
        get { 
            // The target is computed only while the cached nextLevelTarget is 0. Once it is
            // nonzero, it is returned unchanged and is not recomputed when currentLevel changes.
            // If the formula itself yields 0, it is recomputed on every read.
            if (nextLevelTarget == 0)
            {
                int startingPosition = 0;
                // Level 0 starts from position 0; higher levels start at the rounded cumulative
                // total reached at the current level.
                if (currentLevel > 0)
                {
                    // The cast to int truncates the fractional part before rounding, so 201.7
                    // becomes 201 and then 210.
                    startingPosition = (int)(Math.Pow(currentLevel, Runtime.LevelTargetExpFactor)* Runtime.LevelTargetMultiplier);
                    // Rounds up to the next multiple of 10, adding a full 10 when the value is
                    // already a multiple: 203 becomes 210, and 200 also becomes 210.
                    startingPosition = startingPosition + 10 - (startingPosition % 10);
                }
                // Cumulative total for the next level, rounded the same way; the target is the gap
                // between the two totals. With an exponent factor of 2 and a multiplier of 50 at
                // level 2: the start is 4*50=200, rounded to 210. The next total is 9*50=450,
                // rounded to 460, so the target is 460-210=250.
                int nextTotalTarget = (int)(Math.Pow(currentLevel + 1, Runtime.LevelTargetExpFactor) * Runtime.LevelTargetMultiplier);
                nextTotalTarget = nextTotalTarget + 10 - (nextTotalTarget % 10); ;
                nextLevelTarget = nextTotalTarget - startingPosition;
            }
            return nextLevelTarget; }
        // API to set not added, as setting this is not required.
    }

    public static string CreatedBroadcastId
    {
        get { return createdBroadcastId; }
        set
        {
            createdBroadcastId = value;
            dirtyBit = true;
        }
    }

    public static long CreatedBroadcastStartTime
    {
        get { return createdBroadcastStartTime; }
        set
        {
            createdBroadcastStartTime = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// As with BotResponseTimeLevelDict, only reassigning the map sets dirtyBit; changing entries
    /// in place does not.
    /// </summary>
    public static Dictionary<string, int> BlockedRidsSpamOptionMap
    {
        get { return blockedRidsSpamOptionMap; }
        set
        {
            blockedRidsSpamOptionMap = value;
            dirtyBit = true;
        }
    }

    public static int MessageCenterTokensEarned
    {
        get { return messageCenterTokensEarned; }
        set { messageCenterTokensEarned = value; dirtyBit = true; }
    }

    /// <summary>
    /// Only a getter is exposed, but it returns the live set. Adding to it directly skips the
    /// OnFTUECompleted event and the dirtyBit update that AddToFtueSeenList performs.
    /// </summary>
    public static HashSet<string> FtueSeenList { get { return ftueSeenList; } }

    public static long LastPowerupRewardVideoWatchTime
    {
        get { return lastPowerupRewardVideoWatchTime; }
        set
        {
            lastPowerupRewardVideoWatchTime = value;
            dirtyBit = true;
        }
    }

    public static long FirstCoinsRewardVideoWatchTime
    {
        get { return firstCoinsRewardVideoWatchTime; }
        set
        {
            firstCoinsRewardVideoWatchTime = value;
            dirtyBit = true;
        }
    }

    public static int CoinsRewardVideoWatchCount
    {
        get { return coinsRewardVideoWatchCount; }
        set
        {
            coinsRewardVideoWatchCount = value;
            dirtyBit = true;
        }
    }

    //Number of tiles played covering DL-DW-TL-TW
    public static int TotalDLPercentageUsed => dlPercentageUsed;
    /// <summary>
    /// These bonus-square totals are read-only here; assignments go to the backing fields directly.
    /// </summary>
    public static int TotalDWPercentageUsed => dwPercentageUsed;
    public static int TotalTLPercentageUsed => tlPercentageUsed;
    public static int CompletedGamesForBonusTiles => completedGamesForBonusTiles;
    public static int TotalTWPercentageUsed => twPercentageUsed;


    //Minigames added variables
    public static int MiniGameWinCount
    {
        get { return miniGameWinCount; }
        set
        {
            miniGameWinCount = value;
            dirtyBit = true;
        }
    }

    public static int MiniGameLossCount
    {
        get { return miniGameLossCount; }
        set
        {
            miniGameLossCount = value;
            dirtyBit = true;
        }
    }

    public static int TotalMiniGameWordsPlayed
    {
        get { return totalMiniGameWordsPlayed; }
        set {
            totalMiniGameWordsPlayed = value;
            dirtyBit = true;
        }
    }

    public static int TotalMiniGameWordScore {
        get { return totalMiniGameWordScore; }
        set {
            totalMiniGameWordScore = value;
            dirtyBit = true;
        }
    }


    public static int TotalCompletedMiniGameCount {
        get { return totalCompletedMiniGameCount; }
        set {
            totalCompletedMiniGameCount = value;
            dirtyBit = true;
        }
    }

    public static int TotalCompletedMiniGameScore {
        get { return totalCompletedMiniGameScore; }
        set {
            totalCompletedMiniGameScore = value;
            dirtyBit = true;
        }
    }
    public static long MiniBotGameCooldownTime { get => miniBotGameCooldownTime;
        set
        {
            miniBotGameCooldownTime = value;
            dirtyBit = true;
        } }

    public static int MiniBotGameCreatedCount { get => miniBotGameCreatedCount;
        set {
            miniBotGameCreatedCount = value;
            dirtyBit = true;
        } }

    /// <summary>
    /// LeaderboardScore has no setter; changes go through SetLeaderboardScore, which stores only an
    /// increase or a reset to 0.
    /// </summary>
    public static int LeaderboardScore { get => leaderboardScore; }

    public static int BoosterCount { get => boosterCount;
        set
        {
            boosterCount = value;
            dirtyBit = true;
        } }

    public static int BerserkBoostedScore { get => berserkBoostedScore;
        set
        {
            berserkBoostedScore = value;
            // Each assignment also stamps lastBerserkScoreUpdateTs with ServerTime, which is the
            // local PSUtil timestamp while serverTime is still 0. LastBerserkScoreUpdateTs itself
            // is exposed read-only.
            lastBerserkScoreUpdateTs = ServerTime;
            dirtyBit = true;
        } }

    public static long LastBerserkScoreUpdateTs { get => lastBerserkScoreUpdateTs; }

    public static long LastBerserkStartNotifShownTs { get => lastBerserkStartNotifShownTs;
        set
        {
            lastBerserkStartNotifShownTs = value;
            dirtyBit = true;
        } }

    public static long LastBerserkEndNotifShownTs { get => lastBerserkEndNotifShownTs;
        set
        {
            lastBerserkEndNotifShownTs = value;
            dirtyBit = true;
        } }

    /// <summary>
    /// Stores the value only when it is above the current score or exactly 0. Any other value
    /// leaves the score unchanged and sends a debug "lbs_reduction" counter with the current score
    /// and the shortfall, tagged with trackS. Starting from 120: a value of 150 is stored; a value
    /// of 90 keeps 120 and reports "120" and "30".
    /// </summary>
    public static void SetLeaderboardScore(int value, string trackS)
    {
        if (value > leaderboardScore)
        {
            leaderboardScore = value;
            dirtyBit = true;
        }
        else if (value == 0)
        {
            // A value of 0 overwrites even a higher score, sets dirtyBit and is also reported
            // through the debug counter. The comparison above is strict, so a 0 on a 0 score lands
            // here too.
            leaderboardScore = value;
            dirtyBit = true;
            Track.TrackCounter("debug", "lbs_reduction", leaderboardScore.ToString(), (leaderboardScore - value).ToString(),
                "", "", trackS);
        }
        else
            Track.TrackCounter("debug", "lbs_reduction", leaderboardScore.ToString(), (leaderboardScore - value).ToString(),
                "", "", trackS);
    }

    public static string LeaderboardCurrentBucketId { get => leaderboadCurrentBucketId;
        set
        {
            leaderboadCurrentBucketId = value;
            dirtyBit = true;
        } }
    public static string LeaderboardNextBucketId { get => leaderboardNextBucketId;
        set
        {
            leaderboardNextBucketId = value;
            dirtyBit = true;
        } }

    public static int TotalMovesPlayedInSevenDays { get => totalMovesPlayedInSevenDays; set
        {
            totalMovesPlayedInSevenDays = value;
            dirtyBit = true;
        } }

    public static int LeaderboardCurrentEventId { get => leaderboardCurrentEventId;
        set
        {
            leaderboardCurrentEventId = value;
            dirtyBit = true;
        } }

    public static bool LeaderboardRewardClaimed { get => leaderboardRewardClaimed;
        set
        {
            leaderboardRewardClaimed = value;
            dirtyBit = true;
        } }

    /// <summary>
    /// The per-day list strings from here through TlPlacedPerDayList are assigned without setting
    /// dirtyBit, unlike the leaderboard properties above.
    /// </summary>
    public static string MovesPlayedPerDayList { get => movesPlayedPerDayList;
        set => movesPlayedPerDayList = value;
    }
    public static string MoveScoresPerDayList { get => moveScoresPerDayList;
        set => moveScoresPerDayList = value;
    }

    public static string DwPlacedPerDayList { get => dwPlacedPerDayList;
        set => dwPlacedPerDayList = value;
    }

    public static string TwPlacedPerDayList { get => twPlacedPerDayList;
        set => twPlacedPerDayList = value;
    }

    public static string DlPlacedPerDayList { get => dlPlacedPerDayList;
        set => dlPlacedPerDayList = value;
    }

    public static string TlPlacedPerDayList { get => tlPlacedPerDayList;
        set => tlPlacedPerDayList = value;
    }

    public static PowerupTypes FreePowerupGrantType { get => freePowerupGrantType;
        set
        {
            freePowerupGrantType = value;
            dirtyBit = true;
        } }

    public static long FreePowerupEodTs { get => freePowerupEodTs;
        set
        {
            freePowerupEodTs = value;
            dirtyBit = true;
        } }

    public static long FreePowerupLastViewTs { get => freePowerupLastViewTs;
        set
        {
            freePowerupLastViewTs = value;
            dirtyBit = true;
        } }

    public static bool FacebookConnectRewardCollected { get => fbConnectRewardCollected;
        set
        {
            fbConnectRewardCollected = value;
            dirtyBit = true;
        } }

    public static int W2ETileRackShownCount { 
        get => w2eTileRackShownCount;
        set
        {
            w2eTileRackShownCount = value;
            dirtyBit = true;
        }
    }

    public static int LastMoveSeenPersonalBestAt {
        get => lastMoveSeenPersonalBestAt;
        set {
            lastMoveSeenPersonalBestAt = value;
            dirtyBit = true;
        }
    }
    
    public static int LastMoveSeenBingoAt {
        get => lastMoveSeenBingoAt;
        set {
            lastMoveSeenBingoAt = value;
            dirtyBit = true;
        }
    }

    public static bool SeenOneTimeBingo {
        get => seenOneTimeBingo;
        set {
            seenOneTimeBingo = value;
            dirtyBit = true;
        }
    }
    
    public static long W2ETileRackShowCooldownTs { 
        get => w2eTileRackShowCooldownTs;
        set
        {
            w2eTileRackShowCooldownTs = value;
            dirtyBit = true;
        }
    }

    public static long W2ETileRackFirstShownTs { 
        get => w2eTileRackFirstShownTs;
        set
        {
            w2eTileRackFirstShownTs = value;
            dirtyBit = true;
        }
    }

    public static bool EligibleForInviteeMysteryBox { 
        get => eligibleForInviteeMysteryBox;
        set
        {
            eligibleForInviteeMysteryBox = value;
            dirtyBit = true;
        }
    }

    public static string Referrer { 
        get => referrer;
        set
        {
            referrer = value;
            dirtyBit = true;
        }
    }

    public static string SettingsPanelButtonString {
        get => settingsPanelButtonString;
        set
        {
            settingsPanelButtonString = value;
            dirtyBit = true;
        }
    }

    public static string InstagramPopupDataString {
        get => instagramPopupDataString;
        set
        {
            instagramPopupDataString = value;
            dirtyBit = true;
        }
    }

    public static long LastSeenNotifPermissionPopupTimeStamp {
        get => lastSeenNotifPermissionPopupTimeStamp;
        set
        {
            lastSeenNotifPermissionPopupTimeStamp = value;
            dirtyBit = true;
        }
    }

    public static int LastMoveNotifPermissionPopupSeenAt {
        get => lastMoveNotifPermissionPopupSeenAt;
        set
        {
            lastMoveNotifPermissionPopupSeenAt = value;
            dirtyBit = true;
        }
    }

    public static long FirstLaunchTime {
        get => firstLaunchTime;
        set
        {
            firstLaunchTime = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Member order fixes the stored numbers: Old is 0, Multiple 1, New 2, NONE 3 and GUEST_OLD 4.
    /// Reordering the members changes which stored int maps to which state.
    /// </summary>
    public enum InstallStateEnum
    {
        Old,
        Multiple,
        New,
        NONE,
        GUEST_OLD
    }
    public static InstallStateEnum InstallStateForMultipleLogin {
        // Kept as an int and cast back on read; the C# cast does no range check, so a stored int
        // outside 0 to 4 yields a value matching none of the named members.
        get => (InstallStateEnum)installStateForMultipleLogin;
        set
        {
            installStateForMultipleLogin = (int)value;
            dirtyBit = true;
        }
    }

    public static int DaysSinceInstall { get {
            // -1 marks the value as not yet computed. The first read fills it from
            // Util.GetDaysSinceInstall, and later reads return the cached number. The setter does
            // not set dirtyBit, and assigning -1 forces a fresh computation on the next read.
            if (daysSinceInstall == -1)
            {
                daysSinceInstall = Util.GetDaysSinceInstall();
            }
            return daysSinceInstall;
        } 
        set
        {
            daysSinceInstall = value;
        }
    }

    public static bool IsJoiningBonusGiven
    {
        get => isJoiningBonusGiven;
        set
        {
            isJoiningBonusGiven = value;
            dirtyBit = true;
        }
    }

    public static bool IsFreeTrialUsed
    {
        get => isFreeTrialUsed;
        set
        {
            isFreeTrialUsed = value;
            dirtyBit = true;
        }
    }

    public static bool IsSubscriber
    {
        get => isSubscriber;
        set
        {
            isSubscriber = value;
            dirtyBit = true;
        }
    }
    public static long SubscriptionEndTime
    {
        get => subscriptionEndTime;
        set
        {
            subscriptionEndTime = value;
            dirtyBit = true;
        }
    }

    public static string LastSubPowerupClaimDate {
        get => lastSubPowerupClaimDate;
        set
        {
            lastSubPowerupClaimDate = value;
            dirtyBit = true;
        }
    }

    public static long SubscriptionPurchaseTime
    {
        get => subscriptionPurchaseTime;
        set
        {
            subscriptionPurchaseTime = value;
            dirtyBit = true;
        }
    }

    public static long LastSeenIdfaPopup {
        get => lastSeenIdfaPopup;
        set
        {
            lastSeenIdfaPopup = value;
            dirtyBit = true;
        }
    }

    public static int TimesSeenIdfaPopup {
        get => timesSeenIdfaPopup;
        set
        {
            timesSeenIdfaPopup = value;
            dirtyBit = true;
        }
    }

    public static bool IdfaPseudoPermissionGranted { 
        get => idfaPseudoPermissionGranted;
        set
        {
            idfaPseudoPermissionGranted = value;
            dirtyBit = true;
        }
    }

    public static bool CcpaOptOutDialogSeen { 
        get => ccpaOptOutDialogSeen;
        set
        {
            ccpaOptOutDialogSeen = value;
            dirtyBit = true;
        }
    }

    public static long AdFreeDaysEndTimestamp 
    {
        get => adFreeDaysEndTimestamp;
        set
        {
            adFreeDaysEndTimestamp = value;
            dirtyBit = true;
        }
    }

    public static long DauDays
    {
        get => dauDays;
        set { dauDays = value; dirtyBit = true; }
    }

    public static string LastUpdatedDauDate
    {
        get => lastUpdatedDauDate;
        set
        {
            lastUpdatedDauDate = value;
            dirtyBit = true;
        }
    }

    public static string LastDauDays {
        get => lastDauDays;
        set
        {
            lastDauDays = value;
            dirtyBit = true;
        }
    }
    public static string LastTenDauDays {
        get => lastTenDauDays;
        set
        {
            lastTenDauDays = value;
            dirtyBit = true;
        }
    }

    public static string LastTenDaysMoves {
        get => lastTenDaysMoves;
        set
        {
            lastTenDaysMoves = value;
            dirtyBit = true;
        }
    }

    public static string IosIdfaV2Data {
        get => iosIdfaV2Data;

        set
        {
            iosIdfaV2Data = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Exposed as CompletedAttIdfa but backed by completedAttIdfaV2.
    /// </summary>
    public static bool CompletedAttIdfa {
        get => completedAttIdfaV2;

        set
        {
            completedAttIdfaV2 = value;
            dirtyBit = true;
        }
    }

    public static string IosIdfaV3Data {
        get => iosIdfaV3Data;

        set
        {
            iosIdfaV3Data = value;
            dirtyBit = true;
        }
    }

    public static int SmartBotMovesPlayedBeforeSleep {
        get => smartBotMovesPlayedBeforeSleep;
        set
        {
            smartBotMovesPlayedBeforeSleep = value;
            dirtyBit = true;
        }
    }

    public static long SmartBotWakeupTime {
        get => smartBotWakeupTime;
        set
        {
            smartBotWakeupTime = value;
            dirtyBit = true;
        }
    }

    public static bool SmartBotAlreadySetToSleep {
        get => smartBotAlreadySetToSleep;
        set
        {
            smartBotAlreadySetToSleep = value;
            dirtyBit = true;
        }
    }

    public static bool ProfileInventorySeen {
        get => profileInventorySeen;
        set
        {
            profileInventorySeen = value;
            dirtyBit = true;
        }
    }

    public static string SoloPlayManagerData {
        get => soloPlayManagerData;
        set {
            soloPlayManagerData = value;
            dirtyBit = true;
        }
    }

    public static string QuestCenterAnimationData {
        get => questCenterAnimationData;
        set {
            questCenterAnimationData = value;
            dirtyBit = true; } }
    public static bool CharityRewardClaimed { get => charityRewardClaimed;
        set {
            charityRewardClaimed = value;
            dirtyBit = true;
        } }
    /// <summary>
    /// Returns number of open matches with no real move played
    /// </summary>
    public static int OpenGamesNotPlayed()
    {
        // Starts from an empty list, so when UIController.instance is null the loop runs zero
        // times and the method returns 0.
        List<MultiPlayerGame> myMoveList = new List<MultiPlayerGame>();
        if (UIController.instance != null) 
        {
            myMoveList = UIController.instance.GetYourMoveList();
        }
        int count = 0;
        foreach(MultiPlayerGame game in myMoveList)
        {
            // Counts only games in the your-move list that are not bot games, whose Player1RefId
            // differs from UserWrapper.SyncId, and whose TurnCount is exactly 1.
            if(game.Bot == false && game.Player1RefId != UserWrapper.SyncId && game.TurnCount == 1)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Return the number of open game with the user as an opponent
    /// </summary>
    public static int OpenGamesCount()
    {
        int count = 0;
        List<MultiPlayerGame> myMoveList = new List<MultiPlayerGame>();
        // Sums both move lists: with 3 games in the your-move list and 5 in the their-move list it
        // returns 8. Without a UIController instance it returns 0.
        if (UIController.instance != null)
        {
            myMoveList = UIController.instance.GetYourMoveList();
            count = myMoveList.Count;
            count += UIController.instance.GetTheirMoveList().Count;
        }
        return count;
    }

    /// <summary>
    /// Add a word's Id to the list of unique words formed by player
    /// </summary>
    public static void AddUniqueWord(int wordId)
    {
        // dirtyBit is set on every call, whether or not uniqueWordsFormed actually gained a new
        // entry.
        uniqueWordsFormed.Add(wordId);
        dirtyBit = true;
    }

    /// <summary>
    /// If the logged in user blocks another user
    /// </summary>
    public static void AddBlockedRefid(string refid)
    {
        // The Contains check makes a repeat call a no-op, so VersusStatManager and the
        // OnUserBlocked event are reached once per block. The event is raised last, after the
        // refid is in blockedRefids, so handlers that check that collection already see the block.
        if (!blockedRefids.Contains(refid))
        {
            blockedRefids.Add(refid);
            VersusStatManager.BlockFriend(refid);
            dirtyBit = true;
            GameEvents.RaiseOnUserBlocked(refid);
        }
    }

    /// <summary>
    /// If the logged in user unblocks a user he had blocked earlier
    /// </summary>
    public static void RemoveBlockedRefid(string refid)
    {
        // Unblocking a refid that is not in blockedRefids does nothing, so no VersusStatManager
        // call, no dirtyBit and no OnUserUnblocked event.
        if (blockedRefids.Contains(refid))
        {
            blockedRefids.Remove(refid);
            VersusStatManager.UnblockFriend(refid);
            dirtyBit = true;
            GameEvents.RaiseOnUserUnblocked(refid);
        }
    }
    

    /// <summary>
    /// Add an FTUE to the played list
    /// </summary>
    public static void AddToFtueSeenList(string ftueKey) {
        // A new key raises OnFTUECompleted once, before dirtyBit is set; a repeated key raises
        // nothing and leaves dirtyBit untouched.
        if (!ftueSeenList.Contains(ftueKey))
        {
            ftueSeenList.Add(ftueKey);
            GameEvents.RaiseOnFTUECompleted(ftueKey);
            dirtyBit = true;
        }
    }

    public static bool HasSeenFTUE(string ftueKey) {
        // Same result as ftueSeenList.Contains(ftueKey).
        if (ftueSeenList.Contains(ftueKey))
        {
            return true;
        }

        return false;
    }

    public static void AddChatSuggestedRefids(string refid) {

        // A duplicate returns early without setting dirtyBit; a new entry sets dirtyBit, and no
        // event is raised either way.
        if (chatSuggestedRefids.Contains(refid))
        {

            return;
        }
        chatSuggestedRefids.Add(refid);
        dirtyBit = true;
    }

    public static void AddWordRadarPowerups(int countToAdd)
    {
        // Goes through the property setter, so dirtyBit is set. countToAdd may be negative, and
        // the result is not clamped at 0.
        PowerupWordRadarCount += countToAdd;
  
    }

    public static void AddSuperSwapPowerups(int countToAdd)
    {
        // Like AddWordRadarPowerups, this adds through the property and raises no count-updated
        // notification.
        PowerupSuperSwapCount += countToAdd;

    }

    public static void AddAlliancePowerups(int countToAdd)
    {
        PowerupAllianceCount += countToAdd;
        // This adder calls PowerupManager.RaiseOnPowerupCountUpdated after the count changes; the
        // word radar and super swap adders above do not.
        PowerupManager.RaiseOnPowerupCountUpdated();

    }

}
