/*
 * Sends the user id, custom keys, logs and exceptions to Crashlytics only after
 * FirebaseDynamicLink.firebaseInitialized is set. Keys also go to Unity's CrashReportHandler, and
 * logs to Debug.Log, either way.
 */
using UnityEngine;
using Firebase.Crashlytics;
using UnityEngine.CrashReportHandler;

public class FirebaseCrashlyticsManager
{
    public const string KEY_GAME_ID = "GAME_ID";
    public const string KEY_LAST_TILE_ID = "LAST_TILE_ID";
    public const string KEY_USER_REFID = "USER_REFID";
    public const string KEY_TRACKING_ID = "tracking_id";
    public const string KEY_CURRENT_SCREEN_INDEX = "CURRENT_SCREEN_INDEX";

    
    public static void SetUserId()
    {
        // Sets nothing unless Firebase is initialized and a SyncId exists.
        if (FirebaseDynamicLink.firebaseInitialized && !string.IsNullOrEmpty(UserWrapper.SyncId))
        {
            Firebase.Crashlytics.Crashlytics.SetUserId(UserWrapper.SyncId);
            CrashReportHandler.SetUserMetadata(KEY_USER_REFID, UserWrapper.SyncId);
            SetCustomKey(KEY_TRACKING_ID, UserWrapper.TrackingId);
        }
    }

    public static void SetCustomKey(string key, string value)
    {
        if(FirebaseDynamicLink.firebaseInitialized)
        {
            Firebase.Crashlytics.Crashlytics.SetCustomKey(key, value);
        }

        // Recorded even before Firebase is ready.
        CrashReportHandler.SetUserMetadata(key, value);
    }

    public static void Log(string message)
    {
        if (FirebaseDynamicLink.firebaseInitialized)
        {
            Firebase.Crashlytics.Crashlytics.Log(message);
        }

        Debug.Log(message);
    }

    public static void LogException(System.Exception e)
    {       
        // No local fallback, so exceptions reported before initialization are dropped.
        if (FirebaseDynamicLink.firebaseInitialized)
        {
            Firebase.Crashlytics.Crashlytics.LogException(e);
        }
    }
}
