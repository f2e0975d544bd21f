/*
 * Rebuilds the list of coin-package panels under content whenever the store screen broadcasts
 * initialisation: earlier panels are destroyed, then one prefab instance per
 * IAPManager.CoinPackages entry is created, initialised and remembered for the next rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenScroll : MonoBehaviour
{
    /// <summary>
    /// Holds the instances from the last build so the next Init can remove them.
    /// </summary>
    private List<GameObject> iapPanelsList = new List<GameObject>();

    #region GAMEOBJECT REFERENCES
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject iapPanelPrefab;
    [SerializeField]
    private Transform content;
    #endregion

    private void Awake()
    {
        StoreScreenV2.onStoreScreenV2Initialised += Init;
    }

    private void Init(params object[] args)
    {
        Logger.Log(Logger.Type.STORE_SCREEN, "Scroll Init Called");

        if (iapPanelsList.Count > 0)
        {
            DestroAllIapPanels();
        }

        InitIAPPackages(args);
    }

    private void DestroAllIapPanels()
    {
        for (int i = 0, _listLength = iapPanelsList.Count; i < _listLength; ++i)
        {
            // Destroy takes effect at the end of the frame, so old panels linger briefly while the
            // list is emptied at once.
            Destroy(iapPanelsList[i]);
        }
        iapPanelsList.Clear();
        Debug.LogError("Destroyed and cleared all the iap panels");
    }

    private void InitIAPPackages(params object[] args)
    {
        int index = 0;

        foreach (var pack in IAPManager.CoinPackages)
        {
            GameObject iapPanel = Instantiate(iapPanelPrefab, content);

            StoreScreenV2 _storeScreenV2 = args[1] as StoreScreenV2;
            GameObject coinPrefab = args[2] as GameObject;
            CoinsCounterObj coinsCounterObj = args[3] as CoinsCounterObj;

            // index is zero-based and counts in CoinPackages enumeration order; the panel adds one
            // to choose its bundle art.
            iapPanel.GetComponent<StoreScreenIAPPanel>().Init(new object[] { pack.Value, _storeScreenV2, coinPrefab, coinsCounterObj , index});
            iapPanel.transform.SetAsLastSibling();

            iapPanel.SetActive(true);

            iapPanelsList.Add(iapPanel);

            ++index;
        }
    }

    private void OnDestroy()
    {
        StoreScreenV2.onStoreScreenV2Initialised -= Init;
    }
}
