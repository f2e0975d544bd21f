/*
 * Fills a progress bar image and toggles one reward marker per reached level of the solo series.
 * Init reads the current level from SoloPlayManager, clamps it, and maps it through a fixed table
 * of ten fill fractions.
 */
using UnityEngine;
using WELREREN;

public class SoloPlayProgressBarV2 : MonoBehaviour
{
    [SerializeField]
    private GameObject[] enabledRewardsStages;

    [SerializeField]
    private WELRERENImage progressBar;

	private float[] progressBarValues = new float[10] { 0f, 0.15f, 0.22f, 0.31f, 0.40f, 0.55f, 0.66f, 0.80f, 0.90f, 1f };

    /// <summary>
    /// Initialise the progress bar
    /// </summary>
    /// <param name="levelCompleted">Check to know if the player has already played the game</param>
	public void Init(bool levelCompleted = false)
    {
        int lvl = SoloPlayManager.ManagerData.CurrentLevel;

        if (!levelCompleted)
        {
            lvl--;
        }

        lvl = Mathf.Max(0, lvl);
        lvl = Mathf.Min(lvl, SoloPlayManager.NumberOfLevels);

        // Example: CurrentLevel 3 with levelCompleted false gives lvl 2, so the fill is
        // progressBarValues[1] = 0.15 and markers 0 and 1 are active. Both lvl 0 and lvl 1 use
        // index 0.
        progressBar.fillAmount = progressBarValues[(lvl - 1) < 0 ? 0 : (lvl - 1)] ;

        for(int i = 0; i < enabledRewardsStages.Length; i++)
        {
            if(i < lvl)
            {
                enabledRewardsStages[i].SetActive(true);
            }
            else
            {
                enabledRewardsStages[i].SetActive(false);
            }
        }
    }
}
