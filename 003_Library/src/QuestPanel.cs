/*
 * Shows the current weekly quest on a panel with its title, goal text, time left, badge sprite,
 * tips and avatars of friends who finished it. Awake stores the instance in one of two static
 * slots, chosen by the current screen, and subscribes to the reroll and badge-download events;
 * OnDestroy removes both subscriptions. OnEnable and the reroll event both call init, which reads
 * the shared WeeklyQuests and Game state, swaps in a new quest when the shown one has expired, and
 * fills the UI. QuestPanelClicked plays a tap, sends tracking, bumps a click count in PlayerPrefs
 * and opens either the quest center or the description popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestPanel : MonoBehaviour
{
    /// <summary>
    /// Awake fills one of these two slots, so a later panel on the same kind of screen overwrites
    /// the earlier reference.
    /// </summary>
    public static QuestPanel instanceHomeScreen;
    public static QuestPanel instanceBadgeScreen;

    private const string COLOR_OPENING_TAG_WHITE = "<color=#ffffff>";
    private const string COLOR_OPENING_TAG_GREEN = "<color=#00ce3a>";
    private const string COLOR_CLOSING_TAG = "</color>";

    /// <summary>
    /// Only the PlayerPrefs copy lasts between runs; GetQuestPanelClickCount reloads this field
    /// from it whenever the key exists.
    /// </summary>
    private int questPanelClickCount = 0;
    private int curScore = 0;
    private int targetScore = 0;
    private GameObject screen;
    private string track_o = string.Empty;
    /// <summary>
    /// Set by init, so AlternateTipsRequirement stays false until init has run at least once.
    /// </summary>
    private long currTs = 0;
    /// <summary>
    /// The quest the panel shows; init sets it only when called without an argument, or when an
    /// expired quest is replaced.
    /// </summary>
    WeeklyQuest currentQuest = null;

    #region GameObjects
    #region PUBLIC GAMEOBJECT REFERENCES
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    [SerializeField] public Button panelButton = default;
    [SerializeField] public GameObject questDescPrefab = default;
    [SerializeField] public TMP_Text questDescText = default;
    [SerializeField] public Image questBadge = default;
    [SerializeField] public TMP_Text timer = default;
    [SerializeField] public TMP_Text title = default;
    [SerializeField] private GameObject tipsMysteryBox = default;
    [SerializeField] private TMP_Text tipMysteryBoxText = default;
    [SerializeField] private GameObject tipsAlternate = default;
    [SerializeField] private TMP_Text tipsAlternateText = default;
    [SerializeField] private TMP_Text tipsBeginnerQuest = default;
    [SerializeField] private List<QuestPanelProfileImage> friendProfileImages = default;
    #endregion

    public GameObject Screen { get => screen; }
    /// <summary>
    /// Invoked by the panel button listener that init installs.
    /// </summary>
    [SerializeField] UnityEvent OnPanelClick;

    #endregion


    /// <summary>
    /// True once more than three times Constants.ONE_DAY_IN_SECONDS has passed since the quest's
    /// StartTs, or once the player is past the first sub-quest.
    /// </summary>
    bool AlternateTipsRequirement { get
        {
            var condition = false;
            if (currentQuest != null && currTs > 0)
            {
                if (currTs > currentQuest.StartTs + Constants.ONE_DAY_IN_SECONDS * 3 || Game.CurrentQuestSubId > 0)
                {
                    condition = true;
                }
            }
            return condition;
        } 
    }

    #region Initialization Functions

    void Awake()
    {
        // A CurScreen value of 2 selects the home slot; every other value goes to the badge slot.
        if (Util.CurScreen == 2)
        {
            instanceHomeScreen = this;
        }
        else
        {
            instanceBadgeScreen = this;
        }

        screen = gameObject; ;

        // Subscribing here rather than in OnEnable keeps the handlers attached while the panel is
        // disabled, and the pairing with OnDestroy stops a destroyed panel from being called.
        GameEvents.onWeeklyQuestRerollCompleted += init;
        GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
    }

    private void OnEnable()
    {
        // Refreshes the contents every time the panel becomes visible.
        init();
    }

    public void init(WeeklyQuest currentQuest = null)
    {
        // With no quest loaded, the UI keeps whatever it showed before.
        if (WeeklyQuests.CurrentQuest == null)
        {
            return;
        }

        if (currentQuest == null)
        {
            this.currentQuest = currentQuest = WeeklyQuests.CurrentQuest;
        }

        string questSummaryText;
        bool isBeginnerQuest = false;

        currTs = PSUtil.GetCurrentTimestamp();
        // For an expired quest the shared quest is cleared, quest data is reloaded and progress is
        // rechecked, and any replacement quest is then shown instead.
        if (currTs > currentQuest.EndTs)
        {
            WeeklyQuests.CurrentQuest = null;
            WeeklyQuests.instance.LoadQuestData();
            Game.CheckAndUpdateQuestInProgress();
            if (WeeklyQuests.CurrentQuest != null)
            {
                this.currentQuest = currentQuest = WeeklyQuests.CurrentQuest;
            }
        }

        // Stops if the reload still produced no current quest.
        if (WeeklyQuests.CurrentQuest == null)
        {
            return;
        }

        PopulateFriendsCompletedQuest();

        // Clearing first keeps repeated init calls from stacking duplicate listeners on the
        // button.
        panelButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(() =>
        {
            if (OnPanelClick != null)
            {
                OnPanelClick.Invoke();
            }
        });

        // Target and progress come from strings; TryParse leaves 0 in the field when a string does
        // not parse. The sub-quest is chosen by Game.CurrentQuestSubId.
        int.TryParse(currentQuest.Quests[Game.CurrentQuestSubId].QuestInfo, out targetScore);
        int.TryParse(Game.CurrentQuestProgress, out curScore);

        questSummaryText = currentQuest.Quests[Game.CurrentQuestSubId].GetReadableInfo();

        // Exactly one of the two tip objects is active; the beginner branch below can hide both.
        tipsMysteryBox.SetActive(!AlternateTipsRequirement);
        tipsAlternate.SetActive(AlternateTipsRequirement);

        title.text = questSummaryText;
        // Id 0 is handled as the beginner quest here and below, with its own wording and tip.
        questDescText.text = currentQuest.Id == 0 ? "to earn Quest Badge!" : "to earn Weekly Quest Badge!";
        timer.text = Util.GetQuestTime(currentQuest.EndTs);

        questBadge.sprite = WeeklyQuests.GetSpriteForQuestId(currentQuest.Id);
        if (currentQuest.Id == 0)
        {
            tipsBeginnerQuest.gameObject.SetActive(true);
            tipsBeginnerQuest.text = "Win the Beginner's Badge!";
            tipsAlternate.SetActive(false);
            tipsMysteryBox.SetActive(false);
        }
        else
        {
            // The placeholder is replaced with the WeeklyQuests friend count.
            tipsAlternateText.text = "%QTY%+ friends earned the badge!".Replace("%QTY%", WeeklyQuests.RandomFriendsCompleted.ToString());
            tipsBeginnerQuest.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Friends fill the first profile slots and bot profiles fill the rest. For example, with 4
    /// slots and 1 friend, increaseList is 3 and slots 1 to 3 receive randomUsers entries 0 to 2.
    /// </summary>
    void PopulateFriendsCompletedQuest()
    {
        List<string> friendsToShow = WeeklyQuests.FriendsToShow;
        int increaseList = 0;
        // increaseList stays 0 when there are at least as many friends as slots, so no bots are
        // added.
        if (friendsToShow.Count < friendProfileImages.Count)
        {
            increaseList = friendProfileImages.Count - friendsToShow.Count;
        }
        for (int i = 0; i < friendsToShow.Count; i++)
        {
            friendProfileImages[i].Setup(friendsToShow[i]);
        }

        List<string> randomUsers = new List<string> { "%BOT%_17", "%BOT%_B15", "%BOT%_51" };
        for (int i = friendsToShow.Count; i < (friendsToShow.Count + increaseList); i++)
        {
            Dictionary<string, string> nameAndImageBot = null;
            // Subtracting the friend count maps the first free slot to the first bot id.
            string botId = randomUsers[i - friendsToShow.Count];
            nameAndImageBot = Util.GetAnyBotInfo(botId);
            // The bot info dictionary is read through its "pic" and "name" keys.
            friendProfileImages[i].Setup(botId, nameAndImageBot["pic"], nameAndImageBot["name"]);
        }
    }

    public void QuestPanelClickedUnityEvent()
    {
        // A click that arrives before init has loaded a quest is ignored.
        if(currentQuest != null)
        {
            QuestPanelClicked(currentQuest);
        }
    }

    public void QuestPanelClicked(WeeklyQuest currentQuest)
    {
        SoundController.data.playTap();

        // CurScreen 23 is tracked as a badge-case dialog; any other screen is tracked as a footer
        // tap labelled "bq" for the beginner quest or "wq" otherwise.
        if (Util.CurScreen == 23)
        {
            Track.TrackCounter("dialog", "", "", "badge_case", "quest", "", "", "", "");
        }
        else
        {
            track_o = string.Empty;
            if (currentQuest.Id == 0)
            {
                track_o = "bq";
            }
            else
            {
                track_o = "wq";
            }
            Track.TrackCounter("main", "footer", "game", track_o, "", "", "", "", "");
        }

        int count = GetQuestPanelClickCount();

        // The quest center takes precedence over the single-quest popup when it is active.
        if (Quests.IsQuestCenterActive)
        {
            UIController.instance.ShowQuestCenterScreen(true);
        }
        else
        {
            ShowQuestDescriptionPopup(currentQuest, true);
        }
    }

    public int GetQuestPanelClickCount()
    {
        // A stored value overrides the field. For example, a stored 4 becomes 5, which is saved
        // and returned. Without the key, the field, 0 on first use, is incremented and stored.
        if (PlayerPrefs.HasKey("QUEST_PANEL_CLICKED"))
        {
            questPanelClickCount = PlayerPrefs.GetInt("QUEST_PANEL_CLICKED");
            questPanelClickCount += 1;
            PlayerPrefs.SetInt("QUEST_PANEL_CLICKED", questPanelClickCount);
            PlayerPrefs.Save();
        }
        else
        {
            questPanelClickCount += 1;
            PlayerPrefs.SetInt("QUEST_PANEL_CLICKED", questPanelClickCount);
            PlayerPrefs.Save();
        }

        return questPanelClickCount;
    }

    void ShowQuestDescriptionPopup(WeeklyQuest currentQuest, bool fromQuestPanel = false)
    {
        UIController.instance.ShowQuestDescriptionPopup(currentQuest, fromQuestPanel);
    }

    #endregion


    #region BADGE IMAGE CHANGING FUNCTION

    public void LoadBadgeForQuest(int id, Sprite s)
    {
        // A downloaded sprite is applied only if it belongs to the quest currently shown;
        // downloads for other quests are ignored.
        if (WeeklyQuests.CurrentQuest != null && WeeklyQuests.CurrentQuest.Id == id)
        {
            questBadge.sprite = s;
        }
    }

    #endregion

    public void OnDestroy()
    {
        GameEvents.onWeeklyQuestRerollCompleted -= init;
        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
    }
}
