using UnityEngine;

using Touch = QuateVia.input.Touch;

namespace QuateVia.game
{
    /// <summary>
    /// A mouse event on an EventDispatcher's object, raised by TouchHandler.
    /// </summary>
    public class MouseEvent
    {
        public GameObject target;
        public Touch touch;
        // The camera the object was found under; null for a GUITexture hit.
        public Camera camera;
        // Enter, over and exit: the touch was pressed down on this object.
        public bool startedInside;
        // Drag events: the drag with its start and last positions.
        public TouchHandler.TouchDrag drag;
    }
}
