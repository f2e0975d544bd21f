/*
 * Fills the match-of-the-day panel from a MatchOfTheDay: init stores its refId, sets the subtitle
 * from the friend type, loads the profile image and wires the button. A click then plays a tap
 * sound, opens the profile card and sends tracking, in that order. ShowProfileStats opens a stats
 * popup for the same refId.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This class controls the logic for UI Elements on various Actions (Panel Click's/ Button Clicks) on MOTD.
/// </summary>
public class MOTDPanel : MonoBehaviour
{
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERNECES")]
    public TMP_Text subtitle;

    public Button button;
    public GameObject partitionLine;

    public QuestPanelProfileImage questPanelProfileImage;
    public GameObject profileCard;

    TMP_Text currentText;
    string secondSubtitle;

    string motdRefid;

    //Setup the Motd panel when game starts
    public void init(MatchOfTheDay motd)
    {
        motdRefid = motd.RefId;

        // Types 0, 1, 2 and 3 map to a subtitle. Any other value, such as the default -1, leaves
        // secondSubtitle as an earlier init set it, or null on the first call.
        if (motd.TypeOfFriend == 0)
            secondSubtitle = "Facebook Friend";
        else if (motd.TypeOfFriend == 1)
            secondSubtitle = "Mutual Friend";
        else if (motd.TypeOfFriend == 2 || motd.TypeOfFriend == 3)
            secondSubtitle = "Similar Skill";

        subtitle.text = secondSubtitle;

        // Clearing first keeps repeated init calls from stacking duplicate click handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(ResetMOTD);
        button.onClick.AddListener(ShowProfileCard);
        button.onClick.AddListener(SendTracking);

        ProfileData profile = ProfileManager.GetProfileData(motdRefid);
        if (profile != null)
            questPanelProfileImage.Setup(profile);
        else
            questPanelProfileImage.Setup(motdRefid, motd.FbId, motd.Name);
    }

    void ShowProfileCard()
    {
        ProfileData profile = ProfileManager.GetProfileData(motdRefid, true);

        if (profile != null)
        {
            //instanciate profile card
            UIController.instance.ShowMotdProfileCard(motdRefid, null, ProfileScreenV2.BottomButtonState.PLAY);
        }
    }

    public void ShowProfileStats(UnityEngine.Events.UnityAction playFunction = null)
    {
        // The popup is shown before the profile lookup, so when no profile is found it stays open
        // without Show being called.
        MotdProfileCard panel = PSScreenManager.ShowPopup<MotdProfileCard>(false);
        ProfileData profile = ProfileManager.GetProfileData(motdRefid, false);
        if (profile != null)
        {
            panel.Show(profile, "motd", 2, playFunction, profile.Name, ProfileScreenV2.BottomButtonState.PLAY);
        }
    }

    void ResetMOTD()
    {
        SoundController.data.playTap();
    }

    void SendTracking()
    {
        Track.TrackCounter("main", "footer", "game", "motd");
    }
}
