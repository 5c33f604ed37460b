using UnityEngine;

/// <summary>
/// Launches projectiles on a ballistic path from a point relative to this transform.
/// </summary>
public class Shooter : MonoBehaviour
{
    /// <summary>
    /// A rectangle on the ground (width along x, depth along z) around its centre.
    /// </summary>
    public class ShootingArea
    {
        public Vector3 Center { get; private set; }
        private readonly float width;
        private readonly float depth;

        public ShootingArea(Vector3 center, float width, float depth)
        {
            Center = center;
            this.width = width;
            this.depth = depth;
        }

        public Vector3 RandomPoint()
        {
            return Center + new Vector3(Random.Range(-width, width) / 2, 0, Random.Range(-depth, depth) / 2);
        }
    }

    public GameObject projectilePrefab;
    public float shootingVelocity = 10;
    /// <summary>
    /// Where projectiles leave, in this transform's local space.
    /// </summary>
    public Vector3 relativeShootingPoint;
    /// <summary>
    /// The lower of the two angles that reach the target; otherwise the high arc.
    /// </summary>
    public bool directFire = true;

    /// <summary>
    /// The elevation in radians that takes a projectile from one point to the other at this speed
    /// under gravity; infinite when the target is out of reach.
    /// </summary>
    public static float ShootingAngle(Vector3 from, Vector3 to, float velocity, bool directFire)
    {
        float g = Physics.gravity.magnitude;
        Vector3 d = to - from;
        float y = d.y;
        d.y = 0;
        float x = d.magnitude;
        float v2 = velocity * velocity;
        float root = v2 * v2 - g * (g * x * x + 2 * y * v2);
        if (root < 0)
        {
            return float.PositiveInfinity;
        }
        root = Mathf.Sqrt(root);
        return Mathf.Atan2(directFire ? v2 - root : v2 + root, g * x);
    }

    public GameObject Shoot(ShootingArea area)
    {
        Vector3 start = transform.TransformPoint(relativeShootingPoint);
        Vector3 target = area.RandomPoint();
        float angle = ShootingAngle(start, target, shootingVelocity, directFire);
        if (float.IsInfinity(angle))
        {
            // Out of reach: the widest throw falls as near as it can.
            angle = Mathf.PI / 4;
        }
        Vector3 ground = target - start;
        ground.y = 0;
        Vector3 velocity = (ground.normalized * Mathf.Cos(angle) + Vector3.up * Mathf.Sin(angle)) * shootingVelocity;
        GameObject projectile = Instantiate(projectilePrefab, start, Quaternion.LookRotation(velocity));
        Rigidbody body = projectile.GetComponent<Rigidbody>();
        body.isKinematic = false;
        body.useGravity = true;
        body.velocity = velocity;
        return projectile;
    }
}
