/*
 * Fills the store's powerup cards each time StoreScreenV3 raises its initialised event,
 * subscribing in Awake and unsubscribing in OnDestroy. Cards 3 and 4 are free-reward cards given
 * the full argument list; cards 0 to 2 get the three powerups, fewest owned first.
 */
using System.Collections.Generic;
using System.Linq;
using WELREREN;
using UnityEngine;

public class StoreV3PowerupSection : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject[] powerupCards;

    void Awake()
    {
        StoreScreenV3.onStoreScreenV3Initialised += Init;
    }

    private void Init(params object[] args)
    {
        var videoCard = powerupCards[3].GetComponent<StoreV3FreeRewardCard>();
        videoCard.Init(args);
        var ratingCard = powerupCards[4].GetComponent<StoreV3FreeRewardCard>();
        ratingCard.Init(args);

        Dictionary<PowerupTypes, int> dict = new Dictionary<PowerupTypes, int>();
        dict[PowerupTypes.SuperSwap] = Game.PowerupSuperSwapCount;
        dict[PowerupTypes.WordRadar] = Game.PowerupWordRadarCount;
        dict[PowerupTypes.Alliance] =  Game.PowerupAllianceCount;

        int i = 0;
        // Counts SuperSwap 5, WordRadar 1, Alliance 3 give cards 0, 1, 2 WordRadar, Alliance,
        // SuperSwap.
        foreach (var pair in dict.OrderBy(key => key.Value))
        {
            var powerupCard = powerupCards[i].GetComponent<StoreScreenV3Card>();
            // Only arguments 2 and 5 are passed on, so the event must supply at least six.
            powerupCard.Init(pair.Key, args[2], args[5]);
            i++;
        }
    }

    void OnDestroy()
    {
        StoreScreenV3.onStoreScreenV3Initialised -= Init;
    }
}
