// Stand-in for the MoPub ads SDK (MoPub, MoPubBase, MoPubManager). No ads are fetched or drawn.
// There is no consent dialog here, so consent reads as unable to collect; grant and revoke are
// recorded and logged. MoPubManager raises its events only for what the game asks of the SDK.
using System;

public class MoPubBase
{
    public enum MaxAdSize { Leader, Phone }

    public static class Consent
    {
        public enum Status { UnableToCollect }
    }
}

public class MoPub : MoPubBase
{
    public static Consent.Status CurrentConsentStatus => Consent.Status.UnableToCollect;

    public static class PartnerApi
    {
        public static bool? ConsentGranted { get; private set; }

        public static void GrantConsent() { ConsentGranted = true; Console.WriteLine("[MoPub] partner consent granted"); }
        public static void RevokeConsent() { ConsentGranted = false; Console.WriteLine("[MoPub] partner consent revoked"); }
    }
}

public class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
}
