/*
 * Caches themed sprites by asset name so each one is loaded once through WarsAssetLoader, until
 * ClearSpriteCache empties the dictionary.
 */
using UnityEngine;
using UnityEngine.U2D;
using System.Collections.Generic;

public static class WELRERENThemeCache
{
    private static Dictionary<string, Sprite> currentThemeSprites = new Dictionary<string, Sprite>();

    public static Sprite GetThemedSprite(string assetName)
    {
        if (currentThemeSprites.ContainsKey(assetName))
        {
            return currentThemeSprites[assetName];
        }
        else
        {
            Sprite s = null;
            s = (Sprite)WarsAssetLoader.LoadAsset(s, AssetLoader.AssetTypes.ASSET_TYPE_THEMED_ELEMENT, assetName, null);
            // A null result is cached as well, so a missing sprite is not looked up again until
            // the cache is cleared.
            currentThemeSprites.Add(assetName, s);
            return s;
        }
    }

    public static void ClearSpriteCache()
    {
        // After clearing, each name is loaded again on its next request.
        currentThemeSprites.Clear();
    }
}
