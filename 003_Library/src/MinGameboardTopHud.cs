/*
 * Shows a countdown on the gameboard's top HUD and rechecks it every frame. The timer children are
 * hidden when the player moved last or the game is solo. When the opponent moved last, the
 * broadcast expiry is written once per enable, guarded by timerUpdate. The D0 FTUE game is
 * refreshed every frame and ends the game when its expiry reaches zero.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;

public class MinGameboardTopHud : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private TMP_Text timerText;

    /// <summary>
    /// Set once the broadcast expiry text is written so it isn't rebuilt each frame; OnEnable
    /// resets it so reopening the HUD shows a fresh value.
    /// </summary>
    private bool timerUpdate = false;

    private void OnEnable()
    {
        timerUpdate = false;
        CheckAndShowTimer();
    }

    private void Update()
    {
        CheckAndShowTimer();
    }

    private void CheckAndShowTimer()
    {
        if (GameController.currentGame.LastPlayedBy == UserWrapper.SyncId || GameController.currentGame.isSoloPlayGame())
        {
            ShowTimer(false);
            timerUpdate = false;
        }
        else if (GameController.currentGame.LastPlayedBy != UserWrapper.SyncId && !timerUpdate && !GameController.currentGame.isD0FtueGame())
        {
            timerText.text = GetExpiryTimeString(GameController.currentGame.GetBroadcastGameExpiryTime());
            ShowTimer(true);
            timerUpdate = true;
        }
        else if (GameController.currentGame.FtueGameExpiryTime() >= 0 && GameController.currentGame.isD0FtueGame())
        {
            timerText.text = GetExpiryTimeString(GameController.currentGame.FtueGameExpiryTime());
            ShowTimer(true);
            if (GameController.currentGame.FtueGameExpiryTime() == 0)
            {
                GameController.data.GameOver(GameController.currentGame);
                ShowTimer(false);
            }
        }
    }

    private void ShowTimer(bool showTimer)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(showTimer);
        }
    }

    /// <summary>
    /// Worked through the code: 3,725 s gives "1h 2m " because seconds are skipped when minutes are
    /// nonzero, and 45 s gives "45s ". For 0 the HUD is hidden and "24h" is returned. Hours
    /// excludes whole days, so 90,000 s gives "1h ".
    /// </summary>
    private string GetExpiryTimeString(int time)
    {
        StringBuilder sb = new StringBuilder();
        TimeSpan tspan = new TimeSpan(0, 0, 0, time);

        int h = tspan.Hours;
        int m = tspan.Minutes;
        int s = tspan.Seconds;

        if (h > 0)
        {
            sb.Append(tspan.Hours);
            sb.Append("h");
            sb.Append(" ");
        }

        if (m > 0)
        {
            sb.Append(tspan.Minutes);
            sb.Append("m");
            sb.Append(" ");
        }

        if (m == 0 && s > 0)
        {
            sb.Append(tspan.Seconds);
            sb.Append("s");
            sb.Append(" ");
        }

        if (h == 0 && m == 0 && s == 0)
        {
            Hide();
        }

        return !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString() : "24h";
    }

    /// <summary>
    /// Deactivating stops Update until something re-enables the HUD, and OnEnable then resets the
    /// timer state.
    /// </summary>
    private void Hide()
    {
        gameObject.SetActive(false); 
    }
    
}
