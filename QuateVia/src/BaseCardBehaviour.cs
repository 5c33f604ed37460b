using UnityEngine;

/// <summary>
/// Base behaviour for cards which influence the current mission, playing games (for example,
/// a card that gives the player a head start by six words of what is supposed to be played that day). A behaviour
/// script implementing this base class must be placed on the same game object as <see cref="Card"/>.
/// </summary>
[RequireComponent(typeof(Card))]
public abstract class BaseCardBehaviour: MonoBehaviour
{
    private Card card;
    /// <summary>
    /// The card that this behaviour influences
    /// </summary>
    public Card Card
    {
        get
        {
            // Looked up lazily on first access and cached. RequireComponent ensures a Card exists
            // on the same object.
            if (card == null)
            {
                card = GetComponent<Card>();
            }
            return card;
        }
        set { card = value; }
    }

    /// <summary>
    /// Is the card currently able to be activated?
    /// </summary>
    /// <returns>True if the card can be used.</returns>
    public virtual bool CanUse()
    {
        return true;
    }

    /// <summary>
    /// Use the ability that the card gives; it may not actually be possible to use the ability at a current time, see <see cref="CanUse"/>
    /// </summary>
    /// <returns>True if the card was used successfully, false otherwise.</returns>
    public abstract bool Use();

    /// <summary>
    /// Get permanent type of the card
    /// </summary>
    /// <returns><see cref="CardPermanentType"/>permanent type of the card</returns>
    public virtual CardPermanentType GetPermanentType()
    {
        return CardPermanentType.NOT_PERMANENT;
    }

    /// <summary>
    /// Gets the sorting category for cards. Used by the card button prefab to identify the category
    /// </summary>
    /// <returns>Category as a string</returns>
    public string GetSortingCategory()
    {
        // The runtime type name is used, so every card with the same behaviour class shares one
        // category.
        return GetType().Name;
    }

    /// <summary>
    /// Gets the default category of the behaviour. Changes the button animation
    /// </summary>
    /// <returns></returns>
    public abstract CardCategory GetCategory();
}
