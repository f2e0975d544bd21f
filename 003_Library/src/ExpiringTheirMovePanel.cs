/*
 * Shows a grouped panel for the games in UIController.tmexpList: a game count, the first two
 * opponents' names, the first opponent's avatar, and a nudge-all button that is enabled while any
 * opponent can still be nudged. Tapping the panel expands the list, and tapping nudge-all plays a
 * slide-and-wobble animation and nudges every opponent. init must run before NudgeAllClicked,
 * since it fills expGames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExpiringTheirMovePanel : MonoBehaviour {

    [Space]
    [Header ("PUBLIC GAMEOBJECT REFERENCES")]
    public Button panelButton;
    public GameObject imageObj;
    public TMPro.TMP_Text nameLetter;
    public Button nudgeButton;
    public Button nudgeButtonDisabled;
    public TMPro.TMP_Text moreGamesText;
    public Image playerImage;
    public TMPro.TMP_Text playerNames;

    /// <summary>
    /// Holds the list taken from UIController in init, and NudgeAllClicked walks it later.
    /// </summary>
    private List<MultiPlayerGame> expGames;
    private const string DISABLED_NUDGE_NOTIF_TEXT = "These players were recently nudged, please try after some time";

    /// <summary>
    /// A 15 degree tilt about the z axis, given to the avatar while a nudge plays.
    /// </summary>
    readonly Vector3 rotatePos = new Vector3 (0f, 0f, 15f);

    public void init()
    {

        expGames = UIController.tmexpList;
                     
        // For example, five games give "More games (5)".
        moreGamesText.text = "More games (" + expGames.Count + ")";
        // Needs at least two games, because entries 0 and 1 are read without a count check.
        playerNames.text = expGames [0].GetOpponentName() + ", " + expGames [1].GetOpponentName() + ", ...";

        // The avatar shows only the first game's opponent.
        string oppRefId = expGames [0].GetOpponentRefId ();
        string oppFname = Util.getFirstName (expGames [0].GetOpponentName (), true);
        Dictionary<string, string> dict = expGames [0].GetOpponentInfo ();
        string oppFid = dict ["fid"];

        transform.localScale = Constants.VECTOR3_ONE;
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, oppRefId, oppFid, oppFname);

        // Nudge-all stays usable if even one opponent is free to be nudged, so the loop stops at
        // the first one it finds.
        bool enableNudgeAll = false;
        for (int i = 0; i < expGames.Count; i++)
        {
            if (!Game.WasNudgedRecently(expGames[i].GetOpponentRefId()))
            {
                enableNudgeAll = true;
                break;
            }
        }

        if (enableNudgeAll)
        {
            nudgeButton.gameObject.SetActive(true);
            nudgeButtonDisabled.gameObject.SetActive(false);
        }
        else
        {
            nudgeButton.gameObject.SetActive(false);
            nudgeButtonDisabled.gameObject.SetActive(true);
        }
    }

    public void PanelClicked(){
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "game", "tm_expand", "", "", "", "", "");
        MpGameList.instance.ExpandExpiringGames ();
    }

    public void NudgeAllClicked(){
        SoundController.data.playTap ();
        Track.TrackCounter("main","footer","game", "nudge_all", "", "", "", "", "");
        // With no connection it returns before the animation and before any nudge time is stored.
        if (!UIController.instance.CheckForInternet ())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        PlayNudgeAnimation();

        for (int i = 0; i < expGames.Count; i++)
        {
            NudgePlayer(expGames[i].GetOpponentRefId(), expGames[i].GameId);
        }
    }

    public void NudgeAllDisabledClicked()
    {
        UIController.instance.ShowInPlayNotif("", DISABLED_NUDGE_NOTIF_TEXT);
    }

    void NudgePlayer(string oppRefid, string gameId)
    {
        if (Game.WasNudgedRecently(oppRefid))
        {
            return;
        }

        // The time is stored before the push check, so bots and blocked opponents are also counted
        // as nudged.
        Game.UpdateNudgeTimeForRefid(oppRefid);

        if (!oppRefid.Contains("%BOT%") && !Game.BlockedByRefids.Contains(oppRefid))
        {
            Game.PushNotifNudge(oppRefid, Game.Name + " nudged you! Play your turn", gameId, Game.Name);
        }

        // Refreshes the nudge buttons on other panels for this opponent.
        MpGameList.instance.updateNudgeButtonForTheirMovePanels(oppRefid);
    }

    private void PlayNudgeAnimation()
    {
        // Both x positions are read before any tween starts, so the return moves target the
        // resting positions.
        float nudgePosX = nudgeButton.transform.localPosition.x;
        float imagePosX = imageObj.transform.localPosition.x;

        // The button slides to 150 units right of the avatar in 0.25 s.
        float nudgeFinalPos = imagePosX + 150f;
        Tween nudgeTween = nudgeButton.transform.DOLocalMoveX(nudgeFinalPos, 0.25f);

        nudgeTween.OnComplete(() =>
        {
            // The button's starting x is passed on as the target for its return move.
            DisableNudgeButton(nudgeTween, nudgePosX, imagePosX);
        });
    }

    private void DisableNudgeButton(Tween nudgeTween, float nudgeFinalPos, float imagePosX)
    {
        RotateImage(imagePosX);

        // The button returns to its start, and only then swaps to the disabled button.
        nudgeTween = nudgeButton.transform.DOLocalMoveX(nudgeFinalPos, 0.25f);

        nudgeTween.OnComplete(() =>
        {
            nudgeButton.gameObject.SetActive(false);
            nudgeButtonDisabled.gameObject.SetActive(true);
        });
    }

    private void RotateImage(float imagePosX)
    {
        // Tilts the avatar and shifts it 20 units left in 0.1 s, then ResetImagePos undoes both.
        Tween rotateTween = imageObj.transform.DOLocalRotate(rotatePos, 0.1f);
        imageObj.transform.DOLocalMoveX(imagePosX - 20f, 0.1f);

        rotateTween.OnComplete(() =>
        {
            ResetImagePos(imagePosX);
        });
    }

    private void ResetImagePos(float imagePosX)
    {
        imageObj.transform.DOLocalMoveX(imagePosX, 0.1f);
        imageObj.transform.DOLocalRotate(Constants.VECTOR3_ZERO, 0.1f);
    }

}
