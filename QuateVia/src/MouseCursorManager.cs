/// <summary>
/// The mouse cursor the game shows; TouchHandler sets it from what is under the mouse.
/// </summary>
public static class MouseCursorManager
{
    public enum CursorType
    {
        NONE,
        DEFAULT,
        DEFAULT_CLICK,
        HIGHLIGHT,
        HIGHLIGHT_CLICK
    }

    public static CursorType cursorType = CursorType.DEFAULT;
}
