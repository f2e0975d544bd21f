/*
 * Runs a four-page how-to-play carousel using the same index and swipe scheme, where each draw
 * increments index and going back subtracts two first. prevScreen comes from Initialize's first
 * parameter and, together with the "FTUE_MID_RESUME" pref, experiment values and runtime flags,
 * decides where Done and Skip lead next. Possible targets are the home screen, a pick-opponent or
 * FTUE list screen, a random or new game, or the FTUE game. Drawing any page while
 * "FTUE_MID_RESUME" exists also stores "FTUE_HOME_SCREEN".
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayV3 : WellaLor.TweenedScreen
{
	public static HowToPlayV3 instance;

	[Header("Buttons")]
	public TMP_Text nextButtonText;

	[Header("Images")]
	public Image gameBoard;

	public WELRERENImage navigationDotA;

	public WELRERENImage navigationDotB;

	public WELRERENImage navigationDotC;

	public WELRERENImage navigationDotD;

	[Header("Texts")]
	public TMP_Text info;

	public TMP_Text header;

	public GameObject info3;

	public TMP_Text text4;

	/// <summary>
	/// Board caption shown only on page 4; its text is rewritten on every draw.
	/// </summary>
	public GameObject gameBoardText4;

	private string howToPlayTextOnGameBoard4 = "You have 4 more tiles to end game";

	private string NEXT = "NEXT";

	private string DONE = "DONE";

	private string howToPlayTextTitleA = "Cover the center square!";

	private string howToPlayTextInfoA = "The first word played must cover the center square.";

	private string howToPlayTextTitleB = "Words must be connected!";

	private string howToPlayTextInfoB = "Place your tiles to form a word that connects with an existing word on the board.";

	private string howToPlayTextTitleC = "Cover bonus tiles for higher scores!";

	private string howToPlayTextTitleD = "Match End!";

	private string howToPlayTextInfoD = "Match ends when one of the player uses their last tile or all possible words have been made.";

	private WELRERENColorInPalette defaultColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);

	private WELRERENColorInPalette highlightedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._17);

	// 1 for 'from home.' 2 for 'from ftue.' 3 for 'from ftue game over'
	private int prevScreen = 2;

	private int index = 0;

	private Vector2 firstTouch;

	private Vector2 secondTouch;

	private Sprite gameBoardA;

	private Sprite gameBoardB;

	private Sprite gameBoardC;

	private Sprite gameBoardD;

	public GameObject screen { get; private set; }

	private void Awake()
	{
		instance = this;
		screen = base.gameObject;
		gameBoardA = (Sprite)WarsAssetLoader.LoadAsset(gameBoardA, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "How to Play 1", "popupassetbundle");
		gameBoardB = (Sprite)WarsAssetLoader.LoadAsset(gameBoardA, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "How to Play 2", "popupassetbundle");
		gameBoardC = (Sprite)WarsAssetLoader.LoadAsset(gameBoardA, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "How to Play 3", "popupassetbundle");
		gameBoardD = (Sprite)WarsAssetLoader.LoadAsset(gameBoardD, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "How to Play 4", "popupassetbundle");
	}

	public override void HardwareBackButtonPressed()
	{
	}

	private void Update()
	{
		CheckAndUpdateSwipe();
	}

	private void OnEnable()
	{
		index = 0;
		ShowNextHowToPlayScreen();
	}

	public override WellaLor.BaseScreen Initialize(params object[] parameters)
	{
		// Only a boxed int in the first slot is used; any other value keeps prevScreen from
		// earlier, since the field is never reset.
		if (parameters.Length != 0 && parameters[0] is int)
		{
			prevScreen = (int)parameters[0];
		}
		return base.Initialize(parameters);
	}

	/// <summary>
	/// Same rule as the three-page version, with a range of four pages. A swipe left of more than
	/// 50 px goes forward from pages 1 to 3, and a swipe right goes back from pages 2 to 4, for
	/// example 4 - 2 + 1 = 3.
	/// </summary>
	private void CheckAndUpdateSwipe()
	{
		if (Input.touchCount <= 0)
		{
			return;
		}

		if (Input.GetTouch(0).phase == TouchPhase.Began)
		{
			firstTouch = (secondTouch = Input.GetTouch(0).position);
		}

		if (Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			secondTouch = Input.GetTouch(0).position;
		}

		if (Input.GetTouch(0).phase == TouchPhase.Ended)
		{
			secondTouch = Input.GetTouch(0).position;
			if (firstTouch.x - secondTouch.x > 50f)
			{
				if (index < 4 && index >= 1)
				{
					ShowNextHowToPlayScreen();
				}
			}
			else if (secondTouch.x - firstTouch.x > 50f && index <= 4 && index > 1)
			{
				index -= 2;
				ShowNextHowToPlayScreen();
			}
		}
	}

	private void ShowNextHowToPlayScreen()
	{
		// Runs on every page draw, including page 1 when the screen is enabled, and saves the
		// prefs right away.
		if (PlayerPrefs.HasKey("FTUE_MID_RESUME"))
		{
			PlayerPrefs.SetInt("FTUE_HOME_SCREEN", 1);
			PlayerPrefs.Save();
		}

		// global index goes from 0 to 4
		index++;

		// change colors of the nav dots back to default
		navigationDotA.themedColor = defaultColor;
		navigationDotA.OnThemedSetup();

		navigationDotB.themedColor = defaultColor;
		navigationDotB.OnThemedSetup();

		navigationDotC.themedColor = defaultColor;
		navigationDotC.OnThemedSetup();

		navigationDotD.themedColor = defaultColor;
		navigationDotD.OnThemedSetup();

		// Page-specific parts are reset on every draw, so only page 3 shows info3 and only page 4
		// shows the board caption and DONE.
		info3.SetActive(value: false);
		text4.text = howToPlayTextOnGameBoard4;
		gameBoardText4.SetActive(false);

		nextButtonText.text = NEXT;

		switch (index)
		{
			case 1:
				Track.TrackCounter("ftue", "screen_1", "view");
				header.text = howToPlayTextTitleA;
				info.text = howToPlayTextInfoA;
				navigationDotA.themedColor = highlightedColor;
				navigationDotA.OnThemedSetup();
				gameBoard.sprite = gameBoardA;
				break;
			case 2:
				Track.TrackCounter("ftue", "screen_2", "view");
				header.text = howToPlayTextTitleB;
				info.text = howToPlayTextInfoB;
				navigationDotB.themedColor = highlightedColor;
				navigationDotB.OnThemedSetup();
				gameBoard.sprite = gameBoardB;
				break;
			case 3:
				Track.TrackCounter("ftue", "screen_3", "view");
				header.text = howToPlayTextTitleC;
				info.text = string.Empty;
				info3.SetActive(value: true);
				navigationDotC.themedColor = highlightedColor;
				navigationDotC.OnThemedSetup();
				gameBoard.sprite = gameBoardC;
				break;
			case 4:
				Track.TrackCounter("ftue", "screen_4", "view");
				header.text = howToPlayTextTitleD;
				info.text = howToPlayTextInfoD;
				info3.SetActive(value: false);
				gameBoardText4.SetActive(true);
				navigationDotD.themedColor = highlightedColor;
				navigationDotD.OnThemedSetup();
				gameBoard.sprite = gameBoardD;
				nextButtonText.text = DONE;
				break;
		}
	}

	private void FtueDoneClicked()
	{
		SoundController.data.playTap();

		// Checks run in order and the first match wins. prevScreen 3, or no "FTUE_MID_RESUME" key,
		// goes home. An invite-link install starts the FTUE game. Example: with NextGameAutoPopup
		// 0, HowToPlayV4Flow 0, RandomClicked false and PlayClicked true, FTUE is hidden and a new
		// game starts from FtueListScreen.instance.Info.
		if (prevScreen == 3 || (!PlayerPrefs.HasKey("FTUE_MID_RESUME")))
		{
			PSScreenManager._instance.ShowHomeScreen();
			return;
		}

		if (UIController.IsInviteLinkInstall())
		{
			UIController.instance.StartFtueGame();
		}
		else if (Experiments.D0Ftue == 0 && Experiments.NextGameAutoPopup != 0 && Runtime.HowToPlayV4Flow == 1)
		{
			// ftue post htp modals.
			if (Runtime.PickOpponent == 1)
			{
				PSScreenManager.ShowScreen<PickOpponentV2>();
			}
			else
			{
				PSScreenManager.ShowScreen<FtueListScreen>();
			}
		}
		else if (Experiments.NextGameAutoPopup != 0 && Runtime.HowToPlayV4Flow == 0 && Runtime.PickOpponent == 1)
		{
			FTUE.instance.HideFTUE();

			// CreateGamesOnPlay is called on a new PickOpponentV2 object instead of opening its
			// screen.
			var pickOpponent = new PickOpponentV2();
			pickOpponent.CreateGamesOnPlay();
		}
		else if (Experiments.NextGameAutoPopup == 0 && Runtime.HowToPlayV4Flow == 1)
		{
			PSScreenManager.ShowScreen<FtueListScreen>();
		}
		else if (FtueListScreen.RandomClicked)
		{
			// The flag is cleared before the game starts, so a later Done or Skip does not reuse
			// it.
			FtueListScreen.RandomClicked = false;
			FTUE.instance.HideFTUE();
			UIController.instance.StartRandomGame("start", "ftue");
		}
		else if (Experiments.NextGameAutoPopup == 0 && Runtime.HowToPlayV4Flow == 0)
		{
			if (FtueListScreen.RandomClicked)
			{
				FTUE.instance.HideFTUE();
				FtueListScreen.RandomClicked = false;
				UIController.instance.StartRandomGame("start", "ftue");

			}
			else if (FtueGamePanel.PlayClicked)
			{
				FTUE.instance.HideFTUE();

				UIController.instance.StartNewGame(FtueListScreen.instance.Info, false, "active", "ftue");
			}
			else
			{
				FTUE.instance.HideFTUE();
				PSScreenManager._instance.ShowHomeScreen();
			}
		}
		else if (prevScreen != 3)
		{
			StartGame();
		}
		else if (Experiments.NextGameAutoPopup == 0 && Runtime.HowToPlayV4Flow == 1)
		{
			PSScreenManager.ShowScreen<FtueListScreen>();
		}
		else
		{
			FTUE.instance.HideFTUE();
			PSScreenManager._instance.ShowHomeScreen();
		}
	}

	public void FtueNextClicked()
	{
		SoundController.data.playTap();
		// On page 4, Next acts as Done.
		if (index < 4)
		{
			ShowNextHowToPlayScreen();
		}
		else
		{
			FtueDoneClicked();
		}
	}

	public void FtueSkipButtonClicked()
	{
		// Records the page the user skipped from, for example "screen_3".
		Track.TrackCounter("ftue", "screen_" + index, "skip");

		SoundController.data.playTap();

		// Runs the same checks as Done, except that RandomClicked is tested before the
		// NextGameAutoPopup 0 / HowToPlayV4Flow 1 case. With both true, Skip starts a random game
		// where Done would show the FTUE list screen.
		if (prevScreen == 3 || (!PlayerPrefs.HasKey("FTUE_MID_RESUME")))
		{
			PSScreenManager._instance.ShowHomeScreen();
			return;
		}

		if (UIController.IsInviteLinkInstall())
		{
			UIController.instance.StartFtueGame();
		}

		else if (Experiments.D0Ftue == 0 && Experiments.NextGameAutoPopup != 0 && Runtime.HowToPlayV4Flow == 1)
		{
			// ftue post htp modals.
			if (Runtime.PickOpponent == 1)
			{
				PSScreenManager.ShowScreen<PickOpponentV2>();
			}
			else
			{
				PSScreenManager.ShowScreen<FtueListScreen>();
			}
		}
		else if (Experiments.NextGameAutoPopup != 0 && Runtime.HowToPlayV4Flow == 0 && Runtime.PickOpponent == 1)
		{
			FTUE.instance.HideFTUE();
			// As in Done, games are created on a new PickOpponentV2 object.
			var pickOpponent = new PickOpponentV2();
			pickOpponent.CreateGamesOnPlay();

		}
		else if (FtueListScreen.RandomClicked)
		{
			FtueListScreen.RandomClicked = false;
			FTUE.instance.HideFTUE();
			UIController.instance.StartRandomGame("start", "ftue");
		}
		else if (Experiments.NextGameAutoPopup == 0 && Runtime.HowToPlayV4Flow == 1)
		{
			PSScreenManager.ShowScreen<FtueListScreen>();
		}
		else if (Experiments.NextGameAutoPopup == 0 && Runtime.HowToPlayV4Flow == 0)
		{
			if (FtueListScreen.RandomClicked)
			{
				FTUE.instance.HideFTUE();
				FtueListScreen.RandomClicked = false;
				UIController.instance.StartRandomGame("start", "ftue");
			}
			else if (FtueGamePanel.PlayClicked)
			{
				FTUE.instance.HideFTUE();

				UIController.instance.StartNewGame(FtueListScreen.instance.Info, false, "active", "ftue");
			}
			else
			{
				FTUE.instance.HideFTUE();
				PSScreenManager._instance.ShowHomeScreen();
			}
		}
		else if (prevScreen != 3)
		{
			StartGame();
		}
		else
		{
			FTUE.instance.HideFTUE();
			PSScreenManager._instance.ShowHomeScreen();
		}
	}

	private void StartGame()
	{
		// prevScreen 2 shows the home screen first; the FTUE game is started in every case.
		if (prevScreen == 2)
		{
			PSScreenManager._instance.ShowHomeScreen();
		}

		UIController.instance.StartFtueGame();
	}
}
