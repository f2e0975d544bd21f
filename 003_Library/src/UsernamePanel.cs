/*
 * Fills one search-result row from a ProfileData, a phone Contact or a JSONObject record, setting
 * the name, status line, online marker, avatar and button actions. The screen the row appears on,
 * read from the screen manager, becomes the tracking label passed with clicks.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class UsernamePanel : MonoBehaviour {

	[Space]
	[Header("PUBLIC_GAMEOBJECT_REFERENCES")]

	public TMP_Text pName;
	public TMP_Text status;
	public TMP_Text nameLetter;
	public Image playerImage;
	public Button playButton;
	public Button panelButton;
	public GameObject onlineImage;

	private string playerName;
	private string playerStatus;
	private string curScreen;
	private string track_o;
	private string track_f;
	private string track_g;

	/// <summary>
	/// obj must be non-null and exactly one of the three types, compared by exact type. For any
	/// other type nothing is rebound, and the name and status texts take the previous row's values.
	/// Listeners are cleared first because panels are reused.
	/// </summary>
	public void init(object obj) {
		string track_f = "";
		// Value 4 maps to "create" and 7 to "friends". Otherwise the topmost tweened screen is
		// checked, so an overlay reports the screen behind it.
		if (PSScreenManager.ScreenManagerCurrentScreen == 4) {
			curScreen = "create";
			track_f = "create_screen";
		}
		else if (PSScreenManager.ScreenManagerCurrentScreen == 7) {
			curScreen = "friends";
			track_f = "friend_screen";
		}
		else {
			//And if its a modal or other overlay, figure out whats behind it
			if (PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen))) {
				curScreen = "create";
				track_f = "create_screen";
			}
			else if (PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen))) {
				curScreen = "friends";
				track_f = "friend_screen";
			}
		}

		ProfileData pd = null;
		Contact c = null;
		JSONObject b = null;

		playButton.onClick.RemoveAllListeners();
		panelButton.onClick.RemoveAllListeners();

		if (obj.GetType() == typeof(ProfileData)) {
			pd = (ProfileData) obj;
			playerName = Util.GetTrimmedName(pd.Name,16);
			if (pd.isOnline()) {
				playerStatus = "Online Now!";
				onlineImage.SetActive(true);
			}
			else {
				playerStatus = Util.GetTime(pd.LastSync);
				onlineImage.SetActive(false);
			}

			if (FriendsDataManager.TypeOfFriend(pd.RefId).Equals("friends")) {
				track_g = "friends";
			}
			else {
				track_g = "player";

			}

			// Each button gets two listeners, one opening the profile card and one sending click
			// tracking. The lambdas capture the local track_f computed above.
			playButton.onClick.AddListener (delegate {
				SoundController.data.playTap();
				UIController.instance.ShowProfileCard(pd, null, 0, "search", track_f, track_g);
			});


			panelButton.onClick.AddListener (delegate {
				SoundController.data.playTap();
				UIController.instance.ShowProfileCard(pd, null, 0, "search", track_f, track_g);
			});

			playButton.onClick.AddListener (delegate 
				{
               SendPanelClickTracking();
			});
			panelButton.onClick.AddListener (delegate 
				{
               SendPanelClickTracking();
			});


			LoadImage.instance.LoadLocalImage(playerImage, nameLetter, pd.RefId, pd.FbId, pd.Name);
		}
		else if (obj.GetType() == typeof(Contact)) {
			c = (Contact) obj;
			playerName = Util.GetTrimmedName(c.name, 16);
			playerStatus = "From Contacts!";
			onlineImage.SetActive(false);
            // Only the play button acts for contacts; the panel button stays without listeners
            // after the clearing above.
            playButton.onClick.AddListener(delegate {UIController.instance.CreateNewGameWithContact(c, "search", curScreen, "contacts", null); });
			Track.TrackCounter("dialog", "", "", "search_results", "contacts", curScreen, "", "", "");
			LoadImage.instance.LoadLocalContactImage(playerImage, nameLetter, "cna", c.phoneNo, c.name);
		}
		else if (obj.GetType() == typeof(JSONObject)) {
			b = (JSONObject) obj;
			playerName = b.GetField("n").str;
			// "lp" is a numeric string parsed as a 64-bit value for the relative time; "n" gives
			// the name and "r" the profile id looked up below.
			playerStatus = Util.GetTime(Convert.ToInt64(b.GetField("lp").str));
			onlineImage.SetActive(false);
			ProfileData pd1 = ProfileManager.GetProfileData(b.GetField("r").str);
			// Buttons and avatar are set only when that profile is held locally.
			if (pd1 != null) {
				playButton.onClick.AddListener (delegate {
					UIController.instance.ShowProfileCard(pd1, null, 0, "", "", "");
				});

				panelButton.onClick.AddListener (delegate {
					UIController.instance.ShowProfileCard(pd1, null, 0, "", "", "");
				});

				LoadImage.instance.LoadLocalImage(playerImage, nameLetter, pd1.RefId, pd1.FbId, pd1.Name);
			}
		}
		pName.text = Util.getFirstName(playerName, true);
		status.text = playerStatus;

	}
    private void SendPanelClickTracking()
    {
        Track.TrackCounter("dialog", "", "", "search_results", "play", curScreen, "", "", "");
    }
}
