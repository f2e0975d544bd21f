/*
 * Initialises each power-up card when the store screen broadcasts, pairing card i with the i-th
 * PowerupTypes value; the subscription lasts from Awake to OnDestroy.
 */
using UnityEngine;
using System;

public class StoreScreenPowerupContainer : MonoBehaviour
{
    #region GAMEOBJECT REFERENCES
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject[] powerupCards;
    #endregion

    private void Awake()
    {
        StoreScreenV2.onStoreScreenV2Initialised += Init;
    }

    void Init(params object[] args)
    {
        Array allPowerupsTypeArray = Enum.GetValues(typeof(PowerupTypes));
        // Cards are expected for all enum values but two, taken in GetValues order; a count
        // mismatch initialises no card.
        int _noOfPowerups = allPowerupsTypeArray.Length - 2;

        if (powerupCards.Length == _noOfPowerups)
        {
            for (int i = 0; i < _noOfPowerups; i++)
            {
                var spp = powerupCards[i].GetComponent<StoreScreenPowerupCard>();
                // args[1] and args[4] are the store screen and counter container only when
                // StoreScreenV2 extended a one-element argument array.
                spp.Init(new object[] {(PowerupTypes)allPowerupsTypeArray.GetValue(i) , args[1] , args[4] });
            }
        }
        else
        {
            Logger.LogError(Logger.Type.STORE_SCREEN, "Something went wrong; Pwerup Cards length should match the no of powerups length");
        }
    }

    private void OnDestroy()
    {
        StoreScreenV2.onStoreScreenV2Initialised -= Init;
    }
}
