/*
 * Runs a three-page how-to-play tutorial whose shared state is the current page number in index.
 * OnEnable resets it, and both the Next button and horizontal swipes move between pages through
 * ShowNextHowToPlayScreen, which increments index and then redraws the header, info text, board
 * sprite, dot scales and button label. On the last page Next, or Skip on any page, leaves the
 * tutorial. It either returns home or starts a tutorial game, depending on Util.CurScreen and the
 * FTUE variant. Awake caches the instance and loads the board sprites before any page is shown.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



/// <summary>
/// Helper wrapper Component for HowToPLay screen interactions.
/// </summary>
public class HowToPLayV2 : TweenedScreen
{

	// Public Static Variables //

	public static HowToPLayV2 instance;

	// Public Properties //


	/// <summary>
	/// Local cache for accessing <see cref="gameObject"/> reference.
	/// </summary>
	public GameObject screen { get; private set; }

	[Header("Buttons")]

	public Button skip;
	public Button next;

	[Header("Images")]
	public Image gameBoard;

	public Image navigationDotA;
	public Image navigationDotB;
	public Image navigationDotC;

	[Header("Texts")]
	public TMP_Text info;
	public TMP_Text header;

	[Header("Colors")]
	public Vector2 defaultDot = new Vector2(0.5f, 0.5f);
	public Vector2 highlightedDot = new Vector2(0.75f, 0.75f);
	/// <summary>
	/// Current page, 1 to 3 once a page is shown, and 0 only between the OnEnable reset and the
	/// first increment.
	/// </summary>
	int index = 0;
	string NEXT = "NEXT";
	string DONE = "DONE";

	string howToPlayTextTitleA = "Cover the center square!";
	string howToPlayTextInfoA = "The first word played must cover the center square.";

	string howToPlayTextTitleB = "Words must be connected!";
	string howToPlayTextInfoB = "Place your tiles to form a word that connects with an existing word on the board.";

	string howToPlayTextTitleC = "Cover bonus tiles for higher scores!";
	string howToPlayTextInfoC = "<b>DW:</b> Double Word     <b>DL:</b> Double Letter\n<b>TW:</b> Triple Word        <b>TL:</b> Triple Letter";

	private Vector2 firstTouch;
	private Vector2 secondTouch;

	private Sprite gameBoardA;
	private Sprite gameBoardB;
	private Sprite gameBoardC;

	/// <summary>
	/// Startup initialization. 
	/// </summary>
	void Awake()
	{
		instance = this;
		screen = this.gameObject;
		gameBoardA = (Sprite)AssetLoader.LoadAsset(gameBoardA, 1, "HowToPlayA", "popupassetbundle");
		gameBoardB = (Sprite)AssetLoader.LoadAsset(gameBoardA, 1, "HowToPlayB", "popupassetbundle");
		gameBoardC = (Sprite)AssetLoader.LoadAsset(gameBoardA, 1, "HowToPlayC", "popupassetbundle");
	}


	/// <summary>
	/// If some screen needs a dialog to be displayed after screen transition effect has been completed
	/// </summary>
	public override void PostShow()
	{
		Library.PrivacyPolicy.RecheckAndTriggerPrivacyPolicy();
	}


	/// <summary>
	/// Handle Hardware Back-button events for Android users
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
	}

	void Update()
	{
		CheckAndUpdateSwipe();
	}

	private void OnEnable()
	{
		// Reset to 0 because ShowNextHowToPlayScreen increments before drawing, so every re-enable
		// starts on page one.
		index = 0;
		ShowNextHowToPlayScreen();
	}

	private void CheckAndUpdateSwipe()
	{
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				// Setting both points on Began means a tap with no movement gives a zero delta and
				// triggers no page change.
				firstTouch = secondTouch = Input.GetTouch(0).position;
			}

			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				secondTouch = Input.GetTouch(0).position;
			}

			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				secondTouch = Input.GetTouch(0).position;

				// The finger moved more than 50 units left, so the tutorial advances, but only
				// from page 1 or 2.
				if (firstTouch.x - secondTouch.x > 50f)
				{
					if (index < 3 && index >= 1)
					{
						ShowNextHowToPlayScreen();
					}
				}
				else if ((secondTouch.x - firstTouch.x) > 50f)
				{
					if (index > 1 && index <= 3)
					{
						// Stepping back two and then letting ShowNextHowToPlayScreen add one lands
						// on the previous page, e.g. index 3 becomes 1 and page 2 is shown.
						index = index - 2;
						ShowNextHowToPlayScreen();
					}
				}
			}
		}
	}

	void ShowNextHowToPlayScreen()
	{
		index++;

		// All dots and the button label are reset first so only the matching case re-highlights;
		// an index outside 1 to 3 leaves every dot at default scale.
		this.navigationDotA.transform.localScale = defaultDot;
		this.navigationDotB.transform.localScale = defaultDot;
		this.navigationDotC.transform.localScale = defaultDot;
		this.next.transform.GetChild(0).GetComponent<TMP_Text>().text = NEXT;

		switch (index)
		{
			case 1:
				Track.TrackCounter("ftue", "screen_1", "view", "", "", "", "", "", "");
				header.text = howToPlayTextTitleA;
				info.text = howToPlayTextInfoA;
				this.navigationDotA.transform.localScale = highlightedDot;
				gameBoard.sprite = gameBoardA;
				break;

			case 2:
				Track.TrackCounter("ftue", "screen_2", "view", "", "", "", "", "", "");
				header.text = howToPlayTextTitleB;
				info.text = howToPlayTextInfoB;
				this.navigationDotB.transform.localScale = highlightedDot;
				gameBoard.sprite = gameBoardB;
				break;

			case 3:
				Track.TrackCounter("ftue", "screen_3", "view", "", "", "", "", "", "");
				header.text = howToPlayTextTitleC;
				info.text = howToPlayTextInfoC;
				this.navigationDotC.transform.localScale = highlightedDot;
				gameBoard.sprite = gameBoardC;
				// Only the last page relabels the button; pages 1 and 2 keep the NEXT label set
				// above.
				next.transform.GetChild(0).GetComponent<TMP_Text>().text = DONE;
				break;
		}
	}

	void FtueDoneClicked()
	{
		SoundController.data.playTap();
		if (Util.CurScreen == 3)
		{
			ScreenManager.ShowHomeScreen();
		}
		else
		{
			StartGame();
		}
	}

	public void FtueNextClicked()
	{
		SoundController.data.playTap();
		// On the last page Next acts as Done instead of moving past page 3.
		if (index >= 3)
		{
			FtueDoneClicked();
		}
		else
		{
			ShowNextHowToPlayScreen();
		}
	}

	public void FtueSkipButtonClicked()
	{
		// Records the page the user was on when skipping.
		Track.TrackCounter("ftue", "screen_" + index, "skip", "", "", "", "", "", "");
		SoundController.data.playTap();
		if (Util.CurScreen == 3)
		{
			ScreenManager.ShowHomeScreen();
		}
		else
		{
			StartGame();
		}
	}

	private void StartGame()
	{
		// CurScreen 2 returns home; otherwise variant 3 or 4 starts its tutorial game, and any
		// other variant leaves the screen unchanged.
		if (Util.CurScreen == 2)
		{
			ScreenManager.ShowHomeScreen();
		}
		else if (FTUE.GetFTUEVariant() == 3)
		{
			UIController.instance.StartFtueVar3Game();
		}
		else if (FTUE.GetFTUEVariant() == 4)
		{
			FTUE.instance.StartFtueGameVar4();
		}
	}
}
