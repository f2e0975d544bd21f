/*
 * Extends the shared screen manager with this game's rules for placing popups, showing the home
 * screen, banner ads, notch background filling and background music. Awake registers a singleton
 * and subscribes handlers to the SDK-initialized, notch-filler, theme and sound events, and
 * OnDestroy removes the SDK and notch subscriptions. Popups are found by assembly-qualified type
 * name and loaded from asset bundles, then either queued on the top tweened screen or instantiated
 * and re-parented onto a canvas chosen by what is in focus. Every successful screen change
 * refreshes the banner ad and the music state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;

public class ScreenManager : PSScreenManager
{
    /// <summary>
    /// Set from the MiniGames experiment each time ShowHomeScreen runs, even when that call returns
    /// early.
    /// </summary>
    public bool isMiniGameExp = false;
    /// <summary>
    /// Assigned in Awake; the static members RefreshBannerAds and CheckAndShowBannerAd read it, so
    /// they need Awake to have run first.
    /// </summary>
    public static ScreenManager instance;
    [SerializeField]
    private WELRERENImage FullScreenBackground;

    [SerializeField]
    private WELRERENGradient FullScreenBackgroundGradient;
    public Transform UnstrechtedCanvas => unstrechedtweenedCanvas;
    public Transform PopupCanvas => popupCanvas;
    public Transform PopupUnstrechedCanvas => unstrechedPopupCanvas;

    public override void Awake()
    {

        base.Awake();
        instance = this;
        // The base manager uses this type as the home screen.
        HomeScreenType = typeof(MpGameListV2);
        // Refreshes the banner once the ad SDK reports that it has initialized, because ads
        // requested before that point cannot be shown.
        MoPubManager.OnSdkInitializedEvent += CheckAndShowBannerAd;

        // The base class raises these static delegates whenever a screen asks for the area behind
        // the notch to be filled or cleared.
        fillNotchFillerInternal += FillNotchFiller;

        fillNotchFillerInternalGradient += FillNotchFiller;

        clearNotchFillerInternal += ClearNotchFiller;



        // Background music is re-evaluated when the theme changes or sound is toggled, as well as
        // on every screen change.
        WELRERENThemeEngine.themeChanged += CheckAndPlayBackgroundMusic;
        SoundController.soundStateChanged += CheckAndPlayBackgroundMusic;

    }

    public override void Start()
    {
        // Moves the manager under the main UI canvas before base.Start runs, so the base setup
        // already sees the final hierarchy.
        transform.parent = UIController.instance.mainCanvas.transform;
        base.Start();
    }


    public override void OnDestroy()
    {
        base.OnDestroy();
        // These unsubscriptions match the static events added in Awake, so a destroyed manager is
        // no longer called back by them.
        MoPubManager.OnSdkInitializedEvent -= CheckAndShowBannerAd;
        PSScreenManager.fillNotchFillerInternal -= FillNotchFiller;
        PSScreenManager.fillNotchFillerInternalGradient -= FillNotchFiller;
        PSScreenManager.clearNotchFillerInternal -= ClearNotchFiller;



    }

    /// <summary>
    /// The gameboard has two tile canvases, one unstretched and one stretched under the bottom
    /// notch; popups pick one through bottomNotchUnstreched.
    /// </summary>
    public static Transform GameboardCanvas => GameController.data.letterTileCanvas.transform;
    static Transform GameboardCanvasStreched => GameController.data.letterTileCanvasStreched.transform;

    public static Type GetPreviousScreenType(int indexFromTop = 1)
    {
        // indexFromTop counts back from the newest history entry, and null comes back when the
        // history is too short. Example: with 3 entries, index 1 gives entry 2 (the current
        // screen) and index 2 gives entry 1; with 1 entry, index 2 gives null.
        return PSScreenManager.ScreenHistory.Count > indexFromTop - 1 ? PSScreenManager.ScreenHistory[PSScreenManager.ScreenHistory.Count - indexFromTop].ScreenType : null;
    }

    public static bool IsTypeGameboard(Type screenType)
    {
        return screenType == typeof(GameboardScreen);
    }

    /// <summary>
    /// Compares exact types, so a subclass of GameboardScreen in focus does not count as the
    /// gameboard.
    /// </summary>
    public bool IsGameboardInFocus => Focus.GetType() == typeof(GameboardScreen);

    /// <summary>
    /// When the popup-manager experiment is on, a popup may be queued on the top tweened screen
    /// instead of being created. In that case the prefab's component is returned rather than a live
    /// instance, so callers cannot assume the returned popup is on screen.
    /// </summary>
    protected override T ShowInternalPopup<T>(Type popupScreenType, bool allowOverlapWithOtherPopups, params object[] parameters)
    {
        GameObject popupPrefab = null;
        T screenReference = default(T);
        if (popupScreenType.AssemblyQualifiedName != null)
        {
            // The dictionary maps a type's assembly-qualified name to its asset name, and
            // screenToAssetBundlesMapping gives the bundle that holds that asset.
            if (screenTypesDictionary != null && screenTypesDictionary.Count > 0 && screenTypesDictionary.ContainsKey(popupScreenType.AssemblyQualifiedName))
            {
                popupPrefab = (GameObject)WarsAssetLoader.LoadAsset(popupPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, screenTypesDictionary[popupScreenType.AssemblyQualifiedName], screenToAssetBundlesMapping[popupScreenType.AssemblyQualifiedName]);
                if (popupPrefab == null) Debug.LogError("Prefab not in .." + ASSET_BUNDLE_NAME);
            }
            else
            {
                Debug.LogError("Rebuild asset bundles");
            }
        }
        else
        {
            Debug.LogError("Could not find " + popupScreenType + " in ScreenManager dictionary.");
        }
        // A popup is only created while some screen has focus, because it is attached to that
        // screen's popup list below.
        if (popupPrefab != null && Focus != null)
        {
            TweenedScreen topMostTweenedScreen = GetTopMostTweenedScreen();
            if (IsPopupManagerFlowActive())
            {
                T requestedPopup = popupPrefab.GetComponent<PopupScreen>() as T;
                // With overlap disallowed, a second popup waits in the top screen's queue until
                // the visible one (or the coin toaster) is gone.
                if (IsAnyPopupVisibleOnCurrentScreen() && !allowOverlapWithOtherPopups)
                {
                    topMostTweenedScreen.AddPopupInQueue(requestedPopup, parameters, true, false);
                    return requestedPopup;
                }

                // Allowing overlap also bypasses the global cooldown, so such popups appear at
                // once.
                bool skipGlobalCooldown = allowOverlapWithOtherPopups;
                if (requestedPopup != null && requestedPopup.ScreenData != null)
                {
                    // Popups subject to the global cooldown are queued while the cooldown is unmet
                    // rather than dropped.
                    if (Requirements.IsGlobalCooldownApplicableForPopup(requestedPopup.GetType()) && !PopupGlobalCooldownSatisfied && !(skipGlobalCooldown))
                    {
                        topMostTweenedScreen.AddPopupInQueue(requestedPopup, parameters, true, false);
                        return requestedPopup;
                    }
                }
            }

            Transform parentForPopup = GetParenForPopup(popupScreenType);
            GameObject goPopupScreen = Instantiate(popupPrefab, parentForPopup);

            // The prefab may be saved inactive; activating it here makes sure its components have
            // woken up before Initialize is called.
            if (!goPopupScreen.activeSelf)
            {
                goPopupScreen.SetActive(true);
            }

            // A prefab without a BaseScreen component leaves screenReference null and only logs an
            // error, so callers must handle a null result.
            screenReference = goPopupScreen.GetComponent<BaseScreen>() as T;

            if (screenReference != null)
            {
                if (screenReference.ScreenData != null && screenReference.ScreenData is PopupScreenData requestedPopupScreenData)
                {
                    // Each branch below re-parents the popup after Instantiate and then resets
                    // scale and offsets, because SetParent keeps world position by default and
                    // would otherwise leave it scaled and offset.
                    if (requestedPopupScreenData.openInsideParentTransform)
                    {
                        // Popups flagged openInsideParentTransform are stretched to fill the
                        // topmost base screen instead of a shared canvas.
                        RectTransform popupRect;
                        GameObject popupGo;
                        popupGo = screenReference.gameObject;
                        popupGo.transform.SetParent(GetTopMostBaseScreen().transform);
                        popupGo.transform.localScale = Constants.VECTOR3_ONE;
                        popupRect = popupGo.transform.GetComponent<RectTransform>();
                        popupRect.offsetMax = Vector2.zero;
                        popupRect.offsetMin = Vector2.zero;
                        popupRect.anchoredPosition = Constants.VECTOR3_ZERO;
                    }
                    else if (GameController.data != null && parentForPopup.transform == GameboardCanvas && screenReference is PopupScreen gamePopupRef)
                    {
                        // The gameboard branch applies only when GetParenForPopup picked the
                        // unstretched gameboard canvas, which happens when the gameboard has
                        // focus.
                        RectTransform popupRect;
                        GameObject popupGo;
                        popupGo = screenReference.gameObject;
                        popupGo.transform.SetParent(gamePopupRef.bottomNotchUnstreched ? GameboardCanvas : GameboardCanvasStreched);
                        popupGo.transform.localScale = Vector3.one;
                        popupGo.transform.localPosition = Vector3.zero;
                        popupRect = popupGo.transform.GetComponent<RectTransform>();
                        popupRect.offsetMax = Vector2.zero;
                        popupRect.offsetMin = Vector2.zero;

                    }
                    else if (screenReference is PopupScreen unstrechedPopup && unstrechedPopup.bottomNotchUnstreched && unstrechedPopupCanvas != null)
                    {
                        // Outside the gameboard, popups that must stay above the bottom notch go
                        // to the dedicated unstretched popup canvas if there is one.
                        RectTransform popupRect;
                        GameObject popupGo;
                        popupGo = screenReference.gameObject;
                        popupGo.transform.SetParent(unstrechedPopupCanvas);
                        popupGo.transform.localScale = Vector3.one;
                        popupGo.transform.localPosition = Vector3.zero;
                        popupRect = popupGo.transform.GetComponent<RectTransform>();
                        popupRect.offsetMax = Vector2.zero;
                        popupRect.offsetMin = Vector2.zero;
                    }
                    else if (Focus is D0FtueScreen && screenReference is PopupScreen ftuePopup)
                    {
                        // During the day-zero tutorial screen, popups go onto that screen's own
                        // canvases so they layer with the tutorial.
                        RectTransform popupRect;
                        GameObject popupGo;
                        popupGo = screenReference.gameObject;
                        D0FtueScreen focus = Focus as D0FtueScreen;
                        popupGo.transform.SetParent(ftuePopup.bottomNotchUnstreched ? focus.FtueCanvas : focus.FtueCanvasStreatched);
                        popupGo.transform.localScale = Vector3.one;
                        popupGo.transform.localPosition = Vector3.zero;
                        popupRect = popupGo.transform.GetComponent<RectTransform>();
                        popupRect.offsetMax = Vector2.zero;
                        popupRect.offsetMin = Vector2.zero;
                    }

                    // Tells the top screen that a popup it manages has been shown, so its queue
                    // and cooldown tracking stay current; overlapping popups are left out of that
                    // tracking.
                    if (IsPopupManagerFlowActive() && !allowOverlapWithOtherPopups)
                    {
                        topMostTweenedScreen.OnPopupShownFromScreenManager(screenReference.GetType());
                    }
                }

              
                (Focus as TweenedScreen)?.Popups.Add(screenReference as PopupScreen);
                (screenReference as PopupScreen).ParentScreen = Focus as TweenedScreen;
                // Registering the popup with the focused screen and setting its parent comes
                // before Initialize, so the popup counts as visible when
                // IsAnyPopupVisibleOnCurrentScreen runs during setup.
                screenReference.Initialize(parameters);
            }
            else
            {
                Debug.LogError("Exception! Component extending BaseScreen (" + popupScreenType.AssemblyQualifiedName + ") could not be found on prefab.");
            }
        }
        else
        {
            Debug.LogError("Cannot open popup, Screen in focus is null!");
        }

        return screenReference;
    }

    /// <summary>
    /// Only the two animation popups go on the gameboard's upper canvas; every other popup uses the
    /// gameboard canvas while the gameboard is in focus, and otherwise the general popup canvas.
    /// </summary>
    protected override Transform GetParenForPopup(Type popupScreenType)
    {
        if (popupScreenType == typeof(SmartBotAnimationPopup) || popupScreenType == typeof(SoloPlayAnimationPopup))
        {
            return GameController.data.upperCanvas.transform;
        }
        else
        {
            return (IsGameboardInFocus ? GameboardCanvas : popupCanvas);
        }
    }

    /// <summary>
    /// Each filler waits for the end of the frame before copying colours, so it reads the sample's
    /// colours after that frame's layout and theme updates.
    /// </summary>
    public void FillNotchFiller(Image sample)
    {
        StartCoroutine(NotchFillerEnumerator(sample));
    }
    public void FillNotchFiller(Coffee.UIExtensions.UIGradient sample)
    {
        StartCoroutine(NotchFillerEnumerator(sample));
    }

    /// <summary>
    /// Hides both the solid and the gradient background behind the notch.
    /// </summary>
    public void ClearNotchFiller()
    {
        FullScreenBackgroundGradient.enabled = false;
        FullScreenBackground.enabled = false;
        FullScreenBackground.gameObject.SetActive(false);
    }

    public IEnumerator NotchFillerEnumerator(Image sample)
    {

        // The colour is read after the wait, so a colour set on the sample later in the same frame
        // is the one copied.
        yield return new WaitForEndOfFrame();
        FullScreenBackground.gameObject.SetActive(true);
        FullScreenBackground.enabled = true;
        FullScreenBackground.color = sample.color;
        FullScreenBackground.gameObject.SetActive(true);
    }

    public IEnumerator NotchFillerEnumerator(Coffee.UIExtensions.UIGradient sample)
    {

        yield return new WaitForEndOfFrame();
        // All four gradient corners are copied, so the notch area matches the sample gradient
        // exactly.
        FullScreenBackgroundGradient.color1 = sample.color1;
        FullScreenBackgroundGradient.color2 = sample.color2;
        FullScreenBackgroundGradient.color3 = sample.color3;
        FullScreenBackgroundGradient.color4 = sample.color4;
        FullScreenBackgroundGradient.enabled = true;
    }
    /// <summary>
    /// One-shot flag: when set, the next ShowHomeScreen call clears it and keeps the screen already
    /// shown at launch instead of opening the game list.
    /// </summary>
    public static bool screenShownOnLaunch = false;
    public override void ShowHomeScreen()
    {


        // Read before the UIController check, so the flag is refreshed even when the method
        // returns early.
        isMiniGameExp = Experiments.MiniGames == 1;

        if (UIController.instance == null)
        {
            return;
        }

        // The launch path only re-applies the bottom panel if it is already active, and skips the
        // tracking and notification steps below.
        if (screenShownOnLaunch)
        {
            screenShownOnLaunch = false;

            if (UIController.instance.BottomPanel != null && UIController.instance.BottomPanel.activeSelf)
            {
                UIController.instance.ToggleBottomPanel(true);
            }
        }
        else
        {
            // Sets the shared current-screen value to 2 and hides the bottom panel before the game
            // list screen is shown.
            Util.CurScreen = 2;
            UIController.instance.ToggleBottomPanel(false);
            ShowScreen<MpGameListV2>();


            UIController.instance.CheckAndMoveResultPanelsToCompleted();
            UIController.instance.MultipleGameScreenTrackCall();

            // After the list is shown, finished games are moved to the completed results, the
            // screen visit is tracked and any in-game notification is closed.
            Util.CheckAndCloseInGameNotif();
        }
    }


    public override BaseScreen ShowInternalScreen(Type baseScreenType, params object[] parameters)
    {
        // Ads and music are refreshed only when the base manager actually produced a screen.
        BaseScreen screenRef = base.ShowInternalScreen(baseScreenType, parameters);

        if (screenRef != null)
        {
            CheckAndShowBannerAd("");
            CheckAndPlayBackgroundMusic();
        }

        return screenRef;
    }

    /// <summary>
    /// The string parameter is never read; it lets the method subscribe to the SDK-initialized
    /// event.
    /// </summary>
    private void CheckAndShowBannerAd(string unUsedAdIdVariable = "")
    {
        AdNetwork.curActiveScreen = instance.gameObject;
        AdNetwork.instance.CheckAndShowBannerAd(PSScreenManager.ScreenManagerCurrentScreen, false);
    }

    public static void RefreshBannerAds(int alternateCurrentScreen = -1)
    {
        // -1 means "use the manager's current screen"; any other value is passed to the ad network
        // as the screen to show banners for.
        if (alternateCurrentScreen == -1)
        {
            instance.CheckAndShowBannerAd("");
        }
        else
        {
            AdNetwork.curActiveScreen = PSScreenManager._instance.gameObject;
            AdNetwork.instance.CheckAndShowBannerAd(alternateCurrentScreen, false);
        }
        // Raised on both paths so other listeners can refresh their own banners.
        GameController.RaiseRefreshBannerAds();
    }

    protected override void ShowQuitGamePopup()
    {
        base.ShowQuitGamePopup();
        // The base behaviour runs first, then this game's quit confirmation popup is shown.
        ShowPopup<QuitScreen>();
    }

    #region Screen Manager Extensions

    public RectTransform GetScreenRootCanvasRectTransform()
    {
        // Returns the RectTransform of the root canvas above the tweened screens, which is the
        // tweened canvas itself when that is already a root canvas.
        Canvas tweenedCanvasRef = tweenedCanvas.GetComponent<Canvas>();
        if (tweenedCanvasRef.isRootCanvas)
        {
            return tweenedCanvas.GetComponent<RectTransform>();
        }
        else
        {
           return tweenedCanvasRef.rootCanvas.GetComponent<RectTransform>();
        }
    }
    #endregion


    #region Audio Controls

    private void CheckAndPlayBackgroundMusic()
    {
        // Background music plays only under the Christmas theme; any other theme stops it.
        if (WELRERENThemeEngine.currentTheme.Theme == WELRERENThemes.ChristmasTheme)
        {
            // Muting rather than stopping keeps the track ready to resume when the scrabble view
            // closes.
            if (UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf) //if scrabble is showing mute the music
            {
                SoundController.data.MuteBackgroundMusic();
            }
            else
            {
                SoundController.data.PlayBackgroundMusic();
            }
        }
        else
        {
            SoundController.data.StopBackgroundMusic();
        }
    }
    #endregion

    public override bool IsAnyPopupVisibleOnCurrentScreen()
    {
        var topMostTweenedScreen = GetTopMostTweenedScreen();
        // A live coin toaster counts as a visible popup, so queued popups wait for it as well.
        return ((topMostTweenedScreen != null && topMostTweenedScreen.Popups != null && topMostTweenedScreen.Popups.Count > 0) || (CoinToaster.IsCoinToasterAlive));
    }

    public override bool IsPopupManagerFlowActive()
    {
        // Any non-zero value of the PopupManager experiment turns on the queue and cooldown logic
        // in ShowInternalPopup.
        return (Experiments.PopupManager != 0);
    }

    static List<Type> _popupScreenTypes;
    public static List<Type> PopupScreenTypes
    {
        get
        {
            // Built on first use by scanning the current AppDomain for PopupScreen subclasses; an
            // empty result is scanned again on the next access.
            if (_popupScreenTypes == null) _popupScreenTypes = new List<Type>();
            if (_popupScreenTypes.Count == 0)
            {
                _popupScreenTypes = ScreenManagerHelper.GetAllDerivedTypes(AppDomain.CurrentDomain, typeof(PopupScreen)).ToList();
            }
            return _popupScreenTypes;
        }
    }
}
