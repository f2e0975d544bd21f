/*
 * Builds a profile screen on top of ProfileScreenV2 that adds a stats/inventory tab pair, a theme
 * inventory with preview buttons for three themes, a Christmas free-trial countdown and a perk
 * panel for the level-progression feature. Initialize takes a ProfileScreenV3Data from the first
 * parameter and sets up either the opponent view, which shows stats only, or the player's own
 * view, which calls ToggleInventory when either theme experiment is on. ToggleInventory reads the
 * shared _inventoryCurrentlyActive flag, which Initialize and the tab buttons set before calling
 * it, and redraws tabs, panels and theme marks from that flag. PerkClicked shows a positioned
 * tooltip that CloseToasterPerk or HideBlackOverlay later dismisses.
 */
using UnityEngine;
using WELREREN;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

/// <summary>
/// Parameters passed to ProfileScreenV3.Initialize as its first argument. isMyProfile picks the
/// player's own view or the opponent view. pd, bbState, fromMyProfile, source, prevScreen and
/// buttonCta are used only by the opponent view, which passes them to SetupOppData.
/// </summary>
public class ProfileScreenV3Data
{
    /// <summary>
    /// When the player's own profile opens with a theme experiment on, this picks the starting tab:
    /// true opens the inventory tab and false opens the stats tab.
    /// </summary>
    public bool directlyOpenInventory = false;
    public bool isMyProfile = true;
    public bool fromMyProfile = false;
    public string source = "";
    public int prevScreen = -1;
    public UnityAction buttonCta = null;
    public bool fromBottomPanel;
    public string sourceForTracking;
    public ProfileData pd;
    public ProfileScreenV2.BottomButtonState bbState;
    /// <summary>
    /// Requests the first-time perk highlight. Initialize uses it to open the perk 3 tooltip under
    /// an overlay, then resets it to false, so the highlight happens once per data object.
    /// </summary>
    public bool highlightPerksPanel = false;
}

public class ProfileScreenV3 : ProfileScreenV2
{
    #region Header
    [Space]
    [Header("ProfileScreenV3 - Inventory")]
    [SerializeField] private GameObject statsTabActiveBackground;
    [SerializeField] private GameObject inventoryTabActiveBackground;
    [SerializeField] private WELRERENText statsTabText;
    [SerializeField] private WELRERENText inventoryTabText;
    [SerializeField] private GameObject statsTabPanel;
    [SerializeField] private GameObject inventoryTabPanel;
    [SerializeField] private GameObject tabSelectorArea;
    [SerializeField] private GameObject profHeaderNav;
    [SerializeField] private GameObject profTopNav;
    [SerializeField] private GameObject profInventoryJewel;
    [SerializeField] private GameObject moreThemesHeader;
    [SerializeField] private GameObject moreThemesTab;
    [SerializeField] private GameObject moreThemesDivider;

    [Space]
    [Header("Vintage Theme - Revert this for Themes V3")]
    [SerializeField] private GameObject seePreviewVintageButton;
    [SerializeField] private GameObject currentActiveVintageMark;
    [SerializeField] private GameObject currentActiveVintageRim;

    [Space]
    [Header("Default Theme - Revert his for Themes V3")]
    [SerializeField] private GameObject seePreviewDefaultButton;
    [SerializeField] private GameObject currentActiveDefaultMark;
    [SerializeField] private GameObject currentActiveDefaultRim;

    [SerializeField] private GameObject seePreviewXmasButton;
    [SerializeField] private GameObject timerXmasButton;
    [SerializeField] private GameObject currentActiveXmasMark;
    [SerializeField] private GameObject currentActiveXmasRim;

    [Space]
    [SerializeField] private Image defaultImage;
    [SerializeField] private Image vintageImage;
    [SerializeField] private Image xmasImage;
    [SerializeField] private WELRERENImage backgroundColor;
    [SerializeField] private WELRERENImage backgroundColor2;


    /// <summary>
    /// Kept across Initialize calls. A later call that does not pass a ProfileScreenV3Data reuses
    /// the previous data.
    /// </summary>
    private ProfileScreenV3Data _thisScreenData = null;
    /// <summary>
    /// Which tab is shown. Initialize and the tab buttons set it before calling ToggleInventory,
    /// and FixedUpdate reads it to skip the base screen's per-step updates while the inventory is
    /// open.
    /// </summary>
    private bool _inventoryCurrentlyActive;
    /// <summary>
    /// Fetched again from timerXmasButton on every ToggleInventory call. OnDisable unsubscribes the
    /// expiry popup handler from it.
    /// </summary>
    private Timer themeTimer;

    #region Golden League
    [Space]
    [Header("Perk Panel")]
    [SerializeField] private GameObject perkPanel;
    [SerializeField] private WELRERENImage highlight;
    [SerializeField] private GameObject toasterForPerk;
    [SerializeField] private Button touchLayer;
    [SerializeField] private ScrollRect scrollPos;
    [SerializeField] private GameObject lockForPerkPanel;
    [SerializeField] private GameObject headingForPerKPanel;
    [SerializeField] private WELRERENText perk1Value;
    [SerializeField] private WELRERENText perk2Value;
    [SerializeField] private WELRERENText perk3Value;
    [SerializeField] private WELRERENText perk4Value;
    [SerializeField] private GameObject blackOverlay;

    /// <summary>
    /// Tooltip texts that PerkClicked uses for indexes 1 to 4, in that order. The \n breaks are
    /// part of the displayed text.
    /// </summary>
    private const string Perk1Text = "Chance of getting a free power\n up in one match per day";
    private const string Perk2Text = "Chance of getting a premium\n tile rack for every game";
    private const string Perk3Text = "Additional XP in all XP rewards\n in the game";
    private const string Perk4Text = "Extra moves on leaderboard\n booster";
    #endregion

    #endregion

    #region Overrides
    /// <summary>
    /// Hooks the inventory-seen event, loads the three theme card sprites from the themesv2 bundle
    /// (passing each image's current sprite along with the asset name), then runs the base setup.
    /// OnDestroy removes the same handler.
    /// </summary>
    public override void Awake()
    {
        GameEvents.OnThemeInventorySeen += DisableInventoryJewel;

        defaultImage.sprite = WarsAssetLoader.LoadAsset<Sprite>(defaultImage.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Cataleya_Card", "themesv2");
        vintageImage.sprite = WarsAssetLoader.LoadAsset<Sprite>(vintageImage.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Classic_card", "themesv2");
        xmasImage.sprite = WarsAssetLoader.LoadAsset<Sprite>(xmasImage.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Christmas_Card", "themesv2");
        
        base.Awake();
    }
    
    protected override void OnDestroy()
    {
        GameEvents.OnThemeInventorySeen -= DisableInventoryJewel;

        base.OnDestroy();
    }

    /// <summary>
    /// Hides the unseen-inventory marker. It runs on OnThemeInventorySeen, which ToggleInventory
    /// raises the first time the inventory tab is shown.
    /// </summary>
    private void DisableInventoryJewel()
    {
        profInventoryJewel.SetActive(false);
    }
    
    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // Only a ProfileScreenV3Data in the first slot replaces the stored data. Any other
        // argument leaves _thisScreenData as it was, so it is null only if no data was ever
        // supplied.
        if (parameters.Length > 0 && parameters[0] is ProfileScreenV3Data)
        {
            _thisScreenData = parameters[0] as ProfileScreenV3Data;
        }

        if (_thisScreenData != null)
        {
            // Opponent view: the tab selector and inventory are hidden, the stats panel and both
            // nav bars are forced on, and ToggleInventory is not called.
            if (!_thisScreenData.isMyProfile)
            {
                sourceForTracking = _thisScreenData.sourceForTracking;
                SetupOppData(_thisScreenData.pd, _thisScreenData.bbState, _thisScreenData.fromMyProfile, _thisScreenData.source, _thisScreenData.prevScreen, _thisScreenData.buttonCta);
                tabSelectorArea.SetActive(false);
                inventoryTabPanel.SetActive(false);
                _inventoryCurrentlyActive = false;
                statsTabPanel.SetActive(true);
                profHeaderNav.SetActive(true);
                profTopNav.SetActive(true);
            }
            else
            {
                sourceForTracking = _thisScreenData.sourceForTracking;
                SetupMyData(_thisScreenData.fromBottomPanel);
                // With either theme experiment on, the starting tab comes from
                // directlyOpenInventory and the jewel stays until the inventory has been seen.
                // With both experiments off, the tabs are hidden and both backgrounds take the
                // current theme's Supporting color at palette index _18.
                if (Experiments.VintageTheme != 0 || Experiments.ChristmasTheme != 0)
                {
                    _inventoryCurrentlyActive = _thisScreenData.directlyOpenInventory;
                    profInventoryJewel.SetActive(!Game.ProfileInventorySeen);
                    ToggleInventory();
                }
                else
                {
                    tabSelectorArea.SetActive(false);
                    inventoryTabPanel.SetActive(false);
                    backgroundColor.color = WELRERENThemeEngine.currentTheme.GetSpecificColor(WELRERENColorType.Supporting, WELRERENIndexInPalette._18);
                    backgroundColor2.color = WELRERENThemeEngine.currentTheme.GetSpecificColor(WELRERENColorType.Supporting, WELRERENIndexInPalette._18);
                }
            }
        }
        else
        {
            // With no data at all the screen cannot be set up, so the home screen is requested
            // instead.
            PSUtil.ThrowException("Null ProfileScreenV3Data, trying to return home");
            PSScreenManager._instance.ShowHomeScreen();
        }

        // The perk panel shows only on the player's own profile when level progression is on. The
        // null check covers the missing-data branch above.
        if (LevelProgressionManager.IsFeatureOn && _thisScreenData != null && _thisScreenData.isMyProfile)
        {
            perkPanel.SetActive(true);
            // This must run before the highlight block below, because from level 10 it turns the
            // highlight off and the panel image on, which would undo the highlight if called
            // later.
            InitializePerkPanel();

            if (_thisScreenData.highlightPerksPanel)
            {
                // First-time highlight: the overlay and highlight image are shown, the panel's own
                // image is hidden and perk 3 (XP) is opened. Because highlightPerksPanel is still
                // true at this point, PerkClicked sets the scroll without animation. Because the
                // overlay is active, it also skips the five-second auto-close.
                blackOverlay.SetActive(true);
                highlight.enabled = true;
                perkPanel.GetComponent<WELRERENImage>().enabled = false;
                PerkClicked(3);
                _thisScreenData.highlightPerksPanel = false;
                Track.TrackCounter("main", "footer", "profile", "perks_ftue", "xp");
            }
        }
        else
        {
            perkPanel.SetActive(false);
        }

        MarkAsInitialized();
        Show();

        return this;
    }

    /// <summary>
    /// Redraws both tabs from _inventoryCurrentlyActive, so callers must set that flag first. The
    /// method does not flip anything itself, so calling it twice gives the same result.
    /// </summary>
    public void ToggleInventory()
    {
        if (_inventoryCurrentlyActive)
        {
            // The first inventory view saves ProfileInventorySeen and raises the event, which
            // hides the jewel through DisableInventoryJewel.
            if (!Game.ProfileInventorySeen)
            {
                Game.ProfileInventorySeen = true;
                GameEvents.RaiseOnThemeInventorySeen();
            }
        }

        profHeaderNav.SetActive(!_inventoryCurrentlyActive);
        profTopNav.SetActive(!_inventoryCurrentlyActive);
        
        statsTabActiveBackground.SetActive(!_inventoryCurrentlyActive);
        inventoryTabActiveBackground.SetActive(_inventoryCurrentlyActive);
        
        // The active tab's text gets Primary and the other tab's gets Secondary. OnThemedSetup is
        // called after each color change.
        statsTabText.textColor = _inventoryCurrentlyActive ? WELRERENTextColors.Secondary : WELRERENTextColors.Primary;
        statsTabText.OnThemedSetup();
        
        inventoryTabText.textColor = _inventoryCurrentlyActive ? WELRERENTextColors.Primary : WELRERENTextColors.Secondary;
        inventoryTabText.OnThemedSetup();
        
        inventoryTabPanel.SetActive(_inventoryCurrentlyActive);
        statsTabPanel.SetActive(!_inventoryCurrentlyActive);

        // The default theme card is always evaluated. Its preview button shows only when another
        // theme is in use, and its mark and rim show only when it is the current theme.
        var isDefaultThemeActive = WELRERENThemeEngine.currentTheme.Theme == WELRERENThemes.ThemeWWCurrent;
        seePreviewDefaultButton.SetActive(!isDefaultThemeActive);
        currentActiveDefaultMark.SetActive(isDefaultThemeActive);
        currentActiveDefaultRim.GetComponent<WELRERENImage>().enabled = isDefaultThemeActive;

        // The vintage entry appears only if its experiment is on and the theme is owned. Otherwise
        // its rim object is hidden.
        if (Experiments.VintageTheme != 0 && Inventory.HasTheme(WELRERENThemes.VintageTheme))
        {
            currentActiveVintageRim.SetActive(true);
            var isVintageThemeActive = WELRERENThemeEngine.currentTheme.Theme == WELRERENThemes.VintageTheme;
            seePreviewVintageButton.SetActive(!isVintageThemeActive);
            currentActiveVintageMark.SetActive(isVintageThemeActive);
            currentActiveVintageRim.GetComponent<WELRERENImage>().enabled = isVintageThemeActive;
        }
        else
        {
            currentActiveVintageRim.SetActive(false);
        }
        
        themeTimer = timerXmasButton.GetComponent<Timer>();
                
        if (Experiments.ChristmasTheme != 0)
        {
            // The Christmas entry appears if the theme was bought or a claimed free trial has not
            // ended. Trial users who have not bought it get the countdown instead of the preview
            // button and mark, while buyers get the timer hidden. If neither applies, the rim is
            // hidden and the more-themes header, tab and divider are shown.
            if (LocalSessionDataManager.IsChristmasThemePurchased() || IsChristmasThemeFreeTrialOngoing())
            {
                currentActiveXmasRim.SetActive(true);
                var isXmasThemeActive = WELRERENThemeEngine.currentTheme.Theme == WELRERENThemes.ChristmasTheme;
                seePreviewXmasButton.SetActive(!isXmasThemeActive);
                currentActiveXmasMark.SetActive(isXmasThemeActive);
                currentActiveXmasRim.GetComponent<WELRERENImage>().enabled = isXmasThemeActive;

                if (!LocalSessionDataManager.IsChristmasThemePurchased() && IsChristmasThemeFreeTrialOngoing())
                {
                    DisplayTimer();
                }
                else
                {
                    themeTimer.gameObject.SetActive(false);
                }
            }
            else
            {
                currentActiveXmasRim.SetActive(false);
                moreThemesHeader.SetActive(true);
                moreThemesTab.SetActive(true);
                moreThemesDivider.SetActive(true);
            }
        }
        else
        {
            currentActiveXmasRim.SetActive(false);
        }

        // The inventory view counter fires on every redraw with the inventory open, including the
        // first one from Initialize.
        if (_inventoryCurrentlyActive)
        {
            Track.TrackCounter("dialog", "", "", "inventory", "view");
        }
    }

    /// <summary>
    /// A trial counts as ongoing only after the free claim was taken and before the free period is
    /// over. Purchase is checked separately by the callers.
    /// </summary>
    private bool IsChristmasThemeFreeTrialOngoing()
    {
        return LocalSessionDataManager.ChristmasThemeFreeClaimed && 
               !LocalSessionDataManager.IsChristmasThemeFreePeriodOver();
    }

    /// <summary>
    /// Points the timer at server time and the trial end time. The expiry handler is removed before
    /// being added, so repeated ToggleInventory calls leave a single subscription. It also hides
    /// the preview button and active mark that ToggleInventory just set.
    /// </summary>
    private void DisplayTimer()
    {
        themeTimer.gameObject.SetActive(true);
        themeTimer.SetToUseServerTime();
        themeTimer.enabled = true;
        themeTimer.finalTime = Runtime.ChristmasThemeFreeEndTime;
        themeTimer.OnTimerEnd -= ShowChristmasThemeExpirePopup;
        themeTimer.OnTimerEnd += ShowChristmasThemeExpirePopup;
        seePreviewXmasButton.SetActive(false);
        currentActiveXmasMark.SetActive(false);
    }

    /// <summary>
    /// Called by the timer when the trial ends: hides the countdown and shows the expired
    /// free-claim popup.
    /// </summary>
    private void ShowChristmasThemeExpirePopup()
    {
        themeTimer.gameObject.SetActive(false);
        PSScreenManager.ShowPopupImmediate<ChristmasThemeDiscoveryPopup>(
            ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM_EXPIRED);
    }
    
    /// <summary>
    /// Base per-step updates run only while the stats tab is shown.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (!_inventoryCurrentlyActive)
            base.FixedUpdate();
    }

    /// <summary>
    /// Each preview button plays the tap sound, logs which theme was chosen and opens
    /// ThemePreviewPopup in preview mode for that theme.
    /// </summary>
    public void VintagePreviewClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "inventory", "theme", "vintage");
        PSScreenManager.ShowPopupImmediate<ThemePreviewPopup>(WELRERENThemes.VintageTheme, ThemePreviewPopup.ThemePreviewPopupType.PREVIEW);
    }
    
    public void CattalyaPreviewClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "inventory", "theme", "default");
        PSScreenManager.ShowPopupImmediate<ThemePreviewPopup>(WELRERENThemes.ThemeWWCurrent, ThemePreviewPopup.ThemePreviewPopupType.PREVIEW);
    }

    public void ChristmasPreviewClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "inventory", "theme", "christmas");
        PSScreenManager.ShowPopupImmediate<ThemePreviewPopup>(WELRERENThemes.ChristmasTheme, ThemePreviewPopup.ThemePreviewPopupType.PREVIEW);
    }
    #endregion

    #region Perk Panel
    /// <summary>
    /// Below level 10 nothing is changed, so the panel keeps the state it already had. From level
    /// 10 the lock is hidden and the four values are filled: the first three as percentages and the
    /// fourth as a plain count. For example, 15 shows as 15% and 3 shows as 3.
    /// </summary>
    private void InitializePerkPanel()
    {
        if (LevelProgressionManager.CurrentLevel >= 10)
        {
            lockForPerkPanel.SetActive(false);
            headingForPerKPanel.SetActive(true);
            
            perk1Value.text = LevelProgressionManager.ManagerData.FreePowerupPerkPercent + "%";
            perk2Value.text = LevelProgressionManager.ManagerData.FreePremiumTileRackPerkPercent + "%";
            perk3Value.text = LevelProgressionManager.ManagerData.XPBenefitPercent + "%";
            perk4Value.text = LevelProgressionManager.ManagerData.BoosterExtraMoves.ToString() ?? "";
            
            highlight.enabled = false;
            perkPanel.GetComponent<WELRERENImage>().enabled = true;
        }
    }

    /// <summary>
    /// Opens the tooltip for perk index 1 to 4. It scrolls the panel to 0.9, moves the tooltip and
    /// its arrow (child 0) to fixed x positions, and writes the perk text into child 1. Any other
    /// index still shows the tooltip but leaves its position and text unchanged.
    /// </summary>
    public void PerkClicked(int index)
    {
        SoundController.data.playTap();
        // This is false only during the first-time highlight call from Initialize, which jumps the
        // scroll at once. Every other click animates the scroll over three seconds.
        bool transitionToIt = !_thisScreenData.highlightPerksPanel;

        if (transitionToIt)
        {
            DOTweenModuleUI.DOVerticalNormalizedPos(scrollPos, 0.9f, 3f);
        }
        else
        {
            scrollPos.verticalNormalizedPosition = 0.9f;
        }
        
        toasterForPerk.SetActive(true);
        touchLayer.gameObject.SetActive(true);

        // Only x is replaced below. Both objects keep their current y and z values.
        Vector3 panelPos = toasterForPerk.transform.localPosition;
        Transform arrow = toasterForPerk.transform.GetChild(0);
        Vector3 arrowPos = arrow.localPosition;
        
        switch (index)
        {
            // For example, index 1 places the tooltip at local x -130 and its arrow at local x
            // -250 within it. The other cases follow the same pattern with their own pair of
            // values.
            case 1:
                toasterForPerk.transform.localPosition = new Vector3(-130, panelPos.y, panelPos.z);
                arrow.localPosition = new Vector3(-250, arrowPos.y, arrowPos.z);
                toasterForPerk.transform.GetChild(1).GetComponent<WELRERENText>().text = Perk1Text;
                Track.TrackCounter("main", "footer", "profile", "perks", "power_up");
                Track.TrackCounter("dialog", "profile", "power_up", "perks", "view");
                break;
            case 2:
                toasterForPerk.transform.localPosition = new Vector3(-80, panelPos.y, panelPos.z);
                arrow.localPosition = new Vector3(-50, arrowPos.y, arrowPos.z);
                toasterForPerk.transform.GetChild(1).GetComponent<WELRERENText>().text = Perk2Text;
                Track.TrackCounter("main", "footer", "profile", "perks", "tile_rack");
                Track.TrackCounter("dialog", "profile", "tile_rack", "perks", "view");
                break;
            case 3:
                toasterForPerk.transform.localPosition = new Vector3(20, panelPos.y, panelPos.z);
                arrow.localPosition = new Vector3(100, arrowPos.y, arrowPos.z);
                toasterForPerk.transform.GetChild(1).GetComponent<WELRERENText>().text = Perk3Text;
                Track.TrackCounter("main", "footer", "profile", "perks", "xp");
                Track.TrackCounter("dialog", "profile", "xp", "perks", "view");
                break;
            case 4:
                toasterForPerk.transform.localPosition = new Vector3(130, panelPos.y, panelPos.z);
                arrow.localPosition = new Vector3(230, arrowPos.y, arrowPos.z);
                toasterForPerk.transform.GetChild(1).GetComponent<WELRERENText>().text = Perk4Text;
                Track.TrackCounter("main", "footer", "profile", "perks", "booster");
                Track.TrackCounter("dialog", "profile", "booster", "perks", "view");
                break;
        }
        
        // While the highlight overlay is up, the tooltip stays open until HideBlackOverlay.
        // Otherwise it closes itself after five seconds.
        if (!blackOverlay.activeSelf)
        {
            Invoke(nameof(CloseToasterPerk), 5f);
        }
    }

    /// <summary>
    /// Ends the first-time highlight: cancels any pending auto-close, restores the panel image and
    /// closes the tooltip. The back button also routes here while the overlay is visible.
    /// </summary>
    public void HideBlackOverlay()
    {
        CancelInvoke(nameof(CloseToasterPerk));
        blackOverlay.SetActive(false);
        highlight.enabled = false;
        perkPanel.GetComponent<WELRERENImage>().enabled = true;
        CloseToasterPerk();
    }

    /// <summary>
    /// Closing the tooltip also hides the touch layer that PerkClicked showed with it.
    /// </summary>
    public void CloseToasterPerk()
    {
        if (toasterForPerk.activeSelf)
        {
            toasterForPerk.SetActive(false);
        }
        touchLayer.gameObject.SetActive(false);
    }
    #endregion

    #region Buttons
    /// <summary>
    /// Each tab button sets the shared flag and then redraws. Pressing the tab that is already
    /// active simply redraws and logs again.
    /// </summary>
    public void InventoryTabPressed()
    {
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "profile", "inventory");
        _inventoryCurrentlyActive = true;
        ToggleInventory();
    }
    
    public void StatsTabPressed()
    {
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "profile", "stats");
        _inventoryCurrentlyActive = false;
        ToggleInventory();
    }

    /// <summary>
    /// Decides where more themes leads. It opens the store when the Christmas banner applies, the
    /// free-claim popup while server time is from the free start up to (but not including) the free
    /// end, and the buy popup otherwise. The click is logged in every case.
    /// </summary>
    public void ShowMoreThemesClicked()
    {
        SoundController.data.playTap();
        if (StoreCarousel.ShowChristmasBannerReq())
        {
            UIController.instance.ShowStoreScreen((MultiPlayerGame)null, "profile", "");
        }
        else if (Game.ServerTime >= Runtime.ChristmasThemeFreeStartTime && 
                 Game.ServerTime < Runtime.ChristmasThemeFreeEndTime)
        {
            PSScreenManager.ShowPopupImmediate<ChristmasThemeDiscoveryPopup>(
                ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM,
                true);
        }
        else
        {
            PSScreenManager.ShowPopupImmediate<ChristmasThemeDiscoveryPopup>(
                ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.BUY,
                true);
        }
        Track.TrackCounter("dialog", "", "", "inventory", "theme", "more_themes");
    }
    #endregion

    /// <summary>
    /// Removes the expiry handler so a trial that ends while the screen is disabled does not open
    /// the popup. DisplayTimer adds the handler back on the next redraw.
    /// </summary>
    private void OnDisable()
    {
        if (themeTimer != null)
        {
            themeTimer.OnTimerEnd -= ShowChristmasThemeExpirePopup;
        }
    }

    /// <summary>
    /// Back first dismisses the perk highlight if it is showing. Only when it is not showing does
    /// the base back handling run.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (blackOverlay.activeSelf)
        {
            HideBlackOverlay();
        }
        else base.HardwareBackButtonPressed();
    }
}
