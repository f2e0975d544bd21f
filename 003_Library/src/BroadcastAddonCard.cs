/*
 * Fills one card in the broadcast list in one of two forms: a messenger share card when no
 * broadcast game info is given, or a bot card otherwise. The bot card picks one of three states
 * and binds the bot button to match: continue an active mini smart bot game, show a cooldown while
 * the bot limit is reached, or play the broadcast word after a rewarded video. A successful video
 * hides the broadcast panel and passes the stored broadcastGameInfo to BroadcastController.
 * OnDestroy removes the video callback, so a later success no longer reaches this card.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class BroadcastAddonCard : MonoBehaviour
{
    [SerializeField] private TMP_Text smartBotTitle;
    [SerializeField] private GameObject videoIcon;
    [SerializeField] private TMP_Text buttonText;
    [SerializeField] private Button messengerButton;
    [SerializeField] private Button botButton;
    [SerializeField] private TMP_Text bottomTextlabel;
    [SerializeField] private WELREREN.WELRERENText bottomText;
    [SerializeField] private GameObject messengerSection;
    [SerializeField] private GameObject smartBotSection;
    [SerializeField] private GameObject wordplayeLabel;
    [SerializeField] private LetterTileDisplay letterTileDisplay;
    [SerializeField] Image botArt;
    [SerializeField] Image pattern;
    BroadcastGameInfo broadcastGameInfo;
    private Sprite botArtSprite;

    public void Init(BroadcastGameInfo broadcastGameInfo)
    {
        this.broadcastGameInfo = broadcastGameInfo;
        // Both buttons are cleared first, so calling Init again on a reused card does not stack
        // the previous handlers.
        this.messengerButton.onClick.RemoveAllListeners();
        this.botButton.onClick.RemoveAllListeners();

        if (broadcastGameInfo == null)
        {
            InitWhatsappAddOnCard();
        }
        else
        {
            InitBotAddOnCard();
        }
    }

    private void InitBotAddOnCard()
    {
        this.messengerSection.SetActive(false);
        smartBotSection.SetActive(true);
        this.pattern.gameObject.SetActive(true);
        this.pattern.sprite = BroadcastCard.PatternSprite;
        this.pattern.preserveAspect = true;

        SendDialogTracking("select_broadcast", "view");
        MultiPlayerGame mpgame;
        // Order of checks matters: an active game wins over the cooldown, and the play state is
        // the fallback.
        if (IsMiniSmartBotGameActive(out mpgame))
        {
            smartBotTitle.text = "I'am waiting for your move!";
            this.videoIcon.SetActive(false);
            this.buttonText.text = "Continue";
            this.botButton.gameObject.SetActive(true);
            // Two separate listeners run in order on each click: first the game is continued, then
            // the continue event is tracked.
            this.botButton.onClick.AddListener(() =>
           {
               ContinueGame(mpgame);
           });
    this.botButton.onClick.AddListener(() =>
           {
               SendDialogTracking("select_broadcast", "continue", "", "smart_bot");
           });
            bottomTextlabel.gameObject.SetActive(false);
            bottomText.gameObject.SetActive(false);
            wordplayeLabel.SetActive(false);
            botArtSprite = (Sprite)WarsAssetLoader.LoadAsset(botArtSprite, AssetLoader.AssetTypes.ASSET_TYPE_THEMED_ELEMENT, "animalsAwakeDeco");
            wordplayeLabel.SetActive(false);
        }
        else if (Game.MiniBotGameCreatedCount == Runtime.Minibotgamecount
                 && Game.MiniBotGameCooldownTime > PSUtil.GetCurrentTimestamp())
        {
            smartBotTitle.text = "It's my nap time!";
            this.videoIcon.SetActive(false);
            bottomTextlabel.gameObject.SetActive(true);
            bottomText.text = GetSmartBotCooldownTime();
            wordplayeLabel.SetActive(false);
            letterTileDisplay.gameObject.SetActive(false);
            botButton.gameObject.SetActive(false);
            botArtSprite = (Sprite)WarsAssetLoader.LoadAsset(botArtSprite, AssetLoader.AssetTypes.ASSET_TYPE_THEMED_ELEMENT, "animalsSleepingDeco");
            wordplayeLabel.SetActive(false);
        }
        else
        {
            smartBotTitle.text = "I am the alpha and \n omega!";
            this.videoIcon.SetActive(true);
            this.buttonText.text = "     PLAY";
            wordplayeLabel.SetActive(true);
            // Only this branch reads broadcastGameInfo, which Init has already checked is non-null
            // on the bot path.
            SetupWord(broadcastGameInfo.WordPlayed, broadcastGameInfo.WordScore.ToString());
            bottomTextlabel.gameObject.SetActive(false);
            bottomText.gameObject.SetActive(false);
            botButton.gameObject.SetActive(true);
            botButton.onClick.AddListener(WatchVideo);
            botButton.onClick.AddListener(() =>
            {
                Track.TrackCounter("dialog", "", "", "w2e", "click", "broadcast_bot");
                SendDialogTracking("select_broadcast", "w2e", "", "smart_bot");
            });
            botArtSprite = (Sprite)WarsAssetLoader.LoadAsset(botArtSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Bot", "popupassetbundle");
        }
        // Shows the sprite loaded by whichever branch ran.
        this.botArt.sprite = this.botArtSprite;
    }

    private void WatchVideo()
    {
        // Without a connection, a notification is shown and no video is requested.
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        SendDialogTracking("select_broadcast");
        SendTracking("w2e");
        // Assigning null drops earlier subscribers, so a successful video triggers only this
        // card's join. On failure the callback is cleared again, so a later reward cannot join a
        // game the player was told was unavailable.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += JoinBotBroadcastGame;
        bool isRewardedVideoShown = AdNetwork.instance.CheckAndShowRewardedVideo();
        if (isRewardedVideoShown)
        {
            Logger.Log(6, "Video shown successfully");
            Track.TrackCounter("dialog", "", "", "w2e", "success", "broadcast_bot");
        }
        else
        {
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Videos unavailable.Please try again later!",Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "broadcast_bot");
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "broadcast_bot");
        }
    }

    private void SendDialogTracking(string track_o = "", string track_f = "",string track_g="",string track_s="")
    {
        Track.TrackCounter("dialog", "smart_bot", "", track_o, track_f, track_g, track_s);
    }

    /// <summary>
    /// Joins at once, without showing a video.
    /// </summary>
    private void RunEditorSpecificTask()
    {
        JoinBotBroadcastGame();
    }

    private void JoinBotBroadcastGame()
    {
        SendDialogTracking("w2e", "grant", "broadcast_bot");
        HideBroadcastScrollView();
        BroadcastController.instance.JoinBroadcast(broadcastGameInfo, true,"");
    }

    private void HideBroadcastScrollView()
    {
        BroadcastPanel.instance.Hide();
    }

    private void InitWhatsappAddOnCard()
    {
        messengerSection.SetActive(true);
        smartBotSection.SetActive(false);
        wordplayeLabel.SetActive(false);
        messengerButton.onClick.AddListener(ShareOnMessenger);
        this.bottomText.gameObject.SetActive(false);
    }

    private void ShareOnMessenger()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("","noInternet");
            return;
        }

        SendTracking("share_messenger");
        string textForInvite = "Feel like getting into the ring? Join my open game on #WordWars and let the best mind win!";
        // The share link is whatever PlayerPrefs holds under this key.
        string url = PlayerPrefs.GetString("CONSTANT_MINI_9_DYNAMIC_LINK");
        Util.ShareTo("com.facebook.orca", url, textForInvite, "", "broadcast");
    }

    private void SetupWord(string word, string wordscore)
    {
        // Old tiles are destroyed before Init, so a reused card does not show the previous word.
        letterTileDisplay.CheckAndDestroyTiles();
        letterTileDisplay.Init(word, wordscore, true);
    }

    private bool IsMiniSmartBotGameActive(out MultiPlayerGame mpGame)
    {
        mpGame = UIController.instance.GetMiniSmartBotActiveGame();
        if (mpGame != null)
        {
            return true;
        }
        return false;
    }

    private void ContinueGame(MultiPlayerGame mpGame)
    {
        SendTracking("continue", "smart_bot");
        HideBroadcastScrollView();
        UIController.instance.ContinueGame(mpGame);
    }
    

    private string GetSmartBotCooldownTime()
    {
        // The remaining seconds are split by TimeSpan, and the largest non-zero unit is shown with
        // the next one. For example, 90061 s (1 d 1 h 1 m 1 s) returns "1d 1h left", 3700 s
        // returns "1h 1m", 125 s returns "2m ", and anything under a minute returns an empty
        // string.
        int timeDiff = (int)(Game.MiniBotGameCooldownTime - PSUtil.GetCurrentTimestamp());
        TimeSpan t = TimeSpan.FromSeconds(timeDiff);

        int days = t.Days;
        int hours = t.Hours;
        int minutes = t.Minutes;
        if (days > 0)
        {
            return string.Format("{0}d {1}h left", days, hours);
        }
        else if (hours > 0)
        {
            return string.Format("{0}h {1}m", hours, minutes);
        }
        else if (minutes > 0)
        {
            return string.Format("{0}m ", minutes);
        }
        return "";
    }

    private void SendTracking(string track_f = "", string track_s = "")
    {
        Track.TrackCounter("main", "footer", "game", "broadcast_start", track_f, "", track_s);
    }

    private void OnDestroy()
    {
        // Unsubscribing stops a video that finishes after destruction from calling
        // JoinBotBroadcastGame on this object; the sprite references are also cleared.
        AdNetwork.rewardedVideoWatchSuccessful -= JoinBotBroadcastGame;
        if (this.botArt.sprite != null)
        {
            this.botArt.sprite = null;
        }
        if (this.botArtSprite != null)
        {
            botArtSprite = null;
        }
    }
}
