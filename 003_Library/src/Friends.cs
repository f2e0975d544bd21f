/*
 * Keeps the player's friend lists in static state: Facebook friends fetched page by page through
 * the Facebook SDK, the game server's friend list, suggested and mutual friends, and opponents met
 * in multiplayer games. SyncFriendLists starts a round. It asks for mutual friends, may refresh
 * the Facebook token and stop, and then either pages /me/friends through FriendListCallback or
 * goes straight to syncPsFriends. Server replies come back through respHandler, which parses each
 * action, matches Facebook friends to server entries, requests profiles and raises
 * FriendsSyncComplete or MutualFriendComplete. Timestamp fields limit how often each request is
 * sent, and dirtyBit tells Save when to rewrite the JSON file that load reads back once per run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

public static class Friends
{
    public const string FILENAME = "friends.dat";  
    public const string FILENAME2 = "friends_new.dat";
    public const string FILENAME3 = "friends_2.dat";
	/// <summary>
	/// Snapshot of the invitable list taken when a sync starts; FriendInviteListCallBack puts it
	/// back as the live list when the Facebook call fails.
	/// </summary>
	public static List<Friend2> oldInvitableFriends = new List<Friend2>();
    public static List<Friend2> invitableFriends = new List<Friend2>();
     
    public static List<Friend2> psFriends = new List<Friend2>();
	public static List<Friend2> playingFriends = new List<Friend2>();
	/// <summary>
	/// Snapshot of playingFriends taken at the start of SyncFriendLists. It is restored on a
	/// Facebook error, and Save writes it instead of the live list while the live list is shorter.
	/// </summary>
	private static List<Friend2> oldPlayingFriends = new List<Friend2>();
	public static List<Friend2> psSuggestedFriends = new List<Friend2>();
    public static List<MutualFriend> psMutualFriends = new List<MutualFriend>();
    /// <summary>
    /// RefIds of mutual friends. Reset does not clear it, the mutualFriend reply appends to it
    /// without a duplicate check, and load adds to it with one; the reply handler copies it into a
    /// HashSet before requesting profiles.
    /// </summary>
    public static List<string> mutualFriendSet = new List<string>();
    /// <summary>
    /// Keyed by opponent refId. mapPlayingAndPSFriends removes an entry once that refId is matched
    /// to a Facebook friend, so a player is not kept in both collections.
    /// </summary>
    public static Dictionary<string,Friend2> inGameFriends = new Dictionary<string, Friend2>();

    /// <summary>
    /// Maps a Friend2 key to a timestamp value. FriendInviteListCallBack adds entries with 0. Save
    /// stores an empty string under its key, so a later load rebuilds an empty table.
    /// </summary>
    public static System.Collections.Hashtable invitableTsList = new Hashtable();

    /// <summary>
    /// -1 until the first status request; checkAndSyncPSFriendsStatus compares the current time
    /// against it.
    /// </summary>
    public static long lastFBPlayingStatusSync = -1;

    private static long lastSync = 0;

	private static long lastSyncPSSuggested = 0;
    private static long fbFriendLastSync = 0;
    private static long lastSyncMutual = 0;
    private static long lastPlayingFriend = 0;
    /// <summary>
    /// True only while load runs; SyncFriendLists returns early while it is set.
    /// </summary>
    private static bool localLoadInProgress = false;
    /// <summary>
    /// Set once, on the first SyncFriendLists call with a Facebook login. Reset leaves it set, so
    /// the token refresh happens once per process.
    /// </summary>
    private static bool isTokenRefreshed = false;
    public static List<MutualFriend> localMutualFriends = new List<MutualFriend>();
    /// <summary>
    /// RefIds sent in the latest mutual-friend request. The reply handler skips returned entries
    /// whose own refId is in this set, so suggested friends and opponents are not also listed as
    /// mutual friends.
    /// </summary>
    private static HashSet<string> mutualRidSet = new HashSet<string>();

    public delegate void voidFunction();

	public static event voidFunction MutualFriendComplete;
	public static event voidFunction FriendsSyncComplete;
     
    /// <summary>
    /// Marks an outstanding sync round. It is cleared by the "sync" reply, by syncPsFriends when
    /// there is no Facebook id, or by SyncFriendLists once the sync interval has passed.
    /// </summary>
    public static bool friendsSyncInProgess = false;

    /// <summary>
    /// Caches filled lazily by getTokenForNonAppFriend and keyed by friend name. Reset does not
    /// clear this cache or the next one.
    /// </summary>
    private static Dictionary<string, string> nameToToken = new Dictionary<string, string>();
    private static Dictionary<string, string> tokenToUrl = new Dictionary<string, string>();

    /// <summary>
    /// Set to true each time the mutual-friend step finishes or is skipped, so code polling it can
    /// go on.
    /// </summary>
    public static bool mutualFriendCallback = false;

    /// <summary>
    /// Starts true so that the first Save writes the file.
    /// </summary>
    private static bool dirtyBit = true;

    /// <summary>
    /// Lets load run once per process; Reset does not clear it.
    /// </summary>
    private static bool dataLoaded = false;

    /// <summary>
    /// Built on the first typeOfFriend call from the psFriends of that moment and not rebuilt
    /// afterwards.
    /// </summary>
    private static Dictionary<string, bool> psFriendRefIdMap = null;

    /// <summary>
    /// Empties the lists and zeroes the timers so the next calls send their requests again.
    /// dataLoaded, isTokenRefreshed, mutualFriendSet, the name caches, psFriendRefIdMap and
    /// dirtyBit keep their values.
    /// </summary>
    public static void Reset()
	{
        oldInvitableFriends.Clear();
        invitableFriends.Clear();
        psFriends.Clear();
		playingFriends.Clear();
		oldPlayingFriends.Clear();
		psSuggestedFriends.Clear();
        psMutualFriends.Clear();
        inGameFriends.Clear();
        invitableTsList.Clear();

        lastFBPlayingStatusSync = -1;
		lastSync = 0;
		lastSyncPSSuggested = 0;
        fbFriendLastSync = 0;
        lastSyncMutual = 0;
        lastPlayingFriend = 0;
        localLoadInProgress = false;
	}
	
	public static void syncPsFriends(bool force = false)
	{
        // SyncFriendLists may already have set the in-progress flag, so it is cleared here;
        // otherwise no reply would arrive to clear it.
        if (string.IsNullOrEmpty(User.FbId)) {
			friendsSyncInProgess = false;
			Debug.LogWarning("Not syncing ps friends since fb not loggeed in/no facebook information. Only syncing mutual friends");
			return;
		}

        var json = new JSONObject();
		json.AddField("refId", User.RefId);
		json.AddField("fbAccessToken", User.FbAccessToken);
		// bool.ToString sends "True" or "False" as text.
		json.AddField("force",force.ToString());
		
        ConnectionWrapper.Conn.SendRequest(Constants.Setting("FRIENDS_SYNC_SERVER", "https://api.example:9001/rest"), "sync2", "psfriends", json);
	}
	
	public static void GetPSSuggestedFriends()
	{
		// Returns if the throttle check on lastSyncPSSuggested fails; that timestamp is set when
		// the getPSSF reply arrives.
		if(!Util.passesBasicSyncChecks(lastSyncPSSuggested,100)){
			return;
		}

		// Joins the server friends' refIds with commas, for example R1 and R2 give "R1,R2".
		string rids = "";
		
		foreach (Friend2 friend2 in psFriends) 
		{
			if(rids == ""){
				rids = friend2.RefId;
			}else{
				rids = rids + "," + friend2.RefId;
			}
		}
		
		// With no server friends there is nothing to ask about, so no request is sent.
		if(rids == ""){
			return;
		}
		
		var json = new JSONObject();
		json.AddField("rids",rids);

		// Envelope: "d" holds the payload and "c"/"a" name the call. The reply's "a" value is what
		// respHandler switches on.
		var msg = new JSONObject();
		msg.AddField("d", json);
		msg.AddField("c", "friend");
		msg.AddField("a", "getPSSF");

        ConnectionWrapper.Conn.SendRequest(Constants.Setting("API_SERVER", "https://api.example:13010/rest"), msg);
	}

    public static void GetMutualFriends()
    {
        // The callback flag is set even when the request is throttled, so callers waiting on it
        // are released.
        if (!Util.passesBasicSyncChecks(lastSyncMutual, 600)) {
            mutualFriendCallback = true;
            return;
        }

        string rids = "";
        // RefIds are de-duplicated across both sources. For example, suggested R1,R2 and in-game
        // R2,R3 give "R1,R2,R3". The set is kept afterwards so the reply can be filtered.
        mutualRidSet.Clear();

        foreach (Friend2 friend2 in psSuggestedFriends) {
            if (mutualRidSet.Contains(friend2.RefId)) {
                continue;
            }
            mutualRidSet.Add(friend2.RefId);
            if (rids == "") {
                rids = friend2.RefId;
            } else {
                rids = rids + "," + friend2.RefId;
            }
        }

        foreach (string refId in inGameFriends.Keys) {
            if (mutualRidSet.Contains(refId)) {
                continue;
            }
            mutualRidSet.Add(refId);
            if(rids == "") {
                rids = refId;
            }else {
                rids = rids + "," + refId;
            }
        }

        // Nothing to ask about: the step counts as finished without a request.
        if(rids == ""){
        	mutualFriendCallback = true;
        	return;
        }

        var json = new JSONObject();
        json.AddField("rids",rids);

        var msg = new JSONObject();
		msg.AddField("d", json);
		msg.AddField("c", "friend");
		msg.AddField("a", "mutualFriend");

        ConnectionWrapper.Conn.SendRequest(Constants.Setting("API_SERVER", "https://api.example:13010/rest"), msg);
    }

    public static void updateInGamePlayingFriend(MultiPlayerGame mpGame)
    {
        // Bot games and games with fewer than two turns are not recorded.
        if (mpGame.Bot || mpGame.TurnCount < 2) {
            return;
        }

        var opponentInfo = mpGame.GetOpponentInfo();
        var opponentRefId = mpGame.GetOpponentRefId();
        bool externGame = false;
        // Every matching Facebook friend gets the later lastPlayed. Such opponents are not added
        // to inGameFriends.
        foreach (Friend2 fr in playingFriends) {
            if (fr.RefId == opponentRefId) {
                if (fr.lastPlayed < mpGame.LastPlayed) {
                    fr.lastPlayed = mpGame.LastPlayed;
                }
                externGame = true;
            }
        } 
       if (externGame) {
            return;
        }
        if (inGameFriends.ContainsKey (opponentRefId)) {
            var friendCurrent = inGameFriends[opponentRefId];
            // Only a strictly newer stored entry wins, so an equal timestamp still replaces the
            // entry.
            if (friendCurrent.lastPlayed > mpGame.LastPlayed) {
                return;
            }
        }
        Friend2 newFriend =  new Friend2("", "", "", "");
        newFriend.RefId = opponentRefId;
        // Name and Facebook id come from the opponent info under the keys "nm" and "fid".
        newFriend.Name = opponentInfo["nm"];
        newFriend.FbId = opponentInfo["fid"];
        newFriend.lastPlayed = mpGame.LastPlayed;
        // Dictionary.Add throws on an existing key, so the old entry is removed first.
        if (inGameFriends.ContainsKey(opponentRefId)) {
            inGameFriends.Remove(opponentRefId);
        }    
        if (mpGame.TurnCount >= 2) {
            inGameFriends.Add (opponentRefId, newFriend);
            ProfileManager.UpdateFriendType(newFriend.RefId, FriendType.InGameFriend);
        }
        dirtyBit = true;
    }

    //MARK: sync FB and PS and build friend lists
    public static void SyncFriendLists(bool force = false)
	{
        // Runs before every other check and is throttled only by its own timer, so mutual friends
        // are requested even without Facebook.
        GetMutualFriends();
        if (string.Empty == User.FbId || localLoadInProgress) {
            return;
        }

        //refresh fb token before syncing
        if (!isTokenRefreshed && Util.IsFbLoggedIn()) {
            isTokenRefreshed = true;
            FaceBookInitializer.instance.RefreshAccessToken();
            return;
        }

        // Once the interval has passed, a leftover in-progress flag is cleared so an unanswered
        // round cannot block syncing for good.
        bool forwardSync = Util.passesBasicSyncChecks(fbFriendLastSync, 600);
        if (forwardSync && friendsSyncInProgess) {
            friendsSyncInProgess = false;
        }

        // An empty Facebook or server list forces a sync whatever the timer says.
        if (playingFriends.Count == 0 || psFriends.Count == 0) {
            force = true;
        }

        if (!forwardSync && !force) {
            return;
        }

        // A round still in progress blocks even a forced sync.
        if (friendsSyncInProgess) {
			return;
		}

        fbFriendLastSync = Util.GetCurrentTimestamp ();
		// The old lists are kept by reference and fresh lists are started. The paging callbacks
		// append to the new lists, and error paths swap the old ones back in.
		oldPlayingFriends = playingFriends;
        playingFriends = new List<Friend2>();

        oldInvitableFriends = invitableFriends;
        invitableFriends = new List<Friend2>();

		friendsSyncInProgess = true;

        // Without an initialised SDK and login, only the server list is requested and
        // playingFriends stays empty.
        if (FB.IsInitialized && Util.IsFbLoggedIn()) {
            GetPlayingFriends();
            GetInvitableFriends();
        } else {
			syncPsFriends();
        }
	}

    private static void GetPlayingFriends()
	{
        string query = "/me/friends";
        // Requests the first page; FriendListCallback follows the paging cursor for the rest.
        FB.API(query, HttpMethod.GET, FriendListCallback);
    }

   private static void FriendListCallback(IResult result)
   {

		if (result.Error != null) 
        {
            // On failure the previous list comes back and the server sync runs anyway, with force
            // set.
            playingFriends = oldPlayingFriends;
			syncPsFriends(true);
        }
        else 
        { 
            JSONObject data = new JSONObject(result.RawResult,JSONObject.AbsType.NONE,false,false);
            // With an empty data array neither branch below runs, so no server sync is requested
            // and the in-progress flag stays set until the interval check in SyncFriendLists
            // clears it.
            if(data.GetField("data").list.Count>0)
            {
                JSONObject cursor = data.GetField("paging");

                foreach (JSONObject jso in data.GetField("data").list)
                {
					// Only name and Facebook id are set here; mapPlayingAndPSFriends later fills
					// in RefId for entries where it is empty.
					Friend2 fr = new Friend2("", "", "", "");
                    fr.Name = jso.GetField("name").str;
                    fr.FbId = jso.GetField("id").str;
                    playingFriends.Add(fr);
                }
                //next calllback
                if(cursor != null && cursor.HasField("next"))
                {
                    // Each page asks for the next one with the "after" cursor and the same
                    // callback, so all pages are appended to the same list in order.
                    string next = cursor.GetField("cursors").GetField("after").str;
                    string query = "/me/friends?access_Token="+User.FbAccessToken+"pretty=0&limit=25&after="+next;
                    FB.API(query, HttpMethod.GET, FriendListCallback);
                }
                else
                {
					// Last page reached: the user category is set, the server list is fetched with
					// force set, and the state is marked for saving.
					User.SetUserCategory();
					syncPsFriends(true);
                    dirtyBit = true;
                }
            }
          }                  
    }

    //NO LONGER SUPPORTED- PLAYER SHOUD NOT BE ABLE TO INVITE ANYBODY FROM FB
    private static void GetInvitableFriends()
    {

    }

    public static string getTokenForNonAppFriend(string token_name)
    {
        // Returns null whenever the invitable list is empty, even if the cache holds the name.
        if (invitableFriends.Count == 0) return null;
        string token = null;
        if (nameToToken.ContainsKey(token_name))
        {
            return nameToToken[token_name];
        }
        // Scans from the start, caching every name it passes until it finds a match; the first
        // token seen for a name is kept. With A,B,C, looking up B caches A and B, and a later
        // lookup of C scans again.
        foreach (Friend2 friend in invitableFriends)
        {
            string tmp_token = friend.Token ;
            if (!nameToToken.ContainsKey(friend.Name))
            {
                nameToToken.Add(friend.Name, tmp_token);
            }
            if (friend.Name.Equals(token_name))
            {
                token = tmp_token;          
                break;
            }
        }

        return token;

    }

    public static string getImageUrlForNonAppFriend(string name,string token_name)
    {
        if (invitableFriends.Count == 0) return null;
        string url = null;
        // The cache is keyed by friend name and is looked up with token_name.
        if (tokenToUrl.ContainsKey(token_name))
        {
            return tokenToUrl[token_name];
        }
        foreach (Friend2 friend in invitableFriends)
        {
            string temp_url = friend.Url;
            // Removes backslashes, so escaped slashes written as \/ become /.
            temp_url = temp_url.Replace("\\", "");
            if (!tokenToUrl.ContainsKey(friend.Name))
            {
                tokenToUrl.Add(friend.Name, temp_url);
            }
            if (friend.Name.Equals(token_name))
            {
                url = temp_url;                
                break;
            }
        }

        return url;
    }


    private static void FriendInviteListCallBack(IResult result)
    {
        // A null or empty error string both count as success.
        if (result.Error == null || result.Error == "")
        {
            JSONObject data = new JSONObject(result.RawResult, JSONObject.AbsType.NONE, false, false);
            if (data.GetField("data").list.Count > 0)
            {
                JSONObject cursor = data.GetField("paging");
                List<JSONObject> results = data.GetField("data").list;
                foreach (JSONObject jso in results)
                {
					Friend2 fr = new Friend2("", "", "", "");
                    fr.Name = jso.GetField("name").str;
                    fr.Url = jso.GetField("picture").GetField("data").GetField("url").str;
                    fr.Token = jso.GetField("id").str;
                    // List.Contains compares with Friend2's equality, so repeats across pages are
                    // added once.
                    if (!invitableFriends.Contains(fr))
                    {
                        invitableFriends.Add(fr);
                        invitableTsList.Add(fr, 0);
                    }
                }
                //next calllback
                if (cursor != null && cursor.HasField("next"))
                {
                    string next = cursor.GetField("cursors").GetField("after").str;
                    string query = "/me/invitable_friends?fields=picture.width(200).height(200),first_name,id,name&access_Token=" + User.FbAccessToken + "pretty=0&limit=25&after=" + next;
                    FB.API(query, HttpMethod.GET, FriendInviteListCallBack);
                }
                else
                {
                    dirtyBit = true;
                }
            }
        } else {
            // On failure the snapshot taken when the sync started comes back.
            invitableFriends = oldInvitableFriends;
        }
    }


    public static void respHandler(string data) {
        JSONObject j = new JSONObject(data,JSONObject.AbsType.NONE,false,false);
		// The "a" field picks the branch; an action matching no branch is ignored.
		string action = j.GetField("a").str;

		if (action == "sync") {
			JSONObject resp = j.GetField("d");
			// "psfriends" holds JSON as a string; backslash escapes are removed before it is
			// parsed again.
			string res = resp.GetField("psfriends").str;
			res = res.Replace("\\","");

			j = new JSONObject(res,JSONObject.AbsType.NONE,false,false);
			string psFriendSting = j.GetField("Friends").str;

			if (psFriendSting != "") {
				// The server list looks like "name,refId,fbId;name,refId,fbId". Entries with fewer
				// than three comma-separated parts are skipped. psFriends is cleared first, then
				// the entries are appended to it.
				string[] friend_list = psFriendSting.Split (';');
                string[] details;
				Friend2 f;

				psFriends.Clear();
				foreach (string friend in friend_list) {
					details = friend.Split(',');
					if(details.Length > 2)
					{
                        f = new Friend2 ("", "", "", "");
						f.Name = details[0];
						f.RefId = details[1];
						f.FbId = details[2];
						psFriends.Add(f);
					}
				}
                
                // After psFriends is rebuilt, the Facebook friends are matched to server refIds.
                lastSync = Util.GetCurrentTimestamp ();
                mapPlayingAndPSFriends();

                // The refIds are de-duplicated before the profile requests are sent.
                HashSet<string> refidSet = new HashSet<string>();
                foreach (var fr in psFriends) {
                    if (!refidSet.Contains(fr.RefId)) {
                        refidSet.Add (fr.RefId);
                    }
                }
                if (refidSet.Count > 0) {
                    ProfileManager.SendMultipleProfilesSyncRequests(refidSet);
                    ProfileManager.SyncFullProfiles(true);
                }

                Game.NotifyPlayingFriends(playingFriends);
                // Player status is requested at most once per the interval checked in
                // checkAndSyncPSFriendsStatus.
                checkAndSyncPSFriendsStatus();

                dirtyBit = true;
			}
			// Runs for an empty list too, so listeners hear of every "sync" reply.
			friendsSyncInProgess = false;
			if (FriendsSyncComplete != null) {
				FriendsSyncComplete();
			}
		}
		else if (action == "getPSSF"){
			JSONObject resp = j.GetField("d");
			// Comma-separated refIds. Suggestions keep only refIds that are also in psFriends, in
			// psFriends order: with psFriends R1,R2,R3 and reply "R3,R1,R9", the result is R1,R3.
			string data2 = resp.GetField("data").str;

			// The data is only used when it is not empty, so an empty reply
			// leaves the current suggestions in place.
			if(!string.IsNullOrEmpty(data2))
			{				
				string[] rids = data2.Split(',');
                HashSet<string> ridMap = new HashSet<string>();
                foreach (string s in rids) {
                    ridMap.Add(s);
                }

                psSuggestedFriends.Clear();
				foreach (Friend2 fr in psFriends) {
                    if (ridMap.Contains(fr.RefId)) {
                        psSuggestedFriends.Add(fr);
                    }
				}
			}
            // The timestamp is updated even for an empty reply, which restarts the throttle.
            lastSyncPSSuggested = Util.GetCurrentTimestamp ();
            dirtyBit = true;
		}
        else if(action == "mutualFriend")
        {
            mutualFriendCallback = true;
            JSONObject resp = j.GetField("d");
            // Entries are "refId:name:fbId:mutualRefId"; for example "R5:N5:F5:R1" records R5 as
            // known through R1. Entries with fewer than four parts are skipped.
            string data2 = resp.GetField("data").str;

            if(!string.IsNullOrEmpty(data2))
            {               
                string[] mut_friends = data2.Split(',');
                string[] details;
                MutualFriend mf;
                // The old list is cleared only when the reply carries data.
                psMutualFriends.Clear();
                foreach (string friend in mut_friends) {
                    details = friend.Split(':');
                    if (mutualRidSet.Contains(details[0])) {
                        continue;
                    }

                    if (details.Length > 3) {
                        mf = new MutualFriend();
                        mf.MutualRefId = details[3];
                        mf.RefId = details[0];
                        mf.Name = details[1];
                        mf.FbId = details[2];
                        psMutualFriends.Add(mf);
                        mutualFriendSet.Add(mf.RefId);
                    }
                }
            }
            // Profiles are requested for every refId collected in mutualFriendSet so far, not only
            // for those in this reply.
            HashSet<string> refidSet = new HashSet<string>();
            foreach (var fr in mutualFriendSet) {
                if (!refidSet.Contains(fr)) {
                    refidSet.Add(fr);
                }
            }
            if (refidSet.Count > 0) {
                ProfileManager.SendMultipleProfilesSyncRequests(refidSet);
                ProfileManager.SyncFullProfiles(true);
            }
            lastSyncMutual = Util.GetCurrentTimestamp ();
            if(MutualFriendComplete != null)
            {
                MutualFriendComplete.Invoke();
            }
            dirtyBit = true;
        }
        else if(action == "pf")
        {
            // Only records when the reply arrived.
            lastPlayingFriend = Util.GetCurrentTimestamp ();
        }
    }

    public static void mapPlayingAndPSFriends()
    {
        // Name→refId and Facebook id→refId lookups built from psFriends; when duplicates occur,
        // the first entry wins.
        var psFriendNames = new Dictionary<string, string>();
        var psFriendFbIds = new Dictionary<string, string>();

        foreach (Friend2 psf in psFriends) {
            if (!psFriendNames.ContainsKey(psf.Name)) {
                psFriendNames.Add (psf.Name, psf.RefId);
            }
            if (!psFriendFbIds.ContainsKey(psf.FbId)) {
                psFriendFbIds.Add (psf.FbId, psf.RefId);
            }
        }

        foreach (Friend2 fb in playingFriends) {
            // Only unmatched Facebook friends are looked up, and a name match takes priority over
            // a Facebook id match.
            if (fb.RefId == "") {
                if (psFriendNames.ContainsKey(fb.Name)) {
                    fb.RefId = psFriendNames[fb.Name];
                } else if (psFriendFbIds.ContainsKey(fb.FbId)) {
                    fb.RefId = psFriendFbIds[fb.FbId];
                }
                if (fb.RefId != "") {
                    // A newly matched friend takes the opponent's lastPlayed and leaves
                    // inGameFriends, so the same player is not listed twice.
                    if (inGameFriends.ContainsKey(fb.RefId)) {
                        var inGame = inGameFriends[fb.RefId];
                        fb.lastPlayed = inGame.lastPlayed;
                        inGameFriends.Remove(fb.RefId);
                    }
                }
            }

            // Every entry's lastPlayed ends as the profile's LastSync. When no profile exists, a
            // new ProfileData for that refId supplies it.
            var pd = ProfileManager.GetProfileData(fb.RefId) ?? new ProfileData(fb.RefId);
            fb.lastPlayed = pd.LastSync;
        }
    }

    public static void Save()
	{
        // Nothing changed since the last write, so nothing is written.
        if (!dirtyBit) {
            return;
        }        
		Dictionary<string, string> data = new Dictionary<string, string> ();

        // Each list is stored as serialised entries joined by the "[*]" separator, which load
        // splits on.
        data.Add("psfriends", Util.ConvertStringListToString(Friend2.serialize_str(psFriends), "[*]"));      
        
        // While a sync is partway through paging, for example 10 of 40 friends fetched, the
        // earlier 40-entry snapshot is saved instead.
        if(playingFriends.Count < oldPlayingFriends.Count)
        {
            data.Add("playingFriends", Util.ConvertStringListToString(Friend2.serialize_str(oldPlayingFriends), "[*]"));
        }
        else
        {
            data.Add("playingFriends", Util.ConvertStringListToString(Friend2.serialize_str(playingFriends), "[*]"));
        }
        data.Add("invitableFriends",string.Empty);
        data.Add("mutual", Util.ConvertStringListToString(MutualFriend.SerializeToStringList(psMutualFriends), "[*]"));
        data.Add("pssuggested", Util.ConvertStringListToString(Friend2.serialize_str(psSuggestedFriends), "[*]"));
        // The short keys must match the ones load reads back.
        data.Add("igf",Util.ConvertStringListToString(Friend2.serialize_str(inGameFriends),"[*]"));
        data.Add("lastSync", Convert.ToString(lastSync));
        data.Add("fbFriendLastSync", Convert.ToString(fbFriendLastSync));
        data.Add("lfss", Convert.ToString(lastFBPlayingStatusSync));
        data.Add("lsm",Convert.ToString(lastSyncMutual));
        data.Add("lspss",Convert.ToString(lastSyncPSSuggested));
        data.Add("lspf",Convert.ToString(lastPlayingFriend));
        data.Add("invitableTsList", string.Empty);

        string j = new JSONObject(data).Print(false);
        Util.WriteTextToFile("friends2.dat", j);
        // The flag is cleared only after the file write returns.
        dirtyBit = false;
	}
	
	public static void load(string filePath="")
	{
        // The flag is set before reading, so a failed or empty read is not retried within this
        // process.
        if (dataLoaded) {
            return;
        }
        dataLoaded = true;
        localLoadInProgress = true;
        string j = "";
        try
        {
            // Read errors are swallowed and leave the text empty, which keeps the current
            // in-memory state.
            j = Util.LoadTextFromFile(IntentReceiver.internalPath + "/friends2.dat", false);
        }
        catch(Exception) {
        }
        if (!string.IsNullOrEmpty(j)) {
            Dictionary<string, string> data = new JSONObject(j, JSONObject.AbsType.NONE, false, false).ToDictionary();

            // Each key is read with the indexer, so the saved file must contain every key Save
            // writes.
            psFriends = Friend2.deSerialise(Util.ConvertStringToStringList(data["psfriends"], "[*]"));
            playingFriends = Friend2.deSerialise(Util.ConvertStringToStringList(data["playingFriends"], "[*]"));
            invitableFriends = Friend2.deSerialise(Util.ConvertStringToStringList(data["invitableFriends"], "[*]"));
            invitableTsList = DeserializeInvitableHashTable(data["invitableTsList"]);
            lastSync = Convert.ToInt64(data["lastSync"]);
            fbFriendLastSync = Convert.ToInt64(data["fbFriendLastSync"]);
            lastFBPlayingStatusSync =Convert.ToInt64(data["lfss"]);
            lastSyncMutual = Convert.ToInt64(data["lsm"]);
            lastSyncPSSuggested = Convert.ToInt64(data["lspss"]);
            lastPlayingFriend = Convert.ToInt64(data["lspf"]);


            psMutualFriends = MutualFriend.DeserializeToMutualFriendList(Util.ConvertStringToStringList(data["mutual"], "[*]"));
            psSuggestedFriends = Friend2.deSerialise(Util.ConvertStringToStringList(data["pssuggested"], "[*]"));

            inGameFriends = Friend2.deSerialize_map(Util.ConvertStringToStringList(data["igf"], "[*]"));

        }

        // Rebuilds the refId set from the loaded mutual list, skipping duplicates.
        if (psMutualFriends.Count > 0){
            foreach(var mutFr in psMutualFriends){
                if (!mutualFriendSet.Contains(mutFr.RefId)){
                    mutualFriendSet.Add(mutFr.RefId);
                }
            }
        }

        localLoadInProgress = false;
	}

    public static void checkAndSyncPSFriendsStatus()
    {
        if(Util.GetCurrentTimestamp() - lastFBPlayingStatusSync > 1296000)
        {//Dont sync more than once in 15 days
            // Stays null when psFriends is empty, and then no request is sent.
            string refids = null;
            foreach(Friend2 fr in psFriends)
            {
                if (refids == null) {
                    refids = fr.RefId;
                }
                else {
                    refids = refids + "," + fr.RefId;
                }
            }
            if (refids != null) {
                var d = new JSONObject();
                d.AddField("refids", refids);
                ConnectionWrapper.Conn.SendRequest(Constants.Setting("API_SERVER", "https://api.example:13010/rest"), "getPlayerStatus2", "game", d);
            }
        }
    }

    public static void updatePlayerStatus(string data)
    {
        JSONObject j = new JSONObject(data, JSONObject.AbsType.NONE,false,false);
        var d = j.GetField("d");
        // A JSON null payload returns before the timestamp is updated, so the next check asks
        // again.
        if (d.ToString() == "null")
        {
            return;
        }

        var unparsed = d.GetField("plArr").str;

        if(unparsed.Length != 0 && unparsed != ""){
            var refIdForLastPlayed = new Dictionary<string, long>();

            string[] users = unparsed.Split(',');

            foreach (var ud in users){
                try {
                    // Entries are colon-separated, with the refId first and the last-played time
                    // at index 3; a repeated refId takes its last value. For example, "R1:a:b:500"
                    // sets R1 to 500.
                    string[] p = ud.Split(':');
                    if (refIdForLastPlayed.ContainsKey(p[0])) {
                        refIdForLastPlayed[p[0]] = Convert.ToInt64(p[3]);
                    } else {
                        refIdForLastPlayed.Add(p[0], Convert.ToInt64(p[3]));
                    }
                } catch (Exception e) {
                    Util.ThrowException(e.Message);
                }
            }

            foreach (var fr in psFriends) {
                if (refIdForLastPlayed.ContainsKey(fr.RefId)) {
                    // Only friends whose time changed are appended to the suggestions and passed
                    // to ProfileManager.
                    if (fr.lastPlayed != refIdForLastPlayed[fr.RefId]) {
                        fr.lastPlayed = refIdForLastPlayed[fr.RefId];
                        psSuggestedFriends.Add(fr);
                        ProfileManager.UpdateLastSyncForUser(fr.RefId, fr.lastPlayed, false, fr.Name);
                    }
                }
            }
        }

        // The time is recorded before mutual friends are requested, and that request uses the
        // updated suggestion list.
        lastFBPlayingStatusSync = (int)Util.GetCurrentTimestamp();
        GetMutualFriends();
    }

    public static string typeOfFriend(string refid)
    {
        // The lookup is built once; refIds added to psFriends later are not seen.
        if (psFriendRefIdMap == null) {
            psFriendRefIdMap = new Dictionary<string, bool>();
            foreach (Friend2 f in psFriends) {
                if (!psFriendRefIdMap.ContainsKey(f.RefId)) {
                    psFriendRefIdMap.Add(f.RefId, true);
                }
            }
        }

        string type = "";
        // A "%" prefix marks bots. Exactly "%BOT%" is solo, any id containing "%BOT%_B" (such as
        // "%BOT%_B7") is broadcast_bot, and any other "%" id is multi_bot.
        if (refid.StartsWith ("%")) {
			if (refid.Equals ("%BOT%")) {
				type = "solo";
			} else if (refid.Contains ("%BOT%_B")) {
				type = "broadcast_bot";
			} else {
				type = "multi_bot";
			}
		} else {
            // Non-bot ids are "friends" when they are on the server friend list and "random"
            // otherwise.
            if (psFriendRefIdMap.ContainsKey(refid)) {
				type = "friends";
			} else {
				type = "random";
			}
		}

        return type;
    }

    public static string MakeOnlinePlayerNotifList()
    {
        // Builds "refId:gameRef:type" entries joined by ";". Type 1 marks in-game opponents and
        // type 0 marks Facebook friends. Example: "R1:G1:1;R2:G2:0".
        var data = new System.Text.StringBuilder();

        string gref = "";
        string cref = "";
        foreach (string refId in inGameFriends.Keys) {
            if (Game.BlockedByRefids.Contains(refId)) {
                continue;
            }
            gref = UIController.instance.GetGameReferenceFromRefIdForOnlineNotif(refId);
            cref = refId;
            EncodeDataForOnlineNotif(cref, gref, data, 1);
            data.Append(";");
        }

        foreach (Friend2 f in playingFriends) {
            cref = f.RefId;
            // Playing friends already added as in-game opponents are skipped, so no refId is
            // written from both loops.
            if (inGameFriends.ContainsKey(cref) || Game.BlockedByRefids.Contains(cref)) {
                continue;
            }
            gref = UIController.instance.GetGameReferenceFromRefIdForOnlineNotif(cref);
            EncodeDataForOnlineNotif(cref, gref, data, 0);
            data.Append(";");
        }
        // Removes the trailing ";" left after the last entry.
        if (!string.IsNullOrEmpty(data.ToString())) {
            data.Remove(data.Length -1 , 1);
        }
        return data.ToString();
    }

    private static void EncodeDataForOnlineNotif(string refId, string gameId,System.Text.StringBuilder data, int friendType)
    {
        data.Append(refId);
        data.Append(":");
        data.Append(gameId);
        data.Append(":");
        data.Append(friendType);
    }

    private static string SerializeInvitableHashTable(Hashtable invitableList)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        // Each key is encoded with Friend2.encode and each value is stored as text;
        // DeserializeInvitableHashTable reverses this.
        foreach(Friend2 f2 in invitableList.Keys)
        {
            data.Add(f2.encode(), invitableList[f2].ToString());
        }
        string str = new JSONObject(data).Print(false);
        return str;
    }

    private static Hashtable DeserializeInvitableHashTable(string data)
    {
        Hashtable p = new Hashtable();
        // Empty input gives an empty table; otherwise each key is decoded by Friend2.load and its
        // value is parsed as a long.
        if (!string.IsNullOrEmpty(data))
        {
            Dictionary<string, string> d = new JSONObject(data, JSONObject.AbsType.NONE, false, false).ToDictionary();
            foreach (string f2 in d.Keys)
            {
                Friend2 fr = new Friend2("", "", "", "");
                fr.load(f2);
                p.Add(fr, Convert.ToInt64(d[f2]));
            }
        }
        return p;
    }

    public static MutualFriend GetMutualFriend(string refId)
    {
        // Linear scan that returns the first entry with that refId, or null when there is none.
        foreach (MutualFriend f in psMutualFriends) {
            if (f.RefId.Equals(refId)) {
                return f;
            }
        }
        return null;
    }

}
