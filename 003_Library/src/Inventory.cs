/*
 * Keeps the set of owned theme ids, saves it as JSON in a local file and syncs it with the game
 * server. Load restores the set and flags. SyncToServer fetches once, and afterwards pushes local
 * changes whenever dirtyBit is set. ResponseHandler merges the replies. Themes 0 and 1 are added
 * whenever theme 0 is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Inventory {
	#region Variables

	private const string FILE_INVENTORY = "inventory.dat";

	private const string ACTION_GET_INVENTORY = "getInventory";
	private const string ACTION_UPDATE_INVENTORY = "update";
	
	private const string DELIMETER = "|";
	
	private static HashSet<int> themes = new HashSet<int>();
	/// <summary>
	/// Set when the local themes differ from what the server last confirmed; cleared only by an
	/// update reply after which no local themes had to be added back.
	/// </summary>
	private static bool dirtyBit = false;
	/// <summary>
	/// Set after any get reply, success or failure, so later syncs push instead of fetching.
	/// </summary>
	private static bool inventoryFetched = false;
	#endregion

	public static void Load() {
		string data = string.Empty;
		try {
			data = Util.LoadTextFromFile(FILE_INVENTORY, true);
		}
		catch (Exception exception) {
			// A read failure leaves data empty, so Load falls through to the defaults.
			Debug.LogError("Could not load contents from bubble pop file : " + exception.Message);
		}

		if (!string.IsNullOrEmpty(data)) {
			JSONObject dataObj = new JSONObject(data, -2, false, false);
			// thm holds the ids as one string separated by "|", the same delimiter Save writes
			// with.
			themes = PSUtil.ConvertStringToIntHashset(dataObj.GetField("thm").str, DELIMETER);
			dirtyBit = dataObj.GetField("dirtyBit").b;
			inventoryFetched = dataObj.GetField("inventoryFetched").b;
		}

		// Runs even after a successful load, so a saved set without theme 0 gains 0 and 1 and is
		// marked dirty.
		CheckAndLoadDefaultThemes();
	}

	public static void Save() {
		JSONObject gameObj = new JSONObject();
		gameObj.AddField("thm", PSUtil.ConvertIntHashsetToString(themes, DELIMETER));
		gameObj.AddField("dirtyBit", dirtyBit);
		gameObj.AddField("inventoryFetched", inventoryFetched);
		// State reaches the file only when Save is called; the methods here that change state do
		// not save.
		Util.WriteTextToFile(FILE_INVENTORY, gameObj.Print(false));
	}

	public static void SyncToServer(){
		// Until a get reply arrives, every sync asks for the server list instead of sending the
		// local themes.
		if (!inventoryFetched){
			GetInventoryData();
		}
		else if (dirtyBit){
			UpdateInventoryData();
		}
	}
	
	public static void UpdateInventoryData(){
		JSONObject dataObj = new JSONObject();
		dataObj.AddField("thm", PSUtil.ConvertIntHashsetToString(themes, DELIMETER));

		// Sending does not clear dirtyBit; ResponseHandler decides that from the reply.
		ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, ACTION_UPDATE_INVENTORY, "inventory", dataObj, true, true);
	}

	public static void GetInventoryData(){
		if (UserWrapper.SyncId == "") {
			Debug.LogWarning("Cannot send request with empty refid");
			return;
		}

		JSONObject dataObj = new JSONObject();
		ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, ACTION_GET_INVENTORY, "inventory", dataObj, true, true);
	}

	public static void ResponseHandler(string data){
		JSONObject dataObj = new JSONObject(data, -2, false, false);
		string action = dataObj.GetField("a").str;
		bool status = dataObj.GetField("s").b;
		
		if (status && action == ACTION_UPDATE_INVENTORY){
			JSONObject incomingDataObj = dataObj.GetField("d");
			// Keeps local ids the server lacks. With local {0, 1, 5} and server {0, 1},
			// localThemes ends as {5}, themes becomes {0, 1, 5}, and dirtyBit stays true for the
			// next sync.
			HashSet<int> localThemes = new HashSet<int>(themes);
			ConsumeServerJson(incomingDataObj);
			localThemes.ExceptWith(themes);
			themes.UnionWith(localThemes);
			dirtyBit = localThemes.Count > 0;
		}
		else if (action == ACTION_GET_INVENTORY)
		{
			if (status){
				JSONObject incomingDataObj = dataObj.GetField("d");
				ConsumeServerJson(incomingDataObj);
			}
			else {
				// A failed get still ends with inventoryFetched set to true, keeping the local set
				// plus the defaults.
				CheckAndLoadDefaultThemes();
			}
			inventoryFetched = true;
		}
	}
	
	private static void ConsumeServerJson(JSONObject dataObj){
		
		JSONObject inventoryJSON = dataObj.GetField("inventory");
		
		// The inventory field arrives as a string that holds escaped JSON; backslashes are
		// stripped before it is parsed again.
		string inventoryString = inventoryJSON.str.Replace("\\", "");
		
		inventoryJSON = new JSONObject(inventoryString, -2, false, false);
		
		
		if (inventoryJSON.HasField("thm")){
			// The server list replaces the local one; after an update, ResponseHandler adds
			// back the themes that were added while the request was on its way.
			themes = PSUtil.ConvertStringToIntHashset(inventoryJSON.GetField("thm").str, DELIMETER);
		}
	}

	public static void ResetData() {
		themes.Clear();
		inventoryFetched = false;
	}
	
	public static void CheckAndLoadDefaultThemes(){
		// Theme 0 serves as the sign that the defaults were added; theme 1 is added along with it.
		if (themes.Contains(0))
			return;

		themes.Add(0);
		themes.Add(1);
		dirtyBit = true;
	}

	public static void AddTheme(int themeId){
		// Repeat adds are ignored and leave dirtyBit unchanged.
		if (themes.Contains(themeId))
			return;

		themes.Add(themeId);
		dirtyBit = true;
	}

	public static bool HasTheme(WELREREN.WELRERENThemes theme){
		return themes.Contains((int)theme);
	}

	public static int ThemeCount(){
		return themes.Count;
	}
}
