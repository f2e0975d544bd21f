/*
 * Tracks whether a board slot holds a letter tile and which tile that is. A tile calls SetUITile
 * when it lands here, and ResetTileRackSlot or ShowSlot(false) when it leaves; both of these clear
 * the flag and the tile reference together.
 */
using UnityEngine;

public class STGridSlot : MonoBehaviour
{
    #region PUBLIC_DELEGATES

    [SerializeField] private bool isEmpty = false;
    
    #endregion PUBLIC_DELEGATES

    #region UNITY_INSPECTOR_FIELDS

    [SerializeField] private STTile uiTile;

    #endregion UNITY_INSPECTOR_FIELDS

    #region PUBLIC_PROPERTIES

    public bool IsEmpty
    {
        get => isEmpty;
    }

    public STTile StUiTile
    {
        get => uiTile;
    }

    #endregion PUBLIC_PROPERTIES

    #region PUBLIC_METHODS

    /// <summary>
    /// The index argument is not read. Init always leaves the slot empty and without a tile.
    /// </summary>
    public void Init(int i)
    {
        isEmpty = true;
        uiTile = null;
    }

    public void SetUITile(STTile wsUITile)
    {
        // A null tile is ignored, so this call can fill a slot but never empties it.
        if (wsUITile != null)
        {
            uiTile = wsUITile;
            isEmpty = false;
        }
    }

    public void ShowSlot(bool showSlot)
    {
        if (!showSlot)
        {
            ResetTileRackSlot();
        }
    }
    public void ResetTileRackSlot()
    {
        isEmpty = true;
        uiTile   = null;
    }   



    #endregion PUBLIC_METHODS
}
