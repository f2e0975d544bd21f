/*
 * Fills the welcome text each time the screen is initialized, adding the user's first name and
 * profile image when a profile exists. It also logs a debug counter on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaLor;

public class WelcomeScreen : TweenedScreen
{
    [SerializeField] WELREREN.WELRERENText userName;
    [SerializeField] GameObject userProfileImage;

    const string userDesc = "Welcome to Word Wars\n<size=120>";

    public override BaseScreen Initialize(params object[] parameters)
    {
        init();

        return base.Initialize(parameters);
    }

    private void init()
    {
        ProfileData pd = ProfileManager.GetProfileData(UserWrapper.SyncId);

        if (pd != null)
        {
            userProfileImage.GetComponent<QuestPanelProfileImage>().Setup(pd, false, "");
            // The first name follows the greeting and its size tag; without a profile only the
            // greeting is shown.
            userName.text = userDesc + Util.getFirstName(pd.Name, true);
        }
        else
        {
            userName.text = userDesc;
        }

        Track.TrackCounter("debug", "welcome_screen", "", "", "", "", "", "", "");
    }
}
