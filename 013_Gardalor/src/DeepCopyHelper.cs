using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Gardalor.Common
{
    /// <summary>A copy of a serializable object and of everything it holds (the editors edit copies of the config's parts).</summary>
    public static class DeepCopyHelper
    {
        public static T DeepCopy<T>(T source)
        {
            if (source == null)
                return default(T);
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
