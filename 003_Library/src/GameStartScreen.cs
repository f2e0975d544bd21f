/*
 * Runs the versus intro shown before a multiplayer board opens. Show loads both players' profiles
 * for the given game, fills names, pictures, badges, head-to-head totals and the last played word,
 * then slides the two profile pictures in. When the current screen id is 9 the intro stops with
 * the accept and decline controls showing. Otherwise it moves straight into a canvas animation
 * that flies the pictures toward the board's top HUD slots and then resets the screen. Accept and
 * Decline update the current game's status and tracking, and Decline also ends the game and syncs
 * it. The static in-progress flag is raised by Show and lowered by the reset.
 */
using System.Collections;					
using System.Collections.Generic;			
using UnityEngine;							
using UnityEngine.UI;						
using TMPro;								
using System;								
using DG.Tweening;

public class GameStartScreen : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke most recently.
    /// </summary>
    public static GameStartScreen instance;

    [Space]
    [Header("SCREEN REFERENCES")]
    public TMP_Text title; //for game first time indicate
    public GameObject content;
    public GameObject body;
    public GameObject footer;
    public GameObject matchOfTheDayTag;
    public GameObject vsBadge;
    public Button acceptButton;
    public GameObject rematchTag;
    public TMP_Text rematchCountText;
    public Button declineButton;
    /// <summary>
    /// Show sets both palette colours of this gradient on every call: indices 5 and 6 by default, 1
    /// and 2 for a match of the day.
    /// </summary>
    public WELREREN.WELRERENGradient header;

    [Space]
    [Header("USER REFERENCES")]
    public TMP_Text userNameText;
    public TMP_Text userNameLetter;
    public Transform userProfileTransform;
    public Image userImage;
    public Image userResponseTimeBadge;
    public RectTransform userImageBlock;
    public RectTransform userBigImageBlock;
    
    [Space]
    [Header("OPPONENT REFERENCES")]
    public TMP_Text opponentNameText;
    public TMP_Text opponentNameLetter;
    public Transform opponentProfileTransform;
    public Image opponentImage;
    public Image opponentResponseTimeBadge;
    public RectTransform opponentImageBlock;
    public RectTransform opponentBigImageBlock;

    /// <summary>
    /// Only reached through null-conditional calls, so the screen still works when this is not
    /// assigned.
    /// </summary>
    [SerializeField] 
    QuestPanelProfileImage oppProfilePic;

    [Space]
    [Header("USER STATS")]
    public GameObject sectionA;
    public GameObject wordPlayedContainer;
    public GameObject wordPLayedScoreImage;
    public TMP_Text wordPlayedText;
    public TMP_Text userAvgWordScore;
    public TMP_Text userAvgGameScore;
    public TMP_Text userTotalScore;

    [Space]
    [Header("OPPONENT STATS")]
    public TMP_Text opponentAvgWordScore;
    public TMP_Text opponentAvgGameScore;
    public TMP_Text opponentTotalScore;

    [Space]
    [Header("DATA")]
    public static bool gameStartAnimInProgress = false;
    /// <summary>
    /// The setter runs any queued popup whatever value is assigned, then clears the slot so that
    /// callback runs at most once. In the code shown it is only called with false, from
    /// ResetGameStartAnimation.
    /// </summary>
    public static bool GameStartAnimInProgress { 
        set {
            gameStartAnimInProgress = value;
            
            if (GameStartScreen.showPopupAfterGameStart != null)
            {
                GameStartScreen.showPopupAfterGameStart();
                GameStartScreen.showPopupAfterGameStart = null;
            }
        }
        get {
            return gameStartAnimInProgress;
        }
    
    }
    /// <summary>
    /// Set by CheckAndShowGameStartAnimation. When true, the intro ends with the body and footer
    /// showing and waits for Accept or Decline; when false, it continues into the canvas animation.
    /// </summary>
    public static bool challenger;

    private string wordPlayed;
    private string wordPlayedScore;
    private Vector3 userProfileInitialPosition;
    private Vector3 opponentProfileInitialPosition;
    private ProfileData opponentProfileData;
    private ProfileData userProfileData;
    /// <summary>
    /// A single pending callback, run by the GameStartAnimInProgress setter.
    /// </summary>
    public static ShowPopupAfterGameStart showPopupAfterGameStart;
    public delegate void ShowPopupAfterGameStart();
    MultiPlayerGame mpGame;
    /// <summary>
    /// "motd" for a match of the day, otherwise empty. It is passed as a tag to each dialog
    /// tracking call.
    /// </summary>
    string track_g = "";
   
    public void Awake()
    {
        instance = this;
    } 

    /// <summary>
    /// Disabling this object destroys it, so Hide and ResetGameStartAnimation both end this
    /// instance's life. A later Show needs a fresh instance, and instance will point at whichever
    /// one last ran Awake. The flag is cleared through the field, so a board left during the intro
    /// lets later boards open and runs no popup queued for it.
    /// </summary>
    void OnDisable() 
    {
        gameStartAnimInProgress = false;
        Destroy(gameObject);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the flag and activates the object before reading any data, so the object is live when
    /// FillScreenData starts its coroutine.
    /// </summary>
    public void Show(MultiPlayerGame opponentPD)
    {
        mpGame = opponentPD;
        gameStartAnimInProgress = true;
        this.gameObject.SetActive(true);
        
        // The pair's Key is the last played word and its Value is that word's score text. A blank
        // word later hides section A.
        var lastTurn = opponentPD.GetWordScoreForLastPlayedTurn(opponentPD.GetLastPlayedPlayerMeta());
        this.wordPlayed = lastTurn.Key;
        this.wordPlayedScore = lastTurn.Value;
        
        
        
        this.userProfileData = ProfileManager.GetProfileData(UserWrapper.SyncId);
        var opponentRefId = opponentPD.GetOpponentRefId();
        this.opponentProfileData = ProfileManager.GetProfileData(opponentRefId);

        // Guarantees an object whose fields the fallbacks below can write to.
        if (this.opponentProfileData == null) this.opponentProfileData = new ProfileData();

        // For the refids "cna" and "fna", or when the profile has no name, identity comes from the
        // game's own opponent info. The Dictionary indexer throws if "nm" or "fid" is missing.
        if (opponentRefId == "cna" || opponentRefId == "fna" || String.IsNullOrEmpty(this.opponentProfileData.Name))
        {
            Dictionary<string, string> oppInfo = opponentPD.GetOpponentInfo();
            this.opponentProfileData.Name = oppInfo["nm"];
            this.opponentProfileData.FbId = oppInfo["fid"];
            this.opponentProfileData.RefId = opponentRefId;
        }
        oppProfilePic?.ChangeToDefaultProfile();
        // Runs after the fallback above, so in a solo-play game the bot's refid, name and picture
        // override whatever was set before.
        if (mpGame.isSoloPlayGame())
        {
            var soloPlayInfo = SoloPlayManager.BotInfo;
            this.opponentProfileData.RefId = soloPlayInfo["refid"];
            this.opponentProfileData.Name = soloPlayInfo["name"];
            this.opponentProfileData.FbId = soloPlayInfo["pic"];
            oppProfilePic?.ChangeToSoloPlayProfile();
        }

        // Defaults are written before the branch, so a game that is not a match of the day still
        // gets colours 5 and 6.
        header.m_Color1_In_Palette = new WELREREN.WELRERENColorInPalette(WELREREN.WELRERENColorType.Gradients2, WELREREN.WELRERENIndexInPalette._5);
        header.m_Color2_In_Palette = new WELREREN.WELRERENColorInPalette(WELREREN.WELRERENColorType.Gradients2, WELREREN.WELRERENIndexInPalette._6);

        if (opponentPD.MatchOfTheDay)
        {
            track_g = "motd";
            header.m_Color1_In_Palette = new WELREREN.WELRERENColorInPalette(WELREREN.WELRERENColorType.Gradients2, WELREREN.WELRERENIndexInPalette._1);
            header.m_Color2_In_Palette = new WELREREN.WELRERENColorInPalette(WELREREN.WELRERENColorType.Gradients2, WELREREN.WELRERENIndexInPalette._2);
            matchOfTheDayTag.SetActive(true);
        }
        else
        {
            track_g = string.Empty;
            matchOfTheDayTag.SetActive(false);
        }
        
        FillScreenData();

        ScreenManager.RefreshBannerAds(8);
    }

    private void FillScreenData()
    {
        // Listeners are cleared before they are added. Without this, filling the screen again
        // would stack handlers and one click would run Accept or Decline more than once.
        this.declineButton.onClick.RemoveAllListeners();
        this.acceptButton.onClick.RemoveAllListeners();
        this.declineButton.onClick.AddListener(this.Decline);
        this.acceptButton.onClick.AddListener(this.Accept);

        //instance for profile pics 
        LoadImage.instance.LoadLocalImage(userImage, userNameLetter, userProfileData.RefId, userProfileData.FbId, userProfileData.Name, "");
        LoadImage.instance.LoadLocalImage(opponentImage, opponentNameLetter, opponentProfileData.RefId, opponentProfileData.FbId, opponentProfileData.Name, "");

        this.userNameText.text = Util.getFirstName(userProfileData.Name, true);
        this.opponentNameText.text = Util.getFirstName(opponentProfileData.Name, true);

        // Both badges are switched on first. The check call then receives each Image together with
        // that profile's refid and response-time points.
        this.userResponseTimeBadge.gameObject.SetActive(true);
        this.opponentResponseTimeBadge.gameObject.SetActive(true);
        ResponseTimeTraining.CheckAndShowResponseTimeBadge(userProfileData.RefId, userProfileData.TotalResponseTimePoints, userResponseTimeBadge);
        ResponseTimeTraining.CheckAndShowResponseTimeBadge(opponentProfileData.RefId, opponentProfileData.TotalResponseTimePoints, opponentResponseTimeBadge);

        VersusStat versusStat = VersusStatManager.GetVersusStatObject(opponentProfileData.RefId);
        // A null stat means there is no head-to-head record. The rematch tag is then hidden and
        // both totals show "0"; the count text keeps whatever it held before.
        if (versusStat != null)
        {
            rematchTag.SetActive(true);
            rematchCountText.text = versusStat.TotalGames.ToString();
            userTotalScore.text = versusStat.TotalSelfGameScore.ToString();
            opponentTotalScore.text = versusStat.TotalOppGameScore.ToString();
        }
        else
        {
            rematchTag.SetActive(false);
            userTotalScore.text = "0";
            opponentTotalScore.text = "0";
        }
        
        this.userAvgGameScore.text = userProfileData.AvgGameScore.ToString();
        this.userAvgWordScore.text = userProfileData.AvgWordScore.ToString();

        this.opponentAvgGameScore.text = opponentProfileData.AvgGameScore.ToString();
        this.opponentAvgWordScore.text = opponentProfileData.AvgWordScore.ToString();

        // The label quotes the opponent's first name rather than the user's, since the word shown
        // belongs to the last played turn.
        if (!string.IsNullOrWhiteSpace(this.wordPlayed))
        {
            this.wordPlayedText.text = "'" + Util.getFirstName(opponentProfileData.Name, true) + "' played";
            this.sectionA.SetActive(true);
            this.SetupWordPlayed();
        }
        else
        {
            this.sectionA.SetActive(false);
        }
        // Starts only after every field is filled, because the intro reveals the names and stats.
        this.CheckAndShowGameStartAnimation();
    }

    private void CheckAndShowGameStartAnimation() 
    {
        // With a current screen id of 9, the intro ends at the accept and decline buttons, and
        // only this branch tracks a challenge-dialog view. A first FTUE game overrides the title
        // in both branches.
        if (Util.CurScreen == 9)
        {
            GameStartScreen.challenger = true;
            //update title for play your first game
            if (FTUE.FtueGameStarted)
            {
                title.text = "Your first game!";
            }
            else
                this.title.text = "NEW GAME REQUEST";
            
            this.PrepareForGameStartAnimation();

            Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "new_challenge", "view", track_g, ""); 
        }
        else 
        {
            GameStartScreen.challenger = false;
            //update title for play your first game
            if (FTUE.FtueGameStarted)
            {
                title.text = "Your first game!";
            }
            else
                this.title.text = "Let's Play";
            
            this.PrepareForGameStartAnimation();
        }
    }

    /// <summary>
    /// Hides the buttons area, records the big image blocks' local positions as rest points, and
    /// places the profile pictures at x = -800 and x = 800 on those rest rows. It also shrinks the
    /// versus badge to zero and makes both names transparent at once.
    /// </summary>
    private void PrepareForGameStartAnimation()
    {
        this.body.SetActive(false);
        this.footer.SetActive(false);

        this.userProfileInitialPosition = userBigImageBlock.transform.localPosition;
        this.opponentProfileInitialPosition = opponentBigImageBlock.transform.localPosition;

        this.userProfileTransform.localPosition = new Vector3(-800, this.userProfileInitialPosition.y, this.userProfileInitialPosition.z);
        this.opponentProfileTransform.localPosition = new Vector3(800, this.opponentProfileInitialPosition.y, this.opponentProfileInitialPosition.z);

        this.vsBadge.transform.localScale = Vector3.zero;
        
        AnimationManager.Style.AnimateAlpha(null, null, userNameText, 0, 0);
        AnimationManager.Style.AnimateAlpha(null, null, opponentNameText, 0, 0);

        StartCoroutine(PlayGameStartAnimation());
    }

    /// <summary>
    /// The badge grows to full size over 0.5 s. After 0.1 s, each picture slides past its rest
    /// point, backs up, then settles. For a rest x of 0, the user picture goes from -800 to 100,
    /// then 100 - 125 = -25, then 0, and the opponent mirrors this. Each wait of 0.16 s outlasts
    /// its 0.15 s tween, so the second step reads a finished position.
    /// </summary>
    IEnumerator PlayGameStartAnimation()
    {
        this.vsBadge.transform.DOScale(new Vector3(1, 1, 1), 0.5f);

        yield return new WaitForSeconds(0.1f);

        AnimationManager.Style.AnimateLocalMoveX(this.userProfileTransform, this.userProfileInitialPosition.x + 100, 0.15f);
        AnimationManager.Style.AnimateLocalMoveX(this.opponentProfileTransform, this.opponentProfileInitialPosition.x - 100, 0.15f);
        yield return new WaitForSeconds(0.16f);
        
        // Measured from the current position, so it depends on the previous tween having
        // completed.
        AnimationManager.Style.AnimateLocalMoveX(this.userProfileTransform, this.userProfileTransform.localPosition.x - 125, 0.15f);
        AnimationManager.Style.AnimateLocalMoveX(this.opponentProfileTransform, this.opponentProfileTransform.localPosition.x + 125, 0.15f);
        yield return new WaitForSeconds(0.16f);
        
        AnimationManager.Style.AnimateLocalMoveX(this.userProfileTransform, this.userProfileInitialPosition.x, 0.15f);
        AnimationManager.Style.AnimateLocalMoveX(this.opponentProfileTransform, this.opponentProfileInitialPosition.x, 0.15f);
        yield return new WaitForSeconds(0.16f);
        
        AnimationManager.Style.AnimateAlpha(null, null, userNameText, 1, 0.2f);
        AnimationManager.Style.AnimateAlpha(null, null, opponentNameText, 1, 0.2f);

        // A challenger stops here with the buttons showing. Otherwise names fade in, there is a
        // 0.5 s pause, and the screen moves on to the board without any input.
        if (challenger)
        {
             this.body.SetActive(true);
             this.footer.SetActive(true);
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            this.GameStartScreenCanvasAnimation();
        }
    }

    /// <summary>
    /// Both buttons are disabled first so a second click cannot submit twice. Status 3 is written
    /// to the current game and to the first list entry with the same game id.
    /// </summary>
    public void Accept()
    {
        W2ETileRackGameAccept.IsGameAccepted = true;
        this.acceptButton.interactable = false;
        this.declineButton.interactable = false;

        GameController.currentGame.GameStatus = 3;
        foreach (MultiPlayerGame g in UIController.instance.mlGameList)
        {
            if (GameController.currentGame.GameId == g.GameId) 
            {
                g.GameStatus = 3;
                break;
            }
        }

        LevelProgressionManager.CheckAndActivatePremiumTileRackPerk(GameController.currentGame);
        
        // Starts the hand-off animation before the accept is recorded, synced to the list and
        // tracked.
        this.GameStartScreenCanvasAnimation();

        Game.RecordAccept();

        UIController.instance.UpdateMpGameList(GameController.currentGame);
        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "accept", FriendsDataManager.TypeOfFriend(GameController.currentGame.GetOpponentRefId()), "", "", GameController.currentGame.GetOpponentRefId());
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "new_challenge", "accept", track_g, "");
        
        // Bot games fire one extra first-move tracking event.
        if(GameController.currentGame.Bot)
        {
            GameController.currentGame.FireBotGameFirstMoveTracking();
        }
    }

    /// <summary>
    /// Status -1 is used when the user is Player1, otherwise -2. Both cases store a "decline"
    /// result, then the game is marked over, its turn count raised, its last mover set to the user,
    /// it is removed from the opponent's open games and it is synced.
    /// </summary>
    public void Decline()
    {
        this.acceptButton.interactable = false;
        this.declineButton.interactable = false;

        if (UserWrapper.SyncId == GameController.currentGame.Player1RefId)
        {
            GameController.currentGame.GameStatus = -1;
            GameController.currentGame.SetResults(true, "decline");
        }
        else
        {
            GameController.currentGame.GameStatus = -2;
            GameController.currentGame.SetResults(true, "decline");
        }

        Game.RecordDecline();

        GameController.currentGame.GameOver = true;
        GameController.currentGame.incrementTurnCount();
        GameController.currentGame.LastPlayedBy = UserWrapper.SyncId;
        OpenGames.getOpenGames(false).RemoveGameFromOpponentsList(GameController.currentGame.GameId,
            GameController.currentGame.GetOpponentRefId());

        GameController.currentGame.syncToServer();

        // Navigates to the game list before resetting. The reset deactivates this object, so
        // OnDisable destroys it.
        UIController.instance.ShowMultipleGameScreen();
        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "decline", FriendsDataManager.TypeOfFriend(GameController.currentGame.GetOpponentRefId()), "", "", GameController.currentGame.GetOpponentRefId());
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "new_challenge", "decline", track_g, "");
        this.ResetGameStartAnimation();
    }

    /// <summary>
    /// Fades content and names over 0.5 s, opens the board, and moves this object onto the
    /// animation canvas stretched to fill it and drawn on top. The HUD's own image blocks are
    /// hidden so the flying pictures can stand in for them.
    /// </summary>
    private void GameStartScreenCanvasAnimation()
    {
        AnimationManager.Style.AnimateAlpha(null, this.content.GetComponent<CanvasGroup>(), null, 0, 0.5f);
        AnimationManager.Style.AnimateAlpha(null, null, userNameText, 0, 0.5f);
        AnimationManager.Style.AnimateAlpha(null, null, opponentNameText, 0, 0.5f);

        UIController.instance.ShowGameBoardScreen(false);
        this.gameObject.transform.SetParent(GameController.data.AnimationCanvas.transform);
        this.gameObject.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        this.gameObject.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        this.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        this.gameObject.transform.SetAsLastSibling();

        GameBoardTopHUD.instance.UserImageBlock.SetActive(false);
        GameBoardTopHUD.instance.OpponentImageBlock.SetActive(false);
        
        StartCoroutine(SetPicPosition());
    }

    /// <summary>
    /// Waits 0.5 s, the length of the fade, before reading the HUD slot positions. When a banner
    /// can show on the board, the target is 150 units lower.
    /// </summary>
    IEnumerator SetPicPosition()
    {
        ScreenManager.RefreshBannerAds(3);
        yield return new WaitForSeconds(0.5f);
        Vector2 userImageBlockPos = this.userImageBlock.localPosition;
        Vector2 opponentImageBlockPos = this.opponentImageBlock.localPosition;

        if (AdNetwork.CanShowBannerAdOnGameboard())
        {
            AnimationManager.Style.AnimateLocalMove(this.userProfileTransform, new Vector2(userImageBlockPos.x, userImageBlockPos.y - 150), 0.25f);
            AnimationManager.Style.AnimateLocalMove(this.opponentProfileTransform, new Vector2(opponentImageBlockPos.x, opponentImageBlockPos.y - 150), 0.25f);
        }
        else
        {
            AnimationManager.Style.AnimateLocalMove(this.userProfileTransform, userImageBlockPos, 0.25f);
            AnimationManager.Style.AnimateLocalMove(this.opponentProfileTransform, opponentImageBlockPos, 0.25f);
        }

        // Each picture scales to 0.25 and then to 0.5, 0.5 s per step. After that its HUD block is
        // shown and the picture fades out. Only the opponent chain calls the reset; both chains
        // have the same durations.
        AnimationManager.Style.AnimateScale(this.userProfileTransform, new Vector3(0.25f, 0.25f, 0.25f), 0.5f).OnComplete(() => 
        {
            AnimationManager.Style.AnimateScale(this.userProfileTransform, new Vector3(0.5f, 0.5f, 0.5f), 0.5f).OnComplete(() => 
            {
                GameBoardTopHUD.instance.UserImageBlock.SetActive(true);
                AnimationManager.Style.AnimateAlpha(null, this.userProfileTransform.GetComponent<CanvasGroup>(), null, 0, 0.5f);
            });
        });

        AnimationManager.Style.AnimateScale(this.opponentProfileTransform.transform, new Vector3(0.25f, 0.25f, 0.25f), 0.5f).OnComplete(() => 
        {
            AnimationManager.Style.AnimateScale(this.opponentProfileTransform.transform, new Vector3(0.5f, 0.5f, 0.5f), 0.5f).OnComplete(() => 
            {
                GameBoardTopHUD.instance.OpponentImageBlock.SetActive(true);
                AnimationManager.Style.AnimateAlpha(null, this.opponentProfileTransform.GetComponent<CanvasGroup>(), null, 0, 0.5f).OnComplete(() => 
                {
                    // Ends the intro. The reset deactivates the object, which destroys it through
                    // OnDisable.
                    this.ResetGameStartAnimation();
                });
            });
        });
    }

    /// <summary>
    /// Deactivation comes first and triggers OnDisable, which clears the field and calls Destroy.
    /// Unity delays that destruction until the end of the frame, so the restoring steps below still
    /// run on this object.
    /// </summary>
    public void ResetGameStartAnimation()
    {
        gameObject.SetActive(false);
        this.transform.SetParent(UIController.instance.animatingCanvas.transform);
        this.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        this.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        this.GetComponent<RectTransform>().localScale = Vector3.one;
        this.transform.SetAsLastSibling();

        this.acceptButton.interactable = true;
        this.declineButton.interactable = true;

        this.userProfileTransform.localPosition = this.userProfileInitialPosition;
        this.opponentProfileTransform.localPosition = this.opponentProfileInitialPosition;

        AnimationManager.Style.AnimateAlpha(null, null, userNameText, 0, 0);
        AnimationManager.Style.AnimateAlpha(null, null, opponentNameText, 0, 0);

        // Restores the pictures' resting scale of 1.19, undoing the 0.5 left by the fly-out.
        this.userProfileTransform.localScale = new Vector3(1.19f, 1.19f, 1.19f);
        this.opponentProfileTransform.localScale = new Vector3(1.19f, 1.19f, 1.19f);

        this.userProfileTransform.GetComponent<CanvasGroup>().alpha = 1;
        this.opponentProfileTransform.GetComponent<CanvasGroup>().alpha = 1;
        this.content.GetComponent<CanvasGroup>().alpha = 1;

        // Set through the property so that a popup queued during the intro runs now and is then
        // cleared.
        GameStartAnimInProgress = false;
    }

    /// <summary>
    /// Hands the stored word and its score text to the container's LetterTileDisplay.
    /// </summary>
    public void SetupWordPlayed()
    {
        this.wordPlayedContainer.GetComponent<LetterTileDisplay>().Init(this.wordPlayed, this.wordPlayedScore, false);
    }
}
