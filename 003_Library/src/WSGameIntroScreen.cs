/*
 * Intro screen for a mini-game event whose id comes in the first parameter. PostShow fills the
 * coin counter, rewards, banner and ticket bar, and wires the play button to one of three entry
 * paths: a ticket if any, else coins if the player has more than the ticket coin price, else a
 * rewarded video. Each path first requires internet, then pays and calls GameStart, which tracks
 * the play, allocates the user to the event and creates a new word-strike game. The video path has
 * two steps: the video success callback shows a ticket claim animation, and a ticket is consumed
 * and the game started only when OnTicketAnimationComplete is raised.
 */
using System;
using System.Collections;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class WSGameIntroScreen : TweenedScreen
{
    [SerializeField] private GameObject useTicket;
    [SerializeField] private GameObject useCoins;
    [SerializeField] private GameObject useWatchAd;
    [SerializeField] private CoinsCounterObj coinCounter;
    [SerializeField] private TicketProgressBar ticketProgressBar;
    [SerializeField] private Button playNow;
    [SerializeField] private WSBanner banner;
    [SerializeField] private WELRERENText[] rewardValues;
    [SerializeField] private GameObject thanksButton;
    [SerializeField] private WELRERENText rewardForRemainingPos;
    [SerializeField] private GameObject reward4To10Panel;
    [SerializeField] private LayoutElement rewardPanel;

    /// <summary>
    /// Rich-text suffix for the top three reward labels; the remaining-position text uses the plain
    /// coinsRemainingPos instead.
    /// </summary>
    private string coins = " <size=35>COINS";
    private string coinsRemainingPos = " coins";
    private int eventId;
    private string miniGame;
    private GameObject ticketRewardAnimationObject;

    /// <summary>
    /// Static event, raised through RaiseOnTicketAnimationComplete, that the video path listens to
    /// once before starting the game.
    /// </summary>
    public static Action OnTicketAnimationComplete;
    public static void RaiseOnTicketAnimationComplete()
    {
        OnTicketAnimationComplete?.Invoke();
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        eventId = (int)parameters[0];
        // The mini-game enum name is kept as a tracking label for the events this screen reports.
        miniGame = ((MiniGameType)EventsDataManager.EventsMap[eventId].MiniGameId).ToString();
        Track.TrackCounter("dialog", "", "", "mini_intro", "view", eventId.ToString(), miniGame, "", "");
        return base.Initialize();
    }

    public override void PostShow()
    {
        coinCounter.Init();
        CheckPlayConditions();
        RewardSetUp();
        banner.Init(eventId, MiniGameStatus.LIVE);
        ticketProgressBar.Setup();
    }

    private void CheckPlayConditions()
    {
        if (EventsDataManager.EventsMap[eventId].IsLive())
        {
            playNow.gameObject.SetActive(true);
            thanksButton.SetActive(false);

            if (Economy.Tickets > 0)
            {
                useTicket.SetActive(true);
                useCoins.SetActive(false);
                useWatchAd.SetActive(false);
                playNow.onClick.AddListener(TicketsPlayNow);
            }
            else if (Economy.TotalCash > Runtime.TicketCoinValue)
            {
                useTicket.SetActive(false);
                useCoins.SetActive(true);
                useWatchAd.SetActive(false);
                // The first child of the coins option shows the price.
                useCoins.transform.GetChild(0).GetComponent<WELRERENText>().text = Runtime.TicketCoinValue.ToString();
                playNow.onClick.AddListener(CoinsPlayNow);
            }
            else
            {
                useTicket.SetActive(false);
                useCoins.SetActive(false);
                useWatchAd.SetActive(true);
                playNow.onClick.AddListener(WatchAdPlayNow);
            }
        }
        else
        {
            // An event that is no longer live hides play and shows only the thanks button.
            playNow.gameObject.SetActive(false);
            thanksButton.SetActive(true);
        }
    }
    private void TicketsPlayNow()
    {
        SoundController.data.playTap();
        if(!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Economy.TicketConsumed("word_strike", "event_play");
        GameStart();
    }

    private void CoinsPlayNow()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        // Cash is subtracted, the spend is tracked with the new balance, and the economy display
        // is asked to refresh before the game starts.
        Economy.SubtractCash(Runtime.TicketCoinValue);
        Track.TrackCounter("cash", "spend", "event_play", eventId.ToString(), Economy.TotalCash.ToString(), Runtime.TicketCoinValue.ToString(), "", "", "");
        GameEvents.RaiseOnQuickRefreshEconomy();

        GameStart();
    }

    IEnumerator WaitForAction()
    {
        yield return new WaitForSecondsRealtime(2f);
    }

    private void WatchAdPlayNow()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("dialog", "", "", "w2e", "click", "event_play", "", "", "");
        // Clearing the callback before subscribing drops handlers left from earlier attempts, so
        // one success triggers only this screen's reward animation.
        AdNetwork.rewardedVideoWatchSuccessful = null;//flushing previous value
        AdNetwork.rewardedVideoWatchSuccessful += ShowPowerupRewardAnimation;

        var isShown = AdNetwork.instance.CheckAndShowRewardedVideo();
        // If no video could be shown, the callback is cleared again, the player is sent to the
        // store and the failure is tracked.
        if (!isShown)
        {
            AdNetwork.rewardedVideoWatchSuccessful = null;//flushing previous value
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
            UIController.instance.ShowStoreScreen();
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "event_play", "", "", "");
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "event_play", "", "", "");
            return;
        }

        // Success here means the video was shown, not that the reward was earned.
        Track.TrackCounter("dialog", "", "", "w2e", "success", "event_play", "", "", "");
    }

    private void StartGameAfterAdWatched()
    {
        // Unsubscribing first means a later animation-complete raise cannot start a second game.
        OnTicketAnimationComplete -= StartGameAfterAdWatched;
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "event_play", "", "", "");
        Economy.TicketConsumed("", "event_play");
        GameStart();
    }

    private void ShowPowerupRewardAnimation()
    {
        // Cleared so a repeated success report cannot show a second animation.
        AdNetwork.rewardedVideoWatchSuccessful = null;//flushing previous value

        OnTicketAnimationComplete += StartGameAfterAdWatched;
        PSScreenManager.ShowPopup<StorePowerupClaimAnimation>(1, PowerupTypes.WordRadar,ticketProgressBar.GetComponent<RectTransform>(), true, true);
    }

    private void GameStart()
    {
        Track.TrackCounter("dialog", "", "", "mini_intro", "play", eventId.ToString(), miniGame, "", "");
        EventsDataManager.AllocateUser(EventsDataManager.EventsMap[eventId]);
        WordStrikeManager.Instance.CreateNewGame();
        BottomButtonPanel.HideEventsLiveJewel();
    }

    public void backButtonPressed()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "mini_intro", "back", eventId.ToString(), miniGame, "", "");
        PSScreenManager.BackActionOnFocus();
    }

    private void RewardSetUp()
    {
        var coinReward = Runtime.WordStrikeRewards;

        rewardValues[0].text = coinReward[(int)WordStrikeGraphRewardValues.RANK_ONE] + coins;
        rewardValues[1].text = coinReward[(int)WordStrikeGraphRewardValues.RANK_TWO] + coins;
        rewardValues[2].text = coinReward[(int)WordStrikeGraphRewardValues.RANK_THREE] + coins;

        // The entry after RANK_THREE is the reward for every remaining position. If it is
        // positive, its panel is shown and the reward panel grows to 700, so a value of 50 reads
        // "50 coins"; otherwise the panel is hidden and the height set to 500.
        if(coinReward[(int)WordStrikeGraphRewardValues.RANK_THREE+1] > 0)
        {
            rewardForRemainingPos.text = coinReward[(int)WordStrikeGraphRewardValues.RANK_THREE+1] + coinsRemainingPos;
            reward4To10Panel.SetActive(true);
            rewardPanel.preferredHeight = 700;
        }
        else
        {
            reward4To10Panel.SetActive(false);
            rewardPanel.preferredHeight = 500;
        }
    }

}
