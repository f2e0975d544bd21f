/*
 * Popup that lists up to five of the player's most recent unique words, each as a row of letter
 * tiles. Initialize reads an optional bool parameter to toggle a bottom spacer, builds the rows,
 * then hands off to the base screen. Setup toggles the same spacer directly. Awake stores a static
 * instance so other code can reach the popup.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UniqueWordsFormedPopup : PopupScreen
{
    public static UniqueWordsFormedPopup instance;

    [Space]
    [Header("PRIVATE GAMEOBJECT REFERENCES")]
    [SerializeField] private Button crossButton;
    [SerializeField] private Button continueButton;

    [Space]
    [Header("FOR ANIMATION")]
    [SerializeField] private GameObject panel;
    [SerializeField] private Image blackOverlay;


    // show words
    [SerializeField] private GameObject wordPanelContainer;
    [SerializeField] private GameObject wordPanel;
    [SerializeField] private TMP_Text defaultText;


    [SerializeField] private GameObject bottomPanelSpacer;

    [SerializeField] private GameObject tileImage;
    public void Awake()
    {
        // The most recently awakened popup wins; the field is never cleared here.
        instance = this;
    }

    public void Setup(bool fromBottomPanel = false)
    {
        if (bottomPanelSpacer != null)
        {
            bottomPanelSpacer.SetActive(fromBottomPanel);
        }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            // A first parameter that isn't a bool is ignored, and the spacer keeps its current
            // state.
            if (parameters[0] is bool)
            {
                if (bottomPanelSpacer != null)
                {
                    bottomPanelSpacer.SetActive((bool)parameters[0]);
                }
            }
        }

        InitializeWords();
        return base.Initialize(parameters);
    }
    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    /// <summary>
    /// Runs before the popup hides: logs the close event and plays a tap sound.
    /// </summary>
    public override void DoBeforeHide()
    {
        Track.TrackCounter("dialog", "", "", "unique_words", "close", "", "", "", "");
        SoundController.data.playTap();
    }
    /// <summary>
    /// A back press goes through the inherited CheckHide rather than hiding the popup directly.
    /// </summary>
    public void OnBackButtonPressed()
    {
        CheckHide();
    }

    public void InitializeWords()
    {
        int maxItems = 5;

        if (Game.UniqueWordsFormed.Count == 0)
        {
            defaultText.gameObject.SetActive(true);
        }
        else
        {

            // Example: with 8 words stored, maxItems stays 5 and the rows show indices 7, 6, 5, 4
            // and 3, newest first.
            if (Game.UniqueWordsFormed.Count < 5)
                maxItems = Game.UniqueWordsFormed.Count;
            for (int i = 0; i < maxItems; i++)
            {
                GameObject panel = Instantiate(wordPanel, wordPanelContainer.transform);
                string val = WordListManager.GetWordForIndex(Game.UniqueWordsFormed[Game.UniqueWordsFormed.Count - 1 - i]);
                SetTiles(val, panel);
                panel.SetActive(true);
                // Only the final row has its first child switched off.
                if (i == maxItems - 1)
                {
                    panel.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetTiles(string uniqueWord, GameObject parent)
    {
        // Tiles start at x 70 and step 75 along the row; each letter is upper-cased before
        // display.
        float xVal = 70f;
        foreach (char c in uniqueWord)
        {
            GameObject tile = Instantiate(tileImage);
            tile.GetComponent<LetterTileDisplayTile>().Init(c.ToString().ToUpper());
            tile.GetComponent<RectTransform>().anchoredPosition = new Vector3(xVal, 0, 0);
            xVal += 75;
            tile.transform.SetParent(parent.transform, false);
            tile.transform.SetAsLastSibling();
            tile.SetActive(true);
        }
    }
}
