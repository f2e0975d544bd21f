/*
 * Serializable data shapes for sequences: a map from name to sequence, where each sequence is an
 * ordered action list, and each action has four string parameters, a requirement and a blocking
 * flag.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameActionSequencesData
{
    public Dictionary<string, GameActionSequenceData> sequences = null;
}

[Serializable]
public class GameActionSequenceData
{
    public List<GameActionData> sequence = null;
    public string requirements = "";

}

[Serializable]
public class GameActionData
{
    public string action = "";
    public string param1 = "";
    public string param2 = "";
    public string param3 = "";
    public string param4 = "";
    public string requirement = "";
    public bool blocking = false;
    
}
