/*
 * Runs the daily reward popup. Initialize keeps the first parameter as the tracking source when it
 * is a string, otherwise "main". It also records that the popup was seen and subscribes
 * ClaimTodaysReward to the static auto-grant event, which Hide removes again. The event therefore
 * claims only while a popup is open. The claim button and the event both go through
 * ClaimTodaysReward, which returns at once when CanClaimTodaysRewards is false.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily login rewards calendar, opened from the home list ("main"), the gameboard ("game_board")
/// or the store ("store"). Claiming grants today's reward through DailyLoginRewardsManager; a
/// subscriber's day-0 reward is claimed for them when RaiseOnAutoGrantSubscriberD0Reward is raised.
/// </summary>
public class DailyLoginPopup : PopupScreen
{
    /// <summary>
    /// Alliance is shown as "Word Reveal". A type missing from the map has no entry, so looking it
    /// up with the indexer throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<PowerupTypes, string> PowerupNameMap = new Dictionary<PowerupTypes, string>
    {
        { PowerupTypes.SuperSwap, "Super Swap" },
        { PowerupTypes.WordRadar, "Word Radar" },
        { PowerupTypes.Alliance, "Word Reveal" },
        { PowerupTypes.Booster, "Booster" },
    };

    private static Action onAutoGrantSubscriberD0Reward;

    public static void RaiseOnAutoGrantSubscriberD0Reward()
    {
        // With no popup subscribed, the null-conditional call does nothing, so it may be raised at
        // any time.
        onAutoGrantSubscriberD0Reward?.Invoke();
    }

    [SerializeField] private RectTransform panel;
    [SerializeField] private Image blackOverlay;

    private string source = "main";

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is string openedFrom)
        {
            source = openedFrom;
        }
        DailyLoginRewardsManager.Instance.UpdatePopupSeenDate();
        onAutoGrantSubscriberD0Reward += ClaimTodaysReward;
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // source tags every tracking event of this popup, so Initialize must set it before
        // PostShow and the buttons use it.
        Track.TrackCounter("dialog", source, "", "daily_reward", "view");
        DailyLoginRewardProgressBar.RaiseOnRefreshDailyLoginProgress();
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
    }

    public override void Hide()
    {
        onAutoGrantSubscriberD0Reward -= ClaimTodaysReward;
        base.Hide();
    }

    public void ClaimClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", source, "", "daily_reward", "claim");
        ClaimTodaysReward();
        CheckHide();
    }

    public void CloseClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", source, "", "daily_reward", "close");
        CheckHide();
    }

    private void ClaimTodaysReward()
    {
        DailyLoginRewardsManager manager = DailyLoginRewardsManager.Instance;
        if (!manager.CanClaimTodaysRewards())
        {
            return;
        }
        // Runs in a fixed order: streak reset check, calendar update, reward claim, then milestone
        // claims with true. The economy and progress-bar refreshes come last, so they reflect the
        // state after every claim.
        manager.CheckAndSetResetLoginStreak();
        manager.CheckAndUpdateCalenderDays();
        manager.CheckAndClaimReward();
        manager.CheckAndClaimMileStoneRewards(true);
        GameEvents.RaiseOnQuickRefreshEconomy();
        DailyLoginRewardProgressBar.RaiseOnRefreshDailyLoginProgress(true);
    }
}
