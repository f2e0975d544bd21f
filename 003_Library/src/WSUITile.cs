/*
 * Drives one letter tile that sits either in its own UI slot or in a tile rack slot, and moves it
 * between them by drag, tap or recall. Init sets the letter, score and UI slot. The drag handlers
 * lift the tile under a top-level parent and scale it up, and on drop a UI raycast decides whether
 * it returns to its UI slot or settles in a rack slot. GoToUISlot and GoToRackSlot both reparent
 * the tile, make it fill the new slot, update the slot state on both sides and stop any running
 * drag scale tween. The other methods build shine, fade, scale and shake tweens, mostly inserted
 * into a DOTween Sequence the caller supplies.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = System.Object;

public class WSUITile : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Tags checked against raycast hits in OnEndDrag. A tile or drag area hit sends the tile back
    /// to its UI slot, and a rack slot hit receives the tile.
    /// </summary>
    private const string TAG_UI_TILE = "WSUiTile";
    private const string TAG_TILE_RACK_AREA = "TileRackArea";
    private const string TAG_TILE_DRAG_AREA = "TileDragArea";
    private const string TAG_RACK_SLOT = "WSRackSlot";

    private readonly Vector3 TILE_NORMAL_SIZE = Vector3.one;
    /// <summary>
    /// Scale used while dragging and for the tap pulse in OnPointerClick.
    /// </summary>
    private readonly Vector3 TILE_DRAG_SIZE = new Vector3(1.5f, 1.5f, 1f);
    /// <summary>
    /// The load animation starts at this double size and shrinks to TILE_SIZE_SLOT.
    /// </summary>
    private readonly Vector3 TILE_LOAD_ANIM_START_SIZE = new Vector3(2f, 2f, 1f);
    private readonly Vector3 TILE_SIZE_SLOT = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// Durations and delays below are in seconds.
    /// </summary>
    private const float RACK_TO_RACK_SCALE_TIME = 0.15f;
    private const float TILE_SCALE_ONCLICK_INCREASE_TIME = 0.15f;
    private const float TILE_SCALE_INCREASE_TIME = 0.3f;
    public const float TILE_FLY_IN_TIME = 0.2f;
    public const float TILE_FLY_IN_DELAY_FIRST_HALF = 0.1f;
    public const float TILE_FLY_IN_DELAY_SECOND_HALF = 0.05f;
    public const float TILE_SHAKE_AFTER_FLY_IN_DURATION = 0.7f;
    public const float TILE_SHAKE_AFTER_FLY_IN_ROT = 14f;
    private const float SHINE_FADE_TIME = 0.5f;
    private const float TILES_FLY_IN_HIDE_WITH_FADE_TIME = 0.2f;
    private const float TILES_FLY_IN_HIDE_WITH_FADE_DELAY = 0f;
    private const float TILES_HIDE_WITH_FADE_TIME = 0.5f;
    private const float TILES_HIDE_WITH_FADE_DELAY = 0.3f;
    public const float TILE_BURN_PARTICLE_RUNTIME = 1.4f;

    [SerializeField] private WELRERENText letter;
    [SerializeField] private WELRERENText score;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private GameObject shine;
    [SerializeField] private WELRERENImage circularFocus;
    [SerializeField] private GameObject tileParticle;
    [SerializeField] private GameObject tileDragAreaParticle;

    [SerializeField] private WSUISlot _wsUiSlot;
    [SerializeField] private WSTileRackSlot _tileRackSlot;

    private string _ch;
    private string _scoreValue;

    [SerializeField] private Transform parent;

    /// <summary>
    /// scaleIncreaseInProgress is true while the drag scale-up tween runs, so arriving in a slot
    /// knows to kill it.
    /// </summary>
    private bool _rectTransformInitialized = false, scaleIncreaseInProgress = false, draggable = true;

    public bool needSwap = false;
    private Tween tileScaleTween;
    protected RectTransform _rectTransform;
    protected bool tileDragInProgress = false;
    /// <summary>
    /// Static, so every tile shares the camera cached by the first Init.
    /// </summary>
    private static Camera _camera;

    public string Ch => _ch;

    public WSTileRackSlot WSTileRackSlot => _tileRackSlot;

    public WSUISlot UiSlot => _wsUiSlot;

    public WELRERENImage CircularFocus
    {
        get { return circularFocus; }
    }

    public GameObject TilePartile => tileParticle;
    public GameObject TileDragAreaParticle => tileDragAreaParticle;

    /// <summary>
    /// Can run again on a tile that is already in use, as AllocateNewLetter does. The defaults give
    /// a random letter, a score of -1, and no slot move.
    /// </summary>
    public void Init(WSUISlot slot = null, string character = "", Transform parent = null, int letterScore = -1,
        bool animate = false, bool ghostTile = false)
    {
        // Set character
        if (string.IsNullOrEmpty(character))
        {
            // Offsets from 'a' by the random value; for example, 2 gives "c".
            _ch = ((char) ('a' + PSUtil.getRandomIntInRange(0, 26))).ToString();
        }
        else
        {
            _ch = character;
        }

        if (parent != null)
        {
            this.parent = parent;
        }

        // The RectTransform is fetched only on the first Init and reused on later calls.
        if (!_rectTransformInitialized)
        {
            _rectTransformInitialized = true;
            _rectTransform = GetComponent<RectTransform>();
        }

        letter.text = _ch;
        _scoreValue = letterScore.ToString();
        score.text = letterScore.ToString();

        // Put into the UI slot
        GoToUISlot(slot, animate);
        // When animate is true the move finishes later. Calling this now sets _wsUiSlot and marks
        // it occupied straight away.
        SetUISlot(slot);
        // A fresh Init always starts outside the rack. Moving to the UI slot resets and clears the
        // rack slot; without a slot the reference is dropped without resetting that slot.
        if (slot == null)
        {
            _tileRackSlot = null;
        }

        // Ghost tiles can't be dragged or tapped and keep their current alpha. FadeInForFlyAnim
        // brings them only to half opacity.
        draggable = !ghostTile;
        if (draggable)
        {
            _canvasGroup.alpha = 1f;
        }

        // Zero scale keeps the focus ring hidden until other code enlarges it.
        circularFocus.transform.localScale = Vector3.zero;

        gameObject.SetActive(true);

        if (_camera == null)
        {
            _camera = Camera.main;
        }
    }

    /// <summary>
    /// A null slot does nothing. An animated move tweens the world position over 0.2s and does the
    /// bookkeeping only when it ends.
    /// </summary>
    public void GoToUISlot(WSUISlot slot, bool animate = true)
    {
        if (slot != null)
        {
            if (animate)
            {
                transform.DOMove(slot.transform.position, 0.2f).OnComplete(() =>
                {
                    OnGoToUISlotComplete(slot);
                });
            }
            else
            {
                transform.position = slot.transform.position;
                OnGoToUISlotComplete(slot);
            }
        }
    }

    private void OnGoToUISlotComplete(WSUISlot slot)
    {
        // Passing false keeps local values, so the ResetPosition and ResetRectTransform that
        // follow centre the tile inside the slot.
        transform.SetParent(slot.transform, false);
        ResetPosition();
        ResetRectTransform();
        transform.localScale = TILE_NORMAL_SIZE;

        SetUISlot(slot);
        // Leaving the rack: the old rack slot is reset and hidden before the reference is dropped.
        if (_tileRackSlot != null)
        {
            _tileRackSlot.ResetTileRackSlot();
            _tileRackSlot.ShowSlot(false);
        }

        _tileRackSlot = null;

        _wsUiSlot.SetUITile(this);
        // After the tile returns, the rack's current empty slot is hidden as well.
        DisableEmptyRackSlot();
        WSGameboardScreen.RaiseOnSuccessfullyTilePlacement();
        if (scaleIncreaseInProgress)
        {
            tileScaleTween.Kill();
            // A zero-duration DOScale snaps straight to normal size, undoing the partial drag
            // scale-up.
            transform.DOScale(TILE_NORMAL_SIZE, 0f);
            scaleIncreaseInProgress = false;
        }
    }

    private void ResetRectTransform()
    {
        // Anchors spanning 0 to 1 with zero offsets stretch the tile to fill its parent slot
        // exactly.
        _rectTransform.offsetMax = Constants.VECTOR3_ZERO;
        _rectTransform.offsetMin = Constants.VECTOR3_ZERO;
        _rectTransform.anchorMin = Constants.VECTOR3_ZERO;
        _rectTransform.anchorMax = Constants.VECTOR3_ONE;
    }

    private void SetUISlot(WSUISlot uiSlot)
    {
        if (uiSlot != null)
        {
            _wsUiSlot = uiSlot;
            _wsUiSlot.SetTileEmptyState(false);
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
        GoToUISlot(_wsUiSlot, animate);
    }

    private void DisableEmptyRackSlot()
    {
        if (WSTileRack.instance != null)
        {
            WSTileRackSlot emptyRackSlot = WSTileRack.instance.GetEmptySlot();
            if (emptyRackSlot != null)
            {
                emptyRackSlot.ShowSlot(false);
            }
        }
    }

    /// <summary>
    /// While the Ftue is visible, only the rack's first empty slot is accepted, and any other
    /// target sends the tile back to its UI slot. A null target also sends it back. The move to the
    /// rack is instant, not tweened.
    /// </summary>
    public void GoToRackSlot(WSTileRackSlot targetRackSlot = null)
    {
        WSTileRackSlot rackSlot = targetRackSlot;
        if (WSGameboardScreen.IsFtueVisible())
        {
            var firstEmptySlot = WSTileRack.instance.GetEmptySlot();
            if (rackSlot != firstEmptySlot)
            {
                GoToUISlot(_wsUiSlot);
                return;
            }
        }

        if (rackSlot != null)
        {
            transform.position = rackSlot.transform.position;
            OnGoToRackSlotComplete(rackSlot);
        }
        else
        {
            GoToUISlot(_wsUiSlot);
        }
    }

    private void OnGoToRackSlotComplete(WSTileRackSlot tileRackSlot)
    {
        transform.SetParent(tileRackSlot.gameObject.transform, false);
        ResetPosition();
        ResetRectTransform();

        // The new slot gets the tile before the old one is released. The old slot is reset only
        // when it differs, so dropping a tile onto its own rack slot keeps that slot filled.
        tileRackSlot.SetUITile(this);

        if (_tileRackSlot != null && _tileRackSlot != tileRackSlot)
        {
            _tileRackSlot.ResetTileRackSlot();
            _tileRackSlot.ShowSlot(false);
        }

        _tileRackSlot = tileRackSlot;
        // The UI slot is marked empty but stays stored in _wsUiSlot, which is where Recall and a
        // tap send the tile back.
        _wsUiSlot.SetTileEmptyState(true);

        if (scaleIncreaseInProgress)
        {
            tileScaleTween.Kill();
            scaleIncreaseInProgress = false;
        }

        // The placement event fires only after the 0.15s scale back to normal, unlike the UI slot
        // path, which raises it at once.
        transform.DOScale(TILE_NORMAL_SIZE, RACK_TO_RACK_SCALE_TIME)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                WSGameboardScreen.RaiseOnSuccessfullyTilePlacement();
            });
    }

    public void ShowAndFadeShine(Sequence sequence, float delay)
    {
        WELRERENImage shineImage = shine.GetComponent<WELRERENImage>();

        // Both OnKill and OnComplete snap the shine back to full alpha and hide it, so it is reset
        // for reuse whether the sequence finishes or is killed.
        sequence.Insert(delay, shineImage
            .DOFade(0, SHINE_FADE_TIME)
            .OnStart(() => { shine.SetActive(true); })
            .OnKill(() =>
            {
                shineImage.DOFade(1, 0);
                shine.SetActive(false);
            })
            .OnComplete(() =>
            {
                shineImage.DOFade(1, 0);
                shine.SetActive(false);
            }));
    }

    /// <summary>
    /// With a sequence, the tile stays active: the shine shrinks after the delay, the fade is
    /// inserted at 0.2s, and at 1.4s alpha snaps back to 1 and the drag-area particle turns off.
    /// Without one, chained tweens run on their own and end with the tile deactivated and alpha
    /// restored. For example, in the non-fly-in case the shrink runs from 0.3s to 0.5s and the fade
    /// ends at 1.0s.
    /// </summary>
    public void HideWithFade(Sequence sequence = null, bool forFlyInAnimation = false)
    {
        var delay = forFlyInAnimation ? TILES_FLY_IN_HIDE_WITH_FADE_DELAY : TILES_HIDE_WITH_FADE_DELAY;
        var fadeTime = forFlyInAnimation ? TILES_FLY_IN_HIDE_WITH_FADE_TIME : TILES_HIDE_WITH_FADE_TIME;
        shine.SetActive(true);
        tileDragAreaParticle.gameObject.SetActive(true);
        if (sequence != null)
        {
            sequence.Insert(0, shine.transform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.2f).SetDelay(delay));
            sequence.Insert(TILES_FLY_IN_HIDE_WITH_FADE_TIME,
                _canvasGroup.DOFade(0, fadeTime).OnComplete(() => { shine.SetActive(false); }));
            
            // This zero-length fade at TILE_BURN_PARTICLE_RUNTIME makes the tile visible again
            // once the particle has had its running time.
            sequence.Insert(TILE_BURN_PARTICLE_RUNTIME,
                _canvasGroup.DOFade(1, 0).OnComplete(() => { tileDragAreaParticle.gameObject.SetActive(false); }));
        }
        else
        {
            shine.transform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.2f).SetDelay(delay).OnComplete(() =>
            {
                _canvasGroup.DOFade(0, fadeTime).OnKill(() =>
                {
                    shine.SetActive(false);
                    _canvasGroup.alpha = 1;
                    gameObject.SetActive(false);
                }).OnComplete(() =>
                {
                    shine.SetActive(false);
                    _canvasGroup.alpha = 1;
                    gameObject.SetActive(false);
                });
            });
        }
    }

    public void FadeInForFlyAnim(Sequence sequence, float delay)
    {
        // Alpha is zeroed immediately, so the tile stays hidden until the sequence reaches the
        // delay.
        _canvasGroup.alpha = 0;
        sequence.Insert(delay, _canvasGroup.DOFade(draggable ? 1f : .5f, TILE_FLY_IN_TIME));
    }

    // Custom Tile Load Animation
    public void ScaleForTileLoadAnim(Sequence sequence, float delay)
    {
        transform.localScale = TILE_LOAD_ANIM_START_SIZE;
        sequence.Insert(delay, transform.DOScale(TILE_SIZE_SLOT, TILE_FLY_IN_TIME));
    }

    // Custom Tile Shake
    public void Shake()
    {
        // The pivot moves to the top edge before the punch, so the z rotation swings the tile from
        // its top. Afterwards the saved pivot comes back and the local position is zeroed to
        // remove any drift.
        Vector2 savedPivot = _rectTransform.pivot;
        SetPivotForShake(new Vector2(savedPivot.x, 1));
        _rectTransform.DOPunchRotation(new Vector3(0, 0, TILE_SHAKE_AFTER_FLY_IN_ROT), TILE_SHAKE_AFTER_FLY_IN_DURATION, 5,
                TILE_SHAKE_AFTER_FLY_IN_DURATION)
            .SetEase(Ease.InOutCubic)
            .OnComplete(() =>
            {
                SetPivotForShake(savedPivot);
                _rectTransform.localPosition = Vector2.zero;
            });
    }

    /// <summary>
    /// Changes the pivot without moving the tile on screen. The pivot change is scaled by the rect
    /// size and applied as a world offset. Example: with a 100x100 rect, moving the pivot from
    /// (0.5,0.5) to (0.5,1) gives a delta of (0,0.5), scaled to (0,50), so the position shifts 50
    /// local units up to keep the content in place.
    /// </summary>
    public void SetPivotForShake(Vector2 pivot)
    {
        Vector2 pivotDelta = pivot - _rectTransform.pivot;
        pivotDelta.Scale(_rectTransform.rect.size);
        Vector3 worldPosDelta = _rectTransform.position + _rectTransform.TransformVector(pivotDelta);
        _rectTransform.pivot = pivot;
        _rectTransform.position = worldPosDelta;
    }

    /// <summary>
    /// Guards run in this order: multiple touches, ghost tile, word animation, then the Ftue letter
    /// gate, which lets only the next expected letter move.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            Debug.LogError("More than 1 touch detected.. Will not do anything..");
            return;
        }

        if (!draggable) return;

        if (WSGameboardScreen.wordFormedAnimationInProgress)
        {
            return;
        }

        if (WSGameboardScreen.IsFtueVisible() && Ch != WSGameboardScreen.GetNextFtueCharacterToPlay())
        {
            return;
        }

        WSGameboardScreen.RaiseOnHideContextualPopup();
        WSFtuePopup.RaiseOnTileDrag();
        SoundController.data.playTilePick();

        // Set the parent so we can appear on top of other UI elements
        transform.SetParent(parent);

        // The reset clears any rotation left from Shake. OnDrag then sets the actual position.
        ResetPosition();

        scaleIncreaseInProgress = true;
        // DOTween also calls OnKill when a tween completes and auto-kills, so the flag clears
        // whenever the scale-up ends.
        tileScaleTween = transform.DOScale(TILE_DRAG_SIZE, TILE_SCALE_INCREASE_TIME).OnKill(() =>
        {
            scaleIncreaseInProgress = false;
        });

        if (WSGameboardScreen.IsFtueVisible())
        {
            // The Canvas gives the tile its own sorting order while dragging in the Ftue, and
            // OnEndDrag destroys it.
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!draggable) return;

        if (WSGameboardScreen.IsFtueVisible() && Ch != WSGameboardScreen.GetNextFtueCharacterToPlay())
        {
            return;
        }

        if (WSGameboardScreen.wordFormedAnimationInProgress)
        {
            return;
        }

        // The pointer's screen position becomes the world position. Y is capped at the threshold;
        // for example, with a threshold of 800, a pointer at y 950 places the tile at 800.
        Vector3 dragPosition = eventData.position;
        dragPosition.z = 0f;
        if (dragPosition.y > WSGameboardScreen.maxUiTileDragThreshold)
        {
            dragPosition.y = WSGameboardScreen.maxUiTileDragThreshold;
        }

        gameObject.transform.position = dragPosition;
        tileDragInProgress = true;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (!draggable) return;
        SoundController.data.playTileDrop();

        if (WSGameboardScreen.IsFtueVisible() && Ch != WSGameboardScreen.GetNextFtueCharacterToPlay())
        {
            return;
        }

        if (WSGameboardScreen.IsFtueVisible())
        {
            Destroy(GetComponent<Canvas>());
        }

        if (WSGameboardScreen.wordFormedAnimationInProgress)
        {
            return;
        }

        // The first hit, other than the tile itself, whose tag matches decides the move. If no hit
        // matches, neither move runs.
        List<RaycastResult> listRaycastResult = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, listRaycastResult);


        foreach (RaycastResult raycastResult in listRaycastResult)
        {
            if (raycastResult.gameObject == gameObject)
            {
                continue;
            }

            if (raycastResult.gameObject.CompareTag(TAG_UI_TILE) ||
                raycastResult.gameObject.CompareTag(TAG_TILE_DRAG_AREA))
            {
                GoToUISlot(_wsUiSlot);
                break;
            }
            else if (raycastResult.gameObject.CompareTag(TAG_RACK_SLOT))
            {
                WSTileRackSlot tileRackSlot = raycastResult.gameObject.GetComponent<WSTileRackSlot>();
                GoToRackSlot(tileRackSlot);
                break;
            }
        }

        tileDragInProgress = false;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (Input.touchCount > 1) return; // no handling for multiple touches as of now
        if (!draggable) return;


        if (WSGameboardScreen.IsFtueVisible() && Ch != WSGameboardScreen.GetNextFtueCharacterToPlay())
        {
            return;
        }

        if (WSGameboardScreen.wordFormedAnimationInProgress)
        {
            return;
        }

        WSGameboardScreen.RaiseOnHideContextualPopup();
        SoundController.data.playTilePick();
        // Skips clicks that arrive as part of a drag. A tap toggles the tile between its UI slot
        // and the rack's empty slot.
        if (!eventData.dragging)
        {
            transform.DOScale(TILE_DRAG_SIZE, TILE_SCALE_ONCLICK_INCREASE_TIME).OnComplete(() =>
            {
                transform.DOScale(TILE_NORMAL_SIZE, TILE_SCALE_ONCLICK_INCREASE_TIME);
            });
            if (_tileRackSlot == null)
            {
                GoToRackSlot(GetTargetRackSlot());
            }
            else
            {
                GoToUISlot(_wsUiSlot);
            }
        }
    }

    private WSTileRackSlot GetTargetRackSlot()
    {
        // Requires the top-most tweened screen to be a WSGameboardScreen; otherwise `as` yields
        // null.
        var topScreen = PSScreenManager.GetTopMostTweenedScreen() as WSGameboardScreen;
        var rackSlot = topScreen.GetEmptyTileRackSlot();
        return rackSlot;
    }

    /// <summary>
    /// An empty string is ignored. Otherwise the tile is reinitialised in its current UI slot with
    /// the letter's score, animated and draggable.
    /// </summary>
    public void AllocateNewLetter(string letter)
    {
        if (letter != "")
        {
            int letterScore = WordStrike.GetLetterScore(letter);
            Init(_wsUiSlot, letter, parent, letterScore, true, false);
        }
    }
}
