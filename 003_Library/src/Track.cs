/*
 * Queues analytics events as Tracking records, stores them in a local file, and uploads them to a
 * tracking server in batches. TrackCounter sanitizes the fields and stamps a timestamp, an id and
 * the build. It drops a record when the same record was queued within the last 120 time units or
 * when its JSON is too long; otherwise it appends the record to the static queue. About every ten
 * seconds FixedUpdate triggers a sync, which removes duplicates, sends up to 500 of the oldest
 * records as one '^'-separated string, and prunes the duplicate list. RespHandler removes the
 * acknowledged count from the head of the queue when the reply's trackId matches the first record.
 * Save writes origin, index, sync times and the queue as JSON, and Load restores them on Awake.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Library;
using IngameDebugConsole;

[Serializable]
public class Tracking
{
    private string rid;
    private string k;
    private string p;
    private string c;
    private string o;
    private string f;
    private string g;
    private string s;
    private string b;
    private string cc;
    private string oid;
    private string co;
    private int trackId;

    public string Rid
    {
        get { return rid; }
        set { rid = value; }
    }

    public string K
    {
        get { return k; }
        set { k = value; }
    }

    public string P
    {
        get { return p; }
        set { p = value; }
    }

    public string C
    {
        get { return c; }
        set { c = value; }
    }

    public string O
    {
        get { return o; }
        set { o = value; }
    }

    public string F
    {
        get { return f; }
        set { f = value; }
    }

    public string G
    {
        get { return g; }
        set { g = value; }
    }

    public string S
    {
        get { return s; }
        set { s = value; }
    }

    public string B
    {
        get { return b; }
        set { b = value; }
    }

    public string Cc
    {
        get { return cc; }
        set { cc = value; }
    }

    public string Oid
    {
        get { return oid; }
        set { oid = value; }
    }

    public string Co
    {
        get { return co; }
        set { co = value; }
    }

    public int TrackId
    {
        get { return trackId; }
        set { trackId = value; }
    }

    public Tracking() { }

    /// <summary>
    /// Reads only ten fields, so rid and b stay null and trackId stays 0 on a record rebuilt this
    /// way.
    /// </summary>
    public Tracking(JSONObject j)
    {
        this.k = j.GetField("k").str;
        this.p = j.GetField("p").str;
        this.c = j.GetField("c").str;
        this.o = j.GetField("o").str;
        this.f = j.GetField("f").str;
        this.g = j.GetField("g").str;
        this.s = j.GetField("s").str;
        this.co = j.GetField("co").str;
        this.oid = j.GetField("oid").str;
        this.cc = j.GetField("cc").str;
    }

    /// <summary>
    /// trackId is not included, so two records that differ only in trackId print the same; the
    /// duplicate checks rely on this.
    /// </summary>
    public JSONObject GetJsonObj()
    {
        JSONObject tempJson = new JSONObject();
        tempJson.AddField("k", this.k);
        tempJson.AddField("p", this.p);
        tempJson.AddField("c", this.c);
        tempJson.AddField("o", this.o);
        tempJson.AddField("f", this.f);
        tempJson.AddField("g", this.g);
        tempJson.AddField("s", this.s);
        tempJson.AddField("co", this.co);
        tempJson.AddField("oid", this.oid);
        tempJson.AddField("cc", this.cc);
        tempJson.AddField("b", this.b);
        tempJson.AddField("rid", this.rid);
        return tempJson;
    }

    /// <summary>
    /// Joins thirteen fields with ':' in a fixed order that the string constructor reads back by
    /// position. Null fields add nothing and come back as empty strings. The fields that
    /// TrackCounter sanitizes cannot contain ':', which keeps the positions aligned.
    /// </summary>
    public string GetCompressedString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(rid);
        sb.Append(':');
        sb.Append(k);
        sb.Append(':');
        sb.Append(p);
        sb.Append(':');
        sb.Append(c);
        sb.Append(':');
        sb.Append(o);
        sb.Append(':');
        sb.Append(f);
        sb.Append(':');
        sb.Append(g);
        sb.Append(':');
        sb.Append(s);
        sb.Append(':');
        sb.Append(b);
        sb.Append(':');
        sb.Append(cc);
        sb.Append(':');
        sb.Append(oid);
        sb.Append(':');
        sb.Append(co);
        sb.Append(':');
        sb.Append(trackId);
        return sb.ToString();
    }

    public Tracking(string compressedString)
    {
        // A string with fewer than thirteen parts, or a non-numeric last part, throws here; during
        // Load that lands in its catch, which deletes the file.
        string[] ruptiData = compressedString.Split(':');
        this.rid = ruptiData[0];
        this.k = ruptiData[1];
        this.p = ruptiData[2];
        this.c = ruptiData[3];
        this.o = ruptiData[4];
        this.f = ruptiData[5];
        this.g = ruptiData[6];
        this.s = ruptiData[7];
        this.b = ruptiData[8];
        this.cc = ruptiData[9];
        this.oid = ruptiData[10];
        this.co = ruptiData[11];
        this.trackId = Convert.ToInt32(ruptiData[12]);
    }
}

public class Track : MonoBehaviour
{
    #region config
    private const string S3_UPLOAD_FILE_PREFIX = "track";
    private const string FILENAME = "track2.dat";
    /// <summary>
    /// Unity's integer Random.Range excludes the upper bound, so a generated origin falls between 1
    /// and 99998.
    /// </summary>
    private const int TRACK_ORIGIN_MAX = 99999;
    /// <summary>
    /// Track ids wrap within 0 to 9999.
    /// </summary>
    private const int TRACK_MOD_VALUE = 10000;
    /// <summary>
    /// A record whose printed JSON is 600 characters or more is rejected.
    /// </summary>
    private const int MAX_TRACKING_LENGTH = 600;
    /// <summary>
    /// Upper limit on the number of records sent in one request.
    /// </summary>
    private const int MAX_TRACKING_ONE_SHOT = 500;
    /// <summary>
    /// Upper limit on the number of stored records rebuilt on load; the newest are kept.
    /// </summary>
    private const int MAX_TRACKING_COUNT_LOAD = 5000;
    public const char TRACK_FIELD_SEPERATOR = ':';
    // Field values the tracking calls share.
    public const string BLANK = "", TRACK_DIALOG = "dialog", VIEW = "view", PLAY = "play", CLICK = "click", SOCIAL_QUEST = "social_quest";
    /// <summary>
    /// Ends each record in the upload string.
    /// </summary>
    private const char TRACKING_SEPERATOR = '^';
    #endregion
    private static int trackClient = -1;

    /// <summary>
    /// 0 means the build number has not been read yet; TrackCounter fills it on first use.
    /// </summary>
    private static int versionCode = 0;
    private static int origin = 0;
    private static int trackingIndex = 0;

    private static long localLastSync = 0;
    /// <summary>
    /// Set from the tracking server's reply and used by the sync throttle.
    /// </summary>
    private static long lastSync = 0;
    /// <summary>
    /// Kept only in memory and stamped when a batch is sent.
    /// </summary>
    static long lastSyncStart = 0;

    /// <summary>
    /// The upload queue, oldest first; acknowledged records are removed from the front.
    /// </summary>
    static List<Tracking> trackingData = new List<Tracking>();
    /// <summary>
    /// Seconds accumulated since the last sync trigger.
    /// </summary>
    private float timeCheck = 0.0f;

    public static Track instance = null;

    /// <summary>
    /// Printed JSON of recently queued records, used to reject duplicates and pruned once entries
    /// are older than 120 units.
    /// </summary>
    static List<string> scheduledTracking = new List<string>();
    /// <summary>
    /// Holds records created while the queue is null; Load moves them into the queue.
    /// </summary>
    static List<Tracking> tempTracking = new List<Tracking>();
    /// <summary>
    /// Reused for every batch and cleared before each send.
    /// </summary>
    static System.Text.StringBuilder sendPendingTrackingStringBuilder = new System.Text.StringBuilder();

    /// <summary>
    /// The on-disk shape; the queue is kept as one string of compressed records joined by "[*]".
    /// </summary>
    private class TrackingJsonObject
    {
        [JsonProperty("origin")]
        public int Origin;

        [JsonProperty("lastSync")]
        public long LastSync;

        [JsonProperty("localLastSync")]
        public long LocalLastSync;

        [JsonProperty("trackingIndex")]
        public int TrackingIndex;

        [JsonProperty("data")]
        private string _dataString;

        [JsonIgnore]
        public List<Tracking> TrackingList
        {
            get
            {
                List<string> baseString = PSUtil.ConvertStringToStringList(this._dataString, "[*]");

                if (baseString.Count > MAX_TRACKING_COUNT_LOAD)
                {
                    // Example: 5200 stored records give GetRange(200, 5000), which drops the
                    // oldest 200.
                    baseString = baseString.GetRange(baseString.Count - MAX_TRACKING_COUNT_LOAD, MAX_TRACKING_COUNT_LOAD);
                }

                List<Tracking> returnList = new List<Tracking>();

                foreach (string t in baseString)
                {
                    returnList.Add(new Tracking(t));
                }

                return returnList;
            }
            set
            {
                List<string> baseString = new List<string>();

                for (int i = 0; i < value.Count; i++)
                {
                    baseString.Add(value[i].GetCompressedString());
                }

                this._dataString = PSUtil.ConvertStringListToString(baseString, "[*]");
            }
        }

        /// <summary>
        /// The queue is copied into the string form when the object is built, so it reflects the
        /// static queue at that moment.
        /// </summary>
        public TrackingJsonObject(int origin, int trackingIndex, long lastSync, long localLastSync)
        {
            this.Origin = origin;
            this.TrackingIndex = trackingIndex;
            this.LastSync = lastSync;
            this.LocalLastSync = localLastSync;
            this.TrackingList = trackingData;
        }
    }

    void Awake()
    {
        // The object survives scene loads, and the saved data is loaded before the instance
        // becomes reachable.
        DontDestroyOnLoad(this);
        Load();
        instance = this;
    }

    void Start()
    {
    }

    public void FixedUpdate()
    {
        // Adds elapsed time each physics step and fires the sync once more than ten seconds have
        // built up, then starts counting again from zero.
        this.timeCheck = this.timeCheck + Time.deltaTime;
        if (this.timeCheck > 10.0f)
        {
            this.timeCheck = 0;
            this.TriggerNormalSync();
        }
    }

    public void Load()
    {
        string s = Util.LoadTextFromFile(FILENAME, true);
        if (!string.IsNullOrEmpty(s))
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject(s) as JObject;
                bool noOrigin = false;
                // A file without an origin gets a fresh random origin; otherwise the stored one is
                // used below.
                if (!obj.TryGetValue("origin", out JToken originToken))
                {
                    noOrigin = true;
                    origin = UnityEngine.Random.Range(1, TRACK_ORIGIN_MAX);
                }
                TrackingJsonObject tracking = obj.ToObject<TrackingJsonObject>();
                lastSync = tracking.LastSync;
                localLastSync = tracking.LocalLastSync;
                trackingIndex = tracking.TrackingIndex;
                // Appends the loaded records after any already in memory.
                trackingData.AddRange(tracking.TrackingList);
                if (!noOrigin)
                {
                    origin = tracking.Origin;
                }
            }
            catch (Exception e)
            {
                // On any parse failure, the raw text, the message and the stack trace are
                // uploaded, an event is fired and the file is deleted. Values set before the
                // failure stay in effect.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(s);
                sb.Append("||");
                sb.Append(e.Message);
                sb.Append("||");
                sb.Append(e.StackTrace);
                sb.Append("||");
                
                FirebaseCrashlyticsManager.LogException(e);
                S3Uploader.UploadUserLocalFileToS3(S3_UPLOAD_FILE_PREFIX , sb.ToString());

                FirebaseEvents.FireFirebaseEvent("track_load_error");
                FirebaseCrashlyticsManager.Log("Tracking Load Exception for Rid : " + UserWrapper.SyncId + " is : " + e.Message + " And Data from local File is: " + s);
                Util.DeleteTextFile(FILENAME, true);
            }
        }
        else
        {
            // With no file, a new random origin is chosen.
            origin = UnityEngine.Random.Range(1, TRACK_ORIGIN_MAX);
        }
        // Records queued while the queue was null are added after the loaded ones on both paths.
        foreach (Tracking t in tempTracking)
        {
            trackingData.Add(t);
        }
        tempTracking.Clear();
    }

    public static int GetNextTrackingIndex()
    {
        // The increment comes first, so starting from 0 the first id is 1, and 9999 wraps to 0.
        trackingIndex++;
        trackingIndex %= TRACK_MOD_VALUE;
        return trackingIndex;
    }

    public void Save()
    {
        TrackingJsonObject tracking = new TrackingJsonObject(origin, trackingIndex, lastSync, localLastSync);
        string jsonString = JsonConvert.SerializeObject(tracking);
        Util.WriteTextToFile(FILENAME, jsonString);
    }

    public void TriggerNormalSync()
    {
        // Sends first and then prunes the duplicate list.
        SyncPendingTracking();
        ClearOldScheduledTracking();
    }

    /// <summary>
    /// Keeps the first record for each distinct printed JSON. Because trackId is not printed,
    /// records with the same fields and timestamp collapse into one even when their ids differ.
    /// </summary>
    private static void CleanupTrackingData()
    {
        HashSet<string> scheduledTrackingHashSet = new HashSet<string>();
        List<Tracking> newTrackingData = new List<Tracking>();
        for (int i = 0; i < trackingData.Count; i++)
        {
            Tracking t = trackingData[i];
            string tracking = t.GetJsonObj().Print();
            if (scheduledTrackingHashSet.Contains(tracking))
            {
                continue;
            }
            scheduledTrackingHashSet.Add(tracking);
            newTrackingData.Add(t);
        }

        trackingData = new List<Tracking>(newTrackingData);
    }

    public static void SyncPendingTracking(bool fromServerAck = false, bool force = false)
    {
        // Without a tracking id nothing is sent and the queue is kept for later.
        if (UserWrapper.TrackingId == "")
        {
            return;
        }

        ConnectionWrapper conn = ConnectionWrapper.Conn;
        if (conn == null) return;

        CleanupTrackingData();

        long currentTime = PSUtil.GetCurrentTimestamp();
        // Example: at 1000, with lastSync 980 and lastSyncStart 995, the first part is true but
        // 1000 - 995 is not over 10, so there is no normal sync. The localLastSync > currentTime
        // check also triggers when the clock has gone back.
        bool normalSyncFlag = (currentTime - lastSync > 10
                               || currentTime - localLastSync > 10
                               || localLastSync > currentTime)
                              && currentTime - lastSyncStart > 10;

        // A server ack or force skips the throttle but not the empty-queue check.
        if (trackingData.Count > 0 && (normalSyncFlag || fromServerAck || force))
        {
            lastSyncStart = currentTime;
            int count = trackingData.Count;
            sendPendingTrackingStringBuilder.Clear();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int i = 0;
            // After the loop, i holds the number of records put into this batch.
            for (; i < MAX_TRACKING_ONE_SHOT && i < count; i++)
            {
                Tracking tt = trackingData[i];

                string rid = tt.Rid;
                // A record with an empty rid is sent with the current tracking id; the stored
                // record is not changed.
                if (rid == "")
                {
                    rid = UserWrapper.TrackingId;
                }

                // Uses the same field order as GetCompressedString without trackId, and each
                // record ends with ':' followed by '^'.
                sb.Clear();
                sb.Append(rid);
                sb.Append(':');
                sb.Append(tt.K);
                sb.Append(':');
                sb.Append(tt.P);
                sb.Append(':');
                sb.Append(tt.C);
                sb.Append(':');
                sb.Append(tt.O);
                sb.Append(':');
                sb.Append(tt.F);
                sb.Append(':');
                sb.Append(tt.G);
                sb.Append(':');
                sb.Append(tt.S);
                sb.Append(':');
                sb.Append(tt.B);
                sb.Append(':');
                sb.Append(tt.Cc);
                sb.Append(':');
                sb.Append(tt.Oid);
                sb.Append(':');
                sb.Append(tt.Co);
                sb.Append(':');

                sb.Append(TRACKING_SEPERATOR);
                sendPendingTrackingStringBuilder.Append(sb);
            }

            // Any character other than letters, digits, '_', ':', '^' and '.' becomes '-', which
            // also covers rid and b, the two fields TrackCounter leaves unsanitized.
            string trackData = SanitizeTrackingData(sendPendingTrackingStringBuilder.ToString());

            JSONObject d = new JSONObject();
            d.AddField("rid", UserWrapper.TrackingId);
            d.AddField("gps", UserWrapper.PsId);
            d.AddField("gid", "10");
            d.AddField("cli", PSUtil.GetTrackingClient().ToString());
            d.AddField("ori", origin.ToString());
            // The build and tid come from the head record; RespHandler matches the returned
            // trackId against the head before removing anything.
            d.AddField("b", trackingData[0].B);
            d.AddField("tr", trackData);
            d.AddField("tid", trackingData[0].TrackId.ToString());
            JSONObject json = new JSONObject();
            json.AddField("d", d);
            json.AddField("c", S3_UPLOAD_FILE_PREFIX);
            json.AddField("a", "sync");
            conn.SendRequest(PSConstants.TRACKING_SERVER, json, false, null, false);
            // Buckets the sent count for the analytics event, for example 37 becomes 50, 120
            // becomes 150, 420 becomes 450, and 500 stays 500.
            if (i < 100)
            {
                i = 50;
            }
            else if (i < 200)
            {
                i = 150;
            }
            else if (i < 300)
            {
                i = 250;
            }
            else if (i < 400)
            {
                i = 350;
            }
            else if (i < MAX_TRACKING_ONE_SHOT)
            {
                i = 450;
            }
            else
            {
                i = MAX_TRACKING_ONE_SHOT;
            }

            FirebaseEvents.FireFirebaseEvent("track_sync_start", false, "count", i.ToString());
        }
    }

    public static void RespHandler(string dataStr)
    {
        JSONObject j = new JSONObject(dataStr);
        string a = j.GetField("a").str;
        string c = j.GetField("c").str;
        bool success = j.GetField("s").b;
        // Only replies with component "track" and action "sync" are handled; others are ignored.
        if (c == S3_UPLOAD_FILE_PREFIX && a == "sync")
        {
            try
            {
                JSONObject d = j.GetField("d");
                lastSync = Convert.ToInt64(d.GetField("lastSync").str);
                int trackId = Convert.ToInt32(d.GetField("trackId").str);
                int trackingCountSaved = 0;
                // A failed reply removes one record from the head, provided the trackId matches.
                if (!success)
                {
                    trackingCountSaved = 1;
                }
                else
                {
                    trackingCountSaved = Convert.ToInt32(d.GetField("savedCount").str);
                }

                // When the head's trackId differs from the reply, nothing is removed. A savedCount
                // larger than the queue makes RemoveRange throw, which lands in the catch below.
                if (trackingData.Count > 0 && trackId == trackingData[0].TrackId)
                {
                    trackingData.RemoveRange(0, trackingCountSaved);
                }

                if (!success || trackingCountSaved == 0)
                {
                    FirebaseEvents.FireFirebaseEvent("track_sync_failure", false, "response", d.ToString());
                }
                else
                {
                    FirebaseEvents.FireFirebaseEvent("track_sync_success", false, "response", d.ToString());
                }
            }
            catch (Exception e)
            {
                PSUtil.ThrowException("Track Sync faliure, Msg: " + e.Message);
                string response = j.GetField("d").ToString();
                PSUtil.ThrowException("Track Sync faliure, response: " + response);
                FirebaseEvents.FireFirebaseEvent("track_sync_failure", false, "response", response);
            }
        }
    }

    public static string SanitizeTrackingField(string f)
    {
        // Null or empty input gives an empty string; otherwise each character outside letters,
        // digits, '_' and '.' becomes '-', so "Level 2!" becomes "Level-2-".
        if (string.IsNullOrEmpty(f))
            return string.Empty;
        return System.Text.RegularExpressions.Regex.Replace(f, "[^a-zA-Z0-9_.]", "-");
    }
    public static string SanitizeTrackingData(string f)
    {
        // Same rule as above, but ':' and '^' are kept because they separate fields and records in
        // the upload string.
        return System.Text.RegularExpressions.Regex.Replace(f, "[^a-zA-Z0-9_:^.]", "-");
    }

    public static void TrackCounter(string k = "", string p = "", string c = "", string o = "", string f = "", string g = "", string s = "", string co = "", string oppId = "")
    {
        if(DebugConsoleSpawner.ShouldSpawnConsole)
        {
            string collectedParams = "k:"+k+" p:"+p+" c:"+c+" o:"+o+" f:"+f+" g:"+g+" s: "+s+" co:"+co+" oppId:"+oppId;
            DebugLogManager.OnReceiveLog?.Invoke(collectedParams, " ", DebugLogType.KeyPress);
        }

        if (trackingData == null && instance != null)
        {
            instance.Load();
        }

        // The id is used up even when the record is rejected further down.
        int trackId = GetNextTrackingIndex();

        if (versionCode == 0)
        {
            versionCode = Util.GetVersionCode();
        }
        Tracking t = new Tracking();
        t.K = SanitizeTrackingField(k);
        t.P = SanitizeTrackingField(p);
        t.C = SanitizeTrackingField(c);
        t.O = SanitizeTrackingField(o);
        t.F = SanitizeTrackingField(f);
        t.G = SanitizeTrackingField(g);
        t.S = SanitizeTrackingField(s);
        t.Co = SanitizeTrackingField(co);
        t.Oid = SanitizeTrackingField(oppId);
        // This timestamp is what ClearOldScheduledTracking later ages against 120 units.
        t.Cc = PSUtil.GetCurrentTimestamp().ToString();
        t.Rid = UserWrapper.TrackingId;
        t.B = versionCode.ToString();
        t.TrackId = trackId;
        string tracking = t.GetJsonObj().Print();
        if (string.IsNullOrEmpty(tracking))
            return; 
        // A record counts as a duplicate when its printed JSON, including the timestamp, is
        // already in the scheduled list.
        if (CheckIfTrackingScheduled(t))
        {
            Debug.LogError("not sending duplicate tracking: " + t.GetJsonObj().Print());
            return;
        }

        // Accepted records go both to the queue and to the duplicate list.
        if (tracking.Length < MAX_TRACKING_LENGTH)
        {
            if (trackingData != null)
            {
                trackingData.Add(t);
            }
            else
            {
                tempTracking.Add(t);
            }
            scheduledTracking.Add(tracking);
            FirebaseCrashlyticsManager.Log(tracking);
        }
        else
        {
            Debug.LogWarning("Tracking rejected coz it's too long");
        }
    }

    /// <summary>The fields after the fifth given as a list; missing ones are blank.</summary>
    public static void TrackCounter(string k, string p, string c, string o, string f, params object[] rest)
    {
        // Maps rest[0] to rest[3] onto g, s, co and oppId through ToString; entries past the
        // fourth are ignored. Example: a single extra argument 5 sets g to "5".
        string At(int i) => rest != null && i < rest.Length && rest[i] != null ? rest[i].ToString() : "";
        TrackCounter(k, p, c, o, f, At(0), At(1), At(2), At(3));
    }

    public static void TrackCounterSampled(string k, string p, string c, string o, string f, string g, string s, string co, string oppId)
    {
        // Integer Random.Range(0, 100) yields 0 to 99, and only 1 passes, so about one call in a
        // hundred is recorded.
        int value = UnityEngine.Random.Range(0, 100);

        if (value == 1)
        {
            TrackCounter(k, p, c, o, f, g, s, co, oppId);
        }
    }

    public static void TrackDialog(string o, string f, string g = "", string s = "", string co = "", string oppId = "")
    {
        // Fixes k to "dialog" and leaves p and c blank.
        TrackCounter("dialog", "", "", o, f, g, s, co, oppId);
    }

    public static bool CheckIfTrackingScheduled(Tracking t)
    {
        if (scheduledTracking.Contains(t.GetJsonObj().Print()))
        {
            return true;
        }
        return false;
    }

    public static void ClearOldScheduledTracking()
    {
        long current_time = PSUtil.GetCurrentTimestamp();
        // Example: at time 1000 the border is 880, so an entry stamped 879 is removed and one
        // stamped 880 is kept.
        long border_time = current_time - 120;
        List<string> toRemove = new List<string>();
        for (int i = 0, length = scheduledTracking.Count; i < length; i++)
        {
            // Each entry is rebuilt as a Tracking object only to read its timestamp.
            Tracking t = new Tracking(new JSONObject(scheduledTracking[i]));
            long time = Convert.ToInt64(t.Cc);
            if (time < border_time)
            {
                toRemove.Add(scheduledTracking[i]);
            }
        }
        foreach (string s in toRemove)
        {
            scheduledTracking.Remove(s);
        }
    }

    public void SendTracking(string trackData)
    {
        // Splits on "[*]" into up to seven positional fields; parts past the seventh are ignored.
        // Example: "view[*]shop" gives k "view" and p "shop", with the rest blank.
        string[] dataArray = trackData.Split(new string[] { "[*]" }, StringSplitOptions.None);
        if (string.IsNullOrEmpty(dataArray[0]))
            return;

        string k = "";
        string p = "";
        string c = "";
        string o = "";
        string f = "";
        string g = "";
        string s = "";

        k = dataArray[0];
        if (dataArray.Length > 1)
            p = dataArray[1];
        if (dataArray.Length > 2)
            c = dataArray[2];
        if (dataArray.Length > 3)
            o = dataArray[3];
        if (dataArray.Length > 4)
            f = dataArray[4];
        if (dataArray.Length > 5)
            g = dataArray[5];
        if (dataArray.Length > 6)
            s = dataArray[6];

        TrackCounter(k, p, c, o, f, g, s);
    }

    public static void SendUpdateToDauMapping()
    {
        // Nothing is sent without a PsId.
        if (string.IsNullOrEmpty(UserWrapper.PsId))
        {
            return;
        }

        int platform = PSUtil.GetTrackingClient();

        JSONObject d = new JSONObject();
        d.AddField("ps_id", UserWrapper.PsId);
        d.AddField("tracking_id", UserWrapper.TrackingId);
        d.AddField("gpsid", UserWrapper.Gpsid);
        d.AddField("sync_id", UserWrapper.SyncId);
        d.AddField("xpromo_id", UserWrapper.XpromoId);
        d.AddField("adid", UserWrapper.AdjustDeviceId);
        // The advertiser id is sent as adv_id on Android and as idfa on iOS, and is left out on
        // any other platform.
        if (platform == (int)PSPlatform.PS_PLATFORM_ANDROID)
            d.AddField("adv_id", UserWrapper.AdvertiserId);
        else if (platform == (int)PSPlatform.PS_PLATFORM_IOS)
            d.AddField("idfa", UserWrapper.AdvertiserId);
        d.AddField("device_id", UserWrapper.DeviceId);

        d.AddField("fbbid", UserWrapper.Fbbid);
        d.AddField("appleid", UserWrapper.AppleId);
        d.AddField("googleid", UserWrapper.GoogleId);

        d.AddField("firebase_app_ins_id", UserWrapper.FirebaseAppInstanceId);

        JSONObject json = new JSONObject();
        json.AddField("d", d);
        json.AddField("c", "dau_mapping");
        json.AddField("a", "sync");

        ConnectionWrapper conn = ConnectionWrapper.Conn;
        // The pipeline server address comes from the settings, falling back to a built-in default.
        conn.SendRequest(Constants.Setting("PIPELINE_SERVER", "https://pipeline-host.example:13000/pipeline"), json, null, true);
    }
}
