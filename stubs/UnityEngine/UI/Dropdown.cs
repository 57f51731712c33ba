// Stand-in for Unity's UnityEngine.UI.Dropdown (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A choice among options: value is the chosen index; a new choice raises onValueChanged and shows its text in captionText (the list is never opened; the host chooses with UIHost.Choose).</summary>
    public class Dropdown : Selectable
    {
        /// <summary>One entry of the list.</summary>
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }

            public OptionData(string text) { m_Text = text; }

            public OptionData(Sprite image) { m_Image = image; }

            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }

            public Sprite image
            {
                get => m_Image;
                set => m_Image = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [NonSerialized] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        /// <summary>The object shown as the open list (never opened here).</summary>
        public RectTransform template
        {
            get => m_Template;
            set => m_Template = value;
        }

        public Text captionText
        {
            get => m_CaptionText;
            set { m_CaptionText = value; RefreshShownValue(); }
        }

        public List<OptionData> options
        {
            get => m_Options;
            set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>The chosen index, clamped to the options; a new index raises onValueChanged (nothing happens while there are no options).</summary>
        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        private void Set(int input, bool notify)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (notify) m_OnValueChanged.Invoke(m_Value);
        }

        /// <summary>Shows the chosen option's text in captionText.</summary>
        public void RefreshShownValue()
        {
            OptionData data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            if (m_CaptionText != null) m_CaptionText.text = data?.text ?? "";
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
