/*
 * Tracks one board position that can reference a tile, along with an empty flag and whether the
 * slot's GameObject is shown. Init both binds the tile and activates the slot.
 */
using UnityEngine;


public class WSUISlot : MonoBehaviour {
    #region VARIABLES
    // Moving tiles
    public readonly Vector2 TileLoadAnimationMoveFactor = new Vector2(-200f, -100f);

    [SerializeField]
    private bool isEmpty = false;
    [SerializeField]
    private WSUITile _wsUiTile;

    #endregion
    #region PROPERTIES
    public WSUITile WSUiTile { get => _wsUiTile; }
    public bool IsEmpty { get => isEmpty; }

    #endregion
    #region PUBLIC CALLS
    /// <summary>
    /// Init
    /// </summary>
    /// <param name="wsUiTile"></param>
    public void Init(WSUITile wsUiTile) {
        _wsUiTile = wsUiTile;
        // The slot counts as empty whenever its tile is sitting in a rack slot. A null tile throws
        // here.
        isEmpty = _wsUiTile.WSTileRackSlot != null;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// SetTileEmptyState
    /// </summary>
    /// <param name="isEmpty"></param>
    public void SetTileEmptyState(bool isEmpty) {
        this.isEmpty = isEmpty;
    }

    /// <summary>
    /// SetUITile
    /// </summary>
    /// <param name="uiTile"></param>
    public void SetUITile(WSUITile uiTile) {
        // Leaves the empty flag unchanged; callers set it separately through SetTileEmptyState.
        _wsUiTile = uiTile;
    }

    /// <summary>
    /// Hide
    /// </summary>
    public void Hide() {
        gameObject.SetActive(false);
    }
    #endregion
}
