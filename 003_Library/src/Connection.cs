/*
 * Sends HTTP requests as coroutines on a single MonoBehaviour that survives scene loads, and
 * routes POST responses to static handlers chosen by a controller name. The three SendRequest
 * overloads wrap the payload in a JSON envelope and store an optional per-request object in
 * objectList. They then start PostRequest with that object's index. PostRequest form-encodes the
 * JSON, posts it and clears the user sync lock. On status 200 or 201 it passes the body to
 * HandleResult, which checks the success flag and dispatches on the "c" field. Separate helpers
 * run plain GETs, versioned file downloads and form uploads of text files or JPEG screenshots.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Firebase;
using Firebase.Database;
//Manages all request and responses with server.
public class Connection : MonoBehaviour
{
    public delegate void CallBackFunction(string text, int version);
    /// <summary>
    /// Only GET writes this field; POST and file-download bodies go straight to their handlers, so
    /// Results shows the last GET body.
    /// </summary>
    private string results;
    private bool requestFinished;

    // http://docs.unity3d.com/ScriptReference/WWW.html
    public string url = "http://www.google.com";
    /// <summary>
    /// Set in Awake, so Conn stays null until an instance has woken. If several instances exist,
    /// the last one to wake wins.
    /// </summary>
    private static Connection conn = null;

    /// <summary>
    /// Shared fallback handler for list-style mpGame actions, and for responses that have no usable
    /// per-request game object.
    /// </summary>
    private MultiPlayerGame mlpGameObj = new MultiPlayerGame();

    /// <summary>
    /// Per-request context objects addressed by position. Entries are never removed here, so an
    /// index handed to PostRequest stays valid even when requests overlap. Entries may be null.
    /// </summary>
    private List<System.Object> objectList = new List<System.Object>();

    public Connection()
    {
    }

    public void Awake()
    {
        conn = this;
        // Keeps this object, and the coroutines it is running, alive across scene changes.
        DontDestroyOnLoad(conn);
    }

    public string Results
    {
        get
        {
            return this.results;
        }
    }

    public static Connection Conn
    {
        get
        {
            return conn;
        }
    }
    //For sending request from individual scripts, the action,controller needs to be passed as parameter
    public void SendRequest(string url, string action, string controller, JSONObject data, bool canShowError = true)
    {
        JSONObject request = new JSONObject();
        // The payload passes through User.GetUserInfo first, so the envelope's d field carries
        // whatever that call returns.
        data = User.GetUserInfo(data);
        // HandleResult later reads fields with these same names ("c", "a") from the response body.
        request.AddField ("d", data);
        request.AddField ("c", controller);
        request.AddField ("a", action);

        // Passing null leaves this request's objectList slot empty. An mpGame response to it falls
        // back to mlpGameObj.
        SendRequest(url, request, canShowError, null);

    }

    //Base Function for sending request
    public void SendRequest(string url, JSONObject request, object data=null)
    {

        // This overload always allows error display.
        SendRequest(url, request,true, data);
    }
    //Base Function for sending request
    public void SendRequest(string url, JSONObject request, bool canShowError, object data=null)
    {
        Debug.Log("Sending request "+request.Print(false));
        objectList.Add(data);
        
        // Count-1 is the slot just added. For example, with two earlier entries the new object
        // sits at index 2 and PostRequest receives 2.
        StartCoroutine ( PostRequest(url,request, canShowError, objectList.Count-1) );

    }

    public void SendGetRequest(string url, System.Action<string> onComplete)
    {
        Debug.Log("Sending GET request : "+url);
        StartCoroutine(GET(url, onComplete));
    }

    /// <summary>
    /// On failure it only logs, and onComplete is not called. On success onComplete is invoked
    /// without a null check, so callers must pass one.
    /// </summary>
    public IEnumerator GET(string url, System.Action<string> onComplete)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.Send();

        if (www.error == null)
        {
            byte[] results = www.downloadHandler.data;
            this.results = Encoding.UTF8.GetString(results);
            Debug.Log(this.results);
            onComplete(this.results);
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    /// <summary>
    /// Uses the same "data=" plus escaped compact JSON encoding as PostRequest, but appends it
    /// after '?' as a query string.
    /// </summary>
    public string GetRequestURL(string url, JSONObject jObj)
    {
        string postData = "data=" + WWW.EscapeURL(jObj.Print(false));
        return url + "?" + postData;
    }

	//server request function
    public IEnumerator PostRequest(string url, JSONObject jObj, bool canShowError, int objectListIndex) {
        // requestFinished is a shared field, so with overlapping requests it reflects whichever
        // request touched it last. Whether a request failed is kept per request.
        requestFinished = false;
        bool requestErrorOccurred = false;

        bool isFb = false;
        // The isFbLoggedIn flag is only read for "user" requests. Convert.ToBoolean accepts
        // "true"/"false" in any case, gives false for a null string, and throws on any other text.
        if(jObj.GetField("c").str == "user") {
            isFb = Convert.ToBoolean(jObj.GetField("isFbLoggedIn").str);
        }
        
        UnityWebRequest www = new UnityWebRequest(url, "POST");
        // The whole JSON envelope travels as a single form field named data. Its UTF-8 bytes
        // become the raw body, which matches the form content type set below.
        string postData = "data=" + WWW.EscapeURL (jObj.Print (false));
        
        byte[] body = new System.Text.UTF8Encoding().GetBytes(postData);
        www.uploadHandler = (UploadHandler)new UploadHandlerRaw(body);
        www.downloadHandler = (DownloadHandler)new DownloadHandlerBuffer();

        www.SetRequestHeader ("Content-Type", "application/x-www-form-urlencoded");
        yield return www.Send();        
        requestFinished = true;
       
        //Removing syncInProgress lock
        if (jObj.GetField("c").str == "user") {
            // The lock is cleared before the outcome is checked, so network errors and bad
            // statuses release it as well.
            User.syncInProgress = false;
        }

        // Only transport failures land here; HTTP error statuses go to the else branch. When
        // canShowError is false, a network failure produces no log and no UI change.
        if (www.isNetworkError) {
            if (canShowError)
            {
                Debug.LogError("Something went wrong, and returned error: " + www.error);
                requestErrorOccurred = true;
                //added below code for first time users leverage exposure removal
                //early stage ---->
                if (UIController.instance != null)
                {
                    // Only on these two early screens does a network error drop the loading
                    // animation and fall back to the Facebook login screen.
                    if (Util.CurScreen == FLStateMachine.FIRST_PROFILE || Util.CurScreen == FLStateMachine.COUNTRY_LANG_SELECT)
                    {
                        UIController.instance.HideLoadingAnimation();
                        UIController.instance.ShowFbLoginScreen();
                    }
                }
                //<---early stage
            }
        }
        else
        {
            Debug.Log("Response: " + www.downloadHandler.text);
            // Only 200 and 201 count as success. Any other status, for example 204 or 500, is
            // logged and the body is not dispatched.
            if (www.responseCode == 201 || www.responseCode == 200)
            {

            }
            else if (www.responseCode == 401)
            {
                Debug.LogError("Error 401: Unauthorized. Resubmitted request!");
                requestErrorOccurred = true;
            }
            else
            {
                Debug.LogError("Request failed (status:" + www.responseCode + ").");
                requestErrorOccurred = true;
            }
            if (!requestErrorOccurred)
            {
                // Waits one frame before reading the body and dispatching it.
                yield return null;
                byte[] results = www.downloadHandler.data;
                var str = Encoding.UTF8.GetString(results);
                HandleResult(str, isFb, objectListIndex);
            }
        }
    }

    //handle response from server
    private void HandleResult(string data, bool isFb = false, int objectListIndex = -1)
    {
        JSONObject j = new JSONObject(data);
        // The response must carry a boolean "s". When it is false, only the getSingleOnlineStatus
        // action is still passed on, to Game.responseHandler, so that its caller sees the failure.
        // All other failed responses stop here.
        if(!j.GetField("s").b)
        {
            Debug.LogError("Request failed from server with message " + j.GetField("d").ToString());
            if(j.GetField("a").str == "getSingleOnlineStatus")
            {
                Game.responseHandler(data);
            }
            return;
        }
        
        string ctrl = j.GetField("c").str;

        // Controllers not listed are ignored without a log. "psfriends" and "friend" both go to
        // Friends.respHandler.
        switch (ctrl)
        {
            case "mpGame":

                
                string action = j.GetField("a").str;
                // These listing and fetch actions always use the shared mlpGameObj. Any other
                // action goes to the game object registered when the request was sent.
                if (action == "openGames" || action == "completedGames" || action == "fetchGame" || action == "fetchDlinkGame" || action == "handleOldDlinkGame")
                {
                    mlpGameObj.responseHandler(data);
                }
                else
                {
                    if (objectListIndex != -1)
                    {
                        // The stored object must be a MultiPlayerGame or null. Any other type
                        // makes this cast throw InvalidCastException.
                        MultiPlayerGame mlpGame = (MultiPlayerGame)objectList[objectListIndex];

                        if (mlpGame == null)
                        {
                            Debug.LogError("Error handling mpgame response for action " + action);
                            mlpGameObj.responseHandler(data);
                        }
                        else
                            mlpGame.responseHandler(data);
                    }
                    else
                    {
                        Debug.LogError("Error handling mpgame response for action " + action);
                        mlpGameObj.responseHandler(data);
                    }
                }
                break;
            case "user":
                User.responseHandler(data, isFb);
                break;
            case "game":       //handling for single player games
                Game.responseHandler(data);
                break;
            case "exp":       //handling for exp command
                ExperimentWrapper.respHandler(data);
                break;
            case "psfriends":       //handle response for get fb friends
                Friends.respHandler(data);
                break;
            case "runtime":
                Runtime.respHandler(data); //handle response for runtime parameters
                break;
            case "track":
                Track.RespHandler(data); 
                break;
            case "quests":
                Quests.respHandler(data);
                break;
            case "friend":
                Friends.respHandler(data);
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
        }
    }

    /// <summary>
    /// Backslashes are stripped so that escaped JSON parses. The game is looked up by "id": when
    /// "go" is true, compGameList is searched first and then mlGameList; otherwise only mlGameList
    /// is searched. Returns null when no game matches, and requires UIController.instance to be
    /// set.
    /// </summary>
    private MultiPlayerGame FindGameFromId(string data)
    {
        data = data.Replace("\\", "");

        JSONObject j = new JSONObject(data);
        string id = j.GetField("id").str;
        bool isComp = j.GetField("go").b;
        MultiPlayerGame foundGame = null;
        if (isComp)
        {
            foreach (MultiPlayerGame g in UIController.instance.compGameList)
            {
                if (g.GameId == id)
                {
                    foundGame = g;
                    break;
                }
            }

            if (foundGame == null)
            {
                foreach (MultiPlayerGame g in UIController.instance.mlGameList)
                {
                    if (g.GameId == id)
                    {
                        foundGame = g;
                        break;
                    }
                }
            }
        }
        else
        {
            foreach (MultiPlayerGame g in UIController.instance.mlGameList)
            {
                if (g.GameId == id)
                {
                    foundGame = g;
                    break;
                }
            }
        }
        return foundGame;
    }

    /// <summary>
    /// The version string is not used in the request; it is handed back to the callback unchanged
    /// so the caller can match the result to what it asked for.
    /// </summary>
    public void downloadNormalFile(string request_url, string version, Action<string, string> callback)
    {
        StartCoroutine(downloadNormalFileInternal(request_url, version, callback));
    }
    IEnumerator downloadNormalFileInternal(string request_url, string version, Action<string, string> callback)
    {
        //Json file download
        // Start data requst
        UnityWebRequest www = new UnityWebRequest(request_url, "GET");
        www.downloadHandler = (DownloadHandler)new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        yield return www.Send();

        // Show results as text
        if (www.isNetworkError)
        {
            Debug.Log("Something went wrong, and returned error: " + www.error);
        }
        else
        {
            Debug.Log("Response: " + www.downloadHandler.text);
            if (www.responseCode == 201 || www.responseCode == 200)
            {
                byte[] results = www.downloadHandler.data;
                var str = Encoding.UTF8.GetString(results);
                callback(str, version);
            }
        }
    }
    public void UploadTextFileToS3(string content, string filename, string foldername)
    {
        StartCoroutine(UploadTextFileToS3Internal(content, filename, foldername));
    }

    IEnumerator UploadTextFileToS3Internal(string content, string filename, string foldername)
    {
        WWWForm form = new WWWForm();
        // Encoding.ASCII turns each non-ASCII character into '?' before upload.
        form.AddBinaryData("upload", Encoding.ASCII.GetBytes(content));
        form.AddField("folder", foldername);
        form.AddField("filename", filename);
        // The upload URL comes from the UPLOADS_SERVER setting, with the literal as its fallback.
        var w = new WWW(Constants.Setting("UPLOADS_SERVER", "https://uploads.example:13010/upload"), form);
        yield return w;
        if (w.error != null)
        {
            Debug.LogError("Error while uploading " + filename + ":" + w.error);
        }
        else
        {
            // Success is only logged. This upload has no completion callback.
            if (w.uploadProgress == 1 && w.isDone)
            {
                Debug.Log(filename + " successfully uploaded to S3");
            }
        }
    }

    public void UploadScreenshot(Texture2D tex, string filename, UnityEngine.Events.UnityAction callback)
    {
        StartCoroutine(ScreenShotUploader(tex, filename, callback));
    }

    /// <summary>
    /// The texture is encoded as JPEG, ".jpg" is appended to the given name, and the file goes to
    /// the "gssc" folder.
    /// </summary>
    IEnumerator ScreenShotUploader(Texture2D tex, string filename, UnityEngine.Events.UnityAction callback)
    {
        WWWForm myform = new WWWForm();
        myform.AddBinaryData("upload", tex.EncodeToJPG());
        filename += ".jpg";
        myform.AddField("filename", filename);
        myform.AddField("folder", "gssc");
        var w = new WWW (Constants.Setting("UPLOADS_SERVER", "https://uploads.example:13010/upload"), myform);
		yield return w;
		// On error the user sees a message and the callback is skipped. Otherwise the callback
		// runs whenever it is non-null, whether or not the progress check passes.
		if (w.error != null) {
			Debug.LogError (w.error);
			Util.ShowMessage ("Oops! Some error occured. Please try again after some time.");
		} else {
			if (w.uploadProgress == 1 && w.isDone) {
				Debug.Log ("Screenshot successfully uploaded to S3");
			}
			// if the upload is done, execute the call back
			if (callback != null) {
				callback();
			}
		}
    }
}
