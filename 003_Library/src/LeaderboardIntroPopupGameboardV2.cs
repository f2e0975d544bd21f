/*
 * Shows a leaderboard popup on the game board in one of four variants: a first-day panel, an
 * intermediate panel for variants 2 and 3 (optionally with a rank-up animation), or a results
 * panel for variant 4. The static GetRequirements, GetPriority and GetInitParameters test the same
 * two cases: an intro before a turn is played, and a rank animation after one. GetInitParameters
 * builds the array that Initialize parses. Initialize picks the panel and tracking tag through
 * SetupPopup, then logs a view. Show and OutroAnimation move the shared leaderboard score object
 * to another canvas while the popup is open and back afterwards.
 */
using DG.Tweening;

public class LeaderboardIntroPopupGameboardV2 : WellaLor.PopupScreen
{
	private int _popupVariant = -1;
	/// <summary>
	/// Static, so once a rank-up animation has been shown this stays true for every later instance
	/// for the rest of the run.
	/// </summary>
	public static bool firstRankUpAnimationInSessionPlayed = false;

	private bool _isShowingRankAnimation;
	private int _lastPlayerPos;

	private UnityEngine.CanvasGroup _panelContainerCanvasGroup;
	
	[UnityEngine.SpaceAttribute]
	[UnityEngine.HeaderAttribute("Leaderboard Intro Popup References")]
	[UnityEngine.SerializeField] private UnityEngine.UI.Image arrow;
	[UnityEngine.SerializeField] private UnityEngine.RectTransform panelContainer;
	
	[UnityEngine.SerializeField] private LeaderboardIntroPopupSubpanel day1Panel;
	[UnityEngine.SerializeField] private LeaderboardIntroPopupSubpanel intermediatePanel;
	[UnityEngine.SerializeField] private LeaderboardIntroPopupSubpanel resultsPanel;
	
	private UnityEngine.GameObject lbScoreInstance => GameboardLbScore.instance.gameObject;

	// track
	private string track_o = "";

	public override WellaLor.BaseScreen Initialize(params object[] parameters)
	{
		// Only ints from 1 to 4 are accepted. Otherwise _popupVariant keeps its current value (-1
		// on a new instance), and SetupPopup's default branch shows the day-one panel.
		if (parameters is { Length: > 0 } && parameters[0] is int { } a && a >= 1 && a <= 4)
		{
			_popupVariant = a;
		}
		else
		{
			UnityEngine.Debug.LogError("Issue with parameter passed for LeaderboardIntroPopupGameboardV2, defaulting to variant 0");
		}
		
		// The "game_board" tag comes from the first branch of GetInitParameters and makes the data
		// manager store the intro popup values.
		if (parameters is { Length: > 1 } && parameters[1] is string b && b.ToString() == "game_board")
		{
			LeaderboardDataManager.SetIntroPopupValues();
		}

		_isShowingRankAnimation = false;
		_lastPlayerPos = -1;

		// The rank case is built by GetInitParameters as {2, true, LastPlayerPos}, so index 1 is
		// the animation flag and index 2 is the previous position passed to the intermediate
		// panel.
		if (_popupVariant == 2)
		{
			if (parameters.Length >= 3)
			{
				if (parameters[1] is bool)
				{
					_isShowingRankAnimation = (bool)parameters[1];
					if (_isShowingRankAnimation) firstRankUpAnimationInSessionPlayed = true;
				}

				if (parameters[2] is int)
				{
					_lastPlayerPos = (int)parameters[2];
				}
			}
		}

		// Fetched before SetupPopup, which sets its alpha to 0 so the panel stays hidden until the
		// intro fade.
		_panelContainerCanvasGroup = panelContainer.GetComponent<UnityEngine.CanvasGroup>();
		
		SetupPopup();

		// Sent after SetupPopup so track_o already holds the variant's tag.
		Track.TrackCounter("dialog", "", "", track_o, "view", "", "", "", "");
		
		return base.Initialize(parameters);
	}

	public override void Show()
	{
		// reparent the lb score instance 
		if (GameboardLbScore.instance != null)
		{
			// Moved onto the stretched letter-tile canvas while the popup is open; OutroAnimation
			// moves it back to the upper canvas.
			lbScoreInstance.transform.SetParent(GameController.data.letterTileCanvasStreched.transform);
		}

		base.Show();
	}

	public override void IntroAnimation()
	{
		arrow.fillAmount = 0;
		StartCoroutine(IntroAnimCoroutine());
	}

	private System.Collections.IEnumerator IntroAnimCoroutine()
	{
		// Waits for the end of the frame before reading the panel's rect height and starting the
		// tweens.
		yield return new UnityEngine.WaitForEndOfFrame();
		
		DG.Tweening.DOTweenModuleUI.DOFade(_panelContainerCanvasGroup, 1, 0.25f);
		// Starts the panel one full height below its resting Y of 0. For example, a 600-unit panel
		// starts at -600 and slides up over 0.25s while fading in, and only then does the arrow
		// fill.
		panelContainer.anchoredPosition = new UnityEngine.Vector2(panelContainer.anchoredPosition.x, -panelContainer.rect.height);
		DG.Tweening.DOTweenModuleUI.DOAnchorPosY(panelContainer, 0, 0.25f).OnComplete(() =>
		{
			DG.Tweening.DOTweenModuleUI.DOFillAmount(arrow, 1, 0.5f);
		});
	}

	public override void OutroAnimation(System.Action outroCallback)
	{
		DG.Tweening.DOTweenModuleUI.DOFillAmount(arrow, 0, 0.5f);
		
		DG.Tweening.DOTweenModuleUI.DOFade(_panelContainerCanvasGroup, 0, 0.25f);
		// The 0.5s arrow unfill and the 0.25s slide-out run together, so the reparenting and the
		// callback happen when the slide ends, before the arrow finishes.
		DG.Tweening.DOTweenModuleUI.DOAnchorPosY(panelContainer, -panelContainer.rect.height, 0.25f).OnComplete(() =>
		{
			if (GameboardLbScore.instance != null)
			{
				lbScoreInstance.transform.SetParent(GameController.data.upperCanvas.transform);
			}
			outroCallback?.Invoke();
		});
	}

	private void SetupPopup()
	{
		_panelContainerCanvasGroup.alpha = 0;
		day1Panel.gameObject.SetActive(false);
		intermediatePanel.gameObject.SetActive(false);
		resultsPanel.gameObject.SetActive(false);
		arrow.gameObject.SetActive(true);

		// Variants 2 and 3 share the intermediate panel and differ only in their tag. Variant 4
		// shows results without the arrow, and any other value, including -1, shows the day-one
		// panel.
		switch (_popupVariant)
		{
			case 2:
			case 3:
			{
				track_o = "leaderboard2";
				if(_popupVariant == 3) track_o = "leaderboard3";
				
				intermediatePanel.gameObject.SetActive(true);
				intermediatePanel.Init(_popupVariant, _isShowingRankAnimation, _lastPlayerPos);
				break;
			}
			case 4:
			{
				resultsPanel.gameObject.SetActive(true);
				arrow.gameObject.SetActive(false);
				resultsPanel.Init();
				track_o = "leaderboard_over";
				break;
			}
			default:
			{
				day1Panel.gameObject.SetActive(true);
				day1Panel.Init();
				track_o = "leaderboard1";
				break;
			}
		}

		// A rank animation overrides whatever tag the variant chose.
		if (_isShowingRankAnimation) track_o = "rank_update";
	}

	public void CloseButtonClicked()
	{
		Track.TrackCounter("dialog", "", "", track_o, "continue", "", "", "", "");
		SoundController.data.playTap();
		
		CheckHide();
	}

	public void SeeFullLeaderboardButtonClicked()
	{
		Track.TrackCounter("dialog", "", "", track_o, "leaderboard", "", "", "", "");
		SoundController.data.playTap();

		LeaderboardScreen.prevOpenMpGame = GameController.currentGame;
		UIController.instance.LeaderboardButtonClicked();
	}

	public static bool CanShowLBIntroPopupOnGameboardView(int lbIntroVal)
	{
		// Requires a game in progress and an unlocked leaderboard. Beyond that, it needs either an
		// intro index other than -1 while the score can be shown, or an inactive leaderboard whose
		// index is the results-for-user state.
		return GameController.IsCurrentGameInProgress
		       && LeaderboardDataManager.IsLeaderboardUnlocked()
		       && ((lbIntroVal != -1 && LeaderboardDataManager.CanShowLbScoreInGameboard()) || (!LeaderboardDataManager.IsLeaderBoardActive() && lbIntroVal == (int)LbState.LeaderboardResultsForUser));
	}

	public static object[] GetInitParameters()
	{
		int lbIntroVal = LeaderboardDataManager.GetIntroPopupIndex();
		if (!GameController.turnPlayedOnGameboard && CanShowLBIntroPopupOnGameboardView(lbIntroVal))
		{
			return new object[] { lbIntroVal, "game_board" };
		}

		if (GameController.turnPlayedOnGameboard && GameController.data != null && LeaderboardUIManager.ShouldShowRankAnimationPopup())
		{
			return new object[] { 2, true, LeaderboardDataManager.LastPlayerPos };
		}

		// In this case Initialize gets no variant, logs an error and falls back to the default
		// panel.
		return new object[]{};
	}

	/// <summary>
	/// Uses the same two conditions as GetInitParameters, so for the same state it is true exactly
	/// when that method returns a non-empty array.
	/// </summary>
	public static bool GetRequirements()
	{
		int lbIntroVal = LeaderboardDataManager.GetIntroPopupIndex();
		if (!GameController.turnPlayedOnGameboard && CanShowLBIntroPopupOnGameboardView(lbIntroVal))
		{
			return true;
		}

		if (GameController.turnPlayedOnGameboard && GameController.data != null && LeaderboardUIManager.ShouldShowRankAnimationPopup())
		{
			return true;
		}

		return false;
	}

	public static int GetPriority()
	{
		int lbIntroVal = LeaderboardDataManager.GetIntroPopupIndex();
		if (!GameController.turnPlayedOnGameboard && CanShowLBIntroPopupOnGameboardView(lbIntroVal))
		{
			return 8;
		}
		
		if (GameController.turnPlayedOnGameboard && GameController.data != null && LeaderboardUIManager.ShouldShowRankAnimationPopup())
		{
			return 51;
		}
		
		// Gives the same numbers by turn state alone: 8 before a turn is played on the board, 51
		// after.
		return GameController.turnPlayedOnGameboard ? 51 : 8;
	}
}
