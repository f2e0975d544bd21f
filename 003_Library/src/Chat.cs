/*
 * Keeps one conversation with the opponent held in o_refId, stored as two lists keyed by message
 * timestamp. addChatMessage places a new message in tmpMsgList. syncNewMessages then copies each
 * unsynced message into msgList and, when allowed, pushes a minimal copy under
 * chats/chat_st/<opponent> in the Firebase database. It marks the message synced and calls Save.
 * Load restores state from a V2 text file and falls back to an older object file, while Save
 * writes only the V2 format. The static database reference is shared by every chat; while it is
 * null, messages are kept locally but not pushed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Database;
using Firebase.Auth;
using Firebase.Extensions;
using Newtonsoft.Json;


public class Chat {

	/// <summary>
	/// Confirmed history keyed by Ts and ordered by ReverseComparer; getMaxTimestampInMessageList
	/// reads its first entry.
	/// </summary>
	private SortedList<long, Message> msgList = new SortedList<long, Message> (new ReverseComparer<long>());

	/// <summary>
	/// Locally added messages, each with a Synced flag; Load drops the entries already synced.
	/// </summary>
	private SortedList<long, Message> tmpMsgList = new SortedList<long, Message> (new ReverseComparer<long>());

	/// <summary>
	/// Saved and restored under "lsm"; -1 means nothing has been restored.
	/// </summary>
	private long lastServerMessageReceived = -1;

	private long lastMessageWritten = -1;

	private string chatId = "";

	// Opponent's refId
	private string o_refId = "";

	private int unreadCount = 0;

	public int UnreadCount {
		get { return unreadCount; }
		set { unreadCount = value; }
	}

	private bool subscribedForNewMessages = false;

	public bool SubscribedForNewMessages {
		get { return subscribedForNewMessages; }
		set { subscribedForNewMessages = value; }
	}

	public string ChatId
	{
		get { return chatId; }
		set { chatId = value; }
	}

	public SortedList<long, Message> MsgList {
		get {
			return msgList;
		}
		set {
			msgList = value;
		}
	}

	public SortedList<long, Message> TmpMsgList {
		get {
			return tmpMsgList;
		}
	}


	/// <summary>
	/// Save does nothing while this is false. Load clears it while reading, so a Save cannot
	/// overwrite the file with partly restored lists.
	/// </summary>
	private bool chatLoadedLocally = false;

	/// <summary>
	/// Blocks a nested Save while one is already writing.
	/// </summary>
	private bool chatSaveInProgress = false;

	private static DatabaseReference dbRef = null;

    public static void setDatabaseRef(DatabaseReference dbRef)
    {
        Chat.dbRef = dbRef;
    }

	/// <summary>
	/// Marked as loaded so that a chat with no saved file can still be saved.
	/// </summary>
	public Chat(String refid) {

		o_refId = refid;

		chatId = Util.GetChatId (o_refId);

		chatLoadedLocally = true;

	}


	// cacall function afte chat object is created
	public void loadAndStartMonitoring()
	{

		Load ();
	}

    // call this function to add messages to the chat.
    public void addChatMessage(Message msg, bool sendNotif = true)
    {
        // Ts is the list key, so a second message with the same timestamp is silently dropped.
        if (tmpMsgList.ContainsKey(msg.Ts))
        {
            return;
        }

        msg.ChatId = chatId;
        // Placeholder that the Firebase server replaces with its own time when the message is
        // written.
        msg.st = ServerValue.Timestamp;

        tmpMsgList.Add(msg.Ts, msg);

        lastMessageWritten = msg.Ts;

        var profileData = ProfileManager.GetProfileData(o_refId, false);

        // Counts as blocked if the opponent's profile blocks this user or if this user appears in
        // Game.BlockedByRefids.
        bool isBlockedByOpponent = (profileData != null && profileData.BlockedRefids.Contains(UserWrapper.SyncId))
						   || Game.BlockedByRefids.Contains(o_refId);

        if (!isBlockedByOpponent && sendNotif)
        {
            // Bot, solo-play and %D0FTUEBOT% opponents get no notification, and neither do users
            // with blocked chat or flagged as scammers.
            if (!o_refId.Contains("%BOT%") && !o_refId.Contains("%SOLOPLAY%") && !o_refId.Equals("%D0FTUEBOT%") 
                && !Game.IsChatBlocked && !Game.IsScammer)
            {
				Game.SendNotifForMessage(o_refId, msg.msg);
            }
        }
		// sendNotif also acts as the push flag, so sendNotif=false keeps the message out of the
		// opponent's database node.
		syncNewMessages(isBlockedByOpponent, sendNotif);

    }

	/// <summary>
	/// Returns the Ts of msgList's first entry in comparer order, or 0 when the list is empty.
	/// </summary>
	public long getMaxTimestampInMessageList()
	{
		IList<Message> msgs = msgList.Values;
		if (msgs.Count == 0)
			return 0;
		else	
			return msgs[0].Ts;
	}



	/// <summary>
	/// Returns true when either file format was found and read, and false when neither exists.
	/// </summary>
	public bool Load()
	{
		chatLoadedLocally = false;
		try
		{

			// Table format. Try V2 first.
			String chatJson = Util.LoadTextFromFile("chatV2_" + chatId, true);
			
			if (!String.IsNullOrEmpty(chatJson))
			{
				JSONObject jsonObject = new JSONObject(chatJson);

				chatId = jsonObject.GetField("id").str;
				// The list is one string that uses the "[:]" and "[*]" separators Save writes.
				msgList = DeserialiseMsgObj(PSUtil.ConvertStringToStringDictionary(jsonObject.GetField("list").str,"[:]","[*]"));

				// TryParse writes 0 on failure, so a bad "lsm" becomes 0, not -1.
				Int64.TryParse(jsonObject.GetField("lsm").str, out lastServerMessageReceived);
				Int32.TryParse(jsonObject.GetField("unreadCount").str, out unreadCount);
				tmpMsgList = DeserialiseMsgObj(PSUtil.ConvertStringToStringDictionary(jsonObject.GetField("tmpList").str,"[:]","[*]"));

				// A SortedList cannot change while it is enumerated, so indices are gathered first
				// and removed from the highest down. For synced entries at 1 and 3, removing 3
				// first leaves index 1 still valid.
				List<int>  delindex = new List<int> ();
				int j = 0;
				foreach (KeyValuePair<long, Message> pair in tmpMsgList)
				{
					if (pair.Value.Synced) {
						delindex.Add (j);
					}
					j++;
				}

				for (int i = delindex.Count - 1; i >= 0;i--) {
					tmpMsgList.RemoveAt (delindex[i]);
				}

				// Comes from msgList, not tmpMsgList.
				lastMessageWritten = getMaxTimestampInMessageList ();

				chatLoadedLocally = true;
				return true;

			}

			// Fallback to old format.
			System.Object obj = Util.LoadFromFile("chat_" + chatId);

			if (obj != null)
			{
				Dictionary<string, System.Object> chatObj = (Dictionary<string, System.Object>)obj;

				chatId = chatObj["id"].ToString();
				// Direct casts: a missing key or a wrong type throws, and the catch below handles
				// it.
				msgList = (SortedList<long, Message>)chatObj["list"];
				tmpMsgList = (SortedList<long, Message>)chatObj["tmpList"];
				List<int>  delindex = new List<int> ();
				int j = 0;
				foreach (KeyValuePair<long, Message> pair in tmpMsgList)
				{
					if (pair.Value.Synced) {
						delindex.Add (j);
					}
					j++;
				}

				for (int i = delindex.Count - 1; i >= 0;i--) {
					tmpMsgList.RemoveAt (delindex[i]);
				}
				
				lastServerMessageReceived = (long)chatObj["lsm"];
				lastMessageWritten = getMaxTimestampInMessageList ();
				if (chatObj.ContainsKey("unreadCount"))
				{
					unreadCount = (int)chatObj["unreadCount"];
				}
				else
				{
					unreadCount = 0;
				}

				chatLoadedLocally = true;
				return true;
			}
		}
		catch(Exception)
		{
			PSUtil.ThrowException("Serialization exception on Chat");
		}
		// Also reached when no file exists, so a later Save can create the V2 file.
		chatLoadedLocally = true;
		return false;
	}

	public void Save()
	{
		if (!chatLoadedLocally || chatSaveInProgress)
			return;

		chatSaveInProgress = true;

		JSONObject o = new JSONObject();
		o.AddField("id", chatId);
		o.AddField("list", PSUtil.ConvertAnyDictToString(SerializeMsgObj(msgList), "[:]", "[*]"));
		o.AddField("lsm", lastServerMessageReceived.ToString());
		o.AddField("tmpList", PSUtil.ConvertAnyDictToString(SerializeMsgObj(tmpMsgList), "[:]", "[*]"));
		o.AddField("unreadCount", unreadCount.ToString());
		

		// Always the V2 name, so the next Load takes the V2 branch and ignores the old file.
		Util.WriteTextToFile("chatV2_" + chatId, o.Print());
		chatSaveInProgress = false;
	}

	public Dictionary<string, string> SerializeMsgObj(SortedList<long, Message> msgList)
	{
		Dictionary<string, string> retList = new Dictionary<string, string>();

		foreach(KeyValuePair<long, Message> kvp in msgList)
		{
			retList.Add(kvp.Key.ToString(),kvp.Value.EncodeData());
		}

		return retList;
	}

	public SortedList<long, Message> DeserialiseMsgObj(Dictionary<string, string> msgList)
	{
		SortedList<long, Message> retList = new SortedList<long, Message>(new ReverseComparer<long>());

		foreach (KeyValuePair<string, string> kvp in msgList)
		{

			long key;
			// An unparsable key becomes 0, and two keys that parse alike make Add throw.
			long.TryParse(kvp.Key, out key);

			Message val = Message.DecodeData(kvp.Value);
			retList.Add(key, val);

        }

		return retList;
	}

	/// <summary>
	/// isBlocked and pushMessagetoOpponentDb only gate the database push. Every unsynced message is
	/// still copied into msgList.
	/// </summary>
	public void syncNewMessages(bool isBlocked
        ,bool pushMessagetoOpponentDb = false)
	{
		String o_refId_l = o_refId; 

		bool changed = false;
		foreach (KeyValuePair<long, Message> pair in tmpMsgList)
		{
			Message msg = pair.Value;
			if (!msg.Synced)
            {
				
				// The message may already be present, for example after a Load.
				if (!msgList.ContainsKey(msg.Ts))
				{
					msgList.Add(msg.Ts, msg);
					Messenger.dirtyBit = true;
				}
				// Also push the msg to the database.
				if (!isBlocked && pushMessagetoOpponentDb 
                    && !o_refId_l.Contains("%BOT%") && !o_refId_l.Contains("%SOLOPLAY%") 
                    && !o_refId_l.Equals("%D0FTUEBOT%") && !Game.IsScammer) {
					JSONObject DatabaseObject = new JSONObject ();
					DatabaseObject.AddField ("encoded",msg.getMinimalMessage());

					JSONObject timestampObject = new JSONObject();
					// Firebase's {".sv":"timestamp"} server value, resolved when the server stores
					// the node.
					timestampObject.AddField(".sv", "timestamp");
					DatabaseObject.AddField("st", timestampObject);

					string json = DatabaseObject.ToString ();

					if(dbRef != null)
                    {
						// Push creates a unique child key under the opponent's node. The write
						// task is not awaited.
						var tmp = dbRef.Child ("chats/chat_st/").Child (o_refId_l).Push ();
						tmp.SetRawJsonValueAsync (json);
					}

				}

				
				// Marked synced whether or not it was pushed, so later calls never push it again.
				msg.Synced = true;
				changed = true;
			}
		}
		if (changed)
			Save();

	}



	#region Delete Chat

	/// <summary>
	/// Clears the current user's own chat_st node, the one other chats push into. Needs a SyncId
	/// and a database reference.
	/// </summary>
	public static void DeleteSelfChat()
	{
		if (!string.IsNullOrEmpty(UserWrapper.SyncId) && dbRef != null)
		{
			dbRef.Child("chats/chat_st/").Child(UserWrapper.SyncId).RemoveValueAsync();
		}
	}

	#endregion

}
