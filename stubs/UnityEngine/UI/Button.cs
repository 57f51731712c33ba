// Stand-in for Unity's UnityEngine.UI.Button (plain engine replacement; no Unity code).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A clickable control: a left click while active and interactable invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>The event raised by a click (listeners are added at run time).</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [NonSerialized] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!CanUse()) return;
            m_OnClick.Invoke();
        }
    }
}
