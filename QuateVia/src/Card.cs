using UnityEngine;

/// <summary>
/// A card the player holds; its <see cref="BaseCardBehaviour"/> on the same object gives its ability.
/// </summary>
public class Card : MonoBehaviour
{
    /// <summary>
    /// ID of the card's prefab; for colour cards the name of the colour
    /// </summary>
    public string prefabID;

    private CardCategory? category;

    /// <summary>
    /// The card's category, by default the category of its behaviour
    /// </summary>
    public CardCategory Category
    {
        get { return category ?? GetComponent<BaseCardBehaviour>().GetCategory(); }
        set { category = value; }
    }

    /// <summary>
    /// True while the card's effect is on
    /// </summary>
    public bool InUse { get; private set; }

    /// <summary>
    /// Used by the card button prefab: uses the card when its behaviour can be used now.
    /// Trial cards stay in use until they end themselves; the others end at once.
    /// </summary>
    public void OnCardButtonClicked()
    {
        BaseCardBehaviour behaviour = GetComponent<BaseCardBehaviour>();
        if (!behaviour.CanUse() || !behaviour.Use())
        {
            return;
        }
        NotifyUse();
        if (!(behaviour is TrialCardBehaviour))
        {
            NotifyUsingEnded();
        }
    }

    /// <summary>
    /// The card's effect takes place
    /// </summary>
    public void NotifyUse()
    {
        InUse = true;
    }

    /// <summary>
    /// The card's effect has ended; a card that is not permanent is used up and goes away
    /// </summary>
    public void NotifyUsingEnded()
    {
        InUse = false;
        if (GetComponent<BaseCardBehaviour>().GetPermanentType() == CardPermanentType.NOT_PERMANENT)
        {
            Destroy(gameObject);
        }
    }
}
