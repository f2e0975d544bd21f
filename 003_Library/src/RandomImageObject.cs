/*
 * Holds references to an image and a text label plus three identifier strings, set through public
 * fields.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RandomImageObject : MonoBehaviour
{
    [Space]
    [Header("RANDOM OPPONENT IMAGE LOADING REQUIREMENTS")]
    public Image playerImage;
    public TMP_Text nameLetter;
    public string refId = string.Empty;
    public string fbId = string.Empty;
    public string name = string.Empty;
}
