// Stand-in for Unity's UnityEngine.UI layout groups (LayoutGroup, HorizontalLayoutGroup, VerticalLayoutGroup, GridLayoutGroup) (plain engine replacement; no Unity code).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the layout groups: padding, alignment and the child rectangles. The stand-in computes no layout on its
    /// own (nothing calls SetLayoutHorizontal/SetLayoutVertical); the helpers for subclasses work as documented.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [System.NonSerialized] protected DrivenRectTransformTracker m_Tracker;

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        public TextAnchor childAlignment
        {
            get => m_ChildAlignment;
            set => m_ChildAlignment = value;
        }

        protected RectTransform rectTransform => RectTransformOf();

        /// <summary>The active children that have a RectTransform, in sibling order.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform child in transform)
                    if (child is RectTransform rt && child.gameObject.activeInHierarchy) list.Add(rt);
                return list;
            }
        }

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        /// <summary>Where content of the given size starts on an axis (0 = x, 1 = y), from padding and childAlignment.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float available = rectTransform.rect.size[axis];
            float surplus = available - required;
            float alignment = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
        }

        /// <summary>Places a child on an axis: anchored to the left/top, at pos from that edge, with the given size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            Vector2 anchor = rect.anchorMin;
            anchor[axis] = axis == 0 ? 0f : 1f;
            rect.anchorMin = anchor;
            anchor = rect.anchorMax;
            anchor[axis] = axis == 0 ? 0f : 1f;
            rect.anchorMax = anchor;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            Vector2 position = rect.anchoredPosition;
            position[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = position;
        }
    }

    /// <summary>Base of the row and column groups: the spacing between children.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public override void SetLayoutHorizontal() { }

        public override void SetLayoutVertical() { }
    }

    /// <summary>Lays children in a row (fields only; no layout is computed).</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>Lays children in a column (fields only; no layout is computed).</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>Lays children in a grid of cells (fields only; no layout is computed).</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }

        public enum Axis { Horizontal = 0, Vertical = 1 }

        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Corner startCorner { get => m_StartCorner; set => m_StartCorner = value; }

        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }

        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }

        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }

        /// <summary>Columns (FixedColumnCount) or rows (FixedRowCount) of the grid, at least 1.</summary>
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

        public override void SetLayoutHorizontal() { }

        public override void SetLayoutVertical() { }
    }

    /// <summary>Rebuilds layout at once in Unity; the stand-in computes no layout, so this does nothing.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
