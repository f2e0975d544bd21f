using Coffee.UIExtensions;

namespace WELREREN
{
    /// <summary>
    /// Two-colour gradient that takes both colours from the current theme's palette, when it is set
    /// up and whenever the theme changes. useTheme false keeps the colours set in code.
    /// </summary>
    public class WELRERENGradient : UIGradient, IPSUIThemedElement
    {
        public bool useTheme = true;
        public WELRERENColorInPalette m_Color1_In_Palette;
        public WELRERENColorInPalette m_Color2_In_Palette;

        protected override void Awake()
        {
            base.Awake();
            WELRERENThemeEngine.AddElementToThemeEngine(OnThemedSetup);
        }

        protected override void OnDestroy()
        {
            WELRERENThemeEngine.RemoveElementFromThemeEngine(OnThemedSetup);
            base.OnDestroy();
        }

        public void OnThemedSetup()
        {
            if (!useTheme)
            {
                return;
            }
            if (m_Color1_In_Palette != null)
            {
                color1 = m_Color1_In_Palette.Color;
            }
            if (m_Color2_In_Palette != null)
            {
                color2 = m_Color2_In_Palette.Color;
            }
        }
    }
}
