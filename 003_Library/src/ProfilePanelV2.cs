/*
 * Fills the profile panel's header with the player's first name, profile picture, response-time
 * badge, a stats label and a theme-inventory notification dot. Awake stores the static instance
 * and the reusable StringBuilder before OnEnable first uses it. Start fills the name, picture and
 * badge once. OnEnable refreshes the stats label, badge and subscription icon each time the panel
 * is shown. The dot handler stays subscribed to OnThemeInventorySeen until that event fires or the
 * panel is destroyed.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using static Util;

//Controls actions of different Profile screen sections. Includes premium status, player details etc
public class ProfilePanelV2 : MonoBehaviour
{
    public static ProfilePanelV2 instance;
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text username;
    public Image playerImage;
    public TMP_Text nameLetter;
    public RectTransform broadcastImageDestination;
    public TMP_Text totalMovesPlayed;
    public GameObject weeklyQuestNotifDot;
    public Image responseTimeBadge;
    public QuestPanelProfileImage profile;
    public GameObject inventoryJewelNotif;

    StringBuilder playerStatString;

    void Awake()
    {
        instance = this;
        playerStatString = new StringBuilder();
    }

    void Start()
    {
        UpdatePlayerName();
        UpdatePlayerProfilePic();
        CheckAndShowResponseTimeBadge();
        // The dot appears only while the inventory is unseen, the reference is assigned and the
        // vintage theme experiment is not Off.
        if (!Game.ProfileInventorySeen && inventoryJewelNotif != null && Experiments.VintageTheme != Experiments.VintageThemeState.Off)
        {
            inventoryJewelNotif.SetActive(true);
            GameEvents.OnThemeInventorySeen += DisableInventoryJewel;
        }
    }

    private void DisableInventoryJewel()
    {
        inventoryJewelNotif.SetActive(false);
        // Unsubscribing inside the handler makes it run at most once.
        GameEvents.OnThemeInventorySeen -= DisableInventoryJewel;
    }

    private void OnDestroy()
    {
        // Removes the handler if the panel is destroyed before the event ever fires.
        GameEvents.OnThemeInventorySeen -= DisableInventoryJewel;
    }

    void OnEnable()
    {
        UpdatePlayerStats();

        // Check and show Playmaker+ Subscription Icon if necessary
        if(profile != null)
        {
            profile.CheckAndShowSubscriptionIcon(UserWrapper.SyncId);
        }
    }

    public void UpdatePlayerName()
    {
        if (username == null)
            return;

        // Player Name
        if (Experiments.Subscriptions != Experiments.SubscriptionsState.Off)
        {
            // With the subscriptions experiment active, the first name is trimmed to 12 characters
            // instead of 16.
            username.text = GetTrimmedName(getFirstName(Game.Name), 12);
        }
        else
        {
            username.text = GetTrimmedName(getFirstName(Game.Name), 16);
        }
    }

    public void UpdatePlayerProfilePic(string filename = "")
    {
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, filename: filename);
    }

    public void UpdatePlayerStats()
    {
        if (totalMovesPlayed != null)
        {
            // Setting Length to 0 clears the builder while keeping its buffer.
            playerStatString.Length = 0;
            playerStatString.Append("View your profile");
            totalMovesPlayed.text = playerStatString.ToString();
        }

        CheckAndShowResponseTimeBadge();
    }

    private void CheckAndShowResponseTimeBadge()
    {
        ResponseTimeTraining.CheckAndShowResponseTimeBadge(UserWrapper.SyncId, Game.TotalResponseTimePoints, responseTimeBadge);
    }
}
