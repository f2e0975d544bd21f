/*
 * Shows how much the player has used four kinds of bonus tiles, as percentage labels and vertical
 * fill bars. Setup only raises a flag, so the work runs once in the next LateUpdate. Bars are
 * scaled so the largest percentage fills the full bar height and the others are proportional.
 * BarGraphSectionEnabled reports whether any completed games count toward bonus tiles.
 */
using UnityEngine;
using TMPro;

public class ProfileScreenV2BarGraphSection : MonoBehaviour
{
    #region INSPECTOR FIELDS

    [SerializeField] TMP_Text dwBottomLabel;
    [SerializeField] TMP_Text dlBottomLabel;
    [SerializeField] TMP_Text tlBottomLabel;
    [SerializeField] TMP_Text twBottomLabel;
    [SerializeField] RectTransform fullBarTransform;
    [SerializeField] RectTransform dwFillTransform;
    [SerializeField] RectTransform dlFillTransform;
    [SerializeField] RectTransform tlFillTransform;
    [SerializeField] RectTransform twFillTransform; 

    #endregion
    #region PROPERTIES

    public bool BarGraphSectionEnabled => Game.CompletedGamesForBonusTiles > 0;

    #endregion
    #region METHODS

    public void Setup() => _setupBarGraphs = true;

    public void LateUpdate()
    {
        if (_setupBarGraphs)
        {
            _setupBarGraphs = false;
            // The full bar height is truncated to whole units.
            int offsetOrigin = (int)fullBarTransform.rect.height;
            int dwPercentage = Game.TotalDWPercentageUsed;
            int dlPercentage = Game.TotalDLPercentageUsed;
            int tlPercentage = Game.TotalTLPercentageUsed;
            int twPercentage = Game.TotalTWPercentageUsed;
            dwBottomLabel.text = $"{dwPercentage}%";
            dlBottomLabel.text = $"{dlPercentage}%";
            tlBottomLabel.text = $"{tlPercentage}%";
            twBottomLabel.text = $"{twPercentage}%";
            // Using a floor of 1 avoids dividing by zero when all four values are 0, which leaves
            // every bar empty.
            float denominator = Mathf.Max(1, dwPercentage, dlPercentage, tlPercentage, twPercentage);
            // For example, with a height of 200, dw at 50 and a maximum of 80, the offset is -(200
            // - 125) = -75, so the fill reaches 125 units.
            float offsetDW = -(offsetOrigin - offsetOrigin * dwPercentage / denominator);
            float offsetDL = -(offsetOrigin - offsetOrigin * dlPercentage / denominator);
            float offsetTL = -(offsetOrigin - offsetOrigin * tlPercentage / denominator);
            float offsetTW = -(offsetOrigin - offsetOrigin * twPercentage / denominator);
            // Only the top offset changes; the horizontal offset is kept.
            dwFillTransform.offsetMax = new Vector2(dwFillTransform.offsetMax.x, offsetDW);
            dlFillTransform.offsetMax = new Vector2(dlFillTransform.offsetMax.x, offsetDL);
            tlFillTransform.offsetMax = new Vector2(tlFillTransform.offsetMax.x, offsetTL);
            twFillTransform.offsetMax = new Vector2(twFillTransform.offsetMax.x, offsetTW);
        }
    }

    #endregion
    #region HELPERS       

    bool _setupBarGraphs = false;

    #endregion
}
