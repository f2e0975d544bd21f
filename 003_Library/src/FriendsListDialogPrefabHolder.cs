/*
 * Views holder for friends-list dialog rows. CollectViews only calls the base, adding no view
 * lookups.
 */
using frame8.Logic.Misc.Visual.UI;
using UnityEngine;
using UnityEngine.UI;

public class FriendsListDialogPrefabHolder : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseItemViewsHolder
{
    public override void CollectViews()
    {
        base.CollectViews();
    }
    
}
