/*
 * Decides whether, and which, powerup prompt to show during the player's turn in a multiplayer
 * word game. Tuning values are parsed on demand from the colon-separated string
 * Runtime.PowerupPromptsData. Persisted state (cooldown turns, frequency bucket, rolling powerup
 * usage) lives in a PowerupPromptsData object that Load reads from a file and Save writes back as
 * JSON. CheckAndShowPowerupPrompt gates on game state, rotates the frequency bucket if due, tests
 * the prompt rules in a fixed order and hands the winner to PowerupManager. The game then reports
 * back through UpdateDataAfterPromptView, UpdateDataAfterPromptClosed, UpdatePowerupUsedTurnCount
 * and PostTurnPlayedByPlayer, which feed the cooldowns and bucket changes used by later checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class PowerupPromptsManager : MonoBehaviour
{
    /// <summary>
    /// Stays null until GameData first runs, which creates it and parses PromptsData into it.
    /// </summary>
    private static PowerupPromptsData _gameData = null;
    private const string FILE_POWERUP_PROMPTS = "powerupprompts.dat";
    /// <summary>
    /// Raw JSON text set by Load. GameData parses it only once, so Load must run before the first
    /// GameData access for saved state to take effect.
    /// </summary>
    static string PromptsData = string.Empty;
    
    /// <summary>
    /// Recall/shuffle actions counted in the current turn. GetUserActionSpecificPromptToShow needs
    /// 5 or more. It is reset when a shuffle-recall prompt is viewed and after every played turn.
    /// </summary>
    public static int RecallShuffleCountInATurn = 0;
    /// <summary>
    /// Prompt already handed to PowerupManager and not yet viewed. None means nothing is pending.
    /// It is cleared by UpdateDataAfterPromptView and PostTurnPlayedByPlayer.
    /// </summary>
    public static PowerupPromptType ScheduledPrompt = PowerupPromptType.None;
    /// <summary>
    /// Each tuning property re-splits Runtime.PowerupPromptsData on ':' at every read. Tokens 0-4
    /// are single integers and tokens 5-10 are '$'-separated lists. This token is the total turn
    /// count before any prompt may show, with a default of 20 when the string is empty. A token
    /// that fails to parse yields 0, not the default, because int.TryParse writes 0 on failure.
    /// </summary>
    public static int UnlockTurnCountPowerupPrompts
    {
        get
        {
            int retVal = 20;
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                int.TryParse(tempTokens[0], out retVal);
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 1 sets how many turns the HIGH_FREQUENCY bucket lasts, counted from its first shown
    /// prompt, before CheckAndUpdatePromptFrequencyBucket rotates it. The default is 400.
    /// </summary>
    public static int HabitFormationForHighFreq
    {
        get
        {
            int retVal = 400;
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                int.TryParse(tempTokens[1], out retVal);
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 2 is the same rotation threshold for the LOW_FREQUENCY bucket, with a default of 400.
    /// </summary>
    public static int HabitFormationForLowFreq
    {
        get
        {
            int retVal = 400;
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                int.TryParse(tempTokens[2], out retVal);
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 3 is the rotation threshold for NO_PROMPTS. Once it passes, the bucket cycles back to
    /// HIGH_FREQUENCY.
    /// </summary>
    public static int HabitFormationForNoPrompts
    {
        get
        {
            int retVal = 400;
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                int.TryParse(tempTokens[3], out retVal);
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 4 is the number of consecutive untapped prompts after which
    /// UpdateDataAfterPromptClosed moves one bucket down. The default is 10.
    /// </summary>
    public static int PromptCountToMoveToLowFreq
    {
        get
        {
            int retVal = 10;
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                int.TryParse(tempTokens[4], out retVal);
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Sets the length of the rolling per-turn usage list. It is also the cap above which the usage
    /// limits in PowerupsUsedInLast50Turns are ignored.
    /// </summary>
    const int POWERUPS_USED_IN_LAST_X_MOVES = 50;
    /// <summary>
    /// Token 5, split on '$'. Index 0 is the usage limit for prompts with text and index 1 for
    /// textless micro-interaction prompts. The default is 50/5 = 10 for both. Every list property
    /// below uses this same [text, micro] layout, so each of these tokens must carry at least two
    /// '$'-separated values.
    /// </summary>
    public static List<int> PowerupsUsedInLast50Turns
    {
        get
        {
            List<int> retVal = new List<int>();
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                string[] tempValues = tempTokens[5].Split('$');
                foreach (string tempValue in tempValues)
                {
                    int value;
                    int.TryParse(tempValue, out value);
                    
                    retVal.Add(value);
                }
            }
            else
            {
                retVal = new List<int>() { POWERUPS_USED_IN_LAST_X_MOVES/5, POWERUPS_USED_IN_LAST_X_MOVES/5 };
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 6 gives the minimum turns between prompts in HIGH_FREQUENCY as [text, micro]. The
    /// defaults are 4 and 2.
    /// </summary>
    public static List<int> MinMovesBetween2HighFreqPrompts
    {
        get
        {
            List<int> retVal = new List<int>();
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                string[] tempValues = tempTokens[6].Split('$');
                foreach (string tempValue in tempValues)
                {
                    int value;
                    int.TryParse(tempValue, out value);
                    
                    retVal.Add(value);
                }
            }
            else
            {
                retVal = new List<int>() { 4, 2 };
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 7 gives the same minimum spacing for LOW_FREQUENCY. The defaults are 8 and 4.
    /// </summary>
    public static List<int> MinMovesBetween2LowFreqPrompts
    {
        get
        {
            List<int> retVal = new List<int>();
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                string[] tempValues = tempTokens[7].Split('$');
                foreach (string tempValue in tempValues)
                {
                    int value;
                    int.TryParse(tempValue, out value);
                    
                    retVal.Add(value);
                }
            }
            else
            {
                retVal = new List<int>() { 8, 4 };
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 8 gives the spacing for NO_PROMPTS. A value of -1 makes
    /// IsGlobalCooldownPassedForPrompt refuse that kind of prompt outright. The default {-1, 4}
    /// therefore allows only micro-interactions, at most every 4 turns.
    /// </summary>
    public static List<int> MinMovesBetween2Prompts
    {
        get
        {
            List<int> retVal = new List<int>();
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                string[] tempValues = tempTokens[8].Split('$');
                foreach (string tempValue in tempValues)
                {
                    int value;
                    int.TryParse(tempValue, out value);
                    
                    retVal.Add(value);
                }
            }
            else
            {
                retVal = new List<int>() { -1, 4 };
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 9 is the number of turns before the same prompt type may show again, as [text, micro].
    /// The default is 15 for each.
    /// </summary>
    public static List<int> MinMovesBetween2PromptsOfSameType
    {
        get
        {
            List<int> retVal = new List<int>();
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                string[] tempValues = tempTokens[9].Split('$');
                foreach (string tempValue in tempValues)
                {
                    int value;
                    int.TryParse(tempValue, out value);
                    
                    retVal.Add(value);
                }
            }
            else
            {
                retVal = new List<int>() { 15, 15 };
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Token 10 holds durations as [text, micro], with defaults 5 and 3.
    /// </summary>
    public static List<int> PromptsDuration
    {
        get
        {
            List<int> retVal = new List<int>();
            
            string tempPromptsData = Runtime.PowerupPromptsData;
            if (!string.IsNullOrEmpty(tempPromptsData))
            {
                string[] tempTokens = tempPromptsData.Split(':');

                string[] tempValues = tempTokens[10].Split('$');
                foreach (string tempValue in tempValues)
                {
                    int value;
                    int.TryParse(tempValue, out value);
                    
                    retVal.Add(value);
                }
            }
            else
            {
                retVal = new List<int>() { 5, 3 };
            }

            return retVal;
        }
    }
    
    /// <summary>
    /// Maps each prompt type to the powerup it advertises, the priority value compared in
    /// CheckAndShowPowerupPrompt, and its text. An empty text marks a micro-interaction, which
    /// selects index 1 of every [text, micro] setting. The entries are shared objects, and
    /// GetPromptToShow writes SetPromptText results back into their promptText.
    /// </summary>
    public static Dictionary<PowerupPromptType, PowerupPrompt> PromptsDict = new Dictionary<PowerupPromptType, PowerupPrompt>()
    {
        { PowerupPromptType.useAllianceToFinishTiles, new PowerupPrompt(PowerupTypes.Alliance, 3, 1, "Finish the game in this turn") },
        { PowerupPromptType.lessThan7TilesLeft, new PowerupPrompt(PowerupTypes.WordRadar, 3, 2, "Few tiles left, get the most out of them") },
        { PowerupPromptType.allianceScoreMoreThan30WhenLosing, new PowerupPrompt(PowerupTypes.Alliance, 5, 3, "Close that score gap!") },
        { PowerupPromptType.allianceScoreMoreThan30, new PowerupPrompt(PowerupTypes.Alliance, 6, 4, "") },
        { PowerupPromptType.allianceScoreMoreThan30WhenLeading, new PowerupPrompt(PowerupTypes.Alliance, 5, 5, "Push your opponent in a tight corner!") },
        { PowerupPromptType.allianceWordIsABingoWord, new PowerupPrompt(PowerupTypes.Alliance, 4, 6, "<OppName> just made a <score> word, you can too") },
        { PowerupPromptType.opponentPlaysBingoWord, new PowerupPrompt(PowerupTypes.WordRadar, 4, 7, "<OppName> just made a <score> word, you can too") },
        { PowerupPromptType.useAllianceQuestPresent, new PowerupPrompt(PowerupTypes.Alliance, 10, 8, "Use Alliance now and complete a <questType> quest") },
        { PowerupPromptType.allianceIsA7LetterWord, new PowerupPrompt(PowerupTypes.Alliance, 7, 9, "") },
        { PowerupPromptType.play7LetterWordFromRack, new PowerupPrompt(PowerupTypes.WordRadar, 7, 10, "Score a BINGO and get 35 extra points") },
        { PowerupPromptType.useTWFor20PlusScore, new PowerupPrompt(PowerupTypes.WordRadar, 2, 11, "") },
        { PowerupPromptType.playJqxzOnBonusTile, new PowerupPrompt(PowerupTypes.WordRadar, 6, 12, "") },
        { PowerupPromptType.useSwapForHigherScoreTiles, new PowerupPrompt(PowerupTypes.SuperSwap, 5, 13, "Use Super Swap to get better tiles") },
        { PowerupPromptType.useSwapToReplaceSameTiles, new PowerupPrompt(PowerupTypes.SuperSwap, 5, 14, "Use Super Swap to get rid of unwanted tiles") },
        { PowerupPromptType.useSwapToGetVowels, new PowerupPrompt(PowerupTypes.SuperSwap, 5, 15, "Swap tiles to make better words") },
        { PowerupPromptType.useAllianceFor50PlusWord, new PowerupPrompt(PowerupTypes.Alliance, 7, 16, "") },
        { PowerupPromptType.useSwapToReplaceVowels, new PowerupPrompt(PowerupTypes.SuperSwap, 5, 17, "Swap tiles to make better words") },
        { PowerupPromptType.useWordRadarAfter5ShuffleRecall, new PowerupPrompt(PowerupTypes.WordRadar, 0, 18, "See where words can be played") },
        { PowerupPromptType.useSwapAfter5ShuffleRecall, new PowerupPrompt(PowerupTypes.SuperSwap, 0, 19, "Swap tiles to make better words") },
        { PowerupPromptType.useAllianceForHelp, new PowerupPrompt(PowerupTypes.Alliance, 20, 20, "Find a valid playable word on the board!") },
        { PowerupPromptType.useWordRadarForHelp, new PowerupPrompt(PowerupTypes.WordRadar, 20, 21, "See where words can be played") },
    };
    
    /// <summary>
    /// Creates the data object on first use, parses PromptsData once, and sets Loaded so later
    /// reads return the same instance untouched. All reads and writes of persisted prompt state go
    /// through this property.
    /// </summary>
    public static PowerupPromptsData GameData
    {
        get
        {
            PowerupPromptsData retVal = _gameData;
            if (retVal == null)
            {
                _gameData = new PowerupPromptsData();
                retVal = _gameData;
            }
            if (retVal.Loaded)
            {
                return retVal;
            }

            retVal.LoadFromString(PromptsData);
            retVal.Loaded = true;
            return retVal;
        }
    }
    
    /// <summary>
    /// Copies the saved file's text into PromptsData. A read error is logged and, like an empty
    /// file, leaves PromptsData as it was.
    /// </summary>
    public static void Load()
    {
        string data = string.Empty;

        try
        {
            data = Util.LoadTextFromFile(FILE_POWERUP_PROMPTS);
        }
        catch (Exception ex)
        {
            Debug.LogError("Could not load contents from powerup prompts file : " + ex.Message);
        }

        if (!string.IsNullOrEmpty(data))
        {
            PromptsData = data;
        }
    }

    /// <summary>
    /// Serialises GameData to JSON and overwrites the file. Reading GameData here first parses
    /// PromptsData if that has not happened yet.
    /// </summary>
    public static void Save()
    {
        Util.WriteTextToFile(FILE_POWERUP_PROMPTS, GameData.ToString());
    }

    /// <summary>
    /// Returns early when the experiment is off, before the unlock turn, when there is no game, the
    /// game is over, it is not the player's turn, PowerupManager is missing, or a popup is open.
    /// Otherwise it picks a board-state prompt or, when showUserActionDependentPrompt is true, a
    /// shuffle-recall prompt, and schedules it.
    /// </summary>
    public static void CheckAndShowPowerupPrompt(bool showUserActionDependentPrompt = false)
    {
        if(Experiments.PowerupPrompts == 0)
            return;

        if (Game.TotalTurnCount < UnlockTurnCountPowerupPrompts)
            return;

        if (GameController.currentGame == null || GameController.currentGame.GameOver || !GameController.currentGame.CheckIfSelfTurn() || PowerupManager.instance == null)
            return;

        if (PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen())
            return;
        
        // Runs before selection so that the cooldown checks read the bucket that applies this
        // turn.
        CheckAndUpdatePromptFrequencyBucket();

        PowerupPromptType promptToShow = PowerupPromptType.None;
        if (!showUserActionDependentPrompt)
        {
            promptToShow = GetPromptToShow();
        }
        else
        {
            promptToShow = GetUserActionSpecificPromptToShow();
        }

        if (promptToShow != PowerupPromptType.None)
        {
            // A pending prompt is replaced only by one with a strictly smaller priority value; an
            // equal or larger value keeps the pending one. Earlier invokes are cancelled first so
            // that only one prompt stays queued.
            if (ScheduledPrompt == PowerupPromptType.None ||  PromptsDict[ScheduledPrompt].priority > PromptsDict[promptToShow].priority)
            {
                PowerupManager.instance.CancelPowerupPromptInvokes();
                ScheduledPrompt = promptToShow;
                PowerupManager.instance.ShowPowerupPrompt(promptToShow);
            }
        }
    }
    
    /// <summary>
    /// Tests board-state prompts in a fixed order and returns the first whose eligibility, powerup
    /// availability and board condition all hold. The order of these blocks therefore decides the
    /// winner when several apply. Returns None when nothing matches.
    /// </summary>
    private static PowerupPromptType GetPromptToShow() 
    {
        MultiPlayerGame multiPlayerGame = GameController.currentGame;
        // Possible moves are used only when the background search has finished for the current
        // turn. Otherwise the value is null, and every check that scans moves is skipped.
        List<Move> possibleMoves = multiPlayerGame.IsBackgroundWorkerRunnning || multiPlayerGame.MovesComputedForTurn != multiPlayerGame.TurnCount ? null : multiPlayerGame.PossibleMoves;
        if (possibleMoves != null && possibleMoves.Count > 0 && GameController.data != null)
        {
            // Alliance moves are recomputed only when fresh possible moves exist. Otherwise the
            // list stored on the game from an earlier call is reused, and its first entry is taken
            // as the best Alliance move.
            multiPlayerGame.AlliancePowerupMoves = new List<Move>(GameController.data.GetMovesForAlliancePowerup(1, false));
        }
        Move alliancePowerupBestMove = (multiPlayerGame.AlliancePowerupMoves != null && multiPlayerGame.AlliancePowerupMoves.Count > 0) ? multiPlayerGame.AlliancePowerupMoves[0] : null;
        
        //Finish Game Prompt
        if (IsPromptEligibleToShow(PowerupPromptType.useAllianceToFinishTiles) && PowerupManager.CanUseAlliancePowerup() )
        {
            // Finish-game case: the bag is empty and the best Alliance word is at least as long as
            // the rack.
            if (alliancePowerupBestMove != null && alliancePowerupBestMove.Word.Length >= multiPlayerGame.Rack.Length && multiPlayerGame.GetTilesLeftCount() == 0)
            {
                // Slot indices are row-major, with X as the row and Y as the column. Across words
                // advance the column and down words advance the row. Example: with GridDim 15, X
                // 7, Y 3, across and i 2, the slot is 7*15+5 = 110. Uncompleted slots are those
                // the move would fill with new tiles.
                int unmadeBoardSlots = 0;
                if (alliancePowerupBestMove.IsAcross)
                {
                    for (int i = 0; i < alliancePowerupBestMove.Word.Length; i++)
                    {
                        int boardSlot = (alliancePowerupBestMove.X) * multiPlayerGame.GridDim + (alliancePowerupBestMove.Y + i);
                        if (GameController.data != null && !GameController.data.IsBoardSlotCompleted(boardSlot))
                        {
                            unmadeBoardSlots++;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < alliancePowerupBestMove.Word.Length; i++)
                    {
                        int boardSlot = (alliancePowerupBestMove.X + i) * multiPlayerGame.GridDim + alliancePowerupBestMove.Y;
                        if (GameController.data != null && !GameController.data.IsBoardSlotCompleted(boardSlot))
                        {
                            unmadeBoardSlots++;
                        }
                    }
                }

                // Fires only if the move places exactly as many new tiles as the rack holds, which
                // would empty the rack.
                if (unmadeBoardSlots == multiPlayerGame.Rack.Length)
                {
                    return PowerupPromptType.useAllianceToFinishTiles;
                }
            }
        }

        //"<= 6 tiles left" Prompt
        if (IsPromptEligibleToShow(PowerupPromptType.lessThan7TilesLeft) && PowerupManager.CanUseWordRadarPowerup() )
        {
            // Fires when the rack holds fewer than 7 tiles.
            if (multiPlayerGame.Rack.Length < 7)
            {
                return PowerupPromptType.lessThan7TilesLeft;
            }
        }
        
        //"are behind by 50+ points & you have Alliance available" OR "Score 30+" OR " < 10 point lead & Alliances available" Prompt
        if (IsPromptEligibleToShow(PowerupPromptType.allianceScoreMoreThan30WhenLosing) && PowerupManager.CanUseAlliancePowerup() )
        {
            // Requires CalculateScoreDifference below -50 and a best Alliance move scoring over
            // 30.
            if (multiPlayerGame.CalculateScoreDifference() < -50 && alliancePowerupBestMove != null && alliancePowerupBestMove.Score > 30)
            {
                return PowerupPromptType.allianceScoreMoreThan30WhenLosing;
            }
        }
        
        // Tested before the leading case with no score-difference condition, so the leading prompt
        // below is reached only when this one is ineligible.
        if (IsPromptEligibleToShow(PowerupPromptType.allianceScoreMoreThan30) && PowerupManager.CanUseAlliancePowerup() )
        {
            if (alliancePowerupBestMove != null && alliancePowerupBestMove.Score > 30)
            {
                return PowerupPromptType.allianceScoreMoreThan30;
            }
        }
        
        if (IsPromptEligibleToShow(PowerupPromptType.allianceScoreMoreThan30WhenLeading) && PowerupManager.CanUseAlliancePowerup() )
        {
            // Leading case: the score difference must be from 1 to 10 inclusive.
            if (multiPlayerGame.CalculateScoreDifference() > 0 && multiPlayerGame.CalculateScoreDifference() <= 10 && alliancePowerupBestMove != null && alliancePowerupBestMove.Score > 30)
            {
                return PowerupPromptType.allianceScoreMoreThan30WhenLeading;
            }
        }
        
        //"Bingo" Prompt
        KeyValuePair<string, string> wordAndScore = multiPlayerGame.GetWordScoreForLastPlayedTurn(multiPlayerGame.GetLastPlayedPlayerMeta());
        // A missing or non-numeric score parses to 0, so both bingo checks then fail.
        long scoreLastPlayed = 0;
        long.TryParse(wordAndScore.Value, out scoreLastPlayed);
        
        //Using Alliance
        if (IsPromptEligibleToShow(PowerupPromptType.allianceWordIsABingoWord) && PowerupManager.CanUseAlliancePowerup() )
        {
            if (scoreLastPlayed > 30 && alliancePowerupBestMove != null && alliancePowerupBestMove.Score > 30)
            {
                // Substitutes the placeholders and stores the finished text back into the shared
                // dictionary entry before returning.
                PromptsDict[PowerupPromptType.allianceWordIsABingoWord].promptText = SetPromptText(multiPlayerGame, PowerupPromptType.allianceWordIsABingoWord);
                return PowerupPromptType.allianceWordIsABingoWord;
            }
        }
        
        if (IsPromptEligibleToShow(PowerupPromptType.opponentPlaysBingoWord) && PowerupManager.CanUseWordRadarPowerup() )
        {
            if (scoreLastPlayed > 30)
            {
                PromptsDict[PowerupPromptType.opponentPlaysBingoWord].promptText = SetPromptText(multiPlayerGame, PowerupPromptType.opponentPlaysBingoWord);
                return PowerupPromptType.opponentPlaysBingoWord;
            }
        }
        
        if (IsPromptEligibleToShow(PowerupPromptType.useAllianceQuestPresent) && PowerupManager.CanUseAlliancePowerup() )
        {
            // Fires when a daily Alliance quest, or the weekly quest with id 22, is present and
            // incomplete.
            if (DailyQuestsManager.CheckIfDailyQuestPresentAndIncomplete(DailyQuestType.dailyWarsUseAlliance) || Game.CheckIfWeeklyQuestPresentAndIncomplete(22))
            {
                PromptsDict[PowerupPromptType.useAllianceQuestPresent].promptText = SetPromptText(multiPlayerGame, PowerupPromptType.useAllianceQuestPresent);
                return PowerupPromptType.useAllianceQuestPresent;
            }
        }
        
        //"7 letter word using Alliance Powerup" Prompt
        if (IsPromptEligibleToShow(PowerupPromptType.allianceIsA7LetterWord) && PowerupManager.CanUseAlliancePowerup() )
        {
            // Requires an Alliance word of 7 or more letters that places exactly 7 new tiles. Slot
            // indexing is as in the finish-game check.
            if (alliancePowerupBestMove != null && alliancePowerupBestMove.Word.Length >= 7)
            {
                int unmadeBoardSlots = 0;
                if (alliancePowerupBestMove.IsAcross)
                {
                    for (int i = 0; i < alliancePowerupBestMove.Word.Length; i++)
                    {
                        int boardSlot = (alliancePowerupBestMove.X) * multiPlayerGame.GridDim + (alliancePowerupBestMove.Y + i);
                        if (GameController.data != null && !GameController.data.IsBoardSlotCompleted(boardSlot))
                        {
                            unmadeBoardSlots++;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < alliancePowerupBestMove.Word.Length; i++)
                    {
                        int boardSlot = (alliancePowerupBestMove.X + i) * multiPlayerGame.GridDim + alliancePowerupBestMove.Y;
                        if (GameController.data != null && !GameController.data.IsBoardSlotCompleted(boardSlot))
                        {
                            unmadeBoardSlots++;
                        }
                    }
                }

                if (unmadeBoardSlots == 7)
                {
                    return PowerupPromptType.allianceIsA7LetterWord;
                }
            }
        }

        if (IsPromptEligibleToShow(PowerupPromptType.play7LetterWordFromRack) && PowerupManager.CanUseWordRadarPowerup() )
        {
            // Scans all possible moves and fires on the first one that places exactly 7 new tiles.
            if (possibleMoves != null && possibleMoves.Count > 0)
            {
                foreach (Move move in possibleMoves)
                {
                    if (move.Word.Length >= 7)
                    {
                        int unmadeBoardSlots = 0;
                        if (move.IsAcross)
                        {
                            for (int i = 0; i < move.Word.Length; i++)
                            {
                                int boardSlot = (move.X) * multiPlayerGame.GridDim + (move.Y + i);
                                if (GameController.data != null && !GameController.data.IsBoardSlotCompleted(boardSlot))
                                {
                                    unmadeBoardSlots++;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < move.Word.Length; i++)
                            {
                                int boardSlot = (move.X + i) * multiPlayerGame.GridDim + move.Y;
                                if (GameController.data != null && !GameController.data.IsBoardSlotCompleted(boardSlot))
                                {
                                    unmadeBoardSlots++;
                                }
                            }
                        }

                        if (unmadeBoardSlots == 7)
                        {
                            return PowerupPromptType.play7LetterWordFromRack;
                        }
                    }
                }
            }
        }
        
        //20+ move that covers an open TW slot
        if (IsPromptEligibleToShow(PowerupPromptType.useTWFor20PlusScore) && PowerupManager.CanUseWordRadarPowerup() )
        {
            if (possibleMoves != null && possibleMoves.Count > 0 && GameController.data != null)
            {
                foreach (Move move in possibleMoves)
                {
                    // Only moves scoring 20 or more are considered. The prompt fires if any slot
                    // the word covers is an uncompleted TW slot. In each direction one of row and
                    // col is fixed from the move, and the other counts from 0 as the offset along
                    // the word.
                    if (move.Score >= 20)
                    {
                        int row = 0;
                        int col = 0;
                        if (move.IsAcross)
                        {
                            row = move.X;
                            while (col < move.Word.Length)
                            {
                                int boardSlot = (row) * multiPlayerGame.GridDim + (move.Y + col);
                                if (!GameController.data.IsBoardSlotCompleted(boardSlot) && GameController.data.GetSlotType(boardSlot) == BoardSlot.BoardSlotType.TW)
                                {
                                    return PowerupPromptType.useTWFor20PlusScore;
                                }

                                col++;
                            }
                        }
                        else
                        {
                            col = move.Y;
                            while (row < move.Word.Length)
                            {
                                int boardSlot = (move.X + row) * multiPlayerGame.GridDim + (col);
                                if (!GameController.data.IsBoardSlotCompleted(boardSlot) && GameController.data.GetSlotType(boardSlot) == BoardSlot.BoardSlotType.TW)
                                {
                                    return PowerupPromptType.useTWFor20PlusScore;
                                }

                                row++;
                            }
                        }
                    }
                }
            }
        }

        //jqxz on bonus tile
        if (IsPromptEligibleToShow(PowerupPromptType.playJqxzOnBonusTile) && PowerupManager.CanUseWordRadarPowerup() )
        {
            // The rack must hold a J, Q, X or Z. Any possible move that puts one of those letters
            // on an uncompleted slot whose type is not NORMAL then triggers the prompt.
            if (Util.WordContainsJQXZ(multiPlayerGame.Rack.ToUpper()) && GameController.data != null)
            {
                if (possibleMoves != null && possibleMoves.Count > 0)
                {
                    foreach (Move move in possibleMoves)
                    {
                        for (int i = 0; i < move.Word.Length; i++)
                        {
                            char letter = move.Word.ToUpper()[i];
                            if (letter == 'J' || letter == 'Q' || letter=='X' || letter=='Z')
                            {
                                int boardSlot = -1;
                                if (move.IsAcross)
                                {
                                    boardSlot = (move.X) * multiPlayerGame.GridDim + (move.Y + i);
                                }
                                else
                                {
                                    boardSlot = (move.X + i) * multiPlayerGame.GridDim + move.Y;
                                }

                                if (!GameController.data.IsBoardSlotCompleted(boardSlot) && GameController.data.GetSlotType(boardSlot) != BoardSlot.BoardSlotType.NORMAL)
                                {
                                    return PowerupPromptType.playJqxzOnBonusTile;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        //At most 2 tiles worth 2 points & none worth more
        if (IsPromptEligibleToShow(PowerupPromptType.useSwapForHigherScoreTiles) && PowerupManager.CanUseSuperSwapPowerup() )
        {
            // Counts rack tiles scoring exactly 2 and tiles scoring more. The prompt fires with at
            // most two 2-point tiles and none higher; a single tile worth more than 2 blocks it.
            int highScoringTiles = 0;
            int veryHighScoringTiles = 0;
            string rack = multiPlayerGame.Rack.ToUpper();
            for (int i = 0; i < rack.Length; i++)
            {
                char ch = rack[i];
                int letterScore = multiPlayerGame.GetLetterScore(ch.ToString());
                if (letterScore == 2)
                {
                    highScoringTiles++;
                }
                else if (letterScore > 2)
                {
                    veryHighScoringTiles++;
                }
            }

            if (highScoringTiles <= 2 && veryHighScoringTiles == 0)
            {
                return PowerupPromptType.useSwapForHigherScoreTiles;
            }
        }
        
        //3 of the same letter in the rack, THERE ARE 2 OR MORE TILES OF THE SAME LETTER IN BAG
        if (IsPromptEligibleToShow(PowerupPromptType.useSwapToReplaceSameTiles) && PowerupManager.CanUseSuperSwapPowerup() )
        {
            // Counts use index 0-25 for A-Z and 26 for the blank '*'. The check fires the moment a
            // letter's third copy is counted and GetOtherLettersCountInBag reports at least 2 for
            // it. For rack EEXEA it runs at the E in position 3.
            int[] rackAlphabetCount = new int[27];
            string rack = multiPlayerGame.Rack.ToUpper();
            for (int i = 0; i < rack.Length; i++)
            {
                char ch = rack[i];
                int index = ch != '*' ? ch - 65 : 26;
                rackAlphabetCount[index]++;
                if (rackAlphabetCount[index] >= 3)
                {
                    if (multiPlayerGame.GetOtherLettersCountInBag(ch.ToString()) >= 2)
                    {
                        return PowerupPromptType.useSwapToReplaceSameTiles;
                    }
                }
            }
        }
        
        //<= 1 vowels in Actual re-arranged rack & vowels >=2 In bag 
        int vowelCountInRearrangedRack = multiPlayerGame.GetVowelCountInRack();
        if (IsPromptEligibleToShow(PowerupPromptType.useSwapToGetVowels) && PowerupManager.CanUseSuperSwapPowerup() )
        {
            // Requires at most one vowel on the rack and at least two vowels in the feed.
            if (vowelCountInRearrangedRack <= 1)
            {
                if (multiPlayerGame.GetVowelCountInFeed() >= 2)
                {
                    return PowerupPromptType.useSwapToGetVowels;
                }
            }
        }
        
        //Best possible word scores 50+
        if (IsPromptEligibleToShow(PowerupPromptType.useAllianceFor50PlusWord) && PowerupManager.CanUseAlliancePowerup() )
        {
            if (possibleMoves != null && possibleMoves.Count > 0)
            {
                // possibleMoves is the game's own PossibleMoves list, so this sort reorders it in
                // place for later readers too. The first entry after sorting is compared with 50.
                possibleMoves.Sort(GameController.data.SortPossibleMoveListByScore);
                if (possibleMoves[0].Score >= 50)
                {
                    return PowerupPromptType.useAllianceFor50PlusWord;
                }
            }
        }
        
        //5+ vowels in rack & 2+ consonants in bag
        if (IsPromptEligibleToShow(PowerupPromptType.useSwapToReplaceVowels) && PowerupManager.CanUseSuperSwapPowerup() )
        {
            if (vowelCountInRearrangedRack >= 5)
            {
                // Consonants in the feed are its count minus its vowels. The prompt needs 5 or
                // more rack vowels and at least 2 such consonants.
                if ((multiPlayerGame.Alphabet.LettersFeed.Count - multiPlayerGame.GetVowelCountInFeed()) >= 2)
                {
                    return PowerupPromptType.useSwapToReplaceVowels;
                }
            }
        }
        
        // Fallback help prompts have no board condition. They show whenever they are eligible and
        // the powerup is usable.
        if (IsPromptEligibleToShow(PowerupPromptType.useAllianceForHelp) && PowerupManager.CanUseAlliancePowerup() )
        {
            return PowerupPromptType.useAllianceForHelp;
        }
        
        if (IsPromptEligibleToShow(PowerupPromptType.useWordRadarForHelp) && PowerupManager.CanUseWordRadarPowerup())
        {
            return PowerupPromptType.useWordRadarForHelp;
        }
        
        //No priority prompts found
        return PowerupPromptType.None;
    }

    /// <summary>
    /// Shared gate for every prompt: the type must be known, the rolling powerup-usage cap must not
    /// be reached, and both the global bucket cooldown and the per-type cooldown must have passed.
    /// </summary>
    private static bool IsPromptEligibleToShow(PowerupPromptType prompt)
    {
        if(prompt == PowerupPromptType.None || !PromptsDict.ContainsKey(prompt))
            return false;

        // Prompts with text use limit index 0 and micro-interactions index 1. A limit above 50
        // switches the cap off. Otherwise the prompt is blocked once the summed usage reaches the
        // limit; for example, a limit of 10 with stored counts adding to 10 blocks it.
        int maxPowerupsUsedLast50Moves = PromptsDict[prompt].promptText != string.Empty ? PowerupsUsedInLast50Turns[0] : PowerupsUsedInLast50Turns[1];
        if (maxPowerupsUsedLast50Moves <= POWERUPS_USED_IN_LAST_X_MOVES && GetPowerupsUsedInLast50Moves() >= maxPowerupsUsedLast50Moves)
            return false;

        return IsGlobalCooldownPassedForPrompt(prompt) && IsIndividualCooldownPassedForPrompt(prompt);
    }

    /// <summary>
    /// Selects the [text, micro] spacing for the current bucket. Each bucket value sets both, so -1
    /// remains only when the tuning itself says -1.
    /// </summary>
    private static bool IsGlobalCooldownPassedForPrompt(PowerupPromptType prompt)
    {
        long textPromptCooldown = -1;
        long microInteractionCooldown = -1;
        switch (GameData.CurrentPromptBucket)
        {
            case PROMPT_FREQUENCY_BUCKET.HIGH_FREQUENCY:
                textPromptCooldown = MinMovesBetween2HighFreqPrompts[0];
                microInteractionCooldown = MinMovesBetween2HighFreqPrompts[1];
                break;
            case PROMPT_FREQUENCY_BUCKET.LOW_FREQUENCY:
                textPromptCooldown = MinMovesBetween2LowFreqPrompts[0];
                microInteractionCooldown = MinMovesBetween2LowFreqPrompts[1];
                break;
            case PROMPT_FREQUENCY_BUCKET.NO_PROMPTS:
                textPromptCooldown = MinMovesBetween2Prompts[0];
                microInteractionCooldown = MinMovesBetween2Prompts[1];
                break;
        }

        // A spacing of -1 means never. A bucket with no prompt shown yet (first-prompt turn -1)
        // passes without checking the last prompt's turn. Example: with HIGH_FREQUENCY text
        // spacing 4 and the last text prompt at turn 30, a text prompt is blocked at 33 and
        // allowed at 34.
        if (PromptsDict[prompt].promptText == string.Empty)
        {
            return microInteractionCooldown != -1 && (GameData.TurnCountOfFirstPromptInCurrentBucket == -1 || GameData.TurnCountOfLastMicroInteraction + microInteractionCooldown <= Game.TotalTurnCount);
        }
        else
        {
            return textPromptCooldown != -1 && (GameData.TurnCountOfFirstPromptInCurrentBucket == -1 || GameData.TurnCountOfLastTextPrompt + textPromptCooldown <= Game.TotalTurnCount);
        }
    }

    /// <summary>
    /// Keyed by the enum name, and a type never viewed always passes. Example: with spacing 15 and
    /// a view at turn 40, the type is eligible again from turn 55.
    /// </summary>
    private static bool IsIndividualCooldownPassedForPrompt(PowerupPromptType prompt)
    {
        if(!GameData.ViewedPromptsTurnCount.ContainsKey(prompt.ToString()))
            return true;

        long lastViewedAtTurnCount = GameData.ViewedPromptsTurnCount[prompt.ToString()];
        if (PromptsDict[prompt].promptText == string.Empty)
        {
            return lastViewedAtTurnCount + MinMovesBetween2PromptsOfSameType[1] <= Game.TotalTurnCount;
        }
        else
        {
            return lastViewedAtTurnCount + MinMovesBetween2PromptsOfSameType[0] <= Game.TotalTurnCount;
        }
    }
    
    /// <summary>
    /// Starts from the entry's current promptText and substitutes its placeholders. The score is
    /// bucketed: 100 or more gives 100+, 50 to 99 gives 50+, and anything else gives 30+. The quest
    /// type is Daily when the daily Alliance quest is open, otherwise Weekly.
    /// </summary>
    private static string SetPromptText(MultiPlayerGame  mp, PowerupPromptType prompt)
    {
        string retVal = PromptsDict[prompt].promptText;
        string stringToSet = "";
        switch (prompt)
        {
            case PowerupPromptType.allianceWordIsABingoWord:
            case PowerupPromptType.opponentPlaysBingoWord:
                Dictionary<string, string> dict = mp.GetLastPlayedPlayerMeta();
                KeyValuePair<string, string> wordAndScore = mp.GetWordScoreForLastPlayedTurn(dict);
                long scoreLastPlayed = 0;
                long.TryParse(wordAndScore.Value, out scoreLastPlayed);
                if (scoreLastPlayed >= 100)
                {
                    stringToSet = "100+";
                }
                else if (scoreLastPlayed >= 50)
                {
                    stringToSet = "50+";
                }
                else
                {
                    stringToSet = "30+";
                }
                retVal = retVal.Replace("<OppName>", Util.getFirstName(mp.GetOpponentName()));
                retVal = retVal.Replace("<score>", stringToSet);
                break;
            case PowerupPromptType.useAllianceQuestPresent:
                if (DailyQuestsManager.CheckIfDailyQuestPresentAndIncomplete(DailyQuestType.dailyWarsUseAlliance))
                {
                    stringToSet = "Daily";
                }
                else
                {
                    stringToSet = "Weekly";
                }
                retVal = retVal.Replace("<questType>", stringToSet);
                break;
        }
        return retVal;
    }

    public static void UpdateDataAfterPromptView(PowerupPromptType prompt)
    {
        // The first prompt viewed in a bucket starts the timer that
        // CheckAndUpdatePromptFrequencyBucket compares against the habit threshold.
        if (GameData.TurnCountOfFirstPromptInCurrentBucket == -1)
        {
            GameData.TurnCountOfFirstPromptInCurrentBucket = Game.TotalTurnCount;
        }
        
        if (PromptsDict[prompt].promptText == string.Empty)
        {
            GameData.TurnCountOfLastMicroInteraction = Game.TotalTurnCount;
        }
        else
        {
            GameData.TurnCountOfLastTextPrompt = Game.TotalTurnCount;
        }
        // Stamps the per-type turn read by IsIndividualCooldownPassedForPrompt. Clearing
        // ScheduledPrompt at the end lets a new prompt be scheduled.
        GameData.ViewedPromptsTurnCount[prompt.ToString()] = Game.TotalTurnCount;
        
        //Update RecallShuffle count
        if (prompt == PowerupPromptType.useSwapAfter5ShuffleRecall || prompt == PowerupPromptType.useWordRadarAfter5ShuffleRecall)
        {
            // Shuffle-recall prompts restart the action count, so they need five more actions
            // before they can show again.
            RecallShuffleCountInATurn = 0;
        }
        
        ScheduledPrompt = PowerupPromptType.None;
    }
    
    /// <summary>
    /// A tap resets the untapped streak. Each untapped close extends it, and reaching
    /// PromptCountToMoveToLowFreq moves one bucket down.
    /// </summary>
    public static void UpdateDataAfterPromptClosed(bool promptTapped = false)
    {
        if (promptTapped)
        {
            GameData.PromptsViewedSinceLastTappedPrompt = 0;
        }
        else
        {
            GameData.PromptsViewedSinceLastTappedPrompt++;
            if (GameData.PromptsViewedSinceLastTappedPrompt >= PromptCountToMoveToLowFreq)
            {
                ChangePromptFrequencyBucket(true);
            }
        }
    }

    /// <summary>
    /// Rotates HIGH to LOW to NO_PROMPTS and back to HIGH, resetting the untapped streak and the
    /// bucket timer. With moveToLowerBucketOnly, NO_PROMPTS stays put, so untapped prompts never
    /// wrap around to HIGH; only the habit timer does.
    /// </summary>
    private static void ChangePromptFrequencyBucket(bool moveToLowerBucketOnly)
    {
        if(moveToLowerBucketOnly && GameData.CurrentPromptBucket == PROMPT_FREQUENCY_BUCKET.NO_PROMPTS)
            return;
        
        GameData.PromptsViewedSinceLastTappedPrompt = 0;
        GameData.TurnCountOfFirstPromptInCurrentBucket = -1;
        
        if (GameData.CurrentPromptBucket == PROMPT_FREQUENCY_BUCKET.HIGH_FREQUENCY)
        {
            GameData.CurrentPromptBucket = PROMPT_FREQUENCY_BUCKET.LOW_FREQUENCY;
        }
        else if (GameData.CurrentPromptBucket == PROMPT_FREQUENCY_BUCKET.LOW_FREQUENCY)
        {
            GameData.CurrentPromptBucket = PROMPT_FREQUENCY_BUCKET.NO_PROMPTS;
        }
        else if (GameData.CurrentPromptBucket == PROMPT_FREQUENCY_BUCKET.NO_PROMPTS)
        {
            GameData.CurrentPromptBucket = PROMPT_FREQUENCY_BUCKET.HIGH_FREQUENCY;
        }
    }

    /// <summary>
    /// Rotates the bucket once its first shown prompt is at least the bucket's threshold in turns
    /// old. Example: a first prompt at turn 100 with threshold 400 rotates at turn 500. A bucket
    /// still at -1 never rotates.
    /// </summary>
    private static void CheckAndUpdatePromptFrequencyBucket()
    {
        int habitFormationThreshold = 0;
        switch (GameData.CurrentPromptBucket)
        {
            case PROMPT_FREQUENCY_BUCKET.HIGH_FREQUENCY:
                habitFormationThreshold = HabitFormationForHighFreq;
                break;
            case PROMPT_FREQUENCY_BUCKET.LOW_FREQUENCY:
                habitFormationThreshold = HabitFormationForLowFreq;
                break;
            case PROMPT_FREQUENCY_BUCKET.NO_PROMPTS:
                habitFormationThreshold = HabitFormationForNoPrompts;
                break;
        }

        if (GameData.TurnCountOfFirstPromptInCurrentBucket != -1 &&
            GameData.TurnCountOfFirstPromptInCurrentBucket + habitFormationThreshold <= Game.TotalTurnCount)
        {
            ChangePromptFrequencyBucket(false);
        }
    }
    
    /// <summary>
    /// Tracks the powerups used in the current game turn, stored per game id as (turn, count). A
    /// new game or a new turn starts at (TurnCount, 1), and each further use on the same turn
    /// increments the count; two uses on turn 12 store (12, 2).
    /// </summary>
    public static void UpdatePowerupUsedTurnCount()
    {
        MultiPlayerGame mp = GameController.currentGame;
        long gameTurnCount = mp.TurnCount;
        long powerupUsedTurnCount = 1;
        if (GameData.TurnCountOfLastUsedPowerup.ContainsKey(mp.GameId))
        {
            var value =  GameData.TurnCountOfLastUsedPowerup[mp.GameId];
            gameTurnCount = value.Key;
            powerupUsedTurnCount = value.Value;

            if (mp.TurnCount == gameTurnCount)
            {
                powerupUsedTurnCount++;
            }
            else
            {
                gameTurnCount = mp.TurnCount;
                powerupUsedTurnCount = 1;
            }
        }

        GameData.TurnCountOfLastUsedPowerup[mp.GameId] = new KeyValuePair<long, long>(gameTurnCount, powerupUsedTurnCount);
    }
    
    /// <summary>
    /// Appends this turn's powerup count to the rolling list: the stored count if it belongs to the
    /// current TurnCount, otherwise 0. It must therefore run before the game's TurnCount moves on.
    /// </summary>
    private static void UpdatePowerupUsedList(MultiPlayerGame mp, bool powerupUsed = false)
    {
        long powerupsUsedThisTurn = 0;
        if (GameData.TurnCountOfLastUsedPowerup.ContainsKey(mp.GameId))
        {
            var value = GameData.TurnCountOfLastUsedPowerup[mp.GameId];
            long lastPowerupsUsedTurn = value.Key;
            if (lastPowerupsUsedTurn == mp.TurnCount)
            {
                powerupsUsedThisTurn = value.Value;
            }
        }
        
        // Drops the oldest entries so that at most 49 remain before the append, keeping the list
        // at 50. A list of 50 loses 1 entry; a list of 53 loses 4.
        if (GameData.PowerupsUsedInLast50Moves.Count >= POWERUPS_USED_IN_LAST_X_MOVES)
        {
            GameData.PowerupsUsedInLast50Moves.RemoveRange(0, GameData.PowerupsUsedInLast50Moves.Count - POWERUPS_USED_IN_LAST_X_MOVES + 1);
        }
        
        GameData.PowerupsUsedInLast50Moves.Add(powerupsUsedThisTurn);
    }

    /// <summary>
    /// Sums the rolling list; IsPromptEligibleToShow compares the total with the usage limit.
    /// </summary>
    private static long GetPowerupsUsedInLast50Moves()
    {
        long retVal = 0;
        foreach (var value in GameData.PowerupsUsedInLast50Moves)
        {
            retVal += value;
        }

        return retVal;
    }

    /// <summary>
    /// Runs after the player's turn: cancels any scheduled prompt, logs the turn's powerup usage,
    /// and resets the shuffle-recall count.
    /// </summary>
    public static void PostTurnPlayedByPlayer()
    {
        if (PowerupManager.instance != null)
        {
            PowerupManager.instance.CancelPowerupPromptInvokes();
        }
        ScheduledPrompt = PowerupPromptType.None;
        UpdatePowerupUsedList(GameController.currentGame);
        RecallShuffleCountInATurn = 0;
    }
    
    /// <summary>
    /// Prompts tied to five or more recall/shuffle actions in a turn. Word Radar is tried before
    /// Super Swap.
    /// </summary>
    private static PowerupPromptType GetUserActionSpecificPromptToShow() 
    {
        if (IsPromptEligibleToShow(PowerupPromptType.useWordRadarAfter5ShuffleRecall) && RecallShuffleCountInATurn >= 5 && PowerupManager.CanUseWordRadarPowerup())
        {
            return PowerupPromptType.useWordRadarAfter5ShuffleRecall;
        }

        if (IsPromptEligibleToShow(PowerupPromptType.useSwapAfter5ShuffleRecall) && RecallShuffleCountInATurn >= 5 && PowerupManager.CanUseSuperSwapPowerup())
        {
            return PowerupPromptType.useSwapAfter5ShuffleRecall;
        }
        
        return PowerupPromptType.None;
    }

    /// <summary>
    /// Persisted prompt state, written as JSON by Save and read back by LoadFromString. Turn fields
    /// use -1 to mean that nothing has happened yet.
    /// </summary>
    public class PowerupPromptsData
    {
        /// <summary>
        /// Left out of the JSON; it only records that GameData has already parsed PromptsData.
        /// </summary>
        [JsonIgnore] public bool Loaded = false;
        
        long _turnCountOfLastTextPrompt = -1;
        long _turnCountOfLastMicroInteraction = -1;
        long _turnCountOfFirstPromptInCurrentBucket = -1;
        long _promptsViewedSinceLastTappedPrompt = 0;
        PROMPT_FREQUENCY_BUCKET _currentPromptBucket = PROMPT_FREQUENCY_BUCKET.HIGH_FREQUENCY;
        List<long> _powerupsUsedInLast50Moves = new List<long>();
        Dictionary<string, long> _viewedPromptsTurnCount = new Dictionary<string, long>();
        /// <summary>
        /// Maps each game id to (game turn, powerups used in that turn).
        /// </summary>
        Dictionary<string, KeyValuePair<long, long>> _turnCountOfLastUsedPowerup = new Dictionary<string, KeyValuePair<long, long>>();

        public PowerupPromptsData()
        {
        }

        public PowerupPromptsData(string promptsDataString)
        {
            LoadFromString(promptsDataString);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Deserialises into a temporary object through the JSON-named properties and copies its
        /// fields across. A null result leaves the current values. Collections are taken by
        /// reference from the temporary object. Malformed text makes DeserializeObject throw, and
        /// nothing here catches it.
        /// </summary>
        public void LoadFromString(string data)
        {
            PowerupPromptsData tempData = JsonConvert.DeserializeObject<PowerupPromptsData>(data);
            if (tempData == null)
            {
                return;
            }
             
            _turnCountOfLastTextPrompt = tempData._turnCountOfLastTextPrompt;
            _turnCountOfLastMicroInteraction = tempData._turnCountOfLastMicroInteraction;
            _turnCountOfFirstPromptInCurrentBucket = tempData._turnCountOfFirstPromptInCurrentBucket;
            _promptsViewedSinceLastTappedPrompt = tempData._promptsViewedSinceLastTappedPrompt;
            _currentPromptBucket = tempData._currentPromptBucket;
            _powerupsUsedInLast50Moves = tempData._powerupsUsedInLast50Moves;
            _viewedPromptsTurnCount = tempData._viewedPromptsTurnCount;
            _turnCountOfLastUsedPowerup = tempData._turnCountOfLastUsedPowerup;
        }

        
        /// <summary>
        /// These short keys are the saved file format. A renamed key no longer matches existing
        /// saves, and its value then falls back to the field default.
        /// </summary>
        [JsonProperty("tcltp")]
        public long TurnCountOfLastTextPrompt
        {
            get { return _turnCountOfLastTextPrompt; }
            set { _turnCountOfLastTextPrompt = value; }
        }
        
        [JsonProperty("tolmi")]
        public long TurnCountOfLastMicroInteraction
        {
            get { return _turnCountOfLastMicroInteraction; }
            set { _turnCountOfLastMicroInteraction = value; }
        }
        
        [JsonProperty("tofricb")]
        public long TurnCountOfFirstPromptInCurrentBucket
        {
            get { return _turnCountOfFirstPromptInCurrentBucket; }
            set { _turnCountOfFirstPromptInCurrentBucket = value; }
        }
        
        [JsonProperty("pvsltp")]
        public long PromptsViewedSinceLastTappedPrompt
        {
            get { return _promptsViewedSinceLastTappedPrompt; }
            set { _promptsViewedSinceLastTappedPrompt = value; }
        }
        
        [JsonProperty("cpb")]
        public PROMPT_FREQUENCY_BUCKET CurrentPromptBucket
        {
            get { return _currentPromptBucket; }
            set { _currentPromptBucket = value; }
        }
        
        [JsonProperty("puilm")]
        public List<long> PowerupsUsedInLast50Moves
        {
            get { return _powerupsUsedInLast50Moves; }
            set { _powerupsUsedInLast50Moves = value; }
        }
        
        [JsonProperty("vptc")]
        public Dictionary<string, long> ViewedPromptsTurnCount
        {
            get { return _viewedPromptsTurnCount; }
            set { _viewedPromptsTurnCount = value; }
        }
        
        [JsonProperty("tclup")]
        public Dictionary<string, KeyValuePair<long,long>> TurnCountOfLastUsedPowerup
        {
            get { return _turnCountOfLastUsedPowerup; }
            set { _turnCountOfLastUsedPowerup = value; }
        }
    }
    
    /// <summary>
    /// The member order is the rotation order used in ChangePromptFrequencyBucket. With
    /// Newtonsoft's default enum handling the saved bucket is its integer value, so reordering
    /// members changes what saved data means.
    /// </summary>
    public enum PROMPT_FREQUENCY_BUCKET
    {
        HIGH_FREQUENCY,
        LOW_FREQUENCY,
        NO_PROMPTS,
    }
}
