/*
 * Persistent receiver for messages from the native side: notification clicks, dynamic links and
 * locally saved notification data. Notification data gathers in notifData, saved file lines first
 * and then the clicked payload, and goes to FirebaseNotificationInitializer when that exists.
 * Background workers build the dictionary trie first and only then load friends data.
 */
using AlgoLib;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel;

public class IntentReceiver : MonoBehaviour
{
	public static IntentReceiver instance;
	private StringListScriptableObject prefixScriptableObject = null;
	public DictionaryScriptableObject trieScriptableObject  = null;
	/// <summary>
	/// Grows with each click and each saved file line until ResetData clears it.
	/// </summary>
	public List<string> notifData;

	private bool dictionaryLoaded = false;

	public bool DictionaryLoaded => dictionaryLoaded;
	public static string dynamicLinkData = "";
	public static string internalPath = string.Empty;
	
	void Awake ()
	{
		// Keeps this object across scene loads; instance points at the latest object to wake.
		DontDestroyOnLoad (this);
		instance = this;
		notifData = new List<string>();
	}
	
	void Start(){
		// A saved INTERNAL_PATH takes precedence over the default persistent data path.
		if(PlayerPrefs.HasKey("INTERNAL_PATH")){
			internalPath = PlayerPrefs.GetString("INTERNAL_PATH");
		}
		else{
			internalPath = Application.persistentDataPath;
		}
    }
	void LoadFriendsInBackground() {
		var worker = new BackgroundWorker ();
		worker.DoWork += LoadFriends;
		worker.RunWorkerCompleted += FriendsLoadingCompleted;
		worker.RunWorkerAsync ();
    }

	private void LoadFriends(object sender, DoWorkEventArgs e) {
		FriendsDataManager.Load();
	}

	private void FriendsLoadingCompleted(object sender, RunWorkerCompletedEventArgs e) {
		Debug.Log("Friends data local load complete");
	}

	public void NotifClickReceiver(string s){
		Debug.Log("Notif data received " + s);
	
		// Saved lines are added before the clicked payload, so the handler sees them first.
		LoadSilentDataReceived();
		
		notifData.Add(s);
		// If the initializer is not up yet, the data stays in notifData for a later call.
		if(FirebaseNotificationInitializer.instance != null){
			LocalNotifHandler.instance.CreateBotStartedGames(false);
			FirebaseNotificationInitializer.instance.NotifDataHandler(notifData);
		}
	}

	public void LoadSilentDataReceived(){
		if(PlayerPrefs.HasKey("INTERNAL_PATH")){
			// Reads each line as one entry, then deletes the file so it is not read twice; the
			// block below does the same for the file under persistentDataPath.
			string path = PlayerPrefs.GetString("INTERNAL_PATH") + "/firebaseInfo.dat";
			if(File.Exists(path)){
				var sr = new StreamReader(path);
				while (!sr.EndOfStream){
					string info = sr.ReadLine();
					notifData.Add(info);
				}
				sr.Close();
				File.Delete(path);
			}
		}
		// If INTERNAL_PATH names the same folder, the block above has already deleted this file,
		// so nothing more is read.
		if(File.Exists(Application.persistentDataPath + "/firebaseInfo.dat")){
			var sr = new StreamReader(Application.persistentDataPath + "/firebaseInfo.dat");
			while (!sr.EndOfStream){
				string info = sr.ReadLine();
				notifData.Add(info);
			}
			sr.Close();

			File.Delete(Application.persistentDataPath + "/firebaseInfo.dat");
		}
	}
	
	public void ResetData(){
		notifData.Clear();
	}

	private void LoadTrieInBackground() {
		// Loads the word list on the calling thread before starting the worker, which then reads
		// it on a background thread.
		trieScriptableObject = (DictionaryScriptableObject)WarsAssetLoader.LoadAsset(trieScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, "dictionarySmall", "popupassetbundle");
		var worker = new BackgroundWorker ();
		worker.DoWork += LoadTrie;
		worker.RunWorkerCompleted += TrieLoadingComplete;
		worker.RunWorkerAsync ();
	}

	void TrieLoadingComplete(object sender, RunWorkerCompletedEventArgs e){
		// The friends load starts only after the trie worker completes.
		LoadFriendsInBackground ();
	}

	public void LoadTrie(object sender, DoWorkEventArgs e){
		// Each word maps to its index plus one, so the first word gets 1. A repeated word keeps
		// its first index and is logged.
		Trie<int> trieData = new Trie<int>();
		long curTime = PSUtil.GetCurrentTimestampInMs();
		for (int i = 0; i < trieScriptableObject.words.Length; i++) {
			var str = trieScriptableObject.words[i];
			if (trieData.ContainsKey(str)) {
				Debug.LogError("Duplicate key in Trie load: " + str);
			}
			else {
				trieData.Add(str, i + 1);
			}
		}

		Debug.LogWarning("total time taken to load dictionary = " + (PSUtil.GetCurrentTimestampInMs() - curTime));
		GameController.DictionaryTrie = trieData;
		// Set after GameController.DictionaryTrie is assigned, so DictionaryLoaded being true
		// means the trie is in place.
		dictionaryLoaded = true;
	}

	public void HandleDynamicLinkReceivedFromIntent(string data){
		dynamicLinkData = data;

		// When the app is not loaded yet, the link stays in dynamicLinkData for later handling;
		// otherwise it is handled now and cleared.
		if(UIController.instance != null && UIController.instance.AppLoaded){
			FirebaseDynamicLink.instance.HandleDynamicLinkReceivedManually(dynamicLinkData);
 			dynamicLinkData = "";
		}
	}
}
