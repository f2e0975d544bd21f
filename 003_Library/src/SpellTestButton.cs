/*
 * Controls the spell test icon button. Show reads SpellTestManager's round state: an active round
 * plays the activation animation and may open the intro popup, while an inactive round shows an
 * icon whose fill tracks progress toward the next round. The static CanShow gates whether the icon
 * should appear at all, and ButtonClicked opens the intro popup and logs a tracking counter.
 * GetIconProgress caches the remaining turns in TrackG for ButtonClicked to report. Awake
 * publishes the latest instance in a static field.
 */
using System;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class SpellTestButton : MonoBehaviour
{
    #region UNITY_INSPECTOR_FIELDS

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject activeIcon;
    [SerializeField] private GameObject inactiveIcon;
    [SerializeField] private GameObject activeBg;
    [SerializeField] private GameObject inactiveBg;
    [SerializeField] private WELRERENImage activeFill;
    [SerializeField] private WELRERENImage inactiveFill;
    [SerializeField] private WELRERENImage glow;
    [SerializeField] private Transform shine;

    #endregion

    #region PUBLIC_DELEGATES

    public static SpellTestButton instance;
    /// <summary>
    /// Static event raised through RaiseOnRefreshButtonState; no handler is attached in this class.
    /// </summary>
    public static Action RefreshButtonState;
    /// <summary>
    /// Remaining turns as text, written by GetIconProgress and read by ButtonClicked; it stays
    /// empty until an inactive-round Setup has run.
    /// </summary>
    private static string TrackG = "";
    
    #endregion PUBLIC_DELEGATES

    #region PUBLIC_METHODS

    public static void RaiseOnRefreshButtonState()
    {
        RefreshButtonState?.Invoke();
    }

    #endregion PUBLIC_METHODS

    #region PRIVATE_METHODS

    #region ENGINE_CALL_BACK_METHODS

    private void Awake()
    {
        instance = this;
    }

    #endregion ENGINE_CALL_BACK_METHODS
    
    public void Show()
    {
        gameObject.SetActive(true);
        Setup();
    }

    private void SpellTestAutoPopupOnIconEnabled()
    {
        // Opens the intro popup only while the manager's SpellTestAutoPopupOnIconEnabled flag is
        // false.
        if (!SpellTestManager.ManagerData.SpellTestAutoPopupOnIconEnabled)
        {
            PSScreenManager.ShowPopup<SpellTestIntroPopup>();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(true);
        Destroy(gameObject);
    }

    private void Setup()
    {
        bool isRoundActive = SpellTestManager.IsCurrentRoundActive();

        if (isRoundActive)
        {
            // Each active pass records a round start timestamp before switching the visuals to
            // their active state.
            SpellTestManager.SetRoundStartTimestamp();
            activeBg.SetActive(true);
            inactiveBg.SetActive(false);
            activeIcon.SetActive(true);
            inactiveIcon.SetActive(false);
            inactiveFill.fillAmount = 0;
            PlayActivateIconAnimation();
            SpellTestAutoPopupOnIconEnabled();
            // Runs after the popup request so its check can see the intro popup on top.
            HighlightIconWithAutoPop();
        }
        else
        {
            activeBg.SetActive(false);
            inactiveBg.SetActive(true);
            activeIcon.SetActive(false);
            inactiveIcon.SetActive(true);
            glow.fillAmount = 0;
            glow.DOFade(1, 0.1f);
            activeFill.DOFade(0, 0.1f);
            // Puts the button at x 0 and the shine at x -25, the positions the activation
            // animation starts from.
            Vector2 pos = transform.GetComponent<RectTransform>().anchoredPosition;
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, pos.y);
            pos = shine.GetComponent<RectTransform>().anchoredPosition;
            shine.GetComponent<RectTransform>().anchoredPosition = new Vector2(-25, pos.y);
            // A full fill re-enters Setup, which re-reads the round state and switches to the
            // active visuals if the round is now active.
            inactiveFill.DOFillAmount(GetIconProgress(), 0.25f).OnComplete(() =>
            {
                if (inactiveFill.fillAmount >=1)
                {
                    Setup();
                }
            });
        }
    }

    private void PlayActivateIconAnimation()
    {
        float delay = 0;
        // A button offset to the right slides to x 0 over 0.5 s, and the glow waits 1 s so the
        // slide finishes first.
        if (transform.GetComponent<RectTransform>().anchoredPosition.x > 0)
        {
            transform.GetComponent<RectTransform>().DOAnchorPosX(0, 0.50f);
            delay = 1;
        }

        // The glow, fade and shine chain only runs while the glow is not yet full.
        if (glow.fillAmount < 1)
        {
            glow.DOFillAmount(1, 0.75f).SetDelay(delay).OnComplete(() =>
            {
                glow.DOFade(0, 0.5f);
                activeFill.DOFade(1, 0.5f).OnComplete((() =>
                {
                    shine.GetComponent<RectTransform>().DOAnchorPosX(130, 1f);
                }));
                
            });
        }
    }
 
    private float GetIconProgress()
    {
        var roundNumber = SpellTestManager.GetCurrentRoundNumber();
        var gapValues = SpellTestManager.RuntimeData.GapValues;
        
        // The gap comes from GapValues at roundNumber - 1, falling back to 10 turns when the list
        // is too short.
        var gap = gapValues.Count >= roundNumber ? gapValues[roundNumber - 1] : 10;
        var remainingTurnsForNextRound = SpellTestManager.ManagerData.TurnCountLastRoundWasCompletedAt + gap - Game.TotalTurnCount;
        remainingTurnsForNextRound = Math.Max(0, remainingTurnsForNextRound);
        TrackG = remainingTurnsForNextRound.ToString();
        // Example: last round completed at turn 40, gap 10, total turns 45 gives 5 remaining and
        // progress 1 - 5/10 = 0.5. From turn 50 on, the remainder clamps to 0 and progress is 1.
        return 1f - (float) remainingTurnsForNextRound / (float) gap;       
    }
    
    private void HighlightIconWithAutoPop()
    {
        // While the intro popup is the top base screen, the icon is moved onto the stretched
        // letter tile canvas.
        if (PSScreenManager.GetTopMostBaseScreen() != null && PSScreenManager.GetTopMostBaseScreen().GetType() == typeof(SpellTestIntroPopup))
            this.gameObject.transform.SetParent(GameController.data.letterTileCanvasStreched.transform);
    }

    public void ButtonClicked()
    {
        // Clicks are ignored while the intro popup is already on top.
        if (PSScreenManager.GetTopMostBaseScreen() != null && PSScreenManager.GetTopMostBaseScreen().GetType() == typeof(SpellTestIntroPopup))
            return;
        
        SoundController.data.playTap();
        // Expiry is checked first so the popup argument and tracking label reflect any reset.
        SpellTestManager.CheckForExpiryAndReset();
        PSScreenManager.ShowPopupImmediate<SpellTestIntroPopup>(SpellTestManager.IsCurrentRoundActive() == false);
        // Tracks "active" for a live round; otherwise it reports the remaining turns cached by the
        // last GetIconProgress call.
        string turnsLeft = SpellTestManager.IsCurrentRoundActive() ? "active" : TrackG;
        Track.TrackCounter("game", GameController.currentGame.GameId , "ad_mini", "", "spell_test", turnsLeft, "", "", "");
    }

    #endregion PRIVATE_METHODS

    #region PUBLIC_METHODS

    public static bool CanShow()
    {
        // Each check below can return false on its own. The icon shows only when the spell test is
        // allowed, its icon is not expired, runtime data exists, and the first gap's turn count
        // has been reached.
        SpellTestManager.CheckForExpiryAndReset();
        if (SpellTestManager.CanShowSpellTest() == false)
        {
            return false;
        }
        
        if (SpellTestManager.IsSpellTestIconExpired())
        {
            return false;
        }

        var runtimeData = SpellTestManager.RuntimeData;
        if (runtimeData == null)
        {
            return false;
        }

        var gapValues = runtimeData.GapValues;
        var firstGap = gapValues.Count >= 1 ? gapValues[0] : 10;
        // The first gap defaults to 10. With 9 turns played the icon stays hidden; at 10 turns it
        // shows.
        if (firstGap > Game.TotalTurnCount)
        {
            return false;
        }
        
        return true;
    }
    
    #endregion PUBLIC_METHODS
}
