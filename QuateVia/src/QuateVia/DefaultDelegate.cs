/*
 * A callback with no arguments and no result, used for trial events.
 */
namespace QuateVia
{
    public delegate void DefaultDelegate();
}
