/*
 * Runs a rate-the-app popup where the player picks one to five stars. Low ratings open a feedback
 * section with reason toggles and a message box that is sent by support email; high ratings open
 * the app's store listing. OnEnable wires the toggle and star listeners and slides the panel into
 * view. Each star click updates the stars, emoji and buttons, animates the chosen star, and only
 * then resizes the panel through AdjustPanel. CheckForRateUsPopup decides from Game's rated and
 * cooldown flags and timestamps whether to prompt, and CloseClicked and SubmitButtonClicked write
 * those same flags back.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class RatePopupV2 : PopupScreen
{
    private static Color32 COLOR_BLACK = new Color32(byte.Parse("40"), byte.Parse("40"), byte.Parse("40"), byte.Parse("255"));
    private static Color32 COLOR_WHITE = new Color32(byte.Parse("255"), byte.Parse("255"), byte.Parse("255"), byte.Parse("255"));
    private static Color32 COLOR_ENABLED = new Color32(byte.Parse("69"), byte.Parse("200"), byte.Parse("181"), byte.Parse("255"));

    public static GameObject screen;
    public static RatePopupV2 instance;

    /// <summary>
    /// Chosen star count, 1 to 5 after a star click. 0 means no star was picked;
    /// SubmitButtonClicked then sends nothing but still marks the app as rated.
    /// </summary>
    int rating = 0;
    /// <summary>
    /// Distance OutroAnimation slides the panel down; it is only computed in CloseClicked.
    /// </summary>
    float totalHeight;

    [Space(10)]
    [Header("UI REFEREENCES")]
    public InputField feedbackMessage;

    public TMP_Text submitButtonText;

    public Toggle[] toggle;
    public Image[] toggleImage;
    public TMP_Text[] toggleText;

    public Button[] ratingStarsBg;
    public GameObject[] ratingStars;

    public GameObject emojiBG;
    public GameObject[] emoji;

    public GameObject panel;
    public GameObject overlay;

    public GameObject rateSection;
    public GameObject feedbackSection;
    public GameObject feedbackButton;
    public GameObject closeButton;

    [SerializeField] GameObject submitButton;
    [SerializeField] GameObject laterButton;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Slides the panel from its current anchored y to 0, together with the overlay image.
    /// </summary>
    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlidePanelY(
             panel.GetComponent<RectTransform>().anchoredPosition.y, 0f, panel, overlay.GetComponent<Image>());
    }

    /// <summary>
    /// The outro callback runs only when the slide sequence completes, so whatever follows waits
    /// for the panel to leave.
    /// </summary>
    public override void OutroAnimation(Action outroCallback)
    {
        Sequence seq = AnimationManager.Style.AnimateSlidePanelY(panel.GetComponent<RectTransform>().anchoredPosition.y, -1f * totalHeight, panel, overlay.GetComponent<Image>());
        seq.OnComplete(new TweenCallback(outroCallback));
    }

    private void OnEnable()
    {
        // Every toggle starts off on each enable. index is copied per iteration so each listener
        // keeps its own toggle index instead of the loop's final value.
        for (int i = 0; i < toggle.Length; i++)
        {
            toggle[i].isOn = false;
            int index = i;
            toggle[index].onValueChanged.AddListener((bool isValid) => {
                HandleOptionClicked(index);
            });
        }

        // Star i calls starClicked(i), so star indices are 0-based while rating is 1-based.
        for (int i = 0; i < ratingStarsBg.Length; i++)
        {
            int index = i;
            ratingStarsBg[i].onClick.AddListener(() => {
                starClicked(index);
            });
        }

        rateSection.SetActive(true);

        // Invoke looks up SlideUpPanel by name after 0.1 seconds, so renaming that method silently
        // stops the slide.
        Invoke("SlideUpPanel", 0.1f);
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "rate_us", "view", "", "", "", "");
    }

    void SlideUpPanel()
    {
        AnimationManager.Style.AnimateSlidePanelY(panel.GetComponent<RectTransform>().anchoredPosition.y, 0f, panel, overlay.GetComponent<Image>());
    }

    /// <summary>
    /// Closing starts the rating cooldown and clears Rated; CheckForRateUsPopup reads both to delay
    /// the next prompt.
    /// </summary>
    public void CloseClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "rate_us", "close", "", "", "", "");

        Game.RateCoolDown = true;
        Game.Rated = false;
        Game.RateCoolDownTime = PSUtil.GetCurrentTimestamp();

        // Sums the heights of the visible parts. For example, a 600-high rate section plus a
        // visible 200-high feedback button gives 800, which OutroAnimation uses as the slide
        // distance.
        totalHeight = rateSection.GetComponent<RectTransform>().rect.height;
        if (feedbackSection.activeSelf)
        {
            totalHeight += feedbackSection.GetComponent<RectTransform>().rect.height;
        }
        if (feedbackButton.activeSelf)
        {
            totalHeight += feedbackButton.GetComponent<RectTransform>().rect.height;
        }

        CheckHide();
    }

    /// <summary>
    /// Use to check if this popup needs to e shown again and again
    /// </summary>
    public static bool CheckForRateUsPopup()
    {
        // Never prompts while the popup is already showing or when there is no internet
        // connection.
        if ((instance != null && screen != null) && screen.activeSelf == true)
            return false;

        if (!UIController.instance.CheckForInternet(false))
            return false;

        // The gap threshold 60*60*24*3 is 259200 timestamp units. With RateCoolDownTime 1000, a
        // current timestamp of 260201 or more passes it.
        long currentTimeStamp = PSUtil.GetCurrentTimestamp();

        // A player who already rated is asked again only when the build's version code is higher
        // than OldbuildVersion and the gap has passed; Rated is cleared at that point.
        if (Game.Rated)
        {
            // If it is a new update version then wait after update for at least 3 days
            if (Game.OldbuildVersion < Util.GetVersionCode() && (currentTimeStamp - Game.RateCoolDownTime > (60 * 60 * 24) * 3))
            {
                Game.Rated = false;
                return true;
            }
            else
                return false;
        }

        // PlayerPrefs returns 0 when the "VIEW" key is absent.
        int appUsageCount = PlayerPrefs.GetInt("VIEW");

        // During cooldown this call never returns true. Once the gap has passed, the cooldown is
        // cleared so a later call can reach the even-count check.
        if (Game.RateCoolDown)
        {
            //If it is a new update version then wait after update for at least 3 days
            if (Game.OldbuildVersion < Util.GetVersionCode() && (currentTimeStamp - Game.RateCoolDownTime > (60 * 60 * 24) * 3))
            {
                Game.RateCoolDown = false;
            }
            else if (currentTimeStamp - Game.RateCoolDownTime > (60 * 60 * 24) * 3)
            {
                Game.RateCoolDown = false;
            }
        }
        else
        {
            // Outside cooldown, the prompt shows only when both the session count and the stored
            // usage count are even, e.g. 4 and 2 but not 4 and 3. The current version code is then
            // saved for the version test above.
            if (Game.SessionCount % 2 == 0 && appUsageCount % 2 == 0)
            {
                Game.OldbuildVersion = Util.GetVersionCode();
                return true;
            }
        }

        return false;
    }

    public void HideAndDestroyScreen()
    {
        CheckHide();
    }

    /// <summary>
    /// Restyles one toggle from its current isOn value. On gives the filled oval sprite, palette
    /// colour 1, an enabled two-colour gradient and one text colour. Off gives the outlined oval,
    /// palette colour 5, no gradient and another text colour. OnThemedSetup is called after the
    /// changes so the theme components apply the new values.
    /// </summary>
    public void HandleOptionClicked(int toggleIndex)
    {
        WELRERENImage img = toggleImage[toggleIndex].GetComponent<WELRERENImage>();
        WELRERENGradient gradient = toggleImage[toggleIndex].GetComponent<WELRERENGradient>();
        if (toggle[toggleIndex].isOn)
        {
            toggleImage[toggleIndex].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalFull");
            img.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._1);
            gradient.enabled = true;
            gradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._15);
            gradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._16);
            toggleText[toggleIndex].GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysBlackMed;
            img.OnThemedSetup();
            gradient.OnThemedSetup();
            toggleText[toggleIndex].GetComponent<WELRERENText>().OnThemedSetup();
        }
        else
        {
            toggleText[toggleIndex].GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysBlackMax;
            toggleImage[toggleIndex].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalOutlined");
            gradient.enabled = false;
            img.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._5);
            toggleImage[toggleIndex].GetComponent<WELRERENImage>().OnThemedSetup();
            toggleText[toggleIndex].GetComponent<WELRERENText>().OnThemedSetup();
        }
    }

    public void SubmitButtonClicked()
    {
        SoundController.data.playTap();

        // Without a connection it shows a notice and returns before any flag is changed.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        // Rated is set before the rating branch, so even a submit with no star selected suppresses
        // prompts until CheckForRateUsPopup's version and time conditions are met.
        Game.Rated = true;
        Game.RateCoolDownTime = PSUtil.GetCurrentTimestamp();

        if (rating >= 1 && rating <= 3)
        {
            StringBuilder bodyText = new StringBuilder();
            // reasons lists 0 for a typed message and i+1 for each checked toggle i. A message
            // plus toggles 0 and 2 gives "0,1,3," with its trailing comma. The email body holds
            // the message followed by one "- " line per checked toggle.
            string reasons = "";

            if (feedbackMessage.text != "")
            {
                bodyText.Append(feedbackMessage.text).Append("\n\n");
                reasons = reasons + 0 + ",";
            }

            for (int i = 0; i < toggle.Length; i++)
            {
                if (toggle[i].isOn)
                {
                    bodyText.Append("- ").Append(toggleText[i].text).Append("\n");
                    reasons = reasons + (i + 1).ToString() + ",";
                }
            }

            Track.TrackCounter("dialog", "", "", "rate_us", rating.ToString() + "_star", reasons, "", "", "");

            Util.SendSupportEmail(false, bodyText.ToString(), "WordWars feedback");
        }
        else if (rating >= 4 && rating <= 5)
        {
            // Ratings 4 and 5 are tracked as a submit and open the store listing instead of an
            // email.
            Track.TrackCounter("dialog", "", "", "rate_us", rating.ToString() + "_star", "submit", "", "", "");

            Application.OpenURL("market://details?id=com.example.wordgame");
        }

        HideAndDestroyScreen();

        UIController.instance.ShowToaster("Thanks for your valuable feedback.", Toaster.Type.SUCCESS);
    }

    void starClicked(int index)
    {
        // The first star click hides the close button for the rest of this showing.
        if (closeButton.activeSelf)
            closeButton.SetActive(false);

        WELRERENColorInPalette color;
        // Stars 1 to 3 use one palette colour, and stars 4 to 5 use another.
        if (index < 3)
            color = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._6);
        else
            color = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
        rating = index + 1;
        Track.TrackCounter("dialog", "", "", "rate_us", rating.ToString() + "_star", "", "", "", "");
        // Hides only the chosen star's background button, so every other star stays clickable.
        for (int i = 0; i < ratingStarsBg.Length; i++)
        {
            if (i == index)
            {
                ratingStarsBg[i].gameObject.SetActive(false);
            }
            else
            {
                ratingStarsBg[i].gameObject.SetActive(true);
            }
        }

        // Stars up to the chosen one are shown and recoloured. Only the chosen star is animated,
        // and its animation ends by calling AdjustPanel.
        for (int i = 0; i < ratingStars.Length; i++)
        {
            if (i <= index)
            {
                ratingStars[i].SetActive(true);

                // Only animate if this is the latest set of stars
                ratingStars[i].GetComponent<WELRERENImage>().themedColor = color;
                ratingStars[i].GetComponent<WELRERENImage>().OnThemedSetup();
                if (i == index)
                {
                    AnimateStar(i);
                }
            }
            else
            {
                ratingStars[i].SetActive(false);
            }
        }

        AnimateEmoji(index);

        // Low ratings relabel the submit button for feedback and widen it at the later button's
        // expense; 4 and 5 give both buttons the same width.
        if (index >= 0 && index <= 2)
        {
            submitButtonText.text = "Send Feedback";
            submitButton.GetComponent<RectTransform>().sizeDelta = new Vector2(472, 140);
            laterButton.GetComponent<RectTransform>().sizeDelta = new Vector2(372, 140);
        }
        else
        {
            submitButtonText.text = "Submit";
            submitButton.GetComponent<RectTransform>().sizeDelta = new Vector2(422, 140);
            laterButton.GetComponent<RectTransform>().sizeDelta = new Vector2(422, 140);
        }
    }

    /// <summary>
    /// emoji[0] is always hidden and emoji[index+1] is shown, so the array needs one more entry
    /// than there are stars.
    /// </summary>
    void AnimateEmoji(int index)
    {
        emoji[0].SetActive(false);

        for (int i = 1; i < emoji.Length; i++)
        {
            if (i == index + 1)
            {
                emoji[i].SetActive(true);
            }
            else
            {
                emoji[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fades the star in from fully transparent over 0.5 seconds. Meanwhile it scales to 2 over
    /// 0.25 seconds, then back to 1.5 over another 0.25, then calls AdjustPanel, so the panel
    /// changes size only after about half a second.
    /// </summary>
    void AnimateStar(int index)
    {
        ratingStars[index].GetComponent<Image>().DOFade(0f, 0f);
        ratingStars[index].GetComponent<Image>().DOFade(1f, 0.5f);
        ratingStars[index].GetComponent<RectTransform>().DOScale(new Vector3(2f, 2f, 2f), 0.25f).OnComplete(() =>
        {
            ratingStars[index].GetComponent<RectTransform>().DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.25f).SetEase(Ease.InSine).OnComplete(() => AdjustPanel(index));
        }).SetEase(Ease.OutSine);
    }

    void AdjustPanel(int index)
    {
        // An active feedback button means the panel is already expanded, so only the feedback
        // section is toggled and nothing moves.
        if (index >= 0 && index <= 2)
        {
            if (feedbackButton.activeSelf)
            {
                feedbackSection.SetActive(true);
            }
            else
            {
                // The panel is first moved down by the height about to appear, then the parts are
                // activated and SlideUpPanel raises it to 0 after 0.1 seconds. This lets the panel
                // grow from below instead of jumping.
                float currentPosition = panel.GetComponent<RectTransform>().anchoredPosition.y;
                float height = feedbackSection.GetComponent<RectTransform>().rect.height + feedbackButton.GetComponent<RectTransform>().rect.height;
                panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(panel.GetComponent<RectTransform>().anchoredPosition.x, currentPosition - height);
                feedbackSection.SetActive(true);
                feedbackButton.SetActive(true);
                Invoke("SlideUpPanel", 0.1f);
            }
        }
        else
        {
            if (feedbackButton.activeSelf)
            {
                feedbackSection.SetActive(false);
            }
            else
            {
                // For ratings 4 and 5, only the button's height is added, because the feedback
                // section stays hidden.
                float currentPosition = panel.GetComponent<RectTransform>().anchoredPosition.y;
                float height = feedbackButton.GetComponent<RectTransform>().rect.height;
                panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(panel.GetComponent<RectTransform>().anchoredPosition.x, currentPosition - height);
                feedbackButton.SetActive(true);
                Invoke("SlideUpPanel", 0.1f);
            }
        }
    }
}
