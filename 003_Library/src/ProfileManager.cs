/*
 * Keeps an in-memory map of player and bot profiles keyed by refid, stores it in a local text
 * file, and refreshes it from the game server. Load reads the file once, in either the current
 * "profiles" layout or an older layout made of separate arrays. GetProfileData answers lookups and
 * creates bot profiles on demand; on a miss it returns null and starts a server request. Sync
 * requests are throttled by timestamps. Replies come back through ProfileResponseHandler, which
 * replaces map entries, records sync times and raises the change events. Most mutating methods set
 * dirtyBit so that Save writes only after a change.
 */
using System;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class ProfileManager{

	/// <summary>
	/// The cache that GetProfileData serves, keyed by refid, and the data Save writes out. The
	/// local user's own refid is never served from here, because GetProfileData builds that profile
	/// fresh on each call.
	/// </summary>
	public static Dictionary<string, ProfileData> profileMap = new Dictionary<string, ProfileData>();
	public static bool botStatsUpdated = false;
	public static bool profileDataLoaded = false;
	/// <summary>
	/// Set by methods that change profileMap or sync times. Save returns at once unless it is set,
	/// and clears it after writing.
	/// </summary>
	public static bool dirtyBit = false;

	/// <summary>
	/// Per-refid timestamp of the last server reply that filled the profile. It is saved as "lst"
	/// and compared with PROFILE_SYNC_INTERVAL in IsProfileRecentlySynced.
	/// </summary>
	private static Dictionary<string, long> lastSyncTimeForProfile = new Dictionary<string, long>();
	/// <summary>
	/// Per-refid timestamp of the last request sent. It is not saved, it blocks resends within
	/// PROFILE_REQUEST_RESEND_INTERVAL, and SetLastSyncTimeForProfile clears it.
	/// </summary>
	private static Dictionary<string, long> lastSyncStartTimeForProfile = new Dictionary<string, long>();
	/// <summary>
	/// Throttle for SyncFullProfiles, while lastImpFieldsSyncTime throttles
	/// SyncImportantFieldsForAllProfiles. Both are saved and restored with the profiles.
	/// </summary>
	private static long lastSyncTime = 0;
	private static long lastImpFieldsSyncTime = 0;
	public delegate void singleOnlineStatusDelegate(ProfileData pd);
	/// <summary>
	/// Called with the parsed profile when a getSingleOnlineStatus reply arrives, or with null when
	/// the server marks that reply as an error.
	/// </summary>
	public static singleOnlineStatusDelegate getOnlineSingleStatusCallback;

	/// <summary>
	/// Working set that each SyncFullProfiles run rebuilds: it is cleared, filled through
	/// AddToProfilesToSync, used by CleanupProfiles as the list of profiles to keep, then pruned
	/// before sending.
	/// </summary>
	private static HashSet<string> profilesToSync = new HashSet<string> ();

	public delegate void AddProfiles();

	/// <summary>
	/// SyncFullProfiles invokes this. Its subscribers supply refids through AddToProfilesToSync,
	/// the only public way to add to profilesToSync.
	/// </summary>
	public static AddProfiles addProfiles;

	public static Action OnProfilePicChanged;
	public static Action OnOnlineStatusChanged;

	private const string PROFILE_KEY = "profiles";
	/// <summary>
	/// These three intervals are compared with differences of PSUtil.GetCurrentTimestamp values.
	/// They are the resend block for pending requests, how long a received profile counts as fresh,
	/// and the minimum gap between bulk sync rounds.
	/// </summary>
	private const int PROFILE_REQUEST_RESEND_INTERVAL = 60;
	private const int PROFILE_SYNC_INTERVAL = 43200;
	private const int PROFILE_REQUEST_INTERVAL = 600;
	/// <summary>
	/// IncrementBotStats aims to keep this percentage of multi_bot profiles subscribed, and gives
	/// each new subscription BOT_SUBSCRIPTION_PERIOD days, converted at 86400 per day.
	/// </summary>
	private const int BOT_SUBSCRIBER_PERCENTAGE = 10;
	private const int BOT_SUBSCRIPTION_PERIOD = 30;

	public static void RaiseOnProfilePicChanged()
	{
		if(OnProfilePicChanged != null)
		{
			OnProfilePicChanged();
		}
	}

	public static void RaiseOnOnlineStatusChanged()
	{
		if(OnOnlineStatusChanged != null)
		{
			OnOnlineStatusChanged();
		}
	}

	public static void Save()
	{
		if(!dirtyBit)
			return;
		
		Debug.Log("Saving profiles");
		Dictionary<string, string> saveObj = new Dictionary<string, string> ();
		List<string> pdObj = new List<string> ();
		// Each profile becomes one compressed string, and the strings are joined with "[*]". Load
		// splits on the same separator.
		foreach(string refId in profileMap.Keys)
		{
			pdObj.Add(profileMap[refId].GetCompressedString());
		}
		saveObj.Add (PROFILE_KEY, PSUtil.ConvertStringListToString (pdObj, "[*]"));
		// Stored as key[:]value pairs joined by [*], which Load reads back with
		// ConvertStringToLongValDictionary.
		saveObj.Add ("lst", PSUtil.ConvertAnyDictToString<string, long> (lastSyncTimeForProfile, "[:]", "[*]"));
		saveObj.Add ("ls", lastSyncTime.ToString());
		saveObj.Add ("lis", lastImpFieldsSyncTime.ToString());
		// The file name must match the one Load reads.
		Util.WriteTextToFile("profile_new2.dat", new JSONObject(saveObj).Print(false));

		dirtyBit = false;
	}

	public static void Load()
	{
		// Loading runs only once. profileDataLoaded is set even when the file is missing or
		// parsing throws, so a bad file is not retried and the map keeps whatever was parsed
		// before the exception.
		if(profileDataLoaded)
			return;
		
		string loadedText = Util.LoadTextFromFile("profile_new2.dat", true);
		if(!string.IsNullOrEmpty(loadedText))
		{
			try{
				JSONObject loadObj = new JSONObject(loadedText);
				// A "profiles" field marks the current layout. Otherwise the data is read from the
				// older arrays (arr, randomArr, miniProfArr and an optional lbProfArr), and no
				// sync times are restored.
				if(loadObj.HasField(PROFILE_KEY))
				{
					string profileArr = loadObj.GetField (PROFILE_KEY).str;

					List<string> arr = PSUtil.ConvertStringToStringList(profileArr, "[*]");
					foreach(string pd in arr)
					{
						ProfileData cur = new ProfileData();
						cur.Load(pd);
						// Bot profiles stored with zero wins get their stats seeded again on load.
						if(FriendsDataManager.TypeOfFriend(cur.RefId).Equals("multi_bot"))
						{
							if(cur.WinValue == 0){
								cur.LoadBotStats();
							}
						}
						else if(FriendsDataManager.TypeOfFriend(cur.RefId).Equals("broadcast_bot"))
						{
							if(cur.WinValue == 0){
								cur.LoadBroadcastBotStats();
							}
						}
						// When two entries share a RefId, the later one overwrites the earlier.
						profileMap[cur.RefId] = cur;
					}

					lastSyncTimeForProfile = PSUtil.ConvertStringToLongValDictionary(loadObj.GetField ("lst").str, "[:]", "[*]");
					lastSyncTime = Convert.ToInt64 (loadObj.GetField ("ls").str);
					lastImpFieldsSyncTime = Convert.ToInt64(loadObj.GetField("lis").str);
				}
				else
				{
					// In the older layout, only profiles from "arr" get the multi_bot stat
					// seeding; broadcast bots are not handled here.
					string friendsArr = loadObj.GetField ("arr").str;
					List<string> friendsArrTemp = PSUtil.ConvertStringToStringList (friendsArr, "[*]");
					foreach(string pd in friendsArrTemp)
					{
						ProfileData cur = new ProfileData();
						cur.Load(pd);
						if(FriendsDataManager.TypeOfFriend(cur.RefId).Equals("multi_bot"))
						{
							if(cur.WinValue == 0){
								cur.LoadBotStats();
							}
						}
						profileMap[cur.RefId] = cur;
					}

					string randomArr = loadObj.GetField ("randomArr").str;
					friendsArrTemp = PSUtil.ConvertStringToStringList (randomArr, "[*]");
					foreach(string pd in friendsArrTemp)
					{
						ProfileData cur = new ProfileData();
						cur.Load(pd);
						profileMap[cur.RefId] = cur;
					}

					string miniProfArr = loadObj.GetField ("miniProfArr").str;
					friendsArrTemp = PSUtil.ConvertStringToStringList (miniProfArr, "[*]");
					foreach(string pd in friendsArrTemp)
					{
						ProfileData cur = new ProfileData();
						cur.Load(pd);
						profileMap[cur.RefId] = cur;
					}

					if(loadObj.HasField("lbProfArr"))
					{
						string profileArr = loadObj.GetField ("lbProfArr").str;
						friendsArrTemp = PSUtil.ConvertStringToStringList (profileArr, "[*]");
						foreach(string pd in friendsArrTemp)
						{
							ProfileData cur = new ProfileData();
							cur.Load(pd);
							profileMap[cur.RefId] = cur;
						}
					}
				}
			}catch(Exception e){
				// The exception is logged together with the raw file text and is not rethrown, so
				// loading still counts as done.
				FirebaseCrashlyticsManager.Log("Profile Data Load Exception for Rid : " + UserWrapper.SyncId + " is : " + e.Message + " And Data from local File is: " + loadedText);
			}
		}

		profileDataLoaded = true;
	}

	/// <summary>
	/// Resolution order: the local user's own profile is rebuilt from current game data, then a
	/// cached entry is returned, then a known bot type is created and cached, then
	/// FriendsDataManager is asked. If all of these fail, null is returned and a server request
	/// starts, so the caller must wait for the response events.
	/// </summary>
	public static ProfileData GetProfileData(string refid, bool syncSingleIfDoesNotExist = false)
	{
		if(!profileDataLoaded)
		{
			Load();
		}

		ProfileData pd = null;

		if (refid == UserWrapper.SyncId)
		{
			pd = new ProfileData(refid);
			pd.loadCurrentGameData();
		}
		else{
			if(profileMap.ContainsKey(refid))
			{
				pd = profileMap[refid];
			}
			else
			{
				if(FriendsDataManager.TypeOfFriend(refid).Equals("solo"))
				{
					pd = new ProfileData(refid);
					pd.Name = Constants.GET_BOT_INFO(-1)["name"];
					pd.FbId = Constants.GET_BOT_INFO(-1)["pic"];
					profileMap.Add(refid, pd);
				}
				else if(FriendsDataManager.TypeOfFriend(refid).Equals("solo_series"))
				{
					pd = new ProfileData(refid);
					pd.Name = SoloPlayManager.BotInfo["name"];
					pd.FbId = SoloPlayManager.BotInfo["pic"];
					profileMap.Add(refid, pd);
				}
				else if(FriendsDataManager.TypeOfFriend(refid).Equals("d0_ftue_bot"))
				{
					pd = new ProfileData(refid);
					pd.Name = Constants.GET_D0_FTUE_BOT_INFO["name"];
					pd.FbId = Constants.GET_D0_FTUE_BOT_INFO["pic"];
					profileMap.Add(refid, pd);
				}
				else if(FriendsDataManager.TypeOfFriend(refid).Equals("multi_bot"))
				{
					pd = new ProfileData(refid);
					pd.InitializeBotStats(refid);
					profileMap.Add(refid, pd);
				}
				else if(FriendsDataManager.TypeOfFriend(refid).Equals("broadcast_bot"))
				{
					pd = new ProfileData(refid);
					pd.InitializeBroadcastBotStats(refid);
					profileMap.Add(refid, pd);
				}
			}
		}
		if(pd == null)
		{
            if (!FriendsDataManager.GetPsFriendProfileData(refid, out pd))
            {
                // The flag picks a request for just this refid, blocked while
                // IsProfileRecentlySynced is true, or a full sync. The full sync is throttled by
                // PROFILE_REQUEST_INTERVAL and sends only the refids that addProfiles subscribers
                // supply, which may not include this one.
                if (syncSingleIfDoesNotExist)
                {
                    SendSingleProfileSyncRequest(refid);
                }
                else
                {
                    SyncFullProfiles();
                }
            }
        }

		return pd;
	}

    /// <summary>
    /// Neither calls Load nor creates an entry. It returns true for the local user, for cached
    /// refids, and for refids FriendsDataManager treats as bots even when they are not cached yet.
    /// </summary>
    public static bool CheckIfProfileExists(string refid)
    {
        if (refid == UserWrapper.SyncId)
        {
            return true;
        }
        else
        {
            if (profileMap.ContainsKey(refid))
            {
                return true;
            }
            else
            {
                if(FriendsDataManager.CheckIfFriendBot(refid))
                {
                    return true;
                }
            }
        }

        return false;
    }

	/// <summary>
	/// Advances every cached multi_bot by Game.DaysPassed simulated games, split between wins and
	/// losses by the bot's winPntg. Example: 10 days at winPntg 60 gives 6 wins and 4 losses; with
	/// an existing record of 10 wins and 20 losses, z = 16*100/40 = 40, which is below 55, so the
	/// result becomes 7 wins and 3 losses.
	/// </summary>
	public static void IncrementBotStats()
	{
		int initialDaysPassed = Game.DaysPassed;
		int daysToPass = 0;
		int winValue;
		int lossValue;
		int botCount = 0;
		int botSubCount = 0;
		List<string> rids = new List<string> (profileMap.Keys);
		foreach (string rid in rids) {
			if (FriendsDataManager.TypeOfFriend (rid) == "multi_bot") {
				ProfileData pd = GetProfileData (rid);
				int botNo = Convert.ToInt32 (rid.Split (new char[]{ '_' }) [1]);
				if (botNo > 17)
					botNo--;
				Dictionary<string, string> botInfo = Constants.GET_BOT_INFO (botNo);
				winValue = Convert.ToInt32 (botInfo ["winPntg"]);
				daysToPass = initialDaysPassed * winValue / 100;
				lossValue = initialDaysPassed - daysToPass;
				if (pd != null) {
					// z is the whole-number win percentage after this round. When it falls more
					// than 5 points below the target, one game moves from loss to win, pulling the
					// running ratio toward winPntg.
					int z = (pd.WinValue + daysToPass) * 100 / (pd.WinValue + pd.LossValue + initialDaysPassed);
					if (z < winValue - 5)
					{
						daysToPass++;
						lossValue--;
					}
					pd.WinValue += daysToPass;
					pd.LossValue += lossValue;
					if(pd.TotalTilesUsed == 0)
					{
						pd.TotalTilesUsed = Convert.ToInt32(botInfo["ttu"]);
					}
					int ttu = pd.TotalTilesUsed;
					
					// One random rate is drawn per bot per call and multiplied by the number of
					// days, so the tile count grows by that rate times DaysPassed.
					int p = PSUtil.getRandomIntInRange (120, 200);
					pd.TotalTilesUsed = ttu + initialDaysPassed * p;
					
					pd.QuestsCompleted =  WeeklyQuests.GetAllQuestIdsListTillCurrentQuest(); 
					pd.JoinedOn = Convert.ToInt64 (botInfo ["jo"]);
					pd.CurrentLevel = Convert.ToInt32 (botInfo ["pl"]);
					pd.About = "Hey there! Let's get the battle started!";
                    profileMap[rid] = pd;
					if (Game.ServerTime < pd.SubscriptionEndTime)
					{
						botSubCount++;
					}
					
					botCount++;
				}
			}
		}
		
		
		// Integer division sets the target. For example, 25 bots give 2 subscribers; if 1 is
		// already active, the loop below subscribes one more bot, taking unsubscribed bots in key
		// order.
		int new_bot_subscriber_count = (botCount * BOT_SUBSCRIBER_PERCENTAGE) / 100;
		if(botSubCount < new_bot_subscriber_count)
		{
			new_bot_subscriber_count -= botSubCount;
			foreach (string rid in rids) {
				if (FriendsDataManager.TypeOfFriend (rid) == "multi_bot") {
					ProfileData pd = GetProfileData (rid);
					if (pd != null) {
						if (Game.ServerTime < pd.SubscriptionEndTime)
						{
							continue;
						}
						pd.SubscriptionEndTime = Game.ServerTime + BOT_SUBSCRIPTION_PERIOD * 86400L;
                        profileMap[rid] = pd;
						new_bot_subscriber_count--;
						if(new_bot_subscriber_count <= 0)
						{
							break;
						}
					}
				}
			}
		}
		
		dirtyBit = true;
	}

	/// <summary>
	/// The bot's record is the mirror of the local player's result: a local win counts as a bot
	/// loss, and a local loss or local quit counts as a bot win. Other statuses change no counts
	/// but still set dirtyBit and botStatsUpdated.
	/// </summary>
	public static void CheckAndUpdateBotWinLoss(MultiPlayerGame mpGame)
	{
		string refid = mpGame.GetOpponentRefId ();
		ProfileData pd = GetProfileData (refid);
		if (pd != null) {
			if (UserWrapper.SyncId == mpGame.Player1RefId && (mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER1_WON || mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER1_WON_BY_TIMEOUT)) {
				pd.LossValue++;
			} else if (UserWrapper.SyncId == mpGame.Player2RefId && (mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER2_WON || mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER2_WON_BY_TIMEOUT)) {
				pd.LossValue++;
			} else if (UserWrapper.SyncId == mpGame.Player1RefId && (mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER2_WON || mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER1_QUIT || mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER2_WON_BY_TIMEOUT)) {
				pd.WinValue++;
			} else if (UserWrapper.SyncId == mpGame.Player2RefId && (mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER1_WON || mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER2_QUIT || mpGame.GameStatus == (int)MultiPlayerGame.GAME_STATUS.PLAYER1_WON_BY_TIMEOUT)) {
				pd.WinValue++;
			}
            profileMap[refid] = pd;
		}
		dirtyBit = true;
		botStatsUpdated = true;
	}

	/// <summary>
	/// LastSync only moves forward, and the online-status event fires only when a cached entry
	/// changes. Uncached bots are created without setting dirtyBit, and other uncached refids are
	/// ignored.
	/// </summary>
	public static void UpdateLastSyncForUser(string refId, long lp, bool updateGamePanels = true, string name = "")
	{
		if (!profileDataLoaded)
		{
			Load();
		}

		ProfileData pd = null;

		if(profileMap.ContainsKey(refId))
		{
			pd = profileMap[refId];
			if(lp > pd.LastSync)
			{
				pd.LastSync = lp;

				profileMap[refId] = pd;
				dirtyBit = true;
				RaiseOnOnlineStatusChanged();
			}
		}
		else{
			if(FriendsDataManager.TypeOfFriend(refId).Equals("multi_bot"))
			{
				pd = new ProfileData (refId);
				pd.InitializeBotStats(refId);
				pd.LastSync = lp;
				profileMap.Add(refId, pd);
			}
			else if(FriendsDataManager.TypeOfFriend(refId).Equals("broadcast_bot"))
			{
				pd = new ProfileData (refId);
				pd.InitializeBroadcastBotStats(refId);
				pd.LastSync = lp;
				profileMap.Add(refId, pd);
			}
		}
	}

	/// <summary>
	/// Does nothing for uncached refids. It does not set dirtyBit, so the change reaches the file
	/// only when another change triggers a save.
	/// </summary>
	public static void UpdateFriendType(string refid, FriendType friendType)
	{
		if (profileMap.ContainsKey (refid)) {
			profileMap [refid].FriendType = friendType;
		}
	}

	/// <summary>
	/// Produces comma-separated refid:wins:losses entries in map order, or an empty string when
	/// there are no multi_bot profiles. DecodeDownloadedBotStats reads the same format.
	/// </summary>
	public static string GetBotStatsString()
	{
		string botStatsString = "";
		ProfileData pd;
		foreach(string rid in profileMap.Keys) 
		{
			if(FriendsDataManager.TypeOfFriend(rid).Equals("multi_bot"))
			{
				pd = profileMap[rid];
				if(botStatsString != "")
				{
					botStatsString += ",";
				}
				botStatsString += pd.RefId + ":" + pd.WinValue.ToString() + ":" + pd.LossValue.ToString();
			}
		}
		return botStatsString;
	}

	/// <summary>
	/// Each entry needs three ':' parts. A short or non-numeric entry throws and stops the loop,
	/// leaving earlier entries applied and dirtyBit unset. An empty string splits into one empty
	/// entry and throws at arr[1].
	/// </summary>
	public static void DecodeDownloadedBotStats(string botStatsString)
	{
		string[] botStatsArr = botStatsString.Split(new char[]{','});
		string refId;
		int wins;
		int loss;
		for(int i=0;i<botStatsArr.Length;i++)
		{
			string[] arr = botStatsArr[i].Split(new char[]{':'});
			refId = arr[0];
			wins = Convert.ToInt32(arr[1]);
			loss = Convert.ToInt32(arr[2]);

			if(!profileMap.ContainsKey(refId))
			{
				// Unknown refids are first created as multi bots, then their counts are
				// overwritten below.
				ProfileData tempPd = new ProfileData(refId);
				tempPd.InitializeBotStats(refId);
				profileMap.Add(refId, tempPd);
			}
            ProfileData pd = profileMap[refId];
            pd.WinValue = wins;
			pd.LossValue = loss;
            profileMap[refId] = pd;
		}
		dirtyBit = true;
	}

	/// <summary>
	/// True when the profile was filled within PROFILE_SYNC_INTERVAL, or when a request went out
	/// within PROFILE_REQUEST_RESEND_INTERVAL. The resend check applies only to refids that already
	/// have a sync time, so a refid never synced always returns false.
	/// </summary>
	public static bool IsProfileRecentlySynced(string refId)
	{
		if(lastSyncTimeForProfile != null && lastSyncTimeForProfile.ContainsKey (refId))
		{
			long now = PSUtil.GetCurrentTimestamp ();
			if ((now - lastSyncTimeForProfile [refId]) <= PROFILE_SYNC_INTERVAL)
			{
				return true;
			}
			else if(lastSyncStartTimeForProfile.ContainsKey(refId) && (now - lastSyncStartTimeForProfile[refId]) <= PROFILE_REQUEST_RESEND_INTERVAL)
			{
				Debug.LogError("Recently tried: "+refId);
				return true;
			}
		}
		return false;
	}

	public static void SendSingleProfileSyncRequest(string refId)
	{
		Logger.Log (Logger.ERROR_TAG, "SendSingleProfileSyncRequest called for : " + refId);

		if(!string.IsNullOrEmpty(refId) && !IsProfileRecentlySynced(refId))
		{
			Logger.Log (Logger.ERROR_TAG, "SendSingleProfileSyncRequest : " + refId);

			JSONObject obj = new JSONObject ();
			obj.AddField ("rid", refId);
			JSONObject sendObj = new JSONObject ();
			sendObj.AddField ("d", obj);
			sendObj.AddField ("c", "game");
			sendObj.AddField ("a", "getSingleOnlineStatus");
			ConnectionWrapper conn = ConnectionWrapper.Conn;
			// Recording the start time before sending makes IsProfileRecentlySynced block repeated
			// requests while the reply is pending.
			lastSyncStartTimeForProfile[refId] = PSUtil.GetCurrentTimestamp();
			conn.SendRequest (Constants.GAME_SERVER, sendObj, false);
		}
	}
		
	/// <summary>
	/// Sends refids in comma-joined batches. Because the check is (count + 1) % 20, the first batch
	/// flushes at 19 refids and later ones every 20, and the last element always flushes. Example:
	/// 45 refids go out as 19, 20 and 6.
	/// </summary>
	public static void SendMultipleProfilesSyncRequests(HashSet<string> ridArr)
	{
		string rids = null;
		int count = 0;
		for(int i=0;i<ridArr.Count;i++)
		{
			string key = ridArr.ElementAt(i);
			count++;
			if(rids == null)
			{
				rids = key;
			}
			else
			{
				rids = rids + "," + key;
			}
			lastSyncStartTimeForProfile[key] = PSUtil.GetCurrentTimestamp();
			
			if ((count + 1) % 20 == 0 || i == ridArr.Count - 1)
			{
				if(rids != null)
				{
					JSONObject obj = new JSONObject ();
					obj.SetField ("rids", rids);
					JSONObject sendObj = new JSONObject ();
					sendObj.AddField ("d", obj);
					sendObj.AddField ("c", "game");
					sendObj.AddField ("a", "getOnlineStatus");
					ConnectionWrapper conn = ConnectionWrapper.Conn;
					conn.SendRequest (Constants.GAME_SERVER, sendObj, false);
				}
				Debug.LogWarning("Syncing refids: "+rids);
				rids = null;
			}
		}
	}

	/// <summary>
	/// Stops when the clock is behind the stored time or less than PROFILE_REQUEST_INTERVAL has
	/// passed. Otherwise it sends every non-bot refid in batches of 50; for example, 120 refids go
	/// out as 50, 50 and 20. The new time is not marked dirty, so it is saved with the next change.
	/// </summary>
	public static void SyncImportantFieldsForAllProfiles()
	{
		long currentTimestamp = PSUtil.GetCurrentTimestamp ();
		if(currentTimestamp < lastImpFieldsSyncTime || (currentTimestamp - lastImpFieldsSyncTime) < PROFILE_REQUEST_INTERVAL)
		{
			return;
		}
		
		lastImpFieldsSyncTime = PSUtil.GetCurrentTimestamp ();

		string rids = null;
		int count = 0;
		int totalProfilesToSync = 0;
		foreach (KeyValuePair<string, ProfileData> entry in profileMap) {
			totalProfilesToSync++;
			string key = entry.Key;
			if(!Util.IsBotRefid(key))
			{
				if(rids == null)
				{
					rids = key;
				}
				else
				{
					rids = rids + "," + key;
				}
				count++;
			}
			// count is still 0 before the first non-bot refid, so this check passes with rids null
			// and nothing is sent.
			if (count % 50 == 0 || totalProfilesToSync == profileMap.Count)
			{
				if(rids != null)
				{
					JSONObject obj = new JSONObject ();
					obj.SetField ("rids", rids);
					JSONObject sendObj = new JSONObject ();
					sendObj.AddField ("d", obj);
					sendObj.AddField ("c", "game");
					sendObj.AddField ("a", "getImportantFieldsProfile");
					ConnectionWrapper conn = ConnectionWrapper.Conn;
					conn.SendRequest (Constants.GAME_SERVER, sendObj, false);
				}
				rids = null;
			}
		}
	}

	/// <summary>
	/// The order matters. CleanupProfiles takes the unfiltered set as its list of profiles to keep,
	/// so bots and recently synced profiles that subscribers added stay cached; filtering first
	/// would delete them. With no subscribers the set stays empty and every cached profile is
	/// removed. lastSyncTime is updated even when nothing is sent.
	/// </summary>
	public static void SyncFullProfiles(bool forceSync = false)
	{
		long currentTimestamp = PSUtil.GetCurrentTimestamp ();
		if(!forceSync && (currentTimestamp < lastSyncTime || (currentTimestamp - lastSyncTime) < PROFILE_REQUEST_INTERVAL))
		{
			return;
		}

		lastSyncTime = PSUtil.GetCurrentTimestamp ();

		profilesToSync.Clear();
		if(addProfiles != null)
		{
			Logger.Log(Logger.ERROR_TAG, "Calling all add methods");
			addProfiles();
		}
		Logger.Log(Logger.ERROR_TAG, "Total Profiles in game : " + profilesToSync.Count.ToString());
		CleanupProfiles ();
		FilterProfilesToSync ();

		Logger.Log(Logger.ERROR_TAG, "Profiles to sync count : " + profilesToSync.Count.ToString());

		if (profilesToSync.Count > 0) {
			SendMultipleProfilesSyncRequests(profilesToSync);
		}
	}

	public static void AddToProfilesToSync(HashSet<string> refidsSet)
	{		
		Logger.Log (Logger.ERROR_TAG,"AddToProfilesToSync : " + refidsSet.Count.ToString());
		foreach (string refid in refidsSet) {
			if(!profilesToSync.Contains(refid))
			{
				profilesToSync.Add(refid);
			}
		}
	}

	public static void FilterProfilesToSync()//Remove recently synced profiles and bot profiles from syncing.
	{
		List<string> profilesToRemove = new List<string> ();
		foreach(string refid in profilesToSync)
		{
			if(Util.IsBotRefid(refid) || IsProfileRecentlySynced(refid))
			{
				profilesToRemove.Add(refid);
			}
		}
		foreach(string refid in profilesToRemove)
		{
			profilesToSync.Remove(refid);
		}
	}

    /// <summary>
    /// Drops every cached profile missing from profilesToSync, together with both of its sync
    /// timestamps and its stored images. dirtyBit is not set here.
    /// </summary>
    public static void CleanupProfiles()
    {
        //Remove unnecessary profile data
        List<string> toRemove = new List<string>();
        foreach (KeyValuePair<string, ProfileData> entry in profileMap)
        {
            if (!profilesToSync.Contains(entry.Key))
            {
                toRemove.Add(entry.Key);
            }
        }

        foreach (string key in toRemove)
        {
            profileMap.Remove(key);

            if (lastSyncTimeForProfile.ContainsKey(key))
            {
                lastSyncTimeForProfile.Remove(key);
            }

            if (lastSyncStartTimeForProfile.ContainsKey(key))
            {
                lastSyncStartTimeForProfile.Remove(key);
            }
        }

        LoadImage.instance.CleanupOldProfileImages(toRemove);
    }

	/// <summary>
	/// Dispatches on the "a" field. getOnlineStatus replaces profiles in bulk,
	/// getSingleOnlineStatus replaces one profile and invokes the callback, and
	/// getImportantFieldsProfile updates only LastSync.
	/// </summary>
	public static void ProfileResponseHandler(string data)
	{
		JSONObject obj = new JSONObject (data);
		string req = obj.GetField ("a").str;
		if(req == "getOnlineStatus")
		{
			JSONObject info = obj.GetField("d");
			string gameInfoString = info.GetField("games").str;
			if(string.IsNullOrEmpty(gameInfoString))
				return;
			
			string[] gameInfos = gameInfoString.Split(new char[]{','});
			if(gameInfos.Length == 0)
				return;
			
			bool isProfilePicSynced = false;
			long lastSyncTimestamp = PSUtil.GetCurrentTimestamp ();
			// Each entry has colon-separated fields: refid, lastPlayed, level, name, won, loss,
			// abandon, pic id, gamesAfter, totalTile, subscriptionCount, canSubscribe,
			// questCompleted, diceSkin and subscriptionEndTime. These are followed by optional pp
			// and ppo, clan fields at indices 17 to 21, linked player and dice frame at 22 and 23,
			// and last liked time at 24. Numbers that fail TryParse become 0.
			for(int i=0;i<gameInfos.Length;i++)
			{
				string[] arr = gameInfos[i].Split(new char[]{':'});
				if(arr.Length == 0)
					continue;
				// An entry with too few fields throws inside this block and is passed to
				// PSUtil.ThrowException.
				try{
					ProfileData friendProfile = null;
					string refid = arr[0];
					long lastPlayed;
					long.TryParse(arr[1],out lastPlayed);
					int level;
					int.TryParse(arr[2],out level);
					string name = arr[3];
					int won;
					int.TryParse(arr[4],out won);
					int loss;
					int.TryParse(arr[5],out loss);
					int abandon;
					int.TryParse(arr[6],out abandon);
					string profilePicId = arr[7];
					int gamesAfter;
					int.TryParse(arr[8],out gamesAfter);
					int totalTile;
					int.TryParse(arr[9],out totalTile);
					int subscriptionCount;
					int.TryParse(arr[10],out subscriptionCount);
					int canSubscribe;
					int.TryParse(arr[11],out canSubscribe);
					string questCompleted = arr[12];
					string diceSkin = arr[13];
					int subscriptionEndTime;
					int.TryParse(arr[14],out subscriptionEndTime);

					int subscriptionPercentage = 0;
					if (canSubscribe > 0)
					{
						// For example, 3 subscriptions out of 4 gives 0.75, rounded up to 1, and 0
						// subscriptions gives 0.
						subscriptionPercentage = Mathf.CeilToInt ((float)subscriptionCount / (float)canSubscribe);
					}

					string pp = "";
					int ppo = 0;
					if (arr.Length > 15)
					{
						pp = arr[15];
					}
					if (arr.Length > 16)
					{
						int.TryParse(arr[16], out ppo);
					}
					long clan_id = 0;
					string clan_name = "";
					string clan_tag = "";
					int clan_sh = 0;
					int clan_rank = 0;
					if (arr.Length > 17)
					{
						long.TryParse(arr[17], out clan_id);
						clan_name = arr[18];
						int.TryParse(arr[19],out clan_sh);
						int.TryParse(arr[20],out clan_rank);
						clan_tag = arr[21];
					}
					string linkedplayer = "";
					string diceInFrame = "";
					if (arr.Length > 22)
					{
						linkedplayer = arr[22];
						diceInFrame = arr[23];
					}
					long lastLikedTime = 0;
					if (arr.Length > 24)
					{
						long.TryParse(arr[24], out lastLikedTime);
					}
					friendProfile = ProfileData.consumeServerData(refid, lastPlayed, level, name, won, loss, abandon, profilePicId, subscriptionPercentage, gamesAfter, totalTile, questCompleted, diceSkin, subscriptionEndTime, pp, ppo, clan_id, clan_name, clan_sh, clan_rank, clan_tag, linkedplayer, diceInFrame, lastLikedTime);
					
					// Only profiles already cached can trigger the picture-changed event; new
					// arrivals cannot.
					if(profileMap.ContainsKey(friendProfile.RefId))
					{
						if(profileMap[friendProfile.RefId].ProfilePicId != friendProfile.ProfilePicId)
						{
							isProfilePicSynced = true;
						}
					}
					
					// The cached object is replaced rather than updated, so references held
					// elsewhere to the old ProfileData do not see the new values.
					profileMap[friendProfile.RefId] = friendProfile;
					// Every entry in one reply shares the single timestamp taken before the loop.
					lastSyncTimeForProfile[friendProfile.RefId] = lastSyncTimestamp;
				}catch(Exception e){
					PSUtil.ThrowException(e.Message + " Profile Response : " + gameInfos[i]);
				}
			}
			
			if(isProfilePicSynced)
			{
				RaiseOnProfilePicChanged();
			}
			// Server time comes from the reply's "lst" field.
			Game.ServerTime = Convert.ToInt32 (info.GetField("lst").str);

			dirtyBit = true;
		}
		else if(req == "getSingleOnlineStatus")
		{
			JSONObject jObj = obj.GetField ("d");
			// An error reply passes null to the callback and returns before any state changes and
			// before the online-status event.
			if (jObj.HasField ("m") && jObj.GetField ("m").str == "error") {
				if(getOnlineSingleStatusCallback != null)
				{
					getOnlineSingleStatusCallback (null);
				}
				
				return;
			}

			string gameInfoString = jObj.GetField("game").str;
			
			string[] gameInfos = gameInfoString.Split(new char[]{':'});
			if(gameInfos.Length == 0)
				return;
			// Unlike the bulk path, this uses Convert, so any malformed numeric field throws;
			// nothing is stored and the callback is not invoked.
			try{
				string refid = gameInfos[0];
				long lastPlayed = Convert.ToInt64(gameInfos[1]);
				int level = Convert.ToInt32(gameInfos[2]);
				string name = gameInfos[3];
				int won = Convert.ToInt32(gameInfos[4]);
				int loss = Convert.ToInt32(gameInfos[5]);
				int abandon = Convert.ToInt32(gameInfos[6]);
				string profilePicId = gameInfos[7];
				int gamesAfter = Convert.ToInt32(gameInfos[8]);
				int totalTile = Convert.ToInt32(gameInfos[9]);
				int subscriptionCount = Convert.ToInt32(gameInfos[10]);
				int canSubscribe = Convert.ToInt32(gameInfos[11]);
				string questCompleted = gameInfos[12];
				string diceSkin = gameInfos[13];
				int subscriptionEndTime = Convert.ToInt32(gameInfos[14]);

				int subscriptionPercentage = 0;
				if (canSubscribe > 0)
				{
					subscriptionPercentage = Mathf.CeilToInt ((float)subscriptionCount / (float)canSubscribe);
				}
								   				
				string pp = "";
				int ppo = 0;
				if (gameInfos.Length > 15)
				{
					pp = gameInfos[15];
				}
				if (gameInfos.Length > 16)
				{
					int.TryParse(gameInfos[16], out ppo);
				}

				long clan_id = 0;
				string clan_name = "";
				string clan_tag = "";
				int clan_sh = 0;
				int clan_rank = 0;
				if (gameInfos.Length > 17)
				{
					long.TryParse(gameInfos[17], out clan_id);
					clan_name = gameInfos[18];
					int.TryParse(gameInfos[19],out clan_sh);
					int.TryParse(gameInfos[20],out clan_rank);
					clan_tag = gameInfos[21];
				}
				string linkedplayer = "";
				string diceInFrame = "";
				if (gameInfos.Length > 22)
				{
					linkedplayer = gameInfos[22];
					diceInFrame = gameInfos[23];
				}
				long lastLikedTime = 0;
				if (gameInfos.Length > 24)
				{
					long.TryParse(gameInfos[24], out lastLikedTime);
				}
				ProfileData friendProfile = ProfileData.consumeServerData(refid, lastPlayed, level, name, won, loss, abandon, profilePicId, subscriptionPercentage, gamesAfter, totalTile, questCompleted, diceSkin, subscriptionEndTime, pp, ppo, clan_id, clan_name, clan_sh, clan_rank, clan_tag, linkedplayer, diceInFrame, lastLikedTime);
				
				profileMap[friendProfile.RefId] = friendProfile;
				lastSyncTimeForProfile[friendProfile.RefId] = PSUtil.GetCurrentTimestamp ();
				dirtyBit = true;
				if(getOnlineSingleStatusCallback != null)
				{
					getOnlineSingleStatusCallback (friendProfile);
				}
			}catch(Exception e){
				PSUtil.ThrowException(e.Message + " " + e.StackTrace);
			}
		}
		else if(req == "getImportantFieldsProfile")
		{
			JSONObject info = obj.GetField("d");
			// Entries are refid:lastSync pairs. Unknown refids are ignored, and
			// lastSyncTimeForProfile is not touched.
			string profileObjects = info.GetField(PROFILE_KEY).str;

			if(string.IsNullOrEmpty(profileObjects))
				return;

			string[] profileDataArr = profileObjects.Split(new char[]{','});

			for(int i=0;i<profileDataArr.Length;i++)
			{
				string[] profileObj = profileDataArr[i].Split(new char[]{':'});
				
				if(profileObj.Length > 1)
				{
					try{
						string rid = profileObj[0];
						
						if(profileMap.ContainsKey(rid))
						{
							profileMap[rid].LastSync = Convert.ToInt64(profileObj[1]);
						}
					}catch(Exception e){
						PSUtil.ThrowException(e.Message + " " + e.StackTrace);
					}
				}
			}

			dirtyBit = true;
		}
		// Raised after every handled reply, including unrecognised actions, but not after the
		// early returns above.
		RaiseOnOnlineStatusChanged();
	}

	/// <summary>
	/// Records the sync time only for cached refids, but always clears the pending start time,
	/// which lifts the resend block.
	/// </summary>
	public static void SetLastSyncTimeForProfile(string refid, long time)
	{
		if(profileMap.ContainsKey(refid))
		{
			lastSyncTimeForProfile[refid] = time;
		}

		if(lastSyncStartTimeForProfile.ContainsKey(refid))
		{
			lastSyncStartTimeForProfile.Remove(refid);
		}
	}
}
