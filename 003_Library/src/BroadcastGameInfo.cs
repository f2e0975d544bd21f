/*
 * Holds one broadcast game entry read from a JSON object and writes it back out in two forms. Both
 * constructors read the same short keys. When the entry's "pid" matches the current user's sync id
 * and "cc" is above zero, they cancel the local notification scheduled under "BROADCAST_BOT_MOVE".
 * GetBroadcastGameInfo keeps numbers and the bot flag as JSON numbers and a bool.
 * GetBroadcastGameInfoForServer turns each of them into a string. CompareToIncreasing orders
 * entries by their "cc" count.
 */
using UnityEngine;

public class BroadcastGameInfo
{
    private string gameId;
    private string playerId;
    private string name;
    private string fbId;
    private int profilePicId;
    private int averageWordScore;
    private int winRatio;
    private long startTime;
    private string wordPlayed;
    private int wordScore;
    private string userInfoText;
    private int globalCreatedCount;
    /// <summary>
    /// Starts false. It is the only field with a setter, so it is the only value that can change
    /// after construction.
    /// </summary>
    private bool botGame = false;

    public int GlobalCreatedCount
    {
        get
        {
            return globalCreatedCount;
        }
    }

    public string GameId
    {
        get
        {
            return gameId;
        }
    }

    public string PlayerId
    {
        get
        {
            return playerId;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public string FbId
    {
        get
        {
            return fbId;
        }
    }

    public int ProfilePicId
    {
        get
        {
            return profilePicId;
        }
    }

    public int AverageWordScore
    {
        get
        {
            return averageWordScore;
        }
    }

    public int WinRatio
    {
        get
        {
            return winRatio;
        }
    }

    public long StartTime
    {
        get
        {
            return startTime;
        }
    }

    public string WordPlayed
    {
        get
        {
            return wordPlayed;
        }
    }

    public int WordScore
    {
        get
        {
            return wordScore;
        }
    }

    public string UserInfoText
    {
        get
        {
            return userInfoText;
        }
    }

    public bool BotGame
    {
        get { return botGame; }
        set { botGame = value; }
    }

    /// <summary>
    /// Every key except the bot flag is read with GetField and no HasField check, so the incoming
    /// object is expected to carry all twelve.
    /// </summary>
    public BroadcastGameInfo(JSONObject j)
    {
        gameId = j.GetField("id").str;
        playerId = j.GetField("pid").str;
        name = j.GetField("pname").str;
        fbId = j.GetField("pfbid").str;
        // The ".i" value is a long and is narrowed to int with an unchecked cast. Only "st" keeps
        // the full long, because startTime is a long.
        profilePicId = (int)j.GetField("ppid").i;
        averageWordScore = (int)j.GetField("aws").i;
        winRatio = (int)j.GetField("wr").i;
        startTime = j.GetField("st").i;
        wordPlayed = j.GetField("wp").str;
        wordScore = (int)j.GetField("ws").i;
        userInfoText = j.GetField("ut").str;
        globalCreatedCount = (int)j.GetField("cc").i;

        
        // Both conditions must hold. An entry of the current user with cc 0 leaves the
        // notification scheduled, and so does any entry of another player.
        if (UserWrapper.SyncId == playerId && globalCreatedCount > 0)
        {
           LocalNotifHandler.instance.CancelScheduledMove("BROADCAST_BOT_MOVE");
        }

        // "bot" is optional and defaults to false; the saved form writes it as "bg".
        if (j.HasField("bot"))
        {
            botGame = j.GetField("bot").b;
        }
        else if (j.HasField("bg"))
        {
            botGame = j.GetField("bg").b;
        }
        else
        {
            botGame = false;
        }
    }

    /// <summary>
    /// Reads the same keys, applies the same cancellation check and the same bot-flag fallback as
    /// the constructor above.
    /// </summary>
    public BroadcastGameInfo(JSONObject j, bool forLocal)
    {
        gameId = j.GetField("id").str;
        playerId = j.GetField("pid").str;
        name = j.GetField("pname").str;
        fbId = j.GetField("pfbid").str;
        profilePicId = (int)j.GetField("ppid").i;
        averageWordScore = (int)j.GetField("aws").i;
        winRatio = (int)j.GetField("wr").i;
        startTime = j.GetField("st").i;
        wordPlayed = j.GetField("wp").str;
        wordScore = (int)j.GetField("ws").i;
        userInfoText = j.GetField("ut").str;
        globalCreatedCount = (int)j.GetField("cc").i;

        if (UserWrapper.SyncId == playerId && globalCreatedCount > 0)
        {
            LocalNotifHandler.instance.CancelScheduledMove("BROADCAST_BOT_MOVE");
        }

        if (j.HasField("bot"))
        {
            botGame = j.GetField("bot").b;
        }
        else if (j.HasField("bg"))
        {
            botGame = j.GetField("bg").b;
        }
        else
        {
            botGame = false;
        }
    }

    /// <summary>
    /// Writes the flag as "bg", which the constructors read when "bot" is absent, so feeding this
    /// output back into them keeps BotGame.
    /// </summary>
    public JSONObject GetBroadcastGameInfo()
    {
        JSONObject j = new JSONObject();

        j.SetField("id", gameId);
        // Written as a long number, so the constructors read it back through ".i" with no loss.
        j.SetField("st", startTime);
        j.SetField("pid", playerId);
        j.SetField("pname", name);
        j.SetField("pfbid", fbId);
        j.SetField("ppid", profilePicId);
        j.SetField("aws", averageWordScore);
        j.SetField("wr", winRatio);
        j.SetField("wp", wordPlayed);
        j.SetField("ws", wordScore);
        j.SetField("ut", userInfoText);
        j.SetField("cc", globalCreatedCount);
        j.SetField("bg", botGame);

        return j;
    }

    /// <summary>
    /// Each number is written as its decimal string, and the flag as bool.ToString(), which gives
    /// "True" or "False". For example, a winRatio of 75 goes out as "75".
    /// </summary>
    public JSONObject GetBroadcastGameInfoForServer()
    {
        JSONObject j = new JSONObject();

        j.SetField("id", gameId);
        j.SetField("st", startTime.ToString());
        j.SetField("pname", name);
        j.SetField("pfbid", fbId);
        j.SetField("ppid", profilePicId.ToString());
        j.SetField("aws", averageWordScore.ToString());
        j.SetField("wr", winRatio.ToString());
        j.SetField("pid", playerId);
        j.SetField("wp", wordPlayed);
        j.SetField("ws", wordScore.ToString());
        j.SetField("ut", userInfoText);
        j.SetField("cc", globalCreatedCount.ToString());
        j.SetField("bg", botGame.ToString());

        return j;
    }

    /// <summary>
    /// Any null argument returns -1, whichever side it is on. Otherwise the counts are widened to
    /// long and compared, so a sort with this comparer puts the lowest "cc" first, e.g. 3 before 7.
    /// </summary>
    public static int CompareToIncreasing(BroadcastGameInfo obj1, BroadcastGameInfo obj2)
    {
        if (obj1 == null || obj2 == null)
            return -1;

        long obj1GlobalCreatedCount = obj1.GlobalCreatedCount;
        long obj2GlobalCreatedCount = obj2.GlobalCreatedCount;
        return obj1GlobalCreatedCount.CompareTo(obj2GlobalCreatedCount);
    }
}
