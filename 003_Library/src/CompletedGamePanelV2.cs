/*
 * Draws one finished multiplayer game as a list row, picking between a won/lost/drawn layout and a
 * declined/resigned/timed-out layout from the game's status code. init copies the opponent info,
 * the player's own info and the status from the game, moves the shared rematch button and
 * broadcast icon under the chosen panel, sets the row height and wires the panel's button to the
 * caller's callback. SetGameStatus turns the status into text from the viewer's side: the same
 * code reads as "you" or "they" depending on whether the local user is player 1. OnPicClicked and
 * ReloadOpponentImage work from the oppRefId and status that the last init stored, and
 * ReloadOpponentImage needs init to have turned on one of the two panels.
 */
using System.Collections.Generic;
using System.Text;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class CompletedGamePanelV2 : BasicMovePanel
{
	[Space]
	[Header("TIMED OUT PANEL REFERENCES")]
	public TMPro.TMP_Text to_gameStatus;

	public GameObject partitonLine;

	public QuestPanelProfileImage to_oppProfileImage;

	[Space, Header("WON LOST PANEL REFERENCES")]
	public TMPro.TMP_Text finalScore;

	public TMPro.TMP_Text gameStatus;

	public QuestPanelProfileImage oppProfileImage;

	public QuestPanelProfileImage userProfileImage;

	public RectTransform gameStatusRT;

	/// <summary>
	/// Opponent ref id from the last init; used to look up cached profile data and to open the
	/// profile card.
	/// </summary>
	public string oppRefId = string.Empty;

	/// <summary>
	/// Status code copied from the game in init; 1, 2 and 4 select the won/lost panel, and any
	/// other value selects the timed-out panel.
	/// </summary>
	private int gameStatusValue = 0;

	[Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
	public GameObject timedOutPanel;

	public GameObject wonLosePanel;

	public Button rematchButton;

	public GameObject broadcastIcon;

	public LayoutElement layoutElement;

	/// <summary>
	/// Has to be set before init runs; if it is still null then, the rematch button is shown but
	/// has no listener.
	/// </summary>
	public BasicMovePanel.delegateFunction rematchCallback;

	/// <summary>
	/// Info dictionaries from the game, read by the keys "fid", "nm" and "sc"; a missing key makes
	/// the indexer throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, string> oppInfo;

	private Dictionary<string, string> userInfo;

	private StringBuilder scoreText;

	private Button panelButton;

	private void Awake()
	{
		scoreText = new StringBuilder();
	}

	public void OnPicClicked()
	{

		if (!ProfileScreenV2.IsRefIdValidForProfile(oppRefId))
		{
			return;
		}

		// sometimes oppRefId is null and profile screen is trying to fetch the profile data if anyone clicks the profile pic.
		// we need to stop user from clicking the picture if oppRefId is null.

		if (!string.IsNullOrEmpty(oppRefId))
		{
			SoundController.data.playTap();

			// For declined games (-1 or -2) the card opens in the CREATE state with no callback;
			// for any other status it offers REMATCH wired to RematchButtonClicked.
			if (gameStatusValue == -2 || gameStatusValue == -1) // opponent declined the game or you declined the game
			{
				UIController.instance.ShowProfileCard(oppRefId, null, ProfileScreenV2.BottomButtonState.CREATE, "main");
			}
			else
			{
				UIController.instance.ShowProfileCard(oppRefId, RematchButtonClicked, ProfileScreenV2.BottomButtonState.REMATCH, "main");
			}
		}
	}

	private void RematchButtonClicked()
	{
		// Uses the base class's selfGame, not the game object passed to init.
		UIController.instance.RematchButtonClicked(selfGame);
	}

	public override void init(MultiPlayerGame mObj, BasicMovePanel.delegateFunction callback)
	{
		transform.localScale = Constants.VECTOR3_ONE;

		// Listeners are cleared first so that calling init again on the same panel does not leave
		// handlers for an earlier game.
		rematchButton.onClick.RemoveAllListeners();
		// Shown again on every init because SetGameStatus or the D0 FTUE check may have hidden it
		// for a previous game.
		rematchButton.gameObject.SetActive(true);
		if (rematchCallback != null)
		{
			// The lambda captures mObj, so the button acts on the game given to this init call.
			rematchButton.onClick.AddListener(() => rematchCallback(mObj));
		}

		oppInfo = mObj.GetOpponentInfo();
		userInfo = mObj.GetSelfInfo();
		oppRefId = mObj.GetOpponentRefId();

		gameStatusValue = mObj.GameStatus;

		// A winner (1 or 2) or a draw (4) uses the shorter 230 row; any other code uses 248. For
		// example, status -5 gives height 248 and the timed-out panel.
		if (gameStatusValue == 1 || gameStatusValue == 2 || gameStatusValue == 4)
		{
			layoutElement.preferredHeight = 230f;
			panelButton = wonLosePanel.GetComponent<Button>();

			// The rematch button and the broadcast icon are single objects shared by both layouts,
			// so they are reparented into whichever panel will be visible.
			rematchButton.transform.SetParent(wonLosePanel.transform);
			broadcastIcon.transform.SetParent(wonLosePanel.transform);

			ShowWonLosePanel(mObj);
		}
		else
		{
			layoutElement.preferredHeight = 248f;
			panelButton = timedOutPanel.GetComponent<Button>();

			rematchButton.transform.SetParent(timedOutPanel.transform);
			broadcastIcon.transform.SetParent(timedOutPanel.transform);

			ShowTimedOutPanel(mObj);
		}

		// panelButton is the Button on the panel chosen above; tapping it passes this game to the
		// caller's callback.
		panelButton.onClick.RemoveAllListeners();
		panelButton.onClick.AddListener(() => callback(mObj));

		// Runs after the panel is chosen, so the icon, now under the visible panel, shows only
		// when selfGame is a broadcast game.
		CheckAndShowBroadacastIcon();

		// hide rematch button for d0 ftue game
		if (mObj.isD0FtueGame() && Experiments.D0Ftue == 1)
		{
			rematchButton.gameObject.SetActive(false);
		}
	}

	private void CheckAndShowBroadacastIcon()
	{
		if (selfGame.IsBroadcastGame())
		{
			broadcastIcon.SetActive(true); 
		}
		else
		{
			broadcastIcon.SetActive(false);
		}
	}

	private void ShowWonLosePanel(MultiPlayerGame mObj)
	{
		wonLosePanel.SetActive(true);
		timedOutPanel.SetActive(false);

		// The cached profile is used when there is one; otherwise the image is built from the raw
		// opponent info under "fid" and "nm".
		ProfileData profileData = ProfileManager.GetProfileData(oppRefId, false);
		if (profileData == null)
		{
			oppProfileImage.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
		}
		else
		{
			oppProfileImage.Setup(profileData, false, "", false);
		}

		ProfileData profileData2 = ProfileManager.GetProfileData(UserWrapper.SyncId, false);
		userProfileImage.Setup(profileData2, false, "", false);

		// finalScore is optional; when set, user "sc" 320 and opponent "sc" 275 display as "320 vs
		// 275".
		if (finalScore != null)
		{
			finalScore.text = userInfo["sc"] + " vs " + oppInfo["sc"];
		}

		SetGameStatus(gameStatusValue, mObj);
	}

	private void ShowTimedOutPanel(MultiPlayerGame mObj)
	{
		wonLosePanel.SetActive(false);
		timedOutPanel.SetActive(true);

		ProfileData profileData = ProfileManager.GetProfileData(oppRefId, false);
		if (profileData == null)
		{
			to_oppProfileImage.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
		}
		else
		{
			to_oppProfileImage.Setup(profileData, false, "", false);
		}

		SetGameStatus(gameStatusValue, mObj);
	}

	/// <summary>
	/// Status codes are absolute: 1 means player 1 won and 2 means player 2 won, with -1/-2, -3/-4
	/// and -5/-6 pairing the same way. Example: with status 1 the WINNER label goes under the
	/// user's image when the user is player 1, and under the opponent's image otherwise. Codes not
	/// listed leave the texts unchanged, and declines also hide the rematch button.
	/// </summary>
	private void SetGameStatus(int gameStatusValue, MultiPlayerGame mObj)
	{
		if (UserWrapper.SyncId == mObj.Player1RefId)
		{
			if (gameStatusValue == -1)
			{
				to_gameStatus.text = "YOU DECLINED!";
				rematchButton.gameObject.SetActive(false);
			}

			else if (gameStatusValue == -2)
			{
				to_gameStatus.text = "THEY DECLINED";
				rematchButton.gameObject.SetActive(false);
			}

			else if (gameStatusValue == 1)
			{
				gameStatus.text = "WINNER";
				SetGameStatusParent(userProfileImage.gameObject);
			}

			else if (gameStatusValue == 2)
			{
				gameStatus.text = "WINNER";
				SetGameStatusParent(oppProfileImage.gameObject);
			}

			else if (gameStatusValue == -3)
			{
				to_gameStatus.text = "YOU RESIGNED!";
			}

			else if (gameStatusValue == -4)
			{
				to_gameStatus.text = "THEY RESIGNED!";
			}

			else if (gameStatusValue == 4)
			{
				gameStatus.text = "DREW";
				SetGameStatusParent(null, true);
			}

			else if (gameStatusValue == -5)
			{
				to_gameStatus.text = "YOU TIMED OUT!";
			}

			else if (gameStatusValue == -6)
			{
				to_gameStatus.text = "THEY TIMED OUT!";
			}

			return;
		}


		// The local user is player 2 here, so every code reads with "you" and "they" swapped.
		if (gameStatusValue == -1)
		{
			to_gameStatus.text = "THEY DECLINED";
			rematchButton.gameObject.SetActive(false);
		}
		else if (gameStatusValue == -2)
		{
			to_gameStatus.text = "YOU DECLINED!";
			rematchButton.gameObject.SetActive(false);
		}
		else if (gameStatusValue == 1)
		{
			gameStatus.text = "WINNER";
			SetGameStatusParent(oppProfileImage.gameObject);
		}
		else if (gameStatusValue == 2)
		{
			gameStatus.text = "WINNER";
			SetGameStatusParent(userProfileImage.gameObject);
		}
		else if (gameStatusValue == -3)
		{
			to_gameStatus.text = "THEY RESIGNED!";
		}
		else if (gameStatusValue == -4)
		{
			to_gameStatus.text = "YOU RESIGNED!";
		}
		else if (gameStatusValue == 4)
		{
			gameStatus.text = "DREW";
			SetGameStatusParent(null, true);
		}
		else if (gameStatusValue == -5)
		{
			to_gameStatus.text = "THEY TIMED OUT!";
		}
		else if (gameStatusValue == -6)
		{
			to_gameStatus.text = "YOU TIMED OUT!";
		}
	}

	/// <summary>
	/// Picks the image on whichever panel is active; if neither is active, PSUtil.ThrowException is
	/// called with the game id.
	/// </summary>
	public override void ReloadOpponentImage()
	{
		ProfileData profileData = ProfileManager.GetProfileData(oppRefId, false);

		if (wonLosePanel.activeSelf)
		{
			if (profileData == null)
			{
				oppProfileImage.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
			}
			else
			{
				oppProfileImage.Setup(profileData, false, "", false);
			}
		}
		else if (timedOutPanel.activeSelf)
		{
			if (profileData == null)
			{
				to_oppProfileImage.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
			}
			else
			{
				to_oppProfileImage.Setup(profileData, false, "", false);
			}
		}
		else
		{
			PSUtil.ThrowException("Error/Issue in reloading the image.. GameId: " + selfGame.GameId);
		}
	}

	/// <summary>
	/// parent must not be null unless matchDrawn is true. For a draw the label keeps its current
	/// parent and gets a fixed 322.56 x 128 size, anchored bottom-left at (149, 30). Otherwise it
	/// moves under the winner's image, becomes the last sibling so it draws on top, and sits at the
	/// image's bottom centre with no offset.
	/// </summary>
	private void SetGameStatusParent(GameObject parent, bool matchDrawn = false)
	{
		if (parent == null && matchDrawn)
		{
			gameStatusRT.sizeDelta = new Vector2(322.56f, 128f);
			RectTransformTool.SetAnchorPreset(gameStatusRT, RectTransformTool.AnchorPreset.BottomLeft);
			gameStatusRT.anchoredPosition = new Vector2(149f, 30f);
		}
		else
		{
			gameStatusRT.SetParent(parent.transform);
			gameStatusRT.SetAsLastSibling();
			RectTransformTool.SetAnchorPreset(gameStatusRT, RectTransformTool.AnchorPreset.BottomCenter);
			RectTransformTool.SetPivotPreset(gameStatusRT, RectTransformTool.PivotPreset.BottomCenter);
			gameStatusRT.anchoredPosition = Constants.vector2_ZERO;
		}
	}

	/// <summary>
	/// The caller decides whether this row shows the divider line.
	/// </summary>
	public void CheckAndShowDivider(bool showDivider)
	{
		partitonLine.SetActive(showDivider);
	}
}
