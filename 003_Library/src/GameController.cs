using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;

/// <summary>
/// Controller of the classic board screen: holds the board slots and the rack, checks and scores
/// the tiles placed against the dictionary with the game's premium grids, plays turns (word, swap,
/// pass, resign) and the bots' replies into MultiPlayerGame, which syncs them, and ends games.
/// data is the live instance; currentGame the game on the board.
/// </summary>
public partial class GameController : MonoBehaviour
{
    public static GameController data;
    public static MultiPlayerGame currentGame;
    public static bool turnPlayedOnGameboard;
    public static bool wordAnimInProgress;
    public static bool opponentWordFormedAnimationRunning;
    public static bool showMoveSuggestionAtStart;
    public static bool IsStartMoreGamesPopupInCd;
    public static AlgoLib.Trie<int> DictionaryTrie;
    public static Action showBotAnimation;
    public static PowerupTypes powerupType = PowerupTypes.SuperSwap;
    public static Action<bool> OnPopupOpened;
    public static Action OnRefreshBannerAds;
    private static int popupsOpen;

    public static class ScreenName
    {
        public const int GAME_SCREEN = 3;
    }

    public const int RACK_SIZE = 7;
    // Extra points for using all seven rack tiles in one move.
    public const int BINGO_BONUS = 35;
    // Side of a cell and of a rack tile of the board built without its prefab.
    private const float PLAIN_TILE_SIZE = 100f;
    private const float BOT_THINK_TIME = 1.5f;

    #region Scene references
    public GameObject _Gameboard;
    public GameObject cameraScale;
    public GameObject boardSlotsParent;
    public GameObject rackParent;
    public GameObject letterTileCanvas, letterTileCanvasStreched, upperCanvas, lowerCanvas, AnimationCanvas, chatCanvas;
    public GameObject loadingScreen, spinnerLoadingScreen, spinnerLoadingDictCanvas, dictionaryCanvas, dictFtueOverlay, ignoreTouchLayer;
    public GameObject tileBagViewer, newScoreBlock, oldScoreBlock, nextGamePanel, startMoreGamesPanel, powerupManager;
    public GameObject gameboardMorePanelParent, topHudParent, dailyQuestButton, coinsCounterObj, chatSuggestionsBox;
    public GameObject botAnimationPanel, wordenAnimationPanel, bingoShare, gameOverPanel, wordStrengthMeterIcon;
    public GameObject ParticleEffect, TileFlare, TileBorder, owlPrefab;
    public GameObject wsmThresholdPOintA, wsmThresholdPointB, wsmThresholdPointC, wsmThresholdPointD;
    public GameObject confirmationDialogPrefab, passPopupPrefab, resignPopupPrefab, errorAlertPrefab, selectJokerPrefab;
    public GameObject swapPrefab, superSwapPrefab, morePanelPrefab, letterBagViewerPrefab, chatOptionsPanel;
    public TMP_Text bingoText, coinsText, letterLeftText;
    public Transform owlFLying;
    public ScoreUpdateAnimation scoreUpdateAnimation;
    public Sequence opponentWordFormedAnimationSequence;
    public WELRERENThemes curThemeInUse;
    #endregion

    #region State
    public bool paused, canSwapTiles, uiTouched, screenTouched, BoardTileTouched, letterDragging, chatSuggestionClicked;
    public bool BotMoveInProgress, hasToShowBotAnimation;
    public bool WillShowMysteryBoxRewardPopup, ShouldShowBoosterEndNotif, pendingPotentialBingo, showPersonalBestBingo;
    public int requestedWordCount;
    public MultiPlayerGame recheckedGame;
    public GameObject tempJokerTile;

    public List<GameObject> BoardSlots = new List<GameObject>();
    public List<GameObject> UITiles = new List<GameObject>();
    public List<GameObject> UITileSlots = new List<GameObject>();

    // Outcome of the last check of the tiles placed this turn.
    public int CurrentScore { get; private set; }
    public Dictionary<string, int> WordsFormed { get; private set; } = new Dictionary<string, int>();
    public string Info { get; private set; } = "";
    public string PreApplyInfo { get; private set; } = "";
    public bool IsPlacementValid { get; private set; }
    public string PlacementError { get; private set; } = "";

    public MultiPlayerGame CurrentGame { get { return currentGame; } }
    public int[] NewLetterIds { get { return currentGame != null && currentGame.NewLetterIds != null ? currentGame.NewLetterIds : new int[0]; } }
    public int MaxWordStrengthScore
    {
        get
        {
            int max = 1;
            if (currentGame != null)
                foreach (Move move in currentGame.PossibleMoves)
                    max = Math.Max(max, move.Score);
            return max;
        }
    }

    private readonly List<BoardTile> placedTiles = new List<BoardTile>();
    private readonly HashSet<UITile> tilesToSwap = new HashSet<UITile>();
    private string pendingConfirmation;
    // The player has moved, and the popups after the move have not run yet.
    private bool popupsAfterMoveDue;
    private GameObject owlOnBoard;
    #endregion

    #region Statics

    public static bool IsCurrentGameInProgress
    {
        get { return data != null && currentGame != null && !currentGame.GameOver && Util.CurScreen == ScreenName.GAME_SCREEN; }
    }

    public static void RaiseOnPopupOpened(bool opened)
    {
        popupsOpen = Math.Max(0, popupsOpen + (opened ? 1 : -1));
        if (data != null)
            data.paused = popupsOpen > 0;
        OnPopupOpened?.Invoke(opened);
    }

    public static void RaiseRefreshBannerAds()
    {
        OnRefreshBannerAds?.Invoke();
    }

    /// <summary>
    /// Restarts the idle timers that show move hints and the word radar prompt.
    /// </summary>
    public static void ResetHelpTimers()
    {
        if (data == null)
            return;
        data.CancelInvoke("CheckAndShowMoveSuggestionDelayed");
        data.DestroyBoardGhostTiles();
        if (IsCurrentGameInProgress && currentGame.CheckIfSelfTurn())
            data.Invoke("CheckAndShowMoveSuggestionDelayed", 30f);
    }

    public static bool CheckIfGameBoardIsActiveOrNot(MultiPlayerGame game)
    {
        return data != null && game != null && currentGame != null && Util.CurScreen == ScreenName.GAME_SCREEN &&
               UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf;
    }

    public static bool CompletedOrSkippedD0FtueOnGameboard()
    {
        return currentGame == null || !currentGame.isD0FtueGame() || Experiments.D0Ftue == 0 || currentGame.GameOver || currentGame.TurnCount >= 10;
    }

    public static bool CheckIfAnyMiniGameExists()
    {
        foreach (MultiPlayerGame game in UIController.instance.mlGameList)
            if (game.IsMiniGame() && !game.GameOver)
                return true;
        return false;
    }

    public static bool CheckforDailyQuestAutoClaimPopup()
    {
        return turnPlayedOnGameboard && currentGame != null && !currentGame.GameOver;
    }

    /// <summary>
    /// After a turn, offers a power-up the player has run out of; powerupType names it.
    /// </summary>
    public static bool WillShowMiniPowerUpCardPopup()
    {
        if (Game.PowerupSuperSwapCount == 0) powerupType = PowerupTypes.SuperSwap;
        else if (Game.PowerupWordRadarCount == 0) powerupType = PowerupTypes.WordRadar;
        else if (Game.PowerupAllianceCount == 0) powerupType = PowerupTypes.Alliance;
        else return false;
        return true;
    }

    public static bool CanShowChatSuggestionsVar1()
    {
        return currentGame != null && !Game.IsChatBlocked && !Util.IsBotRefid(currentGame.GetOpponentRefId());
    }

    public static void ShowQuestCompletePopup()
    {
        if (BingoPopup.beginnerQuest != null)
            PSScreenManager.ShowPopup<QuestDescription>(BingoPopup.beginnerQuest);
    }

    public static void ShowSmartBotAnimation()
    {
        Game.BotAnimShown++;
        PSScreenManager.ShowPopup<SmartBotAnimationPopup>();
        if (data != null)
            data.StartBotReply();
    }

    public static void ShowSoloPlayAnimation()
    {
        PSScreenManager.ShowPopup<SoloPlayAnimationPopup>();
        if (data != null)
            data.StartBotReply();
    }

    /// <summary>
    /// The special rack a player may take instead of the dealt one: from a random place in the
    /// rack asset's list, the first rack whose tiles are all in the bag or on the current rack.
    /// Key: its index; value: the rack and the hint shown with it (texts at the same index).
    /// </summary>
    public static KeyValuePair<int, KeyValuePair<string, string>> GetSpecialTileRack(MultiPlayerGame game)
    {
        if (specialRacks == null)
            specialRacks = ScriptableObject.CreateInstance<W2ETileRackScriptableObject>();
        string[] racks = specialRacks.W2E_TILE_RACKS;
        List<string> available = new List<string>(game.Alphabet.LettersFeed);
        foreach (char c in game.Rack)
            available.Add(c.ToString());
        int start = UnityEngine.Random.Range(0, racks.Length);
        for (int n = 0; n < racks.Length; n++)
        {
            int i = (start + n) % racks.Length;
            List<string> pool = new List<string>(available);
            bool fits = true;
            foreach (char c in racks[i])
                fits &= pool.Remove(c.ToString());
            if (fits)
                return new KeyValuePair<int, KeyValuePair<string, string>>(i, new KeyValuePair<string, string>(racks[i], specialRacks.texts[i]));
        }
        return new KeyValuePair<int, KeyValuePair<string, string>>(-1, new KeyValuePair<string, string>(game.Rack, "Your current rack"));
    }

    private static W2ETileRackScriptableObject specialRacks;

    public static void BlockUser(string refId, Transform parent)
    {
        Game.BlockOrUnblockUser(refId, true);
        if (data != null)
            data.updateIngameUnreadCount(refId);
    }

    #endregion

    #region Lifecycle

    void Awake()
    {
        data = this;
    }

    /// <summary>
    /// The board is enabled when its screen opens: it then shows the current game.
    /// </summary>
    void OnEnable()
    {
        if (currentGame == null)
            return;
        currentGame.gameboardOpenCount++;
        // The last board's header goes; the game's own (the opponent's last turn, the bot thinking) follows.
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged("", false);
        UpdateGameBoard(currentGame);
        UpdateLastWordPlayedTemp(currentGame);
        UpdateCoins();
        ResetHelpTimers();
    }

    /// <summary>
    /// Leaving the board stops its coroutines: a bot reply stopped so no longer runs, and the next opening starts it again.
    /// </summary>
    void OnDisable()
    {
        botReply = null;
    }

    /// <summary>
    /// On the board's first opening its HUDs wake after it: they are set, and the header raised again, once all are awake.
    /// </summary>
    void Start()
    {
        RefreshHuds();
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged("", false);
        UpdateLastWordPlayedTemp(currentGame);
    }

    void OnDestroy()
    {
        if (data == this)
            data = null;
    }

    /// <summary>
    /// Uses the board's tagged slots and the rack slots of the scene when they exist, and builds
    /// plain ones otherwise, so the board also works without its prefab: a grid of cells with the
    /// rack in a row above it, each cell and tile a graphic the event system's raycast finds.
    /// </summary>
    public void SetupBoard(int gridDim)
    {
        if (_Gameboard != null && _Gameboard.GetComponent<BaseGameboard>() != null)
        {
            BaseGameboard board = _Gameboard.GetComponent<BaseGameboard>();
            board.SetBoardSlots();
            if (board.BoardSlots.Count == gridDim * gridDim)
                BoardSlots = board.BoardSlots;
        }
        if (BoardSlots.Count != gridDim * gridDim)
        {
            foreach (GameObject slot in BoardSlots)
                if (slot != null && (_Gameboard == null || !slot.transform.IsChildOf(_Gameboard.transform)))
                    Destroy(slot);
            BoardSlots = new List<GameObject>();
            Transform parent = boardSlotsParent != null ? boardSlotsParent.transform : transform;
            for (int i = 0; i < gridDim * gridDim; i++)
            {
                GameObject slot = new GameObject("BoardSlot" + i, typeof(RectTransform), typeof(Image));
                slot.transform.SetParent(parent, false);
                slot.transform.localPosition = new Vector3(i % gridDim, -(i / gridDim)) * PLAIN_TILE_SIZE;
                slot.AddComponent<BoardSlot>();
                BoardSlots.Add(slot);
            }
        }
        for (int i = 0; i < BoardSlots.Count; i++)
        {
            BoardSlot slot = BoardSlots[i].GetComponent<BoardSlot>() ?? BoardSlots[i].AddComponent<BoardSlot>();
            slot.Init(i, gridDim, currentGame.LETTER_FACTORS, currentGame.WORD_FACTORS);
        }
        if (UITiles.Count < RACK_SIZE)
        {
            Transform parent = rackParent != null ? rackParent.transform : transform;
            for (int i = UITiles.Count; i < RACK_SIZE; i++)
            {
                GameObject slot = new GameObject("UISlot" + i, typeof(RectTransform));
                slot.transform.SetParent(parent, false);
                slot.transform.localPosition = new Vector3(i, 2) * PLAIN_TILE_SIZE;
                UISlot uiSlot = slot.AddComponent<UISlot>();
                GameObject tileObject = new GameObject("UITile" + i, typeof(RectTransform), typeof(Image));
                tileObject.transform.SetParent(slot.transform, false);
                UITile tile = tileObject.AddComponent<UITile>();
                tile.letterString = NewText(tileObject.transform, "Letter");
                tile.letterScore = NewText(tileObject.transform, "Score");
                tile.slotIndex = i;
                uiSlot.UITile = tileObject;
                UITileSlots.Add(slot);
                UITiles.Add(tileObject);
            }
        }
    }

    private static TMP_Text NewText(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<TextMeshProUGUI>();
    }

    #endregion
}
