// Values passed to Track.TrackCounter under the names the callers use; the tracked strings are the
// lower-case words the rest of the code passes as literals.

public static class TrackCat
{
    /// <summary>
    /// TrackCat.DIALOG, TrackingCategory.Dialog and Language.MainLang.Track.dialog all hold
    /// "dialog", the same literal other code passes directly, so events from any of them share one
    /// category.
    /// </summary>
    public const string DIALOG = "dialog", DEBUG = "debug", CASH = "cash", SUPER_SWAP = "super_swap", WORD_RADAR = "word_radar";
}

public static class TrackName
{
    public const string W2E = "w2e", W2E_VNA = "w2e_vna", W2E_COOLDOWN = "w2e_cooldown", COINS = "coins", FREE_COINS = "free_coins",
        STORE = "store", POWERUPS = "powerups", PU_CLAIM = "pu_claim", FAILED = "failed", SUCCESS = "success", EARN = "earn",
        GRANT = "grant", CLICK = "click", VIEW = "view";
}

public static class TrackingCategory { public const string Dialog = "dialog"; }

public static class TrackingTag
{
    public const string View = "view", Click = "click", Continue = "continue", LearnMore = "learn_more", GotIt = "got_it";
}

public static class TrackingMetadata { public const string SystemTriggered = "system_triggered", UserTriggered = "user_triggered"; }

/// <summary>
/// Holds the same string as TrackingMetadata.SystemTriggered.
/// </summary>
public static class UserTriggeredType { public const string System_triggered = "system_triggered"; }

public static class SPTrackNames
{
    public const string Page_FTUE = "page_ftue", Page_Impression = "page_impression", BannerClick_View = "bannerclick_view", View = "view";
}

public static class Tracker
{
    /// <summary>
    /// The leading underscore is in the names only; the values have none.
    /// </summary>
    public static class EventNames { public const string _QUEST_CENTER = "quest_center", _YOUR_MOVE = "your_move"; }
}

public static class Language
{
    public static class MainLang
    {
        /// <summary>
        /// Inside Language.MainLang, the name Track refers to this nested class, so code there must
        /// qualify the name to reach Track.TrackCounter.
        /// </summary>
        public static class Track
        {
            public const string dialog = "dialog", view = "view", leaderboard_over = "leaderboard_over", booster_over = "booster_over",
                berserk_missed = "berserk_missed";
        }
    }
}
