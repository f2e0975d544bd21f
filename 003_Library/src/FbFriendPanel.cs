/*
 * A MonoBehaviour row in the friends list that shows one player's name, picture and status line
 * and starts a game with that player when tapped. init fills the row and wires panelButton to one
 * of the CreateNewGame methods according to FriendPanel.Type; it also wires the row's own Button
 * unless the row came from a popup. reformPanel rewires an existing row for a new type. Most start
 * paths check connectivity first. Popup starts restore the main camera and canvas and create the
 * game at once, while list starts usually open a ProfileCard through ShowProfileStats, whose play
 * button runs the creation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class FbFriendPanel : MonoBehaviour
{
    public GameObject profileCard;
    public GameObject profileCardPanel;
    /// <summary>
    /// Used as the tracking group and as a CreateNewGameWithFbFriend argument only on popup starts.
    /// </summary>
    public string trackG;
    public Button panelButton;
    public TMP_Text playerName;
    public TMP_Text playerStatus;
    public Image playerImage;
    public TMP_Text nameLetter;
    public LoadImage loadUserData;
    public GameObject onlineImage;
    public GameObject partitionLine;
    public Button addFriend;
    /// <summary>
    /// Passed as the third Contact argument when a game starts from a contacts row.
    /// </summary>
    public const string CONTACT_FAVOURITE = "0";

    /// <summary>
    /// Set by init; ShowProfileStats and checkAndShowOnline use it to look up cached profile data.
    /// </summary>
    public string refId = "";

    private string pName = "";
    private string fbId = "";
    private string fbUrl = "";
    private string playerStatusValue = "";

    public IEnumerator coroutine;
    public FriendPanel.Type panelType;
    /// <summary>
    /// Rewires an existing row for a new type without reloading its name or picture. Suggested rows
    /// are stored as Active and get the same status logic. Both buttons then start a Facebook
    /// friend game with trackO set to online, whatever the type.
    /// </summary>
    public void reformPanel(FriendPanel.Type type, Library.PlayerInfo obj)
    {
        this.panelType = type;
        if (type == FriendPanel.Type.Online)
        {
            this.panelType = FriendPanel.Type.Online;
            this.playerStatus.text = "Online Now!";
            this.onlineImage.SetActive(true);
        }
        else if (type == FriendPanel.Type.Active || type == FriendPanel.Type.Suggested)
        {
            this.panelType = FriendPanel.Type.Active;
            // With no cached profile, the status falls back to Util.GetTime(0) and the online
            // marker is hidden.
            var profileData = ProfileManager.GetProfileData(obj.RefId);
            if (profileData != null)
            {
                if (profileData.isOnline())
                {
                    this.playerStatus.text = "Online Now!";
                    this.onlineImage.SetActive(true);
                }
                else
                {
                    onlineImage.SetActive(false);
                    playerStatus.text = Util.GetTime(profileData.LastSync);
                }
            }
            else
            {
                onlineImage.SetActive(false);
                playerStatus.text = Util.GetTime(0);
            }
        }
        else if (type == FriendPanel.Type.Mutual)
        {
            playerStatus.text = "Mutual Friend";
        }
        else if (type == FriendPanel.Type.Recommended)
        {
            playerStatus.text = "Recommended";
        }
        else if (type == FriendPanel.Type.ContactRecommended)
        {
            playerStatus.text = "From Contacts";
        }

        // Clearing listeners before adding one keeps a single handler per button when a row is
        // refreshed repeatedly.
        panelButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(() =>
        {
            CreateNewGameWithFacebookFriend(obj, false, "online", "friend_screen", type);
        });

        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            CreateNewGameWithFacebookFriend(obj, false, "online", "friend_screen", type);
        });

    }

    /// <summary>
    /// Fills the row and wires its click handlers. The name is trimmed to 16 characters. Online,
    /// bot, non-Facebook and contact types get fixed status text; all other types use the cached
    /// profile.
    /// </summary>
    public void init(Library.PlayerInfo obj, string trackF, FriendPanel.Type type, bool fromPopup = false)
    {
        pName = Util.GetTrimmedName(obj.Name, 16);
        refId = obj.RefId;
        fbId = obj.FbId;
        fbUrl = "";
        this.transform.localScale = new Vector3(1, 1, 1);
        this.transform.SetAsLastSibling();
        panelType = type;
        LoadImage.instance.LoadLocalImage(this.playerImage, this.nameLetter, refId, fbId, pName, fbUrl, null, true, 3, this.gameObject, 0, true);
        playerName.text = pName;
        if (type == FriendPanel.Type.Online || type == FriendPanel.Type.BotOnline)
        {
            playerStatusValue = "Online Now!";
        }
        else if (type == FriendPanel.Type.RecommendedNonFb)
        {
            playerStatusValue = "Invite them to Play!";
        }
        else if (type == FriendPanel.Type.BotPlayedToday)
        {
            playerStatusValue = "Played today!";
        }
        else if (type == FriendPanel.Type.ContactRecommended)
        {
            playerStatusValue = "From Contacts!";
        }
        else
        {
            var profileData = ProfileManager.GetProfileData(refId);
            if (profileData == null)
            {
                playerStatusValue = Util.GetTime(0);
            }
            else
            {
                // The last-sync time is set first and is replaced by Online Now! when the profile
                // reports online.
                playerStatusValue = Util.GetTime(profileData.LastSync);
                if (profileData.isOnline())
                {
                    playerStatusValue = "Online Now!";
                }
            }
        }
        playerStatus.text = playerStatusValue;
        panelButton.onClick.RemoveAllListeners();
        // The online marker is hidden here and shown again only when the computed status is Online
        // Now!, so it follows the status line.
        this.onlineImage.gameObject.SetActive(false);

        panelButton.onClick.RemoveAllListeners();
        if (playerStatusValue == "Online Now!")
        {
            this.onlineImage.gameObject.SetActive(true);
        }

        // For popup rows the row Button is left untouched and only panelButton reacts; list rows
        // send both buttons to the same handler.
        if (type == FriendPanel.Type.Recommended)
        {
            string track_o = "recommended";
            string track_f = "friend_screen";
            panelButton.onClick.AddListener(() => CreateNewGameWithRecommendedPlayer(obj, track_o, track_f, fromPopup));
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithRecommendedPlayer(obj, track_o, track_f, fromPopup));
            }
        }
        else if (type == FriendPanel.Type.RecommendedNonFb)
        {
            // Non-Facebook recommended players get only the panelButton handler; the row Button is
            // not rewired here.
            panelButton.onClick.AddListener(() => CreateNewGameWithNonFBPlayer(obj, fromPopup));
        }
        else if (type == FriendPanel.Type.BotOnline || type == FriendPanel.Type.BotPlayedToday)
        {
            // Bot rows are tracked as played_today by default; BotOnline rows are tracked as
            // online and also show the online marker.
            string trackO = "played_today";
            if (type == FriendPanel.Type.BotOnline)
            {
                this.onlineImage.gameObject.SetActive(true);
                trackO = "online";
            }
            panelButton.onClick.AddListener(() => CreateNewGameWithMultiBot(obj, trackO, "more_games", fromPopup));
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithMultiBot(obj, trackO, "more_games", fromPopup));
            }
        }
        else if (type == FriendPanel.Type.ContactRecommended)
        {
            // Contact rows rewire both buttons even when they come from a popup.
            panelButton.onClick.AddListener(() => CreateNewGameWithContact(obj));
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithContact(obj));
        }
        else if (type == FriendPanel.Type.Suggested)
        {
            // List starts always report friend_screen as the source screen, overriding the trackF
            // the caller passed.
            if (!fromPopup)
            {
                trackF = "friend_screen";
            }
            if (playerStatusValue == "Online Now!")
            {
                this.onlineImage.gameObject.SetActive(true);
            }
            // Suggested rows are the only ones in init that show the add-friend button.
            addFriend.gameObject.SetActive(true);
            // Listeners on addFriend are cleared first, so calling init again on the same panel
            // keeps a single AddFriend handler.
            addFriend.onClick.RemoveAllListeners();
            addFriend.onClick.AddListener(() => AddFriend(obj));
            panelButton.onClick.AddListener(() =>
            {
                CreateNewGameWithFacebookFriend(obj, fromPopup, "suggested", trackF, type);
            });
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() =>
                {
                    CreateNewGameWithFacebookFriend(obj, fromPopup, "suggested", trackF, type);
                });
            }
        }
        else
        {
            // Remaining types are tracked as active by default; Online rows are tracked as online
            // and Mutual rows as mutual.
            string track_o = "active";
            if (type == FriendPanel.Type.Online)
            {
                this.onlineImage.gameObject.SetActive(true);
                track_o = "online";
            }
            else if (type == FriendPanel.Type.Mutual)
            {
                track_o = "mutual";
            }
            else if (type == FriendPanel.Type.Suggested)
            {
                track_o = "suggested";
            }
            if (!fromPopup)
            {
                trackF = "friend_screen";
            }
            panelButton.onClick.AddListener(() =>
            {
                CreateNewGameWithFacebookFriend(obj, fromPopup, track_o, trackF, type);
            });
            if (!fromPopup)
            {
                GetComponent<Button>().onClick.RemoveAllListeners();
                GetComponent<Button>().onClick.AddListener(() =>
                {
                    CreateNewGameWithFacebookFriend(obj, fromPopup, track_o, trackF, type);
                });
            }
        }

    }

    /// <summary>
    /// Starts a game with an invitable non-Facebook player; the tap sound plays only after the
    /// connectivity check passes. Popup starts hide scrabblePrefab, turn the main camera and canvas
    /// back on and use random/more_games tracking, while list starts use recommended/friend_screen.
    /// Both log invited_game_starts to Firebase Analytics.
    /// </summary>
    public void CreateNewGameWithNonFBPlayer(Library.PlayerInfo obj, bool fromPopup)
    {
        UIController.instance.HideKeyboard();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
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

    /// <summary>
    /// For list starts the connectivity check runs inside the ProfileCard play callback, so the
    /// card can open offline and the check happens only when play is chosen. Popup starts check
    /// immediately and create the game without the card.
    /// </summary>
    public void CreateNewGameWithRecommendedPlayer(Library.PlayerInfo obj, string track_o = "", string track_f = "", bool fromPopup = false)
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "friends", "recommended", "", "", "", "", "");

        if (fromPopup)
        {
            if (!UIController.instance.CheckForInternet())
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
                return;
            }
            UIController.instance.CreateNewGame(obj, track_o, track_f);
            return;
        }

        // If ShowProfileStats finds no cached profile it returns without a card, so no game is
        // created on this path.
        ShowProfileStats(() =>
        {
            if (!UIController.instance.CheckForInternet())
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
                return;
            }
            UIController.instance.CreateNewGame(obj, track_o, track_f);
        });
    }

    /// <summary>
    /// Popup starts create the game immediately with trackG as the group. List starts go through
    /// the ProfileCard, passing the row's panel type and an empty group.
    /// </summary>
    public void CreateNewGameWithFacebookFriend(Library.PlayerInfo obj, bool fromPopup, string trackO = "", string trackF = "", FriendPanel.Type friendPanelType = FriendPanel.Type.None)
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
            Track.TrackCounter("dialog", "", "", trackF, "play", this.trackG, "", "", "");
            UIController.instance.CreateNewGameWithFbFriend(obj, trackO, trackF, this.trackG, true);
        }
        else
        {
            Track.TrackCounter("main", "footer", "friends", trackO, trackF, "", "", "", "");
            ShowProfileStats(() => UIController.instance.CreateNewGameWithFbFriend(obj, trackO, trackF, "", false), friendPanelType);
        }
    }

    /// <summary>
    /// The game is created only on popup starts; the multi_bot footer counter is sent in both
    /// cases.
    /// </summary>
    public void CreateNewGameWithMultiBot(Library.PlayerInfo obj, string track_o = "", string track_f = "", bool fromPopup = false)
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
            Track.TrackCounter("dialog", "", "", track_f, "play", "multi_bot", "", "", "");
            UIController.instance.CreateNewGame(obj, track_o, track_f);
        }
        Track.TrackCounter("main", "footer", "multi_bot", "", "", "", "", "", "");
    }


    /// <summary>
    /// Toggles the third child of the first child, which depends on the prefab's hierarchy order; a
    /// missing profile counts as offline.
    /// </summary>
    public void checkAndShowOnline()
    {
        var profileData = ProfileManager.GetProfileData(refId);
        if (profileData != null && profileData.isOnline())
        {
            this.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            this.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens a ProfileCard for refId with playFunction bound to its CREATE bottom button. With no
    /// cached profile nothing is shown and playFunction is never called.
    /// </summary>
    public void ShowProfileStats(UnityEngine.Events.UnityAction playFunction = null, FriendPanel.Type friendPanelType = FriendPanel.Type.None)
    {
        var profileData = ProfileManager.GetProfileData(refId);
        if (profileData == null)
        {
            return;
        }
        ProfileCard profileCard = PSScreenManager.ShowPopupImmediate<ProfileCard>(false);

        profileCard.Show(profileData, "friend_screen", 0, playFunction, pName, ProfileScreenV2.BottomButtonState.CREATE,friendPanelType);
    }

    /// <summary>
    /// Builds a Contact from the player's FbId and name and starts a contacts game; no connectivity
    /// check is made on this path.
    /// </summary>
    private void CreateNewGameWithContact(Library.PlayerInfo obj)
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        Contact c = new Contact(obj.FbId, obj.Name, CONTACT_FAVOURITE);
        UIController.instance.CreateNewGameWithContact(c, "recommended", "friend_screen", "contacts");
    }

    /// <summary>
    /// Fills the row from a phone contact. The default player sprite is set before
    /// LoadLocalContactImage is called, and panelButton gets playFunction as its only listener.
    /// </summary>
    public void initContact(Contact contactToShow, UnityEngine.Events.UnityAction playFunction = null)
    {
        this.playerName.text = contactToShow.name;
        this.playerImage.sprite = UIController.instance.defaultPlayerImage;
        LoadImage.instance.LoadLocalContactImage(this.playerImage, this.nameLetter, "cna", contactToShow.phoneNo, contactToShow.name);
        panelButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(playFunction);
    }

    /// <summary>
    /// Hiding the add-friend button after the request keeps this row from sending it twice; the
    /// notice uses the first name from Util.getFirstName.
    /// </summary>
    public void AddFriend(Library.PlayerInfo obj)
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Track.TrackCounter("main", "footer", "friends", "add_friend", "", "", "", "", "");
        FriendsDataManager.AddAsGameFriend(obj.RefId);
        addFriend.gameObject.SetActive(false);
        UIController.instance.ShowInPlayNotif(obj.RefId, Util.getFirstName(obj.Name, true) + " has been added as your friend");
        Track.TrackCounter("push", "receive", "in_game", "add_friend", "", "", "", "", "");
    }

    /// <summary>
    /// Both indicators are hidden first and turned back on only when the data calls for it, which
    /// clears leftover state from an earlier type.
    /// </summary>
    public void UpdateFriendAndOnlineStatus(Library.PlayerInfo obj, FriendPanel.Type type)
    {
        addFriend.gameObject.SetActive(false);
        onlineImage.gameObject.SetActive(false);
        var profileData = ProfileManager.GetProfileData(obj.RefId);
        if (profileData != null)
        {
            playerStatusValue = Util.GetTime(profileData.LastSync);
            if (profileData.isOnline())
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
        if (type == FriendPanel.Type.Suggested)
        {
            addFriend.gameObject.SetActive(true);
            addFriend.onClick.RemoveAllListeners();
            addFriend.onClick.AddListener(() => AddFriend(obj));
        }
    }
}
