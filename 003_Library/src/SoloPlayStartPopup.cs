/*
 * Sets up the popup shown before a solo series game and starts that game in one of three ways:
 * free, paid with coins, or after a rewarded video. Initialize picks the start buttons and header
 * from the FTUE flag, the saved experiment and the current level. It then fills both profile
 * images and logs an impression. In FTUE mode every start button is hidden and a free game starts
 * by itself after a fixed delay. Each button handler tracks the tap, plays a sound, requires an
 * internet connection and then hands off to SoloPlayManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using WELREREN;

public class SoloPlayStartPopup : PopupScreen
{
    [SerializeField] private QuestPanelProfileImage yourProfile;
    [SerializeField] private QuestPanelProfileImage botProfile;
    [SerializeField] private WELRERENText coinsValue;
    [SerializeField] private Button startFreeButton;
    [SerializeField] private Button startCoinsButton;
    [SerializeField] private Button startW2EButton;

    [SerializeField] private GameObject notNowButton;
    [SerializeField] private WELRERENText headerText;

    [SerializeField] private GameObject soloFtuePanel;

    private bool isFtue = false;
    private const float FTUE_GAME_START_DELAY = 5f;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // When given, the first parameter must be a bool that marks the first-time flow. With no
        // parameters, isFtue keeps whatever value it already had.
        if (parameters.Length > 0)
        {
            isFtue = (bool) parameters[0];
            Logger.Log("FTUE = " + isFtue);
        }

        soloFtuePanel.SetActive(false);
        // The not-now button is hidden when the saved experiment is 8. The FTUE branch below also
        // hides it.
        notNowButton.SetActive(SoloPlayManager.ManagerData.SavedExperiment != 8);
        
        if(isFtue)
        {
            Track.TrackCounter("dialog", "", "", SPTrackNames.Page_FTUE, SPTrackNames.BannerClick_View, "", UserTriggeredType.System_triggered, "", "");
            startFreeButton.gameObject.SetActive(false);
            startCoinsButton.gameObject.SetActive(false);
            startW2EButton.gameObject.SetActive(false);
            soloFtuePanel.SetActive(true);
            notNowButton.SetActive(false);
            headerText.text = SPConstants.LETS_PLAY_TEXT;
            // Schedules AutoStartGame FTUE_GAME_START_DELAY seconds later, so the first-time
            // player enters a free game without pressing anything.
            Invoke(nameof(AutoStartGame), FTUE_GAME_START_DELAY);
        }
        else if (SoloPlayManager.ManagerData.SavedExperiment == 8)
        {
             
        }
        else if (SoloPlayManager.ManagerData.CurrentLevel < 1)
        {
            // Before level 1, only the free start is offered.
            startFreeButton.gameObject.SetActive(true);
            startCoinsButton.gameObject.SetActive(false);
            startW2EButton.gameObject.SetActive(false);
            headerText.text = SPConstants.LETS_PLAY_TEXT;
        }
        else
        {
            // Requests a rewarded video in advance, with 3f as its argument, for the watch-to-earn
            // button that is shown below.
            AdNetwork.instance.CheckAndRequestRewardedVideo(3f);
            startFreeButton.gameObject.SetActive(false);
            // The coins button starts visible only when the coins option is enabled.
            // CheckAndShowCoinsButton can still turn it on 1.5 seconds later.
            startCoinsButton.gameObject.SetActive(SoloPlayManager.IsSoloPlayCoinsOptionEnabled);
            StartCoroutine(nameof(CheckAndShowCoinsButton));
            startW2EButton.gameObject.SetActive(true);
            coinsValue.text = SPConstants.GAME_ENTRY_FEE.ToString();
            // Example: at level 4 the header is LETS_PLAY_TEXT_2_PREFIX followed by "4".
            headerText.text = SPConstants.LETS_PLAY_TEXT_2_PREFIX + SoloPlayManager.ManagerData.CurrentLevel.ToString();
        }

        yourProfile.Setup(UserWrapper.SyncId);

        var botInfo = SoloPlayManager.BotInfo;
        // BotInfo is read by string key. Its refid, pic and name entries feed the bot's profile
        // image.
        botProfile.Setup(botInfo["refid"], botInfo["pic"], botInfo["name"]);

        Track.TrackCounter("dialog", "", "", SPTrackNames.Page_Impression, SPTrackNames.View, SoloPlayManager.ManagerData.CurrentLevel.ToString(), "", "", "");

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Waits 1.5 seconds, then shows the coins button if no rewarded video and neither kind of
    /// interstitial has loaded. This leaves a paid start when no ad is available.
    /// </summary>
    private IEnumerator CheckAndShowCoinsButton()
    {
        yield return new WaitForSeconds(1.5f);
        if (!AdNetwork.IsVideoAdLoaded() && !AdNetwork.IsVideoInterstitialLoaded() && !AdNetwork.IsStaticInterstitialLoaded())
        {
            startCoinsButton.gameObject.SetActive(true);
        }
    }

    public override void DoBeforeHide()
    {
        // Stops CheckAndShowCoinsButton so it cannot turn on the coins button after the popup
        // starts hiding.
        StopAllCoroutines();
        base.DoBeforeHide();
    }

    private void AutoStartGame()
    {
        // Passes true to StartNewGameFree, while the free button's path uses the default.
        SoloPlayManager.StartNewGameFree(true);
    }

    public void OnStartFreePressed()
    {
        Track.TrackCounter("dialog", "", "", "solo_series", "play_free", SoloPlayManager.ManagerData.CurrentLevel.ToString(), "", "", "");
        SoundController.data.playTap();

        // Without internet, the in-play notice appears and no game starts. The tap has already
        // been tracked and its sound played.
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif();
            return;
        }
        SoloPlayManager.StartNewGameFree();
    }

    public void OnStartCoinsPressed()
    {
        Track.TrackCounter("dialog", "", "", "solo_series", "play", SoloPlayManager.ManagerData.CurrentLevel.ToString(), "", "", "");
        SoundController.data.playTap();

        if(!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif();
            return;
        }
        SoloPlayManager.StartNewGameCoins();    
    }

    public void OnStartVideoPressed()
    {
        Track.TrackCounter("dialog", "", "", "solo_series", "w2e", SoloPlayManager.ManagerData.CurrentLevel.ToString(), "", "", "");
        Track.TrackCounter("dialog", "", "", "w2e", "click", "solo_series", "", "", "");
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif();
            return;
        }
        // Clearing the callback first drops any handler left over from an earlier video, so a
        // finished video starts only the solo game.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += SoloPlayManager.StartNewGamePostVideo;
        bool res = AdNetwork.instance.CheckAndShowRewardedVideo();
        if (!res)
        {
            // When no video can be shown, the callback is cleared again so a later video does not
            // start a solo game, and the user is told to retry.
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "solo_series", "", "", "");
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "solo_series", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "success", "solo_series", "", "", "");
        }
        
        // Logs the internet source on every attempt that passed the connectivity check, whether or
        // not the video was shown.
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource(), "", "", "", "", "");
    }

    public void OnNotNowPressed()
    {
        Track.TrackCounter("dialog", "", "", "solo_series", "close", SoloPlayManager.ManagerData.CurrentLevel.ToString(), "", "", "");
        // Closes through the same path as the hardware back button.
        HardwareBackButtonPressed();
    }
}
