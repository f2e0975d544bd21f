/*
 * Keeps this device's experiments in a static map keyed by experiment name, reads and writes it in
 * a local file, and keeps it in step with the game server. syncToServer sends a 'fetch' request.
 * respHandler takes the reply and picks each experiment's variant from the server's per-user list,
 * the previous local choice or a new random draw. It then saves, raises OnExperimentsLoaded and,
 * when anything changed, pushes the user's choices back through UpdateUserObject. GetExperiment
 * and GetChosenVariant are the read side: they load the file on first use and hide experiments
 * switched off on the running platform.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ExperimentWrapper
{
    /// <summary>
    /// Interval handed to PSUtil.passesBasicSyncChecks, both for fetch throttling and for
    /// user-update throttling.
    /// </summary>
    private const int ExperimentSyncInterval = 300;
    //static field
    private static Dictionary<string, Experiment> _experimentsMap = new Dictionary<string, Experiment>(); 

    /// <summary>
    /// The server's lastUpdate from the last sync; it is sent back in every fetch and stored in the
    /// file.
    /// </summary>
    private static long _lastUpdate = 0;
    private static long _userExpUpdate = 0;
    /// <summary>
    /// When the user's choices were last pushed or acknowledged; it throttles UpdateUserObject.
    /// </summary>
    private static long _lastUserExperimentsSync = 0;
    /// <summary>
    /// SyncId of the user the last successful sync was applied for. respHandler compares it with
    /// the reply's RefId to decide whether a known experiment counts as changed.
    /// </summary>
    private static string _lastSyncedUser = "";
    /// <summary>
    /// Set when a fetch is sent. A non-forced call gives up while a sync that began less than 20
    /// timestamp units ago is still pending.
    /// </summary>
    private static long _lastSyncStart = 0;
    /// <summary>
    /// Allocation records appended by SaveExpAllocationForTracking.
    /// </summary>
    private static List<JSONObject> _expAllocations = new List<JSONObject>();

    /// <summary>
    /// Built-in experiments, one per ';'-separated entry, in the form
    /// name:version:gaDim:androidSwitch:iosSwitch:[prob,prob,...]. The bracketed weights belong to
    /// variants 0, 1, 2 in order. Their negative versions make checkAllowed ignore the switches.
    /// </summary>
    private static string hardCodedExps =     
        "content_experiment:-2:1:1:1:[0.5,0.5];" +
        "layout_experiment:-2:2:1:1:[0,0.01,0.99];" +
        "pricing_experiment:-1:3:1:1:[0.5,0.5]"
    ;

    private static string hardCodedExpsIos =
        "content_experiment:-2:1:1:1:[0.5,0.5];" +
        "layout_experiment:-2:2:1:1:[0,0.01,0.99];" +
        "pricing_experiment:-1:3:1:1:[0.5,0.5]"
    ;

    private const string Filename = "expinfoV2.dat";
    private static bool _syncInProgress = false;
    private static bool _hardCodedAllocationsDone = false;

    /// <summary>
    /// expLoaded means the map holds real data, from the file or from a sync. loadTried stops Load
    /// from re-reading a file already found empty until a sync clears it.
    /// </summary>
    private static bool expLoaded = false;
    private static bool loadTried = false;
    public delegate bool ExperimentsLoadedDelegate();
    public static ExperimentsLoadedDelegate OnExperimentsLoaded;

    private static void RaiseOnExperimentsLoaded() => OnExperimentsLoaded?.Invoke();

    /// <summary>
    /// Setting true raises OnExperimentsLoaded every time, even when it was already true;
    /// respHandler sets it after each successful sync.
    /// </summary>
    public static bool ExpLoaded
    {
        get
        {
            return expLoaded;
        }
        private set
        {
            expLoaded = value;
            if (expLoaded)
            {
                RaiseOnExperimentsLoaded();
            }
        }
    }

    private static JSONObject GetExperimentObject()
    {
        JSONObject result = new JSONObject();
        UserWrapper.GetUserInfo(result);
        return result;
    }

    /// <summary>
    /// Refuses when there is no SyncId. A non-forced call runs only when passesBasicSyncChecks
    /// approves the gap since the last start. force skips both that check and the in-progress
    /// guard. Either branch marks the sync as started before sending, and respHandler clears the
    /// mark.
    /// </summary>
    public static void syncToServer(bool force = false)
    {
        if(UserWrapper.SyncId == "")
        {
            Debug.LogError("Cannot sync to server with empty refid");
            return;
        }
        bool passed = PSUtil.passesBasicSyncChecks(_lastSyncStart, ExperimentSyncInterval);
        bool syncAllowed = passed || force;

        if (syncAllowed)
        {
            long currentTimestamp = PSUtil.GetCurrentTimestamp();
            if (!force && _syncInProgress && (PSUtil.GetCurrentTimestamp() - _lastSyncStart) < 20)
            {
                return;//Currently sync in progress
            }
            JSONObject data = GetExperimentObject();
            data.AddField("lastUpdate", _lastUpdate.ToString());
            data.AddField("userExpUpdate", _userExpUpdate.ToString());
            
            JSONObject request = new JSONObject();
            request.AddField("d", data);
            request.AddField("c", "exp");

            var conn = ConnectionWrapper.Conn;
            if (passed)
            {
                _lastSyncStart = currentTimestamp;
                _syncInProgress = true;
                request.AddField("a", "fetch");
                conn.SendRequest(Constants.GAME_SERVER, request, false, null, true);
            }
            else
            {
                if (force)
                {
                    _lastSyncStart = currentTimestamp;
                    _syncInProgress = true;
                    request.AddField("a", "fetch");
                    conn.SendRequest(Constants.GAME_SERVER, request, null, true);
                }
            }
        }
        else
        {
            Debug.Log("Not syncing experiment, synced recently and not foce sync");
        }
    }

    /// <summary>
    /// Every reply clears _syncInProgress, even a failed one, so the 20-unit guard stops holding
    /// back later fetches. 'sync' applies a fetch result, 'update' acknowledges a pushed user list,
    /// and 'no_update' changes nothing.
    /// </summary>
    public static void respHandler(string dataStr)
    {
        JSONObject resData = new JSONObject(dataStr, -2, false, false);
        string action = resData.GetField("a").str;
        bool status = resData.GetField("s").b;

        _syncInProgress = false;

        if (action == "sync")
        {
            if (!status)
            {
                return;
            }

            JSONObject data = resData.GetField("d");
            string refId = data.GetField("refid").str;

            // The reply names the user it was fetched for. A reply for another user is dropped, so
            // its variants are not applied to the current one.
            if (refId != UserWrapper.SyncId)
            {
                Debug.Log("Response received for an old request, rejecting");
                return;
            }

            // Convert.ToInt32 throws OverflowException for values beyond int range, even though
            // the field is a long.
            _lastUpdate = Convert.ToInt32(data.GetField("lastUpdate").str);
            _userExpUpdate = PSUtil.GetCurrentTimestamp();

            // Backslashes are stripped before the nested user record is parsed as JSON. The record
            // carries RefId and an 'Experiment' string of name:version:variant items.
            string userExpEncoding = data.GetField("userExp").str.Replace("\\", "");
            JSONObject userExpObj = new JSONObject(userExpEncoding, -2, false, false);
            string syncedRefId = userExpObj.GetField("RefId").str;
            JSONObject userDecodedObj = new JSONObject();
            List<JSONObject> userExpList = DecodeUserExpData(userExpObj.GetField("Experiment").str);
            for (int i = 0; i < userExpList.Count; i++)
            {
                JSONObject e = userExpList[i];
                if (e.HasField("expName") && e.HasField("version"))
                {
                    // The key is name_version, e.g. 'pricing_experiment_3'. Here the version stays
                    // as the server's text, so it matches the key built below from the parsed
                    // version only when both are written the same way, e.g. without leading zeros.
                    string key = e.GetField("expName").str + "_" + e.GetField("version").str;
                    userDecodedObj.AddField(key, Convert.ToInt32(e.GetField("chosenVariant").str));
                }
            }

            List<JSONObject> resultList = DecodeGameExpData(data.GetField("exp").str);
            bool changeDetected = false;
            for (int i = 0; i < resultList.Count; i++)
            {
                Experiment newExp = new Experiment();
                newExp.initWithExp(resultList[i]);
                string expName = newExp.ExpName;
                int version = newExp.Version;
                int gaDim = newExp.GaDim;

                bool saveAllocationForTracking = false;

                string key = expName + "_" + Convert.ToString(version);
                Experiment previous = GetExperiment(expName);
                int chosenVariant;
                // Precedence: the server's saved choice for this exact version wins. Next comes a
                // local choice for the same version. A local experiment with a negative version is
                // kept whole, replacing the server's definition. Otherwise a new random draw is
                // made. GetExperiment returns null for experiments switched off here, so those
                // reach the new draw, which itself yields 0 when newExp is off on this platform.
                if (userDecodedObj.HasField(key))
                {
                    chosenVariant = newExp.assignVariant((int)userDecodedObj.GetField(key).i);
                }
                else if (previous != null && previous.Version == version)
                {
                    chosenVariant = newExp.assignVariant(previous.getChosenVariant());
                    saveAllocationForTracking = true;
                }
                else if(previous != null && previous.Version <0)
                {
                    chosenVariant = previous.getChosenVariant();
                    newExp = previous;
                }
                else
                {
                    chosenVariant = newExp.allocateVariant();
                    saveAllocationForTracking = true;
                }

                if (saveAllocationForTracking)
                {
                    SaveExpAllocationForTracking(expName, version, chosenVariant, gaDim);
                }
                // An experiment counts as changed unless all of these hold: the user is the same
                // as at the last sync, the map already holds the experiment at this version, and
                // the server's user list has its key. Example: same user, version 3 in both, key
                // present gives no change; a missing key always counts as a change.
                bool changeDetectedUsingRefId = true;
                if (syncedRefId == _lastSyncedUser)
                {
                    if (_experimentsMap.ContainsKey(expName))
                    {
                        int oldVersion = _experimentsMap[expName].Version;
                        if (oldVersion == version)
                        {
                            changeDetectedUsingRefId = false;
                        }
                        if (!userDecodedObj.HasField(key))
                        {
                            Debug.Log("not found key " + key);
                            changeDetectedUsingRefId = true;
                        }
                    }
                }
                changeDetected |= changeDetectedUsingRefId;

                // Experiments absent from this reply keep their old map entries.
                _experimentsMap[expName] = newExp;
            }

            // A change is pushed at once with forceUpdate, which bypasses the update throttle.
            if (changeDetected)
            {
                UpdateUserObject(true);
            }
            if (changeDetected || !expLoaded)
            {
                WOTDManager.Save();
            }
            // Quest data is reloaded only when a change arrives after experiments were already
            // loaded; the first load skips it.
            if (changeDetected && expLoaded)
            {
                WeeklyQuests.instance.LoadQuestData();
                Game.CheckAndUpdateQuestInProgress();
            }
            // ExpLoaded is set after Save, so OnExperimentsLoaded handlers run with the new map
            // already written to the file.
            _lastSyncedUser = UserWrapper.SyncId;
            Save();
            ExpLoaded = true;
            loadTried = false;
            User.ExpSyncDone = true;
        }
        else if (action == "update")
        {
            _lastUserExperimentsSync = PSUtil.GetCurrentTimestamp();
            Save();
        }
        else if (action == "no_update")
        {
            return;
        }
    }

    /// <summary>
    /// Runs at most once per process. An entry is drawn and tracked only when no available
    /// experiment of the same name and version exists, so a stored choice carries over between
    /// runs. Afterwards, every map entry is tracked and the map is saved.
    /// </summary>
    static void PerformHardCodedAllocations()
    {
        if(_hardCodedAllocationsDone)
        {
            return;
        }
        _hardCodedAllocationsDone = true;
        string hardCodedEncode = hardCodedExps;
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            hardCodedEncode = hardCodedExpsIos;
        }
        List<JSONObject> resultList = DecodeGameExpData(hardCodedEncode);
        for (int i = 0; i < resultList.Count; i++)
        {
            Experiment newExp = new Experiment();
            newExp.initWithExp(resultList[i]);
            string expName = newExp.ExpName;
            int version = newExp.Version;
            int gaDim = newExp.GaDim;

            Experiment previous = GetExperiment(expName);
            if (previous == null || previous.Version != version)
            { 
                int chosenVariant = newExp.allocateVariant();
                _experimentsMap[expName] = newExp;
                SaveExpAllocationForTracking(expName, version, chosenVariant, gaDim);
            }
        }
        TrackExpAllocation();
        Save();
    }

    /// <summary>
    /// Skips when there is no SyncId. Sends every mapped experiment as name:version:variant,
    /// reading variants through getChosenVariant, so experiments switched off on this platform go
    /// out as 0.
    /// </summary>
    public static void UpdateUserObject(bool forceUpdate)
    {
        if (UserWrapper.SyncId == "" || UserWrapper.SyncId == null)
        {
            return;
        }


        bool passed = PSUtil.passesBasicSyncChecks(_lastUserExperimentsSync, ExperimentSyncInterval);
        bool syncAllowed = forceUpdate || passed;

        if (syncAllowed)
        {
            JSONObject data = GetExperimentObject();
            data.AddField("userExp", EncodeUserExpData(_experimentsMap));
            JSONObject request = new JSONObject();
            request.AddField("d", data);
            request.AddField("a", "update");
            request.AddField("c", "exp");
            // The timestamp is taken at send time, so the throttle counts from the request; the
            // 'update' reply moves it again.
            _lastUserExperimentsSync = PSUtil.GetCurrentTimestamp();

            var conn = ConnectionWrapper.Conn;
            conn.SendRequest(Constants.GAME_SERVER, request, null, true);
        }
    }

    /// <summary>
    /// Clears the sync timestamps and the loaded flag without raising OnExperimentsLoaded. The map,
    /// _lastSyncedUser, loadTried and _syncInProgress are left as they are, and the next
    /// GetExperiment calls Load again.
    /// </summary>
    public static void Reset()
    {
        _lastUpdate = 0;
        _userExpUpdate = 0;
        _lastUserExperimentsSync = 0;
        _lastSyncStart = 0;
        expLoaded = false;
    }

    /// <summary>
    /// Returns true when data is already loaded or is read from the file. An empty read sets
    /// loadTried, and after that calls return false without touching the disk until a sync resets
    /// it.
    /// </summary>
    public static bool Load()
    {
        if (expLoaded)
        {
            return true;
        }
        if(loadTried)
        {
            return false;
        }
        string rawData = Util.LoadTextFromFile(Filename, true);
        if (!String.IsNullOrEmpty(rawData))
        {
            JSONObject obj = new JSONObject(rawData, -2, false, false);
            // 'arr' holds name-to-Experiment.Encode strings, joined with the '[:]' and '[*]'
            // separators Save uses. Loading replaces the whole map.
            _experimentsMap = Deserialise(PSUtil.ConvertStringToStringDictionary(obj.GetField("arr").str, "[:]", "[*]"));
            long.TryParse(obj.GetField("lastUserExperimentsSync").str, out _lastUserExperimentsSync);
            _lastSyncedUser = obj.GetField("lastSyncedUser").str;
            long.TryParse(obj.GetField("lastUpdate").str, out _lastUpdate);
            ExpLoaded = true;
            return true;
        }
        loadTried = true;

        return false;
    }

    public static void Save()
    {
        JSONObject save = new JSONObject();
        save.AddField("arr", PSUtil.ConvertAnyDictToString(Serialise(_experimentsMap), "[:]", "[*]"));
        save.AddField("lastUpdate", _lastUpdate.ToString());
        save.AddField("userExpUpdate", _userExpUpdate.ToString());
        save.AddField("lastSyncedUser", _lastSyncedUser);
        save.AddField("lastUserExperimentsSync", _lastUserExperimentsSync.ToString());

        Util.WriteTextToFile(Filename, save.Print(false));
    }

    private static Dictionary<string, string> Serialise(Dictionary<string, Experiment> experimentsMap)
    {
        Dictionary<string, string> stringDict = new Dictionary<string, string>();

        foreach(var entry in experimentsMap)
        {
            stringDict.Add(entry.Key, entry.Value.Encode());
        }

        return stringDict;
    }

    private static Dictionary<string, Experiment> Deserialise(Dictionary<string, string> dict)
    {
        Dictionary<string, Experiment> result = new Dictionary<string, Experiment>();

        foreach (var entry in dict)
        {
            Experiment exp = Experiment.Decode(entry.Value);
            result.Add(entry.Key, exp);
        }

        return result;
    }

    /// <summary>
    /// Returns null both for an unknown name and for an experiment switched off on this platform,
    /// so callers cannot tell the two apart.
    /// </summary>
    public static Experiment GetExperiment(String expName)
    {
        if (!expLoaded)
        {
            Load();
        }
        if (_experimentsMap.ContainsKey(expName))
        {
            Experiment experiment = _experimentsMap[expName];
            if (experiment.isAvailable())
            {
                return experiment;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Only records name, version, variant and gaDim in _expAllocations; nothing is sent here.
    /// </summary>
    public static void SaveExpAllocationForTracking(string expName, int version, int chosenVariant, int gaDim)
    {
        JSONObject expAndVariant = new JSONObject();
        expAndVariant.AddField("name", expName);
        expAndVariant.AddField("version", version);
        expAndVariant.AddField("variant", chosenVariant);
        expAndVariant.AddField("gaDim", gaDim);
        _expAllocations.Add(expAndVariant);
    }

    /// <summary>
    /// Sends one counter per mapped experiment, with the same labels as allocateVariant. It reads
    /// variants through getChosenVariant, so an experiment switched off here reports 'control'.
    /// Null entries are skipped.
    /// </summary>
    public static void TrackExpAllocation()
    {
        foreach (var entry in _experimentsMap)
        {
            string expName = entry.Key;
            Experiment exp = entry.Value;
            if(exp == null)
            {
                continue;
            }
            int chosenVariant = exp.getChosenVariant();
            int version = exp.Version;
            string varName = "control";

            switch (chosenVariant)
            {
                case 0: varName = "control"; break;
                case 1: varName = "var1"; break;
                case 2: varName = "var2"; break;
                case 3: varName = "var3"; break;
                case 4: varName = "var4"; break;
                case 5: varName = "var5"; break;
                case 6: varName = "var6"; break;
                case 7: varName = "var7"; break;
                case 8: varName = "var8"; break;
                default: varName = "default"; break;
            }

            Track.TrackCounter("experiment", expName, version.ToString(), varName);
        }
    }

    /// <summary>
    /// 0, the same as control, when the experiment is unknown or switched off here.
    /// </summary>
    public static int GetChosenVariant(string expName)
    {
        Experiment exp = GetExperiment(expName);
        int result = 0;
        if(exp != null)
        {
            result = exp.getChosenVariant();
        }
        return result;
    }

    /// <summary>
    /// Splits 'name:version:variant' items on ','. Empty items, e.g. from a trailing comma, are
    /// skipped, and an item with fewer than three parts throws IndexOutOfRangeException. All three
    /// values stay strings for respHandler to convert.
    /// </summary>
    private static List<JSONObject> DecodeUserExpData(string encodedStr)
    {
        List<JSONObject> result = new List<JSONObject>();

        if(encodedStr == "" || encodedStr == null) return result;

        string[] exps = encodedStr.Split(',');
        for (int i = 0; i < exps.Length; i++)
        {
            string fields = exps[i];
            if (fields.Equals(""))
            {
                continue;
            }
            string[] eachField = fields.Split(':');
            JSONObject fieldObj = new JSONObject();
            fieldObj.AddField("expName", eachField[0]);
            fieldObj.AddField("version", eachField[1]);
            fieldObj.AddField("chosenVariant", eachField[2]);

            result.Add(fieldObj);
        }

        return result;
    }

    /// <summary>
    /// Reverse of DecodeUserExpData; e.g. two entries give
    /// 'content_experiment:-2:1,pricing_experiment:-1:0'. Returns null, not an empty string, for an
    /// empty map.
    /// </summary>
    private static string EncodeUserExpData(Dictionary<string, Experiment> obj)
    {
        string result = null;
        foreach (var entry in obj)
        {
            Experiment exp = entry.Value;
            string expVarStr = exp.ExpName + ":" + Convert.ToString(exp.Version) + ":" + Convert.ToString(exp.getChosenVariant());
            if (result == null)
            {
                result = expVarStr;
            }
            else
            {
                result = result + "," + expVarStr;
            }
        }

        return result;
    }

    /// <summary>
    /// Parses the same format as hardCodedExps. Integers use the current culture, probabilities the
    /// invariant culture, and a missing field or bracket throws.
    /// </summary>
    private static List<JSONObject> DecodeGameExpData(string encoding)
    {
        List<JSONObject> result = new List<JSONObject>();
        string[] exps = encoding.Split(';');
        for (int i = 0; i < exps.Length; i++)
        {
            string fields = exps[i];
            // Empty pieces, such as one after a trailing ';', are ignored.
            if (fields == "")
            {
                continue;
            }
            string[] eachField = fields.Split(':');
            JSONObject fieldObj = new JSONObject();
            fieldObj.AddField("expName", eachField[0]);
            fieldObj.AddField("version", Convert.ToInt32(eachField[1]));
            fieldObj.AddField("gaDim", Convert.ToInt32(eachField[2]));
            fieldObj.AddField("androidSwitch", Convert.ToInt32(eachField[3]));
            fieldObj.AddField("iosSwitch", Convert.ToInt32(eachField[4]));
            // Drops the first and last characters, the brackets: '[0,0.01,0.99]' becomes three
            // variants named 0, 1 and 2 with those weights.
            string[] probList = eachField[5].Substring(1, eachField[5].Length - 2).Split(',');
            JSONObject[] obj = new JSONObject[probList.Length];
            for (int j = 0; j < probList.Length; j++)
            {
                JSONObject probObj = new JSONObject();
                probObj.AddField("name", j);
                probObj.AddField("prob", (float)Convert.ToDouble(probList[j], CultureInfo.InvariantCulture));
                obj[j] = probObj;
            }

            fieldObj.AddField("variant", new JSONObject(obj));
            result.Add(fieldObj);
        }

        return result;
    }
}
