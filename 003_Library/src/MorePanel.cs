/*
 * Slides a side panel along X with DOTween while fading a background image. Open places the
 * panel's anchored X at -(1 - panelRange) times this object's width and fades the background to
 * fadeAmount; close moves it a full width to the left and deactivates it. InstantPanelState jumps
 * there with zero-length tweens, while SetPanelState animates and disables the EventSystem until
 * the tween completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MorePanel : MonoBehaviour
{

    public enum PanelState { OPEN, CLOSE };
    /// <summary>
    /// SetPanelState changes this only when a slide finishes, so it names the last settled state.
    /// </summary>
    public PanelState panelState = PanelState.OPEN;

    [Header("Settings")]
    public EventSystem eventSystem;
    /// <summary>
    /// Sets the open position: with panelRange 0.8 and a width of 1000, the open X is -(0.2 × 1000)
    /// = -200, against -1000 when closed.
    /// </summary>
    [Range(0f, 1f)]
    public float panelRange;
    [Range(0f, 1f)]
    public float fadeAmount;
    public float fadeTime;
    public float openTime;
    public float closeTime;
    private Tween panelAnimation;

    [Header("Images")]
    public Image img_Background;

    [Header("Rect Transform")]
    public RectTransform rect_panel;

    private void Awake()
    {
        PreInitializePanel();
    }

    private void Start()
    {
        InitializePanel();
    }

    private void Update()
    {        
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnGUI()
    {
    }

    public void PreInitializePanel()
    {
    }

    public void InitializePanel()
    {
    }

    /// <summary>
    /// Zero-duration tweens apply the end values at once, and panelState is set immediately rather
    /// than in a callback.
    /// </summary>
    public void InstantPanelState(PanelState state)
    {
        if (state == PanelState.OPEN)
        {
            panelAnimation = rect_panel.DOAnchorPosX(-(1 - panelRange) * GetComponent<RectTransform>().rect.width, 0);
            img_Background.DOFade(fadeAmount, 0);
            rect_panel.gameObject.SetActive(true);
        }
        else if (state == PanelState.CLOSE)
        {
            rect_panel.gameObject.SetActive(false);
            img_Background.DOFade(0, 0);
            panelAnimation = rect_panel.DOAnchorPosX(-GetComponent<RectTransform>().rect.width, 0);
        }

        panelState = state;
    }

    /// <summary>
    /// Each direction runs only from the opposite settled state, so a repeated request is ignored.
    /// Input stays blocked through the EventSystem during the slide and returns, with panelState
    /// updated, in OnComplete.
    /// </summary>
    public void SetPanelState(PanelState state)
    {
        if (state == PanelState.OPEN)
        {
            if (panelState == PanelState.CLOSE)
            {

                img_Background.DOFade(0, 0); //reset alpha first to 0 the moment we start opening the panel
                eventSystem.enabled = false;
                rect_panel.gameObject.SetActive(true);
                img_Background.DOFade(fadeAmount, fadeTime);
                panelAnimation = rect_panel.DOAnchorPosX(-(1 - panelRange) * GetComponent<RectTransform>().rect.width, openTime).OnComplete(() =>
                {
                    eventSystem.enabled = true;
                    panelState = PanelState.OPEN;
                }).SetAutoKill().SetEase(Ease.InSine);
                
            }
        }
        else if (state == PanelState.CLOSE)
        {
            if (panelState == PanelState.OPEN)
            {
                eventSystem.enabled = false;
                img_Background.DOFade(fadeAmount, 0); //reset alpha first to half(fadeAmount) the moment we start closing the panel
                panelAnimation = rect_panel.DOAnchorPosX(-GetComponent<RectTransform>().rect.width, closeTime).OnComplete(() =>
                {                   
                    // The background fades out only after the slide ends, once the panel is
                    // already hidden.
                    img_Background.DOFade(0, fadeTime);
                    rect_panel.gameObject.SetActive(false);
                    eventSystem.enabled = true;
                    panelState = PanelState.CLOSE;
                }).SetAutoKill().SetEase(Ease.InSine);
            }
        }
    }
}
