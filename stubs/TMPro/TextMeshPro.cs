// Stand-in for TextMesh Pro's UI text, namespace TMPro (own replacement written from the game's calls).
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A TextMesh Pro text: its string and colour (nothing is drawn). The host lists it as screen text, rich-text tags left out.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class TMP_Text : MaskableGraphic, IVisibleText
    {
        private static readonly Regex s_Tag = new Regex(@"</?[A-Za-z#/][^<>]*>");

        [SerializeField] private string m_text = "";

        /// <summary>The string shown (rich-text tags such as &lt;size=143%&gt; included; null kept as empty).</summary>
        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        string IVisibleText.VisibleText => string.IsNullOrEmpty(m_text) || color.a <= 0f ? null : s_Tag.Replace(m_text, "");
    }

    /// <summary>A TextMesh Pro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
