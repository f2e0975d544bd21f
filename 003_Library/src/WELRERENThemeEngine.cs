/*
 * Holds the active theme as static state, saved in PlayerPrefs, and on every assignment clears the
 * sprite cache, reloads the theme bundle, reruns the registered themed actions and raises
 * themeChanged. Awake restores the saved theme ID. Two seconds later CheckAndDefaultTheme falls
 * back to ThemeWWCurrent when the experiment flags switch the chosen theme off. Fonts for each
 * text type are looked up by name from the current theme and cached by file name. The
 * theme-to-bundle map is built lazily from a scriptable object.
 */
using WELREREN;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;

public class WELRERENThemeEngine : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every instance; stays ThemeWWCurrent until Awake or the setter assigns
    /// it.
    /// </summary>
    private static WELRERENTheme _currentTheme = WELRERENTheme.ThemeWWCurrent;
    public delegate void ThemeChanged();
    public static ThemeChanged themeChanged;
    
    private const string THEME_CONFIG_DICTIONARY_FILENAME = "themeV3Dictionary";
    private static WELRERENThemeConfigScriptableObject _themeConfigScriptableObject = null;

    /// <summary>
    /// Actions rerun on every theme change; AddElementToThemeEngine also runs each one once when it
    /// is added.
    /// </summary>
    public static List<Action> themedActions = new List<Action>();
    /// <summary>
    /// Keyed by font file name and not cleared when the theme changes, so a font used by several
    /// themes loads only once.
    /// </summary>
    public static Dictionary<string, TMP_FontAsset> FontCache = new Dictionary<string, TMP_FontAsset>();
    private static Dictionary<WELRERENThemes, string> _themeConfigDictionary = null;

    /// <summary>
    /// Pairs theme[i] with bundleName[i] by index. bundleName must be at least as long as theme,
    /// and a repeated theme makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<WELRERENThemes, string> ThemeConfigDictionary
    {
        get
        {
            if (_themeConfigScriptableObject == null)
            {
                _themeConfigScriptableObject =
                    (WELRERENThemeConfigScriptableObject)WarsAssetLoader.LoadAsset(_themeConfigScriptableObject, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT,
                        THEME_CONFIG_DICTIONARY_FILENAME, "popupassetbundle");
            }

            if (_themeConfigDictionary == null)
            {
                _themeConfigDictionary = new Dictionary<WELRERENThemes, string>();
                for (int i = 0; i < _themeConfigScriptableObject.theme.Count; i++)
                {
                    _themeConfigDictionary.Add(_themeConfigScriptableObject.theme[i], _themeConfigScriptableObject.bundleName[i]);
                }
            }
            return _themeConfigDictionary;
        }
    }

    /// <summary>
    /// Without the saved key the setter is not called, so no bundle reload happens here. A saved 1
    /// gives Vintage, a saved 2 gives Christmas, and any other value gives ThemeWWCurrent.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (PlayerPrefs.HasKey("SELECTED_THEME_V2"))
        {
            int themeID = PlayerPrefs.GetInt("SELECTED_THEME_V2");
            if (themeID == 1)
            {
                currentTheme = WELRERENTheme.VintageTheme;
            }
            else if (themeID == 2)
            {
                currentTheme = WELRERENTheme.ChristmasTheme;
            }
            else
            {
                currentTheme = WELRERENTheme.ThemeWWCurrent;
            }
        }

        Invoke("CheckAndDefaultTheme", 2f);
    }

    /// <summary>
    /// Example: with VintageTheme 1, ChristmasTheme 0 and Christmas current, the first test fails
    /// and the else branch resets to ThemeWWCurrent. When both flags are 0, the reset happens even
    /// if ThemeWWCurrent is already current, which reruns the whole change sequence.
    /// </summary>
    private void CheckAndDefaultTheme()
    {
        if ((Experiments.VintageTheme == 0 && Experiments.ChristmasTheme == 0) || (Experiments.VintageTheme == 0 && currentTheme == WELRERENTheme.VintageTheme))
        {
            currentTheme = WELRERENTheme.ThemeWWCurrent;
        } 
        else
        {
            if (Experiments.ChristmasTheme == 0 && currentTheme == WELRERENTheme.ChristmasTheme)
            {
                currentTheme = WELRERENTheme.ThemeWWCurrent;
            }
        }
    }

    public static WELRERENTheme currentTheme
    {
        get
        {
            return _currentTheme;
        }
        // There is no equality check, so assigning the theme that is already active still saves,
        // reloads and notifies.
        set
        {
            _currentTheme = value;
            OnThemeChanged();
        }
    }

    /// <summary>
    /// The bundle is unloaded and reloaded before the handlers run, so the actions and themeChanged
    /// subscribers load assets from the new theme.
    /// </summary>
    public static void OnThemeChanged()
    {
        // Stores the numeric Theme value that Awake maps back from 1 and 2.
        PlayerPrefs.SetInt("SELECTED_THEME_V2", (int)_currentTheme.Theme);
        PlayerPrefs.Save();
        WELRERENThemeCache.ClearSpriteCache();
        WarsAssetLoader.UnloadCurrentThemeBundle();
        WarsAssetLoader.LoadCurrentThemeBundle();

        InvokeThemedActions();
        if (themeChanged != null)
        {
            themeChanged();
        }
    }

    /// <summary>
    /// Only non-null fonts are cached, so a missing font is looked up again and logged on every
    /// call.
    /// </summary>
    private static TMP_FontAsset GetFontAsset(string fontFileName)
    {
        if (FontCache.ContainsKey(fontFileName))
        {
            return FontCache[fontFileName];
        }

        TMP_FontAsset fontAsset = null;
        fontAsset = (TMP_FontAsset)WarsAssetLoader.LoadAsset(fontAsset, AssetLoader.AssetTypes.ASSET_TYPE_FONT, fontFileName, null);
        if (fontAsset != null)
        {
            FontCache[fontFileName] = fontAsset;
            return fontAsset;
        }

        Debug.LogError(fontFileName + " not found in bundle atlasbundlew");
        return null;
    }

    /// <summary>
    /// Text types without a case return null.
    /// </summary>
    public static TMP_FontAsset GetFontAssetForTextType(WELRERENTextType textType)
    {
        switch (textType)
        {
            case WELRERENTextType.Body1:
                return GetFontAsset(currentTheme.Body1FontAssetName);
            case WELRERENTextType.Body2:
                return GetFontAsset(currentTheme.Body2FontAssetName);
            case WELRERENTextType.Button:
                return GetFontAsset(currentTheme.ButtonFontAssetName);
            case WELRERENTextType.Caption:
                return GetFontAsset(currentTheme.CaptionFontAssetName);
            case WELRERENTextType.H1:
                return GetFontAsset(currentTheme.H1FontAssetName);
            case WELRERENTextType.H2:
                return GetFontAsset(currentTheme.H2FontAssetName);
            case WELRERENTextType.H3:
                return GetFontAsset(currentTheme.H3FontAssetName);
            case WELRERENTextType.H4:
                return GetFontAsset(currentTheme.H4FontAssetName);
            case WELRERENTextType.H5:
                return GetFontAsset(currentTheme.H5FontAssetName);
            case WELRERENTextType.H6:
                return GetFontAsset(currentTheme.H6FontAssetName);
            case WELRERENTextType.H7:
                return GetFontAsset(currentTheme.H7FontAssetName);
            case WELRERENTextType.Overline:
                return GetFontAsset(currentTheme.OverlineFontAssetName);
            case WELRERENTextType.Subtitle1:
                return GetFontAsset(currentTheme.Subtitle1FontAssetName);
            case WELRERENTextType.Subtitle2:
                return GetFontAsset(currentTheme.Subtitle2FontAssetName);
            default:
                return null;
        }
    }
    
    private static void InvokeThemedActions()
    {
        // After OnDestroy the list is null, and theme changes run no themed actions.
        if (themedActions != null)
        {
            // A copy is walked, so a handler may add or remove elements (a themed prefab that
            // loads new themed components) while this loop runs.
            foreach (Action isThemedElement in themedActions.ToArray())
            {
                isThemedElement?.Invoke();
            }
        }
    }
    
    /// <summary>
    /// The action runs at once, so a new element picks up the current theme without waiting for a
    /// change. Once the list is null, the action still runs but is not kept.
    /// </summary>
    public static void AddElementToThemeEngine(Action themedAction)
    {
        themedActions?.Add(themedAction);
        themedAction?.Invoke();
    }
    
    /// <summary>
    /// Remove takes out only the first match, so an action added twice needs two removals.
    /// </summary>
    public static void RemoveElementFromThemeEngine(Action themedAction)
    {
        if (themedActions != null)
        {
            if (themedActions.Contains(themedAction))
            {
                themedActions.Remove(themedAction);
            }
        }
    }
    
    /// <summary>
    /// Clears the static list for every caller, not just this instance.
    /// </summary>
    private void OnDestroy()
    {
        themedActions = null;
    }
    
    public const string REMOVE_THIS_BEFORE_RELEASE = "tobedeleted";
    public static TMP_FontAsset FontFace1;
    public static TMP_FontAsset FontFace2;
}
