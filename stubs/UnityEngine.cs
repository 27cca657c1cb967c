// Stand-in for the Unity engine, which can't be had here: the objects, life cycle, frames,
// coroutines, PlayerPrefs, Social (never signed in) and Unity Analytics (prints what it is sent) as
// the game's scripts call them, behaving as Unity does where the scripts rely on it. Host is the
// stand-in's own driver: it runs frames as Unity's player loop.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (a || b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// This stub takes only a GameObject, so a component passed here fails the cast, unlike
        /// Unity, which clones the component's whole GameObject and returns the copied component.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject copy = ((GameObject)original).Clone(null);
            if (copy.activeInHierarchy) copy.AwakeTree();
            return copy;
        }

        /// <summary>
        /// Destroys at once and only whole GameObjects, unlike Unity, which defers destruction to
        /// the end of the frame and can destroy a single component.
        /// </summary>
        public static void Destroy(Object obj) => ((GameObject)obj).DestroyTree();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) =>
            Host.objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type)).FirstOrDefault(c => c);
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;
        bool active = true;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Host.objects.Add(this);
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is ever called in this stub, unlike Unity, which calls them
        /// when an object or behaviour is activated or deactivated.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy) AwakeTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = Attach(type);
            if (activeInHierarchy) Host.Awake(c);
            return c;
        }

        Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            return GetComponent(type) ?? transform.children
                .Select(child => child.gameObject.GetComponentInChildren(type, includeInactive)).FirstOrDefault(c => c);
        }

        internal void AwakeTree()
        {
            foreach (Component c in components.ToArray()) Host.Awake(c);
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.AwakeTree();
        }

        internal GameObject Clone(Transform parent)
        {
            // MemberwiseClone copies fields shallowly, so a cloned component's references, such as
            // BikeController.characterRagdoll or an array, still point at the original's objects,
            // unlike Unity, which copies serialized fields and points references inside the copied
            // hierarchy at the copies.
            var copy = (GameObject)MemberwiseClone();
            copy.asset = false;
            if (parent == null) copy.name += "(Clone)";
            copy.components = components.Select(c => c.CopyTo(copy)).ToList();
            copy.transform = (Transform)copy.components[0];
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            Host.objects.Add(copy);
            foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
            return copy;
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in components)
            {
                if (c.awoken) Host.Call(c, "OnDestroy");
                c.destroyed = true;
            }
            destroyed = true;
            transform.parent = null;
            Host.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            c.awoken = c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Host.Call(this, methodName));
        public void Invoke(string methodName, float time) => StartCoroutine(Host.Delay(this, methodName, time));
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // Setting parent keeps localPosition, so the world position moves, unlike Unity's
                // parent setter, which keeps the world position and adjusts the local one.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            // World position is the plain sum of local positions and ignores the parents'
            // localScale, unlike Unity, where parent scale and rotation apply.
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta, offsetMin, offsetMax;
    }

    /// <summary>
    /// The stand-in's player loop. Frame() runs one frame: pending Starts, Updates, then coroutines
    /// and Invokes. Reset() empties the world for a new start.
    /// </summary>
    public static class Host
    {
        public const float frameTime = 0.025f;
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Component> pendingStart = new List<Component>();
        static List<Routine> routines = new List<Routine>();

        class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal double waited;
        }

        public static void Frame()
        {
            Time.deltaTime = frameTime * Time.timeScale;
            // Real time advances by a fixed 0.025 s a frame, unlike Unity's realtimeSinceStartup,
            // which follows the wall clock.
            Time.realtimeSinceStartup += frameTime;
            // A coroutine started during this frame's Updates first resumes in the next frame.
            Routine[] running = routines.ToArray();
            foreach (Component c in pendingStart.ToArray().Where(Live))
            {
                pendingStart.Remove(c);
                c.started = true;
                Call(c, "Start");
            }
            foreach (Component c in objects.ToArray().SelectMany(go => go.components.ToArray()))
                if (c.started && Live(c)) Call(c, "Update");
            foreach (Routine r in running)
                if (!r.owner || !r.owner.gameObject.activeInHierarchy || (Ready(r) && !Step(r))) routines.Remove(r);
            Input.down.Clear();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) go.DestroyTree();
            pendingStart.Clear();
            routines.Clear();
            Time.timeScale = 1;
            Time.realtimeSinceStartup = 0;
            Application.Reset();
            Resources.prefabs.Clear();
            Everyplay.supported = true;
            Everyplay.recording = Everyplay.paused = false;
            StartApp.StartAppWrapper.loaded = false;
            StoreControl.noAd = StoreControl.unlimitedTry = false;
            UIButton.current = null;
        }

        static bool Live(Component c) => c && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
            if (c is Behaviour) pendingStart.Add(c);
        }

        internal static object Call(object target, string method)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
        }

        internal static IEnumerator Delay(MonoBehaviour owner, string method, float time)
        {
            yield return new WaitForSeconds(time);
            Call(owner, method);
        }

        static bool Step(Routine r)
        {
            r.waited = 0;
            try
            {
                return r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// A yielded WaitForEndOfFrame falls to the default and resumes in the next frame, unlike
        /// Unity, which resumes it at the end of the same frame.
        /// </summary>
        static bool Ready(Routine r) => r.body.Current switch
        {
            WaitForSeconds w => (r.waited += Time.deltaTime) >= w.seconds,
            WWW w => w.isDone,
            AsyncOperation a => a.isDone,
            _ => true
        };
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        /// <summary>
        /// Always done at once, unlike Unity's asynchronous operations, which complete over later
        /// frames.
        /// </summary>
        public bool isDone => true;
    }

    /// <summary>
    /// PlayerPrefs in a file in the working folder, so that a second start sees what the first saved.
    /// </summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.json";
        static readonly Dictionary<string, object> prefs = Load();

        static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            if (File.Exists(file))
                foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                    loaded[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
            return loaded;
        }

        static void Set(string key, object value)
        {
            prefs[key] = value;
            // Each set rewrites the file at once, unlike Unity, which writes PlayerPrefs on Save
            // or on quit.
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => prefs.ContainsKey(key);

        public static void DeleteAll()
        {
            prefs.Clear();
            File.Delete(file);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static readonly List<string> scenes = new List<string> { "StartScene" };

        public static NetworkReachability internetReachability { get; set; }
        public static RuntimePlatform platform { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
        public static string loadedLevelName { get; private set; }
        public static int loadedLevel => scenes.IndexOf(loadedLevelName);
        /// <summary>Stand-in only: Quit was called, so the host ends the run.</summary>
        public static bool quitRequested { get; private set; }

        static Application() => Reset();

        internal static void Reset()
        {
            logMessageReceived = null;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            platform = RuntimePlatform.LinuxPlayer;
            systemLanguage = SystemLanguage.English;
            loadedLevelName = scenes[0];
            quitRequested = false;
        }

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            // Listeners always get an empty stack trace, unlike Unity, which passes the real one.
            logMessageReceived?.Invoke(message, string.Empty, type);
        }

        public static void OpenURL(string url) => Debug.Log("[Browser] open " + url);

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("[Application] Quit");
        }

        public static void LoadLevel(int index) => LoadLevel(scenes[index]);

        /// <summary>
        /// Only records the name and prints; no object is destroyed or built, and unknown names are
        /// added, unlike Unity, which replaces the scene's objects and rejects scenes missing from
        /// the build.
        /// </summary>
        public static void LoadLevel(string name)
        {
            if (!scenes.Contains(name)) scenes.Add(name);
            loadedLevelName = name;
            Debug.Log("[Application] load scene " + name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            return new AsyncOperation();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message + string.Empty, LogType.Log);
        public static void LogError(object message) => Application.Log(message + string.Empty, LogType.Error);
        public static void LogException(Exception exception) => Application.Log(exception.GetType().Name + ": " + exception.Message, LogType.Exception);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// The result never reaches max, unlike Unity's float Range, which includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>Stand-in only: the key is down for the next frame.</summary>
        public static void Press(KeyCode key) => down.Add(key);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static Object Load(string path) => prefabs.GetValueOrDefault(path);

        /// <summary>Stand-in only: the host registers a prefab; it leaves the scene, its clones don't.</summary>
        public static void Register(string path, GameObject prefab)
        {
            prefab.asset = true;
            prefabs[path] = prefab;
        }
    }

    public class WWW
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task<byte[]> fetch;

        public WWW(string url)
        {
            fetch = url.StartsWith("file://") ? Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath)) : http.GetByteArrayAsync(url);
        }

        /// <summary>
        /// Frames here run faster than real time, so a frame that asks waits for the fetch to end.
        /// </summary>
        public bool isDone => ((IAsyncResult)fetch).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10));
        public string error => fetch.IsFaulted ? fetch.Exception.InnerException.Message : null;
        public string text => fetch.IsCompletedSuccessfully ? Encoding.UTF8.GetString(fetch.Result) : string.Empty;
        public Texture2D texture => new Texture2D(fetch.IsCompletedSuccessfully ? fetch.Result : null);
    }

    public class Texture2D : Object
    {
        // An 8x8 blank PNG: what bytes that are no PNG give, as in Unity.
        static readonly byte[] blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAYAAADED76LAAAADUlEQVR42mNgGAUgAAABCAABXbcZDQAAAABJRU5ErkJggg==");
        readonly byte[] png;

        internal Texture2D(byte[] data)
        {
            png = data != null && data.Length > 24 && data.Take(4).SequenceEqual(blank.Take(4)) ? data : blank;
        }

        public int width => BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16));
        public int height => BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
        public byte[] EncodeToPNG() => png;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying never turns false, since no clip plays out, so only the first Play prints; in
        /// Unity, Play restarts the clip and isPlaying clears when it ends.
        /// </summary>
        public void Play()
        {
            if (!isPlaying) Debug.Log("[Audio] play " + name);
            isPlaying = true;
        }
    }

    public static class Social
    {
        public static SocialPlatforms.LocalUser localUser { get; } = new SocialPlatforms.LocalUser();
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float this[int index] => index == 0 ? x : y;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor, LinuxPlayer }
    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }
    public enum LogType { Error, Exception, Log }
    public enum KeyCode { Escape }
    public enum RenderMode { ScreenSpaceOverlay }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated => false;
    }

    public interface IAchievement
    {
        bool completed { get; }
        string id { get; }
    }
}

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static void StartSDK(string projectId) => Debug.Log("[UnityAnalytics] StartSDK " + projectId);

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("[UnityAnalytics] CustomEvent " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
    }
}
