/*
 * Builds a grid of badges for completed weekly quests each time the screen is enabled, and
 * destroys the screen when it is disabled. CreateBadgeList adds slots in rows of three and fills
 * them newest entry first, with a date under each badge whose sprite is available.
 * LoadBadgeForQuest later drops in sprites from the download event, using the same slot order.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using WellaLor;

public class BadgeScreen: TweenedScreen
{
    private GameObject badgeInfoPanel;

	[Space]
	[Header ("PUBLIC GAMEOBJECT REFERENCES")]
	public GameObject badgeInfoPrefab;
	public GameObject currentQuestPanel;
	public GameObject badgeListContent;
	public GameObject badgePrefab;
	public GameObject badgeCollectionPanel;
	public TMP_Text badgeCountTitle;    

	/// <summary>
	/// Quest ids parsed from Game.QuestsCompleted in stored order. Slot 0 shows the last entry.
	/// </summary>
	private int[] questsCompleted;

    private void Awake()
    {
        // Event subscribed for image download callback
        GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
        GameEvents.onWeeklyQuestRerollCompleted += Setup;
    }

	public void LoadBadgeForQuest(int id,Sprite s)
    {
		if (questsCompleted != null)
		{
			for(int i=0;i< questsCompleted.Length;i++)
			{
				if(questsCompleted[i] == id)
				{
					// Slots are filled newest first (see CreateBadgeList), so entry i sits in slot Length-1-i.
					int slot = questsCompleted.Length - 1 - i;
					if(badgeListContent.transform.childCount> slot)
						badgeListContent.transform.GetChild(slot).GetComponent<Image>().sprite = s;
				}
			}
		}
    }

    private void OnEnable()
    {
        Track.TrackCounter("dialog", "", "", "badge_case", "view");

        if (WeeklyQuests.CurrentQuest == null)
        {
            currentQuestPanel.transform.parent.gameObject.SetActive(false);
            // With no current quest, the quest panel is hidden and the collection's top offset
            // moves to -220 instead of -600 to fill the space.
            badgeCollectionPanel.GetComponent<RectTransform>().offsetMax = new Vector2(badgeCollectionPanel.GetComponent<RectTransform>().offsetMax.x,-220f);
        }
        else
        {
            currentQuestPanel.transform.parent.gameObject.SetActive(true);
            badgeCollectionPanel.GetComponent<RectTransform>().offsetMax = new Vector2(badgeCollectionPanel.GetComponent<RectTransform>().offsetMax.x,-600f);
        }

        CreateBadgeList();
        UIController.instance.HideWeeklyQuestNotifDot();
    }

    public void OnBackButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "badge_case", "back");
        SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
    }

    private void CreateBadgeList()
    {
        string quests = Game.QuestsCompleted.Substring(0, Game.QuestsCompleted.Length - 1);
        questsCompleted = PSUtil.StringToIntArray(quests);
        int loops = 0;
        int numBadges = questsCompleted.Length;
        int numBadgeSlots = badgeListContent.transform.childCount;
        // Adds rows of three when there are more badges than slots. Example: 10 badges and 6 slots
        // give (10 - 6) / 3 = 1 row, plus one more because 10 % 3 = 1, so 2 rows and 12 slots.
        if (numBadges > numBadgeSlots)
        {
            loops = (numBadges - numBadgeSlots) / 3;
            if ((numBadges%3) > 0)
            {
                loops++;
            }
        }
        for (int i = 0; i < loops; i++)
        {
            Instantiate(badgePrefab, badgeListContent.transform);
            Instantiate(badgePrefab, badgeListContent.transform);
            Instantiate(badgePrefab, badgeListContent.transform);
        }
        int badgeCounter = 0;

        foreach (TMP_Text text in badgeListContent.GetComponentsInChildren<TMP_Text>())
        {
            text.gameObject.SetActive(false);
        }
        // Walks the ids backwards, so [4, 7, 9] puts 9, 7 and 4 into slots 0, 1 and 2.
        for (int i = questsCompleted.Length-1; i >= 0; i--)
        {
            CreateBadge(badgeCounter, questsCompleted[i]);
            badgeCounter++;
        }
        badgeCountTitle.text = "" + numBadges;
    }

    private void CreateBadge(int badgeId, int questId)
    {
        Sprite s = WeeklyQuests.GetSpriteForQuestId(questId);

        // Without a sprite, the slot keeps its prefab image and its hidden label.
        if (s != null)
        {
            Transform badge = badgeListContent.transform.GetChild(badgeId);
            badge.GetComponent<Image>().sprite = s;
			TMP_Text badgeText = badge.transform.GetChild(0).GetComponent<TMP_Text>();
			// Quest id 0 is dated from Game.Created. Any other id uses its quest's StartTs, and
			// stays undated if GetQuestForId returns null.
			if (questId == 0)
			{
				badgeText.text = PSUtil.ConvertTimestampToDateString(System.Convert.ToInt64(Game.Created));
				badgeText.gameObject.SetActive(true);
			}
			else
			{
				WeeklyQuest quest = WeeklyQuests.GetQuestForId(questId);
				if (quest != null)
				{
					badgeText.text = PSUtil.ConvertTimestampToDateString(quest.StartTs);
					badgeText.gameObject.SetActive(true);
				}
			}
        }
        Button badgeButton = badgeListContent.transform.GetChild(badgeId).GetComponent<Button>();
        // Slots are reused on each enable, so old listeners are removed to keep one click handler
        // per slot.
        badgeButton.onClick.RemoveAllListeners();
        badgeButton.onClick.AddListener(() => ShowBadgeInfo(questId));

    }

    private void ShowBadgeInfo(int questId)
    {
        Track.TrackCounter("dialog", "", "", "badge_case", "badges");
        SoundController.data.playTap();
        PSScreenManager.ShowPopupImmediate<BadgeSharePopupV2>(questId);
    }

    public void OnQuestPanelClicked()
    {
        if (QuestPanel.instanceBadgeScreen != null)
        {
            QuestPanel.instanceBadgeScreen.QuestPanelClickedUnityEvent();
        }
    }

    private void OnDisable()
    {
        // Destroying on disable makes the next opening build a fresh screen, and OnDestroy then
        // unsubscribes from both events.
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        GameEvents.onWeeklyQuestRerollCompleted -= Setup;
        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
    }

    void Setup(WeeklyQuest currQuest)
    {
        QuestPanel.instanceBadgeScreen.init(null);
    }
}
