// Host-only API of the Unity stand-in (not Unity's): the world, the frame loop, scenes, assets and keys for the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Implemented by stand-in components that the host moves on each frame (NavMeshAgent, Animator, ...).</summary>
    internal interface IEngineUpdate
    {
        void EngineUpdate();
    }

    /// <summary>
    /// The stand-in's world and frame loop. The start (player/) and the tests use it to register scenes and
    /// assets, open a scene, press keys and step frames; the engine classes use it for lifecycle and timing.
    /// </summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Component> s_EngineComponents = new List<Component>();
        private static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, List<Object>> s_Labels = new Dictionary<string, List<Object>>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<(float time, Action action)> s_Scheduled = new List<(float, Action)>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_MethodCache = new Dictionary<(Type, string), MethodInfo>();
        private static int s_BuildDepth;
        private static int s_AssetDepth;
        private static float s_FixedAccumulator;
        private static (string name, AsyncOperation op)? s_PendingScene;
        private static Scene s_ActiveScene = new Scene("Untitled");

        /// <summary>Raised once a frame after the behaviours' Update (tweens and other stand-in packages run here).</summary>
        public static event Action FrameUpdate;

        /// <summary>Raised when the world is reset, so stand-in packages can drop their state.</summary>
        public static event Action WorldReset;

        /// <summary>Raised by Application.Quit.</summary>
        public static event Action QuitRequested;

        public static bool HasQuit { get; private set; }

        /// <summary>Exceptions thrown by the game's code during frames (logged, as Unity does, and counted).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        internal static bool CreatingAssets => s_AssetDepth > 0;

        internal static Scene ActiveSceneForNewObjects => s_ActiveScene;

        internal static Scene ActiveScene => s_ActiveScene;

        // ----- registration -----

        public static void RegisterScene(string name, Action builder) => s_SceneBuilders[name] = builder;

        public static bool HasScene(string name) => s_SceneBuilders.ContainsKey(name);

        public static void RegisterAsset(string key, Object asset) => s_Assets[key] = asset;

        public static void RegisterLabel(string label, Object asset)
        {
            if (!s_Labels.TryGetValue(label, out var list)) s_Labels[label] = list = new List<Object>();
            if (!list.Contains(asset)) list.Add(asset);
        }

        public static Object GetAsset(string key) => key != null && s_Assets.TryGetValue(key, out var a) ? a : null;

        public static IList<Object> GetLabel(string label) =>
            label != null && s_Labels.TryGetValue(label, out var list) ? list : (IList<Object>)Array.Empty<Object>();

        /// <summary>Runs build with lifecycle held back; afterwards the active objects it made get Awake and OnEnable.</summary>
        public static void Build(Action build)
        {
            s_BuildDepth++;
            try { build(); }
            finally { s_BuildDepth--; }
            if (s_BuildDepth == 0) RefreshAll();
        }

        /// <summary>Runs build so that every root object it creates is a prefab asset (never awake or updated).</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            s_AssetDepth++;
            s_BuildDepth++;
            try { return build(); }
            finally { s_AssetDepth--; s_BuildDepth--; }
        }

        internal static void BeginSuppress() => s_BuildDepth++;

        internal static void EndSuppress() => s_BuildDepth--;

        // ----- running -----

        /// <summary>Loads a registered scene at once (the start's first scene).</summary>
        public static void OpenScene(string name) => LoadSceneNow(name, null);

        public static void Step() => Step(FrameTime);

        /// <summary>Runs one frame: Start, FixedUpdate and physics, Update, coroutines, Invoke, LateUpdate, end of frame.</summary>
        public static void Step(float dt)
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            // Real time is simulated here: it advances by the same step as unscaled time instead
            // of reading a clock, so tests run the same however long the frame takes on the
            // machine.
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            RunStarts();

            s_FixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // No upper limit is placed on the catch-up, so a large dt runs as many fixed steps as
            // it takes to drain the accumulator; Unity caps the time fed to fixed steps in one
            // frame by Time.maximumDeltaTime.
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                CallAll("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Coroutines.Resume(Coroutines.Phase.FixedUpdate);
                Time.inFixedTimeStep = false;
            }
            Time.deltaTime = frameDelta;

            CallAll("Update");
            foreach (Component c in s_EngineComponents.ToArray())
                if (!c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled) && c.gameObject.activeInHierarchy)
                    Guard(((IEngineUpdate)c).EngineUpdate);
            Guard(() => FrameUpdate?.Invoke());
            Coroutines.Resume(Coroutines.Phase.Update);
            RunInvokes();
            CallAll("LateUpdate");
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            ProcessDestroyQueue();
            if (s_PendingScene.HasValue) ProcessSceneLoad();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of real (unscaled) time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !HasQuit; i++) Step();
        }

        /// <summary>Runs frames until the condition holds or the seconds run out; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = Mathf.RoundToInt(maxSeconds / FrameTime);
            for (int i = 0; i < frames && !HasQuit; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void Press(params KeyCode[] keys) => Input.Press(keys);

        public static void Hold(KeyCode key) => Input.Hold(key);

        public static void Release(KeyCode key) => Input.Release(key);

        /// <summary>Destroys every object and clears time, keys, assets and scenes: a fresh world for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null) Guard(go.DestroyNow);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_EngineComponents.Clear();
            s_SceneBuilders.Clear();
            s_Assets.Clear();
            s_Labels.Clear();
            s_DestroyQueue.Clear();
            s_Scheduled.Clear();
            s_Invokes.Clear();
            s_PendingScene = null;
            s_FixedAccumulator = 0f;
            s_ActiveScene = new Scene("Untitled");
            Coroutines.Clear();
            Physics2D.Clear();
            Input.Clear();
            Time.Reset();
            HasQuit = false;
            Exceptions.Clear();
            WorldReset?.Invoke();
        }

        internal static void Quit()
        {
            // Quitting only sets this flag and raises the event; the world keeps its objects and
            // Step still runs frames if called, whereas a Unity player shuts down. Run and
            // RunUntil stop stepping once the flag is set.
            HasQuit = true;
            QuitRequested?.Invoke();
        }

        // ----- queries -----

        /// <summary>Every live object of the loaded scenes (assets left out).</summary>
        public static IEnumerable<GameObject> SceneObjects() => s_Objects.ToArray().Where(g => !g.m_Destroyed && !g.IsAsset);

        /// <summary>The active objects of the given name (for the start's `click NAME`).</summary>
        public static IEnumerable<GameObject> FindActive(string name) => SceneObjects().Where(g => g.name == name && g.activeInHierarchy);

        // ----- placeholders -----

        /// <summary>
        /// Fills each null serialized field of an engine type (Sprite, AudioClip, Text, Image, ...) on the components
        /// under root with a blank placeholder: a new asset object, or a child object holding that component. With
        /// arrayLength, empty or null arrays and lists of engine assets get that many blank entries.
        /// </summary>
        public static void FillPlaceholders(GameObject root, int arrayLength = 0)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
                if (!(c is Transform)) FillPlaceholders(c, c.transform, arrayLength);
        }

        /// <summary>Fills one component's null engine-typed fields; new placeholder objects go under parent.</summary>
        public static void FillPlaceholders(Component c, Transform parent, int arrayLength = 0)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(c);
                if (IsEngineType(t))
                {
                    if (!t.IsAbstract && ReferenceEquals(value, null)) f.SetValue(c, Placeholder(t, parent, f.Name));
                }
                else if (arrayLength > 0 && t.IsArray && IsEngineAsset(t.GetElementType()) && (value == null || ((Array)value).Length == 0))
                {
                    Array array = Array.CreateInstance(t.GetElementType(), arrayLength);
                    for (int i = 0; i < arrayLength; i++) array.SetValue(Placeholder(t.GetElementType(), parent, f.Name + i), i);
                    f.SetValue(c, array);
                }
            }
        }

        private static bool IsEngineType(Type t) =>
            typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && t != typeof(Object);

        private static bool IsEngineAsset(Type t) =>
            IsEngineType(t) && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) && !t.IsAbstract;

        private static Object Placeholder(Type t, Transform parent, string fieldName)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                bool ui = typeof(RectTransform).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("UnityEngine.UI") || t.Namespace == "TMPro"
                    || (t == typeof(GameObject) && parent is RectTransform);
                var go = new GameObject(fieldName, ui);
                go.transform.SetParent(parent, false);
                Object result = t == typeof(GameObject) ? go : t == typeof(Transform) || t == typeof(RectTransform) ? (Object)go.transform : go.AddComponent(t);
                if (result is UI.Button)
                {
                    var label = new GameObject(fieldName + "Label", true);
                    label.transform.SetParent(go.transform, false);
                    label.AddComponent<UI.Text>().text = fieldName;
                }
                return result;
            }
            var asset = typeof(ScriptableObject).IsAssignableFrom(t)
                ? ScriptableObject.CreateInstance(t)
                : (Object)Activator.CreateInstance(t, true);
            asset.name = fieldName;
            return asset;
        }

        // ----- lifecycle -----

        internal static void Register(GameObject go) => s_Objects.Add(go);

        internal static void Unregister(GameObject go) => s_Objects.Remove(go);

        /// <summary>Sends Awake/OnEnable/OnDisable to the behaviours under go whose active state changed.</summary>
        internal static void Refresh(GameObject go)
        {
            if (s_BuildDepth > 0 || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) RefreshComponent(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) Refresh(child.gameObject);
        }

        private static void RefreshAll()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null) Refresh(go);
        }

        private static void RefreshComponent(Component c)
        {
            if (c.m_Destroyed) return;
            GameObject go = c.gameObject;
            if (c is IEngineUpdate && !s_EngineComponents.Contains(c)) s_EngineComponents.Add(c);
            // A deactivated collider leaves its contacts at once (the other side gets its exit), as Unity's 2D physics does.
            if (c is Collider2D collider && !go.activeInHierarchy) Physics2D.Forget(collider);
            if (!(c is MonoBehaviour b)) return;
            bool active = go.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                s_Behaviours.Add(b);
                CallMessage(b, "Awake", null);
            }
            if (b.m_Destroyed) return;
            if (active && b.enabled && !b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = true;
                CallMessage(b, "OnEnable", null);
            }
            else if ((!active || !b.enabled) && b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                if (!active) Coroutines.StopAll(b);
                CallMessage(b, "OnDisable", null);
            }
            else if (!active) Coroutines.StopAll(b);
        }

        internal static void OnComponentDestroyed(Component c, bool wasActive)
        {
            s_EngineComponents.Remove(c);
            Physics2D.Forget(c);
            if (!(c is MonoBehaviour b)) return;
            Coroutines.StopAll(b);
            s_Invokes.RemoveAll(i => i.Behaviour == b);
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                CallMessage(b, "OnDisable", null);
            }
            if (b.m_Awoken) CallMessage(b, "OnDestroy", null);
            s_Behaviours.Remove(b);
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    any = true;
                    object result = CallMessage(b, "Start", null);
                    if (result is IEnumerator e && b.isActiveAndEnabled) b.StartCoroutine(e);
                }
            }
        }

        private static readonly Dictionary<(Type, string), Action<MonoBehaviour>> s_Calls = new Dictionary<(Type, string), Action<MonoBehaviour>>();

        /// <summary>Calls a parameterless message (Update, FixedUpdate, LateUpdate) on every started, active and enabled behaviour.</summary>
        private static void CallAll(string method)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled) continue;
                Action<MonoBehaviour> call = CompiledCall(b.GetType(), method);
                if (call == null) continue;
                try { call(b); }
                catch (Exception e) { LogException(e); }
            }
        }

        private static Action<MonoBehaviour> CompiledCall(Type type, string name)
        {
            if (s_Calls.TryGetValue((type, name), out var call)) return call;
            MethodInfo m = FindMethod(type, name);
            if (m != null && m.GetParameters().Length == 0)
            {
                var self = System.Linq.Expressions.Expression.Parameter(typeof(MonoBehaviour));
                call = System.Linq.Expressions.Expression.Lambda<Action<MonoBehaviour>>(
                    System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Convert(self, type), m), self).Compile();
            }
            return s_Calls[(type, name)] = call;
        }

        /// <summary>Finds a message method on the most derived type that declares it, any visibility.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_MethodCache.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
            s_MethodCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message method by name (with its argument where it takes one); exceptions are logged.</summary>
        internal static object CallMessage(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { LogException(e); }
        }

        // ----- timers, Invoke, Destroy -----

        internal static void Schedule(float time, Action action) => s_Scheduled.Add((time, action));

        private class InvokeEntry
        {
            public MonoBehaviour Behaviour;
            public string Method;
            public float Time;
            public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour b, string method, float delay, float repeat) =>
            s_Invokes.Add(new InvokeEntry { Behaviour = b, Method = method, Time = Time.time + delay, Repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour b, string method) =>
            s_Invokes.RemoveAll(i => i.Behaviour == b && (method == null || i.Method == method));

        internal static bool IsInvoking(MonoBehaviour b, string method) =>
            s_Invokes.Any(i => i.Behaviour == b && (method == null || i.Method == method));

        private static void RunInvokes()
        {
            foreach (var entry in s_Scheduled.Where(s => s.time <= Time.time).ToArray())
            {
                s_Scheduled.Remove(entry);
                Guard(entry.action);
            }
            foreach (InvokeEntry i in s_Invokes.Where(i => i.Time <= Time.time).ToArray())
            {
                if (!s_Invokes.Contains(i)) continue;
                if (i.Repeat > 0f) i.Time += i.Repeat;
                else s_Invokes.Remove(i);
                if (!i.Behaviour.m_Destroyed) CallMessage(i.Behaviour, i.Method, null);
            }
        }

        internal static void QueueDestroy(Object obj) => s_DestroyQueue.Add(obj);

        private static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) Guard(o.DestroyNow);
            }
        }

        // ----- scenes -----

        internal static void RequestScene(string name, AsyncOperation op)
        {
            if (!s_SceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_PendingScene = (name, op);
        }

        private static void ProcessSceneLoad()
        {
            var (name, op) = s_PendingScene.Value;
            if (op != null && !op.allowSceneActivation) { op.progress = 0.9f; return; }
            s_PendingScene = null;
            LoadSceneNow(name, op);
        }

        private static void LoadSceneNow(string name, AsyncOperation op)
        {
            Scene old = s_ActiveScene;
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null && !go.IsAsset && go.m_Scene != Scene.DontDestroyOnLoadScene)
                    Guard(go.DestroyNow);
            s_ActiveScene = new Scene(name);
            Time.timeSinceLevelLoad = 0f;
            if (!s_SceneBuilders.TryGetValue(name, out var builder))
                throw new ArgumentException("Scene '" + name + "' is not registered with the host");
            Build(builder);
            SceneManager.RaiseLoaded(s_ActiveScene, old);
            op?.Complete();
        }
    }
}
