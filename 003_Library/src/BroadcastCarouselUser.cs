/*
 * Drives one reusable carousel card. The panel calls Init with the card's list position, and Init
 * picks one of four looks. Slot 0 is the user's own broadcast, shown as create or live depending
 * on whether a created broadcast exists. The other looks are the share tile at the panel's share
 * index, the bot entry at the bot index, and a regular player's game read from the panel's list.
 * Each Init resets the image size and rebinds the button listeners because cards are reused across
 * refreshes. A click refreshes a deep link and the bot cooldown, tracks the click, rejects expired
 * games and otherwise opens the broadcast scroll panel.
 */
using System;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BroadcastCarouselUser : MonoBehaviour
{
    /// <summary>
    /// Scale and offsets applied only to the bot image; ResetPlayerImageSize restores the defaults
    /// on the next Init.
    /// </summary>
    private readonly Vector3 SCALE_WHITE_BOT = new Vector3(0.8f, 0.8f, 1f);
    private readonly Vector2 WHITE_BOT_OFFSET_VALUE = new Vector2(0, -27f);

    [Space]
    [Header("PLAYER PANEL REFERENCES")]
    public Image playerImage;
    public TMP_Text nameLetter;
    public TMP_Text playerNameText;
    public GameObject tickImage;
    public GameObject plusImage;
    public GameObject broadcastImage;
    public GameObject liveTag;
    public GameObject createOption;
    public WELRERENImage playerImageBg;

    [Space]
    [Header("ANIMATION REFERENCES")]
    public RectTransform user;

    [Space]
    [Header("PRIVATE VARIABLES FOR EDITOR ONLY")]
    [SerializeField]
    private string refId = string.Empty;
    [SerializeField]
    private string playerName = string.Empty;
    [SerializeField]
    private int index = -1;

    [SerializeField]
    private BroadcastGameInfo broadcastGameInfo = null;
    private GameObject broadcastScrollPanel;

    private void Awake()
    {
        // Subscribed here and removed in OnDestroy, so destroyed cards stop receiving the event.
        BroadcastController.onftueShown += ChangeTextColor;
    }

    private void ChangeTextColor(bool ftueShown)
    {
        // The name text is white while the first-time tutorial is shown and black otherwise.
        WELRERENTextColors colorToChangeTo = ftueShown ? WELRERENTextColors.WhiteText1 : WELRERENTextColors.BlackText1;
        playerNameText.GetComponent<WELRERENText>().textColor = colorToChangeTo;
        playerNameText.GetComponent<WELRERENText>().OnThemedSetup();
    }

    public void Init(int index)
    {
        // Resetting first keeps a card that was previously the bot from carrying the bot's scale
        // and offsets into its new role.
        ResetPlayerImageSize();
        this.index = index;
        // Slot 0 always shows the create option; a created broadcast switches the plus and
        // broadcast icons for a tick and a live tag.
        if (index == 0)
        {
            playerImageBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._4);
            playerImageBg.OnThemedSetup();

            if (BroadcastDataManager.CreatedBroadcast != null)
            {
                createOption.SetActive(true);

                broadcastImage.SetActive(false);
                tickImage.SetActive(true);
                liveTag.SetActive(true);

                plusImage.SetActive(false);
            }
            else
            {
                createOption.SetActive(true);
                tickImage.SetActive(false);
                plusImage.SetActive(true);
                broadcastImage.SetActive(true);
                liveTag.SetActive(false);
            }
            playerNameText.text = "You";
        }
        else if(index == BroadcastCarouselPanel.instance.whatsAppShareIndex)
        {
            playerImage.gameObject.SetActive(true);
            nameLetter.text = string.Empty;
            playerImage.sprite = WarsAssetLoader.mainAtlas.GetSprite("Share");
            playerImage.transform.localScale = new Vector3(0.54f, 0.54f, 1f);

            playerNameText.text = "Share";

            playerImageBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._22);
            playerImageBg.OnThemedSetup();
        }
        else
        {
            broadcastGameInfo = BroadcastCarouselPanel.instance.BroadcastGames[index];
            refId = broadcastGameInfo.PlayerId;
            playerName = Util.getFirstName(broadcastGameInfo.Name, true);
            playerNameText.text = playerName;
            playerImage.transform.localScale = Constants.VECTOR3_ONE;
            // The bot has a real list entry, but its image comes from a fixed local bot identifier
            // instead of a player id.
            if (index == BroadcastCarouselPanel.SMART_BOT_BROADCAST_INDEX)
            {
                LoadImage.instance.LoadLocalImage(playerImage, nameLetter, "%BOT%", "", "Smart Bot White");
                playerImageBg.themedColor = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._10);
                playerImageBg.OnThemedSetup();
                CheckAndResizeBotImage();
            }
            else
            {
                LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, broadcastGameInfo.FbId, playerName,
                    "", null, true, 0, null, broadcastGameInfo.ProfilePicId);
            }
        }

        // Clearing first matters because reused cards would otherwise run the handler once for
        // every earlier Init; AddFtueHideCall then adds the second listener.
        gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        gameObject.GetComponent<Button>().onClick.AddListener(OpenBroadcastScrollPanel);
        AddFtueHideCall();
    }

    private void ResetPlayerImageSize()
    {
        playerImage.transform.localScale = Constants.VECTOR3_ONE;

        RectTransform playerImageRect = playerImage.GetComponent<RectTransform>();
        playerImageRect.offsetMax = Constants.vector2_ZERO;
        playerImageRect.offsetMin = Constants.vector2_ZERO;
    }

    private void CheckAndResizeBotImage()
    {
        playerImage.transform.localScale = SCALE_WHITE_BOT;

        RectTransform playerImageRect = playerImage.GetComponent<RectTransform>();
        playerImageRect.offsetMax = WHITE_BOT_OFFSET_VALUE;
        playerImageRect.offsetMin = WHITE_BOT_OFFSET_VALUE;
    }

    public void OpenBroadcastScrollPanel()
    {
        // Regenerates the mini-game deep link if needed and updates the bot cooldown before any
        // expiry check.
        CheckDeepLinkForMiniGame_9();
        Game.CheckAndSetMiniBotGameCooldownTime();

        // Tracking runs before the expiry check, so clicks on expired games are also counted.
        FireClickTracking();

        // A challenge counts as expired once it has been created 3 or more times globally; the own
        // slot, share tile and bot are exempt.
        if (index != BroadcastCarouselPanel.SMART_BOT_BROADCAST_INDEX && broadcastGameInfo != null && index != 0 &&
            index != BroadcastCarouselPanel.instance.whatsAppShareIndex &&
            broadcastGameInfo.GlobalCreatedCount >= 3)
        {
            Track.TrackCounter("dialog", "", "", "bc_expire", "view");
            Util.ShowMessage("Too late, the game just expired.\nTry another one.");
            return;
        }

        // Passes the card's list index and rect so the scroll panel can find the matching game and
        // card.
        BroadcastController.instance.ShowBroadcastScrollPanel(index, GetComponent<RectTransform>());
        SoundController.data.playTap();
    }

    private void AddFtueHideCall()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(BroadcastController.instance.HideBroadcastFtue);
    }

    /// <summary>
    /// Tracks the click of broadcast play or create button based on index
    /// </summary>
    private void FireClickTracking()
    {
        // For play clicks platyState stays empty; e.g. a card at index 4 tracks "play", "4", "".
        string gameCount = string.Empty;
        string playContext = "create";
        string platyState = string.Empty;

        // Any index but 0 counts as play, with the card index as the count; slot 0 counts as
        // create, with the global created count or "0".
        if(index != 0)
        {
            playContext = "play";
            gameCount = index.ToString();
        }
        else
        {
            if (BroadcastDataManager.CreatedBroadcast != null)
            {
                gameCount = BroadcastDataManager.CreatedBroadcast.GlobalCreatedCount.ToString();
                platyState = "started";
            }
            else
            {
                gameCount = "0";
                platyState = "not_started";
            }
        }

        Track.TrackCounter("main", "footer", "game", "broadcast_start", playContext, gameCount, platyState);
    }


    private void CheckDeepLinkForMiniGame_9()
    {
        // Reads the stored mini-game link; a missing or empty value triggers creation of a new
        // short link.
        string link = PlayerPrefs.GetString("CONSTANT_MINI_9_DYNAMIC_LINK");
        if (string.IsNullOrEmpty(link))
        {
            FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(
                User.EncodeDataForDeepLink(DeepLinkScreenName.MINI_GAME_9), true, true,
                DeepLinkScreenName.MINI_GAME_9);
        }
        else if (link.Contains("old-link.example"))
        {
            FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(
                User.EncodeDataForDeepLink(DeepLinkScreenName.MINI_GAME_9), true, true,
                DeepLinkScreenName.MINI_GAME_9);
        }
    }

    private void OnDestroy()
    {
        BroadcastController.onftueShown -= ChangeTextColor;
    }
}
