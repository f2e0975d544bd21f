/*
 * Popup for choosing the letter a joker tile will carry. Init stores the tile and slides the popup
 * in. ApplyJokerTile records the letter and closes with jokerApplied set; after the outro
 * completes, the tile takes the letter, is shown, GameController plants its tempJokerTile and
 * PreApply runs. RecallJokerTile closes without applying and returns the tile's UI clone through
 * GameController. Every close then restores the broadcast or normal bottom HUD, unpauses the game
 * and deactivates the object, which OnDisable destroys.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WELREREN;

public class GameBoardSelectJoker : MonoBehaviour
{
    public static GameBoardSelectJoker instance;

    [Space(25)]

    [Header("FOR ANIMATION")]
    public RectTransform panel;
    public Image blackOverlay;

    /// <summary>
    /// Set by Init and expected to carry a BoardTile component.
    /// </summary>
    GameObject jokerTile;

    void Awake() { instance = this; }

    public void Init(GameObject jokerTile)
    {
        this.jokerTile = jokerTile;
        SoundController.data.playMoreOpen();
        gameObject.SetActive(true);
        GameController.RaiseOnPopupOpened(true);
        IntroAnimation();
    }

    private void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, null);
    }

    private void OutroAnimation(bool jokerApplied = false)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() =>
        {
            GameController.data.paused = false;
      
            if (jokerApplied)
            {
                GameController.data.paused = false;
                
                // Reset after planting, so a later close cannot plant the same joker again.
                if (jokerTileClicked && jokerTile != null)
                {
                    jokerTile.GetComponent<BoardTile>().animationPlayed = false;
                    jokerTile.GetComponent<BoardTile>().letter = jokerLetterSelected;
                    jokerTile.SetActive(true);
                    jokerTile.GetComponent<BoardTile>().letterText.text = jokerLetterSelected;
                    GameController.data.PlantTile(GameController.data.tempJokerTile);
                    GameController.data.PreApply();
                    jokerTileClicked = false;
                }
            }
            // A null current game takes the normal HUD path.
            if (GameController.currentGame != null && GameController.currentGame.IsBroadcastInitatedGame())
            {
                BroadcastBottomHUD.instance.ToggleMorePanelButton(true);
                BroadcastBottomHUD.instance.ToggleShuffleVisibility(true, true);

            }
            else
            {
                GameBoardBottomHUD.instance.CheckAndToggleSwapPassButtons();
                GameBoardBottomHUD.instance.ToggleNewNextButtonStateAndAction(true, true);
                GameBoardBottomHUD.instance.ToggleShuffleVisibility(true, true);
            }
            gameObject.SetActive(false);
        });
    }

    public void CloseSelectJoker(bool jokerApplied = false)
    {
        SoundController.data.playMoreClose();
        GameController.RaiseOnPopupOpened(false);
        OutroAnimation(jokerApplied);
    }

    public void RecallJokerTile()
    {
        GameController.RaiseOnPopupOpened(false);

        // The outro runs with jokerApplied false, so no letter is applied. jokerTile must be set,
        // since its UI clone is read here.
        OutroAnimation();
        GameController.data.RecallJokerTile(jokerTile.GetComponent<BoardTile>().UIclone.gameObject);
    }

    bool jokerTileClicked = false;
    string jokerLetterSelected = "";

    public void ApplyJokerTile(string letter)
    {
        jokerTileClicked = true;
        jokerLetterSelected = letter;
        // The letter is set on the tile right away and set again, together with its text, once the
        // outro completes.
        jokerTile.GetComponent<BoardTile>().letter = letter;
        CloseSelectJoker(true);
       
    }

    void OnDisable()
    {
        Destroy(gameObject);
    }
}
