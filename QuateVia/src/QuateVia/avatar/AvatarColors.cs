using QuateVia.player;

namespace QuateVia.avatar
{
    /// <summary>
    /// The avatar colours a player has unlocked, kept in the player's progress.
    /// </summary>
    public class AvatarColors
    {
        private readonly PlayerProgress progress;

        public AvatarColors(PlayerProgress progress)
        {
            this.progress = progress;
        }

        /// <summary>
        /// Unlocks the clothes colour of that name (a colour card's prefab ID).
        /// </summary>
        public void UnlockClothesColor(string colorName)
        {
            progress.AddToList(ProgressID.unlockedClothesColors, colorName, true);
        }
    }
}
