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
                return Deserialize(stream);
        }

        public static object Deserialize(Stream stream)
        {
            return new BinaryFormatter { Binder = new ForwardedTypesBinder() }.Deserialize(stream);
        }

        /// <summary>
        /// Finds the types that a stream names in an assembly that they were forwarded from ([TypeForwardedFrom], e.g.
        /// "Common") among the loaded assemblies.
        /// </summary>
        private sealed class ForwardedTypesBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                try
                {
                    var type = Type.GetType(typeName + ", " + assemblyName);
                    if (type != null)
                        return type;
                }
                catch (IOException)
                {
                }
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var type = assembly.GetType(typeName);
                    if (type != null)
                        return type;
                }
                return null;
            }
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
