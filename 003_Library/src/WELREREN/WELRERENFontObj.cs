/*
 * Plain data holder for a font size, character spacing and line height.
 */
using UnityEngine;

namespace WELREREN
{
    public class WELRERENFontObj
    {
        public float fontSize;
        public float characterSpacing;
        public float lineHeight;
    }
}
