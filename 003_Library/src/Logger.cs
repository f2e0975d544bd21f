/*
 * Formats Unity console messages with a colored feature-name prefix and passes them to Debug.Log,
 * Debug.LogWarning or Debug.LogError. Each public method goes through GetString, which rebuilds
 * one shared StringBuilder from a color tag, the name looked up for the integer tag, and the
 * message. Tags are plain ints, so the nested alias classes print the name of whichever tag they
 * equal.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// This class is used for custom logging.
/// </summary>

public class Logger{

    /// <summary>
    /// The default tag has no featureList entry, so GetString prints the fixed prefix "WordWars-"
    /// for it instead.
    /// </summary>
    public const int TAG_WORD_WARS = -1;
    public const int TAG_FTUE = 0;
    public const int TAG_NEW_LAYOUT = 1;
    public const int TAG_RESP_TIME_TRAINING = 2;
    public const int TAG_IN_GAME_NOTIF = 3;
    public const int TAG_SEGMENTATION = 4;
    public const int TAG_MOPUB = 5;
    public const int TAG_BROADCAST = 6;
    public const int TAG_PLAYER_LEVELS = 7;
    public const int TAG_CHAT = 8;
    public const int TAG_WEEKLY_QUESTS = 9;
    public const int TAG_QUEST_CENTER = 10;
    public const int TAG_LEADERBOARD = 11;
    public const int TAG_KEYBOARD = 12;
    public const int TAG_OPENGAMES = 13;
    public const int TAG_STORE_SCREEN_V2 = 14;
    public const int TAG_PROFILE = 15;
    public const int TAG_W2E_TILE_RACK = 16;

    // Other names callers give the tags above.
    public const int ERROR_TAG = TAG_PROFILE;
    /// <summary>
    /// Aliases share values with the tags, so the printed prefix is the aliased tag's name:
    /// Level.ERROR equals 2 and prints RESPONSE_TIME_TRAINING, and Type.FLOW equals 5 and prints
    /// MOPUB.
    /// </summary>
    public static class Type { public const int FLOW = TAG_MOPUB, MP = TAG_OPENGAMES, STORE_SCREEN = TAG_STORE_SCREEN_V2; }
    public static class Events { public const int PROFILE_SYNC = TAG_PROFILE; }
    public static class ActionLogType { public const int FullProfileSync = TAG_PROFILE; }
    public static class Environment { public const int FEATURE_ENV = TAG_CHAT; }
    public static class Level { public const int ERROR = TAG_RESP_TIME_TRAINING; }
    public static class LogFeature { public const int AppSession = TAG_WORD_WARS; }
    public static class EventType { public const int AssetBundle = TAG_WORD_WARS; }

    /// <summary>
    /// Maps every tag except TAG_WORD_WARS to its printed name; a tag value missing here makes
    /// GetString throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, string> featureList = new Dictionary<int, string>()
    {
            { TAG_FTUE, "FTUE" },
            { TAG_NEW_LAYOUT, "NEW_LAYOUT" },
            { TAG_RESP_TIME_TRAINING, "RESPONSE_TIME_TRAINING" },
            { TAG_IN_GAME_NOTIF, "IN_GAME_NOTIF" },
            { TAG_SEGMENTATION, "SEGMENTATION" },
            { TAG_MOPUB, "MOPUB" },
            { TAG_BROADCAST, "BROADCAST" },
            { TAG_PLAYER_LEVELS, "PLAYER_LEVELS" },
            { TAG_CHAT, "CHAT"},
            { TAG_WEEKLY_QUESTS, "WEEKLY QUESTS"},
            { TAG_QUEST_CENTER, "QUEST CENTER"},
            { TAG_LEADERBOARD, "LEADERBOARD"},
            { TAG_KEYBOARD, "KEYBOARD"},
            { TAG_OPENGAMES, "OPEN GAMES"},
            { TAG_STORE_SCREEN_V2, "STORE SCREEN V2"},
            { TAG_PROFILE, "PROFILE"},
            { TAG_W2E_TILE_RACK, "W2E_TILE_RACK"},
    };
    /// <summary>
    /// Every call shares this builder, so the next log call overwrites the StringBuilder that
    /// GetString hands back.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();

    public static void LogError(int TAG = TAG_WORD_WARS, string MESSAGE = "")
    {
        Debug.LogError(GetString(TAG, MESSAGE, "<color=#FF0000>"));
    }

    public static void LogWarning(int TAG = TAG_WORD_WARS, string MESSAGE = "")
    {
        Debug.LogWarning(GetString(TAG, MESSAGE, "<color=#FFFF00>"));
    }

    public static void Log(int TAG = TAG_WORD_WARS, string MESSAGE = "")
    {
        Debug.Log(GetString(TAG, MESSAGE, "<color=#000000>"));
    }

    // Untagged messages go under the default tag.
    public static void Log(string MESSAGE) => Log(TAG_WORD_WARS, MESSAGE);
    public static void LogWarning(string MESSAGE) => LogWarning(TAG_WORD_WARS, MESSAGE);
    public static void LogError(string MESSAGE) => LogError(TAG_WORD_WARS, MESSAGE);

    private static StringBuilder GetString(int TAG = TAG_WORD_WARS, string MESSAGE = "", string COLOR_CODE = "")
    {
        // Clears the shared builder so that no text from the previous message remains.
        sb.Length = 0;
        sb.Append(COLOR_CODE);

        if (TAG == TAG_WORD_WARS)
        {
            sb.Append("WordWars-");
        }
        else
        {
            // For example, LogError with TAG_CHAT gives "<color=#FF0000>CHAT</color> : msg", where
            // only the name sits inside the color tags.
            sb.Append(featureList[TAG]);
        }
        sb.Append("</color>");
        sb.Append(" : ");
        sb.Append(MESSAGE);

        return sb;
    }
}
