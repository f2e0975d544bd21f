/*
 * Keeps a saved list of scheduled local-notification entries and acts on them. Each entry pairs a
 * timestamp key with a JSON payload. Load reads the list, a game-to-request-code map and a request
 * counter from localNotifInfo2.dat, falling back to two older files, and Save writes the same
 * three values back. StoreNotifInfo and ManageForfeitNotif add entries, while TriggerLocalNotif
 * and TriggerEngagementBot take entries out and pass them to HandleLocalNotifWithData, which
 * applies effects such as bot moves. HandleLocalNotifClick sends a tapped notification, placed in
 * LocalNotifClicked beforehand, to a screen or game. ExportNotifInfo writes pending data and
 * prepared bot games to files, and CreateBotStartedGames later turns those games into live ones,
 * with separate paths for Android and iPhone.
 */
using Library;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LocalNotifHandler : MonoBehaviour 
{
    /// <summary>
    /// Static flag that the click and trigger paths set to true just before they open a game or
    /// screen; nothing in this class sets it back to false.
    /// </summary>
    public static bool EnteredGameThroughNotifClick = false;
    /// <summary>
    /// Next request code value, saved as "rcc". CancelLocalNotifications cancels every code from 1
    /// up to, but not including, this value and then sets it back to 1.
    /// </summary>
    private int requestCodeCounter = 1;
    /// <summary>
    /// Pending entries as (timestamp text, JSON payload) pairs. The list may hold several entries
    /// with the same timestamp. Most methods call Load first if it is still null.
    /// </summary>
    private List<KeyValuePair<string, string>> localNotifInfo;
    /// <summary>
    /// Data of the notification the user tapped. It is set from outside through LocalNotifClicked,
    /// read once by HandleLocalNotifClick and then set to null.
    /// </summary>
    private Dictionary<string, string> localNotifClicked = null;
    /// <summary>
    /// Java class whose static ResetForfeitNotifProgress method is called through AndroidJavaClass.
    /// </summary>
    private static String fullClassName = "unitynotification.UnityNotificationManager";
    /// <summary>
    /// Maps a game id to the text of its request code, saved as "grc". HandleLocalNotifWithData and
    /// CancelScheduledMove parse the text to cancel that game's platform notification.
    /// </summary>
    Dictionary<string, string> gameRequestCode = null;
    /// <summary>
    /// Number of entries in autoStart.dat that have already become games since the file was last
    /// written. CreateBotStartedGames uses it as the starting index, and ExportNotifInfo sets it
    /// back to 0 when it rewrites the file.
    /// </summary>
    private int gamesCreatedInSession = 0;

    /// <summary>
    /// Number of bot games that ExportNotifInfo prepares, and the count of its MPGAME_ and
    /// MPGAME_INFO_ entries.
    /// </summary>
    private const int MAX_BOT_GAME_REQUEST_COUNT = 10;
    private const int MAX_BOT_MSG_CENTER_REQUEST_COUNT = 10;
    /// <summary>
    /// File shared by ExportNotifInfo, which writes the prepared bot games, and
    /// CreateBotStartedGames, which reads them back by position.
    /// </summary>
    private const string FILE_BOT_GAME_START = "autoStart.dat";
    /// <summary>
    /// Creates an empty list on first read instead of calling Load. A later Load replaces whatever
    /// list this getter created.
    /// </summary>
    public List<KeyValuePair<string, string>> LocalNotifInfo
    {
        get
        {
            if (localNotifInfo == null)
            {
                localNotifInfo = new List<KeyValuePair<string, string>>();
            }
            return localNotifInfo;
        }
    }

    /// <summary>
    /// Load sets this on every path, including its catch block, so the value is not null once Awake
    /// has run.
    /// </summary>
    public Dictionary<string, string> GameRequestCode
    {
        get { return gameRequestCode; }
    }

    /// <summary>
    /// The setter accepts any value. CancelCocalNotifications depends on this value being one more
    /// than the highest code in use.
    /// </summary>
    public int RequestCodeCounter
    {
        get
        {
            return requestCodeCounter;
        }

        set
        {
            requestCodeCounter = value;
        }
    }

    public Dictionary<string, string> LocalNotifClicked
    {
        get
        {
            return localNotifClicked;
        }

        set
        {
            localNotifClicked = value;
        }
    }

    /// <summary>
    /// Static reference to the component, set in Awake. If several components exist, the one whose
    /// Awake runs last is kept.
    /// </summary>
    public static LocalNotifHandler instance;
	// Use this for initialization
    void Awake()
    {
        // Load runs here, so the saved entries are in memory before any caller reaches the
        // component through instance.
        instance = this;
        Load();
    }

    public void Initialize()
    {

        
    }


    public void HandleLocalNotif(string data)
    {

    }

    /// <summary>
    /// Writes three string fields to localNotifInfo2.dat. "info" holds the Serialise output joined
    /// by "[*]", "grc" holds the map joined with "[:]" and "[*]", and "rcc" holds the counter. Load
    /// reads the same three fields back.
    /// </summary>
    public void Save()
    {
        JSONObject jobj = new JSONObject();

        jobj.AddField("info", PSUtil.ConvertStringListToString(Serialise(localNotifInfo), "[*]"));
        jobj.AddField("grc", PSUtil.ConvertAnyDictToString(gameRequestCode, "[:]", "[*]" ));
        jobj.AddField("rcc", requestCodeCounter.ToString());
        
        Util.WriteTextToFile("localNotifInfo2.dat", jobj.Print(false));
    }

    public void ExportNotifInfo()
    {
        // Stays empty on platforms other than Android and iPhone, so on those platforms an empty
        // string is written to botNotifInfo.txt at the end.
        String notifInfo = "";
        if (Application.platform == RuntimePlatform.Android)
        {
            // One scratch dictionary is filled, printed and cleared for each piece. Each printed
            // object therefore holds a single key, except the three-field bot-count object.
            Dictionary<string, string> tempDict = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in localNotifInfo)
            {
                // Double quotes inside the stored payload get a backslash before the payload is
                // wrapped, so the printed object carries the inner JSON with its quotes escaped.
                string tempString = kvp.Value.Replace("\"", "\\\"");
                tempDict.Add(kvp.Key, tempString);
                // Each piece is printed as its own JSON object followed by '|'. For example, two
                // stored entries give {"1000":"..."}|{"2000":"..."}| before the remaining pieces
                // are appended.
                notifInfo += new JSONObject(tempDict).Print(false) + "|";
                tempDict.Clear();
            }

            #region Multiplayer Bot info

            // Writes one object holding the current bot game count, the time of this check and the
            // configured repeat count for new bot games.
            int tempCountMpInMem = UIController.instance.GetMultiPlayerBotGameCount();
            tempDict.Add("mpbotGames", tempCountMpInMem.ToString());
            tempDict.Add("mpbotCheckTime", PSUtil.GetCurrentTimestamp().ToString());
            tempDict.Add("maxmpbotGames", Runtime.NewBotGameRepeatCount.ToString());
            notifInfo += new JSONObject(tempDict).Print(false) + "|";
            tempDict.Clear();

            //game object creation
            List<MultiPlayerGame> mlGameList = new List<MultiPlayerGame>();
            // All ten games are created first, and the next three loops read the same list. The
            // saved game at index i, request MPGAME_i and info MPGAME_INFO_i therefore describe
            // the same game.
            for (int i = 0; i < MAX_BOT_GAME_REQUEST_COUNT; i++)
            {
                mlGameList.Add(UIController.instance.CreateBotStartGame(""));
            }

            //save 10 mp bot games
            List<string> mlBotGame = new List<string>();
            foreach (var mlGame in mlGameList)
            {
                JSONObject botGame = mlGame.GetLocalMultiplayerGameObject();
                if (botGame != null)
                {
                    mlBotGame.Add(botGame.Print(false));
                }
            }
            // The game objects are joined with "[*]" into autoStart.dat. CreateBotStartedGames
            // later loads them back by index.
            var localString = PSUtil.ConvertStringListToString(mlBotGame, "[*]");
            Util.WriteTextToFile(FILE_BOT_GAME_START, localString);
            // The file now holds a fresh list, so no entry of it has been turned into a game yet.
            gamesCreatedInSession = 0;

            //10 mp bot game requests
            for (int i = 0; i < MAX_BOT_GAME_REQUEST_COUNT; i++)
            {
                // Stores the request text for game i under key MPGAME_i, giving MPGAME_0 to
                // MPGAME_9.
                var mpBotGameCreate = UIController.instance.CreateRequestForBotGame(mlGameList[i]);
                tempDict.Add("MPGAME_" + i.ToString(), mpBotGameCreate);
                notifInfo += new JSONObject(tempDict).Print(false) + "|";
                tempDict.Clear();
            }

            //10 engagement bot game infos
            for (int i = 0; i < MAX_BOT_GAME_REQUEST_COUNT; i++)
            {
                // Builds the data for one game: the last word and the player 1 score ("sc") packed
                // as a Move, plus the game id and the opponent's name, refid and picture.
                // Convert.ToInt32 throws if "sc" is not numeric.
                Dictionary<string, string> tempBotInfo = Util.GetAnyBotInfo(mlGameList[i].GetOpponentRefId());
                Move tempMove = new Move();
                tempMove.Word = mlGameList[i].LastWordPlayed;
                tempMove.Score = Convert.ToInt32(mlGameList[i].Player1Info["sc"]);
                JSONObject tempJobj = tempMove.GetJsonObj();
                tempJobj.AddField("gameId", mlGameList[i].GameId);
                tempJobj.AddField("oppName", tempBotInfo["name"]);
                tempJobj.AddField("oppRefId", tempBotInfo["refid"]);
                tempJobj.AddField("oppFbId", tempBotInfo["pic"]);
                // The info object is turned into a string through StringifyInnerJson, so it sits
                // as a single string value under MPGAME_INFO_i.
                tempDict.Add("MPGAME_INFO_" + i.ToString(), PSUtil.StringifyInnerJson(tempJobj));
                notifInfo += new JSONObject(tempDict).Print(false) + "|";
                tempDict.Clear();
            }

            //10 message center bot message
            if (PowerupManager.CheckIfAlliancePowerupUnlocked() && !(Game.TotalTurnCount < 15))
            {
                for (int i = 0; i < 10; i++)
                {
                    var botMcRequest = MessageCenterDataManager.CreateAskRequestFromBot();
                    tempDict.Add("MCBOT_" + i.ToString(), botMcRequest);
                    notifInfo += new JSONObject(tempDict).Print(false) + "|";
                    tempDict.Clear();
                }
            }

            #endregion
            // Removes the last '|' so the string ends with an object rather than a separator.
            if (notifInfo.Length > 0)
                notifInfo = notifInfo.Substring(0, notifInfo.Length - 1);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iPhone the export is only the current LocalNotification.BotStartedGames, joined
            // with "[*]". Save also runs here so the pending list is stored together with it.
            List<string> mlBotGame = new List<string>();
            foreach (var game in LocalNotification.BotStartedGames)
            {
                JSONObject botGame = game.GetLocalMultiplayerGameObject();
                if (botGame != null)
                {
                    mlBotGame.Add(botGame.Print(false));
                }
            }

            notifInfo = PSUtil.ConvertStringListToString(mlBotGame, "[*]");
            Save();
        }

        Debug.Log("exporting notif info " + notifInfo);
        // Both platform paths end here. On iPhone, CreateBotStartedGames reads this file back as a
        // "[*]"-joined list of games.
        Util.WriteTextToFile("botNotifInfo.txt", notifInfo);
    }

    /// <summary>
    /// Reverses Serialise. Each string is split at its first ':' only, so colons inside the JSON
    /// stay in the value. For example, "1700:{...}" gives key "1700". A string with no ':' has no
    /// second part, and indexing it throws; during Load, that exception lands in Load's catch.
    /// </summary>
    List<KeyValuePair<string, string>> Deserialise(List<string> dict)
    {
        List<KeyValuePair<string, string>> tempList = new List<KeyValuePair<string, string>>();

        foreach (string s in dict)
        {
            string[] split = s.Split(new char[] { ':' }, 2);
            tempList.Add(new KeyValuePair<string, string>(split[0], PSUtil.DestringifyInnerJsonString(split[1])));
        }

        return tempList;
    }

    /// <summary>
    /// Parses each payload as JSON, turns it into a string with StringifyInnerJson, and writes it
    /// as "key:value". The keys are timestamp numbers written as text, which contain no ':', so
    /// Deserialise's split at the first colon gets the key back.
    /// </summary>
    List<string> Serialise(List<KeyValuePair<string, string>> list)
    {
        List<string> tempList = new List<string>();

        foreach (var kvp in list)
        {
            string val = PSUtil.StringifyInnerJson(new JSONObject(kvp.Value, -2, false, false));
            tempList.Add(kvp.Key + ":" + val);
        }

        return tempList;
    }

    /// <summary>
    /// Tries three sources in order. First is localNotifInfo2.dat, the JSON text that Save writes.
    /// If that is empty or missing, it tries localNotifInfo.dat, an object dictionary with the same
    /// three keys. After that it tries botNotifInfo.dat, which holds only "info". Any field that a
    /// source lacks gets its default: an empty list, an empty map or a counter of 1.
    /// </summary>
    public void Load()
    {
		try
		{
            string localNotifInfoString = Util.LoadTextFromFile("localNotifInfo2.dat",true);
            if (!string.IsNullOrEmpty(localNotifInfoString))
            {
                // The parser arguments -2, false, false are the same ones used everywhere in this
                // class to parse payloads.
                JSONObject jObj = new JSONObject(localNotifInfoString, -2, false, false);
                if (jObj.HasField("info"))
                {
                    localNotifInfo = Deserialise(PSUtil.ConvertStringToStringList(jObj.GetField("info").str, "[*]"));
                }
                else
                {
                    localNotifInfo = new List<KeyValuePair<string, string>>();
                }

                if (jObj.HasField("grc"))
                {
                    gameRequestCode = PSUtil.ConvertStringToStringDictionary(jObj.GetField("grc").str, "[:]", "[*]");
                }
                else
                {
                    gameRequestCode = new Dictionary<string, string>();
                }

                if (jObj.HasField("rcc"))
                {
                    // If the stored text does not parse, TryParse sets requestCodeCounter to 0
                    // instead of keeping its old value.
                    int.TryParse(jObj.GetField("rcc").str, out requestCodeCounter);
                }
                else
                {
                    requestCodeCounter = 1;
                }
            }
            else
            {
                object obj = Util.LoadFromFile("localNotifInfo.dat");
                if (obj != null)
                {
                    // The casts here and below throw InvalidCastException if the file holds
                    // different types. The catch block then leaves the fields non-null.
                    Dictionary<string, object> dict = (Dictionary<string, object>)obj;
                    if (dict.ContainsKey("info"))
                    {
                        localNotifInfo = (List<KeyValuePair<string, string>>)dict["info"];
                    }
                    else
                    {
                        localNotifInfo = new List<KeyValuePair<string, string>>();
                    }

                    if (dict.ContainsKey("grc"))
                    {
                        gameRequestCode = (Dictionary<string, string>)dict["grc"];
                    }
                    else
                    {
                        gameRequestCode = new Dictionary<string, string>();
                    }

                    if (dict.ContainsKey("rcc"))
                    {
                        // Unboxing needs the stored object to be a boxed int exactly. Any other
                        // numeric type throws and ends up in the catch block.
                        requestCodeCounter = (int)dict["rcc"];
                    }
                    else
                    {
                        requestCodeCounter = 1;
                    }
                }
                else
                {
                    obj = Util.LoadFromFile("botNotifInfo.dat");


                    if (obj != null)
                    {
                        Dictionary<string, List<KeyValuePair<string, string>>> dict = (Dictionary<string, List<KeyValuePair<string, string>>>)obj;
                        if (dict.ContainsKey("info"))
                        {
                            localNotifInfo = dict["info"];
                        }
                        else
                        {
                            localNotifInfo = new List<KeyValuePair<string, string>>();
                        }
                    }
                    else
                    {
                        localNotifInfo = new List<KeyValuePair<string, string>>();
                    }

                    // The last fallback carries no request codes, so the map and the counter start
                    // over.
                    gameRequestCode = new Dictionary<string, string>();
                    requestCodeCounter = 1;
                }
            }
		}
		catch(Exception e)
		{
			// After a failed load neither the list nor gameRequestCode is left null.
			if(localNotifInfo==null)
				localNotifInfo=new List<KeyValuePair<string, string>>();
			if(gameRequestCode==null)
				gameRequestCode=new Dictionary<string, string>();
                // The counter is not touched here, so it keeps whatever value it had before the
                // exception.
                Debug.LogError("Exception is:" + e.Message);
		}

    }

    /// <summary>
    /// Adds an entry keyed by the timestamp as text. Entries are not deduplicated and nothing is
    /// saved; the entry reaches disk only when Save runs.
    /// </summary>
    public void StoreNotifInfo(long timestamp, string info)
    {
        KeyValuePair<string, string> entry = new KeyValuePair<string, string>(timestamp.ToString(), info);

        if (localNotifInfo == null)
            Load();

        localNotifInfo.Add(entry);
    }

    /// <summary>
    /// Handles the tapped notification once. It dispatches on "notifType", and in every case,
    /// including a missing notifType or an unknown value, localNotifClicked is set to null at the
    /// end. Most branches set EnteredGameThroughNotifClick before they navigate. Branches that call
    /// isAppRelaunched also set ScreenManager.screenShownOnLaunch.
    /// </summary>
    public void HandleLocalNotifClick()
    {
        if (localNotifClicked != null)
        {
            if (localNotifClicked.ContainsKey("notifType"))
            {
                string notifType = localNotifClicked["notifType"];
                MultiPlayerGame mGame;
                switch (notifType)
                {
                    case "BOT_MOVE_NOTIF":
                        // Looks up the game by the payload's "gameId". If no such game is loaded,
                        // the tap does nothing.
                        mGame = UIController.instance.GetGameReferenceFromGameId(localNotifClicked["gameId"]);

                        if (mGame != null)
                        {
                            mGame.blockTileAnimation = false;
                            EnteredGameThroughNotifClick = true;
                            UIController.instance.ContinueGame(mGame);
                        }                       
                        break;
                    case "FORFEIT_REMINDER_1":
                    case "FORFEIT_REMINDER_2":
                    case "MP_BOT_GAME_START":
                        // These types are recognised, but a tap on them takes no action here.
                        break;
                    case "WORD_OF_THE_DAY_NOTIF":
                        bool showBackButton = false;
                        if (WOTDManager.Wotd != null)
                        {
                            if (MpGameList.instance != null)
                            {
                                // The back button is shown only when GameController.data exists
                                // and Util.CurScreen is 3 or 12, or is 22 while scrabblePrefab is
                                // active.
                                if(GameController.data!=null && (Util.CurScreen == 3 || Util.CurScreen == 12 || (UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf && Util.CurScreen == 22)))
                                    showBackButton = true;
                                EnteredGameThroughNotifClick = true;
                                UIController.instance.ShowWotdScreen(showBackButton, false);
                            }
                            else
                            {
                                EnteredGameThroughNotifClick = true;
                                // MpGameList is not there yet, so the handler subscribes to its
                                // event, and MpGameList opens the screen later.
                                MpGameList.OnWotdLocalNotifClicked += UIController.instance.ShowWotdScreen;
                            }
                        }
                        break;
                    case "D0_DROP_OFF_NOTIF":
                        // A "D0type" of "2" starts a new bot game. Any other value resumes the
                        // game named by the payload's "gameid" field.
                        if (localNotifClicked["D0type"].Equals("2"))
                        {
                            EnteredGameThroughNotifClick = true;
                            UIController.instance.CreateNewBotGame("", "main", false, false, "d0_notif", "d0_notif");
                        }
                        else
                        {
                            mGame = UIController.instance.GetGameReferenceFromGameId(localNotifClicked["gameid"]);
                            if (mGame != null)
                            {
                                mGame.blockTileAnimation = false;
                                EnteredGameThroughNotifClick = true;
                                UIController.instance.ContinueGame(mGame);
                            }
                        }
                        break;
                    case "BOT_NUDGE_NOTIF":
                        EnteredGameThroughNotifClick = true;
                        if (localNotifClicked.ContainsKey("botNudgeGameId"))
                        {
                            string gid = localNotifClicked["botNudgeGameId"];
                            foreach (var v in UIController.instance.mlGameList)
                            {
                                // Resumes the first game with the nudged id, unless Util.CurScreen
                                // is 3 and that same game is already the current one.
                                if (v.GameId == gid && (Util.CurScreen != 3 || (GameController.currentGame != null && GameController.currentGame.GameId != v.GameId)))
                                {
									EnteredGameThroughNotifClick = true;
                                    UIController.instance.ContinueGame(v);
                                    break;
                                }
                            }
                        }
                        break;
                    case "QUEST_REMINDER":
                    case "QUEST_REMINDER_VAR1":
                        if (WeeklyQuests.CurrentQuest != null && !WeeklyQuests.CurrentQuest.QuestCompleted)
                        {
                            if(Util.CurScreen == 2)
                            {
                                // When Util.CurScreen is 2, an open rate popup or returning-player
                                // screen is closed first. Only one of the two is closed, with the
                                // rate popup checked first.
                                if (RatePopupV2.screen != null && RatePopupV2.screen.activeSelf)
                                    RatePopupV2.instance.HideAndDestroyScreen();
                                else if (ReturningPlayer.instance != null && ReturningPlayer.instance.gameObject.activeSelf)
                                    ReturningPlayer.instance.Hide();
                            }

                            if (isAppRelaunched())
                            {
                                ScreenManager.screenShownOnLaunch = true;
                            }

                            EnteredGameThroughNotifClick = true;
                            UIController.instance.ShowQuestCenterScreen(true);
                        }
                        break;
                    case "dailyQuestReminder":
                    case "dailyQuestLapser":
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                        UIController.instance.ShowQuestCenterScreen(true);
                        break;

                    case "LAPSER_NOTIF_FRIEND_AHEAD":
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                        UIController.instance.ShowFriendsScreen(true, false, true);
                        break;
                    case "D0_NOTIF_GAME_START_1":
                    case "D0_NOTIF_GAME_START_2":
                        // Starts a game against a random bot, passing the bot's name, picture and
                        // refid as the opponent's PlayerInfo.
                        Dictionary<string, string> botInfo = UIController.instance.GetRandomBotInfo();
                        var pInfo = new PlayerInfo(botInfo["name"], botInfo["pic"], botInfo["refid"]);
                        EnteredGameThroughNotifClick = true;
                        UIController.instance.StartNewGame(pInfo, false, "d0_start", "d0_start", false);
                        break;
                    case "D0_NOTIF_WORD_REVEAL":
                        if (UIController.ymList.Count > 0)
                        {
                            // Always uses the first game in UIController.ymList. Nothing happens
                            // when that list is empty.
                            var game = UIController.ymList[0];
                            if (Util.CurScreen == 3 && GameController.data != null)
                            {
                                EnteredGameThroughNotifClick = true;
                                // Already on screen 3 with a board: the suggestion is shown right
                                // away. Otherwise the static flag asks GameController to show it
                                // once the game opens.
                                GameController.data.CheckAndShowMoveSuggestion(true);
                            }
                            else
                            {
                                EnteredGameThroughNotifClick = true;
                                GameController.showMoveSuggestionAtStart = true;
                                UIController.instance.ContinueGame(game);
                            }
                        }
                        break;
                    case "BROADCAST_BOT_MOVE":
                        // An empty botBroadcastGameId means the broadcast game has not been
                        // fetched yet. A loading view is shown instead, and ContinueBroadcastGame
                        // is subscribed to run when the fetch succeeds.
                        if (BroadcastController.botBroadcastGameId != "")
                        {
                            mGame = UIController.instance.GetGameReferenceFromGameId(BroadcastController.botBroadcastGameId);
                            EnteredGameThroughNotifClick = true;
                            UIController.instance.ContinueGame(mGame);
                        }
                        else
                        {
                            UIController.instance.loadingIconScreen.SetActive(true);
                            UIController.instance.loadingText.text = "Loading..";
                            EnteredGameThroughNotifClick = true;
                            BroadcastController.onSuccessfullBroadcastGameFetchComplete += BroadcastController.instance.ContinueBroadcastGame;
                        }
                        break;
                    case "MSG_CENTER_BOT_HELP":
                    case "BOT_MSG_CENTER_REQUEST": 
                        
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                      
                        //send to message center
                        if (UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf)
                            UIController.instance.ShowMessageCenter(3, "friends");
                        else
                            UIController.instance.ShowMessageCenter(7, "friends");

                        break;

                    case "LEADERBOARD_REMINDER":

                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                    
                        LeaderboardUIManager.instance.ShowLeaderboardScreen();
                        break;
                    case "LAPSER_NOTIF_POWERUP":
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                        UIController.instance.ShowStoreScreen(null);
                        break;
                    case "SOLO_BOT_REMINDER_NOTIF":
                    case "SOLO_BOT_NAP_TIME_OVER":
                        var b = UIController.instance.GetCurrentSmartBotGame();
                        if (b != null)
                        {
                            EnteredGameThroughNotifClick = true;
                            UIController.instance.ContinueGame(b);
                        }
                        break;
                    case "SOLO_CHALLENGE_ACTIVE_GAME":
                        var game1 = UIController.instance.GetCurrentSoloPlayGame();
                        if (game1 != null)
                        {
                            EnteredGameThroughNotifClick = true;
                            UIController.instance.ContinueGame(game1);
                        }

                        break;
                    case "SOLO_CHALLENGE_ACTIVE_GAME_3_HR":
                        var game2 = UIController.instance.GetCurrentSoloPlayGame();
                        if (game2 != null)
                        {
                            EnteredGameThroughNotifClick = true;
                            UIController.instance.ContinueGame(game2);
                        }
                        break;
                    case "WS_END":
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                        UIController.instance.ShowEventsScreen("");
                        break;
                    case "WS_START":
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                        
                        if (localNotifClicked.ContainsKey("EVENT_ID_FOR_NOTIFS"))
                        {
                            int eventId;
                            // If the id does not parse, TryParse sets eventId to 0, and 0 is then
                            // used as the key in EventsMap. Only events whose MiniGameId is 1 open
                            // a screen.
                            int.TryParse(localNotifClicked["EVENT_ID_FOR_NOTIFS"], out eventId);
                            if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
                            {
                                WordStrikeManager.Instance.InitialiseWsManager(eventId);
                                PSScreenManager.ShowScreen<WSGameIntroScreen>(eventId);
                            }
                        }
                        break;
                    case "WS_BEFORE_END":
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                        
                        if (localNotifClicked.ContainsKey("EVENT_ID_FOR_NOTIFS"))
                        {
                            int eventId;
                            int.TryParse(localNotifClicked["EVENT_ID_FOR_NOTIFS"], out eventId);
                            if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
                            {
                                WordStrikeManager.Instance.InitialiseWsManager(eventId);
                                
                                // The leaderboard screen is shown when EventDataMap already holds
                                // data for the event. Otherwise the intro screen is shown instead.
                                if(EventsDataManager.EventDataMap.ContainsKey(eventId))
                                    PSScreenManager.ShowScreen<WSLeaderboardScreen>(EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(), eventId, MiniGameStatus.LIVE);
                                else
                                {
                                    if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
                                    {
                                        PSScreenManager.ShowScreen<WSGameIntroScreen>(eventId);
                                    }
                                }
                                    
                            }
                        }
                       
                        break;
                    case "DAILY_LOGIN_REWARD":
                        EnteredGameThroughNotifClick = true;

                        // The reverse of the other branches: when the app was not just launched,
                        // the launch flag is cleared and the home screen is shown.
                        if (!isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = false;
                            PSScreenManager._instance.ShowHomeScreen();
                        }

                        break;
                    case "LEVEL_UNLOCK":
                        if (isAppRelaunched())
                        {
                            ScreenManager.screenShownOnLaunch = true;
                        }
                        EnteredGameThroughNotifClick = true;
                        // Resumes the first ymList game, unless Util.CurScreen is 3. If the list
                        // is null or empty, a random game is started.
                        if (UIController.ymList != null && UIController.ymList.Count > 0)
                        {
                            MultiPlayerGame mg = UIController.ymList[0];
                            if (Util.CurScreen != 3)
                            {
                                UIController.instance.ContinueGame(mg);
                            }
                        }
                        else
                        {
                            UIController.instance.StartRandomGame();
                        }

                        break;
                }
            }
            localNotifClicked = null;
        }
    }

    /// <summary>
    /// Returns true only when Util.CurScreen is 1 or 11. The click handlers use this to decide
    /// whether to set ScreenManager.screenShownOnLaunch.
    /// </summary>
    bool isAppRelaunched()
    {
        if (Util.CurScreen == 1 || Util.CurScreen == 11)
        {
            return true;
        }
        return false;
    }
    //This is for Push Notif
    public void TriggerLocalNotifAndDismiss(string data)
    {
        // The data argument is not used. The order is: clear shown notifications, create the bot
        // games the native side reported while showing in-play notices for them, then process the
        // entries that are due.
        Util.ClearLocalNotifications();
        CreateBotStartedGames(true);
        TriggerLocalNotif();
    }

    /// <summary>
    /// Runs every entry that is due. An entry is due when its timestamp is at most five seconds
    /// after now, or always when force is true. For example, with now = 1000, an entry keyed 1004
    /// runs and one keyed 1006 waits. Convert.ToInt64 throws on a key that is not numeric.
    /// </summary>
    public void TriggerLocalNotif(bool force=false)
    {
		if(localNotifInfo==null)
			Load();
		
        long timestamp = PSUtil.GetCurrentTimestamp();

        // Due entries are copied out first, because removing from localNotifInfo inside its own
        // foreach would throw InvalidOperationException.
        List<KeyValuePair<string, string>> tempList = new List<KeyValuePair<string, string>>();
        foreach (KeyValuePair<string, string> kvp in localNotifInfo)
        {
            long localNotifTimestamp = Convert.ToInt64(kvp.Key);
			//adding some extra seconds for possible delay
			if (force || localNotifTimestamp <= (timestamp + 5))
            {
                tempList.Add(kvp);
            }
        }

        foreach (KeyValuePair<string, string> kvp in tempList)
        {
			// KeyValuePair compares by key and value, so Remove deletes the first entry equal to
			// this one. The entry is removed before it is handled, so the handler never sees it
			// again.
			localNotifInfo.Remove (kvp);
            HandleLocalNotifWithData(kvp.Value, Convert.ToInt64(kvp.Key));
        }

        RemoveEntryFromNotifInfo(-15);
    }

    /// <summary>
    /// Takes the first BOT_MOVE_NOTIF entry, whatever its timestamp, out of the list and applies it
    /// at once. scheduledTs is left at 0.
    /// </summary>
    public void TriggerEngagementBot()
    {
        if (localNotifInfo == null)
            Load();

        long timestamp = PSUtil.GetCurrentTimestamp();

        KeyValuePair<string, string> tempValue = new KeyValuePair<string, string>();
        
        foreach (KeyValuePair<string, string> kvp in localNotifInfo)
        {
            long localNotifTimestamp = Convert.ToInt64(kvp.Key);
            JSONObject jObj = new JSONObject(kvp.Value, -2, false, false);
            string notifType = jObj.GetField("notifType").str;
            if (notifType.Equals("BOT_MOVE_NOTIF"))
            {
                tempValue = kvp;
                break;
            }
        }

        // A default pair, with null key and value, means nothing was found. Stored keys come from
        // timestamps and are never null, so a found entry never equals the default.
        if (!tempValue.Equals(new KeyValuePair<string, string>()))
        {
            localNotifInfo.Remove(tempValue);
            HandleLocalNotifWithData(tempValue.Value);
        }
    }

    /// <summary>
    /// Parses the payload and acts on its "notifType". scheduledTs is the entry's timestamp;
    /// callers that omit it pass 0. Types not listed below do nothing.
    /// </summary>
    public void HandleLocalNotifWithData(string data, long scheduledTs=0)
	{
		Debug.Log ("Local notif event received with data " + data);
		JSONObject jObj = new JSONObject (data, -2, false, false);

        string notifType = jObj.GetField("notifType").str;
        if (notifType == "BOT_MOVE_NOTIF")
        {
            string gameId = jObj.GetField("gameId").str;
            Move m = new Move();
            m.Word = jObj.GetField("word").str;
            m.X = (int)jObj.GetField("x").i;
            m.Y = (int)jObj.GetField("y").i;
            m.Score = (int)jObj.GetField("score").i;
            m.IsAcross = jObj.GetField("isAcross").b;

            MultiPlayerGame mgame = UIController.instance.GetGameReferenceFromGameId(gameId);
            // Runs only while the local user made the last move in the game, that is, while the
            // game is waiting for this bot move. Otherwise the move is dropped.
            if (mgame == null || mgame.LastPlayedBy != UserWrapper.SyncId)
                return;

            bool isBotMoveObjSet = false;

            // If the game is open on the board and not over, the move is played there, and a bot
            // game ends if the board reports game over. Otherwise BotMoveManager applies it to the
            // stored game, the bot gets the leaderboard score and the game is finished when it is
            // over.
            if (GameController.CheckIfGameBoardIsActiveOrNot(mgame) && !GameController.currentGame.GameOver &&
                GameController.currentGame.GameId == mgame.GameId)
            {
                GameController.data.PlayBotMove(m);

                if (GameController.data != null && GameController.data.CheckForGameOver(GameController.currentGame) && GameController.currentGame.Bot)
                    GameController.data.GameOver(GameController.currentGame);
            }
            else if (BotMoveManager.instance != null)
            {
                BotMoveManager.instance.PerformBotMove(gameId, m);
                isBotMoveObjSet = true;
                LeaderboardDataManager.AddLeaderboardScoreForBot(mgame.GetOpponentRefId(), m.Score);

                if (mgame.CheckForGameOver())
                {
                    mgame.FinishGame();
                    Track.TrackCounter("debug", mgame.GameIdForTracking, "game_over_backend", mgame.GameStatus.ToString(), "correct", "", mgame.GetOpponentRefId(), "", "");
                }
            }
            //in case of bot game, we don't update player info until bot move comes.
            ProfileManager.UpdateLastSyncForUser(mgame.GetOpponentRefId(), mgame.LastPlayed, true);

            if (FTUE.FtueGameStarted)
            {
                if (FTUE.GetCheckPointValueForFtue() == 3 && mgame.TurnCount == 4)
                {
                    FTUE.instance.FTUEVar4GameComplete(false);
                }
            }

            if (FTUE.IsDlinkInviteUser)
            {
                FTUE.instance.FTUEVar4GameComplete(false);
            }

            // The opponent profile from the payload's "oppRefId" is marked as online after the
            // move.
            string tempRefId = jObj.GetField("oppRefId").str;
            ProfileData tempProfile = ProfileManager.GetProfileData(tempRefId, false);
            tempProfile.SetForceBotOnline();

            if (gameRequestCode.ContainsKey(gameId))
            {
                int requestCode = 1;
                // The default of 1 does not survive a failed parse, because TryParse sets
                // requestCode to 0 in that case.
                int.TryParse(gameRequestCode[gameId], out requestCode);
                LocalNotification.CancelNotification(requestCode);
            }
        }
        else if (notifType == "BROADCAST_BOT_MOVE")
        {
            BroadcastDataManager.PerformBotMoveForBroadcast(jObj);

            string tempRefId = jObj.GetField("oppRefId").str;
            ProfileData tempProfile = ProfileManager.GetProfileData(tempRefId, false);
            tempProfile.SetForceBotOnline();
        }
        else if(notifType == "MSG_CENTER_BOT_HELP")
        {
            string refId = jObj.GetField("botRefid").str;
            MessageCenterDataManager.SendBotHelpRequest(refId);
        }
        else if (notifType == "BOT_MSG_CENTER_REQUEST_IOS")
        {
            //Send get request to get token
            string botRefId = jObj.GetField("botRefid").str;
            MessageCenterDataManager.SendBotTokenRequest(botRefId);
        }
        else if (notifType == "chat" && Application.platform == RuntimePlatform.IPhonePlayer ) {
            JSONObject m = jObj;
            if (m != null) {
                AddBotMessageForIOS(m);
            }
        }
        else if (notifType == "MP_BOT_GAME_START_IOS")
        {
            String tempOpponentRefId = jObj.GetField("refid").str;
            Dictionary<string, string> botInfo = Util.GetAnyBotInfo(tempOpponentRefId);
			UIController.instance.SendRequestForBotGame(botInfo);
        }
        else if (notifType == "LEADERBOARD_REMINDER")
        {
            LeaderboardDataManager.CheckAndSetCurrentLeaderboard("local_notif");
            if (jObj.HasField("type"))
            {
                string type = jObj.GetField("type").str;
                if (type == "d4")
                {
                    if (Util.CurScreen != 30 && LeaderboardDataManager.CanViewLeaderboard() && !LeaderboardDataManager.IsLeaderBoardActive())
                    {
                        UIController.instance.ShowInPlayNotif("", "", null, 5);
                    }
                }
            }
        }
        else if (notifType == "D0_NOTIF_GAME_START_1" || notifType == "D0_NOTIF_GAME_START_2")
        {
            // Sends the bot game request only when PSUtil.GetPlatform() returns 1 and less than
            // 1800 seconds have passed since the scheduled time. For example, scheduled 10000 and
            // now 11000 gives 1000, so the request is sent. With scheduledTs 0 the difference is
            // the whole timestamp, so no request is sent.
            if(PSUtil.GetPlatform() == 1 && PSUtil.GetCurrentTimestamp()-scheduledTs<1800)
                UIController.instance.SendRequestForBotGame(null);
        }

    }

    /// <summary>
    /// First sends a GET request to the payload's "data" text, whatever the sender is. The message
    /// is then added to the chat only for a refId containing "%BOT%" that is neither blocked nor
    /// muted, and only while chat is not blocked.
    /// </summary>
    void AddBotMessageForIOS(JSONObject jObj)     { 
		string resp = jObj.GetField("data").str;
		ConnectionWrapper.Conn.SendGetRequest(resp, null);
        string refid = jObj.GetField("refId").str;
        if (refid.Contains("%BOT%") && !Game.BlockedRefids.Contains(refid) && !Game.CheckIfPlayerMuted(refid) && !Game.IsChatBlocked) {
            string body = jObj.GetField("message").str;
            // Keeps the text between the first and second ':' and drops its first character. For
            // example, "Bot: hello" gives "hello", and "A: b: c" gives "b".
            body = body.Split(':')[1].Substring(1);
            long ts = Convert.ToInt64(jObj.GetField("ts").str);
            Chat chat = UIController.instance.messenger.getChatForUser(refid);
            Message newChatMsg = new Message(refid, body, ts, chat.ChatId);
            chat.addChatMessage(newChatMsg);
            chat.UnreadCount++;

            Track.TrackCounter ("push", "receive", "in_game", "chat", "mp_bot", "text", "", "", "");
            MultiPlayerGame mpGame = UIController.instance.FindMpGameToLaunchFromChatNotif(newChatMsg.refId);
            // If the home canvas is active, an in-play notice is shown. If Util.CurScreen is 12
            // and ChatScreen exists, the message appears there live. If Util.CurScreen is 3 or 12
            // and a board exists, a notice appears only when the sender is not the current
            // opponent, and the in-game unread count is updated either way.
            if (UIController.instance.homeCanvas.activeSelf) {
                UIController.instance.ShowInPlayNotif(newChatMsg.refId, "chat", new UnityEngine.Events.UnityAction(()=>UIController.instance.ContinueGame(mpGame)));
            } else {
                if (Util.CurScreen == 3 || Util.CurScreen == 12) {
                    if (Util.CurScreen == 12 && ChatScreen.instance != null) {
                        ChatScreen.instance.showRealTimeMessage (chat.ChatId, newChatMsg);
                        ChatScreen.instance.InvokeScroll();
                    } else if (GameController.data != null) {
                        if(GameController.currentGame.GetOpponentRefId() != newChatMsg.refId)
                        {
                            UIController.instance.ShowInPlayNotif(newChatMsg.refId, "chat", new UnityEngine.Events.UnityAction(() => UIController.instance.ContinueGame(mpGame)));
                        }
                        GameController.data.updateIngameUnreadCount (newChatMsg.refId);
                    }
                }
            }
            MpGameList.RaiseResetUnreadCountForPanelEvent(refid);
            Debug.Log("Message is: " + body);
            if (body == Strings.MESSAGE_PLAY_FAST)
            {
                // Records that the play-fast message has arrived; the key is written only the
                // first time.
                if (!PlayerPrefs.HasKey("CHAT_MP_BOT_MSG_PLAY_FAST"))
                {
                    PlayerPrefs.SetInt("CHAT_MP_BOT_MSG_PLAY_FAST", 1);
                    PlayerPrefs.Save();
                }
            }
        }
    }

    /// <summary>
    /// Checks only game ids in BOT_MOVE_NOTIF and BROADCAST_BOT_MOVE entries and ignores their
    /// timestamps, so an entry that is already due but not yet processed still counts.
    /// </summary>
    public bool CheckIfGameNotifScheduled(string gid)
    {
        if (localNotifInfo == null)
            Load();

        foreach (var kvp in localNotifInfo)
        {
            JSONObject jObj = new JSONObject(kvp.Value, -2, false, false);
            string notifType = jObj.GetField("notifType").str;
            if (notifType == "BOT_MOVE_NOTIF" || notifType == "BROADCAST_BOT_MOVE")
            {
                string gameId = jObj.GetField("gameId").str;
                if (gid == gameId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// First removes every forfeit reminder of the four types for this game. Then, if the game is
    /// still open, schedules fresh ones; otherwise it only resets the native progress. If a payload
    /// fails to parse, the error is logged and scheduling still goes ahead.
    /// </summary>
    public void ManageForfeitNotif(MultiPlayerGame mp, double botMoveDelay = 0)
    {
        if (localNotifInfo == null)
            Load();
        try
        {
            List<KeyValuePair<string, string>> removeEntries = new List<KeyValuePair<string, string>>();
            foreach (var kvp in localNotifInfo)
            {
                JSONObject jObj = new JSONObject(kvp.Value, -2, false, false);
                string notifType = jObj.GetField("notifType").str;
                if (notifType == "FORFEIT_REMINDER_1"
                    || notifType == "FORFEIT_REMINDER_2"
                    || notifType == "FORFEIT_REMINDER_D3"
                    || notifType == "MINI_FORFEIT_REMINDER_1")
                {
                    string gameid = jObj.GetField("gameId").str;
                    if (mp.GameId == gameid)
                    {
                        removeEntries.Add(kvp);
                    }
                }
            }

            foreach (var kvp in removeEntries)
            {
                localNotifInfo.Remove(kvp);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        // New reminders are scheduled only when all of these hold: the game is not over, it is a
        // bot game or the opponent moved last, and its id does not contain "nogid".
        if (!mp.GameOver && (UserWrapper.SyncId != mp.LastPlayedBy || mp.Bot) && !mp.GameId.Contains("nogid"))
        {
            if (UserWrapper.SyncId != mp.LastPlayedBy || mp.Bot)
            {
                ResetForfeitNotifProgress(mp.GameId);
            }
            Debug.Log("Scheduling forfeit notifs for game " + mp.GameId);
            // Uses Player1's name unless the local user is Player1, in which case Player2's name
            // is used. Either way the message names the other player, and fbid comes from the
            // opponent info.
            string name = mp.Player1Info["nm"];
            string fbid = mp.GetOpponentInfo()["fid"]; ;
            if (UserWrapper.SyncId == mp.Player1RefId)
            {
                name = mp.Player2Info["nm"];
            }


            if (mp.IsMiniGame())
            {
                JSONObject forfeitReminderInfo = new JSONObject();
                forfeitReminderInfo.AddField("gameId", mp.GameId);
                forfeitReminderInfo.AddField("notifType", "MINI_FORFEIT_REMINDER_1");
                forfeitReminderInfo.AddField("title", "WordWars");
                forfeitReminderInfo.AddField("message", name);
                forfeitReminderInfo.AddField("fbid", fbid);
                forfeitReminderInfo.AddField("botGame", mp.Bot.ToString().ToLower());
                
                // minuteDelay holds 23 * 3600 = 82800, added to LastPlayed in the same seconds
                // used by the day offsets below, plus the whole-second part of botMoveDelay.
                var minuteDelay = 23 * 3600;
                var reminder1Time = mp.LastPlayed + minuteDelay + (int)botMoveDelay;
                Debug.LogWarning("Reminder 1 after " + reminder1Time);
                instance.StoreNotifInfo(reminder1Time, forfeitReminderInfo.ToString());



            }
            else
            {
                JSONObject forfeitReminderInfo = new JSONObject();
                forfeitReminderInfo.AddField("gameId", mp.GameId);
                forfeitReminderInfo.AddField("notifType", "FORFEIT_REMINDER_1");
                forfeitReminderInfo.AddField("title", "WordWars");
                forfeitReminderInfo.AddField("message", name);
                forfeitReminderInfo.AddField("fbid", fbid);
                forfeitReminderInfo.AddField("botGame", mp.Bot.ToString().ToLower());

                // With Runtime.DaysToForfeit of 4, reminder 1 comes 2 * 86400 = 172800 after
                // LastPlayed and reminder 2 comes 3 * 86400 = 259200 after it, each plus
                // botMoveDelay.
                var reminder1Time = mp.LastPlayed + ((Runtime.DaysToForfeit / 2) * 86400) + (int)botMoveDelay;
                Debug.LogWarning("Reminder 1 after " + reminder1Time);
                instance.StoreNotifInfo(reminder1Time, forfeitReminderInfo.ToString());

                forfeitReminderInfo = new JSONObject();
                forfeitReminderInfo.AddField("gameId", mp.GameId);
                forfeitReminderInfo.AddField("notifType", "FORFEIT_REMINDER_2");
                forfeitReminderInfo.AddField("title", "WordWars");
                forfeitReminderInfo.AddField("message", name);

                var reminder2Time = mp.LastPlayed + (((Runtime.DaysToForfeit - 1) * 86400) + (int)botMoveDelay);
                Debug.LogWarning("Reminder 2 after " + reminder2Time);
                instance.StoreNotifInfo(reminder2Time, forfeitReminderInfo.ToString());
                
                forfeitReminderInfo = new JSONObject();
                forfeitReminderInfo.AddField("gameId", mp.GameId);
                forfeitReminderInfo.AddField("notifType", "FORFEIT_REMINDER_D3");
                forfeitReminderInfo.AddField("title", "WordWars");
                forfeitReminderInfo.AddField("message", name);
                forfeitReminderInfo.AddField("fbid", fbid);
                forfeitReminderInfo.AddField("botGame", mp.Bot.ToString().ToLower());

                // Always three days after LastPlayed; botMoveDelay is not added here.
                var reminder0Time = mp.LastPlayed + (3 * 86400);
                Debug.LogWarning("Reminder 0 after " + reminder0Time);
                instance.StoreNotifInfo(reminder0Time, forfeitReminderInfo.ToString());
            }
        }
        else
        {
            ResetForfeitNotifProgress(mp.GameId);
        }
    }

    /// <summary>
    /// Cancels the codes from 1 to requestCodeCounter - 1; for example, a counter of 4 cancels 1, 2
    /// and 3. It then clears the code map and the pending list. Nothing is saved until Save runs.
    /// </summary>
    public void CancelLocalNotifications()
    {
        for(int i = 1; i < requestCodeCounter; i++)
        {
            LocalNotification.CancelNotification(i);
        }
        requestCodeCounter = 1;
        gameRequestCode.Clear();
        localNotifInfo.Clear();
    }

    public void RemoveEntryFromNotifInfo(int notifId)
    {       
    }

    /// <summary>
    /// Removes every entry whose notifType is in the set. Entries without a notifType field are
    /// kept. The matches are gathered first so the list is not changed while it is being iterated.
    /// </summary>
    public void RemoveEntriesFromNotifInfo(HashSet<string> notifIds)
    {
        if (localNotifInfo == null)
            Load();

        List<KeyValuePair<string, string>> removeEntries = new List<KeyValuePair<string, string>>();
        foreach (var kvp in localNotifInfo)
        {
            JSONObject jObj = new JSONObject(kvp.Value, -2, false, false);
            if (jObj.HasField("notifType"))
            {
                string notifType = jObj.GetField("notifType").str;
                if (notifIds.Contains(notifType))
                {
                    removeEntries.Add(kvp);
                }
            }
        }

        foreach (var kvp in removeEntries)
        {
            localNotifInfo.Remove(kvp);
        }
    }

    /// <summary>
    /// Removes the first entry of the given type. For BOT_MOVE_NOTIF, only an entry for mp's game
    /// matches, and that game's platform notification is cancelled through its stored request code.
    /// For BROADCAST_BOT_MOVE, the first entry matches and code -17 is cancelled. If nothing
    /// matches, removing the default pair leaves the list as it is.
    /// </summary>
    public void CancelScheduledMove(string notifType, MultiPlayerGame mp = null)
    {
        KeyValuePair<string, string> tempKvp = new KeyValuePair<string, string>();
        foreach (var kvp in localNotifInfo)
        {
            JSONObject jObj = new JSONObject(kvp.Value, -2, false, false);
            string currentNotifType = jObj.GetField("notifType").str;
            if (currentNotifType == notifType)
            {
                if (currentNotifType == "BOT_MOVE_NOTIF")
                {
                    string gid = jObj.GetField("gameId").str;
                    if (mp.GameId == gid)
                    {
                        tempKvp = kvp;
                        string requestCode = gameRequestCode[gid];
                        LocalNotification.CancelNotification(Convert.ToInt32(requestCode.Trim()));
                        break;
                    }
                }
                else if (currentNotifType == "BROADCAST_BOT_MOVE")
                {
                    tempKvp = kvp;
                    LocalNotification.CancelNotification(-17);
                    break;
                }
            }
        }

        localNotifInfo.Remove(tempKvp);
    }

    /// <summary>
    /// Decides whether to schedule the bot chat notification again. With a recorded bot chat game
    /// other than the FTUE variant 4 game, it reschedules only if that game was played since it was
    /// recorded, is over, or forceReschedule is set, and it unschedules type 2 first. With no
    /// recorded game, or with the FTUE game recorded, it always creates. If the recorded game is no
    /// longer loaded, nothing is created.
    /// </summary>
    public void ExportAndScheduleBotChatNotif(bool forceReschedule = false)
    {
        bool isCreatingNotif = false;
        MultiPlayerGame mpGame = null;
		string currentBotChatGid = Game.BotChatMpGameGid;
        string mpBotChatGid = string.Empty;
		long currentBotChatMpGameLastPlayed = Game.BotChtaMpGameLastPlayedTime;
        long timeDiff = 0;

        string ftue4Gid = string.Empty;
        if (PlayerPrefs.HasKey("FTUE_VAR_4_GAME_ID"))
        {
            ftue4Gid = PlayerPrefs.GetString("FTUE_VAR_4_GAME_ID");
        }

        if (!string.IsNullOrEmpty(currentBotChatGid) && !ftue4Gid.Equals(currentBotChatGid))
        {
            mpGame = UIController.instance.GetGameReferenceFromGameId(currentBotChatGid);
            if (mpGame != null)
            {
				timeDiff = mpGame.LastPlayed - currentBotChatMpGameLastPlayed;

                if (timeDiff > 0 || mpGame.GameOver || forceReschedule)
                {
                    //cancelling & recreating notif if the coresponding mp game is played since the notif was created.
                    LocalNotification.UnScheduleBotChatNotif(2);
                    isCreatingNotif = true;
                }
            }

        }
        else
        {
            isCreatingNotif = true;
        }

        if (isCreatingNotif)
        {
            string jsonString = string.Empty;
			string recentBotRefId =  PlayerPrefs.GetString("CHAT_MP_BOT_MSG");
            int tempGameListCount = UIController.instance.mlGameList.Count;
            int tempCount = 0;
            List<MultiPlayerGame> tempGameList = UIController.instance.mlGameList;
            List<MultiPlayerGame> filteredGameList = new List<MultiPlayerGame>();
            for (int i = 0; i < tempGameListCount; i++)
            {
                mpGame = tempGameList[i];
                // A candidate is any game other than the FTUE one whose opponent refid is not
                // exactly "%BOT%", whose last move came from a refid containing "%BOT%", and which
                // has had at least two turns.
                if (!mpGame.GameId.Equals(ftue4Gid) && mpGame.GetOpponentRefId() != "%BOT%" && mpGame.LastPlayedBy.Contains("%BOT%") && mpGame.TurnCount >= 2)
                {
                    tempCount++;
                    filteredGameList.Add(mpGame);
                }
                else
                {
                    mpGame = null;
                }
            }

            tempGameListCount = filteredGameList.Count;
        
            if (tempGameListCount > 0)
            {
                for (int i = 0; i < tempGameListCount; i++)
                {
                    mpGame = filteredGameList[i];
					if (mpGame.TurnCount >= 2)
					{
						//Select the bot with recent bot match + not blocked + not muted + not logged out
						if (mpGame.GetOpponentRefId() == recentBotRefId && !Game.BlockedRefids.Contains(mpGame.GetOpponentRefId()) && !Game.CheckIfPlayerMuted(mpGame.GetOpponentRefId()) && !Game.IsChatBlocked)
						{
							mpBotChatGid = mpGame.GameId;
						}
						else if (!Game.BlockedRefids.Contains(mpGame.GetOpponentRefId()) && !Game.CheckIfPlayerMuted(mpGame.GetOpponentRefId()))
						{
							break;
						}
					}
				}

				// If the loop ended on the recent bot's game, the game is fetched again by the id
				// recorded in the loop.
				if (mpGame.GetOpponentRefId() == recentBotRefId)
					mpGame = UIController.instance.GetGameReferenceFromGameId (mpBotChatGid);

                if (mpGame != null)
                {
                    timeDiff = Game.BotChatMpGameTriggerTime - mpGame.LastPlayed;
                    // timeDiff / 3600 < 1 is integer division, so this branch needs 0 < timeDiff <
                    // 3600. For example, 1200 is stored as is, while 5000 or a negative value sets
                    // the trigger to now plus 3600.
                    if (timeDiff > 0 && (timeDiff / 3600) < 1)
                    {
                        Game.BotChatMpGameTriggerTime = timeDiff;
                    }
                    else
                    {
                        Game.BotChatMpGameTriggerTime = PSUtil.GetCurrentTimestamp() + 3600;
                    }

                    // Records the chosen game and its last-played time. The next call compares
                    // against these to tell whether the game was played since.
                    Game.BotChatMpGameGid = mpGame.GameId;
                    Game.BotChtaMpGameLastPlayedTime = mpGame.LastPlayed;

                    ManageBotChatNotif(2, mpGame);
                }
            }
        }
    }

    public void ManageBotChatNotif(int msgType, MultiPlayerGame mpGame = null, long delayMs = 0)
    {
        // Does nothing while chat is blocked. Otherwise it builds the request text for the game
        // and schedules it as message type msgType, after delayMs.
        if (Game.IsChatBlocked)
            return;

        string data = UIController.instance.CreateRequestForChatMessage(mpGame, msgType);
        LocalNotification.ScheduleChatMessageNotif(msgType, data, delayMs, mpGame);
    }

    public void ResetForfeitNotifProgress(string gameId)
    {
        // The using block disposes the Java class reference after the single static call.
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass(fullClassName))
        {
            cls_UnityPlayer.CallStatic("ResetForfeitNotifProgress", gameId);
        }
    }

    /// <summary>
    /// On Android, it turns prepared games from autoStart.dat into live games. The count of new
    /// games is read from native code when PSUtil.GetPlatform() is 0, and is 0 otherwise. On
    /// iPhone, it starts the bot games whose MP_BOT_GAME_START entries are due and keeps the rest
    /// in LocalNotification.BotStartedGames.
    /// </summary>
    public void CreateBotStartedGames(bool showNotif = false)
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            int noOfNewGames = 0;
            if (PSUtil.GetPlatform() == 0)
            {
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("unitynotification.Util"))
                {
                    noOfNewGames = cls_UnityPlayer.CallStatic<int>("GetAndResetBotStartsIndex");
                }
            }
            Debug.Log("games to create: " + noOfNewGames);

            string botLocalGameString = Util.LoadTextFromFile(FILE_BOT_GAME_START, true);
            // With no file, it returns before gamesCreatedInSession is updated.
            if (string.IsNullOrEmpty(botLocalGameString))
                return;

            noOfNewGames += gamesCreatedInSession;

            List<string> tempList = PSUtil.ConvertStringToStringList(botLocalGameString, "[*]");
            // Entries in autoStart.dat are taken by position. gamesCreatedInSession skips the
            // games already created since the file was last written. For example, with 2 created before
            // and 3 new reported by the native side, entries 2, 3 and 4 are loaded. This relies on
            // the file keeping the same order as the MPGAME_ requests written in ExportNotifInfo.
            for (int i = gamesCreatedInSession; i < noOfNewGames; i++)
            {
                MultiPlayerGame mp = new MultiPlayerGame();
                mp.LoadLocalGameObj(tempList[i]);

                // The game counts as just played. syncToServer(false) stores it, and the lambda
                // captures the mp declared in this iteration, so each notice opens its own game.
                mp.LastPlayed = PSUtil.GetCurrentTimestamp();
                mp.syncToServer(false);
                if (showNotif)
                {
                    UIController.instance.ShowInPlayNotif(mp.GetOpponentRefId(), "moveNotif", new UnityEngine.Events.UnityAction(() => UIController.instance.ContinueGame(mp)));
                }
            }

            // Records how many file entries are used, so the next call starts after them.
            gamesCreatedInSession = noOfNewGames;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var localString = Util.LoadTextFromFile("botNotifInfo.txt", true);

            if (string.IsNullOrEmpty(localString))
                return;

            List<string> botLocalCreatedGames = PSUtil.ConvertStringToStringList(localString, "[*]");
            List<MultiPlayerGame> mlBotGames = new List<MultiPlayerGame>();

            foreach (var local in botLocalCreatedGames)
            {
                MultiPlayerGame mlBotGame = new MultiPlayerGame();
                mlBotGame.LoadLocalGameObj(local);
                mlBotGames.Add(mlBotGame);
            }

            long timestamp = PSUtil.GetCurrentTimestamp();
            List<KeyValuePair<string, string>> tempList = new List<KeyValuePair<string, string>>();
            List<string> scheduledBotGamesId = new List<string>();
            List<string> createAndScheduleBotGamesId = new List<string>();
            foreach (KeyValuePair<string, string> kvp in localNotifInfo)
            {
                long localNotifTimestamp = Convert.ToInt64(kvp.Key);
                JSONObject jObj = new JSONObject(kvp.Value, -2, false, false);
                string notifType = jObj.GetField("notifType").str;
                // Only MP_BOT_GAME_START entries are looked at. Due ones (at most five seconds
                // ahead) mark their game to be started now. Entries that are not due and lack a
                // "d1" field are also taken out of the list, and their games are set aside.
                // Not-due entries with "d1" stay pending.
                if (notifType == "MP_BOT_GAME_START")
                {
                    if (localNotifTimestamp <= (timestamp + 5))
                    {
                        tempList.Add(kvp);
                        scheduledBotGamesId.Add(jObj.GetField("gameId").str);
                    }
                    else
                    {
                        if (!jObj.HasField("d1"))
                        {
                            createAndScheduleBotGamesId.Add(jObj.GetField("gameId").str);
                            tempList.Add(kvp);
                        }
                    }
                }
            }

            foreach (var kvp in tempList)
            {
                localNotifInfo.Remove(kvp);
            }

            List<MultiPlayerGame> tempGameList = new List<MultiPlayerGame>();
            foreach (MultiPlayerGame mp in mlBotGames)
            {
                // Due games get LastPlayed set to now, are synced and may show a notice. Set-aside
                // games are neither synced nor kept. Both groups are then removed from the
                // remaining list.
                if (scheduledBotGamesId.Contains(mp.GameId))
                {
                    mp.LastPlayed = PSUtil.GetCurrentTimestamp();
                    mp.syncToServer(false);
                    if (showNotif)
                    {
                        UIController.instance.ShowInPlayNotif(mp.GetOpponentRefId(), "moveNotif", new UnityEngine.Events.UnityAction(() => UIController.instance.ContinueGame(mp)));
                    }
                    tempGameList.Add(mp);
                }
                else if(createAndScheduleBotGamesId.Contains(mp.GameId))
                {
                    tempGameList.Add(mp);
                }
            }

            foreach (var mp in tempGameList)
            {
                mlBotGames.Remove(mp);
            }

            // The shared list is replaced with the games still waiting. ExportNotifInfo on iPhone
            // writes this list back to botNotifInfo.txt.
            LocalNotification.BotStartedGames = new List<MultiPlayerGame>();
            if (mlBotGames != null && mlBotGames.Count > 0)
                LocalNotification.BotStartedGames.AddRange(mlBotGames);
        }
    }

}
