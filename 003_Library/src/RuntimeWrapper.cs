/*
 * Keeps runtime settings as key/value pairs in a static JSONObject and persists them to a local
 * file together with two timestamps. Loading is lazy: the first SyncToServer or GetRuntimeString
 * call reads the file and then calls Runtime.Load. SyncToServer sends a "getRuntime" request at
 * most once per 100 timestamp units unless forced. RespHandler handles replies whose action is
 * "sync" by merging the semicolon-separated "key,value" pairs into the store, saving, and calling
 * Runtime.PostSuccessfulSync.
 */
using UnityEngine;
using Library;
using System;

public class RuntimeWrapper
{

    private const string FILENAME3 = "runtime3.dat";
    private static long lastUpdate = 0;
    private static long lastSyncStart = 0;
    private static JSONObject runtimeJson = new JSONObject();
    private static bool dataLoaded = false;

    private static void Load(bool sync = true)
    {
        // The flag is set before reading, so later calls do not read the file again even when it
        // is missing or fails to parse.
        dataLoaded = true;

        string s = Util.LoadTextFromFile(FILENAME3, true);
        if (!string.IsNullOrEmpty(s))
        {
            try
            {
                JSONObject j = new JSONObject(s);
                runtimeJson = j.GetField("json");

                // TryParse writes 0 when the stored text is not a number, so a damaged timestamp
                // makes the next sync look overdue.
                long.TryParse(j.GetField("lastSyncStart").str, out lastSyncStart);
                long.TryParse(j.GetField("lastUpdate").str, out lastUpdate);
            }
            catch (Exception ex)
            {
                PSUtil.ThrowException("Exception while loading runtimes : " + ex.Message + " Local file data: " + s);
                FirebaseCrashlyticsManager.Log("Exception while loading runtimes : " + ex.Message + " Local file data: " + s);
            }
        }

        // Runs whether or not the file existed or parsed.
        Runtime.Load(true);
    }

    /// <summary>
    /// Writes the store and both timestamps as one JSON object, in the same field layout that Load
    /// reads back, with the timestamps stored as strings.
    /// </summary>
    private static void Save()
    {
        JSONObject j = new JSONObject();
        j.AddField("json", runtimeJson);
        j.AddField("lastSyncStart", lastSyncStart.ToString());
        j.AddField("lastUpdate", lastUpdate.ToString());

        Util.WriteTextToFile(FILENAME3, j.Print());
    }
    /// <summary>
    /// Only the timestamps are cleared and the stored values are kept, so the next SyncToServer
    /// passes the throttle and sends lastUpdate as 0.
    /// </summary>
    public static void Reset()
    {
        lastUpdate = 0;
        lastSyncStart = 0;
    }
    public static void SyncToServer(bool force = false)
    {
        if (!dataLoaded)
        {
            Load(false);
        }

        bool syncFlag = false;
        long currentTime = PSUtil.GetCurrentTimestamp();

        // Example: with lastSyncStart 1000, a time of 1050 gives a gap of 50 and no request, while
        // 1101 gives 101 and sends.
        if (currentTime - lastSyncStart > 100)
        {
            syncFlag = true;
        }

        if (syncFlag || force)
        {
            JSONObject d = new JSONObject();

            UserWrapper.GetUserInfo(d);

            d.AddField("lastUpdate", lastUpdate + "");
            JSONObject json = new JSONObject();
            json.AddField("d", d);
            json.AddField("a", "getRuntime");
            json.AddField("c", "runtime");

            ConnectionWrapper conn = ConnectionWrapper.Conn;
            // The time is stamped when the request starts, so the 100-unit throttle counts from
            // the send and not from the reply.
            lastSyncStart = PSUtil.GetCurrentTimestamp();
            conn.SendRequest(Constants.GAME_SERVER, json, false, null, true);
        }
    }

    public static void RespHandler(string dataStr)
    {
        JSONObject j = new JSONObject(dataStr);
        string a = j.GetField("a").str;
        bool success = j.GetField("s").b;
        if (a == "sync")
        {
            if (!success)
            {
                // A failed reply leaves lastUpdate and the stored values unchanged.
                return; 
            }

            lastUpdate = PSUtil.GetCurrentTimestamp();
            JSONObject d = j.GetField("d");
            string runtime = d.GetField("runtime").str;
            Game.ServerTime = Convert.ToInt64(d.GetField("lastSync").str);

            // Strips every backslash so the escaped nested JSON text can be parsed; a backslash
            // inside a value is removed too.
            runtime = runtime.Replace("\\", "");
            d = new JSONObject(runtime);

            runtime = d.GetField("r").str;
            // Example: "a,1;b,2;" splits into "a,1", "b,2" and an empty entry that is skipped,
            // setting a to "1" and b to "2"; for "x,1,2" only the first two parts are used, so x
            // becomes "1".
            string[] arr = runtime.Split(new char[] { ';' });
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] == "" || arr[i] == null)
                    continue;

                string[] arr2 = arr[i].Split(new char[] { ',' });

                // Existing keys are overwritten and keys absent from the reply keep their old
                // values.
                runtimeJson.SetField(arr2[0], arr2[1]);
            }

            Save();
            Runtime.PostSuccessfulSync();
        }
    }

    public static string GetRuntimeString(string key)
    {
        if (!dataLoaded)
        {
            Load(true);
        }

        if (runtimeJson.HasField(key))
        {
            return runtimeJson.GetField(key).str;
        }

        // A missing key and a key stored with an empty value both return an empty string.
        return string.Empty;
    }
}
