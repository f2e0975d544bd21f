/*
 * Asset types that hold serialized arrays: words with scores, and a plain int list.
 */
using UnityEngine;

public class DictionaryScriptableObject : ScriptableObject
{
    public string[] words;
    public int[] scores;
}

public class IntListScriptableObject : ScriptableObject
{
    public int[] arr;
}
