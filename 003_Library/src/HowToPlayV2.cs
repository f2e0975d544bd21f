/*
 * Runs a three-page how-to-play carousel. index holds the current page, 1 to 3.
 * ShowNextHowToPlayScreen always increments index and then redraws the header, text, board sprite
 * and highlighted dot, so stepping back means subtracting two before calling it. Pages change
 * through the Next button or a horizontal swipe read every frame in Update. On Done or Skip,
 * Util.CurScreen decides between starting the FTUE game and returning to the home screen.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayV2 : WellaLor.TweenedScreen
{
	public static HowToPlayV2 instance;

	[Header("Buttons")]
	public TMP_Text nextButtonText;

	[Header("Images")]
	public Image gameBoard;

	public WELRERENImage navigationDotA;

	public WELRERENImage navigationDotB;

	public WELRERENImage navigationDotC;

	[Header("Texts")]
	public TMP_Text info;

	public TMP_Text header;

	public GameObject info3;

	/// <summary>
	/// 0 only before the first draw; after each ShowNextHowToPlayScreen call it should be 1 to 3.
	/// </summary>
	private int index = 0;

	private string NEXT = "NEXT";

	private string DONE = "DONE";

	private string howToPlayTextTitleA = "Cover the center square!";

	private string howToPlayTextInfoA = "The first word played must cover the center square.";

	private string howToPlayTextTitleB = "Words must be connected!";

	private string howToPlayTextInfoB = "Place your tiles to form a word that connects with an existing word on the board.";

	private string howToPlayTextTitleC = "Cover bonus tiles for higher scores!";

	private WELRERENColorInPalette defaultColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);

	private WELRERENColorInPalette highlightedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._17);

	private Vector2 firstTouch;

	private Vector2 secondTouch;

	private Sprite gameBoardA;

	private Sprite gameBoardB;

	private Sprite gameBoardC;

	public GameObject screen { get; private set; }

	private void Awake()
	{
		instance = this;
		screen = base.gameObject;
		// The three board sprites are loaded by name from "popupassetbundle" once, when the screen
		// wakes.
		gameBoardA = (Sprite)WarsAssetLoader.LoadAsset(gameBoardA, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "How to Play 1", "popupassetbundle");
		gameBoardB = (Sprite)WarsAssetLoader.LoadAsset(gameBoardA, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "How to Play 2", "popupassetbundle");
		gameBoardC = (Sprite)WarsAssetLoader.LoadAsset(gameBoardA, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "How to Play 3", "popupassetbundle");
	}

	/// <summary>
	/// Empty override, so the hardware back button does nothing on this screen.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
	}

	private void Update()
	{
		CheckAndUpdateSwipe();
	}

	private void OnEnable()
	{
		// Reset to 0 so the increment in ShowNextHowToPlayScreen opens page 1 each time the screen
		// is enabled.
		index = 0;
		ShowNextHowToPlayScreen();
	}

	/// <summary>
	/// Reads only the first touch: Began records both points and Ended compares their x values. A
	/// swipe left of more than 50 px goes forward from page 1 or 2. A swipe right of more than 50
	/// px goes back from page 2 or 3; for example, index 3 becomes 1 and the increment makes it 2.
	/// Shorter swipes are ignored.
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
				if (index < 3 && index >= 1)
				{
					ShowNextHowToPlayScreen();
				}
			}
			else if (secondTouch.x - firstTouch.x > 50f && index <= 3 && index > 1)
			{
				index -= 2;
				ShowNextHowToPlayScreen();
			}
		}
	}

	private void ShowNextHowToPlayScreen()
	{
		// global index goes from 0 to 3
		index++;

		// change colors of the nav dots back to default
		navigationDotA.themedColor = defaultColor;
		navigationDotA.OnThemedSetup();

		navigationDotB.themedColor = defaultColor;
		navigationDotB.OnThemedSetup();

		navigationDotC.themedColor = defaultColor;
		navigationDotC.OnThemedSetup();

		// The extra info block is hidden and the button reads NEXT on every draw; only page 3
		// turns the block on and sets DONE.
		info3.SetActive(value: false);

		nextButtonText.text = NEXT;

		// Every view is tracked, including pages revisited by swiping back; an index outside 1 to
		// 3 only resets the dots.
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
				nextButtonText.text = DONE;
				break;
		}
	}

	private void FtueDoneClicked()
	{
		SoundController.data.playTap();
		// Util.CurScreen 3 returns home; any other value starts the FTUE game.
		if (Util.CurScreen != 3)
		{
			StartGame();
		}
		else
		{
			PSScreenManager._instance.ShowHomeScreen();
		}
	}

	public void FtueNextClicked()
	{
		SoundController.data.playTap();
		// On the last page, Next acts as Done.
		if (index < 3)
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
		// Records the page the user skipped from, for example "screen_2".
		Track.TrackCounter("ftue", "screen_" + index, "skip");

		SoundController.data.playTap();

		if (Util.CurScreen != 3)
		{
			StartGame();
		}
		else
		{
			PSScreenManager._instance.ShowHomeScreen();
		}
	}

	private void StartGame()
	{
		// With CurScreen 2 the home screen is shown first; the FTUE game is started in every case.
		if (Util.CurScreen == 2)
		{
			PSScreenManager._instance.ShowHomeScreen();
		}

		UIController.instance.StartFtueGame();
	}
}
