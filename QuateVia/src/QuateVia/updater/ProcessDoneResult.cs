/*
 * The ways a long process, such as the update download, can end.
 */
namespace QuateVia.updater
{
    public enum ProcessDoneResult
    {
        COMPLETE,
        ERROR,
        CANCEL
    }
}
