/*
 * Drives one row of a friend, contact or search list: it fills name, picture, status text and
 * online marker from a PlayerInfo, Contact, ProfileData or JSONObject, then binds the panel
 * button, play button and sometimes the row's own Button to a game-start or profile-card action
 * chosen by the row type. Game-start handlers play a tap sound and hand off to UIController, at
 * once when the row sits in a popup or through the profile card opened by ShowProfileStats. init
 * stores refId and pName, which ShowProfileStats reads later, and each setup method clears
 * listeners before rebinding so a reused row keeps no old handlers.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using Library;
using UnityEngine.Events;


public class FriendPanel : MonoBehaviour
{
    /// <summary>
    /// Row categories; init and reformPanel pick status text, online marker, tracking values and
    /// click handlers from this value, and reformPanel stores Suggested as Active.
    /// </summary>
    public enum Type
    {
        None,
        Recommended,
        Online,
        Active,
        Mutual,
        RecommendedNonFb,
        BotOnline,
        BotPlayedToday,
        ContactRecommended,
        Suggested,

        AllFriends,
    };

    /// <summary>
    /// Passed as the third Contact constructor argument when a contact-recommended row starts a
    /// game.
    /// </summary>
    public const string CONTACT_FAVOURITE = "0";

    public GameObject profileCard;
    public GameObject profileCardPanel;

    /// <summary>
    /// Set by init from PlayerInfo.RefId; checkAndShowOnline and ShowProfileStats look the cached
    /// profile up by this id.
    /// </summary>
    public string refId = "";
    /// <summary>
    /// Name trimmed through Util.GetTrimmedName with limit 16; its first name is shown and the full
    /// value is handed to the profile card.
    /// </summary>
    string pName = "";
    string fbId = "";
    string fbUrl = "";

    /// <summary>
    /// Tracking value read in the popup paths of CreateNewGameWithNonFBPlayer and
    /// CreateNewGameWithFacebookFriend; nothing in this class assigns it.
    /// </summary>
    public string trackG;

    public Button panelButton;

    public TMP_Text playerName;
    public QuestPanelProfileImage profile;

    public TMP_Text playerStatus;
    public Image playerImage;
    public TMP_Text nameLetter;
    public LoadImage loadUserData;
    public GameObject onlineImage;
    public GameObject partitionLine;
    public Button addFriend;
    public Button playButton;

    /// <summary>
    /// Status text built by init, UpdateFriendAndOnlineStatus and InitSearchPanel; init decides the
    /// online marker by comparing it against "Online Now!".
    /// </summary>
    string playerStatusValue = "";
    public IEnumerator coroutine;

    public Type panelType;

    /// <summary>
    /// Set by InitSearchPanel from the visible screen and read later, at click time, by search
    /// tracking and contact game creation.
    /// </summary>
    string curScreen;
    string track_g;

    /// <summary>
    /// Rebinds a row already in place: status text comes from the type, and both buttons start a
    /// Facebook-friend game with fixed tracking "online"/"friend_screen" and fromPopup false,
    /// whatever the type.
    /// </summary>
    public void reformPanel(Type type, PlayerInfo obj)
    {
        panelType = type;
        if (type == Type.Online)
        {
            panelType = Type.Online;
            playerStatus.text = "Online Now!";
            onlineImage.SetActive(true);
        }
        else if (type == Type.Active || type == Type.Suggested)
        {
            // Suggested is folded into Active here; the status is "Online Now!" when the cached
            // profile is online, otherwise Util.GetTime of its last sync, or Util.GetTime(0) when
            // no profile is cached.
            panelType = Type.Active;
            ProfileData profile = ProfileManager.GetProfileData(obj.RefId);
            if (profile != null)
            {
                if (profile.isOnline())
                {
                    playerStatus.text = "Online Now!";
                    onlineImage.SetActive(true);
                }
                else
                {
                    onlineImage.SetActive(false);
                    playerStatus.text = Util.GetTime(profile.LastSync);
                }
            }
            else
            {
                onlineImage.SetActive(false);
                playerStatus.text = Util.GetTime(0);
            }
        }
        else if (type == Type.Mutual)
        {
            // Mutual, Recommended and ContactRecommended set only a label and leave onlineImage as
            // it was.
            playerStatus.text = "Mutual Friend";
        }
        else if (type == Type.Recommended)
        {
            playerStatus.text = "Recommended";
        }
        else if (type == Type.ContactRecommended)
        {
            playerStatus.text = "From Contacts";
        }

        // Listeners are cleared first so repeated reforms of the same row do not stack handlers.
        panelButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, false, "online", "friend_screen", type));

        playButton.onClick.RemoveAllListeners();
        playButton.onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, false, "online", "friend_screen", type));
    }

    /// <summary>
    /// Full setup of a friend row: copies identity fields, loads the picture, derives status text
    /// from type and cached profile, resets the online marker and add-friend button, then binds
    /// handlers per type. trackF is replaced by "friend_screen" whenever fromPopup is false.
    /// </summary>
    public void init(PlayerInfo obj, string trackF, Type type, bool fromPopup = false)
    {

        pName = Util.GetTrimmedName(obj.Name, 16);
        refId = obj.RefId;
        fbId = obj.FbId;
        fbUrl = "";

        // Resets scale and moves the row to the end of its parent's child order, so rows appear in
        // the order init is called.
        transform.localScale = new Vector3(1f, 1f, 1f);
        transform.SetAsLastSibling();
        panelType = type;

        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, fbId, pName, fbUrl, null, true, 3, gameObject);
        playerName.text = Util.getFirstName(pName);

        if (profile != null)
        {
            profile.CheckAndShowSubscriptionIcon(refId);
        }

        // Fixed labels for Online, BotOnline, RecommendedNonFb, BotPlayedToday and
        // ContactRecommended; for the rest an online cached profile gives "Online Now!", another
        // profile gives its last-sync time text, and no profile gives Util.GetTime(0).
        if (type == Type.Online || type == Type.BotOnline)
        {
            playerStatusValue = "Online Now!";
        }
        else if (type == Type.RecommendedNonFb){
            playerStatusValue = "Invite them to Play!";
        }
        else if (type == Type.BotPlayedToday)
        {
            playerStatusValue = "Played today!";
        }
        else if (type == Type.ContactRecommended)
        {
            playerStatusValue = "From Contacts!";
        }
        else
        {
            ProfileData profile = ProfileManager.GetProfileData(refId);
            if(profile == null)
            {
                playerStatusValue = Util.GetTime(0);
            }
            else
            {
                playerStatusValue = Util.GetTime(profile.LastSync);
                if (profile.isOnline())
                {
                    playerStatusValue = "Online Now!";
                }
            }
             
        }

        partitionLine.SetActive(true);
        playerStatus.text = playerStatusValue;
        // The marker is hidden first, then turned on only when the status string equals "Online
        // Now!", so it follows the text rather than the type.
        onlineImage.gameObject.SetActive(false);
        if (addFriend != null)
        {
            addFriend.gameObject.SetActive(false);
        }
        // Both buttons are cleared here so only the branch below binds them; the row's own Button
        // is cleared only inside branches that rebind it.
        panelButton.onClick.RemoveAllListeners();

        playButton.onClick.RemoveAllListeners();
        if (playerStatusValue == "Online Now!")
            onlineImage.gameObject.SetActive(true);

        // Recommended rows use CreateNewGameWithRecommendedPlayer, which outside a popup goes
        // through the profile card first.
        if (type == Type.Recommended)
        {
            string track_o = "recommended";
            string track_f = "friend_screen";
            panelButton.onClick.AddListener(() => CreateNewGameWithRecommendedPlayer(obj, track_o, track_f, fromPopup));

            playButton.onClick.AddListener(() => CreateNewGameWithRecommendedPlayer(obj, track_o, track_f, fromPopup));
            
            // Outside a popup the row's own Button gets the same handler, so a tap anywhere on the
            // row acts like play.
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithRecommendedPlayer(obj, track_o, track_f, fromPopup));
            }
        }
        else if (type == Type.RecommendedNonFb)
        {
            // Invitable rows bind only the two buttons; the row's own Button keeps whatever
            // listeners it had.
            panelButton.onClick.AddListener(() => CreateNewGameWithNonFBPlayer(obj, fromPopup));
            playButton.onClick.AddListener(() => CreateNewGameWithNonFBPlayer(obj, fromPopup));
        }
        else if(type == Type.BotOnline || type == Type.BotPlayedToday)
        {
            // Bot rows track "played_today" unless the type is BotOnline, which tracks "online"
            // and also shows the online marker.
            string trackO = "played_today";
            if(type == Type.BotOnline)
            {
                onlineImage.gameObject.SetActive(true);
                trackO = "online";
            }
            panelButton.onClick.AddListener(() => CreateNewGameWithMultiBot(obj, trackO, "more_games", fromPopup));
            playButton.onClick.AddListener(() => CreateNewGameWithMultiBot(obj, trackO, "more_games", fromPopup));
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithMultiBot(obj, trackO, "more_games", fromPopup));
            }
        }
        else if(type == Type.ContactRecommended)
        {
            panelButton.onClick.AddListener(() => CreateNewGameWithContact(obj));
            playButton.onClick.AddListener(() => CreateNewGameWithContact(obj));
            // Contact rows rebind the row's own Button even inside a popup, unlike the other
            // branches.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithContact(obj));
        }
        else if(type == Type.Suggested)
        {
            // Suggested rows track "suggested" and show the add-friend button bound to AddFriend.
            if (!fromPopup)
            {
                trackF = "friend_screen";
            }

            if (playerStatusValue == "Online Now!")
                onlineImage.gameObject.SetActive(true);

            addFriend.gameObject.SetActive(true);
            // addFriend is used without a null check here, unlike earlier in this method, so
            // Suggested rows need that button assigned; its old listeners are cleared before binding.
            addFriend.onClick.RemoveAllListeners();
            addFriend.onClick.AddListener(() => AddFriend(obj));
            panelButton.onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, fromPopup, "suggested", trackF, type));
            playButton.onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, fromPopup, "suggested", trackF, type));
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, fromPopup, "suggested", trackF, type));
            }
        }
        else
        {
            // Remaining types such as Online, Active and Mutual track "active" by default.
            // Example: Type.Mutual with fromPopup false tracks "mutual" and "friend_screen", and
            // all three buttons start a Facebook-friend game through the profile card.
            string track_o = "active";
            if (type == Type.Online)
            {
                onlineImage.gameObject.SetActive(true);
                track_o = "online";
            }
            else if (type == Type.Mutual)
            {
                track_o = "mutual";
            }
            else if (type == Type.Suggested)
            {
                track_o = "suggested";
            }

            if (!fromPopup)
            {
                trackF = "friend_screen";
            }
            panelButton.onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, fromPopup, track_o, trackF, type));
            playButton.onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, fromPopup, track_o, trackF, type));
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithFacebookFriend(obj, fromPopup, track_o, trackF, type));
            }
        }
    }

    /// <summary>
    /// Checks connectivity before anything else. From a popup it hides scrabblePrefab, restores
    /// main camera and canvas, then creates the game with trackG; otherwise it uses fixed
    /// "recommended"/"friend_screen"/"invitable" values. Both paths log the Firebase Analytics
    /// event "invited_game_starts".
    /// </summary>
    public void CreateNewGameWithNonFBPlayer(PlayerInfo obj, bool fromPopup)
    {
        
        UIController.instance.HideKeyboard();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        else
        {
            SoundController.data.playTap();
            if (fromPopup)
            {
                UIController.instance.scrabblePrefab.SetActive(false);
                UIController.instance.mainCamera.SetActive(true);
                UIController.instance.mainCanvas.SetActive(true);
                Track.TrackCounter("dialog", "", "", "more_games", "play", "invitable", "", "", "");
                UIController.instance.CreateNewGameWithNonApp(obj, "random", "more_games", trackG, true);
            }
            else
            {
                Track.TrackCounter("main", "footer", "friends", "recommended", "", "", "", "", "");
                UIController.instance.CreateNewGameWithNonApp(obj, "recommended", "friend_screen", "invitable", false);
            }
            Firebase.Analytics.FirebaseAnalytics.LogEvent("invited_game_starts");
        }
    }

    public void CreateNewGameWithRecommendedPlayer(PlayerInfo obj, string track_o = "", string track_f = "", bool fromPopup = false)
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        // The footer counter is sent before the connectivity check, so it is counted even when no
        // game is started.
        Track.TrackCounter("main", "footer", "friends", "recommended", "", "", "", "", "");
        if (fromPopup)
        {
            if (!UIController.instance.CheckForInternet())
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
            }
            else
                UIController.instance.CreateNewGame(obj, track_o, track_f, "");
        }
        else
        {
            // Outside a popup the game start is deferred to the profile card's play action, and
            // the connectivity check runs only when that action fires.
            ShowProfileStats(() =>
            {
                if (!UIController.instance.CheckForInternet())
                {
                    UIController.instance.ShowInPlayNotif("", "noInternet");
                }
                else
                {
                    UIController.instance.CreateNewGame(obj, track_o, track_f, "");
                }
            });
        }
    }

    /// <summary>
    /// Connectivity is checked first. From a popup the main camera and canvas are restored and the
    /// game starts at once with trackG; otherwise the start runs through the profile card, which
    /// also receives the row type.
    /// </summary>
    public void CreateNewGameWithFacebookFriend(PlayerInfo obj, bool fromPopup, string trackO = "", string trackF = "", Type type = Type.None)
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        if (fromPopup)
        {
            UIController.instance.scrabblePrefab.SetActive(false);
            UIController.instance.mainCamera.SetActive(true);
            UIController.instance.mainCanvas.SetActive(true);
            Track.TrackCounter("dialog", "", "", trackF, "play", trackG, "", "", "");
            UIController.instance.CreateNewGameWithFbFriend(obj, trackO, trackF, trackG, true);
            return;
        }
        else
        {
            Track.TrackCounter("main", "footer", "friends", trackO, trackF, "", "", "", "");

            ShowProfileStats(() => UIController.instance.CreateNewGameWithFbFriend(obj, trackO, trackF), type);
        }
    }

    public void CreateNewGameWithMultiBot(PlayerInfo obj, string track_o = "", string track_f = "", bool fromPopup = false)
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // Only the popup path creates a game; the footer multi_bot counter below is sent on both
        // paths.
        if (fromPopup)
        {
            UIController.instance.scrabblePrefab.SetActive(false);
            UIController.instance.mainCamera.SetActive(true);
            UIController.instance.mainCanvas.SetActive(true);
            Track.TrackCounter("dialog", "", "", track_f, "play", "multi_bot", "", "", "");
            UIController.instance.CreateNewGame(obj, track_o, track_f);
        }
        Track.TrackCounter("main", "footer", "multi_bot", "", "", "", "", "", "");
    }

    /// <summary>
    /// Toggles the third child of the row's first child, so it depends on the prefab's hierarchy
    /// order; no cached profile counts as offline.
    /// </summary>
    public void checkAndShowOnline()
    {
        ProfileData profile = ProfileManager.GetProfileData(refId);
        if (profile != null && profile.isOnline())
        {
            transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Looks the profile up by the refId field, not by any argument; with no cached profile it
    /// returns without showing the card, so playFunction is never handed on.
    /// </summary>
    public void ShowProfileStats(UnityAction playFunction = null, Type type = FriendPanel.Type.None)
    {
        ProfileData profileInfo = ProfileManager.GetProfileData(refId);
        if (profileInfo == null)
        {
            return;
        }


        // The card receives playFunction, the trimmed name, the CREATE bottom button state and the
        // row type.
        ProfileCard script = PSScreenManager.ShowPopupImmediate<ProfileCard>(false);
        script.Show(profileInfo, "friend_screen", 0, playFunction, pName, ProfileScreenV2.BottomButtonState.CREATE, type);
    }

    private void CreateNewGameWithContact(PlayerInfo obj)
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();

        // Builds a Contact from the player's FbId and Name with CONTACT_FAVOURITE as the third
        // value.
        Contact c = new Contact(obj.FbId, obj.Name, CONTACT_FAVOURITE );

        UIController.instance.CreateNewGameWithContact(c, "recommended", "friend_screen", "contacts");
    }

    /// <summary>
    /// Contact row setup: the default player image is assigned before LoadLocalContactImage is
    /// asked for the contact's picture, and both buttons run the caller's playFunction. Status text
    /// and online marker are left untouched.
    /// </summary>
    public void initContact(Contact contactToShow, UnityAction playFunction = null)
    {
        playerName.text = Util.getFirstName(contactToShow.name);

        playerImage.sprite = UIController.instance.defaultPlayerImage;
        LoadImage.instance.LoadLocalContactImage(playerImage, nameLetter, "cna", contactToShow.phoneNo, contactToShow.name);

        panelButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(playFunction);

        playButton.onClick.RemoveAllListeners();
        playButton.onClick.AddListener(playFunction);
    }

    /// <summary>
    /// On success the add-friend button is hidden, so the same row cannot add the player twice;
    /// offline only shows the noInternet notice.
    /// </summary>
    public void AddFriend(PlayerInfo obj)
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("main", "footer", "friends", "add_friend", "", "", "", "", "");
            FriendsDataManager.AddAsGameFriend(obj.RefId);

            addFriend.gameObject.SetActive(false);
            UIController.instance.ShowInPlayNotif(obj.RefId, Util.getFirstName(obj.Name) + " has been added as your friend");
            Track.TrackCounter("push", "receive", "in_game", "add_friend", "", "", "", "", "");
        }
    }

    /// <summary>
    /// Hides add-friend and online marker, then recomputes status from the cached profile: "Online
    /// Now!" with marker when online, otherwise last-sync time, or Util.GetTime(0) without a
    /// profile. Only Suggested shows add-friend again, with a fresh listener.
    /// </summary>
    public void UpdateFriendAndOnlineStatus(PlayerInfo obj, Type type)
    {
        addFriend.gameObject.SetActive(false);
        onlineImage.gameObject.SetActive(false);

        ProfileData profile = ProfileManager.GetProfileData(obj.RefId);
        if (profile != null)
        {
            playerStatusValue = Util.GetTime(profile.LastSync);
            if (profile.isOnline())
            {
                playerStatusValue = "Online Now!";
                onlineImage.gameObject.SetActive(true);
            }
        }
        else
        {
            playerStatusValue = Util.GetTime(0);
            onlineImage.gameObject.SetActive(false);
        }

        playerStatus.text = playerStatusValue;

        if (type == Type.Suggested)
        {
            addFriend.gameObject.SetActive(true);
            addFriend.onClick.RemoveAllListeners();
            addFriend.onClick.AddListener(() => AddFriend(obj));
        }
    }

    public void HidePartitionLine()
    {
        partitionLine.SetActive(false);
    }

    /// <summary>
    /// Fills a search-result row from a ProfileData, Contact or JSONObject matched by exact runtime
    /// type, so any other type keeps the previous name and binds no handlers. Screen index 4 maps
    /// to "create" and 7 to "friends"; otherwise the top tweened screen decides, and if neither
    /// matches curScreen keeps its previous value and track_f stays empty.
    /// </summary>
    public void InitSearchPanel(object obj)
    {
        string track_f = "";
        if (PSScreenManager.ScreenManagerCurrentScreen == 4)
        {
            curScreen = "create";
            track_f = "create_screen";
        }
        else if (PSScreenManager.ScreenManagerCurrentScreen == 7)
        {
            curScreen = "friends";
            track_f = "friend_screen";
        }
        else
        {
            if (PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)))
            {
                curScreen = "create";
                track_f = "create_screen";
            }
            else if (PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)))
            {
                curScreen = "friends";
                track_f = "friend_screen";
            }
        }

        ProfileData pd = null;
        Contact c =  null;
        JSONObject j = null;

        playButton.onClick.RemoveAllListeners();
        panelButton.onClick.RemoveAllListeners();

        if (obj.GetType() == typeof(ProfileData))
        {
            pd = (ProfileData)obj;
            pName = Util.GetTrimmedName(pd.Name, 16);

            if (pd.isOnline())
            {
                playerStatusValue = "Online Now!";
                onlineImage.SetActive(true);
            }
            else
            {
                playerStatusValue = Util.GetTime(pd.LastSync);
                onlineImage.SetActive(false);
            }
            // track_g is "friends" only when FriendsDataManager.TypeOfFriend returns "friends",
            // otherwise "player".
            if (FriendsDataManager.TypeOfFriend(pd.RefId).Equals("friends"))
            {
                track_g = "friends";
            }
            else
            {
                track_g = "player";
            }
            playButton.onClick.AddListener(() => {
                SoundController.data.playTap();
                UIController.instance.ShowProfileCard(pd, null, 0, "search", track_f, track_g, null, ProfileScreenV2.BottomButtonState.CREATE, "search");
            });
            panelButton.onClick.AddListener(() => {
                SoundController.data.playTap();
                UIController.instance.ShowProfileCard(pd, null, 0, "search", track_f, track_g, null, ProfileScreenV2.BottomButtonState.CREATE, "search");
            });
            // Added after the profile-card listeners, so the click counter is sent after the card
            // is asked to open.
            playButton.onClick.AddListener(() => SendSearchPanelClickTracking());
            panelButton.onClick.AddListener(() => SendSearchPanelClickTracking());
            LoadImage.instance.LoadLocalImage(playerImage, nameLetter, pd.RefId, pd.FbId, pd.Name, "", null, true, 0);
        }
        else if (obj.GetType() == typeof(Contact))
        {
            c = (Contact)obj;
            pName = Util.GetTrimmedName(c.name, 16);
            playerStatusValue =  "From Contacts!";
            onlineImage.SetActive(false);
            // Contact results bind only playButton, so panelButton stays without listeners; the
            // counter below is sent when the row is filled, not on tap.
            playButton.onClick.AddListener(() => UIController.instance.CreateNewGameWithContact(c, "search", curScreen, "contacts"));

            Track.TrackCounter("dialog", "", "", "search_results", "contacts", curScreen,"","","");
            LoadImage.instance.LoadLocalContactImage(playerImage, nameLetter, "cna", c.phoneNo, c.name);
        }
        else if (obj.GetType() == typeof(JSONObject))
        {
            j = (JSONObject)obj;
            pName = (j.GetField("n")).str;
            playerStatusValue = Util.GetTime(Convert.ToInt64((j.GetField("lp")).str));
            onlineImage.SetActive(false);
            // The row is clickable only when a profile for the "r" field is cached; otherwise it
            // shows name and time text with no handlers and no picture load.
            ProfileData pd1 = ProfileManager.GetProfileData((j.GetField("r")).str);
            if (pd1 != null)
            {
                playButton.onClick.AddListener(() => UIController.instance.ShowProfileCard(pd1, null, 0, "", "", "", null, ProfileScreenV2.BottomButtonState.CREATE, "search"));
                panelButton.onClick.AddListener(() => UIController.instance.ShowProfileCard(pd1, null, 0, "", "", "", null, ProfileScreenV2.BottomButtonState.CREATE, "search"));
                LoadImage.instance.LoadLocalImage(playerImage, nameLetter, pd1.RefId, pd1.FbId, pd1.Name, "", null, true, 0);
            }
        }

        playerName.text = Util.getFirstName(pName);
        if (profile != null)
        {
            profile.CheckAndShowSubscriptionIcon(refId);
        }
        playerStatus.text =  playerStatusValue;
        // Sets the play button gradient to palette entries _6 and _5 of Gradients1 and reapplies
        // the theme; this needs a WELRERENGradient on playButton.
        WELREREN. WELRERENGradient gradient = playButton.GetComponent<WELREREN.WELRERENGradient>();
        gradient.m_Color1_In_Palette = new WELREREN.WELRERENColorInPalette( WELREREN.WELRERENColorType.Gradients1 , WELREREN.WELRERENIndexInPalette._6 );
        gradient.m_Color2_In_Palette = new WELREREN.WELRERENColorInPalette( WELREREN.WELRERENColorType.Gradients1 , WELREREN.WELRERENIndexInPalette._5 );
        gradient.OnThemedSetup();
    }

    /// <summary>
    /// Reads curScreen at click time, so it reports the screen recorded by the latest
    /// InitSearchPanel call.
    /// </summary>
    void SendSearchPanelClickTracking()
    {
        Track.TrackCounter("dialog", "", "", "search_results", "play", curScreen, "", "", "");
    }
}
