namespace QuateVia
{
    /// <summary>
    /// The game's cheats switch.
    /// </summary>
    public static class Ekapeli
    {
        public static bool CheatsEnabled = false;
    }
}
