using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turns: a checked word played into the game, swap, pass, resign, power-ups, the bots' replies
/// and the end of the game.
/// </summary>
public partial class GameController
{
    #region Word turn

    private bool IsUsersTurn()
    {
        return currentGame != null && !currentGame.GameOver && currentGame.CheckIfSelfTurn() && !BotMoveInProgress;
    }

    /// <summary>
    /// Play button: asks to confirm a legal move, explains a refused one. tileKilled tells whether
    /// the tiles were sent back because it is not the user's turn.
    /// </summary>
    public void ShowApplyConfirmDialog(out bool tileKilled)
    {
        tileKilled = false;
        if (!IsUsersTurn())
        {
            CancelLetters();
            tileKilled = true;
            ShowErrorAlert(Library.Strings.ERROR_TEXT_NOT_YOUR_TURN);
            return;
        }
        if (!CheckForValidWord())
        {
            ShowErrorAlert(PlacementError);
            return;
        }
        ShowConfirmation("ApplyTurn");
    }

    private void ShowConfirmation(string confirmationId)
    {
        pendingConfirmation = confirmationId;
        GameBoardConfirmationDialog dialog = Open<GameBoardConfirmationDialog>(confirmationDialogPrefab, letterTileCanvas);
        if (dialog == null)
        {
            ConfirmDialog();
            return;
        }
        paused = true;
        dialog.Init(confirmationId);
    }

    /// <summary>
    /// Yes on the confirmation dialog: carries out what it asked about.
    /// </summary>
    public void ConfirmDialog()
    {
        string confirmed = pendingConfirmation;
        pendingConfirmation = null;
        paused = false;
        switch (confirmed)
        {
            case "ApplyTurn": ApplyTurn(); break;
            case "SkipTurn": SkipTurn(); break;
            case "Resign": ResignOptionSelected(); break;
        }
    }

    public void CancelButtonClicked()
    {
        pendingConfirmation = null;
        paused = false;
    }

    /// <summary>
    /// Plays the checked placement: the tiles go into the grid, the rack is refilled from the bag,
    /// and the game records and syncs the turn with its score and words.
    /// </summary>
    public bool ApplyTurn()
    {
        if (!IsUsersTurn() || !CheckForValidWord())
            return false;
        MultiPlayerGame game = currentGame;
        int n = game.GridDim;
        game.DecodeGrid(true);
        game.dl = game.tl = game.dw = game.tw = 0;
        game.lettersUsed = "";
        List<int> newIds = new List<int>();
        foreach (BoardTile tile in placedTiles)
        {
            int x = tile.slotId / n, y = tile.slotId % n;
            game.UpdateGrid(x, y, char.ToUpper(tile.letter[0]));
            game.UpdateJokerStatus(x, y, tile.isJoker);
            game.lettersUsed += tile.isJoker ? "*" : tile.letter;
            newIds.Add(tile.slotId);
            CountPremium(game, x, y);
            BoardSlots[tile.slotId].GetComponent<BoardSlot>().completed = true;
            if (tile.UIclone != null)
            {
                tile.UIclone.finished = true;
                tile.UIclone.boardTile = null;
                tile.UIclone = null;
            }
        }
        FormedWord main = lastWords[0];
        newIds.Sort();
        newIds.Add(main.Start + (main.Word.Length - 1) * (main.Vertical ? n : 1));
        game.NewLetterIds = newIds.ToArray();
        game.curWordsInfo = "";
        foreach (FormedWord w in lastWords)
            game.UpdateCurrentWordsInfo(w.Word, w.Start, w.Vertical);
        Dictionary<string, int> words = new Dictionary<string, int>(WordsFormed);
        int score = CurrentScore;
        placedTiles.Clear();

        game.UpdateLettersList();
        SetRack(game.GenerateNewLettersForRack(RackInTiles(false)));
        PowerupPromptsManager.PostTurnPlayedByPlayer();
        game.PlayTurn(0, score.ToString(), words);
        CountScoredMove(game, score, words);
        AfterTurnPlayed(game);
        return true;
    }

    private static void CountPremium(MultiPlayerGame game, int x, int y)
    {
        if (game.WORD_FACTORS[x, y] == 2) game.dw++;
        else if (game.WORD_FACTORS[x, y] == 3) game.tw++;
        if (game.LETTER_FACTORS[x, y] == 2) game.dl++;
        else if (game.LETTER_FACTORS[x, y] == 3) game.tl++;
    }

    /// <summary>
    /// After the user's turn: the game ends, or the turn passes to the opponent, whose reply a bot
    /// computes and plays; quick chat replies are then offered.
    /// </summary>
    private void AfterTurnPlayed(MultiPlayerGame game)
    {
        turnPlayedOnGameboard = true;
        popupsAfterMoveDue = true;
        CountOwlCatch(game, true);
        ClearPlacementResult();
        if (!game.GameOver && CheckForGameOver(game))
            GameOver(game);
        SwitchPlayer(false);
        CheckAndShowChatSuggestionsPopupVar1(justHideView: false);
    }

    public void SetLastTurnStatus(MultiPlayerGame game)
    {
        if (WordsFormed.Count == 0)
            return;
        KeyValuePair<string, int> best = WordsFormed.OrderByDescending(w => w.Value).First();
        game.LastWordPlayed = best.Key;
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged("You played " + best.Key + " for " + CurrentScore);
    }

    /// <summary>
    /// Shows what the last mover did on their last turn, either side; while a Smart Bot's or solo bot's reply runs, its thinking.
    /// </summary>
    public void UpdateLastWordPlayedTemp(MultiPlayerGame game)
    {
        if (game == null || (botReply != null && !game.CheckIfSelfTurn() && RaiseBotThinking(game)) || game.TurnCount == 0)
            return;
        // A last mover with no turn in its list has none to show.
        if (string.IsNullOrEmpty(game.GetWordScoreForLastPlayedTurn(game.GetLastPlayedPlayerMeta()).Key))
            return;
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged(UIController.SetLastPlayedString(game));
    }

    #endregion

    #region Pass, swap, resign

    public void PassButtonClicked()
    {
        if (!IsUsersTurn())
        {
            ShowErrorAlert(Library.Strings.ERROR_TEXT_NOT_YOUR_TURN);
            return;
        }
        GameBoardPassPopup popup = Open<GameBoardPassPopup>(passPopupPrefab, letterTileCanvas);
        if (popup == null)
        {
            ShowConfirmation("SkipTurn");
            return;
        }
        paused = true;
        popup.Init();
    }

    /// <summary>
    /// Passes the turn: tiles on the board go back to the rack and the rack is kept.
    /// </summary>
    public void SkipTurn()
    {
        if (!IsUsersTurn())
            return;
        CancelLetters();
        MultiPlayerGame game = currentGame;
        PowerupPromptsManager.PostTurnPlayedByPlayer();
        game.PlayTurn(-1);
        AfterTurnPlayed(game);
    }

    public void SwapButtonClicked()
    {
        GameBoardSwapPopup popup = Open<GameBoardSwapPopup>(swapPrefab, letterTileCanvas);
        if (popup != null)
            popup.Init();
    }

    /// <summary>
    /// Marks a rack tile to be swapped, or unmarks it.
    /// </summary>
    public void ToggleTileForSwap(UITile tile)
    {
        if (!canSwapTiles || tile == null || tile.finished || tile.IsPlaced)
            return;
        if (!tilesToSwap.Remove(tile))
            tilesToSwap.Add(tile);
    }

    /// <summary>
    /// Swaps the marked rack tiles for new ones from the bag, which uses the turn. The bag must
    /// hold a full rack's worth of tiles.
    /// </summary>
    public bool PlaySwap()
    {
        if (!IsUsersTurn() || tilesToSwap.Count == 0 || currentGame.GetTilesLeftCount() < RACK_SIZE)
            return false;
        MultiPlayerGame game = currentGame;
        CancelLetters(false);
        string kept = "";
        HashSet<string> swapped = new HashSet<string>();
        foreach (GameObject go in UITiles)
        {
            UITile tile = go.GetComponent<UITile>();
            if (tile.finished)
                continue;
            if (tilesToSwap.Contains(tile))
                swapped.Add(tile.Letter);
            else
                kept += tile.Letter;
        }
        game.UpdateLettersList();
        string newRack = game.GenerateNewLettersForRackAfterSwap(kept, swapped);
        foreach (UITile tile in tilesToSwap)
            game.Alphabet.ConsumeLetterBack(tile.Letter);
        tilesToSwap.Clear();
        SetRack(newRack);
        canSwapTiles = false;
        PowerupPromptsManager.PostTurnPlayedByPlayer();
        game.PlayTurn(-2);
        AfterTurnPlayed(game);
        return true;
    }

    /// <summary>
    /// The swap panel closes; confirmed, the marked tiles are kept for the PlaySwap its close
    /// animation makes.
    /// </summary>
    public void DisableSwapMode(bool swapApplied)
    {
        canSwapTiles = false;
        if (!swapApplied)
            tilesToSwap.Clear();
        paused = false;
        RefreshHuds();
    }

    public void ResignButtonClicked()
    {
        if (currentGame == null || currentGame.GameOver)
            return;
        GameBoardResignGamePopup popup = Open<GameBoardResignGamePopup>(resignPopupPrefab, letterTileCanvas);
        if (popup == null)
        {
            ShowConfirmation("Resign");
            return;
        }
        paused = true;
        popup.Init();
    }

    /// <summary>
    /// The user resigns: the opponent wins, and the game ends and syncs.
    /// </summary>
    public void ResignOptionSelected()
    {
        MultiPlayerGame game = currentGame;
        if (game == null || game.GameOver)
            return;
        CancelLetters();
        paused = false;
        game.GameStatus = UserWrapper.SyncId == game.Player1RefId ? GameStatus.ResignedP1 : GameStatus.ResignedP2;
        Track.TrackCounter("game", game.GameIdForTracking, "resign", game.TurnCount.ToString(), "", "", game.GetOpponentRefId(), "", "");
        game.resignGame();
        ClassifierDataTracking.UpdateResigns(1);
        game.SetResults(true, "resign");
        UIController.instance.UpdateGameAsCompleted(game, false, true, true);
        turnPlayedOnGameboard = true;
        ShowGameOver(game);
    }

    #endregion

    #region Power-ups

    public void EnableSuperSwap()
    {
        if (!IsUsersTurn())
            return;
        canSwapTiles = true;
        GameBoardSuperSwapPopup popup = Open<GameBoardSuperSwapPopup>(superSwapPrefab, letterTileCanvas);
        if (popup != null)
        {
            paused = true;
            popup.Init();
            return;
        }
        ApplySuperSwap();
        currentGame.PlaySuperSwap();
    }

    /// <summary>
    /// Super swap: the whole rack is exchanged without using the turn; the game's PlaySuperSwap
    /// records and syncs it.
    /// </summary>
    public void ApplySuperSwap()
    {
        MultiPlayerGame game = currentGame;
        if (game == null || game.GameOver)
            return;
        CancelLetters(false);
        string rack = RackInTiles(false);
        game.UpdateLettersList();
        string newRack = game.GenerateNewLettersForRackAfterSwap("", new HashSet<string>(rack.Select(c => c.ToString())));
        foreach (char c in rack)
            game.Alphabet.ConsumeLetterBack(c.ToString());
        SetRack(newRack);
        game.PowerupSuperSwapTurn = game.TurnCount;
        if (Game.PowerupSuperSwapCount > 0)
            Game.PowerupSuperSwapCount--;
        CountPowerupUse(game, PowerupTypes.SuperSwap);
        game.PossibleMoves.Clear();
        // A frame later: each caller's PlaySuperSwap writes the new rack into the game first.
        Invoke(nameof(CheckAndComputePossibleMoves), 0f);
    }

    /// <summary>
    /// The super swap popup closes: confirmed, the rack is exchanged and the game records it, unless
    /// this turn's super swap was already made (the broadcast bar's SuperSwapApplied makes it
    /// before it closes the popup).
    /// </summary>
    public void DisableSuperSwap(bool swapApplied)
    {
        if (swapApplied && IsUsersTurn() && currentGame.PowerupSuperSwapTurn != currentGame.TurnCount)
        {
            ApplySuperSwap();
            currentGame.PlaySuperSwap();
        }
        canSwapTiles = false;
        paused = false;
        RefreshHuds();
    }

    /// <summary>
    /// Word radar: marks the empty slots where the best moves for the rack would go.
    /// </summary>
    public void WordRadarSelected()
    {
        MultiPlayerGame game = currentGame;
        if (!IsUsersTurn())
            return;
        int n = game.GridDim;
        game.wordRadarSlotIds = new HashSet<int>();
        foreach (Move move in GetMovesForAlliancePowerup(3, false))
            for (int i = 0; i < move.Word.Length; i++)
            {
                int id = (move.X + (move.IsAcross ? 0 : i)) * n + move.Y + (move.IsAcross ? i : 0);
                if (!IsBoardSlotCompleted(id))
                    game.wordRadarSlotIds.Add(id);
            }
        foreach (GameObject slot in BoardSlots)
            slot.GetComponent<BoardSlot>().SetHighlight(game.wordRadarSlotIds.Contains(slot.GetComponent<BoardSlot>().slotId));
        game.powerupWordRadarTurn = game.TurnCount;
        if (Game.PowerupWordRadarCount > 0)
            Game.PowerupWordRadarCount--;
        CountPowerupUse(game, PowerupTypes.WordRadar);
        game.syncToServer(false, false, true);
    }

    /// <summary>
    /// Alliance (word reveal): lays the best move for the rack on the board, ready to play. free
    /// leaves the power-up count alone.
    /// </summary>
    public void AlliancePowerupApplied(bool free)
    {
        MultiPlayerGame game = currentGame;
        if (!IsUsersTurn())
            return;
        List<Move> moves = GetMovesForAlliancePowerup(1, true);
        if (moves.Count == 0)
        {
            ShowErrorAlert("NO WORD CAN BE MADE WITH YOUR TILES");
            return;
        }
        game.AlliancePowerupMoves = moves;
        game.powerupAllianceTurn = game.TurnCount;
        if (!free && Game.PowerupAllianceCount > 0)
            Game.PowerupAllianceCount--;
        CountPowerupUse(game, PowerupTypes.Alliance);
        game.syncToServer(false, false, true);
    }

    /// <summary>
    /// The best moves found for the rack, highest score first; placeBest lays the first on the
    /// board.
    /// </summary>
    public List<Move> GetMovesForAlliancePowerup(int count, bool placeBest)
    {
        MultiPlayerGame game = currentGame;
        if (game == null)
            return new List<Move>();
        if (!game.IsBackgroundWorkerRunnning && (game.MovesComputedForTurn != game.TurnCount || game.PossibleMoves.Count == 0))
            game.GeneratePossibleMoves(game.Rack);
        List<Move> moves = new List<Move>(game.PossibleMoves);
        moves.Sort(SortPossibleMoveListByScore);
        // The search can list a move more than once: the same word at the same place and direction counts once.
        moves = moves.GroupBy(m => (m.Word, m.X, m.Y, m.IsAcross)).Select(g => g.First()).Take(count).ToList();
        if (placeBest && moves.Count > 0)
            PlaceMove(moves[0]);
        return moves;
    }

    /// <summary>
    /// Lays a move's new letters from the rack onto the board (a blank stands in for a missing
    /// letter) and checks it.
    /// </summary>
    private void PlaceMove(Move move)
    {
        CancelLetters(false);
        int n = currentGame.GridDim;
        for (int i = 0; i < move.Word.Length; i++)
        {
            int id = (move.X + (move.IsAcross ? 0 : i)) * n + move.Y + (move.IsAcross ? i : 0);
            if (IsBoardSlotCompleted(id))
                continue;
            string letter = move.Word[i].ToString().ToUpper();
            UITile tile = FindRackTile(letter) ?? FindRackTile("*");
            if (tile == null)
                break;
            BoardSlot slot = BoardSlots[id].GetComponent<BoardSlot>();
            BoardTile boardTile = NewBoardTile(slot);
            boardTile.Init(tile.Letter == "*" ? letter : tile.Letter, tile.Letter == "*", id, tile);
            tile.boardTile = boardTile;
            tile.gameObject.SetActive(false);
            PlantTile(boardTile.gameObject);
        }
        PreApply();
    }

    private UITile FindRackTile(string letter)
    {
        foreach (GameObject go in UITiles)
        {
            UITile tile = go.GetComponent<UITile>();
            if (!tile.finished && !tile.IsPlaced && tile.Letter == letter)
                return tile;
        }
        return null;
    }

    public int SortPossibleMoveListByScore(Move a, Move b)
    {
        return b.Score.CompareTo(a.Score);
    }

    /// <summary>
    /// Starts the move search for the user's rack (the moves feed the word strength meter, radar
    /// and alliance); it runs in the background when the bot manager is there, with a handler of
    /// its own so that the game is not queued as a bot move. When it is done the game's end is
    /// checked again, as a check made while it ran was not queued.
    /// </summary>
    public void CheckAndComputePossibleMoves()
    {
        MultiPlayerGame game = currentGame;
        if (game == null || game.GameOver || !game.CheckIfSelfTurn() || game.IsBackgroundWorkerRunnning)
            return;
        if (game.MovesComputedForTurn == game.TurnCount && game.PossibleMoves.Count > 0)
            return;
        if (BotMoveManager.instance != null)
            BotMoveManager.instance.ComputeMovesForGame(game, -1, game.RecheckGameOver + (RunWorkerCompletedEventHandler)PossibleMovesComputed);
        else
            game.GeneratePossibleMoves(game.Rack);
    }

    /// <summary>
    /// The user's move search is done: the bot manager goes on with the searches queued behind it.
    /// </summary>
    private void PossibleMovesComputed(object sender, RunWorkerCompletedEventArgs e)
    {
        if (BotMoveManager.instance != null)
            BotMoveManager.instance.TriggerBotMoveForGames();
    }

    #endregion

    #region Bot moves

    /// <summary>
    /// Plays a bot's move on the board: its letters come from the bot rack (a blank covers a
    /// missing letter), it is scored with the same rules, and the game records and syncs it.
    /// A null move, or one that no longer fits, is a pass.
    /// </summary>
    public void PlayBotMove(Move move)
    {
        MultiPlayerGame game = currentGame;
        if (game == null || game.GameOver || game.CheckIfSelfTurn())
            return;
        CancelLetters(false);
        game.DecodeGrid(true);
        int n = game.GridDim;
        Dictionary<int, char> placed = new Dictionary<int, char>();
        HashSet<int> blanks = new HashSet<int>();
        string botRack = game.BotRack ?? "";
        if (move != null && !string.IsNullOrEmpty(move.Word) && move.Word != "-1" && move.Word != "-2")
        {
            for (int i = 0; i < move.Word.Length; i++)
            {
                int x = move.X + (move.IsAcross ? 0 : i), y = move.Y + (move.IsAcross ? i : 0);
                if (x >= n || y >= n) { placed.Clear(); break; }
                if (game.GridMatrix[x, y] != '?')
                    continue;
                string letter = move.Word[i].ToString().ToUpper();
                int index = botRack.IndexOf(letter, StringComparison.Ordinal);
                if (index < 0 && (index = botRack.IndexOf('*')) >= 0)
                    blanks.Add(x * n + y);
                if (index < 0) { placed.Clear(); break; }
                botRack = botRack.Remove(index, 1);
                placed[x * n + y] = letter[0];
            }
        }
        List<FormedWord> words = null;
        List<string> invalid;
        string error = null;
        int score = placed.Count > 0 ? ScorePlacement(game, game.GridMatrix, game.IsJoker, placed, blanks, out words, out invalid, out error) : 0;
        if (placed.Count == 0 || words.Count == 0 || error != null)
        {
            game.UpdateLettersList();
            game.PlayTurn(-1);
        }
        else
        {
            game.dl = game.tl = game.dw = game.tw = 0;
            game.lettersUsed = "";
            foreach (KeyValuePair<int, char> tile in placed)
            {
                game.UpdateGrid(tile.Key / n, tile.Key % n, tile.Value);
                game.UpdateJokerStatus(tile.Key / n, tile.Key % n, blanks.Contains(tile.Key));
                game.lettersUsed += blanks.Contains(tile.Key) ? "*" : tile.Value.ToString();
                CountPremium(game, tile.Key / n, tile.Key % n);
            }
            List<int> newIds = placed.Keys.OrderBy(id => id).ToList();
            FormedWord main = words[0];
            newIds.Add(main.Start + (main.Word.Length - 1) * (main.Vertical ? n : 1));
            game.NewLetterIds = newIds.ToArray();
            game.curWordsInfo = "";
            Dictionary<string, int> wordScores = new Dictionary<string, int>();
            foreach (FormedWord w in words)
            {
                game.UpdateCurrentWordsInfo(w.Word, w.Start, w.Vertical);
                wordScores[w.Word] = wordScores.ContainsKey(w.Word) ? wordScores[w.Word] + w.Score : w.Score;
            }
            game.LastWordPlayed = main.Word;
            game.BotRack = botRack;
            game.UpdateLettersList();
            game.PlayTurn(0, score.ToString(), wordScores);
        }
        CountOwlCatch(game, false);
        BotMoveInProgress = false;
        hasToShowBotAnimation = false;
        // Checked before the board starts the player's move search: the check asks for that search
        // itself and checks again once it is done.
        bool over = CheckForGameOver(game);
        UpdateGameBoard(game);
        UpdateLastWordPlayedTemp(game);
        if (over)
            GameOver(game);
    }

    /// <summary>
    /// Lets the bot reply once its "thinking" is over: the bot manager plays the queued move.
    /// </summary>
    public void MakeBotMoveAfterAnimation()
    {
        BotMoveInProgress = false;
        hasToShowBotAnimation = false;
        if (BotMoveManager.instance != null)
            BotMoveManager.instance.CheckAndPerformBotMoves();
    }

    public void ShowBotAnim()
    {
        if (currentGame == null || !hasToShowBotAnimation)
            return;
        // A quest popup on screen plays the animation when it closes.
        if (BingoPopup.willShowQuestPopup || (UIController.instance.questCompletePopup != null && UIController.instance.questCompletePopup.activeSelf))
        {
            showBotAnimation = ShowBotAnim;
            StartBotReply();
            return;
        }
        hasToShowBotAnimation = false;
        if (currentGame.isSoloPlayGame())
            ShowSoloPlayAnimation();
        else if (currentGame.IsSmartBotGame() && Game.BotAnimShown < Runtime.BotAnimToShow)
            ShowSmartBotAnimation();
        else
            StartBotReply();
    }

    public void DismissBotMoveUI()
    {
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged("", false);
        if (botAnimationPanel != null)
            botAnimationPanel.SetActive(false);
    }

    private Coroutine botReply;

    /// <summary>
    /// Waits while the bot "thinks" and its move is computed, then plays it.
    /// </summary>
    public void StartBotReply()
    {
        if (botReply != null || currentGame == null || !currentGame.Bot || currentGame.CheckIfSelfTurn() || currentGame.GameOver)
            return;
        botReply = StartCoroutine(BotReply(currentGame));
    }

    private IEnumerator BotReply(MultiPlayerGame game)
    {
        RaiseBotThinking(game);
        yield return new WaitForSeconds(BOT_THINK_TIME);
        yield return new WaitUntil(() => game != currentGame || game.CheckIfSelfTurn() ||
            (BotMoveManager.gamesToPerform != null && BotMoveManager.gamesToPerform.Contains(game)));
        botReply = null;
        // The bot manager plays the head of its queue: a reply queued for a board left earlier goes first.
        while (game == currentGame && !game.CheckIfSelfTurn() && BotMoveManager.gamesToPerform.Contains(game))
            MakeBotMoveAfterAnimation();
    }

    /// <summary>
    /// Raises the thinking text of a Smart Bot or solo bot; another bot answers as a person would, and keeps the header it has.
    /// </summary>
    private bool RaiseBotThinking(MultiPlayerGame game)
    {
        if (!game.IsSmartBotGame() && !game.isSoloPlayGame())
            return false;
        string name = game.isSoloPlayGame() ? SoloPlayManager.BotInfo["name"] : Util.getFirstName(game.GetOpponentName(), true);
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged(name + " is thinking...", true);
        return true;
    }

    #endregion

    #region End of turn and game

    /// <summary>
    /// Hands the board to the player whose turn it is: header, buttons, and the bot's reply.
    /// </summary>
    public void SwitchPlayer(bool afterAnimation)
    {
        wordAnimInProgress = false;
        RefreshHuds();
        MultiPlayerGame game = currentGame;
        if (game == null || game.GameOver)
            return;
        if (GameBoardTopHUD.instance != null && GameBoardTopHUD.instance.header != null)
            GameBoardTopHUD.instance.header.PlayHeaderAnimation(game.CheckIfSelfTurn());
        if (game.Bot && !game.CheckIfSelfTurn())
        {
            if (hasToShowBotAnimation)
                ShowBotAnim();
            else
                StartBotReply();
        }
        else if (game.CheckIfSelfTurn())
        {
            StartPlayerTurn(game);
        }
    }

    public bool CheckForGameOver(MultiPlayerGame game)
    {
        return game != null && (game.GameOver || game.CheckForGameOver());
    }

    /// <summary>
    /// Ends the game: leftover tiles are settled and the result synced, then the result is shown.
    /// </summary>
    public void GameOver(MultiPlayerGame game)
    {
        if (game == null)
            return;
        if (!game.GameOver)
        {
            game.AwardBonusPointsForOwl();
            game.FinishGame();
            if (game.isSoloPlayGame() && game.CheckIfGameWon())
                SoloPlayManager.WonGame();
            game.SetResults(true, "finish");
            UIController.instance.UpdateGameAsCompleted(game, false, true, true);
        }
        BotMoveInProgress = false;
        if (game == currentGame)
            ShowGameOver(game);
    }

    public void FinishSavedGame()
    {
        MultiPlayerGame game = recheckedGame;
        recheckedGame = null;
        if (game != null)
            GameOver(game);
    }

    private MultiPlayerGame gameOverShown;

    /// <summary>
    /// Shows the result once a game: a later call for a game already over shows nothing again.
    /// </summary>
    private void ShowGameOver(MultiPlayerGame game)
    {
        if (game == gameOverShown)
            return;
        gameOverShown = game;
        CancelLetters();
        RefreshHuds();
        if (GameBoardTopHUD.instance != null)
        {
            GameBoardTopHUD.instance.RefreshScores();
            GameBoardTopHUD.RaiseOnLastPlayedWordChanged(UIController.instance.GetGameStatus(game));
        }
        if (gameOverPanel != null && gameOverPanel.GetComponent<GameOverScrabble>() != null)
        {
            gameOverPanel.GetComponent<GameOverScrabble>().init(game);
            gameOverPanel.SetActive(true);
        }
        // Offers the next game a moment after the result is shown.
        Invoke("AutoTriggerNextGamePanel", 3f);
    }

    #endregion
}
