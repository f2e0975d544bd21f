/*
 * Decides when to show an in-game hint with the points left to the next level, and fills its text.
 * Settings come from Runtime.PlayerLevelProgressionInGameNotif, read as '$'-separated move
 * thresholds before a ':' and an XP value after it. With no setting, each threshold is 2 moves and
 * the XP value is 5. Hints apply only from level 2 up to, but not including, level 6. After
 * ResetMoveCount, they also wait for moveCount to reach that level's threshold.
 */
using System.Collections.Generic;
using WELREREN;
using UnityEngine;

public class PlayerLevelProgressionNotif : MonoBehaviour
{

    [SerializeField] private WELRERENText notifText;
    [SerializeField] private WELRERENText xp;


    const int MinLevel = 2;
    const int MaxLevel = 6;
    
    static bool showNotifAfterOneMove = false;
    public static int moveCount = 0;

    static int notifXp;

    /// <summary>
    /// Parsed again on every read. Parts that fail to parse become 0. It is indexed by CurrentLevel
    /// - 2, so levels 2–5 use the first four entries.
    /// </summary>
    public static List<int> NotifMoveCount
    {
        get
        {
            List<int> retList = new List<int>();
            string notif = Runtime.PlayerLevelProgressionInGameNotif;
            if (!string.IsNullOrEmpty(notif))
            {
                string notifExp = notif.Split(':')[0];
                string[] expArr = notifExp.Split('$');

                foreach(string s in expArr)
                {
                    int.TryParse(s, out int val);
                    retList.Add(val);
                }
            }
            else
            {
                var fallback = new List<int>();
                fallback.Add(2);
                fallback.Add(2);
                fallback.Add(2);
                fallback.Add(2);
                retList = fallback;
            }
            return retList;
        }
    }

    /// <summary>
    /// Reading index 1 of the split needs a ':' in the setting. This also writes the static notifXp
    /// as a side effect.
    /// </summary>
    public static int NotifXp
    {
        get
        {
            string notif = Runtime.PlayerLevelProgressionInGameNotif;
            if (!string.IsNullOrEmpty(notif))
            {
                string notifExp = notif.Split(':')[1];
                int.TryParse(notifExp, out notifXp);
            }
            else
            {
                notifXp = 5;
            }
            return notifXp;
        }
    }

    public void Init()
    {
        // For example, progress 130 of a 200 target shows "130/200" and "Score 70 points to reach
        // level" followed by the next level.
        xp.text = ((int)LevelProgressionManager.CurrentLevelProgress) + "/" + LevelProgressionManager.NextLevelTarget.ToString();
        int xpLeft = (int)(LevelProgressionManager.NextLevelTarget - LevelProgressionManager.CurrentLevelProgress);
        notifText.text = "Score " + xpLeft + " points to reach level " + (LevelProgressionManager.CurrentLevel + 1);
    }

    public static bool CanTriggerInGameNotif()
    {
        if (LevelProgressionManager.IsFeatureOn
            && LevelProgressionManager.CurrentLevel >= MinLevel
            && LevelProgressionManager.CurrentLevel < MaxLevel)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// True only when more than NotifXp points remain, and either no reset has happened yet or
    /// enough moves have passed. For example, with NotifXp 5 and 3 points left, it is false.
    /// </summary>
    public static bool CanShowNotif()
    {
        int levelProgress = (int)(LevelProgressionManager.NextLevelTarget - LevelProgressionManager.CurrentLevelProgress);
        if (NotifXp < levelProgress && (!showNotifAfterOneMove || moveCount >= NotifMoveCount[LevelProgressionManager.CurrentLevel - MinLevel]))
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Turns on the move threshold. Until the first reset, moveCount is ignored.
    /// </summary>
    public static void ResetMoveCount()
    {
        moveCount = 0;
        showNotifAfterOneMove = true;
    }
    
    public void NotifClick()
    {
        int xp = (int)(LevelProgressionManager.NextLevelTarget - LevelProgressionManager.CurrentLevelProgress);
        Track.TrackCounter(
            TrackingCategory.Dialog, "", xp.ToString(), "level_progress_ingame",
            TrackingTag.Click, LevelProgressionManager.CurrentLevel.ToString(), TrackingMetadata.SystemTriggered, "", "");
    }
}
