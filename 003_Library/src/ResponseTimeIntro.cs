/*
 * Intro card that loads the player's profile image or initial letter each time it is enabled, and
 * destroys its own object when the button is tapped.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResponseTimeIntro : MonoBehaviour
{
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public Image playerImage;
    public TMPro.TMP_Text nameLetter;

    private void OnEnable()
    {
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name);
    }

    public void AwesomeButtonClicked()
    {
        Hide();
    }

    public void Hide()
    {
        Destroy(gameObject);
    }
}
