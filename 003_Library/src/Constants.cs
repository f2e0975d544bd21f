/*
 * Holds the game's shared static data. Server addresses are read from environment variables when
 * the class is first used, and the built-in addresses are used when a variable is unset or empty.
 * Letter scores and bag counts are arrays indexed by letter (A = 0), with the blank last. The
 * premium grids are built at type initialisation by Board from one eighth of each layout. Bot
 * profiles are generated from an index on each request, so the same bot always gets the same
 * stats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WELREREN;

/// <summary>
/// Game-wide values: servers, letter scores and bags, board premium grids, bots, colours, times and
/// keys. Server addresses come from environment settings so a run can point them at this machine.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Returns fallback both when the variable is missing and when it is set to an empty string, so
    /// a variable can never blank out an address.
    /// </summary>
    public static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>
    /// Static readonly fields are set once, at type initialisation, so changing the environment
    /// later in the run has no effect on them.
    /// </summary>
    public static readonly string GAME_SERVER = Setting("GAME_SERVER_URL", "https://game.example/");
    public static readonly string GAME_SERVER_UPLOAD = Setting("GAME_SERVER_UPLOAD_URL", "https://game.example/upload");
    public static readonly string ADJUST_URL = Setting("ADJUST_URL", "https://app.adjust.example/");
    public static readonly string ADJUST_IMPRESSION_URL = Setting("ADJUST_IMPRESSION_URL", "https://view.adjust.example/impression/");

    /// <summary>
    /// The score and bag arrays below have ENG_ALPHABET_SIZE + 1 = 27 entries, the extra one for
    /// the blank; for example, QUIZ scores 10 + 1 + 1 + 10 = 22 before premium squares.
    /// </summary>
    public const int ENG_ALPHABET_SIZE = 26;
    // A..Z, then the blank at index 26.
    public static readonly int[] LETTER_SCORE = { 1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10, 0 };
    // Tile counts per letter, A..Z then blanks: 100 tiles on the classic board.
    public static readonly int[] DEFAULT_LETTER_BAG = { 9, 2, 2, 4, 12, 2, 3, 2, 9, 1, 1, 4, 2, 6, 8, 2, 1, 6, 4, 6, 4, 2, 2, 1, 2, 1, 2 };
    /// <summary>
    /// 43 tiles in all, the sum of the entries.
    /// </summary>
    public static readonly int[] GRID_MINI_9_LETTER_BAG = { 4, 1, 1, 2, 4, 1, 1, 1, 3, 1, 1, 1, 1, 2, 3, 1, 1, 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 };
    // Shorter bags for quick bot games on the classic board.
    public static readonly int[] MINI_TILE_LETTER_BAG = { 5, 1, 1, 2, 6, 1, 2, 1, 5, 1, 1, 2, 1, 3, 4, 1, 1, 3, 2, 3, 2, 1, 1, 1, 1, 1, 1 };
    /// <summary>
    /// 78 tiles in all, against 54 in MINI_TILE_LETTER_BAG and 100 in the default bag.
    /// </summary>
    public static readonly int[] MINI_LETTER_TILE_BAG_2 = { 7, 2, 2, 3, 9, 2, 2, 2, 7, 1, 1, 3, 2, 4, 6, 2, 1, 4, 3, 4, 3, 1, 1, 1, 2, 1, 2 };
    /// <summary>
    /// readonly fixes only the reference: the contents of these lists and arrays can still be
    /// changed at run time, and every reader shares the change.
    /// </summary>
    public static readonly List<string> VOWEL_COLLECTION = new List<string> { "A", "E", "I", "O", "U" };

    // 1 = plain, 2 = double, 3 = triple. Cells are [row, column]; the grids are symmetric.
    public static readonly int[,] GRID_CLASSIC_LETTER_FACTORS = Board(15, new[] { 1, 5, 5, 5 }, 3, new[] { 0, 3, 2, 6, 3, 7, 6, 6 }, 2);
    /// <summary>
    /// Triples fall on the corners and on (0,7), whose mirror 14 - 7 = 7 is itself, giving (0,7),
    /// (14,7), (7,0) and (7,14); the double list ends with (7,7), the centre.
    /// </summary>
    public static readonly int[,] GRID_CLASSIC_WORD_FACTORS = Board(15, new[] { 0, 0, 0, 7 }, 3, new[] { 1, 1, 2, 2, 3, 3, 4, 4, 7, 7 }, 2);
    /// <summary>
    /// On the 9 x 9 grid the triple (2,2) becomes (2,2), (2,6), (6,2) and (6,6), and the double
    /// (1,3) fills eight cells: (1,3), (1,5), (7,3), (7,5) and their transposes.
    /// </summary>
    public static readonly int[,] GRID_MINI_9_LETTER_FACTORS = Board(9, new[] { 2, 2 }, 3, new[] { 0, 4, 1, 3 }, 2);
    /// <summary>
    /// Triples sit on the four corners; doubles sit on the diagonals at 1 and 7 and on the centre
    /// (4,4).
    /// </summary>
    public static readonly int[,] GRID_MINI_9_WORD_FACTORS = Board(9, new[] { 0, 0 }, 3, new[] { 1, 1, 4, 4 }, 2);

    /// <summary>
    /// Builds an n x n factor grid from cells given for one eighth of the board (pairs of row,
    /// column), mirrored across both axes and the diagonal.
    /// </summary>
    static int[,] Board(int n, int[] tripleCells, int triple, int[] doubleCells, int dbl)
    {
        int[,] grid = new int[n, n];
        // Every cell starts at 1, so a cell named in neither list stays plain.
        for (int i = 0; i < n; i++)
            for (int j = 0; j < n; j++)
                grid[i, j] = 1;
        // Triples are written before doubles, so a cell named in both lists ends up as a double.
        foreach (var pair in new[] { new KeyValuePair<int[], int>(tripleCells, triple), new KeyValuePair<int[], int>(doubleCells, dbl) })
        {
            // Steps two entries at a time; an odd trailing entry has no partner and is ignored.
            for (int k = 0; k + 1 < pair.Key.Length; k += 2)
            {
                // Entries must lie in 0..n-1; any other value throws IndexOutOfRangeException
                // while the class initialises, which then surfaces as a
                // TypeInitializationException.
                int a = pair.Key[k], b = pair.Key[k + 1];
                // Each (a, b) is mirrored to up to four cells: with n = 15, (1,5) gives (1,5),
                // (1,9), (13,5) and (13,9). When a is the middle row, both values coincide and the
                // same cell is written twice.
                foreach (int x in new[] { a, n - 1 - a })
                    foreach (int y in new[] { b, n - 1 - b })
                    {
                        grid[x, y] = pair.Value;
                        // Writing the transpose as well makes the grid symmetric about the
                        // diagonal, so (1,5) also marks (5,1), (9,1), (5,13) and (9,13).
                        grid[y, x] = pair.Value;
                    }
            }
        }
        return grid;
    }

    #region Bots

    /// <summary>
    /// 57 names, indices 0..56, which is the range GET_BOT_INFO accepts.
    /// </summary>
    static readonly string[] BOT_NAMES = {
        "Emma", "Liam", "Olivia", "Noah", "Ava", "Mason", "Sophia", "Lucas", "Mia", "Ethan", "Isla", "Logan",
        "Amelia", "Jacob", "Harper", "Aiden", "Ella", "James", "Grace", "Henry", "Chloe", "Owen", "Lily", "Leo",
        "Zoe", "Jack", "Nora", "Ryan", "Ruby", "Caleb", "Hazel", "Dylan", "Ivy", "Nathan", "Alice", "Adam",
        "Clara", "Isaac", "Maya", "Eli", "Leah", "Max", "Anna", "Sam", "Rose", "Ben", "Jade", "Tom",
        "Iris", "Finn", "Eva", "Luke", "Kate", "Alex", "Sara", "Cole", "Robin" };

    /// <summary>
    /// Multiplayer bot profiles 0..56 ("%BOT%_n", with numbers above 17 shifted up by one, and pic
    /// "botProfiles/bot_" + index + 1); -1 is the smart bot. Stats are derived from the index so each bot keeps the same profile.
    /// </summary>
    public static Dictionary<string, string> GET_BOT_INFO(int index = -1)
    {
        // Any index outside 0..56, including the default -1, gives the smart bot with seed 0.
        if (index < 0 || index >= BOT_NAMES.Length)
            return BotInfo("Smart Bot", "smartbot", "%BOT%", 0);
        // Example: index 17 keeps refid %BOT%_17 and index 18 becomes %BOT%_19, so no bot gets
        // %BOT%_18; the picture still uses index + 1, which is bot_19 for index 18.
        int number = index > 17 ? index + 1 : index;
        return BotInfo(BOT_NAMES[index], "botProfiles/bot_" + (index + 1), "%BOT%_" + number, index);
    }

    public static Dictionary<string, string> GET_BROADCAST_BOT_INFO(int index)
    {
        // Wraps any int, negatives included, into 0..27: -1 gives 27 and 30 gives 2.
        int i = ((index % 28) + 28) % 28;
        // Names are taken from the end of the list, so i = 0 uses the last name and i = 27 uses
        // index 29; seeds run from 7 to 34.
        return BotInfo(BOT_NAMES[BOT_NAMES.Length - 1 - i] + " B.", "broadcast_bot_" + i, "%BOT%_B" + i, i + 7);
    }

    /// <summary>
    /// Built once and shared, so editing this dictionary changes it for every later reader, whereas
    /// the methods above build a new one per call; seed 3 gives games 79, winPntg 56, avgGameSc 213
    /// and avgWordSc 21.
    /// </summary>
    public static readonly Dictionary<string, string> GET_D0_FTUE_BOT_INFO = BotInfo("Wordy", "d0ftuebot", "%D0FTUEBOT%", 3);

    static Dictionary<string, string> BotInfo(string name, string pic, string refid, int seed)
    {
        // Each stat is base + (seed * k) % m, since * and % bind equally and group left to right.
        // For seed 20: games 40 + 260 % 160 = 140, winPntg 35 + 140 % 40 = 55, avgGameSc 180 + 220
        // % 150 = 250, avgWordSc 12 + 60 % 14 = 16, pl 22 and ttu 1040. jo adds nine days of
        // seconds per seed, in long arithmetic.
        return new Dictionary<string, string> {
            { "name", name }, { "pic", pic }, { "refid", refid },
            { "games", (40 + seed * 13 % 160).ToString() }, { "winPntg", (35 + seed * 7 % 40).ToString() },
            { "avgGameSc", (180 + seed * 11 % 150).ToString() }, { "avgWordSc", (12 + seed * 3 % 14).ToString() },
            { "jo", (1546300800L + seed * 86400L * 9).ToString() }, { "pl", (2 + seed % 30).ToString() },
            { "ttu", (300 + seed * 37 % 2500).ToString() } };
    }

    // Bot indices kept out of random multiplayer matching (56 is the tutorial opponent). A new list
    // each read, since callers add to it.
    public static List<int> EXCLUDED_MP_BOTS { get { return new List<int> { 56 }; } }

    public static readonly List<string> BROADCAST_MOVES = new List<string> {
        "{\"word\":\"QUIZ\",\"score\":\"44\"}", "{\"word\":\"JOKER\",\"score\":\"38\"}", "{\"word\":\"WAXES\",\"score\":\"30\"}",
        "{\"word\":\"FLAME\",\"score\":\"22\"}", "{\"word\":\"HOUSE\",\"score\":\"16\"}" };

    #endregion

    #region Word sets

    /// <summary>
    /// These sets use the default case-sensitive string comparer, so only the exact lower-case
    /// forms match.
    /// </summary>
    public static readonly HashSet<string> EXPLICIT_WORDS_SET = new HashSet<string> { "damn", "hell", "crap" };
    public static readonly HashSet<string> SWEAR_WORDS = new HashSet<string> { "damn", "hell", "crap", "idiot", "stupid" };
    public static readonly HashSet<string> SCAMMERS_WORD_SET = new HashSet<string> { "paypal", "giftcard", "bitcoin", "whatsapp", "telegram" };

    #endregion

    #region Times, screens and keys

    public const int SECONDS_PER_HOUR = 3600;
    public const int SECONDS_PER_DAY = 86400;
    /// <summary>
    /// SECONDS_PER_DAY, SECONDS_IN_DAY, ONE_DAY_IN_SECONDS and DAY_CONSTANT all hold the same
    /// 86400.
    /// </summary>
    public const int SECONDS_IN_DAY = 86400;
    public const int ONE_DAY_IN_SECONDS = 86400;
    public const int DAY_CONSTANT = 86400;
    public const int SECONDS_IN_WEEK = 7 * 86400;
    public const float LOADING_TIPS_TIME_INTERVAL = 3f;

    public const int SCREEN_ACCEPT = 0;
    public const int SCREEN_MAIN = 2;
    public const int SCREEN_CREATE = 4;
    public const int SCREEN_FRIENDS = 7;
    public const int SCREEN_GAMEOVER = 9;
    public const int SCREEN_CREATE_PLUS = 10;
    // Codes of PSUtil.GetTrackingClient.
    public const int TRACKING_CLIENT_GP = 0;
    public const int TRACKING_CLIENT_IOS = 1;
    // This game's id in the cross-promotion list.
    public const int CURRENT_GAME_ID = 1;

    public const string ARRAY_DELIMITER_CONFIG = "|";
    public const string KEY_VALUE_DELIMITER = "~";
    public const string ModelGameMemberName = "nm";
    public const string ModelGameMemberFbId = "fbid";
    public const string PLAYERPREF_KEY_BUGSNAG = "BUGSNAG_ENABLED";
    public const string PLAYERPREF_KEY_LP_DQ = "LP_DAILY_QUESTS";

    public static readonly List<int> LOCAL_NOTIF_WS_EVENT_START_NOTIF_IDS = new List<int> { 7101, 7102, 7103 };
    /// <summary>
    /// 2 is the value of SCREEN_MAIN.
    /// </summary>
    public static readonly List<int> SHOW_BANNER_AD_SCREEN_LIST = new List<int> { 2, 3 };
    public static readonly List<Type> SHOW_BANNER_AD_SCREEN_TYPES = new List<Type> { typeof(MpGameList) };
    public static readonly List<string> BOTTOM_PANEL_BUTTON_NAMES = new List<string> { "HomeButton", "FriendsButton", "QuestsButton", "StoreButton", "ProfileButton" };
    public static readonly List<string> BOTTOM_PANEL_CENTRE_BUTTON_NAMES = new List<string> { "PlayButton", "CreateButton" };

    // Tile distance (metres) at which each landmark of the profile's momentum section is reached.
    public static readonly int[] MOMENTUM_GOALS = { 0, 24, 48, 73, 139, 300, 553, 828, 1149, 1834, 2737, 3776, 6190, 8849, 10000, 20000, 50000, 85000, 600000 };

    public static readonly List<string> LOADING_TIPS_LIST = new List<string> {
        "Premium squares count only for the tiles placed on them.",
        "Using all seven tiles in one move earns a bonus.",
        "Blank tiles can stand for any letter but score nothing.",
        "Swapping tiles uses your turn." };
    public static readonly List<string> LOADING_TIPS_LIST_FIRST_LAUNCH = new List<string> {
        "The first word must cover the centre square.",
        "Words read left to right or top to bottom." };

    #endregion

    #region Vectors and colours

    public static readonly Vector3 VECTOR3_ONE = Vector3.one;
    public static readonly Vector3 VECTOR3_ZERO = Vector3.zero;
    public static readonly Vector2 vector2_ZERO = Vector2.zero;
    public static readonly Vector3 VECTOR3_TILE_SIZE_NORMAL = new Vector3(1f, 1f, 1f);

    public static readonly Color COLOR_TEXT_WHITE = new Color(1f, 1f, 1f, 1f);
    public static readonly Color COLOR_DOT = new Color(0.55f, 0.55f, 0.55f, 1f);
    public static readonly Color COLOR_MFS_TICK_GREEN = new Color(0.31f, 0.73f, 0.29f, 1f);
    public static readonly Color COLOR_CHECKBOX_DISABLED = new Color(0.8f, 0.8f, 0.8f, 1f);
    public static readonly Color COLOR_POWERUP_COUNT_WHITE = new Color(1f, 1f, 1f, 1f);
    public static readonly Color COLOR_POWERUP_COUNT_BLACK = new Color(0.13f, 0.13f, 0.13f, 1f);
    public static readonly Color COLOR_LAST_WORD_PLAYED_TEXT = new Color(0.45f, 0.45f, 0.45f, 1f);
    public static readonly Color COLOR_HEADER_NEW_UI = new Color(0.22f, 0.24f, 0.45f, 1f);
    public static readonly Color COLOR_BUTTON_ENABLED = new Color(1f, 1f, 1f, 1f);
    public static readonly Color COLOR_BUTTON_DISABLED = new Color(1f, 1f, 1f, 0.4f);
    public static readonly Color COLOR_CHAT_BUTTON_PRESSED_STATE = new Color(0.85f, 0.85f, 0.85f, 1f);
    public static readonly Color COLOR_GAMEBOARD_BUTTON_PRESSED_STATE = new Color(0.8f, 0.8f, 0.8f, 1f);
    public static readonly Color COLOR_BOTTOM_PANEL_BUTTON_NORMAL_STATE = new Color(0.6f, 0.6f, 0.6f, 1f);
    public static readonly WELRERENColorInPalette WELREREN_COLOR_WHITE = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._1);
    public static readonly WELRERENColorInPalette WELREREN_COLOR_TRANSPARENT = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._2);

    #endregion

    public enum GameActionType { OnButtonPressed }

    /// <summary>
    /// Board action codes passed to GameController.GameboardActionPerformed.
    /// </summary>
    public static class GameboardActionType
    {
        public const int POWERUP = 12;
    }
}
