/*
 * The drag-update kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseDragUpdateEvent : MouseEvent
    {
    }
}
