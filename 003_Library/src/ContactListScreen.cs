/*
 * Screen that lists the phone contacts and filters them with a search box. On enable, if
 * ContactManager finds a contact file, it shows a loading overlay and asks ContactManager to load
 * contacts on a background worker; ShowContactList then hides the overlay and reveals the scroll
 * panel. Typing stores the text and schedules ContactManager.MakeDynamicContactList half a second
 * later, which fills ContactScroll with the matches. Leaving the screen clears the search.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.ComponentModel;
using frame8.Logic.Misc.Visual.UI;
using WellaLor;

public class ContactListScreen : TweenedScreen
{
    public static ContactListScreen instance;
    public GameObject contactScrollPanel;
    public WELREREN.WELRERENInputField searchInputfieldV2;
    public string search_Text;
    public UnityEngine.UI.Button crossButton;
    GameObject screen;
    /// <summary>
    /// Static, so it can be read and set through LastScreen without an instance.
    /// </summary>
    private static int lastScreen;
    List<Contact> contactList;
    public static int LastScreen
    {
        get
        {
            return lastScreen;
        }
        set
        {
            lastScreen = value;
        }
    }
    void Awake()
    {
        instance = this;
        screen = this.gameObject;
        contactList = new List<Contact>();
    }
    void OnEnable()
    {
        if (ContactManager.instance.CheckIfFileExists())
        {
            searchInputfieldV2.OnTextChanged += OnTextChanged;
            if(contactList != null && contactList.Count > 0)
            {
                contactScrollPanel.SetActive(true);
            }
            // Moved to last sibling so the overlay draws above the other children of its parent.
            UIController.instance.loadingIconScreen.transform.SetAsLastSibling();
            UIController.instance.loadingIconScreen.SetActive(true);
            UIController.instance.loadingText.text = "Creating Contact List";
            // With forceLoad false, ContactManager.Load reads the file only on its first run, so
            // later visits reuse the list already built.
            ContactManager.instance.LoadContactListInBackGround(new RunWorkerCompletedEventHandler(ShowContactList), false);
        }
        crossButton.onClick.AddListener(ResetInputField);
        Track.TrackCounter("dialog", "", "", "contacts", "view");
    }
    void OnDisable()
    {
        searchInputfieldV2.text = string.Empty;
        searchInputfieldV2.OnTextChanged -= OnTextChanged;
    }

    public void BackButtonClicked()
    {
        SoundController.data.playTap();
        // Forces a rebuild with an empty search, so the full list is queued before the screen goes
        // back.
        MakeDynamicList(true);
        Track.TrackCounter("dialog", "", "", "contacts", "back");
        PSScreenManager.BackActionOnFocus();
    }

    public override void DoBeforeHide()
    {
        ResetInputField();
        contactScrollPanel.SetActive(false);
    }

    void ResetInputField()
    {
        searchInputfieldV2.text = string.Empty;
        search_Text = string.Empty;
        crossButton.gameObject.SetActive(false);
    }

    public void OnTextChanged(string text)
    {
        search_Text = text;
        MakeDynamicList(false);
        if (string.IsNullOrEmpty(text))
        {
            crossButton.gameObject.SetActive(false);
        }
        else
        {
            crossButton.gameObject.SetActive(true);
        }
    }

    public void MakeDynamicList(bool forceMakeList)
    {
        if (forceMakeList)
        {
            search_Text = string.Empty;
        }
        // Debounce: each call cancels the pending build, so quickly typing "ann" triggers a single
        // build 0.5 s after the last key, for "ann" only.
        if (IsInvoking("CallDynamicListMaker"))
        {
            CancelInvoke("CallDynamicListMaker");
        }
        Invoke("CallDynamicListMaker", 0.5f);
    }

    void CallDynamicListMaker()
    {
        // Reads search_Text when the timer fires rather than when it was scheduled, so the latest
        // text is used.
        ContactManager.instance.MakeDynamicContactList(search_Text);
    }

    public void SearchButtonV2Clicked()
    {
        SoundController.data.playTap();
        searchInputfieldV2.text = "";
    }

    public void ToggleCrossButton()
    {
        string text = searchInputfieldV2.text;
        if (string.IsNullOrEmpty(text))
        {
            crossButton.gameObject.SetActive(false);
        }
        else
        {
            crossButton.gameObject.SetActive(true);
        }
    }

    public void InputFieldCloseButtonClicked()
    {
        searchInputfieldV2.text = string.Empty;
    }

    void ShowContactList(object sender, RunWorkerCompletedEventArgs e)
    {
        UIController.instance.loadingIconScreen.SetActive(false);
        // Takes the same list object that ContactManager holds, not a copy.
        contactList = ContactManager.instance.ContactList;
        if (contactList != null && contactList.Count > 0)
        {
            ContactListScreen.instance.contactScrollPanel.SetActive(true);
        }        
    }
}
