using Library;
using WellaLor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#if UNITY_EDITOR
using Debug = DebugMod.Debug;
#else
using UnityEngine.Profiling;
using Debug = UnityEngine.Debug;
#endif


public class GameboardScreen : TweenedScreen
{
    public static int views = 0;
    public static int GameBoardScreenViewCount = 0;

    private bool isUserTurn;

    public override void Hide() { 
        ProfileManager.OnOnlineStatusChanged -= GameEvents.RaiseOnOpponentOnlineStatusChanged;
        GameEvents.PowerupDailyQuestCompleted -= CheckAndShowPowerupDqCompletePopup;
        this.PopupClosedAction -= this.OnAnyPopupClosed;
        GameController.data.HideGameBoard();

        base.Hide();
    }

    private void OnAnyPopupClosed() {
        if (Popups.Count < 1 && GameController.data?.CurrentGame != null)
        {
            if (!(!GameController.currentGame.IsSmartBotGame() &&
                !GameController.currentGame.isSoloPlayGame() &&
                GameController.currentGame.isMyMove() && !GameController.currentGame.GameOver
                && GameController.currentGame.powerupAllianceTurn != GameController.currentGame.TurnCount))
            {
                return;
            }
            
            GameController.data.UpdateGameBoard(GameController.data.CurrentGame);
        }
    }

    public override void PostShow()
    {
        Util.CurScreen = 3;
        Messenger.MessageReceived += UpdateChatCountOnGameboard;
        ProfileManager.OnOnlineStatusChanged += GameEvents.RaiseOnOpponentOnlineStatusChanged;
        GameEvents.PowerupDailyQuestCompleted += CheckAndShowPowerupDqCompletePopup;
        W2ETileRackGameAccept.ShowW2ETileRackPopup += CheckAndShowW2ETileRackPopup;
        this.PopupClosedAction += this.OnAnyPopupClosed;
        Bubble.ShowBubbles += ShowBubbleOnGameboard;

        GameBoardScreenViewCount += 1;
        if (GameStartScreen.gameStartAnimInProgress)
            GameStartScreen.showPopupAfterGameStart += CheckAndShowPopup;
        else
            CheckAndShowPopup();
        
        if (GameController.data != null) {
            GameController.data.BoardTileTouched = false;
        }

        if (Util.GetDaysSinceInstall() == 0 && DailyLoginRewardsManager.Instance.CanClaimTodaysRewards())
        {
            DailyLoginRewardsManager.Instance.CheckAndSetResetLoginStreak(true);
            DailyLoginRewardsManager.Instance.CheckAndUpdateCalenderDays();
            DailyLoginRewardsManager.Instance.CheckAndClaimReward();
            GameEvents.RaiseOnQuickRefreshEconomy();
        }
        
        isUserTurn = GameController.currentGame.LastPlayedBy != UserWrapper.SyncId;
        if (isUserTurn) {
            LocalSessionDataManager.NoTileDragMovementTime = PSUtil.GetCurrentTimestamp() + TriggerQuestCenterAnimation.PspnTileNoInteraction;
        }
        
        W2ETileRackGameAccept.IsGameAccepted = false;

        if (!PlayerPrefs.HasKey("NOTIF_PERMISSION_CHECKED"))
        {
            PlayerPrefs.SetInt("NOTIF_PERMISSION_CHECKED", 1);
            Track.TrackCounter("local", Util.CheckIfNotifPermissionGranted ? "permission" : "no_permission");
            PlayerPrefs.Save();
        }
    }

    private void CheckAndShowPopup()
    {
        GameController.turnPlayedOnGameboard = false;
        var isGameInProgress = GameController.IsCurrentGameInProgress;

        W2ETileRackGameAccept.PlayClicked = false;
        W2ETileRackGameAccept.TilesPlaced = false;
        views = 0;

        if (isGameInProgress && PspnW2eQuestDataManager.CheckAndGrantRewardsForXpromoInstall())
            return;

        if (isGameInProgress && BubblePopDataManager.CheckAndGrantRewardsForXpromoInstall())
            return;

        if (isGameInProgress && GameController.currentGame.isCatchTheOwlGame() &&
            SoloPlayManager.ManagerData.Is5ModeGameplayEnabledForCurrentLevel &&
            !SoloPlayManager.ManagerData.RoundInfoPopupSeen)
            return;

        if (Requirements.IsMovesConditionForPopupRUXSatisfied)
        {
            return;
        }
        
        if (SpellTestQuestReward.ShowRewardOnGameBoard)
        {
            try
            {
                SpellTestQuestReward.ShowRewardAnimationOnGameBoard();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }

            SpellTestQuestReward.ShowRewardOnGameBoard = false;
            return;
        }
        
        int introPopupIndex = LeaderboardDataManager.GetIntroPopupIndex();

        if (AreAnyPopupsOpen())
        {
            return;
        }
        
        if (NotifPanel.instance.StoreScreenNotifInView)
        {
            return;
        }
        
        if (Experiments.PopupManager != 0)
        {
            this.CheckAndQueuePopups();
            return;
        }
        
        if (isGameInProgress && GameController.currentGame.IsSmartBotGame() &&
            Game.SmartBotAlreadySetToSleep && !GameController.currentGame.IsMiniGame() &&
            !GameController.currentGame.isMyMove())
        {

            PSScreenManager.ShowPopup<SmartBotAnimationPopup>();
        }
        else if (W2ETileRackGameAccept.CanShowPopupOnGameboard())
        {
            CheckAndShowW2ETileRackPopup();
        }
        else if (isGameInProgress && GameController.CompletedOrSkippedD0FtueOnGameboard() &&
                 IosIdfaV3.CheckAndShowPopup())
        {
            return;
        }
        else if (IosIdfaV3.CheckAndShowSourceSurvey())
        {
            PSScreenManager.ShowPopup<SourceSurveyPopupV2>();
            return;
        }
        else if (DailyLoginRewardsManager.CanShowDailyLoginRewardsPopup() && Game.DauDays - LocalSessionDataManager.LastPowerupUsedDauDay <= 1)
        {
            PSScreenManager.ShowPopup<DailyLoginPopup>("game_board");
        }
        else if (ChristmasThemeDiscoveryPopup.CanShowChristmasPopupOnGameboard())
        {
            PSScreenManager.ShowPopup<ChristmasThemeDiscoveryPopup>(ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM_EXPIRED);
        }
        else if (SubscriptionPopup.CanShowSubscriptionPopupOnGameboard())
        {   
            PSScreenManager.ShowPopup<SubscriptionPopup>();
        }
        else if (LeaderboardIntroPopupGameboardV2.CanShowLBIntroPopupOnGameboardView(introPopupIndex))
        {
            PSScreenManager.ShowPopup<LeaderboardIntroPopupGameboardV2>(introPopupIndex, "game_board");
        }
        else if (isGameInProgress && (DailyQuestsManager.CanShowDqAutoPopupVar1() || DailyQuestsManager.CanShowDailyQuestReminderNotif()))
        {
            bool animate = false;
            PSScreenManager.ShowPopup<DailyQuestsGameboardPopupVar1>(animate);
        }
        else if (LeaderboardDataManager.CanShowLbScoreInGameboard() &&
                 Game.IsBerserkModeActive() &&
                 Util.GetDayDiffBetweenTimestamps(Game.LastBerserkStartNotifShownTs, Game.ServerTime) > 0)
        {
            GameboardLbScore.instance.ShowBerserkStartedToaster();
        }
        else if (!Game.IsBerserkModeActive() && BerserkModeTimer.Instance.HasBerserkModeTimeEnded &&
                 Util.GetDayDiffBetweenTimestamps(Game.LastBerserkEndNotifShownTs, Game.ServerTime) > 0 &&
                 LeaderboardDataManager.IsLeaderBoardActive() &&
                 LeaderboardDataManager.IsLeaderboardUnlocked())
        {
            if (Game.BerserkBoostedScore > 0 && Util.GetDayDiffBetweenTimestamps(Game.LastBerserkScoreUpdateTs, Game.ServerTime) == 0)
            {
                PSScreenManager.ShowPopup<LeaderboardBerserkOverPopup>();
            }
            else
            {
                UIController.instance.ShowInPlayNotif("", "", null,
                (int) InPlayNotifEnums.BerserkModeEnded);
            }
        }
        else if (Bubble.CanShowBubbleOnGameboard())
        {
            ShowBubbleOnGameboard();
        }
        else
        {
            if (isGameInProgress)
            {
                GameBoardBottomHUD.RaiseOnSuperSwapClicked(GameController.currentGame.GameId);
            }
            
            GameEvents.RaiseOnNoPopupOpen();
        }
    }
    
    void ShowBubbleOnGameboard()
    {
        if (Experiments.BubblePop == (int)Enums.BubbleExperiment.TIMEBASED_RANDOM ||
            Experiments.BubblePop == (int)Enums.BubbleExperiment.TIMEBASED_RANDOM_NOAUTO)
        {
            if (!BubblePopDataManager.timeBasedTrigger)
            {
                System.Random rand = new System.Random();
                int time = rand.Next(2,10);
                Invoke("CheckAndShowBubble", time);
            }
            else
            {
                Bubble.index = -1;
                return;
            }
        }
        else if (Experiments.BubblePop == (int)Enums.BubbleExperiment.AUTO_POP_NOAUTO || Experiments.BubblePop == (int)Enums.BubbleExperiment.AUTO_POP_TIMEBASED)
        {
            if (Bubble.index == -1)
            {
                return;
            }
            else
            {
                PSScreenManager.ShowPopup<Bubble>();
            }
        }
    }

    public override void DoBeforeHide()
    {
        GameStartScreen.showPopupAfterGameStart -= CheckAndShowPopup;
        GameController.data.DoBeforeGameboardScreenHide();
        W2ETileRackGameAccept.ShowW2ETileRackPopup -= CheckAndShowW2ETileRackPopup;
        Bubble.ShowBubbles -= ShowBubbleOnGameboard;
    }
    
    public override BaseScreen Initialize(params object[] parameters)
    {
        Util.CurScreen = 3;

        // Deactivate unnecessary main camera
        UIController.instance.mainCamera.SetActive(false);

        // Activate Scrabble prefab
        UIController.instance.scrabblePrefab.SetActive(true);

        return base.Initialize(parameters);
    }

    public bool AreAnyPopupsOpen()
    {
        var popupVisible = false;
        if (GameController.data != null) {
            popupVisible = GameController.data.IsAnyPopupVisibleOnGameBoard(GameController.data.lowerCanvas);
            popupVisible = popupVisible || GameController.data.paused;
        }
        return popupVisible || this.Popups?.Count > 0;
    }
    public override void HardwareBackButtonPressed()
    {
        // Get a reference to the game controller
        var gameController = GameController.data;
        if (gameController.spinnerLoadingScreen.activeSelf) {
            GameController.data.HideSpinnerLoadingScreen();
            GameController.data.CancelShowProfileCard();
        }
        else if (QuestDescription.instance != null && QuestDescription.instance.gameObject.activeSelf)
        {
            QuestDescription.instance.DismissQuestDescPopup();
        }
        else if (WordenGameFtuePopup.instance != null && WordenGameFtuePopup.instance.screen.activeSelf)
        {
            WordenGameFtuePopup.instance.DismissFtuePopup();
        } else if (GameController.data.IsGameBoardMorePanelEnabled())
        {
            GameController.data.CloseMorePanel();
        } else if (GameController.data.IsGameBoardMoreInvitePanelEnabled())
        {
            GameBoardMoreInvitePanel.instance.ClosePanel();
        }     
        else if (UIController.instance.questCompletePopup != null && UIController.instance.questCompletePopup.activeSelf)
        {
            if (QuestBadgeShare.instance != null && QuestBadgeShare.instance.gameObject.activeSelf)
            {
                QuestBadgeShare.instance.Hide();
            }
            else
            {
                UIController.instance.questCompletePopup.GetComponent<QuestCompletePanel>().CloseQuestCompPanel();
            }
        }
        else if (ResponseTimeCongrats.instance != null && ResponseTimeCongrats.instance.Screen.activeSelf)
        {
            ResponseTimeCongrats.instance.Back();
        }
        else if (gameController.IsGameBoardLetterBagViewerEnabled())
        {
            gameController.CloseLetterBagView();
        }
        else if (gameController.dictFtueOverlay.activeSelf)
        {
            gameController.ResetDictFtue();
        }
        else if (FTUE.FtueStarted)
        {
        } 
        else if (gameController.BotMoveInProgress)
        {
        }
        else if (gameController.ignoreTouchLayer.activeSelf)
        {
        }
        else if (this.Popups != null && this.Popups.Count > 0)
        {
            base.HardwareBackButtonPressed();
        }
        else
        {
            gameController.BackButtonClicked(true);
        }
    }

    void UpdateChatCountOnGameboard(Message message)
    {
        var curGameRef = GameController.currentGame.GetOpponentRefId();
        if (curGameRef != message.refId)
        {
            MultiPlayerGame mpGame = UIController.instance.FindMpGameToLaunchFromChatNotif(message.refId);
            UIController.instance.ShowInPlayNotif(message.refId, "chat",
                () => UIController.instance.ContinueGame(mpGame));
        }

        GameController.data.updateIngameUnreadCount(message.refId);
    }

    void OnDestroy()
    {
        this.CancelInvoke("CheckAndShowBubble");
        
        try
        {
            Messenger.MessageReceived -= UpdateChatCountOnGameboard;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    private void CheckAndShowPowerupDqCompletePopup()
    {
        if (DailyQuestsManager.CanShowDqAutoPopupVar1())
        {
            bool animate = false;
            PSScreenManager.ShowPopup<DailyQuestsGameboardPopupVar1>(animate);
        }
    }

    private void CheckAndShowW2ETileRackPopupOnTouch()
    {
        if (!AreAnyPopupsOpen() && !CameraScale.instance.IsZoomedIn())
        {
            if (!W2ETileRackGameAccept.TilesPlaced && views == 0)
            {
                views++;
                PowerupManager.instance.HidePowerupContextualPopup();
                W2ETileRackGameAccept.IsGameAccepted = false;
                PSScreenManager.ShowPopup<W2ETileRackGameAccept>().Init(GameController.currentGame);
            }
        }
    }
    
    private void CheckAndShowW2ETileRackPopupOnPlay()
    {
        if (!AreAnyPopupsOpen() && !CameraScale.instance.IsZoomedIn())
        {
            if (!W2ETileRackGameAccept.PlayClicked && views == 0)
            {
                views++;
                PowerupManager.instance.HidePowerupContextualPopup();
                W2ETileRackGameAccept.IsGameAccepted = false;
                PSScreenManager.ShowPopup<W2ETileRackGameAccept>().Init(GameController.currentGame);
                
            }
        }
    }

    public void CheckAndShowW2ETileRackPopup()
    {
        W2ETileRackGameAccept.IsGameAccepted = false;
        
        Invoke("CheckAndShowW2ETileRackPopupOnTouch", Runtime.W2ETileRackInvokeTime[0]);
        Invoke("CheckAndShowW2ETileRackPopupOnPlay", Runtime.W2ETileRackInvokeTime[1]);
    }

    void CheckAndShowBubble()
    {
        UIController.CheckAndShowBubble();
    }
}
