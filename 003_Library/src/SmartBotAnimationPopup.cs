using System.Collections;
using UnityEngine;
using WellaLor;

/// <summary>
/// Covers the board while the smart bot plays its move. PostShow pauses the game, marks a bot move
/// in progress and plays the clip, whose callback hides the popup; DoBeforeHide undoes the pause,
/// marks a word animation in progress and cancels placed letters. The static
/// onFinishCloseAnimationPanel lets other code hide the popup; it is subscribed in Awake and
/// removed in OnDisable. The wake-up button shows a rewarded video whose success callback ends the
/// sleeping timer.
/// </summary>
public class SmartBotAnimationPopup : PopupScreen
{
    [SerializeField] private AnimationClip smartBotAnimation;

    [SerializeField] private GameObject animationPanel;
    [SerializeField] private GameObject sleepingAnimationPanel;

    [SerializeField]
    private Timer sleepingTimer;

    public static System.Action onFinishCloseAnimationPanel;

    /// <summary>
    /// Raises the static event only when there is at least one subscriber.
    /// </summary>
    public static void RaiseOnFinishCloseAnimationPanel()
    {
        if (onFinishCloseAnimationPanel != null)
            onFinishCloseAnimationPanel();
    }

    private void Awake()
    {
        onFinishCloseAnimationPanel += OnFinishCloseAnimationPanel;
    }

    private void OnEnable()
    {
        // Moves this popup to the bottom of its siblings, then the spell test button beneath it;
        // DoBeforeHide moves the button back on top.
        transform.SetAsFirstSibling();

        if (SpellTestButton.instance != null)
        {
            SpellTestButton.instance.transform.SetAsFirstSibling();
        }
    }

    public void SuccessfulRewardedVideoWatched()
    {
        // A wake-up time of 1 and a zeroed last-check time let the next smart-bot check wake the
        // bot; the timer's final time is set to 1 and the nap-over notification is removed, since
        // it is no longer needed.
        Game.SmartBotWakeupTime = 1;
        UIController.instance.lastCheckAndWakeUpSmartBotTime = 0;

        sleepingTimer.finalTime = 1;
        LocalNotification.UnscheduleSoloBotNapTimeOverNotif();
    }

    public void WakeUpButtonClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        // Clears earlier handlers so that only this popup's reward callback runs for the video.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += SuccessfulRewardedVideoWatched;

        bool isVideoAvailable = AdNetwork.instance.CheckAndShowRewardedVideo();
        if (isVideoAvailable == false)
        {
            // With no video available, the handler is removed again, so a later video elsewhere
            // does not wake the bot.
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "bot_sleeping");
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "bot_sleeping");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "success", "bot_sleeping");
        }

        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource(), "");
    }

    public override void PostShow()
    {
        animationPanel.SetActive(true);
        sleepingAnimationPanel.SetActive(false);
        PlaySmartBotAnimation(animationPanel, () =>
        {
            CheckHide();
        });

        GameBoardTopHUD.RaiseOnLastPlayedWordChanged("Bot is thinking...", true);
        GameController.data.BotMoveInProgress = true;
        GameController.data.paused = true;
    }

    private void OnTimerEnd()
    {
        // Unsubscribes itself so the timer triggers this handler only once.
        sleepingTimer.OnTimerEnd -= OnTimerEnd;
        animationPanel.SetActive(true);
        sleepingAnimationPanel.SetActive(false);
        PlaySmartBotAnimation(animationPanel, () =>
        {
            CheckHide();
        });

        GameBoardTopHUD.RaiseOnLastPlayedWordChanged("Bot is thinking...", true);
    }

    private IEnumerator ReOpenAfterEof()
    {
        yield return new WaitForEndOfFrame();
        PSScreenManager.ShowPopup<SmartBotAnimationPopup>();
    }

    private void PlaySmartBotAnimation(GameObject animationPrefab, System.Action callback)
    {
        // The clip plays on animationPrefab with this GameObject as its owner, and the callback
        // runs when the animation finishes.
        AnimationManager.Style.PlayAnimationClipOnGoAndDestroy(smartBotAnimation, animationPrefab, gameObject, callback);
    }

    public void OnFinishCloseAnimationPanel()
    {
        CheckHide();
    }

    public override void DoBeforeHide()
    {
        GameController.data.paused = false;
        GameController.data.BotMoveInProgress = false;
        GameController.wordAnimInProgress = true;
        GameController.data.CancelLetters();

        if (SpellTestButton.instance != null)
        {
            SpellTestButton.instance.transform.SetAsLastSibling();
        }
    }

    public override void HardwareBackButtonPressed()
	{
	}

    private void OnDisable()
    {
        onFinishCloseAnimationPanel -= OnFinishCloseAnimationPanel;
    }
}
