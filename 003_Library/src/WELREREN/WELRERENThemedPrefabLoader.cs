/*
 * Registers OnThemedSetup with WELRERENThemeEngine on Awake and removes it on OnDestroy. Each
 * OnThemedSetup call loads the themed prefab named by assetName, destroys all current children,
 * enables the component and instantiates the prefab under this transform. If assetName is empty or
 * loading returns null, it only clears the children and disables itself.
 */
using frame8.Logic.Misc.Other.Extensions;
using UnityEngine;

namespace WELREREN
{
    public class WELRERENThemedPrefabLoader : MonoBehaviour, IPSUIThemedElement
    {
        [UnityEngine.SerializeField] private string assetName;

        protected void Awake()
        {
            WELRERENThemeEngine.AddElementToThemeEngine(OnThemedSetup);
        }

        public void OnThemedSetup()
        {
            GameObject prefab = null;
            if (!string.IsNullOrEmpty(assetName))
            {
                prefab = WarsAssetLoader.LoadAsset<GameObject>(prefab, AssetLoader.AssetTypes.ASSET_TYPE_THEMED_PREFAB, assetName,
                    null);
            }

            if (prefab == null)
            {
                var children = transform.GetChildren();
                // Walks the child array backwards; Unity's Destroy takes effect at frame end.
                for (int i = children.Length - 1; i > -1; i--)
                {
                    Destroy(children[i].gameObject);
                }

                enabled = false;
                return;
            }

            var oldChildren = transform.GetChildren();
            for (int i = oldChildren.Length - 1; i > -1; i--)
            {
                Destroy(oldChildren[i].gameObject);
            }

            enabled = true;
            GameObject go = Instantiate(prefab, this.transform);
        }

        protected void OnDestroy()
        {
            WELRERENThemeEngine.RemoveElementFromThemeEngine(OnThemedSetup);
        }
    }
}
