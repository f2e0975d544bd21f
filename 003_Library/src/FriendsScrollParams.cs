/*
 * Serializable scroll-adapter parameters pairing a prefab with PlayerInfo data, adding nothing to
 * the base class.
 */
using Library;
using System;
using frame8.ScrollRectItemsAdapter.Util;

[Serializable]
public class FriendsScrollParams : BaseParamsWithPrefabAndData<PlayerInfo>
{

}
