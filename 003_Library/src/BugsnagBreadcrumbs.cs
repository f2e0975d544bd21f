/*
 * Turns three game events (screen change, popup opened, rewarded video shown) into Bugsnag
 * breadcrumbs, and on a screen change also sets a Crashlytics key and log line. A single lazily
 * built instance subscribes the handlers in its constructor, and its finalizer removes the same
 * three. Each handler reads its payload from args[0], so publishers must put the screen or ad unit
 * name there. TryLeaveBreadcrumb is the static way in: it builds the instance, then leaves a plain
 * breadcrumb and swallows any error.
 */
using BugsnagUnity.Payload;
using System.Collections.Generic;
using UnityEngine;

public class BugsnagBreadcrumbs
{
    private static BugsnagBreadcrumbs _instance;
    public static BugsnagBreadcrumbs Instance => _instance ?? (_instance = new BugsnagBreadcrumbs());

    private BugsnagBreadcrumbs()
    {
        // These subscriptions happen only when Instance is first read, so no breadcrumbs are left
        // for these events until something has touched Instance.
        GameEvents.OnScreenChanged += LeaveBreadcrumbsOnScreenChange;
        GameEvents.OnPopupOpened += LeaveBreadcrumbsOnPopupOpened;
        GameEvents.OnRewardedVideoShown += LeaveBreadcrumbsOnRewardedVideoShown;
    }

    ~BugsnagBreadcrumbs()
    {
        GameEvents.OnScreenChanged -= LeaveBreadcrumbsOnScreenChange;
        GameEvents.OnPopupOpened -= LeaveBreadcrumbsOnPopupOpened;
        GameEvents.OnRewardedVideoShown -= LeaveBreadcrumbsOnRewardedVideoShown;
    }

    private void LeaveBreadcrumbsOnScreenChange(object[] args)
    {
        // args[0] must be a BaseScreen; any other type makes this cast throw InvalidCastException
        // before anything is logged.
        WellaLor.BaseScreen screen = (WellaLor.BaseScreen)args[0];
        // The key holds the screen manager's current screen, while the log line and breadcrumb use
        // the name of the screen passed in the event.
        FirebaseCrashlyticsManager.SetCustomKey("CURRENT_SCREEN_INDEX", PSScreenManager.ScreenManagerCurrentScreen.ToString());
        FirebaseCrashlyticsManager.Log("Screen Changed to : " + screen.name);

        string text = "Screen Changed";
        BreadcrumbType breadcrumbType = BreadcrumbType.Manual;
        var dict = new Dictionary<string, string>
        {
            { "Screen", screen.name }
        };
        BugsnagUnity.Bugsnag.LeaveBreadcrumb(text, breadcrumbType, dict);
    }

    public static void TryLeaveBreadcrumb(string msg)
    {
        // Reading Instance here makes sure the event handlers are subscribed even when only this
        // static method is used; the local is not used again.
        BugsnagBreadcrumbs instance = Instance;
        try
        {
            BugsnagUnity.Bugsnag.LeaveBreadcrumb(msg);
        }
        catch (System.Exception ex)
        {
            // Any exception from Bugsnag is logged and dropped, so callers never see a failure
            // from this method.
            Debug.LogError("Unable to leave breadcrumb, mostly BugSnag hasn't init yet \n" + ex.Message);
        }
    }

    private void LeaveBreadcrumbsOnPopupOpened(object[] args)
    {
        WellaLor.BaseScreen screen = (WellaLor.BaseScreen)args[0];

        string text = "Popup Opened";
        BreadcrumbType breadcrumbType = BreadcrumbType.Manual;
        var dict = new Dictionary<string, string>
        {
            { "Popup", screen.name }
        };
        BugsnagUnity.Bugsnag.LeaveBreadcrumb(text, breadcrumbType, dict);
    }

    private void LeaveBreadcrumbsOnInterstitialShown(object[] args)
    {
        string InterstitialAdUnitName = (string)args[0];

        string text = "Interstitial Shown";
        BreadcrumbType breadcrumbType = BreadcrumbType.Manual;
        var dict = new Dictionary<string, string>
        {
            { "Interstitial ad Unit : ", InterstitialAdUnitName}
        };
        BugsnagUnity.Bugsnag.LeaveBreadcrumb(text, breadcrumbType, dict);
    }

    private void LeaveBreadcrumbsOnRewardedVideoShown(object[] args)
    {
        // args[0] must be a string; the dictionary key keeps its trailing " : " exactly as
        // written.
        string rewardedVideoAdUnitName = (string)args[0];

        string text = "RewardedVideo Shown";
        BreadcrumbType breadcrumbType = BreadcrumbType.Manual;
        var dict = new Dictionary<string, string>
        {
            { "Rewarded Video ad Unit : ", rewardedVideoAdUnitName }
        };
        BugsnagUnity.Bugsnag.LeaveBreadcrumb(text, breadcrumbType, dict);
    }
}
