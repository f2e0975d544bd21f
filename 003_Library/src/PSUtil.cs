/*
 * Static helpers: random shuffles, text encodings of lists, sets and dictionaries, Unix-timestamp
 * conversions, and device and tracking id lookups. Each ConvertXToString has a matching
 * ConvertStringToX parser, using "[*]" between entries and "[:]" between key and value. The
 * platform code, advertiser id, Adjust id and internet source are cached in static fields once
 * found, so later calls skip the platform query. All random helpers draw from the single randomObj
 * instance. The numeric parsers throw on a malformed token rather than skipping it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;
using Firebase.Crashlytics;

public class PSUtil
{
    public const long SECONDS_IN_12_HOURS = 12 * 3600;
    /// <summary>GetPlatform's codes under the names ContactManager and FirebaseNotificationInitializer use.</summary>
    public const int PS_PLATFORM_ANDROID = PSConstants.PLATFORM_ANDROID;
    public static class PlatformServices { public const int IOS = PSConstants.PLATFORM_IOS; }
    /// <summary>
    /// Shared by Shuffle, ShuffleString, getRandomIntInRange and GetRandomDouble, so they all
    /// advance one sequence.
    /// </summary>
    public static System.Random randomObj = new System.Random();
    /// <summary>
    /// Has Kind Utc and backs GetCurrentTimestamp, GetCurrentTimestampInMs and ConvertToTimestamp.
    /// The other conversions build their own epoch of unspecified Kind, which ToLocalTime treats as
    /// UTC.
    /// </summary>
    public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private static int platform = -2; // -2=uninitialized, -1 = UNKNOWN,0=ANDROID,1=IOS

    /// <summary>
    /// Cache for getAdvertiserId, filled synchronously on Android or later by the iOS callback.
    /// </summary>
    private static string appAdvertiserId = "";
    /// <summary>
    /// Set only inside the iOS advertising-id callback and read by IsLimitTracking, so it stays
    /// false until that callback runs.
    /// </summary>
    private static bool isLimitEnabled = false;
    public static string adjustId = "";
    /// <summary>
    /// Cache for GetInternetSource; empty means no reachable network has been seen yet.
    /// </summary>
    private static string internetSource = "";

    /// <summary>
    /// Shuffles the list using the Durstenfeld version of the Fisher-Yates algorithm
    /// </summary>
    public static void Shuffle<T>(IList<T> list)
    {
        // Walks n down from the last index and swaps position n with a random k in 0..n inclusive,
        // so every permutation is equally likely. The list is shuffled in place, and lists of 0 or
        // 1 element are left unchanged.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = randomObj.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
    /// <summary>
    /// Runs the same swap loop on a copy of the string's UTF-16 chars and returns a new string.
    /// Null input throws.
    /// </summary>
    public static string ShuffleString(string str)
    {

        char[] charArray = str.ToCharArray();
        int n = charArray.Length;
        while (n > 1)
        {
            n--;
            int k = randomObj.Next(n + 1);
            char value = charArray[k];
            charArray[k] = charArray[n];
            charArray[n] = value;
        }
        return new string(charArray);
    }
    /// <summary>
    /// Splits on commas and applies int.Parse, so "3,7" gives {3,7}. An empty token, as in "3,,7",
    /// or a non-numeric token throws FormatException. Null or empty input gives an empty array.
    /// </summary>
    public static int[] StringToIntArray(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return new int[] { };
        }
        return str.Split(',').Select(int.Parse).ToArray();
    }

    /// <summary>
    /// Inverse of StringToIntArray: {3,7} becomes "3,7", and an empty array becomes an empty
    /// string.
    /// </summary>
    public static string IntArrayToString(int[] arr)
    {
        return string.Join(",", Array.ConvertAll<int, string>(arr, x => x.ToString()));
    }
    /// <summary>
    /// Like StringToIntArray, but the separator may be several characters long. Empty tokens still
    /// throw.
    /// </summary>
    public static List<int> ConvertStringToIntList(string str, string seperator = ",")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new List<int>();
        }

        return str.Split(new string[] { seperator }, StringSplitOptions.None).Select(int.Parse).ToList();
    }
    public static string ConvertIntListToString(List<int> list, string seperator = ",")
    {
        if (list == null || list.Count == 0)
        {
            return string.Empty;
        }

        return string.Join(seperator, list.Select(n => n.ToString()).ToArray());
    }

    /// <summary>
    /// Both this parser and ConvertFloatListToString use the current culture's number format. The
    /// separator must therefore differ from that culture's decimal mark for values to round-trip.
    /// </summary>
    public static List<float> ConvertStringToFloatList(string str, string seperator = ",")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new List<float>();
        }

        return str.Split(new string[] { seperator }, StringSplitOptions.None).Select(float.Parse).ToList();
    }
    public static string ConvertFloatListToString(List<float> list, string seperator = ",")
    {
        if (list == null || list.Count == 0)
        {
            return string.Empty;
        }

        return string.Join(seperator, list.Select(n => n.ToString()).ToArray());
    }

    /// <summary>
    /// Appends the delimiter after every item and then trims the last one, so ["a","b"] becomes
    /// "a[*]b". An empty list and a list holding one empty string both yield "", which
    /// ConvertStringToStringList turns back into an empty list.
    /// </summary>
    public static string ConvertStringListToString(List<string> list, string delimiter = "[*]")
    {
        if (list == null)
            return "";

        int count = list.Count;
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < count; i++)
        {
            sb.Append(list[i]);
            sb.Append(delimiter);
        }

        // The length check keeps an empty list from trimming below zero.
        if (sb.Length >= delimiter.Length)
            sb.Length -= delimiter.Length;

        return sb.ToString();
    }

    /// <summary>
    /// Empty tokens are kept, so "a[*][*]b" gives three items with an empty one in the middle.
    /// </summary>
    public static List<string> ConvertStringToStringList(string str, string delimiter = "[*]")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new List<string>();
        }

        return str.Split(new string[] { delimiter }, StringSplitOptions.None).ToList();
    }

    /// <summary>
    /// Output order follows the set's enumeration order.
    /// </summary>
    public static string ConvertStringHashsetToString(HashSet<string> set, string delimiter = "[*]")
    {
        if (set == null)
            return "";

        return string.Join(delimiter, set.ToArray());
    }

    /// <summary>
    /// Duplicate tokens collapse into one entry.
    /// </summary>
    public static HashSet<string> ConvertStringToStringHashset(string str, string delimiter = "[*]")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new HashSet<string>();
        }

        HashSet<string> set = new HashSet<string>();
        string[] split = str.Split(new string[] { delimiter }, StringSplitOptions.None);

        for (int i = 0; i < split.Length; ++i)
        {
            set.Add(split[i]);
        }

        return set;
    }

    public static string ConvertIntHashsetToString(HashSet<int> hset, string delimiter = "[*]")
    {
        if (hset == null)
            return "";

        return string.Join(delimiter, hset.ToArray());
    }

    /// <summary>
    /// Convert.ToInt32 throws on a non-numeric token, and duplicate numbers collapse into one.
    /// </summary>
    public static HashSet<int> ConvertStringToIntHashset(string str, string delimiter = "[*]")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new HashSet<int>();
        }

        HashSet<int> set = new HashSet<int>();
        string[] split = str.Split(new string[] { delimiter }, StringSplitOptions.None);

        for (int i = 0; i < split.Length; ++i)
        {
            set.Add(Convert.ToInt32(split[i]));
        }

        return set;
    }

    /// <summary>
    /// Each pair becomes key, keyValDelim, value, and pairs are joined with entryDelim through
    /// ConvertStringListToString. For example, {a:5,b:7} gives "a[:]5[*]b[:]7" in dictionary
    /// enumeration order.
    /// </summary>
    public static string ConvertLongValDictionaryToString(Dictionary<string, long> dict, string keyValDelim = "[:]", string entryDelim = "[*]")
    {
        if (dict == null)
            return "";

        List<string> list = new List<string>();
        foreach (KeyValuePair<string, long> k in dict)
        {
            list.Add(k.Key + keyValDelim + k.Value.ToString());
        }

        return ConvertStringListToString(list, entryDelim);
    }

    public static Dictionary<string, long> ConvertStringToLongValDictionary(string str, string keyValDelim = "[:]", string entryDelim = "[*]")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new Dictionary<string, long>();
        }

        Dictionary<string, long> dict = new Dictionary<string, long>();
        List<string> entryList = ConvertStringToStringList(str, entryDelim);
        foreach (string entry in entryList)
        {
            string pairDelim = keyValDelim;
            // With the default delimiter, an entry lacking "[:]" is split on a plain colon
            // instead, so "a:5[*]b[:]7" parses to a=5 and b=7. A custom keyValDelim gets no such
            // fallback.
            if (keyValDelim == "[:]" && !entry.Contains("[:]"))
            {
                pairDelim = ":";
            }
            // Only pair[0] and pair[1] are read. An entry with no delimiter throws
            // IndexOutOfRangeException, and any text after a second delimiter is dropped, so
            // "a:5:6" stores a=5.
            string[] pair = entry.Split(new string[] { pairDelim }, StringSplitOptions.None);
            string key = pair[0];
            long value = Convert.ToInt64(pair[1]);
            // Indexer assignment makes a repeated key keep its last value instead of throwing.
            dict[key] = value;
        }

        return dict;
    }

    /// <summary>
    /// Parses the same way as ConvertStringToLongValDictionary, but values go through
    /// Convert.ToInt32, so numbers outside the int range throw OverflowException.
    /// </summary>
    public static Dictionary<string, int> ConvertStringToIntValDictionary(string str, string keyValDelim = "[:]", string entryDelim = "[*]")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new Dictionary<string, int>();
        }

        Dictionary<string, int> dict = new Dictionary<string, int>();
        List<string> entryList = ConvertStringToStringList(str, entryDelim);
        foreach (string entry in entryList)
        {
            string pairDelim = keyValDelim;
            if (keyValDelim == "[:]" && !entry.Contains("[:]"))
            {
                pairDelim = ":";
            }
            string[] pair = entry.Split(new string[] { pairDelim }, StringSplitOptions.None);
            string key = pair[0];
            int value = Convert.ToInt32(pair[1]);
            dict[key] = value;
        }

        return dict;
    }

    public static Dictionary<string, string> ConvertStringToStringDictionary(string str, string keyValDelim = "[:]", string entryDelim = "[*]")
    {
        if (string.IsNullOrEmpty(str))
        {
            return new Dictionary<string, string>();
        }

        Dictionary<string, string> dict = new Dictionary<string, string>();
        List<string> entryList = ConvertStringToStringList(str, entryDelim);
        for (int i = 0; i < entryList.Count; ++i)
        {
            string pairDelim = keyValDelim;
            if (keyValDelim == "[:]" && !entryList[i].Contains("[:]"))
            {
                pairDelim = ":";
            }
            string[] pair = entryList[i].Split(new string[] { pairDelim }, StringSplitOptions.None);
            string key = pair[0];
            // Entries with an empty key are skipped before pair[1] is read. This also covers the
            // empty entry left by a trailing entry delimiter.
            if (string.IsNullOrEmpty(key)) continue;
            string value = pair[1];
            dict[key] = value;
        }

        return dict;
    }


    /// <summary>
    /// Generic form of ConvertLongValDictionaryToString. Keys and values are written through
    /// ToString, and a null value throws NullReferenceException.
    /// </summary>
    public static string ConvertAnyDictToString<TKey, TValue>(IDictionary<TKey, TValue> dict, string keyValDelim = "[:]", string entryDelim = "[*]")
    {
        if (dict == null)
            return "";

        List<string> list = new List<string>();
        foreach (KeyValuePair<TKey, TValue> k in dict)
        {
            list.Add(k.Key + keyValDelim + k.Value.ToString());
        }

        return ConvertStringListToString(list, entryDelim);
    }
    public static long GetCurrentTimestamp()
    {
        // Convert.ToInt64 rounds fractional seconds to the nearest whole number, so 1.6 s becomes
        // 2. ConvertToTimestamp truncates instead.
        return Convert.ToInt64(DateTime.UtcNow.Subtract(Epoch).TotalSeconds);
    }

    public static long GetCurrentTimestampInMs()
    {
        return Convert.ToInt64(DateTime.UtcNow.Subtract(Epoch).TotalMilliseconds);
    }

    public static long ConvertToTimestamp(DateTime dt)
    {
        // DateTime subtraction ignores Kind, so a local-time dt is measured as if it were UTC. The
        // cast truncates toward zero.
        TimeSpan tspan = dt - Epoch;
        return (long)tspan.TotalSeconds;
    }

    public static DateTime ConvertTimestampToDateTime(long ts)
    {
        // This epoch has unspecified Kind, which ToLocalTime treats as UTC, so the result is the
        // device-local time of the Unix timestamp.
        DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        dateTime = dateTime.AddSeconds(ts);
        DateTime localTime = dateTime.ToLocalTime();
        return localTime;
    }

    public static string StringifyInnerJson(JSONObject jObj)
    {
        string jStr = jObj.Print();
        // Backslash-escapes every double quote so the printed JSON can sit inside another JSON
        // string. DestringifyInnerJsonString undoes only this step.
        jStr = jStr.Replace(@"""", @"\""");
        return jStr;
    }

    public static string DestringifyInnerJsonString(string jString)
    {
        jString = jString.Replace(@"\""", @"""");
        return jString;
    }
    /// <summary>
    /// Maps the running platform to 0 for Android, 1 for iPhone player, 3 for Windows editor and -1
    /// otherwise. It checks on every call, while GetPlatform returns the same codes but caches
    /// them.
    /// </summary>
    public static int GetTrackingClient()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return 0;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return 1;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return 3;
        }
        return -1;
    }

    public static int GetPlatform()
    {
        // The -2 sentinel is replaced on the first call, even by -1, so later calls skip the
        // platform checks.
        if (platform == -2)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                platform = 0;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                platform = 1;
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                platform = 3;
            }
            else
            {
                platform = -1;
            }
        }
        return platform;
    }

    public static string GetTrackingClientName()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return "Android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "iOS";
        }

        return "UNKNOWN";
    }

    /// <summary>
    /// The upper bound is exclusive: (1, 4) returns 1, 2 or 3. A min greater than max throws.
    /// </summary>
    public static int getRandomIntInRange(int min, int max)
    {
        return randomObj.Next(min, max);
    }
    public static double GetRandomDouble()
    {
        return randomObj.NextDouble();
    }
    /// <summary>
    /// The platform is queried only while the cached id is empty. On Android the id comes back
    /// synchronously from a static Java method, and exceptions are logged, leaving it empty. On iOS
    /// it arrives through a callback, so a call may return empty and a later call picks up the
    /// stored value.
    /// </summary>
    public static string getAdvertiserId()
    {
        if (string.IsNullOrEmpty(appAdvertiserId))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    string className = "unitynotification.Util";
                    AndroidJavaClass javaClass = new AndroidJavaClass(className);

                    if (javaClass != null)
                    {
                        appAdvertiserId = javaClass.CallStatic<string>("getAdvertiserId");
                        Debug.Log("advertisingId " + appAdvertiserId);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.RequestAdvertisingIdentifierAsync(
                    (string advertisingId, bool trackingEnabled, string error) =>
                    {
                        Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
                        appAdvertiserId = advertisingId;
                        // isAppTrackingTransparencyEligible returns false, so this callback sets
                        // isLimitEnabled to the inverse of trackingEnabled.
                        if (isAppTrackingTransparencyEligible() && appAdvertiserId == "00000000-0000-0000-0000-000000000000")
                        {
                            isLimitEnabled = true;
                        }
                        else
                        {
                            isLimitEnabled = !trackingEnabled;
                        }
                    }
                );
            }
        }

        // The all-zero identifier is cleared to empty, so callers such as getAdvertiserOrAdjustId
        // treat it as no id.
        if (appAdvertiserId == "00000000-0000-0000-0000-000000000000")
        {
            appAdvertiserId = "";
        }
        return appAdvertiserId;
    }

    public static string getAdjustId()
    {
        // A null or empty result from Adjust is not cached, so the next call asks again.
        if (string.IsNullOrEmpty(adjustId))
        {
            adjustId = com.adjust.sdk.Adjust.getAdid();
        }
        return adjustId;
    }
    public static string getXpromoId()
    {
        string adid = "";
        // isAppTrackingTransparencyEligible returns false, so this always takes the
        // getAdvertiserOrAdjustId path.
        if (isAppTrackingTransparencyEligible())
        {
            adid = Util.GetDeviceId();
        }
        else
        {
            adid = getAdvertiserOrAdjustId();
        }

        return adid;
    }

    public static bool isAppTrackingTransparencyEligible()
    {
        return false;
    }

    /// <summary>
    /// Falls back to the Adjust id whenever no advertiser id is available. That includes the iOS
    /// case where the callback has not yet stored one.
    /// </summary>
    public static string getAdvertiserOrAdjustId()
    {
        string adid = getAdvertiserId();
        if (string.IsNullOrEmpty(adid))
        {
            adid = getAdjustId();
        }
        return adid;
    }

    /// <summary>
    /// Treats unixTime as milliseconds, keeps the result in UTC and formats hour and minute without
    /// zero padding, so 3,900,000 ms gives "1:5".
    /// </summary>
    public static string epochToDateTime(long unixTime)
    {
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(Convert.ToDouble(unixTime));
        StringBuilder sb = new StringBuilder();
        sb.Append(dateTime.Hour);
        sb.Append(":");
        sb.Append(dateTime.Minute);
        return sb.ToString();
    }

    public static string compressText(string txt)
    {
        string compress = LZStringCSharp.LZString.CompressToUTF16(txt);
        return compress;
    }

    public static string decompressText(string txt)
    {
        // Decompression errors are logged and yield null instead of throwing.
        string decompress = null;
        try
        {
            decompress = LZStringCSharp.LZString.DecompressFromUTF16(txt);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        return decompress;
    }

    /// <summary>
    /// Percent-encodes each listed character with Uri.EscapeDataString, then backslash-escapes
    /// double quotes. '%' is handled first, so the '%' signs introduced by later escapes are not
    /// encoded again. '=' appears in both lists, so the second pass finds none left.
    /// </summary>
    public static string SanitizeStringForRest(string text)
    {
        string plusTokenize = "%!&',;=#@";
        string composedTokenize = "$()*+:=/?[]\\";

        string tokenize = plusTokenize;
        foreach (char c in tokenize)
        {
            string encodedStr = Uri.EscapeDataString(c + "");
            text = text.Replace(c + "", encodedStr);
        }

        tokenize = composedTokenize;
        foreach (char c in tokenize)
        {
            string encodedStr = Uri.EscapeDataString(c + "");
            text = text.Replace(c + "", encodedStr);
        }

        text = text.Replace("\"", "\\\"");
        return text;
    }

    public static System.DateTime GetSystemDate()
    {
        return System.DateTime.Now;
    }

    public static string GetInternetSource()
    {
        // Only a reachable network sets the cache. While unreachable, the result stays empty and
        // the check repeats; once set, the value is kept even if the connection type changes.
        if (string.IsNullOrEmpty(internetSource))
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    internetSource = "wifi";
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    internetSource = "mobile";
                    break;
            }
        }
        return internetSource;
    }
    /// <summary>
    /// Collapses only runs of adjacent equal elements, so [1,1,2,2,1] gives [1,2,1]. The last
    /// element of each run is copied to write index count, then the tail is trimmed. The input is
    /// left unmodified and an array is returned.
    /// </summary>
    public static IList<T> RemoveDuplicates<T>(IList<T> dataArr)
    {
        List<T> data = dataArr.ToList();
        int j = 0;
        int count = 0;
        while (j < data.Count)
        {
            while (j < data.Count - 1 && data[j].Equals(data[j + 1]))
            {
                j++;
            }
            data[count] = data[j];
            j++;
            count++;
        }
        data.RemoveRange(count, data.Count - count);
        return data.ToArray();
    }

    /// <summary>
    /// Returns true when the list is null or has no elements.
    /// </summary>
    public static bool CheckIfListIsNullAndEmpty<T>(List<T> list)
    {
        if (list != null && list.Count > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Quadratic Bezier by repeated Lerp: with a=(0,0), b=(1,2), c=(2,0) and t=0.5, ab=(0.5,1) and
    /// bc=(1.5,1), giving (1,1). Vector2.Lerp clamps t to 0..1.
    /// </summary>
    public static Vector2 Bezier(float t, Vector2 a, Vector2 b, Vector2 c)
    {
        Vector2 ab = Vector2.Lerp(a, b, t);
        Vector2 bc = Vector2.Lerp(b, c, t);
        return Vector2.Lerp(ab, bc, t);
    }

    /// <summary>
    /// Finds 23:59:59 of today in device-local time and adds the seconds left until then to the
    /// current Unix timestamp. At local 10:00:00 it adds 50,399 seconds.
    /// </summary>
    public static long GetEODTimestamp()
    {
        long curTsInSecs = GetCurrentTimestamp();
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0);
        dateTime = dateTime.AddSeconds(curTsInSecs);
        DateTime curDateTime = dateTime.ToLocalTime();
        dateTime = curDateTime.Date;
        dateTime = dateTime.AddHours(23);
        dateTime = dateTime.AddMinutes(59);
        DateTime endOfDayDateTime = dateTime.AddSeconds(59);
        long eodTsInSecs = curTsInSecs + (long)(endOfDayDateTime - curDateTime).TotalSeconds;
        return eodTsInSecs;
    }

    /// <summary>
    /// Formats the local time as abbreviated month name, comma and four-digit year, with the month
    /// name in the current culture.
    /// </summary>
    public static string ConvertTimestampToDateString(long ts)
    {
        DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        dateTime = dateTime.AddSeconds(ts);
        DateTime localTime = dateTime.ToLocalTime();
        string dateString = localTime.ToString("MMM, yyyy");
        return dateString;
    }

    /// <summary>
    /// Width over height, so 1920x1080 gives about 1.778, and portrait screens give values below 1.
    /// </summary>
    public static float GetAspectRatio()
    {
        return (float)Screen.width / (float)Screen.height;
    }

    /// <summary>
    /// True both for a missing object and for a JSON null value.
    /// </summary>
    public static bool IsJsonObjectNull(JSONObject obj)
    {
        if (obj == null || obj.IsNull)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the first min(limit, list.Count) items into a new list. A limit of zero or less
    /// returns an empty list.
    /// </summary>
    public static IList<T> GetRange<T>(IList<T> list, int limit)
    {
        int itr = 0;
        IList<T> rangedList = new List<T>();
        if (list.Count < limit)
        {
            limit = list.Count;
        }
        while (itr < limit)
        {
            rangedList.Add(list[itr]);
            itr++;
        }

        return rangedList;
    }

    public static bool IsLimitTracking()
    {
        return isLimitEnabled;
    }

    /// <summary>
    /// Does not throw. The message is logged to the Unity console and reported to Crashlytics as a
    /// non-fatal exception, then execution continues.
    /// </summary>
    public static void ThrowException(string message)
    {
        Debug.LogException(new System.Exception(message));
        Crashlytics.LogException(new System.Exception(message));
    }

    /// <summary>
    /// Returns false when there is no sync id or fewer than syncInterval seconds have passed since
    /// lastSyncStart. With lastSyncStart 1000, interval 300 and now 1200, 200 &lt; 300, so it
    /// returns false.
    /// </summary>
    public static bool passesBasicSyncChecks(long lastSyncStart, long syncInterval)
    {
        if (string.IsNullOrEmpty(UserWrapper.SyncId))
        {
            return false;
        }

        long curTimestamp = PSUtil.GetCurrentTimestamp();
        if ((curTimestamp - lastSyncStart) < syncInterval)
        {
            return false;
        }

        return true;
    }

    public static void SetNavBarSettings()
    {
        Util.SetNavBarSettings();
    }

    public static string IosDeviceVersionWithoutPatch
    {
        get
        {
            string strVersionWithoutPatch = "";
            string strVersion = "14.5";
            string[] str = strVersion.Split('.');
            if (str.Length == 1)
                return strVersion;
            // Keeps at most the first two dot-separated parts, because the loop breaks once two
            // are appended: "14.5" stays "14.5", and "14.5.1" would become "14.5".
            int i = 0;
            while (i < str.Length)
            {
                strVersionWithoutPatch += str[i++];
                if (i > 1)
                {
                    break;
                }
                strVersionWithoutPatch += ".";
            }
            return strVersionWithoutPatch;
        }
    }
}
