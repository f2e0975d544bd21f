/*
 * Plays the solo-play bot's turn animation. PostShow picks head, body and antenna sprites by
 * level, plays a clip on animationPanel that calls CheckHide when it ends, pauses the game, marks
 * a bot move, and shows "<bot name> is thinking..." in the top HUD. Raising the static
 * onFinishCloseAnimationPanel also hides the popup early. DoBeforeHide clears the pause and bot
 * flags, sets wordAnimInProgress, cancels the placed letters and moves SpellTestButton back to
 * last sibling.
 */
using System;
using WELREREN;
using System.Collections.Generic;
using UnityEngine;

public class SoloPlayAnimationPopup : WellaLor.PopupScreen
{
    #region GAMEOBJECT REFERENCES

    [SerializeField] private AnimationClip soloPlayAnimation;
    [SerializeField] private GameObject animationPanel;
    [SerializeField] private SpriteRenderer headSprite;
    [SerializeField] private SpriteRenderer bodySprite;
    [SerializeField] private SpriteRenderer antennaSprite;
    [SerializeField] private GameObject soloSleepingAnimation;

    #endregion

    #region FIELDS & PROPERTIES

    /// <summary>
    /// The three lists are indexed in parallel with one index chosen in PostShow, so each list
    /// needs at least as many entries as that index can reach.
    /// </summary>
    public readonly List<string> HeadAssetNames = new List<string>{
            "Head_1",
            "Head_2",
            "Head_3",
            "Head_4",
            "Head_5",
    };

    public readonly List<string> BodyAssetNames = new List<string>{
            "Bod_1",
            "Bod_2",
            "Bod_3",
            "Bod_4",
            "Bod_5",
    };

    public readonly List<string> AntennaAssetNames = new List<string>{
            "Ant_1",
            "Ant_2",
            "Ant_3",
            "Ant_4",
            "Ant_5",
    };

    /// <summary>
    /// Static: an instance subscribes in Awake and unsubscribes in OnDisable, and raising the event
    /// calls CheckHide on the subscribed instances.
    /// </summary>
    public static Action onFinishCloseAnimationPanel;

    public static void RaiseOnFinishCloseAnimationPanel()
    {
        onFinishCloseAnimationPanel?.Invoke();
    }

    #endregion

    #region EVENT FUNCTIONS

    private void Awake()
    {
        onFinishCloseAnimationPanel += OnFinishCloseAnimationPanel;
    }

    private void OnEnable()
    {
        // Moving to first sibling draws this popup behind later siblings. SpellTestButton is then
        // also moved first, and DoBeforeHide sends it back to last.
        transform.SetAsFirstSibling();
        if (SpellTestButton.instance != null)
        {
            SpellTestButton.instance.transform.SetAsFirstSibling();
        }
    }

    public override void PostShow()
    {
        // A level of zero or below is treated as level 1, so the index below is never negative.
        int clampedColorFactor = SoloPlayManager.ManagerData.CurrentLevel > 0 ? SoloPlayManager.ManagerData.CurrentLevel : 1;

        // With more than 5 levels, two levels share one look: level 7 gives ceil(3.5) = 4, which
        // picks "Head_4", "Bod_4" and "Ant_4", and level 1 gives ceil(0.5) = 1.
        if (SoloPlayManager.NumberOfLevels > 5)
        {
            int levelFactor = Mathf.CeilToInt(clampedColorFactor / 2f);
            levelFactor = Mathf.Max(1, levelFactor);
            levelFactor = Mathf.Min(levelFactor, SoloPlayManager.NumberOfLevels);

            headSprite.sprite = WarsAssetLoader.LoadAsset(headSprite.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, HeadAssetNames[(levelFactor - 1)], "soloplayanimation") as Sprite;
            bodySprite.sprite = WarsAssetLoader.LoadAsset(bodySprite.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, BodyAssetNames[(levelFactor - 1)], "soloplayanimation") as Sprite;
            antennaSprite.sprite = WarsAssetLoader.LoadAsset(antennaSprite.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, AntennaAssetNames[(levelFactor - 1)], "soloplayanimation") as Sprite;
        }
        else
        {
            // With 5 or fewer levels, the level picks its own entry directly, so level 3 uses
            // index 2.
            headSprite.sprite = WarsAssetLoader.LoadAsset(headSprite.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, HeadAssetNames[(clampedColorFactor - 1)], "soloplayanimation") as Sprite;
            bodySprite.sprite = WarsAssetLoader.LoadAsset(bodySprite.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, BodyAssetNames[(clampedColorFactor - 1)], "soloplayanimation") as Sprite;
            antennaSprite.sprite = WarsAssetLoader.LoadAsset(antennaSprite.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, AntennaAssetNames[(clampedColorFactor - 1)], "soloplayanimation") as Sprite;
        }

        animationPanel.SetActive(true);
        // The clip is played on animationPanel with this popup as owner, and the callback hides
        // the popup when the clip finishes.
        PlaySoloPlayAnimation(animationPanel, () =>
        {
            CheckHide();
        });

        // The bot flag and pause are set every time the popup shows, and only DoBeforeHide clears
        // them.
        GameController.data.BotMoveInProgress = true;
        GameController.data.paused = true;
        // The bot's display name is read from the "name" key of BotInfo.
        GameBoardTopHUD.RaiseOnLastPlayedWordChanged(SoloPlayManager.BotInfo["name"] + " is thinking...", true);
    }

    void PlaySoloPlayAnimation(GameObject animationPrefab, Action callback)
    {
        AnimationManager.Style.PlayAnimationClipOnGoAndDestroy(soloPlayAnimation, animationPrefab, gameObject, callback);
    }

    public void OnFinishCloseAnimationPanel()
    {
        CheckHide();
    }

    public override void DoBeforeHide()
    {
        GameController.data.paused = false;
        GameController.data.BotMoveInProgress = false;
        // wordAnimInProgress is set to true here, before the letters are cancelled.
        GameController.wordAnimInProgress = true;
        GameController.data.CancelLetters(false);

        if (SpellTestButton.instance != null)
        {
            SpellTestButton.instance.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Left empty so the hardware back button cannot skip the bot's turn animation.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    private void OnDisable()
    {
        onFinishCloseAnimationPanel -= OnFinishCloseAnimationPanel;
    }

    #endregion
}
