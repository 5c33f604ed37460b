// Stands in for Unity UI's layout components (LayoutElement, LayoutGroup) and RectTransformUtility.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment;

        public abstract void SetLayoutHorizontal();
        public virtual void SetLayoutVertical() { }

        // The stand-in lays out every frame instead of on layout rebuilds.
        protected virtual void LateUpdate()
        {
            SetLayoutHorizontal();
            SetLayoutVertical();
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        // The rect's world corners go to the screen through cam; with no camera (screen-space overlay)
        // world x/y are screen pixels. The point is inside when it is on the same side of all four edges.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var c = new Vector3[4];
            rect.GetWorldCorners(c);
            bool pos = false, neg = false;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = ToScreen(c[i], cam), b = ToScreen(c[(i + 1) % 4], cam);
                float cross = (b.x - a.x) * (screenPoint.y - a.y) - (b.y - a.y) * (screenPoint.x - a.x);
                if (cross > 0) pos = true;
                else if (cross < 0) neg = true;
            }
            return pos != neg;
        }

        // Where the ray through screenPoint (straight into the screen with no camera) meets the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(screenPoint, Vector3.forward);
            Vector3 n = rect.rotation * Vector3.back;
            float along = Vector3.Dot(ray.direction, n);
            worldPoint = Vector3.zero;
            if (along == 0) return false;
            worldPoint = ray.origin + ray.direction * (Vector3.Dot(rect.position - ray.origin, n) / along);
            return true;
        }

        static Vector2 ToScreen(Vector3 world, Camera cam)
        {
            return cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);
        }
    }
}
