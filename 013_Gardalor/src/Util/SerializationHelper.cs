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

        public static byte[] TrySerialize(this object obj)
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

        /// <summary>An object of an XML file (XmlSerializer); null when the file is missing or cannot be read.</summary>
        public static T TryReadXml<T>(string path) where T : class
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            try
            {
                using (var stream = File.OpenRead(path))
                    return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(stream);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>Writes the object to an XML file (XmlSerializer), replacing it.</summary>
        public static void WriteXml(string path, object obj)
        {
            using (var stream = File.Create(path))
                new System.Xml.Serialization.XmlSerializer(obj.GetType()).Serialize(stream, obj);
        }
    }
}
