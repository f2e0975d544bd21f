/*
 * Each time the popup is enabled, sets its texts to ask the player to log in with Facebook and
 * slides it up. This happens only when none of the three invite-install flags on UIController is
 * set; otherwise nothing changes. It needs a child 0 with an Image and a child 1 to animate.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This class controls the logic for lost popup message.
/// </summary> 

public class LoseGamePopup : MonoBehaviour
{
    //text field to show message
    public TMP_Text title;
    public TMP_Text subTitle;
    public TMP_Text fbButtonText;
    public TMP_Text guestButtonText;

    void OnEnable()
    {
        if (!UIController.isFbInviteInstall && !UIController.isDLinkInviteInstall && !UIController.isQuestCenterInviteInstall)
        {
            title.text = "Login using Facebook?";
            subTitle.text = "Word Wars is more fun with friends. Don't miss out on the excitement.";
            fbButtonText.text = "Let's do it";
            guestButtonText.text = "Not now";
            AnimationManager.Style.AnimateSlideupPopup(transform.GetChild(1), transform.GetChild(0).GetComponent<Image>(), null);
        }
    }
}
