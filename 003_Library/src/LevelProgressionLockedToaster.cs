/*
 * Toast for a locked feature. It starts transparent and fades in over half a second whenever
 * enabled. Init logs a view and sets the message, then fades out over one second after the given
 * delay and calls the optional callback.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class LevelProgressionLockedToaster : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private TMP_Text toasterText;

    public void Awake()
    {
        canvasGroup.alpha = 0;
    }

    public void OnEnable()
    {
        canvasGroup.DOFade(1, 0.5f);
    }

    public void Init(float toasterDuration, string value, LevelReward reward , Action onComplete = null)
    {
        // Rewards other than quests, leaderboard and events log the bare item name "_locked".
        string trackItemName = "";
        switch (reward)
        {
            case LevelReward.UnlockQC:
                trackItemName = "quest";
                break;
            case LevelReward.UnlockClassicLB:
                trackItemName = "leaderboard";
                break;
            case LevelReward.UnlockEvents:
                trackItemName = "events";
                break;
            default:
                break;
        }
        Track.TrackCounter("dialog", "", "", trackItemName + "_locked", "view", "", "user_triggered");

        toasterText.text = value;
        canvasGroup.DOFade(0, 1f).SetDelay(toasterDuration).OnComplete(() => { onComplete?.Invoke(); });
    }
}
