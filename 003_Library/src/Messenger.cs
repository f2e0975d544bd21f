using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using UnityEngine;

/// <summary>
/// Holds the player's chats, one Chat per opponent, and receives new messages from the Firebase database.
/// A Chat pushes a sent message to "chats/chat_st/&lt;opponent refId&gt;" as {"encoded": minimal message, "st": server
/// time}; the Messenger listens on the player's own node for entries newer than the last one received, adds each
/// message to its chat and raises MessageReceived. Built like OpenGames: one instance, a local file, a listener.
/// </summary>
public class Messenger
{
    private const string FILENAME = "messenger.dat";
    private static Messenger messenger = null;
    public static DatabaseReference DbRef;
    /// <summary>Set when a chat changed and the messenger should be saved.</summary>
    public static bool dirtyBit = false;
    public static event Action<Message> MessageReceived;

    private Dictionary<string, Chat> chats = new Dictionary<string, Chat>();
    private long lastMessageFetched = 0;
    private string subscribedRefId = null;

    public static Messenger getMessenger()
    {
        if (messenger == null) messenger = new Messenger();
        return messenger;
    }

    /// <summary>Reads the chat list and each chat from disk (again after a login); register also starts listening.</summary>
    public void Load(bool register = true)
    {
        chats.Clear();
        lastMessageFetched = 0;
        string data = Util.LoadTextFromFile(FILENAME, true);
        if (!string.IsNullOrEmpty(data))
        {
            JSONObject json = new JSONObject(data);
            long.TryParse(json.GetField("lmf").str, out lastMessageFetched);
            foreach (string refId in PSUtil.ConvertStringToStringList(json.GetField("chats").str))
            {
                if (string.IsNullOrEmpty(refId) || chats.ContainsKey(refId)) continue;
                Chat chat = new Chat(refId);
                chat.loadAndStartMonitoring();
                chats.Add(refId, chat);
            }
        }
        if (register) subscribeForNewData();
    }

    public void Save()
    {
        if (!dirtyBit) return;
        foreach (Chat chat in chats.Values) chat.Save();
        JSONObject json = new JSONObject();
        json.AddField("lmf", lastMessageFetched.ToString());
        json.AddField("chats", PSUtil.ConvertStringListToString(chats.Keys.ToList()));
        Util.WriteTextToFile(FILENAME, json.Print(false));
        dirtyBit = false;
    }

    public void subscribeForNewData()
    {
        string refId = UserWrapper.SyncId;
        if (string.IsNullOrEmpty(refId)) return;
        if (subscribedRefId != null)
            FirebaseDatabase.DefaultInstance.GetReference("chats/chat_st/" + subscribedRefId).OrderByChild("st").StartAt(lastMessageFetched + 1).ChildAdded -= HandleChildAdded;
        subscribedRefId = refId;
        FirebaseDatabase.DefaultInstance.GetReference("chats/chat_st/" + refId).OrderByChild("st").StartAt(lastMessageFetched + 1).ChildAdded += HandleChildAdded;
    }

    private void HandleChildAdded(object sender, ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }
        Dictionary<string, object> dict = args.Snapshot.Value as Dictionary<string, object>;
        if (dict == null || !dict.ContainsKey("encoded")) return;
        if (dict.ContainsKey("st"))
            lastMessageFetched = Math.Max(lastMessageFetched, Convert.ToInt64(dict["st"]));
        Message msg = Message.decodeAndConstructMessage(dict["encoded"].ToString());
        if (msg == null || string.IsNullOrEmpty(msg.refId) || msg.refId == UserWrapper.SyncId || Game.IsUserBlocked(msg.refId)) return;

        Chat chat = getChatForUser(msg.refId);
        if (chat.MsgList.ContainsKey(msg.Ts)) return;
        msg.ChatId = chat.ChatId;
        msg.Synced = true;
        chat.MsgList.Add(msg.Ts, msg);
        chat.UnreadCount++;
        chat.Save();
        dirtyBit = true;
        MessageReceived?.Invoke(msg);
    }

    /// <summary>The chat with an opponent, made (and read from disk) on first use.</summary>
    public Chat getChatForUser(string refId)
    {
        Chat chat;
        if (!chats.TryGetValue(refId, out chat))
        {
            chat = new Chat(refId);
            chat.loadAndStartMonitoring();
            chats.Add(refId, chat);
            dirtyBit = true;
        }
        return chat;
    }

    public int getUnreadCountForChat(string refId)
    {
        Chat chat;
        return chats.TryGetValue(refId, out chat) ? chat.UnreadCount : 0;
    }

    public void resetUnreadCount(string refId)
    {
        Chat chat;
        if (!chats.TryGetValue(refId, out chat) || chat.UnreadCount == 0) return;
        chat.UnreadCount = 0;
        chat.Save();
        dirtyBit = true;
    }

    /// <summary>[0] chats where only the player wrote, [1] chats where the opponent answered.</summary>
    public long[] CalculateChatData()
    {
        long[] counters = new long[2];
        foreach (Chat chat in chats.Values)
        {
            bool sent = chat.MsgList.Values.Any(m => m.refId == UserWrapper.SyncId);
            bool received = chat.MsgList.Values.Any(m => m.refId != UserWrapper.SyncId);
            if (sent && received) counters[1]++;
            else if (sent) counters[0]++;
        }
        return counters;
    }

    /// <summary>Once per install, runs the scammer word check over the messages the player sent before it existed.</summary>
    public void RunScammersCheckOnOldMessages()
    {
        if (LocalSessionDataManager.OldMessagesCheckedForScammer) return;
        foreach (Chat chat in chats.Values)
            foreach (Message msg in chat.MsgList.Values)
                if (msg.refId == UserWrapper.SyncId && !string.IsNullOrEmpty(msg.msg))
                    LocalSessionDataManager.RunScammersCheck(msg.msg);
        Game.IsScammer = LocalSessionDataManager.CheckIfScammer();
        LocalSessionDataManager.OldMessagesCheckedForScammer = true;
    }
}
