using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tile lying on a board slot. letter is the letter it stands for (for a blank, the letter the
/// player chose); UIclone is the rack tile it was dragged from, null for tiles of earlier turns.
/// A tile of this turn can be dragged again: to another free slot, or off it back to the rack.
/// </summary>
public class BoardTile : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public string letter = "";
    public TMP_Text letterText;
    public TMP_Text letterScore;
    public bool isJoker;
    public bool animationPlayed;
    public UITile UIclone;
    public int slotId = -1;

    public void Init(string tileLetter, bool joker, int slot, UITile clone)
    {
        letter = tileLetter.ToUpper();
        isJoker = joker;
        slotId = slot;
        UIclone = clone;
        if (letterText != null)
            letterText.text = letter == "*" ? "" : letter;
        if (letterScore != null)
            letterScore.text = joker ? "" : Constants.LETTER_SCORE[Util.GetLetterBagIndexForCharacter(letter[0])].ToString();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        GameController board = GameController.data;
        if (board == null || UIclone == null || board.paused)
            return;
        board.BoardTileTouched = true;
        board.letterDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (UIclone != null && GameController.data != null && GameController.data.letterDragging)
            transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (UIclone != null && GameController.data != null && GameController.data.letterDragging)
            GameController.data.DropTile(UIclone, eventData);
    }
}
