/*
 * Lists the device contacts not yet registered so the player can invite one or several of them to
 * a new game. Init asks ContactManager to load contacts in the background behind a loading screen,
 * and the completion callback copies them into ContactModel entries, preselects the first three
 * and reveals the scroll panel. Typing in the search field restarts a half-second timer whose
 * coroutine filters the entries by name prefix and hands the result to ContactScroll. The public
 * static selectedContacts list holds the chosen contacts when PlaySelected or PlaySingle hands off
 * to CreateNewGameCNA, and UpdateSelected keeps that list and the play button in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using WellaLor;

public class ContactListDialog : TweenedScreen
{

    /// <summary>
    /// Set in Start, and StartListCreation reaches the scroll panel through it.
    /// </summary>
    public static ContactListDialog instance;

    /// <summary>
    /// Static so it outlives the dialog; both Start and GenerateLocalContactList clear it.
    /// </summary>
    public static List<ContactModel> selectedContacts;

    public TMP_Text header, buttonText;

    public Button playNowButton;

    public GameObject contactScrollPanel, crossButton;

    public WELREREN.WELRERENInputField searchInputfieldV2;
    private string searchText = "";

    int lastScreen;

    private List<ContactModel> _contactsList;

    public List<ContactModel> ContactsList
    {
        get { return _contactsList; }
    }


    public void Start()
    {
        instance = this;
        _contactsList = new List<ContactModel>();
        selectedContacts = new List<ContactModel>();
    }

    /// <summary>
    /// Init runs only when the caller passes a parameter, and that first parameter must be a bool
    /// force-reload flag or the cast throws.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            Init((bool)parameters[0]);
        }
        return base.Initialize(parameters);
    }

    public void Init(bool forceLoad = false)
    {
        // When the contacts file is missing, nothing is loaded and no search handler is attached;
        // only the view is tracked.
        if (ContactManager.instance.CheckIfFileExists())
        {
            // Paired with the unsubscribe in DoBeforeHide so that repeated opens do not stack
            // handlers.
            searchInputfieldV2.OnTextChanged += OnTextChanged;
            UIController.instance.loadingIconScreen.transform.SetAsLastSibling();
            UIController.instance.loadingIconScreen.SetActive(true);
            UIController.instance.loadingText.text = "Creating Contact List";
            // ShowContactList runs when the background load completes, and it hides the loading
            // screen shown here.
            ContactManager.instance.LoadContactListInBackGround(ShowContactList, forceLoad);
        }

        Track.TrackCounter("dialog", "", "", "contacts_list", "view", "", "", "", "");
    }


    public void PlaySelected()
    {
        Track.TrackCounter("dialog", "", "", "contacts_list", "play_selected", selectedContacts.Count.ToString(), "", "", "");
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Hide();
        UIController.instance.CreateNewGameCNA("contacts");
    }

    public void PlaySingle(ContactModel contact)
    {
        Track.TrackCounter("dialog", "", "", "contacts_list", "play", "", "", "", "");
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // Replaces any multi-selection so the game is created with exactly this contact.
        selectedContacts.Clear();
        selectedContacts.Add(contact);
        Hide();
        UIController.instance.CreateNewGameCNA("contacts");
    }

    public void Back()
    {
        PSScreenManager.BackActionOnFocus();
    }

    public void NotNow()
    {
        Back();
    }

    public override void DoBeforeHide()
    {
        // Cancels a pending debounced rebuild so that it cannot run after the dialog starts
        // hiding.
        if (IsInvoking("CallDynamicListMaker"))
        {
            CancelInvoke("CallDynamicListMaker");
        }
        ResetInputField();
        Util.screenToShowForContacts = 21;
        searchInputfieldV2.OnTextChanged -= OnTextChanged;
    }

    private void ShowContactList(object sender, RunWorkerCompletedEventArgs e)
    {
        UIController.instance.loadingIconScreen.SetActive(false);
        GenerateLocalContactList();
        if (ContactManager.instance.ContactList != null && ContactManager.instance.ContactList.Count > 0)
        {
            // The count comes from the full loaded list, not from the filtered view.
            header.text = ContactManager.instance.ContactList.Count.ToString() + " contacts not yet on Word Wars";
            contactScrollPanel.SetActive(true);
        }
    }

    public void GenerateLocalContactList()
    {
        // Rebuilds from scratch, and because selectedContacts is cleared too, any earlier picks
        // are lost.
        _contactsList.Clear();
        selectedContacts.Clear();
        bool select = true;
        // Sorts ContactManager's own list in place, so the new order is visible to every other
        // reader of that list.
        ContactManager.instance.ContactList.Sort(Contact.CompareContacts);
        for (int i = 0; i < ContactManager.instance.ContactList.Count; i++)
        {
            _contactsList.Add(new ContactModel
            {
                contact = ContactManager.instance.ContactList[i],
                refId = "cna",
                fbId = ContactManager.instance.ContactList[i].phoneNo,
                isSelected = select
            });
            // Entries 0, 1 and 2 are created selected and registered through UpdateSelected, and
            // after index 2 the flag turns false so later entries start unselected. With five
            // contacts the button reads "PLAY SELECTED (3)"; with two contacts it reads "(2)".
            if (i <= 2)
            {
                UpdateSelected(_contactsList[i]);
                if (i == 2)
                {
                    select = false;
                }
            }
        }
    }

    /// <summary>
    /// Shows the clear button only while the search field holds text.
    /// </summary>
    public void ToggleCrossButton()
    {
        string text = searchInputfieldV2.text;
        if (string.IsNullOrEmpty(text))
        {
            crossButton.SetActive(false);
            return;
        }
        crossButton.SetActive(true);
    }

    public void ResetInputField()
    {
        searchInputfieldV2.text = string.Empty;
        searchText = string.Empty;
        ToggleCrossButton();
    }

    public void OnTextChanged(string text)
    {
        searchText = text;
        MakeDynamicList(false);
        ToggleCrossButton();
    }

    /// <summary>
    /// Debounces the search: each call cancels the pending rebuild and schedules a new one 0.5
    /// seconds later, so fast typing triggers a single rebuild after the pause. Passing true clears
    /// the query so the full list is shown.
    /// </summary>
    public void MakeDynamicList(bool forceMakeList)
    {
        if (forceMakeList)
        {
            searchText = string.Empty;
        }
        CancelInvoke("CallDynamicListMaker");
        Invoke("CallDynamicListMaker", 0.5f);
    }

    private void CallDynamicListMaker()
    {
        StartCoroutine(StartListCreation(searchText));
    }

    /// <summary>
    /// Waits one frame, then keeps the entries whose name starts with the query, ignoring case. An
    /// empty query keeps every entry, and "an" matches "Anna" and "ANDY" but not "Dan".
    /// </summary>
    IEnumerator StartListCreation(string searchText)
    {
        yield return null;
        string name = "";
        var dynamicList = new List<ContactModel>();
        for (int i = 0; i < _contactsList.Count; i++)
        {
            var c = _contactsList[i].contact;
            name = c.name;
            if (name.ToLower().StartsWith(searchText.ToLower()))
            {
                dynamicList.Add(_contactsList[i]);
            }
        }
        dynamicList.Sort(ContactModel.CompareContactModel);
        instance.contactScrollPanel.GetComponentInChildren<ContactScroll>().OnItemCountChangeRequested(dynamicList.Count, dynamicList);
    }

    /// <summary>
    /// Brings the shared list in line with the contact's isSelected flag without adding duplicates.
    /// It then refreshes the button count and disables the button when nothing is chosen.
    /// </summary>
    public void UpdateSelected(ContactModel contact)
    {
        if (contact.isSelected)
        {
            if (!selectedContacts.Contains(contact))
            {
                selectedContacts.Add(contact);
            }
        }
        else
        {
            if (selectedContacts.Contains(contact))
            {
                selectedContacts.Remove(contact);
            }
        }
        buttonText.text = "PLAY SELECTED (" + selectedContacts.Count.ToString() + ")";
        if (selectedContacts.Count == 0)
        {
            playNowButton.interactable = false;
        }
        else
        {
            playNowButton.interactable = true;
        }
    }
}
