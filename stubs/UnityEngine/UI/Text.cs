// Stand-in for Unity's UnityEngine.UI.Text (plain engine replacement; no Unity code).
namespace UnityEngine.UI
{
    /// <summary>A UI label: its text and size are kept (no font, no drawing); the host lists it as screen text.</summary>
    public class Text : MaskableGraphic, IVisibleText
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;
        [field: SerializeField] public int fontSize { get; set; } = 14;

        /// <summary>The font asset (kept only; nothing is drawn).</summary>
        public Font font
        {
            get => m_Font;
            set => m_Font = value;
        }

        /// <summary>The shown string (null is kept as empty, as Unity does).</summary>
        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        string IVisibleText.VisibleText => color.a > 0f ? m_Text : null;
    }
}
