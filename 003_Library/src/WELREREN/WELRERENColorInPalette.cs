using System;
using UnityEngine;

namespace WELREREN
{
    /// <summary>
    /// A colour named by palette and index, read from the current theme; alpha is a percentage
    /// (0 to 100) of the palette colour's own alpha.
    /// </summary>
    [Serializable]
    public class WELRERENColorInPalette
    {
        public WELRERENColorType colorType;
        public WELRERENIndexInPalette indexInPalette;
        [Range(0, 100)] public int alpha = 100;

        public WELRERENColorInPalette(WELRERENColorType colorType, WELRERENIndexInPalette indexInPalette, int alpha = 100)
        {
            this.colorType = colorType;
            this.indexInPalette = indexInPalette;
            this.alpha = Mathf.Clamp(alpha, 0, 100);
        }

        public Color32 Color
        {
            get
            {
                Color32 color = WELRERENThemeEngine.currentTheme.GetSpecificColor(colorType, indexInPalette);
                color.a = (byte)(color.a * alpha / 100);
                return color;
            }
        }

        /// <summary>"#RRGGBB" of the colour in the current theme, for rich text.</summary>
        public static string GetHexForColor(WELRERENColorType colorType, WELRERENIndexInPalette indexInPalette)
        {
            Color32 c = WELRERENThemeEngine.currentTheme.GetSpecificColor(colorType, indexInPalette);
            return "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }
    }
}
