using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The board's rules: placing and recalling tiles, and checking and scoring a placement.
/// </summary>
public partial class GameController
{
    #region Board state

    /// <summary>
    /// Shows a game on the board: the tiles played so far, the user's rack, the header and the
    /// buttons. Tiles placed but not played are sent back to the rack. movesComputed: the caller
    /// has just computed the possible moves (MultiPlayerGame's sync), so they are not asked for again.
    /// </summary>
    public void UpdateGameBoard(MultiPlayerGame game, bool movesComputed = false)
    {
        if (game == null)
            return;
        currentGame = game;
        game.checkAndInitOptionalFields();
        game.DecodeGrid(true);
        game.UpdateLettersList();
        SetupBoard(game.GridDim);
        placedTiles.Clear();
        tilesToSwap.Clear();
        int n = game.GridDim;
        foreach (GameObject slotObject in BoardSlots)
        {
            BoardSlot slot = slotObject.GetComponent<BoardSlot>();
            BoardTile tile = slot.Tile;
            char c = game.GridMatrix[slot.x, slot.y];
            slot.completed = c != '?';
            if (!slot.completed)
            {
                if (tile != null)
                    DestroyTile(tile);
                continue;
            }
            if (tile == null)
                tile = NewBoardTile(slot);
            tile.Init(c.ToString(), game.IsJoker[slot.x, slot.y], slot.slotId, null);
        }
        SetRack(game.Rack);
        if (GameBoardTopHUD.instance != null)
            GameBoardTopHUD.instance.Init(game);
        ClearPlacementResult();
        GrantStarterPowerups();
        RefreshHuds();
        if (!game.GameOver && game.CheckIfSelfTurn())
            StartPlayerTurn(game, movesComputed);
        else if (!game.GameOver && game.Bot && !BotMoveInProgress)
            StartBotReply();
    }

    public void RestoreGameBoard()
    {
        paused = false;
        ToggleCamera(true);
        UpdateGameBoard(currentGame);
    }

    /// <summary>
    /// Deals a rack string onto the rack tiles in order; tiles left over hold no letter.
    /// </summary>
    private void SetRack(string rack)
    {
        rack = rack ?? "";
        for (int i = 0; i < UITiles.Count; i++)
        {
            UITile tile = UITiles[i].GetComponent<UITile>();
            if (tile.boardTile != null)
                DestroyTile(tile.boardTile);
            tile.SetLetter(i < rack.Length ? rack[i].ToString() : "");
        }
    }

    private string RackInTiles(bool includePlaced)
    {
        string rack = "";
        foreach (GameObject go in UITiles)
        {
            UITile tile = go.GetComponent<UITile>();
            if (!tile.finished && (includePlaced || !tile.IsPlaced))
                rack += tile.Letter;
        }
        return rack;
    }

    public bool IsBoardSlotCompleted(int slotId)
    {
        return slotId >= 0 && slotId < BoardSlots.Count && BoardSlots[slotId].GetComponent<BoardSlot>().completed;
    }

    public BoardSlot.BoardSlotType GetSlotType(int slotId)
    {
        return BoardSlots[slotId].GetComponent<BoardSlot>().SlotType;
    }

    public bool CheckIfAnyTilePlacedOnGameboard()
    {
        return placedTiles.Count > 0;
    }

    /// <summary>
    /// The first rack slot whose tile lies on the board, or null when the rack is complete.
    /// </summary>
    public GameObject GetFreeUISlot()
    {
        for (int i = 0; i < UITiles.Count; i++)
            if (UITiles[i].GetComponent<UITile>().IsPlaced)
                return i < UITileSlots.Count ? UITileSlots[i] : UITiles[i].transform.parent.gameObject;
        return null;
    }

    #endregion

    #region Placing tiles

    /// <summary>
    /// Puts a rack tile on an empty slot. A blank asks for its letter first; the move is then
    /// checked (PreApply).
    /// </summary>
    public bool PlaceTileOnSlot(UITile tile, int slotId)
    {
        if (tile == null || tile.finished || tile.IsPlaced || currentGame == null || currentGame.GameOver)
            return false;
        BoardSlot slot = BoardSlots[slotId].GetComponent<BoardSlot>();
        if (slot.completed || slot.Tile != null)
            return false;
        BoardTile boardTile = NewBoardTile(slot);
        boardTile.Init(tile.Letter, tile.Letter == "*", slotId, tile);
        tile.boardTile = boardTile;
        tile.gameObject.SetActive(false);
        BoardTileTouched = true;
        if (boardTile.isJoker)
        {
            tempJokerTile = boardTile.gameObject;
            GameBoardSelectJoker picker = Open<GameBoardSelectJoker>(selectJokerPrefab, letterTileCanvas);
            if (picker != null)
            {
                paused = true;
                picker.Init(boardTile.gameObject);
                return true;
            }
        }
        PlantTile(boardTile.gameObject);
        PreApply();
        return true;
    }

    /// <summary>
    /// Counts a tile lying on the board into this turn's placement.
    /// </summary>
    public void PlantTile(GameObject tileObject)
    {
        if (tileObject == null)
            return;
        BoardTile tile = tileObject.GetComponent<BoardTile>();
        if (tile != null && !placedTiles.Contains(tile))
            placedTiles.Add(tile);
        if (CameraScale.instance != null && !CameraScale.instance.IsZoomedIn() && tile != null && tile.slotId >= 0)
            CameraScale.instance.ZoomIn(BoardSlots[tile.slotId].transform.position);
        ResetHelpTimers();
    }

    /// <summary>
    /// Sends a placed tile (given by its rack tile) back to the rack.
    /// </summary>
    public void RecallJokerTile(GameObject uiTileObject)
    {
        UITile tile = uiTileObject != null ? uiTileObject.GetComponent<UITile>() : null;
        if (tile != null && tile.boardTile != null)
            DestroyTile(tile.boardTile);
        tempJokerTile = null;
        paused = false;
        PreApply();
    }

    /// <summary>
    /// A dragged tile is let go: a rack tile, or one placed this turn (taken off the board first),
    /// goes on the free slot under the pointer, or back to the rack where there is none.
    /// </summary>
    public void DropTile(UITile tile, PointerEventData eventData)
    {
        letterDragging = false;
        BoardSlot slot = SlotUnderPointer(eventData);
        tile.transform.localPosition = Vector3.zero;
        if (tile.boardTile != null)
            RecallJokerTile(tile.gameObject);
        if (slot != null)
            PlaceTileOnSlot(tile, slot.slotId);
    }

    /// <summary>
    /// The board slot under the pointer, found through the event system's raycast; the dragged
    /// tile itself is passed over.
    /// </summary>
    private BoardSlot SlotUnderPointer(PointerEventData eventData)
    {
        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, hits);
        foreach (RaycastResult hit in hits)
        {
            BoardSlot slot = hit.gameObject.GetComponentInParent<BoardSlot>();
            if (slot != null && (eventData.pointerDrag == null || !hit.gameObject.transform.IsChildOf(eventData.pointerDrag.transform)))
                return slot;
        }
        return null;
    }

    public void RecallButtonClicked()
    {
        CancelLetters();
        CountRecallOrShuffle();
        ResetHelpTimers();
    }

    /// <summary>
    /// Takes every tile of this turn off the board; with zoomOut the camera returns to the whole
    /// board.
    /// </summary>
    public void CancelLetters(bool zoomOut = true)
    {
        foreach (BoardTile tile in placedTiles.ToList())
            DestroyTile(tile);
        placedTiles.Clear();
        foreach (GameObject go in UITiles)
        {
            UITile tile = go.GetComponent<UITile>();
            if (tile.boardTile != null)
                DestroyTile(tile.boardTile);
        }
        tempJokerTile = null;
        if (zoomOut && CameraScale.instance != null)
            CameraScale.instance.ZoomOut();
        ClearPlacementResult();
        RefreshHuds();
    }

    public void ShuffleUITiles()
    {
        if (CheckIfAnyTilePlacedOnGameboard())
            return;
        SetRack(Util.ShuffleNewLetters(RackInTiles(false)));
        ClassifierDataTracking.UpdateShufflesUsed(1);
        CountRecallOrShuffle();
        ResetHelpTimers();
    }

    private BoardTile NewBoardTile(BoardSlot slot)
    {
        GameObject go = new GameObject("BoardTile", typeof(RectTransform), typeof(Image));
        go.transform.SetParent(slot.transform, false);
        BoardTile tile = go.AddComponent<BoardTile>();
        tile.letterText = NewText(go.transform, "Letter");
        tile.letterScore = NewText(go.transform, "Score");
        return tile;
    }

    private void DestroyTile(BoardTile tile)
    {
        placedTiles.Remove(tile);
        if (tile.UIclone != null)
        {
            tile.UIclone.boardTile = null;
            tile.UIclone.gameObject.SetActive(!tile.UIclone.finished);
        }
        tile.transform.SetParent(null);
        Destroy(tile.gameObject);
    }

    #endregion

    #region Checking and scoring

    public class FormedWord
    {
        public string Word;
        public int Score, Start;
        public bool Vertical;
    }

    private List<FormedWord> lastWords = new List<FormedWord>();

    private void ClearPlacementResult()
    {
        CurrentScore = 0;
        WordsFormed = new Dictionary<string, int>();
        Info = "";
        PreApplyInfo = "";
        IsPlacementValid = false;
        PlacementError = "";
        lastWords = new List<FormedWord>();
    }

    /// <summary>
    /// Checks the tiles of this turn and keeps the result: the words formed with their scores,
    /// the total, and the confirmation text or the reason the move is refused.
    /// </summary>
    public void PreApply()
    {
        ClearPlacementResult();
        if (currentGame == null || placedTiles.Count == 0)
        {
            RefreshHuds();
            return;
        }
        Dictionary<int, char> placed = new Dictionary<int, char>();
        HashSet<int> blanks = new HashSet<int>();
        foreach (BoardTile tile in placedTiles)
        {
            placed[tile.slotId] = tile.letter == "" || tile.letter == "*" ? '*' : char.ToUpper(tile.letter[0]);
            if (tile.isJoker)
                blanks.Add(tile.slotId);
        }
        currentGame.DecodeGrid(false);
        string error;
        List<FormedWord> words;
        List<string> invalid;
        int score = ScorePlacement(currentGame, currentGame.GridMatrix, currentGame.IsJoker, placed, blanks, out words, out invalid, out error);
        lastWords = words;
        Info = string.Join(",", words.Select(w => w.Word).ToArray()) + ", ";
        foreach (FormedWord w in words)
            WordsFormed[w.Word] = WordsFormed.ContainsKey(w.Word) ? WordsFormed[w.Word] + w.Score : w.Score;
        if (error == null && invalid.Count > 0)
            error = Library.Strings.ERROR_TEXT_INCORRECT_WORDS + string.Join(", ", invalid.ToArray());
        PlacementError = error ?? "";
        IsPlacementValid = error == null;
        if (IsPlacementValid)
        {
            CurrentScore = score;
            PreApplyInfo = "Play " + string.Join(", ", words.Select(w => w.Word).ToArray()) + " for " + score + (score == 1 ? " point?" : " points?");
        }
        RefreshHuds();
    }

    public bool CheckForValidWord()
    {
        PreApply();
        return IsPlacementValid;
    }

    private static bool IsWordInDictionary(string word)
    {
        word = word.ToLower();
        if (DictionaryTrie != null && DictionaryTrie.ContainsKey(word))
            return !WordListManager.CheckIfExplicitWord(word);
        return WordListManager.CheckIfWordPlayable(word);
    }

    /// <summary>
    /// Scores new tiles (slot id -> letter; blanks scored as blanks) against a grid of played tiles
    /// ('?' empty). The tiles must lie in one line without gaps, cover the centre on the first move
    /// and touch a played tile later. Each word of two or more letters through a new tile counts:
    /// letter premiums apply to new tiles only, and the word premiums of its new tiles multiply the
    /// word. Using all seven rack tiles adds the bingo bonus. words lists each word (upper case)
    /// with its score, start slot and direction. Returns the total; error is null when the
    /// placement is legal.
    /// </summary>
    public static int ScorePlacement(MultiPlayerGame game, char[,] grid, bool[,] jokers, Dictionary<int, char> placed, HashSet<int> blanks,
        out List<FormedWord> words, out List<string> invalid, out string error)
    {
        words = new List<FormedWord>();
        invalid = new List<string>();
        error = null;
        int n = game.GridDim;
        Func<int, int, char> at = (x, y) => placed.ContainsKey(x * n + y) ? placed[x * n + y] : grid[x, y];
        List<int> xs = placed.Keys.Select(id => id / n).Distinct().ToList();
        List<int> ys = placed.Keys.Select(id => id % n).Distinct().ToList();
        if (placed.Count == 0)
        {
            error = Library.Strings.ERROR_TEXT_PLACE_TILES_FIRST;
            return 0;
        }
        if (xs.Count > 1 && ys.Count > 1)
        {
            error = Library.Strings.ERROR_TEXT_TILES_ONE_LINE;
            return 0;
        }
        bool across = xs.Count == 1 && (ys.Count > 1 || (ys[0] > 0 && grid[xs[0], ys[0] - 1] != '?') || (ys[0] < n - 1 && grid[xs[0], ys[0] + 1] != '?'));
        int first = placed.Keys.Min(id => across ? id % n : id / n);
        int last = placed.Keys.Max(id => across ? id % n : id / n);
        for (int i = first; i <= last; i++)
        {
            if ((across ? at(xs[0], i) : at(i, ys[0])) == '?')
            {
                error = Library.Strings.ERROR_TEXT_TILES_NO_SPACE;
                return 0;
            }
        }
        int mid = n / 2;
        bool firstMove = grid[mid, mid] == '?';
        if (firstMove && !placed.ContainsKey(mid * n + mid))
        {
            error = Library.Strings.ERROR_TEXT_CENTER_TILE;
            return 0;
        }
        bool connected = firstMove;
        foreach (int id in placed.Keys)
        {
            int x = id / n, y = id % n;
            connected |= (x > 0 && grid[x - 1, y] != '?') || (x < n - 1 && grid[x + 1, y] != '?') ||
                         (y > 0 && grid[x, y - 1] != '?') || (y < n - 1 && grid[x, y + 1] != '?');
        }
        if (!connected)
        {
            error = Library.Strings.ERROR_TEXT_NO_CONNECT_OLD_TILES;
            return 0;
        }

        int total = 0;
        int[,] letterFactors = game.LETTER_FACTORS, wordFactors = game.WORD_FACTORS;
        List<int> starts = new List<int>();
        List<bool> vertical = new List<bool>();
        // The main word, then the cross word through each new tile.
        starts.Add(placed.Keys.First()); vertical.Add(!across);
        foreach (int id in placed.Keys) { starts.Add(id); vertical.Add(across); }
        for (int w = 0; w < starts.Count; w++)
        {
            int x = starts[w] / n, y = starts[w] % n, dx = vertical[w] ? 1 : 0, dy = vertical[w] ? 0 : 1;
            while (x - dx >= 0 && y - dy >= 0 && at(x - dx, y - dy) != '?') { x -= dx; y -= dy; }
            int startId = x * n + y;
            string word = "";
            int sum = 0, factor = 1;
            for (; x < n && y < n && at(x, y) != '?'; x += dx, y += dy)
            {
                int id = x * n + y;
                char c = at(x, y);
                bool blank = placed.ContainsKey(id) ? blanks.Contains(id) || c == '*' : jokers != null && jokers[x, y];
                int letterScore = blank ? Constants.LETTER_SCORE[26] : game.GetLetterScore(c.ToString());
                if (placed.ContainsKey(id))
                {
                    letterScore *= letterFactors[x, y];
                    factor *= wordFactors[x, y];
                }
                sum += letterScore;
                word += c;
            }
            if (word.Length < 2)
                continue;
            words.Add(new FormedWord { Word = word, Score = sum * factor, Start = startId, Vertical = vertical[w] });
            total += sum * factor;
            if (!IsWordInDictionary(word))
                invalid.Add(word);
        }
        if (placed.Count == RACK_SIZE)
            total += BINGO_BONUS;
        if (words.Count == 0)
            error = Library.Strings.ERROR_TEXT_INVALID_WORD;
        return total;
    }

    #endregion
}
