/*
 * Serialized asset that pairs a list of words with scores in two arrays.
 */
using UnityEngine;

public class WordStrikeWordListScriptableObject : ScriptableObject
{
    public string[] words;
    public int[] scores;
}
