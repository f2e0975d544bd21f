/*
 * A two-slide tutorial screen built on TweenedScreen. The player moves between slides with the
 * Next button or by swiping, and the current slide's navigation dot is highlighted through palette
 * colors. Next on the second slide and Skip both end the tutorial by calling
 * PerformTasksAfterHowToPlay. That method writes a prefs flag, then chooses the next screen or
 * game from PlayerPrefs, experiment values and static flags on other screens. Initialize can pass
 * in a previous-screen number, which is stored in prevScreen.
 */
using System;
using WellaLor;
using WELREREN;
using UnityEngine;

public class HowToPlayV4 : TweenedScreen
{
    /// <summary>
    /// Holds 1 or 2 once the screen is enabled; 0 means no slide has been shown yet.
    /// </summary>
    private int index = 0;
    public GameObject Screen { get; private set; }
    public static HowToPlayV4 instance;
    [Header("Texts")]
    public WELRERENText nextButtonText;
    public WELRERENText heading;
    private static string next = "NEXT";
    private static string done = "LET'S GO!";

    [Header("Slides")]
    public GameObject slideA;
    public GameObject slideB;

    [Header("NavigationDots")]
    public WELRERENImage navigationDotA;
    public WELRERENImage navigationDotB;

    /// <summary>
    /// Defaults to 2 and is replaced only by an integer first argument to Initialize.
    /// </summary>
    private int prevScreen = 2;

    public void SkipClicked()
    {
        // Any index other than 1 is logged as screen_2.
        string screen = index == 1 ? Screen1 : Screen2;
        Track.TrackCounter("d0_ftue", screen, "skip");
        PerformTasksAfterHowToPlay();
    }

    private const string Screen1 = "screen_1";
    private const string Screen2 = "screen_2";
    public void NextButtonClicked()
    {
        string screen = index == 1 ? Screen1 : Screen2;
        Track.TrackCounter("d0_ftue", screen, "click");
        // Slide 2 is the last, so Next there finishes the tutorial instead of advancing.
        if (index == 2)
        {
            PerformTasksAfterHowToPlay();
        }
        else
        {
            ShowNextHowToPlayScreen();
        }
    }


    /// <summary>
    /// The branches are tested in order and only the first match runs. A missing FTUE_MID_RESUME
    /// key sends the player straight home, and an invite-link install starts the tutorial game. The
    /// remaining branches depend on the combination of experiment values, with random play and then
    /// home as the fallbacks.
    /// </summary>
    public void PerformTasksAfterHowToPlay()
    {
        //Set atleast 1 game for all ftue flow in PlayerPrefs
        SetHomeFtuePrefs();

        //Normal flow (nofill & control)
        if(!PlayerPrefs.HasKey("FTUE_MID_RESUME"))
            PSScreenManager._instance.ShowHomeScreen();

        //Invite flow
        else if (UIController.IsInviteLinkInstall())
            UIController.instance.StartFtueGame();

        //Automated ftue play
        else if (((Runtime.HowToPlayV4Flow == (int)Experiment.HowToPlayV4.Disabled && Runtime.PickOpponent == (int)Experiment.PickOpponents.Disabled && FtueGamePanel.PlayClicked))
            || (Experiments.NextGameAutoPopup == (int)Experiment.NextGameAutoPopup.Disabled && FtueGamePanel.PlayClicked))
        {
            // The tutorial overlay is hidden before the new game starts with the list screen's
            // Info.
            FTUE.instance.HideFTUE();
            UIController.instance.StartNewGame(FtueListScreen.instance.Info, false);
        }
        //Invite friends or from community board
        else if (Runtime.HowToPlayV4Flow == (int)Experiment.HowToPlayV4.Enabled && Experiments.NextGameAutoPopup != (int)Experiment.NextGameAutoPopup.Disabled && Runtime.PickOpponent == (int)Experiment.PickOpponents.Enabled)
        {
            // This branch needs all three settings together: the V4 flow on, the auto popup not
            // disabled and opponent picking on.
            PSScreenManager.ShowScreen<PickOpponentV2>();
        }

        //Now show pick screen with playClicked
        else if (((Runtime.HowToPlayV4Flow == (int)Experiment.HowToPlayV4.Enabled && Runtime.PickOpponent == (int)Experiment.PickOpponents.Disabled)) || (Experiments.NextGameAutoPopup == (int)Experiment.NextGameAutoPopup.Disabled && !Experiments.D0FtueFlow) && Runtime.HowToPlayV4Flow == (int)Experiment.HowToPlayV4.Enabled)
        {
            // Because && binds tighter than ||, this branch is reached either with the V4 flow on
            // and opponent picking off, or with the auto popup disabled, D0FtueFlow false and the
            // V4 flow on.
            PSScreenManager.ShowScreen<FtueListScreen>();
        }

        else if (Experiments.NextGameAutoPopup != (int)Experiment.NextGameAutoPopup.Disabled && Runtime.HowToPlayV4Flow == (int)Experiment.HowToPlayV4.Disabled && Runtime.PickOpponent == (int)Experiment.PickOpponents.Enabled)
        {

            FTUE.instance.HideFTUE();
    
            // Games are created directly through a PickOpponentV2 instance, without showing that
            // screen.
            PickOpponentV2 OppCS = new PickOpponentV2();
            OppCS.CreateGamesOnPlay();
        }
        //Random play
        else if (FtueListScreen.RandomClicked)
        {
    		FTUE.instance.HideFTUE();
            UIController.instance.StartRandomGame("start", "ftue", false, true, "random_opponent", "ftue");
            // The flag is cleared after use so that a later call does not take the random-play
            // path again.
            FtueListScreen.RandomClicked = false;
        }
        //Resume flow
        else
        {
            FTUE.instance.HideFTUE();
            PSScreenManager._instance.ShowHomeScreen();
        }
    }

    void OnEnable()
    {
        // Reset so that the following increment always opens slide 1.
        index = 0;
        ShowNextHowToPlayScreen();
    }

    private void Awake()
    {
        instance = this;
        // The Screen property exposes this component's own GameObject.
        Screen = this.gameObject;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Only an int in the first position is taken; anything else leaves prevScreen unchanged.
        if (parameters.Length > 0 && parameters[0] is int)
        {
            prevScreen = (int)parameters[0];
        }
        return base.Initialize(parameters);
    }
    /// <summary>
    /// The default color is applied to the inactive dots, and the highlighted color marks the
    /// current slide.
    /// </summary>
    WELRERENColorInPalette defaultColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);
    WELRERENColorInPalette highlightedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._17);
    private void ShowNextHowToPlayScreen()
    {
        index++;
        // Both dots are reset first and then the current one is highlighted; OnThemedSetup follows
        // each color change so that the change takes effect.
        navigationDotA.themedColor = defaultColor;
        navigationDotA.OnThemedSetup();
        navigationDotB.themedColor = defaultColor;
        navigationDotB.OnThemedSetup();

        switch (index)
        {
            case 1:
                navigationDotA.themedColor = highlightedColor;
                navigationDotA.OnThemedSetup();
                nextButtonText.text = "NEXT";
                heading.text = "FORM A WORD";
                slideB.SetActive(false);
                slideA.SetActive(true);
                Track.TrackCounter("d0_ftue", Screen1, "view");
                break;
            case 2:
                navigationDotB.themedColor = highlightedColor;
                navigationDotB.OnThemedSetup();
                nextButtonText.text = "LET'S GO!";
                heading.text = "SCORE";
                slideA.SetActive(false);
                slideB.SetActive(true);
                Track.TrackCounter("d0_ftue", Screen2, "view");
                break;
            default:
                break;
        }
    }


    private Vector2 firstTouch, secondTouch;
    /// <summary>
    /// A swipe counts when the first touch ends more than 50 pixels left or right of where it
    /// began. Left moves from slide 1 to 2, and right moves from slide 2 back to 1.
    /// </summary>
    void CheckAndUpdateSwipe()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                firstTouch = secondTouch = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                secondTouch = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                secondTouch = Input.GetTouch(0).position;

                if (firstTouch.x - secondTouch.x > 50)
                {
                    if (index == 1)
                    {
                        ShowNextHowToPlayScreen();
                    }
                }
                else if (secondTouch.x - firstTouch.x > 50)
                {
                    if (index == 2)
                    {
                        // Setting index to 0 lets the increment land on slide 1.
                        index = 0;
                        ShowNextHowToPlayScreen();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empty, so the hardware back button does nothing while this screen is shown.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    void Update()
    {
        CheckAndUpdateSwipe();
    }

    //Mark ftue as done
    public void SetHomeFtuePrefs()
    {
        // Only players who have the FTUE_MID_RESUME key get FTUE_HOME_SCREEN set to the Game
        // value; Save writes it out at once.
        if (PlayerPrefs.HasKey("FTUE_MID_RESUME"))
        {
            PlayerPrefs.SetInt("FTUE_HOME_SCREEN", (int)FtueHomeScreenExperiment.Game);
            PlayerPrefs.Save();
        }
    }
}
