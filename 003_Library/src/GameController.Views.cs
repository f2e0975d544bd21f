using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WELREREN;

/// <summary>
/// The board screen's views: camera, loading spinners, panels and popups opened from the board,
/// the HUDs, chat, dictionary, owl and coins.
/// </summary>
public partial class GameController
{
    #region Helpers

    /// <summary>
    /// Opens a board panel from its prefab under parent; null when the prefab is not set.
    /// </summary>
    private T Open<T>(GameObject prefab, GameObject parent) where T : Component
    {
        if (prefab == null)
            return null;
        GameObject go = Instantiate(prefab, parent != null ? parent.transform : transform);
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    private void ShowErrorAlert(string text)
    {
        GameBoardErrorAlert alert = Open<GameBoardErrorAlert>(errorAlertPrefab, letterTileCanvas);
        if (alert != null)
            alert.Init(text);
        else
            Debug.LogWarning("Move refused: " + text);
    }

    private void RefreshHuds()
    {
        if (GameBoardBottomHUD.instance != null && currentGame != null)
        {
            GameBoardBottomHUD.instance.TogglePlayButton();
            GameBoardBottomHUD.instance.ToggleShuffleVisibility(true, true);
            GameBoardBottomHUD.instance.CheckAndToggleSwapPassButtons();
            GameBoardBottomHUD.instance.UpdateInviteButton();
            UpdatePowerupComponents();
        }
        LetterLeftProgressBarSetup();
        ShowWordStrengthMeterIcon(true);
    }

    private static void SetActive(GameObject go, bool on)
    {
        if (go != null)
            go.SetActive(on);
    }

    private static bool IsActive(GameObject go)
    {
        return go != null && go.activeSelf;
    }

    #endregion

    #region Camera, loading and screen

    public void ToggleCamera(bool to)
    {
        SetActive(cameraScale, to);
    }

    /// <summary>
    /// Re-themes the board after the theme changed.
    /// </summary>
    public void SetCameraColor()
    {
        curThemeInUse = WELRERENThemeEngine.currentTheme.Theme;
        if (_Gameboard != null && _Gameboard.GetComponent<BaseGameboard>() != null)
            _Gameboard.GetComponent<BaseGameboard>().SetGameBoardBg();
    }

    public Vector3 GetScreenPositionForObject(GameObject go)
    {
        Camera cam = CameraScale.instance != null ? CameraScale.instance._camera : null;
        return cam != null ? (Vector3)RectTransformUtility.WorldToScreenPoint(cam, go.transform.position) : go.transform.position;
    }

    public void ShowLoadingScreen() { SetActive(loadingScreen, true); }
    public void HideLoadingScreen() { SetActive(loadingScreen, false); }
    public void ShowLoadingScreenForInvitePanel() { SetActive(spinnerLoadingScreen, true); }
    public void HideSpinnerLoadingScreen() { SetActive(spinnerLoadingScreen, false); }

    public void HideGameBoard()
    {
        CancelLetters();
        DestroyOwl(true);
        if (UIController.instance.scrabblePrefab != null)
            UIController.instance.scrabblePrefab.SetActive(false);
        UIController.instance.mainCamera.SetActive(true);
    }

    public void DoBeforeGameboardScreenHide()
    {
        CancelInvoke();
        paused = false;
        SetActive(chatSuggestionsBox, false);
        SetActive(tileBagViewer, false);
        if (CameraScale.instance != null)
            CameraScale.instance.ZoomOut();
    }

    /// <summary>
    /// Leaves the board for the game list; ignored while a popup holds the board unless it comes
    /// from the hardware back key.
    /// </summary>
    public void BackButtonClicked(bool fromBackKey = false)
    {
        if (paused && !fromBackKey)
            return;
        SoundController.data.playTap();
        CancelLetters();
        SetActive(ignoreTouchLayer, false);
        if (currentGame != null)
            Track.TrackCounter("game", currentGame.GameIdForTracking, "back", "", "", "", "", "", "");
        UIController.instance.ShowLastScreen(2);
    }

    public void CloseButtonPressed()
    {
        SetActive(gameOverPanel, false);
        BackButtonClicked(true);
    }

    public bool IsAnyPopupVisibleOnGameBoard(GameObject canvas)
    {
        if (popupsOpen > 0)
            return true;
        if (canvas == null)
            return false;
        foreach (Transform child in canvas.transform)
            if (child.gameObject.activeSelf && child.GetComponent<WellaLor.PopupScreen>() != null)
                return true;
        return false;
    }

    public void GameboardActionPerformed(int actionType)
    {
        uiTouched = true;
        ResetHelpTimers();
    }

    #endregion

    #region Panels

    public void MoreButtonClicked()
    {
        if (IsGameBoardMorePanelEnabled())
            return;
        GameBoardMorePanel panel = GameBoardMorePanel.instance != null ? GameBoardMorePanel.instance : Open<GameBoardMorePanel>(morePanelPrefab, gameboardMorePanelParent);
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.Init();
        }
        if (BroadcastBottomHUD.instance != null && currentGame != null && currentGame.IsBroadcastInitatedGame())
            BroadcastBottomHUD.instance.ToggleMorePanelButton(false);
    }

    public void LessButtonClicked()
    {
        CloseMorePanel();
        if (BroadcastBottomHUD.instance != null)
            BroadcastBottomHUD.instance.ToggleMorePanelButton(true);
    }

    public bool IsGameBoardMorePanelEnabled()
    {
        return GameBoardMorePanel.instance != null && GameBoardMorePanel.instance.gameObject.activeSelf;
    }

    public void CloseMorePanel()
    {
        if (GameBoardMorePanel.instance != null)
            GameBoardMorePanel.instance.gameObject.SetActive(false);
        paused = false;
    }

    public void CloseMorePanelForBroadcastGame()
    {
        CloseMorePanel();
        if (BroadcastBottomHUD.instance != null)
            BroadcastBottomHUD.instance.ToggleMorePanelButton(true);
    }

    public bool IsGameBoardMoreInvitePanelEnabled()
    {
        return GameBoardMoreInvitePanel.instance != null && GameBoardMoreInvitePanel.instance.gameObject.activeSelf;
    }

    public bool IsGameBoardSuperSwapBlockEnabled()
    {
        return (GameBoardSuperSwapPopup.instance != null && GameBoardSuperSwapPopup.instance.gameObject.activeSelf) ||
               (GameBoardSuperSwap.instance != null && GameBoardSuperSwap.instance.gameObject.activeSelf);
    }

    public bool IsGameBoardSelectJokerLetterEnabled()
    {
        return GameBoardSelectJoker.instance != null && GameBoardSelectJoker.instance.gameObject.activeSelf;
    }

    public void ViewTileBagClicked()
    {
        CloseMorePanel();
        GameBoardLetterBagViewer viewer = tileBagViewer != null ? tileBagViewer.GetComponent<GameBoardLetterBagViewer>() : null;
        if (viewer == null)
        {
            viewer = Open<GameBoardLetterBagViewer>(letterBagViewerPrefab, letterTileCanvas);
            if (viewer != null)
                tileBagViewer = viewer.gameObject;
        }
        if (viewer != null)
        {
            tileBagViewer.SetActive(true);
            viewer.Init();
        }
    }

    public bool IsGameBoardLetterBagViewerEnabled() { return IsActive(tileBagViewer); }

    public void CloseLetterBagView()
    {
        if (tileBagViewer != null && tileBagViewer.GetComponent<GameBoardLetterBagViewer>() != null)
            tileBagViewer.GetComponent<GameBoardLetterBagViewer>().CloseLetterBagViewer();
        else
            SetActive(tileBagViewer, false);
    }

    /// <summary>
    /// Shows how many tiles are left in the bag.
    /// </summary>
    public void LetterLeftProgressBarSetup()
    {
        if (letterLeftText != null && currentGame != null && currentGame.LetterBag != null)
            letterLeftText.text = currentGame.GetTilesLeftCount().ToString();
    }

    public void CloseErrorAlert()
    {
        paused = false;
    }

    public void ShowNextGamePanel()
    {
        // The popup shown is the next-game panel that the ads and CreateNewGame read.
        NextGamePanel panel = PSScreenManager.ShowPopup<NextGamePanel>();
        if (panel != null)
            nextGamePanel = panel.gameObject;
    }

    private void AutoTriggerNextGamePanel()
    {
        if (currentGame != null && currentGame.GameOver && !paused)
            ShowNextGamePanel();
    }

    public void ShowStartMoreGamesPanel()
    {
        SetActive(startMoreGamesPanel, true);
    }

    /// <summary>
    /// Leaves the board for the create-game screen.
    /// </summary>
    public void CreateNewGame()
    {
        CancelLetters();
        SetActive(nextGamePanel, false);
        UIController.instance.ShowCreateGameScreen();
    }

    public bool CheckForInvitePanel()
    {
        MultiPlayerGame game = currentGame;
        if (game == null || !game.isInviteGame() || game.InvitePanelShown || game.GameOver)
            return false;
        game.InvitePanelShown = true;
        PSScreenManager.ShowPopup<GameBoardMoreInvitePanel>();
        return true;
    }

    public void CheckAndShowInviteAlertMessage()
    {
        MultiPlayerGame game = currentGame;
        if (game != null && game.isInviteGame() && !game.GameOver && game.LastPlayedBy == UserWrapper.SyncId)
            GameBoardTopHUD.RaiseOnLastPlayedWordChanged("Invite your friend to play their move!");
    }

    /// <summary>
    /// Queues the popups the board shows after a move; true when one is shown.
    /// </summary>
    public bool CheckAndShowPopup(bool atStart)
    {
        WellaLor.TweenedScreen screen = PSScreenManager.GetTopMostTweenedScreen();
        if (!(screen is GameboardScreen))
            return false;
        screen.CheckAndQueuePopups();
        return screen.Popups.Count > 0;
    }

    public void CheckAndShowQuestCompletePopupAtStart(bool fromChat)
    {
        if (BingoPopup.beginnerQuest != null && !paused)
        {
            ShowQuestCompletePopup();
            BingoPopup.beginnerQuest = null;
        }
    }

    public void ShowMysteryBoxRewardPopup()
    {
        if (!WillShowMysteryBoxRewardPopup)
            return;
        WillShowMysteryBoxRewardPopup = false;
        UIController.instance.ShowMysteryBoxRewardPopup(MysteryBox.Mbox.BRONZE, true);
    }

    /// <summary>
    /// After the player's move is confirmed: an interstitial where one is due, whose close runs the
    /// popups due after the move (AdNetwork.PerformActionsAfterAdClosed). Where none shows, they run
    /// here, 0.1 s later as after a close. The dialog calls this when its close completes and again
    /// when the close is killed; the popups run once a move.
    /// </summary>
    public void ShowInterstitialAfterAnim()
    {
        bool adShown = AdNetwork.instance != null && AdNetwork.instance.CheckAndShowInterstitialAd();
        if (!adShown && popupsAfterMoveDue)
            Invoke(nameof(ShowPopupsAfterMove), 0.1f);
        popupsAfterMoveDue = false;
    }

    /// <summary>
    /// What an interstitial's close shows after the player's move, in its order and under its checks:
    /// the level-up screen when one is due, else the subscription offer once enough ads were seen,
    /// else the board's popup round. Nothing shows during a returning player's first moves, as when
    /// the board opens (and as no interstitial shows then).
    /// </summary>
    private void ShowPopupsAfterMove()
    {
        if (Util.CurScreen != ScreenName.GAME_SCREEN || currentGame == null || currentGame.LastPlayedBy != UserWrapper.SyncId
            || PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen() || Requirements.IsMovesConditionForPopupRUXSatisfied)
            return;
        if (IsCurrentGameInProgress && LevelProgressionManager.ManagerData.ShowLevelUpScreen && LevelProgressionManager.IsFeatureOn)
            PSScreenManager.ShowPopup<LevelUpScreen>();
        else if (SubscriptionDataManager.CanShowSubscriptionPopup() && !(AdNetwork.adViewCount < Runtime.SubsFirstView))
            PSScreenManager.ShowPopup<SubscriptionPopup>();
        else if (!CheckForInvitePanel() && UIController.instance.questCompletePopup == null)
            CheckAndShowPopup(false);
    }

    /// <summary>
    /// Highlights the player whose turn it is.
    /// </summary>
    public void SwitchHeaders()
    {
        if (GameBoardTopHUD.instance != null && GameBoardTopHUD.instance.header != null && currentGame != null)
            GameBoardTopHUD.instance.header.PlayHeaderAnimation(currentGame.CheckIfSelfTurn());
    }

    public void CallTogglePlayButton()
    {
        if (GameBoardBottomHUD.instance != null)
            GameBoardBottomHUD.instance.TogglePlayButton();
    }

    public void UpdatePowerupComponents()
    {
        if (PowerupManager.instance != null)
            PowerupManager.instance.UpdatePowerUpData();
    }

    public void UpdateCoins()
    {
        if (coinsText != null)
            coinsText.text = Economy.TotalCash.ToString();
    }

    /// <summary>
    /// In the tutorial game, each turn that comes back to the user moves on to the next checkpoint.
    /// </summary>
    public void ChangeCheckpointValueForFTUE()
    {
        int checkpoint = FTUE.GetCheckPointValueForFtue();
        if (FTUE.FtueGameStarted && currentGame != null && currentGame.CheckIfSelfTurn() && checkpoint >= 1 && checkpoint < 3)
            FTUE.SetCheckPointValueForFtue(checkpoint + 1);
    }

    public void ShowFirstTileContextualMessage()
    {
        if (currentGame != null && currentGame.TurnCount == 0 && currentGame.CheckIfSelfTurn())
            GameBoardTopHUD.RaiseOnLastPlayedWordChanged("Place your first word on the centre star");
    }

    public void ShowWordStrengthMeterIcon(bool show)
    {
        show = show && CheckIfAnyTilePlacedOnGameboard() && PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE") == WordStrengthMeterPanel.WSM_METER_ON;
        SetActive(wordStrengthMeterIcon, show);
        if (!show)
        {
            // Hiding the icon closes its open panel, as the icon's tap does.
            if (WordStrengthMeterPanel.instance != null)
                WordStrengthMeterPanel.instance.HideWSMPanel();
            return;
        }
        WSMIcon icon = wordStrengthMeterIcon.GetComponent<WSMIcon>();
        // Each init of a valid word starts the first-time pulse and toaster timer afresh.
        if (icon.IsFtueOn)
            icon.ResetAnimation();
        icon.init(IsPlacementValid, WordsFormed.Keys.ToList(), CurrentScore);
    }

    #endregion

    #region Move hints

    public void CheckAndShowMoveSuggestion(bool force = false)
    {
        MultiPlayerGame game = currentGame;
        if (game == null || game.GameOver || !game.CheckIfSelfTurn() || CheckIfAnyTilePlacedOnGameboard() || paused)
            return;
        if (!force && game.moveSuggestedTurn == game.TurnCount)
            return;
        List<Move> moves = GetMovesForAlliancePowerup(1, false);
        if (moves.Count == 0)
            return;
        game.moveSuggestedTurn = game.TurnCount;
        int n = game.GridDim;
        Move move = moves[0];
        for (int i = 0; i < move.Word.Length; i++)
        {
            int id = (move.X + (move.IsAcross ? 0 : i)) * n + move.Y + (move.IsAcross ? i : 0);
            if (!IsBoardSlotCompleted(id))
                BoardSlots[id].GetComponent<BoardSlot>().SetHighlight(true);
        }
    }

    private void CheckAndShowMoveSuggestionDelayed()
    {
        CheckAndShowMoveSuggestion(showMoveSuggestionAtStart);
        showMoveSuggestionAtStart = false;
    }

    /// <summary>
    /// Clears the move hint on the board; the word radar's marks stay for the turn it was used.
    /// </summary>
    public void DestroyBoardGhostTiles()
    {
        bool radar = currentGame != null && currentGame.powerupWordRadarTurn == currentGame.TurnCount && currentGame.wordRadarSlotIds != null;
        foreach (GameObject slot in BoardSlots)
            if (slot != null)
                slot.GetComponent<BoardSlot>().SetHighlight(radar && currentGame.wordRadarSlotIds.Contains(slot.GetComponent<BoardSlot>().slotId));
    }

    #endregion

    #region Chat

    public void ShowChatOptionsPanel(bool fromChat)
    {
        if (currentGame == null)
            return;
        UIController.instance.ShowChatOptionsPanel(ProfileManager.GetProfileData(currentGame.GetOpponentRefId()), !fromChat);
    }

    public void ShowConfirmationPopup(string refId, int operation)
    {
        ManageBlockedListPanel panel = PSScreenManager.ShowScreen<ManageBlockedListPanel>(operation, ProfileManager.GetProfileData(refId));
        if (panel != null)
            panel.fromChat = true;
    }

    public void ShowManageBlockUserList(int operation, bool fromChat)
    {
        ManageBlockedListPanel panel = PSScreenManager.ShowScreen<ManageBlockedListPanel>(operation);
        if (panel != null)
            panel.fromChat = fromChat;
    }

    /// <summary>
    /// Blocks the opponent of the game on the board, on the device and with the game server.
    /// </summary>
    public void BlockUser()
    {
        if (currentGame == null)
            return;
        Game.BlockOrUnblockUser(currentGame.GetOpponentRefId(), true);
        updateIngameUnreadCount(currentGame.GetOpponentRefId());
    }

    public void updateIngameUnreadCount(string refId)
    {
        if (currentGame == null || refId != currentGame.GetOpponentRefId() || GameBoardTopHUD.instance == null)
            return;
        int count = Game.BlockedRefids.Contains(refId) ? 0 : UIController.instance.messenger.getUnreadCountForChat(refId);
        GameBoardTopHUD.instance.SetUnreadCount(count);
    }

    /// <summary>
    /// Offers quick chat replies after a turn in a game with a person, and again once a view over them has just been hidden.
    /// justHideView is no longer read; it stays because the first-commit callers pass it, one of them by name.
    /// </summary>
    public void CheckAndShowChatSuggestionsPopupVar1(bool justHideView)
    {
        bool show = CanShowChatSuggestionsVar1() && turnPlayedOnGameboard && !paused && !chatSuggestionClicked;
        SetActive(chatSuggestionsBox, show);
    }

    #endregion

    #region Dictionary

    /// <summary>
    /// Asks for the meanings of the words played last; the meanings popup opens once all arrived.
    /// </summary>
    public void CallToOpenDictionary()
    {
        CloseMorePanel();
        List<string> words = WordsOfLastTurn();
        if (words.Count == 0)
            return;
        OnlineDictionaryManager.OnUiRefreshDictionaryFetch -= ShowDictionaryMeanings;
        OnlineDictionaryManager.OnUiRefreshDictionaryFetch += ShowDictionaryMeanings;
        OnlineDictionaryManager.wordDataMap.Clear();
        requestedWordCount = words.Count;
        SetActive(spinnerLoadingDictCanvas, true);
        foreach (string word in words)
        {
            WordInstance meaning = OnlineDictionaryManager.GetMeaningForWord(word);
            if (meaning != null)
                OnlineDictionaryManager.CheckAndSendDataToUi(meaning);
        }
    }

    private List<string> WordsOfLastTurn()
    {
        List<string> words = new List<string>();
        if (currentGame == null || currentGame.TurnCount == 0)
            return words;
        Dictionary<string, string> meta = currentGame.LastPlayedBy == currentGame.Player1RefId ? currentGame.Player1Info : currentGame.Player2Info;
        string[] turns = meta["wl"].Split(',');
        foreach (string id in turns[turns.Length - 1].Split(':'))
        {
            int wordId;
            if (int.TryParse(id, out wordId) && wordId >= 0)
            {
                string word = WordListManager.GetWordForIndex(wordId);
                if (!string.IsNullOrEmpty(word))
                    words.Add(word.ToLower());
            }
        }
        return words.Distinct().ToList();
    }

    private void ShowDictionaryMeanings(Dictionary<string, WordInstance> meanings)
    {
        OnlineDictionaryManager.OnUiRefreshDictionaryFetch -= ShowDictionaryMeanings;
        SetActive(spinnerLoadingDictCanvas, false);
        PSScreenManager.ShowPopup<DictionaryMeaningPopup>(new Dictionary<string, WordInstance>(meanings));
    }

    public void OpenDictionaryViewScreen(WordInstance word, string source)
    {
        SetActive(dictionaryCanvas, true);
        PSScreenManager.ShowScreen<DictionaryScreen>(word, currentGame != null ? currentGame.LastWordPlayed ?? "" : "");
    }

    /// <summary>
    /// The dictionary tutorial is offered once, after the user's first word that has a meaning.
    /// </summary>
    public bool IsEligibleForDictionaryFTUE(out string lastPlayedWord)
    {
        lastPlayedWord = "";
        if (PlayerPrefs.HasKey(DICTIONARY_FTUE_KEY) || currentGame == null || currentGame.LastPlayedBy != UserWrapper.SyncId)
            return false;
        lastPlayedWord = currentGame.LastWordPlayed ?? "";
        return MultiPlayerGame.IsWordMovePlayed(lastPlayedWord) && WordListManager.CheckIfWordPlayable(lastPlayedWord);
    }

    private const string DICTIONARY_FTUE_KEY = "DICTIONARY_FTUE_SEEN";

    public void TriggerDictionaryFtue(string lastPlayedWord)
    {
        PlayerPrefs.SetInt(DICTIONARY_FTUE_KEY, 1);
        PlayerPrefs.Save();
        SetActive(dictFtueOverlay, true);
        CallToOpenDictionary();
    }

    public void ResetDictFtue()
    {
        SetActive(dictFtueOverlay, false);
        SetActive(spinnerLoadingDictCanvas, false);
    }

    #endregion

    #region Owl and profile card

    /// <summary>
    /// Puts the owl of a catch-the-owl game on its slot; the flying owl starts from there.
    /// </summary>
    public void InstantiateOwlOnGameboard(bool isUserTurn, int sortingOrder)
    {
        DestroyOwl(true);
        int slotId = SoloPlayManager.ManagerData.OwlPosition;
        if (owlPrefab == null || slotId < 0 || slotId >= BoardSlots.Count)
            return;
        owlOnBoard = Instantiate(owlPrefab, BoardSlots[slotId].transform);
        if (owlOnBoard.GetComponent<SpriteRenderer>() != null)
            owlOnBoard.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
        owlFLying = owlOnBoard.transform;
    }

    public void DestroyOwl(bool immediate)
    {
        if (owlOnBoard == null)
            return;
        if (immediate)
            DestroyImmediate(owlOnBoard);
        else
            Destroy(owlOnBoard);
        owlOnBoard = null;
    }

    /// <summary>
    /// Called when the board's spinner is taken down before its work ended (back key, another game):
    /// the shares the invite panels queued behind the spinner until the game's link is made are dropped,
    /// so none of them opens later.
    /// </summary>
    public void CancelShowProfileCard()
    {
        if (GameBoardMoreInvitePanel.instance != null)
            GameBoardMoreInvitePanel.instance.onSuccessfullDynamicLinkGeneration = null;
        if (MoreInvitePanel.instance != null)
            MoreInvitePanel.instance.OnDynamicLinkGenerationFinished = null;
    }

    #endregion
}
