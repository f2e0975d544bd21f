/*
 * Maps spell test rounds onto quests and turns runtime reward codes into typed rewards.
 * RoundsPerQuest gives the quest sizes of three, three and four rounds; round numbers are
 * converted from these into a quest index and a position within that quest. After
 * SpellTestNextRoundPopup stores the last granted reward, ShowRewardAnimationOnGameBoard plays the
 * matching coin or powerup animation once the game board is on top.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

public class SpellTestQuestReward {
    public enum SpellTestRewardType {
        SuperSwap,
        WordRadar,
        WordReveal,
        Coins
    }
    public static readonly List<int> RoundsPerQuest = new List<int> {3,3,4};
    
    private static readonly Dictionary<int, SpellTestRewardType> IntToRewardTypeMapping = new Dictionary<int, SpellTestRewardType> { { -2, SpellTestRewardType.SuperSwap }, { -1, SpellTestRewardType.WordRadar }, { 0, SpellTestRewardType.WordReveal } };

    public static bool ShowRewardOnGameBoard = false;
    public int Count;
    public SpellTestRewardType Type;

    public static bool IsThreeRoundQuest(int questId) => RoundsPerQuest[questId] == 3;

    /// <summary>
    /// Walks the quests, adding their sizes until the total reaches roundId. Round 4 passes totals
    /// 3 and then 6, which returns quest 1. Rounds beyond 10 stay on the last quest.
    /// </summary>
    public static int GetQuestIdFromRoundId(int roundId) {
        var roundIndex = 0;
        var index = -1;
        while (roundIndex < roundId) {
            if (++index >= RoundsPerQuest.Count) {
                index--;
                break;
            }
            roundIndex += RoundsPerQuest[index];
        }

        return index;
    }

    /// <summary>
    /// Makes the same walk, then counts back from the end of the quest it found. Round 4 stops at
    /// total 6 in quest 1, giving 3 - (6 - 4) = 1. roundId must be at least 1.
    /// </summary>
    public static int RoundInQuest(int roundId) {
        var roundIndex = 0;
        var index = -1;
        while (roundIndex < roundId) {
            if (++index >= RoundsPerQuest.Count) {
                index--;
                break;
            }
            roundIndex += RoundsPerQuest[index];
        }

        return RoundsPerQuest[index] - (roundIndex - roundId);
    }

    /// <summary>
    /// Codes -2, -1 and 0 give one SuperSwap, WordRadar or WordReveal. Any other code gives its
    /// absolute value in coins, so 50 and -50 both give 50 coins.
    /// </summary>
    public static SpellTestQuestReward GetRewardFromRuntimeInt(int questReward) {
        var reward = new SpellTestQuestReward();
        if (IntToRewardTypeMapping.ContainsKey(questReward)) {
            reward.Type = IntToRewardTypeMapping[questReward];
            reward.Count = 1;
        } else {
            reward.Type = SpellTestRewardType.Coins;
            reward.Count = Math.Abs(questReward);
        }

        return reward;
    }

    public static void ShowRewardAnimationOnGameBoard() {
        if (!ShowRewardOnGameBoard || PSScreenManager.GetTopMostBaseScreen().GetType() != typeof(GameboardScreen)) {
            return;
        }

        if (SpellTestNextRoundPopup.LastRewardGranted.Type == SpellTestRewardType.Coins) {
            // The counter is set to the balance minus the reward, so the burst shows the reward
            // being added on top.
            CoinsCounterObj.RaiseOnSetCoinsCounterText(Economy.TotalCash - SpellTestNextRoundPopup.LastRewardGranted.Count);
            CoinsCounterObj.RaiseCoinBurstAnimationWithVariation(SpellTestNextRoundPopup.LastRewardGranted.Count, 10);
        }
        else {
            var count = SpellTestNextRoundPopup.LastRewardGranted.Count;
            switch (SpellTestNextRoundPopup.LastRewardGranted.Type) {
                case SpellTestRewardType.SuperSwap:
                    PSScreenManager.ShowPopupImmediate<StorePowerupClaimAnimation>(new object[]{count, PowerupTypes.SuperSwap});
                    break;
                case SpellTestRewardType.WordRadar:
                    PSScreenManager.ShowPopupImmediate<StorePowerupClaimAnimation>(new object[]{count, PowerupTypes.WordRadar});
                    break;
                case SpellTestRewardType.WordReveal:
                    PSScreenManager.ShowPopupImmediate<StorePowerupClaimAnimation>(new object[]{count, PowerupTypes.Alliance});
                    break;
            }
        }
    }
}
