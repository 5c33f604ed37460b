/*
 * The release kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseUpEvent : MouseEvent
    {
    }
}
