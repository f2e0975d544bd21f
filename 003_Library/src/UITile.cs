using TMPro;
using UnityEngine;

/// <summary>
/// A tile of the player's rack. finished marks a tile whose letter was played (or that holds no
/// letter since the bag ran out); the rack is the letters of the unfinished tiles.
/// </summary>
public class UITile : MonoBehaviour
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
}
