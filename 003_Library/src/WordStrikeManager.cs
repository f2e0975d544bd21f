/*
 * Keeps one event's Word Strike player state (level, streaks, medals, ad turn counter, reveal and
 * power-up flags) and its list of games, and moves that state to and from a JSON object held in
 * that event's entry of EventsDataManager.EventDataMap. InitialiseWsManager reads the JSON for an
 * event id and rebuilds state through SetWordStrikeData, which always resets everything first.
 * CreateNewGame appends a game and writes state back through UpdateEventEncodedString, which
 * serialises it with GetWordStrikeJson. Awake sets the static Instance and fills WORD_LIST from a
 * scriptable object, so Instance stays null until a component has woken. During loading, each game
 * not yet in the completed state is closed and its medals are credited to the user and bot
 * leaderboard scores.
 */
using System.Collections.Generic;
using UnityEngine;
using StateMachine;

/// <summary>
/// Word Strike manager.
/// </summary>
public class WordStrikeManager : MonoBehaviour {

	/// <summary>
	/// Starts at 1, and ClearWordStrikeData restores this same default, so the two values must be
	/// kept in step.
	/// </summary>
	int playerLevel = 1;
    int playerWinStreak;
    int playerLossStreak;
    int medals;

    int turnCountSinceLastAd;
    bool wordRevealUsed = false;
    bool _powerUpUsed;

    /// <summary>
    /// Selects which EventDataMap entry is read and written, and is also the event id sent to the
    /// leaderboards and to tracking; it is set by InitialiseWsManager.
    /// </summary>
    public int currentEventId;

    /// <summary>
    /// These keys are shared by GetWordStrikeJson and SetWordStrikeData, so renaming one without
    /// the other stops saved data from loading.
    /// </summary>
    const string KEY_PLAYER_LEVEL = "PlayerLevel";
	const string KEY_PLAYER_WIN_STREAK = "PlayerWinStreak";
	const string KEY_PLAYER_LOSS_STREAK = "PlayerLossStreak";
    const string KEY_MEDALS_COUNT = "Medals";
	const string KEY_WORD_STRIKE_GAME_OBJECTS = "wordStrikeGames";
    const string KEY_WORD_STRIKE_TURN_COUNT_SINCE_LAST_AD = "TurnCountSinceLastAd";
    const string KEY_WORD_STRIKE_WORD_REVEAL_USED = "WordRevealUsed";
    const string KEY_WOR_STRIKE_POWERUPS_USED = "PowerupsUsed";

    const string FILENAME = "wordStrike.dat";

	/// <summary>
	/// Uses the default string comparer, so lookups are case-sensitive and match only the exact
	/// lower-case forms listed; readonly fixes the reference, but the set's contents can still be
	/// changed.
	/// </summary>
	public readonly HashSet<string> EXPLICIT_WORDS = new HashSet<string> {"anal", "anality", "anally", "antirape", "arse", "arses", "ass",
		"asses", "asshole", "assholes", "asslike", "badass", "badassed", "badasses", "bastard", "bastardies", "bastardise",
		"bastardised", "bastardises", "bastardising", "bastardization", "bastardizations", "bastardize", "bastardized",
		"bastardizes", "bastardizing", "bastardly", "bastards", "bastardy", "bitch", "bitched", "bitcheries", "bitchery",
		"bitchier", "bitchiest", "bitchily", "bitchiness", "bitchinesses", "bitching", "bitchy", "blowjob", "blowjobs",
		"bollocks", "boner", "boners", "boob", "boobed", "boobie", "boobies", "boobing", "boobish", "boobs", "booby", "brothel",
		"brothels", "bugger", "buggered", "buggeries", "buggering", "buggers", "buggery", "bullshit", "bullshits", "bullshitted",
		"bullshitting", "bum", "bums", "cassino", "cassinos", "cock", "cockier", "cockiest", "cockily", "cockiness",
		"cockinesses", "cocking", "cockish", "cocks", "cocksucker", "cocksuckers", "cocky", "crap", "crapped", "crapping",
		"craps", "cuckold", "cuckolded", "cuckolding", "cuckoldries", "cuckoldry", "cuckolds", "cum", "cunt", "cunts", "dick",
		"dicking", "dicks", "dicky", "dildo", "dildoe", "dildoes", "dildos", "fuck", "fucked", "fucker", "fuckers", "fucking",
		"fucks", "fuckup", "fuckups", "jackass", "jackasseries", "jackassery", "jackasses", "motherfucker", "motherfuckers",
		"motherfucking", "nigger", "niggers", "outbitch", "outbitched", "outbitches", "outbitching", "penis", "penises",
		"poppycock", "poppycocks", "preanal", "prick", "pricked", "rape", "raped", "raper", "rapers", "rapes", "shitty", "slut",
		"sluts", "sluttier", "sluttiest", "sluttish", "sluttishly", "sluttishness", "sluttishnesses", "slutty", "suck", "sucked",
		"sucker", "suckered", "suckering", "suckers", "sucks", "superbitch", "superbitches", "turd", "turds", "whored",
		"whoredom", "whoredoms", "whorehouse", "whorehouses", "whoremaster", "whoremasters", "whoremonger", "whoremongers",
		"whores", "whoreson", "whoresons", "whoring", "whorish", "arsed", "arsehole", "arseholes", "bewhore", "bewhored",
		"bewhores", "bewhoring", "bitchfest", "bitchfests", "blowie", "blowies", "bollock", "bollocked", "bollocking",
		"bollockings", "bollocksed", "bollockses", "bollocksing", "boobhead", "boobheads", "bullshitter", "bullshitters",
		"cockteaser", "cockteasers", "dumbshit", "dumbshits", "fuckings", "fuckwit", "fuckwits", "headfuck", "headfucks",
		"mindfuck", "mindfucks", "niger", "nigers", "niggerdom", "niggerdoms", "niggered", "niggerhead", "niggerheads",
		"niggering", "niggerish", "niggerism", "niggerisms", "niggerling", "niggerlings", "niggery", "nincom", "nincoms",
		"nincum", "nincums", "shithole", "shitholes", "shiting", "shittily", "shittiness", "slutch", "slutches", "slutchier",
		"slutchiest", "slutchy", "slutteries", "sluttery", "smartarse", "smartarsed", "smartarses", "sonofabitch", "starfucker",
		"starfuckers", "starfucking", "starfuckings", "tightass", "tightassed", "tightasses", "whoremasteries", "whoremasterly",
		"whoremastery", "whoremistress", "whoremistresses", "whoremongeries", "whoremongery", "whorishness" };

    /// <summary>
    /// Awake replaces this empty set with the scriptable object's words, and any duplicate words
    /// collapse into one entry.
    /// </summary>
    public HashSet<string> WORD_LIST = new HashSet<string>();

    /// <summary>
    /// Games are kept in the order they were added or loaded, and they are serialised as an object
    /// keyed by GameId.
    /// </summary>
    List<WordStrike> wordStrikeGameObjects= new List<WordStrike>();

    MiniGameStateMachineManager _stateMachineManager;
    public int PlayerLevel
    {
        set { playerLevel = value; }
        get { return playerLevel; }
    }

    /// <summary>
    /// The setter clamps negative values, so -3 is stored as 0; SetWordStrikeData writes the field
    /// directly, so loaded values bypass this clamp.
    /// </summary>
    public int PlayerWinStreak
    {
        set 
        {
            playerWinStreak = value;
            if (playerWinStreak < 0)
            { 
                playerWinStreak = 0;
            }
        }
        get { return playerWinStreak; }
    }

    /// <summary>
    /// The setter clamps to 0 in the same way as PlayerWinStreak, and loading bypasses it in the
    /// same way.
    /// </summary>
    public int PlayerLossStreak
    {

        set
        {
            playerLossStreak = value;
            if (playerLossStreak < 0)
            {
                playerLossStreak = 0;
            }
        }
        get { return playerLossStreak; }
    }

    public int Medals
    {
        set { medals = value; }
        get { return medals; }
    }

    public int TurnCountSinceLastAd
    {
        get { return turnCountSinceLastAd; }
        set { turnCountSinceLastAd = value; }
    }

    public bool WordRevealUsed
    {
        set { wordRevealUsed = value; }
        get { return wordRevealUsed; }
    }

    public bool PowerUpUsed
    {
        get { return _powerUpUsed; }
        set { _powerUpUsed = value; }
    }

    public List<WordStrike> WordStrikeGameObjects
    {
        get { return wordStrikeGameObjects; }
        set { wordStrikeGameObjects = value; }
    }

    /// <summary>
    /// Caches MiniGameStateMachineManager.Instance on first read; while that instance is null,
    /// every read tries again.
    /// </summary>
    public MiniGameStateMachineManager StateMachineManager
    {
        get
        {
            if (_stateMachineManager == null)
            {
                _stateMachineManager = MiniGameStateMachineManager.Instance;
            }
            return _stateMachineManager;
        }
    }

    /// <summary>
    /// Gets the game object which is currently being played.
    /// </summary>
    /// <value>The current game.</value>
    public WordStrike CurrentGame { get; set; }

    WordStrikeWordListScriptableObject wordStrikeWordListScriptableObject;

    /// <summary>
    /// Loads the asset from the "contentassetbundle" bundle on first access and caches it; Awake
    /// reads its words straight away, so the load must succeed by then.
    /// </summary>
    public WordStrikeWordListScriptableObject WordStrikeWordListScriptableObject
    {
        get
        {
            if (wordStrikeWordListScriptableObject == null)
            {
                wordStrikeWordListScriptableObject = (WordStrikeWordListScriptableObject)WarsAssetLoader.LoadAsset(wordStrikeWordListScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, "WordStrikeWordListScriptableObject", "contentassetbundle");
            }
            return wordStrikeWordListScriptableObject;
        }
    }

    #region Singleton methods
    static WordStrikeManager _instance;
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static WordStrikeManager Instance
	{
		get
		{
			return _instance;
		}
	}
	#endregion

    #region MonoBehaviour Methods
    void Awake()
	{
		// The most recent component to wake becomes Instance, replacing any earlier one.
		_instance = this;

        WordStrikeWordListScriptableObject wordStrikeWordListScriptableObject = WordStrikeWordListScriptableObject;
        // Copies the words into a new set, so later edits to the asset's list do not reach
        // WORD_LIST.
        WORD_LIST = new HashSet<string>(wordStrikeWordListScriptableObject.words);
    }

    #endregion


    /// <summary>
    /// If the event id is missing from the map, an empty JSON object is passed on, and
    /// SetWordStrikeData leaves every value at its default.
    /// </summary>
    public void InitialiseWsManager(int eveId)
    {
        this.currentEventId = eveId;
        
        JSONObject encodedJsonObject = new JSONObject();

        if (EventsDataManager.EventDataMap.ContainsKey(currentEventId))
        {
            encodedJsonObject = EventsDataManager.EventDataMap[currentEventId].EncodedDataJson;
        }
        SetWordStrikeData(encodedJsonObject);   
    }
    

    /// <summary>
    /// The play source becomes "rematch" only when the top base screen is the game-over screen, and
    /// "events" otherwise; it is used only in the tracking call.
    /// </summary>
    public void CreateNewGame()
    {
        string playSource = "events";
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(WSGameOverScreen)))
        {
            playSource = "rematch";
        }

        WordStrike game = WordStrike.CreateNewGame();
        CurrentGame = game;
        // The game is added before UpdateEventEncodedString runs, so the stored JSON already
        // includes it.
        WordStrikeGameObjects.Add(game);
        StateMachineManager.CurrentlyPlayedMiniGame = game;
        UpdateEventEncodedString();
        Track.TrackCounter("game", GetGameIdForTracking(game), "start", "word_strike", playSource, currentEventId.ToString(), game.Player2Refid, "", "");
    }

    public string GetGameIdForTracking(WordStrike game)
    {
        // Adds a prefix to the id for tracking, so a GameId of "42" becomes "m1_42".
        string gameId = "m1_" + game.GameId;
        return gameId;
    }

    /// <summary>
    /// Numbers are written as strings because SetWordStrikeData reads them back through .str and
    /// int.TryParse, while the two flags are written as booleans and read back through .b.
    /// </summary>
    JSONObject GetWordStrikeJson()
	{
		JSONObject wordStrikeJson = new JSONObject();
        wordStrikeJson.AddField(KEY_PLAYER_LEVEL, PlayerLevel.ToString());
        wordStrikeJson.AddField(KEY_PLAYER_WIN_STREAK, PlayerWinStreak.ToString());
        wordStrikeJson.AddField(KEY_PLAYER_LOSS_STREAK, PlayerLossStreak.ToString());
        wordStrikeJson.AddField(KEY_MEDALS_COUNT, Medals.ToString());

        wordStrikeJson.AddField(KEY_WORD_STRIKE_TURN_COUNT_SINCE_LAST_AD, TurnCountSinceLastAd.ToString());
        wordStrikeJson.AddField(KEY_WORD_STRIKE_WORD_REVEAL_USED, WordRevealUsed);
        wordStrikeJson.AddField(KEY_WOR_STRIKE_POWERUPS_USED, PowerUpUsed);

		JSONObject wordStrikeGameJsonArray = new JSONObject();
		for (int i = 0; i < WordStrikeGameObjects.Count; ++i)
		{
            wordStrikeGameJsonArray.AddField(WordStrikeGameObjects[i].GameId, WordStrikeGameObjects[i].GetJsonObject());
		}

		wordStrikeJson.AddField(KEY_WORD_STRIKE_GAME_OBJECTS, wordStrikeGameJsonArray);

		return wordStrikeJson;
	}

	/// <summary>
	/// Clearing first means a JSON object without the player-level field leaves all defaults in
	/// place; when that field is present, the other fields are read without their own checks.
	/// </summary>
	public void SetWordStrikeData(JSONObject jsonData)
	{
        ClearWordStrikeData();

		if (jsonData.HasField(KEY_PLAYER_LEVEL))
		{
			// A failed TryParse writes 0 to its out field, so a non-numeric level loads as 0
			// rather than the default of 1.
			int.TryParse(jsonData.GetField(KEY_PLAYER_LEVEL).str, out playerLevel);
			int.TryParse(jsonData.GetField(KEY_PLAYER_WIN_STREAK).str, out playerWinStreak);
			int.TryParse(jsonData.GetField(KEY_PLAYER_LOSS_STREAK).str, out playerLossStreak);
            int.TryParse(jsonData.GetField(KEY_MEDALS_COUNT).str, out medals);

            int.TryParse(jsonData.GetField(KEY_WORD_STRIKE_TURN_COUNT_SINCE_LAST_AD).str, out turnCountSinceLastAd);
            wordRevealUsed = jsonData.GetField(KEY_WORD_STRIKE_WORD_REVEAL_USED).b;
            _powerUpUsed = jsonData.GetField(KEY_WOR_STRIKE_POWERUPS_USED).b;


            JSONObject gameObjectsJson = jsonData.GetField(KEY_WORD_STRIKE_GAME_OBJECTS);
			if (!gameObjectsJson.IsNull)
			{
                foreach (string key in gameObjectsJson.keys)
                {
                    JSONObject wordStrikeGameObj = gameObjectsJson.GetField(key);
                    // Each entry becomes a fresh WordStrike filled by LoadFromJson and is appended
                    // in key order.
                    WordStrike wordStrikeGame = new WordStrike();
                    wordStrikeGame.LoadFromJson(wordStrikeGameObj);
                    WordStrikeGameObjects.Add(wordStrikeGame);
                }
             // Runs only once every game has been loaded, and only when the games object is not
             // null.
             CheckAndUpdateMedalsOnLeaderboard();
			}
		}
	}

    /// <summary>
    /// Writes the fields directly, bypassing the property setters, and empties the existing list in
    /// place, so any holder of the same list reference sees it emptied.
    /// </summary>
    void ClearWordStrikeData()
    {
        playerLevel = 1;
        playerWinStreak = 0;
        playerLossStreak = 0;
        medals = 0;

        turnCountSinceLastAd = 0;
        wordRevealUsed = false;
        _powerUpUsed = false;

        wordStrikeGameObjects.Clear();

    }

    /// <summary>
    /// Each game that is not completed adds Runtime.WordStrikeMedalCount[1] to Medals and is then
    /// marked completed and over, so it cannot be counted twice. For example, with Medals at 10,
    /// two open games and a count of 3, the user totals pushed are 13 and then 16. This method does
    /// not itself call UpdateEventEncodedString.
    /// </summary>
    void CheckAndUpdateMedalsOnLeaderboard()
    {
        foreach (WordStrike game in WordStrikeGameObjects)
        {
            if (game.GameStatus != MiniGameStateMachineManager.GameStates.CompletedState)
            {
                int medalsToAddForUser = Runtime.WordStrikeMedalCount[1];
                Medals += medalsToAddForUser;

                int medalsToAddForBot = Runtime.WordStrikeMedalCount[0];
                // The user's leaderboard receives the running Medals total, while the bot's
                // leaderboard receives only the per-game increment.
                EventsDataManager.UpdateUserLeaderboardScoreForEvent(currentEventId, Medals);
                EventsDataManager.AddLeaderboardScoreForBot(currentEventId, game.Player2Refid, medalsToAddForBot);

                game.GameStatus = MiniGameStateMachineManager.GameStates.CompletedState;
                game.GameOver = true;
            }
        }
    }

    /// <summary>
    /// Replaces the event entry's EncodedDataJson with a fresh serialisation; if the event id is
    /// absent, it only logs an error and stores nothing.
    /// </summary>
    public void UpdateEventEncodedString()
    {

        JSONObject jsonForEventEncodedString = GetWordStrikeJson();
        if (EventsDataManager.EventDataMap.ContainsKey(currentEventId))
        {
            EventsDataManager.EventDataMap[currentEventId].EncodedDataJson = jsonForEventEncodedString;
        }
        else
        {
            Debug.LogError("Event with eventId :"+currentEventId + " not present in EventsDataMap");
        }
    }
}
