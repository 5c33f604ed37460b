/*
 * The over kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseOverEvent : MouseEvent
    {
    }
}
