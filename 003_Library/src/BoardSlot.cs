using UnityEngine;

/// <summary>
/// One cell of the board. Slot ids are row-major (row * GridDim + column); the factors come from
/// the game's premium grids.
/// </summary>
public class BoardSlot : MonoBehaviour
{
    public enum BoardSlotType { NORMAL, DL, TL, DW, TW }

    public int slotId;
    public int x, y;
    public int letterFactor = 1;
    public int wordFactor = 1;
    // True once a tile played in an earlier turn sits here.
    public bool completed;
    // Marks the slot for the word radar.
    public GameObject highlight;

    public BoardSlotType SlotType
    {
        get
        {
            if (wordFactor >= 3) return BoardSlotType.TW;
            if (wordFactor == 2) return BoardSlotType.DW;
            if (letterFactor >= 3) return BoardSlotType.TL;
            if (letterFactor == 2) return BoardSlotType.DL;
            return BoardSlotType.NORMAL;
        }
    }

    public BoardTile Tile { get { return GetComponentInChildren<BoardTile>(); } }

    public void SetHighlight(bool on)
    {
        if (highlight != null)
            highlight.SetActive(on);
    }

    public void Init(int id, int gridDim, int[,] letterFactors, int[,] wordFactors)
    {
        slotId = id;
        x = id / gridDim;
        y = id % gridDim;
        letterFactor = letterFactors[x, y];
        wordFactor = wordFactors[x, y];
        completed = false;
    }
}
