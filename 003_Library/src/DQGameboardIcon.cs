/*
 * Controls the daily quest icon on the gameboard. It picks the sprite on enable, shows a jewel
 * while quests are unclaimed, and on a tap opens the quest center or the daily quest popup. When
 * conditions allow, Init starts a repeating check that can play a pulse animation; OnDisable
 * cancels the pending invokes.
 */
using System.Collections;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class DQGameboardIcon : MonoBehaviour
{
    public GameObject jewelNotif;
    /// <summary>
    /// Set by a tap and cleared by JewelAnimator when it sees the flag, which ends the pulse loop.
    /// </summary>
    private bool _isClicked = false;
    private bool isUserTurn;

    private void OnEnable()
    {
        // The sprite asset and its bundle depend on whether events are enabled.
        if (EventsDataManager.IsEventsEnabled)
        {
            GetComponent<WELREREN.WELRERENImage>().sprite =
                (Sprite)WarsAssetLoader.LoadAsset(this.gameObject, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
                    "Icon.Quest.Filled", "home");
        }
        else
        {
            GetComponent<WELREREN.WELRERENImage>().sprite =
                (Sprite)WarsAssetLoader.LoadAsset(this.gameObject, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
                    "DailyQuestIcon", "gameboard");
        }
    }

    public void Init()
    {
        if (!CameraScale.instance.zoomed && PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardScreen)) && Experiments.QcAnimation == 1) {
            if (!TileCheck()) {
                TriggerQuestCenterAnimation.UpdateDataQuestCenter();
                // The first check runs after 1 s and then every PspnTileNoInteraction seconds
                // until OnDisable cancels it.
                InvokeRepeating(nameof(CheckAndShowAnimation), 1.0f, TriggerQuestCenterAnimation.PspnTileNoInteraction);
            }
        }
    }

    private void CheckAndShowAnimation()
    {
        if(TriggerQuestCenterAnimation.CheckTriggers() && TriggerQuestCenterAnimation.CheckEligibility() && TriggerQuestCenterAnimation.Surfacing())
        {
            Invoke(nameof(PlayAnimation), 1.0f);
        }
    }

    private bool TileCheck()
    {
        WellaLor.TweenedScreen lastScreen = PSScreenManager.GetTopMostTweenedScreen();

        // && binds tighter than ||, so this is true when the top screen is a gameboard with a
        // popup open, or whenever uiTouched is set.
        if (lastScreen.GetType() == typeof(GameboardScreen) && (lastScreen as GameboardScreen).AreAnyPopupsOpen()
                                                            || GameController.data.uiTouched)
        {
            return true;
        }

        return false;
    }

    private void PlayAnimation()
    {
        StartCoroutine(JewelAnimator(TriggerQuestCenterAnimation.PspnQuestCenterAnimShakes, 1.0f));
    }

    public void ButtonClicked()
    {
        SoundController.data.playTap();
        if (!Game.HasSeenFTUE("dq"))
        {
                Game.AddToFtueSeenList("dq");
        }

        _isClicked = true;
        // The same 0.8 scale the animator loop restores when it stops early.
        gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0f);
        Track.TrackCounter("game", GameController.currentGame.GameId, "daily_quest", "", "", "", "", "", "");

        if (DailyQuestsManager.AreDailyQuestsComplete())
        {
            UIController.instance.ShowQuestCenterScreen();
        }
        else
        {
            PSScreenManager.ShowPopupImmediate<DailyQuestsGameboardPopupVar1>();
        }
    }

    private void Update()
    {
        if (jewelNotif != null)
        {
            // Polled every frame, so the jewel follows the unclaimed state directly.
            jewelNotif.SetActive(DailyQuestsManager.AreDailyQuestsUnclaimed());
        }
    }

    private IEnumerator JewelAnimator(int n, float time)
    {
        while (n > 0)
        {
            // Counts as the user's turn when someone else played last; this is checked again
            // before every pulse.
            isUserTurn = GameController.currentGame.LastPlayedBy != UserWrapper.SyncId;

            if (_isClicked || TileCheck() || !isUserTurn)
            {
                _isClicked = false;
                gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0f);
                yield break;
            }

            GetComponent<Animator>().enabled = true;
            GetComponent<Animator>().Play("JewelPulseAnimationGameBoard");
            // Each pulse takes about 2 s plus time seconds of pause, so n = 3 and time = 1 give
            // about 9 s.
            yield return new WaitForSeconds(2.001f);
            GetComponent<Animator>().enabled = false;
            yield return new WaitForSeconds(time);
            n--;
        }
    }

    private void OnDisable()
    {
        // Stopping the animator and cancelling both name-based invokes keeps the check and the
        // delayed play from firing while the icon is disabled.
        GetComponent<Animator>().enabled = false;
        if (IsInvoking(nameof(CheckAndShowAnimation)))
        {
            CancelInvoke(nameof(CheckAndShowAnimation));
        }
        if (IsInvoking(nameof(PlayAnimation)))
        {
            CancelInvoke(nameof(PlayAnimation));
        }
    }
}
