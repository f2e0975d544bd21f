/*
 * Binds the generic params type to ContactModel data for use by ContactScroll.
 */
using frame8.ScrollRectItemsAdapter.Util;
using System;
using UnityEngine;

[Serializable]
public class ContactScrollParams : BaseParamsWithPrefabAndData<ContactModel>
{
}
