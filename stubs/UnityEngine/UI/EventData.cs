// Stand-in for Unity's UnityEngine.EventSystems event data (BaseEventData, PointerEventData) (plain engine replacement; no Unity code).
namespace UnityEngine.EventSystems
{
    /// <summary>Data of an event sent to a UI handler; a handler may mark it used.</summary>
    public class BaseEventData
    {
        internal BaseEventData() { }

        public bool used { get; private set; }

        public void Use() => used = true;
    }

    /// <summary>Data of a pointer event (made by UIHost): which button, where, and the objects involved.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        internal PointerEventData() { }

        public InputButton button { get; set; } = InputButton.Left;

        /// <summary>Pointer position (the target's position; there is no screen mapping of UI here).</summary>
        public Vector2 position { get; set; }

        /// <summary>The object under the pointer.</summary>
        public GameObject pointerEnter { get; set; }

        /// <summary>The object that receives the click.</summary>
        public GameObject pointerPress { get; set; }
    }
}
