/*
 * Slides a web view panel up from the bottom of the screen to show login, registration or reward
 * pages, and reads a result back from the page. Start sets the web view up off screen. ShowLogin,
 * ShowRegister and ShowReward load a URL under XPTManager's BASE_URL and call Show, which tweens
 * currentTopMargin toward TOP_PADDING while fading in the canvas group. When a loaded page
 * contains a #code element, its text comes back as LINK_SUCCESS, is saved as UserXPTData and is
 * passed to XPTManager. Hide tweens the panel back down and blanks the page.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;
using BayatGames.SaveGameFree;
using Newtonsoft.Json;
using DigitalRuby.Tween;

public class XPTWebViewController : MonoBehaviour {

    public Canvas currentCanvas;
    private CanvasGroup _canvasGroup;
    
    public WebViewObject webViewObject;
    private RectTransform panelRectTransform;
    
    public int currentTopMargin;

    /// <summary>
    /// Set in Start to Screen.height - 1, so a top margin of this size pushes the web view just
    /// below the visible screen.
    /// </summary>
    int HIDDING_MARGIN;
    int TOP_PADDING = 100;
    int WEBVIEW_TO_PANEL_PADDING = 120;

    private CanvasGroup canvasGroup {
        get {
            if (_canvasGroup == null) {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }
    private WebViewUsage webViewUsage;

    IEnumerator Start() {
        panelRectTransform = GetComponent<RectTransform>();
        Application.targetFrameRate = 60;
        // Converts to canvas units, so 120 at scaleFactor 2 becomes 60; Start must run before Show
        // or Hide, since both use this value and HIDDING_MARGIN.
        WEBVIEW_TO_PANEL_PADDING = (int) (WEBVIEW_TO_PANEL_PADDING / currentCanvas.scaleFactor);
        HIDDING_MARGIN = Screen.height - 1;
        currentTopMargin = HIDDING_MARGIN;
        // Page messages are JSON with type and output; only LINK_SUCCESS is acted on, and parse
        // errors are logged rather than thrown.
        webViewObject.Init((msg) => {
            try {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
                var callbackdata = JsonConvert.DeserializeObject<WebViewCallbackData>(msg);
                if (callbackdata.type == "LINK_SUCCESS") {
                    var data = JsonConvert.DeserializeObject<UserXPTData>(callbackdata.output);
                    
                    // Saved under the same key that XPTManager.Awake loads; assigning userXPTData
                    // then hides the login and register buttons.
                    SaveGame.Save("UserXPTData", data);

                    XPTManager.instance.userXPTData = data;
                    // if it's login then close
                    if (webViewUsage == WebViewUsage.LOGIN) {
                        Hide();
                    }
                }
            } catch (Exception e) { Debug.Log(e); }
        }, false, "", 
        (msg) => {
            Debug.Log(string.Format("CallOnError[{0}]", msg));
        }, null, (msg) => {
            // Runs after each page load: when a #code element exists, its text is sent to the
            // message callback above as LINK_SUCCESS output.
            webViewObject.EvaluateJS(@"
					if (document.querySelector('#code') != null) {
						Unity.call(JSON.stringify({output: document.querySelector('#code').innerText, type: 'LINK_SUCCESS'}));
					}
				");
        }, false, (msg) => {
            Debug.Log(string.Format("CallOnStarted[{0}]", msg));
        });
        // Starts pushed down so the web view stays hidden until Show animates it up.
        webViewObject.SetMargins(0, HIDDING_MARGIN, 0, 0);
        yield break;
    }

    async public void ShowLogin() {
        await new WaitForUpdate();
        XPTManager.instance.XPTWebViewController.gameObject.SetActive(true);
        webViewUsage = WebViewUsage.LOGIN;
        webViewObject.LoadURL(XPTManager.instance.BASE_URL + "/binding");
        Show();
    }

    async public void ShowRegister() {
        await new WaitForUpdate();
        XPTManager.instance.XPTWebViewController.gameObject.SetActive(true);
        webViewUsage = WebViewUsage.LOGIN;
        webViewObject.LoadURL(XPTManager.instance.BASE_URL + "/binding?create=1");
        Show();
    }

    async public Task ShowReward(int score) {
        await new WaitForUpdate();
        XPTManager.instance.XPTWebViewController.gameObject.SetActive(true);
        Debug.Log("Show Reward");
        var userData = XPTManager.instance.userXPTData;
        webViewUsage = WebViewUsage.REWARD;
        // Without a saved user this is empty, so the URL ends in a bare '?'.
        string tokenQueryString = userData == null ? "" : ("token=" + userData.token);

        // Generate Token
        var token = new JWT.Builder.JwtBuilder()
            .WithAlgorithm(new JWT.Algorithms.HMACSHA256Algorithm())
            .WithSecret("YOUR_JWT_SECRET")
            .AddClaim("game_id", XPTManager.instance.GAME_ID)
            .AddClaim("game_version", XPTManager.instance.GAME_VERSION)
            .AddClaim("score", score)
            .AddClaim("client_request_id", Guid.NewGuid().ToString().Replace("-", ""))
            .AddClaim("expires_at", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600L)
        ;

        // The signed token carries game id, version, score, a dash-free random request id and an
        // expiry 600 seconds after now, and it becomes a path segment.
        webViewObject.LoadURL(XPTManager.instance.BASE_URL + "/fortune/" + token.Build() + "?" + tokenQueryString);
        Show();
    }

    private void Show() {
        webViewObject.SetVisibility(true);
        
        gameObject.Tween(gameObject.GetInstanceID(), currentTopMargin, TOP_PADDING, 0.6f, TweenScaleFunctions.CubicEaseInOut, (ITween<float> f) => {
            currentTopMargin = (int) f.CurrentValue;
            // With scaleFactor 0.5 the padding is 240, so margins stop following once the tween
            // falls to 240, leaving the web view top near 480.
            if (f.CurrentValue > WEBVIEW_TO_PANEL_PADDING) {
                webViewObject.SetMargins(0, (int)f.CurrentValue + WEBVIEW_TO_PANEL_PADDING, 0, 0);
            }
            // Alpha peaks at 0.6, and input is enabled only after the slide completes.
            canvasGroup.alpha = f.CurrentProgress * 0.6f;
        }, (ITween<float> t) => {
            // completion 
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        });
    }

    public void Hide() {
        // Starts from currentTopMargin, so a hide that interrupts a show animates from wherever
        // the panel currently is.
        gameObject.Tween(gameObject.GetInstanceID(), currentTopMargin, HIDDING_MARGIN, 0.6f, TweenScaleFunctions.CubicEaseInOut, (ITween<float> f) => {
            currentTopMargin = (int) f.CurrentValue;
            webViewObject.SetMargins(0, (int)f.CurrentValue + WEBVIEW_TO_PANEL_PADDING, 0, 0);

            canvasGroup.alpha = (1f - f.CurrentProgress) * 0.6f;
        }, (ITween<float> t) => {
            // completion 
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            // The page is blanked and the view hidden only after the slide ends, so it stays
            // visible while the panel moves down.
            webViewObject.LoadURL("about:blank");
            webViewObject.SetVisibility(false);
        });
    }

    /// <summary>
    /// Writes each MD5 byte of the UTF-8 input as two lowercase hex digits, giving 32 characters.
    /// </summary>
    private static string GetMD5Hash(string input) {

        byte[] reqStrbytes = MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
        StringBuilder strsb = new StringBuilder();
        for (int i = 0; i < reqStrbytes.Length; i++) {
            strsb.Append(reqStrbytes[i].ToString("x2"));
        }
        return strsb.ToString();

    }
}
/// <summary>
/// Type selects the action, and output holds a JSON string that is parsed as UserXPTData.
/// </summary>
public class WebViewCallbackData {
    public string type;
    public string output;
}
