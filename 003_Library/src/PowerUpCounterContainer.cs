/*
 * Shows the player's Super Swap, Word Radar and Alliance powerup counts, read from
 * PowerupDataManager. Static store events drive the updates: the store-screen initialisation event
 * runs a full setup that also shows or hides the Alliance entry, while purchase and rewarded-video
 * events refresh one count at a time. Subscriptions made in Awake are removed in OnDestroy, so a
 * destroyed container is not called by later events.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class PowerUpCounterContainer : MonoBehaviour
{
    #region SerializedFields

    [SerializeField] Transform PowerUpContainerHeader;

    [SerializeField] RectTransform PowerupContainerRect;

    [SerializeField] GameObject alliancePowerUp;

    [SerializeField] TMP_Text superSwapCount;

    [SerializeField] TMP_Text wordRadarCount;

    [SerializeField] TMP_Text allianceCount;

    [SerializeField] GameObject wordRadarPowerup;

    [SerializeField] GameObject superSwapPowerup;

    #endregion

    /// <summary>
    /// Each access looks the RectTransform up again with GetComponent, because nothing is cached.
    /// </summary>
    public RectTransform WordRadarPos { get { return wordRadarPowerup.GetComponent<RectTransform>(); } }
    public RectTransform SuperSwapPos { get { return superSwapPowerup.GetComponent<RectTransform>(); } }

    private void Awake()
    {
        StoreScreenPowerupCard.onPowerupSuccessfullyPurchased += SetupPowerupCount;
        StoreRewardsStickyPanel.onRewardedVideoSucessfullyWatched += SetupPowerupCount;
        StoreScreenV2.onStoreScreenV2Initialised += init;
    }

    void OnDestroy()
    {
        StoreScreenPowerupCard.onPowerupSuccessfullyPurchased -= SetupPowerupCount;
        StoreRewardsStickyPanel.onRewardedVideoSucessfullyWatched -= SetupPowerupCount;
        StoreScreenV2.onStoreScreenV2Initialised -= init;
    }

    /// <summary>
    /// The Alliance entry is shown and its count filled only when PowerupManager reports it
    /// unlocked. Otherwise the entry is hidden and its label keeps whatever text it had.
    /// </summary>
    private void init(params object[] args) {
        if(!PowerupManager.CheckIfAlliancePowerupUnlocked()) {
            alliancePowerUp.SetActive(false);
            SetupPowerupCount(PowerupTypes.SuperSwap);
            SetupPowerupCount(PowerupTypes.WordRadar);
        } else {
            alliancePowerUp.SetActive(true);
            SetupPowerupCount(PowerupTypes.SuperSwap);
            SetupPowerupCount(PowerupTypes.WordRadar);
            SetupPowerupCount(PowerupTypes.Alliance);
        }

        // Forces the layout to recompute at once, so hiding or showing the Alliance entry resizes
        // the container in the same frame.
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
