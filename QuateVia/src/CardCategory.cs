/// <summary>
/// Where a card is used: on the map or in a game
/// </summary>
public enum CardCategory
{
    MAP,
    INGAME
}
