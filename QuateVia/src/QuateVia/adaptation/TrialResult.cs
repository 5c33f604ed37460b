namespace QuateVia.adaptation
{
    /// <summary>
    /// How a trial has been answered: not yet, right at once, or wrong at least once.
    /// </summary>
    public enum TrialResult
    {
        None,
        Correct,
        Wrong
    }
}
