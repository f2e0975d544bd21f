/*
 * Holds one powerup prompt: which powerup it is for, a display time, a priority and the text to
 * show. The constructor takes the priority before the text.
 */
using Button = UnityEngine.UI.Button;

#region

using DG.Tweening;
using Newtonsoft.Json;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

#endregion

public class PowerupPrompt
{
    public PowerupTypes powerupType;
    public int timeToShow;
    public string promptText;
    public int priority;

    public PowerupPrompt(PowerupTypes powerupType, int timeToShow, int priority, string promptText)
    {
        this.powerupType = powerupType;
        this.timeToShow = timeToShow;
        this.priority = priority;
        this.promptText = promptText;
    }
}
