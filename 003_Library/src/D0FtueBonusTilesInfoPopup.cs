/*
 * First-time info pop-up about bonus tiles. PostShow tracks a view and pauses the running game,
 * and DoBeforeHide fades the panel out and unpauses it. Both buttons track a click and hide,
 * differing only in the tracked action.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;

public class D0FtueBonusTilesInfoPopup : PopupScreen
{
    [SerializeField] private CanvasGroup panel = null;

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "bonus_tiles_ftue", "view", "", "", "", "");

        // Pausing and unpausing are skipped when no GameController instance exists.
        if (GameController.data != null)
        {
            GameController.data.paused = true;
        }
    }

    public override void IntroAnimation()
    {
        panel.DOFade(1, 0.25f);
    }

    public override void DoBeforeHide()
    {
        panel.DOFade(0, 0.25f);

        if (GameController.data != null)
        {
            GameController.data.paused = false;
        }
    }

    public void GotItClicked()
    {
        Track.TrackCounter("dialog", "", "", "bonus_tiles_ftue", "click", "", "", "", "");
        CheckHide();
    }

    public void BackButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "bonus_tiles_ftue", "close", "", "", "", "");
        CheckHide();
    }
}
