/*
 * Keeps the board's top bar in step with the game through four static events. Awake subscribes
 * this instance's handlers and OnDestroy removes them. The Raise methods fire the events with a
 * null-conditional call, so nothing happens when no HUD exists. Init passes the game to the header
 * and shows the scores, and RefreshScores runs again whenever the crystal animation completes.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Top bar of the classic board: both players' blocks (names and scores through the header), the
/// last word played, the chat button with its unread count, and where the owls fly from. Other
/// code drives it through the static Raise methods, which are safe with no HUD alive.
/// </summary>
public class GameBoardTopHUD : MonoBehaviour
{
    public static GameBoardTopHUD instance;

    /// <summary>
    /// These are public fields, so any code that assigns them with = rather than += drops the HUD's
    /// handlers.
    /// </summary>
    public static Action<string, bool> OnLastPlayedWordChanged;
    public static Action OnChatScreenOpened;
    public static Action OnPlayerNameUpdated;
    public static Action OnCrystalAnimationComplete;

    public GameBoardHUD header;
    public GameObject UserImageBlock;
    public GameObject OpponentImageBlock;
    public Transform UserOwl;
    public Transform OppOwl;
    public TMP_Text lastPlayedWordText;
    public GameObject thinkingIndicator;
    public GameObject unreadBadge;
    public TMP_Text unreadCountText;

    public static void RaiseOnLastPlayedWordChanged(string text, bool botThinking = false)
    {
        OnLastPlayedWordChanged?.Invoke(text, botThinking);
    }

    public static void RaiseOnChatScreenOpened()
    {
        OnChatScreenOpened?.Invoke();
    }

    public static void RaiseOnPlayerNameUpdated()
    {
        OnPlayerNameUpdated?.Invoke();
    }

    public static void RaiseOnCrystalAnimationComplete()
    {
        OnCrystalAnimationComplete?.Invoke();
    }

    void Awake()
    {
        instance = this;
        OnLastPlayedWordChanged += SetLastPlayedWord;
        OnChatScreenOpened += ClearUnreadCount;
        OnPlayerNameUpdated += UpdatePlayerName;
        OnCrystalAnimationComplete += RefreshScores;
    }

    void OnDestroy()
    {
        OnLastPlayedWordChanged -= SetLastPlayedWord;
        OnChatScreenOpened -= ClearUnreadCount;
        OnPlayerNameUpdated -= UpdatePlayerName;
        OnCrystalAnimationComplete -= RefreshScores;
        // Cleared only when it still points here, so a newer HUD that has already set instance
        // keeps it.
        if (instance == this)
            instance = null;
    }

    public void Init(MultiPlayerGame game)
    {
        if (header != null)
            header.init(game);
        RefreshScores();
    }

    private void SetLastPlayedWord(string text, bool botThinking)
    {
        if (lastPlayedWordText != null)
            lastPlayedWordText.text = text;
        if (thinkingIndicator != null)
            thinkingIndicator.SetActive(botThinking);
    }

    /// <summary>
    /// Shows both scores of the current game, the user's first.
    /// </summary>
    public void RefreshScores()
    {
        MultiPlayerGame game = GameController.currentGame;
        if (header == null || game == null)
            return;
        int userScore, oppScore;
        // A score that does not parse as an int becomes 0, since TryParse sets its out value to 0
        // on failure; for example, "12a" shows as 0.
        int.TryParse(game.GetSelfInfo()["sc"], out userScore);
        int.TryParse(game.GetOpponentInfo()["sc"], out oppScore);
        header.updateScore(userScore, oppScore, true);
    }

    private void UpdatePlayerName()
    {
        if (header != null)
            header.updateName(Game.Name);
    }

    public void SetUnreadCount(int count)
    {
        // The badge needs a positive count and unblocked chat; the number text is updated either
        // way.
        if (unreadBadge != null)
            unreadBadge.SetActive(count > 0 && !Game.IsChatBlocked);
        if (unreadCountText != null)
            unreadCountText.text = count.ToString();
    }

    private void ClearUnreadCount()
    {
        SetUnreadCount(0);
    }

    public void ChatButtonClicked()
    {
        if (GameController.currentGame == null || Game.IsChatBlocked)
            return;
        SoundController.data.playTap();
        GameController.ResetHelpTimers();
        // Raised before the popup opens, so every subscribed HUD clears its unread badge through
        // ClearUnreadCount.
        RaiseOnChatScreenOpened();
        PSScreenManager.ShowPopup<ChatScreen>(GameController.currentGame);
    }
}
