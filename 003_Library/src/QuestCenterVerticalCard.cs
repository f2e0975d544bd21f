/*
 * Renders one quest card in the quest center and handles its buttons. Refresh is the entry point:
 * it picks the icon that matches the card's quest type, then refreshes rewards, interactability
 * and progress. The card's status decides which of the action texts, the collect button or the
 * claimed state is visible. The button handlers check for an internet connection and track the
 * click before acting, and most of them also update the quest status and ask the parent screen to
 * refresh after a delay. The share message and URL are static, so every card uses the values
 * loaded by the latest Refresh of any card.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestCenterVerticalCard : QuestCenterCard
{
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    [Space]
    [SerializeField]
    private TMP_Text actionText;
    [SerializeField]
    private TMP_Text platformText;
    [SerializeField]
    private GameObject textsContainer;
    [SerializeField]
    private Image questIcon;
    [SerializeField]
    private Image rewardImg;
    [SerializeField]
    private Sprite coinsSprite;
    [SerializeField]
    private TMP_Text rewardQty;
    [SerializeField]
    private GameObject collectButtonContainer;
    [SerializeField]
    private Button collectButton;
    [SerializeField]
    private GameObject buttonClaimedState;
    [SerializeField]
    private List<QuestIconMap> questIcons;

    /// <summary>
    /// Static and shared across cards, and overwritten on each card's Refresh before the share
    /// handlers read them.
    /// </summary>
    private static string shareMessage = string.Empty;
    private static string shareUrl = string.Empty;

    public override void Refresh()
    {
        shareMessage = Library.Strings.DYNAMIC_LINK_TEXT;
        shareUrl = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");

        // The first map entry whose type matches is used. With no match, the icon keeps its
        // current sprite.
        foreach (QuestIconMap map in questIcons)
        {
            if(map.questType == CardData.QcQuestType)
            {
                questIcon.sprite = map.questIconSprite;
                break;
            }
        }

        RefreshRewards();
        RefreshInteractable();
        RefreshProgress();
    }

    public override void RefreshRewards()
    {
        if (coinsSprite != null)
            rewardImg.sprite = coinsSprite;

        rewardQty.text = "x" + CardData.Reward;
    }

    /// <summary>
    /// Everything is hidden and the card's own Button is disabled first, so only the parts for the
    /// current status show. A status not tested below leaves the card blank and not clickable. The
    /// card's GameObject must carry a Button component.
    /// </summary>
    public override void RefreshProgress()
    {
        collectButtonContainer.gameObject.SetActive(false);
        actionText.gameObject.SetActive(false);
        platformText.gameObject.SetActive(false);
        textsContainer.gameObject.SetActive(false);
        Button button = base.gameObject.GetComponent<Button>();
        button.enabled = false;
        buttonClaimedState.SetActive(false);

        if (CardData.Status == Quests.QuestCenterQuestStatus.QuestStarted || CardData.Status == Quests.QuestCenterQuestStatus.QuestNotStarted)
        {
            actionText.gameObject.SetActive(true);
            platformText.gameObject.SetActive(true);
            textsContainer.gameObject.SetActive(true);
            button.enabled = true;
            SetActionAndPlatformText();            
        }

        if (CardData.Status == Quests.QuestCenterQuestStatus.QuestCompleted || CardData.Status == Quests.QuestCenterQuestStatus.QuestCompletedBeforeStart)
        {
            collectButtonContainer.gameObject.SetActive(true);
        }

        if (CardData.Status == Quests.QuestCenterQuestStatus.QuestClaimed)
        {
            buttonClaimedState.SetActive(true);
        }
    }

    /// <summary>
    /// The first two words of Desc form the action text and the third forms the platform text. For
    /// example, "Invite friends now" gives "Invite friends" and "now". Any words after the third
    /// are dropped, and a shorter Desc leaves the unmatched text unchanged.
    /// </summary>
    private void SetActionAndPlatformText()
    {
        string[] subTexts = CardData.Desc.Split(' ');
        if(subTexts.Length > 1)
        {
            actionText.text = subTexts[0] + " " + subTexts[1];
        }
        if(subTexts.Length > 2)
        {
            platformText.text = subTexts[2];
        }
    }

    #region  Button runner functions

    public void OnCollectButtonPressed()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        SoundController.data.BuyCoins();
        // Without a Parent only the sound plays and nothing is claimed.
        if (Parent != null)
        {
            Track.TrackCounter("main", "footer", "quest_center", "lq_claim", CardData.BucketId + "", CardData.Id, CardData.Reward + "", "", "");
            Quests.UpdateInGameQuestStatus(CardData.Id, "3");
            Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource(), "", "", "", "", "");
            // Cash is added before the cash tracking call, so Economy.TotalCash is logged with the
            // reward already included.
            Economy.AddCash(CardData.Reward);
            collectButton.interactable = false;
            Track.TrackCounter("cash", "earn", "quest_center", CardData.Id, Economy.TotalCash + "", CardData.Reward + "", "coins", "", "");
            // The coin burst flies from the collect button to the parent's coins button. When it
            // finishes, the card redraws, the parent refreshes after 2, and the economy display
            // updates with animation.
            StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(UIController.instance.CoinPrefabGetter, collectButtonContainer.transform.position, Parent.coinsButtonPosition, () =>
            {
                Refresh();
                StartCoroutine(Parent.RefreshQuestCenterScreen(2));
                GameEvents.RaiseOnRefreshEconomyWithAnim();
            },
            Parent.gameObject.transform, CardData.Reward));
        }
    }

    /// <summary>
    /// The share handlers differ only in their target. Each checks for an internet connection,
    /// tracks both a "start" and an "lq_click" event, updates the quest status, opens the target
    /// and refreshes the parent after 0.5.
    /// </summary>
    public void SerializedClickFbShare()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId + "", CardData.Id, "", "", "");
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId + "", CardData.Id, "", "", "");
        Quests.UpdateInGameQuestStatus(CardData.Id, "2");
        Util.ShareTo("com.facebook.katana", shareUrl, shareMessage, "", "quest_center");
        StartCoroutine(Parent.RefreshQuestCenterScreen(0.5f));
    }

    public void SerializedClickWhatsappShare()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId + "", CardData.Id, "", "", "");
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId + "", CardData.Id, "", "", "");
        Quests.UpdateInGameQuestStatus(CardData.Id, "2");
        Util.ShareTo("com.whatsapp", shareUrl, shareMessage, "", "quest_center");
        StartCoroutine(Parent.RefreshQuestCenterScreen(0.5f));
    }

    public void SerializedClickInstagramFollow()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId + "", CardData.Id, "", "", "");
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId + "", CardData.Id, "", "", "");
        Quests.UpdateInGameQuestStatus(CardData.Id, "2");
        InstagramQuestManager.OpenWordwarsInstagramPage();
        StartCoroutine(Parent.RefreshQuestCenterScreen(0.5f));
    }

    public void SerializedClickOtherShare()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId + "", CardData.Id, "", "", "");
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId + "", CardData.Id, "", "", "");
        Quests.UpdateInGameQuestStatus(CardData.Id, "2");
        Util.ShareTo("", shareUrl, shareMessage, "", "quest_center");
        StartCoroutine(Parent.RefreshQuestCenterScreen(0.5f));
    }

    /// <summary>
    /// Unlike the other share handlers, this one does not update the quest status.
    /// </summary>
    public void SerializedClickInviteFriends()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId + "", CardData.Id, "", "", "");
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId + "", CardData.Id, "", "", "");
        Util.ShareTo("", shareUrl, shareMessage, "", "quest_center");
        StartCoroutine(Parent.RefreshQuestCenterScreen(0.5f));
    }

    /// <summary>
    /// Starts the connect login and does not update the quest status or refresh the parent screen.
    /// </summary>
    public void SerializedClickFacebookConnect()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId + "", CardData.Id, "", "", "");
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId + "", CardData.Id, "", "", "");
        FaceBookInitializer.Instance.Login();
    }

    #endregion
}
