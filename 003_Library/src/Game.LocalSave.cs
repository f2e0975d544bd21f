using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

public static partial class Game {

    const string GAME_DATA_FILENAME = "gameInfo2.dat";
    const BindingFlags STATIC_FIELDS = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    // Flags of this run only; they are neither saved nor loaded (the public fields are all of this kind).
    static readonly HashSet<string> transientFields = new HashSet<string> { "loadTried", "firstSync", "gameLoaded", "questUpdateInProgress", "lastSyncGameStart" };
    static readonly Dictionary<MysteryBox.Mbox, Sprite> mysteryBoxSprites = new Dictionary<MysteryBox.Mbox, Sprite>();

    /// <summary>Share tasks, counted as the weekly quest task types they complete.</summary>
    public enum TASK_NAMES {
        SHARE = QUEST_TYPES.QUEST_TYPE_INVITE_FRIEND,
        SHARE_GAME = QUEST_TYPES.QUEST_TYPE_SEND_CHALLENGE,
        SHARE_FROM_CONTACT = QUEST_TYPES.QUEST_TYPE_SEND_CHALLENGE_TO_CONTACT
    }

    #region local save
    static IEnumerable<FieldInfo> SavedFields() {
        return typeof(Game).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => !f.IsInitOnly && !f.IsLiteral && !transientFields.Contains(f.Name)
            && (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)
                || (f.FieldType.IsGenericType && typeof(IEnumerable).IsAssignableFrom(f.FieldType))));
    }

    /// <summary>Writes the player's game data (every stored value of this class, and the coins and tickets) to the local file.</summary>
    public static void SaveGameData() {
        if (string.IsNullOrEmpty(UserWrapper.SyncId)) {
            return;
        }
        if (global::SoloPlayManagerData.ManagerDataLoaded) {
            soloPlayManagerData = SoloPlayManager.ManagerData.ToString();
        }
        var data = new Dictionary<string, object>();
        foreach (var f in SavedFields()) {
            data[f.Name] = f.GetValue(null);
        }
        data["refid"] = UserWrapper.SyncId;
        data["economy"] = Economy.AddTempEconomyFields(Economy.AddEconomyFields(new JSONObject())).Print();
        Util.WriteTextToFile(GAME_DATA_FILENAME, JsonConvert.SerializeObject(data));
    }

    /// <summary>Loads the locally saved game data of the current user. False when there is none for this user.</summary>
    public static bool LoadGameData() {
        CreateEmptyCollections();
        string text = Util.LoadTextFromFile(GAME_DATA_FILENAME, true);
        if (string.IsNullOrEmpty(text)) {
            return false;
        }
        try {
            var data = JsonConvert.DeserializeObject<Dictionary<string, Newtonsoft.Json.Linq.JToken>>(text);
            if (!data.ContainsKey("refid") || (string)data["refid"] != UserWrapper.SyncId) {
                return false;
            }
            foreach (var f in SavedFields()) {
                if (data.TryGetValue(f.Name, out var value)) {
                    f.SetValue(null, value.ToObject(f.FieldType));
                }
            }
            if (data.TryGetValue("economy", out var economy)) {
                Economy.Load(new JSONObject((string)economy));
            }
        }
        catch (Exception e) {
            Debug.LogError("Game data could not be loaded: " + e.Message);
            return false;
        }
        LoadSoloSeries();
        gameLoaded = true;
        RaiseGameDataLoaded();
        return true;
    }

    // What each value of this class holds at start, taken once its field initialisers have run.
    static readonly Dictionary<FieldInfo, object> initialValues;

    static Game() {
        initialValues = typeof(Game).GetFields(STATIC_FIELDS).Where(f => !f.IsInitOnly && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType))
            .ToDictionary(f => f, f => f.GetValue(null));
        CreateEmptyCollections();
    }

    /// <summary>
    /// The solo series is kept in soloPlayManagerData with the rest of the game data, loaded with it
    /// or with the server's. A player with none saved starts a new series, which takes the running
    /// solo series experiment.
    /// </summary>
    static void LoadSoloSeries() {
        var series = SoloPlayManager.ManagerData;
        if (string.IsNullOrEmpty(soloPlayManagerData)) {
            series.ResetManagerData();
            soloPlayManagerData = series.ToString();
        }
        series.LoadFromString(soloPlayManagerData);
    }

    /// <summary>Puts every value of this class back to what it holds at start, for a logout or another user; the
    /// device's last launch time, recorded at the app's start with its LAST_LAUNCH_TIME key, stays.</summary>
    public static void Reset() {
        foreach (var entry in initialValues) {
            if (entry.Key.Name == nameof(lastLaunchTime)) continue;
            var value = entry.Value;
            // A list, set or map held at start is copied, so the start values stay as they were.
            if (value != null && !(value is string) && !entry.Key.FieldType.IsValueType) {
                value = Activator.CreateInstance(entry.Key.FieldType, value);
            }
            entry.Key.SetValue(null, value);
        }
        CreateEmptyCollections();
        global::SoloPlayManagerData.ManagerDataLoaded = false;
    }

    /// <summary>A new player's lists, sets and maps (the session's nudges too), profile texts, chat-quest lists and the texts
    /// the settings, profile, quest center and IDFA flow read start empty, not null.</summary>
    static void CreateEmptyCollections() {
        foreach (var f in SavedFields()) {
            if (f.FieldType != typeof(string) && f.GetValue(null) == null) {
                f.SetValue(null, Activator.CreateInstance(f.FieldType));
            }
        }
        nudgedPlayers = nudgedPlayers ?? new HashSet<string>();
        name = name ?? ""; firstName = firstName ?? ""; lastName = lastName ?? ""; username = username ?? ""; email = email ?? "";
        phoneNumber = phoneNumber ?? ""; gender = gender ?? ""; dateOfBirth = dateOfBirth ?? ""; about = about ?? ""; country = country ?? ""; referrer = referrer ?? "";
        weeklyTotalMovesPlayed = weeklyTotalMovesPlayed ?? ""; weeklyTotalPointsScored = weeklyTotalPointsScored ?? "";
        chattedUsersForQuest = chattedUsersForQuest ?? ""; chattedUsersForQuestCenter = chattedUsersForQuestCenter ?? "";
        settingsPanelButtonString = settingsPanelButtonString ?? ""; wowMomentsStr = wowMomentsStr ?? ""; questCenterAnimationData = questCenterAnimationData ?? "";
        iosIdfaV3Data = iosIdfaV3Data ?? "";
    }

    public static void ResetProfileParameters() {
        name = firstName = lastName = username = email = phoneNumber = gender = dateOfBirth = about = country = "";
        profilePic = 0;
        localProfilePicPath = "";
        uploadPhoto = false;
        dirtyBit = true;
    }
    #endregion

    #region profile
    public static void SetFirstAndLastName(string fullName) {
        fullName = (fullName ?? "").Trim();
        int space = fullName.IndexOf(' ');
        firstName = space < 0 ? fullName : fullName.Substring(0, space);
        lastName = space < 0 ? "" : fullName.Substring(space + 1).Trim();
        dirtyBit = true;
    }

    public static int GetAverageWordScore() {
        return (int)Math.Round(GetAverageWordScoreFloat());
    }

    public static float GetAverageWordScoreFloat() {
        return totalWordsPlayed == 0 ? 0f : (float)Math.Round((float)totalWordScore / totalWordsPlayed, 2);
    }

    public static int GetAverageGameScore() {
        return (int)Math.Round(GetAverageGameScoreFloat());
    }

    public static float GetAverageGameScoreFloat() {
        return totalCompletedGameCount == 0 ? 0f : (float)Math.Round((float)sumTotalCompletedGameScore / totalCompletedGameCount, 2);
    }

    /// <summary>Median of the moves played per day over the stored days.</summary>
    public static float GetMedianMove() {
        var moves = PSUtil.ConvertStringToIntList(movesPlayedPerDayList).OrderBy(m => m).ToList();
        if (moves.Count == 0) {
            return 0f;
        }
        int mid = moves.Count / 2;
        return moves.Count % 2 == 1 ? moves[mid] : (moves[mid - 1] + moves[mid]) / 2f;
    }

    public static int GetUserInstallDayCohort() {
        return Util.GetDaysSinceInstall();
    }

    /// <summary>Install-day cohort: up to 1 day 0, up to 7 days 1, up to 30 days 2, up to 120 days 3, older 4.</summary>
    public static int GetUserInstallDayCohortId() {
        int days = DaysSinceInstall;
        return days <= 1 ? 0 : days <= 7 ? 1 : days <= 30 ? 2 : days <= 120 ? 3 : 4;
    }

    public static string GetUserCohortString() {
        return GetUserInstallDayCohortId().ToString();
    }

    /// <summary>Counts the current day as active: one more DAU day, and a flag and the moves in the ten-day lists.</summary>
    static void UpdateDauDays() {
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        var days = PSUtil.ConvertStringToIntList(lastTenDauDays);
        var moves = PSUtil.ConvertStringToIntList(lastTenDaysMoves);
        if (lastUpdatedDauDate != today) {
            DateTime last;
            int gap = DateTime.TryParse(lastUpdatedDauDate, out last) ? Math.Max(1, (DateTime.Now.Date - last.Date).Days) : 1;
            for (int i = 1; i < gap && i < 10; i++) {
                days.Add(0);
                moves.Add(0);
            }
            days.Add(1);
            moves.Add(0);
            dauDays++;
            lastUpdatedDauDate = today;
        }
        moves[moves.Count - 1] = movesPlayedToday;
        lastTenDauDays = string.Join(",", days.Skip(Math.Max(0, days.Count - 10)));
        lastTenDaysMoves = string.Join(",", moves.Skip(Math.Max(0, moves.Count - 10)));
    }

    /// <summary>Rolls the per-day lists now if the day has changed, and again on each later day change.</summary>
    static void RegisterAndCheckForDayChange() {
        CheckForDayChange();
        GameEvents.DayChangeEvent -= CheckForDayChange;
        GameEvents.DayChangeEvent += CheckForDayChange;
    }

    /// <summary>
    /// On a new local day the finished day's counts join the seven-day lists (a zero for each day missed between)
    /// and today's counts start from zero.
    /// </summary>
    static void CheckForDayChange() {
        int today = DateTime.Now.DayOfYear;
        if (lastSyncDay == today) {
            return;
        }
        int missed = lastSyncDay == 0 ? -1 : Math.Min(7, (today - lastSyncDay + 366) % 366 - 1);
        lastSyncDay = today;
        if (missed < 0) {
            return;
        }
        movesPlayedPerDayList = RollDay(movesPlayedPerDayList, movesPlayedToday, missed);
        moveScoresPerDayList = RollDay(moveScoresPerDayList, moveScoresToday, missed);
        dwPlacedPerDayList = RollDay(dwPlacedPerDayList, dwPlacedToday, missed);
        twPlacedPerDayList = RollDay(twPlacedPerDayList, twPlacedToday, missed);
        dlPlacedPerDayList = RollDay(dlPlacedPerDayList, dlPlacedToday, missed);
        tlPlacedPerDayList = RollDay(tlPlacedPerDayList, tlPlacedToday, missed);
        movesPlayedToday = moveScoresToday = dwPlacedToday = twPlacedToday = dlPlacedToday = tlPlacedToday = 0;
        dirtyBit = true;
    }

    static string RollDay(string perDayList, int finishedDay, int missedDays) {
        var days = PSUtil.ConvertStringToIntList(perDayList);
        days.Add(finishedDay);
        days.AddRange(Enumerable.Repeat(0, missedDays));
        return string.Join(",", days.Skip(Math.Max(0, days.Count - 7)));
    }

    /// <summary>Days played in the last ten days.</summary>
    public static int GetLastTenDauDays() {
        return PSUtil.ConvertStringToIntList(lastTenDauDays).Sum();
    }

    /// <summary>The same count, as the quest center's entry check (TriggerQuestCenterAnimation) asks for it.</summary>
    public static int GetLastTenDauDaysDataForQc() {
        return GetLastTenDauDays();
    }

    /// <summary>Starts a new session when the last launch is more than half an hour ago.</summary>
    public static void CheckForSession() {
        long now = PSUtil.GetCurrentTimestamp();
        if (currentLaunchTime > 0 && now - currentLaunchTime < 1800) {
            return;
        }
        bool sameDay = currentLaunchTime > 0 && PSUtil.ConvertTimestampToDateTime(currentLaunchTime).Date == PSUtil.ConvertTimestampToDateTime(now).Date;
        currentLaunchTime = now;
        sessionCount++;
        perDaySessionCount = sameDay ? perDaySessionCount + 1 : 1;
        dirtyBit = true;
    }

    static void FireAdjustAndFirebaseEventsForSession() {
        Library.FirebaseEvents.FireFirebaseEvent("session" + sessionTurnCountList.Count + "_turns_" + sessionTurnCountList[sessionTurnCountList.Count - 1], true);
    }

    static void InitializeWeeklyStats(long weekTimestamp) {
        currentWeeklyTotalMovesPlayed = 0;
        currentWeeklyTotalPointsScored = 0;
        weeklyTotalMovesPlayed = weekTimestamp + ":0";
        weeklyTotalPointsScored = weekTimestamp + ":0";
    }

    /// <summary>
    /// A sync or save that did not finish leaves coins earned or spent meanwhile in the temporary fields; they are
    /// moved into the committed values so the next save carries them.
    /// </summary>
    public static void CheckAndForceUpdateCashValues(string source) {
        var temp = Economy.AddTempEconomyFields(new JSONObject());
        int increment, decrement;
        int.TryParse(temp.GetField("cshit").str, out increment);
        int.TryParse(temp.GetField("cshdt").str, out decrement);
        if (increment == 0 && decrement == 0) {
            return;
        }
        Economy.CashIncrement += increment;
        Economy.CashDecrement += decrement;
        Economy.ResetTempCashIncrementAndDecrement();
        dirtyBit = true;
        Debug.Log("Cash values updated after " + source + ": +" + increment + " -" + decrement);
    }

    /// <summary>Ends the word-to-earn tile rack's first-shown window once a day has passed since it opened.</summary>
    public static void CheckAndResetW2eGameParams() {
        if (w2eTileRackFirstShownTs != 0 && PSUtil.passesBasicSyncChecks(w2eTileRackFirstShownTs, 86400)) {
            w2eTileRackShownCount = 0;
            w2eTileRackFirstShownTs = 0;
            dirtyBit = true;
        }
    }
    #endregion

    #region nudges
    public static bool WasNudgedRecently(string refId) {
        return nudgedPlayers.Contains(refId);
    }

    public static void UpdateNudgeTimeForRefid(string refId) {
        nudgedPlayers.Add(refId);
    }
    #endregion

    #region weekly quests
    public static void UpdateWeeklyQuestTaskProgress(WeeklyQuests.TaskType task) {
        UpdateWeeklyQuestTaskProgress((int)task);
    }

    /// <summary>
    /// Adds progress to the current sub-quest of the weekly quest when it is of this type. data is what the move or
    /// action brings: the turn score, the words formed with their scores, the bonus squares covered ("dl tl dw tw"),
    /// or the ref id chatted with. Only one sub-quest completes per action; the caller clears QuestUpdateInProgress.
    /// </summary>
    public static void UpdateWeeklyQuestTaskProgress(int questType, object data = null) {
        WeeklyQuest quest = WeeklyQuests.CurrentQuest;
        if (quest == null || quest.QuestCompleted || questUpdateInProgress || currentQuestSubId >= quest.Quests.Count) {
            return;
        }
        SubQuest subQuest = quest.Quests[currentQuestSubId];
        float progress, target;
        float.TryParse(currentQuestProgress, out progress);
        float.TryParse(subQuest.QuestInfo, out target);
        if (subQuest.Type == (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_START_AND_PLAY) {
            // Starting a game is the first half, playing a turn in it the second.
            if (questType == (int)QUEST_TYPES.QUEST_TYPE_GAMES_STARTED && progress < 0.5f) progress = 0.5f;
            else if (questType == 100 && progress == 0.5f) progress = 1f;
            else return;
            target = 1f;
        }
        else if (subQuest.Type == questType) {
            progress += QuestProgressFor(questType, data);
        }
        else {
            return;
        }

        if (progress >= Math.Max(target, 1f)) {
            questUpdateInProgress = true;
            currentQuestSubId++;
            progress = 0;
            if (currentQuestSubId >= quest.Quests.Count) {
                currentQuestSubId = quest.Quests.Count - 1;
                questsCompleted += quest.Id + ",";
                quest.QuestCompleted = true;
            }
        }
        currentQuestProgress = progress.ToString();
        dirtyBit = true;
    }

    static float QuestProgressFor(int questType, object data) {
        var words = data as Dictionary<string, int>;
        switch (questType) {
            case (int)QUEST_TYPES.QUEST_TYPE_SCORE:
                return Convert.ToInt32(data);
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_30PLUS:
                return Convert.ToInt32(data) >= 30 ? 1 : 0;
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_JQXZ:
                return words == null ? 0 : words.Keys.Count(w => w.ToUpper().IndexOfAny(new[] { 'J', 'Q', 'X', 'Z' }) >= 0);
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_6LETTERS:
                return words == null ? 0 : words.Keys.Count(w => w.Length == 6);
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_7LETTERS:
                return words == null ? 0 : words.Keys.Count(w => w.Length == 7);
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_TW:
            case (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_DW:
                string[] squares = (data as string ?? "").Split(' ');
                int index = questType == (int)QUEST_TYPES.QUEST_TYPE_SPECIAL_INFO_TW ? 3 : 2;
                int covered;
                return squares.Length > index && int.TryParse(squares[index], out covered) && covered > 0 ? 1 : 0;
            case (int)QUEST_TYPES.QUEST_TYPE_CHAT_WITH_FRIENDS:
                string refId = data as string;
                if (string.IsNullOrEmpty(refId) || DidChatWithUserThisWeek(refId, true)) return 0;
                ChatStartedWithUserForWeek(refId, true);
                return 1;
            default:
                return 1;
        }
    }

    /// <summary>Brings the saved quest progress in line with the quest now running: a new quest starts from its first task.</summary>
    public static void CheckAndUpdateQuestInProgress() {
        WeeklyQuest quest = WeeklyQuests.CurrentQuest;
        if (quest == null) {
            return;
        }
        if (currentQuestId != quest.Id) {
            currentQuestId = quest.Id;
            currentQuestSubId = 0;
            currentQuestProgress = "0";
            currentQuestInfo = quest.GetEncodedString();
            dirtyBit = true;
        }
        if (!quest.QuestCompleted && GetQuestsCompletedArray().Contains(quest.Id)) {
            quest.QuestCompleted = true;
        }
    }

    public static bool CheckIfWeeklyQuestPresentAndIncomplete(int questType) {
        WeeklyQuest quest = WeeklyQuests.CurrentQuest;
        return quest != null && !quest.QuestCompleted && currentQuestSubId < quest.Quests.Count && quest.Quests[currentQuestSubId].Type == questType;
    }

    /// <summary>Ids of the completed quests, from the "id,id," string (the player's own when none is given).</summary>
    public static int[] GetQuestsCompletedArray(string questsCompletedString = null) {
        string s = (questsCompletedString ?? questsCompleted ?? "").Trim(',');
        return PSUtil.StringToIntArray(s);
    }
    #endregion

    #region server requests
    static void SendGameRequest(string action, JSONObject data) {
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, action, "game", data ?? new JSONObject(), false, true);
    }

    public static void SearchByUsername(string searchedName) {
        userSearchInProgress = true;
        var data = new JSONObject();
        data.AddField("un", searchedName);
        SendGameRequest("searchByUsername", data);
    }

    /// <summary>
    /// Search results: players joined by ',', each "refid:name:fbid:lastActive". The profiles go to the screen that
    /// asked (create screen or a friends screen).
    /// </summary>
    static void DecodeUserData(string users) {
        userSearchInProgress = false;
        var results = new Dictionary<string, object>();
        foreach (string user in (users ?? "").Split(',')) {
            string[] fields = user.Split(':');
            if (fields.Length < 4 || fields[0] == UserWrapper.SyncId) {
                continue;
            }
            long lastActive;
            long.TryParse(fields[3], out lastActive);
            results[fields[0]] = ProfileData.consumeServerData(fields[0], lastActive, 0, fields[1], 0, 0, 0, fields[2]);
        }
        CreateScreen.onsuccessfullUsernameFetch?.Invoke(results);
        FriendsScreen.onsuccessfullUsernameFetch?.Invoke(results);
        FriendsScreenV2.onsuccessfullUsernameFetch?.Invoke(results);
        FriendsScreenOld.onsuccessfullUsernameFetch?.Invoke(results);
        FbFriendList.onsuccessfullUsernameFetch?.Invoke(results);
    }

    public static void SearchForLoginData(string syncId) {
        var data = new JSONObject();
        data.AddField("sid", syncId);
        SendGameRequest("searchForLoginData", data);
    }

    public static void GetReferrals() {
        SendGameRequest("getReferrals", null);
    }

    /// <summary>The Facebook friends who play, as Friends keeps them; their Facebook ids are sent.</summary>
    public static void NotifyPlayingFriends(List<Friend2> playingFriends) {
        NotifyPlayingFriends(playingFriends.ConvertAll(f => f.FbId));
    }

    /// <summary>A new player tells the Facebook friends who already play; once.</summary>
    public static void NotifyPlayingFriends(List<string> fbPlayingFriends) {
        if (!notifyFriends || fbPlayingFriends == null || fbPlayingFriends.Count == 0) {
            return;
        }
        var data = new JSONObject();
        data.AddField("fids", string.Join(",", fbPlayingFriends));
        data.AddField("pname", Name);
        SendGameRequest("notifyFriends", data);
        notifyFriends = false;
        dirtyBit = true;
    }

    /// <summary>Asks for the unique words formed, at most once a day; the reply fills uniqueWordsFormed.</summary>
    static void DownloadUwf() {
        if (!PSUtil.passesBasicSyncChecks(uniqueWordsLastSync, 86400)) {
            return;
        }
        uniqueWordsLastSync = PSUtil.GetCurrentTimestamp();
        SendGameRequest("getUwf", null);
    }

    /// <summary>Asks for the bots' win and loss counts against this player, at most once a day.</summary>
    static void DownloadBotStats() {
        if (!PSUtil.passesBasicSyncChecks(botStatsLastSync, 86400)) {
            return;
        }
        botStatsLastSync = PSUtil.GetCurrentTimestamp();
        SendGameRequest("getBotStats", null);
    }
    #endregion

    public static Sprite LoadMysteryBoxSprite(MysteryBox.Mbox boxType) {
        Sprite sprite;
        if (!mysteryBoxSprites.TryGetValue(boxType, out sprite) || sprite == null) {
            sprite = mysteryBoxSprites[boxType] = WarsAssetLoader.mainAtlas.GetSprite(boxType.ToString().Substring(0, 1) + boxType.ToString().Substring(1).ToLower() + "MysteryBox");
        }
        return sprite;
    }
}
