/*
 * Colours TextMeshPro text from the theme: Awake registers OnThemedSetup with the theme engine and
 * OnDestroy unregisters it. Each call sets the colour from the current theme's slot m_TextColor,
 * BlackMax by default, passing the present colour along. With useTheme false, the colour is left
 * untouched.
 */
using TMPro;
using UnityEngine;

namespace WELREREN
{
    /// <summary>World-space text that takes its colour from the current theme.</summary>
    public class WELRERENTextMesh : TMP_Text, IPSUIThemedElement
    {
        public bool useTheme = true;
        [SerializeField] private WELRERENTextColors m_TextColor = WELRERENTextColors.BlackMax;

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
            if (useTheme)
            {
                color = WELRERENThemeEngine.currentTheme.GetTextColor(m_TextColor, color);
            }
        }
    }
}
