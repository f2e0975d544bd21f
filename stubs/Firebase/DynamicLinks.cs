// Stand-in for Firebase Dynamic Links (Firebase.DynamicLinks): builds the long link from its
// components; there is no link service, so the "short" link is that long link, and no link arrives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.DynamicLinks
{
    public enum DynamicLinkPathLength { Short, Unguessable }

    public class DynamicLinkOptions
    {
        public DynamicLinkPathLength PathLength { get; set; }
    }

    public class AndroidParameters
    {
        internal readonly string PackageName;
        public AndroidParameters(string packageName) { PackageName = packageName; }
        public Uri FallbackUrl { get; set; }
        public int MinimumVersion { get; set; }
    }

    public class IOSParameters
    {
        internal readonly string BundleId;
        public IOSParameters(string bundleId) { BundleId = bundleId; }
        public Uri FallbackUrl { get; set; }
    }

    public class DynamicLinkComponents
    {
        private readonly Uri _link;
        private readonly string _domainUriPrefix;

        public DynamicLinkComponents(Uri link, string domainUriPrefix) { _link = link; _domainUriPrefix = domainUriPrefix; }

        public AndroidParameters AndroidParameters { get; set; }
        public IOSParameters IOSParameters { get; set; }

        /// <summary>The prefix with the link and the platform parameters as its query.</summary>
        public Uri LongDynamicLink
        {
            get
            {
                var query = new List<string> { "link=" + Uri.EscapeDataString(_link.ToString()) };
                if (AndroidParameters != null)
                {
                    query.Add("apn=" + Uri.EscapeDataString(AndroidParameters.PackageName ?? ""));
                    if (AndroidParameters.FallbackUrl != null) query.Add("afl=" + Uri.EscapeDataString(AndroidParameters.FallbackUrl.ToString()));
                    if (AndroidParameters.MinimumVersion != 0) query.Add("amv=" + AndroidParameters.MinimumVersion);
                }
                if (IOSParameters != null)
                {
                    query.Add("ibi=" + Uri.EscapeDataString(IOSParameters.BundleId ?? ""));
                    if (IOSParameters.FallbackUrl != null) query.Add("ifl=" + Uri.EscapeDataString(IOSParameters.FallbackUrl.ToString()));
                }
                string prefix = _domainUriPrefix.Contains("://") ? _domainUriPrefix : "https://" + _domainUriPrefix;
                return new Uri(prefix.TrimEnd('/') + "/?" + string.Join("&", query));
            }
        }
    }

    public class ShortDynamicLink
    {
        public Uri Url { get; internal set; }
        public IEnumerable<string> Warnings { get; } = new List<string>();
    }

    public class ReceivedDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public ReceivedDynamicLink ReceivedDynamicLink { get; internal set; }
    }

    public static class DynamicLinks
    {
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        /// <summary>
        /// The options argument is ignored here. In the SDK, its PathLength chooses between a short
        /// suffix and an unguessable one.
        /// </summary>
        public static Task<ShortDynamicLink> GetShortLinkAsync(DynamicLinkComponents components, DynamicLinkOptions options) =>
            Task.FromResult(new ShortDynamicLink { Url = components.LongDynamicLink });
    }
}
