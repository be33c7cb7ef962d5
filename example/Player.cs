// The start: builds the scene as its scene file would, then takes the player's taps from standard input.
using UnityEngine;

/// <summary>
/// No frame runs here, so the new components' Awake, OnEnable and Start wait for the next
/// Engine.Frame; the panel's CanvasGroup is the one Main later reads alpha from.
/// </summary>
public static class Player {
    public static XPTManager BuildScene(string baseUrl, string gameId) {
        var panel = new GameObject();
        panel.AddComponent<RectTransform>();
        panel.AddComponent<CanvasGroup>();
        var controller = panel.AddComponent<XPTWebViewController>();
        controller.currentCanvas = new GameObject().AddComponent<Canvas>();
        controller.webViewObject = new GameObject().AddComponent<WebViewObject>();
        var manager = new GameObject().AddComponent<XPTManager>();
        manager.BASE_URL = baseUrl;
        manager.ANDROID_GAME_ID = gameId;
        manager.XPTWebViewController = controller;
        manager.loginButton = new GameObject();
        manager.registerButton = new GameObject();
        return manager;
    }

    public static void Main(string[] args) {
        // Expects the base URL first, then the game id; fewer arguments throw.
        var manager = BuildScene(args[0], args[1]);
        var panel = manager.XPTWebViewController;
        var web = panel.webViewObject;
        var ring = new GameObject();
        ring.AddComponent<SimpleRing>();
        // Starting from an empty line makes the first pass only run frames and print the initial
        // state; a null at the end of input stops the loop.
        for (var line = ""; line != null; line = Console.ReadLine()) {
            if (line == "login") panel.ShowLogin();
            else if (line == "register") panel.ShowRegister();
            else if (line.StartsWith("reward ")) _ = panel.ShowReward(int.Parse(line[7..]));
            else if (line == "hide") panel.Hide();
            else if (line == "ring") ring.SetActive(!ring.activeSelf);
            else if (line != "") web.CallFromJS(line);
            // Sixty frames of the fixed 1/60 s step advance one simulated second.
            for (int i = 0; i < 60; i++) Engine.Frame();
            Console.WriteLine($"url={web.url} visible={web.visible} top={web.topMargin} alpha={panel.GetComponent<CanvasGroup>().alpha} " +
                $"login={manager.loginButton.activeSelf} register={manager.registerButton.activeSelf} score={XPTManager.rewardScore} ring={ring.transform.zAngle}");
        }
    }
}
