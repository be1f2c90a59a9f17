// Stand-in for UnityEngine.EventSystems: the pointer event data and handler interfaces. The host's device sends
// the events (HostDevice.Click, Drag) to the first handler up the hierarchy, as Unity's ExecuteEvents does.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData() { }
        public PointerEventData(EventSystem eventSystem) { }

        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance { get; set; }
    }

    public abstract class BaseRaycaster : MonoBehaviour
    {
        public virtual Camera eventCamera { get { return null; } }

        public abstract void Raycast(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> resultAppendList);
    }

    /// <summary>On a camera: finds the colliders under a screen position, nearest first.</summary>
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override Camera eventCamera { get { return GetComponent<Camera>(); } }

        public override void Raycast(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> resultAppendList)
        {
            Camera cam = eventCamera;
            if (cam == null || !cam.enabled) return;
            Ray ray = cam.ScreenPointToRay(eventData.position);
            var hits = new System.Collections.Generic.List<RaycastResult>();
            foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
            {
                var collider = (Collider)found;
                RaycastHit hit;
                if (collider.enabled && collider.Raycast(ray, out hit, float.MaxValue))
                    hits.Add(new RaycastResult { gameObject = collider.gameObject, distance = hit.distance });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            resultAppendList.AddRange(hits);
        }
    }

    /// <summary>Also the scene's input module: each frame it turns the first touch into pointer down, up and click
    /// events on the nearest object its raycasters find under the touch (taps that the host's click and drag commands
    /// deliver themselves are left to them).</summary>
    public class EventSystem : MonoBehaviour
    {
        internal static bool s_hostDeliversEvents;

        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        GameObject m_pressed;
        PointerEventData m_pointer;

        void OnEnable()
        {
            if (current == null) current = this;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }

        void Update()
        {
            if (current == null) current = this;
            if (current != this || s_hostDeliversEvents || Input.touchCount == 0) return;

            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                m_pointer = new PointerEventData { position = touch.position, pressPosition = touch.position };
                m_pressed = RaycastFirst(m_pointer);
                if (m_pressed != null) Handler<IPointerDownHandler>(m_pressed)?.OnPointerDown(m_pointer);
            }
            else if (touch.phase == TouchPhase.Ended && m_pointer != null)
            {
                m_pointer.position = touch.position;
                if (m_pressed != null)
                {
                    Handler<IPointerUpHandler>(m_pressed)?.OnPointerUp(m_pointer);
                    GameObject released = RaycastFirst(m_pointer);
                    IPointerClickHandler click = Handler<IPointerClickHandler>(m_pressed);
                    if (click != null && released != null && click == Handler<IPointerClickHandler>(released)) click.OnPointerClick(m_pointer);
                }
                m_pressed = null;
                m_pointer = null;
            }
            else if (m_pointer != null)
            {
                m_pointer.delta = touch.position - m_pointer.position;
                m_pointer.position = touch.position;
            }
        }

        GameObject RaycastFirst(PointerEventData data)
        {
            var results = new System.Collections.Generic.List<RaycastResult>();
            foreach (Object found in Object.FindObjectsOfType(typeof(BaseRaycaster)))
            {
                var raycaster = (BaseRaycaster)found;
                if (raycaster.isActiveAndEnabled) raycaster.Raycast(data, results);
            }
            results.Sort((a, b) => a.distance.CompareTo(b.distance));
            return results.Count > 0 ? results[0].gameObject : null;
        }

        /// <summary>The handler of that kind on the object or its nearest parent, as Unity's ExecuteEvents finds it.</summary>
        static T Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T handler = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<T>(t.gameObject.m_components), h => !(h is Behaviour b) || b.isActiveAndEnabled);
                if (handler != null) return handler;
            }
            return null;
        }
    }
}
