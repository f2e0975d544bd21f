/*
 * Holds references to the Facebook and Instagram button objects and their TextMeshPro labels;
 * Unity serializes these public fields, and nothing in this class reads or sets them.
 */
using TMPro;
using UnityEngine;

public class SettingsBottomButtonPanel : MonoBehaviour
{
    public GameObject facebookButton;
    public TMP_Text fbButtonText;
    public TMP_Text instaButtonText;

    public GameObject instagramButton;
    public GameObject instagramButtonScroll;
    public TMP_Text instagramScrollText;
}
