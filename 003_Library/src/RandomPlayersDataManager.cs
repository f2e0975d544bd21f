/*
 * Turns a server string of comma-separated player records, each a colon-separated field list, into
 * a JSON list of candidate opponents. The same pass stores full profiles in ProfileManager and
 * records the ids in UIController. DecodeRandomPlayers handles fresh server data: it decodes it,
 * saves the raw string for LoadRandomPlayersFromLocal to decode again later, builds the best-match
 * list and raises BestMatchListCreated. MakeBestMatchList fills up to 31 slots in three tiers.
 * First come up to nine recently active friends, then a share of the server's players that grows
 * with Game.TotalTurnCount, then bots, and the result is shuffled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomPlayersDataManager {
    public static Action BestMatchListCreated;

    public static void OnBestMatchListCreated() {
        BestMatchListCreated?.Invoke();
    }

    public static void DecodeRandomPlayers(string plData2) {
        var newRandom = decodeRandomPlayer(plData2);
        UIController.instance.randomPlayersFromServer = newRandom;
        // A null decode or a null list is replaced by an empty list, so readers never see null;
        // only a usable list raises OnRealPlayersFetched.
        if (UIController.instance.randomPlayersFromServer == null ||
            UIController.instance.randomPlayersFromServer.list == null) {
            UIController.instance.randomPlayersFromServer = new JSONObject();
            UIController.instance.randomPlayersFromServer.list = new List<JSONObject>();
        }
        else {
            GameEvents.RaiseOnRealPlayersFetched();
        }

        // The raw text is stored rather than the decoded JSON, so a reload repeats the full
        // decode, profile updates included.
        SaveRandomPlayers(plData2);
        BestMatchScroll.BestMatchList = MakeBestMatchListNew(newRandom);


        OnBestMatchListCreated();
    }

    private static JSONObject decodeRandomPlayer(string arr) {
        var randomPlayers = new JSONObject();
        var currentTimestamp = PSUtil.GetCurrentTimestamp();

        // The id list is rebuilt from scratch on each decode.
        UIController.instance.randomPlayerRefids.Clear();
        var playerList = arr.Split(',');
        foreach (var player in playerList) {
            try {
                var playerData = player.Split(':');
                // The local user's own record is skipped.
                if (playerData[0].Equals(UserWrapper.SyncId)) {
                    continue;
                }

                // Fields 0 to 5 are required; a shorter record throws, is reported below, and the
                // loop moves on.
                var playerJSON = new JSONObject();
                playerJSON.SetField("r", playerData[0]);
                playerJSON.SetField("n", playerData[1]);
                playerJSON.SetField("fb", playerData[2]);
                playerJSON.SetField("lp", Convert.ToInt32(playerData[3]));
                playerJSON.SetField("t", Convert.ToInt32(playerData[4]));
                playerJSON.SetField("nopg", Convert.ToInt32(playerData[5]));
                // The JSON entry is added before the optional fields are parsed, so it stays in
                // the list even if a later field fails.
                randomPlayers.Add(playerJSON);

                var refid = playerData[0];
                var name = playerData[1];
                var fbID = playerData[2];
                var lastActive = Convert.ToInt64(playerData[3]);
                var noPersonalityGenerated = Convert.ToInt32(playerData[5]);

                // Records longer than nine fields carry profile data at indexes 6 to 13. Optional
                // groups follow at lengths of 17, 18, 19, 23, 24, 25 and 26 or more, and any
                // absent group keeps the defaults set here.
                if (playerData.Length > 9) {
                    var elo = Convert.ToInt32(playerData[6]);
                    var communicationCase = Convert.ToInt32(playerData[7]);
                    var displayIndex = Convert.ToInt32(playerData[8]);
                    var score = Convert.ToInt32(playerData[9]);
                    var gameCount = Convert.ToInt32(playerData[10]);
                    var expected_score_per_game = Convert.ToInt32(playerData[11]);
                    var ngp = Convert.ToInt32(playerData[12]);
                    var avatar = playerData[13];
                    var abuse = 0;
                    var licenseTitle = "";
                    var licenseStatus = "";
                    if (playerData.Length >= 17) {
                        abuse = Convert.ToInt32(playerData[14]);
                        licenseStatus = playerData[15];
                        licenseTitle = playerData[16];
                    }

                    int expetedScore = 0;
                    // Expected score per game, rounded up: 250 over 3 games gives 83.33 and so 84;
                    // with no games it stays 0.
                    if (ngp > 0) {
                        expetedScore = Mathf.CeilToInt((float) expected_score_per_game / ngp);
                    }

                    int abLvL = 0;
                    if (playerData.Length >= 18) {
                        // TryParse leaves 0 on a malformed value instead of failing the record.
                        Int32.TryParse(playerData[17], out abLvL);
                    }

                    long elitePassStart = 0;
                    string cosmeticAvatar = "";
                    string cosmeticLicense = "";
                    int currentBoardLevel = 0;
                    int cosmeticAbLvl = 0;

                    if (playerData.Length >= 19) {
                        Int64.TryParse(playerData[18], out elitePassStart);
                    }

                    if (playerData.Length >= 23) {
                        cosmeticAvatar = playerData[19];
                        Int32.TryParse(playerData[20], out cosmeticAbLvl);
                        Int32.TryParse(playerData[21], out currentBoardLevel);
                        cosmeticLicense = playerData[22];
                    }

                    string wwblitz_abLvlStatus = "";
                    string wwblitz_cosmeticAbLvlStatus = "";

                    if (playerData.Length > 23) {
                        wwblitz_abLvlStatus = playerData[23];
                    }

                    if (playerData.Length > 24) {
                        wwblitz_cosmeticAbLvlStatus = playerData[24];
                    }

                    long BoardLevelElitePassStart = 0;
                    if (playerData.Length > 25) {
                        Int64.TryParse(playerData[25], out BoardLevelElitePassStart);
                    }

                    ProfileData profileData = ProfileData.consumeServerData(refid, lastActive, noPersonalityGenerated,
                        name, elo, communicationCase, displayIndex, fbID,
                        expetedScore, score, gameCount, avatar, licenseTitle, abuse, licenseStatus, abLvL,
                        elitePassStart, cosmeticAvatar, cosmeticAbLvl, currentBoardLevel, cosmeticLicense,
                        wwblitz_abLvlStatus, wwblitz_cosmeticAbLvlStatus, BoardLevelElitePassStart);
                    // Each stored profile is stamped with this decode's timestamp, and the profile
                    // store is marked for saving.
                    ProfileManager.profileMap[refid] = profileData;
                    ProfileManager.SetLastSyncTimeForProfile(refid, currentTimestamp);
                    ProfileManager.dirtyBit = true;
                }

                // Ids stay unique and in record order; short records without profile data are
                // collected too.
                if (UIController.instance.randomPlayerRefids.Contains(refid) == false) {
                    UIController.instance.randomPlayerRefids.Add(refid);
                }
            }
            catch (Exception e) {
                // A failing record is reported by message and skipped; the others still decode.
                PSUtil.ThrowException(e.Message);
            }
        }

        return randomPlayers;
    }

    private static void SaveRandomPlayers(string data) {
        Util.WriteTextToFile("randomPlayers3.dat", data);
    }

    public static void LoadRandomPlayersFromLocal() {
        string randomPlayerData = "";
        try {
            // Read failures are swallowed, and an empty result falls through to the next source.
            randomPlayerData = Util.LoadTextFromFile("randomPlayers3.dat");
        }
        catch (Exception) {
        }

        if (string.IsNullOrEmpty(randomPlayerData)) {
            try {
                // Second source, read with LoadFromFile and cast to a string when present.
                var data = Util.LoadFromFile("randomPlayers2.dat");
                if (data != null) {
                    randomPlayerData = (string) data;
                }
            }
            catch (Exception) {
            }
        }

        if (!string.IsNullOrEmpty(randomPlayerData)) {
            // Decoding local data also refreshes profiles and the id list, as a server decode
            // does.
            var triadList = decodeRandomPlayer(randomPlayerData);
            UIController.instance.randomPlayersFromServer = new JSONObject();
            var unSpecifiedSizedPlayerList = triadList.list;
            if (!PSUtil.CheckIfListIsNullAndEmpty(unSpecifiedSizedPlayerList)) {
                // The list is shuffled in place; no best-match list is built and no event is
                // raised on this path.
                PSUtil.Shuffle(unSpecifiedSizedPlayerList);
                UIController.instance.randomPlayersFromServer.list = unSpecifiedSizedPlayerList;
            }
            else {
                Debug.LogWarning("Random players not found locally");
            }
        }
        else {
            Debug.LogWarning("Random players not found locally");
        }

        // Guarantees a non-null list whatever happened above.
        if (UIController.instance.randomPlayersFromServer == null ||
            UIController.instance.randomPlayersFromServer.list == null) {
            UIController.instance.randomPlayersFromServer = new JSONObject();
            UIController.instance.randomPlayersFromServer.list = new List<JSONObject>();
        }
    }

    public static List<JSONObject> MakeBestMatchListNew(JSONObject randomList) => MakeBestMatchList(randomList);

    private static List<JSONObject> MakeBestMatchList(JSONObject randomList) {
        List<JSONObject> finalList = new List<JSONObject>();
        HashSet<string> refSet = new HashSet<string>();
        List<JSONObject> realFriends = new List<JSONObject>();
        List<JSONObject> realPsFriends = new List<JSONObject>();
        List<JSONObject> realRandomList = new List<JSONObject>();
        List<JSONObject> realList = new List<JSONObject>();
        int cnt = 0;
        ProfileData profile;

        // Share of the 31 slots left for bots after real players: 0.7 below 10 turns, 0.4 below
        // 20, 0.2 below 50, else 0.1.
        float allowedPercentage = 0.7f;
        if (Game.TotalTurnCount < 10) {
            allowedPercentage = 0.7f;
        }
        else if (Game.TotalTurnCount < 20) {
            allowedPercentage = 0.4f;
        }
        else if (Game.TotalTurnCount < 50) {
            allowedPercentage = 0.2f;
        }
        else {
            allowedPercentage = 0.1f;
        }

        const int TOTAL_BEST_MATCHES = 31;
        // The cast truncates: 0.3 times 31 is 9.3, giving 9 real-player slots; the other tiers
        // give 18, 24 and 27.
        int overallSizeForRealPlayersAllowed = (int)((1 - allowedPercentage) * TOTAL_BEST_MATCHES);

        // The constant is one week in seconds, so LastSync is compared as a value in seconds.
        long weekStartForValidity = PSUtil.GetCurrentTimestamp() - 7 * 24 * 3600; // Play or see a person play a min of 1 game in every 7 days

        //now we add FB friends & PS mutuals
        for (int i = 0; i < FriendsDataManager.fbPlayingFriends.Count && cnt < 9; i++) {
            // Keeps up to nine Facebook friends, counting only those added. Profiles that are
            // missing, in an open game, blocked or not synced within the week are skipped.
            profile = ProfileManager.GetProfileData(FriendsDataManager.fbPlayingFriends[i], false);
            if (profile == null ||
                UIController.instance.openGameRidMap.Contains(profile.RefId) ||
                Game.BlockUserSurfacing(profile.RefId)) {
                continue;
            }

            //Inactive players are not shown in list. Privacy
            if (profile.LastSync > weekStartForValidity) {
                var jPlayer = new JSONObject();
                jPlayer.AddField("n", profile.Name);
                jPlayer.AddField("fb", profile.FbId);
                jPlayer.AddField("r", profile.RefId);
                realFriends.Add(jPlayer);
                cnt++;
            }
        }

        cnt = 0;
        // Same filter for up to nine mutual friends, which also excludes the user's own id.
        foreach (var profileData in FriendsDataManager.psMutualFriends) {
            if (cnt >= 9) break;

            profile = ProfileManager.GetProfileData(profileData.Key, false);
            if (profile == null ||
                UIController.instance.openGameRidMap.Contains(profile.RefId) ||
                UserWrapper.SyncId == profile.RefId ||
                Game.BlockUserSurfacing(profile.RefId)
            ) {
                continue;
            }

            if (profile.LastSync > weekStartForValidity) {
                var jPlayer = new JSONObject();
                jPlayer.AddField("n", profile.Name);
                jPlayer.AddField("fb", profile.FbId);
                jPlayer.AddField("r", profile.RefId);
                realPsFriends.Add(jPlayer);
                cnt++;
            }
        }

        int fbIndex = 0;
        int psIndex = 0;
        int fbListCount = realFriends.Count;
        int psListCount = realPsFriends.Count;
        int friendsAdded = 0;
        // Alternates one Facebook friend and one mutual friend, skipping ids already taken, until
        // nine are in or both lists run out. Facebook [A,B] and mutual [B,C] give A and B. In the
        // next pass B is a duplicate, which also skips the mutual step, and C follows.
        while (friendsAdded < 9) {
            if (fbIndex >= fbListCount && psIndex >= psListCount) break;

            if (fbIndex < fbListCount) {
                string refID = realFriends[fbIndex].GetField("r").str;
                if (!refSet.Contains(refID)) {
                    finalList.Add(realFriends[fbIndex]);
                    refSet.Add(refID);
                    fbIndex++;
                    friendsAdded++;
                }
                else {
                    fbIndex++;
                    continue;
                }
            }

            if (psIndex < psListCount && friendsAdded < 9) {
                string refid = realPsFriends[psIndex].GetField("r").str;
                if (!refSet.Contains(refid)) {
                    finalList.Add(realPsFriends[psIndex]);
                    refSet.Add(refid);
                    psIndex++;
                    friendsAdded++;
                }
                else {
                    psIndex++;
                }
            }
        }

        int realFriendsCnt = friendsAdded;

        // Never negative: at most nine friends are added, and the smallest real-player allowance
        // is nine.
        int allowedNumberOfRealPlayers = overallSizeForRealPlayersAllowed - finalList.Count;
        if (!PSUtil.CheckIfListIsNullAndEmpty(randomList.list)) {
            for (int i = 0; i < randomList.list.Count; i++) {
                string refId = randomList.list[i].GetField("r").str;
                if (UIController.instance.openGameRidMap.Contains(refId) ||
                    UserWrapper.SyncId == refId || Game.BlockUserSurfacing(refId)) {
                    continue;
                }

                // Entries with an empty "fb" but a name go to realList, entries with an "fb" value
                // go to realRandomList, and entries with neither are dropped; open-game, own and
                // blocked ids are skipped first.
                if (randomList.list[i].GetField("fb").str == "") {
                    if (randomList.list[i].GetField("n").str != "")
                        realList.Add(randomList.list[i]);
                }
                else {
                    realRandomList.Add(randomList.list[i]);
                }
            }

            int randomListCount = realRandomList.Count;
            int realListCount = realList.Count;

            // Only when there are more candidates than slots: 60 percent go to realRandomList and
            // the rest to realList, and slots one list cannot fill pass to the other. With 15
            // slots the split is 9 and 6, and if realRandomList holds 4, realList may take 11.
            if (realRandomList.Count + realList.Count > allowedNumberOfRealPlayers) {
                // Convert.ToInt32 rounds to the nearest integer, halves to even: 9 slots give 5.4
                // and so 5.
                randomListCount = Convert.ToInt32(allowedNumberOfRealPlayers * 0.6);
                realListCount = allowedNumberOfRealPlayers - randomListCount;
                if (randomListCount > realRandomList.Count) {
                    realListCount += randomListCount - realRandomList.Count;
                }
                else if (realListCount > realList.Count) {
                    randomListCount += realListCount - realList.Count;
                }
            }

            cnt = 0;

            // Both picks follow list order and skip ids already chosen, such as a friend who also
            // came from the server.
            for (int i = 0; i < realRandomList.Count && cnt < randomListCount; i++) {
                if (!refSet.Contains(realRandomList[i].GetField("r").str)) {
                    finalList.Add(realRandomList[i]);
                    refSet.Add(realRandomList[i].GetField("r").str);
                    cnt++;
                }
            }

            cnt = 0;
            for (int i = 0; i < realList.Count && cnt < realListCount; i++) {
                if (!refSet.Contains(realList[i].GetField("r").str)) {
                    finalList.Add(realList[i]);
                    refSet.Add(realList[i].GetField("r").str);
                    cnt++;
                }
            }
        }

        // The remaining slots go to bots; by the limits above, at least four remain.
        int botCount = TOTAL_BEST_MATCHES - finalList.Count;
        var selectedRandomIndexes = new HashSet<int>();

        if (botCount > 0) {
            int iter = 0;
            int t = 0;
            Dictionary<string, string> data = null;
            while (iter < botCount) {
                if (t == -1) {
                    break;
                }

                // Gathers the indexes drawn for this slot and passes them to Util.RandomIntExcept;
                // selectedRandomIndexes guards against indexes picked for earlier slots.
                List<int> blackList = new List<int>();

                // The first slot tries index 0 directly; each later slot starts from the previous
                // pick, which is already in selectedRandomIndexes, so it is always redrawn.
                data = Constants.GET_BOT_INFO(t);
                // Redraws while the entry is unusable: its refid equals the literal checked here,
                // the index is 56, the index was already picked, or the refid is blocked; a draw
                // of -1 ends the search.
                while (t != -1 && (data["refid"] == "%BOT%" ||
                                   t == 56 || selectedRandomIndexes.Contains(t) || Game.BlockUserSurfacing(data["refid"]))) {
                    t = Util.RandomIntExcept(56, blackList);

                    blackList.Add(t);
                    data = Constants.GET_BOT_INFO(t);
                }

                // With no index left, the list is returned with fewer than 31 entries.
                if (t == -1) {
                    Debug.LogError("Breaking the loop as no entry is left to be considered");
                    break;
                }

                var botPlayer = new JSONObject();
                botPlayer.AddField("n", data["name"]);
                botPlayer.AddField("fb", data["pic"]);
                botPlayer.AddField("r", data["refid"]);
                finalList.Add(botPlayer);

                iter++;
                selectedRandomIndexes.Add(t);
            }
        }


        Track.TrackCounter("best_match", "", "assign", finalList.Count.ToString(), overallSizeForRealPlayersAllowed.ToString(), botCount.ToString(), realFriendsCnt.ToString());


        // The in-place shuffle mixes friends, server players and bots, so position no longer
        // follows the order the list was built in.
        PSUtil.Shuffle(finalList);
        return finalList;
    }
}
