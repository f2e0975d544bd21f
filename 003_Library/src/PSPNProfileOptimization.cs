/*
 * Tracks, per cross-promoted game id, whether the game is installed and whether its install reward
 * has been paid, plus the ids the player clicked, and mirrors both in PlayerPrefs.
 * SetPSPNInstallGameData seeds the map once, and MakePSPNProfileOptimizationMapFromString rebuilds
 * it from the saved string; UpdatePSPNInstallGameData refreshes install state against the device.
 * IsUserEligibleForReward, GetRewardValue and GetToasterText then read the map together with the
 * clicked list, and UpdateRewardCollectedStatus marks clicked installed games as paid and empties
 * that list. All state is static and shared by every caller; ResetData wipes both memory and
 * prefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Linq;

/// <summary>
/// UUP : Provide PN cross promotion rewards
/// This is the wrapper containing helper functions which is needed for UUP PF : 
/// </summary>
public class PSPNProfileOptimization
{
    #region PRIVATE FIELDS
    /// <summary>
    /// Holds the map serialised as comma-terminated "gameId:installed:rewarded" records; its
    /// presence also stops SetPSPNInstallGameData from seeding again.
    /// </summary>
    private const string KEY_PSPN_GAME_INSTALL_REWARD = "PSPN_GAME_INSTALL_REWARD";
    /// <summary>
    /// Holds the clicked game ids as one comma-separated list, read back through
    /// PSUtil.ConvertStringToIntList.
    /// </summary>
    private const string KEY_PSPN_PROFILE_LAST_GAME_CLICKED = "PSPN_LAST_GAME_CLICKED";
    private const string DELIMTER_COLON = ":";
    private const string DELIMETER_COMMA = ",";
    private const string REWARD_TEXT_MULTIPLE_GAMES = "Congratulation!! You have earned %REWARD% coins for  installing %GAME_NAME%";
    private const string REWARD_TEXT_SINGLE_GAME = "Congratulations! you have earned %REWARD% coins for installing other games. Keep Playing!";
    /// <summary>
    /// Coins per clicked game; GetRewardValue multiplies this by the number of clicked games
    /// installed and not yet rewarded, so two such games give 202.
    /// </summary>
    private const int REWARD_VALUE = 101;
    //key = gameId value = install and reward status of the game
    private static Dictionary<int, PSPNProfileOptimizationModel> pspnProfileOptimizationMap = new Dictionary<int, PSPNProfileOptimizationModel>();
    /// <summary>
    /// Clicked ids since the last UpdateRewardCollectedStatus; after a restart it starts empty and
    /// is reloaded lazily from prefs by IsUserEligibleForReward and SetLastClickedGameId.
    /// </summary>
    private static List<int> pspnLastGameIdsClicked = new List<int>();
    #endregion

    #region DATA STRUCTURES
    /// <summary>
    /// A struct, so every change is made on a copy and must be written back into the map, which is
    /// why each update ends with map[gameId] = model.
    /// </summary>
    private struct PSPNProfileOptimizationModel
    {
        public int gameId;
        public bool isGameInstalled;
        public bool isRewardCollected;
    }
    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// Returns true if game with specific id is installed.
    /// </summary>
    /// <param name="gameId"></param>
    /// <returns></returns>
    private static bool IsGameInstalled(int gameId)
    {
        return XpromoUtil.IsGameInstalled(gameId);
    }
    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// Set the value initially for pspnProfileOptimizationMap
    /// </summary>
    public static void SetPSPNInstallGameData(List<int> gameIdList)
    {
        // Seeding runs only while no saved string exists; a null list does nothing.
        if (gameIdList == null || PlayerPrefs.HasKey(KEY_PSPN_GAME_INSTALL_REWARD))
            return;
        int gameIdCount = gameIdList.Count;
        for (int index = 0; index < gameIdCount; index++)
        {
            PSPNProfileOptimizationModel pSPNProfileOptimizationModel = new PSPNProfileOptimizationModel();
            pSPNProfileOptimizationModel.gameId = gameIdList[index];
            pSPNProfileOptimizationModel.isGameInstalled = IsGameInstalled(pSPNProfileOptimizationModel.gameId);
            // Games installed at seeding time count as already rewarded, so only later installs
            // can earn coins.
            pSPNProfileOptimizationModel.isRewardCollected = pSPNProfileOptimizationModel.isGameInstalled;
            // Dictionary.Add throws on an id already in the map, so the list must hold distinct
            // ids not yet added.
            pspnProfileOptimizationMap.Add(pSPNProfileOptimizationModel.gameId, pSPNProfileOptimizationModel);
        }
        UpdatePSPNInstallDataString();
    }

    /// <summary>
    /// Make pspn ProfileOptimization map from the string fetched from prefs
    /// </summary>
    public static void MakePSPNProfileOptimizationMapFromString(string data)
    {
        if (string.IsNullOrEmpty(data)) return;
        // Example: "12:True:False,7:False:False," splits into two records; the trailing comma
        // leaves an empty entry that RemoveEmptyEntries drops.
        string[] tokens = data.Split(new string[] { DELIMETER_COMMA }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int index = 0; index < tokens.Length; index++)
        {
            string[] PNData = tokens[index].Split(new string[] { DELIMTER_COLON }, System.StringSplitOptions.RemoveEmptyEntries);
            PSPNProfileOptimizationModel pSPNProfileOptimizationModel = new PSPNProfileOptimizationModel();
            // Each record needs three colon-separated fields; a field that fails to parse leaves
            // id 0 or false. bool.TryParse reads the "True"/"False" text that StringBuilder
            // writes.
            int.TryParse(PNData[0], out pSPNProfileOptimizationModel.gameId);
            bool.TryParse(PNData[1], out pSPNProfileOptimizationModel.isGameInstalled);
            bool.TryParse(PNData[2], out pSPNProfileOptimizationModel.isRewardCollected);
            // Saved records overwrite entries with the same id, so prefs win over anything seeded
            // in memory.
            if (pspnProfileOptimizationMap.ContainsKey(pSPNProfileOptimizationModel.gameId))
            {
                pspnProfileOptimizationMap[pSPNProfileOptimizationModel.gameId] = pSPNProfileOptimizationModel;
            }
            else
            {
                pspnProfileOptimizationMap.Add(pSPNProfileOptimizationModel.gameId, pSPNProfileOptimizationModel);
            }
        }
        // Re-saving normalises the stored string to the current map contents.
        UpdatePSPNInstallDataString();
    }

    /// <summary>
    /// Update the pspn install data and save it
    /// </summary>
    public static void UpdatePSPNInstallGameData()
    {
        // An empty map after a restart is rebuilt from prefs first; with nothing saved there is
        // nothing to update.
        if (pspnProfileOptimizationMap.Count == 0)
        {
            if (!string.IsNullOrEmpty(GetPSPNInstallGameDataString()))
                MakePSPNProfileOptimizationMapFromString(GetPSPNInstallGameDataString());
            else
                return;
        }
        // Iterates a copy because entries of the live map are reassigned inside the loop, which
        // would invalidate an enumerator over it.
        Dictionary<int, PSPNProfileOptimizationModel> _map = new Dictionary<int, PSPNProfileOptimizationModel>(pspnProfileOptimizationMap);
        foreach (KeyValuePair<int, PSPNProfileOptimizationModel> _keyValuePair in _map)
        {
            PSPNProfileOptimizationModel pspnProfileOptimizationModel = _keyValuePair.Value;
            int gameId = _keyValuePair.Key;
            // Install state only moves from false to true here; an uninstalled game keeps its
            // stored flag.
            if (IsGameInstalled(pspnProfileOptimizationModel.gameId))
            {
                Debug.LogError("Game is installed :" + pspnProfileOptimizationModel.gameId);
                pspnProfileOptimizationModel.isGameInstalled = true;
                pspnProfileOptimizationMap[pspnProfileOptimizationModel.gameId] = pspnProfileOptimizationModel;
            }
            else
                Debug.LogError("Game is not installed :" + pspnProfileOptimizationModel.gameId);
            
            // An installed, unpaid game stays unpaid only if the player clicked it; one installed
            // without a click is marked paid so it never yields coins. Example: ids 3 and 4 newly
            // installed, only 3 clicked: 3 stays pending, 4 is closed.
            if (pspnProfileOptimizationModel.isGameInstalled && !pspnProfileOptimizationModel.isRewardCollected)
            {
                if (pspnLastGameIdsClicked.Contains(pspnProfileOptimizationModel.gameId))
                {
                    pspnProfileOptimizationModel.isRewardCollected = false;
                }
                else
                    pspnProfileOptimizationModel.isRewardCollected = true;
                pspnProfileOptimizationMap[pspnProfileOptimizationModel.gameId] = pspnProfileOptimizationModel;
            }

        }
        UpdatePSPNInstallDataString();
    }

    /// <summary>
    /// Update PSPn install data string
    /// </summary>
    private static void UpdatePSPNInstallDataString()
    {
        // An empty map returns without writing, so the saved string is never replaced by an empty
        // one.
        if(pspnProfileOptimizationMap == null || pspnProfileOptimizationMap.Count == 0) return;
        StringBuilder _sb = new StringBuilder();
        foreach (KeyValuePair<int,PSPNProfileOptimizationModel> keyValuePair in pspnProfileOptimizationMap)
        {
            int gameId = keyValuePair.Key;
            PSPNProfileOptimizationModel pspnProfileOptimizationModel = keyValuePair.Value;
            _sb.Append(pspnProfileOptimizationModel.gameId);
            _sb.Append(DELIMTER_COLON);
            _sb.Append(pspnProfileOptimizationModel.isGameInstalled);
            _sb.Append(DELIMTER_COLON);
            _sb.Append(pspnProfileOptimizationModel.isRewardCollected);
            _sb.Append(DELIMETER_COMMA);
        }
        // Example: one entry for game 5, installed and unpaid, saves "5:True:False,".
        PlayerPrefs.SetString(KEY_PSPN_GAME_INSTALL_REWARD, _sb.ToString());
        PlayerPrefs.Save();
        Game.dirtyBit = true;
    }

    /// <summary>
    /// Check if user is eligible for getting reward?
    /// </summary>
    public static bool IsUserEligibleForReward()
    {
        //Reload the clicked game ids from prefs in case the app was killed.
        if (pspnLastGameIdsClicked == null || pspnLastGameIdsClicked.Count == 0)
        {
            Debug.LogError("lastGameClicked is either null or empty");
            if (!string.IsNullOrEmpty(GetLastClickedGameIdString()))
                pspnLastGameIdsClicked = PSUtil.ConvertStringToIntList(GetLastClickedGameIdString(), ",");
            else
                return false;
        }
        int lastGameIdClicked = pspnLastGameIdsClicked.Count;
        for (int index = 0; index < lastGameIdClicked; index++)
        {
            // Clicked ids missing from the map are skipped, and the first clicked game that is
            // installed and unpaid returns true. Install state is read as last stored by
            // UpdatePSPNInstallGameData; this method does not query the device.
            if (!pspnProfileOptimizationMap.ContainsKey(pspnLastGameIdsClicked[index])) continue;
            PSPNProfileOptimizationModel pSPNProfileOptimizationModel = pspnProfileOptimizationMap[pspnLastGameIdsClicked[index]];
            if (pSPNProfileOptimizationModel.isGameInstalled && !pSPNProfileOptimizationModel.isRewardCollected)
            {
                return true;
            }
            Debug.LogError("Game id:" + pSPNProfileOptimizationModel.gameId + "is game installed  :" + pSPNProfileOptimizationModel.isGameInstalled.ToString() + " rewardCollected : " + pSPNProfileOptimizationModel.isRewardCollected.ToString());
        }
        Debug.LogError("Returning false for reward check ");
        return false;
    }

    /// <summary>
    /// Get the last gameId clicked
    /// </summary>
    /// <returns></returns>
    private static string GetLastClickedGameIdString()
    {
        return PlayerPrefs.GetString(KEY_PSPN_PROFILE_LAST_GAME_CLICKED);
    }

    /// <summary>
    /// Set the last gameId clicked
    /// </summary>
    public static void SetLastClickedGameId(int gameId)
    {
        // Loads the saved list before adding, so the write below keeps earlier clicks instead of
        // replacing them with the new id alone.
        if (pspnLastGameIdsClicked.Count == 0 && !string.IsNullOrEmpty(GetLastClickedGameIdString()))
            pspnLastGameIdsClicked = PSUtil.ConvertStringToIntList(GetLastClickedGameIdString(), DELIMETER_COMMA);
        // Repeated clicks on the same game are ignored, so each id appears once and counts once in
        // GetRewardValue.
        if (pspnLastGameIdsClicked.Contains(gameId)) return;
        pspnLastGameIdsClicked.Add(gameId);
        Debug.LogError("Added game id :" + gameId + "to the pspn last gameids list");
        PlayerPrefs.SetString(KEY_PSPN_PROFILE_LAST_GAME_CLICKED, PSUtil.ConvertIntListToString(pspnLastGameIdsClicked, DELIMETER_COMMA));
        PlayerPrefs.Save();
        Debug.LogError("PF value of last clicked game ids  is: " + PSUtil.ConvertIntListToString(pspnLastGameIdsClicked, DELIMETER_COMMA));
        UpdatePSPNInstallDataString();
    }

    /// <summary>
    /// Reset all the local variables and delete PSPN game reward prefs string
    /// </summary>
    public static void ResetData()
    {
        // Both keys are deleted, so the next SetPSPNInstallGameData call seeds afresh.
        PlayerPrefs.DeleteKey(KEY_PSPN_GAME_INSTALL_REWARD);
        PlayerPrefs.DeleteKey(KEY_PSPN_PROFILE_LAST_GAME_CLICKED);
        PlayerPrefs.Save();
        pspnProfileOptimizationMap.Clear();
        pspnLastGameIdsClicked.Clear();
    }

    /// <summary>
    /// Update the reward collected status 
    /// </summary>
    public static void UpdateRewardCollectedStatus()
    {
        // Reads the clicked ids from prefs rather than the in-memory list; with none saved it
        // returns without changes.
        List<int> _lastClickedGameList = PSUtil.ConvertStringToIntList(GetLastClickedGameIdString(),DELIMETER_COMMA);
        if (_lastClickedGameList == null || _lastClickedGameList.Count == 0) return;
        int count = _lastClickedGameList.Count;
        for(int index = 0; index < count; index++)
        {
            // A clicked game not installed yet was not paid for, so it stays unrewarded.
            if (!pspnProfileOptimizationMap.ContainsKey(_lastClickedGameList[index]) || !pspnProfileOptimizationMap[_lastClickedGameList[index]].isGameInstalled) continue;
            PSPNProfileOptimizationModel _model = pspnProfileOptimizationMap[_lastClickedGameList[index]];
            _model.isRewardCollected = true;
            pspnProfileOptimizationMap[_lastClickedGameList[index]] = _model;
        }
        // The click list is emptied in memory and prefs; the map string is not rewritten here and
        // picks up the new paid flags at the next UpdatePSPNInstallDataString call.
        pspnLastGameIdsClicked.Clear();
        PlayerPrefs.DeleteKey(KEY_PSPN_PROFILE_LAST_GAME_CLICKED);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Get the pspn install game data
    /// </summary>
    public static string GetPSPNInstallGameDataString()
    {
        return PlayerPrefs.GetString(KEY_PSPN_GAME_INSTALL_REWARD);
    }

    /// <summary>
    /// Get the reward value for all games installed.
    /// </summary>
    public static int GetRewardValue()
    {
        // Counts the clicked ids whose game is installed and not yet rewarded.
        return pspnLastGameIdsClicked.Count(gameId => pspnProfileOptimizationMap.ContainsKey(gameId) && pspnProfileOptimizationMap[gameId].isGameInstalled && !pspnProfileOptimizationMap[gameId].isRewardCollected) * REWARD_VALUE;
    }

    /// <summary>
    /// Get the toaster text for play again screen news.
    /// </summary>
    /// <returns></returns>
    public static string GetToasterText()
    {
        StringBuilder _sb = new StringBuilder();
        // More than one clicked id uses the text without a game name; otherwise the text names the
        // first clicked game, taken from the third element of its QuestsWrapper.PSGAMES entry, so
        // at least one clicked id is required. %REWARD% counts only installed unpaid games, so it
        // can be lower than the click count suggests.
        if (pspnLastGameIdsClicked.Count > 1)
        {
            _sb.Append(REWARD_TEXT_SINGLE_GAME);
            _sb.Replace("%REWARD%", GetRewardValue().ToString());
        }
        else
        {
            _sb.Append(REWARD_TEXT_MULTIPLE_GAMES);
            _sb.Replace("%REWARD%", GetRewardValue().ToString());
            _sb.Replace("%GAME_NAME%", QuestsWrapper.PSGAMES[pspnLastGameIdsClicked[0]][2]);
        }
        return _sb.ToString();
    }

    /// <summary>
    /// Get the control variant or success variant
    /// </summary>
    public static bool IsRewardExperimentOn() => Experiments.PSPNProfileOptimization == 2;
    #endregion
}
