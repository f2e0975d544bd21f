/*
 * Chooses which home carousel pages are visible and their sort order. Initialize sets auto-scroll,
 * then shows or hides each page from turn counts, experiments, quest state and the caller's flags,
 * rotates the live event banner, alternates the two invite variants, and pins the invite card
 * first when the your-move list is empty. The Christmas banner is also refreshed whenever the
 * hide-banner event fires, subscribed in Awake and removed in OnDestroy.
 */
using System;
using Library;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class HomeCarousel : MonoBehaviour
{
    public GameObject instructionsPage;
    public GameObject questPage;
    public GameObject subscriptionPage;
    public GameObject wotdPage;
    public GameObject invitePage;
    public GameObject wsLivePage;
    [SerializeField] private GameObject christmasBannerPage;
    
    [SerializeField]
    private ScrollViewController scrollViewController;
    
    [SerializeField]
    private ScrollElement invitePageScrollElement;
    
    /// <summary>
    /// The invite card's original sort order, captured on the first Initialize call so it can be
    /// restored after being pinned to 0; -1 means not yet captured.
    /// </summary>
    private int backupElementSortOrder = -1;

    /// <summary>
    /// Static, so shared across instances; it stays at 1 once a banner is shown, making later
    /// checks advance the event.
    /// </summary>
    private static int viewCount = 0;
    
    private int eventIndex = 0;
    
    void Awake()
    {
        GameEvents.OnHideXmasBanner += CheckAndShowChristmasBanner;
    }

   
    public void Initialize(bool showInvitePanel,bool showQuestsPanel,bool showWotdPanel)
    {
        scrollViewController.SetAutoScrollTime(10f);

        if (Game.TotalTurnCount > 10)
        {
            instructionsPage.SetActive(false);
        }
        else
        {
            instructionsPage.SetActive(true);
        }
        
        CheckMiniGameLive();

        // The subscription page appears only when the experiment is on, no subscription is active,
        // and at least 15 turns are played.
        if(Experiments.Subscriptions != (int) Enums.SubscriptionExperiment.NONE && !Subscriptions.IsSubscriptionActive() && Game.TotalTurnCount >= 15)
        {
            subscriptionPage.SetActive(true);
            subscriptionPage.transform.GetChild(0).GetComponent<SubscriptionPanel>().init();
        }
        else
        {
            subscriptionPage.SetActive(false);
        }
        
        CheckAndShowChristmasBanner();

        if (showInvitePanel)
        {
            invitePage.SetActive(true);
        }
        else
        {
            invitePage.SetActive(false);
        }

        if (showQuestsPanel)
        {
            questPage.SetActive(true);
        }
        else
        {
            questPage.SetActive(false);
        }

        // Once the weekly quest is completed, the subscription, invite and quest pages take sort
        // orders 3, 4 and 5.
        if (WeeklyQuests.CurrentQuest != null && WeeklyQuests.CurrentQuest.QuestCompleted)
        {
            subscriptionPage.GetComponent<ScrollElement>().elementSortOrder = 3;
            invitePage.GetComponent<ScrollElement>().elementSortOrder = 4;
            questPage.GetComponent<ScrollElement>().elementSortOrder = 5;
        }

        if (showWotdPanel)
        {
            wotdPage.SetActive(true);
        }
        else
        {
            wotdPage.SetActive(false);
        }
        
        // Fires a separate Firebase event for each case where the Wotd panel is not initialised:
        // not requested, or no instance.
        if (showWotdPanel)
        {
            if (WotdPanel.instance != null)
            {
                WotdPanel.instance.init();
            }
            else
            {
                FirebaseEvents.FireFirebaseEvent("no_wotd_3");
            }
        }
        else
        {
            FirebaseEvents.FireFirebaseEvent("no_wotd_2");
        }
        
        var runTimeInviteSwitch = Runtime.InviteCarouselSwitch;
        
        // Example with a switch of 3: the counter cycles 0 to 5, and the integer division gives 0
        // for counts 0 to 2, showing child 0, and 1 for counts 3 to 5, showing child 1. The
        // variants therefore alternate every 3 views.
        if (runTimeInviteSwitch > 0 & showInvitePanel)
        {
            // Toggle the home_invite & contact_invite panel once every n views ( n := runTimeInviteSwitch)
            if ((Game.InvitePanelViewCount / runTimeInviteSwitch) == 0)
            {
                ToggleHomeInvitePage(showInvitePanel);
            }
            else
            {
                ToggleHomeInvitePage(!showInvitePanel);
            }

            Game.InvitePanelViewCount++;
            
            // Cycle the counter back from 0 to 2*(count of views after which we want to show alternate invite panel)
            Game.InvitePanelViewCount %= (2* runTimeInviteSwitch);
        }
        else if (showInvitePanel)
        {
            ToggleHomeInvitePage(showInvitePanel);
        }

        if (backupElementSortOrder == -1)
            backupElementSortOrder = invitePageScrollElement.elementSortOrder;
        //Cap invite card at the top of carousel when there are no games in your move list
        bool changedSortOrder = false;
        if (UIController.ymList != null && MpGameListV2.instance != null)
        {
            if (UIController.ymList.Count < 1 && !MpGameListV2.instance.ShouldShowMotdPanel)
            {
                ToggleHomeInvitePage(true);
                // Sort order 0 pins the card first. Only the invite children are toggled here; the
                // invite page's own active state is left as set above.
                invitePageScrollElement.elementSortOrder = 0;
                changedSortOrder = true;
            }
        }
        
        // Restores the captured order so that a pin from an earlier call does not carry over.
        if (!changedSortOrder)
        {
            if (invitePageScrollElement.elementSortOrder != backupElementSortOrder)
            {
                invitePageScrollElement.elementSortOrder = backupElementSortOrder;
            }
        }
    }

    /// <summary>
    /// Shows exactly one of the invite page's first two children: child 0 for true, child 1 for
    /// false.
    /// </summary>
    private void ToggleHomeInvitePage(bool showHomeInvitePanel)
    {
        if (showHomeInvitePanel)
        {
            invitePage.transform.GetChild(0).gameObject.SetActive(true);
            invitePage.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            invitePage.transform.GetChild(0).gameObject.SetActive(false);
            invitePage.transform.GetChild(1).gameObject.SetActive(true);
        }
    }
    
    public void WOTDPageClicked()
    {
        UIController.instance.ShowWotdScreen();
    }

    public void InvitePageClicked(bool contactInvite)
    {
        SoundController.data.playTap();
        int overlayType = 0;
        if (contactInvite) overlayType = 1;
        // Contact invites open the contact book. Otherwise the mystery box description popup opens
        // with overlay type 0 and the home source.
        if(contactInvite)
            UIController.instance.ContactBookOptionClicked();
        else
            UIController.instance.ShowMysteryBoxDescPopup(overlayType, false, "home");
    }

    public void HowToPlayPageClicked()
    {
        SoundController.data.playTap();
        UIController.instance.ShowHowToPlayScreen(2);
        Track.TrackCounter("main", "footer", "game", "help");
    }
    
    private void CheckMiniGameLive()
    {
        if (EventsDataManager.IsEventsUnlocked())
        {
            var list = EventsDataManager.GetLiveEvents();
            // After the first banner is shown, viewCount sits at 1, so each call advances the
            // event; with 3 live events, calls show indices 0, 1, 2, 0.
            if (viewCount == 1)
            {
                eventIndex += 1;
                viewCount = viewCount - 1;
            }

            // This also resets the index when the list shrinks below it. An empty list leaves the
            // index at 0 and hides the banner.
            if (eventIndex >= list.Count) eventIndex = 0;
            if (list.Count >= 1 && EventsDataManager.IsEventsUnlocked())
            {
                wsLivePage.SetActive(true);
                wsLivePage.transform.GetChild(0).GetComponent<WSHomeScreenBanner>().Init(list[eventIndex]);
                viewCount += 1;
            }
            else
            {
                wsLivePage.SetActive(false);
            }
        }
        else
        {
            wsLivePage.SetActive(false);
        }
    }

    private void CheckAndShowChristmasBanner()
    {
        // The banner is hidden when the experiment is off, the theme has been purchased, or the
        // runtime flag disables it.
        if (Experiments.ChristmasTheme == (int)Enums.ChristmasThemeExperiment.NONE ||
            LocalSessionDataManager.IsChristmasThemePurchased() ||
            !Runtime.ShowChristmasBannerInHomeScreen)
        {
            christmasBannerPage.SetActive(false);
        }
        else
        {
            christmasBannerPage.SetActive(true);
            christmasBannerPage.transform.GetChild(0).GetComponent<ChristmasThemeBanner>().init();
            
            // Before the configured date the banner sorts at 1, and afterwards at 6.
            if (Game.ServerTime < Runtime.ChristmasThemeFirstJan)
            {
                christmasBannerPage.GetComponent<ScrollElement>().elementSortOrder = 1;
            }
            else
            {
                christmasBannerPage.GetComponent<ScrollElement>().elementSortOrder = 6;
            }
        }
    }

    private void OnDestroy()
    {
        GameEvents.OnHideXmasBanner -= CheckAndShowChristmasBanner;
    }
}
