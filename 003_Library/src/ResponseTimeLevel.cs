/*
 * Drives one badge tier card in the response-time popup. Init reads the player's total points and
 * works out this tier's share of the cumulative targets. From that it sets the locked, unlocked
 * and completed flags that each later step reads. SetLevelProperties must run first, because the
 * claim button, the texts and both bars branch on levelUnlocked, levelCompleted, levelProgress and
 * levelTarget. The fill and diff bars are radial images, and Update keeps a knob on the edge of
 * each one every frame. Claiming swaps the progress label for a tick, then after a delay asks the
 * panel singleton to close.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;
using WELREREN;
using System.Collections;
using DG.Tweening;

public class ResponseTimeLevel : MonoBehaviour
{
    #region Private Constants
    private const string TITLE_TEXT_UNLOCKED_LVL_0 = "Win the badge to give your profile a Superboost!";
    private const string TITLE_TEXT_UNLOCKED = "Collect gems to upgrade your badge to %RANK%";
    private const string TITLE_TEXT_COMPLETED = "Continue playing to avoid losing your badge!";
    private const string TITLE_TEXT_LOCKED = "Complete %RANK% to unlock %NEXT_RANK%";
    private const string TICK_SPRITE_TEXT = "<sprite=7>";
    private const string CLAIM_TEXT = "CLAIM";
    #endregion

    #region Private readonly
    /// <summary>
    /// Pads the claim label 30 units on the left, since TMP margins are ordered left, top, right,
    /// bottom; AdjustClaimButton(true) selects this and false selects the zero margin below.
    /// </summary>
    private readonly Vector4 CLAIM_BUTTON_MARGIN_SHIFTED = new Vector4(30, 0, 0, 0);
    private readonly Vector4 CLAIM_BUTTON_MARGIN_NORAML = new Vector4(0, 0, 0, 0);
    #endregion

    #region Private Variables
    /// <summary>
    /// Shared by SetLevelLockText and SetProgressText; each clears it with Length = 0 before
    /// building its string.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();

    /// <summary>
    /// Position of this card among the tiers, overwritten by Init; tier i reads cumulative target i
    /// and shows enum entry i + 1 as its name.
    /// </summary>
    [SerializeField]
    private int panelIndex = 0;

    private bool levelUnlocked = false;

    private bool levelCompleted = false;

    /// <summary>
    /// When true, FillProgressBar sets the bar directly with no tween and PlayShineEffectOnBadge
    /// does nothing; the panel passes true while pre-filling every card before its opening
    /// animation.
    /// </summary>
    private bool preInitInProgress = false;
    #endregion

    #region Public GameObject References
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text progress;

    public Image fillBar;

    public Image diffBar;

    public GameObject disabledState;

    public GameObject enabledState;

    public RectTransform knob;

    public RectTransform knobDiff;

    public TMP_Text levelName;

    public TMP_Text claimButtonText;

    public TMP_Text levelLockText;

    public Button claimButton;

    public GameObject particles;

    public GameObject tick;

    public GameObject dottedLines;
    #endregion

    #region Private Common Variables
    private int totalProgress;
    /// <summary>
    /// Points earned inside this tier: clamped to levelTarget when completed, and negative while
    /// the tier is still locked.
    /// </summary>
    private int levelProgress;
    /// <summary>
    /// Points between the previous tier's cumulative target and this one's; it is the denominator
    /// of both bar fills.
    /// </summary>
    private int levelTarget;
    /// <summary>
    /// Distance of both knobs from the centre of the radial bars, in anchored units.
    /// </summary>
    [SerializeField] private float radius;
    #endregion

    #region Public Common Variables
    public Color enabledColor;
    public Color disabledColor;
    #endregion

    #region MonoBehaviour Methods
    void Update()
    {
        // Maps the fill fraction to an angle of about one full turn (6.28 radians), using sin for
        // x and cos for y, so 0 sits at the top and the knob moves clockwise: a fill of 0.25 gives
        // (1, 0) × radius, the right edge.
        knob.anchoredPosition = new Vector3(Mathf.Sin(fillBar.fillAmount * 6.28f), Mathf.Cos(fillBar.fillAmount * 6.28f), 0) * radius;
        knobDiff.anchoredPosition = new Vector3(Mathf.Sin(diffBar.fillAmount * 6.28f), Mathf.Cos(diffBar.fillAmount * 6.28f), 0) * radius;
    }
    #endregion

    #region Common Init method
    /// <summary>
    /// diffToShow is the change in total points since the panel was last viewed; negative values
    /// drive the diff bar and the fill tween, zero or positive ones trigger the shine. levelUpdated
    /// enables the claim button on a completed tier.
    /// </summary>
    public void Init(int diffToShow, int index, bool levelUpdated = false, bool preInitInProgress = false, bool showProgressAnim = false)
    {
        this.preInitInProgress = preInitInProgress;
        panelIndex = index;
        totalProgress = Game.TotalResponseTimePoints;

        SetLevelProperties();
        SetBadgeAndClaimButton(levelUpdated);

        // The enum array is offset by one from panelIndex, so tier 0 is titled with the entry at
        // index 1.
        levelName.text = ResponseTimeTraining.instance.GetEnumAsArray().GetValue(panelIndex + 1).ToString();

        SetProgressText();
        FillProgressBar(diffToShow, showProgressAnim);
        SetLevelLockText();

        // The third card (index 2) hides its dotted connector, when one is assigned.
        if(panelIndex == 2 && dottedLines != null)
        {
            dottedLines.SetActive(false);
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Chooses among four states. A completed tier that was just updated shows an enabled CLAIM,
    /// and a completed tier otherwise hides the button. An unlocked but incomplete tier shows CLAIM
    /// disabled, and a locked one hides the button and shows the lock text instead. The two
    /// SetActive calls at the top are defaults that these branches override.
    /// </summary>
    private void SetBadgeAndClaimButton(bool levelUpdated)
    {
        claimButton.gameObject.SetActive(true);
        levelLockText.gameObject.SetActive(false);

        if (levelUnlocked)
        {
            if (levelCompleted)
            {
                if (levelUpdated)
                {
                    claimButtonText.text = CLAIM_TEXT;
                    claimButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.ENABLE;
                }
                else
                {
                    claimButton.gameObject.SetActive(false);
                }

                enabledState.SetActive(true);
                disabledState.SetActive(false);
            }
            else
            {
                claimButtonText.text = CLAIM_TEXT;
                enabledState.SetActive(true);
                disabledState.SetActive(false);
                claimButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;
            }
        }
        else
        {
            claimButton.gameObject.SetActive(false);
            levelLockText.gameObject.SetActive(true);

            enabledState.SetActive(false);
            disabledState.SetActive(true);
        }

        // Resets the label margin to zero on each Init, clearing any shifted margin set earlier.
        AdjustClaimButton(false);
    }

    private void AdjustClaimButton(bool willShowMbox)
    {
        if (willShowMbox)
        {
            claimButtonText.margin = CLAIM_BUTTON_MARGIN_SHIFTED;
        }
        else
        {
            claimButtonText.margin = CLAIM_BUTTON_MARGIN_NORAML;
        }
    }

    /// <summary>
    /// Treats targets from GetTargetPoints as cumulative, so this tier's span is its target minus
    /// the previous one. Example with targets 100 then 250 and panelIndex 1: 180 total points gives
    /// 80 of a 150 target, unlocked but incomplete; 260 gives completed with progress clamped to
    /// 150; 60 gives −40, locked.
    /// </summary>
    private void SetLevelProperties()
    {
        // Restores the progress label and hides the tick, undoing any earlier claim shown on this
        // card.
        progress.gameObject.SetActive(true);
        tick.gameObject.SetActive(false);

        int currentLevel = panelIndex;
        int previousTarget = 0;

        // Tier 0 has no predecessor, so its span starts at zero points.
        if (panelIndex > 0)
        {
            previousTarget = ResponseTimeTraining.instance.GetTargetPoints(panelIndex - 1);
        }

        int levelCrossedResponseTimePoints = totalProgress - previousTarget;

        levelTarget = ResponseTimeTraining.instance.GetTargetPoints(panelIndex) - previousTarget; 

        if (levelCrossedResponseTimePoints >= levelTarget)
        {
            levelProgress = levelTarget;
            levelUnlocked = true;
            levelCompleted = true;
        }
        else if (levelCrossedResponseTimePoints >= 0 && levelCrossedResponseTimePoints < levelTarget)
        {
            levelUnlocked = true;
            levelCompleted = false;
            levelProgress = levelCrossedResponseTimePoints;
        }
        else
        {
            levelUnlocked = false;
            levelCompleted = false;
            levelProgress = levelCrossedResponseTimePoints;
        }
    }

    /// <summary>
    /// Builds the hint line. When NextLevel minus one is zero it picks the first-badge wording;
    /// otherwise %RANK% becomes this card's name. A completed tier discards that and uses the
    /// keep-playing text. A locked card names the previous rank (enum entry panelIndex) and this
    /// one (panelIndex + 1).
    /// </summary>
    private void SetLevelLockText()
    {
        stringBuilder.Length = 0;
        if (levelUnlocked)
        {
            int nextLevelIndex = (int)ResponseTimeTraining.instance.NextLevel - 1;
            if (nextLevelIndex == 0)
            {
                stringBuilder.Append(TITLE_TEXT_UNLOCKED_LVL_0);
            }
            else
            {
                stringBuilder.Append(TITLE_TEXT_UNLOCKED);
                stringBuilder.Replace("%RANK%", ResponseTimeTraining.instance.GetEnumAsArray().GetValue(panelIndex + 1).ToString());
            }

            if (levelCompleted)
            {
                stringBuilder.Length = 0;
                stringBuilder.Append(TITLE_TEXT_COMPLETED);
            }
        }
        else
        {
            stringBuilder.Append(TITLE_TEXT_LOCKED);
            stringBuilder.Append(" ");
            stringBuilder.Replace("%RANK%", ResponseTimeTraining.instance.GetEnumAsArray().GetValue(panelIndex).ToString());
            stringBuilder.Replace("%NEXT_RANK%", ResponseTimeTraining.instance.GetEnumAsArray().GetValue(panelIndex + 1).ToString());
        }

        levelLockText.text = stringBuilder.ToString();
    }

    private void SetProgressText()
    {
        stringBuilder.Length = 0;
        if(levelUnlocked)
        {
            // For example, progress 80 of target 150 renders "80/150 " followed by the sprite tag;
            // a locked tier shows "-/-" instead.
            stringBuilder.Append(levelProgress);
            stringBuilder.Append(@"/");
            stringBuilder.Append(levelTarget);
            stringBuilder.Append(" ");
            stringBuilder.Append("<sprite=0>");
        }
        else
        {
            stringBuilder.Append(@"-");
            stringBuilder.Append(@"/");
            stringBuilder.Append(@"-");
        }

        progress.text = stringBuilder.ToString();
    }

    /// <summary>
    /// The diff bar marks where the fill stood before points were lost. With progress 80, target
    /// 150 and diffToShow −20, it fills (80 + 20) / 150 ≈ 0.67. On the animated path the main bar
    /// starts at that same 0.67 and tweens down to 80 / 150 ≈ 0.53 over one second.
    /// </summary>
    private void FillProgressBar(int diffToShow, bool showProgressAnim)
    {
        if (levelTarget == 0)
        {
            fillBar.fillAmount = 0;
        }

        // When diffToShow is zero or positive, the diff bar keeps whatever fill it already had.
        if (diffToShow < 0)
        {
            diffBar.fillAmount = ((float)levelProgress + (float)(-1 * (diffToShow))) / (float)levelTarget;
        }
        else if (diffToShow >= 0)
        {
            PlayShineEffectOnBadge();
        }

        if (preInitInProgress)
        {
            fillBar.fillAmount = (float)levelProgress / (float)levelTarget;
        }
        else
        {
            if (diffToShow < 0 & showProgressAnim)
            {
                fillBar.fillAmount = ((float)levelProgress + (float)(-1 * (diffToShow))) / (float)levelTarget;
                fillBar.DOFillAmount((float)levelProgress / (float)levelTarget, 1.0f);
            }
            else
            {
                fillBar.fillAmount = (float)levelProgress / (float)levelTarget;
            }
        }
    }

    #endregion

    #region Buttons
    /// <summary>
    /// Particles play unless the bonus level was just updated. The card then swaps its progress
    /// label for the tick and hides the button before ClaimBadge starts, so the button is gone
    /// while the coroutine waits.
    /// </summary>
    public void ClaimButtonClicked()
    {
        if(!ResponseTimeTraining.bonusLevelUpdated)
        {
            if (particles != null)
            {
                particles.SetActive(true);
            }
        }

        progress.gameObject.SetActive(false);
        tick.SetActive(true);
        claimButton.gameObject.SetActive(false);

        StartCoroutine(ClaimBadge());

        SoundController.data.playTap();
        Track.TrackCounter("dialog", GameController.currentGame.GameId, string.Empty, "rt", "claim", string.Empty, string.Empty, string.Empty, string.Empty);
    }
  
    /// <summary>
    /// Gives the claim sound and particles 1.5 seconds, then closes the popup, passing true as its
    /// showCongratsScreen argument.
    /// </summary>
    private IEnumerator ClaimBadge()
    {
        if(!ResponseTimeTraining.bonusLevelUpdated)
        {
            SoundController.data.PlayBoltClaim();
        }

        yield return new WaitForSeconds(1.5f);

        ResponseTimePanel.instance.HideResponseTimePanel(true);
    }
    #endregion

    #region Shine Effect
    /// <summary>
    /// Skipped during pre-fill, so the shine plays when the panel re-initialises the focused card
    /// after its opening animation.
    /// </summary>
    private void PlayShineEffectOnBadge()
    {
        if (!preInitInProgress)
        {
            enabledState.GetComponent<Coffee.UIExtensions.UIShiny>().Play();
        }
    }
    #endregion
}
