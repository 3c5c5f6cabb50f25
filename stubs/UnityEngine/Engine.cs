// Stand-in for the Unity engine's player loop: frames on game time, messages, coroutines, scenes,
// Resources, PlayerPrefs, WWW, Time, Input, Screen, Application and Debug. Engine is the part the
// host program drives: it registers scene builders and prefabs, runs frames and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
        public bool loaded;
    }

    public static class Engine
    {
        /// <summary>Builds the named scene's objects; called with the new scene as the target.</summary>
        public static Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        /// <summary>Builds a prefab the first time Resources.Load asks for it.</summary>
        public static Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        /// <summary>Where log lines go.</summary>
        public static Action<string> Log = Console.WriteLine;

        internal static List<GameObject> AllObjects = new List<GameObject>();
        internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneData ActiveSceneData;
        static SceneData target;
        static bool targetSet;
        /// <summary>The scene new objects go to: the one being built, none for a prefab, else the active one.</summary>
        internal static SceneData TargetScene { get { return targetSet ? target : ActiveSceneData; } }
        internal static T With<T>(SceneData s, Func<T> f)
        {
            SceneData ot = target; bool os = targetSet;
            target = s; targetSet = true;
            try { return f(); }
            finally { target = ot; targetSet = os; }
        }
        internal static Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        internal static List<Timed> Invokes = new List<Timed>();
        static List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        static List<Action> pendingLoads = new List<Action>();
        internal static int frame;

        internal class Timed
        {
            public MonoBehaviour target; public string method; public double time;
            public Timed(MonoBehaviour t, string m, double at) { target = t; method = m; time = at; }
        }

        /// <summary>Destroys everything, as the engine does when it quits, and clears all state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllObjects.Where(g => g.transform.parent == null && g.IsLive).ToList()) DestroyNow(go);
            AllObjects.Clear(); Behaviours.Clear(); Scenes.Clear(); Prefabs.Clear(); Invokes.Clear();
            destroyQueue.Clear(); pendingLoads.Clear();
            ActiveSceneData = null; target = null; targetSet = false;
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            Time.Reset();
            Input.Reset();
            SceneManager.sceneLoaded = null;
            PlayerPrefs.Load();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return AllObjects.Where(g => g.IsLive && g.scene.loaded).ToList();
        }

        /// <summary>The root objects of every loaded scene, in the order they were made.</summary>
        public static GameObject[] Roots()
        {
            return LiveObjects().Where(g => g.transform.parent == null).ToArray();
        }

        internal static GameObject GetPrefab(string name)
        {
            if (Prefabs.TryGetValue(name, out GameObject p) && p) return p;
            if (!PrefabBuilders.TryGetValue(name, out Func<GameObject> build)) return null;
            p = With(null, build);
            p.name = name.Split('/').Last();
            Prefabs[name] = p;
            return p;
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return messageCache[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        /// <summary>Wakes an object that has become active, with its active children.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.IsLive || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) Awaken(c);
            foreach (Transform t in go.transform.children.ToList()) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToList())
                if (t.gameObject.m_Active) Deactivate(t.gameObject);
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.m_Enabled) Send(mb, "OnDisable");
                }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add((obj, Time.time + t));
        }

        /// <summary>
        /// A Transform passed here is only marked destroyed and stays on its object, while Unity
        /// refuses to destroy a Transform and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy && go.IsLive;
                foreach (Transform t in go.transform.children.ToList()) DestroyNow(t.gameObject);
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb && go.IsLive)
                    {
                        mb.StopAllCoroutines();
                        if (active && mb.awoken && mb.m_Enabled) Send(mb, "OnDisable");
                        if (mb.awoken) Send(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                    if (c is MonoBehaviour b) Behaviours.Remove(b);
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                AllObjects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && c.gameObject.IsLive)
                {
                    mb.StopAllCoroutines();
                    if (mb.isActiveAndEnabled && mb.awoken) Send(mb, "OnDisable");
                    if (mb.awoken) Send(mb, "OnDestroy");
                    Behaviours.Remove(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---- scenes ----
        internal static SceneData NewScene(string name)
        {
            SceneData s = new SceneData { name = name, loaded = false };
            return s;
        }

        internal static void BuildScene(SceneData s, bool single)
        {
            if (!SceneBuilders.TryGetValue(s.name, out Action build))
            {
                Debug.LogError("Scene '" + s.name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (single)
            {
                foreach (SceneData old in Scenes.ToList()) UnloadNow(old);
            }
            Scenes.Add(s);
            if (single || ActiveSceneData == null) ActiveSceneData = s;
            With(s, () => { build(); return 0; });
            s.loaded = true;
            foreach (GameObject go in AllObjects.Where(g => g.scene == s && g.transform.parent == null).ToList()) Activate(go);
            SceneManager.sceneLoaded?.Invoke(new Scene(s), single ? LoadSceneMode.Single : LoadSceneMode.Additive);
        }

        internal static void UnloadNow(SceneData s)
        {
            foreach (GameObject go in AllObjects.Where(g => g.scene == s && g.transform.parent == null && g.IsLive).ToList()) DestroyNow(go);
            s.loaded = false;
            Scenes.Remove(s);
            if (ActiveSceneData == s) ActiveSceneData = Scenes.FirstOrDefault();
        }

        internal static void QueueLoad(Action a) { pendingLoads.Add(a); }

        // ---- frames ----
        /// <summary>Runs one frame: one fixed step, then Update, coroutines, end of frame. As in Unity, what is created
        /// during the frame gets Start before the frame's end.</summary>
        public static void Frame()
        {
            foreach (Action a in pendingLoads.ToList()) { pendingLoads.Remove(a); a(); }
            RunStarts();
            Time.Advance();
            // Exactly one FixedUpdate pass runs per frame, on the same fixed step as the frame
            // itself, whereas Unity runs zero or more fixed steps per frame to keep pace with real
            // time.
            foreach (MonoBehaviour mb in Behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
            Resume(Coroutine.Wait.FixedUpdate);
            RunStarts();
            foreach (MonoBehaviour mb in Behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            Resume(Coroutine.Wait.Frame);
            foreach (Timed t in Invokes.Where(i => i.time <= Time.time).ToList())
            {
                Invokes.Remove(t);
                if (t.target && t.target.isActiveAndEnabled)
                {
                    MethodInfo m = t.target.GetType().GetMethod(t.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    try { m?.Invoke(t.target, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
            RunStarts();
            Resume(Coroutine.Wait.EndOfFrame);
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time + 1e-6).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            frame++;
        }

        /// <summary>Runs frames until the given game seconds have passed.</summary>
        public static void Run(float seconds)
        {
            double end = Time.time + seconds - 1e-6;
            do Frame(); while (Time.time < end);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> todo = Behaviours.Where(mb => !mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled).ToList();
                if (todo.Count == 0) return;
                foreach (MonoBehaviour mb in todo)
                {
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        static void Resume(Coroutine.Wait phase)
        {
            foreach (MonoBehaviour mb in Behaviours.ToList())
                foreach (Coroutine co in mb.coroutines.ToList())
                    if (!co.done && co.Ready(phase)) co.Step();
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, FixedUpdate, EndOfFrame }
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        double until;
        int startFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready(Wait phase)
        {
            switch (waitFor)
            {
                case WaitForFixedUpdate _: return phase == Wait.FixedUpdate;
                case WaitForEndOfFrame _: return phase == Wait.EndOfFrame;
                case WaitForSeconds _: return phase == Wait.Frame && Time.time >= until - 1e-6;
                case CustomYieldInstruction c: return phase == Wait.Frame && !c.keepWaiting;
                case Coroutine c: return phase == Wait.Frame && c.done;
                case AsyncOperation a: return phase == Wait.Frame && a.isDone;
                default: return phase == Wait.Frame && Engine.frame > startFrame;
            }
        }

        internal void Step()
        {
            while (true)
            {
                if (done || owner.destroyed) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitFor = y;
                startFrame = Engine.frame;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    /// <summary>Waits in game time, as every wait of this stand-in does.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.time + time; }
        public override bool keepWaiting { get { return Time.time < until - 1e-6; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        bool m_Allow = true;
        internal Action onAllow;
        public bool isDone { get { return m_Done; } }
        public bool allowSceneActivation
        {
            get { return m_Allow; }
            set { m_Allow = value; if (value && onAllow != null) { Action a = onAllow; onAllow = null; Engine.QueueLoad(a); } }
        }
    }

    public static class Time
    {
        static double t;
        /// <summary>
        /// Every frame advances time by this one fixed step, so deltaTime, unscaledDeltaTime and
        /// fixedDeltaTime are always 0.02 and there is no time scale; Unity measures deltaTime from
        /// real frame time and lets fixedDeltaTime be set.
        /// </summary>
        static float step = 0.02f;
        public static float time { get { return (float)t; } }
        public static float deltaTime { get { return step; } }
        public static float unscaledDeltaTime { get { return step; } }
        public static float fixedDeltaTime { get { return step; } }
        internal static void Advance() { t += step; }
        internal static void Reset() { t = 0; step = 0.02f; }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>Input as the host feeds it: the mouse position and touches of this frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static List<Touch> Touches = new List<Touch>();
        public static int touchCount { get { return Touches.Count; } }
        public static Touch GetTouch(int index) { return Touches[index]; }
        internal static void Reset() { mousePosition = Vector3.zero; Touches.Clear(); }
    }

    public static class Screen
    {
        static int[] Size()
        {
            string s = Environment.GetEnvironmentVariable("GAME_SCREEN");
            string[] p = string.IsNullOrEmpty(s) ? new string[0] : s.ToLowerInvariant().Split('x');
            // The size comes from GAME_SCREEN written as width x height, for example 1280x720
            // gives 1280 and 720, or else 1920 by 1080, and it is read again on every call; Unity
            // reports the real window or display size.
            return p.Length == 2 ? new[] { int.Parse(p[0]), int.Parse(p[1]) } : new[] { 1920, 1080 };
        }
        public static int width { get { return Size()[0]; } }
        public static int height { get { return Size()[1]; } }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Called by Quit; the host ends when it is called.</summary>
        public static Action OnQuit;
        /// <summary>
        /// Always LinuxPlayer, whatever machine the host runs on, unlike Unity, which reports the
        /// platform the player is actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Read from GAME_VERSION with 1.0 as the fallback, where Unity returns the version set in
        /// the player settings.
        /// </summary>
        public static string version { get { return Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0"; } }
        public static NetworkReachability internetReachability
        {
            // Only GAME_OFFLINE set to 1 decides this, while Unity asks the device's network
            // state.
            get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        /// <summary>
        /// Stored but never read here, since frames run only when the host calls Engine.Frame;
        /// Unity uses this value to cap the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Points to a folder beside the program's base directory, rather than inside the player's
        /// data folder as in Unity.
        /// </summary>
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// Only logs the address, while Unity hands it to the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); OnQuit?.Invoke(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogException(Exception exception)
        {
            string where = string.Join("\n", (exception.StackTrace ?? "").Split('\n').Where(l => l.Contains(" in ")));
            Engine.Log("Exception: " + exception.GetType().Name + ": " + exception.Message + "\n" + where);
        }
    }

    /// <summary>Keeps its keys in a JSON file named by GAME_PREFS (default: prefs.json beside the program).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        internal static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.Combine(AppContext.BaseDirectory, "prefs.json"); }
        }
        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// Each set writes the whole file at once, while Unity keeps changes in memory until Save
        /// is called or the player quits normally.
        /// </summary>
        public static void SetString(string key, string value) { values[key] = value; Save(); }
        public static void Save() { File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(values)); }
    }

    public static class JsonUtility
    {
        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
        };
        class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            /// <summary>
            /// Any public or [SerializeField] field of any type Newtonsoft handles is taken,
            /// dictionaries included and with no check for [Serializable] on nested types, whereas
            /// Unity's JsonUtility skips dictionaries and nested types that lack [Serializable].
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).Cast<MemberInfo>().ToList();
            }
        }
        public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings); }
        public static string ToJson(object obj) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj, settings); }
    }

    /// <summary>
    /// Reads a plain file path, or posts to an http(s) address. GAME_SERVER (e.g. http://127.0.0.1:5000)
    /// takes the place of the scheme and host of every http(s) address.
    /// </summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        System.Threading.Tasks.Task<(string text, string error)> task;
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            task = System.Threading.Tasks.Task.Run(() => Fetch(url, postData, headers));
        }
        static async System.Threading.Tasks.Task<(string, string)> Fetch(string url, byte[] body, Dictionary<string, string> headers)
        {
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    // As in Unity, a local file is read only through a file:// URL; a bare path is no URL.
                    if (!url.StartsWith("file://")) return (null, "<url> malformed");
                    string path = url.Substring(7);
                    return File.Exists(path) ? (File.ReadAllText(path), null) : (null, "Couldn't open file " + path);
                }
                string server = Environment.GetEnvironmentVariable("GAME_SERVER");
                if (!string.IsNullOrEmpty(server))
                {
                    Uri u = new Uri(url);
                    url = server.TrimEnd('/') + u.PathAndQuery;
                }
                HttpRequestMessage req = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (body != null) req.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                HttpResponseMessage res = await client.SendAsync(req);
                string text = await res.Content.ReadAsStringAsync();
                return res.IsSuccessStatusCode ? (text, null) : (text, ((int)res.StatusCode) + " " + res.ReasonPhrase);
            }
            catch (Exception e) { return (null, e.InnerException?.Message ?? e.Message); }
        }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting
        {
            get
            {
                // Game time stands still while a request is out, as a frame would wait on it.
                if (!task.IsCompleted) task.Wait(TimeSpan.FromSeconds(15));
                return !task.IsCompleted;
            }
        }
        public string text { get { return isDone ? task.Result.text ?? "" : ""; } }
        public string error { get { return isDone ? task.Result.error : null; } }
        /// <summary>
        /// Empty in this stub, so a request still under way keeps running; Unity's Dispose aborts
        /// the request and frees it.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name { get { return data?.name; } }
    }

    public static class SceneManager
    {
        public static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>As in Unity, the load happens at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.QueueLoad(() => Engine.BuildScene(Engine.NewScene(sceneName), true));
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.onAllow = () => { Engine.BuildScene(Engine.NewScene(sceneName), mode == LoadSceneMode.Single); op.m_Done = true; };
            // Activation is held until allowSceneActivation is true; set false before the next frame, it waits.
            Engine.QueueLoad(() => { if (op.allowSceneActivation && op.onAllow != null) { Action a = op.onAllow; op.onAllow = null; a(); } });
            return op;
        }
        /// <summary>
        /// Any scene is unloaded, even the only one left, which leaves no active scene, while Unity
        /// declines to unload the last loaded scene and returns null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueLoad(() => { if (scene.data != null) Engine.UnloadNow(scene.data); op.m_Done = true; });
            return op;
        }
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneData); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.Scenes.FirstOrDefault(s => s.name == name)); }
    }
}
