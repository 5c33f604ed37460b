// Stands in for the engine's Transform and RectTransform: hierarchy, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos, localScl = Vector3.one;
        internal Quaternion localRot = Quaternion.identity;

        internal RectTransform MakeRect()
        {
            var r = new RectTransform { go = go, parentField = parentField, children = children, localPos = localPos, localScl = localScl, localRot = localRot, awake = awake };
            go.comps[0] = r;
            if (!(parentField is null)) parentField.children[parentField.children.IndexOf(this)] = r;
            foreach (var c in children) c.parentField = r;
            destroyed = true;
            return r;
        }

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is null) p = null;
            if (ReferenceEquals(p, parentField)) return;
            Vector3 pos = position, scl = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            if (was != go.activeInHierarchy) EngineHost.Propagate(go, !was, true);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform root => parentField is null ? this : parentField.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public int GetSiblingIndex() => parentField is null ? 0 : parentField.children.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            if (parentField is null) return;
            var l = parentField.children;
            l.Remove(this);
            l.Insert(Mathf.Clamp(i, 0, l.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 position
        {
            get { return parentField is null ? localPos : parentField.TransformPoint(localPos); }
            set { localPos = parentField is null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField is null ? localRot : parentField.rotation * localRot; }
            set { localRot = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentField is null ? localScl : Vector3.Scale(parentField.lossyScale, localScl);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var l = localPos + localRot * Vector3.Scale(localScl, p);
            return parentField is null ? l : parentField.TransformPoint(l);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!(parentField is null)) p = parentField.InverseTransformPoint(p);
            var q = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(q.x, localScl.x), Div(q.y, localScl.y), Div(q.z, localScl.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

        public void Rotate(Vector3 euler, Space space = Space.Self)
        {
            var q = Quaternion.Euler(euler);
            if (space == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void LookAt(Vector3 target, Vector3 worldUp)
        {
            var d = target - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void LookAt(Vector3 target) => LookAt(target, Vector3.up);
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The stub's `anchoredPosition` is simply the local x and y. Unity measures it from the
        /// anchor reference point, so the two agree only when the anchors meet at the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPos; set => localPos = new Vector3(value.x, value.y, localPos.z); }
        /// <summary>
        /// The stub takes the size straight from `sizeDelta` and ignores stretched anchors. Unity
        /// adds the parent's size times the anchor span (`anchorMax` − `anchorMin`) to `sizeDelta`.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        // Bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] c)
        {
            var r = rect;
            c[0] = TransformPoint(new Vector3(r.xMin, r.yMin)); c[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            c[2] = TransformPoint(new Vector3(r.xMax, r.yMax)); c[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
