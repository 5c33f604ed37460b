/*
 * The enter kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseEnterEvent : MouseEvent
    {
    }
}
