/*
 * Saves and restores one solo-play session's progress (day start, level, seed and owl-catching
 * round state) as a flat string dictionary. ToString writes every field under a fixed key, and
 * LoadFromString reads the same keys back; only the first four keys are required, and the rest
 * keep their current values when absent. ResetManagerData restores the defaults. Every property
 * setter and the reset set the shared Game.dirtyBit flag, but LoadFromString writes the fields
 * directly and does not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SoloPlayManagerData
{
    /// <summary>
    /// Static, so it is shared by all instances. LoadFromString sets it to true, and nothing in
    /// this class sets it back to false.
    /// </summary>
    public static bool ManagerDataLoaded = false;
    private int _currentLevel = 0;

    private DateTime _currentDayStartTime;
    private string nextNapOverNotifDate = "";
    private int _randomSeed = 0;
    private bool _catchAllOwls = false;
    /// <summary>
    /// The Move is kept as JSON inside the string dictionary, using PSUtil's inner-JSON stringify
    /// and destringify pair, so it can sit inside the outer dictionary text.
    /// </summary>
    private Move _owlCatchingMove = new Move();
    /// <summary>
    /// The default is -1, and ResetManagerData restores it.
    /// </summary>
    private int _owlPosition = -1;
    private bool _isCatchOwlEnabledForCurrentLevel = false;
    private bool _is5ModeGameplayEnabledForCurrentLevel = false;
    private int _roundNo = 0;
    private bool _botOwlPosCalculated = false;
    private bool _roundInfoPopupSeen = false;
    private string _owlCatchStatus = ":";
    private int _savedExperiment;

    private const string KEY_CATCH_ALL_OWLS = "CatchAllOwls";
    private const string KEY_OWL_CATCHING_MOVE = "OwlCatchingMove";
    private const string KEY_OWL_POSITION = "OwlPosition";
    private const string KEY_IS_CATCH_OWL_ON = "IsCatchTheOwlOn";
    private const string KEY_IS_5_MODE_ON = "Is5ModeOn";
    private const string KEY_ROUND_NO = "RoundNo";

    private const string KEY_BOT_OWL_POS_CALCULATED = "BotOwlPosCalculated";
    private const string KEY_ROUND_INFO_SHOWN = "RoundInfoShown";
    private const string KEY_OWL_CATCH_STATUS = "OwlCatchStatus";
    private const string KEY_SAVED_EXPERIMENT = "SavedExperiment";

    public override string ToString()
    {
        // The keys must match those LoadFromString reads. Booleans become "True" or "False"
        // through string concatenation, and bool.TryParse accepts either case when reading them
        // back.
        Dictionary<string, string> dict = new Dictionary<string, string>
        {
            {"CurrentDayStartTime",_currentDayStartTime.ToString(CultureInfo.CurrentCulture)},
            {"CurrentLevel",_currentLevel+""},
            {"NapOverNotifTimestamp",nextNapOverNotifDate},
            {"RandomSeed",_randomSeed+""},
            {KEY_CATCH_ALL_OWLS,_catchAllOwls+""},
            {KEY_OWL_CATCHING_MOVE,PSUtil.StringifyInnerJson(_owlCatchingMove.GetJsonObj())},
            {KEY_OWL_POSITION,_owlPosition+""},
            {KEY_IS_CATCH_OWL_ON,_isCatchOwlEnabledForCurrentLevel+""},
            {KEY_IS_5_MODE_ON,_is5ModeGameplayEnabledForCurrentLevel+""},
            {KEY_ROUND_NO,_roundNo+""},
            {KEY_BOT_OWL_POS_CALCULATED,_botOwlPosCalculated+""},
            {KEY_ROUND_INFO_SHOWN,_roundInfoPopupSeen+""},
            {KEY_OWL_CATCH_STATUS, _owlCatchStatus},
            {KEY_SAVED_EXPERIMENT,_savedExperiment+""}
        };

        return PSUtil.ConvertAnyDictToString(dict);
    }

    public void LoadFromString(string data){
        // The first four keys are read with the indexer, not ContainsKey. Data missing any of them
        // throws KeyNotFoundException before any field after the failing key is set.
        Dictionary<string,string> dict = PSUtil.ConvertStringToStringDictionary(data);
        // If a TryParse fails, its out argument is still written with the type's default, such as
        // DateTime.MinValue, 0 or false. A malformed value therefore overwrites the field instead
        // of leaving it unchanged.
        DateTime.TryParse(dict["CurrentDayStartTime"], out _currentDayStartTime);
        int.TryParse(dict["CurrentLevel"],out _currentLevel);
        nextNapOverNotifDate = dict["NapOverNotifTimestamp"];
        int.TryParse(dict["RandomSeed"], out _randomSeed);

        // Each remaining key is optional. If a key is absent, the field keeps whatever value this
        // instance already held, not necessarily the reset default.
        if (dict.ContainsKey(KEY_CATCH_ALL_OWLS))
        {
            bool.TryParse(dict[KEY_CATCH_ALL_OWLS],out _catchAllOwls);
        }

        if (dict.ContainsKey(KEY_OWL_CATCHING_MOVE))
        {
            JSONObject jsonOwlMove =
                new JSONObject(PSUtil.DestringifyInnerJsonString(dict[KEY_OWL_CATCHING_MOVE]), -2,false,false);
            _owlCatchingMove = new Move(jsonOwlMove);
        }

        if (dict.ContainsKey(KEY_OWL_POSITION))
        {
            int.TryParse(dict[KEY_OWL_POSITION], out _owlPosition);
        }
        
        if (dict.ContainsKey(KEY_IS_CATCH_OWL_ON))
        {
            bool.TryParse(dict[KEY_IS_CATCH_OWL_ON], out _isCatchOwlEnabledForCurrentLevel);
        }
        
        if (dict.ContainsKey(KEY_IS_5_MODE_ON))
        {
            bool.TryParse(dict[KEY_IS_5_MODE_ON], out _is5ModeGameplayEnabledForCurrentLevel);
        }
        
        if (dict.ContainsKey(KEY_ROUND_NO))
        {
            int.TryParse(dict[KEY_ROUND_NO], out _roundNo);
        }

        if (dict.ContainsKey(KEY_BOT_OWL_POS_CALCULATED))
        {
            bool.TryParse(dict[KEY_BOT_OWL_POS_CALCULATED], out _botOwlPosCalculated);
        }
        
        if (dict.ContainsKey(KEY_ROUND_INFO_SHOWN))
        {
            bool.TryParse(dict[KEY_ROUND_INFO_SHOWN], out _roundInfoPopupSeen);
        }
        
        if (dict.ContainsKey(KEY_OWL_CATCH_STATUS))
        {
            _owlCatchStatus = dict[KEY_OWL_CATCH_STATUS];
        }
        
        if (dict.ContainsKey(KEY_SAVED_EXPERIMENT))
        {
            int.TryParse(dict[KEY_SAVED_EXPERIMENT], out _savedExperiment);
        }
        else
        {
            // A missing experiment key falls back to the same value ResetManagerData uses. This
            // goes through the property, so, unlike the other loads, it also sets Game.dirtyBit.
            SavedExperiment = Experiments.SoloSeriesV2;
        }

        // This is set only after every field is read, so an exception from a missing required key
        // leaves it unchanged.
        ManagerDataLoaded = true;
    }


    public DateTime CurrentDayStartTime
    {
        get => _currentDayStartTime;
        set
        {
            _currentDayStartTime = value;
            Game.dirtyBit = true;
        }
    }

    public void ResetManagerData()
    {
        // The time of day is dropped. For example, a reset at 15:42 stores midnight of that day.
        _currentDayStartTime = DateTime.Now.Date;
        _currentLevel = 0;
        // The int overload excludes the upper bound, so the seed is 0, 1, 2 or 3.
        _randomSeed = UnityEngine.Random.Range(0, 4);
        nextNapOverNotifDate = "";
        _catchAllOwls = false;
        _owlCatchingMove = new Move();
        _owlPosition = -1;
        _isCatchOwlEnabledForCurrentLevel = false;
        _is5ModeGameplayEnabledForCurrentLevel = false;
        _roundNo = 0;
        _botOwlPosCalculated = false;
        _roundInfoPopupSeen = false;
        _owlCatchStatus = ":";
        // The reset sets Game.dirtyBit once at the end instead of going through each property.
        _savedExperiment = Experiments.SoloSeriesV2;
        Game.dirtyBit = true;
    }

    public int CurrentLevel
    {
        get => _currentLevel;
        // This setter and all the ones below only store the value and flag Game.dirtyBit. They do
        // no range or null checks; for example, a negative level or a null Move is accepted as
        // given.
        set
        {
            _currentLevel = value;
            Game.dirtyBit = true;
        }
    }

    public string NextNapOverNotifDate
    {
        get => nextNapOverNotifDate;
        set
        {
            nextNapOverNotifDate = value;
            Game.dirtyBit = true;
        }
    }

    public int RandomSeed
    {
        get => _randomSeed;
        set
        {
            _randomSeed = value;
            Game.dirtyBit = true;
        }
    }
    
    public bool CatchAllOwls
    {
        get => _catchAllOwls;
        set
        {
            _catchAllOwls = value;
            Game.dirtyBit = true;
        }
    }
    
    /// <summary>
    /// The getter returns the stored Move object itself, so changes made through it do not set
    /// Game.dirtyBit; only assigning a Move does.
    /// </summary>
    public Move OwlCatchingMove
    {
        get => _owlCatchingMove;
        set
        {
            _owlCatchingMove = value;
            Game.dirtyBit = true;
        }
    }
    
    public int OwlPosition
    {
        get => _owlPosition;
        set
        {
            _owlPosition = value;
            Game.dirtyBit = true;
        }
    }
    
    public bool IsCatchOwlEnabledForCurrentLevel
    {
        get => _isCatchOwlEnabledForCurrentLevel;
        set
        {
            _isCatchOwlEnabledForCurrentLevel = value;
            Game.dirtyBit = true;
        }
    }
    
    public bool Is5ModeGameplayEnabledForCurrentLevel
    {
        get => _is5ModeGameplayEnabledForCurrentLevel;
        set
        {
            _is5ModeGameplayEnabledForCurrentLevel = value;
            Game.dirtyBit = true;
        }
    }
    
    public int RoundNo
    {
        get => _roundNo;
        set
        {
            _roundNo = value;
            Game.dirtyBit = true;
        }
    }
    
    public bool BotOwlPosCalculated
    {
        get => _botOwlPosCalculated;
        set
        {
            _botOwlPosCalculated = value;
            Game.dirtyBit = true;
        }
    }
    
    public bool RoundInfoPopupSeen
    {
        get => _roundInfoPopupSeen;
        set
        {
            _roundInfoPopupSeen = value;
            Game.dirtyBit = true;
        }
    }
    
    public string OwlCatchStatus
    {
        get => _owlCatchStatus;
        set
        {
            _owlCatchStatus = value;
            Game.dirtyBit = true;
        }
    }
    
    public int SavedExperiment
    {
        get => _savedExperiment;
        set
        {
            _savedExperiment = value;
            Game.dirtyBit = true;
        }
    }
}
