/*
 * Runs xUnit checks on the scene that Player.BuildScene wires up, advancing time by calling
 * Engine.Frame directly. The constructor gives every test a clean start: it clears the manager
 * singleton and the object list, and points Application.persistentDataPath at a new temporary
 * directory. The tests cover the ring's turning and pausing, loading the base score over HTTP,
 * restoring a saved account, opening the login, register and reward pages, and a page message that
 * closes the panel.
 */
using System.Net;
using BayatGames.SaveGameFree;
using JWT.Algorithms;
using JWT.Builder;
using UnityEngine;
using Xunit;

public class Tests {
    public Tests() {
        XPTManager.instance = null;
        Engine.objects.Clear();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    /// <summary>
    /// Sixty frames at the stub's fixed 1/60 s step make one simulated second.
    /// </summary>
    static void Second() {
        for (int i = 0; i < 60; i++) Engine.Frame();
    }

    static XPTManager Scene(string baseUrl = "http://127.0.0.1:1") {
        var manager = Player.BuildScene(baseUrl, "g1");
        Second();
        return manager;
    }

    [Fact]
    public void RingTurnsByItsSpeedUntilItsObjectIsOff() {
        var ring = new GameObject();
        ring.AddComponent<SimpleRing>().rotateSpeed = 90f;
        Second();
        // At 90 degrees a second, one second should give about 90; the range allows for float
        // drift.
        Assert.InRange(ring.transform.zAngle, 88f, 92f);
        ring.SetActive(false);
        var angle = ring.transform.zAngle;
        Second();
        Assert.Equal(angle, ring.transform.zAngle);
        ring.SetActive(true);
        Second();
        Assert.InRange(ring.transform.zAngle - angle, 88f, 92f);
    }

    [Fact]
    public void BaseScoreIsTheGamesEntryFromTheServer() {
        var ran = false;
        // With the default URL the request fails, yet the callback is still expected to run.
        Scene().RequestRewardScore(() => ran = true);
        Second();
        Assert.True(ran);
        var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:8765/base-scores/");
        server.Start();
        // Answers only the first request, with scores for two games.
        server.GetContextAsync().ContinueWith(t => t.Result.Response.Close("{\"g0\": 3, \"g1\": 7}"u8.ToArray(), false));
        Scene("http://127.0.0.1:8765");
        // BuildScene is given "g1" as the game id, so that game's entry, 7, is expected.
        Assert.Equal(7, XPTManager.rewardScore);
    }

    [Fact]
    public void SavedAccountIsRestoredAndHidesTheButtons() {
        var manager = Scene();
        Assert.True(manager.loginButton.activeSelf && manager.registerButton.activeSelf);
        SaveGame.Save("UserXPTData", new UserXPTData { token = "t9" });
        // Clearing the singleton lets the next scene build a new manager, which the test expects
        // to pick up the save.
        XPTManager.instance = null;
        manager = Scene();
        Assert.Equal("t9", manager.userXPTData.token);
        Assert.False(manager.loginButton.activeSelf || manager.registerButton.activeSelf);
    }

    [Fact]
    public void LoginAndRegisterOpenTheirPagesAndALinkMessageClosesThePanel() {
        var manager = Scene();
        var panel = manager.XPTWebViewController;
        var web = panel.webViewObject;
        var group = panel.GetComponent<CanvasGroup>();
        panel.ShowRegister();
        Second();
        Assert.Equal("http://127.0.0.1:1/binding?create=1", web.url);
        panel.ShowLogin();
        Second();
        Assert.Equal("http://127.0.0.1:1/binding", web.url);
        Assert.True(web.visible && group.interactable);
        Assert.InRange(web.topMargin, 121, 300);
        Assert.Equal(0.6f, group.alpha, 3);
        // A message that is not JSON must leave the panel open and the buttons shown.
        web.CallFromJS("not json");
        Second();
        Assert.True(web.visible && manager.loginButton.activeSelf);
        // The output field is itself a JSON string that holds the account data.
        web.CallFromJS("{\"type\": \"LINK_SUCCESS\", \"output\": \"{\\\"token\\\": \\\"t9\\\"}\"}");
        Second();
        Assert.Equal("t9", SaveGame.Load<UserXPTData>("UserXPTData").token);
        Assert.False(manager.loginButton.activeSelf || manager.registerButton.activeSelf);
        Assert.Equal("about:blank", web.url);
        Assert.False(web.visible || group.interactable);
    }

    [Fact]
    public void RewardPageCarriesASignedTokenAndTheAccountsToken() {
        var manager = Scene();
        manager.userXPTData = new UserXPTData { token = "t9" };
        _ = manager.XPTWebViewController.ShowReward(42);
        Second();
        // Splitting on '/' and '?' puts the query last and the final path segment, the signed
        // token, just before it.
        var url = manager.XPTWebViewController.webViewObject.url.Split('/', '?');
        Assert.Equal("token=t9", url[^1]);
        var claims = new JwtBuilder().WithAlgorithm(new HMACSHA256Algorithm()).WithSecret("YOUR_JWT_SECRET").MustVerifySignature().Decode<Dictionary<string, object>>(url[^2]);
        Assert.Equal("g1", claims["game_id"]);
        Assert.Equal(42L, claims["score"]);
    }
}
