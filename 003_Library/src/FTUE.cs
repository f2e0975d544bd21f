using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// This classes services will be used only in FTUE screen
/// </summary>
public class FTUE : MonoBehaviour
{
    public static FTUE instance;

    /// <summary>
    /// Ghost title animation methods names
    /// </summary>
    public const string METHOD_START_GHOST_TILE_ANIM = "StartGhostTileAnim";
    private const float TIME_TO_INVOKE_GHOST_TILE_ANIM = 4f;
    private const string METHOD_PLAY_BOT_FOR_MOVE_FTUE_VAR_4 = "PlayBotMoveForFtueVar4";
    private const float TIME_TO_INVOKE_PLAY_BOT_MOVE_FOR_FTUE = 4f;

    /// <summary>
    /// Check point value when we issue the invite using deep link.
    /// This is done to distinguish between FGS checkpoint  and checkpoint for invite users
    /// Here invite users is going to be considered as 2nd player, so that they can claim coins.
    /// Actually this user at the beginning plays as 1st  player, but however it is going to be
    /// considered as 2nd player so that they can claim coins.
    /// Whereas in FGS checkppoint 1 2 and 3 expects the player to be 1st player.
    /// </summary>
    private const int CHECKPOINT_VALUE_DL_INVITE_USER = -1;

    /// <summary>
    /// This is generic and used for all cases for ghost tile animation
    /// </summary>
    [Space]
    [Header("FTUE VAR 4 ANIMATION VARIABLES")]
    public GameObject emptyImage;

    /// Pre fetch
    private GameObject ftueVar3ScreenPrefabV2;

    /// <summary>
    /// Green highlight prefab for new tiles placed on board in FTUE
    /// </summary>
    public GameObject greenHighlightPrefab;
    public GameObject boardGhostTilePrefab;
    private List<int> eligibleBoardSlots = new List<int>();

    /// <summary>
    /// This is used as a prefab for the ghost tile animation
    /// </summary>
    private GameObject originalTile;
    private GameObject ghostTile;
    private Tween tweener;
    private Vector3 currentScale;
    private Vector3 largeScale;

    private int tilesPlaced = 0;
    private int targetSlotId = 112;
    private bool runGhostTileAnimation = true;
    private bool tilePlacementError = false;
    private bool cameraBlockedForFTUE = false;
    private bool dontInitTiles = false;
    private bool ftueWordError = false;

    /// <summary>
    /// Stores the last tile id of the checkpoints (last tile id here means the last tile id to enable)
    /// </summary>
    public const int LAST_TILE_ID_CHECKPOINT_1 = 5;
    public const int LAST_TILE_CHECKPOINT_2 = 4;
    private const int TARGET_SLOT_ID_FGS = 112;
    private const int TARGET_SLOT_ID_UFM = 116;
    private const int START_TILE_ID_CHECKPOINT_FGS = 2;
    private const int START_TILE_ID_CHECKPOINT_UFM = 2;

    /// <summary>
    /// Box size which tells how many boxes to enable from target slot while building a any shape
    /// </summary>
    private const int BOX_SIZE_FOR_ENABLED_BOARD_SLOTS = 1;
    private const int MIN_NO_TO_SHOW_GHOST_ANIM = 2;

    /// <summary>
    /// Tags used to differntiate between normal black empty tiles and the ones used for showing ghost tile animation. The tag later on used to destroy the corresponding object.
    /// </summary>
    private const string TAG_GREEN_HIGHLIGHT = "GreenHighlight";
    private const string TAG_BLACK_EMPTY_TILE = "BlackEmptyTile";
    private const string TAG_BOARD_GHOST_TILE = "BoardGhostTile";
    /// <summary>
    /// IEnumerator string names
    /// </summary>
    private const string IENUMERATOR_STAGE_1 = "Stage1";
    private const string IENUMERATOR_STAGE_2 = "Stage2";
    private const string IENUMERATOR_STAGE_3 = "Stage3";
    private const string IENUMERATOR_PLAY_GHOST_TILE_ANIMATION = "PlayGhostTileAnimation";
    private const string IENUMERATOR_PLAY_HALF_GHOST_TILE_ANIMATION = "PlayHalfGhostTileAnimation";

    /// <summary>
    /// Usage of ftue is very last move to dlink :
    /// This variable finds if the ftue is complete(for old player who will never need ftue) or not
    /// </summary>
    private static bool ftue = true;
    private static bool ftueStarted = true;
    private static bool ftueGameStarted = false;
    private static bool isDlinkInviteUser = false;
    private static bool autoTriggerNewNextPanel = false;

    public static bool Ftue
    {
        get { return ftue; }
        set { ftue = value; }
    }

    public static bool FtueStarted
    {
        get { return ftueStarted; }
        set { ftueStarted = value; }
    }

    public static bool FtueGameStarted
    {
        get { return ftueGameStarted; }
        set { ftueGameStarted = value; }
    }

    public static bool AutoTriggerNewNextPanel
    {
        get { return autoTriggerNewNextPanel; }
    }

    public static bool IsDlinkInviteUser
    {
        get { return isDlinkInviteUser; }
    }


    #region INITS

    /// <summary>
    /// Init the ftue with base values
    /// </summary>
    private void Awake()
    {
        // The stored "FTUE" key only marks that the tutorial has started before; with it present
        // the tutorial counts as done on launch.
        instance = this;
        ftueStarted = false;
        if (!PlayerPrefs.HasKey("FTUE"))
        {
            ftue = true;
        }
        else
        {
            ftue = false;
        }
    }

    /// <summary>
    /// Starts new ftue for old user.
    /// </summary>
    public void StartFTUE()
    {
        ftueStarted = true;
        //Prepare and store the values in playerprefs
        PlayerPrefs.SetInt("FTUE", 1);
        PlayerPrefs.SetInt("FTUE_MID_RESUME", 1);
        PlayerPrefs.Save();

        ShowFTUE();
        if (PlayerPrefs.HasKey("FTUE_MID_RESUME")) UIController.instance.HideNonFtueScreen();
    }

    /// <summary>
    /// Resume the ftue screen
    /// </summary>
    /// <returns></returns>
    public bool CheckAndResumeFTUE()
    {
        if (!PlayerPrefs.HasKey("FTUE_MID_RESUME")) return false;
        ShowFTUE();
        if (!PlayerPrefs.HasKey("FTUE_MID_RESUME")) return false;
        UIController.instance.HideNonFtueScreen();
        return true;
    }

    /// <summary>
    /// Gets the popup screen of appropriate variation and shows it
    /// </summary>
    private void ShowFTUE()
    {
        // A Facebook-logged-in player already marked as an old user never sees the tutorial.
        if (Util.IsFbLoggedIn() && PlayerPrefs.HasKey("FB_OLD_USER"))
        {
            ftue = false;
            ftueStarted = false;
            PlayerPrefs.DeleteKey("FTUE_MID_RESUME");
            PlayerPrefs.Save();
            return;
        }
        if(Experiments.D0Ftue == 0)
        {
            if (Runtime.HowToPlayV4Flow == 1)
            {
                UIController.instance.ShowHowToPlayScreen(Util.CurScreen, false);
            }
            else if (Experiments.NextGameAutoPopup != 0 && Runtime.PickOpponent == 1)
            {
                PSScreenManager.ShowScreen<PickOpponentV2>();
            }
            else
            {
                PSScreenManager.ShowScreen<FtueListScreen>();
            }
        }
        else
        {
            PSScreenManager.ShowScreen<FtueListScreen>();
        }
    }

    public static void DismissFtueForOldUser()
    {
        PlayerPrefs.SetInt("FB_OLD_USER", 1);
        PlayerPrefs.Save();
        instance.HideFTUE();
    }

    public bool IsFTUEVisible() => PSScreenManager.IsTopBaseScreenOfType(typeof(FtueListScreen));

    /// <summary>
    /// Hides the ftue popup
    /// </summary>
    public void HideFTUE()
    {
        PlayerPrefs.DeleteKey("FTUE_MID_RESUME");
        PlayerPrefs.Save();

        ftue = false;
        ftueStarted = false;

        if (IsFTUEVisible())
        {
            PSScreenManager.GetTopMostBaseScreen()?.CheckHide();
        }
    }

    /// <summary>
    /// Will get called when empty game complete so clean up FTUE varaibles
    /// </summary>
    public void FTUEVar4GameComplete(bool showMpListScreen = false)
    {
        ftueGameStarted = false;
        // Prepare and store the values in playerprefs
        PlayerPrefs.DeleteKey("FTUE_MID_RESUME");
        ftue = false;
        ftueStarted = false;
        // The invite flag is read before it is cleared, so the next-game panel can trigger once
        // for that user.
        if (isDlinkInviteUser)
        {
            autoTriggerNewNextPanel = true;
        }
        isDlinkInviteUser = false;
        PlayerPrefs.DeleteKey("FTUE_VAR_4_GAME_ID");
        PlayerPrefs.DeleteKey("FTUE_VAR_4_REFID");
        PlayerPrefs.Save();

        if(GameController.data != null)
        {
            EnableAllUITilesAfterFTUE();
            GameBoardBottomHUD.instance.EnableButtonsAfterFTUE();
            // A pending automatic next-game panel is cancelled, so it cannot open over the
            // end-of-tutorial flow.
            if (GameController.data.IsInvoking("AutoTriggerNextGamePanel"))
            {
                GameController.data.CancelInvoke("AutoTriggerNextGamePanel");
            }
            DestroyBoardGhostTiles();
        }
        if (showMpListScreen)
        {
            UIController.instance.ShowMultipleGameScreen();
        }
    }

    /// <summary>
    /// This is to handle case from the report, where 1000 game screen did not get shown
    /// and we find the opponent button interactable and no fade effect, so disable GC.data
    /// and show this screen 
    /// </summary>
    public void ShowOpponentScreenFtueVar4()
    {
        // Screen 3 with live game data means the board is still showing, so it is hidden and the
        // menu camera and canvas restored before the list screen.
        if (Util.CurScreen == 3 && GameController.data != null)
        {
            UIController.instance.scrabblePrefab.SetActive(false);
            UIController.instance.mainCamera.SetActive(true);
            UIController.instance.mainCanvas.SetActive(true);
        }
        PSScreenManager.ShowScreen<FtueListScreen>();
    }

    /// <summary>
    /// Will be used for resume FTUE screen or not
    /// </summary>
    /// <returns></returns>
    public static bool IsFtueComplete()
    {
        return !ftue;
    }

    /// <summary>
    /// Getter of checkpoint value for ftue
    /// </summary>
    /// <returns></returns>
    public static int GetCheckPointValueForFtue()
    {
        // WARNING :: DO NOT CHANGE TO PlayerPrefsIntCached FOR THIS KEY
        if (PlayerPrefs.HasKey("FTUE_MID_RESUME"))
        {
            return PlayerPrefs.GetInt("FTUE_MID_RESUME");
        }
        // With no stored checkpoint, the value reads as -1, the invite-user checkpoint.
        return CHECKPOINT_VALUE_DL_INVITE_USER;
    }

    /// <summary>
    /// Setter for checkpoint value
    /// </summary>
    /// <param name="value"></param>
    public static void SetCheckPointValueForFtue(int value)
    {
        // WARNING :: DO NOT CHANGE TO PlayerPrefsIntCached FOR THIS KEY
        PlayerPrefs.SetInt("FTUE_MID_RESUME", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Tile placement error property
    /// </summary>
    public bool TilePlacementError
    {
        get
        {
            return tilePlacementError;
        }
        set
        {
            Logger.Log(0, "Tile placement error :" + value.ToString());
            tilePlacementError = value;
        }
    }

    /// <summary>
    /// RunGhostTileAnimation property
    /// </summary>
    public bool RunGhostTileAnimation
    {
        get
        {
            return runGhostTileAnimation;
        }
        set
        {
            // Turning the animation off stops the coroutines, kills the current tween and puts the
            // ghost and rack tiles back, so nothing is left half-scaled.
            if (value == false)
            {
                StopAllCoroutinesForFTUE();
                tweener.Kill();
                ResetGhostAndUITile();
            }
            runGhostTileAnimation = value;
        }
    }

    /// <summary>
    /// Tiles placed property
    /// </summary>
    public int TilesPlaced
    {
        get
        {
            return tilesPlaced;
        }
        set
        {
            tilesPlaced = value;

            // On a placement error the tile enabling is skipped and only the second half of the
            // hint (move and fade) is replayed.
            if (!tilePlacementError)
            {
                // If checkpoint is 2 , we disable all the board slots except target slot id
                if (GetCheckPointValueForFtue() == 2)
                {
                    Logger.Log(0, "Disabling all the board slots except target slot id");
                }

                // After the first correct tile at checkpoint 2 the camera is locked and set to a
                // fixed position and size, so the hint slot stays in view.
                if (tilesPlaced == 1 && GetCheckPointValueForFtue() == 2)
                {
                    cameraBlockedForFTUE = true;
                    GameController.data.ToggleCamera(false);
                    CameraScale.instance.enabled = false;
                    CameraScale.instance.transform.position = new Vector3(0f, -1.21f, -10f);
                    CameraScale.instance._camera.orthographicSize = 9.38f;
                }
                else
                {
                    // From the second tile on, the animation is stopped and restarted after a
                    // four-second pause instead of straight away.
                    if (tilesPlaced >= 2)
                    {
                        Logger.Log(0, "Setting ghost tile anim to false..");
                        RunGhostTileAnimation = false;
                        if (IsInvoking(METHOD_START_GHOST_TILE_ANIM))
                        {
                            CancelInvoke(METHOD_START_GHOST_TILE_ANIM);
                        }
                        Invoke(METHOD_START_GHOST_TILE_ANIM, TIME_TO_INVOKE_GHOST_TILE_ANIM);
                    }
                }

                StopAllCoroutinesForFTUE();
                // At checkpoint 3 the rack is left alone once this user made the last move,
                // because it is not their turn to place.
                if (GetCheckPointValueForFtue() != 3 || GameController.currentGame.LastPlayedBy != UserWrapper.SyncId)
                {
                    InitUiTilesForFTUE();
                }
            }
            else
            {
                StopAllCoroutinesForFTUE();
                RunGhostTileAnimation = true;
                StartCoroutine(IENUMERATOR_PLAY_HALF_GHOST_TILE_ANIMATION);
            }
        }
    }

    private void StartGhostTileAnim()
    {
        InitUiTilesForFTUE();
        Logger.Log(0, "Setting the ghost tile animation to run");
    }

    #endregion INITS

    #region GETTERS AND SETTERS

    /// <summary>
    /// Getter function to get the ui tile id to enable on ftue
    /// </summary>
    /// <returns></returns>
    private int GetTileIdForInviteDeepLinkUser()
    {
        // A tile id already known for the invite user wins; -1 means it is not known yet and must
        // be worked out from the chosen move.
        if (this.deepLinkTileId != CHECKPOINT_VALUE_DL_INVITE_USER)
        {
            return this.deepLinkTileId;
        }

        //We are the opponent in dlink case where we have to play second, so same code as fgs
        Logger.Log(0, "Getting tile id to enable..");
        var rack = GameController.currentGame.Rack;
        var word = dlInviteUserMove.Word;
        // Board index is row-major: X is the row and Y the column, so on a 15-wide grid X = 6, Y =
        // 8 gives 6 * 15 + 8 = 98.
        var boardLetterPos = (dlInviteUserMove.X * GameController.currentGame.GridDim) + dlInviteUserMove.Y;
        string boardLetter = string.Empty;
        BoardSlot bsComponent = GameController.data.BoardSlots[boardLetterPos].GetComponent<BoardSlot>();
        BoardTile boardTileComponent = bsComponent.GetComponentInChildren<BoardTile>();
        bool isLetterOnBoard = false;
        // With no tile at the move's start slot, the first letter of the word is the one to play;
        // with a tile there, the first word letter found in the rack is used instead.
        if (boardTileComponent == null)
        {
            boardLetter = word[0].ToString();
            isLetterOnBoard = false;
        }
        else
        {
            boardLetter = boardTileComponent.letter.ToString();
            isLetterOnBoard = true;
        }
        string letterInRack = string.Empty;
        for (int i = 0; i < word.Length; i++)
        {
            if (isLetterOnBoard)
            {
                /// WARNING : There can be a case when we dont find the character to place while
                /// we have it in our deck.
                if (rack.Contains(word[i].ToString().ToUpper()))
                {
                    letterInRack = word[i].ToString().ToUpper();
                    break;
                }
            }
            else if (rack.Contains(boardLetter.ToUpper()) && word[i].ToString().ToUpper() == boardLetter.ToUpper())
            {
                letterInRack = word[i].ToString().ToUpper();
                break;
            }
        }
        // Returns -1 when the rack lacks the chosen letter; callers treat -1 the same as the
        // "unknown" checkpoint value and skip the hint.
        int returnVal = -1;
        if (rack.Contains(letterInRack))
        {
            Logger.Log(0, "Rack has the letter for ghost tile.");
            returnVal = rack.IndexOf(letterInRack);
        }
        return returnVal;
    }

    /// <summary>
    /// Tile id to enable property
    /// </summary>
    public int TileIdToEnable
    {
        get
        {
            // Invite users are checked before the checkpoint branches because their stored
            // checkpoint is -1, which none of the numbered branches handle.
            int checkPointValue = GetCheckPointValueForFtue();
            if (isDlinkInviteUser)
            {
                return GetTileIdForInviteDeepLinkUser();
            }
            else
            {
                // On turn 3, when this user played last, there is no tile to hint at, so -1 stops
                // the hint instead of throwing below.
                if (GameController.currentGame.TurnCount == 3 && GameController.currentGame.LastPlayedBy == UserWrapper.SyncId)
                {
                    Logger.LogWarning(0, "Wrong Tile Id.. FTUE checkpoint: " + checkPointValue + ",  TurnCount : " + GameController.currentGame.TurnCount + ", Last PlayedBy : " + GameController.currentGame.LastPlayedBy);
                    return -1;
                }
                else if (checkPointValue == 2 && !tilePlacementError)
                {
                    // Rack slots are hinted in order starting at slot 2: with 0 tiles placed slot
                    // 2 is lit, after 1 placed slot 3, and so on.
                    return START_TILE_ID_CHECKPOINT_FGS + TilesPlaced;
                }
                else if (!tilePlacementError && checkPointValue == 3)
                {
                    return START_TILE_ID_CHECKPOINT_UFM + TilesPlaced;
                }
                else if (tilePlacementError && checkPointValue == 2)
                {
                    // After a placement error the count already includes the bad tile, so stepping
                    // back one re-hints the same slot that was just tried.
                    return START_TILE_ID_CHECKPOINT_FGS + (TilesPlaced - 1);
                }
                else if (tilePlacementError && checkPointValue == 3)
                {
                    return START_TILE_ID_CHECKPOINT_UFM + (TilesPlaced - 1);
                }
                else
                {
                    // Any other checkpoint and error combination is treated as an invalid state
                    // and raised as an exception.
                    PSUtil.ThrowException("Wrong Tile Id.. FTUE checkpoint: " + checkPointValue + ",  TurnCount : " + GameController.currentGame.TurnCount + ", Last PlayedBy : " + GameController.currentGame.LastPlayedBy);
                }
            }
            // Only reached for the non-throwing paths above that fall through; -1 means "no tile
            // to enable".
            return -1;
        }
    }

    /// <summary>
    /// Target slot id property
    /// </summary>
    public int TargetSlotId
    {
        get
        {
            return targetSlotId;
        }
        set
        {
            targetSlotId = value;
            if (GetCheckPointValueForFtue() == 2)
            {
                eligibleBoardSlots = GetEligibleBoardSlotsForFtueVar4();
            }
        }
    }

    /// <summary>
    /// Tweener property
    /// </summary>
    public Tween Tweener
    {
        get
        {
            return tweener;
        }
    }

    /// <summary>
    /// DontInitTiles property
    /// </summary>
    public bool DontInitTiles
    {
        get
        {
            return dontInitTiles;
        }
        set
        {
            dontInitTiles = value;
        }
    }

    /// <summary>
    /// FtueWordError property
    /// </summary>
    public bool FtueWordError
    {
        get
        {
            return ftueWordError;
        }
        set
        {
            ftueWordError = value;
        }
    }

    /// <summary>
    /// EligibleBoardSlots property
    /// </summary>
    public List<int> EligibleBoardSlots
    {
        get
        {
            return eligibleBoardSlots;
        }
        set
        {
            eligibleBoardSlots = value;
        }
    }

    #endregion GETTERS AND SETTERS

    /// <summary>
    /// This method will decide  which ui tile to enable and disable on the game screen.
    /// </summary>
    public void InitUiTilesForFTUE()
    {
        if (FtueGameStarted == true)
        {
            // TileIdToEnable is read several times below and recomputed each time; the invite-user
            // path rescans the board and rack on every read.
            if (TileIdToEnable == CHECKPOINT_VALUE_DL_INVITE_USER || dontInitTiles) return;

            int currentCheckPointValue = GetCheckPointValueForFtue();
            if (currentCheckPointValue == 2)
            {
                // Once the hint index passes the last tile for this checkpoint, the guided part is
                // over and the rack is left as it is.
                if (TileIdToEnable > LAST_TILE_ID_CHECKPOINT_1) return;
            }
            else if (currentCheckPointValue == 3)
            {
                if (TileIdToEnable > LAST_TILE_CHECKPOINT_2) return;
            }

            // Checkpoint 3 always begins by pointing at its fixed target slot before the first
            // tile is placed.
            if (currentCheckPointValue == 3 && tilesPlaced == 0)
            {
                TargetSlotId = TARGET_SLOT_ID_UFM;
            }

            int uiTilesCount = GameController.data.UITiles.Count;
            GameObject uiTile = null;
            for (int i = 0; i < uiTilesCount; i++)
            {
                uiTile = GameController.data.UITiles[i];
                if (i == TileIdToEnable)
                {
                    EnableTile(uiTile);
                }
                else
                {
                    DisableTile(uiTile);
                }
            }

            // A delayed restart is already pending from the TilesPlaced setter, so the animation
            // must not be started twice.
            if (IsInvoking(METHOD_START_GHOST_TILE_ANIM))
            {
                return;
            }

            RunGhostTileAnimation = true;
            ResetGhostAndUITile();

            StopAllCoroutinesForFTUE();
            StartCoroutine(IENUMERATOR_PLAY_GHOST_TILE_ANIMATION);
        }
    }

    /// <summary>
    /// Resets the ghost tile to original position
    /// </summary>
    public void ResetGhostAndUITile()
    {
        // The ghost is hidden and moved back over its rack slot so the next Stage2 starts from the
        // right place.
        if (ghostTile != null)
        {
            ghostTile.SetActive(false);

            if (TileIdToEnable != CHECKPOINT_VALUE_DL_INVITE_USER)
            {
                ghostTile.transform.SetParent(originalTile.transform.parent);
                ghostTile.transform.position = GameController.data.UITileSlots[TileIdToEnable].transform.position;
                ghostTile.transform.localScale = Constants.VECTOR3_TILE_SIZE_NORMAL;
            }
        }

        int uiTilesCount = GameController.data.UITiles.Count;
        for (int i = 0; i < uiTilesCount; i++)
        {
            GameController.data.UITiles[i].transform.localScale = Constants.VECTOR3_TILE_SIZE_NORMAL;
        }
    }

    public void DisableTile(GameObject uiTile)
    {
        // Only the last child is checked, so the black cover must stay the last sibling for it to
        // be found again and not added twice.
        GameObject child = uiTile.transform.GetChild(uiTile.transform.childCount - 1).gameObject;
        if (child == null || !child.CompareTag(TAG_BLACK_EMPTY_TILE))
        {
            child = Instantiate(emptyImage, uiTile.transform);
        }
        child.transform.SetAsLastSibling();
        child.SetActive(true);
        uiTile.GetComponent<BoxCollider2D>().enabled = false;
    }
    
    private void EnableTile(GameObject uiTile)
    {
        uiTile.GetComponent<BoxCollider2D>().enabled = true;
        // The collider is enabled first so the tile can be dragged even when no cover is found to
        // remove.
        GameObject child = uiTile.transform.GetChild(uiTile.transform.childCount - 1).gameObject;
        if (child != null && child.CompareTag(TAG_BLACK_EMPTY_TILE))
        {
            Destroy(child);
        }
    }
    private IEnumerator PlayGhostTileAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        // The loop ends when the flag is cleared or there is no tile to hint; the stages also bail
        // out on -1 for a mid-loop change.
        while (RunGhostTileAnimation && TileIdToEnable != CHECKPOINT_VALUE_DL_INVITE_USER)
        {
            yield return StartCoroutine(IENUMERATOR_STAGE_1);
            yield return StartCoroutine(IENUMERATOR_STAGE_2);
            yield return StartCoroutine(IENUMERATOR_STAGE_3);
        }
    }

    private IEnumerator PlayHalfGhostTileAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        while (RunGhostTileAnimation)
        {
            yield return StartCoroutine(IENUMERATOR_STAGE_2);
            yield return StartCoroutine(IENUMERATOR_STAGE_3);
        }
    }

    private IEnumerator Stage1()
    {
        originalTile = GameController.data.UITiles[TileIdToEnable];
        originalTile.transform.SetAsLastSibling();

        currentScale = Constants.VECTOR3_TILE_SIZE_NORMAL;
        // The rack tile grows to 1.4 times its normal size over one second to draw the eye before
        // the ghost copy leaves it.
        tweener = originalTile.transform.DOScale(currentScale * 1.4f, 1.0f);
        largeScale = currentScale * 1.4f;

        yield return tweener.WaitForCompletion();
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator Stage2()
    {
        if (TileIdToEnable == CHECKPOINT_VALUE_DL_INVITE_USER)
        {
            yield break;
        }
        if (ghostTile != null)
        {
            ghostTile.SetActive(true);
            ghostTile.transform.SetParent(originalTile.transform.parent);
            ghostTile.transform.position = GameController.data.UITileSlots[TileIdToEnable].transform.position;
            ghostTile.transform.localScale = largeScale;
        }
        else
        {
            // The ghost is made once by cloning the hinted rack tile and reused; a CanvasGroup is
            // added for fading and its collider turned off so it cannot be dragged.
            ghostTile = Instantiate(originalTile, originalTile.transform.parent);
            ghostTile.AddComponent<CanvasGroup>();
            ghostTile.GetComponent<BoxCollider2D>().enabled = false;
        }


        ghostTile.transform.SetAsLastSibling();
        ghostTile.GetComponent<CanvasGroup>().alpha = 0.4f;

        InitGhostTile();

        // This shrink tween is started but not awaited; tweener is then replaced, so only the
        // ghost's one-second move is waited on.
        tweener = originalTile.transform.DOScale(currentScale, 1.0f);

        // Ghost tile movement to target slot
        tweener = ghostTile.transform.DOMove(GameController.data.BoardSlots[targetSlotId].transform.position, 1.0f);

        yield return tweener.WaitForCompletion();
    }
    
    private void InitGhostTile()
    {
        var uiTile = GameController.data.UITiles[TileIdToEnable].GetComponent<UITile>();
        if (uiTile != null)
        {
            // Children 2 and 3 of the tile are expected to hold the letter and score text; the
            // copy is refreshed because the ghost may have been cloned from another tile.
            ghostTile.transform.GetChild(2).GetComponent<TMP_Text>().text = uiTile.letterString.text;
            ghostTile.transform.GetChild(3).GetComponent<TMP_Text>().text = uiTile.LetterScoreText;
        }
    }

    private IEnumerator Stage3()
    {
        if (TileIdToEnable == CHECKPOINT_VALUE_DL_INVITE_USER)
        {
            yield break;
        }

        currentScale = ghostTile.transform.localScale;

        float tileShrinkPercentage = 0f;
        // The ghost shrinks to fit a board slot; how much depends on the camera. With the locked
        // checkpoint-2 camera it reaches half size, so a 1.4 scale ends at 0.7.
        if (cameraBlockedForFTUE && GetCheckPointValueForFtue() == 2)
        {
            tileShrinkPercentage = 0.5f;
        }
        else if (CameraScale.instance.zoomed)
        {
            // Zoomed in camera looks bigger
            tileShrinkPercentage = 0.65f;
        }
        else
        {
            // Zoomed out camera looks smaller
            tileShrinkPercentage = 0.35f;
        }

        tweener = ghostTile.transform.DOScale(currentScale * tileShrinkPercentage, 0.5f);
        // The scale tween runs alongside; only the fade to half opacity over 1.5 seconds is
        // awaited, then a one-second fade to invisible.
        tweener = ghostTile.GetComponent<CanvasGroup>().DOFade(0.5f, 1.5f);

        yield return tweener.WaitForCompletion();
        tweener = ghostTile.GetComponent<CanvasGroup>().DOFade(0f, 1f);
        yield return tweener.WaitForCompletion();
    }

    /// <summary>
    /// This function is special function which is looks to play first move for 
    /// ftue variation 3.
    /// 
    /// We have found out that if do it this way, it is much better than the one
    /// which we were doing earlier.
    /// 
    /// We have decided to use this move. Bot play move will simulate the complete
    /// move of the bot, whereas we don't need it for this move as GPR is already set.
    /// So it's just sending the move and using only that part for the complete move simulation
    /// </summary>
    private Move GetBotMoveForFtue()
    {
        // A fixed first move: "lover" starting at row 6, column 8, scored 10.
        return new Move()
        {
            X = 6,
            Y = 8,
            Word = "lover",
            Score = 10
        };
    }

    private void PlayBotMoveForFtueVar4()
    {
        GameController.data.PlayBotMove(GetBotMoveForFtue());
    }

    /// <summary>
    /// This function enables dark tile of all board slots
    /// </summary>
    public void EnableAllBoardSlots()
    {
        for (int i = 0, count = GameController.data.BoardSlots.Count; i < count; i++)
        {
            // Slots holding newly placed letters keep their completed state; all other slots are
            // reset.
            if (!GameController.data.NewLetterIds.Contains(i))
            {
                GameController.data.BoardSlots[i].GetComponent<BoardSlot>().completed = false;
            }
        }
    }

    /// <summary>
    /// Stop all coroutines invoked for ftue
    /// </summary>
    public void StopAllCoroutinesForFTUE()
    {
        // Coroutines were started by name, so they must be stopped by the same names.
        StopCoroutine(IENUMERATOR_PLAY_GHOST_TILE_ANIMATION);
        StopCoroutine(IENUMERATOR_PLAY_HALF_GHOST_TILE_ANIMATION);
        StopCoroutine(IENUMERATOR_STAGE_1);
        StopCoroutine(IENUMERATOR_STAGE_2);
        StopCoroutine(IENUMERATOR_STAGE_3);
    }

    #region Greenhilight for ftue variation 4

    /// <summary>
    /// This will add green highlight for ftue variation 4
    /// </summary>
    public void ShowGreenHighlightForFTUEVar4()
    {
        GameObject tilePlacedOnBoard = null;
        foreach (int tileIndex in GameController.data.NewLetterIds)
        {
            tilePlacedOnBoard = GameController.data.BoardSlots[tileIndex].GetComponent<BoardSlot>().GetComponentInChildren<BoardTile>().gameObject;
            InstantiateGreenHighlight(tilePlacedOnBoard);
        }
    }

    /// <summary>
    /// Instanitate green highliht prefab
    /// </summary>
    /// <param name="boardTile"></param>
    private void InstantiateGreenHighlight(GameObject boardTile)
    {
        GameObject greenHighlight = Instantiate(greenHighlightPrefab, boardTile.transform);
        greenHighlight.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Destroys green highlgiht when exchange happens
    /// </summary>
    public void DestroyGreenHighlight()
    {
        GameObject tilePlacedOnBoard;
        GameObject lastChild;
        foreach (int tileIndex in GameController.data.NewLetterIds)
        {
            tilePlacedOnBoard = GameController.data.BoardSlots[tileIndex].GetComponent<BoardSlot>().GetComponentInChildren<BoardTile>().gameObject;
            lastChild = tilePlacedOnBoard.transform.GetChild(tilePlacedOnBoard.transform.childCount - 1).gameObject;
            // Only a highlight that is the last child is removed; anything added to the tile after
            // the highlight hides it from this check.
            if (lastChild != null && lastChild.CompareTag(TAG_GREEN_HIGHLIGHT))
            {
                Destroy(lastChild);
            }
        }
    }

    #endregion Greenhilight for ftue variation 4

    #region Board Ghost Tiles

    List<GameObject> boardGhostTileList = new List<GameObject>();

    /// <summary>
    /// Any other checkpoint leaves the word empty, so no ghost tiles are made.
    /// </summary>
    public void ShowBoardGhostTiles(int checkPointValue = -1)
    {
        string word = string.Empty;
        int startBoardSlotIndex = -1;
        bool isAcross = true;
        // Checkpoint 2 spells WORD across from slot 112 and checkpoint 3 spells ING from slot 116.
        // Down words step one grid width per letter, so on a 15-wide grid from slot 98 the slots
        // are 98, 113, 128.
        if (checkPointValue == 2)
        {
            word = "WORD";
            startBoardSlotIndex = TARGET_SLOT_ID_FGS;
            isAcross = true;
        }
        else if (checkPointValue == 3)
        {
            word = "ING";
            startBoardSlotIndex = TARGET_SLOT_ID_UFM;
        }
        else if (checkPointValue == CHECKPOINT_VALUE_DL_INVITE_USER)
        {
            word = dlInviteUserMove.Word.ToUpper();
            startBoardSlotIndex = dlInviteUserMove.X * GameController.currentGame.GridDim + dlInviteUserMove.Y;
            Logger.Log(0, "is move horizontal : " + dlInviteUserMove.IsAcross);
            isAcross = dlInviteUserMove.IsAcross;
        }
        Logger.Log(0, "Is Across:" + isAcross);

        GameObject ghostTile = null;
        GameObject target = null;
        for (int i = 0; i < word.Length; i++)
        {
            if (isAcross)
            {
                target = GameController.data.BoardSlots[startBoardSlotIndex + i].gameObject;
            }
            else
            {
                target = GameController.data.BoardSlots[startBoardSlotIndex + i * GameController.currentGame.GridDim].gameObject;
            }
            ghostTile = Instantiate(boardGhostTilePrefab);
            boardGhostTileList.Add(ghostTile);
            ghostTile.transform.SetParent(target.transform);
            ghostTile.transform.SetAsLastSibling();
            ghostTile.transform.localPosition = Constants.VECTOR3_ZERO;
            ghostTile.transform.GetChild(0).GetComponent<TextMesh>().text = word[i].ToString();
        }    
    }

    public void DestroyBoardGhostTiles()
    {
        for (int i = 0, ghostTilesCount = boardGhostTileList.Count; i < ghostTilesCount; i++)
        {
            if (boardGhostTileList[i] != null)
            {
                Destroy(boardGhostTileList[i]);
            }
        }
        boardGhostTileList.Clear();
    }

    public void DestroyGhostTile()
    {
        Destroy(ghostTile);
    }

    #endregion Board Ghost Tiles

    /// <summary>
    /// Tile id to enable for deep link invite users, when already known
    /// </summary>
    int deepLinkTileId = CHECKPOINT_VALUE_DL_INVITE_USER;

    #region Movement Ghost Anim Utilized getters

    /// <summary>
    /// Computes words for ftue in dlink invite users, so that it will help to get
    /// the appropriate tile id
    /// </summary>
    public Move dlInviteUserMove = null;
    /// <summary>
    /// Picks the hint move for an invite-link player: keeps generated moves of four or more letters
    /// with a word score of at least 110, then takes the first one the set yields and lays its
    /// ghost tiles on the board. If nothing qualifies, dlInviteUserMove keeps its earlier value,
    /// which may be null.
    /// </summary>
    private void ComputeMoveForDLInviteUser()
    {
        string temp = GameController.currentGame.GetOpponentInfo()["wi"];
        Logger.Log(0, " temp is:  " + temp);
        string[] wordCombs = temp.Split('$');
        bool selectedWordDir = false;
        HashSet<Move> moveDict = new HashSet<Move>();
        List<Move> possibleMoves = GameController.currentGame.GeneratePossibleMoves(GameController.currentGame.Rack, 500);
        foreach (Move move in possibleMoves)
        {
            // The dictionary lookup uses the lower-cased word; a generated word missing from
            // ScoreDictMap throws here and stops the whole computation.
            int wScore = WordListManager.ScoreDictMap[move.Word.ToLower()];
            Logger.Log(0, "wScore for word : " + move.Word + " is: " + wScore + " :isAcross " + move.IsAcross + " X :" + move.X + " Y : " + move.Y);
            // selectedWordDir starts false and is never changed, so only moves with IsAcross true
            // pass this filter.
            if (selectedWordDir != move.IsAcross && move.Word.Length >= 4 && wScore >= 110)
            {
                moveDict.Add(move);
                Logger.Log(0, move.Word + " : " + move.IsAcross + " : " + move.Score + " : ");
            }
        }
        Logger.Log(0, "Words inside the outcome list are: " + moveDict.Count);

        // HashSet has no defined order, so "first" here is whichever move enumeration returns
        // first, not the highest-scoring one.
        foreach (Move obj in moveDict)
        {
            dlInviteUserMove = obj;
            break;
        }

        if (dlInviteUserMove != null)
        {
            Logger.Log(0, "Selected move is:" + dlInviteUserMove.Word + " : " + dlInviteUserMove.IsAcross + " : " + dlInviteUserMove.Score + " : ");
        }
        ShowBoardGhostTiles(CHECKPOINT_VALUE_DL_INVITE_USER);
    }
    #endregion Movement Ghost Anim Utilized getters

    #region SHINY TILES

    /// <summary>
    /// Gets all eligible board slots for shiny tiles
    /// </summary>
    private List<int> GetEligibleBoardSlotsForFtueVar4()
    {
        List<int> boardIndexes = new List<int>();

        int targetSlot = targetSlotId;
        int boardSlotIndex = targetSlotId;
        int row = boardSlotIndex / GameController.currentGame.GridDim;
        int col = boardSlotIndex % GameController.currentGame.GridDim;
        int indexToEnable;
        int tempRow;
        int tempCol;
        // Collects the square around the target slot out to the box size, clipped at the board
        // edges. With size 1 that is up to 9 slots; a corner slot gives 4.
        for (int i = 1; i <= BOX_SIZE_FOR_ENABLED_BOARD_SLOTS; i++)
        {
            for (int j = -i; j <= i; j++)
            {
                tempRow = row + j;
                //rows
                if (tempRow >= 0 && tempRow < GameController.currentGame.GridDim)
                {
                    for (int k = -i; k <= i; k++)
                    {
                        tempCol = col + k;
                        //cols
                        if (tempCol >= 0 && tempCol < GameController.currentGame.GridDim)
                        {
                            indexToEnable = (tempRow * GameController.currentGame.GridDim) + tempCol;
                            // Rings overlap as i grows, so duplicates are skipped.
                            if (!boardIndexes.Contains(indexToEnable))
                            {
                                boardIndexes.Add(indexToEnable);
                            }
                        }
                    }
                }
            }
        }
        return boardIndexes;
    }
    #endregion SHINY TILES

    #region Keep tiles away from placing on board

    /// <summary>
    /// Disables all the tiles so that they cannot be placed on the board
    /// </summary>
    private void DisableAllUITilesForFTUE()
    {
        int uiTilesCount = GameController.data.UITiles.Count;
        GameObject uiTile = null;

        for (int i = 0; i < uiTilesCount; i++)
        {
            uiTile = GameController.data.UITiles[i];
            DisableTile(uiTile);
        }
    }

    /// <summary>
    /// Enables all ui tiles after FTUE is over
    /// </summary>
    private void EnableAllUITilesAfterFTUE()
    {
        int uiTilesCount = GameController.data.UITiles.Count;
        GameObject uiTile = null;

        for (int i = 0; i < uiTilesCount; i++)
        {
            uiTile = GameController.data.UITiles[i];
            EnableTile(uiTile);
        }
    }
    #endregion Keep tiles away from placing on board
}
