namespace QuateVia.game.Logging
{
    /// <summary>
    /// The events of a level's full log.
    /// </summary>
    public enum GameLogEventType
    {
        LevelStart,
        LevelEnd,
        TrialStart,
        TrialEnd,
        ItemSelected,
        TrialSoundStart,
        TrialSoundEnd,
        TrialAnimationEnd
    }
}
