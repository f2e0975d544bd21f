/*
 * Each time the object is enabled, re-themes its image, when present, to sprite palette slot 6 and
 * reapplies the theme.
 */
using WELREREN;
using UnityEngine;

public class LetterTileArea : MonoBehaviour
{
    private void OnEnable()
    {
        SetBackGroundColor();
    }

    private void SetBackGroundColor()
    {
        WELRERENImage image = GetComponent<WELRERENImage>();
        if (image != null)
        {
            image.themedColor = new WELRERENColorInPalette(WELRERENColorType.Sprites, WELRERENIndexInPalette._6);
            image.OnThemedSetup();
        }
    }
}
