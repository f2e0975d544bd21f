/*
 * Loads the weekly quest schedule from a saved file, or starts a download, and keeps it as
 * WeeklyQuest objects in a static map keyed by quest id. SetActiveQuest prepends a beginner's
 * quest record held in PlayerPrefs, picks each record's sub-quests for the user's install-day
 * cohort, and makes a quest whose time window contains now the CurrentQuest. Badge image names and
 * downloaded badge images, held as base64 PNG text, sit in static maps that GetSpriteForQuestId
 * reads and SaveBadgeData writes to disk only when dirty. Awake must run first, since it sets
 * instance and creates those maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.U2D;

public class WeeklyQuests : MonoBehaviour
{
    public enum TaskType { ShareSelf = QuestType.SHARE_PROFILE }
    const string ASSET_BUNDLE_NAME = @"quest.unity3d";
    const string FILE_QUEST_INFO = @"wr_info1.cfg";
    const string FILE_OLD_QUEST_INFO = @"wr_info.cfg";
    const string FILE_QUEST_BADGES = @"questBadges.dat";
    const string FILE_MANIFEST = @"Android";
    const string FILE_BADGE_SPRITESHEET = @"questBadges";
    public const int ALTERNATE_QUEST_OFF = 0;
    public const int ALTERNATE_QUEST_ON = 1;
    const float BEGINNER_QUEST_INTERVAL = 1.5f;

    /// <summary>
    /// Set in Awake. Static methods such as GetSpriteForQuestId and
    /// GetAllQuestIdsListTillCurrentQuest reach instance fields through it.
    /// </summary>
    public static WeeklyQuests instance = null;
    /// <summary>
    /// Quest chosen by SetActiveQuest because its start/end window contains the current time.
    /// ResetQuestProgressLoaded clears it.
    /// </summary>
    private static WeeklyQuest currentQuest = null;

    private static AssetBundle ab = null;

    public static AssetBundle Ab
    {
        get { return ab; }
    }

    public static WeeklyQuest CurrentQuest
    {
        get { return currentQuest; }
        set
        {
            currentQuest = value;
        }
    }

    private static SpriteAtlas questAtlas = null;

    public static SpriteAtlas QuestAtlas
    {
        get { return questAtlas; }
        set
        {
            questAtlas = value;
        }
    }

    /// <summary>
    /// All parsed quests keyed by id. Reloads replace entries with the same id, and nothing in this
    /// class removes entries.
    /// </summary>
    private static Dictionary<int, WeeklyQuest> questsList = new Dictionary<int, WeeklyQuest>();

    /// <summary>
    /// Guards the one-time list repopulate in Update.
    /// </summary>
    private bool firstTime = false;
    public static bool ShowBadgeAnim = false;
    /// <summary>
    /// Set once downloaded data has been handled. It blocks further downloads until UpdateBundle
    /// clears it.
    /// </summary>
    private static bool isBundleLoaded = false;
    private static bool isDirty = false;
    /// <summary>
    /// Set after the progress check in Update runs, and cleared by ResetQuestProgressLoaded.
    /// </summary>
    public static bool questProgressLoaded = false;
    private string allQuestIdsTillCurrentQuest = "";

    /// <summary>
    /// -1 means no value has been chosen yet.
    /// </summary>
    private static int _randomFriendsCompleted = -1;
    private static List<string> _friendsToShow = null;

    public static int RandomFriendsCompleted
    {
        get
        {
            if (_randomFriendsCompleted == -1)
            {
                // The value is chosen once and cached. Random.Range with ints gives 10 to 15,
                // which is then raised to at least the game friend count and at least 3, and
                // capped at 16. For example, 12 friends and a roll of 10 give 12, and 20 friends
                // give 16.
                int max = 16;
                _randomFriendsCompleted = UnityEngine.Random.Range(10, max);
                _randomFriendsCompleted = Mathf.Clamp(_randomFriendsCompleted, FriendsDataManager.gameFriends.Count, max);
                _randomFriendsCompleted = Mathf.Clamp(_randomFriendsCompleted, 3, max);
            }
            return _randomFriendsCompleted;
        }
    }

    public static List<string> FriendsToShow
    {
        get
        {
            if (_friendsToShow == null)
            {
                // Three random friends are picked on the first read, and the same list is returned
                // afterwards.
                _friendsToShow = FriendsDataManager.GetListOfRandomFriends(3);
            }
            return _friendsToShow;
        }
    }

    private void Awake()
    {
        // The single instance survives scene loads. The maps created here are the ones the static
        // sprite lookups read.
        instance = this;
        DontDestroyOnLoad(this);
        badgeMap = new Dictionary<string, string>();
        badgeSpriteMap = new Dictionary<string, string>();
        spriteMap = new Dictionary<string, Sprite>();
    }

    void Start()
    {
        RuntimeWrapper.SyncToServer();
    }

    public void LoadQuestData()
    {
        // f records whether the quest file exists under the folder stored in the INTERNAL_PATH
        // preference. The persistent data folder is the other place checked, and when neither
        // holds the file a download starts instead.
        bool f = false;
        if (PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            if (File.Exists(PlayerPrefs.GetString("INTERNAL_PATH") + "/" + FILE_QUEST_INFO))
            {
                f = true;
            }
        }
        if (!f && !File.Exists(Application.persistentDataPath + "/" + FILE_QUEST_INFO))
        {
            FetchAndLoadQuestData();
        }
        else
        {
            string fileData = string.Empty;
            //backward compatibility for existing users who have wr_info file saved instead of wr_info1
            try
            {
                // If reading the current file name throws, the older name is read instead. An
                // exception from that second read is not caught here.
                fileData = Util.LoadTextFromFile(FILE_QUEST_INFO);
            }
            catch (Exception e)
            {
                fileData = Util.LoadTextFromFile(FILE_OLD_QUEST_INFO);
            }
            try
            {
                // The badge file is a JSON object whose two fields each hold a stringified inner
                // JSON map, the same shape that SaveBadgeData writes.
                string dataString = Util.LoadTextFromFile(FILE_QUEST_BADGES);
                if (!string.IsNullOrEmpty(dataString))
                {
                    JSONObject badges = new JSONObject(dataString);
                    badgeMap = new JSONObject(PSUtil.DestringifyInnerJsonString(badges.GetField("badgeMap").str)).ToDictionary();
                    badgeSpriteMap = new JSONObject(PSUtil.DestringifyInnerJsonString(badges.GetField("badgeSpriteMap").str)).ToDictionary();
                }
                else
                {
                    badgeMap = new Dictionary<string, string>();
                    badgeSpriteMap = new Dictionary<string, string>();
                }
            }
            catch (FileNotFoundException fe)
            {
                // A missing badge file only logs a warning and leaves the maps as they were,
                // normally the empty ones made in Awake. Any other failure resets both maps to
                // empty.
                Debug.LogWarning(fe.Message);
            }
            catch (Exception de)
            {
                Debug.LogError(de.Message);
                badgeMap = new Dictionary<string, string>();
                badgeSpriteMap = new Dictionary<string, string>();
            }
            // The raw text, including its version line and marker, goes to SetActiveQuest, which
            // does all the parsing.
            SetActiveQuest(fileData);
        }
    }

    public void SaveQuestData(string dataString)
    {
        Util.WriteTextToFile(FILE_QUEST_INFO, dataString);
    }

    public void SaveBadgeData()
    {
        // isDirty is set by SetActiveQuest and BadgeDownloadHandler, so a call with nothing new
        // skips the file write.
        if (!isDirty)
        {
            return;
        }

        JSONObject badges = new JSONObject();
        badges.AddField("badgeMap", PSUtil.StringifyInnerJson(new JSONObject(badgeMap)));
        badges.AddField("badgeSpriteMap", PSUtil.StringifyInnerJson(new JSONObject(badgeSpriteMap)));
        Util.WriteTextToFile(FILE_QUEST_BADGES, badges.Print(false));
        isDirty = false;
    }

    public void FetchAndLoadQuestData()
    {
        // Calls made before any download has been handled each start a new request.
        if (isBundleLoaded)
        {
            return;
        }
        // The URL ends with the bundle version and the quest file name, so a version change points
        // to a different file.
        string questBundleUrl = Constants.Setting("QUESTS_SERVER", "http://quests.example/") + "misc_web_server/wordwars/weeklyquests/staging/v" + Runtime.QuestBundleVersion + "/" + FILE_QUEST_INFO;
        JSONObject data = new JSONObject();
        data.AddField("fileName", FILE_QUEST_INFO);

        // The request is only started here; nothing is parsed or applied in this method.
        ConnectionWrapper.Conn.DownloadFile(questBundleUrl, "weeklyquest", "fetch", data.Print());
    }

    public void HandleDownloadedQuestData(string data)
    {
        // Empty text is passed on with the beginner flag set, so SetActiveQuest starts no new
        // download even when nothing parses. isBundleLoaded stays false, so a later fetch can
        // retry.
        if (string.IsNullOrEmpty(data))
        {
            SetActiveQuest("", true);
            return;
        }
        isBundleLoaded = true;

        string questInfo = data;
        Debug.Log("Quest downloaded successfully " + questInfo);
        // Clearing the current quest and the progress flag lets SetActiveQuest pick a fresh
        // current quest and lets Update rerun the progress check.
        ResetQuestProgressLoaded();
        SetActiveQuest(questInfo);
        // The whole downloaded text is saved, so the next LoadQuestData reads the same version
        // line and marker back.
        SaveQuestData(questInfo);
    }

    private string ParseFileForQuestInformation(string fileData)
    {
        string ret = "";
        // Lines before the "--QUEST_INFO--" marker are only checked for a version line, and every
        // later line is joined without line breaks. For example, "version:3", the marker, "A;" and
        // "B;" return "A;B;".
        string[] lineSplit = fileData.Split('\n');
        bool foundQuestData = false;
        foreach (string line in lineSplit)
        {
            if (line.Contains("version:"))
            {
                //getting version in file
                int versionInFile = Convert.ToInt32(line.Replace("version:", "").Trim());
                // A version different from Runtime.QuestBundleVersion starts a download, but this
                // file's data is still parsed and returned.
                if (versionInFile != Runtime.QuestBundleVersion)
                {
                    FetchAndLoadQuestData();
                }
            }
            else if (line.Equals("--QUEST_INFO--"))
            {
                foundQuestData = true;
            }
            else if (foundQuestData)
            {
                ret += line;
            }
        }
        return ret;
    }

    public void SetActiveQuest(string questInfo, bool beginnersQuest = false)
    {
        string bq = string.Empty;

        // With the level progression feature on, the beginner's quest is marked complete before it
        // can be created.
        if (LevelProgressionManager.IsFeatureOn
            && !PlayerPrefs.HasKey("BGQ_COMPLETE"))
        {
            PlayerPrefs.SetInt("BGQ_COMPLETE", 1);
            PlayerPrefs.Save();
        }

        // GetInt returns 0 for a missing key, so this branch runs for users with neither a stored
        // beginner's quest nor a completion mark.
        if (!PlayerPrefs.HasKey("BEGINNERS_QUEST")
            && PlayerPrefs.GetInt("BGQ_COMPLETE") != 1)
        {
            // The record uses the same ':' field layout parsed below, with %st% and %et% standing
            // for the start and end time.
            string bqString = "0:2$12|3$1|6$1,2$12|3$1|6$1,2$10|3$1|6$1:%st%:%et%:q0.png:" +
                                "Complete the tasks below and earn the Beginner's Badge!:Beginner's Quest:" +
                                "A saying in Buddhism,'It is useful to have a Beginner's Mind';";

            //Store timestamp only when it hasn't been set
            if (Game.CurrentQuestId == -1)
            {
                // Start is now, and end is now plus 129600 in the units PSUtil.GetCurrentTimestamp
                // returns. The filled record is stored so that later runs reuse the same window.
                string st = PSUtil.GetCurrentTimestamp().ToString();
                string et = (PSUtil.GetCurrentTimestamp() + (long)129600).ToString();

                bqString = bqString.Replace("%st%", st);
                bqString = bqString.Replace("%et%", et);
                bq = bqString;
                beginnersQuest = true;

                PlayerPrefs.SetString("BEGINNERS_QUEST", bqString);
                PlayerPrefs.Save();
            }
        }
        else if(!PlayerPrefs.HasKey("BGQ_COMPLETE"))
        {
            // Only the first ';'-separated record of the stored string is read. Field 3 is its end
            // time, and the beginner's quest stays in use while that time is still ahead of now.
            string bqString = PlayerPrefs.GetString("BEGINNERS_QUEST");

            string[] bqLine = bqString.Split(';');
            bqLine = bqLine[0].Split(':');

            long endTs = Convert.ToInt64(bqLine[3]);

            if ((endTs - PSUtil.GetCurrentTimestamp()) > 0)
            {
                bq = bqString;
                beginnersQuest = true;
            }
        }

        // When the file yields no quest data and no beginner's quest runs, a download is started
        // and the current quest is left unchanged.
        questInfo = ParseFileForQuestInformation(questInfo);
        if (string.IsNullOrEmpty(questInfo) && !beginnersQuest)
        {
            FetchAndLoadQuestData();
        }
        else
        {
            // The beginner's record goes first either way. When beginnersQuest is false it comes
            // from GetBeginnerQuestInfo and is parsed if that string is not empty, but a later
            // record whose window contains now replaces it as current.
            if (beginnersQuest)
                questInfo = bq + questInfo;
            else
                questInfo = GetBeginnerQuestInfo() + questInfo;

            long ct = PSUtil.GetCurrentTimestamp();
            int cohortId = Game.GetUserInstallDayCohortId();
            string[] quests = questInfo.Split(';');
            int k = 0;
            // Records are split on ';' and the last piece is skipped, so each record must end with
            // ';' and any text after the final ';' is ignored.
            for (k = 0; k < quests.Length - 1; k++)
            {
                // Fields: 0 is the quest id, 1 holds the per-cohort sub-quest strings joined by
                // ',', 2 is the start time, 3 the end time, 4 the badge image name, 5 is passed on
                // as bi, and 6 and 7, when present, are the previous progress day and value.
                string[] ql = quests[k].Split(':');
                string badgeId = ql[0].Trim();

                long st = 0, et = 0;

                st = Convert.ToInt64(ql[2].Trim());
                et = Convert.ToInt64(ql[3].Trim());

                string qi = ql[4];
                // A changed badge image name for a known id replaces the old one and drops its
                // cached image bytes, so GetSpriteForQuestId falls back to the atlas or a new
                // download. An unseen id is added.
                if (badgeMap.ContainsKey(badgeId) && badgeMap[badgeId] != qi)
                {
                    badgeMap[badgeId] = qi;
                    badgeSpriteMap.Remove(badgeId);
                }
                else if (!badgeMap.ContainsKey(badgeId))
                {
                    badgeMap.Add(badgeId, qi);
                }

                string individualSubQuestInfo = "";

                string[] sq = ql[1].Split(',');

                //Workaround for Cohort index error
                int cohortIndex = cohortId;
                // The cohort id picks one ',' entry, and an id past the end falls back to entry 0
                // with an error log. For example, three entries and cohort 5 use entry 0.
                if (cohortIndex >= sq.Length)
                {
                    cohortIndex = 0;
                    Debug.LogError("Issue with install day cohort computation or quest data");
                }

                individualSubQuestInfo = sq[cohortIndex];
				
				int questIdNum = Convert.ToInt32(ql[0].Trim());

                string bi = ql[5];
                string pProgressDay = "";
                string pProgressVal = "";

                // Fields 6 and 7 are read together, so a record with more than six fields needs at
                // least eight.
                if (ql.Length > 6)
                {
                    pProgressDay = ql[6];
                    pProgressVal = ql[7];
                }

                WeeklyQuest tempQuest = new WeeklyQuest(
                        questIdNum,
                        individualSubQuestInfo,
                        Convert.ToInt64(ql[2].Trim()),
                        Convert.ToInt64(ql[3].Trim()),
                        qi,
                        bi,
                        pProgressDay,
                        pProgressVal
                    );

                // A quest id seen again is replaced by the newer record, so reloaded data
                // refreshes existing entries.
                if (!questsList.ContainsKey(questIdNum))
                {
                    questsList.Add(questIdNum, tempQuest);
                }
                else
                {
                    questsList[questIdNum] = tempQuest;
                }

                // A record is current when start <= now <= end. Records are checked in order, so
                // the last match wins, except that quest 0 is kept once it is current during the
                // beginner's quest.
                if (et >= ct && st <= ct)
                {
                    if (beginnersQuest && currentQuest != null && currentQuest.Id == 0)
                    {
                        //do Nothing
                    }
                    else
                    {
                        CurrentQuest = tempQuest;
                        // Game.CurrentQuestInfo receives the encoded form of each quest that
                        // becomes current.
                        Game.CurrentQuestInfo = CurrentQuest.GetEncodedString();
                    }
                }
            }

            // Marked dirty on every parse that reaches this branch, even if the badge maps did not
            // change, so the next SaveBadgeData writes the file.
            isDirty = true;
        }
    }

    private string GetBeginnerQuestInfo()
    {
        // This template is used when the beginner's quest is already complete, with start and end
        // filled as now and now plus 129600. Without the completion mark, the stored PlayerPrefs
        // string is returned as it is, which is empty if none was stored.
        string bq = "0:2$12|3$1|6$1,2$12|3$1|6$1,2$10|3$1|6$1:%st%:%et%:q0.png:" +
                            "Complete the tasks below and earn the Beginner's Badge!:Beginner's Quest:" +
                            "A saying in Buddhism,'It is useful to have a Beginner's Mind';";


        if (!PlayerPrefs.HasKey("BGQ_COMPLETE"))
        {
            bq = PlayerPrefs.GetString("BEGINNERS_QUEST");
        }
        else
        {
            long ct = PSUtil.GetCurrentTimestamp();
            string st = ct.ToString();
            string et = (ct + (long)129600).ToString();

            bq = bq.Replace("%st%", st);
            bq = bq.Replace("%et%", et);
        }

        return bq;
    }

    private void Update()
    {
        // The main game list is repopulated once, on the first frame that has both a current quest
        // and an MpGameList.
        if (MpGameList.instance != null 
            && currentQuest != null 
            && firstTime == false)
        {
            firstTime = true;
            MpGameList.instance.RepopulateMainList();
        }

        //check if local game file, live games loaded so that quest can properly mark active/rejected games
        if (currentQuest != null
            && Game.GameLoaded
            && ExperimentWrapper.ExpLoaded
            && !questProgressLoaded)
        {
            // The progress check runs once per load. ResetQuestProgressLoaded clears the flag when
            // new data arrives, so the check runs again for the new current quest.
            questProgressLoaded = true;
            Game.CheckAndUpdateQuestInProgress();
        }
    }

    /// <summary>
    /// Maps quest id text to the badge image file name, filled from record field 4 and persisted by
    /// SaveBadgeData.
    /// </summary>
    static Dictionary<string, string> badgeMap;
    /// <summary>
    /// Maps quest id text to a downloaded badge image as base64 PNG, persisted together with
    /// badgeMap.
    /// </summary>
    static Dictionary<string, string> badgeSpriteMap;
    /// <summary>
    /// Sprites already built this session, keyed by quest id text; this map is not saved.
    /// </summary>
    static Dictionary<string, Sprite> spriteMap;

    /// <summary>
    /// Badge atlas loaded on first need by GetSpriteForQuestId and reused afterwards.
    /// </summary>
    SpriteAtlas bagdeAtlas;

    public static Sprite GetSpriteForQuestId(int questId)
    {
        Sprite spr = null;
        //FOR BEGINNERS QUEST
        if (questId == 0)
        {
            // Quest 0 uses the "q0" frame of the badge atlas, which is loaded here on first use.
            if (instance.bagdeAtlas == null)
            {
                instance.bagdeAtlas = WarsAssetLoader.LoadAsset<SpriteAtlas>(instance.bagdeAtlas, AssetLoader.AssetTypes.ASSET_TYPE_ATLAS, "BadgeAtlas", "popupassetbundle");
            }
            spr = instance.bagdeAtlas.GetSprite("q0");
            return spr;
        }

        string id = questId.ToString();
        //First search on the Active
        if (spriteMap.ContainsKey(id))
        {
            // Lookup order is sprites built this session, then cached downloaded images, then the
            // atlas frame named in badgeMap. An id found in none of these returns null.
            spr = spriteMap[id];
        }
        //Then search on the sprite cache
        else if (badgeSpriteMap.ContainsKey(id))
        {
            // The cached bytes are decoded into a new texture; LoadImage resizes it to the image's
            // own size. Storing the sprite in spriteMap means each id is decoded once.
            byte[] b = Convert.FromBase64String(badgeSpriteMap[id]);
            Texture2D tex = new Texture2D(128, 128, TextureFormat.ARGB32, false);
            tex.LoadImage(b);
            spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            spriteMap.Add(id, spr);
        }
        //Now search on the main badgemap
        else if (badgeMap.ContainsKey(id))
        {
            try
            {
                // The atlas frame name is the badge file name without ".png". Any failure while
                // loading or looking up leaves spr null.
                string frameString = badgeMap[id].Replace(@".png", "");
                if (instance.bagdeAtlas == null)
                {
                    instance.bagdeAtlas = WarsAssetLoader.LoadAsset<SpriteAtlas>(instance.bagdeAtlas, AssetLoader.AssetTypes.ASSET_TYPE_ATLAS, "BadgeAtlas", "popupassetbundle");
                }
                spr = instance.bagdeAtlas.GetSprite(frameString);
            }
            catch (Exception e)
            {
                spr = null;
            }

            if (spr == null)
            {
                // With no atlas frame, a placeholder icon is returned and a badge download starts.
                // Each such call starts another download until BadgeDownloadHandler caches the
                // image.
                spr = WarsAssetLoader.LoadAsset<Sprite>(spr, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "PlaceholderIcon", "atlasbundlew");
                instance.DownloadBadgeForQuest(id);
            }
        }
        return spr;
    }

    public static WeeklyQuest GetQuestForId(int id)
    {
        // Returns null for an unknown id. GetQuestFromAllQuestsList does the same lookup.
        if (questsList.ContainsKey(id))
        {
            return questsList[id];
        }
        else
        {
            return null;
        }
    }

    public static string GetAllQuestIdsListTillCurrentQuest()
    {
        if (instance == null)
        {
            return "";
        }

        // Built on the first call and then reused; it is rebuilt only while it is empty. It holds
        // ids whose start time is not after Game.ServerTime, joined by "," in the map's
        // enumeration order.
        if (string.IsNullOrEmpty(instance.allQuestIdsTillCurrentQuest))
        {
            List<int> ids = new List<int>();
            foreach (var item in questsList)
            {
                if (item.Value.StartTs <= Game.ServerTime)
                {
                    ids.Add(item.Key);
                }
            }
            instance.allQuestIdsTillCurrentQuest = PSUtil.ConvertIntListToString(ids, ",");
        }

        return instance.allQuestIdsTillCurrentQuest;
    }

    public static WeeklyQuest GetQuestFromAllQuestsList(int id)
    {
        if (questsList.ContainsKey(id))
        {
            return questsList[id];
        }
        else
        {
            return null;
        }
    }

    //This function needs to be called explicitly if must be updated without game resart 
    //e.g. User is at setting window, riken his/her internet then press on fetch
    public void UpdateBundle()
    {
        // The current quest stays in place until the new data is handled.
        isBundleLoaded = false;
        FetchAndLoadQuestData();
    }

    public void ResetQuestProgressLoaded()
    {
        // Both are cleared together, so Update waits for a new current quest before running the
        // progress check again.
        currentQuest = null;
        questProgressLoaded = false;
    }

    public void DownloadBadgeForQuest(string id)
    {
        // The id must be in badgeMap and numeric: the URL uses its badge file name, and the id is
        // converted to int for the request.
        string url = Constants.Setting("QUESTS_SERVER", "http://quests.example/") + "misc_web_server/wordwars/weeklyquests/badges/" + badgeMap[id];
        JSONObject obj = new JSONObject();
        obj.AddField("badgeId", id);
        obj.AddField("type", "badge");
        ConnectionWrapper.Conn.DownloadBadgeImage(url, obj, Convert.ToInt32(id));
    }

    public void BadgeDownloadHandler(Texture2D tex, int badgeId)
    {
        if (tex == null)
        {
            return;
        }

        // Listeners get the sprite at once. The PNG bytes are cached as base64 only for an id not
        // yet cached, and isDirty makes the next SaveBadgeData persist them. spriteMap is not
        // updated here, so the next lookup decodes from the cache.
        Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        GameEvents.RaiseSuccessfullBadgeDownload(badgeId, spr);
        byte[] jpgBytes = tex.EncodeToPNG();
        if (!badgeSpriteMap.ContainsKey(badgeId + ""))
        {
            badgeSpriteMap.Add(badgeId + "", Convert.ToBase64String(jpgBytes));
            isDirty = true;
        }
    }

    /// <summary>
    /// Types 11 and 12 need power-ups unlocked, type 22 needs the alliance power-up, and types 20
    /// and 21 need the "mbc" FTUE to have been seen. Every other type counts as solvable.
    /// </summary>
    public static bool CheckIfQuestSolvable(int questType)
    {
        //Power ups quest
        if (questType == 11 || questType == 12)
        {
            if (!PowerupManager.CheckIfPowerupsUnlocked())
            {
                return false;
            }
        }

        //Antonym quest
        if (questType == 22)
        {
            if (!PowerupManager.CheckIfAlliancePowerupUnlocked())
            {
                return false;
            }
        }

        //Mini broadcast
        if (questType == 20 || questType == 21)
        {
            if (!Game.HasSeenFTUE("mbc"))
            {
                return false;
            }
        }

        return true;
    }

    public static void SetQuestCompleteEndTime()
    {
        // Nothing is saved when no quest is current.
        if(currentQuest != null)
        {
            //Set last quest completion end time for v3 of beginner's quest
            Util.SaveToSharedPrefLong("LAST_COMPLETED_QUEST_END_TIME", currentQuest.EndTs);
        }
    }

    public static void ResetSubQuestAfterReroll()
    {
        // currentQuest must be set before this call. The alternate sub-quest replaces the current
        // one, and its progress restarts at "0".
        currentQuest.LoadAlternateQuest(Game.CurrentQuestSubId);
        Game.IsAlternateQuestInUse = true;
        Game.CurrentQuestProgress = "0";
    }
}
