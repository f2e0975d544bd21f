// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init completes, nobody is logged in,
// a login or dialog answers cancelled and a Graph call answers an error. Callbacks run at once, except
// the login dialog's, which answers on the next frame as the user closes it.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, DELETE }
    public enum ShareDialogMode { AUTOMATIC }

    public class AccessToken
    {
        /// <summary>Nobody is logged in, so there is no current token.</summary>
        public static AccessToken CurrentAccessToken => null;
        public string TokenString { get; }
        public string UserId { get; }
        public DateTime ExpirationTime { get; }
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { string RequestID { get; } }
    public interface IShareResult : IResult { }

    internal class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; } = "";
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken => null;
        public string RequestID => null;

        internal static Result Cancel() => new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        internal static Result Fail(string error) => new Result { Error = error, RawResult = "{\"error\":" + Newtonsoft.Json.JsonConvert.ToString(error) + "}" };
    }

    public static class Utilities
    {
        /// <summary>Seconds since 1970-01-01 UTC; a local time is converted to UTC first.</summary>
        public static long TotalSeconds(this DateTime dateTime) =>
            (long)((dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime) - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Console.WriteLine("[Facebook] initialised; nobody is logged in");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Console.WriteLine("[Facebook] app activated");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Console.WriteLine("[Facebook] login: cancelled");
            Action answer = null;
            answer = () => { UnityEngine.FrameLoop.OnTweenStep -= answer; callback?.Invoke(Result.Cancel()); };
            UnityEngine.FrameLoop.OnTweenStep += answer;
        }

        public static void LogOut() => Console.WriteLine("[Facebook] log out");

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Console.WriteLine("[Facebook] Graph " + method + " " + query + ": not logged in");
            callback?.Invoke(Result.Fail("Not logged in"));
        }

        public static void AppRequest(string message, int? maxRecipients = null, string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Console.WriteLine("[Facebook] app request \"" + title + "\": cancelled");
            callback?.Invoke(Result.Cancel());
        }

        public static void AppRequest(string message, IEnumerable<string> to, string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Console.WriteLine("[Facebook] app request \"" + title + "\" to " + string.Join(",", to) + ": cancelled");
            callback?.Invoke(Result.Cancel());
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Console.WriteLine("[Facebook] share " + contentURL + ": cancelled");
            callback?.Invoke(Result.Cancel());
        }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }

            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null) =>
                callback?.Invoke(Result.Fail("No access token: not logged in"));
        }
    }
}
