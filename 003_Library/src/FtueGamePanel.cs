/*
 * One row in the first-time opponent list. FtueListScreen creates it and calls LoadAll with a
 * PlayerInfo, which fills in the name, the online marker, a random status line and the avatar.
 * Tapping the row, or calling Selected or Deselected, toggles its two marker objects and adds or
 * removes its refid in the static FtueListScreen.SelectedPlayerInfo set that all rows share.
 * PlayButtonClicked hands this row's player to FtueListScreen.instance and then either starts the
 * game at once or goes through the how-to-play screen.
 */
using System.Collections.Generic;
using Library;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FtueGamePanel : MonoBehaviour
{
    private string refid = "";
    private string pName = "";
    private string fbId = "";

    [SpaceAttribute]
    [HeaderAttribute("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text nameLetter;
    public TMP_Text playerName;
    public Image playerImage;
    public GameObject onlineIcon;
    public TMP_Text playerStatus;
    public GameObject selected;
    public GameObject deselected;
    private PlayerInfo info;
    private string[] statusTypes1 = { "Competitive","Friendly", "Creative", "Socializer" };
    private string[] statusTypes2 = { "Online Now!", "Played 2 mins ago", "Played few mins ago" };
    /// <summary>
    /// Static, so the flag is shared by every row; it is set here and cleared by the list screen's
    /// skip handler.
    /// </summary>
    public static bool PlayClicked = false;
    public FtueListScreen parent;

    
    public void PlayButtonClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            PlayClicked = true;

            Track.TrackCounter("ftue",
                               "first_screen",
                               "multi_bot"
                              );
            SoundController.data.playTap();
            FtueListScreen.instance.Info = info;
            FtueListScreen.RandomGame = false;
            FtueListScreen.instance.HideFtueListScreen();

            // With D0Ftue at 0 and the v4 how-to-play flow on, the game starts straight away with
            // the stored Info; otherwise the how-to-play screen opens first, with the list screen
            // id passed along.
            if (Experiments.D0Ftue == 0 && Runtime.HowToPlayV4Flow == 1)
            {
                FTUE.instance.HideFTUE();
                UIController.instance.StartNewGame(FtueListScreen.instance.Info);
            }
            else
            {
                UIController.instance.ShowHowToPlayScreen((int)ScreenNames.FTUE_LIST_SCREEN);
            }
        }
    }


    public void LoadAll(PlayerInfo info, FtueListScreen ftueListScreen)
    {
        parent = ftueListScreen;
        this.info = info;
        // Only the first space-separated word is shown, so "Sam Lee" shows as "Sam".
        playerName.text = info.name.Split(' ')[0];

        if (isPlayerOnline(info.refId))
        {
            onlineIcon.SetActive(true);
            
        }
        else
        {
            onlineIcon.SetActive(false);
        }
        // When NextGameAutoPopup is on, the status follows the online icon set just above, so that
        // block must run first; offline rows draw an index starting at 1, which keeps "Online
        // Now!" for online players.
        if (Experiments.NextGameAutoPopup != 0)
        {
            if(onlineIcon.activeSelf)
            {
                playerStatus.text = statusTypes2[0];
            }
            else
            {
                playerStatus.text = statusTypes2[PSUtil.getRandomIntInRange(1, statusTypes2.Length)];
            }
        }
        else
        {
            playerStatus.text = statusTypes1[PSUtil.getRandomIntInRange(0, statusTypes1.Length)];
        }


        // LoadAll runs again on a reused panel during repopulation, so these cached ids are
        // overwritten and later selection toggles use the new refid.
        refid = info.refId;
        fbId = info.fbId;
        pName = info.name;

        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refid, fbId, pName);
    }
    
    private bool isPlayerOnline(string oppRefId)
    {
        ProfileData profileData = ProfileManager.GetProfileData(oppRefId);
        return profileData != null && profileData.isOnline();
    }

    public void PanelClicked()
    {
        int index = this.transform.GetSiblingIndex();
        // The visible selected marker decides the toggle direction; because the shared set is a
        // HashSet, adding an id twice or removing an absent id changes nothing.
        if (selected.activeSelf == true)
        {
            selected.SetActive(false);
            deselected.SetActive(true);
            FtueListScreen.SelectedPlayerInfo.Remove(refid);
        }
        else
        {
            selected.SetActive(true);
            deselected.SetActive(false);
            FtueListScreen.SelectedPlayerInfo.Add(refid);
        }
    }

    public void Selected(int index)
    {
        selected.SetActive(true);
        deselected.SetActive(false);
        FtueListScreen.SelectedPlayerInfo.Add(refid);
    }

    public void Deselected()
    {
        selected.SetActive(false);
        deselected.SetActive(true);
        FtueListScreen.SelectedPlayerInfo.Remove(refid);
    }
    
}
