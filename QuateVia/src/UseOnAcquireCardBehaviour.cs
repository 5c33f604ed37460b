using UnityEngine;

/// <summary>
/// Base for cards that are used as soon as the player acquires them, without a button press
/// </summary>
public abstract class UseOnAcquireCardBehaviour : BaseCardBehaviour
{
    private void Start()
    {
        Card.OnCardButtonClicked();
    }

    /// <inheritdoc />
    public override CardCategory GetCategory()
    {
        return CardCategory.MAP;
    }
}
