// Stand-in for the Unity engine's event system: UIBehaviour, the pointer handler interfaces and their event data, and the EventSystem's dispatch of the pointer (mouse button 0; touches drive the mouse) once a frame before Update.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        static GameObject pressed;
        static Vector2 last;

        // Called by Engine.Step: down on the topmost object under the pointer that has a handler, drag on it
        // each frame the held pointer moves, up on the same object when released.
        internal static void Process()
        {
            Vector2 position = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                pressed = Hit(position);
                Send<IPointerDownHandler>(position, (h, e) => h.OnPointerDown(e));
            }
            else if (Input.GetMouseButton(0) && (position.x != last.x || position.y != last.y))
                Send<IDragHandler>(position, (h, e) => h.OnDrag(e));
            else if (Input.GetMouseButtonUp(0))
            {
                Send<IPointerUpHandler>(position, (h, e) => h.OnPointerUp(e));
                pressed = null;
            }
            last = position;
        }

        static void Send<T>(Vector2 position, System.Action<T, PointerEventData> call)
        {
            if (pressed == null)
                return;
            var data = new PointerEventData(current) { position = position };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = Hit(position), screenPosition = position };
            foreach (T handler in pressed.GetComponents<T>())
                if (((Behaviour)(object)handler).isActiveAndEnabled)
                {
                    try { call(handler, data); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
        }

        // UI objects first (a root canvas covers the screen, drawn over the world; the last in hierarchy order
        // is on top), then the nearest object whose collider a ray from Camera.main hits.
        static GameObject Hit(Vector2 position)
        {
            GameObject ui = null, world = null;
            float nearest = float.PositiveInfinity;
            Camera camera = Camera.main;
            foreach (GameObject go in Engine.WorldObjects(false))
            {
                if (go.GetComponent<IEventSystemHandler>() == null)
                    continue;
                var rt = go.transform as RectTransform;
                Collider collider = go.GetComponent<Collider>();
                RaycastHit hit;
                if (rt != null && Contains(rt, position))
                    ui = go;
                else if (camera != null && collider != null && collider.Raycast(new Ray(camera.ScreenToWorldPoint(position), Vector3.forward), out hit, float.PositiveInfinity) && hit.distance < nearest)
                {
                    world = go;
                    nearest = hit.distance;
                }
            }
            return ui ?? world;
        }

        // A root canvas's rect is the screen in pixels, its bottom left corner at the screen's (0, 0).
        static bool Contains(RectTransform rt, Vector2 position)
        {
            Transform canvas = rt;
            while (canvas.parent is RectTransform)
                canvas = canvas.parent;
            if (canvas.GetComponent<Canvas>() == null)
                return false;
            Rect screen = ((RectTransform)canvas).rect, r = rt.rect;
            Vector3 p = rt.InverseTransformPoint(canvas.TransformPoint(new Vector3(screen.x + position.x, screen.y + position.y, 0)));
            return p.x >= r.x && p.y >= r.y && p.x <= r.x + r.width && p.y <= r.y + r.height;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }
}
