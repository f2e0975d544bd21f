/*
 * Drives one card in the broadcast carousel and turns it into one of several layouts: a create
 * card, the player's own live or cooling-down broadcast, another player's broadcast, the smart-bot
 * card, or the share card. The layout depends on the card's index and on the player's broadcast
 * state. The carousel first sets an index through one of the initialize entry points, and then
 * SetupLayout resets every panel and picks the layout. Help is shown by animating the visible
 * panel to zero width and the help panel back to full width, and hiding help runs the same steps
 * in reverse. The active layout is tracked in cardType and track_p so that the background colours
 * and the analytics events match what is on screen.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using WELREREN;

public class BroadcastCard : MonoBehaviour {

    /// <summary>
    /// Slot 0 always belongs to the local player's own broadcast; every other index reads its data
    /// from the carousel's BroadcastGames list.
    /// </summary>
    private const int SELF_BROADCAST_INDEX = 0;


    [Header("Data")]
    [Space]
    public int currentIndex;
    /// <summary>
    /// Holds the broadcast this card shows. It is set only in SetupLayout, and may still hold the
    /// previous card's data when the index is 0 and no broadcast exists.
    /// </summary>
    private BroadcastGameInfo currentBroadcastData;

    [Header("Panels")]
    [Space]
    public RectTransform helpPanel;
    public RectTransform createPanel;
    public RectTransform oppViewPanel;
    public RectTransform cooldownInfoPanel;
    public Button createButton;
    public RectTransform userViewPanel;
    public GameObject helpSection;


    [Header("Create Game Card")]
    [Space]
    public Image profilePic;
    public WELRERENImage bgLeft;
    public WELRERENImage bgRight;
    public TMP_Text nameLetter;
    public TMP_Text cooldownInfo;
    public Button createGame;
    public Button helpClose;

    [Header("Opp View Broadcast Card")]
    [Space]
    public TMP_Text message;
    public TMP_Text playerName;
    public TMP_Text avgWordScore;
    public TMP_Text winRatioScore;
    public LetterTileDisplay wordPlayed;
    public Button join;
    public WELRERENGradient footer, patternWELRERENGradient;
    public WELRERENImage patternImage;

    [Header("User View Broadcast Card")]
    [Space]
    public TMP_Text userMessage;
    public LetterTileDisplay userWordPlayed;
    public TMP_Text joinedInfo;
    public RectTransform joinedUsers;
    public RectTransform shareSection;
    public TMP_Text expiryTime;
    public Button whatsApp;
    public Button faceBook;
    public Button others;
    
    public TMP_Text joinInfoExpire;
    public GameObject expiryUsersJoinSection;
    public GameObject nonCooldownPanel;
    public GameObject cooldownPanel;
    

    [Header("Joined Users View Card")]
    [Space]
    public GameObject[] joinedUsersObjArr;
    public Image[] joinedUserImageArr;
    public TMP_Text[] joinedUserTextArr;

    [Header("Joined Users Expired Card")]
    [Space]
    public Image[] joinedUserImageExpiredArr;
    public TMP_Text[] joinedUserTextExpiredArr;

    //0 ==> Create
    //1 ==> UserView
    //2 ==> OppView
    string track_g = string.Empty;
    /// <summary>
    /// The track_ fields cache analytics values. track_g and track_s are recomputed on every
    /// SendTracking call, while track_p is only changed by SetupCardColor.
    /// </summary>
    string track_s = string.Empty;
    string track_p = string.Empty;
    /// <summary>
    /// Stays -1 until SetupLayout runs. ShowHelp forces it to 0 so that the help view uses the
    /// create colours.
    /// </summary>
    private int cardType = -1;

    /// <summary>
    /// A shared container used by both the smart-bot card and the share card, each filled through
    /// its BroadcastAddonCard component.
    /// </summary>
    [SerializeField]
    GameObject addonCard;

    /// <summary>
    /// Set to true or false only inside tween callbacks, so during the 0.2 second help transition
    /// it still holds the old state.
    /// </summary>
    bool helpShown;

    /// <summary>
    /// This delegate is static, so every card shares it. AssignShareCalls sets it to null, which
    /// removes all subscribers after the first link arrives.
    /// </summary>
    public delegate void OnSuccefullDynamicLinkGeneration(MultiPlayerGame mpGame);

    public static OnSuccefullDynamicLinkGeneration onSuccefullDynamicLinkGeneration;

    // Start is called before the first frame update
    void Start()
    {
        // No help is visible when the card starts.
        helpShown = false;
    }

    
    /// <summary>
    /// HideHelp does nothing if help is already hidden. The unsubscribe matches the subscription
    /// made in the cooldown branch of SetupUserBroadcastedGames, so a disabled card does not leave
    /// the handler attached.
    /// </summary>
    private void OnDisable()
    {
        HideHelp();
        BroadcastController.onLoadingComplete -= BroadcastController.instance.ResetBroadcastDataAndStartNewBroadcast;

    }

    /// <summary>
    /// All four initialize entry points behave the same way: close any open help, store the index,
    /// and rebuild the layout as visible, which also sends a "view" event.
    /// </summary>
    public void PostPreInitialize(int index)
    {
        if (this.helpShown == true)
        {
            HideHelp();
        }
        currentIndex = index;
        SetupLayout(true);
    }
    public void PreInitialize(int index)
    {
        if (this.helpShown == true)
        {
            HideHelp();
        }
        currentIndex = index;
        SetupLayout(true);
    }

    public void Initialize(int index)
    {
        if (this.helpShown == true)
        {
            HideHelp();
        }
        currentIndex = index;
        SetupLayout(true);
    }

    public void PostInitialize(int index)
    {
        if (this.helpShown == true)
        {
            HideHelp();
        }
        currentIndex = index;
        SetupLayout(true);
    }

    /// <summary>
    /// First resets every panel to hidden and full scale so that no state from the card's previous
    /// index survives. It then picks exactly one layout and sets cardType to match, because
    /// SetupCardColor and SendTracking both depend on cardType, currentIndex and
    /// currentBroadcastData.
    /// </summary>
    public void SetupLayout(bool cardInView = false)
    {
        createPanel.gameObject.SetActive(false);
        oppViewPanel.gameObject.SetActive(false);
        userViewPanel.gameObject.SetActive(false);
        helpPanel.gameObject.SetActive(false);
        cooldownInfoPanel.gameObject.SetActive(false);
        helpSection.SetActive(false);
        helpClose.gameObject.SetActive(true);
        createPanel.localScale = Vector3.one;
        helpPanel.localScale = Vector3.one;
        profilePic.gameObject.SetActive(false);
        profilePic.transform.localScale = Vector3.one;
        this.addonCard.SetActive(false);

        // In the own slot, the order of checks matters. An existing self-created game with no
        // recorded broadcast gives a create card with a continue action. A recorded broadcast that
        // is not expired, or that cannot yet be replaced, gives the owner view. Anything else
        // gives a plain create card.
        if (currentIndex == SELF_BROADCAST_INDEX)
        {
            MultiPlayerGame selfCreatedBroadcastGame = UIController.instance.GetSelfCreatedBroadcastGame();
            if (selfCreatedBroadcastGame != null && BroadcastDataManager.CreatedBroadcast == null)
            {
                //Create BroadcastGame
                SetupCreateGame(selfCreatedBroadcastGame);
                cardType = 0;
            }
            else if (BroadcastDataManager.CreatedBroadcast != null &&
                (!BroadcastDataManager.CheckIfBroadcastExpired() || !BroadcastDataManager.CanCreateNewBroadcast()))
            {
                //Userview Broadcast Card
                currentBroadcastData = BroadcastDataManager.CreatedBroadcast;
                SetupUserBroadcastedGames();
                cardType = 1;
            }
            else
            {
                //Create Broadcast Card
                SetupCreateGame();
                cardType = 0;
            }

            // The own slot always shows the local player's picture, whichever of the three layouts
            // was chosen.
            LoadImage.instance.LoadLocalImage(profilePic, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "", null, 
                true);
        }
        else
        {
            // For example, index 4 reads BroadcastGames[4]. The share and smart-bot checks below
            // compare the index against positions the carousel reserves.
            currentBroadcastData =
                BroadcastCarouselPanel.instance.BroadcastGames[currentIndex];
            Debug.Log("Index" + currentIndex);
            if (currentIndex == BroadcastCarouselPanel.instance.whatsAppShareIndex)
            {
                SetupWhatsAppShare();
            }
            else if (currentIndex == BroadcastCarouselPanel.SMART_BOT_BROADCAST_INDEX)
            {
                SetupSmartBotGame();
            }
            else
            {
                SetupBroadcastGames();
            }
            cardType = 2;
        }

        // Colours are applied after cardType is set, and the "view" event is sent last, so it
        // carries the colour name chosen for this layout.
        SetupCardColor();
        if (cardInView)
        {
            SendTracking("view");
        }
    }

    /// <summary>
    /// ShowHelp does nothing visible if help is already open, but it still recolours the card. The
    /// panel being replaced is shrunk to zero width and left active. That is how HideHelp later
    /// knows which panel to bring back.
    /// </summary>
    public void ShowHelp()
    {
        // Forcing the create type makes SetupCardColor below apply the create background while
        // help is open.
        cardType = 0;

        if (!helpPanel.gameObject.activeSelf)
        {
            helpSection.SetActive(true);
            SendTracking("info");
            SoundController.data.playTap();

            // The profile frame two levels up collapses to zero width and reopens at 0.82 over 0.1
            // seconds each, which gives a flip effect in step with the panel swap.
            profilePic.transform.parent.transform.parent.DOScaleX(0f, 0.1f).OnComplete(() =>
            {
                profilePic.transform.parent.transform.parent.DOScaleX(0.82f, 0.1f);
            });

            // The help panel starts at zero width so that it can grow to full width once the old
            // panel has collapsed.
            helpPanel.transform.localScale = new Vector3(0f, 1f, 1f);

            bgLeft.transform.parent.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
            {
                bgLeft.transform.parent.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine);
            }).SetEase(Ease.InSine);


            // Only the first active panel in the order create, owner view, add-on card is swapped
            // out. If none is active, the frame still flips but the help panel never appears.
            if (createPanel.gameObject.activeSelf)
            {
                createPanel.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
                {
                    helpPanel.gameObject.SetActive(true);
                    helpPanel.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        // The flag is set only when the grow animation finishes, so an initialize
                        // call made during the transition will not hide help.
                        helpShown = true;
                    });

                }).SetEase(Ease.InSine);
            }

            else if (userViewPanel.gameObject.activeSelf)
            {
                userViewPanel.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
                {
                    helpPanel.gameObject.SetActive(true);
                    helpPanel.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        helpShown = true;
                    });

                }).SetEase(Ease.InSine);
            }
            else if (this.addonCard.activeSelf)
            {
                this.addonCard.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
                {
                    helpPanel.gameObject.SetActive(true);
                    helpPanel.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        helpShown = true;
                    });

                }).SetEase(Ease.InSine);
            }
        }

        SetupCardColor();
    }

    /// <summary>
    /// Reverses ShowHelp. The panel that ShowHelp shrank but left active is grown back, the help
    /// panel is deactivated, and cardType and colours are restored for that panel.
    /// </summary>
    public void HideHelp()
    {
        if (helpPanel.gameObject.activeSelf == true)
        {
            SoundController.data.playTap();

            // Setting the create panel to zero width makes its tween in the create branch grow
            // from nothing. In the other branches the create panel is inactive.
            createPanel.transform.localScale = new Vector3(0f, 1f, 1f);

            profilePic.transform.parent.transform.parent.DOScaleX(0f, 0.1f).OnComplete(() =>
            {
                profilePic.transform.parent.transform.parent.DOScaleX(0.82f, 0.1f);
            });

            bgLeft.transform.parent.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
            {
                bgLeft.transform.parent.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine);
            }).SetEase(Ease.InSine);

            // The panel checks run in the same order as in ShowHelp, so the panel collapsed there
            // is the one restored here.
            if (createPanel.gameObject.activeSelf)
            {
                helpPanel.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
                {
                    createPanel.gameObject.SetActive(true);
                    helpPanel.gameObject.SetActive(false);
                    createPanel.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        helpShown = false;
                    });

                }).SetEase(Ease.InSine);

                // Colours change at once, while the panel swap finishes about 0.2 seconds later.
                cardType = 0;
                SetupCardColor();
            }
            else if (userViewPanel.gameObject.activeSelf)
            {
                helpPanel.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
                {
                    userViewPanel.gameObject.SetActive(true);
                    helpPanel.gameObject.SetActive(false);
                    userViewPanel.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        helpShown = false;
                    });

                }).SetEase(Ease.InSine);

                cardType = 1;
                SetupCardColor();
            }
            else if (this.addonCard.activeSelf)
            {
                helpPanel.transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f).OnComplete(() =>
                {
                    this.addonCard.gameObject.SetActive(true);
                    helpPanel.gameObject.SetActive(false);
                    this.addonCard.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        helpShown = false;
                    });

                }).SetEase(Ease.InSine);

                cardType = 1;
                SetupCardColor();
            }
        }
    }

    /// <summary>
    /// Collapses the profile frame at once, then reopens it to 0.7 width over 0.15 seconds after a
    /// 0.75 second delay.
    /// </summary>
    void FlipImage()
    {
        profilePic.transform.parent.transform.parent.DOScaleX(0f, 0f);
        profilePic.transform.parent.transform.parent.DOScaleX(0.7f, 0.15f).SetDelay(0.75f);
    }
    /// <summary>
    /// Sets up the create card. Its button either resumes the passed game or starts a new
    /// broadcast, and in both cases then hides the broadcast panel. Click listeners run in the
    /// order they were added.
    /// </summary>
    public void SetupCreateGame(MultiPlayerGame selfCreatedBroadcastGame = null)
    {
        createPanel.gameObject.SetActive(true);
        // Clearing first stops the listeners from stacking up when SetupLayout runs again for this
        // card.
        createGame.onClick.RemoveAllListeners();
        // Once server time passes the cooldown time, the passed game is dropped. For example, a
        // cooldown ending at 1000 with server time 1001 starts a fresh broadcast instead of
        // resuming.
        if (Game.ServerTime > BroadcastDataManager.BroadcastGameCoolDownTime)
        {
            selfCreatedBroadcastGame = null;
        }
        if (selfCreatedBroadcastGame != null)
        {
            createGame.onClick.AddListener(() => UIController.instance.ContinueGame(selfCreatedBroadcastGame));
        }
        else
        {
            createGame.onClick.AddListener(() => BroadcastController.instance.StartBroadcastGame(true));
            createGame.onClick.AddListener(() => SendTracking("start"));
        }

        // Added after the start or continue action, so the panel hides after that action has been
        // called.
        createGame.onClick.AddListener(() => BroadcastPanel.instance.Hide());
    }

    /// <summary>
    /// Fills the smart-bot slot. It loads the bot picture under a fixed id, shows the picture with
    /// no name initial, and passes this slot's broadcast to the add-on card.
    /// </summary>
    public void SetupSmartBotGame()
    {
        LoadImage.instance.LoadLocalImage(profilePic, nameLetter, "%BOT%", "", "Smart Bot", "", null, true);
        // The letter text is cleared after the image call so that no initial stays on top of the
        // bot picture.
        nameLetter.text = string.Empty;

        this.profilePic.gameObject.SetActive(true);

        this.addonCard.SetActive(true);
        this.addonCard.GetComponent<BroadcastAddonCard>().Init(this.currentBroadcastData);
    }

    /// <summary>
    /// Fills the share slot with the share icon shown at 0.54 scale on a themed frame. The add-on
    /// card is given null because this slot has no broadcast of its own.
    /// </summary>
    public void SetupWhatsAppShare()
    {
        profilePic.sprite = WarsAssetLoader.mainAtlas.GetSprite("Share");
        profilePic.transform.localScale = new Vector3(0.54f, 0.54f, 0.54f);
        profilePic.transform.parent.GetComponent<WELRERENImage>().themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);
        profilePic.transform.parent.GetComponent<WELRERENImage>().OnThemedSetup();
        nameLetter.text = string.Empty;
        this.profilePic.gameObject.SetActive(true);

        this.addonCard.SetActive(true);
        this.addonCard.GetComponent<BroadcastAddonCard>().Init(null);
    }

    /// <summary>
    /// Sets up the view of another player's broadcast: the shared pattern background, the quoted
    /// message, the first name, the statistics, the word tiles and a join button. Sections that
    /// belong only to the owner view are hidden.
    /// </summary>
    public void SetupBroadcastGames()
    {
        patternImage.sprite = LoadPatternSprite();
        patternImage.preserveAspect = true;
        oppViewPanel.gameObject.SetActive(true);
        // The message is wrapped as a quotation with spaces inside the quote marks.
        message.text = "\" " + currentBroadcastData.UserInfoText + " \"";

        expiryTime.gameObject.SetActive(false);

        playerName.text = Util.getFirstName(currentBroadcastData.Name);

        avgWordScore.gameObject.SetActive(true);
        joinedUsers.gameObject.SetActive(false);
        avgWordScore.text = "Avg word score: " + currentBroadcastData.AverageWordScore.ToString();

        LoadImage.instance.LoadLocalImage(profilePic, nameLetter, currentBroadcastData.PlayerId,
            currentBroadcastData.FbId, currentBroadcastData.Name, "", null, true, 0, null, currentBroadcastData.ProfilePicId);


        // A win rate of zero or less hides the line entirely, rather than showing "Win rate: 0%".
        if (currentBroadcastData.WinRatio > 0)
        {
            winRatioScore.gameObject.SetActive(true);
            winRatioScore.text = "Win rate: " + currentBroadcastData.WinRatio.ToString() + "%";
        }
        else
        {
            winRatioScore.gameObject.SetActive(false);
        }

        shareSection.gameObject.SetActive(false);
        join.gameObject.SetActive(true);
        PopulateWordInfo(wordPlayed);
        joinedInfo.gameObject.SetActive(false);

        // The join listener is replaced, not added to, because the same card is set up again for
        // other indexes.
        join.onClick.RemoveAllListeners();
        join.onClick.AddListener(() => JoinGameClicked());
    }


    /// <summary>
    /// Builds the owner's view of their own broadcast. With three joiners or after expiry it shows
    /// the cooldown panel with a create button. Otherwise it shows joiners, the word, the message,
    /// the time left and share buttons.
    /// </summary>
    public void SetupUserBroadcastedGames()
    {

        // This card is registered on the static delegate before the link check, so the delegate
        // can pass the game back here when it is called with one.
        BroadcastCard.onSuccefullDynamicLinkGeneration += AssignShareCalls;
        // The joiner set feeds both the count below and the profile images, which are loaded in
        // every branch.
        HashSet<string> playerRefIdSet = BroadcastController.instance.GetJoindPlayersRefid();
        userViewPanel.gameObject.SetActive(true);
        joinedUsers.gameObject.SetActive(false);
        joinedInfo.gameObject.SetActive(false);
        join.gameObject.SetActive(false);
        winRatioScore.gameObject.SetActive(false);
        avgWordScore.gameObject.SetActive(false);

        for (int i = 0; i < joinedUsersObjArr.Length; i++)
        {
            joinedUsersObjArr[i].SetActive(false);
        }
        // The count is capped at three. For example, five joiners show as "(3/3)" and switch the
        // card to the cooldown layout.
        int joinedUsersNo = playerRefIdSet.Count;
        if (joinedUsersNo >= 3)
        {
            joinedUsersNo = 3;
        }
        long currentTime = Game.ServerTime;
        LoadImagesForJoinedProfilePlayers(playerRefIdSet);
        // Either a full game or a passed expiry time moves the card to the cooldown layout, even
        // when fewer than three players joined.
        if (joinedUsersNo >= 3 || currentTime > BroadcastDataManager.BroadcastGameExpireTime)
        {
            nonCooldownPanel.SetActive(false);
            cooldownPanel.SetActive(true);

            cooldownInfoPanel.gameObject.SetActive(true);
            helpClose.gameObject.SetActive(true);
            cooldownInfo.text = BroadcastController.instance.GetCooldownCounetrTimeString();
            // An expired game replaces the joiner row with the expiry notice. A full game that has
            // not expired still lists its three joiners.
            if (currentTime > BroadcastDataManager.BroadcastGameExpireTime)
            {
                joinInfoExpire.text = "\n\n" + "<size=65>GAME EXPIRED!</size>";
                this.expiryUsersJoinSection.gameObject.SetActive(false);
            }
            else
            {
                joinInfoExpire.text = "Players who joined (" + joinedUsersNo.ToString() + "/3)";
                this.expiryUsersJoinSection.gameObject.SetActive(true);
            }
          
            createButton.onClick.RemoveAllListeners();
            createButton.onClick.AddListener(() => CreateButtonClicked());
            // Removing before adding keeps exactly one subscription when this layout is rebuilt.
            // OnDisable removes it again.
            BroadcastController.onLoadingComplete -= BroadcastController.instance.ResetBroadcastDataAndStartNewBroadcast;
            BroadcastController.onLoadingComplete += BroadcastController.instance.ResetBroadcastDataAndStartNewBroadcast;
        }
        else
        {
            nonCooldownPanel.SetActive(true);
            cooldownPanel.SetActive(false);
            // With no joiners, both the counter text and the avatar row stay hidden.
            if (joinedUsersNo > 0)
            {
                joinedInfo.text = "Players who joined (" + joinedUsersNo.ToString() + "/3)";
                joinedUsers.gameObject.SetActive(true);
                joinedInfo.gameObject.SetActive(true);
            }
            else
            {
                joinedUsers.gameObject.SetActive(false);
                joinedInfo.gameObject.SetActive(false);
            }
            shareSection.gameObject.SetActive(true);
            PopulateWordInfo(userWordPlayed);

            userMessage.text = "\" " + currentBroadcastData.UserInfoText + " \"";
            expiryTime.text = "Challenge expires in: " + BroadcastController.instance.GetExpiryTimeString();
            expiryTime.gameObject.SetActive(true);

            MultiPlayerGame mpGame = UIController.instance.GetSelfCreatedBroadcastGame();

            //on succefull generate dynamic link
            whatsApp.onClick.RemoveAllListeners();
            // All three share buttons are cleared first. If no link is available yet, they do
            // nothing until AssignShareCalls runs.
            faceBook.onClick.RemoveAllListeners();
            others.onClick.RemoveAllListeners();
            if (mpGame != null)
            {
                Logger.Log(6, "Broadcast mp game is not null");
                // An empty link is requested again and the buttons are left unwired. An existing
                // link wires them at once.
                if (string.IsNullOrEmpty(mpGame.DynamicLink))
                {
                    Logger.Log(6, "Dynamic Link is empty. Wil be creating it again..");
                    mpGame.createNewDynamicLink();
                }
                else
                {
                    AssignShareCalls(mpGame);
                }
            }
            else
            {
                Logger.Log(6, "Mp game is empty..");
            }
        }
    }

    /// <summary>
    /// Wires the three share buttons to the given game, each with its own tracking tag. Clearing
    /// the static delegate first means a single link result is handled only once.
    /// </summary>
    private void AssignShareCalls(MultiPlayerGame mpGame)
    {
        // This drops every subscriber, including those added by other cards.
        onSuccefullDynamicLinkGeneration = null;

        // Clearing again keeps exactly one listener pair per button, even if this method runs more
        // than once.
        whatsApp.onClick.RemoveAllListeners();
        faceBook.onClick.RemoveAllListeners();
        others.onClick.RemoveAllListeners();

        whatsApp.onClick.AddListener(() => BroadcastController.instance.ShareOnMessenger(mpGame));
        whatsApp.onClick.AddListener(() => SendTracking("whatsapp"));
        faceBook.onClick.AddListener(() => BroadcastController.instance.ShareOnFacebook(mpGame));
        faceBook.onClick.AddListener(() => SendTracking("fb"));
        others.onClick.AddListener(() => BroadcastController.instance.ShareOnOthers(mpGame));
        others.onClick.AddListener(() => SendTracking("other"));
    }

    /// <summary>
    /// Fills up to three avatar slots. Each joiner is drawn into both the live row and the expired
    /// row, so either panel can be shown without loading again.
    /// </summary>
    private void LoadImagesForJoinedProfilePlayers(HashSet<string> joinedRidSet)
    {
        int n = 0;
        // HashSet order is not defined, so when more than three players joined, which three appear
        // is not fixed. Entries past the third are skipped.
        foreach (var refId in joinedRidSet)
        {
            if (n < 3)
            {
                joinedUsersObjArr[n].SetActive(true);
                ProfileData lProfileData = ProfileManager.GetProfileData(refId);
                string joinedName;
                string joinedFbId;
                // Without a stored profile, the name and Facebook id come from a colon-separated
                // string built from the game data. For example, "Ann:123" gives the name "Ann" and
                // the id "123".
                if (lProfileData == null)
                {
                    string[] data = UIController.instance.GetProfileDataFromMpGame(refId).Split(':');
                    joinedName = data[0];
                    joinedFbId = data[1];
                }
                else
                {
                    joinedName = lProfileData.Name;
                    joinedFbId = lProfileData.FbId;
                }

                // The same slot index n keeps the image and letter arrays for the two rows lined
                // up.
                LoadImage.instance.LoadLocalImage(joinedUserImageArr[n], joinedUserTextArr[n],
                    refId, joinedFbId, joinedName, "",
                    null, true);
                LoadImage.instance.LoadLocalImage(joinedUserImageExpiredArr[n], joinedUserTextExpiredArr[n],
                    refId, joinedFbId, joinedName, "",
                    null, true);
                n++;
            }
        }

    }

    /// <summary>
    /// Clears any old tiles, then shows the broadcast word and its score in the given tile display.
    /// The opponent view and the owner view each pass their own display.
    /// </summary>
    void PopulateWordInfo(LetterTileDisplay wordPlayed)
    {
        wordPlayed.CheckAndDestroyTiles();
        string msg = currentBroadcastData.WordPlayed;
        int wordCode = -1;
        // A numeric WordPlayed is a word-list index. For example, "152" is shown as the word at
        // index 152. Any non-numeric text is shown as it is.
        bool parseResult = int.TryParse(msg, out wordCode);
        if (parseResult)
        {
            msg = WordListManager.GetWordForIndex(wordCode);
        }
        string score = currentBroadcastData.WordScore.ToString();
        wordPlayed.Init(msg, score, true);
    }

    /// <summary>
    /// Joins the shown broadcast. With no internet it only shows a notice. A broadcast created
    /// three or more times elsewhere is refused with an expiry message. The own slot is never
    /// refused.
    /// </summary>
    void JoinGameClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // For example, a GlobalCreatedCount of 2 is allowed and 3 is refused.
            if (currentIndex == SELF_BROADCAST_INDEX || currentBroadcastData.GlobalCreatedCount < 3)
            {
                // The panel is hidden, with a "close" event, before joining, so a game screen or
                // loading icon shows over an empty background.
                HideBroadcastScrollView();
                MultiPlayerGame newGame = BroadcastDataManager.JoinBroadcastGame(currentBroadcastData, true);
                // A null result means the join is not yet confirmed. The card raises the waiting
                // flag and shows the loading icon, and the carousel checks for a reply after 5
                // seconds.
                if (newGame == null)
                {
                    BroadcastDataManager.waitingForBroadcastJoinSuccess = true;
                    UIController.instance.loadingIconScreen.SetActive(true);

                    if (BroadcastCarouselPanel.instance != null)
                    {
                        BroadcastCarouselPanel.instance.InvokeCheckForBroadcastJoinResponse(5f);
                    }
                }
                else
                {
                    // A confirmed game becomes the current game, and the start screen opens along
                    // with the weekly and daily quest updates.
                    GameController.currentGame = newGame;
                    UIController.instance.ShowGameStartScreen(newGame);
                    Game.UpdateWeeklyQuestTaskProgress(21);
                    Game.QuestUpdateInProgress = false;

                    DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsJoinMiniGame, 1);
                }
                // Runs on both paths so that the carousel list is rebuilt after any join attempt.
                BroadcastDataManager.GenerateBroadcastGamesList(true);
                SendTracking("join");
                SoundController.data.playTap();
            }
            else
            {
                Track.TrackCounter("dialog", "", "", "bc_expire", "view");
                Util.ShowMessage("Too late, the game just expired.\nTry another one.");
            }
        }
    }

    /// <summary>
    /// Applies the create background for type 0 and the standard background for every other type.
    /// Type 2 also gets a footer and pattern gradient chosen by the index, and records that colour
    /// name in track_p.
    /// </summary>
    public void SetupCardColor()
    {
        if (cardType == 0) //Create
        {
            bgLeft.themedColor = new WELRERENColorInPalette(
                WELRERENColorType.Supporting,
                WELRERENIndexInPalette._8);
            bgRight.themedColor = new WELRERENColorInPalette(
                WELRERENColorType.Supporting,
                WELRERENIndexInPalette._8);
            bgLeft.OnThemedSetup();
            bgRight.OnThemedSetup();
        }
        else
        {
            bgLeft.themedColor = new WELRERENColorInPalette(
                WELRERENColorType.IconsEtc,
                WELRERENIndexInPalette._1);
            bgRight.themedColor = new WELRERENColorInPalette(
                WELRERENColorType.IconsEtc,
                WELRERENIndexInPalette._1);
            bgLeft.OnThemedSetup();
            bgRight.OnThemedSetup();

            if (cardType == 2)
            {
                // Colours repeat every three cards: index 3 gives blue, 4 gives green and 5 gives
                // red. For types 0 and 1, track_p keeps whatever value it had before.
                if (currentIndex % 3 == 0) //Blue
                {
                    footer.m_Color1_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._1);
                    footer.m_Color2_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._2);
                    patternWELRERENGradient.m_Color1_In_Palette =
                    new WELRERENColorInPalette(
                        WELRERENColorType.Gradients2,
                        WELRERENIndexInPalette._1);
                    patternWELRERENGradient.m_Color2_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._2);
                    footer.OnThemedSetup();
                    patternWELRERENGradient.OnThemedSetup();
                    track_p = "blue";
                }
                else if (currentIndex % 3 == 1) //Green
                {
                    footer.m_Color1_In_Palette =
                        new WELRERENColorInPalette
                        (WELRERENColorType.Gradients2,
                        WELRERENIndexInPalette._3);
                    footer.m_Color2_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._4);
                    patternWELRERENGradient.m_Color1_In_Palette =
                    new WELRERENColorInPalette(
                        WELRERENColorType.Gradients2,
                        WELRERENIndexInPalette._3);
                    patternWELRERENGradient.m_Color2_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._4);
                    footer.OnThemedSetup();
                    patternWELRERENGradient.OnThemedSetup();
                    track_p = "green";
                }
                else if (currentIndex % 3 == 2)
                {
                    footer.m_Color1_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._5);
                    footer.m_Color2_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._6);
                    patternWELRERENGradient.m_Color1_In_Palette =
                    new WELRERENColorInPalette(
                        WELRERENColorType.Gradients2,
                        WELRERENIndexInPalette._5);
                    patternWELRERENGradient.m_Color2_In_Palette =
                        new WELRERENColorInPalette(
                            WELRERENColorType.Gradients2,
                            WELRERENIndexInPalette._6);
                    footer.OnThemedSetup();
                    patternWELRERENGradient.OnThemedSetup();
                    track_p = "red";
                }
            }
        }

        // The smart-bot slot always reports "smart_bot", overriding any colour name set above.
        if (currentIndex == BroadcastCarouselPanel.SMART_BOT_BROADCAST_INDEX)
        {
            track_p = "smart_bot";
        }
    }

    /// <summary>
    /// Hides the broadcast panel and records a "close" event. It is used by a direct join and as
    /// the callback passed to the watch-video request.
    /// </summary>
    void HideBroadcastScrollView()
    {
        BroadcastPanel.instance.Hide();
        SendTracking("close");
    }

    /// <summary>
    /// Sends one dialog event. track_g holds a created count and track_s a state or word score,
    /// both chosen by the slot type. track_o falls back to "select_broadcast" when empty.
    /// </summary>
    void SendTracking(string track_f = "", string track_o = "")
    {
        // Without broadcast data, other slots send "0" and an empty score.
        track_g = "0";
        track_s = string.Empty;
        // Own slot: for example, a created broadcast with count 4 sends "4" and "started". No
        // broadcast sends "0" and "not_started".
        if (currentIndex == SELF_BROADCAST_INDEX)
        {
            if (BroadcastDataManager.CreatedBroadcast != null)
            {
                track_g = BroadcastDataManager.CreatedBroadcast.GlobalCreatedCount.ToString();
                track_s = "started";
            }
            else
            {
                track_s = "not_started";
            }
        }
        else if (currentIndex == BroadcastCarouselPanel.SMART_BOT_BROADCAST_INDEX && currentBroadcastData != null)
        {
            // The smart-bot slot reports the player's own created count, or an empty string,
            // instead of the bot's.
            track_g = BroadcastDataManager.CreatedBroadcast != null ? BroadcastDataManager.CreatedBroadcast.GlobalCreatedCount.ToString() : "";
            track_s = currentBroadcastData.WordScore.ToString();
        }
        else
        {
            if(currentBroadcastData != null)
            {
                // Other players' slots report the count plus one. For example, a count of 1 and a
                // word score of 24 send "2" and "24".
                track_g = (currentBroadcastData.GlobalCreatedCount + 1).ToString();
                track_s = currentBroadcastData.WordScore.ToString();
            }

        }
        if (string.IsNullOrEmpty(track_o))
        {
            track_o = "select_broadcast";
        }
        Track.TrackCounter("dialog", track_p, "", track_o, track_f, track_g, track_s);
    }

    /// <summary>
    /// Handles the create button on the cooldown card. The tap sound plays even when offline.
    /// Otherwise three tracking events fire, and a video is requested with HideBroadcastScrollView
    /// as its callback.
    /// </summary>
    void CreateButtonClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Track.TrackCounter("main", "footer", "game", "select_broadcast", "w2e");
        SendTracking("w2e", "broadcast_start");
        Track.TrackCounter("dialog", "", "", "w2e", "click", "broadcast");
        BroadcastController.instance.WatchVideo(HideBroadcastScrollView, "broadcast");
    }

    /// <summary>
    /// This sprite cache is shared by every card, so the pattern asset is loaded once and reused.
    /// </summary>
    static Sprite patternSprite;
    /// <summary>
    /// Reads go through LoadPatternSprite when the cache is empty, so callers always trigger the
    /// load if one is needed.
    /// </summary>
    public static Sprite PatternSprite
    {
        get
        {
            if (patternSprite == null)
            {
                return LoadPatternSprite();
            }
            else
            {
                return patternSprite;
            }
        }
    }

    /// <summary>
    /// Loads "Broadcast card bg" from "popupassetbundle" only on the first call, or after OnDestroy
    /// has cleared the cache.
    /// </summary>
    static Sprite LoadPatternSprite()
    {
        if (patternSprite == null)
        {
            patternSprite = WarsAssetLoader.LoadAsset(patternSprite,
            AssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
            "Broadcast card bg",
            "popupassetbundle") as Sprite;
        }
        return patternSprite;
    }
    /// <summary>
    /// Clears this card's pattern and the shared cache. The next card set up after a destroy loads
    /// the sprite again, while other live cards keep the sprite already assigned to their images.
    /// </summary>
    private void OnDestroy()
    {
        if (patternImage.sprite != null)
        {
            patternImage.sprite = null;
        }

        if (patternSprite != null)
        {
            patternSprite = null;
        }
    }
}
