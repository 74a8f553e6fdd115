// Stand-in for the Unity engine (UnityEngine.EventSystems): the pointer-event interfaces, the event
// data, EventTrigger, ExecuteEvents and EventSystem. Nothing is drawn, so nothing is under a
// pointer; a host delivers a click to an object with ExecuteEvents.Click (or EngineLoop.Click):
// pointer down, pointer up and click run on every handler on that object, as the event system does;
// and a drag with ExecuteEvents.Drag.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Camera enterEventCamera { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;
        // The scene's event system; one is made when there is none.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        // Runs the function on every enabled handler of type T on the object; true when one ran.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in target.m_Components.ToArray())
            {
                if (!(c is T handler) || c.m_Destroyed) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try { functor(handler, eventData); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        // A click on the object: pointer down, pointer up, then click. True when a click handler ran.
        public static bool Click(GameObject target)
        {
            if (target == null) return false;
            var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = target } };
            Execute<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            Execute<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            return Execute<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick((PointerEventData)d));
        }

        // A drag on the object from one screen point to another: pointer down, a drag event at each
        // point, the end of the drag, pointer up.
        public static void Drag(GameObject target, Vector2 from, Vector2 to)
        {
            if (target == null) return;
            var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = target }, position = from, pressPosition = from };
            Execute<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            Execute<IDragHandler>(target, data, (h, d) => h.OnDrag((PointerEventData)d));
            data.position = to;
            Execute<IDragHandler>(target, data, (h, d) => h.OnDrag((PointerEventData)d));
            Execute<IEndDragHandler>(target, data, (h, d) => h.OnEndDrag((PointerEventData)d));
            Execute<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp((PointerEventData)d));
        }
    }
}
