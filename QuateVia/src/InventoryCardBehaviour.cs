/// <summary>
/// Base for cards kept in the player's inventory and used from it on the map
/// </summary>
public abstract class InventoryCardBehaviour : BaseCardBehaviour
{
    /// <inheritdoc />
    public override CardCategory GetCategory()
    {
        return CardCategory.MAP;
    }
}
