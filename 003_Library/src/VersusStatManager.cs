/*
 * Keeps the signed-in user's head-to-head records in two maps. One holds encoded lines by opponent
 * id, as read from disk or the server; the other holds VersusStat objects built on demand and
 * changed by games and friend actions. Save folds dirty objects back into lines and writes the
 * per-user file, whose first line holds the last upload time followed by a colon.
 * SyncVersusStatsToS3 saves and uploads the same text when PSUtil.passesBasicSyncChecks allows,
 * and FetchVersusStatsFromS3 downloads it. The download callback merges server lines over local
 * ones, saves, then reloads.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class VersusStatManager {
    private const string VSTAT_OLD_USER_LOAD = "vstat_old_user";
    public const string VSTAT_FAILURE_FLAG = "vstat_failure_flag";
    private const string FILENAME = "h2hstat.dat";
    private static bool versusStatDataLoaded = false;
    private static bool versusStatFetchInProgress = false;
    private static long lastStatSyncToS3 = 0;
    private static long lastStatDownloadStart = 0;
    public const int UPLOAD_INTERVAL = 60;
    /// <summary>
    /// Opponent id to encoded line; this is the map that gets written, so a change persists only
    /// after Save copies it here.
    /// </summary>
    private static Dictionary<string, string> loadedVersusStats = new Dictionary<string, string>();
    /// <summary>
    /// Live objects; one built from a stored line enters this map only when an update method puts
    /// it there.
    /// </summary>
    public static Dictionary<string, VersusStat> versusStats = new Dictionary<string, VersusStat>();

    public static Dictionary<string, string> LoadedVersusStats {
        get => loadedVersusStats;
    }

    public static void Load(bool serverFetch = false) {
        // A server-triggered load reads the file again even when data is already loaded.
        if (versusStatDataLoaded && !serverFetch) {
            return;
        }

        var tempString = Util.LoadTextFromFile(UserWrapper.SyncId + "_" + FILENAME);
        // Both maps are replaced, discarding unsaved object changes, which is why
        // DownloadVersusStatsCallback saves before reloading.
        loadedVersusStats = new Dictionary<string, string>();
        versusStats = new Dictionary<string, VersusStat>();

        if (!string.IsNullOrEmpty(tempString)) {
            var versusStatsArray = tempString.Split('\n');
            // A split limit of two cuts only at the first colon: the header "500:" yields its
            // number, and each record's text before its first colon is the opponent id.
            var tokens = versusStatsArray[0].Split(new char[1] {':'}, 2);
            lastStatSyncToS3 = System.Convert.ToInt64(tokens[0]);
            for (int i = 1; i < versusStatsArray.Length; i++) {
                loadedVersusStats.Add(versusStatsArray[i].Split(new char[1] {':'}, 2)[0], versusStatsArray[i]);
            }

            if (serverFetch) {
                FriendsDataManager.UpdateFriendListsWithVersusStats(loadedVersusStats);
            }
        }
        else if (!versusStatFetchInProgress) {
            // With no local file, a download starts. Once per install, guarded by a PlayerPrefs
            // key, recent games are replayed into the stats. The nested Load that each replay
            // triggers through GetVersusStatObject finds the fetch flag already set and only marks
            // the data as loaded.
            FetchVersusStatsFromS3();
            if (!PlayerPrefs.HasKey(VSTAT_OLD_USER_LOAD)) {
                PlayerPrefs.SetInt(VSTAT_OLD_USER_LOAD, 1);
                var recentGames = UIController.cmpList;
                if (recentGames != null) {
                    foreach (MultiPlayerGame mp in recentGames) {
                        UpdateVersusStats(mp, mp.GetOpponentRefId());
                    }
                }

                PlayerPrefs.Save();
            }
        }

        versusStatDataLoaded = true;
    }


    public static void Save(bool serverSave = false) {
        //We save only locally if we are not fetching this information from the server
        //If we are saving the server data, we also force a save locally
        if (!versusStatDataLoaded && !serverSave) {
            return;
        }

        // A server save always writes, even when nothing is dirty.
        var persistentDataChanged = serverSave;
        // One builder serves every record, since GetEncodedString clears it each time.
        StringBuilder localStringBuilder = new StringBuilder();
        foreach (KeyValuePair<string, VersusStat> keys in versusStats) {
            if (keys.Value.IsDirty) {
                loadedVersusStats[keys.Value.OppRefId] = keys.Value.GetEncodedString(localStringBuilder);
                persistentDataChanged = true;
                keys.Value.IsDirty = false;
            }
        }

        if (persistentDataChanged) {
            Util.WriteTextToFile(UserWrapper.SyncId + "_" + FILENAME, GetVersusStatString());
        }
    }

    /// <summary>
    /// Builds a header line followed by one line per record, then drops the final newline. An empty
    /// store gives just "0:" when the sync time is 0, and one record gives "0:", a newline, then
    /// that record's line.
    /// </summary>
    private static string GetVersusStatString() {
        StringBuilder serverStringBuilder = new StringBuilder();
        serverStringBuilder.Append(lastStatSyncToS3);
        serverStringBuilder.Append(":");
        serverStringBuilder.Append("\n");
        foreach (KeyValuePair<string, string> pair in loadedVersusStats) {
            serverStringBuilder.Append(pair.Value);
            serverStringBuilder.Append("\n");
        }

        //To delete the newline character added at the end
        serverStringBuilder.Remove(serverStringBuilder.Length - 1, 1);
        return serverStringBuilder.ToString();
    }

    public static VersusStat GetVersusStatObject(string oppRefId, bool createIfDoesNotExist = false) {
        if (!versusStatDataLoaded) {
            Load();
        }

        VersusStat versusStat = null;
        bool validObject = versusStats.TryGetValue(oppRefId, out versusStat);
        // Lookup order is live object, then stored line, then a new record when creation is
        // allowed; otherwise null is returned.
        if (versusStat == null) {
            var friendTypeString = FriendsDataManager.TypeOfFriend(oppRefId);

            if (loadedVersusStats.ContainsKey(oppRefId)) {
                versusStat = new VersusStat(loadedVersusStats[oppRefId]);
                // A stored record becomes FbFriend when the friend data says so; the setter leaves
                // it clean, and the object is not put into versusStats here.
                if (friendTypeString.Equals("friends")) {
                    versusStat.FriendType = FriendType.FbFriend;
                }
            }
            else {
                if (createIfDoesNotExist == false) {
                    return versusStat;
                }

                // New records default to Suggested, and those are registered with
                // FriendsDataManager as suggested friends.
                var friendType = FriendType.Suggested;
                if (friendTypeString.Equals("friends")) {
                    friendType = FriendType.FbFriend;
                }

                versusStat = new VersusStat(oppRefId, friendType);
                if (friendType == FriendType.Suggested) {
                    FriendsDataManager.AddAsSuggestedFriend(oppRefId);
                }

                versusStats.Add(oppRefId, versusStat);
            }
        }

        return versusStat;
    }

    private static bool CheckForFriendStats(string oppRefId) {
        if (!versusStatDataLoaded) {
            Load();
        }

        // Either map counts, so a record that is stored but not yet built is found.
        if (versusStats.ContainsKey(oppRefId) || loadedVersusStats.ContainsKey(oppRefId)) {
            return true;
        }

        return false;
    }

    //--------------------Game updates--------------
    private static void UpdateFriendType(string oppRefId, FriendType friendType) {
        var versusStat = GetVersusStatObject(oppRefId, true);
        versusStat.UpdateFriendType(friendType);
        // Storing the object makes a record built from a stored line visible to Save.
        versusStats[oppRefId] = versusStat;
    }


    public static void UpdateVersusStats(MultiPlayerGame mp, string oppRefId) {
        var versusStat = GetVersusStatObject(oppRefId, true);
        versusStat.UpdateStats(mp);
        versusStats[oppRefId] = versusStat;
    }

    public static void AddAsInGameFriend(string oppRefId) {
        UpdateFriendType(oppRefId, FriendType.InGameFriend);
    }

    public static void BlockFriend(string oppRefId) {
        // The friend type changes only for opponents with stats, but the friend is removed either
        // way.
        if (CheckForFriendStats(oppRefId)) {
            UpdateFriendType(oppRefId, FriendType.Blocked);
        }

        FriendsDataManager.RemoveFriend(oppRefId);
    }

    public static void UnblockFriend(string oppRefId) {
        // Without stats nothing changes; otherwise Facebook friends return to FbFriend and
        // everyone else becomes Suggested again.
        if (CheckForFriendStats(oppRefId)) {
            var friendTypeString = FriendsDataManager.TypeOfFriend(oppRefId);
            if (friendTypeString.Equals("friends")) {
                UpdateFriendType(oppRefId, FriendType.FbFriend);
            }
            else {
                UpdateFriendType(oppRefId, FriendType.Suggested);
                FriendsDataManager.AddAsSuggestedFriend(oppRefId);
            }
        }
    }

    public static void SyncVersusStatsToS3() {
        if (!versusStatDataLoaded) {
            Load();
        }

        // No upload runs while a download is pending, so server data is merged before local data
        // is pushed.
        if (versusStatFetchInProgress) {
            return;
        }

        if (!PSUtil.passesBasicSyncChecks(lastStatSyncToS3, UPLOAD_INTERVAL)) {
            return;
        }

        // The time is stamped before Save, so both the local file and the uploaded text carry it.
        lastStatSyncToS3 = Game.ServerTime; //setting it has to be different from zero, so not caring for errors
        Save();

        var serverString = GetVersusStatString();
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        // Uploaded as the user's SyncId plus ".txt" under "vs_st", the same path
        // FetchVersusStatsFromS3 reads.
        conn.UploadTextFileToS3(
            serverString, UserWrapper.SyncId + ".txt", "vs_st");
    }

    public static void FetchVersusStatsFromS3() {
        // A pending download blocks a new one only until the interval check passes again, so a
        // stalled request can be retried.
        if (versusStatFetchInProgress && !PSUtil.passesBasicSyncChecks(lastStatDownloadStart, UPLOAD_INTERVAL)) {
            return;
        }

        versusStatFetchInProgress = true;
        lastStatDownloadStart = PSUtil.GetCurrentTimestamp();
        var url = Constants.Setting("VERSUS_STATS_SERVER", "https://s3-us-west-2.amazonaws.com/") + "ps-wordwars/vs_st/" + UserWrapper.SyncId + ".txt";
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.downloadNormalFile(url, "", DownloadVersusStatsCallback, VersusStatsFailureCallback);
    }

    public static void DownloadVersusStatsCallback(string data, string version) {
        // The order matters: merge first, force a save so the merged lines reach the file, then
        // reload from the file, which also passes the stats to FriendsDataManager.
        versusStatFetchInProgress = false;
        LoadVersusStatsFetchedFromS3(data);
        Save(true);
        Load(true);
        PlayerPrefs.DeleteKey(VSTAT_FAILURE_FLAG);
        PlayerPrefs.Save();
    }

    private static void LoadVersusStatsFetchedFromS3(string data) {
        var versusStatsArray = data.Split('\n');
        var tokens = versusStatsArray[0].Split(new char[1] {':'}, 2);
        lastStatSyncToS3 = System.Convert.ToInt64(tokens[0]);
        var opponentRefId = "";

        //Edge case where the user deletes this local file but has played games to opponents before.
        for (int i = 1; i < versusStatsArray.Length; i++) {
            opponentRefId = versusStatsArray[i].Split(new char[1] {':'}, 2)[0];
            // Server lines replace local lines for the same opponent; lines that exist only
            // locally stay.
            if (loadedVersusStats.ContainsKey(opponentRefId)) {
                loadedVersusStats[opponentRefId] = versusStatsArray[i];
            }
            else {
                loadedVersusStats.Add(opponentRefId, versusStatsArray[i]);
            }

            // Dropping the live object makes the next lookup rebuild it from the server line, and
            // its unsaved changes are lost.
            if (versusStats.ContainsKey(opponentRefId)) {
                versusStats.Remove(opponentRefId);
            }
        }
    }

    public static void VersusStatsFailureCallback(long responseCode, string error) {
        versusStatFetchInProgress = false;
        // A 403 clears the failure flag just as a success does; any other code sets it.
        if (responseCode != 403) //Access denied
        {
            PlayerPrefs.SetInt(VSTAT_FAILURE_FLAG, 1);
            PlayerPrefs.Save();
        }
        else {
            PlayerPrefs.DeleteKey(VSTAT_FAILURE_FLAG);
            PlayerPrefs.Save();
        }
    }

    //-------Clean U-------
    public static void ResetLocalInformation() {
        // Clears session state so the next Load reads the current user's file; the
        // fetch-in-progress flag is left as it is.
        versusStatDataLoaded = false;
        lastStatDownloadStart = 0;
        loadedVersusStats.Clear();
        versusStats.Clear();
        lastStatSyncToS3 = 0;
    }
}
