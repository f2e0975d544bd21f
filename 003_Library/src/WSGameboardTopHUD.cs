/*
 * Drives the top bar of a word-game board: both players' avatars, names and scores, a marker per
 * round, a sliding turn indicator and a move countdown. Two screen events feed it. Screen
 * initialisation hands the game object to Init, and each played turn calls OnTurnPlayed.
 * OnTurnPlayed animates the score of whoever just moved, colours that round's marker and, after a
 * delay, moves the turn highlight and restarts the timer. Static Action hooks let other code turn
 * the timer red when time runs low, drop the timer canvas's sorting override or hide the thinking
 * indicator. While the static updateTimer flag is set, Update drains the timer ring each frame
 * from server time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WSGameboardTopHUD : MonoBehaviour
{
    [SerializeField]
    private QuestPanelProfileImage        userProfile;
    [SerializeField]
    private QuestPanelProfileImage        opponentProfile;
    [SerializeField]
    private RectTransform                 turnIndicatorRect;
    [SerializeField]
    private WELRERENImage                     turnIndicator;
    [SerializeField]
    private Image[]                       userMoveStatus;
    [SerializeField]
    private Image[]                       opponentMoveStatus;
    [SerializeField]
    private WELRERENText                      userScore;
    [SerializeField]
    private WELRERENText                      opponentScore;
    [SerializeField]
    private Timer                         timerText;
    [SerializeField]
    private Image                         timer;
    [SerializeField]
    private GameObject                    thinkingUi;
    [SerializeField]
    private WELRERENText                      userName;
    [SerializeField]
    private WELRERENText                      opponentName;
    [SerializeField]
    private CanvasGroup                   opponentSection;
    [SerializeField]
    private CanvasGroup                   userSection;
    [SerializeField]
    private Canvas                        timerCanvas;

    /// <summary>
    /// The timer text and ring switch to COLOR_TIMER_END when little time is left, and ResetTimer
    /// puts them back to the normal pair.
    /// </summary>
    private static readonly Color32          COLOR_MOVE                 = new(145, 68, 86, 255);
    private static readonly Color32          COLOR_MOVE_PLAYED          = new(175, 234, 90, 255);
    private static readonly Color32          COLOR_TIMER_NORMAL         = new(0, 0, 0, 178);
    private static readonly Color32          COLOR_TIMER_END            = new(248, 56, 56, 255);
    private static readonly Color32          COLOR_TIMER_IMAGE_NORMAL   = new(255, 191, 1, 255);


    /// <summary>
    /// Static, so it is shared by every instance. ResetTimer sets it, and while it is true Update
    /// recomputes the timer fill every frame.
    /// </summary>
    public static   bool  updateTimer                 = false;
    /// <summary>
    /// Maps how a round ended to its marker colour. NONE keeps the pending colour, WORD uses the
    /// played colour, and PASS and MISS share the timer-end red. Every move type that
    /// UpdateMoveStatus reads needs an entry here, or the lookup throws KeyNotFoundException.
    /// </summary>
    private         Dictionary<WordStrikeMoveType, Color32>     _moveBarColorMap = new Dictionary<WordStrikeMoveType, Color32>
    {
        { WordStrikeMoveType.NONE, COLOR_MOVE },
        { WordStrikeMoveType.WORD, COLOR_MOVE_PLAYED },
        { WordStrikeMoveType.PASS, COLOR_TIMER_END },
        { WordStrikeMoveType.MISS, COLOR_TIMER_END },
    };
    private         RectTransform                               _rectTransform;

    /// <summary>
    /// Raised through the Raise methods below. Each instance subscribes in Awake and unsubscribes
    /// in OnDestroy, so one raise reaches every HUD still alive.
    /// </summary>
    public static Action OnLessTimeLeft;
    public static Action OnDisableTimerCanvas;
    public static Action OnDisableThinkingUi;

    private WordStrike  _currGame;
    /// <summary>
    /// Set from OnTurnPlayed's first argument. True means the turn now belongs to the opponent, so
    /// the player who just moved was the user.
    /// </summary>
    private bool        _isOpponentTurn       = false;
    /// <summary>
    /// One-based round number from OnTurnPlayed's second argument; it stays -1 until a turn reports
    /// one.
    /// </summary>
    private int         _roundNo              = -1;

    public static void RaiseOnLessTimeLeft()
    {
        OnLessTimeLeft?.Invoke();
    }

    public static void RaiseOnDisableTimerCanvas()
    {
        OnDisableTimerCanvas?.Invoke();
    }

    public static void RaiseOnDisableThinkingUi()
    {
        OnDisableThinkingUi?.Invoke();
    }

    /// <summary>
    /// Subscribing in Awake keeps these handlers attached while the object is inactive, until
    /// OnDestroy removes them.
    /// </summary>
    void Awake()
    {
        WSGameboardScreen.onSuccessfullScreenInitialized  += Init;
        WSGameboardScreen.onTurnPlayed                    += OnTurnPlayed;
        OnLessTimeLeft                                    += SetColorCoding;
        OnDisableTimerCanvas                              += DisableTimerCanvas;
        OnDisableThinkingUi                               += DisableThinkingUi;
    }

    void Start()
    {
        // Cached for HighlightTurn, which sizes and positions the turn indicator from this rect's
        // width.
        _rectTransform = gameObject.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (updateTimer)
        {
            UpdateTimerAnimation();
        }
    }

    void UpdateTimerAnimation()
    {
        int       wordStrikeMoveTime = Runtime.WordStrikeMoveTime;
        // A move time of -1 means turns have no timer, so the ring is left untouched.
        if (wordStrikeMoveTime == -1)
        {
            return;
        }
        long      timeLeft           = _currGame.TurnTimeoutTs - Game.ServerTime;
        // The fill is the share of the move time still left. With 30 s allowed and 12 s remaining
        // the ring shows 0.4. Image.fillAmount clamps to 0..1, so an expired turn shows an empty
        // ring.
        float     timerFactor        = ((float) timeLeft) / ((float) wordStrikeMoveTime);

        timer.fillAmount             = timerFactor;
    }

    /// <summary>
    /// When an argument is present, the first one replaces the current game. With no arguments the
    /// previous _currGame is reused, so it must already be set.
    /// </summary>
    private void Init(params object[] args)
    {
        if (args.Length != 0)
        {
            _currGame      = (WordStrike) args[0];
        }

        // Player1 is always shown on the user side and Player2 on the opponent side.
        userProfile.Setup(_currGame.Player1Refid);
        opponentProfile.Setup(_currGame.Player2Refid);

        userScore.text        = _currGame.Player1Score.ToString();
        opponentScore.text    = _currGame.Player2Score.ToString();

        var userProfileData = ProfileManager.GetProfileData(_currGame.Player1Refid);
        var opponentProfileData = ProfileManager.GetProfileData(_currGame.Player2Refid);

        // A name label is left unchanged when no profile data is cached for that player.
        if (userProfileData != null)
        {
            userName.text = Util.getFirstName(userProfileData.Name, true);
        }
        if (opponentProfileData != null)
        {
            opponentName.text = Util.getFirstName(opponentProfileData.Name, true);
        }

        // All round markers start in the pending colour. UpdateMoveStatus then recolours them one
        // round at a time.
        foreach (var status in userMoveStatus)
        {
            status.color      = COLOR_MOVE;
        }

        foreach (var status in opponentMoveStatus)
        {
            status.color      = COLOR_MOVE;
        }

        ResetTimer();
        // Invoke looks the method up by its name string, so renaming HighlightTurn or ResetTimer
        // breaks this call and the two in OnTurnPlayed without a compile error. HighlightTurn
        // reads _rectTransform, which Start assigns.
        Invoke("HighlightTurn", 0.1f);
        DisableThinkingUi();

        // The timer canvas is drawn with its own sorting order of 1 until DisableTimerCanvas
        // clears the override.
        timerCanvas.overrideSorting     = true;
        timerCanvas.sortingOrder        = 1;
    }

    private void OnTurnPlayed(params object[] args)
    {
        if (args.Length != 0)
        {
            _isOpponentTurn        = (bool) args[0];
        }

        if (args.Length > 1)
        {
            _roundNo               = (int) args[1];
        }

        // Score and marker update at once. The old countdown is stopped and its end handler
        // detached, so it cannot fire TimerEnd during the delay below.
        AddScoreWithAnimation();
        UpdateMoveStatus();

        timerText.enabled          = false;
        timerText.OnTimerEnd      -= TimerEnd;

        // Past round 4, once Player2 made the latest move, neither the highlight nor the timer is
        // restarted, and the timer stays disabled.
        if ((_currGame.CurrRound > 4) && (_currGame.LastPlayedBy == _currGame.Player2Refid))
        {
            return;
        }
        
        // Handing the turn to the opponent waits 0.75 s, and handing it back to the user waits
        // 2.75 s. HighlightTurn and ResetTimer share the same delay.
        float             delayToResetTimerAndTurn    = 0.75f;
        if (!_isOpponentTurn)
        {
            delayToResetTimerAndTurn                 += 2f;
        }

        Invoke("HighlightTurn", delayToResetTimerAndTurn);
        Invoke("ResetTimer", delayToResetTimerAndTurn);
    }

    private void ResetTimer()
    {
        // With no move time, the timer objects are hidden and updateTimer is not set.
        if (Runtime.WordStrikeMoveTime == -1)
        {
            timerText.gameObject.SetActive(false);
            timerCanvas.gameObject.SetActive(false);
            return;
        }
        updateTimer                            = true;
        timerText.SetToUseServerTime();
        timerText.enabled                      = true;
        timerText.finalTime                    = _currGame.TurnTimeoutTs;
        // Removing before adding keeps a single TimerEnd subscription, however many times the
        // timer is reset.
        timerText.OnTimerEnd                  -= TimerEnd;
        timerText.OnTimerEnd                  += TimerEnd;
        timerText.GetComponent<TMP_Text>().color = COLOR_TIMER_NORMAL;
        timer.color                            = COLOR_TIMER_IMAGE_NORMAL;

        // Any low-time animation left over from the previous turn is switched off, along with the
        // red colouring.
        if (WSGameboardScreen.timerAnimationRunning)
        {
            WSGameboardScreen.RaiseOnToggleTimerAnimation(false);
        }
    }

    private void DisableTimerCanvas()
    {
        timerCanvas.overrideSorting            = false;
    }

    /// <summary>
    /// It detaches itself, so it runs once per countdown until ResetTimer re-adds it. It acts only
    /// on the user's turn. It closes popups on the top screen unless the game-over screen is the
    /// top base screen, resigns the game when offline, and otherwise submits a placed valid word or
    /// passes.
    /// </summary>
    private void TimerEnd()
    {
        timerText.OnTimerEnd                   -= TimerEnd;
        timerText.enabled                      = false;
        if (!_currGame.IsMyTurn())
        {
            return;
        }

        if (WSGameboardScreen.timerAnimationRunning)
        {
            WSGameboardScreen.RaiseOnToggleTimerAnimation(false);
        }

        if (!PSScreenManager.IsTopBaseScreenOfType(typeof(WSGameOverScreen)))
        {
            PSScreenManager.GetTopMostTweenedScreen().CloseAllPopups();
        }
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            _currGame.ResignGame();
            return;
        }
        // The flag is cleared before the play event is raised.
        if (WSGameboardScreen.validWordPlaced)
        {
            WSGameboardScreen.validWordPlaced     = false;
            WSGameboardBottomHUD.RaiseOnPlayButtonClicked();
        }
        else
        {
            WSGameboardScreen.RaiseOnPassClicked();
        }
    }

    /// <summary>
    /// Turns the text and ring red on either player's turn. The screen's timer animation starts
    /// only on the user's turn, and only if it is not already running.
    /// </summary>
    private void SetColorCoding()
    {
        timerText.GetComponent<TMP_Text>().color   = COLOR_TIMER_END;
        timer.color                                = COLOR_TIMER_END;
        if (WSGameboardScreen.timerAnimationRunning || !_currGame.IsMyTurn())
        {
            return;
        }
        WSGameboardScreen.RaiseOnToggleTimerAnimation(true);
    }

    /// <summary>
    /// On the opponent's turn the indicator slides to x 0, the thinking indicator appears and the
    /// user section dims to half opacity. On the user's turn the indicator slides to minus half the
    /// HUD width, and the opponent section dims instead.
    /// </summary>
    private void HighlightTurn()
    {
        if (_isOpponentTurn)
        {
            turnIndicatorRect.DOAnchorPos(new Vector2(0, 0), 0.35f);
            thinkingUi.SetActive(true);
            userSection.DOFade(0.5f, 0.35f);
            opponentSection.DOFade(1, 0.35f);
        }
        else
        {
            float       delay                              = 0;
            if (_currGame.CurrRound == 1)
            {
                // In round 1 the indicator is first sized to half the HUD width and 1095 high and
                // snapped to x 0. The slide then starts 0.25 s later: on a 1080-wide HUD it
                // becomes 540 wide and moves from 0 to -540.
                turnIndicatorRect.sizeDelta      = new Vector2(_rectTransform.rect.width / 2, 1095f);
                turnIndicatorRect.anchoredPosition = new Vector2(0, 0);
                delay                            = 0.25f;
            }
            turnIndicatorRect.DOAnchorPos(new Vector2(-_rectTransform.rect.width / 2, 0), 0.35f).SetDelay(delay);
            userSection.DOFade(1f, 0.35f);
            opponentSection.DOFade(0.5f, 0.35f);
        }
    }

    private void DisableThinkingUi()
    {
        thinkingUi.SetActive(false);
    }

    /// <summary>
    /// Only the player who just moved is animated. When the turn passes to the opponent, the user's
    /// score counts up from its displayed value to Player1Score; otherwise the opponent's counts up
    /// to Player2Score. Text that does not parse leaves 0 as the start.
    /// </summary>
    private void AddScoreWithAnimation()
    {
        if (_isOpponentTurn)
        {
            long.TryParse(userScore.text, out long score);
            StartCoroutine(PlayScoreAnim(userScore, score, _currGame.Player1Score));
        }
        else
        {
            long.TryParse(opponentScore.text, out long score);
            StartCoroutine(PlayScoreAnim(opponentScore, score, _currGame.Player2Score));
        }
    }

    /// <summary>
    /// Steps from oldScore toward maxScore once per frame for 0.5 s, then writes the exact final
    /// value. Going from 120 to 180, the label reads 150 at 0.25 s.
    /// </summary>
    private IEnumerator PlayScoreAnim(TMP_Text textObj, long oldScore, long maxScore)
    {
        float duration = .5f;

        float timer = 0.0f;
        while (timer < duration)
        {
            float progress = timer / duration;

            // The int cast truncates each intermediate value toward zero.
            textObj.text = ((int) Mathf.Lerp(oldScore, maxScore, progress)).ToString();
            
            yield return null;
            timer += Time.deltaTime;
        }

        textObj.text = maxScore.ToString();
    }

    /// <summary>
    /// Colours the marker of the player who just moved at index _roundNo - 1. Round 3 reads
    /// PlayerMoves[2] and sets userMoveStatus[2]. If no move is recorded at that index, the marker
    /// keeps its colour; the index must fall inside the marker array.
    /// </summary>
    private void UpdateMoveStatus()
    {
        int      roundNoIndex       = _roundNo - 1;
        if (_isOpponentTurn)
        {
            if (_currGame.PlayerMoves.ContainsKey(roundNoIndex))
            {
                WordStrikeMoveType        moveType            = _currGame.PlayerMoves[roundNoIndex].Type;
                userMoveStatus[roundNoIndex].color            = _moveBarColorMap[moveType];
            }
        }
        else
        {
            if (_currGame.OpponentMoves.ContainsKey(roundNoIndex))
            {
                WordStrikeMoveType        moveType            = _currGame.OpponentMoves[roundNoIndex].Type;
                opponentMoveStatus[roundNoIndex].color        = _moveBarColorMap[moveType];
            }
        }
    }

    /// <summary>
    /// Offline, this only shows a notification. Otherwise it hides the contextual popup, opens the
    /// resign popup and tracks the tap with the game id and the opponent's ref id.
    /// </summary>
    public void BackButtonClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        WSGameboardScreen.RaiseOnHideContextualPopup();
        PSScreenManager.ShowPopupImmediate<ResignPopUp>();
        Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(_currGame), "back", "", "", "", _currGame.Player2Refid);
    }

    /// <summary>
    /// Mirrors Awake. Without this, the static events would keep calling into a destroyed instance.
    /// </summary>
    private void OnDestroy()
    {
        WSGameboardScreen.onSuccessfullScreenInitialized   -= Init;
        WSGameboardScreen.onTurnPlayed                     -= OnTurnPlayed;
        OnLessTimeLeft                                     -= SetColorCoding;
        OnDisableTimerCanvas                               -= DisableTimerCanvas;
        OnDisableThinkingUi                                -= DisableThinkingUi;
    }
}
