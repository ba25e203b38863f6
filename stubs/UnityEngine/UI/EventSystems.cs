// Stand-in for UnityEngine.EventSystems' pointer event data and handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>
    /// Holds only a position field, unlike Unity's PointerEventData, which derives from
    /// BaseEventData and is constructed from an EventSystem.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position;
    }
}
