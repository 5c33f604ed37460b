namespace QuateVia.GraphoTools
{
    /// <summary>
    /// A record saved as bytes, telling which kind of record it is.
    /// </summary>
    public interface IGraphoSerializable
    {
        byte[] Serialize();
        void Deserialize(byte[] bytes);
        GraphoSerializableID GetSerializableID();
    }
}
