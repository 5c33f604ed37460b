namespace QuateVia.GraphoTools
{
    /// <summary>
    /// The kinds of IGraphoSerializable records.
    /// </summary>
    public enum GraphoSerializableID
    {
        Player = 1
    }
}
