// Stand-in for Unity's 2D physics (plain engine replacement; no Unity code): colliders, Rigidbody2D, trigger and collision messages, no queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

    public enum CollisionDetectionMode2D { Discrete, Continuous }

    /// <summary>A 2D body: velocity moves it each fixed step; when not simulated its colliders take no part.</summary>
    public class Rigidbody2D : Component
    {
        [field: SerializeField] public RigidbodyType2D bodyType { get; set; }
        [field: SerializeField] public bool simulated { get; set; } = true;
        /// <summary>
        /// Stored only: Step never applies gravity, drag, angular velocity, rotation freezing or
        /// constraints, unlike Unity's simulation.
        /// </summary>
        [field: SerializeField] public float gravityScale { get; set; } = 1f;
        [field: SerializeField] public float mass { get; set; } = 1f;
        [field: SerializeField] public float drag { get; set; }
        [field: SerializeField] public float angularDrag { get; set; }
        [field: SerializeField] public bool freezeRotation { get; set; }
        [field: SerializeField] public RigidbodyConstraints2D constraints { get; set; }
        [field: SerializeField] public RigidbodyInterpolation2D interpolation { get; set; }
        [field: SerializeField] public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        /// <summary>
        /// Moves the transform at once; Unity applies MovePosition during the next physics step
        /// instead.
        /// </summary>
        public void MovePosition(Vector2 position) => this.position = position;

        public void MoveRotation(float angle) => rotation = angle;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            // Both modes change velocity at once; Unity applies Force-mode pushes during the next
            // physics step. Example: force 10, mass 2, fixedDeltaTime 0.02 adds 0.1.
            velocity += mode == ForceMode2D.Impulse ? force / Mathf.Max(mass, 0.0001f) : force / Mathf.Max(mass, 0.0001f) * Time.fixedDeltaTime;
        }

        public void Sleep() => velocity = Vector2.zero;

        public void WakeUp() { }
    }

    /// <summary>A 2D shape; its world bounds come from its transform (rotation ignored) and offset.</summary>
    public abstract class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }
        [field: SerializeField] public bool usedByEffector { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }

        internal abstract Vector2 WorldHalfSize { get; }

        internal virtual bool IsCircle => false;

        /// <summary>
        /// Ignores rotation, unlike Unity, whose bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds => new Bounds(WorldCenter, WorldHalfSize * 2f);

        public bool OverlapPoint(Vector2 point)
        {
            if (IsCircle) return (point - WorldCenter).sqrMagnitude <= WorldHalfSize.x * WorldHalfSize.x;
            Vector2 d = point - WorldCenter;
            return Mathf.Abs(d.x) <= WorldHalfSize.x && Mathf.Abs(d.y) <= WorldHalfSize.y;
        }

        public bool IsTouching(Collider2D collider) => Physics2D.Overlaps(this, collider);

        public Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 c = WorldCenter, h = WorldHalfSize;
            if (IsCircle)
            {
                Vector2 dir = position - c;
                return dir.magnitude <= h.x ? position : c + dir.normalized * h.x;
            }
            return new Vector2(Mathf.Clamp(position.x, c.x - h.x, c.x + h.x), Mathf.Clamp(position.y, c.y - h.y, c.y + h.y));
        }

        protected static Vector2 Abs(Vector2 v) => new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));

        protected Vector2 Scale2 => Abs(transform.lossyScale);
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        [field: SerializeField] public float edgeRadius { get; set; }

        internal override Vector2 WorldHalfSize => Vector2.Scale(size, Scale2) * 0.5f + Vector2.one * edgeRadius;
    }

    public class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override bool IsCircle => true;

        internal override Vector2 WorldHalfSize => Vector2.one * radius * Mathf.Max(Scale2.x, Scale2.y);
    }

    public class CapsuleCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        [field: SerializeField] public CapsuleDirection2D direction { get; set; }

        /// <summary>
        /// The capsule is treated as its bounding box for overlaps, where Unity tests the rounded
        /// shape.
        /// </summary>
        internal override Vector2 WorldHalfSize => Vector2.Scale(size, Scale2) * 0.5f;
    }

    /// <summary>A polygon, taken as the box around its points.</summary>
    public class PolygonCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        /// <summary>
        /// pathCount is always 1 and GetPath and SetPath ignore the index, where Unity keeps
        /// separate paths.
        /// </summary>
        public int pathCount => 1;

        public Vector2[] GetPath(int index) => points;

        public void SetPath(int index, Vector2[] points) => this.points = points;

        /// <summary>
        /// A box centred on the origin, from the largest absolute x and y, so an off-centre polygon
        /// is both shifted and enlarged; Unity tests the polygon itself.
        /// </summary>
        internal override Vector2 WorldHalfSize
        {
            get
            {
                if (points == null || points.Length == 0) return Vector2.zero;
                float w = points.Max(p => Mathf.Abs(p.x)), h = points.Max(p => Mathf.Abs(p.y));
                return Vector2.Scale(new Vector2(w, h), Scale2);
            }
        }
    }

    /// <summary>A contact between two non-trigger colliders, as OnCollision*2D receives it.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
        }

        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; }

        /// <summary>This object's collider.</summary>
        public Collider2D otherCollider { get; }

        public GameObject gameObject => collider.gameObject;

        public Transform transform => collider.transform;

        public Rigidbody2D rigidbody => collider.attachedRigidbody;

        public Rigidbody2D otherRigidbody => otherCollider.attachedRigidbody;

        /// <summary>
        /// Always zero here; Unity reports the bodies' relative velocity.
        /// </summary>
        public Vector2 relativeVelocity => Vector2.zero;

        public bool enabled => true;
    }

    /// <summary>Each fixed step: moves bodies by their velocity, then sends trigger and collision messages for overlaps.</summary>
    public static class Physics2D
    {
        private static readonly Dictionary<(Collider2D, Collider2D), bool> s_Contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static bool queriesHitTriggers { get; set; } = true;

        internal static void Clear() => s_Contacts.Clear();

        internal static void Forget(Component c)
        {
            if (!(c is Collider2D collider)) return;
            foreach (var key in s_Contacts.Keys.Where(k => k.Item1 == (object)collider || k.Item2 == (object)collider).ToArray())
            {
                bool trigger = s_Contacts[key];
                s_Contacts.Remove(key);
                Collider2D other = key.Item1 == (object)collider ? key.Item2 : key.Item1;
                if (!other.m_Destroyed) Send(other, collider, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger);
            }
        }

        private static bool Live(Collider2D c)
        {
            if (c.m_Destroyed || !c.enabled || !c.gameObject.activeInHierarchy) return false;
            Rigidbody2D body = c.attachedRigidbody;
            return body == null || body.simulated;
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            Vector2 ca = a.WorldCenter, cb = b.WorldCenter, ha = a.WorldHalfSize, hb = b.WorldHalfSize;
            if (Mathf.Abs(ca.x - cb.x) > ha.x + hb.x || Mathf.Abs(ca.y - cb.y) > ha.y + hb.y) return false;
            if (a.IsCircle && b.IsCircle) return (ca - cb).sqrMagnitude <= (ha.x + hb.x) * (ha.x + hb.x);
            if (a.IsCircle) return (b.ClosestPoint(ca) - ca).sqrMagnitude <= ha.x * ha.x;
            if (b.IsCircle) return (a.ClosestPoint(cb) - cb).sqrMagnitude <= hb.x * hb.x;
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null && body.simulated && body.bodyType != RigidbodyType2D.Static && body.velocity != Vector2.zero)
                    body.position += body.velocity * dt;
            }

            // Colliders with no Rigidbody2D on either side still get messages here; Unity reports
            // contacts only when at least one has a body.
            Collider2D[] colliders = Host.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components.OfType<Collider2D>()).Where(Live).ToArray();
            var boxes = colliders.Select(c => (c, center: c.WorldCenter, half: c.WorldHalfSize)).OrderBy(b => b.center.x - b.half.x).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Length; i++)
            {
                float maxX = boxes[i].center.x + boxes[i].half.x;
                for (int j = i + 1; j < boxes.Length && boxes[j].center.x - boxes[j].half.x <= maxX; j++)
                {
                    Collider2D a = boxes[i].c, b = boxes[j].c;
                    if (a.gameObject == b.gameObject || !Overlaps(a, b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                }
            }

            foreach (var key in s_Contacts.Keys.ToArray())
            {
                if (now.Contains(key)) continue;
                bool trigger = s_Contacts[key];
                s_Contacts.Remove(key);
                SendBoth(key.Item1, key.Item2, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger);
            }
            // Solid overlaps are only reported, never pushed apart as in Unity.
            foreach (var key in now)
            {
                if (!Live(key.Item1) || !Live(key.Item2)) continue;
                bool trigger = key.Item1.isTrigger || key.Item2.isTrigger;
                bool known = s_Contacts.ContainsKey(key);
                s_Contacts[key] = trigger;
                string message = trigger ? (known ? "OnTriggerStay2D" : "OnTriggerEnter2D") : (known ? "OnCollisionStay2D" : "OnCollisionEnter2D");
                SendBoth(key.Item1, key.Item2, message, trigger);
            }
        }

        private static void SendBoth(Collider2D a, Collider2D b, string message, bool trigger)
        {
            if (!a.m_Destroyed && !b.m_Destroyed) Send(a, b, message, trigger);
            if (!a.m_Destroyed && !b.m_Destroyed) Send(b, a, message, trigger);
        }

        private static void Send(Collider2D self, Collider2D other, string message, bool trigger)
        {
            object arg = trigger ? (object)other : new Collision2D(other, self);
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject target in targets)
                foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
                    if (!b.m_Destroyed && target.activeInHierarchy) Host.CallMessage(b, message, arg);
        }
    }
}
