/*
 * Shows one level indicator of the progress strip in a state given by an integer code, toggling
 * its lock and tick images.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarQuestLevel : MonoBehaviour
{
    /// <summary>
    /// State codes passed in by ProgressBarQuest.Init.
    /// </summary>
    public const int LEVEL_LOCKED = 0;
    public const int LEVEL_IN_PROGRESS = 1;
    public const int LEVEL_COMPLETED = 2;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject tickImage;

    public GameObject lockImage;

    private GameObject level;

    private readonly Color32 LOCKED_STATE_COLOR = new Color32(120, 120, 120, 255);
    private readonly Color32 COMPLETED_STATE_COLOR = new Color32(10, 68, 81, 255);

    /// <summary>
    /// Locked and in progress both show the lock and hide the tick, so they look the same here;
    /// completed shows the tick instead. Any other code logs an error and changes nothing.
    /// </summary>
    public void Init(int levelState)
    {
        // The object itself is cached on the first call.
        if (level == null)
        {
            level = this.gameObject;
        }
        switch (levelState)
        {
            case LEVEL_LOCKED:
                level.SetActive(true);
                lockImage.SetActive(true);
                tickImage.SetActive(false);
                break;
            case LEVEL_IN_PROGRESS:
                lockImage.SetActive(true);
                tickImage.SetActive(false);
                level.SetActive(true);
                break;
            case LEVEL_COMPLETED:
                lockImage.SetActive(false);
                tickImage.SetActive(true);
                level.SetActive(true);
                break;
            default:
                Logger.LogError("Wrong state passed");
                break;
        }
    }
}
