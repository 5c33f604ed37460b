namespace QuateVia.levels
{
    /// <summary>
    /// How a level's trials are answered.
    /// </summary>
    public enum TrialType
    {
        Dialog,
        ImageSelection
    }
}
