/*
 * Keeps the saved progress of a multi-round spell test behind a static singleton that is built on
 * first use, and answers questions about that progress for the rest of the game. The first access
 * to ManagerData builds the instance, loads spelltest.dat, and parses the runtime configuration
 * into SpellTestRuntime; later changes persist only when Save is called. A round advances through
 * PuzzleCompleted until AllPuzzlesCompleted, then ends in RoundWon or RoundLost.
 * SetRoundStartTimestamp, IsCurrentRoundExpired and OnRoundExpiration run a per-round timer
 * against Game.ServerTime. The checks IsEnabled, CanShowSpellTest, IsCurrentRoundActive and
 * CanAutoPopSpellTest combine turn counts, expiry streaks and install attribution.
 */
using System;
using com.adjust.sdk;
using WellaLor;
using UnityEngine;

public class SpellTestManager {
    private const string FILENAME = "spelltest.dat";
    private static SpellTestManager _instance;
    private SpellTestManagerData _managerData;

    /// <summary>
    /// If Initialize throws, the error is only logged. Initialize assigns _instance before loading,
    /// so the partly set-up instance is still returned and Initialize is not retried.
    /// </summary>
    private static SpellTestManager Instance {
        get {
            if (_instance == null) {
                try {
                    Initialize();
                }
                catch (Exception e) {
                    Debug.LogError("Error Initializing spell test " + e.Message);
                }
            }

            return _instance;
        }
    }
    /// <summary>
    /// Order matters: _instance is assigned before Load so that Load's use of Instance returns this
    /// object instead of entering Initialize again. A runtime string already saved in the file
    /// takes precedence, because Runtime.SpellTestRuntimeData is read only while RuntimesSaved is
    /// false. RuntimesSaved is set only after a successful parse; an empty string falls back to a
    /// default SpellTestRuntimeData.
    /// </summary>
    private static void Initialize() {
        _instance = new SpellTestManager {
            _managerData = new SpellTestManagerData()
        };
        Load();

        if (!_instance._managerData.RuntimesSaved) {
            _instance._managerData.SpellTestRuntimeString = Runtime.SpellTestRuntimeData;
        }
        
        if(!string.IsNullOrEmpty(_instance._managerData.SpellTestRuntimeString)) {
            try {
                _instance._managerData.SpellTestRuntime = new SpellTestRuntimeData(_instance._managerData.SpellTestRuntimeString);
                _instance._managerData.RuntimesSaved = true;
            }
            catch (Exception e) {
                // A malformed runtime string leaves the default runtime data in place.
                Debug.LogError("Error parsing spell test runtime " + e.Message);
                _instance._managerData.SpellTestRuntime = new SpellTestRuntimeData();
            }
        } else {
            _instance._managerData.SpellTestRuntime = new SpellTestRuntimeData();
        }
    }

    public static SpellTestManagerData ManagerData => Instance._managerData;
    public static SpellTestRuntimeData RuntimeData => ManagerData.SpellTestRuntime;

    /// <summary>
    /// The file holds ManagerData.ToString(), which Load reads back through
    /// SpellTestManagerData.LoadFromString.
    /// </summary>
    public static void Save() => Util.WriteTextToFile(FILENAME, ManagerData.ToString());

    /// <summary>
    /// When the file yields no text, the fresh SpellTestManagerData created by Initialize is kept.
    /// </summary>
    private static void Load() {
        var fileData = Util.LoadTextFromFile(FILENAME, true);

        if (string.IsNullOrEmpty(fileData)) {
            return;
        }
        
        SpellTestManagerData.LoadFromString(ref Instance._managerData, fileData);
    }

    /// <summary>
    /// Adopts the current runtime string only while none has been saved. Once RuntimesSaved is
    /// true, later runtime values are ignored for this player.
    /// </summary>
    public static void SetSpellTestRuntime() {
        if (!Instance._managerData.RuntimesSaved && !string.IsNullOrEmpty(Runtime.SpellTestRuntimeData)) {
            _instance._managerData.SpellTestRuntimeString = Runtime.SpellTestRuntimeData;
            _instance._managerData.SpellTestRuntime = new SpellTestRuntimeData(Runtime.SpellTestRuntimeData);
            _instance._managerData.RuntimesSaved = true;
        }
    }
    
    /// <summary>
    /// Returns a zero-based index over the puzzles of all rounds, or -1 past the last round.
    /// Example: round 2, PuzzlePerRound 5 and CurrentPuzzle 3 give (2-1)*5+3 = 8, returned as 7.
    /// </summary>
    public static int GetPuzzleIndex() {
        int indexInRound = GetCurrentRoundNumber();
        if (indexInRound == -1) return -1;
        
        int index = (indexInRound - 1) * RuntimeData.PuzzlePerRound + ManagerData.CurrentPuzzle;

        return index - 1;
    }
    
    /// <summary>
    /// Rounds are numbered from 1. Once CurrentRound passes NO_OF_ROUNDS, -1 is returned.
    /// </summary>
    public static int GetCurrentRoundNumber() {
        if (ManagerData.CurrentRound > SpellTestConstants.NO_OF_ROUNDS) return -1;
        return ManagerData.CurrentRound;
    }

    /// <summary>
    /// Quest values are computed from CurrentRound before it is incremented, so they describe the
    /// round just won. The popup call sits in a try block so that a popup failure cannot stop the
    /// reward. The reward is granted only on the last round of a quest: round 6 is round 3 of quest
    /// 1 and grants, while round 4 is round 1 of quest 1 and does not. Winning the final round sets
    /// enableFlag to 0, which turns IsEnabled off.
    /// </summary>
    public static void RoundWon() {
        ManagerData.CurrentRoundStatus = 1;
        ManagerData.NumberOfTimesRoundExpiredInContinuity = 0;
        // This turn count starts the gap that IsCurrentRoundActive waits out before the next round
        // opens.
        ManagerData.TurnCountLastRoundWasCompletedAt = Game.TotalTurnCount;
        
        ResetRoundStartTimestamp();
        ResetDataOnRoundExpiration();
        
        var roundInQuestCompleted = ManagerData.CurrentRound;
        var questId = SpellTestQuestReward.GetQuestIdFromRoundId(roundInQuestCompleted);
        var isThreeRoundQuest = SpellTestQuestReward.IsThreeRoundQuest(questId);
        var questReward = ManagerData.SpellTestRuntime.GetQuestReward(questId);
        var roundInQuest = SpellTestQuestReward.RoundInQuest(roundInQuestCompleted);
        var isQuestComplete = SpellTestQuestReward.RoundsPerQuest[questId] == roundInQuest;

        ManagerData.CurrentRound++;
        if (ManagerData.CurrentRound > SpellTestConstants.NO_OF_ROUNDS) {
            ManagerData.enableFlag = 0;
        }

        try {
            ShowRoundCompletePopup(isThreeRoundQuest, questReward, roundInQuest);
        } catch (Exception) {
            // ignored
        }
        
        if (isQuestComplete) {
            GrantQuestReward(questReward);
        }
    }

    /// <summary>
    /// The WordReveal reward is granted as the Alliance powerup. Each tracking call reports the
    /// balance read after the add. A reward type outside the four cases throws.
    /// </summary>
    private static void GrantQuestReward(SpellTestQuestReward reward) {
        switch (reward.Type) {
            case SpellTestQuestReward.SpellTestRewardType.SuperSwap:
                PowerupDataManager.AddPowerups(PowerupTypes.SuperSwap, reward.Count);
                Track.TrackCounter("super_swap", "earn", "spell_test", "", Game.PowerupSuperSwapCount.ToString(), reward.Count.ToString(), "", "", "");
                break;
            case SpellTestQuestReward.SpellTestRewardType.WordRadar:
                PowerupDataManager.AddPowerups(PowerupTypes.WordRadar, reward.Count);
                Track.TrackCounter("word_radar", "earn", "spell_test", "", Game.PowerupWordRadarCount.ToString(), reward.Count.ToString(), "", "", "");
                break;
            case SpellTestQuestReward.SpellTestRewardType.WordReveal:
                PowerupDataManager.AddPowerups(PowerupTypes.Alliance, reward.Count);
                Track.TrackCounter("alliance", "earn", "spell_test", "", Game.PowerupAllianceCount.ToString(), reward.Count.ToString(), "", "", "");
                break;
            case SpellTestQuestReward.SpellTestRewardType.Coins:
                Economy.AddCash(reward.Count);
                Track.TrackCounter("cash", "earn", "spell_test", "", Economy.TotalCash.ToString(), reward.Count.ToString(), "", "", "");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// A loss restarts puzzle progress at 1 but keeps CurrentRound, so the same round is played
    /// again.
    /// </summary>
    public static void RoundLost() {
        ManagerData.CurrentRoundStatus = 2;
        ResetRoundProgress();
    }

    public static void PuzzleCompleted() => ManagerData.CurrentPuzzle++;

    public static void ResetRoundProgress() => ManagerData.CurrentPuzzle = 1;
    
    /// <summary>
    /// With PuzzlePerRound 5 and CurrentPuzzle reset to 1, this turns true after the fifth
    /// PuzzleCompleted, when CurrentPuzzle is 6.
    /// </summary>
    public static bool AllPuzzlesCompleted => ManagerData.CurrentPuzzle > RuntimeData.PuzzlePerRound;

    private static void ShowRoundCompletePopup(bool isThreeRoundQuest, SpellTestQuestReward reward, int roundInQuest) {
        PSScreenManager.ShowPopupImmediate<SpellTestNextRoundPopup>(isThreeRoundQuest, reward, roundInQuest);
    }

    /// <summary>
    /// Example: a round won at turn 40, with a gap of 20 for the current round, makes the next
    /// round active from turn 60, provided its timer has not run out.
    /// </summary>
    public static bool IsCurrentRoundActive() {
        if (IsCurrentRoundExpired()) {
            return false;
        }

        if (Game.TotalTurnCount < ManagerData.TurnCountLastRoundWasCompletedAt + TurnCountToActivateCurrentRound) {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// GapValues holds one gap per round, indexed by round number minus 1. A round beyond the list,
    /// or -1 after the last round, uses GAP_VALUE_DEFAULT_VALUE. Example: GapValues {5, 20} and
    /// round 2 give 20.
    /// </summary>
    public static int TurnCountToActivateCurrentRound => 
        GetCurrentRoundNumber() > 0 && RuntimeData.GapValues.Count >= GetCurrentRoundNumber()
            ? RuntimeData.GapValues[GetCurrentRoundNumber() - 1]
            : SpellTestConstants.GAP_VALUE_DEFAULT_VALUE;

    /// <summary>
    /// RoundExpiryHours is converted to seconds, so timestamps are in seconds. A start of 1000 with
    /// 24 hours expires at 87400.
    /// </summary>
    public static long CurrentRoundExpiryTime() {
        return ManagerData.SpellTestRoundStartedAt + 3600 * RuntimeData.RoundExpiryHours;
    }

    /// <summary>
    /// A start time of 0 means no timer is running, so the round never counts as expired.
    /// </summary>
    public static bool IsCurrentRoundExpired() {
        if (ManagerData.SpellTestRoundStartedAt == 0) {
            return false;
        }
        
        return Game.ServerTime >= CurrentRoundExpiryTime();
    }

    /// <summary>
    /// When ShowAllUsers is false, a player qualifies only if their attribution matches a
    /// configured creative, campaign or network name, checked in that order. Players without
    /// attribution are excluded.
    /// </summary>
    public static bool CanShowSpellTest() {
        if (!IsEnabled()) {
            return false;
        }

        if (Experiments.D0FtueFlow) {
            return false;
        }
        
        var currentRoundNumber = GetCurrentRoundNumber();

        if (currentRoundNumber == -1) {
            return false;
        }

        if (!RuntimeData.ShowAllUsers) {
            var attribution = Adjust.getAttribution();
            
            if (attribution != null) {
                bool isValidUser = false;
                var creative = attribution.creative;
                if (!string.IsNullOrEmpty(creative) && RuntimeData.CreativeNames.Contains(creative)) {
                    isValidUser = true;
                }

                var campaign = attribution.campaign;
                if (!isValidUser && !string.IsNullOrEmpty(campaign) && RuntimeData.CampaignNames.Contains(campaign)) {
                    isValidUser = true;
                }

                var network = attribution.network;
                if (!isValidUser && !string.IsNullOrEmpty(network) && RuntimeData.NetworkNames.Contains(network)) {
                    isValidUser = true;
                }

                if (!isValidUser) {
                    return false; 
                }
            } else {
                return false; // do not show to organic users
            }
        }

        return true;
    }

    // can we pop the spell test without asking the user
    public static bool CanAutoPopSpellTest() {
        // Auto-popping stops once the player reaches MAX_CLASSIC_GAME_MOVES turns or the
        // consecutive expiry streak reaches its limit.
        if (Game.TotalTurnCount >= SpellTestConstants.MAX_CLASSIC_GAME_MOVES) {
            return false;
        }

        if (ManagerData.NumberOfTimesRoundExpiredInContinuity >= SpellTestConstants.MAX_EXPIRED_GAMES_IN_CONTINUITY) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An enableFlag of -1 means undecided. The first call settles it for good, enabling the test
    /// only while the player is within the first round's gap: with GapValues[0] of 10, turn 10
    /// enables and turn 11 disables. GapValues needs at least one entry here.
    /// </summary>
    public static bool IsEnabled() {
        // set the enableFlag
        if (ManagerData.enableFlag == -1) {
            if (Game.TotalTurnCount <= RuntimeData.GapValues[0]) {
                ManagerData.enableFlag = 1;
            } else {
                ManagerData.enableFlag = 0;
            }
        }

        return ManagerData.enableFlag == 1;
    }
    
    public static void CheckForExpiryAndReset() {
        if (IsCurrentRoundExpired()) {
            OnRoundExpiration();
        }
    }

    /// <summary>
    /// Only a status of 0 or 2 extends the expiry streak; a won round (status 1) does not. The
    /// timestamp is cleared first because SetRoundStartTimestamp writes only when it is 0, which
    /// restarts the timer unless the icon has expired.
    /// </summary>
    public static void OnRoundExpiration() {
        if (ManagerData.CurrentRoundStatus == 0 || ManagerData.CurrentRoundStatus == 2) {
            ManagerData.NumberOfTimesRoundExpiredInContinuity++;
        }
        
        ResetRoundStartTimestamp();
        ResetDataOnRoundExpiration();
        
        if (!IsSpellTestIconExpired()) {
            SetRoundStartTimestamp();
        }
    }
    
    /// <summary>
    /// Clears the auto-popup and play-button state so the next round's popups start fresh. RoundWon
    /// calls this as well.
    /// </summary>
    public static void ResetDataOnRoundExpiration() {
        ManagerData.AutoPopupSurface = false;
        ManagerData.NumberOfMovesToResurfaceAutoPopup = 0;
        ManagerData.PlayButtonClicked = false;
        ManagerData.SpellTestAutoPopupOnIconEnabled = false;
    }

    /// <summary>
    /// An already running timer is kept; a new one starts only when none is set.
    /// </summary>
    public static void SetRoundStartTimestamp() {
        if (ManagerData.SpellTestRoundStartedAt == 0) {
            ManagerData.SpellTestRoundStartedAt = Game.ServerTime;
        }
    }
    
    private static void ResetRoundStartTimestamp() => ManagerData.SpellTestRoundStartedAt = 0;
    
    /// <summary>
    /// The icon expires after MAX_EXPIRED_GAMES_IN_CONTINUITY consecutive expiries, or after even
    /// one expiry once the player is past MAX_CLASSIC_GAME_MOVES turns.
    /// </summary>
    public static bool IsSpellTestIconExpired() {
        if (ManagerData.NumberOfTimesRoundExpiredInContinuity >= SpellTestConstants.MAX_EXPIRED_GAMES_IN_CONTINUITY) {
            return true;
        }

        if (ManagerData.NumberOfTimesRoundExpiredInContinuity > 0 && Game.TotalTurnCount > SpellTestConstants.MAX_CLASSIC_GAME_MOVES) {
            return true;
        }

        return false;
    }
}
