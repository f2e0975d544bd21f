/*
 * Decides when the Instagram popup may appear and whether it offers a quest reward, and opens the
 * Instagram page for the current platform. View history is kept in Game.InstagramPopupDataString
 * as "timestamp:count". CanShowPopup parses that string into the static fields, and
 * SetPopupViewFields advances the count held in those fields and writes the string back.
 */
using WellaLor;
using UnityEngine;

public class InstagramQuestManager{
    private const string DELIM = ":";
    /// <summary>
    /// Shared by CanShowPopup, which loads them from the saved string, and SetPopupViewFields,
    /// which advances and saves them.
    /// </summary>
    private static long lastPopupViewTime = 0;
    private static int popupViewCount = 0;
    private const int COOLDOWN_DAYS_MAX_CAP = 7;
    
    public static bool CanShowReward()
    {
        //quest type SYNC ID
        string currentQuestId = Quests.GetQuestIdForQuestType(Quests.QuestCenterQuestType.followInstagram);
        // The reward applies while the quest id exists and its status is "0" or "1".
        // UpdateInstagramQuestToCompleted writes "2", which this check does not accept.
        if (!string.IsNullOrEmpty(currentQuestId) && (QuestsWrapper.GetStatusOfQuest(currentQuestId) == "0" || QuestsWrapper.GetStatusOfQuest(currentQuestId) == "1")){
            return true;
        }
        return false;
    }
    
    public static bool CanShowPopup()
    {
        /*
         * Rules:
         * popup to be shown once per day when quest avail
         * popup rest cooldown starts:
         *      at end of first day
         *      +24 hours at end of second day
         *      +48 hours at end of third day
         *      +72 and so on (capped at +168 hours, 7th day)
         */
        
        if (Util.GetDaysSinceInstall() < 1)
        {
            return false;
        }

        if (!CanShowReward())
        {
            return false;
        }

        string[] dataStringSplits = Game.InstagramPopupDataString.Split(new string[]{DELIM}, System.StringSplitOptions.None);

        // With no saved history (fewer than two fields), the popup may show at once.
        if (dataStringSplits.Length < 2)
        {
            return true;
        }
        
        // A failed TryParse sets the field to 0.
        long.TryParse(dataStringSplits[0], out lastPopupViewTime);
        int.TryParse(dataStringSplits[1], out popupViewCount);

        // The wait is 1 day plus one day per past view, capped at 7 extra days. After 3 views the
        // popup needs 4 days since the last view; after 10 views it needs 8.
        int cooldownDaysCount = popupViewCount;

        if (cooldownDaysCount > COOLDOWN_DAYS_MAX_CAP)
        {
            cooldownDaysCount = COOLDOWN_DAYS_MAX_CAP;
        }
        
        return Util.GetDayDiffBetweenTimestamps(lastPopupViewTime, PSUtil.GetCurrentTimestamp()) >= 1 + cooldownDaysCount;
    }

    public static void SetPopupViewFields()
    {
        lastPopupViewTime = PSUtil.GetCurrentTimestamp();
        // Builds on the in-memory count, which CanShowPopup loads from the saved string, so
        // calling CanShowPopup first keeps the saved count continuous.
        popupViewCount += 1;
        var popupData = lastPopupViewTime + DELIM + popupViewCount;

        Game.InstagramPopupDataString = popupData;
    }

    public static int GetRewardValue()
    {
        string currentQuestId = Quests.GetQuestIdForQuestType(Quests.QuestCenterQuestType.followInstagram);
        if (string.IsNullOrEmpty(currentQuestId))
        {
            return 0;
        }

        return Quests.GetRewardValueForQuestId(currentQuestId);
    }

    public static void OpenWordwarsInstagramPage()
    {
	    int platform = PSUtil.GetPlatform();
	    // Platform 0 calls the Android Java helper statically and platform 1 goes through
	    // IOSBridge; any other value does nothing.
	    if(platform == 0) {
		    using (AndroidJavaClass javaObject = new AndroidJavaClass("unitynotification.Util")) {
			    javaObject.CallStatic("OpenInstagramPage", "wordwarsgame");
		    }
	    } else if(platform == 1) {
		    IOSBridge.OpenInstagramPage("wordwarsgame");
	    }
    }

    public static void UpdateInstagramQuestToCompleted()
    {
        Quests.UpdateInGameQuestStatus(Quests.GetQuestIdForQuestType(Quests.QuestCenterQuestType.followInstagram), "2");
    }
}
