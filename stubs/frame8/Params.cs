// Stand-in for the scroll-view adapter's (frame8) parameters: the content the items go into, the item
// prefab and the item models.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.Util
{
    [Serializable]
    public class BaseParams
    {
        // Where item views are placed; when unset the adapter takes its ScrollRect's content, or itself.
        public RectTransform content;
    }

    [Serializable]
    public class BaseParamsWithPrefabAndData<TData> : BaseParams
    {
        public RectTransform itemPrefab;
        public List<TData> Data = new List<TData>();
    }
}
