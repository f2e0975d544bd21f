/*
 * Holds head-to-head totals against one opponent, with a colon-joined text form. VersusStatManager
 * stores that form one record per line and parses it back through the string constructor. Changes
 * made through UpdateStats or UpdateFriendType set IsDirty, and the manager clears it after
 * copying the encoded text into its store.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class VersusStat {
    private string oppRefId;
    private FriendType friendType;
    private int totalSelfGameScore;
    private int totalOppGameScore;
    private int totalGames;
    private int totalSelfWins;
    private int totalOppWins;
    private int totalSelfPlayedWords;
    private int totalOppPlayedWords;
    private bool isDirty = false;

    public string OppRefId {
        get { return oppRefId; }
    }

    /// <summary>
    /// Setting FriendType directly leaves the record clean; UpdateFriendType marks it dirty.
    /// </summary>
    public FriendType FriendType {
        get { return friendType; }
        set { friendType = value; }
    }

    public int TotalGames {
        get { return totalGames; }
    }

    public int TotalOppWins {
        get { return totalOppWins; }
    }

    public int TotalSelfWins {
        get { return totalSelfWins; }
    }

    public int TotalOppPlayedWords {
        get { return totalOppPlayedWords; }
    }

    public int TotalSelfPlayedWords {
        get { return totalSelfPlayedWords; }
    }

    public int TotalSelfGameScore {
        get { return totalSelfGameScore; }
    }

    public int TotalOppGameScore {
        get { return totalOppGameScore; }
    }

    public bool IsDirty {
        get { return isDirty; }
        set { isDirty = value; }
    }

    /// <summary>
    /// New records start dirty, so the first save writes them.
    /// </summary>
    public VersusStat(string refId, FriendType friendType) {
        this.oppRefId = refId;
        this.friendType = friendType;
        this.totalSelfGameScore = 0;
        this.totalOppGameScore = 0;
        this.totalGames = 0;
        this.totalSelfWins = 0;
        this.totalOppWins = 0;
        this.totalSelfPlayedWords = 0;
        this.totalOppPlayedWords = 0;
        this.isDirty = true;
    }

    /// <summary>
    /// Reads nine colon-separated fields in the order GetEncodedString writes them, so a value
    /// containing a colon shifts every later field. An unknown friend-type name makes Enum.Parse
    /// throw, while a malformed number just leaves 0.
    /// </summary>
    public VersusStat(string encodedStr) {
        var tokens = encodedStr.Split(':');
        this.oppRefId = tokens[0];
        this.friendType = (FriendType) Enum.Parse(typeof(FriendType), tokens[1]);
        Int32.TryParse(tokens[2], out this.totalSelfGameScore);
        Int32.TryParse(tokens[3], out this.totalOppGameScore);
        Int32.TryParse(tokens[4], out this.totalGames);
        Int32.TryParse(tokens[5], out this.totalSelfWins);
        Int32.TryParse(tokens[6], out this.totalOppWins);
        Int32.TryParse(tokens[7], out this.totalSelfPlayedWords);
        Int32.TryParse(tokens[8], out this.totalOppPlayedWords);
        // Decoded records start clean, since they match what is already stored.
        this.isDirty = false;
    }

    /// <summary>
    /// Clears the caller's builder first, so one builder can be reused across many records.
    /// </summary>
    public string GetEncodedString(StringBuilder stringBuilder) {
        stringBuilder.Clear();
        stringBuilder.Append(oppRefId);
        stringBuilder.Append(":");
        stringBuilder.Append(friendType.ToString());
        stringBuilder.Append(":");
        stringBuilder.Append(totalSelfGameScore.ToString());
        stringBuilder.Append(":");
        stringBuilder.Append(totalOppGameScore.ToString());
        stringBuilder.Append(":");
        stringBuilder.Append(totalGames.ToString());
        stringBuilder.Append(":");
        stringBuilder.Append(totalSelfWins.ToString());
        stringBuilder.Append(":");
        stringBuilder.Append(totalOppWins.ToString());
        stringBuilder.Append(":");
        stringBuilder.Append(totalSelfPlayedWords.ToString());
        stringBuilder.Append(":");
        stringBuilder.Append(totalOppPlayedWords.ToString());
        return stringBuilder.ToString();
    }

    public void UpdateStats(MultiPlayerGame mp) {
        isDirty = true;
        // A game neither won nor lost still counts as played but adds to neither win total.
        if (mp.CheckIfGameWon()) {
            totalSelfWins += 1;
        }
        else if (mp.CheckIfGameLost()) {
            totalOppWins += 1;
        }

        totalGames += 1;
        totalSelfGameScore += Convert.ToInt32(mp.GetSelfInfo()["sc"]);
        totalOppGameScore += Convert.ToInt32(mp.GetOpponentInfo()["sc"]);
        // Each side is credited half the turns, rounded down. When the count is even, one more
        // word goes to the user if the user is Player1, else to the opponent. TurnCount 7 gives 3
        // and 3, while 8 gives 4 each plus one to the Player1 side.
        totalSelfPlayedWords += (mp.TurnCount / 2);
        totalOppPlayedWords += (mp.TurnCount / 2);
        if (mp.TurnCount % 2 == 0) {
            if (mp.Player1RefId == UserWrapper.SyncId) {
                totalSelfPlayedWords++;
            }
            else {
                totalOppPlayedWords++;
            }
        }
    }

    public void UpdateFriendType(FriendType friendType) {
        isDirty = true;
        this.friendType = friendType;
    }

    public static IComparer<VersusStat> SortVersusByGameCountHelper() {
        return new SortVersusByGameCount();
    }

    //--------------------------------helper classes---------------------------
    private class SortVersusByGameCount : IComparer<VersusStat> {
        /// <summary>
        /// Orders by game count ascending, so sorting puts the least-played opponents first.
        /// </summary>
        int IComparer<VersusStat>.Compare(VersusStat a, VersusStat b) {
            if (a.TotalGames > b.TotalGames) return 1;
            if (b.TotalGames > a.TotalGames) return -1;
            return 0;
        }
    }
}
