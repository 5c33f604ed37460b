namespace QuateVia
{
    /// <summary>
    /// The update channels of the update server; a member's name is its file name there.
    /// </summary>
    public enum UpdateChannel
    {
        stable,
        beta
    }
}
