/*
 * Fills one row of the leaderboard intro popup: profile image, score, position text, rank badge
 * with an optional crown, and a themed background that differs for the local player. Init stores
 * the data and runs each setter; UpdateRank can be called again later to change only the position
 * and badge, as the rank animation does.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(WELREREN.WELRERENImage))]
public class LeaderboardIntroPopupPlayerPanel : MonoBehaviour {
    [SerializeField] private QuestPanelProfileImage profileImage;
    [SerializeField] private TMP_Text playerLbScore;
    [SerializeField] private Image crownImage;
    [SerializeField] private Image rankImage;
    [SerializeField] private TMP_Text playerRankText;
    [SerializeField] private LeaderboardPlayerPanel.PlayerRankColorMap[] playerColorMaps;

    private readonly WELRERENColorInPalette SELF_PANEL_COLOR = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._16);
    private readonly WELRERENColorInPalette OPPONENT_PANEL_COLOR = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._19);

    private string _refId;
    private int _lbScore;
    private int _position;
    private LB_PLAYER_RANK _rank;
    private WELRERENImage _panel;

    /// <summary>
    /// The themed image is fetched here, so SetPanelColor depends on Init having run.
    /// </summary>
    public void Init(string refId, int lbScore, LB_PLAYER_RANK rank, int position) {
        _refId = refId;
        _lbScore = lbScore;

        _panel = GetComponent<WELRERENImage>();

        UpdateRank(rank, position);

        SetLeaderboardScore();
        FillPlayerImageAndName();
        SetPanelColor();
    }

    public void UpdateRank(LB_PLAYER_RANK rank, int position){
        _rank = rank;
        _position = position;
        SetRankAndPlayerPosition();
    }

    private void FillPlayerImageAndName() {
        profileImage.Setup(_refId);
    }

    private void SetLeaderboardScore() {
        int leaderBoardScore = _lbScore;

        // For the local player the live Game.LeaderboardScore replaces the passed value.
        if (_refId == UserWrapper.SyncId) {
            leaderBoardScore = Game.LeaderboardScore;
        }

        // Score text is blank when the value is -1, or when the current leaderboard is INACTIVE
        // and there is no bucket id.
        if (leaderBoardScore == -1 || (LeaderboardDataManager.CurrentLeaderboard != null &&
                                       LeaderboardDataManager.CurrentLeaderboard.State ==
                                       LEADERBOARD_STATE.INACTIVE &&
                                       string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId))) {
            playerLbScore.text = "";
        } else {
            playerLbScore.text = leaderBoardScore.ToString() ?? "";
        }
    }

    /// <summary>
    /// The crown is hidden first so a reused row keeps no old crown. The first map entry matching
    /// the rank sets the badge, and ranks ordered at or before BRONZE also get its crown; with no
    /// match the badge sprite is left as it was.
    /// </summary>
    private void SetRankAndPlayerPosition() {
        crownImage.gameObject.SetActive(false);
        playerRankText.text = _position.ToString();
        for (int index = 0; index < playerColorMaps.Length; index++) {
            if (_rank == playerColorMaps[index].playerRank) {
                rankImage.sprite = playerColorMaps[index].rankSprite;
                if (_rank <= LB_PLAYER_RANK.BRONZE) {
                    crownImage.gameObject.SetActive(true);
                    crownImage.sprite = playerColorMaps[index].crownSprite;
                }
                break;
            }
        }
    }

    /// <summary>
    /// OnThemedSetup applies the colour picked by comparing the row's id with UserWrapper.SyncId.
    /// </summary>
    private void SetPanelColor() {
        if (_refId == UserWrapper.SyncId) {
            _panel.themedColor = SELF_PANEL_COLOR;
        } else {
            _panel.themedColor = OPPONENT_PANEL_COLOR;
        }
        _panel.OnThemedSetup();
    }
}
