// Stand-in for Unity's UnityEngine.CanvasGroup (plain engine replacement; no Unity code).
namespace UnityEngine
{
    /// <summary>
    /// Alpha and interaction switches for a UI object and its children. Nothing is drawn: alpha is kept, and the
    /// host treats text under a group of alpha 0 as not shown, selectables under a non-interactable group as not
    /// interactable, and objects under a group that doesn't block raycasts as out of the pointer's reach.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
        [field: SerializeField] public bool ignoreParentGroups { get; set; }

        /// <summary>Opacity, kept in 0..1.</summary>
        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        /// <summary>The alpha seen through this object: the product of the enabled groups above it (to the first that ignores its parents).</summary>
        internal static float EffectiveAlpha(GameObject go)
        {
            float a = 1f;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    a *= g.alpha;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return a;
        }

        /// <summary>Whether the enabled groups above this object (to the first that ignores its parents) allow interaction.</summary>
        internal static bool AllowsInteraction(GameObject go) => AllGroups(go, g => g.interactable);

        /// <summary>Whether the pointer reaches this object: no enabled group above it (to the first that ignores its parents) turns blocksRaycasts off.</summary>
        internal static bool AllowsRaycasts(GameObject go) => AllGroups(go, g => g.blocksRaycasts);

        private static bool AllGroups(GameObject go, System.Func<CanvasGroup, bool> allows)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!allows(g)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }
    }
}
