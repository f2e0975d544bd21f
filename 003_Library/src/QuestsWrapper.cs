/*
 * Keeps the quest catalogue, the player's in-game and cross-game quest progress, and the timers
 * that drive server syncs, all in static state shared by every caller. Load restores that state
 * from saved files at session start and Save writes it back. SyncToServer, called repeatedly,
 * sends version, dollar, runtime and progress requests, and their replies come back through
 * RespHandler and its handlers. Progress travels as compact strings built by EncodeGameProgress
 * and encodeGameProgress and read by DecodeGameProgress. Related-quest links, bucket selection and
 * data shared with other installed games on Android and iOS are also built here.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Random = System.Random;
using System.Text.RegularExpressions;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class QuestsWrapper
{
	#region Config variables

	private const bool ENCRYPT_QC_REQUESTS = false;

	/// <summary>
	/// Intervals are in seconds and are compared with the matching last* timestamps in
	/// SyncToServer. Load overwrites all five with shorter values of 15 or 30 seconds, so the
	/// figures here only hold before Load runs.
	/// </summary>
	private static int VERSION_CHECK_INTERVAL = 1 * 60 * 60; // 1 hr
	private static int DOLLAR_SYNC_INTERVAL = 24 * 60 * 60; // 24 hr
	private static int IN_GAME_SYNC_INTERVAL = 10 * 60; // 10 mins
	private static int CROSS_GAME_SYNC_INTERVAL = 3 * 60; // 3 mins
	private static int RUNTIME_FETCH_INTERVAL = 1 * 60 * 60; //1 hr

	#endregion

	#region Unique server actions
	/// <summary>
	/// Each action name is sent as field "a" of a request and comes back as field "a" of the reply,
	/// where the switch in RespHandler uses it to pick the handler; renaming one breaks that
	/// matching.
	/// </summary>
	private const string ACTION_CHECK_VERSION = "checkVersion";
	private const string ACTION_GET_DOLLAR = "getDollar";
	private const string ACTION_GET_IN_GAME_PROGRESS = "getInGameProgress";
	private const string ACTION_UPDATE_IN_GAME_PROGRESS = "updateInGameProgress";
	private const string ACTION_GET_CROSS_GAME_PROGRESS = "getCrossGameProgress";
	private const string ACTION_UPDATE_CROSS_GAME_PROGRESS = "updateCrossGameProgress";

	private const string ACTION_FETCH_RUNTIMES = "fetchRuntimes";

	#endregion

	#region File name constants
	/// <summary>
	/// JSON files that Load reads as fallbacks when the .dat caches below yield no quests.
	/// </summary>
	private const string CUR_QUESTS_FILE = "cur_quests.json";
	private const string CUR_QUESTS_FILE_2 = "cur_quests2.json";

    private const string ALL_QUESTS_FILE = "all_quests.json";

    /// <summary>
    /// Cache files written by SaveCurrQuestsDict and SaveAllQuestsDict as one string that
    /// PSUtil.ConvertAnyDictToString builds from quest id to QuestConfigData.ToString(), and read
    /// back by the Load*QuestsDict methods.
    /// </summary>
    private const string CURR_QUESTS_CONFIG_FILE = "cur_quests3.dat";
    private const string ALL_QUESTS_CONFIG_FILE = "all_quests2.dat";

    /// <summary>
    /// Sent as field "c" in every request built here.
    /// </summary>
    private const string CONTROLLER_NAME = "quests";
    #endregion

    #region Base URLs
    private const string QUESTS_BASE_URL_PROD = "https://quests-prod.example/misc_web_server/quests/";
    private const string QUESTS_BASE_URL_STAGING = "https://quests.example/misc_web_server/quests/";
    /// <summary>
    /// Download URLs for quest files are built from this base plus an environment folder and a "/v"
    /// version folder, e.g. base + "staging/v7/cur_quests.json" for version "7".
    /// </summary>
    private static readonly string QUESTS_BASE_URL = Constants.Setting("QUESTS_SERVER", "https://quests.example/") + "misc_web_server/quests/";
	#endregion

	/// <summary>
	/// Undirected adjacency map from quest id to the ids of its related quests, filled by
	/// MakeRelatedQuests and read by GetRelatedQuestsForQuestId; both directions are stored, so if
	/// A lists B then B's list also holds A.
	/// </summary>
	protected static Dictionary<string, List<string>> crossGameRelatedQuests = new Dictionary<string, List<string>>();

	//quest bucket constants
	protected const int QUEST_BUCKET_BUY_SCREEN = 60;
	/// <summary>
	/// MakeRelatedQuests leaves quests in bucket 60 or 61 out of the related-quest map, both as
	/// sources and as targets.
	/// </summary>
	protected const int QUEST_HOME_SCREEN = 61;
	/// <summary>
	/// Values for the src argument of DecodeGameProgress: IN_GAME_STR selects the '^' and '~'
	/// separators, and any other value selects the compressed ';' and ':' form.
	/// </summary>
	protected const string IN_GAME_STR = "inGame";
	protected const string CROSS_GAME_STR = "crossGame";

	#region Quest status constants
	/// <summary>
	/// Statuses are stored as strings in the "status" field of each progress entry and compared as
	/// strings; GetStatusOfQuest returns "0" when no entry has a status.
	/// </summary>
	public const string QUEST_NOT_STARTED = "0";
	public const string QUEST_STARTED = "1";
	public const string QUEST_COMPLETED = "2";
	public const string QUEST_CLAIMED = "3";
	public const string QUEST_COMPLETED_BEFORE_START = "4";
	public const string QUEST_FAILED = "5";
    public const string MINI_GAME_PLAYED = "5";
    #endregion

    #region Quests runtime params keys
    /// <summary>
    /// Keys passed to XPromoQuestRuntimes.GetRuntime in UpdatePsGamesConstants; each names one
    /// runtime string whose format that method parses.
    /// </summary>
    private const string QUEST_RUNTIME_PS_GAME_INFO = "psgid";
	private const string QUEST_RUNTIME_IOS_GAME_IDS = "iogid";
	private const string QUEST_RUNTIME_IOS_BUNDLE_IDS = "iobdl";
	private const string QUEST_RUNTIME_ANDROID_GAME_IDS = "adgid";
	private const string QUEST_RUNTIME_ANDROID_BUNDLE_IDS =  "adbdl";
	private const string QUEST_RUNTIME_ADJUST_TRACKERS = "adjtk";
    #endregion

    #region Quests base data
    /// <summary>
    /// Both dictionaries are keyed by quest id, and most checks here treat an empty CurrQuestsDict
    /// as quests not loaded yet.
    /// </summary>
    public static Dictionary<string, QuestConfigData> CurrQuestsDict = new Dictionary<string, QuestConfigData>();
	public static Dictionary<string, QuestConfigData> AllQuestsDict = new Dictionary<string, QuestConfigData>();
	/// <summary>
	/// Built-in table keyed by game id, each value four strings in fixed positions.
	/// UpdatePsGamesConstants overwrites single entries from runtime data in the same position
	/// order and leaves ids that are absent from the runtime untouched.
	/// </summary>
	public static Dictionary<int, string[]> PSGAMES = new Dictionary<int, String[]>
	{
        {11, new string[] { "in.playsimple.tripcross" , "fb<FACEBOOK_APP_ID_11>", "Crossword Jam", "<ADJUST_TRACKER_11>"}},
        {9,  new string[] { "in.playsimple.wordtrip", "fb<FACEBOOK_APP_ID_9>" , "Word Trip","<ADJUST_TRACKER_9>"}},
        {14, new string[] { "in.WordSearch.WordBliss", "fb<FACEBOOK_APP_ID_14>" , "Word Bliss", "<ADJUST_TRACKER_14>"}},
        {8, new string[] { "in.crossy.daily_crossword" , "fb<FACEBOOK_APP_ID_8>", "Daily Themed Crossword", "<ADJUST_TRACKER_8>"}},
        {10, new string[] { "com.eldavex.wordpal" , "com.eldavex.wordpal", "Word Wars", "<ADJUST_TRACKER_10>" }},
        {15, new string[] { "in.crossword.wordplanet" , "fb<FACEBOOK_APP_ID_15>", "Word Planet", "<ADJUST_TRACKER_15>" }},
        {16, new string[] { "in.cardgame.solitaire" , "fb<FACEBOOK_APP_ID_16>", "Solitaire", "<ADJUST_TRACKER_16>" }},
        {4, new string[] { "in.playsimple.word_up" , "fb<FACEBOOK_APP_ID_4>", "Word Trek", "<ADJUST_TRACKER_4>" }},
        {12, new string[] { "in.playsimple.guessup_emoji" , "fb<FACEBOOK_APP_ID_12>", "Guess Up", "<ADJUST_TRACKER_12>"}},
        {17,  new string[] { "in.daily_puzzle.crossword", "fb<FACEBOOK_APP_ID_17>", "Crossword Explorer","<ADJUST_TRACKER_17>"}},
        {20, new string[] { "in.playsimple.wordbingo" , "", "Word Bingo", "<ADJUST_TRACKER_20>"}}
    };

	/// <summary>
	/// Store ids keyed by game id; UpdatePsGamesConstants overwrites entries from the iOS bundle
	/// runtime.
	/// </summary>
	public static Dictionary<int, string> GAME_APP_STORE_ID = new Dictionary<int, string>
	{
        {11, "<APP_STORE_ID_11>"},
        {9, "<APP_STORE_ID_9>"},
        {14, "<APP_STORE_ID_14>"},
        {8, "<APP_STORE_ID_8>"},
        {10, "<APP_STORE_ID_10>"},
        {15, "<APP_STORE_ID_15>"},
        {16, "<APP_STORE_ID_16>"},
        {4, "<APP_STORE_ID_4>"},
        {12, ""},
        {17, "<APP_STORE_ID_17>"},
        {20, ""},
        {18, ""}
    };

    /// <summary>
    /// The two Android lists go together to the native shared-data call and are paired by position,
    /// so UpdatePsGamesConstants only replaces them as a pair with equal counts.
    /// </summary>
    public static List<string> DATA_SHARING_ANDROID_BUNDLES = new List<string> {
		"in.playsimple.wordtrip",
		"in.playsimple.tripcross",
		"in.crossy.daily_crossword",
		"in.WordSearch.WordBliss",
		"in.cardgame.solitaire",
		"com.eldavex.wordpal",
		"in.crossword.wordplanet",
		"in.playsimple.word_up",
		"in.daily_puzzle.crossword",
		"in.playsimple.wordbingo",
		"in.tripeaks.solitaire" };

	public static List<int> DATA_SHARING_ANDROID_GAME_IDS = new List<int> { 9, 11, 8, 14, 16, 10, 15, 4, 17, 20, 18 };

	/// <summary>
	/// Game ids passed as one comma-separated string to the iOS bridge in GettingSharedData.
	/// </summary>
	public static List<int> DATA_SHARING_IOS_GAME_IDS = new List<int> { 9, 11, 8, 14, 10, 15, 4, 17, 20 };

    #endregion

    #region View level data

    /// <summary>
    /// Adds the available cross-game quests onto the list returned by GetAvailableInGameQuests and
    /// returns that list's new Count, the total of both kinds.
    /// </summary>
    public static int GetQuestCenterQuestsCount
	{
		get
		{
			List<QuestConfigData> inGameQuests = Quests.GetAvailableInGameQuests();
			List<QuestConfigData> crossGameQuests = Quests.GetAvailableCrossGameQuests();
			if (crossGameQuests != null && crossGameQuests.Count > 0)
			{
				foreach (QuestConfigData c in crossGameQuests)
				{
					inGameQuests.Add(c);
				}
			}
            return inGameQuests.Count;
		}
	}

    #endregion

    #region Sort related variables
    /// <summary>
    /// Flags used as booleans with 0 and 1. crossGameDataAvailable turns 1 once a cross-game
    /// progress reply is handled. While it is 0, SyncToServer requests cross-game progress on every
    /// call, and cross-game updates and encodes without force are refused.
    /// </summary>
    private static int crossGameDataAvailable = 0;
	private static int inGameDataAvailable = 0;
	/// <summary>
	/// Cache of sorted lists keyed by a caller-chosen name such as "CurrQuestsDict"; SortQuests
	/// returns the cached list unless force is set.
	/// </summary>
	static Dictionary<string, List<QuestConfigData>> sortedQuestsMap = new Dictionary<string, List<QuestConfigData>>();
	#endregion

	#region Config File data
	protected static long crossGameLastLocalUpdate = 0L;
	protected static long crossGameLastUpdate = 0L;
    #endregion

    #region config variables
    private static string curQuestsVersion = "0";
	private static string allQuestsVersion = "0";
	/// <summary>
	/// Timestamps from PSUtil.GetCurrentTimestamp. SyncToServer stamps the fetch fields when it
	/// sends, and the reply handlers set them again on arrival. The update fields change only
	/// through Load and the update acknowledgements.
	/// </summary>
	private static long lastVersionFetch = 0L;
	private static long lastCrossGameFetch = 0L;
	private static long lastCrossGameUpdate = 0L;
	private static long lastDollarFetch = 0L;
	private static long lastInGameFetch = 0L;
	private static long lastInGameUpdate = 0L;
	private static long lastRuntimeFetch = 0L;
	/// <summary>
	/// inGameLastLocalUpdate is compared with lastInGameUpdate in HandleGetInGameProgress, and the
	/// cross-game pair is compared in HandleGetCrossGameProgress: a local change newer than the
	/// last acknowledged push triggers a new push.
	/// </summary>
	protected static long inGameLastUpdate = 0L;
	protected static long inGameLastLocalUpdate = 0L;
	/// <summary>
	/// Set to 1 after the first cross-game progress reply has been merged, and saved with the rest
	/// of the state.
	/// </summary>
	protected static int firstSyncHasHappened = 0;
    #endregion

    #region ingame local variables
    /// <summary>
    /// Holds the number parsed from the last dollar reply; a failed parse sets it to 0 through
    /// int.TryParse.
    /// </summary>
    protected static int dollarValue = 0;
	/// <summary>
	/// Progress maps keyed by quest id; each value holds "id", "status" and an optional "params"
	/// array, the shape that DecodeGameProgress builds and both encoders read.
	/// </summary>
	protected static JSONObject inGameProgress = new JSONObject();
	protected static JSONObject crossGameProgress = new JSONObject();
	/// <summary>
	/// Save and Load convert this set to and from one string through PSUtil helpers.
	/// </summary>
	protected static HashSet<string> adjustTrackingsFiredMap = new HashSet<string>();
    #endregion

    #region server constants
    /// <summary>
    /// Set to "staging" before each request that sends an environment.
    /// </summary>
    private static string env = string.Empty;
	#endregion

	#region Cross game data sharing configuration
	private const string ALL_GAMES_DATA = "allGamesData";

    private const string CROSS_GAME_PROGRESS = "crossGameProgress";


    #endregion

    #region Quest common utility data
    private static bool clickedOnQuestCompleteNotif = false;

	/// <summary>
	/// Per-game shared data keyed by game id and serialized by EncodeAllGameData; each encode
	/// refreshes key 10 from Quests.MergeAllGamesDataMap.
	/// </summary>
	private static Dictionary<int, AllGamesDataModel> allGamesDataMap = new Dictionary<int, AllGamesDataModel>();
	#endregion

	#region Trac quests optimizations relate constants
	/// <summary>
	/// When true, cross-game calls require either optimizedAdIdDataSharing or shared data received
	/// at least once; Load sets it false when the saved field is missing or null.
	/// </summary>
	private static bool optimizeAdIdForLimitAdTracking = true;
	protected static string optimizedAdIdDataSharing = string.Empty;
	#endregion

	#region Quest bucket data
	/// <summary>
	/// allDataRecieved gates ShareDataBetweenGamesCalled and is cleared by MarkSharedDataUnfetched.
	/// allDataRecievedOnce is only ever set to 1 here and, once set, lets AllowCrossGameCalls pass.
	/// </summary>
	private static int allDataRecieved = 0;

	private static int allDataRecievedOnce = 0;
	protected static HashSet<int> adWallQuestsMap = new HashSet<int>();
	protected static Dictionary<int, QuestConfigData> adWallQuests = new Dictionary<int, QuestConfigData>();
    #endregion

    /// <summary>
    /// This method loads all the quests data from the files
    /// Should be called at the start of every session
    /// </summary>
    public static void Load()
    {
        // Restores state in a fixed order: intervals, the saved JSON, runtimes, flags and
        // timestamps, then both quest dictionaries, and last Quests.MakeNewQuestProgressMap, after
        // the dictionaries are filled. If neither saved file yields data, the method returns
        // before any dictionary is loaded.
        JSONObject wpQuests;

		{
            // These shorter intervals replace the field defaults for the rest of the process, so a
            // version check can run every 15 seconds and progress syncs every 30.
            VERSION_CHECK_INTERVAL = 15;
            IN_GAME_SYNC_INTERVAL = 30;
            CROSS_GAME_SYNC_INTERVAL = 30;
            DOLLAR_SYNC_INTERVAL = VERSION_CHECK_INTERVAL;
            RUNTIME_FETCH_INTERVAL = 30;

			// load wp_quests2 from file system since game updates does not update files inside StreamingAssets folder
			string wpQuests2Data = Util.LoadTextFromFile("wp_quests2.json", true);
			// wp_quests2.json is the file Save writes, so after the first save it wins;
			// wp_quests.json is read only when that text is null or empty.
			if (wpQuests2Data != "" && wpQuests2Data != null)
			{
				wpQuests = new JSONObject(wpQuests2Data);
			}
			else
			{
				// load wp_quests from file system
				object wpQuestsObj = Util.LoadFromFile("wp_quests.json");

				// Without any saved state Load returns here, skipping runtimes, the quest
				// dictionaries and the progress map.
				if (wpQuestsObj == null) return;
				else wpQuests = (JSONObject)wpQuestsObj;
			}

			XPromoQuestRuntimes.Load(wpQuests);

			// Save writes this flag with bool.ToString() as "True" or "False", and bool.TryParse
			// reads either back regardless of case; an unparsable string leaves it false.
			if (wpQuests.HasField("optimizeAdIdForLimitAdTracking") && !IsJsonObjectNull(wpQuests.GetField("optimizeAdIdForLimitAdTracking")))
			{
				bool.TryParse(wpQuests.GetField("optimizeAdIdForLimitAdTracking").str, out optimizeAdIdForLimitAdTracking);
			}
			else
			{
				optimizeAdIdForLimitAdTracking = false;
			}
			if (wpQuests.HasField("optimizedAdIdDataSharing") && !IsJsonObjectNull(wpQuests.GetField("optimizedAdIdDataSharing")))
			{
				optimizedAdIdDataSharing = wpQuests.GetField("optimizedAdIdDataSharing").str;
			}
			// These fields are read without HasField checks, so every saved file is expected to
			// carry them; Save always writes all of them.
			curQuestsVersion = wpQuests.GetField("curQuestsVersion").str;
			allQuestsVersion = wpQuests.GetField("allQuestsVersion").str;
			dollarValue = (int)wpQuests.GetField("dollarValue").i;
			inGameProgress = wpQuests.GetField("inGameProgress"); ;
			crossGameProgress = wpQuests.GetField("crossGameProgress"); ;
			lastVersionFetch = wpQuests.GetField("lastVersionFetch").i;
			lastDollarFetch = (int)wpQuests.GetField("lastDollarFetch").i;
			lastInGameFetch = (int)wpQuests.GetField("lastInGameFetch").i;
			lastInGameUpdate = (int)wpQuests.GetField("lastInGameUpdate").i;
			lastCrossGameFetch = (int)wpQuests.GetField("lastCrossGameFetch").i;
			lastCrossGameUpdate = (int)wpQuests.GetField("lastCrossGameUpdate").i;
			inGameLastUpdate = (int)wpQuests.GetField("inGameLastUpdate").i;
			crossGameLastUpdate = wpQuests.GetField("crossGameLastUpdate").i;
			inGameLastLocalUpdate = (int)wpQuests.GetField("inGameLastLocalUpdate").i;
			crossGameLastLocalUpdate = (int)wpQuests.GetField("crossGameLastLocalUpdate").i;
			// firstSyncHasHappened and adjustTrackingsFiredMap are optional, so a file without
			// them keeps the field defaults.
			if (wpQuests.HasField("firstSyncHasHappened"))
			{
				firstSyncHasHappened = (int)wpQuests.GetField("firstSyncHasHappened").i;
			}

			if (wpQuests.HasField("adjustTrackingsFiredMap"))
			{
				adjustTrackingsFiredMap = PSUtil.ConvertStringToStringHashset(wpQuests.GetField("adjustTrackingsFiredMap").str);
			}
			Quests.LoadSocialQuestData(wpQuests);

			// The .dat cache is tried first. Only when it yields nothing is the JSON fallback
			// used, and the result is then rebuilt and written back to the .dat cache, so the next
			// Load finds it there.
			LoadCurrQuestsDict();
			if (CurrQuestsDict == null || CurrQuestsDict.Count == 0)
			{
				JSONObject questsData = null;

				// cur_quests2.json is preferred. Otherwise a version check is sent and
				// cur_quests.json is loaded; if that also fails, MakeCurrQuestsDict receives null
				// and leaves the dictionary empty.
				string currQuestsData2 = Util.LoadTextFromFile(CUR_QUESTS_FILE_2, true);
				if (!string.IsNullOrEmpty(currQuestsData2))
				{
					questsData = new JSONObject(currQuestsData2);
				}
				else
				{
					//get new quests data from misc/quests directory
					CheckQuestsVersion();

					object questsDataObj = Util.LoadFromFile(CUR_QUESTS_FILE);
					if (questsDataObj != null) questsData = (JSONObject)questsDataObj;
				}
				MakeCurrQuestsDict(questsData);
				SaveCurrQuestsDict();
			}

			LoadAllQuestsDict();
			// Same fallback with all_quests.json, except that when the file is missing only the
			// version check is sent, so the dictionary stays empty until DownloadAllQuestsComplete
			// fills it.
			if (AllQuestsDict == null || AllQuestsDict.Count == 0)
			{
				JSONObject questsData = null;

				string allQuestsData = Util.LoadTextFromFile(ALL_QUESTS_FILE, true);
				if (!string.IsNullOrEmpty(allQuestsData))
				{
					questsData = new JSONObject(allQuestsData);
				}
				else
				{
					//get new quests data from misc/quests directory
					CheckQuestsVersion();
				}

				MakeAllQuestsDict(questsData);
				SaveAllQuestsDict();
			}
			// Runs last because it reads the quest dictionaries filled above.
			Quests.MakeNewQuestProgressMap();
        }
	}

	/// <summary>
	/// This should be called when the game exit.
	/// Saves all required data that can be used in the future until game is open again
	/// </summary>
	public static void Save()
	{
		// Writes every field Load reads, plus social quest data and runtimes, into one JSON file
		// whose name matches the first file Load tries.
		JSONObject wpQuests = new JSONObject();
		wpQuests.AddField("curQuestsVersion", curQuestsVersion);
		wpQuests.AddField("allQuestsVersion", allQuestsVersion);
		wpQuests.AddField("dollarValue", dollarValue);
		wpQuests.AddField("inGameProgress", inGameProgress);
		wpQuests.AddField("crossGameProgress", crossGameProgress);
		wpQuests.AddField("lastVersionFetch", lastVersionFetch);
		wpQuests.AddField("lastDollarFetch", lastDollarFetch);
		wpQuests.AddField("lastInGameFetch", lastInGameFetch);
		wpQuests.AddField("lastInGameUpdate", lastInGameUpdate);
		wpQuests.AddField("lastCrossGameFetch", lastCrossGameFetch);
		wpQuests.AddField("lastCrossGameUpdate", lastCrossGameUpdate);
		wpQuests.AddField("inGameLastUpdate", inGameLastUpdate);
		wpQuests.AddField("crossGameLastUpdate", crossGameLastUpdate);
		wpQuests.AddField("inGameLastLocalUpdate", inGameLastLocalUpdate);
		wpQuests.AddField("crossGameLastLocalUpdate", crossGameLastLocalUpdate);
		wpQuests.AddField("firstSyncHasHappened", firstSyncHasHappened);
		wpQuests.AddField("optimizedAdIdDataSharing", optimizedAdIdDataSharing);
		wpQuests.AddField("optimizeAdIdForLimitAdTracking", optimizeAdIdForLimitAdTracking.ToString());
		wpQuests.AddField("adjustTrackingsFiredMap", PSUtil.ConvertStringHashsetToString(adjustTrackingsFiredMap));
		Quests.GetSocialQuestDataForSave(ref wpQuests);
		XPromoQuestRuntimes.Save(ref wpQuests);
		Util.WriteTextToFile("wp_quests2.json", wpQuests.Print());
	}


    /// <summary>
    /// Checks the version of current quests(cur_quests file)
    /// If much with the cached version in memory, it replaces with
    /// new version from misc server
    /// </summary>
    public static void CheckQuestsVersion()
	{
		// Every request here has the same envelope: "d" carries the payload, "c" the controller
		// name and "a" the action, and RespHandler routes the reply by its "a". This payload holds
		// only the environment, and the "v" field of the reply drives HandleCheckVersion.
		JSONObject d = new JSONObject();

		env = "staging";
		d.AddField("env", env);

		JSONObject dataJson = new JSONObject();
		dataJson.AddField("d", d);
		dataJson.AddField("c", CONTROLLER_NAME);
		dataJson.AddField("a", ACTION_CHECK_VERSION);
		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.SendRequest(PSConstants.LOGIN_SERVER_REST, dataJson);
	}

	/// <summary>
	/// Syncs the local quest version with the server version
	/// Version sync : Every 15 seconds
	/// InGameProgress sync : Every 30 seconds
	/// </summary>
	public static void SyncToServer(bool force = false)
	{
		// Nothing is sent until login completes. Each block sends its request only when
		// PSUtil.passesBasicSyncChecks accepts the stored timestamp and interval, and it stamps
		// the time right away, so a later call within the interval skips it even before the reply
		// arrives.
		if (!User.LoginCompleted)
			return;

		long tNow = PSUtil.GetCurrentTimestamp();

		if (PSUtil.passesBasicSyncChecks(lastVersionFetch, VERSION_CHECK_INTERVAL))
		{
			CheckQuestsVersion();
			lastVersionFetch = tNow;
		}

		if (PSUtil.passesBasicSyncChecks(lastDollarFetch, DOLLAR_SYNC_INTERVAL))
		{
			CheckDollarValue();
			lastDollarFetch = tNow;
		}

		if (PSUtil.passesBasicSyncChecks(lastRuntimeFetch, RUNTIME_FETCH_INTERVAL))
		{
			XPromoQuestRuntimes.FetchRuntimes();
			lastRuntimeFetch = tNow;
		}

		//InGame and Cross game sysnc can take place only after Quests data is loaded.
		if (CurrQuestsDict == null || AllQuestsDict == null)
		{
			return;
		}

		// Progress syncs come after the catalogue checks, so version, dollar and runtime checks
		// still run when the dictionaries are missing.
		if (PSUtil.passesBasicSyncChecks(lastInGameFetch, IN_GAME_SYNC_INTERVAL))
		{
			GetInGameProgress();
			lastInGameFetch = tNow;
		}

		// The extra crossGameDataAvailable == 0 test requests cross-game progress on every call,
		// regardless of the interval, until the first reply is handled.
		if (PSUtil.passesBasicSyncChecks(lastCrossGameFetch, CROSS_GAME_SYNC_INTERVAL) || crossGameDataAvailable == 0)
		{
			GetCrossGameProgress();
			lastCrossGameFetch = tNow;
		}
	}

	private static void CheckDollarValue()
	{
		// Requests the dollar value for game id "10"; HandleDollarValueFetch parses the reply into
		// dollarValue.
		JSONObject d = new JSONObject();
		env = "staging";
		d.AddField("env", env);
		d.AddField("gid", "10");

		JSONObject dataJson = new JSONObject();
		dataJson.AddField("d", d);
		dataJson.AddField("c", CONTROLLER_NAME);
		dataJson.AddField("a", ACTION_GET_DOLLAR);
		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.SendRequest(PSConstants.LOGIN_SERVER_REST, dataJson);
	}

	private static void GetInGameProgress()
	{
		// Sends nothing without a sync id. The stored inGameLastUpdate goes as a string in
		// lastUpdate, and HandleGetInGameProgress handles the reply.
		JSONObject d = new JSONObject();
		if (String.IsNullOrEmpty(UserWrapper.SyncId))
			return;
		env = "staging";
		d.AddField("refId", UserWrapper.SyncId);
		d.AddField("env", env);
		d.AddField("lastUpdate", inGameLastUpdate.ToString());

		JSONObject dataJson = new JSONObject();
		dataJson.AddField("d", d);
		dataJson.AddField("c", CONTROLLER_NAME);
		dataJson.AddField("a", ACTION_GET_IN_GAME_PROGRESS);

		// This SendRequest call passes null and false as extra arguments, unlike the two-argument
		// form used for the other actions; UpdateIngameProgress uses the same form.
		ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, dataJson, null, false);
	}

	public static void GetCrossGameProgress()
	{
		// Cross-game requests are keyed by advertiser id rather than sync id. They are skipped
		// when AllowCrossGameCalls refuses or when no id of any kind is available, and lastUpdate
		// is always sent as "0".
		if (!AllowCrossGameCalls())
		{
			// Do not make cross game call.
			return;
		}

		env = "staging";
		string optimizedAdId = GetOptimizedAdvertiserId();

                if (String.IsNullOrEmpty(optimizedAdId))
		{
			return;
		}

		JSONObject data = new JSONObject();
		data.SetField("env", "staging");
		data.SetField("lastUpdate", "0");
		data.SetField("advertiserId", optimizedAdId);
		JSONObject dataJson = new JSONObject();
		dataJson.AddField("d", data);
		dataJson.AddField("c", CONTROLLER_NAME);
		dataJson.AddField("a", ACTION_GET_CROSS_GAME_PROGRESS);
		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.SendRequest(PSConstants.LOGIN_SERVER_REST, dataJson);
	}

	/// <summary>
	/// When the ad id is optimized for limited ad tracking, cross game calls are allowed
	/// only if an optimized ad id is available or the shared data was fetched at least once
	/// Otherwise cross game calls are always allowed
	/// </summary>
	/// <returns></returns>

	public static bool AllowCrossGameCalls()
	{
		// Example: with the flag on, an empty optimizedAdIdDataSharing and no shared data received
		// yet, this returns false; after ExecutingFunctionsAfterGettingSharedData or
		// GettingSharedData marks the data fetched once, it returns true.
		if (!optimizeAdIdForLimitAdTracking) {return true;}

		return !String.IsNullOrEmpty(optimizedAdIdDataSharing) || IsSharedDataFetchedOnce();
	}

	public static string GetOptimizedAdvertiserId()
	{
                // Picks the first non-empty of three ids: the configured optimized id (only when
                // the flag is on), then the device advertiser id, then the cross-promo id. The
                // result can still be empty, and callers stop when it is.
                if (optimizeAdIdForLimitAdTracking && !String.IsNullOrEmpty(optimizedAdIdDataSharing))
                {
                        return optimizedAdIdDataSharing;
                }

                string advertiserId = PSUtil.getAdvertiserId();

                if (String.IsNullOrEmpty(advertiserId))
                {
                        advertiserId = PSUtil.getXpromoId();
                }
                return advertiserId;
	}

	private static bool IsSharedDataFetchedOnce()
	{
		return allDataRecievedOnce == 1;
	}

	//Sets required variables for later use
	public static void RespHandler(string data)
	{
		// The reply's "a" names the action that was sent and "s" its success. Failed replies are
		// dropped without touching any timestamp; since SyncToServer stamped the time on sending,
		// the request is retried only after its interval passes.
		JSONObject response = new JSONObject(data);
		string command = response.GetField("a").str;
		bool success = response.GetField("s").b;
		if (!success) return;

		long curTimestamp = PSUtil.GetCurrentTimestamp();

		JSONObject serverData = response.GetField("d");

		// Only the six listed actions have handlers; any other action name reaches the default
		// branch and is logged as an error.
		switch (command)
		{
			case ACTION_CHECK_VERSION:
				HandleCheckVersion(curTimestamp, serverData);
				break;
			case ACTION_GET_DOLLAR:
				HandleDollarValueFetch(curTimestamp, serverData);
				break;
			case ACTION_GET_IN_GAME_PROGRESS:
				HandleGetInGameProgress(curTimestamp, serverData);
				break;
			case ACTION_UPDATE_IN_GAME_PROGRESS:
				HandleUpdateInGameProgress(curTimestamp, serverData);
				break;
			case ACTION_GET_CROSS_GAME_PROGRESS:
				HandleGetCrossGameProgress(curTimestamp, serverData);
				break;
			case ACTION_UPDATE_CROSS_GAME_PROGRESS:
				HandleUpdateCrossGameProgress(curTimestamp, serverData);
				break;
			default:
				Logger.LogError(
					PSLogSource.QUESTS,
					"Wrong action passed.. Please Fix the issue"
				);
				break;
		}
	}

	#region Handle Response

	/// <summary>
	/// mainly used for fetching new quests version and updating locally to that version
	/// </summary>
	/// <param name="curTimestamp"></param>
	/// <param name="data"></param>
	private static void HandleCheckVersion(long curTimestamp, JSONObject data)
	{
		// A reply without "v" changes nothing. A new version, or an empty dictionary, stores the
		// version before starting the download, so a repeated reply with the same version does not
		// download a set that is already filled.
		string version = "-1";
		if (data.HasField("v"))
		{
			version = data.GetField("v").str;
			if (version != curQuestsVersion || CurrQuestsDict == null || CurrQuestsDict.Count == 0)
			{
				curQuestsVersion = version;
				DownloadCurQuestsInfo(curQuestsVersion);
			}

			if (version != allQuestsVersion || AllQuestsDict == null || AllQuestsDict.Count == 0)
			{
				allQuestsVersion = version;
				// By this point curQuestsVersion equals the reply's version on every path, so this
				// still downloads the file for that version.
				DownloadAllQuestsInfo(curQuestsVersion);
			}
		}
	}

	private static void DownloadCurQuestsInfo(string version)
	{
		// For version "12" the URL ends in "staging/v12/cur_quests.json". The version also goes to
		// downloadNormalFile and comes back as the second argument of DownloadCurQuestsComplete.
		string questsBaseUrl = QUESTS_BASE_URL + "staging" + "/v" + version + "/cur_quests.json";
		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.downloadNormalFile(
			questsBaseUrl,
			version,
			DownloadCurQuestsComplete,
			null
		);
	}

	private static void DownloadAllQuestsInfo(string version)
	{
		string questsBaseUrl = QUESTS_BASE_URL + "staging" + "/v" + version + "/all_quests.json";
		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.downloadNormalFile(
			questsBaseUrl,
			version,
			DownloadAllQuestsComplete,
			null
		);
	}

	// Handler for file downloads from misc server
	public static void DownloadCurQuestsComplete(string questsData, string version)
	{
		// Rebuilds CurrQuestsDict from the downloaded JSON and writes it to the .dat cache.
		curQuestsVersion = version;

		JSONObject curQuestsWrapper = new JSONObject(questsData);
		MakeCurrQuestsDict(curQuestsWrapper);
		SaveCurrQuestsDict();
		// MakeCurrQuestsDict has already refreshed this cache entry with force, so this call
		// without force returns the cached sorted list.
		SortQuests(CurrQuestsDict, "CurrQuestsDict", false);
	}

	private static void DownloadAllQuestsComplete(string questsdata, string version)
	{
		// Unlike the current set, all-quests data is merged into AllQuestsDict without clearing it
		// and then saved; the two Quests calls refresh the available lists before listeners of the
		// quests-loaded event run.
		allQuestsVersion = version;
		JSONObject allQuestsWrapper = new JSONObject(questsdata);
		MakeAllQuestsDict(allQuestsWrapper);
		SaveAllQuestsDict();

		Quests.GetAvailableInGameQuests();
		Quests.GetAvailableCrossGameQuests();
		GameEvents.RaiseOnQuestsLoaded();
	}

	private static void HandleDollarValueFetch(long curTimestamp, JSONObject data)
	{
		// reset last fetch timestamp
		lastDollarFetch = curTimestamp;

		// The value is read from a nested "d" inside the reply's data; a missing or non-numeric
		// string leaves dollarValue at 0.
		int.TryParse(data.GetField("d").str, out dollarValue);
	}

	/// <summary>
	/// Gets the in game progress of all the quests present in the player game state
	/// To prevent progress loss after completing a quest
	/// </summary>
	/// <param name="curTimestamp"></param>
	/// <param name="data"></param>
	private static void HandleGetInGameProgress(long curTimestamp, JSONObject data)
	{
		// reset last fetch timestamp
		lastInGameFetch = curTimestamp;
		// Marks in-game data as available, which UpdateIngameProgress requires before it sends
		// anything without force.
		inGameDataAvailable = 1;

		if (!IsJsonObjectNull(data))
		{
			// The "q" string is unwrapped only to read its "i" field; progress is merged only when
			// that id equals the current sync id, so data stored under another sync id is ignored.
			string decompressedStr = PSUtil.DestringifyInnerJsonString(data.GetField("q").str);
			JSONObject tmpData = new JSONObject(decompressedStr);

			//To handle the response when quests data is cleared and again fetched.
			if (tmpData.GetField("i").str == UserWrapper.SyncId)
			{
				Quests.MergeIngameProgress(data.GetField("q").str);
			}
		}
		// Every quest is re-evaluated after the merge. Then, if a local change is newer than the
		// last acknowledged push, local progress is pushed back; e.g. inGameLastLocalUpdate 500
		// and lastInGameUpdate 450 trigger UpdateIngameProgress.
		UpdateAllQuests();
		if (inGameLastLocalUpdate > lastInGameUpdate)
		{
			UpdateIngameProgress();
		}
	}


	private static void HandleUpdateInGameProgress(long curTimestamp, JSONObject data)
	{
		// The acknowledgement time becomes the new lastInGameUpdate, which stops the push in
		// HandleGetInGameProgress until a later local change is stamped.
		lastInGameUpdate = curTimestamp;
	}


	/// <summary>
	/// Handles the cross game progress data fetched from the server
	/// </summary>
	/// <param name="curTimestamp"></param>
	/// <param name="data"></param>
	private static void HandleGetCrossGameProgress(long curTimestamp, JSONObject data)
	{
		lastCrossGameFetch = curTimestamp;
		// Same flow as the in-game handler, except that the id check compares against the
		// advertiser id and the decompressed string is merged. Setting the flag here ends the
		// every-call fetching in SyncToServer and lets UpdateCrossGameProgress and
		// EncodeAllGameData proceed.
		crossGameDataAvailable = 1;

		if (!IsJsonObjectNull(data))
		{
			string decompressedStr = PSUtil.DestringifyInnerJsonString(data.GetField("q").str);
			JSONObject tmpData = new JSONObject(decompressedStr);

			//To handle the response when quests data is cleared and again fetched.
			if (tmpData.GetField("i").str == UserWrapper.AdvertiserId)
			{
				Quests.MergeCrossGameProgress(decompressedStr);
			}
		}
		UpdateAllQuests();
		// Set only after the merge and the quest update have run.
		firstSyncHasHappened = 1;

		if (crossGameLastLocalUpdate > lastCrossGameUpdate)
		{
			UpdateCrossGameProgress();
		}
	}


	private static void HandleUpdateCrossGameProgress(long curTimestamp, JSONObject data)
	{
		// Mirrors the in-game acknowledgement: this timestamp is the baseline that
		// crossGameLastLocalUpdate must pass to trigger another push.
		lastCrossGameUpdate = curTimestamp;
	}

	#endregion

	public static JSONObject DecodeGameProgress(string progressData, string src = CROSS_GAME_STR)
	{
		// Turns a progress string into the id-keyed map that the progress fields hold. In-game
		// strings are split as they are, while cross-game strings pass through two unescape
		// rounds, URL decoding and PSUtil.decompressText first.
		string progressStr = String.Empty;
		JSONObject progress = new JSONObject();
		char sep1 = ';';
		char sep2 = ':';
		if (src == IN_GAME_STR)
		{
			sep1 = '^';
			sep2 = '~';
			progressStr = progressData;
		}
		else
		{
			progressStr = Regex.Unescape(progressData);
			progressStr = Regex.Unescape(progressStr);
			progressStr = Uri.UnescapeDataString(progressStr);
			progressStr = PSUtil.decompressText(progressStr);
		}
		// An empty string after decoding gives an empty object rather than null.
		if (string.IsNullOrEmpty(progressStr)) return progress;
		string[] items = progressStr.Split(sep1);
		if (items.Length == 0) return progress;
		//item format: xxxx~2~1~assdff~1.3~1.5~3.4
		foreach (string item in items)
		{
			// For the in-game string "q1~2~a~b^q2~1^", the split gives "q1~2~a~b", "q2~1" and an
			// empty last item, which is skipped here; q1 becomes id "q1", status "2", params
			// ["a","b"], and q2 gets an empty params array.
			if (item.Length <= 0)
				continue;
			JSONObject questParams = new JSONObject();
			string[] keyValuePairs = item.Split(sep2);
			// Items holding only an id, with no status, are dropped.
			if (keyValuePairs.Length < 2) continue;
			string questId = keyValuePairs[0];

			JSONObject questProgress = new JSONObject();
			questProgress.AddField("id", questId);
			questProgress.AddField("status", keyValuePairs[1]);

			for (int index = 2; index < keyValuePairs.Length; index++)
			{
				questParams.Add(keyValuePairs[index]);
			}
			questProgress.SetField("params", questParams);
			progress.SetField(questId, questProgress);
		}
		return progress;
	}

	/// <summary>
	/// Sort the quests as per priority and stores them in the shortedQuestsMap
	/// This will be used to sort the quests and show them in the quest center
	/// </summary>
	/// <returns></returns>

	public static List<QuestConfigData> SortQuests(Dictionary<string, QuestConfigData> unsortedQuests, string unsortedQuestsStr, bool force = false)
	{

		// A cached list is returned without rebuilding, so a caller that has changed the
		// dictionary must pass force to see the change; MakeCurrQuestsDict does this after every
		// rebuild.
		if (sortedQuestsMap.ContainsKey(unsortedQuestsStr) && !force)
		{
			return sortedQuestsMap[unsortedQuestsStr];
		}

		// The three sorts run in turn on the same list, and the list returned is in ascending
		// QuestPriority order, the key of the last sort.
		List<QuestConfigData> sortedList = unsortedQuests.Values.ToList();
		sortedList.Sort(SortQuestByPriority);

		sortedList.Sort(SortQuestByBucketId);

		sortedList.Sort(SortQuestByBucketPriority);
		sortedQuestsMap[unsortedQuestsStr] = sortedList;

		return sortedList;
	}

	/// <summary>
	/// Sort quests by priority where low priority < high priority
	/// </summary>
	/// <param name="x">Quest Config Data</param>
	/// <param name="y">Quest config Data</param>
	/// <returns>low number if x is high priority, or high number if y is high priority</returns>
	private static int SortQuestByPriority(QuestConfigData x, QuestConfigData y)
	{
		// Ascending order: a quest with Priority 1 sorts before one with 3, because 1 - 3 is
		// negative.
		int xPri = x.Priority;
		int yPri = y.Priority;
		return (xPri - yPri);
	}

	/// <summary>
	/// Sort quests by bucketId 
	/// </summary>
	/// <param name="x">QuestConfigData of first quest</param>
	/// <param name="y">QuestConfigData of second quest</param>
	/// <returns></returns>
	private static int SortQuestByBucketId(QuestConfigData x, QuestConfigData y)
	{
		// Ascending BucketId, by the same subtraction.
		int xPri = x.BucketId;
		int yPri = y.BucketId;
		return (xPri - yPri);
	}

	//Public because used in Quests.cs file to sort the eligible quests after each candidate for bucket is added in the buckets

	/// <param name="x">QuestConfigData of first quest</param>
	/// <param name="y">QuestConfigData of second quest</param>
	/// <returns></returns>
	public static int SortQuestByBucketPriority(QuestConfigData x, QuestConfigData y)
	{
		// Ascending QuestPriority; sorts elsewhere also use this comparer.
		int xPri = x.QuestPriority;
		int yPri = y.QuestPriority;
		return (xPri - yPri);
	}

	/// <summary>
	/// This is the main method to update the status of all the quests
	/// Currently, all the objective params are mainly validated here only
	/// 
	/// Note: When a new quest will be added, corresponding code should be added in this function in the appropriate quest type, subtype switch case
	/// i.e Where to validate the objective parameter of the quest...
	/// </summary>
	public static void UpdateAllQuests()
	{
		// Nothing happens until the current quest set is loaded. Both progress reply handlers call
		// this after merging, so quest state is recomputed from the merged data.
		if (CurrQuestsDict == null || CurrQuestsDict.Count == 0)
		{
			return;
		}

		Quests.GetAvailableInGameQuests(); //should be called before last update to have the quests
		Quests.GetAvailableCrossGameQuests(); ////should be called before last update to have the quests
		Quests.UpdateAllInGameQuests();
		Quests.UpdateAllCrossGameQuests();
	}

	/// <summary>
	/// Update the ingame progress of all the quests present in the player game state
	/// to prevent progress loss after completing a quest
	/// Note: This should ve called only in game progress is actually been updated...Else it will keep on updating the inGameLastLocalUpdate
	/// and at the same time, server's inGameLastupdate will as always be less than local...

	/// There will api calls the infinity..
	/// </summary>
	public static void UpdateIngameProgress(bool force = false)
	{
		// Without force, pushes are held back until the first in-game reply has been handled; a
		// missing sync id also stops the push.
		if (inGameDataAvailable == 0 && !force)
		{
			return;
		}
		JSONObject d = new JSONObject();
		if (String.IsNullOrEmpty(UserWrapper.SyncId))
		{
			return;
		}

		env = "staging";
		d.AddField("refId", UserWrapper.SyncId);
		// Progress is sent in the plain '^' and '~' form from EncodeGameProgress, not compressed.
		string encodedProgress = EncodeGameProgress(inGameProgress);
		d.AddField("progress", encodedProgress);
		d.AddField("env", env);

		JSONObject dataJson = new JSONObject();
		dataJson.AddField("d", d);
		dataJson.AddField("c", CONTROLLER_NAME);
		dataJson.AddField("a", ACTION_UPDATE_IN_GAME_PROGRESS);

		ConnectionWrapper.Conn.SendRequest(
			PSConstants.LOGIN_SERVER_REST,
			dataJson,
			null,
			false
		);
	}

	private static string EncodeGameProgress(JSONObject progressData)
	{
		// Writes one record per quest, with id, status and params joined by '~' and each record
		// closed by '^', then passes the text through PSUtil.SanitizeStringForRest. Example: q1
		// with status "2" and params ["a","b"], and q2 with status "1" and no params, give
		// "q1~2~a~b^q2~1~^" before sanitizing.
		string setSep = "^";
		string infoSep = "~";

		StringBuilder buffr = new StringBuilder();

		// A null or empty progress map yields an empty string.
		if (IsJsonObjectNull(progressData) || progressData.keys.Count == 0)
		{
			return string.Empty;
		}

		foreach (string questId in progressData.keys)
		{
			JSONObject questParams = progressData.GetField(questId);
			buffr.Append(questParams.GetField("id").str);
			buffr.Append(infoSep);
			buffr.Append(questParams.GetField("status").str);
			// A missing or null params field still appends one '~', so DecodeGameProgress reads
			// the record back with a single empty param; an empty params array appends nothing.
			if (!questParams.HasField("params") || IsJsonObjectNull(questParams.GetField("params")))
			{
				buffr.Append(infoSep);
			}
			else if (questParams.GetField("params").list != null && questParams.GetField("params").list.Count > 0)
			{
				foreach (JSONObject param in questParams.GetField("params").list)
				{
					buffr.Append(infoSep);
					string paramstr = param.str;
					// Double quotes are stripped from each param before it is appended, as
					// encodeGameProgress also does.
					if (paramstr.Contains("\""))
					{
						paramstr = paramstr.Replace("\"", "");
					}
					buffr.Append(paramstr);
				}
			}
			buffr.Append(setSep);
		}

		return PSUtil.SanitizeStringForRest(buffr.ToString());
	}

	//Use the same sorted order available quests are sent with...
	//Commom methods for both the quest buckets
	public static List<QuestConfigData> GetCandidateForBucket(Dictionary<int, List<QuestConfigData>> candidatesInBucket, bool storeSocialQuestId = false)
	{
		// Tries each bucket's candidates in Priority order and skips a quest whose related quest
		// was already chosen for an earlier bucket. fulfilledBuckets records the bucket ids
		// already served, and the result of its Add decides whether a candidate is kept.
		List<QuestConfigData> candidateForBucket = new List<QuestConfigData>();
		HashSet<string> fulfilledBuckets = new HashSet<string>();
		bool added = false;

		if (candidatesInBucket == null || candidatesInBucket.Count == 0)
		{
			return candidateForBucket;
		}

		// Pick at max 1 quest per bucket

		try
		{
			foreach (KeyValuePair<int, List<QuestConfigData>> rowKey in candidatesInBucket)
			{
				int bucketId = rowKey.Key;
				if (rowKey.Value == null || rowKey.Value.Count == 0)
				{
					continue;
				}
				List<QuestConfigData> listBucket = rowKey.Value;
				if (listBucket == null)
				{
					continue;
				}
				if (listBucket.Count > 0)
				{
					// This sort reorders the caller's list in place.
					listBucket.Sort(SortQuestByPriority);

					try
					{
						//quest to be inserted for the respective bucket
						QuestConfigData questData = new QuestConfigData();

						//candidates for the same bucket are iterated
						foreach (QuestConfigData questNew in listBucket)
						{
							string newQuestId = questNew.Id;
							// A quest with no related quests takes the bucket itself, and later
							// candidates in the same bucket fail the Add and are dropped.
							List<string> relatedQuests = GetRelatedQuestsForQuestId(newQuestId);
							if (relatedQuests == null)
							{
								questData = questNew;

								added = fulfilledBuckets.Add(bucketId.ToString());
								if (added)
								{
									candidateForBucket.Add(questData);
								}
							}
							else
							{
								//Check if any of the related has been added or not
								bool isRelatedQuestStored = false;
								try
								{
									// Example: if bucket 1 chose quest A and the first candidate
									// of bucket 2, B, lists A as related, B is skipped and the
									// next candidate with no chosen relation is taken, after which
									// that bucket's loop stops.
									foreach (string relatedQuestId in relatedQuests)
									{
										//check if this relatedQuests is already added in the candidate list or not
										if (candidatesInBucket != null && CheckIfQuestPresentInCandidateForBucket(relatedQuestId, candidateForBucket))
										{
											isRelatedQuestStored = true;
											break;
										}
									}
								}
								catch (System.Exception e)
								{
									// An exception here is only logged and leaves
									// isRelatedQuestStored false, so the candidate can still be
									// added.
									FirebaseCrashlyticsManager.Log("Exception while iterating over related quests list : " + e.Message + "\nStack Trace is: " + e.StackTrace);
								}
								if (isRelatedQuestStored)
								{
									//if any related quest is already added then, continue iterating the candidates to look for quest wihout any related quests..
									continue;
								}

								//none of the related quests are added till now..then, 
								QuestConfigData tmpData = new QuestConfigData();
								tmpData = questNew;
								// If an earlier candidate without related quests already claimed
								// this bucket, Add fails and this candidate is dropped, but the
								// loop still ends here.
								added = fulfilledBuckets.Add(bucketId.ToString());
								if (added)
								{
									candidateForBucket.Add(tmpData);
								}
								break;
							}
						}
					}
					catch (System.Exception e)
					{
						// An exception inside one bucket is logged and the next bucket is tried;
						// candidates already added stay in the result.
						FirebaseCrashlyticsManager.Log("Exception while iterating over candidates list : " + e.Message + "\nStack Trace is: " + e.StackTrace);
					}
				}
			}
		}
		catch (System.Exception e)
		{
			FirebaseCrashlyticsManager.Log("Exception while iterating over candidatesinbucket list : " + e.Message + "\nStack Trace is: " + e.StackTrace);
		}
		// The finished list goes to Quests.SetSocialQuestId along with storeSocialQuestId before
		// it is returned.
		Quests.SetSocialQuestId(candidateForBucket, storeSocialQuestId);
		return candidateForBucket;
	}

	//To get whether questId will be present in AvailableQuests or not
	public static bool CheckIfQuestObjIsPresent(List<QuestConfigData> availableQuests, string questId)
	{
		// Linear search by Id that skips null entries; an empty list gives false.
		bool found = false;
		int size = availableQuests.Count;
		for (int candidateIdx = 0; candidateIdx < size; candidateIdx++)
		{
			QuestConfigData questData1 = availableQuests[candidateIdx];
			if (questData1 == null)
			{
				continue;
			}
			found = questData1.Id == questId;
			if (found)
			{
				break;
			}
		}
		return found;
	}

	public static bool CheckIfQuestPresentInCandidateForBucket(string relatedQuestId, List<QuestConfigData> candidateForBucket)
	{
		// Same search with ordinal string equality; null entries are skipped.
		foreach (QuestConfigData questObj in candidateForBucket)
		{
			QuestConfigData questData1 = questObj;
			if (questData1 == null)
			{
				continue;
			}

			string questId = questData1.Id;
			if (questId.Equals(relatedQuestId))
			{
				return true;
			}
		}
		return false;
	}

	public static List<string> GetRelatedQuestsForQuestId(string questId)
	{
		// Builds the related map on first use. Null means either that no map could be built
		// because AllQuestsDict is empty, or that the quest has no related quests, and
		// GetCandidateForBucket treats both as no relations.
		if (crossGameRelatedQuests == null || crossGameRelatedQuests.Count == 0)
		{
			MakeRelatedQuests();
			if (crossGameRelatedQuests == null || crossGameRelatedQuests.Count == 0)
			{
				return null;
			}
		}
		return crossGameRelatedQuests.ContainsKey(questId) ? crossGameRelatedQuests[questId] : null;
	}


	public static void MakeRelatedQuests(bool force = false)
	{
		// A non-empty map is kept unless force is set; with force, links are added to the existing
		// map rather than rebuilt from empty.
		if (crossGameRelatedQuests != null && crossGameRelatedQuests.Count > 0 && !force)
		{
			return;
		}

		List<QuestConfigData> finalCandidateListWithoutRelatedQuests = new List<QuestConfigData>();
		if (AllQuestsDict == null || AllQuestsDict.Count == 0)
		{
			return;
		}
		// Besides building links, once cross-game data is available this loop seeds cross-game
		// progress for install quests hosted on game 10: a missing entry is created with status
		// "4", and an existing entry for a quest no longer in CurrQuestsDict is set to "4".
		foreach (KeyValuePair<string, QuestConfigData> kvp in AllQuestsDict)
		{
			string questId = kvp.Key;
			QuestConfigData questData = AllQuestsDict[questId];

			// A non-empty QuestType starting with "installAnd", "installAction" or "installTime",
			// together with the host check, selects the install quests.
			if ((!string.IsNullOrEmpty(questData.QuestType) && ((questData.QuestType.IndexOf("installAnd") == 0) || (questData.QuestType.IndexOf("installAction") == 0) || (questData.QuestType.IndexOf("installTime") == 0)))
			   && (questData.GameHost != -1 && questData.GameHost == 10))
			{
				finalCandidateListWithoutRelatedQuests.Add(questData);

				if (!crossGameProgress.HasField(questId) && crossGameDataAvailable == 1)
				{
					JSONObject questProgress = new JSONObject();
					questProgress.SetField("id", questId);
					questProgress.SetField("status", QUEST_COMPLETED_BEFORE_START);
					crossGameProgress.SetField(questId, questProgress);
				}
				else if (!CurrQuestsDict.ContainsKey(questId) && crossGameDataAvailable == 1)
				{
					crossGameProgress.GetField(questId).SetField("status", QUEST_COMPLETED_BEFORE_START);
				}
			}

			//not adding sell quests or schedule screen quests
			if (questData.BucketId == QUEST_BUCKET_BUY_SCREEN || questData.BucketId == QUEST_HOME_SCREEN)
				continue;

			if (questData.RelatedQuests == null)
			{
				continue;
			}
			string relatedQuestsId = questData.RelatedQuests;

			// RelatedQuests is a ':'-separated id list where empty or "0" means none, and empty
			// segments are dropped. Example: quest A with "B:C", where B is in AllQuestsDict
			// outside buckets 60 and 61 and C is not, gives A → [B] and B → [A], and C gets no
			// entry.
			if (!string.IsNullOrEmpty(relatedQuestsId) && !relatedQuestsId.Equals("0"))
			{
				string[] related_quests = relatedQuestsId.Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < related_quests.Length; ++i)
				{
					//check if related quest available in the relatedquests dict
					if (AllQuestsDict.ContainsKey(related_quests[i]) && AllQuestsDict[related_quests[i]].BucketId != QUEST_BUCKET_BUY_SCREEN
					   && AllQuestsDict[related_quests[i]].BucketId != QUEST_HOME_SCREEN)
					{
						if (!crossGameRelatedQuests.ContainsKey(questId))
						{
							crossGameRelatedQuests.Add(questId, new List<string>());
						}

						if (!crossGameRelatedQuests.ContainsKey(related_quests[i]))
						{
							crossGameRelatedQuests.Add(related_quests[i], new List<string>());
						}
						List<string> relatedQuestsForQuestId = crossGameRelatedQuests[questId];
						if (!relatedQuestsForQuestId.Contains(related_quests[i]))
						{
							relatedQuestsForQuestId.Add(related_quests[i]);
							crossGameRelatedQuests[questId] = relatedQuestsForQuestId;
						}


						relatedQuestsForQuestId = crossGameRelatedQuests[related_quests[i]];
						if (!relatedQuestsForQuestId.Contains(questId))
						{
							relatedQuestsForQuestId.Add(questId);
							crossGameRelatedQuests[related_quests[i]] = relatedQuestsForQuestId;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Updates the cross game progress.
	/// </summary>
	public static void UpdateCrossGameProgress()
	{
		// Sends nothing until a cross-game progress reply has been handled, or while
		// AllowCrossGameCalls refuses.
		if (crossGameDataAvailable == 0)
		{
			// Quests progress is differeneftly shared in this case. Therefore updateCrossGame is
			// not allwed - unless assumption is that we have shared the progress atleast once
			Debug.LogError("UpdateCross game getting called 2");
			return;
		}
		if (!AllowCrossGameCalls())
		{
			Debug.LogError("Returning from the method . Wont update the cross game progress");
			return;
		}

		// The all-games data is encoded before the progress check and is sent as an empty string
		// only if the availability flag changes in between.
		string allGamesData = EncodeAllGameData();

		string encodedProgress = encodeGameProgress(crossGameProgress);

		// encodeGameProgress returns compressed, sanitized text; when that text is empty, nothing
		// is sent.
		if (encodedProgress == "")
		{
			UnityEngine.Debug.Log("Not updating update cross game, since crossgameprogress is empty");
			return;
		}

		string optimizedAdId = GetOptimizedAdvertiserId();

                if (String.IsNullOrEmpty(optimizedAdId))
		{
			return;
		}

		JSONObject data = new JSONObject();
		data.SetField("env", "staging");
		// The same progress is sent twice: compressed with ';' and ':' under "progress", and in
		// the '^' and '~' form under "progressDecompressed".
		data.SetField("progress", encodedProgress);
		data.SetField("progressDecompressed", EncodeGameProgress(crossGameProgress));
		data.SetField(ALL_GAMES_DATA, allGamesData);
		data.SetField("advertiserId", optimizedAdId);
		JSONObject dataJson = new JSONObject();
		dataJson.AddField("d", data);
		dataJson.AddField("c", CONTROLLER_NAME);
		dataJson.AddField("a", ACTION_UPDATE_CROSS_GAME_PROGRESS);
		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.SendRequest(PSConstants.LOGIN_SERVER_REST, dataJson);
	}

	/// <summary>
	/// Encodes the all game data, which will be used for data sharing between the games
	/// This is called in the update the cross game progress
	/// </summary>
	/// <returns></returns>
	public static string EncodeAllGameData(bool force = false)
	{
		// Without force, returns empty until cross-game data is available;
		// ShareDataBetweenGamesCalled passes force. Each entry's Serialize output is followed by
		// '_', so two entries give "s1_s2_".
		if (crossGameDataAvailable == 0 && !force)
		{
			return string.Empty;
		}
		AllGamesDataModel d = Quests.MergeAllGamesDataMap();
		allGamesDataMap[10] = d;
		StringBuilder buffr = new StringBuilder();
		foreach (KeyValuePair<int, AllGamesDataModel> kv in allGamesDataMap)
		{
			AllGamesDataModel allDataGame = kv.Value;
			buffr.Append(allDataGame.Serialize());
			buffr.Append("_");
		}
		return buffr.ToString();
	}

	/// <summary>
	/// This function updates all the related quests status of the quest to claimed
	/// Note: Should be called only when claimed is called
	/// </summary>
	/// <param name="questId">Quest identifier to update along with the related quests</param>
	public static void MakeRelatedQuestsStatusClaimed(string questId)
	{

		// Handles only quests in AllQuestsDict: the quest itself and each id in its ':'-separated
		// RelatedQuests are set to claimed through Quests.UpdateCrossGameStatus, whatever their
		// current status.
		if (AllQuestsDict != null && AllQuestsDict.Count > 0 && AllQuestsDict.ContainsKey(questId))
		{
			Quests.UpdateCrossGameStatus(questId, QUEST_CLAIMED, 0, true);
			if (!string.IsNullOrEmpty(AllQuestsDict[questId].RelatedQuests))
			{
				string[] related_quests = AllQuestsDict[questId].RelatedQuests.Split(':');
				for (int i = 0; i < related_quests.Length; ++i)
				{
					Quests.UpdateCrossGameStatus(related_quests[i], QUEST_CLAIMED, 0, true);
				}
			}
		}
	}

	/// <summary>
	/// This funciton updates the related quests only for those quests that are in progress
	/// This showd be called only when questData is stated, never for already completed quests
	/// </summary>
	/// <param name="questId"></param>
	public static void MakeRelatedQuestsStatusStarted(string questId)
	{
		// Reads related ids from CurrQuestsDict rather than AllQuestsDict and moves to started
		// only the related quests that have no cross-game entry or status "0", leaving the quest
		// itself and more advanced quests unchanged.
		if (CurrQuestsDict != null && CurrQuestsDict.ContainsKey(questId))
		{
			if (!string.IsNullOrEmpty(CurrQuestsDict[questId].RelatedQuests))
			{
				string[] relatedQuests = CurrQuestsDict[questId].RelatedQuests.Split(':');
				for (int i = 0; i < relatedQuests.Length; ++i)
				{
					string tmpQuestId = relatedQuests[i];
					if (!string.IsNullOrEmpty(tmpQuestId) && (!crossGameProgress.HasField(tmpQuestId) || crossGameProgress[tmpQuestId].GetField("status").str == QUEST_NOT_STARTED))
					{
						Quests.UpdateCrossGameStatus(tmpQuestId, QUEST_STARTED, 0, true);
					}
				}
			}
		}
	}

	public static string GetStatusOfQuest(string questId)
	{
		// Cross-game progress wins over in-game progress when both hold the quest; e.g. cross-game
		// "3" and in-game "1" return "3".
		if (crossGameProgress.HasField(questId) && crossGameProgress[questId].HasField("status"))
		{
			return crossGameProgress[questId].GetField("status").str;
		}
		if (inGameProgress.HasField(questId) && inGameProgress[questId].HasField("status"))
		{
			return inGameProgress[questId].GetField("status").str;
		}
		return QUEST_NOT_STARTED;
	}

	public static bool IsJsonObjectNull(JSONObject obj)
	{
		// Treats both a missing object and a JSON null value as null.
		if (obj == null || obj.IsNull)
		{
			return true;
		}
		return false;
	}

	#region Cross game data sharing

	/// <summary>
	/// Requests the data shared by the other games installed on the device
	/// </summary>
	public static void GettingSharedData()
	{
		// On Android the native class receives bundle ids and game ids as two comma-separated
		// strings in matching order, while on iOS only game ids go through the bridge. On other
		// platforms no native call is made and the data is marked fetched once right away, which
		// lets AllowCrossGameCalls pass.
		if (PSUtil.GetPlatform() == PSPlatform.ANDROID)
		{
			using (AndroidJavaClass xPromoUtil = new AndroidJavaClass("com.eldavex.wordpal.pspn.XPromoUtil"))
			{
				xPromoUtil.CallStatic("gettingSharedData", DATA_SHARING_ANDROID_BUNDLES.ToCommaSeparatedString(), DATA_SHARING_ANDROID_GAME_IDS.ToCommaSeparatedString());
			}
		}
		else if (PSUtil.GetPlatform() == PSPlatform.IOS)
		{
			IOSBridge.GettingSharedDataQuests(DATA_SHARING_IOS_GAME_IDS.ToCommaSeparatedString());
		}
		else
		{
			MarkSharedDataFetchedOnce();
		}
	}

	private static void MarkSharedDataFetchedOnce()
	{
		allDataRecievedOnce = 1;
	}

	public static void MarkSharedDataUnfetched()
	{
		allDataRecieved = 0;
	}

	private static void MarkSharedDataFetched()
	{
		// Sets both flags: the per-fetch one, which MarkSharedDataUnfetched clears, and the one
		// that nothing here clears.
		allDataRecieved = 1;
		MarkSharedDataFetchedOnce();
	}

	public static void ResetCrossGameDataAvailable()
	{
		// Clearing the flag makes SyncToServer request cross-game progress on its next call and
		// blocks cross-game updates until that reply arrives; Save stores the other state but not
		// this flag.
		crossGameDataAvailable = 0;
		Save();
	}

	/// <summary>
	/// Called with the data shared by the other games
	/// </summary>
	/// <param name="sharedDataMap">Shared data in JSON format</param>
	public static void ExecutingFunctionsAfterGettingSharedData(string sharedDataMap)
	{
		try
		{
			// The shared payload is JSON that may hold all-games data and cross-game progress
			// under separate keys; only the all-games part marks the data as fetched, and
			// cross-game progress is merged with the extra true argument.
			JSONObject sharedData = new JSONObject(sharedDataMap);
			if (IsJsonObjectNull(sharedData))
			{
				return;
			}
			if (sharedData.HasField(ALL_GAMES_DATA))
			{
				Quests.SetAllGamesData(sharedData.GetField(ALL_GAMES_DATA).str);
				MarkSharedDataFetched();
			}
			if (sharedData.HasField(CROSS_GAME_PROGRESS))
			{
				Quests.MergeCrossGameProgress(sharedData.GetField(CROSS_GAME_PROGRESS).str, true);
			}
		}
		catch (System.Exception)
		{
			// Any failure in parsing or merging still marks the data as fetched, so cross-game
			// calls become allowed, and falls back to fetching cross-game progress from the
			// server.
			MarkSharedDataFetched();
			GetCrossGameProgress();
		}
	}

	public static void ShareDataBetweenGames(string allGamesData, string crossGameProgress)
	{
		// Hands the two encoded strings to the native layer; on other platforms nothing happens.
		if (PSUtil.GetPlatform() == PSPlatform.ANDROID)
		{
			using (AndroidJavaClass xPromoUtil = new AndroidJavaClass("com.eldavex.wordpal.pspn.XPromoUtil"))
			{
				xPromoUtil.CallStatic("shareDataBetweenGames", allGamesData, crossGameProgress);
			}
		}
		else if (PSUtil.GetPlatform() == PSPlatform.IOS)
		{
			IOSBridge.ShareDataBetweenGames(allGamesData, crossGameProgress);
		}
	}

	private static bool IsSharedDataUnfetched()
	{
		return allDataRecieved == 0;
	}

	public static void ShareDataBetweenGamesCalled()
	{
		// Shares only when shared data from other games has been received since the last
		// MarkSharedDataUnfetched. Progress goes in the uncompressed '^' and '~' form, and
		// all-games data is encoded with force.
		if (IsSharedDataUnfetched())
		{
			return;
		}
		ShareDataBetweenGames(EncodeAllGameData(true), EncodeGameProgress(crossGameProgress));
	}

	#endregion

	#region Quest availability checks

	public static bool IsQuestAvailableOnClient(List<int> clients)
	{
		// An empty client list means no restriction; otherwise the tracking client must appear in
		// the list.
		if (clients.Count == 0)
		{
			return true;
		}
		int trackingClient = PSUtil.GetTrackingClient();
		bool found = false;
		for (int i = 0; i < clients.Count; i++)
		{
			if (trackingClient == clients[i])
			{
				found = true;
				break;
			}
		}
		return found;
	}

	public static bool IsQuestAvailableInCountry(List<string> countryList)
	{
		// An empty list, or one whose first entry is "", means no restriction. Otherwise the quest
		// is available when the device country or "others" appears: ["US","others"] with country
		// "IN" returns true through "others", while ["US"] returns false.
		if (countryList.Count == 0 || countryList[0] == "")
		{
			return true;
		}
		string country = Util.getCountry();
		bool countryFound = false;
		bool othersFound = false;
		for (int i = 0; i < countryList.Count; i++)
		{
			if (countryList[i] == country)
			{
				countryFound = true;
				break;
			}
			if (countryList[i] == "others")
			{
				othersFound = true;
				break;
			}
		}
		return countryFound || othersFound;
	}

	public static bool IsQuestShownInGame(string questId)
	{
		// True only for a quest in CurrQuestsDict whose GameShownIds contains 10, the id sent in
		// CheckDollarValue and the key under which EncodeAllGameData stores the locally merged
		// data.
		if (CurrQuestsDict != null && CurrQuestsDict.Count > 0)
		{
			if (CurrQuestsDict.ContainsKey(questId))
			{
				List<int> gameShownIds = CurrQuestsDict[questId].GameShownIds;
				foreach (int gameId in gameShownIds)
				{
					if (gameId == 10)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	#endregion

	public static string encodeGameProgress(JSONObject progressData)
	{
		// Cross-game encoding: id, status and params joined by ':', each quest closed by ';', then
		// compressed with PSUtil.compressText and sanitized. Quest q1 with status "2" and params
		// ["a"] contributes "q1:2:a;" before compression. It walks progressData.list, the values,
		// so the keys themselves are not read.
		string encodedProgress = "";
		foreach (JSONObject quest in progressData.list)
		{
			encodedProgress += quest.GetField("id").str + ":" + quest.GetField("status").str;
			// With no params field nothing more is appended, and a params field whose list is null
			// appends a single ':'; both differ from EncodeGameProgress, which appends '~' for a
			// missing field.
			if (quest.HasField("params"))
			{
				List<JSONObject> ll = quest.GetField("params").list;
				if (ll == null)
				{
					encodedProgress += ":";
				}
				else
				{
					int listSize = ll.Count;
					for (int j = 0; j < listSize; j++)
					{
						string questparams = quest.GetField("params")[j].str;
						if (questparams.Contains("\""))
						{
							questparams = questparams.Replace("\"", "");
						}
						encodedProgress += ":" + questparams;
					}
				}
			}
			encodedProgress += ";";
		}
		encodedProgress = PSUtil.compressText(encodedProgress);
		encodedProgress = PSUtil.SanitizeStringForRest(encodedProgress);

		return encodedProgress;
	}

	public static void SetCrossGameDataAvailableValue(int value)
	{
		// Sets the 0/1 availability flag directly, with the same effects on syncing, updates and
		// encoding as when a reply handler sets it.
		crossGameDataAvailable = value;
	}

	/// <summary>
	/// checks if a quest is in game or cross game
	/// </summary>
	/// <param name="questId"> Quest id to be checked</param>
	/// <returns>bool</returns>
	public static bool IsQuestInGame(string questId)
	{
		// A CrossGame value of -1 or 0 marks an in-game quest; any other value, or a quest missing
		// from CurrQuestsDict, returns false.
		if (CurrQuestsDict != null && CurrQuestsDict.Count > 0)
		{
			if (CurrQuestsDict.ContainsKey(questId))
			{
				int crossGameValue = CurrQuestsDict[questId].CrossGame;
				if (crossGameValue == -1 || crossGameValue == 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Checks if the quest is eligible to show to the user or not
	/// </summary>
	/// <param name="questData">Quest data to be checked for the eligibility</param>
	/// <returns></returns>
	public static bool CheckIfQuestIsEligibleToShow(QuestConfigData questData)
	{
		// Converts EligibleAfterDays to seconds, e.g. 3 days gives 259200, and asks
		// PSUtil.passesBasicSyncChecks whether that much time has passed since game creation; -1
		// uses 0 seconds, and an unparsable Game.Created leaves the creation time at 0.
		int questEligibleTime = 0;
		if (questData.EligibleAfterDays != -1)
		{
			questEligibleTime = questData.EligibleAfterDays * 24 * 60 * 60;
		}
		long gameCreationTime;
		long.TryParse(Game.Created, out gameCreationTime);
		return (PSUtil.passesBasicSyncChecks(gameCreationTime, questEligibleTime));
	}


	public static void ResetData()
	{
		// Empties both progress maps and resets Quests, while the quest dictionaries, timestamps
		// and flags are kept.
		inGameProgress = new JSONObject();
		crossGameProgress = new JSONObject();
		Quests.Reset();
	}

	/// <summary>
	/// after performing the runtime fetch, update required psGame related  constants
	/// </summary>
	public static void UpdatePsGamesConstants()
	{
		// Parses runtime strings from XPromoQuestRuntimes and overwrites the game tables above;
		// each table keeps its current values when its runtime is empty or yields no valid
		// entries.
		Dictionary<int, string> adjustTokenGII = new Dictionary<int, string>();

		string adjustTrackers = XPromoQuestRuntimes.GetRuntime(QUEST_RUNTIME_ADJUST_TRACKERS);

		if (!string.IsNullOrEmpty(adjustTrackers))
		{
			// Tracker entries are split by '^', each "gameId|token"; e.g. "9|t1^11|t2" maps 9 to
			// t1 and 11 to t2. Entries with a single part or a non-positive id are skipped.
			string[] adjustTrackerGameArr = adjustTrackers.Split('^');
			for (int i = 0; i < adjustTrackerGameArr.Length; i++)
			{
				string[] adjustTrackerGameInfo = adjustTrackerGameArr[i].Split('|');
				if (adjustTrackerGameInfo.Length > 1 && int.Parse(adjustTrackerGameInfo[0]) > 0)
				{
					if(adjustTrackerGameInfo.Length >= 2)
					{
						adjustTokenGII[int.Parse(adjustTrackerGameInfo[0])] = adjustTrackerGameInfo[1];
					}
					
				}
			}
		}

		Dictionary<int, string[]> tmp_psgameNew = new Dictionary<int, string[]>();
		string psgameInfo = XPromoQuestRuntimes.GetRuntime(QUEST_RUNTIME_PS_GAME_INFO);
		if (!string.IsNullOrEmpty(psgameInfo))
		{
			string[] psgamesInfoArr = psgameInfo.Split('^');
			for (int i = 0; i < psgamesInfoArr.Length; i++)
			{
				string[] psgameInfoInner = psgamesInfoArr[i].Split('|');
				// Game info entries need at least four '|' parts, and a game is updated only when
				// the tracker runtime also gave a token for its id; that token fills the fourth
				// slot.
				if (psgameInfoInner.Length < 4)
					continue;
				int gameId = int.Parse(psgameInfoInner[0]);
				if (gameId > 0)
				{
					if (adjustTokenGII.ContainsKey(gameId))
					{
						tmp_psgameNew[gameId] = new string[] { psgameInfoInner[1], psgameInfoInner[2], psgameInfoInner[3], adjustTokenGII[gameId] };
					}
				}
			}
			foreach (KeyValuePair<int, string[]> kv in tmp_psgameNew)
			{
				PSGAMES[kv.Key] = kv.Value;
			}
		}
		string bundleIdsAndroid = XPromoQuestRuntimes.GetRuntime(QUEST_RUNTIME_ANDROID_BUNDLE_IDS);
		string gameIdsAndroid = XPromoQuestRuntimes.GetRuntime(QUEST_RUNTIME_ANDROID_GAME_IDS);
		if (!string.IsNullOrEmpty(bundleIdsAndroid) && !string.IsNullOrEmpty(gameIdsAndroid))
		{
			// Android bundles and ids are '-'-separated lists read by position from index 1 and
			// must have equal lengths; a pair is kept only if both parts are non-empty and the id
			// is positive. Example: "x-b1-b2" with "x-9-11" gives bundles [b1,b2] and ids [9,11].
			string[] sharedBundlesAndroid = bundleIdsAndroid.Split('-');
			string[] sharedGameIdsAndroid = gameIdsAndroid.Split('-');
			List<string> tmp_DATA_SHARING_ANDROID_BUNDLES = new List<string>();
			List<int> tmp_DATA_SHARING_ANDROID_GAME_IDS = new List<int>();
			//0th index is name in runtime
			if (sharedGameIdsAndroid.Length > 0 && sharedGameIdsAndroid.Length == sharedBundlesAndroid.Length)
			{
				for (int index = 1; index < sharedBundlesAndroid.Length; index++)
				{
					if (!string.IsNullOrEmpty(sharedBundlesAndroid[index]) && !string.IsNullOrEmpty(sharedGameIdsAndroid[index]))
					{
						int gameIdInt = int.Parse(sharedGameIdsAndroid[index]);
						if (gameIdInt > 0)
						{
							tmp_DATA_SHARING_ANDROID_BUNDLES.Add(sharedBundlesAndroid[index]);
							tmp_DATA_SHARING_ANDROID_GAME_IDS.Add(gameIdInt);
						}
					}
				}
				if (tmp_DATA_SHARING_ANDROID_BUNDLES.Count > 0 && tmp_DATA_SHARING_ANDROID_BUNDLES.Count == tmp_DATA_SHARING_ANDROID_GAME_IDS.Count)
				{
					DATA_SHARING_ANDROID_BUNDLES = tmp_DATA_SHARING_ANDROID_BUNDLES;
					DATA_SHARING_ANDROID_GAME_IDS = tmp_DATA_SHARING_ANDROID_GAME_IDS;
				}
			}
		}

		string gameIdsIOS = XPromoQuestRuntimes.GetRuntime(QUEST_RUNTIME_IOS_GAME_IDS);
		if (!string.IsNullOrEmpty(gameIdsIOS))
		{
			// iOS ids use the same '-' form, and the list is replaced only when at least one
			// positive id is found.
			string[] sharedGameIdsIOS = gameIdsIOS.Split('-');
			if (sharedGameIdsIOS.Length > 0)
			{
				List<int> tmp_DATA_SHARING_IOS_GAME_IDS = new List<int>();
				//0th index is name in runtime
				for (int index = 1; index < sharedGameIdsIOS.Length; index++)
				{
					if (!string.IsNullOrEmpty(sharedGameIdsIOS[index]))
					{
						int gameIdInt = int.Parse(sharedGameIdsIOS[index]);
						if (gameIdInt > 0)
						{
							tmp_DATA_SHARING_IOS_GAME_IDS.Add(gameIdInt);
						}
					}
				}
				if (tmp_DATA_SHARING_IOS_GAME_IDS.Count > 0)
				{
					DATA_SHARING_IOS_GAME_IDS = tmp_DATA_SHARING_IOS_GAME_IDS;
				}
			}
		}

		string gameInfoIOS = XPromoQuestRuntimes.GetRuntime(QUEST_RUNTIME_IOS_BUNDLE_IDS);
		if (!string.IsNullOrEmpty(gameInfoIOS))
		{
			// Store entries are "gameId|storeId" split by '^'; matching keys in GAME_APP_STORE_ID
			// are overwritten and all other keys are kept.
			string[] gameInfoIOSArr = gameInfoIOS.Split('^');
			Dictionary<int, string> tmp_psgameStoreIds = new Dictionary<int, string>();
			for (int i = 0; i < gameInfoIOSArr.Length; i++)
			{
				string[] psgameInfoInner = gameInfoIOSArr[i].Split('|');
				if (psgameInfoInner.Length < 2)
					continue;
				int gameId = int.Parse(psgameInfoInner[0]);
				if (gameId > 0)
				{
					tmp_psgameStoreIds[gameId] = psgameInfoInner[1];
				}
			}
			foreach (KeyValuePair<int, string> kv in tmp_psgameStoreIds)
			{
				GAME_APP_STORE_ID[kv.Key] = kv.Value;
			}
		}
	}




	/// <summary>
	/// Loads the current quests from the quests config file
	/// </summary>
	private static void LoadCurrQuestsDict()
	{
		// Reads the .dat cache, and a read exception is logged and treated like an empty file.
		// Entries are added to the existing dictionary without clearing it, each value rebuilt
		// through QuestConfigData.LoadFromString.
		string questsData = string.Empty;
		try
		{
			questsData = Util.LoadTextFromFile(CURR_QUESTS_CONFIG_FILE, true);
		}
		catch (System.Exception e)
		{
			Debug.LogError("Could not load contents from quests config file : " + e.Message);
		}
		if (string.IsNullOrEmpty(questsData)) return;
		Dictionary<string, string> key_value = PSUtil.ConvertStringToStringDictionary(questsData);
		foreach (KeyValuePair<string, string> kv in key_value)
		{
			string key = kv.Key;
			QuestConfigData tmp = new QuestConfigData();
			tmp.LoadFromString(kv.Value);

			CurrQuestsDict[key] = tmp;
		}
	}

	/// <summary>
	/// Loads all the quests from the quests config file
	/// </summary>
	private static void LoadAllQuestsDict()
	{
		// Same as LoadCurrQuestsDict, for the all-quests cache.
		string questsData = string.Empty;
		try
		{
			questsData = Util.LoadTextFromFile(ALL_QUESTS_CONFIG_FILE, true);
		}
		catch (System.Exception e)
		{
			Debug.LogError("Could not load contents from quests config file : " + e.Message);
		}
		if (string.IsNullOrEmpty(questsData)) return;
		Dictionary<string, string> key_value = PSUtil.ConvertStringToStringDictionary(questsData);
		foreach (KeyValuePair<string, string> kv in key_value)
		{
			string key = kv.Key;
			QuestConfigData tmp = new QuestConfigData();
			tmp.LoadFromString(kv.Value);

			AllQuestsDict[key] = tmp;
		}
	}

	private static void SaveCurrQuestsDict()
	{
		// An empty dictionary writes nothing, so the previous cache file stays as it was.
		if (CurrQuestsDict == null || CurrQuestsDict.Count == 0)
		{
			return;
		}

		Dictionary<string, string> key_value = new Dictionary<string, string>();

		foreach (KeyValuePair<string, QuestConfigData> kv in CurrQuestsDict)
		{
			// Each quest is stored as its ToString() text, which LoadCurrQuestsDict later passes
			// to LoadFromString.
			key_value[kv.Key] = kv.Value.ToString();
		}

		string toSaveString = PSUtil.ConvertAnyDictToString<string, string>(key_value);

		Util.WriteTextToFile(CURR_QUESTS_CONFIG_FILE, toSaveString);
	}

	private static void SaveAllQuestsDict()
	{
		// Same rule as SaveCurrQuestsDict: an empty dictionary leaves the old cache file in place.
		if (AllQuestsDict == null || AllQuestsDict.Count == 0)
		{
			return;
		}

		Dictionary<string, string> key_value = new Dictionary<string, string>();

		foreach (KeyValuePair<string, QuestConfigData> kv in AllQuestsDict)
		{
			key_value[kv.Key] = kv.Value.ToString();
		}

		string toSaveString = PSUtil.ConvertAnyDictToString<string, string>(key_value);

		Util.WriteTextToFile(ALL_QUESTS_CONFIG_FILE, toSaveString);
	}

	private static void MakeCurrQuestsDict(JSONObject currQuests)
	{
		// A null source leaves the dictionary unchanged. Otherwise it is cleared and rebuilt with
		// each key copied into Id, and the "CurrQuestsDict" sort cache is then rebuilt with force.
		if (currQuests == null)
		{
			return;
		}
		List<string> keys = currQuests.keys;
		CurrQuestsDict.Clear();

		int n = keys.Count;
		for (int i = 0; i < n; i++)
		{
			string key = keys[i];
			JSONObject questDataJson = currQuests.GetField(key);

			QuestConfigData questData = new QuestConfigData(questDataJson);
			questData.Id = key;
			CurrQuestsDict[key] = questData;
		}
		SortQuests(CurrQuestsDict, "CurrQuestsDict", true);
	}

	private static void MakeAllQuestsDict(JSONObject allQuests)
	{
		// Unlike MakeCurrQuestsDict, existing entries are not cleared: keys in the new data
		// overwrite, other entries remain, and no sort cache is rebuilt.
		if (allQuests == null)
		{
			return;
		}
		List<string> keys = allQuests.keys;

		int n = keys.Count;
		for (int i = 0; i < n; i++)
		{
			string key = keys[i];
			JSONObject questDataJson = allQuests.GetField(key);

			QuestConfigData questData = new QuestConfigData(questDataJson);
			questData.Id = key;
			AllQuestsDict[key] = questData;
		}
	}
}
