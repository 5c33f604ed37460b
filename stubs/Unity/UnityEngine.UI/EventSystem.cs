// Stands in for Unity UI's event system (UnityEngine.EventSystems): EventSystem, pointer event data, handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is not kept in this stub; Unity's BaseEventData stores it and
        /// gives access to its current input module and selection.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position, delta, pressPosition;
        public InputButton button;
        public GameObject pointerEnter, pointerPress, pointerDrag, lastPress;
        public bool dragging, eligibleForClick;
        public int clickCount;
        public float clickTime;
        public RaycastResult pointerCurrentRaycast;
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }

    // Reads the left mouse button from Input each frame and sends it to the topmost UI graphic under the mouse.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            // In this stub the most recently enabled system is current and there is no setter; in
            // Unity the earliest enabled system is current, and current can be assigned.
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[systems.Count - 1] : null; }
        }

        public int pixelDragThreshold = 10;
        [NonSerialized] PointerEventData pointer;

        protected override void OnEnable() { systems.Remove(this); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        public bool IsPointerOverGameObject() { return RaycastTop(Input.mousePosition) != null; }

        /// <summary>
        /// This stub reads only the left mouse button, straight from Input. Unity's EventSystem
        /// passes this work to an input module, uses raycasters to find the hits, and also handles
        /// touch and the other buttons.
        /// </summary>
        protected virtual void Update()
        {
            if (current != this) return;
            Vector2 pos = Input.mousePosition;
            var p = pointer ?? (pointer = new PointerEventData(this) { position = pos });
            p.delta = pos - p.position;
            p.position = pos;
            GameObject hit = RaycastTop(pos);
            p.pointerCurrentRaycast = new RaycastResult { gameObject = hit, screenPosition = pos };

            if (Input.GetMouseButtonDown(0))
            {
                p.pressPosition = pos;
                p.delta = Vector2.zero;
                p.eligibleForClick = true;
                p.dragging = false;
                GameObject press = ExecuteHierarchy<IPointerDownHandler>(hit, h => h.OnPointerDown(p)) ?? Handler<IPointerClickHandler>(hit);
                float now = Time.unscaledTime;
                p.clickCount = press == p.lastPress && now - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
                p.clickTime = now;
                p.pointerPress = p.lastPress = press;
                p.pointerDrag = Handler<IDragHandler>(hit);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
                if (p.pointerPress != null && p.pointerPress == Handler<IPointerClickHandler>(hit) && p.eligibleForClick)
                    Execute<IPointerClickHandler>(p.pointerPress, h => h.OnPointerClick(p));
                p.eligibleForClick = false;
                p.pointerPress = null;
                if (p.pointerDrag != null && p.dragging) Execute<IEndDragHandler>(p.pointerDrag, h => h.OnEndDrag(p));
                p.pointerDrag = null;
                p.dragging = false;
            }

            // Enter/exit go to the objects that handle them, so moving within one button sends nothing.
            GameObject oldEnter = Handler<IPointerExitHandler>(p.pointerEnter), newEnter = Handler<IPointerEnterHandler>(hit);
            // Exit and enter go to one handler each here; Unity sends them to every handler on the
            // parents up to the common parent of the old and new objects.
            if (p.pointerEnter != hit)
            {
                if (oldEnter != newEnter) Execute<IPointerExitHandler>(oldEnter, h => h.OnPointerExit(p));
                p.pointerEnter = hit;
                if (oldEnter != newEnter) Execute<IPointerEnterHandler>(newEnter, h => h.OnPointerEnter(p));
            }

            if (p.pointerDrag != null && p.IsPointerMoving())
            {
                float limit = pixelDragThreshold;
                if (!p.dragging && (p.pressPosition - p.position).sqrMagnitude >= limit * limit)
                {
                    Execute<IBeginDragHandler>(p.pointerDrag, h => h.OnBeginDrag(p));
                    p.dragging = true;
                }
                if (p.dragging)
                {
                    // A drag that starts on something other than the pressed object cancels the press.
                    if (p.pointerPress != p.pointerDrag)
                    {
                        Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
                        p.eligibleForClick = false;
                        p.pointerPress = null;
                    }
                    Execute<IDragHandler>(p.pointerDrag, h => h.OnDrag(p));
                }
            }
        }

        static bool Receives<T>(Component c)
        {
            return c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);
        }

        // Sends to every component of go that handles T (ExecuteEvents.Execute).
        static void Execute<T>(GameObject go, Action<T> f) where T : IEventSystemHandler
        {
            if (go == null) return;
            foreach (var c in go.GetComponents<Component>())
                if (Receives<T>(c)) f((T)(object)c);
        }

        // The first object from go up its parents that handles T (ExecuteEvents.GetEventHandler).
        static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                foreach (var c in t.GetComponents<Component>())
                    if (Receives<T>(c)) return t.gameObject;
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> f) where T : IEventSystemHandler
        {
            GameObject h = Handler<T>(go);
            Execute(h, f);
            return h;
        }

        // Screen-space overlay canvases (no camera) draw over camera canvases; then higher camera depth,
        // higher root canvas sortingOrder, and last in hierarchy order win.
        static GameObject RaycastTop(Vector2 pos)
        {
            // Every active Graphic in the scene is tested here, so a canvas needs no
            // GraphicRaycaster; in Unity only canvases with a GraphicRaycaster receive hits.
            GameObject best = null;
            List<float> bestKey = null;
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                Canvas canvas = g.canvas;
                if (!g.raycastTarget || !g.isActiveAndEnabled || canvas == null || g.rectTransform == null) continue;
                Canvas root = canvas.rootCanvas;
                Camera cam = root.renderMode == RenderMode.ScreenSpaceOverlay || root.worldCamera == null && root.renderMode == RenderMode.ScreenSpaceCamera
                    ? null : root.worldCamera != null ? root.worldCamera : Camera.main;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam) || !CanvasGroup.Allows(g.transform, false) || !Valid(g.transform, pos, cam)) continue;
                var key = new List<float> { cam == null ? 1 : 0, cam == null ? 0 : cam.depth, root.sortingOrder };
                int at = key.Count;
                for (Transform t = g.transform; t != null; t = t.parent) key.Insert(at, t.GetSiblingIndex());
                if (best == null || Compare(key, bestKey) >= 0) { best = g.gameObject; bestKey = key; }
            }
            return best;
        }

        // Every enabled ICanvasRaycastFilter on the graphic and its parents must accept the point.
        static bool Valid(Transform t, Vector2 pos, Camera cam)
        {
            for (; t != null; t = t.parent)
                foreach (var f in t.GetComponents<ICanvasRaycastFilter>())
                    if ((!(f is Behaviour b) || b.enabled) && !f.IsRaycastLocationValid(pos, cam)) return false;
            return true;
        }

        static int Compare(List<float> a, List<float> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }
}
