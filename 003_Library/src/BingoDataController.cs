/*
 * Chooses and fills in the heading, subheading and shield texts of one bingo celebration panel
 * from the bingo type and the player's running count for that type. Init stores the type, score
 * and best word in static fields and clears the three milestone flags. The first Update afterwards
 * reads the counters on Game, picks first, recurring or century text, and writes it to the text
 * fields once. The flags it sets then decide which message GetFacebookShareText builds. Because
 * this state is static, the last Init call among all instances decides what every instance reads.
 */
using WellaLor;
using UnityEngine;
using TMPro;

public class BingoDataController : MonoBehaviour
{
    [SerializeField] private TMP_Text displayHeadingText;
    [SerializeField] private TMP_Text displaySubHeadingText;
    [SerializeField] private GameObject plusIcon;
    [SerializeField] private TMP_Text bingoSheildText;
    [SerializeField] private TMP_Text bingoSheildSubText;    
    [SerializeField] private GameObject _specialBingoWordPanel;

    /// <summary>
    /// Static milestone flags: Init clears them, Update sets them, and GetFacebookShareText reads
    /// them to choose its message.
    /// </summary>
    public static bool isMyCenturyBingo = false;
    public static bool isMyRecurringBingo = false;
    public static bool isMyFirstBingo = false;

    public static BingoTypes myBingoType;
    public static int myCurrentScore;
    public static string myBestWord;

    /// <summary>
    /// Guards Update so the text selection runs only once for each instance.
    /// </summary>
    private bool updatedTextFields = false;    
    private string displayHeading = "";
    private string displaySubHeading = "";

    /// <summary>
    /// Must run before this object's first Update, because Update reads the static fields only once
    /// and then never again.
    /// </summary>
    public void Init(BingoTypes bingoType, int currentScore, string bestWord)
    {
        isMyCenturyBingo = false;
        isMyRecurringBingo = false;
        isMyFirstBingo = false;
        myBingoType = bingoType;
        myCurrentScore = currentScore;
        myBestWord = bestWord;
    }

    private void Update()
    {
        if (updatedTextFields == false)
        {
            updatedTextFields = true;

            // Bronze counts hit first at 1 and recur at 10, 30, 50, 70 and so on, since (count -
            // 10) % 20 is 0 there; for 40 it gives 30 % 20 = 10, so 40 is not a recurring bingo.
            if (myBingoType == BingoTypes.BronzeBingo)
            {
                if (Game.WowThirtyPlusBingos == 1)
                {
                    SetFirstBingoText();
                    isMyFirstBingo = true;
                }
                else if (Game.WowThirtyPlusBingos == 10 || (Game.WowThirtyPlusBingos-10)%20 == 0)
                {
                    SetRecurringBingoText(Game.WowThirtyPlusBingos);
                    isMyRecurringBingo = true;
                }
                // Runs after the first and recurring branches, so a century entry, when one
                // exists, overwrites their heading and subheading; at 50 bronze bingos the
                // recurring text is set first and then replaced, and both flags end up true.
                SetCenturyBingoText(Game.WowThirtyPlusBingos);
            }
            else if (myBingoType == BingoTypes.SilverBingo)
            {
                if (Game.WowFiftyPlusBingos == 1)
                {
                    SetFirstBingoText();
                    isMyFirstBingo = true;
                }
                else if (Game.WowFiftyPlusBingos % 10 == 0)
                {
                    SetRecurringBingoText(Game.WowFiftyPlusBingos);
                    isMyRecurringBingo = true;
                }
                SetCenturyBingoText(Game.WowFiftyPlusBingos);
            }
            else if (myBingoType == BingoTypes.GoldBingo)
            {
                if (Game.WowHundredPlusBingo == 1)
                {
                    SetFirstBingoText();
                    isMyFirstBingo = true;
                }
                else if (Game.WowHundredPlusBingo % 10 == 0)
                {
                    SetRecurringBingoText(Game.WowHundredPlusBingo);
                    isMyRecurringBingo = true;
                }
                SetCenturyBingoText(Game.WowHundredPlusBingo);
            }
            else if (myBingoType == BingoTypes.SevenBingo)
            {
                if (Game.WowSevenTiles == 1)
                {
                    SetFirstBingoText();
                    isMyFirstBingo = true;
                }
                // Seven-letter bingos get a fixed shield and no plus icon, and never get recurring
                // or century text.
                bingoSheildText.text = "7";
                bingoSheildSubText.text = "LETTERS";
                plusIcon.SetActive(false);
            }
            else if (myBingoType == BingoTypes.FirstTwentyBingo)
            {
                // The first-twenty heading appears once for the player, because
                // Game.SeenOneTimeBingo is set here and then blocks this branch.
                if (Game.SeenOneTimeBingo == false)
                {
                    displayHeading = Library.Strings.FirstBingoHeaderText;
                    displaySubHeading = Library.Strings.FirstBingoSubheaderText;
                    Game.SeenOneTimeBingo = true;
                    isMyFirstBingo = true;
                }
                bingoSheildText.text = "20";
            }
            else if (myBingoType == BingoTypes.SpecialBingo)
            {
                // A special bingo passes its best word and score to its own panel; the heading
                // stays empty unless another branch set it.
                _specialBingoWordPanel.GetComponent<SpecialBingoWordPanel>().Init(myBestWord, myCurrentScore.ToString());
                bingoSheildText.text = myCurrentScore.ToString();
            }

            // Either heading field may be unassigned on the prefab; when no branch chose text,
            // empty strings are written.
            if (displayHeadingText != null)
            {
                displayHeadingText.text = displayHeading;
            }

            if (displaySubHeadingText != null)
            {
                displaySubHeadingText.text = displaySubHeading;
            }
        }
    }

    private void SetCenturyBingoText(int bingoCount)
    {
        // Only counts that are multiples of 25 up to 200 are looked up (25, 50, and so on up to
        // 200), and isMyCenturyBingo is set only when the heading table has that count.
        if (bingoCount % 25 == 0 && bingoCount <= 200)
        {
            if (Library.Strings.CenturyBingoDisplayText.ContainsKey(bingoCount))
            {
                displayHeading = Library.Strings.CenturyBingoDisplayText[bingoCount];
                isMyCenturyBingo = true;
            }

            if (Library.Strings.CenturyBingoDisplaySubText.ContainsKey(bingoCount))
            {
                displaySubHeading = Library.Strings.CenturyBingoDisplaySubText[bingoCount];
            }
        }
    }

    private void SetRecurringBingoText(int bingoCount)
    {
        displayHeading = Library.Strings.RecurringBingoDisplayText.Replace("{}", bingoCount.ToString());
        // Picks one of the subheading variants at random; the heading gets the count put in place
        // of "{}".
        int randomIndex = PSUtil.getRandomIntInRange(0, Library.Strings.RecurringBingoDisplaySubText.Count);
        displaySubHeading = Library.Strings.RecurringBingoDisplaySubText[randomIndex];
    }

    private void SetFirstBingoText()
    {
        displayHeading = Library.Strings.FirstBingoHeaderText;
        displaySubHeading = Library.Strings.FirstBingoSubheaderText;
    }

    /// <summary>
    /// Checks in order for first, then century, then recurring, then special; when none applies,
    /// the generic message keeps %SCORE% replaced by the current score. For a century bingo at 50,
    /// "{}" is filled with the tier threshold, so a silver bingo gets "50".
    /// </summary>
    public string GetFacebookShareText()
    {
        string shareText = Library.Strings.BINGO_SHARE_MESSAGE_FB;
        shareText = shareText.Replace("%SCORE%", myCurrentScore + "");
        if (isMyFirstBingo)
        {
            shareText = Library.Strings.FirstBingoInviteText;
        }
        else if (isMyCenturyBingo)
        {
            // Reads the century invite text keyed by the same count that SetCenturyBingoText
            // matched.
            int bingoCount = GetCurrentBingoCount();
            shareText = Library.Strings.CenturyBingoInviteText[bingoCount];
            if (bingoCount == 50)
            {
                if (myBingoType == BingoTypes.BronzeBingo)
                {
                    shareText = shareText.Replace("{}", "30");
                }
                else if (myBingoType == BingoTypes.SilverBingo)
                {
                    shareText = shareText.Replace("{}", "50");
                }
                else if (myBingoType == BingoTypes.GoldBingo)
                {
                    shareText = shareText.Replace("{}", "100");
                }
            }
        }
        else if (isMyRecurringBingo)
        {
            shareText = Library.Strings.RecurringBingoInvitePopupText[myBingoType].Replace("{}", GetCurrentBingoCount().ToString());
        }
        else if (myBingoType == BingoTypes.SpecialBingo)
            shareText = Library.Strings.BINGO_PERSONAL_BEST_SHARE;

        return shareText;
    }

    public string GetTwitterShareText()
    {
        string shareText = Library.Strings.BINGO_SHARE_MESSAGE_TWITTER;
        shareText = shareText.Replace("%SCORE%", myCurrentScore + "");
        return shareText;
    }

    /// <summary>
    /// Maps the bingo type to its counter; every other type falls back to the seven-tile count.
    /// </summary>
    private int GetCurrentBingoCount()
    {
        if (myBingoType == BingoTypes.BronzeBingo)
            return Game.WowThirtyPlusBingos;
        else if (myBingoType == BingoTypes.SilverBingo)
            return Game.WowFiftyPlusBingos;
        else if (myBingoType == BingoTypes.GoldBingo)
            return Game.WowHundredPlusBingo;
        return Game.WowSevenTiles;
    }
}
