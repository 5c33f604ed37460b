/*
 * Waiting is the default value, so a new request starts there until its run ends.
 */
namespace QuateVia.http
{
    public enum HTTPRequestState
    {
        Waiting,
        Complete
    }
}
