/*
 * Sends the game's JSON requests to its servers and routes each reply to the data manager named by
 * the reply's controller field. A request is an envelope with d (payload), c (controller) and a
 * (action). SendRequest can add user info, an HMAC hash and a timestamp to d, and can encrypt the
 * whole envelope, before handing it to native Android code or posting it from a Unity coroutine.
 * Replies from PostRequest and from the native callbacks HandleEncryptedResultFromAndroid and
 * HandleResultFromAndroid end in HandleResult, using the lt value and objectList index carried
 * with the request. Failures feed Firebase events and counters, and the static flag
 * newUrlRequestFailedVar2, once set, turns on success tracking for later requests. File, badge
 * image and screenshot transfers also run here, with a queue that runs downloadNormalFile jobs one
 * after another.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;
using Library;

/// <summary>
/// Meant to live as one persistent scene object: Awake stores the instance in the static Conn so
/// other code can reach it without holding a reference.
/// </summary>
public class ConnectionWrapper : MonoBehaviour
{
    public delegate void CallBackFunction(string text, int version); //delegate functions

    /// <summary>
    /// Shared handler for mpGame list and fetch replies, and the fallback when no per-request game
    /// object can be found in objectList.
    /// </summary>
    MultiPlayerGame mlpGameObj = new MultiPlayerGame();

    private const string LEADERBOARD_CONTROLLER = "leaderboard";

    /// <summary>
    /// Compared with the request's c in PostRequest to decide whether the reply is checked for a
    /// track_fail event.
    /// </summary>
    private const string TRACK_CONTROLLER = "track";

    /// <summary>
    /// Public inspector field; every send method here takes its own url argument, which hides this
    /// field inside the method.
    /// </summary>
    public string url = "http://www.google.com";

    /// <summary>
    /// Picks native Android requests over UnityWebRequest; set in Awake and also read through Conn
    /// by DownloadFile.
    /// </summary>
    public bool nativeSwitch = false;

    #region Versioned_requests

    /// <summary>
    /// Holds the instance whose Awake ran last; a second instance would replace the first.
    /// </summary>
    private static ConnectionWrapper conn = null;

    /// <summary>
    /// Last body read by GET, overwritten by each successful GET and exposed through Results.
    /// </summary>
    string results;
    bool requestFinished;

    /// <summary>
    /// Static, so every instance shares it. PerformNetworkErrorTasks sets it when
    /// Experiments.UseOldServerUrl is 2. While it is true, each 200 or 201 reply in PostRequest and
    /// each result reaching the two Android result callbacks sends a network_error_success counter.
    /// No method here clears it.
    /// </summary>
    public static bool newUrlRequestFailedVar2 = false;

    /// <summary>
    /// Holds the data argument of each five-argument SendRequest call. The index of the new entry
    /// travels with the request as objectListIndex, so HandleResult can give an mpGame reply back
    /// to the MultiPlayerGame that sent it. Entries are only ever added here, so an index stays
    /// valid for the life of the object.
    /// </summary>
    List<System.Object> objectList = new List<System.Object>();

    #endregion

    /// <summary>
    /// Runs when Unity loads the object. DontDestroyOnLoad keeps the singleton alive across scene
    /// loads, so running coroutines and later native callbacks still reach it. nativeSwitch ends up
    /// true on any internet source other than the exact string wifi. Native requests are used only
    /// when this is true and Experiments.UnityRequest is 0.
    /// </summary>
    public void Awake()
    {
        conn = this;
        DontDestroyOnLoad(conn);
        nativeSwitch = true;
        if (PSUtil.GetInternetSource().Equals("wifi"))
        {
            nativeSwitch = false;
        }
    }

    public string Results { get { return results; } }

    /// <summary>
    /// Null until an instance has run Awake.
    /// </summary>
    public static ConnectionWrapper Conn
    {
        get { return conn; }
    }

    /// <summary>
    /// Wraps a payload into the envelope, for example controller mpGame, action start and data
    /// {x:1} become {"d":{x:1 plus user info},"c":"mpGame","a":"start"}. The object argument is
    /// passed on as null, so objectList gets a null slot and an mpGame reply to such a request
    /// falls back to the shared mlpGameObj.
    /// </summary>
    public void SendRequest (string url, string action, string controller, JSONObject data, bool canShowError = true, bool encryptRequest = true)
    {
        JSONObject request = new JSONObject();
        // User info is merged here for every URL; the five-argument overload adds it again only
        // for hashed URLs that lack it.
        data = UserWrapper.GetUserInfo(data);
        request.AddField("d", data);
        request.AddField("c", controller);
        request.AddField("a", action);
        SendRequest(url, request, canShowError, null, encryptRequest);
    }

    [Obsolete("Use @SendRequest with 5 parameters instead")]
    public void SendRequest (string url, JSONObject request, object data = null, bool encryptRequest = true)
    {
        // Forwards with canShowError true, so a network error on this path is always logged and
        // can move the user to the login screen.
        SendRequest(url, request, true, data, encryptRequest);
    }

    /// <summary>
    /// Exact, case-sensitive comparison against four endpoints: only these get user info, cbv and
    /// an HMAC hash. The same endpoint with an added query string or trailing slash does not match
    /// and is sent unhashed.
    /// </summary>
    private bool IsHashingAllowed(string url)
    {
        if (url.Equals(Constants.GAME_SERVER) ||
            url.Equals(PSConstants.LOGIN_SERVER_LOGIN) ||
            url.Equals("https://login-pipeline.example:13000/pipeline") ||
            url.Equals(PSConstants.LOGIN_SERVER_REST)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Main send path. Order matters: the hash is computed over d after user info and cbv are
    /// added, and encryption runs only after d has been replaced, so hInfo and hTs travel inside
    /// the encrypted body. In both the native and the coroutine path, objectList.Count - 1 is the
    /// slot just filled with data.
    /// </summary>
    public void SendRequest(string url, JSONObject request, bool canShowError, object data = null, bool encryptRequest = true) {
        JSONObject requestData = request.GetField("d");
        if (IsHashingAllowed(url)) {
            bool userInfoExists = User.DoesContainUserInfo(url, requestData);
            if (!userInfoExists) {
                requestData = UserWrapper.GetUserInfo(requestData);
            }
            // cbv carries Application.version; a value the caller already put in d is kept.
            if (!requestData.HasField("cbv")) {
            	requestData.AddField("cbv", Application.version);
            }
            // Keys the HMAC and is sent as hTs. It is read separately from the encryption
            // timestamp taken below, so the two values can differ.
            long currentTimestampForRequest = PSUtil.GetCurrentTimestamp();
            // The hash covers the PrintHash form of d including cbv and user info, but not hInfo,
            // hTs or hEngine, which are added afterwards.
            string hashForRequestData = HashDataForRequest(requestData, currentTimestampForRequest);
            requestData = AddHashInfoToRequest(requestData, hashForRequestData, currentTimestampForRequest);
            // Remove and re-add so the envelope holds the object that now carries the hash fields,
            // whichever object GetUserInfo returned.
            request.RemoveField("d");
            request.AddField("d", requestData);
        }
        // Added even when data is null, so every request owns one slot and Count - 1 below points
        // at it.
        objectList.Add(data);
        string lt = "";
        // lt is carried only for user/login2 requests and is handed to UserWrapper.responseHandler
        // with the reply; every other request carries an empty lt.
        if(request.GetField("c").str=="user" && request.GetField("a").str == "login2" && request.HasField("lt")) {
            lt = request.GetField("lt").str;
        }
        // Side data for the native path; HandleResultFromAndroid reads fields named lt and
        // objectListIndex from the native result, so these names must match.
        JSONObject otherInfoForRequest = new JSONObject();
        otherInfoForRequest.AddField("lt", lt);
        otherInfoForRequest.AddField("objectListIndex", objectList.Count - 1);
        // Encryption timestamp. The same value is passed to PostRequest and used there to decrypt
        // the reply, so the send and the decrypt must share it.
        long currentTS = PSUtil.GetCurrentTimestamp();
        string encryptedBodyStringForRequest = string.Empty;
        // With encryption off, or when encryption fails, the string stays empty and both send
        // paths fall back to the plain JSON body.
        if (encryptRequest) {
            encryptedBodyStringForRequest = GetEncryptedBodyForRequest(url, request, currentTS);
        }
        if (this.nativeSwitch && Experiments.UnityRequest == 0) {
            if (string.IsNullOrEmpty(encryptedBodyStringForRequest)) {
                Util.AndroidRequest(request.Print(false), request.GetField("c").str, request.GetField("a").str, otherInfoForRequest.Print(false));
            } else {
                // Encrypted native requests carry the whole body in the query: url?msg=<escaped
                // base64>&ts=<timestamp>&e=2. The error and result callbacks split this same URL
                // to recover the request.
                StringBuilder encryptedURLToHit = new StringBuilder();
                encryptedURLToHit.Append(url);
                encryptedURLToHit.Append("?");
                encryptedURLToHit.Append(encryptedBodyStringForRequest);
                Debug.LogError("URL to hit on android is :" + encryptedURLToHit.ToString());
                int objIndex = objectList.Count - 1;
                Util.EncryptedAndroidRequest(encryptedURLToHit.ToString(), currentTS.ToString(), lt, objIndex.ToString());
            }
        } else {
            // The coroutine runs over later frames; this method returns before the reply arrives.
            StartCoroutine(PostRequest(url, request, canShowError, (objectList.Count - 1), currentTS, encryptedBodyStringForRequest));
        }
    }

    /// <summary>
    /// Serialises the whole envelope, encrypts it keyed by currentTs and returns
    /// msg=&lt;URL-escaped base64&gt;&amp;ts=&lt;currentTs&gt;&amp;e=2; for currentTs 12345 the
    /// tail reads &amp;ts=12345&amp;e=2. When EncryptionUtil.Encrypt returns null it returns an
    /// empty string, which callers treat as no encryption.
    /// </summary>
    private string GetEncryptedBodyForRequest(string url, JSONObject jObj, long currentTs) {
        StringBuilder encryptedBodyOfRequest = new StringBuilder();
        string unencryptedBodyString = jObj.Print(false);
        byte[] encryptedRequestBody = EncryptionUtil.Encrypt(unencryptedBodyString, currentTs);
        if (encryptedRequestBody == null) {
            Debug.LogError("Encryption Failed for request " + url + jObj.Print(false));
            return "";
        }
        // Base64 can contain +, / and =, which EscapeURL escapes so a form parser does not read +
        // as a space.
        string requestBody = Convert.ToBase64String(encryptedRequestBody);
        encryptedBodyOfRequest.Append("msg=");
        encryptedBodyOfRequest.Append(WWW.EscapeURL(requestBody));
        encryptedBodyOfRequest.Append("&ts=");
        encryptedBodyOfRequest.Append(currentTs.ToString());
        encryptedBodyOfRequest.Append("&e=");
        encryptedBodyOfRequest.Append("2");
        return encryptedBodyOfRequest.ToString();
    }

    /// <summary>
    /// Mutates and returns the same object; hTs goes as a string and hEngine is always the string
    /// 2.
    /// </summary>
    private JSONObject AddHashInfoToRequest(JSONObject request, string hash, long curTime) {
        request.AddField("hInfo", hash);
        request.AddField("hTs", curTime.ToString());
        request.AddField("hEngine", "2");
        return request;
    }

    private string HashDataForRequest(JSONObject request, long time) {
        string data = request.PrintHash();
        return Util.HashHMACHex(data, time);
    }

    /// <summary>
    /// Plain GET without envelope, hashing or encryption.
    /// </summary>
    public void SendGetRequest(string url, Action<string> onComplete)
    {
        Debug.Log("Sending GET request : " + url);
        StartCoroutine(GET(url, onComplete));
    }

    /// <summary>
    /// Uses the older Send call. On success the UTF-8 body is stored in results and passed to
    /// onComplete; on error only the error is logged and onComplete is never called.
    /// </summary>
    public IEnumerator GET(string url, Action<string> onComplete)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.Send();

        if (www.error == null)
        {
            byte[] arr = www.downloadHandler.data;
            this.results = Encoding.UTF8.GetString(arr);
            Debug.Log(results);
            if (onComplete != null)
                onComplete(results);
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    /// <summary>
    /// Builds url?data=&lt;escaped JSON&gt;; because ? is always appended, the url passed in must
    /// not already carry a query string.
    /// </summary>
    public string GetRequestURL(string url, JSONObject jObj)
    {
        string data = "data=" + WWW.EscapeURL(jObj.Print(false));
        url = url + "?" + data;
        return url;
    }

    /// <summary>
    /// requestFinished is a shared field: overlapping requests overwrite its value.
    /// requestErrorOccurred is this request's own.
    /// </summary>
    public IEnumerator PostRequest(string reqUrl, JSONObject jObj, bool canShowError, int objectListIndex, long currentTs, string encryptedBodyString)
    {
        // Posts one envelope and, on a 200 or 201 reply, hands the decoded body to HandleResult
        // with this request's lt and objectListIndex. encryptionDone records whether the body was
        // encrypted, because the reply then arrives as base64 ciphertext that must be decrypted
        // with the same currentTs.
        bool encryptionDone = false;
        requestFinished = false;
        bool requestErrorOccurred = false;
        string lt = "";
        // Same lt rule as SendRequest, recomputed because only the envelope is passed in.
        if(jObj.GetField("c").str=="user" && jObj.GetField("a").str == "login2" && jObj.HasField("lt")) {
            lt = jObj.GetField("lt").str;
        }
        UnityWebRequest request = new UnityWebRequest(reqUrl, "POST");
        // An empty string means the body is unencrypted: the JSON goes as the single form field
        // data=<escaped JSON>.
        if (string.IsNullOrEmpty(encryptedBodyString)) {
            encryptedBodyString = "data=" + WWW.EscapeURL(jObj.Print(false));
        } else {
            encryptionDone = true;
        }
        long ts = currentTs;
        Debug.LogWarning("Request: " + reqUrl + "?" + encryptedBodyString);
        byte[] bodyRaw = new UTF8Encoding().GetBytes(encryptedBodyString);
        request.uploadHandler = (UploadHandler)new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        // With this experiment on, certificates are checked by
        // AcceptAllCertificatesSignedWithASpecificPublicKey in place of Unity's default
        // validation.
        if (Experiments.AllowSelfCertValidation != 0) {
            request.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
        }
        // Yields until the request completes; shared fields such as requestFinished can change
        // while this coroutine waits.
        yield return request.SendWebRequest();
        requestFinished = true;
        // Any finished user request clears both sync flags, whatever the outcome.
        if (jObj.GetField("c").str == "user") {
            User.syncInProgress = false;
            UserWrapper.syncInProgress = false;
        }
        // Read before the error checks so the tracking calls below can inspect the body.
        string responseData = Encoding.UTF8.GetString(request.downloadHandler.data);
        // IsHTTPResponseSuccessful accepts any code up to 200 plus 201, so a 204 or 304 reply also
        // runs the error tasks here.
        if ((request.isNetworkError || request.isHttpError) || !IsHTTPResponseSuccessful(request.responseCode)) {
            PerformNetworkErrorTasks(jObj, request.responseCode, request.error, reqUrl);
        }
        // See CheckAndSendMpGameSyncTracking for the narrow case in which an event is actually
        // fired.
        if ((jObj.GetField("c").str == "mpgame")) {
            CheckAndSendMpGameSyncTracking(jObj, responseData, request.responseCode, request.isNetworkError, request.isHttpError, request.error);
        }
        if (jObj.GetField("c").str == TRACK_CONTROLLER) {
            CheckAndSendTrackFirebaseEvent(responseData, request.responseCode, request.isNetworkError, request.isHttpError, request.error);
        }
        // Login error tracking runs while a login is in progress, or for the two requests
        // CheckIfEligibleToSendTrackingForRidRequests accepts.
        if (request.isHttpError && (User.LoginInProgress || CheckIfEligibleToSendTrackingForRidRequests(jObj))) {
            SendLoginErrorTracking(jObj, request.responseCode, request.error);
        }
        if (request.isNetworkError) {
            if (User.LoginInProgress || CheckIfEligibleToSendTrackingForRidRequests(jObj)) {
                SendLoginErrorTracking(jObj, request.responseCode, request.error);
            }
            // With canShowError false there is no log, no screen change and requestErrorOccurred
            // stays false; HandleResult is skipped either way because it sits in the else branch.
            if(canShowError) {
                Debug.LogError("Something went wrong, and returned error: " + request.error + "url is :" + reqUrl + " data is  :" + jObj.Print(false));

                requestErrorOccurred = true;
                if(UIController.instance!=null) {
                    // The login screen is reshown only when FbLogin is the top screen; on other
                    // screens nothing visible changes.
                    if(PSScreenManager.IsTopTweenedScreenOfType(typeof(FbLogin))) {
                        UIController.instance.HideLoadingAnimation();
                        UIController.instance.ShowFbLoginScreen();
                    }
                }
            }
        } else {
            // Only 200 and 201 reach HandleResult; 401 and every other code are logged and dropped
            // without a callback.
            if (request.responseCode == 201 || request.responseCode == 200) {
                // Counts a success after an earlier network error while the static flag is set.
                if(newUrlRequestFailedVar2) {
                    SendSuccessTracking(jObj.GetField("c").str, jObj.GetField("a").str, reqUrl);
                }
            } else if (request.responseCode == 401) {
                Debug.LogError("Error 401: Unauthorized. Resubmitted request!");
                requestErrorOccurred = true;
            }
            else {
                Debug.LogError("Request failed (status:" + request.responseCode + ").");
                requestErrorOccurred = true;
            }
            if (!requestErrorOccurred) {
                // Continues in the next frame before reading the body.
                yield return null;
                string dataFromServer = string.Empty;
                // Plain requests return plain text; encrypted ones return base64 ciphertext
                // decrypted with ts, the timestamp the request was encrypted with.
                if (!encryptionDone) {
                    dataFromServer = request.downloadHandler.text;
                } else {
                    try {
                        string encryptedStringFromServer = request.downloadHandler.text;
                        byte[] dataToDecrypt = Convert.FromBase64String(encryptedStringFromServer);
                        dataFromServer = EncryptionUtil.DecryptData(dataToDecrypt, ts);
                    } catch (System.Exception ex) {
                        FirebaseCrashlyticsManager.LogException(new System.Exception("PostRequestException : " + ex.Message + " : " + jObj.GetField("c").str + ":" +jObj.GetField("a").str));
                    }
                }

                // An empty body ends the coroutine here without calling HandleResult.
                if (string.IsNullOrEmpty(dataFromServer)) {
                    Debug.LogError("Data is null or empty. Please check the request ");
                    yield break;
                }

                CheckAndSendUserLoginResponseTracking(jObj, dataFromServer);

                Debug.LogWarning("Request: " + reqUrl + "?" + jObj.Print(false));
                Debug.LogWarning("Response: " + dataFromServer);
                HandleResult(dataFromServer, lt, objectListIndex);
            }
        }
        request.Dispose();
    }

    /// <summary>
    /// Sends login response tracking for requests accepted by
    /// CheckIfEligibleToSendTrackingForRidRequests, or, while a login is in progress, for the
    /// mpgame, game and exp controllers; every other request returns at once. Any exception becomes
    /// PSUtil.ThrowException with a fixed message.
    /// </summary>
    private void CheckAndSendUserLoginResponseTracking(JSONObject requestObj, string responseData) {
        try {
            if(((!User.LoginInProgress) || (requestObj.GetField("c").str != "mpgame" && requestObj.GetField("c").str != "game" && requestObj.GetField("c").str != "exp")) && !CheckIfEligibleToSendTrackingForRidRequests(requestObj)) {
                return;
            }
            SendUserLoginResponseTracking(requestObj,responseData);
        } catch (System.Exception) {
            PSUtil.ThrowException("Execption occured while sending user login tracking..");
        }
    }

    /// <summary>
    /// Builds a report such as V:&lt;app version&gt;_RC:500_E:&lt;error&gt; and fires track_fail,
    /// adding SR:&lt;body&gt;_ after the version when the parsed body has b false. The string is
    /// built first, but nothing is sent for a clean 200 or 201 with no error, even when the body
    /// has b false.
    /// </summary>
    private void CheckAndSendTrackFirebaseEvent(string responseData = "", long responseCode = -1, bool isNetworkError = false, bool isHttpError = false, string error = "") {
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.Append("V:");
        strBuilder.Append(Application.version);
        strBuilder.Append("_");
        if (!string.IsNullOrEmpty(responseData)) {
            JSONObject responseObj = new JSONObject(responseData, -2, false, false);
            if (!PSUtil.IsJsonObjectNull(responseObj) && responseObj.HasField("b") && !responseObj.GetField("b").b) {
                strBuilder.Append("SR:");
                strBuilder.Append(responseData);
                strBuilder.Append("_");
            }
        }
        strBuilder.Append("RC:");
        strBuilder.Append(responseCode);
        strBuilder.Append("_");
        if (!string.IsNullOrEmpty(error)) {
            strBuilder.Append("E:");
            strBuilder.Append(error);
        }
        if ((!isNetworkError && !isHttpError) && ((responseCode == 200) || responseCode == 201) && string.IsNullOrEmpty(error)) {
            return;
        }
        FirebaseEvents.FireFirebaseEvent("track_fail", false, "track_fail_response", strBuilder.ToString());
    }

    /// <summary>
    /// Native callback for encrypted requests. The payload carries lt, objectListIndex, the
    /// encrypted reply and currentTs as strings. A failed TryParse leaves 0, so a missing index
    /// sends an mpGame reply to objectList slot 0 and a missing timestamp decrypts with 0.
    /// </summary>
    public void HandleEncryptedResultFromAndroid(string data) {
        JSONObject responseObj = new JSONObject(data, -2, false, false);
        string ltValues = responseObj.GetField("lt").str;
        int objectListIndex;
        int.TryParse(responseObj.GetField("objectListIndex").str, out objectListIndex);
        string encryptedBodyFromServer = responseObj.GetField("encryptedString").str;
        // Backslashes are not valid base64 characters and FromBase64String would throw on them, so
        // they are removed first.
        encryptedBodyFromServer = encryptedBodyFromServer.Replace("\\","");
        string timestampFromJava = responseObj.GetField("currentTs").str;
        long timestamp;
        long.TryParse(timestampFromJava, out timestamp);
        // Not inside a try, so bad base64 throws out of this callback before HandleResult runs.
        byte[] dataToDecrypt = Convert.FromBase64String(encryptedBodyFromServer);
        string dataFromServer = EncryptionUtil.DecryptData(dataToDecrypt, timestamp);

        if (string.IsNullOrEmpty(dataFromServer)) {
            Debug.LogError("Data is null or empty. Please check the request ");
            return;
        }
        Debug.LogWarning("Response: " + dataFromServer);
        HandleResult(dataFromServer, ltValues, objectListIndex);
        // Recovers controller and action from the request URL for success tracking. For
        // x?msg=AB%2B&ts=5&e=2 the split on ? gives msg=AB%2B&ts=5&e=2, cutting at &ts= leaves
        // msg=AB%2B, Substring(4) drops msg=, and unescaping gives AB+, which is base64-decoded
        // and decrypted with the same timestamp.
        if (newUrlRequestFailedVar2) {
            try {
                string reqUrl = responseObj.GetField("url").str;
                string[] partsUrl = reqUrl.Split(new char[] { '?' }, 2);
                string actualUrl = partsUrl[0];
                string urlParameters = partsUrl[1];
                urlParameters = urlParameters.Split(new string[] { "&ts=" }, 2, StringSplitOptions.None)[0];
                urlParameters = urlParameters.Substring(4);
                urlParameters = WWW.UnEscapeURL(urlParameters);
                dataToDecrypt = Convert.FromBase64String(urlParameters);
                dataFromServer = EncryptionUtil.DecryptData(dataToDecrypt, timestamp);

                if (string.IsNullOrEmpty(dataFromServer)) {
                    Debug.LogError("Request Data is null or empty.");
                    return;
                }
                JSONObject dataInRequest = new JSONObject(dataFromServer, -2, false, false);
                string controllerName = dataInRequest.HasField("c")? dataInRequest.GetField("c").str : string.Empty;
                string actionName = dataInRequest.HasField("a")? dataInRequest.GetField("a").str : string.Empty;
                SendSuccessTracking(controllerName, actionName, actualUrl);
            } catch (Exception ex) {
                Debug.LogError("Exception before SendSuccessTracking for encrypted request : " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Error callback for encrypted native requests. The request is rebuilt from its URL the same
    /// way as in HandleEncryptedResultFromAndroid so PerformNetworkErrorTasks can read its c and a.
    /// A URL without ? makes partsUrl[1] throw, and the catch only logs it.
    /// </summary>
    public void HandleEncryptedResultErrorFromAndroid(string data) {
        try {
            JSONObject responseObj = new JSONObject(data, -2, false, false);
            string reqUrl = responseObj.GetField("url").str;
            string[] partsUrl = reqUrl.Split(new char[] { '?' }, 2);
            string actualUrl = partsUrl[0];
            string urlParameters = partsUrl[1];
            urlParameters = urlParameters.Split(new string[] { "&ts=" }, 2, StringSplitOptions.None)[0];
            urlParameters = urlParameters.Substring(4);
            string timestampFromJava = responseObj.GetField("currentTs").str;
            long timestamp;
            long.TryParse(timestampFromJava, out timestamp);
            urlParameters = WWW.UnEscapeURL(urlParameters);
            byte[] dataToDecrypt = Convert.FromBase64String(urlParameters);
            string dataFromServer = EncryptionUtil.DecryptData(dataToDecrypt, timestamp);

            if (string.IsNullOrEmpty(dataFromServer)) {
                Debug.LogError("Request Data is null or empty.");
                return;
            }
            JSONObject dataInRequest = new JSONObject(dataFromServer, -2, false, false);
            // Missing fields default to code -1 and no error flags; IsHTTPResponseSuccessful
            // accepts -1, so such a payload runs no error tasks.
            long responseCode = responseObj.HasField("responseCode") ? responseObj.GetField("responseCode").i : -1;
            bool isNetworkError = responseObj.HasField("isNetworkError")? responseObj.GetField("isNetworkError").b: false;
            bool isHttpError = responseObj.HasField("isHttpError")? responseObj.GetField("isHttpError").b: false;
            string error = responseObj.HasField("error")? responseObj.GetField("error").str : string.Empty;
            if((isNetworkError || isHttpError) || !IsHTTPResponseSuccessful(responseCode)) {
                PerformNetworkErrorTasks(dataInRequest, responseCode, error, actualUrl);
            }
        } catch (System.Exception ex) {
            Debug.LogError("Exception in HandleEncryptedResultErrorFromAndroid : " + ex.Message);
        }
    }

    /// <summary>
    /// Native callback for plain requests. The reply string is unwrapped by two passes of
    /// PSUtil.DestringifyInnerJsonString; an absent response leaves an empty string that
    /// HandleResult still parses. Without objectListIndex the index stays -1, which routes mpGame
    /// replies to the shared mlpGameObj.
    /// </summary>
    public void HandleResultFromAndroid(string data)
    {
        JSONObject response = new JSONObject(data, -2, false, false);
        string resString = string.Empty;
        if(response.HasField("response")) {
            resString = response.GetField("response").str;
            resString = PSUtil.DestringifyInnerJsonString(resString);
            resString = PSUtil.DestringifyInnerJsonString(resString);
        }
        string lt = "";
        if(response.HasField("lt")) {
            lt = response.GetField("lt").str;
        }
        int objectListIndex = -1;
        if(response.HasField("objectListIndex")) {
            objectListIndex = (int)response.GetField("objectListIndex").i;
        }

        this.HandleResult(resString, lt, objectListIndex);
        if (newUrlRequestFailedVar2) {
            string reqUrl = response.HasField("reqUrl")? response.GetField("reqUrl").str : string.Empty;
            string controllerName = response.HasField("c")? response.GetField("c").str : string.Empty;
            string actionName = response.HasField("a")? response.GetField("a").str : string.Empty;
            SendSuccessTracking(controllerName, actionName, reqUrl);
        }
    }

    /// <summary>
    /// Native callback for GET results; only the dictionary controller is handled and other
    /// controllers are ignored.
    /// </summary>
    public void HandleGetResultFromAndroid(string data)
    {
        JSONObject response = new JSONObject(data, -2, false, false);
        string resString = response.GetField("response").str;
        resString = PSUtil.DestringifyInnerJsonString(resString);
        resString = PSUtil.DestringifyInnerJsonString(resString);
        if (response.GetField("controller").str.Equals("dictionary"))
        {
            OnlineDictionaryManager.ResponseHandler(resString);
        }
    }

    /// <summary>
    /// Central dispatcher. A reply with s false is logged and dropped, except that
    /// getSingleOnlineStatus failures also go to Game.responseHandler, and subs and inventory
    /// replies still reach their handlers. Otherwise the c field picks exactly one handler, and
    /// unknown controllers are ignored.
    /// </summary>
    void HandleResult(string data, string lt = "", int objectListIndex = -1)
    {
        Debug.Log("Response: " + data);
        JSONObject jObj = new JSONObject(data, -2, false, false);
        if (!jObj.GetField("s").b)
        {
            Debug.LogError("Request failed from server for " + jObj.GetField("c").str + ":" + jObj.GetField("a").str + " with message " + jObj.GetField("d").ToString());
            if (jObj.GetField("a").str == "getSingleOnlineStatus")
            {
                Game.responseHandler(data);
            }
            if (jObj.GetField("c").str != "subs" && jObj.GetField("c").str != "inventory")
            {
                return;
            }
        }

        // Routing uses the reply's own c field, not the request's.
        switch (jObj.GetField("c").str)
        {
            case "mpGame":
                string mpGameController = jObj.GetField("a").str;
                // List and fetch actions go to the shared mlpGameObj; any other mpGame action goes
                // to the MultiPlayerGame that was passed as data when the request was sent.
                if (mpGameController == "openGames" || mpGameController == "completedGames" ||
                mpGameController == "fetchGame" ||
                mpGameController == "fetchDlinkGame" ||
                mpGameController == "handleOldDlinkGame" ||
                mpGameController == "miniBroadcastGames" ||
                mpGameController == "fetchMiniBroadcastGamesStatus" ||
                mpGameController == "fetchMiniBroadcastGame" ||
                mpGameController == "updateMiniBroadcastData" ||
                mpGameController == "fetchMiniBroadcastInfoForGameId") {
                    mlpGameObj.responseHandler(data);
                }
                else {
                    // -1 means no index came back; a null slot means the request was sent without
                    // a game object, as the controller-and-action overload of SendRequest always
                    // does.
                    if (objectListIndex != -1) {
                        // The cast throws if the slot holds an object of another type.
                        MultiPlayerGame mlpGame = (MultiPlayerGame)objectList[objectListIndex];
                        if (mlpGame == null)
                        {
                            Debug.LogError("Error handling mpgame response for action " + mpGameController);
                            mlpGameObj.responseHandler(data);
                        }
                        else
                        {
                            mlpGame.responseHandler(data);
                        }
                    } else {
                        Debug.LogError("Error handling mpgame response for action " + mpGameController);
                        mlpGameObj.responseHandler(data);
                    }
                }
                break;
            case "user":
                UserWrapper.responseHandler(data, lt);
                break;
            case "game":
                Game.responseHandler(data);
                break;
            case "exp":
                ExperimentWrapper.respHandler(data);
                break;
            case "psfriends":
            case "friend":
                FriendsDataManager.ResponseHandler(data);
                break;
            case "runtime":
                RuntimeWrapper.RespHandler(data);
                break;
            case "track":
            case "dau_mapping":
                Track.RespHandler(data);
                break;
            case "quests":
                QuestsWrapper.RespHandler(data);
                break;
            case "mgEvents":
                EventsDataManager.ResponseHandler(data);
                break;
            case "analytics":
                AnalyticsUser.ResponseHandler(data);
                break;
            case "fbRequest":
                FacebookRequests.ResponseHandler(data);
                break;
            case "wotd":
                WOTDManager.responseHandler(data);
                break;
            case "msgCenter":
                MessageCenterDataManager.responseHandler(data);
                break;
            case LEADERBOARD_CONTROLLER:
                LeaderboardDataManager.ResponseHandler(data);
                break;
            case "subs":
                Subscriptions.ResponseHandler(data);
                break;
            case "inventory":
                Inventory.ResponseHandler(data);
                break;
            // requests and ip replies share the user handler and get the lt, which is empty unless
            // the request was user/login2.
            case "requests":
                UserWrapper.responseHandler(data, lt);
                break;
            case "ip":
                UserWrapper.responseHandler(data, lt);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Parses a game record after removing backslashes and returns the matching MultiPlayerGame or
    /// null. A completed game (go true) is searched in compGameList and then in mlGameList; others
    /// only in mlGameList. Needs UIController.instance to be set.
    /// </summary>
    MultiPlayerGame FindGameFromId(string data)
    {
        data = data.Replace("\\", "");
        JSONObject jGame = new JSONObject(data, -2, false, false);
        string gameId = jGame.GetField("id").str;
        bool isCompletedGame = jGame.GetField("go").b;
        MultiPlayerGame foundGame = null;
        if (isCompletedGame)
        {
            foreach (MultiPlayerGame mpGame in UIController.instance.compGameList)
            {
                if (mpGame.GameId == gameId)
                {
                    foundGame = mpGame;
                    break;
                }
            }
            if (foundGame == null)
            {
                foreach (MultiPlayerGame mpGame in UIController.instance.mlGameList)
                {
                    if (mpGame.GameId == gameId)
                    {
                        foundGame = mpGame;
                        break;
                    }
                }
            }
        }
        else
        {
            foreach (MultiPlayerGame mpGame in UIController.instance.mlGameList)
            {
                if (mpGame.GameId == gameId)
                {
                    foundGame = mpGame;
                    break;
                }
            }
        }

        return foundGame;
    }

    #region normal_download_within_unity

    /// <summary>
    /// Starts at once, in parallel with any queued downloads.
    /// </summary>
    public void DownloadNormalFileImmediate(string requestUrl, string version, Action<string, string> callback, Action<long, String> failureCallback = null)
    {
        StartCoroutine(downloadNormalFileInternal(requestUrl, version, callback, failureCallback));
    }

    /// <summary>
    /// Queued: starts only after every download queued before it has finished.
    /// </summary>
    public void downloadNormalFile(string request_url, string version, Action<string, string> callback, Action<long, String> failureCallback = null)
    {
        QueueDownloadCoroutine(downloadNormalFileInternal(request_url, version, callback, failureCallback));
    }

    /// <summary>
    /// Jobs waiting for CoroutineQueueRunner, taken in arrival order.
    /// </summary>
    Queue<IEnumerator> fileDownloadQueue = new Queue<IEnumerator>();
    /// <summary>
    /// Guards against two runners; the active runner keeps draining the queue, so jobs added while
    /// it runs are still picked up.
    /// </summary>
    bool executingCoroutinesAtTheMoment = false;

    IEnumerator CoroutineQueueRunner()
    {
        // A runner started while another is active ends at once; its job is already in the queue
        // for the active one.
        if (executingCoroutinesAtTheMoment)
        {
            yield break;
        }
        executingCoroutinesAtTheMoment = true;
        while (fileDownloadQueue.Count > 0)
        {
            IEnumerator c = fileDownloadQueue.Dequeue();
            // Waiting on the nested coroutine makes the downloads strictly sequential.
            yield return StartCoroutine(c);
        }
        executingCoroutinesAtTheMoment = false;
    }

    void QueueDownloadCoroutine(IEnumerator coroutine)
    {
        if (coroutine == null)
        {
            return;
        }
        fileDownloadQueue.Enqueue(coroutine);
        StartCoroutine(CoroutineQueueRunner());
    }

    /// <summary>
    /// Calls failureCallback with the code and error on a network or HTTP error and on any code
    /// other than 200 or 201. successCallback gets the UTF-8 body plus the version string passed
    /// in, returned unchanged.
    /// </summary>
    IEnumerator downloadNormalFileInternal(string request_url, string version, Action<string, String> successCallback, Action<long, string> failureCallback)
    {
        UnityWebRequest request = new UnityWebRequest(request_url, "GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        // Form Content-Type on a GET that has no body.
        request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");

        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("Something went wrong, and returned error: " + request.error);
            failureCallback?.Invoke(request.responseCode, request.error);
        }
        else
        {
            Debug.Log("Response: " + request.downloadHandler.text);
            if (request.responseCode == 201 || request.responseCode == 200)
            {
                String data = Encoding.UTF8.GetString(request.downloadHandler.data);
                successCallback(data, version);
            }
            else
            {
                failureCallback?.Invoke(request.responseCode, request.error);
            }
        }
        request.Dispose();
    }

    /// <summary>
    /// Errors are only logged; the caller gets no result.
    /// </summary>
    public void UploadTextFileToS3(string content, string filename, string foldername)
    {
        StartCoroutine(UploadTextFileToS3Internal(content, filename, foldername));
    }

    IEnumerator UploadTextFileToS3Internal(string content, string filename, string foldername)
    {
        WWWForm form = new WWWForm();

        // Encoding.ASCII turns each non-ASCII character into ?, so the uploaded text is ASCII
        // only.
        form.AddBinaryData("upload", Encoding.ASCII.GetBytes(content));
        form.AddField("folder", foldername);
        form.AddField("filename", filename);
        WWW w = new WWW(Constants.GAME_SERVER_UPLOAD, form);

        yield return w;

        if (w.error != null)
        {
            Debug.LogError("Error while uploading " + filename + ":" + w.error);
        }
        else
        {
            // Success is logged only when the upload reports full progress and is done.
            if (w.uploadProgress == 1.0f && w.isDone)
            {
                Debug.Log(filename + " successfully uploaded to S3");
            }
        }
    }
    #endregion

    /// <summary>
    /// The callback runs only after a successful upload; on failure the user sees an error message
    /// instead.
    /// </summary>
    public void UploadScreenshot(Texture2D tex, string filename, UnityAction callback)
    {
        StartCoroutine(ScreenShotUploader(tex, filename, callback));
    }

    IEnumerator ScreenShotUploader(Texture2D tex, string filename, UnityAction callback)
    {
        WWWForm form = new WWWForm();

        // EncodeToJPG needs a readable texture.
        form.AddBinaryData("upload", ImageConversion.EncodeToJPG(tex));
        // .jpg is appended here, so callers pass the name without an extension.
        filename += ".jpg";
        form.AddField("filename", filename);
        form.AddField("folder", "gssc");
        WWW w = new WWW(Constants.GAME_SERVER_UPLOAD, form);

        yield return w;

        if (w.error != null)
        {
            Debug.LogError(w.error);
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
        else
        {
            if (w.uploadProgress == 1.0f && w.isDone)
            {
                Debug.Log("Screenshot successfully uploaded to S3");
            }

            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// DownloadHandlerTexture(true) keeps the texture readable. On success the texture and badgeId
    /// go to WeeklyQuests; failures end without any callback. The using block disposes the request
    /// in both cases.
    /// </summary>
    IEnumerator BadgeImageDownloader(string url, int badgeId)
    {
        using (UnityWebRequest wr = new UnityWebRequest(url))
        {
            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
            wr.downloadHandler = texDl;
            yield return wr.SendWebRequest();
            if (!(wr.isNetworkError || wr.isHttpError))
            {
                WeeklyQuests.instance.BadgeDownloadHandler(texDl.texture, badgeId);
            }
        }
    }

    /// <summary>
    /// The native request uses controller image and action download with info as side data; the id
    /// argument is used only on the Unity path.
    /// </summary>
    public void DownloadBadgeImage(string url, JSONObject info, int id)

    {
        if (nativeSwitch)
        {
            Util.AndroidRequest(url, "image", "download", info.Print(false));
        }
        else
        {
            StartCoroutine(BadgeImageDownloader(url, id));
        }
    }

    /// <summary>
    /// Handles a native image result. With nativeDownload true the image is loaded from fileName;
    /// otherwise response holds base64 bytes, and ImageConversion.LoadImage resizes the 128x128
    /// placeholder to the image's real size. When type is badge the texture goes to WeeklyQuests
    /// even if it is null, and a non-numeric badgeId throws from Convert.ToInt32.
    /// </summary>
    public void HandleImageDownloadResult(string response)
    {
        JSONObject jObj = new JSONObject(response, -2, false, false);
        bool nativeDownloadEnabled = false;
        if (jObj.HasField("nativeDownload")) {
            nativeDownloadEnabled = jObj.GetField("nativeDownload").b;
        }

        Texture2D tex = null;
        if (nativeDownloadEnabled) {
            if (jObj.HasField("fileName")) {
                string fileName = jObj.GetField("fileName").str;
                Debug.Log("Loading native file with name: " + fileName);
                try
                {
                    tex = Util.LoadImageFromFile(fileName, false);
                }
                catch (Exception exception)
                {
                    Debug.LogError("error loading downloaded file " + exception.Message);
                    tex = null;
                }
            }
        } else {
            if (jObj.HasField("response")) {
                string texString = jObj.GetField("response").str;
                if (!string.IsNullOrEmpty(texString)) {
                    byte[] decodedBytes = Convert.FromBase64String(texString);
                    tex = new Texture2D(128, 128, TextureFormat.ARGB32, false);
                    ImageConversion.LoadImage(tex, decodedBytes);
                }
            }
        }
        string type = jObj.GetField("type").str;
        if (type == "badge")
        {
            string badgeId = jObj.GetField("badgeId").str;
            WeeklyQuests.instance.BadgeDownloadHandler(tex, System.Convert.ToInt32(badgeId));
        }
    }

    /// <summary>
    /// Reads Conn.nativeSwitch, the singleton's field; it is this object's own field when this is
    /// the instance Awake stored.
    /// </summary>
    public void DownloadFile(string url, string controller, string action, string info)
    {
        if (Conn.nativeSwitch)
        {
            Util.AndroidRequest(url, controller, action, info);
        }
        else
        {
            StartCoroutine(FileDownloader(url, controller, action, info));
        }
    }

    /// <summary>
    /// Unity path: the text body goes to the data manager matching controller. Unknown controllers
    /// and download errors produce no call and no log.
    /// </summary>
    IEnumerator FileDownloader(string url, string controller, string action, string info)
    {
        WWW download = new WWW(url);
        yield return download;
        if (string.IsNullOrEmpty(download.error))
        {
            if (controller.Equals("weeklyquest"))
            {
                string data = download.text;
                WeeklyQuests.instance.HandleDownloadedQuestData(data);
            }
            else if (controller.Equals("dictionary"))
            {
                string data = download.text;
                WordListManager.HandleDownloadedData(data);
            }
            else if (controller.Equals("leaderboardFile"))
            {
                string data = download.text;
                LeaderboardDataManager.HandleDownloadedData(data);
            }
            else if (controller.Equals("bestMatch"))
            {
                RandomPlayersDataManager.DecodeRandomPlayers(download.text);
            }
            else if (controller.Equals("events"))
            {
                EventsDataManager.HandleDownloadedData(download.text);
            }
        }
    }

    /// <summary>
    /// Native path: fileName names the downloaded file, whose text replaces fName before routing by
    /// the same controller names as FileDownloader. Read and handler exceptions are logged and
    /// swallowed; a payload without fileName does nothing.
    /// </summary>
    public void HandleFileDownloadResult(string response)
    {
        JSONObject jObj = new JSONObject(response, -2, false, false);
        if (jObj.HasField("fileName"))
        {
            try
            {
                string fName = jObj.GetField("fileName").str;
                fName = Util.LoadTextFromFile(fName);
                string controller = jObj.GetField("controller").str;
                if (controller.Equals("weeklyquest"))
                {
                    WeeklyQuests.instance.HandleDownloadedQuestData(fName);
                }
                else if (controller.Equals("dictionary"))
                {
                    WordListManager.HandleDownloadedData(fName);
                }
                else if (controller.Equals("leaderboardFile"))
                {
                    LeaderboardDataManager.HandleDownloadedData(fName);
                }
                else if (controller.Equals("bestMatch"))
                {
                    RandomPlayersDataManager.DecodeRandomPlayers(fName);
                }
                else if (controller.Equals("events"))
                {
                    EventsDataManager.HandleDownloadedData(fName);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error in downloading file " + e.Message);
            }
        }
    }

    /// <summary>
    /// Fires Game_response_success or Game_response_failure only when there was no transport error,
    /// the code is 200 or 201, the reply's c is mpGame and the request's action is updategame,
    /// completeGame or start; every other case sends nothing. For the hash and meta failure
    /// messages the failure event carries a request field cut to 200 characters; otherwise it
    /// carries the full reply.
    /// </summary>
    private void CheckAndSendMpGameSyncTracking(JSONObject request, string responseData = "", long responseCode =  -1, bool isNetworkError = false, bool isHttpError = false, string error = "") {
        if (PSUtil.IsJsonObjectNull(request)) {
            return;
        }
        string responseStr = responseData;
        JSONObject jsonResponse = new JSONObject(responseStr, -2, false, false);
        string actionStr = request.HasField("a")? request.GetField("a").str : string.Empty;
        string responseLog = MinifyResponseLog(responseStr);
        string responseType = "failure";
        string actionType = string.Empty;
        string gameId = string.Empty;
        JSONObject requestData = request.GetField("d");
        // Holds the request's d.id, used below as the game id to look up.
        string startAction = requestData.HasField("id")? requestData.GetField("id").str : string.Empty;
        string responseCodeMessage = string.Empty;
        responseCodeMessage = responseCode.ToString();
        // Transport error: only responseLog changes, and no event is fired.
        if (isNetworkError || isHttpError || (responseCode != 200 && responseCode != 201) ) {
            responseLog = MinifyResponseLog(error);
        } else if (!PSUtil.IsJsonObjectNull(jsonResponse) && jsonResponse.HasField("c") &&  (jsonResponse.GetField("c").str == "mpGame")) {
            if (actionStr == "updategame" || actionStr == "completeGame" || actionStr == "start") {
                if (!requestData.HasField("oid"))
                {
                    gameId = string.Empty;
                }
                else
                {
                    gameId = requestData.GetField("oid").str;
                }
                responseType =  jsonResponse.GetField("s").b ? "success" : "failure";
                actionType = string.Empty;
                if (actionStr == "updategame") {
                    actionType = "move";
                } else if (actionStr == "completeGame") {
                    actionType = "game_over";
                } else if (actionStr == "start") {
                    actionType = "game_start";
                }
                if (!jsonResponse.GetField("s").b)
                {
                    string msg = jsonResponse.GetField("d").GetField("m").str;
                    if (msg.Contains("Invalid hash passed")) {
                        responseLog = MinifyResponseLog(request.GetField("d").Print(false));
                        responseStr = responseLog;
                    } else if (msg.Contains("player meta invalid.")) {
                        responseLog = MinifyResponseLog(requestData.GetField("pm").str);
                        responseStr = responseLog;
                    } else if (msg.Contains("opponent player meta invalid.") || msg.Contains("bot meta invalid.")) {
                        responseLog = MinifyResponseLog(requestData.GetField("opm").str);
                        responseStr = responseLog;
                    } else if (msg.Contains("No matching game found")) {
                        // Looks up the game by the request's d.id and forfeits it only if the game
                        // says it should, its status is neither -5 nor -6, and it is not already
                        // over.
                        MultiPlayerGame gameFromGameIdMatch = UIController.instance.GetGameReferenceFromGameId(startAction);
                        if (gameFromGameIdMatch != null && gameFromGameIdMatch.CheckIfGameShouldForfeit() && (gameFromGameIdMatch.GameStatus != -6 && gameFromGameIdMatch.GameStatus != -5 && !gameFromGameIdMatch.GameOver)) {
                            gameFromGameIdMatch.ForfeitGame();
                        }
                    } else {
                        responseLog = MinifyResponseLog(responseStr);
                    }
                }
                if (jsonResponse.GetField("s").b) {
					FirebaseEvents.FireFirebaseEvent("Game_response_success");
				} else {
					FirebaseEvents.FireFirebaseEvent("Game_response_failure", false, "server_response", responseStr);
				}
            }
        }
    }

    /// <summary>
    /// Fires login_resp_failure whose server_response reads c_a_code : error, for example
    /// user_login2_500 : &lt;error text&gt;. Nothing is sent when PSUtil.IsJsonObjectNull reports
    /// the request.
    /// </summary>
    private void SendLoginErrorTracking(JSONObject requestData, long responseCode = -1, string error = "") {
        if (PSUtil.IsJsonObjectNull(requestData)) {
            return;
        }
        string actionStr = requestData.HasField("a")? requestData.GetField("a").str : string.Empty;
        string controllerStr = requestData.HasField("c")? requestData.GetField("c").str : string.Empty;
        string actionType = controllerStr +"_"+ actionStr;
        string connectionType = PSUtil.GetInternetSource()  == "mobile" ? "mobile" : "wifi";
        string responseCodeLink = responseCode.ToString() + " : " + error;
        FirebaseEvents.FireFirebaseEvent("login_resp_failure", false, "server_response", (actionType + "_" + responseCodeLink));
    }

    /// <summary>
    /// Fires login_resp_failure only when the reply's s is false. The payload is the first 200
    /// characters of the reply, an underscore and the first 200 of the request's d, cut again to
    /// 200: a 150-character reply leaves room for only 49 characters of d.
    /// </summary>
    private void SendUserLoginResponseTracking(JSONObject request, string responseData) {
        if (PSUtil.IsJsonObjectNull(request) || string.IsNullOrEmpty(responseData)) {
            return;
        }

        string responseStr = responseData;
        string actionStr = request.HasField("a")? request.GetField("a").str : string.Empty;
        string controllerStr = request.HasField("c")? request.GetField("c").str : string.Empty;
        string actionType = controllerStr +"_"+ actionStr;
        string responseLog = MinifyResponseLog(responseStr);
        JSONObject jsonResponse = new JSONObject(responseStr, -2, false, false);
        string responseType =  (!PSUtil.IsJsonObjectNull(jsonResponse)) && jsonResponse.GetField("s").b ? "success" : "failure";
        string connectionType = PSUtil.GetInternetSource()  == "mobile" ? "mobile" : "wifi";
        if (!jsonResponse.GetField("s").b) {
            string msg = jsonResponse.GetField("c").str;
            responseLog = MinifyResponseLog(responseLog  + "_" + MinifyResponseLog(request.GetField("d").Print(false)));
            FirebaseEvents.FireFirebaseEvent("login_resp_failure", false, "server_response", responseLog);
        }
    }

    /// <summary>
    /// Returns an empty string for null or empty input and keeps at most the first 200 characters.
    /// </summary>
    private string MinifyResponseLog(string responseLog) {
        if (string.IsNullOrEmpty(responseLog)) {
            return "";
        }
        if (responseLog.Length > 200) {
            responseLog = responseLog.Substring(0, 200);
        }
        return responseLog;

    }

    /// <summary>
    /// Native report of a finished plain request, with request and reply strings, code and error
    /// flags. Both strings are unwrapped by two DestringifyInnerJsonString passes and the request
    /// is reparsed so the PostRequest tracking helpers can read its c, a and d. Here login tracking
    /// depends only on User.LoginInProgress, not on CheckIfEligibleToSendTrackingForRidRequests.
    /// </summary>
    public void HandleRequestAndResultDataFromAndroid(string data) {
        JSONObject androidResult = new JSONObject(data, -2, false, false);
        long responseCode = androidResult.HasField("responseCode") ? androidResult.GetField("responseCode").i : -1;
        string controller = androidResult.HasField("c")? androidResult.GetField("c").str : string.Empty;
        string action = androidResult.HasField("a")? androidResult.GetField("a").str : string.Empty;
        string requestString = androidResult.HasField("requestData")? androidResult.GetField("requestData").str : string.Empty;
        string reqUrl = androidResult.HasField("reqUrl")? androidResult.GetField("reqUrl").str : string.Empty;
        if (!string.IsNullOrEmpty(requestString)) {
            requestString = PSUtil.DestringifyInnerJsonString(requestString);
            requestString = PSUtil.DestringifyInnerJsonString(requestString);
        }
        string responseString = androidResult.HasField("response")? androidResult.GetField("response").str : string.Empty;
        if (!string.IsNullOrEmpty(responseString)) {
            responseString = PSUtil.DestringifyInnerJsonString(responseString);
            responseString = PSUtil.DestringifyInnerJsonString(responseString);
        }
        JSONObject jObj = new JSONObject(requestString, -2, false, false);
        Debug.LogError("request data is " + requestString);

        Debug.LogError("ABC is :" + data);

        bool isNetworkError = androidResult.HasField("isNetworkError")? androidResult.GetField("isNetworkError").b: false;
        bool isHttpError = androidResult.HasField("isHttpError")? androidResult.GetField("isHttpError").b: false;
        string error = androidResult.HasField("error")? androidResult.GetField("error").str : string.Empty;
        if (isNetworkError || isHttpError || !IsHTTPResponseSuccessful(responseCode)) {
            PerformNetworkErrorTasks(jObj, responseCode, error, reqUrl);
        }
        if ((controller == "mpgame")) {
            CheckAndSendMpGameSyncTracking(jObj, responseString, responseCode, isNetworkError, isHttpError, error);
        }
        if (User.LoginInProgress && (isNetworkError || isHttpError)) {
            SendLoginErrorTracking(jObj, responseCode, error);
        }
        if (User.LoginInProgress && (controller == "mpgame" || controller == "game" || controller == "exp")) {
            SendUserLoginResponseTracking(jObj, responseString);
        }
    }

    /// <summary>
    /// True only for game/findOldUser and user/wwlogin; PostRequest and
    /// CheckAndSendUserLoginResponseTracking send login tracking for these even when no login is in
    /// progress.
    /// </summary>
    private bool CheckIfEligibleToSendTrackingForRidRequests(JSONObject jObj) {
        bool condition = jObj.GetField("c").str == "game" && jObj.GetField("a").str == "findOldUser";
        condition = condition || (jObj.GetField("c").str == "user" && jObj.GetField("a").str == "wwlogin");
        return condition;
     }

    /// <summary>
    /// Treats any code of 200 or below, and 201, as success: 200 and 201 pass, 204 and 404 fail,
    /// and the -1 used when no code is known also passes.
    /// </summary>
    private bool IsHTTPResponseSuccessful(long statusCode) {
        bool condition = false;
        if (statusCode <= 200) {
            condition = true;
        }
        if (condition || (statusCode == 201)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs for failed requests from PostRequest and from the native callbacks. A failed game/save
    /// makes Game refresh cash values with reason network_error, and a UseOldServerUrl value of 2
    /// sets newUrlRequestFailedVar2. Then a network_error_track event with c:a:source:code:error
    /// and a network_error counter with the error passed through Util.MinifyStringByLength at 50
    /// are sent; exceptions from these two are logged and not rethrown.
    /// </summary>
    private void PerformNetworkErrorTasks(JSONObject requestData, long responseCode =  -1, string error ="", string requestUrl = "") {
        string actionStr = requestData.HasField("a")? requestData.GetField("a").str : "";
        string controllerStr = requestData.HasField("c") ? requestData.GetField("c").str : "";
        if (controllerStr == "game" && actionStr == "save") {
            Game.CheckAndForceUpdateCashValues("network_error");
        }

        if (Experiments.UseOldServerUrl == 2) {
            newUrlRequestFailedVar2 = true;
        }
        try {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(controllerStr);
            strBuilder.Append(":");
            strBuilder.Append(actionStr);
            // Taken before the rest is appended, so controllerAndAction is only c:a.
            string controllerAndAction = strBuilder.ToString();
            strBuilder.Append(":");
            strBuilder.Append(PSUtil.GetInternetSource());
            strBuilder.Append(":");
            strBuilder.Append(responseCode);
            strBuilder.Append(":");
            strBuilder.Append(error);
            FirebaseEvents.FireFirebaseEvent("network_error_track", false, "server_response", strBuilder.ToString());
            Track.TrackCounter("network_error", controllerAndAction, Util.MinifyStringByLength(error, 50), responseCode.ToString(), PSUtil.GetInternetSource(), requestUrl, GetInternetStatus());
        } catch (Exception e) {
            Debug.LogError("Exception sending network error tracking : " + e.Message);
        }
    }

    /// <summary>
    /// Sends a network_error_success counter with c:a and the request URL; exceptions are only
    /// logged.
    /// </summary>
    private void SendSuccessTracking(string controller, string action, string requestsUrl = "") {
        try {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(controller).Append(":").Append(action);
            string controllerAndAction = strBuilder.ToString();
            Track.TrackCounter("network_error_success", controllerAndAction, string.Empty, string.Empty, PSUtil.GetInternetSource(), requestsUrl, GetInternetStatus());
        } catch (Exception e) {
            Debug.LogError("Exception sending sucess tracking : " + e.Message);
        }
    }

    /// <summary>
    /// unknown before UIController has an instance; otherwise online or offline from
    /// CheckForInternet(false).
    /// </summary>
    private string GetInternetStatus() {
        if (!UIController.instanceSet) {
            return "unknown";
        }
        if (UIController.instance.CheckForInternet(false)) {
            return "online";
        } else {
            return "offline";
        }
    }
}
