// Stand-in for Unity's UnityEngine.AI navigation: NavMeshAgent, NavMesh, NavMeshPath, NavMeshHit, NavMeshObstacle and the NavMeshComponents NavMeshSurface (plain engine replacement; no Unity code).
using System.Linq;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    /// <summary>A path: its corners (here the start and the end, as there are no obstacles) and status.</summary>
    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public NavMeshPath() { }

        public Vector3[] corners => m_Corners.ToArray();

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Mathf.Min(results.Length, m_Corners.Length);
            for (int i = 0; i < n; i++) results[i] = m_Corners[i];
            return n;
        }

        public void ClearCorners()
        {
            m_Corners = new Vector3[0];
            status = NavMeshPathStatus.PathInvalid;
        }

        internal void Set(Vector3 from, Vector3 to)
        {
            m_Corners = new[] { from, to };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    /// <summary>The result of a NavMesh query.</summary>
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    /// <summary>The navigation mesh: everywhere is walkable and open, so paths are straight lines.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static float avoidancePredictionTime { get; set; } = 2f;

        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        /// <summary>Every point is on the mesh: the hit is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // maxDistance and areaMask are ignored and the result is always true, while Unity
            // returns false when no mesh lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(sourcePosition, targetPosition);
            return true;
        }

        /// <summary>Nothing blocks a straight line: returns false with the hit at the target.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = 1, hit = false };
            return false;
        }

        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            // No edge is ever found here, while Unity returns true with the nearest boundary point
            // of the baked mesh.
            hit = new NavMeshHit { position = sourcePosition, distance = float.PositiveInfinity, hit = false };
            return false;
        }

        /// <summary>
        /// Only Unity's three built-in area names are known here; a name added in the project's
        /// navigation areas gives -1, though Unity would give its index.
        /// </summary>
        public static int GetAreaFromName(string areaName) => areaName == "Walkable" ? 0 : areaName == "Not Walkable" ? 1 : areaName == "Jump" ? 2 : -1;

        public static void RemoveAllNavMeshData() { }
    }

    /// <summary>
    /// Moves its object straight toward the destination at `speed` units per second of scaled time each frame
    /// (the object's z is kept), stopping within stoppingDistance. Neither rotation nor avoidance is done.
    /// Calls that need the agent on the mesh log Unity's error and do nothing while it is disabled or inactive.
    /// </summary>
    public class NavMeshAgent : Behaviour, IEngineUpdate
    {
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private float m_AngularSpeed = 120f;
        [SerializeField] private float m_Acceleration = 8f;
        [SerializeField] private float m_StoppingDistance;
        [SerializeField] private bool m_AutoBraking = true;
        [SerializeField] private bool m_AutoRepath = true;
        [SerializeField] private bool m_AutoTraverseOffMeshLink = true;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private float m_BaseOffset;
        [SerializeField] private int m_AvoidancePriority = 50;
        [SerializeField] private ObstacleAvoidanceType m_ObstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        [SerializeField] private int m_AreaMask = NavMesh.AllAreas;
        [SerializeField] private int m_AgentTypeID;
        [SerializeField] private bool m_UpdatePosition = true;
        [SerializeField] private bool m_UpdateRotation = true;
        [SerializeField] private bool m_UpdateUpAxis = true;

        private bool m_HasPath;
        private bool m_IsStopped;
        private Vector3 m_Destination;
        private Vector3 m_Velocity;
        private Vector3? m_NextPosition;
        private int m_LastUpdateFrame = -10;
        private bool m_ControlledSinceUpdate;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public float angularSpeed { get => m_AngularSpeed; set => m_AngularSpeed = value; }
        public float acceleration { get => m_Acceleration; set => m_Acceleration = value; }
        public float stoppingDistance { get => m_StoppingDistance; set => m_StoppingDistance = value; }
        public bool autoBraking { get => m_AutoBraking; set => m_AutoBraking = value; }
        public bool autoRepath { get => m_AutoRepath; set => m_AutoRepath = value; }
        public bool autoTraverseOffMeshLink { get => m_AutoTraverseOffMeshLink; set => m_AutoTraverseOffMeshLink = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public float baseOffset { get => m_BaseOffset; set => m_BaseOffset = value; }
        public int avoidancePriority { get => m_AvoidancePriority; set => m_AvoidancePriority = value; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get => m_ObstacleAvoidanceType; set => m_ObstacleAvoidanceType = value; }
        public int areaMask { get => m_AreaMask; set => m_AreaMask = value; }
        public int agentTypeID { get => m_AgentTypeID; set => m_AgentTypeID = value; }
        public bool updatePosition { get => m_UpdatePosition; set { m_UpdatePosition = value; if (value) m_NextPosition = null; } }
        public bool updateRotation { get => m_UpdateRotation; set => m_UpdateRotation = value; }
        public bool updateUpAxis { get => m_UpdateUpAxis; set => m_UpdateUpAxis = value; }

        /// <summary>Whether the agent is bound to the mesh: true while it is enabled on an active object.</summary>
        public bool isOnNavMesh => isActiveAndEnabled;

        /// <summary>
        /// Always false, as no off-mesh links exist here (CompleteOffMeshLink and
        /// ActivateCurrentOffMeshLink do nothing for the same reason); Unity reports true while the
        /// agent is on a link.
        /// </summary>
        public bool isOnOffMeshLink => false;

        /// <summary>
        /// Paths are set at once here, so none is ever pending; Unity can compute a path over later
        /// frames and reports true meanwhile.
        /// </summary>
        public bool pathPending => false;

        public bool isPathStale => false;

        public bool hasPath => m_HasPath && isOnNavMesh;

        public NavMeshPathStatus pathStatus => m_HasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;

        private Vector3 Position => m_NextPosition ?? transform.position;

        public Vector3 nextPosition
        {
            get => Position;
            set { if (m_UpdatePosition) transform.position = value; else m_NextPosition = value; }
        }

        public Vector3 destination
        {
            get => m_HasPath ? m_Destination : Position;
            set => SetDestination(value);
        }

        public Vector3 steeringTarget => m_HasPath ? Flat(m_Destination) : Position;

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }

        public Vector3 desiredVelocity => m_HasPath && !m_IsStopped && remainingDistance > m_StoppingDistance
            ? (Flat(m_Destination) - Position).normalized * m_Speed : Vector3.zero;

        /// <summary>The destination with the object's z (the agent moves in the plane it stands in).</summary>
        private Vector3 Flat(Vector3 v) => new Vector3(v.x, v.y, Position.z);

        /// <summary>The straight-line distance left to the destination; 0 without a path.</summary>
        public float remainingDistance
        {
            get
            {
                if (!Check("remainingDistance")) return float.PositiveInfinity;
                return m_HasPath ? Vector3.Distance(Position, Flat(m_Destination)) : 0f;
            }
        }

        public bool isStopped
        {
            get => Check("isStopped") && m_IsStopped;
            set
            {
                if (!Check("isStopped")) return;
                m_IsStopped = value;
                m_ControlledSinceUpdate = true;
                if (value) m_Velocity = Vector3.zero;
            }
        }

        public NavMeshPath path
        {
            get
            {
                var copy = new NavMeshPath();
                if (m_HasPath) copy.Set(Position, Flat(m_Destination));
                return copy;
            }
            set => SetPath(value);
        }

        private bool Check(string member)
        {
            if (isOnNavMesh) return true;
            Debug.LogError("\"" + member + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!Check("SetDestination")) return false;
            m_Destination = target;
            m_HasPath = true;
            m_ControlledSinceUpdate = true;
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (!Check("SetPath") || path == null || path.m_Corners.Length == 0) return false;
            return SetDestination(path.m_Corners[path.m_Corners.Length - 1]);
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!Check("CalculatePath")) return false;
            path.Set(Position, targetPosition);
            return true;
        }

        public void ResetPath()
        {
            if (!Check("ResetPath")) return;
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        /// <summary>Puts the agent at the position at once (clearing its path).</summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_NextPosition = null;
            m_HasPath = false;
            m_Velocity = Vector3.zero;
            return true;
        }

        /// <summary>Moves the agent by offset (no path change).</summary>
        public void Move(Vector3 offset)
        {
            if (!Check("Move")) return;
            nextPosition = Position + offset;
        }

        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) => NavMesh.Raycast(Position, targetPosition, out hit, m_AreaMask);

        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            hit = new NavMeshHit { position = Position, hit = false };
            return false;
        }

        public bool FindClosestEdge(out NavMeshHit hit) => NavMesh.FindClosestEdge(Position, out hit, m_AreaMask);

        public void CompleteOffMeshLink() { }

        public void ActivateCurrentOffMeshLink(bool activated) { }

        void IEngineUpdate.EngineUpdate()
        {
            // A gap in the frames means the agent was disabled: Unity drops its path then (unless the code set a
            // new one this frame).
            bool resumed = m_LastUpdateFrame != Time.frameCount - 1;
            m_LastUpdateFrame = Time.frameCount;
            if (resumed && !m_ControlledSinceUpdate)
            {
                m_HasPath = false;
                m_IsStopped = false;
                m_Velocity = Vector3.zero;
            }
            m_ControlledSinceUpdate = false;
            if (!m_HasPath || m_IsStopped)
            {
                if (m_IsStopped) m_Velocity = Vector3.zero;
                return;
            }
            Vector3 position = Position;
            Vector3 target = Flat(m_Destination);
            float distance = Vector3.Distance(position, target);
            if (distance <= m_StoppingDistance || distance < 0.0001f)
            {
                m_Velocity = Vector3.zero;
                if (distance < 0.0001f) m_HasPath = false;
                return;
            }
            float dt = Time.deltaTime;
            if (dt <= 0f) return;
            // Full speed applies from the first moving frame up to arrival, because acceleration
            // and autoBraking are only stored here; Unity's agent speeds up by acceleration and,
            // with autoBraking, slows near the destination.
            float step = Mathf.Min(m_Speed * dt, distance);
            Vector3 next = Vector3.MoveTowards(position, target, step);
            m_Velocity = (next - position) / dt;
            // No turning is done even when updateRotation is true, while Unity's agent turns
            // toward its steering direction at angularSpeed.
            if (m_UpdatePosition) transform.position = next;
            else m_NextPosition = next;
        }
    }

    /// <summary>
    /// The NavMeshComponents surface that bakes the mesh. Everywhere is walkable here, so baking only marks the
    /// surface as built.
    /// </summary>
    public class NavMeshSurface : MonoBehaviour
    {
        [SerializeField] private int m_AgentTypeID;
        [SerializeField] private int m_DefaultArea;
        [SerializeField] private bool m_OverrideTileSize;
        [SerializeField] private int m_TileSize = 256;

        public int agentTypeID { get => m_AgentTypeID; set => m_AgentTypeID = value; }

        public int defaultArea { get => m_DefaultArea; set => m_DefaultArea = value; }

        public bool overrideTileSize { get => m_OverrideTileSize; set => m_OverrideTileSize = value; }

        public int tileSize { get => m_TileSize; set => m_TileSize = value; }

        /// <summary>True once BuildNavMesh has run (until RemoveData).</summary>
        public bool isBuilt { get; private set; }

        public void BuildNavMesh() => isBuilt = true;

        public void RemoveData() => isBuilt = false;
    }

    /// <summary>An obstacle agents would avoid (ignored: paths are straight).</summary>
    public class NavMeshObstacle : Behaviour
    {
        [SerializeField] private bool m_Carving;
        [SerializeField] private Vector3 m_Size = Vector3.one;
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public bool carving { get => m_Carving; set => m_Carving = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
    }
}
