using System;
using UnityEngine;

/// <summary>
/// One word placement. The first letter sits at (X, Y), and IsAcross picks the direction the word
/// extends. It round-trips through GetJsonObj and the JSONObject constructor.
/// </summary>
[System.Serializable]
public class Move
{
    /// <summary>
    /// Word played.
    /// </summary>
    private string word;
    public string Word
    {
        get
        {
            return word;
        }

        set
        {
            word = value;
        }
    }

    /// <summary>
    /// Position x on the letter grid where first letter of word has been placed.
    /// </summary>
    private int x;
    public int X
    {
        get
        {
            return x;
        }

        set
        {
            x = value;
        }
    }

    /// <summary>
    /// Position y on the letter grid where first letter of the word has been placed.
    /// </summary>
    private int y;
    public int Y
    {
        get
        {
            return y;
        }

        set
        {
            y = value;
        }
    }

    private int score;
    public int Score
    {
        get
        {
            return score;
        }

        set
        {
            score = value;
        }
    }

    /// <summary>
    /// The isAcross flag denotes the direction in which the start (Position(x,y)) index is to progress while placing the 'word'.
    /// </summary>
    private bool isAcross;
    public bool IsAcross
    {
        get
        {
            return isAcross;
        }

        set
        {
            isAcross = value;
        }
    }

    public JSONObject GetJsonObj()
    {
        JSONObject moveObject = new JSONObject();
        moveObject.AddField("word", word);
        moveObject.AddField("x", x);
        moveObject.AddField("y", y);
        moveObject.AddField("score", score);
        moveObject.AddField("isAcross", isAcross);

        return moveObject;
    }

    public Move()
    {

    }

    /// <summary>
    /// Expects every key written by GetJsonObj; a missing field is not guarded against here.
    /// </summary>
    public Move(JSONObject jObj)
    {
        word = jObj.GetField("word").str;
        x = (int)jObj.GetField("x").i;
        y = (int)jObj.GetField("y").i;
        score = (int)jObj.GetField("score").i;
        isAcross = jObj.GetField("isAcross").b;
    }
}
