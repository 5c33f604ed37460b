namespace QuateVia.files
{
    /// <summary>
    /// A player's data that PlayerDataSaver writes to disk after it changes.
    /// </summary>
    public interface ISaveablePlayerData
    {
        /// <summary>
        /// The loaded player the data belongs to, null when none is.
        /// </summary>
        QuateVia.player.Player GetPlayer();
        byte[] Serialize();
        void SaveToDisk(byte[] bytes);
    }
}
