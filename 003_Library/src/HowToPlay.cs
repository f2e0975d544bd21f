/*
 * A three-page tutorial panel that the player moves through with Next, Skip and Done buttons or
 * horizontal swipes. The index field holds the current page number from 1 to 3. Each call to
 * ShowNextHowToPlayScreen increments index and then redraws the panel for it: button and dot
 * defaults, one active page, bubble and title text, a view counter, and a restarted animation.
 * Going backward subtracts two first, because that method always adds one. Skip and Done hide the
 * panel and, unless Util.CurScreen is 3, start a game through UIController.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HowToPlay : MonoBehaviour
{
    /// <summary>
    /// Zero means no page has been shown yet; after the first ShowNextHowToPlayScreen call the page
    /// number runs from 1 to 3.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened panel.
    /// </summary>
    public static HowToPlay instance;
    public TMP_Text bubbleText;
    /// <summary>
    /// Must hold at least three entries, because elements 0 to 2 are toggled directly.
    /// </summary>
    public GameObject[] howToPlay; // Stacked screens which needs to be changed by index
    private GameObject screen;
    public GameObject Screen { get { return screen; } }

    public GameObject ftueSkipButton;
    public GameObject ftueDoneButton;
    public GameObject ftueNextButton;
    public GameObject dot1, dot2, dot3;
    public TMP_Text titleText;

    void Awake()
    {
        instance = this;
        // Cached once and used for activation, the transform reset and the Animator lookup.
        screen = gameObject;
    }

    void OnEnable()
    {
        ResetScaleAndPosition();

        // Reset so that the increment in ShowNextHowToPlayScreen always reopens the panel on page
        // 1.
        index = 0;
        ShowNextHowToPlayScreen();
    }

    void ResetScaleAndPosition()
    {
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;
        // Zero offsets make the rect's edges sit exactly on its anchors.
        screen.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        screen.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }


    public void ShowNextHowToPlayScreen()
    {
        // Incrementing comes first, so a caller picks the target page by setting index one below
        // it.
        index++;

        // These are the defaults for pages 1 and 2; page 3 swaps Skip and Next for Done.
        ftueSkipButton.SetActive(true);
        ftueDoneButton.SetActive(false);
        ftueNextButton.SetActive(true);

        // Every dot is dimmed first, so only the current page's dot ends up white.
        dot1.GetComponent<Image>().color = Constants.COLOR_DOT;
        dot2.GetComponent<Image>().color = Constants.COLOR_DOT;
        dot3.GetComponent<Image>().color = Constants.COLOR_DOT;

        switch (index)
        {
            case 1:
                Track.TrackCounter("ftue","screen_1","view","","","","","","");
                screen.SetActive(true);
                bubbleText.text = "The first word played should cover the center tile.";
                howToPlay[0].SetActive(true);
                howToPlay[1].SetActive(false);
                howToPlay[2].SetActive(false);

                dot1.GetComponent<Image>().color = Constants.COLOR_TEXT_WHITE;
                titleText.text = "First word";
                break;
            case 2:
                Track.TrackCounter("ftue","screen_2","view","","","","","","");
                bubbleText.text = "Words can be played left to right or top to bottom, just make sure to connect them.";
                howToPlay[0].SetActive(false);
                howToPlay[1].SetActive(true);
                howToPlay[2].SetActive(false);

                dot2.GetComponent<Image>().color = Constants.COLOR_TEXT_WHITE;
                titleText.text = "Tile placement";
                break;
            case 3:
                Track.TrackCounter("ftue","screen_3","view","","","","","","");
                bubbleText.text = "Form words covering bonus tiles to double or triple your word scores.";
                howToPlay[0].SetActive(false);
                howToPlay[1].SetActive(false);
                howToPlay[2].SetActive(true);

                ftueSkipButton.SetActive(false);
                ftueDoneButton.SetActive(true);
                ftueNextButton.SetActive(false);

                dot3.GetComponent<Image>().color = Constants.COLOR_TEXT_WHITE;
                titleText.text = "Bonus tiles and scoring";
                break;

            // The callers' guards keep index between 1 and 3, so they never reach this branch.
            default:
                break;
        }

        // A layer of -1 and a normalized time of 0 restart the page animation from its start on
        // every change.
        screen.GetComponent<Animator>().Play("HowtoPlayAnimation", -1, 0f);
    }

    public void FtueNextClicked()
    {
		SoundController.data.playTap();
        // This guard stops index from passing 3 even if Next is pressed on the last page.
        if (index < 3)
        {
            ShowNextHowToPlayScreen();
        }
    }

    public void FtueSkipButtonClicked()
    {
		// Records which page was skipped, for example "screen_2" when index is 2.
		Track.TrackCounter("ftue","screen_" + index,"skip","","","","","","");
        SoundController.data.playTap();
        screen.SetActive(false);

        // When Util.CurScreen is 3, the panel only closes and no game is started.
        if(Util.CurScreen != 3)
            StartGame();
    }

    public void FtueDoneClicked()
    {
		SoundController.data.playTap();
        if(Util.CurScreen != 3)
            StartGame();
        screen.SetActive(false);
    }

    void StartGame()
    {
        // On the Done path the panel is otherwise hidden only after this call returns, so on
        // screen 2 it is hidden before the game starts.
        if(Util.CurScreen == 2)
            screen.SetActive(false);

        UIController.instance.StartFtueGame();
    }


    /// <summary>
    /// The start position and the latest position of the first touch, compared when that touch
    /// ends.
    /// </summary>
    private Vector2 firstTouch, secondTouch;

    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Both are set so that a tap without movement yields zero distance and turns no
                // page.
                firstTouch = secondTouch = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                secondTouch = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                secondTouch = Input.GetTouch(0).position;

                // A leftward swipe of more than 50 pixels moves forward; for example, going from x
                // 300 to x 200 gives 100, which advances from page 1 or 2.
                if (firstTouch.x - secondTouch.x > 50)
                {
                    if (index < 3 && index >= 1)
                    {
                        ShowNextHowToPlayScreen();
                    }
                }
                else if (secondTouch.x - firstTouch.x > 50)
                {
                    // A rightward swipe moves back: on page 2, index becomes 0 and the increment
                    // shows page 1; page 1 cannot go back.
                    if (index <= 3 && index > 1)
                    {
                        index -= 2;
                        ShowNextHowToPlayScreen();
                    }
                }
            }
        }
    }
}
