using System.Collections.Generic;
using System.Linq;

/// <summary>
/// What the player's turns on the board count toward beyond the game itself: the leaderboard
/// score and its boosters, the daily quests, the day's move counts, the power-up prompts, and the
/// rounds and owl of a solo series game.
/// </summary>
public partial class GameController
{
    private static readonly DailyQuestType[] CoverQuests =
        { DailyQuestType.dailyWarsCoverDL, DailyQuestType.dailyWarsCoverDW, DailyQuestType.dailyWarsCoverTL, DailyQuestType.dailyWarsCoverTW };

    /// <summary>
    /// A word the player played for score. On the leaderboard the player is in, the score counts,
    /// raised by half in berserk mode or while a bought booster lasts (which spends one); the
    /// daily quests get the tiles, points, words and premium squares, and the day's and the week's
    /// counts the move.
    /// </summary>
    private static void CountScoredMove(MultiPlayerGame game, int score, Dictionary<string, int> words)
    {
        if (LeaderboardDataManager.CanShowLbScoreInGameboard())
        {
            bool boosted = Game.IsBerserkModeActive() || Game.IsBoosterActive();
            Game.UpdateLeaderboardData(score, boosted, out int boostedValue);
            if (boosted)
                Game.SetLeaderboardScore(Game.LeaderboardScore + boostedValue, "booster");
        }
        DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsPlayTiles, game.lettersUsed.Length);
        DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsScorePoints, score);
        foreach (KeyValuePair<string, int> word in words)
        {
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsFormWordWithScore, word.Value);
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsFormWotd, 1, word.Key);
        }
        int[] covered = { game.dl, game.dw, game.tl, game.tw };
        for (int i = 0; i < covered.Length; i++)
            for (int n = 0; n < covered[i]; n++)
            {
                DailyQuestsManager.UpdateDailyQuestProgress(CoverQuests[i]);
                DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsCoverBonus);
            }
        Game.MovesPlayedToday++;
        Game.MoveScoresToday += score;
        Game.UpdateWeeklyWordsFormedAndPointsScored(score);
        Game.DlPlacedToday += game.dl;
        Game.DwPlacedToday += game.dw;
        Game.TlPlacedToday += game.tl;
        Game.TwPlacedToday += game.tw;
        ClassifierDataTracking.UpdateAverageWordLength(words.Keys.Max(w => w.Length));
        ClassifierDataTracking.UpdateBonusTilesUsed(covered.Sum());
    }

    /// <summary>
    /// A power-up used on the player's turn: the game keeps the turn it was used in, and it counts
    /// for the prompts' rest between uses, the day of the last use and the daily quests.
    /// </summary>
    private static void CountPowerupUse(MultiPlayerGame game, PowerupTypes type)
    {
        game.UpdatePowerupInfo();
        PowerupPromptsManager.UpdatePowerupUsedTurnCount();
        LocalSessionDataManager.UpdatePowerupUsedDauDay();
        DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsUsePowerup);
        if (type == PowerupTypes.SuperSwap)
        {
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsUseSuperSwap);
            ClassifierDataTracking.UpdateSuperSwapUsedCount(1);
        }
        else if (type == PowerupTypes.WordRadar)
        {
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsUseWordRadar);
            ClassifierDataTracking.UpdateWordRadarUsedCount(1);
        }
        else
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsUseAlliance);
    }

    /// <summary>
    /// Power-ups are open from the first move: a player who has not played one yet gets the
    /// starter power-ups and the starting coins, each once.
    /// </summary>
    private static void GrantStarterPowerups()
    {
        if (Game.TotalTurnCount > 0)
            return;
        PowerupDataManager.GrantPowerupsAfterUnlock();
        PowerupDataManager.GrantCoinsWhenPowerupAreUnlocked();
    }

    /// <summary>
    /// A recall or shuffle of the rack; after enough in one turn a power-up prompt is offered.
    /// </summary>
    private static void CountRecallOrShuffle()
    {
        PowerupPromptsManager.RecallShuffleCountInATurn++;
        PowerupPromptsManager.CheckAndShowPowerupPrompt(true);
    }

    /// <summary>
    /// The board hands the turn to the player. A five-round solo game counts the round the turn
    /// opens (the player moves first in each) and, in a catch-the-owl game, places the owl on a
    /// cell of one of the player's stronger moves. The player's moves are then searched, and the
    /// power-up prompt the board calls for is offered.
    /// </summary>
    private void StartPlayerTurn(MultiPlayerGame game, bool movesComputed = false)
    {
        int round = game.TurnCount / 2 + 1;
        if (game.isSoloPlayGame() && SoloPlayManager.ManagerData.Is5ModeGameplayEnabledForCurrentLevel &&
            SoloPlayManager.ManagerData.RoundNo != round && round <= SoloPlayManager.NUMBER_OF_ROUNDS)
        {
            SoloPlayManager.ManagerData.RoundNo = round;
            if (game.isCatchTheOwlGame() && !game.IsBackgroundWorkerRunnning && game.GeneratePossibleMoves(game.Rack).Count > 0)
                SoloPlayManager.CalculateOwlPosition(game);
        }
        if (!movesComputed)
            CheckAndComputePossibleMoves();
        PowerupPromptsManager.CheckAndShowPowerupPrompt();
    }

    /// <summary>
    /// In a catch-the-owl game each side's turn records whether its tiles covered the owl (a bot
    /// set to catch every owl always does), once per round.
    /// </summary>
    private static void CountOwlCatch(MultiPlayerGame game, bool userTurn)
    {
        if (!game.isCatchTheOwlGame())
            return;
        SoloPlayManagerData solo = SoloPlayManager.ManagerData;
        bool caught = (!userTurn && solo.CatchAllOwls) || (game.NewLetterIds != null && game.NewLetterIds.Contains(solo.OwlPosition));
        SoloPlayManager.UpdateOwlCatchStatus(userTurn, caught);
    }
}
