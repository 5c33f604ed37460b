namespace QuateVia.game.Logging
{
    /// <summary>
    /// A named value logged with an event.
    /// </summary>
    public class LogEventParameter
    {
        public readonly string name;
        public readonly object value;

        public LogEventParameter(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
