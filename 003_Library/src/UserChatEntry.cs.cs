/*
 * Holds a chat entry's reference id and last update time in milliseconds, which defaults to the
 * moment the entry is constructed.
 */
using UnityEngine;

[System.Serializable]
public class UserChatEntry
{
    public string refid;
    public long lastUpdate;

    public UserChatEntry()
    {
        lastUpdate = PSUtil.GetCurrentTimestampInMs();
    }

    public long LastUpdate
    {
        get => lastUpdate;
        set => lastUpdate = value;
    }

    public string Refid
    {
        get => refid;
        set => refid = value;
    }
}
