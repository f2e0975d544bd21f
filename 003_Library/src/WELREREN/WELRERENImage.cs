using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WELREREN
{
    /// <summary>
    /// Image that takes its colour from the current theme's palette (themedColor) and, when
    /// themedSpriteName is set, its sprite from the theme bundle; applied when it is set up and
    /// whenever the theme changes. useTheme false keeps the colour and sprite set in code.
    /// </summary>
    public class WELRERENImage : Image, IPSUIThemedElement
    {
        public bool useTheme = true;
        public WELRERENColorInPalette themedColor;
        [SerializeField] private string themedSpriteName;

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
            if (themedColor != null)
            {
                color = themedColor.Color;
            }
            if (!string.IsNullOrEmpty(themedSpriteName))
            {
                Sprite themedSprite = WELRERENThemeCache.GetThemedSprite(themedSpriteName);
                if (themedSprite != null)
                {
                    sprite = themedSprite;
                }
            }
        }

        /// <summary>Tweens to a palette colour, which then stays the themed colour.</summary>
        public Tweener DOColor(WELRERENColorInPalette endValue, float duration)
        {
            themedColor = endValue;
            Image image = this;
            return image.DOColor(endValue.Color, duration);
        }
    }
}
