// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem (current, pointer-over-UI state that the host
// or a test sets), BaseEventData and PointerEventData, and the pointer and drag handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentField;
        readonly HashSet<int> pointersOver = new HashSet<int>();

        // The scene's event system; one is made on first use when the scene has none.
        public static EventSystem current
        {
            get
            {
                if (currentField == null) currentField = new GameObject("EventSystem").AddComponent<EventSystem>();
                return currentField;
            }
            set { currentField = value; }
        }

        // Stand-in: the host or a test says whether a pointer (-1 for the mouse, else a touch's fingerId) is over the UI.
        public void SetPointerOverGameObject(int pointerId, bool over)
        {
            if (over) pointersOver.Add(pointerId); else pointersOver.Remove(pointerId);
        }
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId) { return pointersOver.Contains(pointerId); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
