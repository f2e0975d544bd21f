/*
 * Shows the quest progress popup after a round is won, taking the quest size, the reward and the
 * round's position in its quest from SpellTestManager. A progress bar animates from the previous
 * round's fraction to the current one. On a quest's last round the reward is stored statically, so
 * SpellTestQuestReward can animate it on the game board. Opening and closing are both tracked with
 * a round/total label.
 */
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class SpellTestNextRoundPopup : PopupScreen {
    /// <summary>
    /// One fraction per round position, with index 0 as the empty bar. A three-round quest ends at
    /// index 3 and a four-round quest at index 4.
    /// </summary>
    private readonly List<float> _threeQuestProgressValues = new List<float> {
        0.0f,
        0.315f,
        0.69f,
        1.0f
    };
        
    private readonly List<float> _fourQuestProgressValues = new List<float> {
        0.0f,
        0.25f,
        0.50f,
        0.75f,
        1.0f
    };

    private string trackG;
    [SerializeField] private GameObject fourQuestProgressBarDivider;
    [SerializeField] private Slider progressBar;
    [SerializeField] private WELRERENImage rewardIcon;
    [SerializeField] private WELRERENText subheader;
    [SerializeField] private WELRERENText MovesLeftToUnlockNextRound;

    [SerializeField]
    private RectTransform BottomContainer;

    [SerializeField] private List<Sprite> rewardIcons;

    private List<float> QuestProgressBarValues => _isThreeQuestPopup ? _threeQuestProgressValues : _fourQuestProgressValues;

    private bool _isThreeQuestPopup = true;
    private SpellTestQuestReward _spellTestQuestReward;
    private int _roundInQuest;
    public static SpellTestQuestReward LastRewardGranted;

    /// <summary>
    /// Expects at least three parameters in the order bool, SpellTestQuestReward, int, as
    /// SpellTestManager passes them. rewardIcons is indexed by the enum's integer value, so its
    /// sprites must follow the order SuperSwap, WordRadar, WordReveal, Coins.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters) {
        if (parameters != null && parameters.Length > 2 && parameters[0] is bool boolean) {
            _isThreeQuestPopup = boolean;
            
            if (parameters[1] is SpellTestQuestReward reward) {
                _spellTestQuestReward = reward;
            }

            if (parameters[2] is int val) {
                _roundInQuest = val;
            }

            rewardIcon.sprite = rewardIcons[(int) _spellTestQuestReward.Type];
        }

        subheader.text = subheader.text.Replace("<x>", _isThreeQuestPopup ? "3" : "4");
        fourQuestProgressBarDivider.SetActive(!_isThreeQuestPopup);

        // Count - 1 is the quest's last round, whose reward RoundWon grants. The static flag and
        // LastRewardGranted let the game board play the reward animation later.
        if (_roundInQuest == QuestProgressBarValues.Count - 1) {
            SpellTestQuestReward.ShowRewardOnGameBoard = true;
            LastRewardGranted = _spellTestQuestReward;
        }

        if (_roundInQuest != QuestProgressBarValues.Count - 1) {
            // RoundWon has already advanced CurrentRound, so this uses the next round's gap. A
            // round completed at turn 40 with a gap of 20, with the player still at turn 40, shows
            // 20.
            var turnsLeft = SpellTestManager.ManagerData.TurnCountLastRoundWasCompletedAt + SpellTestManager.TurnCountToActivateCurrentRound - Game.TotalTurnCount;
            MovesLeftToUnlockNextRound.text = MovesLeftToUnlockNextRound.text.Replace("<x>", turnsLeft.ToString());
        }
        else {
            BottomContainer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 280);
            MovesLeftToUnlockNextRound.gameObject.SetActive(false);
        }

        // Example: round 2 of a three-round quest tracks as 2/3.
        trackG = _roundInQuest.ToString() + "/" + (QuestProgressBarValues.Count - 1).ToString();
        Track.TrackCounter("dialog", "", SpellTestGameScreen.TrackC, "spell_test_game_over", "view", trackG, SpellTestGameScreen.RoundTimeLeft);
        
        return base.Initialize(parameters);
    }

    public override void IntroAnimation() {
        // _roundInQuest must be at least 1. Round 2 of a three-round quest fills the bar from
        // 0.315 to 0.69 over one second after a 0.25 second delay.
        progressBar.value = QuestProgressBarValues[_roundInQuest - 1];
        progressBar.DOValue(QuestProgressBarValues[_roundInQuest], 1f).SetDelay(0.25f);
    }

    public void CloseButtonClicked() {
        SoundController.data.playTap();
        CheckHide();
        PSScreenManager._instance.GoBackOnStack(ParentScreen);
        Track.TrackCounter("dialog", "", SpellTestGameScreen.TrackC, "spell_test_game_over", "continue" ,trackG, SpellTestGameScreen.RoundTimeLeft);
    }

    public override void HardwareBackButtonPressed() {
    }
}
