namespace QuateVia
{
    /// <summary>
    /// The builds the update server keeps updates for; a member's name is its folder there.
    /// </summary>
    public enum GamePlatform
    {
        unity_windows,
        unity_mac,
        unity_linux
    }
}
