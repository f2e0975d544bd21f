/*
 * Loads screen and popup prefabs by type, shows them, and tracks which screen has focus, through
 * one live instance stored in _instance. The first read of DictionaryScriptableObjectInternal,
 * forced from Awake, loads a scriptable object and fills two maps keyed by assembly-qualified type
 * name: one gives the prefab asset name and the other the bundle label. ShowScreen hides the
 * focused screen, then loads or reuses the prefab, parents it to a canvas, makes it the Focus,
 * initializes it and records it in ScreenHistory; GoBackOnStack pops that history and reopens the
 * previous entry. Popups are added to the focused TweenedScreen's Popups list, or handed to that
 * screen's queue while the popup-manager flow is on, which it is not unless a subclass overrides
 * IsPopupManagerFlowActive. Static actions queued with DoOnStart are run by a loop that polls
 * every 200 ms once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using Coffee.UIExtensions;
using WellaLor;

public class PSScreenManager : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Set in Awake to the newest instance and cleared in OnDestroy only while it still refers to
    /// the object being destroyed, so a later instance is not dropped when an older one is
    /// destroyed.
    /// </summary>
    public static PSScreenManager _instance = null;

    /// <summary>
    /// Backing field for DictionaryScriptableObjectInternal; it stays null until a load succeeds,
    /// so each read of the property retries the load until then.
    /// </summary>
    private WellaLor.ScreenManagerDictionaryScriptableObject _dictionaryScriptableObjectInternal;
    /// <summary>
    /// Showing a screen of this type resets the history to that single entry. GoBackOnStack also
    /// compares the focused screen with it to choose between the quit popup and the home screen.
    /// </summary>
    protected Type HomeScreenType;
    
    public const string SCREEN_MANAGER_DICTIONARY_FILENAME = "screenManagerDictionary";
    /// <summary>
    /// Milliseconds between runs of the pending-action loop.
    /// </summary>
    private const float REPEAT_COMPUTATION_DURATION_MS = 200f;

    /// <summary>
    /// Maps an assembly-qualified type name to a prefab asset name. It is filled together with
    /// screenToAssetBundlesMapping, so a key found here is also found there.
    /// </summary>
    protected Dictionary<string, string> screenTypesDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Maps the same type names to the bundle label that ShowInternalScreen loads each screen
    /// prefab from.
    /// </summary>
    protected Dictionary<string, string> screenToAssetBundlesMapping = new Dictionary<string, string>();
    /// <summary>
    /// Live GameObjects registered through LoadPrefabToMeomry, keyed by runtime type.
    /// ShowInternalScreen reactivates these objects in place instead of instantiating a new copy.
    /// </summary>
    protected Dictionary<Type, GameObject> prefabsInMemory = new Dictionary<Type, GameObject>();

    /// <summary>
    /// Bundle name used when loading popup prefabs and in the screen error message; screens
    /// themselves load from their per-type label.
    /// </summary>
    [SerializeField] protected string ASSET_BUNDLE_NAME;
    /// <summary>
    /// Default popup parent, returned by GetParenForPopup unless a subclass overrides it.
    /// </summary>
    [SerializeField] protected Transform popupCanvas;
    /// <summary>
    /// Parent for TweenedScreens whose bottomNotchStrech flag is set; when null, those screens stay
    /// under unstrechedtweenedCanvas.
    /// </summary>
    [SerializeField] protected Transform tweenedCanvas = null;
    /// <summary>
    /// Parent for every newly instantiated screen.
    /// </summary>
    [SerializeField] protected Transform unstrechedtweenedCanvas = null;
    /// <summary>
    /// Parent for popups whose bottomNotchUnstreched flag is set, unless they open inside their
    /// parent transform.
    /// </summary>
    [SerializeField] protected Transform unstrechedPopupCanvas = null;

    /// <summary>
    /// Created on the first DoOnStart call and set back to null once the polling loop has emptied
    /// it. It is static, so the loop of any live instance runs the queue.
    /// </summary>
    protected static List<Action> pendingActions = null;
    /// <summary>
    /// Set to the screenId from the ScreenData of each screen shown through ShowInternalScreen.
    /// </summary>
    public static int ScreenManagerCurrentScreen = 0;
    /// <summary>Screen numbers (as kept in Util.CurScreen) of the screens the bottom panel switches between.</summary>
    public static class SCREEN_TAG_ENUM
    {
        public const int ScreenGameList = 2, ScreenCreate = 4, ScreenProfile = 5, ScreenFriendList = 7, ScreenQuestCenter = 28,
            ScreenLeaderboard = 30, ScreenStore = 32;
    }
    /// <summary>
    /// Compared with PSUtil.GetCurrentTimestamp in PopupGlobalCooldownSatisfied, so it must use the
    /// same units as that timestamp.
    /// </summary>
    public static long lastPopupSeenAt = 0;

    /// <summary>
    /// True once Runtime.PopupCooldown has passed since lastPopupSeenAt. For example, with
    /// lastPopupSeenAt = 100 and a cooldown of 30, it becomes true when the current timestamp
    /// reaches 130.
    /// </summary>
    public static bool PopupGlobalCooldownSatisfied
    {
        get
        {
            return lastPopupSeenAt + Runtime.PopupCooldown <= PSUtil.GetCurrentTimestamp();
        }
    }

    private BaseScreen _focus = null;
    /// <summary>
    /// Setting a non-null screen raises OnScreenManagerScreenOpened with that screen's runtime
    /// type, and setting null raises nothing. ShowInternalScreen sets it before calling Initialize,
    /// so listeners are told about the screen before it initializes.
    /// </summary>
    public BaseScreen Focus
    {
        get
        {
            return _focus;
        }
        set
        {
            _focus = value;
            if (_focus != null)
            {
                // Raise OnScreenManagerScreenOpened(focus.GetType());
                RaiseScreenManagerScreenOpened(_focus.GetType());
            }
        }
    }

    public static void RaiseScreenManagerScreenOpened(Type baseScreenType)
    {
        OnScreenManagerScreenOpened?.Invoke(baseScreenType);
    }

    /// <summary>
    /// The notch-filler delegates are static, so every subscriber shares them. The Raise methods
    /// below invoke them only when at least one handler is attached.
    /// </summary>
    protected delegate void FillNotchFillerInternal(Image sample);
    protected delegate void FillNotchFillerInternalGradient(UIGradient sample);

    public delegate void ScreenManagerScreenOpened(Type baseScreenType);

    public static ScreenManagerScreenOpened OnScreenManagerScreenOpened;

    protected static FillNotchFillerInternal fillNotchFillerInternal;
    protected static FillNotchFillerInternalGradient fillNotchFillerInternalGradient;

    protected static Action clearNotchFillerInternal;
    /// <summary>
    /// Ordered visits, with the current screen last. The getter creates the list on first use, so
    /// ScreenHistory never returns null, even after it is assigned null.
    /// </summary>
    private static List<ScreenManagerHistoryEntry> _screenHistory = null;
    public static List<ScreenManagerHistoryEntry> ScreenHistory
    {
        get
        {
            if (_screenHistory == null)
            {
                _screenHistory = new List<ScreenManagerHistoryEntry>();
            }
            return _screenHistory;
        }
        set
        {
            _screenHistory = value;
        }
    }
    #endregion

    #region Unity Methods
    // Set up the cache
    public virtual void Awake()
    {
        // The instance must be set first, because SetupInternalDictionary reads _instance and
        // would otherwise log an error and return.
        _instance = this;
        SetupInternalDictionary();
    }

    // Cleanup
    public virtual void OnDestroy()
    {
        // This also stops coroutines started through StartSmCoroutine, since they run on this
        // instance.
        StopAllCoroutines();
        if (_instance == this)
        {
            _instance = null;
        }
    }

    // The device back key goes to the screen in focus.
    private void Update()
    {
        // Unity reports the Android back button as KeyCode.Escape, so the same path serves both.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackActionOnFocus();
        }
    }

    // Force instantiate the internal dictionary
    public static void SetupInternalDictionary()
    {
        if (!_instance)
        {
            Debug.LogError("Couldn't setup internal dictionary for screen manager, instace is null");
            return;
        }

        // The value is read only so that the property getter runs and fills the lookup maps; the
        // local is not used after that.
        WellaLor.ScreenManagerDictionaryScriptableObject tempDictionary = _instance.DictionaryScriptableObjectInternal;
    }

    public WellaLor.ScreenManagerDictionaryScriptableObject DictionaryScriptableObjectInternal
    {
        // Cached data
        get
        {
            // Load the data from the file.
            if (!_dictionaryScriptableObjectInternal)
            {
                // The loaded object holds three parallel lists, keys, values and labels, that are
                // read by the same index i below.
                _dictionaryScriptableObjectInternal = (WellaLor.ScreenManagerDictionaryScriptableObject)WarsAssetLoader.LoadAsset(_dictionaryScriptableObjectInternal, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, SCREEN_MANAGER_DICTIONARY_FILENAME, "contentassetbundle");

                // If loading fails, the maps stay empty and every screen or popup lookup logs
                // "Rebuild asset bundles".
                if (_dictionaryScriptableObjectInternal != null)
                {
                    for (int i = 0; i < _dictionaryScriptableObjectInternal.keys.Count; i++)
                    {
                        // When a type name appears more than once, the first entry is kept and
                        // each later one is logged and skipped.
                        if (!screenTypesDictionary.ContainsKey(_dictionaryScriptableObjectInternal.keys[i]))
                        {
                            screenTypesDictionary.Add(_dictionaryScriptableObjectInternal.keys[i], _dictionaryScriptableObjectInternal.values[i]);
                            screenToAssetBundlesMapping.Add(_dictionaryScriptableObjectInternal.keys[i], _dictionaryScriptableObjectInternal.labels[i]);
                        }
                        else
                        {
                            Debug.LogError("Issue with ScreenManager ScriptableObject Dictionary:\n" + "Two or more files using the type " + _dictionaryScriptableObjectInternal.keys[i] + "\n\n" + _dictionaryScriptableObjectInternal.values[i] + "\n" + screenTypesDictionary[_dictionaryScriptableObjectInternal.keys[i]]);
                        }
                    }
                }
            }

            return _dictionaryScriptableObjectInternal;
        }
    }

    public virtual void Start()
    {
        // InvokeRepeating takes seconds, so the _MS constant is converted and this polls every
        // 200 milliseconds, starting immediately.
        InvokeRepeating("InvokeRepeatingOnStart", 0, REPEAT_COMPUTATION_DURATION_MS / 1000f);
    }

    /// <summary>
    /// Runs the queue from the end, so the most recently added action runs first. An action queued
    /// during a pass lands past the current index and is not run until the next tick, and it also
    /// keeps the list from being set to null.
    /// </summary>
    public void InvokeRepeatingOnStart()
    {
        if (pendingActions != null && pendingActions.Count > 0)
        {
            for (var i = pendingActions.Count - 1; i >= 0; --i)
            {
                pendingActions[i]?.Invoke();
                pendingActions.RemoveAt(i);
            }

            if (pendingActions.Count <= 0)
            {
                pendingActions = null;
            }
        }
    }

    #endregion

    public static void RaiseFillNotchFillerInternal(Image sample)
    {
        fillNotchFillerInternal?.Invoke(sample);
    }

    public static void RaiseFillNotchFillerInternalGradient(UIGradient sample)
    {
        fillNotchFillerInternalGradient?.Invoke(sample);
    }

    public static void RaiseClearNotchFillerInternal()
    {
        clearNotchFillerInternal?.Invoke();
    }

    #region ScreenManager APIs

    /// <summary>
    /// The home type resets the history to a single entry. Any other type first removes the
    /// earliest entry that ObjectComparer finds equal and then appends the new one, so reopening a
    /// visited screen moves it to the top: [Home, A, B] becomes [Home, B, A] when A is shown again
    /// with the same parameter objects.
    /// </summary>
    protected void AddToScreenHistoryStack(Type type, params object[] parameters)
    {
        if (type == HomeScreenType)
        {
            ScreenHistory.Clear();
            ScreenHistory.Add(new ScreenManagerHistoryEntry(HomeScreenType));
            return;
        }

        ScreenManagerHistoryEntry tempEntry = new ScreenManagerHistoryEntry(type, parameters);

        for (int i = 0; i < ScreenHistory.Count; i++)
        {
            if (ScreenManagerHistoryEntry.ObjectComparer(tempEntry, ScreenHistory[i]))
            {
                ScreenHistory.RemoveAt(i);
                break;
            }
        }

        ScreenHistory.Add(tempEntry);
    }


    /// <summary>
    /// Show the screen defined by the parameter.
    /// </summary>
    public static T ShowScreen<T>(params object[] parameters) where T : BaseScreen
    {
        if (!_instance)
        {
            Debug.LogError("ScreenManager might not be initialized. Instance is null");
            return null;
        }

        // The focused screen is hidden and Focus is cleared before the new screen loads. If
        // loading then fails, no screen is left in focus.
        CloseActionOnFocus();
        return _instance.ShowInternalScreen<T>(parameters);
    }


    /// <summary>
    /// Calls CheckHide on the focused screen and clears Focus. With nothing in focus, it logs a
    /// warning and does nothing.
    /// </summary>
    public static void CloseActionOnFocus()
    {
        if (_instance.Focus == null)
        {
            Debug.LogWarning("Focus is null. Closed action called on focus!");
            return;
        }

        _instance.Focus.CheckHide();
        _instance.Focus = null;
    }


    /// <summary>
    /// Creates and initialized the screen prefab attached to the component extending Base Screen.
    /// Use this method to show a "screen".
    /// </summary>
    /// <param name="parameters">Any parameters to be passed to the screen.</param>
    private T ShowInternalScreen<T>(params object[] parameters) where T : WellaLor.BaseScreen
    {
        // History is recorded under typeof(T) rather than the runtime type, and only when a screen
        // was actually produced and its ScreenData does not exclude it. GameEvents is notified for
        // every screen this method produces.
        T temp = ShowInternalScreen(typeof(T), parameters) as T;
        if (temp != null)
        {
            if (!temp.ScreenData.excludeFromHistoryStack)
            {
                AddToScreenHistoryStack(typeof(T), parameters);
            }

            GameEvents.RaiseOnScreenChanged(temp);
        }
        return temp;
    }


    /// <summary>
    /// Returns the BaseScreen found on the shown object, or null when no prefab could be found or
    /// the prefab has no BaseScreen component. This overload neither records history nor raises
    /// GameEvents, so GoBackOnStack can use it to reopen an entry without adding it again.
    /// </summary>
    public virtual WellaLor.BaseScreen ShowInternalScreen(Type baseScreenType, params object[] parameters)
    {
        GameObject screenPrefab = null;
        WellaLor.BaseScreen screenBase = null;
        bool isCache = false;

        // A cached object is used ahead of the dictionary, and it is the live object itself rather
        // than a copy.
        if (prefabsInMemory.ContainsKey(baseScreenType))
        {
            screenPrefab = prefabsInMemory[baseScreenType];
            isCache = true;
        }
        else
        {
            if (baseScreenType.AssemblyQualifiedName != null)
            {
                // An empty or unloaded dictionary falls through to the "Rebuild asset bundles"
                // error.
                if (screenTypesDictionary != null && screenTypesDictionary.Count > 0 && screenTypesDictionary.ContainsKey(baseScreenType.AssemblyQualifiedName))
                {
                    screenPrefab = (GameObject)WarsAssetLoader.LoadAsset(screenPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, screenTypesDictionary[baseScreenType.AssemblyQualifiedName], screenToAssetBundlesMapping[baseScreenType.AssemblyQualifiedName]);

                    if (screenPrefab == null)
                    {
                        Debug.LogError("Screen is not in bundle: " + ASSET_BUNDLE_NAME);
                    }
                }
                else
                {
                    Debug.LogError("Rebuild asset bundles (" + baseScreenType.AssemblyQualifiedName + ")");
                }
            }
            else
            {
                Debug.LogError("Could not find " + baseScreenType + " in ScreenManager dictionary.");
            }
        }

        // Instantiate into the parent prefab.
        if (screenPrefab != null)
        {
            GameObject screenPrefabInstance;
            if (isCache)
            {
                screenPrefabInstance = screenPrefab;
                screenPrefabInstance.SetActive(true);
            }
            else
            {
                // Only prefabs loaded from a bundle are cloned here; the clone's parent may change
                // just below.
                screenPrefabInstance = UnityEngine.Object.Instantiate(screenPrefab, unstrechedtweenedCanvas) as GameObject;
            }

            if (!screenPrefabInstance.activeSelf)
            {
                screenPrefabInstance.SetActive(true);
            }
            screenBase = screenPrefabInstance.GetComponent<WellaLor.BaseScreen>();

            if (screenBase != null)
            {
                // A TweenedScreen that asks for bottom-notch stretching is moved to tweenedCanvas.
                // Zeroing offsetMin and offsetMax puts the rect's edges on its anchors.
                if (screenBase is WellaLor.TweenedScreen _tweenedScreen && _tweenedScreen.bottomNotchStrech && tweenedCanvas != null)
                {
                    screenPrefabInstance.transform.SetParent(tweenedCanvas);
                    screenPrefabInstance.transform.localScale = Vector3.one;
                    screenPrefabInstance.transform.localPosition = Vector3.zero;
                    RectTransform rect = screenPrefabInstance.transform.GetComponent<RectTransform>();
                    rect.offsetMax = Vector2.zero;
                    rect.offsetMin = Vector2.zero;
                }

                // The screen becomes Focus before Initialize runs, so code called from Initialize
                // already sees it as the top screen.
                ScreenManagerCurrentScreen = screenBase.ScreenData.screenId;

                Focus = screenBase;

                screenBase.Initialize(parameters);
            }
            else
            {
                Debug.LogError("Exception! Component extending BaseScreen (" + baseScreenType.AssemblyQualifiedName + ") could not be found on prefab.");
            }
        }

        return screenBase;
    }

    /// <summary>
    /// Shows a popup.
    /// </summary>
    public static T ShowPopup<T>(params object[] parameters) where T : WellaLor.PopupScreen
    {
        if (!_instance)
        {
            Debug.LogError("ScreenManager might not be initialized. Instance is null");
            return null;
        }

        // A popup is attached to the focused screen, so none can be shown while nothing is in
        // focus.
        if (_instance.Focus == null)
        {
            Debug.LogError("Cannot show popup. Screen in focus is null");
            return null;
        }

        T temp = _instance.ShowInternalPopup<T>(typeof(T), false, parameters);
        return temp;
    }


    /// <summary>
    /// Will return null if there is no tweenedscreen currently in focus
    /// </summary>
    public static WellaLor.TweenedScreen GetTopMostTweenedScreen()
    {
        if (_instance != null && _instance.Focus != null && _instance.Focus is WellaLor.TweenedScreen _tweenedScreen)
        {
            return _tweenedScreen;
        }

        return null;
    }


    /// <summary>
    /// Will return false if a screen of given type is not currently in focus
    /// </summary>
    /// <param name="type"></param>
    public static bool IsTopBaseScreenOfType(Type type)
    {
        return type == GetTopMostBaseScreen()?.GetType();
    }

    /// <summary>
    /// Will return null if there is no screen currently in focus
    /// </summary>
    public static WellaLor.BaseScreen GetTopMostBaseScreen()
    {
        // When the focused screen is a TweenedScreen with open popups, the most recently added
        // popup counts as topmost; otherwise the focused screen itself does.
        if (_instance != null && _instance.Focus != null)
        {
            if (_instance.Focus is WellaLor.TweenedScreen _tweenedScreen)
            {
                if (_tweenedScreen.Popups.Count > 0)
                {
                    return _tweenedScreen.Popups.Last();
                }
            }

            return _instance.Focus;
        }

        return null;
    }

    public static bool IsTopTweenedScreenOfType(Type type)
    {
        return type == GetTopMostTweenedScreen()?.GetType();
    }

    /// <summary>
    /// Used to close all popups in focus
    /// </summary>
    public static void ClosePopupsAndBackOnFocus()
    {
        // Passes the focused screen to GoBackOnStack as the caller, and that method hides it.
        if (_instance != null && _instance.Focus != null)
        {
            _instance.GoBackOnStack(_instance.Focus);
        }
    }


    /// <summary>
    /// Used to add prefab to temp memory to improve UI performance for the popups.
    /// </summary>
    public static void LoadPrefabToMeomry(WellaLor.BaseScreen screen)
    {
        // Only the first object registered for a runtime type is kept; later calls for the same
        // type are ignored.
        var screenType = screen.GetType();

        if (_instance != null)
        {
            if (!_instance.prefabsInMemory.ContainsKey(screenType))
            {
                _instance.prefabsInMemory.Add(screenType, screen.gameObject);
            }
        }
        else
        {
            Debug.LogError("Couldn't load prefab to memory, screen manager is null");
        }
    }

    /// <summary>
    /// With more than one entry, this hides caller, pops the top entry and reopens the new top with
    /// its saved parameters. For example, [Home, A, B] becomes [Home, A] and A is shown. With one
    /// entry or none, it shows the quit popup when the focused TweenedScreen is the home type, or
    /// the home screen otherwise, and logs an error in both cases.
    /// </summary>
    public void GoBackOnStack(WellaLor.BaseScreen caller)
    {
        if (_instance != null)
        {
            if (ScreenHistory.Count > 1)
            {
                caller.CheckHide();
                ScreenHistory.RemoveAt(ScreenHistory.Count - 1);
                ScreenManagerHistoryEntry temp = ScreenHistory[ScreenHistory.Count - 1];
                _instance.ShowInternalScreen(temp.ScreenType, temp.Parameters);
            }
            else
            {
                if (IsTopTweenedScreenOfType(HomeScreenType))
                {
                    ShowQuitGamePopup();
                }
                else
                {
                    ShowHomeScreen();
                }
                Debug.LogError("Trying to go back from Home screen, aborting.");
            }
        }
    }

    /// <summary>
    /// Empty hook for subclasses; GoBackOnStack calls it when going back from the home screen.
    /// </summary>
    protected virtual void ShowQuitGamePopup()
    {
    }

    /// <summary>
    /// Empty hook for subclasses; GoBackOnStack calls it when the history holds one entry or none
    /// and the home screen is not on top.
    /// </summary>
    public virtual void ShowHomeScreen()
    {
    }

    /// <summary>
    /// Creates and initialized the popup prefab attached to the component extending PopupScreen.
    /// Use this method to show a "popup".
    /// </summary>
    /// <param name="popupScreenType">Type of the popup to be shown.</param>
    /// <param name="allowOverlapWithOtherPopups">Shows the popup even if another popup is visible.</param>
    /// <param name="parameters">Any parameters to be passed to the popup.</param>
    protected virtual T ShowInternalPopup<T>(Type popupScreenType, bool allowOverlapWithOtherPopups, params object[] parameters) where T : WellaLor.PopupScreen
    {
        // Popups skip the prefabsInMemory cache and load from ASSET_BUNDLE_NAME, not from the
        // per-type label used for screens.
        GameObject screenPrefab = null;
        T screenBase = null;

        // Check dictionary for saved value.
        if (popupScreenType.AssemblyQualifiedName != null)
        {
            if (screenTypesDictionary != null && screenTypesDictionary.Count > 0 && screenTypesDictionary.ContainsKey(popupScreenType.AssemblyQualifiedName))
            {
                screenPrefab = (GameObject)WarsAssetLoader.LoadAsset(screenPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, screenTypesDictionary[popupScreenType.AssemblyQualifiedName], ASSET_BUNDLE_NAME);
                if (screenPrefab == null)
                    Debug.LogError("Prefab not in .." + ASSET_BUNDLE_NAME);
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

        // GetTopMostTweenedScreen gives null when the focused screen is not a TweenedScreen.
        if (screenPrefab != null && Focus != null)
        {
            WellaLor.TweenedScreen cachedTopTweenedScreen = GetTopMostTweenedScreen();
            // In the popup-manager flow, the returned value is the component on the loaded prefab
            // rather than a new instance. It is handed to the top screen's queue when another
            // popup is visible and overlap is not allowed, or whenever the prefab's data is
            // PopupScreenData.
            if(PSScreenManager._instance.IsPopupManagerFlowActive())
            {
                T cachedScreen = screenPrefab.GetComponent<WellaLor.PopupScreen>() as T;

                if (PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen() && !allowOverlapWithOtherPopups)
                {
                    cachedTopTweenedScreen.AddPopupInQueue(cachedScreen, parameters, true, false);
                    return cachedScreen;
                }

                if (cachedScreen != null && cachedScreen.ScreenData is WellaLor.PopupScreenData mCachedPopupScreenData)
                {
                    cachedTopTweenedScreen.AddPopupInQueue(cachedScreen, parameters, true, false);
                    return cachedScreen;
                }
            }
            
            // Subclasses can override GetParenForPopup to choose a parent for each popup type.
            Transform screenPrefabParent = GetParenForPopup(popupScreenType);

            GameObject screenPrefabInstance = UnityEngine.Object.Instantiate(screenPrefab, screenPrefabParent) as GameObject;

            if (!screenPrefabInstance.activeSelf)
            {
                screenPrefabInstance.SetActive(true);
            }

            screenBase = screenPrefabInstance.GetComponent<WellaLor.BaseScreen>() as T;

            if (screenBase != null)
            {
                if (screenBase.ScreenData is WellaLor.PopupScreenData tempScreenData)
                {
                    #region base-project-end overlay toggle feature.
                    // The popup is moved under the current topmost screen or popup, with scale one
                    // and the anchored position at zero. The Vector3 constant converts implicitly
                    // to Vector2.
                    if (tempScreenData.openInsideParentTransform)
                    {
                        GameObject tempObject = screenBase.gameObject;
                        tempObject.transform.SetParent(GetTopMostBaseScreen().transform);
                        tempObject.transform.localScale = Constants.VECTOR3_ONE;
                        tempObject.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
                    }
                    else
                    {
                        if (screenBase is WellaLor.PopupScreen _popupScreen && _popupScreen.bottomNotchUnstreched && unstrechedPopupCanvas != null)
                        {
                            GameObject tempObject = screenBase.gameObject;
                            tempObject.transform.SetParent(unstrechedPopupCanvas);
                            tempObject.transform.localScale = Vector3.one;
                            tempObject.transform.localPosition = Vector3.zero;
                            RectTransform rect = tempObject.transform.GetComponent<RectTransform>();
                            rect.offsetMax = Vector2.zero;
                            rect.offsetMin = Vector2.zero;
                        }
                    }

                    // The top tweened screen is told which popup type the manager has shown, so it
                    // can track popups that bypassed its queue.
                    if (_instance.IsPopupManagerFlowActive() && !allowOverlapWithOtherPopups)
                    {
                        cachedTopTweenedScreen.OnPopupShownFromScreenManager(screenBase.GetType());
                    }
                    #endregion
                }

                (Focus as WellaLor.TweenedScreen)?.Popups.Add(screenBase);

                // The popup was added just above to the focused screen's Popups list, which
                // GetTopMostBaseScreen, IsScreenAlive and IsAnyPopupVisibleOnCurrentScreen read.
                // ParentScreen stays null when the focused screen is not a TweenedScreen.
                screenBase.ParentScreen = Focus as WellaLor.TweenedScreen;

                screenBase.Initialize(parameters);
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

        return screenBase;
    }

    /// <summary>
    /// Takes the popup type at run time rather than as a generic parameter and does not allow
    /// overlap, so in the popup-manager flow it queues behind any popup already visible.
    /// </summary>
    public static WellaLor.PopupScreen ShowPopupViaPopupManager(Type popupType, params object[] parameters)
    {
        if (!_instance)
        {
            Debug.LogError("ScreenManager might not be initialized. Instance is null");
            return null;
        }

        if (_instance.Focus == null)
        {
            Debug.LogError("Cannot show popup. Screen in focus is null");
            return null;
        }

        return _instance.ShowInternalPopup<WellaLor.PopupScreen>(popupType, false, parameters);
    }

    /// <summary>
    /// Passes allowOverlapWithOtherPopups as true, so an open popup alone does not cause queueing;
    /// popups with PopupScreenData are still queued when the flow is active.
    /// </summary>
    public static T ShowPopupImmediate<T>(params object[] parameters) where T : WellaLor.PopupScreen
    {
        if (!_instance)
        {
            Debug.LogError("ScreenManager might not be initialized. Instance is null");
            return null;
        }

        if (_instance.Focus == null)
        {
            Debug.LogError("Cannot show popup. Screen in focus is null");
            return null;
        }

        return _instance.ShowInternalPopup<T>(typeof(T), true, parameters);
    }

    protected virtual Transform GetParenForPopup(Type popupScreenType)
    {
        return popupCanvas; 
    }

    /// <summary>
    /// The action runs on a later polling tick, not during this call. If no manager instance is
    /// running its loop, the action stays queued.
    /// </summary>
    public static void DoOnStart(Action method)
    {
        if (pendingActions == null)
        {
            pendingActions = new List<Action>();
        }
        pendingActions.Add(method);
    }

    /// <summary>
    /// Will call the back handle method of the screen / popup in focus.
    /// </summary>
    public static void BackActionOnFocus()
    {
        // Only the Focus screen receives the back press, not a popup open above it.
        if (_instance != null && _instance.Focus != null)
        {
            _instance.Focus.HardwareBackButtonPressed();
        }
    }

    /// <summary>
    /// True when the focused TweenedScreen, or any popup in its Popups list, has exactly the given
    /// runtime type. It is always false when the focused screen is not a TweenedScreen.
    /// </summary>
    public static bool IsScreenAlive(Type type)
    {
        bool isAlive = false;
        var topMostTweenedScreen = GetTopMostTweenedScreen();

        if (topMostTweenedScreen != null)
        {
            if (topMostTweenedScreen.GetType() == type)
            {
                isAlive = true;
            }
            else
            {
                // If we also have some popups, maybe the popup they are checking for exists
                // So search through popups to check if any of them is the type that's requested
                if (topMostTweenedScreen.Popups != null && topMostTweenedScreen.Popups.Count > 0)
                {
                    foreach (PopupScreen popup in topMostTweenedScreen.Popups)
                    {
                        if (popup != null && popup.GetType() == type)
                        {
                            isAlive = true;
                            break;
                        }
                    }
                }
            }
        }

        return isAlive;
    }

    /// <summary>
    /// Coroutines started here stop when the manager is destroyed, because OnDestroy calls
    /// StopAllCoroutines.
    /// </summary>
    public static void StartSmCoroutine(IEnumerator enumerator)
    {
        _instance.StartCoroutine(enumerator);
    }

    /// <summary>
    /// Subclasses return true to route popups through the top screen's queue in ShowInternalPopup.
    /// </summary>
    public virtual bool IsPopupManagerFlowActive()
    {
        return false;
    }

    public virtual bool IsAnyPopupVisibleOnCurrentScreen()
    {
        // Counts any entry in the focused TweenedScreen's Popups list as a visible popup.
        WellaLor.TweenedScreen topMostTweenedScreen = GetTopMostTweenedScreen();
        return topMostTweenedScreen != null && topMostTweenedScreen.Popups != null && topMostTweenedScreen.Popups.Count > 0;
    }
    #endregion
}
