// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer, LineRenderer and TrailRenderer (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every renderer: enabled flag, material (per-renderer copy made on first access, as in Unity) and
    /// shared material, sorting layer and order, bounds. Nothing is drawn.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_SharedMaterial;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_RenderingLayerMask = 1;
        private Material m_OwnedMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>True while enabled on an active object (there is no view to leave).</summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;

        public bool forceRenderingOff { get; set; }

        /// <summary>This renderer's own material: the shared material is copied on first access and kept.</summary>
        public Material material
        {
            get
            {
                if (m_OwnedMaterial == null || !ReferenceEquals(m_OwnedMaterial, m_SharedMaterial))
                {
                    m_OwnedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" }
                        : new Material(Shader.Find("Sprites/Default")) { name = "Default (Instance)" };
                    m_SharedMaterial = m_OwnedMaterial;
                }
                return m_OwnedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_OwnedMaterial = null;
            }
        }

        public Material sharedMaterial { get => m_SharedMaterial; set => m_SharedMaterial = value; }

        /// <summary>
        /// Only one material slot exists. Reading gives a one-element array, and setting keeps just
        /// the first entry (a null or empty array sets none). Unity instead keeps one material per
        /// sub-mesh. Reading also goes through material, so it makes the per-renderer copy.
        /// </summary>
        public Material[] materials
        {
            get => new[] { material };
            set => material = value != null && value.Length > 0 ? value[0] : null;
        }

        /// <summary>
        /// This uses the same single slot as materials, so extra entries are dropped. Unity stores
        /// every shared material.
        /// </summary>
        public Material[] sharedMaterials
        {
            get => m_SharedMaterial != null ? new[] { m_SharedMaterial } : new Material[0];
            set => m_SharedMaterial = value != null && value.Length > 0 ? value[0] : null;
        }

        public void GetSharedMaterials(List<Material> m)
        {
            m.Clear();
            m.AddRange(sharedMaterials);
        }

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }

        public int sortingLayerID
        {
            // Any layer name other than "Default" gets an ID hashed from the name through
            // Shader.PropertyToID, so a name that was never defined still gets a nonzero ID. In
            // Unity the IDs come from the sorting layers set up in the project. "Default" maps to
            // 0 in both.
            get => m_SortingLayerName == "Default" ? 0 : Shader.PropertyToID("SortingLayer:" + m_SortingLayerName);
            set => m_SortingLayerName = value == 0 ? "Default" : Shader.IdToName(value).Replace("SortingLayer:", "");
        }

        public uint renderingLayerMask { get => (uint)m_RenderingLayerMask; set => m_RenderingLayerMask = (int)value; }

        /// <summary>World-space bounds: the local size scaled by the transform, centred on its position.</summary>
        public Bounds bounds
        {
            get
            {
                // Rotation is ignored here: the local size is only scaled by the absolute lossy
                // scale, so a rotated object keeps its unrotated box. Unity's world bounds enclose
                // the rotated shape. Example: local size (2,1,0) with scale (-3,1,1) gives size
                // (6,1,0), even when the object is turned 90 degrees.
                Bounds local = localBounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }

        public virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public enum SpriteTileMode { Continuous, Adaptive }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public enum SpriteSortPoint { Center, Pivot }

    /// <summary>Shows a sprite (not drawn here): sprite, color, flips, draw mode and size.</summary>
    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;
        [SerializeField] private SpriteDrawMode m_DrawMode;
        [SerializeField] private Vector2 m_Size = Vector2.one;
        [SerializeField] private SpriteMaskInteraction m_MaskInteraction;
        [SerializeField] private SpriteTileMode m_TileMode;
        [SerializeField] private SpriteSortPoint m_SpriteSortPoint;

        /// <summary>In Simple draw mode, setting a sprite sets size to the sprite's size.</summary>
        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                if (m_DrawMode == SpriteDrawMode.Simple && value != null) m_Size = (Vector2)value.bounds.size;
            }
        }

        public Color color { get => m_Color; set => m_Color = value; }

        public bool flipX { get => m_FlipX; set => m_FlipX = value; }

        public bool flipY { get => m_FlipY; set => m_FlipY = value; }

        public SpriteDrawMode drawMode { get => m_DrawMode; set => m_DrawMode = value; }

        /// <summary>The size drawn in Sliced and Tiled modes.</summary>
        public Vector2 size { get => m_Size; set => m_Size = value; }

        public SpriteMaskInteraction maskInteraction { get => m_MaskInteraction; set => m_MaskInteraction = value; }

        public SpriteTileMode tileMode { get => m_TileMode; set => m_TileMode = value; }

        public SpriteSortPoint spriteSortPoint { get => m_SpriteSortPoint; set => m_SpriteSortPoint = value; }

        public float adaptiveModeThreshold { get; set; } = 0.5f;

        public override Bounds localBounds
        {
            get
            {
                if (m_DrawMode != SpriteDrawMode.Simple) return new Bounds(Vector3.zero, new Vector3(m_Size.x, m_Size.y, 0f));
                return m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }

    public enum LineAlignment { View, TransformZ }

    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }

    /// <summary>A line through points (not drawn): positions, widths and colors.</summary>
    public class LineRenderer : Renderer, ICopiedByHost
    {
        [SerializeField] private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] private bool m_UseWorldSpace = true;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_WidthMultiplier = 1f;
        [SerializeField] private AnimationCurve m_WidthCurve = AnimationCurve.Constant(0f, 1f, 1f);
        [SerializeField] private int m_NumCornerVertices;
        [SerializeField] private int m_NumCapVertices;
        [SerializeField] private LineAlignment m_Alignment;
        [SerializeField] private LineTextureMode m_TextureMode;
        private Gradient m_ColorGradient = new Gradient();

        public int positionCount
        {
            get => m_Positions.Length;
            set
            {
                if (value < 0) value = 0;
                Array.Resize(ref m_Positions, value);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero;

        /// <summary>Sets the first positions from the array (positionCount is not changed, as in Unity).</summary>
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i];
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }

        public bool loop { get => m_Loop; set => m_Loop = value; }

        public float widthMultiplier { get => m_WidthMultiplier; set => m_WidthMultiplier = value; }

        public AnimationCurve widthCurve { get => m_WidthCurve; set => m_WidthCurve = value ?? AnimationCurve.Constant(0f, 1f, 1f); }

        public float startWidth
        {
            get => m_WidthCurve.length > 0 ? m_WidthCurve.Evaluate(0f) * m_WidthMultiplier : m_WidthMultiplier;
            set => m_WidthCurve = AnimationCurve.Linear(0f, value / NonZero(m_WidthMultiplier), 1f, endWidth / NonZero(m_WidthMultiplier));
        }

        public float endWidth
        {
            get => m_WidthCurve.length > 0 ? m_WidthCurve.Evaluate(1f) * m_WidthMultiplier : m_WidthMultiplier;
            set => m_WidthCurve = AnimationCurve.Linear(0f, startWidth / NonZero(m_WidthMultiplier), 1f, value / NonZero(m_WidthMultiplier));
        }

        private static float NonZero(float f) => f == 0f ? 1f : f;

        /// <summary>A copy of the color gradient; setting stores a copy.</summary>
        public Gradient colorGradient { get => EngineCopy.Gradient(m_ColorGradient); set => m_ColorGradient = EngineCopy.Gradient(value) ?? new Gradient(); }

        public Color startColor
        {
            get => m_ColorGradient.Evaluate(0f);
            set => m_ColorGradient = EngineCopy.TwoColorGradient(value, endColor);
        }

        public Color endColor
        {
            get => m_ColorGradient.Evaluate(1f);
            set => m_ColorGradient = EngineCopy.TwoColorGradient(startColor, value);
        }

        public int numCornerVertices { get => m_NumCornerVertices; set => m_NumCornerVertices = value; }

        public int numCapVertices { get => m_NumCapVertices; set => m_NumCapVertices = value; }

        public LineAlignment alignment { get => m_Alignment; set => m_Alignment = value; }

        public LineTextureMode textureMode { get => m_TextureMode; set => m_TextureMode = value; }

        public override Bounds localBounds
        {
            get
            {
                if (m_Positions.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 min = m_Positions[0], max = m_Positions[0];
                foreach (Vector3 p in m_Positions) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        void ICopiedByHost.CopyTo(object target, Dictionary<object, object> map) =>
            ((LineRenderer)target).m_ColorGradient = EngineCopy.Gradient(m_ColorGradient);
    }

    /// <summary>A trail behind a moving object (not drawn): time, widths, colors, Clear.</summary>
    public class TrailRenderer : Renderer, ICopiedByHost
    {
        [SerializeField] private float m_Time = 5f;
        [SerializeField] private float m_MinVertexDistance = 0.1f;
        [SerializeField] private bool m_Autodestruct;
        [SerializeField] private bool m_Emitting = true;
        [SerializeField] private float m_WidthMultiplier = 1f;
        [SerializeField] private float m_StartWidth = 1f;
        [SerializeField] private float m_EndWidth = 1f;
        private Gradient m_ColorGradient = new Gradient();

        public float time { get => m_Time; set => m_Time = value; }

        public float minVertexDistance { get => m_MinVertexDistance; set => m_MinVertexDistance = value; }

        /// <summary>
        /// This flag is only stored, and the object is never destroyed when the trail empties.
        /// Unity destroys the object once its trail has been idle.
        /// </summary>
        public bool autodestruct { get => m_Autodestruct; set => m_Autodestruct = value; }

        public bool emitting { get => m_Emitting; set => m_Emitting = value; }

        public float widthMultiplier { get => m_WidthMultiplier; set => m_WidthMultiplier = value; }

        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }

        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }

        public Gradient colorGradient { get => EngineCopy.Gradient(m_ColorGradient); set => m_ColorGradient = EngineCopy.Gradient(value) ?? new Gradient(); }

        public Color startColor
        {
            get => m_ColorGradient.Evaluate(0f);
            set => m_ColorGradient = EngineCopy.TwoColorGradient(value, endColor);
        }

        public Color endColor
        {
            get => m_ColorGradient.Evaluate(1f);
            set => m_ColorGradient = EngineCopy.TwoColorGradient(startColor, value);
        }

        /// <summary>No trail points are kept, so there are none to clear.</summary>
        public int positionCount => 0;

        public void Clear() { }

        void ICopiedByHost.CopyTo(object target, Dictionary<object, object> map) =>
            ((TrailRenderer)target).m_ColorGradient = EngineCopy.Gradient(m_ColorGradient);
    }

    /// <summary>Copies of engine values the Instantiate copy would otherwise lose (host-only helper).</summary>
    internal static class EngineCopy
    {
        internal static Gradient Gradient(Gradient source)
        {
            if (source == null) return null;
            var copy = new Gradient { mode = source.mode };
            copy.SetKeys(source.colorKeys, source.alphaKeys);
            return copy;
        }

        internal static Gradient TwoColorGradient(Color start, Color end)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            return g;
        }
    }
}
