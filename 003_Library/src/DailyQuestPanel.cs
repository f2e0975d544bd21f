/*
 * Drives one daily-quest row. init stores the quest, the host screen and the coin counter, and
 * picks a tracking category. Setup then paints the progress ticket, the running, completed or
 * claimed styling and the description; the progress bar is sized 0.1 s later from the panel's
 * laid-out width. A tap on the row is routed by status: a completed quest goes to the claim path,
 * a claimed one does nothing, and a running one logs a click and opens whatever screen or action
 * advances its quest type. The fromGameboardPopup and fromNextGamePanel flags set in init change
 * the tracking, the claim flow and whether the home screen is shown first.
 */
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using TMPro;
using System.Collections;

public class DailyQuestPanel : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage backgroundShadow;
    [SerializeField] private WELRERENImage background;
    [SerializeField] private WELRERENGradient backgroundGradient;
    [SerializeField] private GameObject claimIcon;
    [SerializeField] private WELRERENText progressTicketText;
    [SerializeField] private RectTransform progressBar;
    [SerializeField] private GameObject claimButton;
    [SerializeField] private GameObject coinReward;
    [SerializeField] private WELRERENText coinRewardValue;
    [SerializeField] private WELRERENText description;
    [SerializeField] private GameObject wotdPanel;
    [SerializeField] private WELRERENText coinVaueText;
    [SerializeField] private WELRERENText claimCoinValue;
    [SerializeField] private GameObject claimedPanel;
    [SerializeField] private GameObject progressCompletedTicket;
    /// <summary>
    /// Shown only while a completed reward is waiting to be claimed.
    /// </summary>
    [SerializeField] private GameObject animation;

    [Space]
    [Header("COLORS REFERENCES")]
    [SerializeField] private Color COMPLETED_SHADOW_COLOR;

    const string QUEST_COMPLETE_ASSET_NAME = "QuestComplete";
    const string QUEST_RUNNING_ASSET_NAME = "QuestRunning";

    /// <summary>
    /// Target position for flying coins; the gameboard-popup claim also shows and hides this
    /// counter around its animation.
    /// </summary>
    private CoinsCounterObj _coinsCounterObj;
    Transform parentScreen;
    DailyQuest dailyQuest;
    /// <summary>
    /// The 1020 default is overwritten by SetPanelWidth before each bar sizing.
    /// </summary>
    float panelWidth = 1020;
    bool fromGameboardPopup = false;
    private bool fromNextGamePanel = false;

    /// <summary>
    /// Tracking label sent only with quest-center clicks and claims.
    /// </summary>
    string category = "A";

    /// <summary>
    /// Must run before any button handler, since they all read dailyQuest. The first matching
    /// branch wins: a games-bucket quest is A even if it is word of the day, an actions-bucket
    /// quest is B unless it is word of the day, and word of the day or the gameplay bucket is C.
    /// Any other bucket keeps the current value, which is A on a fresh panel.
    /// </summary>
    public void init(DailyQuest dq, Transform screenTransform, CoinsCounterObj coinsCounterObj, bool fromGameBoardPopup = false,bool fromNextGamePanel = false)
    {
        dailyQuest = dq;
        parentScreen = screenTransform;
        _coinsCounterObj = coinsCounterObj;
        this.fromNextGamePanel = fromNextGamePanel;
        if (dq.bucket == DailyQuestsManager.BUCKET_GAMES)
        {
            category = "A";
        }
        else if (dq.bucket == DailyQuestsManager.BUCKET_ACTIONS && dq.questType != DailyQuestType.dailyWarsFormWotd)
        {
            category = "B";
        }
        else if (dq.questType == DailyQuestType.dailyWarsFormWotd || dq.bucket == DailyQuestsManager.BUCKET_GAMEPLAY)
        {
            category = "C";
        }

        fromGameboardPopup = fromGameBoardPopup;
        Setup();
    }

    /// <summary>
    /// Removes any Canvas component on the panel's object straight away with DestroyImmediate, so a
    /// re-enabled panel starts without it.
    /// </summary>
    private void OnDisable()
    {
        Canvas childCanvas = gameObject.GetComponent<Canvas>();
        if (childCanvas != null) DestroyImmediate(childCanvas);
    }

    public void DestroyCanvas()
    {
        // Unsubscribing first means one subscription triggers this at most once.
        LpFeatureUnlockPopup.OnPanelClicked -= DestroyCanvas;
        Canvas childCanvas = gameObject.GetComponent<Canvas>();
        if (childCanvas != null) DestroyImmediate(childCanvas);
    }

    void SetPanelWidth()
    {
        // Reads the width after layout, which is why only the delayed SetupProgressBar calls it.
        panelWidth = gameObject.GetComponent<RectTransform>().rect.width;
    }

    void Setup()
    {
        // Invoked by name after 0.1 s so the width is read after layout; the other steps run at
        // once. Renaming SetupProgressBar would break this string call without a compile error.
        this.Invoke("SetupProgressBar", 0.1f);
        SetupProgressTicket(dailyQuest);
        SetupPanel(dailyQuest);
        SetupData(dailyQuest);
    }

    void SetupProgressBar()
    {
        DailyQuest dq = dailyQuest;
        SetPanelWidth();

        float ratio = ((float)dq.curProgress) / ((float)dq.target);
        float scaleFactor = progressBar.localScale.y;
        // Worked example: a panel 1020 wide with a y scale of 1.5 gives (1020 - 22) / 1.5 ≈ 665.3
        // local units, and progress 3 of 5 sets the bar width to about 399.2.
        float maxBarLength = panelWidth - 22f;
        maxBarLength = (float)maxBarLength / (float)scaleFactor;
        float barWidth = maxBarLength * ratio;

        progressBar.sizeDelta = new Vector2(barWidth, progressBar.sizeDelta.y);
    }

    void SetupProgressTicket(DailyQuest dq)
    {
        // Plain count such as "3/5".
        string progressTicket = dq.curProgress.ToString() + "/" + dq.target.ToString();
        if (dq.questType == DailyQuestType.dailyWarsFormWordWithScore)
        {
            // With integer progress fields the division truncates, so score quests show "0/1"
            // until progress reaches the target and "1/1" after it.
            progressTicket = ((dq.curProgress / dq.target) + "/" + (dq.target / dq.target));
        }
        progressTicketText.text = progressTicket;
    }

    void SetupPanel(DailyQuest dq)
    {
        // Any status other than IN_PROGRESS, that is completed or claimed, gets the completed
        // styling with a themed gradient.
        if (dq.status != DailyQuest.Status.IN_PROGRESS)
        {
            // The theme is switched off so the fixed completed color is not replaced.
            backgroundShadow.useTheme = false;
            backgroundShadow.color = COMPLETED_SHADOW_COLOR;
            background.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc,WELRERENIndexInPalette._8);
            background.OnThemedSetup();
            backgroundGradient.enabled = true;

            backgroundGradient.useTheme = true;
            backgroundGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._1);
            backgroundGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._2);
            backgroundGradient.OnThemedSetup();

            coinReward.SetActive(false);
            progressCompletedTicket.SetActive(true);

            // Claimed: the claim button and animation are hidden and the claimed overlay is shown.
            if (dq.status == DailyQuest.Status.CLAIMED)
            {
                claimButton.SetActive(false);
                claimIcon.SetActive(true);
                claimedPanel.SetActive(true);
                progressCompletedTicket.SetActive(true);
                animation.SetActive(false);
            }
            else
            {
                // Completed but unclaimed: the claim button shows the reward and the animation
                // plays.
                claimCoinValue.text = dq.reward.ToString();
                claimButton.SetActive(true);
                claimIcon.SetActive(false);
                claimedPanel.SetActive(false);
                animation.SetActive(true);
            }
        }
        else
        {
            // Running quests use themed colors with no gradient and show the coin reward badge
            // instead of any claim controls.
            backgroundShadow.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._5);
            backgroundShadow.OnThemedSetup();
            background.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._7);
            background.OnThemedSetup();
            backgroundGradient.enabled = false;
            coinReward.SetActive(true);
            coinRewardValue.text = dq.reward.ToString();
            claimButton.SetActive(false);
            claimIcon.SetActive(false);
            progressCompletedTicket.SetActive(false);
            animation.SetActive(false);
        }
    }

    /// <summary>
    /// Success callback for the rewarded video. It adds one to the watch-to-earn quest, then reruns
    /// Setup to repaint the ticket, bar and styling from dailyQuest.
    /// </summary>
    void UpdateW2eQuestProgress()
    {
        Track.TrackCounter("dialog","","", "w2e","grant","daily_quest","","","");
        DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsWatchToEarn, 1, "");
        Setup();
    }

    void PlayVideoAdForQuest()
    {
        Track.TrackCounter("dialog","","","w2e","click","daily_quest","","","");
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        // Setting null before += drops every other handler, so only this panel's callback runs
        // when the video succeeds.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += UpdateW2eQuestProgress;

        bool isAdPlayed = AdNetwork.instance.CheckAndShowRewardedVideo();

        // If no video was shown, the handler is cleared so a later success cannot advance this
        // quest, and the user is asked to retry.
        if (!isAdPlayed)
        {
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Fetching your video. Please try again later!",Toaster.Type.WARNING);
            Track.TrackCounter("dialog","","","w2e", "failed", "daily_quest","","","");
            Track.TrackCounter("dialog","","", "w2e_vna","view","daily_quest","","","");
        }
        else
        {
            Track.TrackCounter("dialog","","","w2e","success","daily_quest","","","");
        }
        // Logged on both branches.
        Track.TrackCounter("debug","","",PSUtil.GetInternetSource(),"","","","","");
    }

    void SetupData(DailyQuest dq)
    {
        // Word-of-the-day quests align the description top-left and fill the letter-tile panel
        // from miscTarget and miscProgress; all other quests hide that panel and use midline
        // alignment.
        if (dq.questType == DailyQuestType.dailyWarsFormWotd)
        {
            description.alignment = TextAlignmentOptions.TopLeft;
            description.text = dq.desc;
            wotdPanel.SetActive(true);
            wotdPanel.GetComponent<DailyQuestLetterTileDisplay>().Init(dq.miscTarget, dq.miscProgress);
        }
        else
        {
            wotdPanel.SetActive(false);
            description.alignment = TextAlignmentOptions.MidlineLeft;
            description.text = dq.desc;
        }
    }

    /// <summary>
    /// Inside the gameboard popup, the local counter animation runs and the coin display is
    /// refreshed. Elsewhere, 10 coins burst from the claim button to the counter under
    /// parentScreen, and the economy-refresh event is passed in as the callback.
    /// </summary>
    void PlayCoinAnimation()
    {
        SoundController.data.BuyCoins();

        Vector2 from = claimButton.GetComponent<RectTransform>().position;
        Vector2 to = _coinsCounterObj.CoinPos;

        if (fromGameboardPopup)
        {
            StartCoroutine(PlayW2ECoinAnimation(dailyQuest.reward));
            GameController.data.UpdateCoins();

            
        }
        else
        {
            StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(UIController.instance.CoinPrefabGetter,
                from,to, GameEvents.RaiseOnRefreshEconomyWithAnim, parentScreen,
                count:10));
        }
    }

    /// <summary>
    /// Blocks input for about 1.5 s. The counter text starts at TotalCash minus the reward: with
    /// 500 cash after the grant and a reward of 50, it first shows 450. This relies on the claim
    /// having granted the reward before the animation starts.
    /// </summary>
    IEnumerator PlayW2ECoinAnimation(int reward)
    {
        Util.EnableUserInputs(false);

        _coinsCounterObj.Init();
        _coinsCounterObj.gameObject.SetActive(true);

        coinVaueText.text = (Economy.TotalCash - reward).ToString();

        yield return new WaitForSeconds(0.5f);
        AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter, this.transform,
            claimButton.GetComponent<RectTransform>().position, _coinsCounterObj.CoinPos, reward);
        
        // Started as a separate coroutine so the count-up runs during the 1 s wait, after which
        // the counter is hidden and input comes back.
        StartCoroutine(PlayScoreAnim(coinVaueText, Economy.TotalCash));

        yield return new WaitForSeconds(1f);
        _coinsCounterObj.gameObject.SetActive(false);
        Util.EnableUserInputs(true);
    }

    /// <summary>
    /// Counts from 0 up to maxScore over 0.5 s of frame time; with maxScore 500, the text shows 250
    /// at 0.25 s. The loop ends before progress reaches 1, so the final line sets the exact value.
    /// </summary>
    IEnumerator PlayScoreAnim(WELRERENText textObj, int maxScore)
    {
        int start = 0;
        for (float timer = 0; timer < 0.5f; timer += Time.deltaTime)
        {
            float progress = timer / 0.5f;
            textObj.text = ((int)Mathf.Lerp(start, maxScore, progress)).ToString();
            yield return null;
        }
        textObj.text = maxScore.ToString();
    }

    /// <summary>
    /// Continues the first game in ymList if there is one; otherwise opens the create-game screen.
    /// </summary>
    void PanelActionGameboard()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        if (UIController.ymList.Count > 0)
        {
            MultiPlayerGame game = UIController.ymList[0];
            UIController.instance.ContinueGame(game);
        }
        else
        {
            UIController.instance.ShowCreateGameScreen();
        }

    }

    void PanelActionCreateMotdGame()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        // Builds the opponent from the match of the day. Inside a popup or the next-game panel,
        // the home screen is shown before the game starts.
        MatchOfTheDay motd = MatchOfTheDay.GetMOTD();
        Library.PlayerInfo info = new Library.PlayerInfo(motd.Name, motd.FbId, motd.RefId);
        if (fromGameboardPopup||fromNextGamePanel)
        {
            PSScreenManager._instance.ShowHomeScreen();
        }
        UIController.instance.StartNewGame(info, false, "dq", "quest_center", true);
    }

    void BestMatchGameStart()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        MultiPlayerGame mpg = new MultiPlayerGame();
        // Picks a random best-match entry. Its "n", "fb" and "r" fields are passed in the same
        // order as the match-of-the-day Name, FbId and RefId.
        JSONObject player = (JSONObject)BestMatchScroll.BestMatchList[PSUtil.getRandomIntInRange(0, BestMatchScroll.BestMatchList.Count)];
        Library.PlayerInfo info = new Library.PlayerInfo(player.GetField("n").str, player.GetField("fb").str, player.GetField("r").str);
        mpg.CreateNewGame(info.refId, info.fbId, info.name, GRIDTYPE.CLASSIC, false, 0);

        if (fromGameboardPopup||fromNextGamePanel)
        {
            PSScreenManager._instance.ShowHomeScreen();
        }
        // The current game is set before the start screen is shown for it.
        GameController.currentGame = mpg;
        UIController.instance.ShowGameStartScreen(mpg, 0, false, false, "dq", "quest_center");
    }

    public void ClaimButtonClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }
        
        // From the next-game panel, the quest goes to DailyQuestAutoClaimPopup and nothing is
        // granted here.
        if (fromNextGamePanel)
        {
            PSScreenManager.BackActionOnFocus();
            PSScreenManager.ShowPopupImmediate<DailyQuestAutoClaimPopup>(dailyQuest);
            Track.TrackCounter("dialog","","","next_game", "dq_claim",
                dailyQuest.questId,"","","");
            return;
        }
        if (fromGameboardPopup)
        {
            Track.TrackCounter("dialog","","","daily_quest", "dq_claim", dailyQuest.questId,"","","");
        }
        else
        {
            Track.TrackCounter("main", "footer", "quest_center",
                    "dq_claim", dailyQuest.bucket.ToString(),
                    dailyQuest.questId,category, "", "");
        }
        
        // The grant has to come before the animation, which reads TotalCash expecting the reward
        // to be included; SetupPanel then repaints with the quest's status.
        DailyQuestsManager.GrantRewardAndUpdateQuestStatus(dailyQuest.questType);
        PlayCoinAnimation();
        SetupPanel(dailyQuest);
    }

    void CompleteMiniGames()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        // Continues the first mini game found in ymList; if there is none, it joins a random
        // broadcast, after going home when inside a popup.
        foreach (MultiPlayerGame game in UIController.ymList)
        {
            if (game.IsMiniGame())
            {
                UIController.instance.ContinueGame(game);
                return;
            }
        }

        if (fromGameboardPopup||fromNextGamePanel)
        {
            PSScreenManager._instance.ShowHomeScreen();
        }
        BroadcastController.instance.JoinRandomBroadcast();
    }

    public void PanelButtonClicked()
    {
        SoundController.data.playTap();

        // Status order matters: completed goes to claim, claimed ignores the tap, and only running
        // quests reach the tracking and routing below.
        if (dailyQuest.status == DailyQuest.Status.COMPLETED)
        {
            ClaimButtonClicked();
            return;
        }
        
        if (dailyQuest.status == DailyQuest.Status.CLAIMED)
        {
            return;
        }
        if (fromNextGamePanel)
        {
            Track.TrackCounter("dialog","","","next_game", "dq_click",
                dailyQuest.questId,"","","");
        }
        else if (fromGameboardPopup)
        {
            Track.TrackCounter("dialog","","", "daily_quest", "dq_click", dailyQuest.questId,"","","");
        }
        else
        {
            Track.TrackCounter("main", "footer", "quest_center",
                    "dq_click", dailyQuest.bucket.ToString(),
                    dailyQuest.questId,category, "", "");
        }

        // All gameboard-play quest types share PanelActionGameboard.
        switch (dailyQuest.questType)
        {
            case DailyQuestType.dailyWarsWatchToEarn:
                PlayVideoAdForQuest();
                break;
            case DailyQuestType.dailyWarsFormWotd:
            case DailyQuestType.dailyWarsFinishGame:
            case DailyQuestType.dailyWarsFormWordWithScore:
            case DailyQuestType.dailyWarsPlayMoves:
            case DailyQuestType.dailyWarsScorePoints:
            case DailyQuestType.dailyWarsCoverDW:
            case DailyQuestType.dailyWarsCoverTW:
            case DailyQuestType.dailyWarsCoverDL:
            case DailyQuestType.dailyWarsCoverTL:
            case DailyQuestType.dailyWarsCoverBonus:
            case DailyQuestType.dailyWarsPlayTiles:
            case DailyQuestType.dailyWarsUseWordRadar:
            case DailyQuestType.dailyWarsUseSuperSwap:
            case DailyQuestType.dailyWarsUseAlliance:
            case DailyQuestType.dailyWarsUsePowerup:
                PanelActionGameboard();
                break;
            case DailyQuestType.dailyWarsStartMotdGame:
                PanelActionCreateMotdGame();
                break;
            case DailyQuestType.dailyWarsStartRandomGame:
                if (!UIController.instance.CheckForInternet(false))
                {
                    UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
                    return;
                }
                if (fromGameboardPopup||fromNextGamePanel)
                {
                    PSScreenManager._instance.ShowHomeScreen();
                }
                UIController.instance.StartRandomGame("start", "game", false, false, "dq",
                    "quest_center");
                break;
            // Bot games skip the internet check.
            case DailyQuestType.dailyWarsStartBotGame:
                if (fromGameboardPopup||fromNextGamePanel)
                {
                    PSScreenManager._instance.ShowHomeScreen();
                }
                UIController.instance.CreateNewBotGame("start", "game", false, false, "dq",
                    "quest_center", 0);
                break;
            case DailyQuestType.dailyWarsCreateMiniGame:
                if (!UIController.instance.CheckForInternet(false))
                {
                    UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
                    return;
                }
                // Goes to the home screen whatever the flags, then opens the broadcast scroll
                // panel at 0.
                PSScreenManager._instance.ShowHomeScreen();
                BroadcastController.instance.ShowBroadcastScrollPanel(0);
                break;
            case DailyQuestType.dailyWarsJoinMiniGame:
                if (!UIController.instance.CheckForInternet(false))
                {
                    UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
                    return;
                }
                if (fromGameboardPopup||fromNextGamePanel)
                {
                    PSScreenManager._instance.ShowHomeScreen();
                }
                BroadcastController.instance.JoinRandomBroadcast();
                break;
            case DailyQuestType.dailyWarsStartGame:
                BestMatchGameStart();
                break;
            case DailyQuestType.dailyWarsCompleteMiniGame:
                CompleteMiniGames();
                break;
            case DailyQuestType.dailyWarsPlayWS:
                UIController.instance.ShowEventsScreen("dq");
                break;
            // Other quest types only log the click.
            default:
                break;
        }

    }
}
