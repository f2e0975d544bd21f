/*
 * Runs bot move generation for WordStrike games on one BackgroundWorker. At most one request waits
 * in gameToSchedule, and a newer request replaces it. ComputeMovesForGame skips games that are
 * already waiting, already held in gameToPerform, or already have moves. TriggerBotMove swaps the
 * worker's DoWork and completion handlers to the new game. The default completion handler stores
 * the result in gameToPerform and starts the waiting request, which keeps requests moving one at a
 * time.
 */
using System.ComponentModel;
using UnityEngine;

public class
    WordStrikeBotMoveManager :
        MonoBehaviour // we can add this script to an empty gameobject.. or we can create a singleton.. Singleton will take precedence
{
    public static WordStrikeBotMoveManager instance;

    /// <summary>
    /// We need to have a single thread work and a latest match pool to compute moves for..
    /// </summary>
    public BWRequest gameToSchedule = null;

    public WordStrike gameToPerform = null;
    private WordStrike prevBwMpGame = null;
    private RunWorkerCompletedEventHandler prevBwCompEvent = null;

    private BackgroundWorker bw;

    private void Awake()
    {
        instance = this;
        bw = new BackgroundWorker();
    }

    /// <summary>
    /// Runs on the calling thread, outside the worker and the queue.
    /// </summary>
    public void CheckAndPerformBotMovesDirectly(WordStrike game)
    {
        if (game != null)
        {
            var move = game.GetMoveToPlay(); // this should call move computation internally
        }
    }

    public void ComputeMovesDirectly(WordStrike game)
    {
        if (game != null)
        {
            // Generates moves synchronously with a fixed limit of 7, without using the worker.
            game.GeneratePossibleMoves(7);
        }
    }

    public void ComputeMovesForGame(WordStrike wordStrike, int limit = 7,
        RunWorkerCompletedEventHandler r = null)
    {
        // Even when skipped, it still tries to start any request that is already waiting.
        if ((CheckIfGameMoveScheduled(wordStrike.GameId) || CheckIfGameMoveComputationInProgress(wordStrike.GameId)) ||
            wordStrike.AreMovesGenerated())
        {
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 1");
            TriggerBotMoveForGame();
            return;
        }

        if (r == null)
        {
            r = RunSchedulerForBotMove;
        }

        // Replaces any waiting request for another game.
        gameToSchedule = new BWRequest(wordStrike, limit, r);

        //move to next
        TriggerBotMoveForGame();
    }

    private void RunSchedulerForBotMove(object sender, RunWorkerCompletedEventArgs e)
    {
        // The result is whatever GenerateBotMoves put into the worker's Result, cast to
        // WordStrike.
        gameToPerform = (WordStrike) e.Result;
        Debug.LogWarning("Scheduling/Playing bot move");
        TriggerBotMoveForGame();
    }

    private void TriggerBotMove(BWRequest bwr)
    {
        WordStrike wordStrike = bwr.wordStrike;
        RunWorkerCompletedEventHandler r = bwr.r;
        if (CheckIfGameMoveScheduled(wordStrike.GameId) || CheckIfGameMoveComputationInProgress(wordStrike.GameId))
        {
            TriggerBotMoveForGame();
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 2");
            return;
        }

        // BackgroundWorker events accumulate. Without removing the previous handlers, each run
        // would also invoke every earlier game's GenerateBotMoves and completion handler.
        if (prevBwMpGame != null)
        {
            bw.DoWork -= prevBwMpGame.GenerateBotMoves;
            if (prevBwCompEvent != null)
            {
                bw.RunWorkerCompleted -= prevBwCompEvent;
            }
        }

        bw.DoWork += wordStrike.GenerateBotMoves;
        bw.RunWorkerCompleted += r;

        prevBwMpGame = wordStrike;
        prevBwCompEvent = r;

        Debug.LogWarning("background worker started for game " + bwr.wordStrike.GameId);
        bw.RunWorkerAsync();
    }

    public void TriggerBotMoveForGame()
    {
        if (gameToSchedule != null && !bw.IsBusy)
        {
            // The field is cleared before the call; otherwise TriggerBotMove's scheduled check
            // would match this same request and bounce it.
            var tmp = gameToSchedule;
            gameToSchedule = null;
            TriggerBotMove(tmp);
        }
    }

    public void ResetGameToPerform()
    {
        gameToPerform = null;
    }

    /// <summary>
    /// Returns true when gameToPerform already holds this game, until ResetGameToPerform clears it.
    /// </summary>
    private bool CheckIfGameMoveComputationInProgress(string gameId)
    {
        if (gameToPerform != null && gameToPerform.GameId == gameId)
        {
            return true;
        }

        return false;
    }

    private bool CheckIfGameMoveScheduled(string gameId)
    {
        if (gameToSchedule != null && gameToSchedule.wordStrike.GameId == gameId)
        {
            return true;
        }

        return false;
    }

    public class BWRequest
    {
        public WordStrike wordStrike;
        public RunWorkerCompletedEventHandler r;
        public int limit = 7;

        public BWRequest(WordStrike wordStrike, int limit, RunWorkerCompletedEventHandler r)
        {
            this.wordStrike = wordStrike;
            this.r = r;
            this.limit = limit;
        }
    }
}
