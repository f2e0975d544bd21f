using WellaLor;
using UnityEngine;

/// <summary>
/// holds method definitions on behaviour of main Mystery Box Intro popup
/// </summary>
public class MysteryBoxIntroPopup : PopupScreen
{
    public static MysteryBoxIntroPopup instance; // cached reference to self

    private GameObject screen; // cached reference to this screen

    public GameObject Screen
    { get { return screen; } }

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        screen = gameObject; //cache reference to this screen
        // Logs a view on every enable, not once per session.
        Track.TrackCounter("dialog", "", "", "mystery_box_intro", "view", "", "", "", "");
    }

    public override void PostShow()
    {
        Game.AddToFtueSeenList("mbox");

        // Saves only when the surfacing key existed and was removed.
        if (PlayerPrefs.HasKey("MYSTERY_BOX_INTRO_POPUP_SURFACING"))
        {
            PlayerPrefs.DeleteKey("MYSTERY_BOX_INTRO_POPUP_SURFACING");
            PlayerPrefs.Save();
        }
    }

    #region FUNCTIONS

    public void CloseIntroPopup()
    {
        Track.TrackCounter("dialog", "", "", "mystery_box_intro", "close", "", "", "", "");
        HardwareBackButtonPressed();
    }

    #endregion FUNCTIONS
}
