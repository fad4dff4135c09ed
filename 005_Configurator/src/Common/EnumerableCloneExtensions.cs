using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Configurator
{
    /// <summary>
    /// Deep copies of config objects (the editors' snapshots for Cancel): the items go through their serialized form,
    /// so the copy shares nothing with them; the items' type must be [Serializable]. (The zones' cells are a byte[,],
    /// which the XML serializers do not take: the graph is serialized whole.)
    /// </summary>
    internal static class EnumerableCloneExtensions
    {
        public static List<T> CloneByXmlSerialization<T>(this IEnumerable<T> items)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, items.ToArray());
                stream.Position = 0;
                return ((T[])formatter.Deserialize(stream)).ToList();
            }
        }
    }
}
