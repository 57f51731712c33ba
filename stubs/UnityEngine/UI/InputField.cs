// Stand-in for Unity's UnityEngine.UI.InputField (plain engine replacement; no Unity code).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A text entry: text is kept; a change raises onValueChanged, the end of typing raises onEndEdit (the host types with UIHost.Type).</summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private Text m_TextComponent;
        [NonSerialized] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        /// <summary>The Text that shows the entry (kept in step with text).</summary>
        public Text textComponent
        {
            get => m_TextComponent;
            set { m_TextComponent = value; if (value != null) value.text = m_Text; }
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        private void SetText(string input, bool notify)
        {
            string v = input ?? "";
            if (v == m_Text) return;
            m_Text = v;
            if (m_TextComponent != null) m_TextComponent.text = v;
            if (notify) m_OnValueChanged.Invoke(v);
        }

        /// <summary>Ends an edit as the player leaving the field does: raises onEndEdit with the text.</summary>
        internal void EndEdit() => m_OnEndEdit.Invoke(m_Text);
    }
}
