using System;
using System.Collections.Generic;
using System.Linq;
using WellaLor;
using UnityEngine;

public class Requirements
{
    /// <summary>
    /// Popup types that start the global cooldown after being shown. Membership is by exact Type,
    /// so a subclass of a listed popup does not count unless it is added itself.
    /// </summary>
    private static readonly HashSet<Type> PerformGlobalActionsAfterPopup = new HashSet<Type>
    {
        typeof(CharityPopup),
        typeof(InstagramPopup),
        typeof(NoAdsOnInvitePopup),
        typeof(PrivacyPolicyPopup),
        typeof(RatePopupV2),
        typeof(ReturningPlayer),
        typeof(SourceSurveyPopupV2),
        typeof(VintageThemeRevealPopup),
        typeof(DailyLoginPopup),
        typeof(DailyQuestsGameboardPopupVar1),
        typeof(FbLoginPopup),
        typeof(LeaderboardIntroPopupGameboardV2),
        typeof(LeaderboardBerserkOverPopup),
        typeof(MysteryBoxDescPopup),
        typeof(MysteryBoxIntroPopup),
        typeof(IosIdfaEmptyPopup),
        typeof(BerserkPopup),
        typeof(SubscriptionPopup),
        typeof(EventToasterPopup),
        typeof(WSEventTryPopup),
        typeof(EventPopupGb),
        typeof(EventPopupGbNormal),
    };

    /// <summary>
    /// True means the notification-permission prompt must not be shown yet. The rules differ
    /// depending on whether a sighting has been recorded both as a turn count and as a timestamp.
    /// </summary>
    /// <summary>The permission prompt is brought back only while notifications are still not allowed.</summary>
    public static bool IsNotifPermissionResurfacingOn => !Util.CheckIfNotifPermissionGranted;

    public static bool IsNotifPermissionResurfacingPopupInCooldown
    {
        get
        {
            // Both flags default to false when no current game is loaded, so the checks below then
            // treat the player as not facing an online human.
            bool isPlayingWithHumanOpponent = false;
            bool isOpponentSmartBot = false;
            if (GameController.data != null && GameController.data.CurrentGame != null)
            {
                ProfileData opponentProfileData = GameController.data.CurrentGame.GetOpponentProfileData();
                if (opponentProfileData != null && opponentProfileData.isOnline())
                {
                    isPlayingWithHumanOpponent = true;
                }
                // The bot flag is read whenever a current game exists, whether or not its opponent
                // profile is null or offline.
                isOpponentSmartBot = GameController.data.CurrentGame.Bot;
            }

            // With no recorded sighting (either value below 1), the prompt is out of cooldown once
            // 15 turns have been played against a non-human or smart-bot opponent, or once an hour
            // (3600 seconds) has passed since first launch.
            if (Game.LastMoveNotifPermissionPopupSeenAt < 1 || Game.LastSeenNotifPermissionPopupTimeStamp < 1)
            {
                // The 15-turn shortcut does not apply against an online human who is not a smart
                // bot; such a player waits for the one-hour rule instead.
                if ((!isPlayingWithHumanOpponent || isOpponentSmartBot) && Game.TotalTurnCount >= 15)
                    return false;

                if (PSUtil.GetCurrentTimestamp() >= (3600 + Game.FirstLaunchTime))
                    return false;

                // A fresh install inside its first hour with fewer than 15 qualifying turns stays
                // in cooldown.
                return true;
            }

            // Once the prompt has been seen, an online opponent who is also flagged as a bot
            // always keeps it in cooldown. Otherwise 40 turns must pass after the last sighting:
            // seen at turn 100, cooldown holds through turn 139 and ends at 140.
            if ((isPlayingWithHumanOpponent && isOpponentSmartBot) || Game.LastMoveNotifPermissionPopupSeenAt + 40 > Game.TotalTurnCount)
                return true;

            // After the turn gap, 259200 seconds (three days) must also pass after the last
            // sighting timestamp; both limits must be cleared for the result to be false.
            return Game.LastSeenNotifPermissionPopupTimeStamp + 259200 > PSUtil.GetCurrentTimestamp();
        }
    }

    public static bool IsRUXFlowEnabled
    {
        get { return LocalSessionDataManager.RuxFlowsEnabled; }
    }

    /// <summary>
    /// Each of these RUX move checks is false whenever RUX flows are disabled. When enabled, the
    /// check holds while the returning player's move count is at or below the matching Runtime
    /// limit; the limit itself is included.
    /// </summary>
    public static bool IsMovesConditionForAdsRUXSatisfied
    {
        get { return LocalSessionDataManager.RuxFlowsEnabled? LocalSessionDataManager.MovesPlayedByReturningPlayer <= Runtime.NoAdsMovesRUX : false; }
    }

    public static bool IsMovesConditionForPopupRUXSatisfied
    {
        get { return LocalSessionDataManager.RuxFlowsEnabled? LocalSessionDataManager.MovesPlayedByReturningPlayer <= Runtime.PopupAutoTriggerMovesRUX : false; }
    }

    public static bool IsMovesConditionForBotResponseLogicRUXSatisfied
    {
        get { return LocalSessionDataManager.RuxFlowsEnabled? LocalSessionDataManager.MovesPlayedByReturningPlayer <= Runtime.BotResponseTimeMovesRUX : false; }
    }

    /// <summary>
    /// For each screen type, the popups that may open on it. Each entry has a requirements
    /// predicate, a priority and, optionally, init arguments or an alternate callback. These are
    /// delegates, so conditions and priorities are evaluated each time they are called, not when
    /// this map is built.
    /// </summary>
    public static readonly Dictionary<Type, Dictionary<Type, PopupConfigData>> PopupConfigsMap = new Dictionary<Type, Dictionary<Type, PopupConfigData>> {
        {
            typeof(MpGameListV2), new Dictionary<Type, PopupConfigData>
            {
                {
                    typeof(BroadcastFtue), new PopupConfigData
                    {
                        requirements = () => BroadcastController.instance != null && BroadcastController.instance.CanShowBroadcastFtue(),
                        priority = () => 9,
                    }
                },
                {
                    typeof(BroadcastPanel), new PopupConfigData
                    {
                        requirements = () => BroadcastController.showBroadcastScrollPanel,
                        priority = () => 10,
                        initParameters = () => { return new object[] { BroadcastDataManager.BroadcastGamesToShow.Count, null, 0 }; },
                    }
                },
                {
                    typeof(DailyLoginPopup), new PopupConfigData
                    {
                        requirements = () => DailyLoginRewardsManager.CanShowDailyLoginRewardsPopup(),
                        priority = () => 5,
                        initParameters = () => { return new object[] { "main" }; },
                    }
                },
                {
                    typeof(ChristmasThemeDiscoveryPopup), new PopupConfigData
                    {
                        requirements = () => MpGameList.CanShowChristmasPopup().Key,
                        priority = () => 8,
                        initParameters = () => { return new object[] { MpGameList.CanShowChristmasPopup().Value }; },
                    }
                },
                {
                    typeof(VintageThemeRevealPopup), new PopupConfigData
                    {
                        requirements = () => VintageThemeRevealPopup.CanShowPopupOnMpGameList,
                        priority = () => 14,
                    }
                },
                
                {
                    typeof(WSEventTryPopup), new PopupConfigData
                    {
                        requirements = () => WSEventTryPopup.CanShowPopupOnMpGameList(),
                        priority = () => 15,
                    }
                },
                {
                    typeof(CCPAv3DataSharingPopup), new PopupConfigData
                    {
                        requirements = () => UIController.instance.CanShowOptOutPopup(),
                        priority = () => 4,
                    }
                },
                {
                    typeof(CharityPopup), new PopupConfigData
                    {
                        requirements = () => MpGameList.CanShowCharityPopup(),
                        priority = () => 6,
                    }
                },
                {
                    typeof(CharityRewardClaimPopup), new PopupConfigData
                    {
                        requirements = () => UIController.instance != null &&  UIController.instance.CanShowCharityRewardClaimPopup,
                        priority = () => 7,
                    }
                },
                {
                    typeof(EventToasterPopup), new PopupConfigData
                    {
                        requirements = () => EventToasterPopup.CanShowPopup(),
                        priority = () => 21,
                    }
                },
                {
                    typeof(InstagramPopup), new PopupConfigData
                    {
                        requirements = () => InstagramQuestManager.CanShowPopup(),
                        priority = () => 20,
                    }
                },
                {
                    typeof(MysteryBoxDescPopup), new PopupConfigData
                    {
                        requirements = () => MpGameList.CheckAndShowInvitePopup(),
                        priority = () => 12,
                        initParameters = () => { return new object[] {4,""}; },
                    }
                },
                {
                    typeof(MysteryBoxIntroPopup), new PopupConfigData
                    {
                        requirements = () => MpGameList.canShowMysteryBoxIntroPopup(),
                        priority = () => 18,
                    }
                },
                {
                    typeof(PrivacyPolicyPopup), new PopupConfigData
                    {
                        requirements = () => Library.PrivacyPolicy.RecheckAndTriggerPrivacyPolicy(),
                        priority = () => 1,
                    }
                },
                {
                    typeof(QuestDescription), new PopupConfigData
                    {
                        requirements = () => UIController.instance.CheckForQuestDescPopup(),
                        priority = () => 16,
                        initParameters = () => { return new object[] { WeeklyQuests.CurrentQuest, true }; },
                    }
                },
                {
                    typeof(RatePopupV2), new PopupConfigData
                    {
                        requirements = () => RatePopupV2.CheckForRateUsPopup(),
                        priority = () => 19,
                    }
                },
                {
                    typeof(ReturningPlayer), new PopupConfigData
                    {
                        requirements = () => ReturningPlayer.CheckForReturningPlayer(),
                        priority = () => 13,
                    }
                },
                {
                    typeof(IosIdfaEmptyPopup), new PopupConfigData
                    {
                        priority = () => 2,
                        requirements = () => { return true;},
                        alternateCallback = IosIdfaEmptyPopup.TriggerIDFAPopupOnMpGameList,
                    }
                },
            }
        },
        {
            typeof(GameboardScreen), new Dictionary<Type, PopupConfigData> {
                {
                    typeof(SmartBotAnimationPopup), new PopupConfigData
                    {
                        requirements = () => GameController.IsCurrentGameInProgress && !GameController.turnPlayedOnGameboard && GameController.currentGame.IsSmartBotGame() && Game.SmartBotAlreadySetToSleep && !GameController.currentGame.IsMiniGame() && !GameController.currentGame.isMyMove() ,
                        priority = () => 1,
                    }
                },
                {
                    typeof(W2ETileRackGameAccept), new PopupConfigData
                    {
                        requirements = () => W2ETileRackGameAccept.CanShowPopupOnGameboard(),
                        priority = () => 2,
                        alternateCallback = W2ETileRackGameAccept.RaiseOnShowW2ETileRackPopup,
                    }
                },
                {
                    typeof(IosIdfaEmptyPopup), new PopupConfigData
                    {
                        priority = () => 3,
                        requirements = () => { return !GameController.turnPlayedOnGameboard; },
                        alternateCallback = IosIdfaEmptyPopup.TriggerIDFAPopupOnGameboard,
                    }
                },
                {
                    typeof(SourceSurveyPopupV2), new PopupConfigData
                    {
                        requirements = () => !GameController.turnPlayedOnGameboard && IosIdfaV3.CheckAndShowSourceSurvey(),
                        priority = () => 4,
                    }
                },
                {
                    typeof(DailyLoginPopup), new PopupConfigData
                    {
                        requirements = () => !GameController.turnPlayedOnGameboard && DailyLoginRewardsManager.CanShowDailyLoginRewardsPopup() && Game.DauDays - LocalSessionDataManager.LastPowerupUsedDauDay <= 1,
                        priority = () => 5,
                        initParameters = () => { return new object[] { "game_board" }; },
                    }
                },
                {
                    typeof(ChristmasThemeDiscoveryPopup), new PopupConfigData
                    {
                        requirements = () => !GameController.turnPlayedOnGameboard && ChristmasThemeDiscoveryPopup.CanShowChristmasPopupOnGameboard(),
                        priority = () => 6,
                        initParameters = () => { return new object[] { ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM_EXPIRED }; },
                    }
                },
                {
                    typeof(SubscriptionPopup), new PopupConfigData
                    {
                        requirements = () => !GameController.turnPlayedOnGameboard && SubscriptionPopup.CanShowSubscriptionPopupOnGameboard(),
                        priority = () => 7,
                    }
                },
                {
                    typeof(LeaderboardIntroPopupGameboardV2), new PopupConfigData
                    {
                        requirements = () => LeaderboardIntroPopupGameboardV2.GetRequirements(),
                        priority = () => LeaderboardIntroPopupGameboardV2.GetPriority(),
                        initParameters = () =>  LeaderboardIntroPopupGameboardV2.GetInitParameters(),
                    }
                },

                {
                    typeof(BerserkPopup), new PopupConfigData
                    {
                        requirements = () => BerserkPopup.GetRequirements(),
                        priority = () => 11,
                        alternateCallback = () => BerserkPopup.GetAlternateCallback(),
                    }
                },
                {
                    typeof(Bubble), new PopupConfigData
                    {
                        requirements = () => !GameController.turnPlayedOnGameboard && Bubble.CanShowBubbleOnGameboard(),
                        priority = () => 12,
                        alternateCallback = Bubble.RaiseOnShowBubbles,
                    }
                },
                {
                    typeof(GameboardEmptyPopup), new PopupConfigData
                    {
                        priority = () => 13,
                        requirements = () => { return !GameController.turnPlayedOnGameboard; },
                        alternateCallback = GameboardEmptyPopup.PerformWhenNoPopupShown,
                    }
                },
                {
                    typeof(LevelUpScreen), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && GameController.IsCurrentGameInProgress && LevelProgressionManager.ManagerData.ShowLevelUpScreen && LevelProgressionManager.IsFeatureOn,
                        priority = () => 30,
                    }
                },
                {
                    typeof(PlpLevelUp1), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && PlpLevelUp1.CanShow() && LevelProgressionManager.IsFeatureOn,
                        priority = () => 31,
                    }
                },
                {
                    typeof(BroadcastGameboardPopup), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && GameController.currentGame != null && GameController.currentGame.IsBroadcastInitatedGame(),
                        priority = () => 32,
                        initParameters = () => new object[] {GameController.currentGame}
                    }
                },
                {
                    typeof(MysteryBoxRewardPopup), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && GameController.data != null && GameController.data.WillShowMysteryBoxRewardPopup,
                        priority = () => 33,
                        alternateCallback = () => {
                            // Checked again inside the callback because data may be cleared
                            // between evaluating the requirement and running the callback.
                            if(GameController.data != null)
                            {
                                GameController.data.ShowMysteryBoxRewardPopup ();
                            }
                        }
                    }
                },
                {
                    typeof(QuestDescription), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && BingoPopup.DoOnClose != null && BingoPopup.DoOnClose.GetInvocationList ().Contains (new Action (GameController.ShowQuestCompletePopup)),
                        priority = () => 34,
                        alternateCallback = () => { 
                            GameController.ShowQuestCompletePopup(); 
                            // Clearing the beginner quest after showing the popup keeps this entry
                            // from matching the same completion again.
                            BingoPopup.beginnerQuest = null;
                        },
                    }
                },
                {
                    typeof(DailyQuestAutoClaimPopup), new PopupConfigData
                    {
                        requirements = () => GameController.IsCurrentGameInProgress && GameController.CheckforDailyQuestAutoClaimPopup() && DailyQuestsManager.FetchCompletedDailyQuest() != null,
                        priority = () => GameController.turnPlayedOnGameboard ? 35 : 10,
                        initParameters = () => { return new object[] { DailyQuestsManager.FetchCompletedDailyQuest() }; },
                    }
                },
                {
                    typeof(DailyQuestsGameboardPopupVar1), new PopupConfigData
                    {
                        requirements = () => GameController.IsCurrentGameInProgress && (DailyQuestsManager.CanShowDqAutoPopupVar1() || DailyQuestsManager.CanShowDailyQuestReminderNotif()),
                        priority = () => GameController.turnPlayedOnGameboard ? 36: 9,
                        initParameters = () => { return new object[] { false }; },
                    }
                },
                {
                    typeof(WSEventTryPopup), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && WSEventTryPopup.CanShowPopupOnGameBoard(),
                        priority = () => 37,
                    }
                },
                {
                    typeof(MiniPowerUpCard), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && GameController.IsCurrentGameInProgress && Economy.TotalCash >= PowerupDataManager.GetPowerupPurchaseValue ((PowerupTypes)GameController.powerupType) && !Game.MiniPowerupCardSeen && GameController.WillShowMiniPowerUpCardPopup(),
                        priority = () => 38,
                        initParameters = () => { return new object[] { GameController.powerupType }; },
                    }
                },
                {
                    typeof(ResponseTimeFtue), new PopupConfigData
                    {
                        requirements = ()=> GameController.turnPlayedOnGameboard && GameController.currentGame.TurnCount > 2 && ResponseTimeTraining.instance.ShowFtue && ResponseTimeTraining.instance.CanShowRespTimeTrainingFtue(GameController.currentGame),
                        priority = ()=> 39,
                        alternateCallback = ResponseTimeFtue.PopupManagerAlternateCallback,
                    }
                },
                {
                    typeof(ResponseTimePanel), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && BingoPopup.DoOnClose != null && BingoPopup.DoOnClose.GetInvocationList ().Contains (new Action (ResponseTimeTraining.instance.ShowResponseTimePanel)),
                        priority = () => 40,
                    }
                },
                {
                    typeof(BoosterEndedEmptyPopup), new PopupConfigData
                    {
                        priority = () => 41,
                        requirements = () => { return GameController.turnPlayedOnGameboard && GameController.data != null && GameController.data.ShouldShowBoosterEndNotif; },
                        alternateCallback = BoosterEndedEmptyPopup.PopupManagerAlternateCallback,
                    }
                },
                {
                    typeof(NoAdsOnInvitePopup), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && LocalSessionDataManager.CanShowNoAdsInvitePopup(),
                        priority = () => 42,
                    }
                },
                {
                    typeof(FbLoginPopup), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && FbLoginPopup.CanShowPopupOnGameboard(),
                        priority = () => 44,
                    }
                },
                {
                    typeof(StartMoreGames), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && StartMoreGames.CanShowStartMoreGamesPopup(),
                        priority = () => 45,
                        alternateCallback = StartMoreGames.PopupManagerAlternateCallback,
                    }
                },

                {
                    typeof(SpellTestIntroPopup), new PopupConfigData
                    {
                        requirements = () => SpellTestIntroPopup.CheckIfPopupCanBeTriggered(),
                        priority = () => 46,
                    }
                },
                {
                    typeof(EventPopupGb), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && EventPopupGb.CanShowPopupOnGameBoard() && GameController.currentGame.LastPlayedBy == UserWrapper.SyncId && Economy.Tickets <= 1 && GameController.data.CurrentGame.IsLastPlayedUserWordValid() && !GameController.data.CurrentGame.GameOver,
                        priority = () => 47,
                    }
                },
                {
                    typeof(EventPopupGbNormal), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && EventPopupGb.CanShowPopupOnGameBoard() && GameController.currentGame.LastPlayedBy == UserWrapper.SyncId && GameController.data.CurrentGame.IsLastPlayedUserWordValid() && !GameController.data.CurrentGame.GameOver,
                        priority = () => 48,
                    }
                },
                {
                    typeof(CreateBroadcastPopup), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && CreateBroadcastPopup.CanShowPopupOnGameboard(),
                        priority = () => 49,
                    }
                },
                {
                    typeof(BroadcastStartMoreGamesPopup), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && BroadcastStartMoreGamesPopup.CanShowPopupOnGameboard(),
                        priority = () => 50,
                    }
                },
                {
                    typeof(NextGamePanel), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && FTUE.AutoTriggerNewNextPanel && Experiments.NextGameAutoPopup == 0,
                        priority = () => 52,
                        alternateCallback = NextGamePanel.PopupManagerAlternateCallback,
                    }
                },
                {
                    typeof(NewNextGamePanel), new PopupConfigData
                    {
                        requirements = () => GameController.turnPlayedOnGameboard && NewNextGamePanel.CheckForEligibilty(),
                        priority = () => 53,
                    }
                },
            }
        },
    };
    /// <summary>
    /// A null type returns false instead of throwing.
    /// </summary>
    public static bool IsGlobalCooldownApplicableForPopup(Type popupScreen)
    {
        return popupScreen != null && PerformGlobalActionsAfterPopup.Contains(popupScreen);
    }
}
