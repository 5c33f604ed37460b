/*
 * Turns objects into bytes and back with protobuf-net through an in-memory stream: serializing
 * writes the object and returns the stream's bytes, and deserializing reads a T from the given
 * array.
 */
using System.IO;
using ProtoBuf;

namespace QuateVia.GraphoTools.serialization
{
    /// <summary>
    /// Turns the save contracts (protobuf-net) into bytes and back.
    /// </summary>
    public static class ProtoSerializer
    {
        public static byte[] SerializeProtoObject<T>(T obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.Serialize(stream, obj);
                // ToArray copies only the bytes written.
                return stream.ToArray();
            }
        }

        public static T DeserializeProtoObject<T>(byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return Serializer.Deserialize<T>(stream);
            }
        }
    }
}
