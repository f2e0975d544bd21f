/*
 * Holds one daily quest's data: id, type, description, numeric and string progress against
 * targets, coin reward, status and bucket. The constructor sets all of these, and they stay
 * public.
 */
using UnityEngine;

public class DailyQuest
{
    public string questId;
    public DailyQuestType questType;
    public string desc;
    public int curProgress;
    public int target;
    public string miscProgress;
    public string miscTarget;
    public int reward;
    public Status  status;
    public int bucket;

    public DailyQuest(string questId, DailyQuestType questType, string desc, int curProgress, int target, string miscProgress, string miscTarget, int reward, Status status, int bucket)
    {
        this.questId = questId;
        this.questType = questType;
        this.desc = desc;
        this.curProgress = curProgress;
        this.target = target;
        this.miscProgress = miscProgress;
        this.miscTarget = miscTarget;
        this.reward = reward;
        this.status = status;
        this.bucket = bucket;
    }

    /// <summary>
    /// The values 0 to 2 are set explicitly, so they stay fixed wherever the status is handled as
    /// an int.
    /// </summary>
    public enum Status
    {
        IN_PROGRESS = 0,
        COMPLETED = 1,
        CLAIMED = 2
    }
}
