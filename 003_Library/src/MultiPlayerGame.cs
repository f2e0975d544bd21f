/*
 * Models one two-player word-board game and carries it through its life: creation with a drawn
 * tile bag and racks, turns recorded by PlayTurn, syncing to the game server, and the end-of-game
 * decision and scoring. Per-player data lives in two string maps, and the board lives in
 * gridMatrix, mirrored to a run-length string by EncodeGrid and DecodeGrid. Each map holds a name,
 * a score, comma-separated per-turn word, score and word-info lists, a version and powerup turns.
 * syncToServer sends the whole game and marks it dirty; responseHandler dispatches every server
 * reply by action, merges newer state through LoadGameObjServer and sends any sync deferred
 * meanwhile. GeneratePossibleMoves runs a recursive prefix search (HorRecurse, VerRecurse,
 * CheckOtherFormedWords) over instance scratch fields to list legal moves for bots and for the
 * no-moves end check in CheckForGameOver, and local saves round-trip through
 * GetLocalMultiplayerGameObject and LoadLocalGameObj.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Firebase.DynamicLinks;
using System.Threading.Tasks;
using System.Linq;
using Library;
using System.Text;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Games sort through CompareTo so the most recently played comes first. [Serializable] with
/// [OptionalField] members lets older serialized copies that lack those fields still deserialize;
/// alphabet is [NonSerialized], so checkAndInitOptionalFields has to rebuild it after such a load.
/// </summary>
[Serializable()]
public class MultiPlayerGame : IComparable<MultiPlayerGame>
{
    /// <summary>Finished-game values of GameStatus: a win, the other seat resigning, or the other seat timing out.</summary>
    public enum GAME_STATUS { PLAYER1_WON = 1, PLAYER2_WON = 2, PLAYER1_QUIT = -3, PLAYER2_QUIT = -4, PLAYER2_WON_BY_TIMEOUT = -5, PLAYER1_WON_BY_TIMEOUT = -6 }

    /// <summary>
    /// Static hand-off state for a game opened from a dynamic link: the fetchDlinkGame reply parks
    /// the game in inviteGameToLaunch and sets dLinkGamesToHandle when open games haven't synced
    /// yet, and the first openGames page appends it to the list and clears the flag.
    /// </summary>
    public static bool dLinkGamesToHandle = false, inviteGamesFetched = false;
    /// <summary>
    /// syncToServer tags a start request as a referral game when defaultLinkGameToLaunch holds the
    /// same id, and the start reply moves its id to the server-assigned one so the match keeps
    /// holding.
    /// </summary>
    public static MultiPlayerGame inviteGameToLaunch = null, defaultLinkGameToLaunch = null;
    /// <summary>
    /// UpdateGameCompleteQuestProgress skips any game id found here, so a game listed in it earns
    /// no finish-quest credit.
    /// </summary>
    private static List<string> gamesCompletedInSession = new List<string>();
    private bool bot, gameOver, matchOfTheDay;
    /// <summary>
    /// Tracked as the letters of a word move in PlayTurn; for a pass or swap the tracked value is
    /// replaced by "pass" or "swap" for that turn only.
    /// </summary>
    public string lettersUsed = "";
    [SerializeField]
    private string gameId;
    private long lastPlayed;
    private string lastPlayedBy;
    [SerializeField]
    private string player1RefId, player2RefId;
    [SerializeField]
    private Dictionary<string, string> player1Info, player2Info;
    /// <summary>
    /// Run-length text form of the board, written by EncodeGrid and read by DecodeGrid; this
    /// string, not the matrix, is what goes to the server and into the local save.
    /// </summary>
    private string grid;
    /// <summary>
    /// opponentRack is filled from the server only when the opponent is a human; bot games keep the
    /// other rack in botRack instead.
    /// </summary>
    private string rack, opponentRack; //rack for login(current) user
    /// <summary>
    /// Remaining tile counts in 27 slots, indexed through Util.GetLetterBagIndexForCharacter; a bag
    /// whose counts sum to zero is what IsTileBagEmpty and CheckForGameOver treat as no tiles left.
    /// </summary>
    private int[] letterBag;
    /// <summary>
    /// gridMatrix is the committed board and gridClone the working copy where UpdateGrid places
    /// tentative tiles; UpdateOriginalGrid copies the clone over the matrix when a turn is played.
    /// Empty cells hold '?', tiles hold upper-case letters.
    /// </summary>
    private char[,] gridMatrix, gridClone;
    /// <summary>
    /// Per-cell blank-tile flags. DecodeGrid only ever sets flags, never clears them, so the fresh
    /// all-false array from InitGridAndLetterBag is what removes marks left by an older board.
    /// </summary>
    private bool[,] isJoker;
    /// <summary>
    /// Result of the last move search; movesComputedForTurn records which turnCount the list
    /// belongs to, and GenerateBotMoves reuses it for the same turn.
    /// </summary>
    private List<Move> possibleMoves;
    public int tw = 0;

    /// <summary>
    /// Counts turns by both players; PlayTurn increments it. Player1 moves first in games from
    /// CreateNewGame, so an odd count means player1 made the last move, which CheckAndFixGridMatrix
    /// relies on.
    /// </summary>
    private int turnCount = 0;
    public long timeForMove = -1;
    /// <summary>
    /// Besides the GAME_STATUS values, 4 marks a tie and -1 or -2 a decline, and a new instance
    /// starts at 5; SetResults handles 0 and 3 apart from the rest.
    /// </summary>
    private int gameStatus, gameFinishPoints = 0;
    /// <summary>
    /// botRack holds the bot's rack in bot games; in a non-bot game the server doesn't know yet (id
    /// containing "nogid" or "mbna") it carries the locally drawn opponent rack, which is sent as
    /// "orc".
    /// </summary>
    private string botRack, dynamicLink = "", dynamicLongLink = "";

    private int nudgeCount = 0;
    private bool currentTurnNudged = false;
    private List<Move> alliancePowerupMoves = new List<Move>();
    public bool blockTileAnimation = false;
    public int dl, tl, dw;

    /// <summary>
    /// Board positions (row * GridDim + col) of the tiles laid in the last turn.
    /// GetNewLetterIdsFromWordsPlayed appends the largest position touched as a final extra entry,
    /// which GetWordScoreForLastPlayedTurn leaves out when mapping tiles.
    /// </summary>
    private int[] newLetterIds;
    /// <summary>
    /// results turns true once the game's result has been handled (SetResults,
    /// CheckAndMarkGameAsCompleted); LoadGameObjServer only ever turns it on, never off.
    /// </summary>
    private bool results, isBackgroundWorkerRunnning;
    /// <summary>
    /// Set to -1 by the PowerupSuperSwapTurn setter so the next GenerateBotMoves searches again
    /// instead of reusing moves from the old rack.
    /// </summary>
    private int movesComputedForTurn; // specifies last move computed moves for this turn
    [NonSerialized]
    private Alphabet alphabet = new Alphabet();
    private long lastInviteSent = 0;

    [OptionalField] private string lastWordPlayed;
    /// <summary>
    /// Timestamp of the last request syncToServer sent; together with IsDirty it holds back new
    /// requests for 30 seconds.
    /// </summary>
    [OptionalField] private long lastSyncStart;
    /// <summary>
    /// Start event built by StoreGameStartTracking; FireGameStartTracking sends it from the start
    /// reply, once the server id is known.
    /// </summary>
    [OptionalField] public Tracking gameStartTracking = null;
    /// <summary>
    /// Word records of the turn being built, filled by UpdateCurrentWordsInfo; PlayTurn appends the
    /// whole string to the mover's "wi" list for a word move.
    /// </summary>
    [OptionalField] public string curWordsInfo;
    [OptionalField] private string gameType = "";
    /// <summary>
    /// isDirty means a sync request is in flight; syncNeeded means another sync was asked for
    /// meanwhile, and responseHandler sends it when the reply arrives.
    /// </summary>
    [OptionalField] private bool isDirty = false;
    [OptionalField] private bool syncNeeded = false;

    /// <summary>
    /// Number of requests sent since the last handled reply; responseHandler resets it to 0.
    /// </summary>
    [OptionalField] private int syncTryCount = 0;
    [OptionalField] private bool invitePanelShown = false;
    [OptionalField] private bool invitePanelOptionClicked = false;
    /// <summary>
    /// Turn numbers on which each powerup was used, -1 while unused; UpdatePowerupInfo writes them
    /// into the user's "pow" entry and the load methods read them back.
    /// </summary>
    [OptionalField] public int powerupWordRadarTurn = -1;

    [OptionalField] public int powerupSuperSwapTurn = -1;
    [OptionalField] public int powerupAllianceTurn = -1;
    [OptionalField] public HashSet<int> wordRadarSlotIds = new HashSet<int>();
    [OptionalField] public long lastVerificationTime = 0;

    /// <summary>
    /// responseHandler reads this as stateGetCall and clears it before handling any reply; in the
    /// updategame branch it turns on the db_behind and db_synced tracking.
    /// </summary>
    [OptionalField] public bool stateVerification = false;
    [OptionalField] public int moveSuggestedTurn = -1;
    [OptionalField] public int gameboardOpenCount = 0;
    [OptionalField] private GRIDTYPE gridType = GRIDTYPE.CLASSIC;
    [OptionalField] public string oldBotRack = "";

    /// <summary>
    /// Setting GridType does not reset the cached gridDim, so the type has to be in place before
    /// GridDim is first read.
    /// </summary>
    public GRIDTYPE GridType { get { return gridType; } set { gridType = value; } }
    public string LastWordPlayed { get { return lastWordPlayed; } set { lastWordPlayed = value; } }
    public string DynamicLongLink { get { return dynamicLongLink; } set { dynamicLongLink = value; } }
    public string DynamicLink { get { return dynamicLink; } set { dynamicLink = value; } }
    public int TurnCount { get { return turnCount; } set { turnCount = value; } }
    public bool InvitePanelShown { get { return invitePanelShown; } set { invitePanelShown = value; } }
    public bool InvitePanelOptionClicked { get { return invitePanelOptionClicked; } set { invitePanelOptionClicked = value; } }
    public bool MatchOfTheDay { get { return matchOfTheDay; } set { matchOfTheDay = value; } }
    public string GameType { get { return gameType; } set { gameType = value; } }



    /// <summary>
    /// -1 until the GridDim getter first computes and caches the board size.
    /// </summary>
    public int gridDim = -1;

    /// <summary>
    /// Invite games carry a placeholder player2 ref id that marks the kind of invite: "na", "fna"
    /// or "cna"; isInviteGame is true for any of them.
    /// </summary>
    public bool isFBInviteGame()
    {
        return player2RefId.Equals("na");
    }
    public bool isHomeInviteFNAGame()
    {
        return player2RefId.Equals("fna");
    }
    public bool isContactInviteGame()
    {
        return Player2RefId.Equals("cna");
    }
    /// <summary>
    /// Opponent ids containing "%SOLOPLAY%" mark solo games; exactly "%BOT%" marks the smart bot
    /// (IsSmartBotGame), and other ids containing "%BOT%" are handled as multi-bot games in
    /// responseHandler and PlayTurn.
    /// </summary>
    public bool isSoloPlayGame()
    {
        return GetOpponentRefId().Contains("%SOLOPLAY%");
    }

    public bool isD0FtueGame()
    {
        return GetOpponentRefId().Equals("%D0FTUEBOT%");
    }
    public bool isCatchTheOwlGame()
    {
        return isSoloPlayGame() && SoloPlayManager.ManagerData.IsCatchOwlEnabledForCurrentLevel;
    }

    public bool isInviteGame()
    {
        return isFBInviteGame() || isHomeInviteFNAGame() || isContactInviteGame();
    }
    /// <summary>
    /// IsBroadcastInitatedGame tests the player2 seat id, while IsBroadcastGame tests gameType,
    /// which the server's replies may set; a game can pass one test and fail the other.
    /// </summary>
    public bool IsBroadcastInitatedGame()
    {
        return player2RefId == "mbna";
    }
    public bool IsBroadcastGame()
    {
        return gameType.Contains("mbna");
    }
    public bool IsMiniGame()
    {
        return gridType.Equals(GRIDTYPE.MINI_9);
    }
    public void incrementTurnCount()
    {
        turnCount++;
    }
    public bool Bot
    {
        get
        {
            return bot;
        }
        set
        {
            bot = value;
        }
    }
    public string BotRack
    {
        get
        {
            return botRack;
        }
        set
        {
            botRack = value;
        }
    }
    public bool Results
    {
        get
        {
            return results;
        }
    }
    public int GameFinishPoints
    {
        get { return gameFinishPoints; }
        set { gameFinishPoints = value; }
    }
    /// <summary>
    /// Acts only on the first switch from false to true. With status 0 or 3 it only tracks a debug
    /// counter and leaves results false, so a later call can still complete it; any other status
    /// fires the end tracking, the coin reward and a UI update, then sets results.
    /// </summary>
    public void SetResults(bool valueToSet, string trackG = "")
    {
        if (!results & valueToSet)
        {
            if (gameStatus == 3 || gameStatus == 0)
            {
                Track.TrackCounter("debug", GameIdForTracking, "game_result", "true", turnCount.ToString(), trackG, "", "", "");
            }
            else
            {
                FireGameEndTrackings();
                Economy.CheckAndRewardCoins(this);
                UIController.instance.UpdateGameData(this);
                results = true;
            }
        }
    }
    public int GameStatus { get { return gameStatus; } set { gameStatus = value; } }
    public char[,] GridMatrix { get { return gridMatrix; } set { gridMatrix = value; } }
    public char[,] GridClone { get { return gridClone; } set { gridClone = value; } }
    public List<Move> PossibleMoves { get { return possibleMoves; } }
    public int[] NewLetterIds { get { return newLetterIds; } set { newLetterIds = value; } }
    public long LastInviteSent { get { return lastInviteSent; } set { lastInviteSent = value; } }
    public Alphabet Alphabet { get { return alphabet; } }

    public int NudgeCount { get { return nudgeCount; } set { nudgeCount = value; } }
    public bool CurrentTurnNudged { get { return currentTurnNudged; } set { currentTurnNudged = value; } }
    /// <summary>
    /// Both setters also flag the local game save, so even the constructor's assignments mark local
    /// games for saving.
    /// </summary>
    public bool IsDirty { get { return isDirty; } set { isDirty = value; UIController.saveForLocalGames = true; } }
    public bool SyncNeeded { get { return syncNeeded; } set { syncNeeded = value; UIController.saveForLocalGames = true; } }
    public List<Move> AlliancePowerupMoves { get { return alliancePowerupMoves; } set { alliancePowerupMoves = value; } }

    /// <summary>
    /// Setting the turn clears movesComputedForTurn because a swap changes the rack the cached
    /// moves came from; the load methods write the field directly and so skip this reset.
    /// </summary>
    public int PowerupSuperSwapTurn { get { return powerupSuperSwapTurn; } set { powerupSuperSwapTurn = value; movesComputedForTurn = -1; } }
    /// <summary>
    /// 9 for mini boards, 15 otherwise, computed on the first read and cached in gridDim.
    /// </summary>
    public int GridDim
    {
        get
        {
            if (gridDim < 0)
            {
                if (IsMiniGame())
                    gridDim = 9;
                else
                    gridDim = 15;
            }
            return gridDim;
        }
    }

    private const int MAX_VOWEL_ALLOWED = 3;
    /// <summary>
    /// Status 5 marks a fresh game. Both info maps get every key the rest of the class reads ("nm",
    /// "fid", "sc", "wl", "sl", "wi", "ver", "pow"), with empty lists, a zero score, and "pow"
    /// 0:-1,1:-1,2:-1 meaning no powerup used. Grid arrays and the bag stay unset until
    /// InitGridAndLetterBag or a load method runs.
    /// </summary>
    public MultiPlayerGame()
    {
        gameStatus = 5;
        bot = false;
        results = false;
        gameOver = false;
        gameId = "";
        lastPlayed = 0;
        lastPlayedBy = "";
        player1RefId = "";
        player2RefId = "";
        botRack = "";
        rack = "";
        player1Info = new Dictionary<string, string>();
        player1Info.Add("nm", "Ram");
        player1Info.Add("fid", "");
        player1Info.Add("sc", "0");
        player1Info.Add("wl", "");
        player1Info.Add("sl", "");
        player1Info.Add("wi", "");
        // UpdateRemainingTilesScore skips leftover-tile scoring when either "ver" is below 10, and
        // CheckForConsecutivePasses picks its pass rule from these values; CreateNewGame
        // overwrites player1's and, for bot opponents, player2's.
        player1Info.Add("ver", "10");
        player1Info.Add("pow", 0.ToString() + ":-1," + 1.ToString() + ":-1," + 2.ToString() + ":-1");
        player2Info = new Dictionary<string, string>();
        player2Info.Add("nm", "chandan");
        player2Info.Add("fid", "");
        player2Info.Add("sc", "0");
        player2Info.Add("wl", "");
        player2Info.Add("sl", "");
        player2Info.Add("wi", "");
        player2Info.Add("ver", "0");
        player2Info.Add("pow", 0.ToString() + ":-1," + 1.ToString() + ":-1," + 2.ToString() + ":-1");
        possibleMoves = new List<Move>();
        blockTileAnimation = false;
        IsDirty = false;
        SyncNeeded = false;
        syncTryCount = 0;
        lastSyncStart = 0;
        timeForMove = -1;
        gameStartTracking = null;
        invitePanelShown = false;
        matchOfTheDay = false;
        gameboardOpenCount = 0;
        gridType = GRIDTYPE.CLASSIC;
    }
    /// <summary>
    /// Allocates fresh GridDim-square matrices with every cell '?', which also clears joker flags
    /// before any DecodeGrid. With encodeGrid false (the load paths) only the arrays are built and
    /// the caller supplies grid and bag. With true the empty board is encoded, giving 15 "$" row
    /// ends on a classic board, and a new bag is chosen. mp, when given, receives these same
    /// arrays.
    /// </summary>
    private void InitGridAndLetterBag(bool encodeGrid = true, MultiPlayerGame mp = null)
    {
        gridMatrix = new char[GridDim, GridDim];
        gridClone = new char[GridDim, GridDim];
        isJoker = new bool[GridDim, GridDim];
        for (int i = 0; i < GridDim; i++)
        {
            for (int j = 0; j < GridDim; j++)
            {
                gridMatrix[i, j] = '?';
                gridClone[i, j] = '?';
                isJoker[i, j] = false;
            }
        }
        if (mp != null)
        {
            mp.GridMatrix = gridMatrix;
            mp.GridClone = gridClone;
            mp.isJoker = isJoker;
        }

        if (encodeGrid)
        {
            EncodeGrid();


            // The classic bag is a cloned copy, so drawing tiles never changes
            // Constants.DEFAULT_LETTER_BAG itself.
            if (IsMiniGame())
            {
                letterBag = Runtime.MiniTileBag;
            }
            else
            {
                letterBag = (int[])Constants.DEFAULT_LETTER_BAG.Clone();
            }

            // Builds the alphabet's letter feed from the new bag; the rack draws in CreateNewGame
            // take their letters from this feed.
            UpdateLettersList();
        }
    }

    /// <summary>
    /// Compares the other game's LastPlayed with this one's, reversing the usual order so a sort
    /// puts the most recent game first; a null argument sorts after this game.
    /// </summary>
    public int CompareTo(MultiPlayerGame mp)
    {
        if (mp == null)
            return -1;

        return mp.LastPlayed.CompareTo(this.LastPlayed);
    }
    /// <summary>
    /// 259200 is three days in the seconds ServerTime counts in, matching how
    /// CheckIfGameShouldForfeit turns days into seconds. A game idle longer than that is flagged as
    /// having results and synced once.
    /// </summary>
    public bool CheckAndMarkGameAsCompleted(bool updatePanel = false)
    {
        if (Game.ServerTime - LastPlayed > 259200L)
        {
            results = true;
            if (updatePanel)
            {
                UIController.instance.UpdateGameAsCompleted(this, false, true, true);
            }
            syncToServer(true);
            return true;
        }
        return false;
    }
    public bool CheckIfGameCanBeMarkedCompleted()
    {
        if (Game.ServerTime - LastPlayed > 259200L)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ascending by lastPlayed; a null on either side returns -1, so CompareToDecreasing returns 1
    /// for it.
    /// </summary>
    public static int CompareToIncreasing(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        if (obj1 == null || obj2 == null)
            return -1;

        long lastPlayed1 = obj1.lastPlayed;
        long lastPlayed2 = obj2.lastPlayed;
        return lastPlayed1.CompareTo(lastPlayed2);
    }
    public static int CompareToDecreasing(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        return -1 * CompareToIncreasing(obj1, obj2);
    }
    /// <summary>
    /// Multiplies lastPlayed by 10 for invite ("na") games before comparing in descending order, so
    /// such a game outranks ordinary ones: a timestamp of 100 becomes 1000 and sorts ahead of 500.
    /// The openGames reply uses it to order the their-move list.
    /// </summary>
    public static int ModifiedCompareToDecreasing(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        if (obj1 == null || obj2 == null)
            return -1;

        long lastPlayed1 = obj1.lastPlayed;
        long lastPlayed2 = obj2.lastPlayed;
        if (obj1.isFBInviteGame())
        {
            lastPlayed1 = lastPlayed1 * 10;
        }
        if (obj2.isFBInviteGame())
        {
            lastPlayed2 = lastPlayed2 * 10;
        }
        return -1 * lastPlayed1.CompareTo(lastPlayed2);
    }
    /// <summary>
    /// Seats the user as player1 and the opponent as player2, and sets lastPlayedBy to player2 so
    /// isMyMove is true and the user moves first. InitGridAndLetterBag must run before the racks
    /// are drawn, since SetUserRack and SetOpponentRack take letters from the feed it builds;
    /// UpdateLetterBag then recounts the bag from what is left.
    /// </summary>
    public void CreateNewGame(string oppRefId, string oppFbId, string oppName, GRIDTYPE gridType = GRIDTYPE.CLASSIC, bool motd = false, int var = 0)
    {
        player1RefId = UserWrapper.SyncId;
        player1Info["nm"] = Game.Name;
        player1Info["fid"] = UserWrapper.FbId;
        player1Info["ver"] = "10";

        player2RefId = oppRefId;
        player2Info["nm"] = oppName;
        player2Info["fid"] = oppFbId;

        bot = false;
        // For a bot opponent the bot rack starts empty here and is filled by SetOpponentRack
        // further down.
        if (FriendsDataManager.CheckIfFriendBot(oppRefId))
        {
            bot = true;
            botRack = "";
            player2Info["ver"] = "10";
            Game.BotGamesCreated++;

            if (var == 1)
                letterBag = (int[])Constants.MINI_TILE_LETTER_BAG.Clone();
            else if (var == 2)
                letterBag = (int[])Constants.MINI_LETTER_TILE_BAG_2.Clone();


        }
        // Id format is player1_player2_nogid_timestamp, prefixed "m9_" on mini boards; "nogid"
        // stays until the start reply supplies the server id, and fetchDLinkGame reads the first
        // '_' part as the creator's ref id.
        gameId = player1RefId + "_" + player2RefId + "_nogid_" + PSUtil.GetCurrentTimestamp().ToString();
        if (gridType == GRIDTYPE.MINI_9)
            gameId = "m9_" + gameId;


        gameOver = false;
        lastPlayed = PSUtil.GetCurrentTimestamp();
        lastPlayedBy = player2RefId;

        this.gridType = gridType;

        InitGridAndLetterBag();
        // TotalGamesCreated counts games created on this device; the first three fire one-off
        // milestone events, and SetUserRack gives those same games a fixed first rack.
        Game.TotalGamesCreated++;
        if (Game.TotalGamesCreated == 1)
        {
            Util.fireAdjustEvent("6nbz4q", "1_starts");
            FirebaseEvents.FireFirebaseEvent("starts_1");
        }
        else if (Game.TotalGamesCreated == 2)
        {
            Util.fireAdjustEvent("aelsxc", "2_starts");
            FirebaseEvents.FireFirebaseEvent("starts_2");
        }
        else if (Game.TotalGamesCreated == 3)
        {
            Util.fireAdjustEvent("bg53c4", "3_starts");
            FirebaseEvents.FireFirebaseEvent("starts_3");
        }

        matchOfTheDay = motd;

        FirebasePredictions.trackGameStart();

        ClassifierDataTracking.UpdateGameStarts(1);
        // An opponent listed as random is counted as a friend when FriendsDataManager says they
        // are a game friend; friend types other than "friends" and "random" are not counted.
        var tofType = FriendsDataManager.TypeOfFriend(oppRefId);
        if (tofType.Equals("friends") || tofType.Equals("random"))
        {
            if (FriendsDataManager.IsGameFriend(oppRefId))
            {
                tofType = "friends";
            }
            if (tofType.Equals("friends"))
                ClassifierDataTracking.UpdateGameStartsWithFriends(1);
            else
                ClassifierDataTracking.UpdateGameStartsWithRandom(1);
        }
        SetUserRack();
        SetOpponentRack();

        UpdateLetterBag();
        LevelProgressionManager.CheckAndActivatePremiumTileRackPerk(this);
    }

    [Obsolete("Use @CreateNewGame instead")]
    public void CreateNewBotGame(string oppRefId, string oppFbId, string oppName, GRIDTYPE gridType = GRIDTYPE.CLASSIC, bool motd = false, int var = 0)
    {
        CreateNewGame(oppRefId, oppFbId, oppName, gridType, motd, var);
    }

    /// <summary>
    /// Mirror of CreateNewGame with the bot as player1: lastPlayedBy is the user, so the bot moves
    /// first. It draws no racks and sets no lastPlayed, and the id is built after the board without
    /// the "m9_" prefix, which GameIdForTracking adds for tracking.
    /// </summary>
    public void CreateNewBotGameWithBotStart(string oppRefId, string oppFbId, string oppName, GRIDTYPE gridType = GRIDTYPE.CLASSIC)
    {
        player2RefId = UserWrapper.SyncId;
        player2Info["nm"] = Game.Name;
        player2Info["fid"] = UserWrapper.FbId;
        player2Info["ver"] = "10";

        player1RefId = oppRefId;
        player1Info["nm"] = oppName;
        player1Info["fid"] = oppFbId;
        player1Info["ver"] = "10";

        bot = true;
        botRack = "";
        gameOver = false;
        lastPlayedBy = player2RefId;

        this.gridType = gridType;

        InitGridAndLetterBag();
        gameId = player1RefId + "_" + player2RefId + "_nogid_" + PSUtil.GetCurrentTimestamp().ToString();
    }
    public bool GameOver
    {
        get
        {
            return gameOver;
        }
        set
        {
            gameOver = value;
        }
    }
    public string GameId
    {
        get
        {
            return gameId;
        }
        set
        {
            gameId = value;
        }
    }
    /// <summary>
    /// The setter refreshes this game's panel in the list; code that writes the lastPlayed field
    /// directly skips that refresh.
    /// </summary>
    public long LastPlayed
    {
        get
        {
            return lastPlayed;
        }
        set
        {
            lastPlayed = value;
            if (MpGameList.instance != null)
            {
                MpGameList.instance.RefreshLastPlayedInPanel(this);
            }
        }
    }
    public string LastPlayedBy
    {
        get
        {
            return lastPlayedBy;
        }
        set
        {
            lastPlayedBy = value;
        }
    }
    /// <summary>
    /// True whenever the user did not make the last move, including a new game whose lastPlayedBy
    /// is still the opponent.
    /// </summary>
    public bool isMyMove()
    {
        if (lastPlayedBy == UserWrapper.SyncId)
            return false;
        else
            return true;
    }
    public string Player1RefId
    {
        get
        {
            return player1RefId;
        }
        set
        {
            player1RefId = value;
        }
    }
    public string Player2RefId
    {
        get
        {
            return player2RefId;
        }
        set
        {
            player2RefId = value;
        }
    }
    public Dictionary<string, string> Player1Info
    {
        get
        {
            return player1Info;
        }
        set
        {
            player1Info = value;
        }
    }
    public Dictionary<string, string> Player2Info
    {
        get
        {
            return player2Info;
        }
        set
        {
            player2Info = value;
        }
    }
    public string Grid
    {
        get
        {
            return grid;
        }
        set
        {
            grid = value;
        }
    }
    public string Rack
    {
        get
        {
            return rack;
        }
        set
        {
            rack = value;
        }
    }
    public string OpponentRack
    {
        get
        {
            return opponentRack;
        }
    }
    public int[] LetterBag
    {
        get
        {
            return letterBag;
        }
        set
        {
            letterBag = value;
        }
    }
    public bool[,] IsJoker
    {
        get
        {
            return isJoker;
        }
    }
    public bool IsBackgroundWorkerRunnning { get { return isBackgroundWorkerRunnning; } set { isBackgroundWorkerRunnning = value; } }
    public int MovesComputedForTurn { get { return movesComputedForTurn; } }

    /// <summary>
    /// Any sync id other than player1's yields player1, so a user holding neither seat gets player1
    /// back.
    /// </summary>
    public string GetOpponentRefId()
    {
        if (player1RefId == UserWrapper.SyncId)
            return player2RefId;
        return player1RefId;
    }

    public ProfileData GetOpponentProfileData()
    {
        return ProfileManager.GetProfileData(GetOpponentRefId());
    }

    /// <summary>
    /// alphabet is [NonSerialized] and a deserialized instance skips field initializers, so after
    /// such a load it is null until this recreates it.
    /// </summary>
    public void checkAndInitOptionalFields()
    {
        if (alphabet == null)
        {
            alphabet = new Alphabet();
        }
    }
    /// <summary>
    /// The name stored in the game wins; the profile name is used only when the stored one is empty
    /// and a profile exists. An empty stored name with no profile yields an empty string.
    /// </summary>
    public string GetOpponentName()
    {
        if (player1RefId == UserWrapper.SyncId)
        {
            var profileData = ProfileManager.GetProfileData(player2RefId);
            if (string.IsNullOrEmpty(player2Info["nm"]) && profileData != null) return profileData.Name.Trim();
            else
            {
                return player2Info["nm"].Trim();
            }
        }
        else
        {
            var profileData = ProfileManager.GetProfileData(player1RefId);
            if (string.IsNullOrEmpty(player1Info["nm"]) && profileData != null) return profileData.Name.Trim();
            else
            {
                return player1Info["nm"].Trim();
            }
        }
    }
    /// <summary>
    /// The user is matched against player1's ref id only; any other sync id is treated as player2,
    /// here and in GetSelfInfo.
    /// </summary>
    public Dictionary<string, string> GetOpponentInfo()
    {
        if (player1RefId == UserWrapper.SyncId)
            return player2Info;
        return player1Info;
    }
    public Dictionary<string, string> GetSelfInfo()
    {
        if (player1RefId == UserWrapper.SyncId)
            return player1Info;
        return player2Info;
    }
    /// <summary>
    /// Info map of whoever made the last move; syncToServer reads the last word and score from it.
    /// </summary>
    public Dictionary<string, string> GetLastPlayedPlayerMeta()
    {
        Dictionary<string, string> metaInfo = new Dictionary<string, string>();

        if (lastPlayedBy == UserWrapper.SyncId)
            metaInfo = GetSelfInfo();
        else
            metaInfo = GetOpponentInfo();

        return metaInfo;
    }
    /// <summary>
    /// Counts turns as comma-separated entries in the user's "wl" list. Splitting an empty string
    /// yields one empty entry, hence the special case: "" gives 0, "12,-1,34:56" gives 3, since
    /// passes and multi-word turns each count once.
    /// </summary>
    public int GetUserTurnCount()
    {
        int userTurnCount = 0;

        string[] words = GetSelfInfo()["wl"].Split(',');

        if (words.Length == 1 && string.IsNullOrEmpty(words[0]))
        {
            userTurnCount = 0;
        }
        else userTurnCount = words.Length;

        return userTurnCount;
    }
    public int GetOpponentTurnCount()
    {
        int oppTurnCount = 0;

        string[] words = GetOpponentInfo()["wl"].Split(',');

        if (words.Length == 1 && string.IsNullOrEmpty(words[0]))
        {
            oppTurnCount = 0;
        }
        else oppTurnCount = words.Length;

        return oppTurnCount;
    }
    /// <summary>
    /// Builds the payload syncToServer sends; every value is a string, and both info maps go in as
    /// stringified inner JSON under "pm" and "opm". If the user holds neither seat it reports
    /// through PSUtil.ThrowException and returns null, and syncToServer then sends only the user
    /// info.
    /// </summary>
    public JSONObject GetMultiplayerGameObject()
    {
        JSONObject gameObj = new JSONObject();
        gameObj.AddField("id", this.GameId);

        gameObj.AddField("b", this.bot.ToString());
        if (bot)
            gameObj.AddField("br", this.BotRack);

        // A game the server doesn't know yet (id with "nogid" or "mbna") sends the locally drawn
        // opponent rack as "orc"; bot games send their rack as "br" instead.
        if (!bot && (gameId.Contains("nogid") || gameId.Contains("mbna")))
            gameObj.AddField("orc", this.BotRack);

        gameObj.AddField("go", Convert.ToString(this.GameOver));
        gameObj.AddField("gr", this.Grid);
        gameObj.AddField("lp", Convert.ToString(this.LastPlayed));
        gameObj.AddField("lpb", this.LastPlayedBy);

        // metaInfo only serves the seat check; both info maps are sent regardless of which seat
        // the user holds.
        Dictionary<string, string> metaInfo;
        if (UserWrapper.SyncId == Player1RefId)
        {
            metaInfo = Player1Info;
        }
        else if (UserWrapper.SyncId == Player2RefId)
        {
            metaInfo = Player2Info;
        }
        else
        {
            PSUtil.ThrowException("RefId " + UserWrapper.SyncId + " doesn't match any player with ids " + Player1RefId + "," + Player2RefId);
            return null;
        }
        gameObj.AddField("pid", Player1RefId);
        gameObj.AddField("oid", Player2RefId);
        string stringifiedPlayer1Info = PSUtil.StringifyInnerJson((new JSONObject(Player1Info)));
        gameObj.AddField("pm", stringifiedPlayer1Info);

        string stringifiedPlayer2Info = PSUtil.StringifyInnerJson((new JSONObject(Player2Info)));
        gameObj.AddField("opm", stringifiedPlayer2Info);
        gameObj.AddField("rc", this.Rack);
        gameObj.AddField("lb", PSUtil.IntArrayToString(this.LetterBag));
        gameObj.AddField("gt", this.gameType);

        gameObj.AddField("gs", this.GameStatus.ToString());
        gameObj.AddField("rs", this.Results.ToString());
        if (newLetterIds != null)
            gameObj.AddField("ni", PSUtil.IntArrayToString(this.newLetterIds));
        else gameObj.AddField("ni", "");
        gameObj.AddField("tc", this.turnCount.ToString() ?? "");
        gameObj.AddField("ver", "10");
        gameObj.AddField("dLink", this.dynamicLink);
        gameObj.AddField("motd", matchOfTheDay.ToString());
        gameObj.AddField("grt", gridType.ToString());

        return gameObj;
    }

    /* builds the full game object, including the fields kept only for the local save */
    public JSONObject GetLocalMultiplayerGameObject()
    {
        // LoadLocalGameObj reads several of these keys ("dLinkLong", "lastInviteSent", "isDirty",
        // "syncNeeded", "lastWordPlayed", "lastSyncStart" and the two invite panel flags) without
        // first checking that they exist, so this writer and that reader have to change together.
        JSONObject gameObj = new JSONObject();
        gameObj.AddField("id", this.GameId);

        gameObj.AddField("b", this.bot.ToString());
        if (bot)
            gameObj.AddField("br", this.BotRack);

        if (!bot && (gameId.Contains("nogid") || gameId.Contains("mbna")))
            gameObj.AddField("orc", this.BotRack);

        // Only the local save keeps the opponent rack; the server payload from
        // GetMultiplayerGameObject has no "opprc".
        gameObj.AddField("opprc", this.opponentRack);
        gameObj.AddField("go", Convert.ToString(this.GameOver));
        gameObj.AddField("gr", this.Grid);
        gameObj.AddField("lp", Convert.ToString(this.LastPlayed));
        gameObj.AddField("lpb", this.LastPlayedBy);

        Dictionary<string, string> metaInfo;
        if (UserWrapper.SyncId == Player1RefId)
        {
            metaInfo = Player1Info;
        }
        else if (UserWrapper.SyncId == Player2RefId)
        {
            metaInfo = Player2Info;
        }
        else
        {
            PSUtil.ThrowException("RefId " + UserWrapper.SyncId + " doesn't match any player with ids " + Player1RefId + "," + Player2RefId);
            return null;
        }
        gameObj.AddField("pid", Player1RefId);
        gameObj.AddField("oid", Player2RefId);
        gameObj.AddField("pm", PSUtil.StringifyInnerJson(new JSONObject(Player1Info)));
        gameObj.AddField("opm", PSUtil.StringifyInnerJson(new JSONObject(Player2Info)));
        gameObj.AddField("rc", this.Rack);
        gameObj.AddField("lb", PSUtil.IntArrayToString(this.LetterBag));
        gameObj.AddField("gt", this.gameType);
        gameObj.AddField("gs", this.GameStatus.ToString());
        gameObj.AddField("rs", this.Results.ToString());
        if (newLetterIds != null)
            gameObj.AddField("ni", PSUtil.IntArrayToString(this.newLetterIds));
        else gameObj.AddField("ni", "");
        gameObj.AddField("tc", this.turnCount.ToString() ?? "");
        gameObj.AddField("ver", "10");
        gameObj.AddField("dLink", this.dynamicLink);
        gameObj.AddField("dLinkLong", this.dynamicLongLink);
        gameObj.AddField("lastInviteSent", Convert.ToString(this.LastInviteSent));
        if (this.gameStartTracking != null)
            gameObj.AddField("gameStartTracking", PSUtil.StringifyInnerJson(this.gameStartTracking.GetJsonObj()));
        gameObj.AddField("isDirty", Convert.ToString(this.IsDirty));
        gameObj.AddField("syncNeeded", Convert.ToString(this.SyncNeeded));
        gameObj.AddField("syncTryCount", Convert.ToString(this.syncTryCount));
        gameObj.AddField("lastWordPlayed", this.lastWordPlayed);
        gameObj.AddField("lastSyncStart", Convert.ToString(this.lastSyncStart));
        gameObj.AddField("invitePanelShown", Convert.ToString(this.invitePanelShown));
        gameObj.AddField("invitePanelOptionClicked", Convert.ToString(this.invitePanelOptionClicked));
        gameObj.AddField("motd", this.matchOfTheDay.ToString());
        gameObj.AddField("nudgeCount", Convert.ToString(this.nudgeCount));
        gameObj.AddField("curTurnNudged", this.currentTurnNudged.ToString());
        gameObj.AddField("lastVerificationTime", this.lastVerificationTime.ToString());

        gameObj.AddField("gameboardOpenCount", this.gameboardOpenCount.ToString());
        // Alliance moves are written only when there are some, joined by '|' through
        // GetAlliancePowerupWordsString.
        if (alliancePowerupMoves.Count > 0)
            gameObj.AddField("apw", GetAlliancePowerupWordsString());

        gameObj.AddField("grt", gridType.ToString());

        return gameObj;
    }

    /* takes json object from SharedPrefs and renders the class instance from it */
    public void LoadLocalGameObj(string data)
    {
        // Reads back what GetLocalMultiplayerGameObject wrote. gridType is set before
        // InitGridAndLetterBag(false) because GridDim caches the board size on its first read and
        // the arrays must match it; the grid string is kept now and decoded at the end, once the
        // fresh isJoker array exists.
        JSONObject gameObj = new JSONObject(data);
        this.gameId = gameObj.GetField("id").str;
        this.bot = Convert.ToBoolean(gameObj.GetField("b").str);
        if (bot)
        {
            if (gameObj.HasField("br"))
            {
                this.botRack = gameObj.GetField("br").str;
            }
        }
        if (!bot && (gameId.Contains("nogid") || gameId.Contains("mbna")))
        {
            if (gameObj.HasField("orc"))
            {
                botRack = gameObj.GetField("orc").str;
            }
        }

        if (gameObj.HasField("opprc"))
        {
            this.opponentRack = gameObj.GetField("opprc").str;
        }

        this.gameOver = Convert.ToBoolean(gameObj.GetField("go").str);
        this.lastPlayed = Convert.ToInt64(gameObj.GetField("lp").str);
        this.lastPlayedBy = gameObj.GetField("lpb").str;
        this.player1RefId = gameObj.GetField("pid").str;
        this.player2RefId = gameObj.GetField("oid").str;
        if (gameObj.HasField("grt") && !string.IsNullOrEmpty(gameObj.GetField("grt").str))
            this.gridType = (GRIDTYPE)Enum.Parse(typeof(GRIDTYPE), gameObj.GetField("grt").str);
        else this.gridType = GRIDTYPE.CLASSIC;
        this.grid = gameObj.GetField("gr").str;
        InitGridAndLetterBag(false);

        this.gameStatus = Convert.ToInt32(gameObj.GetField("gs").str);
        if (gameObj.GetField("ni").str != "")
            this.newLetterIds = PSUtil.StringToIntArray(gameObj.GetField("ni").str);
        else this.newLetterIds = null;
        this.letterBag = PSUtil.StringToIntArray(gameObj.GetField("lb").str);
        this.rack = gameObj.GetField("rc").str;
        this.results = Convert.ToBoolean(gameObj.GetField("rs").str);

        string stringifiedPlayer1Info = gameObj.GetField("pm").str;
        // Undoes the escaping of the inner JSON: each backslash-quote pair becomes a plain quote
        // so the stored string parses as an object.
        stringifiedPlayer1Info = stringifiedPlayer1Info.Replace("\\\"", "\"");
        JSONObject player1InfoObject = new JSONObject(stringifiedPlayer1Info);
        player1Info = player1InfoObject.ToDictionary();

        string stringifiedPlayer2Info = gameObj.GetField("opm").str;
        stringifiedPlayer2Info = stringifiedPlayer2Info.Replace("\\\"", "\"");
        JSONObject player2InfoObject = new JSONObject(stringifiedPlayer2Info);
        player2Info = player2InfoObject.ToDictionary();
        // Powerup turns come from the user's own map: player1's, unless the user is player2.
        Dictionary<string, string> info = player1Info;
        if (player2RefId == UserWrapper.SyncId)
            info = player2Info;

        if (info.ContainsKey("pow") && !string.IsNullOrEmpty(info["pow"]))
        {
            // Format "0:t,1:t,2:t" as written by UpdatePowerupInfo: "0:-1,1:4,2:-1" gives word
            // radar -1, super swap 4 and alliance -1. A two-entry string from older data leaves
            // powerupAllianceTurn unchanged.
            string[] powers = info["pow"].Split(',');
            powerupWordRadarTurn = Convert.ToInt32(powers[0].Split(':')[1]);
            powerupSuperSwapTurn = Convert.ToInt32(powers[1].Split(':')[1]);
            if (powers.Length > 2)
                powerupAllianceTurn = Convert.ToInt32(powers[2].Split(':')[1]);
        }
        turnCount = Convert.ToInt32(gameObj.GetField("tc").str);
        dynamicLink = gameObj.GetField("dLink").str;
        dynamicLongLink = gameObj.GetField("dLinkLong").str;
        lastInviteSent = Convert.ToInt64(gameObj.GetField("lastInviteSent").str);
        if (gameObj.HasField("gameStartTracking"))
        {
            string stringifiedList = gameObj.GetField("gameStartTracking").str;
            stringifiedList = stringifiedList.Replace("\\\"", "\"");
            gameStartTracking = new Tracking(new JSONObject(stringifiedList));
        }
        // IsDirty and SyncNeeded are assigned through their setters, which also flag the local
        // save.
        IsDirty = Convert.ToBoolean(gameObj.GetField("isDirty").str);
        SyncNeeded = Convert.ToBoolean(gameObj.GetField("syncNeeded").str);
        if (gameObj.HasField("syncTryCount")) {
            syncTryCount = Convert.ToInt32(gameObj.GetField("syncTryCount").str);
        }
        lastWordPlayed = gameObj.GetField("lastWordPlayed").str;
        lastSyncStart = Convert.ToInt64(gameObj.GetField("lastSyncStart").str);
        invitePanelShown = Convert.ToBoolean(gameObj.GetField("invitePanelShown").str);
        invitePanelOptionClicked = Convert.ToBoolean(gameObj.GetField("invitePanelOptionClicked").str);
        if (gameObj.HasField("motd")) {
            matchOfTheDay = Convert.ToBoolean(gameObj.GetField("motd").str);
        }
        if (gameObj.HasField("nudgeCount")) {
            nudgeCount = Convert.ToInt32(gameObj.GetField("nudgeCount").str);
        }
        if (gameObj.HasField("curTurnNudged")) {
            currentTurnNudged = Convert.ToBoolean(gameObj.GetField("curTurnNudged").str);
        }
        if (gameObj.HasField("lastVerificationTime"))
        {
            lastVerificationTime = Convert.ToInt64(gameObj.GetField("lastVerificationTime").str);
        }
        if (gameObj.HasField("gt"))
        {
            gameType = gameObj.GetField("gt").str;
        }

        if (gameObj.HasField("gameboardOpenCount"))
        {
            gameboardOpenCount = Convert.ToInt32(gameObj.GetField("gameboardOpenCount").str);
        }
        if (gameObj.HasField("apw"))
        {
            alliancePowerupMoves = DecodeAlliancePowerupWordsString(gameObj.GetField("apw").str);
        }

        // Decoding last fills gridMatrix, gridClone and the joker flags from grid; the alphabet is
        // then rebuilt from the loaded bag and racks.
        DecodeGrid();

        alphabet = new Alphabet();
        alphabet.UpdateLettersList(this);
    }
    /// <summary>
    /// Loads the string-valued server form, as GetMultiplayerGameObject builds it, with the same
    /// ordering as LoadLocalGameObj: gridType, then the grid arrays, then DecodeGrid last. Unlike
    /// LoadGameObjServer it has no lastPlayed guard and always overwrites.
    /// </summary>
    public void DecodeMultiplayerJsonObject(JSONObject jObj)
    {
        gameId = jObj.GetField("id").str;
        bot = Convert.ToBoolean(jObj.GetField("b").str);
        if (bot)
        {
            botRack = jObj.GetField("br").str;
        }
        if (!bot && (gameId.Contains("nogid") || gameId.Contains("mbna")))
        {
            if (jObj.HasField("orc"))
            {
                botRack = jObj.GetField("orc").str;
            }
        }
        gameOver = Convert.ToBoolean(jObj.GetField("go").str);
        if (jObj.HasField("grt") && !string.IsNullOrEmpty(jObj.GetField("grt").str))
            this.gridType = (GRIDTYPE)Enum.Parse(typeof(GRIDTYPE), jObj.GetField("grt").str);
        else this.gridType = GRIDTYPE.CLASSIC;
        grid = jObj.GetField("gr").str;
        InitGridAndLetterBag(false);
        lastPlayed = Convert.ToInt64(jObj.GetField("lp").str);
        lastPlayedBy = jObj.GetField("lpb").str;

        player1RefId = jObj.GetField("pid").str;
        player2RefId = jObj.GetField("oid").str;

        string stringifiedPlayer1Info = jObj.GetField("pm").str;
        stringifiedPlayer1Info = stringifiedPlayer1Info.Replace("\\\"", "\"");
        JSONObject player1InfoObject = new JSONObject(stringifiedPlayer1Info);
        player1Info = player1InfoObject.ToDictionary();

        string stringifiedPlayer2Info = jObj.GetField("opm").str;
        stringifiedPlayer2Info = stringifiedPlayer2Info.Replace("\\\"", "\"");
        JSONObject player2InfoObject = new JSONObject(stringifiedPlayer2Info);
        player2Info = player2InfoObject.ToDictionary();

        rack = jObj.GetField("rc").str;
        letterBag = PSUtil.StringToIntArray(jObj.GetField("lb").str);
        gameStatus = Convert.ToInt32(jObj.GetField("gs").str);
        results = Convert.ToBoolean(jObj.GetField("rs").str);
        newLetterIds = PSUtil.StringToIntArray(jObj.GetField("ni").str);
        turnCount = Convert.ToInt32(jObj.GetField("tc").str);
        if (jObj.HasField("dLink"))
            dynamicLink = jObj.GetField("dLink").str;
        if (jObj.HasField("motd"))
        {
            // "motd" is read here as a JSON boolean, while LoadLocalGameObj parses it from a
            // string.
            matchOfTheDay = jObj.GetField("motd").b;
        }
        if (jObj.HasField("gt"))
        {
            gameType = jObj.GetField("gt").str;
        }
        if (jObj.HasField("gameboardOpenCount")) {
            gameboardOpenCount = Convert.ToInt32(jObj.GetField("gameboardOpenCount").str);
        }

        DecodeGrid();
    }

    /// <summary>
    /// Builds a new game with its own info maps (round-tripped through JSONObject), grid string,
    /// bag copy, freshly decoded board arrays and an empty possibleMoves. Assigning LastPlayed
    /// through the property triggers the list panel refresh. Fields not set here keep the
    /// constructor's defaults.
    /// </summary>
    public MultiPlayerGame Clone()
    {
        MultiPlayerGame clonedGame = new MultiPlayerGame();
        clonedGame.Bot = this.bot;
        clonedGame.GameOver = this.gameOver;
        clonedGame.GameId = this.gameId;
        clonedGame.LastPlayed = this.lastPlayed;
        clonedGame.LastPlayedBy = this.lastPlayedBy;
        clonedGame.Player1RefId = this.player1RefId;
        clonedGame.Player2RefId = this.player2RefId;
        clonedGame.Player1Info = (new JSONObject(player1Info)).ToDictionary();
        clonedGame.Player2Info = (new JSONObject(player2Info)).ToDictionary();
        clonedGame.GridType = this.gridType;
        clonedGame.Grid = (string)this.grid.Clone();
        // GridType is assigned above so the new matrices get the right size, and Grid is set
        // before DecodeGrid reads it.
        clonedGame.InitGridAndLetterBag(false);
        clonedGame.Rack = (string)this.rack.Clone();
        clonedGame.LetterBag = (int[])this.letterBag.Clone();
        clonedGame.possibleMoves = new List<Move>();
        clonedGame.GameStatus = this.gameStatus;
        clonedGame.BotRack = this.botRack;
        clonedGame.opponentRack = this.opponentRack;
        clonedGame.DecodeGrid();
        clonedGame.NewLetterIds = newLetterIds;
        clonedGame.turnCount = turnCount;
        clonedGame.blockTileAnimation = blockTileAnimation;
        clonedGame.timeForMove = timeForMove;
        clonedGame.lastInviteSent = this.lastInviteSent;
        clonedGame.dynamicLink = this.dynamicLink;
        clonedGame.gameStartTracking = gameStartTracking;

        clonedGame.gameboardOpenCount = gameboardOpenCount;

        return clonedGame;
    }

    /// <summary>
    /// Asks the server for one game by id; a reply with action "fetchGame" is handled in
    /// responseHandler, which builds a new game object from it. Requests share the envelope {"c":
    /// "mpgame", "a": action, "d": data}.
    /// </summary>
    public static void FetchNewGame(string gameId)
    {
        var data = new JSONObject();
        data = UserWrapper.GetUserInfo(data);
        data.AddField("gameid", gameId);

        var global_data = new JSONObject();
        global_data.AddField("d", data);
        global_data.AddField("c", "mpgame");
        global_data.AddField("a", "fetchGame");
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, global_data);
    }

    /// <summary>
    /// Encodes the board, then sends the whole game. While a request is in flight and started under
    /// 30 seconds ago, it only sets SyncNeeded, and responseHandler sends that deferred sync once
    /// the reply clears IsDirty. An older unanswered request is taken as lost and a new one goes
    /// out. Ids with "nogidBotBcast" create a bot broadcast game, other "nogid" ids "start", and
    /// known ids "completeGame" or "updategame".
    /// </summary>
    public void syncToServer(bool noUpdate = false, bool resign = false, bool powerUpUsed = false)
    {
        EncodeGrid();
        long curTime = PSUtil.GetCurrentTimestamp();
        if (IsDirty && (curTime - lastSyncStart) < 30)
        {
            SyncNeeded = true;
            return;
        }
        IsDirty = true;
        SyncNeeded = false;
        ++syncTryCount;
        lastSyncStart = curTime;
        // The failure counter fires on the 11th, 21st, 31st and later tries without a reply, not
        // on every retry.
        if (syncTryCount % 10 == 1 && syncTryCount > 10)
        {
            Track.TrackCounter("game_sync", gameId, "sync_failure", "", lastPlayed.ToString(), turnCount.ToString(), "", "", "");
        }
        JSONObject data = GetMultiplayerGameObject();
        if (data == null)
            data = new JSONObject();
        data = UserWrapper.GetUserInfo(data);
        if (resign)
            data.AddField("resign", true.ToString());

        JSONObject global_data = new JSONObject();
        global_data.AddField("c", "mpgame");
        // The last word and score of whoever moved last go along as "lwp"; see
        // GetWordScoreForLastPlayedTurn for how the word is chosen.
        KeyValuePair<string, string> wordScore = GetWordScoreForLastPlayedTurn(GetLastPlayedPlayerMeta());
        data.AddField("lwp", wordScore.Key.ToUpper());
        data.AddField("powUsed", powerUpUsed.ToString());

        // This test has to come before the plain "nogid" one, because "nogidBotBcast" also
        // contains "nogid".
        if (gameId.Contains("nogidBotBcast"))
        {
            UIController.instance.UpdateMpGameList(this);
            if (BroadcastDataManager.CreatedBroadcast != null)
            {
                data.AddField("bnaGid", BroadcastDataManager.CreatedBroadcast.GameId);
            }
            else
            {
                data.AddField("bnaGid", gameType);
            }
            global_data.AddField("a", "createMiniBotBroadcastGame");
            UIController.instance.openGameRidMap.Add(GetOpponentRefId());
        }
        else if (gameId.Contains("nogid"))
        {
            if (!gameOver)
                UIController.instance.UpdateMpGameList(this);
            else
                UIController.instance.UpdateGameAsCompleted(this, false, false, false);
            global_data.AddField("a", "start");
            if (defaultLinkGameToLaunch != null && defaultLinkGameToLaunch.GameId == gameId)
                data.AddField("referralGame", true.ToString());
            if (gameType.Contains("cna") && gameType.Contains("multiple"))
            {
                data.AddField("multipleContactInvites", true.ToString());
            }
            // openGameRidMap records who this game is open with: the invitee's fid for "na" invite
            // games, the contact name for contact invites, and the opponent ref id otherwise.
            if (isFBInviteGame())
            {
                UIController.instance.openGameRidMap.Add(player2Info["fid"]);
            }
            else if (isContactInviteGame())
            {
                UIController.instance.openGameRidMap.Add(player2Info["nm"]);
            }
            else
            {
                UIController.instance.openGameRidMap.Add(GetOpponentRefId());
            }

            // Only the creator (player1) gets quest credit for starting a game.
            if (player1RefId == UserWrapper.SyncId)
            {
                Game.UpdateWeeklyQuestTaskProgress(100);
                Game.UpdateWeeklyQuestTaskProgress(3);
                Game.QuestUpdateInProgress = false;
                DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsStartGame, 1);
            }
        }
        else
        {
            if (gameOver)
            {
                UIController.instance.UpdateGameAsCompleted(this, false, true, true);
                global_data.AddField("a", "completeGame");
            }
            else
            {
                global_data.AddField("a", "updategame");
            }
        }

        global_data.AddField("d", data);

        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, global_data, this);
        lastVerificationTime = PSUtil.GetCurrentTimestamp();
    }
    public void registerOpenGames()
    {
    }

    /// <summary>
    /// Parses a server reply and branches on its action "a"; most branches return early when "s" is
    /// false. Game payloads arrive as a string under "mpGame" with escaped characters, so each
    /// branch strips every backslash before parsing. The start, updategame and completeGame
    /// branches also close the sync cycle: they clear IsDirty and syncTryCount and send the
    /// deferred sync if SyncNeeded was set.
    /// </summary>
    public void responseHandler(string data)
    {
        // stateVerification belongs to the request this reply answers, so it is captured once and
        // cleared before anything else.
        bool stateGetCall = stateVerification;
        stateVerification = false;

        JSONObject serverObj = new JSONObject(data);
        string action = serverObj.GetField("a").str;
        if (action == "start" || action == "createMiniBotBroadcastGame")
        {
            if (!serverObj.GetField("s").b)
            {
                Debug.Log("Failure in response for starting a game");
                return;
            }
            // The server has assigned the real id; every place still keyed by the "nogid" id (the
            // list panel, the link game to launch, the activated perk) is moved to the new id
            // before gameId changes.
            var global_data = serverObj.GetField("d");
            var multiPlayerGameJson = global_data.GetField("mpGame");
            string mpGameString = multiPlayerGameJson.str;
            mpGameString = mpGameString.Replace("\\", "");

            global_data = new JSONObject(mpGameString);
            string newGid = global_data.GetField("id").str;
            if (MpGameList.instance != null)
            {
                MpGameList.instance.UpdateGamePanelReference(this.gameId, newGid);
            }
            if (defaultLinkGameToLaunch != null && defaultLinkGameToLaunch.gameId == gameId)
            {
                defaultLinkGameToLaunch.gameId = newGid;
            }

            LevelProgressionManager.UpdatePerkActivatedGameId(gameId, newGid);
            gameId = newGid;

            lastPlayed = global_data.GetField("lp").i;
            gameStatus = (int)global_data.GetField("gs").f;
            if(global_data.HasField("gt"))
            {
                gameType = global_data.GetField("gt").str;
            }



            UIController.instance.UpdateMpGameList(this);

            // Invite and broadcast-initiated games get their share links only now, since
            // EncodeDataForNewGameStart puts the server id into the link.
            if (isInviteGame() || IsBroadcastInitatedGame())
                createNewDynamicLink();

            if (UIController.instance.ReturningPanelGameIds.Count > 0 && UIController.instance.ReturningPanelGameIds.Contains(player2RefId))
                UIController.instance.ReturningPanelGameIds.Remove(player2RefId);

            // Broadcast games use their own start tracking, and bot broadcast games also track the
            // bot's first move; other games fire the stored start event and count a start quest
            // unless the "pid" seat is a friend bot.
            if (gameType.Contains("mbna"))
            {
                BroadcastController.instance.SendGameStartTracking(this);
                if (bot)
                    FireBotGameFirstMoveTracking();
            }
            else
            {
                FireGameStartTracking();
                string oppRefId = global_data.GetField("pid").str;
                if (!FriendsDataManager.CheckIfFriendBot(oppRefId))
                    Quests.IncrementProgressOfQuestType("startGames");

            }

            if (FTUE.FtueGameStarted && (FTUE.GetCheckPointValueForFtue() == 2 || UIController.isDefaultDLinkInstall))
            {
                PlayerPrefs.SetString("FTUE_VAR_4_GAME_ID", gameId);
                PlayerPrefs.Save();
            }

            BroadcastDataManager.SetBroadcastGameCreatedTime(this);
            BroadcastDataManager.SetBroadcastCooldownTime(this);

            if (isInviteGame() || turnCount > 0)
            {
                OpenGames omGames = OpenGames.getOpenGames();
                omGames.UpdateOpponentData(this);
            }

            FirebaseEvents.FireFirebaseEvent("start");
            IsDirty = false;
            syncTryCount = 0;
            if (SyncNeeded)
            {
                SyncNeeded = false;
                syncToServer(true);
            }

            UIController.saveForLocalGames = true;

            // The bot broadcast callback runs once and is then cleared. The tracked broadcast id
            // falls back to the sync id plus "_mbna_1" when no broadcast was created.
            if (action == "createMiniBotBroadcastGame")
            {
                BroadcastController.botBroadcastGameId = gameId;
                if (BroadcastController.onSuccessfullBroadcastGameFetchComplete != null)
                {
                    BroadcastController.onSuccessfullBroadcastGameFetchComplete(this);
                    BroadcastController.onSuccessfullBroadcastGameFetchComplete = null;
                }
                string myGameId = UserWrapper.SyncId + "_mbna_1";
                if (BroadcastDataManager.CreatedBroadcast != null)
                {
                    myGameId = BroadcastDataManager.CreatedBroadcast.GameId;
                }
                Track.TrackCounter("game", GameIdForTracking, "accept_bot", myGameId, "1", "broadcast", GetOpponentRefId(), "", "");
            }
        }
        else if (action == "updategame")
        {
            // Reconciles the server copy with this game. The reply is loaded into a scratch game
            // first so the two can be compared; this game is overwritten only when update ends up
            // set.
            if (!serverObj.GetField("s").b)
            {
                return;
            }
            var global_data = serverObj.GetField("d");
            var multiPlayerGameJson = global_data.GetField("mpGame");
            // The reply's "lastSync" also resets Game.ServerTime.
            Game.ServerTime = Convert.ToInt64(global_data.GetField("lastSync").str);
            string mpGameString = multiPlayerGameJson.str;
            mpGameString = mpGameString.Replace("\\", "");
            global_data = new JSONObject(mpGameString);
            string gid = global_data.GetField("id").str;
            MultiPlayerGame mpGameObj = this;
            UIController.saveForLocalGames = true;

            bool update = false;
            bool showNotif = false;
            MultiPlayerGame otherGame = new MultiPlayerGame();
            otherGame.LoadGameObjServer(global_data);
            // A local game already over is never reopened by a server state that isn't; the sync
            // cycle is closed and a debug counter records the mismatch.
            if (mpGameObj.gameOver && !otherGame.gameOver)
            {
                //should not happen
                mpGameObj.IsDirty = false;
                mpGameObj.syncTryCount = 0;
                if (SyncNeeded)
                {
                    SyncNeeded = false;
                    syncToServer(true);
                }
                Track.TrackCounter("debug", GameIdForTracking, "game_over_mismatch", mpGameObj.gameStatus.ToString(), "incorrect", "", GetOpponentRefId(), "", "");
                return;
            }

            // A server turn count below the local one is ignored; only the sync bookkeeping at the
            // end of the branch runs.
            if (otherGame.TurnCount >= mpGameObj.TurnCount)
            {
                if (otherGame.GameOver)
                {
                    UIController.saveForCompletedGames = true;
                }

                // The opponent rack is taken from the server copy only when this game has none
                // yet.
                if ((object)mpGameObj.opponentRack == null)
                {
                    mpGameObj.opponentRack = otherGame.opponentRack;
                }
                // With "rj" set, a higher server turn count means a move arrived: the game updates
                // and notifies. At equal counts it updates only on a mismatch in grid, last mover,
                // status or rack, or for broadcast games.
                if (global_data.GetField("rj").b)
                {
                    if (otherGame.TurnCount > mpGameObj.TurnCount)
                    {
                        update = true;
                        showNotif = true;
                        // For the reply to a verification request, compares the lastPlayed
                        // OpenGames holds with the server's to track whether that store was
                        // behind.
                        if (stateGetCall && !mpGameObj.Bot)
                        {
                            long lp = OpenGames.getOpenGames().GetLastPlayedForGame(gid);
                            if (lp > 0)
                            {
                                if (lp < otherGame.LastPlayed)
                                {
                                    Track.TrackCounter("game_sync", gid, "db_behind", lp.ToString(), otherGame.LastPlayed.ToString(), otherGame.TurnCount.ToString(), GetOpponentRefId(), "", "");
                                }
                                else
                                {
                                    Track.TrackCounter("game_sync", gid, "db_synced", "", otherGame.LastPlayed.ToString(), turnCount.ToString(), GetOpponentRefId(), "", "");
                                }
                            }
                        }

                        ClassifierDataTracking.UpdateMovesReceived(1);
                        if (otherGame.TurnCount == 1)
                            ClassifierDataTracking.UpdateNewGameRequestsReceived(1);
                    }
                    else if (otherGame.TurnCount == mpGameObj.TurnCount)
                    {
                        if (mpGameObj.checkForMisMatch(otherGame))
                        {
                            update = true;
                            // a status-only mismatch can happen because it is detected only when tiles run out
                            if (mpGameObj.GameStatus != otherGame.GameStatus && mpGameObj.Grid == otherGame.Grid && mpGameObj.LastPlayedBy == otherGame.LastPlayedBy && mpGameObj.Rack == otherGame.Rack)
                            {
                                showNotif = false;
                            }
                            else
                            {
                                showNotif = true;
                            }
                        }
                        else if (otherGame.GameType.Contains("mbna"))
                        {
                            update = true;
                        }
                    }
                }
                if (update)
                {
                    // LoadGameObjServer refuses the reply when this copy has a newer lastPlayed,
                    // so update can still leave the game unchanged.
                    mpGameObj.LoadGameObjServer(global_data);
                    if (mpGameObj.LastPlayedBy == mpGameObj.GetOpponentRefId() && mpGameObj.turnCount > 0)
                    {
                        ProfileManager.UpdateLastSyncForUser(mpGameObj.GetOpponentRefId(), mpGameObj.LastPlayed, false, mpGameObj.GetOpponentName());
                    }
                    if (showNotif)
                    {

                        // If this game is open on the board, moves are recomputed and the board
                        // redrawn; otherwise a notification offers to open it, unless the opponent
                        // is blocked from surfacing.
                        if (GameController.CheckIfGameBoardIsActiveOrNot(this) && GameController.currentGame.GameId == this.GameId)
                        {
                            GameController.data.CheckAndComputePossibleMoves();
                            GameController.data.UpdateGameBoard(this, true);
                        }
                        else
                        {
                            if (!Game.BlockUserSurfacing(mpGameObj.GetOpponentRefId()))
                            {
                                UIController.instance.ShowInPlayNotif(GetOpponentRefId(), "moveNotif", () => UIController.instance.ContinueGame(mpGameObj));
                            }
                        }
                    }
                    if (global_data.GetField("go").b)
                    {
                        //game over case
                        UIController.instance.UpdateGameAsCompleted(this, update, true, true);
                    }
                    else
                    {
                        UIController.instance.UpdateMpGameList(this, update);
                    }
                }
                else
                    mpGameObj.LastPlayed = global_data.GetField("lp").i;
                // With "rj" unset, human games track the reply as push_fired and refresh the
                // opponent data held in OpenGames.
                if (!global_data.GetField("rj").b && !(mpGameObj.Bot))
                {
                    Track.TrackCounter("game_sync", gid, "push_fired", "", mpGameObj.LastPlayed.ToString(), turnCount.ToString(), "", "", "");
                    OpenGames omGames = OpenGames.getOpenGames();
                    omGames.UpdateOpponentData(mpGameObj);
                }

                // Smart-bot games ("%BOT%") are skipped here because PlayTurn schedules their
                // moves. For other bot games with "rj" unset, an empty rack with an empty bag ends
                // the game on the board; otherwise, if the user moved last and no notification is
                // scheduled, BotMoveManager computes the bot move with 1000 as its second
                // argument.
                if (!(global_data.GetField("rj").b) && mpGameObj.GetOpponentRefId() != "%BOT%")
                {
                    if (mpGameObj.Bot)
                    {
                        if ((object)GameController.data != null && mpGameObj.IsAnyPlayerRackEmpty())
                        {
                            GameController.data.GameOver(mpGameObj);
                        }
                        else if (mpGameObj.LastPlayedBy == UserWrapper.SyncId && !LocalNotifHandler.instance.CheckIfGameNotifScheduled(mpGameObj.GameId))
                        {
                            // The turn-1 bot move of the game stored under the
                            // "FTUE_VAR_4_GAME_ID" key is not scheduled here.
                            if (!(mpGameObj.GameId == PlayerPrefs.GetString("FTUE_VAR_4_GAME_ID")
                                && mpGameObj.LastPlayedBy == UserWrapper.SyncId && mpGameObj.turnCount == 1))
                            {
                                BotMoveManager.instance.ComputeMovesForGame(mpGameObj, 1000);
                            }
                            else
                            {
                                Debug.LogError("Bypassed the bot scheduling move..");
                            }
                        }
                    }
                    else
                    {
                        if ((object)GameController.data != null && mpGameObj.IsAnyPlayerRackEmpty())
                        {
                            GameController.data.GameOver(mpGameObj);
                        }
                    }
                }
                else if (!mpGameObj.Bot)
                {
                    // For human games with "rj" set, a reply that leaves the user to move is
                    // checked for game over and finished locally.
                    if (CheckIfSelfTurn())
                    {
                        if (CheckForGameOver())
                        {
                            FinishGame();
                            Track.TrackCounter("debug", GameIdForTracking, "game_over_backend", gameStatus.ToString(), "correct", "", GetOpponentRefId(), "", "");
                        }
                    }
                }
            }
            mpGameObj.IsDirty = false;
            mpGameObj.syncTryCount = 0;
            if (mpGameObj.SyncNeeded)
            {
                mpGameObj.SyncNeeded = false;
                mpGameObj.syncToServer(true);
            }
            // Multi-bot games (ids containing "%BOT%" but not equal to it) get one bot chat
            // notification at turn 1; the PlayerPrefs key keeps it from happening again in any
            // later game.
            if (GetOpponentRefId() != "%BOT%" && GetOpponentRefId().Contains("%BOT%") && turnCount == 1)
            {
                if (!PlayerPrefs.HasKey("CHAT_MP_BOT_MSG"))
                {
                    LocalNotifHandler.instance.ManageBotChatNotif(1, this);

                    PlayerPrefs.SetString("CHAT_MP_BOT_MSG", GetOpponentRefId());
                    PlayerPrefs.Save();
                }
            }
            if (!global_data.GetField("rj").b && ((object)GameController.data) != null && !gameOver)
            {
                GameController.data.CheckAndComputePossibleMoves();
            }
            if (!PlayerPrefs.HasKey("CHAT_MP_BOT_MSG_PLAY_FAST"))
            {
                LocalNotifHandler.instance.ExportAndScheduleBotChatNotif(false);
            }
        }
        else if (action == "completedGames")
        {
            // Replies whose "rid" isn't the current sync id are dropped.
            if (!serverObj.GetField("s").b)
            {
                UIController.compGameSyncInProgress = false;
                return;
            }

            JSONObject data1 = new JSONObject(data);
            var global_data = data1.GetField("d");
            string rid = global_data.GetField("rid").str;

            if (UserWrapper.SyncId != rid)
            {
                Debug.LogWarning("open games not of current user");
                return;
            }

            UIController.instance.PopulateCompletedGames(data);

            User.CompletedGamesSyncDone = true;
            // grList and cmpList are copied before iterating so the lists may change during the
            // calls below without invalidating the enumeration.
            if (UIController.grList.Count > 0)
            {
                SetFirstRandomInitiate();
                List<MultiPlayerGame> temp = new List<MultiPlayerGame>();
                foreach (MultiPlayerGame game in UIController.grList)
                { temp.Add(game); }
                foreach (MultiPlayerGame game in temp)
                {
                    UIController.instance.UpdateGameAsCompleted(game, false, true, true);
                    if (game.LastPlayedBy == game.GetOpponentRefId() && game.turnCount > 0)
                    {
                        ProfileManager.UpdateLastSyncForUser(game.GetOpponentRefId(), game.LastPlayed, false, game.GetOpponentName());
                    }
                }
            }
            if (UIController.cmpList.Count > 0)
            {
                SetFirstRandomInitiate();
                List<MultiPlayerGame> temp = new List<MultiPlayerGame>();
                foreach (MultiPlayerGame game in UIController.cmpList)
                { temp.Add(game); }
                foreach (MultiPlayerGame game in temp)
                {
                    UIController.instance.UpdateGameAsCompleted(game, true, false, false);
                    if (game.LastPlayedBy == game.GetOpponentRefId() && game.turnCount > 0)
                    {
                        ProfileManager.UpdateLastSyncForUser(game.GetOpponentRefId(), game.LastPlayed, false, game.GetOpponentName());
                    }
                }
            }
            UIController.compGameSyncInProgress = false;
            UIController.instance.CheckAndSendOnlinePlayerList();
            if (MpGameList.instance != null && PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)))
            {
                MpGameList.instance.RepopulateMainList();
            }
            ProfileManager.SyncFullProfiles(true);
        }
        else if (action == "openGames")
        {
            // Open games arrive in pages: startIndex 0 marks the first page, and "moreGames" equal
            // to "true" requests the next page from nextStartIndex. The "ver" must match the "1"
            // that GetOpenMultiPlayerGamesData sends.
            if (!serverObj.GetField("s").b)
            {
                UIController.openGameSyncInProgress = false;
                return;
            }

            JSONObject data1 = new JSONObject(data);
            var global_data = data1.GetField("d");
            string rid = global_data.GetField("rid").str;

            if (UserWrapper.SyncId != rid)
            {
                Debug.LogWarning("open games not of current user");
                return;
            }

            string ver = global_data.GetField("ver").str;
            if (ver != "1")
            {
                Debug.LogError("mismatch in open game syncs");
                UIController.openGameSyncInProgress = false;
                return;
            }

            string moreGames = global_data.GetField("moreGames").str;
            int nextStartIndex = Convert.ToInt32(global_data.GetField("nextStartIndex").str);
            int curStartIndex = Convert.ToInt32(global_data.GetField("startIndex").str);
            string mpGamesList = global_data.GetField("mpGames").str;
            mpGamesList = mpGamesList.Replace("\\", "");
            JSONObject mpGamesData = new JSONObject(mpGamesList);
            OpenGames omGames = OpenGames.getOpenGames();
            List<MultiPlayerGame> fetchedGames = new List<MultiPlayerGame>();
            if (mpGamesData.Print() != "null")
            {
                foreach (JSONObject i in mpGamesData.list)
                {
                    // Each game is loaded in its own try block, so one bad entry is logged and
                    // skipped without dropping the page; games whose opponent is blocked are left
                    // out.
                    try
                    {
                        MultiPlayerGame mpGameObj = new MultiPlayerGame();
                        mpGameObj.LoadGameObjServer(i);

                        if (Game.IsUserBlocked(mpGameObj.GetOpponentRefId()))
                        {
                            continue;
                        }

                        fetchedGames.Add(mpGameObj);
                        omGames.UpdateLastPLayedForGame(mpGameObj);
                        if (mpGameObj.LastPlayedBy == mpGameObj.GetOpponentRefId() && mpGameObj.turnCount > 0)
                        {
                            ProfileManager.UpdateLastSyncForUser(mpGameObj.GetOpponentRefId(), mpGameObj.LastPlayed, false, mpGameObj.GetOpponentName());
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(Logger.LogFeature.AppSession, e.Message + "\n" + e.StackTrace);
                    }
                }
            }
            else
            {
                Debug.Log("No open Games Found as Data is null");
            }

            bool firstCall = false, lastCall = false;
            if (curStartIndex == 0)
                firstCall = true;
            if (moreGames == "true")
            {
                GetOpenMultiPlayerGamesData(nextStartIndex);
            }
            else
            {
                UIController.openGameSyncInProgress = false;
                UIController.instance.CheckAndSendOnlinePlayerList();
                lastCall = true;
                omGames.setState(1);
                User.OpenGamesSyncDone = true;
            }
            UIController.instance.PopulateMultiplayerGameList(fetchedGames, firstCall, lastCall);

            // On the first page, invite games and a parked dynamic-link game are added to the
            // list.
            if (firstCall)
            {
                if (FacebookRequests.gamesToHandle)
                {
                    UIController.instance.AppendGamesToOpenGamesList(FacebookRequests.InviteGames);
                }
                if (dLinkGamesToHandle)
                {
                    List<MultiPlayerGame> inviteGameList = new List<MultiPlayerGame>();
                    inviteGameList.Add(inviteGameToLaunch);
                    UIController.instance.AppendGamesToOpenGamesList(inviteGameList);
                    dLinkGamesToHandle = false;
                }
            }

            // Your-move and their-move lists are reordered on the first and last pages; bot moves
            // are triggered only after the last page, when every game is known.
            if (firstCall || lastCall)
            {
                if (UIController.ymList.Count > 0)
                {
                    SetFirstRandomInitiate();
                    List<MultiPlayerGame> temp = new List<MultiPlayerGame>();
                    foreach (MultiPlayerGame game in UIController.ymList) { temp.Add(game); }
                    UIController.instance.SortYourMoveList(temp);
                    foreach (MultiPlayerGame game in temp)
                    {
                        UIController.instance.UpdateMpGameList(game, true, false);
                    }
                }

                if (UIController.tmList.Count > 0)
                {
                    SetFirstRandomInitiate();
                    List<MultiPlayerGame> temp = new List<MultiPlayerGame>();
                    foreach (MultiPlayerGame game in UIController.tmList) { temp.Add(game); }
                    temp.Sort(ModifiedCompareToDecreasing);
                    foreach (MultiPlayerGame game in temp)
                    {
                        UIController.instance.UpdateMpGameList(game, true, false);
                    }
                }
                if (MpGameList.instance != null && PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)))
                {
                    MpGameList.instance.RepopulateMainList();
                }

                if (lastCall && BotMoveManager.instance != null)
                {
                    BotMoveManager.instance.TriggerBotMoveForGames();
                }
            }

            ProfileManager.SyncFullProfiles(true);
        }
        else if (action == "completeGame")
        {
            // Confirms completion: the game leaves OpenGames, its opponent data is refreshed and
            // the completed save is flagged.
            if (!serverObj.GetField("s").b) return;

            var global_data = serverObj.GetField("d");
            var multiPlayerGameJson = global_data.GetField("mpGame");
            string mpGameString = multiPlayerGameJson.str;
            mpGameString = mpGameString.Replace("\\", "");

            global_data = new JSONObject(mpGameString);
            lastPlayed = global_data.GetField("lp").i;

            UIController.saveForCompletedGames = true;
            OpenGames omGames = OpenGames.getOpenGames();
            omGames.UpdateOpponentData(this);
            omGames.RemoveCompletedGame(this);
            IsDirty = false;
            syncTryCount = 0;
            if (SyncNeeded)
            {
                SyncNeeded = false;
                syncToServer(true);
            }

            if (!PlayerPrefs.HasKey("CHAT_MP_BOT_MSG_PLAY_FAST") && gameId == Game.BotChatMpGameGid)
            {
                LocalNotifHandler.instance.ExportAndScheduleBotChatNotif(true);
            }
            // This local gameStatus holds the server's value and hides the field. The condition
            // parses as (motd flag or gt "motd") ? status in 1, 2, 4 : false, since || binds
            // tighter than ?:, and the quest counts only when "rs" is also set.
            int gameStatus = (int)global_data.GetField("gs").f;
            JSONObject playerMetaObject = global_data.GetField("pm");
            bool resultStatus = playerMetaObject.GetField("rs").b;
            bool checkCondition = global_data.GetField("motd").b || global_data.GetField("gt").str == "motd"
                                        ? gameStatus == 1
                                          || gameStatus == 2
                                          || gameStatus == 4
                                            : false;

            if ((checkCondition) & resultStatus)
                Quests.IncrementProgressOfQuestType("playMotd");
        }
        else if (action == "fetchGame")
        {
            // Builds a new game from the reply: a finished game goes to the completed list, and an
            // open game not yet in the list raises a move notification before the list update.
            if (!serverObj.GetField("s").b) return;

            var global_data = serverObj.GetField("d");
            var multiPlayerGameJson = global_data.GetField("mpGame");
            string mpGameString = multiPlayerGameJson.str;
            mpGameString = mpGameString.Replace("\\", "");
            global_data = new JSONObject(mpGameString);
            MultiPlayerGame mpGameObj = new MultiPlayerGame();
            mpGameObj.LoadGameObjServer(global_data);

            if (Game.IsUserBlocked(mpGameObj.GetOpponentRefId()))
            {
                return;
            }

            if (mpGameObj.LastPlayedBy == mpGameObj.GetOpponentRefId() && mpGameObj.turnCount > 0)
            {
                ProfileManager.UpdateLastSyncForUser(mpGameObj.GetOpponentRefId(), mpGameObj.LastPlayed, false, mpGameObj.GetOpponentName());
            }

            OpenGames omGames = OpenGames.getOpenGames();
            omGames.UpdateLastPLayedForGame(mpGameObj);
            if (global_data.GetField("go").b)
            {
                UIController.instance.UpdateGameAsCompleted(mpGameObj, false, true, true);
                omGames.RemoveCompletedGame(mpGameObj);
            }
            else
            {
                if (UIController.instance.GetGameReferenceFromGameId(mpGameObj.GameId) == null)
                {
                    if (!Game.BlockUserSurfacing(mpGameObj.GetOpponentRefId()))
                    {
                        UIController.instance.ShowInPlayNotif(mpGameObj.GetOpponentRefId(), "moveNotif", () => UIController.instance.ContinueGame(mpGameObj));
                    }
                }
                UIController.instance.UpdateMpGameList(mpGameObj);
            }
            FirebaseNotificationInitializer.instance.RemoveOldInvitableGameForId(mpGameObj);
            ClassifierDataTracking.UpdateMovesReceived(1);
            if (mpGameObj.TurnCount == 1)
                ClassifierDataTracking.UpdateNewGameRequestsReceived(1);
        }
        else if (action == "fetchDlinkGame")
        {
            // A game opened from a link: with "removeGame" equal to "1" the old game is first
            // dropped from the opponents list. If open games haven't synced yet, the game is
            // parked for the first openGames page. LinkReceived is cleared and the next sync
            // triggered whatever the outcome.
            if (serverObj.GetField("s").b)
            {
                var global_data = serverObj.GetField("d");
                string gameJson = global_data.GetField("mpGame").str;
                gameJson = gameJson.Replace("\\", "");
                JSONObject gameObjectJson = new JSONObject(gameJson);
                MultiPlayerGame mpGameObj = new MultiPlayerGame();
                mpGameObj.LoadGameObjServer(gameObjectJson);

                string deletion = global_data.GetField("removeGame").str;
                if (deletion == "1")
                {
                    string oldGameId = global_data.GetField("oldGameId").str;
                    OpenGames omGames = OpenGames.getOpenGames();
                    omGames.RemoveGameFromOpponentsList(oldGameId, mpGameObj.Player1RefId);
                }

                List<MultiPlayerGame> tempList = new List<MultiPlayerGame>();
                tempList.Add(mpGameObj);
                if (User.OpenGamesSyncDone)
                {
                    UIController.instance.AppendGamesToOpenGamesList(tempList);
                    UIController.instance.UpdateMpGameList(mpGameObj);
                }
                else
                {
                    dLinkGamesToHandle = true;
                }
                inviteGameToLaunch = mpGameObj;
                inviteGamesFetched = true;
                if (PlayerPrefs.HasKey("MPBOT_START") && UIController.instance != null)
                {
                    UIController.instance.ContinueGame(mpGameObj);
                }
            }
            FirebaseDynamicLink.LinkReceived = false;
            User.TriggerNextSync();
        }
        else if (action == "handleOldDlinkGame")
        {
            // Only the old-game removal happens here; the fetched game itself is not kept.
            if (serverObj.GetField("s").b)
            {
                JSONObject global_data = serverObj.GetField("d");
                string gameJson = global_data.GetField("mpGame").str;
                gameJson = gameJson.Replace("\\", "");
                JSONObject gameObjectJson = new JSONObject(gameJson);
                MultiPlayerGame mpGameObj = new MultiPlayerGame();
                mpGameObj.LoadGameObjServer(gameObjectJson);

                string deletion = global_data.GetField("removeGame").str;
                if (deletion == "1")
                {
                    string oldGameId = global_data.GetField("oldGameId").str;
                    OpenGames omGames = OpenGames.getOpenGames();
                    omGames.RemoveGameFromOpponentsList(oldGameId, mpGameObj.Player1RefId);
                }

            }
        }
        else if (action == "miniBroadcastGames")
        {
            // The broadcast actions are handed to BroadcastDataManager unchanged.
            BroadcastDataManager.responseHandler(data);
        }
        else if (action == "fetchMiniBroadcastGamesStatus")
        {
            BroadcastDataManager.responseHandler(data);
        }
        else if (action == "fetchMiniBroadcastGame")
        {
            BroadcastDataManager.responseHandler(data);
        }
        else if (action == "updateMiniBroadcastData")
        {
            BroadcastDataManager.responseHandler(data);
        }
        else if(action == "fetchMiniBroadcastInfoForGameId")
        {
            BroadcastDataManager.responseHandler(data);
        }
    }

    /// <summary>
    /// Returns true only when a request was sent. Without a sync id it sets LinkReceived and
    /// returns false; a URL already handled, a link created by the user (first '_' part of the game
    /// id equals the sync id) or a blocked creator also return false. The URL is recorded before
    /// the request goes out.
    /// </summary>
    public static bool fetchDLinkGame(Dictionary<string, string> map, string receivedUrl)
    {
        if (UserWrapper.SyncId == "")
        {
            FirebaseDynamicLink.LinkReceived = true;
            return false;
        }
        if (FirebaseDynamicLink.instance.DynamicLinksList.Contains(receivedUrl))
        {
            return false;
        }
        string[] gidParts = map["gameid"].Split('_');
        if (gidParts[0] == UserWrapper.SyncId)
        {
            Debug.LogWarning("Same ref ids. Can not start a game with self.");
            UIController.instance.ShowInPlayNotif("", "You can't start a game with yourself");
            return false;
        }
        if (Game.BlockUserSurfacing(gidParts[0]))
        {
            UIController.instance.ShowInPlayNotif("", "Wow! This player has reached maximum limit on number of games. Try challenging another friend.");
            return false;
        }
        FirebaseDynamicLink.instance.appendLink(receivedUrl);
        JSONObject data = new JSONObject();
        data = UserWrapper.GetUserInfo(data);
        data.SetField("pname", Game.Name);
        data.SetField("picId", Game.ProfilePic.ToString());
        data.AddField("gameid", map["gameid"]);
        data.AddField("fbid", UserWrapper.FbId);
        JSONObject global_data = new JSONObject();
        global_data.AddField("d", data);
        global_data.AddField("c", "mpgame");
        global_data.AddField("a", "fetchDlinkGame");
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, global_data);
        return true;
    }

    /// <summary>
    /// Same request shape with action "handleOldDlinkGame", taking the fbid from the link map
    /// instead of the user's own.
    /// </summary>
    public static void checkAndRemoveDLinkGame(Dictionary<string, string> map)
    {
        JSONObject data = new JSONObject();
        data = UserWrapper.GetUserInfo(data);
        data.SetField("pname", Game.Name);
        data.AddField("gameid", map["gameid"]);
        data.AddField("fbid", map["fbid"]);

        JSONObject global_data = new JSONObject();
        global_data.AddField("d", data);
        global_data.AddField("c", "mpgame");
        global_data.AddField("a", "handleOldDlinkGame");
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, global_data);
    }

    /// <summary>
    /// Writes each row as runs: a count of consecutive '?' cells, then each tile, prefixed by '*'
    /// when it is a blank, and '$' to end the row; empty cells after a row's last tile are not
    /// written. On 15 columns, three empties, C, A, a blank T and nine empties give "3CA*T$".
    /// Missing matrices are first created empty.
    /// </summary>
    public void EncodeGrid()
    {
        string tempGrid = "";
        int consecQ;
        if (gridMatrix == null)
        {
            gridMatrix = new char[GridDim, GridDim];
            for (int i = 0; i < GridDim; i++)
            {
                for (int j = 0; j < GridDim; j++)
                {
                    gridMatrix[i, j] = '?';
                }
            }
        }
        if (isJoker == null)
        {
            isJoker = new bool[GridDim, GridDim];
            for (int i = 0; i < GridDim; i++)
            {
                for (int j = 0; j < GridDim; j++)
                {
                    isJoker[i, j] = false;
                }
            }
        }
        for (int i = 0; i < GridDim; i++)
        {
            consecQ = 0;
            for (int j = 0; j < GridDim; j++)
            {
                if (gridMatrix[i, j] == '?')
                    consecQ += 1;
                else
                {
                    if (consecQ > 0)
                    {
                        tempGrid += consecQ.ToString();
                        consecQ = 0;
                    }
                    if (isJoker[i, j])
                    {
                        tempGrid += "*";
                    }
                    tempGrid += this.gridMatrix[i, j].ToString();
                }
            }
            tempGrid += "$";
        }
        this.Grid = tempGrid;
    }

    /// <summary>
    /// Inverse of EncodeGrid: '$' starts the next row, one or two digits skip that many columns,
    /// and '*' flags the following letter as a blank, so "3CA*T$" places C at column 3, A at 4 and
    /// a blank T at 5. isJoker must already be allocated for this GridDim. With resetClone false,
    /// as the move search uses it, gridClone keeps its tentative tiles.
    /// </summary>
    public void DecodeGrid(bool resetClone = true)
    {
        char[,] tempGrid = new char[GridDim, GridDim];
        int row, col;

        for (int i = 0; i < GridDim; i++)
        {
            for (int j = 0; j < GridDim; j++)
            {
                tempGrid[i, j] = '?';
            }
        }
        row = 0;
        col = 0;
        for (int i = 0; i < this.Grid.Length; i++)
        {
            if (this.Grid[i] == '$')
            {
                row++;
                col = 0;
            }
            else if (Char.IsDigit(this.Grid[i]))
            {
                string count = Convert.ToString(this.Grid[i]);
                // A second digit makes the run two digits long, as "10" on a 15-column row;
                // GridDim is 9 or 15, so a run never needs three.
                if (Char.IsDigit(this.Grid[i + 1]))
                {
                    count += Convert.ToString(this.Grid[i + 1]);
                    i = i + 1;
                }
                int numToSkip = Convert.ToInt32(count);
                col = col + numToSkip;
            }
            else
            {
                if (this.Grid[i] == '*')
                {
                    isJoker[row, col] = true;
                    i += 1;
                }
                tempGrid[row, col] = this.Grid[i];
                col = col + 1;
            }
        }
        this.GridMatrix = tempGrid;
        if (resetClone)
        {
            this.GridClone = Util.CloneMatrix(tempGrid);
        }
    }

    /// <summary>
    /// Every game end passes through here, including FinishGame and ForfeitGame: a completion is
    /// counted only if the game wasn't already over, then the game is marked over, quests credited
    /// and a sync sent with the resign flag.
    /// </summary>
    public void resignGame()
    {
        if (!gameOver)
            LocalSessionDataManager.GameCompleteCountSinceLastXpromoView += 1;
        this.GameOver = true;
        this.UpdateGameCompleteQuestProgress();
        this.syncToServer(false, true);
    }
    /// <summary>
    /// Rebuilds the rack from the on-board UI tiles not marked finished, so GameController.data
    /// must exist; then recounts the bag from the feed.
    /// </summary>
    public void UpdateRackAndLetterBag()
    {
        int count = 0;
        this.rack = "";
        foreach (GameObject go in GameController.data.UITiles)
        {
            if (go.GetComponent<UITile>().finished == false)
            {
                string letter = go.GetComponent<UITile>().letterString.text;
                rack += letter;
                count += 1;
            }
        }
        this.UpdateLetterBag();
    }
    /// <summary>
    /// Recounts all 27 slots of the bag from the alphabet's letter feed, then refreshes the
    /// alphabet from the new counts.
    /// </summary>
    public void UpdateLetterBag()
    {
        letterBag = new int[27];
        foreach (string c in this.Alphabet.LettersFeed)
        {
            int index = Util.GetLetterBagIndexForCharacter(c[0]);
            letterBag[index]++;
        }
        UpdateLettersList();
    }

    /// <summary>
    /// Loads the server's typed JSON form, with booleans and numbers as JSON values, unlike
    /// DecodeMultiplayerJsonObject. Returns false and changes nothing when this copy's lastPlayed
    /// is newer, so a fresh instance (lastPlayed 0) always loads. Each seat's "rc" becomes rack for
    /// the user's seat, botRack in bot games, and opponentRack otherwise.
    /// </summary>
    public bool LoadGameObjServer(JSONObject i)
    {
        if (lastPlayed > i.GetField("lp").i)
        {
            return false;
        }
        this.gameId = i.GetField("id").str;
        this.bot = i.GetField("b").b;
        this.gameOver = i.GetField("go").b;
        this.lastPlayed = i.GetField("lp").i;
        turnCount = (int)i.GetField("tc").i;
        this.lastPlayedBy = i.GetField("lpb").str;
        this.player1RefId = i.GetField("pid").str;
        this.player2RefId = i.GetField("oid").str;

        if (i.HasField("grt") && !string.IsNullOrEmpty(i.GetField("grt").str))
            this.gridType = (GRIDTYPE)Enum.Parse(typeof(GRIDTYPE), i.GetField("grt").str);
        else this.gridType = GRIDTYPE.CLASSIC;
        this.grid = i.GetField("gr").str;
        InitGridAndLetterBag(false);

        this.gameStatus = (int)i.GetField("gs").f;
        if (i.GetField("ni").str != "")
            this.newLetterIds = PSUtil.StringToIntArray(i.GetField("ni").str);
        else this.newLetterIds = null;
        this.letterBag = PSUtil.StringToIntArray(i.GetField("lb").str);
        JSONObject metaObject;
        JSONObject playerMetaObject = i.GetField("pm");
        // Printing and reparsing gives a standalone object; keys missing from it ("wi", "ver",
        // "pow") are left out of the map rather than defaulted.
        metaObject = new JSONObject(playerMetaObject.Print());
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add("nm", metaObject.GetField("nm").str);
        map.Add("fid", metaObject.GetField("fid").str);
        map.Add("sc", Convert.ToString(metaObject.GetField("sc").i));
        map.Add("wl", metaObject.GetField("wl").str);
        map.Add("sl", metaObject.GetField("sl").str);

        if (metaObject.HasField("wi"))
            map.Add("wi", metaObject.GetField("wi").str);
        if (metaObject.HasField("ver"))
            map.Add("ver", Convert.ToString(metaObject.GetField("ver").i));
        if (metaObject.HasField("pow"))
        {
            map.Add("pow", metaObject.GetField("pow").str);
            // Only the user's own powerup turns are taken, and the fields are written directly.
            if (!string.IsNullOrEmpty(metaObject.GetField("pow").str) && UserWrapper.SyncId == player1RefId)
            {
                string[] powers = metaObject.GetField("pow").str.Split(',');
                powerupWordRadarTurn = Convert.ToInt32(powers[0].Split(':')[1]);
                powerupSuperSwapTurn = Convert.ToInt32(powers[1].Split(':')[1]);
                if (powers.Length > 2)
                    powerupAllianceTurn = Convert.ToInt32(powers[2].Split(':')[1]);
            }
        }
        player1Info = map;
        if (UserWrapper.SyncId == player1RefId)
        {
            this.rack = metaObject.GetField("rc").str;
            // results is only turned on here, never off.
            if (!this.results) {
                this.results = metaObject.GetField("rs").b;
            }
        }
        else if (this.bot)
        {
            this.botRack = metaObject.GetField("rc").str;
        }
        else
        {
            this.opponentRack = metaObject.GetField("rc").str;
        }

        playerMetaObject = i.GetField("opm");
        metaObject = new JSONObject(playerMetaObject.Print());
        map = new Dictionary<string, string>();
        map.Add("nm", metaObject.GetField("nm").str);
        string fid = metaObject.GetField("fid").str;
        // An fid containing the literal text backslash, backslash, u0026 gets that sequence
        // replaced by '&'.
        if (fid.IndexOf("\\\\u0026") != -1)
        {
            fid = fid.Replace("\\\\u0026", "&");
        }
        map.Add("fid", fid);

        map.Add("sc", Convert.ToString(metaObject.GetField("sc").i));
        map.Add("wl", metaObject.GetField("wl").str);
        map.Add("sl", metaObject.GetField("sl").str);
        if (metaObject.HasField("wi"))
            map.Add("wi", metaObject.GetField("wi").str);
        if (metaObject.HasField("ver"))
            map.Add("ver", Convert.ToString(metaObject.GetField("ver").i));

        if (metaObject.HasField("pow"))
        {
            map.Add("pow", metaObject.GetField("pow").str);
            if (!string.IsNullOrEmpty(metaObject.GetField("pow").str) && UserWrapper.SyncId == player2RefId)
            {
                string[] powers = metaObject.GetField("pow").str.Split(',');
                powerupWordRadarTurn = Convert.ToInt32(powers[0].Split(':')[1]);
                powerupSuperSwapTurn = Convert.ToInt32(powers[1].Split(':')[1]);
                if (powers.Length > 2)
                    powerupAllianceTurn = Convert.ToInt32(powers[2].Split(':')[1]);
            }
        }
        player2Info = map;
        if (UserWrapper.SyncId == player2RefId)
        {
            this.rack = metaObject.GetField("rc").str;
            if (!this.results) {
                this.results = metaObject.GetField("rs").b;
            }
        }
        else if (this.bot)
        {
            this.botRack = metaObject.GetField("rc").str;
        }
        else
        {
            this.opponentRack = metaObject.GetField("rc").str;
        }

        // The alphabet is rebuilt once both racks are set; DecodeGrid uses the isJoker array that
        // InitGridAndLetterBag(false) just made.
        alphabet = new Alphabet();
        alphabet.UpdateLettersList(this);
        DecodeGrid();

        if (i.HasField("motd"))
        {
            matchOfTheDay = i.GetField("motd").b;
        }
        if (i.HasField("gt"))
        {
            gameType = i.GetField("gt").str;
        }
        return true;
    }

    public void UpdateJokerStatus(int x, int y, bool status)
    {
        isJoker[x, y] = status;
    }

    /// <summary>
    /// Tentative placements go to gridClone only; the committed board changes when PlayTurn calls
    /// UpdateOriginalGrid.
    /// </summary>
    public void UpdateGrid(int x, int y, char l)
    {
        gridClone[x, y] = l;
    }

    /// <summary>
    /// Replaces gridMatrix with a copy of the clone, so later edits to the clone don't reach the
    /// committed board.
    /// </summary>
    public void UpdateOriginalGrid()
    {
        gridMatrix = Util.CloneMatrix(gridClone);
    }

    /// <summary>
    /// Records one turn by whoever is to move: moveType 0 is a word, -1 a pass, -2 a swap. It
    /// refreshes the mover's rack, flips lastPlayedBy, appends score, word ids and word info to the
    /// mover's lists, commits gridClone and re-encodes the board, then tracks and syncs. After the
    /// flip, lastPlayedBy equal to the sync id means the user just played. tempWordList must be
    /// given for word moves.
    /// </summary>
    public void PlayTurn(int moveType, string tempScore = "0", Dictionary<string, int> tempWordList = null)
    {

        #region Adjust declarations

        int ftuen = 0;
        string adjustToken = "";

        #endregion

        // A PlayerPrefs counter under this key counts PlayTurn calls on the device; the first call
        // fires the first-move events, and later values number the "turn" events below 15.
        if (!PlayerPrefs.HasKey("g6x39y"))
        {

            adjustToken = "g6x39y";
            Util.fireAdjustEvent(adjustToken, "first_move");
            ftuen = 1;
            PlayerPrefs.SetInt("g6x39y", ftuen);
            string gp = "guest";
            if (Util.IsFbLoggedIn())
                gp = "fb";
            FirebaseEvents.FireFirebaseEvent("first_move_" + gp);
            PlayerPrefs.Save();
        }
        else
        {
            ftuen = PlayerPrefs.GetInt("g6x39y");

            ftuen = ftuen + 1;

            PlayerPrefs.SetInt("g6x39y", ftuen);
            PlayerPrefs.Save();
        }
        if(PlayerPrefs.HasKey("first_random_move_id"))
        {
            if(GameId == PlayerPrefs.GetString("first_random_move_id"))
            {
                if (!PlayerPrefs.HasKey("first_random_move"))
                {
                    FirebaseEvents.FireFirebaseEvent("first_random_move");
                    PlayerPrefs.SetInt("first_random_move", 1);
                    PlayerPrefs.Save();
                }
            }
        }
        // Fires once, after SetFirstRandomInitiate has created the "first_initiate_id" key.
        if (PlayerPrefs.HasKey("first_initiate_id"))
        {
            if (!PlayerPrefs.HasKey("first_initiate"))
            {
                FirebaseEvents.FireFirebaseEvent("first_initiate_move");
                PlayerPrefs.SetInt("first_initiate", 1);
                PlayerPrefs.Save();
            }
        }

        // tracking turn count ftue
        if (lastPlayedBy != UserWrapper.SyncId && ftuen < 15)
        {
            FirebaseEvents.FireFirebaseEvent("turn" + ftuen);
        }

        currentTurnNudged = false;
        incrementTurnCount();
        string trackParams = dl.ToString() + " " + tl.ToString() + " " + dw.ToString() + " " + tw.ToString();
        string oldRack = rack;

        // In a bot game where the user moved last, this turn is the bot's, so the bot rack is
        // refilled and the bag recounted; otherwise the user's rack is rebuilt from the board UI,
        // except on a pass, which leaves the tiles as they are.
        if (bot && lastPlayedBy == UserWrapper.SyncId)
        {
            RepopulateBotRack();
            UpdateLetterBag();
        }
        else
        {
            if (moveType != -1)
                UpdateRackAndLetterBag();
        }
        if (lastPlayedBy == player1RefId)
            lastPlayedBy = player2RefId;
        else
            lastPlayedBy = player1RefId;

        Dictionary<string, string> metaInfo = null;
        // metaInfo is the map of the side that just moved: in bot games it follows lastPlayedBy
        // after the flip; in human games it is the user's seat, and it stays null if the user
        // holds neither seat.
        if (bot)
        {
            if (lastPlayedBy == UserWrapper.SyncId)
            {
                if (UserWrapper.SyncId == this.Player1RefId)
                    metaInfo = this.Player1Info;
                else
                    metaInfo = this.Player2Info;
            }
            else
            {
                if (UserWrapper.SyncId == this.Player1RefId)
                    metaInfo = this.Player2Info;
                else
                    metaInfo = this.Player1Info;
            }
        }
        else
        {
            if (UserWrapper.SyncId == this.Player1RefId)
            {
                metaInfo = this.Player1Info;
            }
            else if (UserWrapper.SyncId == this.Player2RefId)
            {
                metaInfo = this.Player2Info;
            }
        }
        // A non-numeric tempScore parses to 0; an unparsable stored score is logged and counted
        // from 0.
        Int32.TryParse(tempScore, out int tempPlayerScore);
        if (metaInfo != null)
        {
            int score = 0;
            try
            {
                score = Convert.ToInt32(metaInfo["sc"]);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }

            score += tempPlayerScore;
            metaInfo["sc"] = score.ToString();
        }
        // Lists are comma-separated by turn, so a comma goes in before every entry but the first:
        // "" becomes "12", then "12,-1". "wi" follows the same rule.
        if (metaInfo["wl"] != "")
        {
            metaInfo["wl"] = metaInfo["wl"] + ",";
            metaInfo["sl"] = metaInfo["sl"] + ",";
        }
        if (metaInfo.ContainsKey("wi"))
        {
            if (metaInfo["wi"] != "")
            {
                metaInfo["wi"] += ",";
            }
            if (moveType == 0)
            {
                metaInfo["wi"] = metaInfo["wi"] + curWordsInfo;
            }
            else
            {
                metaInfo["wi"] = metaInfo["wi"] + moveType;
            }
        }

        string formedWordsWithScore = "";
        if (lastPlayedBy == UserWrapper.SyncId)
        {
            ClassifierDataTracking.UpdateTotalResponses(1);
            ClassifierDataTracking.UpdateAverageScore(tempPlayerScore);
        }

        if (moveType == 0)
        {

            int i = 0;
            // The word ids of one turn are joined by ':', so a two-word turn turns "12" into
            // "12,45:67".
            foreach (string w in tempWordList.Keys)
            {
                formedWordsWithScore += w + ",";
                int wordId = WordListManager.GetWordId(w);
                if (i > 0)
                {
                    metaInfo["wl"] += ":";
                }
                metaInfo["wl"] += wordId;
                i++;
            }
        }
        else
        {
            // For a pass or swap the move type itself is the list entry and the last-word text,
            // and newLetterIds is cleared since no tiles were laid.
            UIController.instance.LetterText = moveType.ToString();
            this.LastWordPlayed = moveType.ToString();
            metaInfo["wl"] += moveType;
            newLetterIds = null;
        }

        metaInfo["sl"] += tempScore;
        // The board is committed before encoding so grid reflects this turn; ComputeMoveId counts
        // entries in both "wl" lists, which now include this turn.
        UpdateOriginalGrid();
        EncodeGrid();
        string formedWords = ComputeMoveId().ToString();
        if (lastPlayedBy == UserWrapper.SyncId)
            Track.TrackCounter("game", this.GameIdForTracking, "play", formedWords, formedWordsWithScore, tempScore, GetOpponentRefId(), "", "");
        string oppRef = GetOpponentRefId();
        ProfileData opProfile = ProfileManager.GetProfileData(oppRef);
        bool online = false;
        if (opProfile != null && opProfile.isOnline())
        {
            online = true;
        }
        string letters = lettersUsed;
        int wordsPlayed = 0;
        if (GameController.data != null && lastPlayedBy == UserWrapper.SyncId)
        {
            if (moveType == -1)
            {
                letters = "pass";
                GameBoardTopHUD.RaiseOnLastPlayedWordChanged("You Passed your turn");
            }
            else if (moveType == -2)
            {
                letters = "swap";
                GameBoardTopHUD.RaiseOnLastPlayedWordChanged("You used Swap");
            }
            else
            {
                wordsPlayed = tempWordList.Keys.Count;
                GameController.data.SetLastTurnStatus(this);
            }
        }
        if (moveType == -1)
        {
            letters = "pass";
        }
        else if (moveType == -2)
        {
            letters = "swap";
        }

        if (lastPlayedBy == UserWrapper.SyncId)
        {
            Track.TrackCounter("move", this.GameIdForTracking, formedWords, oldRack, letters, trackParams, oppRef, online ? "1" : "0", "");
            Track.TrackCounter("score", this.GameIdForTracking, formedWords, tempScore, metaInfo["sc"], wordsPlayed.ToString(), GetOpponentRefId(), "", "");
            FireTotalTilesTracking(GetOpponentRefId());

            //if multiplayer game, call response time endpoint
            if (GetOpponentRefId() != "%BOT%" && !GetOpponentRefId().Contains("%SOLOPLAY%"))
            {
                ResponseTimeTraining.instance.UpdateDailyProgress(this, moveType);
            }
            else
            {
                ClassifierDataTracking.UpdateMovesWithSolo(1);
            }
            // In a match-of-the-day game created by the user, the third "sl" entry, the user's
            // third turn, earns a bronze mystery box.
            if (Util.CurScreen == 3 && GameController.data != null)
            {
                if (this.MatchOfTheDay && Player1RefId == UserWrapper.SyncId)
                {
                    if (GetSelfInfo()["sl"].Split(',').Length == 3)
                    {
                        GameController.data.WillShowMysteryBoxRewardPopup = true;
                        Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.BRONZE, "motd");
                    }
                }
            }

            if (moveType == 0)
            {
                Game.UpdateWeeklyQuestTaskProgress(1, tempScore);
                Game.UpdateWeeklyQuestTaskProgress(2);
                Game.UpdateWeeklyQuestTaskProgress(7, tempScore);
                Game.UpdateWeeklyQuestTaskProgress(8, tempWordList);
                Game.UpdateWeeklyQuestTaskProgress(9, trackParams);
                Game.UpdateWeeklyQuestTaskProgress(10, trackParams);
                Game.UpdateWeeklyQuestTaskProgress(17, tempWordList);
                Game.UpdateWeeklyQuestTaskProgress(18, tempWordList);

                float curVal2 = 0f;
                float.TryParse(Game.CurrentQuestProgress, out curVal2);
                if(curVal2 == 0.5f)
                {
                    Game.UpdateWeeklyQuestTaskProgress(100);
                }

                ClassifierDataTracking.UpdateMovesPlayed(1);
                Game.QuestUpdateInProgress = false;
                DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsPlayMoves, 1);
            }
            else if (moveType == -1)
            {
                ClassifierDataTracking.UpdateMovesPassed(1);
            }
            else if (moveType == -2)
            {
                ClassifierDataTracking.UpdateMovesSwapped(1);
            }
            FirebasePredictions.trackMoves(FriendsDataManager.TypeOfFriend(this.GetOpponentRefId()));
            if (moveType != -1)
                UpdateProfileParameters(tempPlayerScore);
            if (GameController.data != null && tempPlayerScore > 30)
                GameController.data.pendingPotentialBingo = true;
            Firebase.Analytics.FirebaseAnalytics.LogEvent ("turnPlay");
            Game.SessionTurnCount++;
            Game.TotalTurnCount++;
            LocalSessionDataManager.MovesPlayedByReturningPlayer++;

            if (Game.TotalTurnCount == 20 && !string.IsNullOrEmpty(Game.Referrer))
            {
                Game.EligibleForInviteeMysteryBox = true;
            }

            Quests.IncrementProgressOfQuestType("playMoves");
            Quests.IncrementProgressOfQuestType("playConsecutiveDays");

            if (Quests.IsQuestCenterActive)
            {
                Quests.UpdateAllCrossGameQuests();
            }
            // Solo and smart-bot turns add Runtime.SmartBotInterstitial to the ad counter instead
            // of 1.
            if (GetOpponentRefId() == "%BOT%" || GetOpponentRefId().Contains("%SOLOPLAY%"))
            {
                Game.TurnCountSinceLastAd += Runtime.SmartBotInterstitial;
            }
            else
            {
                Game.TurnCountSinceLastAd++;
            }

            Game.FbPopupMoveIndex++;

            FireMovesAdjustTracking();
            alliancePowerupMoves.Clear();
            LevelProgressionManager.GrantXP(tempPlayerScore, "move");
        }
        else if (bot)
        {
            // When the bot moved, the tracked rack is oldBotRack and the seat label names the bot
            // kind by its ref id.
            if (lastPlayedBy == "%BOT%")
            {
                Track.TrackCounter("move", this.GameIdForTracking, formedWords, oldBotRack, letters, trackParams, "smart_bot", online ? "1" : "0", "");
                Track.TrackCounter("score", this.GameIdForTracking, formedWords, tempScore, metaInfo["sc"], wordsPlayed.ToString(), "smart_bot", "", "");
                FireTotalTilesTracking("smart_bot");
            }
            else if (lastPlayedBy.Contains("%SOLOPLAY%"))
            {
                Track.TrackCounter("move", this.GameIdForTracking, formedWords, oldBotRack, letters, trackParams, "solo_series", online ? "1" : "0", "");
                Track.TrackCounter("score", this.GameIdForTracking, formedWords, tempScore, metaInfo["sc"], wordsPlayed.ToString(), "solo_series", "", "");
                FireTotalTilesTracking("solo_series");
            }
            else
            {
                Track.TrackCounter("move", this.GameIdForTracking, formedWords, oldBotRack, letters, trackParams, "multi_bot", online ? "1" : "0", "");
                Track.TrackCounter("score", this.GameIdForTracking, formedWords, tempScore, metaInfo["sc"], wordsPlayed.ToString(), "multi_bot", "", "");
                FireTotalTilesTracking("multi_bot");
            }
        }
        if (GameController.data != null)
        {
            GameController.data.BotMoveInProgress = false;
            GameController.data.hasToShowBotAnimation = false;
        }

        // Smart-bot games sync only after the bot's move: after the user's move the board is
        // flagged for the bot animation (outside FTUE) and BotMoveManager computes the reply,
        // whose own PlayTurn call then syncs both turns together.
        if (bot && GetOpponentRefId() == "%BOT%")
        {
            this.LastPlayed = PSUtil.GetCurrentTimestamp();
            if (lastPlayedBy == UserWrapper.SyncId)
            {
                if (!FTUE.FtueStarted)
                {
                    if (GameController.data != null)
                    {
                        GameController.data.BotMoveInProgress = true;
                        GameController.data.hasToShowBotAnimation = true;
                    }
                }
            }
            else
            {
                syncToServer();
            }

            if (gameOver)
            {
                UIController.instance.UpdateGameAsCompleted(this, false, true, true);
            }
            else
            {
                UIController.instance.UpdateMpGameList(this);
                if (lastPlayedBy == UserWrapper.SyncId)
                {
                    Debug.LogWarning("Scheduling smart bot move");
                    BotMoveManager.instance.ComputeMovesForGame(this, 1000);
                }
            }
        }

        else if (bot && GetOpponentRefId().Contains("%SOLOPLAY%"))
        {

            this.LastPlayed = PSUtil.GetCurrentTimestamp();
            this.LastPlayed = PSUtil.GetCurrentTimestamp();
            // Solo games follow the same pattern, though they set the bot animation flags even
            // during FTUE.
            if (lastPlayedBy == UserWrapper.SyncId)
            {
                if (GameController.data != null)
                {
                    GameController.data.BotMoveInProgress = true;
                    GameController.data.hasToShowBotAnimation = true;
                }
            }
            else
            {
                syncToServer();
            }

            if (gameOver)
            {
                UIController.instance.UpdateGameAsCompleted(this, false, true, true);
            }
            else
            {
                UIController.instance.UpdateMpGameList(this);
                if (lastPlayedBy == UserWrapper.SyncId)
                {
                    Debug.LogWarning("Scheduling smart bot move");

                    BotMoveManager.instance.ComputeMovesForGame(this, 1000);
                }
            }
        }

        else
        {
            // Human and multi-bot games sync after every turn.
            syncToServer();
            if (gameOver)
            {

                UIController.instance.UpdateGameAsCompleted(this, false, true, true);
            }
            else
            {
                UIController.instance.UpdateMpGameList(this);
            }
        }

        // After the first turn of an "na" invite game, the game start is shared to the invitee.
        if (this.isFBInviteGame())
        {
            if (turnCount == 1)
            {
                FaceBookInitializer.instance.ShareGameStartNonApp(player2Info["fid"], this, GameBoardBottomHUD.instance.UpdateInviteButton, "game_board");
            }
        }

        if (GameController.data != null)
        {
            if (IsBroadcastInitatedGame())
            {
                BroadcastBottomHUD.instance.ToggleShuffleVisibility(true, true);
            }
            else
            {
                GameController.data.CallTogglePlayButton();
                GameBoardBottomHUD.instance.ToggleShuffleVisibility(true, true);
            }
            GameController.data.UpdatePowerupComponents();
            GameController.data.CheckAndShowInviteAlertMessage();
            GameController.data.DestroyBoardGhostTiles();
        }

        // Once the stored popup time has been reached, TotalTurnCount - 1 is recorded under the
        // count key, and only the first time.
        if (PlayerPrefs.HasKey("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP"))
        {
            if (PSUtil.GetCurrentTimestamp() >= PlayerPrefs.GetInt("INVITE_FLOW_POPUP_APPEAR_TIMESTAMP")
                && !PlayerPrefs.HasKey("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT"))
            {
                PlayerPrefs.SetInt("PLAYERPREF_KEY_INVITEFLOW_POPUP_CONSECUTIVE_COUNT", Game.TotalTurnCount - 1);
                PlayerPrefs.Save();
            }
        }
        FirebaseCrashlyticsManager.Log("Turn Played : Game turn count is: " + turnCount);
    }
    /// <summary>
    /// Milestone events at 5, 10, 15, 20 and 30 total turns; from 15 on, a device-type variant
    /// fires alongside the plain event.
    /// </summary>
    private void FireMovesAdjustTracking()
    {
        if (Game.TotalTurnCount == 5)
        {
            Util.fireAdjustEvent("fukcoz", "5_moves");
            FirebaseEvents.FireFirebaseEvent("moves_5");
        }
        else if (Game.TotalTurnCount == 10)
        {
            Util.fireAdjustEvent("nwe23s", "10_moves");
            FirebaseEvents.FireFirebaseEvent("moves_10");
        }
        else
        {
            if (Util.IsTablet())
            {
                string tokenExtraString = "_tablet";
                if (Game.TotalTurnCount == 15)
                {
                    Util.fireAdjustEvent("g8khz0", "15_moves");
                    Util.fireAdjustEvent("drmdfl", "15_moves" + tokenExtraString);
                    FirebaseEvents.FireFirebaseEvent("moves_15");
                }
                else if (Game.TotalTurnCount == 20)
                {
                    Util.fireAdjustEvent("3av35t", "20_moves");
                    Util.fireAdjustEvent("o5efyw", "20_moves" + tokenExtraString);
                    FirebaseEvents.FireFirebaseEvent("moves_20");
                }
                else if (Game.TotalTurnCount == 30)
                {
                    Util.fireAdjustEvent("ol8pqg", "30_moves");
                    Util.fireAdjustEvent("f6iqir", "30_moves" + tokenExtraString);
                    FirebaseEvents.FireFirebaseEvent("moves_30");
                }
            }
            else
            {
                string tokenExtraString = "_phone";
                if (Game.TotalTurnCount == 15)
                {
                    Util.fireAdjustEvent("g8khz0", "15_moves");
                    Util.fireAdjustEvent("agjqtv", "15_moves" + tokenExtraString);
                    FirebaseEvents.FireFirebaseEvent("moves_15");
                }
                else if (Game.TotalTurnCount == 20)
                {
                    Util.fireAdjustEvent("3av35t", "20_moves");
                    Util.fireAdjustEvent("sd2sha", "20_moves" + tokenExtraString);
                    FirebaseEvents.FireFirebaseEvent("moves_20");
                }
                else if (Game.TotalTurnCount == 30)
                {
                    Util.fireAdjustEvent("ol8pqg", "30_moves");
                    Util.fireAdjustEvent("d7psjj", "30_moves" + tokenExtraString);
                    FirebaseEvents.FireFirebaseEvent("moves_30");
                }
            }

        }
    }

    /// <summary>
    /// Rebuilds the rack from the board UI and syncs with the powerup flag; it adds no turn.
    /// </summary>
    public void PlaySuperSwap()
    {
        Debug.Log("Playing super swap :"+ gameId);
        UpdateRackAndLetterBag();
        syncToServer(false, false, true);
    }

    /// <summary>
    /// Updates profile records from GameController.data.WordsFormed: new word ids join the unique
    /// set, and the turn's longest word may set the longest-word record. A turn score above the
    /// best sets the best record, stored with that longest word's id. Among words of equal length
    /// the first one found is kept.
    /// </summary>
    private void UpdateProfileParameters(int turnScore)
    {
        int max = 0;
        int wid;
        string maxWord = "";
        foreach (KeyValuePair<string, int> kvp in GameController.data.WordsFormed)
        {
            wid = WordListManager.GetWordId(kvp.Key);
            if (!Game.UniqueWordsFormed.Contains(wid))
                Game.AddUniqueWord(wid);
            if (kvp.Key.Length > max)
            {
                maxWord = kvp.Key;
                max = kvp.Key.Length;
            }
        }
        if (max > Game.LongestWordLength)
        {
            Game.LongestWordId = WordListManager.GetWordId(maxWord);
            Game.LongestWordScore = turnScore;
            Game.LongestWordLength = max;
        }
        if (turnScore > Game.BestWordScore)
        {
            Game.BestWordId = WordListManager.GetWordId(maxWord);
            Game.BestWordScore = turnScore;
            if (GameController.data != null)
                GameController.data.showPersonalBestBingo = true;
        }
    }

    /// <summary>
    /// Counts turn entries in both players' "wl" lists: "5,7" and "9" give 3. Tracking uses it as
    /// the move number.
    /// </summary>
    public int ComputeMoveId()
    {
        int words = 0;
        if (Player1Info["wl"] != "")
        {
            words += Player1Info["wl"].Split(',').Length;
        }
        if (Player2Info["wl"] != "")
        {
            words += Player2Info["wl"].Split(',').Length;
        }
        return words;
    }

    public bool CheckIfSelfTurn()
    {
        if (UserWrapper.SyncId == lastPlayedBy)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Refills the bot rack up to 7 tiles while the feed has letters, passing a vowel request until
    /// the rack holds a blank; drawing a blank turns that request off.
    /// </summary>
    public void RepopulateBotRack()
    {
        if (!this.bot || this.botRack.Length == 7)
        {
            return;
        }
        bool isVowelNeeded = true;
        if (botRack.Contains("*"))
        {
            isVowelNeeded = false;
        }

        while (this.botRack.Length < 7 && this.Alphabet.LettersFeed.Count > 0)
        {
            string letter = this.Alphabet.GetRandomLetter(true, isVowelNeeded, true);
            botRack = botRack + letter;
            if (letter.Equals("*"))
            {
                isVowelNeeded = false;
            }
        }
    }

    /// <summary>
    /// DoWork handler for a BackgroundWorker. Searches only when the cached moves belong to another
    /// turn or the list is empty, and hands this game back as e.Result. The bot rack is used only
    /// in a bot game whose next move is the bot's; otherwise the user's rack. movesComputedForTurn
    /// is set before the search and the running flag cleared after it, so CheckForGameOver trusts
    /// the list only when both say it is finished.
    /// </summary>
    public void GenerateBotMoves(object sender, DoWorkEventArgs e)
    {
        if (movesComputedForTurn != turnCount || !(possibleMoves.Count > 0))
        {
            Debug.LogWarning("computing moves for game " + gameId + " tc: " + turnCount);
            isBackgroundWorkerRunnning = true;
            movesComputedForTurn = turnCount;
            string useRack = botRack;
            if (lastPlayedBy != UserWrapper.SyncId || !bot)
            {
                useRack = rack;
            }
            GeneratePossibleMoves(useRack);
            isBackgroundWorkerRunnning = false;
            Debug.LogWarning("Moves found: " + possibleMoves.Count);
        }
        else
        {
            Debug.LogWarning("Not recomputing moves, already present");
        }
        e.Result = this;
    }
    /// <summary>
    /// Resets the shared scratch fields and fills possibleMoves from a fresh decode of grid. When
    /// the centre is empty (first move), only across words starting on the centre cell are tried.
    /// Otherwise each tile that begins a run (the cell before it is empty or the edge) is an
    /// anchor, and searches start 0 up to rack-length cells before it. maxMoveCount above 0 stops
    /// the search once more moves than that are found.
    /// </summary>
    public List<Move> GeneratePossibleMoves(string rack, int maxMoveCount = -1)
    {
        tempRack = rack;
        possibleMoves = new List<Move>();
        stop = false;
        maxMovesNeeded = maxMoveCount;
        firstMove = false;
        min = 0;
        originalRackLength = rack.Length;
        DecodeGrid(false);
        // Centre index: 7 on a 15 board, 4 on a 9 board.
        int mid = (int)(System.Math.Floor(GridDim / 2.0));
        if (gridMatrix[mid, mid] == '?')
        {
            char[,] tempGrid = Util.CloneMatrix(gridMatrix);
            firstMove = true;
            HorRecurse(tempGrid, rack.ToLower(), mid, mid, "", 0, 1);
        }
        else
        {

            for (int x = 0; x < GridDim; x++)
            {
                for (int y = 0; y < GridDim; y++)
                {
                    if (gridMatrix[x, y] == '?') { continue; }
                    // min is the anchor column; HorRecurse accepts a word only when its last tile
                    // reaches at least this column, so each word covers the anchor's run.
                    min = y;
                    if (y <= 0 || gridMatrix[x, y - 1] == '?')
                    {
                        // Start offsets stop at the board edge and wherever the cell before the
                        // start holds a tile, since the word would then join that tile. An anchor
                        // at column 7 with seven tiles tries starts 7, 6, down to 0.
                        for (int i = 0; i <= originalRackLength && !stop; i++)
                        {
                            // Each start gets its own copy of the board because the search writes
                            // tiles into it.
                            char[,] tempGrid = Util.CloneMatrix(gridMatrix);
                            if (y - i < 0)
                                break;
                            if (y - i > 0 && gridMatrix[x, y - i - 1] != '?')
                                break;
                            HorRecurse(tempGrid, rack.ToLower(), x, y - i, "", 0, 1);
                        }
                    }
                    min = x;
                    if (x <= 0 || gridMatrix[x - 1, y] == '?')
                    {
                        for (int i = 0; i <= originalRackLength && !stop; i++)
                        {
                            char[,] tempGrid = Util.CloneMatrix(gridMatrix);
                            if (i > x)
                                break;
                            if (x - i > 0 && gridMatrix[x - i - 1, y] != '?')
                                break;
                            VerRecurse(tempGrid, rack.ToLower(), x - i, y, "", 0, 1);
                        }
                    }
                }
            }
        }
        return possibleMoves;
    }

    /// <summary>
    /// Depth-first placement along row x from column yStart. word is the text so far, score the
    /// summed letter values with letter premiums, and wordFactor the product of word premiums of
    /// newly covered cells. Each call either walks through tiles already on the board or tries
    /// every rack tile in the empty cell, pruning by the prefix check; AddToPossibleMove receives
    /// the word's last cell.
    /// </summary>
    private void HorRecurse(char[,] grid, string rack, int x, int yStart, string word, int score, int wordFactor)
    {
        string tmpRack = (string)rack.Clone();
        // A branch ends when the rack is used up or AddToPossibleMove has set stop after passing
        // the move limit.
        if (tmpRack.Length == 0 || stop)
        {
            return;
        }
        // Past the right edge the word ends on the last column; it counts only if at least one
        // rack tile was laid (tmpRack shorter than tempRack).
        if (yStart >= GridDim)
        {
            int valPerp = 0;
            if (tmpRack.Length < tempRack.Length && WordListManager.CheckIfWordPlayable(word) &&
            CheckOtherFormedWords(grid, x, yStart - 1, true, out valPerp))
            {
                AddToPossibleMove(word, x, yStart - 1, true, (wordFactor * score + valPerp));
            }
            return;
        }

        // A tile sits here. The whole run of tiles is appended. Tiles already on the board count
        // at their printed value, because premium squares only count for newly placed tiles.
        if (!(grid[x, yStart] == '?'))
        {
            int anchorY = yStart - 1;
            int anchorScore = 0;
            string noFactors = "";
            while (yStart < GridDim && grid[x, yStart] != '?')
            {
                // The tile a perpendicular search starts through was laid in this move: it takes its
                // square's premiums, and scores as a blank where the rack has no such letter.
                if (gridMatrix[x, yStart] == '?')
                {
                    anchorScore += (tempRack.ToUpper().Contains(grid[x, yStart].ToString()) ? GetTileScoreForGridPosition(x, yStart, grid) : Constants.LETTER_SCORE[26]) * LETTER_FACTORS[x, yStart];
                    wordFactor *= WORD_FACTORS[x, yStart];
                }
                else
                {
                    anchorScore += GetTileScoreForGridPosition(x, yStart, grid);
                }
                noFactors += grid[x, yStart].ToString().ToLower();
                yStart++;
            }
            // Steps back onto the run's last tile, so the position given below is the word's final
            // cell and the recursion resumes just after the run.
            yStart--;
            word = word + noFactors;
            if (WordListManager.ContainsKeyAsPrefix(word))
            {
                int var = 0;
                if (tmpRack.Length < tempRack.Length && WordListManager.CheckIfWordPlayable(word) &&
                CheckOtherFormedWords(grid, x, yStart, true, out var))
                {
                    AddToPossibleMove(word, x, yStart, true, (wordFactor * (score + anchorScore) + var));
                }
                HorRecurse(grid, tmpRack, x, yStart + 1, word, score + anchorScore, wordFactor);
            }

            word = word.Remove(word.Length - noFactors.Length, noFactors.Length);
            return;
        }
        for (int i = 0; i < tmpRack.Length; i++)
        {

            // wordFactorDeclShit is this empty cell's word premium, multiplied in only along
            // branches that lay a tile here.
            int wordFactorDeclShit = WORD_FACTORS[x, yStart];

            int score1 = GetLetterScore(tmpRack[i].ToString().ToUpper()) * (LETTER_FACTORS[x, yStart]);
            // A blank tries each letter a to z for the prefix, but the grid cell holds '*', so
            // GetTileScoreForGridPosition counts it as a blank; score1 already holds the blank
            // value because GetLetterScore maps '*' to index 26.
            if (tmpRack[i] == '*')
            {
                for (char c = 'a'; c <= 'z'; c++)
                {
                    word = word + c.ToString();
                    if (WordListManager.ContainsKeyAsPrefix(word))
                    {
                        int var = 0;
                        grid[x, yStart] = tmpRack[i].ToString().ToUpper()[0];
                        // A word may end here only if the next cell is empty or the edge, it
                        // reaches the anchor (min), it is playable, and every cross-word is valid;
                        // the cross-word score comes back in var.
                        if ((yStart + 1 >= GridDim || grid[x, yStart + 1] == '?') &&
                        (yStart >= min && WordListManager.CheckIfWordPlayable(word)) &&
                        CheckOtherFormedWords(grid, x, yStart, true, out var))
                        {
                            AddToPossibleMove(word, x, yStart, true, (wordFactor * wordFactorDeclShit * (score + score1) + var));
                            // When this is the first tile laid from a full rack, the search also
                            // branches perpendicular through it, with the chosen letter instead of
                            // '*' in the cell while it does.
                            if(tmpRack.Length == originalRackLength)
                            {
                                grid[x, yStart] = c.ToString().ToUpper()[0];
                                CheckPerpendicularly(grid, tmpRack.Remove(i, 1), x, yStart, "", 0, wordFactorDeclShit, false);
                                grid[x, yStart] = tmpRack[i].ToString().ToUpper()[0];

                            }
                        }
                        HorRecurse(grid, tmpRack.Remove(i, 1), x, yStart + 1, word, score + score1, wordFactor * wordFactorDeclShit);
                        // The cell is cleared after each trial, so the shared grid returns to its
                        // state before this tile.
                        grid[x, yStart] = '?';
                    }
                    word = word.Remove(word.Length - 1, 1);
                }
            }
            else
            {
                word = word + tmpRack[i].ToString();
                if (WordListManager.ContainsKeyAsPrefix(word))
                {
                    int var = 0;
                    grid[x, yStart] = tmpRack[i].ToString().ToUpper()[0];
                    if ((yStart + 1 >= GridDim || grid[x, yStart + 1] == '?') &&
                    (yStart >= min && WordListManager.CheckIfWordPlayable(word)) &&
                    CheckOtherFormedWords(grid, x, yStart, true, out var))
                    {
                        AddToPossibleMove(word, x, yStart, true, (wordFactor * wordFactorDeclShit * (score + score1) + var));
                        if (tmpRack.Length == 7)
                        {
                            //Hor perp
                            CheckPerpendicularly(grid, tmpRack.Remove(i, 1), x, yStart, "", 0, wordFactorDeclShit, false);
                        }                        
                    }
                    HorRecurse(grid, tmpRack.Remove(i, 1), x, yStart + 1, word, score + score1, wordFactor * wordFactorDeclShit);
                    grid[x, yStart] = '?';
                }
                word = word.Remove(word.Length - 1, 1);
            }
        }

    }

    /// <summary>
    /// Same search as HorRecurse, down column y from row xStart; its rules and examples apply with
    /// rows and columns swapped, and min holds the anchor row.
    /// </summary>
    private void VerRecurse(char[,] grid, string rack, int xStart, int y, string word, int score, int wordFactor)
    {
        string tmpRack = (string)rack.Clone();
        if (tmpRack.Length == 0 || stop)
        {
            return;
        }
        if (xStart >= GridDim)
        {
            int valPerp = 0;
            if (tmpRack.Length < tempRack.Length && WordListManager.CheckIfWordPlayable(word) &&
            CheckOtherFormedWords(grid, xStart - 1, y, false, out valPerp))
            {
                AddToPossibleMove(word, xStart - 1, y, false, (wordFactor * score + valPerp));
            }
            return;
        }

        if (!(grid[xStart, y] == '?'))
        {
            int anchorY = xStart - 1;
            int anchorScore = 0;
            string noFactors = "";
            while (xStart < GridDim && grid[xStart, y] != '?')
            {
                // The tile a perpendicular search starts through was laid in this move: it takes its
                // square's premiums, and scores as a blank where the rack has no such letter.
                if (gridMatrix[xStart, y] == '?')
                {
                    anchorScore += (tempRack.ToUpper().Contains(grid[xStart, y].ToString()) ? GetTileScoreForGridPosition(xStart, y, grid) : Constants.LETTER_SCORE[26]) * LETTER_FACTORS[xStart, y];
                    wordFactor *= WORD_FACTORS[xStart, y];
                }
                else
                {
                    anchorScore += GetTileScoreForGridPosition(xStart, y, grid);
                }
                noFactors += grid[xStart, y].ToString().ToLower();
                xStart++;
            }
            word = word + noFactors;
            xStart--;
            if (WordListManager.ContainsKeyAsPrefix(word))
            {
                int var = 0;
                if (tmpRack.Length < tempRack.Length && WordListManager.CheckIfWordPlayable(word) &&
                CheckOtherFormedWords(grid, xStart, y, false, out var))
                {
                    AddToPossibleMove(word, xStart, y, false, (wordFactor * (score + anchorScore) + var));
                }
                VerRecurse(grid, tmpRack, xStart + 1, y, word, score + anchorScore, wordFactor);
            }

            word = word.Remove(word.Length - noFactors.Length, noFactors.Length);
            return;
        }
        for (int i = 0; i < tmpRack.Length; i++)
        {
            int wordFactorDeclShit = WORD_FACTORS[xStart, y];
            int score1 = GetLetterScore(tmpRack[i].ToString().ToUpper()) * (LETTER_FACTORS[xStart, y]);
            if (tmpRack[i] == '*')
            {
                for (char c = 'a'; c <= 'z'; c++)
                {
                    word = word + c.ToString();
                    if (WordListManager.ContainsKeyAsPrefix(word))
                    {
                        int var = 0;
                        grid[xStart, y] = tmpRack[i].ToString().ToUpper()[0];
                        if ((xStart + 1 >= GridDim || grid[xStart + 1, y] == '?') &&
                            (xStart >= min && WordListManager.CheckIfWordPlayable(word)) &&
                            CheckOtherFormedWords(grid, xStart, y, false, out var))
                        {
                            AddToPossibleMove(word, xStart, y, false, (wordFactor * wordFactorDeclShit * (score + score1) + var));
                            if (tmpRack.Length == 7)
                            {
                                grid[xStart, y] = c.ToString().ToUpper()[0];
                                //Ver perp
                                CheckPerpendicularly(grid, tmpRack.Remove(i, 1), xStart, y, "", 0, wordFactorDeclShit, true);
                                grid[xStart, y] = tmpRack[i].ToString().ToUpper()[0];
                            }
                        }
                        VerRecurse(grid, tmpRack.Remove(i, 1), xStart + 1, y, word, score + score1, wordFactor * wordFactorDeclShit);
                        grid[xStart, y] = '?';
                    }
                    word = word.Remove(word.Length - 1, 1);
                }
            }
            else
            {
                word = word + tmpRack[i].ToString();
                if (WordListManager.ContainsKeyAsPrefix(word))
                {
                    int var = 0;
                    grid[xStart, y] = tmpRack[i].ToString().ToUpper()[0];
                    if ((xStart + 1 >= GridDim || grid[xStart + 1, y] == '?') &&
                    (xStart >= min && WordListManager.CheckIfWordPlayable(word)) &&
                    CheckOtherFormedWords(grid, xStart, y, false, out var))
                    {
                        AddToPossibleMove(word, xStart, y, false, (wordFactor * wordFactorDeclShit * (score + score1) + var));
                        if (tmpRack.Length == originalRackLength)
                        {
                            //Ver perp
                            CheckPerpendicularly(grid, tmpRack.Remove(i, 1), xStart, y, "", 0, wordFactorDeclShit, true);
                        }
                    }
                    VerRecurse(grid, tmpRack.Remove(i, 1), xStart + 1, y, word, score + score1, wordFactor * wordFactorDeclShit);
                    grid[xStart, y] = '?';
                }
                word = word.Remove(word.Length - 1, 1);
            }
        }
    }

    /// <summary>
    /// Validates and scores the cross-words of a main word whose last cell is (x, y), walking back
    /// along it. For each cell empty in gridMatrix, that is laid in this search, it reads the
    /// perpendicular run through that cell, and a run of two or more letters must be playable or
    /// the move is rejected with score 0. The score is the new tile's value times its letter
    /// premium, plus the printed values of the other tiles, times the new cell's word premium.
    /// </summary>
    private bool CheckOtherFormedWords(char[,] grid, int x, int y, bool isAcross, out int score)
    {
        string str = "";
        string actualRack = tempRack.ToUpper();
        score = 0;
        if (isAcross)
        {
            int y1 = y;
            while (y1 >= 0 && grid[x, y1] != '?')
            {
                string todaysLetter = grid[x, y1].ToString();
                int formedScore = 0;
                int factor = 1;
                if (gridMatrix[x, y1] == '?')
                {
                    // A rack without this letter means a blank stood in for it, so it scores as
                    // the blank.
                    if (actualRack.Contains(todaysLetter))
                    {
                        formedScore = GetLetterScore(todaysLetter.ToUpper()) * (LETTER_FACTORS[x, y1]);
                    }
                    else
                    {
                        formedScore = Constants.LETTER_SCORE[26] * (LETTER_FACTORS[x, y1]);
                    }
                }
                else
                {
                    y1--;
                    continue;
                }
                factor = WORD_FACTORS[x, y1];
                for (int i = x - 1; i >= 0 && grid[i, y1] != '?'; i--)
                {
                    todaysLetter = grid[i, y1] + todaysLetter;
                    formedScore += GetTileScoreForGridPosition(i, y1, grid);
                }
                for (int i = x + 1; i < GridDim && grid[i, y1] != '?'; i++)
                {
                    todaysLetter = todaysLetter + grid[i, y1].ToString();
                    formedScore += GetTileScoreForGridPosition(i, y1, grid);
                }
                todaysLetter = todaysLetter.ToLower();
                if (todaysLetter.Length >= 2)
                {
                    str += todaysLetter + " ";
                    if (!(WordListManager.CheckIfWordPlayable(todaysLetter)))
                    {
                        score = 0;
                        return false;
                    }
                    else
                    {
                        score = score + formedScore * factor;
                    }
                }
                y1--;
            }
        }
        else
        {
            int x1 = x;
            while (x1 >= 0 && grid[x1, y] != '?')
            {
                string todaysLetter = grid[x1, y].ToString();
                int formedScore = 0;
                int factor = 1;
                if (gridMatrix[x1, y] == '?')
                {
                    if (actualRack.Contains(todaysLetter))
                    {
                        formedScore = GetLetterScore(todaysLetter.ToUpper()) * (LETTER_FACTORS[x1, y]);
                    }
                    else
                    {
                        formedScore = Constants.LETTER_SCORE[26] * (LETTER_FACTORS[x1, y]);
                    }
                }
                else
                {
                    x1--;
                    continue;
                }
                factor = WORD_FACTORS[x1, y];
                for (int j = y - 1; j >= 0 && grid[x1, j] != '?'; j--)
                {
                    todaysLetter = grid[x1, j] + todaysLetter;
                    formedScore += GetTileScoreForGridPosition(x1, j, grid);
                }
                for (int j = y + 1; j < GridDim && grid[x1, j] != '?'; j++)
                {
                    todaysLetter = todaysLetter + grid[x1, j].ToString();
                    formedScore += GetTileScoreForGridPosition(x1, j, grid);
                }
                todaysLetter = todaysLetter.ToLower();
                if (todaysLetter.Length >= 2)
                {
                    str += todaysLetter + " ";
                    if (!(WordListManager.CheckIfWordPlayable(todaysLetter)))
                    {
                        score = 0;
                        return false;
                    }
                    else
                    {
                        score = score + formedScore * factor;
                    }
                }
                x1--;
            }
        }
        return true;
    }


    /// <summary>
    /// Takes the word's last cell and moves back len - 1 cells to its start: "cat" ending at row 7,
    /// column 9 across starts at column 7. Words flagged explicit by the word list and placements
    /// not touching the existing board are dropped.
    /// </summary>
    private void AddToPossibleMove(string word, int x, int y, bool isAcross, int score)
    {
        if (WordListManager.CheckIfExplicitWord(word))
        {
            return;
        }
        
        Move temp = new Move();

        temp.Word = word;
        int len = word.Length;
        if (isAcross)
        {
            y = y - (len - 1);
        }
        else
        {
            x = x - (len - 1);
        }
        if (!CheckIfWordConnected(word, x, y, isAcross))
            return;

        temp.X = x;
        temp.Y = y;
        temp.IsAcross = isAcross;
        // Laying all seven rack tiles (cells still empty on the board) earns the bingo bonus, as on the board.
        int newTiles = 0;
        for (int i = 0; i < len; i++)
            if (gridMatrix[x + (isAcross ? 0 : i), y + (isAcross ? i : 0)] == '?')
                newTiles++;
        temp.Score = newTiles == GameController.RACK_SIZE ? score + GameController.BINGO_BONUS : score;
        possibleMoves.Add(temp);

        // maxMovesNeeded of 0 or below means no limit; otherwise the search stops as soon as the
        // count passes it, so the list ends one longer than the limit.
        if (maxMovesNeeded > 0 && possibleMoves.Count > maxMovesNeeded)
        {
            stop = true;
            return;
        }

    }

    /// <summary>
    /// Any placement counts as connected on the first move. Otherwise a scanned cell must have an
    /// occupied neighbour in gridMatrix, the board before this search, so tiles laid during the
    /// search never count as a connection.
    /// </summary>
    private bool CheckIfWordConnected(string word, int x, int y, bool isAcross)
    {
        bool result = false;
        if (firstMove)
        {

            result = true;
        }
        else if (isAcross)
        {

            for (int i = y; i < GridDim && !result; i++)
            {
                if (x > 0 && gridMatrix[x - 1, i] != '?')
                {
                    result = true;
                }
                else if (x < GridDim - 1 && gridMatrix[x + 1, i] != '?')
                {
                    result = true;
                }
                else if (i > 0 && gridMatrix[x, i - 1] != '?')
                {
                    result = true;
                }
                else if (i < GridDim - 1 && gridMatrix[x, i + 1] != '?')
                {
                    result = true;
                }
            }

        }
        else
        {

            for (int i = x; i < GridDim && !result; i++)
            {
                if (i > 0 && gridMatrix[i - 1, y] != '?')
                {
                    result = true;
                }
                else if (i < GridDim - 1 && gridMatrix[i + 1, y] != '?')
                {
                    result = true;
                }
                else if (y > 0 && gridMatrix[i, y - 1] != '?')
                {
                    result = true;
                }
                else if (y < GridDim - 1 && gridMatrix[i, y + 1] != '?')
                {
                    result = true;
                }
            }

        }
        return result;
    }

    //tile value has to be capital; jokers score as blank tiles
    private int GetTileScoreForGridPosition(int x, int y, char[,] grid)
    {
        // Blanks score LETTER_SCORE[26] whether flagged in isJoker or shown as '*' on the search
        // grid; other tiles index the table by letter minus 'A', and a character outside the table
        // is reported through PSUtil.ThrowException.
        if (isJoker[x, y] || grid[x, y] == '*')
        {
            return Constants.LETTER_SCORE[26];
        }
        else
        {
            int tileValue = grid[x, y] - 'A';

            int scoreToReturn = 0;
            try
            {
                scoreToReturn = Constants.LETTER_SCORE[tileValue];
            }
            catch (Exception)
            {
                PSUtil.ThrowException(string.Format("Index out of range for character: {0} gid:{1} tc:{2}", grid[x, y], gameId, turnCount));
            }
            return scoreToReturn;
        }
    }

    //reads with all uppercases
    public int GetLetterScore(string c)
    {
        // "c" becomes "C", and 67 - 65 = 2 selects LETTER_SCORE[2]; '*' gives a negative index and
        // so the blank value at index 26.
        c = c.ToUpper();
        int val = c[0] - 65;
        if (val >= 0 && val < 26)
        {
            return Constants.LETTER_SCORE[val];
        }
        else
        {
            return Constants.LETTER_SCORE[26];
        }
    }
    /// <summary>
    /// Runs a fresh across or down search through (x, y) on the given grid, which already holds the
    /// just-laid tile, with the remaining rack; starts go back up to rack-length cells as in
    /// GeneratePossibleMoves. min is set to the anchor coordinate for the sub-search and restored
    /// afterwards so the caller's bound still holds. Skipped on the first move.
    /// </summary>
    public void CheckPerpendicularly(char[,] grid, string rack, int x, int y, string word, int score, int wordFactor, bool isAcross)
    {
        if (firstMove)
        {
            return;
        }
        int min1 = min;
        if(isAcross)
        {
            min = y;
            for (int j = 0; j <= rack.Length; j++)
            {
                char[,] tempGrid = Util.CloneMatrix(grid);
                if (y - j < 0)
                    break;
                if (y - j > 0 && grid[x, y - j - 1] != '?')
                    break;
                HorRecurse(tempGrid, rack.ToLower(), x, y - j, "", 0, 1);
            }
        }
        else
        {
            min = x;
            for (int j = 0; j <= rack.Length; j++)
            {
                char[,] tempGrid = Util.CloneMatrix(grid);
                if (x - j < 0)
                    break;
                if (x - j > 0 && grid[x - j - 1, y] != '?')
                    break;
                VerRecurse(tempGrid, rack.ToLower(), x-j, y, "", 0, 1);
            }
        }
        min = min1;
    }


    //Network Communication

    public static void GetCompletedGamesData(bool force = false)
    {
        // Needs a sync id. An unanswered request sent under 20 seconds ago blocks a new one unless
        // force is set; "gc" is sent as 10.
        if (UserWrapper.SyncId == "")
        {
            return;
        }
        long curTime = PSUtil.GetCurrentTimestamp();
        if (!force && UIController.compGameSyncInProgress && (curTime - UIController.compGameSyncStart) < 20)
        {
            return;
        }
        UIController.compGameSyncStart = curTime;
        UIController.compGameSyncInProgress = true;
        JSONObject obj = new JSONObject();
        JSONObject listObj = Util.GetListData();
        listObj = UserWrapper.GetUserInfo(listObj);
        listObj.AddField("gc", 10.ToString());
        obj.AddField("c", "mpgame");
        obj.AddField("a", "completedGames");
        obj.AddField("d", listObj);
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, obj);
    }

    /// <summary>
    /// Fetches one page of open games from startIndex, and the openGames reply requests the next
    /// page itself. Only the first page is held back by the 20-second check (unless force), so
    /// follow-up pages are never blocked by the sync already in progress.
    /// </summary>
    public static void GetOpenMultiPlayerGamesData(int startIndex = 0, bool force = false)
    {
        if (UserWrapper.SyncId == "")
        {
            return;
        }
        long curTime = PSUtil.GetCurrentTimestamp();
        if (!force && UIController.openGameSyncInProgress && startIndex == 0 && (curTime - UIController.openGameSyncStart) < 20)
        {
            return;
        }
        UIController.openGameSyncStart = curTime;
        UIController.openGameSyncInProgress = true;

        JSONObject obj = new JSONObject();
        JSONObject listObj = Util.GetListData();
        listObj = UserWrapper.GetUserInfo(listObj);
        listObj.AddField("ver", "1");
        string act = "openGames";
        listObj.AddField("startIndex", startIndex.ToString() ?? "");
        obj.AddField("c", "mpgame");
        obj.AddField("a", act);
        obj.AddField("d", listObj);
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, obj, false);
    }

    /// <summary>
    /// Payload for share links: a prefix chosen by the opponent placeholder, then game id, the
    /// first word of player1's name and player1's fid, joined by ':'. "na" invite games fall into
    /// the "gna:" case. DecodeDataForNewGameStart reads it back.
    /// </summary>
    public string EncodeDataForNewGameStart()
    {
        StringBuilder sb = new StringBuilder();
        string otheRefId = GetOpponentRefId();
        if (otheRefId.Equals("fna"))
        {
            sb.Append("gfna:");
        }
        else if (otheRefId.Equals("cna"))
        {
            sb.Append("gcna:");
        }
        else if (otheRefId.Equals("mbna"))
        {
            sb.Append("gbna:");
        }
        else
        {
            sb.Append("gna:");
        }

        sb.Append(gameId + ":");
        sb.Append(Player1Info["nm"].Split(' ')[0] + ":");
        sb.Append(Player1Info["fid"]);
        return sb.ToString();
    }

    /// <summary>
    /// Expects the payload after an '=' sign: "k=gna:p1_p2_7:N:F&amp;x=1" yields gameid "p1_p2_7",
    /// nm "N" and fbid "F", cut at '&amp;'. Only the text between the first and second '=' is read,
    /// and anything shorter returns an empty map, so callers must check the keys.
    /// </summary>
    public static Dictionary<string, string> DecodeDataForNewGameStart(string encodedMsg)
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        if (encodedMsg != "")
        {
            string[] t = encodedMsg.Split('=');
            if (t.Length >= 2)
            {
                string dataPart = encodedMsg.Split('=')[1];
                t = dataPart.Split(':');
                if (t.Length >= 4)
                {
                    map.Add("gameid", t[1]);
                    map.Add("nm", t[2]);
                    string fbid = t[3].Split('&')[0];
                    map.Add("fbid", fbid);
                }
            }
        }
        return map;
    }

    //Dynamic link implementation

    private void createShortDLink(int type)
    {
        // Requests a short link asynchronously, once per game and only for invite and
        // broadcast-initiated games. On success the link is stored and the local save flagged; if
        // this game is the current game, its copy and the waiting callback are updated, else the
        // broadcast card callback fires for a matching created broadcast. Failures are only
        // logged.
        if (!FirebaseDynamicLink.firebaseInitialized)
        {
            return;
        }
        if (!(isFBInviteGame() || isHomeInviteFNAGame() || isContactInviteGame() || IsBroadcastInitatedGame()))
        {
            return;
        }
        if (!"".Equals(dynamicLink))
        {
            return;
        }
        Task<ShortDynamicLink> shortLink = FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(
        EncodeDataForNewGameStart(), true, false, type);
        shortLink.ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                Debug.LogWarning("Short link creation canceled");
            }
            else if (task.IsFaulted)
            {
                Debug.LogWarning(string.Format("Short link creation failed {0}", task.Exception));
                Firebase.Analytics.FirebaseAnalytics.LogEvent("linkCreateIssue");
                Firebase.Analytics.FirebaseAnalytics.LogEvent("missing_link");
            }
            else
            {
                ShortDynamicLink result = task.Result;
                dynamicLink = result.Url.OriginalString;

                dynamicLink = FirebaseDynamicLink.instance.RefractorShortLink(dynamicLink, this);

                UIController.saveForLocalGames = true;
                if (GameController.currentGame.GameId == this.gameId)
                {
                    GameController.currentGame.DynamicLink = dynamicLink;
                    if (GameController.data != null && GameBoardMoreInvitePanel.instance.onSuccessfullDynamicLinkGeneration != null)
                    {
                        GameBoardMoreInvitePanel.instance.onSuccessfullDynamicLinkGeneration();
                    }
                    else if (GameController.data != null && ContactManager.instance.OnDynamicLinkGenerationFinished != null)
                    {
                        ContactManager.instance.OnDynamicLinkGenerationFinished();
                    }
                }

                else if (BroadcastDataManager.CreatedBroadcast != null && BroadcastDataManager.CreatedBroadcast.GameId == gameId
                && BroadcastCard.onSuccefullDynamicLinkGeneration != null)
                {
                    BroadcastCard.onSuccefullDynamicLinkGeneration(this);
                }

                Debug.Log("Short share url generated for game " + gameId + ": " + result.Url.AbsolutePath);
            }
            return task.Result;
        });

    }

    /// <summary>
    /// Creates the long link synchronously, only while dynamicLongLink is still empty and the
    /// dynamic-link service is initialized.
    /// </summary>
    private void createLongDlink(int type)
    {
        if (!"".Equals(dynamicLongLink))
        {
            return;
        }
        if (!FirebaseDynamicLink.firebaseInitialized)
        {
            return;
        }
        dynamicLongLink = FirebaseDynamicLink.instance.CreateAndDisplayLongLink(EncodeDataForNewGameStart(), type) + "";
        Debug.Log("Short share url generated for game " + gameId + ": " + dynamicLongLink);
    }

    /// <summary>
    /// Maps the invite kind to the link type passed on (-1 when none matches), then requests the
    /// long link and the short one.
    /// </summary>
    public void createNewDynamicLink()
    {
        if (!FirebaseDynamicLink.firebaseInitialized)
        {
            return;
        }
        int type = -1;
        if (isFBInviteGame())
        {
            type = 0;
        }
        else if (isHomeInviteFNAGame())
        {
            type = 3;
        }
        else if (isContactInviteGame())
        {
            type = 4;
        }
        else if (IsBroadcastInitatedGame())
        {
            type = 7;
        }
        createLongDlink(type);
        createShortDLink(type);
    }

    /// <summary>
    /// Creates the "first_initiate_id" key once; PlayTurn fires its first-initiate event once the
    /// key exists.
    /// </summary>
    public void SetFirstRandomInitiate()
    {
        if (!PlayerPrefs.HasKey("first_initiate_id"))
        {
            PlayerPrefs.SetString("first_initiate_id", "");
            PlayerPrefs.Save();
            FbLoginPopup.firstTimePopupShown = false;
        }
    }

    /// <summary>
    /// Compares the four fields an opponent's move or a server-side finish would change; the
    /// updategame branch uses it when turn counts are equal.
    /// </summary>
    public bool checkForMisMatch(MultiPlayerGame otherGame)
    {
        if (this.grid != otherGame.grid ||
        this.LastPlayedBy != otherGame.LastPlayedBy ||
        this.GameStatus != otherGame.GameStatus ||
        this.Rack != otherGame.Rack)
        {
            return true;
        }
        return false;
    }

    public void UpdateLettersList()
    {
        if (alphabet == null)
        {
            alphabet = new Alphabet();
        }
        alphabet.UpdateLettersList(this);
    }

    /// <summary>
    /// Credits the finish quests only for a finished status (1, 2 or 4), while results is still
    /// false, the game is over and its id isn't in gamesCompletedInSession; a mini game also counts
    /// toward the mini-game quest.
    /// </summary>
    public void UpdateGameCompleteQuestProgress()
    {
        if (gameStatus == 1 || gameStatus == 2 || gameStatus == 4)
        {
            if (!results && gameOver && !gamesCompletedInSession.Contains(gameId))
            {
                Game.UpdateWeeklyQuestTaskProgress(6);
                Game.QuestUpdateInProgress = false;
                if(IsMiniGame())
                {
                    DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsCompleteMiniGame, 1);
                }
                DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsFinishGame, 1);
            }
        }
    }

    /* called every time a word is formed on board
     * stitches the words info together, so that we get the list of words formed in order
     * string format: wordId$placeIndex$dir(0 hor / 1 vert), entries joined with ':'
     */
    public void UpdateCurrentWordsInfo(string curWord, int index, bool isVertical)
    {

        // Word id 512 at position 112 placed vertically gives "512$112$1"; an entry already
        // present is skipped, so forming the same word again while arranging tiles adds nothing.
        string currWord = WordListManager.GetWordId(curWord).ToString();
        currWord += "$" + index.ToString();
        currWord += "$" + (isVertical ? "1" : "0");

        if (curWordsInfo.Contains(currWord))
            return;

        if (curWordsInfo != "")
            curWordsInfo += ":";
        curWordsInfo += currWord;
    }

    /// <summary>
    /// Maps statuses to the user's seat: player1 wins on 1, -4 (player2 quit) or -6 (player1 won by
    /// timeout); player2 on 2, -3 or -5. A tie (4) is neither won nor lost.
    /// </summary>
    public bool CheckIfGameWon()
    {
        if (UserWrapper.SyncId == player1RefId)
        {
            if (gameStatus == 1 || gameStatus == -4 || gameStatus == -6)
            {
                return true;
            }
        }
        else
        {
            if (gameStatus == 2 || gameStatus == -3 || gameStatus == -5)
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckIfGameLost()
    {
        if (UserWrapper.SyncId == player1RefId)
        {
            if (gameStatus == 2 || gameStatus == -3 || gameStatus == -5)
            {
                return true;
            }
        }
        else
        {
            if (gameStatus == 1 || gameStatus == -4 || gameStatus == -6)
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckIfGameForfeited()
    {
        if (gameStatus == -5 || gameStatus == -6)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a fraction, not a percent: capital letters in the encoded grid (a blank counts once,
    /// by the letter after its '*') over the full starting bag. 30 tiles placed from a 100-tile bag
    /// give 0.3.
    /// </summary>
    public float ComputeTileUsagePercentage()
    {
        float percentage = 0f;
        int tilesUsed = 0;
        foreach (char c in grid)
        {
            if (c >= 'A' && c <= 'Z')
            {
                tilesUsed += 1;
            }
        }

        int totalTiles = 0;
        if (IsMiniGame())
        {
            foreach (int i in Constants.GRID_MINI_9_LETTER_BAG)
            {
                totalTiles += i;
            }
        }
        else
        {
            foreach (int i in Constants.DEFAULT_LETTER_BAG)
            {
                totalTiles += i;
            }
        }

        percentage = (float)tilesUsed / (float)totalTiles;
        return percentage;
    }

    /// <summary>
    /// Writes "0:wr,1:ss,2:al" into the user's own map, the format LoadLocalGameObj and
    /// LoadGameObjServer parse back.
    /// </summary>
    public void UpdatePowerupInfo()
    {
        string playerPowerupInfo = 0.ToString() + ":" + powerupWordRadarTurn.ToString() + "," +
                                    1.ToString() + ":" + powerupSuperSwapTurn.ToString() + "," +
                                    2.ToString() + ":" + powerupAllianceTurn.ToString();
        if (player1RefId == UserWrapper.SyncId)
        {
            player1Info["pow"] = playerPowerupInfo;
        }
        else
        {
            player2Info["pow"] = playerPowerupInfo;
        }
    }
    /// <summary>
    /// Finds the player's "wi" turn entry whose leading id field equals wordId, turns its position
    /// into row and column (112 on a 15 board is row 7, column 7) and reads letters along the
    /// stored direction up to the first empty cell. Ids of 0 or less, as for passes and swaps, and
    /// unmatched ids give an empty string.
    /// </summary>
    public string ComputeWordForWordIdFromGrid(string wordId, string playerRefId, bool decodeGrid = false)
    {
        int numWordId = Convert.ToInt32(wordId);
        if (numWordId <= 0)
            return string.Empty;
        StringBuilder str = new StringBuilder();
        string wordIndices = (player1RefId == playerRefId) ? player1Info["wi"] : player2Info["wi"];
        List<string> wordFormedIndices = wordIndices.Split(',').ToList();
        List<string> tempWordFormed = null;
        foreach (string r in wordFormedIndices)
        {
            tempWordFormed = r.Split('$').ToList();
            if (wordId == tempWordFormed[0])
                break;
            tempWordFormed = null;
        }
        if (tempWordFormed != null)
        {
            if (decodeGrid)
                DecodeGrid();
            int loc = Convert.ToInt32(tempWordFormed[1]);
            int tempX = loc / GridDim;
            int tempY = loc % GridDim;
            bool isHorizontal = false;
            if (tempWordFormed[2] == "0")
                isHorizontal = true;
            if (isHorizontal)
            {
                while (tempY < GridDim && gridMatrix[tempX, tempY] != '?')
                {
                    str.Append(gridMatrix[tempX, tempY]);
                    tempY++;
                }
            }
            else
            {
                while (tempX < GridDim && gridMatrix[tempX, tempY] != '?')
                {
                    str.Append(gridMatrix[tempX, tempY]);
                    tempX++;
                }
            }
        }

        return str.ToString();
    }



    /// <summary>
    /// True when the last play is older than half the forfeit window; DaysToForfeit / 2 is integer
    /// division, so a 5-day window warns after 2 days (172800 seconds).
    /// </summary>
    public bool IsGameExpiring()
    {
        if (LastPlayed < Game.ServerTime - Runtime.DaysToForfeit / 2 * 86400)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Sends the stored start event with the current id, except for solo games; without a stored
    /// event it tracks a plain start with friend type and online state.
    /// </summary>
    public void FireGameStartTracking()
    {
        if (gameStartTracking != null)
        {
            gameStartTracking.P = gameId; //keeps updating
            if (!isSoloPlayGame())
            {
                Track.TrackCounter(gameStartTracking.K, gameStartTracking.P, gameStartTracking.C, gameStartTracking.O, gameStartTracking.F, gameStartTracking.G, gameStartTracking.S, gameStartTracking.Co, "");
            }
        }
        else
        {
            string oppRefId = GetOpponentRefId();
            ProfileData opProfileObj = ProfileManager.GetProfileData(oppRefId);
            string fof = FriendsDataManager.TypeOfFriend(oppRefId);
            string rid = oppRefId;
            string online = (opProfileObj != null && opProfileObj.isOnline()) ? "1" : "0";
            Track.TrackCounter("game", this.GameIdForTracking, "start", "", "", fof, rid, online, "");
        }
    }

    /// <summary>
    /// Sends the end event, then a result event classifying the ending in priority order: decline,
    /// resign, forfeit, three passes, tiles out, else no possible word. Tiles used are counted as
    /// capital letters in the encoded grid.
    /// </summary>
    public void FireGameEndTrackings()
    {
        Track.TrackCounter("game", this.GameIdForTracking, "end", FriendsDataManager.TypeOfFriend(GetOpponentRefId()), GetGameOverType(), GetWonLostOrTied(), GetOpponentRefId(), "", "");
        string gameType = string.Empty;
        string wlKey = string.Empty;
        if (gameStatus == -1 || gameStatus == -2)
            gameType = "decline";
        else if (gameStatus == -3 || gameStatus == -4)
            gameType = "resign";
        else if (gameStatus == -5 || gameStatus == -6)
            gameType = "forfeit";
        else if (CheckForConsecutivePasses())
            gameType = "three_passes";
        else if (IsAnyPlayerRackEmpty())
            gameType = "tiles_over";
        else
            gameType = "no_possible_word";

        if (CheckIfGameWon())
            wlKey = "won";
        else if (CheckIfGameLost())
            wlKey = "loss";
        else if (GameStatus == 4)
            wlKey = "draw";
        else if (GameStatus == -1 || gameStatus == -2)
            wlKey = "no_result";

        int tilesUsed = 0;
        int gridIndex = 0;

        while (gridIndex < grid.Length)
        {
            if (grid[gridIndex] >= 'A' && grid[gridIndex] <= 'Z')
            {
                tilesUsed++;
            }
            gridIndex++;
        }

        Track.TrackCounter("game", gameId, "result", tilesUsed.ToString(), gameType, wlKey, "", "", "");
    }
    /// <summary>
    /// Statuses without a case, such as 0, 3 or 5, give an empty string.
    /// </summary>
    public string GetGameOverType()
    {
        switch (gameStatus)
        {
            case 1:
            case 2:
            case 4:
                return "finish";

            case -2:
            case -1:
                return "decline";

            case -4:
            case -3:
                return "resign";

            case -6:
            case -5:
                return "forfeit";

            default:
                return "";
        }
    }
    /// <summary>
    /// Same mapping as CheckIfGameWon but by seat: 1, -4 and -6 are player1's wins, 2, -3 and -5
    /// player2's.
    /// </summary>
    public string GetWonLostOrTied()
    {
        switch (gameStatus)
        {
            case 4:
                return "tied";

            case -6:
            case -4:
            case 1:
                if (player1RefId == UserWrapper.SyncId)
                {
                    return "won";
                }
                else
                {
                    return "lost";
                }

            case -5:
            case -3:
            case 2:
                if (player2RefId == UserWrapper.SyncId)
                {
                    return "won";
                }
                else
                {
                    return "lost";
                }

            default:
                return "";
        }
    }

    /// <summary>
    /// Counts occupied cells of gridMatrix, blanks included.
    /// </summary>
    public int GetTotalTilesUsedInMpGame()
    {
        int total = 0;
        for (int j = 0; j < GridDim; ++j)
        {
            for (int k = 0; k < GridDim; ++k)
            {
                if (gridMatrix[j, k] != '?') { total += 1; }
            }
        }
        return total;
    }
    /// <summary>
    /// Size of the starting bag for this grid type, summed with Linq.
    /// </summary>
    public int GetOriginalLetterBagCount()
    {
        int[] letterBag;
        if (IsMiniGame())
            letterBag = Constants.GRID_MINI_9_LETTER_BAG;
        else letterBag = Constants.DEFAULT_LETTER_BAG;

        return letterBag.Sum();
    }
    /// <summary>
    /// Each move becomes stringified JSON and the moves are joined by '|';
    /// DecodeAlliancePowerupWordsString splits and parses them back.
    /// </summary>
    private string GetAlliancePowerupWordsString()
    {
        string apwString = "";
        string apwMoveString;
        foreach (Move m in alliancePowerupMoves)
        {
            apwMoveString = PSUtil.StringifyInnerJson(m.GetJsonObj());
            if (string.IsNullOrEmpty(apwString))
                apwString = apwMoveString;
            else
            {
                apwString = apwString + "|" + apwMoveString;
            }
        }
        return apwString;
    }
    private List<Move> DecodeAlliancePowerupWordsString(string str)
    {
        List<Move> moveList = new List<Move>();
        List<string> apwList = PSUtil.ConvertStringToStringList(str, "|");
        foreach (string s in apwList)
        {
            JSONObject jObj = new JSONObject(PSUtil.DestringifyInnerJsonString(s));
            moveList.Add(new Move(jObj));
        }
        return moveList;
    }

    /// <summary>
    /// Seconds left in an 86400-second window after lastPlayed; negative once the window has
    /// passed.
    /// </summary>
    public int GetBroadcastGameExpiryTime()
    {
        int hoursForBroadcastGame = 1;
        int timeLeftForBroadcastGame = (int)(hoursForBroadcastGame * 86400 + lastPlayed - Game.ServerTime);
        return timeLeftForBroadcastGame;
    }
    /// <summary>
    /// Seconds left in a 600-second window after lastPlayed; negative once it has passed.
    /// </summary>
    public int FtueGameExpiryTime()
    {
        int hoursForftueGame = 10;
        int timeLeftForBroadcastGame = (int)(hoursForftueGame * 60 + lastPlayed - Game.ServerTime);
        return timeLeftForBroadcastGame;
    }
    /// <summary>
    /// Picks an idle limit in days and compares it, in seconds, with the time since the last play.
    /// Later rules override earlier ones: invite games 7 days, turn 0 or 1 three days, turn 2 seven
    /// days, mini games outside solo and D0 FTUE one day; a D0 FTUE game in that experiment uses
    /// 600 seconds. A mini invite game at turn 1 thus forfeits after 86400 seconds.
    /// </summary>
    public bool CheckIfGameShouldForfeit()
    {
        long curTime = Game.ServerTime;
        long daysToPlay = Runtime.DaysToForfeit;

        if (isFBInviteGame())
        {
            daysToPlay = 7;
        }
        if (TurnCount == 1 || TurnCount == 0)
        {
            daysToPlay = 3;
        }
        else if (TurnCount == 2)
        {
            daysToPlay = 7;
        }
        if (IsMiniGame() && !isSoloPlayGame() && !isD0FtueGame())
        {
            daysToPlay = 1;
        }

        if (isD0FtueGame() && Experiments.D0Ftue == 1)
        {
            daysToPlay = 600; // in seconds
        }
        else
        {
            daysToPlay = 24 * 60 * 60 * daysToPlay; // number of days converted to seconds
        }


        if (curTime - LastPlayed > daysToPlay)
        {
            return true;
        }

        return false;
    }

    //To be used for any temp var in any recursion functions.
    private string tempRack = "";
    /// <summary>
    /// Search state shared by GeneratePossibleMoves, HorRecurse, VerRecurse and their helpers; it
    /// lives on the instance, so two searches on the same game must not run at once. tempRack is
    /// the full rack, min the anchor bound, stop the move-limit flag.
    /// </summary>
    private int min = 0;
    private bool stop = false;
    private int maxMovesNeeded = -1;
    private bool firstMove = false;
    private int originalRackLength = -1;
    /// <summary>
    /// Premium tables for the board in use, indexed [row, column] like the grid.
    /// </summary>
    public int[,] WORD_FACTORS { get { if (IsMiniGame()) return Constants.GRID_MINI_9_WORD_FACTORS; else return Constants.GRID_CLASSIC_WORD_FACTORS; } }
    public int[,] LETTER_FACTORS { get { if (IsMiniGame()) return Constants.GRID_MINI_9_LETTER_FACTORS; else return Constants.GRID_CLASSIC_LETTER_FACTORS; } }

    /// <summary>
    /// Adds the "m9_" prefix for mini games whose id lacks it, as ids from
    /// CreateNewBotGameWithBotStart do.
    /// </summary>
    public string GameIdForTracking { get { string miniPrefix = string.Empty; if (gridType == GRIDTYPE.MINI_9 && !gameId.Contains("m9_")) { miniPrefix = "m9_"; } return miniPrefix + gameId; } }
    public bool IsSmartBotGame()
    {
        return GetOpponentRefId() == "%BOT%";
    }
    /// <summary>
    /// Draws the user's starting rack. The first three games created on the device get a fixed
    /// seven-letter rack consumed from the feed; every other case draws through
    /// GenerateNewLettersForRack. Does nothing when the feed is empty.
    /// </summary>
    public void SetUserRack()
    {
        if (this.Alphabet.LettersFeed.Count == 0)
        {
            return;
        }

        string newTiles = "";
        bool explExist = true;
        switch (Game.TotalGamesCreated)
        {
            case 1:
                newTiles = "FWORDSH";
                break;
            case 2:
                newTiles = "PLAYERH";
                break;
            case 3:
                newTiles = "AFRIEND";
                break;
            default:
                explExist = false;
                break;
        }

        if (explExist && turnCount == 0)//Initial rack
        {
            foreach (char c in newTiles)
            {
                this.Alphabet.ConsumeLetter(c.ToString());
            }
        }
        else
        {
            newTiles = GenerateNewLettersForRack(newTiles);
        }
        rack = newTiles;
    }

    /// <summary>
    /// Draws the opponent's starting rack into botRack under the turn-2/3 rules, since the user
    /// turn count is forced to 1.
    /// </summary>
    public void SetOpponentRack()
    {
        string newTiles = "";
        botRack = GenerateNewLettersForRack(newTiles, 1);

        //Moving every blank tile to the end of the feed.
        int x = this.Alphabet.LettersFeed.RemoveAll(s => s == "*");
        this.Alphabet.LettersFeed.Sort();
        for (int i = 0; i < x; i++)
        {
            this.Alphabet.LettersFeed.Add("*");
        }
    }

    /// <summary>
    /// Removes the letters of both racks from the feed: the user's rack first, then botRack.
    /// </summary>
    public void UpdateLetterFeeds()
    {
        for (int i = 0; i < 2; i++)
        {
            string tmpRack = rack;//Reuse variable.
            if (i == 1)
            {
                tmpRack = botRack;
            }
            foreach (char c in tmpRack)
            {
                this.Alphabet.ConsumeLetter(c.ToString());
            }
        }
    }

    /// <summary>
    /// Chooses the draw rule by the user's turn count from "wl", or the given override: an empty
    /// rack before any turn uses FillTileRackForMove_1, turns 1 and 2 use FillTileRackForMove_2_3,
    /// later turns FillRandomTiles. An empty result returns the rack unchanged.
    /// </summary>
    public string GenerateNewLettersForRack(string tempRack, int userTurnCount = -1)
    {
        string newTiles = "";
        int userTC = GetUserTurnCount();
        if (userTurnCount != -1)
        {
            userTC = userTurnCount;
        }
        if (userTC == 0 && tempRack.Length == 0)
        {
            newTiles = FillTileRackForMove_1();
        }
        else if (userTC > 0 && userTC < 3)
        {
            newTiles = FillTileRackForMove_2_3(tempRack);
        }
        else
        {
            newTiles = FillRandomTiles(tempRack);
        }
        if (string.IsNullOrEmpty(newTiles))
        {
            return tempRack;
        }
        return newTiles;
    }

    /// <summary>
    /// Seven tiles: an A, then a vowel, then letters that may be vowels until three vowels are in,
    /// after which only non-vowel draws are requested. The result is shuffled, so the A doesn't
    /// stay first.
    /// </summary>
    private string FillTileRackForMove_1()
    {
        string newTiles = "";
        int vowelCount = 0;
        for (int i = 0; i < 7; i++)
        {
            if (i == 0)
            {
                //first tile is always A
                newTiles = "A";
                this.Alphabet.ConsumeLetter(newTiles);
                vowelCount++;
            }
            else if (i == 1)
            {
                //second tile is always vowel
                newTiles += alphabet.GetRandomVowel();
                vowelCount++;
            }
            else
            {
                string letter = "";
                if (vowelCount >= 3)
                {
                    //vowel cap reached for rack
                    letter = alphabet.GetRandomLetter(false);
                }
                else
                {
                    letter = alphabet.GetRandomLetter(true);
                }
                if (alphabet.IsVowel(letter))
                {
                    vowelCount++;
                }
                newTiles += letter;
            }
        }
        newTiles = Util.ShuffleNewLetters(newTiles);
        return newTiles;
    }

    /// <summary>
    /// Tops up tempRack to seven tiles, first with vowels until it holds 2 or 3 (picked at random),
    /// at most two of each vowel, then with other letters; new tiles go in at the front. "TRS" with
    /// a target of 3 gets three vowels and then one more letter, for seven.
    /// </summary>
    private string FillTileRackForMove_2_3(string tempRack, MultiPlayerGame mp = null)
    {
        StringBuilder newTiles = new StringBuilder(tempRack);
        //Temp dictionary with vowels and count to ensure the vowel rule.
        Dictionary<string, int> vowelCountDictionary = new Dictionary<string, int>();
        int vowelCount, insertsFrom;
        for (int i = 0; i < tempRack.Length; i++)
        {
            string key = tempRack[i].ToString();
            int count = 0;
            if (vowelCountDictionary.ContainsKey(key))
            {
                // The dictionary holds vowels only; a repeated vowel increments its count.
                count = vowelCountDictionary[key]++;
            }
            else
            {
                if (Constants.VOWEL_COLLECTION.Contains(key))
                {
                    count += 1;
                    vowelCountDictionary.Add(key, count);
                }
            }
        }
        vowelCount = 0;
        for (int i = 0; i < tempRack.Length; i++)
        {
            if (Constants.VOWEL_COLLECTION.Contains(tempRack[i].ToString()))
            {
                vowelCount++;
            }
        }
        insertsFrom = 0;
        int[] rndCount = new int[] { 2, 3 };
        // Random.Range with integer bounds excludes the upper bound, so the index is 0 or 1.
        int vowelMin = rndCount[Random.Range(0, rndCount.Length)];
        while (vowelCount < vowelMin && newTiles.Length < 7)
        {
            string val = alphabet.GetRandomVowel(false);
            int tempVowelCount = 0;
            if (vowelCountDictionary.ContainsKey(val))//since letter exists.
            {
                tempVowelCount = vowelCountDictionary[val];
                if (tempVowelCount < 2) //max allowed is 2 per vowel
                {
                    tempVowelCount++;
                    newTiles.Insert(insertsFrom, val);
                    vowelCountDictionary[val] = tempVowelCount;
                    vowelCount++;
                    insertsFrom++;
                }
            }
            else
            {
                tempVowelCount++;
                newTiles.Insert(insertsFrom, val);
                vowelCountDictionary.Add(val, tempVowelCount);
                vowelCount++;
                insertsFrom++;
            }
        }
        //Get all other letters randomly
        insertsFrom = 0;
        while (newTiles.Length < 7)
        {
            newTiles.Insert(insertsFrom, alphabet.GetRandomLetter(false));
            insertsFrom++;
        }
        return newTiles.ToString();
    }


    private string FillRandomTiles(string tempRack)
    {
        string newTiles = "";
        if (this.alphabet.LettersFeed.Count > 0)
        {
            newTiles = this.alphabet.AllocateRandomLetters(tempRack);
        }
        return newTiles;
    }


    /// <summary>
    /// Sets a timeout status from who moved last. If the user moved last, the opponent ran out of
    /// time: -6 (player1 wins by timeout) when the user is player1, else -5. Otherwise the user
    /// timed out, which gives the opponent's timeout win, counts a timeout and, outside mini games,
    /// applies a response-time penalty. Then resignGame ends and syncs the game.
    /// </summary>
    public void ForfeitGame()
    {
        if (LastPlayedBy == UserWrapper.RefId)
        {
            if (Player1RefId == UserWrapper.RefId)
            {
                GameStatus = -6;
            }
            else
            {
                GameStatus = -5;
            }
        }
        else
        {
            if (Player1RefId == UserWrapper.RefId)
            {
                GameStatus = -5;
            }
            else
            {
                GameStatus = -6;
            }
            if (!IsMiniGame())
            {
                ResponseTimeTraining.instance.UpdateDailyProgress(this, -10);
            }
            ClassifierDataTracking.UpdateTimeOuts(1);
        }

        UIController.instance.GetGameStatus(this);

        resignGame();
    }

    /// <summary>
    /// Builds the start event that FireGameStartTracking sends later; s is always replaced by the
    /// opponent ref id, and g defaults to the friend type.
    /// </summary>
    public void StoreGameStartTracking(string o = "", string f = "", string g = "", string s = "")
    {
        ProfileData opProfileObj = ProfileManager.GetProfileData(GetOpponentRefId());

        if (string.IsNullOrEmpty(g))
        {
            g = FriendsDataManager.TypeOfFriend(GetOpponentRefId());
        }

        s = GetOpponentRefId();

        string online = (opProfileObj != null && opProfileObj.isOnline()) ? "1" : "0";

        Tracking t = new Tracking();
        t.K = "game";
        t.C = "start";
        t.O = o;
        t.F = f;
        t.G = g;
        t.S = s;
        t.Co = online;
        gameStartTracking = t;
    }

    /// <summary>
    /// True only with an empty bag and one side's rack empty; the other side is botRack in bot
    /// games and opponentRack otherwise.
    /// </summary>
    public bool IsAnyPlayerRackEmpty()
    {
        if (IsTileBagEmpty())
        {
            if (this.bot)
            {
                if (string.IsNullOrEmpty(this.rack) || string.IsNullOrEmpty(this.botRack))
                {
                    return true;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.rack) || string.IsNullOrEmpty(this.opponentRack))
                {
                    return true;
                }
            }
        }
        return false;
    }
    public bool IsTileBagEmpty()
    {
        int[] localLetterBag = letterBag;
        foreach (int x in localLetterBag)
        {
            if (x > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Reads passes ("-1") at the ends of both "wl" lists, the current side being whoever moved
    /// last; needs two entries on each side and a nonzero score somewhere. The game ends when the
    /// last mover's two latest entries and the opponent's latest are passes: "12,-1,-1" against
    /// "5,-1" ends it. In a human game with either "ver" at 8 or below, the mirrored pattern also
    /// counts. On a finish it sets status 4, 1 or 2 by score.
    /// </summary>
    public bool CheckForConsecutivePasses()
    {
        string current;
        string opponent;
        if (player1RefId == lastPlayedBy)
        {
            current = player1Info["wl"];
            opponent = player2Info["wl"];
        }
        else
        {
            current = player2Info["wl"];
            opponent = player1Info["wl"];
        }

        string[] currentScores = current.Split(',');
        string[] opponentScores = opponent.Split(',');
        int currentLength = currentScores.Length;
        int opponentLength = opponentScores.Length;
        if (Convert.ToInt32(player1Info["sc"]) == 0 && Convert.ToInt32(player2Info["sc"]) == 0)
        {
            return false;
        }
        if (currentScores.Length >= 2 && opponentScores.Length >= 2)
        {


            int player1version;
            int.TryParse(player1Info["ver"], out player1version);
            int player2version;
            int.TryParse(player2Info["ver"], out player2version);
            bool gameOver = false;
            if ((player1version > 8 && player2version > 8) || bot)
            {
                if ((currentScores[currentLength - 1] == "-1"
                     && currentScores[currentLength - 2] == "-1")
                    && opponentScores[opponentLength - 1] == "-1")
                {
                    gameOver = true;
                }
            }
            else
            {
                if ((currentScores[currentLength - 1] == "-1"
                     && currentScores[currentLength - 2] == "-1")
                    && opponentScores[opponentLength - 1] == "-1")
                {
                    gameOver = true;
                }
                else if ((opponentScores[opponentLength - 1] == "-1"
                          && opponentScores[opponentLength - 2] == "-1")
                          && currentScores[currentLength - 1] == "-1")
                {
                    gameOver = true;
                }
            }

            if (gameOver)
            {
                if (player1Info["sc"] == player2Info["sc"])
                {
                    gameStatus = 4;
                }
                else if (int.Parse(player1Info["sc"]) > int.Parse(player2Info["sc"]))
                {
                    gameStatus = 1;
                }
                else if (int.Parse(player1Info["sc"]) < int.Parse(player2Info["sc"]))
                {
                    gameStatus = 2;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Draws replacements for swapped tiles; an empty feed or empty result returns the rack
    /// unchanged.
    /// </summary>
    public string GenerateNewLettersForRackAfterSwap(string tempRack, HashSet<string> swappedTiles)
    {
        string newTiles = "";
        newTiles = FillTileRackForSwap(tempRack, swappedTiles);
        if (string.IsNullOrEmpty(newTiles))
        {
            return tempRack;
        }
        return newTiles;
    }

    private string FillTileRackForSwap(string tempRack, HashSet<string> swappedTiles)
    {
        string newTiles = "";
        if (this.alphabet.LettersFeed.Count > 0)
        {
            newTiles = this.alphabet.AllocateRandomLettersAfterSwap(tempRack, swappedTiles, true);
        }
        return newTiles;
    }

    /// <summary>
    /// When some newLetterIds position is empty on the board, rewrites the last turn's words from
    /// word info: player1 made the last move when turnCount is odd, player2 when even. Positions
    /// are row * GridDim + col and step by 1 across or by GridDim down. If the board still lacks
    /// those tiles, new letter ids are recomputed from history and replace the stored ones when
    /// they differ.
    /// </summary>
    public void CheckAndFixGridMatrix()
    {
        if (newLetterIds == null || newLetterIds.Length == 0)
        {
            return;
        }
        if (!DoesGridMatrixContainNewLetterIds())
        {
            //correct grid data from the last turn's word info
            Debug.LogError("Grid is broken : " + Grid);
            var playerInfo = player1Info["wi"].Split(',');
            if (turnCount % 2 == 0)
                playerInfo = player2Info["wi"].Split(',');

            var wordInfo = playerInfo[playerInfo.Length - 1];
            string[] info = wordInfo.Split(':');
            foreach (string s in info)
            {
                if (string.IsNullOrEmpty(s))
                    continue;
                List<string> values = s.Split('$').ToList();
                int index = Convert.ToInt32(values[0]);
                if (index < 0)
                    continue;
                string word = WordListManager.GetWordForIndex(index).ToUpper();
                int loc = Convert.ToInt32(values[1]);
                bool isHorizontal = values[2].Equals("0");
                for (int y = 0; y < word.Length; y++)
                {
                    int tempX = loc / GridDim;
                    int tempY = loc % GridDim;
                    gridMatrix[tempX, tempY] = word[y];
                    if (isHorizontal)
                        loc += 1;
                    else loc += GridDim;
                }
            }
            //reset grid clone
            gridClone = Util.CloneMatrix(gridMatrix);
            EncodeGrid();


            string letterIdsString = "";
            for (int i = 0; i < this.newLetterIds.Length; i++)
            {
                letterIdsString += this.newLetterIds[i].ToString();
                if (i < this.newLetterIds.Length - 1)
                {
                    letterIdsString += "_";
                }
            }
            string gt = "classic";
            if (gridType == GRIDTYPE.MINI_9)
            {
                gt = "mini";
            }
            string oppID = GetOpponentRefId();
            if (bot)
            {
                if (oppID == "%BOT%")
                    oppID = "smart_bot";
                else
                    oppID = "multi_bot";
            }
            Track.TrackCounter("game", GameIdForTracking, "grid_redraw", letterIdsString, gt, turnCount.ToString(), oppID, "", "");
            Debug.LogError("Grid after fix : " + Grid);
            if (!DoesGridMatrixContainNewLetterIds())
            {
                Debug.LogError("Game is still broken after grid fix");
                //Compute newLetterIds from wl and wi
                int[] newComputed = GetNewLetterIdsFromWordsPlayed();
                bool newLetterIdsMatch = true;
                if (newComputed == null)
                {
                    // A failed recomputation (null) is treated as a match, so the stored ids are
                    // kept.
                    newLetterIdsMatch = true;
                }
                else if (newComputed.Length == this.newLetterIds.Length)
                {
                    for (int y = 0; y < this.newLetterIds.Length; y++)
                    {
                        if (this.newLetterIds[y] != newComputed[y])
                        {
                            newLetterIdsMatch = false;
                            break;
                        }
                    }
                }
                else
                {
                    newLetterIdsMatch = false;
                }
                if (newLetterIdsMatch)
                {
                    Track.TrackCounter("debug", GameIdForTracking, "color_last_word_played", letterIdsString, gt, turnCount.ToString(), grid, "", "");
                }
                else
                {
                    Debug.LogError("Setting new letter ids after computation");
                    this.newLetterIds = new int[newComputed.Length];
                    Array.Copy(newComputed, this.newLetterIds, newComputed.Length);
                    string newNewLetterIds = "";
                    for (int i = 0; i < newComputed.Length; i++)
                    {
                        newNewLetterIds += newComputed[i].ToString();
                        if (i < newComputed.Length - 1)
                        {
                            newNewLetterIds += "_";
                        }
                    }
                    Track.TrackCounter("debug", GameIdForTracking, "new_letters_mismatch", letterIdsString, newNewLetterIds, turnCount.ToString(), grid, "", "");
                }


            }
        }
    }
    /// <summary>
    /// Each position becomes row loc / GridDim and column loc % GridDim; a single empty cell fails
    /// the check.
    /// </summary>
    private bool DoesGridMatrixContainNewLetterIds()
    {
        foreach (int loc in this.newLetterIds)
        {
            int tempX = loc / GridDim;
            int tempY = loc % GridDim;
            if (this.GridMatrix[tempX, tempY] == '?')
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Replays turn pairs from both "wi" lists onto an empty grid, stopping before the last turn,
    /// then lays the last turn's words and collects the cells that were still empty as new. The
    /// largest position touched is appended at the end. Any exception returns null.
    /// </summary>
    private int[] GetNewLetterIdsFromWordsPlayed()
    {
        List<string> p1WordInfo = player1Info["wi"].Split(',').ToList();
        List<string> p2WordInfo = player2Info["wi"].Split(',').ToList();
        try
        {
            //grid which will contain tiles till before the newly placed letters
            char[,] tempGrid = new char[GridDim, GridDim];
            int currentTurnNumber;
            // Fills every cell with '?'; currentTurnNumber serves only as a row counter here.
            for (currentTurnNumber = 0; currentTurnNumber < GridDim; currentTurnNumber++)
            {
                for (int i = 0; i < GridDim; i++)
                {
                    tempGrid[currentTurnNumber, i] = '?';
                }
            }
            // The loop stops before the last turn in both cases. With turnCount 4 it lays p1[0],
            // p2[0], p1[1] and breaks, leaving p2[1]; with turnCount 5, p2 has two entries, so it
            // ends after p2[1], leaving p1[2].
            for (currentTurnNumber = 0; currentTurnNumber < p1WordInfo.Count && currentTurnNumber < p2WordInfo.Count; currentTurnNumber++)
            {
                string[] wordInfo = p1WordInfo[currentTurnNumber].Split(':');
                foreach (string s in wordInfo)
                {
                    if (string.IsNullOrEmpty(s))
                        continue;
                    List<string> values = s.Split('$').ToList();
                    int index = Convert.ToInt32(values[0]);
                    if (index < 0)
                        continue;
                    string word = WordListManager.GetWordForIndex(index).ToUpper();
                    if (string.IsNullOrEmpty(word))
                    {
                        word = ComputeWordForWordIdFromGrid(index.ToString(), Player1RefId, true);
                    }
                    int loc = Convert.ToInt32(values[1]);
                    bool isHorizontal = values[2].Equals("0");
                    for (int y = 0; y < word.Length; y++)
                    {
                        int tempX = loc / GridDim;
                        int tempY = loc % GridDim;
                        tempGrid[tempX, tempY] = word[y];
                        if (isHorizontal)
                            loc += 1;
                        else loc += GridDim;
                    }
                }
                if (turnCount % 2 == 0 && currentTurnNumber == (turnCount / 2) - 1)
                    break;
                wordInfo = p2WordInfo[currentTurnNumber].Split(':');
                foreach (string s in wordInfo)
                {
                    if (string.IsNullOrEmpty(s))
                        continue;
                    List<string> values = s.Split('$').ToList();
                    int index = Convert.ToInt32(values[0]);
                    if (index < 0)
                        continue;
                    string word = WordListManager.GetWordForIndex(index).ToUpper();
                    if (string.IsNullOrEmpty(word))
                    {
                        word = ComputeWordForWordIdFromGrid(index.ToString(), Player2RefId, true);
                    }
                    int loc = Convert.ToInt32(values[1]);
                    bool isHorizontal = values[2].Equals("0");
                    for (int y = 0; y < word.Length; y++)
                    {
                        int tempX = loc / GridDim;
                        int tempY = loc % GridDim;
                        tempGrid[tempX, tempY] = word[y];
                        if (isHorizontal)
                            loc += 1;
                        else loc += GridDim;
                    }
                }
            }
            //now find new letter ids
            List<int> newSlotIds = new List<int>();
            int largestPosId = -1;
            var playerInfo = player1Info["wi"].Split(',');
            if (turnCount % 2 == 0)
                playerInfo = player2Info["wi"].Split(',');

            var wordInfo1 = playerInfo[playerInfo.Length - 1];
            string[] info = wordInfo1.Split(':');
            foreach (string s in info)
            {
                if (string.IsNullOrEmpty(s))
                    continue;
                List<string> values = s.Split('$').ToList();
                int index = Convert.ToInt32(values[0]);
                if (index < 0)
                    continue;
                string word = WordListManager.GetWordForIndex(index).ToUpper();
                if (string.IsNullOrEmpty(word))
                {
                    word = ComputeWordForWordIdFromGrid(index.ToString(), Player1RefId, true);
                }
                int loc = Convert.ToInt32(values[1]);
                bool isHorizontal = values[2].Equals("0");
                for (int y = 0; y < word.Length; y++)
                {
                    int tempX = loc / GridDim;
                    int tempY = loc % GridDim;
                    if (tempGrid[tempX, tempY].Equals('?'))
                    {
                        newSlotIds.Add(loc);
                        tempGrid[tempX, tempY] = word[y];
                    }
                    if (largestPosId < loc)
                        largestPosId = loc;
                    if (isHorizontal)
                        loc += 1;
                    else loc += GridDim;
                }
            }
            newSlotIds.Add(largestPosId);
            return newSlotIds.ToArray();
        }
        catch (Exception)
        {
            Debug.LogError("Exception in GetNewLetterIdsFromWordsPlayed");
        }

        return null;
    }

    /// <summary>
    /// Tracks player1's first turn as the bot's first move by parsing the first "wl" entry as one
    /// word id; an entry that doesn't parse, such as several ids joined by ':', logs an exception
    /// instead.
    /// </summary>
    public void FireBotGameFirstMoveTracking()
    {
        string firstTurnWord = player1Info["wl"].Split(',')[0];
        bool parseStatus = false;
        int val;
        parseStatus = int.TryParse(firstTurnWord, out val);
        if (!parseStatus)
            FirebaseCrashlyticsManager.LogException(new Exception("FireBotGameFirstMoveTracking gameId: " + gameId + " _ " + player1Info["wl"]));
        else
        {
            string firstWord = WordListManager.GetWordForIndex(val).ToUpper();
            Track.TrackCounter("move", this.GameIdForTracking, "1", "", firstWord, "", "multi_bot", "", "");
            FireTotalTilesTracking("multi_bot");
        }
    }
    /// <summary>
    /// Counts tiles in play: the bag, then a flat 14 while the bag still has tiles or the actual
    /// rack lengths once it is empty, plus the letters on the encoded board ('*' is not a letter,
    /// so a blank counts once).
    /// </summary>
    public void FireTotalTilesTracking(string trackS)
    {
        string gridSizeTrack = "classic";
        if (gridType == GRIDTYPE.MINI_9)
        {
            gridSizeTrack = "mini";
        }
        int totalRemaining = 0;
        foreach (int x in this.letterBag)
        {
            totalRemaining += x;
        }
        if (totalRemaining > 0)
        {
            totalRemaining += 14;
        }
        else
        {
            totalRemaining += this.rack.Length;
            if (bot)
            {
                totalRemaining += botRack.Length;
            }
            else
            {
                totalRemaining += opponentRack.Length;
            }
        }
        foreach (char x in this.grid)
        {
            if (Char.IsLetter(x))
            {
                totalRemaining++;
            }
        }
        Track.TrackCounter("total_tiles", GameIdForTracking, ComputeMoveId() + "", totalRemaining + "", gridSizeTrack, "", trackS, "", "");
    }

    /// <summary>
    /// The game is over after the pass rule, after turn 10 of the D0 FTUE experiment, or when the
    /// bag is empty and the user's rack is empty. It is also over when the bag is empty, the bot
    /// rack is empty and it is the bot's turn. If the bag is empty but racks remain, it waits for a
    /// move search for this turn. When the finished search found no moves it ends, and if the search
    /// has not run yet it starts one and rechecks in RecheckGameOver. A check made while the search
    /// runs asks for nothing (the bot manager drops the request); the end is checked again after
    /// that search: by RecheckGameOver after the player's search on the board, and by the bot
    /// manager before it plays the bot's move.
    /// </summary>
    public bool CheckForGameOver()
    {
        int[] localLetterBag = letterBag;
        int totalTilesLeft = 0;
        foreach (int i in localLetterBag)
        {
            totalTilesLeft += i;
        }
        // Check whether there are consecutive passes of both users
        if (CheckForConsecutivePasses())
        {
            return true;
        }
        if (isD0FtueGame() && Experiments.D0Ftue == 1 && turnCount == 10)
        {
            return true;
        }
        // A five-round solo game ends once both sides have played the last round.
        if (isSoloPlayGame() && SoloPlayManager.ManagerData.Is5ModeGameplayEnabledForCurrentLevel && turnCount >= 2 * SoloPlayManager.NUMBER_OF_ROUNDS)
        {
            SetGameStatus();
            return true;
        }
        if (totalTilesLeft == 0)
        {
            if (string.IsNullOrEmpty(rack) || (bot && string.IsNullOrEmpty(botRack) && !CheckIfSelfTurn()))
            {
                SetGameStatus();
                return true;
            }
            else
            {
                if (movesComputedForTurn == turnCount && !isBackgroundWorkerRunnning)
                {
                    if (possibleMoves.Count > 0)
                    {
                        return false;
                    }
                    else
                    {
                        SetGameStatus();
                        return true;
                    }
                }
                else
                {
                    // This call passes -1 as the second argument and RecheckGameOver as the
                    // completion callback; the current check still returns false.
                    BotMoveManager.instance.ComputeMovesForGame(this, -1, RecheckGameOver);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Worker-completed callback. If the game is now over, it defers to the bingo popup's close
    /// when that popup is showing, ends the game on the board when this game is open there, or else
    /// finishes it directly.
    /// </summary>
    public void RecheckGameOver(System.Object sender, RunWorkerCompletedEventArgs e)
    {
        if (CheckForGameOver())
        {
            if (PSScreenManager.IsScreenAlive(typeof(BingoPopup)) && GameController.data != null)
            {
                GameController.data.recheckedGame = this;
                BingoPopup.DoOnClose = GameController.data.FinishSavedGame;
            }
            else if (GameController.data != null && GameController.currentGame != null && GameController.currentGame.gameId == gameId)
            {
                GameController.data.GameOver(this);
            }
            else
            {
                FinishGame();
            }
        }
    }

    /// <summary>
    /// Leftover tiles are scored only for a game not already over, with a positive status, and not
    /// ended by passes; a pass ending already got its status from CheckForConsecutivePasses.
    /// </summary>
    public void FinishGame()
    {
        if (!GameOver && GameStatus > 0 && !CheckForConsecutivePasses())
        {
            UpdateRemainingTilesScore();
        }
        resignGame();
    }

    private void UpdateRemainingTilesScore()
    {
        //if old game, don't update final score
        if (Convert.ToInt32(player1Info["ver"]) < 10 || Convert.ToInt32(player2Info["ver"]) < 10)
        {
            return;
        }

        if ((isSoloPlayGame() && SoloPlayManager.ManagerData.Is5ModeGameplayEnabledForCurrentLevel) || (isD0FtueGame() && Experiments.D0Ftue == 1))
        {
            SetGameStatus();
            return;
        }

        int myRemainingTileScore = Util.GetRemainingTileScore(rack);
        int oppRemainingTileScore;

        if (bot)
        {
            oppRemainingTileScore = Util.GetRemainingTileScore(botRack);
        }
        else
        {
            oppRemainingTileScore = Util.GetRemainingTileScore(opponentRack);
        }
        if (player1RefId == UserWrapper.RefId)
        {
            player1Info["sc"] = (Convert.ToInt32(player1Info["sc"]) + oppRemainingTileScore).ToString();
            player2Info["sc"] = (Convert.ToInt32(player2Info["sc"]) + myRemainingTileScore).ToString();
        }
        else
        {
            player2Info["sc"] = (Convert.ToInt32(player2Info["sc"]) + oppRemainingTileScore).ToString();
            player1Info["sc"] = (Convert.ToInt32(player1Info["sc"]) + myRemainingTileScore).ToString();
        }

        SetGameStatus();
    }
    /// <summary>
    /// 4 on equal scores, 1 when player1 leads, 2 when player2 leads; both seat branches produce
    /// the same result.
    /// </summary>
    private void SetGameStatus()
    {
        if (int.Parse(Player1Info["sc"]) == int.Parse(Player2Info["sc"]))
        {
            GameStatus = 4;
        }
        else if (Player1RefId == UserWrapper.SyncId)
        {
            if (int.Parse(Player1Info["sc"]) > int.Parse(Player2Info["sc"]))
            {
                GameStatus = 1;
            }
            else if (int.Parse(Player1Info["sc"]) < int.Parse(Player2Info["sc"]))
            {
                GameStatus = 2;
            }
        }
        else
        {
            if (int.Parse(Player1Info["sc"]) > int.Parse(Player2Info["sc"]))
            {
                GameStatus = 1;
            }
            else if (int.Parse(Player1Info["sc"]) < int.Parse(Player2Info["sc"]))
            {
                GameStatus = 2;
            }
        }
    }

    /// <summary>
    /// In a catch-the-owl solo game still running, each side that caught 5 owls (true asks for the
    /// user, false for the opponent) gains Runtime.SoloSeriesOwlPoints[1].
    /// </summary>
    public void AwardBonusPointsForOwl()
    {
        if (!(isCatchTheOwlGame()) || GameOver) return;
        int bonusScore = Runtime.SoloSeriesOwlPoints[1];

        if (SoloPlayManager.FetchNoOfOwlsCatched(true) == 5)
        {
            if (player1RefId == UserWrapper.SyncId)
            {
                player1Info["sc"] = (Convert.ToInt32(player1Info["sc"]) + bonusScore).ToString();
            }
            else
            {
                player2Info["sc"] = (Convert.ToInt32(player2Info["sc"]) + bonusScore).ToString();
            }
        }

        if (SoloPlayManager.FetchNoOfOwlsCatched(false) == 5)
        {
            if (player1RefId != UserWrapper.SyncId)
            {
                player1Info["sc"] = (Convert.ToInt32(player1Info["sc"]) + bonusScore).ToString();
            }
            else
            {
                player2Info["sc"] = (Convert.ToInt32(player2Info["sc"]) + bonusScore).ToString();
            }
        }
    }

    public int GetTilesLeftCount()
    {
        int tilesLeftCount = 0;
        foreach (int l in letterBag)
        {
            tilesLeftCount += l;
        }
        return tilesLeftCount;
    }

    /// <summary>
    /// User score minus opponent score, an unparsable score counting as 0; positive means the user
    /// leads.
    /// </summary>
    public int CalculateScoreDifference()
    {
        int myScore = 0, opScore = 0;
        if (player1RefId == UserWrapper.SyncId)
        {
            Int32.TryParse(player1Info["sc"], out myScore);
            Int32.TryParse(player2Info["sc"], out opScore);
        }
        else
        {
            Int32.TryParse(player2Info["sc"], out myScore);
            Int32.TryParse(player1Info["sc"], out opScore);

        }
        return (myScore - opScore);
    }

    public int GetVowelCountInRack()
    {
        int vowelCount = 0;
        string r = this.Rack.ToUpper();

        for (int i = 0; i < r.Length; i++)
        {
            char c = r[i];
            if (this.Alphabet.IsVowel(c.ToString()))
            {
                vowelCount++;
            }
        }
        return vowelCount;
    }

    public int GetVowelCountInFeed()
    {
        int vowelCount = 0;
        foreach (string c in this.Alphabet.LettersFeed)
        {
            if (this.Alphabet.IsVowel(c.ToUpper()))
            {
                vowelCount++;
            }
        }
        return vowelCount;

    }

    /// <summary>
    /// Counts feed letters not found in lettersToExclude; each letter is tested as a substring, and
    /// duplicates in the feed each count.
    /// </summary>
    public int GetOtherLettersCountInBag(string lettersToExclude)
    {
        List<string> otherLetters = new List<string>();

        foreach (string c in this.Alphabet.LettersFeed)
        {
            if (!lettersToExclude.Contains(c))
                otherLetters.Add(c);
        }
        return otherLetters.Count;
    }

    /// <summary>
    /// Returns the last turn's word and score from a player's map: the last "wl" entry's last
    /// ':'-separated id and the last "sl" value. Before any turn of an open game it returns ("0",
    /// "0"), and pass or swap codes (-1, -2, -3) are returned as they are. For a word turn with
    /// newLetterIds, it returns that turn's word holding the most new-tile letters; without
    /// newLetterIds the key stays the numeric id.
    /// </summary>
    public KeyValuePair<string, string> GetWordScoreForLastPlayedTurn(Dictionary<string, string> playerMeta)
    {
        KeyValuePair<string, string> s;
        string[] playedWords = playerMeta["wl"].Split(',');
        string[] playerWordIndex = (playedWords[playedWords.Length - 1]).Split(':');
        string lastPlayedWordLatest = playerWordIndex[playerWordIndex.Length - 1];
        string[] playedScores = playerMeta["sl"].Split(',');
        string playedScore = playedScores[playedScores.Length - 1];
        if (!GameOver && TurnCount == 0)
        {
            s = new KeyValuePair<string, string>("0", "0");
            return s;
        }
        if (!string.IsNullOrEmpty(lastPlayedWordLatest))
        {
            switch (lastPlayedWordLatest)
            {
                case "-1":
                case "-2":
                case "-3":
                    break;
                default:
                    int[] newLetterIds = NewLetterIds;
                    if (newLetterIds != null)
                    {
                        Dictionary<int, string> slotTileMap = new Dictionary<int, string>();

                        // The final newLetterIds element is the extra largest-position entry, so
                        // the loop stops before it.
                        for (int i = 0; i < newLetterIds.Length - 1; i++)
                        {
                            int tempX = newLetterIds[i] / GridDim;
                            int tempY = newLetterIds[i] % GridDim;
                            if (!slotTileMap.ContainsKey(newLetterIds[i]))
                            {
                                slotTileMap.Add(newLetterIds[i], GridMatrix[tempX, tempY].ToString());
                            }
                        }

                        List<int> slotMap = new List<int>();
                        for (int index = 0; index < playerWordIndex.Length; index++)
                        {
                            string word = WordListManager.
                            GetWordForIndex(Convert.ToInt32(playerWordIndex[index])).ToUpper();
                            if (string.IsNullOrEmpty(word))
                            {
                                // A word missing from the word list is read off the board through
                                // word info; the seat is chosen by comparing the map's name with
                                // the user's own.
                                string playerRef = string.Empty;
                                if(playerMeta["nm"]== GetSelfInfo()["nm"])
                                {
                                    playerRef = UserWrapper.SyncId;
                                }
                                else
                                {
                                    playerRef = GetOpponentRefId();
                                }
                                word = ComputeWordForWordIdFromGrid(playerWordIndex[index], playerRef, true);
                            }
                            playerWordIndex[index] = word;
                            int v = 0;
                            // Letters are matched by containment, not position: new tiles C, A, T
                            // give "CAT" 3 and "AT" 2, so CAT wins; on a tie the earlier word is
                            // kept.
                            foreach (string t in slotTileMap.Values)
                            {
                                if (playerWordIndex[index].Contains(t))
                                {
                                    v++;
                                }
                            }
                            slotMap.Add(v);
                        }

                        int max = playerWordIndex.Length;
                        int maxIndex = 0;

                        for (int index = 1; index < max; index++)
                        {
                            if (slotMap[maxIndex] < slotMap[index])
                            {
                                maxIndex = index;
                            }
                        }
                        lastPlayedWordLatest = playerWordIndex[maxIndex];
                    }
                    break;
            }
        }

        s = new KeyValuePair<string, string>(lastPlayedWordLatest, playedScore);
        return s;
    }

    /// <summary>
    /// False when the user's last turn was a pass, swap or other negative code, and true for a
    /// word.
    /// </summary>
    public bool IsLastPlayedUserWordValid()
    {
        string lastWordFormed = GetWordScoreForLastPlayedTurn(GetSelfInfo()).Key;
        return IsWordMovePlayed(lastWordFormed);
    }

    public static bool IsWordMovePlayed(string lastWordFormed)
    {
        if (lastWordFormed == "-1" ||
            lastWordFormed == "-2" ||
            lastWordFormed == "-3")
        {
            return false;
        }
        return true;
    }
}
