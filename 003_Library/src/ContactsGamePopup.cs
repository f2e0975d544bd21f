/*
 * Popup that suggests playing with one contact. Initialize takes a Contact as its first parameter,
 * and Init shows that contact's name and photo and wires the two buttons. The player can start a
 * game with the contact, open the contact book, or decline; declining hides the popup and starts a
 * random-opponent game from the current screen.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System;
using WellaLor;

public class ContactsGamePopup : PopupScreen
{
    public Image contactImage;
    public TMP_Text contactNameLetter;
    public TMP_Text contactName;
    public Button playWithContactButton;
    public Button viewContactsButton;
    public Image overlay;
    public GameObject panel;
    Contact priorityContact;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Any other first parameter skips Init, leaving the previous contact and listeners in
        // place.
        if((parameters.Length > 0) && (parameters[0] is Contact))
        {
            Init((parameters[0] as Contact));
        }
        return base.Initialize(parameters);
    }
    public void Init(Contact c)
    {
        priorityContact = c;
        contactName.text = c.name;
        LoadImage.instance.LoadLocalContactImage(contactImage, contactNameLetter, "", priorityContact.phoneNo, priorityContact.name);
        // Listeners are cleared before adding, so reopening the popup does not stack handlers.
        playWithContactButton.onClick.RemoveAllListeners();
        viewContactsButton.onClick.RemoveAllListeners();
        playWithContactButton.onClick.AddListener(PlayWithContact);
        viewContactsButton.onClick.AddListener(ShowContactScreen);
    }
    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, overlay);
    }
    public void PlayWithContact()
    {
        Track.TrackCounter("dialog", "", "", "contacts_random", "play", "permission");
        // Without internet a notice is shown and no game is created.
        if(!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif(string.Empty, "noInternet");
            return;
        }
        // The source tag is "create_screen" from the create screen and "main" everywhere else.
        string screen = "main";
        if (Util.CurScreen == UIController.CREATE_SCREEN_ID)
        {
            screen = "create_screen";
        }
        UIController.instance.CreateNewGameWithContact(priorityContact, "contacts_random", screen, "contacts");
    }
    public void ShowContactScreen()
    {
        string screen = "game";
        if (Util.CurScreen == UIController.CREATE_SCREEN_ID)
        {
            screen = "create";
        }
        Track.TrackCounter("dialog", "", "", "contacts_random", "contacts", "permission", screen);
        UIController.instance.ContactBookOptionClicked(string.Empty);
    }
    public void NotNowClicked()
    {
        Track.TrackCounter("dialog", "", "", "contacts_random", "not_now", "permission");
        SoundController.data.playTap();
        
        // The popup hides before the random game starts. The create and friend screens start that
        // game with their own tags; all other screens start it through MpGameList.
        CheckHide();
        if (Util.CurScreen == UIController.CREATE_SCREEN_ID)
        {
            UIController.instance.StartRandomGame("create_screen", "create", false, false, "random_opponent", "create_screen", false);
        }
        else if (Util.CurScreen == UIController.FRIEND_SCREEN_ID)
        {
            UIController.instance.StartRandomGame("friend_screen", "create", false, false, "random_opponent", "friend_screen", false);
        }
        else
        {
            MpGameList.instance.StartRandomOpponentGame(false);
        }
    }
    public override void OutroAnimation(Action outroCallback)
    {
        // outroCallback runs once the close animation completes.
        AnimationManager.Style.CloseSlideupPopupNew(panel, overlay).OnComplete(outroCallback.Invoke);
    }    
}
