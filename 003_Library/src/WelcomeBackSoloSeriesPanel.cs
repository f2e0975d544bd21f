/*
 * Shows the solo-play bot's picture, name and level progress, choosing one of two progress
 * displays from the saved experiment value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WelcomeBackSoloSeriesPanel : MonoBehaviour
{
    [SerializeField] Image userImage;
    [SerializeField] WELREREN.WELRERENText userNameLetter;
    [SerializeField] WELREREN.WELRERENText userName;
    [SerializeField] Slider levelSlider;
    [SerializeField] Slider inverseLevelSlider;
    [SerializeField] SoloPlayProgressBarV2 soloPlayProgressBarV2;
    [SerializeField] GameObject soloPlayProgressBar;
    [SerializeField] Toggle _toggle;
    public Toggle Toggle { get => _toggle; }

    public void Init()
    {
        Dictionary<string, string> botInfo = SoloPlayManager.BotInfo;
        LoadImage.instance.LoadLocalImage(userImage, userNameLetter, botInfo["refid"], botInfo["pic"], botInfo["panelName"], "");
        userName.text = botInfo["panelName"];
        
        // Experiment value 1 uses the newer progress bar component, and any other value shows the
        // older bar driven by two sliders.
        if (SoloPlayManager.ManagerData.SavedExperiment == 1)
        {
            soloPlayProgressBar.SetActive(false);
            soloPlayProgressBarV2.gameObject.SetActive(true);
            soloPlayProgressBarV2.Init(false);
        }
        else
        {
            soloPlayProgressBar.SetActive(true);
            soloPlayProgressBarV2.gameObject.SetActive(false);
            // Each level adds 0.2, so level 1 gives 0 and level 4 gives 0.6.
            SetSlider((SoloPlayManager.ManagerData.CurrentLevel - 1) * 0.2f);
        }
    }

    /// <summary>
    /// The inverse slider holds the complement; for example, 0.6 and 0.4.
    /// </summary>
    void SetSlider(float val)
    {
        levelSlider.value = val + 0.0f;
        inverseLevelSlider.value = 1.0f - val;
    }
}
