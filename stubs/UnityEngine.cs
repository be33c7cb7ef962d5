// Stand-in for the Unity engine: the members the scripts use, and a frame loop.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public int GetInstanceID() => GetHashCode();
        /// <summary>
        /// Removes a GameObject from the frame loop at once and does nothing for a component,
        /// whereas Unity destroys at the end of the frame and can destroy single components.
        /// </summary>
        public static void Destroy(Object o) => Engine.objects.Remove(o as GameObject);
        public static void DontDestroyOnLoad(Object o) { }
    }

    public class GameObject : Object {
        public bool activeSelf = true;
        public Transform transform;
        public List<Component> components = new();

        public GameObject() {
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Unity calls Awake and OnEnable inside AddComponent on an active object; here they wait
        /// for the next Engine.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) {
            if (value == activeSelf) return;
            activeSelf = value;
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Engine.Send(b, value ? "OnEnable" : "OnDisable");
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { internal bool awoken; }

    public class Transform : Component { public float zAngle; }

    public class RectTransform : Transform { }

    public class Canvas : Component { public float scaleFactor = 1f; }

    public class CanvasGroup : Component {
        public float alpha;
        public bool interactable, blocksRaycasts;
    }

    public class HideInInspector : Attribute { }

    public class AsyncOperation {
        public bool isDone;
        public Action<AsyncOperation> completed;
    }

    public static class Debug { public static void Log(object message) => Console.Error.WriteLine(message); }

    public static class Screen { public static int height = 1920; }

    public static class Application {
        public static int targetFrameRate;
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "XPT");
    }

    /// <summary>
    /// Fixed at 1/60 s on every frame, where Unity measures the real time between frames.
    /// </summary>
    public static class Time { public static float deltaTime = 1f / 60; }

    public class Engine : SynchronizationContext {
        public static List<GameObject> objects = new();
        public static ConcurrentQueue<Action> posted = new();
        static Engine main = new();

        public override void Post(SendOrPostCallback d, object state) => posted.Enqueue(() => d(state));

        static void Run(Action a) {
            try { a(); } catch (Exception e) { Debug.Log(e); }
        }

        public static void Send(MonoBehaviour b, string message) {
            var m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) Run(() => (m.Invoke(b, null) as IEnumerator)?.MoveNext());
        }

        static void Each(Action<MonoBehaviour> a) {
            foreach (var b in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())) {
                if (b.gameObject.activeSelf) a(b);
            }
        }

        public static void Frame() {
            SetSynchronizationContext(main);
            Each(b => {
                if (b.awoken) return;
                b.awoken = true;
                Send(b, "Awake");
                Send(b, "OnEnable");
                Send(b, "Start");
            });
            Each(b => { if (b.awoken) Send(b, "Update"); });
            for (var n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Run(a);
            Thread.Sleep((int) (Time.deltaTime * 1000));
        }
    }
}

namespace UnityEngine.UI { }

namespace UnityEngine.Networking {
    public class DownloadHandler { public string text = ""; }

    public class UnityWebRequest {
        static HttpClient client = new();
        string url;
        public DownloadHandler downloadHandler = new();

        public static UnityWebRequest Get(string url) => new UnityWebRequest { url = url };

        public AsyncOperation SendWebRequest() {
            var op = new AsyncOperation();
            client.GetStringAsync(url).ContinueWith(t => Engine.posted.Enqueue(() => {
                // A failed request is only logged and leaves text empty, while Unity also records
                // an error and result on the request.
                if (t.IsFaulted) Debug.Log(t.Exception.InnerException); else downloadHandler.text = t.Result;
                op.isDone = true;
                op.completed?.Invoke(op);
            }));
            return op;
        }
    }
}
