/*
 * Picks one player to suggest as the match of the day and keeps a history of past picks. GetMOTD
 * first loads that history from motdRidString, then either returns the cached pick, re-reads the
 * newest history entry, or runs a fresh selection through tiers: Facebook friends, game friends,
 * mutual friends, random server players and finally a bot. isEligibleForMOTD filters candidates
 * against live games and the history, and Save appends the winner and stamps motdLastSync. The
 * static motd, motdRidList, motdRidString and motdLastSync are shared by all these methods; once
 * Initialize hooks up AddRefidForProfileSync, it queues the current pick's profile for sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// This class controls the logic to create Match of the day object, and helper functions for the same.
/// </summary>

public class MatchOfTheDay
{
    /// <summary>
    /// These limits combine below: MAX_MOTD_INTERVAL * 2 is 86400, and MAX_MOTD_DAYS *
    /// MAX_MOTD_INTERVAL * 2 is 604800.
    /// </summary>
    const int MAX_MOTD_DAYS = 7;
    const int MIN_TOTAL_TURN_COUNT = 10;
    const int MAX_MOTD_INTERVAL = 43200;

    string name;
    string refId;
    string fbId;
    /// <summary>
    /// The current pick, read by the Motd property and AddRefidForProfileSync and replaced only by
    /// GetMOTD and ResetMOTDLocalData; null means there is none.
    /// </summary>
    static MatchOfTheDay motd = null;
    /// <summary>
    /// Stays -1 until GetMOTD assigns a source: 0 for Facebook or game friends, 1 for mutual
    /// friends, 2 for random server players, 3 for bots.
    /// </summary>
    int typeOfFriend = -1;
    public string Name { get { return name; } }
    public string RefId { get { return refId; } }
    public string FbId { get { return fbId; } }

    public int TypeOfFriend { get { return typeOfFriend; } set { typeOfFriend = value; } }

    public MatchOfTheDay(string name = "", string refId = "", string fbId = "")
    {
        this.name = name;
        this.refId = refId;
        this.fbId = fbId;
    }

    public static MatchOfTheDay Motd
    {
        get => motd;
    }

    public static MatchOfTheDay GetMOTD()
    {
        Load();
        int length = motdRidList.Count;

        MultiPlayerGame mpLiveGame = null;

        // First branch: when the sync check on motdLastSync does not pass and a pick is cached,
        // the cached pick is kept unless a live game with that opponent is flagged MatchOfTheDay
        // or the refId is blocked. It returns without calling Save.
        if (!PSUtil.passesBasicSyncChecks(motdLastSync, MAX_MOTD_INTERVAL) && motd != null && !string.IsNullOrEmpty(motd.RefId))
        {
            Debug.Log("Same Session motd selected refid is: " + motd.refId);
            int counter = UIController.instance.mlGameList.Count;
            for (int i = 0; i < counter; i++)
            {
                mpLiveGame = UIController.instance.mlGameList[i];
                if (mpLiveGame.GetOpponentRefId().Equals(motd.RefId) && mpLiveGame.MatchOfTheDay)
                {
                    mpLiveGame = null;
                    motd = null;
                    break;
                }
            }
            if (motd != null && Game.BlockUserSurfacing(motd.RefId))
            {
                motd = null;
            }
            return motd;
        }
        else if (!PSUtil.passesBasicSyncChecks(motdLastSync, MAX_MOTD_INTERVAL) && length > 0)
        {
            // Second branch: the newest history entry, which is the last one Save appended, is
            // decoded. It is kept only if no game in mlGameList or compGameList has that opponent
            // and the refId is not blocked.
            motd = DecodeMOTD(motdRidList[length - 1].Split(new char[] { ':' }));

            if (!isEligibleForMOTD(motd.refId, false, true, motd))
            {
                motd = null;
            }
            else if (Game.BlockUserSurfacing(motd.RefId))
            {
                motd = null;
            }
            return motd;
        }
        else
        {
            // Third branch, fresh selection: each tier below runs only while motd is still null,
            // and each tier takes the first candidate after sorting.
            motd = null;
            int length2 = 0;
            List<ProfileData> fbFriendProfiles = new List<ProfileData>();

            ProfileData profile = null;
            ProfileData selectedProfile = null;
            string refid;

            if (Util.IsFbLoggedIn() && FriendsDataManager.fbPlayingFriends.Count > 0)
            {
                List<string> refidList = null;
                refidList = FriendsDataManager.fbPlayingFriends;
                length2 = refidList.Count;
                for (int i = 0; i < length2; i++)
                {
                    refid = refidList[i];
                    profile = ProfileManager.GetProfileData(refid, false);
                    // A friend qualifies only with a loaded profile, a LastSync other than -1, a
                    // non-empty name, eligibility under an interval multiplier of 7, and no block.
                    if (profile == null || profile.LastSync == -1 || string.IsNullOrEmpty(profile.Name) || !isEligibleForMOTD(refid, false, motdRefIdIntervalChecking: 7) || Game.BlockUserSurfacing(refid))
                        continue;
                    fbFriendProfiles.Add(profile);
                }

                fbFriendProfiles.Sort(SortByMostRecentlyPlayed);
                if (fbFriendProfiles.Count > 0)
                {
                    selectedProfile = fbFriendProfiles[0];
                    motd = new MatchOfTheDay(selectedProfile.Name, selectedProfile.RefId, selectedProfile.FbId);
                    motd.typeOfFriend = 0;
                }
            }

            // fbFriendProfiles is reused here without clearing. It is empty at this point, because
            // any friend added above would already have set motd.
            if (motd == null && FriendsDataManager.gameFriends.Count > 0)
            {
                List<string> refidList = null;
                refidList = FriendsDataManager.gameFriends.ToList();
                length2 = refidList.Count;
                for (int i = 0; i < length2; i++)
                {
                    refid = refidList[i];
                    profile = ProfileManager.GetProfileData(refid, false);
                    if (profile == null || profile.LastSync == -1 || string.IsNullOrEmpty(profile.Name) || !isEligibleForMOTD(refid, false, motdRefIdIntervalChecking: 7) || Game.BlockUserSurfacing(refid))
                        continue;
                    fbFriendProfiles.Add(profile);
                }

                fbFriendProfiles.Sort(SortByMostRecentlyPlayed);
                if (fbFriendProfiles.Count > 0)
                {
                    selectedProfile = fbFriendProfiles[0];
                    motd = new MatchOfTheDay(selectedProfile.Name, selectedProfile.RefId, selectedProfile.FbId);
                    motd.typeOfFriend = 0;
                }
            }


            if (motd == null && FriendsDataManager.psMutualFriends.Count > 0)
            {
                Dictionary<string, string> refidList = null;
                List<ProfileData> mutualProfiles = new List<ProfileData>();
                fbFriendProfiles.Clear();

                refidList = FriendsDataManager.psMutualFriends;

                foreach (KeyValuePair<string, string> entry in refidList)
                {
                    profile = ProfileManager.GetProfileData(entry.Key, false);
                    // Mutual friends skip the LastSync and name checks of the friend tiers but
                    // drop refIds starting with '%'. They are ranked by closeness of average word
                    // score, not by recency.
                    if (profile == null || !isEligibleForMOTD(profile.RefId, true, motdRefIdIntervalChecking: 7) || Game.BlockUserSurfacing(profile.RefId) || profile.RefId.StartsWith("%"))
                        continue;
                    mutualProfiles.Add(profile);
                }

                mutualProfiles.Sort(SortByAWS);
                if (mutualProfiles.Count > 0)
                {
                    selectedProfile = mutualProfiles[0];
                    motd = new MatchOfTheDay(selectedProfile.Name, selectedProfile.RefId, selectedProfile.FbId);
                    motd.typeOfFriend = 1;
                }
            }

            if (motd == null && UIController.instance.randomPlayersFromServer.list.Count > 0)
            {

                List<ProfileData> randomPlayerProfiles = new List<ProfileData>();
                List<JSONObject> botList = null;
                JSONObject randomPlayer = null;

                fbFriendProfiles.Clear();
                botList = UIController.instance.randomPlayersFromServer.list;
                length2 = botList.Count;
                refid = "";
                mpLiveGame = null;

                for (int counter = 0;
                    counter < length2;
                    counter++)
                {
                    randomPlayer = botList[counter];
                    refid = randomPlayer.GetField("r").str;

                    profile = ProfileManager.GetProfileData(refid, false);

                    mpLiveGame =
                        UIController.instance.MpGameWithRefidMatch
                            (UIController.instance.mlGameList, UIController.instance.mlGameList.Count, refid);

                    // Server players also need a TotalTurnCount of at least MIN_TOTAL_TURN_COUNT
                    // (10), and are checked with the default interval multiplier of 1.
                    if (profile == null || !isEligibleForMOTD(refid) || Game.BlockUserSurfacing(refid))
                        continue;
                    if (profile.TotalTurnCount < MIN_TOTAL_TURN_COUNT)
                        continue;
                    randomPlayerProfiles.Add(profile);
                }

                randomPlayerProfiles.Sort(SortByAWS);
                if (randomPlayerProfiles.Count > 0)
                {
                    selectedProfile = randomPlayerProfiles[0];
                    motd = new MatchOfTheDay(selectedProfile.Name, selectedProfile.RefId, selectedProfile.FbId);
                    motd.typeOfFriend = 2;
                }
            }

            if (motd == null)
            {
                mpLiveGame = null;
                Dictionary<string, string> botInfo = null;
                string botRefId = "";
                System.Random rnd = PSUtil.randomObj;
                // Makes up to 56 random draws from bot numbers 0 to 55, with repeats allowed, and
                // stops at the first bot that has no live game, is eligible and is not blocked. If
                // every draw fails, the last drawn bot is used anyway, so motd is never null after
                // this tier.
                for (var i = 0; i < 56; i++)
                {
                    int botNum = rnd.Next(0, 56);
                    botInfo = Constants.GET_BOT_INFO(botNum);
                    botRefId = botInfo["refid"];

                    mpLiveGame =
                        UIController.instance.MpGameWithRefidMatch
                        (UIController.instance.mlGameList, UIController.instance.mlGameList.Count, botRefId);

                    if (mpLiveGame != null || !isEligibleForMOTD(botRefId, false, false, null, true))
                        continue;
                    if (Game.BlockUserSurfacing(botRefId))
                        continue;
                    break;
                }

                motd = new MatchOfTheDay(botInfo["name"], botInfo["refid"], botInfo["pic"]);
                motd.typeOfFriend = 3;
            }

            // Save may skip writing, but the selected pick is cached in motd and returned either
            // way.
            Save(motd);
            return motd;
        }
    }

    static int SortByMostRecentlyPlayed(ProfileData pd1, ProfileData pd2)
    {
        // Sorts descending by LastSync, so a profile with 200 comes before one with 100 and the
        // most recent is first.
        long pd1last = pd1.LastSync;
        return pd2.LastSync.CompareTo(pd1last);
    }

    static int SortByAWS(ProfileData pd1, ProfileData pd2)
    {
        // Sorts ascending by distance from the player's own average word score: with an own score
        // of 20, scores 25 and 12 give distances 5 and 8, so 25 comes first. The own score is
        // fetched again on every comparison.
        int myAws = Game.GetAverageWordScore();
        int pd1Aws = Mathf.Abs(myAws - pd1.AvgWordScore);
        int pd2Aws = Mathf.Abs(myAws - pd2.AvgWordScore);
        return pd1Aws.CompareTo(pd2Aws);
    }

    static void Save(MatchOfTheDay motd)
    {
        if (motd == null || !PSUtil.passesBasicSyncChecks(motdLastSync, MAX_MOTD_INTERVAL) || string.IsNullOrEmpty(motd.refId))
            return;

        // Entries have the form name:refId:fbId:timestamp:type and are joined by "[*]" in
        // motdRidString. No field may contain ':' if the indexes used below are to line up.
        int length = motdRidList.Count;
        string refid = "";
        string[] motdStr;

        long timeDiff = -1;
        for (int i = 0; i < length; i++)
        {
            if (string.IsNullOrEmpty(motdRidList[i]))
                continue;
            motdStr = motdRidList[i].Split(new char[] { ':' });
            refid = motdStr[1];
            long.TryParse(motdStr[3], out timeDiff);
            // An existing entry for the same refId whose timestamp fails the check at 604800 is
            // kept as it is: only motdLastSync is restamped and nothing is appended.
            if (refid == motd.refId && !PSUtil.passesBasicSyncChecks(timeDiff, MAX_MOTD_DAYS * MAX_MOTD_INTERVAL * 2))
            {
                motdLastSync = PSUtil.GetCurrentTimestamp();
                Game.dirtyBit = true;
                return;
            }
            else if (refid == motd.refId)
            {
                // An older entry for the same refId is removed, with i and length stepped back so
                // the following entry is not skipped; a fresh entry is then appended below.
                motdRidList.RemoveAt(i);
                i--;
                length--;
            }
        }

        StringBuilder sb = EncodeMOTD(motd);
        motdRidList.Add(sb.ToString());
        motdRidString = PSUtil.ConvertStringListToString(motdRidList, "[*]");

        motdLastSync = PSUtil.GetCurrentTimestamp();
        Game.dirtyBit = true;
    }

    static void Load()
    {
        // Rebuilds motdRidList from motdRidString, so the next GetMOTD replaces in-memory changes
        // that Save has not yet written, such as removals made in isEligibleForMOTD.
        motdRidList = PSUtil.ConvertStringToStringList(motdRidString, "[*]");
    }

    static bool isEligibleForMOTD(string refId, bool isMutual = false, bool fromLocalData = false, MatchOfTheDay motd = null, bool isBot = false, int motdRefIdIntervalChecking = 1)
    {
        bool val = false;
        MultiPlayerGame mpLiveGame = null;
        int length = UIController.instance.mlGameList.Count;

        // Local-data path: eligible only if no game in mlGameList or compGameList has this
        // opponent. With both lists empty the result is true, and neither the profile nor the
        // history is consulted.
        if (fromLocalData && motd != null)
        {
            if (length == 0)
            {
                val = true;
            }
            for (int i = 0; i < length; i++)
            {
                mpLiveGame = UIController.instance.mlGameList[i];
                if (mpLiveGame.GetOpponentRefId().Equals(refId))
                {
                    val = false;
                    break;
                }
                else
                {
                    val = true;
                }
            }

            if (val)
            {
                length = UIController.instance.compGameList.Count;
                for (int i = 0; i < length; i++)
                {
                    mpLiveGame = UIController.instance.compGameList[i];
                    if (mpLiveGame.GetOpponentRefId().Equals(refId))
                    {
                        val = false;
                        break;
                    }
                    else
                    {
                        val = true;
                    }
                }
            }
        }
        else
        {
            mpLiveGame =
                UIController.instance.MpGameWithRefidMatch(UIController.instance.mlGameList, UIController.instance.mlGameList.Count, refId);
            if (mpLiveGame != null)
            {
                val = false;
            }
            else
            {
                // Outside the local-data path, a refId without profile data is never eligible, and
                // this applies to bots too.
                ProfileData p = ProfileManager.GetProfileData(refId, false);
                if (p == null)
                    return false;

                int length2 = motdRidList.Count;
                string[] motdStr;

                string refid = "";
                long timeDiff = -1;
                if (length2 > 0)
                {
                    for (int i = 0; i < length2; i++)
                    {
                        if (string.IsNullOrEmpty(motdRidList[i]))
                            continue;
                        motdStr = motdRidList[i].Split(new char[] { ':' });
                        refid = motdStr[1];
                        long.TryParse(motdStr[3], out timeDiff);
                        // This refId's own entry decides the result and ends the loop. It is
                        // eligible, and the entry is removed from motdRidList, only if the entry's
                        // timestamp passes the check at 604800 while the profile's LastSync fails
                        // it at 86400.
                        if (refid == refId)
                        {
                            if (PSUtil.passesBasicSyncChecks(timeDiff, MAX_MOTD_DAYS * MAX_MOTD_INTERVAL * 2) && !PSUtil.passesBasicSyncChecks(p.LastSync, MAX_MOTD_INTERVAL * 2))
                            {
                                val = true;
                                motdRidList.RemoveAt(i);
                                break;
                            }
                            else
                            {
                                val = false;
                                break;
                            }
                        }
                        else
                        {
                            // Non-matching entries can only turn val to true, so once an earlier
                            // entry has done so, the result stays true unless the loop reaches
                            // this refId's own entry.
                            if ((p.TotalTurnCount >= MIN_TOTAL_TURN_COUNT) || isBot)
                            {
                                val = true;
                            }
                            else if (isMutual && !PSUtil.passesBasicSyncChecks(p.LastSync, MAX_MOTD_INTERVAL * 2))
                            {
                                val = true;
                            }
                        }
                    }
                }
                else
                {
                    // With an empty history, the LastSync limit scales by
                    // motdRefIdIntervalChecking: with 7 it is 86400 * 7 = 604800. Bots pass here
                    // regardless of turns and LastSync.
                    if (isMutual && !PSUtil.passesBasicSyncChecks(p.LastSync, MAX_MOTD_INTERVAL * 2 * motdRefIdIntervalChecking) && p.TotalTurnCount >= MIN_TOTAL_TURN_COUNT)
                    {
                        val = true;
                    }
                    else if (((p.TotalTurnCount >= MIN_TOTAL_TURN_COUNT)) && !PSUtil.passesBasicSyncChecks(p.LastSync, MAX_MOTD_INTERVAL * 2 * motdRefIdIntervalChecking))
                    {
                        val = true;
                    }
                    else if (isBot)
                    {
                        val = true;
                    }
                }
            }
        }
        return val;
    }

    static StringBuilder EncodeMOTD(MatchOfTheDay motd)
    {
        // Appends the current timestamp as field 3, which Save and isEligibleForMOTD read back to
        // judge the entry's age.
        StringBuilder sb = new StringBuilder();
        sb.Append(motd.name);
        sb.Append(':');
        sb.Append(motd.refId);
        sb.Append(':');
        sb.Append(motd.fbId);
        sb.Append(':');
        sb.Append(PSUtil.GetCurrentTimestamp());
        sb.Append(':');
        sb.Append(motd.typeOfFriend);
        return sb;
    }

    static MatchOfTheDay DecodeMOTD(string[] motdArr)
    {
        MatchOfTheDay motd = new MatchOfTheDay("", "", "");
        string motdName = "";
        string motdFbID = "";
        string motdRefID = "";
        int typeOfFriend = -1;

        // Reads fields 0, 1, 2 and 4 and ignores the timestamp, so the array needs at least five
        // elements. int.TryParse leaves typeOfFriend at 0 when field 4 is not a number.
        if (motdArr.Length != 0)
        {
            motdName = motdArr[0];
            motdRefID = motdArr[1];
            motdFbID = motdArr[2];
            int.TryParse(motdArr[4], out typeOfFriend);
        }
        motd.name = motdName;
        motd.refId = motdRefID;
        motd.fbId = motdFbID;
        motd.typeOfFriend = typeOfFriend;
        return motd;

    }

    static List<string> motdRidList = new List<string>();
    static string motdRidString = "";
    static long motdLastSync = -1;

    /// <summary>
    /// A new MotdRidString reaches motdRidList only at the next Load, which GetMOTD runs first.
    /// </summary>
    public static string MotdRidString { get => motdRidString; set => motdRidString = value; }
    public static long MotdLastSync { get => motdLastSync; set => motdLastSync = value; }

    public static void ResetMOTDLocalData()
    {
        // Clears the history and the cached pick; motdLastSync becomes 0 rather than its initial
        // -1.
        motdLastSync = 0;
        motdRidList.Clear();
        motdRidString = string.Empty;
        motd = null;
    }

    public static void Initialize()
    {
        // Each call adds another subscription, so calling Initialize twice makes
        // AddRefidForProfileSync run twice per event.
        ProfileManager.addProfiles += AddRefidForProfileSync;
        Logger.Log(Logger.TAG_PROFILE, "ADD method attached : MOTD");
    }

    public static void AddRefidForProfileSync()
    {
        Logger.Log(Logger.TAG_PROFILE, "ADD method called : MOTD");
        if (motd == null)
            return;

        // Only the current pick is queued for sync; history entries are not.
        HashSet<string> profilesList = new HashSet<string>();
        profilesList.Add(motd.refId);
        ProfileManager.AddToProfilesToSync(profilesList);
    }
}
