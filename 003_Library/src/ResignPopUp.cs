/*
 * A popup that asks the player to confirm either passing a move or resigning. The first parameter
 * selects the mode: "Pass" gives the pass layout, and any other value gives the resign layout.
 * Each button hides the popup, raises the matching gameboard event where there is one, and tracks
 * the choice under the mode's dialog name.
 */
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;

public class ResignPopUp : PopupScreen
{
    private string _type = "";
    private string _pass = "Pass";
    private const string PASSTEXT = "pass your move?";
    private const string RESIGNTEXT = "Resign and Exit the game?";

    [SerializeField]
    private WELRERENText subjectText;
    [SerializeField]
    private GameObject passButton;
    [SerializeField]
    private GameObject yesButton;
    [SerializeField]
    private GameObject noButton;
    [SerializeField]
    private GameObject backToGame;

    /// <summary>
    /// The pass mode shows the Pass and No buttons.
    /// </summary>
    private void SetupPass()
    {
        passButton.SetActive(true);
        noButton.SetActive(true);
        yesButton.SetActive(false);
        backToGame.SetActive(false);
        subjectText.text = PASSTEXT;

        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "pass_confirm", "view", "", "", "", "");
    }

    /// <summary>
    /// The resign mode shows Yes and Back to Game instead of Pass and No.
    /// </summary>
    private void SetupResign()
    {
        passButton.SetActive(false);
        noButton.SetActive(false);
        yesButton.SetActive(true);
        backToGame.SetActive(true);
        subjectText.text = RESIGNTEXT;

        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "resign", "view", "", "", "", "");
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // _type is never reset, so a call without parameters keeps the mode from the previous
        // call. On first use it starts empty, which means resign.
        if (parameters.Length > 0)
        {
            _type = (string)parameters[0];
        }

        if (_type == _pass)
        {
            SetupPass();
        }
        else
        {
            SetupResign();
        }

        // Flags the gameboard as having had a user action as soon as the popup opens, whichever
        // mode was chosen.
        WSGameboardScreen.actionPerformed = true;
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Closes the popup without raising a gameboard event. The tracked dialog name depends on the
    /// mode.
    /// </summary>
    public void NoButtonClicked()
    {
        SoundController.data.playTap();
        CheckHide();

        if (_type == _pass)
        {
            Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "pass_confirm", "no", "", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "resign", "no", "", "", "", "");
        }
    }

    public void YesButtonClicked()
    {
        SoundController.data.playTap();
        CheckHide();
        // Raised after CheckHide, so the resign is handled while the popup is closing.
        WSGameboardScreen.RaiseOnResignClicked();
        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "resign", "yes", "", "", "", "");
    }

    public void PassButtonClicked()
    {
        SoundController.data.playTap();
        CheckHide();
        WSGameboardScreen.RaiseOnPassClicked();
        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "pass_confirm", "pass", "", "", "", "");
    }
}
