/*
 * Drives the small profile card popup that compares an opponent's record and average scores with
 * the local user's and offers play, rematch, create-game or chat actions. Show or init fill the
 * card from a ProfileData, choose which widgets appear from a cardType value, and bind the play
 * button to either a supplied action or PlayButtonClicked. Both paths cache the opponent, and
 * PlayButtonClicked, PlayGameWithUser and OnClickShowFullProfile read that cache, the source and
 * the button state later. Static fields keep one card reference for the in-game context and one
 * for the outside context, along with the opponent, button state and action of the card opened
 * last.
 */
using DG.Tweening;
using WellaLor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProfileCard : PopupScreen
{
	public Image background;

	public RectTransform panel;
	
	/// <summary>
	/// Card registered by Awake or Initialize for use outside the game board; inGameInstance is its
	/// in-game counterpart.
	/// </summary>
	public static ProfileCard uiControllerInstance;

	public static ProfileCard inGameInstance;

	public static GameObject uiControllerCard;

	public static GameObject inGameCard;

	/// <summary>
	/// Source tag passed in by Show or init and repeated in every tracking event this card sends.
	/// </summary>
	private string source;

	public GameObject oppImage;

	public TMP_Text oppNameLetter;

	public TMP_Text oppName;

	public QuestPanelProfileImage profile;

	public TMP_Text lastPlayed;

	public GameObject oppOnline;

	public TMP_Text won;

	public TMP_Text lost;

	public Slider winLossSlider;

	public GameObject userScoreImage;

	public TMP_Text userScoreNameLetter;

	public GameObject oppScoreImage;

	public TMP_Text oppScoreNameLetter;

	public TMP_Text userWordScore;

	public TMP_Text oppWordScore;

	public TMP_Text userGameScore;

	public TMP_Text oppGameScore;

	public Library.PlayerInfo playerObj;

	public Button playButton;

	public TMP_Text playButtonText;

	public Button chatButton;

	public Image responseTimeBadge;

	/// <summary>
	/// Either "motd" or "profile_card", chosen from cardType when the card is filled and reused by
	/// the view, close and opponent-profile events.
	/// </summary>
	private string trackOrder;

	/// <summary>
	/// Opponent shown by the last Show or init; IsYmOrTmGame and OnClickShowFullProfile read it, so
	/// neither gives a useful result before the card is filled.
	/// </summary>
	private ProfileData _profileDataCache;

	/// <summary>
	/// Play button widths. Only the CREATE state, whose label reads "CREATE GAME", gets the wider
	/// value.
	/// </summary>
	private const float PLAY_BUTTON_SIZE_NORMAL = 373f;
	private const float PLAY_BUTTON_SIZE_STRETCHED = 500f;

	/// <summary>
	/// Static, so it outlives this card and records the opponent of whichever card instance was
	/// filled last.
	/// </summary>
	private static string prevRefId = string.Empty;

	public static string PrevRefId
	{
		get
		{
			return prevRefId;
		}
		set
		{
			prevRefId = value;
		}
	}

	private ProfileScreenV2.BottomButtonState fullProfileBottomButtonState = ProfileScreenV2.BottomButtonState.PLAY;
	/// <summary>
	/// Button state and play action of the last filled card, set together with prevRefId by Show
	/// and init.
	/// </summary>
	private static ProfileScreenV2.BottomButtonState prevBottomButtonState = ProfileScreenV2.BottomButtonState.PLAY;
	
	public static ProfileScreenV2.BottomButtonState PrevBottomButtonState
	{
		get
		{
			return prevBottomButtonState;
		}
		
		set
		{
			prevBottomButtonState = value;
		}
	}
	private static UnityEngine.Events.UnityAction prevButtonAction;

	public static UnityEngine.Events.UnityAction PrevButtonAction
	{
		get
		{
			return prevButtonAction;
		}
		set
		{
			prevButtonAction = value;
		}
	}
	
	/// <summary>
	/// Registers this card in one of two static slots. When Util.CurScreen is 3, the same value
	/// OnClickShowFullProfile checks before passing GameController.currentGame, it takes the
	/// in-game slot; any other value takes the outside slot.
	/// </summary>
	private void Awake()
	{
		if (Util.CurScreen == 3)
		{
			inGameInstance = this;
			inGameCard = this.gameObject;
		}
		else
		{
			uiControllerInstance = this;
			uiControllerCard = this.gameObject;
		}
	}

	private void LaunchedFromGame()
	{
		inGameInstance = this;
		inGameCard = this.gameObject;
	}

	private void LaunchedFromOutsideGame()
	{
		uiControllerInstance = this;
		uiControllerCard = this.gameObject;
	}

    /// <summary>
    /// A bool first parameter overrides the slot Awake picked: true moves the card to the in-game
    /// slot, false to the outside slot. With no bool first parameter, Awake's choice stands.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is bool)
        {
            if ((bool)parameters[0] == true)
            {
                LaunchedFromGame();
            }
            else
            {
                LaunchedFromOutsideGame();
            }
        }
        return base.Initialize(parameters);
    }

	/// <summary>
	/// Sets the label from the current button state and then resizes the button, so it must run
	/// after fullProfileBottomButtonState has been assigned.
	/// </summary>
	public void SetupTextOnButton()
	{
		if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.REMATCH)
		{
			playButtonText.text = "REMATCH";
		}
		else if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.CREATE)
		{
			playButtonText.text = "CREATE GAME";
		}
		else
		{
			playButtonText.text = "PLAY";
		}
		SetPlayButtonSize();
	}

	private void SetPlayButtonSize()
	{
		RectTransform playButtonRT = playButton.GetComponent<RectTransform>();
		if(fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.CREATE)
		{
			playButtonRT.sizeDelta = new Vector2(PLAY_BUTTON_SIZE_STRETCHED, playButtonRT.sizeDelta.y);
		}
		else
		{
			playButtonRT.sizeDelta = new Vector2(PLAY_BUTTON_SIZE_NORMAL, playButtonRT.sizeDelta.y);
		}
	}
	
	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, background);
	}

	/// <summary>
	/// Fills the card for one opponent. Clearing MotdProfileCard.PrevRefId before recording this
	/// card's static state leaves only this card's record set. trackOrder and the view event use
	/// the cardType as passed in, so a later switch to 2 for the match-of-the-day opponent changes
	/// the layout but not the tracking tag. playerName, when given, replaces the profile name in
	/// the title. The play button keeps at most one listener because all existing listeners are
	/// removed before the new one is added.
	/// </summary>
	public void Show(ProfileData opponentPD, string src, int cardType = 0, UnityEngine.Events.UnityAction playFunction = null, string playerName = "", ProfileScreenV2.BottomButtonState bbS = ProfileScreenV2.BottomButtonState.PLAY, FriendPanel.Type friendPanelType = FriendPanel.Type.None)
	{
		MotdProfileCard.PrevRefId = string.Empty;
		fullProfileBottomButtonState = bbS;
		SetupTextOnButton();
		_profileDataCache = opponentPD;
		prevRefId = _profileDataCache.RefId;
		prevBottomButtonState = bbS;
		prevButtonAction = playFunction;
		// Moves the card to the end of its parent's children so it draws above its siblings.
		this.transform.SetAsLastSibling();
		source = src;
		trackOrder = cardType == 2 ? "motd" : "profile_card";
		Track.TrackCounter("dialog", "", "", trackOrder, "view", src, "", "", "");
		LoadImage.instance.LoadLocalImage(oppImage.GetComponent<Image>(), oppNameLetter, opponentPD.RefId, opponentPD.FbId, opponentPD.Name, "", null, true, 5, this.gameObject, 0, true);
        if (!String.IsNullOrEmpty(playerName))
        {
            oppName.text = Util.getFirstName(playerName, true);
        }
        else
        {
            oppName.text = Util.getFirstName(opponentPD.Name, true);
        }
		if (profile != null)
		{	
			profile.CheckAndShowSubscriptionIcon(opponentPD.RefId);
		}
        // When on screen 2 and the opponent is the current match of the day, the card switches to
        // the layout used for cardType 2.
        if (MatchOfTheDay.GetMOTD() != null && MatchOfTheDay.GetMOTD().RefId == _profileDataCache.RefId && Util.CurScreen == 2)
        {
            cardType = 2;
        }
        // Reset every toggled widget to its visible default first, because the card is reused and
        // a previous layout may have hidden them.
        chatButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(true);
        lastPlayed.gameObject.SetActive(true);
        winLossSlider.transform.parent.gameObject.SetActive(true);
        // cardType 1 shows chat instead of play and, for a friend who is a multi-bot, shows
        // lastBotOnlineTime rather than LastSync. cardType 2 hides the last-seen line, the online
        // dot and the win/loss bar. Any other value shows LastSync and lights the online dot only
        // when Util.GetTime returns the exact text "Online Now!".
        if (cardType == 1)
		{
			if (opponentPD.isOnline())
			{
				oppOnline.SetActive(true);
				lastPlayed.text = "Online Now!";
			}
			else
			{
				if (FriendsDataManager.CheckIfFriendMultiBot(opponentPD.RefId))
				{
					lastPlayed.text = Util.GetTime(opponentPD.lastBotOnlineTime);
				}
				else
				{
					lastPlayed.text = Util.GetTime(opponentPD.LastSync);
				}
				oppOnline.SetActive(false);
			}
			chatButton.gameObject.SetActive(true);
			playButton.gameObject.SetActive(false);
		}
		else if(cardType == 2)
		{
			lastPlayed.gameObject.SetActive(false);
			oppOnline.SetActive(false);
			winLossSlider.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			string timeText = Util.GetTime(opponentPD.LastSync);
			lastPlayed.text = timeText;
			if (timeText == "Online Now!")
			{
				oppOnline.SetActive(true);
			}
			else
			{
				oppOnline.SetActive(false);
			}
			playButton.gameObject.SetActive(true);
		}
		won.text = opponentPD.WinValue.ToString() ?? "";
		lost.text = opponentPD.LossValue.ToString() ?? "";
		int num = 0;
		int num2 = 0;
		// Percentages are computed only when at least one game is recorded, which also avoids
		// dividing by zero. Example: 3 wins and 1 loss give 75 and 25, so the slider sits at 0.75.
		// With no games both stay 0, and an even record such as 2 and 2 gives 50 and 50; both
		// cases set the slider to the midpoint 0.5.
		if (opponentPD.WinValue + opponentPD.LossValue > 0)
		{
			num = Mathf.RoundToInt((float)opponentPD.WinValue / (float)(opponentPD.WinValue + opponentPD.LossValue) * 100f);
			num2 = Mathf.RoundToInt((float)opponentPD.LossValue / (float)(opponentPD.WinValue + opponentPD.LossValue) * 100f);
		}
		if (num == num2)
		{
			winLossSlider.value = 0.5f;
		}
		else
		{
			winLossSlider.value = (float)num / 100f;
		}
		LoadImage.instance.LoadLocalImage(userScoreImage.GetComponent<Image>(), userScoreNameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "", null, true, 0, null, 0, true);
		LoadImage.instance.LoadLocalImage(oppScoreImage.GetComponent<Image>(), oppScoreNameLetter, opponentPD.RefId, opponentPD.FbId, opponentPD.Name, "", null, true, 0, null, 0, true);
		userWordScore.text = Game.GetAverageWordScore().ToString() ?? "";
		oppWordScore.text = opponentPD.AvgWordScore.ToString() ?? "";
		userGameScore.text = Game.GetAverageGameScore().ToString() ?? "";
		oppGameScore.text = opponentPD.AvgGameScore.ToString() ?? "";
		// With a supplied action the button runs PlayGameWithUser; without one it calls
		// PlayButtonClicked with cardType 0, track_o "rematch" and track_f "profile_card".
		playButton.onClick.RemoveAllListeners();
		if (playFunction != null)
		{
			playButton.onClick.AddListener(delegate
			{
                PlayGameWithUser(playFunction, src, friendPanelType);
			});
		}
		else
		{
			playButton.onClick.AddListener(delegate
			{
				PlayButtonClicked(0, "rematch", "profile_card");
			});
		}
		playerObj = new Library.PlayerInfo(opponentPD.Name, opponentPD.FbId, opponentPD.RefId);
		CheckAndShowResponseTimeBadge(opponentPD);
		ClassifierDataTracking.UpdateOpponentProfileViewsCount(1);
	}

	/// <summary>
	/// Opens the full opponent profile only for a RefId that ProfileScreenV2 accepts. On screen 3
	/// it also passes the running game, and it passes the current button state so the full profile
	/// shows the same action.
	/// </summary>
	public void OnClickShowFullProfile()
	{
		SoundController.data.playTap();
		if(!ProfileScreenV2.IsRefIdValidForProfile(_profileDataCache.RefId))
		{
			return;
		}
		MultiPlayerGame currGame = null;
		if (Util.CurScreen == 3)
		{
			currGame = GameController.currentGame;
		}
		Track.TrackCounter("dialog", "", "", trackOrder, "opp_profile", source, "", "", "");
		UIController.instance.ShowOpponentProfile(_profileDataCache, currGame, fullProfileBottomButtonState, false, source);
	}

    /// <summary>
    /// Handler for a play button that was given an action. It checks connectivity up front and
    /// again through IsInternetAvailableWithNotif before acting. In REMATCH or CREATE state the
    /// supplied action runs, or CreateNewGame does if there is none. In PLAY state a game already
    /// in progress with this opponent is continued instead of running the action.
    /// </summary>
    void PlayGameWithUser(UnityEngine.Events.UnityAction playfunction, string src = "", FriendPanel.Type friendPanelType = FriendPanel.Type.None)
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.REMATCH)
        {
            Track.TrackCounter("dialog", "", "", "profile_card", "rematch", source, playerObj.RefId);
        }
        else if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.CREATE)
        {
            Track.TrackCounter("dialog", "", "", "profile_card", "create", source, playerObj.RefId);
        }
        else
        {
            Track.TrackCounter("dialog", "", "", trackOrder, "play", source, playerObj.RefId);
        }

        if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.REMATCH || fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.CREATE)
        {
            if (UIController.IsInternetAvailableWithNotif())
            {
                string track_g = "";
                // A friend-panel track tag is derived only when the card was opened from
                // "friend_screen" with a real panel type; in every other case track_g stays empty.
                if (!String.IsNullOrEmpty(src) && src == "friend_screen")
                {
                    if (friendPanelType != FriendPanel.Type.None)
                    {
                        track_g = GetTrackFromFriendPanelType(friendPanelType);
                    }
                }
                if (playfunction != null)
                {
                    playfunction();
                }
                else
                {
                    UIController.instance.CreateNewGame(playerObj, track_g, src);
                }
            }
        }
        else
        {
            MultiPlayerGame ymOrTmGame = IsYmOrTmGame();
            if (ymOrTmGame != null)
            {
                if (UIController.IsInternetAvailableWithNotif())
                {
                    UIController.instance.ContinueGame(ymOrTmGame);
                }
            }
            else
            {
                if (UIController.IsInternetAvailableWithNotif())
                {
                    playfunction();
                }
            }
        }
    }

    /// <summary>
    /// Maps a friend panel type to its tracking tag. Types without a case, including None, give an
    /// empty string.
    /// </summary>
    private string GetTrackFromFriendPanelType(FriendPanel.Type friendPanelType)
    {
        string track = "";
        switch (friendPanelType)
        {
            case FriendPanel.Type.Active:
                track = "active";
                break;
            case FriendPanel.Type.Mutual:
                track = "mutual";
                break;
            case FriendPanel.Type.Recommended:
                track = "recommended";
                break;
            case FriendPanel.Type.Suggested:
                track = "suggested";
                break;
            case FriendPanel.Type.Online:
                track = "online";
                break;
            case FriendPanel.Type.AllFriends:
                track = "all_friends";
                break;
        }

        return track;
    }

    /// <summary>
    /// Second way to fill the card. Unlike Show, it sets the online state before the cardType
    /// branch, colours the last-seen text for cardType 1, does not move the card to the top of its
    /// siblings, and sets the button label last. Its default play listener forwards cardType and
    /// the three track values to PlayButtonClicked, and its action listener calls PlayGameWithUser
    /// without a source or panel type.
    /// </summary>
    public void init(ProfileData opponentPD, string src, UnityEngine.Events.UnityAction playFunction = null, int cardType = 0, string playerName = "", string track_o = "", string track_f = "", string track_g = "", ProfileScreenV2.BottomButtonState bbS = ProfileScreenV2.BottomButtonState.PLAY)
	{
		MotdProfileCard.PrevRefId = string.Empty;
		fullProfileBottomButtonState = bbS;
		_profileDataCache = opponentPD;
		prevRefId = _profileDataCache.RefId;
		prevBottomButtonState = bbS;
		prevButtonAction = playFunction;
		source = src;
		trackOrder = cardType == 2 ? "motd" : "profile_card";
		Track.TrackCounter("dialog", "", "", trackOrder, "view", src, "", "", "");
		LoadImage.instance.LoadLocalImage(oppImage.GetComponent<Image>(), oppNameLetter, opponentPD.RefId, opponentPD.FbId, opponentPD.Name, "", null, true, 5, this.gameObject, 0, true);
        if (!String.IsNullOrEmpty(playerName))
        {
            oppName.text = Util.getFirstName(playerName, true);
        }
        else
        {
            oppName.text = Util.getFirstName(opponentPD.Name, true);
        }
        if (profile != null)
        {
            profile.CheckAndShowSubscriptionIcon(opponentPD.RefId);
        }

		if (opponentPD.isOnline())
		{
			oppOnline.SetActive(true);
			lastPlayed.text = "Online Now!";
		}
		else
		{
			lastPlayed.text = Util.GetTime(opponentPD.LastSync);
			oppOnline.SetActive(false);
		}
        chatButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(true);
        lastPlayed.gameObject.SetActive(true);
        winLossSlider.transform.parent.gameObject.SetActive(true);
        if (cardType == 1)
		{
			if (opponentPD.isOnline())
			{
				oppOnline.SetActive(true);
				lastPlayed.text = "Online Now!";
			}
			else
			{
				if (FriendsDataManager.CheckIfFriendMultiBot(opponentPD.RefId))
				{
					lastPlayed.text = Util.GetTime(opponentPD.lastBotOnlineTime);
				}
				else
				{
					lastPlayed.text = Util.GetTime(opponentPD.LastSync);
				}
				oppOnline.SetActive(false);
			}
			chatButton.gameObject.SetActive(true);
			playButton.gameObject.SetActive(false);
			lastPlayed.color = Constants.COLOR_LAST_WORD_PLAYED_TEXT;
		}
		else if (cardType == 2)
		{
			lastPlayed.gameObject.SetActive(false);
			oppOnline.SetActive(false);
			winLossSlider.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			string timeText = Util.GetTime(opponentPD.LastSync);
			lastPlayed.text = timeText;
			if (timeText == "Online Now!")
			{
				oppOnline.SetActive(true);
			}
			else
			{
				oppOnline.SetActive(false);
			}
			playButton.gameObject.SetActive(true);
		}
		won.text = opponentPD.WinValue.ToString() ?? "";
		lost.text = opponentPD.LossValue.ToString() ?? "";
		int num = 0;
		int num2 = 0;
		if (opponentPD.WinValue + opponentPD.LossValue > 0)
		{
			num = Mathf.RoundToInt((float)opponentPD.WinValue / (float)(opponentPD.WinValue + opponentPD.LossValue) * 100f);
			num2 = Mathf.RoundToInt((float)opponentPD.LossValue / (float)(opponentPD.WinValue + opponentPD.LossValue) * 100f);
		}
		if (num == num2)
		{
			winLossSlider.value = 0.5f;
		}
		else
		{
			winLossSlider.value = (float)num / 100f;
		}
		LoadImage.instance.LoadLocalImage(userScoreImage.GetComponent<Image>(), userScoreNameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "", null, true, 0, null, 0, true);
		LoadImage.instance.LoadLocalImage(oppScoreImage.GetComponent<Image>(), oppScoreNameLetter, opponentPD.RefId, opponentPD.FbId, opponentPD.Name, "", null, true, 0, null, 0, true);
		userWordScore.text = Game.GetAverageWordScore().ToString() ?? "";
		oppWordScore.text = opponentPD.AvgWordScore.ToString() ?? "";
		userGameScore.text = Game.GetAverageGameScore().ToString() ?? "";
		oppGameScore.text = opponentPD.AvgGameScore.ToString() ?? "";
		playButton.onClick.RemoveAllListeners();
		if (playFunction != null)
		{
			playButton.onClick.AddListener(delegate
			{
                PlayGameWithUser(playFunction);
			});
		}
		else
		{
			playButton.onClick.AddListener(delegate
			{
				PlayButtonClicked(cardType, track_o, track_f, track_g);
			});
		}
		playerObj = new Library.PlayerInfo(opponentPD.Name, opponentPD.FbId, opponentPD.RefId);
		CheckAndShowResponseTimeBadge(opponentPD);
		SetupTextOnButton();
	}

	/// <summary>
	/// Runs before the card hides: resets the game's help timers, unpauses the game controller when
	/// one exists, and logs the close under the same trackOrder used for the view.
	/// </summary>
	public override void DoBeforeHide()
	{
		GameController.ResetHelpTimers();
		if (GameController.data != null)
		{
			GameController.data.paused = false;
		}
		Track.TrackCounter("dialog", "", "", trackOrder, "close", source);
	}

	public override void OutroAnimation(Action outroCallback)
	{
		// outroCallback runs only when the slide-down tween completes, so the base screen finishes
		// hiding after the animation ends.
		AnimationManager.Style.CloseSlideupPopupNew(panel, background).OnComplete(new TweenCallback(outroCallback));
	}

	/// <summary>
	/// Default play handler. REMATCH and CREATE always create a new game with the track values.
	/// PLAY continues an existing game with this opponent when one is found and otherwise creates a
	/// new game. Both paths return early with a notice when there is no connection.
	/// </summary>
	public void PlayButtonClicked(int cardType = 0, string track_o = "", string track_f = "", string track_g = "")
	{
		SoundController.data.playTap();
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}
        if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.REMATCH)
        {
            Track.TrackCounter("dialog", "", "", "profile_card", "rematch", source, playerObj.RefId);
        }
        else if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.CREATE)
        {
            Track.TrackCounter("dialog", "", "", "profile_card", "create", source, playerObj.RefId);
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "profile_card", "play", source, playerObj.RefId);
        }

        if (fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.REMATCH || fullProfileBottomButtonState == ProfileScreenV2.BottomButtonState.CREATE)
        {
            if (UIController.IsInternetAvailableWithNotif())
            {
                UIController.instance.CreateNewGame(playerObj, track_o, track_f, track_g);
            }
        }
        else
        {
            MultiPlayerGame gameWithUser = IsYmOrTmGame();

            if (gameWithUser != null)
            {
                if (UIController.IsInternetAvailableWithNotif())
                {
                    UIController.instance.ContinueGame(gameWithUser);
                }
            }
            else
            {
                if (UIController.IsInternetAvailableWithNotif())
                {
                    UIController.instance.CreateNewGame(playerObj, track_o, track_f, track_g);
                }
            }
        }
    }
	
    /// <summary>
    /// Scans both move lists for a game against the cached opponent. Every match overwrites the
    /// last one, so a match in the their-move list wins over one in the your-move list. Returns
    /// null when nothing is cached or nothing matches.
    /// </summary>
    MultiPlayerGame IsYmOrTmGame()
	{
		MultiPlayerGame result = null;
		if (_profileDataCache != null)
		{
			foreach (MultiPlayerGame yourMove in UIController.instance.GetYourMoveList())
			{
				if (yourMove.GetOpponentRefId() == _profileDataCache.RefId)
				{
					result = yourMove;
				}
			}
			foreach (MultiPlayerGame theirMove in UIController.instance.GetTheirMoveList())
			{
				if (theirMove.GetOpponentRefId() == _profileDataCache.RefId)
				{
					result = theirMove;
				}
			}
		}
		return result;
	}

	void CheckAndShowResponseTimeBadge(ProfileData pd)
	{
		if (pd == null)
			return;
		// The cast to int truncates the points, so 12.7 is passed as 12.
		float playerRating = pd.TotalResponseTimePoints;
		ResponseTimeTraining.CheckAndShowResponseTimeBadge(pd.RefId, (int)playerRating, responseTimeBadge);
	}

	/// <summary>
	/// Runs the focused screen's back action first and then opens chat through the game board's top
	/// bar, which must exist at that point.
	/// </summary>
	public void OpenChatScreen()
	{
        PSScreenManager.BackActionOnFocus();
        Track.TrackCounter("dialog", "", "", "profile_card", "chat", source);
		GameBoardTopHUD.instance.ChatButtonClicked();
	}
	
	public void ShowChatOptionsPanel()
	{
		Track.TrackCounter("dialog", "", "", "profile_card", "chat_settings", source);
		GameController.data.ShowChatOptionsPanel(false);
	}

	/// <summary>
	/// Closes the card through the screen manager's back action instead of hiding it directly.
	/// </summary>
	public void CrossButtonPressed()
    {
		SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
    }
}
