/*
 * Shows a bundled HTML page from streaming assets in a UniWebView that Open creates under the
 * container. When the web view asks to close, the viewer hides itself, destroys the created object
 * and returns true so the web view closes.
 */
using UnityEngine;

public class PPEulaViewer : MonoBehaviour {
    [SerializeField]
    private GameObject webViewContainer;
    GameObject webViewGameObject;

    public void Open(string htmlPath) {
        gameObject.SetActive( true );

        webViewGameObject = new GameObject("WebView");
        webViewGameObject.name = "WebView";
        webViewGameObject.transform.SetParent( webViewContainer.transform );
        
        UniWebView webview = webViewGameObject.AddComponent<UniWebView>();
        webview.toolBarShow = true;
        webview.alpha = 1;
        // The path is resolved against streaming assets, so htmlPath is relative to that folder.
        webview.url = UniWebViewHelper.streamingAssetURLForPath( htmlPath );
        webview.Load();
        webview.Show();
        webview.OnWebViewShouldClose += WebView_OnWebViewShouldClose;
    }

    private bool WebView_OnWebViewShouldClose(UniWebView webView) {
        gameObject.SetActive( false );

        if (webViewGameObject != null) {
            Destroy( webViewGameObject );
        }

        return true;
    }
}
