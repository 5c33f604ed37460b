/*
 * Wraps the mouse and key queries of UnityEngine.Input so the game reads its input through one
 * class; each member returns the engine's value unchanged.
 */
using UnityEngine;

/// <summary>
/// The game's input, read from the engine's Input.
/// </summary>
public static class GInput
{
    public static Vector3 mousePosition
    {
        get { return Input.mousePosition; }
    }

    /// <summary>
    /// Button 0 is the left mouse button.
    /// </summary>
    public static bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public static bool GetMouseButtonUp(int button)
    {
        return Input.GetMouseButtonUp(button);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }
}
