/*
 * Runs one spelling puzzle round: it builds a puzzle from SpellTestManager's current index, fills
 * the option buttons, grid slots and letter rack, and lets the player move tiles into the grid to
 * spell a word. Each raised OnSuccessfullTilePlacement re-evaluates the play and recall buttons
 * from the letters now in the grid. A correct word fades the tiles out and either triggers the
 * outro animation, whose completion rebuilds the next puzzle, or ends the round as won. A wrong
 * word or the round timer running out ends the round as lost. The static Track strings carry round
 * and puzzle labels that the popups reuse.
 */
using System.Text;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using System;

public class SpellTestGameScreen : TweenedScreen
{
    [SerializeField] private RectTransform timerRectTransform;
    [SerializeField] private WELRERENImage timerAnimationAlpha;
    [SerializeField] private WELRERENImage timerFill;
    [SerializeField] private TMP_Text timerLabel;
    [SerializeField] private SpellTestOption[] options;
    [SerializeField] private STGridSlot[] gridSlots;
    /// <summary>
    /// tiles, tileRackSlots and tilesParents are paired by index during setup, so they must have
    /// the same length, and the puzzle rack must have at least that many letters.
    /// </summary>
    [SerializeField] public STTile[] tiles;
    [SerializeField] public STTileSlot[] tileRackSlots;
    [SerializeField] public Transform[] tilesParents;
    [SerializeField] public Transform dragThreshold;
    [SerializeField] public GameObject playButtonEnabled;
    [SerializeField] public GameObject playButtonDisabled;
    [SerializeField] public GameObject recallDisablePanel;
    [SerializeField] public WELRERENText message;
    [SerializeField] public WELRERENText puzzleText;
    
    [SerializeField] private Animator animator;
    /// <summary>
    /// Hashed once so SetTrigger and ResetTrigger avoid a string lookup on every call.
    /// </summary>
    private static readonly int PuzzleOutro = Animator.StringToHash("puzzleOutro");

    private SpellTestPuzzle puzzle;

    /// <summary>
    /// World-space y of dragThreshold, copied in PostShow; static so it can be read without a
    /// reference to this screen.
    /// </summary>
    public static float maxUiTileDragThreshold;

    private const string NO_FEEDBACK_TEXT = "";
    private const string CORRECT_ANSWER_TEXT = "CORRECT answer";
    private const string WRONG_ANSWER_TEXT = "WRONG answer";
    private const string ANY_OPTION_CLICKED_TEXT = "Form words using tile rack";
    private const string NO_WORD_MATCH = "Form words from the above given options";
    
    /// <summary>
    /// TrackC holds "&lt;round&gt;_&lt;puzzle&gt;", e.g. "2_3", rebuilt by InitScreen; TrackF holds
    /// the first Initialize parameter, such as "start" or "retry"; RoundTimeLeft holds the timer
    /// label text captured by StopTimer.
    /// </summary>
    public static string TrackC = "";
    public static string TrackF = "";
    public static string RoundTimeLeft = "";
    
    /// <summary>
    /// Static so other classes can raise them through the Raise methods without a reference;
    /// handlers are attached only while this screen is enabled.
    /// </summary>
    public static Action OnSuccessfullTilePlacement;
    private static Action OnCloseGameboardScreen;

    public static void RaiseOnSuccessfullyTilePlacement()
    {
        OnSuccessfullTilePlacement?.Invoke();
    }
    
    public static void RaiseOnCloseGameboardScreen()
    {
        OnCloseGameboardScreen?.Invoke();
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Only the first parameter is read; with none, TrackF keeps the value from the previous
        // show.
        if (parameters.Length > 0)
        {
            TrackF = (string)parameters[0];
        }
        // The round timer stays hidden until OnIntroTimerClosed shows it and starts counting.
        timerRectTransform.gameObject.SetActive(false);
        return base.Initialize(parameters);
    }

    private void OnEnable()
    {
        // Paired with the removals in OnDisable so a disabled screen no longer reacts to these
        // static events.
        OnSuccessfullTilePlacement += SetupButtons;
        OnCloseGameboardScreen += CloseClicked;
    }

    private void OnDisable()
    {
        OnSuccessfullTilePlacement -= SetupButtons;
        OnCloseGameboardScreen -= CloseClicked;
    }

    public override void PostShow()
    {
        // Called before InitScreen so the puzzle index is read after the round progress has been
        // reset.
        SpellTestManager.ResetRoundProgress();
        InitScreen();

        Vector3 anchorPos = timerRectTransform.anchoredPosition;
        // The popup receives the timer's anchored position and scale so it can appear where the
        // round timer sits.
        PSScreenManager.ShowPopupImmediate<SpellTestTimerPopup>(new object[] { anchorPos, timerRectTransform.localScale});
        Track.TrackCounter("dialog","", SpellTestManager.GetCurrentRoundNumber().ToString(), 
            "spell_test", TrackF, "", "", "", "");
        maxUiTileDragThreshold = dragThreshold.transform.position.y;
    }

    private void InitScreen()
    {
        var puzzleIndex = SpellTestManager.GetPuzzleIndex();
        puzzle = new SpellTestPuzzle(SpellTestConstants.puzzles[puzzleIndex]);

        // Maps the global puzzle index to a 1-based number within the round: with 4 puzzles per
        // round, index 5 gives 6 % 4 = 2, and index 3 gives 4 % 4 = 0, which becomes 4.
        var puzzleNo = (puzzleIndex + 1) % SpellTestManager.RuntimeData.PuzzlePerRound;
        if (puzzleNo == 0)
            puzzleNo = SpellTestManager.RuntimeData.PuzzlePerRound;
        
        puzzleText.text = puzzleNo + "/" + SpellTestManager.RuntimeData.PuzzlePerRound;
        message.text = NO_FEEDBACK_TEXT;
        TrackC = SpellTestManager.GetCurrentRoundNumber().ToString() + "_" + puzzleNo;

        InitUISlotsAndRack();
        SetupButtons();
        // Clears a trigger left over from the previous puzzle so the outro does not replay on the
        // fresh board.
        animator.ResetTrigger(PuzzleOutro);
    }

    /// <summary>
    /// Rebuilds the board for the next puzzle after the outro, then fades the new tiles in.
    /// </summary>
    public void OnPuzzleOutroComplete()
    {
        InitScreen();
        PlayTileFadeInAnim();
    }

    private void PlayTileFadeInAnim()
    {
        var seq = DOTween.Sequence();

        foreach (var tile in tiles)
        {
            // Append chains the fades, so each 0.1 s fade starts after the previous one; seven
            // tiles take 0.7 s in all.
            seq.Append(tile._canvasGroup.DOFade(1, 0.1f));
        }
        
        seq.Play();
    }

    private void OnCorrectChoiceClicked()
    {
        // Must run first so AllPuzzlesCompleted already counts the puzzle just solved.
        SpellTestManager.PuzzleCompleted();
        if (SpellTestManager.AllPuzzlesCompleted)
        {
            FadeOutTiles(GameOver);
        }
        else
            FadeOutTiles(() => { animator.SetTrigger(PuzzleOutro); });
    }

    private void GameOver()
    {
        StopTimer();
        SpellTestManager.RoundWon();
    }

    private void FadeOutTiles(Action animationCallback)
    {
        // A HashSet ensures a tile referenced by both a grid slot and a rack slot is faded only
        // once.
        var allTilesSet = new HashSet<STTile>();
        foreach (var gridSlot in gridSlots)
        {
            if (gridSlot.StUiTile != null)
                allTilesSet.Add(gridSlot.StUiTile);
        }

        foreach (var tileRackSlot in tileRackSlots)
        {
            if (tileRackSlot.StUiTile != null)
                allTilesSet.Add(tileRackSlot.StUiTile);
        }
        
        var seq = DOTween.Sequence();

        foreach (var st in allTilesSet)
        {
            seq.Append(st._canvasGroup.DOFade(0, 0.1f));
        }
        // The callback runs only after the last tile has faded.
        seq.Play().OnComplete(() => { animationCallback?.Invoke(); });
    }
    
    public void OnIntroTimerClosed()
    {
        timerRectTransform.gameObject.SetActive(true);
        timerAnimationAlpha.DOFade(1, 0.5f).SetEase(Ease.InBack);
        SetupRoundTimer();
    }

    private void SetupRoundTimer()
    {
        timerFill.fillAmount = 0f;
        timerLabel.text = $"{SpellTestManager.RuntimeData.SecondsPerRound}";
        
        // The fill starts after a 0.5 s delay, matching the timer's alpha fade-in, then rises
        // linearly over SecondsPerRound seconds.
        timerFill.DOFillAmount(1, SpellTestManager.RuntimeData.SecondsPerRound).SetEase(Ease.Linear).SetDelay(0.5f);

        var timerComp = timerRectTransform.gameObject.AddComponent<Timer>();
        // With 40 seconds per round, the end time is the current timestamp plus 41.
        timerComp.finalTime = PSUtil.GetCurrentTimestamp() + SpellTestManager.RuntimeData.SecondsPerRound + 1;
        timerComp.dontUpdateLabel = false;
        timerComp.timerLabel = timerLabel;
        timerComp.timerFormat = TimerFormat.SS;
        timerComp.countUpTimer = false;
        timerComp.duration = SpellTestManager.RuntimeData.SecondsPerRound;
        timerComp.enabled = true;
        timerComp.ignoreAppPause = true;
        timerComp.OnTimerEnd += OnTimerCompleted;
            
        // Once the timer ends, this handler detaches OnTimerCompleted and removes the component,
        // so the next round adds a fresh Timer.
        timerComp.OnTimerEnd += (() =>
        {
            timerComp.OnTimerEnd -= OnTimerCompleted;
            Destroy(timerComp);
        });
    }
    
    private void OnTimerCompleted()
    {
        // Cancels a pending wrong-answer loss so the round is not reported lost twice.
        CancelInvoke(nameof(OnWrongChoiceClicked));
        timerLabel.text = "0";
        timerRectTransform.gameObject.SetActive(false);
        SpellTestManager.RoundLost();
        PSScreenManager.ShowPopup<SpellTestTimeUpPopup>();
    }

    public void CloseClicked()
    {
        Track.TrackCounter("dialog", "", TrackC, 
            "spell_test", "close", "", "", "", "");
        
        SpellTestButton.RaiseOnRefreshButtonState();
        SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
    }

    private void InitUISlotsAndRack()
    {
        InitOptions();
        InitGridSlots();
        InitUISlots();
        InitUITiles();
    }
    
    private void InitOptions()
    {
        // The correct word goes to a random option; the remaining options receive the wrong
        // choices in order.
        var optionIndex = PSUtil.getRandomIntInRange(0, 4);
        options[optionIndex].Setup(puzzle.correctChoice);
        puzzle.correctChoiceComp = options[optionIndex];

        var wrongChoiceIndex = 0;
        for (int i = 0; i < options.Length; i++)
        {
            if (i == optionIndex) continue;
            options[i].Setup(puzzle.wrongChoices[wrongChoiceIndex]);
            // Maps each wrong word to its option component so PlayButtonClicked can look up the
            // option that was spelled.
            puzzle.wrongChoicesComp.Add(puzzle.wrongChoices[wrongChoiceIndex], options[i]);
            wrongChoiceIndex++;
        }
    }
    
    private void InitGridSlots()
    {
        // Only as many grid slots as the correct word has letters are shown: a 5-letter word with
        // 7 slots leaves slots 5 and 6 hidden.
        var correctChoiceLength = puzzle.correctChoice.Length;

        for (int i = 0; i < gridSlots.Length; i++)
        {
            if (i < correctChoiceLength)
            {
                gridSlots[i].gameObject.SetActive(true);
                gridSlots[i].Init(i);
            }
            else
            {
                gridSlots[i].gameObject.SetActive(false);
            }
        }
    }
    
    private void InitUISlots()
    {
        for (var i = 0; i < tileRackSlots.Length; i++)
        {
            tileRackSlots[i].Init(tiles[i]);
        }
    }
    
    
    private void InitUITiles()
    {
        var rack = puzzle.rack;
        for (var i = 0; i < tiles.Length; i++)
        {
            var letter = rack[i].ToString().ToUpper();
            tiles[i].Init(tileRackSlots[i], letter, tilesParents[i]);
        }
    }

    private void SetupButtons()
    {
        var pressedWord = GetCurrentWordPlayed();
        // Play is enabled only when the grid spells the correct word, ignoring case, or a word
        // that is a key of the wrong-choice map.
        if (String.Equals(pressedWord, puzzle.correctChoice, StringComparison.CurrentCultureIgnoreCase) || puzzle.wrongChoicesComp.ContainsKey(pressedWord))
        {
            TogglePlayButton(true);
        }
        else
        {
            TogglePlayButton(false);
        }

        // Set when any active grid slot holds a tile; the recall button is enabled in exactly that
        // case.
        var isTileRackEmpty = false;
        for (var i = 0; i < gridSlots.Length; i++)
        {
            if (gridSlots[i].gameObject.activeSelf)
            {
                if(!gridSlots[i].IsEmpty)
                {
                    isTileRackEmpty = true;
                    break;
                }
            }
        }
        ToggleRecallButton(isTileRackEmpty);
    }

    private void TogglePlayButton(bool enable)
    {
        if (enable)
        {
            playButtonEnabled.SetActive(true);
            playButtonDisabled.SetActive(false);
        }
        else
        {
            playButtonEnabled.SetActive(false);
            playButtonDisabled.SetActive(true);
        }
    }

    private void ToggleRecallButton(bool enable)
    {
        // The panel covers the recall button while it is disabled; RecallClicked checks the panel
        // to ignore clicks.
        recallDisablePanel.SetActive(!enable);
    }

    private string GetCurrentWordPlayed()
    {
        // Letters are joined in slot order and empty slots are skipped: "C", empty, "T" gives
        // "CT".
        var pressedWord = new StringBuilder();
        for (int i = 0; i < gridSlots.Length; i++)
        {
            if (gridSlots[i].gameObject.activeSelf && !gridSlots[i].IsEmpty)
            { 
                pressedWord.Append(gridSlots[i].StUiTile.TileLetter); ;
            }
        }
        return pressedWord.ToString();
    }
    
    public void PlayButtonClicked()
    {
        SoundController.data.playTap();
        var messageToShow = NO_FEEDBACK_TEXT;
        var trackS = "";
        var pressedWord = GetCurrentWordPlayed();
        // Compared ignoring case, as in SetupButtons.
        if (string.Equals(pressedWord, puzzle.correctChoice, StringComparison.CurrentCultureIgnoreCase))
        {
            puzzle.correctChoiceComp.OnCorrectAnswer();
            OnCorrectChoiceClicked();
            messageToShow = CORRECT_ANSWER_TEXT;
            trackS = "clear";
        }
        else
        {
            puzzle.wrongChoicesComp[pressedWord].OnWrongAnswer();
            // The loss is applied one second later; OnTimerCompleted cancels it if the timer ends
            // first.
            Invoke(nameof(OnWrongChoiceClicked), 1f);
            messageToShow = WRONG_ANSWER_TEXT;
            trackS = "fail";
        }
        message.text =  messageToShow;
        
        Track.TrackCounter("dialog","", TrackC, 
            "spell_test", "play", pressedWord, trackS, "", "");
    }

    public void OnAnyOptionClicked()
    {
        message.text = ANY_OPTION_CLICKED_TEXT;
        
        Track.TrackCounter("dialog","", TrackC, 
            "spell_test", "option", "", "", "", "");
        
        // Cancelling before rescheduling makes the message clear 4 seconds after the latest click,
        // not the first.
        CancelInvoke(nameof(ClearFeedbackText));
        Invoke(nameof(ClearFeedbackText), 4);
    }

    private void ClearFeedbackText()
    {
        message.text = NO_FEEDBACK_TEXT;
    }

    private void OnWrongChoiceClicked()
    {
        StopTimer();
        SpellTestManager.RoundLost();
        PSScreenManager.ShowPopup<SpellTestHardLuckPopup>();
    }

    private void StopTimer()
    {
        timerRectTransform.gameObject.SetActive(false);
        var timerComp = timerRectTransform.gameObject.GetComponent<Timer>();
        // The label text is captured before the Timer is destroyed.
        RoundTimeLeft = timerComp.timerLabel.text;
        Destroy(timerComp);
    }

    public void OnOutOfOptionChosen()
    {
        var pressedWord = GetCurrentWordPlayed();
        // Feedback is shown only when the grid word is neither a wrong option nor the correct
        // choice.
        if (!puzzle.wrongChoicesComp.ContainsKey(pressedWord) && puzzle.correctChoice != pressedWord)
        {
            message.text = NO_WORD_MATCH;
            
            Track.TrackCounter("dialog","", TrackC, 
                "spell_test", "play", pressedWord, NO_WORD_MATCH, "", "");

            CancelInvoke(nameof(ClearFeedbackText));
            Invoke(nameof(ClearFeedbackText), 4);
        }
    }
    
    public void RecallClicked()
    {
        // Ignored while the disable panel is showing.
        if (recallDisablePanel.activeSelf)
            return;
        
        SoundController.data.playMoreClose();
        for (var i = 0; i < tileRackSlots.Length; i++)
        {
            var tileRackSlot = tileRackSlots[i];

            if (tileRackSlot.StUiTile != null)
            {
                tileRackSlot.StUiTile.Recall(true);
            }
        }
        Track.TrackCounter("dialog","", TrackC, "spell_test", "recall", "", "", "", "");
    }

    /// <summary>
    /// Returns the first active, empty grid slot in array order, or null when every active grid
    /// slot holds a tile.
    /// </summary>
    public STGridSlot GetEmptyTileRackSlot()
    {
        STGridSlot slotToReturn = null;

        for (var i = 0; i < gridSlots.Length; i++)
        {
            if (gridSlots[i].gameObject.activeSelf && gridSlots[i].IsEmpty)
            {
                slotToReturn = gridSlots[i];
                break;
            }
        }

        return slotToReturn;
    }
}
