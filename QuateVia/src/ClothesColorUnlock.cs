using QuateVia;
using QuateVia.player;
using UnityEngine;

/// <summary>
/// Unlocks clothes coloring, after the player has acquired the card from the map
/// Color of the card is read from <see cref="CardIconColor"/> component, where
/// the color is set
/// </summary>
public class ClothesColorUnlock : BaseColorUnlockBehaviour
{
    /// <inheritdoc />
    public override bool Use()
    {
        // Plays the unlock effect. Its return value is ignored and this always reports success.
        base.Use();
        
        //Unlock is called with the prefab ID as string, which is the same as the color name, 
        //as the cards have the same names as the colors
        PlayerHandler.CurrentPlayer.avatarColors.UnlockClothesColor(Card.prefabID);

        return true;
    }
}
