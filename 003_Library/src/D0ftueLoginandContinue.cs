/*
 * Popup that shows a bot's profile picture and name: Initialize stores a ref id and a name
 * template from its parameters, then PostShow looks up the profile and fills in both widgets.
 */
using DG.Tweening;
using WellaLor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;

public class D0ftueLoginandContinue : PopupScreen
{
    [SerializeField] private QuestPanelProfileImage profileImage;
    [SerializeField] private WELRERENText botName;

    private string botRefid;
    private string botNameText;
    
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Expects parameters[0] as the ref id and parameters[1] as the template; casting throws if
        // either is not a string.
        botRefid = (string) parameters[0];
        botNameText = (string) parameters[1];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        var botProfileData = ProfileManager.GetProfileData(botRefid, false);
        // Without a profile, the image and label keep their current content.
        if (botProfileData != null)
        {
            profileImage.Setup(botProfileData, false, "", false);
            // Each "{}" becomes the profile name, so "Meet {}" with name Rex gives "Meet Rex".
            botName.text = botNameText.Replace("{}", botProfileData.Name);
        }
    }
}
