namespace QuateVia
{
    /// <summary>
    /// The game IDs that the code tells apart.
    /// </summary>
    public static class GameID
    {
        public const long Karaikki = 2;
        public const long KARAOKE_DIALOG = 3;
    }
}
