using UnityEngine;
using QuateVia;
using QuateVia.ingame;
using QuateVia.scene;

/// <summary>
/// Behaviour for cards which categorize as "Level card", a card that the player can use ingame
/// to get a head start. Examples: CardBehaviourDefaultBlafrontHead, CardBehaviourBlafrontHear.
/// </summary>
public abstract class BaseLevelCardBehaviour : BaseCardBehaviour
{
    /// <summary>
    /// To be overridden by the derived classes to provide the action that
    /// can be executed when the Play button is clicked.
    /// </summary>
    /// <returns>An action that will be executed when the button is pressed.</returns>
    /// <seealso cref="CanUse"/>
    protected abstract System.Action LevelStartedAction();

    /// <summary>
    /// Checks if another level card is waiting to be used.
    /// </summary>
    /// <returns>true if no other level card is waiting to be used, false otherwise.</returns>
    public override bool CanUse()
    {
        // Only one level card can be pending at a time, until the active action is cleared.
        if (GameHandler.Instance.ActiveLevelCardAction != null)
        {
            return false;      
        }

        return true;
    }

    /// <summary>
    /// Stores the action set by the derived class using @see BaseLevelCardBehaviour.LevelStartedAction
    /// as the active level card action.
    /// </summary>
    /// <returns>True if the action was taken, false otherwise</returns>
    public override bool Use()
    {
        if (!CanUse())
        {
            return false;
        }

        // The action is created now and stored, then run later when the level starts.
        GameHandler.Instance.ActiveLevelCardAction = LevelStartedAction();
        ErrorLog.LogInfo("Used level card: " + gameObject.name);
        return true;
    }

    /// <inheritdoc />
    public override CardCategory GetCategory()
    {
        return CardCategory.MAP;
    }
}
