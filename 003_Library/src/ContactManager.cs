/*
 * Loads the device contact list from a text file, keeps it in memory, and uses it for search,
 * suggested contacts and invites. Load reads the file once, or again when
 * LoadContactListInBackGround forces it, and MakeContactList parses the text into contactList.
 * MakeDynamicContactList filters that list by name prefix in a coroutine and pushes the result to
 * ContactScroll. GetPriorityContacts picks suggested contacts, preferring photos and favourites,
 * and the invite methods send the current game's share message by WhatsApp or SMS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using System.ComponentModel;

public class ContactManager : MonoBehaviour
{
    public static ContactManager instance;
    /// <summary>
    /// Raw text of the contact file; once it is non-empty, Load does not read the file again.
    /// </summary>
    string fileData;
    public List<Contact> contactList;
    public List<Contact> dynamicList;
    public string filename;
    public string iosFilePath;
    int permissionStatus = -1;
    private const int PERMISSION_STATUS_AUTHORISED = 1;
    private const int PERMISSION_STATUS_NOT_AUTHORISED = 0;
    public bool changedFromDeclineToAccept = false;
    public int contactIndex;
    public int maxRangeForContactSurfacing = 10;
    public int minRangeForContactSurfacing = 0;
    /// <summary>
    /// loadTried lets Load run only once; forceLoad allows one more run and is cleared by that run.
    /// </summary>
    bool loadTried = false;
    bool forceLoad = false;
    public delegate void callback();
    public callback OnDynamicLinkGenerationFinished;
    public List<Contact> ContactList { get { return contactList; } }

    public Contact priorityContact;
    void Awake()
    {
        instance = this;
        contactList = new List<Contact>();
        dynamicList = new List<Contact>();
        fileData = "";
        // Android uses a fixed file name that CheckIfFileExists looks for in two folders; iOS uses
        // a full path saved by SetContactFilePath.
        if (Application.platform == RuntimePlatform.Android)
        {
            filename = "contactInfo.txt";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filename = PlayerPrefs.GetString("IOSFILEPATH");
            if (string.IsNullOrEmpty(filename))
            {
                filename = "";
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        ContactListSurfacing();
        // Random.Range with int arguments excludes the upper bound, so the defaults give a value
        // from 0 to 9.
        contactIndex = UnityEngine.Random.Range(minRangeForContactSurfacing, maxRangeForContactSurfacing);
    }

    public bool CheckIfFileExists()
    {
        // On iOS, an empty saved path falls back to the path set this session by
        // SetContactFilePath.
        if (Application.platform == RuntimePlatform.IPhonePlayer && string.IsNullOrEmpty(filename))
        {
            filename = iosFilePath;
        }
        fileData = fileData.Trim();
        if (Application.platform == RuntimePlatform.Android)
        {
            // The INTERNAL_PATH folder is tried first, then persistentDataPath; a file in either
            // one returns true.
            if (PlayerPrefs.HasKey("INTERNAL_PATH"))
            {
                if (File.Exists(PlayerPrefs.GetString("INTERNAL_PATH") + "/" + filename))
                {
                    return true;
                }
            }
            if (File.Exists(Application.persistentDataPath + "/" + filename))
            {
                return true;
            }
        }
        else
        {
            if (File.Exists(filename))
            {
                return true;
            }
        }
        return false;
    }

    public void Load()
    {
        // Without forceLoad, every call after the first returns at once, even if the first call
        // found nothing.
        if (loadTried && !forceLoad)
        {
            return;
        }
        loadTried = true;
        forceLoad = false;
        if (Application.platform == RuntimePlatform.IPhonePlayer && string.IsNullOrEmpty(filename))
        {
            filename = iosFilePath;
        }
        fileData = fileData.Trim();
        // Cached text is reused, so a forced reload does not re-read or re-parse a file that
        // already gave data.
        if (string.IsNullOrEmpty(fileData))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                fileData = Util.LoadTextFromFile(filename, true);
                MakeContactList(fileData);
            }
            else if (File.Exists(filename))
            {
                fileData = File.ReadAllText(filename);
                MakeContactList(fileData);
            }
            else
            {
                // On non-Android platforms a missing file ends the load here, before the
                // permission fetch below.
                return;
            }
        }
        // If the text is still empty and permission is granted, contacts are fetched from the
        // device through Util.FetchContacts.
        if (string.IsNullOrEmpty(fileData))
        {
            bool permissionStatus = Util.CheckIfContactPermissionGranted();
            if (permissionStatus)
            {
                changedFromDeclineToAccept = true;
                Util.FetchContacts();
            }
        }
        else
        {
            Debug.Log("Contacts data loaded");
        }
    }



    /// <summary>
    /// Parses records separated by ";;" whose fields are separated by "::", in the order phone,
    /// name, favourite flag. E.g. "111::Ann::1;;222::Bob::0" gives two contacts. A record with more
    /// than three fields is skipped here; one with fewer, such as the empty piece after a trailing
    /// ";;", is skipped by AddContactToTheContactList. Contacts are appended to contactList, which
    /// is not cleared first.
    /// </summary>
    public void MakeContactList(String fileData)
    {
        string[] kvPairs = fileData.Split(new string[] { ";;" }, StringSplitOptions.None);
        for (int i = 0; i < kvPairs.Length; i++)
        {
            string[] objArr = kvPairs[i].Split(new string[] { "::" }, StringSplitOptions.None);
            if (objArr.Length > 3)
            {
                continue;
            }
            AddContactToTheContactList(objArr);
        }
    }

    void AddContactToTheContactList(string[] objArr)
    {
        if (objArr.Length < 3)
        {
            return;
        }
        string phoneNo = "";
        string name = "";
        string isFavourite = "";
        phoneNo = objArr[0];
        name = objArr[1];
        isFavourite = objArr[2];
        Contact c = new Contact(phoneNo, name, isFavourite);
        if (!contactList.Contains(c))
        {
            contactList.Add(c);
        }
    }

    public void MakeDynamicContactList(string searchText)
    {
        dynamicList.Clear();
        // Stops a build still waiting for its first frame, and any other coroutine on this
        // component, so only the latest search fills dynamicList.
        StopAllCoroutines();
        StartCoroutine(StartListCreation(searchText));
    }

    IEnumerator StartListCreation(string searchText)
    {
        yield return null;
        string name = "";
        for (int i = 0; i < contactList.Count; i++)
        {
            Contact obj = contactList[i];
            name = obj.name;
            // Case-insensitive prefix match on the name; an empty search matches every contact.
            if (name.ToLower().StartsWith(searchText.ToLower()))
            {
                dynamicList.Add(obj);
            }
        }
        if(ContactListScreen.instance != null)
        {
            // With no matches ContactScroll is not called, so it keeps showing its previous rows.
            if(dynamicList.Count == 0)
            {
            }
            else
            {
                // The Contact overload of OnItemCountChangeRequested sorts a copy of dynamicList
                // before showing it.
                ContactListScreen.instance.contactScrollPanel.GetComponent<ContactScroll>().OnItemCountChangeRequested(dynamicList.Count, dynamicList);
            }
        }
    }

    public void SendWhatsAppInvite()
    {
        string shareMessage = GetShareMessage();
        int platform = PSUtil.GetPlatform();
        Util.SendWhatsAppMessageDirectly(shareMessage, GameController.currentGame.GetOpponentInfo()["fid"]);
        OnDynamicLinkGenerationFinished = null;
        Game.UpdateWeeklyQuestTaskProgress(4);
        Game.UpdateWeeklyQuestTaskProgress(19);
        Game.QuestUpdateInProgress = false;
    }

    string GetShareMessage()
    {
        string link = "";
        if (isShortDynamicLinkGenerated(GameController.currentGame))
        {
            link = GameController.currentGame.DynamicLink;
        }
        else
        {
            link = GameController.currentGame.DynamicLongLink;
        }
        if (GameController.currentGame.TurnCount == 1)
        {
            KeyValuePair<string, string> wordPlayedScorePair = GameController.currentGame.GetWordScoreForLastPlayedTurn(GameController.currentGame.GetSelfInfo());
            string wordPlayed = wordPlayedScorePair.Key;
            string scoreEarned = wordPlayedScorePair.Value;
            if (!MultiPlayerGame.IsWordMovePlayed(wordPlayed))
            {
                link = "I played my move. It’s your turn to play now.\nDownload Wordwars to continue our game!\nLink: " + link;
            }
            else
            {
                wordPlayed = "\"" + wordPlayed + "\"";
                link = "I just played the word %WORD% for %SCORE% points.\nDownload Word Wars to play your turn!\nLink: " + link;
                link = link.Replace("%WORD%", wordPlayed);
                link = link.Replace("%SCORE%", scoreEarned);
            }
        }
        else
        {
            link = "I played my move. It’s your turn to play now.\nDownload Wordwars to continue our game!\nLink: " + link;
        }
        return link;
    }

    bool isShortDynamicLinkGenerated(MultiPlayerGame mp)
    {
        if (string.IsNullOrEmpty(mp.DynamicLink))
        {
            return false;
        }
        else return true;
    }

    public void LoadContactListInBackGround(RunWorkerCompletedEventHandler r, bool forceLoad = false)
    {
        // Stored before the worker starts, so Load sees the flag when it runs on the worker.
        this.forceLoad = forceLoad;
        BackgroundWorker w = new BackgroundWorker();
        // DoWork runs Load on a background thread; r runs after Load finishes, and the contact
        // screen passes ShowContactList as r.
        w.DoWork += new DoWorkEventHandler(LoadContacts);
        w.RunWorkerCompleted += r;
        w.RunWorkerAsync();
    }

    void LoadContacts(object sender, DoWorkEventArgs e)
    {
        Load();
    }

    public void SetPermissionStatus(string status)
    {
        int permission_status = -2;
        // int.TryParse writes directly into the permissionStatus field, storing 0 when status is
        // not an integer.
        int.TryParse(status, out permissionStatus);
        switch (permission_status)
        {
            case 0: permissionStatus = PERMISSION_STATUS_NOT_AUTHORISED;
                break;
            case 2: permissionStatus = PERMISSION_STATUS_NOT_AUTHORISED;
                break;
            case 1: permissionStatus = PERMISSION_STATUS_AUTHORISED;
                break;
            case 3: permissionStatus = PERMISSION_STATUS_AUTHORISED;
                break;
        }
    }

    public void OpenSettingsPage()
    {
        Util.OpenSettingsPage();
    }

    public void OpenWhatsApp(string phoneNumber)
    {
        string tempPhoneNumber = phoneNumber;
        string someOtherText = "HI";
        // The phone number and text are escaped with Util.MyEscapeURL before they go into the
        // WhatsApp send URL's query string.
        tempPhoneNumber = Util.MyEscapeURL(tempPhoneNumber);
        someOtherText = Util.MyEscapeURL(someOtherText);
        string url = "https://api.whatsapp.com/send?phone=" + tempPhoneNumber + "&text=" + someOtherText;
        Application.OpenURL(url);
    }

    public void SetContactFilePath(string filePath)
    {
        iosFilePath = filePath;
        // Saved to PlayerPrefs so that Awake restores it as filename on the next launch.
        PlayerPrefs.SetString("IOSFILEPATH", filePath);
        PlayerPrefs.Save();
    }

    public void ContactListSurfacing()
    {
        priorityContact = null;
        List<Contact> l = GetPriorityContacts(1);
        if(l.Count > 0)
        {
            priorityContact = l[0];
        }
    }

    /// <summary>
    /// Picks up to count contacts to suggest. Without contact permission it returns an empty list;
    /// otherwise it calls Load and makes up to three passes, each shuffling and walking the list:
    /// favourites with photos, then any contact with a photo, then favourites. Names in
    /// openGameRidMap or already picked are skipped, and each pick lowers count, so later passes
    /// run only while slots remain. E.g. with count 1, no favourites with photos and one contact
    /// with a photo, the second pass takes that contact and the third pass is skipped.
    /// </summary>
    public List<Contact> GetPriorityContacts(int count)
    {
        List<Contact> l = new List<Contact>();

        List<string> addedNames = new List<string>();
        List<string> tempAddedName = new List<string>();
        bool permissionStatus = Util.CheckIfContactPermissionGranted();
        bool permissionCheckForFileDataDone = false;
        if (permissionStatus && !permissionCheckForFileDataDone)
        {
            Load();
            permissionCheckForFileDataDone = true;
        }
        if (!permissionStatus || !permissionCheckForFileDataDone)
        {
            return l;
        }
        else
        {
            if (count > 0)  //Contact with image and fav
            {
                int i = 0;
                // temp is the same list object as contactList, not a copy.
                List<Contact> temp = instance.ContactList;
                int count1 = temp.Count;
                PSUtil.Shuffle(temp);
                Contact c = null;
                while (i < count1 && count > 0)
                {
                    c = temp[i];
                    bool hasPhoto = LoadImage.instance.CheckForContactPhoto(c.phoneNo);
                    if (!UIController.instance.openGameRidMap.Contains(c.name) && !addedNames.Contains(c.name)
                        && !tempAddedName.Contains(c.name))
                    {
                        if (hasPhoto && c.isFavourite == "1")
                        {
                            count--;
                            addedNames.Add(c.name);
                            tempAddedName.Add(c.name);
                            l.Add(c);
                        }
                    }
                    ++i;
                }
            }

            if (count > 0)  //Contact with image
            {
                


                int i = 0;
                List<Contact> temp = instance.ContactList;
                int count1 = temp.Count;
                PSUtil.Shuffle(temp);
                Contact c = null;
                while (i < count1 && count > 0)
                {
                    c = temp[i];
                    bool hasPhoto = LoadImage.instance.CheckForContactPhoto(c.phoneNo);
                    if (!UIController.instance.openGameRidMap.Contains(c.name) && !addedNames.Contains(c.name)
                        && !tempAddedName.Contains(c.name))
                    {
                        if (hasPhoto)
                        {
                            count--;
                            addedNames.Add(c.name);
                            tempAddedName.Add(c.name);
                            l.Add(c);
                        }
                    }
                    ++i;
                }
            }

            if (count > 0)  //Contact with fav
            {
                int i = 0;
                List<Contact> temp = instance.ContactList;
                int count1 = temp.Count;
                PSUtil.Shuffle(temp);
                Contact c = null;
                while (i < count1 && count > 0)
                {
                    c = temp[i];
                    bool hasPhoto = LoadImage.instance.CheckForContactPhoto(c.phoneNo);
                    if (!UIController.instance.openGameRidMap.Contains(c.name) && !addedNames.Contains(c.name)
                        && !tempAddedName.Contains(c.name))
                    {
                        if (c.isFavourite == "1")
                        {
                            count--;
                            addedNames.Add(c.name);
                            tempAddedName.Add(c.name);
                            l.Add(c);
                        }
                    }
                    ++i;
                }
            }

            // Fallback when no pass picked anyone: the first count entries in the list's current
            // order, without the open-game, photo or favourite checks. It applies only when there
            // are more contacts than count.
            if (l.Count == 0 && contactList.Count > count)
            {
                l = contactList.GetRange(0, count);
            }
            return l;
        }
    }

    public void SendSmsInvites(List<ContactModel> contacts)
    {
        // Numbers are joined with "," on Android and "; " elsewhere; e.g. 111 and 222 give
        // "111,222" on Android.
        string separator = "; ";
        StringBuilder sb = new StringBuilder();
        if(PSUtil.GetPlatform() == PSUtil.PS_PLATFORM_ANDROID)
        {
            separator = ",";
        }
        foreach (ContactModel c in contacts)
        {
            sb.Append(c.contact.phoneNo);
            sb.Append(separator);
        }
        // Drops the trailing separator. contacts must be non-empty: with no entries the start
        // index is negative and Remove throws ArgumentOutOfRangeException.
        sb.Remove(sb.Length - separator.Length, separator.Length);
        Util.SendTextMessage(GetShareMessage(), sb.ToString());
    }
}
