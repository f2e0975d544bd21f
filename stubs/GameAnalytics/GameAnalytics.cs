// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK). The game names the namespace in a using
// directive but calls nothing in it, so nothing is recorded.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics { }
}
