/*
 * Fills the current user's profile picture and response-time badge; nothing in this class calls
 * Setup, so its owner must.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProfileScreenV2ImageWithResponseTimeBolt : MonoBehaviour
{
    [SerializeField] private Image responseTimeBolt;
    [SerializeField] private Image profileImage;
    [SerializeField] private TMP_Text nameLetter;
    
    public void Setup()
    {
        ResponseTimeTraining.CheckAndShowResponseTimeBadge(UserWrapper.SyncId, Game.TotalResponseTimePoints, responseTimeBolt);
        LoadImage.instance.LoadLocalImage(profileImage.GetComponent<Image>(), nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "");
    }
}
