/*
 * Caches signed ad-network data from a signature server and uses it to open App Store pages for
 * other games through the iOS bridge. The caller passes game IDs, which are mapped to App Store
 * IDs. Any IDs with no valid cached signature are sent in one JSON POST on the main thread.
 * UpdateAdResponse then stores each good entry under its target app ID and campaign number.
 * GetValidSignature serves both the pre-fetch check and RedirectToStore, and it drops entries once
 * they outlive the validity window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using commonInfra.Unity;
using UnityEngine;
using UnityEngine.Networking;

public static class PSPNSkAdNetwork
{
    public const string EXP_PSPN_SKADNETWORK = "pspnSKAdNetwork";
    public static readonly string AD_SIGNATURE_STAGING_LINK = Constants.Setting("AD_SIGNATURE_SERVER", "https://staging.backend.example/skads/sign");
    public const string AD_SIGNATURE_PROD_LINK = "https://prod.backend.example/skads/sign";
    public const int SKADNETWORK_DEFAULT_CAMPAIGN = 99;

    /// <summary>
    /// Cache keyed first by target App Store ID, then by campaign number as a decimal string; the
    /// innermost map holds the eight fields that RedirectToStore reads.
    /// </summary>
    public static Dictionary<string, Dictionary<string, Dictionary<string, string>>> AdResponses;
    /// <summary>
    /// Runtime key whose value is the signature lifetime in seconds; GetValidSignature uses 3600
    /// when it is empty.
    /// </summary>
    private const string RUNTIME_SKADNETWORK_SIG_VALIDITY = "skads";

    public static bool IsActive => false;

    private static bool OSSupportSKAdNetworks => false;

    public static bool IsExperimentEnabled => Experiments.PspnSkAdNetworkExp > 0;

    public static void Init()
    {
        AdResponses = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
    }

    #region Fetch Publisher Ad Network Signatures

    public static void FetchAdSignatureDelayed(int gameId, PSConstants.SKADNETWORK_CAMPAIGNS source)
    {
        var gameIds = new List<int>();
        gameIds.Add(gameId);
        FetchAdSignatureDelayed(gameIds, source);
    }

    /// <summary>
    /// Game IDs absent from GAME_APP_STORE_ID are dropped silently, and nothing is requested if
    /// none remain.
    /// </summary>
    public static void FetchAdSignatureDelayed(List<int> gameIds, PSConstants.SKADNETWORK_CAMPAIGNS source)
    {
        var targetAppIds = new List<string>();
        foreach (var gid in gameIds)
        {
            if (QuestsWrapper.GAME_APP_STORE_ID.ContainsKey(gid))
            {
                targetAppIds.Add(QuestsWrapper.GAME_APP_STORE_ID[gid]);
            }
        }

        if (targetAppIds.Count > 0)
        {
            CheckAndFetchAdSignature(targetAppIds, source);
        }
    }

    /// <summary>
    /// Fetching is gated on IsActive, and RedirectToStore checks the same flag.
    /// </summary>
    private static void CheckAndFetchAdSignature(List<string> targetAppIds, PSConstants.SKADNETWORK_CAMPAIGNS source)
    {
        if (IsActive)
        {
            var appIdsToCheck = new List<string>();
            foreach (var targetAppId in targetAppIds)
            {
                // GetValidSignature never returns null; an empty map means nothing is cached or
                // the entry expired, and the call also removes expired entries.
                var existingSignature = GetValidSignature(targetAppId, ((int) source).ToString());
                if (!string.IsNullOrEmpty(targetAppId) && (existingSignature == null || existingSignature.Count == 0))
                {
                    appIdsToCheck.Add(targetAppId);
                }
            }

            if (appIdsToCheck.Count > 0)
            {
                FetchAdSignatureHelper(appIdsToCheck, source);
            }
        }
    }

    /// <summary>
    /// Builds one request for all IDs. Each target gets its own sub-object under "n", with campaign
    /// "c", app ID "t" and flag "f".
    /// </summary>
    private static void FetchAdSignatureHelper(List<string> targetAppIds, PSConstants.SKADNETWORK_CAMPAIGNS source)
    {
        var message = new JSONObject();
        message.SetField("v", PSUtil.IosDeviceVersionWithoutPatch);
        message.SetField("s", "0");
        message.SetField("i", GetSkAdNetworkVersionSupport?.ToString() ?? "");

        var ns = new JSONObject();
        // Sub-objects are keyed "1", "2", … in list order, so two app IDs produce keys "1" and
        // "2".
        int n = 1;
        foreach (var targetAppid in targetAppIds)
        {
            var subMessage = new JSONObject();
            subMessage.SetField("c", (int) source);
            subMessage.SetField("t", targetAppid);
            subMessage.SetField("f", 1);
            ns.SetField((n++).ToString(), subMessage);
        }

        message.SetField("n", ns);

        var restUri = AD_SIGNATURE_STAGING_LINK;
        var msg = new JSONObject();
        msg.SetField("data", message);
        // The web request runs as a coroutine on the main thread.
        PSThreadDispatcher.RunOnMainThread(FetchAdSignatureHelperCoroutine(restUri, msg, targetAppIds, source));
    }

    /// <summary>
    /// On success the whole response body goes to UpdateAdResponse; on failure only an error is
    /// logged and nothing is cached.
    /// </summary>
    static IEnumerator FetchAdSignatureHelperCoroutine(string restUri, JSONObject msg,
        List<string> targetAppIds, PSConstants.SKADNETWORK_CAMPAIGNS source)
    {
        using var www = UnityWebRequest.Post(restUri, (WWWForm) msg);
        yield return www.SendWebRequest();
        if (www.result == UnityWebRequest.Result.Success)
        {
            // The joined app ID string is used only in log messages; cache keys come from each
            // returned entry's "t" field.
            UpdateAdResponse(new JSONObject(www.downloadHandler.text), ListExtensions.ToCommaSeparatedString(targetAppIds), ((int) source).ToString());
        }
        else
        {
            Debug.LogError("Request failed to " + restUri + "\n" + msg.ToString());
        }
    }

    /// <summary>
    /// Returns true only if the bridge call returns without throwing. Missing fields are passed as
    /// empty strings rather than blocking the redirect.
    /// </summary>
    public static bool RedirectToStore(string targetAppId, PSConstants.SKADNETWORK_CAMPAIGNS source)
    {
        var redirectSuccess = false;
        if (IsActive)
        {
            var adData = GetValidSignature(targetAppId, ((int) source).ToString());
            if (adData != null && adData.Count > 0)
            {
                try
                {
                    var version = adData.ContainsKey("version") ? adData["version"] : "";
                    var targId = adData.ContainsKey("targetAppId") ? adData["targetAppId"] : "";
                    var network = adData.ContainsKey("adnetwork") ? adData["adnetwork"] : "";
                    var campaign = adData.ContainsKey("campaign") ? adData["campaign"] : "";
                    var timestamp = adData.ContainsKey("timestamp") ? adData["timestamp"] : "";
                    var signature = adData.ContainsKey("signature") ? adData["signature"] : "";
                    var srcAppId = adData.ContainsKey("sourceAppId") ? adData["sourceAppId"] : "";
                    var nonce = adData.ContainsKey("nonce") ? adData["nonce"] : "";

                    IOSBridge.RedirectForSKAds(version, targId, network, campaign, timestamp, signature,
                        srcAppId, nonce);

                    redirectSuccess = true;
                }
                catch (Exception e)
                {
                    Debug.LogError("SKAdNetwork Error!: Store Redirect: " + e.Message);
                }
            }
            else
            {
                Debug.Log("SKAdNetwork Error!: Store Redirect: Could not find adData for targetAppId=" + targetAppId +
                          " source=" + source);
            }
        }

        return redirectSuccess;
    }

    /// <summary>
    /// The response is rejected as a whole only when "s" is false and "e" is present. If "s" is
    /// false but "e" is absent, the code still walks the "n" entries.
    /// </summary>
    private static void UpdateAdResponse(JSONObject response, string targetAppIds, string source)
    {
        if (response == null)
        {
            Track.TrackCounter(
                "debug",
                "log",
                "nullResponse",
                "skadnetwork",
                "updateAdResponse",
                "error"
            );
            Debug.Log("SKAdNetwork Error!: Signature Fetch: Null response from Server targetAppIds=" + targetAppIds + " source=" + source);
            return;
        }
        if (!(bool) response["s"] && response["e"] != null)
        {
            Track.TrackCounter(
                "debug",
                "log",
                "errorResponse",
                "skadnetwork",
                "updateAdResponse",
                response["e"].ToString()
            );
            Debug.Log("SKAdNetwork Error!: Signature Fetch: Null response from Server targetAppIds=" + targetAppIds + " source=" + source);
            return;
        }

        foreach (var sig in response["n"])
        {
            // An entry is stored only when it has an "e" field whose string is empty. Null
            // entries, entries without "e" and entries with a non-empty "e" are all skipped, and
            // only the last kind is logged.
            if (sig == null || sig["e"] == null || sig["e"].str != "")
            {
                if (sig != null && sig["e"] != null && sig["e"].str != "")
                {
                    Debug.Log("SKAdNetwork Error!: Signature Fetch: Error for Individual key targetAppIds=" + targetAppIds + " source=" + source + " err=" + sig["e"]);
                }
                continue;
            }

            // Recreates the cache if Init was never called, so a response can still be stored.
            if (AdResponses == null) AdResponses = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            if (!AdResponses.ContainsKey(sig["t"].str))
            {
                AdResponses[sig["t"].str] = new Dictionary<string, Dictionary<string, string>>();
            }

            // Replaces any earlier entry for this app and campaign, which also refreshes its
            // timestamp. Server fields map as "d" to signature, "s" to sourceAppId and "n" to
            // nonce.
            AdResponses[sig["t"].str][source] = new Dictionary<string, string>
            {
                { "version", sig["v"].str },
                { "targetAppId", sig["t"].str },
                { "adnetwork", sig["a"].str },
                { "campaign", sig["c"].str },
                { "timestamp", sig["ts"].str },
                { "signature", sig["d"].str },
                { "sourceAppId", sig["s"].str },
                { "nonce", sig["n"].str },
            };
        }
    }

    /// <summary>
    /// Never returns null. The result is either the cached map itself or a new empty one.
    /// </summary>
    public static Dictionary<string, string> GetValidSignature(string targetAppId, string source)
    {
        var ret = new Dictionary<string, string>();
        if (AdResponses != null && AdResponses.ContainsKey(targetAppId) && (AdResponses[targetAppId].ContainsKey(source)))
        {
            var signatureAd = AdResponses[targetAppId][source];
            // The runtime value is parsed with long.Parse, so it must be a plain integer number of
            // seconds.
            var timethreshold = String.IsNullOrEmpty(XPromoQuestRuntimes.GetRuntime(RUNTIME_SKADNETWORK_SIG_VALIDITY)) ?
                3600L :
                long.Parse(XPromoQuestRuntimes.GetRuntime(RUNTIME_SKADNETWORK_SIG_VALIDITY));
            // Converts seconds to milliseconds to match the stored timestamp. The default becomes
            // 3,600,000 ms.
            timethreshold *= 1000L;
            if (signatureAd.ContainsKey("timestamp"))
            {
                // Example: a timestamp of 1,000,000 ms with the default threshold stays valid
                // while the current time is below 4,600,000 ms.
                if (long.Parse(signatureAd["timestamp"]) + timethreshold > PSUtil.GetCurrentTimestampInMs())
                {
                    ret = signatureAd;
                }
                else
                {
                    // Expired entries are removed so that a later CheckAndFetchAdSignature will
                    // request them again.
                    AdResponses[targetAppId].Remove(source);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Sent as field "i" of each request, formatted as "2.1".
    /// </summary>
    public static Version GetSkAdNetworkVersionSupport => new Version("2.1");

    #endregion

}
