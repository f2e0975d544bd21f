/*
 * Fills and drives one list row for a multiplayer game in which it is the opponent's turn. init
 * binds the row to a MultiPlayerGame and then sets up the score, the time, the invite and nudge
 * buttons, the match-of-the-day progress bar, the broadcast and chat icons and the profile image.
 * Each of these controls decides what is visible from the game's invite type. Each icon's position
 * depends on which of the other controls are active, so the CheckAndAdjust* and CheckAndShow*
 * methods must run after the visibility they read has been set. Nudging plays a chain of tweens
 * that ends by greying out the nudge button and refreshing the notify-me button.
 */
using DG.Tweening;
using WELREREN;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TheirMovePanel : BasicMovePanel
{
	[Space(4f)]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField]
	private Button panelButton;

	[SerializeField]
	private TMP_Text chatMsgCount;

	[SerializeField]
	private GameObject chatIcon;

	[SerializeField]
	private Button inviteButton;

	[SerializeField]
	private GameObject imageObj;

	[SerializeField]
	private Button nudgeButton;

	[SerializeField]
	private TMP_Text score;

	[SerializeField]
	private TMP_Text time;

	[SerializeField]
	private GameObject progressBar;

	[SerializeField]
	private GameObject[] fillPoints;

	[SerializeField]
	private GameObject broadcastIcon;

	[SerializeField]
	private QuestPanelProfileImage questPanelProfileImage;

	[SerializeField]
	private WELRERENGradient nudgeWELREREN;

	[SerializeField]
	private WELRERENGradient inviteWELREREN;

	[SerializeField]
	private GameObject divider;

	[SerializeField]
	private GameObject notifyMeButton;

	/// <summary>
	/// Both dictionaries are replaced in init by the game's opponent and self info, and later
	/// lookups such as "sc", "fid" and "nm" read from them.
	/// </summary>
	private Dictionary<string, string> oppInfo;

	private Dictionary<string, string> userInfo;

	/// <summary>
	/// CheckAndAdjustBroadcastIconPosition picks one of these four positions, depending on whether
	/// the chat icon and the nudge button are active.
	/// </summary>
	private readonly Vector2 BROADCAST_ICON_POS_WC_WN = new Vector2(-99f, 3f);

	private readonly Vector2 BROADCAST_ICON_POS_WOC_WN = new Vector2(-37f, 3f);

	private readonly Vector2 BROADCAST_ICON_POS_WC_WON = new Vector2(-99f, 3f);

	private readonly Vector2 BROADCAST_ICON_POS_WOC_WON = new Vector2(-30f, 88f);

	private readonly Vector2 CHAT_ICON_POS_WN = new Vector2(-37f, 6f);

	private readonly Vector2 CHAT_ICON_POS_WON = new Vector2(-30f, 88f);

	/// <summary>
	/// The score sits lower (y 68) when the progress bar is hidden and moves up to y 3 when the bar
	/// is shown.
	/// </summary>
	private readonly Vector2 SCORE_POS_WITH_PROGRESS_BAR = new Vector2(229f, 3f);

	private readonly Vector2 SCORE_POS_WO_PROGRESS_BAR = new Vector2(229f, 68f);

	private StringBuilder scoreText = new StringBuilder();

	private string oppRefId = "";

	private readonly Vector3 rotatePos = new Vector3(0f, 0f, 15f);

	public string OppRefId => oppRefId;

	private void Awake()
	{
		oppInfo = new Dictionary<string, string>();
		userInfo = new Dictionary<string, string>();
		GameEvents.OnApplicationResumed += RefreshNotifyMeButton;
	}

	public void OnDestroy()
	{
		GameEvents.OnApplicationResumed -= RefreshNotifyMeButton;
	}

	public void OnPicClicked()
	{
		SoundController.data.playTap();
		if (ProfileScreenV2.IsRefIdValidForProfile(oppRefId))
		{
			if (!string.IsNullOrEmpty(oppRefId))
			{
				UIController.instance.ShowProfileCard(oppRefId, null, ProfileScreenV2.BottomButtonState.PLAY);
			}
		}
	}

	public void OnEnable()
	{
		RefreshNotifyMeButton();
	}

	/// <summary>
	/// Hides the nudge button for a "%BOT%" opponent, a Facebook-invite game, a home-invite FNA
	/// game or a contact-invite game. Otherwise it shows the nudge button and hides notify-me. It
	/// reads selfGame, so it relies on init having bound a game first.
	/// </summary>
	public void RefreshNotifyMeButton()
	{
		if (!(!(oppRefId == "%BOT%") && !selfGame.isFBInviteGame() && !selfGame.isHomeInviteFNAGame()) || selfGame.isContactInviteGame())
		{
			nudgeButton.gameObject.SetActive(false);
		}
		else
		{
			nudgeButton.gameObject.SetActive(true);
			notifyMeButton.SetActive(false);
		}
	}

	public bool PlayerAlreadyNudged(string refId)
	{
		return Game.nudgedPlayers.Contains(oppRefId);
	}

	/// <summary>
	/// selfGame and the opponent data must be set before anything below runs, because every helper
	/// called here reads them.
	/// </summary>
	public override void init(MultiPlayerGame mObj, delegateFunction callback)
	{
		selfGame = mObj;
		oppRefId = mObj.GetOpponentRefId();
		oppInfo = mObj.GetOpponentInfo();
		userInfo = mObj.GetSelfInfo();
		base.transform.localScale = Constants.VECTOR3_ONE;
		// Rows are reused, so the listeners from an earlier game are removed before new ones are
		// added. Otherwise one click would act on several games.
		panelButton.onClick.RemoveAllListeners();
		nudgeButton.onClick.RemoveAllListeners();
		inviteButton.onClick.RemoveAllListeners();
		panelButton.onClick.AddListener(delegate
		{
			callback(mObj);
		});
		panelButton.onClick.AddListener(delegate
		{
			SendClickTracking();
		});
		// A bot opponent gets no nudge. For a real opponent who is already in Game.nudgedPlayers,
		// the button is greyed out at once.
		if (oppRefId == "%BOT%")
		{
			nudgeButton.gameObject.SetActive(false);
		}
		else
		{
			nudgeButton.gameObject.SetActive(true);
			nudgeButton.onClick.AddListener(delegate
			{
				Game.Nudge(oppRefId, mObj, base.gameObject, delegate
				{
					PlayNudgeAnimation();
				});
			});
			if (PlayerAlreadyNudged(oppRefId))
			{
				updateNudgeStatus();
			}
		}
		// The broadcast icon is switched off first so that the chat-icon step below skips
		// positioning it. CheckAndShowBroadcastParams turns it back on and places it if needed.
		broadcastIcon.SetActive(false);
		CheckAndShowChatIcon();
		// Builds text such as "12 vs 9". It throws KeyNotFoundException if either info dictionary
		// lacks "sc".
		score.text = scoreText.Clear().Append(userInfo["sc"]).Append(" vs ").Append(oppInfo["sc"])
			.ToString();
		// Elapsed time is the current timestamp minus LastPlayed. For broadcast and mini games,
		// CheckAndShowBroadcastParams later replaces this with the time left.
		int num = (int)(PSUtil.GetCurrentTimestamp() - mObj.LastPlayed);
		time.text = Util.getStringFormatForTime(num);
		// When passesBasicSyncChecks holds against LastInviteSent, a Facebook-invite game shows a
		// prompt instead of the score.
		if (selfGame.isFBInviteGame() && PSUtil.passesBasicSyncChecks(selfGame.LastInviteSent, 172800L))
		{
			score.text = "REMIND THEM TO PLAY!";
		}
		// For a Facebook invite, the button sends the invite while the check passes. Otherwise the
		// button is shown greyed, and updateInviteStatus gives it the "already sent" listener.
		if (selfGame.isFBInviteGame())
		{
			if (PSUtil.passesBasicSyncChecks(selfGame.LastInviteSent, 172800L))
			{
				inviteButton.gameObject.SetActive(true);
				inviteButton.onClick.AddListener(delegate
				{
					SendGameInvite();
				});
			}
			else
			{
				inviteButton.gameObject.SetActive(true);
				updateInviteStatus();
			}
		}
		else if (selfGame.isHomeInviteFNAGame() || selfGame.isContactInviteGame())
		{
			inviteButton.onClick.AddListener(delegate
			{
				SendFNAGameInvite();
			});
			inviteButton.gameObject.SetActive(true);
		}
		else
		{
			inviteButton.gameObject.SetActive(false);
		}
		// The match-of-the-day bar is shown only when the local user is Player1.
		// InitMotdProgressBar may hide it again.
		if (mObj.MatchOfTheDay && UserWrapper.RefId == mObj.Player1RefId)
		{
			progressBar.SetActive(true);
			InitMotdProgressBar();
		}
		else
		{
			progressBar.SetActive(false);
		}
		CheckAndShowBroadcastParams();
		ProfileData profileData = ProfileManager.GetProfileData(oppRefId);
		if (profileData == null)
		{
			questPanelProfileImage.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
		}
		else
		{
			questPanelProfileImage.Setup(profileData);
		}
		// This runs last because InitMotdProgressBar can deactivate the progress bar after it was
		// shown.
		CheckAndAdjustScorePosition();
	}

	private void CheckAndAdjustScorePosition()
	{
		if (progressBar.activeSelf)
		{
			score.GetComponent<RectTransform>().anchoredPosition = SCORE_POS_WITH_PROGRESS_BAR;
		}
		else
		{
			score.GetComponent<RectTransform>().anchoredPosition = SCORE_POS_WO_PROGRESS_BAR;
		}
	}

	private void CheckAndShowBroadcastParams()
	{
		if (selfGame.IsBroadcastGame() || selfGame.IsMiniGame())
		{
			broadcastIcon.SetActive(true);
			CheckAndAdjustBroadcastIconPosition();
			SetBroadcastGameTime();
		}
	}

	private void SetBroadcastGameTime()
	{
		time.text = Util.getStringFormatForTime(selfGame.GetBroadcastGameExpiryTime()) + " left";
	}

	/// <summary>
	/// Meant for periodic refresh. Broadcast games show time left, and every other game shows time
	/// since LastPlayed.
	/// </summary>
	public void UpdateLapsedTime()
	{
		if (selfGame.IsBroadcastGame())
		{
			SetBroadcastGameTime();
			return;
		}
		int num = (int)(PSUtil.GetCurrentTimestamp() - selfGame.LastPlayed);
		time.text = Util.getStringFormatForTime(num);
	}

	/// <summary>
	/// Greys the nudge button by setting gradient palette entries 11 and 12. It then adds a
	/// DisabledNudge listener without removing the listeners already on the button.
	/// </summary>
	public void updateNudgeStatus()
	{
		nudgeWELREREN.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
		nudgeWELREREN.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
		nudgeWELREREN.OnThemedSetup();
		nudgeButton.onClick.AddListener(delegate
		{
			Game.DisabledNudge(oppRefId);
		});
	}

	/// <summary>
	/// Checks run in order: connectivity, then Facebook login, then the invite check. When the user
	/// is not logged in, the method only starts login and sends nothing. A successful share calls
	/// back updateInviteStatus.
	/// </summary>
	public void SendGameInvite()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
		}
		else if (!Util.IsFbLoggedIn())
		{
			FaceBookInitializer.instance.Login();
		}
		else if (PSUtil.passesBasicSyncChecks(selfGame.LastInviteSent, 172800L))
		{
			FaceBookInitializer.instance.ShareGameStartNonApp(selfGame.Player2Info["fid"], selfGame, updateInviteStatus, "home");
		}
		else
		{
			TimeBarNotif();
			updateInviteStatus();
		}
	}

	public void SendFNAGameInvite()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
		}
		else
		{
			FaceBookInitializer.instance.SendGameStartMessage(selfGame);
		}
	}

	public void updateInviteStatus()
	{
		inviteWELREREN.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
		inviteWELREREN.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
		inviteWELREREN.OnThemedSetup();
		score.text = selfGame.Player1Info["sc"] + " vs " + selfGame.Player2Info["sc"];
		inviteButton.onClick.AddListener(delegate
		{
			TimeBarNotif();
		});
	}

	public void TimeBarNotif()
	{
		Util.ShowMessage("Invite already sent!");
	}

	/// <summary>
	/// Only Facebook-invite games are touched: the button shows while passesBasicSyncChecks holds
	/// and is hidden otherwise.
	/// </summary>
	public void checkAndShowInvitebutton()
	{
		if (selfGame.isFBInviteGame())
		{
			if (PSUtil.passesBasicSyncChecks(selfGame.LastInviteSent, 172800L))
			{
				inviteButton.gameObject.SetActive(true);
			}
			else
			{
				inviteButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Restarts the "ChatButton" animation state from time 0 on the default layer, only when the
	/// chat icon is showing.
	/// </summary>
	public void checkAndAnimateChatButton()
	{
		if (chatIcon.activeSelf)
		{
			chatIcon.GetComponent<Animator>().enabled = true;
			chatIcon.GetComponent<Animator>().Play("ChatButton", -1, 0f);
		}
	}

	public override void ReloadOpponentImage()
	{
		ProfileData profileData = ProfileManager.GetProfileData(oppRefId);
		if (profileData == null)
		{
			questPanelProfileImage.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
		}
		else
		{
			questPanelProfileImage.Setup(profileData);
		}
	}

	/// <summary>
	/// Slides the nudge button to 150 units right of the image over 0.25s. On completion,
	/// DisbaleNudgeButton shakes the image and slides the button back to its starting x.
	/// </summary>
	public void PlayNudgeAnimation()
	{
		float x = nudgeButton.transform.localPosition.x;
		float x2 = imageObj.transform.localPosition.x;
		float endValue = x2 + 150f;
		Tween nudgeTween = nudgeButton.transform.DOLocalMoveX(endValue, 0.25f);
		nudgeTween.OnComplete(delegate
		{
			DisbaleNudgeButton(nudgeTween, x, x2);
		});
	}

	/// <summary>
	/// nudgeFinalPos receives the button's original x. When the return slide ends, the button is
	/// greyed out, and 1 second later the notify-me state is refreshed.
	/// </summary>
	private void DisbaleNudgeButton(Tween nudgeTween, float nudgeFinalPos, float imagePosX)
	{
		RotateImage(imagePosX);
		nudgeTween = nudgeButton.transform.DOLocalMoveX(nudgeFinalPos, 0.25f);
		nudgeTween.OnComplete(delegate
		{
			updateNudgeStatus();
			StartCoroutine(RefreshNotifyEnumerator());
		});
	}

	private IEnumerator RefreshNotifyEnumerator()
	{
		yield return new WaitForSeconds(1f);
		RefreshNotifyMeButton();
	}

	/// <summary>
	/// Over 0.1s the image tilts 15° on z and moves 20 units left. Then ResetImagePos returns it to
	/// its original x and zero rotation.
	/// </summary>
	private void RotateImage(float imagePosX)
	{
		Tween rotateTween = imageObj.transform.DOLocalRotate(rotatePos, 0.1f);
		imageObj.transform.DOLocalMoveX(imagePosX - 20f, 0.1f);
		rotateTween.OnComplete(delegate
		{
			ResetImagePos(imagePosX);
		});
	}

	private void ResetImagePos(float imagePosX)
	{
		imageObj.transform.DOLocalMoveX(imagePosX, 0.1f);
		imageObj.transform.DOLocalRotate(Constants.VECTOR3_ZERO, 0.1f);
	}

	private void SendClickTracking()
	{
		Track.TrackCounter("main", "footer", "game", "their_move", "", selfGame.GameIdForTracking, selfGame.GetOpponentRefId());
	}

	/// <summary>
	/// "wl" is split on commas. An empty string gives one empty element, which counts as 0, so ""
	/// gives 0 and "a,b" gives 2.
	/// </summary>
	private void InitMotdProgressBar()
	{
		string[] array = selfGame.GetSelfInfo()["wl"].Split(',');
		int num = 0;
		num = ((array.Length != 1 || !string.IsNullOrEmpty(array[0])) ? array.Length : 0);
		// With fewer than 3 entries, the first num fill points are lit (e.g. 2 lights
		// fillPoints[0] and [1]). With 3 or more, the bar is hidden.
		if (num < 3)
		{
			// Points are lit only when Player1RefId equals UserWrapper.SyncId. init itself
			// compares Player1RefId with UserWrapper.RefId.
			if (selfGame.Player1RefId == UserWrapper.SyncId)
			{
				for (int i = 1; i <= num; i++)
				{
					fillPoints[i - 1].SetActive(true);
				}
			}
		}
		else
		{
			progressBar.SetActive(false);
		}
		CheckAndAdjustBroadcastIconPosition();
	}

	/// <summary>
	/// Shows the chat icon only for unread messages when chat is not blocked. Its position depends
	/// on the nudge button, so nudge visibility must already be set.
	/// </summary>
	public void CheckAndShowChatIcon()
	{
		int unreadCountForChat = UIController.instance.messenger.getUnreadCountForChat(selfGame.GetOpponentRefId());
		if (unreadCountForChat > 0 && !Game.IsChatBlocked)
		{
			notifyMeButton.SetActive(false);
			chatIcon.SetActive(true);
			// Counts above 9 are capped, e.g. 12 unread shows "9+".
			chatMsgCount.text = ((unreadCountForChat > 9) ? "9+" : unreadCountForChat.ToString());
		}
		else
		{
			RefreshNotifyMeButton();
			chatIcon.SetActive(false);
		}
		if (nudgeButton.gameObject.activeSelf)
		{
			chatIcon.GetComponent<RectTransform>().anchoredPosition = CHAT_ICON_POS_WN;
		}
		else
		{
			chatIcon.GetComponent<RectTransform>().anchoredPosition = CHAT_ICON_POS_WON;
		}
		CheckAndAdjustBroadcastIconPosition();
	}

	/// <summary>
	/// Does nothing while the broadcast icon is hidden, so callers that run before the icon is
	/// enabled leave it unplaced.
	/// </summary>
	private void CheckAndAdjustBroadcastIconPosition()
	{
		if (!broadcastIcon.activeSelf)
		{
			return;
		}
		if (chatIcon.activeSelf)
		{
			if (nudgeButton.gameObject.activeSelf)
			{
				broadcastIcon.GetComponent<RectTransform>().anchoredPosition = BROADCAST_ICON_POS_WC_WN;
			}
			else
			{
				broadcastIcon.GetComponent<RectTransform>().anchoredPosition = BROADCAST_ICON_POS_WC_WON;
			}
		}
		else if (nudgeButton.gameObject.activeSelf)
		{
			broadcastIcon.GetComponent<RectTransform>().anchoredPosition = BROADCAST_ICON_POS_WOC_WN;
		}
		else
		{
			broadcastIcon.GetComponent<RectTransform>().anchoredPosition = BROADCAST_ICON_POS_WOC_WON;
		}
	}

	public void CheckAndShowDivider(bool showDivider)
	{
		divider.SetActive(showDivider);
	}

	/// <summary>
	/// Logs a tracking counter and then asks the platform for notification permission.
	/// </summary>
	public void NotifyMeClicked()
	{
		Track.TrackCounter("main", "footer", "game", "notif_permission");
		Util.RequestForNotificationPermission();
	}
}
