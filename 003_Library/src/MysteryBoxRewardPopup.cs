/*
 * Shows a mystery box reward popup: it sets up the box visuals and text, opens the box after a
 * short delay or on a tap, rolls and grants powerups and coins, then reveals running totals and
 * action buttons. Initialize unpacks the popup parameters into init, which schedules
 * OpenMysteryBox; that method rolls a reward for each box, grants it, and starts the ShowRewards
 * coroutine. From there the player can continue, which closes the popup, moves to the next box of
 * a claim-all run, or hands off to a quest-complete popup. The player can also watch a rewarded
 * video for extra coins, which runs GrantW2EReward, then ContinueGrant, then
 * ContinueWithoutReward. On the game screen the game is paused and its camera turned off until
 * HideMysteryBoxRewardPopup restores them.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MysteryBoxRewardPopup : WellaLor.PopupScreen
{
    /// <summary>
    /// Placeholder in the subheading template, replaced with the colour name of the box.
    /// </summary>
    const string MYSTERY_BOX_TYPE = "%MYSTERY_BOX_TYPE%";
    const int SINGLE_BOX = 1;
    /// <summary>
    /// The %qty% token is replaced with Runtime.NoAdsDayCount when an inviter reward is shown.
    /// </summary>
    const string NO_ADS_TEXT = "NO ADS unlocked for %qty% days";

    private GameObject screen;

    MysteryBox.Mbox mysteryBoxType;
    /// <summary>
    /// Running (cumulative) totals of the configured per-bucket probabilities, built lazily by
    /// InitializePowerupCountProbabilities on the first roll.
    /// </summary>
    List<double> powerupCountProbabilities;
    /// <summary>
    /// Index 0 holds word radar powerups and index 1 holds super swap powerups granted by the last
    /// open; the quest-complete hand-off reads it in the same order.
    /// </summary>
    int[] powerupsEarnedArr;

    public GameObject Screen
    {
        get
        {
            return screen;
        }
    }

    string track_g = string.Empty;

    public string MysteryBoxTypeTracking
    {
        get
        {
            // Lowercased enum name, passed as an extra field in the watch-to-earn tracking events.
            return mysteryBoxType.ToString().ToLower();
        }
    }

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMPro.TMP_Text subHeadingText = null;
    public TMPro.TMP_Text descText = null;
    public TMPro.TMP_Text titleText = null;
    public TMPro.TMP_Text wordRadarTotalCount = null;
    public TMPro.TMP_Text superSwapTotalCount = null;
    public TMPro.TMP_Text allianceTotalCount = null;
    public TMPro.TMP_Text coinsTotalCount = null;
    public GameObject currentMysteryBoxFx = null;

    public GameObject totalCardsHolder = null;
    public GameObject mysteryBoxFx = null;
    public GameObject alliancePowerup;
    public GameObject coins;

    public GameObject buttonActionsSections;
    public RectTransform coinOrigin;
    public RectTransform coinDestination;


    [SerializeField]
    private Button w2eButton = null;

    public bool disableScreenTap = false;
    public WELREREN.WELRERENText noAdText;

    /// <summary>
    /// Number of boxes opened at once: 1 for a single claim, otherwise every box of this type the
    /// player holds, as set in init.
    /// </summary>
    int boxCount = 0;
    bool claimAllClicked = false;
    bool claimSingleBox = false;
    bool boxOpened = false;
    public GameObject BackGround;
    bool hideActionsForAnimation = false;
    bool inviteeReward = false;
    bool inviterReward = false;
    bool fromSoloSeries = false;
    /// <summary>
    /// Coins from the last open; ContinueGrant adds the watch-to-earn bonus to this value for
    /// display.
    /// </summary>
    int coinsEarned = 1;

    /// <summary>
    /// Static events raised when the popup is initialized and just before it hides.
    /// </summary>
    public static System.Action ScreenOpened;
    public static System.Action ScreenClosed;
    /// <summary>
    /// Raised elsewhere to drop the backdrop; RemoveBg is subscribed in Initialize and unsubscribed
    /// in DoBeforeHide so the two stay paired.
    /// </summary>
    public static Action RemoveBackGround;
    public static bool showLevel1Anim = false;

    public void RemoveBg()
    {
        BackGround.SetActive(false);
    }

    void OnEnable()
    {
        // screen must be assigned before ResetScaleAndPosition, which moves and stretches it.
        screen = gameObject;
        ResetScaleAndPosition();
    }
    public override void DoBeforeHide()
    {
        if (showLevel1Anim)
            showLevel1Anim = false;
        // Balances the subscription made in Initialize, so a later broadcast does not reach a
        // hidden popup.
        RemoveBackGround -= RemoveBg;
        ScreenClosed?.Invoke();
        base.DoBeforeHide();
    }
    void OnDisable()
    {
        // When the popup goes away during a game against the bot opponent, a pending bot animation
        // is played now.
        if (Util.CurScreen == (int)ScreenName.GAME && GameController.data != null)
        {
            if (GameController.currentGame.GetOpponentRefId() == "%BOT%" && GameController.data.hasToShowBotAnimation)
            {
                GameController.data.ShowBotAnim();
            }
        }
    }

    public void ScreenTapped()
    {
        // OpenMysteryBox sets disableScreenTap, so after the box opens the claim-all branch below
        // only runs if something clears that public flag again.
        if (disableScreenTap)
        {
            return;
        }
        if (!boxOpened)
        {
            // Cancels the automatic open scheduled in init so the box opens only once, right now.
            CancelInvoke(nameof(OpenMysteryBox));
            OpenMysteryBox();
        }
        else if (claimAllClicked)
        {
            CancelInvoke(nameof(ClaimNextBox));
            ClaimNextBox();
        }
    }

    void InitializePowerupCountProbabilities()
    {
        // Turns the per-bucket chances into running totals, e.g. 0.5, 0.3, 0.2 becomes 0.5, 0.8,
        // 1.0, so one random draw can be matched against each bucket in turn.
        powerupCountProbabilities = new List<double>(Runtime.MysteryBoxPowerupProbabilities);

        for (int i = 1; i < powerupCountProbabilities.Count; i++)
        {
            powerupCountProbabilities[i] += powerupCountProbabilities[i - 1];
        }
    }

    void ResetScaleAndPosition()
    {
        // Action buttons stay hidden until ShowRewards reveals them after the opening animation.
        buttonActionsSections.SetActive(false);
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;
        screen.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        screen.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // Parameters by position: 0 box type, 1 claim single box, 2 claim all, 3 invitee reward, 4
        // from solo series, 5 inviter reward, 6 show level 1 animation. With no parameters the box
        // is BRONZE, claimed singly.
        MysteryBox.Mbox boxType;
        // These locals hide the fields of the same names; init copies them into the fields.
        bool claimSingleBox = true;
        bool claimAllClicked = false;

        if (parameters.Length > 2)
        {
            claimSingleBox = (bool)parameters[1];
            claimAllClicked = (bool)parameters[2];
        }
        else if (parameters.Length > 1)
        {
            claimSingleBox = (bool)parameters[1];
        }

        // The reward flags below are only written when their parameter is present, otherwise they
        // keep the values from an earlier Initialize.
        if (parameters.Length > 3)
        {
            inviteeReward = (bool)parameters[3];
        }
        if (parameters.Length > 4)
        {
            fromSoloSeries = (bool)parameters[4];
        }
        if (parameters.Length > 5)
        {
            inviterReward = (bool)parameters[5];
        }
        if (parameters.Length > 6)
        {
            showLevel1Anim = (bool)parameters[6];
        }

        if (parameters.Length != 0)
        {
            boxType = (MysteryBox.Mbox)parameters[0];
        }
        else
        {
            boxType = MysteryBox.Mbox.BRONZE;
        }

        RemoveBackGround += RemoveBg;
        init(boxType, claimSingleBox, claimAllClicked);
        ScreenOpened?.Invoke();
        return base.Initialize(parameters);
    }

    public void init(MysteryBox.Mbox boxType, bool claimSingleBox = true, bool claimAllClicked = false)
    {
        // Totals are filled in before any reward is granted, so they show what the player had
        // before this open.
        coinsTotalCount.text = Economy.TotalCash.ToString();
        superSwapTotalCount.text = Game.PowerupSuperSwapCount.ToString();
        wordRadarTotalCount.text = Game.PowerupWordRadarCount.ToString();
        allianceTotalCount.text = Game.PowerupAllianceCount.ToString();
        this.mysteryBoxType = boxType;
        if (inviteeReward)
        {
            titleText.text = "Here's to the love for WordWars that we share! Keep playing!";
            noAdText.gameObject.SetActive(false);
        }
        else
        {
            titleText.text = "Congratulations!";
            // The no-ads line appears only for an inviter reward while an ad-free invite is
            // pending and no ad-free period is running; ContinueWithoutReward applies the same
            // test when it grants the days.
            if (inviterReward && LocalSessionDataManager.InviteSentForAdFreeDays && !Game.AreAdFreeDaysOngoing())
            {
                noAdText.text = NO_ADS_TEXT.Replace("%qty%", Runtime.NoAdsDayCount.ToString());
                noAdText.gameObject.SetActive(true);
            }
            else
            {
                noAdText.gameObject.SetActive(false);
            }
        }
        string desc = string.Empty;
        // A fresh copy of the box effect is made on each init and becomes the target of every
        // later GetComponent<MysteryBoxFX> call.
        currentMysteryBoxFx = Instantiate(mysteryBoxFx, this.transform);
        // Cancels any pending open from an earlier init; a tap that opens the box cancels it too.
        CancelInvoke(nameof(OpenMysteryBox));
        Invoke(nameof(OpenMysteryBox), 1.25f); // This is invoke instead of coroutine because when returning from store popup current popup gets disables and reenables and because of this coroutine stops..
        alliancePowerup.gameObject.SetActive(false);
        coins.gameObject.SetActive(true);

        // The level 1 animation runs without title, subheading or "tap to open" text; ShowRewards
        // then closes the popup by itself.
        if (showLevel1Anim)
        {
            titleText.text = "";
            subHeadingText.text = "";
        }
        switch (boxType)
        {
            case MysteryBox.Mbox.BRONZE:
                {
                    if (!showLevel1Anim)
                    {
                        desc = "You won a %MYSTERY_BOX_TYPE% mystery box!";
                        subHeadingText.text = desc.Replace(MYSTERY_BOX_TYPE, "Pink");
                        descText.text = "Tap the box to open";
                    }
                    currentMysteryBoxFx.GetComponent<MysteryBoxFX>().SetBronzeMysteryBox();
                    break;
                }

            case MysteryBox.Mbox.SILVER:
                {
                    if (!showLevel1Anim)
                    {
                        desc = "You won a %MYSTERY_BOX_TYPE% mystery box!";
                        subHeadingText.text = desc.Replace(MYSTERY_BOX_TYPE, "Orange");

                        descText.text = "Tap the box to open";
                    }
                    currentMysteryBoxFx.GetComponent<MysteryBoxFX>().SetSilverMysteryBox();
                    break;
                }

            case MysteryBox.Mbox.GOLD:
                {
                    if (!showLevel1Anim)
                    {
                        desc = "You won a %MYSTERY_BOX_TYPE% mystery box!";
                        subHeadingText.text = desc.Replace(MYSTERY_BOX_TYPE, "Purple");

                        descText.text = "Tap the box to open";
                    }
                    currentMysteryBoxFx.GetComponent<MysteryBoxFX>().SetGoldenMysteryBox();
                    // Only gold boxes can show the alliance powerup card, and only once that
                    // powerup is unlocked; GrantPowerupsFromMysteryBox grants it under the same
                    // test.
                    if (PowerupManager.CheckIfAlliancePowerupUnlocked())
                    {
                        alliancePowerup.gameObject.SetActive(true);
                    }
                    else
                    {
                        alliancePowerup.gameObject.SetActive(false);
                    }
                    break;
                }
            default:
                {
                    Debug.LogError("Wrong popup type passed :" + boxType.ToString());
                    break;
                }
        }

        // A single claim opens one box; a claim-all run, or a call with claimSingleBox false,
        // opens every box of this type held at once.
        if (claimSingleBox && !claimAllClicked)
        {
            boxCount = 1;
        }
        else
        {
            boxCount = Game.MysteryBox.GetMysterBoxCount(boxType);
        }
        currentMysteryBoxFx.SetActive(true);
        totalCardsHolder.SetActive(false);

        // Pauses the game and turns its camera off while the popup is up;
        // HideMysteryBoxRewardPopup turns both back on.
        if (Util.CurScreen == (int)ScreenName.GAME && GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }

        // Reset last so that ScreenTapped treats the new box as unopened.
        boxOpened = false;
        this.claimAllClicked = claimAllClicked;
        this.claimSingleBox = claimSingleBox;
        track_g = GetMysteryBoxForTracking(mysteryBoxType);
        Track.TrackCounter("dialog", "", "", "mystery_box", "view", track_g, "");
    }

    string GetMysteryBoxForTracking(MysteryBox.Mbox boxType)
    {
        // Returns lowercase labels for tracking; any other type logs an error and returns an empty
        // string.
        if (boxType == MysteryBox.Mbox.BRONZE)
        {
            return "bronze";
        }

        if (boxType == MysteryBox.Mbox.SILVER)
        {
            return "silver";
        }

        if (boxType == MysteryBox.Mbox.GOLD)
        {
            return "gold";
        }

        Debug.LogError("Box type not found..");
        return string.Empty;
    }

    public void CloseMysteryBoxRewardPopup()
    {
        HideMysteryBoxRewardPopup();
        if (Util.CurScreen == (int)ScreenName.GAME && GameController.data != null)
        {
            GameController.data.CheckAndShowChatSuggestionsPopupVar1(true);
        }
    }

    public void ContinueWithoutReward()
    {
        buttonActionsSections.SetActive(false);

        if (currentMysteryBoxFx != null)
        {
            // In a claim-all run the popup hides and the claim panel is asked for the next box.
            if (claimAllClicked)
            {   
                CheckHide();
                ClaimNextBox();
            }
            else if (claimSingleBox && mysteryBoxType == MysteryBox.Mbox.SILVER && WeeklyQuests.CurrentQuest != null &&
                WeeklyQuests.CurrentQuest.QuestCompleted && WeeklyQuests.ShowBadgeAnim && !fromSoloSeries)
            {
                CloseMysteryBoxRewardPopup();
                UIController.ShowQuestCompletePopupWithRewards(powerupsEarnedArr[0], powerupsEarnedArr[1]);
                WeeklyQuests.ShowBadgeAnim = false;
            }
            else
            {
                CloseMysteryBoxRewardPopup();
            }
        }
        // Starts the ad-free period promised in init and clears the pending invite flag so it is
        // granted once; e.g. a count of 3 days adds 3 * 86400 = 259200 seconds to the server time.
        if (inviterReward && LocalSessionDataManager.InviteSentForAdFreeDays && !Game.AreAdFreeDaysOngoing())
        {
            LocalSessionDataManager.InviteSentForAdFreeDays = false;
            Game.AdFreeDaysEndTimestamp = Game.ServerTime + ((Runtime.NoAdsDayCount) * 86400);
            Track.TrackCounter("ads_free", "", "start", "", Runtime.NoAdsDayCount.ToString(), "", "");
        }
    }

    private void OnDestroy()
    {
        // Drops the rewarded-video handler so a destroyed popup is not called.
        AdNetwork.rewardedVideoWatchSuccessful -= GrantW2EReward;
    }

    public void WatchToEarnButtonPressed()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "w2e", "click", "mystery_box", MysteryBoxTypeTracking, "");

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // The button stays disabled until the ad request fails or ContinueGrant finishes.
            w2eButton.interactable = false;
            // Clearing the delegate first leaves GrantW2EReward as its only handler.
            AdNetwork.rewardedVideoWatchSuccessful = null;
            AdNetwork.rewardedVideoWatchSuccessful += GrantW2EReward;
            bool isAdShowRequestSuccessful = AdNetwork.instance.CheckAndShowRewardedVideo();

            if (!isAdShowRequestSuccessful)
            {
                UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
                w2eButton.interactable = true;
                Track.TrackCounter("dialog", "", "", "w2e", "failed", "mystery_box", MysteryBoxTypeTracking, "");
                Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "mystery_box", MysteryBoxTypeTracking, "");
            }
            else
            {
                Track.TrackCounter("dialog", "", "", "w2e", "success", "mystery_box", MysteryBoxTypeTracking, "");
            }
        }
    }

    const int W2ERewardCount = 10;

    /// <summary>
    /// Runs when the rewarded video succeeds: adds the fixed coin bonus, plays a coin burst,
    /// refreshes the coin display of the current screen, and starts ContinueGrant to finish the
    /// popup.
    /// </summary>
    public void GrantW2EReward()
    {
        buttonActionsSections.SetActive(false);
        AdNetwork.rewardedVideoWatchSuccessful -= GrantW2EReward;
        Economy.AddCash(W2ERewardCount);
        Track.TrackCounter("cash", "earn", "w2e_mb", "mystery_box", Economy.TotalCash.ToString(), W2ERewardCount.ToString(), "coins");

        // Outside the game screen the burst uses different timing and spread values from the
        // in-game one.
        if (Util.CurScreen != (int)ScreenName.GAME)
        {
            AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter
                     , this.transform, coinOrigin.position, coinDestination.position, W2ERewardCount, 1f, 150f);
        }
        else
        {
            AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter
                                                  , this.transform, coinOrigin.position, coinDestination.position, W2ERewardCount, 0.5f, 3f);
        }
        StartCoroutine(ContinueGrant());
        UIController.instance.ShowToaster("+ " + W2ERewardCount.ToString() + " Coins have been added!", Toaster.Type.SUCCESS);
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "mystery_box", MysteryBoxTypeTracking, "");

        if (Util.CurScreen == (int)ScreenName.MP_GAMELIST)
        {
            GameEvents.RaiseOnQuickRefreshEconomy();
        }
        else if (Util.CurScreen == (int)ScreenName.GAME)
        {
            GameController.data.UpdateCoins();
        }
        // Clears the delegate so a later video success does not grant the bonus again.
        AdNetwork.rewardedVideoWatchSuccessful = null;
    }

    System.Collections.IEnumerator ContinueGrant()
    {
        // After 0.75 s the box shows coins from the open plus the bonus, e.g. 5 + 10 = 15; after a
        // further second the button is re-enabled and the popup continues as if no video had been
        // watched.
        yield return new WaitForSeconds(0.75f);
        MysteryBoxFX mysteryboxFX = currentMysteryBoxFx.GetComponent<MysteryBoxFX>();
        mysteryboxFX.coinsCount.text = (coinsEarned +W2ERewardCount).ToString();
        yield return new WaitForSeconds(1f);
        w2eButton.interactable = true;
        ContinueWithoutReward();

    }

    public void HideMysteryBoxRewardPopup()
    {
        // Undoes the pause and camera change made in init before hiding.
        if (Util.CurScreen == (int)ScreenName.GAME && GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
            GameController.data.ignoreTouchLayer.SetActive(false);
        }
        CheckHide();
        Track.TrackCounter("dialog", "", "", "mystery_box", "close", track_g, "");
    }

    void OpenMysteryBox()
    {
        // The order matters: the roll marks boxes as used, then powerups and coins are granted,
        // and only then are the counts written to the box effect.
        int powerupsEarned = CalculateRewardForMysteryBox();
        GrantPowerupsFromMysteryBox(powerupsEarned);
        coinsEarned = GrantCoinsFromMysteryBox();

        MysteryBoxFX mysteryboxFX = currentMysteryBoxFx.GetComponent<MysteryBoxFX>();
        mysteryboxFX.coinsCount.text = coinsEarned.ToString();
        mysteryboxFX.superswapcount.text = powerupsEarnedArr[1].ToString();
        mysteryboxFX.wordradarcount.text = powerupsEarnedArr[0].ToString();
        // The alliance card shows boxCount because a gold box grants one alliance powerup per box.
        mysteryboxFX.alliancecount.text = boxCount.ToString();

        //hide taptoopen text
        disableScreenTap = true;
        boxOpened = true;
        AnimationManager.Style.AnimateAlpha(null, descText.GetComponent<CanvasGroup>(), null, 0f, 0.25f);
        // The two ShowCards flags are: alliance card shown (unlocked and gold), and coin card
        // shown (coins earned is not zero).
        if (PowerupManager.CheckIfAlliancePowerupUnlocked() && mysteryBoxType == MysteryBox.Mbox.GOLD)
        {
            if (coinsEarned != 0)
            {
                mysteryboxFX.ShowCards(true, true);
            }
            else
            {
                mysteryboxFX.ShowCards(true, false);
            }
        }
        else
        {
            if (coinsEarned != 0)
            {
                mysteryboxFX.ShowCards(false, true);
            }
            else
            {
                mysteryboxFX.ShowCards(false, false);
            }
        }
        StartCoroutine(ShowRewards());
        Track.TrackCounter("dialog", "", "", "mystery_box", "open", track_g, "");
        // Logged after the roll has marked the boxes used, so it reports the remaining count and a
        // change of minus boxCount.
        Track.TrackCounter("mystery_box", "open", mysteryBoxType.ToString().ToLower(),
            "",
            Game.MysteryBox.GetMysterBoxCount(mysteryBoxType).ToString(),
            "-" + boxCount.ToString(), "");
    }

    int CalculateRewardForMysteryBox()
    {
        if (powerupCountProbabilities == null || powerupCountProbabilities.Count == 0)
        {
            InitializePowerupCountProbabilities();
        }

        int totalPowerups = 0;

        // One draw per box; a draw below a running total picks that bucket, e.g. 0.6 against 0.5,
        // 0.8, 1.0 picks index 1. If a draw is below none of the totals, that box adds nothing and
        // is not marked used.
        for (int i = 0; i < boxCount; i++)
        {
            double randomProb = PSUtil.GetRandomDouble();

            for (int j = 0; j < powerupCountProbabilities.Count; j++)
            {
                if (randomProb < powerupCountProbabilities[j])
                {
                    // Each box gives the bucket's powerup count plus a bonus looked up by the box
                    // type's enum value.
                    totalPowerups = totalPowerups + Runtime.MysteryBoxPowerupCounts[j] + Runtime.MysteryBoxPowerupCountAdditives[(int)mysteryBoxType];
                    Game.MysteryBox.MysteryBoxUsed(mysteryBoxType);
                    break;
                }
            }
        }
        return totalPowerups;
    }

    void GrantPowerupsFromMysteryBox(int totalPowerupsEarned)
    {
        // Splits the total evenly between the two powerup types and gives any odd one to a random
        // type, e.g. 7 gives 3 each, then one of them gets 4.
        int powerupsToGrantSS = totalPowerupsEarned / 2;
        int powerupsToGrantWR = totalPowerupsEarned % 2;
        powerupsEarnedArr = new int[2];
        for (int i = 0; i < 2; i++)
        {
            powerupsEarnedArr[i] = powerupsToGrantSS;
        }
        for (int i = 0; i < powerupsToGrantWR; i++)
        {
            // The result is used as an index into the two-element array.
            int temprand = PSUtil.getRandomIntInRange(0, 2);
            powerupsEarnedArr[temprand]++;
        }

        Game.AddWordRadarPowerups(powerupsEarnedArr[0]);
        Game.AddSuperSwapPowerups(powerupsEarnedArr[1]);
        if (PowerupManager.CheckIfAlliancePowerupUnlocked() && mysteryBoxType == MysteryBox.Mbox.GOLD)
        {
            Game.AddAlliancePowerups(boxCount);
            Track.TrackCounter("alliance", "earn", "mystery_box", mysteryBoxType.ToString().ToLower(), Game.PowerupAllianceCount.ToString(), boxCount.ToString(), "");
        }
        Track.TrackCounter("word_radar", "earn", "mystery_box", mysteryBoxType.ToString().ToLower(), Game.PowerupWordRadarCount.ToString(), powerupsEarnedArr[0].ToString(), "");
        Track.TrackCounter("super_swap", "earn", "mystery_box", mysteryBoxType.ToString().ToLower(), Game.PowerupSuperSwapCount.ToString(), powerupsEarnedArr[1].ToString(), "");
    }

    int GrantCoinsFromMysteryBox()
    {
        // Base coins per box times the box count, doubled for silver and tripled for gold, e.g. 5
        // per box for 3 gold boxes gives 45.
        int coinsEarnedInTotal = Runtime.CoinsEarnedFromMysteryBox * boxCount;

        if (mysteryBoxType == MysteryBox.Mbox.SILVER)
        {
            coinsEarnedInTotal *= 2;
        }
        else if (mysteryBoxType == MysteryBox.Mbox.GOLD)
        {
            coinsEarnedInTotal *= 3;
        }

        Economy.AddCash(coinsEarnedInTotal);
        Track.TrackCounter("cash", "earn", "mystery_box", mysteryBoxType.ToString().ToLower(), Economy.TotalCash.ToString(), coinsEarnedInTotal.ToString(), "coins");
        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource(), "", "", "");
        return coinsEarnedInTotal;
    }

    System.Collections.IEnumerator ShowRewards()
    {
        // Waits 0.5 s, plays the opening animation, then after 1.5 s more shows the totals and,
        // unless HideButtonActions was called, the action buttons.
        yield return new WaitForSeconds(0.5f);
        currentMysteryBoxFx.GetComponent<MysteryBoxFX>().PlayMysteryboxOpen();
        if (!showLevel1Anim)
        {
            yield return new WaitForSeconds(1.5f);
            MysteryBoxFX mysteryboxFX = currentMysteryBoxFx.GetComponent<MysteryBoxFX>();
            AnimationManager.Style.AnimateAlpha(null, descText.GetComponent<CanvasGroup>(), null, 1f, 0.25f);
            descText.text = "You have :";
            totalCardsHolder.SetActive(true);
            mysteryboxFX.powerupcardsCanvas.overrideSorting = true;
            if (!hideActionsForAnimation)
            {
                buttonActionsSections.SetActive(true);
            }
        }

        // The totals screen or game HUD is refreshed after the grant so it shows the new powerup
        // and coin amounts.
        if (Util.CurScreen == (int)ScreenName.GAME && GameController.data != null && PowerupManager.instance != null)
        {
            PowerupManager.instance.UpdatePowerUpData();
        }
        if (Util.CurScreen == (int)ScreenName.MP_GAMELIST && MpGameList.instance != null)
        {
            GameEvents.RaiseOnQuickRefreshEconomy();
        }
        else if (Util.CurScreen == (int)ScreenName.GAME && GameController.data != null)
        {
            GameController.data.UpdateCoins();
        }
        // In the level 1 animation the popup closes itself after 3 s and may show the level-up
        // popup instead of waiting for the player.
        if (showLevel1Anim)
        {
            yield return new WaitForSeconds(3);

            if (PlpLevelUp1.CanShow())
            {

                PSScreenManager.ShowPopup<PlpLevelUp1>();
            }
            CheckHide();
        }
    }

    public void HideButtonActions()
    {
        // Keeps ShowRewards from showing the action buttons after the box opens.
        hideActionsForAnimation = true;
    }

    void ClaimNextBox()
    {
        // The claim panel drives claim-all runs; with no panel present nothing happens.
        if (MysteryBoxClaimPanel.instance != null)
        {
            MysteryBoxClaimPanel.instance.ClaimAllButtonClicked();
        }
    }

}
