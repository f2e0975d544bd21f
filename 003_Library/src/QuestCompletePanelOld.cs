/*
 * Displays a quest-completion popup with a badge and buttons for sharing it to several apps.
 * Initialize checks its arguments and calls init. init stores the quest, picks the subheading,
 * loads the badge sprite, sets the tracking strings, plays the completion sound, and builds the
 * share file name and text. It also registers LoadBadgeForQuest on
 * GameEvents.OnSuccessfullBadgeDownload, which OnDestroy undoes. The share buttons and dismissal
 * depend on the fields init wrote. Dismissal tracks a continue event, runs or drops a queued bot
 * animation, and triggers the screen manager's back action.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Firebase;
using Firebase.Analytics;
using WellaLor;
using TMPro;


public class QuestCompletePanelOld : PopupScreen {

	public static QuestCompletePanelOld instance;
	/// <summary>
	/// Quest on display. init and the CurrentQuest setter write it; badge matching and share setup
	/// read it.
	/// </summary>
	private WeeklyQuest currentQuest = null;

	[Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
	public Image blackOverlay;
	public Image badge;
	public TMP_Text subHeading;
	public GameObject starEffect;
	public GameObject badgePanel;
	/// <summary>
	/// Dialog tracking label, emptied and recomputed by init only when Util.CurScreen is 3. It
	/// becomes bq_complete for a completed quest with id 0 and wq_complete for any other completed
	/// quest. When init runs on another screen, the label keeps whatever an earlier call left.
	/// </summary>
	private string track_o = string.Empty;
	private string track_g = string.Empty;
	private string track_s = string.Empty;
	/// <summary>
	/// Share image name: the quest id appended to ww_static_quest_, for example ww_static_quest_12
	/// for quest 12.
	/// </summary>
	private string screenshotFilename = string.Empty;
	/// <summary>
	/// Share text: the player's first name, a colon, then the badge name with spaces turned into
	/// commas, so a badge named Gold Star ends in :Gold,Star.
	/// </summary>
	private string shareInfo = string.Empty;
	private bool disableScreentap = false;
	private const string BEGINNER_COMPLETE = "bq_complete";
	private const string WEEKLY_COMPLETE = "wq_complete";
	public WeeklyQuest CurrentQuest {
		get {
			return currentQuest;
		}
		set {
			currentQuest = value;
		}
	}

	public override void IntroAnimation()
	{
		badge.gameObject.SetActive(true);
		Sequence s = AnimationManager.Style.AnimateBadgePopup(badge.transform.parent.GetComponent<RectTransform>(), blackOverlay, null);
		// When the sequence is killed, the badge's parent snaps to scale one and the overlay alpha
		// to 191, so an interrupted animation leaves no half-finished state.
		s.OnKill(() => {
            badge.transform.parent.GetComponent<RectTransform>().localScale = Constants.VECTOR3_ONE;
            Color32 temp = blackOverlay.color;
            blackOverlay.color = new Color32(temp.r, temp.g, temp.b, 191);
        });
	}

	/// <summary>
	/// Dismissal runs before GameController is asked about chat suggestions, which happens only
	/// when Util.CurScreen is 3.
	/// </summary>
	public void CloseQuestCompPanel() {
		DismissQuestCompPanel();
		if(Util.CurScreen==3 && GameController.data != null)
		{
			GameController.data.CheckAndShowChatSuggestionsPopupVar1(true);
		}
	}

	public void DismissQuestCompPanel()
	{
		if (!disableScreentap)
		{
			Track.TrackCounter("dialog", "", "", track_o, "continue", "", "", "", "");
			BingoPopup.willShowQuestPopup = false;
			// The queued bot animation plays only against a %BOT% opponent or in a solo game, and
			// only while a bot move is in progress. If it exists but those conditions fail, it is
			// discarded; either way it is set to null, so it fires at most once.
			if (GameController.showBotAnimation != null && (GameController.currentGame.GetOpponentRefId().Equals("%BOT%") || GameController.currentGame.isSoloPlayGame()) && GameController.data.BotMoveInProgress)
			{
				GameController.showBotAnimation();
				GameController.showBotAnimation = null;
			}
			else if (GameController.showBotAnimation != null)
			{
				GameController.showBotAnimation = null;
			}
			PSScreenManager.BackActionOnFocus();

		}
	}

	public override BaseScreen Initialize(params object[] parameters)
	{
		// With three or more arguments, all three types are checked before init gets the two
		// counts. With one or two, only the first must be a WeeklyQuest, and the counts default to
		// -1. Empty or mistyped arguments skip init, leaving fields from any earlier call.
		if (parameters.Length > 2)
		{
			if(parameters.Length > 2 && parameters[0] is WeeklyQuest && parameters[1] is int && parameters[2] is int)
				init(parameters[0] as WeeklyQuest, (int)parameters[1], (int)parameters[2]);
		}
		else if(parameters.Length != 0)
		{
			if (parameters[0] is WeeklyQuest)
				init(parameters[0] as WeeklyQuest, -1, -1);
		}
		return base.Initialize(parameters);
	}

	public void LoadBadgeForQuest(int id, Sprite s)
	{
		// Ignores sprites downloaded for other quests.
		if (currentQuest.Id == id)
		{
			badge.sprite = s;
		}
	}

	private void OnDestroy()
	{
		GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
	}

	private void OnDisable()
	{
		// Resumes play when the panel goes away, guarded against a missing GameController.
		if (GameController.data != null)
		{
			GameController.data.paused = false;
			GameController.data.ToggleCamera(true);
		}
	}

	public void init(WeeklyQuest currentQuest, int wordRadarsEarned = -1, int superSwapsEarned = -1) {
		this.currentQuest = currentQuest;
		track_g = this.currentQuest.Id.ToString();
        track_s = Game.GetUserCohortString();
		if (currentQuest != null && currentQuest.Id == 0)
		{
			subHeading.text = "Beginner's Quest Completed";
		}
		else
		{
			subHeading.text = "Weekly Quest Completed";
		}
		// Subscribed here and removed in OnDestroy; the sprite set next stays shown until a
		// matching download replaces it.
		GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
		badge.sprite = WeeklyQuests.GetSpriteForQuestId(currentQuest.Id);
		if (Util.CurScreen == 3)
		{
			track_o = string.Empty;
			if (currentQuest.QuestCompleted)
			{
				if (currentQuest.Id == 0)
				{
					track_o = BEGINNER_COMPLETE;
				}
				else
				{
					track_o = WEEKLY_COMPLETE;
				}
			}
			Track.TrackCounter("dialog", "", "", track_o, "view", track_g, track_s, "", "");
		}
        // A wordRadarsEarned of zero or more triggers a power-up data refresh, but only when
        // Util.CurScreen is 3 and both GameController and PowerupManager exist.
        if (wordRadarsEarned >= 0)
		{
			if (Util.CurScreen==3 && GameController.data != null && PowerupManager.instance != null)
				PowerupManager.instance.UpdatePowerUpData();

		}
		// Must come after the quest is stored above, since share setup reads CurrentQuest.
		InitializeShareOptions();
		SoundController.data.playQuestComplete();
	}

	void InitializeShareOptions()
	{       
		// The badge name comes from WeeklyQuests.CurrentQuest, except for quest id 0, which always
		// uses Beginner's Quest.
		string badgeName = WeeklyQuests.CurrentQuest.BadgeName;
		if (CurrentQuest.Id == 0)
			badgeName = "Beginner's Quest";
		screenshotFilename = "ww_static_quest_" + CurrentQuest.Id.ToString();
		shareInfo = Util.getFirstName(Game.Name, false) + ":" + badgeName.Replace(" ", ",");
		Track.TrackCounter("dialog", "", "", "quest_share", "view", "", "", "", "");
	}
	
	public void FacebookShare()
	{
		// Every share method starts with this check: when offline, it shows the noInternet notice
		// and returns without sharing or tracking.
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}
		// Targets the Facebook app by package name. The link comes from the PlayerPrefs key
		// BINGO_DYNAMIC_LINK and is empty if it was never stored.
		UIController.instance.ShareWithStaticImage("com.facebook.katana", "", screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "quest");
		Track.TrackCounter("dialog", "", "", "quest_share", "fb", "", "", "", "");
	}

	public void TwitterShare()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}
		UIController.instance.ShareWithStaticImage("com.twitter.android", "", screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "quest");
		Track.TrackCounter("dialog", "", "", "quest_share", "twitter", "", "", "", "");
	}

	public void MessengerShare()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}
		UIController.instance.ShareWithStaticImage("com.facebook.orca", "", screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "quest");
		Track.TrackCounter("dialog", "", "", "quest_share", "messenger", "", "", "", "");
	}
	
	public void WhatsappShare()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}
		UIController.instance.ShareWithStaticImage("com.whatsapp", "", screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "quest");
		Track.TrackCounter("dialog", "", "", "quest_share", "whatsapp", "", "", "", "");
	}
	
	public void OtherShare()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}
		// Passes an empty package name rather than naming an app, and is tracked as other.
		UIController.instance.ShareWithStaticImage("", "", screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "quest");
		Track.TrackCounter("dialog", "", "", "quest_share", "other", "", "", "", "");
	}
}
