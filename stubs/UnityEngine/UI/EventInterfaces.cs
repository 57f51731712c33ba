// Stand-in for Unity's UnityEngine.EventSystems handler interfaces (plain engine replacement; no Unity code).
namespace UnityEngine.EventSystems
{
    /// <summary>Marks a component that receives UI events.</summary>
    public interface IEventSystemHandler { }

    /// <summary>Receives a click (press and release on the same object).</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>Receives the pointer entering the object.</summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
