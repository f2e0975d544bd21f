/*
 * Drives an in-game leaderboard score badge that slides in and out, switches between a trophy
 * look, a booster-count look and a free-booster timer look, and counts its shown number up to the
 * new score. Show fills the text and calls SetupPanel, which also reruns on berserk start and end
 * events and after a boosted count finishes. PlayLbScoreAnim slides the badge in and either counts
 * at once or first flies a "+N" label into it before PlayCoinsCounterAnim commits the boosted
 * points. ClosePanel slides the badge off and raises OnAnimationCompleted when that tween ends.
 * Hide commits any pending boosted value, clears the static instance and destroys the object.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Coffee.UIExtensions;

public class GameboardLbScore : MonoBehaviour {
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject trophy;
    [SerializeField] private GameObject booster;
    [SerializeField] private TMP_Text boosterCount;
    [SerializeField] private GameObject boosterCountPanel;
    [SerializeField] private TMP_Text lbScore;
    [SerializeField] private UIGradient bgGradient;
    [SerializeField] private UIShiny shineEffect;
    [SerializeField] private GameObject berserkBoosterBG;
    [SerializeField] private TextMeshProUGUI berserkBoosterTimerText;
    [SerializeField] private GameObject freeBoosterActivatedToaster;
    [SerializeField] private UIShadow noBerserkShadow;
    [SerializeField] private UIShadow berserkShadow;

    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] private GameObject particleEffectPrefab;
    [SerializeField] private GameObject textForBoosterPrefab;

    /// <summary>
    /// The green pair is used for both the plain leaderboard look and the berserk look; the booster
    /// pair only when stored boosters remain.
    /// </summary>
    private static readonly Color32 COLOR_LB_TOP = new Color32(107, 208, 139, 255);
    private static readonly Color32 COLOR_LB_BOTTOM = new Color32(24, 131, 58, 255);
    
    private static readonly Color32 COLOR_BOOSTER_TOP = new Color32(230, 153, 115, 255);
    private static readonly Color32 COLOR_BOOSTER_BOTTOM = new Color32(233, 74, 118, 255);

    /// <summary>
    /// Set in Awake and cleared in Hide, so it is null between a Hide and the next Awake; other
    /// panels reach SetupPanel through it.
    /// </summary>
    public static GameboardLbScore instance;

    private bool isGameboardLbScoreActive = false;
    public bool IsGameboardLbScoreActive => isGameboardLbScoreActive;
    /// <summary>
    /// Booster points not yet added to Game.LeaderboardScore. PlayCoinsCounterAnim or Hide adds
    /// them once and resets this to zero; being static, the value outlives a destroyed badge.
    /// </summary>
    private static int lbBoostedScoreValue = 0;
    private bool isUpdatingBerserkTimer = false;

    private GameObject starEffect;
    private GameObject textObj;

    /// <summary>
    /// X anchor used while the berserk toaster shows; PlayLbScoreAnim slides to -130 and ClosePanel
    /// to -270.
    /// </summary>
    const float BOOSTER_STARTED_TOASTER_ANCHORPOS_X = 220;

    public static int LbBoostedScoreValue {
        get => lbBoostedScoreValue;
        set => lbBoostedScoreValue = value;
    }

    public Transform Booster => booster.transform;
    /// <summary>
    /// Static, so a listener hears the close of whichever badge raised it.
    /// </summary>
    public static event Action OnAnimationCompleted;
    public void RaiseOnAnimationCompleted()
    {
        OnAnimationCompleted?.Invoke();
    }
        
    private void Awake() {
        instance = this;
        // Subscribing here and removing in OnDestroy keeps the static berserk events from calling
        // a destroyed badge.
        BerserkModeTimer.OnBerserkModeStarted += SetupPanel;
        BerserkModeTimer.OnBerserkModeOver += SetupPanel;
    }

    private void OnDestroy() {
        BerserkModeTimer.OnBerserkModeStarted -= SetupPanel;
        BerserkModeTimer.OnBerserkModeOver -= SetupPanel;
    }

    public void Show() {
        gameObject.SetActive (true);
        // PlayCoinsCounterAnim later parses this text as its start value, so it must stay a plain
        // integer.
        lbScore.text = Game.LeaderboardScore.ToString();
        SetupPanel();
        isGameboardLbScoreActive = true;
    }

    public void Hide()
    {
        isGameboardLbScoreActive = false;
        gameObject.SetActive(false);
        freeBoosterActivatedToaster.SetActive(false);
            
        // The static value is reset below, so pending boosted points are added to the stored score
        // here or they are lost.
        if (lbBoostedScoreValue > 0) {
            Game.SetLeaderboardScore(Game.LeaderboardScore + lbBoostedScoreValue, "lbscore_hide");
        }

        CheckAndDestroyBoosterAnimationObjects();
        lbBoostedScoreValue = 0;
        instance = null;
        Destroy(gameObject);
    }

    private void CheckAndDestroyBoosterAnimationObjects() {
        if (starEffect != null) {
            DestroyStarParticleEffect();
        }

        if (textObj != null) {
            Destroy(textObj);
        }
    }

    /// <summary>
    /// Flags and shadows are reset first so each branch only turns on what it needs. Berserk is
    /// checked before stored boosters, so a player holding boosters during berserk sees the timer,
    /// not the count. Example: no berserk, BoosterCount 3, leaderboard active → booster icon, count
    /// panel showing "3", booster gradient.
    /// </summary>
    public void SetupPanel() {
        isUpdatingBerserkTimer = false;
        noBerserkShadow.enabled = true;
        berserkShadow.enabled = false;

        if (LeaderboardDataManager.IsLeaderBoardActive() && Game.IsBerserkModeActive()) {
            booster.SetActive(true);
            trophy.SetActive(false);
            boosterCountPanel.SetActive(false);
            bgGradient.color1 = COLOR_LB_TOP;
            bgGradient.color2 = COLOR_LB_BOTTOM;
            berserkBoosterBG.SetActive(true);
            berserkShadow.enabled = true;
            noBerserkShadow.enabled = false;
            isUpdatingBerserkTimer = true;
        } else if (Game.BoosterCount > 0 && LeaderboardDataManager.IsLeaderBoardActive()) {
            booster.SetActive(true);
            trophy.SetActive(false);
            boosterCountPanel.SetActive(true);
            boosterCount.text = Game.BoosterCount.ToString();
            bgGradient.color1 = COLOR_BOOSTER_TOP;
            bgGradient.color2 = COLOR_BOOSTER_BOTTOM;
            berserkBoosterBG.SetActive(false);
        } else {
            booster.SetActive(false);
            trophy.SetActive(true);
            bgGradient.color1 = COLOR_LB_TOP;
            bgGradient.color2 = COLOR_LB_BOTTOM;
            berserkBoosterBG.SetActive(false);
        }
    }

    /// <summary>
    /// Rewrites the timer text every frame only while SetupPanel chose the berserk look.
    /// </summary>
    private void Update() {
        if (!isUpdatingBerserkTimer) return;
        berserkBoosterTimerText.text = BerserkModeTimer.Instance.GetTimeFormatted(TimerFormat.MSNoExtenions);
    }

    // BUTTON CLICKED
    public void LbScorePanelClicked() {
        SoundController.data.playTap();
        // Tracking only fires on screen 3 with GameController.data present; the leaderboard opens
        // either way.
        if (Util.CurScreen == 3 && GameController.data != null) {
            Track.TrackCounter ("game", GameController.currentGame.GameIdForTracking,"leaderboard",
                                "","","",GameController.currentGame.GetOpponentRefId(),"","");
        }

        LeaderboardScreen.prevOpenMpGame = GameController.currentGame;
        UIController.instance.LeaderboardButtonClicked();
    }

    public void ShowBerserkStartedToaster() {
        StartCoroutine(ShowBerserkStartedToasterAnim());
        // Stores the server time at which this toaster was shown.
        Game.LastBerserkStartNotifShownTs = Game.ServerTime;
        Track.TrackCounter("dialog", "", "", "berserk_start", "view", "", "", "", "");
    }

    /// <summary>
    /// Slides in, holds two seconds, then closes; the toaster is hidden only once the slide-out
    /// finishes, through a handler that removes itself when it runs.
    /// </summary>
    private IEnumerator ShowBerserkStartedToasterAnim() {
        SetBerserkToasterStatus(true);
        gameObject.GetComponent<RectTransform>().DOAnchorPosX(BOOSTER_STARTED_TOASTER_ANCHORPOS_X, 0.25f);
        yield return new WaitForSeconds(2);
        // Subscribed just before ClosePanel so the handler runs on this close's completion.
        OnAnimationCompleted += DisableBerserkToaster;
        ClosePanel();
    }

    private void DisableBerserkToaster() {
        OnAnimationCompleted -= DisableBerserkToaster;
        SetBerserkToasterStatus(false);
    }

    /// <summary>
    /// The toaster and the score text swap, so only one of them is visible.
    /// </summary>
    private void SetBerserkToasterStatus(bool active) {
        freeBoosterActivatedToaster.SetActive(active);
        lbScore.gameObject.SetActive(!active);
    }

    /// <summary>
    /// Slides the badge in over 0.25 s and waits 0.7 s. Without a booster the 0.5 s count-up runs
    /// alongside a further 0.7 s wait, then the callback runs and the badge closes; with a booster
    /// the callback is passed on and runs from PlayCoinsCounterAnim instead.
    /// </summary>
    public IEnumerator PlayLbScoreAnim (Action onBurstAnimationComplete, bool boosterUsed = false,
        bool isForGameFinishPoints = false) {
        gameObject.GetComponent<RectTransform>().DOAnchorPosX(-130, 0.25f);
        yield return new WaitForSeconds(0.7f);

        if (!boosterUsed) {
            StartCoroutine(PlayCoinsCounterAnim(isForGameFinishPoints: isForGameFinishPoints));
            yield return new WaitForSeconds(0.7f);
            onBurstAnimationComplete?.Invoke();
            ClosePanel();
        } else {
            // The new score block is preferred; the old one is used when the new one is inactive.
            GameObject startPosObj = GameController.data.newScoreBlock;

            if (!startPosObj.activeSelf) {
                startPosObj = GameController.data.oldScoreBlock;
            }

            // Both points are turned into screen space because the label is placed by assigning
            // them to transform.position.
            Vector2 startPos = RectTransformUtility.WorldToScreenPoint(CameraScale.instance._camera,
                startPosObj.transform.position);

            Vector2 endPos = RectTransformUtility.WorldToScreenPoint(CameraScale.instance._camera,
                transform.position);

            StartCoroutine(ShowTextAnimation(startPos, endPos, onBurstAnimationComplete, isForGameFinishPoints));
        }
    }

    /// <summary>
    /// Spawns a "+N" label on the animation canvas, grows it to scale 3, then starts a move to 250
    /// right and 50 below the badge together with a shrink back to 1. Only the shrink is awaited;
    /// its completion destroys the label, and then the boosted count-up starts.
    /// </summary>
    private IEnumerator ShowTextAnimation(Vector2 startPos, Vector2 endPos, Action onBurstAnimationComplete,
        bool isForGameFinishPoints) {
        SoundController.data.PlayLeaderboardBoosterSound();
        textObj = Instantiate(textForBoosterPrefab, GameController.data.AnimationCanvas.transform.GetChild(0));
        textObj.transform.SetAsLastSibling();
        textObj.GetComponent<TMP_Text>().text = "+" + lbBoostedScoreValue.ToString();
        textObj.transform.position = startPos;
        textObj.gameObject.SetActive(true);
        Tween t = ShortcutExtensions.DOScale(textObj.transform, 3, 0.25f);
        yield return t.WaitForCompletion();
        t = ShortcutExtensions.DOMove(textObj.transform,
            new Vector3(endPos.x + 250f, endPos.y - 50f, 0), 0.5f);
        t = ShortcutExtensions.DOScale(textObj.transform, 1, 0.25f)
            .OnComplete(() => { textObj.gameObject.SetActive(false); Destroy(textObj); });
        yield return t.WaitForCompletion();
        StartCoroutine(PlayCoinsCounterAnim(true, onBurstAnimationComplete, isForGameFinishPoints));
    }

    /// <summary>
    /// Callers chain follow-up work on OnAnimationCompleted, which fires when this slide-out ends.
    /// </summary>
    public void ClosePanel() {
        Logger.Log (11, "CLOSE PANEL CALLED FOR LB SCORE");
        gameObject.GetComponent<RectTransform>().DOAnchorPosX(-270f, 0.25f)
            .OnComplete(RaiseOnAnimationCompleted);
    }

    /// <summary>
    /// Counts from the displayed text to a target. With a booster, the boosted value is committed
    /// to the stored score at once, a star burst plays for 0.5 s and the text grows. If the current
    /// game has results and this is not for finish points, GameFinishPoints is taken off the
    /// target. Example: text "100", score 150, boost 30 → stored 180; with 20 finish points the
    /// display counts 100 to 160.
    /// </summary>
    public IEnumerator PlayCoinsCounterAnim(bool boosterUsed = false, Action callBack = null, bool isForGameFinishPoints=false) {
        Logger.Log (11, "Coins Counter Animation method called");
        // Convert.ToInt32 throws if the text is not an integer.
        int startValue = Convert.ToInt32(lbScore.text);
        int lbFinalValue = 0;

        if (!boosterUsed) {
            lbFinalValue = Game.LeaderboardScore;
        } else {
            Logger.Log (11, "Final value to be added is:" + lbBoostedScoreValue.ToString());
            lbFinalValue = Game.LeaderboardScore + lbBoostedScoreValue;
            Game.SetLeaderboardScore (lbFinalValue, "coins_anim");
            // Reset right after committing so Hide cannot add the same points again.
            lbBoostedScoreValue = 0;
            ShowStarParticleEffect();
            yield return new WaitForSeconds(0.5f);
            DestroyStarParticleEffect();
            lbScore.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.5f);
        }

        if (GameController.currentGame != null && GameController.currentGame.Results &&
            isForGameFinishPoints == false) {
            lbFinalValue -= GameController.currentGame.GameFinishPoints;
        }

        shineEffect.enabled = true;

        // Progress runs from 0 to just under 1 using frame time, and the cast truncates, so the
        // exact target is written after the loop.
        for (float duration = 0.5f, timer = 0; timer < duration; timer += Time.deltaTime) {
            float progress = timer / duration;
            lbScore.text = ((int) Mathf.Lerp(startValue, lbFinalValue, progress)).ToString();
            yield return null;
        }

        if (boosterUsed) {
            // A zero-duration tween snaps the text back to normal scale.
            lbScore.transform.DOScale(Vector3.one, 0);
        }

        lbScore.text = lbFinalValue.ToString();

        // Boosted path: waits, closes, waits for the slide-out, redraws the look via SetupPanel
        // since booster state may have changed, then runs the callback.
        if (boosterUsed) {
            Logger.Log(11, "Booster used..");
            yield return new WaitForSeconds(0.5f);
            ClosePanel();
            yield return new WaitForSeconds(0.5f);
            SetupPanel();
            callBack?.Invoke();
           lbBoostedScoreValue = 0;
        }
    }

    /// <summary>
    /// The burst sits at the same +250, -50 offset from the badge that the flying label heads to.
    /// </summary>
    private void ShowStarParticleEffect() {
        starEffect = Instantiate(particleEffectPrefab, GameController.data.AnimationCanvas.transform.GetChild(0));
        starEffect.transform.SetAsLastSibling();
        Vector2 canvasPos = RectTransformUtility.WorldToScreenPoint(CameraScale.instance._camera,
            gameObject.transform.position);
        starEffect.transform.position = new Vector3(canvasPos.x + 250f, canvasPos.y - 50f, 0);
        starEffect.SetActive(true);
    }

    private void DestroyStarParticleEffect() {
        Destroy(starEffect);
    }
}
