/*
 * Fills one page of the recycled best-match scroll from BestMatchScroll.BestMatchList, choosing by
 * index between a contact page, a mini-game page and a player stats page. All three initialize
 * hooks call LoadData, and each show method turns on its own panel and turns the others off. A
 * player page that already shows the same refId is not refilled. The player page compares the
 * user's and the player's win/loss and average scores and starts a game on play, while the contact
 * and mini-game pages lead to the contact book, a permission request or Word Strike screens.
 * Several actions close the whole scroll through Hide, and the static eventIndex and indexToShow
 * are shared by every element.
 */
using WELREREN;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BestMatchRecyclerElement : RecyclerElement
{
    [Header("Data")]
    public int currentIndex;
    public string playername;
    /// <summary>
    /// RefId of the filled player page; LoadData compares it to skip refilling and sets it to null
    /// when no profile is found.
    /// </summary>
    public string rid;
    public string fbId;

    [Header("Referejnces")]
    public GameObject cardPanel;
    public Image userImage;
    public Image playerImage;
    public TMP_Text userNameLetter;
    public TMP_Text playerNameLetter;
    public TMP_Text playerName;
    public QuestPanelProfileImage profile;
    public Image onlineIcon;
    public TMP_Text lastPlayed;
    public Button play;
    public Image responseTimeBadge;

    [Header("Contact Screen")]
    public GameObject contactScreen;
    public GameObject contactPermission;
    public Image contactPermissionUserImage;
    public TMP_Text contactPermissionNameLetter;
    public Button contactPermissionButton;
    public Image contactImage;
    public TMP_Text contactNameLetter;
    public TMP_Text contactName;
    public Button playWithContact;
    public Button viewContacts;

    [Header("Mini Games")]
    [SerializeField]
    private GameObject miniGamePanel;
    [SerializeField]
    private Button miniGameButton;


    [Header("Stats")]
    public Image playerStatImage;
    public TMP_Text playerStatNameLetter;
    public GameObject mutualFriendPanel;
    public Image mutualFriendImage;
    public TMP_Text mutualFriendNameLetter;
    public TMP_Text mutualFriendName;
    public GameObject winLossPanel;
    public TMP_Text wonCount, lossCount;
    public Slider winLossSlider;
    public TMP_Text userAvgWordScore, playerAvgWordScore, userAvgGameScore, playerAvgGameScore;

    /// <summary>
    /// Static and shared by all elements; -1 until a full profile is opened, then the index of the
    /// page it was opened from.
    /// </summary>
    public static int indexToShow = -1;
    private JSONObject bestMatchData;
    private Library.PlayerInfo playerInfo;
    private ProfileData playerProfileData;

    /// <summary>
    /// All three recycler hooks do the same work, so the page is right whichever one the controller
    /// calls, and the refId check in LoadData skips the refill for an unchanged player.
    /// </summary>
    public override void PreInitialize(int index)
    {
        currentIndex = index;
        LoadData(index);
    }

    public override void Initialize(int index)
    {
        currentIndex = index;
        LoadData(index);
    }

    public override void PostInitialize(int index)
    {
        currentIndex = index;
        LoadData(index);
    }

    /// <summary>
    /// Closes the scroll through the ScrollRecyclerController on the element's grandparent, so the
    /// element must stay exactly two levels below that controller.
    /// </summary>
    public void Hide()
    {
        (transform.parent.parent).GetComponent<ScrollRecyclerController>().Hide();
    }

    public void LoadData(int index)
    {
        // Same order as BestMatchPanel.init: the contact index first, then the live-event card
        // index, otherwise a player entry from the list.
        if (index == ContactManager.instance.contactIndex)
        {
            ShowContact();
        }
        else if (EventsDataManager.IsEventsUnlocked() && EventsDataManager.IsAnyEventLive() && 
            index == EventsDataManager.BestMatchCardIndex)
        {
            ShowMiniGameCard();
        }
        else
        {
            // Entries are JSON objects read by key: r for refId, n for name and fb for fbId.
            bestMatchData = BestMatchScroll.BestMatchList[index];
            // Player cards are refilled only when the refId changes or the card panel is hidden, so
            // the same player re-shown at a new index keeps its filled views.
            if (rid != bestMatchData.GetField("r").str || !cardPanel.activeSelf)
            {
                rid = bestMatchData.GetField("r").str;
                playername = BestMatchScroll.BestMatchList[index].GetField("n").str;
                fbId = BestMatchScroll.BestMatchList[index].GetField("fb").str;
                playerInfo = new Library.PlayerInfo(playername, fbId, rid);
                // No early profile hides the card and clears rid, so a later load for the same
                // player retries.
                playerProfileData = ProfileManager.GetProfileData(playerInfo.RefId);
                if (playerProfileData == null)
                {
                    rid = null;
                    cardPanel.SetActive(false);
                    return;
                }

                FillDataInElement();
            }
        }
    }
    /// <summary>
    /// The button handler is replaced on each call, so a recycled page keeps one listener.
    /// </summary>
    private void ShowMiniGameCard()
    {
        cardPanel.SetActive(false);
        contactScreen.gameObject.SetActive(false);
        contactPermission.gameObject.SetActive(false);
        miniGamePanel.SetActive(true);
        miniGameButton.onClick.RemoveAllListeners();
        miniGameButton.onClick.AddListener(() => MiniGameButtonClicked());

    }
    /// <summary>
    /// Static round-robin position in the live event list, shared by every element and kept between
    /// clicks.
    /// </summary>
    private static int eventIndex;
    void MiniGameButtonClicked()
    {

        List<int> liveEvents = EventsDataManager.GetLiveEvents();
        // The position advances only when the two view counts plus one make a multiple of 3, and
        // it wraps to 0 past the end. For example, counts of 1 and 1 give 3, moving index 0 to 1,
        // and with a single live event 1 is out of range and resets to 0.
        if ((MpGameList.MpGameListViewCount + CreateScreen.viewCount + 1) % 3 == 0)
        {
            eventIndex++;
        }
        if (eventIndex >= liveEvents.Count)
        {
            eventIndex = 0;
        }
        int eventId = liveEvents[eventIndex];
        // Only Word Strike events open a screen. After the manager is initialised, loaded event
        // data shows the leaderboard with sorted entries, event id, LIVE status and best_match as
        // the source; otherwise the intro screen opens.
        if (EventsDataManager.EventsMap[eventId].MiniGameId == (int)MiniGameType.WORD_STRIKE)
        {
            WordStrikeManager.Instance.InitialiseWsManager(eventId);
            if (EventsDataManager.EventDataMap.ContainsKey(eventId))
            {
                PSScreenManager.ShowScreen<WSLeaderboardScreen>(new object[] {EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(),
                        eventId, MiniGameStatus.LIVE, "best_match"});
            }
            else
            {
                if (EventsDataManager.EventsMap[eventId].MiniGameId == (int)MiniGameType.WORD_STRIKE)
                {
                    PSScreenManager.ShowScreen<WSGameIntroScreen>(eventId);
                }
            }
        }
    }

    /// <summary>
    /// Builds the player page from rid, fbId, playername and playerProfileData, which LoadData sets
    /// and null-checks before calling; any other caller must set them first.
    /// </summary>
    public void FillDataInElement()
    {
        cardPanel.SetActive(true);
        winLossPanel.SetActive(true);
        mutualFriendPanel.SetActive(false);
        contactScreen.gameObject.SetActive(false);
        contactPermission.gameObject.SetActive(false);
        miniGamePanel.SetActive(false);

        // Listeners are cleared here and the play handler is added only at the end, so a refilled
        // page has exactly one.
        play.onClick.RemoveAllListeners();


        // The player's picture goes into both the card and the stats section; the user's own
        // picture comes from UserWrapper and Game.Name.
        LoadImage.instance.LoadLocalImage(playerImage, playerNameLetter, rid, fbId, playername, "", null, true, (int)ImageData.ImageSize.XLARGE, gameObject);
        LoadImage.instance.LoadLocalImage(playerStatImage, playerStatNameLetter, rid, fbId, playername, "", null, true, (int)ImageData.ImageSize.XLARGE, gameObject);

        LoadImage.instance.LoadLocalImage(userImage, userNameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "", null, true, (int)ImageData.ImageSize.XLARGE, gameObject);

        playerName.text = Util.getFirstName(playername, true);

        // To load stats subscription status
        if (profile != null)
        {
            profile.CheckAndShowSubscriptionIcon(rid);
        }

        lastPlayed.gameObject.SetActive(true);

        // Online players show Online Now! and the dot. Multi-bot friends show lastBotOnlineTime,
        // and everyone else shows LastSync, both formatted by Util.GetTime.
        if (playerProfileData.isOnline())
        {
            lastPlayed.text = "Online Now!";
            onlineIcon.gameObject.SetActive(true);
        }
        else if (FriendsDataManager.CheckIfFriendMultiBot(rid))
        {
            lastPlayed.text = Util.GetTime(playerProfileData.lastBotOnlineTime);
            onlineIcon.gameObject.SetActive(false);
        }
        else
        {
            lastPlayed.text = Util.GetTime(playerProfileData.LastSync);
            onlineIcon.gameObject.SetActive(false);
        }

        // With a mutual friend, that panel replaces the win/loss panel and the last-played line;
        // its name and image are filled only when the friend's profile has a name.
        string mfRFID = FriendsDataManager.GetMutualFriend(rid);
        if (mfRFID != null)
        {
            mutualFriendPanel.SetActive(true);
            winLossPanel.SetActive(false);
            lastPlayed.gameObject.SetActive(false);
            ProfileData pvd = ProfileManager.GetProfileData(mfRFID, false);

            // pvd comes from the cache only and may be null.
            if (pvd != null && !string.IsNullOrEmpty(pvd.Name))
            {
                mutualFriendName.text = Util.getFirstName(pvd.Name, true);
                LoadImage.instance.LoadLocalImage(
                    mutualFriendImage,
                    mutualFriendNameLetter,
                    pvd.RefId,
                    pvd.FbId,
                    pvd.Name,
                    "",
                    null, true, (int)ImageData.ImageSize.NONE, null, 0, true);
            }
        }

        wonCount.text = playerProfileData.WinValue.ToString();
        lossCount.text = playerProfileData.LossValue.ToString();

        // Win and loss shares in whole percent: 3 wins and 1 loss give 75 and 25 and a slider of
        // 0.75, and 1 win with 2 losses gives 33 and 67 and 0.33. With no games both stay 0, and
        // that equal case puts the slider at 0.5.
        int p1 = 0;
        int p2 = 0;
        if (playerProfileData.WinValue + playerProfileData.LossValue > 0)
        {
            p1 = Mathf.RoundToInt((float)playerProfileData.WinValue / (float)(playerProfileData.WinValue + playerProfileData.LossValue) * 100);
            p2 = Mathf.RoundToInt((float)playerProfileData.LossValue / (float)(playerProfileData.WinValue + playerProfileData.LossValue) * 100);
        }

        if (p1 == p2)
        {
            winLossSlider.value = 0.5f;
        }
        else
        {
            winLossSlider.value = ((float)p1 / 100);
        }


        // The user's averages come from Game, the player's from the profile.
        userAvgGameScore.text = Game.GetAverageGameScore().ToString();
        playerAvgGameScore.text = playerProfileData.AvgGameScore.ToString();
        userAvgWordScore.text = Game.GetAverageWordScore().ToString();
        playerAvgWordScore.text = playerProfileData.AvgWordScore.ToString();

        play.onClick.AddListener(PlayWithPlayer);
        CheckAndShowResponseTimeBadge();
    }

    /// <summary>
    /// Starts a game with the player at this page's index, then logs the play with screen game when
    /// Util.CurScreen is 2 and create for any other value.
    /// </summary>
    public void PlayWithPlayer()
    {
        UIController.instance.PlayWithBestMatch(playerInfo, currentIndex);
        string current_screen = "create";
        if (Util.CurScreen == 2)
        {
            current_screen = "game";
        }
        Track.TrackCounter("dialog", currentIndex.ToString(), currentIndex.ToString(), "bm_scroll_view", "play", current_screen, rid, "", "");
    }

    /// <summary>
    /// Hides every page, then shows one. With permission and no priority contact, the permission
    /// page gets a VIEW CONTACTS button that opens the contact book. With a priority contact, the
    /// contact page gets play and view buttons. Without permission, the GET STARTED button asks for
    /// permission.
    /// </summary>
    public void ShowContact()
    {
        cardPanel.SetActive(false);
        contactScreen.gameObject.SetActive(false);
        contactPermission.gameObject.SetActive(false);
        miniGamePanel.SetActive(false);
        if (Util.CheckIfContactPermissionGranted())
        {
            if (ContactManager.instance.priorityContact == null)
            {
                contactPermission.gameObject.SetActive(true);
                LoadImage.instance.LoadUserPhotoDirectly(contactPermissionUserImage, contactPermissionNameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name);
                contactPermissionButton.onClick.RemoveAllListeners();
                contactPermissionButton.gameObject.transform.GetChild(0).GetComponent<TMP_Text>().text = "VIEW CONTACTS"; 
                contactPermissionButton.onClick.AddListener(ShowContactScreen);
            }
            else
            {
                contactScreen.gameObject.SetActive(true);
                contactName.text = ContactManager.instance.priorityContact.name;
                LoadImage.instance.LoadLocalContactImage(contactImage, contactNameLetter, "", ContactManager.instance.priorityContact.phoneNo, ContactManager.instance.priorityContact.name);

                playWithContact.onClick.RemoveAllListeners();
                viewContacts.onClick.RemoveAllListeners();
                playWithContact.onClick.AddListener(PlayWithContact);
                viewContacts.onClick.AddListener(ShowContactScreen);
            }
        }
        else
        {
            contactPermission.gameObject.SetActive(true);
            LoadImage.instance.LoadUserPhotoDirectly(contactPermissionUserImage, contactPermissionNameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name);
            contactPermissionButton.gameObject.transform.GetChild(0).GetComponent<TMP_Text>().text = "GET STARTED";
            contactPermissionButton.onClick.RemoveAllListeners();
            contactPermissionButton.onClick.AddListener(ShowContactsScreenRequestPermission);
        }
    }

    /// <summary>
    /// Tracking fires only on screens 2 and 4. The scroll closes and the contact book opens before
    /// the permission request, which runs 0.2 seconds later through Invoke by method name, so
    /// renaming RequestContactPermission silently stops it.
    /// </summary>
    public void ShowContactsScreenRequestPermission()
    {
        if (Util.CurScreen == 2)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts_permission", "game", "", "", "");
        if (Util.CurScreen == 4)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts_permission", "create", "", "", "");

        Hide();
        UIController.instance.ContactBookOptionClicked("");
        Invoke("RequestContactPermission", 0.2f);
    }
    void RequestContactPermission()
    {
        Util.RequestForContactPermission(21);
    }

    /// <summary>
    /// Unlike the permission path, this leaves the scroll open.
    /// </summary>
    public void ShowContactScreen()
    {
        if (Util.CurScreen == 2)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts", "game", "", "", "");
        if (Util.CurScreen == 4)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts", "create", "", "", "");
        
        UIController.instance.ContactBookOptionClicked("");
        
    }

    /// <summary>
    /// Screen 4 counts as create with entry point create_screen, and any other screen as game with
    /// main. The scroll closes only after the game is requested; offline, the noInternet notice
    /// shows and the scroll stays open.
    /// </summary>
    public void PlayWithContact()
    {
        if (UIController.instance.CheckForInternet())
        {
            string current_screen = "game";
            string entry_point = "main";
            if (Util.CurScreen == 4)
            {
                current_screen = "create";
                entry_point = "create_screen";
            }
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts", current_screen, "", "", "");

            UIController.instance.CreateNewGameWithContact(ContactManager.instance.priorityContact,
                                                            "best_match",
                                                            entry_point,
                                                            "contacts",
                                                            null);
            Hide();
        }
        else
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        }
    }

    /// <summary>
    /// The tap is tracked before any check. The method then stops without closing the scroll if the
    /// refId is not valid for a profile or has no cached profile. On screen 3 the game board is
    /// hidden and the current game is passed as the source.
    /// </summary>
    public void OnClickShowFullProfile()
    {
        Track.TrackCounter("dialog", "", "", "bm_scroll_view", "opp_profile", "", "", "", rid);
        if (!ProfileScreenV2.IsRefIdValidForProfile(rid))
            return;

        ProfileData pvd = ProfileManager.GetProfileData(rid, false);
        if (pvd == null)
        {
            return;
        }
        Hide();
        MultiPlayerGame sourceGame = null;
        if (Util.CurScreen == 3)
        {
            GameController.data.HideGameBoard();
            sourceGame = GameController.currentGame;
        }
        indexToShow = currentIndex;
        UIController.instance.ShowOpponentProfile(pvd, sourceGame, ProfileScreenV2.BottomButtonState.PLAY, false, "best_match");
    }

    /// <summary>
    /// Uses the response-time points of the profile loaded in LoadData.
    /// </summary>
    private void CheckAndShowResponseTimeBadge()
    {
        ResponseTimeTraining.CheckAndShowResponseTimeBadge(rid, playerProfileData.TotalResponseTimePoints, responseTimeBadge, false);
    }

}
