/*
 * Contacts pop-up that slides in over an overlay and lets the player either open the contact
 * permission flow or skip it. Awake fills the user picture or name letter once per instance. The
 * contacts button tracks the click, runs the screen manager's back action, shows the permission
 * screen, and sends the actual request 0.2 seconds later. The skip button hides the pop-up and
 * starts a random-opponent game chosen by the current screen.
 */
using System;
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


///<summary>
///Description : Script for contacts pop-up screen.
///</summary>
public class ContactsPopup : PopupScreen
{

    public Image userImage;
    public TMP_Text userNameLetter;

    public GameObject panel;
    public Image overlay;

    void Awake()
    {
        // Runs in Awake, so the image is requested once when the object is created, not on every
        // show.
        LoadImage.instance.LoadLocalImage(
            userImage,
            userNameLetter,
            UserWrapper.SyncId, UserWrapper.FbId,
            Game.Name
        );
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, overlay);
    }

    public void ContactsOptionClicked()
    {
        Track.TrackCounter("dialog", "", "", "contacts_random", "contacts", "no_permission", "", "", "");

        SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
        UIController.instance.ShowContactPermissionScreen();
        // The delay lets the permission screen come up before the request runs, and nameof keeps
        // the call valid if the method is renamed.
        Invoke(nameof(RequestContactPermission), .2f);
    }

    private void RequestContactPermission()
    {
        Util.RequestForContactPermission(21);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The caller's callback runs only when the close tween completes, so whatever follows the
        // hide waits for the slide-down.
        AnimationManager.Style.CloseSlideupPopupNew(panel, overlay).OnComplete(outroCallback.Invoke);
    }

    public void NotNowClicked()
    {
        Track.TrackCounter("dialog", "", "", "contacts_random", "not_now", "no_permission", "", "", "");
        SoundController.data.playTap();
        // The pop-up is asked to hide before the game is started.
        CheckHide();

        // If game opened from create game screen then random opponent game
        // If game opened from friends screen... random opponent game from there
        // Else from mplist screen.. random game on my turn
        if (Util.CurScreen == 4)
        {
            UIController.instance.StartRandomGame("create_screen", "create",
                false, false, "random_opponent", "create_screen");
        }
        else if (Util.CurScreen == 7)
        {
            UIController.instance.StartRandomGame("friend_screen", "create",
                false, false, "random_opponent", "friend_screen");
        }
        else
        { MpGameList.instance.StartRandomOpponentGame(); }
    }


    public void BackClicked()
    {
        // Unlike the other buttons, nothing is tracked and no game is started here.
        SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
    }
}
