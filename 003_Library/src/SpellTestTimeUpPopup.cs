/*
 * Shows the spell test time-out popup: a chained intro animation, tracking on view, and two
 * buttons that close the spell test gameboard. One button, TryAgainClicked, also reopens
 * SpellTestGameScreen for a retry.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class SpellTestTimeUpPopup : PopupScreen {
    [SerializeField] private WELREREN.WELRERENImage overlay;
    [SerializeField] private CanvasGroup buttonPanel;
    [SerializeField] private CanvasGroup timerBg;
    [SerializeField] private Transform timerFill;
    [SerializeField] private DOTweenAnimation tryAgainButton;

    /// <summary>
    /// Each step starts from the previous tween's OnComplete. The overlay and timer fill move in,
    /// then the timer background fades in. The fill is then reparented under the background's first
    /// child so it scales with it, and finally the buttons fade in and the try-again animation
    /// plays.
    /// </summary>
    public override void IntroAnimation() {
        overlay.DOFade(0.68f, 0.5f);
        timerFill.DOLocalMoveY(280, 0.5f).OnComplete(() => {
            timerBg.DOFade(1f, 0.25f).OnComplete(() => {
                timerFill.SetParent(timerBg.transform.GetChild(0));
                timerBg.transform.DOScale(1.26f, 0.5f).OnComplete(() => {
                    buttonPanel.DOFade(1, 0.5f).OnComplete(() => {
                        tryAgainButton.DOPlay();
                    });
                });
            });
        });
    }

    public override void PostShow() {
        Track.TrackCounter("dialog", "", SpellTestGameScreen.TrackC, "spell_test_game_over", "view", "time_out");
    }
    public void TryAgainClicked() {
        SoundController.data.playTap();
        CheckHide();
        SpellTestGameScreen.RaiseOnCloseGameboardScreen();
        Track.TrackCounter("dialog", "", SpellTestGameScreen.TrackC, "spell_test_game_over", "retry", "time_out");
        PSScreenManager.ShowScreen<SpellTestGameScreen>("retry");
    }
    
    public void ResignAndExitClicked() {
        Track.TrackCounter("dialog", "", SpellTestGameScreen.TrackC, "spell_test_game_over", "resign", "time_out");
        SoundController.data.playTap();
        CheckHide();
        SpellTestGameScreen.RaiseOnCloseGameboardScreen();
    }

    /// <summary>
    /// Left empty, so the hardware back button does nothing on this popup.
    /// </summary>
    public override void HardwareBackButtonPressed() {
    }
}
