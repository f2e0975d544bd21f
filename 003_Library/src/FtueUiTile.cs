/*
 * Drives one letter tile in a first-time tutorial step. Setup fills in the letter and its score,
 * GoToSlotAnimation flies the tile into its rack slot, and SetupDragInstructions shows a hand
 * hint, a filling ray and a looping bob. While the tile is draggable, a press makes Update follow
 * the pointer. On release, if the pointer is over a layer-9 collider, the tile spawns a board tile
 * in the slot given by SetBoardSlot, hides itself and raises a game-action event; otherwise it
 * snaps back to the rack and the hints restart. The shared sequence field holds the bob loop and
 * is killed on touch, drop and reset.
 */
using UnityEngine;
using DG.Tweening;
using WELREREN;

public class FtueUiTile : MonoBehaviour
{
    [SerializeField] private GameObject boardTile;
    [SerializeField] private GameObject uiSlot;
    [SerializeField] private WELRERENText letter;
    [SerializeField] private WELRERENText score;
    [SerializeField] private WELRERENImage dragRay;
    [SerializeField] private GameObject hand;
    [SerializeField] private bool isDragging = false;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private RectTransform animationSlot;
    /// <summary>
    /// Stays null until a release lands over a layer-9 collider, and nothing here clears it
    /// afterwards.
    /// </summary>
    private GameObject _boardSlot;
    private Vector3 tileRackScale;
    private bool draggable = false;
    private Sequence sequence;
    private string letterString;
    private bool scaledDragRay = false;
    private const float GENERIC_SHORT_DURATION = 0.25f;
    private const float GENERIC_DURATION = 0.5f;
    private const float SCALE_DURATION = 0.15f;
    private GameObject slot;

    public string LetterString => letterString;

    public bool Draggable
    {
        get => draggable;
        set => draggable = value;
    }

    public CanvasGroup CanvasGroup
    {
        get => _canvasGroup;
        set => _canvasGroup = value;
    }

    private void OnEnable()
    {
        // The scale at enable time is captured so GoToRackArea can undo the 1.8x drag enlargement.
        tileRackScale = gameObject.GetComponent<RectTransform>().localScale;
    }

    private void OnMouseDown()
    {
        if (draggable)
        {
            isDragging = true;
            // Moving to the last sibling draws the dragged tile above its siblings.
            transform.SetAsLastSibling();
            gameObject.transform.DOScale(new Vector3(1.8f, 1.8f, 1.0f), 0.1f);
            hand.SetActive(false);
            if (dragRay != null)
            {
                dragRay.gameObject.SetActive(false);
            }
            // Stops the bob loop so it no longer moves the tile while the pointer drives it.
            sequence.Kill(false);
            Track.TrackCounter("d0_ftue", "step_2", "touched", LetterString);
        }
    }

    private void Update()
    {
        if (isDragging)
        {
            var mousePos = CameraScale.instance._camera.ScreenToWorldPoint(Input.mousePosition);
            // Zeroing z keeps the tile on the 2D plane instead of at the camera's depth.
            mousePos.z = 0;
            transform.position = mousePos;
            if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp();
            }
        }
    }

    private void OnMouseUp()
    {
        if (!draggable) return;

        isDragging = false;
        // The hit test must run before the branch because it is what may set _boardSlot.
        CheckAndSetPlantPosition();
        if (_boardSlot != null)
        {
            gameObject.transform.position = _boardSlot.transform.position;
            gameObject.transform.DOScale(new Vector3(0.95f, 0.95f, 1.0f), GENERIC_SHORT_DURATION);
            sequence.Kill(false);
            HideUiTileAndShowBoardTile();
        }
        else
        {
            GoToRackArea();
        }
    }

    public void GoToSlotAnimation(Sequence sequence, int i)
    {
        var finalPos = uiSlot.GetComponent<RectTransform>().position;
        transform.position = animationSlot.position;
        // Tweens are staggered by index, so tile 3 starts 0.15 s into the shared sequence, and
        // each tile stays hidden until its tween begins.
        sequence.Insert(i * 0.05f, transform.DOMove(finalPos, GENERIC_SHORT_DURATION)
                .OnStart(() => gameObject.SetActive(true))
                .SetEase(Ease.OutBack));
    }

    public void CheckAndSetPlantPosition()
    {
        var mousePos = CameraScale.instance._camera.ScreenToWorldPoint(Input.mousePosition);
        // A zero direction makes this a point test at the pointer, and the mask 1 << 9 limits it
        // to layer 9. The collider that is hit is not used; the target is whatever SetBoardSlot
        // stored, so a null stored slot still sends the tile back to the rack.
        RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero, Mathf.Infinity, 1 << 9);
        if (hit.collider != null)
        {
            _boardSlot = slot;
        }
    }

    private void HideUiTileAndShowBoardTile()
    {
        var boardLetterTile = Instantiate(boardTile, _boardSlot.transform);
        boardLetterTile.GetComponent<LetterTileDisplayTile>().Init(letterString);
        gameObject.SetActive(false);
        boardLetterTile.transform.localScale = new Vector3(1.06f, 1.06f, 1.0f);
        boardLetterTile.SetActive(true);
        Track.TrackCounter("d0_ftue", "step_2", "drag", LetterString);
        MoveToNextLetterAction();
    }

    private void MoveToNextLetterAction()
    {
        // Raising OnButtonPressed is the signal that this tutorial action is complete.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
    }

    private void GoToRackArea()
    {
        var finalPos = uiSlot.GetComponent<RectTransform>().position;
        GetComponent<RectTransform>().position = finalPos;
        GetComponent<RectTransform>().localScale = tileRackScale;
        SetupDragInstructions();
    }

    public void SetupDragInstructions()
    {
        // The hand starts at y -347 and slides up to -120 over 0.25 s.
        hand.GetComponent<RectTransform>().anchoredPosition = new Vector3(49, -347f, 0.0f);
        hand.SetActive(true);
        hand.GetComponent<RectTransform>().DOAnchorPos(new Vector3(49, -120f, 0.0f), GENERIC_SHORT_DURATION).SetDelay(0.0f);

        if (dragRay != null)
        {
            dragRay.fillAmount = 0;
            RectTransform rect = dragRay.GetComponent<RectTransform>();
            // Both operands are ints, so the ratio is truncated: 2340/1080 gives 2, which is then
            // replaced by 1.25, while 1920/1080 gives 1.
            float aspectRatio = Screen.height / Screen.width;
            if (aspectRatio >= 2.0f)
            {
                aspectRatio = 1.25f;
            }
            // The stretch is applied only once, so repeated returns to the rack do not compound
            // it.
            if (!scaledDragRay)
            {
                rect.localScale = new Vector3(rect.localScale.x, rect.localScale.y * aspectRatio);
                scaledDragRay = true;
            }

            dragRay.gameObject.SetActive(true);
            // The ray fills from 0 to 1 over 0.5 s after the same 0.25 s delay as the tile lift.
            dragRay.DOFillAmount(1f, GENERIC_DURATION).SetDelay(GENERIC_SHORT_DURATION);
        }

        transform.DOScale(new Vector3(1.05f, 1.05f, 1.0f), SCALE_DURATION).SetDelay(GENERIC_SHORT_DURATION);
        RectTransform tileRect = gameObject.GetComponent<RectTransform>();
        tileRect.DOAnchorPos(new Vector2(tileRect.anchoredPosition.x, 20.0f), SCALE_DURATION).SetDelay(GENERIC_SHORT_DURATION);
        TileMovementAnimation();
    }

    private void TileMovementAnimation()
    {
        sequence = DOTween.Sequence();
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        sequence.Append(rect.DOAnchorPosY(80.0f, 0.35f));
        sequence.Append(rect.DOAnchorPosY(20.0f, 0.35f));
        // Loops forever after a 0.5 s delay, bobbing y from 20 to 80 and back every 0.7 s.
        sequence.SetLoops(-1).SetDelay(0.5f);
    }

    public void SetBoardSlot(GameObject slot)
    {
        this.slot = slot;
    }

    public void ResetTile()
    {
        if (hand != null)
        {
            hand.SetActive(false);
        }
        if (dragRay != null)
        {
            dragRay.gameObject.SetActive(false);
        }
        sequence.Kill(false);
        draggable = false;
        // Restores the resting scale and full opacity and leaves the tile not draggable until
        // Draggable is set again.
        transform.localScale = new Vector3(0.95f, 0.95f, 1.0f);
        _canvasGroup.alpha = 1;
    }

    public void Setup(string letter)
    {
        letterString = letter;
        this.letter.text = letter;
        // Subtracting 65 maps 'A' to 0 through 'Z' to 25. Any other first character, lowercase
        // included, uses entry 26, and an empty string throws here.
        int index = letter[0] - 65;
        if (index >= 0 && index < 26)
        {
            this.score.text = Constants.LETTER_SCORE[index].ToString();
        }
        else
        {
            this.score.text = Constants.LETTER_SCORE[26].ToString();
        }
    }
}
