/*
 * Holds the spell test settings, either from built-in defaults or parsed from a colon-separated
 * runtime string with ten fields in fixed order. Lists inside fields are separated by '$' and
 * split on demand by the properties. The puzzle count per round is capped at a tenth of the puzzle
 * table size.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class SpellTestRuntimeData
{
    [JsonProperty("cn")] private string _campaignNames;
    [JsonProperty("crn")] private string _creativeNames;
    [JsonProperty("nn")] private string _networkNames;
    [JsonProperty("sau")] public bool ShowAllUsers;
    [JsonProperty("gap")] private string _gapValuesString;
    [JsonIgnore] private List<int> _gapValues;
    [JsonProperty("ppr")] private int _puzzlePerRound;
    [JsonProperty("spr")] public int SecondsPerRound;
    [JsonProperty("apu")] public int AutoPopup;
    [JsonProperty("qrs")] private string _questRewardString;
    [JsonProperty("reh")] public int RoundExpiryHours;

    [JsonIgnore]
    public List<string> CampaignNames
    {
        get
        {
            // Splits again on every read, so each read returns a new list; a null or empty string
            // gives an empty list.
            var retVal = new List<string>();
            if (!string.IsNullOrEmpty(_campaignNames))
            {
                var split = _campaignNames.Split('$');
                foreach (var item in split)
                {
                    retVal.Add(item);
                }
            }

            return retVal;
        }
    }

    [JsonIgnore]
    public List<string> CreativeNames
    {
        get
        {
            var retVal = new List<string>();
            if (!string.IsNullOrEmpty(_creativeNames))
            {
                var split = _creativeNames.Split('$');
                foreach (var item in split)
                {
                    retVal.Add(item);
                }
            }

            return retVal;
        }
    }

    [JsonIgnore]
    public List<string> NetworkNames
    {
        get
        {
            var retVal = new List<string>();
            if (!string.IsNullOrEmpty(_networkNames))
            {
                var split = _networkNames.Split('$');
                foreach (var item in split)
                {
                    retVal.Add(item);
                }
            }

            return retVal;
        }
    }

    [JsonIgnore]
    public List<int> GapValues
    {
        get
        {
            // Parsed once and cached; int.Parse throws if an entry is not a number.
            if (_gapValues == null)
            {
                _gapValues = new List<int>();
                var split = _gapValuesString.Split('$');
                foreach (var item in split)
                {
                    _gapValues.Add(int.Parse(item));
                }
            }

            return _gapValues;
        }
    }

    [JsonIgnore]
    public int PuzzlePerRound
    {
        get
        {
            // Clamped on read as well: with 45 puzzles the cap is 45 / 10 = 4, so a stored value
            // of 6 becomes 4.
            if (_puzzlePerRound > SpellTestConstants.puzzles.Length / 10)
            {
                _puzzlePerRound = SpellTestConstants.puzzles.Length / 10;
            }

            return _puzzlePerRound;
        }
    }

    public SpellTestRuntimeData()
    {
        ShowAllUsers = false;
        _gapValuesString = "1$6$6$6$6$12$12$12$12$12";
        _puzzlePerRound = 4;
        _puzzlePerRound = _puzzlePerRound <= MaxPuzzlesPerRound ? _puzzlePerRound : MaxPuzzlesPerRound;
        SecondsPerRound = 40;
        AutoPopup = 3;
        _questRewardString = "20$0$0";
        _campaignNames = "";
        _creativeNames = "";
        _networkNames = "";
        RoundExpiryHours = 36;
    }

    public SpellTestRuntimeData(string runtimeStr)
    {
        // Needs at least ten fields; fewer throws IndexOutOfRangeException, and numeric fields
        // throw if they do not parse.
        var arr = runtimeStr.Split(':');
        // Any '0' anywhere in the field gives false: "1" gives true, "10" gives false.
        ShowAllUsers = !arr[0].Contains("0") ? true : false;
        _gapValuesString = arr[1];
        _puzzlePerRound = int.Parse(arr[2]);
        _puzzlePerRound = _puzzlePerRound <= MaxPuzzlesPerRound ? _puzzlePerRound : MaxPuzzlesPerRound;
        SecondsPerRound = int.Parse(arr[3]);
        AutoPopup = int.Parse(arr[4]);
        _questRewardString = arr[5];
        _campaignNames = arr[6];
        _creativeNames = arr[7];
        _networkNames = arr[8];
        RoundExpiryHours = int.Parse(arr[9]);
    }

    public SpellTestQuestReward GetQuestReward(int questId)
    {
        // With the default "20$0$0", questId 0 parses 20; an out-of-range id or an unparsable
        // entry returns null.
        var rewardsArray = _questRewardString.Split('$');
        if (questId > -1 && questId < rewardsArray.Length)
        {
            try
            {
                return SpellTestQuestReward.GetRewardFromRuntimeInt(int.Parse(rewardsArray[questId]));
            }
            catch (Exception)
            {
                Debug.LogError($"Spell Test: Could not parse quest reward from runtime string");
                return null;
            }
        }

        return null;
    }

    public static int MaxPuzzlesPerRound
    {
        // Integer division: fewer than 10 puzzles gives a cap of 0.
        get => SpellTestConstants.puzzles.Length / 10;
    }
}
