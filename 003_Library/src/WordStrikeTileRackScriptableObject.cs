/*
 * Serialized asset that pairs word strings with scores in two arrays.
 */
using UnityEngine;

public class WordStrikeTileRackScriptableObject : ScriptableObject
{
    public string[] words;
    public int[] scores;
}
