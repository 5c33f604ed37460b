using UnityEngine;

/// <summary>
/// A camera's six frustum planes (normals pointing inward) and the test of a point against them.
/// </summary>
public static class CameraFrustumPlanes
{
    public static void CalculateFrustumPlanes(Camera camera, ref Plane[] planes)
    {
        planes = GeometryUtility.CalculateFrustumPlanes(camera);
    }

    public static bool IsInsideFrustum(Vector3 point, Plane[] planes)
    {
        for (int i = 0; i < planes.Length; i++)
        {
            if (planes[i].GetDistanceToPoint(point) < 0)
            {
                return false;
            }
        }
        return true;
    }
}
