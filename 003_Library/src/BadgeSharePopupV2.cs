/*
 * Shows a popup for sharing a quest badge. Initialize reads the quest id from its first parameter,
 * fills in the badge image and texts, and subscribes to badge-download events so a sprite that
 * arrives later still appears. The three share buttons send the same screenshot name and caption
 * to UIController, and each differs only in the target app package. OnDestroy unsubscribes and
 * records the close.
 */
using Library;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class BadgeSharePopupV2 : WellaLor.PopupScreen
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Image blackOverlay;
    [SerializeField] private Image badgeImg;
    [SerializeField] private TMP_Text title, badgeName, badgeDesc;

    private string _screenshotFilename;
    private string _shareInfo;
    private int questId;

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // With no parameters, questId stays 0, Setup never runs and no event handler is added.
        if (parameters.Length > 0)
        {
            questId = (int) parameters[0];
            Setup();
            GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
        }
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Ignores downloads for other quests, so only the badge for this popup's questId replaces the
    /// image.
    /// </summary>
    public void LoadBadgeForQuest(int id, Sprite s)
    {
        if(id == questId)
        {
            badgeImg.sprite = s;
        }
    }
    void OnDestroy()
    {
        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
        Track.TrackCounter("dialog", "", "", "invite", "close", "", "", "", "");
    }

    public void Setup()
    {
        Sprite sprite = WeeklyQuests.GetSpriteForQuestId(questId);
        // A null sprite leaves the current image until LoadBadgeForQuest receives the downloaded
        // one.
        if (sprite != null)
        {
            badgeImg.sprite = sprite;
            badgeImg.GetComponent<RectTransform>().transform.DOPunchScale(Vector3.one, 0.5f, 1, 0.5f);
        }
        // Quest 0 uses fixed beginner texts. For other ids, a quest that is not found leaves the
        // texts unchanged.
        if (questId == 0)
        {
            badgeName.text = "Beginner's Quest";
            badgeDesc.text = "No one starts off being excellent.";
            title.text = "Share your badge";
        }
        else
        {
            WeeklyQuest currentQuest = WeeklyQuests.GetQuestForId(questId);

            if (currentQuest != null)
            {
                badgeName.text = currentQuest.BadgeName;
                badgeDesc.text = currentQuest.BadgeDescription;
                title.text = "Share your badge";
            }
        }

        // For example, quest 3 gives "ww_static_quest_3". The caption joins the first name and the
        // badge name with a colon.
        _screenshotFilename = "ww_static_quest_" + questId.ToString();
        _shareInfo = Util.getFirstName(Game.Name, false) + ":" + badgeName.text;
        Track.TrackCounter("dialog", "", "", "invite", "view", "", "", "", "");
    }
    
    public void MessengerShare()
    {
        // Messenger and Facebook use their package names. MoreShare passes an empty package name
        // instead.
        UIController.instance.ShareWithStaticImage("com.facebook.orca", "", _screenshotFilename, _shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "badge");
        Track.TrackCounter("dialog", "", "", "invite", "messenger", "", "", "", "");
    }

    public void FbShare()
    {
        UIController.instance.ShareWithStaticImage("com.facebook.katana", "", _screenshotFilename, _shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "badge");
        Track.TrackCounter("dialog", "", "", "invite", "fb", "", "", "", "");
    }

    public void MoreShare()
    {
         UIController.instance.ShareWithStaticImage("", "", _screenshotFilename, _shareInfo, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "badge");
        Track.TrackCounter("dialog", "", "", "invite", "more", "", "", "", "");
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }
}
