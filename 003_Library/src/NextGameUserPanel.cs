/*
 * Fills one list entry for either an existing multiplayer game or a match-of-the-day suggestion,
 * then wires the entry's button to the matching action. init is the only public entry point. It
 * resets the child widgets to a default state, branches on whether mpGame is null, and then, in
 * both cases, sets the online icon and appends a click-tracking listener. When the user is player
 * 2 of a game with status 0, the tile display is replaced by accept and decline buttons. Declining
 * writes the decline state, syncs it and destroys the panel; accepting marks the game active and
 * opens it.
 */
using System;
using System.Collections.Generic;
using Library;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class NextGameUserPanel : MonoBehaviour
{
	/// <summary>
	/// Source tag sent with every tracking counter and passed to StartNewGame for match-of-the-day
	/// entries.
	/// </summary>
	private const string next_game_popup_source = "next_game";

	/// <summary>
	/// Set in both branches of init and used afterwards for the profile lookup that drives the
	/// online icon.
	/// </summary>
	public string oppRefId = "";
	private string oppFbId = "";
	private string oppName = "";
	private string oppWordList = "";
	private string oppscoreList = "";
	public TMP_Text opponentName;
	public QuestPanelProfileImage profile;
	public TMP_Text nameLetter;
	public Image playerImage;
	public TMP_Text scores;
	public TMP_Text time;
	public GameObject expirySoon;
	public GameObject chatIcon;
	public TMP_Text chatIconText;
	public TMP_Text passSwapText;
	public GameObject wordContainer;

	public GameObject tileImage;

	private Dictionary<string, string> oppInfo;
	private Dictionary<string, string> userInfo;
	[SerializeField]
	private LetterTileDisplay letterTileDisplay;
	[SerializeField]
	private GameObject broadcastIcon;
	[SerializeField]
	private TMP_Text motdText1;
	[SerializeField]
	private TMP_Text motdText2;
	public GameObject onlineIcon;

	public Button button;
	[SerializeField]
	private GameObject acceptDeclineSection;
	[SerializeField]
	private Button acceptGameButton;
	[SerializeField]
	private Button declineGameButton;
	[SerializeField]
	private GameObject matchRequestRibbon;
	
	public GameObject mysteryBoxIcon;
	public GameObject motdProgressBar;
	public GameObject[] fillPoints;

	/// <summary>
	/// motd is read only when mpGame is null, so a null mpGame needs a non-null motd, or motd.RefId
	/// throws.
	/// </summary>
	public void init(MultiPlayerGame mpGame, MatchOfTheDay motd = null)
	{
		string trackF = "";
		passSwapText.text = "";
		scores.text = "";
		mysteryBoxIcon.SetActive(false);
		// Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
		// during this loop and indexing by i reaches every old word tile.
		for (int i = 0; i < wordContainer.transform.childCount; i++)
		{
			var child = wordContainer.transform.GetChild(i).gameObject;
			Destroy(child);
		}

		// The panel can be re-initialised, so every toggle that a later branch may change is first
		// put back to its default.
		scores.gameObject.SetActive(true);
		chatIcon.SetActive(false);
		expirySoon.SetActive(false);
		broadcastIcon.SetActive(false);
		time.gameObject.SetActive(true);
		passSwapText.gameObject.SetActive(true);
		motdText1.gameObject.SetActive(false);
		motdText2.gameObject.SetActive(false);
		acceptDeclineSection.SetActive(false);
		matchRequestRibbon.SetActive(false);
		letterTileDisplay.gameObject.SetActive(true);
		
		if (mpGame != null)
		{
			//Existing matches
			trackF = "play";
			oppInfo = mpGame.GetOpponentInfo();
			userInfo = mpGame.GetSelfInfo();
			oppName = Util.getFirstName(mpGame.GetOpponentName(), true);
			oppFbId = oppInfo["fid"];
			oppWordList = oppInfo["wl"];
			oppscoreList = oppInfo["sl"];
			oppRefId = mpGame.GetOpponentRefId();
			transform.localScale = Constants.VECTOR3_ONE;
			opponentName.text = Util.getFirstName(oppName, true);
			
			
			profile.CheckAndShowSubscriptionIcon(oppRefId);
			LoadImage.instance.LoadLocalImage(playerImage, nameLetter, oppRefId, oppFbId, oppName, "", null, true);
			scores.text = userInfo["sc"] + "<size=35px> vs</size> " + oppInfo["sc"];
			// Listeners are cleared before adding so a reused panel does not stack handlers from
			// an earlier init.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => UIController.instance.ContinueGame(mpGame));

			if (!string.IsNullOrEmpty(oppWordList))
			{
				PopulateWordInfo(mpGame);
			}
			else
			{
				passSwapText.text = "PLAY YOUR MOVE";
			}

			long currentTimeStamp = PSUtil.GetCurrentTimestamp();
			// Seconds since the last move, narrowed to int for the time formatter.
			var timeDiff = (int)(currentTimeStamp-mpGame.LastPlayed);
			time.text = Util.getStringFormatForTime(timeDiff);
			// Mini 9 grids never show the expiry badge. The match-of-the-day progress bar appears
			// only when the badge is not shown, the user is player 1 and a progress bar is
			// assigned.
			if (mpGame.GridType != GRIDTYPE.MINI_9 && mpGame.IsGameExpiring())
			{
				expirySoon.SetActive(true);
			}
			else if (mpGame.MatchOfTheDay && mpGame.Player1RefId == UserWrapper.SyncId && motdProgressBar != null)
			{
				SetupMOTDProgress(mpGame);
			}
			
			int unreadCount = UIController.instance.messenger.getUnreadCountForChat(mpGame.GetOpponentRefId());

			if (unreadCount > 0 && Game.IsChatBlocked == false)
			{
				chatIcon.SetActive(true);
				// Counts above nine are capped for display, so 12 unread messages shows "9+".
				chatIconText.text = unreadCount > 9 ? "9+" : unreadCount.ToString();
			}
			CheckAndShowBroadcastParams(mpGame);

			// For player 2 with status 0, the main button accepts the game instead of continuing
			// it, matching the accept button.
			if (mpGame.Player2RefId == UserWrapper.SyncId && mpGame.GameStatus == 0){
				CheckAndShowAcceptDeclineSection(mpGame);
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => AcceptGame(mpGame));
			}
		}
		else
		{
			// motd
			trackF = "motd";
			oppRefId = motd.RefId;
			opponentName.text = Util.getFirstName(motd.Name, true);
			profile.CheckAndShowSubscriptionIcon(oppRefId);
			LoadImage.instance.LoadLocalImage(playerImage, nameLetter, oppRefId, motd.FbId, motd.Name, "", null, true);
			passSwapText.gameObject.SetActive(false);
			motdText1.gameObject.SetActive(true);
			motdText2.gameObject.SetActive(true);
			mysteryBoxIcon.SetActive(true);
			time.gameObject.SetActive(false);
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => 
			{
				UIController.instance.CheckAndDisableGameBoard();
				UIController.instance.StartNewGame(new PlayerInfo(motd.Name, motd.FbId, oppRefId), false, "motd", next_game_popup_source, true);});
		}


		// A missing profile counts as offline.
		var oppDetails = ProfileManager.GetProfileData(oppRefId, false);
		var isOnline = oppDetails != null && oppDetails.isOnline();
		if (isOnline == true)
		{
			onlineIcon.SetActive(true);
		}
		else
		{
			onlineIcon.SetActive(false);
		}

		// Every branch cleared the listeners, so after init the button has exactly one tracking
		// listener, and it runs after the branch's action.
		button.onClick.AddListener(() => SendClickTracking(trackF));
	}

	private void CheckAndShowBroadcastParams(MultiPlayerGame mpGame)
	{
		if (mpGame.IsBroadcastGame())
		{
			broadcastIcon.SetActive(true);
			SetBroadcastGameTime(mpGame);
		}
	}

	/// <summary>
	/// Hides the tiles, timer and expiry badge to make room for the request ribbon and the two
	/// buttons.
	/// </summary>
	private void CheckAndShowAcceptDeclineSection(MultiPlayerGame mpGame)
	{
		letterTileDisplay.gameObject.SetActive(false);
		matchRequestRibbon.SetActive(true);
		acceptDeclineSection.SetActive(true);
		time.gameObject.SetActive(false);
		expirySoon.SetActive(false);
		acceptGameButton.onClick.RemoveAllListeners();
		acceptGameButton.onClick.AddListener(() => {
			AcceptGame(mpGame);
		});
		
		declineGameButton.onClick.RemoveAllListeners();
		declineGameButton.onClick.AddListener(() => {
			DeclineGame(mpGame);
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// Without internet nothing is changed. Otherwise the decline status depends on which side the
	/// user is on, and the game fields are all set before syncToServer so the server receives the
	/// finished decline state.
	/// </summary>
	private void DeclineGame(MultiPlayerGame multiPlayerGame)
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		if (UserWrapper.SyncId == multiPlayerGame.Player1RefId)
		{
			multiPlayerGame.GameStatus = (int)GAMESTATUS.DECLINE_P1;
			multiPlayerGame.SetResults(true, "decline");
		}
		else
		{
			multiPlayerGame.GameStatus = (int)GAMESTATUS.DECLINE_P2;
			multiPlayerGame.SetResults(true, "decline");
		}
		Game.RecordDecline();
		multiPlayerGame.GameOver = true;
		multiPlayerGame.incrementTurnCount();
		multiPlayerGame.LastPlayedBy = UserWrapper.SyncId;
		// Removes the game from the opponent's open-games list before the server sync.
		OpenGames.getOpenGames().RemoveGameFromOpponentsList(multiPlayerGame.GameId, multiPlayerGame.GetOpponentRefId());
		multiPlayerGame.syncToServer();
		UIController.instance.UpdateGameAsCompleted(multiPlayerGame, true, false);
		Track.TrackCounter("dialog", multiPlayerGame.GameId, "", next_game_popup_source, "decline");
	}

	private void AcceptGame(MultiPlayerGame multiPlayerGame)
	{
		W2ETileRackGameAccept.IsGameAccepted = true;
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		multiPlayerGame.GameStatus = (int)GAMESTATUS.ACTIVE;
		// Mirrors the new status into the UIController list entry with the same GameId, stopping
		// at the first match.
		foreach (var mlGame in UIController.instance.mlGameList)
		{
			if (multiPlayerGame.GameId == mlGame.GameId)
			{
				mlGame.GameStatus = (int)GAMESTATUS.ACTIVE;
				break;
			}
		}
		Game.RecordAccept();
		if (multiPlayerGame.Bot)
		{
			multiPlayerGame.FireBotGameFirstMoveTracking();
		}
		// Runs before the list update and ContinueGame, so the opened game already reflects any
		// perk change.
		LevelProgressionManager.CheckAndActivatePremiumTileRackPerk(multiPlayerGame);
		UIController.instance.UpdateMpGameList(multiPlayerGame, true);
		UIController.instance.ContinueGame(multiPlayerGame);
		Track.TrackCounter("dialog", multiPlayerGame.GameId, "", next_game_popup_source, "accept");
	}

	private void SetBroadcastGameTime(MultiPlayerGame mpGame)
	{
		// The expiry time is truncated to int seconds before formatting, and " left" is appended.
		time.text = Util.getStringFormatForTime((int)mpGame.GetBroadcastGameExpiryTime()) + " left";
	}

	/// <summary>
	/// The self "wl" value is comma-separated. An empty string splits into one empty element, which
	/// is treated as zero words rather than one.
	/// </summary>
	public void SetupMOTDProgress(MultiPlayerGame mpGame)
	{
		string[] wordList = mpGame.GetSelfInfo()["wl"].Split(',');
		int curr_index = 0;
		if (wordList.Length == 1 && String.IsNullOrEmpty(wordList[0]))
		{
			curr_index = 0;
		}
		else
		{
			curr_index = wordList.Length;
		}

		// With fewer than three words, one fill point is lit per word: for example, "cat,dog"
		// gives 2, lighting fillPoints[0] and fillPoints[1] and hiding the score. Three or more
		// words show the score instead.
		if (curr_index < 3) //If user doesn't have 3- word list
		{
			motdProgressBar.SetActive(true);
			for (int i = 1; i <= curr_index; i++)  // Turn on all current checkboxes from left to right
			{
				fillPoints[i-1].SetActive(true);
			}

			scores.gameObject.SetActive(false);

		}
		else    // Display score
		{
			scores.gameObject.SetActive(true);
			motdProgressBar.SetActive(false);

		}
	}
	
	/// <summary>
	/// The last turn's key is "-1" for a pass, "-2" for a swap, and otherwise the played tiles,
	/// which are handed to the tile display together with the selected tiles from the value.
	/// </summary>
	private void PopulateWordInfo(MultiPlayerGame mObj)
	{
        string tiles = "";
        string selected_tiles = "";
        
        KeyValuePair<string, string> kvp = mObj.GetWordScoreForLastPlayedTurn(mObj.GetLastPlayedPlayerMeta());
        tiles = kvp.Key;
        selected_tiles = kvp.Value;
        if (tiles == (-1).ToString())
        {
        	passSwapText.text = "THEY PASSED";
        }
        else if (tiles == (-2).ToString())
        {
	        passSwapText.text = "THEY USED SWAP";
        }
        else {
			passSwapText.text = "";
			letterTileDisplay.Init(tiles, selected_tiles, fromMovePanel: true);
        }

    }

	/// <summary>
	/// trackF is "play" or "motd" from init, and becomes the last tracking field.
	/// </summary>
	private void SendClickTracking(string trackF = "")
	{
		Track.TrackCounter("dialog", "", "", next_game_popup_source, trackF);
	}
}
