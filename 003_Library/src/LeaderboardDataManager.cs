using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static store for the classic leaderboard: the downloaded schedule (LeaderboardsMap, keyed by leaderboard id),
/// the current leaderboard, the player's bucket (allocated by the game server) and the bucket's players and bots.
/// Works like EventsDataManager; the bucket's players, bots and save format are those of MiniGameEventData.
/// A leaderboard is active from its start for LbActiveDays days, then shows its results until its end.
/// </summary>
public static class LeaderboardDataManager
{
    private const string FILE_LB_CONFIG = "leaderboardConfig.cfg";
    private const string FILE_LB_DATA = "leaderboardData.dat";
    private static readonly string[] mandatoryFields = { "version", "schema", "config" };
    private const string CONTROLLER = "leaderboard";
    private const string ACTION_ALLOCATE = "allocateLb";
    private const string ACTION_FETCH_PLAYERS = "fetchLbPlayers";
    private const string DELIMITER_COMMA = ",";
    private const int LIST_REFRESH_TIME = 300;
    private const int ALLOCATE_RETRY_TIME = 60;
    private const int CONFIG_REFRESH_INTERVAL = 12 * 60 * 60;
    private const long SECONDS_IN_DAY = 86400;

    private static Dictionary<int, Leaderboard> leaderboardsMap = new Dictionary<int, Leaderboard>();
    private static MiniGameEventData lbData = new MiniGameEventData(0, "");
    private static Dictionary<string, int> friendsScores = new Dictionary<string, int>();
    private static string configData = "";
    private static long lastConfigDownloadTime = 0;
    private static long lastAllocateRequestTime = 0;
    private static int nextBucketLbId = -1;
    private static int introShownLbId = -1;
    private static long introShownDay = -1;
    private static int resultsSeenLbId = -1;
    private static int curPlayerPos = 0;
    private static bool dataLoaded = false;

    public static Dictionary<int, Leaderboard> LeaderboardsMap => leaderboardsMap;
    public static Leaderboard CurrentLeaderboard { get; private set; }
    public static long LastLeaderboardScreenOpened { get; set; }
    public static int RankAnimationStartTrackingTurn { get; set; }
    /// <summary>True while the points of a single-use booster bought on this turn (bingo popup) wait to be added.</summary>
    public static bool BoosterUsed => GameboardLbScore.LbBoostedScoreValue > 0;
    /// <summary>The position before the last change of CurPlayerPos.</summary>
    public static int LastPlayerPos { get; private set; }
    public static int CurPlayerPos
    {
        get => curPlayerPos;
        set
        {
            if (value == curPlayerPos) return;
            LastPlayerPos = curPlayerPos;
            curPlayerPos = value;
        }
    }

    /// <summary>Moves a bought booster gives: the runtime value plus the level perk's extra moves.</summary>
    public static int BoosterMoveCount => Runtime.LeaderboardBoosterMoveCount + (LevelProgressionManager.IsFeatureOn ? LevelProgressionManager.ManagerData.BoosterExtraMoves : 0);

    public static void Initialize()
    {
        ProfileManager.addProfiles += AddRefidsForProfileSync;
        TimeManager.OnServerTimeFetched += PerformLeaderboardTasks;
    }

    private static void AddRefidsForProfileSync()
    {
        HashSet<string> refids = new HashSet<string>(lbData.LeaderboardRealPlayers.Keys.Concat(friendsScores.Keys));
        refids.Remove(UserWrapper.SyncId);
        ProfileManager.AddToProfilesToSync(refids);
    }

    public static bool IsLeaderboardUnlocked()
    {
        return LevelProgressionManager.IsFeatureOn
            ? LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockClassicLB)
            : Game.TotalTurnCount >= Runtime.MinMovesToUnlockLeaderboard;
    }

    public static bool IsLeaderBoardActive()
    {
        return CurrentLeaderboard != null && CurrentLeaderboard.State == LEADERBOARD_STATE.ACTIVE && Game.ServerTime <= CurrentLeaderboard.LbActiveEndTs;
    }

    /// <summary>The board can be shown once it is unlocked and the player has a bucket in the current leaderboard.</summary>
    public static bool CanViewLeaderboard()
    {
        return IsLeaderboardUnlocked() && CurrentLeaderboard != null && !string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId);
    }

    public static bool CanShowLbScoreInGameboard()
    {
        return CanViewLeaderboard() && IsLeaderBoardActive();
    }

    public static void Load()
    {
        if (dataLoaded) return;
        dataLoaded = true;
        try
        {
            configData = Util.LoadTextFromFile(FILE_LB_CONFIG, true);
        }
        catch (Exception e)
        {
            Debug.LogError("Could not load leaderboard config : " + e.Message);
        }
        LoadLeaderboardData();
        if (string.IsNullOrEmpty(configData)) FetchLeaderboardConfig();
        else ParseConfig();
        CheckAndSetCurrentLeaderboard("load");
    }

    private static void LoadLeaderboardData()
    {
        string data = string.Empty;
        try
        {
            data = Util.LoadTextFromFile(FILE_LB_DATA, true);
        }
        catch (Exception e)
        {
            Debug.LogError("Could not load leaderboard data : " + e.Message);
        }
        if (string.IsNullOrEmpty(data)) return;
        JSONObject json = new JSONObject(data);
        lastConfigDownloadTime = json.GetField("lcdt").i;
        LastLeaderboardScreenOpened = json.GetField("lso").i;
        nextBucketLbId = (int)json.GetField("nbl").i;
        introShownLbId = (int)json.GetField("isl").i;
        introShownDay = json.GetField("isd").i;
        resultsSeenLbId = (int)json.GetField("rsl").i;
        lbData = new MiniGameEventData();
        lbData.DecodeJsonObject(json.GetField("lb"));
    }

    private static void SaveLeaderboardData()
    {
        JSONObject json = new JSONObject();
        json.SetField("lcdt", lastConfigDownloadTime);
        json.SetField("lso", LastLeaderboardScreenOpened);
        json.AddField("nbl", nextBucketLbId);
        json.AddField("isl", introShownLbId);
        json.SetField("isd", introShownDay);
        json.AddField("rsl", resultsSeenLbId);
        json.SetField("lb", lbData.GetJsonObject());
        Util.WriteTextToFile(FILE_LB_DATA, json.Print(false));
    }

    /// <summary>Logout: the player's leaderboard data goes; the schedule stays.</summary>
    public static void ResetLeaderboardData()
    {
        lbData = new MiniGameEventData(0, "");
        friendsScores.Clear();
        nextBucketLbId = introShownLbId = resultsSeenLbId = -1;
        introShownDay = -1;
        LastLeaderboardScreenOpened = 0;
        curPlayerPos = 0;
        LastPlayerPos = 0;
        CurrentLeaderboard = null;
        SaveLeaderboardData();
    }

    /// <summary>Runs from the frame tick and when server time arrives.</summary>
    public static void PerformLeaderboardTasks()
    {
        if (!IsLeaderboardUnlocked()) return;
        CheckAndSetCurrentLeaderboard("tasks");
        if (IsLeaderBoardActive())
        {
            lbData.LeaderboardScore = Game.LeaderboardScore;
            lbData.CheckAndUpdateLeaderboardBotScores();
        }
        CheckAndFetchLeaderboardList();
        FetchLeaderboardConfig();
    }

    /// <summary>A new bundle version on the runtime: the schedule is fetched again at once.</summary>
    public static void UpdateBundle()
    {
        lastConfigDownloadTime = 0;
        FetchLeaderboardConfig();
    }

    private static void FetchLeaderboardConfig()
    {
        if (PSUtil.GetCurrentTimestamp() < lastConfigDownloadTime + CONFIG_REFRESH_INTERVAL) return;
        JSONObject extraData = new JSONObject();
        extraData.AddField("fileName", FILE_LB_CONFIG);
        string url = PSConstants.CONFIG_SERVER + "/leaderboards/" + Runtime.LeaderboardBundleVersion + "/config.json";
        ConnectionWrapper.Conn.DownloadFile(url, "leaderboardFile", "fetch", extraData.Print(false));
    }

    public static void HandleDownloadedData(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            configData = data;
            Util.WriteTextToFile(FILE_LB_CONFIG, data);
            ParseConfig();
            CheckAndSetCurrentLeaderboard("download");
        }
        lastConfigDownloadTime = PSUtil.GetCurrentTimestamp();
        SaveLeaderboardData();
    }

    /// <summary>
    /// The schedule has the events config's shape: "schema" names the columns, each "config" row holds one
    /// leaderboard (id, st, et, days, name, pcount, bot_perc). A bad row is skipped.
    /// </summary>
    private static void ParseConfig()
    {
        if (string.IsNullOrEmpty(configData)) return;
        JSONObject json = new JSONObject(configData);
        if (!json.HasFields(mandatoryFields))
        {
            Debug.LogError("Leaderboard config file is corrupt");
            return;
        }
        Dictionary<string, int> keyIndex = new Dictionary<string, int>();
        List<JSONObject> schema = json.GetField("schema").list;
        for (int i = 0; i < schema.Count; i++) keyIndex[schema[i].str] = i;
        foreach (JSONObject row in json.GetField("config").list)
        {
            try
            {
                List<JSONObject> d = row.list;
                Leaderboard lb = new Leaderboard((int)d[keyIndex["id"]].i, d[keyIndex["st"]].i, d[keyIndex["et"]].i, (int)d[keyIndex["days"]].i,
                    d[keyIndex["name"]].str, (int)d[keyIndex["pcount"]].i, (int)d[keyIndex["bot_perc"]].i);
                leaderboardsMap[lb.Id] = lb;
            }
            catch (Exception e)
            {
                Debug.LogError("Error parsing leaderboard config : " + e.Message);
            }
        }
    }

    /// <summary>
    /// Picks the leaderboard running at server time (made afresh, so its state is current). When it is a new one,
    /// the last leaderboard's score, boosters, players and bots are dropped, and a bucket already allocated for it
    /// becomes the current bucket.
    /// </summary>
    public static void CheckAndSetCurrentLeaderboard(string trackS)
    {
        long now = Game.ServerTime;
        Leaderboard found = leaderboardsMap.Values.Where(lb => lb.StartTs <= now && now <= lb.EndTs).OrderByDescending(lb => lb.StartTs).FirstOrDefault();
        if (found == null)
        {
            CurrentLeaderboard = null;
            return;
        }
        CurrentLeaderboard = new Leaderboard(found.Id, found.StartTs, found.EndTs, found.LbActiveDays, found.LbName, found.PlayersCount, found.BotPercentage);
        leaderboardsMap[found.Id] = CurrentLeaderboard;
        if (found.Id == Game.LeaderboardCurrentEventId) return;

        Track.TrackCounter("leaderboard", "change", Game.LeaderboardCurrentEventId.ToString(), found.Id.ToString(), trackS);
        Game.ResetLeaderboardValues();
        Game.LeaderboardCurrentEventId = found.Id;
        Game.SetLeaderboardCurrentBucketId(nextBucketLbId == found.Id ? Game.LeaderboardNextBucketId : "");
        Game.SetLeaderboardNextBucketId("");
        nextBucketLbId = -1;
        lbData = new MiniGameEventData(0, Game.LeaderboardCurrentBucketId);
        if (!string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId)) lbData.CreateLeaderboardBotList(found.PlayersCount, found.BotPercentage);
        friendsScores.Clear();
        curPlayerPos = 0;
        LastPlayerPos = 0;
        SaveLeaderboardData();
    }

    /// <summary>
    /// Runs after each move: asks the game server for a bucket in the active leaderboard, or, while the current one
    /// shows its results, in the next one.
    /// </summary>
    public static void CheckAndAllocateUser()
    {
        if (!IsLeaderboardUnlocked()) return;
        if (CurrentLeaderboard == null) CheckAndSetCurrentLeaderboard("allocate");
        Leaderboard target = null;
        if (IsLeaderBoardActive() && string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
            target = CurrentLeaderboard;
        else if (!IsLeaderBoardActive() && string.IsNullOrEmpty(Game.LeaderboardNextBucketId))
            target = GetNextLeaderboard();
        if (target == null || PSUtil.GetCurrentTimestamp() < lastAllocateRequestTime + ALLOCATE_RETRY_TIME) return;

        lastAllocateRequestTime = PSUtil.GetCurrentTimestamp();
        JSONObject postData = new JSONObject();
        postData.AddField("aws", Game.GetAverageWordScore().ToString());
        postData.AddField("lbId", target.Id.ToString());
        postData.AddField("expTs", target.EndTs.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, ACTION_ALLOCATE, CONTROLLER, postData, true, true);
    }

    private static Leaderboard GetNextLeaderboard()
    {
        return leaderboardsMap.Values.Where(lb => lb.StartTs > Game.ServerTime).OrderBy(lb => lb.StartTs).FirstOrDefault();
    }

    /// <summary>Start of the next leaderboard, 0 when none is scheduled.</summary>
    public static long GetNextLeaderboardStartTime()
    {
        Leaderboard next = GetNextLeaderboard();
        return next != null ? next.StartTs : 0;
    }

    public static void ResponseHandler(string data)
    {
        JSONObject json = new JSONObject(data);
        if (!json.GetField("s").b) return;
        JSONObject responseData = json.GetField("d");
        if (PSUtil.IsJsonObjectNull(responseData)) return;
        switch (json.GetField("a").str)
        {
            case ACTION_ALLOCATE:
                HandleAllocateUser(responseData);
                break;
            case ACTION_FETCH_PLAYERS:
                HandleFetchPlayers(responseData);
                break;
        }
    }

    /// <summary>The answer names the leaderboard and the bucket: {"lbId": "7", "bucketId": "..."}.</summary>
    private static void HandleAllocateUser(JSONObject data)
    {
        int lbId;
        int.TryParse(data.GetField("lbId").str, out lbId);
        string bucketId = data.GetField("bucketId").str;
        if (string.IsNullOrEmpty(bucketId) || !leaderboardsMap.ContainsKey(lbId)) return;
        Leaderboard lb = leaderboardsMap[lbId];
        if (lbId == Game.LeaderboardCurrentEventId)
        {
            Game.SetLeaderboardCurrentBucketId(bucketId);
            lbData.LeaderboardBucketId = bucketId;
            lbData.CreateLeaderboardBotList(lb.PlayersCount, lb.BotPercentage);
            CheckAndFetchLeaderboardList();
        }
        else
        {
            Game.SetLeaderboardNextBucketId(bucketId);
            nextBucketLbId = lbId;
        }
        SaveLeaderboardData();
        Track.TrackCounter("leaderboard", "assign", lbId.ToString(), bucketId, lb.PlayersCount.ToString(), lb.BotPercentage.ToString());
    }

    /// <summary>Asks for the scores of the bucket's real players and of the player's friends, at most every few minutes.</summary>
    public static void CheckAndFetchLeaderboardList()
    {
        if (!CanViewLeaderboard() || Game.ServerTime < lbData.LastPlayersListUpdate + LIST_REFRESH_TIME) return;
        int botCount = CurrentLeaderboard.PlayersCount * CurrentLeaderboard.BotPercentage / 100;
        JSONObject postData = new JSONObject();
        postData.AddField("count", (CurrentLeaderboard.PlayersCount - botCount - 1).ToString());
        postData.AddField("lbid", Game.LeaderboardCurrentBucketId);
        postData.AddField("refids", string.Join(DELIMITER_COMMA, lbData.LeaderboardRealPlayers.Keys));
        postData.AddField("friends", string.Join(DELIMITER_COMMA, FriendsDataManager.GetAllFriends()));
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, ACTION_FETCH_PLAYERS, CONTROLLER, postData, true, true);
    }

    /// <summary>"data" and "friends" are "refId:score" lists joined by commas.</summary>
    private static void HandleFetchPlayers(JSONObject data)
    {
        string players = data.HasField("data") ? data.GetField("data").str : "";
        lbData.UpdateLeaderboardRealPlayers(players.Split(new[] { DELIMITER_COMMA }, StringSplitOptions.RemoveEmptyEntries));
        if (data.HasField("friends"))
        {
            foreach (string entry in data.GetField("friends").str.Split(new[] { DELIMITER_COMMA }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(':');
                int score;
                if (parts.Length == 2 && int.TryParse(parts[1], out score)) friendsScores[parts[0]] = score;
            }
        }
        SaveLeaderboardData();
        ProfileManager.SyncFullProfiles(true);
    }

    /// <summary>Real players, bots and the player (placed above equal scores), best first.</summary>
    public static List<KeyValuePair<string, int>> GetSortedLeaderboardList()
    {
        lbData.LeaderboardScore = Game.LeaderboardScore;
        return lbData.GetSortedLeaderboardList();
    }

    /// <summary>The player and up to maxCount friends with a score, best first; only the player when friends are left out.</summary>
    public static List<KeyValuePair<string, int>> GetSortedLeaderboardFriendsList(int maxCount, bool includeFriends)
    {
        Dictionary<string, int> scores = new Dictionary<string, int>();
        if (includeFriends)
        {
            foreach (string refId in FriendsDataManager.GetAllFriends())
            {
                if (scores.Count >= maxCount) break;
                if (friendsScores.ContainsKey(refId)) scores[refId] = friendsScores[refId];
                else if (lbData.LeaderboardRealPlayers.ContainsKey(refId)) scores[refId] = lbData.LeaderboardRealPlayers[refId];
            }
        }
        scores[UserWrapper.SyncId] = Game.LeaderboardScore;
        return Util.SortDictionaryByValue(scores);
    }

    /// <summary>1-based position of the player in the current bucket; 0 without one.</summary>
    public static int GetPlayerPosInCurrentLeaderboard()
    {
        if (string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId)) return 0;
        lbData.LeaderboardScore = Game.LeaderboardScore;
        return lbData.GetUserRank();
    }

    public static void AddLeaderboardScoreForBot(string refId, int scoreToAdd)
    {
        if (lbData.LeaderboardBots.ContainsKey(refId)) lbData.LeaderboardBots[refId] += scoreToAdd;
    }

    /// <summary>Seconds until the next berserk window that opens before the current leaderboard stops; 0 when none does.</summary>
    public static long GetTimeUntilNextBerserkInCurrentLeaderboard()
    {
        if (!IsLeaderBoardActive()) return 0;
        long now = Game.ServerTime;
        DateTime dt = PSUtil.ConvertTimestampToDateTime(now);
        long next = now - (long)(dt - dt.Date).TotalSeconds + Runtime.LeaderboardBerserkModeStartTimeSeconds;
        if (next <= now) next += SECONDS_IN_DAY;
        return next < CurrentLeaderboard.LbActiveEndTs ? next - now : 0;
    }

    /// <summary>
    /// Which intro popup is due (see LeaderboardIntroPopupGameboardV2): 1 the first view of an active leaderboard,
    /// 2 a later day of it, 3 its last day, LbState.LeaderboardResultsForUser once it has ended; -1 when none is due.
    /// </summary>
    public static int GetIntroPopupIndex()
    {
        if (!CanViewLeaderboard()) return -1;
        if (!IsLeaderBoardActive()) return resultsSeenLbId == CurrentLeaderboard.Id ? -1 : (int)LbState.LeaderboardResultsForUser;
        long day = (Game.ServerTime - CurrentLeaderboard.StartTs) / SECONDS_IN_DAY;
        if (introShownLbId != CurrentLeaderboard.Id) return 1;
        if (day <= introShownDay) return -1;
        return day >= CurrentLeaderboard.LbActiveDays - 1 ? 3 : 2;
    }

    /// <summary>Marks the intro popup now due as seen.</summary>
    public static void SetIntroPopupValues()
    {
        if (CurrentLeaderboard == null) return;
        if (IsLeaderBoardActive())
        {
            introShownLbId = CurrentLeaderboard.Id;
            introShownDay = (Game.ServerTime - CurrentLeaderboard.StartTs) / SECONDS_IN_DAY;
        }
        else resultsSeenLbId = CurrentLeaderboard.Id;
        SaveLeaderboardData();
    }
}
