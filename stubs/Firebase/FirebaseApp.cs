// Stand-in for the Firebase core SDK (Firebase.FirebaseApp, dependency check, log level) and its task
// extension (Firebase.Extensions).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public enum LogLevel { Debug }

    public class FirebaseApp
    {
        private static LogLevel _logLevel;

        /// <summary>The app created under that name: none is created here, so null.</summary>
        public static FirebaseApp GetInstance(string name) => null;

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
