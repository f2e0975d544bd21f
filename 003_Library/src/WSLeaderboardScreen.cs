/*
 * Event leaderboard screen. Initialize receives the sorted score list, the event id, the event
 * status and an optional tracking tag. PostShow then sets up the coin counter, ticket bar and
 * banner, and lays out one panel per entry across three rank containers. It also picks the
 * play-button variant, starts the ticket refill countdown and scrolls to the user's row. Play Now
 * spends a ticket, else coins, else offers a rewarded ad; after a watched ad, a reward animation
 * runs and its completion hook starts the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using WELREREN;
using TMPro;
using Object = UnityEngine.Object;

public class WSLeaderboardScreen : TweenedScreen
{
    [SerializeField]
    private RectTransform            top3Container;
    [SerializeField]
    private RectTransform            rank4To10Container;
    [SerializeField]
    private RectTransform            rank11ToRestContainer;
    [SerializeField]
    private GameObject               wsLeaderboardPanel;
    [SerializeField]
    private CoinsCounterObj          coinsCounterObj;
    [SerializeField]
    private GameObject               useTicket;
    [SerializeField]
    private GameObject               useCoins;
    [SerializeField]
    private GameObject               useAds;
    [SerializeField]
    private WELRERENText                 playNowCoinsCount;
    [SerializeField]
    private TicketProgressBar        _progressBar;
    [SerializeField]
    private WSBanner                 banner;
    [SerializeField]
    private GameObject               playbutton;
    [SerializeField]
    private GameObject               thanksButton;
    [SerializeField]
    private ScrollRect               scrollRect;
    [SerializeField]
    private RectTransform            content;
    [SerializeField]
    private Timer                    ticketRefillTime;
    [SerializeField]
    private GameObject               rank4To10Header;

    /// <summary>
    /// Pairs of user ref id and score, already in rank order, so index 0 is rank 1.
    /// </summary>
    private List<KeyValuePair<string, int>> leaderboardScores = new List<KeyValuePair<string, int>>();
    private int                             eventId;
    private MiniGameStatus                  status;
    /// <summary>
    /// Tracking tag from the optional fourth parameter; it stays empty when none is given.
    /// </summary>
    private string                          trackC = string.Empty;

    /// <summary>
    /// Raised when the ticket reward animation finishes. StartGameAfterAdWatched subscribes to it
    /// only after a successful ad.
    /// </summary>
    public static System.Action      OnTicketAnimationComplete;

    private GameObject               ticketRewardAnimationObject;

    public static void RaiseOnTicketAnimationComplete()
    {
        OnTicketAnimationComplete?.Invoke();
    }

    /// <summary>
    /// Parameter order is score list, event id, MiniGameStatus, then an optional string. The casts
    /// throw if the id or status is missing or of another type, and the `as` casts give null on a
    /// wrong type.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        leaderboardScores      = parameters[0] as List<KeyValuePair<string, int>>;
        eventId                = (int) parameters[1];
        status                 = (MiniGameStatus) parameters[2];

        if (parameters.Length > 3)
        {
            trackC = parameters[3] as string;
        }

        return base.Initialize(parameters);
    }

    private void OnEnable()
    {
        GameEvents.OnTicketCountChanged += SetTicketRefillText;
        // When the countdown reaches the next refill time, Economy checks and refills tickets. A
        // ticket-count change then reruns SetTicketRefillText.
        ticketRefillTime.OnTimerEnd     += Economy.CheckAndRefillTickets;
    }

    private void OnDestroy()
    {
        GameEvents.OnTicketCountChanged -= SetTicketRefillText;
        ticketRefillTime.OnTimerEnd     -= Economy.CheckAndRefillTickets;
    }

    public override void PostShow()
    {
        coinsCounterObj.Init();
        _progressBar.Setup();
        banner.Init(eventId, status);
        SetupPanels();
        SetupPlayButton();
        SetTicketRefillText();
        Track.TrackCounter("dialog", "", trackC, "event_leaderboard", "view", eventId.ToString(), "word_strike");
    }

    private void SetTicketRefillText()
    {
        // Hidden by default. It shows a countdown to the next refill only while tickets are below
        // the maximum.
        ticketRefillTime.gameObject.SetActive(false);

        if (Economy.Tickets < Runtime.MaxTicketLimit)
        {
            ticketRefillTime.gameObject.SetActive(true);
            ticketRefillTime.SetToUseServerTime();
            ticketRefillTime.enabled  = true;
            ticketRefillTime.finalTime = Economy.GetNextTicketRefillTime();
            return;
        }
    }

    /// <summary>
    /// Any ticket shows the ticket variant. Otherwise, enough coins for TicketCoinValue shows the
    /// coin variant with its price, and otherwise the ad variant. PlayNowClicked follows the same
    /// order, so the shown variant matches what a tap does.
    /// </summary>
    private void SetupPlayButton()
    {
        playbutton.SetActive(true);
        thanksButton.SetActive(true);

        if (Economy.Tickets > 0)
        {
            useTicket.SetActive(true);
            useCoins.SetActive(false);
            useAds.SetActive(false);
        }
        else if (Economy.TotalCash >= Runtime.TicketCoinValue)
        {
            useAds.SetActive(false);
            useTicket.SetActive(false);
            useCoins.SetActive(true);
            playNowCoinsCount.text = Runtime.TicketCoinValue.ToString();
        }
        else
        {
            useAds.SetActive(true);
            useCoins.SetActive(false);
            useTicket.SetActive(false);
        }
    }

    private void SetupPanels()
    {
        int           position             = -1;
        // WordStrikeRewards[3] decides whether ranks 4 to 10 get their own section. At 0 or below,
        // those entries go to the rest container, and that section and its header are hidden.
        int           numPlayersToBeShown  = Runtime.WordStrikeRewards[3];

        for (int i = 0; i < leaderboardScores.Count; i++)
        {
            string               userRefid            = leaderboardScores[i].Key;

            // copy the logic and just check if Profile data exists before doing anything else
            // doing this cuz this is how leaderboards were built previously
            var                  profileData          = ProfileManager.GetProfileData(userRefid);
            if (profileData == null)
            {
                continue;
            }

            GameObject           itemObj;
            // Rank comes from the list index, not from the count of panels made. If the third
            // entry has no profile, no rank 3 is shown and the next panel still reads rank 4.
            if (i < 3)
            {
                itemObj = Object.Instantiate(wsLeaderboardPanel, top3Container);
            }
            else if (i < 10 && numPlayersToBeShown > 0)
            {
                itemObj = Object.Instantiate(wsLeaderboardPanel, rank4To10Container);
            }
            else
            {
                itemObj = Object.Instantiate(wsLeaderboardPanel, rank11ToRestContainer);
            }

            itemObj.GetComponent<WsLeaderboardPanel>().Setup(new WSLeaderboardData(i + 1, leaderboardScores[i].Value, leaderboardScores[i].Key));

            // Remembers the user's index for scrolling. It stays -1 if the user is not listed or
            // was skipped for missing profile data.
            if (leaderboardScores[i].Key.Equals(UserWrapper.SyncId))
            {
                position         = i;
            }

        }

        rank4To10Header.SetActive(numPlayersToBeShown > 0);
        rank4To10Container.gameObject.SetActive(numPlayersToBeShown > 0);
        
        SetScrollPosition(position);
    }

    /// <summary>
    /// The layout is rebuilt first so the content height is current when the position is set, and
    /// again afterward. Index maps linearly from top to bottom: index 0 gives 1, the last gives 0,
    /// and with 11 entries index 5 gives 1 - 5/10 = 0.5. An absent user or a single entry leaves
    /// the scroll unchanged.
    /// </summary>
    private void SetScrollPosition(int playerPosition)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        if (playerPosition != -1 && leaderboardScores.Count > 1)
        {
            float            temp                                 = (float) playerPosition / (float) (leaderboardScores.Count - 1);
            scrollRect.verticalNormalizedPosition                 = 1 - temp;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }

    public void PlayNowClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        // Only a live event starts a game; otherwise a toaster says it ended. The play tap is
        // tracked either way, except when the device is offline.
        if (status == MiniGameStatus.LIVE)
        {
            if (Economy.Tickets > 0)
            {
                Economy.TicketConsumed("word_strike", "event_play");
                WordStrikeManager.Instance.CreateNewGame();
            }
            else if (Economy.TotalCash >= Runtime.TicketCoinValue)
            {
                // Coins are subtracted, the spend is logged with the remaining balance and the
                // economy display is refreshed before the game starts.
                Economy.SubtractCash(Runtime.TicketCoinValue);
                Track.TrackCounter("cash", "spend", "event_play", eventId.ToString(), Economy.TotalCash.ToString(), Runtime.TicketCoinValue.ToString());
                GameEvents.RaiseOnQuickRefreshEconomy();
                WordStrikeManager.Instance.CreateNewGame();
            }
            else
            {
                WatchAdPlayNow();
            }
        }
        else
        {
            UIController.instance.ShowToaster("This event has ended", Toaster.Type.INFO);
        }

        Track.TrackCounter("dialog", "", trackC, "event_leaderboard", "play", eventId.ToString(), "word_strike");
    }

    /// <summary>
    /// Setting the delegate to null drops any other subscriber before ShowPowerupRewardAnimation is
    /// attached, so only it runs on a successful ad. If no ad can be shown, the delegate is cleared
    /// again and a retry toaster appears.
    /// </summary>
    private void WatchAdPlayNow()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("dialog", "", "", "w2e", "click", "event_play");

        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += ShowPowerupRewardAnimation;
        
        bool isAdWatchable = AdNetwork.instance.CheckAndShowRewardedVideo();
        if (!isAdWatchable)
        {
            AdNetwork.rewardedVideoWatchSuccessful = null;
            
            UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "event_play");
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "event_play");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "success", "event_play");
        }
    }

    /// <summary>
    /// Detaches itself, so one finished animation starts one game. It then records ticket use with
    /// an empty source.
    /// </summary>
    private void StartGameAfterAdWatched()
    {
        OnTicketAnimationComplete     -= StartGameAfterAdWatched;
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "event_play");
        WordStrikeManager.Instance.CreateNewGame();
        Economy.TicketConsumed("", "event_play");
    }

    /// <summary>
    /// Clears the ad callback so a later ad does not reach this screen. It hooks the game start to
    /// the animation's end and shows the claim popup aimed at the ticket progress bar.
    /// </summary>
    private void ShowPowerupRewardAnimation()
    {
        AdNetwork.rewardedVideoWatchSuccessful     = null;
        OnTicketAnimationComplete                 += StartGameAfterAdWatched;
        PSScreenManager.ShowPopup<StorePowerupClaimAnimation>(1, PowerupTypes.WordRadar, _progressBar.GetComponent<RectTransform>(), true, true);
    }

    /// <summary>
    /// Logs a thanks event when the screen hides with the thanks button active, which
    /// SetupPlayButton turns on in every PostShow.
    /// </summary>
    public override void DoBeforeHide()
    {
        if (thanksButton.activeSelf)
        {
            Track.TrackCounter("dialog", "", trackC, "event_leaderboard", "thanks", eventId.ToString(), "word_strike");
        }
    }

    /// <summary>
    /// If the screen two steps back is the gameboard, back opens the events screen instead of
    /// returning there.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        SoundController.data.playTap();
        if (ScreenManager.GetPreviousScreenType(2) == typeof(WSGameboardScreen))
        {
            UIController.instance.ShowEventsScreen("event_leaderboard");
            return;
        }
        base.HardwareBackButtonPressed();
    }

    public void ClassicGamesButtonPressed()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "event_leaderboard", "classic_game");
        UIController.instance.EventLbRedirect();
    }

    public void InfoButtonClicked()
    {
        SoundController.data.playTap();
        PSScreenManager.ShowScreen<WSGameIntroScreen>(eventId);
        Track.TrackCounter("dialog", "", trackC, "event_leaderboard", "info", eventId.ToString(), "word_strike");
    }
}
