// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic (plain engine replacement; no Unity code).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the visible UI elements: a colour and whether it catches the pointer. Nothing is drawn.</summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [field: SerializeField] public bool raycastTarget { get; set; } = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        /// <summary>The material it would be drawn with (kept only; null means the default).</summary>
        public virtual Material material
        {
            get => m_Material;
            set => m_Material = value;
        }

        public RectTransform rectTransform => RectTransformOf();
    }

    /// <summary>A graphic that a Mask may clip (no clipping is done).</summary>
    public abstract class MaskableGraphic : Graphic { }
}
