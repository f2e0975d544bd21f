/*
 * Drives one best-match card, showing either a contact prompt, a Word Strike event card or a
 * player summary with name, average word score, avatar, online dot and response-time badge.
 * Callers set Info and Index, then call init, which picks the mode by checking the contact index
 * first, then live events against the card index. Each mode clears button listeners before adding
 * its own, so a reused card never stacks handlers. Buttons open the best-match carousel at this
 * card's index, except on the friends screen, where play raises a profile-stats event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;
using WELREREN;
using UnityEngine.Events;

public class BestMatchPanel : MonoBehaviour
{
    [Space]
    [Header("BEST MATCH PANEL REFERENCES")]
    public TMP_Text title;
    public TMP_Text subText;
    public Image playerImage;
    public GameObject onlineImage;
    public TMP_Text nameLetter;
    public Button playButton;
    public GameObject contactIcon;
    public GameObject profileImageblock;

    /// <summary>
    /// Copied from info, or from a contact phone number, by init and the contact path; serialized
    /// so the values show in the inspector.
    /// </summary>
    [SerializeField] private string _fbId = "";
    [SerializeField] private string _refId = "";
    [SerializeField] private string _name = "";

    public Image responseTimeBadge;

    public Button panelButton;
    public GameObject wordStrikeAsset;
    public Button yellowPanelButton;
    [SerializeField]
    private int index;

    private BestMatchPanel bObj;
    /// <summary>
    /// Player shown in the default mode; init and checkAndShowOnline read it without a null check,
    /// so it must be set through Info first.
    /// </summary>
    private Library.PlayerInfo info;

    public int Index
    {
        get
        {
            return index;
        }

        set
        {
            index = value;
        }
    }

    public Library.PlayerInfo Info
    {
        get
        {
            return info;
        }

        set
        {
            info = value;
        }
    }

    /// <summary>
    /// Shows the online dot only when a profile exists and reports online; a missing profile counts
    /// as offline.
    /// </summary>
    public void checkAndShowOnline()
    {
        string toCheck = info.refId;
        ProfileData pvd = ProfileManager.GetProfileData(toCheck, false);
        if (pvd != null && pvd.isOnline())
        {
            onlineImage.SetActive(true);
        }
        else
        {
            onlineImage.SetActive(false);
        }
    }

    public void init(bool fromFriendsScreen = false)
    {
        responseTimeBadge.gameObject.SetActive(false);
        contactIcon.SetActive(false);
        profileImageblock.SetActive(true);
        // The contact card wins over the event card when both indexes match; from the friends
        // screen the contact check is skipped entirely.
        if (!fromFriendsScreen && index == ContactManager.instance.contactIndex)
        {
            ContactsSurfacing(fromFriendsScreen);
        }
        else if (EventsDataManager.IsEventsUnlocked() && EventsDataManager.IsAnyEventLive() && index == EventsDataManager.BestMatchCardIndex)
        {
            ShowMiniGameCard();
        }
        else
        {
            yellowPanelButton.gameObject.SetActive(false);
            panelButton.gameObject.SetActive(true);
            wordStrikeAsset.SetActive(false);
            bObj = this;

            _refId = info.refId;
            profileImageblock.GetComponent<QuestPanelProfileImage>().CheckAndShowSubscriptionIcon(_refId);
            // The title shows only the first name returned by Util.getFirstName.
            _name = Util.getFirstName(info.name, true);
            _fbId = info.fbId;
            title.text = _name;

            // Cleared first because init can run again on the same card.
            playButton.onClick.RemoveAllListeners();
            if (!fromFriendsScreen)
            {
                playButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
                panelButton.onClick.RemoveAllListeners();
                panelButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
            }
            else
            {
                // Here play opens profile stats, with a callback that starts a game with this
                // player passing -1 as the index instead of a carousel position.
                playButton.onClick.AddListener(() => FriendsScreen.RaiseOnShowProfileStatsEvent(_refId, _name, () => UIController.instance.PlayWithBestMatch(info, -1), FriendPanel.Type.None));
            }

            // The default sprite replaces the previous player's picture before LoadLocalImage is
            // asked for this one.
            playerImage.sprite = UIController.instance.defaultPlayerImage;

            ProfileData pvd = ProfileManager.GetProfileData(info.RefId, false);

            string type = FriendsDataManager.TypeOfFriend(info.RefId);
            // Both stay 0 when no cached profile exists.
            int avgWordScore = 0;
            int responseTime = 0;
            if (pvd != null)
            {
                avgWordScore = pvd.AvgWordScore;
                responseTime = pvd.TotalResponseTimePoints;
            }

            string temp = "";
            if (FriendsDataManager.CheckIfFriendMultiBot(info.RefId))
            {
                // Multi-bot friends take their average from Constants.GET_BOT_INFO: the part after
                // the first underscore of the refId is parsed, and values above 17 drop by one, so
                // a suffix of 20 looks up entry 19 while 17 stays 17. A non-numeric suffix leaves
                // botno at 0.
                int botno;
                int.TryParse(_refId.Split('_')[1], out botno);
                if(botno > 17)
                {
                    botno--;
                }
                Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(botno);
                temp = "Avg Word: " + botInfo["avgWordSc"];
            }
            else
            {
                temp = "Avg Word: ";
                // A zero average, which includes the no-profile case, is shown as a value from
                // PSUtil.getRandomIntInRange(4, 6) instead of 0.
                if (avgWordScore == 0)
                {
                    temp += PSUtil.getRandomIntInRange(4, 6);
                }
                else
                {
                    temp += avgWordScore;
                }
            }

            subText.text = temp;

            LoadImage.instance.LoadLocalImage(playerImage, nameLetter, _refId, _fbId, _name, "", null, true, (int)ImageData.ImageSize.SMALL, gameObject);

            checkAndShowOnline();

            // responseTime is the profile's TotalResponseTimePoints, or 0 when there is no
            // profile.
            ResponseTimeTraining.CheckAndShowResponseTimeBadge(_refId, responseTime, responseTimeBadge, false);
        }
    }

    /// <summary>
    /// Turns the card into a contacts entry. Without permission, or with permission but no priority
    /// contact, it hides the avatar block and shows the contact icon with a fixed title and
    /// subtitle. With a priority contact it shows that contact's name and picture, looked up by
    /// phone number. Play opens the carousel in every case except a priority contact on the friends
    /// screen, where play is left with no listener.
    /// </summary>
    public void ContactsSurfacing(bool fromFriendsScreen = false)
    {
        onlineImage.gameObject.SetActive(false);
        panelButton.onClick.RemoveAllListeners();
        wordStrikeAsset.SetActive(false);
        if (!fromFriendsScreen)
        {
            panelButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
        }

        if (Util.CheckIfContactPermissionGranted())
        {
            if (ContactManager.instance.priorityContact == null)
            {
                contactIcon.SetActive(true);
                profileImageblock.SetActive(false);
                playButton.onClick.RemoveAllListeners();
                title.text = "Contacts";
                // Child 0 of the title is hidden in both icon layouts and left untouched in the
                // priority-contact layout.
                title.transform.GetChild(0).gameObject.SetActive(false);
                subText.text = "Get Started";

                playButton.transform.GetChild(0).GetComponent<TMP_Text>().text = "PLAY";

                playButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
            }
            else
            {
                title.text = ContactManager.instance.priorityContact.name;
                playerImage.sprite = UIController.instance.defaultPlayerImage;

                // _fbId holds the phone number here, while _refId keeps whatever value it had
                // before.
                _fbId = ContactManager.instance.priorityContact.phoneNo;
                subText.text = "From Contacts";
                LoadImage.instance.LoadLocalContactImage(playerImage, nameLetter, _refId, _fbId, ContactManager.instance.priorityContact.name);

                playButton.onClick.RemoveAllListeners();
                if (!fromFriendsScreen)
                {
                    playButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
                }  
            }
        }
        else
        {
            contactIcon.SetActive(true);
            profileImageblock.SetActive(false);
            playButton.onClick.RemoveAllListeners();
            title.text = "Friend";
            title.transform.GetChild(0).gameObject.SetActive(false);
            subText.text = "From Contacts";

            playButton.gameObject.transform.GetChild(0).GetComponent<TMP_Text>().text = "PLAY";

            playButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
        }
    }

    /// <summary>
    /// Replaces the player layout with the Word Strike card: the yellow button stands in for
    /// panelButton, and the profile block and online dot are hidden. The logo sprite is loaded by
    /// name from the asset bundle before the asset is shown, and both buttons open the carousel at
    /// this index.
    /// </summary>
    public void ShowMiniGameCard()
    {
        yellowPanelButton.onClick.RemoveAllListeners();
        playButton.onClick.RemoveAllListeners();
        yellowPanelButton.gameObject.SetActive(true);
        panelButton.gameObject.SetActive(false);
        profileImageblock.SetActive(false);
        onlineImage.gameObject.SetActive(false);

        WELRERENImage asset = wordStrikeAsset.GetComponent<WELRERENImage>();
        asset.sprite = (Sprite)WarsAssetLoader.LoadAsset(asset.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "WordStrikeLogoSmall", "popupassetbundle");
        wordStrikeAsset.SetActive(true);
        title.text = "Word Strike";
        subText.text = "Event Started!";
        playButton.gameObject.transform.GetChild(0).GetComponent<TMP_Text>().text = "PLAY";
        yellowPanelButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
        playButton.onClick.AddListener(() => UIController.instance.OpenBestMatchCarousel(index));
    }

    /// <summary>
    /// Lighter setup for showing any contact: name, an avatar looked up by phone number, and a play
    /// button wired to the caller's action. It skips the mode checks and the other views that init
    /// sets.
    /// </summary>
    public void initContact(Contact contactToShow, UnityAction playFunction = null)
    {
        title.text = contactToShow.name;
        playerImage.sprite = UIController.instance.defaultPlayerImage;
        LoadImage.instance.LoadLocalContactImage(playerImage, nameLetter, "cna", contactToShow.phoneNo, contactToShow.name);
        playButton.onClick.RemoveAllListeners();
        playButton.onClick.AddListener(playFunction);
    }
}
