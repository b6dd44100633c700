// Stands in for UnityEngine.EventSystems (pointer events and the handler interfaces) of the Unity engine.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector3 worldPosition;
    }

    public class BaseEventData
    {
        /// <summary>
        /// This stub ignores the event system, which Unity's BaseEventData keeps for its input
        /// module and selection.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }
}
