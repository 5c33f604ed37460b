/*
 * Turns the pointer samples from TouchReader into mouse and drag notifications on registered
 * EventDispatchers. Register builds an EventCache for each dispatcher with its colliders,
 * GUITexture, rendering cameras and per-finger tracking state. Each frame, Update asks GetForemost
 * for the dispatcher under each touch, then walks every cache to send enter, over, exit, down, up,
 * click and drag events. GetForemost tests GUITextures through GUILayers first, then raycasts
 * colliders per camera, preferring higher camera depth and then nearer hits. While a modal object
 * is shown, a press and release off the UI notify the modal listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using QuateVia.input;
using QuateVia.ui;

using QuateVia;

using Touch = QuateVia.input.Touch;

public class TouchHandler : Singleton<TouchHandler>
{
	/// <summary>
	/// Capacity of the CircularBuffer of recent positions that each TouchDrag keeps.
	/// </summary>
	const int MAX_TOUCH_DRAGS_TO_SAVE = 4;

	public bool enableInputs = true;

	/// <summary>
	/// Set when the left button goes down off the UI while a modal is shown; a release counts as a
	/// modal click only while this is still set.
	/// </summary>
	bool modalMouseDown = false;
	
	// should be enough for one frame
	struct EventCache
	{
		/// <summary>
		/// EventCache is a struct: a copy read from m_instances shares its lists and dictionary
		/// with the stored entry, but plain fields such as lastUsedCamera reach the list only when
		/// the copy is written back.
		/// </summary>
		public EventDispatcher dispatcher;
		public Collider collider;
		public Collider2D collider2D;
		public GUITexture guiTexture;
		public List<int> touchIdsWhichStartedInsideGameObject; // for MouseDown, MouseUp, Click
		public List<int> touchIdsWhichHoverInsideGameObject; // for MouseEnter and MouseOver
		public Dictionary<int, TouchDrag> touchDrags; // for DragStarted, DragMove and DragEnded
		public Camera[] renderingCameras; // the cameras which render target
		public Camera lastUsedCamera; // used to call the event
		/// <summary>
		/// Components and rendering cameras are looked up only here, when Register creates the
		/// cache.
		/// </summary>
		public EventCache (EventDispatcher ed)
		{
			touchIdsWhichStartedInsideGameObject = new List<int>(2);
			touchIdsWhichHoverInsideGameObject = new List<int>(2);
			touchDrags = new Dictionary<int, TouchDrag>(2);
			lastUsedCamera = null;
			
			dispatcher = ed;
			guiTexture = ed.GetComponent<GUITexture>();
			collider = ed.GetComponent<Collider>();
			collider2D = ed.GetComponent<Collider2D>();
			renderingCameras = ed.gameObject.RenderingCameras(true).ToArray();
		}
	}

	public struct TouchDragPosition
	{
		public Vector3 position;
		public float time;

		public TouchDragPosition (Vector3 position, float time)
		{
			this.position = position;
			this.time = time;
		}
		/// <summary>
		/// IsValid compares position and time against this sentinel, so a sample at the origin at
		/// time 0 also counts as invalid.
		/// </summary>
		public static TouchDragPosition Invalid = new TouchDragPosition(Vector3.zero, 0);
		public bool IsValid(){
			return Invalid.position != position || Invalid.time != time;
		}
	}

	public class TouchDrag {
		public int touchId;
		public TouchDragPosition startedTouchDrag;
		public CircularBuffer<TouchDragPosition> lastTouchDrags;
		public bool isThresholdPassed;

		public TouchDrag (int touchId, TouchDragPosition startedDrag)
		{
			this.touchId = touchId;
			this.startedTouchDrag = startedDrag;
			lastTouchDrags = new CircularBuffer<TouchDragPosition> (MAX_TOUCH_DRAGS_TO_SAVE);
			isThresholdPassed = false;
		}
		/// <summary>
		/// Each axis is tested separately, with the difference truncated to an int first: with
		/// threshold 5, moves of 4.9 in both x and y give 4 and 4 and fail, while 5.2 in x gives 5
		/// and passes.
		/// </summary>
		public bool PassesThreshold(Vector3 position, float threshold){
			return (int)Mathf.Abs(position.x - startedTouchDrag.position.x) >= threshold ||
				(int)Mathf.Abs(position.y - startedTouchDrag.position.y) >= threshold;
		}
		/// <summary>
		/// Positions are queued only once the threshold has been passed, so Update uses this to
		/// hold back the click on release after a real drag.
		/// </summary>
		public bool IsDragged(){
			return lastTouchDrags.Count > 0;
		}
	}
    
    /// <summary>
    /// One EventCache per registered dispatcher, in registration order; GetForemost and Update scan
    /// it linearly for every touch.
    /// </summary>
    private List<EventCache> m_instances;
    private List<GUILayer> guiLayers = new List<GUILayer>();

    /// <summary>
    /// Filled in place by UpdateCameras; only the first allCamerasCount entries are current.
    /// </summary>
    Camera[] allCameras;
    int allCamerasCount;

    /// <summary>
    /// Scratch buffer for the six frustum planes, recomputed for each camera that GetForemost
    /// tests.
    /// </summary>
    Plane[] cameraFrustumPlanes = new Plane[6];

    /// <summary>
    /// Adds the TouchReader whose static touches Update reads each frame.
    /// </summary>
    void Awake() {
        if (m_instances == null)
        {
            m_instances = new List<EventCache>(50);
        }
    	QuateVia.Game.PersistentObject.AddComponent<TouchReader>();

    }


	void Update ()
	{
        // While a modal object is shown, a left press and release that both happen off any UI
        // element count as a click outside the modal.
        if (EventSystem.current != null && GUIHandler.HasModalObject)
        {
            bool mouseUp = false;
            if (!EventSystem.current.IsPointerOverGameObject()){
                if (Input.GetMouseButtonDown(0))
                {
                    modalMouseDown = true;
                }
                else if (Input.GetMouseButtonUp(0) && modalMouseDown)
                {
                    mouseUp = true;
                    modalMouseDown = false;
                }
            }else{
                // mouseup clicking on some other ui should not send click events
                modalMouseDown = false;
            }

            if (mouseUp)
            {
                GUIHandler.NotifyModalObjectListeners();
            }
        }

	    // The modal check above runs before this, so modal listeners are notified even when the
	    // other events are ignored.
	    bool ignore = IgnoreEvents();
		if (!ignore) {
			int touchCount = TouchReader.touchCount;

			if (touchCount > 0 && TouchReader.touches != null) {
				float now = Time.time;

				// if an EventSystem is present and there is touch over it, disable handling
				// touches on game objects
				if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
				{
					// Zeroing the count skips the per-touch loop but, unlike the no-touch branch,
					// keeps all hover, press and drag tracking as it is.
					touchCount = 0;
				}

				for (int i = 0; i < touchCount; ++i) {
				    Touch t = TouchReader.touches[i];

					// reference outside of loop would require separate arrays for
					// 50+ EventCaches for each finger
					TouchDragPosition dragPosition = new TouchDragPosition(t.position, now);
					Camera usedCamera = null;
					// The foremost dispatcher and its camera are found once per touch and shared
					// by every cache in the loop below.
					EventDispatcher foremostObject = GetForemost(t.position, out usedCamera);

					bool startedInsideForemost = false;

					for (int j = 0, l = m_instances.Count; j < l; ++j) {
						EventCache cache = m_instances[j];

						bool startedInside = cache.touchIdsWhichStartedInsideGameObject.Contains(t.fingerId);
						bool hoverInside = cache.touchIdsWhichHoverInsideGameObject.Contains(t.fingerId);
						bool isTarget = cache.dispatcher == foremostObject;
						bool isClickable = cache.dispatcher.IsClickable();
						bool isDraggable = cache.dispatcher.IsDraggingEnabled();
						TouchDrag touchDrag = null;
						if(isDraggable && cache.touchDrags.ContainsKey(t.fingerId)){
							touchDrag = cache.touchDrags[t.fingerId];
						}

						if (isTarget) {
							startedInsideForemost = startedInside;
							// Stored back into m_instances, so events sent once the touch has
							// left the object still get the camera it was last over.
							cache.lastUsedCamera = usedCamera;
							m_instances[j] = cache;
						}


						// On release over the target, hover and press records are cleared and
						// MouseUp is sent, then MouseClicked if no drag positions were queued,
						// then MouseExit. On release elsewhere, an object the touch began on still
						// gets MouseUp but no click.
						if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
							if (isTarget) {
								if (hoverInside) {
									cache.touchIdsWhichHoverInsideGameObject.Remove(t.fingerId);
								}

								if (startedInside) {
									cache.touchIdsWhichStartedInsideGameObject.Remove(t.fingerId);

									if(isClickable){
										cache.dispatcher.NotifyMouseUp(t, cache.lastUsedCamera);
										if(touchDrag == null || ! touchDrag.IsDragged()){
											cache.dispatcher.NotifyMouseClicked(t, cache.lastUsedCamera);
										}
									}
								}
								// Sent on every release over the target, whether or not the touch
								// was recorded as hovering.
								cache.dispatcher.NotifyMouseExit(t, startedInside, cache.lastUsedCamera);
							}
							else if(startedInside){
								cache.touchIdsWhichStartedInsideGameObject.Remove(t.fingerId);
								if(isClickable){
									cache.dispatcher.NotifyMouseUp(t, cache.lastUsedCamera);
								}
							}

							// A drag that never passed the threshold is dropped without DragEnded;
							// one that did gets the release position queued before DragEnded.
							if(isDraggable && touchDrag != null){
								if(touchDrag.isThresholdPassed){
									touchDrag.lastTouchDrags.Enqueue(dragPosition);
									cache.dispatcher.NotifyDragEnded(touchDrag, cache.lastUsedCamera);
								}
								cache.touchDrags.Remove(t.fingerId);
							}
						}else if(t.phase != TouchPhase.Stationary){
							if (isTarget) {
								if (! hoverInside) {
									cache.touchIdsWhichHoverInsideGameObject.Add(t.fingerId);
									cache.dispatcher.NotifyMouseEnter(t, startedInside, cache.lastUsedCamera);
								}
								cache.dispatcher.NotifyMouseOver(t, startedInside, cache.lastUsedCamera);

								// A press is recorded only on the Began sample over the target;
								// entering an object with a button already held gives enter and
								// over events but no MouseDown.
								if (t.phase == TouchPhase.Began && ! startedInside) {
									cache.touchIdsWhichStartedInsideGameObject.Add(t.fingerId);
									if(isClickable){
										cache.dispatcher.NotifyMouseDown(t, cache.lastUsedCamera);
									}
									// if TouchPhase.Began, this shouldn't be happening
									if(isDraggable && touchDrag == null){
										touchDrag = new TouchDrag(t.fingerId, dragPosition);
										cache.touchDrags.Add(t.fingerId, touchDrag);
									}
								}

							}
							else{
								// Leaving the target sends exit once and removes the hover record,
								// so it is not sent again.
								if (hoverInside) {
									cache.touchIdsWhichHoverInsideGameObject.Remove(t.fingerId);
									cache.dispatcher.NotifyMouseExit(t, startedInside, cache.lastUsedCamera);
								}
							}

							// The threshold is measured from the Began position. The sample that
							// crosses it is queued first and sends DragStarted, and later samples
							// send DragMove, even after the touch has left the object.
							if(isDraggable && touchDrag != null){
								if(! touchDrag.isThresholdPassed){
									if(touchDrag.PassesThreshold(dragPosition.position, cache.dispatcher.DragThresholdDistance)){
										touchDrag.isThresholdPassed = true;
										touchDrag.lastTouchDrags.Enqueue(dragPosition);
										cache.dispatcher.NotifyDragStarted(touchDrag, cache.lastUsedCamera);
									}
								}else{
									touchDrag.lastTouchDrags.Enqueue(dragPosition);
									cache.dispatcher.NotifyDragMove(touchDrag, cache.lastUsedCamera);
								}
							}
						}
					}

					// With several touches in one frame, the last one processed decides the
					// cursor.
					ChangeCursor(t, foremostObject, startedInsideForemost);
				}
			}
			else {
				// With no touches, all hover, press and drag state is dropped without exit, up or
				// drag-ended events.
				for (int i = 0; i < m_instances.Count; i++) {
					EventCache cache = m_instances[i];
					cache.touchIdsWhichHoverInsideGameObject.Clear();
					cache.touchIdsWhichStartedInsideGameObject.Clear();
					cache.touchDrags.Clear();
				}
			}
		}
		else {
			// While events are ignored, tracking state is left as it is and only the cursor type
			// changes.
			MouseCursorManager.cursorType = MouseCursorManager.CursorType.NONE;
		}
	}

	/// <summary>
	/// With a button held, HIGHLIGHT_CLICK is shown only if the press began on a clickable foremost
	/// object. With no button held, HIGHLIGHT is shown whenever a clickable object is under the
	/// pointer.
	/// </summary>
	static void ChangeCursor(Touch t, EventDispatcher foremostObject, bool startedInsideForemost){
		if (t.mousePressed) {
				if (foremostObject != null && 
				    foremostObject.IsClickable() &&
				    startedInsideForemost) {
					MouseCursorManager.cursorType = MouseCursorManager.CursorType.HIGHLIGHT_CLICK;
				}
				else {
					MouseCursorManager.cursorType = MouseCursorManager.CursorType.DEFAULT_CLICK;
				}
		}
		else {
			if (foremostObject != null && 
			    foremostObject.IsClickable() ) {
				MouseCursorManager.cursorType = MouseCursorManager.CursorType.HIGHLIGHT;
			}
			else {
				MouseCursorManager.cursorType = MouseCursorManager.CursorType.DEFAULT;
			}
		}
	}

	/// <summary>
	/// True while any touch that began on target is not yet released; false when target is not
	/// registered.
	/// </summary>
	public bool IsPressed(EventDispatcher target){
		for (int i = 0; i < m_instances.Count; i++) {
			EventCache cache = m_instances[i];
			if(cache.dispatcher == target){
				return cache.touchIdsWhichStartedInsideGameObject.Count > 0;
			}
		}
		return false;
	}

    bool IgnoreEvents()
    {
        return GUIHandler.IsEnabled || ! enableInputs;
    }

    /// <summary>
    /// GUITextures hit through any GUILayer win first, lowest z in front, and report no camera.
    /// Only if none is hit are colliders tested per camera, skipping cameras with a target texture
    /// and, while the game is paused, cameras whose culling mask lacks the GUI layer.
    /// </summary>
    EventDispatcher GetForemost(Vector2 mousePosition, out Camera usedCamera)
    {
        EventDispatcher result = null;
		Camera resultCamera = null;

        Vector3 v3 = new Vector3(mousePosition.x, mousePosition.y);

        for (int i = 0; i < m_instances.Count; i++) {
            EventCache cache = m_instances[i];
            GameObject obj = cache.dispatcher.gameObject;
            if (obj.activeSelf) {
                if (cache.guiTexture != null) {
                    for (int j = 0; j < guiLayers.Count; j++) {
                        GUILayer layer = guiLayers[j];

                        if (layer.HitTest(v3) == cache.guiTexture)
                        {
                            // A lower z counts as nearer: of two hit textures at z 1 and z 0, the
                            // second wins.
                            if (result == null || result.transform.position.z > cache.dispatcher.transform.position.z)
                            {
                                result = cache.dispatcher;
								resultCamera = null;
                            }
                        }
                    }
                }
            }
        }
		if (result == null) {

			// allcameras should be AWAKEN so that they should've registered in Caches

			UpdateCameras();
			// Bit for the layer named GUI, used only to filter cameras while the game is paused.
			int guiMask = 1 << LayerMask.NameToLayer("GUI");

			float distance = float.PositiveInfinity;
			for (int c = 0; c < allCamerasCount; c++) {
				Camera camera = allCameras[c];

				// A destroyed camera in the cached array triggers a reload of cameras and GUI
				// layers, and the loop goes on over the refreshed array and count.
				if(camera == null){
					Debug.LogWarning("Need to get cameras again");
					LoadCameras();
					continue;
				}

				// skip rendertextures
				if(camera.targetTexture != null){
					continue;
				}

				// if the game is paused: skip all cameras not rendering UI
				if (QuateVia.Game.Paused) {
					if( (camera.cullingMask & guiMask) == 0 ){
						continue;
					}
				}

				Ray ray = camera.ScreenPointToRay (v3);
				
			    // Gives at most the first 2D collider on this camera's culling layers, so below
			    // only the cache owning that collider can win through 2D.
			    RaycastHit2D hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity, camera.cullingMask);

				// When no 2D collider is hit, this value is not used, because the 2D test below
				// needs hit.collider to be set.
				float distanceToHit = Vector3.Distance(ray.origin, hit.point);

				CameraFrustumPlanes.CalculateFrustumPlanes(camera, ref cameraFrustumPlanes);

				for (int e = 0; e < m_instances.Count; e++) {
					EventCache cache = m_instances[e];

					if(cache.dispatcher.gameObject.activeSelf){
						bool renders = false;

						// Only cameras recorded as rendering this object when it registered may
						// select it.
						for(int c1 = 0, c2 = cache.renderingCameras.Length; c1 < c2; ++c1){
							if(cache.renderingCameras[c1] == camera){
								renders = true;
								break;
							}
						}

						if (renders) {

							RaycastHit hit3d;
							if (cache.collider && cache.collider.Raycast (ray, out hit3d, camera.farClipPlane)) {

								// A higher camera depth wins even when its hit is farther; distances
								// are compared only within one depth. The hit must also lie inside
								// the camera frustum.
								if (result == null || camera.depth > resultCamera.depth || (camera.depth == resultCamera.depth && distance > hit3d.distance)) {
									if(CameraFrustumPlanes.IsInsideFrustum(hit3d.point, cameraFrustumPlanes)){
										distance = hit3d.distance;
										result = cache.dispatcher;
										resultCamera = camera;
									}
								}

							}

							if (cache.collider2D != null && hit.collider != null && hit.collider == cache.collider2D) 
							{
								if (result == null || camera.depth > resultCamera.depth || (camera.depth == resultCamera.depth && distance > distanceToHit)) {
									// The 2D hit point carries only x and y, so the object's own z
									// is used for the frustum test.
									Vector3 rayHit = new Vector3(hit.point.x, hit.point.y, cache.dispatcher.transform.position.z);

									if(CameraFrustumPlanes.IsInsideFrustum(rayHit, cameraFrustumPlanes)){
										distance = distanceToHit;
										result = cache.dispatcher;
										resultCamera = camera;
									}
								}
							}
						}
					}
				}

			}
		}
		// Null when a GUITexture won or nothing was hit.
		usedCamera = resultCamera;
        return result;
    }

	/// <summary>
	/// Fills allCameras in place while it is large enough, else replaces it; allCamerasCount marks
	/// the valid leading entries, so an array of 4 holding 2 cameras leaves entries 2 and 3 stale.
	/// </summary>
	void UpdateCameras(){
		// reAwake all camera beccause using static list allCameras can't decrease count
		if (allCameras == null || allCameras.Length < Camera.allCamerasCount) {
			allCameras = Camera.allCameras;
			allCamerasCount = Camera.allCamerasCount;
		} else {
			allCamerasCount = Camera.GetAllCameras(allCameras);
		}
	}

	/// <summary>
	/// Rebuilds the GUILayer list used by GetForemost's texture pass from the refreshed camera
	/// array.
	/// </summary>
	void LoadCameras(){
		UpdateCameras();
		guiLayers.Clear();

		// need reference to GUILayers for UI
		for (int c = 0; c < allCamerasCount; c++) {
			Camera camera = allCameras[c];
			GUILayer guiLayer = camera.GetComponent<GUILayer>();
			if (guiLayer != null) {
				guiLayers.Add(guiLayer);
			}
		}
	}

    /// <summary>
    /// Cameras are reloaded on each registration so GUILayers of newly added cameras are picked up;
    /// registering a dispatcher twice adds two caches.
    /// </summary>
    public void Register(EventDispatcher target)
    {		
		LoadCameras();
        EventCache entry = new EventCache(target);

        m_instances.Add(entry);
    }

    /// <summary>
    /// Searches from the newest cache back and removes only the first match, so a dispatcher
    /// registered twice needs two calls.
    /// </summary>
    bool UnregisterInternal(EventDispatcher target)
    {
        if (m_instances != null)
        {
            for (int i = Instance.m_instances.Count - 1; i >= 0; i--) {
                EventCache entry = Instance.m_instances[i];
                if (entry.dispatcher == target) {
                    return Instance.m_instances.Remove(entry);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Does nothing when no instance exists or after the game has exited, and returns false in
    /// every case, whatever UnregisterInternal reports.
    /// </summary>
    public static bool Unregister(EventDispatcher target)
    {
        if (instance != null && !QuateVia.Game.Exited)
        {
            instance.UnregisterInternal(target);
        }
        return false;
    }


}
