using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Events;
using UnityEngine.UI;
using Newtonsoft.Json;
using com.adjust.sdk;
using commonInfra.Unity;

using TMPro;
using System.Threading.Tasks;
using System.Globalization;

using System.Security.Cryptography;
public class Util : PSUtil
{
    private const int TAG = Logger.TAG_IN_GAME_NOTIF;

    /// <summary>True when the theme now in force differs from the one a view was set up with.</summary>
    public static bool PrimeIsThemeDirty(WELREREN.WELRERENThemes themeInUse)
    {
        return WELRERENThemeEngine.currentTheme.Theme != themeInUse;
    }

	private static AndroidJavaClass utilJavaClass = null;
    static int curScreen = 0;
    static int versionCode = 0;

    public static bool shouldInitializeNotifications = true;
    public static bool sameAdwallSession = false;

    public static int CurScreen
    {
        get { return curScreen; }
        set { curScreen = value; }
    }

    static string persistentDataPath = "";

    //send partner query parameters :- tracking id, gid = game Id, client, build
    public static void fireAdjustEvent(string adjustEventString, string eventName = null, AdjustEvent adjustEvent = null)
    {
        if (adjustEvent == null)
        {
            adjustEvent = new AdjustEvent(adjustEventString);
        }

        adjustEvent.addPartnerParameter("refid", UserWrapper.TrackingId);
        adjustEvent.addPartnerParameter("gid", "10");           // constant across wordwars for all platforms
        adjustEvent.addPartnerParameter("cli", (GetTrackingClient()).ToString());
        adjustEvent.addPartnerParameter("b", (GetVersionCode()).ToString());
        if(eventName != null)
            adjustEvent.addPartnerParameter("eventName", eventName);

        Debug.LogWarning("Adjust Event: " + adjustEventString + " - " + eventName);

        Adjust.trackEvent(adjustEvent);
    }

    public static int getCurrentVersionCode()
    {
        float versionCodeTmp = float.Parse(Application.version);
        int versionCodeInt = (int)Math.Round(versionCodeTmp * 1000);
        versionCodeInt %= 1000;
        return versionCodeInt;
    }

    public static void OpenGameUrlAdwall(string gameId)
    {
        int platform = PSUtil.GetPlatform();
        int gameIdInt = Convert.ToInt32(gameId);
        if (ProfileV2CrossPromo.IsGameInstalled(gameIdInt))
        {
            if (platform == PSConstants.PLATFORM_ANDROID)
            {
                OpenGame(QuestsWrapper.PSGAMES[gameIdInt][0]);
            }
            else if (platform == PSConstants.PLATFORM_IOS)
            {
                OpenGame(QuestsWrapper.PSGAMES[gameIdInt][1]);
            }
        }
        else
        {
            XpromoUtil.RedirectToStore(Convert.ToInt32(gameId), PSConstants.SKADNETWORK_CAMPAIGNS.ADWALL);
        }
    }

    public static bool IsAdWallOffCooldown()
    {
        // No Ad views - Ad wall is in Initial Cooldown
        if ((LocalSessionDataManager.AdWallLastSeenAt < 1) && !(Game.GetUserInstallDayCohort() < Runtime.AdwallInitialCooldown))
        {
            return true;
        }

        // Last Ad was shown before the recurring cooldown
        if ((LocalSessionDataManager.AdWallLastSeenAt >= 1) && (LocalSessionDataManager.AdWallLastSeenAt + (Runtime.AdwallRecurringCooldown * Constants.DAY_CONSTANT) < PSUtil.GetCurrentTimestamp()))
        {
            return true;
        }

        return false;
    }

    public static Dictionary<string, ResponseTimeTraining.PlayerLevel> ConvertStringToResponeTimePlayerLevelDictionary(string str,
        string keyValDelim = ":", string entryDelim = Constants.ARRAY_DELIMITER_CONFIG)
    {
        Dictionary<string, ResponseTimeTraining.PlayerLevel> result;
        if (String.IsNullOrEmpty(str))
        {
            return new Dictionary<string, ResponseTimeTraining.PlayerLevel>();
        }
        else
        {
            result = new Dictionary<string, ResponseTimeTraining.PlayerLevel>();
            List<string> keyValPairList = PSUtil.ConvertStringToStringList(str, entryDelim);

            string key;
            ResponseTimeTraining.PlayerLevel val;
            for (int i = 0; i < keyValPairList.Count; i++)
            {
                key = (keyValPairList[i].Split(new string[] { keyValDelim }, StringSplitOptions.None))[0];
                val = (ResponseTimeTraining.PlayerLevel)Enum.Parse(typeof(ResponseTimeTraining.PlayerLevel),
                    (keyValPairList[i].Split(new string[] { keyValDelim }, StringSplitOptions.None))[1]);

                result[key] = val;
            }

            return result;
        }
    }

    public static string GetDeviceId()
    {
        string advertisingId = "";
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");

            advertisingId = secure.CallStatic<string>("getString", contentResolver, "android_id");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }

        return advertisingId;
    }

    public static void SyncExistingTrackings()
    {
        String clsName = "library.Track";
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                AndroidJavaClass javaCls = new AndroidJavaClass(clsName);
                if (javaCls != null)
                {
                    javaCls.CallStatic("ClearExistingTrackings");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    public static void SetFanAdvertiserTrackingEnabled(bool value)
    {
        Debug.Log("Trying to set setAdvertiserTrackingEnabled " + value + " on FacebookAdSettings.");
        IOSBridge.FbAdSettingSetAdvertiserTrackingEnabled(value);
    }

    public static char[,] CloneMatrix(char[,] mainGrid)
    {
        int r = mainGrid.GetLength(0);
        int c = mainGrid.GetLength(1);

        char[,] matrix = new char[r, c];

        for (int i = 0; i < r; i++)
        {
            for (int j = 0; j < c; j++)
            {
                matrix[i, j] = mainGrid[i, j];
            }
        }

        return matrix;
    }

    public static int GetVersionCode()
    {
        if(versionCode != 0)
        {
            return versionCode;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            //Create Context
            AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            //Create Package Name
            string packageName = currentActivity.Call<string>("getPackageName");
            //Finally
            AndroidJavaObject androidJavaObject = context.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
            versionCode = androidJavaObject.Get<int>("versionCode");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string version = Application.version;
            string[] versions = version.Split('.');
            versionCode = (int)System.Convert.ToDouble(versions[1]);
        }
        return versionCode;
    }

    public static string getCountry()
    {
        string utilClassName = "unitynotification.Util";
        string country = "default";

        //android
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                AndroidJavaClass utilClass = new AndroidJavaClass(utilClassName);
                if (utilClass != null)
                {
                    country = utilClass.CallStatic<string>("GetCountry");

                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            country = IOSBridge.GetCountryCode();
        }
        else
        {
            country = "in";
        }
        return country;

    }

    //random letter generator
    public static string GenerateRandomString(int len = 5)
    {
        string guestUserName = "";
        for (int i = 0; i < len; i++)
        {
            char generatedName = (char)((ushort)('a'));
            generatedName += (char)(getRandomIntInRange(0, 26));//limiting the range from 0 to 26 means {a to z}

            guestUserName += (generatedName.ToString());
        }

        return guestUserName;
    }

    public static void sendDummyTracking()
    {
        String utilClassName = "unitynotification.Util";

        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                AndroidJavaClass utilClass = new AndroidJavaClass(utilClassName);
                if (utilClass != null)
                {
                    utilClass.CallStatic("SendDummyTracking");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return;
        }
    }

    public static int GetLetterBagIndexForCharacter(char c)
    {
        int i = c - 65;
        if (c == '*')
        {
            i = 26;
        }
        return i;
    }

    public static void WriteToFile(string filename, object obj)
    {
        Debug.LogWarning("Writing to file = " + filename);
        bool writeToSpecialInternalStorage = false;
        string localFileName = Application.persistentDataPath;
        if (PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            localFileName = PlayerPrefs.GetString("INTERNAL_PATH"); ;
            writeToSpecialInternalStorage = true;
        }

        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(localFileName + "/" + filename, FileMode.OpenOrCreate);
            bf.Serialize(file, obj);
            file.Close();
        }
        catch (System.Exception)
        {
            if (writeToSpecialInternalStorage)
            {
                Debug.LogError("Cannot write to internal storage: " + filename);
                localFileName = Application.persistentDataPath;

                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(localFileName + "/" + filename, FileMode.OpenOrCreate);
                bf.Serialize(file, obj);
                file.Close();
            }
        }
    }

    private static void SetPersistentDataPath()
    {
        persistentDataPath = Application.persistentDataPath;
    }

    public static void WriteTextToFile(string filename, string dataString)
    {
        Debug.LogWarning("Writing to file = " + filename);

        if (string.IsNullOrEmpty(persistentDataPath))
        {
            SetPersistentDataPath();
        }

        bool writeToSpecialInternalStorage = false;
        string localFileName = persistentDataPath;
        if (PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            localFileName = PlayerPrefs.GetString("INTERNAL_PATH"); ;
            writeToSpecialInternalStorage = true;
        }

        try
        {
            File.WriteAllText(localFileName + "/" + filename, dataString);
        }
        catch (System.Exception ex)
        {
            if (writeToSpecialInternalStorage)
            {
                Debug.LogError("Cannot write to internal storage: " + filename + ". Exception : " + ex);
                localFileName = persistentDataPath;
                File.WriteAllText(localFileName + "/" + filename, dataString);
            }
        }
    }

    public static object LoadFromFile(string filename)
    {
        Debug.LogWarning("Reading from file = " + filename);

        object dataObj = null;
        string localFileName = GetLocalFileName(filename);

        try
        {
            if (File.Exists(localFileName))
            {
                FileInfo info = new FileInfo(localFileName);
                if (info.Length > 0)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    FileStream file = File.Open(localFileName, FileMode.Open);
                    dataObj = formatter.Deserialize(file);
                    file.Close();
                }
            }
        }
        catch (System.Exception)
        {
            dataObj = null;
        }
        return dataObj;
    }

    public static async Task<object> LoadFromFileAsync(string filename)
    {
        Debug.LogWarning("Reading async from file = " + filename);

        object dataObj = null;
        string localFileName = GetLocalFileName(filename);

        try
        {
            await Task.Run(() =>
            {
                if (File.Exists(localFileName))
                {
                    FileInfo info = new FileInfo(localFileName);
                    if (info.Length > 0)
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        FileStream file = File.Open(localFileName, FileMode.Open);
                        dataObj = formatter.Deserialize(file);
                        file.Close();
                    }
                }
            });
        }
        catch (System.Exception ex)
        {
            Debug.LogException(new Exception(ex.Message + " _ " + filename));
            FirebaseCrashlyticsManager.LogException(new Exception(ex.Message + " _ " + filename));
            dataObj = null;
        }

        return dataObj;
    }

    private static string GetLocalFileName(string filename)
    {
        string localFileName;

#if PLATFORM_ANDROID
        if (!string.IsNullOrEmpty(IntentReceiver.internalPath) || PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            if (!string.IsNullOrEmpty(IntentReceiver.internalPath))
            {
                localFileName = IntentReceiver.internalPath + "/" + filename;
            }
            else
            {
                localFileName = PlayerPrefs.GetString("INTERNAL_PATH") + "/" + filename;
            }

            // If file doesn't exist then it may have got deleted in case of failure to write earlier
            if (!File.Exists(localFileName))
            {
                localFileName = Application.persistentDataPath + "/" + filename;
            }
        }
        else
        {
            localFileName = Application.persistentDataPath + "/" + filename;
        }
#else
        localFileName = Application.persistentDataPath + "/" + filename;
#endif
        return localFileName;
    }

    public static async Task<string> LoadTextFromFileAsync(string filename, bool appendPath = true)
    {
        Debug.LogWarning("Reading async from file = " + filename);

        string localFileName;
        if (string.IsNullOrEmpty(persistentDataPath))
        {
            SetPersistentDataPath();
        }

        if (appendPath)
        {
            if (!string.IsNullOrEmpty(IntentReceiver.internalPath) || PlayerPrefs.HasKey("INTERNAL_PATH"))
            {
                if (!string.IsNullOrEmpty(IntentReceiver.internalPath))
                {
                    localFileName = IntentReceiver.internalPath + "/" + filename;
                }
                else
                {
                    localFileName = PlayerPrefs.GetString("INTERNAL_PATH") + "/" + filename;
                }

                // If file doesn't exist then it may have got deleted in case of failure to write earlier
                if (!File.Exists(localFileName))
                {
                    localFileName = persistentDataPath + "/" + filename;
                }
            }
            else
            {
                localFileName = persistentDataPath + "/" + filename;
            }
        }
        else
        {
            localFileName = filename;
        }

        return await Task.Run(() => (File.Exists(localFileName) ? File.ReadAllText(localFileName) : string.Empty));
    }

    public static bool DeleteTextFile(string fileName, bool appendPath = true)
    {
        if (string.IsNullOrEmpty(persistentDataPath))
        {
            SetPersistentDataPath();
        }

        string localFileName;

        if (appendPath)
        {
            if (!string.IsNullOrEmpty(IntentReceiver.internalPath) || PlayerPrefs.HasKey("INTERNAL_PATH"))
            {
                if (!string.IsNullOrEmpty(IntentReceiver.internalPath))
                {
                    localFileName = IntentReceiver.internalPath + "/" + fileName;
                }
                else
                {
                    localFileName = PlayerPrefs.GetString("INTERNAL_PATH") + "/" + fileName;
                }

                // If file doesn't exist then it may have got deleted in case of failure to write earlier
                if (!File.Exists(localFileName))
                {
                    localFileName = persistentDataPath + "/" + fileName;
                }
            }
            else
            {
                localFileName = persistentDataPath + "/" + fileName;
            }
        }
        else
        {
            localFileName = fileName;
        }

        if (File.Exists(localFileName))
        {
            File.Delete(localFileName);
            return true;
        }
        else
        {
            return false;
        }
    }

    public static string LoadTextFromFile(string filename, bool appendPath = true)
    {
        Debug.LogWarning("Reading from file = " + filename);
        string dataObj = string.Empty;
        string localFileName = string.Empty;
        if (string.IsNullOrEmpty(persistentDataPath))
        {
            SetPersistentDataPath();
        }

        if (appendPath)
        {
            if (!string.IsNullOrEmpty(IntentReceiver.internalPath) || PlayerPrefs.HasKey("INTERNAL_PATH"))
            {
                if (!string.IsNullOrEmpty(IntentReceiver.internalPath))
                {
                    localFileName = IntentReceiver.internalPath + "/" + filename;
                }
                else
                {
                    localFileName = PlayerPrefs.GetString("INTERNAL_PATH") + "/" + filename;
                }

                // If file doesn't exist then it may have got deleted in case of failure to write earlier
                if (!File.Exists(localFileName))
                {
                    localFileName = persistentDataPath + "/" + filename;
                }
            }
            else
            {
                localFileName = persistentDataPath + "/" + filename;
            }
        }
        else
        {
            localFileName = filename;
        }

        if (File.Exists(localFileName))
        {
            dataObj = File.ReadAllText(localFileName);
        }

        return dataObj;
    }

    public static Texture2D LoadImageFromFile(string filename, bool isScreenShot = false)
    {
        Texture2D sampleTexture = null;
        byte[] texture;
        string localFileName = string.Empty;
        if (PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            localFileName = PlayerPrefs.GetString("INTERNAL_PATH") + "/" + filename;

            // If file doesn't exist then it may have got deleted in case of failure to write earlier
            if (!File.Exists(localFileName))
            {
                localFileName = Application.persistentDataPath + "/" + filename;
            }
        }
        else
        {
            localFileName = Application.persistentDataPath + "/" + filename;
        }

        if (File.Exists(localFileName))
        {
            FileInfo info = new FileInfo(localFileName);
            if (info.Length > 0)
            {
                texture = File.ReadAllBytes(localFileName);
                if (!isScreenShot)
                {
                    sampleTexture = new Texture2D(250, 250);
                }

                sampleTexture = new Texture2D(250, 250);
                // Load the imagedata into the texture (size is set automatically)
                sampleTexture.LoadImage(texture);
            }
        }
        return sampleTexture;
    }

    public static JSONObject GetListData()
    {
        JSONObject jsonList = new JSONObject();
        jsonList.AddField("rid", UserWrapper.SyncId);

        return jsonList;
    }

    public static string GetChatId(string refid)
    {
        string[] strToSort = new string[2];
        strToSort[0] = UserWrapper.SyncId;
        strToSort[1] = refid;
        string combinedString = null;
        Array.Sort(strToSort);
        for (int i = 0; i < strToSort.Length; i++)
        {
            if (combinedString == null)
            {
                combinedString = strToSort[i];
            }
            else
            {
                combinedString += "," + strToSort[i];
            }
        }
        return combinedString;
    }

    public static bool IsFbLoggedIn()
    {
        if (!FB.IsLoggedIn)
        {
            if (!string.IsNullOrEmpty(UserWrapper.FbAccessToken) && !string.IsNullOrEmpty(UserWrapper.FbId))
            {
                return true;
            }

            // If access token is present try to fetch id and return from here, don't reach Fb init
            if (!string.IsNullOrEmpty(UserWrapper.FbAccessToken))
            {
                FaceBookInitializer.instance.FetchFbId();
                return false;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(UserWrapper.FbId))
            {
                FaceBookInitializer.instance.FetchFbId();
            }
        }

        return FB.IsLoggedIn;
    }

    public static void ShowMessage(string message, UnityAction clickFunc = null, int notifType = 0)
    {
        UIController.instance.ShowInPlayNotif(null, message, clickFunc, notifType);
    }

    public static void ClearLocalNotifications()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.UnityNotificationManager");
            unityClass.CallStatic("ClearAllNotifs");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    public static float GetDPI()
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
        currentActivity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", metrics);
        float xdpi = metrics.Get<float>("xdpi");
        float ydpi = metrics.Get<float>("ydpi");
        float average = (xdpi + ydpi) * 0.5f;

        return average;
    }

    public static string CheckTrackingScreen(int number)
    {
        if (number == Constants.SCREEN_MAIN)
        {
            return "main";
        }

        if (number == Constants.SCREEN_CREATE)
        {
            return "create_screen";
        }

        if (number == Constants.SCREEN_FRIENDS)
        {
            return "friends";
        }

        if (number == Constants.SCREEN_CREATE_PLUS)
        {
            return "create_plus";
        }

        if (number == Constants.SCREEN_GAMEOVER)
        {
            return "game_over";
        }

        if (number == Constants.SCREEN_ACCEPT)
        {
            return "accept";
        }

        return "";
    }

    public static void InitializeNotification()
    {
        if (!FirebaseDynamicLink.firebaseInitialized)
        {
            // If Firebase is not initialized, its first call will invoke this function again. In next call, it will be true and execution will proceed.
            shouldInitializeNotifications = true;
            return;
        }
        //the shouldInitializeNotifications flag guarantees that the following functions will be called exactly once - no worries about multiple calls.
        if (!shouldInitializeNotifications) return;

        LocalNotifHandler.instance.Initialize();
        FirebaseNotificationInitializer.instance.Initialize();

        shouldInitializeNotifications = false;
    }

    /*
	 * for setting the offset of the particular screen. 
	 */
    public static void SetScreenOffSet(GameObject screen, bool setToNormal = false)
    {
        GameEvents.RaiseOnBannerAdScreenOffset(setToNormal);

        if ((Experiments.AdsBanner == 0) | setToNormal)
        {

            screen.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            screen.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        }
        else
        {
            screen.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            screen.GetComponent<RectTransform>().offsetMax = new Vector2(0, -150);
        }
    }
    //for sharing the text
    public static void shareText(string link, string extraText, string trackG = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Play Word Wars");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), extraText + "\n" + link);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", jChooser);
        Track.TrackCounter("dialog", "", "", "invite_deeplink", "view", trackG);
    }

    //for sharing the text
    public static void ShareCompleteTextWithLink(string text)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Play Word Wars");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", jChooser);
    }
    //function which tells if the user has played within last X days or not
    public static bool hasPlayedInLastXDays(string refid, int x = 7)
    {
        ProfileData playerProfile = ProfileManager.GetProfileData(refid, false);
        if (playerProfile == null)
        {
            return false;
        }

        long lastSync = playerProfile.LastSync;
        long curTime = PSUtil.GetCurrentTimestamp();
        if (curTime - lastSync <= 86400 * x)
        {
            return true;
        }

        return false;
    }

    public static string GetTime(long time)
    {
        if (time == 0)
        {
            return "Played today!";
        }
        else
        {
            int total = (int)(PSUtil.GetCurrentTimestamp() - time - Runtime.OnlineInterval * 60);

            if (total < 0)
            {
                return !UIController.instance.CheckForInternet() ? "Played 1 minute ago!" : "Online Now!";
            }
            else
            {
                int Days = total / Constants.DAY_CONSTANT;
                if (Days == 0)
                {
                    int min;
                    string min_msg;
                    if (total < 3600)
                    {
                        min = total / 60;
                        if (min <= 1)
                            min_msg = "Played 1 minute ago!";
                        else
                            min_msg = "Played " + min + " minutes ago!";
                    }
                    else
                    {
                        min = total / 3600;
                        if (min <= 1)
                            min_msg = "Played 1 hour ago!";
                        else
                            min_msg = "Played " + min + " hours ago!";
                    }
                    return min_msg;
                }
                else
                {
                    if (Days < 2)
                    {
                        return "Played yesterday!";
                    }
                    else if (Days < 3)
                    {
                        return "Played 2 days ago!";
                    }
                    else if (Days < 7)
                    {
                        return "Played " + Days + " days ago!";
                    }
                    else
                    {
                        return "Played over a week ago!";
                    }
                }
            }
        }
    }

    //function which tells time left for tournament
    public static string GetTimeLeft(long endTs, bool serverTime = false)
    {
        long curTime = PSUtil.GetCurrentTimestamp();
        if(serverTime)
        {
            curTime = Game.ServerTime;
        }

        long secondsDiff = endTs - curTime;

        var timeSpan = System.TimeSpan.FromSeconds(secondsDiff);

        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;

        if (days > 0)
        {
            return (days.ToString() + "d:" + hours.ToString() + "h");
        }
        else if (hours > 0)
        {
            return (hours.ToString() + "h:" + minutes.ToString() + "m");
        }
        else if (minutes > 0)
        {
            return (minutes.ToString() + "m");
        }
        else if (seconds > 0)
        {
            return ("1m");
        }

        return "";
    }

    //function which tells time left for quests (not x:y form) form time in sec
    public static string GetQuestTime(long endTime, bool fromQuesDescPanel = false)
    {
        int seconds = (int)(endTime - PSUtil.GetCurrentTimestamp());
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        int days = t.Days;
        int hours = t.Hours;
        int minutes = t.Minutes;

        if (days > 0)
        {
            string daysString = " days ";
            string hrsString = " hours left";

            if (fromQuesDescPanel)
            {
                if (days <= 1)
                {
                    daysString = " day ";
                }

                if (hours <= 1)
                {
                    hrsString = " hour left";
                }

                return (days.ToString() + daysString + hours.ToString() + hrsString);
            }
            else
            {
                return (days.ToString() + "d " + hours.ToString() + "h left");
            }
        }
        else if (hours > 0)
        {
            return (hours.ToString() + "h left");
        }
        else if (minutes > 0)
        {
            return (minutes.ToString() + "m left");
        }

        return "";
    }

    // for wait in between matching tournaments.
    public static string getStringFormatForTime(int timeLeft)
    {
        string time = "";
        if (timeLeft > 0 && timeLeft < 60)
        {
            time = timeLeft.ToString() + "s";
        }

        else if (timeLeft >= 60 && timeLeft < 3600)
        {
            timeLeft /= 60;
            time = timeLeft.ToString() + "m";
        }

        else if (timeLeft >= 3600 && timeLeft < 86400)
        {
            timeLeft /= 3600;
            time = timeLeft.ToString() + "h";
        }

        else if (timeLeft >= 86400)
        {
            timeLeft /= 86400;
            time = timeLeft.ToString() + "d";
        }

        return time;
    }

    //gives true if gsm version of google play service is found. else false.
    public static bool isGpsVersionCorrect()
    {
        //check for gms version.
        bool isCorrectVersion = false;

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass utilClass = new AndroidJavaClass("unitynotification.Util");
            isCorrectVersion = utilClass.CallStatic<bool>("isGPSInstalled");
        }
        return isCorrectVersion;
    }
    //closes the application.
    public static void CloseApplication()
    {
        using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
        {
            unityClass.CallStatic("CloseApp");
        }
    }
    //function to check the string for sweear words
    public static bool isNameValid(string name)
    {
        String[] splitted = System.Text.RegularExpressions.Regex.Split(name, " ");
        if (splitted.Length != 0)
        {
            for (int i = 0; i < splitted.Length; i++)
            {
                if (Constants.SWEAR_WORDS.Contains(splitted[i].ToLower()))
                {
                    return false;
                }
            }
        }

        return true;
    }
    //function to check for special characters in input string. like $%^ etc
    public static bool hasSpecialCharacters(string name)
    {
        return Regex.IsMatch(name, @"[^A-Za-z0-9\s_-]");
    }

    public static bool hasAlphabets(string name)
    {
        return Regex.IsMatch(name, @"[a-zA-Z]");
    }

    public static bool hasOnlyAlphabets(string name)
    {
        return Regex.IsMatch(name, "^[a-zA-Z]+$");
    }

    //for sending mail to support
    public static void SendMail(string body, string subject = "")
    {
        if (subject != "")
        {
            subject = MyEscapeURL(subject);
        }
        else
        {
            System.Text.StringBuilder subjectString = new System.Text.StringBuilder();
            subjectString.Append("Help-WordWars-");

            subjectString.Append("-");

            if (Application.platform == RuntimePlatform.Android)
            {
                subjectString.Append("Android");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                subjectString.Append("iOS");
            }
            else
            {
                subjectString.Append("Unity");
            }

            subjectString.Append("-");
            subjectString.Append(Application.version.Split('.')[1]);
            subject = MyEscapeURL(subjectString.ToString());
        }

        body = MyEscapeURL(body);
        Application.OpenURL("mailto:support@wordgame.example?subject=" + subject + "&body=" + body);
    }

    public static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    // Fast and optimized since there's no substring created to get the ending part
    public static bool CustomEndsWith(string a, string b)
    {
        int ap = a.Length - 1;
        int bp = b.Length - 1;

        while (ap >= 0 && bp >= 0 && a[ap] == b[bp])
        {
            ap--;
            bp--;
        }

        return (bp < 0 && a.Length >= b.Length) || (ap < 0 && b.Length == a.Length);
    }

    public static bool CustomStartsWith(string a, string b)
    {
        int aLen = a.Length;
        int bLen = b.Length;

        int ap = 0; int bp = 0;

        while (ap < aLen && bp < bLen && a[ap] == b[bp])
        {
            ap++;
            bp++;
        }

        return (bp == bLen && aLen >= bLen) || (ap == aLen && bLen == aLen);
    }

    public static string getFirstName(string name, bool smartBotNameSplit = true)
    {
        if (name.Equals("Smart Bot", System.StringComparison.Ordinal) & smartBotNameSplit)
        {
            return name;
        }
        return (System.Text.RegularExpressions.Regex.Split(name.Trim(), " ")[0]).Trim();
    }

    public static string GetTrimmedName(string name, int maxLen = 16)
    {
        // Trim any unnecessary white spaces
        name = name.Trim();

        string[] splitStrings = name.Split(' ');
        string finalString = splitStrings[0];

        int i = 1; // For the rest of the strings
        int remainingLen = (maxLen - finalString.Length);
        if (remainingLen < 0)
        {
            return finalString.Substring(0, maxLen);
        }

        // Doesn't exceed the max length
        while (remainingLen > 0 && i < splitStrings.Length)
        {
            if (splitStrings[i].Length < remainingLen)
            {
                finalString += " " + splitStrings[i];
                remainingLen -= (splitStrings[i].Length + 1);
                i++;
            }
            else
            {
                break;
            }
        }

        return finalString;
    }

    public static string getProfilePicFileName(string refId, int ppid)
    {
        System.Text.StringBuilder profilePicFile = new System.Text.StringBuilder();
        profilePicFile.Append(refId).Append("_").Append(ppid).Append(".jpg");
        return profilePicFile.ToString();
    }

    public static string getWordWarsImageUrl(string filename)
    {
        return Constants.Setting("IMAGES_SERVER", "https://wars.wordgame.example/") + "tmp/" + filename;
    }

    public static string getGameBoardScreenShotURL(string filename)
    {
        return "https://screenshots.wordgame.example/tmpScreeenShot/" + filename;
    }

    public static bool isEmailValid(string email)
    {
        return Regex.IsMatch(email, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}$");
    }

    // Internal derived map that contains bot info map already generated (so we don't generate it on every call)
    private static Dictionary<string, int> _refidIndexMap = new Dictionary<string, int>();
    private static Dictionary<string, int> refidIndexMap {
        get {
            if (_refidIndexMap.Keys.Count == 0)
            {
                for (int i = 0; i < 56; i++)
                {
                    _refidIndexMap.Add(Constants.GET_BOT_INFO(i)[PSConstants.REFID], i);
                }
            }

            return _refidIndexMap;
        }
    }
    // Internal derived map that contains bot info map already generated (so we don't generate it on every call)
    private static Dictionary<string, int> _broadcastBotsRefidIndexMap = new Dictionary<string, int>();
    private static Dictionary<string, int> broadcastBotsRefidIndexMap {
        get {
            if (_broadcastBotsRefidIndexMap.Keys.Count == 0)
            {
                for (int i = 0; i < 28; i++)
                {
                    _broadcastBotsRefidIndexMap.Add(Constants.GET_BROADCAST_BOT_INFO(i)[PSConstants.REFID], i);
                }
            }

            return _broadcastBotsRefidIndexMap;
        }
    }

    // Replacement for Constants.BOTS[i][j] to get botinfo map
    public static Dictionary<string, string> GetAnyBotInfo(string refId)
    {
        return (refidIndexMap.ContainsKey(refId)) ? GetMultiBotInfo(refId) : GetBroadcastBotInfo(refId);
    }

    public static Dictionary<string, string> GetMultiBotInfo(string refId)
    {
        return Constants.GET_BOT_INFO(refidIndexMap[refId]);
    }

    public static Dictionary<string, string> GetBroadcastBotInfo(string refId)
    {
        if (broadcastBotsRefidIndexMap.ContainsKey(refId))
        {
            return Constants.GET_BROADCAST_BOT_INFO(broadcastBotsRefidIndexMap[refId]);
        }
        else
        {
            ThrowException("Exception in GetBroadcastBotInfo: " + refId + "\n" + System.Environment.StackTrace);
            return Constants.GET_BROADCAST_BOT_INFO(0);
        }
    }

    public static Dictionary<string, string> GetMultiBotInfoFromName(string name)
    {
        Dictionary<string, string> botInfo = null;
        for (int i = 0; i < 56; i++)
        {
            botInfo = Constants.GET_BOT_INFO(i);
            if (name.Trim().Equals(botInfo[PSConstants.NAME]))
            {
                break;
            }
        }

        return botInfo;
    }


    public static void CheckAndCloseInGameNotif()
    {
        if (NotifPanel.instance.DefaultNotifInView || NotifPanel.instance.LeaderboardNotifInView)
        {
            // Temporary fix to close in game notifs because close animations on the getting activated new ones is creating problems in the queueing
            NotifPanel.instance.CrossButtonClickedOnInPlayNotif();
        }
        else if (NotifPanel.instance.QuestNotifInView)
        {
            NotifPanel.instance.CrossButtonClickedOnQuestNotif();
        }
        else if (NotifPanel.instance.ResponseTimeNotifInView)
        {
            NotifPanel.instance.CloseResponeTimeNotif();
        }
    }

    //to shuffle the new letters received.
    public static string ShuffleNewLetters(string rack)
    {
        rack = PSUtil.ShuffleString(rack);
        return rack;
    }

    /* 
	 * function to chek if the battery saver is on or not
	 */
    public static bool IsBatterySaverOn()
    {
        long timestamp = PSUtil.GetCurrentTimestamp();

        // Check once in every minute only - hit the android only once every minute
        if (Application.platform == RuntimePlatform.Android && (timestamp - lastBatteryStatusCheckTimestamp >= 60))
        {
            lastBatteryStatusCheckTimestamp = timestamp;
            AndroidJavaClass utilClass = new AndroidJavaClass("unitynotification.Util");
            isBatterySaverEnabled = utilClass.CallStatic<bool>("getBatterySaverStatus");
        }

        return isBatterySaverEnabled;
    }

    static long lastBatteryStatusCheckTimestamp = 0;
    static bool isBatterySaverEnabled = false;

    //to play text to speech
    public static void PlayTextToSpeech(string text)
    {
        if (PSUtil.GetTrackingClient() == PSConstants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass javaCls = new AndroidJavaClass("unitynotification.Util");
            javaCls.CallStatic("playTextToSpeech", text);
        }
        else
        {
            IOSBridge.PlayTextToSpeech(text);
        }
    }

    public static string SanitizeData(string data)
    {
        return data.Replace("\\", "");
    }

    //function to check current connectivity status. open dialog if we are disconnected.
    public static void CheckCurrentConnectivityStatus()
    {
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activityObject.Call("checkCurrentConnectivityStatus");
            }
        }
    }

    // To check for required permissions on android
    public static int contactsPermGranted = -1;
    public static bool CheckIfContactPermissionGranted()
    {
        // Once we've found permission to be available, no need to check - it cannot be taken away while app is active
        if(contactsPermGranted == 0)
        {
            return false;
        }
        else if (contactsPermGranted == 1)
        {
            return true;
        }

        bool hasPermission = false;

        int platform = PSUtil.GetTrackingClient();
        switch (platform)
        {
            case PSConstants.TRACKING_CLIENT_GP:
                using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
                {
                    hasPermission = unityClass.CallStatic<bool>("CheckForContactsPermission");
                }
                break;

            case PSConstants.TRACKING_CLIENT_IOS:
                hasPermission = IOSBridge.IsContactPermissionGranted();
                break;

            default:    // No special permission needed on other clients
                hasPermission = true;
                break;
        }

        contactsPermGranted = (hasPermission) ? 1 : 0;

        return hasPermission;
    }

    static long _timeStampLastCheckForNotifPermission = 0;
    static bool _notifPermissionGranted = false;
    public static bool CheckIfNotifPermissionGranted
    {
        get
        {
            long timeStamp = PSUtil.GetCurrentTimestamp();
            if (timeStamp > _timeStampLastCheckForNotifPermission + 3)
            {
                _timeStampLastCheckForNotifPermission = timeStamp;

                if (Application.platform == RuntimePlatform.Android)
                {
                    try
                    {
                        using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.UnityNotificationManager"))
                        {
                            _notifPermissionGranted = unityClass.CallStatic<bool>("AreNotificationsEnabled");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger.LogError(TAG, "Issue with checking notif permission settings on android.\n" + ex.StackTrace);
                    }
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    try
                    {
                        _notifPermissionGranted = IOSBridge.AreNotificationsEnabledForUser();
                    }
                    catch (System.Exception ex)
                    {
                        Logger.LogError(TAG, "Issue with checking notif permission settings on ios.\n" + ex.StackTrace);
                    }
                }
            }

            return _notifPermissionGranted;
        }
    }

    public static int screenToShowForContacts = 21;
    public static void RequestForNotificationPermission()
    {
        // Reset timestamp to make next resume automatically check
        _timeStampLastCheckForNotifPermission = 0;

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                try
                {
                    using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.UnityNotificationManager"))
                    {
                        unityClass.CallStatic("RequestNotificationsPermission");
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.LogError(TAG, "Issue with opening notif permission settings on android.\n" + ex.StackTrace);
                }
                return;

            case RuntimePlatform.IPhonePlayer:
                try
                {
                    IOSBridge.OpenNotificationSettings();
                }
                catch (Exception ex)
                {
                    Logger.LogError(TAG, "Issue with opening notif permission settings on android.\n" + ex.StackTrace);
                }
                break;

            default:
                break;
        }
    }

    //function to open the contact permission dialog
    public static void RequestForContactPermission(int screenToShow = 21)
    {
        screenToShowForContacts = screenToShow;

        int platform = PSUtil.GetTrackingClient();
        if (platform == PSConstants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("RequestForContactsPermission", true);
        }
        else if (platform == PSConstants.TRACKING_CLIENT_IOS)
        {
            IOSBridge.RequestForContactPermission();
        }
    }

    public static void SendWhatsAppMessageDirectly(string shareMessage, string phoneNo)
    {
        int platform = PSUtil.GetTrackingClient();
        if (platform == PSConstants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("openWhatsApp", shareMessage, phoneNo);
        }
        else if (platform == PSConstants.TRACKING_CLIENT_IOS)
        {
            SendTextMessage(shareMessage, phoneNo);
        }
    }

    public static void ShareImageOnWhatsAppDirectly(string message, string phoneNumber)
    {
        int platform = PSUtil.GetPlatform();
        if (platform == PSConstants.PLATFORM_ANDROID)
        {
            string filePath = Application.persistentDataPath + "/" + "invite_static_image.png";

            if (!File.Exists(filePath))
            {
                Debug.Log("File Does not exists in the persistant data path");

                string mockFilePath = Path.Combine(Application.streamingAssetsPath, "invite_static_image.png");

                WWW www = new WWW(mockFilePath);
                while (!www.isDone) { }

                File.WriteAllBytes(filePath, www.bytes);
            }

            using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
            {
                unityClass.CallStatic("ShareImageOnWhatsapp", message, filePath, phoneNumber);
            }
        }
        else if (platform == PSConstants.PLATFORM_IOS)
        {
            SendTextMessage(message, phoneNumber);
        }
    }

    public static void SendTextMessage(string shareMessage, string phoneNo = "")
    {
        int platform = PSUtil.GetTrackingClient();
        if (platform == Constants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("shareLinkOnSMS", shareMessage, phoneNo);
        }
        else if (platform == Constants.TRACKING_CLIENT_IOS)
        {
            // After IOS 13 the custom URIs no longer function, updated the code
            string url = string.Format("sms:/open?addresses={0}&body={1}", phoneNo, MyEscapeURL(shareMessage));
            url = url.Replace(" ", ""); //in case there's any spaces, phone numbers only have the +, and -
            Application.OpenURL(url);
        }
    }

    public static void SendWhatsAppMessage(string shareMessage)
    {
        int platform = PSUtil.GetTrackingClient();
        if (platform == PSConstants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("shareLinkOnWhatsapp", shareMessage);
        }
        else if (platform == PSConstants.TRACKING_CLIENT_IOS)
        {
            IOSBridge.ShareText(shareMessage);
        }
        else
        {

        }
    }

    public static void SendMessengerMessage(string shareMessage)
    {
        int platform = PSUtil.GetTrackingClient();
        if (platform == PSConstants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("shareLinkOnMessenger", shareMessage);
        }
        else if (platform == PSConstants.TRACKING_CLIENT_IOS)
        {
            IOSBridge.ShareText(shareMessage);
        }
        else
        {

        }
    }

    public static void OpenNativeShareDialog(string shareMessage, string trackg = "game_board")
    {
        int platform = PSUtil.GetTrackingClient();
        if (platform == PSConstants.TRACKING_CLIENT_GP)
        {
            shareText(shareMessage, "", trackg);
        }
        else if (platform == PSConstants.TRACKING_CLIENT_IOS)
        {
            IOSBridge.ShareText(shareMessage);
        }
        else
        {

        }
    }

    //function to fetch contacts form android.
    public static void FetchContacts()
    {
        int platform = PSUtil.GetTrackingClient();
        if (platform == PSConstants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("RequestForContactsPermission", false);
        }
        else if (platform == PSConstants.TRACKING_CLIENT_IOS)
        {
            IOSBridge.FetchContacts();
        }
        else
        {

        }
    }

    public static void RunIphoneXResolutionFix(AspectRatioFitter aspectRatioFitter)
    {
    }

    public static string GetIpAddress()
    {
        string ipAddress = "";
        AndroidJavaClass utilClass = new AndroidJavaClass("unitynotification.Util");
        ipAddress = utilClass.CallStatic<string>("GetIpAddress");
        return ipAddress;
    }

    public static void OpenSettingsPage()
    {
        string url = IOSBridge.GetSettingsURL();
        Application.OpenURL(url);
    }

    public static void SetDaysPassed()
    {
        if (Game.LastPauseTime == 0)
        {

            Game.DaysPassed = 0;
        }
        else
        {


            System.DateTime lastPauseTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(Game.LastPauseTime);
            System.DateTime curr = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(PSUtil.GetCurrentTimestamp());

            Game.DaysPassed = (int)(curr - lastPauseTime).TotalDays;
        }
    }

    public static void ShareTweet(string message)
    {
        int platform = PSUtil.GetTrackingClient();
        if (platform == PSConstants.TRACKING_CLIENT_GP)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("ShareTweet", message);
        }
        else if (platform == PSConstants.TRACKING_CLIENT_IOS)
        {
            IOSBridge.TwitterShare(message);
        }
    }

    //for String format checking
    public static bool stringStartsWithNumbers(string name)
    {
        return Regex.IsMatch(name, @"^\d");
    }

    //for gettng network operator
    public static string GetNetworkOperator()
    {
        string op = "";
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            op = unityClass.CallStatic<string>("GetNetworkOperatorName");
        }
        return op;
    }

    public static void FireFirstLaunchTracking(string p)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("FireFirstLaunchTracking", p);
        }
    }

    public static int GetNavigationBarHeight()
    {
        int navHeight = 0;
        AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
        navHeight = unityClass.CallStatic<int>("GetNavigationBarHeight");
        return navHeight;
    }

    public static int GetKeyBoardHeight()
    {
        int height = -1;
        AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
        height = unityClass.CallStatic<int>("GetKeyBoardHeight");
        return height;
    }

    public static int GetActualScreenHeight()
    {
        int height = -1;
        if (PSUtil.GetPlatform() == PSConstants.PLATFORM_ANDROID)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            height = unityClass.CallStatic<int>("GetScreenHeight");
        }
        return height;
    }

    public static int RandomIntExcept(int maxRange, List<int> excludedNumbersList)
    {
        System.Random r = PSUtil.randomObj;
        int v;

        // No room from the excludedNumbersList - any number would be wrong
        if (maxRange - excludedNumbersList.Count <= 0)
        {
            v = -1;
            return v;
        }

        v = r.Next(maxRange - excludedNumbersList.Count);

        // Iterate over the excludedNumbersList
        for (int i = 0; i < excludedNumbersList.Count; i++)
        {
            if (v < excludedNumbersList[i])
            {
                return v;
            }
            v++;
        }
        return v;
    }

    public static void ShareTo(string application, string url, string message, string file = "", string trackG = "")
    {
        // Check for internet connectivity
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        int platform = PSUtil.GetPlatform();

        Debug.LogError("The url and message to share is: " + message + " " + url);

        Track.TrackCounter("dialog", "", "", "invite_deeplink", "view", trackG);

        if (platform == PSConstants.PLATFORM_ANDROID)
        {
            string urlAndMessage = message + " " + url;
            //Error message will not come in offline mode
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            unityClass.CallStatic("ShareTo", application, urlAndMessage, file);
        }
        else if (platform == PSConstants.PLATFORM_IOS)
        {
            Debug.LogError("The url to share is: " + url);

            if (application == "com.twitter.android")
            {
                string fullMessage = message + " " + url;
                IOSBridge.TwitterShare(fullMessage);
            }
            else if (application == "com.facebook.katana")
            {
                if (IOSBridge.isFbInstalled())
                {
                    FB.ShareLink(
                            contentURL: new System.Uri(url),
                            contentTitle: "",
                            contentDescription: "");
                }
                else
                {
                    // Fallback to sharing text messages only using IOS native functionality
                    IOSBridge.ShareText(message + " " + url);
                }
            }
            else
            {
                IOSBridge.ShareText(message + " " + url);
            }
        }
        else
        {
            ShowMessage("Share Wont Work in Unity Editor");
        }
    }

    public static void makeToast(string toast, int length)
    {
        using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
        {
            unityClass.CallStatic("makeToast", toast, length);
        }
    }

    public static void FireLaunchInstallTracking()
    {
        //first launch tracking.
        using (AndroidJavaClass unityClass = new AndroidJavaClass("library.InstallReferrer"))
        {
            unityClass.CallStatic("sendInstallTimeStampTracking");
        }
    }

    public static void FireInstallTracking(string s)
    {
        using (AndroidJavaClass unityClass = new AndroidJavaClass("library.Track"))
        {
            unityClass.CallStatic("FireInstallTracking", s);
        }
    }
    public static bool WordContainsJQXZ(string word)
    {
        if (word.Contains("J") || word.Contains("Q") || word.Contains("X") || word.Contains("Z"))
        {
            return true;
        }

        return false;
    }

    public static long GetCurWeekMondayTimestamp(DateTime dt)
    {
        int dayInt = ((int)dt.DayOfWeek + 6) % 7;
        return Facebook.Unity.Utilities.TotalSeconds(dt.AddDays(-1 * dayInt).Date);
    }

    public static void AndroidRequest(string data, string controller, string action, string info)
    {
         if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                if (utilJavaClass == null)
                {
                    utilJavaClass = new AndroidJavaClass("unitynotification.Util");
                }

                if (utilJavaClass != null)
                {
                    utilJavaClass.CallStatic("AndroidRequest", data, controller, action, info);
                }
            }
            catch(Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    public static void EncryptedAndroidRequest(string url, string currentTs, string lt, string objectListIndex)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                if (utilJavaClass == null)
                {
                    utilJavaClass = new AndroidJavaClass("unitynotification.Util");
                }

                if (utilJavaClass != null)
                {
                    utilJavaClass.CallStatic("EncryptedAndroidRequest", url, currentTs, lt, objectListIndex);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    public static bool IsTestRefid()
    {
        if ((UserWrapper.SyncId.Equals("1qufh5i")) || (UserWrapper.SyncId.Equals("6ax2h")) || (UserWrapper.SyncId.Equals("ebzoake")) || (UserWrapper.SyncId.Equals("925eo"))
            || (UserWrapper.SyncId.Equals("91znp")) || (UserWrapper.SyncId.Equals("9pc")) || (UserWrapper.SyncId.Equals("3o3wf")) || (UserWrapper.SyncId.Equals("wkk14ul"))
            || (UserWrapper.SyncId.Equals("x620onk")) || (UserWrapper.SyncId.Equals("xkxv4hp")) || (UserWrapper.SyncId.Equals("3houugq")) || (UserWrapper.SyncId.Equals("6c86bzl"))
            || (UserWrapper.SyncId.Equals("11wedp75")) || (UserWrapper.SyncId.Equals("s45cvp")) || (UserWrapper.SyncId.Equals("l82ap85")) || (UserWrapper.SyncId.Equals("f5rdhp6")) || (UserWrapper.SyncId.Equals("if6j46y")))
        {
            return true;
        }

        return false;
    }

    public static void SaveToSharedPrefInt(string prefKey, int value)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                if (utilJavaClass == null)
                {
                    utilJavaClass = new AndroidJavaClass("unitynotification.Util");
                }

                if (utilJavaClass != null)
                {
                    utilJavaClass.CallStatic("SaveToSharedPrefInt", prefKey, value);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    public static void SaveToSharedPrefLong(string prefKey, long value)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                if (utilJavaClass == null)
                {
                    utilJavaClass = new AndroidJavaClass("unitynotification.Util");
                }

                if (utilJavaClass != null)
                {
                    utilJavaClass.CallStatic("SaveToSharedPrefLong", prefKey, value);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    // From the gameid string in format refId1_refId2, returns the one other than current user
    public static string GetOpponentRefidFromGameId(string gameId)
    {
        string[] players = gameId.Split('_');
        if (players[0].Equals(UserWrapper.SyncId))
        {
            return players[1];
        }
        return players[0];
    }

    public static void EnableUserInputs(bool enable)
    {
        if (UIController.instance != null)
        {
            if (enable)
            {
                UIController.instance.eventSystem.SetActive(true);
            }
            else
            {
                UIController.instance.eventSystem.SetActive(false);
            }
        }
    }

    public static void SendSupportEmail(bool includeGameData = false, string message = "", string subject = "", string FAQ = "")
    {
        var sb = new System.Text.StringBuilder();

        // - Type
        if(curScreen == 2)
        {
            sb.Append("Type-" + "Feedback" + ";");
        } 
        else
        {
            sb.Append("Type-" + "Support" + ";");
        } 

        // - Game
        sb.Append("Game-" + "WordWars" + ";");

        // - PNP
        if(Game.IsPayer)
        {
            sb.Append("PNP-" + "Payer" + ";");
        }
        else
        {
            sb.Append("PNP-" + "NonPayer" + ";");
        }

        // - IssueType
        sb.Append("IssueType-" + "contact_us" + ";");

        //type
        if (Application.platform == RuntimePlatform.Android)
        {
            sb.Append("Platform-" + "Android" + ";");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            sb.Append("Platform-" + "IOS" + ";");
        }
        else
        {
            sb.Append("Platform-" + "Android" + ";");
        }

        sb.Append("RefId-" + UserWrapper.SyncId + ";");
        sb.Append("TrackingId-" + UserWrapper.TrackingId + ";");
        sb.Append("OS-" + SystemInfo.operatingSystem + ";");

        // Version
        sb.Append("Version-" + Application.version.Split('.')[1] + ";");

        //username
        sb.Append("Name-" + Game.Name + ";");

        //fb or guest
        sb.Append("Connect_Type-" + PlayerPrefs.GetString("user_state") + ";");

        // Game Id
        sb.Append("Gid-" + "10" + ";");

        //cli
        if (Application.platform == RuntimePlatform.Android)
        {
            sb.Append("CLI-" + PSConstants.TRACKING_CLIENT_GP.ToString() + ";");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            sb.Append("CLI-" + PSConstants.TRACKING_CLIENT_IOS.ToString() + ";");
        }

        sb.Append("Country-" + Game.Country + ";");

        // advertiserid
        sb.Append("Adid-" + UserWrapper.AdvertiserId + "-");

        //Offline or Online
        if (UIController.instance.CheckForInternet())
        {
            sb.Append("Internet_Status-" + "1" + ";");
        }
        else
        {
            sb.Append("Internet_Status-" + "0" + ";");
        }

        // Append game data
        if (includeGameData)
        {
            string gameId = GameController.currentGame.GameId;

            if (gameId.Contains("%BOT%"))
            {
                gameId = gameId.Replace("%BOT%", "6a");
            }

            sb.Append("Game_Id-" + gameId + ";");
            sb.Append("Tc-" + GameController.currentGame.TurnCount + ";");
        }

        sb.Append("Battery_Level-" + SystemInfo.batteryLevel + ";");
        sb.Append("Battery_Status-" + SystemInfo.batteryStatus + ";");
        sb.Append("Device-" + SystemInfo.deviceName + " , " + SystemInfo.deviceModel + ";");

        if (!String.IsNullOrWhiteSpace(FAQ))
        {
            sb.Append("FAQ_ID-" + FAQ + ";");
        }

        if (!String.IsNullOrWhiteSpace(FAQ))
        {
            sb.Append("Coins-" + Economy.TotalCash.ToString() + ";");
        }

        sb.Append("\n-------------------------------------------------------");
        sb.Append("\n Please don't delete the information above");
        sb.Append("\n-------------------------------------------------------\n");


        if (message != "")
        {
            sb.Append(message);
        }
        sb.Append("\n \n");

        SendMail(sb.ToString(), subject);
    }

    // Trigger the Help Center screen
    public static void ShowHelpCenter(bool fromGameboard = false)
    {
        CCPAv3.ShowJewelNotifForHelpCenter = false;

        string version_ = Application.version.Split('.')[1];
        string deviceName = SystemInfo.deviceName + "," + SystemInfo.deviceModel;
        string type = "Support";
        if (curScreen == 2)
        {
            type = "Feedback";
        }

        // As optional custom data - passed conditional screen specific data
        StringBuilder sb = new StringBuilder();
        sb.Append("connect_type^").Append(PlayerPrefs.GetString("user_state"));
        sb.Append(":").Append("coins^").Append(Economy.TotalCash.ToString());

        if (fromGameboard)
        {
            string gameId = GameController.currentGame.GameId;

            if (gameId.Contains("%BOT%"))
            {
                gameId = gameId.Replace("%BOT%", "6a");
            }

            sb.Append(":").Append("game_id^").Append(gameId);
            sb.Append(":").Append("tc^").Append(GameController.currentGame.TurnCount);
        }

        using (AndroidJavaClass unityClass = new AndroidJavaClass("library.SupportUserInfo"))
        {
            unityClass.CallStatic("openHelpCenter",
                // All editable tags in the order of EditableViewsId
				UserWrapper.SyncId, UserWrapper.TrackingId, UserWrapper.PsId
                , UserWrapper.Name, UserWrapper.Email, Game.IsPayer, type

                // All uneditable tags in order of UneditableViewsId; Extra Info tag should be last
                , version_, Game.Country, SystemInfo.operatingSystem, deviceName, UserWrapper.AdvertiserId
                , sb.ToString() // Appended type extra information
                , UserWrapper.GameUserInfoHash
                , UserWrapper.Created
            );
        }
    }

    // To trigger adwall
    public static void ShowAdwall()
    {
        HitAdjustForAdwall();

        Debug.LogError("Adwall Triggered");
        using (AndroidJavaClass unityClass = new AndroidJavaClass("in.playsimple.flutter.FlutterBridge"))
        {

            JSONObject json = new JSONObject();
            json.AddField("route", "pspn");
            json.AddField("controller", "adwall");
            json.AddField("action", "showAdwall");

            unityClass.CallStatic("sendDataToFlutterModule", json.Print(false), false);
        }
    }

    public static void HitAdjustForAdwall()
    {
        // To Populate Adwall CrossPromo List used on Grid and Panel views and install hits
        List<int> crossPromoGameIdArray = new List<int>();
        // Games to skip
        HashSet<int> removeableGameId = new HashSet<int>();
        removeableGameId.Add(Constants.CURRENT_GAME_ID);
        if (PSUtil.GetPlatform() == PSConstants.PLATFORM_IOS)
        {
            removeableGameId.Add(12);
        }

        foreach (KeyValuePair<int, string[]> entry in (QuestsWrapper.PSGAMES))
        {
            // skip this game
            if (removeableGameId.Contains(entry.Key))
            {
                continue;
            }

            if (!ProfileV2CrossPromo.IsGameInstalled(entry.Key))
            {
                // for all non installed crosspromo games
                crossPromoGameIdArray.Add(entry.Key);

                // If displaying within same session, no need to hit adjust install again
                if (!sameAdwallSession)
                {
                    PSPNSkAdNetwork.FetchAdSignatureDelayed(entry.Key, PSConstants.SKADNETWORK_CAMPAIGNS.ADWALL);
                    Quests.HitAdjustTracking(new System.Object[] { "adwall_" + Constants.CURRENT_GAME_ID, 3, entry.Key.ToString() });
                }
            }
        }

        sameAdwallSession = true;
    }

    // Opens the gallery to choose a profile image
    public static void ChoosePhotoFromGallery(string SCREEN = null)
    {
        String clsName = "unitynotification.Util";
        Track.TrackCounter("dialog", "", "", "edit_profile", "picture", SCREEN);

        //android
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                AndroidJavaClass javaCls = new AndroidJavaClass(clsName);
                if (javaCls != null)
                {
                    javaCls.CallStatic("OpenGaleryToChooseImage", SCREEN);
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }

        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSBridge.OpenImagePicker("UIController", "NewImageLoaded");
        }
    }

    public static string GetInternalPath()
    {
        string path = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util");
            path = unityClass.CallStatic<string>("GetInternalPath");
        }
        else
        {
            path = Application.persistentDataPath;
        }

        return path;
    }

    // For custom looking toast
    public static void ShowCustomToast(string title, string subText, long delay = 0)
    {
        using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
        {
            unityClass.CallStatic("ShowCustomToast", title, subText, delay);
        }
    }

    public static string ReturnStringInTitleCase(string s)
    {
        string[] parts = s.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        string result = string.Empty;

        for (int i = 0; i < parts.Length; ++i)
        {
            if (!string.IsNullOrEmpty(parts[i]))
            {
                result += parts[i][0].ToString().ToUpper();
                string rest = parts[i].Substring(1);
                if (!string.IsNullOrEmpty(rest))
                {
                    result += rest.ToLower() + " ";
                }
                else
                {
                    result += " ";
                }
            }
        }

        return result;
    }

    static int isTablet = -1;

    public static bool IsTablet()
    {
        if (isTablet == -1)
        {
            bool android = false;
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
                {
                    android = unityClass.CallStatic<bool>("IsTablet");
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                android = IOSBridge.isIpad();
            }

            if (android)
            {
                isTablet = 1;
            }
            else
            {
                isTablet = 0;
            }

            return android;
        }
        else
        {
            if (isTablet == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public static Dictionary<string, bool> isAppInstalled = new Dictionary<string, bool>();

    // Generate a random number in accordance of provide weights
    public static int SelectWeightedRandom(int[] weightsArray)
    {
        int selection = -1;

        // Get sum of weights and select a random number in that range
        int totalWeights = 0;
        for (int i = 0; i < weightsArray.Length; ++i)
        {
            totalWeights += weightsArray[i];
        }

        if (totalWeights > 0)
        {
            int rand = UnityEngine.Random.Range(1, totalWeights + 1);
            for (int i = 0; i < weightsArray.Length; ++i)
            {
                rand -= weightsArray[i];
                if (rand <= 0)
                {
                    selection = i;
                    break;
                }
            }
        }

        return selection;
    }

    public static bool IsAppInstalled(string appName)
    {
        if (isAppInstalled.ContainsKey(appName))
        {
            return isAppInstalled[appName];
        }

        bool installed = false;
        int platform = PSUtil.GetPlatform();
        if (platform == PSConstants.PLATFORM_ANDROID)
        {
            using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
            {
                installed = unityClass.CallStatic<bool>("isAppInstalled", appName);
            }
        }
        else if (platform == PSConstants.PLATFORM_IOS)
        {
            installed = IOSBridge.isAppInstalled(appName);
        }

        isAppInstalled.Add(appName, installed);

        return installed;
    }

    // For a progress value and a total value, get normalized progress value (0-1)
    public static float NormalizedProgressValue(int progress, int total)
    {
        return Mathf.Clamp((float)progress / total, 0f, 1f);
    }

    // For encoding reserved characters
    public static Dictionary<string, string> sanitizerMap = new Dictionary<string, string>()
    {
        {":", "{1}"},
        {",", "{2}"},
    };

    // Replaces reserved characters with encoded formats
    public static string SanitizeStringData(string data)
    {
        string dataClone = data;
        foreach (KeyValuePair<string, string> kv in sanitizerMap)
        {
            dataClone = dataClone.Replace(kv.Key, kv.Value);
        }

        return dataClone;
    }

    // Replaces encoded formats with original reserved characters
    public static string UnsanitizeStringData(string data)
    {
        string dataClone = data;
        foreach (KeyValuePair<string, string> kv in sanitizerMap)
        {
            dataClone = dataClone.Replace(kv.Value, kv.Key);
        }

        return dataClone;
    }

    public static void ShowDatePicker()
    {
        Debug.LogError("=-=- 2");
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
            {
                unityClass.CallStatic("OpenDatePicker");
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.LogError("=-=- 3");
            IOSBridge.openDatePicker2();
        }
    }

    public static void OpenGame(string packageName)
    {
        int platform_ = PSUtil.GetPlatform();
        if (platform_ == PSConstants.PLATFORM_ANDROID)
        {
            using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
            {
                unityClass.CallStatic("OpenGame", packageName);
            }
        }
        else if (platform_ == PSConstants.PLATFORM_IOS)
        {
            IOSBridge.openApp(packageName);
        }
    }

    //function to get the demo country from the text file
    public static string GetDemoCountry()
    {
        string country = "";
        try
        {
            string configFilePath = Application.persistentDataPath + "/" + "countryConfig.txt";
            if (File.Exists(configFilePath))
            {
                country = File.ReadAllText(configFilePath);
                country = country.Trim();
            }
        }
        catch (System.Exception)
        {
            // Couldn't read the country, do nothing
        }

        return country;
    }

    public static bool IsTier1Country(string country)
    {
        if (
            country.Equals("us") ||
            country.Equals("gb") ||
            country.Equals("au") ||
            country.Equals("ca")
            )
        {
            return true;
        }

        return false;
    }

    public static List<KeyValuePair<string, int>> SortDictionaryByValue(Dictionary<string, int> dict)
    {
        List<KeyValuePair<string, int>> sortedDict = dict.OrderBy(kv => -kv.Value).ToList();
        return sortedDict;
    }

    public static void CheckAndEnableInputfield(TMPro.TMP_InputField inputField)
    {
    }

    public static void CheckAndEnableInputfield(InputField inputfield)
    {
    } // End of CheckAndEnableInputfield

    public static bool IsBotRefid(string refid)
    {
        if (refid.Contains("%BOT%") || refid.Contains("%SOLOPLAY%") || refid.Equals("%D0FTUEBOT%"))
        {
            return true;
        }

        return false;
    }

    public static bool IsStringEmptyOrPresentInHashSet(string str, HashSet<string> hashSet)
    {
        if (string.IsNullOrEmpty(str) || hashSet.Contains(str))
        {
            return true;
        }

        return false;
    }

    public static int GetDaysSince(long timestamp)
    {
        Int64 currentTimeStamp = PSUtil.GetCurrentTimestamp();

        Int64 secondsInDay = 24 * 60 * 60;
        Int64 differenceInSeconds = currentTimeStamp - timestamp;

        // return whole days, fractional days would be truncated
        return (int)(differenceInSeconds / secondsInDay);
    }

    public static int GetDayDiffBetweenTimestamps(Int64 timestamp1, Int64 timestamp2)
    {
        // date1 stores date part of ts1
        DateTime soundBitesStartDate = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp1)).Date;

        // date2 stores date part of ts2
        DateTime date2 = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp2)).Date;

        return (int)(date2 - soundBitesStartDate).TotalDays;
    }

    // uses the current ts and install timestamp to determine days since install
    public static int GetDaysSinceInstall()
    {

        // number of days since user has installed
        // start ts is the initial app install ts so doesn't change over time
        // current stamp is just the current ts
        long currentTimeStamp = Util.GetCurrentTimestamp();
        long startedTimestamp;
        long.TryParse(Game.Created, out startedTimestamp);

        // no valid ts or ts in future
        if (startedTimestamp == 0 || startedTimestamp > currentTimeStamp)
        {
            return 0;
        }

        int differenceInDays = Util.GetDayDiffBetweenTimestamps(startedTimestamp, currentTimeStamp);
        return differenceInDays;
    }

    public static int GetAverageFromIntList(List<int> list)
    {
        if (list.Count == 0)
        {
            return 0;
        }

        int sum = 0;
        foreach (int val in list)
        {
            sum += val;
        }

        return (sum / list.Count);
    }

    public static string ConvertTimestampToDateString2(long ts)
    {
        DateTime d = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(ts);
        string s = d.ToString("dd-MM-yyyy");

        return s;
    }

    public static void SetNavBarSettings()
    {
        using (AndroidJavaClass unityClass = new AndroidJavaClass("unitynotification.Util"))
        {
            unityClass.CallStatic("SetNavBarSettings");
        }
    }

    static string[] hashKeys = new string[]
    {
        "HMAC_KEY_PLACEHOLDER_1",
        "HMAC_KEY_PLACEHOLDER_2",
        "HMAC_KEY_PLACEHOLDER_3"
    };

    static byte[] StringEncode(string text)
    {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        return encoding.GetBytes(text);
    }

    static string StringDecode(byte[] hash)
    {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        return encoding.GetString(hash);
    }

    static string HashEncode(byte[] hash)
    {
        return BitConverter.ToString(hash).Replace("-", "").ToLower();
    }

    static byte[] HexDecode(string hex)
    {
        var bytes = new byte[hex.Length / 2];
        for (var i = 0; i < bytes.Length; i++)
        {
            bytes[i] = byte.Parse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return bytes;
    }

    static byte[] HashHMAC(byte[] key, byte[] message)
    {
        var hash = new HMACSHA512(key);
        return hash.ComputeHash(message);
    }

    public static string HashHMACHex(string message, long time)
    {
        int index = (int)time % hashKeys.Length;

        if (index >= hashKeys.Length)
        {
            return "";
        }

        string key = hashKeys[index];

        string hash = HashEncode(HashHMAC(StringEncode(key), StringEncode(message)));

        return hash;
    }

    public static int GetRemainingTileScore(string rack)
    {
        int score = 0;

        if(String.IsNullOrEmpty(rack))
        {
            return 0;
        }

        foreach (char c in rack)
        {
            int letterIndex = c - 'A';

            // Avoid blank/* token or any unexpected value
            if (letterIndex >= 0 && letterIndex < Constants.ENG_ALPHABET_SIZE)
            {
                score += Constants.LETTER_SCORE[letterIndex];
            }
            else
            {
                score += Constants.LETTER_SCORE[Constants.ENG_ALPHABET_SIZE];
            }
        }

        return score;
    }

    public static string SerializeToWarsDataObject(object value) 
        => JsonConvert.SerializeObject(value).Replace("{", "").Replace("}", "").Replace(",", Constants.ARRAY_DELIMITER_CONFIG).Replace(":", Constants.KEY_VALUE_DELIMITER).Replace("\"", "");
    public static T DeserializeFromWarsDataObject<T>(string value) 
        => JsonConvert.DeserializeObject<T>("{" + value.Replace(Constants.ARRAY_DELIMITER_CONFIG, ",").Replace(Constants.KEY_VALUE_DELIMITER, ":") + "}");

    public static bool IsDeviceIPad()
    {
        return false;
    }

    public static bool IsIosTwelveDotFive()
    {
        return false;
    }

    public static bool IsDeviceIpxOrGreater()
    {
        bool isIPXOrGreater = false;

        return isIPXOrGreater;
    }

    // Cuts the string down to the given length
    public static string MinifyStringByLength(string responseLog, int len)
    {
        if (string.IsNullOrEmpty(responseLog))
        {
            return "";
        }

        if (responseLog.Length > len)
        {
            responseLog = responseLog.Substring(0, len);
        }

        return responseLog;
    }

    public static void DoBeforeAdNetworkInit()
    {
    }
}
