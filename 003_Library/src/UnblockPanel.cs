/*
 * Shows one blocked user as a row with their name, block reason and picture, and lets the player
 * unblock them. Init fills the row and stores the user's RefId, which UnblockClicked later uses to
 * unblock the user and then destroy the row. When no blocked users remain, the blocked-list panel
 * is closed too.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UnblockPanel : MonoBehaviour
{

    /// <summary>
    /// Display text that replaces the INAPPROPRIATE_PICTURE enum name.
    /// </summary>
    private const string INAPPROPRIATE_PICTURE_TEXT = "INAPPROPRIATE PICTURE";

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text oppName;
    public TMP_Text blockReason;
    public Image playerImage;
    public TMP_Text nameLetter;
    public GameObject divider;

    public void Init(ProfileData pd, bool hideBottom = false)
    {
        this.oppName.text = Util.getFirstName(pd.Name, true);
        this.blockReason.text = GetBlockReason(pd.RefId);
        // Kept so UnblockClicked can unblock this user after Init has returned.
        this.oppRefid = pd.RefId;
        this.gameObject.SetActive(true);
        LoadImage.instance.LoadLocalImage(this.playerImage, this.nameLetter, this.oppRefid, pd.FbId, pd.Name, "", null, true, 0, null, 0, true);
        // This only hides the divider; a false value leaves it as it was.
        if (hideBottom)
        {
            this.divider.SetActive(false);
        }
    }

    string oppRefid = string.Empty;
    public void UnblockClicked()
    {
        // Without a connection, the user stays blocked and the row stays.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        Track.TrackCounter("dialog", "", "", "blocked_list", "unblock", "", this.oppRefid, "", "");
        Game.BlockOrUnblockUser(this.oppRefid, false);
        // Checked after the unblock, so removing the last entry also leaves the blocked-list
        // panel.
        if (Game.BlockedRefids.Count == 0)
        {
            ManageBlockedListPanel.instance.BackButtonClicked();
        }
        Destroy(this.gameObject);
    }
    private string GetBlockReason(string refId)
    {
        Array arrayBockOptions = GetEnumAsArray();
        // Fallback for users with no stored option: the enum value at a random index from
        // PSUtil.getRandomIntInRange(0, 2).
        string blockReason_optionReceived = arrayBockOptions.GetValue(PSUtil.getRandomIntInRange(0, 2)).ToString();
        if (Game.BlockedRidsSpamOptionMap.ContainsKey(refId))
        {
            int optionReceivedViaSignal = Game.BlockedRidsSpamOptionMap[refId];
            // A stored option of 1 maps straight to the picture text; any other stored value is
            // used as an index into the enum array.
            if (optionReceivedViaSignal == 1)
            {
                blockReason_optionReceived = INAPPROPRIATE_PICTURE_TEXT;
            }
            else
            {
                blockReason_optionReceived = arrayBockOptions.GetValue(optionReceivedViaSignal).ToString();
            }
        }
        // Catches the enum name from either path above, so the player sees the spaced text.
        if (blockReason_optionReceived == BlockOption.BLOCK_OPTIONS.INAPPROPRIATE_PICTURE.ToString())
            blockReason_optionReceived = INAPPROPRIATE_PICTURE_TEXT;
        return blockReason_optionReceived;
    }
    private Array GetEnumAsArray()
    {
        return Enum.GetValues(typeof(BlockOption.BLOCK_OPTIONS));
    }
}
