// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): no server, so a fetch brings nothing
// new and every key answers the default that the game set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
    }

    public struct ConfigValue
    {
        private readonly object _value;
        internal ConfigValue(object value) { _value = value; }
        public string StringValue => Convert.ToString(_value, CultureInfo.InvariantCulture) ?? "";
    }

    public class FirebaseRemoteConfig
    {
        private static FirebaseRemoteConfig _default;
        public static FirebaseRemoteConfig DefaultInstance => _default ?? (_default = new FirebaseRemoteConfig());

        private readonly Dictionary<string, object> _defaults = new Dictionary<string, object>();

        public ConfigInfo Info { get; } = new ConfigInfo();
        public IEnumerable<string> Keys { get { lock (_defaults) return new List<string>(_defaults.Keys); } }

        public Task SetDefaultsAsync(IDictionary<string, object> defaults)
        {
            lock (_defaults) foreach (var kv in defaults) _defaults[kv.Key] = kv.Value;
            return Task.CompletedTask;
        }

        /// <summary>Completes at once; there is no server, so nothing new arrives.</summary>
        public Task FetchAsync(TimeSpan cacheExpiration)
        {
            Console.WriteLine("[RemoteConfig] fetch: no server, defaults stay");
            // cacheExpiration is ignored and the status always becomes Success. The SDK records
            // Failure when a fetch cannot reach the server.
            Info.LastFetchStatus = LastFetchStatus.Success;
            return Task.CompletedTask;
        }

        public Task<bool> ActivateAsync() => Task.FromResult(false);

        public ConfigValue GetValue(string key)
        {
            lock (_defaults) return new ConfigValue(_defaults.TryGetValue(key, out var v) ? v : null);
        }
    }
}
