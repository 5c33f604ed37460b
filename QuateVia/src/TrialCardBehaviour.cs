using QuateVia.ingame;

/// <summary>
/// Base for cards used during the trials of a game
/// </summary>
public abstract class TrialCardBehaviour : BaseCardBehaviour
{
    private BaseTrialGame module;

    /// <summary>
    /// The trial game of the scene, null when none is played
    /// </summary>
    protected BaseTrialGame gameModule
    {
        get { return module != null ? module : (module = FindObjectOfType<BaseTrialGame>()); }
    }

    /// <inheritdoc />
    public override bool CanUse()
    {
        return gameModule != null;
    }

    /// <inheritdoc />
    public override CardCategory GetCategory()
    {
        return CardCategory.INGAME;
    }
}
