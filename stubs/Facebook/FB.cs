// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init completes and a login signs in a local
// stand-in account (TestAccount: id, token, profile fields, friends and incoming app requests, read from the
// JSON file FACEBOOK_ACCOUNT names, by default Facebook/account.json beside this library) with the permissions
// asked. Graph calls are answered from that account, built from the call's path and fields; dialogs answer
// completed with what they were given. Callbacks run at once, except the login dialog's, which answers on
// the next frame as the user closes it. Only a test's own TestAccount.CancelNextLogin makes a login cancel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// POST is absent here; the SDK's HttpMethod has GET, POST and DELETE.
    /// </summary>
    public enum HttpMethod { GET, DELETE }
    public enum ShareDialogMode { AUTOMATIC }

    public class AccessToken
    {
        /// <summary>The token of the account signed in, or null when nobody is.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
        public DateTime ExpirationTime { get; }

        internal AccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
        }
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
        public AccessToken AccessToken { get; private set; }
        public string RequestID { get; private set; }

        internal static Result Cancel() => new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        internal static Result Fail(string error) => new Result { Error = error, RawResult = "{\"error\":" + Newtonsoft.Json.JsonConvert.ToString(error) + "}" };
        internal static Result Done(JObject raw, AccessToken token = null, string requestId = null) =>
            new Result { RawResult = raw.ToString(Newtonsoft.Json.Formatting.None), AccessToken = token, RequestID = requestId };
    }

    /// <summary>
    /// The local stand-in account a login signs in, read from its file at each login. CancelNextLogin is for
    /// tests alone: nothing in the game sets it.
    /// </summary>
    public static class TestAccount
    {
        /// <summary>Test switch: the next login dialog answers cancelled (the switch is then off again).</summary>
        public static bool CancelNextLogin;

        internal static JObject Account;
        internal static List<string> Granted = new List<string>();
        private static long lastId;

        static TestAccount() { UnityEngine.FrameLoop.OnReset += () => { FB.LogOut(); CancelNextLogin = false; }; }

        internal static string File =>
            Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT") is string f && f != ""
                ? f : Path.Combine(AppContext.BaseDirectory, "Facebook", "account.json");

        internal static string NewId() => (++lastId).ToString();

        internal static JArray List(string name) => (JArray)(Account[name] ?? (Account[name] = new JArray()));

        /// <summary>The fields asked ("a,b.width(2),c{d}", or the node's id and name when none are) that the source holds.</summary>
        internal static JObject Fields(JObject source, string fields)
        {
            var answer = new JObject();
            foreach (string field in (fields ?? "id,name").Split(','))
            {
                string name = new string(field.Trim().TakeWhile(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
                if (source[name] != null) answer[name] = source[name];
            }
            return answer;
        }
    }

    public static class Utilities
    {
        /// <summary>Seconds since 1970-01-01 UTC; a local time is converted to UTC first.</summary>
        public static long TotalSeconds(this DateTime dateTime) =>
            (long)((dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime) - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public static class FB
    {
        private const int PageSize = 25;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// onHideUnity is never called here; in the SDK it is called when Facebook's UI hides the
        /// game or shows it again.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Console.WriteLine("[Facebook] initialised; nobody is logged in");
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// This stub only writes a console line; the SDK's ActivateApp logs an app-activation event
        /// to Facebook's App Events.
        /// </summary>
        public static void ActivateApp() => Console.WriteLine("[Facebook] app activated");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            bool cancel = TestAccount.CancelNextLogin;
            TestAccount.CancelNextLogin = false;
            var asked = (permissions ?? Enumerable.Empty<string>()).Prepend("public_profile").Distinct().ToList();
            Action answer = null;
            answer = () =>
            {
                UnityEngine.FrameLoop.OnTweenStep -= answer;
                if (cancel)
                {
                    Console.WriteLine("[Facebook] login: cancelled");
                    callback?.Invoke(Result.Cancel());
                    return;
                }
                TestAccount.Account = JObject.Parse(System.IO.File.ReadAllText(TestAccount.File));
                TestAccount.Granted = asked;
                var token = new AccessToken((string)TestAccount.Account["token"], (string)TestAccount.Account["id"], DateTime.UtcNow.AddDays(60));
                AccessToken.CurrentAccessToken = token;
                Console.WriteLine("[Facebook] login: " + token.UserId + " with " + string.Join(",", asked));
                callback?.Invoke(Result.Done(new JObject
                {
                    ["access_token"] = token.TokenString,
                    ["user_id"] = token.UserId,
                    ["expiration_timestamp"] = token.ExpirationTime.TotalSeconds(),
                    ["granted_permissions"] = new JArray(asked),
                    ["declined_permissions"] = new JArray()
                }, token));
            };
            UnityEngine.FrameLoop.OnTweenStep += answer;
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            TestAccount.Account = null;
            TestAccount.Granted = new List<string>();
        }

        /// <summary>
        /// Answers from the signed-in account: me (its fields), me/permissions, me/friends (paged by limit and
        /// the after cursor), me/apprequests, and DELETE of an app request by its id.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // formData is never read here; the SDK sends it along with the Graph request.
            Console.WriteLine("[Facebook] Graph " + method + " " + query);
            if (!IsLoggedIn)
            {
                callback?.Invoke(Result.Fail("An active access token must be used to query information about the current user."));
                return;
            }
            string[] parts = query.TrimStart('/').Split(new[] { '?' }, 2);
            string path = parts[0];
            var args = System.Web.HttpUtility.ParseQueryString(parts.Length > 1 ? parts[1] : "");
            var me = TestAccount.Account;
            string myId = (string)me["id"];
            Result answer;
            if (method == HttpMethod.GET && path == "me")
                answer = Result.Done(TestAccount.Fields(me, args["fields"]));
            else if (method == HttpMethod.GET && path == "me/permissions")
                answer = Result.Done(new JObject { ["data"] = new JArray(TestAccount.Granted.Select(p => new JObject { ["permission"] = p, ["status"] = "granted" })) });
            else if (method == HttpMethod.GET && path == "me/friends")
                answer = Friends(args);
            else if (method == HttpMethod.GET && path == "me/apprequests")
                answer = Result.Done(new JObject
                {
                    ["data"] = new JArray(TestAccount.List("apprequests").Select(r => { var copy = (JObject)r.DeepClone(); copy["id"] = r["id"] + "_" + myId; return copy; }))
                });
            else if (method == HttpMethod.DELETE && TestAccount.List("apprequests").FirstOrDefault(r => (string)r["id"] == path.Split('_')[0]) is JToken request)
            {
                request.Remove();
                answer = Result.Done(new JObject { ["success"] = true });
            }
            else
                answer = Result.Fail("(#803) Unknown path or method: " + method + " " + path);
            callback?.Invoke(answer);
        }

        /// <summary>One page of the account's friends: limit of them (25 when not given) after the after cursor.</summary>
        private static Result Friends(System.Collections.Specialized.NameValueCollection args)
        {
            var friends = TestAccount.List("friends").Cast<JObject>().ToList();
            string Cursor(JObject f) => Convert.ToHexString(System.Text.Encoding.UTF8.GetBytes((string)f["id"]));
            int start = 0;
            if (args["after"] != null)
            {
                start = friends.FindIndex(f => Cursor(f) == args["after"]) + 1;
                if (start == 0) return Result.Fail("(#100) The after cursor is not valid: " + args["after"]);
            }
            int limit = args["limit"] != null ? int.Parse(args["limit"]) : PageSize;
            var page = friends.Skip(start).Take(limit).ToList();
            var result = new JObject
            {
                ["data"] = new JArray(page.Select(f => TestAccount.Fields(f, args["fields"]))),
                ["summary"] = new JObject { ["total_count"] = friends.Count }
            };
            if (page.Count > 0)
            {
                var paging = new JObject { ["cursors"] = new JObject { ["before"] = Cursor(page[0]), ["after"] = Cursor(page[page.Count - 1]) } };
                if (start + page.Count < friends.Count)
                    paging["next"] = "me/friends?limit=" + limit + "&after=" + Cursor(page[page.Count - 1]);
                result["paging"] = paging;
            }
            return Result.Done(result);
        }

        /// <summary>
        /// maxRecipients is dropped here and no recipients are passed on; in the SDK it caps how
        /// many people the request dialog lets the user choose.
        /// </summary>
        public static void AppRequest(string message, int? maxRecipients = null, string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
            AppRequest(message, Enumerable.Empty<string>(), title, callback);

        public static void AppRequest(string message, IEnumerable<string> to, string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            string id = TestAccount.NewId();
            Console.WriteLine("[Facebook] app request \"" + title + "\" to " + string.Join(",", to) + ": sent as " + id);
            callback?.Invoke(Result.Done(new JObject { ["request"] = id, ["to"] = new JArray(to) }, requestId: id));
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            string id = TestAccount.NewId();
            Console.WriteLine("[Facebook] share " + contentURL + ": posted as " + id);
            callback?.Invoke(Result.Done(new JObject
            {
                ["postId"] = id,
                ["contentURL"] = contentURL?.ToString(),
                ["contentTitle"] = contentTitle,
                ["contentDescription"] = contentDescription,
                ["photoURL"] = photoURL?.ToString()
            }));
        }

        public static class Mobile
        {
            /// <summary>
            /// This is only stored here; in the SDK, setting it chooses how the native share dialog
            /// opens.
            /// </summary>
            public static ShareDialogMode ShareDialogMode { get; set; }

            /// <summary>The signed-in account's token, its expiry moved 60 days on.</summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                var current = AccessToken.CurrentAccessToken;
                if (current == null)
                {
                    callback?.Invoke(Result.Fail("No access token: not logged in"));
                    return;
                }
                var token = AccessToken.CurrentAccessToken = new AccessToken(current.TokenString, current.UserId, DateTime.UtcNow.AddDays(60));
                callback?.Invoke(Result.Done(new JObject { ["access_token"] = token.TokenString, ["expiration_timestamp"] = token.ExpirationTime.TotalSeconds() }, token));
            }
        }
    }
}
