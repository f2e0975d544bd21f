using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// List entry for a game where it is the player's turn, or for an incoming match request that can
/// be accepted or declined. init may run again on the same instance, so every indicator it shows is
/// reset first.
/// </summary>
public class YourMovePanel : BasicMovePanel
{
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Button button;

    [SerializeField]
    private TMP_Text chatMsgCount;

    [SerializeField]
    private GameObject chatIcon;

    [SerializeField]
    private TMP_Text passSwapText;

    [SerializeField]
    private LetterTileDisplay letterTileDisplay;

    [SerializeField]
    private TMP_Text score;

    [SerializeField]
    private TMP_Text time;

    [SerializeField]
    private GameObject panelTag;

    [SerializeField]
    private TMP_Text panelTagText;

    [SerializeField]
    private GameObject broadcastIcon;

    [SerializeField]
    private QuestPanelProfileImage userPanel;

    [SerializeField]
    private GameObject progressBar;

    [SerializeField]
    private GameObject[] fillPoints;

    [SerializeField]
    private GameObject divider;

    [SerializeField]
    private GameObject rematchTag;

    [SerializeField]
    private TMP_Text rematchText;

    [SerializeField]
    private GameObject acceptDeclineSection;

    [SerializeField]
    private Button acceptGameButton;

    [SerializeField]
    private Button declineGameButton;

    [SerializeField]
    private GameObject matchRequestRibbon;

    private readonly Vector2 BROADCAST_ICON_POS_WITH_CHAT = new Vector2(-97f, -34f);

    private readonly Vector2 BROADCAST_ICON_POS_WITHOUT_CHAT = new Vector2(-20f, -34f);

    private readonly Vector2 REMATCH_TAG_POS_WITH_CHAT = new Vector2(-114f, 5f);

    private readonly Vector2 REMATCH_TAG_POS_WITHOUT_CHAT = new Vector2(-30f, 5f);

    private Dictionary<string, string> oppInfo;

    private Dictionary<string, string> userInfo;

    private StringBuilder scoreText = new StringBuilder();

    public string oppRefId = "";

    private string oppWordList = "";

    private bool isBotRequestGame = false;

    private string trackO = "";

    private string trackG = "";

    private void Awake()
    {
        oppInfo = new Dictionary<string, string>();
        userInfo = new Dictionary<string, string>();
    }

    public void OnPicClicked()
    {
        SoundController.data.playTap();
        if (!ProfileScreenV2.IsRefIdValidForProfile(oppRefId))
        {
            return;
        }
        if (!string.IsNullOrEmpty(oppRefId))
        {
            if (selfGame.MatchOfTheDay)
            {
                UIController.instance.ShowProfileCard(oppRefId, null, ProfileScreenV2.BottomButtonState.PLAY, "main");
            }
            else
            {
                UIController.instance.ShowProfileCard(oppRefId, null, ProfileScreenV2.BottomButtonState.PLAY, "main");
            }
        }
    }

    public override void init(MultiPlayerGame mObj, BasicMovePanel.delegateFunction callback)
    {
        selfGame = mObj;
        oppInfo = mObj.GetOpponentInfo();
        userInfo = mObj.GetSelfInfo();
        // The dictionary indexer throws if a key is missing. The opponent info must hold "wl",
        // "sc", "fid" and "nm", and the self info must hold "sc".
        oppWordList = oppInfo["wl"];
        oppRefId = mObj.GetOpponentRefId();
        base.transform.localScale = Constants.VECTOR3_ONE;
        // Clear listeners from an earlier init so one tap never fires the callbacks of two games.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate
        {
            callback(mObj);
        });
        // Start with the optional indicators hidden. Later steps turn on only what applies to this
        // game.
        passSwapText.text = "";
        broadcastIcon.SetActive(value: false);
        rematchTag.SetActive(value: false);
        progressBar.gameObject.SetActive(value: false);
        panelTag.SetActive(value: false);
        int unreadCountForChat = UIController.instance.messenger.getUnreadCountForChat(mObj.GetOpponentRefId());
        if (unreadCountForChat > 0 && !Game.IsChatBlocked)
        {
            chatIcon.SetActive(value: true);
            // Counts above 9 are capped so the badge stays short. For example, 12 shows as "9+".
            chatMsgCount.text = ((unreadCountForChat > 9) ? "9+" : unreadCountForChat.ToString());
        }
        else
        {
            chatIcon.SetActive(value: false);
        }
        if (!string.IsNullOrEmpty(oppWordList))
        {
            PopulateWordInfo(mObj);
        }
        else
        {
            passSwapText.gameObject.SetActive(value: true);
            passSwapText.text = "PLAY YOUR MOVE";
        }
        score.text = scoreText.Append(userInfo["sc"]).Append(" vs ").Append(oppInfo["sc"])
            .ToString();
        // Time since the last move, as the difference of the two timestamps, truncated to int.
        int num = (int)(PSUtil.GetCurrentTimestamp() - mObj.LastPlayed);
        time.text = Util.getStringFormatForTime(num);
        // This runs before the match-of-the-day setup, so that setup's "NEW MATCH" text replaces
        // the expiry text in the shared tag.
        CheckAndShowExpiryText();
        if (mObj.MatchOfTheDay && UserWrapper.RefId == mObj.Player1RefId)
        {
            InitMotdProgressBar();
        }
        // Broadcast and mini games overwrite the elapsed time just set with a remaining-time
        // countdown.
        CheckAndShowBroadcastParams();
        // With no cached profile, fall back to the id, "fid" and "nm" from the game info.
        ProfileData profileData = ProfileManager.GetProfileData(oppRefId);
        if (profileData == null)
        {
            userPanel.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
        }
        else
        {
            userPanel.Setup(profileData);
        }
        // This runs after the chat icon is decided, because the tag position depends on it.
        CheckAndShowRematchTag();
        // For a pending request sent to this player (status 0), tapping the panel accepts the game
        // instead of calling the callback.
        if (mObj.Player2RefId == UserWrapper.SyncId && mObj.GameStatus == 0)
        {
            CheckAndShowAcceptDeclineSection(mObj);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(delegate
            {
                AcceptGame(mObj);
            });
        }
        // This is added after the possible listener reset above, so click tracking survives in
        // both cases.
        button.onClick.AddListener(SendClickTracking);
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(NewNextGamePanel)))
        {
            trackO = "next_game";
            trackG = NewNextGamePanel.trackG;
        }
        else
        {
            trackO = "main";
            trackG = "";
        }
    }

    /// <summary>
    /// Request layout: the tiles, elapsed time and tag are hidden in favour of the ribbon and the
    /// accept and decline buttons.
    /// </summary>
    private void CheckAndShowAcceptDeclineSection(MultiPlayerGame mpGame)
    {
        letterTileDisplay.gameObject.SetActive(false);
        matchRequestRibbon.SetActive(true);
        acceptDeclineSection.SetActive(true);
        time.gameObject.SetActive(false);
        panelTag.SetActive(false);
        acceptGameButton.onClick.RemoveAllListeners();
        acceptGameButton.onClick.AddListener(delegate
        {
            AcceptGame(mpGame);
        });
        declineGameButton.onClick.RemoveAllListeners();
        declineGameButton.onClick.AddListener(delegate
        {
            DeclineGame(mpGame);
        });
    }

    private void DeclineGame(MultiPlayerGame multiPlayerGame)
    {
        // When offline, the game state stays untouched and only a notice is shown.
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // The status records who declined: -1 when this player is Player1, -2 otherwise.
        if (UserWrapper.SyncId == multiPlayerGame.Player1RefId)
        {
            multiPlayerGame.GameStatus = -1;
            multiPlayerGame.SetResults(true, "decline");
        }
        else
        {
            multiPlayerGame.GameStatus = -2;
            multiPlayerGame.SetResults(true, "decline");
        }
        Game.RecordDecline();
        multiPlayerGame.GameOver = true;
        multiPlayerGame.incrementTurnCount();
        multiPlayerGame.LastPlayedBy = UserWrapper.SyncId;
        // The game leaves the opponent list before the sync fires the end-of-game handling. The
        // screen switches only after that.
        OpenGames openGames = OpenGames.getOpenGames();
        openGames.RemoveGameFromOpponentsList(multiPlayerGame.GameId, multiPlayerGame.GetOpponentRefId());
        multiPlayerGame.syncToServer();
        UIController.instance.ShowMultipleGameScreen();
        Track.TrackCounter("dialog", multiPlayerGame.GameId, "", trackO, "decline", trackG);
    }

    private void AcceptGame(MultiPlayerGame multiPlayerGame)
    {
        W2ETileRackGameAccept.IsGameAccepted = true;
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // The status is set on the given object and on the entry with the same GameId in the game
        // list. It stops at the first match.
        multiPlayerGame.GameStatus = 3;
        foreach (MultiPlayerGame mlGame in UIController.instance.mlGameList)
        {
            if (multiPlayerGame.GameId == mlGame.GameId)
            {
                mlGame.GameStatus = 3;
                break;
            }
        }
        Game.RecordAccept();
        if (multiPlayerGame.Bot)
        {
            multiPlayerGame.FireBotGameFirstMoveTracking();
        }
        LevelProgressionManager.CheckAndActivatePremiumTileRackPerk(multiPlayerGame);
        Track.TrackCounter("dialog", multiPlayerGame.GameId, "", trackO, "accept", trackG);
        Track.TrackCounter("main", multiPlayerGame.GameId, "start", "accept", "your_move", FriendsDataManager.TypeOfFriend(multiPlayerGame.GetOpponentRefId()), multiPlayerGame.GetOpponentRefId());
        UIController.instance.UpdateMpGameList(multiPlayerGame);
        UIController.instance.ContinueGame(multiPlayerGame);
    }

    private void CheckAndShowRematchTag()
    {
        VersusStat versusStatObject = VersusStatManager.GetVersusStatObject(oppRefId);
        // Shown only for a pending request sent to this player from an opponent with at least one
        // earlier game. The number is that game count.
        if (selfGame.Player2RefId == UserWrapper.RefId && selfGame.GameStatus == 0 && versusStatObject != null && versusStatObject.TotalGames > 0)
        {
            rematchTag.SetActive(value: true);
            rematchText.text = versusStatObject.TotalGames.ToString();
            CheckAndAdjustRematchTagPosition();
        }
        else
        {
            rematchTag.SetActive(value: false);
        }
    }

    private void CheckAndAdjustRematchTagPosition()
    {
        if (!rematchTag.activeSelf)
        {
            return;
        }
        // When the chat icon is visible, the tag moves 84 units further left (-114 instead of
        // -30).
        if (chatIcon.activeSelf)
        {
            rematchTag.GetComponent<RectTransform>().anchoredPosition = REMATCH_TAG_POS_WITH_CHAT;
        }
        else
        {
            rematchTag.GetComponent<RectTransform>().anchoredPosition = REMATCH_TAG_POS_WITHOUT_CHAT;
        }
    }

    private void CheckAndShowBroadcastParams()
    {
        if (selfGame.IsBroadcastGame() || selfGame.IsMiniGame())
        {
            broadcastIcon.SetActive(value: true);
            CheckAndAdjustBroadcastIconPosition();
            SetBroadcastGameTime();
        }
    }

    private void CheckAndAdjustBroadcastIconPosition()
    {
        if (!broadcastIcon.activeSelf)
        {
            return;
        }
        // When the chat icon is visible, the icon moves 77 units further left (-97 instead of
        // -20).
        if (chatIcon.activeSelf)
        {
            broadcastIcon.GetComponent<RectTransform>().anchoredPosition = BROADCAST_ICON_POS_WITH_CHAT;
        }
        else
        {
            broadcastIcon.GetComponent<RectTransform>().anchoredPosition = BROADCAST_ICON_POS_WITHOUT_CHAT;
        }
    }

    private void PopulateWordInfo(MultiPlayerGame mObj)
    {
        string key = "";
        string empty = string.Empty;
        KeyValuePair<string, string> wordScoreForLastPlayedTurn = mObj.GetWordScoreForLastPlayedTurn(mObj.GetLastPlayedPlayerMeta());
        key = wordScoreForLastPlayedTurn.Key;
        empty = wordScoreForLastPlayedTurn.Value;
        // A key of "-1" marks a pass and "-2" a swap. Any other key is the word, and the value is
        // its score.
        if (key == "-1")
        {
            passSwapText.gameObject.SetActive(value: true);
            passSwapText.text = "THEY PASSED";
        }
        else if (key == "-2")
        {
            passSwapText.gameObject.SetActive(value: true);
            passSwapText.text = "THEY USED SWAP";
        }
        else
        {
            passSwapText.gameObject.SetActive(value: false);
            letterTileDisplay.Init(key, empty, fromMovePanel: true);
        }
    }

    public void UpdateLapsedTime()
    {
        // On refresh, only broadcast games keep the remaining-time countdown. All others show
        // elapsed time.
        if (selfGame.IsBroadcastGame())
        {
            SetBroadcastGameTime();
            return;
        }
        int num = (int)(PSUtil.GetCurrentTimestamp() - selfGame.LastPlayed);
        time.text = Util.getStringFormatForTime(num);
    }

    private void SetBroadcastGameTime()
    {
        time.text = Util.getStringFormatForTime(selfGame.GetBroadcastGameExpiryTime()) + " left";
    }

    public override void ReloadOpponentImage()
    {
        ProfileData profileData = ProfileManager.GetProfileData(oppRefId);
        if (profileData == null)
        {
            userPanel.Setup(oppRefId, oppInfo["fid"], oppInfo["nm"]);
        }
        else
        {
            userPanel.Setup(profileData);
        }
    }

    private void SendClickTracking()
    {
        if (isBotRequestGame)
        {
            panelTag.SetActive(value: false);
            panelTagText.text = string.Empty;
        }
        string track_g = (PSScreenManager.IsTopBaseScreenOfType(typeof(NewNextGamePanel)) ? NewNextGamePanel.trackS : "");
        Track.TrackCounter("dialog", "", "", trackO, "play", trackG, track_g);
        Track.TrackCounter("main", "footer", "game", "your_move", base.gameObject.transform.GetSiblingIndex() + "", selfGame.GameIdForTracking, selfGame.GetOpponentRefId());
    }

    private void InitMotdProgressBar()
    {
        // Splitting an empty list gives one empty element, which counts as 0 words. For example,
        // "" gives 0 and "CAT,DOG" gives 2.
        string[] array = selfGame.GetSelfInfo()["wl"].Split(',');
        int num = 0;
        num = ((array.Length != 1 || !string.IsNullOrEmpty(array[0])) ? array.Length : 0);
        // With fewer than 3 words, num is at most 2, so fillPoints needs at least two entries. The
        // progress bar replaces the score.
        if (num < 3)
        {
            if (selfGame.Player1RefId == UserWrapper.SyncId)
            {
                progressBar.SetActive(value: true);
                for (int i = 1; i <= num; i++)
                {
                    fillPoints[i - 1].SetActive(value: true);
                }
                score.gameObject.SetActive(value: false);
            }
            else
            {
                panelTag.SetActive(value: true);
                panelTagText.text = " NEW MATCH ";
            }
        }
        else
        {
            progressBar.SetActive(value: false);
        }
    }

    public void CheckAndShowExpiryText()
    {
        if (selfGame.IsBroadcastGame())
        {
            return;
        }
        // A pending request sent to this player gets no expiry tag, because the accept and decline
        // section owns that area.
        if (selfGame.Player2RefId == UserWrapper.SyncId && selfGame.GameStatus == 0)
        {
            return;
        }
        if (selfGame.IsGameExpiring())
        {
            panelTag.SetActive(value: true);
            panelTagText.text = "Times out soon";
            if (!score.gameObject.activeSelf && progressBar == null)
            {
                score.gameObject.SetActive(value: true);
            }
        }
        else
        {
            panelTag.SetActive(value: false);
        }
    }

    public void CheckAndShowChatIcon()
    {
        int unreadCountForChat = UIController.instance.messenger.getUnreadCountForChat(selfGame.GetOpponentRefId());
        if (unreadCountForChat > 0 && !Game.IsChatBlocked)
        {
            chatIcon.SetActive(value: true);
            chatMsgCount.text = ((unreadCountForChat > 9) ? "9+" : unreadCountForChat.ToString());
        }
        else
        {
            chatIcon.SetActive(value: false);
        }
        // Both positions depend on whether the chat icon is visible, so they are redone after it
        // changes.
        CheckAndAdjustBroadcastIconPosition();
        CheckAndAdjustRematchTagPosition();
    }

    public void checkAndAnimateChatButton()
    {
        if (chatIcon.activeSelf)
        {
            chatIcon.GetComponent<Animator>().enabled = true;
            // Layer -1 with time 0 restarts the named state from its start on every call.
            chatIcon.GetComponent<Animator>().Play("ChatButton", -1, 0f);
        }
    }

    public void CheckAndShowDivider(bool showDivider)
    {
        divider.SetActive(showDivider);
    }
}
