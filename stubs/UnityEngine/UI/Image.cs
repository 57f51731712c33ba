// Stand-in for Unity's UnityEngine.UI.Image (plain engine replacement; no Unity code).
namespace UnityEngine.UI
{
    /// <summary>A UI picture: sprite, colour, type and fill are kept (no drawing).</summary>
    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [field: SerializeField] public Type type { get; set; }

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        /// <summary>How much of a Filled image shows, kept in 0..1.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }
}
