/*
 * Drives the word strength meter icon on the game board. It shows a valid, invalid or close sprite
 * for the latest tile placement, opens and closes the WordStrengthMeterPanel when tapped, and runs
 * a one-time tutorial (FTUE) made of a pulsing icon, an expanding border and a toaster panel. init
 * stores the placement result, sets the sprite and may start the tutorial. Update raycasts each
 * press and calls ToggleWSMPanel. ShowWordStrengthMeterPanel and TriggerFtueToaster create their
 * panels, then the SetWSMPositionAndShowPanel coroutine places them beside the icon within four
 * threshold points. The tutorial flags, tweens, coroutine handle and the static instance tie these
 * paths together, and ResetAnimation or DismissFtue must run to stop the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class WSMIcon : MonoBehaviour
{
    
    //CONSTANTS.
    private const string TAG_WSM_ICON = "WsmIcon";
    /// <summary>
    /// The key is only tested with HasKey, so whether the tutorial counts as seen depends on the
    /// key being present, not on its stored value.
    /// </summary>
    private const string PLAYERPREF_KEY_WSM_FTUE_SEEN = "WSM_FTUE";
    /// <summary>
    /// The string passed to Invoke, IsInvoking and CancelInvoke. It must match the
    /// TriggerFtueToaster method name, or the timed toaster silently never runs.
    /// </summary>
    private const string METHOD_TRIGGER_FTUE_TOASTER = "TriggerFtueToaster";
    /// <summary>
    /// Seconds between the tutorial starting (or restarting) and the toaster panel appearing.
    /// </summary>
    private const float TIME_TO_INVOKE_TRIGGER_FTUE = 3f;

    //INSTANCE.
    public static WSMIcon instance;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public SpriteRenderer icon;
    public GameObject borderIconPrefab;
    public GameObject ftueToasterPrefab;
    public GameObject wsmPanelPrefab;

    //WSM ICON SCALE CONSTANTS.
    public readonly Vector3 WSM_ICON_SCALE_SMALL = new Vector3(0.45f, 0.45f, 1f);
    /// <summary>
    /// SetWSMIconSize chooses from these: the SMALL pair when the camera is zoomed, the LARGE pair
    /// otherwise, and the CLOSE pair while the cross sprite is shown.
    /// </summary>
    public readonly Vector3 WSM_ICON_SCALE_LARGE = new Vector3(0.55f, 0.55f, 1f);
    public readonly Vector3 WSM_CLOSE_ICON_SIZE_SMALL = new Vector3(1.4f, 1.4f, 1f);
    public readonly Vector3 WSM_CLOSE_ICON_SIZE_LARGE = new Vector3(1.8f, 1.8f, 1f);

    //PRIVATE GAMEOBJECT REFERENCES.
    private GameObject ftuePanel;
    private GameObject border;
    private GameObject iconObject;
    private GameObject wsmPanel;

    //PRIVATE VAIRABLES.
    private int currScore = 0;
    /// <summary>
    /// init replaces this by reference rather than copying it, and compares it with SequenceEqual
    /// to tell whether a new placement differs.
    /// </summary>
    private List<string> wordsFormed = new List<string>();
    private bool isValid = false;
    private bool isCrossIconOn = false;
    private bool isFtueOn = false;
    private bool isFtuePanelTriggered = false;
    private bool tileMoving = false;
    /// <summary>
    /// Lets only one delayed PlayIconAnimation wait at a time. It is 1 during the one-second wait
    /// and back to 0 afterwards.
    /// </summary>
    private int count = 0;
    private Tween iconTween = null;
    private Tween borderTweenScale = null;
    private Tween borderTweenAlpha = null;
    private Coroutine iconAnimationRoutine = null;
    private Vector3 originalIconScale;
    private Vector3 originalBorderScale;

    //PROPERTIES.
    public bool IsCrossIconOn { get { return isCrossIconOn; } }
    public bool IsFtueOn { get { return isFtueOn; } }
    public bool IsFtuePanelTriggered { get { return isFtuePanelTriggered; } }
    /// <summary>
    /// Setting this to true while the tutorial is on stops the animation. Setting it to false does
    /// not restart it.
    /// </summary>
    public bool TileMoving { get { return tileMoving; } set
        {
            tileMoving = value;
            if(value && isFtueOn)
            {
                ResetAnimation();
            }
        }
    }
    public GameObject IconObject { get { return iconObject; } }
    public GameObject FtuePanel { get { return ftuePanel; } }

    void Awake()
    {
        // The last WSMIcon to wake becomes the shared instance.
        instance = this;
        iconObject = gameObject;
    }

    public void init(bool isValid, List<string> wordsFormed, int currScore = 0)
    {
        // A placement rated otherwise closes the panel open on the one before, as hiding the icon does.
        if (WordStrengthMeterPanel.instance != null && (isValid != this.isValid || currScore != this.currScore || !wordsFormed.SequenceEqual(this.wordsFormed)))
            WordStrengthMeterPanel.instance.HideWSMPanel();
        this.isValid = isValid;
        this.wordsFormed = wordsFormed;
        this.currScore = currScore;

        // The sprite and scale are set before the tutorial starts, so CreateBorder copies the
        // scale that SetWSMIconSize has just applied.
        SetWsmIconSprite();
        
        if (isValid)
        {
            CheckAndStartFtue();
        }
    }

    /// <summary>
    /// With showCloseButton the cross sprite is used, the grey one when the stored placement is
    /// valid. Otherwise the stored isValid field picks the Valid or Invalid sprite. The icon is
    /// then rescaled because the cross has its own sizes.
    /// </summary>
    public void SetWsmIconSprite(bool showCloseButton = false, bool isValid = false)
    {
        if (showCloseButton)
        {
            if (this.isValid)
            {
                icon.sprite = WarsAssetLoader.mainAtlas.GetSprite("WSM_CloseButtonGrey");
            }
            else
            {
                icon.sprite = WarsAssetLoader.mainAtlas.GetSprite("WSM_CloseButton");
            }
            isCrossIconOn = true;
        }
        else if (this.isValid)
        {
            icon.sprite = WarsAssetLoader.mainAtlas.GetSprite("Valid");
            isCrossIconOn = false;
        }
        else
        {
            icon.sprite = WarsAssetLoader.mainAtlas.GetSprite("Invalid");
            isCrossIconOn = false;
        }
        // isCrossIconOn is set above this call because SetWSMIconSize reads it to pick the scale.
        SetWSMIconSize(CameraScale.instance.zoomed);
        originalIconScale = transform.localScale;
    }

    /// <summary>
    /// Called when ftue panel is clicked, opens wsm panel
    /// </summary>
    /// <param name="data"></param>
    public void FtuePanelClicked(PointerEventData data)
    {
        ToggleWSMPanel();
    }

    public static bool wsmIconTouched = false;

    public void ToggleWSMPanel()
    {
        Debug.Log("Toggle WSM Panel Called");
        // Taps are ignored while a letter is being dragged.
        if(GameController.data.letterDragging)
        {
            return;
        }

        // Any tutorial in progress is stopped first, and the border tweens are killed, so the
        // panel opens over a still icon.
        if (isFtueOn || isFtuePanelTriggered)
        {
            DismissFtue();
        }
        //Turning Border off and showing WSM icon in default state.
        if(border != null)
        {
            isFtueOn = false;
            isFtuePanelTriggered = false;
            border.SetActive(false);
            borderTweenAlpha.Kill();
            borderTweenScale.Kill();
        }


        // Opening the panel during a valid placement before the toaster fires marks the tutorial
        // as seen, so it never starts again.
        if(isValid && PlayerPrefs.HasKey(PLAYERPREF_KEY_WSM_FTUE_SEEN) == false)
        {
            PlayerPrefs.SetInt(PLAYERPREF_KEY_WSM_FTUE_SEEN, 1);
            PlayerPrefs.Save();
            DismissFtue();
        }

        // Acts as a toggle. An open panel is hidden. Otherwise the icon switches to the cross
        // sprite and the panel is shown for the stored placement.
        if (WordStrengthMeterPanel.instance != null && WordStrengthMeterPanel.instance.gameObject.activeSelf)
        {
            WordStrengthMeterPanel.instance.HideWSMPanel();
            Track.TrackCounter("dialog", string.Empty, string.Empty, "wsm", "close");
        }
        else
        {
            SetWsmIconSprite(true);
            Track.TrackCounter("game", GameController.currentGame.GameIdForTracking,
                "wsm", string.Empty, string.Empty, string.Empty,
                GameController.currentGame.GetOpponentRefId());

            ShowWordStrengthMeterPanel(isValid, wordsFormed, currScore);
        }
    }

    //For changing the State of the WSM Icon.
    private void Update()
    {
        // Runs on a primary button or touch press, and only while Util.CurScreen is 3.
        if (Input.GetMouseButtonDown(0) && Util.CurScreen == 3)
        {

            Vector3 wp = CameraScale.instance._camera.ScreenToWorldPoint(Input.mousePosition);
            // The mask selects layer 12 only. A ray with zero direction tests just the world point
            // under the pointer.
            int layermask = 1 << 12;
            RaycastHit2D hit = Physics2D.Raycast(wp, Vector2.zero, Mathf.Infinity, layermask);
            if (hit.collider != null && hit.collider.CompareTag(TAG_WSM_ICON))
            {
                wsmIconTouched = true;
                ToggleWSMPanel();
                // Camera zoom and swiping stay off until the release below, so the tap on the icon
                // does not also move the board.
                CameraScale.instance.enabled = false;
                Swiper.instance.enabled = false;
            }
        }
        // wsmIconTouched is static and is also set by a toaster click, so releasing after either
        // one re-enables camera and swipe input.
        if (wsmIconTouched && Input.GetMouseButtonUp(0))
        {
            wsmIconTouched = false;
            CameraScale.instance.enabled = true;
            Swiper.instance.enabled = true;
        }
    }

    /// <summary>
    /// Checks whether to play Ftue animation or not, based on playerprefs
    /// </summary>
    private void CheckAndStartFtue()
    {
        // Runs only while the seen key is absent. It starts the border setup, the pulse at once,
        // and the toaster after TIME_TO_INVOKE_TRIGGER_FTUE seconds.
        if (PlayerPrefs.HasKey(PLAYERPREF_KEY_WSM_FTUE_SEEN) == false)
        {
            isFtueOn = true;
            CreateBorder();
            Invoke(METHOD_TRIGGER_FTUE_TOASTER, TIME_TO_INVOKE_TRIGGER_FTUE);
            iconAnimationRoutine = StartCoroutine(PlayIconAnimation());
        }
    }

    /// <summary>
    /// Creates and initializes the border which is placed around the WSM Icon for the FTUE.
    /// </summary>
    private void CreateBorder()
    {
        // The border is created once and reused. Each call re-syncs its scale and position to the
        // icon.
        if (border == null)
        {
            border = Instantiate(borderIconPrefab);
        }
        border.transform.localScale = transform.localScale;
        border.transform.position = transform.position;
        // Kept hidden here; PlayIconAnimation shows it one second into the pulse, if the tutorial
        // is still on.
        border.SetActive(false);
        originalBorderScale = border.transform.localScale;
        border.GetComponent<SpriteRenderer>().sortingOrder = 8;
    }

    
    /// <summary>
    /// Invokes Manually from FTUE method. Creates and initializes the WSM FTUE Panel prefab at the required location.
    /// </summary>
    private void TriggerFtueToaster()
    {
        // Parented to the letter tile canvas and kept inactive until the positioning coroutine
        // places it.
        ftuePanel = Instantiate(ftueToasterPrefab, GameController.data.letterTileCanvas.transform);
        ftuePanel.transform.SetAsLastSibling();
        ftuePanel.SetActive(false);
        AddCustomEventToThePanel(ftuePanel);

        StartCoroutine(SetWSMPositionAndShowPanel(true));

        // The key is written when the toaster fires, so the tutorial is not offered again even if
        // the toaster is never tapped.
        PlayerPrefs.SetInt(PLAYERPREF_KEY_WSM_FTUE_SEEN, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Add the onlick event to the Panel, which will trigger the WSMPanel when clicked.
    /// </summary>
    /// <param name="panel"></param>
    private void AddCustomEventToThePanel(GameObject panel)
    {
        EventTrigger trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((data) => { OnPointerClickDelegate((PointerEventData)data); });
        // The click entry goes on the panel's own EventTrigger, so the toaster prefab needs that
        // component.
        panel.GetComponent<EventTrigger>().triggers.Add(entry);
    }


    private void OnPointerClickDelegate(PointerEventData data)
    {
        wsmIconTouched = true;
        Track.TrackCounter("dialog", "", "", "wsm_ftue", "click", "");
        ToggleWSMPanel();
    }

    /// <summary>
    /// Dismisses the FTUE and resets the FTUE Animation on the WSM icon .
    /// </summary>
    public void DismissFtue()
    {
        // Both flags are cleared before the pending toaster is cancelled, the panel is hidden and
        // the tweens are reset.
        isFtueOn = false;
        isFtuePanelTriggered = false;

        if (IsInvoking(METHOD_TRIGGER_FTUE_TOASTER))
        {
            CancelInvoke(METHOD_TRIGGER_FTUE_TOASTER);
        }

        if(ftuePanel != null)
        {
            ftuePanel.SetActive(false);
        }

        ResetAnimation();
    }
    

    /// <summary>
    /// Plays the FTUE Border and Scale in-out animation for the WSM icon.
    /// </summary>
    /// <param name="startAnimWithDelay">
    /// Whether the animation should play on it own or with some delay, after the activation.
    /// </param>
    /// <returns></returns>
    private IEnumerator PlayIconAnimation(bool startAnimWithDelay = false)
    {
        // The delayed path comes from ResetAnimation(true). A second delayed call made during the
        // wait exits at once, so only one pulse starts.
        if (startAnimWithDelay)
        {
            if(count == 0) 
            {
                count++;
                yield return new WaitForSeconds(1);
                count = 0;
            }
            else
            {
                yield break;
            }
        }
        Transform icon = iconObject.transform;
        Vector3 currentIconScale = icon.localScale;
        // Pulses between the current scale and 110% of it, one second each way, looping without
        // end. For example 0.55 grows to 0.605.
        iconTween = icon.DOScale(currentIconScale * 1.1f, 1)
                        .SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            icon.transform.DOScale(currentIconScale, 0.4f);
                        })
                        .SetLoops(-1, LoopType.Yoyo);
        

        //Show the border only when needed.
        yield return new WaitForSeconds(1f);

        // Checked after the one-second wait, because DismissFtue may have ended the tutorial
        // meanwhile.
        if (isFtueOn)
        {
            border.SetActive(true);
            borderTweenScale = border.GetComponent<SpriteRenderer>().DOFade(0.5f, 0);
            // The border is set to half alpha, then it grows to twice the icon scale every 0.5 s
            // while fading to 0 every 0.25 s. Both tweens restart on each loop.
            borderTweenScale =
                border.transform.DOScale(currentIconScale * 2, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            borderTweenAlpha = border.GetComponent<SpriteRenderer>().DOFade(0, 0.25f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }
    }
    


    /// <summary>
    /// Show either FTUE Panel or WSM Panel. Always show FTUE panel on ftue else show WSM panel.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetWSMPositionAndShowPanel(bool isFtuePanel = false)
    {
        GameObject panel;
        if (isFtuePanel)
        {
            panel = ftuePanel;
        }
        else
        {
            panel = wsmPanel;
        }
        yield return new WaitForSeconds(0.1f);
        Vector3 iconPos = GameController.data.GetScreenPositionForObject(gameObject);
        float panelWidth = panel.GetComponent<RectTransform>().sizeDelta.x;
        float panelHeight = panel.GetComponent<RectTransform>().sizeDelta.y;

        float yOffSetTop;
        float yOffSetBottom;
        // With a gameboard banner allowed, the panel uses fixed offsets of 75 above and 150 below
        // the icon. Otherwise it uses 10 above and the panel's own height below.
        if (AdNetwork.CanShowBannerAdOnGameboard(true))
        {
            yOffSetTop = 75;
            yOffSetBottom = 150f;
        }
        else
        {
            yOffSetTop = 10f;
            yOffSetBottom = panel.GetComponent<RectTransform>().sizeDelta.y;
        }

        float xOffSetLeft = panel.GetComponent<RectTransform>().sizeDelta.x;
        float xOffSetRight = 10;

        // The code's own comments treat these as boundaries: yA top, yB bottom, xC right, xD left.
        // In the owl game the top limit is lowered by 100.
        float yA = GameController.data.wsmThresholdPOintA.transform.localPosition.y + (GameController.currentGame.isCatchTheOwlGame() ? -100f : 0);
        float yB = GameController.data.wsmThresholdPointB.transform.localPosition.y;
        float xC = GameController.data.wsmThresholdPointC.transform.localPosition.x;
        float xD = GameController.data.wsmThresholdPointD.transform.localPosition.x;

        panel.transform.localPosition = iconPos;
        
        bool panelPlaced = false;

        // Corners are tried in order: top right, top left, bottom left, bottom right. Each is
        // tested with the full panel size, then placed with the smaller offsets. Example: icon at
        // (100,200), panel 300x150, yA 500, xC 600, no banner. The test point (400,350) fits, so
        // the panel goes to (110,210).
        Vector3 offSetVector = iconPos + new Vector3(panelWidth, panelHeight, 0);
        //If true, then npt crossing the top horizontal boundary and right vertical boundary, place it on the top right of icon
        if (yA > offSetVector.y && xC > offSetVector.x)
        {
            offSetVector = iconPos + new Vector3(xOffSetRight, yOffSetTop, 0);
            panelPlaced = true;
        }

        if (!panelPlaced)
        {
            offSetVector = iconPos + new Vector3(-panelWidth, panelHeight, 0);
            //if true, then not crossing the top horizontal boundary and the left brihtnd vertical boundary, place it on the top left of icon
            if (yA > offSetVector.y && xD < offSetVector.x)
            {
                offSetVector = iconPos + new Vector3(-xOffSetLeft, yOffSetTop, 0);
                panelPlaced = true;
            }
        }

        if (!panelPlaced)
        {
            offSetVector = iconPos - new Vector3(panelWidth, panelHeight, 0);
            //if true, then not crossing the bottom horizontal boundary and the left boundary, place it on the bottom left of icon
            if (xD < offSetVector.x && yB < offSetVector.y)
            {
                offSetVector = iconPos + new Vector3(-xOffSetLeft, -yOffSetBottom, 0);
                panelPlaced = true;
            }
        }

        if (!panelPlaced)
        {
            offSetVector = iconPos + new Vector3(panelWidth, -panelHeight, 0);
            //if true, then not crossing the bottom horizontal boundary and the right vertical boundary, place it on the bottom rignt of icon
            if (yB < offSetVector.y && xC > offSetVector.x)
            {
                offSetVector = iconPos + new Vector3(xOffSetRight, -yOffSetBottom - 22f, 0);
                panelPlaced = true;
            }
        }


        // If no corner passes, offSetVector still holds the last test point, iconPos plus (width,
        // -height).
        panel.transform.localPosition = offSetVector;
        panel.GetComponent<CanvasGroup>().alpha = 1;
        panel.SetActive(true);
        // Sorting order 8 matches the border, so panel and border draw at the same layer.
        panel.GetComponent<Canvas>().overrideSorting = true;
        panel.GetComponent<Canvas>().sortingOrder = 8;
        if (!isFtuePanel)
        {
            // Only the meter panel plays its animation. The toaster path instead records a view
            // and marks the toaster as triggered.
            WordStrengthMeterPanel.instance.PlayWordStrengthMeterAnimation();
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "wsm_ftue", "view", "");
            isFtuePanelTriggered = true;
        }
    }


    /// <summary>
    /// Just to stop playing FTUE animation
    /// </summary>
    void OnDisable()
    {
        // Stops tweens and the pending toaster when the icon is disabled mid-tutorial. The
        // isFtueOn flag itself stays set.
        if (isFtueOn)
            ResetAnimation();
    }

    /// <param name="restartAnim">
    /// A bool value to either trigger FTUE enimation coroutines/Invoke again or not.
    /// </param>
    public void ResetAnimation(bool restartAnim = false)
    {
        // Stops the pending toaster, the pulse coroutine, the icon tween and the border tweens,
        // hides the border and restores the zoom-based scale. With restartAnim on an active
        // object, it reschedules the toaster and starts the delayed pulse.
        if (IsInvoking(METHOD_TRIGGER_FTUE_TOASTER))
        {
            CancelInvoke(METHOD_TRIGGER_FTUE_TOASTER);
        }
        if (iconAnimationRoutine != null)
        {
            StopCoroutine(iconAnimationRoutine);
            iconAnimationRoutine = null;
        }

        iconTween.Kill();

        if(border != null)
        { 
            borderTweenScale.Kill();
            borderTweenAlpha.Kill();
            border.SetActive(false);
        }

        SetWSMIconSize(CameraScale.instance.zoomed);
        if (restartAnim)
        {
            if (gameObject.activeSelf)
            {
                if(border != null)
                {
                    // Captures the icon's freshly restored scale as the border's base before the
                    // animation restarts.
                    border.transform.localScale = originalBorderScale = transform.localScale;
                }
                Invoke(METHOD_TRIGGER_FTUE_TOASTER, TIME_TO_INVOKE_TRIGGER_FTUE);
                iconAnimationRoutine = StartCoroutine(PlayIconAnimation(true));
            }
        }
    }

    public void SetWSMIconSize(bool zoomed)
    {
        // Requires a CircleCollider2D on the icon. Its radius is set to 1.4 in both zoom states.
        CircleCollider2D wsmIcon2DCollider = gameObject.GetComponent<CircleCollider2D>();
        if (zoomed)
        {
            if (isCrossIconOn)
            {
                gameObject.transform.localScale = WSM_CLOSE_ICON_SIZE_SMALL;
            }
            else
            {
                gameObject.transform.localScale = WSM_ICON_SCALE_SMALL;
            }

            wsmIcon2DCollider.radius = 1.4f;
        }
        else
        {
            if (isCrossIconOn)
            {
                gameObject.transform.localScale = WSM_CLOSE_ICON_SIZE_LARGE;
            }
            else
            {
                gameObject.transform.localScale = WSM_ICON_SCALE_LARGE;
            }

            wsmIcon2DCollider.radius = 1.4f;
        }
    }

    public void ShowWordStrengthMeterPanel(bool isValidWord, List<string> wordsFormed, int currScore = 0)
    {
        if (wsmPanel == null)
        {
            wsmPanel = Instantiate(wsmPanelPrefab, GameController.data.letterTileCanvas.transform);
        }
        // The panel starts transparent and on top of its siblings. The positioning coroutine sets
        // alpha to 1 only after moving it, so it is never seen at a stale spot.
        wsmPanel.GetComponent<CanvasGroup>().alpha = 0;
        wsmPanel.SetActive(true);
        wsmPanel.transform.SetAsLastSibling();
        List<string> words = new List<string>();
        if (isValidWord)
        {
            words = wordsFormed;
        }
        else
        {
            // For an invalid placement, the words come from GameController.data.Info. Its last two
            // characters are dropped and the rest is split on commas. For example, a 7-character
            // Info keeps its first 5 characters.
            words = GameController.data.Info.Substring(0, GameController.data.Info.Length - 2).Split(',').ToList<string>();
        }
        wsmPanel.GetComponent<WordStrengthMeterPanel>().init(isValidWord, words, currScore);
        // Placement runs as a coroutine, so the panel is positioned and made visible about 0.1 s
        // later.
        StartCoroutine(SetWSMPositionAndShowPanel());
    }
}
