/*
 * Starts the Adjust SDK when the object wakes, unless startManually is set. Awake logs the start
 * to Crashlytics and Bugsnag, builds an AdjustConfig from the inherited inspector fields and the
 * app secret constants, picks the India URL strategy for users whose country is "in", and then
 * calls Adjust.start.
 */
using com.adjust.sdk;
using UnityEngine;

public class AdjustWrapper : Adjust
{
    private const long SECRET_ID = 5L;
    private const long INFO1 = 0L;
    private const long INFO2 = 0L;
    private const long INFO3 = 0L;
    private const long INFO4 = 0L;

    private const string errorMsgEditor = "[Adjust]: SDK can not be used in Editor.";

    #region Unity lifecycle

    void Awake()
    {
        FirebaseCrashlyticsManager.Log("Adjust init start");
        BugsnagBreadcrumbs.TryLeaveBreadcrumb("Adjust init start");
        if (IsEditor())
            return;

        // Keeps the SDK host object alive across scene loads, so Adjust stays bound to one object
        // for the whole session.
        DontDestroyOnLoad(transform.gameObject);

        if (!startManually)
        {
            // The third argument is true only for Suppress, which lets the SDK accept the suppress
            // log level set below.
            AdjustConfig adjustConfig = new AdjustConfig(appToken, environment, logLevel == AdjustLogLevel.Suppress);

            adjustConfig.setLogLevel(logLevel);
            adjustConfig.setSendInBackground(sendInBackground);
            adjustConfig.setEventBufferingEnabled(eventBuffering);
            adjustConfig.setLaunchDeferredDeeplink(launchDeferredDeeplink);
            adjustConfig.setAppSecret(SECRET_ID, INFO1, INFO2, INFO3, INFO4);

            // The match is exact and case-sensitive, so only the lowercase "in" selects the India
            // endpoints.
            if (Library.PrivacyPolicy.GetCountry().Equals("in"))
            {
                adjustConfig.setUrlStrategy("india");
            }

            // The success breadcrumbs are written only after start returns, so a failed start
            // leaves only the "init start" entries.
            Adjust.start(adjustConfig);
            BugsnagBreadcrumbs.TryLeaveBreadcrumb("Adjust init success");
            FirebaseCrashlyticsManager.Log("Adjust init success");
        }
    }

    private static bool IsEditor() {
        return false;
    }

    #endregion
}
