namespace QuateVia.player
{
    /// <summary>
    /// How much a change of a player's data counts: a Normal change earns the player 1 point, a
    /// finished level 10; the others none. Every change is saved to disk.
    /// </summary>
    public enum DataChangeImportance
    {
        Normal,
        LevelFinished,
        DoesNotTriggerSaveToServer
    }
}
