/*
 * Fills one shared notification panel for one of three kinds: leaderboard ended, booster ended, or
 * missed berserk. Awake publishes the instance and caches the background gradient. Init then sets
 * icons, texts, buttons and tracking for the kind, recolours the gradient and toggles which text
 * fields show. The button handlers open the leaderboard, or buy a booster and fall back to the
 * store when cash is short.
 */
using System;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardNotif : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened panel.
	/// </summary>
	public static LeaderboardNotif instance;

	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField] private WELRERENImage panelBg;
	[SerializeField] private GameObject leaderboardIcon;
	[SerializeField] private GameObject boosterIcon;

	[SerializeField] private GameObject smileyIcon;

	[SerializeField] private TMP_Text notifText;
	[SerializeField] private TMP_Text berserkNotifTitle;
	[SerializeField] private TMP_Text berserkNotifDetail;
	
	[SerializeField] private Button checkLeaderboardButton;
	[SerializeField] private Button buyBoosterButton;
	[SerializeField] private TMP_Text boosterCost;

	private const string BOOSTER_ICON = "Leaderboard_power";
	private const string LEADERBOARD_ICON = "Leaderboard_prize";

	private const string BOOSTER_ENDED_TEXT = "Booster has ended!\nGet it again.";
	private const string LEADERBOARD_ENDED_TEXT = "Leaderboard has ended, \ncheck your position!";
	private const string BERSERK_END_NO_SCORE_TEXT = "You missed the free booster today.";
	private const string NEXT_BERSERK_IN_TEXT = "Next in %TIME%";
	
	private readonly WELRERENColorInPalette normalGradientColor1 = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._16);
	private readonly WELRERENColorInPalette normalGradientColor2 = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._15);
	private readonly WELRERENColorInPalette berserkColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._6);
	/// <summary>
	/// Cached in Awake; Init relies on Awake having run first.
	/// </summary>
	private WELRERENGradient panelBgGradient;

	private void Awake()
	{
		instance = this;
		panelBgGradient = panelBg.GetComponent<WELRERENGradient>();
	}

	public void Init(int notifType)
	{
		// Only the missed-berserk case sets this, and it switches the background to one flat
		// colour.
		bool isBerserkModeActive = false;
		// A value matching no case leaves icons and buttons as they were, but the gradient and
		// text toggles below still apply.
		switch (notifType)
		{
			case (int)NotifType.LEADERBOARD_ENDED:
			{
				Track.TrackCounter(Language.MainLang.Track.dialog, "", "", Language.MainLang.Track.leaderboard_over, Language.MainLang.Track.view, "", "", "", "");
				leaderboardIcon.SetActive(true);
				boosterIcon.SetActive(false);
				notifText.text = LEADERBOARD_ENDED_TEXT;
				checkLeaderboardButton.gameObject.SetActive(true);
				buyBoosterButton.gameObject.SetActive(false);
				smileyIcon.gameObject.SetActive(false);
				break;
			}
			case (int)NotifType.BOOSTER_ENDED:
			{
				Track.TrackCounter(Language.MainLang.Track.dialog, "", "", Language.MainLang.Track.booster_over, Language.MainLang.Track.view, "", "", "", "");
				leaderboardIcon.SetActive(false);
				boosterIcon.SetActive(true);
				notifText.text = BOOSTER_ENDED_TEXT;
				boosterCost.text = Runtime.LeaderboardBoosterCost.ToString();
				checkLeaderboardButton.gameObject.SetActive(false);
				buyBoosterButton.gameObject.SetActive(true);
				
				smileyIcon.gameObject.SetActive(false);

				break;
			}
			case (int)NotifType.BERSERK_MISSED:
			{
				leaderboardIcon.SetActive(false);
				boosterIcon.SetActive(false);
				smileyIcon.gameObject.SetActive(true);
				
				Track.TrackCounter(Language.MainLang.Track.dialog, "", "", Language.MainLang.Track.berserk_missed, Language.MainLang.Track.view, "", "", "", "");
				berserkNotifTitle.text = BERSERK_END_NO_SCORE_TEXT;
				// next berserk time
				var tts = LeaderboardDataManager.GetTimeUntilNextBerserkInCurrentLeaderboard();
				string betsBerserkStr = "";
				// With no time left (0 or less) the detail stays empty. For example, 9000 seconds
				// gives 2 hours and 30 minutes, so "Next in 2H : 30M". Hours is only the hours
				// component, so whole days are not shown.
				if(tts > 0)
				{
					TimeSpan ts = System.TimeSpan.FromSeconds(tts);
					string t2 = ts.Hours + "H : " + ts.Minutes + "M";
					betsBerserkStr = NEXT_BERSERK_IN_TEXT.Replace("%TIME%", t2);
				}
				berserkNotifDetail.text = betsBerserkStr;
				checkLeaderboardButton.gameObject.SetActive(false);
				buyBoosterButton.gameObject.SetActive(false);

				// Showing this kind also changes game state: it records the server time of the
				// notice and clears the boosted score.
				Game.LastBerserkEndNotifShownTs = Game.ServerTime;
				Game.BerserkBoostedScore = 0;

				isBerserkModeActive = true;
				break;
			}
		}

		if (isBerserkModeActive)
		{
			panelBgGradient.m_Color1_In_Palette = berserkColor;
			panelBgGradient.m_Color2_In_Palette = berserkColor;
		}
		else
		{
			panelBgGradient.m_Color1_In_Palette = normalGradientColor1;
			panelBgGradient.m_Color2_In_Palette = normalGradientColor2;
		}

		// The two ended kinds use the single notif text, and the berserk kind uses the title and
		// detail instead.
		notifText.gameObject.SetActive(notifType != (int)NotifType.BERSERK_MISSED);
		berserkNotifTitle.gameObject.SetActive(notifType == (int)NotifType.BERSERK_MISSED);
		berserkNotifDetail.gameObject.SetActive(notifType == (int)NotifType.BERSERK_MISSED);

		// The theme is reapplied to the background only when it is marked dirty.
		if (Util.PrimeIsThemeDirty(GameController.data.curThemeInUse))
			panelBg.OnThemedSetup();
	}

	public void CheckLeaderboardClicked()
	{
		Track.TrackCounter("dialog", "", "", "leaderboard_over", "click", "", "", "", "");
		SoundController.data.playTap();

		// Does nothing while Util.CurScreen is 30.
		if (Util.CurScreen != 30)
		{
			UIController.instance.LeaderboardButtonClicked();
		}
	}

	public void BuyBoosterClicked()
	{
		Track.TrackCounter("dialog", "", "", "booster_over", "click", "", "", "", "");
		SoundController.data.playTap();
		// Returns before closing the notification, so with no connection it stays open.
		if (!UIController.instance.CheckForInternet(false))
		{
			return;
		}

		// The notification closes before the checks, so with a booster already active it simply
		// closes with no purchase.
		NotifPanel.instance.CrossButtonClickedOnInPlayNotif();
		
		if (Game.BoosterCount > 0) return;
		
		// With enough cash, it buys the booster, plays the claim animation and refreshes the
		// game-board score panel and coin display. Otherwise it opens the store from the game
		// board.
		if (Economy.TotalCash >= Runtime.LeaderboardBoosterCost)
		{
			Game.BuyLeaderboardBooster("");
			
			ShowBoosterPurchaseAnim();
			GameboardLbScore.instance.SetupPanel();
			GameController.data.UpdateCoins();
		}
		else
		{
			UIController.instance.ShowStoreScreen(GameController.currentGame, "game_board", "");
		}
	}

	public void ShowBoosterPurchaseAnim()
	{
		// The popup receives the booster move count and the booster type; SetAsLastSibling draws
		// it above its siblings.
		var obj = PSScreenManager.ShowPopupImmediate<StorePowerupClaimAnimation>(new object[] { LeaderboardDataManager.BoosterMoveCount, PowerupTypes.Booster });
		obj.transform.SetAsLastSibling();
	}
}
