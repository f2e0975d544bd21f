/*
 * Keeps subscription state in static fields and saves it as one JSON object in a local file: popup
 * timestamps and view count, the reward day group and its per-day reward list, and banner and flag
 * values. Until Load runs, every field keeps its initial value. Save writes all ten keys back,
 * while ResetData and the setters change memory only. Daily reward entries are keyed by day index
 * as a string, each holding a powerup name and a "Y"/"N" claimed flag. Popup gating combines an
 * experiment switch, subscription status, turn count and two six-hour cooldowns.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

public class SubscriptionDataManager : MonoBehaviour
{
    private const string FILE_SUBSCRIPTION = "subscription.dat";
    public const int MIN_MOVES_TO_SHOW_SUBSCRIPTIONS = 15;
    public const int COOLDOWN_IN_HOURS = 6;

    /// <summary>
    /// The cooldown checks add COOLDOWN_IN_HOURS * 3600 to these values and compare the sum with
    /// PSUtil.GetCurrentTimestamp, so they are treated as seconds.
    /// </summary>
    public static long lastPopupSeenOnStoreAt = 0;
    public static long lastPopupSeenAt = 0;
    public static long popupViews = 0;

    /// <summary>
    /// Holds the loopTurn last passed to ResetRewardList, and CheckIfDailyRewardFetched compares
    /// against it.
    /// </summary>
    public static long dayGroup = 0;
    public static bool dailyRewardClaimed = false;
    public static bool seenRewardAnim = false;
    public static bool dlrAutoPopped = false;
    public static bool canShowFeedbackText = true;
    public static JSONObject rewardList = new JSONObject();

    /// <summary>
    /// "M" makes SubscriptionPanel show the monthly offer, and the panel rewrites this value on
    /// each init.
    /// </summary>
    public static string lastBannerView = "M";

    /// <summary>
    /// A missing or unreadable file leaves every field at its current value. Only "dap" and "csft"
    /// are checked with HasField; every other key is read directly from the JSON.
    /// </summary>
    public static void Load()
    {
        string text = string.Empty;
        try
        {
            text = Util.LoadTextFromFile(FILE_SUBSCRIPTION);
        }
        catch (Exception ex)
        {
            Debug.LogError("Could not load contents from bubble pop file : " + ex.Message);
        }
        if (!string.IsNullOrEmpty(text))
        {
            JSONObject json = new JSONObject(text);

            lastPopupSeenOnStoreAt = json.GetField("lpsosa").i;
            lastPopupSeenAt = json.GetField("lpsa").i;
            popupViews = json.GetField("pv").i;
            dayGroup = json.GetField("dg").i;
            dailyRewardClaimed = json.GetField("drc").b;
            rewardList = json.GetField("rl");
            lastBannerView = json.GetField("lbv").str;
            seenRewardAnim = json.GetField("sra").b;
            if (json.HasField("dap"))
            {
                dlrAutoPopped = json.GetField("dap").b;
            }
            if (json.HasField("csft"))
            {
                canShowFeedbackText = json.GetField("csft").b;
            }
        }
    }
    public static void Save()
    {
        JSONObject json = new JSONObject();

        json.AddField("lpsosa", lastPopupSeenOnStoreAt);
        json.AddField("lpsa", lastPopupSeenAt);
        json.AddField("pv", popupViews);
        json.AddField("dg", dayGroup);
        json.AddField("drc", dailyRewardClaimed);
        json.AddField("rl", rewardList);
        json.AddField("lbv", lastBannerView);
        json.AddField("sra", seenRewardAnim);
        json.AddField("dap", dlrAutoPopped);
        json.AddField("csft", canShowFeedbackText);

        // Print(false) writes the compact single-line form of the JSON.
        Util.WriteTextToFile(FILE_SUBSCRIPTION, json.Print(false));
    }

    /// <summary>
    /// Leaves lastBannerView, seenRewardAnim, dlrAutoPopped and canShowFeedbackText unchanged, and
    /// writes nothing to disk until Save is called.
    /// </summary>
    public static void ResetData()
    {
        lastPopupSeenOnStoreAt = 0;
        lastPopupSeenAt = 0;
        popupViews = 0;

        dayGroup = 0;
        dailyRewardClaimed = false;
        rewardList = new JSONObject();
    }

    public static bool CheckIfDailyRewardFetched(int loopTurn)
    {
        if (dayGroup != loopTurn)
            return false;
        else
            return true;
    }

    public static bool CheckIfDailyRewardClaimed()
    {
        string curDate = Util.ConvertTimestampToDateString2(Game.ServerTime);
        // Both dates are parsed with the same day-month-year pattern, so the comparison below
        // works on whole calendar days.
        DateTime presentDate = DateTime.ParseExact(curDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);

        // When no claim date is stored, the 1970 default keeps the check below from ever passing.
        DateTime claimedDate = new DateTime(1970, 1, 1);
        if (!string.IsNullOrEmpty(Game.LastSubPowerupClaimDate))
        {
            claimedDate = DateTime.ParseExact(Game.LastSubPowerupClaimDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
        }

        // A claim recorded on the same calendar day as server time counts as claimed, as does a
        // stored date later than today.
        if (presentDate <= claimedDate)
        {
            return true;
        }

        // The reward slot cycles every five days: for example, 12 days since subscription gives 12
        // % 5 = 2, which is key "2".
        string key = (Subscriptions.GetDaysSinceSubscription() % 5).ToString();

        if (rewardList.HasField(key))
        {
            JSONObject curRewardObj = rewardList.GetField(key);

            // Only the exact string "Y" counts; "N" or any other value falls through to false.
            if (curRewardObj.GetField("claimed").str == "Y")
            {
                return true;                
            }
        }

        return false;
    }

    public static void DailyRewardClaimed()
    {
        // Uses the same key rule as CheckIfDailyRewardClaimed. If no entry exists for the key,
        // only the claim date below is updated.
        string key = (Subscriptions.GetDaysSinceSubscription() % 5).ToString();

        if (rewardList.HasField(key))
        {
            JSONObject curRewardObj = rewardList.GetField(key);
            string claimedValue = "Y";

            curRewardObj.SetField("claimed", claimedValue);
            rewardList.SetField(key, curRewardObj);
        }

        // Storing today's server date makes CheckIfDailyRewardClaimed return true for the rest of
        // the day, whether or not a list entry was found.
        Game.LastSubPowerupClaimDate = Util.ConvertTimestampToDateString2(Game.ServerTime);
    }

    public static bool CanAvailFreeTrial()
    {
        return !Game.IsFreeTrialUsed && Experiments.Subscriptions == 1;
    }

    /// <summary>
    /// Returns an empty list when the day has no entry, otherwise two items: the powerup name, then
    /// the claimed flag.
    /// </summary>
    public static List<string> FetchRewardForDay(int dayNumber)
    {
        string key = dayNumber.ToString();
        List<string> returnVal = new List<string>();

        if (rewardList.HasField(key))
        {
            JSONObject curRewardObj = rewardList.GetField(key);

            string powerupType = curRewardObj.GetField("powerup").str;
            string claimedValue = curRewardObj.GetField("claimed").str;

            returnVal.Add(powerupType);
            returnVal.Add(claimedValue);
        }

        return returnVal;
    }

    public static void AddRewardToList(PowerupTypes powerupType, string day)
    {
        JSONObject reward = new JSONObject();
        reward.AddField("powerup", powerupType.ToString());
        reward.AddField("claimed", "N");

        // SetField replaces any entry already stored for the same day, so re-adding a day resets
        // it to unclaimed.
        rewardList.SetField(day, reward);
    }

    public static void ResetRewardList(int loopTurn)
    {
        rewardList = new JSONObject();
        dayGroup = loopTurn;
    }

    public static string LastBannerView
    {
        get { return lastBannerView; }
        set { lastBannerView = value; }
    }

    public static bool SeenRewardAnim
    {
        get { return seenRewardAnim; }
        set { seenRewardAnim = value; }
    }

    public static bool DlrAutoPopped
    {
        get { return dlrAutoPopped; }
        set { dlrAutoPopped = value; }
    }

    public static bool CanShowFeedbackText
    {
        get { return canShowFeedbackText; }
        set { canShowFeedbackText = value; }
    }

    public static void UpdateLastPopupSeenOnStoreTimestamp()
    {
        lastPopupSeenOnStoreAt = PSUtil.GetCurrentTimestamp();
    }

    /// <summary>
    /// Returns false when the experiment is off, a subscription is active, or fewer than 15 turns
    /// have been played.
    /// </summary>
    public static bool CanShowSubscriptionPopup()
    {
        if (Experiments.Subscriptions == 0 ||
            Subscriptions.IsSubscriptionActive() ||
            Game.TotalTurnCount < MIN_MOVES_TO_SHOW_SUBSCRIPTIONS)
            return false;

        long curRewardClaimTime = PSUtil.GetCurrentTimestamp();

        // Both the last popup and the last store popup must be at least 21600 seconds old. For
        // example, with lastPopupSeenAt = T, a current time of T+21599 fails and T+21600 passes.
        if ((curRewardClaimTime >= (lastPopupSeenAt + (COOLDOWN_IN_HOURS * 3600))) &&
            !(curRewardClaimTime < (lastPopupSeenOnStoreAt + (COOLDOWN_IN_HOURS * 3600))))
            return true;

        return false;
    }

    /// <summary>
    /// Every second view applies a longer cooldown. The value comes from Runtime.SubsCooldown, in
    /// hours: index 2 for subscribers, index 1 for payers, and index 0 otherwise.
    /// </summary>
    public static void UpdateSubscriptionPopupViewCooldown()
    {
        lastPopupSeenAt = PSUtil.GetCurrentTimestamp();
        popupViews++;

        if (popupViews == 2)
        {
            List<int> subsCooldown = Runtime.SubsCooldown;
            int cooldown = subsCooldown[0];

            if (Game.IsSubscriber)
            {
                cooldown = subsCooldown[2];
            }
            else if (Game.IsPayer)
            {
                cooldown = subsCooldown[1];
            }

            if (cooldown > COOLDOWN_IN_HOURS)
            {
                // Moves the timestamp into the future so that, with the six-hour check, the total
                // wait equals the cooldown. For example, a cooldown of 24 sets now + 18*3600, and
                // the popup is allowed 24 hours later.
                lastPopupSeenAt = PSUtil.GetCurrentTimestamp() + ((cooldown - COOLDOWN_IN_HOURS) * 3600);
            }

            // Resetting the counter makes the longer cooldown apply on every second view rather
            // than only once.
            popupViews = 0;
        }
    }
}
