using System.Collections.Generic;
using UnityEngine;

/// <summary>Loads event art by name from an asset group; each group is the asset bundle of that name, loaded once.</summary>
public static class AddressableBBEvents
{
    private static readonly Dictionary<string, AssetBundle> groups = new Dictionary<string, AssetBundle>();

    /// <summary>The sprite, or null when the group or the sprite is missing.</summary>
    public static object LoadAssetSpriteSynchronously(string assetName, string group)
    {
        AssetBundle bundle;
        if (!groups.TryGetValue(group, out bundle) || bundle == null)
        {
            bundle = AssetLoader.LoadAssetBundle(group);
            groups[group] = bundle;
        }
        return bundle != null ? bundle.LoadAsset<Sprite>(assetName) : null;
    }
}
