/*
 * Represents one move in a word game and converts it to and from a flat string. ToString writes
 * the type, word and score as key-value pairs through PSUtil, joining each key to its value with
 * ":" and separating pairs with ";". SetMoveFromString reads the same three keys back, so both
 * methods must keep matching keys and separators.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class WordStrikeMove{
    private WordStrikeMoveType _type;
    private int _wordScore;
    private string _wordPlayed;
    private int _rowNumber;

    private const string KEY_TYPE = "Type";
    private const string KEY_WORD_PLAYED = "WordPlayed";
    private const string KEY_SCORE = "Score";

    public WordStrikeMoveType Type {
        get { return _type; }
        set { _type = value; }
    }

    public int WordScore {
        get { return _wordScore; }
        set { _wordScore = value; }
    }

    public string WordPlayed {
        get { return _wordPlayed; }
        set { _wordPlayed = value; }
    }

    public int RowNumber {
        get { return _rowNumber; }
        set { _rowNumber = value; }
    }

    public WordStrikeMove () {
        _type = WordStrikeMoveType.NONE;
        _wordPlayed = "";
        _wordScore = 0;
        _rowNumber = 0;
    }
    public WordStrikeMove (WordStrikeMoveType type, int wordScore, string wordPlayed, int rowNumber) {
        _type = type;
        _wordScore = wordScore;
        _wordPlayed = wordPlayed;
        _rowNumber = rowNumber;
    }

    /// <summary>
    /// RowNumber is not written, so after a round trip through SetMoveFromString the target object
    /// keeps whatever row it already had.
    /// </summary>
    public override string ToString () {

        Dictionary<string, string> d = new Dictionary<string, string> ();
        d.Add (KEY_TYPE, _type.ToString());
        d.Add (KEY_WORD_PLAYED, _wordPlayed);
        d.Add (KEY_SCORE, _wordScore.ToString());

        return PSUtil.ConvertAnyDictToString<string, string> (d, ":", ";");
    }

    public void SetMoveFromString (string data) {

        Dictionary<string, string> d = PSUtil.ConvertStringToStringDictionary (data, ":", ";");

        // Each indexer throws if its key is absent. A failed parse leaves the enum at its zero
        // value and the score at 0.
        Enum.TryParse (d[KEY_TYPE], out _type);
        int.TryParse (d[KEY_SCORE], out _wordScore);
        _wordPlayed = d[KEY_WORD_PLAYED];
    }
}
