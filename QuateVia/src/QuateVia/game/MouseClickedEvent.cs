/*
 * The click kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseClickedEvent : MouseEvent
    {
    }
}
