/*
 * Holds quest runtime values in a static JSONObject. Load takes them from the "questRuntimes"
 * field of a quests data object, and Save writes them back into one. FetchRuntimes downloads a
 * config file and passes it to HandleFetchRuntimes. That method parses the file's "r" string into
 * key/value pairs, keeps only entries for prefix 10 or with no prefix, applies iOS "_i" overrides,
 * merges the result, and then calls QuestsWrapper.Save and UpdatePsGamesConstants. GetRuntime
 * reads a single value and returns an empty string for a missing key.
 */
using Library;
using System;
using System.Collections.Generic;

public class XPromoQuestRuntimes
{
    private static JSONObject questRuntimes = new JSONObject();
    private const string QUESTS_RUNTIME_STAGING_LINK = "https://config-host.example/misc_web_server/configs/staging/runtimes/quests/current/config.json";
    private const string QUESTS_RUNTIME_PRODUCTION_LINK = "https://config-host.example/misc_web_server/configs/prod/runtimes/quests/current/config.json";
    private static readonly string QUESTS_RUNTIME_URL = PSConstants.CONFIG_SERVER + "/staging/runtimes/quests/current/config.json";

#region public methods



    public static void Load(JSONObject questsData)
    {
        // Null data or a missing field leaves the current values as they are.
        if (!QuestsWrapper.IsJsonObjectNull(questsData))
        {
            if (questsData.HasField("questRuntimes"))
            {
                questRuntimes = questsData.GetField("questRuntimes");
                QuestsWrapper.UpdatePsGamesConstants();
            }
        }
    }

    public static void Save(ref JSONObject questsData)
    {
        questsData.AddField("questRuntimes", questRuntimes);
    }



    public static void FetchRuntimes()
    {
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        // HandleFetchRuntimes receives the downloaded text when the download completes.
        conn.downloadNormalFile(QUESTS_RUNTIME_URL, "", HandleFetchRuntimes, null);
    }

    private static void HandleFetchRuntimes(string runtimesData, string version)
    {
        JSONObject json = new JSONObject(runtimesData);
        if (!QuestsWrapper.IsJsonObjectNull(json))
        {
            if (json.HasField("r"))
            {
                string rString = json.GetField("r").str;
                if (!string.IsNullOrEmpty(rString))
                {
                    // Example: "a,1;10$b,2;7$c,3;d" gives a=1 and b=2; c is dropped because its
                    // prefix is not 10, and d is dropped because it has no value.
                    string[] runtimesString = rString.Split(';');
                    Dictionary<string, string> updatedRuntimes = new Dictionary<string, string>();
                    for (int i = 0; i < runtimesString.Length; i++)
                    {
                        string[] runtimeSplit = runtimesString[i].Split(',');
                        if (runtimeSplit.Length == 2)
                        {
                            // For a key containing '$', the text before the first '$' must be an
                            // integer or int.Parse throws; only prefix 10 is kept, stored under
                            // the text after that '$'.
                            if(runtimeSplit[0]?.IndexOf("$") != -1)
                            {
                                string[] runtimeKeySplit = runtimeSplit[0].Split('$');
                                if (int.Parse(runtimeKeySplit[0]) == 10)
                                {
                                    // A later entry with the same key replaces an earlier one.
                                    updatedRuntimes[runtimeKeySplit[1]] = runtimeSplit[1];
                                }
                            }
                            else
                            {
                                updatedRuntimes[runtimeSplit[0]] = runtimeSplit[1];
                            }
                        }
                    }

                    foreach (var item in updatedRuntimes)
                    {
                        string updatedKey = item.Key;
                        bool isIosKeyFromServer = checkIosKey(item.Key);
                        PSPlatform platform = (PSPlatform) PSUtil.GetPlatform();

                        // Example: with speed=1 and speed_i=2, iOS stores speed as 2, while other
                        // platforms store speed as 1 and drop speed_i.
                        if (platform == PSPlatform.PS_PLATFORM_IOS)
                        {
                            if (!isIosKeyFromServer && updatedRuntimes.ContainsKey(item.Key + "_i"))
                            {
                                continue;
                            }
                            
                            if (isIosKeyFromServer)
                            {
                                updatedKey = item.Key.Substring(0, item.Key.Length - 2);
                            }
                        }
                        else if(isIosKeyFromServer)
                        {
                            continue;
                        }

                        // Existing keys are overwritten and new ones are added; keys missing from
                        // the download keep their old values.
                        if (questRuntimes.HasField(updatedKey))
                        {
                            questRuntimes[updatedKey] = JSONObject.CreateStringObject(item.Value);
                        }
                        else
                        {
                            questRuntimes.AddField(updatedKey, item.Value);
                        }
                    }

                    QuestsWrapper.Save();
                    QuestsWrapper.UpdatePsGamesConstants();
                }
            }
        }
    }

    public static string GetRuntime(string key)
    {
        if (questRuntimes.HasField(key))
        {
            return questRuntimes.GetField(key).str;
        }

        return string.Empty;
    }

    private static bool checkIosKey(string key)
    {
        // A null key gives a null index, and comparing null with the length is false, so the
        // result is false. "hp_i" has its last "_i" at 2, which equals length 4 minus 2, so the
        // result is true.
        int? index = key?.LastIndexOf("_i");
        return index != -1 && index == key.Length - 2;
    }


#endregion Public Methods
}
