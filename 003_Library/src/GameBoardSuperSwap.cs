/*
 * Shows and hides the super swap panel as a slide-up sheet over a black overlay, together with the
 * bottom HUD's swap confirmation panel. Awake publishes the component through the static instance
 * and lays out the dotted tiles once. Init plays the show animation, which blocks input until the
 * slide ends and then enables tile swapping. CloseSuperSwap starts the close animation and tells
 * GameController to leave super swap mode at once. Deactivating the panel, unpausing and restoring
 * the HUD buttons wait for the tweens to finish.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameBoardSuperSwap : MonoBehaviour
{
    public static GameBoardSuperSwap instance;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject[] superSwapDottedLines;

    [Space]
    [Header("FOR ANIMATION")]
    public GameObject panel;
    public Image blackOverlay;

    #region METHODS

    private void Awake()
    {
        instance = this;
        SetSuperSwapDottedLinesSize();
    }

    public void Init()
    {
        SoundController.data.playMoreOpen();
        // The object is activated before the tweens are built so the panel is visible while it
        // slides up.
        gameObject.SetActive(true);
        PlaySwapBlockShowAnimation();
    }

    private void SetSuperSwapDottedLinesSize()
    {
        float referenceWidth = 1080.0f;
        // With the 1080 reference width, each slot is 1048 / 7 ≈ 149.7 units wide.
        float size = (referenceWidth - 32.0f) / 7.0f; //32 is padding of 16 from left and right the width of the dotted line gameobjects is 7
        // That puts the first center at -540 + 4 + 74.9 ≈ -461.1.
        float xPos = -referenceWidth / 2.0f + 4 + size / 2.0f; //here 'xPos' is the center of the first dotted gameobject
        foreach (GameObject obj in superSwapDottedLines)
        {
            RectTransform objTransform = obj.GetComponent<RectTransform>();
            objTransform.anchoredPosition = new Vector2(xPos, 0);
            // Centers step by one slot plus a 4-unit gap, about 153.7. A seventh tile therefore
            // lands near +461.1, mirroring the first.
            xPos += size + 4;
            // Each tile is drawn 10 units smaller than its slot, about 139.7 square.
            objTransform.sizeDelta = new Vector2(size - 10, size - 10);
        }
    }

    #region ANIMATION FUNCTIONS

    private void PlaySwapBlockShowAnimation()
    {
        Sequence animation = DOTween.Sequence();
        Util.EnableUserInputs(false);
        GameObject swapPanel = null;
        // Broadcast-initiated games use the broadcast HUD's confirmation panel and all others use
        // the board HUD. The close animation makes the same choice, so it closes the panel this
        // one opened.
        if (GameController.currentGame.IsBroadcastInitatedGame())
        {
            swapPanel = BroadcastBottomHUD.instance.swapConfirmationPanel.gameObject;
        }
        else
        {
            swapPanel = GameBoardBottomHUD.instance.swapConfirmationPanel.gameObject;
        }
        // Join runs both slides in parallel: this panel rises to height 650 with its overlay, and
        // the confirmation panel rises to 0.
        animation.Join(AnimationManager.Style.AnimateSlideupPanel(650f, panel, blackOverlay));
        animation.Join(AnimationManager.Style.AnimateSlideupPanel(0f, swapPanel));
        animation.OnComplete(() =>
        {
            GameController.data.canSwapTiles = true;
            Util.EnableUserInputs(true);
        });
        // The kill callback repeats the completion work so input and swapping are restored even if
        // the sequence is killed before it completes.
        animation.OnKill(() =>
        {
            GameController.data.canSwapTiles = true;
            Util.EnableUserInputs(true);
        });
        // Alpha is forced to zero before activation so the confirmation panel fades in over half a
        // second instead of appearing at full opacity.
        swapPanel.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        swapPanel.SetActive(true);
        swapPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
    }

    private void PlaySwapBlockCloseAnimation(bool swapApplied = false)
    {
        // Unpausing the game and deactivating this panel wait for the close slide to end.
        Sequence animation = AnimationManager.Style.CloseSlideupPanel(panel, blackOverlay);
        animation.OnComplete(() =>
        {
            gameObject.SetActive(false);
            GameController.data.paused = false;
            if (swapApplied)
            {
                swapApplied = false;
            }
        });
        GameObject swapPanel = null;
        if (GameController.currentGame.IsBroadcastInitatedGame())
        {
            swapPanel = BroadcastBottomHUD.instance.swapConfirmationPanel.gameObject;
        }
        else
        {
            swapPanel = GameBoardBottomHUD.instance.swapConfirmationPanel.gameObject;
        }
        swapPanel.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
        // The swap and super swap buttons reappear only once the confirmation panel has finished
        // closing.
        AnimationManager.Style.CloseSlideupPanel(swapPanel).OnComplete(() =>
        {
            if (GameController.currentGame.IsBroadcastInitatedGame())
            {
                BroadcastBottomHUD.instance.swap.gameObject.SetActive(true);
                BroadcastBottomHUD.instance.superSwap.gameObject.SetActive(true);
            }
            else
            {
                GameBoardBottomHUD.instance.swap.gameObject.SetActive(true);
                GameBoardBottomHUD.instance.superSwap.gameObject.SetActive(true);
            }
        });
    }

    #endregion

    public void CloseSuperSwap(bool swapApplied = false)
    {
        SoundController.data.playTap();
        PlaySwapBlockCloseAnimation(swapApplied);

        // Super swap mode is disabled right away, without waiting for the close animation, passing
        // on whether a swap was applied.
        GameController.data.DisableSuperSwap(swapApplied);
    }
    #endregion
}
