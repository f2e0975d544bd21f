/*
 * Views holder for a row on the contact list screen. The button is the row root itself; the name,
 * photo, initial and favourite star are found by paths under root that must match the row prefab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class ContactListScreenPrefabHolder : BaseItemViewsHolder
{
    public TMP_Text name;
    public Button contactButton;
    public Image playerImage;
    public TMP_Text nameLetter;
    public Image favouriteIcon;
    public Image profileBorder;
    public override void CollectViews()
    {
        base.CollectViews();
        root.GetComponentAtPath("Name", out name);
        contactButton = root.transform.GetComponent<Button>();
        root.GetComponentAtPath("DynamicProfileImage/ImageContainer/ProfilePic", out playerImage);
        root.GetComponentAtPath("DynamicProfileImage/ImageContainer/NameLetter", out nameLetter);
        root.GetComponentAtPath("DynamicProfileImage/Star", out favouriteIcon);
    }
}
