using UnityEngine;

/// <summary>A list of words (prefixes, explicit words) kept as a bundle asset.</summary>
public class StringListScriptableObject : ScriptableObject
{
    public string[] arr;
}
