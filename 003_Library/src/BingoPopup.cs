/*
 * Runs the popup shown after a bingo play. Initialize picks the prefab, tracking label and share
 * image for the bingo type, creates the prefab as a child, and initialises its
 * BingoDataController. It then starts a coroutine that may offer a paid leaderboard score booster.
 * PostShow pauses the game, plays the sound, builds the share info string and registers
 * ForceClose. The share buttons use that string and the data controller's texts. DoBeforeHide
 * resumes the board and may show an interstitial ad or queue a bot or solo animation into
 * DoOnClose. It then invokes DoOnClose and clears all the static hooks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WellaLor;
using System.Text;
using System;
using WELREREN;
using TMPro;

public class BingoPopup : PopupScreen
{
    /// <summary>
    /// Static hooks shared with other code; DoBeforeHide resets all four, so they last for one
    /// popup only.
    /// </summary>
    public static WeeklyQuest beginnerQuest;
    public static bool willShowQuestPopup;
    public static System.Action DoOnClose;
    public static System.Action ForceClose;

    [SerializeField] private GameObject bronzeBingo;
    [SerializeField] private GameObject silverBingo;
    [SerializeField] private GameObject goldBingo;
    [SerializeField] private GameObject specialBingo;
    [SerializeField] private GameObject bingoBoostPanel;
    [SerializeField] private GameObject boosterButton;
    [SerializeField] private TextMeshProUGUI boosterButtonCost;
    [SerializeField] private Transform[] transformsToMoveDuringBooster;
    /// <summary>
    /// Built in PostShow as first name, track label, last word and its score, joined by colons; the
    /// share handlers read it, so they need PostShow to have run first.
    /// </summary>
    StringBuilder shareInfo;
    string screenShotFileName;
    /// <summary>
    /// track_g is the type label set by Initialize; track_s becomes "booster" once the booster
    /// panel is offered, and both go into every tracking call.
    /// </summary>
    string track_g = "";
    string track_s = "";
    private GameObject _bingoType;
    private BingoTypes _thisBingoType;
    /// <summary>
    /// Set when the booster button sends the player to the store; it then skips the ad, the
    /// animation queue and the close tracking.
    /// </summary>
    private bool isNavigatingAwayFromGameBoardOnClose = false;
    private int currentScore;
    /// <summary>
    /// World-space y shifts used while the booster panel is visible, and the delays in seconds
    /// before that panel slides in.
    /// </summary>
    const float BINGO_YOFFSET_DURING_BOOSTER = 0.5f;
    const float SPECIAL_BINGO_YOFFSET_DURING_BOOSTER = 1.8f;
    const float GENERIC_YOFFSET_DURING_BOOSTER_NO_BANNER = 3f;
    const float GENERIC_YOFFSET_DURING_BOOSTER_WITH_BANNER = 2.1f;
    const float BINGO_PANEL_SHOW_DELAY = 1f;
    const float SPECIAL_BINGO_PANEL_SHOW_DELAY = 1.7f;

    BingoDataController bingoDataInstance;
    public static void RaiseDoOnClose()
    {
        if(DoOnClose != null)
        {
            DoOnClose();
        }
    }

    public static void RaiseForceClose()
    {
        if (ForceClose != null)
        {
            ForceClose();
        }
    }

    /// <summary>
    /// Assumes GameboardLbScore.instance exists; each caller checks that first.
    /// </summary>
    private GameObject lbScoreInstance
    {
        get
        {
            return GameboardLbScore.instance.gameObject;
        }
    }

    public override void PostShow()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }

        shareInfo = new StringBuilder ();
		shareInfo.Length = 0;

        SoundController.data.playBingo();

		// Drops the plus sign from the label, so "30+" becomes "30" while "personal_best" stays as
		// it is.
		string trackText = track_g.Replace("+", "");
		KeyValuePair<string, string> wordScore = GameController.currentGame.GetWordScoreForLastPlayedTurn(GameController.currentGame.GetSelfInfo());
		shareInfo.Append (Util.getFirstName (Game.Name, false));
		shareInfo.Append (":");
		shareInfo.Append (trackText);
		shareInfo.Append (":");
		shareInfo.Append (wordScore.Key);
		shareInfo.Append (":");
		shareInfo.Append (wordScore.Value);

        // Lets other code close this popup through RaiseForceClose while it is showing.
        ForceClose = ForceCloseBingoPopup;
    }   
    public override void DoBeforeHide()
    {
        // Moves the leaderboard score back to the upper canvas, because the booster coroutine
        // moved it onto the tile canvas.
        if (GameboardLbScore.instance != null)
        {
            lbScoreInstance.transform.SetParent(GameController.data.upperCanvas.transform);
        }
        // When the game is over, the board stays paused and DoOnClose is not run.
        if (GameController.data != null && !GameController.currentGame.GameOver)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);

            if (isNavigatingAwayFromGameBoardOnClose == false)
            {
                // Returns whether an ad was shown; animations are queued only when none was.
                bool isInterstitialAdsShownBefore = AdNetwork.instance.CheckAndShowInterstitialAd();

                //Bot Animations shown after the current popup is closed!
                if (isInterstitialAdsShownBefore == false && GameController.currentGame.GetOpponentRefId() == "%BOT%" && GameController.data.hasToShowBotAnimation && willShowQuestPopup == false && GameController.data.BotMoveInProgress)
                {
                    DoOnClose = GameController.ShowSmartBotAnimation;
                    // Once the shown count reaches the limit, the in-progress flag is cleared so
                    // later moves stop queuing.
                    if(Game.BotAnimShown >= Runtime.BotAnimToShow)
                    {
                        GameController.data.BotMoveInProgress = false;
                    }
                    GameController.data.hasToShowBotAnimation = false;
                }
                //Solo Play Animation shown after the current popup is closed!
                else if (isInterstitialAdsShownBefore == false && GameController.currentGame.isSoloPlayGame() && GameController.data.hasToShowBotAnimation && willShowQuestPopup == false && GameController.data.BotMoveInProgress)
                {
                    DoOnClose = GameController.ShowSoloPlayAnimation;

                    if (Game.BotAnimShown >= Runtime.BotAnimToShow)
                    {
                        GameController.data.BotMoveInProgress = false;
                    }

                    GameController.data.hasToShowBotAnimation = false;
                }
            }

            // Runs whatever DoOnClose holds, whether it was set just above or earlier by other
            // code.
            RaiseDoOnClose();
        }

        if (!isNavigatingAwayFromGameBoardOnClose)
        {
            Track.TrackCounter("dialog", "", "", "bingo", "close", track_g, track_s, "", "");
        }
        willShowQuestPopup = false;
        beginnerQuest = null;
        DoOnClose = null;
        ForceClose = null;
    }

    public void CrossButtonClicked()
    {
        CheckHide();
    }

    private void ForceCloseBingoPopup()
    {
        CheckHide();
    }

    /// <summary>
    /// Each share handler refuses to share without a connection and shows a notice instead.
    /// </summary>
    public void TwitterShareClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }    
        UIController.instance.ShareWithStaticImage("com.twitter.android", bingoDataInstance.GetTwitterShareText(), screenShotFileName, shareInfo.ToString(), "", 10, "bingo");
        Track.TrackCounter("dialog", "", "", "bingo", "twitter", track_g, track_s, "", "");
    }

    public void FacebookShareClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }   
        // Facebook sends no text but a link kept in PlayerPrefs; Messenger and WhatsApp reuse the
        // Twitter text, and only the generic share uses GetFacebookShareText.
        UIController.instance.ShareWithStaticImage("com.facebook.katana", "", screenShotFileName, shareInfo.ToString(), PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 10, "bingo");
        Track.TrackCounter("dialog", "", "", "bingo", "fb", track_g, track_s, "", "");
    }

    public void MessengerShareClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }   
        UIController.instance.ShareWithStaticImage("com.facebook.orca", bingoDataInstance.GetTwitterShareText(), screenShotFileName, shareInfo.ToString(), "", 10, "bingo");
        Track.TrackCounter("dialog", "", "", "bingo", "messenger", track_g, track_s, "", "");
    }

    public void WhatsappShareClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }   
        UIController.instance.ShareWithStaticImage("com.whatsapp", bingoDataInstance.GetTwitterShareText(), screenShotFileName, shareInfo.ToString(), "", 10, "bingo");
        Track.TrackCounter("dialog", "", "", "bingo", "whatsapp", track_g, track_s, "", "");
    }

    public void OtherShareClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        UIController.instance.ShareWithStaticImage("", bingoDataInstance.GetFacebookShareText(), screenShotFileName, shareInfo.ToString(), PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 10, "bingo");
        Track.TrackCounter("dialog", "", "", "bingo", "more", track_g, track_s, "", "");
    }

    /// <summary>
    /// Expects parameters[0] as BingoTypes and parameters[1] as an int score, and, for SpecialBingo
    /// only, parameters[2] as the best word. Seven-letter bingos reuse the gold prefab and
    /// first-twenty bingos reuse the bronze one.
    /// </summary>
    public override BaseScreen Initialize(params System.Object[] parameters)
    {
        _thisBingoType = (BingoTypes)parameters[0];
        currentScore = (int)parameters[1];
        if (_thisBingoType == BingoTypes.BronzeBingo)
        {
            _bingoType = bronzeBingo;
            track_g = "30+";
            screenShotFileName = "ww_bingo_30_v2";
        }
        else if (_thisBingoType == BingoTypes.SilverBingo)
        {
            _bingoType = silverBingo;
            track_g = "50+";
            screenShotFileName = "ww_bingo_50_v2";
        }
        else if (_thisBingoType == BingoTypes.GoldBingo)
        {
            _bingoType = goldBingo;
            track_g = "100+";
            screenShotFileName = "ww_bingo_100_v2";

        }
        else if (_thisBingoType == BingoTypes.SpecialBingo)
        {
            _bingoType = specialBingo;
            track_g = "personal_best";
            screenShotFileName = "ww_bingo_special_v2";
        }
        else if (_thisBingoType == BingoTypes.SevenBingo)
        {
            _bingoType = goldBingo;
            track_g = "bingo";
            screenShotFileName = "ww_bingo_7_v2";
        }
        else if (_thisBingoType == BingoTypes.FirstTwentyBingo)
        {
            _bingoType = bronzeBingo;
            track_g = "20+";
            screenShotFileName = "ww_bingo_20_v2";
        }
        float specialPanelDelay = BINGO_PANEL_SHOW_DELAY;
        Transform bobInstance = Instantiate(_bingoType, transform).transform;
        bingoDataInstance = bobInstance.GetComponent<BingoDataController>();
        if (_thisBingoType == BingoTypes.SpecialBingo)
        {
            bingoDataInstance.Init(_thisBingoType, currentScore, (string)parameters[2]);
            specialPanelDelay = SPECIAL_BINGO_PANEL_SHOW_DELAY;
        }
        else
        {
            bingoDataInstance.Init(_thisBingoType, currentScore, "");
        }

        // The booster check waits 1 second, or 1.7 seconds for a special bingo, before sliding the
        // panel in.
        StartCoroutine(CheckAndShowBingoBoosterPanel(bobInstance, specialPanelDelay));
        
        Track.TrackCounter("dialog", "", "", "bingo", "view", track_g, track_s, "", "");

        return base.Initialize(parameters);
    }

    /// <summary>
    /// The panel is hidden when cash is below the booster cost, or when berserk mode or a booster
    /// is active or the booster was already used. When the leaderboard score cannot be shown, the
    /// panel is left as it is.
    /// </summary>
    IEnumerator CheckAndShowBingoBoosterPanel(Transform bingo, float delay)
    {
        if (Economy.TotalCash < Runtime.LeaderboardSingleUseBoosterCost)
        {
            bingoBoostPanel.SetActive(false);
            yield break;
        }
        if (LeaderboardDataManager.CanShowLbScoreInGameboard() == true && GameboardLbScore.instance != null)
        {
            if (Game.IsBerserkModeActive() == false && Game.IsBoosterActive() == false && LeaderboardDataManager.BoosterUsed == false)
            {
                lbScoreInstance.transform.SetParent(GameController.data.letterTileCanvasStreched.transform);

                boosterButtonCost.text = Runtime.LeaderboardSingleUseBoosterCost.ToString();

                //Move bingo + other UI elements to make space for bingo booster button
                Vector2 pos = bingo.position;
                // The bingo rises 0.5 units, or 1.8 for a special bingo; the listed elements rise
                // 3 units, or 2.1 when the top ad banner is showing.
                float offset = _thisBingoType == BingoTypes.SpecialBingo ? SPECIAL_BINGO_YOFFSET_DURING_BOOSTER : BINGO_YOFFSET_DURING_BOOSTER;
                bingo.position = new Vector2(pos.x, pos.y + offset);
                float genericOffset = GENERIC_YOFFSET_DURING_BOOSTER_NO_BANNER;
                if (AdNetwork.instance.topAdBannerBG.activeSelf)
                {
                    genericOffset = GENERIC_YOFFSET_DURING_BOOSTER_WITH_BANNER;
                }
                foreach (Transform t in transformsToMoveDuringBooster)
                {
                    pos = t.position;
                    t.position = new Vector2(pos.x, pos.y + genericOffset);
                }

                track_s = "booster";

                yield return new WaitForSeconds(delay);

                // Animation of the popup (slide up from the bottom)
                var rt = bingoBoostPanel.GetComponent<RectTransform>();
                // Records the resting y, drops the panel by its own height, then animates it back
                // up to that y.
                float finalY = rt.anchoredPosition.y;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y - rt.rect.height);
                AnimationManager.Style.AnimateSlideupPanel(finalY, bingoBoostPanel);
                bingoBoostPanel.SetActive(true);
            }
            else
            {
                bingoBoostPanel.SetActive(false);
            }
        }
    }

    public void BoosterButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "bingo", "booster", track_g, track_s, "", "");

        // Cash is checked again on click; when it is short, the popup leads to the store, and
        // DoOnClose is cleared so no queued action runs.
        if (Economy.TotalCash < Runtime.LeaderboardSingleUseBoosterCost)
        {
            isNavigatingAwayFromGameBoardOnClose = true;
            DoOnClose = null;
            UIController.instance.ShowStoreScreen(null, "bingo", "");
            return;
        }

        Economy.SubtractCash(Runtime.LeaderboardSingleUseBoosterCost);
        LocalSessionDataManager.LastPowerUpUsed = 3;
        GameEvents.RaiseOnRefreshEconomyWithAnim();
        Track.TrackCounter("booster_single", "purchase", "", "", (Economy.TotalCash).ToString(), Runtime.LeaderboardSingleUseBoosterCost.ToString(), "", "", "");
        Track.TrackCounter("cash", "spend", "booster_single", "", (Economy.TotalCash).ToString(), Runtime.LeaderboardSingleUseBoosterCost.ToString(), "", "", "");

        boosterButton.SetActive(false);

        // The boost is half the score rounded up, so a score of 45 gives 22.5 and then 23.
        int lbBoostedValue = Mathf.CeilToInt(currentScore * 0.5f);
        GameboardLbScore.LbBoostedScoreValue = lbBoostedValue;
        if (GameboardLbScore.instance != null)
        {
            // The popup closes when the animation completes; without a score instance it stays
            // open.
            StartCoroutine(GameboardLbScore.instance.PlayLbScoreAnim(OnBingoBoosterAnimationCompleted, true));
        }
    }

    void OnBingoBoosterAnimationCompleted()
    {
        CheckHide();
    }
}
