/*
 * Popup variant of the swap panel. It reports itself through GameController.RaiseOnPopupOpened and
 * uses popup-style slides for the panel and the board HUD's confirmation panel. Init sets the
 * subtitle from the powerup state, animates in with input blocked and raises the opened event.
 * CloseSwap starts the outro, leaves swap mode and raises the closed event at once. The outro's
 * kill callback deactivates the object, which makes OnDisable destroy it, so every opening needs a
 * fresh instance of this popup.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameBoardSwapPopup : MonoBehaviour
{
    #region VARIABLES
    public static GameBoardSwapPopup instance;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject[] swapDottedLines;
    public GameObject swapText, superSwapText;

    [Space]
    [Header("FOR ANIMATION")]
    [SerializeField] private RectTransform panel;
    [SerializeField] private Image popupBackground;
    #endregion
    #region METHODS
    private void Awake()
    {
        instance = this;
        SetSwapDottedLinesSize();
    }
    public void Init()
    {
        CheckAndShowSubTitle();
        IntroAnimation();
        GameController.RaiseOnPopupOpened(true);
    }

    private void CheckAndShowSubTitle()
    {
        // Below the powerup turn threshold the plain swap text wins regardless of powerups held.
        // This early return gives the same outcome as the sheet variant's single combined
        // condition.
        if (Game.TotalTurnCount < PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS)
        {
            swapText.SetActive(true);
            superSwapText.SetActive(false);
            GameBoardBottomHUD.instance.superSwap.gameObject.SetActive(false);
            return;
        }
        // Super swap is offered only if PowerupSuperSwapCount is above zero and
        // powerupSuperSwapTurn differs from the current TurnCount.
        if (Game.PowerupSuperSwapCount > 0 && (GameController.currentGame.powerupSuperSwapTurn != GameController.currentGame.TurnCount))
        {
            swapText.SetActive(false);
            superSwapText.SetActive(true);
            GameBoardBottomHUD.instance.superSwap.gameObject.SetActive(true);
        }
        else
        {
            swapText.SetActive(true);
            superSwapText.SetActive(false);
            GameBoardBottomHUD.instance.superSwap.gameObject.SetActive(false);
        }
    }
    #region ANIMATION FUNCTIONS
    private void IntroAnimation()
    {
        Util.EnableUserInputs(false);
        Sequence sequence = DOTween.Sequence();
        sequence.Join(AnimationManager.Style.AnimateSlideupPopupNew(panel));
        sequence.Join(AnimationManager.Style.AnimateSlideupPopupNew(GameBoardBottomHUD.instance.swapConfirmationPanel));
        // Only OnKill is attached, and it also runs on DOTween's automatic kill after completion.
        // It snaps the panel to y 0, its popup resting spot, and re-enables swapping and input.
        sequence.OnKill(() =>
        {
            panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(panel.GetComponent<RectTransform>().anchoredPosition.x, 0f, 0);
            GameController.data.canSwapTiles = true;
            Util.EnableUserInputs(true);
        });
        // Alpha is zeroed before activation so the confirmation panel fades in.
        GameBoardBottomHUD.instance.swapConfirmationPanel.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        GameBoardBottomHUD.instance.swapConfirmationPanel.gameObject.SetActive(true);
        GameBoardBottomHUD.instance.swapConfirmationPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
    }

    private void SetSwapDottedLinesSize()
    {
        float referenceWidth = 1080.0f;
        // Slots come to about 149.7 units, with the first center near -461.1.
        float size = (referenceWidth - 32.0f) / 7.0f; //32 is padding of 16 from left and right the width of the dotted line gameobjects is 7
        float xPos = -referenceWidth / 2.0f + 4 + size / 2.0f; //here 'xPos' is the center of the first dotted gameobject
        foreach (GameObject obj in swapDottedLines)
        {
            RectTransform objTransform = obj.GetComponent<RectTransform>();
            objTransform.anchoredPosition = new Vector2(xPos, 0);
            xPos += size + 4;
            // Centers step about 153.7; each tile is drawn at about 139.7 square.
            objTransform.sizeDelta = new Vector2(size - 10, size - 10);
        }
    }

    private void OutroAnimation(bool swapApplied = false)
    {
        Sequence animation = AnimationManager.Style.CloseSlideupPopupNew(panel, popupBackground);
        // All closing work, including PlaySwap when a swap was applied, waits for the outro
        // sequence to be killed. Deactivating the object here triggers OnDisable.
        animation.OnKill(() =>
        {
            gameObject.SetActive(false);
            GameController.data.paused = false;
            if (swapApplied)
            {
                GameController.data.PlaySwap();
                swapApplied = false;
            }
        });
        GameBoardBottomHUD.instance.swapConfirmationPanel.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
        // The confirmation panel closes without a callback, so nothing waits on it.
        AnimationManager.Style.CloseSlideupPopupNew(GameBoardBottomHUD.instance.swapConfirmationPanel.GetComponent<RectTransform>());
    }
    #endregion

    public void CloseSwap(bool swapApplied = false)
    {
        SoundController.data.playTap();
        OutroAnimation(swapApplied);
        // Swap mode and popup state change immediately, before the outro finishes.
        GameController.data.DisableSwapMode(swapApplied);
        GameController.RaiseOnPopupOpened(false);
    }
    public void CloseButtonClicked()
    {
        CloseSwap();
    }
    private void OnDisable()
    {
        // Any disable, not only the one from the outro, destroys this popup object.
        Destroy(gameObject);
    }
    #endregion
}
