/*
 * Maps each powerup type to sprite names and loads those sprites from the "popupassetbundle"
 * bundle. Normal icons are cached in static fields shared by every caller. Disabled and art
 * sprites are loaded again on each call. The three private name lookups feed the public loaders.
 * Any type missing from the maps throws on lookup.
 */
using Button = UnityEngine.UI.Button;

#region

using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

#endregion

public class PowerupUIManager : MonoBehaviour
{
    #region PowerupConstants

    private const string WORD_RADAR_NAME = "Wordradar";
    private const string SUPER_SWAP_NAME = "SuperSwap";
    private const string ALLIANCE_NAME = "WordReveal";
    private const string LEADERBOARD_NAME = "Booster button";
    private const string WORD_RADAR_DISBALED_NAME = "Wordradar BW";
    private const string SUPER_SWAP_DISABLED_NAME = "SuperSwapBW";
    private const string ALLIANCE_DISABLED_NAME = "WordReveal_BW";
    private const string LEADERBOARD_DISABLED_NAME = "Booster button BW";
    private const string WORD_RADAR_ART = "Store Art bg 1";
    private const string SUPER_SWAP_ART = "Store Art bg 2";

    #endregion


    #region PowerupDictionarys

    /// <summary>
    /// Enabled icon names. Every map covers the same four types, so a type outside them throws
    /// KeyNotFoundException in the getters below.
    /// </summary>
    private static Dictionary<PowerupTypes, string> PowerupSpriteNameMap = new Dictionary<PowerupTypes, string>
    {
        {PowerupTypes.WordRadar, WORD_RADAR_NAME},
        {PowerupTypes.SuperSwap, SUPER_SWAP_NAME},
        {PowerupTypes.Alliance, ALLIANCE_NAME},
        {PowerupTypes.Booster, LEADERBOARD_NAME}
    };

    private static Dictionary<PowerupTypes, string> PowerupDisabledSpriteNameMap = new Dictionary<PowerupTypes, string>
    {
        {PowerupTypes.WordRadar, WORD_RADAR_DISBALED_NAME},
        {PowerupTypes.SuperSwap, SUPER_SWAP_DISABLED_NAME},
        {PowerupTypes.Alliance, ALLIANCE_DISABLED_NAME},
        {PowerupTypes.Booster, LEADERBOARD_DISABLED_NAME}
    };

    /// <summary>
    /// Alliance and Booster share the WordRadar background art, so only two distinct art sprites
    /// exist.
    /// </summary>
    private static Dictionary<PowerupTypes, string> PowerupArtSpriteMap = new Dictionary<PowerupTypes, string>
    {
        {PowerupTypes.WordRadar, WORD_RADAR_ART},
        {PowerupTypes.SuperSwap, SUPER_SWAP_ART},
        {PowerupTypes.Alliance, WORD_RADAR_ART},
        {PowerupTypes.Booster, WORD_RADAR_ART}
    };

    #endregion

    #region PowerupSprites

    /// <summary>
    /// Static cache filled by LoadPowerupSprite through AssignSprite. It lives for the whole app
    /// domain, not per manager instance.
    /// </summary>
    public static Sprite wordRadarSprite;
    public static Sprite superSwapSprite;
    public static Sprite allianceSprite;
    public static Sprite boosterSprite;

    #endregion

    #region UnityCallbacks

    /// <summary>
    /// Raises the game-initialised event each time a PowerupUIManager object wakes. Placing a
    /// second manager in a scene raises it again.
    /// </summary>
    private void Awake()
    {
        GameEvents.RaiseOnGameInitialised();
    }

    #endregion

    #region SpriteLoader

    private static string GetSpriteName(PowerupTypes powerupType)
    {
        return PowerupSpriteNameMap[powerupType];
    }

    private static string GetDisabledSpriteName(PowerupTypes powerupType)
    {
        return PowerupDisabledSpriteNameMap[powerupType];
    }

    private static string GetPowerupArtName(PowerupTypes powerupType)
    {
        return PowerupArtSpriteMap[powerupType];
    }

    /// <summary>
    /// Returns the cached icon when there is one. Otherwise it loads the icon from the bundle and
    /// stores it in the cache. The isHD flag does not affect which asset is chosen.
    /// </summary>
    public static Sprite LoadPowerupSprite(PowerupTypes powerupType, bool isHD = false)
    {
        Sprite powerUpSprite = null;
        var nameString = GetSpriteName(powerupType);

        switch (powerupType)
        {
            case PowerupTypes.Alliance:
                if (allianceSprite != null)
                {
                    powerUpSprite = allianceSprite;
                }

                break;
            case PowerupTypes.Booster:
                if (boosterSprite != null)
                {
                    powerUpSprite = boosterSprite;
                }

                break;
            case PowerupTypes.SuperSwap:
                if (superSwapSprite != null)
                {
                    powerUpSprite = superSwapSprite;
                }

                break;
            case PowerupTypes.WordRadar:
                if (wordRadarSprite != null)
                {
                    powerUpSprite = wordRadarSprite;
                }

                break;
        }

        // Also reached when an earlier load stored nothing. A load that returns null leaves the
        // cache empty, so the next call tries the bundle again.
        if (powerUpSprite == null)
        {
            powerUpSprite = (Sprite) WarsAssetLoader.LoadAsset(powerUpSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
                nameString, "popupassetbundle");
            AssignSprite(powerupType, powerUpSprite);
        }


        return powerUpSprite;
    }

    /// <summary>
    /// Writes only into an empty slot. Once a sprite is stored for a type it stays, and later calls
    /// with a different sprite do not replace it.
    /// </summary>
    private static void AssignSprite(PowerupTypes powerupType, Sprite s)
    {
        switch (powerupType)
        {
            case PowerupTypes.Alliance:
                if (allianceSprite == null)
                {
                    allianceSprite = s;
                }

                break;
            case PowerupTypes.Booster:
                if (boosterSprite == null)
                {
                    boosterSprite = s;
                }

                break;
            case PowerupTypes.SuperSwap:
                if (superSwapSprite == null)
                {
                    superSwapSprite = s;
                }

                break;
            case PowerupTypes.WordRadar:
                if (wordRadarSprite == null)
                {
                    wordRadarSprite = s;
                }

                break;
        }
    }

    /// <summary>
    /// Not cached: each call goes back to the asset loader for the greyed-out icon.
    /// </summary>
    public static Sprite LoadDisbaledPowerupSprite(PowerupTypes powerupType)
    {
        Sprite powerUpSprite = null;
        var nameString = GetDisabledSpriteName(powerupType);
        powerUpSprite = (Sprite) WarsAssetLoader.LoadAsset(powerUpSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
            nameString, "popupassetbundle");
        return powerUpSprite;
    }

    /// <summary>
    /// Like the disabled loader, it loads on every call. For WordRadar, Alliance and Booster it
    /// returns the same art asset.
    /// </summary>
    public static Sprite LoadPowerupArtSprite(PowerupTypes powerupType, bool isHD = false)
    {
        Sprite powerUpSprite = null;
        var nameString = GetPowerupArtName(powerupType);

        powerUpSprite = (Sprite) WarsAssetLoader.LoadAsset(powerUpSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
            nameString, "popupassetbundle");

        return powerUpSprite;
    }

    #endregion
}
