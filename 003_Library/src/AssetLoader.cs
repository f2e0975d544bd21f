/*
 * Loads named assets out of Unity asset bundles that are read from the streaming assets folder;
 * sprite and themed-element requests are loaded typed as Sprite, and every other asset type is
 * loaded untyped by name.
 */
using UnityEngine;

public class AssetLoader : MonoBehaviour
{
    public enum AssetTypes
    {
        ASSET_TYPE_ATLAS,
        ASSET_TYPE_SPRITE,
        ASSET_TYPE_GAMEOBJECT,
        ASSET_TYPE_SCRIPTABLEOBJECT,
        ASSET_TYPE_FONT,
        ASSET_TYPE_THEMED_ELEMENT,
        ASSET_TYPE_THEMED_PREFAB
    }

    public static void Init() {}

    /// <summary>
    /// The incoming obj value is overwritten in every branch, so the result depends only on
    /// assetType, assetName and the bundle passed in.
    /// </summary>
    public static UnityEngine.Object LoadAssetInternal(Object obj, AssetTypes assetType, string assetName, AssetBundle assetBundle)
    {
        if (assetType == AssetTypes.ASSET_TYPE_SPRITE)
        {
            obj = assetBundle.LoadAsset<Sprite>(assetName);
        }
        else if (assetType == AssetTypes.ASSET_TYPE_THEMED_ELEMENT)
        {
            obj = assetBundle.LoadAsset<Sprite>(assetName);
        }
        else
        {
            obj = assetBundle.LoadAsset(assetName);
        }
        
        return obj;
    }

    public static AssetBundle LoadAssetBundle(string assetBundleName)
    {
        // The bundle path is the streaming assets folder joined with the given name, and the log
        // line is written after the load attempt whether or not it produced a bundle.
        AssetBundle bundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, assetBundleName));
        Logger.Log(Logger.EventType.AssetBundle, "Loading Asset Bundle on Demand is: " + assetBundleName);
        return bundle;
    }
}
