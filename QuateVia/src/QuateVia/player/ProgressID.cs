namespace QuateVia.player
{
    /// <summary>
    /// The keys of the settings and lists kept in a player's progress; the numbers are saved.
    /// </summary>
    public enum ProgressID : ushort
    {
        /// <summary>
        /// The player's picture as older versions kept it (PNG bytes); now in thumbnail.png.
        /// </summary>
        playerPicture = 1,
        playerTutorial = 2,
        EkapeliMaahanmuuttajaContentLanguage = 3,
        unlockedClothesColors = 4
    }
}
