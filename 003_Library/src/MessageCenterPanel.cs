/*
 * Drives a slide-up message panel where the player claims tokens sent to them, helps friends who
 * asked, and asks friends for help, while a progress bar counts toward an alliance powerup. Show
 * first builds the data lists (MakeSectionLists), then creates one row item per entry
 * (SetupLayout), then sets the bar and cooldown state (SetupProgressSection). The bar fill runs
 * only after the slide-up animation finishes. Row items call back into OnChildRemoved and
 * OnSelectOrDeselect, which route to the claim and help handlers and to the select-all toggle
 * visuals. Every successful claim or help passes through UpdateProgress, which turns a full target
 * count of tokens into one powerup and starts the cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// Awake stores the panel in the static instance field, so other code reaches the live panel
/// through it.
/// </summary>
public class MessageCenterPanel : MonoBehaviour
{
    public enum SectionType
    {
        ClaimSection,
        HelpSection,
        AskSection
    }

    /// <summary>
    /// Caps the combined claim and help rows. MakeSectionLists stops scanning once this many
    /// qualifying tokens have been taken.
    /// </summary>
    const int MAX_TOKENS_TO_SHOW = 20;
    /// <summary>
    /// Number of ask-friend rows built at first. The remaining eligible friends wait in
    /// askFriendsMainList until RefillAskFriendsSection uses them.
    /// </summary>
    const int MAX_FRIENDS_TO_SHOW = 10;

    public static MessageCenterPanel instance;

    [Header("Element References")]
    public List<MessageCenterUserItem> claimTokenUserObjects = new List<MessageCenterUserItem>();
    public List<MessageCenterUserItem> helpTokenUserObjects = new List<MessageCenterUserItem>();
    public List<MessageCenterUserItem> friendsUserObjects = new List<MessageCenterUserItem>();
    /// <summary>
    /// Holds the ask rows whose toggled flag is set. Its count is compared with friendsUserObjects
    /// to choose the select-all graphic and to size each refill.
    /// </summary>
    public List<MessageCenterUserItem> selectedFriends = new List<MessageCenterUserItem>();
    /// <summary>
    /// Type 1 tokens, kept in the sorted order of the manager's list.
    /// </summary>
    List<MessageCenterToken> claimTokensList = new List<MessageCenterToken>();
    /// <summary>
    /// Type 0 tokens. A token with id -1 is inserted at the front; all others are appended.
    /// </summary>
    List<MessageCenterToken> helpTokensList = new List<MessageCenterToken>();
    /// <summary>
    /// The batch currently taken off the front of askFriendsMainList. Each refill replaces it.
    /// </summary>
    List<Friend2> askFriendsListToShow = new List<Friend2>();
    /// <summary>
    /// Holds every eligible, not-yet-shown friend, sorted. Batches are cut from its front and
    /// removed, so nobody is shown twice.
    /// </summary>
    List<Friend2> askFriendsMainList = new List<Friend2>();

    public GameObject screen;
    [Header("Component References")]
    public GameObject userItemPrefab, askFriendItemPrefab;
    public Image toggleBG;
    public Image toggleActive;
    public Image toggleTick;

    public GameObject claimFTUE;
    public GameObject enabledProgressBarSection, disabledProgressBarSection, askSelectedFriendsShadow;
    public RectTransform claimSection, claimSectionContent, helpSection, helpSectionContent, askFriendsSection, askFriendSectionContent, inviteSection, facebookSection, panel, powerupBadge, effects;
    public Button askSelectedFriends, selectOrDeselectAllFriends;
    public Image backGroundOverlay, fillBar;
    public TMP_Text barPercentage, askFriendsInfo, askFriendsTitle;
    public Color toggleBorderColor;
    public Color toggleBGColor;
    public Color toggleActiveColor;

    void Awake()
    {
        instance = this;
        screen = gameObject;
    }

    void OnEnable()
    {
        // Runs each time the panel becomes active and passes false to the friends screen's
        // message-panel notification toggle.
        FriendsScreen.RaiseOnToggleMessagePanelNotif(false);
    }

    public void Show()
    {
        // When the top ad banner background is showing, the panel's screen offset is adjusted
        // through Util before it animates in.
        if (AdNetwork.instance.topAdBannerBG.activeSelf)
        {
            Util.SetScreenOffSet(gameObject, false);
        }
        // Filling is deferred to the end of the slide-up, so the bar tween plays where the player
        // can see it.
        AnimationManager.Style.AnimateSlideupPanel(-100, panel.gameObject, backGroundOverlay).OnComplete(() => CheckAndFillBar());
        // Order matters: SetupLayout needs the lists, and SetupProgressSection needs the rows it
        // toggles. The FTUE coroutine also reads the first help row.
        MakeSectionLists();
        SetupLayout();
        SetupProgressSection();
        screen.SetActive(true);
    }

    public void Hide()
    {
        // The panel object is destroyed once the close animation completes, so an instance is not
        // meant to be shown twice.
        AnimationManager.Style.CloseSlideupPanel(panel.gameObject, backGroundOverlay).OnComplete(() => Destroy(screen));
        // Only when Util.CurScreen is 3 and a GameController exists does closing unpause the game
        // and turn its camera back on.
        if (Util.CurScreen == 3 && GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }
    public void Close()
    {
        // Destroys immediately, with no animation and without the unpause step that Hide performs.
        Destroy(screen);
    }

    public void BackClicked()
    {
        // Back first dismisses the FTUE overlay if it is up, so only a second press closes the
        // panel.
        if (claimFTUE.activeSelf)
        {
            HideFTUEPanel();
        }
        else
            Hide();
    }

    void ShowFTUEPanel()
    {
        claimFTUE.SetActive(true);
        // Recording the key means MakeSectionLists will not inject a bot token, and
        // SetupProgressSection will not show this overlay, on later openings.
        Game.AddToFtueSeenList("msgc");
        StartCoroutine(AdjustFtue());
    }

    public void HideFTUEPanel()
    {
        claimFTUE.SetActive(false);
    }

    void MakeSectionLists()
    {
        // On the first opening, a token is built with id -1 from a random bot's refid to the
        // current user, stamped with server time. The manager stores it so the panel has content
        // to teach with.
        if (!Game.HasSeenFTUE("msgc"))
        {
            var bot = UIController.instance.GetRandomBotInfo();
            var fromRefId = bot["refid"];
            var token = new MessageCenterToken(-1, fromRefId, User.RefId, 0, false, Game.ServerTime);
            MessageCenterDataManager.AddToTokensList(token, true);
            LocalNotification.ScheduleBotMsgCenterRequestRepeatingNotif();
        }
        // Refreshes the manager's token list before it is read and sorted below.
        MessageCenterDataManager.UpdateTokensList();
        List<MessageCenterToken> msgCenterTokensList = MessageCenterDataManager.MsgCenterTokensList;

        // The first qualifying tokens win the capped slots, so this sort decides which tokens
        // appear when there are more than 20.
        msgCenterTokensList.Sort(MessageCenterToken.CompareToIncreasing);

        int tokenCount = 0;

        // Tokens that are used, addressed to someone else, or from a blocked sender are skipped
        // without counting. For example, 25 qualifying tokens yield 20 rows and the loop breaks. A
        // type other than 0 or 1 is neither shown nor counted.
        for (int i = 0; i < msgCenterTokensList.Count; i++)
        {
            if (tokenCount >= MAX_TOKENS_TO_SHOW)
                break;

            if (!msgCenterTokensList[i].Used && msgCenterTokensList[i].ReceiverRefId == User.RefId && !Game.BlockUserSurfacing(msgCenterTokensList[i].SenderRefId))
            {
                if (msgCenterTokensList[i].Type == 1)
                {
                    claimTokensList.Add(msgCenterTokensList[i]);
                    tokenCount++;
                }
                else if (msgCenterTokensList[i].Type == 0)
                {
                    // The id -1 token goes to the front, so it becomes help row 0, which
                    // AdjustFtue measures.
                    if (msgCenterTokensList[i].TokenId == -1)
                    {
                        helpTokensList.Insert(0, msgCenterTokensList[i]);
                    }
                    else
                    {
                        helpTokensList.Add(msgCenterTokensList[i]);
                    }
                    tokenCount++;
                }
            }
        }

        // Refreshed first so friends already asked are excluded by the ContainsKey checks below.
        MessageCenterDataManager.UpdateAskedFriendsList();

        // De-duplicates across the two friend sources. Because playingFriends is scanned first, a
        // friend present in both sources comes from that list.
        var addedId = new HashSet<string>();

        foreach (Friend2 friend in Friends.playingFriends)
        {
            // A friend is eligible only if not already asked, not already added, not blocked, and
            // has a non-empty name.
            if (!MessageCenterDataManager.AskedFriendsList.ContainsKey(friend.RefId) && !addedId.Contains(friend.RefId) && !Game.BlockUserSurfacing(friend.RefId) && !string.IsNullOrEmpty(friend.Name))
            {
                askFriendsMainList.Add(friend);
                addedId.Add(friend.RefId);
            }
        }
        foreach (KeyValuePair<string, Friend2> friend in Friends.inGameFriends)
        {
            if (!MessageCenterDataManager.AskedFriendsList.ContainsKey(friend.Key) && !addedId.Contains(friend.Key) && !Game.BlockUserSurfacing(friend.Key) && !string.IsNullOrEmpty(friend.Value.Name))
            {
                askFriendsMainList.Add(friend.Value);
                addedId.Add(friend.Key);
            }
        }

        // Sorted by FriendsScreenV2.compareToDecreasing, so the first batch and every refill take
        // friends from the front of this order.
        askFriendsMainList.Sort(FriendsScreenV2.compareToDecreasing);

        // The count is clamped because GetRange throws when it asks for more items than exist. For
        // example, 14 eligible friends give 10 shown and 4 kept; 6 eligible give 6 shown and 0
        // kept.
        int panelCount = MAX_FRIENDS_TO_SHOW;
        if (askFriendsMainList.Count < MAX_FRIENDS_TO_SHOW)
            panelCount = askFriendsMainList.Count;
        askFriendsListToShow = askFriendsMainList.GetRange(0, panelCount);
        askFriendsMainList.RemoveRange(0, panelCount);
    }

    void SetupLayout()
    {
        // Every section starts hidden, and each Fill method re-enables only the sections that have
        // content.
        claimSection.gameObject.SetActive(false);
        helpSection.gameObject.SetActive(false);
        askFriendsSection.gameObject.SetActive(false);
        facebookSection.gameObject.SetActive(false);

        selectOrDeselectAllFriends.gameObject.SetActive(true);
        // Restores the full height, since DisableAskFriendSection shrinks it to 165 when there are
        // no friends to ask.
        askFriendsSection.GetComponent<LayoutElement>().preferredHeight = 365;

        selectedFriends.Clear();

        claimTokenUserObjects.Clear();
        helpTokenUserObjects.Clear();
        friendsUserObjects.Clear();

        // Clearing listeners before adding keeps repeated setups from stacking handlers, which
        // would make one click fire twice.
        selectOrDeselectAllFriends.onClick.RemoveAllListeners();
        selectOrDeselectAllFriends.onClick.AddListener(SelectAllOrNone);

        askSelectedFriends.onClick.RemoveAllListeners();
        askSelectedFriends.onClick.AddListener(AskAllSelctedFriends);

        // Each Fill method moves its header to the end and then appends its rows as last siblings.
        // Sections therefore stack as claim, help, then ask, and invite and facebook are moved to
        // the bottom afterward.
        FillClaimTokensSection();
        FillHelpTokensSection();
        FillAskFriendsSection();
        inviteSection.transform.SetAsLastSibling();
        facebookSection.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Rows call this when dismissed. The count is checked before Remove, so a count of 1 means
    /// this is the last row and its section collapses.
    /// </summary>
    public void OnChildRemoved(MessageCenterUserItem userItem)
    {
        if (userItem.type == MessageCenter.SectionType.ClaimSection)
        {
            if (claimTokenUserObjects.Count <= 1)
            {
                RemoveReceivedTokenSection();
            }
            // The click handler runs while the item is still in the list, so the last-row index it
            // reads includes this row.
            ClaimTokenClick(userItem);
            claimTokenUserObjects.Remove(userItem);
        }
        else if (userItem.type == MessageCenter.SectionType.HelpSection)
        {
            if (helpTokenUserObjects.Count <= 1)
            {
                RemoveSentTokenSection();
            }
            HelpTokenClicked(userItem);
            helpTokenUserObjects.Remove(userItem);
        }
    }

    /// <summary>
    /// Rebuilds the selection from every row's toggled flag instead of tracking each change, then
    /// refreshes the ask button and toggle.
    /// </summary>
    public void OnSelectOrDeselect()
    {
        selectedFriends.Clear();
        foreach (MessageCenterUserItem friend in friendsUserObjects)
        {
            if (friend.toggled)
            {
                selectedFriends.Add(friend);
            }
        }
        UpdateSelectionState();
    }

    /// <summary>
    /// No selection disables the ask button and its gradient and shows the empty toggle. Selecting
    /// every row shows the ticked toggle, and selecting some rows shows the partial style.
    /// </summary>
    public void UpdateSelectionState()
    {
        if (selectedFriends.Count == 0)
        {
            askSelectedFriends.interactable = false;
            askSelectedFriends.GetComponent<Coffee.UIExtensions.UIGradient>().enabled = false;
            ToggleDisabled();
        }
        else
        {
            askSelectedFriends.interactable = true;
            askSelectedFriends.GetComponent<Coffee.UIExtensions.UIGradient>().enabled = true;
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
    /// Chooses between three states. At the powerup cap, the disabled bar shows and rows are inert.
    /// During cooldown, the bar shows the remaining time at zero fill and rows are inert. Otherwise
    /// rows are active. Cooldown is in hours, times 3600 seconds: with 2 hours and a last claim
    /// 1800 s ago, timeLeft is 5400, which displays "Claim after 1h:30min".
    /// </summary>
    void SetupProgressSection()
    {
        if (Game.PowerupAllianceCount >= Runtime.AskFriendsPowerupMaxCap)
        {
            EnableOrDisableProgressBarSection(false);
            ActivateOrDeactivatePanels(false);
        }
        else if (MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600) > Game.ServerTime)
        {
            EnableOrDisableProgressBarSection(true);
            ActivateOrDeactivatePanels(false);

            long timeLeft = MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600) - Game.ServerTime;
            barPercentage.text = "Claim after " + GetTimeLeft(timeLeft);
            fillBar.fillAmount = 0;
        }
        else
        {
            EnableOrDisableProgressBarSection(true);
            ActivateOrDeactivatePanels(true);
        }
        // The FTUE check runs after the progress state is set, so the overlay appears over rows
        // that are already configured.
        if (!Game.HasSeenFTUE("msgc"))
        {
            ShowFTUEPanel();
        }
    }

    void CheckAndFillBar()
    {
        // Fills only when under the cap and the cooldown has fully passed. During cooldown, the
        // bar keeps the time text and zero fill set above.
        if (Game.PowerupAllianceCount < Runtime.AskFriendsPowerupMaxCap && MessageCenterDataManager.LastPowerupClaim + (long)(Runtime.AskFriendsClaimCooldown * 3600) < Game.ServerTime)
        {
            FillBar();
        }
    }

    /// <summary>
    /// Works in whole minutes, and hours appear only when non-zero. For example, 3725 s gives 62
    /// min, shown as "1h:2min"; 59 s gives "0min".
    /// </summary>
    string GetTimeLeft(long timeDiff)
    {
        int totalMinutes = (int)timeDiff / 60;
        int totalHours = totalMinutes / 60;
        int remainingMinutes = totalMinutes % 60;
        string timeLeftString = "";
        if (totalHours > 0)
        {
            timeLeftString = totalHours + "h:";
        }
        timeLeftString += remainingMinutes + "min";
        return timeLeftString;
    }

    /// <summary>
    /// Rows are created under the section's parent, as siblings after the header rather than its
    /// children. The last row hides its divider line.
    /// </summary>
    public void FillClaimTokensSection()
    {
        if (claimTokensList.Count == 0)
        {
            claimSection.gameObject.SetActive(false);
        }
        else
        {
            claimSection.gameObject.SetActive(true);
            claimSection.SetAsLastSibling();

            for (int i = 0; i < claimTokensList.Count; i++)
            {
                MessageCenterUserItem claimItem = Instantiate(userItemPrefab, claimSection.parent).GetComponent<MessageCenterUserItem>();

                claimTokenUserObjects.Add(claimItem);
                claimItem.tokenData = claimTokensList[i];
                // When no cached profile exists, a ProfileData built from just the sender refid is
                // used instead.
                claimItem.SetupLayout(MessageCenter.SectionType.ClaimSection, ProfileManager.GetProfileData(claimTokensList[i].SenderRefId) ?? new ProfileData(claimTokensList[i].SenderRefId));
                claimItem.transform.SetAsLastSibling();

                if (i == claimTokensList.Count - 1)
                {
                    claimItem.bottomLine.SetActive(false);
                }
            }
        }
    }

    public void FillHelpTokensSection()
    {
        if (helpTokensList.Count == 0)
        {
            helpSection.gameObject.SetActive(false);
        }
        else
        {
            helpSection.gameObject.SetActive(true);
            helpSection.SetAsLastSibling();

            for (int i = 0; i < helpTokensList.Count; i++)
            {
                MessageCenterUserItem helpItem = Instantiate(userItemPrefab, helpSection.parent).GetComponent<MessageCenterUserItem>();

                helpTokenUserObjects.Add(helpItem);
                helpItem.tokenData = helpTokensList[i];
                helpItem.SetupLayout(MessageCenter.SectionType.HelpSection, ProfileManager.GetProfileData(helpTokensList[i].SenderRefId) ?? new ProfileData(helpTokensList[i].SenderRefId));
                helpItem.transform.SetAsLastSibling();

                if (i == helpTokensList.Count - 1)
                {
                    helpItem.bottomLine.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Waits for the end of the frame so layout has placed the rows before they are measured. It
    /// expects at least one help row, because it reads index 0.
    /// </summary>
    IEnumerator AdjustFtue()
    {
        yield return new WaitForEndOfFrame();

        // Child 0 and child 1 of the overlay are treated as the panels above and below the
        // highlighted row.
        GameObject newsTopPanel = claimFTUE.transform.GetChild(0).gameObject;
        GameObject newsBottomPanel = claimFTUE.transform.GetChild(1).gameObject;

        //Adjust the top panel
        RectTransform recttransform = helpTokenUserObjects[0].gameObject.GetComponent<RectTransform>();

        float panelHeight = recttransform.rect.height;

        // Example: a row 100 high at world y -400 gives a top height of 500. In a 1600-high
        // overlay, the bottom height is 1600 - 500 - 100 = 1000, which leaves a row-height gap
        // where the row shows through.
        float topHeight = panelHeight + Mathf.Abs(recttransform.transform.position.y);

        float bottomHeight = claimFTUE.GetComponent<RectTransform>().rect.height - topHeight - panelHeight;

        Debug.LogError("Top Y is : " + topHeight);
        Debug.LogError("Bottom Y is:" + bottomHeight);

        newsTopPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(newsTopPanel.GetComponent<RectTransform>().sizeDelta.x, topHeight);
        newsBottomPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(newsBottomPanel.GetComponent<RectTransform>().sizeDelta.x, bottomHeight);
    }

    public void FillAskFriendsSection()
    {
        // The ask section is always activated; when it is empty, it switches to the fallback text
        // instead of being hidden.
        askFriendsSection.gameObject.SetActive(true);
        askFriendsSection.SetAsLastSibling();

        if (askFriendsListToShow.Count == 0)
        {
            DisableAskFriendSection();
            return;
        }
        MessageCenterUserItem askItem;

        for (int i = 0; i < askFriendsListToShow.Count; i++)
        {
            askItem = InstantiateAskFriendPanel(askFriendsListToShow[i]);
            if (i == askFriendsListToShow.Count - 1)
            {
                askItem.bottomLine.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adding the row to friendsUserObjects makes it count in select-all and in the selection
    /// comparisons.
    /// </summary>
    MessageCenterUserItem InstantiateAskFriendPanel(Friend2 friend)
    {
        MessageCenterUserItem askItem = Instantiate(askFriendItemPrefab, askFriendsSection.parent).GetComponent<MessageCenterUserItem>();
        friendsUserObjects.Add(askItem);
        askItem.refid = friend.RefId;
        askItem.SetupLayout(MessageCenter.SectionType.AskSection, ProfileManager.GetProfileData(friend.RefId) ?? new ProfileData(friend.RefId));
        askItem.transform.SetAsLastSibling();
        return askItem;
    }

    /// <summary>
    /// Acts only while the enabled bar section is visible. The float casts avoid integer division;
    /// for example, 3 earned with a target of 5 tweens the bar to 0.6 and shows "3/5".
    /// </summary>
    public void FillBar()
    {

        if (enabledProgressBarSection.activeSelf)
        {
            float targetFill = (float)Game.MessageCenterTokensEarned / (float)Runtime.AskFriendsTokenCountTarget;
            fillBar.DOFillAmount(targetFill, 0.5f);
            barPercentage.text = Game.MessageCenterTokensEarned + "/" + Runtime.AskFriendsTokenCountTarget;
        }
    }


    /// <summary>
    /// The content fades out after 0.6 s and the height collapses after 0.8 s, which lets the last
    /// row's own dismissal play first. The section is deactivated when the collapse tween ends.
    /// </summary>
    public void RemoveReceivedTokenSection()
    {
        LayoutElement scrollContentLayout = claimSection.GetComponent<LayoutElement>();
        claimSectionContent.GetComponent<CanvasGroup>().DOFade(0, 0.15f).SetDelay(0.6f);
        // The preferred-height target is the negative of the current height, and the x value comes
        // from the content's width.
        scrollContentLayout.DOPreferredSize(new Vector2(claimSectionContent.sizeDelta.x, -scrollContentLayout.preferredHeight), 0.15f).OnComplete(() =>
        {
            claimSection.gameObject.SetActive(false);
        }).SetDelay(0.8f);
    }

    public void RemoveSentTokenSection()
    {
        LayoutElement scrollContentLayout = helpSection.GetComponent<LayoutElement>();
        helpSectionContent.GetComponent<CanvasGroup>().DOFade(0, 0.15f).SetDelay(0.6f);
        scrollContentLayout.DOPreferredSize(new Vector2(helpSectionContent.sizeDelta.x, -scrollContentLayout.preferredHeight), 0.15f).OnComplete(() =>
        {
            helpSection.gameObject.SetActive(false);
        }).SetDelay(0.8f);
    }

    /// <summary>
    /// Shows fallback text, hides select-all and shrinks the section. A Facebook prompt is added
    /// only when the player is not logged in.
    /// </summary>
    public void DisableAskFriendSection()
    {
        askFriendsTitle.text = "Oh no! We can't find your friends";
        askFriendsInfo.text = "Play, Invite and Connect friends";
        selectOrDeselectAllFriends.gameObject.SetActive(false);
        askFriendsSection.GetComponent<LayoutElement>().preferredHeight = 165f;
        if (!Util.IsFbLoggedIn())
        {
            facebookSection.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The two bar sections are always set to opposite visibility.
    /// </summary>
    public void EnableOrDisableProgressBarSection(bool enable)
    {
        enabledProgressBarSection.SetActive(enable);
        disabledProgressBarSection.SetActive(!enable);
    }

    /// <summary>
    /// Sets both buttons on every claim and help row. Ask rows are left as they are.
    /// </summary>
    public void ActivateOrDeactivatePanels(bool activate)
    {
        for (int i = 0; i < helpTokenUserObjects.Count; i++)
        {
            helpTokenUserObjects[i].action.interactable = activate;
            helpTokenUserObjects[i].panelAction.interactable = activate;
        }
        for (int i = 0; i < claimTokenUserObjects.Count; i++)
        {
            claimTokenUserObjects[i].action.interactable = activate;
            claimTokenUserObjects[i].panelAction.interactable = activate;
        }

    }

    /// <summary>
    /// Branches on whether every ask row is currently selected. Each branch rewrites every row's
    /// toggled flag, refreshes that row's visual, and sets the header graphic and selectedFriends
    /// directly, without going through OnSelectOrDeselect.
    /// </summary>
    public void SelectAllOrNone()
    {
        SoundController.data.playTap();

        if (selectedFriends.Count == friendsUserObjects.Count)
        {
            foreach (MessageCenterUserItem friend in friendsUserObjects)
            {
                friend.toggled = true;
                friend.SetupToggleState();
            }
            ToggleDisabled();
            selectedFriends.Clear();
        }
        else
        {
            selectedFriends.Clear();
            foreach (MessageCenterUserItem friend in friendsUserObjects)
            {
                friend.toggled = false;
                friend.SetupToggleState();
            }
            ToggleEnabled();
        }
    }

    /// <summary>
    /// Each selected row plays its asked animation, and the selection is then cleared.
    /// </summary>
    public void PlayAskFriendAnimation()
    {
        foreach (MessageCenterUserItem friend in selectedFriends)
        {
            friend.OnAskedFriend();
        }
        selectedFriends.Clear();
    }

    /// <summary>
    /// Refills as many rows as were just asked, up to what remains. For example, 3 asked with 2
    /// left yields 2 new rows, and the invite section is moved back below them.
    /// </summary>
    void RefillAskFriendsSection(int panelsToInstantiate)
    {
        int panelCount = panelsToInstantiate;
        if (askFriendsMainList.Count < panelsToInstantiate)
            panelCount = askFriendsMainList.Count;

        askFriendsListToShow = askFriendsMainList.GetRange(0, panelCount);
        askFriendsMainList.RemoveRange(0, panelCount);

        MessageCenterUserItem askItem;

        for (int i = 0; i < askFriendsListToShow.Count; i++)
        {
            askItem = InstantiateAskFriendPanel(askFriendsListToShow[i]);
            if (i == askFriendsListToShow.Count - 1)
            {
                askItem.bottomLine.SetActive(false);
            }
        }
        inviteSection.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Tokens expire 86400 s (24 hours) after Created. An expired token only shows a notice; the
    /// manager and the progress bar are left alone.
    /// </summary>
    public void ClaimTokenClick(MessageCenterUserItem userItem)
    {
        // Hides the divider on whichever row is currently last, because the clicked row is about
        // to be removed.
        claimTokenUserObjects[claimTokenUserObjects.Count - 1].bottomLine.SetActive(false);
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
    /// The FTUE overlay points at a help row, so helping dismisses it first.
    /// </summary>
    public void HelpTokenClicked(MessageCenterUserItem userItem)
    {
        if (claimFTUE.activeSelf)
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
    /// Example with a target of 5: earned goes from 4 to 5, one powerup is granted, earned drops to
    /// 0, and LastPowerupClaim starts the cooldown. Subtracting the target instead of zeroing keeps
    /// any excess. The bar refresh then happens at the end of the claim animation rather than here.
    /// </summary>
    void UpdateProgress()
    {
        Game.IncrementMsgCenterTokensEarned();
        if (Game.MessageCenterTokensEarned >= Runtime.AskFriendsTokenCountTarget)
        {
            Game.AddAlliancePowerups(1);
            Game.MessageCenterTokensEarned -= Runtime.AskFriendsTokenCountTarget;
            MessageCenterDataManager.LastPowerupClaim = Game.ServerTime;
            PlayAlliancePowerupClaimAnimation();
        }
        else
        {
            SetupProgressSection();
            CheckAndFillBar();
        }
    }

    #region Ask Friends For Powerups

    /// <summary>
    /// Offline, only a notice shows. Otherwise the selected refids are sent and the list is
    /// refilled. RefillAskFriendsSection must read selectedFriends.Count before
    /// PlayAskFriendAnimation clears the selection.
    /// </summary>
    public void AskAllSelctedFriends()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            ToggleDisabled();
            askSelectedFriends.interactable = false;
            askSelectedFriends.GetComponent<Coffee.UIExtensions.UIGradient>().enabled = false;
            List<string> refIds = new List<string>();
            for (int i = 0; i < selectedFriends.Count; i++)
            {
                refIds.Add(selectedFriends[i].refid);
            }

            MessageCenterDataManager.AskFriendsForHelp(refIds);
            RefillAskFriendsSection(selectedFriends.Count);
            PlayAskFriendAnimation();
        }

    }

    #endregion Ask Friends For Powerups

    /// <summary>
    /// Badge child 0 is shown and child 1 scales to 1 in 0.25 s with shine on. After 1 s it shrinks
    /// back to 0.75, shine and child 0 are turned off, and the progress section is rebuilt so the
    /// new cooldown appears.
    /// </summary>
    public void PlayAlliancePowerupClaimAnimation()
    {
        powerupBadge.GetChild(0).gameObject.SetActive(true);
        powerupBadge.GetChild(1).transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).OnComplete(() =>
        {
            powerupBadge.GetChild(1).GetComponent<Coffee.UIExtensions.UIShiny>().enabled = true;

            powerupBadge.GetChild(1).transform.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.25f).SetDelay(1f).OnComplete(() =>
            {
                powerupBadge.GetChild(1).GetComponent<Coffee.UIExtensions.UIShiny>().enabled = false;
                powerupBadge.GetChild(0).gameObject.SetActive(false);
                SetupProgressSection();
                CheckAndFillBar();
            });
        });
    }
    #region Invite and fb login

    public void InviteClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // The share link is read from PlayerPrefs under the CONSTANT_DYNAMIC_LINK key and
            // inserted into the message.
            string shareText = string.Format("Can you beat me in a game of Word Wars? It's a free multiplayer word game for Android and iOS devices. Tap here to play: {0}", PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK"));
            Util.OpenNativeShareDialog(shareText, "game_board");
        }
    }

    public void FacebookLoginClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // The panel is closed before the Facebook login starts.
            Hide();
            FaceBookInitializer.Instance.Login();
        }
    }

    #endregion

    /// <summary>
    /// Full-selection look: white background, the active color on the inner image, and the tick
    /// visible.
    /// </summary>
    public void ToggleEnabled()
    {
        toggleBG.color = Color.white;
        toggleActive.color = toggleActiveColor;
        toggleTick.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses the border color for the background and the background color for the inner image, with
    /// the tick hidden.
    /// </summary>
    public void PartiallyToggled()
    {
        toggleBG.color = toggleBorderColor;
        toggleActive.color = toggleBGColor;
        toggleTick.gameObject.SetActive(false);
    }

    /// <summary>
    /// Empty-selection look, used when nothing is selected or after an ask disables the button.
    /// </summary>
    public void ToggleDisabled()
    {
        toggleBG.color = toggleBorderColor;
        toggleActive.color = toggleBGColor;
        toggleTick.gameObject.SetActive(false);
    }
}
