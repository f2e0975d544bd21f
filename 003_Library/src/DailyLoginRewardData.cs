/*
 * Holds one day's reward entry (whether it has been claimed, its reward type and its amount) and
 * converts it to and from a flat key:value;key:value string. Every property setter raises the
 * session dirty flag so a change gets saved. The constructor and SetFromString write the backing
 * fields directly and leave that flag alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyLoginRewardData
{
    private const string KEY_CLAIM_STATUS = "ClaimStatus";
    private const string KEY_TYPE = "Type";
    private const string KEY_REWARD_COUNT = "RewardCount";

    private bool _claimStatus;
    public bool ClaimStatus {
        get { return this._claimStatus; }
        set {
            this._claimStatus = value;
            LocalSessionDataManager.dirtyBit = true;
        }
    }
    private DailyLoginRewardType _type;
    public DailyLoginRewardType Type
    {
        get { return this._type; }
        set
        {
            this._type = value;
            LocalSessionDataManager.dirtyBit = true;
        }
    }

    private int _rewardCount;
    public int RewardCount
    {
        get { return this._rewardCount; }
        set
        {
            this._rewardCount = value;
            LocalSessionDataManager.dirtyBit = true;
        }
    }

    public DailyLoginRewardData(bool claimStatus, DailyLoginRewardType type, int rewardCount)
    {
        this._claimStatus = claimStatus;
        this._type = type;
        this._rewardCount = rewardCount;
    }

    public override string ToString()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(KEY_CLAIM_STATUS, this.ClaimStatus.ToString());
        dict.Add(KEY_TYPE, this.Type.ToString());
        dict.Add(KEY_REWARD_COUNT, this.RewardCount.ToString());
        // Pairs are joined with ':' and separated by ';'. That is why the manager wraps whole
        // entries with the longer '[:]' and '[*]' separators when it saves the table.
        return PSUtil.ConvertAnyDictToString(dict, ":", ";");
    }

    public void SetFromString(string data)
    {
        // All three keys must be present or the dictionary indexer throws. A value that fails to
        // parse leaves its field at the default: false, the enum's zero value, or 0.
        Dictionary<string, string> dict = PSUtil.ConvertStringToStringDictionary(data, ":", ";");
        bool.TryParse(dict[KEY_CLAIM_STATUS], out this._claimStatus);
        System.Enum.TryParse(dict[KEY_TYPE], out this._type);
        int.TryParse(dict[KEY_REWARD_COUNT], out this._rewardCount);
    }
}
