using TMPro;
using UnityEngine;

/// <summary>
/// Script to init the tiles that also have scores inside the tiles
/// </summary>
public class TileImageWithScore : MonoBehaviour
{
    [Space(50)]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private TMP_Text letterText;
    [SerializeField] private TMP_Text letterScore;

    private const string DUMMYLETTER = "?";

    /// <summary>
    /// blank tile string
    /// </summary>
    private const string JOKER = "*";

    private const int JOKER_TILE_INDEX = 26;


    /// <summary>
    /// intialises the tiles image 
    /// </summary>
    /// <param name="letterText"></param>
    public void Init(string letterText)
    {
        string score = "";
        string letter = "";

        // The dummy letter shows without a score; the joker shows neither letter nor score.
        if (letterText != DUMMYLETTER && letterText != JOKER)
        {
            score = GetLetterScore(letterText).ToString() ?? "";
        }
        if (letterText != JOKER)
        {
            letter = letterText;
        }

        this.letterText.text = letter;
        letterScore.text = score;

		SetDefaultTileColor();

	}


	/// <summary>
	/// Gets the tile score based on the characters
	/// </summary>
	/// <param name="C"></param>
	/// <returns></returns>
	private int GetLetterScore(string C)
    {
        // Index from 'A', so "C" gives 2. Lowercase or other characters fall outside 0..25 and get
        // the joker score at index 26.
        int ascii = C[0] - 'A';
        // LETTER_SCORE must hold at least 27 entries: 26 letters followed by the joker score.
        if (ascii >= 0 && ascii < JOKER_TILE_INDEX)
        {
            return Constants.LETTER_SCORE[ascii];
        }
        else
        {
            // Score for '*' letter
            return Constants.LETTER_SCORE[JOKER_TILE_INDEX];
        }
    }


    /// <summary>
    /// Set the regular color scheme for the tiles
    /// </summary>
    private void SetDefaultTileColor()
    {
        WELREREN.WELRERENImage TileImage = GetComponent<WELREREN.WELRERENImage>();
        // Expects a first child carrying the gradient; if either component is missing, the colours
        // are left unchanged.
        WELREREN.WELRERENGradient TileGradientColor = transform.GetChild(0).GetComponent<WELREREN.WELRERENGradient>();

        if (TileImage != null && TileGradientColor != null)
        {
            TileImage.themedColor = new WELREREN.WELRERENColorInPalette(WELREREN.WELRERENColorType.Sprites, WELREREN.WELRERENIndexInPalette._9);
            TileImage.OnThemedSetup();

            TileGradientColor.m_Color1_In_Palette = new WELREREN.WELRERENColorInPalette(WELREREN.WELRERENColorType.Sprites, WELREREN.WELRERENIndexInPalette._10);
            TileGradientColor.m_Color2_In_Palette = new WELREREN.WELRERENColorInPalette(WELREREN.WELRERENColorType.Sprites, WELREREN.WELRERENIndexInPalette._11);
            TileGradientColor.OnThemedSetup();
        }
    }
}
