using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Gardalor.Util
{
    /// <summary>
    /// Binary serialization of [Serializable] objects, as the client-server protocol and the settings files
    /// carry them. The Try forms return null instead of throwing.
    /// </summary>
    public static class SerializationHelper
    {
        public static byte[] Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static object Deserialize(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
                return new BinaryFormatter().Deserialize(stream);
        }

        public static object Deserialize(Stream stream)
        {
            return new BinaryFormatter().Deserialize(stream);
        }

        public static byte[] TrySerialize(object obj)
        {
            try
            {
                return Serialize(obj);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "SerializationHelper.TrySerialize");
                return null;
            }
        }

        public static object TryDeserialize(byte[] bytes)
        {
            try
            {
                return bytes == null ? null : Deserialize(bytes);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "SerializationHelper.TryDeserialize");
                return null;
            }
        }

        public static object TryDeserializeBase64(string text)
        {
            try
            {
                return string.IsNullOrEmpty(text) ? null : Deserialize(Convert.FromBase64String(text));
            }
            catch (Exception e)
            {
                Logger.LogException(e, "SerializationHelper.TryDeserializeBase64");
                return null;
            }
        }
    }
}
