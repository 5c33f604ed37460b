/*
 * The drag-started kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseDragStartedEvent : MouseEvent
    {
    }
}
