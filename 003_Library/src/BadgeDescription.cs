/*
 * Shows a badge dialog for a quest. Show fills in the image, name, description and a local date,
 * and prepares the screenshot name and share text that ShareBadge sends later. It also subscribes
 * to badge download events so that a sprite arriving later can replace the image. Hide removes
 * that handler and deactivates the screen, so Show and Hide are meant to be called in pairs.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BadgeDescription : MonoBehaviour
{
    public static BadgeDescription instance;

    public GameObject screen;

    public Image badgeImage;

    public Text badgeName;

    public Text date;

    public Text badgeDesc;

    private string screenshotFilename;

    private string shareInfo;

    private int _questId;

    private void Awake()
    {
        BadgeDescription.instance = this;
        this.screen = base.gameObject;
    }

    public void LoadBadgeForQuest(int id, Sprite s)
    {
        // Downloads for other quests are ignored, and only the quest last passed to Show updates
        // the image.
        if (id == this._questId)
        {
            this.badgeImage.sprite = s;
        }
    }

    public void Show(int questId)
    {
        Track.TrackCounter("dialog", "", "", "badge", "view", "", "", "", "");
        // Sets an enlarged base scale before the punch tween below, which shakes around this
        // scale.
        this.badgeImage.GetComponent<RectTransform>().transform.localScale = new Vector3(3.7f, 3.7f, 3.7f);
        this._questId = questId;
        // Subscribes before the cached sprite lookup so that a download finishing afterwards still
        // reaches LoadBadgeForQuest.
        GameEvents.OnSuccessfullBadgeDownload += new GameEvents.SuccessfullBadgeDownload(this.LoadBadgeForQuest);
        Sprite spriteForQuestId = WeeklyQuests.GetSpriteForQuestId(questId);
        if (spriteForQuestId != null)
        {
            this.badgeImage.sprite = spriteForQuestId;
        }
        this.badgeImage.GetComponent<RectTransform>().transform.DOPunchScale(Vector3.one, 0.5f, 1, 0.5f);
        // Quest id 0 is the beginner's quest, which is dated from the game's creation time instead
        // of a quest start time.
        if (questId == 0)
        {
            this.badgeName.text = "Beginner's Quest";
            this.badgeDesc.text = "No one starts off being excellent.";
            Text text = this.date;
            // Both timestamps are read as Unix seconds, and format "M" shows only month and day,
            // e.g. 86400 gives January 2 in UTC before local conversion.
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dateTime = dateTime.AddSeconds((double)Convert.ToInt64(Game.Created));
            dateTime = dateTime.ToLocalTime();
            text.text = dateTime.ToString("M");
        }
        else
        {
            WeeklyQuest questForId = WeeklyQuests.GetQuestForId(questId);
            if (questForId != null)
            {
                this.badgeName.text = questForId.BadgeName;
                this.badgeDesc.text = questForId.BadgeDescription;
                Text text2 = this.date;
                DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                dateTime = dateTime.AddSeconds((double)questForId.StartTs);
                dateTime = dateTime.ToLocalTime();
                text2.text = dateTime.ToString("M");
            }
        }
        this.screenshotFilename = "ww_static_quest_" + questId.ToString();
        // The share text is the player's first name and the badge title joined by a colon, using
        // whatever the name field holds after the branch above.
        this.shareInfo = Util.getFirstName(Game.Name, false) + ":" + this.badgeName.text;
    }

    public void ShareBadge()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0, new object[0]);
            return;
        }
        UIController.instance.ShareWithStaticImage("", "", this.screenshotFilename, this.shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "badge");
        Track.TrackCounter("dialog", "", "", "badge", "share", "", "", "", "");
    }

    public void Hide()
    {
        SoundController.data.playTap();
        GameEvents.OnSuccessfullBadgeDownload -= new GameEvents.SuccessfullBadgeDownload(this.LoadBadgeForQuest);
        this.screen.SetActive(value: false);
    }

    public void CloseClicked()
    {
        SoundController.data.playTap();
        this.Hide();
    }
}
