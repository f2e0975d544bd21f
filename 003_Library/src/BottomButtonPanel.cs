/*
 * Runs a bottom navigation bar. It chooses which tab buttons are active and in what sibling order,
 * gives the tab of the open screen the false state, and sends taps on to UIController or the
 * screen manager. A static instance, a static refresh action and static notification helpers let
 * other code update the bar without holding a reference. Awake subscribes to game, screen, profile
 * and scroll events, and OnDestroy removes the same handlers. InitializeBottomPanel builds the
 * layout and the Toggle methods then mark the current tab. Most logic branches on whether events
 * are enabled: that layout shows an events tab in place of friends and profile, and uses a wide
 * labelled create button that shrinks and grows as the game list scrolls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using commonInfra.Unity;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Animator = UnityEngine.Animator;
using Image = UnityEngine.UI.Image;

public class BottomButtonPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. The static helpers below check it for null, so they do nothing until a
    /// panel has woken.
    /// </summary>
    public static BottomButtonPanel instance;

    /// <summary>
    /// Z angles in degrees for the create button's plus icon. SetCreateGameButtonState tweens
    /// between 0 and 45 in the non-events layout.
    /// </summary>
    private const float PLUS_ICON_NORMAL_VALUE = 0f;
    private const float PLUS_ICON_ROTATED_VALUE = 45f;

    [SerializeField] private GameObject createButton;
    [SerializeField] private Animator createButtonAnimator;
    [SerializeField] private BottomPanelSingleButton homeSingleButton;
    [SerializeField] private BottomPanelSingleButton storeSingleButton;
    [SerializeField] private BottomPanelSingleButton friendsSingleButton;
    [SerializeField] private BottomPanelSingleButton questsSingleButton;
    [SerializeField] private BottomPanelSingleButton profileSingleButton;
    [SerializeField] private BottomPanelSingleButton leaderboardSingleButton;
    [SerializeField] private BottomPanelSingleButton eventsSingleButton;
    [SerializeField] private GameObject extraSpaceForFourTab;
    [SerializeField] private GameObject extraSpaceForTwoTab;
    [SerializeField] private UnityEngine.UI.Image PlayerProfileIcon;
    [SerializeField] private TMP_Text nameLetter;
    [SerializeField] private WELRERENImage homeIconDisabled;
    [SerializeField] private GameObject createButtonBG;
    [SerializeField] private GameObject createButtonIcon;
    [SerializeField] private GameObject createButtonText;
    [SerializeField] private GameObject plpLockedToasterPrefab;

    /// <summary>
    /// The locked-feature toaster most recently created by ShowFeatureLockedToaster.
    /// </summary>
    private GameObject toasterGo;

    /// <summary>
    /// Awake adds ReinitializeBottomPanel to this action, so any caller of OnRefreshBottomPanel
    /// rebuilds every live panel.
    /// </summary>
    public static Action RefreshBottomPanel;

    /// <summary>
    /// Holds the last requested friends-dot state, even when no panel exists or events mode skips
    /// the toggle.
    /// </summary>
    public static bool showFriendsTabNotifDot = false;
    
    public BottomPanelSingleButton LeaderboardSingleButton
    {
        get => leaderboardSingleButton;
    }

    /// <summary>
    /// Static flag that the first ShowCreateScreen call clears. This class never sets it back to
    /// true. While it is true, and there are no games or match of the day, the create button
    /// animator may keep running.
    /// </summary>
    public static bool isCreateButtonNotClicked = true;

    public static void OnRefreshBottomPanel()
    {
        // The null-conditional makes this call a no-op when nothing is subscribed.
        RefreshBottomPanel?.Invoke();
    }

    void Awake()
    {
        instance = this;
        // Opening the quest center clears the quest tab dot, and quest or daily quest completion
        // sets it.
        GameEvents.QuestCenterOpened += TurnOffQuestCenterNotif;
        GameEvents.QuestCenterQuestCompleted += TurnOnQuestCenterNotif;
        GameEvents.DailyQuestCompleted += TurnOnQuestCenterNotif;
        // Only the "pow" key leads to a rebuild; see OnFTUECompletedHandler.
        GameEvents.OnFTUECompleted += OnFTUECompletedHandler;
        PSScreenManager.OnScreenManagerScreenOpened += ToggleButtonBasedOnScreen;
        ProfileScreenV2.OnUpdatedProfilePic += LoadUsersImage;
        RefreshBottomPanel += ReinitializeBottomPanel;
        MpGameListV2.OnMpGameListScrollVelocity += OnMpGameListScroll;
    }

    /// <summary>
    /// In events mode the create button is shown only on the game list screen, and there it starts
    /// in its wide, labelled form. Outside events mode it is always shown.
    /// </summary>
    private void OnEnable()
    {
        LoadThemedHomeIcon();
        if (EventsDataManager.IsEventsEnabled && PSScreenManager.ScreenManagerCurrentScreen != PSScreenManager.SCREEN_TAG_ENUM.ScreenGameList)
        {
            createButton.SetActive(false);
        }
        else
        {
            createButton.SetActive(true);
        }
        
        if (EventsDataManager.IsEventsEnabled && PSScreenManager.ScreenManagerCurrentScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenGameList)
        {
            var createButtonBGRectTransform = createButtonBG.GetComponent<RectTransform>();
            // These values match the negative-velocity branch of OnMpGameListScroll, so the button
            // opens already expanded.
            createButtonBGRectTransform.localScale = new Vector3(3.53f,1.35f,0f);
            var createButtonBGImage = createButtonBG.GetComponent<WELRERENImage>();
            createButtonBGImage.pixelsPerUnitMultiplier = 3.5f;
            createButtonIcon.transform.localPosition = new Vector3(-227f,0f,0f);
            createButtonBG.GetComponent<Shadow>().enabled = true;
            createButtonText.SetActive(true);
        }
    }

    void Start()
    {
        // Left until Start rather than Awake, so it runs after Awake in the scene.
        UIController.instance.CheckAndShowQuestCenterNotif();
    }

    /// <summary>
    /// Load themed home icon
    /// </summary>
    private void LoadThemedHomeIcon()
    {
        // The themed icon is set only in events mode. A theme matching none of the three branches
        // leaves the current sprite in place.
        if (EventsDataManager.IsEventsEnabled)
        {
            if (WELRERENThemeEngine.currentTheme.Theme == WELRERENTheme.ChristmasTheme.Theme)
            {
                homeIconDisabled.sprite = (Sprite) WarsAssetLoader.LoadAsset(homeIconDisabled, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Icon.Home.Christmas", "home");
            }
            else if (WELRERENThemeEngine.currentTheme.Theme == WELRERENTheme.VintageTheme.Theme)
            {
                homeIconDisabled.sprite = (Sprite) WarsAssetLoader.LoadAsset(homeIconDisabled, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Icon.Home.Vintage", "home");
            }
            else if(WELRERENThemeEngine.currentTheme.Theme == WELRERENTheme.ThemeWWCurrent.Theme)
            {
                homeIconDisabled.sprite = (Sprite) WarsAssetLoader.LoadAsset(homeIconDisabled, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Icon.Home.Default", "home");
            }
        }
    }
    /// <summary>
    /// Handler for profile picture updates. It passes the new filename, whereas
    /// InitializeBottomPanel passes an empty one.
    /// </summary>
    private void LoadUsersImage(string filename)
    {
        LoadImage.instance.LoadLocalImage(PlayerProfileIcon, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "", filename, true);
    }

    void OnDestroy()
    {
        GameEvents.QuestCenterOpened -= TurnOffQuestCenterNotif;
        GameEvents.QuestCenterQuestCompleted -= TurnOnQuestCenterNotif;
        GameEvents.DailyQuestCompleted -= TurnOnQuestCenterNotif;
        GameEvents.OnFTUECompleted -= OnFTUECompletedHandler;
        PSScreenManager.OnScreenManagerScreenOpened -= ToggleButtonBasedOnScreen;
        RefreshBottomPanel -= ReinitializeBottomPanel;
        ProfileScreenV2.OnUpdatedProfilePic -= LoadUsersImage;
        MpGameListV2.OnMpGameListScrollVelocity -= OnMpGameListScroll;
    }

    /// <summary>
    /// Rebuilds the layout, then marks the current tab. It prefers the type of the topmost tweened
    /// screen and falls back to the Util.CurScreen tag when no tweened screen exists.
    /// </summary>
    public void ReinitializeBottomPanel()
    {
        InitializeBottomPanel();
        if (PSScreenManager.GetTopMostTweenedScreen() != null)
        {
            ToggleButtonBasedOnScreen(PSScreenManager.GetTopMostTweenedScreen().GetType());
        } else
        {
            ToggleButtonBasedOnCurScreen();
        }
    }

    /// <summary>
    /// Sets every tab valid for the current mode to true, then sets at most one tab to false
    /// through the else-if chain. Friends and profile are only touched when events are off. For
    /// example, with StoreScreenV3 every tab goes true, store goes false, and the create button is
    /// asked to rotate back to 0.
    /// </summary>
    public void ToggleButtonBasedOnScreen(Type baseScreenType)
    {
        SetGamesButtonState(true);
        SetLeaderboardButtonState(true);
        SetQuestsButtonState(true);
        SetStoreButtonState(true);
        if (!EventsDataManager.IsEventsEnabled)
        {
            SetFriendsButtonState(true);
            SetProfileButtonState(true);
        }
        else
        {
            SetEventsButtonState(true);
        }
        if (baseScreenType == typeof(FriendsScreen) && !EventsDataManager.IsEventsEnabled)
        {
            SetFriendsButtonState(false);
        } else if (baseScreenType == typeof(MpGameListV2))
        {
            SetGamesButtonState(false);
        } else if (baseScreenType == typeof(ProfileScreenV2) && !EventsDataManager.IsEventsEnabled)
        {
            SetProfileButtonState(false);
        } else if (baseScreenType == typeof(QuestCenterScreen))
        {
            SetQuestsButtonState(false);
        }
        else if (baseScreenType == typeof(LeaderboardScreen))
        {
            SetLeaderboardButtonState(false);
        } else if (baseScreenType == typeof(StoreScreenV3))
        {
            SetStoreButtonState(false);
        } else if (baseScreenType == typeof(EventScreen))
        {
            SetEventsButtonState(false);
        }

        // Only CreateScreen asks for the rotated plus icon. Every other screen asks for the normal
        // one.
        if (baseScreenType == typeof(CreateScreen))
        {
            SetCreateGameButtonState(true);
        } else
        {
            SetCreateGameButtonState(false);
        }
    }

    /// <summary>
    /// Does the same work as ToggleButtonBasedOnScreen, but reads the screen tag in Util.CurScreen
    /// instead of a screen type.
    /// </summary>
    public void ToggleButtonBasedOnCurScreen()
    {
        SetGamesButtonState(true);
        SetLeaderboardButtonState(true);
        SetQuestsButtonState(true);
        SetStoreButtonState(true);
        if (!EventsDataManager.IsEventsEnabled)
        {
            SetFriendsButtonState(true);
            SetProfileButtonState(true);
        }
        else
        {
            SetEventsButtonState(true);
        }
        if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenFriendList && !EventsDataManager.IsEventsEnabled)
        {
            SetFriendsButtonState(false);
        }
        else if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenGameList)
        {
            SetGamesButtonState(false);
        }
        else if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenProfile && !EventsDataManager.IsEventsEnabled)
        {
            SetProfileButtonState(false);
        }
        else if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenQuestCenter)
        {
            SetQuestsButtonState(false);
        }
        else if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenLeaderboard)
        {
            SetLeaderboardButtonState(false);
        }
        else if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenStore)
        {
            SetStoreButtonState(false);
        }
        else if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenLeaderboard)
        {
            SetEventsButtonState(false);
        }

        if (Util.CurScreen == PSScreenManager.SCREEN_TAG_ENUM.ScreenCreate)
        {
            SetCreateGameButtonState(true);
        }
        else
        {
            SetCreateGameButtonState(false);
        }
    }

    /// <summary>
    /// Holds the create button's z angle, read fresh on each SetCreateGameButtonState call.
    /// </summary>
    private float eulerAngleZ = 0f;
    private readonly Vector3 ROTATED_VECTOR = new Vector3(0,0,PLUS_ICON_ROTATED_VALUE);
    /// <summary>
    /// True from the start of a rotation tween until its OnComplete. While it is set, new rotation
    /// requests are ignored.
    /// </summary>
    private bool createButtonRotationInProgress = false;
    /// <summary>
    /// Blocks repeated ShowCreateScreen taps. It is cleared when a rotation finishes, or at once in
    /// events mode.
    /// </summary>
    private bool createButtonClicked = false;
    /// <summary>
    /// Set by ShowQuestCenterScreen. JewelAnimator reads it, clears it and stops.
    /// </summary>
    private bool _stopAnimation = false;

    public void OnFTUECompletedHandler(string ftueKey)
    {
        if (ftueKey == "pow")
        {
            InitializeBottomPanel();
        }
    }

    public void TurnOffQuestCenterNotif()
    {
        QuestTabNotifDot(false);
    }

    public void TurnOnQuestCenterNotif()
    {
        QuestTabNotifDot(true);
    }

    /// <summary>
    /// Hides the quest, store and leaderboard tabs, then turns tabs back on and calls
    /// SetAsLastSibling on each in turn, so the final order is the order of these calls. Example,
    /// with quest requirements met, subscriptions on and events off: quests, four-tab spacer,
    /// leaderboard, store, then create. Friends and profile stay hidden in that case. It ends by
    /// setting all states to true and running the notification checks. It does not mark a current
    /// tab; ReinitializeBottomPanel does that.
    /// </summary>
    public void InitializeBottomPanel()
    {
        questsSingleButton.gameObject.SetActive(false);
        storeSingleButton.gameObject.SetActive(false);
        leaderboardSingleButton.gameObject.SetActive(false);
        // Events off: profile and both spacers start hidden. Events on: the create button animator
        // is switched off once create was tapped, games exist in the list, or a match of the day
        // exists.
        if (!EventsDataManager.IsEventsEnabled)
        {
            profileSingleButton.gameObject.SetActive(false);
            extraSpaceForTwoTab.SetActive(false);
            extraSpaceForFourTab.SetActive(false);
        }
        else if (!isCreateButtonNotClicked || UIController.GamesInYmList > 0 || MatchOfTheDay.GetMOTD() != null)
        {                
            createButtonAnimator.enabled = false;
        }
        
        // A non-zero Subscriptions experiment puts the store tab in place of the friends tab.
        if (Experiments.Subscriptions != 0)
        {
            if (!EventsDataManager.IsEventsEnabled)
            {
                friendsSingleButton.gameObject.SetActive(false);
            }
            storeSingleButton.gameObject.SetActive(true);
        }
        else
        {
            if (!EventsDataManager.IsEventsEnabled)
            {
                friendsSingleButton.gameObject.SetActive(true);
            }
            storeSingleButton.gameObject.SetActive(false);
        }

        // Without quest center requirements, the profile tab is shown instead of quests (events
        // off), placed after leaderboard.
        if (Quests.QuestCenterRequirements)
        {
            questsSingleButton.gameObject.SetActive(true);
            questsSingleButton.transform.SetAsLastSibling();
            if (!EventsDataManager.IsEventsEnabled)
            {
                extraSpaceForFourTab.SetActive(true);
                extraSpaceForFourTab.transform.SetAsLastSibling();
            } else
            {
                eventsSingleButton.gameObject.SetActive(true);
                eventsSingleButton.transform.SetAsLastSibling();
            }
            leaderboardSingleButton.gameObject.SetActive(true);
            leaderboardSingleButton.transform.SetAsLastSibling();
            if (Experiments.Subscriptions != 0)
            {
                storeSingleButton.transform.SetAsLastSibling();
            }
            else if(!EventsDataManager.IsEventsEnabled)
            {
                friendsSingleButton.transform.SetAsLastSibling();
            }
        }
        else
        {
            if (Experiments.Subscriptions != 0)
            {
                storeSingleButton.transform.SetAsLastSibling();
            }
            else if (!EventsDataManager.IsEventsEnabled)
            {
                friendsSingleButton.transform.SetAsLastSibling();
            }

            if (!EventsDataManager.IsEventsEnabled)
            {
                extraSpaceForFourTab.SetActive(true);
                extraSpaceForFourTab.transform.SetAsLastSibling();
            }
            leaderboardSingleButton.gameObject.SetActive(true);
            leaderboardSingleButton.transform.SetAsLastSibling();
            if (!EventsDataManager.IsEventsEnabled)
            {
                profileSingleButton.gameObject.SetActive(true);
                profileSingleButton.transform.SetAsLastSibling();
            }
        }

        // The create button is always moved to the end of the bar.
        createButton.transform.SetAsLastSibling();

        // The profile picture loads only when the profile tab is active, which happens only on the
        // branch without quest requirements.
        if (!EventsDataManager.IsEventsEnabled && profileSingleButton.gameObject.activeSelf)
        {
            LoadImage.instance.LoadLocalImage(PlayerProfileIcon, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "", "", true);
        }

        SetGamesButtonState(true);
        if (!EventsDataManager.IsEventsEnabled)
        {
            SetFriendsButtonState(true);
            SetProfileButtonState(true);
        }
        else
        {
            SetEventsButtonState(true);
        }
        SetQuestsButtonState(true);
        SetLeaderboardButtonState(true);
        SetStoreButtonState(true);
        CheckAndShowAnimation();
        ShowOrHideStoreTabNotifDot(true);
        CheckAndShowEventsTabJewelNotif();
        CheckAndShowQuestsTabJewelNotif();
    }

    /// <summary>
    /// Events off: true tweens the plus icon to 45 degrees if it is at 0, and false tweens it back
    /// to 0 if it is not. Each tween takes 0.5 s and clears the click and in-progress flags when it
    /// finishes. Example: z at 45 and value false rotates to zero, and the next create tap is then
    /// accepted. Events on: no rotation, only the click flag is cleared.
    /// </summary>
    public void SetCreateGameButtonState(bool value)
    {
        if (!EventsDataManager.IsEventsEnabled)
        {
            eulerAngleZ = createButton.transform.localRotation.eulerAngles.z;
            if (value)
            {
                // Mathf.Approximately allows float drift after a tween. A request made while a
                // tween runs is not queued.
                if (Mathf.Approximately(eulerAngleZ, PLUS_ICON_NORMAL_VALUE) && !createButtonRotationInProgress)
                {
                    createButtonRotationInProgress = true;
                    createButton.transform.DORotate(ROTATED_VECTOR, 0.5f).OnComplete(() =>
                    {
                        createButtonClicked = false;
                        createButtonRotationInProgress = false;
                    });
                        
                }
            }
            else
            {
                if (!Mathf.Approximately(eulerAngleZ, PLUS_ICON_NORMAL_VALUE)&& !createButtonRotationInProgress)
                {
                    createButtonRotationInProgress = true;
                    createButton.transform.DORotate(Constants.VECTOR3_ZERO, 0.5f).OnComplete(() =>
                    {
                        createButtonClicked = false;
                        createButtonRotationInProgress = false;
                    });
                        
                }
            }
        }
        else
        {
            createButtonClicked = false;
        }
    }

    public void SetEventsLockedIcon(bool value)
    {
        eventsSingleButton.ToggleLockedIcon(value);
    }

    public void SetQuestLockedIcon(bool value)
    {
        questsSingleButton.ToggleLockedIcon(value);
    }

    public void SetLeaderboardLockedIcon(bool value)
    {
        leaderboardSingleButton.ToggleLockedIcon(value);
    }

    /// <summary>
    /// Store, friends, profile and games pass false as the second argument. Leaderboard, quests and
    /// events pass their locked state and also update their lock icons.
    /// </summary>
    public void SetStoreButtonState(bool value)
    {
        storeSingleButton.ToggleButton(value, false);
    }

    public void SetFriendsButtonState(bool value)
    {
        // Friends, profile and events buttons are null-checked, unlike the others.
        if (friendsSingleButton != null)
        {
            friendsSingleButton.ToggleButton(value, false);
        }
    }

    public void SetLeaderboardButtonState(bool value)
    {
        // The lock state is read again on every call, so an unlock shows the next time the states
        // are set.
        leaderboardSingleButton.ToggleButton(value, !LeaderboardDataManager.IsLeaderboardUnlocked());
        SetLeaderboardLockedIcon(!LeaderboardDataManager.IsLeaderboardUnlocked());
    }

    public void SetQuestsButtonState(bool value)
    {
        questsSingleButton.ToggleButton(value, !Quests.IsQuestCenterActive);
        SetQuestLockedIcon(!Quests.IsQuestCenterActive);
    }

    public void SetEventsButtonState(bool value)
    {
        if (eventsSingleButton != null)
        {
            eventsSingleButton.ToggleButton(value, !EventsDataManager.IsEventsUnlocked());
            SetEventsLockedIcon(!EventsDataManager.IsEventsUnlocked());
        }
    }

    public void SetProfileButtonState(bool value)
    {
        if (profileSingleButton != null)
        {
            profileSingleButton.ToggleButton(value, false);
        }
    }

    public void SetGamesButtonState(bool value)
    {
        homeSingleButton.ToggleButton(value, false);
    }

    public void ShowMultiplayerGameScreen()
    {
        UIController.instance.GamesButtonClicked();
    }

    public void ShowProfileScreen()
    {
        UIController.instance.ProfileButtonClicked(true, "");
    }

    public void ShowFriendsListScreen()
    {
        UIController.instance.FriendsButtonClicked();
    }

    public void ShowStoreScreen()
    {
        // Tap sound first, then the store opens with the source "footer".
        SoundController.data.playTap();
        UIController.instance.ShowStoreScreen(null, "footer", "");
    }

    public void ShowEventsScreen()
    {
        SoundController.data.playTap();
        UIController.instance.ShowEventsScreen("");
    }

    public void ShowEventsScreenLockedToaster()
    {
        ShowFeatureLockedToaster(eventsSingleButton.transform, LevelReward.UnlockEvents);
    }

    /// <summary>
    /// Taps that arrive before the click flag is cleared are ignored. If the create screen is
    /// already on top, the tap leaves it: it goes to home when the screen two back was a gameboard,
    /// and otherwise uses the focus back action. If the create screen is not on top, it is opened.
    /// </summary>
    public void ShowCreateScreen()
    {
        if (createButtonClicked)
        {
            return;
        }

        SoundController.data.playTap();
        createButtonClicked = true;
        // A static value, so the first tap stops the idle create animation for every panel from
        // then on; see OnScrollFinish.
        isCreateButtonNotClicked = false;
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)))
        {
            if (ScreenManager.IsTypeGameboard(ScreenManager.GetPreviousScreenType(2)))
            {
                PSScreenManager._instance.ShowHomeScreen();
            } else
            {
                PSScreenManager.BackActionOnFocus();
            }
        } else
        {
            UIController.instance.CreateScreenButtonClicked(false);
        }
    }

    /// <summary>
    /// Besides opening the quest center, it resets the quest icon scale for the current mode, stops
    /// its animator, and raises _stopAnimation so a running JewelAnimator quits at its next loop
    /// check.
    /// </summary>
    public void ShowQuestCenterScreen()
    {
        SoundController.data.playTap();
        UIController.instance.QuestCenterButtonClicked("nav_bar");
        {
            if (!EventsDataManager.IsEventsEnabled)
            {
                questsSingleButton.enabledIcon.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
            }
            else
            {
                questsSingleButton.enabledIcon.transform.localScale = new Vector3(0.703125f, 0.703125f, 0.703125f);
            }
        }
        questsSingleButton.enabledIcon.GetComponent<Animator>().enabled = false;
        _stopAnimation = true;
    }

    public void ShowQuestCenterLockedToaster()
    {
        ShowFeatureLockedToaster(questsSingleButton.transform, LevelReward.UnlockQC);
    }

    public void ShowLeaderboardScreen()
    {
        // The previous game reference is cleared so the leaderboard opens as if from the nav bar.
        LeaderboardScreen.prevOpenMpGame = null;
        UIController.instance.LeaderboardButtonClicked();
    }

    public void ShowLeaderboardLockedToaster()
    {
        ShowFeatureLockedToaster(leaderboardSingleButton.transform, LevelReward.UnlockClassicLB);
    }

    /// <summary>
    /// Destroys an active earlier toaster, then creates a new one at the tab's position, parented
    /// to this panel. For example, a reward unlocked at level 5 gives the text "Unlocks at level
    /// 5". Init receives 3f and a callback that destroys the object toasterGo refers to when the
    /// callback runs.
    /// </summary>
    private void ShowFeatureLockedToaster(Transform parent, LevelReward reward)
    {
        if (toasterGo != null)
        {
            if (toasterGo.activeSelf)
            {
                Destroy(toasterGo);
            }
        }
        toasterGo = Instantiate(plpLockedToasterPrefab, parent.position, Quaternion.identity, transform);
        string unlockHelpTextString = string.Format("Unlocks at level {0}", LevelProgressionManager.GetRewardUnlockLevel(reward));
        toasterGo.GetComponent<LevelProgressionLockedToaster>().Init(3f,unlockHelpTextString , reward, () =>
        {
            Destroy(toasterGo);
        });
    }

    /// <summary>
    /// Static. The flag is always stored, but the dot is toggled only when events are off and a
    /// panel exists.
    /// </summary>
    public static void ShowOrHideFriendsTabNotifDot(bool show)
    {
        showFriendsTabNotifDot = show;
        if (!EventsDataManager.IsEventsEnabled)
        {
            if (instance != null)
            {
                instance.friendsSingleButton.ToggleNotifDot(show, false);
            }
        }
    }

    /// <summary>
    /// Goes through the static instance rather than this object.
    /// </summary>
    private void QuestTabNotifDot(bool show)
    {
        if (instance != null)
        {
            instance.questsSingleButton.ToggleNotifDot(show, false);
        }
    }

    /// <summary>
    /// With show false it only clears the dot. With show true it builds the daily-reward dot from
    /// three cases: a rewarded video is available; or a subscription is active, daily login rewards
    /// are off and today's reward is unclaimed; or daily login rewards are on and today's reward
    /// can be claimed.
    /// </summary>
    public static void ShowOrHideStoreTabNotifDot(bool show)
    {
        if (instance != null)
        {
            if (!show)
            {
                instance.storeSingleButton.ToggleNotifDot(false, false);
            }
            else
            {
                // && binds tighter than ||, so the last two lines form a single conjunction.
                bool canShowDailyRewardJewel = StoreV3FreeRewardCard.CanWatchRewardedVideoForPowerups() || (Subscriptions.IsSubscriptionActive() && Experiments.DailyLoginRewards == 0 && !SubscriptionDataManager.CheckIfDailyRewardClaimed()) ||
                                                Experiments.DailyLoginRewards != 0 && DailyLoginRewardsManager.Instance.CanClaimTodaysRewards();

                bool showChristmasNotif = !LocalSessionDataManager.IsChristmasThemePurchased() && CanAvailChristmasThemeFreeTrial() && 
                                          !LocalSessionDataManager.StoreXmasBannerSeen && Runtime.ShowChristmasBannerInStoreScreen;

                // The Christmas notice and the reward dot never show together; the notice wins.
                if (showChristmasNotif)
                {
                    canShowDailyRewardJewel = false;
                }
                
                instance.storeSingleButton.ToggleAdditionalNotif(showChristmasNotif);
                instance.storeSingleButton.ToggleNotifDot(canShowDailyRewardJewel, false);
            }
        }
    }

    /// <summary>
    /// True only when the experiment is on, the trial is unclaimed, and server time is in [start,
    /// end). With start 100 and end 200, 100 qualifies and 200 does not.
    /// </summary>
    private static bool CanAvailChristmasThemeFreeTrial()
    {
        long serverTime = Game.ServerTime;
        bool canAvailTrial = Experiments.ChristmasTheme != 0 && !LocalSessionDataManager.ChristmasThemeFreeClaimed;
        return canAvailTrial && serverTime >= Runtime.ChristmasThemeFreeStartTime && serverTime < Runtime.ChristmasThemeFreeEndTime;
    }

    /// <summary>
    /// Hiding clears the dot with true as the second argument. Showing hands the alternate choice
    /// to the button.
    /// </summary>
    public static void ShowOrHideLeaderboardTabNotifDot(bool show, bool showAlternateNotif = false)
    {
        if (instance != null)
        {
            if (!show)
            {
                instance.leaderboardSingleButton.ToggleNotifDot(false, true);
            }
            else
            {
                instance.leaderboardSingleButton.SwitchToAlternateNotifAndShow(showAlternateNotif);
            }
        }
    }

    public static void ToggleLeaderboardJewelNotifDot(bool value)
    {
        if (instance != null)
        {
            instance.leaderboardSingleButton.ToggleAdditionalNotif(value);
        }
    }

    /// <summary>
    /// Always refreshes the leaderboard dot first. In events mode it then applies a priority order,
    /// where the first matching rule returns. A results notice already shown is kept. A locked
    /// feature shows nothing. Unlocked with the level 8 FTUE unseen shows only the additional
    /// notice. An unseen result ranked 10 or better shows the alternate notice. A dot already on is
    /// kept. A live event id missing from EventDataMap shows the dot. An additional notice already
    /// on is kept. An ended event ranked worse than 10 shows the additional notice.
    /// </summary>
    public void CheckAndShowEventsTabJewelNotif()
    {
        LeaderboardUIManager.instance.CheckAndShowLeaderboardTabNotifDot();
        if (EventsDataManager.IsEventsEnabled)
        {
            if (eventsSingleButton.IsNotifDotAlternateActive())
            {
                return;
            }
            if (LevelProgressionManager.IsFeatureOn && !LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockEvents))
            {
                return;
            } 
            if (LevelProgressionManager.IsFeatureOn && LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockEvents) && !LevelProgressionManager.CheckIfFtueSeenForLevel(8))
            {
                eventsSingleButton.ToggleNotifDot(false, false);
                eventsSingleButton.ToggleAlternateNotif(false);
                eventsSingleButton.ToggleAdditionalNotif(true);
                return;
            }
            else
            {
                
                // Every id returned here is indexed into EventDataMap without a ContainsKey check,
                // so each must be a key of the map.
                var ended = EventsDataManager.GetViewableCompletedEvents();
                foreach (var id in ended)
                {
                    if (EventsDataManager.EventDataMap[id].GetUserRank() <= 10 && !EventsDataManager.EventDataMap[id].ResultSeen)
                    {
                        eventsSingleButton.ToggleAlternateNotif(true);
                        eventsSingleButton.ToggleNotifDot(false, false);
                        eventsSingleButton.ToggleAdditionalNotif(false);
                        return;
                    }
                }

                if (eventsSingleButton.IsNotifDotEnabled())
                {
                    // just showed alt notif so don't toggle notif dot
                    return;
                }

                var liveEvents = EventsDataManager.GetLiveEvents();
                foreach (var id in liveEvents)
                {
                    if (!EventsDataManager.EventDataMap.ContainsKey(id))
                    {
                        eventsSingleButton.ToggleNotifDot(true, false);
                        eventsSingleButton.ToggleAdditionalNotif(false);
                        return;
                    }
                }
                
                if (eventsSingleButton.IsNotifDotAdditionalActive())
                {
                    // just showed additional notif so don't toggle additional notif
                    return;
                }
                
                // Example: ended ranks 3 (result seen) and 15. The first loop skips both, and this
                // loop stops at 15 and shows the additional notice.
                foreach (var id in ended)
                {
                    if (EventsDataManager.EventDataMap[id].GetUserRank() > 10)
                    {
                        eventsSingleButton.ToggleAdditionalNotif(true);
                        return;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Returns at once while the quest unlock FTUE is pending. It only ever turns the dot on, when
    /// the quest center is unlocked and the level 2 FTUE is unseen.
    /// </summary>
    public void CheckAndShowQuestsTabJewelNotif()
    {
        if (LevelProgressionManager.ShowUnlockFtue == LevelFtue.Quest)
        {
            return;
        }
        if (LevelProgressionManager.IsFeatureOn && LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockQC) && !LevelProgressionManager.CheckIfFtueSeenForLevel(2))
        { 
            questsSingleButton.ToggleNotifDot(true, false);
            return;
        }
    }

    public static void HideEventsLiveJewel()
    {
        if (instance != null)
        {
            instance.eventsSingleButton.ToggleNotifDot(false, false);
        }
    }

    /// <summary>
    /// Clears both the results notice and the additional notice.
    /// </summary>
    public static void HideEventsResultsJewel()
    {
        if (instance != null)
        {
            instance.eventsSingleButton.ToggleAlternateNotif(false);
            HideEventsJewelNotif();
        }
    }

    public static void HideEventsJewelNotif()
    {
        if (instance != null)
        {
            instance.eventsSingleButton.ToggleAdditionalNotif(false);
        }
    }

    /// <summary>
    /// Runs only when the game list is the top base screen, the QcAnimation experiment is 1, the
    /// quest center is active, and no unlock popup is alive. Trigger data is refreshed before the
    /// three checks read it.
    /// </summary>
    public void CheckAndShowAnimation()
    {
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)) && Experiments.QcAnimation == 1)
        {
            if (!Quests.IsQuestCenterActive)
                return;

            if (PSScreenManager.IsScreenAlive(typeof(LpFeatureUnlockPopup)))
            {
                return;
            }
                
            TriggerQuestCenterAnimation.UpdateDataQuestCenter();
            if (TriggerQuestCenterAnimation.CheckTriggers() && TriggerQuestCenterAnimation.CheckEligibility() && TriggerQuestCenterAnimation.Surfacing())
            {
                PSThreadDispatcher.RunOnMainThread(JewelAnimator(TriggerQuestCenterAnimation.PspnQuestCenterAnimShakes, 1.0f));
            }
        }
    }
    
    /// <summary>
    /// Plays n pulses. Each pulse enables the animator, plays it, waits 2.001 s, disables it, then
    /// waits time. Example: n = 3 and time 1 gives about 9 s (3 × 3.001). With n at 0 or below it
    /// does nothing.
    /// </summary>
    IEnumerator JewelAnimator(int n, float time)
    {
        while (n > 0)
        {
            // Checked only at the top of each loop, so a stop during a wait takes effect after
            // that wait ends.
            if (_stopAnimation)
            {
                _stopAnimation = false;
                if (!EventsDataManager.IsEventsEnabled)
                {
                    questsSingleButton.enabledIcon.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
                }
                else
                {
                    questsSingleButton.enabledIcon.transform.localScale = new Vector3(0.703125f, 0.703125f, 0.703125f);
                }
                yield break;
            }
            
            questsSingleButton.enabledIcon.GetComponent<Animator>().enabled = true;
            questsSingleButton.enabledIcon.GetComponent<Animator>().Play("JewelPulseAnimation");
            n -= 1;
            yield return new WaitForSeconds(2.001f);
            questsSingleButton.enabledIcon.GetComponent<Animator>().enabled = false;
            yield return new WaitForSeconds(time);
        }
    }

    /// <summary>
    /// Events mode only. Each scroll event disables the create animator and restarts a 0.5 s
    /// OnScrollFinish timer, so the timer fires 0.5 s after the last scroll. Positive y shrinks the
    /// button to a 135×135 icon with no text. Negative y restores the 350×135 labelled form. A y of
    /// exactly 0 only restarts the timer.
    /// </summary>
    private void OnMpGameListScroll(Vector2 obj)
    {
        if (EventsDataManager.IsEventsEnabled && createButtonAnimator != null)
        {
            createButtonAnimator.enabled = false;
            if (IsInvoking("OnScrollFinish"))
            {
                CancelInvoke("OnScrollFinish");
            }
            Invoke("OnScrollFinish",0.5f);
            if (obj.y > 0f)
            {
                createButtonBG.GetComponent<RectTransform>().DOScaleX(1.35f, 0.15f);
                createButtonBG.GetComponent<WELRERENImage>().pixelsPerUnitMultiplier = 1.3f;
                createButtonIcon.GetComponent<RectTransform>().DOLocalMoveX(-10, 0.15f);
                createButton.GetComponent<RectTransform>().sizeDelta = new Vector2(135f, 135f);
                createButtonBG.GetComponent<Shadow>().enabled = false;
                createButtonText.SetActive(false);
            }
            else if (obj.y < 0f)
            {
                createButtonBG.GetComponent<RectTransform>().DOScaleX(3.53f, 0.15f);
                createButtonBG.GetComponent<WELRERENImage>().pixelsPerUnitMultiplier = 3.5f;
                createButtonIcon.GetComponent<RectTransform>().DOLocalMoveX(-227f, 0.15f);
                createButton.GetComponent<RectTransform>().sizeDelta = new Vector2(350f, 135f);
                createButtonBG.GetComponent<Shadow>().enabled = true;
                createButtonText.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Turns the animator back on only under the conditions InitializeBottomPanel uses to allow it:
    /// create never tapped, no games in the list, and no match of the day.
    /// </summary>
    private void OnScrollFinish()
    {
        if (createButtonAnimator.enabled == false && isCreateButtonNotClicked && UIController.GamesInYmList == 0 && MatchOfTheDay.GetMOTD() == null)
        {
            createButtonAnimator.enabled = true;
        }
    }
}
