namespace QuateVia.adaptation
{
    /// <summary>
    /// The part a trial item plays: a right answer, a wrong one, a word given beforehand, or the
    /// model (the targets in order).
    /// </summary>
    public enum ItemType
    {
        TARGET,
        DISTRACTOR,
        PREVIEW,
        MODEL
    }
}
