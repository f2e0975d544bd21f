/*
 * Shows the popup for a finished quest and offers ways to share it. Initialize hands a
 * WeeklyQuest, and optionally two counts, to init. init fills the heading, badge sprite, analytics
 * labels and share text, and plays a sound. It also subscribes LoadBadgeForQuest so that a badge
 * downloaded later replaces the shown sprite when the quest id matches; OnDestroy removes that
 * subscription. The five share methods read screenshotFilename and shareInfo, and
 * DismissQuestCompPanel reads track_o, so init must run before any of them. Dismissing logs a
 * continue event, settles any pending bot animation and goes back through the screen manager.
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


public class QuestCompletePanel : PopupScreen {

	public static QuestCompletePanel instance;
	private WeeklyQuest currentQuest = null;

	[Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
	public Image blackOverlay;
	public Image badge;
	public TMP_Text subHeading;
	public GameObject starEffect;
	public GameObject badgePanel;
	/// <summary>
	/// Analytics label sent on view and on continue. It is reset and filled only when init runs
	/// while Util.CurScreen is 3: BEGINNER_COMPLETE for a completed quest with id 0,
	/// WEEKLY_COMPLETE for any other completed quest, and empty otherwise.
	/// </summary>
	private string track_o = string.Empty;
	private string track_g = string.Empty;
	private string track_s = string.Empty;
	/// <summary>
	/// Image name passed to every share call, built from the quest id, so quest 7 gives
	/// ww_static_quest_7.
	/// </summary>
	private string screenshotFilename = string.Empty;
	private string shareInfo = string.Empty;
	/// <summary>
	/// While true, DismissQuestCompPanel returns at once and the panel cannot be dismissed through
	/// it.
	/// </summary>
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
		// The animation drives the badge's parent rather than the badge itself, so the whole badge
		// group scales together with the overlay fade.
		Sequence s = AnimationManager.Style.AnimateBadgePopup(badge.transform.parent.GetComponent<RectTransform>(), blackOverlay, null);
		// The kill callback forces the end state, so a sequence cut short still leaves the badge
		// group at full scale and the overlay at alpha 191 of 255, about 75 percent opaque.
		s.OnKill(() => {
            badge.transform.parent.GetComponent<RectTransform>().localScale = Constants.VECTOR3_ONE;
            Color32 temp = blackOverlay.color;
            blackOverlay.color = new Color32(temp.r, temp.g, temp.b, 191);
        });
	}

	/// <summary>
	/// Dismisses first. Then, only while Util.CurScreen is 3 and a GameController exists, it lets
	/// that controller decide about showing chat suggestions.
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
			// A pending bot animation runs only when the opponent ref id is %BOT% or the game is
			// solo, and only while a bot move is under way. In every case the callback is then
			// cleared, so it cannot run again later.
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
		// Three or more arguments must be WeeklyQuest, int, int to reach init with the counts. One
		// or two arguments need only a WeeklyQuest first, and both counts are passed as -1. Any
		// other shape skips init and keeps the previous quest's fields, while base.Initialize is
		// called in every case.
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
		// Badge downloads are raised for any quest, so only a sprite whose id matches the shown
		// quest is applied.
		if (currentQuest.Id == id)
		{
			badge.sprite = s;
		}
	}

	private void OnDestroy()
	{
		GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
	}

	/// <summary>
	/// Leaving the panel resumes the game by unpausing it and turning its camera back on, if a
	/// GameController exists.
	/// </summary>
	private void OnDisable()
	{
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
        // A non-negative count means Initialize supplied the counts; the default -1 skips the
        // power-up refresh.
        if (wordRadarsEarned >= 0)
		{
			if (Util.CurScreen==3 && GameController.data != null && PowerupManager.instance != null)
				PowerupManager.instance.UpdatePowerUpData();

		}
		// Share setup reads CurrentQuest, so it has to follow the assignment at the top of init.
		InitializeShareOptions();
		SoundController.data.playQuestComplete();
	}

	void InitializeShareOptions()
	{       
		string badgeName = WeeklyQuests.CurrentQuest.BadgeName;
		// Quest id 0 uses a fixed badge name instead of the one from WeeklyQuests.CurrentQuest.
		if (CurrentQuest.Id == 0)
			badgeName = "Beginner's Quest";
		screenshotFilename = "ww_static_quest_" + CurrentQuest.Id.ToString();
		// Share text is the first name and badge name joined by a colon, the name's spaces made
		// commas as the share link needs, such as Sam:Beginner's,Quest.
		shareInfo = Util.getFirstName(Game.Name, false) + ":" + badgeName.Replace(" ", ",");
		Track.TrackCounter("dialog", "", "", "quest_share", "view", "", "", "", "");
	}
	
	public void FacebookShare()
	{
		// Without a connection, a noInternet notification is shown and the method returns before
		// sharing or logging; the same guard opens every share method.
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}
		// Shares the prepared image and text to the Facebook app package, together with the link
		// stored under BINGO_DYNAMIC_LINK. If that key was never stored, PlayerPrefs gives an
		// empty string.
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
		// An empty package name is passed here instead of a specific app's, and the event is
		// logged as other.
		UIController.instance.ShareWithStaticImage("", "", screenshotFilename, shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "quest");
		Track.TrackCounter("dialog", "", "", "quest_share", "other", "", "", "", "");
	}
}
