/*
 * The create-game screen. From here the player can search for a username, browse the best-match
 * scroll, or start games with friends, random opponents or a solo bot, and share a challenge link.
 * Awake subscribes handlers to static events and OnDestroy removes the same handlers. A search
 * sets a waiting flag, subscribes ShowUserNameScreen to the static fetch callback, asks for the
 * result and schedules a four-second timeout. Either the callback or the timeout clears the flag,
 * and only the timeout shows an error. When events are enabled, the panel slides in and out and
 * the bottom panel is hidden; otherwise the bottom panel stays visible.
 */
using DG.Tweening;
using System.Collections;
using System;
using System.Collections.Generic;
using WELREREN;
using Library;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using TMPro;
using UnityEngine.Networking;

public class CreateScreen : TweenedScreen
{
	/// <summary>
	/// A static reference, overwritten by each instance's Awake.
	/// </summary>
	public static CreateScreen instance;

	/// <summary>
	/// True from a search request until a response arrives or the timeout fires;
	/// CheckForSearchResponse uses it to decide whether to report an error.
	/// </summary>
	private bool waitingForSearchResponse = false;
	private string searchedName = String.Empty;

	public string SearchedName => searchedName;

	#region PUBLIC GAMEOBJECT REFRENCES

	[Space]
	[Header("PUBLIC GAMEOBJECT REFRENCES")] public GameObject backButton;
	public Transform content;
	public TMP_Text friendCount;
	public GameObject createGamePanel;
	public WELRERENInputField searchInputfield;
	public ScrollRect scrollRect;
	public GameObject bestMatchCanvas;
	public GameObject bestMatchScrollContainer;
	public GameObject crossButton;
	public GameObject contactBookPanel;
	public GameObject broadcastPanel;
	public RectTransform panel;

	private GameObject searchRefIdPanel;


	#endregion

	#region PREFAB CONTAINERS

	[Space, Header("PREFAB CONTAINERS")] public GameObject bestMatchContainer;
	public GameObject searchRefIdPrefab;

	#endregion

	private GameObject screen;

	/// <summary>
	/// A static callback expected to carry the fetched profile map. ShowUserNameScreen is
	/// subscribed before each search and clears this delegate when it runs.
	/// </summary>
	public static OnSuccessfullUsernameFetch onsuccessfullUsernameFetch;
	public delegate void OnSuccessfullUsernameFetch(Dictionary<string, object> usernameProfileMap);

	/// <summary>
	/// A static event; raising it through RaiseShowFriendListPanelEvent re-shows the create-game
	/// panel on the subscribed screen.
	/// </summary>
	public static Action ShowCreateListPanelEvent;

	const int PANEL_PREFERRED_HEIGHT = 210;
	
	public static void RaiseShowFriendListPanelEvent(){
		ShowCreateListPanelEvent?.Invoke();
	}

	/// <summary>
	/// A static count, incremented in every PostShow, so it persists across screen instances.
	/// </summary>
	public static int viewCount;

	private void Awake()
	{
		instance = this;
		screen = gameObject;
		previousGame = null;
		// Each subscription here is matched by a removal in OnDestroy, so the static event never
		// calls into a destroyed screen.
		BestMatchScroll.BestMatchScrollStart += PopulateBestMatchPanels;
		BestMatchScroll.BestMatchScrollStart += ResetBestMatchScrollPosition;
		searchInputfield.OnTextChanged+= ToggleCrossButton;
		ShowCreateListPanelEvent += ShowCreateGamePanel;
	}

	private void OnDestroy()
	{
		BestMatchScroll.BestMatchScrollStart -= PopulateBestMatchPanels;
		BestMatchScroll.BestMatchScrollStart -= ResetBestMatchScrollPosition;
		searchInputfield.OnTextChanged-= ToggleCrossButton;
		ShowCreateListPanelEvent -= ShowCreateGamePanel;

		// Stops any pending search timeout, so it cannot fire after the screen is destroyed.
		CancelInvoke();
		onsuccessfullUsernameFetch -= ShowUserNameScreen;
	}

	public override void IntroAnimation()
	{
		if (EventsDataManager.IsEventsEnabled)
			AnimationManager.Style.OpenLeftPanel(panel);
	}

	public override void OutroAnimation(Action outroCallback)
	{
		// With events enabled, outroCallback runs only when the close tween completes, and OnKill
		// re-enables user input even if the tween is killed early. Without events, the callback
		// runs at once.
		if (EventsDataManager.IsEventsEnabled)
			AnimationManager.Style.CloseLeftPanel(panel)
				.OnComplete(outroCallback.Invoke)
				.OnKill(() => Util.EnableUserInputs(true));
		else
			outroCallback.Invoke();
	}

	public override BaseScreen Initialize(params object[] parameters)
	{

		if (EventsDataManager.IsEventsEnabled)
		{
			// Moves the panel along x by its own width before IntroAnimation slides it into place.
			panel.anchoredPosition = new Vector2(panel.rect.width, 0);
			UIController.instance.ToggleBottomPanel(false);
		}
		else
		{
			UIController.instance.ToggleBottomPanel(true);
		}

		return base.Initialize();
	}

	public override void DoBeforeHide()
	{
		UIController.instance.ToggleBottomPanel(false);
	}

	private void OnEnable()
	{
		// Clearing OnSubmit before adding keeps exactly one SearchUsername subscription, however
		// often the screen is enabled. OnDisable clears it again.
		searchInputfield.OnSubmit = null;
		searchInputfield.OnSubmit += SearchUsername;
	}

	public void ToggleCrossButton(string text)
	{
		// Ignores its argument and reads the field's current text, so an empty field hides the
		// clear button.
		crossButton.SetActive(!string.IsNullOrEmpty(searchInputfield.text));
	}

	#region OVERRIDE FUNCTIONS

	public override void Hide()
	{
		// Closes the username result and the quest description before hiding, so neither stays
		// open over the next screen.
		if (UIController.instance.UserNamePanel != null && UIController.instance.UserNamePanel.activeSelf)
			UIController.instance.HideUserNameScreen();

		if (QuestDescription.instance != null && QuestDescription.instance.gameObject.activeSelf)
		        QuestDescription.instance.DismissQuestDescPopup();
		
		previousGame = null;
		backButton.SetActive(false);
		ToggleSearchPanel(false);
		base.Hide();
	}

	public override void PostShow()
	{
		// Fewer than five friends gives a generic prompt. For example, 3 friends shows the prompt,
		// while 7 shows "7 friends playing".
		if (FriendsDataManager.GetAllFriends(false, false).Count < 5)
		{
			friendCount.text = "See who all are playing!";
		}
		else
		{
			friendCount.text = FriendsDataManager.GetAllFriends(false, false).Count.ToString() + " friends playing";
		}

		CheckForDeepLink();
		CheckAndShowBroadcastPanel();
		DestroyNativeInputfield();
		viewCount++;
	}

	private void CheckAndShowBroadcastPanel()
	{
		bool isBroadcastUnlocked = BroadcastDataManager.CheckIfBroadcastUnlocked();
		broadcastPanel.SetActive(isBroadcastUnlocked);
		contactBookPanel.SetActive(!isBroadcastUnlocked);
		ShowCreateGamePanel();
	}

	private void CheckForDeepLink()
	{
		// The type-1 link is regenerated when none is stored, or when the stored one contains
		// "links.example". The type-2 link is generated only when none is stored.
		string constantDynamicLink = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");

		if (string.IsNullOrEmpty(constantDynamicLink))
		{
			FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(User.EncodeDataForDeepLink(1), true,
				true, 1);
		}
		else if (constantDynamicLink.Contains("links.example"))
		{
			FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(User.EncodeDataForDeepLink(1), true,
				true, 1);
		}

		constantDynamicLink = PlayerPrefs.GetString("SHARE_REFID_DYNAMIC_LINK");
		if (string.IsNullOrEmpty(constantDynamicLink))
		{
			FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(User.EncodeDataForDeepLink(2), true,
				true, 2);
		}
	}

	#endregion

	#region BEST MATCH SCROLL METHODS

	public void PopulateBestMatchPanels()
	{
		// An empty list is built from the server's random players; a non-empty one is refilled
		// instead.
		if (BestMatchScroll.BestMatchList.Count == 0)
			BestMatchScroll.BestMatchList
				= RandomPlayersDataManager.MakeBestMatchListNew(UIController.instance.randomPlayersFromServer);
		else
			BestMatchScroll.BestMatchList
				= MpGameList.CheckAndRefillBestMatchList(UIController.shuffleBestMatchList);
		// Contact surfacing runs only when no priority contact has been picked yet.
		if (ContactManager.instance.priorityContact == null) ContactManager.instance.ContactListSurfacing();
		bestMatchCanvas.SetActive(true);

		// Panels are built only once the scroll has been initialised; before that, only the canvas
		// is turned on.
		if (BestMatchScroll.initialisedScrollCreateScreen)
		{
			bestMatchScrollContainer.GetComponent<BestMatchScroll>().MakeBestMatchPanels();
			ResetBestMatchScrollPosition();
			UIController.instance.BestMatchContactsView(
				bestMatchScrollContainer.GetComponent<BestMatchScroll>());
		}
	}

	private void ResetBestMatchScrollPosition()
	{
		if(gameObject.activeSelf)
			StartCoroutine(ResetBestMatchScroll());
	}

	IEnumerator ResetBestMatchScroll()
	{
		// Waits until the end of the frame so this frame's layout is done before the pivot and the
		// 10-unit left offset are applied.
		yield return new WaitForEndOfFrame();
		bestMatchScrollContainer.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
		bestMatchScrollContainer.GetComponent<RectTransform>().offsetMin = new Vector2(10, 0);
	}

	#endregion

	#region BUTTON CLICK METHODS

	public void FriendsButtonClicked()
	{
		UIController.instance.HideKeyboard();
		SoundController.data.playTap();
		if (UIController.instance.CheckForInternet() == false)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		// Both branches open the friends screen with last screen 4. Only the branch that is not
		// logged in to Facebook calls CheckHide first, and the branches track different labels.
		// Tracking happens only when the current screen is 2 or 4.
		if (Util.IsFbLoggedIn())
		{
			UIController.instance.SetFriendsLastScreen(4);
			UIController.instance.ShowFriendsScreen(false);

			if (Util.CurScreen == 2)
				Track.TrackCounter("friends", "view", "main", "fb_connected");
			else if (Util.CurScreen == 4)
				Track.TrackCounter("friends", "view", "main", "fb_connected");
		}
		else
		{
			CheckHide();
			UIController.instance.SetFriendsLastScreen(4);
			UIController.instance.ShowFriendsScreen(false);

			if (Util.CurScreen == 2)
				Track.TrackCounter("friends", "view", "main", "not_connected");
			else if (Util.CurScreen == 4)
				Track.TrackCounter("friends", "view", "main", "not_connected");
		}

		Track.TrackCounter("main", "footer", "create", "friends");
	}

	public void RandomGameClicked()
	{
		UIController.instance.HideKeyboard();
		SoundController.data.playTap();
		if (UIController.instance.CheckForInternet() == false)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		Track.TrackCounter("main", "footer", "create", "random_opponent");

		// A pending contacts popup takes priority, and the random game is not started.
		if (UIController.instance.CheckForContactsPopup())
		{
			UIController.instance.ShowContactPopup();
			return;
		}

		UIController.instance.StartRandomGame("create_screen", "create", false, false, "random_opponent", "create_screen", false);
	}

	public void ContactBookOptionClicked()
	{
		UIController.instance.ContactBookOptionClicked();
	}

	public void SoloBotClicked()
	{
		UIController.instance.HideKeyboard();
		SoundController.data.playTap();
		UIController.instance.CreateNewBotGame("create_screen", "create", false, false, "solo", "create_screen", 0);
		Track.TrackCounter("main", "footer", "create", "solo");
	}

	#endregion

	#region SENDING USERNAME LINK

	public void SendLink()
	{
		UIController.instance.HideKeyboard();
		if (UIController.instance.CheckForInternet() == false)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		// Shares the link CheckForDeepLink stored in PlayerPrefs. The tap sound plays after the
		// share call.
		string link = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
		Util.shareText(link, Library.Strings.DYNAMIC_LINK_TEXT, "create_screen");
		SoundController.data.playTap();
		Library.FirebaseEvents.FireFirebaseEvent("challenge_initiate");

		//Update challenge and send quest
		Game.UpdateWeeklyQuestTaskProgress(4);
		Game.UpdateWeeklyQuestTaskProgress(14);

		// Cleared only after both quest task updates have been requested.
		Game.QuestUpdateInProgress = false;
		Track.TrackCounter("main", "footer", "create", "new_challenge");
	}

	#endregion

	public void MainHeaderClicked()
	{
		Track.TrackCounter("main", "footer", "create", "start_game");
    }

	#region USERNAME SEARCH METHODS

	public void SearchUsername()
	{
		if (UIController.instance.CheckForInternet() == false)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		searchedName = searchInputfield.text;
		// Empty names and names starting with digits return silently, with no loading screen or
		// timeout.
		if (string.IsNullOrEmpty(searchedName) || Util.stringStartsWithNumbers(searchedName))
		{
			return;
		}

		// The handler is removed before it is added, so only one copy is subscribed at a time.
		onsuccessfullUsernameFetch -= ShowUserNameScreen;
		onsuccessfullUsernameFetch += ShowUserNameScreen;
		backButton.SetActive(true);
		Debug.Log("Searched Username is : " + searchedName);

		Game.SearchByUsername(searchedName);
		UIController.instance.loadingIconScreen.SetActive(true);
		UIController.instance.loadingText.text = "Searching";
		waitingForSearchResponse = true;
		// Cancelling the earlier timer gives each new search the full four seconds. Without this,
		// a second search made 3 s after the first would be cut off 1 s later by the first timer.
		if (IsInvoking(nameof(CheckForSearchResponse)))
		{
			CancelInvoke(nameof(CheckForSearchResponse));
		}

		Invoke(nameof(CheckForSearchResponse), 4.0f);
		Track.TrackCounter("dialog", "", "", "search_keyboard", "search", "create", "", "", "");
	}

	private void CheckForSearchResponse()
	{
		if (waitingForSearchResponse)
		{
			waitingForSearchResponse = false;
			Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
			if (UIController.instance.loadingIconScreen.activeSelf)
			{
				UIController.instance.loadingIconScreen.SetActive(false);
				UIController.instance.loadingText.text = string.Empty;
			}
		}
	}

	private void OnDisable()
	{
		// Clears the submit handler, the search name and the field text; OnEnable subscribes the
		// handler again.
		DestroyNativeInputfield();
		searchInputfield.OnSubmit = null;
		searchedName = string.Empty;
		searchInputfield.text = "";
	}

	void ShowUserNameScreen(Dictionary<string, object> usernameProfileMap)
	{
		// Clears the whole static delegate, so a single response is handled once.
		onsuccessfullUsernameFetch = null;
		if (createGamePanel.activeSelf) HideCreateGamePanel();
		waitingForSearchResponse = false;
		UIController.instance.loadingIconScreen.SetActive(false);
		UIController.instance.loadingText.text = string.Empty;
		UIController.instance.ShowUserNameScreen(content, usernameProfileMap);
		// The scroll content is reset to the origin and scrolling stays off while a result is
		// shown. ShowCreateGamePanel turns scrolling back on.
		content.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
		DisableScroll();
	}

	public void ShowCreateGamePanel()
	{
		createGamePanel.SetActive(true);
		// The panel is parented under content as its last child. HideCreateGamePanel detaches it
		// by setting its parent to null.
		createGamePanel.transform.SetParent(content, false);
		createGamePanel.transform.SetAsLastSibling();
		searchInputfield.text = "";
		if (EventsDataManager.IsEventsEnabled)
		{
			backButton.SetActive(true);
		}
		EnableScroll();
	}

	private void DisableScroll()
	{
		scrollRect.enabled = false;
	}

	private void EnableScroll()
	{
		scrollRect.enabled = true;
	}

	public void HideCreateGamePanel()
	{
		createGamePanel.SetActive(false);
		createGamePanel.transform.SetParent(null, false);
	}

	public void InputFieldCloseButtonClicked()
	{
		UIController.instance.HideUserNameScreen();
		ResetSearchInputField();
		// Outside events mode, closing the search also hides the back button; with events on, the
		// back button stays.
		if (!EventsDataManager.IsEventsEnabled)
		{
			ToggleSearchPanel(false);
		}

		Track.TrackCounter("dialog", "", "", "search_results", "cancel", "create", searchInputfield.text, "", "");
	}

	void ResetSearchInputField()
	{
		searchInputfield.text = "";
	}

	#endregion

	#region SEARCH FUNCTIONALITY

	public void SendSearhBarTracking()
	{
		Track.TrackCounter("main", "footer", "create", "search");
	}

	public void SearchButtonClicked()
	{
		ToggleSearchPanel(true);
		searchInputfield.Select();
	}

	public void ToggleSearchPanel(bool state)
	{
		backButton.SetActive(state);
	}

	#endregion

	#region NATIVE UTIL METHODS

	public void DestroyNativeInputfield()
	{
	}

	#endregion

	#region overriden methods

	public override void HardwareBackButtonPressed()
	{
		// Back goes to the base handling while popups are open or the create-game panel is
		// visible. Otherwise, such as while a username result is shown, it acts as closing the
		// search.
		if (Popups != null && Popups.Count > 0)
			base.HardwareBackButtonPressed();
		else if (createGamePanel.activeSelf)
			base.HardwareBackButtonPressed();
		else InputFieldCloseButtonClicked();
	}

	#endregion
	/// <summary>
	/// Reset to null in Awake and in Hide.
	/// </summary>
	[NonSerialized] public MultiPlayerGame previousGame = null;
}
