// Stand-in for Unity's UnityEngine.SceneManagement, AsyncOperation and ScriptableObject (plain engine replacement; no Unity code).
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A scene load in progress; done on the frame the scene is built.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }

    /// <summary>A data asset: plain object with Awake/OnEnable on creation.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.SendLifecycle("Awake");
            so.SendLifecycle("OnEnable");
            return so;
        }

        internal void SendLifecycle(string method)
        {
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { Host.Guard(() => m.Invoke(this, null)); return; }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene.</summary>
    public struct Scene : IEquatable<Scene>
    {
        private static int s_NextHandle = 1;
        internal static readonly Scene DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad");

        private readonly int m_Handle;

        internal Scene(string name)
        {
            this.name = name;
            m_Handle = s_NextHandle++;
        }

        public string name { get; }

        public int handle => m_Handle;

        public bool IsValid() => m_Handle != 0;

        public bool Equals(Scene other) => m_Handle == other.m_Handle;

        public override bool Equals(object obj) => obj is Scene s && Equals(s);

        public override int GetHashCode() => m_Handle;

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;

        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>Loads the scenes the host registered, at the end of the frame.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// The mode argument is ignored: every load goes to Host.RequestScene the same way, and
        /// RaiseLoaded always reports LoadSceneMode.Single, unlike Unity, which passes on the mode
        /// used and keeps the scenes already loaded when the mode is Additive.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Host.RequestScene(sceneName, op);
            return op;
        }

        internal static void RaiseLoaded(Scene scene, Scene old)
        {
            activeSceneChanged?.Invoke(old, scene);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}
