using UnityEngine;

/// <summary>
/// Feeds the retention predictions: counts sessions, play time, games and moves (kept in PlayerPrefs) and reports
/// them as analytics events. The predicted segments come back as the remote config keys d10PlusKey and d3PlusKey.
/// </summary>
public static class FirebasePredictions
{
    public const string d10PlusKey = "predicted_d10_plus";
    public const string d3PlusKey = "predicted_d3_plus";
    private const string PREF_SESSIONS = "FP_SESSIONS", PREF_PLAY_TIME = "FP_PLAY_TIME", PREF_GAMES = "FP_GAMES", PREF_MOVES = "FP_MOVES";
    private static long sessionStartTs = 0;

    private static int Increment(string key)
    {
        int value = PlayerPrefs.GetInt(key, 0) + 1;
        PlayerPrefs.SetInt(key, value);
        return value;
    }

    public static void trackSessions()
    {
        sessionStartTs = PSUtil.GetCurrentTimestamp();
        Library.FirebaseEvents.FireFirebaseEvent("fp_session", false, "count", Increment(PREF_SESSIONS));
    }

    /// <summary>The app goes to the background: the session's play time is added up.</summary>
    public static void onPause()
    {
        if (sessionStartTs <= 0) return;
        long played = PSUtil.GetCurrentTimestamp() - sessionStartTs;
        sessionStartTs = 0;
        int total = PlayerPrefs.GetInt(PREF_PLAY_TIME, 0) + (int)played;
        PlayerPrefs.SetInt(PREF_PLAY_TIME, total);
        PlayerPrefs.Save();
        Library.FirebaseEvents.FireFirebaseEvent("fp_play_time", false, "seconds", total);
    }

    public static void trackGameStart()
    {
        Library.FirebaseEvents.FireFirebaseEvent("fp_game_start", false, "count", Increment(PREF_GAMES));
    }

    /// <summary>friendType: the opponent's kind (FriendsDataManager.TypeOfFriend).</summary>
    public static void trackMoves(string friendType)
    {
        Library.FirebaseEvents.FireFirebaseEvent("fp_move", false, "count", Increment(PREF_MOVES), "opponent", friendType);
    }
}
