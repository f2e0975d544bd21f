/*
 * Slide-up charity popup. Intro and outro reuse the shared slide-up animations on the panel and
 * overlay. Each show bumps a session counter and timestamp and logs a view. The donate button
 * records the tap, opens the fundraiser page in the browser, logs an event and then leaves through
 * the inherited back-button handler.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class CharityPopup : PopupScreen
{
    [SerializeField] GameObject panel;
    [SerializeField] WELRERENImage overlay;

    const string COVID_FUNDRAISER_CAMPAIGN_LINK = "https://fundraisers.example/fundraisers/hope-for-help";

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, overlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, overlay).OnComplete(() => outroCallback());
    }

    public override void PostShow()
    {
        // Runs on every show, so the counter counts shows and the timestamp always holds the
        // latest one.
        LocalSessionDataManager.CharityPopupShownCounter++;
        LocalSessionDataManager.LastCharityPopupShownTimeStamp = PSUtil.GetCurrentTimestamp();

        Track.TrackCounter("dialog", "", "",
                                "charity", "view", "", "", "", "");
    }

    public void DonateButtonClicked()
    {
        LocalSessionDataManager.CovidCharityDonateButtonTapped = true;

        Application.OpenURL(COVID_FUNDRAISER_CAMPAIGN_LINK);

        Track.TrackCounter("dialog", "", "",
                                               "donate_now", "view", "", "", "", "");
        HardwareBackButtonPressed();
    }
}
