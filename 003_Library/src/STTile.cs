/*
 * Drives a draggable letter tile that moves between its home rack slot (STTileSlot) and board grid
 * slots (STGridSlot). Init snaps it onto its rack slot. After that, clicks and drops call
 * GoToRackSlot or GoToGridSlot, whose completion handlers reparent the tile, stretch its
 * RectTransform over the slot, update both slots' occupancy and raise SpellTestGameScreen's
 * placement event. stTileSlot keeps the home rack slot across moves, while gridSlot is non-null
 * only while the tile sits on the board. The drag-start scale tween is tracked so either landing
 * can stop it.
 */
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.EventSystems;

public class STTile : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    #region PRIVATE_DELEGATES

    private const    string  TAG_UI_TILE      = "BoardTile";
    private const    string  TAG_TILE_DRAG_AREA = "TileDragArea";
    private const    string  TAG_BOARD_SLOT   = "BoardSlot";
    private const    float   RACK_TO_RACK_SCALE_TIME = 0.15f;
    private const    float   TILE_SCALE_ONCLICK_INCREASE_TIME = 0.15f;
    private const    float   TILE_SCALE_INCREASE_TIME   = 0.3f;
    private readonly Vector3 TILE_NORMAL_SIZE = Vector3.one;
    /// <summary>
    /// Enlarged scale used while dragging and for the click pulse; z stays 1.
    /// </summary>
    private readonly Vector3 TILE_DRAG_SIZE   = new Vector3(1.5f, 1.5f, 1f);

    /// <summary>
    /// Guards the GetComponent lookup so repeated Init calls reuse the cached RectTransform.
    /// </summary>
    private bool _rectTransformInitialized = false;
    
    #endregion PRIVATE_DELEGATES
    
    #region UNITY_INSPECTOR_FIELDS
    
    [SerializeField] private WELRERENText letter;
    [SerializeField] public CanvasGroup _canvasGroup;

    #endregion
    
    #region PRIVATE_MEMBERS
    
    private STTileSlot    stTileSlot;
    private STGridSlot    gridSlot;
    /// <summary>
    /// Container the tile is moved into during a drag. It is only replaced when Init receives a
    /// non-null parent.
    /// </summary>
    private Transform     parent;
    private string        tileLetter;
    /// <summary>
    /// Set at drag start and cleared by the tween's OnKill; both landing handlers check it to stop
    /// a running enlargement.
    /// </summary>
    private bool          scaleIncreaseInProgress = false;
    private Tween         tileScaleTween;
    protected RectTransform  _rectTransform;
    
    #endregion

    #region PUBLIC_PROPERTIES

    public string TileLetter
    {
        get => tileLetter;
    }

    public STGridSlot StGridSlot
    {
        get => gridSlot;
    }

    #endregion PUBLIC_PROPERTIES

    #region PUBLIC_METHODS
    public void Init(STTileSlot tileSlot = null, string character = "", Transform parent = null)
    {
        tileLetter = character;
        if (parent != null)
        {
            this.parent = parent;
        }

        if (!_rectTransformInitialized)
        {
            _rectTransformInitialized = true;
            _rectTransform = GetComponent<RectTransform>();
        }

        letter.text = tileLetter;
        // With a non-null slot this snaps the tile in place and runs the rack completion handler.
        // With null nothing moves, and the following SetUISlot also skips.
        GoToRackSlot(tileSlot, false);
        SetUISlot(tileSlot);
        // Cleared afterwards so a freshly initialised tile never counts as being on the board.
        gridSlot = null;
        gameObject.SetActive(true);
    }
    
    public void GoToRackSlot(STTileSlot tileSlot, bool animate = true)
    {
        if (tileSlot != null)
        {   
            // The animated path defers all slot bookkeeping to the tween's completion, so slot
            // state stays unchanged during the 0.2 s move.
            if(animate)
                transform.DOMove(tileSlot.transform.position, 0.2f, false).OnComplete(() =>
                {
                    OnGoToUISlotComplete(tileSlot);
                });
            else
            {
                transform.position = tileSlot.transform.position;
                OnGoToUISlotComplete(tileSlot);
            }
        }
    }
    
    private void OnGoToUISlotComplete(STTileSlot tileSlot)
    {
        // Parenting with worldPositionStays false, followed by the two resets, makes the tile fill
        // its slot wherever the move started.
        transform.SetParent(tileSlot.transform, false);
        ResetPosition();
        ResetRectTransform();
        transform.localScale = TILE_NORMAL_SIZE;
        SetUISlot(tileSlot);
        // Leaving the board frees the grid slot the tile occupied, before the reference is
        // dropped.
        if (gridSlot != null)
        {
            gridSlot.ResetTileRackSlot();
            gridSlot.ShowSlot(false);
        }
        gridSlot = null;
        // stTileSlot was just set from the same slot by SetUISlot, so the rack slot records this
        // tile as its occupant.
        stTileSlot.SetUITile(this);
        SpellTestGameScreen.RaiseOnSuccessfullyTilePlacement();
        
        // A still-running drag enlargement is killed and the scale snapped to normal at once.
        if (scaleIncreaseInProgress)
        {
            tileScaleTween.Kill();
            transform.DOScale(TILE_NORMAL_SIZE, 0);
            scaleIncreaseInProgress = false;
        }
    }

    private void ResetRectTransform()
    {
        // Zero offsets with anchors 0..1 make the tile exactly cover its parent slot's rect.
        _rectTransform.offsetMax = (Vector2)Constants.VECTOR3_ZERO;
        _rectTransform.offsetMin = (Vector2)Constants.VECTOR3_ZERO;
        _rectTransform.anchorMin = (Vector2)Constants.VECTOR3_ZERO;
        _rectTransform.anchorMax = (Vector2)Constants.VECTOR3_ONE;
    }

    private void SetUISlot(STTileSlot uiTileSlot)
    {
        if (uiTileSlot != null)
        {
            stTileSlot = uiTileSlot;
            // Marks the rack slot occupied; OnGoToGridSlotComplete marks it empty again when the
            // tile moves to the board.
            stTileSlot.SetTileEmptyState(false);
        }
    }

    private void ResetPosition()
    {
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Recall(bool animate = true)
    {
        GoToRackSlot(stTileSlot, animate);
    }

    /// <summary>
    /// With no target slot the tile animates back to its rack slot, so a click that finds no free
    /// board slot sends it home.
    /// </summary>
    public void GoToGridSlot(STGridSlot targetRackSlot = null)
    {
        STGridSlot gridSlot = targetRackSlot;
        if (gridSlot != null)
        {
            // The move onto a grid slot is instant; only the return to normal scale is tweened.
            transform.position = gridSlot.transform.position;
            OnGoToGridSlotComplete(gridSlot);
        }
        else
        {
            GoToRackSlot(stTileSlot, true);
        }
    }

    private void OnGoToGridSlotComplete(STGridSlot slot)
    {
        transform.SetParent(slot.gameObject.transform, false);
        ResetPosition();
        ResetRectTransform();
        // The new slot is filled before the previous one is released. The gridSlot != slot check
        // keeps a drop onto the same slot from clearing the slot just filled.
        slot.SetUITile(this);
        if (gridSlot != null && gridSlot != slot)
        {
            gridSlot.ResetTileRackSlot();
            gridSlot.ShowSlot(false);
        }
        gridSlot = slot;
        // The rack slot stays referenced in stTileSlot but is flagged empty while the tile is on
        // the board.
        stTileSlot.SetTileEmptyState(true);

        if (scaleIncreaseInProgress)
        {
            tileScaleTween.Kill();
            scaleIncreaseInProgress = false;
        }
        // The placement event fires only after the 0.15 s linear shrink ends, whereas the rack
        // path raises it immediately.
        transform.DOScale(TILE_NORMAL_SIZE, RACK_TO_RACK_SCALE_TIME).SetEase(Ease.Linear).OnComplete(() =>
        {
            SpellTestGameScreen.RaiseOnSuccessfullyTilePlacement();
        });;
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // With more than one touch the drag start is skipped, though OnDrag and OnEndDrag are not
        // blocked here.
        if (Input.touchCount > 1)
        {
            Debug.LogError("More than 1 touch detected.. Will not do anything..");
        }
        else
        {           
            SoundController.data.playTilePick();
            
            // Lifts the tile out of its slot into the drag container; ResetPosition zeroes it
            // until OnDrag moves it.
            transform.SetParent(parent);
            ResetPosition();
            scaleIncreaseInProgress = true;
            // OnKill resets the flag when this tween is killed, so the landing handlers only act
            // on a live enlargement.
            tileScaleTween = transform.DOScale(TILE_DRAG_SIZE, TILE_SCALE_INCREASE_TIME).OnKill(() =>
            {   
                scaleIncreaseInProgress = false;   
            });
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector3 mousePosition = eventData.position;
        mousePosition.z = 0;
        // The pointer's screen position becomes the world position with y capped; a pointer at y
        // 900 with a cap of 700 places the tile at 700.
        if (mousePosition.y > SpellTestGameScreen.maxUiTileDragThreshold)
            mousePosition.y = SpellTestGameScreen.maxUiTileDragThreshold;

        gameObject.transform.position = mousePosition;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        SoundController.data.playTileDrop();
        // The event system returns hits front to back, and the first tagged hit decides the drop.
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);
        foreach (RaycastResult raycastResult in raycastResults)
        {
            // The dragged tile itself lies under the pointer and is skipped.
            if (raycastResult.gameObject == gameObject) continue;
            
            // Dropping on another tile or the drag area returns this tile to its rack slot,
            // animated.
            if (raycastResult.gameObject.CompareTag(TAG_UI_TILE) || raycastResult.gameObject.CompareTag(TAG_TILE_DRAG_AREA))
            {
                GoToRackSlot(stTileSlot);
                break;
            }
            
            if (raycastResult.gameObject.CompareTag(TAG_BOARD_SLOT))
            {
                // If the slot object has no STGridSlot, GoToGridSlot gets null and sends the tile
                // home.
                STGridSlot gridSlot = raycastResult.gameObject.GetComponent<STGridSlot>();
                GoToGridSlot(gridSlot);
                break;
            }
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            
        }
        else
        {           
            SoundController.data.playTilePick();
            
            // A click that ends a drag is ignored, so a drop is not also treated as a toggle.
            if (!eventData.dragging)
            {
                // A 0.15 s grow then 0.15 s shrink pulse plays alongside the move.
                transform.DOScale(TILE_DRAG_SIZE, TILE_SCALE_ONCLICK_INCREASE_TIME).OnComplete(() =>
                {
                    transform.DOScale(TILE_NORMAL_SIZE, TILE_SCALE_ONCLICK_INCREASE_TIME);
                });
                // Clicking toggles location: a rack tile goes to an empty board slot supplied by
                // the screen, and a board tile returns to its rack slot.
                if (gridSlot == null)
                {
                    GoToGridSlot(GetTargetRackSlot());
                }
                else
                {
                    GoToRackSlot(stTileSlot);
                }
            }
        }
    }

    private STGridSlot GetTargetRackSlot()
    {
        // Asks the spell test screen on top for an empty board slot; a null result makes
        // GoToGridSlot send the tile back to its rack.
        var test = PSScreenManager.GetTopMostTweenedScreen() as SpellTestGameScreen;
        return test.GetEmptyTileRackSlot();
    }

    #endregion PUBLIC_METHODS
}
