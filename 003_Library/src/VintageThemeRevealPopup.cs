using DG.Tweening;
using WellaLor;
using System;
using UnityEngine;
using UnityEngine.UI;
using static VintageThemeRevealPopup;

/// <summary>
/// This popup announces the vintage theme and sends the player to the profile screen. The back
/// button is disabled, so it closes only through the background.
/// </summary>
public class VintageThemeRevealPopup : PopupScreen
{
    // ==================================================================================================================================== //

    #region Local Params

    public static bool CanShowPopupOnMpGameList
    {
        get
        {
            // The popup is shown only while the profile inventory is unseen, the experiment is on
            // and the turn threshold is reached. The per-session view count must also stay below
            // the configured cap.
            return !Game.ProfileInventorySeen
                && Experiments.VintageTheme != 0
                && Game.TotalTurnCount >= Runtime.UnlockTurnCountTheme
                && LocalSessionDataManager.NewThemePopupCount < Runtime.NewThemePopupCount;
        }
    }

    #endregion

    // ==================================================================================================================================== //

    #region Inspector Assigned Fields

    /// <summary> Child instance of the background dim image. </summary>
    [SerializeField] private Image blackOverlay = null;
    /// <summary> Child instance of the main container panel. </summary>
    [SerializeField] private RectTransform panel = null;
    [SerializeField] private Image pic = null;

    #endregion

    // ==================================================================================================================================== //

    #region Callbacks & Overrides

    public override void IntroAnimation()
    {
    }

    /// <summary>
    /// Load the preview image and record that the popup was shown.
    /// </summary>
    private void Awake()
    {
        pic.sprite = WarsAssetLoader.LoadAsset(pic.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Classic_ad", "themesv2") as Sprite;
        // Showing the popup counts toward the cap checked in CanShowPopupOnMpGameList. The count
        // is incremented in Awake, so it goes up once for each instance created.
        LocalSessionDataManager.NewThemePopupCount++;
        Track.TrackCounter("dialog", "", "", "new_theme", "view", "vintage");
    }

    /// <summary>
    /// Animate the slide-down of this background and the panel.
    /// </summary>
    /// <param name="outroCallback"></param>
    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() => outroCallback());
    }

    /// <summary>
    /// Triggered when the claim button is clicker.
    /// </summary>
    public void ClaimClicked()
    {
        SoundController.data.playTap();
        // Claim only opens the profile screen. It does not close this popup itself.
        UIController.instance.ShowProfileScreen();
        Track.TrackCounter("dialog", "", "", "new_theme", "claim", "vintage");
    }

    /// <summary>
    /// Triggered when the clicked on the blank space around the panel.
    /// </summary>
    public void BackgroundClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "new_theme", "close", "vintage");
        base.HardwareBackButtonPressed();
    }

    /// <summary>
    /// Triggered when the clicked button is the system's back button.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        //  Deliberately left blank to disable the hardware back button.
    }

    #endregion
}
