/*
 * Tracks the player's daily login rewards: a seven-day table of reward entries, a claim streak, a
 * 28-day calendar count for milestone boxes, and the dates related popups were last seen. One
 * lazily created instance listens for the app-pause event. On each pause it advances the streak
 * and calendar day once per new day, then claims today's reward and any milestone box. The claim
 * clears the two static 'already updated' flags so the next day's checks can run. The reward table
 * is a static dictionary keyed 1–7 that the progress bar also reads.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using UnityEngine;

public class DailyLoginRewardsManager
{
    public enum RewardsCalender
    {
        DAILY = 0,
        MONTHLY,
        WEEKLY
    }

	private static DailyLoginRewardsManager _instance;
    /// <summary>
    /// First access also builds the static reward dictionary; rewardsData stays null until Instance
    /// has been read once.
    /// </summary>
    public static DailyLoginRewardsManager Instance {
        get {
            if (_instance == null) {
                _instance = new DailyLoginRewardsManager();
                InitializeRewardsDictionary();
            }
            return _instance;
        }
    }

    private DailyLoginRewardsManager()
    {
        // The constructor is private and only called from Instance, so pause handling is tied to
        // that one object; the finalizer detaches it.
        GameEvents.OnApplicationPaused += PerformApplicationPauseTasks;
    }

    ~DailyLoginRewardsManager()
    {
        GameEvents.OnApplicationPaused -= PerformApplicationPauseTasks;
    }


    private int loginStreak = 0;

    private string dlrPopupSeenAt = "";
    private string dlrW2ePopupSeenAt = "";

    public const string KEY_DAILY_LOGIN_REWARDS_DATA = "dlrd";
    private const string KEY_DAILY_LOGIN_STREAK = "dls";
    private const string KEY_DLR_POPUP_SEEN = "dps";
    private const string KEY_DLR_W2E_POPUP_SEEN = "dwps";
    private const string KEY_CALENDAR_DAY = "dlrcd";
    private const string KEY_LAST_CLAIM_TIME_STAMP = "dlrlcts";
    private const string KEY_START_TIME_STAMP = "dlrcst";

    public const int MILESTONE_1 = 7;
    public const int MILESTONE_2 = 14;
    public const int MILESTONE_3 = 21;
    public const int MILESTONE_4 = 28;
    // no. of times a user has claimed reward in a row
    public int LoginStreak {
        get { return loginStreak; }
        set {
            loginStreak = value;
            // Streak values 1, 8, 15 and so on start a new week: the table is rebuilt as seven
            // unclaimed coin entries and refilled by CheckAndSetRewards. A streak of 0 does not
            // trigger this, since (0-1) % 7 is -1 in C#.
            if (loginStreak == 1 || (loginStreak - 1) % 7 == 0) {
                rewardsData.Clear();
                InitializeRewardsDictionary();
                CheckAndSetRewards();
            }
            LocalSessionDataManager.dirtyBit = true;
        }
    }
    public int CurrentLoginDay {
        get {
            // Maps the streak onto days 1–7: streak 7 gives 7, 8 gives 1, 14 gives 7. A streak of
            // 0 also yields 7.
            if (LoginStreak % 7 == 0) {
                return 7;
            }
            return LoginStreak % 7;
        }
    }

    // Timestamp when last daily login reward was claimed
    private long lastDailyLoginRewardClaimTimeStamp;
    public long LastDailyLoginRewardClaimTimeStamp {
        get { return lastDailyLoginRewardClaimTimeStamp; }
        set
        {
            lastDailyLoginRewardClaimTimeStamp = value;
        }
    }

    private int calenderDays;
    public int CalenderDays {
        get { return calenderDays; }
        set {
            calenderDays = value;
            // Wraps past the last milestone, so setting 29 stores 1. Values loaded by
            // SetGameDataFields skip this setter.
            if(calenderDays > MILESTONE_4) {
                calenderDays = 1;
            }
        }
    }

    //Time stamp of when the rewards calendar was reset.
    private long loginRewardsCalenderStartTimeStamp;
    public long LoginRewardsCalenderStartTimeStamp {
        get { return loginRewardsCalenderStartTimeStamp; }
        set
        {
            loginRewardsCalenderStartTimeStamp = value;
        }
    }

    /// <summary>
    /// Static, so they are shared and outlive any instance. Once set, they make the check methods
    /// return early until CheckAndClaimReward clears them.
    /// </summary>
    private static bool loginSteakUpdated = false;
    private static bool calenderDaysUpdated = false;

    public static Dictionary<int, DailyLoginRewardData> rewardsData;

    private static void InitializeRewardsDictionary() {
        // Every day starts as an unclaimed coin reward of the day-1 amount; CheckAndSetRewards
        // later gives each day its type and amount.
        rewardsData = new Dictionary<int, DailyLoginRewardData>();
        for (int i = 1; i <= 7; i++) {
            rewardsData.Add(i, new DailyLoginRewardData(false, DailyLoginRewardType.COIN, Runtime.DailyLoginDay1RewardCount));
        }
    }

    //For monthly/milestone rewards
    public void CheckAndUpdateCalenderDays() {
        if (calenderDaysUpdated)
            return;

        if (Experiments.DailyLoginRewards == (int)RewardsCalender.DAILY) {
            return;
        }

        // Both the last claim and the server time are epoch seconds turned into dates, so
        // comparisons are by calendar day, not by 24-hour spans.
        DateTime lastDailyLoginRewardClaimDate = PSUtil.Epoch;
        lastDailyLoginRewardClaimDate = lastDailyLoginRewardClaimDate.AddSeconds(lastDailyLoginRewardClaimTimeStamp);

        DateTime currentDateTime = PSUtil.Epoch;
        currentDateTime = currentDateTime.AddSeconds(Game.ServerTime);

        if (lastDailyLoginRewardClaimDate.Date.CompareTo(currentDateTime.Date) < 0) {
            DateTime dateTimeStart = PSUtil.Epoch.AddSeconds(LoginRewardsCalenderStartTimeStamp).Date;

            // Runs only when the last claim was on an earlier date. It counts up while fewer than
            // 28 days have passed since the start date: started on day D, today D+27 increments,
            // today D+28 restarts at 1.
            if (dateTimeStart.AddDays(MILESTONE_4).CompareTo(currentDateTime.Date) > 0) { //28 DAYS HAVEN'T COMPLETED YET
                CalenderDays++;
            }
            else {
                CalenderDays = 1;
            }
            // Both a restart and an increment from 0 land on 1 and stamp the new calendar's start
            // time.
            if (CalenderDays == 1) {
                //SET CURRENT TIME STAMP
                LoginRewardsCalenderStartTimeStamp = Game.ServerTime;
            }
            calenderDaysUpdated = true;
            Game.dirtyBit = true;
        }

        return;
    }

    //For Daily reward
    public void CheckAndSetResetLoginStreak(bool resetRewards = true) {
        if (loginSteakUpdated)
            return;
        if (Experiments.DailyLoginRewards == (int)RewardsCalender.DAILY) {
            return;
        }

        // Subscribers keep their current rewards unless ResetRewardsOnExperimentChange finds
        // entries that do not match the active calendar.
        if (Subscriptions.IsSubscriptionActive() && !ResetRewardsOnExperimentChange()) { // if user is irrelevant, subs is active & rewards dont need to change
            resetRewards = false;
        }

        DateTime lastDailyLoginRewardClaimDate = PSUtil.Epoch;
        lastDailyLoginRewardClaimDate = lastDailyLoginRewardClaimDate.AddSeconds(lastDailyLoginRewardClaimTimeStamp);

        DateTime currentDateTime = PSUtil.Epoch;
        currentDateTime = currentDateTime.AddSeconds(Game.ServerTime);

        //User has seen the Store privilege page for the 1st day
        if (lastDailyLoginRewardClaimDate.Date.CompareTo(currentDateTime.Date) == 0) {
            // Only a streak of 0 is promoted here, with today's entry marked claimed. The update
            // flag is not set in this branch.
            if (LoginStreak == 0) {
                LoginStreak = 1;
                rewardsData[CurrentLoginDay].ClaimStatus = true;
            } 
        } else if (lastDailyLoginRewardClaimDate.Date.CompareTo(currentDateTime.Date) < 0) {
            //User has seen the Store privilege page atleast once previously
            int dayDifference = (currentDateTime.Date - lastDailyLoginRewardClaimDate.Date).Days;
            if (dayDifference > 1) {
                LoginStreak = 1;
            } else {
                LoginStreak += 1;
            }

            loginSteakUpdated = true;
            if (resetRewards)
                CheckAndSetRewards();
        }
    }
    public bool CheckIfRewardsSetAreForSubscribers() {
        // Looks only at today and the remaining days for powerup rewards, which CheckAndSetRewards
        // hands out to subscribers.
        for (int i = CurrentLoginDay; i <= 7; i++) {
            DailyLoginRewardData rewardsData = DailyLoginRewardsManager.rewardsData[i];
            if (rewardsData.Type == DailyLoginRewardType.SUPER_SWAP || rewardsData.Type == DailyLoginRewardType.WORD_RADAR
                || rewardsData.Type == DailyLoginRewardType.WORD_REVEAL) {
                return true;
            }
        }
        return false;
    }

    public void CheckAndSetRewards() {
        // Fills today and the later days of the week. Non-subscribers keep days already claimed;
        // subscribers' entries are rewritten and marked unclaimed regardless.
        for (int i = CurrentLoginDay; i <= 7; i++) {
            if (!Subscriptions.IsSubscriptionActive()) {
                if (rewardsData[i].ClaimStatus) {
                    continue;
                }
            }

            List<int> dlrMysteryBoxes = Runtime.DlrMysteryBoxes;
            // In weekly mode the configured list, indexed by day-1 and so needing seven entries,
            // can make a day a mystery box: 2 silver, 3 gold, any other non-zero value bronze,
            // always one box.
            if (Experiments.DailyLoginRewards == (int)RewardsCalender.WEEKLY && dlrMysteryBoxes[i - 1] != 0) {
                DailyLoginRewardType type = DailyLoginRewardType.BRONZE_MYSTERY_BOX;
                if (dlrMysteryBoxes[i - 1] == 2) {
                    type = DailyLoginRewardType.SILVER_MYSTERY_BOX;
                }
                else if (dlrMysteryBoxes[i - 1] == 3) {
                    type = DailyLoginRewardType.GOLD_MYSTERY_BOX;
                }

                rewardsData[i].Type = type;
                rewardsData[i].ClaimStatus = false;
                rewardsData[i].RewardCount = 1;
            } else { 
                if (Subscriptions.IsSubscriptionActive()) {
                    PowerupTypes type = PowerupDataManager.GetPowerupReward();
                    DailyLoginRewardType dailyLoginRewardType;
                    if (type == PowerupTypes.Alliance) {
                        dailyLoginRewardType = DailyLoginRewardType.WORD_REVEAL;
                    } else if (type == PowerupTypes.WordRadar) {
                        dailyLoginRewardType = DailyLoginRewardType.WORD_RADAR;
                    } else {
                        dailyLoginRewardType = DailyLoginRewardType.SUPER_SWAP;
                    }

                    rewardsData[i].Type = dailyLoginRewardType;
                    rewardsData[i].ClaimStatus = false;
                    rewardsData[i].RewardCount = 1;

                    // The count of 1 is replaced by the first or second SubsDailyBonus entry for
                    // monthly or yearly subscriptions; other subscription types keep 1.
                    Subscriptions.Type subscriptionType = Subscriptions.GetSubscriptionType(IAPManager.CurrentActiveSubscription, true);
                    List<int> daliyBonus = Runtime.SubsDailyBonus;
                    switch (subscriptionType) {
                        case Subscriptions.Type.Monthly:
                            rewardsData[i].RewardCount = daliyBonus[0];
                            break;
                        case Subscriptions.Type.Yearly:
                            rewardsData[i].RewardCount = daliyBonus[1];
                            break;
                    }
                } else {
                    rewardsData[i].Type = DailyLoginRewardType.COIN;
                    rewardsData[i].ClaimStatus = false;
                    // Coins grow linearly by day: with a day-1 amount of 10 and an increment of 5,
                    // day 4 pays 10 + 3×5 = 25.
                    rewardsData[i].RewardCount = Runtime.DailyLoginDay1RewardCount + ((i - 1) * Runtime.DailyLoginRewardIncrement);
                }
            }
        }
        LocalSessionDataManager.dirtyBit = true;
    }

    public void CheckAndClaimReward()
    {
        if (Experiments.DailyLoginRewards == (int)RewardsCalender.DAILY) {
            return;
        }

        // Pays today's streak-day entry only if it is unclaimed, so repeated calls on one day
        // grant it once. Mystery boxes grant one box whatever the stored count.
        if (!rewardsData[CurrentLoginDay].ClaimStatus) {
            if (rewardsData[CurrentLoginDay].Type == DailyLoginRewardType.COIN) {
                Economy.AddCash(rewardsData[CurrentLoginDay].RewardCount);
                Track.TrackCounter("cash", "earn", "daily_reward", CurrentLoginDay.ToString(),
                    Economy.TotalCash.ToString(), rewardsData[CurrentLoginDay].RewardCount.ToString(), "", "", "");
            } else if (rewardsData[CurrentLoginDay].Type == DailyLoginRewardType.SUPER_SWAP) {
                PowerupDataManager.AddPowerups(PowerupTypes.SuperSwap, rewardsData[CurrentLoginDay].RewardCount);
                StoreScreenV3.RaiseOnPowerupGranted(PowerupTypes.SuperSwap);
            } else if (rewardsData[CurrentLoginDay].Type == DailyLoginRewardType.WORD_RADAR) {
                PowerupDataManager.AddPowerups(PowerupTypes.WordRadar, rewardsData[CurrentLoginDay].RewardCount);
                StoreScreenV3.RaiseOnPowerupGranted(PowerupTypes.WordRadar);
            } else if (rewardsData[CurrentLoginDay].Type == DailyLoginRewardType.WORD_REVEAL) {
                PowerupDataManager.AddPowerups(PowerupTypes.Alliance, rewardsData[CurrentLoginDay].RewardCount);
                StoreScreenV3.RaiseOnPowerupGranted(PowerupTypes.Alliance);
            }else if(rewardsData[CurrentLoginDay].Type == DailyLoginRewardType.BRONZE_MYSTERY_BOX)
            {
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.BRONZE, "daily_reward");
            }
            else if(rewardsData[CurrentLoginDay].Type == DailyLoginRewardType.SILVER_MYSTERY_BOX)
            {
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.SILVER, "daily_reward");
            }
            else if(rewardsData[CurrentLoginDay].Type == DailyLoginRewardType.GOLD_MYSTERY_BOX)
            {
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.GOLD, "daily_reward");
            }
            // Recording the claim time makes CanClaimTodaysRewards false until the server date
            // moves on. Clearing both flags lets the next day's streak and calendar checks run.
            rewardsData[CurrentLoginDay].ClaimStatus = true;
            LastDailyLoginRewardClaimTimeStamp = Game.ServerTime;
            loginSteakUpdated = false;
            calenderDaysUpdated = false;
            Game.dirtyBit = true;
            LocalNotification.ScheduleDailyLoginRewardsNotif();
        }
    }

    //For both monthly/milestone and Daily
    public bool CanClaimTodaysRewards()
    {
        if (Experiments.DailyLoginRewards == (int)RewardsCalender.DAILY) {
            return false;
        }

        DateTime lastDailyLoginRewardClaimDate = PSUtil.Epoch;
        lastDailyLoginRewardClaimDate = lastDailyLoginRewardClaimDate.AddSeconds(lastDailyLoginRewardClaimTimeStamp);

        DateTime currentDateTime = PSUtil.Epoch;
        currentDateTime = currentDateTime.AddSeconds(Game.ServerTime);

        // True only when the last claim falls on an earlier date; a claim time later than now also
        // gives false.
        if (lastDailyLoginRewardClaimDate.Date.CompareTo(currentDateTime.Date) < 0) {
            return true;
        }
        return false;
    }

    //For monthly/milestone rewards
    public void CheckAndClaimMileStoneRewards(bool autoClaim = false)
    {
        if (Experiments.DailyLoginRewards != (int)RewardsCalender.MONTHLY) //MileStone rewards are for monthly calendar
            return;

        // Milestones fall on calendar days 7, 14, 21 and 28, and day 0 is excluded. The box is
        // granted only when autoClaim is set.
        if ((CalenderDays % 7 == 0) && CalenderDays != 0)
        {
            MysteryBox.Mbox mileStoneRewardType = GetMileStoneRewardType();

            if (autoClaim) {
                Game.MysteryBox.MysteryBoxEarned(mileStoneRewardType, "daily_reward");
            }
        }
    }

    public MysteryBox.Mbox GetMileStoneRewardType()
    {
        MysteryBox.Mbox type = MysteryBox.Mbox.BRONZE;

        // Days 7 and 14 give bronze, 21 silver, 28 gold; any other day falls back to bronze.
        if (CalenderDays == 7
         || CalenderDays == MILESTONE_2) //minimum: 7 indicates week-1 & 14 indicates week-2 (specific days in calendar where milestone is reached) 
        {
            type = MysteryBox.Mbox.BRONZE;
        }
        else if (CalenderDays == MILESTONE_3)
        {
            type = MysteryBox.Mbox.SILVER;
        }
        else if (CalenderDays == MILESTONE_4) //maximum
        {
            type = MysteryBox.Mbox.GOLD;
        }
        return type;
    }

    //For monthly/milestone rewards
    public bool CanClaimMilestoneRewards()
    {
        if (Experiments.DailyLoginRewards != (int)RewardsCalender.MONTHLY) //MileStone rewards are for monthly calendar
        {
            return false;
        }

        // Same day rule as CheckAndClaimMileStoneRewards.
        bool possibleToClaimToday = ((CalenderDays % 7 == 0) && CalenderDays != 0);

        return possibleToClaimToday;
    }

    public void PerformApplicationPauseTasks()
    {
        // Streak and calendar day are moved to today before the claim, so CurrentLoginDay and
        // CalenderDays point at today's entries. Resetting the popup date afterwards makes the
        // popup show again.
        if (!loginSteakUpdated) {
            CheckAndSetResetLoginStreak(true);
        }
        if(!calenderDaysUpdated) {
            CheckAndUpdateCalenderDays();
        }
        if (CanClaimTodaysRewards())
        {
            CheckAndClaimReward();
            CheckAndClaimMileStoneRewards(true);
            UpdatePopupSeenDate(true);
        }
    }

    private bool ResetRewardsOnExperimentChange() {
        if (Experiments.DailyLoginRewards == (int)RewardsCalender.DAILY) {
            return false;
        } else if (Experiments.DailyLoginRewards == (int)RewardsCalender.MONTHLY) {
            // CheckAndSetRewards assigns boxes only in weekly mode, so a box left on any remaining
            // day asks for a rebuild here.
            for (int i = CurrentLoginDay; i <= 7; i++) {
                if (rewardsData[i].Type == DailyLoginRewardType.GOLD_MYSTERY_BOX
                  || rewardsData[i].Type == DailyLoginRewardType.SILVER_MYSTERY_BOX
                  || rewardsData[i].Type == DailyLoginRewardType.BRONZE_MYSTERY_BOX) {
                    return true;
                }
            }
        } else if (Experiments.DailyLoginRewards == (int)RewardsCalender.WEEKLY) {
            List<int> mysteryBoxes = Runtime.DlrMysteryBoxes;
            for (int i = CurrentLoginDay; i <= 7; i++) {
                // A rebuild is needed when a remaining day configured as a box holds a different
                // type; days configured as 0 are not checked.
                if (mysteryBoxes[i - 1] != 0) {
                    DailyLoginRewardType type = DailyLoginRewardType.BRONZE_MYSTERY_BOX;
                    if (mysteryBoxes[i - 1] == 2) {
                        type = DailyLoginRewardType.SILVER_MYSTERY_BOX;
                    }
                    else if (mysteryBoxes[i - 1] == 3) {
                        type = DailyLoginRewardType.GOLD_MYSTERY_BOX;
                    }

                    if (rewardsData[i].Type != type) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public JSONObject AddFieldsInJson(JSONObject obj)
    {
        // Entries use '[:]' and '[*]' so they don't clash with the ':' and ';' inside each entry's
        // own string. Calendar day and timestamps are not written here; SetGameDataFields reads
        // them from a separate object.
        obj.AddField(KEY_DAILY_LOGIN_REWARDS_DATA, PSUtil.ConvertAnyDictToString(rewardsData, "[:]", "[*]"));
        obj.AddField(KEY_DAILY_LOGIN_STREAK, LoginStreak.ToString());

        obj.AddField(KEY_DLR_POPUP_SEEN, dlrPopupSeenAt);
        obj.AddField(KEY_DLR_W2E_POPUP_SEEN, dlrW2ePopupSeenAt);

        return obj;
    }

    public void ParseDataFromJson(JSONObject obj)
    {
        // Each key must parse to a day already in rewardsData: an unparsable key becomes 0, and a
        // missing day makes the indexer throw. Existing entries are updated in place.
        Dictionary<string, string> tempRewardsData = PSUtil.ConvertStringToStringDictionary(obj.GetField(KEY_DAILY_LOGIN_REWARDS_DATA).str, "[:]", "[*]");
        foreach (KeyValuePair<string, string> item in tempRewardsData) {
            int key;
            int.TryParse(item.Key, out key);
            rewardsData[key].SetFromString(item.Value);
        }

        // Writes the field directly, so loading triggers neither the setter's weekly rebuild nor
        // the dirty flag.
        int.TryParse(obj.GetField(KEY_DAILY_LOGIN_STREAK).str, out loginStreak);

        if (obj.HasField(KEY_DLR_POPUP_SEEN)) {
            this.dlrPopupSeenAt = obj.GetField(KEY_DLR_POPUP_SEEN).str;
        }

        if (obj.HasField(KEY_DLR_W2E_POPUP_SEEN)) {
            this.dlrW2ePopupSeenAt = obj.GetField(KEY_DLR_W2E_POPUP_SEEN).str;
        }
    }

    public void SetGameDataFields(JSONObject jObj) {
        // These fields bypass their property setters, so a stored calendar day is not wrapped.
        int.TryParse(jObj.GetField(KEY_CALENDAR_DAY).str, out calenderDays);
        long.TryParse(jObj.GetField(KEY_LAST_CLAIM_TIME_STAMP).str, out lastDailyLoginRewardClaimTimeStamp);
        long.TryParse(jObj.GetField(KEY_START_TIME_STAMP).str, out loginRewardsCalenderStartTimeStamp);
    }

    public static bool CanShowDailyLoginRewardsPopup() {
        if (Experiments.DailyLoginRewards == (int)RewardsCalender.DAILY) //No popup for daily login reward 
            return false;

        if (GameController.currentGame != null) {
            if (GameController.currentGame.GameOver) {
                return false;
            }
        }

        bool eligibleForReward = Instance.CanClaimTodaysRewards();

        // On the install day the popup never shows; an eligible reward is claimed silently and the
        // economy display refreshed.
        if (Util.GetDaysSinceInstall() == 0) {
            if (eligibleForReward) {
                Instance.CheckAndSetResetLoginStreak();
                Instance.CheckAndUpdateCalenderDays();
                Instance.CheckAndClaimReward();
                GameEvents.RaiseOnQuickRefreshEconomy();
            }
            return false;
        }

        string strTodayDate = Util.ConvertTimestampToDateString2(Game.ServerTime);
        // Both dates go through the dd-MM-yyyy string, so only the calendar day is compared. An
        // empty seen date counts as today, which makes seenDiff false.
        DateTime todayDate = DateTime.ParseExact(strTodayDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
        DateTime lastPopupSeenDate = todayDate;

        if (!string.IsNullOrEmpty(Instance.dlrPopupSeenAt)) {
            lastPopupSeenDate = DateTime.ParseExact(Instance.dlrPopupSeenAt, "dd-MM-yyyy", CultureInfo.InvariantCulture);
        }

        bool seenDiff = DateTime.Compare(todayDate, lastPopupSeenDate) > 0;

        return eligibleForReward || seenDiff;
    }

    public void UpdatePopupSeenDate(bool reset = false) {
        // reset stores the date of timestamp 0, earlier than any real day, so the next check shows
        // the popup. Otherwise today's date hides it for the rest of the day unless a reward is
        // claimable.
        dlrPopupSeenAt = reset ? Util.ConvertTimestampToDateString2(0) : Util.ConvertTimestampToDateString2(Game.ServerTime);
        LocalSessionDataManager.dirtyBit = true;
    }

    public void UpdateDlrW2ePopupSeenDate() {
        dlrW2ePopupSeenAt = Util.ConvertTimestampToDateString2(Game.ServerTime);
        LocalSessionDataManager.dirtyBit = true;
    }

    public bool CanShowDlrW2ePopup() {
        // A popup never seen shows; after that it shows at most once per calendar day.
        if (dlrW2ePopupSeenAt == string.Empty) {
            return true;
        }

        string strTodayDate = Util.ConvertTimestampToDateString2(Game.ServerTime);
        DateTime todayDate = DateTime.ParseExact(strTodayDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
        DateTime lastPopupSeenDate = DateTime.ParseExact(dlrW2ePopupSeenAt, "dd-MM-yyyy", CultureInfo.InvariantCulture);
        return DateTime.Compare(todayDate, lastPopupSeenDate) > 0;
    }
}
