/*
 * Builds the full word-of-the-day screen: letter tiles, phonetic text, a collapsible share panel
 * and a scrollable rich-text body. The body lists definitions grouped by part of speech, followed
 * by numbered example sentences. OnEnable resets the layout and sets the rich-text color and size
 * tags, which init then uses when it rebuilds the content from WOTDManager.Wotd, so init is
 * expected to run after OnEnable. Share text is built from a stored dynamic link, and init asks
 * for that link to be created when none is stored. BackButtonClicked hides and destroys the whole
 * object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Library;
using Coffee.UIExtensions;
using TMPro;
using System.Text;

public class WotdScreen : MonoBehaviour
{
    public static WotdScreen instance;

    private WordInstance wordOfTheDay;
    private string wordDesc;
    private TMP_Text scrollText;

    [Space(10)]
    [Header("PUBLIC GAMEOBJECT REFRENCES")]
    public Text phonetic;
    public Transform wordContainer;
    public Transform contentContainer;
    public GameObject emptyPanel;
    public GameObject scrollView;
    public GameObject soundButton;
    public GameObject shareButton;
    public GameObject collapsePanel;
    public TMP_Text title;
    public GameObject header;
    public Image backButton;
    public GameObject wordPanel;
    public GameObject soundButtonV2;
    public GameObject partitionLine;
    public GameObject arrow;

    public TMP_Text shareTitle;
    public TMP_Text shareText;
    public Image poweredByPanel;

    public GameObject headerBottomLine;
    public GameObject dictPanelBottomLine;

    [Space(10)]
    [Header("PREFAB REFERENCES")]
    public GameObject tilePrefab;
    public TMP_Text bodyTextPrefab;

    public GameObject screen;

    //START UNITY FUNCTIONS
    void Awake()
    {
        instance = this;
        screen = this.gameObject;

        // Tracking client 1 hides the first sound button; the same value selects the IOSBridge
        // share path in ShareButtonClicked.
        int trackingClient = PSUtil.GetTrackingClient();
        if (trackingClient == 1)
        {
            soundButton.SetActive(false);
        }
    }

    void Start()
    {
        // Clearing listeners first leaves each button with exactly one handler, even if listeners
        // were assigned in the scene.
        collapsePanel.GetComponent<Button>().onClick.RemoveAllListeners();
        shareButton.GetComponent<Button>().onClick.RemoveAllListeners();
        collapsePanel.GetComponent<Button>().onClick.AddListener(ShowPannel);
        shareButton.GetComponent<Button>().onClick.AddListener(ShareButtonClicked);
    }

    void OnEnable()
    {
        ResetScaleAndPosition();
        InitializeUIComponents();

        // panelState starts true, so nothing animates on the first enable. After a toggle to
        // false, re-enabling animates back to the 280/445 layout.
        if (!panelState)
            ShowPannel();
        Track.TrackCounter("dialog", "", "", "wotd", "view", "", "", "", "");
    }

    void ResetScaleAndPosition()
    {
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;
        // Zero offsets make the rect's edges coincide exactly with its anchors.
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }
    //END UNITY FUNCTIONS

    public void init(bool forceUpdate = false)
    {
        Debug.Log("WOTD IS: " + WOTDManager.Wotd.Wotd);
        // Content is rebuilt only when the manager returns a different object; the deep-link check
        // runs on every call.
        if (wordOfTheDay == null || wordOfTheDay != WOTDManager.Wotd )
        {
            wordOfTheDay = WOTDManager.Wotd;
            CreateWord(wordOfTheDay.Wotd);
            ShowPhonetic();

            wordDesc = CreatePosAndDefinition(wordOfTheDay);
            wordDesc += CreateExamples(wordOfTheDay);
            ShowWordDesc(wordDesc);
        }
        CheckForDeepLink();
    }

    void ShowWordDesc(string wordDesc)
    {
        if (scrollText == null)
        {
            // The body text is instantiated once and reused, so later rebuilds only replace its
            // text.
            scrollText = Instantiate<TMP_Text>(bodyTextPrefab, contentContainer);
        }
        scrollText.text = wordDesc;
        scrollText.gameObject.SetActive(true);
        // Moving the empty panel to the last sibling keeps it after the text in the content
        // container's order.
        emptyPanel.transform.SetAsLastSibling();
        emptyPanel.SetActive(true);
    }

    private void CreateWord(string word)
    {
        // Destroy is deferred to the end of the frame, so the child count captured here stays
        // valid while the loop runs.
        int childCount = wordContainer.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GameObject tempTile = wordContainer.transform.GetChild(i).gameObject;
            if (tempTile != null)
            {
                Destroy(tempTile);
            }
        }

        float gap = 0f;
        Vector3 scaleY;
        // Long words get tighter spacing and smaller tiles. For example, a 5-letter word places
        // tiles at x 22, 87, 152, 217 and 282 at scale 1.1, while a 14-letter word runs from 22 to
        // 672 in steps of 50 at scale 0.8.
        if (word.Length > 13)
        {
            gap = gapX;
            scaleY = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else
        {
            gap = gapXL;
            scaleY = new Vector3(1.1f, 1.1f, 1.1f);
        }

        float startX = 22f;
        foreach (char letter in word)
        {
            GameObject tile = Instantiate(tilePrefab);
            tile.transform.GetChild(0).GetComponent<Text>().text = letter.ToString().ToUpper();
            tile.GetComponent<RectTransform>().anchoredPosition = new Vector3(startX, -27.5f, 0);
            startX += gap;
            tile.transform.SetParent(wordContainer.transform, false);
            tile.transform.SetAsLastSibling();
            tile.transform.localScale = scaleY;
        }
    }

    string CreateExamples(WordInstance wotd)
    {

        string temp = "";
        temp = titleColorTag + titleSizeTag + "EXAMPLE SENTENCE</size>";
        string[] arrTemp = wotd.Sentences.Split(new string[] { "$$" }, System.StringSplitOptions.None);

        temp += RefactorString(arrTemp);

        return temp;
    }

    string CreatePosAndDefinition(WordInstance wotd)
    {
        string tempStr = "";

        foreach (var item in wotd.PosDefMap)
        {
            // Each part of speech becomes an uppercase heading followed by its numbered
            // definitions.
            tempStr = tempStr + titleColorTag + titleSizeTag + item.Key.ToUpper() + "</color></size>";

            string[] arrTemp = item.Value.Split(new string[] { "$$" }, System.StringSplitOptions.None);
            tempStr += RefactorString(arrTemp);
        }

        return tempStr;
    }

    string RefactorString(string[] arr)
    {
        string tempStr = "\n";
        // The loop stops one short, so the segment after the last "$$" is never listed. For
        // example, "a$$b$$" yields "1. a" and "2. b", and a string with no "$$" yields only the
        // leading newline.
        for (int i = 0; i < arr.Length - 1; i++)
        {
            // Each "/" in the source text is shown as a double quote.
            arr[i] = arr[i].Replace("/", "\"");
            tempStr += contentColorTag + contentSizeTag + (i + 1).ToString() + ". " + arr[i] + "</color></size> \n\n";
        }
        return tempStr;
    }

    private void ShowPhonetic()
    {
        phonetic.text = wordOfTheDay.Phonetic;
    }

    public void PlayTextToSpeech()
    {
        Util.PlayTextToSpeech(wordOfTheDay.Wotd);
        Track.TrackCounter("dialog", "", "", "wotd", "sound", "", "", "", "");
    }

    //BUTTON CLICKED FUNCTIONS

    public void BackButtonClicked()
    {
        // After returning to the game screen the object itself is destroyed, so the next visit
        // needs a fresh instance.
        SoundController.data.playTap();
        screen.SetActive(false);
        Track.TrackCounter("dialog", "", "", "wotd", "close", "", "", "", "");
        UIController.instance.ShowMultipleGameScreen();
        Destroy(this.gameObject);
    }

    public void ShareButtonClicked()
    {
        SoundController.data.playTap();
        StringBuilder sbd = new StringBuilder(Strings.WOTD_SHARE_LINK);
        string capitalWord = "'" + wordOfTheDay.Wotd.ToUpper() + "'";
        string dynamicLink = PlayerPrefs.GetString("SHARE_DICTIONARY_DYNAMIC_LINK");
        sbd.Replace("%WOTD%", capitalWord);
        // Unlike the panel's share, the dynamic link is appended directly to the message text.
        sbd.Append(dynamicLink);

        int trackingClient = PSUtil.GetTrackingClient();
        // Client 0 uses Util.shareText and client 1 uses IOSBridge; any other value shares nothing
        // but is still counted.
        if (trackingClient == 0)
        {
            Util.shareText(sbd.ToString(), "", "wotd");
        }
        else if (trackingClient == 1)
        {
            IOSBridge.ShareText(sbd.ToString());
        }
        Track.TrackCounter("dialog", "", "", "wotd", "share", "", "", "", "");
    }

    void CheckForDeepLink() {
        string dynamicLinkText = PlayerPrefs.GetString("SHARE_DICTIONARY_DYNAMIC_LINK");
        // When no link is stored, this requests one. ShareButtonClicked reads the same PlayerPrefs
        // key, so a share made before the link is stored carries an empty link.
        if (string.IsNullOrEmpty(dynamicLinkText)) {
            FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(User.EncodeDataForDeepLink(6), true, true, 6);
        }
    }

    public void ShowPannel()
    {
        RectTransform arrRect = arrow.GetComponent<RectTransform>();
        RectTransform rect = collapsePanel.GetComponent<RectTransform>();
        RectTransform scrollViewPanel = scrollView.GetComponent<RectTransform>();
        // Both layouts animate over 0.25 s with DOTween; panelState records which layout was last
        // requested, not whether the tween finished.
        float collapseDuration = 0.25f;

        // When true, the panel moves to y 20, the arrow turns to 270° and the scroll view's bottom
        // offset becomes 180. When false, these become y 280, 90° and 445, so the higher panel
        // position pairs with a shorter scroll view.
        if (panelState)
        {
            rect.DOAnchorPosY(20, collapseDuration, false);
            arrRect.DORotate(new Vector3(arrRect.anchoredPosition.x, arrRect.localRotation.y, 270f), collapseDuration);

            DOTween.To(() => scrollViewPanel.offsetMin, x => scrollViewPanel.offsetMin = x, new Vector2(0, 180f), collapseDuration);
            panelState = false;
        }
        else
        {
            rect.DOAnchorPosY(280, collapseDuration, false);
            arrRect.DORotate(new Vector3(arrRect.anchoredPosition.x, arrRect.localRotation.y, 90f), collapseDuration);

            DOTween.To(() => scrollViewPanel.offsetMin, x => scrollViewPanel.offsetMin = x, new Vector2(0, 445f), collapseDuration);
            panelState = true;
        }
    }

    /// <summary>
    /// Rich-text tags used when building the body. They stay null until InitializeUIComponents
    /// runs, and a null tag concatenates as empty text.
    /// </summary>
    private string titleColorTag, contentColorTag;
    private string titleSizeTag, contentSizeTag;
    private const string TITLE_COLOR_TAG_OLD_UI = "<color=#028293ff>";
    private const string TITLE_COLOR_TAG_NEW_UI = "<color=#028293ff>";
    
    private const string CONTENT_COLOR_TAG_OLD_UI = "<color=#002e5bff>";
    private const string CONTENT_COLOR_TAG_NEW_UI = "<color=#002e5bff>";

    private const string TITLE_SIZE_TAG_OLD_UI = "<size=50>";
    private const string TITLE_SIZE_TAG_NEW_UI = "<size=49>";

    private const string CONTENT_SIZE_TAG_OLD_UI = "<size=45>";
    private const string CONTENT_SIZE_TAG_NEW_UI = "<size=41>";

    private void InitializeUIComponents()
    {
        screen.GetComponent<Image>().color = Color.white;

        title.fontSize = 49;
        title.color = Color.white;

        header.GetComponent<Image>().color = Constants.COLOR_HEADER_NEW_UI;
        header.GetComponent<RectTransform>().sizeDelta = new Vector2(header.GetComponent<RectTransform>().sizeDelta.x, 160f);

        backButton.color = Color.white;
        scrollView.GetComponent<Image>().color = Color.white;

        wordPanel.GetComponent<UIGradient>().color1 = new Color32(255, 197, 95, 255);
        wordPanel.GetComponent<UIGradient>().color2 = new Color32(248, 133, 169, 255);

        soundButtonV2.SetActive(true);
        phonetic.color = new Color32(40, 40, 40, 255);
        headerBottomLine.SetActive(false);
        dictPanelBottomLine.SetActive(false);

        partitionLine.SetActive(false);

        collapsePanel.GetComponent<Image>().sprite = WarsAssetLoader.mainAtlas.GetSprite("SquareTopRounded (30px) (Filled)");
        collapsePanel.GetComponent<Image>().color = new Color32(245, 245, 245, 255);

        shareButton.GetComponent<UIGradient>().color1 = new Color32(40, 214, 187, 255);
        shareButton.GetComponent<UIGradient>().color2 = new Color32(149, 199, 83, 255);

        shareButton.GetComponent<RectTransform>().offsetMin = new Vector2(40, -250);
        shareButton.GetComponent<RectTransform>().offsetMax = new Vector2(-40, -110);

        shareTitle.color = new Color32(20, 20, 20, 255);
        shareText.color = new Color32(40, 40, 40, 255);

        poweredByPanel.color = new Color32(245, 245, 245, 255);

        // Selects the second set of tags; title and content colors are identical in both sets, and
        // only the sizes differ.
        titleColorTag = TITLE_COLOR_TAG_NEW_UI;
        contentColorTag = CONTENT_COLOR_TAG_NEW_UI;
        titleSizeTag = TITLE_SIZE_TAG_NEW_UI;
        contentSizeTag = CONTENT_SIZE_TAG_NEW_UI;
    }

    /// <summary>
    /// panelState true means the 280/445 layout from ShowPannel is current; gapXL and gapX are the
    /// tile spacings for short and long words.
    /// </summary>
    private bool panelState = true;
    private float gapXL = 65f;
    private float gapX = 50f;
}
