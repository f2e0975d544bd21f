/*
 * Static registry and save queue shared by PSGameManager and the managers it saves. Initialize
 * must run before anything else here, as both collections start null. Managers register under
 * their runtime type name, may then queue save requests, and PSGameManager removes one request per
 * sync that finds the queue non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PSGameUtil
{
    public static Dictionary<string, MapComponentToFile> RegisteredManagers = null;
    public static Queue<PSGameManager.IGameData> RequestedSaves = null;

    public static void LoggerUtil(string LogType, string LogMessage)
    {
    }

    public static void Initialize()
    {
        RegisteredManagers = new Dictionary<string, MapComponentToFile>();
        RequestedSaves = new Queue<PSGameManager.IGameData>();
    }

    public static void MapComponentToContent(PSGameManager.IGameData manager, GameObject gObj, string fileName)
    {
        // Keying by type name allows one registered instance per class; a second instance of the
        // same class is only logged and is never saved or restored.
        string prefixName = manager.GetType().Name;

        // Just a wrapper to ensure both the file name and Component pair can be fetched together.
        MapComponentToFile map = new MapComponentToFile(manager, fileName);

        // Important to avoid duplicate enteries
        // usually shouldnt occur, but adding for sanity
        if (!RegisteredManagers.ContainsKey(prefixName))
        {
            RegisteredManagers.Add(prefixName, map);
        }
        else
        {
            LoggerUtil("MapComponentToContent", "Trying to add managers again?");
        }
    }

    public static bool IsRegisteredManager(PSGameManager.IGameData manager)
    {
        foreach (KeyValuePair<string, MapComponentToFile> tobj in RegisteredManagers)
        {
            // Reference comparison, so only the exact registered instance matches.
            if (tobj.Value.GameData == manager)
            {
                return true;
            }
        }
        return false;
    }
    
    public static void RequestSaveContent(PSGameManager.IGameData gameData)
    {
        // Add only if the manager is registered
        if (IsRegisteredManager(gameData))
        {
            // The same manager can be queued several times; each entry is later removed by one
            // CompleteSaveContent call.
            RequestedSaves.Enqueue(gameData);
        }
    }

    public static void CompleteSaveContent()
    {
        // Dequeue throws on an empty queue; DoCloudSync calls this only when Count is above zero.
        RequestedSaves.Dequeue();
    }

    //================================================ CLASSES ===================================================
    
    public class MapComponentToFile
    {
        private PSGameManager.IGameData _gameData;
        private string _fileName;

        public PSGameManager.IGameData GameData
        {
            get { return _gameData; }
            set { _gameData = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public MapComponentToFile(PSGameManager.IGameData _manager, string fileName)
        {
            _fileName = fileName;
            _gameData = _manager;
        }
    }

}
