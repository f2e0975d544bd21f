/*
 * Runs a celebration overlay after a notable play (seven letters, 30+ or 50+ points), then hands
 * control to at most one queued follow-up when the overlay closes. OnEnable reads the three public
 * flags, writes the rich-text labels, picks a screenshot name, builds a colon-separated share
 * payload and wires the two share buttons. OnDisable restores the camera and pause state, may show
 * an interstitial ad, and then calls the first non-null static delegate in a fixed priority order.
 * The flags must be set before the GameObject is enabled, because OnEnable reads them and then
 * clears them. The share methods reuse the screenshot name, payload and analytics label that
 * OnEnable built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Library;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BingoAnimationController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static BingoAnimationController instance ;
    
    #region public References
    /// <summary>
    /// Analytics label chosen by SetTrack_G: "bingo", "30+", "50+", or empty when no flag is set.
    /// It is passed to every Track.TrackCounter call and, with "+" removed, goes into shareInfo.
    /// </summary>
    private string track_g = string.Empty ;

    [Header("PUBLIC GAMEOBJECT REFERNCES")]
    [Space]
    public TMP_Text ScoreText ;
    public GameObject AnimationBGPanel ;
    public GameObject shareButtonA ;
    public GameObject shareButtonB ;
    #endregion

    #region Private Variables
    /// <summary>
    /// Only the first true flag in the order SevenLetter, Thirty_Plus, Fifty_Plus takes effect,
    /// because each OnEnable branch calls ResetTriggers and so clears the later flags before they
    /// are checked.
    /// </summary>
    public bool SevenLetter ;
    public bool Thirty_Plus ;
    public bool Fifty_Plus ;

    /// <summary>
    /// When true, OnDisable skips the bot animation even for a bot game with no ad showing.
    /// </summary>
    public static bool willShowQuestPopup=false;
    public static WeeklyQuest beginnerQuest;
    
    /// <summary>
    /// Substituted for %SCORE% in the share messages; nothing in this class assigns it.
    /// </summary>
    public int score ;

    /// <summary>
    /// These static delegates form a queue of pending follow-ups, and OnDisable runs one of them
    /// per close. Some are set to null after running and so fire once. Others stay assigned and
    /// fire again on later closes unless they are reassigned to null.
    /// </summary>
    public static ShowStartMoreGamesPanel showStartMoreGamesPanel;
    public delegate void ShowStartMoreGamesPanel();

    public static ShowFbConnectAndPlayPopup showFbConnectAndPlayPopup;
    public delegate void ShowFbConnectAndPlayPopup();

    public static ShowQuestCompletePopup showQuestCompletePopup;
    public delegate void ShowQuestCompletePopup();

    public static ShowMiniPowerupCard showMiniPowerUpCard;
    public delegate void ShowMiniPowerupCard();

    public static ShowMysteryBoxRewardPopup showMysteryBoxRewardPopup;
    public delegate void ShowMysteryBoxRewardPopup();

    public static AutoTriggerNextGamePanel autoTriggerNextGamePanel;
    public delegate void AutoTriggerNextGamePanel();

    public static ShowResponseTimeFtue showResponseTimeFtue;
    public delegate void ShowResponseTimeFtue(MultiPlayerGame mpGame);
    
    public static ShowResponseTimePanel showResponseTimePanel;
    public delegate void ShowResponseTimePanel();
    
    public static ShowCreateBroadcastPopup showCreateBroadcastPopup;
    public delegate void ShowCreateBroadcastPopup();
    
    public static ShowStartMoreGamesPanel showBroadcastStartMoreGamesPopup;
    public delegate void ShowBroadcastStartMoreGamesPopup();
    
    public static ShowGameOverScreen showGameOverScreen;
    public delegate void ShowGameOverScreen();
    
    public static ShowLeaderboardBoosterEndedNotif showLeaderboardBoosterEndedNotif;
    public delegate void ShowLeaderboardBoosterEndedNotif();
    
    /// <summary>
    /// Set only in a matching flag branch. If no flag was set, it keeps the previous value, or null
    /// before the first match.
    /// </summary>
    private string screenShotFileName;
    /// <summary>
    /// Reused across openings and emptied at the start of each OnEnable.
    /// </summary>
    private StringBuilder shareInfo;

    #endregion


    #region game loops

    /// <summary>
    /// Restores the scale set by CheckAndSetScale, unpauses, turns the camera back on, then chooses
    /// what follows the overlay.
    /// </summary>
    private void OnDisable()
    {
        this.gameObject.transform.localScale = Constants.VECTOR3_ONE;
        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
        AnimationBGPanel.SetActive(false);
        ResetTriggers();

        // The bot animation is considered only when this call reports that no interstitial ad is
        // visible. Otherwise control falls through to the delegate chain.
        bool isAdVisible = AdNetwork.instance.CheckAndShowInterstitialAd(false);
        // The else-if chain lets only one follow-up run per close. For example, if both
        // showGameOverScreen and showMiniPowerUpCard are set, only the game-over screen runs and
        // the power-up card waits for a later close.
        if(!isAdVisible && GameController.currentGame.GetOpponentRefId() == "%BOT%" && GameController.data.hasToShowBotAnimation
            && !willShowQuestPopup)
        {
            GameController.data.ShowBotAnim();
        } else if(showGameOverScreen != null)
        {
            showGameOverScreen();
            showGameOverScreen = null;
        } else if(showStartMoreGamesPanel != null)
        {
            showStartMoreGamesPanel();
        } else if(showFbConnectAndPlayPopup != null)
        {
            showFbConnectAndPlayPopup();
        } else if(showMysteryBoxRewardPopup != null)
        {
            showMysteryBoxRewardPopup();
        } else if(showQuestCompletePopup != null)
        {
            showQuestCompletePopup();
            showQuestCompletePopup = null;
            // The quest reference is cleared together with its one-shot popup delegate.
            beginnerQuest = null;
        } else if(showMiniPowerUpCard != null)
        {
            showMiniPowerUpCard();
            showMiniPowerUpCard = null;
        } else if(autoTriggerNextGamePanel != null)
        {
            autoTriggerNextGamePanel();
        } else if(showResponseTimeFtue != null)
        {
            showResponseTimeFtue(GameController.currentGame);
        } else if(showResponseTimePanel != null)
        {
            showResponseTimePanel();
        } else if(showCreateBroadcastPopup != null)
        {
            showCreateBroadcastPopup();
            showCreateBroadcastPopup = null;
        } else if(showBroadcastStartMoreGamesPopup != null)
        {
            showBroadcastStartMoreGamesPopup();
            showBroadcastStartMoreGamesPopup = null;
        } else if(showLeaderboardBoosterEndedNotif != null)
        {
            showLeaderboardBoosterEndedNotif();
        }
        // These two steps run on every close, whichever branch was taken.
        GameController.data.bingoShare.SetActive(false);
        AnimationBGPanel.GetComponent<Button>().enabled = false;
    }

    /// <summary>
    /// shareInfo is created here because Awake runs before the first OnEnable, which clears and
    /// appends to it.
    /// </summary>
    private void Awake ()
    {
        instance = this;
        this.shareInfo = new StringBuilder();
    }

    private void OnEnable()
    {
        // Setting Length to 0 empties the builder without allocating a new one.
        this.shareInfo.Length = 0;
        // Assumes this object and AnimationBGPanel have at least three and two children
        // respectively.
        instance.gameObject.transform.GetChild(0).gameObject.SetActive(true);
        instance.gameObject.transform.GetChild(1).gameObject.SetActive(true);
        instance.gameObject.transform.GetChild(2).gameObject.SetActive(true);

        AnimationBGPanel.gameObject.transform.GetChild(0).gameObject.SetActive(true);
        AnimationBGPanel.gameObject.transform.GetChild(1).gameObject.SetActive(true);
        
        // The background Button stays disabled until EnableButton_UI turns it on one second later.
        AnimationBGPanel.GetComponent<Button>().enabled = false;

        AnimationBGPanel.SetActive(true);

        // Must run before the flag branches below, since those branches clear the flags that
        // SetTrack_G reads.
        SetTrack_G();
        
        if (SevenLetter == true)
        {
            ScoreText.text = "<line-height=50%><size=30px>7</size><color=#F0B54BFF>\n<size=7px>LETTERS</size></color></line-height>";
            GameController.data.bingoText.text = "<line-height=40%> <size=130px>7</size><color=#F0B54BFF>\n<size=30px>  LETTERS</size></color></line-height>";
            // Clearing all flags here stops the Thirty_Plus and Fifty_Plus branches from also
            // running.
            ResetTriggers();
            screenShotFileName = "ww_bingo_7";
        }
        
        if (Thirty_Plus == true) 
        {
            ScoreText.text = "<line-height=12%>\n\n<line-height=30%><cspace=-2em></cspace><sup>+</sup>\n" +
                "<line-height=40%><size=22px>30</size>\n<color=#F0B54BFF><size=8px>POINTS</size></color></line-height></line-height></line-height>";
            
            GameController.data.bingoText.text = "<line-height=12%>\n\n<line-height=35%><cspace=-2em></cspace><sup>+</sup>\n" +
                "<line-height=45%><size=90px>30</size>\n<color=#F0B54BFF><size=30px> POINTS</size></color></line-height></line-height></line-height>";
            ResetTriggers();
            screenShotFileName = "ww_bingo_30";
        }
        
        if (Fifty_Plus == true)
        {
            ScoreText.text = "<line-height=15%>\n\n<line-height=30%><cspace=-2em></cspace><sup>+</sup>\n" +
                "<line-height=40%><size=22px>50</size>\n<color=#F0B54BFF><size=8px>POINTS</size></color></line-height></line-height></line-height>";
            
            GameController.data.bingoText.text = "<line-height=12%>\n\n<line-height=35%><cspace=-2em></cspace><sup>+</sup>\n" +
                "<line-height=45%><size=90px>50</size>\n<color=#F0B54BFF><size=30px> POINTS</size></color></line-height></line-height></line-height>";
            ResetTriggers();
            screenShotFileName = "ww_bingo_50";
        }
           
        SoundController.data.playBingo() ;

        StartCoroutine(EnableButton_UI());

        // Strips the plus sign from the label, so "30+" becomes "30" and "bingo" stays unchanged.
        string trackToUse = track_g.Replace("+", "");

        // Key is the word and Value its score for the player's last turn. The payload becomes
        // firstName:track:word:score, for example "X:50:WORDS:62".
        var lastPlayedWordScorePair = GameController.currentGame.GetWordScoreForLastPlayedTurn(GameController.currentGame.GetSelfInfo());

        this.shareInfo.Append(Util.getFirstName(Game.Name, false));
        this.shareInfo.Append(":");
        this.shareInfo.Append(trackToUse);
        this.shareInfo.Append(":");
        this.shareInfo.Append(lastPlayedWordScorePair.Key);
        this.shareInfo.Append(":");
        this.shareInfo.Append(lastPlayedWordScorePair.Value);

        // Listeners are cleared first so that repeated enables don't stack duplicate share
        // handlers on the same button.
        this.shareButtonA.GetComponent<Button>().onClick.RemoveAllListeners();
        this.shareButtonB.GetComponent<Button>().onClick.RemoveAllListeners();
        // Button A shares to Messenger and button B shares to Facebook.
        this.shareButtonA.GetComponent<Button>().onClick.AddListener(this.MessengerShare);
        this.shareButtonB.GetComponent<Button>().onClick.AddListener(this.FacebookShare);
        
        this.CheckAndSetScale();
    }

    /// <summary>
    /// Shrinks the overlay to 0.6 on MINI_9 grids and otherwise uses unit scale; OnDisable also
    /// resets it to unit scale.
    /// </summary>
    private void CheckAndSetScale()
    {
        if (GameController.currentGame.GridType == GRIDTYPE.MINI_9)
        {
            gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
        }
        else
        {
            this.gameObject.transform.localScale = Constants.VECTOR3_ONE;
        }
    }

    /// <summary>
    /// Waits one second of scaled time, so it stalls while Time.timeScale is 0.
    /// </summary>
    public IEnumerator EnableButton_UI ()
    {
        yield return new WaitForSeconds(1f);


        AnimationBGPanel.GetComponent<Button>().enabled = true;
    }
    
    #endregion

    #region public API's

    /// <summary>
    /// Called inside OnEnable, so the flags never carry over to the next opening.
    /// </summary>
    public void ResetTriggers()
    {
        SevenLetter = false ;
        Thirty_Plus = false ;
        Fifty_Plus = false ;
    }

    /// <summary>
    /// Every share method follows the same pattern: with no connection it shows the "noInternet"
    /// notice, otherwise it shares the screenshot and payload through UIController and logs a
    /// counter tagged with the target and track_g.
    /// </summary>
    public void TwitterShare ()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            string shareMsg = Strings.BINGO_SHARE_MESSAGE_TWITTER;
            // Only the %SCORE% placeholder is replaced; a template without it is sent unchanged.
            shareMsg = shareMsg.Replace("%SCORE%", score.ToString());
            UIController.instance.ShareWithStaticImage("com.twitter.android", shareMsg, this.screenShotFileName, this.shareInfo.ToString(), "", (int)ShareType.BINGO, "bingo");
            Track.TrackCounter("dialog", "", "", "bingo", "twitter", track_g);
        }
    }

    public void FacebookShare ()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            
            // Sends no message text and instead passes the link stored under BINGO_DYNAMIC_LINK.
            // PlayerPrefs.GetString returns an empty string when that key is absent.
            UIController.instance.ShareWithStaticImage("com.facebook.katana", "", this.screenShotFileName, this.shareInfo.ToString(), PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), (int)ShareType.BINGO, "bingo");
            Track.TrackCounter("dialog", "", "", "bingo", "fb", track_g);
        }
    }

    public void MessengerShare()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // Uses the same Twitter message template as TwitterShare.
            string shareMsg = Strings.BINGO_SHARE_MESSAGE_TWITTER;
            shareMsg = shareMsg.Replace("%SCORE%", score.ToString());
            UIController.instance.ShareWithStaticImage("com.facebook.orca", shareMsg, this.screenShotFileName, this.shareInfo.ToString(), "", (int)ShareType.BINGO, "bingo");
            Track.TrackCounter("dialog", "", "", "bingo", "messenger", track_g);
        }
    }


    public void WhatsappShare()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            string shareMsg = Strings.BINGO_SHARE_MESSAGE_TWITTER;
            shareMsg = shareMsg.Replace("%SCORE%", score.ToString());
            UIController.instance.ShareWithStaticImage("com.whatsapp", shareMsg, this.screenShotFileName, this.shareInfo.ToString(), "", (int)ShareType.BINGO, "bingo");
            Track.TrackCounter("dialog", "", "", "bingo", "whatsapp", track_g);
        }
    }

    public void OtherShare()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // Passes an empty package name with the FB template and the stored dynamic link.
            string shareMsg = Strings.BINGO_SHARE_MESSAGE_FB;
            shareMsg = shareMsg.Replace("%SCORE%", score.ToString());
            UIController.instance.ShareWithStaticImage("", shareMsg, this.screenShotFileName, this.shareInfo.ToString(), PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), (int)ShareType.BINGO, "bingo");
            Track.TrackCounter("dialog", "", "", "bingo", "more", track_g);
        }
    }

    /// <summary>
    /// Uses the same first-true priority as the OnEnable branches, so the label always matches the
    /// text shown.
    /// </summary>
    private void SetTrack_G()
    {
        track_g = "" ;

        if (SevenLetter == true)
        {
            track_g = "bingo";
        }
        else if (Thirty_Plus == true)
        {
            track_g = "30+";
        }
        else if (Fifty_Plus == true)
        {
            track_g = "50+";
        }
    }

    #endregion
}
