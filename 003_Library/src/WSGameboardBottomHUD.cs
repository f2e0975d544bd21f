/*
 * Drives the gameboard's bottom bar: shuffle/recall toggle, play button state, and the shuffle,
 * recall, pass and play clicks. Static delegates with null-checked Raise methods let other code
 * announce placed tiles, valid words or a play press; Awake subscribes this instance and OnDestroy
 * removes it. The gameboard screen's initialized and turn-played events call Init, which stores
 * the current game and resets the buttons. Click handlers check the internet connection and the
 * turn, then raise WSGameboardScreen events and log tracking counters. Init must run before any
 * click, because the handlers dereference _currGame.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class WSGameboardBottomHUD : MonoBehaviour
{
    [SerializeField] private GameObject shuffleButton;
    [SerializeField] private GameObject recallButton;
    [SerializeField] private GameObject playButtonEnabled;
    [SerializeField] private GameObject playButtonDisabled;
    [SerializeField] private GameObject playPanel;
    [SerializeField] private GameObject swapPanel;
    [SerializeField] private CanvasGroup shuffleButtonCanvasGroup;
    [SerializeField] private CanvasGroup recallButtonCanvasGroup;
    [SerializeField] private CanvasGroup passButtonCanvasGroup;

    public delegate void OnTilePlaced(params object[] args);
    /// <summary>
    /// Static, so every subscribed HUD hears a raise; raising with no subscriber does nothing.
    /// </summary>
    public static OnTilePlaced onTilePlaced;
    public delegate void OnValidWordFormed(params object[] args);
    public static OnValidWordFormed onValidWordFormed;
    public static Action onPlayButtonClicked;
    WordStrike _currGame;

    public static void RaiseOnTilePlaced (params object[] args)
    {
        if (onTilePlaced != null)
        {
            onTilePlaced(args);
        }
    }

    public static void RaiseOnValidWordFormed (params object[] args)
    {
        if (onValidWordFormed != null)
        {
            onValidWordFormed(args);
        }
    }

    public static void RaiseOnPlayButtonClicked()
    {
        if (onPlayButtonClicked != null)
        {
            onPlayButtonClicked();
        }
    }

    private void Awake()
    {
        WSGameboardScreen.onSuccessfullScreenInitialized += Init;
        WSGameboardScreen.onTurnPlayed += Init;
        onTilePlaced += PerformOnTilePlaced;
        onValidWordFormed += EnableDisablePlayButton;
        onPlayButtonClicked += PlayButtonClicked;
    }

    /// <summary>
    /// A non-WordStrike or missing first argument keeps the previous game. If no game was ever
    /// stored, the call to EnableDisableShuffleRecall dereferences null.
    /// </summary>
    private void Init(params object[] args)
    {
        if (args.Length != 0)
        {
            if(args[0] is WordStrike)
                _currGame = (WordStrike)args[0];
        }
        ToggleShuffleRecallButton(true);
        EnableDisablePlayButton(false);
        EnableDisableShuffleRecall();
    }

    /// <summary>
    /// Only the alpha changes, so the buttons stay clickable; each handler checks the turn itself.
    /// </summary>
    private void EnableDisableShuffleRecall()
    {
        if (!_currGame.IsMyTurn())
        {
            shuffleButtonCanvasGroup.alpha = 0.3f;
            recallButtonCanvasGroup.alpha = 0.3f;
            passButtonCanvasGroup.alpha = 0.3f;
        }
        else
        {
            shuffleButtonCanvasGroup.alpha = 1.0f;
            recallButtonCanvasGroup.alpha = 1.0f;
            passButtonCanvasGroup.alpha = 1.0f;
        }
    }

    private void PerformOnTilePlaced(params object[] args)
    {
        CheckForShuffleRecallStatus(args);
    }

    private void CheckForShuffleRecallStatus(params object[] args)
    {
        // This matches only when the rack array itself arrives as the params array. Shuffle shows
        // while every slot is empty. For example, a seven-slot rack with one filled slot sets
        // isTileAvailable, which shows recall.
        if (args is WSTileRackSlot[])
        {
            WSTileRackSlot[] tileRack = args as WSTileRackSlot[];
            bool isTileAvailable = false;

            for (int i = 0; i < tileRack.Length; i++)
            {
                if(!tileRack[i].IsEmpty)
                {
                    isTileAvailable = true;
                    break;
                }
            }
            ToggleShuffleRecallButton(!isTileAvailable);
        }
    }

    private void ToggleShuffleRecallButton(bool showShuffleButton)
    {
        shuffleButton.SetActive(showShuffleButton);
        recallButton.SetActive(!showShuffleButton);
    }

    public void EnableDisablePlayButton(params object[] args)
    {
        // The first argument must be a bool; Init and PlayButtonClicked pass false, which arrives
        // packed into the params array.
        bool isValidWordFormed = (bool)args[0];
        playButtonEnabled.SetActive(isValidWordFormed);
        playButtonDisabled.SetActive(!isValidWordFormed);
    }

    public void TogglePlaySwapButton(bool showPlayPanel)
    {
        playPanel.SetActive(showPlayPanel);
        swapPanel.SetActive(!showPlayPanel);
    }

    public void PlayButtonClicked()
    {
        WSGameboardScreen.RaiseOnHideContextualPopup();
        SoundController.data.playTap();

        // The contextual popup is hidden and the tap sound plays even when the connection check
        // fails.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0, new object[0]);
            return;
        }
        else
        {
            // The top HUD timer is stopped before the word-played event is raised. The play button
            // is then disabled and validWordPlaced cleared, so the same word cannot be submitted
            // twice.
            WSGameboardTopHUD.updateTimer = false;
            WSGameboardScreen.RaiseOnWordPlayed();
            WSGameboardScreen.validWordPlaced = false;
            EnableDisablePlayButton(false);
            return;
        }
    }

    public void DisabledPlayButtonClicked()
    {
        SoundController.data.playTap();
        WSGameboardScreen.RaiseOnDisabledPlayButtonCLicked();
    }

    public void ShuffleButtonClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0, new object[0]);
            return;
        }

        if (!_currGame.IsMyTurn())
            return;

        // Unlike the turn check above, the FTUE check comes after the popup is hidden, so the
        // popup closes even when the shuffle is skipped.
        WSGameboardScreen.RaiseOnHideContextualPopup();

        if (WSGameboardScreen.IsFtueVisible())
            return;
        
        SoundController.data.playShuffle();
        WSGameboardScreen.RaiseOnShuffleClicked();

        // The tracking call logs the current round and the opponent's refid against the game's
        // tracking id.
        Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(_currGame), "shuffle", _currGame.CurrRound + "", "", "", _currGame.Player2Refid, "", "");
    }

    public void RecallButtonClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0, new object[0]);
            return;
        }

        if (!_currGame.IsMyTurn())
            return;

        WSGameboardScreen.RaiseOnHideContextualPopup();

        if (WSGameboardScreen.IsFtueVisible())
            return;

        SoundController.data.playTap();
        WSGameboardScreen.RaiseOnRecallClicked(true);
        Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(_currGame), "recall", _currGame.CurrRound + "", "", "", _currGame.Player2Refid, "", "");
    }

    public void PassButtonClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0, new object[0]);
            return;
        }

        WSGameboardScreen.RaiseOnHideContextualPopup();

        // Pass also waits out the word-formed animation. The popup is hidden before any turn
        // check, so it closes even on the opponent's turn.
        if (!_currGame.IsMyTurn() || WSGameboardScreen.IsFtueVisible() || WSGameboardScreen.wordFormedAnimationInProgress)
            return;

        SoundController.data.playTap();
        // Passing goes through ResignPopUp opened with "Pass"; no gameboard event is raised here.
        PSScreenManager.ShowPopupImmediate<ResignPopUp>("Pass");
        Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(_currGame), "pass", _currGame.CurrRound + "", "", "", _currGame.Player2Refid, "", "");
    }

    /// <summary>
    /// These unsubscriptions stop the static delegates from keeping and calling this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        WSGameboardScreen.onSuccessfullScreenInitialized -= Init;
        WSGameboardScreen.onTurnPlayed -= Init;
        onTilePlaced -= PerformOnTilePlaced;
        onValidWordFormed -= EnableDisablePlayButton;
        onPlayButtonClicked -= PlayButtonClicked;
    }
}
