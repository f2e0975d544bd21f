namespace WELREREN
{
    /// <summary>Text styles; each has a font and metrics in WELRERENTheme.</summary>
    public enum WELRERENTextType
    {
        H1, H2, H3, H4, H5, H6, H7,
        Body1, Body2,
        Subtitle1, Subtitle2,
        Caption, Button, Overline,
    }
}
