/*
 * Shows a buy banner while no SuperSwap powerups remain, and hides it when disabled.
 */
using UnityEngine;


public class SuperSwapButton : MonoBehaviour
{
    [SerializeField]
    private GameObject buyBanner;

    /// <summary>
    /// The count is read only on enable, not while the component stays enabled.
    /// </summary>
    private void OnEnable() 
        => buyBanner.SetActive(PowerupDataManager.GetPowerupCount(PowerupTypes.SuperSwap) == 0);

    private void OnDisable() 
        => buyBanner.SetActive(false);
}
