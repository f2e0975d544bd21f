/*
 * Runs the Word Strike game-over popup. Initialize stores the result type, the game, the event id
 * and the leaderboard rank from before the game; PostShow fills each section and then starts
 * PlayAnimation. PlayAnimation stamps the win, draw or lose word, lights one shield per medal
 * earned and greys the rest. It then runs two coroutines side by side: PlayShieldAnimation flies
 * the earned shields to the medal counter and counts it up, and AppearTopBottom fades in the
 * profiles, header, leaderboard and buttons. Rematch charges a ticket first, then coins, then a
 * rewarded ad.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;
using UnityEngine.UIElements;

/// <summary>
/// Initialize must run before PostShow, because every setup method reads the type, game, event id
/// and status that Initialize stores.
/// </summary>
public class WSGameOverScreen : PopupScreen
{
    [SerializeField]
    private QuestPanelProfileImage userProfile;
    [SerializeField]
    private QuestPanelProfileImage opponentProfile;
    [SerializeField]
    private WELRERENText playerScore;
    [SerializeField]
    private WELRERENText opponentScore;

    [SerializeField]
    private CoinsCounterObj coinsCounterObj;
    [SerializeField]
    private TicketProgressBar ticketProgressBar;
    [SerializeField]
    private WELRERENText medalsCount;
    [SerializeField]
    private GameObject shieldSprite;
    [SerializeField]
    private GameObject header;
    [SerializeField]
    private GameObject continueButton;
    [SerializeField]
    private GameObject playAgainButton;
    [SerializeField]
    private GameObject playButtonDisabled;
    [SerializeField]
    private GameObject useTicket;
    [SerializeField]
    private GameObject useCoins;
    [SerializeField]
    private GameObject useAds;
    [SerializeField]
    private WELRERENText playNowCoinsCount;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Transform scrollViewContent;
    [SerializeField]
    private GameObject lbPanelsParent;
    [SerializeField]
    private GameObject lbPanel;
    [SerializeField]
    private CanvasGroup seeMoreButton;
    [SerializeField]
    private GameObject backGround;
    [SerializeField]
    private GameObject youWinRays;
    [SerializeField]
    private WELRERENImage winDrawImage;
    [SerializeField]
    private GameObject confettiParticles;
    [SerializeField]
    private GameObject shineEffectVertical;
    [SerializeField]
    private GameObject shineEffectHorizontal;
    [SerializeField]
    private GameObject[] shieldGranted;
    [SerializeField]
    private GameObject[] greyedShield;
    [SerializeField]
    private GameObject starAnimation;
    [SerializeField]
    private GameObject[] ghostShield;
    [SerializeField]
    private GameObject shieldRays;
    [SerializeField]
    private GameObject shieldGlow;
    /// <summary>
    /// PlayShieldAnimation deactivates indices 0 to 4 of this array and of ghostShield, so both
    /// need at least five entries.
    /// </summary>
    [SerializeField]
    private GameObject[] trail;
    /// <summary>
    /// Medal counts per result, read by GameResult and SetupWinLossImage: index 0 for a win, 1 for
    /// a loss and 2 for a draw.
    /// </summary>
    private int[] _medalGiven;
    /// <summary>
    /// Medals earned this game. PlayAnimation sets it from GameResult and passes it on to
    /// PlayShieldAnimation.
    /// </summary>
    private int _limit;
    private int _eventId;
    /// <summary>
    /// One-based rank from before the game. If it is a larger number than _currentLbRank, the user
    /// moved up and AppearTopBottom plays RankAnimation.
    /// </summary>
    private int _previousLbRank;
    /// <summary>
    /// Stays -1 until SetupLbPanels reads the user's current rank from the event data.
    /// </summary>
    private int _currentLbRank = -1;
    /// <summary>
    /// The leaderboard panel whose key matches UserWrapper.SyncId. RankAnimation and
    /// ShowLbPanelsWithoutAnim reorder it.
    /// </summary>
    private RectTransform _selfPanel;

    /// <summary>
    /// Minimum number of panels SetupLbPanels keeps before it may stop or skip entries.
    /// </summary>
    private const int LB_PANEL_COUNT = 3;
    private const string DRAW_SPRITE_NAME = "draw_word_strike";
    private const string WIN_SPRITE_NAME = "you_win_word_strike";
    private const string HARD_LUCK_SPRITE_NAME = "hard_luck_word_strike";

    private readonly Color32 HARD_LUCK_COLOR = new Color32(255, 166, 166, 255);
    MiniGame.CompletionType type;
    WordStrike game;
    MiniGameStatus status;
    GameObject spriteScoreBubble;
    /// <summary>
    /// Medal count for this game's result as text. SetupWinLossImage fills it, and each dialog
    /// tracking call sends it.
    /// </summary>
    private string track_g = string.Empty;
    RectTransform CanvasRect;
    /// <summary>
    /// Static, so a handler added by ShowPowerupRewardAnimation outlives this screen until
    /// StartGameAfterAdWatched removes it.
    /// </summary>
    public static System.Action OnTicketAnimationComplete;
    private GameObject ticketRewardAnimationObject;
    public static void RaiseOnTicketAnimationComplete() => OnTicketAnimationComplete?.Invoke();
    /// <summary>
    /// Expects parameters in this order: completion type, WordStrike game, event id, previous
    /// leaderboard rank.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        type = (MiniGame.CompletionType)parameters[0];
        game = (WordStrike)parameters[1];
        _eventId = (int)parameters[2];
        _previousLbRank = (int)parameters[3];
        // The status is fixed when the screen opens. SetupPlayButton, RematchClicked and
        // AppearTopBottom all read this stored value rather than checking the event again.
        status = EventsDataManager.EventsMap[_eventId].IsLive() ? MiniGameStatus.LIVE : MiniGameStatus.COMPLETE;
        _medalGiven = Runtime.WordStrikeMedalCount;
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // SetupCompletionSection must run before the tracking call below, because it fills track_g
        // for it.
        SetupCompletionSection();
        WSGameboardTopHUD.RaiseOnDisableTimerCanvas();
        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(game), "", "game_over", "view", track_g, Economy.Tickets.ToString());
        StartCoroutine(PlayAnimation());
    }

    void SetupCompletionSection()
    {
        SetupProfile();
        SetupPlayButton();
        SetupScore();
        SetupWinLossImage();
        SetupHeader();
        // SetupLbPanels comes last. It sets _currentLbRank and _selfPanel, which AppearTopBottom
        // and its helpers read after the intro animation.
        SetupLbPanels();
    }

    /// <summary>
    /// Picks the word sprite, tint and tracked medal count per result. A type outside LOST, DRAW
    /// and WON leaves the sprite, colour and track_g unchanged.
    /// </summary>
    void SetupWinLossImage()
    {
        if (type == MiniGame.CompletionType.LOST) {
            winDrawImage.sprite = WarsAssetLoader.LoadAsset(winDrawImage.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, HARD_LUCK_SPRITE_NAME, "popupassetbundle") as Sprite;
            winDrawImage.color = HARD_LUCK_COLOR;
            track_g = Runtime.WordStrikeMedalCount[1].ToString();
        }
        else if (type == MiniGame.CompletionType.DRAW) {
            winDrawImage.sprite = WarsAssetLoader.LoadAsset(winDrawImage.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, DRAW_SPRITE_NAME, "popupassetbundle") as Sprite;
            track_g = Runtime.WordStrikeMedalCount[2].ToString();
            winDrawImage.color = Color.white;
        }
        else if (type == MiniGame.CompletionType.WON) {
            winDrawImage.sprite = WarsAssetLoader.LoadAsset(winDrawImage.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, WIN_SPRITE_NAME, "popupassetbundle") as Sprite;
            winDrawImage.color = Color.white;
            track_g = Runtime.WordStrikeMedalCount[0].ToString();
        }
    }

    /// <summary>
    /// Steps through the result intro with waits. It ends by starting PlayShieldAnimation and
    /// AppearTopBottom, which then run together.
    /// </summary>
    IEnumerator PlayAnimation()
    {
        RectTransform winRays = youWinRays.GetComponent<RectTransform>();

        if (type == MiniGame.CompletionType.WON) {
          
            winRays.gameObject.SetActive(true);
            DOTweenModuleUI.DOFade(winRays.GetComponent<CanvasGroup>(), 0.3f, 0.1f);
        }
        else {

            winRays.gameObject.SetActive(false);
        }
        RectTransform winDrawLoseRect = winDrawImage.GetComponent<RectTransform>();
        DOTweenModuleUI.DOFade(winDrawLoseRect.GetComponent<CanvasGroup>(), 1f, 0.2f);
        // Bounce in three chained 0.2 s tweens, 1.4 then 0.8 then 1. On a win, the vertical shine
        // and confetti start only once the bounce finishes.
        winDrawLoseRect.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.2f).OnComplete(
                        () => winDrawLoseRect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.2f).OnComplete(() 
                        => winDrawLoseRect.DOScale(new Vector3(1f, 1f, 1f), 0.2f).OnComplete(() => {

                            if (type == MiniGame.CompletionType.WON)
                            {
                                 shineEffectVertical.SetActive(true);
                                RectTransform shineRect = shineEffectVertical.GetComponent<RectTransform>();
                                shineRect.DOLocalMoveY(-50, 1.5f).OnComplete(() => shineEffectVertical.SetActive(false));
                                confettiParticles.SetActive(true);
                            }
                            else {

                                confettiParticles.SetActive(false);
                            }

                        })));
        // Realtime waits ignore Time.timeScale. The plain WaitForSeconds waits used later do not.
        yield return new WaitForSecondsRealtime(0.5f);
            
        if(type != MiniGame.CompletionType.LOST) {

            DOTweenModuleUI.DOFade(shieldRays.GetComponent<CanvasGroup>(), 1f, 0.5f);
        }
        else {

            shieldRays.SetActive(false);
        }
        // Stored in a field so the medal count and the shield loops below use the same value.
        _limit = GameResult();
        // With five medals for a win, earned shields fill slots 0 to _limit-1 and greyed slots run
        // up to index 4. Example: a loss worth 2 lights slots 0 and 1 and greys 2 to 4.
        if (_medalGiven[0] == 5) {

            for (int j = 0; j < _limit; j++) {

                var shieldGiven = shieldGranted[j].GetComponent<RectTransform>();
                shieldGiven.gameObject.SetActive(true);
                DOTweenModuleUI.DOFade(shieldGiven.GetComponent<CanvasGroup>(), 1f, 0.2f);
                shieldGiven.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.15f).OnComplete(
                        () => shieldGiven.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.1f).OnComplete(
                        () => shieldGiven.DOScale(new Vector3(1.15f, 1.1f, 1.2f), 0.07f)));
                //playfade shield appear animation
                yield return new WaitForSeconds(0.1f);
            }
            for (int j = _limit; j < _medalGiven[0]; j++) {

                greyedShield[j].SetActive(true);
                DOTweenModuleUI.DOFade(greyedShield[j].GetComponent<CanvasGroup>(), 1f, 0.1f);

            }
        }
        else {

            // Otherwise every index is shifted by one. Example: _medalGiven[0] = 3 and a loss
            // worth 1 light slot 1 and grey slots 2 and 3.
            for (int j = 1; j < _limit + 1; j++) {

                var shieldGiven = shieldGranted[j].GetComponent<RectTransform>();
                shieldGiven.gameObject.SetActive(true);
                DOTweenModuleUI.DOFade(shieldGiven.GetComponent<CanvasGroup>(), 1f, 0.2f);
                shieldGiven.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.15f).OnComplete(
                        () => shieldGiven.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.1f).OnComplete(
                        () => shieldGiven.DOScale(new Vector3(1.15f, 1.1f, 1.2f), 0.07f)));
                //playfade shield appear animation
                yield return new WaitForSeconds(0.3f);
            }
            for (int j = _limit + 1; j < _medalGiven[0] + 1; j++) {

                greyedShield[j].SetActive(true);
                DOTweenModuleUI.DOFade(greyedShield[j].GetComponent<CanvasGroup>(), 1f, 3);
                yield return new WaitForSeconds(0.2f);
            }
        }
        
        // On a win, the horizontal shine runs for 1 s and turns on starAnimation when it ends,
        // while the win rays fade back out.
        yield return new WaitForSeconds(0.4f);
        backGround.GetComponent<WELRERENImage>().color = new Color(255, 255, 255);
        DOTweenModuleUI.DOFade(backGround.GetComponent<CanvasGroup>(), 1f, 0.5f);
        if (type == MiniGame.CompletionType.WON) {
            
            shineEffectHorizontal.SetActive(true);
            RectTransform shineRect = shineEffectHorizontal.GetComponent<RectTransform>();
            shineRect.DOLocalMoveX(400, 1).OnComplete(()=>starAnimation.SetActive(true));
            DOTweenModuleUI.DOFade(winRays.GetComponent<CanvasGroup>(), 0f, 0.5f);
        }
        yield return new WaitForSeconds(1f);
        // The two coroutines are started, not yielded on, so the medal fly-in and the top, bottom
        // and leaderboard reveal overlap.
        StartCoroutine(PlayShieldAnimation(_limit, _medalGiven[0]));
        StartCoroutine(AppearTopBottom());
    }

    /// <summary>
    /// Counts the medal label from current to finalValue over about 0.2 s of scaled frame time. It
    /// ends by calling RefreshMedals, so the label lands on the exact stored total.
    /// </summary>
    IEnumerator PlayShieldGrantAnimation(int current,int finalValue)
    {
        float duration = 0.2f;
        float timer = 0.0f;
        while(timer<duration) {
            float progress = timer / duration;
            // The int cast truncates. Example: counting 9 to 12 at progress 0.5 gives Lerp 10.5,
            // shown as 10.
            medalsCount.text = ((int)Mathf.Lerp(current,finalValue, progress)).ToString();
            timer += Time.deltaTime;
            yield return null;
        }
        RefreshMedals();
    }

    void RefreshMedals()
    {
        medalsCount.text =  WordStrikeManager.Instance.Medals.ToString();
    }
    /// <summary>
    /// Fades in both profiles, then the header, then the leaderboard, then the buttons. The
    /// realtime waits keep the first steps independent of Time.timeScale.
    /// </summary>
    IEnumerator AppearTopBottom()
    {
        DOTweenModuleUI.DOFade(opponentProfile.GetComponent<CanvasGroup>(), 1f, 0.5f);
        DOTweenModuleUI.DOFade(userProfile.GetComponent<CanvasGroup>(), 1f, 0.5f);
        yield return new WaitForSecondsRealtime(0.3f);
        DOTweenModuleUI.DOFade(header.GetComponent<CanvasGroup>(), 1f, 0.5f);
        yield return new WaitForSecondsRealtime(1.5f);
        // A smaller rank number is better, so this branch runs only when the user climbed. The 3 s
        // wait gives RankAnimation time to finish before the buttons appear.
        if (_previousLbRank > _currentLbRank) {

            DOTweenModuleUI.DOFade(lbPanelsParent.GetComponent<CanvasGroup>(), 1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(RankAnimation());
            yield return new WaitForSeconds(3f);
        }
        else {

            ShowLbPanelsWithoutAnim();
            DOTweenModuleUI.DOFade(lbPanelsParent.GetComponent<CanvasGroup>(), 1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
        }

        DOTweenModuleUI.DOFade(seeMoreButton, 1f, 0.5f);
        DOTweenModuleUI.DOFade(continueButton.GetComponent<CanvasGroup>(), 1f, 0.5f);
        // Ended events get the disabled play button, matching what SetupPlayButton activated.
        if (status != MiniGameStatus.LIVE) {
            DOTweenModuleUI.DOFade(playButtonDisabled.GetComponent<CanvasGroup>(), 1f, 0.5f);
        }
        else {
            DOTweenModuleUI.DOFade(playAgainButton.GetComponent<CanvasGroup>(), 1f, 0.5f);
        }
    }

    /// <summary>
    /// Ghost shields first gather at the result word, then fly to shieldSprite and fade. Meanwhile
    /// PlayTrail moves the trails, and the medal label counts up from the total minus limit.
    /// </summary>
    IEnumerator PlayShieldAnimation(int limit, int maxShields)
    {
        yield return new WaitForSeconds(0.1f);
        // Taken after a 0.1 s wait, so it is read after the result word has finished its bounce.
        Vector2 pos = winDrawImage.transform.position;
        // With three slots, ghost indices 1 to limit are used, matching PlayAnimation's shifted
        // layout. Otherwise indices 0 to limit-1 are used.
        if (maxShields == 3) {

            for (int i = 1; i < limit + 1; i++) {

                ghostShield[i].SetActive(true);
                AnimationManager.Style.AnimateScale(ghostShield[i].transform, new Vector3(0.8f, 0.8f, 0.8f), 0.1f);
                AnimationManager.Style.AnimateGlobalMove(ghostShield[i].transform, pos, 0.15f);
            }
            StartCoroutine(PlayTrail(limit, maxShields));
            yield return new WaitForSeconds(0.2f);
            for (int i = 1; i < limit + 1; i++) {

                AnimationManager.Style.AnimateGlobalMove(ghostShield[i].transform, shieldSprite.transform.position, 0.2f);
                DOTweenModuleUI.DOFade(ghostShield[i].GetComponent<CanvasGroup>(), 0f, 0.3f);
            }
        }
        else {

            for (int i = 0; i < limit; i++) {
                ghostShield[i].SetActive(true);
                AnimationManager.Style.AnimateScale(ghostShield[i].transform, new Vector3(0.8f, 0.8f, 0.8f), 0.1f);
                AnimationManager.Style.AnimateGlobalMove(ghostShield[i].transform, pos, 0.15f);
            }
            StartCoroutine(PlayTrail(limit, maxShields));
            yield return new WaitForSeconds(0.2f);
            for (int i = 0; i < limit; i++) {

                AnimationManager.Style.AnimateGlobalMove(ghostShield[i].transform, shieldSprite.transform.position, 0.2f);
                DOTweenModuleUI.DOFade(ghostShield[i].GetComponent<CanvasGroup>(), 0f, 0.3f);
            }
        }
        yield return new WaitForSeconds(0.5f);
        // Example: 12 medals in total with limit 3 counts the label from 9 to 12. This matches the
        // starting value SetupHeader showed.
        StartCoroutine(PlayShieldGrantAnimation(WordStrikeManager.Instance.Medals - limit, WordStrikeManager.Instance.Medals));
        yield return new WaitForSeconds(1.5f);
        if (type == MiniGame.CompletionType.WON) {
            shieldGlow.SetActive(true);
            shieldGlow.GetComponent<RectTransform>().DOLocalMoveX(120, 0.5f);
        }
        // Resets the first five trails and ghost shields after the sequence; both arrays must have
        // at least five entries.
        for (int i = 0; i < 5; i++) {
            trail[i].SetActive(false);
            ghostShield[i].SetActive(false);
        }
    }

    /// <summary>
    /// Sends each trail to its greyed slot's position, then issues moves to the result word and to
    /// shieldSprite together, using the same index range as PlayShieldAnimation.
    /// </summary>
    IEnumerator PlayTrail(int limit, int maxShields)
    {
        Vector2 mid = winDrawImage.transform.position;
        if (maxShields == 3) {

            for (int i = 1; i < limit + 1; i++) {
                Vector2 pos = greyedShield[i].transform.position;
                trail[i].SetActive(true);
                AnimationManager.Style.AnimateGlobalMove(trail[i].transform, pos, 0.1f);
            }
            yield return new WaitForSeconds(0.1f);
            for (int i = 1; i < limit + 1; i++) {

                AnimationManager.Style.AnimateGlobalMove(trail[i].transform, mid, 0.3f);
                AnimationManager.Style.AnimateGlobalMove(trail[i].transform, shieldSprite.transform.position, 0.3f);
            }
        }
        else {

            for (int i = 0; i < limit; i++) {
                Vector2 pos = greyedShield[i].transform.position;
                trail[i].SetActive(true);
                AnimationManager.Style.AnimateGlobalMove(trail[i].transform, pos, 0.1f);
            }
            yield return new WaitForSeconds(0.1f);
            for (int i = 0; i < limit; i++) {

                AnimationManager.Style.AnimateGlobalMove(trail[i].transform, mid, 0.3f);
                AnimationManager.Style.AnimateGlobalMove(trail[i].transform, shieldSprite.transform.position, 0.3f);

            }
        }
    }

    void SetupHeader()
    {

        coinsCounterObj.Init();
        ticketProgressBar.Setup();
        medalsCount.text = WordStrikeManager.Instance.Medals.ToString();
        // Overwrites the line above. The label starts at the total minus this game's medals, and
        // PlayShieldGrantAnimation later counts it up to the total.
        medalsCount.text = (WordStrikeManager.Instance.Medals - GameResult()).ToString();
    }

    /// <summary>
    /// Returns the medal count for the result from _medalGiven. Any type other than DRAW or LOST
    /// takes the win entry at index 0, so the -1 start is always replaced.
    /// </summary>
    int GameResult()
    {
        int result = -1;
        if (type == MiniGame.CompletionType.DRAW) {

            result = _medalGiven[2];
        }
        else if (type == MiniGame.CompletionType.LOST) {

            result = _medalGiven[1];
        }
        else {

            result = _medalGiven[0];
        }
        return result;
    }

    void SetupScore()
    {
        playerScore.text = game.Player1Score.ToString();
        opponentScore.text = game.Player2Score.ToString();
    }

    /// <summary>
    /// A profile lookup that returns null leaves that side's profile image unchanged.
    /// </summary>
    void SetupProfile()
    {
        ProfileData user = ProfileManager.GetProfileData(game.Player1Refid);
        ProfileData opponent = ProfileManager.GetProfileData(game.Player2Refid);
        if (user != null)
        {
            userProfile.Setup(user, false);
        }
        if (opponent != null)
        {
            opponentProfile.Setup(opponent, false);
        }
    }

    /// <summary>
    /// Ended events show only the disabled button. Live events show exactly one payment option.
    /// </summary>
    void SetupPlayButton()
    {
        if (status == MiniGameStatus.LIVE)
        {
            playAgainButton.SetActive(true);
            // Tickets first, then coins if TotalCash covers TicketCoinValue, then an ad.
            // RematchClicked charges in this same order, so the option shown is the one charged.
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
        else
        {
            playAgainButton.SetActive(false);
            playButtonDisabled.SetActive(true);
        }
    }

    public void RematchClicked()
    {
        SoundController.data.playTap();
        // The internet check gates every payment path. When offline, nothing is charged and no
        // tracking call is made.
        if (!UIController.instance.CheckForInternet()) {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        }
        else {
            if (status == MiniGameStatus.LIVE) {
                if (Economy.Tickets > 0) {
                    Economy.TicketConsumed("word_strike", "event_play");
                    WordStrikeManager.Instance.CreateNewGame();
                }
                else if (Economy.TotalCash >= Runtime.TicketCoinValue) {
                    Economy.SubtractCash(Runtime.TicketCoinValue);
                    // The cash spend is tracked and the economy display refreshed before the new
                    // game is created.
                    Track.TrackCounter("cash", "spend", "event_play", _eventId.ToString(), Economy.TotalCash.ToString(), Runtime.TicketCoinValue.ToString());
                    GameEvents.RaiseOnQuickRefreshEconomy();
                    WordStrikeManager.Instance.CreateNewGame();
                }
                else {

                    WatchAdPlayNow();
                }
            }
            else {
                // Ended events only show a toaster, but the play_again tracking below still fires.
                UIController.instance.ShowToaster("This event has ended", Toaster.Type.INFO);
            }
            Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(game), "", "game_over", "play_again", track_g, Economy.Tickets.ToString());
        }
    }

    /// <summary>
    /// Shows a rewarded video. On success, the ad network's callback leads to
    /// ShowPowerupRewardAnimation, and its animation's completion event starts the game.
    /// </summary>
    void WatchAdPlayNow()
    {
        if (!UIController.instance.CheckForInternet()) {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        }
        else {
            Track.TrackCounter("dialog", "", "", "w2e", "click", "event_play", "", "", "");
            // Resetting the delegate to null before subscribing leaves this screen's handler as
            // the only one attached.
            AdNetwork.rewardedVideoWatchSuccessful = null;
            AdNetwork.rewardedVideoWatchSuccessful += ShowPowerupRewardAnimation;
            bool success = AdNetwork.instance.CheckAndShowRewardedVideo();
            // If no video could be shown, the handler is removed so a later ad success elsewhere
            // does not start a game from here.
            if (!success) {
                AdNetwork.rewardedVideoWatchSuccessful = null;
                UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
                Track.TrackCounter("dialog", "", "", "w2e", "failed", "event_play", "", "", "");
                Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "event_play", "", "", "");
            }
            else {
                Track.TrackCounter("dialog", "", "", "w2e", "success", "event_play", "", "", "");
            }
        }
    }

    /// <summary>
    /// Unsubscribes first, so one raise of OnTicketAnimationComplete starts exactly one game. It
    /// then creates the game and consumes a ticket.
    /// </summary>
    void StartGameAfterAdWatched()
    {
        OnTicketAnimationComplete -= StartGameAfterAdWatched;
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "event_play", "", "", "");
        WordStrikeManager.Instance.CreateNewGame();
        Economy.TicketConsumed("", "event_play");
    }

    void ShowPowerupRewardAnimation()
    {
        // Clears the ad callback so it fires once, then waits on the static
        // OnTicketAnimationComplete to start the game.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        OnTicketAnimationComplete += StartGameAfterAdWatched;
        // The claim popup is shown immediately, with the ticket progress bar's RectTransform
        // passed as an argument.
        PSScreenManager.ShowPopupImmediate<StorePowerupClaimAnimation>(1, PowerupTypes.WordRadar, ticketProgressBar.GetComponent<RectTransform>(), true, true);
    }

    public void ContinueClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(game), "", "game_over", "events", track_g, Economy.Tickets.ToString());
        UIController.instance.ShowEventsScreen();
    }

    public void SeeMoreClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(game), "", "game_over", "leaderboard", track_g, Economy.Tickets.ToString());
        // Uses WordStrikeManager.Instance.currentEventId, not _eventId, and recomputes live status
        // at click time. It passes "game_over" to the leaderboard screen.
        PSScreenManager.ShowScreen<WSLeaderboardScreen>(EventsDataManager.EventDataMap[WordStrikeManager.Instance.currentEventId].GetSortedLeaderboardList(), WordStrikeManager.Instance.currentEventId, EventsDataManager.EventsMap[WordStrikeManager.Instance.currentEventId].IsLive() ? MiniGameStatus.LIVE : MiniGameStatus.COMPLETE, "game_over");
    }

    /// <summary>
    /// The empty override leaves the hardware back button with no effect on this popup.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    /// <summary>
    /// Builds a short window of leaderboard panels around the user's old and new ranks. It then
    /// moves the user's panel to its old slot so RankAnimation can lift it.
    /// </summary>
    void SetupLbPanels()
    {
        scrollRect.verticalNormalizedPosition = 1f;
        List<KeyValuePair<string, int>> leaderboard = EventsDataManager.EventDataMap[WordStrikeManager.Instance.currentEventId].GetSortedLeaderboardList();
        int n = leaderboard.Count;
        _currentLbRank = EventsDataManager.EventDataMap[WordStrikeManager.Instance.currentEventId].GetUserRank();
        int panelsCreated = 0;
        int selfIndex = -1;
        for (int i = 0; i < n; i++) {
            var kvp = leaderboard[i];
            int rank = i + 1;
            // Skips ranks more than one above the new rank while at least LB_PANEL_COUNT entries
            // remain after them. Example: 10 entries, new rank 3: rank 1 is skipped, and panels
            // start at rank 2.
            if (rank + 1 < _currentLbRank && n - rank >= LB_PANEL_COUNT)
                continue;
            // selfIndex records how many panels were created before the previous rank's entry. If
            // no entry has that rank, it stays -1 and the sibling index below becomes 0.
            if (rank == _previousLbRank)
                selfIndex = panelsCreated;
            // Stops after the rank just below the previous rank, once LB_PANEL_COUNT panels exist.
            // Example: previous rank 6, new rank 3, 10 entries: panels for ranks 2 to 7, selfIndex
            // 4, sibling index 5.
            if (rank > _previousLbRank + 1 && panelsCreated >= LB_PANEL_COUNT)
                break;
            panelsCreated++;
            var panel = Instantiate(lbPanel, scrollViewContent, false);
            panel.transform.localScale = Constants.VECTOR3_ONE;
            panel.SetActive(true);
            panel.GetComponent<WsLeaderboardPanel>().Setup(new WSLeaderboardData(i + 1, kvp.Value, kvp.Key), forGameOverScreen: true);
            // Matching by sync id, not by rank, picks out the user's own panel whatever position
            // it was created in.
            if (kvp.Key == UserWrapper.SyncId) {
                _selfPanel = panel.GetComponent<RectTransform>();
            }
        }
        _selfPanel.SetSiblingIndex(selfIndex + 1);
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollViewContent.GetComponent<RectTransform>());
        // Layout is rebuilt before and after moving to the bottom, so the scroll position applies
        // to the new panel sizes.
        scrollRect.verticalNormalizedPosition = 0;
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollViewContent.GetComponent<RectTransform>());
    }

    /// <summary>
    /// After 1 s, enlarges the user's panel and pushes each active panel above it down. It then
    /// slides the user's panel to its new slot, reinserts it and scrolls back to the top.
    /// </summary>
    IEnumerator RankAnimation()
    {
        var finalPos = _selfPanel.anchoredPosition.y;
        // The target is y = 0 for first place. Otherwise it is one panel height plus 10 below
        // that, the slot after one panel.
        if (_currentLbRank == 1) {
            finalPos = 0;
        }
        else {
            finalPos = -_selfPanel.sizeDelta.y - 10;
        }
        yield return new WaitForSeconds(1f);
        // Sibling index the panel takes afterwards: 1 for first place, 2 otherwise, matching
        // finalPos.
        var startIndex = _currentLbRank == 1 ? 1 : 2;
        _selfPanel.DOScale(1.2f, 0.1f).OnComplete(() => {

            // Only panels before the user's panel in sibling order move. The loop breaks on
            // reaching it, and inactive children are skipped.
            for (int i = 0; i < scrollViewContent.childCount; i++) {

                Transform child = scrollViewContent.GetChild(i);
                if (!child.gameObject.activeSelf)
                    continue;
                RectTransform rect = child.GetComponent<RectTransform>();
                if (_selfPanel == rect)
                    break;
                Vector2 pos = rect.anchoredPosition;
                // Each of those panels moves down by its own height minus 30. Example: a 120-high
                // panel at y = -130 goes to -220.
                rect.DOAnchorPosY(pos.y - rect.sizeDelta.y + 30, 0.5f);
            }
            _selfPanel.DOAnchorPosY(finalPos, 0.5f).OnComplete(() => {

                // Resetting the sibling order after the slide keeps the layout order matching the
                // new on-screen position.
                _selfPanel.SetSiblingIndex(startIndex);
                _selfPanel.DOScale(Vector3.one, 0.1f);
            });
            scrollRect.DOVerticalNormalizedPos(1, 0.5f);
        });
    }

    /// <summary>
    /// Places the user's panel without animation: index 1 for first place, 3 for last place, 2
    /// otherwise.
    /// </summary>
    void ShowLbPanelsWithoutAnim()
    {
        MiniGameEventData eventData = EventsDataManager.EventDataMap[WordStrikeManager.Instance.currentEventId];
        // The entry count is real players plus bots plus one; that total is what decides last
        // place.
        int count = eventData.LeaderboardRealPlayers.Count + eventData.LeaderboardBots.Count + 1;
        // Example: with count 10, rank 10 gives index 3, rank 4 gives index 2 and rank 1 gives
        // index 1.
        int index = _currentLbRank == 1 ? 1 : _currentLbRank == count ? 3 : 2;
        _selfPanel.SetSiblingIndex(index);
        scrollRect.verticalNormalizedPosition = 1f;
    }
}
