/*
 * Runs a pull-up popup that pauses the game and lists up to ten of the player's other games from
 * UIController.ymList. Beside those rows it can show match-of-the-day, solo-series, best-match,
 * invite, daily-quest and mini-game cards. Initialize calls FillData, which fills pooled rows and
 * then runs one helper per card. IntroAnimation waits a frame to size a spacer and then tweens the
 * scroll open, and OutroAnimation tweens it shut before calling back. Update swaps the sticky
 * headers each frame and closes the panel when it is dragged back up. The static viewCount, raised
 * once per fill, decides when the mini-game card rotates and when the contact invite toggles.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup screen; its opening and closing run through the IntroAnimation and OutroAnimation
/// overrides and SetPanelState.
/// </summary>
public class NextGamePanel : PopupScreen
{
    [Header("Core References")]
    public ScrollRect masterScroll;
    public Image backgroundImage;
    public RectTransform stickyHeaderSnapped;
    public TMP_Text headerTextSnapped;
    public TMP_Text headerTextDynamic;
    public RectTransform stickyHeaderDynamic;
    [SerializeField]
    private GameObject stickyDailyQuestHeader;
    public RectTransform list;
    public RectTransform content;
    public RectTransform emptyPanel;
    [SerializeField]
    private GameObject buttonPanel;
    [SerializeField]
    private RectTransform snappedDqContainer;
    [SerializeField]
    private RectTransform stickyDqContainer;
    /// <summary>
    /// Number of game rows built by the last FillData, at most 10. It decides the open snap
    /// position and the spacer height.
    /// </summary>
    public int listCount;
    /// <summary>
    /// Pool of row objects reused across fills. It only grows; FillData hides every entry before
    /// reactivating the ones it needs.
    /// </summary>
    List<GameObject> userPanelList = new List<GameObject>();
    public enum PanelState { CLOSE, OPEN }
    bool snappedPanelInited = false;
    /// <summary>
    /// Recomputed on each OnEnable. It switches Update, SetHeader, SetPanelState and OutroAnimation
    /// between the plain header and the daily-quest header.
    /// </summary>
    bool canShowDqInNextGamePanel = false;
    /// <summary>
    /// Updated only when a SetPanelState tween completes, so it reads CLOSE for the whole opening
    /// tween.
    /// </summary>
    public PanelState panelState = PanelState.CLOSE;
    /// <summary>
    /// Set by OutroAnimation and cleared by OnEnable. While set, Update does nothing, so the
    /// daily-quest header stays where OutroAnimation parked it.
    /// </summary>
    private bool _outroAnimationCalled;
    /// <summary>
    /// The solo series row from the previous fill; FillData destroys it before deciding whether to
    /// build a new one.
    /// </summary>
    private GameObject soloYourMovePanelInstance;

    #region Content References
    [Header("Content References")]
    public RectTransform bestMatchPanel;
    public GameObject userPanelPrefab;
    public Image bestMatchImage;
    public TMP_Text bestMatchNameLetter;
    public GameObject bestMatchOnlineStatus;
    public TMP_Text bestMatchName;
    public TMP_Text bestMatchAvgWordScore;
    public Image contactProfileImage;
    public TMP_Text contactNameLetter;
    public TMP_Text inviteTitle;
    public TMP_Text inviteSubText;
    public TMP_Text inviteButtonText;
    public GameObject contactIcon;
    public GameObject inviteArt;
    public GameObject contactProfileImageBock;
    public Button bestMatchButton;
    public WELRERENText adFreeDayCount;
    public GameObject noAdsInvitePanel;
    public GameObject invitePanel;
    public GameObject miniGameCard;

    /// <summary>
    /// Kept between fills; SetBestMatchPanel picks a new opponent only when this is empty, blocked,
    /// or already has an open game with the player.
    /// </summary>
    private BestMatchObj bestMatchObj;
    /// <summary>
    /// Kept between fills; GetMatchofTheDay reuses it while it is neither blocked nor already an
    /// open game.
    /// </summary>
    private MatchOfTheDay motd;
    private const string CONTACT_SURFACING = "CONTACT_SURFACING";
    private const string SURFACING_TYPE = "SURFACING_TYPE";
    private const int MIN_GAMES_COUNT_TO_SHOW_MOTD = 5;

    /// <summary>
    /// Static, so the rotating mini-game index survives across panel instances and openings.
    /// </summary>
    private static int eventIndex = 0;
    /// <summary>
    /// Static count of fills, raised at the start of SetBestMatchPanel; it is read afterwards by
    /// CheckForContactSurfacing and SetMiniGamesCard in the same fill.
    /// </summary>
    private static int viewCount = 0;

    /// <summary>
    /// Flipped on every fifth view so the invite card switches between the default invite and
    /// contact mode.
    /// </summary>
    private bool showContacts = false;

    private GameObject soloPlayPanelPrefab;
    /// <summary>
    /// Loads the prefab from the "soloseries" bundle on first read and returns the cached object on
    /// later reads.
    /// </summary>
    public GameObject SoloPlayPanelPrefab
    {
        get
        {
            if(soloPlayPanelPrefab == null)
            {
                soloPlayPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(soloPlayPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "SoloPlayYourMovePanel", "soloseries");
            }
            return soloPlayPanelPrefab;
        }
    }
    #endregion

    /// <summary>
    /// Compares world Y positions each frame to decide which header layout the list's scroll
    /// position calls for.
    /// </summary>
    private void Update()
    {
        if (_outroAnimationCalled)
            return;
        if(canShowDqInNextGamePanel == false)
        {
            // While the list sits at or below the snapped header, the dynamic header is shown
            // instead; once the list rises above it, the snapped header comes back.
            if (list.position.y <= stickyHeaderSnapped.position.y)
            {
                stickyHeaderSnapped.gameObject.SetActive(false);
                stickyHeaderDynamic.gameObject.SetActive(true);
            }
            else
            {
                stickyHeaderSnapped.gameObject.SetActive(true);
                stickyHeaderDynamic.gameObject.SetActive(false);
            }
        }
        else
        {
            // In daily-quest mode, one header object is moved between the two containers instead
            // of two headers being toggled.
            stickyDailyQuestHeader.SetActive(true);
            if (list.position.y <= snappedDqContainer.position.y)
            {
                stickyDailyQuestHeader.transform.SetParent(stickyDqContainer);
            }
            else
            {
                stickyDailyQuestHeader.transform.SetParent(snappedDqContainer);
            }
            // SetParent keeps the world position by default, so the offsets are zeroed to fit the
            // header to its new container's anchors.
            var tempRectTransform = stickyDailyQuestHeader.GetComponent<RectTransform>();
            tempRectTransform.offsetMin = new Vector2(0,0);
            tempRectTransform.offsetMax = new Vector2(0,0);
        }
        // Normalized position 1 is the closed top and opening targets 0.4 or 0, so going past 0.55
        // means the user dragged the panel back toward closed. The state check keeps this from
        // firing during the opening tween, which starts at 1.
        if (masterScroll.verticalNormalizedPosition > 0.55f)
        {
            if (panelState != PanelState.CLOSE)
            {
                HidePanel();
            }
        }
    }

    /// <summary>
    /// Runs before the intro; the daily-quest flag is forced off on the very first turn when the D0
    /// FTUE experiment is active.
    /// </summary>
    private void OnEnable()
    {
        _outroAnimationCalled = false;
        canShowDqInNextGamePanel = DailyQuestsManager.CanShowDqInNextGamePanel();
        if (Experiments.D0FtueFlow && Game.TotalTurnCount == 1)
        {
            canShowDqInNextGamePanel = false;
        }

        stickyHeaderSnapped.gameObject.SetActive(false);
        // Scrolling stays off until the opening tween finishes in SetPanelState.
        masterScroll.enabled = false;
    }

    /// <summary>
    /// Covers every deactivation path by snapping the panel closed and resuming the game.
    /// </summary>
    void OnDisable()
    {
        InstantHidePanel();

        //reset help timers
        GameController.ResetHelpTimers();
    }

    /// <summary>
    /// Rows and cards are filled before the base screen initializes.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        FillData();
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Blocks input and disables scrolling for the length of the tween; both are restored in the
    /// completion callback, and panelState changes only then. Closing tweens to the top (1) and
    /// leaves scrolling disabled; opening re-enables it.
    /// </summary>
    public void SetPanelState(PanelState state, System.Action outroCallback = null)
    {
        Util.EnableUserInputs(false);
        masterScroll.enabled = false;
        if (state == PanelState.CLOSE)
        {
            backgroundImage.DOFade(0, 0.25f);
            masterScroll.DOVerticalNormalizedPos(1, 0.25f).OnComplete(() => {
                masterScroll.enabled = false;
                Util.EnableUserInputs(true);
                panelState = state;
                outroCallback?.Invoke();
            });
        }
        else if(state == PanelState.OPEN)
        {
            float targetNormalizedPos = 0f;
            // Rows needed before the panel opens part-way: with 5 rows and no daily quests, 5 > 3
            // gives 0.4; with 2 rows it opens fully to 0. With daily quests shown, any count above
            // 1 gives 0.4.
            var snapToIndex = 3;
            if (canShowDqInNextGamePanel)
            {
                snapToIndex = 1;
            }
            if (listCount > snapToIndex)
            {
                targetNormalizedPos = 0.4f;
            }
            else
            {
                targetNormalizedPos = 0;
            }
            backgroundImage.DOFade(0.75f, 0.25f);
            masterScroll.DOVerticalNormalizedPos(targetNormalizedPos, 0.5f).SetEase(Ease.OutBack, 0.25f).OnComplete(() => {
                masterScroll.enabled = true;
                Util.EnableUserInputs(true);
                panelState = state;
            });
        }
        // Runs whether opening or closing.
        if (canShowDqInNextGamePanel)
        {
            buttonPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the game camera and pauses play before the base show runs; DoBeforeHide and
    /// InstantHidePanel undo both.
    /// </summary>
    public override void Show()
    {
        GameController.data.ToggleCamera(false);
        GameController.data.paused = true;
        Track.TrackCounter("dialog", "", "", "next_game", "view", "user_triggered");
        base.Show();
    }

    public override void PostShow()
    {
        // Records the current server time as the panel's last trigger time and saves PlayerPrefs
        // right away.
        PlayerPrefs.SetString("NEXT_GAME_PANEL_TRIGGER_TIME", Game.ServerTime.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Waits until the end of the frame so the layout has computed the rect heights read below.
    /// </summary>
    IEnumerator IENUM_ShowPanel()
    {
        yield return new WaitForEndOfFrame();
        // With more than 3 rows the spacer matches the list's height; otherwise it matches the
        // whole panel's height.
        if(listCount > 3)
        {
            emptyPanel.GetComponent<LayoutElement>().minHeight = list.GetComponent<RectTransform>().rect.height;
        }
        else
        {
            emptyPanel.GetComponent<LayoutElement>().minHeight = this.GetComponent<RectTransform>().rect.height;
        }
        SetPanelState(PanelState.OPEN);
    }

    /// <summary>
    /// Called from Update when the panel is dragged past 0.55; closing goes through the base
    /// CheckHide, and a close event is logged.
    /// </summary>
    public void HidePanel()
    {
        CheckHide();
        Track.TrackCounter("dialog", "", "", "next_game", "close", "user_triggered");
    }

    public override void DoBeforeHide()
    {
        GameController.data.ToggleCamera(true);
        GameController.data.paused = false;
    }

    /// <summary>
    /// Closes without any tween: it restores the camera, unpauses, resets the scroll to the closed
    /// top and deactivates the object. Used by OnDisable and before starting a new game.
    /// </summary>
    public void InstantHidePanel()
    {
        GameController.data.ToggleCamera(true);
        GameController.data.paused = false;
        masterScroll.verticalNormalizedPosition = 1;
        this.gameObject.SetActive(false);
        panelState = PanelState.CLOSE;
    }

    public override void IntroAnimation()
    {
        StartCoroutine(IENUM_ShowPanel());
    }

    /// <summary>
    /// Freezes Update and parks the daily-quest header in the sticky container before the close
    /// tween, so the header no longer jumps between containers while the scroll moves.
    /// </summary>
    public override void OutroAnimation(System.Action outroCallback)
    {
        _outroAnimationCalled = true;
        if (canShowDqInNextGamePanel)
        {
            stickyDailyQuestHeader.transform.SetParent(stickyDqContainer);
        }
        SetPanelState(PanelState.CLOSE, outroCallback);
    }

    /// <summary>
    /// Gathers up to 10 games other than the current one, then reuses pooled rows and builds only
    /// the shortfall. For example, with 4 pooled rows and 7 games, diff is 3, so 3 rows are created
    /// and the first 7 are activated.
    /// </summary>
    public void FillData()
    {
        GameObject userPanel = null;
        var diff = 0;
        List<MultiPlayerGame> tempList = new List<MultiPlayerGame>();
        for (int i=0; i < UIController.ymList.Count; i++)
        {
            if(UIController.ymList[i].GameId != GameController.currentGame.GameId)
            {
                tempList.Add(UIController.ymList[i]);
            }
            if (tempList.Count == 10)
            {
                break;
            }
        }

        listCount = tempList.Count;

        for(int i=0; i < userPanelList.Count; i++)
        {
            userPanelList[i].SetActive(false);
        }

        if(userPanelList.Count < tempList.Count)
        {
            diff = tempList.Count - userPanelList.Count;
        }

        for(int i=0; i < diff; i++)
        {
            userPanel = Instantiate(userPanelPrefab, list.transform);
            userPanelList.Add(userPanel);
        }

        for(int i = 0; i < tempList.Count; i++)
        {
            userPanelList[i].SetActive(true);
            userPanelList[i].GetComponent<NextGameUserPanel>().init(tempList[i]);
        }
        // With fewer than 5 game rows, a match-of-the-day row is added. It is created fresh each
        // time and appended to the pool, so later fills may reuse it as an ordinary game row.
        if(tempList.Count < 5)
        {
            motd = GetMatchofTheDay();
            if (motd != null)
            {
                userPanel = Instantiate(userPanelPrefab, list.transform);
                userPanelList.Add(userPanel);
                userPanel.SetActive(true);
                userPanel.GetComponent<NextGameUserPanel>().init(null, motd);
            }
        }

        // The solo row is rebuilt on every fill, so the previous instance is destroyed first.
        if (soloYourMovePanelInstance != null)
        {
            Destroy(soloYourMovePanelInstance);
            soloYourMovePanelInstance = null;
        }
        if(SoloPlayManager.IsSoloPlaySeriesEnabled && SoloPlayManager.ShowNextGameSection)
        {
            var soloYourMovePanelGo = Instantiate(SoloPlayPanelPrefab, list.transform);
            soloYourMovePanelInstance = soloYourMovePanelGo;
            soloYourMovePanelGo.transform.localScale = Constants.VECTOR3_ONE;
            soloYourMovePanelGo.transform.SetAsLastSibling();
            SoloPlayYourMovePanel soloYourMovePanel = soloYourMovePanelGo.GetComponent<SoloPlayYourMovePanel>();
            soloYourMovePanel.Init();
            // The click callback that opens the home screen is attached only while the series is
            // unfinished.
            if(SoloPlayManager.IsSoloPlaySeriesCompleted == false)
            {
                soloYourMovePanel.AssignPanelClickCallback(() =>
                {
                    PSScreenManager._instance.ShowHomeScreen();
                });
            }
            if(SoloPlayManager.IsSoloSeriesGameActive)
            {
                //put it just below the snapped header.
                soloYourMovePanelGo.transform.SetSiblingIndex(2);
            }
            else
            {
                // When no solo series game is active, the row stays at the end and is set up for
                // this panel.
                soloYourMovePanel.NextGamePaneSetup(true);
            }
        }

        headerTextDynamic.text = "YOUR MOVE : " + tempList.Count;
        headerTextSnapped.text = "YOUR MOVE : " + tempList.Count;
        SetBestMatchPanel();
        // Moves the best-match card after the game rows and any solo row that was left at the end.
        bestMatchPanel.SetAsLastSibling();
        // This order matters: SetBestMatchPanel raises viewCount before the contact and mini-game
        // helpers read it.
        CheckForContactSurfacing();
        SetHeader();
        SetupDailyQuests();
        SetInvitePanel();
        SetMiniGamesCard();
    }

    /// <summary>
    /// Shows either the daily-quest header with both of its containers, or the plain dynamic
    /// header, never both.
    /// </summary>
    private void SetHeader()
    {
        if (canShowDqInNextGamePanel)
        {
            stickyHeaderDynamic.gameObject.SetActive(false);
            stickyDailyQuestHeader.SetActive(true);
            
            snappedDqContainer.gameObject.SetActive(true);
            stickyDqContainer.gameObject.SetActive(true);
        }
        else
        {
            stickyHeaderDynamic.gameObject.SetActive(true);
            stickyDailyQuestHeader.SetActive(false);
            
            snappedDqContainer.gameObject.SetActive(false);
            stickyDqContainer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The no-ads invite variant appears only when a nonzero day number was recorded, that number
    /// equals today's Game.DauDays, and no ad-free days are running.
    /// </summary>
    private void SetInvitePanel()
    {
        if (LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo != 0
            && Game.DauDays == LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo
            && (!Game.AreAdFreeDaysOngoing()))
        {
            noAdsInvitePanel.SetActive(true);
            adFreeDayCount.text = $"{Runtime.NoAdsDayCount} days";
            invitePanel.SetActive(false);
        }
        else
        {
            noAdsInvitePanel.SetActive(false);
            invitePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Every third view moves to the next live event, wrapping to 0 past the end. For example, with
    /// 2 events and eventIndex 0, view 3 moves it to 1 and view 6 moves it to 2, which wraps to 0.
    /// </summary>
    private void SetMiniGamesCard()
    {
        var list = EventsDataManager.GetLiveEvents();
        if (viewCount % 3 == 0)
        {
            eventIndex ++;
        }

        if (eventIndex >= list.Count)
        {
            eventIndex = 0;
        }

        // When a live event exists and events are unlocked, the mini-game card takes the
        // best-match button's place.
        if (list.Count >= 1 && EventsDataManager.IsEventsUnlocked())
        {
            miniGameCard.SetActive(true);
            bestMatchButton.gameObject.SetActive(false);
            miniGameCard.GetComponent<NextGamePanelMiniGameCard>().Init(list[eventIndex]);
        }
        else
        {
            miniGameCard.SetActive(false);
            bestMatchButton.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// In daily-quest mode, marks quests as seen and fills the sticky header with the current
    /// quests.
    /// </summary>
    private void SetupDailyQuests()
    {
        if (canShowDqInNextGamePanel)
        {
            DailyQuestsManager.dailyQuestsSeen = true;
            stickyDailyQuestHeader.GetComponent<DailyQuestsNextGamePanelHeader>().Init(DailyQuestsManager.GetCurrentDailyQuests());
        }
    }

    /// <summary>
    /// A cached blocked match returns null. A cached match with no open game is reused. A negative
    /// total turn count returns null. Otherwise a fresh match is fetched from
    /// MatchOfTheDay.GetMOTD.
    /// </summary>
    public MatchOfTheDay GetMatchofTheDay()
    {
        if(motd != null && Game.BlockUserSurfacing(motd.RefId))
        {
            return null;
        }
        else if(motd != null && !UIController.instance.openGameRidMap.Contains(motd.RefId))
        {
            return motd;
        }
        else if(Game.TotalTurnCount < 0)
        {
            return null;
        }
        else
        {
            return MatchOfTheDay.GetMOTD();
        }
    }

    /// <summary>
    /// A new opponent is chosen from the server's random players. A candidate needs a profile, no
    /// open game, not blocked, not the match of the day and not the player. The first candidate is
    /// taken, an online player replaces an offline one, and same-status candidates win on a smaller
    /// score gap. For example, with the player's average at 20: A offline 18 (gap 2), then B online
    /// 30 (gap 10) replaces it, C offline 20 is skipped, and D online 25 (gap 5) replaces B.
    /// </summary>
    public void SetBestMatchPanel()
    {
        viewCount++;
        if (bestMatchObj == null || Game.BlockUserSurfacing(bestMatchObj.refId))
        {
            bestMatchObj = new BestMatchObj();
        }

        if (bestMatchObj.refId == "" || (bestMatchObj.refId != "" && UIController.instance.openGameRidMap.Contains(bestMatchObj.refId)))
        {
            // Reset before the scan so the online comparison starts from offline.
            bestMatchObj.isOnline = false;
            bool flag = false;
            ProfileData profileData = null;
            if (UIController.instance.randomPlayersFromServer.list.Count > 0)
            {
                List<JSONObject> data = UIController.instance.randomPlayersFromServer.list;
                int count = data.Count;
                JSONObject tempData = null;
                string refId = "";
                string fbId = "";
                string name = "";
                int minDiff = -1;
                for(int i=0; i < count; i++)
                {
                    tempData = data[i];
                    refId = tempData.GetField("r").str;
                    fbId = tempData.GetField("fb").str;
                    name = tempData.GetField("n").str;

                    profileData = ProfileManager.GetProfileData(refId, false);

                    if(profileData != null && !(UIController.instance.openGameRidMap.Contains(refId)) 
                        && !(Game.BlockUserSurfacing(refId)) 
                        && (motd == null || (motd != null && motd.RefId != refId)) && UserWrapper.SyncId != refId )
                    {
                        flag = true;
                        int diff = System.Math.Abs(Game.GetAverageWordScore() - profileData.AvgWordScore);
                        bool setBestMatch = false;
                        if(minDiff == -1)
                        {
                            //init for the 1st time.
                            setBestMatch = true;
                        }
                        else if (!bestMatchObj.isOnline && profileData.isOnline() )
                        {
                            //if its the first time setting online person than replace with current person.
                            setBestMatch = true;
                        }
                        else if (bestMatchObj.isOnline == profileData.isOnline() && diff < minDiff)
                        {
                            setBestMatch = true;
                        }

                        if (setBestMatch)
                        {
                            minDiff = diff;
                            bestMatchObj.refId = refId;
                            bestMatchObj.name = name;
                            bestMatchObj.fbId = fbId;
                            bestMatchObj.avgWordScore = profileData.AvgWordScore;
                            if (profileData.isOnline())
                            {
                                bestMatchObj.isOnline = true;
                            }
                        }

                        //if a best online match found. lets break the sift through the list.
                        if (bestMatchObj.isOnline && minDiff == 0)
                        {
                            break;
                        }
                    }
                }
            }

            // If no server player qualified, makes up to 56 random draws from indices 0 to 55 and
            // stops at the first bot with no open game that is not blocked; if none passes, the
            // last bot drawn is used.
            if (!flag)
            {
                Dictionary<string, string> temp = null;
                string refId = "";
                System.Random rand = PSUtil.randomObj;
                for(int k = 0; k < 56; k++)
                {
                    int randNum = rand.Next(0, 56);
                    temp = Constants.GET_BOT_INFO(randNum);
                    refId = temp["refid"];
                    if(!(UIController.instance.openGameRidMap.Contains(refId)) && !(Game.BlockUserSurfacing(refId)))
                    {
                        break;
                    }
                }
                bestMatchObj.refId = temp["refid"];
                bestMatchObj.name = temp["name"];
                bestMatchObj.fbId = temp["pic"];

                profileData = ProfileManager.GetProfileData(bestMatchObj.refId, false);
                bestMatchObj.avgWordScore = profileData.AvgWordScore;
                if (profileData.isOnline())
                {
                    bestMatchObj.isOnline = true;
                }
            }
        }
        // Shows the chosen opponent whether it was kept, newly picked or a bot.
        bestMatchName.text = bestMatchObj.name;
        bestMatchAvgWordScore.text = "Avg word:" + bestMatchObj.avgWordScore;
        LoadImage.instance.LoadLocalImage(bestMatchImage, bestMatchNameLetter, bestMatchObj.refId, bestMatchObj.fbId, bestMatchObj.name,"");

        if (bestMatchObj.isOnline)
        {
            bestMatchOnlineStatus.SetActive(true);
        }
        else
        {
            bestMatchOnlineStatus.SetActive(false);
        }
	
	}

    #region ContactSurfacing
    /// <summary>
    /// Resets the invite card to its default look on every fill, then toggles contact mode on every
    /// fifth view: on at view 5, off at 10, on at 15.
    /// </summary>
    public void CheckForContactSurfacing()
    {
        inviteArt.SetActive(true);
        contactProfileImageBock.SetActive(false);
        contactIcon.SetActive(false);
        inviteTitle.text = "Friends!";
        inviteSubText.text = "Invite to play";
        inviteButtonText.text = "PLAY";

        if(viewCount % 5 == 0)
        {
            showContacts = !showContacts;
        }

        if (showContacts)
        {
            FillContactData();
        }
    }

    /// <summary>
    /// The contact chosen by FillContactData; InviteFriendClicked starts a game with it.
    /// </summary>
    private Contact priorityContact;
    /// <summary>
    /// Three outcomes: with permission and a first priority contact, the contact's card is shown.
    /// If that first entry is null, the "Find Friends!" card shows VIEW. Without permission or with
    /// no contacts, it shows START.
    /// </summary>
    public void FillContactData()
    {
        if (Util.CheckIfContactPermissionGranted() && ContactManager.instance.GetPriorityContacts(1).Count > 0)
        {
            priorityContact = ContactManager.instance.GetPriorityContacts(1)[0];
            if(priorityContact != null )
            {
                inviteArt.SetActive(false);
                contactProfileImageBock.SetActive(true);
                LoadImage.instance.LoadLocalContactImage(contactProfileImage, contactNameLetter, "",priorityContact.phoneNo, priorityContact.name);
                inviteTitle.text = priorityContact.name;
                inviteSubText.text = "From Contacts";
            }
            else
            {
                contactIcon.SetActive(true);
                inviteArt.SetActive(false);
                inviteTitle.text = "Find Friends!";
                inviteSubText.text = "From Contacts";
                inviteButtonText.text = "VIEW";
            }
        }
        else
        {
            contactIcon.SetActive(true);
            inviteArt.SetActive(false);
            inviteTitle.text = "Find Friends!";
            inviteSubText.text = "From Contacts";
            inviteButtonText.text = "START";
        }
    }
    #endregion

    #region CTA_Panel_Button_Clicked
    /// <summary>
    /// The panel is hidden instantly before the new game is created. previousGame is read from
    /// CurrentGame after the CreateNewGame call.
    /// </summary>
    public void CreateGameClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "next_game", "create", "user_triggered");
        InstantHidePanel();
        GameController.data.CreateNewGame();
        CreateScreen.instance.previousGame = GameController.data.CurrentGame;
    }

    /// <summary>
    /// Starts a game against the best-match opponent chosen in SetBestMatchPanel, or shows a
    /// no-internet notice.
    /// </summary>
    public void BestMatchGameClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "next_game", "best_match", "user_triggered");
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            UIController.instance.CheckAndDisableGameBoard();
            UIController.instance.StartNewGame(new Library.PlayerInfo(bestMatchObj.name, bestMatchObj.fbId, bestMatchObj.refId), false, "best_match", "next_game", false);
        }
    }

    /// <summary>
    /// A hidden invite art means FillContactData put the card in contact mode. Contact mode goes to
    /// contacts, or asks for permission if it is missing; otherwise a normal invite game starts.
    /// </summary>
    public void InviteFriendClicked()
    {
        if (!inviteArt.activeSelf)
        {
            if (Util.CheckIfContactPermissionGranted())
            {
                GameController.data.BackButtonClicked(true);

                if(priorityContact != null)
                {
                    UIController.instance.CreateNewGameWithContact(priorityContact, "best_match", "new_game", "contacts");
                }
                else
                {
                    UIController.instance.ShowContactScreen("");
                }
            }
            else
            {
                // Asks after 0.2 seconds; Invoke looks the method up by name, so the string must
                // match RequestContactPermission.
                Invoke("RequestContactPermission", 0.2f);
            }
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "next_game", "invite", "user_triggered");
            if (!UIController.instance.CheckForInternet())
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
            }
            else
            {
                UIController.instance.CheckAndDisableGameBoard();
                UIController.instance.StartInviteGame("next_game");
            }
        }
    }

    public void NoAdsInviteClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            UIController.instance.CheckAndDisableGameBoard();
            UIController.instance.StartInviteGame();
        }
    }

    private void RequestContactPermission()
    {
        Util.RequestForContactPermission(21);
    }

    public void PowerupInviteClicked()
    {
        SoundController.data.playTap();
       Track.TrackCounter("dialog", "", "", "next_game", "powerups", "user_triggered");
        UIController.instance.ShowMysteryBoxDescPopup(0, true, "next_game");
    }

    public void WordStrikeCardClicked()
    {
        SoundController.data.playTap();
        WordStrikeManager.Instance.CreateNewGame();
    }
    #endregion


    #region PopupManagerCallback

    /// <summary>
    /// Does nothing when no GameController exists. Otherwise it opens the panel and tells the
    /// topmost tweened screen which popup was shown.
    /// </summary>
    public static void PopupManagerAlternateCallback()
    {
		if (GameController.data != null)
		{
            GameController.data.ShowNextGamePanel();
            PSScreenManager.GetTopMostTweenedScreen().OnPopupShownFromScreenManager(typeof(NextGamePanel));
        }
    }

    #endregion
}
