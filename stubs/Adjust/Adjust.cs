// Stand-in for the Adjust attribution SDK (com.adjust.sdk) and its purchase-verification types
// (com.adjust.sdk.purchase): events are recorded and logged, nothing is sent, no attribution or
// device id arrives, and there is no tracking-permission prompt on this platform.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    /// <summary>
    /// This stub's enum has no members, so only the default value 0 can be passed; the SDK's enum
    /// has Sandbox and Production.
    /// </summary>
    public enum AdjustEnvironment { }

    /// <summary>
    /// This stub has only Suppress; the SDK's enum also has Verbose, Debug, Info, Warn, Error and
    /// Assert.
    /// </summary>
    public enum AdjustLogLevel { Suppress }

    public class AdjustConfig
    {
        internal readonly string AppToken;
        internal readonly List<string> Settings = new List<string>();

        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            AppToken = appToken;
            Settings.Add("environment " + environment);
        }

        public void setLogLevel(AdjustLogLevel logLevel) => Settings.Add("log level " + logLevel);
        public void setSendInBackground(bool sendInBackground) => Settings.Add("send in background " + sendInBackground);
        public void setEventBufferingEnabled(bool eventBufferingEnabled) => Settings.Add("event buffering " + eventBufferingEnabled);
        public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink) => Settings.Add("deferred deeplink " + launchDeferredDeeplink);
        public void setAppSecret(long secretId, long info1, long info2, long info3, long info4) => Settings.Add("app secret " + secretId);
        public void setUrlStrategy(string urlStrategy) => Settings.Add("url strategy " + urlStrategy);
    }

    public class AdjustEvent
    {
        public readonly string EventToken;
        public readonly Dictionary<string, string> PartnerParameters = new Dictionary<string, string>();
        public double? Revenue { get; private set; }
        public string Currency { get; private set; }

        public AdjustEvent(string eventToken) { EventToken = eventToken; }

        public void addPartnerParameter(string key, string value) => PartnerParameters[key] = value;
        public void setRevenue(double amount, string currency) { Revenue = amount; Currency = currency; }
    }

    public class AdjustAttribution
    {
        public string network;
        public string campaign;
        public string creative;
    }

    /// <summary>The SDK's component; its inspector fields configure the start.</summary>
    public class Adjust : MonoBehaviour
    {
        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel logLevel;
        public bool startManually;
        public bool sendInBackground;
        public bool eventBuffering;
        public bool launchDeferredDeeplink;

        public static bool Started { get; private set; }
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        public static void start(AdjustConfig adjustConfig)
        {
            Started = true;
            Console.WriteLine("[Adjust] started, app token " + adjustConfig.AppToken + "; " + string.Join(", ", adjustConfig.Settings));
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            lock (TrackedEvents) TrackedEvents.Add(adjustEvent);
            Console.WriteLine("[Adjust] event " + adjustEvent.EventToken + (adjustEvent.Revenue.HasValue ? " revenue " + adjustEvent.Revenue + " " + adjustEvent.Currency : "")
                + (Started ? "" : " (before start)"));
        }

        /// <summary>No attribution arrives without the Adjust servers.</summary>
        public static AdjustAttribution getAttribution() => null;

        /// <summary>No device id is assigned without the Adjust servers.</summary>
        public static string getAdid() => "";

        /// <summary>-1: this platform has no app-tracking permission.</summary>
        public static int getAppTrackingAuthorizationStatus() => -1;

        public static void requestTrackingAuthorizationWithCompletionHandler(Action<int> statusCallback, string sceneName = "Adjust") =>
            statusCallback?.Invoke(getAppTrackingAuthorizationStatus());
    }
}

namespace com.adjust.sdk.purchase
{
    public enum ADJPVerificationState
    {
        ADJPVerificationStatePassed,
        ADJPVerificationStateFailed,
        ADJPVerificationStateUnknown,
        ADJPVerificationStateNotVerified
    }

    public class ADJPVerificationInfo
    {
        /// <summary>
        /// This stub gives the property no setter, so it is always null; the SDK fills it from the
        /// verification response.
        /// </summary>
        public ADJPVerificationState? VerificationState { get; }
    }
}
