/*
 * Lets the player look up another player by id and open a profile card for them, or share their
 * own id. OnEnable hooks the native keyboard's submit to SearchClicked, and OnDisable unhooks it.
 * SearchClicked validates the input, shows the loading screen, registers ShowProfileCard with
 * ProfileManager and schedules CheckForResponse three seconds later. Whichever of a profile or the
 * timeout arrives first hides the loading screen, and that visibility is the only flag marking a
 * search as pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchRefId : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and deactivated by Hide, so it points at the most recently awakened screen.
    /// </summary>
    public static GameObject screen;

    public static SearchRefId instance;
    public Text refId;
    public GameObject errorMsg;
    public InputField searchField;
    string searchId;
    private readonly string SERVER_ERROR = "We could not find this user id. Please try again.";
    private readonly string EMPTY_REFID_ERROR = "Please enter a user id.";
    private readonly string OWN_REFID_ERROR = "You can’t start a game with yourself. Please try another user id.";

    public GameObject profileCardPrefab;
    public GameObject profileCardPanel;

    void Awake()
    {
        instance = this;
        screen = gameObject;
    }
    void OnEnable()
    {
        // Pressing submit on the native keyboard runs the same search as the button.
        NativeEditBox.OnSubmit += SearchClicked;
        Track.TrackCounter("dialog", "", "", "search_refid", "view", "", "", "", "");
        refId.text = "Your User id: " + UserWrapper.SyncId;
        errorMsg.SetActive(false);
    }

    void OnDisable()
    {
        NativeEditBox.OnSubmit -= SearchClicked;
    }

    public void ShareClicked()
    {
        // PlayerPrefs.GetString returns an empty string when the key is absent, so a missing link
        // is shared as empty text.
        string link = PlayerPrefs.GetString("SHARE_REFID_DYNAMIC_LINK");
        var stringBuilder = new System.Text.StringBuilder();

        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "search_refid", "share", "", "", "", "");
        // iOS puts the link inside the message, Android passes it separately, and any other
        // platform shares nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            stringBuilder.Append("Let's play Words Wars. My user id is ").Append(UserWrapper.SyncId).Append(". Click here to get started.").Append("\n").Append(link);
            IOSBridge.ShareText(stringBuilder.ToString());
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            stringBuilder.Append("Let's play Words Wars. My user id is ").Append(UserWrapper.SyncId).Append(". Click here to get started.");
            Util.shareText(link, stringBuilder.ToString(), "create_screen");
        }
    }

    public void SearchClicked()
    {
        searchField.GetComponent<NativeEditBox>().HideKeyboard();

        SoundController.data.playTap();
      
        Track.TrackCounter("dialog", "", "", "search_refid", "search", "", "", "", "");

        // Lowercased before every check, so the own-id check is an exact match of this lowercased
        // text against SyncId.
        searchId = searchField.text.ToLower();
        if (searchId == "")
            ShowError(EMPTY_REFID_ERROR);
        else if (searchId == UserWrapper.SyncId)
            ShowError(OWN_REFID_ERROR);
		else if (Util.hasSpecialCharacters(searchId))
			ShowError(SERVER_ERROR);
		else if (!UIController.instance.CheckForInternet(false))
			UIController.instance.ShowInPlayNotif("", "noInternet");
		else
        {
            errorMsg.SetActive(false);
            UIController.instance.loadingText.text = "Searching...";
            UIController.instance.loadingIconScreen.SetActive(true);

            // Removing before adding keeps a single subscription even after repeated searches.
            ProfileManager.getOnlineSingleStatusCallback -= ShowProfileCard;
            ProfileManager.getOnlineSingleStatusCallback += ShowProfileCard;

            // After three seconds, CheckForResponse reports failure if the loading screen is still
            // shown.
            Invoke("CheckForResponse", 3f);

            // A non-null result is shown at once; a null one leaves the outcome to the callback or
            // the timeout.
            ProfileData pd = ProfileManager.GetProfileData(searchId, true);
            if (pd != null)
            {
                ShowProfileCard(pd);
            }

        }
    }


    public void ShowProfileCard(ProfileData oppPd)
    {
        // Hiding the loading screen here turns the pending CheckForResponse into a no-op.
        UIController.instance.loadingIconScreen.SetActive(false);

        ProfileManager.getOnlineSingleStatusCallback -= ShowProfileCard;
        if (oppPd == null)
            ShowError(SERVER_ERROR);
        else
        {
            var profileCard = PSScreenManager.ShowPopup<ProfileCard>(false);
            profileCard.Show(oppPd, "search_refid");
            Hide();
        }
    }

    public void CheckForResponse()
    {
        if (UIController.instance.loadingIconScreen.activeSelf)
        {
            ProfileManager.getOnlineSingleStatusCallback -= ShowProfileCard;
            ShowError(SERVER_ERROR);
        }
    }

    public void CancelClicked()
    {
        SoundController.data.playTap();
        
        Track.TrackCounter("dialog", "", "", "search_refid", "cancel", "", "", "", "");
        Hide();
    }
    public void Hide()
    {
        searchField.text = "";
        screen.SetActive(false);
    }

    public void ShowError(string message)
    {
        // Hiding the loading screen also ends the pending state, so the timeout cannot report a
        // second error.
        UIController.instance.loadingIconScreen.SetActive(false);
        errorMsg.GetComponent<Text>().text = message;
        errorMsg.SetActive(true);
    }
}
