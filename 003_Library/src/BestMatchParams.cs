/*
 * Serializable parameter set binding BestMatchModel items to the base prefab-and-data adapter.
 */
using frame8.ScrollRectItemsAdapter.Util;
using System;

[Serializable]
public class BestMatchParams : BaseParamsWithPrefabAndData<BestMatchModel> { }
