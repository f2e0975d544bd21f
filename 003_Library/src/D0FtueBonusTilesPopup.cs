/*
 * First-time pop-up that spotlights multiplier tiles on the board while pausing the game. On intro
 * every board slot is lifted to sorting order 14, and bonus slots' first child to 15. Non-bonus
 * slots are dimmed, and completed bonus slots are half-dimmed. Before hiding, the same slots are
 * reset to orders 0 and 1 and full alpha, and the game resumes. The more button hides this pop-up
 * and opens the bonus tile info pop-up.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;

public class D0FtueBonusTilesPopup : PopupScreen
{
    [SerializeField] private CanvasGroup panel = null;

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "multipliers_ftue", "view", "", "", "", "");

        if (GameController.data != null)
        {
            GameController.data.paused = true;
        }
    }

    public override void IntroAnimation()
    {
        HighlightBonusTiles();
        panel.DOFade(1, 0.25f);
    }

    public override void DoBeforeHide()
    {
        FadeOutBonusTiles();
        panel.DOFade(0, 0.25f);

        if (GameController.data != null)
        {
            GameController.data.paused = false;
        }
    }

    private void HighlightBonusTiles()
    {
        if (GameController.data != null)
        {
            foreach (var obj in GameController.data.BoardSlots)
            {
                var boardSlot = obj.GetComponent<BoardSlot>();
                obj.GetComponent<SpriteRenderer>().sortingOrder = 14;

                // A slot counts as bonus when either factor exceeds 1: letterFactor 2 with
                // wordFactor 1 is highlighted, 1 and 1 is dimmed to 0.3 alpha.
                if (boardSlot.letterFactor > 1 || boardSlot.wordFactor > 1)
                {
                    // Expects child 0 to carry a SortingGroup, and order 15 puts it above the slot
                    // sprite at 14.
                    obj.transform.GetChild(0).GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 15;

                    if (boardSlot.completed)
                    {
                        obj.GetComponent<SpriteRenderer>().DOFade(.5f, .05f);
                    }
                }
                else
                {
                    obj.GetComponent<SpriteRenderer>().DOFade(.3f, .05f);
                }
            }
        }
    }

    private void FadeOutBonusTiles()
    {
        if (GameController.data != null)
        {
            foreach (var obj in GameController.data.BoardSlots)
            {
                var boardSlot = obj.GetComponent<BoardSlot>();

                // The reset uses fixed values, not orders read before highlighting, so slots end
                // at 0 and 1 whatever they had earlier.
                obj.GetComponent<SpriteRenderer>().sortingOrder = 0;

                if (boardSlot.letterFactor > 1 || boardSlot.wordFactor > 1)
                {
                    obj.transform.GetChild(0).GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
                }

                // Every slot returns to full alpha, including the ones dimmed to 0.3 or 0.5.
                obj.GetComponent<SpriteRenderer>().DOFade(1, .05f);
            }
        }
    }

    public void MoreClicked()
    {
        Track.TrackCounter("dialog", "", "", "multipliers_ftue", "more", "", "", "", "");
        CheckHide();
        // The info pop-up pauses the game again in its own PostShow.
        PSScreenManager.ShowPopupImmediate<D0FtueBonusTilesInfoPopup>();
    }

    public void BackButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "multipliers_ftue", "close", "", "", "", "");
        CheckHide();
    }
}
