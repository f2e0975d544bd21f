/*
 * On Start, points the Firebase app at the chat database URL for the editor, takes the root
 * reference and turns off keep-synced. It then hands the reference to Chat and to Messenger, which
 * cannot write until Start has run. getNewChatMessages subscribes childAdded to the messages under
 * "chats/"+chatId, ordered by ts from startTime.
 */
using Firebase.Database;
using UnityEngine;
using Firebase.Unity.Editor;

namespace Firebase
{
    public class FirebaseDB : MonoBehaviour
    {
        private static DatabaseReference dbRef;

        void Start()
        {
            FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://chat-database.example/");
            dbRef = FirebaseDatabase.DefaultInstance.RootReference;
            dbRef.KeepSynced(false);
            Chat.setDatabaseRef(dbRef);
            Messenger.DbRef = dbRef;
        }

        public static DatabaseReference getDBRef()
        {
            return dbRef;
        }

        private void getNewChatMessages(string chatId, long startTime)
        {
            FirebaseDatabase.DefaultInstance.GetReference("chats/" + chatId)
              .OrderByChild("ts").StartAt(startTime).ChildAdded += childAdded;
        }

        public void childAdded(object sender, ChildChangedEventArgs args)
        {
            if (args.DatabaseError != null)
            {
                Debug.Log(args.DatabaseError.Message);
                return;
            }
            DataSnapshot snap = args.Snapshot;
            // The snapshot value must be a dictionary holding "msg"; otherwise the cast or the key
            // lookup throws.
            var j = (System.Collections.Generic.Dictionary<string, object>)snap.Value;
            Debug.Log(j["msg"]);
        }
    }
}
