namespace QuateVia.game.Logging
{
    /// <summary>
    /// The kinds of full log; a log file's name begins with its kind.
    /// </summary>
    public enum GameLogType
    {
        Level,
        Session
    }
}
