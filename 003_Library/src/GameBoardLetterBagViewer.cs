/*
 * Slides up a panel that shows how many of each letter are left in the current game's letter bag.
 * Init plays a sound, activates the object, reports a popup as opened, starts the slide-up and
 * fills in the counts. Closing resets the help timers, reports the popup as closed and slides the
 * panel down. Only after the slide-down completes does it restore the bottom HUD buttons, unpause
 * the game and deactivate the object, which OnDisable then destroys.
 */
using WELREREN;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameBoardLetterBagViewer : MonoBehaviour
{
    [Space(25)]

    [Header("PUBLIC GAMEOBJECT REFERENCES")]

    [SerializeField]
    private WELRERENText[] letterTilesLeft;
    [SerializeField]
    private CanvasGroup[] tileContainerCanvasGroup;

    [Space(25)]

    [Header("FOR ANIMATION")]
    public GameObject panel;
    public Image blackOverlay;


    public void Init()
    {
        SoundController.data.playMoreOpen ();
        gameObject.SetActive(true);
        GameController.RaiseOnPopupOpened(true);
        PlaySlideUpAnimation();
        FillLetterBagUI();
    }


    private void FillLetterBagUI()
    {
        // Entry i of LetterBag feeds slot i of both arrays, so both must be at least as long as
        // LetterBag. A count of zero fades its slot to 0.25 alpha; for example, LetterBag[4] == 0
        // shows "0" at a quarter opacity.
        int l = GameController.currentGame.LetterBag.Length;
        for (int i = 0; i < l; i++)
        {
            letterTilesLeft[i].text = GameController.currentGame.LetterBag[i].ToString();
            if (GameController.currentGame.LetterBag[i] == 0)
            {
                tileContainerCanvasGroup[i].alpha = 0.25f;
            }
            else
            {
                tileContainerCanvasGroup[i].alpha = 1;
            }
        }
    }

    private void PlaySlideUpAnimation()
    {
        AnimationManager.Style.AnimateSlideupPanel(0, panel, blackOverlay);
    }

    private void PlaySlideDownAnimation()
    {
        AnimationManager.Style.CloseSlideupPanel(panel, blackOverlay).OnComplete(() =>
        {
            GameBoardBottomHUD.instance.CheckAndToggleSwapPassButtons();
            GameBoardBottomHUD.instance.ToggleShuffleVisibility(true, true);
            GameBoardBottomHUD.instance.ToggleNewNextButtonStateAndAction(true, true);
            // The game stays paused until the panel has fully left the screen.
            GameController.data.paused = false;
            gameObject.SetActive(false);
        });
    }

    public void CloseLetterBagViewer()
    {
        SoundController.data.playMoreClose ();
        GameController.ResetHelpTimers();
        GameController.RaiseOnPopupOpened(false);
        PlaySlideDownAnimation();

    }

    void OnDisable()
    {
        Destroy(gameObject);
    }

}
