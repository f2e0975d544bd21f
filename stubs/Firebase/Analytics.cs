// Stand-in for Firebase Analytics and Crashlytics (Firebase.Analytics, Firebase.Crashlytics):
// nothing is sent; each call is recorded in memory and written to the console.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        private static readonly string InstanceId = Guid.NewGuid().ToString("N");
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void LogEvent(string name)
        {
            lock (LoggedEvents) LoggedEvents.Add(name);
            Console.WriteLine("[Firebase.Analytics] event " + name);
        }

        /// <summary>
        /// This stub gives a new id each run; Firebase keeps the app instance id across launches
        /// until the analytics data is reset.
        /// </summary>
        public static Task<string> GetAnalyticsInstanceIdAsync() => Task.FromResult(InstanceId);
    }
}

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        public static readonly List<string> Records = new List<string>();
        public static readonly Dictionary<string, string> CustomKeys = new Dictionary<string, string>();
        public static string UserId { get; private set; }

        private static void Record(string line)
        {
            lock (Records) Records.Add(line);
            Console.WriteLine("[Crashlytics] " + line);
        }

        public static void SetUserId(string identifier) { UserId = identifier; Record("user " + identifier); }
        public static void SetCustomKey(string key, string value) { lock (CustomKeys) CustomKeys[key] = value; Record("key " + key + " = " + value); }
        public static void Log(string message) => Record(message);
        public static void LogException(Exception exception) => Record("exception " + exception);
    }
}
