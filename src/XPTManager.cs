using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using BayatGames.SaveGameFree;
using Newtonsoft.Json;
using UnityEngine.Networking;
using System.Collections.Generic;

public class XPTManager : MonoBehaviour {

    public static XPTManager instance;
    public XPTWebViewController XPTWebViewController;

    private UserXPTData _userXPTData;

    // ============ SETTINGS ============ //
    
    public string ANDROID_GAME_ID;
    public string IOS_GAME_ID;
#if UNITY_IOS
    public string GAME_ID { get { return IOS_GAME_ID; }}
#else
    public string GAME_ID { get { return ANDROID_GAME_ID; }}
#endif
    
    public int GAME_VERSION = 1;

    [HideInInspector]
    public string BASE_URL = "https://dev-api2.rewards-host.example";

    public UserXPTData userXPTData {
        get {
            return _userXPTData;
        }
        set {
            _userXPTData = value;
            var isActive = value == null;
            if (loginButton != null) {
                loginButton.SetActive(isActive);
            }
            if (registerButton != null) {
                registerButton.SetActive(isActive);
            }
        }
    }

    public GameObject loginButton;
    public GameObject registerButton;

    void Awake() {
        if (instance == null) {
            try {
                if (SaveGame.Exists("UserXPTData")) {
                    userXPTData = SaveGame.Load<UserXPTData>("UserXPTData");
                }
            } catch (Exception e) { Debug.Log(e); }
            
            instance = this;
            DontDestroyOnLoad(instance);
        } else {
            Destroy(gameObject);
        }
        RequestRewardScore();
    }
    
    static public int rewardScore = -1;
    public void RequestRewardScore(Action cb = null) {
        var r = UnityWebRequest.Get(BASE_URL + "/base-scores");
        r.SendWebRequest().completed += (AsyncOperation w) => {
            if (w.isDone) {
                Debug.Log(r.downloadHandler.text);
                try {
                    rewardScore = JsonConvert.DeserializeObject<Dictionary<string, int>>(r.downloadHandler.text)[GAME_ID];
                } catch (Exception e) { Debug.Log(e); }
                if (cb != null) {
                    cb();
                }
            }
        };
    }
}

public class UserXPTData {
    public string id;
    public string email;
    public long created_at;
    public string token;
}
