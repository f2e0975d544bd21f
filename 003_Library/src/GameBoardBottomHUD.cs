using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bottom bar of the classic board: play, shuffle or recall, swap and pass, super swap, the next
/// game and rematch buttons, and the invite button of invite games.
/// </summary>
public class GameBoardBottomHUD : MonoBehaviour
{
    public static GameBoardBottomHUD instance;
    public static Action<string> OnSuperSwapClicked;

    public GameObject playButtonEnabled;
    public GameObject playButtonDisabled;
    public TMP_Text playButtonTextEnabled;
    public GameObject shuffleButton;
    public GameObject recallButton;
    public CanvasGroup shuffleSection;
    public GameObject swapPassSection;
    public Button swap;
    public Button superSwap;
    public RectTransform swapConfirmationPanel;
    public GameObject nextGameButton;
    public CanvasGroup nextGameSection;
    public GameObject rematchButton;
    public GameObject inviteButton;
    public GameObject helpCenterNotifDot;
    public Button[] allButtons = new Button[0];

    // Fewer tiles than a full rack left in the bag makes a swap impossible.
    private const int MIN_TILES_FOR_SWAP = 7;

    public static void RaiseOnSuperSwapClicked(string gameId)
    {
        OnSuperSwapClicked?.Invoke(gameId);
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Play button: asks to confirm the tiles placed, or tells why they cannot be played.
    /// </summary>
    public void PlayButtonClicked()
    {
        bool tileKilled;
        GameController.data.ShowApplyConfirmDialog(out tileKilled);
    }

    /// <summary>
    /// Swap button: opens the swap panel, where rack tiles are tapped to mark them.
    /// </summary>
    public void SwapButtonClicked()
    {
        GameController.data.SwapButtonClicked();
    }

    /// <summary>
    /// Play is offered while it is the user's turn and tiles lie on the board.
    /// </summary>
    public void TogglePlayButton()
    {
        bool canPlay = GameController.data != null && GameController.currentGame != null && !GameController.currentGame.GameOver &&
            GameController.currentGame.CheckIfSelfTurn() && GameController.data.CheckIfAnyTilePlacedOnGameboard();
        if (playButtonEnabled != null) playButtonEnabled.SetActive(canPlay);
        if (playButtonDisabled != null) playButtonDisabled.SetActive(!canPlay);
    }

    /// <summary>
    /// Recall replaces shuffle while a rack slot is empty because its tile lies on the board.
    /// state sets the section alpha, action whether the shown button reacts.
    /// </summary>
    public void ToggleShuffleVisibility(bool state, bool action)
    {
        bool tilesOnBoard = GameController.data != null && GameController.data.GetFreeUISlot() != null;
        if (shuffleButton != null) shuffleButton.SetActive(!tilesOnBoard);
        if (recallButton != null) recallButton.SetActive(tilesOnBoard);
        if (shuffleSection != null) shuffleSection.alpha = state ? 1f : 0.5f;
        GameObject shown = tilesOnBoard ? recallButton : shuffleButton;
        if (shown != null && shown.GetComponent<Button>() != null)
            shown.GetComponent<Button>().enabled = action;
    }

    public void EnableDisableAllButtons(bool enable)
    {
        foreach (Button button in allButtons)
            if (button != null)
                button.interactable = enable;
    }

    public void EnableDisableAllButtonsOnNextGamePanelClick(bool enable)
    {
        EnableDisableAllButtons(enable);
        ToggleNewNextButtonStateAndAction(enable, enable);
    }

    public void EnableButtonsAfterFTUE()
    {
        EnableDisableAllButtons(true);
        CheckAndToggleSwapPassButtons();
        ToggleShuffleVisibility(true, true);
    }

    public void ToggleSwapPassButtons(bool show)
    {
        if (swapPassSection != null)
            swapPassSection.SetActive(show);
    }

    /// <summary>
    /// Swap and pass are shown on the user's turn of a running game; swap needs a full rack's worth
    /// of tiles in the bag.
    /// </summary>
    public void CheckAndToggleSwapPassButtons()
    {
        MultiPlayerGame game = GameController.currentGame;
        bool myTurn = game != null && !game.GameOver && game.CheckIfSelfTurn();
        ToggleSwapPassButtons(myTurn);
        if (swap != null)
            swap.interactable = myTurn && game.GetTilesLeftCount() >= MIN_TILES_FOR_SWAP;
    }

    public void ToggleNewNextButtonStateAndAction(bool state, bool action)
    {
        if (nextGameSection != null)
            nextGameSection.alpha = state ? 1f : 0.5f;
        if (nextGameButton != null && nextGameButton.GetComponent<Button>() != null)
            nextGameButton.GetComponent<Button>().enabled = action;
    }

    /// <summary>
    /// The next game button is shown while another game waits for the user's move.
    /// </summary>
    public void UpdateNewNextGameButtons(bool otherGameUpdated)
    {
        if (nextGameButton != null)
            nextGameButton.SetActive(otherGameUpdated || UIController.GamesInYmList > 0);
        if (rematchButton != null && GameController.currentGame != null)
            rematchButton.SetActive(GameController.currentGame.GameOver);
    }

    public float nextGamePositionFromCenter()
    {
        return nextGameButton != null ? nextGameButton.transform.localPosition.x : 0f;
    }

    public bool IsRematchButtonActive()
    {
        return rematchButton != null && rematchButton.activeSelf;
    }

    public void UpdateInviteButton()
    {
        MultiPlayerGame game = GameController.currentGame;
        if (inviteButton != null)
            inviteButton.SetActive(game != null && game.isInviteGame() && !game.GameOver);
    }

    public void RefreshHelpCenterNotifDot()
    {
        if (helpCenterNotifDot != null)
            helpCenterNotifDot.SetActive(FriendsScreen.showMessageCenterNotifDot);
        if (GameBoardMorePanel.instance != null)
            GameBoardMorePanel.instance.RefreshHelpCenterNotifDot();
    }
}
