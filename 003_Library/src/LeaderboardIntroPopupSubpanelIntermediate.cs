/*
 * Builds the intermediate leaderboard intro popup: a short window of rows around the local player,
 * booster status text with a continue button placed by berserk state, and an optional animation
 * moving the player's row from an old position to the new one. Init reads its arguments, wires
 * booster and berserk events, fills the booster text and rows, then starts RankAnimation, which
 * relies on _selfPanel, _playerPanels and the two positions that ShowLbPlayers sets. OnDestroy
 * removes every handler Init added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LeaderboardIntroPopupSubpanelIntermediate : LeaderboardIntroPopupSubpanel
{
    [SerializeField] private GameObject leaderboardPlayerPanel;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Transform scrollViewContent;
    [SerializeField] private Transform animLayer;
    [SerializeField] private BoosterButton boosterButton;
    [SerializeField] private TextMeshProUGUI boosterDetailText;
    [SerializeField] private RectTransform continueButton;

    /// <summary>
    /// Placeholders are replaced at runtime; the berserk text is first set raw and filled by Update
    /// each frame.
    /// </summary>
    private const string BERSERK_MODE_BOOSTER_TEXT = "Free booster is available for %TIME%.";
    private const string NORMAL_BOOSTER_TEXT = "Booster is active for %TURNS%.";
    private const string NO_BOOSTER_TEXT = "You have %NUMGAMES% open games. Try booster!";

    private const float CENTER_CONTINUE_BUTTON_XPOS = 0;
    private const float OFFSET_CONTINUE_BUTTON_XPOS = 202;

    private bool _isShowingRankAnimation = false;
    /// <summary>
    /// Index of the player's row among added rows; -1 means no scroll snap.
    /// </summary>
    private int _scrollSnapIndex = -1;
    private bool _isShowingBerserkTimer = false;

    /// <summary>
    /// One-based positions, -1 until set.
    /// </summary>
    private int _lastPlayerPos;
    private int _currentPlayerPos;

    private RectTransform _selfPanel;
    private Vector2 _continueBtnAnchorPos;

    List<KeyValuePair<string, int>> realPlayersList = new List<KeyValuePair<string, int>>();
    private List<GameObject> _playerPanels = new List<GameObject>();
    private int _popupVariant;

    /// <summary>
    /// Arguments: [0] int variant (default 2), [1] bool rank animation (default false), [2] int old
    /// position, read only when animating. Example: (3, true, 7) → variant 3, animate from position
    /// 7. With null args the later args.Length is never reached, since the flag stays false.
    /// </summary>
    public override void Init(params object[] args)
    {
        _popupVariant = 2;
        _isShowingRankAnimation = false;
        
        // Fewer than two arguments leaves both defaults in place.
        if (args != null && args.Length > 1) {
            if (args[0] is int popupVariant) {
                _popupVariant = popupVariant;
            } else {
                Debug.LogError("Invalid params passed for LeaderboardIntroPopupSubpanelIntermediate, defaulting to variant 2.");
            }

            if (args[1] is bool showRankAnimation) {
                _isShowingRankAnimation = showRankAnimation;
            } else {
                Debug.LogError("Invalid params passed for LeaderboardIntroPopupSubpanelIntermediate, defaulting to no rank animation.");
            }
        } else {
            Debug.LogError("Invalid params passed for LeaderboardIntroPopupSubpanelIntermediate, defaulting to variant 2 and no rank animation.");
        }

        _lastPlayerPos = -1;
        _currentPlayerPos = -1;

        if (_isShowingRankAnimation) {
            if (args.Length > 2) {
                if (args[2] is int lastPlayerRank) {
                    _lastPlayerPos = lastPlayerRank;
                } else {
                    Debug.LogError("Invalid params passed for LeaderboardIntroPopupSubpanelIntermediate, defaulting to current rank.");
                }
            }
        }
        
        // The booster delegates here are re-subscribed on every Init call, held once each, and
        // removed in OnDestroy.
        boosterButton.InitButton(animLayer, "");
        boosterButton.OnClickedFireTrackings -= FireBoosterButtonClickedTrackings;
        boosterButton.OnClickedFireTrackings += FireBoosterButtonClickedTrackings;
        BoosterButton.onBoosterButtonClicked -= OnBoosterButtonClicked;
        BoosterButton.onBoosterButtonClicked += OnBoosterButtonClicked;

        // Saved before CheckAndShowBoosterDetails moves the button, so its y survives each x
        // change.
        _continueBtnAnchorPos = continueButton.anchoredPosition;

        CheckAndShowBoosterDetails();
        ShowLbPlayers();
        
        BerserkModeTimer.OnBerserkModeStarted -= ReinitializeBerserkObjects;
        BerserkModeTimer.OnBerserkModeStarted += ReinitializeBerserkObjects;
        BerserkModeTimer.OnBerserkModeOver -= ReinitializeBerserkObjects;
        BerserkModeTimer.OnBerserkModeOver += ReinitializeBerserkObjects;

        if (_isShowingRankAnimation) {
            StartCoroutine(RankAnimation());
        }
    }

    /// <summary>
    /// Walks the sorted list, skipping ids with no profile; only entries with a profile advance the
    /// position. Before the player is found, a row is kept only if it is the player, sits just
    /// before the player, or is the last entry. Example: A, B, Self, C, D, E → A skipped; B, Self
    /// and C added; at D three rows exist and the last is not the player, so the loop stops.
    /// </summary>
    private void ShowLbPlayers()
    {
        int count = LeaderboardDataManager.CurrentLeaderboard != null
            ? LeaderboardDataManager.CurrentLeaderboard.PlayersCount
            : 0;

        scrollRect.verticalNormalizedPosition = 1;
        List<KeyValuePair<string, int>> range = null;
        
        realPlayersList = new List<KeyValuePair<string, int>>(LeaderboardDataManager.GetSortedLeaderboardList());
        range = (List<KeyValuePair<string, int>>)PSUtil.GetRange(realPlayersList, count);

        int playerPos = 0;
        int playersCount = range.Count;

        bool selfPanelFound = false;
        bool validSelfPanelFound = false;
        int playersAdded = 0;

        for (int index = 0; index < playersCount; index++) {
            KeyValuePair<string, int> o = range[index];
            if (ProfileManager.CheckIfProfileExists(o.Key) == false) {
                continue;
            }

            // Positions count only entries with a profile.
            playerPos += 1;

            if (selfPanelFound == false && index < playersCount - 1 &&
                (o.Key != UserWrapper.SyncId && range[index + 1].Key != UserWrapper.SyncId)) {
                continue;
            }

            // When animating, rows keep being added until the position reaches the old one, so
            // every row the player passes exists.
            if (selfPanelFound && playersAdded >= 3 &&
                (validSelfPanelFound == false && (_isShowingRankAnimation == false || playerPos >= _lastPlayerPos))) {
                // If rank panel is found then we need to get 3-4 players
                // And if rank animation is not showing then we don't  need to check further
                break;
            }

            LB_PLAYER_RANK rank = LeaderboardScroll.ConvertPlayerPosToRank(playerPos);
            // Takes the front of _playerPanels when playerPos - 1 is below its count, otherwise
            // makes a new row; either way the row is appended below.
            GameObject dynamicScrollItem = GetPlayerPanel(playerPos - 1);
            if (dynamicScrollItem == null) {
                dynamicScrollItem = Instantiate(leaderboardPlayerPanel);
                Logger.LogError(3, "Object pool failed here");
            }
            
            playersAdded++;

            _playerPanels.Add(dynamicScrollItem);

            dynamicScrollItem.transform.SetParent(scrollViewContent, false);
            dynamicScrollItem.transform.localScale = Constants.VECTOR3_ONE;

            dynamicScrollItem.SetActive(true);

            dynamicScrollItem.GetComponent<LeaderboardIntroPopupPlayerPanel>().Init(o.Key, o.Value, rank, playerPos);
            if (o.Key == UserWrapper.SyncId) {
                // The snap index follows the order rows were added, not the leaderboard position.
                _scrollSnapIndex = playersAdded - 1;
                _currentPlayerPos = playerPos;

                _selfPanel = dynamicScrollItem.GetComponent<RectTransform>();
                selfPanelFound = true;
                validSelfPanelFound = true;
            } else {
                validSelfPanelFound = false;
            }
        }

        // The player's row starts at its old rank and the last sibling slot, below the rows it
        // will pass, and the snap follows it; this needs the player's row to have been found.
        if (_isShowingRankAnimation) {
            int selfSiblingIndex = playersAdded - 1;
            _selfPanel.GetComponent<LeaderboardIntroPopupPlayerPanel>()
                .UpdateRank(LeaderboardScroll.ConvertPlayerPosToRank(_lastPlayerPos), _lastPlayerPos);
            _selfPanel.SetSiblingIndex(selfSiblingIndex);
            
            _scrollSnapIndex = selfSiblingIndex;
        }

        // Rows get laid out before the scroll position is set, and again afterwards.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollViewContent.GetComponent<RectTransform>());

        if (_scrollSnapIndex != -1) {
            // Example: four rows with snap index 3 → 3/3 = 1 → normalized 0, the bottom; index 0
            // gives the top.
            float newScrollPercent = _scrollSnapIndex / (float) (scrollViewContent.childCount - 1);
            scrollRect.verticalNormalizedPosition = 1 - newScrollPercent;
        }
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollViewContent.GetComponent<RectTransform>());
    }

    private GameObject GetPlayerPanel(int index) {
        int objPoolCount = _playerPanels.Count;
        if (index < objPoolCount) {
            GameObject dequeuedObj = _playerPanels[0];
            _playerPanels.RemoveAt(0);
            return dequeuedObj;
        } else {
            return Instantiate(leaderboardPlayerPanel);
        }
    }

    /// <summary>
    /// Starts from the default (booster button shown, continue offset right). Berserk hides the
    /// button and centres continue; an active booster shows its turns; otherwise the open game
    /// count is shown.
    /// </summary>
    private void CheckAndShowBoosterDetails()
    {
        _isShowingBerserkTimer = false;
        boosterButton.transform.parent.gameObject.SetActive(true);
        continueButton.anchoredPosition = new Vector2(OFFSET_CONTINUE_BUTTON_XPOS, _continueBtnAnchorPos.y);
        StringBuilder sb = new StringBuilder();

        if (Game.IsBerserkModeActive()) {
            boosterButton.transform.parent.gameObject.SetActive(false);
            boosterDetailText.text = BERSERK_MODE_BOOSTER_TEXT;
            _isShowingBerserkTimer = true;
            continueButton.anchoredPosition = new Vector2(CENTER_CONTINUE_BUTTON_XPOS, _continueBtnAnchorPos.y);
        } else if (Game.IsBoosterActive()) {
            // Example: BoosterCount 1 → "Booster is active for 1 turn."
            sb.Append(Game.BoosterCount);
            sb.Append(Game.BoosterCount > 1 ? " turns" : " turn");
            boosterDetailText.text = NORMAL_BOOSTER_TEXT.Replace("%TURNS%", sb.ToString());
        } else {
            boosterDetailText.text = NO_BOOSTER_TEXT.Replace("%NUMGAMES%", Game.OpenGamesCount().ToString());
        }
    }

    /// <summary>
    /// Also redraws the game board badge through its static instance, which must exist at that
    /// moment.
    /// </summary>
    private void OnBoosterButtonClicked()
    {
        GameEvents.RaiseOnQuickRefreshEconomy();
        boosterButton.InitButton(animLayer, "");
        CheckAndShowBoosterDetails();
        GameboardLbScore.instance.SetupPanel();
    }

    /// <summary>
    /// Fires button clicked tracking. 
    /// </summary>
    /// <remarks>
    /// Passed as argument to BoosterButton.OnClickedFireTrackings.
    /// </remarks>
    private void FireBoosterButtonClickedTrackings() {
        // Rank animation takes precedence over variant 3; anything else is reported as
        // "leaderboard2".
        string buttonNameForTrackings = "leaderboard2";
        if (_isShowingRankAnimation) {
            buttonNameForTrackings = "rank_update";
        } else if (_popupVariant == 3) {
            buttonNameForTrackings = "leaderboard3";
        }
        Track.TrackCounter("dialog", "", "", buttonNameForTrackings, "booster", "", "", "", "");
    }

    private void Update()
    {
        if (!_isShowingBerserkTimer) return;
        boosterDetailText.text = BERSERK_MODE_BOOSTER_TEXT.Replace("%TIME%",
            BerserkModeTimer.Instance.GetTimeFormatted(TimerFormat.MS));
    }

    /// <summary>
    /// Target y is 0 for first place, otherwise one row height plus 10 below the top. After a
    /// one-second wait the row grows, rows from startIndex onward shift down one row height, as
    /// many as positions gained, then the player's row moves to the target, takes sibling slot
    /// startIndex, shrinks back and shows its new rank. Example: old 7, new 4 → up to three rows
    /// shift.
    /// </summary>
    private IEnumerator RankAnimation()
    {
        Vector2 finalPos = _selfPanel.anchoredPosition;
        if (_currentPlayerPos == 1) {
            finalPos = new Vector2(_selfPanel.anchoredPosition.x, 0);
        } else {
            finalPos = new Vector2(_selfPanel.anchoredPosition.x,
                0 - _selfPanel.sizeDelta.y - 10);
        }

        yield return new WaitForSeconds(1f);

        // First place lands in slot 0; any other rank lands in slot 1, leaving the row above in
        // place.
        int startIndex = (_currentPlayerPos == 1) ? 0 : 1;

        // Stays 0, so the scroll tweens to the top.
        float newScrollPercent = 0;

        _selfPanel.DOScale(new Vector3(1.1f, 1.1f, 1), 0.2f)
            .OnComplete(() =>
            {
                int upgradeCount = 0;
                for (int index = startIndex; index < _playerPanels.Count; index++) {
                    RectTransform panel = _playerPanels[index].GetComponent<RectTransform>();
                    // The player's row is skipped so it is neither shifted nor counted.
                    if (_selfPanel == panel) {
                        continue;
                    }

                    upgradeCount += 1;
                    if (upgradeCount <= _lastPlayerPos - _currentPlayerPos) {
                        panel.DOAnchorPos(
                            new Vector2(panel.anchoredPosition.x, panel.anchoredPosition.y - panel.sizeDelta.y),
                            1f);
                        continue;
                    }

                    break;
                }

                _selfPanel.DOAnchorPos(finalPos, 1f)
                    .OnComplete(() =>
                    {
                        _selfPanel.SetSiblingIndex(startIndex);
                        _selfPanel.DOScale(Vector3.one, 0.2f);
                        _selfPanel.GetComponent<LeaderboardIntroPopupPlayerPanel>().UpdateRank(
                            LeaderboardScroll.ConvertPlayerPosToRank(_currentPlayerPos), _currentPlayerPos);
                    });
                scrollRect.DOVerticalNormalizedPos(1 - newScrollPercent, 1f);
            });
    }

    /// <summary>
    /// The booster button is reinitialised only when berserk has ended, since berserk hides it; the
    /// text is redrawn either way.
    /// </summary>
    private void ReinitializeBerserkObjects() {
        if (!Game.IsBerserkModeActive()) {
            boosterButton.InitButton(animLayer, "");
        }

        CheckAndShowBoosterDetails();
    }

    /// <summary>
    /// Removing these keeps the static events and the button from calling a destroyed panel.
    /// </summary>
    private void OnDestroy() {
        boosterButton.OnClickedFireTrackings -= FireBoosterButtonClickedTrackings;
        BoosterButton.onBoosterButtonClicked -= OnBoosterButtonClicked;
        BerserkModeTimer.OnBerserkModeStarted -= ReinitializeBerserkObjects;
        BerserkModeTimer.OnBerserkModeOver -= ReinitializeBerserkObjects;
    }
}
