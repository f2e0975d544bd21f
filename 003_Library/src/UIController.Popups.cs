/*
 * Gathers the main UI controller's helpers for popups, screen navigation, sharing and some
 * bookkeeping. Most public methods are button or screen entry points. They set Util.CurScreen,
 * play a tap sound, send Track counters and ask PSScreenManager for a screen or popup. Whether the
 * contacts, quest and best-match contact popups may surface is decided from counters and
 * timestamps kept in PlayerPrefs. Bot nudges keep theirs in Game fields, so each check method is
 * paired with a show or update method that writes the same keys. Game lookups walk the ymList,
 * tmList, mlGameList and compGameList collections held by the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Auth;
using Firebase.Analytics;
using DG.Tweening;
using UnityEngine.Events;

public partial class UIController : MonoBehaviour
{
	/// <summary>
	/// Coroutine that loads an image file, encodes it as JPG and posts it with the next and current
	/// profile picture names. The Game profile fields change only when the server call completes
	/// without error. Game.UploadPhoto is reset on the missing-image path and on a completed
	/// upload; after a request error it keeps its value.
	/// </summary>
	public IEnumerator UploadPhoto(string filename)
	{
		WWWForm form = new WWWForm();
		Texture2D tex = Util.LoadImageFromFile(filename);
		byte[] imageData = null;
		if (tex != null)
		{
			imageData = tex.EncodeToJPG();
		}
		// A null here covers both a file that could not be loaded (tex stayed null) and an encode
		// that produced nothing.
		if (imageData == null)
		{
			PSUtil.ThrowException("Profile photo to upload doesn't exist.");
			// Both flags are cleared before the coroutine ends, so a later upload attempt is not
			// blocked by this one.
			Game.uploadPhotoInProgress = false;
			Game.UploadPhoto = false;
			yield break;
		}

		form.AddBinaryData("upload", tex.EncodeToJPG());
		// The form carries two names: the one to store the new picture under, and the one
		// currently in use.
		form.AddField("filename", Game.GetNextProfilePicName());
		form.AddField("oldfilename", Game.GetCurrentProfilePicName());

		WWW w = new WWW(Constants.GAME_SERVER_UPLOAD, form);
		// Suspends the coroutine until the request finishes; the in-progress flag is cleared right
		// after, whatever the outcome.
		yield return w;
		Game.uploadPhotoInProgress = false;
		Util.ShowMessage("DEBUG:: Image upload complete!");
		if (w.error != null)
		{
			Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
		}
		else
		{
			// Success needs both full upload progress and a finished request. Any other result
			// leaves the profile fields untouched.
			if (w.uploadProgress == 1.0f && w.isDone)
			{
				Debug.Log("Photo upload succesfull");
				Game.LocalProfilePicPath = filename;
				// The local path and picture id advance only after the server accepted the file,
				// and syncToServer(true) then pushes the new id.
				Game.ProfilePic = Game.GetNextProfilePicId();
				Game.syncToServer (true);
				Game.UploadPhoto = false;
			}
		}
	}
	

	/// <summary>
	/// Builds the one-line status for a game tile from the viewer's seat and the last turn's word
	/// and score. The pair "0"/"0" means no move has been recorded, "-1" a pass and "-2" a swap.
	/// Any other word is shown upper-cased with its score. Example: word "cat" and score "12",
	/// played by the viewer, gives "You played CAT for 12 points".
	/// </summary>
	public static string SetLastPlayedString(MultiPlayerGame obj)
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		string usedWord = "";
		string wordScore = "";

		Dictionary<string, string> lastPlayedMeta = obj.GetLastPlayedPlayerMeta();
		KeyValuePair<string, string> wordScoreMap = obj.GetWordScoreForLastPlayedTurn(lastPlayedMeta);
		usedWord = wordScoreMap.Key;
		wordScore = wordScoreMap.Value;

		// Copied so the game-over branch can decrement it without changing obj.TurnCount.
		int displayTurnCount = obj.TurnCount;

		if (obj.GameOver)
		{
            // Example: TurnCount 2 becomes 1, which takes the "GAME OVER" branch before any status
            // code is checked.
            displayTurnCount--;
            if (displayTurnCount == 0 || displayTurnCount == 1)
            {   // check the terminating condition on server
                result.Append("GAME OVER");
            }
            else {
			// The win codes depend on seat. Player 1 wins on 1, -4 or -6, the other seat on 2, -3
			// or -5, and every other status reads "GAME OVER".
			if (UserWrapper.SyncId == obj.Player1RefId)
			{
					if (obj.GameStatus == 1 || obj.GameStatus == -4 || obj.GameStatus == -6)
					{
						result.Append("YOU WON!");
					} else
					{
						result.Append("GAME OVER");
					}
			} else
			{
					if (obj.GameStatus == 2 || obj.GameStatus == -3 || obj.GameStatus == -5)
					{
						result.Append("YOU WON!");
					} else
					{
						result.Append("GAME OVER");
					}
			}
            }
        }
		else
		{
			// The viewer's seat chooses whose info supplies the opponent's name. Player 1 reads
			// Player2Info["nm"], and the other seat reads Player1Info["nm"].
			if (UserWrapper.SyncId == obj.Player1RefId)
			{
				// When the viewer made the last move the text uses "You"; otherwise it names the
				// opponent by first name.
				if (obj.LastPlayedBy == UserWrapper.SyncId)
				{
					if (usedWord == "0" && wordScore == "0")
					{
						result.Append("It's opponent's turn to play");
					}
					else if(usedWord == (-1).ToString())
					{
						result.Append("You Passed your turn");
					}
					else if(usedWord == (-2).ToString())
					{
						result.Append("You used Swap");
					}
					else
					{
						result.Append("You played ").Append(usedWord.ToUpper()).Append(" for ").Append(wordScore).Append(" points");
					}
				}
				else
				{
					// No recorded move while the opponent was last to act means the turn now
					// belongs to the viewer.
					if (usedWord == "0" && wordScore == "0")
					{
						result.Append("It's your turn to play");
					}
					else if(usedWord == (-1).ToString())
					{
						result.Append(Util.getFirstName(obj.Player2Info["nm"], true)).Append(" Passed their turn");
					}
					else if(usedWord == (-2).ToString())
					{
						result.Append(Util.getFirstName(obj.Player2Info["nm"], true)).Append(" used Swap");
					}
					else
					{
						result.Append(Util.getFirstName(obj.Player2Info["nm"], true)).Append(" played ").Append(usedWord.ToUpper()).Append(" for ").Append(wordScore).Append(" points");
					}

				}
			}
			else
			{
				// Mirrors the Player 1 branch with the seats swapped.
				if (obj.LastPlayedBy == UserWrapper.SyncId)
				{
					if (usedWord == "0" && wordScore == "0")
					{
						result.Append("It's opponent's turn to play");
					}
					else if(usedWord == (-1).ToString())
					{
						result.Append("You Passed your turn");
					}
					else if(usedWord == (-2).ToString())
					{
						result.Append("You used Swap");
					}
					else
					{
						result.Append("You played ").Append(usedWord.ToUpper()).Append(" for ").Append(wordScore).Append(" points");
					}
				}
				else
				{
					if (usedWord == "0" && wordScore == "0")
					{
						result.Append("It's your turn to play");
					}
					else if(usedWord == (-1).ToString())
					{
						result.Append(Util.getFirstName(obj.Player1Info["nm"], true)).Append(" Passed their turn");
					}
					else if(usedWord == (-2).ToString())
					{
						result.Append(Util.getFirstName(obj.Player1Info["nm"], true)).Append(" used Swap");
					}
					else
					{
						result.Append(Util.getFirstName(obj.Player1Info["nm"], true)).Append(" played ").Append(usedWord.ToUpper()).Append(" for ").Append(wordScore).Append(" points");
					}

				}

			}
		}

		return result.ToString();
	}

    /// <summary>
    /// Removes itself from FriendsSyncComplete once no friends, open-game or completed-game sync is
    /// running and the app has loaded; otherwise it stays subscribed and runs again on the next
    /// sync.
    /// </summary>
    public void CheckAndSendOnlinePlayerList()
    {
        if (!FriendsDataManager.friendsSyncInProgess && appLoaded && !openGameSyncInProgress && !compGameSyncInProgress) {
            FriendsDataManager.FriendsSyncComplete -= CheckAndSendOnlinePlayerList;
        }
    }

    /// <summary>
    /// Shows the word-of-the-day dictionary screen unless the force-upgrade popup takes over. When
    /// opened from settings it passes no word and skips the view counter. The footer counter is
    /// sent in both cases.
    /// </summary>
    public void ShowWotdScreen(bool showWotdinGameBoard = false, bool fromSettings = false)
    {
		if (CheckAndShowForceUpgradePopup())
			return;

        Util.CurScreen = 19;

        SoundController.data.playTap();
        if (showWotdinGameBoard)
        {
            // Activates the board's dictionary canvas before the screen is shown when the
            // dictionary is opened from inside a game.
            GameController.data.dictionaryCanvas.SetActive(true);
        }
        if (fromSettings)
        {
            PSScreenManager.ShowScreen<DictionaryScreen>(null, "", true);
        } else
        {
            PSScreenManager.ShowScreen<DictionaryScreen>(WOTDManager.Wotd, "", true);
            Track.TrackCounter("dialog", "", "", "dictionary", "view", "wotd");
        }
        Track.TrackCounter("main", "footer", "game", "wotd");
    }

    public void TriggerRepeatingCheckForLogin()
    {
        // Invoke schedules one call of CheckForLogin after 10 seconds; CancelLoginChecks cancels
        // it by the same method name, so renaming CheckForLogin breaks both string references.
        Invoke("CheckForLogin", 10);
    }

    public void CheckForLogin()
    {
        User.CheckLoginStatus();
    }

    public void CancelLoginChecks()
    {
        CancelInvoke("CheckForLogin");
    }

    public bool CheckAndShowForceUpgradePopup()
    {
		// Returns true after showing the popup so callers such as ShowWotdScreen can stop before
		// opening anything else.
		if (Runtime.CheckForForceUpgrade)
        {
            PSScreenManager.ShowPopup<ForceUpgrade>();
            return true;
        }
        return false;
    }

    private void CheckAndShowCharityRewardClaimPopup()
    {
        // Unsubscribes before checking, so one subscription to OnApplicationResumed leads to at
        // most one check.
        GameEvents.OnApplicationResumed -= CheckAndShowCharityRewardClaimPopup;
        if(CanShowCharityRewardClaimPopup)
        {
            PSScreenManager.ShowPopup<CharityRewardClaimPopup>();
        }
    }

    public bool CanShowCharityRewardClaimPopup
    {
        get
        {
            // All four must hold: the shown counter is at most CharityMaxCounter, the reward is
            // unclaimed, the donate button was tapped and the experiment value is 1.
            return LocalSessionDataManager.CharityPopupShownCounter <= Runtime.CharityMaxCounter &&
           !Game.CharityRewardClaimed &&
           LocalSessionDataManager.CovidCharityDonateButtonTapped &&
           Experiments.CharityPopup == 1;
        }
    }

    /// <summary>
    /// Returns the first game in ymList that is a home-invite FNA game, or null if ymList is null,
    /// empty or has none; the loop breaks on the first hit, so the count is 0 or 1.
    /// </summary>
    public MultiPlayerGame CheckIfFNAGameIsPresent()
    {
        MultiPlayerGame fnaTourneyGame = null;
        int mpTourneyCount = 0;
        if (ymList != null && ymList.Count > 0) {
            MultiPlayerGame mpGame = null;
            for (int i = 0; i < ymList.Count; ++i) {
                mpGame = ymList[i];
                if (mpGame.isHomeInviteFNAGame()) {
                    fnaTourneyGame = mpGame;
                    mpTourneyCount++;
                    break;
                }
            }
        }

        if (mpTourneyCount > 0) {
            return fnaTourneyGame;
        }

        return null;
    }


    public void ContactBookOptionClicked(string c = "")
    {
        // With no caller label, one is derived from the current screen: 2 gives "game", 4
        // "create", 7 "friends", 30 "leaderboard". Other screens leave it empty for tracking.
        if (string.IsNullOrEmpty(c))
        {
            if (Util.CurScreen == 2)
            {
                c = "game";
            }
            else if (Util.CurScreen == 4)
            {
                c = "create";
            }
            else if (Util.CurScreen == 7)
            {
                c = "friends";
            }
            else if (Util.CurScreen == 30)
            {
                c = "leaderboard";
            }
        }

        HideKeyboard();
        if (UserNamePanel != null)
        {
            // An open username panel is closed first, then the create panel (screen 4) or the
            // friend list (screen 7) is restored beneath it.
            if (UserNamePanel.activeSelf)
            {
                HideUserNameScreen();
                if (Util.CurScreen == 4)
                {
                    CreateScreen.instance.ShowCreateGamePanel();
                }
                else if(Util.CurScreen == 7){
                    FriendsScreen.RaiseShowFriendListPanelEvent();
                }
            }
        }

        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", c, "contacts", "", "", "", "","");
        bool hasPermission = true;
        hasPermission = Util.CheckIfContactPermissionGranted();
        int trackingClient = PSUtil.GetTrackingClient();
        // With permission, an existing contact cache file at ContactManager.instance.filename
        // opens the contact list directly. Without the file, permission is requested again with
        // 21. Without permission, the permission screen is shown.
        if (hasPermission)
        {
            if (System.IO.File.Exists(ContactManager.instance.filename))
            {
                ShowContactScreen();
            }
            else
            {
                // 21 is the same value ShowContactScreen compares against
                // Util.screenToShowForContacts.
                Util.RequestForContactPermission(21);
            }
        }
        else if(hasPermission && ContactManager.instance.ContactList.Count == 0)
        {
            ShowContactPermissionScreen();
        }
        else {
            ShowContactPermissionScreen();
        }
    }

    public void ShowContactPermissionScreen()
    {
        int trackingClient = PSUtil.GetTrackingClient();
        // Util.CurScreen is set to 20 only after the popup has been requested.
        PSScreenManager.ShowPopupImmediate<ContactPermissionScreen>();
        Util.CurScreen = 20;
        Track.TrackCounter("dialog", "", "", "contacts_ftue", "view", "", "", "", "");


    }

    public void ShowContactScreen(string refreshScreen = "")
    {
        // Records the permission as granted before anything else. The contact list opens only when
        // screenToShowForContacts is 21; any other value shows nothing.
        Util.contactsPermGranted = 1;
        int screenToSHow = Util.screenToShowForContacts;
        if (screenToSHow == 21)
        {
            Util.CurScreen = 21;
            PSScreenManager.ShowScreen<ContactListScreen>();
        }

    }

    public void StartInviteGame(string trackF = "")
    {

        // An existing home-invite FNA game is resumed rather than starting a second one.
        MultiPlayerGame fnaGame = CheckIfFNAGameIsPresent();
        if (fnaGame == null)
        {
            CreateNewGameFNA(trackF);
        }
        else
        {
            ContinueGame(fnaGame);
        }


    }

    public MultiPlayerGame FindMpGameToLaunchFromChatNotif(string oppRefId)
    {
        MultiPlayerGame mpGame = null;
        List<MultiPlayerGame> list = null;
        int count = 0;
        // ymList is searched first and tmList only when that found nothing, so a match in ymList
        // wins. Null or empty lists are skipped, and the result is null when neither list matches.
        if (ymList != null && ymList.Count > 0)
        {
            list = ymList;
            count = ymList.Count;
            mpGame = MpGameWithRefidMatch(list, count, oppRefId);
        }

        if (mpGame == null && tmList != null && tmList.Count > 0)
        {
            list = tmList;
            count = tmList.Count;
            mpGame = MpGameWithRefidMatch(list, count, oppRefId);
        }

        return mpGame;
    }

    /// <summary>
    /// Linear search on opponent ref id. mpGame is reset to null after each miss, so the result is
    /// null when nothing matches. mpListCount bounds the loop and must not exceed the list's count.
    /// </summary>
    public MultiPlayerGame MpGameWithRefidMatch(List<MultiPlayerGame> mpList, int mpListCount, string oppRefId)
    {
        MultiPlayerGame mpGame = null;
        for (int i = 0; i < mpListCount; ++i)
        {

            mpGame = mpList[i];
            if (mpGame.GetOpponentRefId().Equals(oppRefId))
            {
                break;
            }
            mpGame = null;

        }
        return mpGame;
    }

    public string GetPnameFromRefId(string oppRefid)
    {
        string oppName = string.Empty;
        // Unlike FindMpGameToLaunchFromChatNotif there is no null check here, so ymList and tmList
        // must both exist. tmList is searched only when ymList gave no name, and the result is an
        // empty string when neither matches.
        int count = ymList.Count;
        MultiPlayerGame mpGame = null;
        for (int i = 0; i < count; ++i)
        {
            mpGame = ymList[i];
            if (mpGame.GetOpponentRefId().Equals(oppRefid))
            {
                oppName = mpGame.GetOpponentName();
                break;
            }
        }
        if (string.IsNullOrEmpty(oppName))
        {
            count = tmList.Count;
            for (int j = 0; j < count; ++j)
            {
                mpGame = tmList[j];
                if (mpGame.GetOpponentRefId().Equals(oppRefid))
                {
                    oppName = mpGame.GetOpponentName();
                    break;
                }
            }

        }

        return oppName;
    }

    public void OpenBestMatchCarousel(int panelIndex)
    {
        HideKeyboard();

        string sectionId = "";
        string screen = "";
        string miniGameGame = string.Empty;
        // Screen 2 is tracked as "game"; every other screen, not only create, is tracked as
        // "create".
        if (Util.CurScreen == 2)
        {
            screen =  "game";
        }
        else
        {
            screen = "create";
        }
        // The section label follows the panel: the contacts card is split by permission state. The
        // mini-games card counts only while an event is live, and then also sends a scroll-view
        // counter naming "word_strike".
        if (panelIndex == ContactManager.instance.contactIndex)
        {
            if (Util.CheckIfContactPermissionGranted()) {
                sectionId = "contacts";
            } else
            {
                sectionId = "contacts_permission";
            }
        }
        else if (panelIndex == EventsDataManager.BestMatchCardIndex && EventsDataManager.IsAnyEventLive())
        {
            sectionId = "mini_games";
            miniGameGame = "word_strike";
            Track.TrackCounter("dialog", "", "", "bm_scroll_view", sectionId, miniGameGame);
        }

        Track.TrackCounter("main", "footer", screen, "best_match", sectionId, miniGameGame);
        Track.TrackCounter("dialog", "", "", "bm_scroll_view", "view");

        SoundController.data.playTap();

        // The carousel opens at the given panelIndex.
        PSScreenManager.ShowPopupImmediate<BestMatchCarouselPopup>(panelIndex);
    }

    /// <summary>
    /// Decides whether the random contacts popup may appear. Keys are seeded with zeros on the
    /// first call, then each call while fewer than 3 popups were shown adds one to
    /// RANDOM_CLICK_COUNT. It returns true only when total turns reach 10, more than 172800 has
    /// passed since the last showing and this is at least the fourth counted call. ShowContactPopup
    /// then records the showing.
    /// </summary>
    public bool CheckForContactsPopup()
    {
        int contactPopupCounter = 0;
        int randomPopupCounter = 0;
        string contactsPopupLastShown = "0";
        int trackType = 0;
        if (!PlayerPrefs.HasKey("CONTACTS_POPUP_COUNT"))
        {
            PlayerPrefs.SetInt("RANDOM_CLICK_COUNT", randomPopupCounter);
            PlayerPrefs.SetInt("CONTACTS_POPUP_COUNT", contactPopupCounter);
            PlayerPrefs.SetString("CONTACTS_POPUP_LAST_SHOWN", contactsPopupLastShown);
            PlayerPrefs.Save();
        }
        else
        {
            contactPopupCounter = PlayerPrefs.GetInt("CONTACTS_POPUP_COUNT");
            randomPopupCounter = PlayerPrefs.GetInt("RANDOM_CLICK_COUNT");
            contactsPopupLastShown = PlayerPrefs.GetString("CONTACTS_POPUP_LAST_SHOWN");
        }
        // CONTACTS_POPUP_TYPE stores whether permission was granted at the last check. A change
        // from 0 to granted resets the stored counters, but the locals read above keep their
        // earlier values for the rest of this call.
        if (Util.CheckIfContactPermissionGranted() && PlayerPrefs.HasKey("CONTACTS_POPUP_TYPE"))
        {
            trackType = PlayerPrefs.GetInt("CONTACTS_POPUP_TYPE");
            if (trackType == 0)
            {
                PlayerPrefs.SetInt("RANDOM_CLICK_COUNT", 0);
                PlayerPrefs.SetInt("CONTACTS_POPUP_COUNT", 0);
                PlayerPrefs.SetString("CONTACTS_POPUP_LAST_SHOWN", "0");
            }
            PlayerPrefs.SetInt("CONTACTS_POPUP_TYPE", 1);
        }
        else {
            PlayerPrefs.SetInt("CONTACTS_POPUP_TYPE", 0);
        }
        PlayerPrefs.Save();

        if (contactPopupCounter < 3)
        {
            randomPopupCounter++;
            PlayerPrefs.SetInt("RANDOM_CLICK_COUNT", randomPopupCounter);

            long curTime = PSUtil.GetCurrentTimestamp();
            long lastShownTime = Convert.ToInt64(contactsPopupLastShown);
            // Example: lastShown "0", TotalTurnCount 12 and a stored click count of 3 that becomes
            // 4 here gives true. With permission, a priority contact must also exist.
            if (Game.TotalTurnCount >= 10 && curTime - lastShownTime > 172800L)
            {
                if (randomPopupCounter >= 4)
                {
                    // ShowContactPopup reads element 0 of the priority list, so with permission
                    // true is returned only when a first contact exists.
                    if (Util.CheckIfContactPermissionGranted ()) {
                        List<Contact> tempList = ContactManager.instance.GetPriorityContacts (1);
						if (tempList.Count == 0) {
							return false;
						}
						Contact tempCnt = tempList [0];
						if (tempCnt == null) {
							return false;
						}
                    }
                    return true;
                }
            }
        }
        else if (PlayerPrefs.HasKey("RANDOM_CLICK_COUNT"))
        {
            // After three showings the click count and last-shown keys are removed;
            // CONTACTS_POPUP_COUNT stays at 3 or more, so later calls take this branch and never
            // read them as numbers.
            PlayerPrefs.DeleteKey("RANDOM_CLICK_COUNT");
            PlayerPrefs.DeleteKey("CONTACTS_POPUP_LAST_SHOWN");
        }
        PlayerPrefs.Save();
        return false;
    }

    public void ShowContactPopup()
    {
        // Paired with CheckForContactsPopup: shows the contact-specific popup when permission
        // exists, otherwise the generic one. It then increments the shown count, stores the
        // current time as last shown and resets the click count to 0.
        long curTime = PSUtil.GetCurrentTimestamp();
        int contactPopupCounter = PlayerPrefs.GetInt("CONTACTS_POPUP_COUNT");
        string trackG = string.Empty;
        if (Util.CheckIfContactPermissionGranted())
        {
            // Takes the first priority contact without a count check, relying on
            // CheckForContactsPopup having confirmed one exists.
            Contact friend = ContactManager.instance.GetPriorityContacts(1)[0];
            PSScreenManager.ShowPopupImmediate<ContactsGamePopup>(friend);
            trackG = "permission";
        }
        else
        {
            PSScreenManager.ShowPopupImmediate<ContactsPopup>();
            trackG = "no_permission";
        }
        Track.TrackCounter("dialog", "", "", "contacts_random", "view", trackG);

        contactPopupCounter++;
        PlayerPrefs.SetString("CONTACTS_POPUP_LAST_SHOWN", curTime.ToString());
        PlayerPrefs.SetInt("CONTACTS_POPUP_COUNT", contactPopupCounter);
        PlayerPrefs.SetInt("RANDOM_CLICK_COUNT", 0);
    }

    public void ShowUserNameScreen(Transform parent, Dictionary<string,object> usernameProfileMap)
    {
        // An existing screen is reused after HidePanels(true) and reactivation; otherwise a new
        // one is instantiated from the prefab.
        if (usernameScreen != null)
        {
            usernameScreen.GetComponent<UsernameScreen>().HidePanels(true);
            usernameScreen.SetActive(true);
        } else
        {
            usernameScreen = Instantiate(UsernameScreenPrefabGetter);
        }

        // Reparented with worldPositionStays false and scale reset to one so it lays out in the
        // parent's space, then init receives the profile map.
        usernameScreen.transform.SetParent(parent, false);
        usernameScreen.transform.localScale = Constants.VECTOR3_ONE;
        usernameScreen.GetComponent<UsernameScreen>().init(usernameProfileMap);
    }

    public void ShowProfileCard(ProfileData pd, Transform parentTransform, int cardType = 0, string track_o = "", string track_f="", string track_g="", UnityAction playFunction = null, ProfileScreenV2.BottomButtonState bbs = ProfileScreenV2.BottomButtonState.PLAY, string source = "search")
    {
        // With no connection only the in-play notice is shown and no card opens.
        if (!CheckForInternet(false))
        {
            ShowInPlayNotif("", "noInternet");
            return;
        }
        HideKeyboard();
        // The popup is created first and init receives the data; note that init takes source
        // before playFunction and cardType.
        PSScreenManager.ShowPopupImmediate<ProfileCard>(false).init(pd, source, playFunction, cardType,"", track_o, track_f, track_g, bbs);
    }

    public void HideUserNameScreen()
    {
        HideKeyboard();
        // Acts only while the screen is active: it is hidden, its panels cleared, detached from
        // its parent and destroyed, so the next ShowUserNameScreen instantiates a fresh one.
        if (usernameScreen != null)
        {
            if (usernameScreen.activeSelf)
            {
                usernameScreen.SetActive(false);
                usernameScreen.GetComponent<UsernameScreen>().HidePanels(false);
                usernameScreen.transform.SetParent(null, false);
                Destroy(usernameScreen);
            }
        }
    }

    public void HideKeyboard()
    {
        // Only clears the create screen's search text, and only when that screen is the top
        // tweened screen; nothing else is done here.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)))
        {
            CreateScreen.instance.searchInputfield.text = "";
        }
    }

    public void OnInputFieldTouched()
    {
        Logger.Log(12, "Inputfield was touched");
        // Search-bar tracking is routed by screen: 4 goes to the create screen, 7 to the friends
        // screen, and other screens send nothing.
        if (Util.CurScreen == 4)
        {
            CreateScreen.instance.SendSearhBarTracking();
        }
        else if (Util.CurScreen == 7)
        {
            FriendsScreen.RaiseSendSearchBarTrackingEvent();
        }
    }


    public void BackButtonPressed(string value)
    {
    }

    public void ResetInputField(string value = "")
    {
        // The chat keyboard reset is raised when the first-time key is missing or equals 2.
        if (!PlayerPrefs.HasKey("CHAT_FIRST_TIME") || PlayerPrefs.GetInt("CHAT_FIRST_TIME") == 2)
        {
            ChatPanel.RaiseOnKeyboardReset();
        }
    }

    public HashSet<string> GetBestMatchRefids()
    {
        // Collects the "r" field of every best-match entry; a HashSet drops repeated ids.
        HashSet<string> refidSet = new HashSet<string>();
        for (int i = 0; i < BestMatchScroll.BestMatchList.Count; i++)
        {
            refidSet.Add(BestMatchScroll.BestMatchList[i].GetField("r").str);
        }
        return refidSet;
    }

    public MultiPlayerGame CheckForBotNudgeScheduling()
    {
        // The current timestamp is shifted by 28800 before use, and the shifted value is what gets
        // stored in Game.BotNudgeTime.
        long curTs = PSUtil.GetCurrentTimestamp() + 28800L;

        // Blocks a new nudge while a stored nudge time plus 86400 is still ahead of the shifted
        // time. Example: stored 1000, shifted now 50000, and 87400 > 50000 gives null.
        if (Game.BotNudgeTime > 0 && Game.BotNudgeTime + 86400L > curTs)
        {
            return null;
        }

        MultiPlayerGame nudgeGame = null;
        int nudgeCount = 3;
        // Picks the bot game with a real opponent id, at least one turn and the fewest nudges
        // below 3. The strict less-than keeps the earlier game on ties. Example: nudge counts 2,
        // 0, 1 select the game with 0.
        foreach (MultiPlayerGame IT in mlGameList)
        {
            if (IT.Bot && IT.GetOpponentRefId() != "%BOT%" && IT.TurnCount > 0 && IT.NudgeCount < nudgeCount)
            {
                nudgeGame = IT;
                nudgeCount = IT.NudgeCount;
            }
        }

        if (nudgeGame == null)
        {
            return null;
        }

        // The chosen game id and time are recorded so UpdateBotNudgeInfo can settle the nudge
        // later.
        Game.BotNudgeGameId = nudgeGame.GameId;
        Game.BotNudgeTime = curTs;

        return nudgeGame;
    }

    /// <summary>
    /// Settles a pending nudge once. Because BotNudgeTime was stored with the forward shift, the
    /// increment branch runs only after the real timestamp passes that moment. Earlier calls clear
    /// the time and cancel notification -10. Either way the pending id is cleared.
    /// </summary>
    public void UpdateBotNudgeInfo()
    {
        long curTs = PSUtil.GetCurrentTimestamp();
        if (!string.IsNullOrEmpty(Game.BotNudgeGameId))
        {
            if (curTs > Game.BotNudgeTime)
            {
                //Bot nudge successful -> Update local data
                foreach (MultiPlayerGame IT in mlGameList)
                {
                    // Only the first game with the matching id has its NudgeCount raised.
                    if (IT.GameId.Equals(Game.BotNudgeGameId))
                    {
                        IT.NudgeCount++;
                        break;
                    }
                }
            }
            else
            {
                //Bot nudge unsuccessful -> cancel notif
                Game.BotNudgeTime = 0;
                LocalNotification.CancelNotification(-10);
            }
            Game.BotNudgeGameId = "";
        }
    }

    //------------ IOS CHAT KEYBOARD HANDLERS-----------

    public void IosKeyboardShowCallback(string keyboardShown = "", int keyboardHeight = -1)
    {
        if (keyboardShown == "1")
        {
            if (PSScreenManager.IsTopBaseScreenOfType(typeof(ChatScreen)) || Util.CurScreen == 12)
            {
            }
        }
    }

    public void IosKeyboardHideCallback()
    {
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(ChatScreen)) || Util.CurScreen == 12)
        {
        }
    }
    //--------------IOS CHAT KEYBOARD HANDLERS ENDS------

    public string CreateRequestForChatMessage(MultiPlayerGame mpGame = null, int msgType = -1)
    {
        // Builds, but does not send, a chat push request URL. mpGame is dereferenced, so a game
        // must be passed despite the null default. The text is "<opponent name> : " plus a message
        // chosen by msgType 1, 2 or 3; any other type leaves only the prefix.
        string requestUrl = string.Empty;
        System.Text.StringBuilder chatMessage = new System.Text.StringBuilder();
        chatMessage.Append(mpGame.GetOpponentName());
        chatMessage.Append(" : ");

        if (msgType == 1)
        {
            chatMessage.Append("Hello!");
        }
        else if (msgType == 2)
        {
            chatMessage.Append(Library.Strings.MESSAGE_PLAY_FAST);
        }
        else if (msgType == 3)
        {
            chatMessage.Append("Hey! I'm waiting for your move! Play soon");
        }

        JSONObject metaData = new JSONObject();
        metaData.AddField("push_refid", UserWrapper.SyncId);
        metaData.AddField("message", chatMessage.ToString());
        metaData.AddField("oppName", mpGame.GetOpponentName());
        metaData.AddField("oppFbId", mpGame.GetOpponentInfo()["fid"]);

        JSONObject requestObj = new JSONObject();

        // The metadata is wrapped in the user info, then refid is overwritten with the opponent's
        // id as the push target.
        JSONObject data = UserWrapper.GetUserInfo(metaData);
        data.SetField("refid", mpGame.GetOpponentRefId());
        requestObj.AddField("d", data);
        requestObj.AddField("c", "game");
        requestObj.AddField("a", "chatPushNotif");

        requestUrl = ConnectionWrapper.Conn.GetRequestURL(Constants.GAME_SERVER, requestObj);
        return requestUrl;
    }



    //--------------Quest Features

    public void ShowQuestDescriptionPopup(WeeklyQuest currentQuest, bool fromQuestPanel = false)
    {
        PSScreenManager.ShowPopup<QuestDescription>(currentQuest, fromQuestPanel);
    }
    //--------------Quest Features end


    public void ShareWithScreenShot(Transform imagepointA, Transform imagepointB, Transform imagepointC, string shareto, string message, string imageName, string info, string dynamicLink = "", int shareType = -1, string trackG = "")
    {
        // An empty link falls back to the one stored under CONSTANT_DYNAMIC_LINK.
        if (string.IsNullOrEmpty(dynamicLink))
        {
            dynamicLink = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
        }
        string postfixURL = dynamicLink;
        // The token is the text after the first '=' in the dynamic link. A link without '=' gives
        // an empty token.
        string data = postfixURL.Split('=').Length > 1 ? postfixURL.Split('=')[1] : "";
        Debug.LogError("After splitting dynamic link. data is: " + data);
        // Each placeholder is replaced once. Example: imageName "a.png" and shareType 2 give
        // "aws=a.png" and "st=2".
        string url = "https://share.example/misc_web_server/wp_share?gid=10&aws=%AWS_PATH%&fb=%FIREBASE_TOKEN%&st=%TYPE%&in=%INFO%";
        url = url.Replace("%AWS_PATH%", imageName);
        url = url.Replace("%FIREBASE_TOKEN%", data);
        url = url.Replace("%TYPE%", shareType.ToString());
        url = url.Replace("%INFO%", info);
        Vector2 pictureSize;

        Vector2 poz1;
        Vector2 poz2;
        Vector2 poz3;

        int vertical;
        int horizontal;

        // On screen 3 the marker transforms are world positions converted through the board
        // camera; on other screens their positions are used as-is as screen coordinates.
        if (Util.CurScreen == 3)
        {
            Camera cam = CameraScale.instance._camera;
            poz1 = cam.WorldToScreenPoint(imagepointA.transform.position);
            poz2 = cam.WorldToScreenPoint(imagepointC.transform.position);
            poz3 = cam.WorldToScreenPoint(imagepointB.transform.position);

        }
        else
        {
            poz1 = imagepointA.transform.position;
            poz2 = imagepointC.transform.position;
            poz3 = imagepointB.transform.position;
        }

        // A to B gives the height and A to C the width, truncated to int. Example: A (100,200), B
        // (100,600), C (500,200) gives 400 by 400.
        vertical = (int)Vector2.Distance(poz1, poz3);
        horizontal = (int) Vector2.Distance(poz1, poz2);
        // A becomes the read rectangle's origin; ReadPixels measures from the bottom-left of the
        // screen, so A must be the lower-left marker.
        minimumBoardPoz = poz1;
        pictureSize = new Vector2(horizontal, vertical);
		Debug.LogError("Final message and url are : "+ message + url);

        // The pixel read is deferred to a coroutine rather than done in this call.
        StartCoroutine(CreateScreenShotImage(pictureSize, shareto, message, url, imageName, shareType, trackG));
    }

    IEnumerator CreateScreenShotImage(Vector2 pictureSize, string shareto, string message, string url, string imageName, int shareType = -1, string trackG = "")
    {
        // Waits for end of frame so ReadPixels copies a fully rendered frame.
        yield return new WaitForEndOfFrame();
        screenShot = new Texture2D((int)pictureSize.x, (int)pictureSize.y, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(new Rect(minimumBoardPoz, pictureSize), 0, 0, false);
        screenShot.Apply();
        // Sharing happens only in the upload callback, so the share link points at an image that
        // has been uploaded.
        UnityAction callback = () => Util.ShareTo(shareto, url, message, "", trackG);
        ConnectionWrapper.Conn.UploadScreenshot(screenShot, imageName, callback);
    }


    /// <summary>
    /// Builds the same share URL as ShareWithScreenShot but shares directly, with no capture or
    /// upload.
    /// </summary>
    public void ShareWithStaticImage(string shareto, string message, string imageName, string info, string dynamicLink = "", int shareType = -1, string trackG = "")
    {
        if (string.IsNullOrEmpty(dynamicLink))
        {
            dynamicLink = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
        }
        string postfixURL = dynamicLink;
        string data = postfixURL.Split('=').Length > 1 ? postfixURL.Split('=')[1] : "";
        Debug.LogError("After splitting dynamic link. data is: " + data);
        string url = "https://share.example/misc_web_server/wp_share?gid=10&aws=%AWS_PATH%&fb=%FIREBASE_TOKEN%&st=%TYPE%&in=%INFO%";
        url = url.Replace("%AWS_PATH%", imageName);
        url = url.Replace("%FIREBASE_TOKEN%", data);
        url = url.Replace("%TYPE%", shareType.ToString());
        url = url.Replace("%INFO%", info);
        string final_message = message;
        Util.ShareTo(shareto, url, final_message, "", trackG);
    }

    public void ShowBadgeScreen()
    {
        SoundController.data.playTap();

        PSScreenManager.ShowScreen<BadgeScreen>();
        Util.CurScreen = 23;
    }

    /// <summary>
    /// Returns true once per quest start: when the stored surfacing time is earlier than the
    /// current quest's StartTs. Example: stored "0" and StartTs 500 give true. This method does not
    /// record the surfacing when it returns true.
    /// </summary>
    public bool CheckForQuestDescPopup()
    {
        if (!Quests.IsQuestCenterActive)
        {
            return false;
        }

        // The first call only seeds the key with "0" and returns false.
        if (!PlayerPrefs.HasKey("QUEST_POPUP_SURFACING"))
        {
            PlayerPrefs.SetString("QUEST_POPUP_SURFACING", "0");
            PlayerPrefs.Save();
            return false;
        }

        if (WeeklyQuests.CurrentQuest == null || WeeklyQuests.CurrentQuest.Id == 0)
        {
            return false;
        }

        long lastSurfacedTs = Convert.ToInt64(PlayerPrefs.GetString("QUEST_POPUP_SURFACING"));

        // A completed quest marks its own start as surfaced and never triggers the popup.
        if (WeeklyQuests.CurrentQuest.QuestCompleted)
        {
            if (lastSurfacedTs != WeeklyQuests.CurrentQuest.StartTs)
            {
                PlayerPrefs.SetString("QUEST_POPUP_SURFACING", WeeklyQuests.CurrentQuest.StartTs.ToString());
                PlayerPrefs.Save();
            }
            return false;
        }

        if (lastSurfacedTs < WeeklyQuests.CurrentQuest.StartTs)
        {
            return true;
        }

        return false;

    }

    public void BestMatchContactsView(BestMatchScroll BMS)
    {
        // Once the current timestamp is at least the stored start plus 172800, BM_Contact_View
        // cycles on each call. A missing key or a value above 1 becomes 0, 0 becomes 1, and 1
        // scrolls to the first card, then becomes 2. So the scroll happens once per three
        // qualifying calls.
        if (!PlayerPrefs.HasKey("contactMatchStartTime"))
        {
            PlayerPrefs.SetString("contactMatchStartTime", "0");
        }
        if (PSUtil.GetCurrentTimestamp() >= Convert.ToInt64(PlayerPrefs.GetString("contactMatchStartTime")) + 172800L)
        {

            if (PlayerPrefs.HasKey("BM_Contact_View") && PlayerPrefs.GetInt("BM_Contact_View") <= 1)
            {
                if (PlayerPrefs.GetInt("BM_Contact_View") == 1)
                {
                    BMS.ScrollTo(0, 0f, 0f);
                }
                PlayerPrefs.SetInt("BM_Contact_View", PlayerPrefs.GetInt("BM_Contact_View") + 1);

            }
            else
            {
                PlayerPrefs.SetInt("BM_Contact_View", 0);
            }

            PlayerPrefs.Save();
        }
    }

    public void ShowMysteryBoxDescPopup(int popupType = -1, bool showInsideGameBoard = false, string track_g = "")
    {
        PSScreenManager.ShowPopupImmediate<MysteryBoxDescPopup>(popupType, track_g);
        // The invite-flow view counter is sent only for the "oopu" source.
        if (track_g == "oopu")
        {
            Track.TrackCounter("dialog", "", "", "invite_flow", "view", "oopu");
        }
    }

    public void ShowMysteryBoxRewardPopup(MysteryBox.Mbox boxType, bool showInsideGameBoard = false, bool claimSingleBox = true, bool claimAllClicked = false, bool inviterReward = false)
    {
        // A pending successful-invite callback forces the inviter reward and is then cleared, so
        // it applies to one popup only.
        if (MpGameList.onSuccessfullyInvitedPlayer != null)
        {
            inviterReward = true;
        }
        MpGameList.onSuccessfullyInvitedPlayer = null;
        PSScreenManager.ShowPopup<MysteryBoxRewardPopup>(boxType, claimSingleBox, claimAllClicked, false, false, inviterReward);
    }

    public void ShowMysteryBoxJoineePopup()
    {
        // One gold box is granted before counting, so claimSingle is true only when this is the
        // only gold box held.
        Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.GOLD, "invite_join");
        int numBoxes = Game.MysteryBox.GetMysterBoxCount(MysteryBox.Mbox.GOLD);
        bool claimSingle = numBoxes <= 1;
        PSScreenManager.ShowPopup<MysteryBoxRewardPopup>(MysteryBox.Mbox.GOLD, claimSingle, false, true);
        // Eligibility is cleared after the popup opens, so the invitee box is granted once.
        Game.EligibleForInviteeMysteryBox = false;
    }
    public void OnlineStatusNotifClicked(bool continueGame, MultiPlayerGame mpGame = null, Library.PlayerInfo fli = null)
    {
        Track.TrackCounter("push", "click", "in_game", "onlineStatus");

        // While the powerup intro runs on screen 3 the tap is ignored; otherwise the given game
        // continues, or the board is disabled before a new game starts with the player info.
        if (Util.CurScreen == 3 && PowerupManager.instance != null && PowerupManager.instance.powerupIntroInProgress)
        {
            //ignore, as powerup intro is in progress
        }
        else
            if (continueGame)
        {
            ContinueGame(mpGame);
        }
        else
        {
            CheckAndDisableGameBoard();
            StartNewGame(fli, trackO: "onlineStatus");
        }
    }

    public MultiPlayerGame GetCompletedGameWithVictory()
    {
        MultiPlayerGame completedGame = null;
        // Returns the first completed game that was won and not forfeited, or null when none
        // qualifies.
        foreach (MultiPlayerGame IT in compGameList)
        {
            if (IT.CheckIfGameWon() && !IT.CheckIfGameForfeited())
            {
                completedGame = IT;
                break;
            }
        }
        return completedGame;
    }
}
