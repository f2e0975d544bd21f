/*
 * Holds the spell test progress that is saved as JSON under short property keys, and restores it
 * from a string. ToString produces the JSON that LoadFromString reads back.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SpellTestManagerData
{
    [JsonProperty("rs")] private bool _runtimesSaved = false;
    [JsonIgnore]
    public bool RuntimesSaved
    {
        get => _runtimesSaved;
        set
        {
            _runtimesSaved = value;
            // Each assignment sets Game.dirtyBit, even when the value is unchanged.
            Game.dirtyBit = true;
        }
    }

    [JsonProperty("tclrwca")]
    public long TurnCountLastRoundWasCompletedAt = 0;

    [JsonProperty("cr")]
    public int CurrentRound = 1;

    [JsonProperty("cp")]
    public int CurrentPuzzle = 1;

    [JsonProperty("aps")]
    public bool AutoPopupSurface = false;

    [JsonProperty("nomtrap")]
    public int NumberOfMovesToResurfaceAutoPopup = 0;

    [JsonProperty("notreic")]
    public int NumberOfTimesRoundExpiredInContinuity = 0;

    [JsonProperty("pbc")]
    public bool PlayButtonClicked = false;
    
    [JsonProperty("crs")]
    public int CurrentRoundStatus = 0;
    
    [JsonProperty("ef")]
    public int enableFlag = -1;
    
    [JsonProperty("strs")]
    public string SpellTestRuntimeString;
    
    /// <summary>
    /// Not serialized; only SpellTestRuntimeString is saved.
    /// </summary>
    [JsonIgnore]
    public SpellTestRuntimeData SpellTestRuntime;

    [JsonProperty("strsa")]
    public long SpellTestRoundStartedAt = 0;

    [JsonProperty("stapoie")]
    public bool SpellTestAutoPopupOnIconEnabled = false;

    /// <summary>
    /// Static, so Json.NET neither saves nor restores it.
    /// </summary>
    public static bool ManagerDataLoaded = false;
    
    public static void LoadFromString(ref SpellTestManagerData spellTestManagerData, string data)
    {
        try
        {
            spellTestManagerData = JsonConvert.DeserializeObject<SpellTestManagerData>(data);
        }
        catch (Exception e)
        {
            // On a parse error only a log is written and the passed-in object is left as it was.
            Debug.LogError($"{e.Message}\n Could not load spell test manager data: {data}");
        }
    }
    
    public override string ToString() => JsonConvert.SerializeObject(this);
}
