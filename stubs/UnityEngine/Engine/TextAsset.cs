// Stand-in for Unity's UnityEngine.TextAsset (plain engine replacement; no Unity code).
using System.Text;

namespace UnityEngine
{
    /// <summary>A text file asset: its text and bytes. Host: `new TextAsset("contents") { name = "credits" }`.</summary>
    public class TextAsset : Object
    {
        [SerializeField] private string m_Text = "";

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text => m_Text;

        public byte[] bytes => Encoding.UTF8.GetBytes(m_Text);

        public long dataSize => bytes.LongLength;

        public override string ToString() => m_Text;
    }
}
