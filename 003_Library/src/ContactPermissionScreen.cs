/*
 * Popup that asks for contact access and shows the player's own photo or initial. Its back button
 * returns to the screen stored in LastScreen by setting Util.CurScreen and opening that screen,
 * then hides the popup. RequestForContactPermission passes the request to Util with the contact
 * dialog screen id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using WellaLor;

public class ContactPermissionScreen : PopupScreen
{
    private GameObject screen;
    public static ContactPermissionScreen instance;
    public Image playerImage;
    public TMP_Text nameLetter;
    private int lastScreen;
    public int LastScreen
    {
        get
        {
            return lastScreen;
        }
        set
        {
            lastScreen = value;
        }
    }
    void Awake()
    {
        instance = this;
        screen = this.gameObject;
    }

    void Start()
    {
        LoadImage.instance.LoadUserPhotoDirectly(playerImage, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name);
    }

    public void BackButtonClicked()
    {
        SoundController.data.playTap();
        // Each known id restores Util.CurScreen and reopens that screen. The shop id only restores
        // CurScreen, and an unknown id changes nothing before the popup hides.
        if (lastScreen == UIController.CREATE_SCREEN_ID)
        {
            Util.CurScreen = UIController.CREATE_SCREEN_ID;
            CreateScreen.instance.Show();
        }
        
        else if (lastScreen == UIController.FRIEND_SCREEN_ID)
        {
            Util.CurScreen = UIController.FRIEND_SCREEN_ID;
            UIController.instance.ShowFriendsScreen();
        }
        else if (lastScreen == UIController.MULTIGAME_SCREEN_ID)
        {
            Util.CurScreen = UIController.MULTIGAME_SCREEN_ID;
            UIController.instance.ShowMultipleGameScreen();
        }
        else if (lastScreen == UIController.SHOP_PANEL_ID)
        {
            Util.CurScreen = UIController.SHOP_PANEL_ID;
        }
        else if (lastScreen == UIController.PROFILE_SCREEN_ID)
        {
            Util.CurScreen = UIController.PROFILE_SCREEN_ID;
            UIController.instance.ShowProfileScreen();
        }
        else if(lastScreen == UIController.LEADERBOARD_SCREEN_ID)
        {
            Util.CurScreen = UIController.LEADERBOARD_SCREEN_ID;
            UIController.instance.LeaderboardButtonClicked();
        }
        
        // Tracking and CheckHide run no matter which screen was restored.
        Track.TrackCounter("dialog", "", "", "contacts_ftue", "back");
        CheckHide();
    }

    public void RequestForContactPermission()
    {
        Util.RequestForContactPermission(UIController.CONTACT_DIALOG_SCREEN_ID);
        Track.TrackCounter("dialog", "", "", "contacts_ftue", "connect");
    }
}
