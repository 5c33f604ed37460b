/*
 * Subscribes to mouse-down and mouse-clicked events on its own game object in Awake, and keeps the
 * drag-started and drag-ended listeners passed to its setters in fields; SetDragUpdate stores
 * nothing.
 */
using UnityEngine;

using QuateVia.game;

public class MouseDragger : MonoBehaviour {

	GameEventListener<MouseDragStartedEvent> dragStartedListener;
	GameEventListener<MouseDragEndedEvent> dragEndedListener;

	// Use this for initialization
	void Awake () {
		gameObject.AddEventListener<MouseDownEvent>(HandleMouseDown);
		gameObject.AddEventListener<MouseClickedEvent>(HandleMouseClicked);
	}

	void HandleMouseDown(MouseEvent e){
	}
	void HandleMouseClicked(MouseEvent e){
	}

	public void SetDragStarted(GameEventListener<MouseDragStartedEvent> listener){
		dragStartedListener = listener;
	}
	public void SetDragUpdate(GameEventListener<MouseDragUpdateEvent> listener){
		
	}
	public void SetDragEnded(GameEventListener<MouseDragEndedEvent> listener){
		dragEndedListener = listener;
	}
}
