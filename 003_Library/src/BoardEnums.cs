using System.Collections.Generic;

/// <summary>
/// Board size of a game: the 15x15 classic board or the 9x9 mini board. WxW and MxM name the
/// classic and mini boards of the day-0 tutorial games.
/// </summary>
public enum GRIDTYPE { CLASSIC, MINI_9, WxW, MxM }

/// <summary>
/// Values of MultiPlayerGame.GameStatus. Player 1 wins with 1, -4 or -6 and player 2 with 2, -3
/// or -5; 4 is a draw, 0 a game offered and not yet accepted, 3 an accepted game in progress.
/// </summary>
public static class GameStatus
{
    public const int Started = 0;
    public const int WonP1 = 1;
    public const int WonP2 = 2;
    public const int Draw = 4;
    public const int Declined = -1;
    public const int Rejected = -2;
    public const int ResignedP1 = -3;
    public const int ResignedP2 = -4;
    public const int ResultTimedOutP1 = -5;
    public const int ResultTimedOutP2 = -6;
    public const int WINPLAYER1 = WonP1;
    public const int WINPLAYER2 = WonP2;
    public const int TIE = Draw;
}

/// <summary>
/// Status codes written when a game is accepted or declined from a seat.
/// </summary>
public enum GAMESTATUS { DECLINE_P2 = -2, DECLINE_P1 = -1, ACTIVE = 3 }

/// <summary>
/// Premium of a word-strike cell. The digits are stored in grid strings: 1-2 letter, 3-4 word
/// premiums. No2X is the plain cell under its rack-slot name.
/// </summary>
public enum ScoreMultiplier { NONE = 0, No2X = 0, DL = 1, TL = 2, DW = 3, TW = 4 }

public enum WordStrikeMoveType { NONE, WORD, PASS, MISS }

/// <summary>
/// What one word-strike grid row shows: its premiums by column, and the word and score once played.
/// </summary>
public struct WSGridRowData
{
    public int rowIndex;
    public int noOfBoardSlotsToBeShown;
    public bool isOpponentRow;
    public string word;
    public string score;
    public int roundNo;
    public Dictionary<int, int> scoreMultiplierPosData;
}
