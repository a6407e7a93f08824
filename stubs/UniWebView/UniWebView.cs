// Stand-in for UniWebView (onevcat), the native in-app web view that the game uses to show its privacy
// policy and EULA pages from StreamingAssets. A small replacement written from the callers: it reads the
// local page into `content` instead of drawing it, and Close() does what the player's close button does.
using System.IO;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public bool toolBarShow;
    public float alpha = 1f;
    public bool zoomEnable;
    [System.NonSerialized] public string content;
    [System.NonSerialized] public bool shown;

    public void Load()
    {
        content = null;
        if (string.IsNullOrEmpty(url)) { Debug.Log("UniWebView: no url to load"); return; }
        if (url.StartsWith("http://") || url.StartsWith("https://")) { Debug.Log("UniWebView: not loading remote page " + url); return; }
        string path = url.StartsWith("file://") ? url.Substring("file://".Length) : Path.Combine(Application.streamingAssetsPath, url);
        if (File.Exists(path)) content = File.ReadAllText(path);
        else Debug.Log("UniWebView: no page at " + path);
    }

    public void Load(string aUrl) { url = aUrl; Load(); }
    public void Show() { shown = true; }
    public void Hide() { shown = false; }

    public void Close()
    {
        if (OnWebViewShouldClose != null && !OnWebViewShouldClose(this)) return;
        shown = false;
        Destroy(this);
    }
}

public static class UniWebViewHelper
{
    public static string streamingAssetURLForPath(string path) { return "file://" + Path.Combine(Application.streamingAssetsPath, path); }
}
