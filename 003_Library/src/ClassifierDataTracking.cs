using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// This keeps a rolling per-day record of player activity. All state is static and shared, and it
/// is expected to be used from one thread.
/// </summary>
public static class ClassifierDataTracking
{
    private const string FILENAME = "classifierDataTracker.dat";
    /// <summary>
    /// '^' is the field separator for the upload string.
    /// </summary>
    private const char seperator = '^'; // JSON is already being used a seperator, so don't use it here
    /// <summary>
    /// This is the maximum number of day slots kept in every per-day list.
    /// </summary>
    private const int MAX_DAYS_TO_TRACK = 7;
    /// <summary>
    /// This version number is sent as the second field, so the reader can tell how to lay out the
    /// fields.
    /// </summary>
    private const int ML_VERSION = 1;

    private static bool localDataLoaded = false;
    private static long lastSync = 0;
    /// <summary>
    /// This is the day of the year of the current slot. A value of -1 means nothing has loaded or
    /// been recorded yet.
    /// </summary>
    private static int lastSyncDay = -1;

    /// <summary>
    /// The four running totals cover the current day only and feed the averages. They reset on each
    /// day change.
    /// </summary>
    private static long totalResponseTime = 0;
    private static int totalResponses = 0;
    private static long totalScore = 0;
    private static long totalWordLength = 0;

    /// <summary>
    /// Each list holds one entry per day, oldest first, at most MAX_DAYS_TO_TRACK long. The last
    /// entry is today.
    /// </summary>
    private static List<int> avgResponseTime;
    private static List<int> avgScore;
    private static List<int> avgWordLength;
    private static List<int> bonusTilesUsed;
    private static List<int> movesPassed;
    private static List<int> movesPlayed;
    private static List<int> movesReceived;
    private static List<int> movesSwapped;
    private static List<int> movesWithSolo;
    private static List<int> shuffleUsed;
    private static List<int> gameStarts;
    private static List<int> gameStartsWithFriends;
    private static List<int> gameStartsWithRandom;
    private static List<int> newGameAccepts;
    private static List<int> newGameDeclines;
    private static List<int> newGameRequestsReceived;
    private static List<int> rematches;
    private static List<int> resigns;
    private static List<int> timeOuts;
    private static List<int> timeSpentForDay;
    private static List<int> totalTimeOnGameBoard;
    private static List<int> totalTimeOutsideGameBoard;
    private static List<int> chatInitiates;
    private static List<int> messagesSent;
    /// <summary>
    /// cohort, gender and profilePicture are single values, not per-day lists.
    /// </summary>
    private static int cohort;
    private static string gender;
    private static bool profilePicture;
    private static List<int> superSwapUsed;
    private static List<int> wordRadarUsed;
    private static List<int> invitesSent;
    private static List<int> invitesSuccessful;
    private static List<int> opponentProfileViews;
    private static List<int> selfProfileViews;
    private static List<int> dictionarySearches;
    private static List<int> questTasksCompleted;

    private static long gameboardLaunchTimestamp = 0;
    private static long gameboardSessionTime = 0;

    /// <summary>
    /// This holds a launch time set by callers. Nothing in this class reads it.
    /// </summary>
    public static long GameboardLaunchTimestamp
    {
        get { return gameboardLaunchTimestamp; }
        set { gameboardLaunchTimestamp = value; }
    }

    /// <summary>
    /// This holds a session duration set by callers. It is not added to the daily lists here.
    /// </summary>
    public static long GameboardSessionTime
    {
        get { return gameboardSessionTime; }
        set { gameboardSessionTime = value; }
    }

    /// <summary>
    /// This restores the tracker from the local file, or starts empty when the file is missing or
    /// blank. Every key read here except "mswap" must be in the file, because only "mswap" is
    /// checked with HasField.
    /// </summary>
    public static void Load()
    {
        string data = Util.LoadTextFromFile(FILENAME, true);

        if (!string.IsNullOrEmpty(data))
        {
            JSONObject jsonData = new JSONObject(data);
            lastSync = jsonData.GetField("ls").i;
            lastSyncDay = (int)jsonData.GetField("lsd").i;

            totalResponseTime = jsonData.GetField("trt").i;
            totalResponses = (int)jsonData.GetField("tr").i;
            totalScore = jsonData.GetField("ts").i;
            totalWordLength = jsonData.GetField("twl").i;

            // Lists are stored as comma-joined strings, matching the "," separator that Save uses.
            avgResponseTime = PSUtil.ConvertStringToIntList(jsonData.GetField("art").str, ",");
            avgScore = PSUtil.ConvertStringToIntList(jsonData.GetField("as").str, ",");
            avgWordLength = PSUtil.ConvertStringToIntList(jsonData.GetField("awl").str, ",");
            bonusTilesUsed = PSUtil.ConvertStringToIntList(jsonData.GetField("btu").str, ",");
            movesPassed = PSUtil.ConvertStringToIntList(jsonData.GetField("mpass").str, ",");
            movesPlayed = PSUtil.ConvertStringToIntList(jsonData.GetField("mplay").str, ",");
            movesReceived = PSUtil.ConvertStringToIntList(jsonData.GetField("mr").str, ",");
            // Files that lack this key get a list of zeros as long as the other lists, so its
            // slots stay in line with theirs.
            if (jsonData.HasField("mswap"))
            {
                movesSwapped = PSUtil.ConvertStringToIntList(jsonData.GetField("mswap").str, ",");
            }
            else
            {
                movesSwapped = new List<int>(new int[movesReceived.Count]);
            }
            movesWithSolo = PSUtil.ConvertStringToIntList(jsonData.GetField("mws").str, ",");
            shuffleUsed = PSUtil.ConvertStringToIntList(jsonData.GetField("su").str, ",");
            gameStarts = PSUtil.ConvertStringToIntList(jsonData.GetField("gs").str, ",");
            gameStartsWithFriends = PSUtil.ConvertStringToIntList(jsonData.GetField("gswf").str, ",");
            gameStartsWithRandom = PSUtil.ConvertStringToIntList(jsonData.GetField("gswr").str, ",");
            newGameAccepts = PSUtil.ConvertStringToIntList(jsonData.GetField("nga").str, ",");
            newGameDeclines = PSUtil.ConvertStringToIntList(jsonData.GetField("ngd").str, ",");
            newGameRequestsReceived = PSUtil.ConvertStringToIntList(jsonData.GetField("ngrr").str, ",");
            rematches = PSUtil.ConvertStringToIntList(jsonData.GetField("rematches").str, ",");
            resigns = PSUtil.ConvertStringToIntList(jsonData.GetField("resigns").str, ",");
            timeOuts = PSUtil.ConvertStringToIntList(jsonData.GetField("to").str, ",");
            timeSpentForDay = PSUtil.ConvertStringToIntList(jsonData.GetField("tsfd").str, ",");
            totalTimeOnGameBoard = PSUtil.ConvertStringToIntList(jsonData.GetField("ttog").str, ",");
            totalTimeOutsideGameBoard = PSUtil.ConvertStringToIntList(jsonData.GetField("ttother").str, ",");
            chatInitiates = PSUtil.ConvertStringToIntList(jsonData.GetField("ci").str, ",");
            messagesSent = PSUtil.ConvertStringToIntList(jsonData.GetField("ms").str, ",");
            cohort = (int)jsonData.GetField("cohort").i;
            gender = jsonData.GetField("gender").str;
            profilePicture = jsonData.GetField("pp").b;
            superSwapUsed = PSUtil.ConvertStringToIntList(jsonData.GetField("ssu").str, ",");
            wordRadarUsed = PSUtil.ConvertStringToIntList(jsonData.GetField("wru").str, ",");
            invitesSent = PSUtil.ConvertStringToIntList(jsonData.GetField("isent").str, ",");
            invitesSuccessful = PSUtil.ConvertStringToIntList(jsonData.GetField("isuccess").str, ",");
            opponentProfileViews = PSUtil.ConvertStringToIntList(jsonData.GetField("opv").str, ",");
            selfProfileViews = PSUtil.ConvertStringToIntList(jsonData.GetField("spv").str, ",");
            dictionarySearches = PSUtil.ConvertStringToIntList(jsonData.GetField("ds").str, ",");
            questTasksCompleted = PSUtil.ConvertStringToIntList(jsonData.GetField("qtc").str, ",");
        }
        else
        {
            // A missing file leaves lastSyncDay at -1, which SyncData treats as having nothing to
            // send and which forces a roll on the next date check.
            Debug.LogWarning("Local data doesn't exist");
            lastSync = 0;
            lastSyncDay = -1;

            totalResponseTime = 0;
            totalResponses = 0;
            totalScore = 0;
            totalWordLength = 0;

            avgResponseTime = new List<int>();
            avgScore = new List<int>();
            avgWordLength = new List<int>();
            bonusTilesUsed = new List<int>();
            movesPassed = new List<int>();
            movesPlayed = new List<int>();
            movesReceived = new List<int>();
            movesSwapped = new List<int>();
            movesWithSolo = new List<int>();
            shuffleUsed = new List<int>();
            gameStarts = new List<int>();
            gameStartsWithFriends = new List<int>();
            gameStartsWithRandom = new List<int>();
            newGameAccepts = new List<int>();
            newGameDeclines = new List<int>();
            newGameRequestsReceived = new List<int>();
            rematches = new List<int>();
            resigns = new List<int>();
            timeOuts = new List<int>();
            timeSpentForDay = new List<int>();
            totalTimeOnGameBoard = new List<int>();
            totalTimeOutsideGameBoard = new List<int>();
            chatInitiates = new List<int>();
            messagesSent = new List<int>();
            cohort = 0;
            gender = "";
            profilePicture = false;
            superSwapUsed = new List<int>();
            wordRadarUsed = new List<int>();
            invitesSent = new List<int>();
            invitesSuccessful = new List<int>();
            opponentProfileViews = new List<int>();
            selfProfileViews = new List<int>();
            dictionarySearches = new List<int>();
            questTasksCompleted = new List<int>();
        }
        // This flag is set on both branches, so Load runs once per session unless it is called
        // directly.
        localDataLoaded = true;
    }

    public static void CheckForDateChange()
    {
        // Every Update method calls this on first use, so a list is loaded or created before
        // anything indexes into it.
        if (!localDataLoaded)
        {
            Load();
        }

        // Only the local day of the year is compared, so a new slot starts at local midnight and
        // the year itself plays no part.
        int today = DateTime.Now.DayOfYear;

        // A mismatch starts a new day: the finished day is synced first, then every list rolls
        // forward so that the last slot is always today.
        if (lastSyncDay != today)
        {
            // SyncData runs before lastSyncDay and the totals change, so the data string still
            // holds the day just finished.
            SyncData();

            // The gap is counted in calendar days from DayOfYear, wrapping across a year end, and
            // one new zero slot is added per day gap.
            int numDaysMissed = Math.Abs(lastSyncDay - today);
            if (lastSyncDay > today)
            {
                numDaysMissed = today + (DateTime.IsLeapYear(DateTime.Now.Year - 1) ? 366 : 365) - lastSyncDay;
            }
            lastSyncDay = today;

            // After seven or more missed days every old slot would be pushed out anyway, so adding
            // more than seven zeros would do nothing.
            if (numDaysMissed >= MAX_DAYS_TO_TRACK)
            {
                numDaysMissed = MAX_DAYS_TO_TRACK;
            }

            // The running totals cover today only. They start from zero so that today's averages
            // are not mixed with earlier days.
            totalResponses = 0;
            totalResponseTime = 0;
            totalScore = 0;
            totalWordLength = 0;

            // Each list drops its oldest entry once it holds seven, then gains a zero. Example:
            // for a full list [a,b,c,d,e,f,g] and a two-day gap, the result is [c,d,e,f,g,0,0].
            // Every list must be rolled here, or its slots fall out of line with the others.
            for (int i = 0; i < numDaysMissed; i++)
            {
                if (avgResponseTime.Count >= MAX_DAYS_TO_TRACK)
                {
                    // Remove takes out the first match of this value, which is the entry at index
                    // 0, so the oldest day is always the one dropped.
                    avgResponseTime.Remove(avgResponseTime[0]);
                }
                avgResponseTime.Add(0);
                if (avgScore.Count >= MAX_DAYS_TO_TRACK)
                {
                    avgScore.Remove(avgScore[0]);
                }
                avgScore.Add(0);
                if (avgWordLength.Count >= MAX_DAYS_TO_TRACK)
                {
                    avgWordLength.Remove(avgWordLength[0]);
                }
                avgWordLength.Add(0);
                if (bonusTilesUsed.Count >= MAX_DAYS_TO_TRACK)
                {
                    bonusTilesUsed.Remove(bonusTilesUsed[0]);
                }
                bonusTilesUsed.Add(0);
                if (movesPassed.Count >= MAX_DAYS_TO_TRACK)
                {
                    movesPassed.Remove(movesPassed[0]);
                }
                movesPassed.Add(0);
                if (movesPlayed.Count >= MAX_DAYS_TO_TRACK)
                {
                    movesPlayed.Remove(movesPlayed[0]);
                }
                movesPlayed.Add(0);
                if (movesReceived.Count >= MAX_DAYS_TO_TRACK)
                {
                    movesReceived.Remove(movesReceived[0]);
                }
                movesReceived.Add(0);
                if (movesSwapped.Count >= MAX_DAYS_TO_TRACK)
                {
                    movesSwapped.Remove(movesSwapped[0]);
                }
                movesSwapped.Add(0);
                if (movesWithSolo.Count >= MAX_DAYS_TO_TRACK)
                {
                    movesWithSolo.Remove(movesWithSolo[0]);
                }
                movesWithSolo.Add(0);
                if (shuffleUsed.Count >= MAX_DAYS_TO_TRACK)
                {
                    shuffleUsed.Remove(shuffleUsed[0]);
                }
                shuffleUsed.Add(0);
                if (gameStarts.Count >= MAX_DAYS_TO_TRACK)
                {
                    gameStarts.Remove(gameStarts[0]);
                }
                gameStarts.Add(0);
                if (gameStartsWithFriends.Count >= MAX_DAYS_TO_TRACK)
                {
                    gameStartsWithFriends.Remove(gameStartsWithFriends[0]);
                }
                gameStartsWithFriends.Add(0);
                if (gameStartsWithRandom.Count >= MAX_DAYS_TO_TRACK)
                {
                    gameStartsWithRandom.Remove(gameStartsWithRandom[0]);
                }
                gameStartsWithRandom.Add(0);
                if (newGameAccepts.Count >= MAX_DAYS_TO_TRACK)
                {
                    newGameAccepts.Remove(newGameAccepts[0]);
                }
                newGameAccepts.Add(0);
                if (newGameDeclines.Count >= MAX_DAYS_TO_TRACK)
                {
                    newGameDeclines.Remove(newGameDeclines[0]);
                }
                newGameDeclines.Add(0);
                if (newGameRequestsReceived.Count >= MAX_DAYS_TO_TRACK)
                {
                    newGameRequestsReceived.Remove(newGameRequestsReceived[0]);
                }
                newGameRequestsReceived.Add(0);
                if (rematches.Count >= MAX_DAYS_TO_TRACK)
                {
                    rematches.Remove(rematches[0]);
                }
                rematches.Add(0);
                if (resigns.Count >= MAX_DAYS_TO_TRACK)
                {
                    resigns.Remove(resigns[0]);
                }
                resigns.Add(0);
                if (timeOuts.Count >= MAX_DAYS_TO_TRACK)
                {
                    timeOuts.Remove(timeOuts[0]);
                }
                timeOuts.Add(0);
                if (timeSpentForDay.Count >= MAX_DAYS_TO_TRACK)
                {
                    timeSpentForDay.Remove(timeSpentForDay[0]);
                }
                timeSpentForDay.Add(0);
                if (totalTimeOnGameBoard.Count >= MAX_DAYS_TO_TRACK)
                {
                    totalTimeOnGameBoard.Remove(totalTimeOnGameBoard[0]);
                }
                totalTimeOnGameBoard.Add(0);
                if (totalTimeOutsideGameBoard.Count >= MAX_DAYS_TO_TRACK)
                {
                    totalTimeOutsideGameBoard.Remove(totalTimeOutsideGameBoard[0]);
                }
                totalTimeOutsideGameBoard.Add(0);
                if (chatInitiates.Count >= MAX_DAYS_TO_TRACK)
                {
                    chatInitiates.Remove(chatInitiates[0]);
                }
                chatInitiates.Add(0);
                if (messagesSent.Count >= MAX_DAYS_TO_TRACK)
                {
                    messagesSent.Remove(messagesSent[0]);
                }
                messagesSent.Add(0);
                if (superSwapUsed.Count >= MAX_DAYS_TO_TRACK)
                {
                    superSwapUsed.Remove(superSwapUsed[0]);
                }
                superSwapUsed.Add(0);
                if (wordRadarUsed.Count >= MAX_DAYS_TO_TRACK)
                {
                    wordRadarUsed.Remove(wordRadarUsed[0]);
                }
                wordRadarUsed.Add(0);
                if (invitesSent.Count >= MAX_DAYS_TO_TRACK)
                {
                    invitesSent.Remove(invitesSent[0]);
                }
                invitesSent.Add(0);
                if (invitesSuccessful.Count >= MAX_DAYS_TO_TRACK)
                {
                    invitesSuccessful.Remove(invitesSuccessful[0]);
                }
                invitesSuccessful.Add(0);
                if (opponentProfileViews.Count >= MAX_DAYS_TO_TRACK)
                {
                    opponentProfileViews.Remove(opponentProfileViews[0]);
                }
                opponentProfileViews.Add(0);
                if (selfProfileViews.Count >= MAX_DAYS_TO_TRACK)
                {
                    selfProfileViews.Remove(selfProfileViews[0]);
                }
                selfProfileViews.Add(0);
                if (dictionarySearches.Count >= MAX_DAYS_TO_TRACK)
                {
                    dictionarySearches.Remove(dictionarySearches[0]);
                }
                dictionarySearches.Add(0);
                if (questTasksCompleted.Count >= MAX_DAYS_TO_TRACK)
                {
                    questTasksCompleted.Remove(questTasksCompleted[0]);
                }
                questTasksCompleted.Add(0);
            }
            // Profile fields are refreshed once per new day. Here profilePicture is only ever set
            // to true; UpdateProfilePicture can also clear it.
            gender = Game.Gender;
            cohort = Game.GetUserInstallDayCohort();
            if (!string.IsNullOrEmpty(UserWrapper.FbId) || Game.ProfilePic > 0)
            {
                profilePicture = true;
            }
        }
    }

    /// <summary>
    /// This builds the upload payload for the day just finished and stamps lastSync. It returns
    /// early while no day has been recorded.
    /// </summary>
    public static void SyncData()
    {
        // A value of -1 means no day has been recorded yet, so there is no finished day to report.
        if (lastSyncDay == -1)
        {
            // error, don't try to sync
            return;
        }

        JSONObject jsonObject = new JSONObject();
        jsonObject.SetField("gameId", "10");
        jsonObject.SetField("env", "staging");
        jsonObject.SetField("data", GetDataString());

        lastSync = PSUtil.GetCurrentTimestamp();
    }

    /// <summary>
    /// Field order is fixed: sync id, model version, game id, the list fields in declaration order,
    /// then gender, cohort and profile flag. The reader depends on position, so new fields must be
    /// added in the same place on both sides.
    /// </summary>
    public static string GetDataString()
    {
        var sb = new StringBuilder();
        sb.Append(UserWrapper.SyncId);
        // The '^' separator splits fields, and ':' splits the days within a list, so neither
        // character may appear inside a value.
        sb.Append(seperator);
        sb.Append(ML_VERSION);
        sb.Append(seperator);
        sb.Append("10");
        sb.Append(seperator);
        // Each list holds up to seven day values, oldest first and today last.
        sb.Append(PSUtil.ConvertIntListToString(avgResponseTime, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(avgScore, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(avgWordLength, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(bonusTilesUsed, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(movesPassed, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(movesPlayed, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(movesReceived, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(movesSwapped, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(movesWithSolo, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(shuffleUsed, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(gameStarts, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(gameStartsWithFriends, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(gameStartsWithRandom, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(newGameAccepts, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(newGameDeclines, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(newGameRequestsReceived, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(rematches, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(resigns, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(timeOuts, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(timeSpentForDay, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(totalTimeOnGameBoard, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(totalTimeOutsideGameBoard, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(chatInitiates, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(messagesSent, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(superSwapUsed, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(wordRadarUsed, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(invitesSent, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(invitesSuccessful, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(opponentProfileViews, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(selfProfileViews, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(dictionarySearches, ":"));
        sb.Append(seperator);
        sb.Append(PSUtil.ConvertIntListToString(questTasksCompleted, ":"));
        sb.Append(seperator);
        sb.Append(gender);
        sb.Append(seperator);
        sb.Append(cohort.ToString());
        sb.Append(seperator);
        // bool.ToString gives "True" or "False".
        sb.Append(profilePicture.ToString());
        // The string ends with a trailing separator after the last field.
        sb.Append(seperator);
        
        return sb.ToString();
    }

    /// <summary>
    /// This writes the whole state, including today's running totals, so averages can keep building
    /// across restarts on the same day. The keys must match those Load reads.
    /// </summary>
    public static void Save()
    {
        JSONObject saveObject = new JSONObject();
        saveObject.SetField("ls", lastSync);
        // The int fields are widened to long because they are read back through the .i field and
        // cast down again.
        saveObject.SetField("lsd", (long)lastSyncDay);

        saveObject.SetField("trt", totalResponseTime);
        saveObject.SetField("tr", (long)totalResponses);
        saveObject.SetField("ts", totalScore);
        saveObject.SetField("twl", totalWordLength);

        saveObject.SetField("art", PSUtil.ConvertIntListToString(avgResponseTime, ","));
        saveObject.SetField("as", PSUtil.ConvertIntListToString(avgScore, ","));
        saveObject.SetField("awl", PSUtil.ConvertIntListToString(avgWordLength, ","));
        saveObject.SetField("btu", PSUtil.ConvertIntListToString(bonusTilesUsed, ","));
        saveObject.SetField("mpass", PSUtil.ConvertIntListToString(movesPassed, ","));
        saveObject.SetField("mplay", PSUtil.ConvertIntListToString(movesPlayed, ","));
        saveObject.SetField("mr", PSUtil.ConvertIntListToString(movesReceived, ","));
        saveObject.SetField("mswap", PSUtil.ConvertIntListToString(movesSwapped, ","));
        saveObject.SetField("mws", PSUtil.ConvertIntListToString(movesWithSolo, ","));
        saveObject.SetField("su", PSUtil.ConvertIntListToString(shuffleUsed, ","));
        saveObject.SetField("gs", PSUtil.ConvertIntListToString(gameStarts, ","));
        saveObject.SetField("gswf", PSUtil.ConvertIntListToString(gameStartsWithFriends, ","));
        saveObject.SetField("gswr", PSUtil.ConvertIntListToString(gameStartsWithRandom, ","));
        saveObject.SetField("nga", PSUtil.ConvertIntListToString(newGameAccepts, ","));
        saveObject.SetField("ngd", PSUtil.ConvertIntListToString(newGameDeclines, ","));
        saveObject.SetField("ngrr", PSUtil.ConvertIntListToString(newGameRequestsReceived, ","));
        saveObject.SetField("rematches", PSUtil.ConvertIntListToString(rematches, ","));
        saveObject.SetField("resigns", PSUtil.ConvertIntListToString(resigns, ","));
        saveObject.SetField("to", PSUtil.ConvertIntListToString(timeOuts, ","));
        saveObject.SetField("tsfd", PSUtil.ConvertIntListToString(timeSpentForDay, ","));
        saveObject.SetField("ttog", PSUtil.ConvertIntListToString(totalTimeOnGameBoard, ","));
        saveObject.SetField("ttother", PSUtil.ConvertIntListToString(totalTimeOutsideGameBoard, ","));
        saveObject.SetField("ci", PSUtil.ConvertIntListToString(chatInitiates, ","));
        saveObject.SetField("ms", PSUtil.ConvertIntListToString(messagesSent, ","));
        saveObject.SetField("cohort", (long)cohort);
        saveObject.SetField("gender", gender);
        saveObject.SetField("pp", profilePicture);
        saveObject.SetField("ssu", PSUtil.ConvertIntListToString(superSwapUsed, ","));
        saveObject.SetField("wru", PSUtil.ConvertIntListToString(wordRadarUsed, ","));
        saveObject.SetField("isent", PSUtil.ConvertIntListToString(invitesSent, ","));
        saveObject.SetField("isuccess", PSUtil.ConvertIntListToString(invitesSuccessful, ","));
        saveObject.SetField("opv", PSUtil.ConvertIntListToString(opponentProfileViews, ","));
        saveObject.SetField("spv", PSUtil.ConvertIntListToString(selfProfileViews, ","));
        saveObject.SetField("ds", PSUtil.ConvertIntListToString(dictionarySearches, ","));
        saveObject.SetField("qtc", PSUtil.ConvertIntListToString(questTasksCompleted, ","));

        // The file is written whole each time, so the last Save wins.
        Util.WriteTextToFile(FILENAME, saveObject.Print(false));
    }

    /// <summary>
    /// This adds to the count only. No average is recomputed here, and it does not load data or
    /// roll the day, so it must not be the first call in a session.
    /// </summary>
    public static void UpdateTotalResponses(int count)
    {
        // Adding to today
        totalResponses += count;
    }

    public static void UpdateAverageResponseTime(int time)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        try
        {
            // The time is added before the division, so even when the division throws the total
            // still includes this response.
            totalResponseTime += time;

            // The average is rebuilt from today's totals. Example: totals of 9000 over 3 responses
            // give 3000. UpdateTotalResponses must run first, because with zero responses the
            // division throws, the error is logged and the slot keeps its old value.
            avgResponseTime[avgResponseTime.Count - 1] = (int)totalResponseTime / totalResponses;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public static void UpdateAverageScore(int score)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        // The score is added to today's total outside the try, so it still counts when the average
        // cannot yet be worked out.
        totalScore += score;

        try
        {
            // The average score is divided by totalResponses, not by a separate count, so the
            // response count must be updated for the same move.
            avgScore[avgScore.Count - 1] = (int)totalScore / totalResponses;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public static void UpdateAverageWordLength(int wl)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        // The word length is added to today's total outside the try, so it still counts when the
        // average cannot yet be worked out.
        totalWordLength += wl;

        try
        {
            // The average word length shares totalResponses as its divisor. Example: 15 letters
            // over 3 responses gives 5.
            avgWordLength[avgWordLength.Count - 1] = (int)totalWordLength / totalResponses;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public static void UpdateBonusTilesUsed(int tiles)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        // The Update methods below add to today's slot, the last list entry. If the day has not
        // rolled since load, that slot may still belong to the day of the last sync.
        bonusTilesUsed[bonusTilesUsed.Count - 1] += tiles;
    }

    public static void UpdateMovesPassed(int pass)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        movesPassed[movesPassed.Count - 1] += pass;
    }

    public static void UpdateMovesPlayed(int play)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        movesPlayed[movesPlayed.Count - 1] += play;
    }

    public static void UpdateMovesReceived(int receive)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        movesReceived[movesReceived.Count - 1] += receive;
    }

	public static void UpdateMovesSwapped(int swap)
	{
		if (!localDataLoaded)
		{
			CheckForDateChange();
		}

		movesSwapped[movesSwapped.Count - 1] += swap;
	}

    public static void UpdateMovesWithSolo(int solo)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        movesWithSolo[movesWithSolo.Count - 1] += solo;
    }

    public static void UpdateShufflesUsed(int solo)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        shuffleUsed[shuffleUsed.Count - 1] += solo;
    }

    public static void UpdateGameStarts(int starts)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        gameStarts[gameStarts.Count - 1] += starts;
    }

    public static void UpdateGameStartsWithFriends(int starts)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        gameStartsWithFriends[gameStartsWithFriends.Count - 1] += starts;
    }

    public static void UpdateGameStartsWithRandom(int starts)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        gameStartsWithRandom[gameStartsWithRandom.Count - 1] += starts;
    }

    public static void UpdateNewGameAccepts(int accepts)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        newGameAccepts[newGameAccepts.Count - 1] += accepts;
    }

    public static void UpdateNewGameDeclines(int declines)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        newGameDeclines[newGameDeclines.Count - 1] += declines;
    }

    public static void UpdateNewGameRequestsReceived(int receive)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        newGameRequestsReceived[newGameRequestsReceived.Count - 1] += receive;
    }

    public static void UpdateRematches(int re)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        rematches[rematches.Count - 1] += re;
    }

    public static void UpdateResigns(int resign)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        resigns[resigns.Count - 1] += resign;
    }

    public static void UpdateTimeOuts(int timeout)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        timeOuts[timeOuts.Count - 1] += timeout;
    }

    public static void UpdateTimeSpentForDay(int time)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        timeSpentForDay[timeSpentForDay.Count - 1] += time;
    }

    public static void UpdateTotalTimeOnGameBoard(int time)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        totalTimeOnGameBoard[totalTimeOnGameBoard.Count - 1] += time;
    }

    public static void UpdateTotalTimeOutsideGameBoard(int time)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        totalTimeOutsideGameBoard[totalTimeOutsideGameBoard.Count - 1] += time;
    }

    public static void UpdateChatInitiateCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        chatInitiates[chatInitiates.Count - 1] += count;
    }

    public static void UpdateMessagesSentCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        messagesSent[messagesSent.Count - 1] += count;
    }

    /// <summary>
    /// This sets gender without loading data or rolling the day.
    /// </summary>
    public static void UpdateGender()
    {
        gender = Game.Gender;
    }

    /// <summary>
    /// Unlike the daily refresh, this can set the flag back to false.
    /// </summary>
    public static void UpdateProfilePicture()
    {
        if (!string.IsNullOrEmpty(UserWrapper.FbId) || Game.ProfilePic > 0)
        {
            profilePicture = true;
        }
        else
        {
            profilePicture = false;
        }
    }

    public static void UpdateSuperSwapUsedCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        superSwapUsed[superSwapUsed.Count - 1] += count;
    }

    public static void UpdateWordRadarUsedCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        wordRadarUsed[wordRadarUsed.Count - 1] += count;
    }

    public static void UpdateInvitesSentCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        invitesSent[invitesSent.Count - 1] += count;
    }

    public static void UpdateInvitesSuccessfulCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        invitesSuccessful[invitesSuccessful.Count - 1] += count;
    }

    public static void UpdateOpponentProfileViewsCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        opponentProfileViews[opponentProfileViews.Count - 1] += count;
    }

    public static void UpdateSelfProfileViewsCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        selfProfileViews[selfProfileViews.Count - 1] += count;
    }

    public static void UpdateDictionarySearchesCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        dictionarySearches[dictionarySearches.Count - 1] += count;
    }

    public static void UpdateQuestTasksCompletedCount(int count)
    {
        if (!localDataLoaded)
        {
            CheckForDateChange();
        }

        questTasksCompleted[questTasksCompleted.Count - 1] += count;
    }

    /// <summary>
    /// lastSyncDay becomes 0, not -1. On a later date, SyncData therefore does not return early,
    /// and the gap is counted from day 0, which caps at seven so every emptied list gets seven zero
    /// slots.
    /// </summary>
    public static void ResetData()
    {
        lastSync = 0;
        lastSyncDay = 0;
        totalResponseTime = 0;
        totalResponses = 0;
        totalScore = 0;
        totalWordLength = 0;
        avgResponseTime.Clear();
        avgScore.Clear();
        avgWordLength.Clear();
        bonusTilesUsed.Clear();
        movesPassed.Clear();
        movesPlayed.Clear();
        movesReceived.Clear();
	    movesSwapped.Clear();
        movesWithSolo.Clear();
        shuffleUsed.Clear();
        gameStarts.Clear();
        gameStartsWithFriends.Clear();
        gameStartsWithRandom.Clear();
        newGameAccepts.Clear();
        newGameDeclines.Clear();
        newGameRequestsReceived.Clear();
        rematches.Clear();
        resigns.Clear();
        timeOuts.Clear();
        timeSpentForDay.Clear();
        totalTimeOnGameBoard.Clear();
        totalTimeOutsideGameBoard.Clear();
        chatInitiates.Clear();
        messagesSent.Clear();
        cohort = 0;
        gender = "";
        profilePicture = false;
        superSwapUsed.Clear();
        wordRadarUsed.Clear();
        invitesSent.Clear();
        invitesSuccessful.Clear();
        opponentProfileViews.Clear();
        selfProfileViews.Clear();
        dictionarySearches.Clear();
        questTasksCompleted.Clear();

        // Running the date check at once gives the emptied lists today's slot, so the Update
        // methods do not index into empty lists.
        CheckForDateChange();
    }
}
