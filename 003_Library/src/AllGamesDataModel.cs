/*
 * Holds a snapshot of one user's game and account state and converts it to a colon-separated
 * string and back. The getValues constructor fills every field from the live game, Serialize
 * writes the fields in a fixed order, and Deserialize reads a pre-split array back by position.
 * The field order in both methods must therefore stay the same. The last four fields are written
 * only when an advertiser id is present, and Deserialize accepts such shorter arrays.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AllGamesDataModel
{
    public int gameId;
    public string refId;
    public int versionCode;
    public long userCreated;
    public long lastGameOpenTime;
    public int movesPlayed;
    public string advertiserId;
    public int coinWallet;
    public int payerflag;
    public int fbFlag;
    /// <summary>
    /// Leaves all fields at their defaults, ready for Deserialize.
    /// </summary>
    public AllGamesDataModel() { }

    /// <summary>
    /// Snapshots the current session. gameId is fixed at 10 and booleans become 1 or 0. userCreated
    /// stays 0 when the stored creation value does not parse as a long.
    /// </summary>
    public AllGamesDataModel(bool getValues)
    {
        gameId = 10;
        refId = UserWrapper.SyncId;
        versionCode = Util.GetVersionCode();
        long.TryParse(UserWrapper.Created, out userCreated);
        lastGameOpenTime = UIController.instance.appResume;
        movesPlayed = Game.TotalTurnCount;
        advertiserId = QuestsWrapper.GetOptimizedAdvertiserId();
        coinWallet = Economy.TotalCash;
        payerflag = Game.IsPayer ? 1 : 0;
        fbFlag = Util.IsFbLoggedIn() ? 1 : 0;
    }

    /// <summary>
    /// Example: gameId 10, refId "abc", versionCode 42, userCreated 1000, lastGameOpenTime 2000,
    /// movesPlayed 7 and an empty advertiserId give "10:abc:42:1000:2000:7". With advertiserId "x",
    /// coinWallet 500, a payer and no Facebook login, it continues ":x:500:1:0".
    /// </summary>
    public string Serialize()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append(gameId);
        sb.Append(":");
        sb.Append(refId);
        sb.Append(":");
        sb.Append(versionCode);
        sb.Append(":");
        sb.Append(userCreated);
        sb.Append(":");
        sb.Append(lastGameOpenTime);
        sb.Append(":");
        sb.Append(movesPlayed);
        if (!string.IsNullOrEmpty(advertiserId))
        {
            sb.Append(":");
            sb.Append(advertiserId);
            sb.Append(":");
            sb.Append(coinWallet);
            sb.Append(":");
            sb.Append(payerflag);
            sb.Append(":");
            sb.Append(fbFlag);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Index n maps to the n-th value written by Serialize. A missing index leaves that field
    /// unchanged. A numeric entry that fails to parse sets its field to 0, because TryParse writes
    /// the default on failure. Returns this, so the call can be chained onto construction.
    /// </summary>
    public AllGamesDataModel Deserialize(string[] data)
    {
        if (data.Length > 0)
        {
            int.TryParse(data[0], out gameId);
        }
        if (data.Length > 1)
        {
            refId = data[1];
        }
        if (data.Length > 2)
        {
            int.TryParse(data[2], out versionCode);
        }
        if (data.Length > 3)
        {
            long.TryParse(data[3], out userCreated);
        }
        if (data.Length > 4)
        {
            long.TryParse(data[4], out lastGameOpenTime);
        }
        if (data.Length > 5)
        {
            int.TryParse(data[5], out movesPlayed);
        }
        if (data.Length > 6)
        {
            advertiserId = data[6];
        }
        if (data.Length > 7)
        {
            int.TryParse(data[7], out coinWallet);
        }
        if (data.Length > 8)
        {
            int.TryParse(data[8], out payerflag);
        }
        if (data.Length > 9)
        {
            int.TryParse(data[9], out fbFlag);
        }
        return this;
    }
}
