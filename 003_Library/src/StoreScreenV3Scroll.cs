/*
 * Builds the coin package cards each time the store-initialised event fires. Any cards from an
 * earlier build are destroyed first. Packages are split into two rows and each card gets its
 * package together with references taken from the store's extended argument array.
 */
using System.Collections.Generic;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenV3Scroll : MonoBehaviour
{
    [SerializeField]
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    GameObject iapPanelPrefab;
    [SerializeField]
    Transform row1Content;
    [SerializeField]
    Transform row2Content;

    private List<GameObject> iapPanelsList = new List<GameObject>();

    private void Awake()
    {
        StoreScreenV3.onStoreScreenV3Initialised += Init;
    }

    private void Init(params object[] args)
    {
        // The event can fire several times per visit, after IAP initialisation or a subscription
        // for example, so earlier cards are removed to avoid duplicates.
        if (iapPanelsList.Count > 0)
        {
            DestroyAllIapPanels();
        }

        InitIAPPackages(args);
    }

    private void DestroyAllIapPanels()
    {
        int internalCounter = iapPanelsList.Count;
        for(int i = 0; i < internalCounter; ++i)
        {
            Destroy(iapPanelsList[i]);
        }

        // Destroy completes at end of frame, but the list is cleared now so the next build starts
        // empty.
        iapPanelsList.Clear();
        Debug.LogError("Destroyed and cleared all the iap panels");
    }

    private void InitIAPPackages(params object[] args)
    {
        int i = 0;
        foreach (KeyValuePair<string, IAPPackage> iapPair in IAPManager.CoinPackages)
        {
            GameObject iapInstance;
            // The first three packages in enumeration order go in row 1 and the rest in row 2;
            // five packages give three and two.
            if (i < 3)
            {
                iapInstance = Instantiate(iapPanelPrefab, row1Content);
            }
            else
            {
                iapInstance = Instantiate(iapPanelPrefab, row2Content);
            }
            // Indices 2 to 4 are the screen, coin prefab and counter appended by
            // StoreScreenV3.init after its two original entries. Each card also receives its
            // position i.
            StoreScreenV3 storeScreenRef = args[2] as StoreScreenV3;
            GameObject coinPrefab = args[3] as GameObject;
            CoinsCounterObj coinsCounterObj = args[4] as CoinsCounterObj;
            iapInstance.GetComponent<StoreV3IAPCard>().Init(new object[] { iapPair.Value, storeScreenRef, coinPrefab, coinsCounterObj, i });
            iapInstance.transform.SetAsLastSibling();
            iapInstance.SetActive(true);
            iapPanelsList.Add(iapInstance);
            i++;
        }
    }

    private void OnDestroy()
    {
        StoreScreenV3.onStoreScreenV3Initialised -= Init;
    }
}
