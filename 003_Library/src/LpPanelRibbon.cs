/*
 * Shows the next level's XP target every time the ribbon is enabled.
 */
using WELREREN;
using UnityEngine;

public class LpPanelRibbon : MonoBehaviour
{

    [SerializeField] private WELRERENText xp;

    private void OnEnable()
    {
        xp.text = LevelProgressionManager.NextLevelTarget.ToString();
    }
}
