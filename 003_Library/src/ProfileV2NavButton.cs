/*
 * Swaps a navigation button's icon sprite and label text in one call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProfileV2NavButton : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text text;

    public void Refresh(Sprite img, string val)
    {
        icon.sprite = img;
        text.text = val;
    }

}
