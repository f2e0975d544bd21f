/*
 * Views holder for a row in a contact selection list. After the base collection it finds the name
 * label, checkbox, photo and initial by paths under root, so those paths must match the row
 * prefab's hierarchy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class ContactListDialogPrefabHolder : BaseItemViewsHolder
{
    public TMP_Text name;
    public Button selectBox;
    public Image playerImage;
    public TMP_Text nameLetter;
    
    public override void CollectViews()
    {
        base.CollectViews();
        root.GetComponentAtPath("Name", out name);
        root.GetComponentAtPath("CheckBox", out selectBox);
        root.GetComponentAtPath("ProfileImage/ProfileFrame/PlayerImage", out playerImage);
        root.GetComponentAtPath("ProfileImage/ProfileFrame/Text", out nameLetter);
    }
}
