/*
 * Shows a one-time alliance powerup introduction that freezes the game while it is visible and
 * applies the powerup when the player accepts. Enabling it pauses play and turns the game camera
 * off, and disabling it undoes both. ApplySocialPowerup records the intro as seen, fades the
 * content out, and only then applies the powerup and closes.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using I2.Loc;
using WellaLor;

public class AlliancePowerupFTUE : PopupScreen
{
    public CanvasGroup content;

    private void OnEnable()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
    }

    private void OnDisable()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "alliance_ftue", "view", "", "", "", "");
    }

    public void ApplySocialPowerup()
    {
        Game.AddToFtueSeenList("powall");
        Track.TrackCounter("dialog", "", "", "alliance_ftue", "close", "", "", "", "");
        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "powerup_tap", "alliance", "", "", "", "", "");
        // The powerup is applied and the popup closed only after the 0.25 second fade finishes,
        // and CheckHide runs even when no PowerupManager exists.
        content.DOFade(0.0f, 0.25f).OnComplete((() =>
                {
                    if (PowerupManager.instance != null)
                    {
                        PowerupManager.instance.powerupIntroInProgress = false;
                        GameController.data.AlliancePowerupApplied(true);
                        PowerupManager.instance.UpdatePowerUpData();
                    }
                    CheckHide();
                })
            );
    }
}
