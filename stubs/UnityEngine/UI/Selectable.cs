// Stand-in for Unity's UnityEngine.UI.Selectable (plain engine replacement; no Unity code).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the controls (Button, Slider, Dropdown, InputField): whether the player may use it.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        /// <summary>True when interactable and no enclosing CanvasGroup forbids interaction.</summary>
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.AllowsInteraction(gameObject);

        /// <summary>Whether a player action reaches this control now: active, enabled and interactable.</summary>
        internal bool CanUse() => IsActive() && IsInteractable();
    }
}
