/// <summary>
/// The tutorials a player is shown once; kept in the player's progress list when done.
/// </summary>
public enum TutorialKey
{
    None,
    LevelSelector,
    Avatar,
    Karaoke,
    SentenceForming
}
