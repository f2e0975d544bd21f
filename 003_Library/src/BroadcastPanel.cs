/*
 * Runs a swipeable carousel popup that shows broadcast entries on five pooled card panels. Awake
 * clones the template panel four times, and Initialize then lays the panels out, computes wrapped
 * data indices and fills the cards. It also flies a picture from the tapped element onto the
 * centre card. A drag that passes the threshold calls NextCard or PreviousCard, which rotate the
 * five slot indices and the data IDs together, tween every panel into its new slot and refill the
 * cards through UpdateData. The clamp flag rejects new moves while a slide is running and is
 * cleared by tween callbacks or by DoBeforeHide.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using WELREREN;
using DG.Tweening;

using WellaLor;
using TMPro;

/// <summary>
/// Receives drag begin and end events through the UI event system, so swipes over this panel drive
/// the carousel.
/// </summary>
public class BroadcastPanel : PopupScreen, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened panel.
    /// </summary>
    public static BroadcastPanel instance;

    /// <summary>
    /// Scale given to the create and live markers before they are shown; it matches the 0.82 X
    /// scale the card's picture holder is restored to after the transition.
    /// </summary>
    private Vector3 IMG_OBJ_SCALE = new Vector3(0.82f, 0.82f, 1f);
    /// <summary>
    /// Length of each slot tween in the Arrange methods; parking the outgoing card off-screen
    /// always takes a fixed 0.1 seconds instead.
    /// </summary>
    public float transitionTime = 0.25f;
    [RangeAttribute(0f, 1f)]
    [HeaderAttribute("Scroll Settings")]
    [SpaceAttribute]
    public float swipeThreshold;

    /// <summary>
    /// Pool of exactly five panels; index 0 is the scene template and the rest are its clones.
    /// </summary>
    public List<RectTransform> panels = new List<RectTransform>();
    [HeaderAttribute("References")]
    [SpaceAttribute]
    public RectTransform userImageTransitBlock;
    public Image userImageTransit;
    public GameObject userImageWhatsappIcon;
    public GameObject userImageBotIcon;
    public GameObject userPicObject;
    public GameObject createObject;
    public GameObject liveObject;
    public TMP_Text userImageTextTransit;

    public CanvasGroup content;
    public Image background;
    public RectTransform panel;

    #region Unchangable Values

    [HeaderAttribute("======================================================================")]
    [HeaderAttribute("Note : Code driven values, for reference only. do not change manually")]
    [HeaderAttribute("======================================================================")]
    [SpaceAttribute]
    // These values are set as a reference. Not needed to be changed manually
    public int listCount; // Gets auto set in init
    /// <summary>
    /// Data indices shown by each slot, always kept wrapped into 0..listCount-1.
    /// </summary>
    public int postPreviousID;
    public int previousID;
    public int currentID;
    public int nextID;
    public int postNextID;
    /// <summary>
    /// True while a slide animation runs; NextCard and PreviousCard return early while it is set.
    /// </summary>
    public bool clamp = false;
    /// <summary>
    /// Screen x of the pointer when a drag starts.
    /// </summary>
    public float pageOffset = 0;
    /// <summary>
    /// Start x minus end x, so it is positive when the finger moved left.
    /// </summary>
    public float scrollValue = 0f;
    #endregion

    #region Repositioning Index Properties
    //---SCROLL ORDER INDEX---
    // THE ORDER CAN NEVER CHANGE FOR THE FUNCTIONALITY TO WORK PROPERLY
    //-----------------------

    public int postnext;
    /// <summary>
    /// Slot indices into panels; they always hold five consecutive values modulo five and are
    /// rotated as a group.
    /// </summary>
    public int next;
    public int current;
    public int previous;
    public int postprevious;


    private void Awake()
	{
        instance = this;

        // Slot index equals list position at start, so panels[2] begins as the centre card.
        postnext = 4;
        next = 3; // Initial position in index list
        current = 2;
        previous = 1;
        postprevious = 0; // Index when reaching the end of the list on the other side

        InitPanels();
    }

    private void InitPanels()
	{
        // Cleared first so the list ends up with only the template and its clones.
        panels.Clear();

        panels.Add(panel);

        // Four clones give five panels, one per slot index 0..4; with fewer, the slot indices
        // would run past the list.
        for (int i = 0; i < 4; i++)
		{
            panels.Add(Instantiate(panel, panel.parent));
        }
	}


    /// <summary>
    /// Lays out and fills the cards before the base popup logic runs.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        init(parameters);
        return base.Initialize(parameters);
    }

	/// <summary>
	/// Expects parameters [0] an int entry count, [1] the RectTransform the picture flies from (may
	/// be null) and [2] the int index of the tapped entry.
	/// </summary>
	public void init(params object[] parameters)
	{
        var dataListCount = (int)parameters[0];
        var currentPlayer = (RectTransform)parameters[1];
        var currIndex = (int)parameters[2];

        // Previous cards stack slightly left, smaller and half faded, next waits at x 900, and
        // postnext is parked at twice the screen width; current only has its position reset.
        panels[postprevious].anchoredPosition = new Vector2(-100f, 0f);
        panels[postprevious].localScale = new Vector3(0.9f, 0.9f, 0.9f);
        panels[postprevious].GetComponent<CanvasGroup>().alpha = 0.5f;

        panels[previous].anchoredPosition = new Vector2(-50f, 0f);
        panels[previous].localScale = new Vector3(0.95f, 0.95f, 0.95f);
        panels[previous].GetComponent<CanvasGroup>().alpha = 0.5f;

        panels[current].anchoredPosition = Vector2.zero;

        panels[next].anchoredPosition = new Vector2(900f, 0f);
        panels[next].localScale = new Vector3(0.95f, 0.95f, 0.95f);
        panels[next].GetComponent<CanvasGroup>().alpha = 0.5f;

        panels[postnext].anchoredPosition = new Vector2(Screen.width * 2, 0f);
        panels[postnext].localScale = new Vector3(0.95f, 0.95f, 0.95f);
        panels[postnext].GetComponent<CanvasGroup>().alpha = 0.5f;

        listCount = dataListCount;
        currentID = currIndex;
        // Mathf.Repeat wraps negatives, e.g. listCount 10 and currIndex 0 give postNext 2, next 1,
        // previous 9 and postPrevious 8.
        postNextID = (int)Mathf.Repeat(currentID + 2, listCount);
        nextID = (int)Mathf.Repeat(currentID + 1, listCount);
        previousID = (int)Mathf.Repeat(currentID - 1, listCount);
        postPreviousID = (int)Mathf.Repeat(currentID - 2, listCount);

        UpdateData();

        // Hides the picture holder on the side cards; the Arrange methods fade it back in when a
        // card reaches the centre.
        panels[postprevious].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.GetComponent<CanvasGroup>().alpha = 0f;
        panels[previous].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.GetComponent<CanvasGroup>().alpha = 0f;
        panels[postnext].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.GetComponent<CanvasGroup>().alpha = 0f;

        gameObject.SetActive(true);

        ImageTransition(currentPlayer, currIndex);
    }


	#endregion
	#region EnableDisable Raycast during scrolling

	/// <summary>
	/// Clearing clamp here keeps swipes from staying blocked if the popup is hidden mid-slide.
	/// </summary>
	public override void DoBeforeHide()
	{
        clamp = false; // Release the scrolling
        BroadcastController.instance.HideBroadcastScrollPanel();
	}

	#endregion

	#region Animation Handling

	/// <summary>
	/// Disables input, picks what to show by index (share icon, smart bot image, a create or live
	/// marker for index 0, otherwise the player's picture), fades the block in and moves it onto
	/// the centre card's picture over 0.25 seconds. The share check runs first, so it wins if its
	/// index is also 0 or the bot index.
	/// </summary>
	public void ImageTransition(RectTransform userObject, int index)
    {
        Util.EnableUserInputs(false);
        // Looked up before branching; the final branch reads its fields, while index 0 only tests
        // it for null.
        BroadcastGameInfo userData = BroadcastCarouselPanel.instance.BroadcastGames[index];

        // With a null source the block starts wherever it was last left.
        if (userObject != null)
        {
            userImageTransitBlock.position = userObject.position;
        }
        userImageTransit.gameObject.SetActive(true);
        userPicObject.SetActive(true);

        createObject.transform.localScale = IMG_OBJ_SCALE;
        createObject.SetActive(false);
        liveObject.transform.localScale = IMG_OBJ_SCALE;
        liveObject.SetActive(false);

        if (index == BroadcastCarouselPanel.instance.whatsAppShareIndex)
        {
            userImageWhatsappIcon.SetActive(true);
            userImageWhatsappIcon.GetComponent<Image>().sprite = WarsAssetLoader.mainAtlas.GetSprite("Share");
            userImageTransit.gameObject.SetActive(false);
            userImageTextTransit.text = string.Empty;
        }
        else if (index == BroadcastCarouselPanel.SMART_BOT_BROADCAST_INDEX)
        {
            userImageTransit.gameObject.SetActive(false);
            userImageBotIcon.GetComponent<Image>().sprite = LoadImage.GetSmartBotImage();
            userImageBotIcon.gameObject.SetActive(true);
            userImageTextTransit.text = string.Empty; ;
        }
        else if (index == 0)
        {
            userPicObject.SetActive(false);
            // Collapses the centre card's picture holder instantly so the marker appears in its
            // place until it is scaled back.
            panels[current].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.transform.DOScaleX(0, 0);

            if (userData == null)
            {
                createObject.SetActive(true);
            }
            else
            {
                liveObject.SetActive(true);
            }
        }
        else
        {
            LoadImage.instance.LoadLocalImage(userImageTransit, userImageTextTransit, userData.PlayerId, userData.FbId, userData.Name);
        }
        userImageTransitBlock.gameObject.SetActive(true);

        _ = userImageTransitBlock.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);

        // Target is read once, before the move starts.
        Vector3 endValue = panels[current].GetComponent<BroadcastCard>().profilePic.GetComponent<RectTransform>().position;

        userImageTransitBlock.DOMove(endValue, 0.25f).OnComplete(() =>
        {
            // Content is snapped to transparent, then faded in over 0.5 seconds after a 0.25
            // second delay.
            content.DOFade(0f, 0f);
            _ = content.DOFade(1f, 0.5f).SetDelay(0.25f).OnComplete(() =>
            {
                if (index == 0)
                {
                    if (userData == null)
                    {
                        createObject.transform.DOScaleX(0f, 0.15f).OnComplete(() =>
                        {
                            createObject.gameObject.SetActive(false);
                            panels[current].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.transform.DOScaleX(0.82f, 0.15f);
                        });
                    }
                    else
                    {
                        liveObject.transform.DOScaleX(0f, 0.15f).OnComplete(() =>
                        {
                            liveObject.gameObject.SetActive(false);
                            panels[current].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.transform.DOScaleX(0.82f, 0.15f);
                        });
                    }
                }
                else
                {
                    userImageTransitBlock.GetComponent<CanvasGroup>().DOFade(0f, 0.25f).OnComplete(() =>
                    {
                        userImageTransitBlock.gameObject.SetActive(false);
                    });
                }
                // Input returns once the content fade ends, without waiting for the 0.15 second
                // marker scale.
                Util.EnableUserInputs(true);
            });
            // Released when the move finishes, before the content fade.
            clamp = false;
        });

    }

    #endregion

    #region Scroll Handling

    /// <summary>
    /// Shifts everything one step forward, e.g. slot current 2 becomes 3 and, with listCount 10,
    /// currentID 9 becomes 0.
    /// </summary>
    public void NextCard()
    {
        if (clamp) return;

        // After the shift the old far-left card is postnext and the old off-screen card becomes
        // next.
        postnext = (int)Mathf.Repeat((postnext + 1), panels.Count);
        next = (int)Mathf.Repeat((next + 1), panels.Count);
        current = (int)Mathf.Repeat((current + 1), panels.Count);
        previous = (int)Mathf.Repeat((previous + 1), panels.Count);
        postprevious = (int)Mathf.Repeat((postprevious + 1), panels.Count);

        postNextID = (int)Mathf.Repeat((postNextID + 1), listCount);
        nextID = (int)Mathf.Repeat((nextID + 1), listCount);
        currentID = (int)Mathf.Repeat((currentID + 1), listCount);
        previousID = (int)Mathf.Repeat((previousID + 1), listCount);
        postPreviousID = (int)Mathf.Repeat((postPreviousID + 1), listCount);

        // Panels are tweened first, then UpdateData refills them by their new slots.
        ArrangeNextPanels();
        UpdateData();
    }

    public void PreviousCard()
    {
        if (clamp) return;

        postnext = (int)Mathf.Repeat((postnext - 1), panels.Count);
        next = (int)Mathf.Repeat((next - 1), panels.Count);
        current = (int)Mathf.Repeat((current - 1), panels.Count);
        previous = (int)Mathf.Repeat((previous - 1), panels.Count);
        postprevious = (int)Mathf.Repeat((postprevious - 1), panels.Count);

        postNextID = (int)Mathf.Repeat((postNextID - 1), listCount);
        nextID = (int)Mathf.Repeat((nextID - 1), listCount);
        currentID = (int)Mathf.Repeat((currentID - 1), listCount);
        previousID = (int)Mathf.Repeat((previousID - 1), listCount);
        postPreviousID = (int)Mathf.Repeat((postPreviousID - 1), listCount);

        ArrangePreviousPanels();
        UpdateData();

    }

    public void ArrangeNextPanels()
    {   
        // Stays set until the outgoing card finishes parking, about transitionTime plus 0.1
        // seconds.
        clamp = true;
        panels[previous].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.GetComponent<CanvasGroup>().DOFade(0, transitionTime);
        panels[current].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.GetComponent<CanvasGroup>().DOFade(1, transitionTime);
        // The outgoing card slides to -150 and fades; once faded it jumps off-screen right and has
        // alpha and scale reset so it can enter later as next.
        panels[postnext].GetComponent<CanvasGroup>().DOFade(0, transitionTime).OnComplete(() => { panels[postnext].DOAnchorPosX(Screen.width * 2, 0.1f).SetEase(Ease.InOutSine).OnComplete(() => { panels[postnext].GetComponent<CanvasGroup>().alpha = .5f; panels[postnext].localScale = new Vector3(0.95f, 0.95f, 0.95f); clamp = false; }); });
        panels[postnext].DOScale(new Vector3(0.85f, 0.85f, 0.85f), transitionTime);
        panels[postnext].DOAnchorPosX(-150f, transitionTime).SetEase(Ease.InOutSine);
        panels[next].DOAnchorPosX(900, transitionTime).SetEase(Ease.InOutSine);
        panels[next].GetComponent<CanvasGroup>().DOFade(0.5f, transitionTime);
        panels[next].DOScale(new Vector3(.95f, .95f, .95f), transitionTime);
        panels[current].GetComponent<CanvasGroup>().DOFade(1, transitionTime);
        panels[current].DOScale(Vector3.one, transitionTime);
        panels[current].DOAnchorPosX(0, transitionTime).SetEase(Ease.InOutSine);

        // Set immediately here so the incoming centre card draws above the others during the
        // slide.
        panels[current].SetAsLastSibling();

        panels[previous].DOAnchorPosX(-50f, transitionTime).SetEase(Ease.InOutSine);
        panels[previous].DOScale(new Vector3(.95f, .95f, .95f), transitionTime);
        panels[previous].GetComponent<CanvasGroup>().DOFade(0.5f, transitionTime);

        panels[postprevious].GetComponent<CanvasGroup>().DOFade(0.5f, transitionTime);
        panels[postprevious].DOAnchorPosX(-100f, transitionTime).SetEase(Ease.InOutSine);
        panels[postprevious].DOScale(new Vector3(.9f, .9f, .9f), transitionTime);

    }
    /// <summary>
    /// Mirror of ArrangeNextPanels; the old next card is faded and parked off-screen, and the
    /// off-screen card becomes postprevious.
    /// </summary>
    public void ArrangePreviousPanels()
    {
        clamp = true;
        panels[current].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.GetComponent<CanvasGroup>().DOFade(1, transitionTime);
        panels[postnext].GetComponent<BroadcastCard>().profilePic.transform.parent.transform.parent.GetComponent<CanvasGroup>().DOFade(0, transitionTime);

        panels[postnext].GetComponent<CanvasGroup>().DOFade(0, transitionTime).OnComplete(() => { panels[postnext].DOAnchorPosX(Screen.width * 2, 0.1f).SetEase(Ease.InOutSine).OnComplete(() => { panels[postnext].GetComponent<CanvasGroup>().alpha = .5f; panels[postnext].localScale = new Vector3(0.95f, 0.95f, 0.95f); clamp = false; }); });
        panels[postnext].DOScale(new Vector3(0.85f, 0.85f, 0.85f), transitionTime);

       panels[next].DOAnchorPosX(900, transitionTime).SetEase(Ease.InOutSine);
        panels[next].GetComponent<CanvasGroup>().DOFade(0.5f, transitionTime);
        panels[next].DOScale(new Vector3(.95f, .95f, .95f), transitionTime);
        panels[current].GetComponent<CanvasGroup>().DOFade(1, transitionTime);
        panels[current].DOScale(Vector3.one, transitionTime);
        panels[current].DOAnchorPosX(0, transitionTime).SetEase(Ease.InOutSine).OnComplete(
            () =>
            {
                // Raised only after the move completes, so during the slide the centre card may
                // draw under others.
                panels[current].SetAsLastSibling();
            }
        );
        panels[previous].DOAnchorPosX(-50f, transitionTime).SetEase(Ease.InOutSine);
        panels[previous].DOScale(new Vector3(.95f, .95f, .95f), transitionTime);
        panels[previous].GetComponent<CanvasGroup>().DOFade(0.5f, transitionTime);

        // Moved behind every sibling, then snapped to -150 with a zero-length tween whose
        // completion starts the slide in to -100.
        panels[postprevious].SetAsFirstSibling();
        panels[postprevious].GetComponent<CanvasGroup>().alpha = 0f;
        panels[postprevious].localScale = new Vector3(.85f, .85f, .85f);
        panels[postprevious].DOAnchorPosX(-150f, 0f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            panels[postprevious].DOAnchorPosX(-100f, transitionTime).SetEase(Ease.InOutSine);
            panels[postprevious].DOScale(new Vector3(.9f, .9f, .9f), transitionTime);
            panels[postprevious].GetComponent<CanvasGroup>().DOFade(0.5f, transitionTime);
        });

    }

    /// <summary>
    /// Fills four of the five cards, each slot through its own card initializer; postnext keeps its
    /// previous content until it rotates into a filled slot.
    /// </summary>
    public void UpdateData()
    {

        panels[postprevious].GetComponent<BroadcastCard>().PostPreInitialize(postPreviousID);
        panels[previous].GetComponent<BroadcastCard>().PostInitialize(previousID);
        panels[current].GetComponent<BroadcastCard>().Initialize(currentID);
        panels[next].GetComponent<BroadcastCard>().PreInitialize(nextID);
    }

    #endregion

    public void OnBeginDrag(PointerEventData eventData)
    {
        pageOffset = eventData.position.x;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        // E.g. threshold 0.2 and width 1000: dragging from 800 to 500 gives 300 and calls
        // NextCard, while 800 to 700 gives 100 and does nothing.
        scrollValue = pageOffset - eventData.position.x;
        if (Mathf.Abs(scrollValue) > (swipeThreshold * GetComponent<RectTransform>().rect.width))
        {
            if (scrollValue > 0)
            {
                NextCard();
            }
            else
            {
                PreviousCard();
            }
        }
    }

    /// <summary>
    /// After the card has expanded && after enable all inputs
    /// </summary>
	public override void PostShow()
	{
        // Clears the controller's static request flag once the panel has been shown.
        BroadcastController.showBroadcastScrollPanel = false;
    }
}
