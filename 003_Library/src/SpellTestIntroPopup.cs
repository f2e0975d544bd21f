/*
 * Introduces a spell test round while pausing the main game and hiding its camera until the popup
 * closes. Unlocked, it starts the round clock and counts down to the round's expiry; locked, it
 * shows how many more turns are needed. It also moves SpellTestButton between canvases for the
 * popup's lifetime and keeps the auto-popup flags that CheckIfPopupCanBeTriggered reads.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;
using WELREREN;

public class SpellTestIntroPopup : PopupScreen
{
    /// <summary>
    /// Keeps its previous value when Initialize gets no bool as the first parameter.
    /// </summary>
    public bool isLocked = false;
    
    [SerializeField] private GameObject lockedOverlay;
    [SerializeField] private GameObject playButton;
    [SerializeField] private GameObject lockedButton;
    [SerializeField] private Animator animator;
    [SerializeField] private WELRERENText timerLabel;
    [SerializeField] private WELRERENText timerHeader;
    [SerializeField] private WELRERENText lockedText;
    private const string LOCKED_TEXT = "Play <x> more moves to unlock";
    
    private static readonly int Locked = Animator.StringToHash("locked");
    private static string TrackS = "";

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Pausing is undone in DoBeforeHide.
        if (GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
        
        if (parameters != null && parameters.Length > 0)
        {
            if (parameters[0] is bool b)
            {
                isLocked = b;
            }
        }

        lockedOverlay.SetActive(isLocked);
        playButton.SetActive(!isLocked);
        lockedButton.SetActive(isLocked);
        animator.SetBool(Locked, isLocked);
        lockedText.gameObject.SetActive(isLocked);
        
        if (!isLocked)
        {
            SpellTestManager.SetRoundStartTimestamp();
            var timerComp = timerLabel.gameObject.AddComponent<Timer>();
            timerComp.finalTime = SpellTestManager.CurrentRoundExpiryTime();
            timerComp.timerLabel = timerLabel;
            timerComp.timerFormat = TimerFormat.HM1;
            timerComp.enabled = true;
            // When the round expires, the button state is refreshed and the popup closes itself.
            timerComp.OnTimerEnd = (() =>
            {
                SpellTestButton.RaiseOnRefreshButtonState();
                CheckHide();
            });
            TrackS = "active";
        }
        else
        {
            timerHeader.gameObject.SetActive(false);
            timerLabel.gameObject.SetActive(false);
            
            // Turns left before the round unlocks: completed at turn 100, 25 turns to activate and
            // 110 turns played gives 15, shown as "Play 15 more moves to unlock".
            var turnCountToShow = (SpellTestManager.ManagerData.TurnCountLastRoundWasCompletedAt +
                                   SpellTestManager.TurnCountToActivateCurrentRound - Game.TotalTurnCount);
            lockedText.text = LOCKED_TEXT.Replace("<x>", $"{turnCountToShow}");
            
            // Static, so the same label is reused by the play and close tracking calls.
            TrackS = $"{turnCountToShow}";
        }
        
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", 
            "spell_test", "view", SpellTestManager.GetCurrentRoundNumber().ToString(), TrackS, "", "");

        // Marked on every show; PlayButtonClicked clears it, so CloseButtonClicked can tell a
        // close without playing.
        SpellTestManager.ManagerData.AutoPopupSurface = true;
        SpellTestManager.ManagerData.SpellTestAutoPopupOnIconEnabled = true;
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        if (SpellTestButton.instance != null)
        {
            // Moved back to upperCanvas in DoBeforeHide.
            SpellTestButton.instance.gameObject.transform.SetParent(GameController.data.letterTileCanvasStreched.transform);
        }
    }

    public override void DoBeforeHide()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }

        if (SpellTestButton.instance != null)
        {
            SpellTestButton.instance.gameObject.transform.SetParent(GameController.data.upperCanvas.transform);
        }
    }

    public void PlayButtonClicked()
    {
        SpellTestManager.ManagerData.AutoPopupSurface = false;
        SpellTestManager.ManagerData.PlayButtonClicked = true;
        
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", 
            "spell_test", "play", SpellTestManager.GetCurrentRoundNumber().ToString(), TrackS, "", "");

        PSScreenManager.ShowScreen<SpellTestGameScreen>("start");
    }

    public void CloseButtonClicked()
    {
        SoundController.data.playTap();
        
        if (SpellTestManager.ManagerData.AutoPopupSurface)
        {
            SpellTestManager.ManagerData.AutoPopupSurface = false;
            // Schedules the next auto popup AutoPopup turns ahead: with AutoPopup 3 at turn 50, it
            // may surface again from turn 53.
            SpellTestManager.ManagerData.NumberOfMovesToResurfaceAutoPopup = SpellTestManager.RuntimeData.AutoPopup +
                                                                             Game.TotalTurnCount;
        }

        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", 
            "spell_test", "close", SpellTestManager.GetCurrentRoundNumber().ToString(), TrackS, "", "");

        CheckHide();
    }

    public static bool CheckIfPopupCanBeTriggered()
    {
        // An AutoPopup of -1 turns auto popups off; otherwise every listed condition must hold,
        // including reaching the resurfacing turn.
        return  SpellTestManager.RuntimeData.AutoPopup != -1 && SpellTestManager.CanShowSpellTest()
                 && SpellTestManager.IsCurrentRoundActive() 
                 && SpellTestManager.CanAutoPopSpellTest()
                 && !SpellTestManager.ManagerData.PlayButtonClicked 
                 && Game.TotalTurnCount >= SpellTestManager.ManagerData.NumberOfMovesToResurfaceAutoPopup 
                 && GameController.currentGame != null 
                 && !GameController.currentGame.GameOver;
    }
}
