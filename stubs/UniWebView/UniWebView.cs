// Stand-in for UniWebView (onevcat), the native in-app web view that the game uses to show its privacy
// policy and EULA pages from StreamingAssets. A small replacement written from the callers: nothing is
// shown, so loading and showing do nothing and the close event is never raised.
using System.IO;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public bool toolBarShow;
    public float alpha = 1f;

    public void Load() { }
    public void Show() { }
}

public static class UniWebViewHelper
{
    public static string streamingAssetURLForPath(string path) { return "file://" + Path.Combine(Application.streamingAssetsPath, path); }
}
