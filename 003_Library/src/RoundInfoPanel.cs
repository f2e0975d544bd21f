/*
 * A short popup showing the current round that closes itself after SHOW_TIME seconds, scheduled by
 * Invoke on CheckHide.
 */
using WellaLor;
using WELREREN;
using UnityEngine;

public class RoundInfoPanel : PopupScreen
{

    public const int SHOW_TIME = 2;

    private string round;
    [SerializeField]
    private WELRERENText roundNumber;
    /// <summary>
    /// The template is only "{}", so the label ends up showing the round string itself.
    /// </summary>
    private string _roundNumber = "{}";

    public override BaseScreen Initialize(params object[] parameters)
    {
        round = "";
        if (parameters.Length > 0)
        {
            // This is a direct cast, so a non-string first parameter throws. A null string skips
            // the label update below.
            round = (string)parameters[0];
        }

        if (round != null)
        {
            CurrentRound(round);
        }
        Invoke("CheckHide", SHOW_TIME);

        return base.Initialize(parameters);
    }

    private void CurrentRound(string round)
    {
        roundNumber.text = _roundNumber.Replace("{}", round);
    }

    public override void HardwareBackButtonPressed()
    {
        // The back button is ignored while round 1 is shown.
        if ("1".Equals(round))
        {
            return;
        }
        base.HardwareBackButtonPressed();
    }
}
