namespace WELREREN
{
    /// <summary>
    /// A theme palette; the value is the palette's position in WELRERENTheme's palette list.
    /// </summary>
    public enum WELRERENColorType
    {
        PrimAndSecd,
        Supporting,
        IconsEtc,
        Gradients1,
        Gradients2,
        Sprites,
    }
}
