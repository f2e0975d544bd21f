/*
 * Swaps the base panel's setup for a locked view. Init writes only the fixed unlock message and
 * the feature name, and LockedPanelClicked only logs a tracking event.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class SoloPlayYourMoveLockedPanel : SoloPlayYourMovePanel
{
    [SerializeField] private TMP_Text unlockText;

    private const string UNLOCK_TEXT = "Unlocks at Level ";
    private const int LOCKED_PANEL_ENABLE_LEVEL = 4;

    public override void Init()
    {
        unlockText.text = UNLOCK_TEXT + LOCKED_PANEL_ENABLE_LEVEL.ToString();
        SetHeaderText();
    }

    public void LockedPanelClicked()
    {
        Track.TrackCounter("dialog", "", "", "solo_series_locked", "view", "", "user_triggered", "", "");
    }
}
