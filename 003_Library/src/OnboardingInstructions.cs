/*
 * Runs a swipeable onboarding carousel in which screens slide between three anchor points, the
 * matching bullet images change colour, and optional intro texts follow with a short delay.
 * currentScreen is 1-based, so the shown screen's index is currentScreen - 1, and OnEnable resets
 * to the first screen on every enable. Update turns a horizontal touch swipe into ShowNextScreen,
 * which moves two screens at once, loads a missing sprite on demand, logs the swipe and raises
 * OnCarouselScreenChanged. swipeInProgress blocks new swipes until a tween completion clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using DG.Tweening;
using System.Collections.Generic;

public class OnboardingInstructions : MonoBehaviour
{
    [Header("Scroll References")]
    public int currentScreen = 0;

    /// <summary>
    /// screens, bulletPoints and introText are parallel by index. bulletPoints needs at least as
    /// many entries as screens, while introText may be shorter or hold nulls, which are skipped.
    /// </summary>
    public List<RectTransform> screens = new List<RectTransform>();
    public List<Image> bulletPoints = new List<Image>();
    public List<RectTransform> introText = new List<RectTransform>();

    /// <summary>
    /// The shown screen sits at currentPoint, screens ahead wait at nextPoint, and screens left
    /// behind go to prevPoint; the text anchors below do the same for introText.
    /// </summary>
    public RectTransform nextPoint;
    public RectTransform prevPoint;
    public RectTransform currentPoint;

    public RectTransform nextTextPoint;
    public RectTransform prevTextPoint;
    public RectTransform currentTextPoint;

    public Color highlitedPoint;
    public Color defaultPoint;

    private Vector2 firstTouch;
    private Vector2 secondTouch;
    private bool swipeInProgress;

    [SerializeField] private bool useThemes;
    [SerializeField] private bool dontLoadDefaultImage;

    /// <summary>
    /// With useThemes on, the bullet colours come from the current theme palette at indices 7 and 8
    /// instead of the inspector colours.
    /// </summary>
    public Color HighlitedPoint => useThemes ? (Color)WELRERENThemeEngine.currentTheme.GetSpecificColor(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7) : highlitedPoint;
    public Color DefaultPoint => useThemes ? (Color)WELRERENThemeEngine.currentTheme.GetSpecificColor(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._8) : defaultPoint;

    public delegate void CarouselScreenChanged(int newScreenNumber);
    public CarouselScreenChanged OnCarouselScreenChanged;
    /// <summary>
    /// Only the first screen's sprite is loaded up front; the rest load the first time they are
    /// swiped to.
    /// </summary>
    void Awake()
    {
        if (!dontLoadDefaultImage)
        {
            screens[0].GetComponent<Image>().sprite = (Sprite)WarsAssetLoader.LoadAsset(screens[0].GetComponent<Image>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, WarsAssetLoader.IntroScreens[0], "popupassetbundle");
        }
    }

    void OnEnable()
    {
        InitializeScreen();
    }

    /// <summary>
    /// Places screen 0 and its text at the current anchors and hides all others at the next
    /// anchors. DOColor with duration 0 sets each bullet colour at once.
    /// </summary>
    void InitializeScreen()
    {
        currentScreen = 1;
        for (int i = 0; i < screens.Count; i++)
        {
            if (i == 0)
            {
                screens[i].gameObject.SetActive(true);

                if (introText.Count > i && introText[i] != null) 
                { 
                    introText[i].gameObject.SetActive(true);
                    introText[i].localPosition = currentTextPoint.localPosition;
                }

                screens[i].localPosition = currentPoint.localPosition;
                bulletPoints[i].DOColor(HighlitedPoint, 0);
            }
            else
            {
                if (introText.Count > i && introText[i] != null)
                {
                    introText[i].gameObject.SetActive(false);
                    introText[i].localPosition = nextTextPoint.localPosition;
                }

                screens[i].gameObject.SetActive(false);
                bulletPoints[i].DOColor(DefaultPoint, 0);
                screens[i].localPosition = nextPoint.localPosition;
            }
        }

    }

    /// <summary>
    /// Only the first touch counts. A release more than 50 pixels left of the press moves forward
    /// and more than 50 pixels right moves back, while smaller movements are ignored.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0)
        {

            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                firstTouch = secondTouch = Input.GetTouch(0).position;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                secondTouch = Input.GetTouch(0).position;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                secondTouch = Input.GetTouch(0).position;
                if ((firstTouch.x - secondTouch.x) > 50)
                {
                    if (currentScreen < screens.Count && currentScreen >= 1)
                    {
                        ShowNextScreen(true);
                    }
                }
                else if ((secondTouch.x - firstTouch.x) > 50)
                {
                    if (currentScreen > 1 && currentScreen <= screens.Count)
                    {
                        ShowNextScreen(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Going forward, it increments currentScreen first and derives indexes from the new value:
    /// from screen 1 it becomes 2, index 0 slides to prevPoint and index 1 slides in. Going back,
    /// it derives indexes before decrementing: from 3, index 2 slides to nextPoint, index 1 slides
    /// in, and currentScreen ends at 2.
    /// </summary>
    void ShowNextScreen(bool forward)
    {
        if (!swipeInProgress)
        {
            // Set before the tweens start and cleared in their completion callbacks. The 0.25 s
            // screen tween clears it before the text tweens, delayed 0.1 s, finish.
            swipeInProgress = true;
            if (forward)
            {
                if (currentScreen < screens.Count)
                {
                    currentScreen = currentScreen + 1;
                    if (currentScreen > 1)
                    {
                        int PreviousScreenID = currentScreen - 2;
                        int NextScreen = currentScreen - 1;

                        // A sprite is loaded only while the screen's image has none, so each later
                        // screen loads once and keeps it.
                        if (screens[NextScreen].GetComponent<Image>().sprite == null) 
                        {
                            screens[NextScreen].GetComponent<Image>().sprite = (Sprite)WarsAssetLoader.LoadAsset(screens[NextScreen].GetComponent<Image>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, WarsAssetLoader.IntroScreens[NextScreen], "popupassetbundle");
                        }

                        screens[NextScreen].gameObject.SetActive(true);
                        screens[PreviousScreenID].DOLocalMove(prevPoint.localPosition, 0.25f).SetEase(Ease.OutSine).OnComplete(() =>
                        {
                            screens[PreviousScreenID].gameObject.SetActive(false);
                            swipeInProgress = false;
                        });
                        screens[NextScreen].DOLocalMove(currentPoint.localPosition, 0.25f).SetEase(Ease.InSine);

                        if (introText.Count > PreviousScreenID && introText[PreviousScreenID] != null)
                        {
                            introText[PreviousScreenID].DOLocalMove(prevTextPoint.localPosition, 0.25f).SetEase(Ease.OutSine).SetDelay(0.1f).OnComplete(() => introText[PreviousScreenID].gameObject.SetActive(false));
                        }
                        if (introText.Count > NextScreen && introText[NextScreen] != null)
                        {
                            introText[NextScreen].gameObject.SetActive(true);
                            introText[NextScreen].DOLocalMove(currentTextPoint.localPosition, 0.25f).SetEase(Ease.InSine).SetDelay(0.1f).OnComplete(() =>
                            {
                                swipeInProgress = false;
                            });
                        }

                        bulletPoints[NextScreen].DOColor(HighlitedPoint, 0.25f);
                        bulletPoints[PreviousScreenID].DOColor(DefaultPoint, 0.25f);

                        // Forward logs the screen arrived at, since currentScreen was already
                        // incremented.
                        Track.TrackCounter("home", "swipe", currentScreen.ToString(), PSUtil.GetInternetSource(), "", "", "", "", "");
                    }
                }
            }
            else
            {
                
                if (currentScreen > 1)
                {
                    int PreviousScreenID = currentScreen - 2;
                    int NextScreen = PreviousScreenID;
                    int CurrentScreenID = currentScreen - 1;

                    
                    screens[NextScreen].gameObject.SetActive(true);

                    if (introText.Count > CurrentScreenID && introText[CurrentScreenID] != null)
                    {
                        introText[currentScreen - 1].DOLocalMove(nextTextPoint.localPosition, 0.25f).SetEase(Ease.InSine).SetDelay(0.1f).OnComplete(() => introText[CurrentScreenID].gameObject.SetActive(false));
                    }
                    if (introText.Count > NextScreen && introText[NextScreen] != null)
                    {
                        introText[NextScreen].gameObject.SetActive(true);
                        introText[NextScreen].DOLocalMove(currentTextPoint.localPosition, 0.25f).SetEase(Ease.OutSine).SetDelay(0.1f).OnComplete(() =>
                        {
                            swipeInProgress = false;
                        });
                    }

                    screens[NextScreen].DOLocalMove(currentPoint.localPosition, 0.25f).SetEase(Ease.InSine);
                    screens[currentScreen - 1].DOLocalMove(nextPoint.localPosition, 0.25f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        screens[CurrentScreenID].gameObject.SetActive(false);
                        swipeInProgress = false;
                    });
                    
                    bulletPoints[currentScreen - 1].DOColor(DefaultPoint, 0.25f);
                    bulletPoints[NextScreen].DOColor(HighlitedPoint, 0.25f);

                    // Back logs the screen being left, because the decrement comes after this
                    // call.
                    Track.TrackCounter("home", "swipe", currentScreen.ToString(), PSUtil.GetInternetSource(), "", "", "", "", "");
                    currentScreen = currentScreen - 1;
                }
            }
            // Fires with the resulting position whenever a swipe was not blocked by one already in
            // progress.
            OnCarouselScreenChanged?.Invoke(currentScreen);
        }
    }
}
