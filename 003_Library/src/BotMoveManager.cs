/*
 * Picks and applies the moves of computer opponents in word games, feeding requests through a
 * single BackgroundWorker one game at a time. ComputeMovesForGame queues a request, and
 * TriggerBotMoveForGames starts the worker; the completion handler RunSchedulerForBotMove puts the
 * computed game into gamesToPerform and starts the next request. CheckAndPerformBotMoves takes one
 * queued game per call and either ends it or hands it to ScheduleBotMove. ScheduleBotMove chooses
 * a Move through GetBotMove and then applies it at once, through PerformBotMove or the game
 * controller, or schedules a local notification that carries the move after a delay from
 * GetBotMoveNotifScheduledTime. Move choice aims the bot's word score at a range derived from the
 * player's recent average word score and the level in solo series games, or from the human's total
 * in other games. UpdateGameWithMove writes a move into the game's grid, rack, letter bag and
 * per-player history strings.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using Newtonsoft.Json.Linq;

public class BotMoveManager : MonoBehaviour
{
    #region MOVE Probability Setting

    /// <summary>
    /// Play threshold on the draw GetMoveType makes with getRandomIntInRange(0,
    /// MOVE_PROBABILITY_TOTAL); only draws above it can turn into a pass or swap.
    /// </summary>
    private const int MOVE_PROBABILITY_PLAY = 95;
    private const int MOVE_PROBABILITY_PASS = 3;
    private const int MOVE_PROBABLITY_SWAP = 6;
    private const int MOVE_PROBABILITY_TOTAL = 101;
    #endregion
    #region AVG_WORD_SCORE experiment settings
    /// <summary>
    /// Bands of the player's average word score from GetAverageWordScore: at or below 10, between
    /// 10 and 15, and 15 or above each select different multipliers that widen the bot's target
    /// score range.
    /// </summary>
    private const int AWS_LOWER_LIMIT = 10;
    private const int AWS_UPPER_LIMIT = 15;
    #endregion
    #region Ftue bot ranges
    /// <summary>
    /// Plain numeric values reused as bounds: 5 and 20 serve as percentages in
    /// BotRubberbandingMove, and 0, 10, 20 and 30 as delay bounds in GetBotMoveNotifScheduledTime.
    /// </summary>
    private const int BOT_RANGE_0 = 0;
    private const int BOT_RANGE_5 = 5;
    private const int BOT_RANGE_10 = 10;
    private const int BOT_RANGE_20 = 20;
    private const int BOT_RANGE_30 = 30;
    #endregion
    private const int NOTIFICATION_SCHEDULE_HOUR_VALUE = 8;
    private const int MAX_LIST_COUNT_FOR_BOT_GAME = 1000;
    /// <summary>
    /// GetMoveType lets a bot pass or swap only once the game's TurnCount exceeds this.
    /// </summary>
    private const int MIN_TURN_COUNT_TO_PLAY_PASS_SWAP = 10;
    /// <summary>
    /// Floor for GetNextSessionTurnCount; it is also returned while fewer than five session counts
    /// are recorded.
    /// </summary>
    private const int MIN_CAP_NEXT_SESSION_TURN_COUNT = 6;
    private const int MAX_CAP_NEXT_SESSION_TURN_COUNT = 50;
    /// <summary>
    /// Set in Awake; other classes reach the manager through this static.
    /// </summary>
    public static BotMoveManager instance = null;
    /// <summary>
    /// FIFO of pending move computations; the front entry goes to the BackgroundWorker next.
    /// </summary>
    public static List<BWRequest> gamesToSchedule = null;
    /// <summary>
    /// Games whose move computation finished and that wait, front first, for
    /// CheckAndPerformBotMoves to play or schedule them.
    /// </summary>
    public static List<MultiPlayerGame> gamesToPerform = null;
    /// <summary>
    /// Shared by every request, so only one move computation runs at a time; its event handlers are
    /// swapped per request in TriggerBotMove.
    /// </summary>
    BackgroundWorker bw;

    private static long _nextSmartBotCheckAt;

    void Awake()
    {
        // Each Awake replaces both static queues with empty lists, dropping any requests held by
        // an earlier instance.
        instance = this;
        bw = new BackgroundWorker();
        gamesToSchedule = new List<BWRequest>();
        gamesToPerform = new List<MultiPlayerGame>();
    }

    public void ComputeMovesForGame(MultiPlayerGame mpGame, int moveCount = MAX_LIST_COUNT_FOR_BOT_GAME, RunWorkerCompletedEventHandler r = null)
    {
        // A request is dropped only when the game is already queued, awaiting play or computing
        // and its moves already match the current turn. If TurnCount has moved on, a duplicate
        // request is still queued so fresh moves get computed. The queue is kicked in either case
        // so a waiting request does not stall.
        if ((CheckIfGameMoveScheduled(mpGame.GameId) || CheckIfGameMoveComputationInProgress(mpGame.GameId) || mpGame.IsBackgroundWorkerRunnning) && mpGame.MovesComputedForTurn == mpGame.TurnCount)
        {
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 1");
            TriggerBotMoveForGames();
            return;
        }

        // Without a caller handler, the result goes straight to gamesToPerform. With one,
        // RunSchedulerForBotMove is chained only for bot games whose last move was the local
        // user's. Other callers get their handler alone, and the game is not queued for a bot
        // move.
        if (r == null)
        {
            r = RunSchedulerForBotMove;
        }
        else if (mpGame.Bot && mpGame.LastPlayedBy == UserWrapper.SyncId)
        { 
            r += RunSchedulerForBotMove;
        }

        // Requests are appended, so games are computed in the order they were requested.
        gamesToSchedule.Add(new BWRequest(mpGame, moveCount, r));
        TriggerBotMoveForGames();
    }

    public void TriggerBotMoveForGames()
    {
        // Requests run one at a time on the single BackgroundWorker. The next one starts only when
        // the worker is idle and the word list is loaded; RunSchedulerForBotMove and the word
        // list's load call back in to continue the queue.
        if (gamesToSchedule.Count > 0 && !bw.IsBusy && WordListManager.DictionaryLoaded)
        {
            // Taken off the front before starting, so CheckIfGameMoveScheduled no longer sees this
            // request while it computes.
            BWRequest nextGame = gamesToSchedule[0];
            gamesToSchedule.RemoveAt(0);
            TriggerBotMove(nextGame);
        }
    }

    /// <summary>
    /// Remember which handlers are attached to bw so the next TriggerBotMove can detach them.
    /// </summary>
    MultiPlayerGame prevBwMpGame = null;
    RunWorkerCompletedEventHandler prevBwCompEvent = null;
    private void TriggerBotMove(BWRequest bwr)
    {
        MultiPlayerGame mpGame = bwr.mp;
        RunWorkerCompletedEventHandler compHandler = bwr.r;
        // Second check, made when the request reaches the front; it also skips games that already
        // have a bot-move notification pending. A skipped request is discarded and the next one is
        // started.
        if ((CheckIfGameMoveScheduled(mpGame.GameId) || LocalNotifHandler.instance.CheckIfGameNotifScheduled(mpGame.GameId) || CheckIfGameMoveComputationInProgress(mpGame.GameId)) && mpGame.MovesComputedForTurn == mpGame.TurnCount)
        {
            TriggerBotMoveForGames();
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 2");
            return;
        }
        // Detach the previous game's handlers; without this, each run would also invoke every
        // earlier game's GenerateBotMoves and completion handler.
        if (prevBwMpGame != null)
        {
            bw.DoWork -= prevBwMpGame.GenerateBotMoves;
            if (prevBwCompEvent != null)
            {
                bw.RunWorkerCompleted -= prevBwCompEvent;
            }
        }

        bw.DoWork += mpGame.GenerateBotMoves;
        bw.RunWorkerCompleted += compHandler;
        prevBwMpGame = mpGame;
        prevBwCompEvent = compHandler;
        Debug.LogWarning("background worker started for game " + bwr.mp.GameId);
        // Runs mpGame.GenerateBotMoves on a worker thread; the attached completion handler fires
        // when it finishes.
        bw.RunWorkerAsync();
    }

    /// <summary>
    /// True while the game sits in gamesToPerform, that is, computed but not yet played or
    /// scheduled.
    /// </summary>
    private bool CheckIfGameMoveComputationInProgress(string gameId)
    {
        foreach (MultiPlayerGame mGame in gamesToPerform)
        {
            if (mGame.GameId == gameId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True while a request for the game still waits in gamesToSchedule; a request already handed
    /// to the worker is not counted.
    /// </summary>
    private bool CheckIfGameMoveScheduled(string gameId)
    {
        foreach (BWRequest bWr in gamesToSchedule)
        {
            if (bWr.mp.GameId == gameId)
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Default completion handler. It casts the worker's Result back to the game, queues it for
    /// CheckAndPerformBotMoves, then starts the next pending computation, which keeps the request
    /// queue moving.
    /// </summary>
    void RunSchedulerForBotMove(object sender, RunWorkerCompletedEventArgs e)
    {
        gamesToPerform.Add((MultiPlayerGame)e.Result);
        Debug.LogWarning("Scheduling/Playing bot move");
        TriggerBotMoveForGames();
    }

    /// <summary>
    /// Handles at most one computed game per call, and none while GameController reports a bot move
    /// still in progress, so the caller has to keep calling it to drain the queue.
    /// </summary>
    public void CheckAndPerformBotMoves()
    {
        if (gamesToPerform.Count == 0 ||
            ((GameController.data != null) && (GameController.data.BotMoveInProgress == true)))
        {
            return;
        }
        MultiPlayerGame currentGame = gamesToPerform[0];
        try
        {
            // A bot game whose turn is not the local user's and that CheckForGameOver reports
            // finished is ended instead of getting another move.
            if (GameController.data != null && GameController.data.CheckForGameOver(currentGame) && currentGame.Bot && !currentGame.CheckIfSelfTurn())
            {
                GameController.data.GameOver(currentGame);
            }
            else
            {
                ScheduleBotMove(currentGame);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        finally
        {
            // Removal sits in finally so the front entry leaves the queue even when ending or
            // scheduling throws, letting the next game be processed.
            gamesToPerform.RemoveAt(0);
        }

    }

    private void ScheduleBotMove(MultiPlayerGame currentGame)
    {
        // A move is made only for bot games where the local user moved last and no bot-move
        // notification is pending; everything else is logged and dropped.
        if (currentGame == null || 
            !currentGame.Bot || currentGame.LastPlayedBy != UserWrapper.SyncId ||
            LocalNotifHandler.instance.CheckIfGameNotifScheduled(currentGame.GameId))
        {
            if (currentGame != null)
                Debug.LogError("normal game shouldnt be coming here" + currentGame.GameId); // return, intentional
            return;
        }

        System.Random random = PSUtil.randomObj;
        Debug.Log("Moves found for bot game: " + currentGame.GameId + ":" + currentGame.PossibleMoves.Count);
        Move m = null;

        string oppRefId = currentGame.GetOpponentRefId();

        // Non-smart bots pick their move now, as does the smart bot when its move is scheduled.
        // Otherwise the smart bot picks in the immediate-play branch below.
        if (oppRefId != "%BOT%" || Game.BotAnimShown > Runtime.BotAnimToShow)
        {
            m = GetBotMove(currentGame);
        }

        // Smart bot while BotAnimShown does not exceed BotAnimToShow: the move is applied now. The
        // game controller plays it when this game is current and Util.CurScreen is 3 or 12;
        // otherwise it is applied directly to the stored game.
        if ((currentGame.GetOpponentRefId() == "%BOT%") && !(Game.BotAnimShown > Runtime.BotAnimToShow))
        {
            //Play move immediately
            m = GetBotMove(currentGame);
            if ((Util.CurScreen == 3 || Util.CurScreen == 12) && GameController.data != null &&
                currentGame.GameId == GameController.data.CurrentGame.GameId)
            {
                GameController.data.PlayBotMove(m);
            }
            else
            {
                PerformBotMove(currentGame.GameId, m);
            }

            // While fewer than SmartBotCooldownMoves smart-bot moves were played before sleep, a
            // reminder notification is scheduled after each immediate move.
            if (Game.SmartBotMovesPlayedBeforeSleep < Runtime.SmartBotCooldownMoves)
            {
                LocalNotification.ScheduleSmartBotReminderNotif();
            }
        }
        else if (currentGame.isSoloPlayGame())
        {
            // Solo series moves are also applied at once. On the open game the controller plays
            // the move, ends the game if CheckForGameOver says so, and clears BotMoveInProgress so
            // CheckAndPerformBotMoves can continue.
            if ((Util.CurScreen == 3 || Util.CurScreen == 12) && GameController.data != null && currentGame.GameId == GameController.data.CurrentGame.GameId)
            {
                GameController.data.PlayBotMove(m);
                if (GameController.data != null && GameController.data.CheckForGameOver(currentGame) && currentGame.Bot)
                {
                    GameController.data.GameOver(currentGame);
                }

                GameController.data.BotMoveInProgress = false;
            }
            else
            {
                PerformBotMove(currentGame.GameId, m);
            }
        }
        else
        {

            // Every other bot answers later through a local notification. Each game keeps one
            // request code: an existing GameRequestCode entry is reused, otherwise the counter
            // value is stored for the game and the counter advances.
            int id = LocalNotifHandler.instance.RequestCodeCounter;
            if (LocalNotifHandler.instance.GameRequestCode.ContainsKey(currentGame.GameId))
            {
                //case when notif scheduling is not updated before restart
                id = System.Convert.ToInt32(LocalNotifHandler.instance.GameRequestCode[currentGame.GameId]);
            }
            else
            {
                LocalNotifHandler.instance.GameRequestCode.Add(currentGame.GameId, "" + id);
                LocalNotifHandler.instance.RequestCodeCounter += 1;
            }
            Dictionary<string, string> oppInfo = currentGame.GetOpponentInfo();
            // Opponent info keys nm and fid supply the name and id used in the notification.
            string oppName = oppInfo["nm"];

            string oppFbId = oppInfo["fid"];

            // The move itself travels in the notification payload, with routing fields added next
            // to it.
            JSONObject j = m.GetJsonObj();
            j.AddField("gameId", currentGame.GameId);
            j.AddField("notifType", "BOT_MOVE_NOTIF");
            j.AddField("title", "WordWars");
            j.AddField("oppName", oppName);
            j.AddField("oppRefId", oppRefId);
            j.AddField("oppFbId", oppFbId);
            j.AddField("message", "Your move with " + oppName);

            TimeSpan ts = GetBotMoveNotifScheduledTime(currentGame);

            // Outside D0 FTUE games the opponent's FbId must have at least 12 characters. Shorter
            // ones go to PSUtil.ThrowException; others lose their first 12 characters before being
            // passed to the notification.
            if (!currentGame.isD0FtueGame())
            {
                if (oppFbId.Length < 12)
                {
                    PSUtil.ThrowException("Exception: FbId received for bot is invalid: " + oppFbId);
                }
                else
                {
                    oppFbId = oppFbId.Substring(12);
                }
            }

            Debug.Log("Setting notif for multiplayer bot " + oppName + " after " + ts.TotalSeconds + " seconds, bot turn no. " + currentGame.TurnCount);
            Debug.Log("BotRubberbanding: Move found for " + oppName + ": " + m.Word + " with score " + m.Score);
            ScheduleBotMoveNotif(id, ts, oppName, oppFbId, j);

            // ManageForfeitNotif receives the same delay, in seconds, as the move notification.
            LocalNotifHandler.instance.ManageForfeitNotif(currentGame, ts.TotalSeconds);
        }

    }

    /// <summary>
    /// Picks a solo series move. On a turn marked for catching the owl it returns the precomputed
    /// OwlCatchingMove, calculating the owl position first if needed. Otherwise the target range
    /// starts from the player's average word score raised to at least 10, is widened by the band
    /// multipliers, then scaled by the level's difficulty multiplier.
    /// </summary>
    public Move GetMoveForSoloSeries(MultiPlayerGame multiPlayerGame)
    {
        if (SoloPlayManager.CheckIfBotWillCatchOwlInThisTurn())
        {
            if (!SoloPlayManager.ManagerData.BotOwlPosCalculated)
            {
                SoloPlayManager.CalculateOwlPosition(multiPlayerGame);
            }

            Move m = SoloPlayManager.ManagerData.OwlCatchingMove;
            return m;
        }



        string moveLogicForLog = "";
        #region Postive Range Moves
        int avgWordScore = 0;

        // The average is used only after five total turns; before that it stays 0, which falls in
        // the lowest band and gives a base of 10.
        if (Game.TotalTurnCount >= 5)
        {
            avgWordScore = GetAverageWordScore();
        }

        int minScore = (avgWordScore <= AWS_LOWER_LIMIT) ? AWS_LOWER_LIMIT : avgWordScore;

        List<float> difficultMutlipliers = Runtime.SoloPlayDifficultyList;

        float soloMinRange = minScore;
        float soloMaxRange = minScore;
        float wordScoreMinMultiply = 1;
        float wordScoreMaxMultiply = 1;

        moveLogicForLog += "avgWordScore" + avgWordScore;

        if (avgWordScore <= AWS_LOWER_LIMIT)
        {
            wordScoreMinMultiply = 0.2f;
            wordScoreMaxMultiply = 0.2f;
        }
        else if (avgWordScore < AWS_UPPER_LIMIT)
        {
            wordScoreMinMultiply = 0.1f;
            wordScoreMaxMultiply = 0.2f;
        }
        else if (avgWordScore >= AWS_UPPER_LIMIT)
        {
            wordScoreMinMultiply = 0;
            wordScoreMaxMultiply = 0.3f;
        }

        moveLogicForLog += ",minMultiply" + wordScoreMinMultiply;
        moveLogicForLog += ",maxMultiply" + wordScoreMaxMultiply;


        // Worked example: average 12 falls in the middle band, so min = (int)(12 * 0.9) = 10 and
        // max = (int)(12 * 1.2) = 14.
        soloMinRange = (int)(soloMinRange * (1 - wordScoreMinMultiply));
        soloMaxRange = (int)(soloMaxRange * (1 + wordScoreMaxMultiply));

        moveLogicForLog += "\nOld range: " + soloMinRange + " to " + soloMaxRange;

        // Both range ends are scaled by Runtime.SoloPlayDifficultyList at index level - 1. With
        // SavedExperiment 1, levels 1 to 10 use indices 0 to 9 and any other level uses index 9;
        // otherwise levels 1 to 4 use indices 0 to 3 and any other level uses index 4. For
        // example, a multiplier of 1.5 turns the range 10 to 14 into 15 to 21.
        if (SoloPlayManager.ManagerData.SavedExperiment == 1)
        {
            switch (SoloPlayManager.ManagerData.CurrentLevel)
            {
                case 1:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[0]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[0]);
                    break;
                case 2:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[1]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[1]);
                    break;
                case 3:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[2]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[2]);
                    break;
                case 4:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[3]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[3]);
                    break;
                case 5:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[4]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[4]);
                    break;
                case 6:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[5]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[5]);
                    break;
                case 7:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[6]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[6]);
                    break;
                case 8:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[7]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[7]);
                    break;
                case 9:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[8]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[8]);
                    break;
                case 10:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[9]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[9]);
                    break;
                default:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[9]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[9]);
                    break;
            }
        }
        else
        {
            switch (SoloPlayManager.ManagerData.CurrentLevel)
            {
                case 1:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[0]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[0]);
                    break;
                case 2:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[1]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[1]);
                    break;
                case 3:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[2]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[2]);
                    break;
                case 4:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[3]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[3]);
                    break;
                default:
                    soloMinRange = (int)(soloMinRange * difficultMutlipliers[4]);
                    soloMaxRange = (int)(soloMaxRange * difficultMutlipliers[4]);
                    break;
            }
        }

        moveLogicForLog += "\nNew range: " + soloMinRange + " to " + soloMaxRange;

        List<Move> suitableMoveRange = new List<Move>();

        // Candidates score at least the min and strictly below the max, and their ScoreDictMap
        // entry for the lower-cased word must be at least 110.
        foreach (Move mx in multiPlayerGame.PossibleMoves)
        {
            int temp = WordListManager.ScoreDictMap[mx.Word.ToLower()];
            if (mx.Score < soloMaxRange && mx.Score >= soloMinRange && temp >= 110) //Did this since there is a problem in dictionary and this is ab easier way
            {
                suitableMoveRange.Add(mx);
            }
        }

        if (suitableMoveRange.Count > 0)
        {
            Move moveRange = ChoseRandomBasedOnUniformScore(suitableMoveRange);
            moveLogicForLog += "\nPlaying: " + moveRange.Word;
            Debug.LogError("Move Logic: " + moveLogicForLog);
            return moveRange;
        }
        #endregion Postive Range Moves
        else
        {
            #region Range + Nearest Move
            // No candidate in range: take the highest score below the min among moves passing the
            // same ScoreDictMap filter. Prepend(0) keeps Max from throwing on an empty sequence;
            // in that case the next step gathers moves scoring exactly 0.
            var closestScore = multiPlayerGame.PossibleMoves
            .Select(mx => new
            {
                mx,
                temp = WordListManager.ScoreDictMap[mx.Word.ToLower()]
            })//Did this since there is a problem in dictionary and this is ab easier way
            .Where(a => !(a.mx.Score >= soloMinRange) && a.temp >= 110)
            .Select(a => a.mx.Score).Prepend(0).Max();

            // This match runs over every possible move, so moves with the closest score are taken
            // even when their ScoreDictMap entry is below 110.
            suitableMoveRange.AddRange(multiPlayerGame.PossibleMoves.
                Where(mx => mx.Score == closestScore));

            if (suitableMoveRange.Count > 0)
            {
                Move moveRange = ChoseRandomMove(suitableMoveRange);
                moveLogicForLog += "\nCouldn't find in range, Playing closest to min range: " + moveRange.Word;
                Debug.LogError("Move Logic: " + moveLogicForLog);
                return moveRange;
            }
            #endregion
            else
            {
                // Last fallback, reached when no move matches closestScore: a score-uniform pick
                // over all moves.
                Move mRandom = ChoseRandomBasedOnUniformScore(multiPlayerGame.PossibleMoves);
                moveLogicForLog += "\nCouldn't find in range, couldn't find in 0 to min range as well, playing random: " + mRandom.Word;
                Debug.LogError("Move Logic: " + moveLogicForLog);
                return mRandom;
            }
        }


    }

    /// <summary>
    /// Picks a non-solo bot's move so that its total lands near the human's total. CheckIfFriendBot
    /// on Player1RefId decides which info holds the bot's score; sc values that fail to parse count
    /// as 0.
    /// </summary>
    private Move BotRubberbandingMove(MultiPlayerGame multiPlayerGame)
    {
        Move selectedMove;
        List<Move> suitableMoveRange = new List<Move>();

        float humanScore = 0;
        int botScore = 0;

        string typOfFriend = FriendsDataManager.TypeOfFriend(multiPlayerGame.Player1RefId);

        if (FriendsDataManager.CheckIfFriendBot(multiPlayerGame.Player1RefId))
        {
            Int32.TryParse(multiPlayerGame.Player1Info["sc"], out botScore);
            float.TryParse(multiPlayerGame.Player2Info["sc"], out humanScore);
        }
        else
        {
            float.TryParse(multiPlayerGame.Player1Info["sc"], out humanScore);
            Int32.TryParse(multiPlayerGame.Player2Info["sc"], out botScore);
        }

        #region Scoring
        float wordScoreMinMultiply = 0;
        float wordScoreMaxMultiply = 0;
        int avgWordScore = 0;

        if (Game.TotalTurnCount >= 5)
        {
            avgWordScore = GetAverageWordScore();
        }
        // Lowest band: from 20% below the human's score up to 5% above in D0 FTUE games under
        // Experiments.D0Ftue 1, or 20% above otherwise. Middle band: 10% below to 20% above. Top
        // band: from the human's score up to 20% above.
        if (avgWordScore <= AWS_LOWER_LIMIT)
        {
            int max = (multiPlayerGame.isD0FtueGame() && Experiments.D0Ftue == 1) ? BOT_RANGE_5 : BOT_RANGE_20;
            wordScoreMinMultiply = 0.2f;
            wordScoreMaxMultiply = max / 100.0f;

        }
        else if (avgWordScore < AWS_UPPER_LIMIT)
        {
            wordScoreMinMultiply = 0.1f;
            wordScoreMaxMultiply = 0.2f;
        }
        else if (avgWordScore >= AWS_UPPER_LIMIT)
        {
            wordScoreMinMultiply = 0;
            wordScoreMaxMultiply = 0.2f;
        }
        #endregion

        //scheduled min and man as per above case
        int moveMinRange = (int)(humanScore * (1 - wordScoreMinMultiply));
        int moveMaxRange = (int)(humanScore * (1 + wordScoreMaxMultiply));

        // The word score the bot needs is the gap between its total and the targets. Example:
        // human 100, bot 80 in the middle band gives targets 90 and 120, so the move should score
        // 10 to 40.
        int minScore = moveMinRange - botScore;
        int maxScore = moveMaxRange - botScore;

        // Bot already ahead: look for moves scoring at least 1 and below the human's lower target,
        // then keep only the lowest scoring of them. Example: human 50, bot 70 in the lowest band
        // gives moveMinRange 40, so moves scoring 1 to 39 qualify and the smallest score wins.
        if (humanScore < botScore)
        {
            minScore = 1;
            maxScore = moveMinRange;

            List<Move> suitablelowmoveRange = new List<Move>();
            foreach (Move mx in multiPlayerGame.PossibleMoves)
            {
                int temp = WordListManager.ScoreDictMap[mx.Word.ToLower()];
                if (mx.Score < maxScore && mx.Score >= minScore && temp >= 110)
                {
                    //Did this since there is a problem in dictionary and this is ab easier way
                    suitablelowmoveRange.Add(mx);
                }
            }

            int minWordScore = GetMinWordScore(suitablelowmoveRange);
            foreach (Move mx in suitablelowmoveRange)
            {
                if (mx.Score == minWordScore)
                {
                    suitableMoveRange.Add(mx);
                }
            }
        }
        else
        {
            // Bot behind or level: moves scoring within the gap, both ends inclusive; this branch
            // requires a ScoreDictMap entry above 110 rather than at or above it.
            foreach (Move mx in multiPlayerGame.PossibleMoves)
            {
                int temp = WordListManager.ScoreDictMap[mx.Word.ToLower()];
                if (mx.Score >= minScore && mx.Score <= maxScore && temp > 110)
                {
                    //Did this since there is a problem in dictionary and this is ab easier way
                    suitableMoveRange.Add(mx);
                }

            }

            // Nothing fits the gap: fall back to the highest-scoring moves at or below the needed
            // minimum, which leaves the bot just short of the target.
            if (suitableMoveRange.Count == 0)
            {
                List<Move> highmoveRange = new List<Move>();
                foreach (Move mx in multiPlayerGame.PossibleMoves)
                {
                    int temp = WordListManager.ScoreDictMap[mx.Word.ToLower()];
                    if (mx.Score <= minScore && temp > 110)
                    {
                        //Did this since there is a problem in dictionary and this is ab easier way
                        highmoveRange.Add(mx);
                    }
                }
                int maxWordScore = GetMaxWordScore(highmoveRange);
                foreach (Move mx in highmoveRange)
                {
                    if (mx.Score == maxWordScore)
                    {
                        suitableMoveRange.Add(mx);
                    }
                }
            }
        }

        // If every filter came up empty, any possible move is picked at random; GetBotMove only
        // gets here when PossibleMoves is not empty.
        if (suitableMoveRange.Count == 0)
        {
            selectedMove = ChoseRandomMove(multiPlayerGame.PossibleMoves);
        }
        else
        {
            selectedMove = ChoseRandomBasedOnUniformScore(suitableMoveRange);
        }
        return selectedMove;
    }

    /// <summary>
    /// Returns the move the bot makes. A move with Word "-1" at (-1, -1) and score 0 is the pass
    /// sentinel and "-2" the swap sentinel; UpdateGameWithMove recognises both. With no computed
    /// moves the bot passes without drawing a move type.
    /// </summary>
    public Move GetBotMove(MultiPlayerGame currentGame)
    {
        Move m;

        if (currentGame.PossibleMoves.Count == 0)
        {
            Debug.LogError("Couldn't find or didn't compute moves. Passing the turn");
            m = new Move();
            m.Score = 0;
            m.X = -1;
            m.Y = -1;
            m.Word = "-1";
        }
        else
        {
            int moveType = GetMoveType(currentGame);
            if (moveType == MoveTypes.PASS)
            {
                m = new Move();
                m.Score = 0;
                m.X = -1;
                m.Y = -1;
                m.Word = "-1";
            }
            else if (moveType == MoveTypes.EXCHANGE)
            {
                m = new Move();
                m.Score = 0;
                m.X = -1;
                m.Y = -1;
                m.Word = "-2";
            }
            else
            {

                // Real plays are chosen by the solo series logic or by rubberbanding against the
                // human's score.
                if (currentGame.isSoloPlayGame())
                {
                    m = GetMoveForSoloSeries(currentGame);
                }
                else
                {
                    m = BotRubberbandingMove(currentGame);
                }
            }
        }

        return m;
    }
    /// <summary>
    /// Both helpers return 0 on an empty list; the callers' follow-up loops then run over that same
    /// empty list and match nothing.
    /// </summary>
    private int GetMinWordScore(List<Move> moveList)
    {
        if (moveList.Count == 0)
        {
            return 0;
        }
        int min = moveList[0].Score;
        foreach (Move m in moveList)
        {
            if (min >= m.Score)
            {
                min = m.Score;
            }
        }
        return min;
    }

    private int GetMaxWordScore(List<Move> moveList)
    {
        if (moveList.Count == 0)
        {
            return 0;
        }
        int max = moveList[0].Score;
        foreach (Move m in moveList)
        {
            if (max <= m.Score)
            {
                max = m.Score;
            }
        }
        return max;
    }

    /// <summary>
    /// Uniform pick by index; System.Random.Next excludes len, so the index is valid as long as the
    /// list is not empty.
    /// </summary>
    private Move ChoseRandomMove(List<Move> moveList)
    {
        System.Random r = PSUtil.randomObj;
        int len = moveList.Count;
        int movPos = r.Next(0, len);
        return moveList[movPos];
    }

    /// <summary>
    /// Draws a target score between the lowest and highest score in the list and returns the move
    /// whose score is nearest to it, the earlier one on ties. The pick is spread over score values
    /// rather than over moves: for scores 4, 5, 5, 5, 20 a target of 13 gives diffs 9, 8, 8, 8, 7
    /// and returns the 20. An empty list yields null.
    /// </summary>
    private Move ChoseRandomBasedOnUniformScore(List<Move> moveList)
    {
        int min = Int32.MaxValue;
        int max = Int32.MinValue;
        foreach (Move m in moveList)
        {
            if (m.Score < min)
            {
                min = m.Score;
            }
            if (m.Score > max)
            {
                max = m.Score;
            }
        }

        int diff = Int32.MaxValue;

        int v = PSUtil.getRandomIntInRange(min, max);

        Move mj = null;

        foreach (Move m in moveList)
        {
            int temp = Math.Abs(m.Score - v);
            if (temp < diff)
            {
                mj = m;
                diff = temp;
            }
        }
        return mj;
    }

    /// <summary>
    /// Applies a move to the game object held by UIController, then tracks it, refreshes the game
    /// list and solo UI, and shows an in-play notification unless FTUE is running or the opponent
    /// is blocked. It then syncs the game to the server. Nothing after the update runs when the
    /// game is missing or already over.
    /// </summary>
    public void PerformBotMove(string gameId, Move m)
    {
        Debug.Log("Performing bot move for game " + gameId);
        MultiPlayerGame currentGame = UIController.instance.GetGameReferenceFromGameId(gameId);
        // The rack is read before UpdateGameWithMove changes it, so tracking records the rack the
        // bot played from.
        string botMove = currentGame != null ? currentGame.BotRack : null;
        string move = UpdateGameWithMove(ref currentGame, m);

        if (currentGame == null || currentGame.GameOver)
        {
            return;
        }

        if (currentGame.isSoloPlayGame() && SoloPlayManager.ManagerData.Is5ModeGameplayEnabledForCurrentLevel)
        {
            SoloPlayManager.ToggleRoundInfoSeenState(false);
        }

        if (currentGame.isCatchTheOwlGame())
        {
            // The owl counts as caught when CatchAllOwls is set or when the cells placed by this
            // move include OwlPosition. Pass and swap leave NewLetterIds null, so only
            // CatchAllOwls can mark them as catching it.
            bool owlCaught = SoloPlayManager.ManagerData.CatchAllOwls || (currentGame.NewLetterIds != null) && currentGame.NewLetterIds.Contains(SoloPlayManager.ManagerData.OwlPosition);
            SoloPlayManager.UpdateOwlCatchStatus(false, owlCaught);
        }


        string oppRefId = currentGame.GetOpponentRefId();
        ProfileData opponentProfileData = ProfileManager.GetProfileData(oppRefId);
        // Multiplier counts this move touched, filled by UpdateGameWithMove and joined for
        // tracking.
        String gs = currentGame.dl + " " + currentGame.tl + " " + currentGame.dw + " " + currentGame.tw;

        // Maps the opponent ref id to a tracking label; any id matching none of the three markers
        // is reported as multi_bot.
        string botType = oppRefId;
        if (oppRefId.Equals("%BOT%"))
        {
            botType = "smart_bot";
        }
        else if (oppRefId.Contains("%SOLOPLAY%"))
        {
            botType = "solo_series";
        }
        else if (oppRefId.Contains("%D0FTUEBOT%"))
        {
            botType = "d0_ftue_bot";
        }
        else
        {
            botType = "multi_bot";
        }

        Track.TrackCounter("move", currentGame.GameIdForTracking, currentGame.ComputeMoveId().ToString(), botMove, move, gs,
            botType, ((opponentProfileData != null) && (opponentProfileData.isOnline())) ? "1" : "0", "");

        currentGame.FireTotalTilesTracking(botType);

        // Only the smart bot's LastPlayed is stamped here.
        if (currentGame.GetOpponentRefId() == "%BOT%")
        {
            currentGame.LastPlayed = PSUtil.GetCurrentTimestamp();
        }

        UIController.instance.UpdateMpGameList(currentGame, false, true);
        SoloPlayManager.RaiseSoloSeriesUpdateUI();
        if (!FTUE.FtueStarted && !Game.BlockedRefids.Contains(currentGame.GetOpponentRefId()))
        {
            Track.TrackCounter("push", "receive", "in_game", "your_turn", "", "text", "", "", "");
            UIController.instance.ShowInPlayNotif(currentGame.GetOpponentRefId(), "moveNotif",
                () => UIController.instance.ContinueGame(currentGame));
        }
        currentGame.syncToServer(true);
    }
    /// <summary>
    /// Writes a move into the game and returns the rack letters spent, with "*" for a joker, or
    /// "pass" or "swap" for the sentinels. It returns an empty string without changes when the game
    /// is null or over.
    /// </summary>
    public string UpdateGameWithMove(ref MultiPlayerGame current, Move m)
    {
        if (current == null || current.GameOver)
        {
            return string.Empty;
        }

        // Multiplier counters are reset so they reflect only this move.
        current.tw = current.tl = current.dw = current.dl = 0;

        string word_id = "", move = "", ai = "";
        if (m.Word != "-1" && m.Word != "-2")
        {
            current.DecodeGrid(true);

            int x = m.X, y = m.Y;
            int i;

            m.Word = m.Word.ToUpper();

            List<int> o;
            o = new List<int>();

            // Walks the word from (X, Y), moving along y when IsAcross and along x otherwise. Only
            // cells holding '?' take a tile from the rack; existing letters are passed over, but
            // their multipliers are still counted.
            for (i = 0; i < m.Word.Length; i++)
            {
                string cur = m.Word[i].ToString();
                Debug.Log(cur);
                if (current.GridMatrix[x, y] == '?')
                {
                    // A needed letter comes from the rack if present; otherwise a joker is spent
                    // and the cell is marked as a joker.
                    if (current.BotRack.Contains(cur))  //bot rack contains the letter
                    {
                        ai += cur;

                        current.BotRack = current.BotRack.Remove(current.BotRack.IndexOf(cur), 1);
                        current.UpdateJokerStatus(x, y, false);
                    }
                    else
                    {
                        if (current.BotRack.Contains("*"))
                        {
                            ai += "*";
                            current.BotRack = current.BotRack.Remove(current.BotRack.IndexOf("*"), 1);
                            current.UpdateJokerStatus(x, y, true);
                        }
                        else
                        {
                            // Neither letter nor joker on the rack: moves are computed again for
                            // this game, and the method returns an empty string before scores,
                            // history and turn count are updated.
                            ComputeMovesForGame(current);
                            return string.Empty;
                        }
                    }
                    current.GridMatrix[x, y] = m.Word[i];

                    // Placed cells are recorded as row-major ids GridDim * x + y.
                    o.Add(current.GridDim * x + y);
                }

                if (current.WORD_FACTORS[x, y] > 1)
                {
                    if (current.WORD_FACTORS[x, y] == 2)
                        current.dw++;
                    else if (current.WORD_FACTORS[x, y] == 3)
                        current.tw++;
                }
                if (current.LETTER_FACTORS[x, y] > 1)
                {
                    if (current.LETTER_FACTORS[x, y] == 2)
                        current.dl++;
                    else if (current.LETTER_FACTORS[x, y] == 3)
                        current.tl++;
                }
                if (m.IsAcross)
                    y++;
                else
                    x++;
            }
            // The score goes to the player who is not the local user, the bot side.
            if (UserWrapper.SyncId == current.Player1RefId)
            {
                int a = m.Score + System.Convert.ToInt32(current.Player2Info["sc"]);
                current.Player2Info["sc"] = a.ToString();
            }
            else
            {
                int b = m.Score + System.Convert.ToInt32(current.Player1Info["sc"]);
                current.Player1Info["sc"] = b.ToString();
            }

            // w is the number of tiles left in the bag across all letters.
            int w = 0;
            foreach (int t in current.LetterBag)
                w += t;

            // Refills the rack to 7 tiles by a draw weighted by each letter's count. z is a
            // position among the w tiles; counts are subtracted slot by slot until z reaches 0 or
            // below, and the letter advances one per slot, so slot 0 is 'A' and any slot past 'Z'
            // becomes '*'. Example: counts A 2, B 0, C 3 give w 5; z = 3 drops to 1 at A, skips B
            // and reaches -2 at C.
            while (current.BotRack.Length < 7 && w > 0)
            {
                System.Random g = PSUtil.randomObj;
                int z = (int)Math.Floor(w * g.NextDouble());
                char letter = 'A';

                for (i = 0; i < current.LetterBag.Length; i++)
                {
                    if (current.LetterBag[i] > 0)
                    {
                        z -= current.LetterBag[i];
                        if (z <= 0) break;
                    }
                    letter += (char)1;
                }
                if (letter > 'Z') letter = '*';
                // A draw that runs past the end of the bag is reported and retried without taking
                // a tile.
                if (i >= current.LetterBag.Length)
                {
                    PSUtil.ThrowException("Index in Letter bag out of range");
                    continue;
                }

                current.LetterBag[i]--;
                current.BotRack += letter;
                w--;
            }

            // No cell was placed, so there is nothing to mark as new.
            if (o == null || o.Count == 0)
            {
                Debug.LogError("Move has been played by bot");
                return string.Empty;
            }
            // The last placed cell id is appended a second time before becoming NewLetterIds.
            int i1 = o[o.Count - 1];
            o.Add(i1);
            current.NewLetterIds = o.ToArray();
            // History entries: word_id comes from the lower-cased word, and move has the form
            // id$startCell$direction, with direction 0 for across and 1 otherwise.
            word_id = WordListManager.GetWordId(m.Word.ToLower()).ToString();
            move = WordListManager.GetWordId(m.Word).ToString();
            move = move + "$" + (m.X * current.GridDim + m.Y) + "$" + (m.IsAcross ? "0" : "1");
        }
        else if (m.Word == "-1")
        {
            // Pass and swap store their sentinel as both word id and move and clear NewLetterIds.
            word_id = m.Word;
            ai = "pass";
            move = m.Word;
            current.NewLetterIds = null;
        }
        else
        {
            word_id = m.Word;
            ai = "swap";
            move = m.Word;
            current.NewLetterIds = null;
        }

        // The move is credited to the non-local player. LastPlayedBy moves to them, the word id
        // and score are appended to their comma-separated wl and sl lists, and move is appended to
        // wi only when that key exists.
        if (UserWrapper.SyncId == current.Player1RefId)
        {
            current.LastPlayedBy = current.Player2RefId;
            if (current.Player2Info["wl"] != "")
            {
                current.Player2Info["wl"] += ",";
                current.Player2Info["sl"] += ",";
            }

            current.Player2Info["wl"] += word_id;
            current.Player2Info["sl"] += m.Score;

            if (current.Player2Info.ContainsKey("wi"))
            {
                if (current.Player2Info["wi"] != "")
                {
                    current.Player2Info["wi"] += ",";
                }

                current.Player2Info["wi"] += move;
            }
        }
        else
        {
            current.LastPlayedBy = current.Player1RefId;
            if (current.Player1Info["wl"] != "")
            {
                current.Player1Info["wl"] += ",";
                current.Player1Info["sl"] += ",";
            }
            current.Player1Info["wl"] += word_id;
            current.Player1Info["sl"] += m.Score;

            if (current.Player1Info.ContainsKey("wi"))
            {
                if (current.Player1Info["wi"] != "")
                {
                    current.Player1Info["wi"] += ",";
                }

                current.Player1Info["wi"] += move;
            }
        }
        // The grid is encoded back and the turn counter advanced last, once all fields reflect the
        // move.
        current.EncodeGrid();
        current.incrementTurnCount();
        return ai;

    }


    /// <summary>
    /// Computes how long the bot waits before its move notification. For the smart bot it is the
    /// time remaining until timeForMove. Other bots draw a delay by the phase of the player's
    /// TotalTurnCount, with Runtime bounds chosen by whether the install is from day 0.
    /// </summary>
    private TimeSpan GetBotMoveNotifScheduledTime(MultiPlayerGame currentGame)
    {
        TimeSpan ts;

        string oppRefId = currentGame.GetOpponentRefId();
        long launchTime = 0;
        long.TryParse(PlayerPrefs.GetString("LAUNCH_TIME"), out launchTime);

        long currentTime = PSUtil.GetCurrentTimestamp();

        bool isFirstSession = true;
        bool isFriendOnline = false;
        bool isRetentionBot = false;

        // First session means less than one day (86400 seconds) since LAUNCH_TIME; a missing or
        // unparsable value reads as 0.
        if (((currentTime - launchTime) / 86400) >= 1)
        {
            isFirstSession = false;
        }

        int newUserFirstNotifMin = 6;

        int recurringBotNotifMin = BOT_RANGE_20;

        int firstBotMovePhaseBound =  Util.GetDaysSinceInstall() == 0 ? Runtime.D0UserV1InitialMoves : Runtime.NewUserV1InitialMoves;
        int firstBotMaxBound = Util.GetDaysSinceInstall() == 0 ? Runtime.D0UserV1FirstTime : Runtime.NewUserV1FirstTime;

        int secondBotMovePhaseBound = Util.GetDaysSinceInstall() == 0 ? Runtime.D0UserV1SecondMoves : Runtime.NewUserV1SecondMoves;
        int secondBotMaxBound = Util.GetDaysSinceInstall() == 0 ? Runtime.D0UserV1SecondTime : Runtime.NewUserV1SecondTime;
       

        if (oppRefId != "%BOT%")
        {
            ProfileData pd = ProfileManager.GetProfileData(oppRefId);
            isFriendOnline = pd.isOnline();
            // Beyond turn 6 of this game and past the second phase, the bot becomes a retention
            // bot once SessionTurnCount passes a threshold set by the experiment. Under other
            // experiment values the threshold is int.MaxValue, so it stays an engagement bot.
            // Retention forces the profile offline and engagement forces it online.
            if (currentGame.TurnCount > 6 && Game.TotalTurnCount > secondBotMovePhaseBound)
            {
                int threshold = int.MaxValue;
                if (Experiments.RetentionBot == (int)RetentionBotType.RetentionFhrt3D)
                {
                    threshold = Runtime.RetentionBotSessionTurnCount;
                }
                else if (Experiments.RetentionBot == (int)RetentionBotType.RetentionFhrt7Dv2)
                {
                    threshold = GetNextSessionTurnCount();
                }
                if (Game.SessionTurnCount > threshold)
                {
                    Debug.Log("Bot " + currentGame.GetOpponentName() + " : retention bot - " + Game.SessionTurnCount);
                    isRetentionBot = true;
                    if (isFriendOnline)
                    {
                        pd.SetForceBotOffline();
                        isFriendOnline = false;
                    }
                }
                else
                {
                    Debug.Log("Bot " + currentGame.GetOpponentName() + " : engagement bot - " + Game.SessionTurnCount);
                    if (!isFriendOnline)
                    {
                        pd.SetForceBotOnline();
                        isFriendOnline = true;
                    }
                }
            }

            int randomOfflineSeconds = 0;
            int randomHours = 0;
            int randomMinutes = 0;

            // Phases one and three draw from newUserFirstNotifMin to the first bound, phase two
            // from 20 to the second bound. Each upper bound is first raised to its minimum, and
            // UnityEngine.Random.Range excludes the maximum unless both ends are equal.
            bool isInFirstThreePhases = true;
            if (Game.TotalTurnCount <= firstBotMovePhaseBound)
            {
                int forMaxBound = firstBotMaxBound;
                if (forMaxBound < newUserFirstNotifMin)
                    forMaxBound = newUserFirstNotifMin;

                //First Phase
                randomMinutes = UnityEngine.Random.Range(newUserFirstNotifMin, forMaxBound);
            }
            else if (Game.TotalTurnCount <= secondBotMovePhaseBound)
            {
                int forMaxBound = secondBotMaxBound;
                if (forMaxBound < recurringBotNotifMin)
                    forMaxBound = recurringBotNotifMin;

                //second phase
                randomMinutes = UnityEngine.Random.Range(recurringBotNotifMin, forMaxBound);
            }
            else if (Requirements.IsMovesConditionForBotResponseLogicRUXSatisfied)
            {
                int forMaxBound = firstBotMaxBound;
                if (forMaxBound < newUserFirstNotifMin)
                    forMaxBound = newUserFirstNotifMin;

                //third phase
                randomMinutes = UnityEngine.Random.Range(newUserFirstNotifMin, forMaxBound);
            }
            else
            {
                isInFirstThreePhases = false;
            }

            // Fourth phase: randomOfflineSeconds comes from (0, 2) when online; in a first session
            // under Control it comes from (2, 7) before turn 10 and (10, 60) after. Under
            // Treatment or RetentionFhrt3D it comes from (3, 10), and otherwise it stays 0. When
            // it is 0, the other value is drawn from 30 rather than 0 up to 60.
            if (!isInFirstThreePhases)
            {
                //fourth phase
                if (isFriendOnline)
                {
                    randomOfflineSeconds = PSUtil.getRandomIntInRange(BOT_RANGE_0, 2);
                }
                else if (isFirstSession && Experiments.RetentionBot== (int)RetentionBotType.Control)
                {
                    if (currentGame.TurnCount < 10)
                    {
                        randomOfflineSeconds = PSUtil.getRandomIntInRange(2, 7);
                    }
                    else
                    {
                        randomOfflineSeconds = PSUtil.getRandomIntInRange(BOT_RANGE_10, 60);
                    }
                }
                else if (Experiments.RetentionBot == (int)RetentionBotType.Treatment || Experiments.RetentionBot == (int)RetentionBotType.RetentionFhrt3D)
                {
                    randomOfflineSeconds = PSUtil.getRandomIntInRange(3, 10);
                }

                int min = 0;
                if (randomOfflineSeconds == 0)
                {
                    min = BOT_RANGE_30;
                }
                randomMinutes = UnityEngine.Random.Range(min, 60);
            }

            // RetentionFhrt3D stretches the delay with each session turn beyond
            // RetentionBotSessionTurnCount, divides by 60 and caps it at 1440. Example: cool down
            // 60, draw 5 and SessionTurnCount two past the threshold give 60 * 5 * 3 / 60 = 15.
            if (isRetentionBot && Experiments.RetentionBot == (int)RetentionBotType.RetentionFhrt3D)
            {
                //It is for cool down time
                randomOfflineSeconds = Runtime.RetentionBotCoolDownTime * randomOfflineSeconds * (Game.SessionTurnCount - Runtime.RetentionBotSessionTurnCount + 1);

                randomOfflineSeconds /= 60;

                if(randomOfflineSeconds > 24 * 60)
                {
                    randomOfflineSeconds = 24 * 60;
                }
            }
            else if (isRetentionBot && Experiments.RetentionBot == (int)RetentionBotType.RetentionFhrt7Dv2)
            {
                // Example: GetNextSessionTurnCount 12 gives a factor of 60; SessionTurnCount 20
                // then gives 8 * 60 = 480, split into 8 and 0.
                int randomSeconds = (Game.SessionTurnCount - GetNextSessionTurnCount()) * GetCoolDownFactor();
                randomOfflineSeconds = randomSeconds / 60;
                randomMinutes = randomSeconds % 60;
            }
            // TimeSpan(hours, minutes, seconds): randomOfflineSeconds fills the minutes slot and
            // randomMinutes the seconds slot, so the 1440 cap above equals 24 hours.
            ts = new TimeSpan(randomHours, randomOfflineSeconds, randomMinutes);
        }
        else
        {
            // Smart bot: the delay is the seconds left until timeForMove, negative if that time
            // has passed.
            ts = new TimeSpan(0, 0, (int)(currentGame.timeForMove - PSUtil.GetCurrentTimestamp()));
        }

        return ts;

    }

    /// <summary>
    /// Predicts how many turns the player takes in a session: the average of SessionTurnCountList
    /// times BotTurnMultiplier, truncated. Fewer than five recorded sessions, or a result below 6,
    /// give 6; results above Runtime.BotNextSessionTurnCount are capped to it. Example: counts 8,
    /// 10, 12, 10, 10 with multiplier 1.5 give 15.
    /// </summary>
    private int GetNextSessionTurnCount()
    {
        int averageNoTurnsPerSession = 0;
        if (Game.SessionTurnCountList.Count > 0)
        {
            averageNoTurnsPerSession = (int)(Game.SessionTurnCountList.Average() * Runtime.BotTurnMultiplier);
        }

        if (averageNoTurnsPerSession < MIN_CAP_NEXT_SESSION_TURN_COUNT ||
            (Game.SessionTurnCountList.Count < 5))
        {
            return MIN_CAP_NEXT_SESSION_TURN_COUNT;
        }

        int maxNoTurnsPerSession = Runtime.BotNextSessionTurnCount;

        if (averageNoTurnsPerSession > maxNoTurnsPerSession)
        {
            return maxNoTurnsPerSession;
        }

        return averageNoTurnsPerSession;

    }

    /// <summary>
    /// Integer division: a next session count of 6 gives 120, and one of 50 gives 14.
    /// </summary>
    private int GetCoolDownFactor()
    {
        //Cool down factor is the number of seconds by which schedule timer will increase by 1 ply
        //This value varies as per the averageNoTurnsPerSession
        //We want to cooldown person for next 12 hours (43,200)
        //number of plays to be observed after cool down = averageNoTurnsPerSession
        //Set of seconds can be (720/averageNoTurnsPerSession) * (increasing ply count due to sessions) (in sec)
        return (12 * 60) / GetNextSessionTurnCount();
    }

    /// <summary>
    /// Sends the notification with the request code, delay, opponent id and the JSON payload as
    /// text; nothing is sent when Util.IsIosTwelveDotFive returns true.
    /// </summary>
    private void ScheduleBotMoveNotif(int id, TimeSpan ts, string oppName, string fbId, JSONObject j)
    {
        if (Util.IsIosTwelveDotFive())
        {
            return;
        }
        LocalNotification.SendNotification(id,
            ts,
            "WordWars",
            "Your move with " + oppName,
            new Color32(255, 255, 255, 255), true, true, true, fbId, j.Print());
    }

    /// <summary>
    /// Decides between pass, swap and play. An empty LetterBag array means pass. With moves
    /// available a play is chosen, unless TurnCount exceeds 10, the first draw exceeds 95, and the
    /// opponent is neither the smart bot nor a solo series bot. In that case a second draw from (0,
    /// 6) gives pass below 3 and swap otherwise. With a non-empty bag but no moves the result stays
    /// NOT_KNOWN.
    /// </summary>
    private int GetMoveType(MultiPlayerGame mpGame = null)
    {
        int move = MoveTypes.NOT_KNOWN;
        int listCount = mpGame.PossibleMoves.Count;
        if (mpGame.LetterBag.Length != 0 && listCount > 0)
        {
            int moveProb = PSUtil.getRandomIntInRange(0, MOVE_PROBABILITY_TOTAL);

            if (mpGame.TurnCount > MIN_TURN_COUNT_TO_PLAY_PASS_SWAP && moveProb > MOVE_PROBABILITY_PLAY && moveProb <= MOVE_PROBABILITY_TOTAL && mpGame.GetOpponentRefId() != "%BOT%" && !mpGame.isSoloPlayGame())
            {
                moveProb = PSUtil.getRandomIntInRange(0, 6);
                if (moveProb >= 0 && moveProb < 3)
                {
                    move = MoveTypes.PASS;
                }
                else
                {
                    move = MoveTypes.EXCHANGE;
                }
            }
            else
            {
                move = MoveTypes.PLAY;
            }
        }
        else if (mpGame.LetterBag.Length == 0)
        {
            move = MoveTypes.PASS;
        }

        return move;
    }

    /// <summary>
    /// Parses Game.LatestMovesPlayedScores, scores separated by "[*]", and returns their sum
    /// divided by 5 in integer math. Example: "12[*]8[*]10[*]15[*]5" gives 50 / 5 = 10. An empty
    /// string or any unparsable part gives 0.
    /// </summary>
    private int GetAverageWordScore()
    {
        var scoreList = Game.LatestMovesPlayedScores;
        if (string.IsNullOrEmpty(scoreList)) return 0;

        try
        {
            int[] parsed = scoreList.Split(new string[] { "[*]" }, StringSplitOptions.None).Select(int.Parse).ToArray();
            int sum = 0;
            for (int i = 0; i < parsed.Length; i++)
            {
                sum += parsed[i];
            }
            return sum / 5;
        }
        catch (Exception e)
        {
            Debug.LogError("error at botmovemanager.averagewordscore is: " + e.Message);
            return 0;
        }
    }

}
