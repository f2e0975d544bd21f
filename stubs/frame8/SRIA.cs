// Stand-in for the scroll-view adapter (frame8 SRIA): it fills a list with one views holder per item,
// made by the game's CreateViewsHolder and bound by its UpdateViewsHolder. Nothing is virtualised:
// every item has its views; a reset or removal rebinds the holders kept and recycles the rest.
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    public class BaseItemViewsHolder
    {
        public RectTransform root;
        public int ItemIndex { get; set; }

        // Makes the item's views from a copy of the prefab.
        public void Init(RectTransform rootPrefab, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            root = Object.Instantiate(rootPrefab);
            if (activateRootGameObject) root.gameObject.SetActive(true);
            ItemIndex = itemIndex;
            if (callCollectViews) CollectViews();
        }

        public virtual void CollectViews() { }
    }

    public abstract class SRIA<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params = Activator.CreateInstance<TParams>();
        [NonSerialized] readonly List<TItemViewsHolder> holders = new List<TItemViewsHolder>();
        [NonSerialized] int itemsCount;

        protected virtual void Awake() { }
        protected virtual void Start() => Content();
        protected virtual void OnDestroy() { }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);
        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        RectTransform Content()
        {
            if (_Params.content == null)
            {
                var scrollRect = GetComponent<ScrollRect>();
                _Params.content = scrollRect != null && scrollRect.content != null ? scrollRect.content : transform as RectTransform;
            }
            return _Params.content;
        }

        public virtual void ResetItems(int itemsCount, bool contentPanEndEdgeStationary = false, bool keepVelocity = false)
        {
            if (itemsCount < 0) throw new ArgumentOutOfRangeException(nameof(itemsCount));
            this.itemsCount = itemsCount;
            while (holders.Count > itemsCount)
            {
                var gone = holders[holders.Count - 1];
                holders.RemoveAt(holders.Count - 1);
                if (gone?.root != null) Destroy(gone.root.gameObject);
            }
            for (int i = 0; i < itemsCount; i++)
            {
                var vh = i < holders.Count ? holders[i] : null;
                if (vh == null)
                {
                    vh = CreateViewsHolder(i);
                    if (i < holders.Count) holders[i] = vh; else holders.Add(vh);
                    if (vh == null) continue;
                    vh.root.SetParent(Content(), false);
                }
                vh.ItemIndex = i;
                UpdateViewsHolder(vh);
            }
        }

        // The models after the removed ones have moved down, so the kept holders are bound again.
        public virtual void RemoveItems(int index, int count, bool contentPanEndEdgeStationary = false, bool keepVelocity = false)
        {
            if (index < 0 || count < 0 || index + count > itemsCount) throw new ArgumentOutOfRangeException(nameof(index));
            ResetItems(itemsCount - count, contentPanEndEdgeStationary, keepVelocity);
        }

        // Moves the ScrollRect so the item is in view: its place in the list as a normalized position.
        public virtual void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0f, float normalizedPositionOfItemPivotToUse = 0f)
        {
            var scrollRect = GetComponent<ScrollRect>();
            if (scrollRect == null || itemsCount < 2) return;
            float t = Mathf.Clamp01(itemIndex / (itemsCount - 1f));
            if (scrollRect.horizontal) scrollRect.horizontalNormalizedPosition = t;
            if (scrollRect.vertical) scrollRect.verticalNormalizedPosition = 1f - t;
        }
    }
}
