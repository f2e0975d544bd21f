/*
 * Runs a scripted single word-game turn for the tutorial. The screen fills a letter rack and a
 * profile header, and the user drags one allowed tile at a time into one enabled board slot. It
 * then enables and animates a PLAY button, flies the opponent's word from its avatar onto the
 * board, and sends score bubbles into a counting score label. Init must run before PostShow,
 * because the rack setup indexes the tileRack string. SetupTopHud must run before status case 2,
 * because that case reads the opponent's name from _profileData. Each finished step raises the
 * same game-action-complete event through ExitFromWaitForNextAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WellaLor;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine.UI;

public class D0FtueScreen : TweenedScreen
{
    [SerializeField]
    private FtueUiTile[] _uiTiles;
    [SerializeField]
    private BoxCollider2D[] boardSlots;
    [SerializeField]
    private GameObject[] slotHighlight;
    [SerializeField]
    private GameObject[] opponentBoardSlots;
    [SerializeField]
    private GameObject uiTile;
    [SerializeField]
    private GameObject boardTile;
    [SerializeField]
    private QuestPanelProfileImage playerProfileImage;
    [SerializeField]
    private QuestPanelProfileImage opponentProfileImage;
    [SerializeField]
    private Transform ftueCanvas;
    [SerializeField]
    private Transform ftueCanvasStreatched;
    [SerializeField]
    private GameObject scoreBlock;
    [SerializeField]
    private WELRERENTextMesh scoreBlockText;
    /// <summary>
    /// Not serialized; it is filled on first read of UIScoreBlock and reused for every score trail.
    /// </summary>
    private GameObject uiScoreBlock;
    [SerializeField]
    private WELRERENImage playButton;
    [SerializeField]
    private WELRERENText playButtonText;
    [SerializeField]
    private GameObject playButtonTick;
    [SerializeField]
    private RectTransform animationCanvas;
    [SerializeField]
    private GameObject statusTileRack;
    [SerializeField]
    private WELRERENText statusText;
    [SerializeField]
    private WELRERENText playerScore;
    [SerializeField]
    private WELRERENText opponentScore;
    [SerializeField]
    private GameObject p1scoreDestination;
    [SerializeField]
    private GameObject p2scoreDestination;
    [SerializeField]
    private RectTransform opponentProfileImageRect;
    [SerializeField]
    private GameObject extendedBg;
    [SerializeField]
    private GameObject turnBarsContainer;
    [SerializeField]
    private Slider userTurnBar;
    [SerializeField]
    private Slider oppTurnBar;
    [SerializeField]
    private CanvasGroup opponentSection;
    [SerializeField]
    private CanvasGroup userSection;
    [SerializeField]
    private RectTransform turnIndicator;

    [SerializeField]
    private Transform fillBorderRect;

    [SerializeField]
    private GameObject ignoreTouchLayer;

    [SerializeField]
    private RectTransform whitePanelTurnIndicator;

    [SerializeField]
    private RectTransform whitePanelTurnIndicatorSmall;

    /// <summary>
    /// Tint applied to each opponent board tile created in PlayOpponentWordPlayedAnimation.
    /// </summary>
    private static readonly Color32 COLOR_TILE = new Color32(249, 117, 156, 255);

    /// <summary>
    /// Holds one character per entry of _uiTiles, and SetupTileArea and FadeInactiveTiles index it
    /// by tile position. It must be at least as long as _uiTiles or those loops throw.
    /// </summary>
    private string tileRack;
    private string opponentRefid;
    private string playerScoreText;
    private string opponentScoreText;
    private ProfileData _profileData;
    private string wordToBePlayed;
    private int scoreToBeUpdated;
    /// <summary>
    /// In the templates below, SetupTileRackStatus replaces "{}", "{name}" and "{score}" with
    /// string Replace, so these placeholder spellings must stay in step with that method.
    /// </summary>
    const string CLICK_PLAY = "Click on PLAY to submit your word";
    const string YOU_PLAYED = "You played WORD for {} points";
    const string BOT_PLAYED = "{name} played WARS for {score} points";
    const string YOUR_TURN = "YOUR TURN: 1/5";
    const string BOT_TURN = "OPPONENT TURN: 1/5";
    const float TILE_RACK_ANIMATION_DELAY = 1f;
    const float TURN_INDICATOR_FADE_DURATION = 0.25f;
    const float HALF_FADE_AMOUNT = 0.5f;
    const float PLAY_BUTTON_SCALE_DURATION = 0.25f;
    const float GENERIC_DURATION = 0.5f;
    const float GENERIC_SHORT_DURATION = 0.25f;
    const float OPPONENT_WORD_FORMED_SCALE_FADE_DURATION = 0.1f;
    const float OPPONENT_WORD_FORMED_MOVE_DURATION = 0.2f;

    public Transform FtueCanvas { get => ftueCanvas; }
    public Transform FtueCanvasStreatched { get => ftueCanvasStreatched; }

    public GameObject UIScoreBlock
    {
        get
        {
            // The asset is loaded only on the first access and cached, so later trails reuse the
            // same template object.
            if (uiScoreBlock == null)
            {
                uiScoreBlock = (GameObject)WarsAssetLoader.LoadAsset(uiScoreBlock, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "ScoreBlock", "common");
            }
            return uiScoreBlock;
        }
    }


    /// <summary>
    /// Expects "rack:word". For example, "ABCDEFG:BAD" gives tileRack "ABCDEFG" and wordToBePlayed
    /// "BAD". Input without a colon makes index 1 throw, and any text after a second colon is
    /// dropped.
    /// </summary>
    public void Init(string tileRackAndWord, string refid)
    {
        tileRack = tileRackAndWord.Split(':')[0];
        wordToBePlayed = tileRackAndWord.Split(':')[1];
        opponentRefid = refid;
    }

    #region screen_lifecycle

    public override void PostShow()
    {
        // SetupTileArea needs the rack from Init, and SetupTopHud loads the opponent profile that
        // later status messages read.
        SetupTileArea();
        SetupTopHud();
        // The turn status text and turn bars are shown only when the experiment value is 1.
        if (Experiments.D0Ftue == 1)
        {
            SetupTileRackStatus(3);
        }
        StartCoroutine(TurnIndicatorPanelSetUp());
        Track.TrackCounter("d0_ftue", "step_2", "view");
    }

    IEnumerator TurnIndicatorPanelSetUp()
    {
        // Waiting for the end of the frame lets layout settle, so rect.width is the real panel
        // width before the panels slide right by that width.
        yield return new WaitForEndOfFrame();
        whitePanelTurnIndicator.DOAnchorPosX(whitePanelTurnIndicator.rect.width, TURN_INDICATOR_FADE_DURATION).SetEase(Ease.OutQuad);
        whitePanelTurnIndicatorSmall.DOAnchorPosX(whitePanelTurnIndicatorSmall.rect.width, TURN_INDICATOR_FADE_DURATION).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// Every tile is hidden, and then each tile appends its own slot animation by index. The play
    /// button scale-up comes last, and the whole sequence starts after a one-second delay.
    /// </summary>
    public void PlayTileRackAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.SetDelay(TILE_RACK_ANIMATION_DELAY);
        int index = 0;
        foreach (FtueUiTile t in _uiTiles)
        {
            t.gameObject.SetActive(false);
            t.GoToSlotAnimation(sequence, index);
            index++;
        }
        PlayButtonAnimation(sequence);
        // last delay is not counted, hence adding this callback when everything completes
        sequence.OnKill(() =>
        {
            ExitFromWaitForNextAction();
        });
    }

    /// <summary>
    /// Sets up the tile rack again, plays its animation and hands the turn to the opponent
    /// </summary>
    public void ReInitTileRackWithAnimation(string tileRack)
    {
        // The parameter shadows the field, so the assignment must come before SetupTileArea, which
        // reads the field.
        this.tileRack = tileRack;
        SetupTileArea();
        PlayTileRackAnimation();
        ChangeTurn();
    }

    /// <summary>
    /// Reverses the header state from TurnIndicatorPanelSetUp. The opponent section goes to full
    /// alpha and the user section to half, the indicator slides by its width, and the white panels
    /// return to x = 0.
    /// </summary>
    private void ChangeTurn()
    {
        if (Experiments.D0Ftue == 1)
        {
            SetupTileRackStatus(4);
        }
        opponentSection.DOFade(1, TURN_INDICATOR_FADE_DURATION).SetEase(Ease.OutQuad);
        userSection.DOFade(HALF_FADE_AMOUNT, TURN_INDICATOR_FADE_DURATION).SetEase(Ease.OutQuad);
        turnIndicator.DOAnchorPosX(turnIndicator.rect.width, TURN_INDICATOR_FADE_DURATION).SetEase(Ease.OutQuad);
        whitePanelTurnIndicator.DOAnchorPosX(0, TURN_INDICATOR_FADE_DURATION).SetEase(Ease.OutQuad);
        whitePanelTurnIndicatorSmall.DOAnchorPosX(0, TURN_INDICATOR_FADE_DURATION).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// With the default argument the layer object is deactivated, so only an explicit true
    /// activates it.
    /// </summary>
    public void IgnoreTouchLayer(bool state = false)
    {
        ignoreTouchLayer.SetActive(state);
    }

    /// <summary>
    /// Appends play button animation by scaling the play button back up
    /// </summary>
    private void PlayButtonAnimation(Sequence sequence)
    {
        // The current scale is captured before it is zeroed, so the appended tween grows the
        // button back to its scene size.
        Vector3 playButtonStartScale = playButton.transform.localScale;
        playButton.transform.localScale = Vector3.zero;
        sequence.Append(playButton.transform.DOScale(playButtonStartScale, PLAY_BUTTON_SCALE_DURATION));
    }

    private void ExitFromWaitForNextAction()
    {
        // A single event signals the end of every step: the tile animation, the play click and the
        // score animation.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
    }

    private void SetupTopHud()
    {
        // If either profile is missing, its image keeps its scene setup. _profileData stays null
        // in that case, and status case 2 dereferences it.
        _profileData = ProfileManager.GetProfileData(opponentRefid);
        if (_profileData != null)
        {
            opponentProfileImage.Setup(_profileData);
        }
        ProfileData myProfile = ProfileManager.GetProfileData(UserWrapper.SyncId);
        if (myProfile != null)
        {
            playerProfileImage.Setup(myProfile);
        }
        if (Experiments.D0Ftue == 1)
        {
            extendedBg.SetActive(true);
            turnBarsContainer.SetActive(true);
        }
    }

    private void SetupTileArea()
    {
        for (int index = 0; index < _uiTiles.Length; index++)
        {
            // Each tile takes the rack letter at its own position, then is reset before any
            // animation uses it.
            _uiTiles[index].Setup(tileRack[index].ToString());
            _uiTiles[index].ResetTile();
        }
    }

    public void FadeInactiveTiles()
    {
        for (int index = 0; index < _uiTiles.Length; index++)
        {
            // Matches by letter, not by position, so every rack copy of a letter in the word stays
            // bright. With rack "ABCDEFG" and word "BAD", tiles A, B and D keep alpha 1 and the
            // other four fade to 0.5. HALF_FADE_AMOUNT serves as both target alpha and duration.
            if (wordToBePlayed.Contains(tileRack[index].ToString()))
            {
                _uiTiles[index].CanvasGroup.alpha = 1;
            }
            else
            {
                _uiTiles[index].CanvasGroup.DOFade(HALF_FADE_AMOUNT, HALF_FADE_AMOUNT);
            }
        }
    }

    public void SetupLetterToBePlaced(string letter, int boardIndex)
    {
        // Only tiles whose letter equals the argument become draggable and point at
        // boardSlots[boardIndex]. Duplicates all qualify, and every other tile is locked.
        for (int index = 0; index < _uiTiles.Length; index++)
        {
            if (letter.Equals(_uiTiles[index].LetterString))
            {
                _uiTiles[index].Draggable = true;
                _uiTiles[index].SetupDragInstructions();
                _uiTiles[index].SetBoardSlot(boardSlots[boardIndex].gameObject);
            }
            else
            {
                _uiTiles[index].Draggable = false;
            }
        }
    }

    public void SetupScoreOnWord(string score, bool player =false)
    {
        scoreBlock.SetActive(false);
        if(player)
        {
            // Places the bubble half a unit right of and below the last slot of that row. The
            // player branch also shows the "Click on PLAY" prompt.
            scoreBlock.transform.position = boardSlots[boardSlots.Length-1].transform.position + new Vector3(0.5f, -0.5f, 0);
            SetupTileRackStatus(0);
        }
        else
        {
            scoreBlock.transform.position = opponentBoardSlots[opponentBoardSlots.Length - 1].transform.position + new Vector3(0.5f, -0.5f, 0);
        }
        scoreBlockText.text = score;
        scoreBlock.SetActive(true);
        // Stored whichever side called, and PlayButtonClicked later inserts it into the "You
        // played" message.
        playerScoreText = score;
    }

    public void EnablePlayButton()
    {
        // Switches the gradient and label to the active palette entries, then wires the click and
        // restarts the button's DOTweenAnimation.
        var gradient = playButton.GetComponent<WELRERENGradient>();
        var button = playButton.GetComponent<UnityEngine.UI.Button>();
        gradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
        gradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
        gradient.OnThemedSetup();
        playButtonText.textColor = WELRERENTextColors.WhiteMax;
        playButtonText.OnThemedSetup();
        // PlayButtonClicked removes this listener, so one enable yields at most one handled click.
        button.onClick.AddListener(PlayButtonClicked);
        button.interactable = true;
        playButton.GetComponent<DOTweenAnimation>().DORestart();
        Track.TrackCounter("d0_ftue", "step_3", "highlight_play");
    }

    public void PlayFillAnimation()
    {
        // Grows the fill border's width to 0.81 over 0.45 s. PlayScoreUpdateAnimation hides it
        // when scoring ends.
        fillBorderRect.DOScaleX(0.81f, 0.45f);
    }

    void SetupTileRackStatus(int status =-1, string score = "")
    {
        // Alpha is reset to zero and faded back in, so each new message reappears. A status
        // outside 0–4, such as the default -1, keeps the old text but still replays the fade.
        CanvasGroup statusGroup = statusTileRack.GetComponent<CanvasGroup>();
        statusGroup.alpha = 0;
        switch(status)
        {
            case 0:
                statusText.text = CLICK_PLAY;
                break;
            case 1:
                statusText.text = YOU_PLAYED.Replace("{}", score);
                break;
            case 2:
                // The opponent's first name comes from the profile loaded in SetupTopHud.
                string s = BOT_PLAYED.Replace("{name}", Util.getFirstName(_profileData.Name));
                s = s.Replace("{score}", score);
                statusText.text = s;
                break;
            case 3:
                statusText.text = YOUR_TURN;
                break;
            case 4:
                statusText.text = BOT_TURN;
                break;
        }
        statusGroup.DOFade(1, HALF_FADE_AMOUNT);
    }

    private void PlayButtonClicked()
    {
        // Destroying the DOTweenAnimation component removes the tween that EnablePlayButton
        // restarted.
        DOTweenAnimation anim = playButton.gameObject.GetComponent<DOTweenAnimation>();
        Destroy(anim);
        playButton.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(PlayButtonClicked);
        // The completion event is raised before the button animation runs, so the next step can
        // start while the button is still morphing.
        ExitFromWaitForNextAction();
        SetupTileRackStatus(1, playerScoreText);
        StartCoroutine(PlayButtonAnimation());

        Track.TrackCounter("d0_ftue", "step_3", "play");
    }

    /// <summary>
    /// The timeline runs in steps of 0.25 s. The button shrinks to a height-by-height square, its
    /// label hides, and the tick shows. It then switches to the inactive palette and becomes
    /// non-interactable, regrows to its stored width, and finally swaps the tick back for the
    /// label, about 1 s in all.
    /// </summary>
    IEnumerator PlayButtonAnimation()
    {
        RectTransform rect = playButton.GetComponent<RectTransform>();
        var width = rect.sizeDelta.x;
        var height = rect.sizeDelta.y;
        rect.DOSizeDelta(new Vector2(height, height), PLAY_BUTTON_SCALE_DURATION);
        playButtonText.gameObject.SetActive(false);
        yield return new WaitForSeconds(PLAY_BUTTON_SCALE_DURATION);
        playButtonTick.SetActive(true);
        yield return new WaitForSeconds(PLAY_BUTTON_SCALE_DURATION);
        var gradient = playButton.GetComponent<WELRERENGradient>();
        gradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
        gradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
        gradient.OnThemedSetup();
        playButtonText.textColor = WELRERENTextColors.BlackMed;
        playButtonText.OnThemedSetup();
        var button = playButton.GetComponent<UnityEngine.UI.Button>();
        button.interactable = false;
        yield return new WaitForSeconds(PLAY_BUTTON_SCALE_DURATION);
        rect.DOSizeDelta(new Vector2(width, height), PLAY_BUTTON_SCALE_DURATION);
        yield return new WaitForSeconds(PLAY_BUTTON_SCALE_DURATION);
        playButtonTick.SetActive(false);
        playButtonText.gameObject.SetActive(true);
    }

    public void PlayScoreAnimation(bool userTurn, int score)
    {
        StartCoroutine(PlayScoreUpdateAnimation(userTurn, score));
    }

    #endregion

    #region board_slot_setup

    public void SetupBoardSlots(int boardIndex = -1)
    {
        // Only the slot at boardIndex gets an enabled collider and a visible highlight. The
        // default -1 turns every slot off.
        for (int index = 0; index < boardSlots.Length; index++)
        {
            if (index == boardIndex)
            {
                boardSlots[index].enabled = true;
                slotHighlight[index].SetActive(true);
            }
            else
            {
                boardSlots[index].enabled = false;
                slotHighlight[index].SetActive(false);
            }
        }
        // Placing the first letter (index 0) is also when tiles not in the word fade out.
        if (boardIndex == 0)
        {
            FadeInactiveTiles();
        }

    }

    /// <summary>
    /// Ui tile of each played letter moves from the opponent avatar to its board slot, where the board tile then appears
    /// </summary>
    public void PlayOpponentWordPlayedAnimation(string letters, string score)
    {
        opponentScoreText = score;
        Sequence sequence = DOTween.Sequence();
        // Each letter uses opponentBoardSlots[i], so a word longer than that array throws.
        for (int i = 0; i < letters.Length; i++)
        {
            GameObject boardTileGo = Instantiate(uiTile, animationCanvas);
            // Maps the slot's world position to an anchored position in animationCanvas. The
            // viewport value from 0 to 1 is scaled by the canvas size and shifted by half of it,
            // giving centre-origin coordinates. A 1080×1920 canvas at viewport (0.5, 0.25) gives
            // (0, -480).
            Vector2 ViewportPosition = CameraScale.instance._camera.WorldToViewportPoint(opponentBoardSlots[i].transform.position);
            Vector2 WorldObject_ScreenPosition = new Vector2(
            (ViewportPosition.x * animationCanvas.sizeDelta.x) - (animationCanvas.sizeDelta.x * 0.5f),
            (ViewportPosition.y * animationCanvas.sizeDelta.y) - (animationCanvas.sizeDelta.y * 0.5f));
            var boardTileRect = boardTileGo.GetComponent<RectTransform>();
            var destination = WorldObject_ScreenPosition;
            // The flying tile starts at the opponent avatar's local position, at half alpha.
            boardTileRect.anchoredPosition = opponentProfileImageRect.localPosition;
            boardTileGo.GetComponent<LetterTileDisplayTile>().Init(letters[i].ToString());
            // A separate board tile is created under the slot, tinted and scaled to 1.06. It is
            // activated in the completion callback of its flying copy's move.
            var bTile = Instantiate(boardTile, opponentBoardSlots[i].transform);
            bTile.GetComponent<SpriteRenderer>().color = COLOR_TILE;
            bTile.GetComponent<LetterTileDisplayTile>().Init(letters[i].ToString());
            bTile.transform.localScale = new Vector3(1.06f, 1.06f, 1f);
            boardTileGo.GetComponent<CanvasGroup>().alpha = 0.5f;

            // Letters animate one after another: a 0.1 s scale to 0.6, then a 0.2 s move. Join
            // runs the fade-in alongside the move, so each letter takes about 0.3 s.
            sequence.Append(boardTileRect.DOScale(new Vector3(0.6f, 0.6f, 1f), OPPONENT_WORD_FORMED_SCALE_FADE_DURATION));
            sequence.Append(boardTileRect.DOLocalMove(destination, OPPONENT_WORD_FORMED_MOVE_DURATION).OnStart(() => boardTileGo.SetActive(true)).OnComplete(() =>
            {
                Destroy(boardTileGo);
                bTile.SetActive(true);


            }));

            sequence.Join(boardTileGo.GetComponent<CanvasGroup>().DOFade(1, OPPONENT_WORD_FORMED_SCALE_FADE_DURATION));
        }
        // After the last letter lands, the sequence's OnKill places the score bubble on the
        // opponent row, starts the score animation, and shows the opponent status.
        sequence.OnKill(() =>
        {
            SetupScoreOnWord(score);
            // The score must be an integer string; int.Parse throws otherwise.
            PlayScoreAnimation(false, int.Parse(score));
            SetupTileRackStatus(2, opponentScoreText);
        });
        Track.TrackCounter("d0_ftue", "step_4", "bot_play");
    }

    /// <summary>
    /// A trail of score blocks are animated based on the bubble animation, once done, the player objects score are appended to
    /// </summary>
    public IEnumerator PlayScoreUpdateAnimation(bool userTurn, int score)
    {
        var spriteScoreBubble = scoreBlock;
        var CanvasRect = animationCanvas;
        // The bubble first shrinks to 0.3 scale, and the trails are spawned after that 0.25 s
        // wait.
        AnimationManager.Style.AnimateScale(scoreBlock.transform, Vector3.one * 0.3f, GENERIC_SHORT_DURATION);

        yield return new WaitForSeconds(GENERIC_SHORT_DURATION);

        // Four trails, for i from 1 to 4. Start scale is 1/i (1, 0.5, 0.33, 0.25), growing to 1
        // over i/3.5 s. Alpha goes to 0.6 - 0.1i (0.5 down to 0.2), and the move takes i/6 s (0.17
        // to 0.67 s). Later trails are fainter and slower, so they string out behind the first.
        for (int i = 1; i < 5; i++)
        {
            var trail = Instantiate(UIScoreBlock, CanvasRect);
            Vector2 ViewportPosition = CameraScale.instance._camera.WorldToViewportPoint(spriteScoreBubble.transform.position);
            Vector2 WorldObject_ScreenPosition = new Vector2(
            (ViewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f),
            (ViewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f));
            var trailRect = trail.GetComponent<RectTransform>();
            trailRect.anchoredPosition = WorldObject_ScreenPosition;
            // Each trail copies the text of the bubble's first child, so SetupScoreOnWord must
            // have set it.
            trail.transform.GetChild(0).GetComponent<WELRERENText>().text = spriteScoreBubble.transform.GetChild(0).GetComponent<WELRERENTextMesh>().text;
            trailRect.transform.localScale = new Vector3(1f / i, 1f / i, 1f / i);
            AnimationManager.Style.AnimateScale(trailRect.transform, Vector3.one, i / 3.5f);
            AnimationManager.Style.AnimateAlpha(null, trail.GetComponent<CanvasGroup>(), null, 0.6f - (i * OPPONENT_WORD_FORMED_SCALE_FADE_DURATION), GENERIC_SHORT_DURATION);
            if (userTurn)
            {
                AnimationManager.Style.AnimateLocalMove(trailRect.transform, p1scoreDestination.GetComponent<RectTransform>().transform.localPosition, i / 6f).
                    OnComplete(() =>
                {
                    // On arrival a trail shrinks to half scale, fades out over 0.25 s, and is
                    // destroyed.
                    AnimationManager.Style.AnimateScale(trailRect.transform, new Vector3(0.5f, 0.5f, 0.5f), GENERIC_SHORT_DURATION * 0.6f);
                    AnimationManager.Style.AnimateAlpha(null, trail.GetComponent<CanvasGroup>(), null, 0, GENERIC_SHORT_DURATION).OnComplete(() =>
                    {
                        Destroy(trail);
                    });
                });
            }
            else
            {
                AnimationManager.Style.AnimateLocalMove(trailRect.transform, p2scoreDestination.GetComponent<RectTransform>().transform.localPosition, i / 6f).
                    OnComplete(() =>
                {
                    AnimationManager.Style.AnimateScale(trailRect.transform, new Vector3(0.5f, 0.5f, 0.5f), GENERIC_SHORT_DURATION * 0.6f);
                    AnimationManager.Style.AnimateAlpha(null, trail.GetComponent<CanvasGroup>(), null, 0, GENERIC_SHORT_DURATION).OnComplete(() =>
                    {
                        Destroy(trail);
                    });
                });
            }
        }
        // The constant's value of 0.2 serves here as the bubble's shrink factor.
        AnimationManager.Style.AnimateScale(scoreBlock.transform, Vector3.one * OPPONENT_WORD_FORMED_MOVE_DURATION, GENERIC_SHORT_DURATION);

        // The wait of 1/3.5 s, about 0.29 s, matches the first trail's grow time.
        yield return new WaitForSeconds(1f / 3.5f);

        if (userTurn)
        {
            // The label always counts up from 0 to the given score, and that side's turn bar fills
            // to 1 over 0.5 s.
            StartCoroutine(PlayScoreAnim(playerScore, 0, score));
            userTurnBar.DOValue(1, GENERIC_DURATION);
        }
        else
        {
            StartCoroutine(PlayScoreAnim(opponentScore, 0, score));
            oppTurnBar.DOValue(1, GENERIC_DURATION);
        }

        yield return new WaitForSeconds(GENERIC_DURATION);
        // The step completes only after the count-up's 0.5 s, and then the fill border is hidden.
        ExitFromWaitForNextAction();
        fillBorderRect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Score animation playing from old score to max score
    /// </summary>
    IEnumerator PlayScoreAnim(WELRERENText textObj, int oldScore, int maxScore)
    {
        // A frame-driven count from oldScore to maxScore. The int cast truncates, so a score of 12
        // at progress 0.5 shows 6. The loop exits before progress reaches 1, so the final
        // assignment sets the exact total.
        float duration = GENERIC_DURATION;
        for (float timer = 0f; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            textObj.text = ((int)Mathf.Lerp(oldScore, maxScore, progress)).ToString();
            yield return null;
        }
        textObj.text = maxScore.ToString();
    }

    #endregion

    /// <summary>
    /// The empty body does not call the base method, so a hardware back press has no effect while
    /// this screen is shown.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }
}
