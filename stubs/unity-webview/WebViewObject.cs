// Stand-in for unity-webview's WebViewObject, the web view that the FAQ screen opens. Nothing is
// shown: a page load is reported as started; a local file loads if it exists, else errs; JS is logged.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onJS, onError, onLoaded, onStarted;
    public string url { get; private set; }
    public bool visibility { get; private set; }

    public void Init(Action<string> cb = null, Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null)
    {
        onJS = cb; onError = err; onLoaded = ld; onStarted = started;
    }

    public void LoadURL(string url)
    {
        this.url = url;
        onStarted?.Invoke(url);
        if (!url.StartsWith("file://")) return;
        if (System.IO.File.Exists(Uri.UnescapeDataString(url.Substring(7)))) onLoaded?.Invoke(url);
        else onError?.Invoke(url);
    }

    public void EvaluateJS(string js) => Debug.Log("WebViewObject.EvaluateJS: " + js);
    public void GoBack() => Debug.Log("WebViewObject.GoBack");
    public void SetMargins(int left, int top, int right, int bottom, bool relative = false) { }
    public void SetVisibility(bool v) => visibility = v;
}
