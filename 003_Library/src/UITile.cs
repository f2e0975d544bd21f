using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tile of the player's rack. finished marks a tile whose letter was played (or that holds no
/// letter since the bag ran out); the rack is the letters of the unfinished tiles. A tile is
/// dragged onto a board slot to place it, and tapped to mark it while the swap panel is open.
/// </summary>
public class UITile : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public TMP_Text letterString;
    public TMP_Text letterScore;
    public bool finished;
    public int slotIndex;
    // The tile standing for this rack tile on the board while it is placed there.
    public BoardTile boardTile;

    public string Letter { get { return letterString.text; } }
    public string LetterScoreText { get { return letterScore.text; } }
    public bool IsPlaced { get { return boardTile != null; } }

    public void SetLetter(string letter)
    {
        letter = letter.ToUpper();
        letterString.text = letter;
        letterScore.text = letter == "*" || letter == "" ? "" : Constants.LETTER_SCORE[Util.GetLetterBagIndexForCharacter(letter[0])].ToString();
        finished = letter == "";
        boardTile = null;
        gameObject.SetActive(!finished);
    }

    /// <summary>
    /// A tap while the swap panel is open marks the tile for the swap, or unmarks it.
    /// </summary>
    public void OnTileClicked()
    {
        if (GameController.data != null && GameController.data.canSwapTiles)
            GameController.data.ToggleTileForSwap(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!eventData.dragging)
            OnTileClicked();
    }

    /// <summary>
    /// The tile is picked up from the rack; not while a popup holds the board.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (GameController.data != null && !GameController.data.paused && !finished && !IsPlaced)
            GameController.data.letterDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (GameController.data != null && GameController.data.letterDragging)
            transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (GameController.data != null && GameController.data.letterDragging)
            GameController.data.DropTile(this, eventData);
    }
}
