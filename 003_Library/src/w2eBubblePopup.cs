/*
 * Offers a powerup in exchange for watching a rewarded video. Initialize reads an int from its
 * first parameter, picks the powerup type by experiment group, and then either shows the popup or
 * starts the video at once with the visuals hidden, which it does when the auto-watch tick is set
 * and an earlier view is recorded. WatchNowClicked hides the popup, registers
 * GrantPowerupForWatchingRewardedVideo on the ad network's success delegate and requests a video.
 * That handler computes the quantity from remote multipliers, adds the powerups and opens a
 * claim-animation popup. The tick is stored in BubblePopDataManager.showVideoCheck, where 0 means
 * checked.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using WellaLor;

using UnityEngine;
using UnityEngine.UI;

public class w2eBubblePopup : PopupScreen
{
    // Inspector References

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private WELRERENImage backgroundOverlay;

    [SerializeField]
    private WELRERENImage powerUpImage;

    [SerializeField]
    private Button toggleButton;

    [SerializeField]
    private WELRERENImage toggleTick;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Button watchButton;

    [SerializeField]
    private Sprite superswapSprite;

    [SerializeField]
    private Sprite wordradarSprite;

    [SerializeField]
    private Sprite allianceSprite;

    // Data
    private PowerupTypes powerUpType;

    /// <summary>
    /// Passed in as parameters[0]; it only feeds the choice of reward type, not the granted
    /// quantity.
    /// </summary>
    private int powerUpValue;

    /// <summary>
    /// False when the video starts automatically, so that path logs no click.
    /// </summary>
    private bool sendClickTracking = true;

    // POPUP SCREEN OVERRIDE

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The first parameter must be a boxed int; any other type makes this cast throw.
        powerUpValue = (int)parameters[0];

        // Experiment groups 1 and 2 use the general powerup reward pick; other groups base the
        // pick on the last-used powerup.
        if (Experiments.BubblePop == 1 || Experiments.BubblePop == 2)
        {
            powerUpType = PowerupDataManager.GetPowerupReward();
        }
        else
        {
            powerUpType = BubblePopDataManager.GetRewardPowerupOnLastUsed(powerUpValue);
        }

        // A checked tick (0) together with a recorded earlier view skips the popup: the panel and
        // overlay are hidden and the video starts without click tracking.
        if (BubblePopDataManager.showVideoCheck == 0 && BubblePopDataManager.lastW2ePopupSeenAt != 0)
        {
            backgroundOverlay.gameObject.SetActive(false);
            panel.SetActive(false);
            sendClickTracking = false;
            WatchNowClicked();
        }
        else
        {
            sendClickTracking = true;
            SetUpPopupData();
        }

        return base.Initialize(parameters);
    }

    private void SetUpPopupData()
    {
        powerUpImage.sprite = PowerupUIManager.LoadPowerupSprite(powerUpType, false);
        SetCheckState();
        Track.TrackCounter("dialog", "", "", "bubble_w2e", "view", "", "", "", "");
        // Called only when the popup is actually shown, so an auto-started video does not update
        // the view data.
        BubblePopDataManager.UpdateDataAfterW2ePopupView();
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, backgroundOverlay);
    }

    public void WatchNowClicked()
    {
        if (sendClickTracking)
        {
            Track.TrackCounter("dialog", "", "", "bubble_w2e", "click", "bubble", "", "", "");
        }
        SoundController.data.playTap();
        // Hidden before the connectivity check, so the popup closes even when no video can be
        // shown.
        CheckHide();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        // Clearing and then adding leaves a single grant handler, so one completed video grants
        // one reward.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += new AdNetwork.RewardedVideoWatchSuccessful(GrantPowerupForWatchingRewardedVideo);

        var isShowingRewardedVideo = AdNetwork.instance.CheckAndShowRewardedVideo();

        if (!isShowingRewardedVideo)
        {
            // Cleared again on failure, so a video that completes later does not call this grant.
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "bubble", "", "", "");
            return;
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "success", "bubble", "", "", "");
        }
    }

    private void GrantPowerupForWatchingRewardedVideo()
    {
        // Cleared at once so that a second success event cannot grant twice.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "bubble", "", "", "");
        List<double> powerUpValue_list = BubblePopDataManager.PspnBubblePopRewardMultiplier;
        // The base quantity is element 1 of the remote multiplier list; Convert.ToInt32 rounds it
        // to the nearest integer.
        int grantQuant = Convert.ToInt32(powerUpValue_list[1]);
        if (Game.GetLastTenDauDays() < BubblePopDataManager.PspnBubblePopForLowEngagedUsers)
        {
            if (Game.DaysSinceInstall > 10)
                grantQuant = (int)BubblePopDataManager.PspnBubblePopRewardMultipleForLowEngaged[1] * grantQuant;
        }
        // Booster grants are not tracked, and types without a case grant nothing.
        switch (powerUpType)
        {
            case PowerupTypes.SuperSwap:
                Track.TrackCounter("super_swap", "earn", "bubble_w2e", "", Game.PowerupSuperSwapCount.ToString(), grantQuant.ToString(), "", "", "");
                PowerupDataManager.AddPowerups(PowerupTypes.SuperSwap, grantQuant);
                ShowPowerupRewardAnimation(PowerupTypes.SuperSwap, grantQuant);
                break;
            case PowerupTypes.WordRadar:
                Track.TrackCounter("word_radar", "earn", "bubble_w2e", "", Game.PowerupWordRadarCount.ToString(), grantQuant.ToString(), "", "", "");
                PowerupDataManager.AddPowerups(PowerupTypes.WordRadar, grantQuant);
                ShowPowerupRewardAnimation(PowerupTypes.WordRadar, grantQuant);
                break;
            case PowerupTypes.Alliance:
                Track.TrackCounter("alliance", "earn", "bubble_w2e", "", Game.PowerupAllianceCount.ToString(), grantQuant.ToString(), "", "", "");
                PowerupDataManager.AddPowerups(PowerupTypes.Alliance, grantQuant);
                ShowPowerupRewardAnimation(PowerupTypes.Alliance, grantQuant);
                break;
            case PowerupTypes.Booster:
                PowerupDataManager.AddPowerups(PowerupTypes.Booster, grantQuant);
                ShowPowerupRewardAnimation(PowerupTypes.Booster, grantQuant);
                break;
        }
    }

    private void ShowPowerupRewardAnimation(PowerupTypes powerupType, int earnCount)
    {
        // This is the target the claim animation moves to. For Booster it stays null when no
        // GameboardLbScore instance exists, and the popup still opens with null.
        RectTransform movingObject = null;
        if (powerupType == PowerupTypes.WordRadar)
        {
            movingObject = PowerupManager.instance.wordRadarPowerup.transform as RectTransform;
        }

        if (powerupType == PowerupTypes.SuperSwap)
        {

            movingObject = PowerupManager.instance.superSwapPowerup.transform as RectTransform;
        }

        if (powerupType == PowerupTypes.Alliance)
        {
            movingObject = PowerupManager.instance.alliancePowerup.transform as RectTransform;
        }

        if (powerupType == PowerupTypes.Booster)
        {
            if (GameboardLbScore.instance != null)
            {
                // SetupPanel is called before Booster is read, so the target comes from the panel
                // after setup.
                GameboardLbScore.instance.SetupPanel();
                movingObject = GameboardLbScore.instance.Booster as RectTransform;
            }
        }

        PSScreenManager.ShowPopup<StorePowerupClaimAnimation>(earnCount, powerupType, movingObject);
    }

    private void SetCheckState()
    {
        // The tick is visible when showVideoCheck is 0, the value that lets a later show start the
        // video directly.
        toggleTick.gameObject.SetActive(BubblePopDataManager.showVideoCheck == 0);
    }

    public void ToggleCheckState()
    {
        SoundController.data.playTap();
        // Flips between 0 (checked) and 1 (unchecked), logs the new state, then refreshes the
        // tick.
        if (BubblePopDataManager.showVideoCheck == 0)
        {
            BubblePopDataManager.showVideoCheck = 1;
            Track.TrackCounter("dialog", "", "", "bubble_w2e", "uncheck", "", "", "", "");
        }
        else
        {
            BubblePopDataManager.showVideoCheck = 0;
            Track.TrackCounter("dialog", "", "", "bubble_w2e", "check", "", "", "", "");
        }

        SetCheckState();
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "bubble_w2e", "close", "", "", "", "");
        SoundController.data.playTap();
        CheckHide();
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // outroCallback runs only after the close tween completes.
        AnimationManager.Style.CloseSlideupPopupNew(panel, backgroundOverlay).OnComplete(outroCallback.Invoke);
    }
}
