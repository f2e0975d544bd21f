using TMPro;
using UnityEngine;

namespace WELREREN
{
    /// <summary>
    /// Text that takes its colour (and, with useThemeFont, its font) from the current theme, when it
    /// is set up and whenever the theme changes. Setting textColor applies that colour at once; with
    /// useTheme false it then stays when the theme changes.
    /// </summary>
    public class WELRERENText : TextMeshProUGUI, IPSUIThemedElement
    {
        public bool useTheme = true;
        [SerializeField] private WELRERENTextColors m_TextColor = WELRERENTextColors.BlackMax;
        [SerializeField] private WELRERENTextType textType = WELRERENTextType.Body1;
        [SerializeField] private bool useThemeFont;

        public WELRERENTextColors textColor
        {
            get => m_TextColor;
            set
            {
                m_TextColor = value;
                color = WELRERENThemeEngine.currentTheme.GetTextColor(m_TextColor, color);
            }
        }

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
            color = WELRERENThemeEngine.currentTheme.GetTextColor(m_TextColor, color);
            if (useThemeFont)
            {
                TMP_FontAsset themeFont = WELRERENThemeEngine.GetFontAssetForTextType(textType);
                if (themeFont != null)
                {
                    font = themeFont;
                }
            }
        }
    }
}
