/*
 * Keeps all mini-game event state in static fields: event definitions parsed from a config file,
 * and per-event player data (leaderboard bucket, scores, bots) saved to and loaded from a local
 * file. Load reads the cached config and saved data once, then parses the config into eventsMap.
 * Initialize hooks PerformEventsTasks to each server-time fetch, which sends end-of-event
 * tracking, advances bot scores, requests leaderboard players and refetches the config. Server
 * replies come back through ResponseHandler and HandleDownloadedData and update the same maps.
 * Many loops index eventsMap with keys taken from eventDataMap without a check, so each saved
 * event needs a matching definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class EventsDataManager
{
    private const string FILE_EVENTS_CONFIG = "eventConfig.cfg";
    /// <summary>
    /// ParseConfigAndSetEvents drops the whole config if any one of these top-level fields is
    /// missing.
    /// </summary>
    private static readonly string[] mandatoryFields = { "version", "generatedTs", "schema", "config" };

    private const string FILE_EVENTS_DATA = "eventData.dat";

    /// <summary>
    /// Maps each schema field name to its position in a config row; cleared and rebuilt on every
    /// parse.
    /// </summary>
    private static Dictionary<string, int> keyIndexDict = new Dictionary<string, int>();
    private static string eventsConfigData = "";
    /// <summary>
    /// Saved as lcdt; FetchEventsConfig sends no request until CONFIG_REFRESH_INTERVAL seconds have
    /// passed since this value.
    /// </summary>
    private static long lastConfigDownloadTime = 0;
    /// <summary>
    /// Event definitions by event id; a parse adds or replaces entries but nothing here removes
    /// them.
    /// </summary>
    private static Dictionary<int, MiniGameEvent> eventsMap = new Dictionary<int, MiniGameEvent>();
    /// <summary>
    /// Per-event player state, created when the user is allocated a bucket or first scores in an
    /// event.
    /// </summary>
    private static Dictionary<int, MiniGameEventData> eventDataMap = new Dictionary<int, MiniGameEventData>();

    private const string ACTION_ALLOCATE = "allocateMgEvent";
    private const string ACTION_FETCH_AND_UPDATE_PLAYERS = "fetchAndUpdateMgEventPlayers";
    private const string ACTION_UPDATE_EVENT_SCORE = "updateMgEventScore";

    private const string KEY_EVENT_ID = "eventId";
    private const string KEY_MINI_GAME = "mini_game";
    private const string KEY_START_TIME = "st";
    private const string KEY_END_TIME = "et";
    private const string KEY_PLAYER_COUNT = "pcount";
    private const string KEY_BOT_PERCENTAGE = "bot_perc";
    private const string KEY_MIN_BUILD = "min_build";
    private const string KEY_PAYER = "pay";
    private const string KEY_MIN_MOVES = "ttc";

    /// <summary>
    /// Seconds between player-list requests for one event.
    /// </summary>
    private const int LIST_REFRESH_TIME = 300;
    private const int CONFIG_REFRESH_INTERVAL = 12 * 60 * 60;
    /// <summary>
    /// Saved data for an event is kept until five days after its end time.
    /// </summary>
    private const int EVENT_DATA_SAVE_DURATION = 5 * 24 * 60 * 60;

    public static Dictionary<int, MiniGameEvent> EventsMap => eventsMap;
    public static Dictionary<int, MiniGameEventData> EventDataMap => eventDataMap;
    private static bool dataLoaded = false;
    /// <summary>
    /// -1 means no card has been chosen yet in this session.
    /// </summary>
    private static int bestMatchCardIndex = -1;
    /// <summary>
    /// Starts at -1 so the first downloaded version always counts as newer for tracking.
    /// </summary>
    private static int curConfigVersion = -1;

    /// <summary>
    /// Points earned since the last day change; CheckAndPerformDayChangeTasks moves it into the
    /// per-day list.
    /// </summary>
    private static int pointsEarnedToday = 0;
    public static int BestMatchCardIndex
    {
        get
        {
            if (bestMatchCardIndex == -1)
            {
                // Draws once, redraws while the result equals the contact index, then keeps the
                // value for the rest of the session.
                bestMatchCardIndex = PSUtil.getRandomIntInRange(0, 5);
                while (bestMatchCardIndex == ContactManager.instance.contactIndex)
                {
                    bestMatchCardIndex = PSUtil.getRandomIntInRange(0, 5);
                }
            }
            return bestMatchCardIndex;
        }
    }

    /// <summary>
    /// Comma-separated points per day, oldest first; the default is seven zeros.
    /// </summary>
    private static string pointsEarnedPerDayList;

    public static string PointsEarnedPerDayList => pointsEarnedPerDayList;

    private const string DELIMITER_COMMA = ",";

    private const string DELIMITER_UNDERSCORE = "_";
    // delimiter to be used for main generic serialization
    private const string EVENT_DELIMITER = ":-;";

    private const string FIELD_DELIMITER = "|-^";

    /// <summary>
    /// Saved as epvftd and reset to 0 on each day change.
    /// </summary>
    private static int eventsPopupViewForTheDay = 0;
    public static int EventsPopupViewForTheDay
    {
        get { return eventsPopupViewForTheDay; }
        set
        {
            eventsPopupViewForTheDay = value;
        }
    }

    public static void Initialize()
    {
        // Once subscribed, every server-time fetch runs PerformEventsTasks, and every profile sync
        // pulls in the leaderboard player refids.
        ProfileManager.addProfiles += AddRefidsForProfileSync;
        TimeManager.OnServerTimeFetched += PerformEventsTasks;
    }

    public static void AddRefidsForProfileSync()
    {
        Logger.Log(Logger.ActionLogType.FullProfileSync, "ADD method called : EVENTS");
        // Collects distinct, non-empty refids of real leaderboard players across all events,
        // leaving out the local user's own SyncId.
        HashSet<string> refidsHashSet = new HashSet<string>();
        foreach (KeyValuePair<int, MiniGameEventData> entry in eventDataMap)
        {
            foreach (KeyValuePair<string, int> data in entry.Value.LeaderboardRealPlayers)
            {
                string refid = data.Key;
                if (Util.IsStringEmptyOrPresentInHashSet(refid, refidsHashSet) || refid.Equals(UserWrapper.SyncId))
                {
                    continue;
                }
                refidsHashSet.Add(refid);
            }
        }

        ProfileManager.AddToProfilesToSync(refidsHashSet);
    }

    public static bool IsEventsUnlocked()
    {
        return IsEventsEnabled && IsEventsRequirementsMet;
    }

    public static bool IsEventsEnabled => Experiments.MiniGames != 0;

    public static bool IsEventsRequirementsMet
    {
        get
        {
            // With level progression on, events unlock through a level reward; otherwise the total
            // turn count must reach the runtime threshold.
            return LevelProgressionManager.IsFeatureOn ?
                LevelProgressionManager.CheckIfRewardUnlocked( LevelReward.UnlockEvents)
                :
                (Game.TotalTurnCount >= Runtime.UnlockTurnCountEvents);
        }
    }

    public static void Load()
    {
        // The guard matters because LoadEventsData uses Dictionary.Add, which throws on a key that
        // is already present, and CheckAndPerformDayChangeTasks calls Load again.
        if (dataLoaded)
        {
            return;
        }
        dataLoaded = true;

        // Config text and saved data must both be in memory before parsing fills eventsMap, since
        // the saved data is read against those definitions.
        LoadEventsConfigData();
        LoadEventsData();
        ParseConfigAndSetEvents();
    }

    public static void PerformEventsTasks()
    {
        // While events are locked, none of the tasks below run, including the config fetch.
        if (!IsEventsUnlocked())
            return;

        CheckAndSendEventEndTracking();
        CheckAndUpdateLeaderboardBotScores();
        CheckAndFetchAndUpdateEventsLbPlayers();
        FetchEventsConfig();
    }

    public static void FetchEventsConfig()
    {
        long currentTime = PSUtil.GetCurrentTimestamp();
        // Example: a last download at T blocks requests until T + 43200.
        if (currentTime < lastConfigDownloadTime + CONFIG_REFRESH_INTERVAL)
        {
            return;
        }

        System.String url = PSConstants.CONFIG_SERVER + "/staging/events/10/YOUR_CONFIG_ID/config.json";
        JSONObject extraData = new JSONObject();
        extraData.AddField("fileName", FILE_EVENTS_CONFIG);
        // The request is only sent here; lastConfigDownloadTime changes only when
        // HandleDownloadedData runs.
        ConnectionWrapper.Conn.DownloadFile(url, "events", "fetch", extraData.Print(false));
    }

    public static void HandleDownloadedData(string data)
    {
        // Empty data keeps the current config, but the time below is still stamped, so the next
        // request waits a full interval.
        if (!string.IsNullOrEmpty(data))
        {
            eventsConfigData = data;
            SaveEventsConfigData(data);
            ParseConfigAndSetEvents(true);
        }
        lastConfigDownloadTime = PSUtil.GetCurrentTimestamp();
    }

    private static void SaveEventsConfigData(string dataString)
    {
        Util.WriteTextToFile(FILE_EVENTS_CONFIG, dataString);
    }

    public static void LoadEventsConfigData()
    {
        if (!IsEventsEnabled)
        {
            return;
        }

        string data = string.Empty;
        try
        {
            data = Util.LoadTextFromFile(FILE_EVENTS_CONFIG, true);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Could not load contents from events file : " + e.Message);
        }
        // With no cached config a download is requested; during Load this runs before
        // LoadEventsData restores lcdt, so the interval check sees 0.
        if (string.IsNullOrEmpty(data))
        {
            FetchEventsConfig();
        }
        else
        {
            eventsConfigData = data;
        }
    }

    public static void SaveEventsData()
    {
        if (!IsEventsEnabled)
        {
            return;
        }

        JSONObject jsonObject = new JSONObject();
        // lcdt is stored as a number and pet as a string; LoadEventsData reads them back with .i
        // and .str.
        jsonObject.SetField("lcdt", lastConfigDownloadTime);
        jsonObject.SetField("pepdl", pointsEarnedPerDayList);
        jsonObject.SetField("pet", pointsEarnedToday.ToString());

        if (eventDataMap.Count > 0)
        {
            JSONObject eventObject = new JSONObject();
            foreach (KeyValuePair<int, MiniGameEventData> entry in eventDataMap)
            {
                // An entry with no definition is logged and skipped, so it is dropped from the
                // saved file.
                if (!eventsMap.ContainsKey(entry.Key))
                {
                    //list to old event and not showing now, so should not be saved
                    FirebaseCrashlyticsManager.LogException(new Exception("EventsDataManager SaveEventsData: " + entry.Key.ToString()));
                    continue;
                }
                // Example: an event ending at E is written only while ServerTime < E + 432000.
                if (eventsMap[entry.Key].EndTs + EVENT_DATA_SAVE_DURATION > Game.ServerTime)
                {
                    //add only those events that are not too old
                    eventObject.SetField(entry.Key.ToString(), entry.Value.GetJsonObject());
                }
            }
            jsonObject.SetField("eventJson", eventObject);
        }

        jsonObject.AddField("epvftd", eventsPopupViewForTheDay);
        Util.WriteTextToFile(FILE_EVENTS_DATA, jsonObject.Print(false));
    }

    private static void LoadEventsData()
    {
        if (!IsEventsEnabled)
        {
            return;
        }

        string data = string.Empty;
        try
        {
            data = Util.LoadTextFromFile(FILE_EVENTS_DATA, true);
        }
        catch (Exception e)
        {
            Debug.LogError("Could not load contents from events LB players file : " + e.Message);
        }
        if (!string.IsNullOrEmpty(data))
        {
            //with assumption that existing save data is correct
            JSONObject lbDataJson = new JSONObject(data);
            // lcdt is read without a HasField check, since every save writes it.
            lastConfigDownloadTime = lbDataJson.GetField("lcdt").i;

            // pet is read only when pepdl is present, because both are written together.
            if (lbDataJson.HasField("pepdl"))
            {
                pointsEarnedPerDayList = lbDataJson.GetField("pepdl").str;
                int.TryParse(lbDataJson.GetField("pet").str, out pointsEarnedToday);
            }
            else
            {
                // A file without pepdl starts the history at seven zero days.
                pointsEarnedPerDayList = "0,0,0,0,0,0,0"; //first time setup with assumption that user is not playing word strike, will changed later in next run of code
            }
            if (lbDataJson.HasField("eventJson"))
            {
                JSONObject eventData = lbDataJson.GetField("eventJson");
                foreach (string key in eventData.keys)
                {
                    MiniGameEventData miniGameEventData = new MiniGameEventData();
                    miniGameEventData.DecodeJsonObject(eventData.GetField(key));
                    // Keys are event ids written as strings; Add throws on a repeated id, which
                    // the dataLoaded guard in Load prevents.
                    eventDataMap.Add(Convert.ToInt32(key), miniGameEventData);
                }
            }

            if (lbDataJson.HasField("epvftd"))
            {
                // The JSON number is turned into text and parsed; if parsing fails the count
                // becomes 0.
                int.TryParse(lbDataJson.GetField("epvftd").ToString(), out eventsPopupViewForTheDay);
            }
        }

    }

    /// <summary>
    /// isDownload only decides whether a version change is tracked; parsing is the same for cached
    /// and downloaded text.
    /// </summary>
    private static void ParseConfigAndSetEvents(bool isDownload = false)
    {
        if (string.IsNullOrEmpty(eventsConfigData))
        {
            return;
        }

        JSONObject jsonObject = new JSONObject(eventsConfigData);

        if (!jsonObject.HasFields(mandatoryFields))
        {
            Debug.LogError("Event config file is corrupt");
            return;
        }

        try
        {
            // The schema is a list of field names, and each name's position is the column of that
            // field in every config row, e.g. ["eventId","st"] gives eventId→0 and st→1; a
            // repeated name keeps its last position.
            List<JSONObject> listSchema = jsonObject.GetField("schema").list;
            keyIndexDict.Clear();
            int schemaIndex = 0;
            foreach (JSONObject schmaJson in listSchema)
            {
                keyIndexDict[schmaJson.str] = schemaIndex;
                ++schemaIndex;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing schema data : " + e.Message);
            return;
        }

        try
        {
            List<JSONObject> configList = jsonObject.GetField("config").list;
            foreach (JSONObject indicesJson in configList)
            {
                try
                {
                    List<JSONObject> data = indicesJson.list;
                    // Each value is read by its schema column; a missing schema key, a short row
                    // or an unknown mini-game name throws here, and the inner catch skips only
                    // that row.
                    MiniGameEvent mgEvent = new MiniGameEvent(data[keyIndexDict[KEY_EVENT_ID]].i, data[keyIndexDict[KEY_MINI_GAME]].str
                        , data[keyIndexDict[KEY_START_TIME]].i, data[keyIndexDict[KEY_END_TIME]].i, data[keyIndexDict[KEY_PLAYER_COUNT]].i
                        , data[keyIndexDict[KEY_BOT_PERCENTAGE]].i, data[keyIndexDict[KEY_MIN_BUILD]].i, data[keyIndexDict[KEY_PAYER]].str, data[keyIndexDict[KEY_MIN_MOVES]].i);
                    // An id seen again replaces the earlier definition; events missing from a
                    // newer config stay in the map.
                    eventsMap[mgEvent.EventId] = mgEvent;
                }
                catch (Exception e)
                {
                    Debug.LogError("Error parsing event config : " + e.Message);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing event config : " + e.Message);
            return;
        }
        try
        {
            int configVersion = Convert.ToInt32(jsonObject.GetField("version").i);
            // The version is tracked only on a download that is newer, but curConfigVersion is
            // updated either way.
            if (isDownload && configVersion > curConfigVersion)
            {
                Track.TrackCounter("events", "version", configVersion.ToString(), curConfigVersion.ToString());
            }
            curConfigVersion = configVersion;
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing version : " + e.Message);
        }

        Debug.Log("Total event count : " + eventsMap.Count.ToString());
    }

    public static void ResetEventsData()
    {
        eventDataMap.Clear();
    }

    public static void ResponseHandler(string data)
    {
        JSONObject jsonObject = new JSONObject(data);
        // Replies carry a success flag in s, the action name in a and the payload in d; failed
        // replies and other actions are ignored.
        bool success = jsonObject.GetField("s").b;
        if (!success)
        {
            return;
        }
        string action = jsonObject.GetField("a").str;

        JSONObject responseData = jsonObject.GetField("d");
        switch (action)
        {
            case (ACTION_ALLOCATE):
                HandleAllocateUser(responseData);
                break;
            case (ACTION_FETCH_AND_UPDATE_PLAYERS):
                FetchAndUpdateResponseHandler(responseData);
                break;
            default:
                break;
        }
    }

    public static void AllocateUser(MiniGameEvent mgEvent)
    {
        // A user with a bucket is not allocated again; an entry with an empty bucket, as made by
        // UpdateUserLeaderboardScoreForEvent, still sends a request.
        if (eventDataMap.ContainsKey(mgEvent.EventId) &&
            !string.IsNullOrEmpty(eventDataMap[mgEvent.EventId].LeaderboardBucketId))
        {
            return;
        }

        JSONObject postData = new JSONObject();
        // All values are sent as strings: average word score, recent average moves, the event id
        // and its end timestamp.
        postData.AddField("aws", Game.GetAverageWordScore().ToString());
        postData.AddField("amppd", GetRecentAvgMovesPlayed().ToString());
        postData.AddField("mgEventId", mgEvent.EventId.ToString());
        postData.AddField("expTs", mgEvent.EndTs.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, ACTION_ALLOCATE, "mgEvents", postData, true, true);
    }

    private static int GetRecentAvgMovesPlayed()
    {
        int avgMoves = 0;
        List<int> movesPlayed = PSUtil.ConvertStringToIntList(Game.MovesPlayedPerDayList);
        // Averages entries 5 and 6 with integer division, e.g. 31 and 40 give 35; a list of fewer
        // than seven entries gives 0.
        if (movesPlayed.Count > 6)
        {
            avgMoves = (movesPlayed[6] + movesPlayed[5]) / 2;
        }

        return avgMoves;
    }

    private static void HandleAllocateUser(JSONObject data)
    {
        if (PSUtil.IsJsonObjectNull(data))
        {
            return;
        }
        string bucketId = data.GetField("bucketId").str;
        // The event id comes from the bucket id itself, not from a separate field of the reply.
        int eventId = GetEventIdFromBucketId(bucketId);
        MiniGameEventData mgEventData;

        // An entry made by an earlier score only needs its bucket set; otherwise a new entry is
        // made with its bot list.
        if (eventDataMap.ContainsKey(eventId))
        {
            mgEventData = eventDataMap[eventId];
            mgEventData.LeaderboardBucketId = bucketId;
        }
        else
        {
            mgEventData = new MiniGameEventData(eventsMap[eventId].MiniGameId, bucketId);
            mgEventData.CreateLeaderboardBotList(eventsMap[eventId].PlayersCount, eventsMap[eventId].BotPercentage);
            eventDataMap.Add(eventId, mgEventData);
        }

        // This checks every event in eventDataMap, so the new entry's players are requested at
        // once if its list is stale.
        CheckAndFetchAndUpdateEventsLbPlayers();

        // Integer math, e.g. 50 players at 20% gives 10 bots.
        int botPlayerCount = eventsMap[eventId].PlayersCount * eventsMap[eventId].BotPercentage / 100;

        Track.TrackCounter(
            "events",
            "leaderboard",
            "assign",
            eventId.ToString(),
            bucketId,
            eventsMap[eventId].PlayersCount.ToString(),
            botPlayerCount.ToString());
    }

    public static void CheckAndFetchAndUpdateEventsLbPlayers()
    {
        foreach (int eventId in eventDataMap.Keys)
        {
            if (eventsMap[eventId].IsLive())
            {
                // A request goes out only when more than LIST_REFRESH_TIME seconds have passed
                // since that event's last player-list update.
                if (Game.ServerTime > eventDataMap[eventId].LastPlayersListUpdate + LIST_REFRESH_TIME)
                {
                    MiniGameEvent mgEvent = eventsMap[eventId];
                    int botPlayerCount = mgEvent.PlayersCount * mgEvent.BotPercentage / 100;

                    JSONObject postData = new JSONObject();
                    // Example: 50 players with 10 bots asks for 39 real players, since the user
                    // takes one slot.
                    postData.AddField("count", (mgEvent.PlayersCount - botPlayerCount - 1/*exclude yourself*/).ToString());
                    postData.AddField("ebid", eventDataMap[mgEvent.EventId].LeaderboardBucketId);
                    // The refids already on the leaderboard are sent with the request.
                    postData.AddField("refids", GetEventLeaderboardPlayerRefids(mgEvent));
                    ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, ACTION_FETCH_AND_UPDATE_PLAYERS, "mgEvents", postData, true, true);
                }
            }
        }
    }

    private static string GetEventLeaderboardPlayerRefids(MiniGameEvent mgEvent)
    {
        Dictionary<string, int> realPlayersDict = eventDataMap[mgEvent.EventId].LeaderboardRealPlayers;
        // With no real players an empty string is sent instead of a list.
        if (realPlayersDict.Count == 0)
        {
            return string.Empty;
        }
        StringBuilder refIdString = new StringBuilder();

        foreach (KeyValuePair<string, int> data in realPlayersDict)
        {
            refIdString.Append(data.Key);
            refIdString.Append(DELIMITER_COMMA);
        }
        // Drops the trailing comma, so "a,b," becomes "a,b".
        refIdString.Remove(refIdString.Length - 1, 1);
        return refIdString.ToString();
    }

    private static void FetchAndUpdateResponseHandler(JSONObject jObj)
    {
        if (PSUtil.IsJsonObjectNull(jObj))
        {
            return;
        }
        // The event id comes back as a string, not as a number.
        int eventID = Convert.ToInt32(jObj.GetField(KEY_EVENT_ID).str);
        string data = jObj.GetField("data").str;

        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        // Empty pieces are dropped, so a trailing or doubled comma adds no empty refid.
        string[] users = data.Split(new string[] { DELIMITER_COMMA }, StringSplitOptions.RemoveEmptyEntries);

        eventDataMap[eventID].UpdateLeaderboardRealPlayers(users);
        ProfileManager.SyncFullProfiles(true);
    }

    private static int GetEventIdFromBucketId(string bucketId)
    {
        // Empty parts are removed before indexing, so "a_b_17" and "a__b_17" both give 17; fewer
        // than three parts throws.
        string[] values = bucketId.Split(new string[] { DELIMITER_UNDERSCORE }, StringSplitOptions.RemoveEmptyEntries);
        return Convert.ToInt32(values[2]);
    }

    public static void UpdateUserLeaderboardScoreForEvent(int eventId, int lbScore)
    {
        // On a first score with no data, an entry with an empty bucket and a bot list is made,
        // then allocation is requested so HandleAllocateUser can fill in the bucket later.
        if (!eventDataMap.ContainsKey(eventId))
        {
            MiniGameEventData mgEventData = new MiniGameEventData(eventsMap[eventId].MiniGameId, "");
            mgEventData.CreateLeaderboardBotList(eventsMap[eventId].PlayersCount, eventsMap[eventId].BotPercentage);
            eventDataMap.Add(eventId, mgEventData);
            AllocateUser(eventsMap[eventId]);
        }

        string miniGame = ((MiniGameType)eventsMap[eventId].MiniGameId).ToString();
        Track.TrackCounter(
            "events",
            "",
            "score",
            eventId.ToString(),
            lbScore.ToString(),
            (lbScore - eventDataMap[eventId].LeaderboardScore ).ToString(),
            miniGame);

        // Points are the gain over the stored score, e.g. 120 stored and 150 reported gives 30 for
        // today and for the daily quest; the tracking above uses the same difference, so the store
        // below must come after both.
        int pointsEarned = lbScore - eventDataMap[eventId].LeaderboardScore;
        pointsEarnedToday += pointsEarned;
        DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsPlayWS, pointsEarned);

        eventDataMap[eventId].LeaderboardScore = lbScore;

        JSONObject postData = new JSONObject();
        postData.AddField(KEY_EVENT_ID, eventId.ToString());
        postData.AddField("score", lbScore.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, ACTION_UPDATE_EVENT_SCORE, "mgEvents", postData, true, true);
    }

    public static void AddLeaderboardScoreForBot(int eventId, string refid, int scoreToAdd)
    {
        // A refid that is not one of this event's bots is ignored.
        if (eventDataMap[eventId].LeaderboardBots.ContainsKey(refid))
        {
            int score = eventDataMap[eventId].LeaderboardBots[refid];
            score += scoreToAdd;
            eventDataMap[eventId].LeaderboardBots[refid] = score;
        }
    }

    private static void CheckAndUpdateLeaderboardBotScores()
    {
        foreach (int eventId in eventDataMap.Keys)
        {
            if (eventsMap[eventId].IsLive())
            {
                eventDataMap[eventId].CheckAndUpdateLeaderboardBotScores();
            }
        }
    }

    public static List<int> GetLiveEvents()
    {
        List<int> liveEvents = new List<int>();
        foreach (int eventId in eventsMap.Keys)
        {
            // An event must be live and must also pass its build, turn-count and payer checks.
            if (eventsMap[eventId].IsLive() && eventsMap[eventId].CanShowEvent())
            {
                liveEvents.Add(eventId);
            }
        }
        return liveEvents;
    }

    public static bool IsAnyEventLive()
    {
        foreach (int eventId in eventsMap.Keys)
        {
            if (eventsMap[eventId].IsLive() && eventsMap[eventId].CanShowEvent())
            {
                return true;
            }
        }
        return false;
    }

    public static int GetCurrentLiveEventId
    {
        get
        {
            // Returns the first live Cricket event in dictionary order, or -1 when there is none
            // or events are locked.
            List<int> events = GetLiveEvents();
            for (int i = 0; i < events.Count; i++)
            {
                int eventId = events[i];
                if (EventsMap[eventId].MiniGameId == (int)MiniGameType.Cricket)
                {
                    if (IsEventsUnlocked())
                        return eventId;
                }
            }
            return -1;
        }
    }

    public static int GetLiveEventEndingFirstId
    {
        get
        {
            List<int> events = GetLiveEvents();
            List<int> currentEvents = new List<int>();
            for (int i = 0; i < events.Count; i++)
            {
                int eventId = events[i];
                if (EventsMap[eventId].MiniGameId == (int)MiniGameType.Cricket)
                {
                    if (IsEventsUnlocked())
                        currentEvents.Add(eventId);
                }
            }

            // Sorts by end time, so the Cricket event that ends soonest is returned; equal end
            // times keep their list order.
            List<int> eventsWhoEndsFirst = currentEvents.OrderBy(o => EventsMap[o].EndTs).ToList();
            if (eventsWhoEndsFirst.Count != 0)
            {
                return eventsWhoEndsFirst[0];
            }
            return -1;
        }
    }

    public static List<int> GetViewableCompletedEvents()
    {
        List<int> eventIds = new List<int>();
        foreach (KeyValuePair<int, MiniGameEventData> entry in eventDataMap)
        {
            int eventId = entry.Key;
            if (CanShowCompletedEvent(eventId))
            {
                eventIds.Add(eventId);
            }
        }
        return eventIds;
    }

    private static bool CanShowCompletedEvent(int eventId)
    {
        if (eventsMap.ContainsKey(eventId))
        {
            long endTs = eventsMap[eventId].EndTs;
            // The event must have ended less than 172800 seconds ago, e.g. ended a day ago
            // qualifies and three days ago does not.
            if (endTs < Game.ServerTime && (Game.ServerTime - endTs) < (2 * 24 * 60 * 60)) // within two days
            {
                if (eventDataMap[eventId].CanViewCompletedEvent())
                {
                    //show if completed and have not seen yet
                    return true;
                }
            }
        }
        else
        {
            // A missing definition is logged and the event is treated as not viewable.
            FirebaseCrashlyticsManager.LogException(new Exception("EventsDataManager: "+ eventId.ToString() + " not present in eventDataMap"));
        }
        return false;
    }

    public static int GetRewardValue(int rank)
    {
        int[] allRewards = Runtime.WordStrikeRewards;
        try
        {
            // Ranks 1 to 3 take the first three rewards, other ranks up to 10 share the fourth,
            // and higher ranks get 0; a reward array too short for the index is logged and also
            // gives 0.
            if (rank == 1)
            {
                return allRewards[0];
            }
            else if (rank == 2)
            {
                return allRewards[1];
            }
            else if (rank == 3)
            {
                return allRewards[2];
            }
            else if (rank <= 10)
            {
                return allRewards[3];
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Exception in GetRewardValue : " + e.Message);
        }
        return 0;
    }

    private static void CheckAndSendEventEndTracking()
    {
        foreach (int eventId in eventDataMap.Keys)
        {
            // The flag makes each ended event send its completed tracking once, with final score
            // and rank.
            if (!eventDataMap[eventId].EventEndTrackingSent && eventsMap[eventId].IsEnded())
            {
                int rank = eventDataMap[eventId].GetUserRank();
                int score = eventDataMap[eventId].LeaderboardScore;

                string miniGame = ((MiniGameType)eventsMap[eventId].MiniGameId).ToString();
                Track.TrackCounter(
                    "events",
                    "",
                    "completed",
                    eventId.ToString(),
                    score.ToString(),
                    rank.ToString(),
                    miniGame);

                eventDataMap[eventId].EventEndTrackingSent = true;
            }
        }
    }

    /// <summary>
    /// countToRemove is the number of day changes to apply to the per-day history.
    /// </summary>
    public static void CheckAndPerformDayChangeTasks(int countToRemove)
    {
        // Load makes sure the saved history is in memory before it is shifted.
        Load(); //make sure data is loaded
        List<int> pointsPerDayList = PSUtil.ConvertStringToIntList(pointsEarnedPerDayList);
        // Skipping at least the whole history resets it to seven zeros and drops today's points.
        if (countToRemove >= pointsPerDayList.Count)
        {
            pointsEarnedPerDayList = "0,0,0,0,0,0,0";
        }
        else
        {
            //if player has not logon for 4 days then cound to remove should be 4
            //if player has logon for 4 days then count to remove should be 3
            pointsPerDayList.RemoveRange(0, countToRemove);

            pointsPerDayList.Add(pointsEarnedToday);

            for (int i = 0; i < countToRemove - 1; i++)
            {
                pointsPerDayList.Add(0); // any missed out days assume zero points earned
            }

            pointsEarnedPerDayList = PSUtil.ConvertIntListToString(pointsPerDayList);
        }

        // Both branches clear today's points and popup views.
        pointsEarnedToday = 0;
        eventsPopupViewForTheDay = 0;
    }

    public static bool CheckEventSurfacingInYmpAndGameBoard()
    {
        // For users installed a week or more, the threshold is based on last week's daily average
        // and today's moves must exceed it.
        int minMovesForEventSurfacing = GetMinMovesForEventSurfacingInYmpAndGameBoard(Game.GetPreviousWeekMovesPlayedV2() / 7);

        if (Game.DaysSinceInstall >= 7 &&
            minMovesForEventSurfacing < Game.MovesPlayedToday &&
            minMovesForEventSurfacing != -1)
        {
            return true;
        }
        else if (Game.DaysSinceInstall < 7 && Game.DaysSinceInstall > 0)
        {
            // For installs one to six days old, the average is the last-ten-days total divided by
            // days since install; day zero always surfaces, and any other case does not.
            List<int> movesPlayedListWithin10Days = PSUtil.ConvertStringToIntList(Game.LastTenDaysMoves);
            int totalMoves = movesPlayedListWithin10Days.Sum();
            int avgMoveWithinDayInstall = totalMoves / Game.DaysSinceInstall;
            int minMovesForEventSurfacingForDayInstalled = GetMinMovesForEventSurfacingInYmpAndGameBoard(avgMoveWithinDayInstall);
            if (Game.MovesPlayedToday > minMovesForEventSurfacingForDayInstalled &&
                minMovesForEventSurfacingForDayInstalled != -1)
            {
                return true;
            }
        }
        else if (Game.DaysSinceInstall == 0)
        {
            return true;
        }
        return false;
    }

    private static int GetMinMovesForEventSurfacingInYmpAndGameBoard(int avgMoves)
    {
        // Bands are 0–20, 21–40 and above 40, each with its own multiplier; a multiplier of -1
        // turns the band off and gives -1, which callers read as no surfacing. Example: average 30
        // with multiplier 1.5 gives ceiling(45) = 45.
        if (avgMoves >= 0 && avgMoves <= 20 && Runtime.WordStrikeTurnCountMultiplier[0] != -1)
        {
            return (int)Math.Ceiling(avgMoves * Runtime.WordStrikeTurnCountMultiplier[0]);
        }
        else if (avgMoves >= 21 && avgMoves <= 40 && Runtime.WordStrikeTurnCountMultiplier[1] != -1)
        {
            return (int)Math.Ceiling(avgMoves * Runtime.WordStrikeTurnCountMultiplier[1]);
        }
        else if (avgMoves > 40 && Runtime.WordStrikeTurnCountMultiplier[2] != -1)
        {
            return (int)Math.Ceiling(avgMoves * Runtime.WordStrikeTurnCountMultiplier[2]);
        }
        return -1;
    }
}
