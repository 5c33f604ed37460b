// Stands in for the engine's physics as plain geometry: Bounds, Ray, Plane, colliders and raycasts (3D and 2D), Rigidbody motion, joints as settings, LayerMask, GeometryUtility.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public void Encapsulate(Vector3 p)
        {
            SetMinMax(new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z)),
                new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z)));
        }
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }
        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }

    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a) { }
        public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    static class Geometry
    {
        // Ray against the box [lo, hi] from outside: the entry distance and the entry face's normal.
        internal static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float t, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { t = 0f; return false; }
                    continue;
                }
                float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                var n = Vector3.zero;
                n[i] = d[i] > 0 ? -1f : 1f;
                if (a > b) { float s = a; a = b; b = s; }
                if (a > tmin) { tmin = a; normal = n; }
                tmax = Mathf.Min(tmax, b);
            }
            t = tmin;
            return tmin <= tmax && tmin >= 0f;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public abstract Bounds bounds { get; }
        public abstract bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }
        // Tested in the box's own space: the affine map keeps the distance along the ray.
        public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            var o = transform.InverseTransformPoint(ray.origin);
            var d = transform.InverseTransformVector(ray.direction);
            if (!Geometry.Slab(o, d, center - size * 0.5f, center + size * 0.5f, out float t, out Vector3 n) || t > maxDistance) return false;
            hit = new RaycastHit { distance = t, point = ray.GetPoint(t), normal = transform.TransformDirection(n), collider = this };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f);
        public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            Vector3 c = transform.TransformPoint(center), m = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(m, ray.direction), q = m.sqrMagnitude - r * r;
            if (q <= 0f || b > 0f || b * b - q < 0f) return false;
            float t = -b - Mathf.Sqrt(b * b - q);
            if (t > maxDistance) return false;
            var p = ray.GetPoint(t);
            hit = new RaycastHit { distance = t, point = p, normal = (p - c).normalized, collider = this };
            return true;
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public const int DefaultRaycastLayers = ~4;

        static IEnumerable<Collider> Colliders(int mask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        // Every hit, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (c.Raycast(ray, out RaycastHit h, maxDistance)) list.Add(h);
            // Unity gives RaycastAll hits in no set order, while this stub sorts them by distance.
            return list.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1f, drag, angularDrag = 0.05f;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// Sets the transform at once, while Unity applies MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        /// <summary>
        /// Changes the velocity at once, also on kinematic bodies, and scales Force and
        /// Acceleration by Time.deltaTime; Unity gathers forces for the next physics step, scales
        /// them by the fixed time step and has them do nothing on kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            velocity += mode == ForceMode.Force ? f / mass * Time.deltaTime : mode == ForceMode.Impulse ? f / mass : mode == ForceMode.Acceleration ? f * Time.deltaTime : f;
        }

        // Plain motion: gravity, drag and the configurable joints' x and y drives change the velocity, which moves
        // the body; the angular velocity turns it.
        internal void Step(float dt)
        {
            if (isKinematic || dt <= 0f) return;
            if (useGravity) velocity += Physics.gravity * dt;
            // Only xDrive and yDrive act, and zDrive and breakForce are never read, whereas Unity
            // also applies the z drive and breaks a joint that passes its breakForce.
            foreach (var j in GetComponents<ConfigurableJoint>())
            {
                if (j.connectedBody == null) continue;
                var d = j.connectedBody.transform.TransformPoint(j.connectedAnchor) - transform.TransformPoint(j.anchor);
                velocity.x += Drive(j.xDrive, d.x, velocity.x) / mass * dt;
                velocity.y += Drive(j.yDrive, d.y, velocity.y) / mass * dt;
            }
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + angularDrag * dt);
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }

        // A drive's force on one axis: the spring over the distance less the damper on the speed, capped at maximumForce.
        static float Drive(JointDrive drive, float distance, float speed) =>
            Mathf.Clamp(drive.positionSpring * distance - drive.positionDamper * speed, -drive.maximumForce, drive.maximumForce);
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public struct JointDrive
    {
        public float positionSpring, positionDamper, maximumForce;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, connectedAnchor;
        public float breakForce = Mathf.Infinity;
    }
    public class ConfigurableJoint : Joint
    {
        public JointDrive xDrive, yDrive, zDrive;
    }
    public abstract class Collider2D : Component
    {
        public bool enabled = true;
        public Vector2 offset;
        public abstract bool Raycast(Ray ray, out float distance);
    }

    // A rectangle in the object's xy plane at its z.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override bool Raycast(Ray ray, out float distance)
        {
            var o = transform.InverseTransformPoint(ray.origin);
            var d = transform.InverseTransformVector(ray.direction);
            distance = 0f;
            if (Mathf.Abs(d.z) < 1e-12f) return false;
            distance = -o.z / d.z;
            var p = o + d * distance;
            return distance >= 0f && Mathf.Abs(p.x - offset.x) <= size.x * 0.5f && Mathf.Abs(p.y - offset.y) <= size.y * 0.5f;
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            var best = new RaycastHit2D { distance = Mathf.Infinity };
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Raycast(ray, out float t) && t <= distance && t < best.distance)
                    best = new RaycastHit2D { collider = c, distance = t, point = ray.GetPoint(t) };
            if (best.collider == null) best.distance = 0f;
            return best;
        }
    }

    /// <summary>
    /// A fixed table of layer names, with no value field or int conversion, unlike Unity's
    /// LayerMask, whose names come from the project settings.
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "GUI" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layers) => layers.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var planes = new Plane[6];
            CalculateFrustumPlanes(camera, planes);
            return planes;
        }
        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
        {
            Vector3 Far(float x, float y) { return camera.ViewportToWorldPoint(new Vector3(x, y, camera.farClipPlane)); }
            Vector3 Near(float x, float y) { return camera.ViewportToWorldPoint(new Vector3(x, y, camera.nearClipPlane)); }
            var t = camera.transform;
            planes[0] = new Plane(Near(0, 0), Far(0, 1), Far(0, 0));
            planes[1] = new Plane(Near(1, 0), Far(1, 0), Far(1, 1));
            planes[2] = new Plane(Near(0, 0), Far(0, 0), Far(1, 0));
            planes[3] = new Plane(Near(0, 1), Far(1, 1), Far(0, 1));
            planes[4] = new Plane(t.forward, t.position + t.forward * camera.nearClipPlane);
            planes[5] = new Plane(-t.forward, t.position + t.forward * camera.farClipPlane);
            for (int i = 0; i < 4; i++)
                if (planes[i].GetDistanceToPoint(t.position + t.forward * (camera.nearClipPlane + camera.farClipPlane) / 2) < 0)
                    planes[i] = new Plane(-planes[i].normal, -planes[i].distance);
        }
    }
}
