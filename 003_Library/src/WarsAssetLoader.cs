/*
 * Loads game assets from named Unity asset bundles and keeps lazily created references to a sprite
 * atlas and the word-list scriptable objects. Awake initialises the base AssetLoader, preloads two
 * bundles into a cache shared with ObsaRioAssetLoader, and then starts the word dictionary loading
 * on a BackgroundWorker. Every LoadAsset call picks a bundle first: themed types go to the static
 * theme bundle, and every other type goes to the cached bundle for the given name, which is loaded
 * on first use. The call then passes that bundle to AssetLoader.LoadAssetInternal.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.U2D;
using ZallaVan;

public class WarsAssetLoader : AssetLoader {

    /// <summary>
    /// Assigned in Awake, so it stays null until this component has woken; the static members below
    /// do not depend on it.
    /// </summary>
    public static WarsAssetLoader instance;

    /// <summary>
    /// Default bundle for LoadAsset when no bundle name is given; it is preloaded into the cache in
    /// Awake.
    /// </summary>
    public const string MAIN_ASSET_BUNDLE_NAME = "atlasbundlew";
    /// <summary>
    /// Preloaded in Awake; BotAtlas reads BOT_ATLAS from this bundle.
    /// </summary>
    public const string BADGE_HEAVY_SPRITE_BUNDLE_NAME = "popupassetbundle";
    public const string SCREEN_V2_BUNDLE_NAME = "screenv2bundle";
    /// <summary>
    /// Holds the dictionary, prefix, explicit-word and tile-rack scriptable objects; it is not
    /// preloaded, so the first getter that needs it loads and caches it through LoadAsset.
    /// </summary>
    public const string CONTENT_ASSET_BUNDLE = "contentassetbundle";
    public const string SOLO_PLAY_ANIMATION_BUNDLE = "soloplayanimation";
    public const string THEMES_V2_BUNDLE_NAME = "themesv2";
    public const string HOME_ASSET_BUNDLE = "home";
    public const string WORD_STRIKE_ASSET_BUNDLE = "wordstrike";
    public const string D0FTUE_BUNDLE_NAME = "d0ftue";
    public const string COMMON_BUNDLE_NAME = "common";
    public const string BROADCAST_BUNDLE_NAME = "broadcast";
    public const string SOLO_SERIES_BUNDLE_NAME = "soloseries";
    public const string GAMEBOARD_BUNDLE_NAME = "gameboard";
    public const string QUEST_CENTER_BUNDLE_NAME = "questcenter";
    public const string EVENT_SCREEN_BUNDLE_NAME = "eventscreen";

    public const string SD_ATLAS = "SpriteSheet_SD";
    public const string HD_ATLAS = "SpriteSheet";
    public const string BOT_ATLAS = "botAtlas";
    public const string BADGE_ATLAS = "BadgeAtlas";

    public const string DICTIONARY = "dictionary";
    public const string DICTIONARY_APPEND = "dictionaryAppend";

    public const string TRIE_DICTIONARY = "dictionarySmall";
    public static readonly string[] IntroScreens = new string [] {"Intro1", "Intro2", "Intro3", "Intro4"};

    public const string BINGO_SHARE_BG = "bg";
    public const string MORE_WORDS_MORE_FUN = "more-words-more-fun";
    public const string FB_ICON = "Fb_icon1";
    public const string TWITTER_ICON = "Twitter_icon1";
    public const string WHATSAPP_ICON = "WhatsappIcon";
    public const string MESSENGER_ICON = "MessengerIcon";

    public const string HTP_1_GRID = "HowToPlay_Grid";
    public const string HTP_1_FOOTER = "HowToPlay_Base";
    public const string HTP_1_ARROW_TILE_IMAGE = "HowToPlay_Int01";
    public const string HTP_1_LETTER_TILE_IMAGE = "HowToPlay_Int02";
    
    public const string GAMEBOARD_A = "How to Play 1";
    public const string GAMEBOARD_B = "How to Play 2";
    public const string GAMEBOARD_C = "How to Play 3";
    public const string GAMEBOARD_D = "How to Play 4";
    public const string SUPER_SWAP_HD = "SuperSwapPowerupHD";
    public const string WORD_RADAR_HD = "WordRadarPowerupHD";
    public const string LEADERBOARD_HD = "LeaderBoardPowerupHD";

    public const string HTP_2_GRID = "HowToPlay_GridZoomed";
    public const string HTP_2_BOARD_TILE_IMAGE = "HowToPlay_Int03";

    public const string HTP_3_BOARD_TILE_FLOATING_IMAGE = "HowToPlay_Int04";


    public const string PATTERN_IMAGE = "Pattern";
        
    public const string EXIT_WORD_WARS_IMAGE = "ExitWordWars";

    public const string RECTANGLE_BACKGROUND_IMAGE = "BackGround";
    
    public const string TOP_CURVED_BACKGROUND_IMAGE = "SquareTopRounded (30px) (Filled)";

    public const string POPUP_QUEST_DESC_OLD = "QuestInfoOld";

    /// <summary>
    /// Kept outside assetBundlesCached; it is filled by LoadCurrentThemeBundle and serves only the
    /// themed asset types in LoadAsset.
    /// </summary>
    static AssetBundle themesV3Bundle;

    /// <summary>
    /// Lazily creates the shared bundle cache on the ObsaRioAssetLoader singleton, so this loader
    /// and that one read and write the same dictionary of bundles by name.
    /// </summary>
    protected static System.Collections.Generic.Dictionary<string, AssetBundle> assetBundlesCached {
        get {
            // The ?? assignment creates the dictionary on first access and stores it on the
            // singleton, so every later access returns that same instance.
            return ObsaRioAssetLoader.Instance._assetBundles ?? (ObsaRioAssetLoader.Instance._assetBundles = new System.Collections.Generic.Dictionary<string, AssetBundle>());
        }
    }
    
    public static UnityEngine.U2D.SpriteAtlas mainAtlas;
    /// <summary>
    /// Backing field for BotAtlas; it is loaded on first read of the property.
    /// </summary>
    public static UnityEngine.U2D.SpriteAtlas botAtlas;

    public static SpriteAtlas BotAtlas {
        get {
            // Unity's overloaded == also treats a destroyed atlas as null, so the getter loads the
            // asset again in that case.
            if (botAtlas == null) {
                botAtlas = (SpriteAtlas)LoadAsset(botAtlas, AssetLoader.AssetTypes.ASSET_TYPE_ATLAS, BOT_ATLAS, BADGE_HEAVY_SPRITE_BUNDLE_NAME);
            }
            return botAtlas;
        }
    }

    // instance var to keep references on asset load

    DictionaryScriptableObject dictionaryScriptableObject = null;
    DictionaryScriptableObject dictionaryAppendScriptableObject = null;
    StringListScriptableObject prefixScriptableObject = null;
    StringListScriptableObject explicitWordsScriptableObject = null;
    WordStrikeTileRackScriptableObject wordStrikeTileRackScriptableObject = null;

    /// <summary>
    /// Each getter in this group loads its asset from CONTENT_ASSET_BUNDLE on the first read and
    /// returns the stored reference after that; if a load yields null, the next read tries again.
    /// </summary>
    public DictionaryScriptableObject DictionaryScriptableObject {
        get {
            if (dictionaryScriptableObject == null) {
                dictionaryScriptableObject = (DictionaryScriptableObject)LoadAsset(dictionaryScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, DICTIONARY, CONTENT_ASSET_BUNDLE);
            }
            return dictionaryScriptableObject;
        }
    }

    public DictionaryScriptableObject DictionaryAppendScriptableObject {
        get {
            if (dictionaryAppendScriptableObject == null) {
                dictionaryAppendScriptableObject = (DictionaryScriptableObject)LoadAsset(dictionaryAppendScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, DICTIONARY_APPEND, CONTENT_ASSET_BUNDLE);
            }
            return dictionaryAppendScriptableObject;
        }
    }

    public StringListScriptableObject PrefixScriptableObject {
        get {
            if (prefixScriptableObject == null) {
                // The asset name is written inline here, not taken from a constant like
                // DICTIONARY.
                prefixScriptableObject = (StringListScriptableObject)LoadAsset(prefixScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, "prefixes", CONTENT_ASSET_BUNDLE);
            }
            return prefixScriptableObject;
        }
    }

    public StringListScriptableObject ExplicitWordsScriptableObject {
        get {
            if (explicitWordsScriptableObject == null) {
                explicitWordsScriptableObject = (StringListScriptableObject)LoadAsset(explicitWordsScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, "explicitWords", CONTENT_ASSET_BUNDLE);
            }
            return explicitWordsScriptableObject;
        }
    }

    public WordStrikeTileRackScriptableObject WordStrikeTileRackScriptableObject {
        get {
            if (wordStrikeTileRackScriptableObject == null) {
                wordStrikeTileRackScriptableObject = (WordStrikeTileRackScriptableObject)LoadAsset(wordStrikeTileRackScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, "WordStrikeTileRackScriptableObject", CONTENT_ASSET_BUNDLE);
            }
            return wordStrikeTileRackScriptableObject;
        }
    }

    /// <summary>
    /// Order matters: instance is set first so other code can reach this loader, AssetLoader.Init
    /// runs before any bundle load, and the dictionary load starts only after the two bundles are
    /// cached.
    /// </summary>
    private void Awake() {
        instance = this;
        DontDestroyOnLoad(this);

        AssetLoader.Init();

        // Storing the bundles under their names lets LoadAsset find them at its cache lookup
        // without loading them a second time.
        assetBundlesCached[MAIN_ASSET_BUNDLE_NAME] = AssetLoader.LoadAssetBundle(MAIN_ASSET_BUNDLE_NAME);
        assetBundlesCached[BADGE_HEAVY_SPRITE_BUNDLE_NAME] = AssetLoader.LoadAssetBundle(BADGE_HEAVY_SPRITE_BUNDLE_NAME);

        // Ties the frame rate to the display, e.g. a 60 Hz screen gives targetFrameRate 60.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;

        LoadWordDictionaryInBackground();

    }

    /// <summary>
    /// The property getters run here on the main thread, so the Unity asset loading finishes before
    /// the worker starts, and the worker gets only the loaded object.
    /// </summary>
    private void LoadWordDictionaryInBackground() {

        // make local copy so as to let GC collect the instance vars as soon as they are accessed
        BackgroundWorker bw = new BackgroundWorker();
        dictionaryScriptableObject = DictionaryScriptableObject;
        StringListScriptableObject bwExplictWords = ExplicitWordsScriptableObject;
        string bwPath = WordListManager.PrefsInternalPath;
        prefixScriptableObject = PrefixScriptableObject;

        bw.DoWork += new DoWorkEventHandler(LoadDictionary);
        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadDictionaryComplete);
        // Work runs off the main thread; LoadDictionary must not touch Unity objects beyond the
        // one already loaded here. Completion logs and starts the bot searches queued meanwhile;
        // a failure in the worker surfaces nowhere else.
        bw.RunWorkerAsync();
    }

    /// <summary>
    /// Runs on the worker thread and reads the field that LoadWordDictionaryInBackground set before
    /// it called RunWorkerAsync.
    /// </summary>
    private void LoadDictionary(object sender, DoWorkEventArgs e) {
        WordListManager.LoadWordDictionaryNew(dictionaryScriptableObject);
    }

    private static string CurrentThemeBundleName {
        // Looks up the bundle name for the active theme in the theme engine's config dictionary.
        get { return WELRERENThemeEngine.ThemeConfigDictionary[WELRERENThemeEngine.currentTheme.Theme]; }
    }

    public static void LoadCurrentThemeBundle() {
        // Replaces any earlier reference without unloading it; UnloadCurrentThemeBundle is the
        // shown way to release a bundle.
        themesV3Bundle = AssetLoader.LoadAssetBundle(CurrentThemeBundleName);
    }

    public static void UnloadCurrentThemeBundle() {
        if (themesV3Bundle != null) {
            // Passing false frees the bundle's own data but leaves assets already loaded from it
            // alive, so themed objects in use keep working.
            themesV3Bundle.Unload(false);
        }
    }

    private void LoadDictionaryComplete(object sender, RunWorkerCompletedEventArgs e) {
        Logger.Log(-1, "Dictionary Loading complete");
        // If no BotMoveManager exists yet, the completion does only the log line and no bot moves
        // are triggered.
        if (BotMoveManager.instance != null)
            BotMoveManager.instance.TriggerBotMoveForGames();
    }

    /// <summary>LoadAsset typed as the field it fills; an asset of another type reads as null.</summary>
    public static T LoadAsset<T>(UnityEngine.Object obj, AssetLoader.AssetTypes assetType, string assetName, string assetBundleName = null) where T : UnityEngine.Object {
        return LoadAsset(obj, assetType, assetName, assetBundleName) as T;
    }

    /// <summary>
    /// Resolves the bundle and delegates the asset read, e.g. (null, ATLAS, "botAtlas",
    /// "popupassetbundle") finds the entry stored in Awake and passes it on.
    /// </summary>
    public static UnityEngine.Object LoadAsset(UnityEngine.Object obj, AssetLoader.AssetTypes assetType, string assetName, string assetBundleName = null) {

        AssetBundle assetBundle = null;

        // Only null falls back to the main bundle; any other name, including an empty one, is used
        // as given.
        if (assetBundleName == null) {
            assetBundleName = MAIN_ASSET_BUNDLE_NAME;
        }

        // For themed types the assetBundleName argument is ignored; the current theme bundle is
        // loaded on first need.
        if (assetType == AssetLoader.AssetTypes.ASSET_TYPE_THEMED_ELEMENT || assetType == AssetLoader.AssetTypes.ASSET_TYPE_THEMED_PREFAB) {
            if (themesV3Bundle == null) {
                LoadCurrentThemeBundle();
            }
            assetBundle = themesV3Bundle;
        }
        else {
            if (assetBundlesCached.ContainsKey(assetBundleName)) {
                assetBundle = assetBundlesCached[assetBundleName];
            }
            else {
                // Whatever LoadAssetBundle returns is cached under the name, so later calls reuse
                // that result rather than loading again.
                assetBundle = assetBundlesCached[assetBundleName] = AssetLoader.LoadAssetBundle(assetBundleName);
            }
        }

        // obj is passed through unchanged; the getters above pass their still-null backing field
        // here.
        return AssetLoader.LoadAssetInternal(obj, assetType, assetName, assetBundle);
    }
}
