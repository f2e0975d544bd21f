// Stand-in for the Firebase core SDK (Firebase.FirebaseApp, dependency check, log level), its task
// extension (Firebase.Extensions) and the editor database-URL helper (Firebase.Unity.Editor).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public enum LogLevel { Debug }

    public class FirebaseApp
    {
        private static readonly Dictionary<string, FirebaseApp> Apps = new Dictionary<string, FirebaseApp>();
        private static LogLevel _logLevel;

        private FirebaseApp() { }

        public static FirebaseApp DefaultInstance
        {
            get
            {
                lock (Apps)
                {
                    if (!Apps.TryGetValue("__FIRAPP_DEFAULT", out var app)) Apps["__FIRAPP_DEFAULT"] = app = new FirebaseApp();
                    return app;
                }
            }
        }

        /// <summary>The app created under that name, or null when there is none.</summary>
        public static FirebaseApp GetInstance(string name)
        {
            lock (Apps) return Apps.TryGetValue(name, out var app) ? app : null;
        }

        public static LogLevel LogLevel
        {
            get => _logLevel;
            set { _logLevel = value; Console.WriteLine("[Firebase] log level " + value); }
        }

        /// <summary>Nothing is missing here: the dependencies are always available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        // The caller's thread is the main thread here: the task is waited for, then the continuation
        // runs on this thread before the call returns.
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
            return task.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
            return task.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
        {
            Console.WriteLine("[Firebase] database URL " + databaseUrl + " (kept in memory here)");
        }
    }
}
