// Stands in for Unity UI Extensions' FlowLayoutGroup: lays its active children out in rows that wrap at its width.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public class FlowLayoutGroup : LayoutGroup
    {
        public float SpacingX, SpacingY;
        public bool rightToLeft;

        // Children keep their own sizes; rows fill left to right (right to left when set) and are placed
        // in this rect by childAlignment, each child aligned in its row the same way.
        public override void SetLayoutHorizontal()
        {
            Rect area = ((RectTransform)transform).rect;
            var rows = new List<List<RectTransform>>();
            var rowSize = new List<Vector2>();
            foreach (Transform t in transform)
            {
                var child = t as RectTransform;
                var le = t.GetComponent<LayoutElement>();
                if (child == null || !t.gameObject.activeSelf || le != null && le.enabled && le.ignoreLayout) continue;
                Vector2 s = child.rect.size;
                int r = rows.Count - 1;
                if (r < 0 || rowSize[r].x + SpacingX + s.x > area.width)
                {
                    rows.Add(new List<RectTransform> { child });
                    rowSize.Add(s);
                }
                else
                {
                    rows[r].Add(child);
                    rowSize[r] = new Vector2(rowSize[r].x + SpacingX + s.x, Mathf.Max(rowSize[r].y, s.y));
                }
            }
            float h = (int)childAlignment % 3 / 2f, v = (int)childAlignment / 3 / 2f;
            float total = SpacingY * (rows.Count - 1);
            foreach (var s in rowSize) total += s.y;
            float y = area.yMax - (area.height - total) * v;
            for (int r = 0; r < rows.Count; r++)
            {
                float x = area.xMin + (area.width - rowSize[r].x) * h;
                if (rightToLeft) rows[r].Reverse();
                foreach (var child in rows[r])
                {
                    Vector2 s = child.rect.size;
                    float top = y - (rowSize[r].y - s.y) * v;
                    child.localPosition = new Vector3(x + s.x * child.pivot.x, top - s.y * (1 - child.pivot.y), child.localPosition.z);
                    x += s.x + SpacingX;
                }
                y -= rowSize[r].y + SpacingY;
            }
        }
    }
}
