/// <summary>
/// Whether a card is used up or stays with the player after use
/// </summary>
public enum CardPermanentType
{
    NOT_PERMANENT,
    PERMANENT_HIDDEN
}
