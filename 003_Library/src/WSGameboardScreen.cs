/*
 * Runs one match screen of a word game. It builds both players' score grids from the game's
 * GridData, deals the player's rack letters onto UI tiles, reads the letters dropped into the rack
 * slots as a candidate word, and plays user, pass and bot moves through the PlayMove coroutine,
 * which animates the tiles, writes the word into the round's grid row and then calls
 * WordStrike.PlayTurn. Other components reach it through static delegates fired by the Raise
 * methods; Awake subscribes the instance handlers and OnDestroy removes every one of them.
 * Initialize must receive the WordStrike game before PostShow runs, because almost every handler
 * reads associatedGame. Rounds are 1-based while grid rows are 0-based, so the current row is
 * CurrRound - 1 throughout. Static flags such as tileFlyAnimationInProgress and
 * tileFadeAnimationInProgress are set when a tween sequence starts and cleared in its OnKill
 * callback, and input handlers check them to ignore taps made mid-animation.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


/// <summary>
/// Screen lifecycle used here: Initialize stores the game and sizes the screen, then PostShow
/// builds every visual element from the game state.
/// </summary>
public class WSGameboardScreen : TweenedScreen
{

    [Space] [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private RectTransform screen;
    [SerializeField] private WELRERENText userName;
    [SerializeField] private WELRERENText oppName;
    /// <summary>
    /// Indexed by round minus one. Row i is initialized from GridData[i] and receives the word
    /// played in round i + 1.
    /// </summary>
    [SerializeField] private WSGridRow[] userGridRows;
    /// <summary>
    /// Opponent rows are built from the same GridData rows as the user's, so both sides share one
    /// multiplier layout per round.
    /// </summary>
    [SerializeField] private WSGridRow[] oppGridRows;
    [SerializeField] private WELRERENText currRoundNo;
    [SerializeField] private CoinsCounterObj coinsCounterObj;


    [SerializeField] private GameObject scoreBlock;
    [SerializeField] private WELRERENText scoreText;

    /// <summary>
    /// Parallel arrays: tile i starts in UI slot i under parent i and holds letter i of
    /// Player1TileRack. InitUITiles does nothing unless the tile and slot counts match.
    /// </summary>
    [SerializeField] public WSUITile[] _uiTiles;
    [SerializeField] public WSUISlot[] _uiSlots;
    [SerializeField] public Transform[] _uiTilesParents;
    /// <summary>
    /// Slots where the word is assembled, left to right. Slot i takes its multiplier from entry i
    /// of the current round's GridData row, and its letter becomes character i of the candidate
    /// word.
    /// </summary>
    [SerializeField] private WSTileRackSlot[] _tileRackSlots;
    /// <summary>
    /// After layout settles, the world-space Y of this transform is copied into the static
    /// maxUiTileDragThreshold.
    /// </summary>
    [SerializeField] protected Transform dragThresholdPointA;
    [SerializeField] public GameObject _boardTilePrefab;
    /// <summary>
    /// Template cloned once per letter of an opponent's word. The clones are only for the fly-in
    /// animation and are destroyed when that sequence is killed.
    /// </summary>
    [SerializeField] private GameObject animationUiTile;
    [SerializeField] private RectTransform opponentProfileImage;

    [SerializeField] private WELRERENImage background;

    [SerializeField] private WSGameboardBottomHUD bottomHud;

    [SerializeField] private Transform superSwapPopupParent;
    [SerializeField] private WSPowerUp superSwapPowerUp;
    [SerializeField] private WELRERENText superSwapCoinCount;
    [SerializeField] private WSPowerUp wsmPowerUp;
    [SerializeField] private WELRERENText wsmCoinCount;
    [SerializeField] private WSPowerUp wordRevealPowerup;
    [SerializeField] private WELRERENText wordRevealCoinCount;
    /// <summary>
    /// Once the strength power-up is used in a turn, the meter takes its button's place. The
    /// children of coloredBars are switched on one by one to show the strength.
    /// </summary>
    [SerializeField] private GameObject meter;
    [SerializeField] private GameObject coloredBars;



    /// <summary>
    /// One popup is shared by all three power-up long presses. Each press recolors it, moves the
    /// arrow under its button and swaps the text, and the popup closes on tap or after 3 seconds.
    /// </summary>
    [SerializeField] private Button contextualPopup;
    [SerializeField] private WELRERENText contextualTitle;
    [SerializeField] private WELRERENText contextualInfo;
    [SerializeField] private RectTransform contextualArrow;

    [SerializeField] private GameObject boardEdgesContainer;
    /// <summary>
    /// While the turn timer animation is on, these edge images pulse; turning it off resets them to
    /// a transparent color.
    /// </summary>
    [SerializeField] private WELRERENImage[] boardEdges;
    [SerializeField] private WELRERENImage moveStatus;
    [SerializeField] private WELRERENText moveStatusText;


    [SerializeField] private GameObject disabledPlayButtonFeedbackPanel;
    [SerializeField] private WELRERENText disabledPlayButtonPanelText;


    /// <summary>
    /// The delegates below are static and therefore shared by every instance. Each Raise method
    /// invokes with ?., so raising an event that has no subscriber does nothing.
    /// </summary>
    public static OnSuccessfullScreenInitialized onSuccessfullScreenInitialized;
    public delegate void OnSuccessfullScreenInitialized(params object[] args);


    public static Action onWordPlayed;

    public static Action OnSuccessfullTilePlacement;

    public static OnTurnPlayed onTurnPlayed;
    public delegate void OnTurnPlayed(params object[] args);

    public static OnBotTurnPlayed onBotTurnPlayed;
    public delegate void OnBotTurnPlayed(params object[] args);

    public static OnReCall OnRecallClicked;
    public delegate void OnReCall(bool animate);

    public static Action OnShuffleClicked;

    public static Action OnPassClicked;

    public static Action OnResignClicked;

    public static Action OnSwapPopupClosed;

    public static Action OnHideContextualPopup;

    public static OnTileReInit onTileReInit;
    public delegate void OnTileReInit(bool ghostTiles = false, bool tileFLy = true);

    public static OnEnableGridRow onEnableGridRow;
    public delegate void OnEnableGridRow(int rowIndex = -1, bool forOpponent = false);

    public static OnToggleTimerAnimation onToggleTimerAnimation;
    public delegate void OnToggleTimerAnimation(bool toggle);

    public static Action OnDisablePlayButtonClicked;

    private RectTransform _canvas;
    private WordStrike associatedGame;

    /// <summary>
    /// Holds the last rack word that passed CheckIfWordPlayable. It is read when the move is
    /// submitted and is emptied once the move coroutine is started or a pass is made.
    /// </summary>
    private string wordToPlay = "";

    /// <summary>
    /// World-space Y limit for dragging UI tiles, written in AdjustScreenSize. Because it is
    /// static, the most recently sized screen defines it for all tiles.
    /// </summary>
    public static float maxUiTileDragThreshold;

    /// <summary>
    /// True only while InitUISlotsAndRack runs synchronously. GetWordFromRack checks it so that
    /// placement events raised during re-dealing don't count as player actions.
    /// </summary>
    private bool initInProgress = false;
    /// <summary>
    /// Set for the whole run of PlayMove, including its early exits. OnWordPlayedOnGrid and
    /// PassMove refuse to start a second move while it is set.
    /// </summary>
    private bool isMovePlayInProgress = false;
    /// <summary>
    /// The handle to the latest bot PlayMove, kept so that ApplicationResumeTasks can stop it and
    /// schedule it again.
    /// </summary>
    private Coroutine botMoveCoroutine;

    private StateMachine.MiniGameStateMachineManager stateMachineManagerInstance;


    private readonly Color32 SWAP_CONTEXTUAL_POPUP_BG = new Color32(255, 151, 85, 255);
    private readonly Color32 WSM_CONTEXTUAL_POPUP_BG = new Color32(109, 218, 203, 255);
    private readonly Color32 WORD_REVEAL_CONTEXTUAL_POPUP_BG = new Color32(255, 144, 144, 255);
    private readonly Color32 VALID_MOVE_COLOR = new Color32(185, 235, 118, 179);
    private readonly Color32 INVALID_MOVE_COLOR = new Color32(215, 103, 103, 255);
    private readonly Color32 TURN_TIMER_RUNNING = new Color32(255, 255, 255, 0);

    /// <summary>
    /// The letters currently in the rack slots with trailing spaces removed; a gap inside the word
    /// stays as a space. GetNextFtueCharacterToPlay and the word power reveal read it.
    /// </summary>
    public static string wordOnGrid = string.Empty;

    /// <summary>
    /// Timings in seconds for the word-formed animations. The per-tile offsets are these values
    /// divided or multiplied by the tile count, so longer words are staggered more finely and start
    /// their shine later.
    /// </summary>
    private const float WORD_FORMED_TILE_FADE_DELAY = 1f;
    private const float WORD_FORMED_MOVE_Y_TIMER = 0.3f;
    private const float WORD_FORMED_MOVE_TIMER = .35f;
    private const float WORD_FORMED_MOVE_DELAY = .2f;
    private const float WORD_FORMED_MOVE_Y_OFFSET = 250f;
    private static readonly Vector3 WORD_FORMED_SCALE = new Vector3(0.48f, 0.48f, 1);
    private const float WORD_FORMED_SCALE_TIMER = .5f;

    private static readonly Vector3 WORD_FORMED_OPPONENT_TILE_SCALE = new Vector3(0.48f, 0.48f, 1);
    private const float WORD_FORMED_SCALE_OPPONENT_TIMER = .5f;

    private const float WORD_FORMED_FADE_SHINE_DELAY_1 = .2f;
    private const float WORD_FORMED_FADE_SHINE_DELAY_2 = .5f;
    private const float WORD_FORMED_CIRCULAR_FOCUS_DELAY_1 = .35f;
    private const float WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 = .25f;
    private const float WORD_FORMED_CIRCULAR_FOCUS_DELAY_3 = .4f;
    private static readonly Vector3 WORD_FORMED_CIRCULAR_SCALE = new Vector3(1.5f, 1.5f, 1);
    private const float WORD_FORMED_CIRCULAR_FOCUS_TIMER = .3f;
    /// <summary>
    /// Points credited to the opponent for each round still left when a paused turn times out (see
    /// ApplicationResumeTasks).
    /// </summary>
    private const int TIMEOUT_SCORE = 20;

    private List<GameObject> _animationUiTiles = new List<GameObject>();


    private const string SWAP = "Super Swap";
    private const string SWAP_INFO = "Swaps the tile rack with new letters";
    private const string WSM = "Word Power";
    private const string WSM_INFO = "Displays the strength of the word";
    private const string WORD_REVEAL = "Word Reveal";
    private const string WORD_REVEAL_INFO = "Finds a valid word";


    /// <summary>
    /// DisplayScoreBlock replaces {word} with the upper-cased word and {score} with the row score.
    /// </summary>
    private const string VALID_MOVE_TEXT = "Play {word} for {score} points.";
    private const string INVALID_MOVE_TEXT = "Invalid Word";
    private const string TOASTER_TEXT = "Tap on the letter tiles to form a valid word.";

    private const string PLAYER_TURN_PLAY_BUTTON_TEXT = "Place tiles on the board & form a valid word!";
    private const string OPPONENT_TURN_PLAY_BUTTON_TEXT = "It’s not your turn to play yet!";

    /// <summary>
    /// Any tile or power-up action sets this flag. CheckAndShowToaster, run 10 seconds after
    /// PostShow, shows the hint only while it is still false.
    /// </summary>
    public static bool actionPerformed = false;
    public static bool wordFormedAnimationInProgress = false;
    public static bool tileFlyAnimationInProgress=false;
    public static bool validWordPlaced = false;
    public static bool tileFadeAnimationInProgress = false;
    public static bool timerAnimationRunning = false;
    /// <summary>
    /// Looping fade tweens started by ToggleTimerAnimation(true). Turning the animation off kills
    /// every tween in the list and clears it.
    /// </summary>
    private List<Tweener> animations = new List<Tweener>();
    /// <summary>
    /// Server time captured on pause. ApplicationResumeTasks subtracts it from the current server
    /// time to get how long the app was away.
    /// </summary>
    public static long pauseTimeStamp;
    #region Actions
    /// <summary>
    /// The Raise helpers let other components trigger this screen's handlers without holding a
    /// reference to the screen.
    /// </summary>
    public static void RaiseOnSuccessfullScreenInitialized(params object[] args)
    {
        onSuccessfullScreenInitialized?.Invoke(args);
    }

    public static void RaiseOnWordPlayed()
    {
        onWordPlayed?.Invoke();
    }

    public static void RaiseOnSuccessfullyTilePlacement()
    {
        OnSuccessfullTilePlacement?.Invoke();
    }

    public static void RaiseOnTurnPlayed(params object[] args)
    {
        onTurnPlayed?.Invoke(args);
    }

    public static void RaiseOnBotTurnPlayed(params object[] args)
    {
        onBotTurnPlayed?.Invoke(args);
    }

    public static void RaiseOnRecallClicked(bool animate = true)
    {
        OnRecallClicked?.Invoke(animate);
    }

    public static void RaiseOnShuffleClicked()
    {
        OnShuffleClicked?.Invoke();
    }

    public static void RaiseOnPassClicked()
    {
        OnPassClicked?.Invoke();
    }

    public static void RaiseOnResignClicked()
    {
        OnResignClicked?.Invoke();
    }

    public static void RaiseOnSwapPopupClosed()
    {
        OnSwapPopupClosed?.Invoke();
    }

    public static void RaiseOnHideContextualPopup()
    {
        OnHideContextualPopup?.Invoke();
    }

    public static void RaiseOnTileReInit(bool ghostTiles = false, bool tileFLy = true)
    {
        onTileReInit?.Invoke(ghostTiles, tileFLy);
    }

    public static void RaiseOnEnableGridRow(int rowIndex, bool forOpponent)
    {
        onEnableGridRow?.Invoke(rowIndex, forOpponent);
    }

    public static void RaiseOnToggleTimerAnimation(bool toogle)
    {
        onToggleTimerAnimation?.Invoke(toogle);
    }

    public static void RaiseOnDisabledPlayButtonCLicked()
    {
        OnDisablePlayButtonClicked?.Invoke();
    }
    #endregion


    /// <summary>
    /// Each handler added here has a matching removal in OnDestroy. Without those removals, the
    /// static delegates would keep calling a destroyed screen.
    /// </summary>
    private void Awake()
    {
        onWordPlayed += OnWordPlayedOnGrid;
        OnSuccessfullTilePlacement += OnTilePlaced;
        OnShuffleClicked += Shuffle;
        OnRecallClicked += Recall;
        OnPassClicked += PassMove;
        OnResignClicked += ResignGame;
        OnSwapPopupClosed += ResetTilesSelectedForSwap;
        onBotTurnPlayed += OnBotMovePlayed;
        WordStrike.onRoundChanged += OnRoundChanged;
        OnHideContextualPopup += HideContextualPopup;
        onTileReInit += InitUISlotsAndRack;
        onEnableGridRow += EnableGridRow;
        onToggleTimerAnimation += ToggleTimerAnimation;
        GameEvents.OnApplicationPaused += ApplicationPauseTasks;
        GameEvents.OnApplicationResumed += ApplicationResumeTasks;
        OnDisablePlayButtonClicked += DisabledPlayButtonClicked;
        GameEvents.OnBannerAdScreenOffset += SetScreenSize;
    }
  

    /// <summary>
    /// Mirrors Awake one for one, so a destroyed screen leaves nothing behind in the static or
    /// GameEvents delegates.
    /// </summary>
    private void OnDestroy()
    {
        onWordPlayed -= OnWordPlayedOnGrid;
        OnSuccessfullTilePlacement -= OnTilePlaced;
        OnShuffleClicked -= Shuffle;
        OnRecallClicked -= Recall;
        OnPassClicked -= PassMove;
        OnResignClicked -= ResignGame;
        OnSwapPopupClosed -= ResetTilesSelectedForSwap;
        onBotTurnPlayed -= OnBotMovePlayed;
        WordStrike.onRoundChanged -= OnRoundChanged;
        OnHideContextualPopup -= HideContextualPopup;
        onTileReInit -= InitUISlotsAndRack;
        onEnableGridRow -= EnableGridRow;
        onToggleTimerAnimation -= ToggleTimerAnimation;
        GameEvents.OnApplicationPaused -= ApplicationPauseTasks;
        GameEvents.OnApplicationResumed -= ApplicationResumeTasks;
        OnDisablePlayButtonClicked -= DisabledPlayButtonClicked;
        GameEvents.OnBannerAdScreenOffset -= SetScreenSize;
    }

    /// <summary>
    /// parameters[0] must be the WordStrike game; the cast throws for any other type. With no
    /// parameters, associatedGame stays unset and PostShow would fail on it.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if(parameters.Length >= 1)
        {
            this.associatedGame = (WordStrike)parameters[0];
        }

        SetScreenSize();

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Also called by the banner-ad offset event. It refreshes the canvas reference and re-runs the
    /// two-frame resize; the setOffset argument isn't read.
    /// </summary>
    protected void SetScreenSize(bool setOffset = false)
    {

        _canvas = ScreenManager.instance.UnstrechtedCanvas.GetComponent<RectTransform>();
        StartCoroutine(AdjustScreenSize());

    }

    IEnumerator AdjustScreenSize()
    {
        // Waits for the end of the frame so that the canvas rect has a laid-out height before the
        // screen copies it.
        yield return new WaitForEndOfFrame();

        screen.sizeDelta = new Vector2(screen.sizeDelta.x, _canvas.rect.height);

        // A second wait lets the resized layout move the threshold marker before its world Y is
        // read.
        yield return new WaitForEndOfFrame();
        maxUiTileDragThreshold = dragThresholdPointA.transform.position.y;
    }

    /// <summary>
    /// The order matters. The game is published and the text set first, then the grids, coins and
    /// rack tiles are built, and power-ups are enabled last, because InitPowerups depends on the
    /// current turn state.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        WordStrikeManager.Instance.PowerUpUsed = true;
        RaiseOnSuccessfullScreenInitialized(new object[] { this.associatedGame });
        InitUI();
        GenerateGrid();
        InitCoinsCounterObj();
        InitUISlotsAndRack(false, true);
        InitPowerups();
        // Enables the user's row for the current round (round 1 maps to row 0).
        EnableGridRow(associatedGame.CurrRound - 1, false);
        actionPerformed = false;
        // Schedules the hint to appear after 10 seconds; it only shows if no action has set
        // actionPerformed by then.
        Invoke(nameof(CheckAndShowToaster), 10f);

        // The tutorial sequence runs once; after that it is recorded as seen so later matches skip
        // it.
        if (!Game.HasSeenFTUE("WordStrikeFtueSequence"))
        {
            ActionSequenceManager.instance.ExecuteSequence("WordStrikeFtueSequence");
            Game.AddToFtueSeenList("WordStrikeFtueSequence");
        }
    }

    private void CheckAndShowToaster()
    {
        if (!actionPerformed)
        {
            moveStatus.gameObject.SetActive(true);
            // The hint banner is 2000 wide, wider than the 1600 used for the valid and invalid
            // move banners.
            moveStatus.GetComponent<RectTransform>().sizeDelta = new Vector2(2000f, 128f);
            moveStatus.color = VALID_MOVE_COLOR;
            moveStatusText.text = TOASTER_TEXT;
        }
    }

    private void InitUI()
    {
        userName.text = Util.getFirstName(associatedGame.Player1Name, true);
        oppName.text = Util.getFirstName(associatedGame.Player2Name, true);
        currRoundNo.text = "Round " + associatedGame.CurrRound.ToString();
    }


    private void GenerateGrid()
    {
        InitUserGrid();
        InitOppGrid();
    }

    /// <summary>
    /// For row i, each GridData[i] entry is cast to int and keyed by its column, so a row [1, 2, 1]
    /// becomes {0:1, 1:2, 2:1}, with 7 board slots shown per row.
    /// </summary>
    private void InitUserGrid()
    {
        try
        {
            for (int i = 0; i < userGridRows.Length; i++)
            {
                WSGridRowData gridRowData;
                gridRowData.rowIndex = i;
                gridRowData.noOfBoardSlotsToBeShown = 7;
                gridRowData.isOpponentRow = false;
                gridRowData.word = string.Empty;
                gridRowData.score = string.Empty;
                gridRowData.roundNo = -1;
                Dictionary<int, int> dict = new Dictionary<int, int>();
                for (int j = 0; j < associatedGame.GridData[i].Count; j++)
                {
                    dict[j] = (int)associatedGame.GridData[i][j];
                }
                gridRowData.scoreMultiplierPosData = dict;
                userGridRows[i].Init(gridRowData);
            }
        }
        catch (Exception e)
        {
            // The try wraps the whole loop, so an exception in any row is logged and the rows
            // after it are left uninitialized.
            Debug.LogError("Fix issue with grid data");
        }

    }

    private void InitOppGrid()
    {
        try
        {
            for (int i = 0; i < oppGridRows.Length; i++)
            {
                WSGridRowData gridRowData;
                gridRowData.rowIndex = i;
                gridRowData.noOfBoardSlotsToBeShown = 7;
                gridRowData.isOpponentRow = true;
                gridRowData.word = string.Empty;
                gridRowData.score = string.Empty;
                gridRowData.roundNo = -1;
                Dictionary<int, int> dict = new Dictionary<int, int>();
                for (int j = 0; j < associatedGame.GridData[i].Count; j++)
                {
                    dict[j] = (int)associatedGame.GridData[i][j];
                }
                gridRowData.scoreMultiplierPosData = dict;
                oppGridRows[i].Init(gridRowData);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Fix issue with grid data" + e);
        }
    }

    private void InitCoinsCounterObj()
    {
        coinsCounterObj.Init();
    }

    /// <summary>
    /// Slots are bound to tiles before the tiles get letters, and the rack slots are built last.
    /// During these calls initInProgress suppresses word evaluation.
    /// </summary>
    public virtual void InitUISlotsAndRack(bool ghostTiles = false, bool tileFly = true)
    {
        initInProgress = true;
        InitUISlots();
        InitUITiles(ghostTiles, tileFly);
        InitTileRackSlots();
        initInProgress = false;
    }

    /// <summary>
    /// Ties UI slot i to tile i. The tile array must be at least as long as the slot array.
    /// </summary>
    public virtual void InitUISlots()
    {

        for (int i = 0; i < _uiSlots.Length; i++)
        {
            _uiSlots[i].Init(_uiTiles[i]);
        }
    }

    /// <summary>
    /// Deals Player1TileRack onto the tiles by index, so the rack string needs at least as many
    /// characters as there are tiles.
    /// </summary>
    private void InitUITiles(bool ghostTiles = false, bool tileFly = true)
    {
        string tileRack = associatedGame.Player1TileRack;

        for (int i = 0; i < _uiTiles.Length && _uiTiles.Length == _uiSlots.Length; i++)
        {
            // The score lookup uses the upper-cased letter, while the tile receives the character
            // as stored in the rack.
            string uitileLetter = tileRack[i].ToString().ToUpper();
            _uiTiles[i].Init(_uiSlots[i], tileRack[i].ToString(), _uiTilesParents[i], WordStrike.GetLetterScore(uitileLetter), false, ghostTiles);
        }

        // Passing false skips the fly-in, so the tiles simply appear at their slots.
        if (tileFly)
        {
            PlayTileFlyInAnimation(_uiTiles.ToList());
        }
    }
    /// <summary>
    /// Tiles before and at the middle index are spaced 0.1 s apart, and later ones 0.05 s. With 7
    /// tiles (midIndex 3) the start times are 0, 0.1, 0.2, 0.3, 0.4, 0.45 and 0.5.
    /// </summary>
    protected void PlayTileFlyInAnimation(List<WSUITile> tiles)
    {
        int tilesCount = tiles.Count;
        int midIndex = tilesCount / 2;

        float tileSlideDelayFirstHalf = 0.1f;
        float tileSlideDelaySecondHalf = 0.05f;
        Sequence seq = DOTween.Sequence();
        float tileSlideDelay = 0;


        tileFlyAnimationInProgress = true;

        for (int i = 0; i < tilesCount; i++)
        {
            WSUITile tile = tiles[i];

            tile.FadeInForFlyAnim(seq, tileSlideDelay);
            tile.ScaleForTileLoadAnim(seq, tileSlideDelay);

            // Each tile is first placed at its slot's world position plus the slot's move factor,
            // then tweened back to a local position of zero over 0.2 s, and shakes on arrival.
            Vector2 currentPosition = tile.UiSlot.transform.position;
            Vector2 startingPosition = currentPosition;
            startingPosition += tile.UiSlot.TileLoadAnimationMoveFactor;

            tile.transform.position = startingPosition;
            seq.Insert(tileSlideDelay, tile.transform.DOLocalMove(Vector3.zero, 0.2f).SetEase(Ease.OutCubic).OnComplete(delegate { tile.Shake(); }));


            tileSlideDelay += (i > midIndex) ? tileSlideDelaySecondHalf : tileSlideDelayFirstHalf;

        }
        // With DOTween's default auto-kill, OnKill also runs when the sequence completes, so the
        // flag clears at the end of the animation.
        seq.OnKill(() => tileFlyAnimationInProgress = false);

    }

    /// <summary>
    /// Builds a multiplier map from the current round's GridData row and gives slot i its index and
    /// multiplier. The row must have an entry for every rack slot, or the lookup by i throws.
    /// </summary>
    public void InitTileRackSlots()
    {
        int currRound = associatedGame.CurrRound - 1;
        WSGridRowData gridRowData;
        Dictionary<int, int> dict = new Dictionary<int, int>();
        for(int j = 0; j < associatedGame.GridData[currRound].Count; j++)
        {
            dict[j] = (int)associatedGame.GridData[currRound][j];
        }
        gridRowData.scoreMultiplierPosData = dict;
        for (int i = 0; i < _tileRackSlots.Length; i++)
        {
            _tileRackSlots[i].gameObject.SetActive(true);
            _tileRackSlots[i].Init(i, true, gridRowData.scoreMultiplierPosData[i]);
        }
    }

    /// <summary>
    /// Returns the next letter of the tutorial word based on how many letters are already on the
    /// grid. With "BR" placed it returns "A"; once 5 or more letters are placed it returns an empty
    /// string.
    /// </summary>
    public static string GetNextFtueCharacterToPlay() //get character which is to be placed
    {
        int currWordOnGridLength = wordOnGrid.Length;

        string wordToPlay = "BRAVE";

        if (currWordOnGridLength == 7 || currWordOnGridLength >= wordToPlay.Length)
        {
            return "";
        }

        return wordToPlay[currWordOnGridLength].ToString();
    }

    /// <summary>
    /// Shared by every screen through the static round event, so a screen without a game yet
    /// ignores it.
    /// </summary>
    private void OnRoundChanged(params object[] args)
    {
        if (associatedGame != null)
        {
            currRoundNo.text = "Round " + associatedGame.CurrRound.ToString();
            ShowRoundInfoPopup();
        }
    }

    /// <summary>
    /// A popup is shown only for rounds 1 to 4. When a move time limit is active (not -1), 2 is
    /// added to TurnTimeoutTs before any open popups are closed and the round panel is shown.
    /// </summary>
    private void ShowRoundInfoPopup()
    {
        if (associatedGame.CurrRound <= 4)
        {
            if (Runtime.WordStrikeMoveTime != -1)
            {
                associatedGame.TurnTimeoutTs += 2;
            }
            PSScreenManager.GetTopMostTweenedScreen().CloseAllPopups();

            PSScreenManager.ShowPopupImmediate<RoundInfoPanel>(new[] { associatedGame.CurrRound.ToString() });
        }
    }

    private void HideTilesAndSlots()
    {
        for (int i = 0; i < _uiTiles.Length; i++)
        {
            _uiTiles[i].Hide();
        }

        for (int i = 0; i < _uiSlots.Length; i++)
        {
            _uiSlots[i].Hide();
        }
    }

    /// <summary>
    /// For a WORD move, only the tiles left in the UI slots fade out and the placed tiles fly to
    /// the grid row. Any other move type fades every tile, skips the per-tile loop, and only flips
    /// the score slot.
    /// </summary>
    private void PlayWordFormedAnimation(int rowIndex, WordStrikeMove move)
    {
        wordFormedAnimationInProgress = true;
        List<WSUITile> inactiveUiTiles = new List<WSUITile>();
        if(move.Type == WordStrikeMoveType.WORD)
        {
            inactiveUiTiles = GetTilesInDragArea();
        }
        else
        {
            inactiveUiTiles = _uiTiles.ToList();
        }

        for (int i = 0; i < inactiveUiTiles.Count; i++)
        {
            inactiveUiTiles[i].HideWithFade(null,false);
        }

        Sequence seq = DOTween.Sequence();
        List<WSTileRackSlot> activeTileRackSlots = new List<WSTileRackSlot>(WSTileRack.instance.GetActiveTileRackSlots());           //Getting only those tileRackLsots which are not empty
        WSGridRow[] gridRows = userGridRows;

        // The tile count divides the timing offsets. Because the loop only runs for WORD moves, a
        // zero count never reaches that division here.
        int numberOfTilesOnBoard = activeTileRackSlots.Count;
        

        if(move.Type == WordStrikeMoveType.WORD)
        {
            SoundController.data.playApply();

            for (int i = 0; i < activeTileRackSlots.Count; i++)
            {
                var tile = activeTileRackSlots[i].WSUiTile;
                var endPos = gridRows[rowIndex].BoardSlots[i].transform;

                // With 5 tiles and i = 2: the lift starts at 1 + 2 × 0.06 = 1.12 s, the X and Y
                // moves onto the slot at 1.2 + 2 × 0.07 = 1.34 s, the shine at 1 + 1.0 + 3 × 0.1 =
                // 2.3 s, the focus grows at 2.39 s and fades at 3.14 s.
                seq.Insert(WORD_FORMED_TILE_FADE_DELAY + i * (WORD_FORMED_MOVE_Y_TIMER / numberOfTilesOnBoard), tile.transform.DOMoveY((endPos.transform.position.y + WORD_FORMED_MOVE_Y_OFFSET), WORD_FORMED_MOVE_Y_TIMER));
                seq.Insert(WORD_FORMED_TILE_FADE_DELAY + WORD_FORMED_MOVE_DELAY + i * ((WORD_FORMED_MOVE_TIMER) / numberOfTilesOnBoard), tile.transform.DOMoveX(endPos.position.x, WORD_FORMED_MOVE_TIMER).SetEase(Ease.OutQuad).OnComplete(() => tile.TilePartile.gameObject.SetActive(true)));
                seq.Insert(WORD_FORMED_TILE_FADE_DELAY + WORD_FORMED_MOVE_DELAY + i * ((WORD_FORMED_MOVE_TIMER) / numberOfTilesOnBoard), tile.transform.DOMoveY(endPos.position.y, WORD_FORMED_MOVE_TIMER).SetEase(Ease.InQuad));
                // Join starts this scale together with the previous tween, the descent onto the
                // board slot.
                seq.Join(tile.transform.DOScale(WORD_FORMED_SCALE, WORD_FORMED_SCALE_TIMER).SetEase(Ease.OutBounce));


                tile.ShowAndFadeShine(seq, WORD_FORMED_TILE_FADE_DELAY + WORD_FORMED_FADE_SHINE_DELAY_1 * numberOfTilesOnBoard + (i + 1) * (WORD_FORMED_FADE_SHINE_DELAY_2 / numberOfTilesOnBoard));
                seq.Insert(WORD_FORMED_TILE_FADE_DELAY + WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * numberOfTilesOnBoard + i * ((WORD_FORMED_MOVE_TIMER) / numberOfTilesOnBoard), tile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, WORD_FORMED_CIRCULAR_FOCUS_TIMER));
                seq.Insert(WORD_FORMED_TILE_FADE_DELAY + WORD_FORMED_CIRCULAR_FOCUS_DELAY_3 * numberOfTilesOnBoard + i * ((WORD_FORMED_MOVE_TIMER) / numberOfTilesOnBoard), tile.CircularFocus.DOFade(0, WORD_FORMED_CIRCULAR_FOCUS_TIMER).OnComplete(() =>
                {
                    // Resets the focus ring and particles immediately, so the tile can play the
                    // same effect again later.
                    tile.CircularFocus.DOFade(0.6f, 0f);
                    tile.CircularFocus.transform.DOScale(Vector3.zero, 0f);
                    tile.TilePartile.gameObject.SetActive(false);
                }));
            }
        }
        // The score button flip is added to the same sequence, so it plays for both WORD and PASS
        // moves.
        gridRows[rowIndex].WSScoreSlot.RotateScoreButtonAnimation(seq, move.WordScore.ToString());

        // Clears the animation flag and switches off the drag-area particles of the tiles that
        // were faded.
        seq.OnKill(() => {
            wordFormedAnimationInProgress = false;
            for (int i = 0; i < inactiveUiTiles.Count; i++)
            {
                inactiveUiTiles[i].TileDragAreaParticle.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Treats the first child of each UI slot as the tile sitting in it. Empty slots add nothing,
    /// and the order follows _uiSlots.
    /// </summary>
    protected List<WSUITile> GetTilesInDragArea()
    {
        List<WSUITile> tilesInDragArea = new List<WSUITile>();

        foreach (var slot in _uiSlots)
        {
            if(slot.transform.childCount > 0)
            {
                var tile = slot.transform.GetChild(0).GetComponent<WSUITile>();
                tilesInDragArea.Add(tile);
            }
        }

        return tilesInDragArea;
    }

    /// <summary>
    /// The opponent's letters have no rack tiles, so temporary tiles are cloned at the opponent's
    /// profile image and flown into the opponent row. With a 5-letter word, tile i starts moving at
    /// i × 0.07 s and shines at 1.0 + i × 0.1 s.
    /// </summary>
    private void PlayOpponentWordFormedAnimation(int rowIndex, WordStrikeMove move)
    {
        Sequence seq = DOTween.Sequence();
        // Clears the references to clones that were destroyed at the end of the previous opponent
        // animation.
        _animationUiTiles.Clear();
        string wordPlayed = move.WordPlayed.ToUpper();
        WSGridRow[] gridRows = oppGridRows;
        SoundController.data.playApply();

        for (int i = 0; i < wordPlayed.Length; i++)
        {
            var newTileGO = Instantiate(animationUiTile, transform);
            _animationUiTiles.Add(newTileGO);

            WSUITile uiTile = newTileGO.GetComponent<WSUITile>();
            // Clones have no slot or parent and get the upper-cased letter with its score.
            uiTile.Init(null, wordPlayed[i].ToString(), null, WordStrike.GetLetterScore(wordPlayed[i].ToString()), false, false);
            uiTile.transform.position = opponentProfileImage.position;

            var endPos = gridRows[rowIndex].BoardSlots[i].transform;


            seq.Insert(i * (WORD_FORMED_MOVE_TIMER / wordPlayed.Length), newTileGO.transform.DOMove(endPos.position, WORD_FORMED_MOVE_TIMER).OnComplete(() => uiTile.TilePartile.gameObject.SetActive(true)));
            seq.Join(newTileGO.transform.DOScale(WORD_FORMED_OPPONENT_TILE_SCALE, WORD_FORMED_SCALE_OPPONENT_TIMER).SetEase(Ease.OutBounce));
            uiTile.ShowAndFadeShine(seq, WORD_FORMED_FADE_SHINE_DELAY_1 * wordPlayed.Length + i * (WORD_FORMED_FADE_SHINE_DELAY_2 / wordPlayed.Length));
            seq.Insert(WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * wordPlayed.Length + i * ((WORD_FORMED_MOVE_TIMER) / wordPlayed.Length), uiTile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, WORD_FORMED_CIRCULAR_FOCUS_TIMER));
            seq.Insert(WORD_FORMED_CIRCULAR_FOCUS_DELAY_3 * wordPlayed.Length + i * ((WORD_FORMED_MOVE_TIMER) / wordPlayed.Length), uiTile.CircularFocus.DOFade(0, WORD_FORMED_CIRCULAR_FOCUS_TIMER).OnComplete(() =>
            {
                uiTile.CircularFocus.DOFade(0.6f, 0f);
                uiTile.CircularFocus.transform.DOScale(Vector3.zero, 0f);
                uiTile.TilePartile.gameObject.SetActive(false);
            }));
        }

        gridRows[rowIndex].WSScoreSlot.RotateScoreButtonAnimation(seq, move.WordScore.ToString());
        // Clearing wordFormedAnimationInProgress here covers the opponent path, which never sets
        // it itself.
        seq.OnKill(() => {
            wordFormedAnimationInProgress = false;
            DestroyAnimationUiTiles();
        });
    }

    /// <summary>
    /// Destroys the clones but keeps the list; it is cleared at the start of the next opponent
    /// animation.
    /// </summary>
    private void DestroyAnimationUiTiles()
    {
        for (int i = 0; i < _animationUiTiles.Count; i++)
        {
            Destroy(_animationUiTiles[i]);
        }
    }

    /// <summary>
    /// rowIndex must be a valid row; the default of -1 would index outside both arrays.
    /// </summary>
    private void EnableGridRow(int rowIndex = -1, bool forOpponent = false)
    {
        if (forOpponent)
        {
            oppGridRows[rowIndex].EnableGridRow();
        }
        else
        {
            userGridRows[rowIndex].EnableGridRow();
        }
    }

    /// <summary>
    /// Sequence: optional delay, animation, a 2.5 s wait, the word written into the grid row,
    /// another 1 s (user) or 1.5 s (opponent), then the game state update and the turn event.
    /// isMovePlayInProgress is cleared on every exit path.
    /// </summary>
    IEnumerator PlayMove(int rowIndex, WordStrikeMove move, bool forOpponent, int moveTime = 0)
    {
        isMovePlayInProgress = true;
        if (!forOpponent)
        {
            // When the row already holds a move, this only waits one frame and then continues.
            if (associatedGame.PlayerMoves.ContainsKey(rowIndex)) { yield return null; }
        }
        moveStatus.gameObject.SetActive(false);

        // The user passes 0 and the bot passes its think time in seconds.
        yield return new WaitForSeconds(moveTime);
        if (forOpponent)
        {
            // For the opponent, the move passed in is replaced by the game's chosen move. A null
            // move ends the coroutine early.
            move = associatedGame.GetMoveToPlay();
            if (move == null)
            {
                isMovePlayInProgress = false;
                yield break;
            }
        }


        // A tutorial popup on top is told to check whether it should close before the move
        // animates.
        if (IsFtueVisible())
        {
            (PSScreenManager.GetTopMostBaseScreen() as WSFtuePopup)?.CheckHide();
        }

        // Power-ups and the score badge are disabled for the whole animation and re-enabled by
        // InitPowerups at the end.
        DisablePowerups();
        scoreBlock.SetActive(false);


        if (!forOpponent)
        {
            PlayWordFormedAnimation(rowIndex, move);
        }
        else
        {
            // Stops the top HUD timer updates while the opponent's move is shown.
            WSGameboardTopHUD.updateTimer = false;

            if (!UIController.instance.CheckForInternet(false))
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
                associatedGame.ResignGame();
                // After resigning on lost internet, the opponent move is not animated or played.
                isMovePlayInProgress = false;
                yield break;
            }
            WSGameboardTopHUD.RaiseOnDisableThinkingUi();
            PlayOpponentWordFormedAnimation(rowIndex, move);
        }

        // Gives the word-formed animation time to play before the static board tiles replace it.
        yield return new WaitForSeconds(2.5f);

        if (forOpponent)
        {
            oppGridRows[rowIndex].PlayWord(move.WordPlayed, move.WordScore.ToString(), _boardTilePrefab, rowIndex + 1);
        }
        else
        {
            userGridRows[rowIndex].PlayWord(move.WordPlayed, move.WordScore.ToString(), _boardTilePrefab, rowIndex + 1);
        }
        var timeDelay = forOpponent ? 1.5f : 1f;
        yield return new WaitForSeconds(timeDelay);

        // The round is captured before PlayTurn, so the turn event carries the round the move was
        // made in even if PlayTurn changes CurrRound.
        int roundNo = associatedGame.CurrRound;
        associatedGame.PlayTurn(rowIndex, move, forOpponent); 

        // The first argument is true for the user's own move.
        RaiseOnTurnPlayed(!forOpponent, roundNo);

        InitPowerups();
        isMovePlayInProgress = false;
    }

    /// <summary>
    /// Submits the word accepted by GetWordFromRack for the current row. It does nothing while a
    /// move is playing, and it stops the board-edge timer pulse first.
    /// </summary>
    public void OnWordPlayedOnGrid()
    {
        if(isMovePlayInProgress)
        {
            return;
        }

        if (timerAnimationRunning)
        {
            ToggleTimerAnimation(false);
        }


        int currRound = associatedGame.CurrRound - 1;
        int score = associatedGame.CalculateRowScore(wordToPlay, currRound);

        WordStrikeMove move = new WordStrikeMove()
        {
            RowNumber = currRound + 1,
            Type = WordStrikeMoveType.WORD,
            WordPlayed = wordToPlay,
            WordScore = score
        };

        StartCoroutine(PlayMove(currRound, move, false));
        // The move object already holds the word, so the shared strings can be cleared before the
        // coroutine reaches PlayTurn.
        wordToPlay = string.Empty;
        wordOnGrid = string.Empty;
    }

    /// <summary>
    /// Optional args[0] is the bot delay in seconds and must be a boxed int; without it the delay
    /// is 5.
    /// </summary>
    public void OnBotMovePlayed(params object[] args)
    {
        int botMoveTime = 5;
        if(args.Length > 0)
        {
            botMoveTime = (int)args[0];
        }
        Debug.LogError("Bot will play after : " + botMoveTime + " seconds");
        // Passes a null move; PlayMove replaces it with the game's chosen move once the delay
        // ends.
        botMoveCoroutine = StartCoroutine(PlayMove(associatedGame.CurrRound - 1, null, true, botMoveTime));
    }

    private void OnTilePlaced()
    {
        GetWordFromRack();
    }

    /// <summary>
    /// Called after every tile placement. It rebuilds the word from the rack slots, records it, and
    /// updates the score badge, the status banner and the strength meter.
    /// </summary>
    private void GetWordFromRack()
    {
        if (initInProgress)
        {
            return;
        }
        actionPerformed = true;
        // The bottom HUD gets the slots before the word is checked, so it sees every placement,
        // including empty and invalid ones.
        WSGameboardBottomHUD.RaiseOnTilePlaced(_tileRackSlots);


        //if all slots are empty, return early
        //if any one slot is not empty, then check if word is valid


        var tilesOnBoard = new StringBuilder();

        int totalRackSlots = _tileRackSlots.Length;

        // Each empty slot adds a space, so the string length always equals the number of rack
        // slots.
        for (int i = 0; i < totalRackSlots; i++)
        {
            if (_tileRackSlots[i].WSUiTile != null && !_tileRackSlots[i].IsEmpty)
            {
                tilesOnBoard.Append(_tileRackSlots[i].WSUiTile.Ch);
            }
            else
            {
                tilesOnBoard.Append(" ");
            }
        }


        // The seven-space literal matches a fully empty rack only when there are exactly 7 rack
        // slots.
        if (String.IsNullOrEmpty(tilesOnBoard.ToString()) || tilesOnBoard.ToString().Equals("       "))
        {
            wordOnGrid = string.Empty;
            moveStatus.gameObject.SetActive(false);
            return;
        }
        string constructedWord = tilesOnBoard.ToString();
        // Only trailing spaces are trimmed: "BRA    " becomes "BRA", but "BR A   " becomes "BR A",
        // which the word list will not contain.
        constructedWord = constructedWord.TrimEnd();
        wordOnGrid = constructedWord;

        if (CheckIfWordPlayable(constructedWord))
        {
            //word is valid

            wordToPlay = constructedWord;
            validWordPlaced = true;
            // A 7-letter word leaves no tiles in the UI slots, and the swap works on those tiles,
            // so swap is disabled.
            if (wordToPlay.Length == 7)
            {
                superSwapPowerUp.TogglePowerUpState(false);
            }
            else
            {
                superSwapPowerUp.TogglePowerUpState(true);
            }
            // While the tutorial is shown, only the tutorial word enables play and completes the
            // tutorial step; any other valid word is kept but gets no feedback.
            if (IsFtueVisible())
            {
                if (constructedWord == "BRAVE")
                {
                    WSGameboardBottomHUD.RaiseOnValidWordFormed(true);
                    DisplayScoreBlock();
                    GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
                }
            }
            else
            {
                WSGameboardBottomHUD.RaiseOnValidWordFormed(true);
                DisplayScoreBlock();
                CheckAndShowWSM(wordToPlay);
            }
        }
        else
        {
            // An invalid word disables play, hides the score badge, resets the meter when it is
            // active this turn, and shows the red banner.
            WSGameboardBottomHUD.RaiseOnValidWordFormed(false);
            validWordPlaced = false;
            scoreBlock.SetActive(false);
            CheckAndShowWSM("");
            moveStatus.gameObject.SetActive(true);
            moveStatus.GetComponent<RectTransform>().sizeDelta = new Vector2(1600f, 128f);
            moveStatus.color = INVALID_MOVE_COLOR;
            moveStatusText.text = INVALID_MOVE_TEXT;
        }
    }

    /// <summary>
    /// Checks the lowercase word against the word list and the explicit-word list; a word in both
    /// is rejected.
    /// </summary>
    private bool CheckIfWordPlayable(string word)
    {
        bool canBePlayed = WordStrikeManager.Instance.WORD_LIST.Contains(word.ToLower()) && !WordStrikeManager.Instance.EXPLICIT_WORDS.Contains(word.ToLower());

        return canBePlayed;
    }

    private void DisplayScoreBlock()
    {
        int currRound = associatedGame.CurrRound - 1;
        int score = associatedGame.CalculateRowScore(wordToPlay, currRound);

        // The badge is attached to the rack slot holding the word's last letter. "BRAVE" uses slot
        // 4, which works because a valid word has no gaps and starts at slot 0.
        int tileRackSlotIndex = wordToPlay.Length - 1;

        scoreBlock.transform.parent = _tileRackSlots[tileRackSlotIndex].transform;
        scoreBlock.transform.localPosition = new Vector3(80f, -77f, 0f);

        scoreText.text = score.ToString();
        // Moving the badge to last sibling draws it above the slot's other children.
        scoreBlock.transform.SetAsLastSibling();

        scoreBlock.SetActive(true);
        moveStatus.gameObject.SetActive(true);
        moveStatus.GetComponent<RectTransform>().sizeDelta = new Vector2(1600f, 128f);
        moveStatus.color = VALID_MOVE_COLOR;

        string moveText = VALID_MOVE_TEXT.Replace("{word}", wordToPlay.ToUpper());
        moveText = moveText.Replace("{score}", score.ToString());

        moveStatusText.text = moveText;
    }


    #region All user input actions

    /// <summary>
    /// Recall is possible only on the player's own turn in a live game, and only when at least one
    /// tile refers to a rack slot.
    /// </summary>
    private bool CanRecallTiles()
    {
        if (associatedGame.GameOver || !associatedGame.IsMyTurn())
        {
            return false;
        }
        else
        {
            for (int i = 0; i < _uiTiles.Length; i++)
            {
                if (_uiTiles[i].WSTileRackSlot != null)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void Recall(bool animate = true)
    {
        if (!CanRecallTiles())
        {
            return;
        }
        moveStatus.gameObject.SetActive(false);

        // Moving the tiles back is handled by the rack; this screen only hides the move banner.
        WSTileRack.instance.Recall(_tileRackSlots, animate);
    }

    /// <summary>
    /// Shuffles only while every tile is in a UI slot. Occupied slots are randomly permuted and
    /// tile i moves to the i-th shuffled slot.
    /// </summary>
    public void Shuffle()
    {
        if (!CanShuffleTiles())
        {
            return;
        }

        actionPerformed = true;

        List<WSUISlot> occupiedUiSlots = new List<WSUISlot>();
        for (int i = 0; i < _uiSlots.Length; i++)
        {
            if (!_uiSlots[i].IsEmpty && _uiSlots[i].WSUiTile != null)
            {
                occupiedUiSlots.Add(_uiSlots[i]);
            }
        }

        PSUtil.Shuffle(occupiedUiSlots);

        for (int i = 0; i < _uiTiles.Length; i++)
        {
            // Indexes the shuffled list by tile, so every tile must be in an occupied slot.
            // CanShuffleTiles checks the rack for that before this runs.
            _uiTiles[i].GoToUISlot(occupiedUiSlots[i], true);
        }

    }

    /// <summary>
    /// Returns false as soon as any rack slot holds a tile; true means every tile is back in the
    /// drag area.
    /// </summary>
    private bool CanShuffleTiles()
    {
        if (associatedGame.GameOver || !associatedGame.IsMyTurn())
        {
            return false;
        }
        else
        {
            int numberOfTilesOnBoard = 0;
            for (int i = 0; i < _tileRackSlots.Length; i++)
            {
                if (!_tileRackSlots[i].IsEmpty && _tileRackSlots[i].WSUiTile != null)
                {
                    return false;
                }
            }
            //if all tiles are on rack

            return true;
        }
    }

    /// <summary>
    /// A pass is a PASS move worth 0 points that goes through the same PlayMove path, which fades
    /// all tiles and flips the score slot.
    /// </summary>
    private void PassMove()
    {
        if (associatedGame.GameOver || !associatedGame.IsMyTurn() || isMovePlayInProgress)
        {
            return;
        }

        int currRound = associatedGame.CurrRound - 1;
        wordToPlay = "";
        WordStrikeMove move = new WordStrikeMove()
        {
            RowNumber = currRound + 1,
            Type = WordStrikeMoveType.PASS,
            WordPlayed = "",
            WordScore = 0

        };
        // Unity's overloaded equality makes a destroyed component compare equal to null, so the
        // coroutine is started only while this screen still exists.
        if (this != null)
        {
            StartCoroutine(PlayMove(currRound, move, false));
        }

    }

    private void ResignGame()
    {
        if (associatedGame.GameOver) return;
        associatedGame.ResignGame();
    }
    #endregion All user input actions

    #region Ftue

    /// <summary>
    /// True when the top-most base screen is the tutorial popup.
    /// </summary>
    public static bool IsFtueVisible()
    {
        return PSScreenManager.GetTopMostBaseScreen() as WSFtuePopup != null;
    }

    #endregion Ftue

    #region Powerup

    /// <summary>
    /// On the player's turn, swap is on. Word power shows its button until it is used this turn,
    /// then shows the meter. Word reveal is on unless already used this turn. Coin prices (indices
    /// 0, 1, 2) are shown only when PowerUpUsed is true.
    /// </summary>
    private void InitPowerups()
    {
        if (associatedGame.IsMyTurn())
        {
            superSwapPowerUp.TogglePowerUpState(true);

            // A usage turn equal to TotalTurnCount means the power-up was already used this turn.
            bool canShowWordPower = associatedGame.LastWsmUsedTurn != associatedGame.TotalTurnCount;
            if (canShowWordPower)
            {
                wsmPowerUp.gameObject.SetActive(true);
                wsmPowerUp.TogglePowerUpState(true);
                meter.SetActive(false);
            }
            else
            {
                wsmPowerUp.gameObject.SetActive(false);
                wsmPowerUp.TogglePowerUpState(false);
                meter.SetActive(true);
            }

            if (associatedGame.LastWordRevealUsedTurn != associatedGame.TotalTurnCount)
            {
                wordRevealPowerup.TogglePowerUpState(true);
            }
            else
            {
                wordRevealPowerup.TogglePowerUpState(false);
            }

            if (WordStrikeManager.Instance.PowerUpUsed)
            {
                superSwapCoinCount.gameObject.SetActive(true);
                superSwapCoinCount.text = Runtime.WordStrikePowerupsCoinValue[0].ToString();
                wsmCoinCount.gameObject.SetActive(true);
                wsmCoinCount.text = Runtime.WordStrikePowerupsCoinValue[1].ToString();
                wordRevealCoinCount.gameObject.SetActive(true);
                wordRevealCoinCount.text = Runtime.WordStrikePowerupsCoinValue[2].ToString();
            }
            else
            {
                superSwapCoinCount.gameObject.SetActive(false);
                wsmCoinCount.gameObject.SetActive(false);
                wordRevealCoinCount.gameObject.SetActive(false);
            }
        }
        else
        {
            DisablePowerups();
        }
    }

    /// <summary>
    /// Keeps the word power button visible but disabled and hides the meter, whatever was shown
    /// before.
    /// </summary>
    private void DisablePowerups()
    {
        superSwapPowerUp.TogglePowerUpState(false);
        wsmPowerUp.TogglePowerUpState(false);
        wsmPowerUp.gameObject.SetActive(true);
        meter.SetActive(false);
        wordRevealPowerup.TogglePowerUpState(false);
    }


    /// <summary>
    /// Requires internet. actionPerformed is set before the animation check, so even an ignored tap
    /// counts as activity for the hint timer.
    /// </summary>
    public void SuperSwapClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        actionPerformed = true;
        if (tileFlyAnimationInProgress || tileFadeAnimationInProgress)
        {
            return;
        }
        HideContextualPopup();
        var inactiveUiTiles=GetTilesInDragArea();
        
        // No tiles in the drag area means nothing to swap, so no coins are taken.
        if (inactiveUiTiles.Count == 0)
            return;
        // When PowerUpUsed is false the swap is free; otherwise it costs
        // WordStrikePowerupsCoinValue[0], and a short balance opens the coin store without
        // charging.
        if (!WordStrikeManager.Instance.PowerUpUsed)
        {
            PerformSwapOperation();
            Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(associatedGame), "powerup_use", "swap", "", "", associatedGame.Player2Refid, "", "");
        }
        else
        {
            int coinValue = Runtime.WordStrikePowerupsCoinValue[0];
            if (Economy.TotalCash < coinValue)
            {
                PSScreenManager.ShowPopupImmediate<MiniStoreCoins>();
                return;
            }

            Economy.SubtractCash(coinValue);
            GameEvents.RaiseOnRefreshEconomyWithAnim();
            PerformSwapOperation();
            Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(associatedGame), "powerup_use", "swap", "", "", associatedGame.Player2Refid, "", "");
            Track.TrackCounter("cash", "spend", "mini_powerups", "swap", Economy.TotalCash.ToString(), coinValue.ToString(), "mini_games", "", "");
        }
    }

    /// <summary>
    /// Replaces every tile left in the drag area with a new letter. The removed letters go back
    /// into the letter feed, and the fly-in replays once the fade sequence is killed.
    /// </summary>
    private void PerformSwapOperation()
    {
        Sequence seq = DOTween.Sequence();
        tileFadeAnimationInProgress = true;
        List<WSUITile> inactiveUiTiles = GetTilesInDragArea();
        List<string> tilesOnBoard = new List<string>();
        HashSet<string> tilesOnBoardWithoutDuplicates = new HashSet<string>();
        foreach (var tile in inactiveUiTiles)
        {
            tilesOnBoard.Add(tile.Ch);
            tilesOnBoardWithoutDuplicates.Add(tile.Ch);
            // The fade tweens join the shared sequence, whose OnKill starts the fly-in for the
            // same tiles.
            tile.HideWithFade(seq, true);
        }
        if (inactiveUiTiles.Count == 0)
        {
            return;
        }
        WordStrikeManager.Instance.PowerUpUsed = true;
        // Setting this to -1 makes the usage turn differ from the current turn, so InitPowerups
        // re-enables word reveal after a swap.
        associatedGame.LastWordRevealUsedTurn = -1;
        InitPowerups();
        string remainingLetterInRack = associatedGame.Player1TileRack;

        //remove the selectedletters from the rack
        foreach (var letter in tilesOnBoard)
        {
            // Removes one occurrence of each swapped letter. For a rack "BRAVEST" with A, E and T
            // swapped, "BRVS" remains; every swapped letter must appear in the rack, or IndexOf
            // gives -1 and Remove throws.
            remainingLetterInRack = remainingLetterInRack.Remove(remainingLetterInRack.IndexOf(letter, StringComparison.Ordinal), 1);
        }

        string lettersToBeAllocated = associatedGame.GenerateNewLettersForRackAfterSwap(remainingLetterInRack, tilesOnBoardWithoutDuplicates);
        // The rack stored on the game is the full string returned by the generator, and its first
        // 7 - remaining-length characters are then given to the swapped tiles in drag-area order
        // (3 characters in the example above).
        associatedGame.Player1TileRack = lettersToBeAllocated;
        //allocate new letters to the uitile with no letters
        lettersToBeAllocated = lettersToBeAllocated.Substring(0, 7 - remainingLetterInRack.Length);
        int lettersUsed = 0;
        foreach (var tile in inactiveUiTiles)
        {
            tile.AllocateNewLetter(lettersToBeAllocated[lettersUsed].ToString());
            lettersUsed++;
        }

        // Each swapped letter is added back to the feed before the letter bag and the word reveal
        // candidates are recomputed.
        foreach (var usedLetter in tilesOnBoard)
        {
            associatedGame.Alphabet.LettersFeed.Add(usedLetter);
        }
        associatedGame.UpdateLetterBag();
        associatedGame.ReComputeWordRevealMovesAfterSwap();
        seq.OnKill(() => {
            tileFadeAnimationInProgress = false;
            PlayTileFlyInAnimation(inactiveUiTiles);
        });
    }

    /// <summary>
    /// Sends tiles marked needSwap back to their own UI slots.
    /// </summary>
    private void ResetTilesSelectedForSwap()
    {
        for (int i = 0; i < _uiTiles.Length; i++)
        {
            WSUITile tile = _uiTiles[i];
            if (tile.needSwap)
            {
                tile.GoToUISlot(tile.UiSlot);
            }
        }
    }

    public void SuperSwapLongPressed()
    {
        actionPerformed = true;
        if(tileFlyAnimationInProgress)
        {
            return;
        }
        contextualPopup.gameObject.SetActive(true);
        contextualPopup.GetComponent<WELRERENImage>().color = SWAP_CONTEXTUAL_POPUP_BG;
        contextualArrow.GetComponent<WELRERENImage>().color = SWAP_CONTEXTUAL_POPUP_BG;
        // The arrow's x position puts it under the pressed button: 20 for swap, 190 for word
        // reveal, 360 for word power.
        contextualArrow.anchoredPosition = new Vector3(20, -30, 0);
        contextualPopup.onClick.RemoveAllListeners();
        contextualPopup.onClick.AddListener(HideContextualPopup);
        // Whichever comes first, the 3-second Invoke or a tap, hides the popup; the other call
        // then finds it inactive.
        Invoke(nameof(HideContextualPopup), 3f);
        contextualTitle.text = SWAP;
        contextualInfo.text = SWAP_INFO;
    }

    /// <summary>
    /// Shows word strength for the current grid word. The first use, when PowerUpUsed is false, is
    /// free; later uses cost WordStrikePowerupsCoinValue[1]. Recording the usage turn makes
    /// InitPowerups swap the button for the meter.
    /// </summary>
    public void WSMClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        actionPerformed = true;
        if (tileFlyAnimationInProgress)
        {
            return;
        }
        HideContextualPopup();

        if (!WordStrikeManager.Instance.PowerUpUsed)
        {
            WordStrikeManager.Instance.PowerUpUsed = true;
            associatedGame.LastWsmUsedTurn = associatedGame.TotalTurnCount;
            InitPowerups();
            CheckAndShowWSM(wordOnGrid);
            Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(associatedGame), "powerup_use", "wsm", "", "", associatedGame.Player2Refid, "", "");

        }
        else
        {
            int coinValue = Runtime.WordStrikePowerupsCoinValue[1];
            if (Economy.TotalCash < coinValue)
            {
                PSScreenManager.ShowPopupImmediate<MiniStoreCoins>();
                return;
            }

            Economy.SubtractCash(coinValue);
            GameEvents.RaiseOnRefreshEconomyWithAnim();
            associatedGame.LastWsmUsedTurn = associatedGame.TotalTurnCount;
            InitPowerups();
            CheckAndShowWSM(wordOnGrid);
            Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(associatedGame), "powerup_use", "wsm", "", "", associatedGame.Player2Refid, "", "");
            Track.TrackCounter("cash", "spend", "mini_powerups", "wsm", Economy.TotalCash.ToString(), coinValue.ToString(), "mini_games", "", "");

        }
    }

    public void WSMLongPressed()
    {
        actionPerformed = true;
        if (tileFlyAnimationInProgress || tileFadeAnimationInProgress)
        {
            return;
        }
        contextualPopup.gameObject.SetActive(true);
        contextualPopup.GetComponent<WELRERENImage>().color = WSM_CONTEXTUAL_POPUP_BG;
        contextualArrow.GetComponent<WELRERENImage>().color = WSM_CONTEXTUAL_POPUP_BG;
        contextualArrow.anchoredPosition = new Vector3(360, -30, 0);
        contextualPopup.onClick.RemoveAllListeners();
        contextualPopup.onClick.AddListener(HideContextualPopup);
        Invoke(nameof(HideContextualPopup), 3f);
        contextualTitle.text = WSM;
        contextualInfo.text = WSM_INFO;
    }

    private void HideContextualPopup()
    {
        if (contextualPopup.gameObject.activeSelf)
        {
            contextualPopup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs only in the turn the strength power-up was used. An empty word resets the bars; any
    /// other word lights bars in proportion to its score.
    /// </summary>
    private void CheckAndShowWSM(string word = "")
    {
        if(associatedGame.LastWsmUsedTurn != associatedGame.TotalTurnCount)
        {
            return;
        }
        if (string.IsNullOrEmpty(word))
        {
            ResetAnimation();
        }
        else
        {
            int score = associatedGame.CalculateRowScore(word, associatedGame.CurrRound - 1);
            int maxPossibleScore = associatedGame.GetMaxPossibleWordScore();
            // Strength is tenths of the best possible score, truncated and clamped to 1 to 10. A
            // score of 18 out of 40 gives 4.5, which truncates to 4.
            int strength = (int)(((float)score / (float)maxPossibleScore) * 10);
            if (strength == 0)
                strength = 1;
            else if (strength >= 10)
                strength = 10;
            StartCoroutine(PlayWSMAnimation(strength));
        }
    }

    private IEnumerator PlayWSMAnimation(int strength)
    {
        ResetAnimation();
        // Two bars per strength point, so strength 4 lights the first 8 children.
        strength = strength * 2;
        coloredBars.SetActive(true);
        for (int i = 0; i < coloredBars.transform.childCount; i++)
        {
            // Waits 0.05 s per child even for the unlit ones, so the coroutine's length depends on
            // the child count.
            yield return new WaitForSeconds(0.05f);
            if (i < strength)
            {
                coloredBars.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Turns off every bar, then the bar container.
    /// </summary>
    private void ResetAnimation()
    {
        for (int i = 0; i < coloredBars.transform.childCount; i++)
        {
            coloredBars.transform.GetChild(i).gameObject.SetActive(false);
        }
        coloredBars.SetActive(false);
    }

    /// <summary>
    /// Fetches a revealable move first; with none available, nothing is recalled or charged.
    /// Otherwise the tiles are recalled without animation, the usage turn is recorded, and the word
    /// is placed on the rack. After the first use it costs WordStrikePowerupsCoinValue[2].
    /// </summary>
    public void WordRevealClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        actionPerformed = true;
        if (tileFlyAnimationInProgress || tileFadeAnimationInProgress)
        {
            return;
        }
        HideContextualPopup();
        WordStrikeMove moveToReveal = associatedGame.GetWordRevealMove();
        if (moveToReveal != null)
        {
            Recall(false);
            if (!WordStrikeManager.Instance.PowerUpUsed)
            {
                WordStrikeManager.Instance.PowerUpUsed = true;

                associatedGame.LastWordRevealUsedTurn = associatedGame.TotalTurnCount;
                InitPowerups();
                PlaceMoveOnRack(moveToReveal);
                Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(associatedGame), "powerup_use", "word_reveal", "", "", associatedGame.Player2Refid, "", "");


            }
            else
            {
                int coinValue = Runtime.WordStrikePowerupsCoinValue[2];
                if (Economy.TotalCash < coinValue)
                {
                    PSScreenManager.ShowPopupImmediate<MiniStoreCoins>();
                    return;
                }

                Economy.SubtractCash(coinValue);
                GameEvents.RaiseOnRefreshEconomyWithAnim();


                associatedGame.LastWordRevealUsedTurn = associatedGame.TotalTurnCount;
                InitPowerups();
                PlaceMoveOnRack(moveToReveal);
                Track.TrackCounter("game", WordStrikeManager.Instance.GetGameIdForTracking(associatedGame), "powerup_use", "word_reveal", "", "", associatedGame.Player2Refid, "", "");
                Track.TrackCounter("cash", "spend", "mini_powerups", "word_reveal", Economy.TotalCash.ToString(), coinValue.ToString(), "mini_games", "", "");

            }

        }
    }

    /// <summary>
    /// For each letter in order, takes the first empty rack slot and moves the first drag-area tile
    /// with that upper-case letter into it. A letter with no matching tile is skipped.
    /// </summary>
    private void PlaceMoveOnRack(WordStrikeMove move)
    {
        string word = move.WordPlayed;
        for (int i = 0; i < word.Length; i++)
        {
            char tileChar = word[i];
            WSTileRackSlot tileRackSlot = null;
            // The slot and the tile list are fetched again for every letter, so each placement
            // sees the previous letter already moved.
            tileRackSlot = GetEmptyTileRackSlot();
            List<WSUITile> uiTilesOnRack = GetTilesInDragArea();
            for (int j = 0; j < uiTilesOnRack.Count; j++)
            {
                if (uiTilesOnRack[j].Ch.Equals(tileChar.ToString().ToUpper()))
                {
                    uiTilesOnRack[j].GoToRackSlot(tileRackSlot);
                    break;
                }
            }


        }
    }

    /// <summary>
    /// Returns the left-most empty rack slot, or null when all are filled.
    /// </summary>
    public WSTileRackSlot GetEmptyTileRackSlot()
    {
        WSTileRackSlot emptyRackSlot = null;
        for (int i = 0; i < _tileRackSlots.Length; i++)
        {
            if (_tileRackSlots[i].IsEmpty)
            {
                emptyRackSlot = _tileRackSlots[i];
                break;
            }
        }
        return emptyRackSlot;
    }


    public void WordRevealLongPressed()
    {
        actionPerformed = true;
        if(tileFlyAnimationInProgress)
        {
            return;
        }
        contextualPopup.gameObject.SetActive(true);
        contextualPopup.GetComponent<WELRERENImage>().color = WORD_REVEAL_CONTEXTUAL_POPUP_BG;
        contextualArrow.GetComponent<WELRERENImage>().color = WORD_REVEAL_CONTEXTUAL_POPUP_BG;
        contextualArrow.anchoredPosition = new Vector3(190, -30, 0);
        contextualPopup.onClick.RemoveAllListeners();
        contextualPopup.onClick.AddListener(HideContextualPopup);
        Invoke(nameof(HideContextualPopup), 3f);
        contextualTitle.text = WORD_REVEAL;
        contextualInfo.text = WORD_REVEAL_INFO;
    }

    #endregion

    #region Timer Animation

    /// <summary>
    /// Turning on adds an endless yoyo fade to full opacity over 0.4 s per edge image. Turning off
    /// kills those tweens, makes the edges transparent and hides the container.
    /// </summary>
    private void ToggleTimerAnimation(bool toggle)
    {
        if (toggle) //toggle on animation
        {
            timerAnimationRunning = true;
            boardEdgesContainer.SetActive(true);
            for (int i = 0; i < boardEdges.Length; i++)
            {
                // A second "on" call without an "off" in between adds duplicate tweens, and the
                // next "off" kills them all.
                animations.Add(boardEdges[i].DOFade(1f, WORD_FORMED_CIRCULAR_FOCUS_DELAY_3).SetLoops(-1, LoopType.Yoyo));
            }
        }
        else
        {
            timerAnimationRunning = false;
            foreach (Tweener animation in animations)
            {
                animation.Kill(false);
            }
            for (int i = 0; i < boardEdges.Length; i++)
            {
                boardEdges[i].color = TURN_TIMER_RUNNING;
            }
            animations.Clear();
            boardEdgesContainer.SetActive(false);
        }

    }
    #endregion

    #region Disabled Play Button feedback panel
    /// <summary>
    /// The message depends on whose turn it is.
    /// </summary>
    private void DisabledPlayButtonClicked()
    {
        if (associatedGame.IsMyTurn())
        {
            disabledPlayButtonPanelText.text = PLAYER_TURN_PLAY_BUTTON_TEXT;
        }
        else
        {
            disabledPlayButtonPanelText.text = OPPONENT_TURN_PLAY_BUTTON_TEXT;
        }
        disabledPlayButtonFeedbackPanel.SetActive(true);
    }

    public void HideDisabledPlayButtonPanel()
    {
        disabledPlayButtonFeedbackPanel.SetActive(false);
    }

    /// <summary>
    /// Compares the time away with the move time limit, in the same units as Game.ServerTime. Past
    /// the limit, the game ends with the opponent credited; otherwise, on the opponent's turn the
    /// bot move is restarted.
    /// </summary>
    private void ApplicationResumeTasks()
    {
        long cachedServerTime = Game.ServerTime - pauseTimeStamp;
        if (Runtime.WordStrikeMoveTime > 0)
        {
            if (cachedServerTime > Runtime.WordStrikeMoveTime)
            {
                // Counts the current round as left. In round 2, 4 - 2 + 1 = 3 rounds remain, so
                // Player2Score becomes Player1Score + 60 before resigning.
                int roundsLeft = 4 - associatedGame.CurrRound + 1;
                associatedGame.Player2Score = associatedGame.Player1Score + (roundsLeft * TIMEOUT_SCORE);
                ResignGame();
            }
            else
            {
                if (!associatedGame.IsMyTurn())
                {
                    // Stops the running bot PlayMove, if any. The bot move below is then raised
                    // again with a 3 second delay.
                    if (botMoveCoroutine != null)
                    {
                        StopCoroutine(botMoveCoroutine);
                    }
                    // Re-raises the bot turn with a 3-second delay; OnBotMovePlayed starts a new
                    // PlayMove and stores its handle.
                    RaiseOnBotTurnPlayed(3);
                }
            }

        }
    }

    /// <summary>
    /// Records server time on pause for the elapsed-time check on resume.
    /// </summary>
    private void ApplicationPauseTasks()
    {
        pauseTimeStamp = Game.ServerTime;
    }


    #endregion

    /// <summary>
    /// Overridden empty, so the hardware back button does nothing on this screen.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }
}
