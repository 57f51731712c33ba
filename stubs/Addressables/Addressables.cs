// Stand-in for Unity's Addressables package (own replacement written from the game's calls): keys and labels resolve to the assets the start registered with the host.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>Something that names an addressable key (asset references and label references).</summary>
    public interface IKeyEvaluator
    {
        object RuntimeKey { get; }

        bool RuntimeKeyIsValid();
    }

    /// <summary>
    /// Loads and instantiates addressable assets. A key (a string, or an asset/label reference's RuntimeKey) is
    /// looked up in the assets and labels registered with Host.RegisterAsset / Host.RegisterLabel; operations
    /// finish on a later frame (in Host.FrameUpdate, before coroutines resume).
    /// </summary>
    public static class Addressables
    {
        private static readonly List<AsyncOp> s_Pending = new List<AsyncOp>();
        private static readonly List<Action> s_Deferred = new List<Action>();
        private static readonly Dictionary<GameObject, AsyncOp> s_Instances = new Dictionary<GameObject, AsyncOp>(ReferenceEqualityComparer.Instance);

        static Addressables()
        {
            Host.FrameUpdate += Update;
            Host.WorldReset += () =>
            {
                s_Pending.Clear();
                s_Deferred.Clear();
                s_Instances.Clear();
            };
        }

        /// <summary>Instantiates a copy of the GameObject registered under key (under parent, if given).</summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            var op = new AsyncOp<GameObject>(KeyOf(key));
            op.Run = () =>
            {
                Object asset = Host.GetAsset(op.Key);
                GameObject prefab = asset as GameObject ?? (asset as Component)?.gameObject;
                if (prefab == null) throw InvalidKey(op.Key, typeof(GameObject));
                GameObject instance = Object.Instantiate(prefab, parent, instantiateInWorldSpace);
                s_Instances[instance] = op;
                return instance;
            };
            return Start(op);
        }

        /// <summary>Loads every asset of type T under the label (or address) key; callback gets each one as it loads.</summary>
        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(object key, Action<T> callback)
        {
            var op = new AsyncOp<IList<T>>(KeyOf(key));
            op.Run = () =>
            {
                var result = new List<T>();
                foreach (Object asset in Host.GetLabel(op.Key))
                    if (asset is T t) result.Add(t);
                if (result.Count == 0 && Host.GetAsset(op.Key) is T single) result.Add(single);
                if (result.Count == 0) throw InvalidKey(op.Key, typeof(T));
                if (callback != null) foreach (T t in result) Host.Guard(() => callback(t));
                return result;
            };
            return Start(op);
        }

        /// <summary>Releases the operation: its handle turns invalid; an instantiation's instance is destroyed.</summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => Release(handle.Operation);

        public static void Release(AsyncOperationHandle handle) => Release(handle.Operation);

        /// <summary>Destroys an instance that InstantiateAsync made; false (and nothing done) for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (ReferenceEquals(instance, null) || !s_Instances.TryGetValue(instance, out AsyncOp op)) return false;
            s_Instances.Remove(instance);
            op.Released = true;
            Object.Destroy(instance);
            return true;
        }

        internal static string KeyOf(object key) => key is IKeyEvaluator k ? k.RuntimeKey?.ToString() : key?.ToString();

        private static Exception InvalidKey(string key, Type type) =>
            new InvalidOperationException("InvalidKeyException: no asset of type " + type.Name + " is registered under key or label '" + key + "'");

        private static AsyncOperationHandle<T> Start<T>(AsyncOp<T> op)
        {
            op.StartFrame = Time.frameCount;
            s_Pending.Add(op);
            return new AsyncOperationHandle<T>(op);
        }

        private static void Release(AsyncOp op)
        {
            if (op == null || op.Released) return;
            op.Released = true;
            s_Pending.Remove(op);
            if (op.Result is GameObject instance && s_Instances.Remove(instance)) Object.Destroy(instance);
        }

        internal static void Defer(Action action) => s_Deferred.Add(action);

        private static void Update()
        {
            foreach (AsyncOp op in s_Pending.ToArray())
            {
                if (op.StartFrame >= Time.frameCount) continue;
                s_Pending.Remove(op);
                op.Finish();
            }
            Action[] deferred = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (Action a in deferred) Host.Guard(a);
        }
    }

    /// <summary>A serialized reference to an addressable asset by its key (AssetGUID).</summary>
    [Serializable]
    public class AssetReference : IKeyEvaluator
    {
        [SerializeField] private string m_AssetGUID = "";

        public AssetReference() { }

        public AssetReference(string guid) { m_AssetGUID = guid; }

        /// <summary>The key the asset was registered under.</summary>
        public virtual string AssetGUID => m_AssetGUID;

        public virtual object RuntimeKey => m_AssetGUID;

        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        /// <summary>Instantiates a copy of the referenced GameObject (under parent, if given).</summary>
        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) =>
            Addressables.InstantiateAsync(this, parent, instantiateInWorldSpace);

        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    /// <summary>A reference to an addressable asset of type TObject.</summary>
    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }

    /// <summary>A reference to an addressable GameObject (a prefab).</summary>
    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }

    /// <summary>A serialized addressable label: loads everything registered under it.</summary>
    [Serializable]
    public class AssetLabelReference : IKeyEvaluator
    {
        [SerializeField] private string m_LabelString;

        public string labelString
        {
            get => m_LabelString;
            set => m_LabelString = value;
        }

        public object RuntimeKey => m_LabelString ?? "";

        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_LabelString);

        public override string ToString() => m_LabelString;
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>The state behind a handle (host-side; handles are copies that point at it).</summary>
    internal abstract class AsyncOp
    {
        internal readonly string Key;
        internal int StartFrame;
        internal bool Released;
        internal bool IsDone;
        internal AsyncOperationStatus Status;
        internal Exception Exception;

        protected AsyncOp(string key) { Key = key; }

        internal abstract object Result { get; }

        internal abstract void Finish();
    }

    internal sealed class AsyncOp<T> : AsyncOp
    {
        internal Func<T> Run;
        internal T Value;
        internal Action<AsyncOperationHandle<T>> Completed;

        internal AsyncOp(string key) : base(key) { }

        internal override object Result => Value;

        /// <summary>Does the work, then raises Completed (a failure is logged, as Unity does).</summary>
        internal override void Finish()
        {
            try
            {
                Value = Run();
                Status = AsyncOperationStatus.Succeeded;
            }
            catch (Exception e)
            {
                Exception = e;
                Status = AsyncOperationStatus.Failed;
                Debug.LogError(e.Message);
            }
            IsDone = true;
            Action<AsyncOperationHandle<T>> completed = Completed;
            Completed = null;
            if (completed == null) return;
            var handle = new AsyncOperationHandle<T>(this);
            foreach (Action<AsyncOperationHandle<T>> a in completed.GetInvocationList()) Host.Guard(() => a(handle));
        }
    }

    /// <summary>A typed handle on an addressable operation; a coroutine may yield it to wait until it is done.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly AsyncOp<TObject> m_Op;

        internal AsyncOperationHandle(AsyncOp<TObject> op) { m_Op = op; }

        internal AsyncOp Operation => m_Op;

        public bool IsValid() => m_Op != null && !m_Op.Released;

        public bool IsDone => m_Op != null && m_Op.IsDone;

        public AsyncOperationStatus Status => m_Op?.Status ?? AsyncOperationStatus.None;

        public TObject Result => m_Op != null ? m_Op.Value : default;

        public Exception OperationException => m_Op?.Exception;

        /// <summary>Raised once when the operation finishes; added to a finished operation, it is called on the next frame update.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOp<TObject> op = Valid();
                if (op.IsDone)
                {
                    var handle = this;
                    AddressableAssets.Addressables.Defer(() => value?.Invoke(handle));
                }
                else op.Completed += value;
            }
            remove
            {
                AsyncOp<TObject> op = Valid();
                op.Completed -= value;
            }
        }

        private AsyncOp<TObject> Valid()
        {
            if (!IsValid()) throw new InvalidOperationException("Attempting to use an invalid operation handle");
            return m_Op;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.m_Op);

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => m_Op != null && !m_Op.IsDone && !m_Op.Released;

        void IEnumerator.Reset() { }
    }

    /// <summary>An untyped handle on an addressable operation.</summary>
    public struct AsyncOperationHandle : IEnumerator
    {
        private readonly AsyncOp m_Op;

        internal AsyncOperationHandle(AsyncOp op) { m_Op = op; }

        internal AsyncOp Operation => m_Op;

        public bool IsValid() => m_Op != null && !m_Op.Released;

        public bool IsDone => m_Op != null && m_Op.IsDone;

        public AsyncOperationStatus Status => m_Op?.Status ?? AsyncOperationStatus.None;

        public object Result => m_Op?.Result;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => m_Op != null && !m_Op.IsDone && !m_Op.Released;

        void IEnumerator.Reset() { }
    }
}
