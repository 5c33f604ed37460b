/*
 * The exit kind of MouseEvent; it adds no fields.
 */
namespace QuateVia.game
{
    public class MouseExitEvent : MouseEvent
    {
    }
}
