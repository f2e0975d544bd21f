/*
 * Alternative suggested-player row with a circular selection control. initFriendPanel fills the
 * name, ids, type and status text the same way as StartMoreGamesPanel, but loads no avatar. A
 * checkbox click runs the version 3 handler, which flips the tick, recolours the outer circle and
 * the gradient inner circle, and adds or removes this row's sibling index in
 * StartMoreGames.selectedIndexList before the popup refreshes its start button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Coffee.UIExtensions;
using Library;

public class StartMoreGamesPanelV2 : MonoBehaviour
{
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text playerName;
    public TMP_Text playerStatus;
    public Image playerImage;
    public Text nameLetter;
    public GameObject onlineImage;
    public GameObject partitionLine;
    public GameObject checkBox;
    public GameObject tick;

    [Space]
    [Header("NEW UI LAYOUT REFERENCES")]
    public Image outerCircle;
    public UIGradient uiGradient;

    private string fbUrl;
    private string playerStatusValue;

    [Space]
    [Header("OBJECT DETAILS")]
    public FriendPanel.Type panelType;
    public string refId;
    public string pName;
    public string fbId;

    // Colors for selection/deselection.
    // E5FEFF
    private readonly Color32 outerCircleSelectedColor = new Color32(0xE5, 0xFE, 0xFF, 0xFF);

    // 028293
    private readonly Color32 outerCircleDeselectedColor = new Color32(0x02, 0x82, 0x93, 0xFF);

    // 33E500
    private readonly Color32 innerCircleTopSelectedColor = new Color32(0x33, 0xE5, 0x00, 0xFF);

    // 17C600
    private readonly Color32 innerCircleBottomSelectedColor = new Color32(0x17, 0xC6, 0x00, 0xFF);

    /// <summary>
    /// The row stays type None until initFriendPanel runs, which StartGameButtonClicked would treat
    /// as the invite entry.
    /// </summary>
    public StartMoreGamesPanelV2()
    {
        fbUrl = "";
        playerStatusValue = "";
        panelType = FriendPanel.Type.None;
        refId = "";
        pName = "";
        fbId = "";
    }


    public void initFriendPanel(PlayerInfo obj, FriendPanel.Type type)
    {
        pName = Util.GetTrimmedName(obj.Name, 16);
        refId = obj.RefId;
        fbId = obj.FbId;
        fbUrl = "";
        panelType = type;
        transform.localScale = new Vector3(1, 1, 1);
        playerName.text = pName;
        // Bots always show as online, matching the BotOnline type that
        // StartMoreGames.CreateAndAddPanel assigns them.
        if (type == FriendPanel.Type.Online || type == FriendPanel.Type.BotOnline)
        {
            playerStatusValue = "Online Now!";
            onlineImage.gameObject.SetActive(true);
        }
        else
        {
            var userProfile = ProfileManager.GetProfileData(refId, false);
            if (userProfile == null)
            {
                // With no stored profile, the last-seen text is formatted from 0.
                playerStatusValue = Util.GetTime(0);
            }
            else
            {
                playerStatusValue = Util.GetTime(userProfile.LastSync);
            }
            onlineImage.gameObject.SetActive(false);
        }
        playerStatus.text = playerStatusValue;
    }

    /// <summary>
    /// Uses the circle styling of the version 3 handler; the selection list is updated the same way
    /// in both handlers.
    /// </summary>
    public void CheckBoxClicked()
    { 
        HandleCheckBoxClickedForVersion3();
        StartMoreGames.instance.SetStartGameButtonState();
    }

    /// <summary>
    /// Tints the checkbox image with either the disabled colour or the green tick colour from
    /// Constants, while keeping selectedIndexList in step with the tick.
    /// </summary>
    private void HandleCheckBoxClickedForVersion2()
    {
        var siblingIndex = transform.GetSiblingIndex();
        if (tick.activeSelf)
        {
            tick.SetActive(false);
            checkBox.GetComponent<Image>().color = Constants.COLOR_CHECKBOX_DISABLED;
            StartMoreGames.selectedIndexList.Remove(siblingIndex);
        }
        else
        {
            tick.SetActive(true);
            checkBox.GetComponent<Image>().color = Constants.COLOR_MFS_TICK_GREEN;
            StartMoreGames.selectedIndexList.Add(siblingIndex);
        }
    }

    /// <summary>
    /// Deselecting sets the outer circle to the dark colour and both gradient stops to white;
    /// selecting uses the light outer colour and the two green stops.
    /// </summary>
    private void HandleCheckBoxClickedForVersion3()
    {
        // Read at click time, so it has to equal this row's child index in content, which
        // StartGameButtonClicked resolves when games are started.
        var siblingIndex = transform.GetSiblingIndex();
        if (tick.activeSelf)
        {
            tick.SetActive(false);

            outerCircle.color = outerCircleDeselectedColor;
            uiGradient.color1 = Constants.COLOR_TEXT_WHITE;
            uiGradient.color2 = Constants.COLOR_TEXT_WHITE;
            StartMoreGames.selectedIndexList.Remove(siblingIndex);
        }
        else
        {
            tick.SetActive(true);

            outerCircle.color = outerCircleSelectedColor;
            uiGradient.color1 = innerCircleTopSelectedColor;
            uiGradient.color2 = innerCircleBottomSelectedColor;
            StartMoreGames.selectedIndexList.Add(siblingIndex);
        }
    }
}
