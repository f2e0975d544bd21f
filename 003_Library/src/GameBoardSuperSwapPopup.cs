/*
 * Popup variant of the super swap panel. It slides a RectTransform panel and the bottom HUD's
 * confirmation panel in and out with the popup-style animations, and reports opening and closing
 * through GameController.RaiseOnPopupOpened. Awake stores the static instance and lays out the
 * dotted tiles; Init animates and raises the opened event. Closing disables super swap mode and
 * raises the closed event immediately. Deactivation, unpausing and restoring the HUD swap buttons
 * happen later, in tween callbacks.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
public class GameBoardSuperSwapPopup : MonoBehaviour
{
    #region VARIABLES
    public static GameBoardSuperSwapPopup instance;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject[] superSwapDottedLines;

    [Space]
    [Header("FOR ANIMATION")]
    [SerializeField] private RectTransform panel;
    [SerializeField] private Image popupBackground;
    #endregion
    #region METHODS

    private void Awake()
    {
        instance = this;
        SetSuperSwapDottedLinesSize();
    }

    public void Init()
    {
        IntroAnimation();
        GameController.RaiseOnPopupOpened(true);
    }

    private void SetSuperSwapDottedLinesSize()
    {
        float referenceWidth = 1080.0f;
        // Spacing matches the sheet variant: slots of about 149.7 units, with the first center
        // near -461.1 and each next one 153.7 further right.
        float size = (referenceWidth - 32.0f) / 7.0f; //32 is padding of 16 from left and right the width of the dotted line gameobjects is 7
        float xPos = -referenceWidth / 2.0f + 4 + size / 2.0f; //here 'xPos' is the center of the first dotted gameobject
        foreach (GameObject obj in superSwapDottedLines)
        {
            RectTransform objTransform = obj.GetComponent<RectTransform>();
            objTransform.anchoredPosition = new Vector2(xPos, 0);
            xPos += size + 4;
            // Tiles are shrunk by 10 units, to about 139.7, inside each slot.
            objTransform.sizeDelta = new Vector2(size - 10, size - 10);
        }
    }

    #region ANIMATION FUNCTIONS

    private void IntroAnimation()
    {
        Sequence animation = DOTween.Sequence();
        Util.EnableUserInputs(false);
        GameObject swapPanel = null;
        // The broadcast-initiated check picks which HUD's confirmation panel is animated;
        // OutroAnimation repeats the check so both act on the same panel.
        if (GameController.currentGame.IsBroadcastInitatedGame())
        {
            swapPanel = BroadcastBottomHUD.instance.swapConfirmationPanel.gameObject;
        }
        else
        {
            swapPanel = GameBoardBottomHUD.instance.swapConfirmationPanel.gameObject;
        }
        animation.Join(AnimationManager.Style.AnimateSlideupPopupNew(panel));
        animation.Join(AnimationManager.Style.AnimateSlideupPopupNew(swapPanel.GetComponent<RectTransform>()));
        // Only a kill callback is attached. Tile swapping and input therefore come back when the
        // sequence is killed, which DOTween also does automatically once an auto-killed sequence
        // finishes.
        animation.OnKill(() =>
        {
            GameController.data.canSwapTiles = true;
            Util.EnableUserInputs(true);
        });
        // Alpha starts at zero before activation so the confirmation panel fades in rather than
        // popping up.
        swapPanel.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        swapPanel.SetActive(true);
        swapPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
    }

    private void OutroAnimation(bool swapApplied = false)
    {
        // popupBackground is passed only to the closing animation; the intro slides the panel
        // alone.
        AnimationManager.Style.CloseSlideupPopupNew(panel, popupBackground).OnComplete(() =>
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
        // The HUD swap buttons are reactivated only after the confirmation panel's close tween
        // completes.
        AnimationManager.Style.CloseSlideupPopupNew(swapPanel.GetComponent<RectTransform>()).OnComplete(() =>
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
        OutroAnimation(swapApplied);

        // Mode and popup state change immediately, before the outro tweens finish.
        GameController.data.DisableSuperSwap(swapApplied);
        GameController.RaiseOnPopupOpened(false);
    }
    public void CloseButtonClicked()
    {
        // Closing from the button always reports that no swap was applied.
        CloseSuperSwap();
    }
    #endregion
}
