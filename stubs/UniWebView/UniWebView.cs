// Stand-in for UniWebView (onevcat), the native in-app web view that the game uses to show its privacy
// policy and EULA pages from StreamingAssets. A small replacement written from the callers: it reads the
// local page the url names into `content` instead of drawing it, and a tap on it is the player's close.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

public class UniWebView : MonoBehaviour, IPointerClickHandler
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public bool toolBarShow;
    public float alpha = 1f;
    [NonSerialized] public string content;

    public void Load()
    {
        string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
        content = File.Exists(path) ? File.ReadAllText(path) : null;
        if (content == null) Debug.Log("UniWebView: no page at " + path);
    }

    public void Show() { }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnWebViewShouldClose == null || OnWebViewShouldClose(this)) Destroy(this);
    }
}

public static class UniWebViewHelper
{
    public static string streamingAssetURLForPath(string path) { return "file://" + Path.Combine(Application.streamingAssetsPath, path); }
}
