using System.Text;
using Coffee.UIExtensions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class representing the HUD for the timer in gameboard called Response Time
/// </summary>
public class ResponseTimeGameBoardHud : MonoBehaviour
{
    /// <summary>
    /// These colors are used only by this HUD; GEM_DISABLED and GEM_ENABLED are sprite names in the
    /// main atlas.
    /// </summary>
    private Color32 NEGATIVE_GRADIENT_COLOR_TOP = new Color32(32, 160, 181, 255);
    private Color32 NEGATIVE_GRADIENT_COLOR_BOTTOM = new Color32(255, 88, 88, 255);
    private Color32 EMPTY_GEM_COLOR = new Color32(191, 244, 247, 255);
    private Color32 GEM_CONTAINER_NORMAL_COLOR = new Color32(0, 113, 128, 255);

    private const string GEM_ENABLED = "Diamond";
    private const string GEM_DISABLED = "Diamonddisabled";

    /// <summary>
    /// Instance to make this class singleton
    /// </summary>
    public static ResponseTimeGameBoardHud instance;

    #region PUBLIC_GAMEOBJECT_REFERENCES

    [Space]
    [Header("PUBLIC_GAMEOBJECT_REFERENCES")]
    /// <summary>
    /// Hexagonal background seen behind the gem image
    /// </summary>
    public Image gemContainer;

    /// <summary>
    /// UIGradient which is used to show 'now' when the reward is claimable or show timer when reward has been claimed
    /// </summary>
    public UIGradient uiGradient;

    /// <summary>
    /// Text field which shows the text - 'Now' when the reward is claimable or show timer when reward has been claimed
    /// </summary>
    public TMP_Text status;

    /// <summary>
    /// Gem icon which is to be tapped to open the popup window for response time tutorial
    /// </summary>
    public Image gemImage;

    /// <summary>
    /// Gameobject to denote that the gem is ready to be claimed
    /// </summary>
    public GameObject gemRipple;

    #endregion PUBLIC_GAMEOBJECT_REFERENCES

    /// <summary>
    /// String builder object which is used to create strings needed to be shown in the hud
    /// </summary>
    private StringBuilder stringbuilder;

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    public void Awake()
    {
        instance = this;
        stringbuilder = new StringBuilder();
    }

    /// <summary>
    /// Initialize the Response time hud on the gameboard hud. Notes : Can earn -> 6/10, RTI will begin in ->00:30 (Never appears if 10/10), Can earn more in ->
    /// </summary>
    public void Init()
    {
        // Clears the shared builder so text from the previous call is not appended to.
        stringbuilder.Length = 0;

        // Initialize based on whether can earn or not can earn
        int dailyResponseTimePoints = Game.DailyResponseTimePoints;
        // From 0 to 9 points the text reads as progress, e.g. 6 gives "6/10"; at 10 it shows the
        // time left, and any other value leaves the text empty.
        if (dailyResponseTimePoints >= 0 && dailyResponseTimePoints < 10)
        {
            stringbuilder.Append(dailyResponseTimePoints);
            stringbuilder.Append("/");
            stringbuilder.Append(10);
            Logger.Log(LogGroup.RESPONSE_TIME, "Can earn");
        }
        else if (Game.DailyResponseTimePoints == 10)
        {
            stringbuilder.Append(ResponseTimeTraining.instance.GetTimeLeft());
            Logger.Log(LogGroup.RESPONSE_TIME, "Will show timer now.");
        }

        status.text = stringbuilder.ToString();
        SetResponseTimeImageState();
    }

    /// <summary>
    /// Set the image state depending on the number of response time points earned
    /// </summary>
    private void SetResponseTimeImageState()
    {
        // The effect is turned off and the colors reset first, so each state starts from the plain
        // look and only the full state turns the effect back on.
        gemImage.GetComponent<UIEffect>().enabled = false;

        // Set the image color to normal first
        uiGradient.color1 = Constants.COLOR_TEXT_WHITE;
        uiGradient.color2 = Constants.COLOR_TEXT_WHITE;
        gemContainer.color = GEM_CONTAINER_NORMAL_COLOR;

        // Check for the response time points count
        if (Game.DailyResponseTimePoints == 0)
        {
            // At zero points the disabled sprite is tinted pale; at 10 the sprite from the
            // previous state is kept, with only the effect and tint changed.
            gemImage.sprite = WarsAssetLoader.mainAtlas.GetSprite(GEM_DISABLED);
            gemImage.color = EMPTY_GEM_COLOR;
        }
        else if (Game.DailyResponseTimePoints > 0 && Game.DailyResponseTimePoints < 10)
        {
            gemImage.sprite = WarsAssetLoader.mainAtlas.GetSprite(GEM_ENABLED);
            gemImage.color = Constants.COLOR_TEXT_WHITE;
        }
        else if (Game.DailyResponseTimePoints == 10)
        {
            gemImage.GetComponent<UIEffect>().enabled = true;
            gemImage.color = Constants.COLOR_TEXT_WHITE;
        }
    }

    /// <summary>
    /// Button action performed when clicked on the response time hud at gameboard
    /// </summary>
    public void ShowResponseTimePanel()
    {
        // Art v1(E-006) to V2 (E-007) Response time tutorial change
        if (!PlayerPrefs.HasKey("RESP_TIME_FTUE_VAR_1") && (!Game.HasSeenFTUE("rt") || !Game.HasSeenFTUE("rtV2")))
        {
            // V1 or V2 not seen
            Game.AddToFtueSeenList("rtV2");
        }

        ResponseTimeTraining.instance.ShowResponseTimePanel();
    }

    #region TutorialSpotlight
    private bool ftueInProgress = false;

    /// <summary>
    /// Highlight the entire Response time section for the tutorial spotlight
    /// </summary>
    public void HighlightRespTimeSectionForFtue()
    {
        // Reset the ordering of the response time area
        gameObject.AddComponent<Canvas>();
        // An added Canvas with overrideSorting and order 13 lifts this section above the spotlight
        // overlay.
        Canvas canvas = GetComponent<Canvas>();
        // Set the canvas sorting
        canvas.overrideSorting = true;
        canvas.sortingOrder = 13;

        ftueInProgress = true;

        // Play the animation so that some animation plays though the cannon will not be highlighted and there will be spotlight.
        StartAnimation();
    }

    /// <summary>
    /// Reset the response time highlight section for FTUE, so that the UI can be overlapping again
    /// </summary>
    public void ResetRespTimeHighlightSection()
    {
        // Without the flag, the reset would destroy a Canvas and stop a tween that this HUD never
        // set up.
        if (ftueInProgress)
        {
            Destroy(GetComponent<Canvas>());
            gemRipple.SetActive(false);
            // The tween is killed before the component is disabled; a later StartAnimation plays
            // whatever tween the component then holds.
            gemImage.GetComponent<DOTweenAnimation>().tween.Kill();
            gemImage.GetComponent<DOTweenAnimation>().enabled = false;
        }
    }
    #endregion

    /// <summary>
    /// Starts the animation so the entire gem container continously looks like bouncing continously.
    /// </summary>
    private void StartAnimation()
    {
        gemRipple.SetActive(true);
        gemImage.GetComponent<DOTweenAnimation>().enabled = true;
        gemImage.GetComponent<DOTweenAnimation>().tween.Play();
    }
}
