using TMPro;
using UnityEngine;

/// <summary>
/// A tile lying on a board slot. letter is the letter it stands for (for a blank, the letter the
/// player chose); UIclone is the rack tile it was dragged from, null for tiles of earlier turns.
/// </summary>
public class BoardTile : MonoBehaviour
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
}
