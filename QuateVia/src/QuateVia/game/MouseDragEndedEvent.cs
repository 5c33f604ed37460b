/*
 * The drag-ended kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseDragEndedEvent : MouseEvent
    {
    }
}
