/*
 * Holds one player's profile stats and converts them between three forms. GetCompressedString
 * writes a colon-joined string that Load(string) reads back by token position. Load(Dictionary)
 * reads a server map keyed by short codes, and consumeServerData builds a profile from a parameter
 * list. loadCurrentGameData copies the local player's values from Game, while the bot loaders fill
 * stats from constant tables keyed by the number inside refId. isOnline decides presence from
 * refId's friend category, and the weekly getters lazily sum comma lists for the static sort
 * comparers.
 */
using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class ProfileData
{
	// Basic data. Mandatory
	private string refId = "";
	private string fbId = "";
	public int WinValue { get => winValue; set => winValue = value; }
	public int LossValue { get => lossValue; set => lossValue = value; }
	public int AvgWordScore => avgWordScore;
	public int AvgGameScore => avgGameScore;
	public int ProfilePicId { get => profilePicId; set => profilePicId = value; }
	public string Name { get => name; set => name = value; }

	public int NonPlayingOpenGames => nonPlayingOpenGames;

	public int TotalWordScore { get => totalWordScore; set => totalWordScore = value; }

	public string FbId { get => fbId; set => fbId = value; }
	public string RefId { get => refId; set => refId = value; }

	/// <summary>
	/// The setter only moves forward: with lastSync at 200, assigning 100 leaves 200. Code inside
	/// the class assigns the field directly and bypasses this.
	/// </summary>
	public long LastSync { get => lastSync; set { if (value > lastSync) lastSync = value; } }

	public string Username { get => username; set => username = value; }

	public int TotalTurnCount { get => totalTurnCount; set => totalTurnCount = value; }

	public HashSet<string> BlockedRefids { get => blockedRefids; set => blockedRefids = value; }

	public string Country { get => country; set => country = value; }

	public int TotalResponseTimePoints { get => totalResponseTimePoints; set => totalResponseTimePoints = value; }
	public long JoinedOn { get => joinedOn; set => joinedOn = value; }
	public string About
	{
		get
		{
			// The getter stores the default greeting into the field when it is empty, so reading
			// About also changes the stored value.
			if (string.IsNullOrEmpty(about)) about = "Hey there! Let's get the battle started!";
			return about;
		}
		set => about = value;
	}
	public int CurrentLevel { get => currentLevel; set => currentLevel = value; }
	public int TotalTilesUsed { get => totalTilesUsed; set => totalTilesUsed = value; }
	public string QuestsCompleted { get => questsCompleted; set => questsCompleted = value; }
	public string PspnGamesInstalled => pspnGamesInstalled;

	public string MovesPlayedPerDayList { get => movesPlayedPerDayList; set => movesPlayedPerDayList = value; }

	public string MoveScoresPerDayList { get => moveScoresPerDayList; set => moveScoresPerDayList = value; }
	public long SubscriptionEndTime { get => subscriptionEndTime; set => subscriptionEndTime = value; }
	private FriendType friendType;
	public FriendType FriendType { get => friendType; set => friendType = value; }

	// Additional data
	private int totalWordScore = 0;
	private int totalWordsPlayed = 0;
	private int highestScore = 0;
	private int drawValue = 0;
	private int lossValue = 0;
	private int winValue = 0;
	/// <summary>
	/// Word ids start at -1 while scores and lengths start at 0.
	/// </summary>
	private int bestWordId = -1;
	private int bestWordScore = 0;
	private int longestWordId = -1;
	private int longestWordScore = 0;
	private int longestWordLength = 0;
	private int avgGameScore = 0;
	private int avgWordScore = 0;
	private string name = "";
	private int profilePicId = 0;
	private string username = "";
	private int totalTurnCount = 0;
	private HashSet<string> blockedRefids = new HashSet<string>();
	private long joinedOn = 0;
	private string about = "";
	private int currentLevel = 0;
	private int totalTilesUsed = 0;
	private string questsCompleted = "";
	private string movesPlayedPerDayList = "";
	private string moveScoresPerDayList = "";
	private string pspnGamesInstalled = "";
	private long subscriptionEndTime = 0;

	/// <summary>
	/// -1 marks a profile that has not synced yet; isOnline treats any lastSync of 0 or less as
	/// offline.
	/// </summary>
	private long lastSync = -1;
	private int nonPlayingOpenGames = 0;
	private long lastProfileSync = 0;

	private string country = "";
	private int totalResponseTimePoints = 0;

	private bool botOnline = false;
	private long lastBotOnlineStatusSet = 0;
	/// <summary>
	/// Unlike the other bot presence fields this one is public; it is written as token 19 of the
	/// compressed string.
	/// </summary>
	public long lastBotOnlineTime = 0;

	/// <summary>
	/// Shared by every instance and assigned lazily from PSUtil.randomObj on the first isOnline
	/// call.
	/// </summary>
	private static System.Random randomObj = null;

	/// <summary>
	/// -1 means the weekly total has not been summed yet; once computed, the GetPreviousWeek
	/// getters return the cached value.
	/// </summary>
	private int totalMovesPlayed = -1;
	private int totalMoveScores = -1;

	public ProfileData()
	{
	}

	public ProfileData(Dictionary<string, object> map)
	{
		Load(map);
	}

	public ProfileData(string refid)
	{
		refId = refid;
	}


	public void loadCurrentGameData()
	{
		name = Game.Name;
		fbId = UserWrapper.FbId;
		totalWordScore = Game.TotalWordScore;
		totalWordsPlayed = Game.TotalWordsPlayed;
		highestScore = Game.HighestScore;
		drawValue = Game.DrawValue;
		lossValue = Game.LossValue;
		winValue = Game.WinValue;
		bestWordId = Game.BestWordId;
		bestWordScore = Game.BestWordScore;
		longestWordId = Game.LongestWordId;
		longestWordLength = Game.LongestWordLength;
		longestWordScore = Game.LongestWordScore;
		avgGameScore = Game.GetAverageGameScore();
		avgWordScore = Game.GetAverageWordScore();
		profilePicId = Game.ProfilePic;

		totalResponseTimePoints = Game.TotalResponseTimePoints;
		joinedOn = Convert.ToInt64(Game.Created);
		about = Game.About;
		currentLevel = Game.CurrentLevel;
		totalTilesUsed = Game.TotalTilesUsed;
		questsCompleted = Game.QuestsCompleted;
		pspnGamesInstalled = Game.PspnGamesInstalled;

		movesPlayedPerDayList = Game.MovesPlayedPerDayList;
		moveScoresPerDayList = Game.MoveScoresPerDayList;

		subscriptionEndTime = Game.SubscriptionEndTime;
	}

	/// <summary>
	/// Field order here is the string format. Load(string) reads each value by its token index, so
	/// any new field must be appended at the end and read behind a length check. A full string has
	/// 35 tokens, indices 0 to 34. username, blockedRefids and friendType are not written.
	/// </summary>
	public string GetCompressedString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(refId);			//not null
		sb.Append(':');
		sb.Append(fbId);			//not null
		sb.Append(':');
		sb.Append(totalWordScore.ToString());
		sb.Append(':');
		sb.Append(totalWordsPlayed.ToString());
		sb.Append(':');
		sb.Append(highestScore.ToString());
		sb.Append(':');
		sb.Append(drawValue.ToString());
		sb.Append(':');
		sb.Append(lossValue.ToString());
		sb.Append(':');
		sb.Append(winValue.ToString());
		sb.Append(':');
		sb.Append(bestWordId.ToString());
		sb.Append(':');
		sb.Append(bestWordScore.ToString());
		sb.Append(':');
		sb.Append(longestWordId.ToString());
		sb.Append(':');
		sb.Append(longestWordLength.ToString());
		sb.Append(':');
		sb.Append(longestWordScore.ToString());
		sb.Append(':');
		sb.Append(avgGameScore.ToString());
		sb.Append(':');
		sb.Append(avgWordScore.ToString());
		sb.Append(':');
		sb.Append(lastSync.ToString());
		sb.Append(':');
		sb.Append(nonPlayingOpenGames.ToString());
		sb.Append(':');
		// bool.ToString yields "True" or "False", which Convert.ToBoolean in Load(string) parses
		// back.
		sb.Append(botOnline.ToString());
		sb.Append(':');
		sb.Append(lastBotOnlineStatusSet.ToString());
		sb.Append(':');
		sb.Append(lastBotOnlineTime.ToString());
		sb.Append(':');
		sb.Append(lastProfileSync.ToString());
		sb.Append(':');
		sb.Append(name);			//not null
		sb.Append(':');
		sb.Append(profilePicId.ToString());
		sb.Append(':');
		sb.Append(country);
		sb.Append(':');
		sb.Append(totalResponseTimePoints.ToString());
		sb.Append(':');
		sb.Append(joinedOn.ToString());
		sb.Append(':');
		// about passes through SanitizeStringData here, and Load(string) reverses it with
		// UnsanitizeStringData.
		sb.Append(Util.SanitizeStringData(about));
		sb.Append(':');
		sb.Append(currentLevel.ToString());
		sb.Append(':');
		sb.Append(totalTilesUsed.ToString());
		sb.Append(':');
		sb.Append(questsCompleted);			
		sb.Append(':');
		sb.Append(pspnGamesInstalled);			
		sb.Append(':');
		sb.Append(totalTurnCount);			
		sb.Append(':');
		sb.Append(movesPlayedPerDayList);			
		sb.Append(':');
		sb.Append(moveScoresPerDayList);			
		sb.Append(':');
		sb.Append(subscriptionEndTime.ToString());
		return sb.ToString();
	}
	
	public void Load(string data)	
	{
		// Tokens 2 to 22 use Convert and throw on text that is not a number. From token 24 on,
		// TryParse is used instead, which stores 0 in the field when parsing fails rather than
		// keeping its old value.
		string[] tokens = data.Split(':');

		refId = tokens[0];
		fbId = tokens[1];
		totalWordScore = Convert.ToInt32(tokens[2]);
		totalWordsPlayed = Convert.ToInt32(tokens[3]);
		highestScore = Convert.ToInt32(tokens[4]);
		drawValue = Convert.ToInt32(tokens[5]);
		lossValue = Convert.ToInt32(tokens[6]);
		winValue = Convert.ToInt32(tokens[7]);
		bestWordId = Convert.ToInt32(tokens[8]);
		bestWordScore = Convert.ToInt32(tokens[9]);
		longestWordId = Convert.ToInt32(tokens[10]);
		longestWordLength = Convert.ToInt32(tokens[11]);
		longestWordScore = Convert.ToInt32(tokens[12]);
		avgGameScore = Convert.ToInt32(tokens[13]);
		avgWordScore = Convert.ToInt32(tokens[14]);

		lastSync = Convert.ToInt64(tokens[15]);
		nonPlayingOpenGames = Convert.ToInt32(tokens[16]);
		botOnline = Convert.ToBoolean(tokens[17]);
		lastBotOnlineStatusSet = Convert.ToInt64(tokens[18]);
		lastBotOnlineTime= Convert.ToInt64(tokens[19]);
		lastProfileSync = Convert.ToInt64(tokens[20]);

		name = tokens[21];
		profilePicId = Convert.ToInt32(tokens[22]);
		country = tokens[23];
		Int32.TryParse(tokens[24], out totalResponseTimePoints);

		// Later fields are read only when the token count reaches their block, so shorter strings
		// leave those fields at their current values.
		if (tokens.Length >= 26)
		{
			Int64.TryParse(tokens[25], out joinedOn);
			about = Util.UnsanitizeStringData(tokens[26]);
			Int32.TryParse(tokens[27], out currentLevel);
			Int32.TryParse(tokens[28], out totalTilesUsed);
			questsCompleted = tokens[29];
			pspnGamesInstalled = tokens[30];
		}
		if(tokens.Length > 31) Int32.TryParse(tokens[31], out totalTurnCount);

		if (tokens.Length > 32)
		{
			movesPlayedPerDayList = tokens[32];
			moveScoresPerDayList = tokens[33];
		}
		if(tokens.Length > 34) Int64.TryParse(tokens[34], out subscriptionEndTime);
	}


	/// <summary>
	/// This method loads the Profile data from a map (dictionary) structure provided as parameter. 
	/// Data from server is fetched into this map after deserialization.
	/// It will then be used to fill in the corresponding fields.
	/// </summary>
	public void Load(Dictionary<string, object> map)
	{
		// Mandatory keys are read with direct casts, so a missing key or a value boxed as a
		// different type throws. Only the keys checked with ContainsKey are optional.
		RefId = map["refId"].ToString();
		fbId = map["fbId"].ToString();
		totalWordScore = (int)map["tws"];
		totalWordsPlayed = (int)map["twp"];
		highestScore = (int)map["hs"];
		drawValue = (int)map["dv"];
		lossValue = (int)map["lv"];
		winValue = (int)map["wv"];
		bestWordId = (int)map["bwi"];
		bestWordScore = (int)map["bws"];
		// Presence of "lwi" is taken to mean "lwl" and "lws" are present too.
		if (map.ContainsKey("lwi"))		//for backward compatibility
		{
			longestWordId = (int)map["lwi"];
			longestWordLength = (int)map["lwl"];
			longestWordScore = (int)map["lws"];
		}

		avgGameScore = (int)map["ags"];
		// Unboxing requires the exact boxed type, so "ls" is checked for int before it is cast,
		// and treated as long otherwise.
		if (map["ls"].GetType() == typeof(int)) lastSync = (int)map["ls"];
		else lastSync = (long)map["ls"];

		nonPlayingOpenGames = (int)map["npog"];
		lastProfileSync = (long)map["lps"];

		botOnline = (bool)map["bo"];
		lastBotOnlineStatusSet = (long)map["lbos"];

		if (map.ContainsKey("name")) name = (string)map["name"];
		if (map.ContainsKey("avg")) avgWordScore = (int)map["avg"];
		if (map.ContainsKey("pp")) profilePicId = (int)map["pp"];
		if (map.ContainsKey("lbot")) lastBotOnlineTime = (long)map["lbot"];
		if (map.ContainsKey("co")) country = (string)map["co"];
		// "trtp" arrives as a string; if parsing fails, the field is set to 0.
		if (map.ContainsKey("trtp")) Int32.TryParse((string)map["trtp"], out totalResponseTimePoints);
	}

	/// <summary>
	/// After successfully retrieving Profile data on Profile Request from server, this method
	/// is called to parse data and save it.
	/// This method is also called after retrieving other players' player data in matchmaking.
	/// </summary>
	public static ProfileData consumeServerData(string refId, long lastSync, int nopg = 0, string name = "", 
		int averageWordScore = 0, int highestScore = 0, int profilePicId = 0, string fbid = "", int averageGameScore = 0, 
		int winCount = 0, int lossCount = 0, string username = "", string blockedRids = "", int ttc = 0, 
		string country = "", int totalResponseTimePoints = 0, long joinedOn = 0, string about = "",
		int curLevel = 0, int totalTilesUsed = 0, string questsCompleted = "", string movesPlayedPerDayList = "", 
		string moveScoresPerDayList = "", long subEndTime = 0)
	{
		// Stamps lastProfileSync with the current time and assigns lastSync directly, so the
		// forward-only LastSync setter does not apply.
		long lastProfileSync = PSUtil.GetCurrentTimestamp();
		
		ProfileData pData = new ProfileData(refId);
		pData.lastSync = lastSync;
		pData.lastProfileSync = lastProfileSync;
		pData.nonPlayingOpenGames = nopg;
		pData.name = name;
		pData.avgWordScore = averageWordScore;
		pData.highestScore = highestScore;
		pData.ProfilePicId = profilePicId;
		pData.FbId = fbid;
		pData.winValue = winCount;
		pData.lossValue = lossCount;
		pData.avgGameScore = averageGameScore;
		pData.username = username;
		// blockedRids is pipe-separated; when it is empty, the default empty set stays.
		if (blockedRids.Length > 0)
		{
			pData.blockedRefids = PSUtil.ConvertStringToStringHashset(blockedRids, "|");
		}
		pData.totalTurnCount = ttc;
		pData.Country = country;
		pData.TotalResponseTimePoints = totalResponseTimePoints;
		pData.joinedOn = joinedOn;
		// A null or empty about becomes the default greeting before unsanitizing, so null is
		// accepted here. The list strings below are not checked, because Replace is called on them
		// directly.
		if (string.IsNullOrEmpty(about)) about = "Hey there! Let's get the battle started!";
		pData.about = Util.UnsanitizeStringData(about);
		pData.currentLevel = curLevel;
		pData.totalTilesUsed = totalTilesUsed;
		// '$' is turned into ',' so the per-day lists match the comma separator that
		// GetPreviousWeekMovesPlayed and GetPreviousWeekMoveScores split on.
		pData.questsCompleted = questsCompleted.Replace("$", ",");
		pData.movesPlayedPerDayList = movesPlayedPerDayList.Replace("$", ",");
		pData.moveScoresPerDayList = moveScoresPerDayList.Replace("$", ",");
		pData.subscriptionEndTime = subEndTime;

		return pData;
	}

	public void SetForceBotOnline()
	{
		botOnline = true;
		// All three stamps get the same current time. Updating lastSync also moves the bot to the
		// front of SortByLastSyncDecreasing.
		lastBotOnlineTime = lastSync = lastBotOnlineStatusSet = PSUtil.GetCurrentTimestamp();
	}

    public void SetForceBotOffline()
    {
		botOnline = false;
		// Back-dates lastBotOnlineTime by one full online interval, OnlineInterval * 60 timestamp
		// units: with an interval of 5, that is 300 units before now.
		lastBotOnlineTime = PSUtil.GetCurrentTimestamp() - Runtime.OnlineInterval * 60;
		lastBotOnlineStatusSet = PSUtil.GetCurrentTimestamp();
	}

	public bool isOnline()
	{
		// Without an internet connection every profile reports offline, bots included.
		if (!UIController.instance.CheckForInternet()) return false;

		if (randomObj == null) randomObj = PSUtil.randomObj;

		// checking friend type isnt a good idea here
		string botCategory = FriendsDataManager.TypeOfFriend(refId);
		// Solo, series and first-time bots always report offline.
		if (botCategory == "solo" || 
			botCategory == "solo_series" ||
			botCategory == "d0_ftue_bot")
		{
			// return false for ftue bot also to make it offline, so that it doesnt participate in lobby battle thing
			return false;
		}
		else if (botCategory == "multi_bot")
		{
			long ts = PSUtil.GetCurrentTimestamp();
			// A multi bot rerolls its status only once per interval; until then it keeps returning
			// the previous result.
			if (ts - lastBotOnlineStatusSet > Runtime.OnlineInterval * 60)
			{
				// With BotOnlinePercent at 0.3, a draw of 0.25 makes the bot online and a draw of
				// 0.4 makes it offline.
				float percent = (float)randomObj.NextDouble();
				if (percent < Runtime.BotOnlinePercent)
				{
					SetForceBotOnline();
				}
				else
				{
					botOnline = false;
				}
				// Restamps after either outcome, which starts the next interval from now.
				lastBotOnlineStatusSet = PSUtil.GetCurrentTimestamp();
			}
			return botOnline;
		}
		else
		{
			// Other profiles count as online only if they synced within the last interval; a
			// lastSync of -1 or 0 is offline.
			if (lastSync > 0)
			{
				if (PSUtil.GetCurrentTimestamp() - lastSync < Runtime.OnlineInterval * 60)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void LoadBotStats()
	{
		// Parses the text after the first '_' in refId. Numbers above 17 drop by one before the
		// table lookup, so "_18" and "_17" both read entry 17.
		int botId = Convert.ToInt32(refId.Split('_')[1]);
		if (botId > 17) --botId;
		Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(botId);
		int gamesPlayed = Convert.ToInt32(botInfo["games"]);
		int winPercentage = Convert.ToInt32(botInfo["winPntg"]);
		// Integer division rounds wins down: 37 games at 60% gives 2220 / 100 = 22 wins and 15
		// losses.
		int wins = gamesPlayed * winPercentage / 100;
		winValue = wins;
		lossValue = gamesPlayed - wins;
		avgGameScore = Convert.ToInt32(botInfo["avgGameSc"]);
		avgWordScore = Convert.ToInt32(botInfo["avgWordSc"]);
		about = "Hey there! Let's get the battle started!";
		joinedOn = Convert.ToInt64(botInfo["jo"]);
		currentLevel = Convert.ToInt32(botInfo["pl"]);
		totalTilesUsed = Convert.ToInt32(botInfo["ttu"]);
		questsCompleted = WeeklyQuests.GetAllQuestIdsListTillCurrentQuest();
		// Assigns lastSync directly to now minus GetRandomDouble() × 86400, which spreads bots
		// apart in the last-sync sort.
		lastSync = PSUtil.GetCurrentTimestamp() - (long)(PSUtil.GetRandomDouble() * 86400d);
	}

	public void InitializeBotStats(string refid)
	{
		// The refid argument is used only for the name and picture lookup. LoadBotStats parses the
		// refId field, so that field must already hold the bot's id.
		Dictionary<string, string> dict = Util.GetAnyBotInfo(refid);
		name = dict["name"];
		fbId = dict["pic"];
		LoadBotStats();
	}

	public void InitializeBroadcastBotStats(string refid)
    {
		Dictionary<string, string> dict = Util.GetAnyBotInfo(refid);
		name = dict["name"];
		fbId = dict["pic"];
		LoadBroadcastBotStats();
	}

	// similar to LoadBotStats with just index changes
	public void LoadBroadcastBotStats()
	{
		// Takes the number after "_B" and subtracts 1 to index the zero-based table: "…_B3" reads
		// entry 2. Unlike LoadBotStats, lastSync is not changed.
		int botId = Convert.ToInt32(refId.Split(new string[] { "_B" }, StringSplitOptions.None)[1]);
		Dictionary<string, string> botInfo = Constants.GET_BROADCAST_BOT_INFO(botId - 1);
		int gamesPlayed = Convert.ToInt32(botInfo["games"]);
		int winPercentage = Convert.ToInt32(botInfo["winPntg"]);
		int wins = gamesPlayed * winPercentage / 100;
		winValue = wins;
		lossValue = gamesPlayed - wins;
		avgGameScore = Convert.ToInt32(botInfo["avgGameSc"]);
		avgWordScore = Convert.ToInt32(botInfo["avgWordSc"]);
		about = "Hey there! Let's get the battle started!";
		joinedOn = Convert.ToInt64(botInfo["jo"]);
		currentLevel = Convert.ToInt32(botInfo["pl"]);
		totalTilesUsed = Convert.ToInt32(botInfo["ttu"]);
		questsCompleted = WeeklyQuests.GetAllQuestIdsListTillCurrentQuest();
	}


	/// <summary>
	/// Comparison delegate over refids that fetches each profile from ProfileManager. A null refid
	/// on either side makes the pair compare equal, and refids without a profile sort after those
	/// that have one.
	/// </summary>
	public static int SortByLastSyncDecreasing(string refid1, string refid2)
	{
		if (refid1 == null || refid2 == null) return 0;
		ProfileData pd1 = ProfileManager.GetProfileData(refid1);
		ProfileData pd2 = ProfileManager.GetProfileData(refid2);
		if (pd1 == null && pd2 == null) return 0;
		else if (pd1 == null) return 1;
		else if (pd2 == null) return -1;
		long ls1 = pd1.LastSync;
		// Comparing pd2 against pd1 sorts in descending order: lastSync 500 comes before 300.
		return pd2.LastSync.CompareTo(ls1);
	}


	public int GetPreviousWeekMovesPlayed()
    {
		if (totalMovesPlayed >= 0) return totalMovesPlayed;
		totalMovesPlayed = 0;
		if (!string.IsNullOrEmpty(movesPlayedPerDayList))
		{
			// "3,5,2" sums to 10. An empty or null list leaves the total at 0, and that 0 is
			// cached as well.
			List<int> movesPlayedPerDay = PSUtil.ConvertStringToIntList(movesPlayedPerDayList, ",");
			foreach (int moves in movesPlayedPerDay)
			{
				totalMovesPlayed += moves;
			}
		}
		return totalMovesPlayed;
	}

	public int GetPreviousWeekMoveScores()
    {
		if (totalMoveScores >= 0) return totalMoveScores;
		totalMoveScores = 0;
		if (!string.IsNullOrEmpty(moveScoresPerDayList))
		{
			// Same summing as GetPreviousWeekMovesPlayed, but over the per-day score list.
			List<int> movesPlayedPerDay = PSUtil.ConvertStringToIntList(moveScoresPerDayList, ",");
			foreach (int moves in movesPlayedPerDay)
			{
				totalMoveScores += moves;
			}
		}
		return totalMoveScores;
	}

	public int GetPreviousWeekAverageWordScore()
    {
		int moves = GetPreviousWeekMovesPlayed();
		int score = GetPreviousWeekMoveScores();
		// Zero moves returns 0 instead of dividing. Otherwise integer division truncates: 95
		// points over 10 moves gives 9.
		if (moves <= 0) return 0;
		return score / moves;
	}

	/// <summary>
	/// Sorts ascending by last week's average word score, with null profiles first; this is the
	/// opposite of SortByLastSyncDecreasing, where missing profiles go last.
	/// </summary>
	public static int SortByAverageWordScoreLastWeek(ProfileData pd1, ProfileData pd2)
	{
		if (pd1 == null && pd2 == null) return 0;
		else if (pd1 == null) return -1;
		else if (pd2 == null) return 1;

		int pd1AvgWordScoreLastWeek = pd1.GetPreviousWeekAverageWordScore();
		int pd2AvgWordScoreLastWeek = pd2.GetPreviousWeekAverageWordScore();
		return pd1AvgWordScoreLastWeek.CompareTo(pd2AvgWordScoreLastWeek);
	}
}
