using UnityEngine;

/// <summary>
/// Extensions of GameObject that the game's scripts share.
/// </summary>
public static class GameObjectExtensions
{
    public static T AddOrGetComponent<T>(GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Puts a new parent in the object's place, holding its pose, so the object's own local
    /// transform starts from identity. Returns the wrapper.
    /// </summary>
    public static GameObject Wrap(this GameObject gameObject, string name)
    {
        Transform t = gameObject.transform;
        GameObject wrapper = new GameObject(name ?? gameObject.name + " Wrapper");
        Transform w = wrapper.transform;
        w.parent = t.parent;
        w.localPosition = t.localPosition;
        w.localRotation = t.localRotation;
        w.localScale = t.localScale;
        t.parent = w;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        return wrapper;
    }

    /// <summary>
    /// The first T on the object or below it, inactive children included.
    /// </summary>
    public static T GetComponentInChildrenRecursive<T>(this GameObject gameObject) where T : Component
    {
        return gameObject.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// The world bounds of all renderers on and below the object (empty at its position if none).
    /// </summary>
    public static Bounds GetBounds(this GameObject gameObject)
    {
        Bounds bounds = new Bounds(gameObject.transform.position, Vector3.zero);
        bool first = true;
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            if (first)
            {
                bounds = r.bounds;
                first = false;
            }
            else
            {
                bounds.Encapsulate(r.bounds);
            }
        }
        return bounds;
    }

    /// <summary>
    /// Adds a listener of mouse events of type T on the object, giving it an EventDispatcher if it
    /// has none.
    /// </summary>
    public static void AddEventListener<T>(this GameObject gameObject, QuateVia.game.GameEventListener<T> listener) where T : QuateVia.game.MouseEvent
    {
        AddOrGetComponent<EventDispatcher>(gameObject).AddListener(listener);
    }

    public static void RemoveEventListener<T>(this GameObject gameObject, QuateVia.game.GameEventListener<T> listener) where T : QuateVia.game.MouseEvent
    {
        EventDispatcher dispatcher = gameObject.GetComponent<EventDispatcher>();
        if (dispatcher != null)
        {
            dispatcher.RemoveListener(listener);
        }
    }

    /// <summary>
    /// The cameras whose culling mask includes the object's layer; with includeInactive, also
    /// cameras that are disabled or on inactive objects.
    /// </summary>
    public static System.Collections.Generic.List<Camera> RenderingCameras(this GameObject gameObject, bool includeInactive)
    {
        var cameras = new System.Collections.Generic.List<Camera>();
        foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>(includeInactive))
        {
            if ((camera.cullingMask & (1 << gameObject.layer)) != 0 && (includeInactive || camera.enabled))
            {
                cameras.Add(camera);
            }
        }
        return cameras;
    }
}
