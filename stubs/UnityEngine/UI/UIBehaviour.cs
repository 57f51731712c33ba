// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (plain engine replacement; no Unity code).
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: a behaviour that knows whether it is active.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>True while the component is enabled and its object active in the hierarchy.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;

        /// <summary>The RectTransform of this object (added in place of the Transform where it is missing).</summary>
        internal RectTransform RectTransformOf()
        {
            if (transform is RectTransform rt) return rt;
            return gameObject.AddComponent<RectTransform>();
        }
    }
}
