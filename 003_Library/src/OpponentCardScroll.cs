/*
 * Drives a recycling scroll list of best-match opponent cards, built on the SRIA adapter base with
 * BestMatchScrollParams and CardHolder views. Start initialises the adapter, builds one model per
 * JSON entry in BestMatchScroll.BestMatchList through OnItemCountChangeRequested, and scrolls to
 * bestMatchIndex; ScrollToIndex repeats that rebuild for a new index. UpdateViewsHolder fills each
 * card as it is shown or recycled. When the ContactsSurfacing experiment is 1, the slot at
 * ContactManager.contactIndex can become a contact suggestion or a permission prompt; other slots
 * show the opponent's status, mutual friend or win/loss ratio, scores and photos. Card buttons
 * lead to PlayClicked, PlayWithContact or the contacts screen, and each of these logs a Track
 * counter.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Library;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class OpponentCardScroll : SRIA<BestMatchScrollParams, CardHolder>
{
    public static OpponentCardScroll instance;
    /// <summary>
    /// Static, so it is shared across instances. It becomes true once base.Start has prepared the
    /// adapter.
    /// </summary>
    public static bool adapterInitialised = false;
    /// <summary>
    /// The item that Start and ScrollToIndex scroll to; PlayClicked also logs it alongside the
    /// tapped index.
    /// </summary>
    public static int bestMatchIndex = 0;
    Dictionary<int, string> refIdSet;

    /// <summary>
    /// Only registers the singleton.
    /// </summary>
    protected override void Awake()
    {
        instance = this;
    }
    protected override void Start()
    {
        // Calling this initializes internal data and prepares the adapter to handle item count changes
        base.Start();
        adapterInitialised = true;
        // Retrieve the models from your data source

        OnItemCountChangeRequested(BestMatchScroll.BestMatchList.Count, BestMatchScroll.BestMatchList);
        // In SRIA, the two 0.5 arguments place the middle of the item at the middle of the
        // viewport, which centres the chosen card.
        ScrollTo(bestMatchIndex, 0.5f, 0.5f);
    }

    protected override CardHolder CreateViewsHolder(int itemIndex)
    {
        // Override with your custom ViewsHolder type instantiation
        var instance = new CardHolder();

        // Every holder is built from the same itemPrefab in the params, whatever the item index.
        instance.Init(_Params.itemPrefab, itemIndex, true, true);

        return instance;
    }

    /// <summary>
    /// The counter is logged only when CurScreen is 2 (game) or 4 (create); any other screen logs
    /// nothing. The permission request is scheduled 0.2 seconds after the contact book opens.
    /// Invoke finds the method by its name string, so renaming RequestContactPermission breaks the
    /// call.
    /// </summary>
    public void ShowContactsScreenRequestPermission()
    {
        if (Util.CurScreen == 2)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts_permission", "game");
        if (Util.CurScreen == 4)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts_permission", "create");
        BestMatchCarousel.instance.Hide();
        UIController.instance.ContactBookOptionClicked();
        Invoke("RequestContactPermission", 0.2f);
    }

    void RequestContactPermission()
    {
        Util.RequestForContactPermission(21);
    }

    public void ShowContactScreen()
    {
        if (Util.CurScreen == 2)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts", "game");
        if (Util.CurScreen == 4)
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts", "create");
        BestMatchCarousel.instance.Hide();
        UIController.instance.ContactBookOptionClicked();
    }

    /// <summary>
    /// Unlike ShowContactScreen, this logs for every screen: 4 maps to create and create_screen,
    /// and anything else maps to game and main. Without internet it only shows a notice, and the
    /// carousel stays open.
    /// </summary>
    public void PlayWithContact()
    {
        // Check if there's an internet connection
        if (UIController.instance.CheckForInternet(false))
        {
            string screenName = "game";
            string sectionName = "main";
            if (Util.CurScreen == 4)
            {
                screenName = "create";
                sectionName = "create_screen";
            }

            Track.TrackCounter("dialog", "", "", "bm_scroll_view", "contacts", screenName);

            UIController.instance.CreateNewGameWithContact(ContactManager.instance.priorityContact, "best_match", sectionName, "contacts");

            BestMatchCarousel.instance.Hide();
        }
        else
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
    }

    /// <summary>
    /// Both contact overlays are hidden first, because a recycled holder may still show them from
    /// its previous item. The slot at contactIndex with ContactsSurfacing 1 is handled by two early
    /// returns: one when contact permission is granted (suggested contact, or View Contacts if
    /// there is no priority contact) and one when it is not (Get Started, which requests
    /// permission). Every other case falls through to the opponent card.
    /// </summary>
    protected override void UpdateViewsHolder(CardHolder newOrRecycled)
    {
        newOrRecycled.contactScreen.gameObject.SetActive(false);
        newOrRecycled.contactPermission.gameObject.SetActive(false);
        var root = newOrRecycled.root;
        if (Util.CheckIfContactPermissionGranted() && Experiments.ContactsSurfacing == 1)
        {
            if (newOrRecycled.ItemIndex == ContactManager.instance.contactIndex)
            {
                root.GetComponent<BMProfileCard>().init("cna", newOrRecycled.ItemIndex);
                if (ContactManager.instance.priorityContact == null)
                {
                    // no contact has been suggested / permanently skipped
                    newOrRecycled.contactPermission.gameObject.SetActive(true);

                    LoadImage.instance.LoadUserPhotoDirectly(newOrRecycled.contactPermissionUserImage, newOrRecycled.contactPermissionTextImage, User.RefId, User.FbId, Game.Name);

                    // Listeners are removed before new ones are added, because recycled holders
                    // keep the listeners from their previous item. Without this, one tap would
                    // fire several handlers.
                    newOrRecycled.contactPermissionButton.onClick.RemoveAllListeners();
                    newOrRecycled.contactPermissionButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = "View Contacts";
                    newOrRecycled.contactPermissionButton.onClick.AddListener(ShowContactScreen);
                    return;
                }

                newOrRecycled.contactScreen.gameObject.SetActive(true);

                newOrRecycled.contactName.text = ContactManager.instance.priorityContact.name;
                LoadImage.instance.LoadLocalContactImage(newOrRecycled.contactImage, newOrRecycled.contactTextImage, "", ContactManager.instance.priorityContact.phoneNo, ContactManager.instance.priorityContact.name);

                newOrRecycled.playContactButton.onClick.RemoveAllListeners();
                newOrRecycled.viewContactPanelButton.onClick.RemoveAllListeners();
                newOrRecycled.playContactButton.onClick.AddListener(PlayWithContact);
                newOrRecycled.viewContactPanelButton.onClick.AddListener(ShowContactScreen);
                return;
            }
        }
        else if(newOrRecycled.ItemIndex == ContactManager.instance.contactIndex && Experiments.ContactsSurfacing == 1)
        {
            root.GetComponent<BMProfileCard>().init("cna", newOrRecycled.ItemIndex);

            newOrRecycled.contactPermission.gameObject.SetActive(true);

            LoadImage.instance.LoadUserPhotoDirectly(newOrRecycled.contactPermissionUserImage, newOrRecycled.contactPermissionTextImage, User.RefId, User.FbId, Game.Name);

            newOrRecycled.contactPermissionButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = "Get Started";

            newOrRecycled.contactPermissionButton.onClick.RemoveAllListeners();
            newOrRecycled.contactPermissionButton.onClick.AddListener(ShowContactsScreenRequestPermission);
            return;
        }


        // ItemIndex indexes _Params.Data, which OnItemCountChangeRequested fills in the same order
        // as BestMatchList.
        var bestMatchObj = _Params.Data[newOrRecycled.ItemIndex];
        root.GetComponent<BMProfileCard>().init(bestMatchObj.oppRefId, newOrRecycled.ItemIndex);
        
        newOrRecycled.oppName.text = bestMatchObj.oppName;

        var matchScores = bestMatchObj.oppProfileData;
        // Online players show "Online Now!". Otherwise bots of type multi_bot use
        // lastBotOnlineTime and everyone else uses LastSync, with the online icon hidden in both
        // cases.
        if (matchScores.isOnline())
        {
            newOrRecycled.onlineStatus.text = "Online Now!";
            newOrRecycled.onlineIcon.SetActive(true);
        }
        else if (Friends.typeOfFriend(bestMatchObj.oppRefId) == "multi_bot")
        {
            newOrRecycled.onlineStatus.text = Util.GetTime(matchScores.lastBotOnlineTime);
            newOrRecycled.onlineIcon.SetActive(false);
        }
        else
        {
            newOrRecycled.onlineStatus.text = Util.GetTime(matchScores.LastSync);
            newOrRecycled.onlineIcon.SetActive(false);
        }

        // The mutual-friend panel replaces win/loss only when the opponent is in mutualFriendSet,
        // GetMutualFriend returns a friend, and that friend's profile has a name. If either lookup
        // comes up short, showWinLoss is true again and the block below switches the panels back.
        bool showWinLoss = true;
        if (Friends.mutualFriendSet.Contains(bestMatchObj.oppRefId))
        {
            newOrRecycled.mutualFriendPanel.SetActive(true);
            newOrRecycled.winLossPanel.SetActive(false);

            var mFriend = Friends.GetMutualFriend(bestMatchObj.oppRefId);
            if (mFriend != null)
            {
                showWinLoss = false;
                var pdata = ProfileManager.GetProfileData(mFriend.MutualRefId) ?? new ProfileData(mFriend.MutualRefId);
                if (string.IsNullOrEmpty(pdata.Name))
                {
                    showWinLoss = true;
                }
                else
                {
                    newOrRecycled.mutualFriendName.text = pdata.Name;
                    LoadImage.instance.LoadLocalImage(newOrRecycled.mutualFriendImage, newOrRecycled.mutualFriendNameLetter, pdata.RefId, pdata.FbId, pdata.Name, "");
                }
            }
        }
        if (showWinLoss)
        {
            newOrRecycled.mutualFriendPanel.SetActive(false);
            newOrRecycled.winLossPanel.SetActive(true);

            int w = matchScores.WinValue;
            int l = matchScores.LossValue;

            newOrRecycled.oppWinCount.text = w.ToString();
            newOrRecycled.oppLossCount.text = l.ToString();

            // Example: 3 wins and 1 loss give RoundToInt(3 / 4f * 100) = 75, shown as 75% and 25%
            // with the slider at 0.75. With no games played, the card shows 50/50. The float cast
            // avoids integer division, which would give 0 here.
            int percentage;
            if (w + l > 0)
                percentage = Mathf.RoundToInt((w / ((float)w + l)) * 100);
            else
                percentage = 50;

            newOrRecycled.oppWinPercentage.text = percentage.ToString() + "%";
            newOrRecycled.oppLossPercentage.text = (100 - percentage).ToString() + "%";
            float fC = ((float)percentage) / 100;
            newOrRecycled.winLossSlider.value = fC;
        }
        


        // Showing oppScores
        newOrRecycled.oppAvgGameScore.text = matchScores.AvgGameScore.ToString();
        newOrRecycled.oppAvgWordScore.text = matchScores.AvgWordScore.ToString();

        // Showing UserScores
        newOrRecycled.userAvgGameScore.text = Game.GetAverageGameScore().ToString();
        newOrRecycled.userAvgWordScore.text = Game.GetAverageWordScore().ToString();

        LoadImage.instance.LoadLocalImage(newOrRecycled.oppImageBig, newOrRecycled.oppNameLetterBig, bestMatchObj.oppRefId, bestMatchObj.oppFbId, bestMatchObj.oppName, "", null, true, 4, newOrRecycled.root.gameObject);
        LoadImage.instance.LoadLocalImage(newOrRecycled.oppImageSmall, newOrRecycled.oppNameLetterSmall, bestMatchObj.oppRefId, bestMatchObj.oppFbId, bestMatchObj.oppName, "", null, true, 4, newOrRecycled.root.gameObject);
        LoadImage.instance.LoadLocalImage(newOrRecycled.userImageSmall, newOrRecycled.userNameLetter, User.RefId, User.FbId, Game.Name, "", null, true, 4, newOrRecycled.root.gameObject);

        // Setting PlayerInfo to PlayButton
        var fObj = new PlayerInfo(bestMatchObj.oppName, bestMatchObj.oppFbId, bestMatchObj.oppRefId);

        // The lambda reads newOrRecycled.ItemIndex at click time, so it uses the holder's current
        // index, while fObj is fixed to this update's opponent.
        newOrRecycled.playButton.onClick.RemoveAllListeners();
        newOrRecycled.playButton.onClick.AddListener(() => PlayClicked(fObj, newOrRecycled.ItemIndex));
    }

    /// <summary>
    /// The screen is logged as game only when CurScreen is 2, and as create otherwise. itemIndex is
    /// -1 when a caller omits it.
    /// </summary>
    public void PlayClicked(PlayerInfo bObj, int itemIndex = -1)
    {
        UIController.instance.HideKeyboard();
        string screenName = "create";
        if (Util.CurScreen == 2)
        {
            screenName = "game";
        }
        Track.TrackCounter("dialog", bestMatchIndex.ToString(), itemIndex.ToString(), "bm_scroll_view", "play", screenName, bObj.refId);
        UIController.instance.PlayWithBestMatch(bObj, itemIndex);
    }

    /// <summary>
    /// This is called initially, after Start(), and when data changes
    /// </summary>
    public void OnItemCountChangeRequested(int newCount, List<JSONObject> bestMatchList)
    {
        // Rebuilds the whole model list, then resets the adapter to newCount. newCount must not
        // exceed bestMatchList.Count, or the indexing throws.
        _Params.Data.Clear();

        int itemRefId;

        JSONObject l = null;
        for (int i = 0; i < newCount; ++i)
        {
            l = bestMatchList[i];
            itemRefId = i;
            _Params.Data.Add(CreateNewModel(itemRefId, l));
        }
        ResetItems(newCount, false, false);
    }

    public void ScrollToIndex(int index)
    {
        // Stores the index first, so later scrolls and PlayClicked logging use the new position.
        bestMatchIndex = index;
        OnItemCountChangeRequested(BestMatchScroll.BestMatchList.Count, BestMatchScroll.BestMatchList);
        ScrollTo(index, 0.5f, 0.5f);
    }

    /// <summary>
    /// Reads the string values of fields r, n and fb into the model's ref id, name and Facebook id.
    /// </summary>
    OpponentCardModel CreateNewModel(int itemIndex, JSONObject jObj)
    {
        var model = new OpponentCardModel();
        model.oppRefId = jObj.GetField("r").str;
        model.oppName = jObj.GetField("n").str;
        model.oppFbId = jObj.GetField("fb").str;
        return model;
    }

    /// <summary>
    /// Does nothing when the list is empty. Otherwise it removes item 0 from both the model list
    /// and the adapter, whichever item is currently visible.
    /// </summary>
    public void OnRemoveItemRequested()
    {
        if (_Params.Data.Count == 0) return;

        int indexOfFirstVisibleItem = 0;

        _Params.Data.RemoveAt(indexOfFirstVisibleItem);
        RemoveItems(indexOfFirstVisibleItem, 1, false, false);
    }
}

/// <summary>
/// Holds the identity fields for one card. Profile data is looked up on demand rather than stored.
/// </summary>
public class OpponentCardModel
{
    public string oppRefId;
    public string oppFbId;
    public string oppName;
    /// <summary>
    /// Fetches the profile fresh on every read, falling back to a new ProfileData for oppRefId, so
    /// it never returns null. UpdateViewsHolder reads it once into matchScores.
    /// </summary>
    public ProfileData oppProfileData
    {
        get
        {
            ProfileData profileData = ProfileManager.GetProfileData(oppRefId) ?? new ProfileData(oppRefId);
            return profileData;
        }
    }
}
