/*
 * Keeps the client-side state for open-challenge broadcast games: a cached list of other players'
 * broadcasts, a display list padded with bot entries, and the player's own broadcast with its
 * expiry and cooldown timestamps. Load reads a JSON cache from disk and then requests either a
 * full list or a status refresh from the game server; responseHandler routes each server reply by
 * its action name, rebuilding the lists or replacing the own broadcast. Save writes the same
 * fields back. Joining an entry either fetches a real game, delivered later through a
 * BroadcastController callback, or builds a local bot game at once. All state is static; Load
 * creates broadcastGames, which the status refresh and its response branch use without creating
 * it, so Load must run before them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BroadcastDataManager
{
	public enum BroadcastState
	{
		NOT_CREATED,
		CREATED_NOT_LIVE,
		LIVE,
		EXPIRED
	}

	public delegate void onSuccessfullUserBroadcastFetch();

	/// <summary>
	/// Name of the JSON cache read by Load and written by Save; both use the same literal.
	/// </summary>
	private const string FILENAME = "broadcastGames2.dat";

	/// <summary>
	/// Minimum age in seconds of lastListUpdate before a new list is requested. Timestamps are in
	/// seconds, since expiry and cooldown add hours × 3600. The value also appears as a literal in
	/// Load and FetchNewBroadcastGames.
	/// </summary>
	private const int LIST_REFRESH_TIME = 3600;

	/// <summary>
	/// Window in seconds used as a literal by RefreshStatusofFetchedBroadcastGames.
	/// </summary>
	private const int LIST_STATUS_REFRESH_TIME = 900;

	private const int MIN_TOTAL_BOTS = 2;

	/// <summary>
	/// CheckIfBroadcastUnlocked compares with a strict greater-than, so 80 turns still locks
	/// broadcasts and 81 unlocks them.
	/// </summary>
	public const int MIN_MOVES_TO_SHOW_BROADCAST_GAMES = 80;

	public const int DAYS_TO_FORFEIT_BROADCAST_GAME = 1;

	/// <summary>
	/// Matches the default index of CreateBotBroadcastGameInfo, where -1 selects
	/// Constants.GET_BOT_INFO instead of GET_BROADCAST_BOT_INFO.
	/// </summary>
	public const int SMART_BOT_BROADCAST_INFO_INDEX = -1;

	/// <summary>
	/// Other players' broadcasts. Server responses exclude the user's own SyncId and sort the list
	/// with CompareToIncreasing, so the display list takes from its head.
	/// </summary>
	private static List<BroadcastGameInfo> broadcastGames;

	/// <summary>
	/// Display list. After GenerateBroadcastGamesList, slot 0 holds createdBroadcast (null when
	/// there is none), followed by shuffled real and bot entries.
	/// </summary>
	private static List<BroadcastGameInfo> broadcastGamesToShow;

	/// <summary>
	/// Timestamps of the last successful list and status responses. They are persisted and gate the
	/// throttled requests.
	/// </summary>
	private static long lastListUpdate;

	private static long lastStatusUpdate;

	/// <summary>
	/// LastPlayed of the broadcast-initiated game, set by SetBroadcastGameCreatedTime and reset to
	/// 0 by ResetData and Load.
	/// </summary>
	private static long broadcastGameCreatedTime;

	private static long broadcastGameCoolDownTime;

	private static long broadcastGameExpireTime;

	/// <summary>
	/// The player's own broadcast as the server reports it. It is null when there is none, or once
	/// the cooldown has passed in SetBroadcastCooldownTime.
	/// </summary>
	private static BroadcastGameInfo createdBroadcast;

	/// <summary>
	/// Filled only from cached games in Load; server responses do not add to it.
	/// </summary>
	private static HashSet<string> playerRefids;

	/// <summary>
	/// The entry last passed to FetchBroadcastGame; its id and join count feed the tracking call
	/// when the fetched game arrives.
	/// </summary>
	private static BroadcastGameInfo oppBroadcastInfo;

	/// <summary>
	/// Cleared in responseHandler when a fetched broadcast game arrives.
	/// </summary>
	public static bool waitingForBroadcastJoinSuccess = false;

	public static onSuccessfullUserBroadcastFetch OnSuccessfullUserBroadcastFetch;

	/// <summary>
	/// Set whenever either list changes; only the fast path of GenerateBroadcastGamesList clears
	/// it.
	/// </summary>
	public static bool dirtyBit = true;

	public static List<BroadcastGameInfo> BroadcastGames => broadcastGames;

	public static List<BroadcastGameInfo> BroadcastGamesToShow => broadcastGamesToShow;

	public static BroadcastGameInfo CreatedBroadcast
	{
		get
		{
			return createdBroadcast;
		}
		set
		{
			createdBroadcast = value;
		}
	}

	public static long BroadcastGameCreatedTime => broadcastGameCreatedTime;

	public static long BroadcastGameCoolDownTime
	{
		get
		{
			return broadcastGameCoolDownTime;
		}
		set
		{
			broadcastGameCoolDownTime = value;
		}
	}

	public static long BroadcastGameExpireTime
	{
		get
		{
			return broadcastGameExpireTime;
		}
		set
		{
			broadcastGameExpireTime = value;
		}
	}

	public static HashSet<string> PlayerRefids => playerRefids;

	/// <summary>
	/// Branches are checked in order. No local broadcast game and no server info gives NOT_CREATED.
	/// A local game without server info gives CREATED_NOT_LIVE. Server info that is unexpired, with
	/// the cooldown still running, gives LIVE. Expired server info gives EXPIRED. Unexpired server
	/// info with the cooldown already passed matches no branch and keeps the NOT_CREATED default.
	/// </summary>
	public static BroadcastState GetBroadcastState()
	{
		BroadcastState result = BroadcastState.NOT_CREATED;
		MultiPlayerGame selfCreatedBroadcastGame = UIController.instance.GetSelfCreatedBroadcastGame();
		if (selfCreatedBroadcastGame == null && createdBroadcast == null)
		{
			result = BroadcastState.NOT_CREATED;
		}
		else if (selfCreatedBroadcastGame != null && createdBroadcast == null)
		{
			result = BroadcastState.CREATED_NOT_LIVE;
		}
		else if (createdBroadcast != null && !CheckIfBroadcastExpired() && !CanCreateNewBroadcast())
		{
			result = BroadcastState.LIVE;
		}
		else if (createdBroadcast != null && CheckIfBroadcastExpired())
		{
			result = BroadcastState.EXPIRED;
		}
		return result;
	}

	/// <summary>
	/// Delegate.Combine does not deduplicate, so each call registers another copy of
	/// AddRefidsForProfileSync.
	/// </summary>
	public static void Initialize()
	{
		ProfileManager.addProfiles = (ProfileManager.AddProfiles)Delegate.Combine(ProfileManager.addProfiles, new ProfileManager.AddProfiles(AddRefidsForProfileSync));
		Logger.Log(15, "ADD method attached : BROADCAST");
	}

	public static bool CheckIfBroadcastUnlocked()
	{
		return Game.TotalTurnCount > MIN_MOVES_TO_SHOW_BROADCAST_GAMES;
	}

	/// <summary>
	/// Precondition: createdBroadcast must be non-null, because it is read before the null test.
	/// When GlobalCreatedCount is 0, the count of joined players from BroadcastController stands
	/// in. Example: count 0 with 3 joined players means expired, as does any time past
	/// BroadcastGameExpireTime.
	/// </summary>
	public static bool CheckIfBroadcastExpired()
	{
		int num = createdBroadcast.GlobalCreatedCount;
		if (num == 0)
		{
			num = BroadcastController.instance.GetJoindPlayersRefid().Count;
		}
		long currentTimestamp = PSUtil.GetCurrentTimestamp();
		if (createdBroadcast != null && (num >= 3 || currentTimestamp > BroadcastGameExpireTime))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True once the current time passes the cooldown. With no loaded cooldown (0), it is true.
	/// </summary>
	public static bool CanCreateNewBroadcast()
	{
		long currentTimestamp = PSUtil.GetCurrentTimestamp();
		if (currentTimestamp > BroadcastGameCoolDownTime)
		{
			return true;
		}
		return false;
	}

	public static void Load()
	{
		broadcastGames = new List<BroadcastGameInfo>();
		playerRefids = new HashSet<string>();
		// Both collections are recreated even when broadcasts are locked, so other methods always
		// find non-null, empty lists.
		if (!CheckIfBroadcastUnlocked())
		{
			return;
		}
		string text = Util.LoadTextFromFile("broadcastGames2.dat");
		try
		{
			if (!string.IsNullOrEmpty(text))
			{
				JSONObject jSONObject = new JSONObject(text);
				lastListUpdate = Convert.ToInt64(jSONObject.GetField("llu").str);
				lastStatusUpdate = Convert.ToInt64(jSONObject.GetField("lsu").str);
				broadcastGameCreatedTime = Convert.ToInt64(jSONObject.GetField("bgct").str);
				broadcastGameExpireTime = Convert.ToInt64(jSONObject.GetField("bgexpt").str);
				broadcastGameCoolDownTime = Convert.ToInt64(jSONObject.GetField("bgcdt").str);
				if (jSONObject.HasField("games") && !jSONObject.GetField("games").IsNull)
				{
					List<JSONObject> list = jSONObject.GetField("games").list;
					if (list != null)
					{
						foreach (JSONObject item in list)
						{
							BroadcastGameInfo broadcastGameInfo = new BroadcastGameInfo(item);
							broadcastGames.Add(broadcastGameInfo);
							playerRefids.Add(broadcastGameInfo.PlayerId);
						}
					}
				}
				if (jSONObject.HasField("selfGame"))
				{
					// Prints and re-parses the field, so the stored info gets its own JSON object.
					createdBroadcast = new BroadcastGameInfo(new JSONObject(jSONObject.GetField("selfGame").Print()));
					// A cached own broadcast that passes the sync checks is dropped together with
					// its local game. Any other is refreshed from the server, and that response
					// also resets the expiry and cooldown.
					if (PSUtil.passesBasicSyncChecks(createdBroadcast.StartTime, broadcastGameCoolDownTime))
					{
						MultiPlayerGame gameReferenceFromGameId = UIController.instance.GetGameReferenceFromGameId(createdBroadcast.GameId);
						if (gameReferenceFromGameId != null && UIController.instance.mlGameList.Contains(gameReferenceFromGameId))
						{
							UIController.instance.mlGameList.Remove(gameReferenceFromGameId);
						}
						createdBroadcast = null;
						broadcastGameCreatedTime = 0L;
					}
					else
					{
						FetchBroadcastInfoForGameId(createdBroadcast.GameId);
					}
				}
				// A list older than 3600 s is replaced wholesale; otherwise only the statuses of
				// the cached games are refreshed.
				long currentTimestamp = PSUtil.GetCurrentTimestamp();
				if (currentTimestamp - lastListUpdate > 3600)
				{
					FetchNewBroadcastGames();
				}
				else
				{
					RefreshStatusofFetchedBroadcastGames();
				}
			}
			else
			{
				// An empty or missing file triggers a full fetch. lastListUpdate is then 0, so the
				// age check inside passes.
				FetchNewBroadcastGames();
			}
		}
		catch (Exception ex)
		{
			// Parse failures are reported together with the raw file text; the lists keep whatever
			// was added before the failure.
			string text2 = ex.Message + " \n" + text;
			PSUtil.ThrowException(text2);
			FirebaseCrashlyticsManager.LogException(new Exception(text2));
		}
	}

	public static void Save()
	{
		// Locked players write nothing, so the file keeps its last written contents.
		if (!CheckIfBroadcastUnlocked())
		{
			return;
		}
		JSONObject jSONObject = new JSONObject();
		jSONObject.SetField("llu", lastListUpdate);
		new List<string>();
		JSONObject jSONObject2 = new JSONObject();
		if (broadcastGames != null)
		{
			foreach (BroadcastGameInfo broadcastGame in broadcastGames)
			{
				jSONObject2.Add(broadcastGame.GetBroadcastGameInfo());
			}
			// "games" is only written when the list exists, matching Load's HasField check.
			jSONObject.AddField("games", jSONObject2);
		}
		if (createdBroadcast != null)
		{
			jSONObject.AddField("selfGame", createdBroadcast.GetBroadcastGameInfo());
		}
		// Load reads each timestamp through .str and Convert.ToInt64, so they are stored as
		// strings; this llu replaces the numeric one set earlier.
		jSONObject.SetField("lsu", lastStatusUpdate.ToString());
		jSONObject.SetField("llu", lastListUpdate.ToString());
		jSONObject.SetField("bgct", broadcastGameCreatedTime.ToString());
		jSONObject.SetField("bgcdt", broadcastGameCoolDownTime.ToString());
		jSONObject.SetField("bgexpt", broadcastGameExpireTime.ToString());
		Util.WriteTextToFile("broadcastGames2.dat", jSONObject.Print());
	}

	/// <summary>
	/// The throttle uses lastListUpdate, which only advances when a response arrives, so calls made
	/// before the reply each send a request.
	/// </summary>
	public static void FetchNewBroadcastGames()
	{
		if (!CheckIfBroadcastUnlocked())
		{
			return;
		}
		long currentTimestamp = PSUtil.GetCurrentTimestamp();
		if (currentTimestamp - lastListUpdate > 3600)
		{
			JSONObject jSONObject = new JSONObject();
			// The server receives the player's average word score with the list request.
			jSONObject.SetField("aws", Game.GetAverageWordScore().ToString());
			ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "miniBroadcastGames", "mpgame", jSONObject);
		}
	}

	/// <summary>
	/// Precondition: broadcastGames is non-null. A request goes out only when both the list fetch
	/// and the last status refresh are under 900 s old. Example: a list fetched 1000 s ago sends
	/// nothing. The own broadcast's id is appended so its status is refreshed as well.
	/// </summary>
	public static void RefreshStatusofFetchedBroadcastGames()
	{
		long currentTimestamp = PSUtil.GetCurrentTimestamp();
		if (currentTimestamp - lastListUpdate < 900 && currentTimestamp - lastStatusUpdate < 900)
		{
			List<string> list = new List<string>();
			foreach (BroadcastGameInfo broadcastGame in broadcastGames)
			{
				list.Add(broadcastGame.GameId);
			}
			if (createdBroadcast != null)
			{
				list.Add(createdBroadcast.GameId);
			}
			string data = PSUtil.ConvertStringListToString(list);
			JSONObject jSONObject = new JSONObject();
			jSONObject.SetField("gameIds", data);
			ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "fetchMiniBroadcastGamesStatus", "mpgame", jSONObject);
		}
	}

	/// <summary>
	/// The action name comes from field "a" and the payload from "d". Game data arrives as an
	/// escaped JSON string, and every backslash is stripped before parsing.
	/// </summary>
	public static void responseHandler(string data)
	{
		JSONObject jSONObject = new JSONObject(data);
		string text = jSONObject.GetField("a").str;
		if (text == "miniBroadcastGames")
		{
			JSONObject field = jSONObject.GetField("d");
			string text2 = field.GetField("games").str.Replace("\\", "");
			JSONObject jSONObject2 = new JSONObject(text2);
			// A literal "null" games value leaves the cached list untouched.
			if (jSONObject2.Print() != "null" && broadcastGames != null)
			{
				broadcastGames.Clear();
				foreach (JSONObject item in jSONObject2.list)
				{
					BroadcastGameInfo broadcastGameInfo = new BroadcastGameInfo(item);
					// Drops the user's own broadcast so it never appears among other players'
					// entries.
					if (broadcastGameInfo.PlayerId != UserWrapper.SyncId)
					{
						broadcastGames.Add(broadcastGameInfo);
					}
				}
				broadcastGames.Sort(BroadcastGameInfo.CompareToIncreasing);
				// Forces a full rebuild, records the fetch time, redraws the carousel if visible,
				// and syncs profiles for the new player ids.
				GenerateBroadcastGamesList(force: true);
				lastListUpdate = PSUtil.GetCurrentTimestamp();
				dirtyBit = true;
				CheckAndInitBroadcastCarousel();
				ProfileManager.SyncFullProfiles(true);
			}
			return;
		}
		if (text == "fetchMiniBroadcastGamesStatus")
		{
			JSONObject field2 = jSONObject.GetField("d");
			string text3 = field2.GetField("games").str.Replace("\\", "");
			JSONObject jSONObject3 = new JSONObject(text3);
			// Unlike the list branch, there is no null check on broadcastGames here, so Load must
			// already have run.
			if (jSONObject3.Print() != "null")
			{
				broadcastGames.Clear();
				foreach (JSONObject item2 in jSONObject3.list)
				{
					BroadcastGameInfo broadcastGameInfo2 = new BroadcastGameInfo(item2);
					if (broadcastGameInfo2.PlayerId != UserWrapper.SyncId)
					{
						broadcastGames.Add(broadcastGameInfo2);
					}
				}
				broadcastGames.Sort(BroadcastGameInfo.CompareToIncreasing);
				GenerateBroadcastGamesList(force: true);
				lastStatusUpdate = PSUtil.GetCurrentTimestamp();
				dirtyBit = true;
				CheckAndInitBroadcastCarousel();
				ProfileManager.SyncFullProfiles(true);
			}
			return;
		}
		if (text == "fetchMiniBroadcastGame")
		{
			JSONObject field3 = jSONObject.GetField("d");
			jSONObject = field3.GetField("mpGame");
			string text4 = jSONObject.str.Replace("\\", "");
			jSONObject = new JSONObject(text4);
			MultiPlayerGame multiPlayerGame = new MultiPlayerGame();
			multiPlayerGame.LoadGameObjServer(jSONObject);
			waitingForBroadcastJoinSuccess = false;
			// The callback runs once and is then cleared, so a later fetch does not repeat the
			// start screen or sync.
			if (BroadcastController.onSuccessfullBroadcastGameFetchComplete != null)
			{
				BroadcastController.onSuccessfullBroadcastGameFetchComplete(multiPlayerGame);
				BroadcastController.onSuccessfullBroadcastGameFetchComplete = null;
			}
			if (multiPlayerGame.GameType.Contains("mbna"))
			{
				BroadcastController.instance.SendGameStartTracking(multiPlayerGame);
			}
			if (oppBroadcastInfo != null && !string.IsNullOrEmpty(oppBroadcastInfo.GameId))
			{
				// Adds one to the join count, because this acceptance is one more join of that
				// broadcast.
				string value = (oppBroadcastInfo.GlobalCreatedCount + 1).ToString();
				Track.TrackCounter("game", multiPlayerGame.GameIdForTracking, "accept", oppBroadcastInfo.GameId, value, "broadcast", multiPlayerGame.GetOpponentRefId());
			}
			return;
		}
		if (text == "updateMiniBroadcastData")
		{
			JSONObject field4 = jSONObject.GetField("d");
			jSONObject = field4.GetField("game");
			string text5 = jSONObject.str.Replace("\\", "");
			jSONObject = new JSONObject(text5);
			// The server confirmed the player's own broadcast. Its id and start time are mirrored
			// into Game, the expiry is derived, and a bot reply is scheduled before quest progress
			// is counted.
			createdBroadcast = new BroadcastGameInfo(jSONObject);
			Game.CreatedBroadcastId = createdBroadcast.GameId;
			Game.CreatedBroadcastStartTime = createdBroadcast.StartTime;
			SetBroadcastExpiryTime();
			ScheduleBotMoveForBroadcast();
			Game.UpdateWeeklyQuestTaskProgress(20);
			Game.QuestUpdateInProgress = false;
			DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsCreateMiniGame, 1);
			return;
		}
		if (text == "fetchMiniBroadcastInfoForGameId")
		{
			JSONObject field5 = jSONObject.GetField("d");
			jSONObject = field5.GetField("game");
			string text6 = jSONObject.str.Replace("\\", "");
			jSONObject = new JSONObject(text6);
			// Without an "id" the server has no such broadcast, and the cached createdBroadcast
			// stays as loaded.
			if (jSONObject.HasField("id"))
			{
				createdBroadcast = new BroadcastGameInfo(jSONObject);
				SetBroadcastExpiryTime();
				// Cooldown is based on the broadcast's start time; it may clear createdBroadcast
				// if the cooldown has already passed.
				SetBroadcastCooldownTime(null, fromCreatedBroadcast: true);
			}
		}
	}

	/// <summary>
	/// Fast path: when the list already holds BroadcastListPlayersCount entries plus slot 0 and
	/// force is false, only slot 0 is refreshed. Otherwise the list is rebuilt. Example with a
	/// count of 6 and 10 cached games: the first 4 are taken, one is filtered out, 3 bots fill the
	/// gap, the list is shuffled, and createdBroadcast is inserted at 0, giving 7 entries.
	/// </summary>
	public static List<BroadcastGameInfo> GenerateBroadcastGamesList(bool force = false)
	{
		if (broadcastGames == null)
		{
			broadcastGames = new List<BroadcastGameInfo>();
		}
		if (broadcastGamesToShow == null)
		{
			broadcastGamesToShow = new List<BroadcastGameInfo>();
		}
		if (broadcastGamesToShow.Count == Runtime.BroadcastListPlayersCount + 1 && !force)
		{
			broadcastGamesToShow.RemoveAt(0);
			broadcastGamesToShow.Insert(0, createdBroadcast);
			dirtyBit = false;
			return broadcastGamesToShow;
		}
		broadcastGamesToShow.Clear();
		// Two display slots are reserved for bots when enough real games exist.
		int num = Runtime.BroadcastListPlayersCount - 2;
		if (broadcastGames.Count < num)
		{
			num = broadcastGames.Count;
		}
		int num2 = 0;
		while (broadcastGamesToShow.Count < num && num2 < broadcastGames.Count)
		{
			broadcastGamesToShow.Add(broadcastGames[num2]);
			num2++;
		}
		if (!string.IsNullOrEmpty(UserWrapper.SyncId) && broadcastGamesToShow.Count > 0)
		{
			// The filters below return new lists (except this one, which edits in place), so the
			// field is reassigned each time.
			broadcastGamesToShow = RemoveUserEntryFromList(broadcastGamesToShow);
		}
		if (UIController.instance.mlGameList.Count > 0)
		{
			broadcastGamesToShow = RemoveMpGameEntryFromList(broadcastGamesToShow);
		}
		if (Game.BlockedRefids.Count > 0 || Game.BlockedByRefids.Count > 0)
		{
			broadcastGamesToShow = RemoveBlockedEntriesFromList(broadcastGamesToShow);
		}
		int num3 = Runtime.BroadcastListPlayersCount - broadcastGamesToShow.Count;
		HashSet<int> hashSet = new HashSet<int>();
		// Collects distinct bot indices. The loop ends only if the range can supply as many
		// distinct values as slots remain.
		while (num3 > 0)
		{
			int randomIntInRange = PSUtil.getRandomIntInRange(0, 28);
			bool flag = hashSet.Add(randomIntInRange);
			if (flag)
			{
				num3--;
			}
		}
		foreach (int item in hashSet)
		{
			broadcastGamesToShow.Add(CreateBotBroadcastGameInfo(item));
		}
		// Shuffling happens before slot 0 is inserted, so the own broadcast always stays first.
		PSUtil.Shuffle(broadcastGamesToShow);
		broadcastGamesToShow.Insert(0, createdBroadcast);
		dirtyBit = true;
		return broadcastGamesToShow;
	}

	/// <summary>
	/// Builds a synthetic entry for a bot: refid from the constant table, an id of refid +
	/// "_mbna_nogid_" + timestamp, a random word and score from BROADCAST_MOVES, and a random
	/// self-description. If the bot has no profile data, the JSON stays empty.
	/// </summary>
	public static BroadcastGameInfo CreateBotBroadcastGameInfo(int index = -1)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary = ((index != -1) ? Constants.GET_BROADCAST_BOT_INFO(index) : Constants.GET_BOT_INFO(index));
		string arg = Constants.BROADCAST_MOVES[PSUtil.getRandomIntInRange(0, Constants.BROADCAST_MOVES.Count)];
		JSONObject jSONObject = new JSONObject(arg);
		long currentTimestamp = PSUtil.GetCurrentTimestamp();
		string text = dictionary["refid"] + "_mbna_nogid_" + currentTimestamp;
		string value = currentTimestamp.ToString();
		string text2 = jSONObject.GetField("word").str;
		int num = Convert.ToInt32(jSONObject.GetField("score").str);
		string value2 = BroadcastSayAboutYourselfSection.MESSAGE_LIST[PSUtil.getRandomIntInRange(0, BroadcastSayAboutYourselfSection.MESSAGE_LIST.Length)];
		int value3 = 0;
		string text3 = dictionary["refid"];
		ProfileData profileData = ProfileManager.GetProfileData(text3);
		JSONObject jSONObject2 = new JSONObject();
		if (profileData != null)
		{
			jSONObject2.SetField("id", text);
			jSONObject2.SetField("st", value);
			jSONObject2.SetField("wp", text2);
			jSONObject2.SetField("ws", num);
			jSONObject2.SetField("ut", value2);
			// Join count of 0 keeps a bot entry unexpired by the three-join rule.
			jSONObject2.SetField("cc", value3);
			jSONObject2.SetField("bot", val: true);
			jSONObject2.SetField("pid", text3);
			jSONObject2.SetField("pname", profileData.Name);
			jSONObject2.SetField("pfbid", profileData.FbId);
			jSONObject2.SetField("ppid", profileData.ProfilePicId);
			jSONObject2.SetField("aws", profileData.AvgWordScore);
			// Win rate is rounded to a percentage of wins over decided games. Example: 3 wins and
			// 1 loss gives 75.
			int value4 = Mathf.RoundToInt((float)profileData.WinValue / ((float)profileData.WinValue + (float)profileData.LossValue) * 100f);
			jSONObject2.SetField("wr", value4);
		}
		return new BroadcastGameInfo(jSONObject2);
	}

	/// <summary>
	/// Removes only the first entry with the user's SyncId, editing the passed list in place.
	/// </summary>
	private static List<BroadcastGameInfo> RemoveUserEntryFromList(List<BroadcastGameInfo> broadcastGamesList)
	{
		int count = broadcastGamesList.Count;
		int num = -1;
		for (int i = 0; i < count; i++)
		{
			if (broadcastGamesList[i] != null && UserWrapper.SyncId == broadcastGamesList[i].PlayerId)
			{
				num = i;
				break;
			}
		}
		if (num > -1)
		{
			broadcastGamesList.RemoveAt(num);
		}
		return broadcastGamesList;
	}

	/// <summary>
	/// Hides broadcasts from players the user already has a non-bot "mbna" game with. The result is
	/// a filtered copy; the passed list is unchanged.
	/// </summary>
	private static List<BroadcastGameInfo> RemoveMpGameEntryFromList(List<BroadcastGameInfo> broadcastGamesList)
	{
		int count = UIController.instance.mlGameList.Count;
		MultiPlayerGame multiPlayerGame = null;
		HashSet<string> hashSet = new HashSet<string>();
		for (int i = 0; i < count; i++)
		{
			multiPlayerGame = UIController.instance.mlGameList[i];
			if (multiPlayerGame.GameType.Contains("mbna") && !multiPlayerGame.Bot)
			{
				hashSet.Add(multiPlayerGame.GetOpponentRefId());
			}
		}
		count = broadcastGamesList.Count;
		List<BroadcastGameInfo> list = new List<BroadcastGameInfo>(broadcastGamesList);
		BroadcastGameInfo broadcastGameInfo = null;
		for (int j = 0; j < count; j++)
		{
			broadcastGameInfo = broadcastGamesList[j];
			if (broadcastGameInfo != null && hashSet.Contains(broadcastGameInfo.PlayerId))
			{
				list.Remove(broadcastGameInfo);
			}
		}
		broadcastGamesList = list;
		return broadcastGamesList;
	}

	/// <summary>
	/// Returns a copy without entries for which Game.BlockUserSurfacing is true.
	/// </summary>
	private static List<BroadcastGameInfo> RemoveBlockedEntriesFromList(List<BroadcastGameInfo> broadcastGamesList)
	{
		int count = broadcastGamesList.Count;
		BroadcastGameInfo broadcastGameInfo = null;
		List<BroadcastGameInfo> list = new List<BroadcastGameInfo>(broadcastGamesList);
		for (int i = 0; i < count; i++)
		{
			broadcastGameInfo = broadcastGamesList[i];
			if (broadcastGameInfo != null && Game.BlockUserSurfacing(broadcastGameInfo.PlayerId))
			{
				list.Remove(broadcastGameInfo);
			}
		}
		broadcastGamesList = list;
		return broadcastGamesList;
	}

	/// <summary>
	/// Stores the entry for tracking in the response, then sends a full envelope with d/c/a fields
	/// instead of the short SendRequest overload.
	/// </summary>
	public static void FetchBroadcastGame(BroadcastGameInfo b)
	{
		oppBroadcastInfo = b;
		JSONObject jSONObject = new JSONObject();
		jSONObject = UserWrapper.GetUserInfo(jSONObject);
		jSONObject.SetField("pname", Game.Name);
		jSONObject.SetField("gameId", b.GameId);
		jSONObject.SetField("fbid", UserWrapper.FbId);
		JSONObject jSONObject2 = new JSONObject();
		jSONObject2.AddField("d", jSONObject);
		jSONObject2.AddField("c", "mpgame");
		jSONObject2.AddField("a", "fetchMiniBroadcastGame");
		ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, jSONObject2);
	}

	/// <summary>
	/// Expiry is recomputed from the current StartTime before sending. The reply arrives as
	/// "updateMiniBroadcastData" in responseHandler.
	/// </summary>
	public static void UpdateBroadcastGameData()
	{
		if (createdBroadcast != null)
		{
			SetBroadcastExpiryTime();
			JSONObject jSONObject = createdBroadcast.GetBroadcastGameInfoForServer();
			jSONObject = UserWrapper.GetUserInfo(jSONObject);
			JSONObject jSONObject2 = new JSONObject();
			jSONObject2.AddField("d", jSONObject);
			jSONObject2.AddField("c", "mpgame");
			jSONObject2.AddField("a", "updateMiniBroadcastData");
			ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, jSONObject2);
		}
	}

	/// <summary>
	/// For a real player's broadcast, a completion callback is registered, the game is fetched, and
	/// null is returned because the game arrives asynchronously. For a bot entry, a local game is
	/// built immediately with the broadcast's word already played as the bot's first move.
	/// </summary>
	public static MultiPlayerGame JoinBroadcastGame(BroadcastGameInfo game, bool showGameStartScreen = true)
	{
		MultiPlayerGame multiPlayerGame = null;
		RemoveEntryFromMainBroadcastGamesToShowList(game);
		dirtyBit = true;
		if (!game.BotGame)
		{
			if (showGameStartScreen)
			{
				BroadcastController.onSuccessfullBroadcastGameFetchComplete = (BroadcastController.OnSuccessfullBroadcastGameFetchComplete)Delegate.Combine(BroadcastController.onSuccessfullBroadcastGameFetchComplete, new BroadcastController.OnSuccessfullBroadcastGameFetchComplete(BroadcastController.instance.ShowGameStartScreen));
			}
			else
			{
				BroadcastController.onSuccessfullBroadcastGameFetchComplete = (BroadcastController.OnSuccessfullBroadcastGameFetchComplete)Delegate.Combine(BroadcastController.onSuccessfullBroadcastGameFetchComplete, new BroadcastController.OnSuccessfullBroadcastGameFetchComplete(SyncMpGameToServer));
			}
			FetchBroadcastGame(game);
			broadcastGames.Remove(game);
		}
		else
		{
			ProfileData profileData = ProfileManager.GetProfileData(game.PlayerId);
			if (profileData != null && profileData.RefId == "%BOT%")
			{
				Game.MiniBotGameCreatedCount++;
			}
			multiPlayerGame = new MultiPlayerGame();
			if (profileData != null)
			{
				multiPlayerGame.CreateNewBotGameWithBotStart(profileData.RefId, profileData.FbId, profileData.Name, GRIDTYPE.MINI_9);
			}
			string text = game.WordPlayed.ToUpper();
			bool flag = true;
			// The word goes across the middle first index of GridMatrix. Words of 5 or more
			// letters end at the last column; shorter ones start at the center. Example with
			// GridDim 9: "HELLO" fills 4..8 and "CAT" fills 4..6.
			int num = multiPlayerGame.GridDim / 2;
			int num2 = (text.Length >= 5) ? (multiPlayerGame.GridDim - text.Length) : (multiPlayerGame.GridDim / 2);
			int wordScore = game.WordScore;
			List<int> list = new List<int>();
			foreach (char c in text)
			{
				// Maps 'A'..'Z' to bag indices 0..25, so WordPlayed must be letters only, since it
				// is upper-cased first.
				int num3 = c - 65;
				multiPlayerGame.LetterBag[num3]--;
				multiPlayerGame.GridMatrix[num, num2] = c;
				// Cell id is first index × GridDim + second index. Example: the first letter at
				// [4,4] on a 9 grid gives 40.
				list.Add(num * multiPlayerGame.GridDim + num2);
				if (flag)
				{
					num2++;
				}
				else
				{
					num++;
				}
			}
			// The last cell id is repeated at the end, as PerformBotMoveForBroadcast also does.
			list.Add(list[list.Count - 1]);
			int wordId = WordListManager.GetWordId(text);
			multiPlayerGame.Player1Info["wl"] += wordId;
			multiPlayerGame.Player1Info["sl"] += wordScore;
			multiPlayerGame.Player1Info["sc"] = wordScore.ToString();
			string text2 = WordListManager.GetWordId(text).ToString();
			// The word-info entry has the form wordId$firstCell$direction, with 0 for across and 1
			// for down. Example: id 123 at cell 40 across gives "123$40$0".
			text2 = text2 + "$" + list[0];
			text2 = ((!flag) ? (text2 + "$1") : (text2 + "$0"));
			multiPlayerGame.Player1Info["wi"] += text2;
			multiPlayerGame.NewLetterIds = list.ToArray();
			multiPlayerGame.LastPlayedBy = multiPlayerGame.Player1RefId;
			multiPlayerGame.UpdateLettersList();
			multiPlayerGame.SetUserRack();
			multiPlayerGame.SetOpponentRack();
			multiPlayerGame.UpdateLetterBag();
			// Status 3 with turn count 1 and the bot as LastPlayedBy leaves the joining player to
			// make the next move.
			multiPlayerGame.GameStatus = 3;
			multiPlayerGame.GameType = "mbna";
			multiPlayerGame.TurnCount = 1;
			multiPlayerGame.EncodeGrid();
			Track.TrackCounter("game", multiPlayerGame.GameIdForTracking, "accept", multiPlayerGame.GetOpponentRefId() + "_" + multiPlayerGame.GameType, "1", "broadcast", multiPlayerGame.GetOpponentRefId());
		}
		return multiPlayerGame;
	}

	private static void SyncMpGameToServer(MultiPlayerGame mpGame)
	{
		mpGame.syncToServer();
	}

	/// <summary>
	/// Matches by GameId and removes only the first match. It is a no-op when absent and requires
	/// broadcastGamesToShow to be non-null.
	/// </summary>
	private static void RemoveEntryFromMainBroadcastGamesToShowList(BroadcastGameInfo entry)
	{
		int count = broadcastGamesToShow.Count;
		BroadcastGameInfo broadcastGameInfo = null;
		int num = -1;
		for (int i = 0; i < count; i++)
		{
			broadcastGameInfo = broadcastGamesToShow[i];
			if (broadcastGameInfo != null && broadcastGameInfo.GameId == entry.GameId)
			{
				num = i;
				break;
			}
		}
		if (num != -1)
		{
			broadcastGamesToShow.RemoveAt(num);
		}
	}

	/// <summary>
	/// Only broadcast-initiated games update the created time.
	/// </summary>
	public static void SetBroadcastGameCreatedTime(MultiPlayerGame mpGame)
	{
		if (mpGame.IsBroadcastInitatedGame())
		{
			broadcastGameCreatedTime = mpGame.LastPlayed;
		}
	}

	/// <summary>
	/// Runs only when the player's broadcast-initiated game exists, the player made its last move,
	/// and no notification is already scheduled for it. The bot move is computed now and carried in
	/// the notification payload, which PerformBotMoveForBroadcast later applies.
	/// </summary>
	public static void ScheduleBotMoveForBroadcast()
	{
		if (CreatedBroadcast == null)
		{
			return;
		}
		MultiPlayerGame multiPlayerGame = null;
		List<MultiPlayerGame> mlGameList = UIController.instance.mlGameList;
		for (int i = 0; i < mlGameList.Count; i++)
		{
			if (mlGameList[i].IsBroadcastInitatedGame())
			{
				multiPlayerGame = mlGameList[i];
				break;
			}
		}
		if (multiPlayerGame == null || multiPlayerGame.LastPlayedBy != UserWrapper.SyncId || LocalNotifHandler.instance.CheckIfGameNotifScheduled(multiPlayerGame.GameId))
		{
			return;
		}
		multiPlayerGame.GeneratePossibleMoves(multiPlayerGame.BotRack);
		Move botMove = BotMoveManager.instance.GetBotMove(multiPlayerGame);
		Dictionary<string, string> randomBroadcastBotInfo = UIController.instance.GetRandomBroadcastBotInfo();
		string text = randomBroadcastBotInfo["name"];
		string text2 = randomBroadcastBotInfo["pic"];
		string text3 = randomBroadcastBotInfo["refid"];
		JSONObject jSONObject = botMove.GetJsonObj();
		jSONObject.AddField("gameId", multiPlayerGame.GameId);
		jSONObject.AddField("notifType", "BROADCAST_BOT_MOVE");
		jSONObject.AddField("title", "WordWars");
		jSONObject.AddField("oppName", text);
		jSONObject.AddField("oppRefId", text3);
		jSONObject.AddField("oppFbId", text2);
		jSONObject.AddField("message", Util.getFirstName(text) + " joined your Open challenge!");
		int result = 0;
		// Precondition: CreatedBroadcast.GameId has at least three underscore-separated parts. If
		// the third parses to 1, the delay is 900 s; any other value, or an unparsable part
		// (result 0), keeps 7200 s.
		int.TryParse(CreatedBroadcast.GameId.Split('_')[2], out result);
		TimeSpan timeFromNow = new TimeSpan(0, 0, 7200);
		if (result == 1)
		{
			timeFromNow = new TimeSpan(0, 0, 900);
		}
		// Fb ids shorter than 12 characters are reported and passed unchanged; longer ones lose
		// their first 12 characters.
		if (text2.Length < 12)
		{
			PSUtil.ThrowException("Exception: FbId received for bot is invalid: " + text2);
		}
		else
		{
			text2 = text2.Substring(12);
		}
		LocalNotification.SendNotification(-17, timeFromNow, "WordWars", Util.getFirstName(text) + " joined your Open challenge!", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), true, true, true, text2, jSONObject.Print());
	}

	/// <summary>
	/// Applies a bot move from a notification payload. It works on a clone with a new
	/// "_nogidBotBcast_" id, so the player's broadcast game itself stays as it was.
	/// </summary>
	public static void PerformBotMoveForBroadcast(JSONObject jObj)
	{
		if (createdBroadcast == null)
		{
			return;
		}
		string str = jObj.GetField("gameId").str;
		MultiPlayerGame gameReferenceFromGameId = UIController.instance.GetGameReferenceFromGameId(str);
		if (gameReferenceFromGameId == null || gameReferenceFromGameId.LastPlayedBy != UserWrapper.SyncId)
		{
			return;
		}
		MultiPlayerGame multiPlayerGame = gameReferenceFromGameId.Clone();
		string str2 = jObj.GetField("oppRefId").str;
		multiPlayerGame.Player2RefId = str2;
		multiPlayerGame.Player2Info["nm"] = jObj.GetField("oppName").str;
		multiPlayerGame.Player2Info["fid"] = jObj.GetField("oppFbId").str;
		multiPlayerGame.Player2Info["ver"] = "10";
		multiPlayerGame.Bot = true;
		multiPlayerGame.GameId = UserWrapper.SyncId + "_" + str2 + "_nogidBotBcast_" + PSUtil.GetCurrentTimestamp();
		string text = jObj.GetField("word").str.ToUpper();
		bool isAcross = jObj.GetField("isAcross").b;
		int num2 = (int)jObj.GetField("x").i;
		int num3 = (int)jObj.GetField("y").i;
		int num4 = (int)jObj.GetField("score").i;
		List<int> list = new List<int>();
		for (int i = 0; i < text.Length; i++)
		{
			string value = text[i].ToString();
			// Only empty '?' cells take a letter, using the exact rack letter first and otherwise
			// a joker '*'. Occupied cells are skipped but still advance the position.
			if (multiPlayerGame.GridMatrix[num2, num3] == '?')
			{
				if (multiPlayerGame.BotRack.Contains(value))
				{
					multiPlayerGame.BotRack = multiPlayerGame.BotRack.Remove(multiPlayerGame.BotRack.IndexOf(value), 1);
					multiPlayerGame.UpdateJokerStatus(num2, num3, false);
				}
				else if (multiPlayerGame.BotRack.Contains("*"))
				{
					multiPlayerGame.BotRack = multiPlayerGame.BotRack.Remove(multiPlayerGame.BotRack.IndexOf("*"), 1);
					multiPlayerGame.UpdateJokerStatus(num2, num3, true);
				}
				multiPlayerGame.GridMatrix[num2, num3] = text[i];
				list.Add(num2 * multiPlayerGame.GridDim + num3);
			}
			if (isAcross)
			{
				num3++;
			}
			else
			{
				num2++;
			}
		}
		int num5 = 0;
		int[] letterBag = multiPlayerGame.LetterBag;
		foreach (int num6 in letterBag)
		{
			num5 += num6;
		}
		// Refills the bot rack to 7 by a weighted draw. r is in [0, total), and bag counts are
		// subtracted until r ≤ 0. Example: A=2, B=3, r=3 gives 3-2=1, then 1-3=-2, so B is drawn.
		while (multiPlayerGame.BotRack.Length < 7 && num5 > 0)
		{
			System.Random randomObj = PSUtil.randomObj;
			int num7 = (int)Math.Floor((double)num5 * randomObj.NextDouble());
			char c = 'A';
			int j;
			for (j = 0; j < multiPlayerGame.LetterBag.Length; j++)
			{
				if (multiPlayerGame.LetterBag[j] > 0)
				{
					num7 -= multiPlayerGame.LetterBag[j];
					if (num7 <= 0)
					{
						break;
					}
				}
				// c advances with every bag index, even empty ones, so it stays the letter for
				// index j; indices past 'Z' become the joker '*'.
				c++;
			}
			if (c > 'Z')
			{
				c = '*';
			}
			if (j >= multiPlayerGame.LetterBag.Length)
			{
				PSUtil.ThrowException("Index in Letter bag out of range");
				continue;
			}
			multiPlayerGame.LetterBag[j]--;
			multiPlayerGame.BotRack += c;
			num5--;
		}
		list.Add(list[list.Count - 1]);
		int wordId = WordListManager.GetWordId(text);
		multiPlayerGame.Player2Info["wl"] += wordId;
		multiPlayerGame.Player2Info["sl"] += num4;
		multiPlayerGame.Player2Info["sc"] = num4.ToString();
		string text2 = WordListManager.GetWordId(text).ToString();
		text2 = text2 + "$" + list[0];
		text2 = ((!isAcross) ? (text2 + "$1") : (text2 + "$0"));
		multiPlayerGame.Player2Info["wi"] += text2;
		multiPlayerGame.NewLetterIds = list.ToArray();
		multiPlayerGame.LastPlayedBy = multiPlayerGame.Player2RefId;
		multiPlayerGame.LastPlayed = PSUtil.GetCurrentTimestamp();
		multiPlayerGame.UpdateLettersList();
		multiPlayerGame.GameStatus = 3;
		multiPlayerGame.TurnCount = 2;
		multiPlayerGame.EncodeGrid();
		// The game type carries the own broadcast's id, linking the bot game to that broadcast.
		multiPlayerGame.GameType = createdBroadcast.GameId;
		// The in-play notice is shown only when no fetch completion callback is pending.
		if (BroadcastController.onSuccessfullBroadcastGameFetchComplete == null)
		{
			UIController.instance.ShowInPlayNotif(multiPlayerGame.GetOpponentRefId(), "moveNotif", delegate
			{
				UIController.instance.ContinueGame(multiPlayerGame);
			});
		}
		multiPlayerGame.syncToServer();
	}

	/// <summary>
	/// Precondition: createdBroadcast is non-null. Example: a start of 1000 with an expiry of 24
	/// hours gives 1000 + 86400 = 87400.
	/// </summary>
	public static void SetBroadcastExpiryTime()
	{
		Logger.Log(6, "Setting broadcast time " + createdBroadcast.StartTime + "id" + createdBroadcast.GameId);
		long startTime = createdBroadcast.StartTime;
		broadcastGameExpireTime = startTime + Runtime.BroadcastGameExpiryTime * 3600;
	}

	/// <summary>
	/// Base time is the server time for a broadcast-initiated game when fromCreatedBroadcast is
	/// false, otherwise the own broadcast's start time, otherwise 0. A cooldown already past in
	/// server time drops createdBroadcast; otherwise a cooldown notification is scheduled.
	/// </summary>
	public static void SetBroadcastCooldownTime(MultiPlayerGame mpGame, bool fromCreatedBroadcast = false)
	{
		long num = 0L;
		if (mpGame != null && mpGame.IsBroadcastInitatedGame() && !fromCreatedBroadcast)
		{
			num = Game.ServerTime;
		}
		else if (createdBroadcast != null)
		{
			num = createdBroadcast.StartTime;
		}
		broadcastGameCoolDownTime = num + Runtime.BroadcastGameCooldownTime * 3600;
		if (Game.ServerTime > broadcastGameCoolDownTime)
		{
			createdBroadcast = null;
		}
		else
		{
			LocalNotification.ScheduleBroadcastCooldownNotif();
		}
	}

	public static void FetchBroadcastInfoForGameId(string gameId)
	{
		// Empty ids send nothing, so createdBroadcast stays as loaded.
		if (!string.IsNullOrEmpty(gameId))
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject = UserWrapper.GetUserInfo(jSONObject);
			jSONObject.SetField("gameId", gameId);
			ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "fetchMiniBroadcastInfoForGameId", "mpgame", jSONObject);
		}
	}

	/// <summary>
	/// Drops the local broadcast game and the own broadcast; expiry and cooldown timestamps are
	/// kept.
	/// </summary>
	public static void ResetData()
	{
		if (createdBroadcast != null)
		{
			MultiPlayerGame gameReferenceFromGameId = UIController.instance.GetGameReferenceFromGameId(createdBroadcast.GameId);
			if (gameReferenceFromGameId != null && UIController.instance.mlGameList.Contains(gameReferenceFromGameId))
			{
				UIController.instance.mlGameList.Remove(gameReferenceFromGameId);
			}
		}
		createdBroadcast = null;
		broadcastGameCreatedTime = 0L;
	}

	private static void CheckAndInitBroadcastCarousel()
	{
		// Redraws only on screen 2, and only when the controller and carousel exist; Unity's bool
		// conversion is false for destroyed objects.
		if (Util.CurScreen == 2 && (bool)BroadcastController.instance && (bool)BroadcastController.instance.BroadcastCarousel)
		{
			BroadcastController.instance.BroadcastCarousel.GetComponent<BroadcastCarouselPanel>().Init();
		}
	}

	/// <summary>
	/// Collects distinct, non-empty player ids of cached broadcasts for profile sync. A null list
	/// is only created, so nothing is added on that call.
	/// </summary>
	public static void AddRefidsForProfileSync()
	{
		Logger.Log(15, "ADD method called : BROADCAST");
		if (broadcastGames == null)
		{
			broadcastGames = new List<BroadcastGameInfo>();
			return;
		}
		int count = broadcastGames.Count;
		HashSet<string> hashSet = new HashSet<string>();
		for (int i = 0; i < count; i++)
		{
			string playerId = broadcastGames[i].PlayerId;
			if (!Util.IsStringEmptyOrPresentInHashSet(playerId, hashSet) && !string.IsNullOrEmpty(playerId))
			{
				hashSet.Add(playerId);
			}
		}
		ProfileManager.AddToProfilesToSync(hashSet);
	}
}
