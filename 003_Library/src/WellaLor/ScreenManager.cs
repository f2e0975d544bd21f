/*
 * Opens full screens and popups from prefabs, tracks the screen in focus, and keeps a
 * back-navigation history for one scene-level manager. A scriptable object loaded in Awake maps
 * each screen type's assembly-qualified name to an asset in "screenv2bundle". Showing a screen
 * hides the current focus, then either instantiates the asset under the tweened canvas or
 * reactivates a cached scene object, sets Focus (which raises the opened event), initializes it
 * and refreshes the banner ad. The generic show path pushes history entries, and GoBackOnStack
 * pops them and reopens the previous entry with its stored parameters. Static entry points work
 * through _instance, which Awake sets, so they need a live manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using Firebase.Database;
using Facebook.Unity;


namespace WellaLor {
    /// <summary>
    /// Only one instance is addressed at a time; the last one to run Awake becomes _instance.
    /// </summary>
    public class ScreenManager : MonoBehaviour {
    
        /// <summary>
        /// Asset name of the scriptable object that DictionaryScriptableObjectInternal loads with
        /// no bundle name.
        /// </summary>
        public const string SCREEN_MANAGER_DICTIONARY_FILENAME = "screenManagerDictionary";

        /// <summary>
        /// Milliseconds; Start divides by 1000, so 200 gives a 0.2 second repeat for
        /// InvokeRepeatingOnStart.
        /// </summary>
        private const float REPEAT_COMPUTATION_DURATION_MS = 200f;

        /// <summary>
        /// Default popup parent when the chat and gameboard rules in GetParenForPopup do not apply.
        /// </summary>
        [SerializeField] Transform popupCanvas;
        /// <summary>
        /// Parent for newly instantiated full screens; cached screens from prefabsInMemory keep
        /// their existing parent.
        /// </summary>
        [SerializeField] Transform tweenedCanvas;
        

        /// <summary>
        /// Pushing this type to history clears the stack, so it is always the bottom entry once
        /// opened.
        /// </summary>
        public readonly System.Type HomeScreenType = typeof(MpGameListV2);

        private BaseScreen _focus = null;

        /// <summary>
        /// Values are live scene objects registered by LoadPrefabToMeomry, not assets; they are
        /// reactivated in place instead of instantiated. The first registration for a type wins.
        /// </summary>
        private Dictionary<System.Type, GameObject> prefabsInMemory = new Dictionary<Type, GameObject>();

        private static ScreenManager _instance = null;

        /// <summary>
        /// Screen id of the last full screen shown; popups never change it. The ad network receives
        /// it when choosing a banner.
        /// </summary>
        private int ScreenManagerCurrentScreen = 0;
        /// <summary>
        /// Assembly-qualified type name to asset name, filled once from the scriptable object; for
        /// a duplicate key the first value is kept.
        /// </summary>
        private Dictionary<string, string> screenTypesDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Static, so actions queued before any manager exists are kept; reset to null once
        /// drained.
        /// </summary>
        private static List<Action> pendingActions = null;

        public delegate void ScreenManagerScreenOpened(Type baseScreenType);
        public static ScreenManagerScreenOpened OnScreenManagerScreenOpened;
        /// <summary>
        /// Static, so the history outlives a single manager instance.
        /// </summary>
        private static List<ScreenManagerHistoryEntry> _screenHistory;
        /// <summary>
        /// _instance must be set before SetupInternalDictionary, which reads it to trigger the
        /// dictionary load.
        /// </summary>
        private void Awake() {
            _instance = this;
            SetupInternalDictionary();

            MoPubManager.OnSdkInitializedEvent += CheckAndShowBannerAd;
        }

        private void OnDestroy() {
            StopAllCoroutines();
            // Clearing _instance makes the static entry points log or return null rather than
            // using a destroyed object; a newer manager's instance is kept.
            if (_instance == this) {
                _instance = null;
            }

            MoPubManager.OnSdkInitializedEvent -= CheckAndShowBannerAd;
        }

        /// <summary>
        /// Used as the popup parent while the gameboard screen has focus.
        /// </summary>
        private static Transform GameboardCanvas => GameController.data.letterTileCanvas.transform;

        public static void RaiseScreenManagerScreenOpened(Type baseScreenType) {
            OnScreenManagerScreenOpened?.Invoke(baseScreenType);
        }
        /// <summary>
        /// Reads Focus without a null check, so callers need a focused screen; GetParenForPopup is
        /// only reached after Focus was checked.
        /// </summary>
        public bool IsGameboardInFocus => Focus.GetType() == typeof(GameboardScreen);

        public BaseScreen Focus {
            get => _focus;
            // Assigning null raises no event, so closing focus is silent and only opening a screen
            // notifies listeners.
            set {
                _focus = value;
                if (_focus != null) {
                    RaiseScreenManagerScreenOpened(_focus.GetType());
                }
            }
        }

        /// <summary>
        /// Created on first read; assigning null makes the next read start a fresh empty list.
        /// </summary>
        public static List<ScreenManagerHistoryEntry> ScreenHistory {
            get {
                if (_screenHistory == null) {
                    _screenHistory = new List<ScreenManagerHistoryEntry>();
                }

                return _screenHistory;
            }
            set => _screenHistory = value;
        }

        /// <summary>
        /// The old focus is hidden and cleared before loading, so if the new screen fails to load,
        /// Focus stays null and ShowPopup refuses to run.
        /// </summary>
        public static T ShowScreen<T>(params object[] parameters) where T : BaseScreen {
            if(_instance == null) {
                Debug.LogError("ScreenManager might not be initialized. Instance is null");
                return null;
            }
            CloseActionOnFocus();
            return _instance.ShowInternalScreen<T>(parameters);
        }
        /// <summary>
        /// A focused screen is required because each popup is registered in the focused screen's
        /// Popups list.
        /// </summary>
        public static T ShowPopup<T>(params object[] parameters)
            where T : PopupScreen {
            if (_instance == null) {
                Debug.LogError("ScreenManager might not be initialized. Instance is null");
                return null;
            }
            if (_instance.Focus == null) {
                Debug.LogError("Cannot show popup. Screen in focus is null");
                return null;
            }
            return _instance.ShowInternalPopup<T>(parameters);
        }

        /// <summary>
        /// Dereferences _instance directly, so it needs a live manager; with no focus it only logs,
        /// letting ShowScreen continue.
        /// </summary>
        public static void CloseActionOnFocus() {
            if (_instance.Focus == null) {
                Debug.LogError("Focus is null. Closed action called on focus!");
                return;
            }

            _instance.Focus.CheckHide();
            _instance.Focus = null;
        }

        /// <summary>
        /// Steps back through history from the focused screen; does nothing when there is no
        /// manager or focus.
        /// </summary>
        public static void ClosePopupsAndBackOnFocus() {
            if (_instance != null && _instance.Focus != null)
                GoBackOnStack(_instance.Focus);
        }

        public static void BackActionOnFocus() {
            if (_instance != null && _instance.Focus != null)
                _instance.Focus.HardwareBackButtonPressed();
        }

        /// <summary>
        /// With history [Home, A, B], B is hidden and removed, and A is reopened with its stored
        /// parameters through the non-generic path, so A is not pushed again and the stack becomes
        /// [Home, A]. With one entry or none, a quit popup appears if the home list is on top;
        /// otherwise the home screen is shown. The error log runs in both of those cases.
        /// </summary>
        public static void GoBackOnStack(BaseScreen caller) {
            if (_instance != null) {
                if (ScreenHistory.Count > 1) {
                    caller.CheckHide();
                    ScreenHistory.RemoveAt(ScreenHistory.Count - 1);
                    var history = ScreenHistory[ScreenHistory.Count - 1];
                    _instance.ShowInternalScreen(history.ScreenType, history.Parameters);
                } else {
                    if (IsTopTweenedScreenOfType(typeof(MpGameListV2)))
                    {
                        ShowPopup<QuitScreen>();
                    }
                    else
                    {
                        ShowHomeScreen();
                    }
                    Debug.LogError("Trying to go back from Home screen, aborting.");
                }
            }
        }
        public static bool IsTopBaseScreenOfType(System.Type type) {
            return type == GetTopMostBaseScreen()?.GetType();
        }
        public static bool IsTopTweenedScreenOfType(System.Type type) {
            return type == GetTopMostTweenedScreen()?.GetType();
        }
        /// <summary>
        /// Only the focused screen is considered; popups are ignored, and a focused screen that is
        /// not tweened gives null.
        /// </summary>
        public static TweenedScreen GetTopMostTweenedScreen() {
            if (_instance != null) {
                if (_instance.Focus != null) {
                    if (_instance.Focus is TweenedScreen screen) {
                        return screen;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// For a tweened focus, the most recently added popup counts as topmost; otherwise the
        /// focused screen itself.
        /// </summary>
        public static BaseScreen GetTopMostBaseScreen() {
            if (_instance != null) {
                if (_instance.Focus != null) {
                    if (_instance.Focus is TweenedScreen weenedScreen) {
                        if (weenedScreen.Popups.Count > 0) {
                            return weenedScreen.Popups.Last();
                        }
                    }

                    return _instance.Focus;
                }
            }

            return null;
        }

        /// <summary>
        /// Stores the screen's own gameObject, so a later ShowInternalScreen for this type
        /// reactivates that object instead of loading the asset.
        /// </summary>
        public static void LoadPrefabToMeomry(BaseScreen screen) {
            var type = screen.GetType();
            if (_instance != null) {
                if (!_instance.prefabsInMemory.ContainsKey(type))
                {
                    _instance.prefabsInMemory.Add(type, screen.gameObject);
                }
            } else {
                Debug.LogError("Couldn't load prefab to memory, screen manager is null");
            }
        }

        /// <summary>
        /// Checked in order: a chat popup always goes under the first child of the animation
        /// canvas, then the gameboard canvas while the gameboard has focus, else popupCanvas.
        /// </summary>
        private Transform GetParenForPopup(Type popupScreenType) {
            if (popupScreenType == typeof(ChatScreen))
            {
                Transform waterFallCanvas = GameController.data.AnimationCanvas.transform.GetChild(0);
                return waterFallCanvas;
            }
            if (IsGameboardInFocus) {
                return GameboardCanvas;
            }
            return popupCanvas;
        }
        /// <summary>
        /// Popups are always instantiated fresh from the bundle and never taken from
        /// prefabsInMemory, and they never enter the history stack.
        /// </summary>
        private T ShowInternalPopup<T>(params object[] parameters)
            where T : PopupScreen {
            GameObject screenPrefab = null;
            T screen = null;

            Type screenType = typeof(T);
            if (screenType.AssemblyQualifiedName != null) {
                if (screenTypesDictionary != null && screenTypesDictionary.Count > 0 && screenTypesDictionary.ContainsKey(screenType.AssemblyQualifiedName)) {
                    // The current, still null, prefab variable is passed to LoadAsset along with
                    // the type, asset name and bundle.
                    screenPrefab = (GameObject)AssetLoader.LoadAsset( screenPrefab, AssetLoader.GAME_OBJECT_TYPE, screenTypesDictionary[screenType.AssemblyQualifiedName], "screenv2bundle");
                    if (screenPrefab == null)
                        Debug.LogError("Prefab not in ..screenv2bundle");
                }
                else {
                    Debug.LogError("Rebuild asset bundles");
                }
            } else {
                Debug.LogError("Could not find " + screenType + " in ScreenManager dictionary.");
            }

            // Focus is checked again because this method is also callable without the static guard
            // in ShowPopup.
            if (screenPrefab != null && Focus != null) {
                var parentTransform = GetParenForPopup(screenType);
                var popupInstance = Instantiate(screenPrefab, parentTransform);
                // A prefab saved inactive yields an inactive instance, which would not run its
                // scripts until activated.
                if (popupInstance.activeSelf == false) {
                    popupInstance.SetActive(true);
                }
                screen = popupInstance.GetComponent<BaseScreen>() as T;
                if (screen != null) {
                    if (screen.ScreenData != null && screen.ScreenData is PopupScreenData popupScreenData) {
                        // GetTopMostBaseScreen is read before this popup joins Popups, so the new
                        // parent is the previous top popup or the focused screen. Scale and
                        // anchored position are reset after reparenting.
                        if (popupScreenData.openInsideParentTransform) {
                            GameObject popup = screen.gameObject;
                            popup.transform.SetParent(GetTopMostBaseScreen().transform);
                            popup.transform.localScale = Constants.VECTOR3_ONE;
                            popup.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
                        }
                    }

                    (Focus as TweenedScreen)?.Popups.Add(screen);
                    screen.Initialize(parameters);
                    screen.ParentScreen = Focus as TweenedScreen;
                } else {
                    Debug.LogError("Exception! Component extending BaseScreen (" + screenType.AssemblyQualifiedName + ") could not be found on prefab.");
                }
            }
            else {
                Debug.LogError("Cannot open popup, Screen in focus is null!");
            }

            return screen;
        }
        
        /// <summary>
        /// When the new learn-to-play FTUE variant resumes, the home screen is not shown at all.
        /// </summary>
        public static void ShowHomeScreen() {
            if(FTUE.instance != null && FTUE.GetFTUEVariant() == FTUE.FTUE_NEW_LEARN_TO_PLAY) {
                if(FTUE.instance.CheckAndResumeFTUE()) {
                    return;
                }
            }
            // Without the UI controller, the follow-up calls after ShowScreen could not run, so
            // nothing is shown.
            if(UIController.instance == null) {
                return;
            }
            Util.CurScreen = 2;
            UIController.instance.ToggleBottomPanel(false);
            ShowScreen<MpGameListV2>();
            UIController.instance.CheckAndMoveResultPanelsToCompleted();
            UIController.instance.MultipleGameScreenTrackCall();
            Util.CheckAndCloseInGameNotif();
             
        }
        
        /// <summary>
        /// Cached screens are reactivated where they are, and others are instantiated under
        /// tweenedCanvas. Focus is set before Initialize, so the opened event fires before the
        /// screen is initialized. The banner check comes after the screen id is stored, so it sees
        /// the new id. This path never touches history, which lets GoBackOnStack reuse it.
        /// </summary>
        private BaseScreen ShowInternalScreen(Type baseScreenType, params object[] parameters) {
            GameObject screenPrefab = null;
            BaseScreen screen = null;
            bool usePrefabFromMemory = false;
            if (prefabsInMemory.ContainsKey(baseScreenType)) {
                screenPrefab = prefabsInMemory[baseScreenType];
                usePrefabFromMemory = true;
            }
            else {
                if (baseScreenType.AssemblyQualifiedName != null) {
                    if (screenTypesDictionary != null && screenTypesDictionary.Count > 0 && screenTypesDictionary.ContainsKey(baseScreenType.AssemblyQualifiedName)) {
                        screenPrefab = (GameObject)AssetLoader.LoadAsset(screenPrefab, AssetLoader.GAME_OBJECT_TYPE, screenTypesDictionary[baseScreenType.AssemblyQualifiedName], "screenv2bundle");
                        if (screenPrefab == null) {
                            Debug.LogError("Screen is not in bundle: screenv2bundle");
                        }
                    }
                    else {
                        Debug.LogError("Rebuild asset bundles");
                    }
                }
                else {
                    Debug.LogError("Could not find " + baseScreenType + " in ScreenManager dictionary.");
                }
            }

            if (screenPrefab != null) {
                GameObject screenInstance;
                if (usePrefabFromMemory) {
                    screenInstance = screenPrefab;
                    screenInstance.SetActive(true);
                }
                else {
                    screenInstance = Instantiate(screenPrefab, tweenedCanvas);
                }
                if(screenInstance.activeSelf == false)
                {
                    screenInstance.SetActive(true);
                }
                screen = screenInstance.GetComponent<BaseScreen>();
                if (screen != null) {
                    ScreenManagerCurrentScreen = screen.ScreenData.screenId;
                    Focus = screen;
                    screen.Initialize(parameters);
                    //banner
                    CheckAndShowBannerAd();
                }
                else {
                    Debug.LogError("Exception! Component extending BaseScreen (" + baseScreenType.AssemblyQualifiedName + ") could not be found on prefab.");
                }
            }

            return screen;
        }

        /// <summary>
        /// The string parameter is ignored; it lets the method subscribe to the SDK initialized
        /// event.
        /// </summary>
        private void CheckAndShowBannerAd(string unUsedAdIdVariable = "") {
            AdNetwork.curActiveScreen = gameObject;
            AdNetwork.instance.CheckAndShowBannerAd(ScreenManagerCurrentScreen, false);
        }

        /// <summary>
        /// -1 means use the stored current screen id; any other value is sent to the ad network
        /// without replacing the stored id. The game controller's refresh event is raised in both
        /// cases.
        /// </summary>
        public static void RefreshBannerAds(int alternateCurrentScreen = -1) {
            if(alternateCurrentScreen == -1) {
                _instance.CheckAndShowBannerAd();
            } else {
                AdNetwork.curActiveScreen = _instance.gameObject;
                AdNetwork.instance.CheckAndShowBannerAd(alternateCurrentScreen, false);
            }
            GameController.RaiseRefreshBannerAds();
        }

        /// <summary>
        /// Only this generic path records history, and screens whose data sets
        /// excludeFromHistoryStack are skipped.
        /// </summary>
        private T ShowInternalScreen<T>(params object[] parameters)
            where T : BaseScreen {
            T screen = ShowInternalScreen(typeof(T), parameters) as T;
            if (screen != null) {
                if (!screen.ScreenData.excludeFromHistoryStack) {
                    AddToScreenHistoryStack(typeof(T), parameters);
                }
            }
            return screen;
        }
        
        /// <summary>
        /// With history [Home, A, B], reopening A with equal parameters removes the older A and
        /// appends the new one, giving [Home, B, A]. Only the first match is removed. The home type
        /// resets the stack to a single entry with no parameters.
        /// </summary>
        private void AddToScreenHistoryStack(Type type, params object[] parameters) {
            if (type == HomeScreenType) {
                ScreenHistory.Clear();
                ScreenHistory.Add(new ScreenManagerHistoryEntry(HomeScreenType));
            } else {
                ScreenManagerHistoryEntry screenManagerHistoryEntry = new ScreenManagerHistoryEntry(type, parameters);
                for (int i = 0; i < ScreenHistory.Count; i++) {
                    if (ScreenManagerHistoryEntry.ObjectComparer(screenManagerHistoryEntry, ScreenHistory[i])) {
                        ScreenHistory.RemoveAt(i);
                        break;
                    }
                }
                ScreenHistory.Add(screenManagerHistoryEntry);
            }
        }
        
        /// <summary>
        /// Queued actions run on the repeating timer started in Start, on whichever manager
        /// instance is running it.
        /// </summary>
        public static void DoOnStart(Action method) {
            if(pendingActions == null) {
                pendingActions = new List<Action>();
            }
            pendingActions.Add(method);
        }
        
        /// <summary>
        /// Needs a live manager; coroutines started here stop when OnDestroy calls
        /// StopAllCoroutines.
        /// </summary>
        public static void StartSmCoroutine(IEnumerator enumerator) {
            _instance.StartCoroutine(enumerator);
        }
        
        /// <summary>
        /// Reading the property runs its lazy load; the value itself is discarded.
        /// </summary>
        public static void SetupInternalDictionary() {
            if (_instance != null) {
                var t = _instance.DictionaryScriptableObjectInternal;
            } else {
                Debug.LogError("Couldn't setup internal dictionary for screen manager, instace is null");
            }
        }


        private ScreenManagerDictionaryScriptableObject _dictionaryScriptableObjectInternal;

        /// <summary>
        /// Loading happens once per instance; if it fails, the field stays null and the load is
        /// retried on the next access. The keys and values lists are read in parallel by index.
        /// </summary>
        public ScreenManagerDictionaryScriptableObject DictionaryScriptableObjectInternal {
            get {
                if (_dictionaryScriptableObjectInternal == null) {
                    _dictionaryScriptableObjectInternal = (ScreenManagerDictionaryScriptableObject)AssetLoader.LoadAsset(_dictionaryScriptableObjectInternal, AssetLoader.SO_TYPE, SCREEN_MANAGER_DICTIONARY_FILENAME, null);
                    if (_dictionaryScriptableObjectInternal != null) {
                        for (int i = 0; i < _dictionaryScriptableObjectInternal.keys.Count; i++) {
                            if (!screenTypesDictionary.ContainsKey(_dictionaryScriptableObjectInternal.keys[i])) {
                                screenTypesDictionary.Add(_dictionaryScriptableObjectInternal.keys[i], _dictionaryScriptableObjectInternal.values[i]);
                            }
                            else {
                                Debug.LogError("Issue with ScreenManager ScriptableObject Dictionary:\nTwo or more files using the type " +
                                               _dictionaryScriptableObjectInternal.keys[i] + "\n\n" + _dictionaryScriptableObjectInternal.values[i] + "\n" + screenTypesDictionary[_dictionaryScriptableObjectInternal.keys[i]]);
                            }
                        }
                    }
                }
                return _dictionaryScriptableObjectInternal;
            }
        }
        
        /// <summary>
        /// Runs the newest action first and removes each one after it runs. An action queued during
        /// the loop is appended past the current index, so it waits for the next tick, and the list
        /// is then kept rather than nulled.
        /// </summary>
        public void InvokeRepeatingOnStart()
        {
            if(pendingActions != null && pendingActions.Count > 0)
            {
                for(int i = pendingActions.Count - 1; i >= 0; i--)
                {
                    pendingActions[i]?.Invoke();
                    pendingActions.RemoveAt(i);
                }
                if(pendingActions.Count < 1)
                {
                    pendingActions = null;
                }
            }
        }

        public void Start()
        {
            // Needs UIController.instance; the first run happens immediately, then every 0.2
            // seconds.
            transform.parent = UIController.instance.mainCanvas.transform;
            InvokeRepeating(nameof(InvokeRepeatingOnStart), 0, REPEAT_COMPUTATION_DURATION_MS / 1000f);
        }
    }

    

   
}
