/*
 * Shows one leaderboard row: avatar and first name, score, position badge with an optional crown,
 * coin and XP reward chips, and a claim button. Init takes a positional object array and copies it
 * into the serialized model. SetupPlayerPanel then runs a fixed series of setters, each reading
 * that model together with global state: the local user id, the current leaderboard's state, the
 * bucket id and the global claim flag. If the row is the local user's on an INACTIVE leaderboard
 * with an unclaimed coin reward, a claim button appears and a countdown coroutine claims
 * automatically. Claiming adds cash, grants XP, records the claim and plays burst animations over
 * the owning scroll's UI.
 */
using System;
using System.Collections;
using ZallaVan;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using WELREREN;

public class LeaderboardPlayerPanelLp : MonoBehaviour
{
    /// <summary>
    /// Row data filled by Init. refId, score, rank, position and tab come from the arguments, while
    /// coinReward and xpReward are computed from rank and position.
    /// </summary>
    [Serializable]
    public struct LeaderboardPlayerModel
    {
        public string refId;
        public LB_PLAYER_RANK rank;
        public LeaderboardScreen.TAB_STATE tabState;
        public int position;
        public int leaderboardScore;
        public int coinReward;
        public int xpReward;
    }

    /// <summary>
    /// One visual set per rank. Lookups scan playerColorMaps in order and act on the entry whose
    /// playerRank matches.
    /// </summary>
    [Serializable]
    public struct PlayerRankColorMap
    {
        public LB_PLAYER_RANK playerRank;
        public AssetBundleReference<Sprite> coinRewardSprite;
        public AssetBundleReference<Sprite> xpRewardSprite;
        public AssetBundleReference<Sprite> rankSprite;
        public AssetBundleReference<Sprite> crownSprite;
    }

    /// <summary>
    /// Seconds the auto-claim countdown runs, after an extra 0.5 s delay in StartAutoClaimProcess.
    /// </summary>
    private const int AUTO_CLAIM_TIMER = 3;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Button panelButton;
    [SerializeField] private WELRERENImage panel;
    [SerializeField] private PlayerRankColorMap[] playerColorMaps;
    [SerializeField] private TMP_Text playerName;
    [SerializeField] private TMP_Text playerRankText;
    [SerializeField] private Image rankImage;
    [SerializeField] private Image crownImage;
    [SerializeField] private Image playerImage;
    [SerializeField] private TMP_Text nameLetter;
    [SerializeField] private GameObject rewardContainer;
    [SerializeField] private GameObject coinRewardContainer;
    [SerializeField] private GameObject xpRewardContainer;
    [SerializeField] private GameObject coinBgSimple;
    [SerializeField] private WELRERENImage coinBgTop3;
    [SerializeField] private WELRERENText coinValue;
    [SerializeField] private GameObject xpBgSimple;
    [SerializeField] private WELRERENImage xpBgTop3;
    [SerializeField] private WELRERENText xpValue;
    /// <summary>
    /// Only its anchoredPosition is read. The reward container moves to it when the claim button
    /// shows; otherwise only its x is kept and y is set to 0.
    /// </summary>
    [SerializeField] private RectTransform rewardContainerClaimPos;
    [SerializeField] private Button claimButton;
    [SerializeField] private WELRERENText claimButtonText;
    [SerializeField] private RectTransform panelScoreContainer;
    [SerializeField] private GameObject scoreLockIcon;
    [SerializeField] private WELRERENText playerLbScore;
    [SerializeField] private AssetBundleReference<GameObject> coinPrefab;
    [SerializeField] private AssetBundleReference<GameObject> xpPrefab;
    [SerializeField] private GameObject playerImageCover;
    [SerializeField] private GameObject playerNameCover;

    [Space]
    [Header("DATA VARIABLES")]
    [Header("NOTICE: ONLY FOR DEBUGGIN PURPOSE. DO NOT ASSIGN ANY DEFAULT VALUES")]
    [SerializeField] private LeaderboardPlayerModel lbPlayerModel;

    /// <summary>
    /// Supplies the back button, XP bar, coin counter and animation background toggled during the
    /// claim animation, and the coin flight target.
    /// </summary>
    private LeaderboardScroll _leaderboardScroll;
    /// <summary>
    /// Suppresses reward chips, the claim button and the credit in OnDestroy.
    /// </summary>
    private bool isStickyPanel;
    /// <summary>
    /// Per-panel guard against a second claim, checked alongside the global
    /// Game.LeaderboardRewardClaimed flag.
    /// </summary>
    private bool rewardClaimed;
    /// <summary>
    /// Parent transform handed to the burst animations for the flying coin and XP objects.
    /// </summary>
    private GameObject animLayer;

    /// <summary>
    /// Theme colour used when the row is the local user's; OPPONENT_PANEL_COLOR is used for every
    /// other row.
    /// </summary>
    private readonly WELRERENColorInPalette SELF_PANEL_COLOR = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._16);
    private readonly WELRERENColorInPalette OPPONENT_PANEL_COLOR = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._19);

    /// <summary>
    /// Subscribing here rather than in Init keeps a single listener when the panel is set up again.
    /// </summary>
    void Awake()
    {
        panelButton.onClick.AddListener(PanelButtonClicked);
    }

    private void PanelButtonClicked()
    {
        SoundController.data.playTap();

        // Opens the profile card only for a filled, unblocked slot that is not the local user.
        if (!string.IsNullOrEmpty(lbPlayerModel.refId) && !Game.IsUserBlocked(lbPlayerModel.refId) &&
            UserWrapper.SyncId != lbPlayerModel.refId)
        {
            UIController.instance.ShowProfileCard(lbPlayerModel.refId, null, ProfileScreenV2.BottomButtonState.PLAY, "leaderboard");
        }
    }

    /// <summary>
    /// Expected args: 0 refId string, 1 score int, 2 LB_PLAYER_RANK, 3 position int, 4 TAB_STATE, 5
    /// LeaderboardScroll, 6 sticky bool, 7 animation layer GameObject. Null or fewer than 8 entries
    /// logs and returns with the panel untouched. A wrong boxed type throws InvalidCastException at
    /// the cast.
    /// </summary>
    public void Init(params object[] args)
    {
        if (args == null || args.Length < 8)
        {
            Logger.LogError(11, "Wrong data passed");
            return;
        }

        // The body does not use i, so each pass writes the same three values; the result equals a
        // single pass.
        for (int i = 0; i < args.Length; i++)
        {
            _leaderboardScroll = (LeaderboardScroll)args[5];
            isStickyPanel = (bool)args[6];
            animLayer = (GameObject)args[7];
        }

        // Runs before InitLeaderboardPlayerModelObject, which asks LeaderboardPlayerPanel for the
        // coin reward of the rank.
        LeaderboardPlayerPanel.SetRewardValue();
        InitLeaderboardPlayerModelObject(args);
        SetupPlayerPanel();
    }

    /// <summary>
    /// Uses the same argument positions as Init and performs the same repeated writes in its loop.
    /// </summary>
    private void InitLeaderboardPlayerModelObject(params object[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            lbPlayerModel.refId = (string)args[0];
            lbPlayerModel.leaderboardScore = (int)args[1];
            lbPlayerModel.rank = (LB_PLAYER_RANK)args[2];
            lbPlayerModel.position = (int)args[3];
            lbPlayerModel.tabState = (LeaderboardScreen.TAB_STATE)args[4];
            // Must follow the rank assignment, because GetCoinRewardValue reads
            // lbPlayerModel.rank.
            lbPlayerModel.coinReward = GetCoinRewardValue();
            // XP is keyed on position, not on rank. For example, position 4 reads
            // LeaderboardXP[3].
            lbPlayerModel.xpReward = GetXpRewardValue(lbPlayerModel.position);
        }
    }

    /// <summary>
    /// Every step reads the model filled by Init, so this must run after it.
    /// SetRewardAndClaimButton may already start the auto-claim countdown.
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
        SetLockIcon();
    }

    private void CheckAndTogglePlayMorePrompt()
    {
        // Only the local user's row drives the prompt; other rows leave it as it is.
        if (lbPlayerModel.refId == UserWrapper.SyncId)
        {
            // The prompt is raised for any position below first (position > 1) while no alert box
            // is shown and the leaderboard is active.
            if(lbPlayerModel.position > 1 && !LeaderboardScreen.showAlertBox && LeaderboardDataManager.IsLeaderBoardActive())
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
        // Disabled for the local user's row and for empty slots, matching the refId checks in
        // PanelButtonClicked.
        if (lbPlayerModel.refId == UserWrapper.SyncId || string.IsNullOrEmpty(lbPlayerModel.refId))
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
        // An empty refId marks an unfilled slot, shown with placeholder covers and a blank name.
        if (!string.IsNullOrEmpty(lbPlayerModel.refId))
        {
            ProfileData profileData = ProfileManager.GetProfileData(lbPlayerModel.refId);
            // When refId is set but no profile is found, the covers are still hidden and the image
            // and name keep their previous content.
            if (profileData != null)
            {
                LoadImage.instance.LoadLocalImage(playerImage,
                                           nameLetter,
                                           profileData.RefId,
                                           profileData.FbId,
                                           profileData.Name,
                                           "",
                                           null,
                                           true);
                playerName.text = Util.getFirstName(profileData.Name);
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
        int leaderboardScore = lbPlayerModel.leaderboardScore;
        // The local user's row shows the live Game.LeaderboardScore instead of the value passed to
        // Init.
        if (lbPlayerModel.refId == UserWrapper.SyncId)
        {
            leaderboardScore = Game.LeaderboardScore;
        }

        // Blank when the score is -1, or when the leaderboard is INACTIVE and no bucket id is set.
        // A score of 0 still prints "0".
        if (leaderboardScore == -1 || ((LeaderboardDataManager.CurrentLeaderboard != null &&
                                        LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE) &&
                                        string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId)))
            playerLbScore.text = "";
        else
            playerLbScore.text = leaderboardScore.ToString() ?? "";
    }

    private void SetRankAndPlayerPosition()
    {
        // Hidden first so a reused panel does not keep an earlier crown.
        crownImage.gameObject.SetActive(false);
        playerRankText.text = lbPlayerModel.position.ToString();
        for (int i = 0; i < playerColorMaps.Length; i++)
        {
            if (lbPlayerModel.rank == playerColorMaps[i].playerRank)
            {
                rankImage.sprite = playerColorMaps[i].rankSprite.GetAsset();
                // The comparison uses the enum's underlying order. The crown shows in the CURRENT
                // tab for ranks ordered at or before THIRD.
                if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.CURRENT && lbPlayerModel.rank <= LB_PLAYER_RANK.THIRD)
                {
                    crownImage.gameObject.SetActive(true);
                    crownImage.sprite = playerColorMaps[i].crownSprite.GetAsset();
                }
                // Stops at the first match. If no entry matches, rankImage keeps its previous
                // sprite.
                return;
            }
        }
    }

    private void SetRewardAndClaimButton()
    {
        // Both start hidden and both chips start visible; the branches below then turn on only
        // what applies.
        rewardContainer.SetActive(false);
        claimButton.gameObject.SetActive(false);

        coinRewardContainer.SetActive(true);
        xpRewardContainer.SetActive(true);
        for (int i = 0; i < playerColorMaps.Length; i++)
        {
            if (lbPlayerModel.rank == playerColorMaps[i].playerRank)
            {
                // No rewards on a sticky panel, outside the CURRENT tab, for JACK, when both
                // rewards are 0, or without a current leaderboard.
                if (!isStickyPanel && lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.CURRENT &&
                                      lbPlayerModel.rank != LB_PLAYER_RANK.JACK && (lbPlayerModel.coinReward > 0 || lbPlayerModel.xpReward > 0) &&
                                      LeaderboardDataManager.CurrentLeaderboard != null)
                {
                    rewardContainer.SetActive(true);
                    coinValue.text = lbPlayerModel.coinReward.ToString();
                    xpValue.text = lbPlayerModel.xpReward.ToString();

                    // Ranks ordered at or before THIRD get the rank-specific tinted backgrounds
                    // and AlwaysBlackMed text. Other ranks get the plain backgrounds and BlackMed
                    // text.
                    if (lbPlayerModel.rank <= LB_PLAYER_RANK.THIRD)
                    {
                        coinBgSimple.SetActive(false);
                        coinBgTop3.gameObject.SetActive(true);
                        coinBgTop3.sprite = playerColorMaps[i].coinRewardSprite.GetAsset();

                        xpBgSimple.SetActive(false);
                        xpBgTop3.gameObject.SetActive(true);
                        xpBgTop3.sprite = playerColorMaps[i].xpRewardSprite.GetAsset();

                        coinValue.textColor = WELRERENTextColors.AlwaysBlackMed;
                        coinValue.OnThemedSetup();
                        xpValue.textColor = WELRERENTextColors.AlwaysBlackMed;
                        xpValue.OnThemedSetup();
                    }
                    else
                    {
                        coinBgSimple.SetActive(true);
                        coinBgTop3.gameObject.SetActive(false);

                        xpBgSimple.SetActive(true);
                        xpBgTop3.gameObject.SetActive(false);

                        coinValue.textColor = WELRERENTextColors.BlackMed;
                        coinValue.OnThemedSetup();
                        xpValue.textColor = WELRERENTextColors.BlackMed;
                        xpValue.OnThemedSetup();
                    }

                    // Each zero reward hides its own chip. For example, coin 500 and XP 0 leaves
                    // only the coin chip.
                    if (lbPlayerModel.coinReward == 0)
                    {
                        coinRewardContainer.SetActive(false);
                    }

                    if (lbPlayerModel.xpReward == 0)
                    {
                        xpRewardContainer.SetActive(false);
                    }

                    // On a locked leaderboard the local user's chips stay visible but show no
                    // numbers.
                    if (lbPlayerModel.refId == UserWrapper.SyncId && !LeaderboardDataManager.IsLeaderboardUnlocked())
                    {
                        coinValue.text = string.Empty;
                        xpValue.text = string.Empty;
                    }
                }

                // Runs once per matching map entry. With no match, the claim button stays hidden
                // from the reset above and the container is not moved.
                SetClaimButton();
            }

            // Under the alert box on an INACTIVE leaderboard with no bucket id, the same
            // visibility and styling are applied again. The value texts are not rewritten, so they
            // keep what the first block wrote.
            if (LeaderboardScreen.showAlertBox && LeaderboardDataManager.CurrentLeaderboard != null &&
                                                LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE && 
                                                string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
            {
                if (!isStickyPanel && lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.CURRENT && 
                                      lbPlayerModel.rank == playerColorMaps[i].playerRank && 
                                      lbPlayerModel.rank != LB_PLAYER_RANK.JACK &&
                                      (lbPlayerModel.coinReward > 0 || lbPlayerModel.xpReward > 0))
                {
                    rewardContainer.SetActive(true);
                    if (lbPlayerModel.rank <= LB_PLAYER_RANK.THIRD)
                    {
                        coinBgSimple.SetActive(false);
                        coinBgTop3.gameObject.SetActive(true);
                        coinBgTop3.sprite = playerColorMaps[i].coinRewardSprite.GetAsset();

                        xpBgSimple.SetActive(false);
                        xpBgTop3.gameObject.SetActive(true);
                        xpBgTop3.sprite = playerColorMaps[i].xpRewardSprite.GetAsset();

                        coinValue.textColor = WELRERENTextColors.AlwaysBlackMed;
                        coinValue.OnThemedSetup();
                        xpValue.textColor = WELRERENTextColors.AlwaysBlackMed;
                        xpValue.OnThemedSetup();
                    }
                    else
                    {
                        coinBgSimple.SetActive(true);
                        coinBgTop3.gameObject.SetActive(false);

                        xpBgSimple.SetActive(true);
                        xpBgTop3.gameObject.SetActive(false);

                        coinValue.textColor = WELRERENTextColors.BlackMed;
                        coinValue.OnThemedSetup();
                        xpValue.textColor = WELRERENTextColors.BlackMed;
                        xpValue.OnThemedSetup();
                    }

                    if (lbPlayerModel.coinReward == 0)
                    {
                        coinRewardContainer.SetActive(false);
                    }

                    if (lbPlayerModel.xpReward == 0)
                    {
                        xpRewardContainer.SetActive(false);
                    }
                }
            }

        }
    }

    private void SetPanelColor()
    {
        // Compared by SyncId, like the other self checks, except SetClaimButton, which compares
        // against UserWrapper.RefId.
        if (lbPlayerModel.refId == UserWrapper.SyncId)
        {
            panel.themedColor = SELF_PANEL_COLOR;
        }
        else
        {
            panel.themedColor = OPPONENT_PANEL_COLOR;
        }

        // Applies the newly assigned themed colour.
        panel.OnThemedSetup();
    }

    private void SetClaimButton()
    {
        // CurrentLeaderboard is null-checked here, as in the reward block.
        if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.CURRENT && lbPlayerModel.rank != LB_PLAYER_RANK.JACK 
            && lbPlayerModel.coinReward > 0 && !Game.LeaderboardRewardClaimed
            && LeaderboardDataManager.CurrentLeaderboard != null
            && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE && lbPlayerModel.refId == UserWrapper.RefId
            && !isStickyPanel && !string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
        {
            // Shifts the reward chips to make room for the claim button.
            rewardContainer.GetComponent<RectTransform>().anchoredPosition = rewardContainerClaimPos.anchoredPosition;
            claimButton.gameObject.SetActive(true);
            rewardClaimed = false;
            // Clearing listeners before adding keeps a single handler when setup runs again.
            claimButton.onClick.RemoveAllListeners();
            claimButton.onClick.AddListener(ClaimButtonClicked);
            // Each qualifying call starts another countdown. A late countdown that reaches
            // ClaimButtonClicked after a claim returns at its guard.
            StartCoroutine(StartAutoClaimProcess());
        }
        else
        {
            claimButton.gameObject.SetActive(false);
            // Keeps the claim position's x but resets y to 0.
            rewardContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(rewardContainerClaimPos.anchoredPosition.x, 0);
        }
    }

    private void SetLockIcon()
    {
        // True during the claim period (CURRENT tab, INACTIVE leaderboard, bucket id present): the
        // lock shows and the score text drops 30 units.
        if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.CURRENT && 
            LeaderboardDataManager.CurrentLeaderboard != null &&
            LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE &&
            !string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
        {
            scoreLockIcon.SetActive(true);
            // The tween has zero duration, so the move is not animated.
            playerLbScore.gameObject.GetComponent<RectTransform>().DOLocalMoveY(-30, 0);
        }
        else
        {
            scoreLockIcon.SetActive(false);
            playerLbScore.gameObject.GetComponent<RectTransform>().DOLocalMoveY(0, 0);
        }
    }

    /// <summary>
    /// The text starts at "CLAIM-3s". After 0.5 s it interpolates from 3 to 1 over 3 s, truncated
    /// to an int. Since 3 - 2*progress lies in [2,3) for progress in (0,0.5], it reads "2" for
    /// about 1.5 s and then "1" for about 1.5 s. The claim fires roughly 3.5 s after start.
    /// </summary>
    private IEnumerator StartAutoClaimProcess()
    {
        float startValue = AUTO_CLAIM_TIMER;
        float endValue = 1;
        claimButtonText.text = "CLAIM-" + startValue + "s";

        yield return new WaitForSeconds(0.5f); 

        // timer advances by the frame's deltaTime once per frame until it reaches the 3 s
        // duration.
        for (float duration = startValue, timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            claimButtonText.text = "CLAIM-" + (int)Mathf.Lerp(startValue, endValue, progress) + "s";
            yield return null;
        }

        // Shares the tap handler, so the auto-claim is subject to the same guards and internet
        // check.
        ClaimButtonClicked();
    }

    private void ClaimButtonClicked()
    {
        // Either flag blocks the claim: the global one covers other panels and sessions, the local
        // one covers this panel.
        if (Game.LeaderboardRewardClaimed || rewardClaimed)
            return;

        SoundController.data.playTap();

        // Offline, it returns before any flag changes, so the button stays up and a later tap can
        // claim.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("main", "footer", "leaderboard", "claim");
        // Cash is added before tracking so the logged total already includes the reward.
        Economy.AddCash(lbPlayerModel.coinReward);
        Track.TrackCounter("cash", "earn", "leaderboard", "", Economy.TotalCash.ToString(),
                           lbPlayerModel.coinReward.ToString(), "coins");
        // XP is granted by LevelProgressionManager; lbPlayerModel.xpReward is used here only to
        // decide whether the XP animation plays.
        LevelProgressionManager.CheckAndGrantXpForLeaderboardRank();

        //Play animation
        PlayClaimAnimation();

        rewardClaimed = true;
        // Records the claim globally so other panels and OnDestroy skip crediting again.
        Game.SetLeaderboardClaimState(true);

        // Re-evaluates the claim conditions now that the claim has been recorded.
        SetClaimButton();
    }

    /// <summary>
    /// Hides navigation during the flight. With both rewards, the XP burst starts 0.4 s after the
    /// coins and the reset runs at 1.8 s; with one reward, the reset runs at 1.5 s.
    /// </summary>
    private void PlayClaimAnimation()
    {
        _leaderboardScroll.BackButton.SetActive(false);
        _leaderboardScroll.XpProgressBar.SetActive(false);
        _leaderboardScroll.CoinXpAnimBg.SetActive(true);
        

        if (lbPlayerModel.coinReward > 0)
        {
            PlayCoinAnimation(); 
            if (lbPlayerModel.xpReward > 0)
            {
                // Invoke uses method names as strings; renaming PlayXpAnimation or PostAnimReset
                // breaks these calls and the CancelInvoke calls in OnDisable.
                Invoke("PlayXpAnimation", 0.4f);
                Invoke("PostAnimReset", 1.8f);
            }
            else
            {
                Invoke("PostAnimReset", 1.5f);
            }
        }
        else if(lbPlayerModel.xpReward > 0)
        {
            PlayXpAnimation();
            Invoke("PostAnimReset", 1.5f);
        }
    }

    private void PlayCoinAnimation()
    {
        _leaderboardScroll.InfoButton.SetActive(false);
        _leaderboardScroll.CoinsCounter.SetActive(true);
        // Coins fly from the coin chip to the scroll's coin counter, and
        // RaiseOnRefreshEconomyWithAnim is passed as the completion callback.
        IEnumerator coinEnu = AnimationManager.Style.PlayBurstAnimationEnumerator(coinPrefab.GetAsset(), coinRewardContainer.transform.position, _leaderboardScroll.CoinCounterPos, GameEvents.RaiseOnRefreshEconomyWithAnim, animLayer.transform);
        StartCoroutine(coinEnu);
    }

    private void PlayXpAnimation()
    {
        // The XP bar is re-shown so it can act as the flight target after PlayClaimAnimation hid
        // it.
        _leaderboardScroll.XpProgressBar.SetActive(true);
        IEnumerator xpEnu = AnimationManager.Style.PlayBurstAnimationEnumerator(xpPrefab.GetAsset(), xpRewardContainer.transform.position, _leaderboardScroll.XpProgressBar.transform.position, null, animLayer.transform);
        StartCoroutine(xpEnu);
    }

    private void PostAnimReset()
    {
        // Restores the back button and removes the animation background; the XP bar stays as the
        // last animation left it.
        _leaderboardScroll.BackButton.SetActive(true);
        _leaderboardScroll.CoinXpAnimBg.SetActive(false);
    }

    private int GetCoinRewardValue()
    {
        return LeaderboardPlayerPanel.GetLeaderboardCoinRewardFromRank(lbPlayerModel.rank);
    }

    /// <summary>
    /// Static, and expects a 1-based position. It returns 0 beyond position 10, when XP cannot be
    /// granted, or when the table is shorter than the position; otherwise it returns
    /// LeaderboardXP[lbRank - 1].
    /// </summary>
    public static int GetXpRewardValue(int lbRank)
    {
        if (lbRank > 10)
        {
            return 0;
        }

        if (!LevelProgressionManager.CanGrantXP() || lbRank > LevelProgressionManager.RuntimeData.LeaderboardXP.Count)
        {
            return 0;
        }

        return LevelProgressionManager.RuntimeData.LeaderboardXP[lbRank - 1];
    }

    private void OnDisable()
    {
        // Cancels pending animation steps so they do not run after the panel is disabled.
        if (IsInvoking("PlayXpAnimation"))
        {
            CancelInvoke("PlayXpAnimation");
        }

        if (IsInvoking("PostAnimReset"))
        {
            CancelInvoke("PostAnimReset");
        }

    }

    /// <summary>
    /// If the panel is destroyed while the local user's claim is still pending, the coins are
    /// credited without animation or XP and the claim is recorded. Returns early when there is no
    /// current leaderboard.
    /// </summary>
    private void OnDestroy()
    {
        if (LeaderboardDataManager.CurrentLeaderboard == null)
            return;

        if (lbPlayerModel.tabState == LeaderboardScreen.TAB_STATE.CURRENT && lbPlayerModel.rank != LB_PLAYER_RANK.JACK
            && !Game.LeaderboardRewardClaimed && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE
            && lbPlayerModel.refId == UserWrapper.SyncId && !isStickyPanel && !string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))
        {
            Track.TrackCounter("main", "footer", "leaderboard", "claim");
            Economy.AddCash(lbPlayerModel.coinReward);
            Track.TrackCounter("cash", "earn", "leaderboard", "", Economy.TotalCash.ToString(),
                               lbPlayerModel.coinReward.ToString(), "coins");
            Game.SetLeaderboardClaimState(true);
        }
    }
}
