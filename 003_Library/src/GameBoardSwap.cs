/*
 * Drives the regular swap panel, a slide-up sheet with a black overlay that appears together with
 * the board HUD's swap confirmation panel. Init picks the subtitle and the HUD super swap button's
 * visibility from the powerup state, activates the panel and slides it in with input blocked until
 * the slide ends. CloseSwap slides both panels out and tells GameController to leave swap mode
 * straight away. If a swap was applied, GameController.data.PlaySwap runs only after the close
 * sequence ends or is killed, once the panel is deactivated and the game unpaused.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameBoardSwap : MonoBehaviour
{
    public static GameBoardSwap instance;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject[] swapDottedLines;

    /// <summary>
    /// CheckAndShowSubTitle keeps exactly one of these two subtitle objects active.
    /// </summary>
    public GameObject swapText, superSwapText;

    [Space]
    [Header("FOR ANIMATION")]
    public GameObject panel;
    public Image blackOverlay;

    #region METHODS

    private void Awake()
    {
        instance = this;
        SetSwapDottedLinesSize();
    }

    public void Init()
    {
        SoundController.data.playMoreOpen();
        // The subtitle is settled before activation so the panel never shows with the wrong text.
        CheckAndShowSubTitle();
        gameObject.SetActive(true);
        PlaySwapBlockShowAnimation();
    }

    private void CheckAndShowSubTitle()
    {
        // The super swap text and HUD button show only when three things hold: the total turn
        // count has reached the powerup threshold, PowerupSuperSwapCount is above zero, and
        // powerupSuperSwapTurn differs from the current TurnCount. If any of these fails, the
        // plain swap text shows and the button is hidden.
        if (Game.TotalTurnCount >= PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS && Game.PowerupSuperSwapCount > 0 && (GameController.currentGame.powerupSuperSwapTurn != GameController.currentGame.TurnCount))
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

    private void PlaySwapBlockShowAnimation()
    {
        Util.EnableUserInputs(false);
        Sequence sequence = DOTween.Sequence();
        // Both slides run in parallel, and the panel's open height is 650.
        sequence.Join(AnimationManager.Style.AnimateSlideupPanel(650f, panel, blackOverlay));
        sequence.Join(AnimationManager.Style.AnimateSlideupPanel(0f, GameBoardBottomHUD.instance.swapConfirmationPanel.gameObject));
        sequence.OnComplete(() =>
        {
            GameController.data.canSwapTiles = true;
            Util.EnableUserInputs(true);

        });
        sequence.OnKill(() =>
        {
            // If the show sequence is killed early, the panel snaps to its open height of 650 so
            // it is not left partway up.
            panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(panel.GetComponent<RectTransform>().anchoredPosition.x, 650f, 0);
            GameController.data.canSwapTiles = true;
            Util.EnableUserInputs(true);
        });
        // Alpha is zeroed before activation so the confirmation panel fades in over half a second.
        GameBoardBottomHUD.instance.swapConfirmationPanel.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        GameBoardBottomHUD.instance.swapConfirmationPanel.gameObject.SetActive(true);
        GameBoardBottomHUD.instance.swapConfirmationPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
    }

    private void SetSwapDottedLinesSize()
    {
        float referenceWidth = 1080.0f;
        // Slots come to 1048 / 7 ≈ 149.7 units, and the first center is about -461.1.
        float size = (referenceWidth - 32.0f) / 7.0f; //32 is padding of 16 from left and right the width of the dotted line gameobjects is 7
        float xPos = -referenceWidth / 2.0f + 4 + size / 2.0f; //here 'xPos' is the center of the first dotted gameobject
        foreach (GameObject obj in swapDottedLines)
        {
            RectTransform objTransform = obj.GetComponent<RectTransform>();
            objTransform.anchoredPosition = new Vector2(xPos, 0);
            // Each next center is about 153.7 further right; tiles are 139.7 square.
            xPos += size + 4;
            objTransform.sizeDelta = new Vector2(size - 10, size - 10);
        }
    }

    

    private void PlaySwapBlockCloseAnimation(bool swapApplied = false)
    {
        Sequence animation = AnimationManager.Style.CloseSlideupPanel(panel, blackOverlay);
        animation.OnComplete(() =>
        {
            gameObject.SetActive(false);
            GameController.data.paused = false;
            // PlaySwap is deferred until the panel has closed. The kill callback below covers a
            // sequence that is killed instead of finishing.
            if (swapApplied)
            {
                GameController.data.PlaySwap();
                swapApplied = false;
            }
        });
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
        // No callback is attached to the confirmation panel's close, so nothing waits on it.
        AnimationManager.Style.CloseSlideupPanel(GameBoardBottomHUD.instance.swapConfirmationPanel.gameObject);
    }
    #endregion

    public void CloseSwap(bool swapApplied = false)
    {
        SoundController.data.playTap();
        PlaySwapBlockCloseAnimation(swapApplied);
        // Swap mode is left immediately, independent of the close animation's timing.
        GameController.data.DisableSwapMode(swapApplied);
    }
    #endregion
}
