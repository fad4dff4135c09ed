using System.IO;
using Gardalor.Util;

namespace Gardalor
{
    /// <summary>Deep copies through the binary serialization that the configuration is kept with.</summary>
    public static class ObjectCloner
    {
        public static T DeepClone<T>(T value)
        {
            return ConstructionHelper.CreateNewInstance(value);
        }
    }

    /// <summary>An object written to a local file (the camera tree's exported channels) with its type, and read back.</summary>
    public static class LocalSerializationExtensions
    {
        public static void SerializeForLocalWithType(this Stream stream, object value)
        {
            byte[] bytes = SerializationHelper.Serialize(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static T DeserializeForLocalWithType<T>(this Stream stream)
        {
            return (T)SerializationHelper.Deserialize(stream);
        }
    }
}
