/*
 * Holds one pointer sample: an id, a Unity TouchPhase, a screen position and whether a mouse
 * button was held; ToString prints all four.
 */
using UnityEngine;

namespace QuateVia.input
{
public struct Touch
{
	public int fingerId;
	public TouchPhase phase;

	public Vector2 position;
	public bool mousePressed;

	public Touch (int id, TouchPhase phase, Vector2 position, bool mousePressed)
	{
		fingerId = id;
		this.phase = phase;
		this.position = position;
		this.mousePressed = mousePressed;
	}

	public override string ToString ()
	{
		return "fingerId: "+fingerId + ", phase: "+phase + ", position: "+position + ", mouse pressed: " + mousePressed;
	}
}

}
