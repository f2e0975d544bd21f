/*
 * Keeps the store's powerup count labels in step with stored powerup counts. Awake subscribes to
 * the purchase, rewarded-video, grant, store-initialised and daily-reward events, and OnDestroy
 * removes the same five handlers. Single-type events refresh one label through SetupPowerupCount.
 * Store initialisation and daily rewards go through init, which shows or hides the alliance slot,
 * refreshes the visible labels and rebuilds the layout.
 */
using UnityEngine;
using WELREREN;
using UnityEngine.UI;

public class PowerupsContainer : MonoBehaviour
{
    /// <summary>
    /// These expose the icon rects that StoreScreenV3Card uses as the target of the purchase claim
    /// animation.
    /// </summary>
    public RectTransform WordRadarPos => wordRadarPowerup.GetComponent<RectTransform>();
    public RectTransform SuperSwapPos => superSwapPowerup.GetComponent<RectTransform>();
    public RectTransform AlliancePos => alliancePowerUp.GetComponent<RectTransform>();

    [SerializeField]
    RectTransform PowerupContainerRect;
    [SerializeField]
    GameObject alliancePowerUp;
    [SerializeField]
    WELRERENText superSwapCount;
    [SerializeField]
    WELRERENText wordRadarCount;
    [SerializeField]
    WELRERENText allianceCount;
    [SerializeField]
    GameObject wordRadarPowerup;
    [SerializeField]
    GameObject superSwapPowerup;

    private void Awake()
    {
        StoreScreenV3Card.onPowerupSuccessfullyPurchased += SetupPowerupCount;
        StoreV3FreeRewardCard.onRewardedVideoSucessfullyWatched += SetupPowerupCount;
        StoreScreenV3.onPowerupGranted += SetupPowerupCount;
        StoreScreenV3.onStoreScreenV3Initialised += init;
        SubscriptionPopup.onDailyRewardSuccessfullyGrant += UpdatePowerupsCount; //Refreshes counts after store banner claiming rewards
    }

    private void OnDestroy()
    {
        StoreScreenV3Card.onPowerupSuccessfullyPurchased -= SetupPowerupCount;
        StoreV3FreeRewardCard.onRewardedVideoSucessfullyWatched -= SetupPowerupCount;
        StoreScreenV3.onPowerupGranted -= SetupPowerupCount;
        StoreScreenV3.onStoreScreenV3Initialised -= init;
        SubscriptionPopup.onDailyRewardSuccessfullyGrant -= UpdatePowerupsCount;
    }

    /// <summary>
    /// The daily reward event passes no arguments, so this wrapper forwards to init, whose params
    /// signature matches the store-initialised event.
    /// </summary>
    private void UpdatePowerupsCount()
    {
        init();
    }

    private void init(params object[] args)
    {
        // When alliance is locked its slot is hidden and its label is left untouched.
        if (!PowerupManager.CheckIfAlliancePowerupUnlocked())
        {
            alliancePowerUp.SetActive(false);
        }
        else
        {
            alliancePowerUp.SetActive(true);
            SetupPowerupCount(PowerupTypes.Alliance);
        }

        SetupPowerupCount(PowerupTypes.SuperSwap);
        SetupPowerupCount(PowerupTypes.WordRadar);

        // The alliance slot may have just been toggled, so the layout is rebuilt now rather than
        // at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(PowerupContainerRect);
    }

    private void SetupPowerupCount(PowerupTypes powerupType)
    {
        if (powerupType == PowerupTypes.SuperSwap)
        {
            superSwapCount.text = PowerupDataManager.GetPowerupCount(powerupType).ToString();
        }
        else if (powerupType == PowerupTypes.WordRadar)
        {
            wordRadarCount.text = PowerupDataManager.GetPowerupCount(powerupType).ToString();
        }
        else
        {
            allianceCount.text = PowerupDataManager.GetPowerupCount(powerupType).ToString();
        }
    }    
}
