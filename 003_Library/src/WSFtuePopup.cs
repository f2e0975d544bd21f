/*
 * Runs a two-step tutorial overlay chosen by the first parameter: the drag step asks the player to
 * build BRAVE from the rack, and the play step points at the play button. A hand hint is placed
 * one second after Initialize and again on each successful tile placement, and it is hidden
 * whenever OnTileDrag fires. These static subscriptions are made in Awake and removed in
 * OnDestroy. After the frame ends, the screen is resized to the popup canvas height and the drag
 * ray is scaled from that height.
 */
using System;
using System.Collections;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;

public class WSFtuePopup : PopupScreen
{
    [SerializeField] private WELRERENText ftueText;
    [SerializeField] private GameObject maskForGrid;
    [SerializeField] private GameObject maskForRack;
    [SerializeField] private GameObject maskForPlay;
    [SerializeField] private CanvasGroup hand;
    [SerializeField] private CanvasGroup handOnPlay;
    [SerializeField] private WELRERENImage dragPath;
    [SerializeField] private RectTransform screen;
    /// <summary>
    /// Local X positions for the drag ray and the hand, indexed by how many letters are already on
    /// the grid, one per letter of the five-letter word.
    /// </summary>
    private float[] rayPositions = { -353f, -201f, -55f, 101f, 247f };
    private float[] handPositions = { -292f, -152f, -12f, 128f, 268f };

    private const string DESC_DRAG_TILES = "Drag and drop letter to form the word '{WORD}'";
    private const string DESC_PLAY_WORD = "Tap on play to submit the word";
    private const string TYPE_PLAY_WORD = "play_word";
    private const string TYPE_DRAG_TILES = "drag_tiles";


    private RectTransform _canvas;
    private string _type = "";
    public static Action OnTileDrag;
    /// <summary>
    /// OnTileDrag is static, so raising it hides the hand on every popup instance subscribed at
    /// that time.
    /// </summary>
    public static void RaiseOnTileDrag()
    {
        OnTileDrag?.Invoke();
    }

    private void Awake()
    {
        WSGameboardScreen.OnSuccessfullTilePlacement += SetHandPosition;
        OnTileDrag += HideHandAnimation;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        _type = parameters[0] as string;
        SetFtuePopup();
        Invoke(nameof(SetHandPosition), 1f);
        SetScreenSize();
        return base.Initialize(parameters);
    }

    private void SetDragRayScale()
    {
        var dragRayRect = dragPath.GetComponent<RectTransform>();
        // Scale is screen height over 1920, capped to 1.25 at 2 or more. At exactly 1 nothing
        // changes; otherwise the ray height is multiplied by 1.5 × scale, so a height of 2400
        // gives 1.25 and a 1.875× taller ray.
        float scale = screen.sizeDelta.y / 1920f;
        if (scale >= 2f)
        {
            scale = 1.25f;
        }
        if (scale == 1f) return;
        var newScale = 1.5f * scale;
        dragRayRect.sizeDelta = new Vector2(dragRayRect.sizeDelta.x, dragRayRect.sizeDelta.y * newScale);
    }

    protected void SetScreenSize()
    {
        _canvas = ScreenManager.instance.PopupUnstrechedCanvas.GetComponent<RectTransform>();
        StartCoroutine(AdjustScreenSize());
    }

    private IEnumerator AdjustScreenSize()
    {
        // Waiting for the end of the frame lets the canvas rect report its laid-out height before
        // it is copied.
        yield return new WaitForEndOfFrame();
        screen.sizeDelta = new Vector2(screen.sizeDelta.x, _canvas.rect.height);
        SetDragRayScale();
    }

    private void SetFtuePopup()
    {
        switch (_type)
        {
            case TYPE_DRAG_TILES:
                ftueText.text = DESC_DRAG_TILES.Replace("{WORD}", "BRAVE");
                maskForRack.SetActive(true);
                maskForPlay.SetActive(false);
                Track.TrackCounter("dialog", "", "", "word_strike_ftue1", "view", "", "", "", "");
                break;
            case TYPE_PLAY_WORD:
                ftueText.text = DESC_PLAY_WORD;
                maskForRack.SetActive(false);
                maskForPlay.SetActive(true);
                Track.TrackCounter("dialog", "", "", "word_strike_ftue2", "view", "", "", "", "");
                break;
        }
    }

    private void SetHandPosition()
    {
        HideHandAnimation();
        if (_type == TYPE_PLAY_WORD)
        {
            handOnPlay.DOFade(1, 0.5f).OnComplete(() =>
            {
                handOnPlay.GetComponent<DOTweenAnimation>().DOPlay();
            });
            return;
        }

        var wordFromGrid = WSGameboardScreen.wordOnGrid;
        // Once the grid holds five or more letters nothing is shown, which also keeps the index
        // inside both arrays.
        if (wordFromGrid.Length >= "BRAVE".Length) return;
        // The zero-length move completes at once. The ray is then shown and filled over 0.5 s
        // while the hand fades in and starts its DOTweenAnimation.
        dragPath.transform.DOLocalMoveX(rayPositions[wordFromGrid.Length], 0f).OnComplete(() =>
        {
            dragPath.gameObject.SetActive(true);
            dragPath.DOFillAmount(1f, 0.5f);
            hand.DOFade(1, 0.5f).OnComplete(() =>
            {
                hand.GetComponent<DOTweenAnimation>().DOPlay();
            });
        });
        hand.transform.DOLocalMoveX(handPositions[wordFromGrid.Length], 0f);
    }

    private void HideHandAnimation()
    {
        hand.alpha = 0;
        hand.GetComponent<DOTweenAnimation>().DOPause();

        handOnPlay.alpha = 0;
        handOnPlay.GetComponent<DOTweenAnimation>().DOPause();

        dragPath.gameObject.SetActive(false);
        // Fill is reset to 0 so the next reveal grows the ray from empty.
        dragPath.DOFillAmount(0, 0);
    }

    private void OnDestroy()
    {
        WSGameboardScreen.OnSuccessfullTilePlacement -= SetHandPosition;
        OnTileDrag -= HideHandAnimation;
    }

    // Empty override keeps the back button from closing the tutorial.
    public override void HardwareBackButtonPressed()
    {
    }
}
