/*
 * Picks one of three unlock messages for a small leaderboard panel from the player's total move
 * count, the level-progression feature flag and the current leaderboard state.
 */
using WELREREN;
using UnityEngine;

public class LeaderboardPanelSmall : MonoBehaviour
{
    [SerializeField]
    private WELRERENText movesUnlock;

    private const string movesUnlockText = " moves to unlock";

    public void SetUp()
    {
        // Only the first branch shows this value; e.g. a minimum of 20 with 15 moves played gives
        // "5 moves to unlock".
        int movesLeft = Runtime.MinMovesToUnlockLeaderboard - Game.TotalTurnCount;
        if (!LevelProgressionManager.IsFeatureOn && Game.TotalTurnCount < Runtime.MinMovesToUnlockLeaderboard)
        {
            movesUnlock.text = movesLeft.ToString() + movesUnlockText;
        }
        else if (!LevelProgressionManager.IsFeatureOn && string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId)
            && LeaderboardDataManager.CurrentLeaderboard != null && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.ACTIVE)
        {
            movesUnlock.text = "Play 1 more move to unlock";
        }
        else
        {
            movesUnlock.text = "Will be available soon";
        }
    }
}
