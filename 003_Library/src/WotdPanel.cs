/*
 * Shows the current word of the day as letter tiles with its first definition, and lets the user
 * hear or share it. Awake registers the static instance and calls init. init reads
 * WOTDManager.Wotd and rebuilds the tiles and definition only when that reference has changed. The
 * share handler builds its message from the same cached word.
 */
using Library;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using DG.Tweening;
using Coffee.UIExtensions;

public class WotdPanel : MonoBehaviour
{
    public static WotdPanel instance;
    [Space(10)]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    [SerializeField] TMP_Text definition;
    [SerializeField] LetterTileDisplay letterTileDisplay;

    private WordInstance wordOfTheDay;

    //Share reference points
    [Space(10)]
    [Header("SCREENSHOT SHARE POINTS")]
    public Transform sharePointA;
    public Transform sharePointB;
    public Transform sharePointC;

    const int MAX_DEFINITION_WORDS_LENGTH = 25;

    void Awake()
    {
        instance = this;
        init();
    }

    public void init()
    {
        // This is a reference comparison, so a rebuild happens only when the manager hands out a
        // different object. While the word stays null, every call retries and fires the event
        // again.
        if (wordOfTheDay == null || wordOfTheDay != WOTDManager.Wotd)
        {
            wordOfTheDay = WOTDManager.Wotd;
            if (wordOfTheDay != null)
            {
                CreateWord(wordOfTheDay.Wotd);
                ShowWordTiles();
                ShowDefinition();
                ShowPhonetic();
            }
            else
            {
                Library.FirebaseEvents.FireFirebaseEvent("no_wotd_1");
            }
        }

    }

    void ShowWordTiles() {

    }

    private void CreateWord(string word)
    {
        // Previous tiles are cleared first so that repeated rebuilds do not stack letters.
        letterTileDisplay.CheckAndDestroyTiles();
        letterTileDisplay.Init(word, "");
    }

    void ShowDefinition()
    {
        string posKey = "";
        // Takes only the first key the map enumerates, then stops.
        foreach (string key in wordOfTheDay.PosDefMap.Keys)
        {
            posKey = key;
            break;
        }
        string def = wordOfTheDay.PosDefMap[posKey];
        // Only the text before the first "$$" is shown, e.g. "to run$$to flee" displays "to run".
        string[] arrExplainations = def.Split(new string[] { "$$" }, System.StringSplitOptions.None);
        definition.text = arrExplainations[0];
    }

    void ShowPhonetic()
    {
    }

    public void PlayTextToSpeech()
    {
        Util.PlayTextToSpeech(wordOfTheDay.Wotd);      
    }

    public void ShareButtonClicked()
    {

        // Without a connection it shows a notice and returns before the tap sound or any tracking.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        SoundController.data.playTap();
        StringBuilder sbd = new StringBuilder(Strings.WOTD_SHARE_LINK);
        string capitalWord = "'" + wordOfTheDay.Wotd.ToUpper() + "'";
        string dynamicLink = PlayerPrefs.GetString("SHARE_DICTIONARY_DYNAMIC_LINK");
        sbd.Replace("%WOTD%", capitalWord);
       
        string shareText = "ww_wotd_" + wordOfTheDay.Wotd.ToLower();

        UIController.instance.ShareWithScreenShot(sharePointA, sharePointB, sharePointC, "", sbd.ToString(),
            shareText, wordOfTheDay.Wotd.ToUpper(), dynamicLink, 7, "wotd");

        Track.TrackCounter("dialog", "", "", "wotd", "share", "", "", "", "");
    }
}
