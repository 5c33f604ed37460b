namespace QuateVia.game
{
    /// <summary>
    /// How much the game logs; each level includes the ones before it.
    /// </summary>
    public enum LoggingLevel
    {
        None,
        MiniLogs,
        FullLogs
    }
}
