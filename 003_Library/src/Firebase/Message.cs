using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;

namespace Firebase{
[System.Serializable]
public class Message
{
    public string refId;
    public string chatId;
    public string msg;
    private long ts;
    private bool synced = false;

    /// <summary>
    /// Placeholder the database replaces with its own time when written.
    /// </summary>
    public object st = ServerValue.Timestamp;

        public Message(string msg)
    {
        refId = User.RefId;
        this.msg = msg;
        ts = Util.GetCurrentTimestamp();
    }

    public Message(string msg, long timestamp)
    {
        refId = User.RefId;
        this.msg = msg;
        ts = timestamp;
    }

    public Message(string uid, string msg, long timestamp)
    {
        refId = uid;
        this.msg = msg;
        ts = timestamp;
    }

    public Message(string refid, string msg, long timestamp, string chatId)
    {
        this.chatId = chatId;
        this.refId = refid;
        this.msg = msg;
        this.ts = timestamp;
    }

        public string ChatId
        {
            get
            {
                return chatId;
            }
            set
            {
                this.chatId = value;
            }
        }

        public bool Synced
        {
            get
            {
                return synced;
            }
            set
            {
                synced = value;
            }
        }

        public long Ts
        {
            get
            {
                return ts;
            }
            set
            {
                ts = value;
            }
        }

        public string toJson()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("uid", refId);
        dict.Add("msg", msg);
        dict.Add("ts", ts);
        // JsonUtility does not serialize dictionaries.
        return JsonUtility.ToJson(dict);
    }

    public string getMinimalMessage()
    {
            string returnString = "";
            string delimiter = "%";
            // Fields are joined with '%' as chatId%msg%refId%ts. Because the chat id may itself
            // contain '%', splitting gives more fields.
            returnString = chatId + delimiter + msg + delimiter + refId + delimiter + ts;
            return returnString;
    }

        public static Message decodeAndConstructMessage(string encodedMessage)
        {
            // Four fields is the plain form. Six means the chat id was "%a%b". Eight means the
            // sender id also started with '%'. A '%' inside msg shifts every field.
            string[] fields = encodedMessage.Split('%');
            Message m;
            if(fields.Length == 8) {
                m = new Message("%" + fields[5] + "%" + fields[6], fields[3], System.Convert.ToInt64(fields[7]), "%" + fields[1] + "%" + fields[2]);
            }
            else if(fields.Length == 6) {
                m = new Message(fields[4], fields[3], System.Convert.ToInt64(fields[5]), "%" + fields[1] + "%" + fields[2]);
            }  else{
                m = new Message(fields[2], fields[1], System.Convert.ToInt64(fields[3]), fields[0]);
            }
            return m;
        }
}
}
