// Replacement for the EGTween tween library: only what SimpleRing calls.
using System.Collections;
using UnityEngine;

public class EGTween : MonoBehaviour {
    public enum EaseType { linear }
    public enum LoopType { loop }

    Hashtable args;

    public static Hashtable Hash(params object[] args) {
        var hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void Init(GameObject target) { }

    public static void RotateBy(GameObject target, Hashtable args) {
        target.AddComponent<EGTween>().args = args;
    }

    public static void Stop(GameObject target) {
        target.components.RemoveAll(c => c is EGTween);
    }

    // Linear and looping: turns at "speed" degrees a second in the direction of "z".
    void Update() {
        transform.zAngle += Math.Sign((float) args["z"]) * (float) args["speed"] * Time.deltaTime;
    }
}
