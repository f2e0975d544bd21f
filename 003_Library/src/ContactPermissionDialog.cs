/*
 * Decides when to offer connecting contacts and schedules the offer's next appearance.
 * CheckAndShowDialog allows it only for the experiment group, after at least MIN_MOVES turns, with
 * ymList present and empty, and once the stored next-surfacing time has passed. Each Initialize
 * pushes that time further out. Continue then opens ContactListDialog when permission is already
 * granted, or requests permission otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using System.Collections.Generic;
using WellaLor;

public class ContactPermissionDialog : PopupScreen
{
    public static ContactPermissionDialog instance;

    public List<GameObject> botProfileFrames;
    public static List<string> botRefIds = new List<string>
    {
         "%BOT%_17", "%BOT%_B15",
         "%BOT%_51", "%BOT%_46",
         "%BOT%_B7", "%BOT%_B8"
    };

    public const int MIN_MOVES = 50;

    public void Start()
    {
        instance = this;
        // In each frame, child 1 holds the picture and child 0 the label, and botRefIds needs at
        // least as many entries as botProfileFrames.
        for (int i = 0; i < botProfileFrames.Count; i++)
        {
            Image profileTexture = botProfileFrames[i].transform.GetChild(1).GetComponent<Image>();
            var refText = botProfileFrames[i].transform.GetChild(0).GetComponent<TMP_Text>();
            var botInfo = Util.GetAnyBotInfo(botRefIds[i]);
            LoadImage.instance.LoadLocalImage(profileTexture, refText, botRefIds[i], botInfo["pic"], botInfo["name"], "");
        }
    }

    public static bool CheckAndShowDialog()
    {
        bool showDialog = false;
        if (Experiments.ContactsSurfacing == 1)
        {
            if (Game.TotalTurnCount >= MIN_MOVES)
            {
                if (UIController.ymList != null && UIController.ymList.Count == 0)
                {
                    // With no stored time yet, the first eligible check shows the dialog at once.
                    if (PlayerPrefs.HasKey("CONTACT_DIALOG_NEXT_SURFACING"))
                    {
                        int nextSurfacingTime = PlayerPrefs.GetInt("CONTACT_DIALOG_NEXT_SURFACING");
                        // Shows once the current timestamp has reached the stored time.
                        if ((PSUtil.GetCurrentTimestamp() - nextSurfacingTime) >= 0)
                        {
                            showDialog = true;
                        }
                    }
                    else
                    {
                        showDialog = true;
                    }
                }
            }
        }
        return showDialog;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        int surfacingCount = 0;
        if (PlayerPrefs.HasKey("CONTACT_DIALOG_SURFACING_COUNT"))
        {
            surfacingCount = PlayerPrefs.GetInt("CONTACT_DIALOG_SURFACING_COUNT");
        }
        surfacingCount = surfacingCount + 1;
        // The wait grows by one day per showing. The first showing sets the next time 4 days ahead
        // (345600 seconds), the second 5 days ahead, and so on.
        int nextSurfacingTime = (int)PSUtil.GetCurrentTimestamp() + ((surfacingCount + 3) * 24 * 60 * 60);
        PlayerPrefs.SetInt("CONTACT_DIALOG_NEXT_SURFACING", nextSurfacingTime);
        PlayerPrefs.SetInt("CONTACT_DIALOG_SURFACING_COUNT", surfacingCount);
        PlayerPrefs.Save();
        Track.TrackCounter("dialog", "", "", "contacts_prompt", "view", "", "", "", "");
        return base.Initialize(parameters);
    }

    public void Continue()
    {
        Track.TrackCounter("dialog", "", "", "contacts_prompt", "continue", "", "", "", "");
        if (Util.CheckIfContactPermissionGranted())
        {
            Hide();
            UIController.instance.ShowContactListDialog();
        }
        else
        {
            Util.RequestForContactPermission(24);
        }
    }

    public void Close()
    {
        CheckHide();
    }

    public override void DoBeforeHide()
    {
        Track.TrackCounter("dialog", "", "", "contacts_prompt", "close", "", "", "", "");
        // ContactListDialog resets the same value when it hides.
        Util.screenToShowForContacts = 21;
    }

}
