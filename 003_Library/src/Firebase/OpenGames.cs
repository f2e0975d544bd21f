/*
 * Keeps a per-player record of when each open multiplayer game was last moved, kept both in a
 * local file and under the Realtime Database path mpgames_st2. A single lazily created instance
 * loads the map from disk. After a move, UpdateOpponentData writes a small entry into the
 * opponent's node and records the move time in the local map. subscribeForNewData listens to the
 * player's own node for entries newer than lastGameUpdateFetched. The handlers compare each entry
 * with the map and the loaded games, then sync the game, record it or fetch it. Save removes
 * finished games and writes the map to disk, including the fetch watermark under "lf".
 */
using Firebase.Database;
using System.Collections.Generic;
using UnityEngine;


	public class OpenGames
	{

		private static OpenGames openGames = null;
		private const string FILENAME = "nextmoves.dat";
		/// <summary>
		/// Maps game id to its last move time as a boxed long, plus the reserved key "lf" for the
		/// watermark. The (long) casts elsewhere depend on every value being stored as a long.
		/// </summary>
		private Dictionary<string, object> openGamesDictionary = new Dictionary<string, object> ();
		/// <summary>
		/// Counter used only by setState.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Player id whose node is currently watched; subscribeForNewData reads it to detach the
		/// old listener.
		/// </summary>
		public string refId = null;
		/// <summary>
		/// Largest server timestamp seen in a child event. Only Save writes it to disk, so values
		/// seen since the last Save are lost on restart.
		/// </summary>
		public long lastGameUpdateFetched = 0;
		private Query childQuery = null;

		public OpenGames ()
		{
		}

		/// <summary>
		/// Subscribes only when the running total equals exactly 2. For example, calls with 1 and
		/// then 1 subscribe once, but a single call with 3 skips past 2 and never subscribes.
		/// </summary>
		public void setState (int count)
		{
			state += count;
			if (state == 2) {
				subscribeForNewData ();
			}
		} 

		/// <summary>
		/// The register flag only matters on the first call, which creates and loads the instance;
		/// later calls return the existing one unchanged.
		/// </summary>
		public static OpenGames getOpenGames (bool register = false)
		{
			if (openGames != null) {
				return openGames;
			}

			openGames = new OpenGames ();
			openGames.Load (register);
			return openGames;
		}

		public void Load (bool register)
		{
			Debug.Log ("loading open games");
			object o = Util.LoadFromFile (FILENAME);
			if (o != null) {
				openGamesDictionary = (Dictionary<string, object>)o;
				// Restores the watermark before any subscription, so the query built below starts
				// after entries already handled.
				if (openGamesDictionary.ContainsKey ("lf")) {
					lastGameUpdateFetched = (long)openGamesDictionary ["lf"];
				}
			}
			// Subscribing here, after the file is read, makes the query use the loaded watermark
			// instead of 0.
			if (register) {
				subscribeForNewData ();
			}
		}

		/// <summary>
		/// The last move time stored for a game, 0 when the game is not in the list.
		/// </summary>
		public long GetLastPlayedForGame (string gameId)
		{
			return openGamesDictionary.ContainsKey (gameId) ? (long)openGamesDictionary [gameId] : 0;
		}

		/// <summary>
		/// Writes the open games this player moved last in to the opponents' lists, so games played
		/// before the list was kept reach it too. Games already stored as up to date are skipped.
		/// </summary>
		public void WriteOldDataToDB ()
		{
			if (UIController.instance == null || UIController.instance.mlGameList == null) {
				return;
			}
			// Iterates over an array taken from the list rather than the list itself.
			foreach (MultiPlayerGame game in UIController.instance.mlGameList.ToArray ()) {
				if (!game.GameOver && game.LastPlayedBy == User.RefId) {
					UpdateOpponentData (game);
				}
			}
		}

		public void UpdateLastPLayedForGame (MultiPlayerGame gameObj)
		{
			openGamesDictionary [gameObj.GameId] = gameObj.LastPlayed;
		}

		/// <summary>
		/// When this player made the last move and the stored time is at least the game's time, the
		/// opponent already has this move, so the method returns without writing. When the opponent
		/// moved last, the entry is always written.
		/// </summary>
		public void UpdateOpponentData (MultiPlayerGame gameObj)
		{
			if (gameObj.LastPlayedBy == User.RefId) {
				if (openGamesDictionary.ContainsKey (gameObj.GameId) &&
				((long)openGamesDictionary [gameObj.GameId] >= gameObj.LastPlayed)) {
					//no need to update
					return;
				}
			}
			Dictionary<string, object> val = new Dictionary<string, object> ();
			JSONObject jsonObj = new JSONObject ();
			jsonObj.AddField ("gi", gameObj.GameId);
			jsonObj.AddField ("lp", gameObj.LastPlayed);


			JSONObject jsonServerTS = new JSONObject ();
			// The ".sv": "timestamp" value is the Firebase server-value placeholder, which the
			// server replaces with its own time. This "st" field is what the listener orders by
			// and filters on.
			jsonServerTS.AddField (".sv", "timestamp");
			jsonObj.AddField ("st", jsonServerTS);

			val.Add (gameObj.GameId, gameObj.LastPlayed);
			string oppRefId = gameObj.GetOpponentRefId ();
			string gameType = FriendsDataManager.TypeOfFriend (oppRefId);
			// For these opponent ids the entry goes to the player's own node. Bot games are only
			// recorded locally and never written to the database.
			if (oppRefId == "na" || oppRefId == "fna") {
				//community game
				oppRefId = User.RefId;
			} else if (gameType == "solo" || gameType == "multi_bot") {
				//bots' games
				UpdateLastPLayedForGame (gameObj);
				return;
			}
			FirebaseDB.getDBRef ().Child ("mpgames_st2").Child (oppRefId + "/" + gameObj.GameId).SetRawJsonValueAsync (jsonObj.ToString ());
			UpdateLastPLayedForGame (gameObj);
		}


		/// <summary>
		/// Deletes the player's own entry, then notifies a real opponent. UpdateOpponentData runs
		/// while the local entry still exists, so its early-return check uses the stored time. The
		/// entry is removed afterwards, undoing the time that call just recorded.
		/// </summary>
		public void removeGame (MultiPlayerGame game)
		{
			FirebaseDB.getDBRef ().Child ("mpgames_st2").Child (User.RefId).Child (game.GameId).RemoveValueAsync ();
			string removeOppRefId = game.GetOpponentRefId ();
			if (removeOppRefId != "na" && removeOppRefId != "fna") {
				UpdateOpponentData (game);
			}
			openGamesDictionary.Remove (game.GameId);
		}

		/// <summary>
		/// Unlike removeGame, this leaves the opponent's node untouched.
		/// </summary>
		public void removeOldInvitableGame (MultiPlayerGame game)
		{
			FirebaseDB.getDBRef ().Child ("mpgames_st2").Child (User.RefId).Child (game.GameId).RemoveValueAsync ();
			openGamesDictionary.Remove (game.GameId);
		}

		/// <summary>
		/// Changes only the database; the local map keeps any entry for the game.
		/// </summary>
		public void RemoveGameFromOpponentsList (string gameId, string oppRefId)
		{
			FirebaseDB.getDBRef ().Child ("mpgames_st2").Child (oppRefId).Child (gameId).RemoveValueAsync ();
		}

		/// <summary>
		/// Cleanup runs first so pruned games are not written. Setting "lf" afterwards is harmless
		/// because cleanup skips that key.
		/// </summary>
		public void Save ()
		{
			//clean up the list
			CleanUpOldGames ();
			openGamesDictionary ["lf"] = lastGameUpdateFetched;
			Util.WriteToFile (FILENAME, openGamesDictionary);
		}

		public void subscribeForNewData (string tmp_refid = null)
		{
			Debug.LogWarning("**Subscribe new open games data");

			if (tmp_refid == null) {
				tmp_refid = User.RefId;
			}
			if (refId != null) {
				// Detaches the whole-node handler from the node that was previously watched.
				FirebaseDatabase.DefaultInstance.GetReference ("mpgames_st2/" + refId).ValueChanged -= HandleValueChanged;
			}
			// Removes both handlers before building a new query, so switching players or
			// re-subscribing does not deliver each event twice.
			if (childQuery != null) {
				childQuery.ChildChanged -= HandleChildChanged;
				childQuery.ChildAdded -= HandleChildChanged;
				childQuery = null;
			}
			refId = User.RefId;
			if (refId != "") {
				
				childQuery = FirebaseDatabase.DefaultInstance.GetReference ("mpgames_st2/" + refId)
							.OrderByChild ("st").StartAt(lastGameUpdateFetched + 1);
				childQuery.ChildChanged += HandleChildChanged;
				
				// New and changed entries go to the same handler, because both just carry a newer
				// move time for a game.
				childQuery.ChildAdded += HandleChildChanged; 
			}
		}



		private void HandleEventHandler (object sender, ValueChangedEventArgs e)
		{
		}

		public void writeDummyData ()
		{
			Dictionary<string, object> dict = new Dictionary<string, object> ();
			dict.Add ("gameid", 87);
			FirebaseDB.getDBRef ().Child ("mpgames_st2").Child (User.RefId).UpdateChildrenAsync (dict);
		}

		/// <summary>
		/// Expects the snapshot to be a map of game id to move time and applies the same three-way
		/// decision as HandleChildChanged to every newer entry, looking only in mlGameList.
		/// </summary>
		void HandleValueChanged (object sender, ValueChangedEventArgs args)
		{
			Debug.Log ("****value changed called");
			if (args.DatabaseError != null) {
				Debug.LogError (args.DatabaseError.Message);
				return;
			}
			DataSnapshot snapshot = args.Snapshot;
			Dictionary<string, object> dict = (Dictionary<string, object>)snapshot.Value;
			if (dict == null) {
				Debug.Log ("No data received, returning");
				return;
			}
			List<string> newGames = new List<string> ();
			foreach (KeyValuePair<string, object> kvp in dict) {
				bool updated = true;
				if (openGamesDictionary.ContainsKey (kvp.Key)) {
					if ((long)openGamesDictionary [kvp.Key] >= (long)dict [kvp.Key]) {
						updated = false; //no need to update
					}
				}
				if (updated) {
					newGames.Add (kvp.Key);
					Debug.Log ("need to update gameid = " + kvp.Key + "," + kvp.Value + "," + openGamesDictionary.ContainsKey (kvp.Key));
				}
			}
			//We have list of game to fetch now
			if (newGames.Count > 0) {
				//create a game hash for current loaded games
				Dictionary<string, MultiPlayerGame> dictGames = new Dictionary<string, MultiPlayerGame> ();
				foreach (MultiPlayerGame mlGame in UIController.instance.mlGameList) {
					dictGames.Add (mlGame.GameId, mlGame);
				}
				foreach (string gameid in newGames) {
					bool fetchRequired = false;
					if (dictGames.ContainsKey (gameid)) {
						if (openGamesDictionary.ContainsKey (gameid)) {
							if (dictGames [gameid].LastPlayed < (long)dict [gameid]) {
								dictGames [gameid].syncToServer (true);
							}
							else{
								Debug.Log("current game data is already updated"+gameid+","+dictGames [gameid].LastPlayed);	
							}
						} else {
							if (dictGames [gameid].LastPlayed >= (long)dict [gameid]) {
								//game loaded is latest one no need to fetch
								openGamesDictionary [gameid] = dictGames [gameid].LastPlayed;
							} else {
								fetchRequired = true;
							}
						}
					} else {
						fetchRequired = true;
					}

					if (fetchRequired) {
						Debug.Log ("Fetching gameid = " + gameid);
						MultiPlayerGame.FetchNewGame (gameid);
					}
				}
          }//new game count greater than zero ends here

		}
		void HandleChildChanged (object sender, ChildChangedEventArgs args)
		{
			Debug.Log("****child changed/added called");
			if(args.DatabaseError != null) {
				Debug.LogError(args.DatabaseError.Message);
				return;
			}
			DataSnapshot snapshot = args.Snapshot;
			Dictionary<string,object> dict = (Dictionary<string,object>) snapshot.Value;
			if (dict == null) {
				Debug.Log ("No data received, returning");
				return;
			}
			string gameid = dict ["gi"].ToString ();
			long last_played = (long)(dict ["lp"]);
			long server_ts = (long)(dict ["st"]); //time used for sorting
			Debug.Log("Gameid/lp/st"+gameid+"/"+last_played+"/"+server_ts);
			// Moves the watermark forward only, so events that arrive out of order never lower it.
			if(server_ts > lastGameUpdateFetched)
			 	lastGameUpdateFetched = server_ts;
			bool updated = true;
			if (openGamesDictionary.ContainsKey (gameid)) {
				// An event is skipped when the stored time is at least lp. For example, stored 700
				// and lp 700 means nothing to do.
				if ((long)openGamesDictionary [gameid] >= last_played) {
					updated = false; //no need to update
				}
			}
			if (updated) {
				Debug.Log ("need to update gameid = " + gameid + "," + last_played + "," + openGamesDictionary.ContainsKey (gameid));
			}
			if (updated) {
				Dictionary<string, MultiPlayerGame> dictGames = new Dictionary<string, MultiPlayerGame> ();
				foreach (MultiPlayerGame mlGame in UIController.instance.mlGameList) {
					// When an id appears in both lists, the mlGameList copy is the one used.
					if (!dictGames.ContainsKey (mlGame.GameId)) {
						dictGames.Add (mlGame.GameId, mlGame);
					}
				}
				foreach (MultiPlayerGame compGame in UIController.instance.compGameList) {
					if (!dictGames.ContainsKey (compGame.GameId)) {
						dictGames.Add (compGame.GameId, compGame);
					}
				}
				bool fetchRequired = false;
				if (dictGames.ContainsKey (gameid)) {
					if (openGamesDictionary.ContainsKey (gameid)) {
						// The game is both loaded and known: for example, loaded 600 and lp 700
						// triggers syncToServer(true), while loaded 700 only logs.
						if (dictGames [gameid].LastPlayed < last_played) {
							dictGames [gameid].syncToServer (true);
						}
						else{
							Debug.Log("current game data is already updated"+gameid+","+dictGames [gameid].LastPlayed);	
						}
					} else {
						// The game is loaded but not in the map: if the loaded copy is at least as
						// new, only its time is recorded; otherwise the game is fetched.
						if (dictGames [gameid].LastPlayed >= last_played) {
							//game loaded is latest one no need to fetch
							openGamesDictionary [gameid] = dictGames [gameid].LastPlayed;
						} else {
							fetchRequired = true;
						}
					}
				} else {
					fetchRequired = true;
				}

				if (fetchRequired) {
					Debug.Log ("Fetching gameid = " + gameid);
					MultiPlayerGame.FetchNewGame (gameid);
				}
			}
	
		}

		/// <summary>
		/// Removes the game from the player's own node and the local map; the opponent's node is
		/// not touched.
		/// </summary>
		public void RemoveCompletedGame (MultiPlayerGame game)
		{
			FirebaseDB.getDBRef ().Child ("mpgames_st2").Child (User.RefId).Child (game.GameId).RemoveValueAsync ();
            openGamesDictionary.Remove (game.GameId);
		}

		public void CleanUpOldGames ()
		{
			// Keys are collected first and removed in a second loop, because the dictionary cannot
			// be changed while it is being enumerated.
			List<string> keysToRemove = new List<string> ();

			foreach (KeyValuePair<string, object> kvp in openGamesDictionary) {
				if (!kvp.Key.Equals ("lf")) {
					//ignore the lf key
					MultiPlayerGame game = UIController.instance.GetGameReferenceFromGameId (kvp.Key);
					//If game is not there OR game is over, clean it from the list
					if (game == null || game.GameOver) {
						keysToRemove.Add (kvp.Key);
					}
				}
			}
			foreach (string key in keysToRemove) {
				// Each pruned game is also deleted from the player's own node, so it does not come
				// back through the listener.
				FirebaseDB.getDBRef ().Child ("mpgames_st2").Child (User.RefId).Child (key).RemoveValueAsync ();
				openGamesDictionary.Remove (key);
			}
		}

		public void AddDummyToSelfOpenGame ()
		{
			// Builds an in-memory game in which both players are the current user and sends it
			// through UpdateOpponentData.
			MultiPlayerGame mpGame = new MultiPlayerGame ();
			mpGame.GameId = "qwertyTemp";
			mpGame.LastPlayed = Util.GetCurrentTimestamp ();
			mpGame.LastPlayedBy = "7vl";
			mpGame.Player1RefId = User.RefId;
			mpGame.Player2RefId = User.RefId;
			UpdateOpponentData (mpGame);
		}
	}//class ends
