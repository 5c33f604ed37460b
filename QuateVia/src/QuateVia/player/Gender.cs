/*
 * A player's gender; unknown is the enum's default value of zero.
 */
namespace QuateVia.player
{
    public enum Gender
    {
        unknown,
        boy,
        girl
    }
}
