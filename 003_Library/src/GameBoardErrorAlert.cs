/*
 * Shows an error popup on the game board with a given message and slides it in. View and close
 * events go to tracking only while the total turn count is 15 or less. Closing plays a tap,
 * reports the popup as closed, slides it out and asks the game controller to close the alert. When
 * the outro sequence is killed the object is deactivated, and OnDisable then destroys it, so each
 * instance is shown once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Firebase.Auth;
using Firebase.Database;

public class GameBoardErrorAlert : MonoBehaviour
{
    [Space(25)]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private TMP_Text errorAlertText;

    [Space(25)]
    [Header("FOR ANIMATION")]
    [SerializeField]
    private RectTransform panel;
    [SerializeField]
    private Image popupBackground;

    private string TrackG;

    public void Init(string errorText, string TrackG = "")
    {
        // Kept so the close event carries the same tracking tag as the view event.
        this.TrackG = TrackG;
        gameObject.SetActive(true);
        GameController.RaiseOnPopupOpened(true);
        IntroAnimation();
        errorAlertText.text = errorText;
        if (Game.TotalTurnCount <= 15)
            Track.TrackCounter("dialog", "", "", "invalid_move", "view", TrackG);
    }

    private void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, null);
    }

    private void OutroAnimation()
    {
        Sequence sequence = AnimationManager.Style.CloseSlideupPopupNew(panel, popupBackground);

        sequence.OnKill(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void CloseButtonClicked()
    {
        SoundController.data.playTap();
        GameController.RaiseOnPopupOpened(false);
        if (Game.TotalTurnCount <= 15)
            Track.TrackCounter("dialog", "", "", "invalid_move", "close", TrackG);
        // Only when the message text is exactly "IT'S NOT YOUR TURN!", it is not the player's turn
        // and no tile sits on the board is the letters-left progress bar set up again.
        if (!GameController.currentGame.CheckIfSelfTurn() && errorAlertText.text == "IT'S NOT YOUR TURN!" && !GameController.data.CheckIfAnyTilePlacedOnGameboard())
        {
            GameController.data.LetterLeftProgressBarSetup();
        }
        OutroAnimation();
        GameController.data.CloseErrorAlert();
    }

    void OnDisable()
    {
        Destroy(gameObject);
    }
}
