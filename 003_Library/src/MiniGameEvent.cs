/*
 * Holds one event definition built from a config row, with numeric fields narrowed to int and the
 * mini-game name turned into a MiniGameType value. IsLive and IsEnded compare its time window with
 * the server time, and CanShowEvent also checks the app build, the total turn count and whether
 * the user is a payer.
 */
using System;
using UnityEngine;

public class MiniGameEvent
{
    private int eventId;
    private int miniGameId;
    private long startTs;
    private long endTs;
    private int playersCount;
    private int botPercentage;
    private int minBuildVersion;
    private string payer;
    private int minTurnCount;

    public MiniGameEvent(long eId, string mg, long start, long end, long pCount
        , long botPerc, long minVersion, string payerVal
        , long minTc)
    {
        eventId = (int)eId;
        // Enum.Parse throws on an unknown name, which makes the config parser skip that row.
        miniGameId = (int)Enum.Parse(typeof(MiniGameType), mg);
        startTs = start;
        endTs = end;
        playersCount = (int)pCount;
        botPercentage = (int)botPerc;
        minBuildVersion = (int)minVersion;
        minTurnCount = (int)minTc;
        payer = payerVal;
    }

    public int EventId => eventId;

    public int MiniGameId => miniGameId;

    public long StartTs => startTs;

    public long EndTs => endTs;

    public int PlayersCount => playersCount;

    public int BotPercentage => botPercentage;

    public bool IsLive()
    {
        // Both ends are inclusive, so at exactly endTs the event is live and not yet ended.
        if (startTs <= Game.ServerTime && Game.ServerTime <= endTs)
        {
            return true;
        }
        return false;
    }

    public bool IsEnded()
    {
        if (endTs < Game.ServerTime)
        {
            return true;
        }

        return false;
    }

    public bool CanShowEvent()
    {
        int intVersion = 0;
        // Uses the second dot-separated part of the app version, e.g. "2.57.1" gives 57; text that
        // does not parse becomes 0.
        Int32.TryParse(Application.version.Split('.')[1], out intVersion);
        if (intVersion < minBuildVersion)
        {
            return false;
        }
        else if (Game.TotalTurnCount < minTurnCount)
        {
            return false;
        }
        // A payer value of "payer" shows only to payers and "non_payer" only to non-payers; any
        // other value shows to everyone.
        if ((payer == "payer" && !Game.IsPayer) || (payer == "non_payer" && Game.IsPayer))
        {
            return false;
        }
        return true;
    }
}
