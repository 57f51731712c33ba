// Stand-in for Unity's UnityEngine.RectOffset, TextAnchor, DrivenTransformProperties and DrivenRectTransformTracker (plain engine replacement; no Unity code).
using System;

namespace UnityEngine
{
    /// <summary>Padding on the four sides of a rectangle.</summary>
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }

        /// <summary>left + right.</summary>
        public int horizontal => m_Left + m_Right;

        /// <summary>top + bottom.</summary>
        public int vertical => m_Top + m_Bottom;
    }

    /// <summary>Where content sits inside its rectangle (upper/middle/lower, left/center/right).</summary>
    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
        MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    /// <summary>The RectTransform properties that a layout component drives.</summary>
    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        All = -1,
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchoredPositionZ = 8,
        Rotation = 16,
        ScaleX = 32,
        ScaleY = 64,
        ScaleZ = 128,
        AnchorMinX = 256,
        AnchorMinY = 512,
        AnchorMaxX = 1024,
        AnchorMaxY = 2048,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        PivotX = 16384,
        PivotY = 32768,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        AnchoredPosition3D = AnchoredPosition | AnchoredPositionZ,
        Scale = ScaleX | ScaleY | ScaleZ,
        AnchorMin = AnchorMinX | AnchorMinY,
        AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax,
        SizeDelta = SizeDeltaX | SizeDeltaY,
        Pivot = PivotX | PivotY
    }

    /// <summary>Records which RectTransform properties a layout drives (an editor aid in Unity; only recorded here).</summary>
    public struct DrivenRectTransformTracker
    {
        private int m_Count;

        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) => m_Count++;
    }
}
