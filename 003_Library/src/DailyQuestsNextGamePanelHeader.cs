/*
 * Header of the next-game panel that shows one daily quest panel per current quest. When all
 * quests are claimed and the more-quests button has never been used, it recolors that button and
 * restarts its tween to draw attention. Opening the quest center records the button as used, which
 * stops later blinks.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using WELREREN;

public class DailyQuestsNextGamePanelHeader : MonoBehaviour
{
    #region Inspector Variables

    [SerializeField] private GameObject moreQuestsButton = null;
    [SerializeField] private GameObject[] _dailyQuestPanels = null;

    #endregion

    #region Member Methods

    public void Init(Dictionary<DailyQuestType, DailyQuest> quests)
    {
        // Starts true and is cleared by any unclaimed quest, so an empty dictionary also allows
        // the blink.
        bool shouldPlayBlinkAnimation = true;
        int i = 0;
        foreach(KeyValuePair<DailyQuestType, DailyQuest> kvp in quests)
        {
            DailyQuestPanel questPanel = _dailyQuestPanels[i].GetComponent<DailyQuestPanel>();
            questPanel.init(kvp.Value, null, null, fromNextGamePanel: true);

            if (kvp.Value.status != DailyQuest.Status.CLAIMED)
                shouldPlayBlinkAnimation = false;
            ++i;
        }

        if(shouldPlayBlinkAnimation && !DailyQuestsManager.MoreQuestsButtonInterated)
            PlayBlinkAnimation();
    }

    void PlayBlinkAnimation()
    {
       WELRERENText moreQuestsButtonText = moreQuestsButton.GetComponent<WELRERENText>();
       moreQuestsButtonText.textColor = WELRERENTextColors.AlwaysBlackMax;
       moreQuestsButtonText.OnThemedSetup();
       moreQuestsButton.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart();
    }


    public void OpenQuestCenter()
    {
        Track.TrackCounter("dialog", "", "", "next_game", "more_quests", "", "", "", "");
        UIController.instance.ShowQuestCenterScreen();          
        // Set only after the quest center is opened, so from then on Init never blinks the button.
        DailyQuestsManager.MoreQuestsButtonInterated = true;
    }


    #endregion

}
