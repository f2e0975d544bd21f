using UnityEngine;
using System;
using UnityEngine.UI;

public class QuestBadgeShare : MonoBehaviour
{
    /// <summary>
    /// Set to the panel whose Awake ran most recently.
    /// </summary>
    public static QuestBadgeShare instance;
    public Image Questimage; public Text QuestDescription;
    public Transform SharePointA; public Transform SharePointB; public Transform SharePointC;

    /// <summary>
    /// Built from the quest id, e.g. quest 7 gives "ww_static_quest_7".
    /// </summary>
    private string screenshotFilename = string.Empty;
    private string shareInfo = string.Empty;
    private string badgeName = string.Empty;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Sprites for any other quest id are ignored.
    /// </summary>
    public void LoadBadgeForQuest(int id, Sprite s)
    {
        if (QuestCompletePanel.instance.CurrentQuest.Id == id)
        {
            Questimage.sprite = s;
        }
    }

    void OnEnable()
    {
        if (QuestCompletePanel.instance != null)
        {
            // Subscribes on every enable; OnDisable unsubscribes, so at most one handler is attached.
            GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;

            // Quest 0 uses a fixed badge name and sprite; other quests take the name and sprite
            // from WeeklyQuests.CurrentQuest, not from the panel's quest.
            if (QuestCompletePanel.instance.CurrentQuest.Id == 0)
            {
                Questimage.sprite = WeeklyQuests.GetSpriteForQuestId(0);
                badgeName = "Beginner's Quest";
                QuestDescription.text = "I just earned the " + badgeName + " badge.";
            }
            else
            {
                Questimage.sprite = WeeklyQuests.GetSpriteForQuestId(WeeklyQuests.CurrentQuest.Id);
                badgeName = WeeklyQuests.CurrentQuest.BadgeName;
                QuestDescription.text = "I just earned the " + badgeName + " badge.";
            }

            screenshotFilename = "ww_static_quest_" + QuestCompletePanel.instance.CurrentQuest.Id.ToString();
            string badgeNameForUpload = GetBadgeNameForShareInfo();
            // Share text format is "FirstName:Badge,Name": it rides in the share link, where a space ends it.
            shareInfo = Util.getFirstName(Game.Name, false) + ":" + badgeNameForUpload;
            Track.TrackCounter("dialog", "", "", "quest_share", "view", "", "", "", "");
        }
    }

    void OnDisable()
    {
        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
    }

    string GetBadgeNameForShareInfo()
    {
        // Example: "Beginner's Quest" becomes "Beginner's,Quest".
        string newStr = badgeName.Replace(" ", ",");
        Debug.LogError("Name for sharing on server is: " + newStr);
        return newStr;
    }

    /// <summary>
    /// Closes the completion panel first if it is open, then unsubscribes before the object is
    /// destroyed.
    /// </summary>
    public void Hide()
    {
        if (UIController.instance.questCompletePopup.activeSelf)
            UIController.instance.questCompletePopup.GetComponent<QuestCompletePanel>().CloseQuestCompPanel();

        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// Each share action checks for a connection first and shows a no-internet notice instead of
    /// sharing when there is none.
    /// </summary>
    public void ShareToFacebook()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        Track.TrackCounter("dialog", "", "", "quest_share", "fb", "", "", "", "");
        UIController.instance.ShareWithScreenShot(SharePointA, SharePointB, SharePointC,
            "com.facebook.katana",
            "",
            screenshotFilename,
            shareInfo,
            PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"),
            6,
            "quest");
    }

    /// <summary>
    /// Same flow as ShareToFacebook, with a different target package and tracking label.
    /// </summary>
    public void ShareToTwitter()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        Track.TrackCounter("dialog", "", "", "quest_share", "twitter", "", "", "", "");
        UIController.instance.ShareWithScreenShot(SharePointA, SharePointB, SharePointC,
            "com.twitter.android",
            "",
            screenshotFilename,
            shareInfo,
            PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"),
            6,
            "quest");
    }

    /// <summary>
    /// Passes an empty package name, unlike the other two share actions.
    /// </summary>
    public void OtherShare()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        Track.TrackCounter("dialog", "", "", "quest_share", "other", "", "", "", "");
        UIController.instance.ShareWithScreenShot(SharePointA, SharePointB, SharePointC,
            "", "",
            screenshotFilename,
            shareInfo,
            PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"),
            6, "quest");
    }
}
