/*
 * One suggested-player row in the more-games popup. initFriendPanel copies the trimmed name, ids
 * and panel type, loads the avatar, and shows Online Now! for online players and bots or a
 * last-seen time from the stored profile otherwise. A checkbox click flips the tick, adds or
 * removes this row's sibling index in StartMoreGames.selectedIndexList, and then asks the popup to
 * update its start button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Library;

public class StartMoreGamesPanel : MonoBehaviour
{
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text playerName;
    public TMP_Text playerStatus;
    public Image playerImage;
    public TMP_Text nameLetter;
    public GameObject onlineImage;
    public GameObject partitionLine;
    public GameObject tick;

    private string fbUrl;
    private string playerStatusValue;

    [Space]
    [Header("OBJECT DETAILS")]
    public FriendPanel.Type panelType;
    public string refId;
    public string pName;
    public string fbId;
    /// <summary>
    /// An uninitialised row has type None, which StartGameButtonClicked treats as the invite entry.
    /// </summary>
    public StartMoreGamesPanel()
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
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, fbId, pName, fbUrl);
        playerName.text = pName;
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

    public void CheckBoxClicked()
    {
        SoundController.data.playTap();
        HandleCheckBoxClicked();
        StartMoreGames.instance.SetStartGameButtonState();
    }

    private void HandleCheckBoxClicked()
    {
        // Read at click time, so it has to match the child index in content that
        // StartGameButtonClicked resolves later.
        var siblingIndex = transform.GetSiblingIndex();
        if (tick.activeSelf)
        {
            tick.SetActive(false);
            StartMoreGames.selectedIndexList.Remove(siblingIndex);
        }
        else
        {
            tick.SetActive(true);
            StartMoreGames.selectedIndexList.Add(siblingIndex);
        }
    }
}
