// Stand-in for Unity's UnityEngine.Sprite, Texture and Texture2D (plain engine replacement; no Unity code).
namespace UnityEngine
{
    /// <summary>An image asset: size only, no pixels. `new Texture2D(w, h)` makes a blank one.</summary>
    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 1;
        [SerializeField] internal int m_Height = 1;

        public virtual int width { get => m_Width; set => m_Width = value; }

        public virtual int height { get => m_Height; set => m_Height = value; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>A 2D texture: size and a blank pixel answer.</summary>
    public class Texture2D : Texture
    {
        public Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public Color GetPixel(int x, int y) => Color.white;

        public void SetPixel(int x, int y, Color color) { }

        public void Apply() { }

        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };

        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    /// <summary>
    /// A sprite asset: name, the rectangle it takes on its texture, pivot and pixels per unit. `new Sprite()` is a
    /// blank 100x100-pixel placeholder (1x1 unit).
    /// </summary>
    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(50f, 50f);
        [SerializeField] private float m_PixelsPerUnit = 100f;
        [SerializeField] private Vector4 m_Border;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>A sprite over rect of texture; pivot is normalized (0..1) as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f,
                name = texture != null ? texture.name : "Sprite"
            };
        }

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        public Rect textureRect => m_Rect;

        /// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot => m_Pivot;

        public float pixelsPerUnit => m_PixelsPerUnit;

        public Vector4 border => m_Border;

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                var center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
