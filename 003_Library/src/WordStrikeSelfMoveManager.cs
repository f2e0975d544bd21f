/*
 * Runs self-move generation for one game at a time on a single BackgroundWorker and keeps at most
 * one waiting request in gameToSchedule. ComputeMovesForGame fills that slot, and
 * TriggerMoveCalculationForGames starts the waiting request when the worker is idle. The
 * completion handler chained onto each request calls the trigger again, so a request that arrives
 * while the worker is busy starts once the current run finishes.
 */
using UnityEngine;
using System;
using System.ComponentModel;

public class WordStrikeSelfMoveManager : MonoBehaviour
{
    public static  WordStrikeSelfMoveManager Instance;

    WordStrike           prevBwMpGame = null;
    RunWorkerCompletedEventHandler prevBwCompEvent = null;

    /// <summary>
    /// Only one request can wait here: a later ComputeMovesForGame call for another game replaces
    /// any request still waiting.
    /// </summary>
    public WordStrikeBotMoveManager.BWRequest gameToSchedule = null;
 	private BackgroundWorker       bw;
    void Awake()
    {
        //if instance not set to this instance
        if(Instance == null)
        {
            //Make this instance
            Instance = this;
        }
        //Destroy this
        else if(Instance != this)
        {
            //Game instance remains, all other instances are destroyed
            Destroy(this);
        }
        bw = new BackgroundWorker ();
    }
    
    public void ComputeMovesForGame(WordStrike miniGame,RunWorkerCompletedEventHandler r = null)
    {
        if (CheckIfGameMoveScheduled (miniGame.GameId) || miniGame.AreSelfMovesGenerated ()) {
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 1");
            TriggerMoveCalculationForGames();
            return;
        }
        if (r == null) {
            r = RunSchedulerForCalculatingPossibleMoves;
        } else {
            // When the caller passes a handler, the combined delegate runs the caller's handler
            // first and then the rescheduling one.
            r += RunSchedulerForCalculatingPossibleMoves;
        }
        gameToSchedule = new WordStrikeBotMoveManager.BWRequest(miniGame,7,r);
        TriggerMoveCalculationForGames();
    }
    void RunSchedulerForCalculatingPossibleMoves(object sender, RunWorkerCompletedEventArgs e)
    {
        TriggerMoveCalculationForGames ();
    }

    public void TriggerMoveCalculationForGames(){
        if (gameToSchedule != null && !bw.IsBusy) {
            WordStrikeBotMoveManager.BWRequest task = gameToSchedule;
            // The slot is cleared before starting so that the completion handler, or a later call,
            // does not start the same request a second time.
            gameToSchedule = null;
            TriggerMoveCalculation (task);
        }
    }

    private void TriggerMoveCalculation(WordStrikeBotMoveManager.BWRequest bwr) {
        WordStrike   wordStrike     = bwr.wordStrike;
        RunWorkerCompletedEventHandler    r           = bwr.r;

        if (CheckIfGameMoveScheduled (wordStrike.GameId)) {
            TriggerMoveCalculationForGames ();
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 2");
            return;
        }
        // Handlers from the previous run are removed first. Otherwise the shared worker would also
        // run the previous game's GenerateSelfMoves and fire its old completion handler.
        if (prevBwMpGame != null) {
            bw.DoWork -= prevBwMpGame.GenerateSelfMoves;
            if (prevBwCompEvent != null) {
                bw.RunWorkerCompleted -= prevBwCompEvent;
            }
        }

        bw.DoWork += wordStrike.GenerateSelfMoves;
        bw.RunWorkerCompleted += r;

        prevBwMpGame = wordStrike;
        prevBwCompEvent = r;


        Debug.LogWarning("background worker started for game "+bwr.wordStrike.GameId);
        bw.RunWorkerAsync ();

    }

    bool CheckIfGameMoveScheduled (string gameId)
    {
        if (gameToSchedule != null) {
            if (gameToSchedule.wordStrike.GameId.Equals (gameId)) {
                    return true;
            }
        }
        return false;
    }
}
