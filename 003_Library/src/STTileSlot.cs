/*
 * Holds a rack position's home tile and a flag for whether that tile is currently away on the
 * board. STTile sets the tile through SetUITile and flips the flag as it leaves and returns.
 */
using UnityEngine;

public class STTileSlot : MonoBehaviour
{   
    #region PUBLIC_DELEGATES

    [SerializeField] private bool isEmpty = false;

    #endregion PUBLIC_DELEGATES

    #region PRIVATE_MEMBERS

    [SerializeField] private STTile stUiTile;

    #endregion PRIVATE_MEMBERS

    #region PUBLIC_PROPERTIES

    public STTile StUiTile => stUiTile;
    public bool IsEmpty => isEmpty;

    #endregion PUBLIC_PROPERTIES

    #region PUBLIC_METHODS

    public void Init(STTile tile)
    {
        stUiTile = tile;
        // Needs a non-null tile; the slot starts empty when that tile already sits on a board
        // slot.
        isEmpty = stUiTile.StGridSlot != null;
        gameObject.SetActive(true);
    }

    public void SetTileEmptyState(bool val)
    {
        isEmpty = val;
    }

    public void SetUITile(STTile uiTile)
    {
        stUiTile = uiTile;
    }
    
    #endregion PUBLIC_METHODS
}
