/*
 * Shows a matchmaking popup that fills a grid of player portraits around the chosen opponent, then
 * moves on to an invite popup or the game start screen. Initialize unpacks its positional
 * parameters and passes them to init. init stores the opponent and routing values in fields,
 * builds a ten-entry player list from best-match players and bot profiles, and loads a portrait
 * into each image slot. ShowGameStartScreen later passes the stored fields unchanged to the next
 * screen. The static instance is set in Awake, so it refers to the most recently awakened popup.
 */
using DG.Tweening;
using WellaLor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomOpponentSelector : PopupScreen
{
    /// <summary>
    /// Exact size of the list GetPlayerList builds, best-match entries plus bots.
    /// </summary>
    const int MAX_USERS_REQUIRED = 10;
    const string TITLE_TEXT = "MATCH FOUND!";
    public static RandomOpponentSelector instance;

    string selectedPlayerRefId = string.Empty;
    string selectedPlayerFbId = string.Empty;
    string selectedPlayerName = string.Empty;
    bool fromBestMatch = false;
    bool rematch = false;
    int screenNo = -1;
    string track_o = string.Empty;
    string track_f = string.Empty;       
    MultiPlayerGame mpGame = null;

    /// <summary>
    /// Portrait slots are filled in order from the player list, and the last slot shows the
    /// selected opponent's photo.
    /// </summary>
    [Space(10)]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public RandomImageObject[] randImageArr;

    List<JSONObject> playerList = new List<JSONObject>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Each parameter is taken only if present and of the expected type; otherwise its default is
    /// kept. The order is game, screen number, best-match flag, rematch flag, then the two tracking
    /// strings.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        MultiPlayerGame g = null;
        int screenNo = -1;
        bool fromBestMatch = false;
        bool rematch = false;
        string track_o = "";
        string track_f = "";

        if (parameters.Length > 0)
        {
            if (parameters[0] is MultiPlayerGame)
                g = parameters[0] as MultiPlayerGame;
        }
        if (parameters.Length > 1)
        {
            if (parameters[1] is int)
                screenNo = (int)parameters[1];
        }
        if (parameters.Length > 2)
        {
            if (parameters[2] is bool)
                fromBestMatch = (bool)parameters[2];
        }
        if (parameters.Length > 3)
        {
            if (parameters[3] is bool)
                rematch = (bool)parameters[3];
        }
        if (parameters.Length > 4)
        {
            if (parameters[4] is string)
                track_o = (string)parameters[4];
        }
        if (parameters.Length > 5)
        {
            if (parameters[5] is string)
                track_f = (string)parameters[5];
        }

        init(g, screenNo, fromBestMatch, rematch, track_o, track_f);
        return base.Initialize(parameters);
    }

    /// <summary>
    /// mpGame must not be null, because the opponent's ref id, "fid" and name are read from it
    /// immediately.
    /// </summary>
    public void init(MultiPlayerGame mpGame = null, int screenNo = -1,
        bool fromBestMatch = false, bool rematch = false, string track_o = "", string track_f = "")
    {
        this.selectedPlayerRefId = mpGame.GetOpponentRefId();
        this.selectedPlayerFbId = mpGame.GetOpponentInfo()["fid"];
        this.selectedPlayerName = mpGame.GetOpponentName();
        this.screenNo = screenNo;
        this.fromBestMatch = fromBestMatch;
        this.rematch = rematch;
        this.track_o = track_o;
        this.track_f = track_f;
        this.mpGame = mpGame;

        // GetPlayerList clears and refills the playerList field itself, so the assignment keeps
        // the same list object.
        playerList = GetPlayerList();

        if (playerList.Count > 0)
        {
            InitialiseRandomObjectArray(playerList);
        }

        // Track Clicks
        LocalSessionDataManager.IncrementRandomOpponentClicks();
    }

    /// <summary>
    /// The empty override makes the hardware back button do nothing while this popup is open.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }

    /// <summary>
    /// Takes up to four best-match players with a non-empty "fb" value, in list order. It then tops
    /// the list up to MAX_USERS_REQUIRED with bot profiles from consecutive indices, starting at a
    /// random one. Example: three usable best-match players leave 7 bot slots, and a start of 53
    /// gives bots 53, 54, 55, 0, 1, 2, 3. The result always has exactly 10 entries.
    /// </summary>
    List<JSONObject> GetPlayerList()
    {
        playerList.Clear();

        int i = PSUtil.getRandomIntInRange(0, 56);
        int count = 0;
        HashSet<string> dict = new HashSet<string>();

        count = 0;
        List<JSONObject> list = BestMatchScroll.BestMatchList;
        int length = list.Count;
        string fbId = string.Empty;
        string refId = string.Empty;
        for (int j = 0; j < length; j++)
        {
            if (count == 4)
                break;

            fbId = list[j].GetField("fb").str;
            refId = list[j].GetField("r").str;

            if (string.IsNullOrEmpty(fbId) || dict.Contains(refId))
            {

            }
            else
            {
                playerList.Add(list[j]);
                count++;
            }
        }

        int maxCount = MAX_USERS_REQUIRED - count;

        for (int j = 0; j < maxCount; j++)
        {
            // The wrap is tested before the lookup, so index 56 is never requested, even when the
            // random start equals 56.
            if (i == 56)
            {
                i = 0;
            }
            Dictionary<string, string> profileinfo = Constants.GET_BOT_INFO(i);
            // Bot entries use the same "r", "n" and "fb" keys as best-match entries, so
            // InitialiseRandomObjectArray reads both kinds alike.
            JSONObject jSONObject = new JSONObject();
            jSONObject.AddField("r", profileinfo["refid"]);
            jSONObject.AddField("n", profileinfo["name"]);
            jSONObject.AddField("fb", profileinfo["pic"]);
            playerList.Add(jSONObject);
            dict.Add(profileinfo["refid"]);
            count++;
            i++;
        }

        return playerList;
    }

    /// <summary>
    /// Slot i takes entry i, so randImageArr must have no more slots than the list has entries.
    /// Each slot stores its entry's ref id, name and picture value and loads that photo. The last
    /// slot also stores its entry's values but loads the selected opponent's photo and name
    /// instead.
    /// </summary>
    void InitialiseRandomObjectArray(List<JSONObject> playerList)
    {
        RandomImageObject obj = null;
        string refId = string.Empty;
        string name = string.Empty;
        string fbId = string.Empty;
        for (int i = 0; i < randImageArr.Length; i++)
        {
            obj = randImageArr[i];
            if (obj != null)
            {
                if (playerList[i] != null)
                {
                    obj.refId = refId = playerList[i].GetField("r").str;
                    obj.name = name = playerList[i].GetField("n").str;
                    obj.fbId = fbId = playerList[i].GetField("fb").str;

                    if (i == randImageArr.Length - 1)
                    {
                        LoadImage.instance.LoadUserPhotoDirectly(obj.playerImage, obj.nameLetter, selectedPlayerRefId, selectedPlayerFbId, selectedPlayerName);
                    }
                    else
                    {
                        LoadImage.instance.LoadUserPhotoDirectly(obj.playerImage, obj.nameLetter, refId, fbId, name);
                    }
                }
            }
        }
    }

    void ShowGameStartScreen()
    {
        // Both branches pass on the values stored by init, so init must have run first.
        if (LocalSessionDataManager.CanShowRandomInvitePopup())
        {
            // The Animator is disabled before the title and fade are changed by hand.
            gameObject.GetComponent<Animator>().enabled = false;
            // Relies on the title text being child 1 and the faded group being child 3 of this
            // object.
            WELREREN.WELRERENText titleText = transform.GetChild(1).GetComponent<WELREREN.WELRERENText>();
            titleText.text = TITLE_TEXT;

            CanvasGroup cg = transform.GetChild(3).GetComponent<CanvasGroup>();

            AnimationManager.Style.AnimateAlpha(null, cg);
            PSScreenManager.ShowPopupImmediate<RandomOpponentInvitePopup>(
            mpGame, screenNo, fromBestMatch, rematch, track_o, track_f);
        }
        else
        {
            // Without the invite popup, this popup hides itself and UIController opens the game
            // start screen directly.
            gameObject.SetActive(false);
            UIController.instance.ShowGameStartScreen(mpGame, screenNo,
            fromBestMatch, rematch, track_o, track_f);
        }
    }
}
