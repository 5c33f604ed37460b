/*
 * A callback with no result that takes one bool argument.
 */
namespace QuateVia
{
    public delegate void BoolDelegate(bool value);
}
