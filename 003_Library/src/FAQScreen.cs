/*
 * Shows help pages in a web view component added to this object at runtime. Initialize reads
 * whether the screen was opened from the gameboard and an optional URL, pauses the game if needed,
 * then starts StartWebView. Messages from the page's JavaScript update FAQScreenID, send tracking
 * events, open a support email, navigate back or close the screen. DoBeforeHide removes the web
 * view and uses the same fromGameboard flag to undo the pause and set Util.CurScreen, so the flag
 * has to stay unchanged between the two.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Class representing the FAQ screen shown in a web view
/// </summary>
public class FAQScreen : WellaLor.TweenedScreen
{
    /// <summary> reference to this object </summary>
    public static FAQScreen instance;

    /// <summary> ID for the screen </summary>
    public string FAQScreenID;

    /// <summary> Whether the popup is opened from the gameboard</summary>
    private bool fromGameboard;

    void Awake()
    {
        // The last FAQScreen to wake becomes the static instance.
        instance = this;
    }

    /// <summary>
    /// This class is expected to receive an array of incoming parameters. First of which is if this screen is opened from gameboard.
    /// The second is optional, a string URL.
    /// </summary>
    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // Precondition: the first parameter must be a bool, because it is cast directly.
        fromGameboard = (bool)parameters[0];
        
        string Url = null;
        // A missing or non-string second parameter leaves Url null, so the default address is
        // used.
        if(parameters.Length > 1 && parameters[1] is string)
        {
            Url = parameters[1] as string;
        }

        // Empty or whitespace-only strings also fall back to the default, which ends with "v"
        // followed by Runtime.FaqVersion.
        if(string.IsNullOrWhiteSpace(Url))
        {
            Url = string.Concat("https://www.faqhost.example/support-center/wordwars/versions/v", Runtime.FaqVersion);
        }
        // Reset on each open; SCREEN messages from the page overwrite it later.
        FAQScreenID = "0";

        // DoBeforeHide reverses the pause and the camera change under the same flag.
        if (fromGameboard)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
        
        // The coroutine runs synchronously up to its first yield, and it only yields when a local
        // file is read through WWW, so remote pages start loading before base.Initialize runs.
        StartCoroutine(StartWebView(Url));
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Do before screen is hidden
    /// </summary>
    public override void DoBeforeHide()
    {
        // Each Initialize adds a new WebViewObject, so it is destroyed here to avoid stacking web
        // views.
        Destroy(this.gameObject.GetComponent<WebViewObject>());
        
        Track.TrackCounter("dialog", "", "", "faq", "close", "", "", "", "");

        // Returning to the gameboard sets screen 3; otherwise screen 2 is set.
        if (fromGameboard)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
            Util.CurScreen = 3;
            fromGameboard = false;
        }
        else
        {
            Util.CurScreen = 2;
        }
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// Load the web page
    /// </summary>
    /// <param name="Url">URL to open</param>
    IEnumerator StartWebView(string Url)
    {
        WebViewObject webViewObject =
            this.gameObject.AddComponent<WebViewObject>();

        webViewObject.Init(
            cb: (msg) =>
            {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
                // Page messages have the form KEY?arg?arg. For example, "SCREEN?12?open" stores
                // "12" in FAQScreenID and tracks "open".
                if (msg.Split('?')[0] == "SCREEN")
                {
                    FAQScreenID = msg.Split('?')[1];
                    Track.TrackCounter("dialog", "", "", "faq", msg.Split('?')[2], "", "", "", "");
                }
                else if (msg.Split('?')[0] == "MAIL")
                {
                    Track.TrackCounter("dialog", "", "", "faq", "support", "", "", "", "");
                    // For MAIL, the text after the first '?' is passed as the last argument, along
                    // with the gameboard flag.
                    Util.SendSupportEmail(this.fromGameboard, string.Empty, string.Empty, msg.Split('?')[1]);
                }
                else if (msg == "CLOSE")
                {
                    PSScreenManager.BackActionOnFocus();
                }
                else if (msg == "BACK")
                {
                    // Moves back through the web view's own history, not between app screens.
                    webViewObject.GoBack();
                    Track.TrackCounter("dialog", "", "", "faq", "back", "", "", "", "");
                }
                else if (msg == "OFFLINE")
                {
                    // No internet connectivity.
                    PSScreenManager.BackActionOnFocus();
                    // Closes the screen first, then shows the noInternet notification.
                    UIController.instance.ShowInPlayNotif("", "noInternet");
                }
            },
            err: (msg) =>
            {
                Debug.Log(string.Format("FAQ On Error [{0}]", msg));
                Track.TrackCounter("dialog", "", "", "faq", "failed", "", "", "", "");
            },
            ld: (msg) =>
            {
                Debug.Log(string.Format("FAQ On Loaded [{0}]", msg));
                Track.TrackCounter("dialog", "", "", "faq", "view", "", "", "", "");
                // The user-agent reply arrives as "ua=..." and matches no branch in cb, so it is
                // only logged.
                webViewObject.EvaluateJS(@"Unity.call('ua=' + navigator.userAgent)");
            },
            enableWKWebView: true,
            started: (msg) =>
            {
                if (msg.Split('#').Length > 0)
                {
                    // The part of the started URL before any '#' is tracked as the action.
                    Track.TrackCounter("dialog", "", "", "faq", msg.Split('#')[0], "", "", "", "");
                }
                Debug.Log(string.Format("FAQ On Started [{0}]", msg));
            });

        webViewObject.SetMargins(0, 0, 0, 0, false);
        webViewObject.SetVisibility(true);

        if (Url.StartsWith("http"))
        {
            // Remote addresses are loaded directly, with spaces encoded as %20.
            webViewObject.LoadURL(Url.Replace(" ", "%20"));
        }
        else
        {
            // Local paths are relative to StreamingAssets and end in .html. The matching .jpg and
            // .js files are copied first, so the page finds them. For example, "faq/a.html" copies
            // faq/a.jpg, faq/a.js, then faq/a.html.
            string[] exts = new string[] { ".jpg", ".js", ".html" };
            foreach (var ext in exts)
            {
                string url = Url.Replace(".html", ext);
                string src = Path.Combine(Application.streamingAssetsPath, url);
                string dst = Path.Combine(Application.persistentDataPath, url);
                byte[] result = null;
                // A path containing "://" cannot be read with File, so it is fetched through WWW
                // and the coroutine waits for it.
                if (src.Contains("://"))
                {  // for Android
                    var www = new WWW(src);
                    yield return www;
                    result = www.bytes;
                }
                else
                {
                    result = File.ReadAllBytes(src);
                }
                // Overwrites any earlier copy; the destination folder must already exist.
                File.WriteAllBytes(dst, result);
                if (ext == ".html")
                {
                    webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
                    // .html is the last extension, so the loop ends once the page is loaded.
                    break;
                }
            }
        }
    }
}
