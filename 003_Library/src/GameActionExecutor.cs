/*
 * Holds an inspector-set list of action sequence assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameActionExecutor : MonoBehaviour
{
    public List<GameActionSequenceScriptableObject> seqList;
}
