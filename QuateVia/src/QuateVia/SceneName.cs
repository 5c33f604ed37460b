namespace QuateVia
{
    /// <summary>
    /// The module scenes; each member is the name of its scene.
    /// </summary>
    public enum SceneName
    {
        PlayerSelector,
        PlayerCreation,
        Avatar,
        LevelSelector,
        SelectionDemo,
        Karaoke,
        SentenceForming
    }
}
