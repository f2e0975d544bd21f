/*
 * Keeps the player's current daily quests in a static dictionary keyed by quest type, and saves
 * them as JSON in a local file together with their end timestamps and UI flags. When the stored
 * end time has passed, it builds a new set of three. Load and Save read and write that file; the
 * quest list is packed into one delimited string by GetEncodedDailyQuests and unpacked by
 * DecodeDailyQuestsString. CheckAndSetDailyQuests loads on first use, pays out completed quests
 * from the expiring set, picks one config entry for each of three slots and hands them to
 * CreateAndAddDailyQuests, which sizes each target from the player's per-day history. Gameplay
 * code reports progress through UpdateDailyQuestProgress, which marks quests COMPLETED and raises
 * events, and GrantRewardAndUpdateQuestStatus pays out and marks them CLAIMED.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class DailyQuestsManager
{
    private const string FILE_DAILY_QUESTS = "dailyQuests.dat";
    
    /// <summary>
    /// Separates quests in the encoded string; a description or word field containing this text
    /// would split into extra pieces on decode and shift every later field.
    /// </summary>
    private const string QUEST_DELIM = "[*]";
    /// <summary>
    /// Separates the ten fields inside one quest; GetEncodedDailyQuests and DecodeDailyQuestsString
    /// both depend on the field order 0 to 9 staying in step.
    /// </summary>
    private const string FIELD_DELIM = "[#]";

    /// <summary>
    /// Only the trim in GetCurrentDailyQuests uses this; the count check in CheckAndSetDailyQuests
    /// uses its own literal 3, so changing this alone does not change how many quests are built.
    /// </summary>
    private const int MAX_DAILY_QUESTS = 3;

    public static void Load()
    {
        // Stays empty if the read throws, so a missing or unreadable file leaves every field at
        // its default and no quests loaded.
        string questsDataString = string.Empty;
        try 
        {
            questsDataString = Util.LoadTextFromFile(FILE_DAILY_QUESTS, true);
        }
        catch (Exception e)
        {
            Debug.LogError("Could not load contents from daily quests file : " + e.Message);
        }

        if (!string.IsNullOrEmpty(questsDataString))
        {
            // The JSON keys read here must match the ones Save writes, e.g. "ldqet" holds
            // lastDailyQuestEndTime.
            JSONObject savedJson = new JSONObject(questsDataString);
            lastDailyQuestEndTime = savedJson.GetField("ldqet").i;
            lastWatchVideosQuestEndTime = savedJson.GetField("lwvqet").i;
            moreQuestsButtonInterated = savedJson.GetField("mqbi").b;
            showAutoPopupOnGameboard = savedJson.GetField("sapog").b;
            dailyQuestsSeen = savedJson.GetField("dqs").b;
            showQuestCenterNotifDot = savedJson.GetField("sqcnd").b;
            // Adds to the existing dictionary rather than replacing it; the decoder never clears
            // it first.
            DecodeDailyQuestsString(savedJson.GetField("dq").str);
        }

        // Set even after a failed read, so CheckAndSetDailyQuests does not try the file again in
        // this session.
        localDataLoaded = true;
    }

    public static void Save()
    {
        // Writes every piece of persisted state in one object, so all of it must be in memory
        // first; Load's key names must change with these.
        JSONObject dataJSON = new JSONObject();
        dataJSON.AddField("ldqet", lastDailyQuestEndTime);
        dataJSON.AddField("lwvqet", lastWatchVideosQuestEndTime);
        // The quest list goes in as a single string field rather than a nested JSON array.
        dataJSON.AddField("dq", GetEncodedDailyQuests());
        dataJSON.AddField("mqbi", moreQuestsButtonInterated);
        dataJSON.AddField("sapog", showAutoPopupOnGameboard);
        dataJSON.AddField("dqs", dailyQuestsSeen);
        dataJSON.AddField("sqcnd", showQuestCenterNotifDot);

        Util.WriteTextToFile(FILE_DAILY_QUESTS, dataJSON.Print(false));
    }
    
    // encoded string format - List of dailyquests seperated by '[*]' and every quest has a list of fields
    // seperated by '[#]'
    private static string GetEncodedDailyQuests()
    {
        // An empty set encodes as an empty string, which DecodeDailyQuestsString treats as no
        // quests.
        if (dailyQuests.Count == 0)
        {
            return "";
        }

        StringBuilder str = new StringBuilder();
        // Counts written quests so the quest delimiter goes only between quests, never before the
        // first. Two quests give "q1[#]dailyWarsPlayMoves[#]Play 48
        // moves[#]3[#]48[#][#][#]30[#]IN_PROGRESS[#]127[*]q2[#]..."; empty misc fields still keep
        // their delimiters.
        int i = 0;
        foreach (DailyQuest dailyQuest in dailyQuests.Values)
        {
            if (i != 0)
            {
                str.Append(QUEST_DELIM);
            }
            str.Append(dailyQuest.questId).Append(FIELD_DELIM);
            // Enum values are written by name so Enum.TryParse can read them back.
            str.Append(dailyQuest.questType.ToString()).Append(FIELD_DELIM);
            str.Append(dailyQuest.desc).Append(FIELD_DELIM);
            str.Append(dailyQuest.curProgress.ToString()).Append(FIELD_DELIM);
            str.Append(dailyQuest.target.ToString()).Append(FIELD_DELIM);
            str.Append(dailyQuest.miscProgress).Append(FIELD_DELIM);
            str.Append(dailyQuest.miscTarget).Append(FIELD_DELIM);
            str.Append(dailyQuest.reward.ToString()).Append(FIELD_DELIM);
            str.Append(dailyQuest.status.ToString()).Append(FIELD_DELIM);
            str.Append(dailyQuest.bucket.ToString());
            i++;
        }

        return str.ToString();
    }

    private static void DecodeDailyQuestsString(string encodedString)
    {
        if (string.IsNullOrEmpty(encodedString))
        {
            return;
        }
        
        // StringSplitOptions.None keeps empty pieces, so an empty miscProgress or miscTarget still
        // holds its slot and later indexes stay aligned.
        var dqSplit = encodedString.Split(new string[]{ QUEST_DELIM }, StringSplitOptions.None);

        for (int i = 0; i < dqSplit.Length; i++)
        {
            // Each piece must hold at least ten fields; a shorter one makes the index reads below
            // throw IndexOutOfRangeException.
            var dqFields = dqSplit[i].Split(new string[]{ FIELD_DELIM }, StringSplitOptions.None);
            
            string questId = dqFields[0];
            DailyQuestType questType;
            // On a failed parse the TryParse calls leave their targets at the type's default (0 or
            // the enum's default value) instead of throwing.
            Enum.TryParse(dqFields[1], out questType);
            string desc = dqFields[2];
            int curProgress, target;
            int.TryParse(dqFields[3], out curProgress);
            int.TryParse(dqFields[4], out target);
            string miscProgress = dqFields[5];
            string miscTarget = dqFields[6];
            int reward;
            int.TryParse(dqFields[7], out reward);
            DailyQuest.Status status;
            Enum.TryParse(dqFields[8], out status);
            int bucketId;
            int.TryParse(dqFields[9], out bucketId);
            
            DailyQuest dailyQuest = new DailyQuest(questId, questType, desc, 
                curProgress, target, miscProgress, miscTarget, reward, status, bucketId);

            // Assigns by key, so if two encoded quests share a type the later one overwrites the
            // earlier.
            dailyQuests[questType] = dailyQuest;
        }
    }

    public static void Initialize()
    {
        // Until this runs, opening the quest center does not clear the popup and notification-dot
        // flags.
        GameEvents.QuestCenterOpened += PostQuestCenterOpened;
    }

    // iterate through the quests : if key is completed then claim the reward & set the quest as claimed
    private static void CheckAndGrantRewardForCompletedQuests()
    {
        // Only COMPLETED quests are paid; IN_PROGRESS ones are dropped unpaid and CLAIMED ones are
        // skipped, so nothing is paid twice.
        var completedQuests = new List<DailyQuest>(dailyQuests.Values);
        foreach (DailyQuest quest in completedQuests)
        {
            if (quest.status == DailyQuest.Status.COMPLETED)
            {
                GrantRewardAndUpdateQuestStatus(quest.questType);
            }
        }
    }

    public static Dictionary<DailyQuestType, DailyQuest> GetCurrentDailyQuests()
    {
        // Refreshes the set first, so the returned dictionary may be a newly built one.
        CheckAndSetDailyQuests("get_dq");
        
        // Keeps the first three entries in the dictionary's enumeration order and replaces the
        // static field with the trimmed copy.
        if (dailyQuests.Count > MAX_DAILY_QUESTS)
        {
            Dictionary<DailyQuestType, DailyQuest> tempQuest = new Dictionary<DailyQuestType, DailyQuest>();
            int count = 0;
            foreach (var quest in dailyQuests)
            {
                tempQuest.Add(quest.Key,quest.Value);
                count++;
                if (count == MAX_DAILY_QUESTS)
                    break;
            }

            dailyQuests = tempQuest;
        }

        // Returns the live dictionary, so a caller that edits it edits this manager's state.
        return dailyQuests;
    }

    public static DailyQuest FetchCompletedDailyQuest()
    {
        // Goes through GetCurrentDailyQuests, so it may also refresh and trim the set.
        var fetchedDailyQuest = GetCurrentDailyQuests();
        foreach (var dailyQuest in fetchedDailyQuest)
        {
            if (dailyQuest.Value.status == DailyQuest.Status.COMPLETED)
            {
                // Returns the first COMPLETED quest in enumeration order; with none, the method
                // returns null.
                return dailyQuest.Value;
            }
        }

        return null;
    }
    
    /// <summary>
    /// trackS is passed through unchanged as the last argument of the tracking calls, marking which
    /// caller triggered a refresh.
    /// </summary>
    public static void CheckAndSetDailyQuests(string trackS = "")
    {
        // Loads saved state lazily on first use, so the expiry test below sees the persisted end
        // time.
        if (!localDataLoaded)
        {
            Load();
        }
        
        // Without quest config or with the feature off, the current set is left as it is,
        // including an empty one.
        if (QuestsWrapper.CurrQuestsDict == null || QuestsWrapper.CurrQuestsDict.Count == 0 || !IsDailyQuestsActive)
        {
            return;
        }
        
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        // The current set is still running, so nothing changes until the clock passes its
        // end-of-day timestamp.
        if (dailyQuests.Count != 0 && (currentTimestamp < lastDailyQuestEndTime))
        {
            return;
        }

        // The set has expired: its first three quests' progress is tracked under the date of the
        // old end time, and completed but unclaimed quests are then paid automatically.
        if (dailyQuests.Count != 0)
        {
            var tempDQQuests = new List<DailyQuest>(dailyQuests.Values);
            string datestamp = PSUtil.ConvertTimestampToDateTime(lastDailyQuestEndTime).ToString("yyyy-MM-dd");
            Track.TrackCounter("dq", "completed", tempDQQuests[0].curProgress.ToString(), tempDQQuests[1].curProgress.ToString(),
                tempDQQuests[2].curProgress.ToString(), datestamp, trackS);

            CheckAndGrantRewardForCompletedQuests();
        }
        
        // Get all the quest types which were assigned in the last 24 hours
        HashSet<DailyQuestType> playedRecentlyQuestTypes = new HashSet<DailyQuestType>();

        // If the old set ended less than 24 hours ago (timestamps treated as seconds), its types
        // are held back from most categories. With end time T, a refresh at T+3600 excludes them;
        // one at T+90000 does not.
        if (dailyQuests.Count != 0 && currentTimestamp < (lastDailyQuestEndTime + 24 * 3600))
        {
            foreach (DailyQuestType questKey in dailyQuests.Keys)
            {
                playedRecentlyQuestTypes.Add(questKey);
            }
        }

        // Cleared before selection; if any pick below returns early, the dictionary stays empty
        // and the end time is unchanged, so the next call tries again with no types held back.
        dailyQuests.Clear();
        
        // Check if empty set was created for the first time or if over 48 hours have passed
        bool isWatchToEarnEnabled = currentTimestamp > (lastWatchVideosQuestEndTime + 2 * 24 * 3600);
        
        // Fetch all Daily Quests
        QuestConfigData wotdQuest = null;
        
        // Watch-to-earn is enabled more than 48 hours after the last such set; with the end time
        // still 0 it is enabled at once. While it is enabled, the powerup and alliance types are
        // excluded below.
        Dictionary<string, QuestConfigData> tmpDict = QuestsWrapper.CurrQuestsDict;
        
        List<QuestConfigData> allDailyQuests = new List<QuestConfigData>();
        List<QuestConfigData> chosenQuests = new List<QuestConfigData>();
        List<QuestConfigData> fourGamesOrMoreBucketQuests = new List<QuestConfigData>();
        List<QuestConfigData> novicesQuestList = new List<QuestConfigData>();
        bool isAvail = false;
        // Unlock mode is on while the PlayerPrefs key exists; it fixes the first two slots to the
        // entries stored in unlockQuestsArr.
        bool isUnlockQuestEnabled = ShowUnlockQuest();

        // Slot 0 takes dailyWarsFormWordWithScore or dailyWarsPlayMoves, slot 1 takes
        // dailyWarsScorePoints, filled only in unlock mode.
        QuestConfigData[] unlockQuestsArr = new QuestConfigData[2];

        foreach (string s in tmpDict.Keys)
        {
            QuestConfigData data = tmpDict[s];
            DailyQuestType questType;
            // An unparsable QuestType string leaves the enum at its default value and the entry is
            // handled as that type.
            Enum.TryParse(data.QuestType, out questType);
            
            isAvail = false;
            switch (questType)
            {
                case DailyQuestType.dailyWarsFinishGame:
                case DailyQuestType.dailyWarsStartRandomGame:
                case DailyQuestType.dailyWarsStartBotGame:
                case DailyQuestType.dailyWarsStartGame:
                    if (playedRecentlyQuestTypes.Contains(questType))
                    {
                        continue;
                    }

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsCreateMiniGame:
                case DailyQuestType.dailyWarsJoinMiniGame:
                case DailyQuestType.dailyWarsCompleteMiniGame:
                    // Mini-game quests also need the "mbc" FTUE to have been seen.
                    if (!Game.HasSeenFTUE("mbc") || playedRecentlyQuestTypes.Contains(questType))
                    {
                        continue;
                    }

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsStartMotdGame:
                    // The Motd game quest needs MatchOfTheDay.GetMOTD() to return something.
                    if (MatchOfTheDay.GetMOTD() == null || playedRecentlyQuestTypes.Contains(questType))
                    {
                        continue;
                    }

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsFormWordWithScore:
                case DailyQuestType.dailyWarsPlayMoves:
                    // In unlock mode both types write slot 0, so the one enumerated later stays
                    // there, and the held-back check is skipped for them.
                    if (isUnlockQuestEnabled)
                        unlockQuestsArr[0] = data;
                    else if (playedRecentlyQuestTypes.Contains(questType))
                        continue;

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsScorePoints:
                    if (isUnlockQuestEnabled)
                        unlockQuestsArr[1] = data;
                    else if (playedRecentlyQuestTypes.Contains(questType))
                        continue;

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsCoverDW:
                case DailyQuestType.dailyWarsCoverTW:
                case DailyQuestType.dailyWarsCoverDL:
                case DailyQuestType.dailyWarsCoverTL:
                case DailyQuestType.dailyWarsCoverBonus:
                case DailyQuestType.dailyWarsPlayTiles:
                    if (playedRecentlyQuestTypes.Contains(questType))
                        continue;

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsPlayWS:
                    // Needs events unlocked and at least one live event.
                    if (!EventsDataManager.IsEventsUnlocked() || !EventsDataManager.IsAnyEventLive() || playedRecentlyQuestTypes.Contains(questType))
                    {
                        continue;
                    }

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsUseWordRadar:
                case DailyQuestType.dailyWarsUseSuperSwap:
                case DailyQuestType.dailyWarsUsePowerup:
                    if (!PowerupManager.CheckIfPowerupsUnlocked() | isWatchToEarnEnabled || playedRecentlyQuestTypes.Contains(questType))
                    {
                        continue;
                    }

                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsUseAlliance:
                    if (!PowerupManager.CheckIfAlliancePowerupUnlocked() || isWatchToEarnEnabled || playedRecentlyQuestTypes.Contains(questType))
                    {
                        continue;
                    }
                        
                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsWatchToEarn:
                    // Offered only while the 48-hour gap above has passed.
                    if (!isWatchToEarnEnabled)
                    {
                        continue;
                    }
                        
                    isAvail = true;
                    break;
                case DailyQuestType.dailyWarsFormWotd:
                    // Kept aside for the third slot and not added to any bucket list; the continue
                    // also skips the Enabled check below.
                    wotdQuest = data;
                    isAvail = true;
                    continue;
                default:
                    continue;
            }
            
            if (!isAvail) continue;

            // Only Enabled equal to 0 excludes an entry; -1 and any other value keep it.
            if (data.Enabled != -1 && data.Enabled == 0) continue;
            
            // Sorts by bucket id into three pools; an entry whose BucketId matches none of the
            // three constants is dropped.
            int bucketId = data.BucketId;
            if (bucketId == BUCKET_GAMES)
            {
                fourGamesOrMoreBucketQuests.Add(data);
            }
            else if (bucketId == BUCKET_GAMEPLAY)
            {
                allDailyQuests.Add(data);
            }
            else if (bucketId == BUCKET_ACTIONS)
            {
                novicesQuestList.Add(data);
            }
        }

        // if unlock quest has been enabled, then we have to shuffle the other quests and add these current quests to give to the user
        if (isUnlockQuestEnabled)
        {
            // Removed from the gameplay pool so the third-slot pick cannot pick it again.
            chosenQuests.Add(unlockQuestsArr[0]);
            allDailyQuests.Remove(unlockQuestsArr[0]);
        }
        else if (UIController.ymList.Count <= Runtime.ActiveGamesForDailyQuests && fourGamesOrMoreBucketQuests.Count != 0)
        {
            // pick from games bucket
            QuestConfigData gamesQuest = fourGamesOrMoreBucketQuests[PSUtil.getRandomIntInRange(0, fourGamesOrMoreBucketQuests.Count)];
            // Taken from the games bucket when UIController.ymList has no more entries than
            // Runtime.ActiveGamesForDailyQuests; the games pool is not used again, so nothing is
            // removed.
            chosenQuests.Add(gamesQuest);
        }
        else
        {
            // No gameplay quest left aborts the whole refresh and leaves the set empty.
            if (allDailyQuests.Count == 0) return;
            // pick from gameplay bucket
            QuestConfigData gamesQuest = allDailyQuests[PSUtil.getRandomIntInRange(0, allDailyQuests.Count)];
            chosenQuests.Add(gamesQuest);
            // Removed so the later picks cannot repeat it.
            allDailyQuests.Remove(gamesQuest);
        }

        if (isUnlockQuestEnabled)
        {
            chosenQuests.Add(unlockQuestsArr[1]);
            // Removed from the gameplay pool for the same reason as slot 0.
            allDailyQuests.Remove(unlockQuestsArr[1]);
        }
        else if (novicesQuestList.Count > 0)
        {
            // pick from novices list bucket
            QuestConfigData gamesQuest = novicesQuestList[PSUtil.getRandomIntInRange(0, novicesQuestList.Count)];
            // The actions bucket feeds the second slot when it has entries; otherwise the gameplay
            // pool is used.
            chosenQuests.Add(gamesQuest);
        }
        else
        {
            if (allDailyQuests.Count == 0) return;
            // pick from gameplay bucket
            QuestConfigData gamesQuest = allDailyQuests[PSUtil.getRandomIntInRange(0, allDailyQuests.Count)];
            chosenQuests.Add(gamesQuest);
            allDailyQuests.Remove(gamesQuest);
        }

        // pick from wotd - always add in case there are only 3 quests shown
        if (WOTDManager.Wotd != null && !string.IsNullOrEmpty(WOTDManager.Wotd.Wotd) && WOTDManager.Wotd.Wotd.Length <= 9 && wotdQuest != null)
        {
            // The wotd quest fills the third slot only if a word exists, is at most 9 characters
            // long, and config contained a wotd entry.
            chosenQuests.Add(wotdQuest);
        }
        else 
        {
            // Otherwise a random gameplay quest fills it; nothing is picked after it, so it is not
            // removed from the pool.
            if(allDailyQuests.Count == 0) return;
            QuestConfigData gamesQuest = allDailyQuests[PSUtil.getRandomIntInRange(0, allDailyQuests.Count)];
            chosenQuests.Add(gamesQuest);
        }
        
        // A set is built only with all three slots filled; otherwise the dictionary stays empty.
        if (chosenQuests.Count < 3) return;
        
        
        // Builds the set first, so the end time and tracking below describe a set that exists.
        CreateAndAddDailyQuests(chosenQuests, isUnlockQuestEnabled);

        // Changed only on proper quest sets
        lastDailyQuestEndTime = PSUtil.GetEODTimestamp();

        // The watch end time moves only when this set was built with watch-to-earn enabled,
        // whether or not that quest was picked, restarting the 48-hour gap.
        if (isWatchToEarnEnabled)
        {
            lastWatchVideosQuestEndTime = PSUtil.GetEODTimestamp();
        }
        // Resets the popup, dot, seen and button flags for the new set.
        moreQuestsButtonInterated = false;
        showAutoPopupOnGameboard = false;
        showQuestCenterNotifDot = false;
        dailyQuestsSeen = false;

        List<DailyQuest> dqList = new List<DailyQuest>(dailyQuests.Values);
        string datestampInner = PSUtil.ConvertTimestampToDateTime(lastDailyQuestEndTime).ToString("yyyy-MM-dd");
        // Tracks the three new quest ids and then their targets, both dated by the new end time.
        Track.TrackCounter("dq", "new", dqList[0].questId, dqList[1].questId,
            dqList[2].questId, datestampInner, trackS);

        Track.TrackCounter("dq", "assign", dqList[0].target.ToString(), dqList[1].target.ToString(),
            dqList[2].target.ToString(), datestampInner, trackS);

        if (isUnlockQuestEnabled)
        {
            // Removing the key turns unlock mode off, so the next refresh selects normally.
            PlayerPrefs.DeleteKey(Constants.PLAYERPREF_KEY_LP_DQ);
            PlayerPrefs.Save();
        }
    }

    private static void CreateAndAddDailyQuests(List<QuestConfigData> chosenQuests, bool isUnlockQuest)
    {
        string qId;
        string desc;
        string questParams;
        string miscTarget = "";
        string miscProgress = "";

        int reward = 0;
        int target= 0;
        int bucketId = 0;
        
        int wordMinSetting, wordMaxSetting;
        // Each average is taken from a comma-separated per-day list and computed once for all
        // chosen quests.
        int avgScoreHistory =
            Util.GetAverageFromIntList(PSUtil.ConvertStringToIntList(Game.MoveScoresPerDayList, ","));
        int avgMovesHistory =
            Util.GetAverageFromIntList(PSUtil.ConvertStringToIntList(Game.MovesPlayedPerDayList, ","));
        int avgDlCoverHistory =
            Util.GetAverageFromIntList(PSUtil.ConvertStringToIntList(Game.DlPlacedPerDayList, ","));
        int avgDwCoverHistory =
            Util.GetAverageFromIntList(PSUtil.ConvertStringToIntList(Game.DwPlacedPerDayList, ","));
        int avgTlCoverHistory =
            Util.GetAverageFromIntList(PSUtil.ConvertStringToIntList(Game.TlPlacedPerDayList, ","));
        int avgTwCoverHistory =
            Util.GetAverageFromIntList(PSUtil.ConvertStringToIntList(Game.TwPlacedPerDayList, ","));
        // The bonus target is the sum of the four square averages, e.g. 2 + 1 + 1 + 0 = 4.
        int avgBonusCoverHistory = avgDlCoverHistory + avgDwCoverHistory + avgTlCoverHistory + avgTwCoverHistory;

        foreach (QuestConfigData quest in chosenQuests)
        {
            // Reset
            target = 0;
            
            // Only target is reset for each quest; qId, desc and bucketId are read fresh from the
            // config entry.
            qId = quest.Id;
            desc = quest.Desc;
            bucketId = quest.BucketId;
            
            DailyQuestType questType;
            Enum.TryParse(quest.QuestType, out questType);
            switch (questType)
            {
                case DailyQuestType.dailyWarsFinishGame:
                case DailyQuestType.dailyWarsCreateMiniGame:
                case DailyQuestType.dailyWarsJoinMiniGame:
                case DailyQuestType.dailyWarsCompleteMiniGame:
                case DailyQuestType.dailyWarsStartRandomGame:
                case DailyQuestType.dailyWarsStartBotGame:
                case DailyQuestType.dailyWarsStartGame:
                case DailyQuestType.dailyWarsStartMotdGame:
                case DailyQuestType.dailyWarsUseWordRadar:
                case DailyQuestType.dailyWarsUseSuperSwap:
                case DailyQuestType.dailyWarsUseAlliance:
                case DailyQuestType.dailyWarsUsePowerup:
                case DailyQuestType.dailyWarsWatchToEarn:
                    // Count-type quests take their target straight from Params; a non-numeric
                    // value gives 0.
                    int.TryParse(quest.Params, out target);
                    break;
                case DailyQuestType.dailyWarsFormWordWithScore:
                    if (avgMovesHistory != 0)
                    {
                        // Target is the average score per move, e.g. 240 / 12 = 20; with no move
                        // history it stays 0 and the clamp below lifts it to the minimum.
                        target = (int) avgScoreHistory / avgMovesHistory;
                    }
                    
                    questParams = quest.Params;
                    // Params must have the form "min:max"; without a ':' the [1] index throws.
                    // With "15:30", 20 stays 20, 40 becomes 30 and 0 becomes 15.
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    
                    break;
                case DailyQuestType.dailyWarsPlayMoves:
                    if (isUnlockQuest)
                    {
                        // Unlock-mode targets come from LevelProgressionManager.RuntimeData and
                        // skip the min/max clamp.
                        target = LevelProgressionManager.RuntimeData.CustomDqMoves;
                    }
                    else
                    {
                        target = avgMovesHistory;
                        questParams = quest.Params;
                        int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                        int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                        if (target < wordMinSetting)
                        {
                            target = wordMinSetting;
                        }
                        else if (target > wordMaxSetting)
                        {
                            target = wordMaxSetting;
                        }
                    }

                    break;
                case DailyQuestType.dailyWarsScorePoints:
                    if (isUnlockQuest)
                    {
                        target = LevelProgressionManager.RuntimeData.CustomDqScores;
                    }
                    else
                    {
                        target = (int) avgScoreHistory;
                        questParams = quest.Params;
                        int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                        int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                        if (target < wordMinSetting)
                        {
                            target = wordMinSetting;
                        }
                        else if (target > wordMaxSetting)
                        {
                            target = wordMaxSetting;
                        }
                    }

                    break;
                case DailyQuestType.dailyWarsCoverDW:
                    // Each cover type uses the average for its own square type, clamped to the
                    // Params range like the other types.
                    target = avgDwCoverHistory;
                    questParams = quest.Params;
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    break;
                case DailyQuestType.dailyWarsCoverTW:
                    target = avgTwCoverHistory;
                    questParams = quest.Params;
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    break;
                case DailyQuestType.dailyWarsCoverDL:
                    target = avgDlCoverHistory;
                    questParams = quest.Params;
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    break;
                case DailyQuestType.dailyWarsCoverTL:
                    target = avgTlCoverHistory;
                    questParams = quest.Params;
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    break;
                case DailyQuestType.dailyWarsCoverBonus:
                    target = avgBonusCoverHistory;
                    questParams = quest.Params;
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    break;
                case DailyQuestType.dailyWarsPlayTiles:
                    // Target is four times the average moves, e.g. 12 moves gives 48 before the
                    // clamp.
                    target = avgMovesHistory * 4;
                    questParams = quest.Params;
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    break;
                case DailyQuestType.dailyWarsFormWotd:
                    // Progress starts as one '_' per letter and the target is the letter count.
                    // For the word "apple": miscProgress "_____", target 5, miscTarget "APPLE".
                    string starterWotdProgress = "";
                    for (int i = 0; i < WOTDManager.Wotd.Wotd.Length; i++)
                    {
                        starterWotdProgress += '_';
                    }
                    miscProgress = starterWotdProgress;
                    target = WOTDManager.Wotd.Wotd.Length;
                    miscTarget = WOTDManager.Wotd.Wotd.ToUpper();
                    break;
                case DailyQuestType.dailyWarsPlayWS:
                    // Target is the average event points per day, clamped to the Params range.
                    int progress = Util.GetAverageFromIntList(PSUtil.ConvertStringToIntList(EventsDataManager.PointsEarnedPerDayList, ",")); 
                    target = progress;
                    questParams = quest.Params;
                    int.TryParse(questParams.Split(':')[0], out wordMinSetting);
                    int.TryParse(questParams.Split(':')[1], out wordMaxSetting);
                    if (target < wordMinSetting)
                    {
                        target = wordMinSetting;
                    }
                    else if (target > wordMaxSetting)
                    {
                        target = wordMaxSetting;
                    }
                    break;
            }

            reward = GetRewardValue(quest);

            // Fills the target into the config text, e.g. "Play %value% moves" with 48 becomes
            // "Play 48 moves".
            desc = desc.Replace("%value%", target.ToString());
            
            DailyQuest dq = new DailyQuest(qId, questType, desc, 0, target, 
                miscProgress, miscTarget, reward, DailyQuest.Status.IN_PROGRESS, bucketId);

            // Dictionary.Add throws ArgumentException on a repeated key, so each chosen quest
            // needs a different type.
            dailyQuests.Add(questType, dq);
        }
    }

    private static int GetRewardValue(QuestConfigData dq)
    {
        // The config reward is multiplied by a coin rate chosen by bucket: index 1 for the actions
        // bucket, 2 for gameplay, and 0 for the games bucket or any other id.
        float reward = dq.Reward;
        int bucketId = dq.BucketId;

        float coinReward = Runtime.CoinRewardDailyQuests[0];
        
        if (bucketId == BUCKET_ACTIONS)
        {
            coinReward = Runtime.CoinRewardDailyQuests[1];
        }
        else if (bucketId == BUCKET_GAMEPLAY)
        {
            coinReward = Runtime.CoinRewardDailyQuests[2];
        }

        // Convert.ToInt32 rounds to nearest with ties to even: 1.5 × 20 = 30, but 0.125 × 20 = 2.5
        // becomes 2.
        int rewardValue = Convert.ToInt32(reward * coinReward);
        return rewardValue;
    }

    public static bool IsDailyQuestsActive => Quests.IsQuestCenterActive;

    public static bool CanShowDqButtonOnGameboard()
    {
        if (IsDailyQuestsActive)
        {
            // Refreshes the set before answering, so the answer reflects a set built now if the
            // old one expired.
            CheckAndSetDailyQuests("check_1");
            
            if (dailyQuests.Count > 0)
            {
                return true;
            }
        }

        return false;
    }

    public static bool CanShowDqInNextGamePanel()
    {
        if (IsDailyQuestsActive)
        {
            // Same refresh-then-check as the gameboard button.
            CheckAndSetDailyQuests("check_2");
            
            if (dailyQuests.Count > 0)
            {
                return true;
            }
        }

        return false;
    }
    
    public static bool AreDailyQuestsComplete()
    {
        bool allAreComplete = true;
        
        foreach (DailyQuest dailyQuest in dailyQuests.Values)
        {
            // An empty set has no IN_PROGRESS quest, so it counts as complete and the method
            // returns true.
            if (dailyQuest.status == DailyQuest.Status.IN_PROGRESS)
            {
                return false;
            }
        }
        
        return allAreComplete;
    }
    
    public static bool AreDailyQuestsUnclaimed()
    {
        foreach (DailyQuest dailyQuest in dailyQuests.Values)
        {
            // COMPLETED means reached but not yet paid; CLAIMED quests do not count.
            if (dailyQuest.status == DailyQuest.Status.COMPLETED)
            {
                return true;
            }
        }

        return false;
    }

    public static void GrantRewardAndUpdateQuestStatus(DailyQuestType questType)
    {
        // The type must be in the set or the indexer throws KeyNotFoundException; status is not
        // checked, so the caller decides whether a quest is payable.
        Economy.AddCash(dailyQuests[questType].reward);
        dailyQuests[questType].status = DailyQuest.Status.CLAIMED;
        
        List<DailyQuest> tempDQQuests = new List<DailyQuest>(dailyQuests.Values);
        // Finds the quest's 1-based position in enumeration order for the tracking label, e.g. the
        // second quest reports "dq_2".
        for (int i = 0; i < tempDQQuests.Count; i++)
        {
            if (tempDQQuests[i].questType == questType)
            {
                Track.TrackCounter("dialog", "", "", 
                    "dq_" + (i + 1), "claim", dailyQuests[questType].questId);
                break;
            }
        }
        
        // Reports the cash total after this reward has been added.
        Track.TrackCounter("cash", "earn", "daily_quest", dailyQuests[questType].questId, 
            Economy.TotalCash.ToString(), dailyQuests[questType].reward.ToString());
    }

    public static void UpdateDailyQuestProgress(DailyQuestType questType, int progressToIncrement = 1, string progressToAdd = "")
    {
        if (!IsDailyQuestsActive) { return; }

        // Builds a set only when none exists; an expired but non-empty set is not refreshed here.
        if (dailyQuests.Count == 0)
        {
            CheckAndSetDailyQuests("update_dq");
        }

        if (!dailyQuests.ContainsKey(questType))
        {
            return;
        }

        // Finished quests ignore further progress, so a quest completes only once.
        if (dailyQuests[questType].status == DailyQuest.Status.CLAIMED || dailyQuests[questType].status == DailyQuest.Status.COMPLETED)
        {
            return;
        }

        bool updatedWotd = false;

        if (questType == DailyQuestType.dailyWarsFormWotd)
        {
            // Counts each letter in the formed word, so a letter fills only as many blanks as it
            // appears in the word.
            Dictionary<char, int> dict = new Dictionary<char, int>();

            foreach (char c in progressToAdd)
            {
                if (dict.ContainsKey(c))
                {
                    dict[c] += 1;
                }
                else
                {
                    dict.Add(c, 1);
                }
            }

            string newMiscProgress = "";
            string nonNewMiscProgress = "";
            string newWordFormedMisc = string.Empty;

            string wotdTarget = dailyQuests[questType].miscTarget;
            // Each blank in the target takes a matching unused letter. Target "APPLE", progress
            // "_____", word "PEAL": A, P, L and E fill but the second P has no spare, giving
            // "AP_LE" and +4 progress. Matching is case-sensitive against the uppercase target.
            for (int i = 0; i < wotdTarget.Length; i++)
            {
                char c = wotdTarget[i];
                if (dailyQuests[questType].miscProgress[i] == '_' 
                    && dict.ContainsKey(c) && dict[c] > 0)
                {
                    newWordFormedMisc += c;
                    newMiscProgress += c;
                    dailyQuests[questType].curProgress++;
                    dict[c]--; 
                    updatedWotd = true;
                }
                else
                {
                    newMiscProgress += dailyQuests[questType].miscProgress[i];
                    // Collects the target letters not filled by this word, including ones filled
                    // earlier; it is sent only to tracking.
                    nonNewMiscProgress += c;
                }
            }

            dailyQuests[questType].miscProgress = newMiscProgress;
            

            // track wotd progress
            if (!newMiscProgress.Equals(dailyQuests[questType].miscTarget))
            {
                // Stored only while the word is unfinished.
                previousWotdProgress = newMiscProgress;
                // Shows the in-play notice only if this word filled a letter, no leaderboard
                // notice is in view, the player has at least 20 total turns, and the current game
                // is not an isD0FtueGame() game at turn 20 or earlier.
                if (updatedWotd && !NotifPanel.instance.LeaderboardNotifInView && 
                    Game.TotalTurnCount >= 20 && 
                    !( GameController.currentGame != null && GameController.currentGame.isD0FtueGame() && 
                     GameController.currentGame.TurnCount <= 20))
                {
                    UIController.instance.ShowInPlayNotif("", "", null, 6, dailyQuests[DailyQuestType.dailyWarsFormWotd]);
                    Track.TrackCounter("dialog", "", "", "wotd_progress", "view", newWordFormedMisc, nonNewMiscProgress);
                }
            }
        }
        else
        {
            switch (questType)
            {
                case DailyQuestType.dailyWarsCreateMiniGame:
                case DailyQuestType.dailyWarsFinishGame:
                case DailyQuestType.dailyWarsStartGame:
                case DailyQuestType.dailyWarsCompleteMiniGame:
                case DailyQuestType.dailyWarsJoinMiniGame:
                case DailyQuestType.dailyWarsStartBotGame:
                case DailyQuestType.dailyWarsStartMotdGame:
                case DailyQuestType.dailyWarsStartRandomGame:
                case DailyQuestType.dailyWarsCoverBonus:
                case DailyQuestType.dailyWarsPlayMoves:
                case DailyQuestType.dailyWarsUseAlliance:
                case DailyQuestType.dailyWarsUsePowerup:
                case DailyQuestType.dailyWarsCoverDL:
                case DailyQuestType.dailyWarsCoverDW:
                case DailyQuestType.dailyWarsCoverTL:
                case DailyQuestType.dailyWarsCoverTW:
                case DailyQuestType.dailyWarsUseSuperSwap:
                case DailyQuestType.dailyWarsUseWordRadar:
                case DailyQuestType.dailyWarsWatchToEarn:
                    // Count-type quests gain one per report; progressToIncrement is ignored.
                    if (dailyQuests[questType].status == DailyQuest.Status.IN_PROGRESS)
                    {
                        dailyQuests[questType].curProgress++;
                    }

                    break;
                case DailyQuestType.dailyWarsPlayTiles:
                case DailyQuestType.dailyWarsScorePoints:
                case DailyQuestType.dailyWarsPlayWS:
                    if (dailyQuests[questType].status == DailyQuest.Status.IN_PROGRESS)
                    {
                        // Amount-type quests add progressToIncrement, e.g. points scored or tiles
                        // played in one move.
                        dailyQuests[questType].curProgress += progressToIncrement;
                    }

                    break;
                case DailyQuestType.dailyWarsFormWordWithScore:
                    if (dailyQuests[questType].status == DailyQuest.Status.IN_PROGRESS)
                    {
                        // One word must reach the target on its own: with target 20, a 25-point
                        // word completes it and an 18-point word does nothing.
                        if (progressToIncrement >= dailyQuests[questType].target)
                        {
                            dailyQuests[questType].curProgress = dailyQuests[questType].target;
                        }
                    }

                    break;
            }
        }

        // Caps progress at the target so overshoot is not shown, e.g. 45 + 6 on a target of 48
        // stores 48, then marks the quest COMPLETED.
        if (dailyQuests[questType].curProgress >= dailyQuests[questType].target)
        {
            Track.TrackCounter("main", "footer", "quest_center", "dq_completed", 
                dailyQuests[questType].bucket.ToString(), dailyQuests[questType].questId);
            
            dailyQuests[questType].curProgress = dailyQuests[questType].target;
            dailyQuests[questType].status = DailyQuest.Status.COMPLETED;

            if (questType == DailyQuestType.dailyWarsWatchToEarn)
            {
                // we don't want the user to be notified when dq reward for wte is complete.
            }
            else
            {
                // Sets the popup and dot flags and raises the completion event for every type
                // except watch-to-earn.
                DailyQuestTaskCompleted();

                switch (questType)
                {
                    case DailyQuestType.dailyWarsUseAlliance:
                    case DailyQuestType.dailyWarsUseSuperSwap:
                    case DailyQuestType.dailyWarsUseWordRadar:
                    case DailyQuestType.dailyWarsUsePowerup:
                        // Powerup-type completions also raise their own event.
                        GameEvents.RaisePowerupDailyQuestCompleted();
                        break;
                }
            }
        }
    }

    private static void DailyQuestTaskCompleted()
    {
        // These flags feed CanShowDqAutoPopupVar1 and the quest center dot until
        // PostQuestCenterOpened clears them.
        showAutoPopupOnGameboard = true;
        showQuestCenterNotifDot = true;
        
        GameEvents.RaiseDailyQuestCompleted();
    }

    private static void PostQuestCenterOpened()
    {
        // Runs on the QuestCenterOpened event once Initialize has subscribed it.
        showQuestCenterNotifDot = false;
        showAutoPopupOnGameboard = false;
    }

    // conditions for displaying the dq popup
    public static bool CanShowDqAutoPopupVar1()
    {
        // Reads the stored flag without refreshing the set.
        return (IsDailyQuestsActive && showAutoPopupOnGameboard && dailyQuests.Count > 0);
    }

    public static bool CanShowDailyQuestReminderNotif()
    {
        // The reminder shows only when the gameboard view count is exactly 3, so later views never
        // show it.
        if (IsDailyQuestsActive && !dailyQuestsSeen && GameboardScreen.GameBoardScreenViewCount == 3 && !NotifPanel.instance.LeaderboardNotifInView
            && dailyQuests.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool CheckIfDailyQuestPresentAndIncomplete(DailyQuestType questType)
    {
        if (!IsDailyQuestsActive)
        {
            return false;
        }

        // Same refresh and checks as UpdateDailyQuestProgress, letting callers learn beforehand
        // whether a report would count.
        if (dailyQuests.Count == 0)
        {
            CheckAndSetDailyQuests("update_dq");
        }

        if (!dailyQuests.ContainsKey(questType))
        {
            return false;
        }

        if (dailyQuests[questType].status == DailyQuest.Status.CLAIMED || dailyQuests[questType].status == DailyQuest.Status.COMPLETED)
        {
            return false;
        }
        
        return true;
    }

    public static bool ShowUnlockQuest()
    {
        // Only the key's presence matters; CheckAndSetDailyQuests deletes it after building an
        // unlock-mode set.
        return PlayerPrefs.HasKey(Constants.PLAYERPREF_KEY_LP_DQ);
    }

    public static bool CheckIfDailyQuestsPresent()
    {
        // Checks the current dictionary without refreshing it.
        return dailyQuests.Count > 0;
    }

    /// <summary>
    /// Persisted under "mqbi" and reset to false whenever a new set is built.
    /// </summary>
    public static bool MoreQuestsButtonInterated
    {
        get { return moreQuestsButtonInterated; }
        set { moreQuestsButtonInterated = value; }
    }

    /// <summary>
    /// Keyed by quest type, so a set holds at most one quest per type.
    /// </summary>
    private static Dictionary<DailyQuestType, DailyQuest> dailyQuests = new Dictionary<DailyQuestType, DailyQuest>();

    /// <summary>
    /// Compared with each config entry's BucketId to pick a quest's slot and its coin rate.
    /// </summary>
    public static int BUCKET_GAMES = 125;
    public static int BUCKET_ACTIONS = 126;
    public static int BUCKET_GAMEPLAY = 127;

    /// <summary>
    /// End-of-day timestamp of the current set; starting at 0, any existing set counts as expired.
    /// </summary>
    private static long lastDailyQuestEndTime = 0;
    /// <summary>
    /// End of the last set built with watch-to-earn enabled; drives the 48-hour gap.
    /// </summary>
    private static long lastWatchVideosQuestEndTime = 0;
    private static bool moreQuestsButtonInterated = false;
    /// <summary>
    /// Last unfinished wotd progress string, updated by UpdateDailyQuestProgress.
    /// </summary>
    public static string previousWotdProgress = string.Empty;
    public static bool showAutoPopupOnGameboard = false;
    public static bool dailyQuestsSeen = false;
    public static bool showQuestCenterNotifDot = false;

    /// <summary>
    /// Lets CheckAndSetDailyQuests call Load only once per session.
    /// </summary>
    private static bool localDataLoaded = false;
}
