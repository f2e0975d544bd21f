using UnityEngine;

namespace WELREREN
{
    /// <summary>
    /// Tints the SpriteRenderer beside it with a palette colour of the current theme, when it is set
    /// up and whenever the theme changes.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class WELRERENSpriteRenderer : MonoBehaviour, IPSUIThemedElement
    {
        public WELRERENColorInPalette themedColor;

        private void Awake()
        {
            WELRERENThemeEngine.AddElementToThemeEngine(OnThemedSetup);
        }

        private void OnDestroy()
        {
            WELRERENThemeEngine.RemoveElementFromThemeEngine(OnThemedSetup);
        }

        public void OnThemedSetup()
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (themedColor != null && spriteRenderer != null)
            {
                spriteRenderer.color = themedColor.Color;
            }
        }
    }
}
