/*
 * Builds the leaderboard rows in the scroll view. When the screen initialises or a tab is clicked,
 * Init puts the view into a small or large container, rebuilds the rows for the tab state passed
 * in, repositions the play-more prompt and resets the coins counter. RefreshData reads the general
 * or friends ranking, cached until LeaderboardScreen.RemakeLists asks for a rebuild. It skips
 * entries with no profile, gives each shown row a position and rank, reuses pooled panels, and
 * scrolls so the local user's row is in view. The coins counter animates when the economy refresh
 * event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using TMPro;
using WellaLor;
using System.Collections;

public class LeaderboardScroll : MonoBehaviour
{
    /// <summary>
    /// Passed as the count to the friends ranking query in RefreshData.
    /// </summary>
    private const int MAX_NO_OF_FRIENDS_TO_SHOW = 39;
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject leaderboardPlayerPanel;
    [SerializeField] private GameObject leaderboardPlayerPanelLp;
    [SerializeField] private Transform parent;
    [SerializeField] private GameObject coinsCounter;
    [SerializeField] private TMP_Text coinsText;
    [SerializeField] private GameObject stickyLbPlayerPanel;
    [SerializeField] private GameObject infoButton;
    [SerializeField] private GameObject noFriendsObj;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private GameObject scrollViewCover;
    [SerializeField] private GameObject animLayer;
    [SerializeField] private RectTransform scrollViewContainerSmall;
    [SerializeField] private RectTransform scrollViewContainerLarge;
    [SerializeField] private GameObject coinXpAnimBg;
    [SerializeField] private GameObject backButton;
    [SerializeField] private GameObject xpProgressBar;

    public Vector2 CoinCounterPos {
        get {
            return (Vector2) coinsCounter.transform.position;
        }
    }

    public GameObject InfoButton {
        get {
            return infoButton;
        }
    }

    public GameObject CoinsCounter {
        get {
            return coinsCounter;
        }
    }

    public GameObject BackButton {
        get {
            return backButton;
        }
    }

    public GameObject CoinXpAnimBg {
        get {
            return coinXpAnimBg;
        }
    }

    public GameObject XpProgressBar {
        get {
            return xpProgressBar;
        }
    }

    /// <summary>
    /// Pool of row panels, rotated by GetPlayerPanel; panels are added back at the end as they are
    /// reused.
    /// </summary>
    List<GameObject> playerPanels = new List<GameObject>();
    /// <summary>
    /// Cached rankings for each tab, kept across tab switches until RemakeLists clears them.
    /// </summary>
    List<KeyValuePair<string, int>> realPlayersList = new List<KeyValuePair<string, int>>();
    List<KeyValuePair<string, int>> allfriendsList = new List<KeyValuePair<string, int>>();
    /// <summary>
    /// Index of the local user's row, used for the snap scroll; stays -1 until that row is found.
    /// </summary>
    int scrollSnapIndex = -1;

    void Awake()
    {
        // Both events call the same Init; only the tab state in their args matters.
        LeaderboardScreen.onLeaderboardScreenInitialised += Init;
        LeaderboardTabSection.onTabClicked += Init;
        GameEvents.OnRefreshEconomyWithAnim += RefreshCoinsWithAnimation;
    }

    public void RefreshCoinsWithAnimation () {
        StartCoroutine(PlayCoinsCounterAnim(_currCoinsValue, Economy.TotalCash));
    }

    private int _currCoinsValue = 0;

    /// <summary>
    /// Counts from current to finalValue over 0.5 s, once per frame. Example: from 100 to 300 at
    /// progress 0.25 it shows 150. It then writes the exact value, stores it as the new start, and
    /// after 0.25 s hides the counter and shows the info button.
    /// </summary>
    IEnumerator PlayCoinsCounterAnim (int current, int finalValue) {
        float duration = 0.5f, timer = 0;
        while (timer < duration) {
            float progress = timer / duration;
            coinsText.text = ((int)Mathf.Lerp(current, finalValue, progress)).ToString();
            yield return null;
            timer += Time.deltaTime;
        }
        coinsText.text = finalValue.ToString();
        _currCoinsValue = finalValue;
        yield return new WaitForSeconds(0.25f);
        coinsCounter.SetActive(false);
        infoButton.gameObject.SetActive(true);
    }
    
    private void Init(params object[] args)
    {
        gameObject.SetActive(true);
        SetScrollViewParent();
        // Only TAB_STATE items in args trigger a refresh; the screen, the alert strings and any
        // other items are ignored.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is LeaderboardScreen.TAB_STATE)
            {
                RefreshData((LeaderboardScreen.TAB_STATE)args[i]);
            }
        }
        // Raised after the rows are rebuilt, so the prompt moves to its target's new position.
        LeaderboardScreen.RaiseUpdatePlayMorePromptPos();

        coinsCounter.gameObject.SetActive(false);
        infoButton.gameObject.SetActive(true);
        RefreshCoinsCounter();
    }

    private void RefreshCoinsCounter () {
        _currCoinsValue = Economy.TotalCash;
        coinsText.text = _currCoinsValue.ToString();
    }

    /// <summary>
    /// Uses the small container when the board is active and unlocked, else the large one. Zeroing
    /// the offsets puts the rect edges on its anchors inside the new parent.
    /// </summary>
    private void SetScrollViewParent()
    {
        RectTransform rt = GetComponent<RectTransform>();
        RectTransform nfrt = noFriendsObj.GetComponent<RectTransform>();
        if (LeaderboardDataManager.IsLeaderBoardActive() && LeaderboardDataManager.IsLeaderboardUnlocked())
        {
            rt.parent = scrollViewContainerSmall;
            nfrt.parent = scrollViewContainerSmall;
        }
        else
        {
            rt.parent = scrollViewContainerLarge;
            nfrt.parent = scrollViewContainerLarge;
        }
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        nfrt.offsetMax = Vector2.zero;
        nfrt.offsetMin = Vector2.zero;
    }

    /// <summary>
    /// Maps a 1-based display position to a rank: 1 ace, 2 king, 3 queen, then bands 4–5, 6–10,
    /// 11–15 and 16–20. Anything else, including 0 or above 20, is JACK. Example: 12 gives
    /// RANK11TO15 and 25 gives JACK.
    /// </summary>
    public static LB_PLAYER_RANK ConvertPlayerPosToRank (int pos)
    {
        LB_PLAYER_RANK rank = LB_PLAYER_RANK.JACK;
        if (pos == 1) {
            rank = LB_PLAYER_RANK.ACE;
        }
        else if (pos == 2) {
            rank = LB_PLAYER_RANK.KING;
        }
        else if (pos == 3) {
            rank = LB_PLAYER_RANK.QUEEN;
        }
        else if (pos >= 4 && pos <= 5) {
            rank = LB_PLAYER_RANK.RANK4TO5;
        }
        else if (pos >= 6 && pos <= 10) {
            rank = LB_PLAYER_RANK.RANK6TO10;
        }
        else if (pos >= 11 && pos <= 15) {
            rank = LB_PLAYER_RANK.RANK11TO15;
        }
        else if (pos >= 16 && pos <= 20) {
            rank = LB_PLAYER_RANK.RANK16TO20;
        }

        return rank;

    }

    /// <summary>
    /// Rebuilds the rows for one tab. It picks the cached ranking, hides and detaches all pooled
    /// panels, then walks the list, reusing a panel for each row it shows. Finally it forces a
    /// layout pass and scrolls to the local user's row.
    /// </summary>
    private void RefreshData(LeaderboardScreen.TAB_STATE state)
    {
        // Cleared lists are empty, so the checks below fetch fresh rankings.
        if (LeaderboardScreen.RemakeLists)
        {
            realPlayersList.Clear();
            allfriendsList.Clear();
        }
        int posToBegin = LeaderboardDataManager.CurrentLeaderboard != null? LeaderboardDataManager.CurrentLeaderboard.PlayersCount : 0;
        bool friendsIsEmpty = FriendsDataManager.GetAllFriends().Count == 0;
        // Inactive board with a next bucket but no current one: only the local user's row is
        // shown.
        bool showOnlyNextLb = LeaderboardDataManager.CurrentLeaderboard != null
                              && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE
                              && !string.IsNullOrEmpty(Game.LeaderboardNextBucketId)
                              && string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId);

        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.enabled = true;

        for (int i = 0; i < playerPanels.Count; i++)
        {
            playerPanels[i].SetActive(false);
            // Detached so that the rows under parent are only the ones added in this pass.
            playerPanels[i].transform.SetParent(null, false);
        }
        List<KeyValuePair<string, int>> listToUse = null;
        if (state == LeaderboardScreen.TAB_STATE.GENERAL)
        {
            if (realPlayersList.Count == 0)
            {
                realPlayersList = new List<KeyValuePair<string, int>>(LeaderboardDataManager.GetSortedLeaderboardList());
            }
            listToUse = new List<KeyValuePair<string, int>>(PSUtil.GetRange(realPlayersList, posToBegin));
        }
        else if (state == LeaderboardScreen.TAB_STATE.FRIENDS)
        {
            if (allfriendsList.Count == 0)
            {
                allfriendsList = new List<KeyValuePair<string, int>>(LeaderboardDataManager.GetSortedLeaderboardFriendsList(MAX_NO_OF_FRIENDS_TO_SHOW, !friendsIsEmpty));
            }
            listToUse = new List<KeyValuePair<string, int>>(PSUtil.GetRange(allfriendsList, posToBegin));
        }
        else
        {
            Logger.LogError(FeatureName.Leaderboard, "Wrong state passed");
            return;
        }
        if (listToUse.Count == 0)
        {
            // An empty ranking also hides the play-more prompt.
            LeaderboardScreen.RaiseSetPlayMorePromptState(false, null);
        }
        int playerPos = 0;
        int botCounter = 0;
        Logger.Log (FeatureName.Leaderboard, "Data in lb is:" + state.ToString() + ":" + listToUse.Count.ToString());
        string checkPosBy = string.Empty;
        foreach (KeyValuePair<string, int> kvp in listToUse)
        {
            if (!ProfileManager.CheckIfProfileExists(kvp.Key)) {
                continue;
            }
            else {
                if (showOnlyNextLb && kvp.Key != UserWrapper.SyncId) {
                    continue;
                }
                else {
                    // Ids starting with "%BOT" are counted so the view event can report human rows
                    // apart from bots.
                    if (kvp.Key.StartsWith("%BOT"))
                    {
                        botCounter++;
                    }
                    // Positions count only the rows shown. Example: if the second entry has no
                    // profile, the third becomes position 2 and gets KING.
                    playerPos++;
                    LB_PLAYER_RANK rank = ConvertPlayerPosToRank (playerPos);
                    if (kvp.Key == UserWrapper.SyncId)
                    {
                        checkPosBy = (playerPos).ToString();
                    }

                    // Takes the front pooled panel if one is left, else a new instance; either way
                    // it is appended back to the pool.
                    GameObject go = GetPlayerPanel(playerPos - 1);
                    if (go == null)
                    {
                        // Fallback when no panel came back: a fresh instance of the prefab for the
                        // current mode, with an error logged.
                        if (!LevelProgressionManager.IsFeatureOn) {
                            go = Instantiate(leaderboardPlayerPanel);    
                        }
                        else {
                            go = Instantiate(leaderboardPlayerPanelLp);
                        }
                        Logger.LogError(FeatureName.Leaderboard, "Object pool failed here");
                    }
                    playerPanels.Add(go);
                    go.transform.SetParent(parent, false);
                    go.transform.localScale = Constants.VECTOR3_ONE;
                    go.SetActive(true);
                    if (!LevelProgressionManager.IsFeatureOn) {
                        go.GetComponent<LeaderboardPlayerPanel>().Init(new object[] { kvp.Key, kvp.Value, rank, playerPos, state, this, false , animLayer});    
                    }
                    else {
                        go.GetComponent<LeaderboardPlayerPanelLp>().Init(new object[] { kvp.Key, kvp.Value, rank, playerPos, state, this, false , animLayer});
                    }
                    // The local user's row sets the snap index and hides the no-friends message.
                    if (kvp.Key == UserWrapper.SyncId) {
                        scrollSnapIndex = playerPos - 1;
                        noFriendsObj.SetActive(false);
                    }
                }
            }
        }

        Track.TrackCounter("leaderboard", "view", state.ToString().ToLower(), (playerPos - botCounter).ToString(), botCounter.ToString());
        // The no-friends message also disables scrolling.
        if (state == LeaderboardScreen.TAB_STATE.FRIENDS & friendsIsEmpty)
        {
            CheckAndShowNoFriendsObj(true);
        }
        // Layout is rebuilt first so the content size is current before the normalized scroll
        // position is set.
        LayoutRebuilder.ForceRebuildLayoutImmediate(parent.GetComponent<RectTransform>());

        if (scrollSnapIndex != -1)
        {
            // Index over children minus one, flipped because 1 is the top. Example: index 4 with
            // 11 children gives 0.4, so the position is 0.6.
            float value = (float)scrollSnapIndex / (float)(parent.childCount - 1);
            scrollRect.verticalNormalizedPosition = (1f - value);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(parent.GetComponent<RectTransform>());


        if (LeaderboardDataManager.CurrentLeaderboard != null
            && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE)
        {
            // For a finished board, logs the event id, the local user's position (empty if their
            // row wasn't shown) and the tab.
            Track.TrackCounter("leaderboard", "", "completed", "",
                Game.LeaderboardCurrentEventId.ToString(), checkPosBy,
                state.ToString());
        }
    }

    /// <summary>
    /// Example: with pool [A,B,C], index 0 takes A and RefreshData appends it, giving [B,C,A];
    /// after three rows the pool is [A,B,C] again. Index 3 then makes a new panel D, so the pool
    /// grows only when a refresh needs more rows.
    /// </summary>
    private GameObject GetPlayerPanel(int index)
    {
        var c = playerPanels.Count;
        if (index < c)
        {
            var val = playerPanels[0];
            playerPanels.RemoveAt(0);
            return val;
        }
        else
        {
            if (!LevelProgressionManager.IsFeatureOn) {
                return Instantiate(leaderboardPlayerPanel);    
            }
            else {
                return Instantiate(leaderboardPlayerPanelLp);
            }
        }
    }

    private void CheckAndShowNoFriendsObj(bool showNoFriendsObj)
    {
        if (showNoFriendsObj)
        {
            noFriendsObj.SetActive(true);
            scrollRect.enabled = false;
        }
        else
        {
            noFriendsObj.SetActive(false);
            scrollRect.enabled = true;
        }
    }

    void OnDestroy()
    {
        LeaderboardScreen.onLeaderboardScreenInitialised -= Init;
        LeaderboardTabSection.onTabClicked -= Init;
        GameEvents.OnRefreshEconomyWithAnim -= RefreshCoinsWithAnimation;
    }
}
