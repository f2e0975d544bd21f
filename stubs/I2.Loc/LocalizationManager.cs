// Stand-in for I2 Localization (I2.Loc): one language, whose terms are their own text.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string GetTermTranslation(string Term) => Term;
    }
}
