/*
 * Runs named game action sequences on two separate tracks, a main track and a sub-sequence track,
 * and each track holds at most one live GameActionSequence component on the executor object. A
 * request that arrives while its track is busy is queued by name. When the running component
 * reports completion, OnSequenceCompletedInQueue marks the name COMPLETE, raises the game event,
 * destroys the component and starts the next queued name. A status dictionary keyed by name
 * answers the query methods and stops a name that is already IN_PLAY from starting again. Awake
 * publishes the static instance, and Start creates the executor and resets the statuses.
 */
using System.Collections.Generic;
using WellaLor;
using UnityEngine;

public class ActionSequenceManager : MonoBehaviour
{
    
    /// <summary>
    /// Set in Awake, so the most recently awakened manager is the one reached through this field.
    /// </summary>
    public static ActionSequenceManager instance;
    /// <summary>
    /// Object that receives the GameActionSequence components. When it is null at Start, the asset
    /// is loaded and then replaced by an instantiated child of this object.
    /// </summary>
    public GameObject gameActionsExecutor;
    /// <summary>
    /// Component running the current main sequence. Null means the main track is idle, so
    /// ExecuteSequence starts a request at once instead of queueing it.
    /// </summary>
    private GameActionSequence seqComp;
    private GameActionSequence subSeqComp;
    private PopupScreen currentlyShownPopupScreen;
    private TweenedScreen currentlyActiveScreen;
    private GameAction currentlyActiveGameAction;
    /// <summary>
    /// When true, ExecuteSequence drops requests without queueing them. Sub-sequences are not
    /// affected.
    /// </summary>
    private bool _disableSequence = false;
    private const string GAME_ACTIONS_EXECUTOR = "GameActionsExecutor";

    public PopupScreen CurrentlyShownPopupScreen
    {
        get => currentlyShownPopupScreen;
        set => currentlyShownPopupScreen = value;
    }

    public TweenedScreen CurrentlyActiveScreen
    {
        get => currentlyActiveScreen;
        set => currentlyActiveScreen = value;
    }

    public GameAction CurrentlyActiveGameAction
    {
        get => currentlyActiveGameAction;
        set => currentlyActiveGameAction = value;
    }

    public bool DisableSequence
    {
        get => _disableSequence;
        set => _disableSequence = value;
    }

    private GameObject GameActionsExecutorObject
    {
        get
        {
            // The loaded asset is stored in the field only so the caller can instantiate it, and
            // the caller then overwrites the field with the instance.
            if (gameActionsExecutor == null)
            {
                gameActionsExecutor = (GameObject)WarsAssetLoader.LoadAsset(gameActionsExecutor,
                                    AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                                    GAME_ACTIONS_EXECUTOR,
                                    "common");
            }

            return gameActionsExecutor;
        }
    }
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (gameActionsExecutor == null)
        {
            gameActionsExecutor = Instantiate(GameActionsExecutorObject, this.transform);
        }

        // Replacing the dictionary here discards any statuses recorded before Start ran.
        _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();
    }

    /// <summary>
    /// Returns NONE for names that were never started and for names removed by KillCurrentSequence
    /// or KillAllSequences.
    /// </summary>
    public ActionExecutionStatus GetSequenceStatus(string sequenceName)
    {
        if (_actionExecutionStatuses.ContainsKey(sequenceName))
        {
            return _actionExecutionStatuses[sequenceName];
        }
        else
        {
            return ActionExecutionStatus.NONE;
        }
    }

    public bool IsSequenceCompleted(string sequence)
    {
        if (_actionExecutionStatuses.ContainsKey(sequence))
        {
            if (_actionExecutionStatuses[sequence] == ActionExecutionStatus.COMPLETE)
                return true;
        }

        return false;
    }

    public bool IsSequenceInPlay(string sequence)
    {
        if (_actionExecutionStatuses != null)
        {
            if (_actionExecutionStatuses.ContainsKey(sequence))
            {
                if (_actionExecutionStatuses[sequence] == ActionExecutionStatus.IN_PLAY)
                    return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Scans every entry, so a running sequence on either track makes this return true.
    /// </summary>
    public bool IsAnySequenceInPlay() {
        if (_actionExecutionStatuses != null) {
            foreach (KeyValuePair<string, ActionExecutionStatus> keyValuePair in _actionExecutionStatuses) {
                if (keyValuePair.Value == ActionExecutionStatus.IN_PLAY) {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Searches the executor's seqList by name. The loop does not break, so with duplicate names
    /// the last match wins. The result, possibly null, is passed on to Setup.
    /// </summary>
    private GameActionSequenceScriptableObject getGameActionScriptableObject(string inSeqName)
    {
        GameActionSequenceScriptableObject result = null;
        if (gameActionsExecutor == null)
        {
            return result;
        }

        GameActionExecutor gameActionExecutor = gameActionsExecutor.GetComponent<GameActionExecutor>();

        if (gameActionExecutor == null || gameActionExecutor.seqList == null || gameActionExecutor.seqList.Count <= 0)
        {
            return result;
        }

        foreach (var seq in gameActionExecutor.seqList)
        {
            if (seq.sequenceName == inSeqName)
            {
                result = seq;
            }
        }

        return result;
    }
    /// <summary>
    /// Names waiting for the main track. One name is dequeued each time the running main sequence
    /// completes or is killed.
    /// </summary>
    public Queue<string> seqQueue = new Queue<string>();
    public Queue<string> subSeqQueue = new Queue<string>();
    public delegate void Action();
    private Dictionary<string, ActionExecutionStatus> _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();

    public enum ActionExecutionStatus
    {
        NONE,
        COMPLETE,
        IN_PLAY,
        NOT_STARTED
    }

    /// <summary>
    /// Raised only when RaiseSequenceCompleted is called. The queue's own completion path reports
    /// through GameEvents instead.
    /// </summary>
    public event System.Action<string> SequenceCompleted;

    public void RaiseSequenceCompleted(string seqName)
    {
        SequenceCompleted?.Invoke(seqName);
    }
    
    private void ExecuteNextSequenceInQueue(string seqToExecute = "", bool isSubSequence = false)
    {
        if (string.IsNullOrEmpty(seqToExecute))
        {
            Debug.LogError("Trying to execute a empty sequence : Either fix or check the issue.");
        }

        if (isSubSequence == false)
        {
            ExecuteSequence(seqToExecute);
        }
        else
        {
            ExecuteSubSequence(seqToExecute);
        }
    }

    /// <summary>
    /// Subscribed to each running component's SequenceCompleted. The flag selects which track's
    /// component and queue are advanced. If that component is already null, the method returns
    /// before the queue moves.
    /// </summary>
    private void OnSequenceCompletedInQueue(string seqName, bool isSubSequence = false)
    {
        if (_actionExecutionStatuses.ContainsKey(seqName))
        {
            _actionExecutionStatuses[seqName] = ActionExecutionStatus.COMPLETE;
        }
        else
        {
            _actionExecutionStatuses.Add(seqName, ActionExecutionStatus.COMPLETE);
        }

        if (isSubSequence == true)
        {
            GameEvents.RaiseOnSequenceComplete(seqName);
            
            if (subSeqComp == null)
            {
                return;
            }
            subSeqComp.SequenceCompleted -= OnSequenceCompletedInQueue;
            Destroy(subSeqComp);
            // Clearing the field before the next name starts makes ExecuteSubSequence see an idle
            // track and run the name instead of queueing it again.
            subSeqComp = null;
        
            if (subSeqQueue != null && subSeqQueue.Count > 0)
            {
                var nextSeq = subSeqQueue.Dequeue();
                if (string.IsNullOrEmpty(nextSeq) == false)
                {
                    this.ExecuteNextSequenceInQueue(nextSeq,true);
                }
            }
        }
        else
        {
            GameEvents.RaiseOnSequenceComplete(seqName);
            if (seqComp == null)
            {
                return;
            }
            // Unsubscribing before Destroy keeps the destroyed component from calling back into
            // this handler.
            seqComp.SequenceCompleted -= OnSequenceCompletedInQueue;
            Destroy(seqComp);
            seqComp = null;
        
            if (seqQueue != null && seqQueue.Count > 0)
            {
                var nextSeq = seqQueue.Dequeue();
                if (string.IsNullOrEmpty(nextSeq) == false)
                {
                    this.ExecuteNextSequenceInQueue(nextSeq);
                }
            }
        }
    }

    /// <summary>
    /// The argument is assigned straight to DisableSequence, so passing true stops new main
    /// sequences from starting.
    /// </summary>
    public void ToggleSequence(bool enable)
    {
        DisableSequence = enable;
    }
    
    /// <summary>
    /// Clears both queues and all statuses, then destroys both components without unsubscribing and
    /// without raising any completion event.
    /// </summary>
    public void KillAllSequences()
    { 
        seqQueue.Clear();
        subSeqQueue.Clear();
        _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();
        Destroy(seqComp);
        Destroy(subSeqComp);
        seqComp = null;
        subSeqComp = null;
    }

    /// <summary>
    /// Acts only while a main sequence runs. It removes that name's status so it reads NONE, starts
    /// the next queued main name, and then cancels the sub track along with its whole queue.
    /// </summary>
    public void KillCurrentSequence()
    {
        if (seqComp != null)
        {
            if (_actionExecutionStatuses.ContainsKey(seqComp.sequence))
            {
                _actionExecutionStatuses.Remove(seqComp.sequence);
            }
            seqComp.SequenceCompleted -= OnSequenceCompletedInQueue;

            Destroy(seqComp);
            seqComp = null;

            if (seqQueue != null && seqQueue.Count > 0)
            {
                var nextSeq = seqQueue.Dequeue();
                if (string.IsNullOrEmpty(nextSeq) == false)
                {
                    this.ExecuteNextSequenceInQueue(nextSeq);
                }
            }
            
            if (subSeqComp != null)
            {
                Destroy(subSeqComp);
                subSeqComp = null;
                subSeqQueue.Clear();
            }
        }
    }

    /// <summary>
    /// Unlike ExecuteSequence, this ignores DisableSequence, never recreates the executor and does
    /// no requirement check before marking the name IN_PLAY.
    /// </summary>
    public void ExecuteSubSequence(string seqName)
    {
        if (subSeqComp == null)
        {
            var gameActionSeqScriptObj = this.getGameActionScriptableObject(seqName);
            if (this.IsSequenceInPlay(seqName))
            {
                Debug.LogError("ExecuteSequence : Sequence already in play");
                return;
            }

            subSeqComp = gameActionsExecutor.AddComponent<GameActionSequence>();
            subSeqComp.Setup(gameActionSeqScriptObj, seqName);
            subSeqComp.SequenceCompleted += OnSequenceCompletedInQueue;
            _actionExecutionStatuses[seqName] = ActionExecutionStatus.IN_PLAY;
            subSeqComp.ExecuteSequence(true);
        }
        else
        {
            subSeqQueue.Enqueue(seqName);
        }
    }

    public void ExecuteSequence(string seqName)
    {
	    if(this.DisableSequence)
            return;
        if (seqComp == null)
        {
            if (gameActionsExecutor == null)
            {
                gameActionsExecutor = Instantiate(GameActionsExecutorObject, this.transform);
                // A newly created executor also gets a fresh status dictionary, so earlier
                // COMPLETE entries are forgotten.
                _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();
            }

            var gameActionSeqScriptObj = this.getGameActionScriptableObject(seqName);
            if (this.IsSequenceInPlay(seqName))
            {
                Debug.LogError("ExecuteSequence : Sequence already in play");
                return;
            }

            seqComp = gameActionsExecutor.AddComponent<GameActionSequence>();
            seqComp.Setup(gameActionSeqScriptObj, seqName);
            // On a failed requirement the component is discarded, no status is recorded and the
            // queue is not advanced. The next ExecuteSequence call still starts immediately
            // because the track is idle.
            if (!seqComp.CheckIfRequirementMet())
            {
                Destroy(seqComp);
                seqComp = null;
            }
            else
            {
                seqComp.SequenceCompleted += OnSequenceCompletedInQueue;
                _actionExecutionStatuses[seqName] = ActionExecutionStatus.IN_PLAY;
                seqComp.ExecuteSequence(false);
            }
        }
        else
        {
            // Example: while A runs, calling B then C gives the queue [B, C]. When A completes, B
            // starts, and when B completes, C starts. Duplicate names are not filtered.
            seqQueue.Enqueue(seqName);
        }
    }
}
