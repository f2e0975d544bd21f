/*
 * Shows a timed popup offering the player a special tile rack in the current game, paid for by a
 * rewarded ad or by coins. Init asks GameController for the rack, draws its tiles, picks the ad or
 * coin icon and starts a five second bar; when the bar fills, the static timer event hides the
 * popup. A tap stops the bar and either requests a rewarded ad, whose success delegate applies the
 * rack, or spends coins and applies the rack at once. Static flags and CanShowPopupOnGameboard let
 * other code decide when the popup may appear.
 */
using WellaLor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WELREREN;
using System;

/// <summary>
/// Represents the small popup to show for coin or ad watch for the special tile rack
/// </summary>
public class W2ETileRackGameAccept : PopupScreen
{
    [SerializeField]
    private GameObject[] tileRackArray;

    [SerializeField]
    private GameObject coinIcon;

    [SerializeField]
    private WELRERENText coinValue;

    [SerializeField]
    private GameObject watchAdIcon;

    [SerializeField]
    private WELRERENImage timerBar;

    [SerializeField]
    private WELRERENText rackText;

    /// <summary>
    /// True only while the progress bar coroutine runs; the tap handlers check it to decide whether
    /// to stop the bar.
    /// </summary>
    private bool timerIsRunning = false;
    private int specialTilerackIndex;
    private MultiPlayerGame mpGame;
    private string w2eTileRack = string.Empty;
    private W2ETileRackScriptableObject w2eScriptableObject;
    private const float PROGRESS_BAR_TIMER_VAR_1 = 5f;

    /// <summary>
    /// Static events shared by all instances. Each instance subscribes in Awake and unsubscribes in
    /// OnDestroy, so raising TimerEndCallback hides every live instance.
    /// </summary>
    public static Action TimerEndCallback, OnForceClose, ShowW2ETileRackPopup;

    public static void RaiseOnTimerEndCallback() => TimerEndCallback?.Invoke();
    public static void RaiseOnForceClose() => OnForceClose?.Invoke();
    public static void RaiseOnShowW2ETileRackPopup() => ShowW2ETileRackPopup?.Invoke();


    private void Awake()
    {
        TimerEndCallback += TimerEnd;
        OnForceClose += OnAdForceClosed;
    }

    /// <summary>
    /// Init with the current game
    /// </summary>
    /// <param name="parameters"></param>
    public void Init(params object[] parameters)
    {
        // With any other argument count, mpGame keeps its previous value, which must then already
        // be set.
        if (parameters.Length == 1)
        {
            mpGame = parameters[0] as MultiPlayerGame;
        }
        // Key is the rack index used for tracking, Value.Key holds the rack letters and
        // Value.Value the label text.
        KeyValuePair<int, KeyValuePair<string, string>> result = GameController.GetSpecialTileRack(mpGame);
        w2eTileRack = result.Value.Key;
        rackText.text = result.Value.Value;
        specialTilerackIndex = result.Key;
        PopulateTileRack();
        SetupIcon();
        // Started by name; StopAllCoroutines in the tap handlers still stops it.
        StartCoroutine("PlayProgressBarAnimation");
        Track.TrackCounter("dialog", mpGame.GameId, "", "change_rack_accept", "view", specialTilerackIndex.ToString(), "", "", "");
    }

    private void SetupIcon()
    {
        // Mode 2 prefers an ad and falls back to the coin price when no ad of any kind is loaded.
        // Every other mode shows only the ad icon.
        if (Experiments.W2ETileRackJoin == 2)
        {
            if (AdNetwork.IsVideoAdLoaded() || AdNetwork.IsVideoInterstitialLoaded() || AdNetwork.IsStaticInterstitialLoaded())
            {
                coinIcon.SetActive(false);
                watchAdIcon.SetActive(true);
            }
            else
            {
                watchAdIcon.SetActive(false);
                coinIcon.SetActive(true);
                coinValue.text = Runtime.W2ECoinValue.ToString();
            }
        }
        else
        {
            coinIcon.SetActive(false);
            watchAdIcon.SetActive(true);
        }
    }

    /// <summary>
    /// Called on button tap
    /// </summary>
    public void PopupClick()
    {
        // Stopping the bar and pinning it full keeps the timeout from closing the popup while the
        // ad or purchase proceeds.
        if (timerIsRunning)
        {
            StopAllCoroutines();
            timerBar.fillAmount = 1;
        }
        // The icon that SetupIcon made active decides the payment path.
        if (watchAdIcon.activeInHierarchy)
        {
            Track.TrackCounter("dialog", mpGame.GameId, "", "change_rack_accept", "w2e", specialTilerackIndex.ToString(), "", "", "");
            ShowAdvertisement();
        }
        else
        {
            Track.TrackCounter("dialog", mpGame.GameId, "", "change_rack_accept", "cash", specialTilerackIndex.ToString(), "", "", "");
            UseCoins();
        }
    }

    /// <summary>
    /// Show advertisements
    /// </summary>
    private void ShowAdvertisement()
    {
        if (timerIsRunning)
        {
            StopAllCoroutines();
            timerBar.fillAmount = 1;
        }
        // Without internet, a notification is shown and the popup stays open.
        if (!UIController.instance.CheckForInternet(false))
	    {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
        }
	    else PlatformSpecificTask();
    }

    /// <summary>
    /// In case ad was shown successfully, assign this to the action
    /// </summary>
    private void PlatformSpecificTask()
    {
        // Cleared before subscribing so that AssignTileRack is the only handler and cannot be
        // added twice on repeated taps.
        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += AssignTileRack;
        bool requestForRewardedAd = AdNetwork.instance.CheckAndShowRewardedVideo();
        // If no ad could be shown, the handler is removed again so that a later ad cannot apply
        // this rack.
        if (!requestForRewardedAd)
        {
	        AdNetwork.rewardedVideoWatchSuccessful = null;
	        UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
        }
    }

    /// <summary>
    /// Use the coins instead of ads
    /// </summary>
    private void UseCoins()
    {
        if (timerIsRunning)
        {
            StopAllCoroutines();
            timerBar.fillAmount = 1;
        }
        // The balance requirement lives in CanShowPopupOnGameboard, which in mode 2 needs cash
        // above the price before the popup is offered.
        Economy.SubtractCash(Runtime.W2ECoinValue);
        GameEvents.OnRefreshEconomyWithAnim.Invoke();
        AssignTileRack();
        // Logged after the spend, so the total recorded is the remaining balance.
        Track.TrackCounter("cash", "spend", "change_rack", "accept", Economy.TotalCash.ToString(), Runtime.W2ECoinValue.ToString(), "", "", "");
    }

    /// <summary>
    /// Tap outside the popup
    /// </summary>
    public void OutsidePopupTap()
    {
        CheckHide();
    }

    /// <summary>
    /// Progress bar running, for the popup to auto disappear after some time
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayProgressBarAnimation()
    {
        timerIsRunning = true;
        // Each frame adds deltaTime divided by 5 seconds to the fill. At 60 frames a second each
        // frame adds about 0.0033, so the bar fills after roughly 300 frames.
        float duration = 5f;
        timerBar.fillAmount = 0;
        while (timerBar.fillAmount < 1)
        {
            timerBar.fillAmount += Time.deltaTime / duration;
            yield return null;
        }
        timerIsRunning = false;
        RaiseOnTimerEndCallback();
    }

    /// <summary>
    /// Trigger the timer end event
    /// </summary>
    private void TimerEnd()
    {
        CheckHide();
    }



    /// <summary>
    /// Assigns the selected tile rack
    /// </summary>
    private void AssignTileRack()
    {
        // The old rack letters go back into the alphabet before the new ones are taken, so letter
        // counts stay balanced across the swap.
        string prevRack = mpGame.Rack;
        for (int i = 0; i < prevRack.Length; i++)
        {
            char c = prevRack[i];
            mpGame.Alphabet.ConsumeLetterBack(c.ToString());
        }
        mpGame.Rack = w2eTileRack;
        string newRack = mpGame.Rack;
        for (int i = 0; i < newRack.Length; i++)
        {
            char c = newRack[i];
            mpGame.Alphabet.ConsumeLetter(c.ToString());

            // For each non-blank letter, all UI tiles get their score and letter text enabled
            // again.
            if (c.ToString() != "*")
            {
                foreach (GameObject uiTileObj in GameController.data.UITiles)
                {
                    UITile tile = uiTileObj.GetComponent<UITile>();
                    tile.letterScore.enabled = true;
                    tile.letterString.enabled = true;
                }
            }
        }
        // After the rack changes, the bag is updated, cached moves are cleared and recomputed,
        // placed tiles are recalled and the rack tiles are refilled; then the popup hides.
        mpGame.UpdateLetterBag();
        mpGame.PossibleMoves.Clear();
        GameController.data.CheckAndComputePossibleMoves();
        GameController.data.RecallButtonClicked();
        GameEvents.RaiseFillTiles();
        CheckHide();
    }

    /// <summary>
    /// Populates the tilerack in the gameboard
    /// </summary>
    private void PopulateTileRack()
    {
        // Precondition: w2eTileRack must have at least as many letters as tileRackArray has
        // entries, because each letter is read at its array position.
        for (int i = 0; i < tileRackArray.Length; i++)
        {
            tileRackArray[i].GetComponent<TileImageWithScore>().Init(w2eTileRack[i].ToString());
        }
    }

    /// <summary>
    /// Move played on the gameboard
    /// </summary>
    public static void OnMovePlayed() => PlayClicked = true;

    /// <summary>
    /// Tile placed on the gameboard
    /// </summary>
    public static void OnTilePlaced()
    {
        TilesPlaced = true;
    }

    /// <summary>
    /// TilesPlaced and PlayClicked are set by OnTilePlaced and OnMovePlayed. IsGameAccepted gates
    /// CanShowPopupOnGameboard.
    /// </summary>
    public static bool TilesPlaced = false;
    public static bool PlayClicked = false;
    public static bool IsGameAccepted = false;

    /// <summary>
    /// ad forced closed event
    /// </summary>
    private void OnAdForceClosed()
    {
        CheckHide();
    }

    private void OnDestroy()
    {
        TimerEndCallback -= TimerEnd;
        OnForceClose -= OnAdForceClosed;
    }

    /// <summary>
    /// Check and show the popup when game is in progress
    /// </summary>
    /// <returns></returns>
    public static bool CanShowPopupOnGameboard()
    {
        // Because && binds tighter than ||, the last part reads as mode 2 with any ad loaded or
        // cash above the price, or mode 1 with any ad loaded. Cash must be strictly greater: with
        // a price of 50, 50 coins and no ad, the result is false. The game must also be in
        // progress with no turn played, be accepted, exceed the created-games threshold and not be
        // covered by the free rack perk.
        bool canShow =
            GameController.IsCurrentGameInProgress &&
            !GameController.turnPlayedOnGameboard &&
            IsGameAccepted &&
            Experiments.W2ETileRackJoin != 0 &&
            Game.TotalGamesCreated > Runtime.W2eTileRackGameCount &&
            (!LevelProgressionManager.IsFeatureOn ||
            !LevelProgressionManager.ManagerData.FreePremiumTileRackPerkActivatedGameIds.Contains(GameController.currentGame.GameId)) &&
            (Experiments.W2ETileRackJoin == 2 &&
            (AdNetwork.IsVideoAdLoaded() || AdNetwork.IsVideoInterstitialLoaded() || AdNetwork.IsStaticInterstitialLoaded() || Economy.TotalCash > Runtime.W2ECoinValue) ||
            Experiments.W2ETileRackJoin == 1 &&
            (AdNetwork.IsVideoAdLoaded() || AdNetwork.IsVideoInterstitialLoaded() || AdNetwork.IsStaticInterstitialLoaded()));
        return canShow;
    }
}
