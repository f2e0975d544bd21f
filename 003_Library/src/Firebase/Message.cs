/*
 * Holds one chat message: sender refId, chatId, text and a client timestamp ts, which Chat uses as
 * the sort key. st carries the Firebase server-timestamp placeholder. getMinimalMessage flattens a
 * message to chatId%msg%refId%ts, and decodeAndConstructMessage parses that form back, even when
 * '%' appears inside fields. Synced records whether Chat has pushed the message.
 */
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

    public object st = ServerValue.Timestamp;

        /// <summary>
        /// Constructors without a sender argument take the sender from User.RefId. This one also
        /// stamps the current time.
        /// </summary>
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
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("uid", refId);
        jsonObject.AddField("msg", msg);
        jsonObject.AddField("ts", ts);
        return jsonObject.Print(false);
    }

    public string getMinimalMessage()
    {
            string returnString = "";
            string delimiter = "%";
            // The delimiter is not escaped. A '%' inside a field is later recovered only by the
            // field-count rules in decodeAndConstructMessage.
            returnString = chatId + delimiter + msg + delimiter + refId + delimiter + ts;
            return returnString;
    }

        public static Message decodeAndConstructMessage(string encodedMessage)
        {
            // Four fields is the plain form. Six means the chat id was "%a%b". Eight means the
            // sender id also started with '%'. A '%' inside msg adds fields in the middle, so the
            // chat id is read from the front, the sender id and ts from the back, msg from the rest.
            string[] fields = encodedMessage.Split('%');
            int n = fields.Length;
            int chatCount = (n >= 6 && fields[0] == "") ? 3 : 1;
            int refCount = (n - chatCount >= 5 && fields[n - 4] == "") ? 3 : 1;
            string chat = string.Join("%", fields, 0, chatCount);
            string refid = string.Join("%", fields, n - 1 - refCount, refCount);
            // For example, "c%hi%there%u%42" splits into 5 fields, so chatCount=1 and refCount=1.
            // That gives chat "c", refid fields[3]="u", text fields[1..2] joined as "hi%there",
            // and ts 42.
            string text = string.Join("%", fields, chatCount, n - 1 - refCount - chatCount);
            Message m = new Message(refid, text, System.Convert.ToInt64(fields[n - 1]), chat);
            return m;
        }
}
}
