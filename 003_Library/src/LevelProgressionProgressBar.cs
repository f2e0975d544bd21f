/*
 * Fills a slider with the fraction CurrentLevelProgress / NextLevelTarget and shows the current
 * level on a badge. The static fields outlive each instance, so a newly created bar starts from
 * the value last shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressionProgressBar : MonoBehaviour
{
    [SerializeField] Slider progressBar;
    [SerializeField] LevelBadge levelBadge;

    public static float    LastShownXpValue = 0;
    public static int      LastShownLevelValue = 0;

    /// <summary>
    /// For example, 40 XP against a target of 80 gives 0.5.
    /// </summary>
    private float    CurrentNormalizedXp   => LevelProgressionManager.CurrentLevelProgress / LevelProgressionManager.NextLevelTarget;
    private float    LastShownNormalizedXp => LastShownXpValue / LevelProgressionManager.NextLevelTarget;

    void Awake ()
    {
        progressBar.value = LastShownNormalizedXp;

        if (LastShownLevelValue == 0)
            LastShownLevelValue = LevelProgressionManager.CurrentLevel;
    }

    void OnEnable()
    {
        levelBadge.SetText(LevelProgressionManager.CurrentLevel.ToString());
        
        if (LastShownLevelValue < LevelProgressionManager.CurrentLevel)
            progressBar.value = 0;

        progressBar.value = CurrentNormalizedXp;
        LastShownXpValue  = LevelProgressionManager.CurrentLevelProgress;
    }
}
