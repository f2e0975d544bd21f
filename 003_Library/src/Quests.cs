/*
 * Tracks quest center progress for in-game quests, cross-promotion quests hosted by other games,
 * and the social quest friend. Two JSON stores inherited from QuestsWrapper, inGameProgress and
 * crossGameProgress, hold status and params per quest id. The merge methods fold synced data into
 * them, and MakeNewQuestProgressMap then rebuilds the shared questProgressMap. The Available
 * methods filter CurrQuestsDict into buckets and create and write back progress entries, so even
 * these lookups change state. Progress events update the map and the JSON, then ask the wrapper to
 * persist. The class also builds attribution URLs, parses all-games data and rebuilds an invite
 * mini-game.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class Quests : QuestsWrapper
{
    const int NOT_FOUND = -1;

    private const string GAME_ID_AS_STRING = "game_id";
    private const string LAST_UPDATE = "last_update";

    /// <summary>
    /// Quest type strings as they appear in QuestConfigData.QuestType. GetQuestTypeFromString maps
    /// them onto QuestCenterQuestType by name, so a string with no enum member of the same spelling
    /// becomes Unset. Examples are playMovesInTime, installXGame, crossGameLevelComplete and
    /// dailyWars.
    /// </summary>
    public const string QUEST_TYPE_PLAY_MOVES = "playMoves";
    public const string QUEST_TYPE_START_GAMES = "startGames";
    public const string QUEST_TYPE_PLAY_MOVES_IN_TIME = "playMovesInTime";
    public const string QUEST_TYPE_PLAY_CONSECUTIVE_DAYS = "playConsecutiveDays";
    public const string QUEST_TYPE_START_CHATS = "startChats";
    public const string QUEST_TYPE_USE_WORD_RADAR = "useRadar";
    public const string QUEST_TYPE_USE_SUPER_SWAP = "useSwap";
    public const string QUEST_TYPE_PLAY_MOTD = "playMotd";
    public const string QUEST_TYPE_FB_SHARE = "fbShare";
    public const string QUEST_TYPE_INVITE_WHATSAPP = "inviteWhatsapp";

    public const string QUEST_TYPE_INSTALL_GAME = "installGame";
    public const string QUEST_TYPE_INVITE_FRIENDS = "inviteFriends";
    public const string QUEST_TYPE_CROSS_GAME_LEVEL_COMPLETE = "crossGameLevelComplete";

    public const string QUEST_TYPE_FACEBOOK_CONNECT = "fbConnect";
    public const string QUEST_TYPE_INSTALL_GAME_COMPLETE_LEVELS = "installAndCompletePuzzles";
    public const string QUEST_TYPE_INSTALL_CROSS_GAME = "installXGame";
    public const string QUEST_TYPE_FOLLOW_INSTAGRAM = "followInstagram";
    public const string QUEST_TYPE_MINI_GAME = "wordWarsRequest";
    public const string QUEST_TYPE_DAILY = "dailyWars";


    /// <summary>
    /// Parsed view of every quest the client knows, keyed by quest id. Entries are only added or
    /// overwritten, never pruned, so an entry for a quest that leaves both JSON stores stays until
    /// Reset replaces the whole dictionary.
    /// </summary>
    private static Dictionary<string, QuestCenterParsedQuestData> questProgressMap = new Dictionary<string, QuestCenterParsedQuestData>();
    /// <summary>
    /// Set on the first tap of a completion notification so that further taps on that notification
    /// open the quest center screen only once. It is cleared each time a new completion
    /// notification is shown.
    /// </summary>
    private static bool clickedOnQuestCompleteNotif = false;
    /// <summary>
    /// Per-game records parsed by SetAllGamesData, keyed by the game id in the first colon field of
    /// each record.
    /// </summary>
    private static Dictionary<int, AllGamesDataModel> allGamesDataMap = new Dictionary<int, AllGamesDataModel>();

    /// <summary>
    /// Icon name per quest type for the completion notification. UpdateInGameQuestStatus indexes it
    /// directly for every completing in-game type except inviteFriends, inviteWhatsapp and fbShare,
    /// so any other type that can complete in-game needs an entry here or the lookup throws.
    /// </summary>
    public static Dictionary<QuestCenterQuestType, string> QcTypeIconMap = new Dictionary<QuestCenterQuestType, string>
    {
        { QuestCenterQuestType.playMoves, "quest_move_ico" },
        { QuestCenterQuestType.startGames, "quest_cal_ico" },
        { QuestCenterQuestType.startChats, "quest_social_ico" },
        { QuestCenterQuestType.useRadar, "quest_power_ico" },
        { QuestCenterQuestType.useSwap, "quest_power_ico" },
        { QuestCenterQuestType.playMotd, "quest_move_ico" },
        { QuestCenterQuestType.playConsecutiveDays, "quest_cal_ico" },
        { QuestCenterQuestType.fbConnect, "quest_center_ico_filled" },
        { QuestCenterQuestType.followInstagram, "quest_center_ico_filled" }

    };


    /// <summary>
    /// Member names must match the quest type strings exactly, because GetQuestTypeFromString
    /// parses by name. Unset is first, so it is the value a failed parse leaves.
    /// </summary>
    public enum QuestCenterQuestType
    {
        Unset,
        InviteMessage,
        playMoves,
        startGames,
        startChats,
        useRadar,
        useSwap,
        playMotd,
        playConsecutiveDays,
        installGame,
        fbShare,
        inviteWhatsapp,
        inviteFriends,
        /// <summary>
        /// Type is used in profile quest
        /// </summary>
        fbConnect,
        installAndCompletePuzzles,
        followInstagram
    }

    /// <summary>Share actions counted for the weekly quest: sending an invite and sending a challenge.</summary>
    public enum WeeklyQuestTask
    {
        messengerMultiplayer = QUEST_TYPES.QUEST_TYPE_INVITE_FRIEND,
        multiplayerWordsPlayed = QUEST_TYPES.QUEST_TYPE_SEND_CHALLENGE
    }

    /// <summary>
    /// The numeric values are the status strings stored in the progress JSON, "0" to "4".
    /// GetQuestStatusFromString reads them, and the progress builders write them back as
    /// ((int)Status).ToString().
    /// </summary>
    public enum QuestCenterQuestStatus
    {
        QuestNotStarted = 0,
        QuestStarted = 1,
        QuestCompleted = 2,
        QuestClaimed = 3,
        /// <summary>
        /// Additional Status applied Only to CrossGame Quest, when the Quest was Completed before We can surface the Quest.
        /// </summary>
        QuestCompletedBeforeStart = 4
    }

    /// <summary>
    /// Campaign source labels sent with attribution tracking. HitAdjustTracking picks one through
    /// SOURCE_MAP_FOR_ADJUST using the integer source id it is given.
    /// </summary>
    private const string ADJUST_SOURCE_PROFILE = "profile";
    private const string ADJUST_SOURCE_QUEST_CENTER = "quest_center";
    private const string ADJUST_SOURCE_ADWALL = "adwall_10";
    private const string ADJUST_SOURCE_W2E_QUEST = "w2e_quest";
    private const string ADJUST_SOURCE_BUBBLE_POP = "bubble_pop";
    private const string ADJUST_SOURCE_PSPN_CAROUSEL = "home_screen_carousel_quest";
    private const string ADJUST_SOURCE_YM_QUEST = "ym";
    private const string ADJUST_SOURCE_GAME_OVER = "game_over";

    /// <summary>
    /// Integer source ids that callers pass to HitAdjustTracking. Each one needs an entry in
    /// SOURCE_MAP_FOR_ADJUST, because that lookup uses the indexer and throws for an unknown key.
    /// </summary>
    public const int SOURCE_ID_QUEST_CENTER = 1;
    public const int SOURCE_ID_PROFILE = 2;
    public const int SOURCE_ID_ADWALL = 3;
    public const int SOURCE_ID_W2E_QUEST = 4;
    public const int SOURCE_ID_BUBBLE_POP = 5;
    public const int SOURCE_ID_PSPN_CAROUSEL = 6;
    public const int SOURCE_ID_YM_QUEST = 7;
    public const int SOURCE_ID_GAME_OVER = 8;

    static Dictionary<int, string> SOURCE_MAP_FOR_ADJUST = new Dictionary<int, string>
    {
        { SOURCE_ID_QUEST_CENTER, ADJUST_SOURCE_QUEST_CENTER },
        { SOURCE_ID_PROFILE, ADJUST_SOURCE_PROFILE },
        { SOURCE_ID_ADWALL, ADJUST_SOURCE_ADWALL },
        { SOURCE_ID_W2E_QUEST, ADJUST_SOURCE_W2E_QUEST },
        { SOURCE_ID_BUBBLE_POP, ADJUST_SOURCE_BUBBLE_POP },
        { SOURCE_ID_PSPN_CAROUSEL, ADJUST_SOURCE_PSPN_CAROUSEL },
        { SOURCE_ID_YM_QUEST, ADJUST_SOURCE_YM_QUEST },
        { SOURCE_ID_GAME_OVER, ADJUST_SOURCE_GAME_OVER }
    };

    /// <summary>
    /// Field positions within one colon-separated record of the all-games string. SetAllGamesData
    /// reads positions 0, 3, 5 and 6 by literal index, and these coincide with the game id, created
    /// timestamp, moves played and advertiser id positions named here.
    /// </summary>
    public const int DATA_SHARING_INDEX_GAME_ID = 0;
    public const int DATA_SHARING_INDEX_REF_ID = 1;
    public const int DATA_SHARING_INDEX_VERSION = 2;
    public const int DATA_SHARING_INDEX_CREATED_TS = 3;
    public const int DATA_SHARING_INDEX_LAST_GAME_OPEN_TS = 4;
    public const int DATA_SHARING_INDEX_MOVES_PLAYED = 5;
    public const int DATA_SHARING_INDEX_ADV_ID = 6;
    public const int DATA_SHARING_INDEX_COIN_WALLET = 7;
    public const int DATA_SHARING_INDEX_PAYER_FLAG = 8;
    public const int DATA_SHARING_INDEX_FB_FLAG = 9;

    /// <summary>
    /// Number of top friends GetFriendForSocialQuestOld asks FriendsDataManager for when it refills
    /// topFriendsList.
    /// </summary>
    private const int SOCIAL_QUEST_FRIENDS_COUNT = 10;

    /// <summary>
    /// Social quest rotation state: the candidate friend lists, the times of the last rotation or
    /// notification (-1 means none yet), and the refid chosen by the pseudo-friend algorithms.
    /// GetSocialQuestDataForSave and LoadSocialQuestData persist everything here except
    /// fbFriendsListForSocialQuest.
    /// </summary>
    private static List<string> topFriendsList = new List<string>();
    private static List<string> fbFriendsListForSocialQuest = new List<string>();
    private static long lastTopFriendShownTs = -1L;
    private static long lastSocialQuestNotifShownTs = -1L;
    private static long lastFbFriendUpdatedForSocialQuestTimeStamp = -1L;
    private static long lastOtherFriendUpdatedForSocialQuestTimeStamp = -1L;
    private static string otherFriendForSocialQuestRefid = "";

    /// <summary>
    /// Cross-promotion surfacing state, read and written only through the public properties below.
    /// </summary>
    private static long xpromoLastSurfacedTimestamp = 0L;
    private static int xpromoPopupSeenInDay = 0;
    private static long xpromoSurfacingButtonLastClicked = 0L;
    private static int videosWatchedForXpromoSurfacing = 0;

    /// <summary>
    /// Id of the quest that carries the social quest tag. SetSocialQuestId can set it, and
    /// CheckAndSetSocialQuestTag compares installGame entries against it.
    /// </summary>
    public static string socialQuestId = string.Empty;
    /// <summary>
    /// Colon-separated install string read by GetInviterInfo, CreateGameFromQuestCenterInvite and
    /// GetMovePlayedInCrossPromoMiniGame. They index fields 4, 7, 8 and 11 directly, so a string
    /// with too few fields throws IndexOutOfRangeException there.
    /// </summary>
    private static string questCenterInstallInfo = "";

    /// <summary>
    /// Private so that no code outside the class can create an instance; the state and nearly all
    /// members are static.
    /// </summary>
    private Quests()
    {
    }

    /// <summary>
    /// Exposes the inherited adWallQuests dictionary. GetAvailableCrossGameQuests fills it, keyed
    /// by quest priority.
    /// </summary>
    public static Dictionary<int, QuestConfigData> AdWallQuests { get { return adWallQuests; } }
    public static long XpromoLastSurfacedTimestamp { get => xpromoLastSurfacedTimestamp; set => xpromoLastSurfacedTimestamp = value; }
    public static int XpromoPopupSeenInDay { get => xpromoPopupSeenInDay; set => xpromoPopupSeenInDay = value; }
    public static long XpromoSurfacingButtonLastClicked { get => xpromoSurfacingButtonLastClicked; set => xpromoSurfacingButtonLastClicked = value; }
    public static int VideosWatchedForXpromoSurfacing { get => videosWatchedForXpromoSurfacing; set => videosWatchedForXpromoSurfacing = value; }

    /// <summary>
    /// Writes the social quest rotation state into the save object, but only while the SocialQuest
    /// experiment is on. Timestamps are stored as strings. The top friend list becomes one string
    /// joined with [*], the same separator LoadSocialQuestData splits on.
    /// </summary>
    public static void GetSocialQuestDataForSave(ref JSONObject quests)
    {
        if (Experiments.SocialQuest == 0)
        {
            return;
        }
        quests.AddField("topFriendsList", PSUtil.ConvertStringListToString(topFriendsList, "[*]"));
        quests.AddField("lastTopFriendsShownTs", lastTopFriendShownTs.ToString());
        quests.AddField("lastSocialQuestNotifShownTs", lastSocialQuestNotifShownTs.ToString());
        quests.AddField("lastFbFriendUpdatedForSocialQuestTimeStamp", lastFbFriendUpdatedForSocialQuestTimeStamp.ToString());
        quests.AddField("lastOtherFriendUpdatedForSocialQuestTimeStamp", lastOtherFriendUpdatedForSocialQuestTimeStamp.ToString());
        quests.AddField("otherFriendForSocialQuestRefid", otherFriendForSocialQuestRefid);
    }

    /// <summary>
    /// Folds a synced in-game payload into inGameProgress. The payload's q string is decoded into
    /// retVal. For every quest already held in inGameProgress that still has config, the held entry
    /// (remoteQuest) and the decoded entry (localQuest) are reconciled, and the winner is written
    /// into retVal. retVal then replaces inGameProgress. Decoded quests that were not held stay as
    /// decoded. Held quests without config are dropped unless the payload also carries them.
    /// </summary>
    public static void MergeIngameProgress(string questsData)
    {
        questsData = PSUtil.DestringifyInnerJsonString(questsData);
        JSONObject json = new JSONObject(questsData);
        // The payload's l field is read from the outer object before json is reassigned to the
        // decoded quest set on the next step.
        inGameLastUpdate = json.GetField("l").i;

        // q holds the encoded quest set. DecodeGameProgress with IN_GAME_STR turns it into a JSON
        // object whose keys are quest ids, the same shape as inGameProgress.
        json = DecodeGameProgress(json.GetField("q").str, IN_GAME_STR);
        JSONObject retVal = json;

        if (!IsJsonObjectNull(inGameProgress))
        {
            foreach (string questId in inGameProgress.keys)
            {
                string key = questId;

                QuestConfigData config = CurrQuestsDict.ContainsKey(key) ? CurrQuestsDict[key] : null;
                if (config == null)
                    continue;

                JSONObject remoteQuest = inGameProgress.HasField(key) ? inGameProgress.GetField(key) : null; //if string is not canonical, .str may give you something wrong. Do NOT use that.
                JSONObject localQuest = retVal.HasField(key) ? retVal.GetField(key) : null;
                
                // Case : When local is null , we can take whatever is given by SYNC
                if (IsJsonObjectNull(localQuest))
                {
                    retVal.SetField(key, remoteQuest);
                }
                else
                {
                    JSONObject finalQuest = remoteQuest;
                    string remoteStatus = remoteQuest.GetField("status").str;
                    // When both sides have the same status, only status 1 (started) needs a
                    // progress comparison. For any other shared status the held entry is kept
                    // unchanged.
                    if (localQuest.GetField("status").str == remoteStatus)
                    {
                        string questType = config.QuestType;
                        if (remoteStatus == "1")
                        {
                            // Progress-only types keep the count in params[0], so the larger count
                            // wins and a tie keeps the held entry. For example, held 3 against
                            // decoded 5 keeps the decoded 5. A value that does not parse counts as
                            // 0.
                            switch (questType)
                            {
                                case QUEST_TYPE_PLAY_MOVES:
                                case QUEST_TYPE_START_CHATS:
                                case QUEST_TYPE_USE_SUPER_SWAP:
                                case QUEST_TYPE_USE_WORD_RADAR:
                                case QUEST_TYPE_FB_SHARE:
                                case QUEST_TYPE_INVITE_WHATSAPP:
                                case QUEST_TYPE_FACEBOOK_CONNECT:
                                case QUEST_TYPE_FOLLOW_INSTAGRAM:
                                case QUEST_TYPE_PLAY_MOTD:
                                    int cachedQuestProgress;
                                    int receivedQuestProgress;
                                    int.TryParse(localQuest.GetField("params").list[0].str, out cachedQuestProgress);
                                    int.TryParse(finalQuest.GetField("params").list[0].str, out receivedQuestProgress);
                                    if (cachedQuestProgress > receivedQuestProgress)
                                    {
                                        finalQuest = localQuest;
                                    }
                                    else
                                    {
                                        finalQuest = remoteQuest;
                                    }
                                    break;
                                // Day-based types keep an expiry timestamp in params[1]. The later
                                // expiry wins and a tie keeps the held entry, so a decoded expiry
                                // at the end of tomorrow beats a held one at the end of today.
                                case QUEST_TYPE_START_GAMES:
                                case QUEST_TYPE_PLAY_CONSECUTIVE_DAYS:
                                    long cachedPlayTs;
                                    long receivedPlayTs;
                                    long.TryParse(localQuest.GetField("params").list[1].str, out cachedPlayTs);
                                    long.TryParse(finalQuest.GetField("params").list[1].str, out receivedPlayTs);
                                    if (receivedPlayTs < cachedPlayTs)
                                    {
                                        finalQuest = localQuest;
                                    }
                                    else
                                    {
                                        finalQuest = remoteQuest;
                                    }
                                    break;
                                // inviteFriends keeps a claim counter in params[1] rather than a
                                // timestamp. The larger counter wins, and a tie again goes to the
                                // held entry.
                                case QUEST_TYPE_INVITE_FRIENDS:
                                    int cachedQuestProgressOfInviteFriends;
                                    int receivedQuestProgressOfInviteFriends;
                                    int.TryParse(localQuest.GetField("params").list[1].str, out cachedQuestProgressOfInviteFriends);
                                    int.TryParse(finalQuest.GetField("params").list[1].str, out receivedQuestProgressOfInviteFriends);
                                    if (cachedQuestProgressOfInviteFriends > receivedQuestProgressOfInviteFriends)
                                    {
                                        finalQuest = localQuest;
                                    }
                                    else
                                    {
                                        finalQuest = remoteQuest;
                                    }
                                    break;
                            }
                        }

                        retVal.SetField(key, finalQuest);
                    }
                    else
                    {
                        /*if local quest is started or claimed , it should better override the completed coming from remote. 
                        In case of complete, Ideally the values have to be same, so it wont really matter which value to choose.
                        if the remote is started, and local is claimed or completed, it should again use the local.*/
                        JSONObject decidedQuest = remoteQuest;
                        // Worked cases: decoded 2 against held 1 keeps the decoded completion;
                        // decoded 2 against held 3 keeps the held claim; decoded 3 beats held 1 or
                        // 2. Any other mismatch, such as decoded 1 against held 2, keeps the held
                        // entry.
                        if (localQuest.GetField("status").str == "2")
                        {
                            if (remoteStatus == "1")
                            {
                                decidedQuest = localQuest;
                            }
                            else if (remoteStatus == "3")
                            {
                                decidedQuest = remoteQuest;
                            }
                        }

                        if (localQuest.GetField("status").str == "3")
                        {
                            if (remoteStatus == "1" || remoteStatus == "2")
                            {
                                decidedQuest = localQuest;
                            }
                        }

                        retVal.SetField(key, decidedQuest);
                    }
                }
            }
        }

        inGameProgress = retVal;
        // Rebuilt immediately so that questProgressMap reflects the merged JSON before anything
        // reads it.
        MakeNewQuestProgressMap();
    }

    /// <summary>
    /// Rebuilds questProgressMap entries from both JSON stores. Each store is printed and
    /// re-parsed, so the loops read a snapshot. In-game entries need config, IsQuestInGame and
    /// non-null Params; cross-game entries need config, not IsQuestInGame, and non-null Params.
    /// Every entry built here is a new object, so references held to old entries stop following the
    /// map. Entries for quests missing from both stores are left as they were.
    /// </summary>
    public static void MakeNewQuestProgressMap()
    {
        JSONObject iGQuests = new JSONObject(inGameProgress.Print());
        if (!IsJsonObjectNull(iGQuests))
        {
            if (iGQuests.keys != null && iGQuests.keys.Count > 0)
            {
                foreach (string inGameQuestId in iGQuests.keys)
                {
                    QuestCenterParsedQuestData questProgress = new QuestCenterParsedQuestData();

                    QuestConfigData config = CurrQuestsDict.ContainsKey(inGameQuestId) ? CurrQuestsDict[inGameQuestId] : null;
                    if (config == null)
                        continue;

                    if (!IsQuestInGame(inGameQuestId)) continue;
                    if (config.Params == null) continue;

                    // Progress always comes from params[0]. Only day-based types and inviteFriends
                    // also read params[1], which is an expiry timestamp for the former and a claim
                    // counter for the latter. Other listed types get TimeLimit 0, which
                    // CheckAndResetProgress treats as no expiry. Types outside these cases keep 0
                    // progress. A non-numeric param makes Convert throw FormatException.
                    switch (config.QuestType)
                    {
                        case QUEST_TYPE_PLAY_MOVES:
                        case QUEST_TYPE_START_CHATS:
                        case QUEST_TYPE_USE_WORD_RADAR:
                        case QUEST_TYPE_USE_SUPER_SWAP:
                        case QUEST_TYPE_FB_SHARE:
                        case QUEST_TYPE_INVITE_WHATSAPP:
                        case QUEST_TYPE_PLAY_MOTD:
                        case QUEST_TYPE_FACEBOOK_CONNECT:
                        case QUEST_TYPE_FOLLOW_INSTAGRAM:
                            questProgress.CurProgress = System.Convert.ToInt32(iGQuests.GetField(inGameQuestId).GetField("params")[0].str);
                            questProgress.TimeLimit = 0;
                            break;
                        case QUEST_TYPE_START_GAMES:
                        case QUEST_TYPE_PLAY_CONSECUTIVE_DAYS:
                            questProgress.CurProgress = System.Convert.ToInt32(iGQuests.GetField(inGameQuestId).GetField("params")[0].str);
                            questProgress.TimeLimit = System.Convert.ToInt64(iGQuests.GetField(inGameQuestId).GetField("params")[1].str);
                            break;
                        case QUEST_TYPE_INVITE_FRIENDS:
                            questProgress.CurProgress = System.Convert.ToInt32(iGQuests.GetField(inGameQuestId).GetField("params")[0].str);
                            questProgress.TimeLimit = System.Convert.ToInt32(iGQuests.GetField(inGameQuestId).GetField("params")[1].str);
                            break;
                    }

                    // Required progress is the whole Params string read as an integer. A Params
                    // that does not parse leaves 0, so UpdateAllInGameQuests treats any progress
                    // as enough.
                    questProgress.ReqProgress = 0;
                    int.TryParse(config.Params, out questProgress.ReqProgress);
                    questProgress.Status = GetQuestStatusFromString(iGQuests.GetField(inGameQuestId).GetField("status").str);
                    questProgress.QcQuestType = GetQuestTypeFromString(config.QuestType);
                    questProgress.Desc = config.Desc;
                    // Passing TimeLimit lets inviteFriends scale its reward by its claim counter;
                    // every other type ignores the counter.
                    questProgress.Reward = GetRewardValue(config.Reward, questProgress.QcQuestType, questProgress.TimeLimit);
                    questProgress.Id = inGameQuestId;
                    questProgress.BucketId = config.BucketId;
                    questProgress.IsSocialQuest = false;
                    if (questProgressMap.ContainsKey(inGameQuestId))
                        questProgressMap[inGameQuestId] = questProgress;
                    else
                        questProgressMap.Add(inGameQuestId, questProgress);
                }
            }
        }

        // Second pass, over a snapshot of crossGameProgress now held in the reused iGQuests
        // variable.
        iGQuests = new JSONObject(crossGameProgress.Print());
        if (!IsJsonObjectNull(iGQuests))
        {
            if (iGQuests.keys != null && iGQuests.keys.Count > 0)
            {
                foreach (string inGameQuestId in iGQuests.keys)
                {
                    QuestCenterParsedQuestData questProgress = new QuestCenterParsedQuestData();

                    QuestConfigData config = CurrQuestsDict.ContainsKey(inGameQuestId) ? CurrQuestsDict[inGameQuestId] : null;
                    if (config == null)
                        continue;

                    if (IsQuestInGame(inGameQuestId)) continue;
                    if (config.Params == null) continue;

                    string questType = config.QuestType;
                    questProgress.CurProgress = 0;
                    questProgress.TimeLimit = 0;
                    questProgress.ReqProgress = 0;
                    string _params = CurrQuestsDict[inGameQuestId].Params;
                    // Only installAndCompletePuzzles tracks progress: the current value comes from
                    // params[0] of the stored entry and the requirement from the fourth colon
                    // field of the config Params. For Params a:b:c:20 the quest needs 20. All
                    // other cross-game types stay at 0 of 0.
                    if (questType == QUEST_TYPE_INSTALL_GAME_COMPLETE_LEVELS)
                    {
                        int.TryParse(iGQuests.GetField(inGameQuestId).GetField("params")[0].str, out questProgress.CurProgress);
                        int.TryParse(_params.Split(':')[3], out questProgress.ReqProgress);
                    }
                    
                    questProgress.Status = GetQuestStatusFromString(iGQuests.GetField(inGameQuestId).GetField("status").str);
                    questProgress.QcQuestType = GetQuestTypeFromString(questType);
                    questProgress.Desc = config.Desc;
                    questProgress.Reward = GetRewardValue(config.Reward);
                    questProgress.Id = inGameQuestId;
                    // The raw config Params is kept in crossGameData. Other methods test it for
                    // emptiness to tell cross-game entries from in-game ones.
                    questProgress.crossGameData = _params;
                    questProgress.BucketId = config.BucketId;

                    if (questProgressMap.ContainsKey(inGameQuestId))
                        questProgressMap[inGameQuestId] = questProgress;
                    else
                        questProgressMap.Add(inGameQuestId, questProgress);
                }
            }
        }

        // Reapplied because every entry was just replaced by a fresh object whose IsSocialQuest is
        // false.
        CheckAndSetSocialQuestTag(questProgressMap);
    }

    /// <summary>
    /// Any integer is cast straight into the enum without a range check. Text that does not parse
    /// gives 0, which is QuestNotStarted.
    /// </summary>
    static QuestCenterQuestStatus GetQuestStatusFromString(string questStatus)
    {
        int result;
        int.TryParse(questStatus, out result);

        return (QuestCenterQuestStatus)result;
    }

    /// <summary>
    /// Matches the enum name case-sensitively. On failure the out value stays at its default,
    /// Unset, so an unknown type string matches none of the type-specific branches.
    /// </summary>
    static QuestCenterQuestType GetQuestTypeFromString(string questType)
    {
        QuestCenterQuestType result;
        System.Enum.TryParse(questType, out result);

        return result;
    }

    /// <summary>
    /// Returns the id of the first entry of the given type in dictionary enumeration order, or an
    /// empty string when none matches. Null entries and entries without an id are skipped.
    /// </summary>
    public static string GetQuestIdForQuestType(QuestCenterQuestType questType)
    {
        var questId = "";
        foreach (KeyValuePair<string, QuestCenterParsedQuestData> pair in questProgressMap)
        {
            QuestCenterParsedQuestData _QuestCenterParsedQuestData = pair.Value;
            if (_QuestCenterParsedQuestData == null || string.IsNullOrEmpty(_QuestCenterParsedQuestData.Id))
            {
                continue;
            }

            if (_QuestCenterParsedQuestData.QcQuestType == questType)
            {
                questId = _QuestCenterParsedQuestData.Id;
                break;
            }
        }
        return questId;
    }

    /// <summary>
    /// Chooses the in-game quests to show and, as a side effect, creates or refreshes their
    /// progress entries. Config sorted by SortQuests is filtered by in-game flag, host 10, country,
    /// client and unclaimed status, then grouped by BucketId for GetCandidateForBucket. Each chosen
    /// quest that passes CheckIfQuestIsEligibleToShow gets a map entry if it lacks one, has its
    /// expiry checked, and is written back into inGameProgress. The available-map event fires at
    /// the end.
    /// </summary>
    public static List<QuestConfigData> GetAvailableInGameQuests()
    {
        List<QuestConfigData> retVal = new List<QuestConfigData>();
        
        if(CurrQuestsDict == null || CurrQuestsDict.Count == 0)
        {
            return retVal;
        }

        Dictionary<int, List<QuestConfigData>> bucketIdQuestList = new Dictionary<int, List<QuestConfigData>>();
        long nowTs = PSUtil.GetCurrentTimestamp();
        int val = 0;

        var curQuestList = SortQuests(CurrQuestsDict, "CurrQuestsDict");
        int curQuestListCount = curQuestList.Count;
        
        for (int i = 0; i < curQuestListCount; i++)
        {
            QuestConfigData config = new QuestConfigData();
            config = curQuestList[i];
            string id = config.Id;
            if (!IsQuestInGame(id))
                continue;

            if (config.GameHost != 10) //this is always 10
                continue;

            if (!CurrQuestsDict.ContainsKey(id)) //this is imp.
                continue;

            if (!IsQuestAvailableInCountry(config.Countries))
            {
                continue;
            }

            if (!IsQuestAvailableOnClient(config.Clients))
            {
                continue;
            }

            // Claimed quests (status 3) are never offered again.
            if (inGameProgress.HasField(id) && inGameProgress.GetField(id).GetField("status").str == "3")
            {
                continue;
            }
            
            // A bucket is created even for types the switch below does not accept, so
            // GetCandidateForBucket can receive empty lists.
            int tempBucketId = config.BucketId;
            if (!bucketIdQuestList.ContainsKey(tempBucketId))
            {
                bucketIdQuestList.Add(tempBucketId, new List<QuestConfigData>());
            }

            string questType = config.QuestType;
            switch (questType)
            {
                case QUEST_TYPE_PLAY_MOVES:
                case QUEST_TYPE_START_GAMES:
                case QUEST_TYPE_START_CHATS:
                case QUEST_TYPE_USE_SUPER_SWAP:
                case QUEST_TYPE_USE_WORD_RADAR:
                case QUEST_TYPE_PLAY_MOVES_IN_TIME:
                case QUEST_TYPE_PLAY_CONSECUTIVE_DAYS:
                case QUEST_TYPE_FB_SHARE:
                case QUEST_TYPE_INVITE_WHATSAPP:
                case QUEST_TYPE_FACEBOOK_CONNECT:
                case QUEST_TYPE_INVITE_FRIENDS:
                case QUEST_TYPE_FOLLOW_INSTAGRAM:
                case QUEST_TYPE_PLAY_MOTD:
                    int requiredProgress = 0;
                    int.TryParse(config.Params, out requiredProgress);
                    val = 0;
                    if (questProgressMap.ContainsKey(id))
                    {
                        val = questProgressMap[id].CurProgress;
                    }

                    // A quest is offered while it still needs progress or while it is held as
                    // started or completed. For example, a playMoves quest with Params 10 and 4
                    // recorded moves qualifies, while one at 10 of 10 whose held status is neither
                    // 1 nor 2 does not.
                    if (requiredProgress > val || (inGameProgress.HasField(id) && inGameProgress.GetField(id).GetField("status").str == "2") || (inGameProgress.HasField(id) && inGameProgress.GetField(id).GetField("status").str == "1"))
                    {
                        var newQuestObjList = bucketIdQuestList[tempBucketId];
                        newQuestObjList.Add(config);
                        bucketIdQuestList[tempBucketId] = newQuestObjList;
                    }
                    break;
            }
        }

        // false selects the in-game mode of GetCandidateForBucket; GetAvailableCrossGameQuests
        // passes true.
        var candidateForBucket = GetCandidateForBucket(bucketIdQuestList, false);

        foreach (var config in candidateForBucket)
        {
            string id = config.Id;
            if (!CheckIfQuestIsEligibleToShow(config))
            {
                continue;
            }

            // If current quest does not exist in progress map
            if (!questProgressMap.ContainsKey(id) && CurrQuestsDict.ContainsKey(id))
            {
                // New entries start as started with no progress. Params must be a plain integer
                // here, because Convert.ToInt32 throws on anything else.
                QuestCenterParsedQuestData temp = new QuestCenterParsedQuestData();
                temp.CurProgress = 0; //For quest types with only progress (no time limit), we need to start with 0 progress
                temp.ReqProgress = Convert.ToInt32(CurrQuestsDict[id].Params);
                temp.Status = GetQuestStatusFromString("1");
                temp.QcQuestType = GetQuestTypeFromString(CurrQuestsDict[id].QuestType);
                // Day-based quests expire at the end of the current local day; inviteFriends
                // starts its claim counter at 1; every other type has no limit.
                if (temp.QcQuestType == QuestCenterQuestType.startGames || temp.QcQuestType == QuestCenterQuestType.playConsecutiveDays)
                {
                    temp.TimeLimit = GetExpiryTimeForQuest();
                }
	            else if (temp.QcQuestType == QuestCenterQuestType.inviteFriends)
	            {
		            temp.TimeLimit = 1;
	            }
	            else 
	            {
		            temp.TimeLimit = 0;
	            }

                temp.Desc = CurrQuestsDict[id].Desc;
                temp.Id = id;
                temp.Reward = GetRewardValue(CurrQuestsDict[id].Reward, temp.QcQuestType, temp.TimeLimit);
                temp.BucketId = CurrQuestsDict[id].BucketId;
                temp.IsSocialQuest = false;
                questProgressMap.Add(id, temp);
            }

            // Runs for new and existing entries alike, so an expired day-based quest is reset
            // before it is written back.
            CheckAndResetProgress(id);
            // Each shown quest is written back into the JSON store, and inGameLastLocalUpdate is
            // stamped with the time taken at the start of this call.
            inGameProgress.SetField(id, GetInGameProgressFromProgressMap(id));
            inGameLastLocalUpdate = nowTs;

            retVal.Add(config);
        }
        
        RaiseAvailableQuestProgressMapCreated();
        return retVal;
    }

    /// <summary>
    /// Raised at the end of every GetAvailableInGameQuests call, including the calls made from
    /// IncrementProgressOfQuestType, UpdateInGameQuestStatusFromType, GetAllQuestParsedData and
    /// GetSingleQuestParsedData.
    /// </summary>
    public static Action OnAvailableQuestProgressMapCreated;

    public static void RaiseAvailableQuestProgressMapCreated()
    {
        OnAvailableQuestProgressMapCreated?.Invoke();
    }

    /// <summary>
    /// Resets a lapsed time-limited quest; the entry must already exist in questProgressMap.
    /// TimeLimit 0 means no expiry. For every type except inviteFriends, whose TimeLimit is a claim
    /// counter, a limit in the past sets progress back to 0 and a new expiry at the end of today. A
    /// consecutive-days quest that misses a whole day therefore starts over.
    /// </summary>
    private static void CheckAndResetProgress(string questId)
    {
        long nowTs = PSUtil.GetCurrentTimestamp();

        //They have no timeLimit
        if(questProgressMap[questId].TimeLimit == 0)
        {
            return;
        }
        if(questProgressMap[questId].QcQuestType != QuestCenterQuestType.inviteFriends && questProgressMap[questId].TimeLimit < nowTs)
        {
            questProgressMap[questId].CurProgress = 0;
            questProgressMap[questId].TimeLimit = GetExpiryTimeForQuest();
        }
    }

    /// <summary>
    /// Converts a config reward into coins as reward × dollarValue, rounded up. For inviteFriends
    /// the counter is the claim count, and it scales the reward by (counter + 1) / 2, capped at 3 /
    /// 2. With reward 2 and dollarValue 10, counters 0, 1 and 2-or-more give 10, 20 and 30. Because
    /// the counter starts at 1, the first invite reward is already 20.
    /// </summary>
    private static int GetRewardValue(float reward, QuestCenterQuestType questType = QuestCenterQuestType.Unset, long counter = 0)
    {
        if(questType == QuestCenterQuestType.inviteFriends)
        {
            long value = counter + 1;
            if (value >= 3)
            {
                value = 3;
            }

            return Mathf.CeilToInt(reward  * dollarValue * ((value)/2.0f));
        }
        
        return Mathf.CeilToInt(reward * dollarValue); ;
    }

    /// <summary>
    /// Uses only the base formula, with no counter; AllQuestsDict must contain the id.
    /// </summary>
    public static int GetRewardValueForQuestId(string questId)
    {
        return GetRewardValue(AllQuestsDict[questId].Reward);
    }

    /// <summary>
    /// Returns the Unix timestamp of the last second of a local day. DateTime.Today is local
    /// midnight, so its TimeOfDay is zero and adding the difference lands exactly 24 hours later.
    /// Converting to UTC and subtracting 1 gives 23:59:59 of today when addDays is 0, and of
    /// tomorrow when it is 1.
    /// </summary>
    static long GetExpiryTimeForQuest(int addDays = 0)
    {
        var nowTs = Game.ServerTime;
        // Calculate the remaining time of day
        // then make a new DateTime at
        // tomorrows server day at 00:00
        // with the remaining day added.
        // This is to accommodate
        // non 24hr days.

        DateTime dt;
        TimeSpan ts;
        DateTime tomorrow;
        dt = DateTime.Today;
        dt = dt.AddDays(addDays);
        ts = TimeSpan.FromHours(24) - dt.TimeOfDay;
        tomorrow = dt.Add(ts).ToUniversalTime();

        return PSUtil.ConvertToTimestamp(tomorrow) - 1;
    }

    /// <summary>
    /// Serializes one map entry in the shape the merge code reads back. status is the enum number
    /// as a string, and params is [CurProgress, TimeLimit], both as strings. Throws if the id is
    /// not in questProgressMap.
    /// </summary>
    public static JSONObject GetInGameProgressFromProgressMap(string questId)
    {
        QuestCenterParsedQuestData data = questProgressMap[questId];
        JSONObject temp = new JSONObject();
        temp.AddField("id", questId);
        temp.AddField("status", ((int)data.Status).ToString());
        JSONObject obj = new JSONObject();
        obj.Add(data.CurProgress.ToString());
        obj.Add(data.TimeLimit.ToString());
        temp.AddField("params", obj);

        return temp;
    }

    /// <summary>
    /// Cross-game form of the same record, with only CurProgress in params, since cross-game
    /// entries keep TimeLimit at 0.
    /// </summary>
    public static JSONObject GetCrossGameProgressFromProgressMap(string questId)
    {
        QuestCenterParsedQuestData data = questProgressMap[questId];
        JSONObject temp = new JSONObject();
        temp.AddField("id", questId);
        temp.AddField("status", ((int)data.Status).ToString());
        JSONObject obj = new JSONObject();
        obj.Add(data.CurProgress.ToString());
        temp.AddField("params", obj);

        return temp;
    }

    // Makes sure we dont accidentally update quests which are prepared but not shown to the user.
    public static void IncrementProgressOfQuestType(string questType)
    {
        // Does nothing while the quest center is locked (see IsQuestCenterActive).
        if (!IsQuestCenterActive) return; //important

        QuestCenterParsedQuestData temp = new QuestCenterParsedQuestData();

        List<QuestConfigData> availableInGameQuests = new List<QuestConfigData>(GetAvailableInGameQuests());

        string questId = string.Empty;
        foreach (KeyValuePair<string, QuestCenterParsedQuestData> pair in questProgressMap)
        {
            questId = pair.Key;
            temp = pair.Value;

            // Only the first matching entry in enumeration order advances. The type must match,
            // the status must be started, and the quest must appear in the freshly computed
            // available list.
            if (GetQuestTypeFromString(questType) == temp.QcQuestType && temp.Status == QuestCenterQuestStatus.QuestStarted && 
                CheckIfQuestObjIsPresent(availableInGameQuests, questId))
            {
                // Allows at most one count per local day. With the limit at 23:59:59 today and the
                // time at 10:00, under 24 hours remain, so the limit moves to the end of tomorrow
                // and the count goes up. A later call the same day sees about 38 hours left and
                // returns without counting.
                if (temp.QcQuestType == QuestCenterQuestType.playConsecutiveDays)
                {
                    //This is done, so that quest can only get completed after 24 hrs
                    if (temp.TimeLimit - Game.ServerTime < 24 * 60 * 60) 
                    {
                        temp.TimeLimit = GetExpiryTimeForQuest(1);
                    }
                    else
                    {
                        return;
                    }
                }
                temp.CurProgress++;

                // Reaching the requirement marks the quest completed, which also writes the JSON
                // and persists. The chat user is reset only when a startChats quest completes.
                if (temp.CurProgress >= temp.ReqProgress)
                {
                    if (temp.QcQuestType == QuestCenterQuestType.startChats)
                    {
                        Game.ResetChatUserForQuestCenter();
                    }
                    UpdateInGameQuestStatus(questId, "2");
                }
                
                // Written again after any status change so the JSON carries the new progress. temp
                // is the same object as the map value, so this assignment itself changes nothing.
                questProgressMap[questId] = temp;
                inGameProgress.SetField(questId, GetInGameProgressFromProgressMap(questId));
                inGameLastLocalUpdate = PSUtil.GetCurrentTimestamp();
                
                break;
            }
        }
    }

    /// <summary>
    /// Lists every configured quest that is not an in-game quest, with no country, client or status
    /// filter. Returns an empty list when no config is loaded.
    /// </summary>
    public static List<QuestConfigData> getAllCurCrossGameQuests()
    {
        List<QuestConfigData> configList = new List<QuestConfigData>();
        if(CurrQuestsDict == null || CurrQuestsDict.Count == 0)
        {
            return configList;
        }

        foreach (string questId in CurrQuestsDict.Keys)
        {
            QuestConfigData config = CurrQuestsDict[questId];

            if (IsQuestInGame(questId))
                continue;

            configList.Add(config);
        }
        return configList;
    }

    /// <summary>
    /// Sorts the given list in place by SortQuestByBucketPriority, which changes the caller's list
    /// even when storeSocialQuestId is false. It then optionally records the first id as
    /// socialQuestId.
    /// </summary>
    public static void SetSocialQuestId(List<QuestConfigData> candidateForBucket, bool storeSocialQuestId = false)
    {
        if (candidateForBucket != null && candidateForBucket.Count > 0)
        {
            candidateForBucket.Sort(SortQuestByBucketPriority);
            if (storeSocialQuestId)
            {
                socialQuestId = candidateForBucket[0].Id;
            }
        }
    }

    /// <summary>
    /// Re-evaluates cross-game quests with GameHost 10 against local state. An installGame quest
    /// not yet in crossGameProgress is force-added with status 4, and a started one is completed at
    /// once. An installAndCompletePuzzles quest is force-added the same way, and a started one is
    /// compared with Game.TotalTurnCount. A second pass completes started crossGameLevelComplete
    /// quests once they reach their turn requirement.
    /// </summary>
    public static void UpdateAllCrossGameQuests()
    {
        if (CurrQuestsDict == null || CurrQuestsDict.Count == 0)
        {
            return;
        }
        
        int totalTurnCount = Game.TotalTurnCount;
        List<QuestConfigData> availableInCrossGameQuests = getAllCurCrossGameQuests();
        foreach (var config in availableInCrossGameQuests)
        {
            string questId = config.Id;
            if (config.GameHost == 10)
            {
                string questType = config.QuestType;
                if (questType == QUEST_TYPE_INSTALL_GAME)
                {
                    if (crossGameProgress.HasField(questId) == false)
                    {
                        UpdateCrossGameStatus(questId, "4", 0, true);
                    }
                    else
                    {
                        if (crossGameProgress[questId].GetField("status").str == "1")
                        {
                            UpdateCrossGameStatus(questId, "2");
                        }
                    }
                }
                else if (questType == QUEST_TYPE_INSTALL_GAME_COMPLETE_LEVELS)
                {
                    if (crossGameProgress.HasField(questId) == false)
                    {
                        UpdateCrossGameStatus(questId, "4", 0, true);
                    }
                    else if(crossGameProgress[questId].GetField("status").str == "1")
                    {
                        var gameParams = config.Params.Split(':');
                        int levelsNeeded;
                        int.TryParse(gameParams[3], out levelsNeeded);
                        // For Params x:y:z:20 and 25 turns, the quest completes with progress 25.
                        // With 12 turns it stays started with progress 12.
                        if (totalTurnCount >= levelsNeeded)
                        {
                            UpdateCrossGameStatus(questId, "2", totalTurnCount);
                        }
                        else
                        {
                            UpdateCrossGameStatus(questId, "1", totalTurnCount);
                        }
                    }
                }
            }
        }

        //now check if previous started quest has been completed
        if(crossGameProgress.keys != null )
        {
            foreach (string questId in crossGameProgress.keys)
            {
                JSONObject progress = crossGameProgress[questId];
                // Entries with status 2, 3 or 5 are skipped, so only not-started and started
                // quests are checked.
                if (progress.GetField("status").str == "2" || 
                    progress.GetField("status").str == "3" ||
                    progress.GetField("status").str == "5")
                {
                    continue;
                }
                
                if (CurrQuestsDict.ContainsKey(questId))
                {
                    QuestConfigData config = CurrQuestsDict[questId];
                    string id = config.Id;
                    if (config.QuestType == QUEST_TYPE_CROSS_GAME_LEVEL_COMPLETE && config.GameHost == 10)
                    {
                        var _params = config.Params.Split(':');
                        int levelsNeeded = 0;
                        int.TryParse(_params[3], out levelsNeeded);

                        if (progress.GetField("status").str == "1" && totalTurnCount >= levelsNeeded)
                        {
                            UpdateCrossGameStatus(id, "2");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks started in-game quests completed when their recorded progress already meets the Params
    /// requirement. It walks a printed copy of inGameProgress, because UpdateInGameQuestStatus
    /// writes to the store during the loop. Every quest that reaches the progress lookup must
    /// already have a questProgressMap entry, since the indexer throws otherwise.
    /// </summary>
    public static void UpdateAllInGameQuests()
    {
        int val = 0;
        if (!IsJsonObjectNull(inGameProgress))
        {
            JSONObject inGameProgressCopy = new JSONObject(inGameProgress.Print());
            foreach (string questIdString in inGameProgressCopy.keys)
            {
                string questId = questIdString;
                JSONObject item = inGameProgressCopy.GetField(questId);
                string status = item.GetField("status").str;
                // Statuses 2, 3 and 5 are skipped, leaving not-started and started quests.
                if (status == "2" || status == "3" || status == "5")
                {
                    continue;
                }

                QuestConfigData config = CurrQuestsDict.ContainsKey(questId) ? CurrQuestsDict[questId] : null;

                if (config == null)
                    continue;

                string questType = config.QuestType;
                switch (questType)
                {
                    case QUEST_TYPE_PLAY_MOVES:
                    case QUEST_TYPE_START_CHATS:
                    case QUEST_TYPE_USE_SUPER_SWAP:
                    case QUEST_TYPE_USE_WORD_RADAR:
                    case QUEST_TYPE_PLAY_CONSECUTIVE_DAYS:
                    case QUEST_TYPE_START_GAMES:
                    case QUEST_TYPE_FB_SHARE:
                    case QUEST_TYPE_INVITE_WHATSAPP:
                    case QUEST_TYPE_FACEBOOK_CONNECT:
                    case QUEST_TYPE_INVITE_FRIENDS:
                    case QUEST_TYPE_FOLLOW_INSTAGRAM:
                    case QUEST_TYPE_PLAY_MOTD:
                        val = questProgressMap[questId].CurProgress;

                        int requiredProgress;
                        int.TryParse(config.Params, out requiredProgress);

                        // A Params that does not parse leaves the requirement at 0, so such a
                        // quest completes here with any progress.
                        if (val >= requiredProgress)
                        {
                            UpdateInGameQuestStatus(questId, "2");
                            if (questType == QUEST_TYPE_START_CHATS)
                            {
                                Game.ResetChatUserForQuestCenter();
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sets the status of the first started, offered quest of the given type, but acts only when
    /// that quest is inviteFriends; a match of any other type just ends the search. Like
    /// IncrementProgressOfQuestType, it first recomputes the available list, and it does nothing
    /// while the quest center is locked.
    /// </summary>
    public static void UpdateInGameQuestStatusFromType(string questType, string questStatus)
    {
        if (!IsQuestCenterActive) return; //important

        QuestCenterParsedQuestData temp = new QuestCenterParsedQuestData();

        List<QuestConfigData> availableInGameQuests = new List<QuestConfigData>(GetAvailableInGameQuests());

        string questId = string.Empty;
        foreach (KeyValuePair<string, QuestCenterParsedQuestData> pair in questProgressMap)
        {
            questId = pair.Key;
            temp = pair.Value;

            if (GetQuestTypeFromString(questType) == temp.QcQuestType && temp.Status == QuestCenterQuestStatus.QuestStarted &&
                CheckIfQuestObjIsPresent(availableInGameQuests, questId))
            {
                if (temp.QcQuestType == QuestCenterQuestType.inviteFriends)
                {
                    questProgressMap[questId] = temp;
                    UpdateInGameQuestStatus(questId, questStatus);
                }

                break;
            }
        }
    }


    /// <summary>
    /// Central status setter for in-game quests; the id must be in questProgressMap. It updates the
    /// map entry, reacts to completion, and handles the inviteFriends claim cycle. It then writes
    /// the entry into inGameProgress, stamps the local update time, and asks the wrapper to
    /// persist.
    /// </summary>
    public static void UpdateInGameQuestStatus(string questId, string questStatus)
    {
        questProgressMap[questId].Status = GetQuestStatusFromString(questStatus);
        // On completion it raises the game event and shows an in-play notification, except for the
        // invite and share types or when no UIController exists. The completion counter with
        // bucket, id and reward is sent in every case.
        if (questProgressMap[questId].Status == QuestCenterQuestStatus.QuestCompleted)
        {
            GameEvents.RaiseQuestCenterQuestCompleted();
            var qcType = questProgressMap[questId].QcQuestType;
            if (UIController.instance != null &&
                qcType != QuestCenterQuestType.inviteFriends && qcType != QuestCenterQuestType.inviteWhatsapp &&
                qcType != QuestCenterQuestType.fbShare)
            {
                clickedOnQuestCompleteNotif = false;
                Track.TrackCounter("push", "receive", "in_game", "qc_complete", "", "", "", "", "");
                // The callback closes the notification and opens the quest center on the first tap
                // only. QcTypeIconMap must hold the quest's type, or the icon lookup throws.
                UIController.instance.ShowInPlayNotif(UserWrapper.SyncId, "qcQuestComplete", () =>
                {
                    NotifPanel.instance?.CrossButtonClickedOnInPlayNotif();
                    if (clickedOnQuestCompleteNotif)
                    {
                        return;
                    }
                    clickedOnQuestCompleteNotif = true;
                    UIController.instance.ShowQuestCenterScreen(true);
                    Track.TrackCounter("push", "click", "in_game", "qc_complete", "", "", "", "", "");
                }, 3, QcTypeIconMap[questProgressMap[questId].QcQuestType]);
            }
            Track.TrackCounter("main", "footer", "quest_center", "lq_completed", questProgressMap[questId].BucketId + "", questProgressMap[questId].Id, questProgressMap[questId].Reward + "", "", "");
        }

        bool areCrossGameProgressUpdated = false;

        //In case of InviteFriends - Whenever we have invited friends, we have to store it in ClaimProgress
        //We have to reset the status to started, so that when user invites another friend, the rewarding happens again
        if (GetQuestStatusFromString(questStatus) == QuestCenterQuestStatus.QuestClaimed && questProgressMap[questId].QcQuestType == QuestCenterQuestType.inviteFriends)
        {
            // The claim counter rises 1, 2, 3 and then stays at 3, which caps the multiplier
            // GetRewardValue derives from it. The recursive call puts the quest back to started
            // and persists once. The outer call then persists again with the flag set.
            if (questProgressMap[questId].TimeLimit >= 3)
            {
                questProgressMap[questId].TimeLimit = 3;
            }
            else
            {
                questProgressMap[questId].TimeLimit++;
            }
            
            UpdateInGameQuestStatus(questId, "1");
            areCrossGameProgressUpdated = true;
        }

        inGameProgress.SetField(questId, GetInGameProgressFromProgressMap(questId));
        inGameLastLocalUpdate = PSUtil.GetCurrentTimestamp();
        UpdateIngameProgress(areCrossGameProgressUpdated);
    }

    /// <summary>
    /// Sets a cross-game quest's status and progress, writes it to crossGameProgress and persists.
    /// With forceAdd, a quest missing from questProgressMap but present in CurrQuestsDict is first
    /// created with zero progress. curProgress always overwrites CurProgress, so a call that passes
    /// only a status resets progress to 0. A quest still absent from the map is ignored.
    /// </summary>
    public static void UpdateCrossGameStatus(string questId, string questStatus, int curProgress = 0, bool forceAdd = false)
    {
        if (forceAdd) //used when any completed quests are present in mini games
        {
            if (!questProgressMap.ContainsKey(questId) && CurrQuestsDict.ContainsKey(questId))
            {
                QuestCenterParsedQuestData temp = new QuestCenterParsedQuestData();

                temp.CurProgress = 0;
                temp.ReqProgress = 0;
                temp.Status = GetQuestStatusFromString(questStatus);
                temp.QcQuestType = GetQuestTypeFromString(CurrQuestsDict[questId].QuestType);
                temp.TimeLimit = 0;
                temp.Desc = CurrQuestsDict[questId].Desc;
                temp.Id = questId;
                temp.Reward = GetRewardValue(CurrQuestsDict[questId].Reward);
                temp.crossGameData = CurrQuestsDict[questId].Params;
                temp.BucketId = CurrQuestsDict[questId].BucketId;
                questProgressMap.Add(questId, temp);
            }
        }

        if (questProgressMap.ContainsKey(questId))
        {
            var oldStatus = questProgressMap[questId].Status;
            questProgressMap[questId].Status = GetQuestStatusFromString(questStatus);

            questProgressMap[questId].CurProgress = curProgress;
            crossGameProgress.SetField(questId, GetCrossGameProgressFromProgressMap(questId));

            // Now go to UpdateRelatedQuestStatus start
            var questList = GetAllQuestParsedData();
            // GetAllQuestParsedData recomputes both available lists, which can itself add entries
            // and rewrite both JSON stores. If this quest is not among those shown and the new
            // status is not 3, the method returns after crossGameProgress has changed but before
            // the timestamp and UpdateCrossGameProgress.
            int questListCount = questList.Count;
            if (questListCount > 0)
            {
                var isEligibleQuest = false;
                for (int i = 0; i < questListCount; i++)
                {
                    QuestCenterParsedQuestData qcDetails = questList[i];
                    if (questId == qcDetails.Id)
                    {
                        isEligibleQuest = true;
                        break;
                    }
                }

                if (!isEligibleQuest && questStatus != "3")
                {
                    return;
                }

                GameEvents.RaiseCrossGameQuestUpdated();

                // for install game completion of other games cross play quests
                CheckAndUpdateRelatedQuestStatus(questId, questStatus);
            }
            // Now go to UpdateRelatedQuestStatus end
            
            crossGameLastLocalUpdate = (int)PSUtil.GetCurrentTimestamp();
            UpdateCrossGameProgress();

            // The completion counter fires only on a started-to-completed transition. A quest
            // moving to completed from not-started or status 4 is not counted here.
            if (oldStatus == QuestCenterQuestStatus.QuestStarted && questProgressMap[questId].Status == QuestCenterQuestStatus.QuestCompleted)
            {
                Track.TrackCounter("main", "footer", "quest_center", "lq_completed", questProgressMap[questId].BucketId + "", questProgressMap[questId].Id, questProgressMap[questId].Reward + "", "", "");
            }
        }
    }

    /// <summary>
    /// Applies the same status to every quest GetRelatedQuestsForQuestId returns, creating missing
    /// map entries from AllQuestsDict. Claimed related quests keep their status. It only updates
    /// crossGameProgress and the local timestamp; persisting is left to UpdateCrossGameStatus,
    /// which calls UpdateCrossGameProgress after this returns.
    /// </summary>
    private static void CheckAndUpdateRelatedQuestStatus(string questId, string status)
    {
        var relatedQuestList = GetRelatedQuestsForQuestId(questId);
        if (relatedQuestList != null && relatedQuestList.Count > 0)
        {
            for (int i = 0, relatedQuestCount = relatedQuestList.Count; i < relatedQuestCount; i++)
            {
                var relatedQuestId = relatedQuestList[i];
                if (!questProgressMap.ContainsKey(relatedQuestId) && AllQuestsDict.ContainsKey(relatedQuestId))
                {
                    QuestCenterParsedQuestData temp = new QuestCenterParsedQuestData();
                    temp.CurProgress = 0;
                    temp.ReqProgress = 0;
                    temp.Status = GetQuestStatusFromString(status);
                    temp.QcQuestType = GetQuestTypeFromString(AllQuestsDict[relatedQuestId].QuestType);
                    temp.TimeLimit = 0;
                    temp.Desc = AllQuestsDict[relatedQuestId].Desc;
                    temp.Id = relatedQuestId;
                    temp.Reward = GetRewardValue(AllQuestsDict[relatedQuestId].Reward);
                    temp.crossGameData = AllQuestsDict[relatedQuestId].Params;
                    temp.BucketId = AllQuestsDict[relatedQuestId].BucketId;
                    questProgressMap.Add(relatedQuestId, temp);
                }

                if (questProgressMap.ContainsKey(relatedQuestId)) 
                    // AllQuestsDict doesn't need to be checked as we are confident about AllQuestsDict containing the quest
                {
                    if (questProgressMap[relatedQuestId].Status == QuestCenterQuestStatus.QuestClaimed)
                    {
                        continue;
                    }
                    var oldStatus = questProgressMap[relatedQuestId].Status;
                    questProgressMap[relatedQuestId].Status = GetQuestStatusFromString(status);
                    crossGameProgress.SetField(relatedQuestId, GetCrossGameProgressFromProgressMap(relatedQuestId));

                    crossGameLastLocalUpdate = (int)PSUtil.GetCurrentTimestamp();
                }
            }
        }
    }

    /// <summary>
    /// Merges cross-game progress from another source into crossGameProgress. Normally the text is
    /// a JSON object: q is decoded as cross-game data, and agd, if present, carries all-games data
    /// with l as crossGameLastUpdate. From the content provider, the whole text is decoded as
    /// in-game data. Per quest, cBackend is the held entry and cFrontend the decoded one.
    /// Exceptions go to Crashlytics once Firebase is ready, otherwise to PSUtil.ThrowException.
    /// </summary>
    public static void MergeCrossGameProgress(string questsData, bool comingFromContentProvider = false)
    {
        try
        {
            // Empty input returns without touching any state.
            if (string.IsNullOrEmpty(questsData))
            {
                return;
            }
            // Escaped quotes are turned into plain quotes before the text is parsed.
            questsData = questsData.Replace("\\\"", "\"");
            questsData = questsData.Replace("\\\"", "\"");
            JSONObject json = new JSONObject();

            if (!comingFromContentProvider)
            {
                JSONObject retVal1 = new JSONObject(questsData);
                Debug.Log("questsData : " + questsData);
                if(retVal1.HasField("q"))
                {
                    json = DecodeGameProgress(retVal1.GetField("q").str, CROSS_GAME_STR);
                }
                if (retVal1.HasField("agd"))
                {
                    crossGameLastUpdate = retVal1.GetField("l").i;
                    SetAllGamesData(retVal1.GetField("agd").str);
                }
            }
            else
            {
                json = DecodeGameProgress(questsData, IN_GAME_STR);
            }
            // A null decode or missing config ends the merge before any quest changes; all-games
            // data from agd has already been applied by then.
            if (IsJsonObjectNull(json) || CurrQuestsDict == null)
            {
                return;
            }

            var oLocalProgress = crossGameProgress;
            foreach (string questId in json.keys)
            {
                // there was an exception thrown here once, not sure how the key would not be present in the dict
                // to be on the safer side adding this check
                if (!CurrQuestsDict.ContainsKey(questId))
                {
                    continue;
                }

                QuestConfigData config = CurrQuestsDict[questId];
                JSONObject cBackend = null;
                if (oLocalProgress.HasField(questId))
                {
                    cBackend = oLocalProgress.GetField(questId);
                }
                JSONObject cFrontend = null;
                if (json.HasField(questId))
                {
                    cFrontend = json.GetField(questId);
                }

                string questType = config.QuestType;
                // When nothing is held yet, the decoded entry is taken. Before the first sync, a
                // decoded completion (2) becomes 4, CompletedBeforeStart. A host-10 installGame
                // arriving as started is completed at once and pushed through
                // UpdateCrossGameStatus.
                if (IsJsonObjectNull(cBackend))
                {
                    oLocalProgress[questId] = cFrontend;
                    if (config != null && cFrontend.GetField("status").str == "2" && firstSyncHasHappened == 0)
                    {
                        oLocalProgress.GetField(questId).SetField("status", "4");
                    }

                    if (config.GameHost == 10 && oLocalProgress[questId].GetField("status").str == "1")
                    {
                        if (questType == QUEST_TYPE_INSTALL_GAME)
                        {
                            
                            oLocalProgress[questId].SetField("status", "2");
                            crossGameProgress[questId] = oLocalProgress[questId];
                            UpdateCrossGameStatus(questId, "2");
                        }
                    }
                }
                else
                {
                    // With equal statuses, host-10 quests keep the held entry and all others take
                    // the decoded one.
                    if (cFrontend.GetField("status").str == cBackend.GetField("status").str)
                    {
                        if (config.GameHost == 10)
                        {
                            oLocalProgress.SetField(questId, cBackend);
                        }
                        else
                        {
                            oLocalProgress.SetField(questId, cFrontend);
                        }
                    }
                    else
                    {
                        // installGame with differing statuses. For host 10, a started decoded
                        // entry is raised to completed. For other hosts whose GameShownIds include
                        // 10, a decoded 4 over a held 1 becomes 2. A held 2 or 3 then wins, unless
                        // the decoded status is 3, which also marks the held entry claimed. A
                        // decoded 0 over a held 1 becomes 1, and a decoded 0 or 1 over a held 2
                        // becomes 2. The result is stored and pushed through
                        // UpdateCrossGameStatus.
                        if (questType == QUEST_TYPE_INSTALL_GAME)
                        {
                            if (config.GameHost == 10)
                            {
                                if (cFrontend.GetField("status").str == "1")
                                {
                                    cFrontend.SetField("status", "2");
                                }
                            }
                            else
                            {
                                List<int> gameShownIds = config.GameShownIds;
                                foreach (int gameId in gameShownIds)
                                {
                                    if (gameId == 10)
                                    {
                                        if (cFrontend.GetField("status").str == "4" && oLocalProgress.GetField(questId).GetField("status").str == "1")
                                        {
                                            cFrontend.SetField("status", "2");
                                        }
                                    }
                                }
                            }

                            if (cBackend.GetField("status").str == "3" || cBackend.GetField("status").str == "2")
                            {
                                if (cFrontend.GetField("status").str == "3")
                                {
                                    cBackend.SetField("status", "3");
                                }
                                else
                                {
                                    cFrontend = cBackend;
                                }
                            }

                            //checking with fronted has priority, if any of the progress is 0
                            if (cFrontend.GetField("status").str == "0" && cBackend.GetField("status").str == "1")
                            {
                                cFrontend.SetField("status", "1");
                            }

                            if ((cFrontend.GetField("status").str == "0" || cFrontend.GetField("status").str == "1") && cBackend.GetField("status").str == "2")
                            {
                                cFrontend.SetField("status", "2");
                            }

                            oLocalProgress.SetField(questId, cFrontend);
                            crossGameProgress.SetField(questId, oLocalProgress[questId]);
                            UpdateCrossGameStatus(questId, cFrontend.GetField("status").str);
                        }
                        else
                        {
                            // Other types with differing statuses start from the held entry. For
                            // installAndCompletePuzzles on host 10, a decoded 1 over a held 4
                            // takes the decoded entry with the held params and records the current
                            // turn count. On other hosts, a decoded 4 over a held 0 is taken. A
                            // decoded 4 over a held 1 only copies its params onto the held entry
                            // when GameShownIds includes 10.
                            JSONObject newIGPQuest = cBackend;
                            int totalTurnCount = Game.TotalTurnCount;
                            if (CurrQuestsDict.ContainsKey(questId) && CurrQuestsDict[questId].QuestType == QUEST_TYPE_INSTALL_GAME_COMPLETE_LEVELS)
                            {
                                if (config.GameHost == 10)
                                {
                                    if (cFrontend.GetField("status").str == "1" && cBackend.GetField("status").str == "4")
                                    {
                                        newIGPQuest = cFrontend;
                                        if(cBackend.HasField("params"))
                                        {
                                            newIGPQuest.SetField("params", cBackend.GetField("params"));
                                        }
                                        UpdateCrossGameStatus(questId, "1", totalTurnCount);
                                    }
                                }
                                else
                                {
                                    if (cFrontend.GetField("status").str == "4" && cBackend.GetField("status").str == "0")
                                    {
                                        newIGPQuest = cFrontend; //give it the slot at a later point in time if nothing to show now
                                        UpdateCrossGameStatus(questId, "4");
                                    }
                                    else if (cFrontend.GetField("status").str == "4" && cBackend.GetField("status").str == "1")
                                    {
                                        List<int> gameShownIds = config.GameShownIds;
                                        foreach (int gameId in gameShownIds)
                                        {
                                            if (gameId == 10 && cFrontend.HasField("params"))
                                            {
                                                newIGPQuest.SetField("params", cFrontend.GetField("params"));
                                            }
                                        }
                                    }
                                }
                            }

                            // Generic upgrades: a decoded 2 replaces a held 0 or 1; a decoded 3
                            // replaces a held 0, 1 or 2; a decoded 1 replaces a held 0, with its
                            // params[0] as progress. Outside the cases above, a decoded status
                            // lower than the held one does not win; for example, decoded 1 against
                            // held 2 keeps the held completion.
                            if (cFrontend.GetField("status").str == "2")
                            {
                                if (cBackend.GetField("status").str == "1" || cBackend.GetField("status").str == "0")
                                {
                                    newIGPQuest = cFrontend;
                                    UpdateCrossGameStatus(questId, "2");
                                }
                            }

                            if (cFrontend.GetField("status").str == "3")
                            {
                                if (cBackend.GetField("status").str == "1" || cBackend.GetField("status").str == "0" || cBackend.GetField("status").str == "2")
                                {
                                    newIGPQuest = cFrontend;
                                    UpdateCrossGameStatus(questId, "3");
                                }
                            }

                            if (cFrontend.GetField("status").str == "1" && cBackend.GetField("status").str == "0")
                            {
                                newIGPQuest = cFrontend;
                                int currentPro;
                                int.TryParse(cFrontend.GetField("params").list[0].str, out currentPro);
                                UpdateCrossGameStatus(questId, "1", currentPro);
                            }
                            //It cannot be given that, it accepts whatever is given from Front End

                            oLocalProgress.SetField(questId, newIGPQuest);
                        }
                    }
                }
            }

            // Assigned back, then the map is rebuilt so questProgressMap matches the merged store.
            crossGameProgress = oLocalProgress;
            MakeNewQuestProgressMap();
        }
        catch (Exception e)
        {
            if (FirebaseDynamicLink.firebaseInitialized)
            {
                Firebase.Crashlytics.Crashlytics.LogException(new Exception(e.Message + "\nStack Trace:" + e.StackTrace + "\nSource:" + e.Source + "\nTargetSite:" + e.TargetSite?.ToString()));
            }
            else
            {
                PSUtil.ThrowException(e.Message + "\n" + e.StackTrace + "\n" + e.Source + "\n" + e.TargetSite?.ToString());
            }
        }                
    }

    /// <summary>
    /// Instance helper that sets a status directly in crossGameProgress, first adding a bare entry
    /// holding only the id if needed. Unlike UpdateCrossGameStatus, it leaves questProgressMap and
    /// persistence alone.
    /// </summary>
    public void updateCrossGameQuestStatus(string questId, string status)
    {
        if (!crossGameProgress.HasField(questId))
        {
            JSONObject temp = new JSONObject();
            temp.AddField("id", questId);
            crossGameProgress.SetField(questId, temp);
        }

        crossGameProgress[questId].SetField("status", status);
        crossGameLastLocalUpdate = (int)PSUtil.GetCurrentTimestamp();
    }

    /// <summary>
    /// Chooses the cross-game quests to show, returning nothing without internet, config, or an
    /// optimized advertiser id. The loop records ad wall entries, then sorts eligible quests into
    /// per-bucket lists for GetCandidateForBucket or, for quests not shown in game, into
    /// allQuestsMap keyed by bucket id. Candidates get map entries and JSON records. allQuestsMap
    /// entries get JSON records or refreshed params and are returned only if shown in game.
    /// </summary>
    public static List<QuestConfigData> GetAvailableCrossGameQuests()
    {
        List<QuestConfigData> retVal = new List<QuestConfigData>();
        string optimizedAdvertiserId = GetOptimizedAdvertiserId();
        if (!UIController.instance.CheckForInternet(false) ||
            CurrQuestsDict == null || CurrQuestsDict.Count == 0 || string.IsNullOrEmpty(optimizedAdvertiserId))
        {
            return retVal;
        }
        MakeRelatedQuests();
        
        Dictionary<int, List<QuestConfigData>> bucketIdQuestList = new Dictionary<int, List<QuestConfigData>>();
        //collect all eligible quests in dict, buckets
        List<QuestConfigData> questsToShow = new List<QuestConfigData>();
        Dictionary<string, QuestConfigData> allQuestsMap = new Dictionary<string, QuestConfigData>();
        // The empty-string key is a placeholder with a null value; the final loop skips it.
        allQuestsMap.Add("", null);
        int nowTs = (int)PSUtil.GetCurrentTimestamp();
        var curQuestList = SortQuests(CurrQuestsDict, "CurrQuestsDict", true);
        int curQuestListCount = curQuestList.Count;
        
        for (int i = 0; i < curQuestListCount; i++)
        {
            QuestConfigData config = new QuestConfigData();
            config = curQuestList[i];
            string id = config.Id;
            string bucketIdAsString = config.BucketId.ToString();
            int priority = config.Priority;
            int bucketId = config.BucketId;
            string questType = config.QuestType;
            int gameHost = config.GameHost;
            
            if(questType == QUEST_TYPE_INSTALL_CROSS_GAME && bucketId == 121) //This is the Cross Promo Ad On 10QA
            {
                // Registers one ad wall quest per GameHost in adWallQuests, keyed by priority, so
                // a later quest with the same priority replaces the earlier one. Quests
                // unavailable on this client are left out. This runs before the filters below, so
                // it also sees quests the loop then skips.
                if(!adWallQuestsMap.Contains(gameHost))
                {
                    if (IsQuestAvailableOnClient(config.Clients))
                    {
                        adWallQuestsMap.Add(gameHost);
                        adWallQuests[priority] = config;
                    }
                }
            }

            // Read as IsQuestInGame(id) || (!IsQuestShownInGame(id) && GameHost != 10). In-game
            // quests are always skipped, and quests not shown in game are kept only when their
            // host is 10.
            if (IsQuestInGame(id) || !IsQuestShownInGame(id) && config.GameHost != 10) //if the quest is shown in the game, 10 is the host, thats why check
                continue;

            if (!IsQuestAvailableInCountry(config.Countries))
            {
                continue;
            }
            
            if (!IsQuestAvailableOnClient(config.Clients))
            {
                continue;
            }
            
            // Quests already held with status 4 or 3 are not offered.
            if (crossGameProgress.keys == null || !crossGameProgress.keys.Contains(id) || (crossGameProgress[id].GetField("status").str != "4" && crossGameProgress[id].GetField("status").str != "3"))
            {
                if (!bucketIdQuestList.ContainsKey(bucketId))
                {
                    bucketIdQuestList.Add(bucketId, new List<QuestConfigData>());
                }

                string[] _params;
                string appName = string.Empty;
                string status = string.Empty;

                if (!CheckIfQuestIsEligibleToShow(config))
                {
                    continue;
                }

                // Platform 0 reads the app name from Params field 0. Platform 1 reads field 4 for
                // installGame and field 5 for installAndCompletePuzzles. Any other platform leaves
                // the app name empty.
                int currentPlatform = PSUtil.GetPlatform();
                switch (questType)
                {
                    case QUEST_TYPE_INSTALL_GAME:

                        _params = config.Params.Split(':');
                        if (currentPlatform == 0)
                        {
                            appName = _params[0];
                        }
                        else if (currentPlatform == 1)
                        {
                            appName = _params[4];
                        }
                        status = "0";
                        if (crossGameProgress.HasField(id))
                        {
                            status = crossGameProgress.GetField(id).GetField("status").str;
                        }

                        // An installed app hides its quest unless the held status is 1 or 2.
                        if (Util.IsAppInstalled(appName) && status != "2" && status != "1")
                        {
                            continue;
                        }
                        if (status == "0" || status == "1" || status == "2" || (Util.IsAppInstalled(appName) == false && status != "3" && status != "4"))
                        {
                            // Quests not shown in game go into allQuestsMap under their bucket,
                            // replacing any earlier entry there; quests shown in game join that
                            // bucket's list instead.
                            if (!IsQuestShownInGame(id))
                            {
                                if (allQuestsMap.ContainsKey(bucketIdAsString))
                                {
                                    allQuestsMap[bucketIdAsString] = config;
                                }
                                else
                                {
                                    allQuestsMap.Add(bucketIdAsString, config);
                                }
                            }
                            else if (!IsQuestBucketPresentInList(bucketIdAsString, questsToShow))
                            {
                                var newQuestObjList = bucketIdQuestList[bucketId];
                                newQuestObjList.Add(config);
                                bucketIdQuestList[bucketId] = newQuestObjList;
                            }
                        }

                        break;

                    case QUEST_TYPE_INSTALL_GAME_COMPLETE_LEVELS:

                        _params = config.Params.Split(':');
                        if (currentPlatform == 0)
                        {
                            appName = _params[0];
                        }
                        else if (currentPlatform == 1)
                        {
                            appName = _params[5];
                        }
                        status = "0";
                        if (crossGameProgress.HasField(id))
                        {
                            status = crossGameProgress.GetField(id).GetField("status").str;
                        }

                        if (Util.IsAppInstalled(appName) && status != "2" && status != "1")
                        {
                            continue;
                        }

                        if (status == "0" || status == "1" || status == "2" || !(Util.IsAppInstalled(appName) && status != "2" && status != "1"))
                        {
                            if (!IsQuestShownInGame(id))
                            {
                                if (allQuestsMap.ContainsKey(bucketIdAsString))
                                {
                                    allQuestsMap[bucketIdAsString] = config;
                                }
                                else
                                {
                                    allQuestsMap.Add(bucketIdAsString, config);
                                }
                            }
                            else if (!IsQuestBucketPresentInList(bucketIdAsString, questsToShow))
                            {
                                var newQuestObjList = bucketIdQuestList[bucketId];
                                newQuestObjList.Add(config);
                                bucketIdQuestList[bucketId] = newQuestObjList;
                            }
                        }
                        
                        break;
                    case QUEST_TYPE_CROSS_GAME_LEVEL_COMPLETE:
                        //easier to deal with single bucket
                        int bucketToPut = -1;
                        // For quests not shown in game, bucketToPut is the priority of the quest
                        // already chosen for this bucket in allQuestsMap, or -1 when none is
                        // chosen. This quest may take the slot only when there is none or when
                        // that priority is larger than its own.
                        if (!IsQuestShownInGame(id))
                        {
                            if (allQuestsMap.ContainsKey(bucketIdAsString))
                            {
                                bucketToPut = allQuestsMap[bucketIdAsString].Priority;
                            }
                        }
                        else
                        {
                            if (IsQuestBucketPresentInList(bucketIdAsString, questsToShow))
                            {
                                bucketToPut = 0;
                            }
                        }

                        _params = config.Params.Split(':');
                        int requiredProgress = int.Parse(_params[3]);
                        string game = _params[0];
                        int totalTurnCount = Game.TotalTurnCount;
                        
                        if (crossGameProgress.keys == null || !crossGameProgress.keys.Contains(id) || crossGameProgress[id].GetField("status").str != "3")
                        {
                            if (config.GameHost == 10)
                            {
                                if (bucketToPut == -1 || bucketToPut > priority)
                                {
                                    int prevQuestProgress = -1;
                                    if (!IsQuestShownInGame(id))
                                    {
                                        if (allQuestsMap.ContainsKey(bucketIdAsString))
                                        {
                                            var _params2 = allQuestsMap[bucketIdAsString].Params.Split(':');
                                            prevQuestProgress = int.Parse(_params2[3]);
                                        }
                                    }
                                    else
                                    {
                                        if (IsQuestBucketPresentInList(bucketIdAsString, questsToShow))
                                        {
                                            var _params2 = new string[] { "1", "2", "3" };
                                            prevQuestProgress = int.Parse(_params2[3]);
                                        }
                                    }

                                    // A level quest qualifies while its turn requirement is above
                                    // Game.TotalTurnCount, or while it is held as started or
                                    // completed. It replaces the bucket's current pick only if it
                                    // needs fewer turns. With the bucket holding a 50-turn quest,
                                    // a 20-turn quest takes over and an 80-turn one does not.
                                    if (requiredProgress > totalTurnCount ||
                                        (crossGameProgress.keys != null && crossGameProgress.keys.Contains(id) && crossGameProgress[id].GetField("status").str == "2") ||
                                        (crossGameProgress.keys != null && crossGameProgress.keys.Contains(id) && crossGameProgress[id].GetField("status").str == "1"))
                                    {
                                        if (prevQuestProgress == -1 || prevQuestProgress > requiredProgress)
                                        {
                                            //only 2 conditions for setting as started : required progerss met or quest already started
                                            status = "1";
                                            if (crossGameProgress.keys != null && crossGameProgress.keys.Contains(id))
                                            {
                                                status = crossGameProgress[id].GetField("status").str;
                                            }

                                            // The display fields are written on the config object
                                            // itself: status 1 unless a held status exists,
                                            // current and required progress, and CrossGameParams
                                            // carrying the turn count for the JSON params.
                                            config.QuestStatus = status;
                                            config.CurrProgress = totalTurnCount;
                                            config.ReqdProgress = requiredProgress;
                                            config.TimeLimit = 0;
                                            config.CrossGameParams = totalTurnCount + "";
                                            config.AppName = game;

                                            if (IsQuestShownInGame(id))
                                            {
                                                var newQuestObjList = bucketIdQuestList[bucketId];
                                                newQuestObjList.Add(config);
                                                bucketIdQuestList[bucketId] = newQuestObjList;
                                            }
                                            else
                                            {
                                                if (allQuestsMap.ContainsKey(bucketIdAsString))
                                                {
                                                    allQuestsMap[bucketIdAsString] = config;
                                                }
                                                else
                                                {
                                                    allQuestsMap.Add(bucketIdAsString, config);
                                                }
                                            }
                                        }                                                
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        // true selects the cross-game mode of GetCandidateForBucket; null entries in its result
        // are skipped below.
        var candidateForBucket = GetCandidateForBucket(bucketIdQuestList, true);
        
        foreach (var config in candidateForBucket)
        {
            if (config == null)
            {
                continue;
            }
            string id = config.Id;
            
            // New cross-game entries start as not started with no progress and keep the raw Params
            // as crossGameData.
            if (!questProgressMap.ContainsKey(id) && CurrQuestsDict.ContainsKey(id))
            {
                QuestCenterParsedQuestData temp = new QuestCenterParsedQuestData();
                temp.CurProgress = 0;
                temp.ReqProgress = 0;
                temp.Status = GetQuestStatusFromString("0");
                temp.QcQuestType = GetQuestTypeFromString(CurrQuestsDict[id].QuestType);
                temp.TimeLimit = 0;
                temp.Desc = CurrQuestsDict[id].Desc;
                temp.Id = id;
                temp.Reward = GetRewardValue(CurrQuestsDict[id].Reward);
                temp.crossGameData = CurrQuestsDict[id].Params;
                temp.BucketId = CurrQuestsDict[id].BucketId;
                questProgressMap.Add(id, temp);
            }
            // Runs over the whole map for every candidate, so each newly added entry is tagged
            // before it is written out.
            CheckAndSetSocialQuestTag(questProgressMap);

            crossGameProgress.SetField(id, GetCrossGameProgressFromProgressMap(id));
            crossGameLastLocalUpdate = nowTs;

            retVal.Add(config);
        }
        
        foreach (var id in allQuestsMap.Keys)
        {
            if (id == "")
                continue;
            
            QuestConfigData config = allQuestsMap[id];
            string questId = config.Id;
            // An allQuestsMap quest gets a new started record with its CrossGameParams when the
            // store has no keys at all. It also gets one when it is not yet held and its
            // QuestStatus is neither null nor "0". A quest already held only has its params
            // refreshed. Only quests shown in game are added to the result.
            if (crossGameProgress.keys == null || (!crossGameProgress.keys.Contains(questId) && config.QuestStatus != null && config.QuestStatus != "0"))
            {
                JSONObject temp = new JSONObject();
                temp.AddField("id", questId);
                temp.AddField("status", "1");
                if (config.CrossGameParams != null)
                {
                    temp.AddField("params", config.CrossGameParams);
                }
                crossGameProgress[questId] = temp;
                crossGameLastLocalUpdate = nowTs;
            }
            else if(crossGameProgress.keys != null && crossGameProgress.keys.Contains(questId))
            {
                if (config.CrossGameParams != null)
                {
                    crossGameProgress[questId].SetField("params", config.CrossGameParams);
                    crossGameLastLocalUpdate = nowTs;
                }
            }

            if (IsQuestShownInGame(questId)) //if the quest is shown in the game, 10 is the host, thats why check
            {
                retVal.Add(config);
            }
        }
        
        return retVal;
    }

    /// <summary>
    /// Sets IsSocialQuest on installGame entries with status 0, 1 or 2. The flag is true only for
    /// the entry whose id is socialQuestId, and only while the SocialQuest experiment is on and
    /// GetTopFriendForSocialQuest finds someone. Other entries keep their flag. The loop runs over
    /// a copy, so the write-back into the passed dictionary happens outside that enumeration.
    /// GetTopFriendForSocialQuest can rotate the friend lists when called here.
    /// </summary>
    private static void CheckAndSetSocialQuestTag(Dictionary<string, QuestCenterParsedQuestData> questsProgressMap)
    {
        var tempQuestProgress = new Dictionary<string, QuestCenterParsedQuestData>(questsProgressMap);
        foreach (KeyValuePair<string, QuestCenterParsedQuestData> pair in tempQuestProgress)
        {
            if (pair.Value.QcQuestType == QuestCenterQuestType.installGame && ((pair.Value.Status == QuestCenterQuestStatus.QuestNotStarted || pair.Value.Status == QuestCenterQuestStatus.QuestCompleted) || pair.Value.Status == QuestCenterQuestStatus.QuestStarted))
            {
                if (pair.Value.Id == socialQuestId)
                {
                    if (Experiments.SocialQuest != 0 && GetTopFriendForSocialQuest() != null)
                    {
                        pair.Value.IsSocialQuest = true;
                    }
                    else
                    {
                        pair.Value.IsSocialQuest = false;
                    }
                }
                else
                {
                    pair.Value.IsSocialQuest = false;
                }
            }

            questsProgressMap[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// Compares bucket ids as strings, matching callers that key buckets by BucketId.ToString().
    /// </summary>
    private static bool IsQuestBucketPresentInList(string bucketId, List<QuestConfigData> objList)
    {
        foreach (QuestConfigData config in objList)
        {
            string tempBucketInString = config.BucketId + "";
            if (tempBucketInString.Equals(bucketId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Restores the state GetSocialQuestDataForSave wrote, only while the experiment is on. Each
    /// group of keys is guarded by the presence of its first key, so the companion keys must be
    /// present too. Timestamps that do not parse become 0.
    /// </summary>
    public static void LoadSocialQuestData(JSONObject quests)
    {
        if (Experiments.SocialQuest == 0)
        {
            return;
        }
        if (quests.HasField("topFriendsList"))
        {
            topFriendsList = PSUtil.ConvertStringToStringList(quests.GetField("topFriendsList").str, "[*]");
            long.TryParse(quests.GetField("lastTopFriendsShownTs").str, out lastTopFriendShownTs);
            long.TryParse(quests.GetField("lastSocialQuestNotifShownTs").str, out lastSocialQuestNotifShownTs);

        }
        if (quests.HasField("lastFbFriendUpdatedForSocialQuestTimeStamp"))
        {
            long.TryParse(quests.GetField("lastFbFriendUpdatedForSocialQuestTimeStamp").str, out lastFbFriendUpdatedForSocialQuestTimeStamp);
            long.TryParse(quests.GetField("lastOtherFriendUpdatedForSocialQuestTimeStamp").str, out lastOtherFriendUpdatedForSocialQuestTimeStamp);
            otherFriendForSocialQuestRefid = quests.GetField("otherFriendForSocialQuestRefid").str;
        }
    }

    /// <summary>
    /// Drops all parsed quest progress and the top friend list, and puts lastTopFriendShownTs back
    /// to -1. The JSON stores and the other social fields are left untouched.
    /// </summary>
    public static void Reset()
    {
        questProgressMap = new Dictionary<string, QuestCenterParsedQuestData>();
        topFriendsList.Clear();
        SetLastTopFriendsShonwTs(-1L);
    }

    /// <summary>
    /// Builds the share link for a game from a fixed base address, the game path, a quest center
    /// source tag, and the player's SyncId after 10:.
    /// </summary>
    public string GetGameShareLink(string game)
    {
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.Append("https://games.example/");
        strBuilder.Append(game);
        strBuilder.Append("?g=quest_center_10&l=10:");
        strBuilder.Append(UserWrapper.SyncId);
        return strBuilder.ToString();
    }

    /// <summary>
    /// Parsed state of one quest, used by the UI and the merge code and mutated in place by the
    /// status setters. TimeLimit is an expiry timestamp for day-based types, a claim counter for
    /// inviteFriends, and 0 for no limit. crossGameData is set only for cross-game quests.
    /// </summary>
    [System.Serializable]
    public class QuestCenterParsedQuestData
    {
        public string Id;
        public int QuestPriority;
        public string Desc;
        public QuestCenterQuestType QcQuestType;
        public int ReqProgress;
        public int CurProgress;
        public QuestCenterQuestStatus Status;
        public int Reward;
        public long TimeLimit;
        public string crossGameData = null;

        /// <summary>
        /// Only startGames counts as timed here, even though playConsecutiveDays also carries an
        /// expiry.
        /// </summary>
        public bool IsTimedQuest
        {
            get
            {
                return this.QcQuestType == QuestCenterQuestType.startGames;
            }
        }

        public int BucketId;
        public bool IsSocialQuest;

        //Do not remove, this is required for QC serialization back in 1.5.5
        public QuestCenterParsedQuestData()
        {
        }
        
        /// <summary>
        /// Fills fields only when the qt key exists. Only playMoves is recognised; any other type
        /// stays Unset. re is multiplied by dollarValue and rounded up, the same as
        /// GetRewardValue's base formula.
        /// </summary>
        public QuestCenterParsedQuestData(JSONObject jsonObject)
        {
            if (jsonObject.HasField("qt"))
            {
                if(jsonObject.GetField("qt").str == QUEST_TYPE_PLAY_MOVES)
                    this.QcQuestType = QuestCenterQuestType.playMoves;
                if (jsonObject.HasField("d")) this.Desc = jsonObject.GetField("d").str;
                if (jsonObject.HasField("qp")) this.QuestPriority = (int)jsonObject.GetField("qp").i;
                if (jsonObject.HasField("curProgress")) this.CurProgress = (int)jsonObject.GetField("curProgress").i;
                if (jsonObject.HasField("reqProgress")) this.ReqProgress = (int)jsonObject.GetField("reqProgress").i;
                if (jsonObject.HasField("status"))
                {
                    int result;
                    int.TryParse(jsonObject.GetField("status").str, out result);

                    this.Status = (QuestCenterQuestStatus)result;
                }

                if (jsonObject.HasField("re"))
                {
                    int dollarValue = QuestsWrapper.dollarValue;
                    this.Reward = Mathf.CeilToInt(jsonObject.GetField("re").f * dollarValue);
                }

                if (jsonObject.HasField("timeLimit")) this.TimeLimit = jsonObject.GetField("timeLimit").i;
            }
        }
    }
    
    /// <summary>
    /// Starts from a default AllGamesDataModel and, when game 10 has data, keeps the earlier
    /// userCreated and the larger movesPlayed of the two.
    /// </summary>
    public static AllGamesDataModel MergeAllGamesDataMap()
    {
        AllGamesDataModel data = new AllGamesDataModel(true);
        if (allGamesDataMap.ContainsKey(10))
        {
            data.userCreated = data.userCreated < allGamesDataMap[10].userCreated ? data.userCreated : allGamesDataMap[10].userCreated; //some older users have 1970 as data
            data.movesPlayed = data.movesPlayed > allGamesDataMap[10].movesPlayed ? data.movesPlayed : allGamesDataMap[10].movesPlayed;
        }

        return data;
    }

    /// <summary>
    /// Returns the host game id configured for a quest; CurrQuestsDict must contain the id.
    /// </summary>
    public static int GetGameIdFromPSPNQuestId(string questId)
    {
        return CurrQuestsDict[questId].GameHost;
    }

    /// <summary>
    /// Sends attribution click and impression requests for a cross-promotion tap. Arguments are
    /// scanned by type: the last int becomes the source id and the last string the id. The profile,
    /// adwall, w2e quest and bubble pop sources treat the id as a game id; the others treat it as a
    /// quest id and use its host. For src 4 and id 12, the source is w2e_quest and the ad group is
    /// w2e_quest_10.
    /// </summary>
    public static void HitAdjustTracking(params object[] args)
    {
        Logger.LogWarning(10, "Inside hit adjust method");
        int src = -1;
        string source = string.Empty;
        string id = string.Empty;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is int)
            {
                src = (int)args[i];
            }
            else if (args[i] is string)
            {
                id = (string)args[i];
            }
        }

        if (src == -1)
        {
            return;
        }
        Logger.LogWarning(10, "src is:" + src);
        
        // src must be one of the SOURCE_ID constants; the indexer throws for any other value.
        source = SOURCE_MAP_FOR_ADJUST[src];
        Logger.Log(10, "source is:" + source);
        int gameId = -1;
        if (source == ADJUST_SOURCE_PROFILE || source == ADJUST_SOURCE_ADWALL || source == ADJUST_SOURCE_W2E_QUEST || source == ADJUST_SOURCE_BUBBLE_POP) //For src_profile and src_adwall, id is the gameId
        {
            // A failed parse leaves gameId at 0 rather than -1, so it is the PSGAMES check below
            // that rejects a bad id.
            int.TryParse(id, out gameId);
        }
        else
        {
            gameId = GetGameIdFromPSPNQuestId(id); //As id is quest id here
        }
        Logger.LogWarning(10, "gameId is:" + gameId);
        if (gameId == -1 || !PSGAMES.ContainsKey(gameId))
        {
            return;
        }

        // Quest center, profile and adwall sources leave creative empty, and
        // GetUrlForAdjustTracking then omits the creative parameter. For w2e_quest the creative is
        // the source name, an underscore, and the PspnW2eQuest experiment value.
        string creative = "";
        if (source == ADJUST_SOURCE_W2E_QUEST)
        {
            creative = source + "_" + Experiments.PspnW2eQuest.ToString();
        }
        else if (source == ADJUST_SOURCE_BUBBLE_POP)
        {
            creative = source + "_" + Experiments.BubblePop.ToString();
        }
        else if (source == ADJUST_SOURCE_PSPN_CAROUSEL)
        {
            creative = source + "_" + 0.ToString();
        }
        else if (source == ADJUST_SOURCE_YM_QUEST)
        {
            creative = source + "_" + XpromoYourMovePanel.QuestReward.ToString();
        }
        else if (source == ADJUST_SOURCE_GAME_OVER)
        {
            creative = source;
        }

        string trackId = string.Empty;
        // Index 3 of the PSGAMES entry is read as the attribution token. An entry with fewer
        // elements is logged to Crashlytics and nothing is sent.
        int xpromoLinkId = 3;
        
        if (xpromoLinkId >= PSGAMES[gameId].Length)
        {
            FirebaseCrashlyticsManager.LogException(new Exception("Quests - Hit Adjust Tracking, " + xpromoLinkId + "not present in PSGAMES for game:" + gameId));
        }
        else
        {
            trackId = PSGAMES[gameId][xpromoLinkId]; //Get The Adjust Token
            string campaignName = source;
            string adGroupName = source + "_10";
            Track.TrackCounter("debug","xpromo","click",gameId+"","","","","","");
            long gameCreationTimestamp = 0;
            string isPayer = Game.IsPayer ? "1" : "0";
            string limitTrack = PSUtil.IsLimitTracking() ? "1" : "0";
            // Joins turn count, cash, payer flag and limit-tracking flag with underscores, for
            // example 120_500_0_1.
            string value = Game.TotalTurnCount + "_" + Economy.TotalCash + "_" + isPayer + "_" + limitTrack; // Use daysSince as the year is too big for source.
            long.TryParse(Game.Created, out gameCreationTimestamp);
            string sourceStr = source;
            if(!sourceStr.StartsWith("xpromo"))
            {
                sourceStr = "xpromo_" + sourceStr;
            }
            Track.TrackCounter("pii_xpromo", gameId + "", QuestsWrapper.GetOptimizedAdvertiserId(), sourceStr, value, "donor", (Util.GetDaysSince(gameCreationTimestamp) + "")); //safe side

            // Key for the click guard. The click URL fires only once for a given token, source,
            // creative and ad group until ResetAdjustTrackingsFiredMap clears the set; the
            // impression URL below fires on every call.
            string trackAndCampaignKey = trackId + "_" + source + "_" + creative + "_" + adGroupName;
            if (!adjustTrackingsFiredMap.Contains(trackAndCampaignKey))
            {
                adjustTrackingsFiredMap.Add(trackAndCampaignKey);
                ConnectionWrapper.Conn.SendGetRequest(GetUrlForAdjustTracking(trackId, campaignName, adGroupName, creative, false),OnComplete);
            }
            ConnectionWrapper.Conn.SendGetRequest(GetUrlForAdjustTracking(trackId, campaignName, adGroupName, creative, true), OnComplete);
        }
    }

    private static void OnComplete(string obj)
    {
        Debug.Log("Adjust Tracking Status : " + obj);
    }

    /// <summary>
    /// Builds the tracking URL from the impression or click base, then the token, campaign, ad
    /// group and optional creative. Platform 1 sends idfv from PSUtil.getXpromoId when tracking
    /// transparency applies and tracking is limited, and idfa otherwise. Platform 0 sends gps_adid;
    /// other platforms send no device id. Only click URLs get s2s=1. The advertiser id falls back
    /// to PSUtil.getAdvertiserOrAdjustId when UserWrapper has none.
    /// </summary>
    static string GetUrlForAdjustTracking(string trackId, string campaingName, string adGroup, string creative, bool isImpressionTracking)
    {
        // Right now only ad ids is getting passed as adid = gps_adid = idfa
        string adId = UserWrapper.AdvertiserId;
        if(string.IsNullOrEmpty(adId))
        {
            adId = PSUtil.getAdvertiserOrAdjustId();
        }
        

        StringBuilder strBuilder = new StringBuilder();
        if(isImpressionTracking)
        {
            strBuilder.Append(Constants.ADJUST_IMPRESSION_URL);
        }
        else
        {
            strBuilder.Append(Constants.ADJUST_URL);
        }

        strBuilder.Append(trackId);

        strBuilder.Append("?campaign=");
        strBuilder.Append(campaingName);
        strBuilder.Append("&adgroup=");
        strBuilder.Append(adGroup);

        if (!string.IsNullOrEmpty(creative))
        {
            strBuilder.Append("&creative=");
            strBuilder.Append(creative);
        }

        int platform = PSUtil.GetPlatform();
        if (platform == 1)
        {
            if(PSUtil.isAppTrackingTransparencyEligible() && PSUtil.IsLimitTracking())
            {   
                strBuilder.Append("&idfv=");
                strBuilder.Append(PSUtil.getXpromoId());
            }
            else
            {
                strBuilder.Append("&idfa=");
                strBuilder.Append(adId);
            }
        }
        else if (platform == 0)
        {
            strBuilder.Append("&gps_adid=");
            strBuilder.Append(adId);
        }
        
        if(!isImpressionTracking)
        {
            strBuilder.Append("&s2s=1");
        }
        return strBuilder.ToString();
    }

    /// <summary>
    /// Starts the first not-started cross-game entry hosted by gameId, keeping its current
    /// progress; at most one quest changes per call. AllQuestsDict must contain the id of every
    /// cross-game entry visited.
    /// </summary>
    public static void CheckAndUpdateQuestStatusToStarted(int gameId)
    {
        foreach (KeyValuePair<string, QuestCenterParsedQuestData> pair in questProgressMap)
        {
            string questId = pair.Key;
            QuestCenterParsedQuestData temp = pair.Value;
            if (string.IsNullOrEmpty(temp.crossGameData))
            {
                continue;
            }
            
            int _gameId = AllQuestsDict[temp.Id].GameHost;
            if(temp.Status == QuestCenterQuestStatus.QuestNotStarted && _gameId == gameId)
            {
                UpdateCrossGameStatus(temp.Id, "1", temp.CurProgress);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the friend to feature in the social quest, or null while the SocialQuest experiment
    /// is off. The newer selection runs when PspnQuestCenterChanges is 1 and the player qualifies.
    /// Otherwise the top-friends rotation runs, and forceRemove forces it to advance.
    /// </summary>
    public static ProfileData GetTopFriendForSocialQuest(bool forceRemove = false)
    {
        if (Experiments.SocialQuest == 0)
        {
            return null;
        }
        ProfileData retValueProfileData = null;
        if (Experiments.PspnQuestCenterChanges == 1 && PSPNEligibilitiesAndTriggers.IsEligibleForQuestCenterChanges)
        {
            retValueProfileData = GetFriendForSocialQuestNew();
        }
        else
        {
            retValueProfileData = GetFriendForSocialQuestOld(forceRemove);
        }

        return retValueProfileData;
    }

    /// <summary>
    /// Picks the social quest friend for the newer flow. A pseudo friend chosen earlier is reused
    /// while passesBasicSyncChecks is false for its timestamp over the refresh window, which is
    /// PSPNPseudoSocialQuestAlgorithmRefresh hours converted to seconds. Otherwise, a logged-in
    /// player with playing friends rotates through that list, and everyone else falls back to
    /// GetPseudoSocialQuestFriend.
    /// </summary>
    private static ProfileData GetFriendForSocialQuestNew()
    {
        ProfileData retValueProfileData = null;

        if (lastOtherFriendUpdatedForSocialQuestTimeStamp > 0L &&
            !PSUtil.passesBasicSyncChecks(lastOtherFriendUpdatedForSocialQuestTimeStamp,
                Runtime.PSPNPseudoSocialQuestAlgorithmRefresh * Constants.SECONDS_PER_HOUR))
        {
            retValueProfileData = ProfileManager.GetProfileData(otherFriendForSocialQuestRefid, false);
            return retValueProfileData;
        }

        //if user is FB logged in  , and friends were not fetched, fetch from db
        if (Util.IsFbLoggedIn())
        {
            if (fbFriendsListForSocialQuest.Count == 0)
            {
                // The list is filled from FriendsDataManager only while it is empty, so it refills
                // once rotation has used it up.
                fbFriendsListForSocialQuest = FriendsDataManager.fbPlayingFriends;
            }

            if (fbFriendsListForSocialQuest.Count > 0)
            {
                if (PSUtil.passesBasicSyncChecks(lastFbFriendUpdatedForSocialQuestTimeStamp,
                    Constants.SECONDS_PER_DAY))
                {
                    // Rotation walks from the head until a profile resolves, dropping the head if
                    // a friend was shown before (timestamp above 0) or its profile is missing.
                    // With [A, B, C], the first rotation returns A and keeps it. The next rotation
                    // returns A again and drops it, and calls until the following rotation return
                    // B. The timestamp is stamped even when the list runs out and null is
                    // returned.
                    while (retValueProfileData == null && fbFriendsListForSocialQuest.Count > 0)
                    {
                        retValueProfileData = ProfileManager.GetProfileData(fbFriendsListForSocialQuest[0], false);
                        //we have to remove the top friend only if we already shown one.
                        if (lastFbFriendUpdatedForSocialQuestTimeStamp > 0L || retValueProfileData == null)
                        {
                            fbFriendsListForSocialQuest.RemoveAt(0);
                        }
                    }

                    lastFbFriendUpdatedForSocialQuestTimeStamp = PSUtil.GetCurrentTimestamp();
                }
                else
                {
                    // Between rotations, the current head is returned without changing the list.
                    retValueProfileData = ProfileManager.GetProfileData(fbFriendsListForSocialQuest[0], false);
                }
            }
            else
            {
                retValueProfileData = GetPseudoSocialQuestFriend();
            }
        }
        else
        {
            retValueProfileData = GetPseudoSocialQuestFriend();
        }

        return retValueProfileData;
    }

    /// <summary>
    /// Chooses a friend from completed games when no real friend is used. When disabled it returns
    /// null. Algorithm 0 reuses the top-friends rotation. Algorithm 1 picks the opponent of the
    /// most recently played completed game. Any other value picks, among the five most recent, the
    /// game with the closest final scores. A found profile is cached by refid and timestamp and
    /// reused until the refresh window allows a new pick.
    /// </summary>
    private static ProfileData GetPseudoSocialQuestFriend()
    {
        ProfileData retValueProfileData = null;
        if (!Runtime.PSPNPseudoSocialQuestEnabled)
        {
            retValueProfileData = null;
        }
        else if (Runtime.PSPNPseudoSocialQuestAlgorithm == 0)
        {
            retValueProfileData = GetFriendForSocialQuestOld();
        }
        else if (Runtime.PSPNPseudoSocialQuestAlgorithm == 1)
        {
            if (PSUtil.passesBasicSyncChecks(lastOtherFriendUpdatedForSocialQuestTimeStamp,
                Runtime.PSPNPseudoSocialQuestAlgorithmRefresh * Constants.SECONDS_PER_HOUR))
            {
                List<MultiPlayerGame> filteredCompletedGamesList = GetFilteredCompletedGames();

                if (filteredCompletedGamesList.Count > 0)
                {
                    var ordered = filteredCompletedGamesList.OrderByDescending(multiPlayerGame => multiPlayerGame.LastPlayed);
                    retValueProfileData = ProfileManager.GetProfileData(ordered.First().GetOpponentRefId(), false);

                    if (retValueProfileData != null)
                    {
                        otherFriendForSocialQuestRefid = retValueProfileData.RefId;
                        lastOtherFriendUpdatedForSocialQuestTimeStamp = PSUtil.GetCurrentTimestamp();
                    }
                }
            }
            else
            {
                retValueProfileData = ProfileManager.GetProfileData(otherFriendForSocialQuestRefid, false);
            }
        }
        else
        {
            if (PSUtil.passesBasicSyncChecks(lastOtherFriendUpdatedForSocialQuestTimeStamp,
                Runtime.PSPNPseudoSocialQuestAlgorithmRefresh * Constants.SECONDS_PER_HOUR))
            {
                List<MultiPlayerGame> filteredCompletedGamesList = GetFilteredCompletedGames();

                if (filteredCompletedGamesList.Count > 0)
                {
                    var ordered = filteredCompletedGamesList.OrderByDescending(multiPlayerGame => multiPlayerGame.LastPlayed);

                    // For scores 300 to 280 and 150 to 149 among the last five games, the
                    // differences are 20 and 1, so the second game wins. On equal differences the
                    // more recent game stays, because the comparison is strict. At least one game
                    // is present, so closestGame is always set.
                    int numberOfElementsToTake = filteredCompletedGamesList.Count;
                    if (filteredCompletedGamesList.Count > 5)
                    {
                        numberOfElementsToTake = 5;
                    }

                    MultiPlayerGame closestGame = null;
                    int valueToBeSubtractedByFriend = int.MaxValue;
                    int counterForRecentGames = 0;
                    foreach (MultiPlayerGame gameItem in ordered)
                    {
                        if (counterForRecentGames == numberOfElementsToTake)
                        {
                            break;
                        }

                        if (Mathf.Abs(int.Parse(gameItem.Player1Info["sc"]) -
                                      int.Parse(gameItem.Player2Info["sc"])) <
                            valueToBeSubtractedByFriend)
                        {
                            valueToBeSubtractedByFriend =
                                Mathf.Abs(int.Parse(gameItem.Player1Info["sc"]) -
                                          int.Parse(gameItem.Player2Info["sc"]));
                            closestGame = gameItem;
                        }

                        counterForRecentGames++;
                    }

                    retValueProfileData = ProfileManager.GetProfileData(closestGame.GetOpponentRefId(), false);

                    if (retValueProfileData != null)
                    {
                        otherFriendForSocialQuestRefid = retValueProfileData.RefId;
                        lastOtherFriendUpdatedForSocialQuestTimeStamp = PSUtil.GetCurrentTimestamp();
                    }
                }
            }
            else
            {
                retValueProfileData = ProfileManager.GetProfileData(otherFriendForSocialQuestRefid, false);
            }
        }

        return retValueProfileData;
    }

    /// <summary>
    /// Keeps finished games, won by either player or tied, skipping any whose opponent refid is one
    /// of the bot or solo-play markers.
    /// </summary>
    private static List<MultiPlayerGame> GetFilteredCompletedGames()
    {
        List<MultiPlayerGame> filteredCompletedGamesList = new List<MultiPlayerGame>();

        foreach (MultiPlayerGame multiPlayerGame in UIController.instance.compGameList)
        {
            if (multiPlayerGame.GetOpponentRefId().Equals("%BOT%") || multiPlayerGame.GetOpponentRefId().Contains("%SOLOPLAY%")
                     || multiPlayerGame.GetOpponentRefId().Equals("%D0FTUEBOT%"))
                    {
                        continue;
                    }
            if (multiPlayerGame.GameStatus == (int)GameStatus.WINPLAYER1 || multiPlayerGame.GameStatus == (int)GameStatus.WINPLAYER2 || multiPlayerGame.GameStatus == (int)GameStatus.TIE)
            {
                filteredCompletedGamesList.Add(multiPlayerGame);
            }
        }
        return filteredCompletedGamesList;
    }

    /// <summary>
    /// Top-friends rotation used by the older flow and by pseudo algorithm 0. An empty list is
    /// refilled with up to SOCIAL_QUEST_FRIENDS_COUNT friends. When passesBasicSyncChecks holds for
    /// lastTopFriendShownTs over a day, or forceRemove is set, the list advances the same way as in
    /// the newer flow. Otherwise the current head is returned.
    /// </summary>
    private static ProfileData GetFriendForSocialQuestOld(bool forceRemove = false)
    {
        ProfileData retValueProfileData = null;
        var fpList0 = topFriendsList.Count;
        if (fpList0 == 0)
        {
            Logger.Log(10, "Will make top friends list");
            HashSet<string> topFriends = FriendsDataManager.GetTopFriends(SOCIAL_QUEST_FRIENDS_COUNT);
            topFriendsList = topFriends.ToList();
        }

        long now = PSUtil.GetCurrentTimestamp();
        if (PSUtil.passesBasicSyncChecks(lastTopFriendShownTs, Constants.SECONDS_PER_DAY) || forceRemove)
        {
            if (topFriendsList.Count > 0)
            {
                Logger.Log(10, "Removing top friend with rid :" + topFriendsList[0]);
            }

            while (retValueProfileData == null && topFriendsList.Count > 0)
            {
                retValueProfileData = ProfileManager.GetProfileData(topFriendsList[0], false);

                //we have to remove the top friend only if we already shown one.
                if (lastTopFriendShownTs > 0L || retValueProfileData == null)
                {
                    topFriendsList.RemoveAt(0);
                }
            }

            //refreshing lastTopFriendsShownTs
            SetLastTopFriendsShonwTs(PSUtil.GetCurrentTimestamp());
        }
        else if (topFriendsList.Count > 0)
        {
            retValueProfileData = ProfileManager.GetProfileData(topFriendsList[0], false);
        }

        return retValueProfileData;
    }
    
    public static void SetLastTopFriendsShonwTs(long value)
    {
        lastTopFriendShownTs = value;
    }
    
    public static void SetSocialQuestNotifTs(long value)
    {
        lastSocialQuestNotifShownTs = value;
    }

    /// <summary>
    /// True when any cross-game entry (non-empty crossGameData) that still has config is hosted by
    /// gameId, whatever its type or status.
    /// </summary>
    public static bool IsInstallGameQuestPresentInQuestProgressMap(int gameId)
    {
        bool retVal = false;
        foreach (KeyValuePair<string, QuestCenterParsedQuestData> pair in questProgressMap)
        {
            string questId = pair.Key;
            QuestCenterParsedQuestData temp = pair.Value;
            if (string.IsNullOrEmpty(temp.crossGameData) || !CurrQuestsDict.ContainsKey(temp.Id))
            {
                continue;
            }
            
            int _gameId = CurrQuestsDict[temp.Id].GameHost;
            if(_gameId == gameId)
            {
                retVal = true;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns the id of the first not-started cross-game entry hosted by gameId, or an empty
    /// string. AllQuestsDict must hold the id of every cross-game entry visited.
    /// </summary>
    public static string GetInstallGameQuestIdFromGameId(int gameId)
    {
        foreach (KeyValuePair<string, QuestCenterParsedQuestData> pair in questProgressMap)
        {
            string questId = pair.Key;
            QuestCenterParsedQuestData temp = pair.Value;
            if (string.IsNullOrEmpty(temp.crossGameData))
            {
                continue;
            }
            
            int _gameId = AllQuestsDict[temp.Id].GameHost;
            if (temp.Status == QuestCenterQuestStatus.QuestNotStarted && _gameId == gameId)
            {
                return temp.Id;
            }
        }

        return "";
    }

    /// <summary>
    /// Scans the shown quests, which recomputes both available lists, for a not-started installGame
    /// quest whose host is a key in PSGAMES.
    /// </summary>
    public static bool CheckIfInstallQuestPresent()
    {
        var retVal = false;
        List<QuestCenterParsedQuestData> allQuestParsedData = GetAllQuestParsedData();
        for (int i = 0; i < allQuestParsedData.Count; i++)
        {
            QuestCenterParsedQuestData itemId = allQuestParsedData[i];
            int xpromoId = CurrQuestsDict[itemId.Id].GameHost;
            if (!PSGAMES.ContainsKey(xpromoId))
            {
                continue;
            }

            if (itemId.QcQuestType == QuestCenterQuestType.installGame &&
                itemId.Status == QuestCenterQuestStatus.QuestNotStarted)
            {
                retVal = true;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Clears the click guard HitAdjustTracking uses, so every click URL can fire again.
    /// </summary>
    public static void ResetAdjustTrackingsFiredMap()
    {
        adjustTrackingsFiredMap.Clear();
    }

    public static string QuestCenterInstallInfo
    {
        get { return questCenterInstallInfo; }
        set { questCenterInstallInfo = value; }
    }

    /// <summary>
    /// When field 4 of the install string is 1, returns the bot details for the name in field 7
    /// with bot set to true; otherwise returns null.
    /// </summary>
    public static Dictionary<string, string> GetInviterInfo()
    {
        string[] installInfo = questCenterInstallInfo.Split(':');
        if (installInfo[4] == "1")
        {
            string botName = installInfo[7];
            Dictionary<string, string> botInfo = Util.GetMultiBotInfoFromName(botName);
            botInfo["bot"] = "true";
            return botInfo;
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the invite mini-game as a bot game when field 4 of the install string is 1, and
    /// returns null otherwise. The bot starts on a classic grid, player 1's score comes from field
    /// 8, and the grid from field 11. The word the bot played is read off the decoded grid and
    /// registered as its first move. Both racks' letters are then taken out of the letter bag.
    /// </summary>
    public static MultiPlayerGame CreateGameFromQuestCenterInvite()
    {
        MultiPlayerGame game = null;
        string[] installInfo = questCenterInstallInfo.Split(':');
        if (installInfo[4] == "1")
        {
            int inviterGameId = Convert.ToInt32(installInfo[1]);
            game = new MultiPlayerGame();
            string botName = installInfo[7];
            int botScore = Convert.ToInt32(installInfo[8]);
            string grid = installInfo[11];
            Dictionary<string, string> botInfo = Util.GetMultiBotInfoFromName(botName);
            game.CreateNewBotGameWithBotStart(botInfo["refid"], botInfo["pic"], botInfo["name"], GRIDTYPE.CLASSIC);
            game.LastPlayedBy = game.Player1RefId;
            game.Player1Info["sc"] = installInfo[8];
            game.Grid = grid.Trim();
            game.DecodeGrid(true);

            string word = "";
            // The start defaults to the grid centre. Field 13, split on $, can override it with a
            // cell position in part 1 and an h in part 2 for a horizontal word. With GridDim 15
            // and position 112, the start is row 7, column 7. Parse errors are logged and the
            // defaults kept.
            int row = game.GridDim / 2;
            int column = game.GridDim / 2;
            List<int> letterIds = new List<int>();
            bool isHorizontal = false;

            if (installInfo.Length >= 14)
            {
                try
                {
                    string[] moveInfo = installInfo[13].Split('$');
                    if (moveInfo.Length >= 3)
                    {
                        int position = Convert.ToInt32(moveInfo[1]);
                        row = position / game.GridDim;
                        column = position % game.GridDim;
                        if (moveInfo[2] == "h")
                        {
                            isHorizontal = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }
            }

            // The word runs from the start cell to the grid edge or the first ? cell. Each letter
            // adds its cell id and is removed from the bag at index letter minus 'A'.
            if (isHorizontal)
            {
                for (int y = column; y < game.GridDim; y++)
                {
                    if (game.GridMatrix[row, y] == '?')
                    {
                        break;
                    }
                    letterIds.Add(row * game.GridDim + y);
                    int letterIndex = game.GridMatrix[row, y] - 'A';
                    game.LetterBag[letterIndex]--;
                    word += game.GridMatrix[row, y].ToString();
                }
            }
            else
            {
                for (int x = row; x < game.GridDim; x++)
                {
                    if (game.GridMatrix[x, column] == '?')
                    {
                        break;
                    }
                    letterIds.Add(x * game.GridDim + column);
                    int letterIndex = game.GridMatrix[x, column] - 'A';
                    game.LetterBag[letterIndex]--;
                    word += game.GridMatrix[x, column].ToString();
                }
            }

            // The last cell id is appended a second time before the list becomes NewLetterIds. At
            // least one letter must have been read, or indexing at Count - 1 throws.
            letterIds.Add(letterIds[letterIds.Count - 1]);
            game.NewLetterIds = letterIds.ToArray();
            word = word.ToLower();
            string wordId = WordListManager.GetWordId(word).ToString();
            game.LastWordPlayed = word;
            game.Player1Info["wl"] += wordId;
            game.Player1Info["sl"] += game.Player1Info["sc"];
            // Word info is the word id, the first cell id, and 0, joined with $.
            string wordInfo = wordId + "$" + letterIds[0] + "$0";
            game.Player1Info["wi"] += wordInfo;
            game.TurnCount = 1;
            // The player's rack is a fixed string and the bot rack is generated. The loops below
            // take both racks out of the bag, with the blank * counted at index 26.
            game.Rack = "WORDING";
            game.BotRack = game.GenerateNewLettersForRack("", -1);

            foreach (char letter in game.Rack)
            {
                int letterIndex = letter - 'A';
                if (letter == '*')
                {
                    letterIndex = 26;
                }
                game.LetterBag[letterIndex]--;
            }

            foreach (char letter in game.BotRack)
            {
                int letterIndex = letter - 'A';
                if (letter == '*')
                {
                    letterIndex = 26;
                }
                game.LetterBag[letterIndex]--;
            }

            game.UpdateLettersList();
            game.GameStatus = 3;
        }

        if (game != null)
        {
            game.blockTileAnimation = true;
        }
        return game;
    }

    /// <summary>
    /// Reads the move from field 13 of the install string. With at least six $-separated parts,
    /// part 3 is the word and part 4 the cell position, split into X (row) and Y (column) by
    /// GridDim. Part 5 equal to v makes the move vertical; anything else makes it across. Errors
    /// are logged and a short string returns null.
    /// </summary>
    public static Move GetMovePlayedInCrossPromoMiniGame(MultiPlayerGame mp)
    {
        string[] installInfo = questCenterInstallInfo.Split(':');
        Move move = null;
        if (installInfo.Length >= 14)
        {
            try
            {
                string[] moveInfo = installInfo[13].Split('$');
                if (moveInfo.Length >= 6)
                {
                    move = new Move();
                    move.Word = moveInfo[3];
                    int position = Convert.ToInt32(moveInfo[4]);
                    move.X = position / mp.GridDim;
                    move.Y = position % mp.GridDim;
                    if (moveInfo[5] == "v")
                    {
                        move.IsAcross = false;
                    }
                    else
                    {
                        move.IsAcross = true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        return move;
    }

    /// <summary>
    /// Combines the in-game and cross-game available quests, sorts them by bucket priority, and
    /// returns their questProgressMap entries. Both calls change state as described on them, so
    /// this is not a pure read, and every returned config must have a map entry.
    /// </summary>
    public static List<QuestCenterParsedQuestData> GetAllQuestParsedData()
    {
        List<QuestCenterParsedQuestData> retValue = new List<QuestCenterParsedQuestData>();
        List<QuestConfigData> availableInGameQuests = GetAvailableInGameQuests();
        List<QuestConfigData> availableInCrossGameQuests = GetAvailableCrossGameQuests();

        if (availableInCrossGameQuests != null && availableInCrossGameQuests.Count != 0)
        {
            foreach (QuestConfigData crossGameQuestConfigData in availableInCrossGameQuests)
            {
                availableInGameQuests.Add(crossGameQuestConfigData);
            }
        }

        availableInGameQuests.Sort(SortQuestByBucketPriority);

        for (int i = 0; i < availableInGameQuests.Count; i++)
        {
            if (availableInGameQuests[i] == null) continue;
            string questConfigId = availableInGameQuests[i].Id;
            retValue.Add(questProgressMap[questConfigId]);
        }
        
        
        return retValue;
    }

    /// <summary>
    /// True when any shown installGame quest is started or not started. Completed and claimed ones
    /// do not count, and an empty list returns false.
    /// </summary>
    public static bool IsAnyCrossGameInstallQuestPending()
    {
        List<QuestCenterParsedQuestData> allQuestParsedData = GetAllQuestParsedData();
        if (allQuestParsedData != null && allQuestParsedData.Count == 0)
        {
            return false;
        }

        bool retVal = false;
        foreach (QuestCenterParsedQuestData questData in allQuestParsedData)
        {
            if (questData.QcQuestType != QuestCenterQuestType.installGame)
            {
                continue;
            }

            if (questData.Status == QuestCenterQuestStatus.QuestCompleted || questData.Status == QuestCenterQuestStatus.QuestClaimed)
            {
                continue;
            }

            if (questData.Status == QuestCenterQuestStatus.QuestStarted || questData.Status == QuestCenterQuestStatus.QuestNotStarted)
            {
                retVal = true;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns the map entry at a position in the concatenated in-game and cross-game lists. Unlike
    /// GetAllQuestParsedData, this list is not sorted, and the index must be in range.
    /// </summary>
    public static QuestCenterParsedQuestData GetSingleQuestParsedData(int index)
    {
        QuestCenterParsedQuestData retValue = null;
        List<QuestConfigData> availableInGameQuests = GetAvailableInGameQuests();
        List<QuestConfigData> availableInCrossGameQuests = GetAvailableCrossGameQuests();

        if (availableInCrossGameQuests != null && availableInCrossGameQuests.Count != 0)
        {
            foreach (QuestConfigData crossGameQuestConfigData in availableInCrossGameQuests)
            {
                availableInGameQuests.Add(crossGameQuestConfigData);
            }
        }

        if (availableInGameQuests != null)
        {
            string questConfigId = availableInGameQuests[index].Id;
            retValue = questProgressMap[questConfigId];
        }

        return retValue;
    }

    /// <summary>
    /// With level progression on, the quest center is active once UnlockQC is unlocked. Otherwise
    /// QuestCenterRequirements decides, and it is true whenever TotalTurnCount is not negative.
    /// </summary>
    public static bool IsQuestCenterActive { get { return LevelProgressionManager.IsFeatureOn ? LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockQC) : QuestCenterRequirements; } }
    public static bool QuestCenterRequirements { get { return (Game.TotalTurnCount >= 0); } }

    public static long LastSocialQuestNotifShownTs
    {
        get
        {
            return lastSocialQuestNotifShownTs;
        }
    }

    /// <summary>
    /// Parses the all-games string: records separated by _, each colon-separated with the game id
    /// at position 0. For a game already known, the earlier created time (field 3) and the smaller
    /// field 5 are kept. Among records with a non-empty field 6, the one with the smallest created
    /// time supplies optimizedAdIdDataSharing if none is set yet, falling back to
    /// PSUtil.getXpromoId. The assignment is then tracked.
    /// </summary>
    public static void SetAllGamesData(string allGamesData)
    {
        if (string.IsNullOrEmpty(allGamesData))
        {
            if (string.IsNullOrEmpty(optimizedAdIdDataSharing))
            {
                optimizedAdIdDataSharing = PSUtil.getXpromoId();
                TrackAdIdAssignment();
            }
            return;
        }
        var smallestGameTs = string.Empty;
        var smallestTs = -1L;
        
        var allGamesDataSplit = allGamesData.Split('_');
        for (var i = 0; i < allGamesDataSplit.Length; i++)
        {
            if (!string.IsNullOrEmpty(allGamesDataSplit[i]))
            {
                var temp = new AllGamesDataModel();
                var jsonsSplitByColon = allGamesDataSplit[i].Split(':');
                // Records with fewer than four fields are reported to Crashlytics when Firebase is
                // ready, then skipped.
                if (jsonsSplitByColon.Length < 4)
                {
                    if (FirebaseDynamicLink.firebaseInitialized)
                    {
                        Firebase.Crashlytics.Crashlytics.LogException(new Exception("Invalid data parsed at SetAllGamesData: " + allGamesDataSplit[i]));
                    }
                    continue;
                }
                int gameId;
                int.TryParse(jsonsSplitByColon[0], out gameId);
                if (allGamesDataMap.ContainsKey(gameId))
                {
                    long created;
                    long.TryParse(jsonsSplitByColon[3], out created);
                    jsonsSplitByColon[3] = created < allGamesDataMap[gameId].userCreated ? created.ToString() : allGamesDataMap[gameId].userCreated.ToString();
                    if(jsonsSplitByColon.Length > 5)
                    {
                        long.TryParse(jsonsSplitByColon[5], out created);
                        jsonsSplitByColon[5] = created < allGamesDataMap[gameId].movesPlayed ? created.ToString() : allGamesDataMap[gameId].movesPlayed.ToString();
                    }   
                }

                if (jsonsSplitByColon.Length > 6 && !string.IsNullOrEmpty(jsonsSplitByColon[6])) //For Now use the datasharing with smallest created ts from other games
                {
                    long createdTs;
                    long.TryParse(jsonsSplitByColon[3], out createdTs);
                    // The first record with a field 6 is always taken. Given game 7 created at
                    // 1500 with id X and game 9 created at 1200 with id Y, Y is kept because its
                    // created time is smaller.
                    if(string.IsNullOrEmpty(smallestGameTs) || (!string.IsNullOrEmpty(smallestGameTs) && smallestTs > createdTs))
                    {
                        smallestGameTs = jsonsSplitByColon[6];
                        smallestTs = createdTs;
                    }
                }

                // The record, with fields 3 and 5 possibly rewritten, replaces the map entry for
                // that game id.
                allGamesDataMap[gameId] = temp.Deserialize(jsonsSplitByColon);
            }
        }
        if (string.IsNullOrEmpty(optimizedAdIdDataSharing))
        {
            if(!string.IsNullOrEmpty(smallestGameTs))
            {
                optimizedAdIdDataSharing = smallestGameTs;
            }
            else
            {
                optimizedAdIdDataSharing = PSUtil.getXpromoId();
            }

            TrackAdIdAssignment();
        }
    }

    /// <summary>
    /// Logs the resolved advertiser id with the receiver role; HitAdjustTracking logs the same kind
    /// of counter with the donor role.
    /// </summary>
    private static void TrackAdIdAssignment()
    {
        Track.TrackCounter("pii_xpromo", "", QuestsWrapper.GetOptimizedAdvertiserId(), "", "", "receiver", "");
    }
}
