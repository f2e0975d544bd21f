/*
 * Holds one chat message (sender reference id, text, timestamp and optional chat id) and turns it
 * into and back from three text forms. The JSON form goes out through toJson or toJsonString and
 * comes back through DeserialiseMsgObject. The ';' form pairs EncodeData with DecodeData, and the
 * '%' form pairs getMinimalMessage with decodeAndConstructMessage. The one- and two-argument
 * constructors take the sender from UserWrapper.SyncId.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;

[System.Serializable]
public class Message
{
    public string refId;
    // Chat id
    public string chatId;
    public string msg;
    
    bool synced = false;
    private long ts;
    /// <summary>
    /// Firebase's server timestamp placeholder, which the database replaces with its own time when
    /// the object is written.
    /// </summary>
    public object st = ServerValue.Timestamp;

    public string ChatId
    {
        get => chatId;
        set => chatId = value;
    }

    public bool Synced
    {
        get => synced;
        set => synced = value;
    }

    public long Ts
    {
        get => ts;
        set => ts = value;
    }

    /// <summary>
    /// The time comes from PSUtil.GetCurrentTimestamp, and chatId stays null.
    /// </summary>
    public Message(string msg)
    {
        this.refId = UserWrapper.SyncId;
        this.msg = msg;
        this.ts = PSUtil.GetCurrentTimestamp();
    }

    public Message(string msg, long timestamp)
    {
        refId = UserWrapper.SyncId;
        this.msg = msg;
        this.ts = timestamp;
    }

    public Message(string uid, string msg, long timestamp)
    {
        this.refId = uid;
        this.msg = msg;
        this.ts = timestamp;
    }

    public Message(string refid, string msg, long timestamp, string chatId)
    {
        this.chatId = chatId;
        this.refId = refid;
        this.msg = msg;
        this.ts = timestamp;
    }

    public string toJson()
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("uid", refId);
        jsonObject.AddField("msg", msg);
        // Writes ts as a number, while toJsonString writes it as a string.
        jsonObject.AddField("ts", ts);
        return jsonObject.Print(false);

    }

    public string toJsonString()
    {
        //https://docs.unity3d.com/ScriptReference/JsonUtility.html
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("uid", refId);
        dict.Add("msg", msg);
        dict.Add("ts", ts.ToString());

        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("uid", refId);
        jsonObject.AddField("msg", msg);
        jsonObject.AddField("ts", ts.ToString());
        return jsonObject.Print(false);
    }

    public string EncodeData()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(this.refId);
        sb.Append(";");
        sb.Append(this.msg);
        sb.Append(";");
        sb.Append(this.ts.ToString());

        return sb.ToString();
    }

    public static Message DecodeData(string data)
    {
        // Expects "uid;msg;ts". A ';' inside the text stays in the text, and fewer than three
        // parts throws.
        string[] substrings = data.Split(';');
        string uid = substrings[0];
        // Everything between the first and the last part is the text, e.g. "a;b;c;5" gives uid
        // "a", msg "b;c", ts 5.
        string msg = string.Join(";", substrings, 1, substrings.Length - 2);
        long ts = 0;
        // With exactly three parts the index is 2, and an unparsable timestamp leaves ts at 0.
        long.TryParse(substrings[Math.Max(2, substrings.Length - 1)], out ts);

        Message message = new Message(uid, msg, ts);
        return message;
    }

    public static Message DeserialiseMsgObject(string data)
    {
        JSONObject json = new JSONObject(data, -2, false, false);
        
     
        string uid = json.GetField("uid").str;
        string msg = json.GetField("msg").str;
        
        long ts = 0;
        // A non-numeric ts string leaves ts at 0.
        long.TryParse(json.GetField("ts").str, out ts);

        Message message = new Message(uid, msg, ts);
        return message;
    }

    public string getMinimalMessage()
    {
        string msg = "";
        string seperator = "%";
        // Field order is chatId, text, refId, ts, unlike the uid-first order of the other
        // encoders.
        msg = this.chatId + seperator + this.msg + seperator + this.refId + seperator + this.ts.ToString();
        return msg;
    }

    public static Message decodeAndConstructMessage(string encodedMessage)
    {
        string[] values = encodedMessage.Split('%');
        Message message = null;

        // Eight parts means both the chat id and refId begin with '%', e.g. "%x%y%m%%p%q%5" gives
        // chatId "%x%y", refId "%p%q", msg "m", ts 5.
        if (values.Length >= 8)
        {
            message = new Message(
            "%" + values[5] + "%" + values[6],
            values[3],
            Convert.ToInt64(values[7]),
            "%" + values[1] + "%" + values[2]);
        }
        else if (values.Length >= 6)
        {
            // Six parts means only the chat id begins with '%', e.g. "%x%y%m%r%5" gives chatId
            // "%x%y", msg "m", refId "r", ts 5.
            message = new Message(
            values[4],
            values[3],
            Convert.ToInt64(values[5]),
            "%" + values[1] + "%" + values[2]);
        }
        else if (values.Length >= 4)
        {
            // With plain ids, the first part is the chat id and the last two are refId and ts, and
            // any parts in between are rejoined with '%' as the text.
            message = new Message(values[values.Length - 2], string.Join("%", values, 1, values.Length - 3), Convert.ToInt64(values[values.Length - 1]), values[0]);
        }
        else if (values.Length >= 3)
        {
            // Three parts carry no time, so the current timestamp is used; fewer than three return
            // null, and a non-numeric ts in the other branches makes Convert.ToInt64 throw.
            message = new Message(values[2], values[1], PSUtil.GetCurrentTimestamp(), values[0]);
        }
        
        return message;
    }
}
