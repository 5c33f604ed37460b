using QuateVia.player;
using UnityEngine;

/// <summary>
/// Base logic for unlocking fixed color modifiers 
/// </summary>
[RequireComponent(typeof(CardIconColor))]
public abstract class BaseColorUnlockBehaviour : UseOnAcquireCardBehaviour
{
    /// <summary>
    /// Effect prefab to play when the unlock effect is played
    /// </summary>
    public GameObject unlockEffectPrefab;
    
    /// <inheritdoc />
    public override bool CanUse()
    {
        // Can always be used. Acquiring the card is enough to trigger it.
        return true;
    }

    /// <inheritdoc />
    public override bool Use()
    {
        // With no effect prefab nothing visible happens here. Subclasses still perform their own
        // unlock.
        if (unlockEffectPrefab != null)
        {
            //Find the color from the icon color component
            var colorIcon = GetComponent<CardIconColor>();
            
            //The animation does the unlocking for the color
            GameObject go = Instantiate(unlockEffectPrefab);
            // The prefab must contain a ColorUnlockEffectUGUI in its hierarchy, or this line
            // throws.
            go.GetComponentInChildren<ColorUnlockEffectUGUI>().Color = colorIcon.iconColor;
        }
        return true;
    }

    /// <inheritdoc />
    public override CardPermanentType GetPermanentType()
    {
        return CardPermanentType.PERMANENT_HIDDEN;
    }
}
