/*
 * Text colour slots with implicit values 0 to 22; serialized fields such as
 * WELRERENTextMesh.m_TextColor store the number, so inserting or reordering members changes the
 * colour that saved objects use.
 */
namespace WELREREN
{
    /// <summary>Text colours of a theme, resolved by WELRERENTheme.GetTextColor.</summary>
    public enum WELRERENTextColors
    {
        Primary,
        Secondary,
        BlackMax,
        BlackMed,
        BlackMin,
        WhiteMax,
        WhiteMed,
        WhiteMin,
        Error,
        Green,
        AlwaysBlackMax,
        AlwaysBlackMed,
        AlwaysMlackMin,
        AlwaysWhiteMax,
        AlwaysWhiteMed,
        AlwaysWhiteMin,
        TileLetterColor,
        TileScoreColor,
        ValidWord,
        InValidWord,
        GameboardTileFont,
        BlackText1,
        WhiteText1,
    }
}
