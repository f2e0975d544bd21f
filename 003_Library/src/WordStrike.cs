/*
 * Runs a four-round word match between the local player and a bot, where each round both sides
 * play one word from their rack onto that round's row of a seven-column score-multiplier grid.
 * CreateNewGame builds the starting state and the random grid. The state machine then drives the
 * round through the Perform*Tasks hooks: they deal racks from the shared Alphabet pool, start
 * background move generation into botPossibleMoves or playerPossibleMoves, and redraw the board.
 * PlayTurn records each word, adds its score and passes the turn. GetMoveToPlay picks the bot's
 * word within a score band derived from the player's last score. The completion hooks settle the
 * result, player level, medals and leaderboard, and GetJsonObject and LoadFromJson persist part of
 * the state.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class WordStrike : MiniGame
{
    /// <summary>
    /// Fixed rack dealt in place of a random one until the WordStrikeFtueSequence has been seen; it
    /// holds every letter of FTUE_WORD_TO_PLAY plus two more.
    /// </summary>
    public const string FTUE_TILE_RACK = "SBRAVEH";
    public const string FTUE_WORD_TO_PLAY = "BRAVE";

    #region COMPETITION_SERVER_PARAMETERS

    private readonly Dictionary<int, List<int>> playerLevelToBotMoveFactorsMapping = new Dictionary<int, List<int>>()
    {
        { 1 , new List<int>{60 , 100}},
        { 2 , new List<int>{80 , 120}},
        { 3 , new List<int>{80 , 150}},
        { 4 , new List<int>{80 , 200}},
    };

    #endregion

    #region Tile colors

    private static readonly Color32 COLOR_DW = new Color32(107, 164, 237, 255);
    private static readonly Color32 COLOR_DL = new Color32(99, 174, 45, 255);
    private static readonly Color32 COLOR_TW = new Color32(248, 93, 93, 255);
    private static readonly Color32 COLOR_TL = new Color32(235, 145, 79, 255);
    private static readonly Color32 COLOR_NONE = new Color32(231, 194, 188, 255);

    /// <summary>
    /// Colour shown for each multiplier type on a grid tile.
    /// </summary>
    public static Dictionary<ScoreMultiplier, Color32> smTileColorMap = new Dictionary<ScoreMultiplier, Color32>()
    {
        { ScoreMultiplier.NONE, COLOR_NONE },
        { ScoreMultiplier.DL, COLOR_DL },
        { ScoreMultiplier.DW, COLOR_DW },
        { ScoreMultiplier.TL, COLOR_TL },
        { ScoreMultiplier.TW, COLOR_TW },
    };

    #endregion

    #region Member variables

    /// <summary>
    /// Remaining tile count per letter slot; UpdateLetterBag rebuilds it with 27 entries from
    /// alphabet.LettersFeed after racks are dealt.
    /// </summary>
    private int[] _letterBag;

    private string _player1Refid;
    private string _player1Name;
    private long _player1Score;
    private string _player1TileRack;

    private string _player2Refid;
    private string _player2Name;
    private long _player2Score;
    /// <summary>
    /// Letters currently held by the bot, kept in the same uppercase form as _player1TileRack.
    /// </summary>
    private string _botRack;

    //Moves history for the entire match
    private int _totalTurnCount;
    private string _lastPlayedBy;
    /// <summary>
    /// Moves keyed by round index (0 to NO_OF_ROUNDS - 1); AddMoveToMovesList allows one entry per
    /// round per side.
    /// </summary>
    private Dictionary<int, WordStrikeMove> _playerMoves;
    private Dictionary<int, WordStrikeMove> _opponentMoves;

    /// <summary>
    /// Set to -1 when the game starts
    /// </summary>
    private int _lastWsmUsedTurn;

    /// <summary>
    /// -1 initially
    /// </summary>
    private int _lastWordRevealUsedTurn = -1;
    /// <summary>
    /// One-based round number; it passes NO_OF_ROUNDS once the bot has played the last round, and
    /// CheckForGameCompletion relies on that.
    /// </summary>
    private int _currRound;

    /// <summary>
    /// Server-time deadline for the current turn, or -1 when Runtime.WordStrikeMoveTime is -1 (no
    /// timer).
    /// </summary>
    private long _turnTimeoutTs;

    private long _gameTimeoutTs;

    private bool _gameOver;

    #endregion
    #region Game data
    public static OnRoundChanged onRoundChanged;
    public delegate void OnRoundChanged(params object[] args);

    /// <summary>
    /// Note: monoInstance is never assigned or read in this class.
    /// </summary>
    UnityEngine.MonoBehaviour monoInstance;

    /// <summary>
    /// Event whose leaderboard receives medals; it is copied from WordStrikeManager when the game
    /// is created.
    /// </summary>
    private int eventId;

    /// <summary>
    /// Shared pool of undealt letters; dealing a rack consumes from it and returning a rack puts
    /// letters back.
    /// </summary>
    private Alphabet alphabet = new Alphabet();
    
    /// <summary>
    /// Row Index to multiplier Type of each column
    /// </summary>
    public Dictionary<int, List<ScoreMultiplier>> GridData;

    /// <summary>
    /// Row index to the integer values of the multipliers placed in that row; sorted, so
    /// GenerateGridData walks rows in ascending order. It is never cleared.
    /// </summary>
    private SortedDictionary<int, List<int>> rowScoreMultiplierMap = new SortedDictionary<int, List<int>>();


    private const string KEY_GAME_ID = "GameId";
    private const string KEY_PLAYER1_REFID = "Player1Refid";
    private const string KEY_PLAYER2_REFID = "Player2Refid";
    private const string KEY_LAST_PLAYED = "LastPlayed";
    private const string KEY_LAST_PLAYED_BY = "LastPlayedBy";
    private const string KEY_PLAYER_MOVES = "PlayerMoves";
    private const string KEY_OPPONENT_MOVES = "OpponentMoves";
    private const string KEY_TURN_TIMEOUT_TS = "TurnTimeoutTs";
    private const string KEY_GAME_TIMEOUT_TS = "GameTimeoutTs";
    private const string KEY_GAME_STATUS = "GameStatus";

    public const int NO_OF_ROUNDS = 4;
    private const int ALPHABET_COUNT = 26;
    private const int MIN_BOT_WORD_LENGTH = 3;
    private const int MAX_ROW_LENGTH = 7;
    private const int MIN_ROW_LENGTH = 2;

    #region BotMoveData
    /// <summary>
    /// Score band for the bot's word, set by CalculateAndUpdateBotMoveParameters: lower cap
    /// inclusive, upper cap exclusive.
    /// </summary>
    int botMoveScoreUpperCap;
    int botMoveScoreLowerCap;
    /// <summary>
    /// Set while a BackgroundWorker fills botPossibleMoves, so AreMovesGenerated does not report a
    /// half-built list.
    /// </summary>
    bool isBackgroundWorkerRunning = false;
    bool isBackgroundWorkerForSelfMovesRunning = false;

	/// <summary>
	/// Candidate words keyed by word length; GeneratePossibleMoves appends to them, and only
	/// ResetMoveParameters or the turn hooks clear them.
	/// </summary>
	Dictionary<int, List<string>> botPossibleMoves = new Dictionary<int, List<string>>();
	Dictionary<int, List<string>> playerPossibleMoves = new Dictionary<int, List<string>>();
    #endregion

    #endregion
    
    #region Properties

    public string Player1TileRack
    {
        get { return _player1TileRack; }
        set { _player1TileRack = value; }
    }

    public string BotRack
    {
        get { return _botRack; }
        set { _botRack = value; }
    }

    public int[] LetterBag
    {
        get { return _letterBag; }
        set { _letterBag = value; }
    }

    public string Player1Refid
    {
        get { return _player1Refid; }
        set { _player1Refid = value; }
    }

    public string Player1Name
    {
        get { return _player1Name; }
        set { _player1Name = value; }
    }

    public long Player1Score
    {
        get { return _player1Score; }
        set { _player1Score = value; }
    }

    public string Player2Refid
    {
        get { return _player2Refid; }
        set { _player2Refid = value; }
    }

    public string Player2Name
    {
        get { return _player2Name; }
        set { _player2Name = value; }
    }

    public long Player2Score
    {
        get { return _player2Score; }
        set { _player2Score = value; }
    }

    public int TotalTurnCount
    {
        get { return _totalTurnCount; }
        set { _totalTurnCount = value; }
    }

    public string LastPlayedBy
    {
        get { return _lastPlayedBy; }
        set { _lastPlayedBy = value; }
    }

    public Dictionary<int, WordStrikeMove> PlayerMoves
    {
        get { return _playerMoves; }
        set { _playerMoves = value; }
    }

    public Dictionary<int, WordStrikeMove> OpponentMoves
    {
        get { return _opponentMoves; }
        set { _opponentMoves = value; }
    }

    public int LastWsmUsedTurn
    {
        get { return _lastWsmUsedTurn; }
        set { _lastWsmUsedTurn = value; }
    }

    public int LastWordRevealUsedTurn
    {
        get { return _lastWordRevealUsedTurn; }
        set { _lastWordRevealUsedTurn = value; }
    }

    public int CurrRound
    {
        get { return _currRound; }
        set
        {
            // The event fires only on a real change, and only while the round is within the match.
            // Moving from 4 to 5 at the end raises nothing.
            if (_currRound != value)
            {
                _currRound = value;

                if (_currRound <= NO_OF_ROUNDS)
                    RaiseOnRoundChanged();
            }
        }
    }

    public long TurnTimeoutTs
    {
        get { return _turnTimeoutTs; }
        set { _turnTimeoutTs = value; }
    }

    public long GameTimeoutTs
    {
        get { return _gameTimeoutTs; }
        set { _gameTimeoutTs = value; }
    }

    public Alphabet Alphabet
    {
        get { return alphabet; }
    }

    public bool GameOver
    {
        get { return _gameOver; }
        set { _gameOver = value; }
    }

    #endregion

    #region EventRaisers

    public static void RaiseOnRoundChanged(params object[] args) 
    {
        // No subscribers means the round change is silently ignored.
        if (onRoundChanged != null)
        {
            onRoundChanged(args);
        }
    }

    #endregion

    #region Public_methods

    /// <summary>
    /// Creates a new game against a random bot.
    /// </summary>
    /// <returns>The new game.</returns>
    public static WordStrike CreateNewGame()
    {
        WordStrike newGame = new WordStrike();

        // Player 1 is always the local user; IsMyTurn compares LastPlayedBy against this same
        // SyncId.
        newGame._player1Refid = UserWrapper.SyncId;
        newGame._player1Score = 0;
        newGame._player1Name = Game.Name;
        newGame._player1TileRack = "";

        var firstRoundBot = UIController.instance.GetRandomBotInfo();
        newGame._player2Refid = firstRoundBot["refid"];
        newGame._player2Score = 0;
        newGame._player2Name = firstRoundBot["name"];
        newGame._botRack = "";

        // The id combines both refids and a timestamp, so two games against the same bot still get
        // distinct ids.
        newGame.GameId = newGame._player1Refid + "_" + newGame._player2Refid + "_nogid_" + PSUtil.GetCurrentTimestamp();
        
        newGame.LastPlayed = Game.ServerTime;
        // Marking the bot as the last player makes IsMyTurn true, so the user moves first.
        newGame._lastPlayedBy = newGame._player2Refid;
        
        newGame._totalTurnCount = 0;
        newGame._playerMoves = new Dictionary<int, WordStrikeMove>();
        newGame._opponentMoves = new Dictionary<int, WordStrikeMove>();

        /// Initialize alphabet / grid data here 
        newGame.InitGridAndLetterBag();

        newGame._lastWsmUsedTurn = -1;
        newGame._currRound = 1;

        if (Runtime.WordStrikeMoveTime != -1)
        {
            newGame._turnTimeoutTs = Game.ServerTime + Runtime.WordStrikeMoveTime;
            // Each round has two turns, so the whole game gets NO_OF_ROUNDS * 2 turn lengths; a
            // move time of 30 gives ServerTime + 240.
            newGame._gameTimeoutTs = Game.ServerTime + Runtime.WordStrikeMoveTime * NO_OF_ROUNDS * 2;
        }
        else
        {
            newGame._turnTimeoutTs = -1;
            newGame._gameTimeoutTs = -1;
        }

        newGame._gameOver = false;

        newGame.eventId = WordStrikeManager.Instance.currentEventId;
        return newGame;
    }
    #endregion Public_methods

    #region Private_methods
    /// <summary>
    /// Resets the letter bag to the default counts and pushes them into the alphabet. The grid is
    /// built only if none exists, because rowScoreMultiplierMap keeps appending on every
    /// GenerateGridData call.
    /// </summary>
    private void InitGridAndLetterBag()
    { 
        _letterBag = (int[])Constants.DEFAULT_LETTER_BAG.Clone();
        UpdateLettersList();
        if (GridData == null || GridData.Count == 0)
        {
            GenerateGridData();
        }
    }

    /// <summary>
    /// Returns the user's current tiles to the pool, then deals a new rack that is a whole word
    /// from the rack asset. That word is drawn at random until the pool can supply its letters, so
    /// the rack can always spell it. Its letters are shuffled so the word is not shown in order.
    /// </summary>
    private void SetUserRack()
    {
        string consumeTiles = _player1TileRack.ToUpper();
        foreach (char character in consumeTiles)
            alphabet.ConsumeLetterBack(character.ToString());

        string rackToSet = "";
        if (Game.HasSeenFTUE("WordStrikeFtueSequence"))
        {
            WordStrikeTileRackScriptableObject asset = WarsAssetLoader.instance.WordStrikeTileRackScriptableObject;
            var wordsToSet = asset.words;

            int letterSelector = UnityEngine.Random.Range(0, wordsToSet.Length);
            // CanPlayWord checks the pool without changing it, so retries leave the pool as it
            // was.
            while (!CanPlayWord(wordsToSet[letterSelector]))
                letterSelector = UnityEngine.Random.Range(0, wordsToSet.Length);

            rackToSet = wordsToSet[letterSelector].ToUpper();

            rackToSet = PSUtil.ShuffleString(rackToSet);
        }
        else
        {
            rackToSet = FTUE_TILE_RACK;
        }

        // Consuming the dealt letters here removes them from the pool before UpdateLetterBag
        // snapshots it.
        if (!string.IsNullOrEmpty(rackToSet))
        {
            foreach (char character in rackToSet)
                alphabet.ConsumeLetter(character.ToString());
        }

        _player1TileRack = rackToSet;
    }

    /// <summary>
    /// Same dealing as SetUserRack but for the bot, with no FTUE rack and no shuffle, since the
    /// bot's tile order is not shown.
    /// </summary>
    private void SetOpponentRack()
    {
        string consumeTiles = _botRack.ToUpper();
        foreach (char character in consumeTiles)
            alphabet.ConsumeLetterBack(character.ToString());

        string rackToSet = "";
        WordStrikeTileRackScriptableObject asset = WarsAssetLoader.instance.WordStrikeTileRackScriptableObject;
        var wordsToSet = asset.words;

        int letterSelector = UnityEngine.Random.Range(0, wordsToSet.Length);
        while (!CanPlayWord(wordsToSet[letterSelector]))
            letterSelector = UnityEngine.Random.Range(0, wordsToSet.Length);

        rackToSet = wordsToSet[letterSelector].ToUpper();

        if (!string.IsNullOrEmpty(rackToSet))
        {
            foreach (char character in rackToSet)
                alphabet.ConsumeLetter(character.ToString());
        }

        _botRack = rackToSet;
    }
    /// <summary>
    /// Recounts the bag from the letters still in the alphabet feed, so it must run after racks are
    /// dealt. Util.GetLetterBagIndexForCharacter maps each tile's first character to one of the 27
    /// slots.
    /// </summary>
    public void UpdateLetterBag()
    {
        _letterBag = new int[27];
        foreach(var tile in alphabet.LettersFeed)
        {
            int letter = Util.GetLetterBagIndexForCharacter(tile[0]);
            _letterBag[letter]++;
        }

        UpdateLettersList();
    }

    private void UpdateLettersList()
    {
        // Loaded games may not have an alphabet yet, so one is created before the bag counts are
        // applied.
        if (alphabet == null)
        {
            alphabet = new Alphabet();
        }

        alphabet.UpdateLettersList(_letterBag);
    }

    /// <summary>
    /// Calculates the value of a word - as a sum of values of each character
    ///  VALUES - 
    ///  Text Only - letter score as is
    ///  DW - Word Score gets doubled
    ///  DL - Letter Score gets doubled
    ///  TW - Word score gets tripled
    ///  TL - Letter Score Gets Tripled
    /// </summary>
    /// <returns>Score of the entire word</returns>
    public int CalculateRowScore(string word, int rowIndex)
    {
        var mapForRow = GridData[rowIndex];

        int wordMultiplier = 1;
        int wordScore = 0;
        for (int i = 0; i < word.Length; i++)
        {
            char t = word[i];
            t = char.ToUpper(t);

            var scoreType = mapForRow[i];

            int letterMultiplier = 1;
            switch (scoreType)
            {
                case ScoreMultiplier.DL:
                    letterMultiplier = 2;
                    break;
                case ScoreMultiplier.TL:
                    letterMultiplier = 3;
                    break;
                case ScoreMultiplier.DW:
                    wordMultiplier *= 2;
                    break;
                case ScoreMultiplier.TW:
                    wordMultiplier *= 3;
                    break;
                default:
                    break;
            }
            // Subtracting 65 maps 'A' to index 0, so the word may contain only letters A to Z.
            wordScore += (letterMultiplier * Constants.LETTER_SCORE[t - 65]);
        }

        wordScore = wordMultiplier * (wordScore);

        // Using the whole rack width earns a flat 35 points, added after the word multiplier and
        // so never multiplied.
        if (word.Length == MAX_ROW_LENGTH)
            wordScore += 35;

        return wordScore;
    }

    /// <summary>
    /// Checks whether the pool can supply every letter of the word, counting repeats, by consuming
    /// each letter in turn. Whether or not it succeeds, it returns exactly the letters it took,
    /// leaving the pool unchanged.
    /// </summary>
    private bool CanPlayWord(string word)
    {
        word = word.ToUpper();

        int encounteredTiles = 0;

        bool canPlayWord = true;
        foreach (var letter in word)
        {
            // Consuming as it goes makes a repeated letter fail once the pool runs out of copies,
            // e.g. "EE" with a single E left.
            if (!alphabet.LettersFeed.Contains(letter.ToString()))
            {
                canPlayWord = false;
                break;
            }
            alphabet.ConsumeLetter(letter.ToString());

            encounteredTiles++;
        }

        //Add Back These letters
        if (encounteredTiles > 0)
        {
            // Only the first encounteredTiles letters were consumed, so only those are returned,
            // in the same order.
            foreach (var letter in word)
            {
                alphabet.ConsumeLetterBack(letter.ToString());
                encounteredTiles--;
                if (encounteredTiles == 0)
                    break;
            }
        }

        return canPlayWord;
    }

    /// <summary>
    /// Appends the multiplier's integer value to the row's list; the grid string later stores these
    /// same integers as digits.
    /// </summary>
    private void CheckAndAddDataInGridMap(ScoreMultiplier scoreMultiplierType, int rowIndex)
    {
        int colIndex = (int)scoreMultiplierType;

        List<int> tempValues = rowScoreMultiplierMap.ContainsKey(rowIndex) ? rowScoreMultiplierMap[rowIndex] : new List<int>();

        tempValues.Add(colIndex);
        rowScoreMultiplierMap[rowIndex] = tempValues;
    }

    /// <summary>
    /// Builds a random grid: rows 0 and 1 get three multipliers, rows 2 and 3 get four. Multipliers
    /// with integer value 1 or 2 go to a free cell chosen between 0 and 5, and values 3 or 4 go to
    /// a free cell chosen between 5 and MAX_ROW_LENGTH, so stronger ones sit toward the end of the
    /// row. Each row is written as seven digits followed by ';' and decoded by EncodeGrid.
    /// </summary>
    public void GenerateGridData()
    {
        //Row : 0
        CheckAndAddDataInGridMap(ScoreMultiplier.DL, 0);
        CheckAndAddDataInGridMap(ScoreMultiplier.DW, 0);
        CheckAndAddDataInGridMap(ScoreMultiplier.TL, 0);

        //Row : 1
        CheckAndAddDataInGridMap(ScoreMultiplier.DL, 1);
        CheckAndAddDataInGridMap(ScoreMultiplier.TW, 1);
        CheckAndAddDataInGridMap(ScoreMultiplier.TL, 1);

        //Row : 2
        CheckAndAddDataInGridMap(ScoreMultiplier.DL, 2);
        CheckAndAddDataInGridMap(ScoreMultiplier.DW, 2);
        CheckAndAddDataInGridMap(ScoreMultiplier.TL, 2);
        CheckAndAddDataInGridMap(ScoreMultiplier.TW, 2);

        //Row : 3
        CheckAndAddDataInGridMap(ScoreMultiplier.DL, 3);
        CheckAndAddDataInGridMap(ScoreMultiplier.DW, 3);
        CheckAndAddDataInGridMap(ScoreMultiplier.TL, 3);
        CheckAndAddDataInGridMap(ScoreMultiplier.TW, 3);

        if(rowScoreMultiplierMap.Count != 4)
        {
            Debug.LogError("Something wrong with logic.. Please check where it is broken");
        }

        var keysForRows = rowScoreMultiplierMap.Keys.ToList();
        keysForRows.Sort();

        StringBuilder sb = new StringBuilder();
        foreach (var values in rowScoreMultiplierMap)
        {
            List<int> gridRow = new List<int>();
            var tempValues = values.Value;

            // Cells left at 0 become (ScoreMultiplier)0 when decoded.
            int sizeOfRow = 7;
            for(int i = 0; i < sizeOfRow; i++)
            {
                gridRow.Add(0);
            }

            for(int i = 0; i < tempValues.Count; i++)
            {
                if(tempValues[i] == 1 || tempValues[i] == 2)
                {
                    int index = PSUtil.getRandomIntInRange(0, 5);
                    // Draws again until an empty cell is hit. Each row places at most two values
                    // of 3 or 4, which fits the two cells at the end.
                    while(gridRow[index] != 0)
                    {
                        index = PSUtil.getRandomIntInRange(0, 5);
                    }

                    gridRow[index] = tempValues[i];
                    
                }else if(tempValues[i] == 3 || tempValues[i] == 4)
                {
                    int index = PSUtil.getRandomIntInRange(5, MAX_ROW_LENGTH);
                    while (gridRow[index] != 0)
                    {
                        index = PSUtil.getRandomIntInRange(5, MAX_ROW_LENGTH);
                    }

                    gridRow[index] = tempValues[i];
                }
            }
            
            var genString = string.Join("", gridRow.ToArray());

            sb.Append(genString);

            sb.Append(";");
        }
        
        Debug.LogError("Sb is : " + sb.ToString());
        GridData = EncodeGrid(sb.ToString());
    }

    /// <summary>
    /// Reverses the grid string: rows split on ';' (empty pieces dropped), and each character is
    /// parsed as one digit and cast to ScoreMultiplier. A non-digit parses as 0. Rows are numbered
    /// by their position in the string.
    /// </summary>
    private Dictionary<int, List<ScoreMultiplier>> EncodeGrid(string gridData)
    {
        Dictionary<int, List<ScoreMultiplier>> decodedGrid = new Dictionary<int, List<ScoreMultiplier>>();

        string[] rows = gridData.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        for(int i = 0; i < rows.Length; i++)
        {
            var row = rows[i];

            List<ScoreMultiplier> rowData = new List<ScoreMultiplier>();
            for(int j = 0; j < row.Length; j++)
            {
                int tempInt;
                int.TryParse(row[j].ToString(), out tempInt);
                ScoreMultiplier var = (ScoreMultiplier)tempInt;
                rowData.Add(var);
            }

            decodedGrid[i] = rowData;
        }

        return decodedGrid;
    }

    /// <summary>
    /// Returns false, changing nothing, if that side already has a move for the round. This is what
    /// stops a word from being played twice in the same row.
    /// </summary>
    public bool AddMoveToMovesList(WordStrikeMove mv, int round, bool forOpponent)
    {
        if (forOpponent)
        {
            if (!_opponentMoves.ContainsKey(round))
            {
                _opponentMoves.Add(round, mv);
                return true;
            }
        }
        else
        {
            if (!_playerMoves.ContainsKey(round))
            {
                _playerMoves.Add(round, mv);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Records a move and applies all its effects. If the row already holds a move for that side,
    /// it returns without scoring or passing the turn. Otherwise it adds the score, stamps the time
    /// and turn count, resets the turn timer, removes the word's tiles from the rack and fires the
    /// state-machine event that hands the turn to the other side.
    /// </summary>
    public void PlayTurn(int rowIndex, WordStrikeMove mv, bool forOpponent)
    {
        bool added = AddMoveToMovesList(mv, rowIndex, forOpponent);

        if (!added)
        {
            return;
        }

        if (forOpponent)
        {
            Player2Score += mv.WordScore;
            LastPlayedBy = Player2Refid;
        }
        else
        {
            Player1Score += mv.WordScore;
            LastPlayedBy = Player1Refid;

            Track.TrackCounter("score", WordStrikeManager.Instance.GetGameIdForTracking(this), (rowIndex + 1).ToString(), mv.WordScore.ToString(), Player1Score.ToString(), "1", Player2Refid);

            Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(this), "play", (rowIndex + 1).ToString(), mv.WordPlayed, mv.WordScore.ToString(), Player2Refid);
        }

        LastPlayed = Game.ServerTime;
        TotalTurnCount += 1;

        if (Runtime.WordStrikeMoveTime != -1)
        {
            // The extra 1 on top of the move time gives the next turn a slightly longer deadline
            // than CreateNewGame's first one.
            TurnTimeoutTs = Game.ServerTime + Runtime.WordStrikeMoveTime + 1;
        }
        else
        {
            TurnTimeoutTs = -1;
        }

        // Runs before the "move" tracking call, so the rack tracked below is what remains after
        // the word was removed.
        ConsumeWordFromRack(mv.WordPlayed, forOpponent);

        if (!forOpponent)
        {
            Track.TrackCounter("move", WordStrikeManager.Instance.GetGameIdForTracking(this), (rowIndex + 1).ToString(),
               ConvertInStringArray(Player1TileRack), ConvertInStringArray(mv.WordPlayed), GetBonusTilesUsed(rowIndex, mv.WordPlayed), Player2Refid);
        }

        if (forOpponent)
        {
            WordStrikeManager.Instance.StateMachineManager.ApplyTurn(this, StateMachine.MiniGameStateMachineManager.Events.PassToPlayer);
        }
        else
        {
            WordStrikeManager.Instance.StateMachineManager.ApplyTurn(this, StateMachine.MiniGameStateMachineManager.Events.PassToBot);
            WordStrikeManager.Instance.TurnCountSinceLastAd++;
        }
    }

    /// <summary>
    /// Turns "ABC" into "A,B,C" for tracking.
    /// </summary>
    private string ConvertInStringArray(string word)
    {
        string convertedString = string.Empty;
        char[] tileArray = word.ToCharArray();

        convertedString = string.Join(",", tileArray);

        return convertedString;
    }

    /// <summary>
    /// Lists the non-NONE multipliers under the cells the word covers, each followed by '-'; a row
    /// index of -1 yields an empty string.
    /// </summary>
    private string GetBonusTilesUsed(int rowIndex = -1, string wordPlayed = "")
    {
        string bonusTilesUsed = string.Empty;
        if(rowIndex != -1)
        {
            var gridData = GridData[rowIndex];

            for(int i = 0; i < wordPlayed.Length; i++)
            {
                var bonusTile = gridData[i];
                if(bonusTile != ScoreMultiplier.NONE)
                {
                    bonusTilesUsed += bonusTile.ToString() + "-";
                }
            }
        }

        return bonusTilesUsed;
    }

    /// <summary>
    /// Removes one rack tile for each letter of the word and keeps the rest in order. For example,
    /// rack "SBRAVEH" with word "BRAVE" leaves "SH". Word letters missing from the rack are
    /// ignored.
    /// </summary>
    private void ConsumeWordFromRack(string word, bool bot = false)
    {
        word = word.ToUpper();

        string rack = bot ? _botRack : _player1TileRack;

        int[] wordCount = new int[ALPHABET_COUNT];
        string newRack = "";

        foreach (char t in word)
        {
            wordCount[t - 65]++;
        }

        foreach (char t in rack)
        {
            if (wordCount[t - 65] > 0)
            {
                wordCount[t - 65]--;
            }
            else
            {
                newRack += t;
            }
        }

        if (bot)
        {
            BotRack = newRack;
        }
        else
        {
            Player1TileRack = newRack;
        }
    }

    /// <summary>
    /// Returns the score of the first character. Any character outside A to Z after uppercasing
    /// reads index 26, so LETTER_SCORE needs 27 entries.
    /// </summary>
    public static int GetLetterScore(string c)
    {
        c = c.ToUpper();

        int charIndex = (int)(c[0]) - 65;

        if (charIndex >= 0 && charIndex < ALPHABET_COUNT)
            return Constants.LETTER_SCORE[charIndex];
        else
            return Constants.LETTER_SCORE[ALPHABET_COUNT];
    }

    /// <summary>
    /// Adjusts the player's level (1 to 4) after a result. A win raises the win streak and lowers
    /// the loss streak, a loss does the opposite, and a draw leaves both. Promotion is checked
    /// first: reaching the win streak in MiniGameBotDifficulty[level - 1][2] below level 4 moves up
    /// a level. Otherwise a loss streak of exactly 2 moves down. Either change resets both streaks,
    /// and the result is clamped to 1 to 4.
    /// </summary>
    private void UpdatePlayerLevelParameters(CompletionType completionType)
    {
        if (completionType == CompletionType.LOST)
        {
            WordStrikeManager.Instance.PlayerLossStreak++;
            WordStrikeManager.Instance.PlayerWinStreak--;

        }
        else if (completionType == CompletionType.WON)
        {
            WordStrikeManager.Instance.PlayerWinStreak++;
            WordStrikeManager.Instance.PlayerLossStreak--;
        }

        // Reads the level before it changes, so the required win streak is the one for the current
        // league.
        var currLeagueParams = Runtime.MiniGameBotDifficulty[WordStrikeManager.Instance.PlayerLevel - 1];
        int winStreakRequireToMoveUp = currLeagueParams[2];

        if (WordStrikeManager.Instance.PlayerLevel < 4 && WordStrikeManager.Instance.PlayerWinStreak == winStreakRequireToMoveUp)
        {
            WordStrikeManager.Instance.PlayerWinStreak = 0;
            WordStrikeManager.Instance.PlayerLossStreak = 0;
            WordStrikeManager.Instance.PlayerLevel += 1;
        }
        else if (WordStrikeManager.Instance.PlayerLossStreak == 2)
        {
            WordStrikeManager.Instance.PlayerWinStreak = 0;
            WordStrikeManager.Instance.PlayerLossStreak = 0;
            WordStrikeManager.Instance.PlayerLevel -= 1;
        }

        if (WordStrikeManager.Instance.PlayerLevel > 4)
            WordStrikeManager.Instance.PlayerLevel = 4;
        else if (WordStrikeManager.Instance.PlayerLevel < 1)
            WordStrikeManager.Instance.PlayerLevel = 1;
    }

    /// <summary>
    /// Adds medals for the user and posts a matching score for the bot on the event leaderboard. A
    /// win gives the user WordStrikeMedalCount[0] and the bot [1]; a loss gives the user [1] and
    /// the bot [0]; a draw gives both [2]. The rank is read before and after so the change can be
    /// tracked.
    /// </summary>
    private void GrantMedalsOnGameEnd(CompletionType type)
    {
        int userScore = 0;
        if (type == CompletionType.WON)
        {
            WordStrikeManager.Instance.Medals += Runtime.WordStrikeMedalCount[0];
            userScore = Runtime.WordStrikeMedalCount[1];
        }
        else if (type == CompletionType.DRAW)
        {
            WordStrikeManager.Instance.Medals += Runtime.WordStrikeMedalCount[2];
            userScore = Runtime.WordStrikeMedalCount[2];
        }
        else
        {
            WordStrikeManager.Instance.Medals += Runtime.WordStrikeMedalCount[1];
            userScore = Runtime.WordStrikeMedalCount[0];
        }

        int prevUsrRank = EventsDataManager.EventDataMap[eventId].GetUserRank();
        EventsDataManager.UpdateUserLeaderboardScoreForEvent(eventId, WordStrikeManager.Instance.Medals);

        EventsDataManager.AddLeaderboardScoreForBot(eventId, Player2Refid, userScore);

        int currUserRank = EventsDataManager.EventDataMap[eventId].GetUserRank();
        string userLeaderboard = EventsDataManager.EventDataMap[eventId].LeaderboardBucketId;

        Track.TrackCounter("events", "leaderboard", "rank", eventId.ToString(), userLeaderboard, currUserRank.ToString(), prevUsrRank.ToString());
    }

    /// <summary>
    /// Sets the bot's score band as percentages of the player's latest word score. Difficulty
    /// entries 0 and 1 are the lower and upper percent; with 60 and 100 and a player word of 20,
    /// the band is 12 up to but not including 20.
    /// </summary>
    public void CalculateAndUpdateBotMoveParameters()
    {
        var data = Runtime.MiniGameBotDifficulty[WordStrikeManager.Instance.PlayerLevel - 1];
        float fraction1 = ((float)data[0]) / 100;
        float fraction2 = ((float)data[1]) / 100;

        if (PlayerMoves.Count < 1)
        {
            Debug.LogError("Cannot UpdateBotMove parameters since no player moves found");
            return;
        }

        // Moves are keyed by round index, so Count - 1 is the key of the most recent round when
        // rounds are played in order.
        int wordScore = PlayerMoves[PlayerMoves.Count - 1].WordScore;

        botMoveScoreLowerCap = (int)(fraction1 * wordScore);
        botMoveScoreUpperCap = (int)(fraction2 * wordScore);
    }

    /// <summary>
    /// DoWork handler for a BackgroundWorker. The flag brackets the search so AreMovesGenerated,
    /// called elsewhere, waits for the whole result; the game itself is passed back as the worker's
    /// result.
    /// </summary>
    public void GenerateBotMoves(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
        isBackgroundWorkerRunning = true;
        GeneratePossibleMoves(MAX_ROW_LENGTH, false);
        isBackgroundWorkerRunning = false;

        e.Result = this;
    }

    public void GenerateSelfMoves(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
        isBackgroundWorkerForSelfMovesRunning = true;
        GeneratePossibleMoves(MAX_ROW_LENGTH, true);
        isBackgroundWorkerForSelfMovesRunning = false;

        e.Result = this;
    }

    /// <summary>
    /// True only when the bot search has finished, found at least one word, and
    /// WordStrikeBotMoveManager is working on this same game.
    /// </summary>
    public bool AreMovesGenerated()
    {
        if (!isBackgroundWorkerRunning && WordStrikeBotMoveManager.instance != null && botPossibleMoves.Count > 0)
        {
            if (WordStrikeBotMoveManager.instance.gameToPerform.GameId == this.GameId)
                return true;
        }
        return false;
    }

    public bool AreSelfMovesGenerated()
    {
        if (!isBackgroundWorkerForSelfMovesRunning && WordStrikeSelfMoveManager.Instance != null && playerPossibleMoves.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the bot's word for the current round's row in three tiers. First, a random word of at
    /// least three letters scoring inside the band. Failing that, the lowest-scoring word of at
    /// least three letters at or above the upper cap. Failing that, a random word from the rest,
    /// which are those below the lower cap or shorter than three letters. Returns null when no
    /// candidates were generated.
    /// </summary>
    public WordStrikeMove GetMoveToPlay()
    {
        int rowToPlayMoveOn = -1;

        List<WordStrikeMove> validMoves = new List<WordStrikeMove>();
        List<WordStrikeMove> backUpInvalidMoves = new List<WordStrikeMove>();
        List<WordStrikeMove> backUpValidMoveWithoutLowerCap = new List<WordStrikeMove>();

        // Rounds are one-based but grid rows are zero-based.
        int roundNumberToUse = CurrRound - 1;
        CalculateAndUpdateBotMoveParameters();

        try
        {
            for (int wordLength = MIN_ROW_LENGTH; wordLength <= MAX_ROW_LENGTH; wordLength++)
            {
                if (!botPossibleMoves.ContainsKey(wordLength))
                    continue;

                foreach (var mv in botPossibleMoves[wordLength])
                {
                    int moveScore = CalculateRowScore(mv, roundNumberToUse);

                    bool alreadyAdded = false;
                    if (moveScore < botMoveScoreUpperCap && moveScore >= botMoveScoreLowerCap && mv.Length >= MIN_BOT_WORD_LENGTH)
                    {
                        rowToPlayMoveOn = roundNumberToUse;
                        validMoves.Add(new WordStrikeMove(WordStrikeMoveType.WORD, moveScore, mv, rowToPlayMoveOn));
                        alreadyAdded = true;
                    }
                    else if (moveScore >= botMoveScoreUpperCap && mv.Length >= MIN_BOT_WORD_LENGTH)
                    {
                        backUpInvalidMoves.Add(new WordStrikeMove(WordStrikeMoveType.WORD, moveScore, mv, rowToPlayMoveOn));
                        alreadyAdded = true;
                    }

                    if (!alreadyAdded)
                    {
                        backUpValidMoveWithoutLowerCap.Add(new WordStrikeMove(WordStrikeMoveType.WORD, moveScore, mv, rowToPlayMoveOn));
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in GetBotMove : " + e.Message);
        }

        // Backup moves are only needed when no in-band move exists, so they are sorted only then.
        // Ascending order makes index 0 the closest score above the band.
        if (validMoves.Count < 1)
        {
            backUpInvalidMoves.Sort((x, y) => x.WordScore.CompareTo(y.WordScore));
        }

        WordStrikeMove moveToReturn = GetRandomMove(validMoves);

        if (moveToReturn == null)
        {
            moveToReturn = backUpInvalidMoves.Count > 0 ? backUpInvalidMoves[0] : null;
        }

        if (moveToReturn == null)
        {
            moveToReturn = GetRandomMove(backUpValidMoveWithoutLowerCap);
        }

        return moveToReturn;
    }

    /// <summary>
    /// Returns a uniformly random element, or null for an empty list.
    /// </summary>
    private WordStrikeMove GetRandomMove(List<WordStrikeMove> moves)
    {
        WordStrikeMove moveToReturn = null;
        if (moves.Count > 0)
        {
            int index = PSUtil.getRandomIntInRange(0, moves.Count);
            moveToReturn = moves[index];
        }

        return moveToReturn;
    }

    /// <summary>
    /// Clears the bot's candidates and band between turns so the next bot turn starts from an empty
    /// candidate list.
    /// </summary>
    private void ResetMoveParameters()
    {
        botPossibleMoves.Clear();
        botMoveScoreLowerCap = 0;
        botMoveScoreUpperCap = 0;
    }

    /// <summary>
    /// Fills the bot's or the player's candidate map with every listed word of length
    /// MIN_ROW_LENGTH to maxLength that the rack's letter counts can cover and that is not in
    /// EXPLICIT_WORDS. It appends without clearing, so callers must clear the map first to avoid
    /// duplicates. An empty rack logs an error and adds nothing.
    /// </summary>
    public void GeneratePossibleMoves(int maxLength = MAX_ROW_LENGTH, bool playerMoves = false)
    {
        if (playerMoves && string.IsNullOrEmpty(Player1TileRack))
        {
            Debug.LogError("Generate Possible Moves called for an Empty Rack");
            return;
        }
        else if (!playerMoves && string.IsNullOrEmpty(BotRack))
        {
            Debug.LogError("Generate Possible Moves called for an Empty Rack");
            return;
        }

        string generateForRack;
        if (playerMoves)
        {
            generateForRack = Player1TileRack;
        }
        else
        {
            generateForRack = BotRack;
        }
        var wordsAsset = WordStrikeManager.Instance.WordStrikeWordListScriptableObject;
        var wordsList = wordsAsset.words;

        var rackLetterCountMap = GetLetterCountMap(generateForRack);
        for (int i = 0; i < wordsList.Length; i++)
        {
            string word = wordsList[i];
            int wordLength = word.Length;

            if (wordLength < MIN_ROW_LENGTH || wordLength > maxLength)
                continue;

            var wordCountMap = GetLetterCountMap(word);
            bool canMakeWord = MatchLetterCountMap(rackLetterCountMap, wordCountMap);
            if (canMakeWord && !WordStrikeManager.Instance.EXPLICIT_WORDS.Contains(word))
            {
                if (!playerMoves)
                {
					if (botPossibleMoves.ContainsKey(wordLength))
					{
						var list = botPossibleMoves[wordLength];
						list.Add(word);
						botPossibleMoves[wordLength] = list;
					}
					else
					{
						botPossibleMoves.Add(wordLength, new List<string> { word });
					}
				}
				else
				{
					if (playerPossibleMoves.ContainsKey(wordLength))
					{
						var list = playerPossibleMoves[wordLength];
						list.Add(word);
						playerPossibleMoves[wordLength] = list;
					}
					else
					{
						playerPossibleMoves.Add(wordLength, new List<string> { word });
					}
				}
            }
        }
    }

    /// <summary>
    /// Counts letters a to z in a 26-slot array after lowercasing; any other character is skipped.
    /// </summary>
    public int[] GetLetterCountMap(string word)
    {
        word = word.ToLower();

        int[] wordCount = new int[ALPHABET_COUNT];
        for (int i = 0; i < word.Length; i++)
        {
            char t = word[i];
            if ((t - 97) >= 0 && (t - 97) < ALPHABET_COUNT)
                wordCount[(t - 97)]++;
        }

        return wordCount;
    }

    /// <summary>
    /// True when count1 has at least as many of every letter as count2. Rack "SBRAVEH" covers
    /// "SHAVE" but not "BEES", which needs two E.
    /// </summary>
    public bool MatchLetterCountMap(int[] count1, int[] count2)
    {
        for (int i = 0; i < ALPHABET_COUNT; i++)
        {
            if (count1[i] == 0 && count2[i] > 0)
                return false;

            if (count1[i] < count2[i])
                return false;
        }

        return true;
    }

    public bool IsMyTurn()
    {
        // Any LastPlayedBy other than the local user, including the bot's refid set at creation,
        // means the user moves.
        return LastPlayedBy != UserWrapper.SyncId;
    }

    /// <summary>
    /// Best score the user's rack could make on the current round's row using the full word list.
    /// Unlike GeneratePossibleMoves, it does not skip EXPLICIT_WORDS. An empty rack returns 0.
    /// </summary>
    public int GetMaxPossibleWordScore()
    {
        if (string.IsNullOrEmpty(Player1TileRack))
        {
            Debug.LogError("Empty Rack");
            return 0;
        }

        var letterCount = GetLetterCountMap(Player1TileRack);
        var wordsAsset = WordStrikeManager.Instance.WordStrikeWordListScriptableObject;
        var wordsList = wordsAsset.words;

        int maxScore = 0;
        for (int i = 0; i < wordsList.Length; i++)
        {
            string word = wordsList[i];
            int wordLength = word.Length;

            if (wordLength < MIN_ROW_LENGTH || wordLength > MAX_ROW_LENGTH)
                continue;

            var wordCountMap = GetLetterCountMap(word);
            bool canMakeWord = MatchLetterCountMap(letterCount, wordCountMap);
            if (canMakeWord)
            {
               maxScore = Mathf.Max(maxScore, CalculateRowScore(word, CurrRound - 1));
            }
        }

        return maxScore;
    }

    /// <summary>
    /// Refills swapped tiles from the pool. If the pool is empty or allocation returns nothing, the
    /// rack is kept unchanged.
    /// </summary>
    public string GenerateNewLettersForRackAfterSwap(string tempRack, HashSet<string> swappedTiles)
    {
        string rack = "";
        if (alphabet.LettersFeed.Count > 0)
        {
            rack = alphabet.AllocateRandomLettersAfterSwap(tempRack, swappedTiles, false);
        }

        return string.IsNullOrEmpty(rack) ? tempRack : rack;
    }

    #endregion Private_methods

    #region ObjectStorage

    /// <summary>
    /// Writes only ids, timestamps, both move histories and status; scores, names, racks, round and
    /// letter bag are not part of this object.
    /// </summary>
    public JSONObject GetJsonObject()
    {
        JSONObject obj = new JSONObject();

        obj.AddField(KEY_GAME_ID, GameId);
        obj.AddField(KEY_PLAYER1_REFID, _player1Refid);
        obj.AddField(KEY_PLAYER2_REFID, _player2Refid);
        obj.AddField(KEY_LAST_PLAYED, LastPlayed);
        obj.AddField(KEY_LAST_PLAYED_BY, _lastPlayedBy);
        // "[.]" separates entries and "[,]" separates key from value; FetchMovesDictFromString
        // must split with the same pair.
        obj.AddField(KEY_PLAYER_MOVES, PSUtil.ConvertAnyDictToString<int, WordStrikeMove>(_playerMoves, "[.]", "[,]"));
        obj.AddField(KEY_OPPONENT_MOVES, PSUtil.ConvertAnyDictToString<int, WordStrikeMove>(_opponentMoves, "[.]", "[,]"));
        obj.AddField(KEY_TURN_TIMEOUT_TS, _turnTimeoutTs);
        obj.AddField(KEY_GAME_TIMEOUT_TS, _gameTimeoutTs);
        obj.AddField(KEY_GAME_STATUS, GameStatus.ToString());

        return obj;
    }

    /// <summary>
    /// Rebuilds a move history from the string written by GetJsonObject. A key that fails to parse
    /// becomes round 0, and each value is handed to WordStrikeMove.SetMoveFromString.
    /// </summary>
    private Dictionary<int, WordStrikeMove> FetchMovesDictFromString(string moveData)
    {
        Dictionary<int, WordStrikeMove> toRet = new Dictionary<int, WordStrikeMove>();
        Dictionary<string, string> toParse = PSUtil.ConvertStringToStringDictionary(moveData, "[.]", "[,]");
        foreach (var entry in toParse)
        {
            int currEntry;
            WordStrikeMove obj = new WordStrikeMove();

            int.TryParse(entry.Key, out currEntry);
            toRet.Add(currEntry, obj);
            toRet[currEntry].SetMoveFromString(entry.Value);
        }
        return toRet;
    }

    /// <summary>
    /// A missing field throws inside the try, which is logged, and any fields assigned before it
    /// keep their new values. An unknown status string leaves the enum at its default value.
    /// </summary>
    public void LoadFromJson(JSONObject data)
    {
        try
        {
            GameId = data.GetField(KEY_GAME_ID).str;
            _player1Refid = data.GetField(KEY_PLAYER1_REFID).str;
            _player2Refid = data.GetField(KEY_PLAYER2_REFID).str;
            LastPlayed = data.GetField(KEY_LAST_PLAYED).i;
            _lastPlayedBy = data.GetField(KEY_LAST_PLAYED_BY).str;
            _playerMoves = FetchMovesDictFromString(data.GetField(KEY_PLAYER_MOVES).str);
            _opponentMoves = FetchMovesDictFromString(data.GetField(KEY_OPPONENT_MOVES).str);
            TurnTimeoutTs = data.GetField(KEY_TURN_TIMEOUT_TS).i;
            GameTimeoutTs = data.GetField(KEY_GAME_TIMEOUT_TS).i;
            StateMachine.MiniGameStateMachineManager.GameStates tempParsedEnum;
            Enum.TryParse(data.GetField(KEY_GAME_STATUS).str, out tempParsedEnum);
            GameStatus = tempParsedEnum;
        }
        catch (Exception e)
        {
            Debug.LogError("WordStrike : " + e.Message);
        }
    }

    #endregion ObjectStorage

    #region SelfMovesHandling

    /// <summary>
    /// The candidate map is cleared first because GeneratePossibleMoves only appends, and the old
    /// rack's words would otherwise remain.
    /// </summary>
    public void ReComputeWordRevealMovesAfterSwap()
    {
        playerPossibleMoves.Clear();
        WordStrikeSelfMoveManager.Instance.ComputeMovesForGame(WordStrikeManager.Instance.CurrentGame, null);
    }

    #endregion SelfMovesHandling

    #region IMiniGameInterface

    /// <summary>
    /// The game is complete after a resignation (GameOver already set), or once the round counter
    /// has passed the last round and both sides have four recorded moves.
    /// </summary>
    public override bool CheckForGameCompletion()
    {
        if (GameOver)
            return true;

        if (CurrRound > NO_OF_ROUNDS)
        {
            if(PlayerMoves.Count == 4 && OpponentMoves.Count == 4)
            {
                GameOver = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs when the player's turn begins. In round 1 it deals both racks and only then snapshots
    /// the bag, so the bag excludes both racks. It also starts the user's own candidate search for
    /// word reveal, makes sure a game screen is showing, and enables the current row.
    /// </summary>
    public override void PerformPlayerTurnStateEntryTasks()
    {
        if (CurrRound == 1)
        {
            SetUserRack();
            SetOpponentRack();
            UpdateLetterBag();
        }

        WordStrikeSelfMoveManager.Instance.ComputeMovesForGame(WordStrikeManager.Instance.CurrentGame, null);

        // The start screen is shown when the gameboard is not on top, or when a game-over screen
        // is.
        if (!PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameboardScreen)) || PSScreenManager.IsTopBaseScreenOfType(typeof(WSGameOverScreen)))
        {
            PSScreenManager.ShowScreen<WSGameStartScreen>(this);
        }

        if (CurrRound <= NO_OF_ROUNDS)
        {
            WSGameboardScreen.RaiseOnEnableGridRow(CurrRound - 1, false);
        }

        if (CurrRound > 1)
        {
            WSGameboardScreen.RaiseOnTileReInit(false, false);
        }

        WordStrikeManager.Instance.UpdateEventEncodedString();
    }

    /// <summary>
    /// Runs when the player's turn ends: drops the player's candidates, deals a fresh user rack for
    /// the next round unless this was the last, then starts the bot's candidate search over its
    /// current rack.
    /// </summary>
    public override void PerformPlayerTurnStateExitTasks()
    {
        playerPossibleMoves.Clear();

        if (CurrRound < NO_OF_ROUNDS)
        {
            SetUserRack();
            UpdateLetterBag();

            WSGameboardScreen.RaiseOnTileReInit(true , true);
        }

        WordStrikeBotMoveManager.instance.ComputeMovesForGame(WordStrikeManager.Instance.CurrentGame, MAX_ROW_LENGTH, null);
        WordStrikeManager.Instance.UpdateEventEncodedString();
    }

    /// <summary>
    /// Delays the bot's visible move by a random time between 5 and the move time, or a fixed 3
    /// when turns are untimed.
    /// </summary>
    public override void PerformBotTurnStateEntryTasks()
    {
        int moveTime;
        if (Runtime.WordStrikeMoveTime != -1)
        {
            moveTime = PSUtil.getRandomIntInRange(5, Runtime.WordStrikeMoveTime);
        }
        else
        {
            moveTime = 3;
        }

        if (CurrRound <= NO_OF_ROUNDS)
        {
            WSGameboardScreen.RaiseOnEnableGridRow(CurrRound - 1, true);
        }

        WSGameboardScreen.RaiseOnBotTurnPlayed(moveTime);

    }

    /// <summary>
    /// Runs after the bot plays. It clears bot search data, advances the round (raising
    /// onRoundChanged while within the match) and deals the bot its next rack. The rack is dealt
    /// before the next player turn begins.
    /// </summary>
    public override void PerformBotTurnStateExitTasks()
    {
        ResetMoveParameters();

        CurrRound++;

        SetOpponentRack();
        UpdateLetterBag();
        WordStrikeBotMoveManager.instance.ResetGameToPerform();
    }

    /// <summary>
    /// Decides the result only after GameOver is set. Past the last round it compares scores; a
    /// game ended earlier can only have been resigned, so it counts as LOST. It returns NONE and
    /// logs if the game is not over.
    /// </summary>
    public override CompletionType GetGameCompletionType()
    {
        CompletionType completionType = CompletionType.NONE;
        if (GameOver)
        {
            if (CurrRound > NO_OF_ROUNDS)
            {
                if (Player1Score > Player2Score)
                    completionType = CompletionType.WON;
                else if (Player1Score == Player2Score)
                    completionType = CompletionType.DRAW;
                else
                    completionType = CompletionType.LOST;

                Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(this), "end", "word_strike", "finish", completionType.ToString().ToLower(), Player2Refid);
            }
            else
            {
                completionType = CompletionType.LOST;

                Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(this), "end", "word_strike", "resign", completionType.ToString().ToLower(), Player2Refid);
            }
        }
        else
        {
            Debug.LogError("WordStrike : Game not complete yet and completion type is requested");
        }

        return completionType;
    }

    /// <summary>
    /// Settles a finished game in order: status, player level, then medals. The leaderboard rank is
    /// read before GrantMedalsOnGameEnd changes it, so the game-over popup can show the change.
    /// </summary>
    public override void PerFormCompletedGameTasks()
    {
        CompletionType completionType = GetGameCompletionType();
        if (completionType == CompletionType.NONE)
        {
            Debug.LogError("WordStrike : Completion Status is not Set something went wrong");
            return;
        }
        GameStatus = StateMachine.MiniGameStateMachineManager.GameStates.CompletedState;
        GameOver = true;
        UpdatePlayerLevelParameters(completionType);

        int prevLbRank = EventsDataManager.EventDataMap[eventId].GetUserRank();
        GrantMedalsOnGameEnd(completionType);
        PerformGameOverTask(completionType, prevLbRank);

        WSAdsManager.Instance.CheckAndShowInterstitial();
        WordStrikeManager.Instance.UpdateEventEncodedString();
    }

    /// <summary>
    /// Suggests a word for the user from playerPossibleMoves. The first reveal in an event returns
    /// the best-scoring word. Later reveals take a random 1 to 100 roll: above 25 selects the
    /// 40–60% band of the best score, otherwise the 60–100% band. With a best of 50, the first band
    /// is scores above 20 up to 30. The first word found with popularity above 110 inside the band
    /// is returned. Otherwise a random word with popularity above 110 is used, else the best word.
    /// </summary>
    public WordStrikeMove GetWordRevealMove()
    {
        WordStrikeMove wsm = null;
        if (!WordStrikeManager.Instance.WordRevealUsed)
        {
            //Pick out the word with the highest score
            WordStrikeManager.Instance.WordRevealUsed = true;
            wsm = GetBestPossibleMove();



            Debug.LogError("First Word Reveal of Event Best word selected : " + wsm.WordPlayed + " with score : " + wsm.WordScore);
            return wsm;
        }


        int random = PSUtil.getRandomIntInRange(1, 101);
        int wordScore = GetBestPossibleMove().WordScore;


        Debug.LogError("Word Reveal Best possible word score : " + wordScore);
        int lowerThreshold;
        int upperThreshold;

        if (random > 25)
        {
            lowerThreshold = (int)(0.4f * wordScore);
            upperThreshold = (int)(0.6f * wordScore);

            Debug.LogError("Word Reveal Bucket 1 Selected");
        }
        else
        {
            lowerThreshold = (int)(0.6f * wordScore);
            upperThreshold = wordScore;

            Debug.LogError("Word Reveal Bucket 2 Selected");
        }

        List<WordStrikeMove> highPopularityList = new List<WordStrikeMove>();

        foreach (var entry in playerPossibleMoves)
        {
            foreach (var value in entry.Value)
            {
                int rowScore = CalculateRowScore(value, (CurrRound - 1));
                // The band is open at the bottom and closed at the top, so a word scoring exactly
                // lowerThreshold is left out.
                if (GetPopularityScore(value) > 110 && (rowScore > lowerThreshold && rowScore <= upperThreshold))
                {
                    wsm = new WordStrikeMove(WordStrikeMoveType.WORD, rowScore, value, (CurrRound - 1));

                    Debug.LogError("Move from the selected bucket found : " + wsm.WordPlayed + " with score : " + wsm.WordScore);
                    return wsm;
                }
                else if (GetPopularityScore(value) > 110)
                {
                    highPopularityList.Add(new WordStrikeMove(WordStrikeMoveType.WORD, rowScore, value, (CurrRound - 1)));
                }
            }
        }

        if (wsm == null)
        {
            int moveIndex = -1;
            if (highPopularityList.Count > 0)
                moveIndex = PSUtil.getRandomIntInRange(0, highPopularityList.Count);

            if (moveIndex != -1)
            {
                wsm = highPopularityList[moveIndex];
                Debug.LogError("Word Reveal Move in bucket not found, Random move selected");
            }
            else
            {
                wsm = GetBestPossibleMove();
            }
        }

        return wsm;
    }

    /// <summary>
    /// Builds the word-to-popularity map from the word list asset on first use, pairing words[i]
    /// with scores[i], then answers every later lookup from it.
    /// </summary>
    private int GetPopularityScore(string word)
    {
        if (popularityScore == null)
        {
            popularityScore = new Dictionary<string, int>();
            var wordsAsset = WordStrikeManager.Instance.WordStrikeWordListScriptableObject;
            for (int i = 0; i < wordsAsset.words.Length; i++)
            {
                popularityScore.Add(wordsAsset.words[i], wordsAsset.scores[i]);
            }

            return popularityScore[word];
        }
        else
        {
            return popularityScore[word];
        }
    }

    private Dictionary<string, int> popularityScore;

    /// <summary>
    /// Highest-scoring candidate on the current row; on ties the first one found is kept, and it
    /// returns null when there are no candidates.
    /// </summary>
    private WordStrikeMove GetBestPossibleMove()
    {
        WordStrikeMove wsm = null;
        foreach (var entry in playerPossibleMoves)
        {
            foreach (var value in entry.Value)
            {
                if (wsm == null)
                {
                    wsm = new WordStrikeMove(WordStrikeMoveType.WORD, CalculateRowScore(value, (CurrRound - 1)), value, (CurrRound - 1));
                }
                else if (CalculateRowScore(value, (CurrRound - 1)) > wsm.WordScore)
                {
                    wsm = new WordStrikeMove(WordStrikeMoveType.WORD, CalculateRowScore(value, (CurrRound - 1)), value, (CurrRound - 1));
                }
            }
        }

        return wsm;
    }
    #endregion

    #region Enhancements
    public void PerformGameOverTask(CompletionType type, int prevLbRank)
    {
        // Closes open popups first so the game-over popup ends up on top.
        PSScreenManager.GetTopMostTweenedScreen().CloseAllPopups();

        PSScreenManager.ShowPopupImmediate<WSGameOverScreen>(type, WordStrikeManager.Instance.CurrentGame, eventId, prevLbRank);
    }

    /// <summary>
    /// Setting GameOver before the Complete event makes CheckForGameCompletion true. Because the
    /// round is still within the match, GetGameCompletionType reports a resignation loss.
    /// </summary>
    public void ResignGame()
    {
        GameOver = true;
        WordStrikeManager.Instance.StateMachineManager.ApplyTurn(this, StateMachine.MiniGameStateMachineManager.Events.Complete);
    }

    #endregion

}
