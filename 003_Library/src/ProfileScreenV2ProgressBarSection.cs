/*
 * Fills a win/loss section with a header, raw counts, a slider set to the win fraction, and
 * rounded percentage labels. A side with a zero count gets an empty label, unless both counts are
 * zero, in which case both show 0%.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProfileScreenV2ProgressBarSection : MonoBehaviour
{
    // references
    [SerializeField] private TMP_Text headerText;
    [SerializeField] private TMP_Text winPercentage;
    [SerializeField] private TMP_Text lostPercentage;
    [SerializeField] private TMP_Text winCount;
    [SerializeField] private TMP_Text lostCount;
    [SerializeField] private Slider progressBar;

    public void Setup(ProfileScreenV2ProgressBarSectionData data)
    {
        headerText.text = data.HeaderText;

        winCount.text = data.WinCount.ToString();
        lostCount.text = data.LostCount.ToString();
        int divideBy = (data.WinCount + data.LostCount);
        // Guarded division: with no games the bar gets 0 instead of NaN.
        progressBar.value = divideBy != 0 ? (float)data.WinCount / divideBy : 0f;

        winPercentage.text = "";
        lostPercentage.text = "";

        // Early return so the zero case never reaches the percentage divisions below.
        if (data.WinCount < 1 && data.LostCount < 1)
        {
            winPercentage.text = "0%";
            lostPercentage.text = "0%";
            return;
        }

        if (data.WinCount > 0)
        {
            // Example: 3 wins and 1 loss give 75% here and 25% below.
            winPercentage.text = (Mathf.RoundToInt((float)data.WinCount / (float)(data.WinCount + data.LostCount) * 100)).ToString() + "%";
        }

        if (data.LostCount > 0)
        {
            lostPercentage.text = (Mathf.RoundToInt((float)data.LostCount / (float)(data.WinCount + data.LostCount) * 100)).ToString() + "%";
        }
    }




    /// <summary>
    /// Input for Setup, a plain value type filled by the caller.
    /// </summary>
    public struct ProfileScreenV2ProgressBarSectionData
    {
        public string HeaderText;
        public int WinCount, LostCount;
    }
}
