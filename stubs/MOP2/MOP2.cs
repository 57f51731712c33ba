// Stand-in for QFSW's Master Object Pooler 2 package, namespace QFSW.MOP2 (own replacement written from the game's calls).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace QFSW.MOP2
{
    /// <summary>
    /// A pool's data asset: the template object its copies are made from, and its name
    /// (the template's name where none is set). The copies themselves are kept by the MasterObjectPooler.
    /// </summary>
    public class ObjectPool : ScriptableObject
    {
        [SerializeField] private string _poolName;
        [SerializeField] private GameObject _template;

        /// <summary>The pool's name (the template's name where none is set).</summary>
        public string PoolName
        {
            get => string.IsNullOrEmpty(_poolName) ? GetTemplateName() : _poolName;
            set => _poolName = value;
        }

        /// <summary>The object each copy is made from.</summary>
        public GameObject Template
        {
            get => _template;
            set => _template = value;
        }

        /// <summary>The template's name: the name the game asks the master pooler for.</summary>
        public string GetTemplateName() => _template != null ? _template.name : null;

        /// <summary>A new pool asset holding template (for the start, which builds the game's pools).</summary>
        public static ObjectPool Create(GameObject template, string poolName = null)
        {
            var pool = CreateInstance<ObjectPool>();
            pool._template = template;
            pool._poolName = poolName;
            pool.name = poolName ?? (template != null ? template.name : "ObjectPool");
            return pool;
        }
    }

    /// <summary>
    /// The scene's pooler: pools found by name, each copying its template on demand and keeping the released
    /// copies (inactive, under a holder object named after the pool) for the next request.
    /// </summary>
    public class MasterObjectPooler : MonoBehaviour
    {
        private static MasterObjectPooler s_Instance;

        private readonly Dictionary<string, Pool> _pools = new Dictionary<string, Pool>();
        private Transform _spawnArea;

        static MasterObjectPooler()
        {
            Host.WorldReset += () => s_Instance = null;
        }

        /// <summary>The pooler of the loaded scene (the first one awake, or else the first one found).</summary>
        public static MasterObjectPooler Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<MasterObjectPooler>();
                return s_Instance;
            }
        }

        private void Awake()
        {
            if (s_Instance == null) s_Instance = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(s_Instance, this)) s_Instance = null;
        }

        /// <summary>Adds pool under poolName; a name already taken keeps its first pool.</summary>
        public void AddPool(string poolName, ObjectPool pool)
        {
            if (pool == null || pool.Template == null)
            {
                Debug.LogError("MasterObjectPooler: pool '" + poolName + "' has no template");
                return;
            }
            if (_pools.TryGetValue(poolName, out Pool existing))
            {
                if (existing.Asset != pool)
                    Debug.LogWarning("MasterObjectPooler: a pool named '" + poolName + "' already exists; the new one is not added");
                return;
            }
            var holder = new GameObject(poolName);
            holder.transform.SetParent(transform, false);
            _pools[poolName] = new Pool(this, poolName, pool, holder.transform);
        }

        /// <summary>An object from the pool of that name, active, where it was left (a new copy sits where the template does).</summary>
        public GameObject GetObject(string poolName) => Find(poolName)?.Get(null);

        /// <summary>An object from the pool of that name, made active at position.</summary>
        public GameObject GetObject(string poolName, Vector3 position) => Find(poolName)?.Get(position);

        private Pool Find(string poolName)
        {
            if (poolName != null && _pools.TryGetValue(poolName, out Pool pool)) return pool;
            Debug.LogError("MasterObjectPooler: no pool named '" + poolName + "'");
            return null;
        }

        /// <summary>An inactive child that new copies are made under, so that they wake only when handed out.</summary>
        internal Transform SpawnArea
        {
            get
            {
                if (_spawnArea == null)
                {
                    var area = new GameObject("Spawning");
                    area.SetActive(false);
                    area.transform.SetParent(transform, false);
                    _spawnArea = area.transform;
                }
                return _spawnArea;
            }
        }

        /// <summary>One named pool's live state: its copies waiting to be handed out.</summary>
        internal sealed class Pool
        {
            private readonly MasterObjectPooler _owner;
            private readonly string _name;
            private readonly Transform _holder;
            private readonly List<GameObject> _spare = new List<GameObject>();

            internal Pool(MasterObjectPooler owner, string name, ObjectPool asset, Transform holder)
            {
                _owner = owner;
                _name = name;
                Asset = asset;
                _holder = holder;
            }

            internal ObjectPool Asset { get; }

            internal bool IsAlive => _owner != null && _holder != null;

            internal GameObject Get(Vector3? position)
            {
                GameObject obj = null;
                while (_spare.Count > 0 && obj == null)
                {
                    GameObject candidate = _spare[_spare.Count - 1];
                    _spare.RemoveAt(_spare.Count - 1);
                    if (candidate != null && !candidate.activeSelf) obj = candidate;
                }
                if (obj == null) obj = Create();
                if (position.HasValue) obj.transform.position = position.Value;
                obj.SetActive(true);
                return obj;
            }

            private GameObject Create()
            {
                GameObject copy = Instantiate(Asset.Template, _owner.SpawnArea);
                copy.name = _name;
                copy.SetActive(false);
                copy.transform.SetParent(_holder, false);
                foreach (PoolableMonoBehaviour p in copy.GetComponentsInChildren<PoolableMonoBehaviour>(true))
                {
                    p.m_Pool = this;
                    p.m_PooledRoot = copy;
                }
                return copy;
            }

            internal void Release(GameObject obj)
            {
                if (_spare.Contains(obj)) return;
                obj.SetActive(false);
                if (obj == null) return; // destroyed by its own OnDisable
                obj.transform.SetParent(_holder, false);
                _spare.Add(obj);
            }
        }
    }

    /// <summary>A behaviour on a pooled object: Release gives the object back to the pool it came from.</summary>
    public class PoolableMonoBehaviour : MonoBehaviour
    {
        [NonSerialized] internal MasterObjectPooler.Pool m_Pool;
        [NonSerialized] internal GameObject m_PooledRoot;

        /// <summary>
        /// Returns the pooled object (the whole copy this behaviour belongs to) to its pool, inactive.
        /// An object that came from no pool, or whose pooler is gone, is destroyed instead.
        /// </summary>
        public void Release()
        {
            if (m_Pool != null && m_Pool.IsAlive && m_PooledRoot != null)
            {
                m_Pool.Release(m_PooledRoot);
                return;
            }
            Destroy(gameObject);
        }
    }
}
