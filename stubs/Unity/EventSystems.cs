// Stand-in for UnityEngine.EventSystems: pointer handlers, event data, ExecuteEvents and a
// raycast over the active objects' rects.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public class EventSystem
    {
        private static EventSystem instance;

        /// <summary>
        /// Made on first use; in Unity this is null until the scene holds an EventSystem.
        /// </summary>
        public static EventSystem current => instance ?? (instance = new EventSystem());

        /// <summary>
        /// The active objects with a pointer handler whose rect holds the pointer, front-most
        /// (last drawn) first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<GameObject> hits = new List<GameObject>();
            foreach (GameObject root in Player.Roots())
                Collect(root, eventData.position, hits);
            for (int i = hits.Count - 1; i >= 0; i--)
                raycastResults.Add(new RaycastResult { gameObject = hits[i] });
        }

        private static void Collect(GameObject go, Vector2 point, List<GameObject> hits)
        {
            if (!go.activeInHierarchy) return;
            // Only objects with a handler component are hit, and any rect counts; Unity's
            // raycaster hits graphics that are raycast targets, handler or not.
            if (go.GetComponent<IEventSystemHandler>() != null && ((RectTransform)go.transform).Holds(point)) hits.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, point, hits);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);

        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);

        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);

        /// <summary>Calls the function on every component of the object that handles T.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Disabled components are called too; Unity skips handlers that are not active and
            // enabled.
            T[] handlers = target.GetComponents<T>();
            foreach (T handler in handlers) functor(handler, eventData);
            return handlers.Length > 0;
        }

        /// <summary>The object itself or its nearest parent with a component that handles T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root?.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() != null) return t.gameObject;
            return null;
        }
    }
}
