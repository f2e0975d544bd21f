/*
 * Serializable references store an asset's bundle name and asset name so the asset can be loaded
 * when needed. GetAsset on a reference calls the static loader, which asks a lazily created
 * singleton for the bundle and then loads the named asset from it. The singleton keeps each bundle
 * it loads in a dictionary keyed by bundle name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ZallaVan {

    [Serializable]
    public class AssetBundleObjectRefBase
    {
        [ReadOnly] public string AssetGuid;
        [ReadOnly] public string BundleName;
        [ReadOnly] public string AssetName;
    }

    [Serializable]
    public class AssetBundleReference<T> : AssetBundleObjectRefBase where T : UnityEngine.Object {

        /// <summary>
        /// Only BundleName and AssetName are passed on to locate the asset.
        /// </summary>
        public T GetAsset() => ObsaRioAssetLoader.LoadAssetFromBundle(this);

    }

    public class ObsaRioAssetLoader {

        private static ObsaRioAssetLoader _instance;
        public static ObsaRioAssetLoader Instance => _instance ?? (_instance = new ObsaRioAssetLoader());

        public Dictionary<string, AssetBundle> _assetBundles;

        public static T LoadAssetFromBundle<T>(AssetBundleReference<T> assetBundleObjectReference) where T : UnityEngine.Object {
            return LoadAsset<T>(assetBundleObjectReference.BundleName, assetBundleObjectReference.AssetName);
        }
        
        public static T LoadAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object {
            var bundle = Instance.GetBundle(assetBundleName);
            var asset = bundle.LoadAsset<T>(assetName);
            return asset;
        }

        /// <summary>
        /// The first request for a name reads the file and caches the bundle. Later requests for
        /// that name return the same cached bundle without reading the file again.
        /// </summary>
        AssetBundle GetBundle(string assetBundleName) {
            if (_assetBundles == null) _assetBundles = new Dictionary<string, AssetBundle>();

            if (_assetBundles.ContainsKey(assetBundleName)) {
                return _assetBundles[assetBundleName];
            }

            var bundle = LoadAssetBundle(assetBundleName);
            _assetBundles.Add(assetBundleName, bundle);
            return bundle;
        }

        static AssetBundle LoadAssetBundle(string assetBundleName) {
            // The bundle name is joined to the streaming assets folder, so "levels" resolves to a
            // file named levels in that folder.
            var bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, assetBundleName));
            return bundle;
        }

    }

}
