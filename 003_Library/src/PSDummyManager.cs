/*
 * Keeps one integer in the shared save file under its type name, and asks for a save five seconds
 * after creation and every 50 seconds after that.
 */
using UnityEngine;

public class PSDummyManager : MonoBehaviour, PSGameManager.IGameData
{
    private int _dummyInteger;

    private void Awake()
    {
        // Needs PSGameUtil.Initialize to have run first, or the registry is still null.
        PSGameUtil.MapComponentToContent(this, this.gameObject, "dummyInfo.dat");
        _dummyInteger = 0;
        InvokeRepeating("TriggerDummyManagerSave", 5f, 50f);
    }

    public void RestoreContent(JSONObject jObj)
    {
        // A non-numeric value reads as 0. A missing "dint" throws, and LoadPlayerContent catches it.
        _dummyInteger = (int)jObj.GetField("dint").n;
    }

    public JSONObject SaveContent()
    {
        JSONObject obj = new JSONObject();
        obj.AddField("dint", _dummyInteger);
        return obj;
    }

    private void TriggerDummyManagerSave()
    {
        PSGameUtil.RequestSaveContent(this);
    }
}
