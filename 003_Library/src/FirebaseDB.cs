/*
 * Creates the shared database root reference and gives it to Chat and Messenger, then starts their
 * data subscriptions and those of OpenGames. If Firebase is not ready at Start,
 * initializationNeeded is set so InitializeDBRefs can run later.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Database;
using System;

public class FirebaseDB : MonoBehaviour
{

    static DatabaseReference dbRef;

    public static bool initializationNeeded = false;

    // Start is called before the first frame update
    void Start()
    {
		if (FirebaseDynamicLink.firebaseInitialized)
		{
            InitializeDBRefs();
		}
		else
		{
			initializationNeeded = true;
		}
	}

    public static void InitializeDBRefs()
    {
		Firebase.FirebaseApp.GetInstance("https://YOUR_FIREBASE_PROJECT_ID.firebaseio.com/"); 

		dbRef = FirebaseDatabase.DefaultInstance.RootReference;
		// Turns off offline syncing for the whole root.
		dbRef.KeepSynced (false);

        OpenGames.getOpenGames(false).subscribeForNewData(null);
        OpenGames.getOpenGames(false).WriteOldDataToDB();

		// Chat pushes are skipped until this assignment.
		Chat.setDatabaseRef(dbRef);
		
		Messenger.DbRef = dbRef;

		Messenger.getMessenger().subscribeForNewData();
    }

    public static DatabaseReference getDBRef()
    {
        // A pending deferred setup stops this fallback, so null is returned until InitializeDBRefs
        // runs.
        if (dbRef == null && !initializationNeeded)
        {
            dbRef = FirebaseDatabase.DefaultInstance.RootReference;
        }


        return dbRef;
    }

    private void getNewChatMessages(string chatId, long startTime)
    {
        // Listens for chat children whose ts is at least startTime.
        FirebaseDatabase.DefaultInstance.GetReference("chats/" + chatId).OrderByChild("ts").StartAt(startTime).ChildAdded += new EventHandler<ChildChangedEventArgs>(childAdded);
        

    }

    public void childAdded(object sender, ChildChangedEventArgs args) {
        if (args.DatabaseError != null) {
            Debug.Log(args.DatabaseError.Message);
            return;
        }
        
        DataSnapshot snapshot = args.Snapshot;
        // Assumes each child is an object with a "msg" field. Any other shape throws at the cast
        // or the lookup.
        Dictionary<string, System.Object> _dict = (Dictionary<string, System.Object>)snapshot.Value;
        Debug.Log(_dict["msg"]);
    }
}
