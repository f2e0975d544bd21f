/*
 * Drives saving and loading of the managers registered with PSGameUtil. Awake sets up the registry
 * and adds the components that register themselves. Start reads the save file once and restores
 * each manager from its entry, and a repeating sync writes all managers back whenever a save
 * request is queued. AllEntitiesRead ties these together: it turns true only after a load that
 * finishes without an exception, and until then every save is refused, so the file on disk is not
 * overwritten with unrestored values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PSGameManager : MonoBehaviour
{
    bool _allEntitiesRead = false;

    public bool AllEntitiesRead
    {
        get
        {
            return _allEntitiesRead;
        }

        set
        {
            _allEntitiesRead = value;
        }
    }
    
    void Awake()
    {
        // Must come before the AddComponent below: the added components register in their Awake,
        // which runs at once and needs the registry to exist.
        PSGameUtil.Initialize();

        // Initialize all Products specific managers 
        this.gameObject.AddComponent<PSEngineSpecificScripts>();
    }

    // Start is called before the first frame update
    void Start()
    {
        string fileName = "dummyInfo.dat";

        // Important, this is read first
        LoadPlayerContent(fileName);

        // Call save sync every 10 seconds. Sync only if there is any pending save (i.e any manager has requested save)
        InvokeRepeating("DoCloudSync", 5, 10);
    }
    
    private void SavePlayerContent(string fileName)
    {
        try
        {
            // Skip the save until all reads have completed.
            if (AllEntitiesRead == false)
            {
                PSGameUtil.LoggerUtil("SavePlayerContent", "Allow save only after all reads are completed");
                return;
            }

            // Saved layout is {"scriptsData": {TypeName: that manager's SaveContent()}}, the same
            // shape GetPlayerContent reads back.
            JSONObject wholeObject = new JSONObject();
            JSONObject obj = new JSONObject();

            Dictionary<string, PSGameUtil.MapComponentToFile> componentMapper = PSGameUtil.RegisteredManagers;

            foreach (KeyValuePair<string, PSGameUtil.MapComponentToFile> tobj in componentMapper)
            {
                if (tobj.Value.GameData != null)
                {
                    obj.AddField(tobj.Key, tobj.Value.GameData.SaveContent());
                }
            }

            wholeObject.AddField("scriptsData", obj);
            Util.WriteTextToFile(fileName, wholeObject.Print(false));
        }
        catch (Exception e)
        {
            PSGameUtil.LoggerUtil("SavePlayerContent", "Error while Saving player content" + e);
        }
    }

    private JSONObject GetPlayerContent(string filename)
    {
        JSONObject wholeObj = JSONObject.nullJO;
        try
        {
            wholeObj = new JSONObject(Util.LoadTextFromFile(filename));
            Util.LoadTextFromFile("dummyInfo.dat");

            JSONObject obj = wholeObj.GetField("scriptsData");
            // A missing or empty file has no "scriptsData" and is read as empty, so a first start
            // still counts as read and may save.
            if (obj == null)
                return JSONObject.nullJO;
            return obj;
        }
        catch (Exception e)
        {
            PSGameUtil.LoggerUtil("GetPlayerContent", "Error in getting content" + e);
        }

        return JSONObject.nullJO;
    }

    private void LoadPlayerContent(string fileName)
    {
        JSONObject obj = GetPlayerContent(fileName);
        try
        {   
            // An empty result is only logged; the loop still runs and, if nothing throws, the load
            // counts as complete.
            if (obj == JSONObject.nullJO)
            {
                PSGameUtil.LoggerUtil("LoadPlayerContent", "empty file read");
            }

            Dictionary<string, PSGameUtil.MapComponentToFile> componentMapper = PSGameUtil.RegisteredManagers;
            foreach (KeyValuePair<string, PSGameUtil.MapComponentToFile> tobj in componentMapper)
            {
                JSONObject subObject = obj.GetField(tobj.Key);
                if (subObject != null)
                {
                    tobj.Value.GameData.RestoreContent(subObject);
                }
            }

            // Reached only if every RestoreContent returned normally; any exception skips this
            // line and keeps saves blocked.
            AllEntitiesRead = true;
        }
        catch (Exception e)
        {
            PSGameUtil.LoggerUtil("LoadPlayerContent", "Error while loading player content" + e);
        }
    }
    
    private void DoCloudSync()
    { 
        // Only logged, not returned: SavePlayerContent applies the same check itself, while a
        // queued request is still removed below.
        if (AllEntitiesRead == false)
        {
            PSGameUtil.LoggerUtil("DoCloudSync", "Allow save & Sync only after all reads are completed");
        }

        string fileName = "dummyInfo.dat";
        // Sync only if there is any pending changes
        Queue<PSGameManager.IGameData> requestQueue = PSGameUtil.RequestedSaves;
        if (requestQueue.Count > 0)
        {
            // A save writes every registered manager, not just the one that asked, and each tick
            // removes one queued request, so three pending requests cause three ticks of saving.
            SavePlayerContent(fileName);
            PSGameUtil.CompleteSaveContent();
        }
        else
        {
            PSGameUtil.LoggerUtil("DoCloudSync", "No Pending change, hence no save required");
        }
    }

    //========================================== INTERFACE ==================================================
    public interface IGameData
    {
        /// <summary>
        /// The returned object is stored under the manager's type name, and RestoreContent later
        /// receives that same object.
        /// </summary>
        JSONObject SaveContent();

        void RestoreContent(JSONObject obj);

    }

}
