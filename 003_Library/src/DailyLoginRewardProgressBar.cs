/*
 * Draws the daily-login progress panel for whichever calendar the DailyLoginRewards experiment
 * selects: a 28-day monthly bar with weekly checkpoints and a mystery-box preview, or a 7-day
 * weekly strip with per-day reward art. Any code can redraw it by raising the static refresh
 * delegate, which routes to InitProgress and then to the monthly or weekly setup. With animation
 * on, the monthly setup draws the state one day behind, and a later call to
 * PlayProgressBarAnimation tweens the slider forward. LOGDAY is the state shared between the setup
 * and that animation.
 */
using UnityEngine;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Facebook.Unity;


public class DailyLoginRewardProgressBar : MonoBehaviour
{
    [SerializeField] WELRERENText loginDays;
    [SerializeField] WELRERENText resetTime;
    [SerializeField] GameObject monthlyPanel;
    [SerializeField] GameObject monthlyProgressBar;
    [SerializeField] GameObject mysteryBox;
    [SerializeField] GameObject[] monthlyCheckpoints;
    [SerializeField] GameObject[] monthlyCompletedChecks;

    [SerializeField] GameObject weeklyPanel;
    [SerializeField] GameObject weeklyProgressBar;
    [SerializeField] GameObject[] weeklyCheckpoints;
    [SerializeField] WELRERENImage[] weeklyRewardArt;
    [SerializeField] WELRERENText[] weeklyDayCount;

    readonly Color32 CHECKPOINT_COMPLETED = new Color32(0, 131, 52,255);


    const string LOGIN_DAYS = "Login Days: {}/[]";
    const string RESET_DATE = "Resets in: {}";

    const int MONTHLY_CALENDAR_DAYS = 28;
    const int WEEKLY_CALENDAR_DAYS = 7;
    /// <summary>
    /// Day last drawn: the calendar day in monthly mode or the 1–7 streak day in weekly mode.
    /// PlayProgressBarAnimation tweens to it.
    /// </summary>
    private int LOGDAY;

    public delegate void OnRefreshDailyLoginProgress(bool setToNormal);
    public static OnRefreshDailyLoginProgress onRefreshDailyLoginProgress;
    public static void RaiseOnRefreshDailyLoginProgress(bool progressBarAnimation = false)
    {
        onRefreshDailyLoginProgress?.Invoke(progressBarAnimation);
    }

    public RectTransform ProgressBarRectTransform
    {
        get { return monthlyProgressBar.GetComponent<RectTransform>(); }
    }

    public void OnEnable()
    {
        // Removing before adding keeps one subscription per instance when the object is enabled
        // more than once. The handler stays attached while disabled and is detached only in
        // OnDestroy.
        onRefreshDailyLoginProgress -= InitProgress;
        onRefreshDailyLoginProgress += InitProgress;
    }

    private void OnDestroy()
    {
        onRefreshDailyLoginProgress -= InitProgress;
    }

    /// <summary>
    /// Experiment values other than MONTHLY and WEEKLY, such as DAILY, leave the panel untouched.
    /// </summary>
    void InitProgress(bool progressBarAnimation) {
        if (Experiments.DailyLoginRewards == (int)DailyLoginRewardsManager.RewardsCalender.MONTHLY) {
            SetPanelForMonthlyCalendar(progressBarAnimation);
        } else if (Experiments.DailyLoginRewards == (int)DailyLoginRewardsManager.RewardsCalender.WEEKLY) {
            SetPanelForWeeklyCalendar(progressBarAnimation);
        }
    }

    //Monthly calendar
    void SetPanelForMonthlyCalendar(bool progressBarAnimation) {
        monthlyPanel.SetActive(true);
        weeklyPanel.SetActive(false);
        LOGDAY = DailyLoginRewardsManager.Instance.CalenderDays;
        SetProgressBar(LOGDAY, progressBarAnimation);
        // Checkpoint k counts as done once day 7(k+1) is reached. Day 14 gives 14/7-1 = 1, so
        // checkpoints 0 and 1 are marked; days 0 to 6 give -1 and the loop marks none.
        int lastCompletedCheckpoint = LOGDAY / 7 - 1;
        if (progressBarAnimation) {
            // When animating, the label and checkpoints show yesterday's state so the animation
            // can advance them. Day 14 shows 13/28 and only checkpoint 0 until Complete marks
            // checkpoint 1.
            loginDays.text = LOGIN_DAYS.Replace("{}", (LOGDAY - 1).ToString()).Replace("[]", MONTHLY_CALENDAR_DAYS.ToString());
            lastCompletedCheckpoint = (LOGDAY - 1) / 7 - 1;
        } else {
            loginDays.text = LOGIN_DAYS.Replace("{}", LOGDAY.ToString()).Replace("[]", MONTHLY_CALENDAR_DAYS.ToString());
        }
        for (int checkpoint = 0; checkpoint <= lastCompletedCheckpoint; checkpoint ++) {
            MonthlyCheckpointCompleted(checkpoint);
        }
        PostSliderAction(LOGDAY);
        SetResetTimer();
    }

    //Weekly calendar
    void SetPanelForWeeklyCalendar(bool progressBarAnimation) {
        monthlyPanel.SetActive(false);
        weeklyPanel.SetActive(true);
        LOGDAY = DailyLoginRewardsManager.Instance.CurrentLoginDay;
        SetProgressBar(LOGDAY, progressBarAnimation, false);

        if (progressBarAnimation) {
            loginDays.text = LOGIN_DAYS.Replace("{}", LOGDAY.ToString()).Replace("[]", WEEKLY_CALENDAR_DAYS.ToString());
            
        } else {
            loginDays.text = LOGIN_DAYS.Replace("{}", LOGDAY.ToString()).Replace("[]", WEEKLY_CALENDAR_DAYS.ToString());
        }

        // Days before today are always shown completed. For example, LOGDAY 3 with today's reward
        // already claimed marks indices 0, 1 and 2 done and 3 to 6 pending.
        for(int i = 0; i<LOGDAY-1 ; i++) {
            ToggleWeeklyCheckpointState(i, true);
        }
        //Last checkpoint. Show as completed only if user can't claim todays reward. Else show as not completed to indicate that user still has to claim the reward to pass today.
        ToggleWeeklyCheckpointState(LOGDAY - 1, !DailyLoginRewardsManager.Instance.CanClaimTodaysRewards());

        //All next checkpoints
        for(int i=LOGDAY; i<WEEKLY_CALENDAR_DAYS; i++) {
            ToggleWeeklyCheckpointState(i, false);
        }

        // Weekly mode shows no reset countdown.
        resetTime.gameObject.SetActive(false);
    }

    //Use this for setting checkpoint states on weekly calendar method
    void ToggleWeeklyCheckpointState(int index, bool completed) {
        // Index is 0-based while rewardsData keys are days 1–7, hence index+1 below.
        weeklyRewardArt[index].gameObject.SetActive(!completed);
        weeklyCheckpoints[index].SetActive(completed);
        // Completed days use the fixed checkpoint colour; pending ones take the theme's text
        // colour, with opaque black passed as the fallback.
        weeklyDayCount[index].color = completed ? CHECKPOINT_COMPLETED : WELRERENThemeEngine.currentTheme.GetTextColor(WELRERENTextColors.AlwaysBlackMed, new Color32(0, 0, 0, 255));
        weeklyDayCount[index].OnThemedSetup();

        if (!completed && DailyLoginRewardsManager.rewardsData.ContainsKey(index+1)) {
            DailyLoginRewardData rewardData = DailyLoginRewardsManager.rewardsData[index+1];
            // Only pending days get reward art, and a type without a case here keeps the sprite it
            // already had. WORD_REVEAL is drawn with the Alliance powerup sprite, the same powerup
            // the manager grants for it.
            switch (rewardData.Type) {
                case DailyLoginRewardType.COIN:
                    weeklyRewardArt[index].sprite = WarsAssetLoader.mainAtlas.GetSprite("Coin");
                    break;
                case DailyLoginRewardType.SUPER_SWAP:
                    weeklyRewardArt[index].sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.SuperSwap, false);
                    break;
                case DailyLoginRewardType.WORD_RADAR:
                    weeklyRewardArt[index].sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.WordRadar, false);
                    break;
                case DailyLoginRewardType.WORD_REVEAL:
                    weeklyRewardArt[index].sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.Alliance, false);
                    break;
                case DailyLoginRewardType.BRONZE_MYSTERY_BOX:
                    weeklyRewardArt[index].sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.BRONZE);
                    break;
                case DailyLoginRewardType.SILVER_MYSTERY_BOX:
                    weeklyRewardArt[index].sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.SILVER);
                    break;
                case DailyLoginRewardType.GOLD_MYSTERY_BOX:
                    weeklyRewardArt[index].sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.GOLD);
                    break;
            }
        }
    }

    //Used for monthly calendar only
    void MonthlyCheckpointCompleted(int point) {
        monthlyCompletedChecks[point].SetActive(true);
        monthlyCheckpoints[point].SetActive(false);
    }

    void PostSliderAction(int LOGDAY) {
        // Box preview by calendar day: 14–20 silver, 21–28 gold. Below 14 the sprite is not
        // changed here.
        if(14 <= LOGDAY && LOGDAY < 21) {
            mysteryBox.GetComponent<WELRERENImage>().sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.SILVER);
        }
        else if(21 <= LOGDAY && LOGDAY <= MONTHLY_CALENDAR_DAYS) {
            mysteryBox.GetComponent<WELRERENImage>().sprite = Game.LoadMysteryBoxSprite(MysteryBox.Mbox.GOLD);
        }
    }

    void SetResetTimer() {
        // The reset moment is midnight of the calendar's start date plus 28 days. The remaining
        // seconds are that moment minus the server time.
        DateTime dateTimeStart = PSUtil.ConvertTimestampToDateTime(DailyLoginRewardsManager.Instance.LoginRewardsCalenderStartTimeStamp).Date;
        DateTime dateTimeCurrent = (dateTimeStart.AddDays(MONTHLY_CALENDAR_DAYS));
        long timeLeftInSeconds = dateTimeCurrent.TotalSeconds() - Game.ServerTime;
        TimeSpan RemTime = TimeSpan.FromSeconds(timeLeftInSeconds);
        int days = RemTime.Days;
        int hours = RemTime.Hours;
        int minutes = RemTime.Minutes;
        int seconds = RemTime.Seconds;
        // Shows the two largest units: 2 days 5 hours gives 'Resets in: 2d 5h', and under a minute
        // rounds up to '1m'. If no time remains, no branch matches and the previous text stays,
        // but the timer is still shown.
        if (days > 0)
        {
            resetTime.text = RESET_DATE.Replace("{}", days.ToString() + "d " + hours.ToString() + "h");
        }
        else if (hours > 0)
        {
            resetTime.text = RESET_DATE.Replace("{}", hours.ToString() + "h: " + minutes.ToString() + "m");
        }
        else if (minutes > 0)
        {
            resetTime.text = RESET_DATE.Replace("{}", minutes.ToString() + "m");
        }
        else if (seconds > 0)
        {
            resetTime.text = RESET_DATE.Replace("{}", "1m");
        }
        resetTime.gameObject.SetActive(true);
    }

    //Set progress bar for monthly or weekly calendar
    void SetProgressBar(int lDay, bool progressBarAnimation, bool setMonthlyProgressBar = true) {
        if (setMonthlyProgressBar) {
            // Monthly: one day behind when animating, so the tween to LOGDAY shows progress.
            int value = progressBarAnimation ? lDay - 1 : lDay;
            monthlyProgressBar.GetComponent<Slider>().value = value;
        } else {
            // Weekly ignores the animation flag. The bar stops one day short while today's reward
            // is still unclaimed, so day 4 unclaimed sets 3.
            int value = DailyLoginRewardsManager.Instance.CanClaimTodaysRewards() ? lDay - 1 : lDay;
            weeklyProgressBar.GetComponent<Slider>().value = value;
        }
    }

    /// <summary>
    /// Relies on a prior refresh with animation enabled, which stored LOGDAY and left the bar at
    /// LOGDAY-1. Weekly mode has no animation.
    /// </summary>
    public void PlayProgressBarAnimation() {
        
        if (Experiments.DailyLoginRewards == (int)DailyLoginRewardsManager.RewardsCalender.WEEKLY) {
            return;
        }
        monthlyProgressBar.GetComponent<Slider>()                          //Monthly Progres bar animation
            .DOValue(LOGDAY, .25f, false)
            .OnComplete(()=>Complete());

        // Runs after the 0.25 s tween and applies the current state that the animated setup held
        // back.
        void Complete() {
            loginDays.text = LOGIN_DAYS.Replace("{}", LOGDAY.ToString()).Replace("[]", MONTHLY_CALENDAR_DAYS.ToString());
            int lastCompletedCheckpoint = LOGDAY / 7 - 1 ;
            for (int checkpoint = 0; checkpoint <= lastCompletedCheckpoint; checkpoint ++) {
                MonthlyCheckpointCompleted(checkpoint);
            }
            PostSliderAction(LOGDAY);
        };
    }

    public void SeeMoreClicked() {
        // Opens the daily login popup at once with 'store', then records the banner tap through
        // the tracking counter.
        PSScreenManager.ShowPopupImmediate<DailyLoginPopup>("store");

        Track.TrackCounter(
            "dialog",
            "",
            "",
            "store",
            "daily_reward_banner",
            "",
            "",
            "",
            ""
        );
    }

}
