/*
 * Builds and refreshes a quest center screen from quest data. The daily quest panels, the
 * horizontal cards (some go to a separate install container under an experiment), up to three
 * vertical cards and a coins label are all filled from that data. Initialize reads its parameters,
 * may reorder the panel containers, fills the daily panels, reloads the static parsed quest list
 * and then builds the cards from that list. RefreshQcData must run before SetupHorizontalCards and
 * SetupVerticalCards, because both read the static questParsedData. Game events subscribed in
 * Awake start coroutine refreshes, and a private flag limits cross-game updates to one pending
 * refresh at a time. The parsed list and the icon cache are static, so all instances and the
 * static helpers share them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using static Quests;
using WellaLor;
using Debug = UnityEngine.Debug;

/// <summary>
/// class to manage the QuestCenter Screen
/// </summary>
public class QuestCenterScreen : TweenedScreen
{
    /// <summary>
    /// Loads the horizontal card prefab from the "questcenter" bundle on first access and caches it
    /// in the backing field, so later reads reuse the loaded object.
    /// </summary>
    private GameObject HorizontalQuestCardPrefab
    {
        get {
            if (_horizontalQuestCardPrefab == null) _horizontalQuestCardPrefab = (GameObject)WarsAssetLoader.LoadAsset(_horizontalQuestCardPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "QuestCenterHorizontalCard", "questcenter");
            return _horizontalQuestCardPrefab;
        }
    }
    
    /// <summary>
    /// Works the same way as HorizontalQuestCardPrefab, for the vertical card prefab.
    /// </summary>
    public GameObject VerticalQuestCardPrefab
    {
        get {
            if (this._verticalQuestCardPrefab == null) _verticalQuestCardPrefab = (GameObject)WarsAssetLoader.LoadAsset(_verticalQuestCardPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "QuestCenterVerticalCard", "questcenter");
            return _verticalQuestCardPrefab;
        }
    }

    //init as null, for loading from asset bundles
    [Space]
    [Header("PREFAB REFERENCES")]
    private GameObject _horizontalQuestCardPrefab = null;
    private GameObject _verticalQuestCardPrefab = null;
    /// <summary>
    /// A static cache of sprites keyed by icon name, shared by every instance. It is created on
    /// first use by either GetIconForGame or AddIconToMap.
    /// </summary>
    private static Dictionary<string, Sprite> _externalGameIconsMap = null;
    /// <summary>
    /// Set from the second Initialize parameter. When true, panel reordering is skipped, the first
    /// daily panel gets its own sorting canvas, and ShowDqFtue is scheduled.
    /// </summary>
    private bool showDqFtue = false;

    /// <summary>
    /// Holds the first Initialize parameter when it is a string. Initialize resets it to empty each
    /// time, so a value never carries over from an earlier opening.
    /// </summary>
    public static string TrackF => track_f;
    private static string track_f = string.Empty; 
    
    /// <summary>
    /// Quest types that get a vertical card. SetupVerticalCards creates cards only for types in
    /// this list.
    /// </summary>
    public readonly List<QuestCenterQuestType> VerticalCardMap = new List<QuestCenterQuestType>()
    {
        QuestCenterQuestType.fbShare,
        QuestCenterQuestType.inviteWhatsapp,
        QuestCenterQuestType.inviteFriends,
        QuestCenterQuestType.fbConnect,
        QuestCenterQuestType.followInstagram
    };

    /// <summary>
    /// Quest types that get a horizontal card. Both SetupHorizontalCards and
    /// SetupCardsForSlideAnimation filter parsed quests against this list.
    /// </summary>
    public readonly List<QuestCenterQuestType> HorizontalCardMap = new List<QuestCenterQuestType>()
    {
        QuestCenterQuestType.installGame,
        QuestCenterQuestType.playMotd,
        QuestCenterQuestType.playMoves,
        QuestCenterQuestType.startChats,
        QuestCenterQuestType.startGames,
        QuestCenterQuestType.useRadar,
        QuestCenterQuestType.useSwap,
        QuestCenterQuestType.playConsecutiveDays,
        QuestCenterQuestType.installAndCompletePuzzles
        
    };

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject horizontalQuestCardsContainer;
    [SerializeField] private GameObject verticalQuestCardsContainer;
    [SerializeField] GameObject[] _dailyQuestPanels;
    [SerializeField] private GameObject dailyQuestPanelContainer;
    [SerializeField] private GameObject dailyQuestsSpacer;
    [SerializeField] private GameObject installQuestCardsContainer;
    [SerializeField] private GameObject weeklyQuestsContainer;
    [SerializeField] private CoinsCounterObj _coinsCounter;
    [SerializeField] private TMP_Text coinsText;

    [SerializeField] private RectTransform content;

    /// <summary>
    /// Maps a slot value from Runtime.PSPNQuestsOrder to a sibling index; for example, a slot value
    /// of 3 moves a container to sibling index 5. Only the keys 1 to 4 exist, so any other value
    /// throws KeyNotFoundException in SetupQuestPanelOrder.
    /// </summary>
    private readonly Dictionary<int, int> QUEST_PANEL_ORDER_IN_HIERARCHY = new Dictionary<int, int>()
    {
        {1,1},
        {2,3},
        {3,5},
        {4,7}
    };

    /// <summary>
    /// A static snapshot of parsed quests, replaced by RefreshQcData. It stays null until the first
    /// refresh, and GetGameNameFromQCData also fills it on demand.
    /// </summary>
    private static List<QuestCenterParsedQuestData> questParsedData;
    
    /// <summary>
    /// Descripe icon and associate it to its icon name
    /// Used for external games where assets are not loaded into assets
    /// </summary>
    /// <param name="iconName"></param>
    /// <returns></returns>
    public static Sprite GetIconForGame(string iconName)
    {
        // Creating the map here means a lookup made before any AddIconToMap call finds an empty
        // map and returns null instead of failing.
        if (_externalGameIconsMap == null)
            _externalGameIconsMap = new Dictionary<string, Sprite>();

        Sprite iconSprite = null;
        if (_externalGameIconsMap.ContainsKey(iconName))
        {
            iconSprite = _externalGameIconsMap[iconName];
        }

        return iconSprite;
    }

    /// <summary>
    /// Work in same way as GetIconForGame(), we pass it a icon name and icon 
    /// it add it to dictionary
    /// </summary>
    /// <param name="iconName"></param>
    /// <param name="icon"></param>
    public static void AddIconToMap(string iconName, Sprite icon)
    {
        if (_externalGameIconsMap == null)
            _externalGameIconsMap = new Dictionary<string, Sprite>();

        // A duplicate name logs an error and keeps the sprite that was added first.
        if (_externalGameIconsMap.ContainsKey(iconName))
        {
            Debug.LogError("Icon already exists in map.");
            return;
        }
        _externalGameIconsMap.Add(iconName, icon);
    }

    #region UNITY MONOBEHAVIOUR CALLBACKS

    private void Awake()
    {
        // Each subscription is removed in OnDestroy, so these events stop calling into the screen
        // once it is destroyed.
        GameEvents.OnRefreshEconomyWithAnim += RefreshCoinsWithAnimation;
        GameEvents.OnQuestsLoaded += RefreshQuestCenterScreenVisual;
        GameEvents.OnCrossGameQuestUpdated += OnCrossGameQuestUpdated;
        GameEvents.OnQuickRefreshEconomy += RefreshCoinsLabel;
    }

    private void OnDestroy()
    {
        GameEvents.OnRefreshEconomyWithAnim -= RefreshCoinsWithAnimation;
        GameEvents.OnQuestsLoaded -= RefreshQuestCenterScreenVisual;
        GameEvents.OnCrossGameQuestUpdated -= OnCrossGameQuestUpdated;
        GameEvents.OnQuickRefreshEconomy -= RefreshCoinsLabel;
    }

    #endregion

    /// <summary>
    /// The flag is cleared only at the end of RefreshQuestCenterScreen, so cross-game updates that
    /// arrive during the one-second delay are dropped rather than queued.
    /// </summary>
    private void OnCrossGameQuestUpdated()
    {
        if (! _refreshingQuestCenter)
        {
            _refreshingQuestCenter = true;
            StartCoroutine(RefreshQuestCenterScreen(1f));
        }
    }
    
    /// <summary>
    /// This refresh runs with no delay and ignores the flag, but when it finishes it still clears
    /// the flag.
    /// </summary>
    private void RefreshQuestCenterScreenVisual()
    {
        StartCoroutine(RefreshQuestCenterScreen());
    }
    
    #region TWEENED SCREEN OVERRIDE CALLBACKS

    /// <summary>
    /// Parameter 0, if it is a string, becomes track_f, and parameter 1, if it is a bool, becomes
    /// showDqFtue. SetupQuestPanelOrder and SetupDailyQuests read showDqFtue before it is reset
    /// below. The layout rebuild resizes content in the same frame after the cards are added.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        UIController.instance.ToggleBottomPanel(true);
        track_f = "";
        if (parameters.Length != 0 && parameters[0] is string)
        {
            track_f = parameters[0] as string ;
        }
        if (parameters.Length > 1 && parameters[1] is bool)
        {
            showDqFtue = (bool)parameters[1];
        }
        SetupQuestPanelOrder();
        SetupDailyQuests();
        RefreshQcData();
        SetupHorizontalCards();
        SetupVerticalCards();
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        
        if (showDqFtue)
        {
            // Invoke finds the method by its name string, so renaming ShowDqFtue stops the call
            // without a compile error. Resetting showDqFtue afterwards keeps later refreshes from
            // adding the sorting canvas again.
            Invoke("ShowDqFtue",.5f);
            showDqFtue = false;    
        }
        
        return base.Initialize();
    }

    /// <summary>
    /// With no daily quests present, only a tracking counter is recorded and the popup is not
    /// shown.
    /// </summary>
    void ShowDqFtue()
    {
        if (!DailyQuestsManager.CheckIfDailyQuestsPresent())
            Track.TrackCounter("dialog", "", "", "qc_notloaded_ftue", "view", "", "system_triggered");
        else
            PSScreenManager.ShowPopup<LpFeatureUnlockPopup>(4);
    }

    /// <summary>
    /// Under the experiment, each of the four containers is moved by its slot in order. order[0]
    /// places the daily panel, order[1] the install container, order[2] the weekly container and
    /// order[3] the horizontal container. The order array must therefore hold at least four values,
    /// each between 1 and 4.
    /// </summary>
    private void SetupQuestPanelOrder()
    {
        if (showDqFtue)
            return;
        
        if (Experiments.PspnQuestCenterChanges == 1 && PSPNEligibilitiesAndTriggers.IsEligibleForQuestCenterChanges)
        {
            int[] order = Runtime.PSPNQuestsOrder;

            dailyQuestPanelContainer.transform.SetSiblingIndex(QUEST_PANEL_ORDER_IN_HIERARCHY[order[0]]);
            installQuestCardsContainer.transform.SetSiblingIndex(QUEST_PANEL_ORDER_IN_HIERARCHY[order[1]]);
            weeklyQuestsContainer.transform.SetSiblingIndex(QUEST_PANEL_ORDER_IN_HIERARCHY[order[2]]);
            horizontalQuestCardsContainer.transform.SetSiblingIndex(QUEST_PANEL_ORDER_IN_HIERARCHY[order[3]]);
        }
    }

    /// <summary>
    /// Do before hide handles the UI changes that go with the UI screen
    /// For eg: Hiding UI tabs in case of the event screen.
    /// </summary>
    public override void DoBeforeHide()
    {
        UIController.instance.ToggleBottomPanel(false);
    }

    /// <summary>
    /// checks for the daily quests and set it up.
    /// </summary>
    private void SetupDailyQuests()
    {
        var questsData = DailyQuestsManager.GetCurrentDailyQuests();

        // Panels are filled in the order the quests are enumerated. _dailyQuestPanels must hold at
        // least as many panels as there are quests, or the indexer throws.
        if (DailyQuestsManager.IsDailyQuestsActive && questsData.Count > 0 )
        {
            DailyQuestsManager.dailyQuestsSeen = true;
            dailyQuestPanelContainer.SetActive(true);
            dailyQuestsSpacer.SetActive(true);

            int count = 0;
            foreach (var questData in questsData)
            {
                _dailyQuestPanels[count].GetComponent<DailyQuestPanel>().init(questData.Value, transform, _coinsCounter);
                // During the FTUE, the first panel gets its own Canvas with overridden sorting
                // order 2. Its DestroyCanvas is attached to LpFeatureUnlockPopup.OnPanelClicked,
                // so the canvas is removed when the popup panel is clicked.
                if (count == 0 && showDqFtue)
                {
                    _dailyQuestPanels[count].AddComponent<Canvas>();
                    _dailyQuestPanels[count].GetComponent<Canvas>().overrideSorting = true;
                    _dailyQuestPanels[count].GetComponent<Canvas>().sortingOrder = 2;
                    LpFeatureUnlockPopup.OnPanelClicked += _dailyQuestPanels[count].GetComponent<DailyQuestPanel>().DestroyCanvas;
                }
                count++;
            }
        }
        else
        {
            dailyQuestPanelContainer.SetActive(false);
            dailyQuestsSpacer.SetActive(false);
        }
    }

    /// <summary>
    /// If level progression is on, marks the FTUE for the level that unlocks this screen as seen.
    /// </summary>
    public override void PostShow()
    {
        _coinsCounter.Init();
        GameEvents.RaiseQuestCenterOpened();
        Logger.Log("Init called for quest center screeen");

        if (LevelProgressionManager.IsFeatureOn)
        {
            LevelProgressionManager.ToggleFtueSeenList(LevelProgressionManager.GetRewardUnlockLevel(LevelReward.UnlockQC),true);
        }
    }
    #endregion

    #region Economy methods

    /// <summary>
    /// Also stores the shown value, so the next animated refresh starts from it.
    /// </summary>
    public void RefreshCoinsLabel()
    {
        coinsText.text = Economy.TotalCash.ToString();
        _currCoinsValue = Economy.TotalCash;
    }
    /// <summary>
    /// Counts linearly over half a second; for example, going from 100 to 200, the label shows 150
    /// at 0.25 seconds. The loop stops before progress reaches 1, so the final assignment sets the
    /// exact end value.
    /// </summary>
    IEnumerator PlayCoinsCounterAnim(int current,int finalValue)
    {
        float duration = 0.5f;
        float timer = 0;
        while(timer < duration)
        {
            float progress = timer / duration;
            coinsText.text = ((int)Mathf.Lerp(current, finalValue, progress)).ToString();
            timer += Time.deltaTime;
            yield return null;
        }
        coinsText.text = finalValue.ToString();
        _currCoinsValue = finalValue;
    }
    private int _currCoinsValue = 0;
    /// <summary>
    /// Animates from the last value the screen showed up to the current total. If two animations
    /// overlap, both write to the label.
    /// </summary>
    public void RefreshCoinsWithAnimation()
    {
        StartCoroutine(PlayCoinsCounterAnim(_currCoinsValue,Economy.TotalCash));
    }
    #endregion
    #region Horizontal Quest Cards
    
    /// <summary>
    /// Create all horizontal card objects under their containers
    /// </summary>
    private void SetupHorizontalCards()
    {
        // Set when any card is placed in the install container, and used at the end to show or
        // hide that container.
        bool hasInstallCards = false;
        if (questParsedData !=null &&  questParsedData.Count > 0)
        {
            // make container visible since it is empty container that we don't 
            // wish to see while questsdata haven't loaded
            if (!horizontalQuestCardsContainer.activeSelf)
            {
                horizontalQuestCardsContainer.SetActive(true);
            }

            // Both clean-up loops start at index 1, so the first child of each container is kept.
            // Destroy takes effect at the end of the frame, which is why the child count is read
            // once before each loop.
            int totChildren = horizontalQuestCardsContainer.transform.childCount;
            
            //Destroy horizontal cards created previously if any by checking each child of horizontalQuestCardsContainer
            for (int i = 1; i < totChildren; ++i)
            {
                var go = horizontalQuestCardsContainer.transform.GetChild(i)?.gameObject;
                if (go != null) Destroy(go);
            }
            //Destroy install cards created previously if any by checking each child of installQuestCardsContainer
            
            totChildren = installQuestCardsContainer.transform.childCount;
            
            for (int i = 1; i < totChildren; ++i)
            {
                var go = installQuestCardsContainer.transform.GetChild(i)?.gameObject;
                if (go != null) Destroy(go);
            }
            QuestCenterHorizontalCard  lastHorizontalCard = null;
            for (int i = 0; i < questParsedData.Count; ++i)
            {
                QuestCenterParsedQuestData parsedData = questParsedData[i];
                // The indexer is not guarded here, so every parsed quest Id must exist in
                // CurrQuestsDict. Quests whose host is not in PSGAMES get no card.
                int host = QuestsWrapper.CurrQuestsDict[parsedData.Id].GameHost;

                if (!QuestsWrapper.PSGAMES.ContainsKey(host))
                {
                    continue;
                }
                //-----HORIZONTAL CARDS: process horizontal cards ------
                if (HorizontalCardMap.Contains(parsedData.QcQuestType))
                {
                    Transform parent = horizontalQuestCardsContainer.transform;
                    
                    //experiment
                    if (Experiments.PspnQuestCenterChanges == 1 &&
                        PSPNEligibilitiesAndTriggers.IsEligibleForQuestCenterChanges
                        && parsedData.QcQuestType == QuestCenterQuestType.installGame)
                    {
                        // Under the experiment, installGame cards are placed in the install
                        // container instead of the horizontal one.
                        parent = installQuestCardsContainer.transform;
                        hasInstallCards = true;
                    }
                    
                    GameObject hCardGo = Instantiate(HorizontalQuestCardPrefab,parent);
                    QuestCenterHorizontalCard hCard = hCardGo.GetComponent<QuestCenterHorizontalCard>();
                    if (hCard != null)
                    {
                        hCard.Setup(parsedData, this);
                        lastHorizontalCard = hCard;
                    }
                    continue;
                }
            }

            // Hides the bottom line of the last card created, whichever container that card ended
            // up in.
            if (lastHorizontalCard != null)
            {
                lastHorizontalCard.bottomLineObj.SetActive(false);
            }
        }
        else
        {
            if (horizontalQuestCardsContainer.activeSelf)
            {
                // hide container since it is empty container that we don't 
                 // wish to see while questsdata haven't loaded
                horizontalQuestCardsContainer.SetActive(false);
            }
        }

        // The install container is shown only when install cards were added in this pass, and
        // hidden otherwise.
        installQuestCardsContainer.SetActive(hasInstallCards);
        LayoutRebuilder.ForceRebuildLayoutImmediate(horizontalQuestCardsContainer.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Creates a new card for the quest type of the given card and slides it in
    /// while the given card slides out, then rebuilds the horizontal cards.
    /// </summary>
    public void SetupCardsForSlideAnimation(GameObject card)
    {
        // Looks for the first quest of the same type as the given card and builds a replacement
        // card. If card is null, the type stays Unset, which is not in HorizontalCardMap, so no
        // card is made and nothing animates.
        RefreshQcData();
        if (questParsedData == null ||  questParsedData.Count <= 0)
            return;
        
        QuestCenterQuestType qTypeToComplete = QuestCenterQuestType.Unset;
        GameObject cardToMove = null;
        GameObject hCardGo = null;
        if (card != null)
        {
            cardToMove = card;
            qTypeToComplete = card.GetComponent<QuestCenterHorizontalCard>().QuestType;
        }
            
        for (int i = 0; i < questParsedData.Count; ++i)
        {
            QuestCenterParsedQuestData parsedData = questParsedData[i];
            int host = QuestsWrapper.CurrQuestsDict[parsedData.Id].GameHost;
            if (!QuestsWrapper.PSGAMES.ContainsKey(host))
            {
                continue;
            }

            //-----HORIZONTAL CARDS: process horizontal cards -----
            if (HorizontalCardMap.Contains(parsedData.QcQuestType) && parsedData.QcQuestType == qTypeToComplete)
            {
                hCardGo = Instantiate(HorizontalQuestCardPrefab, horizontalQuestCardsContainer.transform);
                QuestCenterHorizontalCard hCard = hCardGo.GetComponent<QuestCenterHorizontalCard>();
                if (hCard != null)
                {
                    hCard.Setup(parsedData, this);
                }
                break;
            }
        }

        if (hCardGo != null)
        {
            // The new card is taken out of the layout, anchored to the top-right corner, made 20
            // units narrower than the old card, and placed just past the old card's right edge.
            // For example, with a width of 300 and rect.x of -150, it is placed at x 150. The old
            // card's target, pos1, is then -150 - 300 = -450.
            RectTransform cardOneRT = cardToMove.GetComponent<RectTransform>();
            hCardGo.GetComponent<LayoutElement>().ignoreLayout = true;
            RectTransform cardTwoRT = hCardGo.GetComponent<RectTransform>();
            cardTwoRT.anchorMax = new Vector2(1, 1);
            cardTwoRT.anchorMin = new Vector2(1, 1);
            Rect card1RT = cardOneRT.rect;
            cardTwoRT.sizeDelta = new Vector2(card1RT.width - 20,card1RT.height );
            cardTwoRT.anchoredPosition = new Vector2(card1RT.x + card1RT.width, cardOneRT.anchoredPosition.y);

            float pos1 = card1RT.x  - card1RT.width;
            float pos2 = cardOneRT.anchoredPosition.x;
            // When the slide ends, all horizontal cards are rebuilt from the data, and the
            // temporary sliding card is destroyed.
            StartCoroutine(PlayCardSlideAnimation(hCardGo, cardToMove, pos1, pos2, () =>
            {
                SetupHorizontalCards();
                Destroy(hCardGo);
            }));
        }
    }

    /// <summary>
    /// Both tweens and the fade last one second, matching the wait, so the callback runs after they
    /// finish. The old card must have a CanvasGroup for the fade to work.
    /// </summary>
    private IEnumerator PlayCardSlideAnimation(GameObject hCardGo, GameObject oldCard, float pos1, float pos2, Action callback)
    {
        oldCard.transform.DOMoveX(pos1, 1f);
        hCardGo.transform.DOMoveX(pos2, 1f);

        oldCard.GetComponent<CanvasGroup>().DOFade(0f, 1f);
        yield return new WaitForSeconds(1f);
        callback?.Invoke();
    }
    
    #endregion
    
    #region Vertical Quest Cards

    /// <summary>
    /// Create all vertical card objects under their container
    /// </summary>
    private void SetupVerticalCards()
    {
        // Unlike the horizontal clean-up, this loop starts at index 0, so every existing child of
        // the vertical container is destroyed.
        if (questParsedData !=null &&  questParsedData.Count > 0)
        {
            // make container visible since it is empty container that we don't 
            // wish to see while questsdata haven't loaded
            if (!verticalQuestCardsContainer.activeSelf)
            {
                verticalQuestCardsContainer.SetActive(true);
            }

            int totChildren = verticalQuestCardsContainer.transform.childCount;
            int verticalCardsCount = 0;
            //Destroy vertical cards created previously if any by checking each child of verticalQuestCardsContainer
            for (int i = 0; i < totChildren; ++i)
            {
                var go = verticalQuestCardsContainer.transform.GetChild(i)?.gameObject;
                if (go != null) Destroy(go);
            }

            for (int i = 0; i < questParsedData.Count; ++i)
            {
                QuestCenterParsedQuestData parsedData = questParsedData[i];
                
                //-----VERTICAL CARDS: process vertical cards ------
                if (VerticalCardMap.Contains(parsedData.QcQuestType))
                {
                    // A pending fbConnect quest is skipped when the user is already logged in to
                    // Facebook. A skipped quest does not count toward the three-card limit.
                    if (parsedData.QcQuestType == QuestCenterQuestType.fbConnect && Util.IsFbLoggedIn() && parsedData.Status != QuestCenterQuestStatus.QuestCompleted)
                        continue;
                    
                    GameObject vCardGo = Instantiate(VerticalQuestCardPrefab,verticalQuestCardsContainer.transform);
                    QuestCenterVerticalCard vCard = vCardGo.GetComponent<QuestCenterVerticalCard>();
                    if (vCard != null)
                    {
                        vCard.Setup(parsedData, this);
                    }

                    verticalCardsCount++;
                    // Only cards that were actually created are counted; for example, with five
                    // matching quests, only the first three in data order appear.
                    if (verticalCardsCount >= 3) break;
                }
            }
        }
        else
        {
            if (verticalQuestCardsContainer.activeSelf)
            {
                // hide container since it is empty container that we don't 
                // wish to see while questsdata haven't loaded
                verticalQuestCardsContainer.SetActive(false);
            }
        }
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(verticalQuestCardsContainer.GetComponent<RectTransform>());
    }

    #endregion
    
    public Vector2 coinsButtonPosition
    {
        get
        {
            return _coinsCounter.CoinPos;
        }
    }

    /// <summary>
    /// Runs the same steps as Initialize, except panel ordering and the layout rebuild of content,
    /// after the given delay. It then clears the flag that OnCrossGameQuestUpdated checks.
    /// </summary>
    public IEnumerator RefreshQuestCenterScreen(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        SetupDailyQuests();
        RefreshQcData();
        SetupHorizontalCards();
        SetupVerticalCards();
        _refreshingQuestCenter = false;
        yield break;
    }

    #region APPLICATION CALLBACKS

    /// <summary>
    /// The pause argument is not used, so the value is reset to 0 both when the app pauses and when
    /// it resumes.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        QuestsWrapper.SetCrossGameDataAvailableValue(0);
    }

    #endregion

    /// <summary>
    /// Static, so instance code and the static text helpers read the same list.
    /// </summary>
    public static void RefreshQcData()
    {
        questParsedData = Quests.GetAllQuestParsedData();
    }
    
    
    public void OnBackButtonPressed()
    {
        SoundController.data.playTap();
        PSScreenManager.BackActionOnFocus();
    }

    /// <summary>
    /// Returns empty when the SocialQuest experiment is 0 or no friend is found. Values 1 and 2
    /// choose a template. Any other value leaves the template empty, so the result is also empty.
    /// The template's placeholders are then replaced with the friend's first name and an install
    /// quest's game name.
    /// </summary>
    public static string GetSocialQuestText()
    {
        ProfileData socialFriend = Quests.GetTopFriendForSocialQuest(false);
        if (Experiments.SocialQuest == 0 || socialFriend == null)
        {
            return string.Empty;
        }

        string socialQuestDesc = string.Empty;
        if (Experiments.SocialQuest == 1)
        {
            socialQuestDesc = Runtime.SocialQuestDescV1;
        }
        else if (Experiments.SocialQuest == 2)
        {
            socialQuestDesc = Runtime.SocialQuestDescV2;
        }
        StringBuilder sb = new StringBuilder(socialQuestDesc);
        sb.Replace("%FRIEND_NAME%", Util.getFirstName(socialFriend.Name));
        sb.Replace("%GAME_NAME%", GetGameNameFromQCData());
        return sb.ToString();
    }
    
    public static string GetGameNameFromQCData()
    {
        string gameName = string.Empty;
        // Loads the list on demand, so this also works before the screen has initialized. It
        // returns the entry at index 2 of PSGAMES for the host of the first matching installGame
        // quest, or an empty string if none matches.
        if(questParsedData == null) questParsedData = Quests.GetAllQuestParsedData();
        for (int i = 0; i < questParsedData.Count; ++i)
        {
            QuestCenterParsedQuestData parsedData = questParsedData[i];
            if (parsedData.QcQuestType == QuestCenterQuestType.installGame && QuestsWrapper.CurrQuestsDict != null && QuestsWrapper.CurrQuestsDict.Count > 0 && QuestsWrapper.CurrQuestsDict.ContainsKey(parsedData.Id))
            {
                var host = QuestsWrapper.CurrQuestsDict[parsedData.Id].GameHost;
                if (QuestsWrapper.PSGAMES.ContainsKey(host))
                {
                    gameName = QuestsWrapper.PSGAMES[host][2];
                    break;
                }
            }
        }
        return gameName;
    }

    /// <summary>
    /// Shared by OnCrossGameQuestUpdated, which sets it, and RefreshQuestCenterScreen, which clears
    /// it.
    /// </summary>
    private bool _refreshingQuestCenter = false;
}
