/*
 * Shows a popup where the player claims coin tokens sent by friends, answers friends' help
 * requests and asks friends for help. Initialize builds three lists from the token store and the
 * friend lists, creates one item panel per entry, then sets up the coin progress section. Each
 * claim or help action raises a tokens-earned counter. When the counter reaches
 * Runtime.AskFriendsTokenCountTarget, a coin reward is paid and LastPowerupClaim starts a cooldown
 * of AskFriendsClaimCooldown hours, during which token panels are deactivated and a reset timer is
 * shown. A rewarded video can clear that cooldown. MakeSectionLists must run before SetupLayout,
 * because the Fill methods only read the lists it builds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using WELREREN;
using DG.Tweening;
using TMPro;
using System;

/// <summary>
/// The screen's lifecycle runs through the BaseScreen overrides. Initialize builds the content,
/// IntroAnimation slides the panel in and then animates the bar, and Hide restores Util.CurScreen
/// before handing over to base.Hide.
/// </summary>
public class MessageCenter : PopupScreen
{
    /// <summary>
    /// Each item panel is tagged with one of these values, which lets OnChildRemoved and
    /// ActivateOrDeactivatePanels pick the matching list and handler.
    /// </summary>
    public enum SectionType { ClaimSection, HelpSection, AskSection };
    /// <summary>
    /// Every Awake overwrites this field, so it refers to the most recently awoken message center.
    /// </summary>
    public static MessageCenter instance;
    /// <summary>
    /// Awake sets this to the screen's own GameObject, and Close destroys it.
    /// </summary>
    public GameObject screen;
    [Header("Component References")]
    public GameObject userItemPrefab;
    public GameObject helpItemPrefab;
    public GameObject askFriendItemPrefab;
    public Image toggleBG;
    public Image toggleActive;
    public Image toggleTick;
    public GameObject claimFTUE;
    /// <summary>
    /// This section and disabledProgressBarSection are always switched together as an opposite pair
    /// by EnableOrDisableProgressBarSection.
    /// </summary>
    public GameObject enabledProgressBarSection;
    public WELRERENGradient enabledSectionGradient;
    public GameObject disabledProgressBarSection;
    public RectTransform claimSection;
    public RectTransform claimSectionContent;
    public RectTransform helpSection;
    public RectTransform helpSectionContent;
    public RectTransform askFriendsSection;
    public RectTransform askFriendSectionContent;
    public RectTransform inviteSection;
    public RectTransform facebookSection;
    public RectTransform panel;
    public RectTransform powerupBadge;
    public GameObject powerupIcon;
    public GameObject coinStackIcon;
    public RectTransform effects;
    public GameObject coinCounterObj;
    public WELRERENText coinCounter;
    public WELRERENText title;
    public RectTransform claimAnimAnchor;
    /// <summary>
    /// SetupLayout rebinds the listeners of this button and of the select-all button each time it
    /// runs.
    /// </summary>
    public Button askSelectedFriends;
    public Button selectOrDeselectAllFriends;
    public Button inviteButton;
    public Button fbConnectButton;
    public Image backGroundOverlay;
    public Slider fillBar;
    public TMP_Text barPercentage;
    public GameObject noAskFriendSection;
    public GameObject sendHelpTopLine;
    public GameObject askFriendTopLine;
    public TMP_Text alliancePowerupCount;
    public TMP_Text maxAlliancePowerupCount;
    public TMP_Text disableAskFriendsInfo;
    public Color toggleBorderColor;
    public Color toggleBGColor;
    public Color toggleActiveColor1;
    public Color toggleActiveColor2;
    public Color colorEnabledProgressSection1, colorEnabledProgressSection2;
    public Color colorDisabledProgressSection1, colorDisabledProgressSection2;
    /// <summary>
    /// Shows the time left in the cooldown. Its Timer component is disabled by SetupProgressSection
    /// and is only re-enabled, with finalTime set, while the cooldown runs.
    /// </summary>
    public TMP_Text resetTimer;
    /// <summary>
    /// HideFTUEPanel destroys this object. A destroyed Unity object compares equal to null, which
    /// is why every use checks for null before reading activeSelf.
    /// </summary>
    public GameObject contextualFtuePanel;
    public GameObject progressBar;
    public Button resetButton;
    [Header("Element References")]
    public List<MessageCenterUserItem> claimTokenUserObjects = new List<MessageCenterUserItem>();
    public List<MessageCenterUserItem> helpTokenUserObjects = new List<MessageCenterUserItem>();
    public List<MessageCenterUserItem> friendsUserObjects = new List<MessageCenterUserItem>();
    /// <summary>
    /// Holds the ask panels that are currently selected. It is always a subset of
    /// friendsUserObjects and is emptied after each ask or select-all action.
    /// </summary>
    public List<MessageCenterUserItem> selectedFriends = new List<MessageCenterUserItem>();
    /// <summary>
    /// Only MakeSectionLists fills these token lists, and it appends without clearing them first.
    /// </summary>
    List<MessageCenterToken> claimTokensList = new List<MessageCenterToken>();
    List<MessageCenterToken> helpTokensList = new List<MessageCenterToken>();
    /// <summary>
    /// The ask list is kept in two parts. askFriendsMainList is the queue of eligible friends not
    /// yet shown. askFriendsListToShow is the batch last taken from the front of that queue.
    /// </summary>
    List<string> askFriendsListToShow = new List<string>();
    List<string> askFriendsMainList = new List<string>();
    /// <summary>
    /// Holds the caller screen id. It stays -1 unless Initialize receives an int, and Hide copies
    /// it into Util.CurScreen.
    /// </summary>
    int lastScreen = -1;
    /// <summary>Screen the message centre returns to: the game board, or the friends screen outside a game.</summary>
    public enum CallerScreen { Scrabble = 3, Home = 7 }
    public int LastScreen { get { return lastScreen; } set { lastScreen = value; } }

    /// <summary>
    /// MAX_TOKENS_TO_SHOW caps the claim and help tokens together, not each list on its own.
    /// </summary>
    const int MAX_TOKENS_TO_SHOW = 20;
    /// <summary>
    /// MAX_FRIENDS_TO_SHOW caps the first batch of ask panels. PlayCoinClaimAnimation also passes
    /// it to BurstAnimation.
    /// </summary>
    const int MAX_FRIENDS_TO_SHOW = 10;
    const string DISABLED_ALLIANCE_TEXT = "Your maximum limit of Word Reveal is reached \nUse and earn more!";
    const string DISABLED_COIN_TEXT = "Your maximum limit of coins is reached \nUse and earn more!";

    void Awake()
    {
        instance = this;
        screen = gameObject;
    }

    /// <summary>
    /// While a game is running, the game is paused and its camera switched off for as long as the
    /// popup is enabled; OnDisable undoes both.
    /// </summary>
    void OnEnable()
    {
        FriendsScreen.RaiseOnToggleMessagePanelNotif(false);
        if(GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
        // Asks the ad network for a rewarded video, which ResetButtonClicked later tries to show.
        AdNetwork.instance.CheckAndRequestRewardedVideo(3f);
        // Runs the reward check at once, so a counter that already reached the target pays out as
        // soon as the popup is enabled.
        CheckAndClaimPowerup();

    }
    /// <summary>
    /// Reverses what OnEnable did to the running game.
    /// </summary>
    void OnDisable()
    {
        if(GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    /// <summary>
    /// parameters[0] is an optional non-empty string naming the source, used only for tracking.
    /// parameters[1] is an optional int caller screen that Hide restores. The steps must run in
    /// order: the lists are built first, the panels next, then the progress section, and finally
    /// the panels are toggled, because CheckAndTogglePanels iterates the panels that SetupLayout
    /// created.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        string source = "";
        if (parameters.Length > 0 && parameters[0] is string && (!string.IsNullOrEmpty((parameters[0] as string))))
        {
            source = (parameters[0] as string);
        }
        if (parameters.Length > 1 && parameters[1] is int)
        {
            this.lastScreen = (int)parameters[1];
        }
        MakeSectionLists();
        SetupLayout();
        SetupProgressSection();
        CheckAndTogglePanels();
        // Counts the tokens and friends offered on this view. For example, 3 claim tokens, 1 help
        // token and 10 friends give "3-1-10".
        string meta = claimTokensList.Count.ToString() + "-" + helpTokensList.Count.ToString() + "-" + askFriendsListToShow.Count.ToString();
        Track.TrackCounter("dialog", "", "", "message_center", "view", source, meta, "", "");
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Hiding the FTUE panel first also marks it as seen, so the tutorial is not shown again on the
    /// next open.
    /// </summary>
    public override void Hide()
    {
        Track.TrackCounter("dialog", "", "", "message_center", "close", "", "", "", "");
        if (contextualFtuePanel != null && contextualFtuePanel.activeSelf)
        {
            HideFTUEPanel();
        }
        Util.CurScreen = lastScreen;
        base.Hide();
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The callback runs only after the slide-down tween completes.
        AnimationManager.Style.CloseSlideupPanel(panel.gameObject, backGroundOverlay).OnComplete(() =>
        {
            if (outroCallback != null) outroCallback();
        });
    }

    public override void IntroAnimation()
    {
        // The bar fill starts after the slide-in, so the fill animation plays on a panel that is
        // already visible.
        AnimationManager.Style.AnimateSlideupPanel(-100, panel.gameObject, backGroundOverlay, null, 0.25f).OnComplete(() => CheckAndFillBar());
    }

    /// <summary>
    /// Destroys the screen object directly, without going through Hide, so no close tracking is
    /// sent and Util.CurScreen is not restored.
    /// </summary>
    public void Close()
    {
        Destroy(screen);
    }

    /// <summary>
    /// The back action does nothing while the FTUE panel is showing.
    /// </summary>
    public void BackClicked()
    {
        if (contextualFtuePanel != null && contextualFtuePanel.activeSelf)
        {
        }
        else
        {
            CheckHide();
        }
    }

    private void ShowFTUEPanel()
    {
        // Positioning is done in a coroutine, because the help panels it anchors to are only laid
        // out by the end of the frame.
        StartCoroutine(AdjustFtue());
        Track.TrackCounter("dialog", "", "", "message_center_ftue", "view");
    }

    /// <summary>
    /// Turns back on the buttons and the scroll view. It also records "msgc" as seen, which stops
    /// MakeSectionLists from injecting the bot token again. Because the panel is destroyed rather
    /// than hidden, this runs at most once per screen.
    /// </summary>
    public void HideFTUEPanel()
    {
        askSelectedFriends.interactable = true;
        selectOrDeselectAllFriends.interactable = true;
        inviteButton.interactable = true;
        fbConnectButton.interactable = true;
        panel.GetComponent<ScrollRect>().enabled = true;
        Game.AddToFtueSeenList("msgc");
        Destroy(contextualFtuePanel);
        Track.TrackCounter("dialog", "", "", "message_center_ftue", "close");
    }

    public void HideFTUEPanelOnDrag()
    {
    }

    /// <summary>
    /// On the first visit the method fakes a help request from a random bot. The token id is -1 and
    /// the token is addressed to the current user. It then sets the earned counter one short of the
    /// target, so a single help action pays out. For example, with a target of 5 the counter is set
    /// to 4, and the first click brings it to 5 and triggers the claim.
    /// </summary>
    private void MakeSectionLists()
    {
        if (!Game.HasSeenFTUE("msgc"))
        {
            var botInfo = UIController.instance.GetRandomBotInfo();
            string botRefid = botInfo["refid"];
            MessageCenterToken botFtueToken = new MessageCenterToken(-1, botRefid, UserWrapper.SyncId, 0, false, Game.ServerTime);
            MessageCenterDataManager.AddToTokensList(botFtueToken, true);

            LocalNotification.ScheduleBotMsgCenterRequestRepeatingNotif(48);

            Game.MessageCenterTokensEarned = Runtime.AskFriendsTokenCountTarget - 1;
        }

        MessageCenterDataManager.UpdateTokensList();
        // The list is sorted with CompareToIncreasing before filtering, so the cap of 20 keeps the
        // first tokens in that order.
        List<MessageCenterToken> sortedTokensList = MessageCenterDataManager.MsgCenterTokensList;
        sortedTokensList.Sort(MessageCenterToken.CompareToIncreasing);
        int tokensCained = 0;
        HashSet<int> addedTokenIds = new HashSet<int>();
        // A token is kept only if it is unused, addressed to this user, from a sender that is not
        // blocked, and has a token id not seen before. Tokens of any other type are skipped and do
        // not count toward the cap.
        for (int i = 0; i < sortedTokensList.Count; i++)
        {
            if (tokensCained >= MAX_TOKENS_TO_SHOW)
                break;

            if (!sortedTokensList[i].Used &&
                sortedTokensList[i].ReceiverRefId == UserWrapper.SyncId &&
                !Game.BlockUserSurfacing(sortedTokensList[i].SenderRefId) &&
                !addedTokenIds.Contains(sortedTokensList[i].TokenId))
            {
                if (sortedTokensList[i].Type == (int)MessageCenterToken.TypeAndAction.ClaimToken)
                {
                    claimTokensList.Add(sortedTokensList[i]);
                    addedTokenIds.Add(sortedTokensList[i].TokenId);
                    tokensCained++;
                }
                else if (sortedTokensList[i].Type == (int)MessageCenterToken.TypeAndAction.ShowHelpToken)
                {
                    // The bot token with id -1 goes to the front of the list. AdjustFtue attaches
                    // the tutorial to helpTokenUserObjects[0], so it lands on the bot request.
                    if (sortedTokensList[i].TokenId == -1)
                    {
                        helpTokensList.Insert(0, sortedTokensList[i]);
                    }
                    else
                    {
                        helpTokensList.Add(sortedTokensList[i]);
                    }
                    addedTokenIds.Add(sortedTokensList[i].TokenId);
                    tokensCained++;
                }
            }
        }

        MessageCenterDataManager.UpdateAskedFriendsList();
        HashSet<string> alreadyAddedFriends = new HashSet<string>();
        // Facebook friends who play are added first and need a profile with a non-empty name. Game
        // friends follow and need only a profile. Every source skips friends already asked,
        // friends already added and blocked users.
        foreach (string refid in FriendsDataManager.fbPlayingFriends)
        {
            ProfileData pData = ProfileManager.GetProfileData(refid);
            if (pData != null && !MessageCenterDataManager.AskedFriendsList.ContainsKey(refid) && !alreadyAddedFriends.Contains(refid) && !Game.BlockUserSurfacing(refid) && !string.IsNullOrEmpty(pData.Name))
            {
                askFriendsMainList.Add(refid);
                alreadyAddedFriends.Add(refid);
            }
        }
        foreach (string refid in FriendsDataManager.gameFriends)
        {
            if (!MessageCenterDataManager.AskedFriendsList.ContainsKey(refid) && !alreadyAddedFriends.Contains(refid) && !Game.BlockUserSurfacing(refid))
            {
                var pd = ProfileManager.GetProfileData(refid);
                if (pd != null)
                {
                    askFriendsMainList.Add(pd.RefId);
                    alreadyAddedFriends.Add(refid);
                }
            }
        }

        string opponentRefId = "";
        // Bot opponents are also offered. Their refid must contain "%BOT%" but not equal it
        // exactly, and the game must have reached at least two turns.
        foreach (MultiPlayerGame mlGame in UIController.instance.mlGameList)
        {
            opponentRefId = mlGame.GetOpponentRefId(); 
            ProfileData pData = ProfileManager.GetProfileData(opponentRefId);
            if (pData != null && opponentRefId.Contains("%BOT%") && opponentRefId != "%BOT%" && mlGame.TurnCount >= 2)
            {
                if (!MessageCenterDataManager.AskedFriendsList.ContainsKey(opponentRefId) && !alreadyAddedFriends.Contains(opponentRefId) && !Game.BlockUserSurfacing(opponentRefId))
                {
                    askFriendsMainList.Add(pData.RefId);
                    alreadyAddedFriends.Add(opponentRefId);
                }
            }
        }

        // Friends are sorted by most recent sync. At most 10 move into the shown batch, and the
        // rest stay queued for refills. For example, 14 eligible friends give 10 shown and 4
        // queued.
        askFriendsMainList.Sort(ProfileData.SortByLastSyncDecreasing);
        int panelsToInstantiate = MAX_FRIENDS_TO_SHOW;
        if (askFriendsMainList.Count < MAX_FRIENDS_TO_SHOW)
        {
            panelsToInstantiate = askFriendsMainList.Count;
        }
        askFriendsListToShow = askFriendsMainList.GetRange(0, panelsToInstantiate);
        askFriendsMainList.RemoveRange(0, panelsToInstantiate);
    }

    /// <summary>
    /// Hides every section and clears the panel lists, then refills them. Removing the old
    /// listeners before adding new ones keeps repeat setups from stacking handlers. Each Fill call
    /// moves its section header to the end, so the sections stack as claim, help, then ask, with
    /// invite and Facebook pushed below.
    /// </summary>
    private void SetupLayout()
    {
        claimSection.gameObject.SetActive(false);
        noAskFriendSection.SetActive(false);
        helpSection.gameObject.SetActive(false);
        askFriendsSection.gameObject.SetActive(false);
        facebookSection.gameObject.SetActive(false);
        selectOrDeselectAllFriends.gameObject.SetActive(true);
        selectedFriends.Clear();
        claimTokenUserObjects.Clear();
        helpTokenUserObjects.Clear();
        friendsUserObjects.Clear();
        selectOrDeselectAllFriends.onClick.RemoveAllListeners();
        selectOrDeselectAllFriends.onClick.AddListener(() => SelectAllOrNone());
        askSelectedFriends.onClick.RemoveAllListeners();
        askSelectedFriends.onClick.AddListener(AskAllSelctedFriends);
        FillClaimTokensSection();
        FillHelpTokensSection();
        FillAskFriendsSection();
        inviteSection.SetAsLastSibling();
        facebookSection.SetAsLastSibling();
    }

    /// <summary>
    /// The count is checked while the item is still in its list, so a count of 1 means this is the
    /// last panel and its section collapses. The item is removed only after the click handler runs.
    /// The handler indexes the last entry of the list, which would fail if the list were already
    /// empty.
    /// </summary>
    public void OnChildRemoved(MessageCenterUserItem userItem)
    {
        if (userItem.type == SectionType.ClaimSection)
        {
            if (claimTokenUserObjects.Count <= 1)
            {
                RemoveClaimTokenSection();
            }
            ClaimTokenClicked(userItem);
            claimTokenUserObjects.Remove(userItem);
        }
        else if (userItem.type == SectionType.HelpSection)
        {
            if (helpTokenUserObjects.Count <= 1)
            {
                RemoveHelpTokenSection();
            }
            HelpTokenClicked(userItem);
            helpTokenUserObjects.Remove(userItem);
        }
    }

    /// <summary>
    /// Rebuilds the selection from each ask panel's toggled flag rather than tracking changes one
    /// by one.
    /// </summary>
    public void OnSelectOrDeselect()
    {
        selectedFriends.Clear();
        foreach (MessageCenterUserItem user in friendsUserObjects)
        {
            if (user.toggled)
            {
                selectedFriends.Add(user);
            }
        }
        UpdateSelectionState();
    }

    /// <summary>
    /// The ask button is enabled only when at least one friend is selected. The header tick shows
    /// only when every panel is selected. For example, 3 of 5 selected counts as partial, and the
    /// tick is hidden.
    /// </summary>
    public void UpdateSelectionState()
    {
        if (selectedFriends.Count == 0)
        {
            askSelectedFriends.interactable = false;
            ToggleDisabled();
        }
        else
        {
            askSelectedFriends.interactable = true;
            if (selectedFriends.Count == friendsUserObjects.Count)
            {
                ToggleEnabled();
            }
            else if (selectedFriends.Count < friendsUserObjects.Count)
            {
                PartiallyToggled();
            }
        }
    }

    /// <summary>
    /// The section shows one of three states, checked in this order: the coin cap, then the
    /// cooldown, then normal progress. The reward is floor(AlliancePowerupPrice / 3); for example,
    /// a price of 100 gives 33 coins. Because the cap is checked first, the disabled message
    /// replaces the timer even while a cooldown is running.
    /// </summary>
    public void SetupProgressSection()
    {
        var timer = resetTimer.gameObject.GetComponent<Timer>();
        timer.enabled = false;
        powerupBadge.GetComponent<RectTransform>().anchoredPosition = new Vector2(350, -46);

        float coinReward = Mathf.Floor(Runtime.AlliancePowerupPrice / 3f);
        enabledSectionGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._3);
        enabledSectionGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._4);
        powerupIcon.SetActive(false);
        coinStackIcon.SetActive(true); 
        coinStackIcon.transform.GetChild(0).GetComponent<WELRERENText>().text = "x " + coinReward;
        title.text = "COINS FROM FRIENDS";
        enabledSectionGradient.OnThemedSetup();

        // The reward is blocked when it would push the balance past 50000. For example, 49990
        // coins plus a 33-coin reward gives 50023, which disables the section.
        if (Economy.TotalCash + coinReward > 50000f)
        {
            disabledProgressBarSection.transform.GetChild(0).GetComponent<WELRERENText>().text = "COINS FROM FRIENDS";
            disabledProgressBarSection.transform.GetChild(1).GetComponent<WELRERENText>().text = DISABLED_COIN_TEXT;
            disabledProgressBarSection.transform.GetChild(2).GetChild(0).gameObject.SetActive(false);
            disabledProgressBarSection.transform.GetChild(2).GetChild(1).gameObject.SetActive(true);
            EnableOrDisableProgressBarSection(false);
        }
        else if (MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600) > Game.ServerTime)
        {
            alliancePowerupCount.text = "" + Game.PowerupAllianceCount;
            EnableOrDisableProgressBarSection(true);
            enabledSectionGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._9);
            enabledSectionGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._10);
            enabledSectionGradient.OnThemedSetup();
            progressBar.SetActive(false);
            resetTimer.gameObject.SetActive(true);
            resetButton.gameObject.SetActive(true);
            long timeDiff = MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600) - Game.ServerTime;
            resetTimer.text = "Reset in - " + GetTimeLeft(timeDiff);
            timer.forAlliance = true;
            timer.enabled = true;
            timer.finalTime = MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600);
            fillBar.value = 0f;
            // The badge is shifted right while the timer is showing, and moved back to x 350 at
            // the start of each call.
            powerupBadge.GetComponent<RectTransform>().anchoredPosition = new Vector2(400, -46);
        }
        else
        {
            progressBar.SetActive(true);
            resetTimer.gameObject.SetActive(false);
            resetButton.gameObject.SetActive(false);
            alliancePowerupCount.text = "" + Game.PowerupAllianceCount;
            EnableOrDisableProgressBarSection(true);
        }

        // Every call to this method starts the FTUE again, as long as "msgc" has not been recorded
        // as seen.
        if (!Game.HasSeenFTUE("msgc"))
        {
            ShowFTUEPanel();
        }
    }

    /// <summary>
    /// Token panels stay deactivated for the length of the cooldown, so nothing can be claimed or
    /// helped until it ends.
    /// </summary>
    private void CheckAndTogglePanels()
    {
        if (MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600) > Game.ServerTime)
        {
            ActivateOrDeactivatePanels(false);
        }
        else
        {
            ActivateOrDeactivatePanels(true);
        }
    }

    /// <summary>
    /// Returns the fill tween, or null when nothing was animated, so callers must check for null.
    /// During the cooldown the bar only animates when forceShow is set, which happens at the moment
    /// of a claim: it then fills to 1 and reads, for example, "5/5". Otherwise it fills to
    /// earned/target, so 3 of 5 gives 0.6 and "3/5", but only while the enabled section is active.
    /// </summary>
    public Tween CheckAndFillBar(bool forceShow = false)
    {
        Tween fillTween = null;
        if (MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600) > Game.ServerTime)
        {
            if (forceShow)
            {
                float fillPercent = 1;
                fillTween = fillBar.DOValue(fillPercent, 0.5f);
                barPercentage.text = Runtime.AskFriendsTokenCountTarget + "/" + Runtime.AskFriendsTokenCountTarget;
            }
        }
        else
        {
            if (enabledProgressBarSection.activeSelf)
            {
                float fillPercent = (float)Game.MessageCenterTokensEarned / (float)Runtime.AskFriendsTokenCountTarget;
                fillTween = fillBar.DOValue(fillPercent, 0.5f);
                barPercentage.text = Game.MessageCenterTokensEarned + "/" + Runtime.AskFriendsTokenCountTarget;
            }
        }

        return fillTween;
    }

    /// <summary>
    /// Converts seconds to a label, dropping the hours part when it is zero. For example, 5430
    /// seconds is 90 minutes and gives "1h:30min", while 1500 seconds gives "25min". Leftover
    /// seconds are truncated.
    /// </summary>
    private string GetTimeLeft(long timeDiff)
    {
        int minLeft = (int)timeDiff / 60;
        int hrLeft = minLeft / 60;
        int remMins = minLeft % 60;
        string timeLeft = "";
        if (hrLeft > 0)
        {
            timeLeft = hrLeft + "h:";
        }
        timeLeft += remMins + "min";
        return timeLeft;
    }

    /// <summary>
    /// When the list is empty, the whole block is hidden. Otherwise each panel is parented beside
    /// the header and moved to the end, so the panels follow the header in list order. Tokens whose
    /// sender has no profile get no panel. Only the panel at the final list index hides its
    /// divider.
    /// </summary>
    public void FillClaimTokensSection()
    {
        if (claimTokensList.Count == 0)
        {
            claimSection.parent.gameObject.SetActive(false);
            claimSectionContent.gameObject.SetActive(false);
        }
        else
        {
            claimSectionContent.gameObject.SetActive(true);
            claimSection.parent.gameObject.SetActive(true);
            claimSection.SetAsLastSibling();
            for (int i = 0; i < claimTokensList.Count; i++)
            {
                ProfileData pd = ProfileManager.GetProfileData(claimTokensList[i].SenderRefId);
                if (pd == null)
                {
                    continue;
                }
                var instantiatedClaimPanel = Instantiate(userItemPrefab, claimSection.parent).GetComponent<MessageCenterUserItem>();
                instantiatedClaimPanel.actionText.color = Constants.COLOR_TEXT_WHITE;
                instantiatedClaimPanel.gameObject.SetActive(true);
                claimTokenUserObjects.Add(instantiatedClaimPanel);
                instantiatedClaimPanel.tokenData = claimTokensList[i];
                instantiatedClaimPanel.SetupLayout(SectionType.ClaimSection, pd);
                instantiatedClaimPanel.transform.SetAsLastSibling();
                if (i == claimTokensList.Count - 1)
                {
                    instantiatedClaimPanel.bottomLine.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Works the same way as the claim section, but uses the help prefab and the help lists.
    /// </summary>
    public void FillHelpTokensSection()
    {
        if (helpTokensList.Count == 0)
        {
            helpSectionContent.gameObject.SetActive(false);
            helpSection.parent.gameObject.SetActive(false);
        }
        else
        {
            helpSectionContent.gameObject.SetActive(true);
            helpSection.parent.gameObject.SetActive(true);
            helpSection.SetAsLastSibling();
            for (int i = 0; i < helpTokensList.Count; i++)
            {
                ProfileData pd = ProfileManager.GetProfileData(helpTokensList[i].SenderRefId);
                if (pd == null)
                {
                    continue;
                }
                var instantiatedHelpPanel = Instantiate(helpItemPrefab, helpSection.parent).GetComponent<MessageCenterUserItem>();
                instantiatedHelpPanel.actionText.color = Color.white;
                instantiatedHelpPanel.gameObject.SetActive(true);
                helpTokenUserObjects.Add(instantiatedHelpPanel);
                instantiatedHelpPanel.tokenData = helpTokensList[i];
                instantiatedHelpPanel.SetupLayout(SectionType.HelpSection, pd);
                instantiatedHelpPanel.transform.SetAsLastSibling();
                if (i == helpTokensList.Count - 1)
                {
                    instantiatedHelpPanel.bottomLine.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Every friend in the batch starts out selected. When the batch is empty, the message depends
    /// on whether any friend has been asked already.
    /// </summary>
    public void FillAskFriendsSection()
    {
        selectedFriends.Clear();
        askFriendsSection.gameObject.SetActive(true);
        askFriendsSection.SetAsLastSibling();
        if (askFriendsListToShow.Count == 0)
        {
            if (MessageCenterDataManager.AskedFriendsList.Count > 0)
            {
                disableAskFriendsInfo.text = "You have asked all your friends!\nPlease try again later!";
            }
            else
            {
                disableAskFriendsInfo.text = "Oh no! We can't find any of your friends \n Why don't you invite them along!";
            }
            DisableAskFriendSection();
        }
        else
        {
            MessageCenterUserItem userItem;
            for (int i = 0; i < askFriendsListToShow.Count; i++)
            {
                ProfileData pd = ProfileManager.GetProfileData(askFriendsListToShow[i]);
                if (pd == null)
                {
                    continue;
                }

                userItem = InstantiateAskFriendPanel(askFriendsListToShow[i], pd);
                selectedFriends.Add(userItem);
                if (i == askFriendsListToShow.Count - 1)
                {
                    userItem.bottomLine.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Registers the panel in friendsUserObjects, so that selection and the select-all action both
    /// see it. The GameObject is renamed to the friend's profile name.
    /// </summary>
    private MessageCenterUserItem InstantiateAskFriendPanel(string refid, ProfileData pd)
    {
        var instantiatedAskPanel = Instantiate(askFriendItemPrefab, askFriendsSection.parent).GetComponent<MessageCenterUserItem>();
        instantiatedAskPanel.gameObject.SetActive(true);
        friendsUserObjects.Add(instantiatedAskPanel);
        instantiatedAskPanel.refid = refid;
        instantiatedAskPanel.name = pd.Name;
        instantiatedAskPanel.SetupLayout(SectionType.AskSection, pd);
        instantiatedAskPanel.transform.SetAsLastSibling();
        return instantiatedAskPanel;
    }

    /// <summary>
    /// The header's preferred height tweens toward the negative of its current value over 0.3 s,
    /// after a 0.8 s delay, and the header is deactivated when the tween ends. The block and its
    /// content are hidden at once.
    /// </summary>
    public void RemoveClaimTokenSection()
    {
        LayoutElement layoutElement = claimSection.GetComponent<LayoutElement>();
        layoutElement.DOPreferredSize(new Vector2(claimSectionContent.sizeDelta.x, -layoutElement.preferredHeight), 0.3f).OnComplete(() =>
        {
            claimSection.gameObject.SetActive(false);
        }).SetDelay(0.8f);
        claimSection.parent.gameObject.SetActive(false);
        claimSectionContent.gameObject.SetActive(false);
    }

    public void RemoveHelpTokenSection()
    {
        LayoutElement layoutElement = helpSection.GetComponent<LayoutElement>();
        layoutElement.DOPreferredSize(new Vector2(helpSectionContent.sizeDelta.x, -layoutElement.preferredHeight), 0.3f).OnComplete(() =>
        {
            helpSection.gameObject.SetActive(false);
        }).SetDelay(0.8f);
        helpSection.parent.gameObject.SetActive(false);
        helpSectionContent.gameObject.SetActive(false);
    }

    /// <summary>
    /// The Facebook prompt appears only when the player is not logged in to Facebook.
    /// </summary>
    public void DisableAskFriendSection()
    {
        noAskFriendSection.SetActive(true);
        selectOrDeselectAllFriends.gameObject.SetActive(false);
        askFriendsSection.parent.gameObject.SetActive(false);
        if (!Util.IsFbLoggedIn())
        {
            facebookSection.gameObject.SetActive(true);
        }
    }

    public void EnableOrDisableProgressBarSection(bool enable)
    {
        enabledProgressBarSection.SetActive(enable);
        disabledProgressBarSection.SetActive(!enable);
    }

    /// <summary>
    /// Passes the activation state to each claim and help panel along with its section type; the
    /// ask panels are not affected.
    /// </summary>
    public void ActivateOrDeactivatePanels(bool activate)
    {
        for (int i = 0; i < helpTokenUserObjects.Count; i++)
        {
            helpTokenUserObjects[i].PanelState(SectionType.HelpSection, activate);
        }

        for (int i = 0; i < claimTokenUserObjects.Count; i++)
        {
            claimTokenUserObjects[i].PanelState(SectionType.ClaimSection, activate);
        }
    }

    /// <summary>
    /// If every friend is selected and forceSelectAll is false, the header tick is turned off. In
    /// every other case, including a forced call, it is turned on. Both branches leave
    /// selectedFriends empty. The toggled flag and SetupToggleState of each panel hold its visual
    /// state, and OnSelectOrDeselect rebuilds the selection from those flags.
    /// </summary>
    public void SelectAllOrNone(bool forceSelectAll = false)
    {
        if (contextualFtuePanel != null && contextualFtuePanel.activeSelf)
        {
            HideFTUEPanel();
        }
        SoundController.data.playTap();
        if (selectedFriends.Count == friendsUserObjects.Count && !forceSelectAll)
        {
            foreach (MessageCenterUserItem userItem in friendsUserObjects)
            {
                userItem.toggled = true;
                userItem.SetupToggleState();
            }
            ToggleDisabled();
            selectedFriends.Clear();
        }
        else
        {
            selectedFriends.Clear();
            foreach (MessageCenterUserItem userItem in friendsUserObjects)
            {
                userItem.toggled = false;
                userItem.SetupToggleState();
            }
            ToggleEnabled();
        }
    }

    public void PlayAskFriendAnimation()
    {
        // This is the same list object, not a copy, so clearing it afterwards also empties
        // selectedFriends.
        List<MessageCenterUserItem> selectedFriendsList = selectedFriends;
        foreach (MessageCenterUserItem userItem in selectedFriendsList)
        {
            userItem.OnAskedFriend();
        }
        selectedFriends.Clear();
    }

    /// <summary>
    /// Replaces the shown batch with up to the requested number of queued friends. For example,
    /// asking 3 friends with 2 still queued creates 2 new panels. New panels are set to unselected
    /// and are not added to selectedFriends. Invite and Facebook are moved back to the bottom
    /// afterwards.
    /// </summary>
    private void RefillAskFriendsSection(int panelsToInstantiate)
    {
        int instantiatePanelsCount = panelsToInstantiate;
        if (askFriendsMainList.Count < panelsToInstantiate)
        {
            instantiatePanelsCount = askFriendsMainList.Count;
        }
        askFriendsListToShow = askFriendsMainList.GetRange(0, instantiatePanelsCount);
        askFriendsMainList.RemoveRange(0, instantiatePanelsCount);

        MessageCenterUserItem userItem;
        for (int i = 0; i < askFriendsListToShow.Count; i++)
        {
            ProfileData pd = ProfileManager.GetProfileData(askFriendsListToShow[i]);
            if (pd == null)
            {
                continue;
            }

            userItem = InstantiateAskFriendPanel(askFriendsListToShow[i], pd);
            userItem.ToggleDisabled();
            if (i == askFriendsListToShow.Count - 1)
            {
                userItem.bottomLine.SetActive(false);
            }
        }

        inviteSection.SetAsLastSibling();
        facebookSection.SetAsLastSibling();
    }

    public void ClaimTokenClicked(MessageCenterUserItem userItem)
    {
        Track.TrackCounter("dialog", "", "", "message_center", "claim");
        // Before the claim is checked, the divider on the current last panel is hidden, because
        // the clicked panel may have been the one that hid it.
        claimTokenUserObjects[claimTokenUserObjects.Count - 1].bottomLine.SetActive(false);
        // A token expires 86400 seconds (24 hours) after it was created. An expired token shows a
        // notice and adds no progress.
        if (userItem.tokenData.Created + 86400L < Game.ServerTime)
        {
            UIController.instance.ShowInPlayNotif("", "Token expired");
        }
        else
        {
            MessageCenterDataManager.ClaimHelpFromFriend(userItem.tokenData);
            UpdateProgress();
        }
    }

    /// <summary>
    /// Behaves like ClaimTokenClicked, but helps the friend instead of claiming and also closes the
    /// FTUE, since the tutorial points at a help panel.
    /// </summary>
    public void HelpTokenClicked(MessageCenterUserItem userItem)
    {
        Track.TrackCounter("dialog", "", "", "message_center", "accept");
        if (contextualFtuePanel != null && contextualFtuePanel.activeSelf)
        {
            HideFTUEPanel();
        }
        helpTokenUserObjects[helpTokenUserObjects.Count - 1].bottomLine.SetActive(false);
        if (userItem.tokenData.Created + 86400L < Game.ServerTime)
        {
            UIController.instance.ShowInPlayNotif(null, "Token expired");
        }
        else
        {
            MessageCenterDataManager.HelpFriend(userItem.tokenData);
            UpdateProgress();
        }
    }

    /// <summary>
    /// Every successful claim or help adds one to the counter, and the method then checks at once
    /// whether the target has been reached.
    /// </summary>
    private void UpdateProgress()
    {
        Game.IncrementMsgCenterTokensEarned();
        CheckAndClaimPowerup();
    }

    /// <summary>
    /// When the target is reached, the target is subtracted so any extra progress carries over; for
    /// example, 7 earned with a target of 5 leaves 2. LastPowerupClaim is then stamped with the
    /// current time, which starts the cooldown, so CheckAndTogglePanels deactivates the panels. As
    /// long as the cooldown is longer than zero, the forced fill returns a tween whose completion
    /// starts the coin animation. With no claim, the section is rebuilt after the bar settles. No
    /// follow-up runs when no tween is returned.
    /// </summary>
    private void CheckAndClaimPowerup()
    {
        bool showClaimAnim = false;
        if (Game.MessageCenterTokensEarned >= Runtime.AskFriendsTokenCountTarget)
        {
            Game.MessageCenterTokensEarned = Game.MessageCenterTokensEarned - Runtime.AskFriendsTokenCountTarget;
            MessageCenterDataManager.LastPowerupClaim = Game.ServerTime;
            showClaimAnim = true;
        }
        CheckAndTogglePanels();
        var fillTween = CheckAndFillBar(showClaimAnim);
        if (fillTween != null)
        {
            fillTween.OnComplete(() =>
            {
                if (showClaimAnim)
                {
                    StartCoroutine(PlayCoinClaimAnimation());
                }
                else
                {
                    SetupProgressSection();
                }
            });
        }
    }

    /// <summary>
    /// Blocks input while a copy of the badge flies to the anchor and grows to 4x, then settles at
    /// 3.8x and lights up its glow and shine. After 1.5 s the copy shrinks and is destroyed. The
    /// coins are paid only after the first wait, and input is restored after the second.
    /// </summary>
    private IEnumerator PlayCoinClaimAnimation()
    {
        coinStackIcon.transform.GetChild(0).gameObject.SetActive(false);

        RectTransform powerupAnim = Instantiate(powerupBadge.gameObject, powerupBadge.parent.transform).GetComponent<RectTransform>();
        Util.EnableUserInputs(false);
        powerupAnim.GetChild(1).gameObject.SetActive(false);
        powerupAnim.DOMove(claimAnimAnchor.position, 0.25f);
        powerupAnim.DOScale(Vector3.one * 4, 0.25f).OnComplete(() =>
        {
            powerupAnim.DOScale(Vector3.one * 3.8f, 0.15f).OnComplete(() =>
            {
                powerupAnim.GetChild(0).gameObject.SetActive(true);
                powerupAnim.GetChild(2).GetComponent<Coffee.UIExtensions.UIShiny>().enabled = true;
            });
        });
        powerupAnim.DOScale(Vector3.zero, 0.25f).SetDelay(1.5f).OnComplete(() =>
        {
            powerupAnim.GetChild(0).gameObject.SetActive(false);
            powerupAnim.GetChild(2).GetComponent<Coffee.UIExtensions.UIShiny>().enabled = false;
            Destroy(powerupAnim.gameObject);
        });

        yield return new WaitForSeconds(1.5f);

        float reward = Mathf.Floor(Runtime.AlliancePowerupPrice / 3);
        coinCounterObj.SetActive(true);
        // The counter starts at the balance from before the reward is added. PlayScoreAnim then
        // counts from 0 up to the new total.
        coinCounter.text = Economy.TotalCash.ToString();
        
        Vector3 startPos = claimAnimAnchor.position;
        Vector2 endPos = coinCounterObj.GetComponent<CoinsCounterObj>().CoinPos;
        AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter, transform, startPos, endPos, MAX_FRIENDS_TO_SHOW, 0.5f, 3f, 0.4f, 0.5f, 0.25f, 1f);
        Economy.AddCash(Convert.ToInt32(reward));
        Track.TrackCounter("cash", "earn", "message_center", "", Economy.TotalCash.ToString(), reward.ToString());
        if (GameController.data != null)
        {
           GameController.data.UpdateCoins();
        }     
        StartCoroutine(PlayScoreAnim(coinCounter, Economy.TotalCash));
        yield return new WaitForSeconds(1.5f);
        coinCounterObj.SetActive(false);
        coinStackIcon.transform.GetChild(0).gameObject.SetActive(true);
        SetupProgressSection();
        CheckAndFillBar();
        Util.EnableUserInputs(true);
    }
    /// <summary>
    /// Counts the label up from 0 over 0.5 s, updating once per frame. For example, with a maximum
    /// of 1000 the label shows 500 at 0.25 s. The last assignment makes the label end on the exact
    /// value, since the loop stops before progress reaches 1.
    /// </summary>
    private IEnumerator PlayScoreAnim(WELRERENText textObj, int maxScore)
    {
        int start = 0;
        float duration = 0.5f;
        float timer = 0;
        while (timer < duration)
        {
            float progress = timer / duration;
            textObj.text = ((int)Mathf.Lerp(start, maxScore, progress)).ToString();
            yield return null;
            timer += Time.deltaTime;
        }
        textObj.text = maxScore.ToString();
    }

    /// <summary>
    /// Sends requests to the selected friends. The refill takes its count from selectedFriends
    /// before PlayAskFriendAnimation clears the list, so each friend asked is replaced by one
    /// queued friend. SelectAllOrNone(true) then resets the header. Tracking is sent even when
    /// there is no connection.
    /// </summary>
    public void AskAllSelctedFriends()
    {
        SoundController.data.playTap();

        Track.TrackCounter("dialog", "", "", "message_center", "ask");
        Track.TrackCounter("request", "", Game.MessageCenterTokensEarned.ToString(), "ask", askFriendsListToShow.Count.ToString(), selectedFriends.Count.ToString());

        if (contextualFtuePanel != null && contextualFtuePanel.activeSelf)
        {
            HideFTUEPanel();
        }

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            ToggleDisabled();
            askSelectedFriends.interactable = false;
            var refids = new List<string>();
            for (int i = 0; i < selectedFriends.Count; i++)
            {
                refids.Add(selectedFriends[i].refid);
            }
            MessageCenterDataManager.AskFriendsForHelp(refids);
            RefillAskFriendsSection(selectedFriends.Count);
            PlayAskFriendAnimation();
            SelectAllOrNone(true);
            Util.makeToast("Requests sent successfully!", "Requests sent successfully!".Length);
        }
    }

    /// <summary>
    /// Plays the same badge flight as PlayCoinClaimAnimation, but the glow sits on child 1. The
    /// section rebuild and the input restore run inside the shrink completion rather than in a
    /// coroutine.
    /// </summary>
    public void PlayAlliancePowerupClaimAnimation()
    {
        RectTransform powerupAnim = Instantiate(powerupBadge.gameObject, powerupBadge.parent.transform).GetComponent<RectTransform>();
        powerupAnim.GetChild(1).GetChild(0).gameObject.SetActive(false);
        powerupAnim.DOMove(claimAnimAnchor.position, 0.25f);
        Util.EnableUserInputs(false);
        powerupAnim.DOScale(Vector3.one * 4, 0.25f).OnComplete(() =>
        {
            powerupAnim.DOScale(Vector3.one * 3.8f, 0.15f).OnComplete(() =>
            {
                powerupAnim.GetChild(0).gameObject.SetActive(true);
                powerupAnim.GetChild(1).GetComponent<Coffee.UIExtensions.UIShiny>().enabled = true;
            });
        });
        powerupAnim.DOScale(Vector3.zero, 0.25f).SetDelay(1.5f).OnComplete(() =>
        {
            powerupAnim.GetChild(0).gameObject.SetActive(false);
            powerupAnim.GetChild(1).GetComponent<Coffee.UIExtensions.UIShiny>().enabled = false;

            SetupProgressSection();
            CheckAndFillBar();
            Util.EnableUserInputs(true);

            Destroy(powerupAnim.gameObject);
        });
    }

    /// <summary>
    /// The shared text is the localized invite text followed by the link stored under
    /// "CONSTANT_DYNAMIC_LINK" in PlayerPrefs.
    /// </summary>
    public void InviteClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "message_center", "invite");
        if (contextualFtuePanel != null && contextualFtuePanel.activeSelf)
        {
            HideFTUEPanel();
        }

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            string inviteText = Library.Strings.DYNAMIC_LINK_TEXT + " " + PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
            Util.OpenNativeShareDialog(inviteText, "message_center");
        }
    }

    /// <summary>
    /// The message center is hidden before the Facebook login starts.
    /// </summary>
    public void FacebookLoginClicked()
    {
        SoundController.data.playTap();

        if (contextualFtuePanel != null && contextualFtuePanel.activeSelf)
        {
            HideFTUEPanel();
        }

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            CheckHide();
            FaceBookInitializer.Instance.Login();
        }
    }

    /// <summary>
    /// Assigning null first removes any earlier subscribers, so only ResetAllianceTimer runs when
    /// the video succeeds. If no ad is ready, the subscription is dropped again and a warning is
    /// shown.
    /// </summary>
    public void ResetButtonClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "click", "alliance_timer");
            Track.TrackCounter("dialog", "", "", "message_center", "w2e");
            AdNetwork.rewardedVideoWatchSuccessful = null;
            AdNetwork.rewardedVideoWatchSuccessful += ResetAllianceTimer;
            bool isAdReady = AdNetwork.instance.CheckAndShowRewardedVideo();
            if (!isAdReady)
            {
                AdNetwork.rewardedVideoWatchSuccessful = null;
                UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
                Track.TrackCounter("dialog", "", "", "w2e", "failed", "alliance_timer");
                Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "alliance_timer");
            }
            else
            {
                Track.TrackCounter("dialog", "", "", "w2e", "success", "alliance_timer");
            }
        }
    }

    /// <summary>
    /// Unsubscribes itself, so a later video cannot grant the reset a second time. Setting
    /// LastPowerupClaim to 0 puts the cooldown end far in the past, which turns the panels back on
    /// and brings back the progress bar.
    /// </summary>
    void ResetAllianceTimer()
    {
        AdNetwork.rewardedVideoWatchSuccessful = null;
        MessageCenterDataManager.LastPowerupClaim = 0;
        ActivateOrDeactivatePanels(true);
        SetupProgressSection();
        CheckAndFillBar();
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "alliance_timer");
    }
    /// <summary>
    /// These three methods only show or hide the header tick. A partial selection and an empty
    /// selection look the same.
    /// </summary>
    public void ToggleEnabled()
    {
        toggleTick.gameObject.SetActive(true);
    }

    public void PartiallyToggled()
    {
        toggleTick.gameObject.SetActive(false);
    }

    public void ToggleDisabled()
    {
        toggleTick.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the end of the frame so the help panels exist and have their layout. It then
    /// attaches the tutorial above the first help panel, which is the bot request. At least one
    /// help panel must exist for this to work. The panel's action button pulses in an endless yoyo
    /// loop.
    /// </summary>
    IEnumerator AdjustFtue()
    {
        yield return new WaitForEndOfFrame();
        RectTransform helpObject = helpTokenUserObjects[0].gameObject.GetComponent<RectTransform>();
        contextualFtuePanel.transform.SetParent(helpObject.transform);
        contextualFtuePanel.transform.SetAsLastSibling();
        contextualFtuePanel.transform.localScale = Constants.VECTOR3_ONE;
        contextualFtuePanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 204);
        contextualFtuePanel.SetActive(true);

        helpObject.GetComponent<MessageCenterUserItem>().action.GetComponent<RectTransform>().DOScale(Vector2.one * 0.8f, 0.5f).OnComplete(() =>
        {
            helpObject.DOScale(Vector2.one, 0.5f);
        }).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Expired panels are collected first and removed in a second pass, so the list is not changed
    /// while it is being iterated. A section collapses when it has no panels left.
    /// </summary>
    public void RefreshTokenPanels()
    {
        List<MessageCenterUserItem> itemsToDelete = new List<MessageCenterUserItem>();
        for (int i = 0; i < helpTokenUserObjects.Count; i++)
        {
            if (helpTokenUserObjects[i].tokenData.IsExpired())
            {
                itemsToDelete.Add(helpTokenUserObjects[i]);
            }
        }

        foreach (MessageCenterUserItem item in itemsToDelete)
        {
            Destroy(item.gameObject);
            helpTokenUserObjects.Remove(item);
        }

        if (helpTokenUserObjects.Count == 0)
        {
            RemoveHelpTokenSection();
        }

        itemsToDelete.Clear();
        for (int i = 0; i < claimTokenUserObjects.Count; i++)
        {
            if (claimTokenUserObjects[i].tokenData.IsExpired())
            {
                itemsToDelete.Add(claimTokenUserObjects[i]);
            }
        }

        foreach (MessageCenterUserItem item in itemsToDelete)
        {
            Destroy(item.gameObject);
            claimTokenUserObjects.Remove(item);
        }

        if (claimTokenUserObjects.Count == 0)
        {
            RemoveClaimTokenSection();
        }
    }

	/// <summary>
	/// Unsubscribes the reset handler, so a video finishing after the screen is destroyed does not
	/// call into it.
	/// </summary>
	private void OnDestroy() {
		AdNetwork.rewardedVideoWatchSuccessful -= ResetAllianceTimer;
	}
}
