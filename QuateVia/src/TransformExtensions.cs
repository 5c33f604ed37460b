using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// The first descendant with that name, depth first; null when there is none.
    /// </summary>
    public static Transform FindTransformInChildren(this Transform transform, string name)
    {
        foreach (Transform child in transform)
        {
            Transform found = child.name == name ? child : child.FindTransformInChildren(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
