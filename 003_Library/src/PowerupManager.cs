/*
 * Drives the in-game power-up bar for Super Swap, Word Radar and Alliance, which the popups show
 * to players as Word Reveal. It decides from the current game's turn, game-over and last-player
 * state whether each button can be used, keeps the count labels in step, and sends each tap to the
 * game controller, a purchase popup, the store or an explanatory contextual popup. A single
 * instance registers itself in Awake and listens to the static OnPowerupCountUpdated event, so any
 * code can refresh the bar through RaiseOnPowerupCountUpdated. Two timed hint systems run side by
 * side: when the PowerupPrompts experiment is 0, a help popup is scheduled with Invoke after ten
 * seconds; otherwise PowerupPromptsManager prompts show a bobbing text bubble and a
 * micro-animation coroutine for one power-up. HidePowerupPrompt is the common teardown for those
 * prompts, and a drag-card variant applies the same power-ups when a card is dropped on the board.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerupManager : MonoBehaviour
{
    /// <summary>
    /// Local selector used only by EnablePowerUp and DisablePowerUp; the PowerUp components and
    /// most other calls take the separate PowerupTypes enum instead.
    /// </summary>
    public enum PowerUpTypes 
    {
        SuperSwap,
        WordRadar,
        Alliance
    }

    /// <summary>
    /// Set in Awake, so it points at the manager that woke most recently; static helpers such as
    /// CheckAndResetPowerupHelpTimer reach the bar through it and skip their work when it is null.
    /// </summary>
    public static PowerupManager instance; 

    /// <summary>
    /// Static, so it outlives any single manager; this class subscribes UpdatePowerUpData in Awake
    /// and removes it in OnDestroy.
    /// </summary>
    public static System.Action OnPowerupCountUpdated;
    /// <summary>
    /// Lets any code refresh the power-up labels and button states; the null check avoids invoking
    /// an event with no subscribers, which would throw.
    /// </summary>
    public static void RaiseOnPowerupCountUpdated()
    {
        if (OnPowerupCountUpdated != null)
            OnPowerupCountUpdated();
    }
    
    
    /// <summary>
    /// Per-theme Word Radar colour, keyed like the background table below; the three entries hold
    /// the same value.
    /// </summary>
    readonly Dictionary<WELRERENThemes, Color32> WORD_RADAR_THEMED_COLOR  = new Dictionary<WELRERENThemes, Color32>
    {
        {WELRERENThemes.ThemeWWCurrent, new Color32((byte) 77, (byte) 242, (byte) 105, (byte) 255)},
        {WELRERENThemes.VintageTheme, new Color32((byte) 77, (byte) 242, (byte) 105, (byte) 255)},
        {WELRERENThemes.ChristmasTheme, new Color32((byte) 77, (byte) 242, (byte) 105, (byte) 255)}
    };

    /// <summary>
    /// Per-theme tint for the second gradient colour of the power-up section; ZoomIn and ZoomOut
    /// index it with the current theme, so a theme missing from this table throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<WELRERENThemes, Color32> POWERUPS_BG_THEMED_COLOR = new Dictionary<WELRERENThemes, Color32>()
    {
        {WELRERENThemes.ThemeWWCurrent, new Color32((byte)208,(byte)197,(byte)251,(byte)255)},
        {WELRERENThemes.VintageTheme, new Color32((byte) 80, (byte) 190, (byte) 206, (byte) 255)},
        {WELRERENThemes.ChristmasTheme, new Color32((byte) 224, (byte) 148, (byte) 132, (byte) 255)}
    };

    [Header("Data")]
    public bool powerupsShown = false;
    /// <summary>
    /// True while ShowPowerupHelp is scheduled with Invoke; CancelInvokeShowPowerupHelp reads it to
    /// skip a CancelInvoke when nothing is pending.
    /// </summary>
    public bool powerupHelpInvoked = false;
    /// <summary>
    /// Set once the help popup has appeared; after that, CanShowPowerupHelp and
    /// CheckAndSchedulePowerupHelp refuse to show or schedule another.
    /// </summary>
    public bool powerupHelpShown = false;
    /// <summary>
    /// Blocks both scheduling and display of the help popup while the intro is running.
    /// </summary>
    public bool powerupIntroInProgress = false;
    /// <summary>
    /// Raised when the help popup or the coins FTUE opens the contextual popup; cleared when it is
    /// hidden or its invite button is tapped.
    /// </summary>
    public bool contextualPopUpShown = false;

    [Header("PowerUp References")]
    public WELRERENGradient powerupSection;
    public PowerUp superSwapPowerup;
    public PowerUp wordRadarPowerup;
    public PowerUp alliancePowerup;
    public AlliancePowerupMiniPopup alliancePowerupPopup;
    
    [Header("PowerUp FTUE")]
    public GameObject powerupIntroPopupPrefab;
    public GameObject alliancePowerupFTUEPrefab;
    public GameObject alliancePowerupFTUEPanel;

    [Header("Contextual Popup References")]
    public RectTransform contextualArrow;
    public GameObject contextualPopup;
    public Image contextualPowerupIcon;
    public Timer coolDownTimer;
    public TMP_Text contextualTile;
    public TMP_Text contextualInfo;
    public Button contextualInviteButton;
    public GameObject contextualInvitePanelText;
    
    [Header("Prompts References")]
    public RectTransform promptArrow;
    public RectTransform powerupPrompt;
    public TMP_Text promptText;
    
    [Header("Micro interactions")]
    public GameObject wordRadarShineEffect;
    public GameObject wordRadarRipples;
    public WELRERENImage[] wordRadarBubbles;
    /// <summary>
    /// Looked up on every access from the current gameboard, so OnDisable and the Word Radar taps
    /// need GameController.data to hold a board with a BaseGameboard component.
    /// </summary>
    [SerializeField] GameObject wordRadarPowerUpBoardParticleEffect => GameController.data._Gameboard.GetComponent<BaseGameboard>().wordRadarPowerUpBoardParticleEffect;
    public RectTransform wordRevealHint;
    public WELRERENImage wordRevealGlow;
    public WELRERENImage[] hintBars;
    public WELRERENImage swapTile;
    public WELRERENImage swapArrow1;
    public WELRERENImage swapArrow2;

    /// <summary>
    /// The prompt most recently requested through ShowPowerupPrompt; it is passed to
    /// PowerupPromptsManager only when a micro-interaction actually starts.
    /// </summary>
    PowerupPromptType promptToShow = PowerupPromptType.None;
    /// <summary>
    /// Settings of that prompt (power-up, text, delay, priority), read later by the delayed
    /// ShowTextPrompt and ShowMicroInteraction calls and by click tracking.
    /// </summary>
    PowerupPrompt promptData;

    /// <summary>
    /// Each flag stays true while its micro-interaction coroutine runs; IsPowerupPromptActive reads
    /// them, and StopMicroInteractions uses them to know which visuals to reset.
    /// </summary>
    bool superSwapMicroInteractionActive;
    bool wordRadarMicroInteractionActive;
    bool wordRevealMicroInteractionActive;

    /// <summary>
    /// Holds only the most recent micro-interaction coroutine, which StopMicroInteractions stops.
    /// </summary>
    Coroutine lastRoutine;

    /// <summary>
    /// The endless bobbing tween of the text prompt, kept so HidePowerupPrompt can kill it.
    /// </summary>
    Tween tween;
    /// <summary>
    /// Tracking label for prompt events: "pu_prompt" when the prompt has text, otherwise
    /// "pu_micro"; the view event and the click event both use it.
    /// </summary>
    string trackO = string.Empty;

    /// <summary>
    /// Refreshes only the Alliance count label and leaves every button state untouched.
    /// </summary>
    void UpdateAlliancePowerupCount() {
        ShowPowerupCount(alliancePowerup.powerUpCount, Game.PowerupAllianceCount);
    }
    
    /// <summary>
    /// The subscription is made here rather than in OnEnable, so it stays in place while the bar is
    /// disabled; OnDestroy removes it so the static event does not keep calling a destroyed
    /// manager.
    /// </summary>
    void Awake () {
        instance = this;
        PowerupManager.OnPowerupCountUpdated += UpdatePowerUpData;
    }

    /// <summary>
    /// Each enable restarts the ten-second help countdown and resets the gradient to its zoomed-out
    /// form, with the transparent first colour.
    /// </summary>
    void OnEnable () {
        CheckAndSchedulePowerupHelp();
        ZoomOut();
    }

    void OnDestroy() {
        PowerupManager.OnPowerupCountUpdated -= UpdatePowerUpData;
    }
    /// <summary>
    /// Turns off the Word Radar burst on the board so it is not left running while the bar is off.
    /// </summary>
    void OnDisable () {
        wordRadarPowerUpBoardParticleEffect.SetActive(false);
    }

    /// <summary>
    /// Power-ups unlock once the player's total turn count reaches
    /// PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS, and only while a UIController instance
    /// exists.
    /// </summary>
    public static bool CheckIfPowerupsUnlocked() {
        if (UIController.instance != null && Game.TotalTurnCount >= PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same turn threshold as the general unlock, so Alliance unlocks on the same turn as
    /// the other power-ups.
    /// </summary>
    public static bool CheckIfAlliancePowerupUnlocked() {
        if (CheckIfPowerupsUnlocked() && Game.TotalTurnCount >= PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses its own FTUE threshold and, unlike the unlock checks, does not require a UIController.
    /// </summary>
    public static bool CanShowAllianceFtue() {
        if (Game.TotalTurnCount >= PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS_FTUE) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the local enum onto PowerUp.PowerUpState with the matching PowerupTypes value; any
    /// other value does nothing.
    /// </summary>
    public void EnablePowerUp(PowerUpTypes powerUp) {
        if (powerUp == PowerUpTypes.WordRadar) {
                wordRadarPowerup.PowerUpState(true, PowerupTypes.WordRadar);
        } else if (powerUp == PowerUpTypes.SuperSwap) {
                superSwapPowerup.PowerUpState(true, PowerupTypes.SuperSwap);
        } else if (powerUp == PowerUpTypes.Alliance) {
                alliancePowerup.PowerUpState(true, PowerupTypes.Alliance);
        }

    }

    /// <summary>
    /// Mirror of EnablePowerUp that passes false to the same components.
    /// </summary>
    public void DisablePowerUp(PowerUpTypes powerUp) {
        if (powerUp == PowerUpTypes.WordRadar) {
                wordRadarPowerup.PowerUpState(false, PowerupTypes.WordRadar);
        } else if (powerUp == PowerUpTypes.SuperSwap) {
                superSwapPowerup.PowerUpState(false, PowerupTypes.SuperSwap);
        } else if (powerUp == PowerUpTypes.Alliance) {
                alliancePowerup.PowerUpState(false, PowerupTypes.Alliance);
        }

    }

    /// <summary>
    /// Path taken after the intro: records the "pow" FTUE as seen and activates only Super Swap and
    /// Word Radar, so Alliance keeps whatever active state it already had.
    /// </summary>
    public void ShowPowerupsFromIntro() {
        superSwapPowerup.gameObject.SetActive(true);
        wordRadarPowerup.gameObject.SetActive(true);
        Game.AddToFtueSeenList("pow");
        this.gameObject.SetActive(true);
        UpdatePowerUpData();
    }

    /// <summary>
    /// Runs only while the "powall" FTUE is unseen and Alliance is unlocked, the game is not over,
    /// and the last move was not made by the local user.
    /// </summary>
    public void CheckAndShowAlliancePowerupFTUE() {
        if (!Game.HasSeenFTUE("powall") && CheckIfAlliancePowerupUnlocked() && !GameController.currentGame.GameOver && GameController.currentGame.LastPlayedBy !=  UserWrapper.SyncId) {

            // Starter grant on the exact unlock turn when the player holds none: with level
            // progression on the count becomes 2, otherwise 1. One turn later the equality fails,
            // so no grant is made.
            if (Game.TotalTurnCount == PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS  && Game.PowerupAllianceCount < 1) {
                Game.PowerupAllianceCount = LevelProgressionManager.IsFeatureOn ? 2 : 1;
            } 

            // Refreshes the label so that a grant made just above shows at once.
            if (CanShowAllianceFtue()) {
                ShowPowerupCount(alliancePowerup.powerUpCount, Game.PowerupAllianceCount);
            }
        }
    }

    /// <summary>
    /// Alliance is activated, and its FTUE checked, only when CanShowAlliancePowerup allows it; the
    /// bar is activated before the FTUE step, and the full refresh comes last.
    /// </summary>
    public void ShowPowerups() {
        superSwapPowerup.gameObject.SetActive(true);
        wordRadarPowerup.gameObject.SetActive(true);
        
        if(CanShowAlliancePowerup()) {
            alliancePowerup.gameObject.SetActive(true);
        }

        this.gameObject.SetActive(true);

        if (CanShowAlliancePowerup()) {
            CheckAndShowAlliancePowerupFTUE();
        }

        UpdatePowerUpData();
    }

    /// <summary>
    /// Writes a count into a power-up label: zero or a negative value shows "+", 1 to 99 shows the
    /// number at font size 90, and anything above 99 shows "99+" at size 65, so 150 becomes "99+".
    /// The label needs a WELRERENText component, because its size is set through that component
    /// before OnThemedSetup runs.
    /// </summary>
    public static void ShowPowerupCount(TMP_Text label, int count) {
        string s = "+";
        WELRERENText psLabel = label.GetComponent<WELRERENText>();
        psLabel.fontSize = 90f;

        if(count > 0) {
            if(count > 99) {
                s = "99+";
                psLabel.fontSize = 65f;
            }
            else {
                s = count.ToString();
            }
        }

        label.text = s;
        psLabel.OnThemedSetup();
    }

    /// <summary>
    /// Recomputes every label and button. When level progression is on and its data sets
    /// BlockPowerupCountUpdate, the method returns without changing anything.
    /// </summary>
    public void UpdatePowerUpData() {
        if(LevelProgressionManager.IsFeatureOn && LevelProgressionManager.ManagerData.BlockPowerupCountUpdate) {
            return;
        }

        ShowPowerupCount(wordRadarPowerup.powerUpCount, Game.PowerupWordRadarCount);
        ShowPowerupCount(superSwapPowerup.powerUpCount, Game.PowerupSuperSwapCount);
        ShowPowerupCount(alliancePowerup.powerUpCount, Game.PowerupAllianceCount);
        
        // All three effects are cleared first, so that only a power-up already used this turn ends
        // up with its effect on.
        wordRadarPowerup.disabledEffect.SetActive(false);
        alliancePowerup.disabledEffect.SetActive(false);
        superSwapPowerup.disabledEffect.SetActive(false);
        
        if (CanUseSuperSwapPowerup()) {
            EnablePowerUp(PowerUpTypes.SuperSwap);
        } else {
            DisablePowerUp(PowerUpTypes.SuperSwap);
            // Used this turn: the button is switched back on with disabledEffect shown over it,
            // which sets "already used" apart from the other blocked cases, whose buttons stay
            // disabled.
            if (GameController.currentGame.TurnCount == GameController.currentGame.powerupSuperSwapTurn) {
                EnablePowerUp(PowerUpTypes.SuperSwap);
                superSwapPowerup.disabledEffect.SetActive(true);
            }
        }

        if (CanUseWordRadarPowerup()) {
            EnablePowerUp(PowerUpTypes.WordRadar);
        } else {
            DisablePowerUp(PowerUpTypes.WordRadar);
            if (GameController.currentGame.TurnCount == GameController.currentGame.powerupWordRadarTurn) {
                EnablePowerUp(PowerUpTypes.WordRadar);
                wordRadarPowerup.disabledEffect.SetActive(true);
            }
        }

        if (CanUseAlliancePowerup()) {
            EnablePowerUp(PowerUpTypes.Alliance);
        } else {
            DisablePowerUp(PowerUpTypes.Alliance);
            if (GameController.currentGame.TurnCount == GameController.currentGame.powerupAllianceTurn) {
                EnablePowerUp(PowerUpTypes.Alliance);
                alliancePowerup.disabledEffect.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Blocked when Word Radar was already used on this turn, the game is over, or the local user
    /// made the last move.
    /// </summary>
    public static bool CanUseWordRadarPowerup() {
        if (GameController.currentGame.powerupWordRadarTurn == GameController.currentGame.TurnCount || GameController.currentGame.GameOver || GameController.currentGame.LastPlayedBy == UserWrapper.SyncId) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same blocks as Word Radar, plus an empty letter feed. The empty feed only counts after turn
    /// 1, so on turns 0 and 1 the swap is still allowed with an empty feed.
    /// </summary>
    public static bool CanUseSuperSwapPowerup() {
        if ((GameController.currentGame.powerupSuperSwapTurn == GameController.currentGame.TurnCount) 
            || (GameController.currentGame.GameOver) 
            || (GameController.currentGame.LastPlayedBy ==  UserWrapper.SyncId)
            || ((GameController.currentGame.TurnCount>1)
                && (GameController.currentGame.Alphabet.LettersFeed.Count == 0)))
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Same three blocks as Word Radar, keyed on the Alliance turn.
    /// </summary>
    public static bool CanUseAlliancePowerup() {
        if (GameController.currentGame.powerupAllianceTurn == GameController.currentGame.TurnCount || GameController.currentGame.GameOver || GameController.currentGame.LastPlayedBy == UserWrapper.SyncId) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gradient runs from the camera's themed colour at its own alpha to the themed power-up
    /// background.
    /// </summary>
    public void ZoomIn () {
        Color32 col = CameraScale.CAMERA_THEMED_COLOR[WELRERENThemeEngine.currentTheme.Theme];
        powerupSection.color1 = new Color32(col.r, col.g, col.b, col.a);
        powerupSection.color2 = POWERUPS_BG_THEMED_COLOR[WELRERENThemeEngine.currentTheme.Theme];
    }

    /// <summary>
    /// Same colours as ZoomIn, except that colour1's alpha is forced to 0, making that end of the
    /// gradient fully transparent.
    /// </summary>
    public void ZoomOut () {
        Color32 col = CameraScale.CAMERA_THEMED_COLOR[WELRERENThemeEngine.currentTheme.Theme];
        powerupSection.color1 = new Color32(col.r, col.g, col.b, 0);
        powerupSection.color2 = POWERUPS_BG_THEMED_COLOR[WELRERENThemeEngine.currentTheme.Theme];
    }

    public void HidePowerUpFTUE() {
        // The drag-card tutorial (PowerUpCard); there is nothing to hide where it is not set up.
        if (FTUE == null) {
            return;
        }
        FTUE.SetActive(false);
        FTUECardGhost.SetActive(false);
        ftueActive = false;
    }

    /// <summary>
    /// Drag-card power-ups (PowerUpCard, CardDropZone). A card's id is its index in
    /// powerupCardsList: Word Radar 0, Super Swap 1.
    /// </summary>
    public GameObject BoardPanel, FTUE, FTUECardGhost, cardDropZone;
    /// <summary>
    /// DisableCardPick and ShowFTUE address cards by their index here, so the list order must match
    /// the ids the cards use.
    /// </summary>
    public List<PowerUpCard> powerupCardsList = new List<PowerUpCard>();
    public bool FTUETrigger, initialtap, ftueActive, powerupCardTweenInProgress;

    /// <summary>
    /// Any type other than SuperSwap selects card 0, the Word Radar card.
    /// </summary>
    public void ShowFTUE(PowerUpCard.PowerUpType type) {
        PowerUpCard card = powerupCardsList[type == PowerUpCard.PowerUpType.SuperSwap ? 1 : 0];
        // The tap that opens the tutorial is swallowed through initialtap; it shows once.
        FTUETrigger = false;
        initialtap = ftueActive = true;
        BoardPanel.SetActive(true);
        FTUE.SetActive(true);
        // The ghost is placed at the card's resting position before the real card is lifted.
        FTUECardGhost.transform.position = card.cardPos.position;
        FTUECardGhost.SetActive(true);
        card.LiftCard();
    }

    /// <summary>A Super Swap card dropped on the board (CardDropZone): the swap starts, as a tap on the power-up starts it.</summary>
    public void SuperSwapPowerupApplied() {
        GameController.data.EnableSuperSwap();
        UpdatePowerUpData();
    }

    /// <summary>A Word Radar card dropped on the board (CardDropZone): the radar runs, as a tap on the power-up runs it.</summary>
    public void WordRadarPowerupApplied() {
        GameController.data.WordRadarSelected();
        UpdatePowerUpData();
    }

    /// <summary>A lifted card (PowerUpCard.LiftCard) is the only one that can be picked.</summary>
    public void DisableCardinteractable(int cardId) {
        DisableCardPick(cardId);
    }

    /// <summary>
    /// Blocks every card except the one at cardId; a cardId outside the list blocks all of them.
    /// </summary>
    public void DisableCardPick(int cardId) {
        for (int i = 0; i < powerupCardsList.Count; i++) {
            if (i != cardId) {
                powerupCardsList[i].CannotBeInteractable();
            }
        }
    }

    /// <summary>
    /// Cards still marked inUse are left as they are; every other card takes pointer input again.
    /// </summary>
    public void EnableCardPick() {
        foreach (PowerUpCard card in powerupCardsList) {
            if (!card.inUse) {
                card.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        }
    }

    /// <summary>
    /// All three tap handlers follow the same order: zoom the camera out, log the tap, close any
    /// running prompt, then use the power-up, offer a purchase, or explain why it cannot be used.
    /// </summary>
    public void SuperSwapPowerupTapped() {   
        if (CameraScale.instance != null && CameraScale.instance.IsZoomedIn())
        {
            CameraScale.instance.ZoomOut();
        }

        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "powerup_tap", "super_swap");

        // Closes a running prompt; click tracking fires only when that prompt was about this same
        // power-up.
        if (Experiments.PowerupPrompts != 0 && IsPowerupPromptActive()) {
            HidePowerupPrompt(true, promptData.powerupType == PowerupTypes.SuperSwap);
        }

        // Using the power-up needs the button to be interactable, the turn rules of
        // CanUseSuperSwapPowerup to pass, and at least one Super Swap in stock.
        if(superSwapPowerup.interactable && CanUseSuperSwapPowerup() && Game.PowerupSuperSwapCount > 0) {
            SoundController.data.SuperSwap();
            GameController.data.EnableSuperSwap();
            UpdatePowerUpData();
        } else if(Game.PowerupSuperSwapCount == 0 && CanUseSuperSwapPowerup() && Economy.TotalCash >= PowerupDataManager.GetPowerupPurchaseValue(PowerupTypes.SuperSwap)) {
            // Out of stock but otherwise usable and affordable: a MiniPowerUpCard purchase popup
            // opens instead of the store.
            SoundController.data.playTap();
            PSScreenManager.ShowPopupImmediate<MiniPowerUpCard>(PowerupTypes.SuperSwap);
        }
        else {
            // Every other case, including an empty stock without enough cash, is explained in the
            // contextual popup.
            ShowSuperSwapContextualPopup();
        }
    }

    public void WordRadarPowerupTapped() {
        if (CameraScale.instance != null && CameraScale.instance.IsZoomedIn())
        {
            CameraScale.instance.ZoomOut();
        }

        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "powerup_tap", "word_radar");

        if (Experiments.PowerupPrompts != 0 && IsPowerupPromptActive()) {
            HidePowerupPrompt(true, promptData.powerupType == PowerupTypes.WordRadar);
        }

        // Besides applying Word Radar, this branch activates and recolours the board burst before
        // WordRadarSelected runs.
        if(wordRadarPowerup.interactable && CanUseWordRadarPowerup() && Game.PowerupWordRadarCount > 0) {
            SoundController.data.WordRadar();
            wordRadarPowerUpBoardParticleEffect.SetActive(true);
            SetWordRadarParticleEffectColor();
            GameController.data.WordRadarSelected();
            UpdatePowerUpData();
        } else if(Game.PowerupWordRadarCount == 0 && CanUseWordRadarPowerup() && Economy.TotalCash >= PowerupDataManager.GetPowerupPurchaseValue(PowerupTypes.WordRadar)) {
            // Same purchase rule as Super Swap: stock is zero, the turn rules pass, and the cash
            // covers the Word Radar price.
            SoundController.data.playTap();
            PSScreenManager.ShowPopupImmediate<MiniPowerUpCard>(PowerupTypes.WordRadar);
        }
        else {
            ShowWordRadarContextualPopup();
        }
    }

    /// <summary>
    /// Sets the burst and its first child particle system to one fixed start colour; the explosion
    /// system must be the burst's first child.
    /// </summary>
    private void SetWordRadarParticleEffectColor() {
        ParticleSystem.MainModule mainModuleBurst = wordRadarPowerUpBoardParticleEffect.GetComponent<ParticleSystem>().main;
        ParticleSystem.MainModule mainModuleExplosion = wordRadarPowerUpBoardParticleEffect.transform.GetChild(0).GetComponent<ParticleSystem>().main;

        mainModuleBurst.startColor= new ParticleSystem.MinMaxGradient( new Color32((byte) 31, (byte)255, (byte)0, (byte)255  ));
        mainModuleExplosion.startColor= new ParticleSystem.MinMaxGradient( new Color32((byte) 31, (byte)255, (byte)0, (byte)255  ));

    }

    /// <summary>
    /// Unlike the other taps, the tap sound plays before any check, and an empty stock leads
    /// straight to the store rather than to a purchase popup.
    /// </summary>
    public void AlliancePowerupTapped() {
        if (CameraScale.instance != null && CameraScale.instance.IsZoomedIn())
        {
            CameraScale.instance.ZoomOut();
        }

        SoundController.data.playTap();
        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "powerup_tap", "alliance");

        if (Experiments.PowerupPrompts != 0 && IsPowerupPromptActive()) {
            HidePowerupPrompt(true, promptData.powerupType == PowerupTypes.Alliance);
        }

        if(alliancePowerup.interactable && CanUseAlliancePowerup() && Game.PowerupAllianceCount > 0) {
            GameController.data.AlliancePowerupApplied(false);
            UpdatePowerUpData();
        } else {
            if (Game.PowerupAllianceCount == 0) {
                UIController.instance.ShowStoreScreen(GameController.data.CurrentGame, "game_board");
            } else {
                // Stock remains but the power-up cannot be used now, so the reason is explained.
                ShowAllianceContextualPopup();
            }
        }
    }

    /// <summary>
    /// A long press explains the power-up without using it, after closing any prompt.
    /// </summary>
    public void SuperSwapPowerupLongPressed() {
        HidePowerupPrompt();
        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "powerup_info", "super_swap");
        ShowSuperSwapContextualPopup();
    }

    public void WordRadarPowerupLongPressed() {
        HidePowerupPrompt();
        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "powerup_info", "word_radar");
        ShowWordRadarContextualPopup();
    }

    /// <summary>
    /// An Alliance long press opens the message center rather than a popup, setting the button's
    /// scale to 0.6 first.
    /// </summary>
    public void AlliancePowerupLongPressed() {
        HidePowerupPrompt();
        Track.TrackCounter("game", GameController.data.CurrentGame.GameIdForTracking, "powerup_info", "alliance"); 
        alliancePowerup.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        UIController.instance.ShowMessageCenter(Util.CurScreen, "game_board");
    }

    /// <summary>
    /// Fills the shared contextual popup for Super Swap: icon, arrow position, an invite button
    /// wired to the mystery box description, and a title and message chosen from the game state.
    /// </summary>
    public void ShowSuperSwapContextualPopup() {
        RectTransform rt = contextualInfo.GetComponent<RectTransform>();
        // Only this method and the coins FTUE change the info text's right offset, so the width
        // set here carries over to Word Radar and Alliance popups opened afterwards.
        rt.offsetMax = new Vector2(-346f, rt.offsetMax.y);

        contextualPopup.gameObject.SetActive(true);
        contextualPowerupIcon.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.SuperSwap);
        contextualArrow.anchoredPosition = new Vector3(-473f, -30f, 0f);

        contextualInviteButton.gameObject.SetActive(true);
        contextualInvitePanelText.GetComponent<TMP_Text>().text = "Invite & Earn";

        // The same button is rewired by every popup, so old listeners are cleared first; without
        // this, one tap would run every handler added before.
        contextualInviteButton.onClick.RemoveAllListeners();
        contextualInviteButton.onClick.AddListener(() => 
        { 
            contextualPopUpShown = false;
            contextualPopup.SetActive(false);
            UIController.instance.ShowMysteryBoxDescPopup(2, true, "oopu");
        });

        // Not interactable: the first matching reason wins, checked in the order game over, empty
        // letter bag, not your turn, already used this turn. If none matches, the previous title
        // and message stay.
        if (!superSwapPowerup.interactable) {
            if (GameController.currentGame.GameOver) {
                contextualTile.text = "Game completed!";
                contextualInfo.text = "Power ups cannot be used";
            }
            else if(GameController.currentGame.Alphabet.LettersFeed.Count == 0)
            {
                contextualTile.text = "Super Swap";
                contextualInfo.text = "No letters in the tile bag to swap with";
            }
            else if (GameController.currentGame.LastPlayedBy == UserWrapper.SyncId) {
                contextualTile.text = "Not your turn!";
                contextualInfo.text = "Use Super Swap when it's your turn";
            } else if (GameController.currentGame.TurnCount == GameController.currentGame.powerupSuperSwapTurn) {
                contextualTile.text = "Super Swap";
                contextualInfo.text = "Only 1 use allowed each turn";
            }
        } else {
            // Interactable with zero stock also opens the store screen; otherwise the message
            // depends on whether Super Swap was already used this turn.
            if (Game.PowerupSuperSwapCount == 0) {
                UIController.instance.ShowStoreScreen(GameController.data.CurrentGame, "oopu");
            } else if (GameController.currentGame.TurnCount == GameController.currentGame.powerupSuperSwapTurn) {
                contextualTile.text = "Super Swap";
                contextualInfo.text = "Only 1 use allowed each turn";
            } else {
                contextualTile.text = "Super Swap";
                contextualInfo.text = "Swap letter tiles without losing your turn!";
            }
        }
    }

    /// <summary>
    /// Same layout as the Super Swap popup, with the Word Radar icon and arrow position; the
    /// reasons checked are game over, not your turn, and already active, with no letter-bag check.
    /// </summary>
    public void ShowWordRadarContextualPopup() {
        contextualPopup.gameObject.SetActive(true);
        contextualPowerupIcon.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.WordRadar);

        contextualInviteButton.gameObject.SetActive(true);
        contextualInvitePanelText.GetComponent<TMP_Text>().text = "Invite & Earn";

        contextualInviteButton.onClick.RemoveAllListeners();
        contextualInviteButton.onClick.AddListener(() => 
        { 
            contextualPopUpShown = false;
            contextualPopup.SetActive(false);
            UIController.instance.ShowMysteryBoxDescPopup(2, true, "oopu");
        });

        contextualArrow.anchoredPosition = new Vector3(-325f, -30f, 0f);

        if (!wordRadarPowerup.interactable) {
            if (GameController.currentGame.GameOver) {
                contextualTile.text = "Game completed!";
                contextualInfo.text = "Power ups cannot be used";
            } else if (GameController.currentGame.LastPlayedBy == UserWrapper.SyncId) {
                contextualTile.text = "Not your turn!";
                contextualInfo.text = "Use Word Radar when it's your turn";
            } else if (GameController.currentGame.TurnCount == GameController.currentGame.powerupWordRadarTurn) {
                contextualTile.text = "Word Radar";
                contextualInfo.text = "Already active!";
            }
        } else {
            if (Game.PowerupWordRadarCount == 0) {
                UIController.instance.ShowStoreScreen(GameController.data.CurrentGame, "oopu");
            } else if (GameController.currentGame.TurnCount == GameController.currentGame.powerupWordRadarTurn) {
                contextualTile.text = "Word Radar";
                contextualInfo.text = "Already active!";
            } else {
                contextualTile.text = "Word Radar";
                contextualInfo.text = "See where words can be played!";
            }
        }
    }
    /// <summary>
    /// Alliance popup, shown to players as Word Reveal: the button reads "ASK FRIEND" and opens the
    /// message center instead of the mystery box description.
    /// </summary>
    public void ShowAllianceContextualPopup() {
        contextualPopup.gameObject.SetActive(true);
        contextualPowerupIcon.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.Alliance);

        contextualInviteButton.gameObject.SetActive(true);
        contextualInvitePanelText.GetComponent<TMP_Text>().text = "ASK FRIEND";

        contextualInviteButton.onClick.RemoveAllListeners();
        contextualInviteButton.onClick.AddListener(()=>{
            contextualPopUpShown = false;
            contextualPopup.SetActive(false);
            UIController.instance.ShowMessageCenter(Util.CurScreen, "game_board");
        });

        contextualArrow.anchoredPosition = new Vector3(-174f, -30f, 0f);

        // Both an interactable button and an empty stock get the general description; the reasons
        // for a block are checked only when stock remains and the button is off.
        if (alliancePowerup.interactable || Game.PowerupAllianceCount == 0) {
            contextualTile.text = "Word Reveal";
            contextualInfo.text = "Find a valid playable word on the board!";
        } else {
            if (GameController.currentGame.GameOver) {
                contextualTile.text = "Game completed!";
                contextualInfo.text = "Power ups cannot be used";
            } else if (GameController.currentGame.LastPlayedBy == UserWrapper.SyncId) {
                contextualTile.text = "Not your turn!";
                contextualInfo.text = "Use Word Reveal power up when it's your turn";
            } else if (GameController.currentGame.TurnCount == GameController.currentGame.powerupAllianceTurn) {
                contextualTile.text = "Word Reveal";
                contextualInfo.text = "Already active!\nAsk friends for more.";
            }
        }
    }

    /// <summary>
    /// Called by the five-second Invoke from ShowPowerupHelp and before a prompt is shown; if the
    /// popup is already hidden, only the flag changes.
    /// </summary>
    public void HidePowerupContextualPopup() {
        contextualPopUpShown = false;
        if (contextualPopup.activeSelf) {
            contextualPopup.SetActive(false);
        }
    }

    /// <summary>
    /// Help may show only on screen 3 with a running game, on the local user's turn, zoomed out,
    /// not shown before, with no intro running, the Alliance words popup closed, no joker-letter
    /// selection, and no mystery box reward popup on top.
    /// </summary>
    bool CanShowPowerupHelp() {
        if (Util.CurScreen == 3 && GameController.data != null && !GameController.currentGame.GameOver && GameController.currentGame.LastPlayedBy != UserWrapper.SyncId  && !CameraScale.instance.zoomed && !powerupHelpShown && !powerupIntroInProgress && !alliancePowerupPopup.gameObject.activeSelf && !GameController.data.IsGameBoardSelectJokerLetterEnabled() && !PSScreenManager.IsTopBaseScreenOfType(typeof(MysteryBoxRewardPopup)))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each call restarts the ten-second countdown: any pending ShowPowerupHelp is cancelled first,
    /// which also clears powerupHelpInvoked, so the check below only depends on the game state and
    /// the help flags.
    /// </summary>
    public void CheckAndSchedulePowerupHelp() {
        CancelInvokeShowPowerupHelp();
        if (!powerupHelpShown && !powerupHelpInvoked && !GameController.currentGame.GameOver && GameController.currentGame.LastPlayedBy != UserWrapper.SyncId && !CameraScale.instance.zoomed && !powerupIntroInProgress) {
            Invoke("ShowPowerupHelp", 10f);
            powerupHelpInvoked = true;
        }
    }

    /// <summary>
    /// Runs only when the prompts experiment is 0, while ShowPowerupPrompt returns in that case, so
    /// the help popup and PowerupPromptsManager prompts never both start.
    /// </summary>
    public void ShowPowerupHelp() {
        if (CanShowPowerupHelp() && Experiments.PowerupPrompts == 0) {
            // A stored toggle alternates the suggestion. GetInt returns 0 for a missing key; a
            // stored 0 is written back as 1, and a 1 as 0. With val 1, Alliance is tried first;
            // with val 0, only Word Radar can be suggested. So on a fresh install the first help
            // is Word Radar, and the next may be Alliance.
            int val = PlayerPrefs.GetInt("POWERUP_HELP");
            PlayerPrefs.SetInt("POWERUP_HELP", (val+1)%2);
            PlayerPrefs.Save();
            
            if (CheckIfAlliancePowerupUnlocked() && Game.PowerupAllianceCount > 0 && alliancePowerup.interactable && val==1) {
                ShowAllianceContextualPopup();
                alliancePowerup.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 1, 1);
                Track.TrackCounter("dialog", "", "", "pu_suggest", "view", "alliance");
            } else 
                if (Game.PowerupWordRadarCount > 0 && wordRadarPowerup.interactable) {
                ShowWordRadarContextualPopup();
                wordRadarPowerup.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 1, 1);
                Track.TrackCounter("dialog", "", "", "pu_suggest", "view", "word_radar");
            }
            else {
                // Nothing could be suggested, so powerupHelpShown stays false and no auto-hide is
                // scheduled.
                return;
            }
            // Marks the help as shown, so no more is scheduled, and closes the popup automatically
            // after five seconds.
            powerupHelpShown = true;
            powerupHelpInvoked = false;
            contextualPopUpShown = true;
            Invoke("HidePowerupContextualPopup", 5f);
        }
    }

    /// <summary>
    /// Static entry point for other code: it does nothing without a game controller or before the
    /// unlock threshold; otherwise it restarts the help timer on the current instance.
    /// </summary>
    public static void CheckAndResetPowerupHelpTimer() {
        if (GameController.data == null || Game.TotalTurnCount < PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS) {
            return;
        }

        if (instance != null) {
            instance.CheckAndSchedulePowerupHelp();
        }
    }

    /// <summary>
    /// Cancels only when this class's own flag says a call is pending.
    /// </summary>
    public void CancelInvokeShowPowerupHelp() {
        if (!powerupHelpInvoked) {
            return;
        }
        CancelInvoke("ShowPowerupHelp");
        powerupHelpInvoked = false;
    }

    public void HideAlliancePowerupWordsPopup() {
        alliancePowerupPopup.gameObject.SetActive(false);        
        Track.TrackCounter("dialog", "", "", "alliance_1", "close");
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this returns false when Alliance is locked, or
    /// when the "powall" FTUE is still unseen and it is either not the local user's turn or the
    /// game is over. Once that FTUE is seen, the button shows whenever Alliance is unlocked.
    /// </summary>
    bool CanShowAlliancePowerup() {
        if (!CheckIfAlliancePowerupUnlocked() || (!GameController.currentGame.CheckIfSelfTurn() || GameController.currentGame.GameOver) && !Game.HasSeenFTUE("powall")) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Coins hint, shown after the Alliance FTUE but before the "msgc" FTUE, and only when the
    /// prompts experiment is 0; it hides the invite button and widens the info text to a right
    /// offset of -100.
    /// </summary>
    public void CheckAndShowAllianceContextualFtue() {
        if (Game.HasSeenFTUE("powall") && !Game.HasSeenFTUE("msgc") && Experiments.PowerupPrompts == 0) {
            contextualPopup.gameObject.SetActive(true);
            contextualInviteButton.gameObject.SetActive(false);
            
            RectTransform rt = contextualInfo.GetComponent<RectTransform>();
            rt.offsetMax = new Vector2(-100f, rt.offsetMax.y);

            contextualPowerupIcon.sprite = WarsAssetLoader.mainAtlas.GetSprite("Coin");
            contextualTile.text = "COINS";
            contextualInfo.text = "You can earn coins from your friends. Do a long tap now!";
            contextualArrow.anchoredPosition = new Vector3(-174f, -30f, 0f);
            contextualPopUpShown = true;
        }
    }

    /// <summary>
    /// Schedules a prompt: unknown prompts and the 0 experiment value are ignored, any popup or
    /// prompt on screen is closed, and then the text bubble (when the prompt has text) and the
    /// micro-interaction are both invoked after timeToShow seconds.
    /// </summary>
    public void ShowPowerupPrompt(PowerupPromptType prompt) {
        if (Experiments.PowerupPrompts == 0) {
            return;
        }
        if (!PowerupPromptsManager.PromptsDict.ContainsKey(prompt)) {
            return;
        }

        HidePowerupContextualPopup();
        HidePowerupPrompt();

        promptToShow = prompt;
        promptData = PowerupPromptsManager.PromptsDict[promptToShow];
        trackO = "pu_micro";

        // With empty text the prompt is animation only, and the tracking label stays "pu_micro".
        if (promptData.promptText != string.Empty) {
            trackO = "pu_prompt";
            Invoke("ShowTextPrompt", (float)promptData.timeToShow);
        }
        Invoke("ShowMicroInteraction", (float)promptData.timeToShow);
    }

    /// <summary>
    /// Positions, colours and wires the bubble for the prompt's power-up; the bubble appears only
    /// when that power-up can be used right now, though its text is set either way.
    /// </summary>
    void ShowTextPrompt() {
        
        bool shouldShow = true;

        // Remove previous listeners
        powerupPrompt.GetComponent<Button>().onClick.RemoveAllListeners();

        switch (promptData.powerupType) {
            case PowerupTypes.SuperSwap:
                shouldShow = CanUseSuperSwapPowerup();
                powerupPrompt.anchoredPosition = new Vector3(-115f, 190f, 0f);
                promptArrow.anchoredPosition = new Vector3(-315f, -55f, 0f);
                powerupPrompt.GetComponent<Image>().color = new Color32(224, 63, 116, 255);
                promptArrow.GetComponent<Image>().color = new Color32(224, 63, 116, 255);
                powerupPrompt.GetComponent<Button>().onClick.AddListener(() => {SuperSwapPromptClicked();});
                break;
            case PowerupTypes.WordRadar:
                shouldShow = CanUseWordRadarPowerup();
                powerupPrompt.anchoredPosition = new Vector3(-35f, 190f, 0f);
                promptArrow.anchoredPosition = new Vector3(-250f, -55f, 0f);
                powerupPrompt.GetComponent<Image>().color = new Color32(36, 151, 76, 255);
                promptArrow.GetComponent<Image>().color = new Color32(36, 151, 76, 255);
                powerupPrompt.GetComponent<Button>().onClick.AddListener(() => {WordRadarPromptClicked();});
                break;
            case PowerupTypes.Alliance:
                shouldShow = CanUseAlliancePowerup();
                powerupPrompt.anchoredPosition = new Vector3(110f, 190f, 0f);
                promptArrow.anchoredPosition = new Vector3(-250f, -55f, 0f);
                powerupPrompt.GetComponent<Image>().color = new Color32(0, 141, 211, 255);
                promptArrow.GetComponent<Image>().color = new Color32(0, 141, 211, 255);
                powerupPrompt.GetComponent<Button>().onClick.AddListener(() => {WordRevealPromptClicked();});
                break;
        }

        promptText.text = promptData.promptText;

        if (shouldShow) {
            powerupPrompt.gameObject.SetActive(true);

            // Bobs 20 units down and back, 0.7 seconds each way, looping without end; the tween is
            // stored so HidePowerupPrompt can kill it.
            Vector2 pos = powerupPrompt.anchoredPosition;
            tween = powerupPrompt.DOAnchorPosY(pos.y-20f, 0.7f).SetLoops(-1, LoopType.Yoyo).OnComplete(() => {
                powerupPrompt.DOAnchorPosY(pos.y, 0.7f);
            });
        }
    }

    /// <summary>
    /// Invoke can still fire after the bar has been disabled, and coroutines do not start on an
    /// inactive object, so the method returns early.
    /// </summary>
    public void ShowMicroInteraction() {
        if (instance == null || !instance.isActiveAndEnabled) {
            return;
        }

        // The duration comes from PromptsDuration: entry 0 when the prompt has text, entry 1 when
        // it is animation only.
        int duration = promptData.promptText != string.Empty ? PowerupPromptsManager.PromptsDuration[0] : PowerupPromptsManager.PromptsDuration[1];
        
        switch (promptData.powerupType) {
            case PowerupTypes.SuperSwap:
                lastRoutine = StartCoroutine(PlaySuperSwapMicroInteraction(duration));
                break;
            case PowerupTypes.WordRadar:
                lastRoutine = StartCoroutine(PlayWordRadarMicroInteraction(duration));
                break;
            case PowerupTypes.Alliance:
                lastRoutine = StartCoroutine(PlayWordRevealMicroInteraction(duration));
                break;
        }

        // The view event is sent even when the coroutine stops at once because the power-up cannot
        // be used.
        Track.TrackCounter("dialog", GameController.currentGame.GameId, PowerupPromptsManager.GameData.CurrentPromptBucket.ToString(), trackO, "view", promptData.powerupType.ToString(), promptData.priority.ToString());
    }

    /// <summary>
    /// Each cycle flips the tile, slides and fades the arrows, then restores the icon. The cycle
    /// count is duration / 1.25 rounded up, while one cycle waits 0.5 + 0.1 + 0.5 + 0.25 = 1.35
    /// seconds, so a duration of 5 gives 4 cycles lasting about 5.4 seconds.
    /// </summary>
    private IEnumerator PlaySuperSwapMicroInteraction(float duration) {
        if (!CanUseSuperSwapPowerup()) {
            yield break;
        }

        // The prompt view is recorded only after the usability check, once the animation really
        // starts.
        PowerupPromptsManager.UpdateDataAfterPromptView(promptToShow);
        superSwapMicroInteractionActive = true;

        float tweenDuration = 1.25f;
        float repeatTimes = Mathf.Ceil(duration / tweenDuration);

        while(repeatTimes > 0f) {
            superSwapPowerup.powerUpSprite.sprite = (Sprite)WarsAssetLoader.LoadAsset(superSwapPowerup.powerUpSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "swapBase", "popupassetbundle");
            
            swapTile.gameObject.SetActive(true);
            swapArrow1.gameObject.SetActive(true);
            swapArrow2.gameObject.SetActive(true);

            swapTile.transform.DORotate(new Vector3(0f, 180f, 0f), 1.25f);
            swapArrow1.transform.DOLocalMoveX(39f, 0.5f);
            swapArrow2.transform.DOLocalMoveX(-39f, 0.5f);
            swapArrow1.DOFade(0f, 0.5f);
            swapArrow2.DOFade(0f, 0.5f);

            yield return new WaitForSeconds(0.5f);

            swapArrow1.gameObject.SetActive(false);
            swapArrow2.gameObject.SetActive(false);

            // While hidden, the arrows jump back out to plus and minus 89 with zero width, so they
            // can grow back into place.
            swapArrow1.transform.DOLocalMoveX(89f, 0.1f);
            swapArrow2.transform.DOLocalMoveX(-89f, 0.1f);
            
            swapArrow1.transform.DOScaleX(0f, 0.1f);
            swapArrow2.transform.DOScaleX(0f, 0.1f);
            swapArrow1.DOFade(1f, 0.1f);
            swapArrow2.DOFade(1f, 0.1f);

            yield return new WaitForSeconds(0.1f);
            
            swapArrow1.gameObject.SetActive(true);
            swapArrow2.gameObject.SetActive(true);

            swapArrow1.transform.DOScaleX(1f, 0.5f);
            swapArrow2.transform.DOScaleX(1f, 0.5f);

            yield return new WaitForSeconds(0.5f);

            superSwapPowerup.powerUpSprite.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.SuperSwap);
            swapTile.gameObject.SetActive(false);
            swapArrow1.gameObject.SetActive(false);
            swapArrow2.gameObject.SetActive(false);

            swapTile.transform.DORotate(Vector3.zero, 0.25f);

            yield return new WaitForSeconds(0.25f);
            repeatTimes--;
        }

        superSwapMicroInteractionActive = false;
        HidePowerupPrompt();
    }

    /// <summary>
    /// Fades the three bubbles in, then turns the shine one full circle over duration seconds,
    /// popping each bubble once as the shine passes its quadrant.
    /// </summary>
    private IEnumerator PlayWordRadarMicroInteraction(float duration) {
        if (!CanUseWordRadarPowerup()) {
            yield break;
        }
        
        PowerupPromptsManager.UpdateDataAfterPromptView(promptToShow);
        wordRadarMicroInteractionActive = true;

        wordRadarShineEffect.transform.DORotate(Vector3.zero, 0.25f);

        foreach (WELRERENImage bubble in wordRadarBubbles) {
            bubble.DOFade(1f, 0.25f);
            bubble.transform.DOScale(1f, 0.25f);
        }

        yield return new WaitForSeconds(0.25f);

        wordRadarShineEffect.SetActive(true);
        wordRadarRipples.SetActive(true);
        
        int rotationAngle = 360;
        float t = 0f;
        bool bubble1Done = false, bubble2Done = false, bubble3Done = false;

        while (t < duration) {
            t += Time.deltaTime;
            // The per-frame step is 360 * deltaTime / duration, so the steps add up to about 360
            // degrees when t reaches duration; with a duration of 4 at 60 frames per second, each
            // step is 1.5 degrees.
            float rotation = rotationAngle*Time.deltaTime / duration;
            wordRadarShineEffect.transform.Rotate(0f, 0f, rotation);
            WELRERENImage bubbleToAnimate = null;

            // Each bubble pops at most once per run: index 2 between 270 and 360 degrees, index 1
            // between 90 and 180, index 0 between 0 and 90; the range from 180 to 270 pops none.
            if (!bubble1Done && wordRadarShineEffect.transform.eulerAngles.z > 270f && wordRadarShineEffect.transform.eulerAngles.z < 360f) {
                bubble1Done = true;
                bubbleToAnimate = wordRadarBubbles[2];
            } else if (!bubble2Done && wordRadarShineEffect.transform.eulerAngles.z > 90f && wordRadarShineEffect.transform.eulerAngles.z < 180f) {
                bubble2Done = true;
                bubbleToAnimate = wordRadarBubbles[1];
            } else if (!bubble3Done && wordRadarShineEffect.transform.eulerAngles.z > 0f && wordRadarShineEffect.transform.eulerAngles.z < 90f) {
                bubble3Done = true;
                bubbleToAnimate = wordRadarBubbles[0];
            }

            if (bubbleToAnimate != null) {
                bubbleToAnimate.gameObject.SetActive(true);
                bubbleToAnimate.DOFade(0f, 0.5f).SetDelay(0.5f);
                // After growing threefold, the bubble is hidden and reset to full alpha and scale
                // 1, ready for the next run.
                bubbleToAnimate.transform.DOScale(3f, 1f).OnComplete(() => {
                    bubbleToAnimate.gameObject.SetActive(false);
                    bubbleToAnimate.DOFade(1f, 0.25f);
                    bubbleToAnimate.transform.DOScale(1f, 0.25f);
                });
            }

            yield return null;
        }

        wordRadarShineEffect.gameObject.SetActive(false);
        wordRadarRipples.SetActive(false);
        wordRadarMicroInteractionActive = false;
        HidePowerupPrompt();
    }

    /// <summary>
    /// Total time matches duration: 0.5 seconds rising, duration - 1 seconds pulsing, and 0.5
    /// seconds settling, so a duration of 5 makes the middle wait 4 seconds.
    /// </summary>
    private IEnumerator PlayWordRevealMicroInteraction(float duration) {
        if (!CanUseAlliancePowerup()) {
            yield break;
        }
        
        PowerupPromptsManager.UpdateDataAfterPromptView(promptToShow);
        wordRevealMicroInteractionActive = true;

        alliancePowerup.powerUpSprite.sprite = (Sprite)WarsAssetLoader.LoadAsset(alliancePowerup.powerUpSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "allianceBase", "popupassetbundle");

        wordRevealHint.gameObject.SetActive(true);
        wordRevealHint.DOScale(1.1f, 0.5f);
        wordRevealHint.DOLocalMoveY(63f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        wordRevealHint.GetChild(0).gameObject.SetActive(true);
        wordRevealGlow.gameObject.SetActive(true);
        wordRevealHint.GetComponent<DOTweenAnimation>().DORestart();

        // Each hint bar fills from origin 0 and then empties from origin 1, once per run.
        foreach (WELRERENImage bar in hintBars) {
            bar.fillOrigin = 0;
            bar.DOFillAmount(1f, 0.5f).OnComplete(() => {
                bar.fillOrigin = 1;
                bar.DOFillAmount(0f, 0.5f);
            });
        }

        yield return new WaitForSeconds(duration-1f);

        wordRevealHint.GetComponent<DOTweenAnimation>().DOPause();
        wordRevealHint.GetChild(0).gameObject.SetActive(false);
        wordRevealGlow.gameObject.SetActive(false);

        wordRevealHint.DOScale(1f, 0.5f);
        wordRevealHint.DOLocalMoveY(-17.7f, 0.5f);
        
        yield return new WaitForSeconds(0.5f);

        alliancePowerup.powerUpSprite.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.Alliance);
        wordRevealHint.gameObject.SetActive(false);
        wordRevealMicroInteractionActive = false;
        HidePowerupPrompt();
    }

    /// <summary>
    /// Hard stop used by HidePowerupPrompt: it stops the last coroutine, snaps back whichever
    /// animation was flagged as running, and refreshes the bar so the icons and states match the
    /// game again.
    /// </summary>
    private void StopMicroInteractions() {
        if (lastRoutine != null) {
            StopCoroutine(lastRoutine);
        }

        if (wordRadarMicroInteractionActive) {
            wordRadarShineEffect.gameObject.SetActive(false);
            wordRadarRipples.SetActive(false);
            foreach (WELRERENImage bubble in wordRadarBubbles) {
                bubble.gameObject.SetActive(false);
            }
            wordRadarMicroInteractionActive = false;
        }

        if (wordRevealMicroInteractionActive) {
            wordRevealHint.GetComponent<DOTweenAnimation>().DOPause();
            wordRevealHint.DOScale(1f, 0.25f);
            wordRevealHint.DOLocalMoveY(-17.7f, 0.25f);
            wordRevealHint.gameObject.SetActive(false);
            wordRevealHint.GetChild(0).gameObject.SetActive(false);
            foreach (WELRERENImage bar in hintBars) {
                bar.DOFillAmount(0f, 0.25f);
            }
            wordRevealGlow.gameObject.SetActive(false);
            wordRevealMicroInteractionActive = false;
        }

        if (superSwapMicroInteractionActive) {
            swapArrow1.transform.DOLocalMoveX(89f, 0.1f);
            swapArrow2.transform.DOLocalMoveX(-89f, 0.1f);
            swapArrow1.transform.DOScaleX(1f, 0.1f);
            swapArrow2.transform.DOScaleX(1f, 0.1f);
            swapArrow1.DOFade(1f, 0.1f);
            swapArrow2.DOFade(1f, 0.1f);
            swapTile.transform.DORotate(Vector3.zero, 0.1f);
            swapTile.gameObject.SetActive(false);
            swapArrow1.gameObject.SetActive(false);
            swapArrow2.gameObject.SetActive(false);
            superSwapMicroInteractionActive = false;
        }

        UpdatePowerUpData();
    }

    /// <summary>
    /// A tap on the prompt closes it as tapped, with click tracking, then uses Super Swap when
    /// possible; if the button is interactable but the power-up cannot be used, the store opens
    /// instead.
    /// </summary>
    private void SuperSwapPromptClicked() {
        if (CameraScale.instance != null && CameraScale.instance.IsZoomedIn()) {
            CameraScale.instance.ZoomOut();
        }
        HidePowerupPrompt(true, true);

        if(superSwapPowerup.interactable && CanUseSuperSwapPowerup() && Game.PowerupSuperSwapCount > 0) {
            SoundController.data.SuperSwap();
            GameController.data.EnableSuperSwap();
            UpdatePowerUpData();
        } else if(superSwapPowerup.interactable) {
            UIController.instance.ShowStoreScreen(GameController.currentGame, "");
        }
    }

    /// <summary>
    /// Same flow as the Super Swap prompt tap, including the board burst that a direct Word Radar
    /// tap starts.
    /// </summary>
    private void WordRadarPromptClicked() {
        if (CameraScale.instance != null && CameraScale.instance.IsZoomedIn()) {
            CameraScale.instance.ZoomOut();
        }
        HidePowerupPrompt(true, true);

        if(wordRadarPowerup.interactable && CanUseWordRadarPowerup() && Game.PowerupWordRadarCount > 0) {
            SoundController.data.WordRadar();
            wordRadarPowerUpBoardParticleEffect.SetActive(true);
            SetWordRadarParticleEffectColor();
            GameController.data.WordRadarSelected();
            UpdatePowerUpData();
        } else if(wordRadarPowerup.interactable) {
            UIController.instance.ShowStoreScreen(GameController.currentGame, "");
        }
    }

    /// <summary>
    /// Same flow for Alliance; the tap sound plays before the checks.
    /// </summary>
    private void WordRevealPromptClicked() {
        if (CameraScale.instance != null && CameraScale.instance.IsZoomedIn())
        {
            CameraScale.instance.ZoomOut();
        }
        HidePowerupPrompt(true, true);

        SoundController.data.playTap();

        if(alliancePowerup.interactable && CanUseAlliancePowerup() && Game.PowerupAllianceCount > 0) {
            GameController.data.AlliancePowerupApplied(false);
            UpdatePowerUpData();
        }  else if(alliancePowerup.interactable) {
            UIController.instance.ShowStoreScreen(GameController.currentGame, "");
        }
    }

    /// <summary>
    /// Teardown for both parts of a prompt. It does nothing unless IsPowerupPromptActive is true,
    /// so a second call reports no second close.
    /// </summary>
    public void HidePowerupPrompt(bool promptTapped = false, bool fireClickTracking = false) {
        if (IsPowerupPromptActive()) {   
            powerupPrompt.gameObject.SetActive(false);
            if (tween != null) {
                tween.Kill();
            }
            StopMicroInteractions();
            // Clearing ScheduledPrompt and reporting the close tells PowerupPromptsManager whether
            // the player tapped the prompt.
            PowerupPromptsManager.ScheduledPrompt = PowerupPromptType.None;
            PowerupPromptsManager.UpdateDataAfterPromptClosed(promptTapped);
            // The click event is sent only from taps on the prompt itself or on the power-up it
            // was about.
            if (fireClickTracking) {
                Track.TrackCounter("dialog", GameController.currentGame.GameId, PowerupPromptsManager.GameData.CurrentPromptBucket.ToString(), trackO, "click", promptData.powerupType.ToString(), promptData.priority.ToString());
            }
        }
    }

    /// <summary>
    /// Drops prompts still waiting out their timeToShow delay and closes any prompt already
    /// showing.
    /// </summary>
    public void CancelPowerupPromptInvokes() {
        CancelInvoke("ShowTextPrompt");
        CancelInvoke("ShowMicroInteraction");
        PowerupPromptsManager.ScheduledPrompt = PowerupPromptType.None;
        if (IsPowerupPromptActive()) {
            HidePowerupPrompt();
        }
    }

    /// <summary>
    /// True while the bubble is visible or any micro-interaction flag is set.
    /// </summary>
    public bool IsPowerupPromptActive() {
        return powerupPrompt.gameObject.activeSelf || superSwapMicroInteractionActive || wordRadarMicroInteractionActive || wordRevealMicroInteractionActive;
    }
}
