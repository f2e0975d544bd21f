/*
 * Holds one user's state for a mini-game leaderboard event: the user's score, real-player and bot
 * scores keyed by refId, update timestamps, reward and result flags, and the end of the window for
 * viewing the completed event. GetJsonObject and DecodeJsonObject carry this state through a
 * JSONObject with short keys, packing each score map into a "refId:score;" string.
 * CreateLeaderboardBotList fills the bot map once, UpdateLeaderboardRealPlayers overwrites real
 * scores, and CheckAndUpdateLeaderboardBotScores raises bot scores over time toward the user's.
 * GetSortedLeaderboardList merges both maps with the user's entry, and GetUserRank reads the
 * user's position from that list.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class MiniGameEventData
{
    // If new variable is added in this local obj then also handle in GetJsonObject and DecodeJsonObject Methods.

    private int miniGameId;
    private int leaderboardScore;
    private string leaderboardBucketId;
    /// <summary>
    /// Real opponents' scores keyed by refId; GetSortedLeaderboardList merges this with
    /// leaderboardBots, so a refId should appear in only one of the two maps.
    /// </summary>
    private Dictionary<string, int> leaderboardRealPlayers = new Dictionary<string, int>();
    private Dictionary<string, int> leaderboardBots = new Dictionary<string, int>();
    /// <summary>
    /// Game.ServerTime of the last real-player refresh, and on the next line of the last bot list
    /// creation or bot score pass; both are 0 until first set.
    /// </summary>
    private long lastPlayersListUpdate;
    private long lastBotsListUpdate;
    /// <summary>
    /// -1 means no completed-view window is set yet; CanViewCompletedEvent treats that as still
    /// viewable.
    /// </summary>
    private long completedSurfacingEndTime;
    /// <summary>
    /// Carried through serialization under the "eds" key; this class never reads its contents.
    /// </summary>
    private JSONObject encodedDataJson = new JSONObject();
    private bool rewardGranted;
    private bool resultSeen;
    private bool eventEndTrackingSent;
    private const string DELIMITER_COLON = ":";
    private const string DELIMITER_SEMICOLON = ";";
    /// <summary>
    /// Cap on how many bots are taken from the user's open games before random picks fill the rest.
    /// </summary>
    private const int MAX_OPEN_GAME_BOTS = 5;
    /// <summary>
    /// Number of bot ids scanned through Constants.GET_BOT_INFO, and the cap on bots per
    /// leaderboard.
    /// </summary>
    private const int TOTAL_BOT_PAIRS = 56;
    /// <summary>
    /// A refId containing this marker, other than the marker alone, counts as a bot opponent in
    /// CreateLeaderboardBotList.
    /// </summary>
    private const string BOT_REFERENCE_SUFFIX = "%BOT%";
    private const string BOT_INFO_REFID_KEY = "refid";
    private const long SIX_HOURS_SECONDS = 21600L;

    public int LeaderboardScore { get => leaderboardScore; set=>leaderboardScore = value; }
    public string LeaderboardBucketId { get=>leaderboardBucketId; set=>leaderboardBucketId = value; }
    public Dictionary<string, int> LeaderboardRealPlayers { get => leaderboardRealPlayers; }
    public Dictionary<string, int> LeaderboardBots { get => leaderboardBots; }
    public long LastPlayersListUpdate { get => lastPlayersListUpdate; }
    public JSONObject EncodedDataJson { get => encodedDataJson; set => encodedDataJson = value; }
    public bool RewardGranted { get => rewardGranted; set => rewardGranted = value; }
    public bool ResultSeen { get => resultSeen; set => resultSeen = value; }
    public bool EventEndTrackingSent { get => eventEndTrackingSent; set => eventEndTrackingSent = value; }

    public MiniGameEventData()
    {

    }

    /// <summary>
    /// Starts a fresh entry with zero scores and timestamps, cleared flags, and -1 for the
    /// completed window.
    /// </summary>
    public MiniGameEventData(int mgId, string bucketId)
    {
        miniGameId = mgId;
        leaderboardScore = 0;
        leaderboardBucketId = bucketId;
        lastPlayersListUpdate = 0;
        lastBotsListUpdate = 0;
        completedSurfacingEndTime = -1;
        rewardGranted = false;
        resultSeen = false;
        eventEndTrackingSent = false;
        encodedDataJson = new JSONObject();
    }

    /// <summary>
    /// All fields except eds are written as strings, bools as "True"/"False", matching the str
    /// reads and TryParse calls in DecodeJsonObject. An empty map is written as an empty string
    /// because GetStringFromDictionary is skipped for it.
    /// </summary>
    public JSONObject GetJsonObject()
    {
        JSONObject json = new JSONObject();
        StringBuilder sb = new StringBuilder();

        if (leaderboardRealPlayers.Count > 0)
        {
            sb.Append(GetStringFromDictionary(leaderboardRealPlayers));
        }
        json.AddField("real", sb.ToString());
        sb.Clear();

        if (leaderboardBots.Count > 0)
        {
            sb.Append(GetStringFromDictionary(leaderboardBots));
        }
        json.AddField("bots", sb.ToString());

        json.AddField("lplu", lastPlayersListUpdate.ToString());
        json.AddField("lblu", lastBotsListUpdate.ToString());
        json.AddField("mgi", miniGameId.ToString());
        json.AddField("sc", leaderboardScore.ToString());
        json.AddField("lbi", leaderboardBucketId);
        json.AddField("cset", completedSurfacingEndTime.ToString());
        json.AddField("rg", rewardGranted.ToString());
        json.AddField("rs", resultSeen.ToString());
        json.AddField("eets", eventEndTrackingSent.ToString());
        json.AddField("eds", encodedDataJson);

        return json;
    }

    /// <summary>
    /// Writes each entry as key:value; and then drops the last character, so {a:3, b:5} becomes
    /// "a:3;b:5". The map must be non-empty, since with no entries the Remove call gets a start
    /// index of -1; GetJsonObject checks Count first for that reason.
    /// </summary>
    private static string GetStringFromDictionary(Dictionary<string, int> lbDataMap)
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, int> entry in lbDataMap)
        {
            sb.Append(entry.Key);
            sb.Append(DELIMITER_COLON);
            sb.Append(entry.Value.ToString());
            sb.Append(DELIMITER_SEMICOLON);
        }

        sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }

    /// <summary>
    /// Entries parsed here are added to, or overwrite, whatever the two maps already hold. Each
    /// TryParse sets its field to the type default (0 or false) when the text doesn't parse, so an
    /// unparsable cset becomes 0 rather than -1.
    /// </summary>
    public void DecodeJsonObject(JSONObject jObj)
    {
        string rds = jObj.GetField("real").str;
        // Example: "a:3;b:5" splits into "a:3" and "b:5", each then split on the colon into refId
        // and score; an empty string yields no pieces at all.
        string[] realSplits = rds.Split(new string[] { DELIMITER_SEMICOLON }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string s in realSplits)
        {
            if (string.IsNullOrEmpty(s)) continue;
            string[] parts = s.Split(new string[] { DELIMITER_COLON }, StringSplitOptions.RemoveEmptyEntries);
            leaderboardRealPlayers[parts[0]] = Convert.ToInt32(parts[1]);
        }

        string bds = jObj.GetField("bots").str;
        string[] botsSplits = bds.Split(new string[] { DELIMITER_SEMICOLON }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string st in botsSplits)
        {
            if (string.IsNullOrEmpty(st)) continue;
            string[] parts = st.Split(new string[] { DELIMITER_COLON }, StringSplitOptions.RemoveEmptyEntries);
            leaderboardBots[parts[0]] = Convert.ToInt32(parts[1]);
        }

        long.TryParse(jObj.GetField("lplu").str, out lastPlayersListUpdate);
        long.TryParse(jObj.GetField("lblu").str, out lastBotsListUpdate);
        int.TryParse(jObj.GetField("mgi").str, out miniGameId);
        int.TryParse(jObj.GetField("sc").str, out leaderboardScore);
        leaderboardBucketId = jObj.GetField("lbi").str;
        long.TryParse(jObj.GetField("cset").str, out completedSurfacingEndTime);
        bool.TryParse(jObj.GetField("rg").str, out rewardGranted);
        bool.TryParse(jObj.GetField("rs").str, out resultSeen);
        bool.TryParse(jObj.GetField("eets").str, out eventEndTrackingSent);
        encodedDataJson = jObj.GetField("eds");
    }

    /// <summary>
    /// A non-empty bot map returns at once, so the list is built only once per event. Bot count is
    /// a percentage of totalCount: 50 players at 30% gives 1500 / 100 = 15 bots, capped at 56.
    /// </summary>
    public void CreateLeaderboardBotList(int totalCount, int botPercentage)
    {
        if(leaderboardBots.Count > 0) //If list is already populated then skip. We are not changing the bots after the start of the event.
        {
            return;
        }
        int botCount = (totalCount * botPercentage) / 100;
        if (botCount > TOTAL_BOT_PAIRS)
        {
            botCount = TOTAL_BOT_PAIRS;
        }

        // Bot opponents from the user's open games come first, skipping blocked and repeated
        // refIds, until MAX_OPEN_GAME_BOTS or botCount is reached.
        HashSet<string> botHashSet = new HashSet<string>();
        foreach (MultiPlayerGame game in UIController.instance.mlGameList)
        {
            if (botHashSet.Count >= MAX_OPEN_GAME_BOTS)
                break;
            if (!(botHashSet.Count < botCount))
                break;

            string refId = game.GetOpponentRefId();
            if (refId.Contains(BOT_REFERENCE_SUFFIX) && !refId.Equals(BOT_REFERENCE_SUFFIX))
            {
                if(!Game.BlockUserSurfacing(refId) && !botHashSet.Contains(refId))
                {
                    botHashSet.Add(refId);
                }
            }
        }

        // What remains is the number of bots the random picks below must supply.
        botCount -= botHashSet.Count;

        // Counts the bots a random pick could still use, so the loop below never asks for more
        // than exist.
        HashSet<string> availableBots = new HashSet<string>();
        for (int id = 0; id < TOTAL_BOT_PAIRS; id++)
        {
            string candidate = Constants.GET_BOT_INFO(id)[BOT_INFO_REFID_KEY];
            if (!Game.BlockUserSurfacing(candidate) && !botHashSet.Contains(candidate))
            {
                availableBots.Add(candidate);
            }
        }
        if (botCount > availableBots.Count)
        {
            botCount = availableBots.Count;
        }

        // Each pass draws random bot ids until one is neither blocked nor already chosen.
        for(int i=0;i<botCount;i++)
        {
            int botId = PSUtil.getRandomIntInRange(0, TOTAL_BOT_PAIRS);
            Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(botId);
            // This loops until a distinct, unblocked bot is found. botCount is capped above at the
            // number of bots that are available, so one always exists.
            while (Game.BlockUserSurfacing(botInfo[BOT_INFO_REFID_KEY]) || botHashSet.Contains(botInfo[BOT_INFO_REFID_KEY])) // We regenerate the bot ensuring that same bot is not used twice.
            {
                botId = PSUtil.getRandomIntInRange(0, TOTAL_BOT_PAIRS);
                botInfo = Constants.GET_BOT_INFO(botId);
            }
            botHashSet.Add(botInfo[BOT_INFO_REFID_KEY]);
        }

        // Every chosen bot, from open games or random picks, starts with a small random score; the
        // timestamp then gates the first CheckAndUpdateLeaderboardBotScores pass.
        foreach(string refId in botHashSet)
        {
            int score = PSUtil.getRandomIntInRange(2, 7);
            leaderboardBots.Add(refId, score);
        }
        lastBotsListUpdate = Game.ServerTime;
    }

    /// <summary>
    /// Each entry is "refId:score", e.g. "abc:12" sets abc to 12; refIds are overwritten or added,
    /// never removed. The refresh time is stamped even for an empty array.
    /// </summary>
    public void UpdateLeaderboardRealPlayers(string[] playersScores)
    {
        for (int i = 0; i < playersScores.Length; i++)
        {
            string[] splits = playersScores[i].Split(new string[] { DELIMITER_COLON }, StringSplitOptions.RemoveEmptyEntries);
            string refId = splits[0];
            if (string.IsNullOrEmpty(refId)) continue;
            int score = Convert.ToInt32(splits[1]);
            leaderboardRealPlayers[refId] = score;
        }
        lastPlayersListUpdate = Game.ServerTime;
    }

    /// <summary>
    /// Acts at most once per interval (parameter 1) after lastBotsListUpdate, and not at all
    /// without bots. Scores move only while the user's rank number is above parameter 0; the
    /// timestamp is reset either way, so the next pass waits a full interval.
    /// </summary>
    public void CheckAndUpdateLeaderboardBotScores()
    {
        List<double> mgLbBotParams = Runtime.MiniGameLbBotParameters; // 0 -> user rank, 1 -> update interval(seconds), 2 -> score percent lower bound, 3 -> score percent upper bound
        if (leaderboardBots.Count == 0 || (Game.ServerTime < (lastBotsListUpdate + mgLbBotParams[1])))
        {
            return;
        }
        int userRank = GetUserRank();
        // Sync time recorded for each moved bot: one interval before now.
        long lastSync = Game.ServerTime - Convert.ToInt32(mgLbBotParams[1]);
        if (userRank > mgLbBotParams[0])
        {
            // Iterates a copy so the writes to leaderboardBots inside the loop don't alter the
            // collection being enumerated.
            Dictionary<string, int> existingBotsList = new Dictionary<string, int>(leaderboardBots);
            foreach (KeyValuePair<string, int> kvp in existingBotsList)
            {
                string refId = kvp.Key;
                int score = kvp.Value;
                // Only bots behind the user gain, by a random share of the gap. Example: user 100,
                // bot 60, parameters 2 and 3 at 0.2 and 0.5 give a gap of 40, bounds 8 and 20, and
                // a gain of 8 to 20.
                if (score < leaderboardScore)
                {
                    int referenceScoreDiff = leaderboardScore - score;
                    int lowerBound = Convert.ToInt32(UnityEngine.Mathf.Floor((float)(mgLbBotParams[2] * referenceScoreDiff)));
                    int upperBound = Convert.ToInt32(UnityEngine.Mathf.Floor((float)(mgLbBotParams[3] * referenceScoreDiff)));
                    int randomScoreChange = PSUtil.getRandomIntInRange(lowerBound, upperBound + 1); // Upper bound is inclusive in our case.
                    score += randomScoreChange;
                    leaderboardBots[refId] = score;
                    ProfileManager.UpdateLastSyncForUser(refId, lastSync);
                }
            }
        }
        lastBotsListUpdate = Game.ServerTime;
    }

    /// <summary>
    /// Add throws if a refId is in both maps. The search takes the first entry the user matches or
    /// beats, so it relies on the sorted list running from highest score down: with scores 50, 40,
    /// 30 and a user score of 40, index 1 is found and the user sits second, above the tied
    /// opponent.
    /// </summary>
    public List<KeyValuePair<string, int>> GetSortedLeaderboardList()
    {
        Dictionary<string, int> combinedLB = new Dictionary<string, int>(leaderboardRealPlayers);
        foreach (KeyValuePair<string, int> entry in leaderboardBots)
        {
            combinedLB.Add(entry.Key, entry.Value);
        }

        List<KeyValuePair<string, int>> sortedList = Util.SortDictionaryByValue(combinedLB);
        int index = -1;
        for (int i=0;i<sortedList.Count;i++)
        {
            if (leaderboardScore >= sortedList[i].Value) //If user score is equal to opponent score, User will be placed above.
            {
                index = i;
                break;
            }
        }

        // -1 means every entry outscores the user, who then goes last.
        if (index == -1)
        {
            sortedList.Add(new KeyValuePair<string, int>(UserWrapper.SyncId, leaderboardScore));
        }
        else
        {
            sortedList.Insert(index, new KeyValuePair<string, int>(UserWrapper.SyncId, leaderboardScore));
        }

        return sortedList;
    }

    /// <summary>
    /// Finds the user's entry by key and score together, as KeyValuePair equality compares both; in
    /// the 50, 40, 30 example the index is 1 and the rank 2.
    /// </summary>
    public int GetUserRank()
    {
        List<KeyValuePair<string, int>> sortedList = GetSortedLeaderboardList();
        KeyValuePair<string, int> dummyKvp = new KeyValuePair<string, int>(UserWrapper.SyncId, leaderboardScore);
        int index = sortedList.IndexOf(dummyKvp);
        int userRank = index+1;
        return userRank;
    }

    /// <summary>
    /// True while no end time is set or the server time is still before it.
    /// </summary>
    public bool CanViewCompletedEvent()
    {
        if(completedSurfacingEndTime == -1 || Game.ServerTime < completedSurfacingEndTime) //Completed endtime is -1 when entry is added first time. Hence default time is set based on the completion state of event.
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Viewing the completed leaderboard ends the window now, so CanViewCompletedEvent turns false.
    /// Otherwise only the first call sets an end six hours ahead; later calls keep it.
    /// </summary>
    public void SetCompletedSurfaceEndTime(bool eventLeaderboardViewed)
    {
        if(eventLeaderboardViewed) //If user has viewed the completed LB, then there is no change in the existing transition point, which is based on the time left at this time.
        {
            completedSurfacingEndTime = Game.ServerTime;
        }
        else if(completedSurfacingEndTime == -1) //if completed LB has not been shown even once, then complete LB is shown for default 6 hours.
        {
            completedSurfacingEndTime = Game.ServerTime + SIX_HOURS_SECONDS;
        }
    }
}
