/*
 * Keeps one combined delegate for each MouseEvent type; each Notify call builds a new event of
 * that type carrying the touch, the camera and, for drags, the drag, then invokes that delegate.
 * Drag events report the drag's newest buffered position, and they always pass startedInside as
 * true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using QuateVia.game;

using Touch = QuateVia.input.Touch;

/// <summary>
/// Makes its object receive mouse events: it registers with TouchHandler while it exists and raises
/// the events TouchHandler sends to the listeners added with gameObject.AddEventListener.
/// </summary>
public class EventDispatcher : MonoBehaviour
{
    public bool clickable = true;
    public bool draggingEnabled = true;
    // Screen pixels a press must move along x or y before a drag starts.
    public float dragThresholdDistance = 5f;

    /// <summary>
    /// The key is the event type and the value is a multicast GameEventListener of that same type,
    /// which is why the cast in Raise holds.
    /// </summary>
    readonly Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

    public float DragThresholdDistance
    {
        get { return dragThresholdDistance; }
    }

    void Awake()
    {
        TouchHandler.Instance.Register(this);
    }

    void OnDestroy()
    {
        TouchHandler.Unregister(this);
    }

    public bool IsClickable()
    {
        // Disabling the component stops clicks and drags without dropping its listeners.
        return clickable && enabled;
    }

    public bool IsDraggingEnabled()
    {
        return draggingEnabled && enabled;
    }

    public void AddListener<T>(GameEventListener<T> listener) where T : MouseEvent
    {
        Delegate current;
        // On a missing key current stays null, and Delegate.Combine(null, listener) returns the
        // listener alone.
        listeners.TryGetValue(typeof(T), out current);
        listeners[typeof(T)] = Delegate.Combine(current, listener);
    }

    public void RemoveListener<T>(GameEventListener<T> listener) where T : MouseEvent
    {
        Delegate current;
        if (listeners.TryGetValue(typeof(T), out current))
        {
            // Delegate.Remove returns null once the last listener goes; the key then stays with a
            // null value, which Raise skips.
            listeners[typeof(T)] = Delegate.Remove(current, listener);
        }
    }

    void Raise<T>(Touch touch, Camera camera, bool startedInside = false, TouchHandler.TouchDrag drag = null) where T : MouseEvent, new()
    {
        Delegate current;
        // The null check covers both a type that never got a listener and one whose listeners were
        // all removed.
        if (listeners.TryGetValue(typeof(T), out current) && current != null)
        {
            ((GameEventListener<T>)current)(new T { target = gameObject, touch = touch, camera = camera, startedInside = startedInside, drag = drag });
        }
    }

    // The touch of a drag event: the drag's finger at its last position.
    static Touch DragTouch(TouchHandler.TouchDrag drag, TouchPhase phase)
    {
        CircularBuffer<TouchHandler.TouchDragPosition> last = drag.lastTouchDrags;
        // Index Count - 1 is the newest entry, since index 0 of the buffer is the oldest.
        return new Touch(drag.touchId, phase, last[last.Count - 1].position, phase != TouchPhase.Ended);
    }

    public void NotifyMouseDown(Touch t, Camera camera)
    {
        Raise<MouseDownEvent>(t, camera);
    }

    public void NotifyMouseUp(Touch t, Camera camera)
    {
        Raise<MouseUpEvent>(t, camera);
    }

    public void NotifyMouseClicked(Touch t, Camera camera)
    {
        Raise<MouseClickedEvent>(t, camera);
    }

    public void NotifyMouseEnter(Touch t, bool startedInside, Camera camera)
    {
        Raise<MouseEnterEvent>(t, camera, startedInside);
    }

    public void NotifyMouseOver(Touch t, bool startedInside, Camera camera)
    {
        Raise<MouseOverEvent>(t, camera, startedInside);
    }

    public void NotifyMouseExit(Touch t, bool startedInside, Camera camera)
    {
        Raise<MouseExitEvent>(t, camera, startedInside);
    }

    public void NotifyDragStarted(TouchHandler.TouchDrag drag, Camera camera)
    {
        Raise<MouseDragStartedEvent>(DragTouch(drag, TouchPhase.Moved), camera, true, drag);
    }

    public void NotifyDragMove(TouchHandler.TouchDrag drag, Camera camera)
    {
        Raise<MouseDragUpdateEvent>(DragTouch(drag, TouchPhase.Moved), camera, true, drag);
    }

    public void NotifyDragEnded(TouchHandler.TouchDrag drag, Camera camera)
    {
        // Only the end of a drag gets phase Ended, which also passes false as the touch's last
        // argument.
        Raise<MouseDragEndedEvent>(DragTouch(drag, TouchPhase.Ended), camera, true, drag);
    }
}
