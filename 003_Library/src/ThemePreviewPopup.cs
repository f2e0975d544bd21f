/*
 * Shows a popup that previews one of three themes through four card images, a tinted background
 * gradient and a tag, then applies that theme or, in buy mode, charges coins for the Christmas
 * theme and applies it. Initialize reads an optional theme from parameters[0] and an optional mode
 * from parameters[1]. It loads the matching sprites and colors, sets which of the apply and buy
 * buttons show, and stores an analytics label in trackG. ApplyThemeClicked and BackgroundClicked
 * later read that stored theme, mode and label, log the dialog event and close the popup through
 * HardwareBackButtonPressed. The dim overlay and panel slide in and out through the shared
 * animation style.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This screen is responsible for showing the preview of themes and applying or buying them with coins.
/// </summary>
public class ThemePreviewPopup : PopupScreen
{
    // ==================================================================================================================================== //

    #region Semi-local Params

    /// <summary> Modes in which this popup can be shown. </summary>
    public enum ThemePreviewPopupType { PREVIEW, BUY }

    #endregion

    // ==================================================================================================================================== //

    #region Inspector Assigned Fields

    /// <summary> Child instance of the background dim image. </summary>
    [SerializeField] private Image blackOverlay = null;
    /// <summary> Child instance of the main container panel. </summary>
    [SerializeField] private RectTransform panel = null;

    /// <summary>
    /// Each preview image gets a sprite loaded by name from the "themesv2" bundle in Initialize.
    /// The names differ only in their d_, v_ or c_ prefix, chosen by the theme branch.
    /// </summary>
    [SerializeField] private Image preview1 = null;
    [SerializeField] private Image preview2 = null;
    [SerializeField] private Image preview3 = null;
    [SerializeField] private Image preview4 = null;
    /// <summary>
    /// Initialize sets both gradient palette entries for each theme. It hides the gradient's first
    /// child for the default and vintage themes and shows it only in the remaining branch.
    /// </summary>
    [SerializeField] private WELRERENGradient bgGradient = null;
    [SerializeField] private WELRERENImage tagBg = null;
    [SerializeField] private WELRERENText tagText = null;

    /// <summary>
    /// Hidden by Initialize when the previewed theme is already the active one, and again in buy
    /// mode when the buy button takes its place.
    /// </summary>
    [SerializeField] private Button applyButton = null;
    [SerializeField] private WELRERENText applyButtonText = null;

    /// <summary>
    /// Only switched on in Initialize, in buy mode when the free-claim flag is set and the free
    /// period is not over; its text then shows the coin price.
    /// </summary>
    [SerializeField] private GameObject buyButton = null;
    [SerializeField] private WELRERENText buyButtonText = null;

    #endregion

    // ==================================================================================================================================== //

    #region Local Fields

    private string trackG = "";
    /// <summary>
    /// Looks up the theme object that ApplyThemeClicked assigns to
    /// WELRERENThemeEngine.currentTheme. A selected enum value without an entry here would make
    /// that indexer throw KeyNotFoundException.
    /// </summary>
    private Dictionary<WELRERENThemes, WELRERENTheme> ThemeMap = new Dictionary<WELRERENThemes, WELRERENTheme>
    {
        {WELRERENThemes.ThemeWWCurrent, WELRERENTheme.ThemeWWCurrent },
        {WELRERENThemes.VintageTheme, WELRERENTheme.VintageTheme },
        {WELRERENThemes.ChristmasTheme, WELRERENTheme.ChristmasTheme },
    };

    /// <summary>
    /// Used when Initialize gets no theme parameter. Because Initialize only overwrites this field,
    /// a later call without one keeps the value the instance already holds.
    /// </summary>
    private WELRERENThemes _currentSelectedTheme = WELRERENThemes.ThemeWWCurrent;
    /// <summary>
    /// Decides whether ApplyThemeClicked runs the purchase steps and which dialog name the
    /// analytics events use. It keeps its prior value when parameters[1] is missing or of another
    /// type.
    /// </summary>
    private ThemePreviewPopupType _currentSelectedPopupType = ThemePreviewPopupType.PREVIEW;

    #endregion

    // ==================================================================================================================================== //

    #region Callbacks & Overrides

    /// <summary>
    /// Set-up the screen with customer params.
    /// </summary>
    /// <param name="parameters"></param>
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Parameters are matched by type, not only by position. If index 0 is not a WELRERENThemes
        // value, all theme setup and the apply-button visibility check are skipped, and the images
        // keep their previous sprites.
        if (parameters.Length > 0 && parameters[0] is WELRERENThemes)
        {
            _currentSelectedTheme = (WELRERENThemes)parameters[0];

            if (_currentSelectedTheme == WELRERENThemes.ThemeWWCurrent)
            {
                preview1.sprite = WarsAssetLoader.LoadAsset(preview1.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "d_Preview_card_1", "themesv2") as Sprite;
                preview2.sprite = WarsAssetLoader.LoadAsset(preview2.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "d_Preview_card_2", "themesv2") as Sprite;
                preview3.sprite = WarsAssetLoader.LoadAsset(preview3.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "d_Preview_card_3", "themesv2") as Sprite;
                preview4.sprite = WarsAssetLoader.LoadAsset(preview4.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "d_Preview_card_4", "themesv2") as Sprite;
                bgGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._25);
                bgGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._26);
                bgGradient.OnThemedSetup();
                bgGradient.transform.GetChild(0).gameObject.SetActive(false);
                tagText.text = "FREE";
                tagText.textColor = WELRERENTextColors.AlwaysWhiteMed;
                tagText.OnThemedSetup();
                tagBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._6);
                tagBg.OnThemedSetup();
                // This label is passed to every dialog analytics event the popup sends, in both
                // modes.
                trackG = "default";
            }
            else if (_currentSelectedTheme == WELRERENThemes.VintageTheme)
            {
                preview1.sprite = WarsAssetLoader.LoadAsset(preview1.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "v_Preview_card_1", "themesv2") as Sprite;
                preview2.sprite = WarsAssetLoader.LoadAsset(preview2.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "v_Preview_card_2", "themesv2") as Sprite;
                preview3.sprite = WarsAssetLoader.LoadAsset(preview3.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "v_Preview_card_3", "themesv2") as Sprite;
                preview4.sprite = WarsAssetLoader.LoadAsset(preview4.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "v_Preview_card_4", "themesv2") as Sprite;
                bgGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._1);
                bgGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._2);
                bgGradient.OnThemedSetup();
                bgGradient.transform.GetChild(0).gameObject.SetActive(false);
                tagText.text = "FREE";
                tagText.textColor = WELRERENTextColors.AlwaysWhiteMed;
                tagText.OnThemedSetup();
                tagBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._6);
                tagBg.OnThemedSetup();
                trackG = "vintage";
            }
            else
            {
                preview1.sprite = WarsAssetLoader.LoadAsset(preview1.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "c_Preview_card_1", "themesv2") as Sprite;
                preview2.sprite = WarsAssetLoader.LoadAsset(preview2.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "c_Preview_card_2", "themesv2") as Sprite;
                preview3.sprite = WarsAssetLoader.LoadAsset(preview3.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "c_Preview_card_3", "themesv2") as Sprite;
                preview4.sprite = WarsAssetLoader.LoadAsset(preview4.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "c_Preview_card_4", "themesv2") as Sprite;
                bgGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._20);
                bgGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._20);
                bgGradient.OnThemedSetup();
                bgGradient.transform.GetChild(0).gameObject.SetActive(true);
                tagText.text = "NEW";
                tagText.textColor = WELRERENTextColors.AlwaysBlackMax;
                tagText.OnThemedSetup();
                tagBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._16);
                tagBg.OnThemedSetup();
                trackG = "christmas";
            }

            // The apply button is hidden when the previewed theme is already active, so the
            // current theme cannot be reapplied from preview mode.
            if (_currentSelectedTheme == WELRERENThemeEngine.currentTheme.Theme)
            {
                applyButton.gameObject.SetActive(false);
            }
            else
            {
                applyButton.gameObject.SetActive(true);
            }
        }
        // The mode is read after the theme setup so that buy mode can override the apply-button
        // visibility decided above.
        if (parameters.Length > 1 && parameters[1] is ThemePreviewPopupType)
        {
            _currentSelectedPopupType = (ThemePreviewPopupType)parameters[1];
            if (_currentSelectedPopupType == ThemePreviewPopupType.BUY)
            {
                // With the free-claim flag set and the free period still running, the buy button
                // appears with the price (a ChristmasThemeCoinCount of 500 shows "500") and apply
                // is hidden. Otherwise the apply button keeps its earlier visibility and is
                // relabelled CONFIRM.
                if (LocalSessionDataManager.ChristmasThemeFreeClaimed && !LocalSessionDataManager.IsChristmasThemeFreePeriodOver())
                {
                    buyButton.SetActive(true);
                    applyButton.gameObject.SetActive(false);
                    buyButtonText.text = Runtime.ChristmasThemeCoinCount.ToString();
                }
                else
                {
                    applyButtonText.text = "CONFIRM";
                }
                Track.TrackCounter("dialog", "", "", "xmas_purchase_confirm", "view", trackG, "", "", "");
            }
            else
            {
                // The label is set explicitly here because the same text component reads CONFIRM
                // after a buy-mode setup.
                applyButtonText.text = "APPLY";
                Track.TrackCounter("dialog", "", "", "select_theme", "view", trackG, "", "", "");
            }
        }
        // The base Initialize runs last, after every field and widget for this popup has been set.
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Triggered when the apply or buy button is clicked.
    /// </summary>
    public void ApplyThemeClicked()
    {
        SoundController.data.playTap();

        // In buy mode the purchase has to succeed before the theme is switched. Both the internet
        // check and the balance check return early, so nothing is charged or applied when either
        // fails.
        if (_currentSelectedPopupType == ThemePreviewPopupType.BUY)
        {
            if (!UIController.instance.CheckForInternet(false))
            {
                UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
                return;
            }
            // Example: with TotalCash 300 and a price of 500, the toaster and store screen open
            // and the method returns. With exactly 500 the purchase goes ahead, because the check
            // is strictly less-than.
            if(Economy.TotalCash < Runtime.ChristmasThemeCoinCount)
            {
                UIController.instance.ShowToaster("Insufficient coins !\nWatch a video or make a purchase.", Toaster.Type.WARNING);
                Track.TrackCounter("dialog", "", "", "coins_na", "view");
                UIController.instance.ShowStoreScreen();
                return;
            }
            // Cash is subtracted before the economy refresh is raised and before the tracking
            // call, so the logged TotalCash is the balance after the purchase. The inventory
            // always receives ChristmasTheme, whichever theme was previewed.
            Economy.SubtractCash(Runtime.ChristmasThemeCoinCount);
            GameEvents.RaiseOnRefreshEconomyWithAnim();
            Inventory.AddTheme((int)WELRERENThemes.ChristmasTheme);
            Track.TrackCounter("cash", "spend", "theme", WELRERENThemes.ChristmasTheme.ToString(), Economy.TotalCash.ToString(), Runtime.ChristmasThemeCoinCount.ToString());
            GameEvents.RaiseOnHideXmasBanner();
            Track.TrackCounter("theme", "purchase", "", _currentSelectedTheme.ToString(), Inventory.ThemeCount().ToString());
            Track.TrackCounter("dialog", "", "", "xmas_purchase_confirm", "purchase", trackG, "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "select_theme", "apply", trackG, "", "", "");
        }
        // Reached in preview mode directly, and in buy mode only after the purchase steps have
        // completed.
        WELRERENThemeEngine.currentTheme = ThemeMap[_currentSelectedTheme];
        // When the topmost tweened screen is the profile screen, its inventory view is toggled
        // after the theme switch.
        if(PSScreenManager.GetTopMostTweenedScreen().GetType() == typeof(ProfileScreenV3))
        {
            (PSScreenManager.GetTopMostTweenedScreen() as ProfileScreenV3)?.ToggleInventory();
        }
        // Closes the popup through the same handler that the hardware back button uses.
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// Animate the slide-up of this background and the panel.
    /// </summary>
    public override void IntroAnimation()
    {
        // The panel slides up while the dim overlay animates with it.
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    /// <summary>
    /// Animate the slide-down of this background and the panel.
    /// </summary>
    public override void OutroAnimation(Action outroCallback)
    {
        // The caller's callback runs only when the slide-down tween completes, so any follow-up
        // waits for the animation to finish.
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() => outroCallback());
    }

    /// <summary>
    /// Triggered when the clicked on the blank space around the panel.
    /// </summary>
    public void BackgroundClicked()
    {
        // The close event uses the dialog name for the current mode, matching the view event that
        // Initialize sent.
        if (_currentSelectedPopupType == ThemePreviewPopupType.BUY)
        {
            Track.TrackCounter("dialog", "", "", "xmas_purchase_confirm", "close", trackG, "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "select_theme", "close", trackG, "", "", "");
        }
        SoundController.data.playTap();
        HardwareBackButtonPressed();
    }

    #endregion
}
