/*
 * One letter tile. On Awake it applies its default palette colours to its image and to its first
 * child's gradient; Init then shows a letter with its score from the letter-score table.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class LetterTileDisplayTile : MonoBehaviour
{
    [SerializeField]
    private TMP_Text letterText;
    [SerializeField]
    private TMP_Text scoreText;

    private void Awake()
    {
        SetDefaultTileColor();
    }

    public void Init(string letter)
    {
        letter = letter.ToUpper();
        letterText.text = letter;
        // Maps A to Z onto 0 to 25, e.g. 'C' gives 2; any other first character, such as a digit,
        // uses the extra entry at 26, and an empty string throws here.
        int letterIndex = letter[0] - 'A';
        if (letterIndex >= 0 && letterIndex < 26)
        {
            scoreText.text = Constants.LETTER_SCORE[letterIndex].ToString();
        }
        else
        {
            scoreText.text = Constants.LETTER_SCORE[26].ToString();
        }
    }

    private void SetDefaultTileColor()
    {
        WELRERENImage image = GetComponent<WELRERENImage>();
        // The tile prefab needs a WELRERENGradient on its first child; with no child, GetChild throws.
        WELRERENGradient gradient = transform.GetChild(0).GetComponent<WELRERENGradient>();
        if (image != null && gradient != null)
        {
            // Palette slot 9 colours the base; slots 10 and 11 are the gradient's two colours.
            image.themedColor = new WELRERENColorInPalette(WELRERENColorType.Sprites, WELRERENIndexInPalette._9);
            image.OnThemedSetup();
            gradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Sprites, WELRERENIndexInPalette._10);
            gradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Sprites, WELRERENIndexInPalette._11);
            gradient.OnThemedSetup();
        }
    }
}
