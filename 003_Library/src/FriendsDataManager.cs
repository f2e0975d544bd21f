using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;


using Library;
using System.Linq;

using Facebook.Unity;

/// <summary>
/// This class is used to store and manage friends list.
/// </summary>
public class FriendsDataManager
{
    public static List<string> psFriends = new List<string>(); //stores the list of games friends
    public static List<PlayerInfo> fbPlayingFriendsInfo = new List<PlayerInfo>(); 
    public static List<string> fbPlayingFriends = new List<string>(); // stores the list of facebook friends playing the game
    public static List<string> psRecommendedFriends = new List<string>(); //stores the list of friends recommended by ps server
    public static Dictionary<string, string> psMutualFriends = new Dictionary<string, string>(); //stores the list of mutual friends, also known as suggested friends
    public static HashSet<string> suggestedFriends = new HashSet<string>();   //auto added game friends
    public static Dictionary<string, PlayerInfo> psFriendsPlayerInfoMap = new Dictionary<string, PlayerInfo>();
    public static HashSet<string> gameFriends = new HashSet<string>();   // manually added game friends
    private static List<string> oldInGameFriends; //Used  for time saving         
    private static List<string> oldFbPlayingFriends = new List<string>(); //stores the list of facebook friends PLAYED BEFORE the game    
    private static List<string> gameFriendsToSync = new List<string>();
    private static long lastFBPlayingStatusSync = -1;    
    // Added for time saving
    private static long lastSync = 0; //variable to store the last time we did a sync on ps friends
    private static long lastSyncPSSuggested = 0; //variable to store the last time we did a sync on ps friends
    private static long fbFriendLastSync = 0; //variable to store the last time we did a sync on fb friends
    private static long lastSyncMutual = 0; //variable to store the last time we did a sync on mutual friends.
    private static long lastPlayingFriend = 0; //variable to store the last time we did a sync on playing friend when the user is playing the game.
    private static bool localLoadInProgress = false; //determines whether a load is in progress.
    private static bool isTokenRefreshed = false;//stores whether the fb access token is refreshed before getting the playing facebook friends.
    private static bool dirtyBit = true;
    private static bool dataLoaded = false;
    private static Dictionary<string, bool> psFriendRefIdMap = null;
    // added to manage duplicate mutual friend asks
    private static HashSet<string> mutualRidSet = new HashSet<string>();

    public static bool friendsSyncInProgess = false; //variable to store whether a sync is in progress on fb friend list.
    public static bool mutualFriendCallback = false; //variable to store whether we need to fire an event if a response comes from the metual friend api.
    public delegate void voidFunction();
    /// <summary>
    /// Event to implement callback for a Mutual friend complete.
    /// </summary>
    public static event voidFunction MutualFriendComplete;
    /// <summary>
    /// Event to impliment callback for a friend sync complete.
    /// </summary>
    public static event voidFunction FriendsSyncComplete;
    private const string DELIMITER_COMMA = ",";

    /// <summary>
    /// Initialises this_class.
    /// </summary>
    public static void Initialize() {
        ProfileManager.addProfiles += AddRefidsForProfileSync;
        Logger.Log(Logger.Events.PROFILE_SYNC, "ADD method attached : FRIENDS");
    }

    public static List<string> DeserializeToRefidList(List<string> arr) {

        List<string> tempListString = new List<string>();
        foreach (string refStr in arr) {
            string[] values = refStr.Split(';');
            // Each record must contain at least one ';'. The refid is the second field, and a
            // shorter record throws IndexOutOfRangeException.
            var refId = values[1];
            tempListString.Add(refId);
        }
        return tempListString;
    }

    public static Dictionary<string, string> DeserializeToMutualFriendDictionary(List<string> arr) {
        Dictionary<string, string> tempMutualDict = new Dictionary<string, string>();
        foreach(string str in arr) {
            var values = str.Split(';');
            // Old saved records have more than six ';' fields, with the refid at index 2 and the
            // data at index 7. New records keep them at index 1 and 4.
            if (values.Length > 6) {//To handle old serialization data structure
                tempMutualDict[values[2]] = values[7];
            } else {//New optimized structure
                tempMutualDict[values[1]] = values[4];
            }
        }

        return tempMutualDict;
    }

    public static List<string> DeSerializeOldInGameFriends(List<string> arr) {

        List<string> tempListString = new List<string>();
        foreach (string refStr in arr) {
            string[] values = refStr.Split(';');
            // Old in-game friend records have more than five ';' fields, with the refid at index
            // 2. New records keep it at index 1.
            if (values.Length > 5) {//To handle old serialization data structure
                tempListString.Add(values[2]);
            } else {//New optimized structure
                tempListString.Add(values[1]);
            }
        }
        return tempListString;
    }

    /// <summary>
    /// Saves this_class.
    /// </summary>
    public static void Save() {
        // Nothing is written unless a change set dirtyBit. dirtyBit starts true, so the first Save
        // always writes.
        if (!dirtyBit) {
            return;
        }
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("psfriendsRids", PSUtil.ConvertStringListToString(psFriends, "[*]"));
        values.Add("pssuggestedRids", PSUtil.ConvertStringListToString(psRecommendedFriends, "[*]"));

        /// Hack to stop saving  playing friends on  logout
        if (fbPlayingFriends.Count < oldFbPlayingFriends.Count) {
            values.Add("playingFriendsRids", PSUtil.ConvertStringListToString(oldFbPlayingFriends, "[*]"));
        } else {
            values.Add("playingFriendsRids", PSUtil.ConvertStringListToString(fbPlayingFriends, "[*]"));
        }

        values.Add("mutualRids", PSUtil.ConvertAnyDictToString(psMutualFriends, "[:]", "[*]"));

        values.Add("lastSync", System.Convert.ToString(lastSync));
        values.Add("fbFriendLastSync", System.Convert.ToString(fbFriendLastSync));

        values.Add("lfss", Convert.ToString(lastFBPlayingStatusSync));
        values.Add("lsm", Convert.ToString(lastSyncMutual));
        values.Add("lspss", Convert.ToString(lastSyncPSSuggested));
        values.Add("lspf", Convert.ToString(lastPlayingFriend));

        values.Add("suggestedFriends", PSUtil.ConvertStringHashsetToString(suggestedFriends, "[*]"));
        values.Add("gameFriends", PSUtil.ConvertStringHashsetToString(gameFriends, "[*]"));
        values.Add("psFriendsPlayerInfoList", PlayerInfo.SerializePlayerInfoList(psFriendsPlayerInfoMap));

        // Every field is stored as a string in one JSON object. Load reads the same keys back with
        // the same "[*]" and "[:]" separators, so keys and separators must stay in step with Load.
        string json = new JSONObject(values).Print(false);
        Util.WriteTextToFile("friends2.dat", json);
        dirtyBit = false;
    }

    /// <summary>
    /// Loads this_class.
    /// </summary>
    public static void Load() {
        // Loads at most once per process. Reset does not clear dataLoaded, so a later Load after
        // Reset does nothing.
        if (dataLoaded) {
            return;
        }
        dataLoaded = true;
        // While this is true, SyncFriendLists returns early so a sync can't run against
        // half-loaded lists.
        localLoadInProgress = true;
        string json = "";
        try {
            json = Util.LoadTextFromFile("friends2.dat");
        } catch (System.IO.FileNotFoundException) {
        }
        catch (Exception e) {
            Debug.LogError(e.Message);
        }
        if (!string.IsNullOrEmpty(json)) {
            Dictionary<string, string> parsedData = new JSONObject(json).ToDictionary();
            /*
             * Backward compatiblity code to avoid improt into older build,
             * data saved in new builds are non readable by old build
             * so add code to avoid this
             */
            if (parsedData.ContainsKey("psfriends")) { //Added new list with player info data rithin
                var psFriendsStringList = PSUtil.ConvertStringToStringList(parsedData["psfriends"], "[*]");
                psFriends = DeserializeToRefidList(psFriendsStringList);
                BackBopuplatePsFriendsPlayerInfoList(psFriendsStringList);
            } else {
                psFriends = PSUtil.ConvertStringToStringList(parsedData["psfriendsRids"], "[*]");
            }
            if (parsedData.ContainsKey("pssuggested")) {//Added new list with player info data rithin
                psRecommendedFriends = DeserializeToRefidList(PSUtil.ConvertStringToStringList(parsedData["pssuggested"], "[*]"));                
            } else {
                psRecommendedFriends = PSUtil.ConvertStringToStringList(parsedData["pssuggestedRids"], "[*]");
            }
            if (parsedData.ContainsKey("playingFriends")) {//Added new list with player info data rithin
                fbPlayingFriends = DeserializeToRefidList(PSUtil.ConvertStringToStringList(parsedData["playingFriends"], "[*]"));
            } else {
                fbPlayingFriends = PSUtil.ConvertStringToStringList(parsedData["playingFriendsRids"], "[*]");
            }

            if (parsedData.ContainsKey("mutual")) { //Added new mutual dictionary structure
                psMutualFriends = DeserializeToMutualFriendDictionary(PSUtil.ConvertStringToStringList(parsedData["mutual"], "[*]"));
            } else {
                psMutualFriends = PSUtil.ConvertStringToStringDictionary(parsedData["mutualRids"], "[:]", "[*]");
            }

            // These timestamp keys are read without a ContainsKey check, so a file missing any of
            // them throws KeyNotFoundException.
            lastSync = System.Convert.ToInt64(parsedData["lastSync"]);
            fbFriendLastSync = System.Convert.ToInt64(parsedData["fbFriendLastSync"]);

            lastFBPlayingStatusSync = System.Convert.ToInt64(parsedData["lfss"]);
            lastSyncMutual = System.Convert.ToInt64(parsedData["lsm"]);
            lastSyncPSSuggested = System.Convert.ToInt64(parsedData["lspss"]);
            lastPlayingFriend = System.Convert.ToInt64(parsedData["lspf"]);

            // gameFriends is read only when suggestedFriends is present, because Save always
            // writes the two together.
            if (parsedData.ContainsKey("suggestedFriends")) {
                suggestedFriends = PSUtil.ConvertStringToStringHashset(parsedData["suggestedFriends"], "[*]");
                gameFriends = PSUtil.ConvertStringToStringHashset(parsedData["gameFriends"], "[*]");
            }

            if (parsedData.ContainsKey("igf")) {//Added new list with player info data rithin
                oldInGameFriends = DeSerializeOldInGameFriends(PSUtil.ConvertStringToStringList(parsedData["igf"], "[*]"));
            } else {
                oldInGameFriends = new List<string>();
            }


            if (parsedData.ContainsKey("psFriendsPlayerInfoList")) {
                psFriendsPlayerInfoMap = PlayerInfo.DeserializePlayerInfoString(parsedData["psFriendsPlayerInfoList"]);
            }
        }

        localLoadInProgress = false;
        // Called only to send the friend count tracking event. The returned list is ignored.
        GetAllFriends(false, true);
    }

    private static void SendTotalFriendsTracking(int fbFriendCount, int gameFriendsCount) {
        var sum = fbFriendCount + gameFriendsCount;
        Track.TrackCounter("fb_friends", "", "",
            fbFriendCount.ToString(), gameFriendsCount.ToString(), sum.ToString(), "", "", "");
    }

    public static void CheckAndSyncPSFriends() {
        //check the psFriends count and also the size of player info map count. Because in older case we had no Player info map
        if (Util.IsFbLoggedIn() && psFriends != null && psFriends.Count == 0 && psFriendsPlayerInfoMap != null && psFriendsPlayerInfoMap.Count == 0) {
            SyncPsFriends(true);
        }
    }

    private static void BackBopuplatePsFriendsPlayerInfoList(List<string> psFriendStringList) {
        var count = psFriendStringList.Count;
        for (int i = 0; i < count; i++) {
            // RemoveEmptyEntries shifts the fields when one is empty. Each record needs at least
            // three non-empty fields in the order name;refid;fbid, or indexing throws.
            var friendStringData = psFriendStringList[i].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            var refId = friendStringData[1];
            var ffId = friendStringData[2];
            var name = friendStringData[0];
            if (string.IsNullOrEmpty(refId) || string.IsNullOrEmpty(name)) {
                continue;
            }
            PlayerInfo p = new PlayerInfo(name, ffId, refId);
            // An entry already in the map is kept and not overwritten.
            if (!psFriendsPlayerInfoMap.ContainsKey(refId)) {
                psFriendsPlayerInfoMap.Add(refId, p);
            }
        }
    }

    /// <summary>
    /// Collects a distinct, non-empty refid set from every friend source and hands it to
    /// ProfileManager for profile sync. The order of the sources does not affect the result.
    /// </summary>
    public static void AddRefidsForProfileSync() {
        Logger.Log(Logger.Events.PROFILE_SYNC, "ADD method called : FRIENDS");
        HashSet<string> refids = new HashSet<string>();
        string addingString;
        foreach (var refid in fbPlayingFriends) {
            addingString = refid;
            if (Util.IsStringEmptyOrPresentInHashSet(addingString, refids)) {
                continue;
            }
            refids.Add(addingString);
        }
        foreach (var facebookFriend in psMutualFriends) {
            addingString = facebookFriend.Key;
            if (Util.IsStringEmptyOrPresentInHashSet(addingString, refids)) {
                continue;
            }
            refids.Add(addingString);
        }
        foreach (var gameFriend in gameFriends) {
            addingString = gameFriend;
            if (Util.IsStringEmptyOrPresentInHashSet(addingString, refids)) {
                continue;
            }
            refids.Add(addingString);
        }
        foreach (var psFriend in psFriends) {
            addingString = psFriend;
            if (Util.IsStringEmptyOrPresentInHashSet(addingString, refids)) {
                continue;
            }
            refids.Add(addingString);
        }
        foreach (var psRecommended in psRecommendedFriends) {
            addingString = psRecommended;
            if (Util.IsStringEmptyOrPresentInHashSet(addingString, refids)) {
                continue;
            }
            refids.Add(addingString);
        }

        foreach (var suggested in suggestedFriends) {
            addingString = suggested;
            if (Util.IsStringEmptyOrPresentInHashSet(addingString, refids)) {
                continue;
            }
            refids.Add(addingString);
        }
        ProfileManager.AddToProfilesToSync(refids);
    }

    /// <summary>
    /// Adds the in game friends list to game friends list
    /// to support migration from older versions of game
    /// </summary>
    public static void AddOldInGameFriends() {
        // oldInGameFriends stays null until Load reads a file, so this does nothing before a load.
        if (oldInGameFriends != null) {
            foreach (string data in oldInGameFriends) {
                AddAsGameFriend(data);
            }
        }
    }

    /// <summary>
    /// Resets this_class.
    /// </summary>
    public static void Reset() {
        psFriends.Clear();
        fbPlayingFriends.Clear();
        fbPlayingFriendsInfo.Clear();
        oldFbPlayingFriends.Clear();
        psRecommendedFriends.Clear();
        psMutualFriends.Clear();
        gameFriends.Clear();
        suggestedFriends.Clear();
        gameFriendsToSync.Clear();
        lastFBPlayingStatusSync = -1;
        lastSync = 0;
        lastSyncPSSuggested = 0;
        fbFriendLastSync = 0;
        lastSyncMutual = 0;
        lastPlayingFriend = 0;
        localLoadInProgress = false;
        psFriendsPlayerInfoMap.Clear();
        psFriendRefIdMap = null;
        isTokenRefreshed = false;
        friendsSyncInProgess = false;
    }

    public enum FriendsSortingBy { DefaultSorting, SortingByGameCount }

    /// <summary>
    /// Function to determine the type of a input RefId.
    /// This is either one of (friends,solo, multi_bot and random)
    /// solo --> represents solo campaign games either from our bot or from other games
    /// multi_bot --> multiplayer games with bots
    /// random --> everyone other than friends
    /// </summary>
    /// <param name="refid"></param>
    /// <returns></returns>
    public static string TypeOfFriend(string refid) {
        if (!dataLoaded) {
            Load();
        }
        //check whether the psFriendlist is loaded if empty load data
        if (psFriendRefIdMap == null || psFriendRefIdMap.Count == 0) {
            psFriendRefIdMap = new Dictionary<string, bool>();
            foreach (var friend in psFriends) {
                if (!psFriendRefIdMap.ContainsKey(friend)) {
                    psFriendRefIdMap.Add(friend, true);
                }
            }
        }
        var type = "";
        // Refids starting with '%' are bot or solo markers. Order matters: exact "%BOT%" is solo,
        // and other values containing "%BOT%_B" are broadcast bots.
        if (refid.StartsWith("%")) {
            if (refid.Equals("%BOT%")) {
                type = "solo";
            } else if (refid.Contains("%BOT%_B")) {
                type = "broadcast_bot";
            } else if (refid.Contains("%SOLOPLAY%")) {
                type = "solo_series";
            } else if (refid.Equals("%D0FTUEBOT%")) {
                type = "d0_ftue_bot";
            } else {
                // Any other refid starting with '%' counts as a multiplayer bot.
                type = "multi_bot";
            }
        } else {
            if (psFriendRefIdMap.ContainsKey(refid) ||
                gameFriends.Contains(refid) || fbPlayingFriends.Contains(refid))
                type = "friends";
            else {
                type = "random";
            }
        }
        return type;
    }

    public static bool CheckIfFriendBot(string refid) {
        var type = TypeOfFriend(refid);
        // Every type except "friends" and "random" counts as a bot.
        return (type.Equals("solo") || type.Equals("multi_bot") || type.Equals("d0_ftue_bot") || type.Equals("broadcast_bot") || type.Equals("solo_series"));
    }

    public static bool CheckIfFriendMultiBot(string refid) {
        var type = TypeOfFriend(refid);
        return (type.Equals("multi_bot") || type.Equals("broadcast_bot"));
    }


    public static bool CheckIfFriendTypeMultiBot(string type) {
        return (type.Equals("multi_bot") || type.Equals("broadcast_bot"));
    }

    /// <summary>
    /// Function to sync the facebook playing friends with ps.
    /// </summary>
    public static void SyncPsFriends(bool force = false) {
        //If we do not have FB we cannot do any of this, so just return
        if (!Util.IsFbLoggedIn()) {
            friendsSyncInProgess = false;
            Debug.LogWarning("Not syncing ps friends since fb not logged in/no facebook information. Only syncing mutual friends");
        } else {
            JSONObject json = new JSONObject();
            json.AddField("refId", UserWrapper.PsId);
            json.AddField("fbAccessToken", UserWrapper.FbAccessToken);
            json.AddField("force", force.ToString());
            ConnectionWrapper conn = ConnectionWrapper.Conn;
            conn.SendRequest(PSConstants.LOGIN_SERVER_REST, "sync2", "psfriends", json, true);
        }
    }

    /// <summary>
    /// Gets the mutual friends.
    /// </summary>
    public static void GetMutualFriends() {
        //If last sync is done less than 10 mins from now, we can skip this time
        var skipPsFriendsSync = PSUtil.passesBasicSyncChecks(lastSyncMutual, 600);
        if (!skipPsFriendsSync) {
            // Setting this flag marks the mutual-friend step as finished without a request, so
            // waiting UI is released.
            mutualFriendCallback = true;
            return;
        }

        string ridsString = "";
        // mutualRidSet holds the refids sent in this request. The getMF response skips those
        // refids, so existing friends never show up as mutual friends.
        mutualRidSet.Clear();
        foreach(var rid in gameFriends) {
            if (mutualRidSet.Contains(rid)) {
                continue;
            }
            mutualRidSet.Add(rid);
            if (ridsString == "") {
                ridsString = rid;
            } else {
                ridsString = ridsString + "," + rid;
            }
        }
        foreach(var rid in fbPlayingFriends) {
            if (mutualRidSet.Contains(rid)) {
                continue;
            }
            mutualRidSet.Add(rid);
            if (ridsString == "") {
                ridsString = rid;
            } else {
                ridsString = ridsString + "," + rid;
            }
        }
        // With no game or playing friends there is nothing to ask about, so the step is marked
        // complete at once.
        if(ridsString == "") {
            mutualFriendCallback = true;
        } else {
            JSONObject rids = new JSONObject();
            rids.AddField("rids",ridsString);
            JSONObject data = new JSONObject();
            data.AddField("d", rids);
            data.AddField("c", "friend");
            data.AddField("a", "getMF");
            ConnectionWrapper conn = ConnectionWrapper.Conn;
            conn.SendRequest(Constants.GAME_SERVER, data, false);
        }
    }

    /// <summary>
    /// Syncs the FB friends along with ps friends.
    /// </summary>
    public static void SyncFriendLists(bool force = false) {
        GetMutualFriends();
        // Does nothing without a Facebook id or while a local load is running. GetMutualFriends
        // has already run either way.
        if (UserWrapper.FbId == "" || localLoadInProgress) {
            return;
        } else if (!isTokenRefreshed && Util.IsFbLoggedIn()) { //This bool is required because we need to refresh to access toekn only once.
            /*
             * Do not repeatedly ask for a refresh token, since this is a method called multiple times.
             */
            isTokenRefreshed = true;
            //we need the latest fb access token without that friend sync wont happen.
            FaceBookInitializer.instance.RefreshAccessToken(null);
        } else {

            //If last sync is done less than 10 mins from now, we can skip this time
            var skipPsFriendsSync = PSUtil.passesBasicSyncChecks(fbFriendLastSync, 600);

            //This boolean was added because at times when the app crashed the boolean was permanently set to false hence it created a bug so this boolean is added
            //to make sure it is correctly reset
            if (skipPsFriendsSync && friendsSyncInProgess) {
                friendsSyncInProgess = false;
            }

            //We force a sync if there are no playing friends or if there are no friends saved from ps, there might be a possibility the user does not have any friends playing it this case we will always force.
            if (fbPlayingFriends.Count == 0 || psFriends.Count == 0) {
                force = true;
            }

            if (!skipPsFriendsSync && !force) {
                return;
            } else {
                //Duplicate invocation during sync is not allowed
                if (friendsSyncInProgess) {
                    return;
                }
                fbFriendLastSync = PSUtil.GetCurrentTimestamp();
                // The current list is kept so Save and the error path can fall back on it. The
                // live list starts empty and is rebuilt by MapPlayingAndPSFriends.
                oldFbPlayingFriends = fbPlayingFriends;
                fbPlayingFriends = new List<string>();
                fbPlayingFriendsInfo.Clear();
                // setting this to true before the sync so that the subsequent sync won't come before the first one completes
                friendsSyncInProgess = true;

                //If logged into fb (and has fb permissions) get friends list
                //from fb, otherwise just sync ps friends (If we had a previous list it will remain in memory)
                //Facebook.Unity.FB is for ambiguity
                if (Facebook.Unity.FB.IsInitialized && Util.IsFbLoggedIn()) {
                    GetPlayingFriends();
                } else {
                    SyncPsFriends();
                }
            }
        }
    }

    private static void GetPlayingFriends() {
        //Facebook.Unity.FB is for ambiguity
        Facebook.Unity.FB.API("/me/friends", HttpMethod.GET, FriendListCallback);
    }

    private static void FriendListCallback(IResult result) {
        if (result.Error != null) {
            // On a Facebook error the previous playing list is restored and the ps sync is still
            // forced.
            fbPlayingFriends = oldFbPlayingFriends;
            SyncPsFriends(true);
        } else {
            JSONObject template = new JSONObject(result.RawResult);
            // A page with no data entries ends the chain without SyncPsFriends, so
            // friendsSyncInProgess stays true until the 600 interval clears it.
            if (template.GetField("data").list.Count > 0) {
                JSONObject nextPage = template.GetField("paging");
                foreach (JSONObject friend in template.GetField("data").list) {
                    var playerInfo = new PlayerInfo(friend.GetField("name").str, friend.GetField("id").str, "");
                    fbPlayingFriendsInfo.Add(playerInfo);
                }
                // Each page appends to fbPlayingFriendsInfo and requests the next page by its
                // after cursor. The ps sync runs only after the last page.
                if (nextPage != null && nextPage.HasField("next")) {
                    String afterCursor = nextPage.GetField("cursors").GetField("after").str;
                    Facebook.Unity.FB.API("/me/friends?access_Token=" + UserWrapper.FbAccessToken + "pretty=0&limit=25&after=" + afterCursor, HttpMethod.GET, FriendListCallback);
                } else {
                    SyncPsFriends(true);
                    dirtyBit = true;
                }
            }
        }
    }

    /// <summary>
    /// Check and sync ps friends status.
    /// </summary>
    public static void checkAndSyncPSFriendsStatus() {
        // Re-polls online status only when the last poll is older than 24 * 15 * 60 * 60 =
        // 1,296,000 timestamp units, which is 15 days if timestamps are seconds.
        // lastFBPlayingStatusSync starts at -1, so the first call always passes.
        if (PSUtil.GetCurrentTimestamp() - lastFBPlayingStatusSync > 24 * 15 * 60 * 60) {
            string refids = null;
            foreach (var friend in psFriends) {
                if (refids == null) {
                    refids = friend;
                } else {
                    refids = refids + "," + friend;
                }
            }

            if (refids != null) {
                JSONObject json = new JSONObject();
                json.AddField("refids", refids);
                ConnectionWrapper conn = ConnectionWrapper.Conn;
                conn.SendRequest(Constants.GAME_SERVER, "getPlayerStatus2", "game", json, true);
            }
        }
    }

    /// <summary>
    /// Function to handle callback from the server
    /// </summary>
    /// <param name="data"></param>
    public static void ResponseHandler(string data) {
        JSONObject template = new JSONObject(data);
        string function = template.GetField("a").str;

        if (function == "sync") {//Function to sync playing friends list
            JSONObject t = template.GetField("d");
            //convert this to jsonobject  and get data   
            string pf = t.GetField("psfriends").str;
            // The nested psfriends payload is an escaped JSON string, so backslashes are stripped
            // before it is parsed again.
            pf = pf.Replace("\\", "");
            template = new JSONObject(pf);

            string psFriendString = template.GetField("Friends").str;            
            if (psFriendString != "") {
                //split the friends string using the delimiter
                string[] psFriendsArray = psFriendString.Split(';');

                //Build a new list of player info to avoid merging with existing data
                //as this is a full updated.
                var tempand = new List<PlayerInfo>();
                foreach (var ps in psFriendsArray) {
                    var fields = ps.Split(',');
                    if (fields.Length > 2) {//To see  weather the string splitted in correct way
                        var firstName = fields[0];
                        var refId = fields[1];
                        var fbId = fields[2];
                        PlayerInfo info = new PlayerInfo(firstName, fbId, refId);
                        tempand.Add(info);
                        // don't replace existing since google merge logic for profiles preserves refids
                        if (!psFriendsPlayerInfoMap.ContainsKey(refId)) {
                            psFriendsPlayerInfoMap.Add(refId, info);
                        }
                        // Appends without clearing; a refid already in psFriends is not added again.
                        if (!psFriends.Contains(fields[1])) {
                            psFriends.Add(fields[1]);
                        }
                        RemoveFromSuggestedFriends(fields[1]);
                    }
                }

                /// to find  exact refids corresponding to ids from  fbPlayingFriends
                lastSync = PSUtil.GetCurrentTimestamp();//Update the last sync
                MapPlayingAndPSFriends(tempand);
                var profilesToSync = new HashSet<string>();
                foreach (var friend in psFriends) {
                    if (!profilesToSync.Contains(friend)) {
                        profilesToSync.Add(friend);
                    }
                }
                if (profilesToSync.Count > 0) {
                    ProfileManager.SyncFullProfiles(true);
                }
                Game.NotifyPlayingFriends(fbPlayingFriends);
                checkAndSyncPSFriendsStatus();
                dirtyBit = true;
            }

            // Cleared and the completion event fired even when the Friends string is empty.
            friendsSyncInProgess = false;

            if (FriendsSyncComplete != null) {
                FriendsSyncComplete();
            }

        } else if (function == "getMF") {//Mark mutual friends
            mutualFriendCallback = true;
            JSONObject t = template.GetField("d");
            string mfs = t.GetField("data").str;
            // Ignore if the string doesn't contain any item(indexof , is -1)
            if (!(mfs.IndexOf(DELIMITER_COMMA) == -1)) {
                string[] mutualFriends = mfs.Split(',');
                // Removing existing mutual friends immediately after receiving the new one
                psMutualFriends.Clear();
                foreach (var refid in mutualFriends) {
                    // psMutualFriends is a dictionary of refid --> mutual friend data
                    // therefore we are parsing the string to get the first refid and second data
                    var refidArr = refid.Split(':');
                    // fix for duplicate mutual friends
                    if (mutualRidSet.Contains(refidArr[0])) {
                        continue;
                    }
                    if (refidArr.Length > 1) {
                        psMutualFriends[refidArr[0]] = refidArr[1];
                    }
                }
            }

            var profileToSync = new HashSet<string>();
            foreach (var pair in psMutualFriends) {
                if (!profileToSync.Contains(pair.Key)) {
                    profileToSync.Add(pair.Key);
                }
            }
            if (profileToSync.Count > 0) {
                ProfileManager.SyncFullProfiles(true);
            }
            lastSyncMutual = PSUtil.GetCurrentTimestamp();

            // Warning ! mutualFriendCompleteness has to be set to true any time SyncFrieldLists is called
            // especially in FriendsListController::SendLoadMutualsRequest
            // other wise it will cause all loading animation to be stuck until the next 10-15s .
            if (MutualFriendComplete != null)
                MutualFriendComplete();

            dirtyBit = true;
        } else if (function == "pf") {// Function to sync playing friends 
            lastPlayingFriend = PSUtil.GetCurrentTimestamp();
        } else if (function == "af") {//ADD Friend response
            string refid = template.GetField("d").GetField("data").str;
            // The refid is removed from the pending set, so AddAsGameFriend or RemoveFriend can
            // send a request for it again.
            gameFriendsToSync.Remove(refid);
            RemoveFromSuggestedFriends(refid);
            gameFriends.Add(refid);
            dirtyBit = true;
            VersusStatManager.AddAsInGameFriend(refid);
            Track.TrackCounter("friends", "add_friend", "", "", gameFriends.Count.ToString(), "1", refid, "", "");
        } else if (function == "rf") {//Remove friend reponse
            string refid = template.GetField("d").GetField("data").str;
            gameFriendsToSync.Remove(refid);
            RemoveFromSuggestedFriends(refid);
            RemoveFromGameFriends(refid);
            dirtyBit = true;
            Track.TrackCounter("friends", "remove_friend", "", "", gameFriends.Count.ToString(), "1", refid, "", "");
        }
    }

    /// <summary>
    /// Maps the playing and ps friends and stores it in a static variable.
    /// </summary>
    public static void MapPlayingAndPSFriends(List<PlayerInfo> psFriendsList) {
        Dictionary<string, string> playerNameRefIdMap = new Dictionary<string, string>();
        Dictionary<string, string> playerIdRefIdMap = new Dictionary<string, string>();
        //For name first name is used beyond people early adopter old code.
        foreach (var player in psFriendsList) {
            // The first entry wins for duplicate names or Facebook ids. A match is tried by name
            // before Facebook id, so two friends sharing a first name can map to the wrong refid.
            if (!playerNameRefIdMap.ContainsKey(player.Name)) {
                playerNameRefIdMap.Add(player.Name, player.refId);
            }
            if (!playerIdRefIdMap.ContainsKey(player.FbId)) {
                playerIdRefIdMap.Add(player.FbId, player.refId);
            }
        }
        foreach (var player in fbPlayingFriendsInfo) {
            string refId = "";
            //IF fb id is present get refid from it else
            if (playerNameRefIdMap.ContainsKey(player.Name)) {
                refId = playerNameRefIdMap[player.Name];
            } else if (playerIdRefIdMap.ContainsKey(player.FbId)) {
                refId = playerIdRefIdMap[player.FbId];
            }
            // The user's own refid is never added. A friend found here is dropped from the game
            // friends, so each refid sits in one list.
            if (refId != "" && !UserWrapper.SyncId.Equals(refId)) {
                if (!fbPlayingFriends.Contains(refId)) {
                    fbPlayingFriends.Add(refId);
                }
                RemoveFromGameFriends(refId);
            }
        }
        ProfileManager.SyncFullProfiles(true);
        LeaderboardDataManager.CheckAndFetchLeaderboardList();
    }

    /// <summary>
    /// Update the player status.
    /// </summary>
    /// <param name="data">Data.</param>
    public static void UpdatePlayerStatus(string data) {
        JSONObject template = new JSONObject(data);
        JSONObject t = template.GetField("d");

        // A null "d" leaves lastFBPlayingStatusSync unchanged, so the status request is sent again
        // on the next check.
        if (t.ToString() == "null") {
            return;
        }
        string player = t.GetField("plArr").str;

        if (player.Length > 0 && player != "") {
            Dictionary<string, long> playerMap = new Dictionary<string, long>();
            string[] playerArr = player.Split(',');
            foreach (string p in playerArr) {
                try {
                    // Each entry is "refid:...:...:timestamp". A malformed entry is reported
                    // through PSUtil.ThrowException and the loop moves on.
                    string[] pArr = p.Split(':');
                    if (playerMap.ContainsKey(pArr[0])) {
                        playerMap[pArr[0]] = System.Convert.ToInt64(pArr[3]);
                    } else {
                        playerMap.Add(pArr[0], System.Convert.ToInt64(pArr[3]));
                    }
                } catch (Exception e) {
                    PSUtil.ThrowException(e.Message);
                } //handles exception for improper string formatting for the player.
            }

            /// update psFriends' profile if the user is a ps friend
            foreach (var pairs in psFriends) {
                if (playerMap.ContainsKey(pairs)) {
                    ProfileManager.UpdateLastSyncForUser(pairs, playerMap[pairs], true);
                    if (!psRecommendedFriends.Contains(pairs))
                        psRecommendedFriends.Add(pairs);
                }
            }

        }

        // The (int) cast truncates the timestamp to 32 bits before it is stored in a long.
        lastFBPlayingStatusSync = (int)PSUtil.GetCurrentTimestamp();
        GetMutualFriends();
    }

    //Code to get Online Notif for BackGround Notif
    public static string MakeOnlinePlayerNotifList() {
        StringBuilder data = new StringBuilder();
        HashSet<string> notifRefIdSet = new HashSet<string>();
        string gameRefId = "";
        string refId = "";
        foreach (var refid in gameFriends) {
            refId = refid;
            if (Game.BlockUserSurfacing(refId) || notifRefIdSet.Contains(refId)) {
                continue;
            }
            gameRefId = UIController.instance.GetGameReferenceFromRefIdForOnlineNotif(refid);
            EncodeDataForOnlineNotif(refId, gameRefId, data, 1);
            data.Append(";");
            notifRefIdSet.Add(refId);
        }
        foreach (var refid in fbPlayingFriends) {
            refId = refid;
            // A refid that is both a game friend and a playing friend is encoded once, with type
            // 1.
            if (gameFriends.Contains(refId) || Game.BlockUserSurfacing(refId) || notifRefIdSet.Contains(refId)) {
                continue;
            }
            gameRefId = UIController.instance.GetGameReferenceFromRefIdForOnlineNotif(refId);
            EncodeDataForOnlineNotif(refId, gameRefId, data, 0);
            data.Append(";");
            notifRefIdSet.Add(refId);
        }

        // Drops the trailing ';'. Result example: "r1:g1:1;r2:g2:0".
        if (!string.IsNullOrEmpty(data.ToString())) {
            data.Remove(data.Length - 1, 1);
        }

        return data.ToString();
    }

    /// <summary>
    /// Encodes the data for online notif according to RS , RSS & CR.
    /// </summary>
    /// <param name="refId">Ref identifier.</param>
    /// <param name="gameId">Game identifier.</param>
    /// <param name="data">Data.</param>
    /// <param name="friendType">Friend type.</param>
    private static void EncodeDataForOnlineNotif(string refId, string gameId, StringBuilder data, int friendType) {
        data.Append(refId);
        data.Append(":");
        data.Append(gameId);
        data.Append(":");
        data.Append(friendType);
    }

    /// <summary>
    /// Gets the type of the mutual friend.
    /// </summary>
    /// <returns>The mutual friend type.</returns>
    /// <param name="refId">Ref identifier.</param>
    public static string GetMutualFriend(string refId) {
        if (psMutualFriends.ContainsKey(refId)) {
            return psMutualFriends[refId];
        }
        return null;
    }


    /// <summary>
    /// Determines whether a given refid is suggested friend this_friend list.
    /// </summary>
    /// <returns><c>true</c> if this instance is suggested friend the specified refid; otherwise, <c>false</c>.</returns>
    /// <param name="refid">Refid.</param>
    public static bool IsSuggestedFriend(string refid) {
        if (suggestedFriends.Contains(refid)) {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Determines whether this instance is game friend the specified refid.
    /// </summary>
    /// <returns><c>true</c> if this instance is game friend the specified refid; otherwise, <c>false</c>.</returns>
    /// <param name="refid">Refid.</param>
    public static bool IsGameFriend(string refid) {
        if (gameFriends.Contains(refid)) {
            return true;
        }
        return false;
    }


    public static bool IsFbPlayingFriend(string refid) {
        foreach (var id in fbPlayingFriends) {
            if (id.Equals(refid))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Function to add a user to suggested friends.
    /// </summary>
    /// <param name="oppRefId"> pass the refid of the user.</param>
    public static void AddAsSuggestedFriend(string oppRefId) {
        // Only these bot or solo refids are refused. Other '%' bot refids can still be added.
        if (oppRefId.Equals("%BOT%") || oppRefId.Contains("%SOLOPLAY%") || oppRefId.Equals("%D0FTUEBOT%")) {
            return;
        } else {
            suggestedFriends.Add(oppRefId);
            dirtyBit = true;
            BottomButtonPanel.ShowOrHideFriendsTabNotifDot(true);
        }
    }

    /// <summary>
    /// Adds as game friend.
    /// </summary>
    /// <param name="oppRefId">Opp ref identifier.</param>
    public static void AddAsGameFriend(string oppRefId) {
        // A refid with a request already pending is ignored. The pending entry is cleared only
        // when the "af" or "rf" reply arrives.
        if (oppRefId.Equals("%BOT%") || gameFriendsToSync.Contains(oppRefId) || oppRefId.Contains("%SOLOPLAY%") || oppRefId.Equals("%D0FTUEBOT%")) {
            return;
        } else {
            gameFriendsToSync.Add(oppRefId);
            JSONObject json = new JSONObject();
            json = UserWrapper.GetUserInfo(json);
            json.AddField("pid", UserWrapper.SyncId);
            json.AddField("oid", oppRefId);
            ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "af", "friend", json, true);
        }
    }

    public static void RemoveFromSuggestedFriends(string refid) {
        suggestedFriends.Remove(refid);
    }

    public static void RemoveFromGameFriends(string refid) {
        gameFriends.Remove(refid);
    }


    public static void RemoveFriend(string oppRefId) {
        RemoveFromSuggestedFriends(oppRefId);
        // Suggested status is cleared at once. The server request goes out only for a current game
        // friend with no request pending.
        if (oppRefId.Equals("%BOT%") || gameFriendsToSync.Contains(oppRefId) || !IsGameFriend(oppRefId) || oppRefId.Contains("%SOLOPLAY%") || oppRefId.Equals("%D0FTUEBOT%")) {
            return;
        } else {
            gameFriendsToSync.Add(oppRefId);
            JSONObject json = new JSONObject();
            json = UserWrapper.GetUserInfo(json);
            json.AddField("pid", UserWrapper.SyncId);
            json.AddField("oid", oppRefId);
            ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "rf", "friend", json, true);
        }
    }

    /// <summary>
    /// Gets all friends from all sources.
    /// </summary>
    /// <returns>All friends.</returns>
    /// <param name="includeSuggested">Suggested friends are added if true.</param>
    /// <param name="sendTracking">Will send total friends tracking if true.</param>
    public static List<string> GetAllFriends(bool includeSuggested = false, bool sendTracking = false) {
        var fbFriendCount = 0;
        var gameFriendsCount = 0;
        List<string> friends = new List<string>();
        HashSet<string> addedFriends = new HashSet<string>();
        foreach (var refid in fbPlayingFriends) {
            // Playing friends come first, then game friends. Each refid is counted once, under the
            // first list that holds it, and empty or blocked refids are skipped.
            if (string.IsNullOrEmpty(refid) || addedFriends.Contains(refid) || Game.BlockUserSurfacing(refid)) {
                continue;
            }
            friends.Add(refid);
            fbFriendCount++;
            addedFriends.Add(refid);
        }
        foreach (var refid in gameFriends) {
            if (string.IsNullOrEmpty(refid) || addedFriends.Contains(refid) || Game.BlockUserSurfacing(refid)) {
                continue;
            }
            friends.Add(refid);
            gameFriendsCount++;
            addedFriends.Add(refid);
        }
        if (includeSuggested) {
            foreach (var refid in suggestedFriends) {
                if (string.IsNullOrEmpty(refid) || addedFriends.Contains(refid) || Game.BlockUserSurfacing(refid)) {
                    continue;
                }
                friends.Add(refid);
                addedFriends.Add(refid);
            }
        }
        if (sendTracking) {
            SendTotalFriendsTracking(fbFriendCount,gameFriendsCount);
        }
        return friends;
    }

    /// <summary>
    /// Gets the most recently played friends from *this_class*
    /// </summary>
    /// <returns>The list of active friends. Should be used in sorting friends view</returns>
    /// <param name="count">The count of friends needed</param>
    public static List<string> GetActiveFriendsList(int count = -1) {
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        HashSet<string> addedRids = new HashSet<string>();
        List<string> playedFriends = new List<string>();
        ProfileData pd = null;
        foreach (var refid in fbPlayingFriends) {
            if (Game.BlockUserSurfacing(refid)) {
                continue;
            }
            pd = ProfileManager.GetProfileData(refid);
            if (pd != null) {
                // A friend counts as active when their profile LastSync is under 7 * 24 * 3600 =
                // 604,800 units old, which is one week if in seconds. The friend type is recorded
                // as a side effect.
                if ((currentTimestamp - pd.LastSync) < 7 * 24 * 3600 && !addedRids.Contains(refid)) {
                    ProfileManager.UpdateFriendType(refid, FriendType.FbFriend);
                    playedFriends.Add(refid);
                    addedRids.Add(refid);
                }
            }
        }
        foreach (var refid in gameFriends) {
            if (Game.BlockUserSurfacing(refid)) {
                continue;
            }
            pd = ProfileManager.GetProfileData(refid);
            if (pd != null) {
                if ((currentTimestamp - pd.LastSync) < 7 * 24 * 3600 && !addedRids.Contains(refid)) {
                    ProfileManager.UpdateFriendType(refid, FriendType.InGameFriend);
                    playedFriends.Add(refid);
                    addedRids.Add(refid);
                }
            }
        }

        //For simplicity we are not merging
        playedFriends.Sort(ProfileData.SortByLastSyncDecreasing);
        // A negative count means no limit, and so does a count at or above the list size.
        if (count >= 0 && count < playedFriends.Count) {
            playedFriends = playedFriends.GetRange(0, count);
        }
        return playedFriends;
    }

    /// <summary>
    /// Gets the most recently played from Suggested
    /// </summary>
    /// <returns>The list of active suggested friends</returns>
    /// <param name="activeList">List of played friends, RefIds in this list are ignored</param>
    /// <param name="count">Number of refids to return</param>
    public static List<string> GetSuggestedFriendsList(List<string> activeList, int count = -1) {
        var currentTimestamp = PSUtil.GetCurrentTimestamp();
        var addedRids = new HashSet<string>();
        foreach(var rid in activeList) {
            addedRids.Add(rid);
        }
        var playedFriends = new List<string>();
        ProfileData pd = null;
        foreach (var refid in suggestedFriends) {
            if (Game.BlockUserSurfacing(refid)) {
                continue;
            }
            pd = ProfileManager.GetProfileData(refid);
            if (pd != null) {
                // Refids in activeList are left out, so suggested friends already shown as active
                // are not listed twice.
                if ((currentTimestamp - pd.LastSync) < 7 * 24 * 3600 && !addedRids.Contains(refid)) {
                    ProfileManager.UpdateFriendType(refid, FriendType.Suggested);
                    playedFriends.Add(refid);
                }
            }
        }

        //For simplicity we are not merging
        playedFriends.Sort(ProfileData.SortByLastSyncDecreasing);
        if (count >= 0 && count < playedFriends.Count) {
            playedFriends = playedFriends.GetRange(0, count);
        }
        return playedFriends;
    }

    /// <summary>
    /// Update Friend (game) list from previously saved data in local store
    /// </summary>
    /// <param name="loadedVersusStats">Dictionary of (Key) RefId: (Value) VersusStat serialized data</param>
    public static void UpdateFriendListsWithVersusStats(Dictionary<string, string> loadedVersusStats) {

        //If the lists are null, that might mean that there were no friends before... so just
        //instantiate an empty list
        if (gameFriends is null) {
            gameFriends = new HashSet<string>();
        }
        if (suggestedFriends is null) {
            suggestedFriends = new HashSet<string>();
        }

        //Deserialize the values and go through each on one at a time
        foreach (var versusStatSerialized in loadedVersusStats) {
            VersusStat stat = new VersusStat(versusStatSerialized.Value);
            //Ignore BOT's... the only versus played against bot is a temp record and flushed on exit
            if (stat.OppRefId.Equals("%BOT%")) {
                continue;
            }
            if (stat.FriendType == FriendType.Suggested) {
                suggestedFriends.Add(stat.OppRefId);
                RemoveFromGameFriends(stat.OppRefId);
            } else if (stat.FriendType == FriendType.InGameFriend) {
                gameFriends.Add(stat.OppRefId);
                RemoveFromSuggestedFriends(stat.OppRefId);
            }
        }
        ProfileManager.SyncFullProfiles(true);
        dirtyBit = true;
    }

    /// <summary>
    /// Gets a list of VersusStats that can be used in the Friend list
    /// </summary>
    /// <param name="sortType">How to sort the VersusStat, default is Last Played</param>
    /// <returns>A list of VersusStats</returns>
    public static List<VersusStat> GetSortedVersusFriends(FriendsSortingBy sortType = FriendsSortingBy.DefaultSorting) {
        var loadedVersusStats = VersusStatManager.LoadedVersusStats;

        //Deserialize the values and add to a list, except ignore BOTs
        List<VersusStat> stats = new List<VersusStat>();
        foreach (var versusStatSerialized in loadedVersusStats) {
            VersusStat stat = new VersusStat(versusStatSerialized.Value);
            if (stat.OppRefId != "%BOT%" && !Game.BlockUserSurfacing(stat.OppRefId) &&
                !stat.OppRefId.Contains("%SOLOPLAY%") && !stat.OppRefId.Equals("%D0FTUEBOT%")) {
                stats.Add(stat);
            }
        }

        //Only if sortType is GameCount sort that way, otherwise use DefaultSorting (which is incrementing sort)
        if (sortType == FriendsSortingBy.SortingByGameCount) {
            stats.Sort(VersusStat.SortVersusByGameCountHelper());
        }
        return stats;
    }

    public static List<string> GetListOfRandomFriends(int count) {

        List<string> refIdList = new List<string>();

        List<string> gameFriendList = gameFriends.ToList();
        // numPlayingFriends is min(fbPlayingFriends.Count, count). Example: count 5 with 3 playing
        // friends gives 3 playing picks and a deficit of 2 to fill from game friends.
        int numPlayingFriends = fbPlayingFriends.Count < count ? fbPlayingFriends.Count : count;
        int deficit = 0;
        int maskFriends = 0;
        if (fbPlayingFriends.Count < count) {
            deficit = count - fbPlayingFriends.Count;
        }
        // If game friends can't cover the deficit, the deficit shrinks to what exists. Example:
        // count 5, 3 playing friends and 1 game friend gives deficit 1 and maskFriends 1.
        if (gameFriendList.Count < deficit) {
            deficit = gameFriendList.Count;
            maskFriends = count - deficit - numPlayingFriends;
        }

        int[] weighted_fb_playing_arr = new int[fbPlayingFriends.Count];
        for (int i = 0; i < weighted_fb_playing_arr.Length; i++) {
            weighted_fb_playing_arr[i] = 1;
        }

        // Each pick zeroes the chosen weight, so a friend is drawn at most once. The loop never
        // runs past the array because numPlayingFriends is at most its length.
        for (int i = 0; i < numPlayingFriends; i++) {
            var selectedInd = Util.SelectWeightedRandom(weighted_fb_playing_arr);
            weighted_fb_playing_arr[selectedInd] = 0;
            refIdList.Add(fbPlayingFriends[selectedInd]);
        }

        int[] weightedGameFriends = new int[gameFriendList.Count];
        for (int i = 0; i < weightedGameFriends.Length; i++) {
            weightedGameFriends[i] = 1;
        }

        for (int i = 0; i < deficit; i++) {
            var selectedInd = Util.SelectWeightedRandom(weightedGameFriends);
            weightedGameFriends[selectedInd] = 0;

            var refid = gameFriendList[selectedInd];
            // A game friend with no profile data is skipped and not replaced, so the result can be
            // shorter than count.
            var pd = ProfileManager.GetProfileData(refid);
            if (pd == null) {
                continue;
            }
            refIdList.Add(pd.RefId);
        }

        return refIdList;
    }


    /// <summary>
    /// Converts the refid list to player info list.
    /// </summary>
    /// <returns>The refid list to player info list.</returns>
    /// <param name="refidList">Refid list.</param>
    public static List<PlayerInfo> ConvertRefidListToPlayerInfoList(List<string> refidList) {
        List<PlayerInfo> playerList = new List<PlayerInfo>();
        var refCount = refidList.Count;
        for (var i = 0; i < refCount; i++) {
            var refId = refidList[i];
            var pd = ProfileManager.GetProfileData(refId);
            if (pd == null) {
                continue;
            }

            //direct constructor as this is from ps server
            PlayerInfo playerInfo = new PlayerInfo(pd.Name, pd.FbId, pd.RefId);
            playerList.Add(playerInfo);
        }
        return playerList;
    }

    /// <summary>
    /// Function to return the most played friends.
    /// </summary>
    /// <param name="friendCount"> number of most played friends to return.</param>
    /// <returns>The string of refids</returns>
    public static HashSet<string> GetTopFriends(int friendCount) {
        HashSet<string> toReturn = new HashSet<string>();
        int addCount = -1;
        List<string> friendsList;
        if (Util.IsFbLoggedIn()) {
            friendsList = new List<string>(fbPlayingFriends);
        } else {
            friendsList = new List<string>(psFriends);
        }
        int count = friendsList.Count;
        if (count < friendCount) {
            addCount = count;
        } else {
            addCount = friendCount;
        }

        var tempList = new List<string>(friendsList);
        // addCount is min(count, friendCount) here, so GetRange(0, addCount) stays in bounds. The
        // Count > 0 guard skips sorting an empty list.
        if (tempList.Count > 0 && tempList.Count >= addCount) {
            tempList.Sort(SortPlayersByMovesPlayed);
            tempList = tempList.GetRange(0, addCount);
            for (var i = 0; i < addCount; i++) {
                if (string.IsNullOrEmpty(tempList[i])) {
                    continue;
                }
                toReturn.Add(tempList[i]);
            }
        }
        // Fills what fb or ps friends left unfilled with game friends, capped at the number of
        // game friends. Example: friendCount 5 with 2 found and 10 game friends asks for 3.
        addCount = friendCount - toReturn.Count;
        if (addCount > 0) {
            var compareCount = gameFriends.Count;
            if (compareCount < addCount) {
                addCount = compareCount;
            }
        }
        // Game friends already taken in the first pass collapse in the HashSet, so the result can
        // hold fewer than friendCount before the bot fill.
        var friendsList2 = new List<string>(gameFriends.ToList());//Clone the current set
        // When addCount is 0 or negative this block still runs. A negative addCount makes GetRange
        // throw, so this relies on toReturn never holding more than friendCount entries.
        if (friendsList2.Count > 0 && friendsList2.Count >= addCount) {

            friendsList2.Sort(SortPlayersByMovesPlayed);
            friendsList2 = friendsList2.GetRange(0, addCount);
            for (var i = 0; i < addCount; i++) {
                if (string.IsNullOrEmpty(friendsList2[i])) {
                    continue;
                }
                toReturn.Add(friendsList2[i]);
            }
        }

        // Whatever is still missing is padded with bot refids from Constants.GET_BOT_INFO(0), (1)
        // and so on, so the set reaches friendCount unless those refids collide.
        addCount = friendCount - toReturn.Count;
        for (int i = 0; i < addCount; i++) {
            toReturn.Add(Constants.GET_BOT_INFO(i)["refid"]);
        }
        return toReturn;
    }

    /// <summary>
    /// Function to sort players by number of games played.. to use with GetTop Friends
    /// </summary>
    /// <param name="refId1"></param>
    /// <param name="refId2"></param>
    /// <returns></returns>
    private static int SortPlayersByMovesPlayed(string refId1, string refId2) {
        var pd1 = ProfileManager.GetProfileData(refId1);
        var pd2 = ProfileManager.GetProfileData(refId2);
        // Profiles with no data sort ahead of those with data. Those with data are ordered by
        // TotalTurnCount, highest first.
        if (pd1 == null && pd2 == null) {
            return 0;//Both are same lets keep them in sync
        } else if (pd1 == null) {
            return -1;//its null take it from pos0 and place it in pos1
        } else if (pd2 == null) {
            return 1;//Its already in pos1
        } else {
            return pd2.TotalTurnCount.CompareTo(pd1.TotalTurnCount);//reversing to get descending order
            
        }
    }

    /// <summary>
    /// Function to get profile data of ps Friends when they come online in the notification
    /// </summary>
    /// <param name="refId"></param>
    /// <param name="pd"></param>
    public static bool  GetPsFriendProfileData(string refId, out ProfileData pd) {
        bool isPsFriend = false;
        pd = null;
        // Only psFriendsPlayerInfoMap is consulted. The ProfileData built holds just the refid,
        // name and Facebook id.
        if(psFriendsPlayerInfoMap == null)
        {
            return false;
        }
        if (psFriendsPlayerInfoMap.ContainsKey(refId)) {
            var playerInfo = psFriendsPlayerInfoMap[refId];
            pd = new ProfileData();
            pd.RefId = playerInfo.RefId;
            pd.Name = playerInfo.Name;
            pd.FbId = playerInfo.FbId;
            isPsFriend = true;
        }
        return isPsFriend;
    }

}
