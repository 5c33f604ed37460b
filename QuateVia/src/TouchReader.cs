/*
 * Simulates touches from the mouse and writes up to two Touch samples per frame into static fields
 * that TouchHandler reads. GetTouches runs at most once per frame, guarded by Time.frameCount, and
 * tracks the current pointer in lastTouch, where fingerId 0 means no button is held. On a press or
 * a release it emits two samples, the previous touch and the new one, so both sides of the change
 * are seen; otherwise it emits one sample, Moved or Stationary. TouchChangeObservers receives the
 * array after each fresh read.
 */
using UnityEngine;

using QuateVia.input;

using Touch = QuateVia.input.Touch;

public class TouchReader : MonoBehaviour {

	// touch id should be enough
	internal static Touch[] touches;
	internal static Touch lastTouch;
	internal static int lastHandledFrame = 0;
	// last handled frame, just in case there are 2 update methods
	// and the first one handles the touch data
	internal static Touch[] lastHandledFrameTouches;

	// essentially, touchCount
	internal static int touchCount = 0;

	public delegate void TouchUpdateHandler(Touch[] touches);
	
	public event TouchUpdateHandler TouchChangeObservers;

    public bool touched { get; private set; }

	// Use this for initialization
	void Awake () {
		lastTouch = new Touch (0, TouchPhase.Stationary, Vector2.zero, false);
		touches = new Touch[2];
	}
	
	// Update is called once per frame
	void Update () {
		GetTouches();
	}


	void GetTouches () {
        
		if (lastHandledFrame != Time.frameCount) {
			touchCount = 0;

            touched = false;

			lastHandledFrame = Time.frameCount;

			Vector2 mousePosition = GInput.mousePosition;
			bool mousePressed = GInput.GetMouseButton(0) || GInput.GetMouseButton (1) || GInput.GetMouseButton (2);

	        if (mousePressed) {

	            touched = true;

				// A press starts a new touch whose id is the current frame count, replacing the
				// id-0 hover touch.
				if (lastTouch.fingerId == 0) {
					Touch newTouch = new Touch( lastHandledFrame, TouchPhase.Began, mousePosition, mousePressed );
					touches[0] = lastTouch;
					touches[1] = newTouch;

					lastTouch = newTouch;
					
					touchCount = 2;
				} else {
					lastTouch.phase = PositionChanged(lastTouch.position, mousePosition) ?
						TouchPhase.Moved : TouchPhase.Stationary;
	        
					lastTouch.position = mousePosition;
					touches[0] = lastTouch;
						
					touchCount = 1;
				} 
			} else {
				if (lastTouch.fingerId != 0) {
					touched = true;

					lastTouch.phase = TouchPhase.Ended;
					lastTouch.position = mousePosition;

					// After a release, a new id-0 sample marked Moved tracks the hovering mouse.
					Touch newTouch = new Touch( 0, TouchPhase.Moved, mousePosition, mousePressed );

					touches[0] = lastTouch;
					touches[1] = newTouch;

					lastTouch = newTouch;

					touchCount = 2;
				}
				else {
					lastTouch.phase = PositionChanged(lastTouch.position, mousePosition) ? 
						TouchPhase.Moved : TouchPhase.Stationary;
	                // Only an idle mouse that has not moved leaves touched false.
	                touched = lastTouch.phase != TouchPhase.Stationary;

					lastTouch.position = mousePosition;
					touches[0] = lastTouch;
					
					touchCount = 1;
				}
			}
			lastHandledFrameTouches = touches;

			if (TouchChangeObservers != null) {
				TouchChangeObservers(touches);
			}
		} else {
			// A second call in the same frame keeps the samples already read.
			touches = lastHandledFrameTouches;
		}

	}

    bool PositionChanged(Vector2 v1, Vector2 v2){
        // A squared distance over 0.001 means moves under about 0.03 pixels count as stationary.
        return Vector2.SqrMagnitude(v1 - v2) > 0.001f;
    }

}
