/*
 * The press-down kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseDownEvent : MouseEvent
    {
    }
}
