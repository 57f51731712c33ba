/*
 * Demo payloads: a position request filtered by direction, the position returned, and a results
 * text update.
 */
using UnityEngine;

namespace velbevex.Signaler.Demos.Demo5
{
    public enum Direction
    {
        AnyDirection,
        Up,
        Down
    }

    public struct GetPositionOutput
    {
        public Vector2 outputPosition;
    }

    public struct GetPositionRequest
    {
        public Direction directionFilter;
    }

    public struct UpdateResults
    {
        public string text;
    }
}
