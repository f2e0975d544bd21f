/*
 * Holds one conversation with another user, whose refid is o_refId; chatId is derived from that
 * refid through Util.GetChatId. Messages sit in two newest-first lists keyed by timestamp:
 * tmpMsgList for outgoing messages and msgList for the history. addChatMessage queues a message
 * and calls syncNewMesssages. That method moves unsynced messages into msgList, pushes them to
 * Firebase unless the sender is blocked, marks them synced and saves. Load and Save persist the
 * state to a "chat_"+chatId file. setDatabaseRef must run before any sync or DeleteSelfChat,
 * because both use dbRef.
 */
using Firebase;
using Firebase.Database;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase
{
    [System.Serializable]
    public class ReverseComparer<T> : IComparer<T> where T : System.IComparable<T>
    {
        public int Compare(T obj1, T obj2)
        {
            // Negating CompareTo reverses the order. For example, keys 5, 9 and 7 iterate as 9, 7,
            // 5.
            return -obj1.CompareTo(obj2);
        }
    }

    public class Chat
    {
        private static Firebase.Database.DatabaseReference dbRef=null;
        /// <summary>
        /// Keys are message timestamps, so index 0 holds the newest message. SortedList.Add throws
        /// ArgumentException when a second message has the same timestamp.
        /// </summary>
        private SortedList<long, Message> msgList = new SortedList<long, Message>(new ReverseComparer<long>());
        private SortedList<long, Message> tmpMsgList = new SortedList<long, Message>(new ReverseComparer<long>());
        /// <summary>
        /// Stored and restored under "lsm"; no other code in this class reads or changes it.
        /// </summary>
        private long lastServerMessageReceived = -1;
        private long lastMessageWritten = -1;
        private string chatId = "";
        private string o_refId = "";
        private int unreadCount = 0;
        private bool subscribedForNewMessages = false;
        

        public Chat(string refid)
        {
            this.o_refId = refid;
            this.chatId = Util.GetChatId(o_refId);
        }

        public int UnreadCount
        {
            get
            {
                return this.unreadCount;
            }
            set
            {
                this.unreadCount = value;
            }
        }

        public bool SubscribedForNewMessages
        {
            get
            {
                return this.subscribedForNewMessages;
            }
            set
            {
                this.subscribedForNewMessages = value;
            }
        }

        public string ChatId
        {
            get
            {
                return chatId;
            }
            set
            {
                chatId = value;
            }
        }

        public SortedList<long, Message> MsgList
        {
            get
            {
                return msgList;
            }
            set
            {
                this.msgList = value;
            }
        }

        public static void setDatabaseRef(Firebase.Database.DatabaseReference dbRef)
        {
            Chat.dbRef = dbRef;
        }

        public void loadAndStartMonitoring()
        {
            this.Load();
        }

        /// <summary>
        /// The other user's profile is checked for the current user in its blocked list. When
        /// blocked, no notification or push happens, but the message is still added locally and
        /// marked synced. A sendNotif of false switches the sync into push-to-own-node mode:
        /// messages go under the current user's refid and skip msgList.
        /// </summary>
        public void addChatMessage(Message msg, bool sendNotif = true)
        {
            msg.ChatId = chatId;
            // Firebase fills this placeholder with its own timestamp when it writes the value.
            msg.st = ServerValue.Timestamp;
            tmpMsgList.Add(msg.Ts, msg);
            lastMessageWritten = msg.Ts;
            ProfileData profile = ProfileManager.instance.getProfileData(o_refId, false, false);
            bool blockStatus = profile.BlockedRefids.Contains(User.RefId);
            if (!blockStatus) {
                if (sendNotif) {
                    Game.SendNotifForMessage(o_refId, msg.msg);
                }
            }
            syncNewMesssages(blockStatus, !sendNotif);
        }

        /// <summary>
        /// With the reverse ordering, index 0 is the largest key. For example, keys 100 and 250
        /// return 250, and an empty list returns 0.
        /// </summary>
        public long getMaxTimestampInMessageList()
        {
            
            IList<Message> mList = msgList.Values;
            if(mList.Count == 0) return 0;
            return mList[0].Ts;
        }

        /// <summary>
        /// Expects a dictionary with "id", "list", "tmpList", "lsm" and an optional "unreadCount"
        /// (older files without it get 0). Entries already synced are dropped from tmpMsgList, so
        /// only unsent messages stay for retry. Returns false when no file exists. A bad cast or a
        /// missing key is caught and reported through Util.ThrowException.
        /// </summary>
        public bool Load()
        {
            try
            {
                object o = Util.LoadFromFile("chat_" + chatId);
                if (o != null)
                {
                    Dictionary<string, object> dictData = (Dictionary<string, object>)o;
                    this.chatId = dictData["id"].ToString();
                    this.msgList = (SortedList<long, Message>)dictData["list"];
                    this.tmpMsgList = (SortedList<long, Message>)dictData["tmpList"];
                    List<int> removableIndexes = new List<int>();
                    int c = 0;
                    foreach (KeyValuePair<long, Message> kvp in tmpMsgList)
                    {
                        if (kvp.Value.Synced)
                        {
                            removableIndexes.Add(c);
                        }
                        c++;
                    }

                    // Removing from the back keeps earlier indexes valid. For example, with synced
                    // entries at 0 and 2, index 2 is removed before index 0; going forward,
                    // removing index 0 would shift entry 2 down to index 1.
                    for (int i = removableIndexes.Count - 1;i>=0;i--)
                    {
                        tmpMsgList.RemoveAt(removableIndexes[i]);
                    }

                    this.lastServerMessageReceived = (long)dictData["lsm"];
                    this.lastMessageWritten = getMaxTimestampInMessageList();
                    if (dictData.ContainsKey("unreadCount"))
                    {
                        // Unboxing needs an exact int, which Save writes.
                        this.unreadCount = (int)dictData["unreadCount"];
                    }
                    else
                    {
                        this.unreadCount = 0;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                Util.ThrowException("Serialization exception on Chat");
            }

            return false;
        }

        public void Save()
        {
            Debug.Log("save message called");
            // The keys must match the ones Load reads.
            Dictionary<string, object> dictData = new Dictionary<string, object>();            
            dictData.Add("id", chatId);
            dictData.Add("list", msgList);
            dictData.Add("lsm", lastServerMessageReceived);
            dictData.Add("tmpList", tmpMsgList);
            dictData.Add("unreadCount", unreadCount);
            Util.WriteToFile("chat_" + chatId, dictData);
        }

        public void syncNewMesssages(bool isBlocked, bool pushMessagetoUserDb=false)
        {
            string rid = string.Empty;
            Debug.Log("Synching New Messages");
            bool updated = false;
            // Runs newest first and stops at the first entry that is already synced, so only
            // unsynced messages newer than it are sent. In normal mode, messages from other
            // senders are only logged.
            foreach(KeyValuePair<long, Message> entry in tmpMsgList)
            {
                Message m = entry.Value;
                if (m.refId == User.RefId || pushMessagetoUserDb) {
                    if (!m.Synced) {                        

                        if (!pushMessagetoUserDb)
                        {
                            if (!msgList.ContainsKey(m.Ts))
                            {
                                msgList.Add(m.Ts, m);
                                Messenger.dirtyBit = true;
                            }
                        }
                        if (!isBlocked) {
                            JSONObject messageJson = new JSONObject();
                            messageJson.AddField("encoded", m.getMinimalMessage());
                            JSONObject stJson = new JSONObject();
                            // ".sv":"timestamp" is the Firebase placeholder for a server
                            // timestamp.
                            stJson.AddField(".sv", "timestamp");
                            messageJson.AddField("st", stJson);
                            string jsonstring = messageJson.ToString();
                            if (pushMessagetoUserDb)
                                rid = User.RefId;
                            else
                                rid = o_refId;
                            Debug.Log("Push rid is: " + rid);
                            // Push() adds a child with a generated key under the chosen refid's
                            // node.
                            DatabaseReference chatRef = dbRef.Child("chats/chat_st/").Child(rid).Push();
                            chatRef.SetRawJsonValueAsync(jsonstring);
                        }
                        // The message is marked synced as soon as the write is issued, or right
                        // away when the sender is blocked. A blocked message is therefore never
                        // sent later.
                        m.Synced = true;
                        updated = true;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    Debug.LogError("issue raised while syncing");
                }
            }
            // The file is rewritten only when at least one message changed.
            if (updated) {
                Save();
            }
        }
        public static void DeleteSelfChat()
        {
            // Removes the whole node under the current user's refid, and does nothing when the
            // refid is null or empty.
            if (!string.IsNullOrEmpty(User.RefId))
            {
                dbRef.Child("chats/chat_st/").Child(User.RefId).RemoveValueAsync();
            }
        }
    }
}
