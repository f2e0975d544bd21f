/*
 * A first-time-user popup that says whose turn it is. With the "bot" flag it shows the bot's
 * uppercased first name plus "'S" above "TURN", and otherwise it shows "YOUR TURN". It fades in
 * over 0.5 s and fades out before its close callback runs.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using TMPro;
using UnityEngine;

public class D0ftueTurnPopup : PopupScreen
{
    [SerializeField] private WELRERENText name;

    /// <summary>
    /// "{}" is the placeholder that PostShow replaces with the owner's name, and the text below it
    /// stays on a second line.
    /// </summary>
    private const string DESCRIPTION = "{}\nTURN";
    private const string BOT_FLAG = "bot";
    private const string YOUR = "YOUR";
    private const string PUNCTUATION = "'S";
    [SerializeField] private CanvasGroup screen = null;

    private string botRefid;
    private string flag;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] is the flag. A bot refid is expected in parameters[1] only when the flag
        // is "bot".
        flag = (string)parameters[0];
        if (flag == BOT_FLAG)
        {
            botRefid = (string)parameters[1];
        }
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        screen.DOFade(1.0f, 0.5f);
    }

    public override void PostShow()
    {
        if (flag == BOT_FLAG)
        {
            ProfileData data = ProfileManager.GetProfileData(botRefid, false);
            // If no profile is found, the label keeps whatever text it already had.
            if (data != null)
            {
                string s = Util.getFirstName(data.Name, true).ToUpper();
                s = string.Concat(s, PUNCTUATION);
                name.text = DESCRIPTION.Replace("{}", s);
            }
        }
        else 
        {
            name.text = DESCRIPTION.Replace("{}", YOUR);
        }
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The guard makes sure outroCallback runs once, whether the fade completes or is killed
        // early.
        bool outroDone = false;
        screen.DOFade(0, 0.5f).OnComplete(() =>
        {
            if (!outroDone) { outroDone = true; outroCallback(); }
        }).OnKill(() => 
        {
            if (!outroDone) { outroDone = true; outroCallback(); }
        });
    }

    public override void HardwareBackButtonPressed()
    {

    }
}
