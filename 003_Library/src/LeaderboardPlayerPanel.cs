/*
 * Builds and runs one row of a leaderboard list: Init takes a positional object array, stores the
 * scroll, sticky flag and animation layer, fills lbPlayerModel, then SetupPlayerPanel sets the
 * name, score, rank art, reward, colour and icons from that model. Coin rewards per rank are
 * generated once into PlayerPrefs behind a marker key and reused until ResetPlayerRewards deletes
 * them. On the local player's row, once the current leaderboard is inactive and unclaimed, a claim
 * button shows a countdown that claims by itself. A tap claims sooner. Destroying the row while
 * its OnDestroy conditions hold grants the coins without animation. Game.LeaderboardRewardClaimed
 * is the shared guard that stops a second grant along these paths.
 */
using WELREREN;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerPanel : MonoBehaviour
{
    #region VARIABLES
    /// <summary>
    /// Also the threshold for showing or claiming a reward: a rank whose stored reward is 0 or less
    /// shows no reward and no claim button.
    /// </summary>
    private const int REWARD_RANGE_LOWER_LIMIT = 0;
    private const int REWARD_RANGE_UPPER_LIMIT = 5;
    /// <summary>
    /// One PlayerPrefs key per rank that pays coins; JACK has no key, so its lookup stays at 0.
    /// </summary>
    private const string PLAYERPREF_REWARD_ACE = "LEADERBOARD_ACE_REWARD";
    private const string PLAYERPREF_REWARD_KING = "LEADERBOARD_KING_REWARD";
    private const string PLAYERPREF_REWARD_QUEEN = "LEADERBOARD_QUEEN_REWARD";
    private const string PLAYERPREF_REWARD_RANK4TO5 = "LEADERBOARD_RANK4TO5_REWARD";
    private const string PLAYERPREF_REWARD_RANK6TO10 = "LEADERBOARD_RANK6TO10_REWARD";
    private const string PLAYERPREF_REWARD_RANK11TO15 = "LEADERBOARD_RANK11TO15_REWARD";
    private const string PLAYERPREF_REWARD_RANK16TO20 = "LEADERBOARD_RANK16TO20_REWARD";

    private const string CAN_WIN = "can win";
    /// <summary>
    /// The presence of this key means every rank key below has been written; SetRewardValue writes
    /// it last.
    /// </summary>
    private const string PLAYERPREF_REWARD_SET = "LEADERBOARD_REWARD_SET";
    /// <summary>
    /// Seconds counted down on the claim button after a 0.5 second pause, so an untouched button
    /// claims about 3.5 seconds after it appears.
    /// </summary>
    private const int AUTO_CLAIM_TIMER = 3;
    /// <summary>
    /// Divided by the entry's rewardScale to get the claim button scale; for example rewardScale
    /// 0.5 gives 0.47 / 0.5 = 0.94.
    /// </summary>
    private const float CLAIM_BUTTON_SCALE_FACTOR = 0.47f;

    private readonly Color32 SIMPLE_PANEL_COLOR = new Color32(16, 152, 170, 255);

    /// <summary>
    /// The SELF and OPPONENT panel colours are picked by SetPanelColor depending on whether the row
    /// is the local player's.
    /// </summary>
    private readonly WELRERENColorInPalette SELF_PANEL_COLOR = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._16);
    private readonly WELRERENColorInPalette SELF_PANEL_SCORE_BG_COLOR = new WELRERENColorInPalette(WELRERENColorType.Sprites, WELRERENIndexInPalette._21);
    private readonly WELRERENColorInPalette OPPONENT_PANEL_COLOR = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._19);
    private readonly WELRERENColorInPalette OPPONENT_PANEL_SCORE_BG_COLOR = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._18);
    #endregion

    #region UI VARIABLES

    #region HEADERS
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    #endregion

    [SerializeField] private Button panelButton;
    [SerializeField] private TMP_Text playerName;
    [SerializeField] private TMP_Text playerRankText;
    [SerializeField] private TMP_Text playerLbScore;
    [SerializeField] private TMP_Text rewardValue;
    [SerializeField] private Image rankImage;
    [SerializeField] private Image crownImage;
    [SerializeField] private Image playerImage;
    [SerializeField] private TMP_Text nameLetter;
    [SerializeField] private GameObject reward;
    [SerializeField] private Image rewardImage;
    /// <summary>
    /// Searched by playerRank; when no entry matches the model's rank, the rank sprite stays as it
    /// was and no reward or claim button is shown.
    /// </summary>
    [SerializeField] private LeaderboardPlayerPanel.PlayerRankColorMap[] playerColorMaps;
    [SerializeField] private Button claimButton;
    [SerializeField] private WELRERENImage panel;
    [SerializeField] private RectTransform panelScoreContainer;
    [SerializeField] private GameObject scoreLockIcon;
    [SerializeField] private GameObject openPanelIcon;
    [SerializeField] private GameObject playerImageCover;
    [SerializeField] private GameObject playerNameCover;
    #endregion



    #region DATA VARIABLES

    #region HEADERS
    [Space]
    [Header("DATA VARIABLES")]
    [Header("NOTICE: ONLY FOR DEBUGGIN PURPOSE. DO NOT ASSIGN ANY DEFAULT VALUES")]
    #endregion

    [SerializeField] private LeaderboardPlayerModel lbPlayerModel;

    #region NON UI VARIABLES
    private LeaderboardScroll _leaderboardScroll;
    #endregion

    /// <summary>
    /// It also keeps the reward icon hidden and blocks the grant in OnDestroy.
    /// </summary>
    private bool isStickyPanel; // used so that the player cannot claim rewardClaim from the sticky panel
    /// <summary>
    /// True from the start of the countdown coroutine until it finishes or a manual claim clears
    /// it; ClaimButtonClicked reads it to decide whether to stop the coroutine.
    /// </summary>
    private bool autoClaimInProgress;
    /// <summary>
    /// Handle of the most recent countdown started by SetClaimButton, kept so a manual tap can stop
    /// it.
    /// </summary>
    private Coroutine autoClaimCoroutine;
    /// <summary>
    /// Parent transform for the coin burst in PlayCoinAnimation; it comes from args[7].
    /// </summary>
    private GameObject animLayer;

    #endregion

    #region DATA STRUCTURES

    /// <summary>
    /// The reward field is not passed in by callers; it is looked up from rank inside
    /// InitLeaderboardPlayerModelObject.
    /// </summary>
    [Serializable]
    public struct LeaderboardPlayerModel
    {
        public string refId;
        public LB_PLAYER_RANK rank;
        public LeaderboardScreen.TAB_STATE tabState;
        public int position;
        public int leaderboardScore;
        public int reward;
    }

    /// <summary>
    /// rewardPosition is applied 20 units further left on x than stored, and rewardScale also sets
    /// the claim button scale inversely.
    /// </summary>
    [Serializable]
    public struct PlayerRankColorMap
    {
        public LB_PLAYER_RANK playerRank;
        public Sprite rewardSprite;
        public Vector2 rewardPosition;
        public float rewardScale;
        public Sprite rankSprite;
        public Sprite crownSprite;
    }

    #endregion

    #region UNITY METHODS
    private void Awake()
    {
        // Registered once per component, so re-running Init on a reused panel does not add more
        // listeners.
        panelButton.onClick.AddListener(PanelButtonClicked);
    }
    #endregion

    #region CLASS METHODS
    private void PanelButtonClicked()
    {
        // The tap sound plays even when the checks below open nothing.
        SoundController.data.playTap();

        // A profile opens only for a filled slot whose player is not blocked and is not the local
        // user; CheckAndSetButtonState already disables the button for the empty and local cases.
        if (!String.IsNullOrEmpty(lbPlayerModel.refId) &&
            !Game.IsUserBlocked(lbPlayerModel.refId) &&
            UserWrapper.SyncId != lbPlayerModel.refId)
        {
            UIController.instance.ShowProfileCard(
            lbPlayerModel.refId,
            null,
            ProfileScreenV2.BottomButtonState.PLAY,
            source: "leaderboard");
        }
    }

    /// <summary>
    /// arg[0] = playerRefId as string,
    /// arg[1] = playerLb score as int,
    /// arg[2] = playerRank as LB_PLAYER_RANK,
    /// arg[3] = playerPosition as int,
    /// arg[4] = tabState as LeaderboardScreen.TAB_STATE,
    /// arg[5] = LeaderboardScroll object,
    /// arg[6] = bool is Sticky Panel
    /// arg[7] = animLayer
    /// </summary>
    /// <param name="args"></param>
    public void Init(params object[] args)
    {
        // With fewer than eight entries the panel keeps its previous content; an entry of the
        // wrong boxed type makes the casts below throw an InvalidCastException.
        if (args == null || args.Length < 8)
        {
            Logger.LogError(ErrorType.WRONG_DATA_PASSED, "Wrong data passed");
            return;
        }

        // These three values are stored before any setup step because PlayCoinAnimation,
        // SetRewardAndClaimButton and SetClaimButton read them.
        for (int i = 0; i < args.Length; i++)
        {
            _leaderboardScroll = (LeaderboardScroll)args[5];
            isStickyPanel = (bool)args[6];
            animLayer = (GameObject)args[7];
        }

        // Makes sure the per-rank reward table exists before the model asks for its reward; it
        // returns at once when the marker key is present.
        SetRewardValue();

        // The model must be complete before SetupPlayerPanel, because every setup step reads from
        // lbPlayerModel.
        InitLeaderboardPlayerModelObject(args);

        SetupPlayerPanel();
    }

    private void InitLeaderboardPlayerModelObject(params object[] args)
    {
        foreach (var arg in args)
        {
            lbPlayerModel.refId = (string)args[0];
            lbPlayerModel.leaderboardScore = (int)args[1];
            lbPlayerModel.rank = (LB_PLAYER_RANK)args[2];
            lbPlayerModel.position = (int)args[3];
            lbPlayerModel.tabState = (LeaderboardScreen.TAB_STATE)args[4];
            // Must come after rank is assigned, since GetRewardValue looks up the reward by
            // lbPlayerModel.rank.
            lbPlayerModel.reward = GetRewardValue();
        }
    }

    /// <summary>
    /// SetRewardAndClaimButton runs inside this chain and can start the countdown coroutine, so
    /// calling Init on an inactive GameObject would fail at StartCoroutine.
    /// </summary>
    private void SetupPlayerPanel()
    {
        FillPlayerImageAndName();

        SetLeaderboardScore();

        SetRankAndPlayerPosition();

        SetRewardAndClaimButton();

        SetPanelColor();

        CheckAndSetButtonState();

        CheckAndTogglePlayMorePrompt();

        SetOpenPanelIcon();

        SetLockIcon();
    }

    private void CheckAndTogglePlayMorePrompt()
    {
        // Only the local player's row changes the shared prompt; other rows leave it as it is.
        if (lbPlayerModel.refId == UserWrapper.SyncId)
        {
            // The prompt shows when the player is below first place, no alert box is up and the
            // leaderboard is active; for example position 1 always hides it.
            if (lbPlayerModel.position > 1 && !LeaderboardScreen.showAlertBox && LeaderboardDataManager.IsLeaderBoardActive())
            {
                LeaderboardScreen.RaiseSetPlayMorePromptState(true, panelScoreContainer);
            }
            else
            {
                LeaderboardScreen.RaiseSetPlayMorePromptState(false, panelScoreContainer);
            }
        }
    }

    private void CheckAndSetButtonState()
    {
        // Empty slots and the local player's own row cannot be tapped.
        if (lbPlayerModel.refId == UserWrapper.SyncId || String.IsNullOrEmpty(lbPlayerModel.refId))
        {
            panelButton.interactable = false;
        }
        else
        {
            panelButton.interactable = true;
        }
    }

    private void FillPlayerImageAndName()
    {
        // An empty refId marks a placeholder slot: covers hide the picture and the name text is
        // cleared.
        if (!String.IsNullOrEmpty(lbPlayerModel.refId))
        {
            // When no profile is found, the covers are still removed but the picture and name keep
            // whatever they showed before.
            ProfileData profile = ProfileManager.GetProfileData(lbPlayerModel.refId);

            if (profile != null)
            {
                LoadImage.instance.LoadLocalImage(
                playerImage,
                nameLetter,
                profile.RefId,
                profile.FbId,
                profile.Name,
                "",
                null
            );

                // Only the first name returned by Util.getFirstName is displayed.
                playerName.text = Util.getFirstName(profile.Name);
            }

            playerImageCover.SetActive(false);
            playerNameCover.SetActive(false);
        }
        else
        {
            playerImageCover.SetActive(true);
            playerNameCover.SetActive(true);
            playerName.text = "";
        }
    }

    private void SetLeaderboardScore()
    {
        int initialScoreValue = lbPlayerModel.leaderboardScore;

        // The local player's row shows the locally held Game.LeaderboardScore rather than the
        // score passed in args[1].
        if (lbPlayerModel.refId == UserWrapper.SyncId)
        {
            initialScoreValue = Game.LeaderboardScore;
        }

        // The score is blank when it is -1, or when the current leaderboard is inactive and no
        // bucket id is set.
        if (initialScoreValue == -1 || (LeaderboardDataManager.CurrentLeaderboard != null &&
            LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE &&
            String.IsNullOrEmpty(Game.LeaderboardCurrentBucketId)))
        {
            playerLbScore.text = "";
        }
        else
        {
            playerLbScore.text = initialScoreValue.ToString() ?? "";
        }
    }

    private void SetRankAndPlayerPosition()
    {
        // The crown is reset first so a reused panel does not keep the crown from its previous
        // rank.
        crownImage.gameObject.SetActive(false);

        playerRankText.text = lbPlayerModel.position.ToString();

        for (int i = 0; i < playerColorMaps.Length; i++)
        {
            if (lbPlayerModel.rank == playerColorMaps[i].playerRank)
            {
                rankImage.sprite = playerColorMaps[i].rankSprite;

                // Uses enum ordering: only ranks whose underlying value is at most QUEEN's get a
                // crown, and only on the current tab.
                if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.LB_TAB_CURRENT && lbPlayerModel.rank <= LB_PLAYER_RANK.QUEEN)
                {
                    crownImage.gameObject.SetActive(true);
                    crownImage.sprite = playerColorMaps[i].crownSprite;
                }

                break;
            }
        }
    }

    private void SetRewardAndClaimButton()
    {
        // Everything starts hidden; only the branches below turn parts back on.
        reward.SetActive(false);
        rewardImage.gameObject.SetActive(false);
        claimButton.gameObject.SetActive(false);

        // SetClaimButton runs once for each map entry whose rank matches, whether or not the
        // reward icon was shown.
        for (int i = 0; i < playerColorMaps.Length; i++)
        {
            if (lbPlayerModel.rank == playerColorMaps[i].playerRank)
            {
                if (!isStickyPanel && lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.LB_TAB_CURRENT &&
                    lbPlayerModel.rank != LB_PLAYER_RANK.JACK && lbPlayerModel.reward > REWARD_RANGE_LOWER_LIMIT &&
                    LeaderboardDataManager.CurrentLeaderboard != null)
                {
                    reward.SetActive(true);
                    rewardImage.gameObject.SetActive(true);
                    rewardImage.sprite = playerColorMaps[i].rewardSprite;
                    // Example: a stored rewardPosition of (100, 10) places the icon at (80, 10).
                    rewardImage.GetComponent<RectTransform>().anchoredPosition = playerColorMaps[i].rewardPosition - new Vector2(20f, 0f);
                    rewardImage.transform.localScale = new Vector3(playerColorMaps[i].rewardScale, playerColorMaps[i].rewardScale, 1f); // thid shall scale the image to the required size
                    claimButton.transform.localScale = new Vector3(CLAIM_BUTTON_SCALE_FACTOR / playerColorMaps[i].rewardScale, CLAIM_BUTTON_SCALE_FACTOR / playerColorMaps[i].rewardScale, 1f); // this shall scale the claimButton to the required size

                    rewardValue.text = lbPlayerModel.reward.ToString();
                    // The local player's own row shows the CAN_WIN text instead of a number while
                    // the leaderboard is locked.
                    if (lbPlayerModel.refId == UserWrapper.SyncId && !LeaderboardDataManager.IsLeaderboardUnlocked())
                    {
                        rewardValue.text = CAN_WIN;
                    }
                }

                SetClaimButton();
            }

            // While the alert box is up for an inactive leaderboard with no bucket id, the icon is
            // laid out again for the matching rank; this path leaves rewardValue text untouched.
            if (LeaderboardScreen.showAlertBox && LeaderboardDataManager.CurrentLeaderboard != null && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE && String.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
            {
                if (!isStickyPanel && lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.LB_TAB_CURRENT &&
                    lbPlayerModel.rank == playerColorMaps[i].playerRank &&
                    lbPlayerModel.rank != LB_PLAYER_RANK.JACK &&
                    lbPlayerModel.reward > REWARD_RANGE_LOWER_LIMIT)
                {
                    reward.SetActive(true);
                    rewardImage.gameObject.SetActive(true);
                    rewardImage.sprite = playerColorMaps[i].rewardSprite;
                    rewardImage.GetComponent<RectTransform>().anchoredPosition = playerColorMaps[i].rewardPosition - new Vector2(20f, 0f);
                    rewardImage.transform.localScale = new Vector3(playerColorMaps[i].rewardScale, playerColorMaps[i].rewardScale, 1f); // thid shall scale the image to the required size
                    claimButton.transform.localScale = new Vector3(CLAIM_BUTTON_SCALE_FACTOR / playerColorMaps[i].rewardScale, CLAIM_BUTTON_SCALE_FACTOR / playerColorMaps[i].rewardScale, 1f); // this shall scale the claimButton to the required size
                }
            }
        }
    }

    private void SetClaimButton()
    {
        // All eight conditions must hold. Because Game.LeaderboardRewardClaimed is one of them,
        // the call made after a successful claim takes the else branch and hides the button.
        if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.LB_TAB_CURRENT &&
            lbPlayerModel.rank != LB_PLAYER_RANK.JACK &&
            lbPlayerModel.reward > REWARD_RANGE_LOWER_LIMIT &&
            !Game.LeaderboardRewardClaimed &&
            LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE &&
            lbPlayerModel.refId == UserWrapper.RefId &&
            !isStickyPanel &&
            !String.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
        {
            claimButton.gameObject.SetActive(true);

            // Clearing listeners first means that repeated calls leave exactly one
            // ClaimButtonClicked handler on the button.
            claimButton.onClick.RemoveAllListeners();
            claimButton.onClick.AddListener(ClaimButtonClicked);

            TMP_Text claimButtonText = claimButton.GetComponentInChildren<TMP_Text>();
            // Each call that passes the check starts a fresh countdown and replaces the stored
            // handle.
            autoClaimCoroutine = StartCoroutine(StarAutoClaimProcess(claimButtonText));
        }
        else
        {
            claimButton.gameObject.SetActive(false);
        }
    }

    private void SetLockIcon()
    {
        if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.LB_TAB_CURRENT &&
            LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE &&
            !String.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
        {
            scoreLockIcon.SetActive(true);
        }
        else
        {
            scoreLockIcon.SetActive(false);
        }
    }

    private void SetOpenPanelIcon()
    {
        if (lbPlayerModel.refId == UserWrapper.SyncId)
        {
            openPanelIcon.SetActive(false);
        }
        else
        {
            openPanelIcon.SetActive(true);
        }
    }

    private IEnumerator StarAutoClaimProcess(TMP_Text claimButtonText = null)
    {
        // The label first reads CLAIM-3s, then waits half a second before the countdown begins.
        autoClaimInProgress = true;
        float startValue = AUTO_CLAIM_TIMER;
        float endValue = 1f;
        claimButtonText.text = "CLAIM-" + startValue.ToString() + "s";
        yield return new WaitForSeconds(0.5f); // created this space so that the value doesnt get hidden behind the player
        // Runs on scaled time, so a time scale of 0 stalls the countdown. Label values are
        // truncated from a lerp of 3 toward 1: timer 0.75 gives 2.5, shown as 2; timer 2.25 gives
        // 1.5, shown as 1.
        for (float duration = startValue, timer = 0f; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            claimButtonText.text = "CLAIM-" + ((int)Mathf.Lerp(startValue, endValue, progress)).ToString() + "s";
            yield return null;
        }
        // Cleared before ClaimButtonClicked so that call does not try to stop the coroutine that
        // is running it.
        autoClaimInProgress = false;

        // If this automatic claim fails the internet check, the button stays visible and no new
        // countdown starts, so the player has to tap it.
        ClaimButtonClicked();
    }

    private void ClaimButtonClicked()
    {
        // The shared claimed flag is the only guard against granting twice across the tap, the
        // countdown and OnDestroy.
        if (Game.LeaderboardRewardClaimed)
        {
            return;
        }

        // A manual tap during the countdown stops it here, so the coroutine cannot claim a second
        // time.
        if (autoClaimInProgress && autoClaimCoroutine != null)
        {
            StopCoroutine(autoClaimCoroutine);
        }

        SoundController.data.playTap();

        // CHECK INTERNET CONNECTIVITY
        if (!UIController.instance.CheckForInternet(false))
        {
            // Returns before any coins or flags change, so the claim can be tried again.
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        autoClaimInProgress = false;

        Track.TrackCounter("main", "footer", "leaderboard", "claim");

        // Cash is added before tracking so the tracked total already includes this reward.
        Economy.AddCash(lbPlayerModel.reward);

        Track.TrackCounter("cash", "earn", "leaderboard", "", Economy.TotalCash+"",
                                         lbPlayerModel.reward+"", "coins");

        PlayCoinAnimation();

        // The flag is set before SetClaimButton, which relies on it to hide the button.
        Game.SetLeaderboardClaimState(true);

        SetClaimButton();
    }

    private void PlayCoinAnimation()
    {
        // The info button is swapped for the coin counter so the burst has a visible target at
        // CoinCounterPos.
        _leaderboardScroll.InfoButton.SetActive(false);
        _leaderboardScroll.CoinsCounter.SetActive(true);
        // Coins fly from the claim button to the counter under animLayer, one burst for the reward
        // amount, and GameEvents.RaiseOnRefreshEconomyWithAnim is passed in as the completion
        // callback.
        StartCoroutine(
            AnimationManager.Style.PlayBurstAnimationEnumerator(
                UIController.instance.CoinPrefabGetter,
                claimButton.transform.position,
                _leaderboardScroll.CoinCounterPos,
                GameEvents.RaiseOnRefreshEconomyWithAnim,
                animLayer.transform,
                lbPlayerModel.reward, durationForAnim: 0.5f, xyVariation: 150f
            )
        );
    }

    private int GetRewardValue()
    {
        return GetLeaderboardCoinRewardFromRank(lbPlayerModel.rank);
    }

    public static int GetLeaderboardCoinRewardFromRank(LB_PLAYER_RANK rank)
    {
        // Builds the table on first lookup, so this static method also works when no panel has
        // called Init.
        if (!PlayerPrefs.HasKey(PLAYERPREF_REWARD_SET))
        {
            SetRewardValue();
        }

        // JACK and unknown ranks both return 0; an unknown rank also logs an error.
        int rankReward = 0;
        switch (rank)
        {
            case LB_PLAYER_RANK.ACE:
                // PlayerPrefs.GetInt returns 0 for a missing key, so a missing rank key gives a
                // zero reward.
                rankReward = PlayerPrefs.GetInt(PLAYERPREF_REWARD_ACE);
                break;

            case LB_PLAYER_RANK.KING:
                rankReward = PlayerPrefs.GetInt(PLAYERPREF_REWARD_KING);
                break;

            case LB_PLAYER_RANK.QUEEN:
                rankReward = PlayerPrefs.GetInt(PLAYERPREF_REWARD_QUEEN);
                break;

            case LB_PLAYER_RANK.RANK4TO5:
                rankReward = PlayerPrefs.GetInt(PLAYERPREF_REWARD_RANK4TO5);
                break;

            case LB_PLAYER_RANK.RANK6TO10:
                rankReward = PlayerPrefs.GetInt(PLAYERPREF_REWARD_RANK6TO10);
                break;

            case LB_PLAYER_RANK.RANK11TO15:
                rankReward = PlayerPrefs.GetInt(PLAYERPREF_REWARD_RANK11TO15);
                break;

            case LB_PLAYER_RANK.RANK16TO20:
                rankReward = PlayerPrefs.GetInt(PLAYERPREF_REWARD_RANK16TO20);
                break;

            case LB_PLAYER_RANK.JACK:
                // NO REWARD FOR RANK JACK
                break;

            default:
                Logger.LogError(ErrorType.WRONG_DATA_PASSED, "Wrong playerRank Passed");
                break;
        }

        return rankReward;
    }

    private void SetPanelColor()
    {
        if (lbPlayerModel.refId == UserWrapper.SyncId)
        {
            panel.themedColor = SELF_PANEL_COLOR;
        }
        else
        {
            panel.themedColor = OPPONENT_PANEL_COLOR;
        }
        // OnThemedSetup is what applies the themed colour; assigning themedColor alone does not
        // repaint the panel.
        panel.OnThemedSetup();
    }

    public static void SetRewardValue()
    {
        // The values stay fixed across sessions until ResetPlayerRewards deletes the marker key.
        if (PlayerPrefs.HasKey(PLAYERPREF_REWARD_SET))
        {
            return;
        }

        int currentPlayerReward = 0;
        // Walks every value of the enum: the top three ranks add a random bonus to their Runtime
        // base, while ranks 4 to 20 store the base unchanged. For example, a base of 100 and a
        // random result of 3 stores 103.
        Array playerRanks = Enum.GetValues(typeof(LB_PLAYER_RANK));
        foreach (LB_PLAYER_RANK playerRank in playerRanks)
        {
            switch (playerRank)
            {
                case LB_PLAYER_RANK.ACE:
                    currentPlayerReward = Runtime.LbCoinRewardFirstPlace;
                    currentPlayerReward += PSUtil.getRandomIntInRange(REWARD_RANGE_LOWER_LIMIT, REWARD_RANGE_UPPER_LIMIT); // this will add some randomness to the reward values which would lead to more user engagement
                    PlayerPrefs.SetInt(PLAYERPREF_REWARD_ACE, currentPlayerReward);
                    break;

                case LB_PLAYER_RANK.KING:
                    currentPlayerReward = Runtime.LbCoinRewardSecondPlace;
                    currentPlayerReward += PSUtil.getRandomIntInRange(REWARD_RANGE_LOWER_LIMIT, REWARD_RANGE_UPPER_LIMIT); // this will add some randomness to the reward values which would lead to more user engagement
                    PlayerPrefs.SetInt(PLAYERPREF_REWARD_KING, currentPlayerReward);
                    break;

                case LB_PLAYER_RANK.QUEEN:
                    currentPlayerReward = Runtime.LbCoinRewardThirdPlace;
                    currentPlayerReward += PSUtil.getRandomIntInRange(REWARD_RANGE_LOWER_LIMIT, REWARD_RANGE_UPPER_LIMIT); // this will add some randomness to the reward values which would lead to more user engagement
                    PlayerPrefs.SetInt(PLAYERPREF_REWARD_QUEEN, currentPlayerReward);
                    break;

                case LB_PLAYER_RANK.RANK4TO5:
                    currentPlayerReward = Runtime.LbCoinRewardRanks4to5;
                    PlayerPrefs.SetInt(PLAYERPREF_REWARD_RANK4TO5, currentPlayerReward);
                    break;

                case LB_PLAYER_RANK.RANK6TO10:
                    currentPlayerReward = Runtime.LbCoinRewardRanks6to10;
                    PlayerPrefs.SetInt(PLAYERPREF_REWARD_RANK6TO10, currentPlayerReward);
                    break;

                case LB_PLAYER_RANK.RANK11TO15:
                    currentPlayerReward = Runtime.LbCoinRewardRanks11to15;
                    PlayerPrefs.SetInt(PLAYERPREF_REWARD_RANK11TO15, currentPlayerReward);
                    break;

                case LB_PLAYER_RANK.RANK16TO20:
                    currentPlayerReward = Runtime.LbCoinRewardRanks16to20;
                    PlayerPrefs.SetInt(PLAYERPREF_REWARD_RANK16TO20, currentPlayerReward);
                    break;

                case LB_PLAYER_RANK.JACK:
                    break;

                default:
                    Logger.LogError(ErrorType.WRONG_DATA_PASSED, "Wrong rank passed");
                    break;
            }
        }
        // The marker is written only after every rank key, and Save flushes them together.
        PlayerPrefs.SetInt(PLAYERPREF_REWARD_SET, 1);
        PlayerPrefs.Save();
    }

    public static void ResetPlayerRewards()
    {
        // Removing the marker makes the next lookup rebuild the table with new random bonuses and
        // the current Runtime bases.
        if (PlayerPrefs.HasKey(PLAYERPREF_REWARD_SET))
        {
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_SET);
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_ACE);
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_KING);
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_QUEEN);
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_RANK4TO5);
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_RANK6TO10);
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_RANK11TO15);
            PlayerPrefs.DeleteKey(PLAYERPREF_REWARD_RANK16TO20);
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// arg[0] = playerRefId as string,
    /// arg[1] = playerLb score as int,
    /// arg[2] = playerRank as LB_PLAYER_RANK,
    /// arg[3] = playerPosition as int,
    /// arg[4] = tabState as LeaderboardScreen.TAB_STATE,
    /// arg[5] = LeaderboardScroll object,
    /// arg[6] = bool is Sticky Panel
    /// </summary>
    /// <param name="args"></param>
    public void InitStickyPanel(params object[] args)
    {
        Debug.LogError("Initing the sticky panel");
        // Uses the same argument layout and length check as Init.
        Init(args);
    }
    #endregion

    private void OnDestroy()
    {
        // Without a current leaderboard there is no state to compare, so nothing is granted.
        if (LeaderboardDataManager.CurrentLeaderboard == null)
        {
            return;
        }

        // When the row is torn down while still unclaimed, for example while the countdown is
        // running, the reward is granted here with no internet check and no animation. Setting the
        // flag afterwards stops any later path from paying again.
        if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.LB_TAB_CURRENT &&
            lbPlayerModel.rank != LB_PLAYER_RANK.JACK &&
            !Game.LeaderboardRewardClaimed &&
            LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE &&
            lbPlayerModel.refId == UserWrapper.SyncId &&
            !isStickyPanel &&
            !String.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
        {
            autoClaimInProgress = false;

            Track.TrackCounter("main", "footer", "leaderboard", "claim");

            Economy.AddCash(lbPlayerModel.reward);

            Track.TrackCounter("cash", "earn", "leaderboard", "", Economy.TotalCash + "",
                                            lbPlayerModel.reward + "", "coins");

            Game.SetLeaderboardClaimState(true);
        }
    }
}
