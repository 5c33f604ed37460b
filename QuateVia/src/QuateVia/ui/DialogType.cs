/*
 * Kinds of message dialog; OK is the only kind.
 */
namespace QuateVia.ui
{
    public enum DialogType
    {
        OK
    }
}
