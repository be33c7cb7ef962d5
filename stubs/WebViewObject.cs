// Stand-in for the native web view plug-in: it shows nothing and keeps what it was told.
using UnityEngine;

public class WebViewObject : MonoBehaviour {
    public string url;
    public int topMargin;
    public bool visible;
    Action<string> fromJS, onLoaded, onStarted;

    public void Init(Action<string> fromJS, bool transparent, string userAgent, Action<string> onError, Action<string> onHttpError, Action<string> onLoaded, bool flag, Action<string> onStarted) {
        (this.fromJS, this.onLoaded, this.onStarted) = (fromJS, onLoaded, onStarted);
    }

    public void LoadURL(string url) {
        this.url = url;
        onStarted?.Invoke(url);
        onLoaded?.Invoke(url);
    }

    public void EvaluateJS(string js) { }
    public void SetMargins(int left, int top, int right, int bottom) { topMargin = top; }
    public void SetVisibility(bool v) { visible = v; }

    // The page's side: a message as the page's Unity.call sends it.
    public void CallFromJS(string message) { fromJS(message); }
}
