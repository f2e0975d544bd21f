/*
 * Fills an in-play notification for a social quest from a player's profile: picture or name
 * letter, quest text, and both buttons wired to open the Quest Center. Init also saves the display
 * time through Quests and logs a view. A click logs a click, opens the Quest Center with the
 * source "qc_toaster" and closes the notification through NotifPanel.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SocialQuestNotif : MonoBehaviour
{
    #region GAMEOBJECT REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Image playerImage;
    [SerializeField] private TMP_Text nameLetter;
    [SerializeField] private TMP_Text notifText;
    [SerializeField] private Button viewButton;
    [SerializeField] private Button panelButton;

    #endregion

    #region EVENT FUNCTIONS

    public void Init(ProfileData pd)
    {
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, pd.RefId, pd.FbId, pd.Name,
            profilePicId: pd.ProfilePicId);

        notifText.text = QuestCenterScreen.GetSocialQuestText();

        InitButtons();

        // The current timestamp is stored when the notification is shown, not when it is clicked.
        long timeStamp = PSUtil.GetCurrentTimestamp();
        Quests.SetSocialQuestNotifTs(timeStamp);

        Track.TrackCounter("dialog", Track.BLANK, Track.BLANK, Track.SOCIAL_QUEST, Track.VIEW);
    }
    #endregion
    #region HELPER METHODS

    private void InitButtons()
    {
        // Clearing first keeps repeated Init calls from stacking handlers, which would open the
        // Quest Center and log the click more than once.
        viewButton.onClick.RemoveAllListeners();
        panelButton.onClick.RemoveAllListeners();

        viewButton.onClick.AddListener(ShowQuestCenterScreen);
        panelButton.onClick.AddListener(ShowQuestCenterScreen);
    }

    private void ShowQuestCenterScreen()
    {
         Track.TrackCounter("dialog", Track.BLANK, Track.BLANK, Track.SOCIAL_QUEST, Track.CLICK);
        UIController.instance.ShowQuestCenterScreen(true, "qc_toaster");
        NotifPanel.instance.CrossButtonClickedOnInPlayNotif();
    }

    #endregion
}
