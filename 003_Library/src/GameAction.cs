/*
 * Runs designer-made lists of actions in order. GameActionSequence.Setup copies each action out of
 * a GameActionSequenceScriptableObject with Instantiate, and ExecuteSequence then starts the head
 * of the queue. An action whose requirement fails is dropped, and a non-blocking one is started
 * while the queue moves on at once. A blocking one moves the queue only when its
 * GameActionCompleted event fires. When the queue empties, SequenceCompleted reports the sequence
 * name. Requirements on sequences and actions are 'Type.Method' strings called by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Reflection;
using TMPro;

[System.Serializable]
public class GameActionSequence : MonoBehaviour
{
    public delegate void Action();
    public event System.Action<string, bool> SequenceCompleted;
    /// <summary>
    /// The flag is true only when a sub-sequence run empties its queue.
    /// </summary>
    public void RaiseSequenceCompleted(string seqName, bool isSequenceCompleted = false)
    {
        if (SequenceCompleted != null)
        {
            SequenceCompleted(seqName, isSequenceCompleted);
        }
    }
    public string sequence;
    public List<GameAction> seq;

    public string requirements;

    /// <summary>
    /// Replaces any existing queue. Instantiate gives each action its own copy, so the isExecuting
    /// and isCompleted values set during a run leave the asset unchanged.
    /// </summary>
    public void Setup(GameActionSequenceScriptableObject ssObj, string sequenceName)
    {
        seq = new List<GameAction>();
        sequence = sequenceName;
        requirements = ssObj.requirements;
        foreach (var obj in ssObj.actionsList)
        {
            seq.Add(Instantiate(obj));
        }
    }

    /// <summary>
    /// Unsubscribes and removes the head, then starts the next. A non-blocking head also passes
    /// through here, and its unsubscribe then has no effect.
    /// </summary>
    public void CompletedAGameActionInSeq()
    {
        if (seq == null || seq.Count == 0)
        {
            RaiseSequenceCompleted(sequence);
            return;
        }

        seq[0].GameActionCompleted -= this.CompletedAGameActionInSeq;
        seq.RemoveAt(0);

        ExecuteSequence();
    }

    public void CompletedAGameActionInSubSeq()
    {
        if (seq == null || seq.Count == 0)
        {
            RaiseSequenceCompleted(sequence, true);
            return;
        }

        seq[0].GameActionCompleted -= this.CompletedAGameActionInSubSeq;
        seq.RemoveAt(0);

        ExecuteSequence(true);
    }

    /// <summary>
    /// Expects 'TypeName.MethodName' naming a public static parameterless method that returns bool,
    /// e.g. 'Game.IsReady'. Only the first two dot-separated parts are used. Any lookup or invoke
    /// failure, including a type Type.GetType cannot find, is logged and yields false.
    /// </summary>
    public bool CheckIfRequirementMet()
    {
        if (String.IsNullOrEmpty(requirements))
        {
            return true;
        }

        bool result = false;
		try
		{
            var funcNameList = requirements.Split('.');
            Type type = Type.GetType(funcNameList[0]);
            MethodInfo method = type.GetMethod(funcNameList[1], BindingFlags.Static | BindingFlags.Public);
            result = (bool)method.Invoke(null, null);
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception in GameActionSequence: " + ex.Message + ex.StackTrace);
		}
        
        return result;
    }

    /// <summary>
    /// An empty queue goes through the completion handler, which raises SequenceCompleted. A head
    /// that is already executing is left alone, so a repeated call does not start it twice.
    /// </summary>
    public void ExecuteSequence(bool isSubSequence = false)
    {
        if (seq == null || seq.Count == 0)
	{
            if(!isSubSequence)
            {
                CompletedAGameActionInSeq();
            }
	    else
	    {
	        CompletedAGameActionInSubSeq();
	    }
	 return;
	}

        if (!seq[0].isExecuting)
        {
            if (seq[0].CheckIfRequirementMet())
            {
                if (seq[0].blocking)
                {
                    if(isSubSequence)
                    {
                    	seq[0].GameActionCompleted += this.CompletedAGameActionInSubSeq;
                    }
                    else
                    {
                        seq[0].GameActionCompleted += this.CompletedAGameActionInSeq;
                    }
                }

                // Keeps the started action. StartCoroutine runs the enumerator up to its first
                // yield at once, and the default enumerator completes there, so by the time
                // blocking is checked, a blocking head may already be removed and seq[0] may be
                // the next action.
                GameAction current = seq[0];
                seq[0].StartGameAction(isSubSequence);
                StartCoroutine(seq[0].GameActionLogicEnumerator());

                // Advance at once for a non-blocking action. A blocking action that finished
                // synchronously has already advanced the queue through its own completion event.
                if (!current.blocking)
                {
                    if(!isSubSequence)
                    {
                        CompletedAGameActionInSeq();
                    }
                    else
                    {
                        CompletedAGameActionInSubSeq();
                    }
                }
            }
	    else
	    {
		// The requirement was not met, so the action is skipped and the queue moves on.
		if(!isSubSequence)
		{
		    CompletedAGameActionInSeq();
		}
		else
		{
		    CompletedAGameActionInSubSeq();
		}
	    }
        }
    }
}

[System.Serializable]
public class GameActionSequenceScriptableObject : ScriptableObject
{
    public string sequenceName = "";
	public string requirements = "";
    [SerializeField]
    public List<GameAction> actionsList = new List<GameAction>();
}

[System.Serializable]
public class GameAction : ScriptableObject
{
    public delegate void Action();

    /// <summary>
    /// The sequence subscribes only for blocking actions, so raising this on a non-blocking one
    /// does not advance the queue.
    /// </summary>
    public event Action GameActionCompleted;
    public void RaiseGameActionCompleted()
    {
        if (GameActionCompleted != null)
            GameActionCompleted();
    }

    public bool IsPartOfSubSequence = false;
    public bool isCompleted = false;
    public bool blocking = false;
    public bool isExecuting = false;
    public string param1 = "";
    public string param2 = "";
    public string param3 = "";
    public string param4 = "";
    public string requirement = "";

    /// <summary>
    /// Overrides should call the base so isExecuting is set, which keeps ExecuteSequence from
    /// starting the action twice.
    /// </summary>
    public virtual void StartGameAction(bool isPartOfSubSequence = false)
    {
        isExecuting = true;
        IsPartOfSubSequence = isPartOfSubSequence;
    }

    public void OnGameActionCompleted()
    {
        isExecuting = false;
        RaiseGameActionCompleted();
    }

    public virtual void GameActionLogic()
    {   
    }

    /// <summary>
    /// The same 'Type.Method' reflection lookup as the sequence's check, applied to this action's
    /// own requirement string.
    /// </summary>
    public bool CheckIfRequirementMet()
    {
        if (String.IsNullOrEmpty(requirement))
        {
            return true;
        }

        bool result = false;
        try
        {
            var funcNameList = requirement.Split('.');
            Type type = Type.GetType(funcNameList[0]);
            MethodInfo method = type.GetMethod(funcNameList[1], BindingFlags.Static | BindingFlags.Public);
            result = (bool)method.Invoke(null, null);
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception in GameAction: " + ex.Message + ex.StackTrace);
        }
        return result;
    }

    /// <summary>
    /// Runs the logic and signals completion before the first yield, so under StartCoroutine the
    /// whole action finishes synchronously. An override that waits across frames must call
    /// OnGameActionCompleted when done, or a blocking action never advances its sequence.
    /// </summary>
    public virtual IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }
}

public static class GameActionHelper
{
    /// <summary>
    /// Lists every type in this assembly that derives from GameAction directly or indirectly,
    /// excluding GameAction itself; types in other assemblies are not found.
    /// </summary>
    public static Type[] GetGameActionTypes()
    {
        Type[] types = Assembly.GetExecutingAssembly().GetTypes();

        Type[] derivedTypes = types.Cast<Type>().Where(type => type.IsSubclassOf(typeof(GameAction))).ToArray();

        return derivedTypes;
    }
}
