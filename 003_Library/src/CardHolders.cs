/*
 * Maps one scroll-list item prefab onto typed fields, so that list code can fill an opponent card
 * or a contacts card without searching the hierarchy again. CollectViews runs once per holder and
 * resolves each field from a slash-separated child path relative to root. It then takes three
 * objects by sibling index. The class holds widgets for two layouts: opponent stats, and a pair of
 * contact panels (permission granted and not granted). BestMatchScrollParams ties the adapter's
 * prefab-and-data parameters to OpponentCardModel items.
 */
using System;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using frame8.ScrollRectItemsAdapter.Util;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

/// <summary>
/// The UI elements in a prefab instance that we need to interact with (the V of a MVC.
/// Unity UI elements are hooked on it
/// </summary>
public class CardHolder : BaseItemViewsHolder
{
    /// <summary>
    /// These are the roots of the two contact panels. Every CONTACT_* path below starts with one of
    /// these names, so renaming a panel in the prefab means updating those prefixes as well.
    /// </summary>
    public const string CONTACT_SCREEN = "ContactsBestMatchPermissionGrantedPanel";
    public const string CONTACT_PERMISSION = "ContactsBestMatchPermissionNotGrantedPanel";

    public const string CONTACT_IMAGE = "ContactsBestMatchPermissionGrantedPanel/ImageBlock/ProfileFrame/PlayerImage";
    public const string CONTACT_TEXT_IMAGE = "ContactsBestMatchPermissionGrantedPanel/ImageBlock/ProfileFrame/Text";
    public const string CONTACT_NAME = "ContactsBestMatchPermissionGrantedPanel/Name";
    public const string PLAY_CONTACT_BUTTON = "ContactsBestMatchPermissionGrantedPanel/PlayButton";
    public const string VIEW_CONTACTS_PANEL_BUTTON = "ContactsBestMatchPermissionGrantedPanel/ViewContact";
    
    public const string CONTACT_PERMISSION_USER_IMAGE = "ContactsBestMatchPermissionNotGrantedPanel/Image/UserImage/ProfileFrame/PlayerImage";
    public const string CONTACT_PERMISSION_TEXT_IMAGE = "ContactsBestMatchPermissionNotGrantedPanel/Image/UserImage/ProfileFrame/Text";
    public const string CONTACT_PERMISSION_BUTTON = "ContactsBestMatchPermissionNotGrantedPanel/GetStartedButton";

    /// <summary>
    /// These paths are relative to the item root. The small avatar images and name-letter labels
    /// for both players sit under the AverageWordScore block, not under OpponentImage.
    /// </summary>
    public const string OPPONENT_NAME = "OpponentName";
    public const string OPPONENT_ONLINE_STATUS = "LastPlayed";
    public const string OPPONENT_IMAGE_BIG = "OpponentImage/ProfileFrame/PlayerImage";
    public const string OPPONENT_IMAGE_SMALL = "AverageWordScore/OpponentImage/ProfileFrame/PlayerImage";
    public const string OPPONENT_WIN_COUNT = "WinAndLost/WonScore";
    public const string OPPONENT_LOSS_COUNT = "WinAndLost/LostScore";
    public const string OPPONENT_WIN_PERCENTAGE = "WinAndLost/WonPercentage";
    /// <summary>
    /// The constant's spelling is used as it stands, and the lookup in CollectViews refers to it by
    /// this name.
    /// </summary>
    public const string OPPONET_LOSS_PERCENTAGE = "WinAndLost/LostPercentage";
    public const string OPPONENT_WIN_LOSS_SLIDER = "WinAndLost/Slider";
    public const string OPPONENT_AVG_WORD_SCORE = "AverageWordScore/OpponentWordScore";
    public const string OPPONENT_AVG_GAME_SCORE = "AverageGameScore/OpponentGameScore";
    public const string OPPONENT_NAME_LETTER_BIG = "OpponentImage/ProfileFrame/Text";
    public const string OPPONENT_NAME_LETTER_SMALL = "AverageWordScore/OpponentImage/ProfileFrame/Text";
    public const string USER_NAME_LETTER_SMALL = "AverageWordScore/UserImage/ProfileFrame/Text";
    public const string USER_IMAGE_SMALL = "AverageWordScore/UserImage/ProfileFrame/PlayerImage";
    public const string USER_AVG_WORD_SCORE = "AverageWordScore/UserWordScore";
    public const string USER_AVG_GAME_SCORE = "AverageGameScore/UserGameScore";

    public const string PLAY_BUTTON = "PlayButton";
    public const string WIN_LOSS_PANEL = "WinAndLost";
    public const string MUTUAL_FRIEND_PANEL = "MutualFriend";
    public const string MUTUAL_FRIEND_IMAGE = "MutualFriend/ImageBlock/ProfileFrame/PlayerImage";
    public const string MUTUAL_FRIEND_NAME_LETTER = "MutualFriend/ImageBlock/ProfileFrame/Text";
    public const string MUTUAL_FRIEND_NAME = "MutualFriend/Name";

    /// <summary>
    /// CollectViews fills these fields. Each field's type is the component type that the
    /// out-parameter lookup requests. If the prefab uses a TMP_Text where a field expects Text, or
    /// the reverse, that field resolves to the wrong component or to none.
    /// </summary>
    public Text oppName;
    public Text onlineStatus;
    public Text oppWinCount;
    public Text oppLossCount;
    public Slider winLossSlider;
    public Text oppAvgWordScore;
    public Text oppAvgGameScore;
    public Text oppWinPercentage;
    public Text oppLossPercentage;
    /// <summary>
    /// The name-letter labels are TextMeshPro components, while the other labels are legacy UI
    /// Text.
    /// </summary>
    public TMP_Text oppNameLetterBig;
    public TMP_Text oppNameLetterSmall;
    public Text userAvgWordScore;
    public Text userAvgGameScore;
    public TMP_Text userNameLetter;


    public Image oppImageBig;
    public Image oppImageSmall;
    public Image userImageSmall;

    public Button playButton;
    public GameObject mutualFriendPanel;
    public GameObject winLossPanel;
    public GameObject onlineIcon;
    public Image mutualFriendImage;
    public Text mutualFriendName;
    public TMP_Text mutualFriendNameLetter;

    /// <summary>
    /// The two contact panels are kept as Transforms, so callers can work with the panel objects
    /// themselves.
    /// </summary>
    public Transform contactScreen;
    public Transform contactPermission;
    public Image contactImage;
    public Text contactTextImage;
    public Text contactName;
    public Button playContactButton;
    public Button viewContactPanelButton;
    
    
    public Image contactPermissionUserImage;
    public Text contactPermissionTextImage;
    public Button contactPermissionButton;

    /// <summary>
    /// Called to bind the prefab's widgets to this holder's fields. The base implementation runs
    /// first, before any lookup goes through root.
    /// </summary>
    public override void CollectViews()
    {
        base.CollectViews();




        // Each call looks up the component of the field's type at the given path under root and
        // writes it into the field.
        root.GetComponentAtPath(OPPONENT_ONLINE_STATUS, out onlineStatus);
        
        root.GetComponentAtPath(OPPONENT_IMAGE_BIG, out oppImageBig);
        root.GetComponentAtPath(OPPONENT_IMAGE_SMALL, out oppImageSmall);
        
        root.GetComponentAtPath(OPPONENT_NAME, out oppName);
        root.GetComponentAtPath(OPPONENT_WIN_COUNT, out oppWinCount);
        root.GetComponentAtPath(OPPONENT_LOSS_COUNT, out oppLossCount);
        
        root.GetComponentAtPath(OPPONENT_WIN_PERCENTAGE, out oppWinPercentage);
        root.GetComponentAtPath(OPPONET_LOSS_PERCENTAGE, out oppLossPercentage);
        root.GetComponentAtPath(OPPONENT_WIN_LOSS_SLIDER, out winLossSlider);

        root.GetComponentAtPath(OPPONENT_AVG_WORD_SCORE, out oppAvgWordScore);
        root.GetComponentAtPath(OPPONENT_AVG_GAME_SCORE, out oppAvgGameScore);

        root.GetComponentAtPath(OPPONENT_NAME_LETTER_BIG, out oppNameLetterBig);
        root.GetComponentAtPath(OPPONENT_NAME_LETTER_SMALL, out oppNameLetterSmall);
        root.GetComponentAtPath(USER_NAME_LETTER_SMALL, out userNameLetter);

        root.GetComponentAtPath(USER_AVG_WORD_SCORE, out userAvgWordScore);
        root.GetComponentAtPath(USER_AVG_GAME_SCORE, out userAvgGameScore);

        root.GetComponentAtPath(USER_IMAGE_SMALL, out userImageSmall);

        root.GetComponentAtPath(PLAY_BUTTON, out playButton);

        root.GetComponentAtPath(MUTUAL_FRIEND_IMAGE, out mutualFriendImage);
        root.GetComponentAtPath(MUTUAL_FRIEND_NAME, out mutualFriendName);
        root.GetComponentAtPath(MUTUAL_FRIEND_NAME_LETTER, out mutualFriendNameLetter);

        // These are the contact-card widgets. Both panels are collected on every holder, whichever
        // one the data ends up showing.
        root.GetComponentAtPath(CONTACT_SCREEN, out contactScreen);
        root.GetComponentAtPath(CONTACT_PERMISSION, out contactPermission);
        root.GetComponentAtPath(CONTACT_IMAGE, out contactImage);
        root.GetComponentAtPath(CONTACT_TEXT_IMAGE, out contactTextImage);
        root.GetComponentAtPath(CONTACT_NAME, out contactName);
        root.GetComponentAtPath(PLAY_CONTACT_BUTTON, out playContactButton);
        root.GetComponentAtPath(VIEW_CONTACTS_PANEL_BUTTON, out viewContactPanelButton);
        root.GetComponentAtPath(CONTACT_PERMISSION_USER_IMAGE, out contactPermissionUserImage);
        root.GetComponentAtPath(CONTACT_PERMISSION_TEXT_IMAGE, out contactPermissionTextImage);
        root.GetComponentAtPath(CONTACT_PERMISSION_BUTTON, out contactPermissionButton);
        
        
        
        
        // This takes a panel by sibling position rather than by name, so reordering root's
        // children in the prefab silently binds a different object. Root must have at least six
        // children for the lookup at index 5 below to succeed.
        winLossPanel = root.GetChild(4).gameObject;

        mutualFriendPanel = root.GetChild(5).gameObject;

        // The online indicator is the third child of root's first child, so it also depends on
        // sibling order.
        onlineIcon = root.GetChild(0).GetChild(2).gameObject;
    }
}
/// <summary>
/// Marked Serializable so that Unity can store these parameters and show them in the inspector. It
/// adds no members; all behaviour comes from the base, with OpponentCardModel as the item data
/// type.
/// </summary>
[Serializable]
public class BestMatchScrollParams : BaseParamsWithPrefabAndData<OpponentCardModel>
{
   
}
