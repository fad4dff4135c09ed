/*
 * Holds similarity scores for ordered character pairs, loaded from an embedded XML resource or any
 * object-storage reader and written back by Save. The indexer returns 0 for any pair not stored,
 * or when no dictionary is loaded, so (a, b) and (b, a) are separate entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dalledor.Storage;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет таблицу схожести символов.
    /// </summary>
    internal sealed class CharSimilarityTable : ICharSimilarityTable
    {
        private const string DictionaryStorageName = "Dictionary";

        /// <summary>
        /// Returns null both when the assembly has no resource with that name and when the document
        /// has no CharSimilarityTable child, so callers must handle a null table.
        /// </summary>
        public static CharSimilarityTable LoadFromAssemblyResource(Assembly assembly, string resourceName)
        {
            using(var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if(stream == null)
                    return null;
                return XmlDataFormat.DeserializeFrom(stream, reader =>
                {
                    var childReader = reader.TryGetChildStorage(nameof(CharSimilarityTable));
                    if(childReader != null)
                    {
                        var table = new CharSimilarityTable();
                        table.Load(childReader);
                        return table;
                    }
                    return null;
                });
            }
        }

        /// <summary>
        ///   Возвращает или задает словарь для хранения данных.
        /// </summary>
        private Dictionary<CharSimilarityKey, double>? Dictionary { get; set; }

        /// <summary>
        ///   Возвращает степень схожести заданной пары символов.
        /// </summary>
        public double this[char char1, char char2] => 
            Dictionary != null && Dictionary.TryGetValue(new CharSimilarityKey(char1, char2), out var value) ? value : 0;

        /// <summary>
        ///   Сохраняет таблицу в заданное хранилище.
        /// </summary>
        /// <param name="writer">Абстракция писателя в объектное хранилище.</param>
        public void Save(IObjectStorageWriter writer)
        {
            // With no dictionary nothing is written, and Load turns a missing Dictionary node back
            // into a null dictionary.
            if(Dictionary != null)
            {
                writer.WriteCollection(DictionaryStorageName, "Similarity", Dictionary, (w, kvp) =>
                {
                    // nameof yields "Char1", "Char2" and "Value", the literal names Load reads, so
                    // renaming a key or value property here breaks loading of saved tables.
                    w.WriteAttribute(nameof(kvp.Key.Char1), kvp.Key.Char1);
                    w.WriteAttribute(nameof(kvp.Key.Char2), kvp.Key.Char2);
                    w.WriteAttribute(nameof(kvp.Value), kvp.Value);
                });
            }
        }

        /// <summary>
        ///   Загружает таблицу из заданного хранилища.
        /// </summary>
        /// <param name="reader">Абстракция читателя объектного хранилища.</param>
        public void Load(IObjectStorageReader reader)
        {
            var childNode = reader.TryGetChildStorage(DictionaryStorageName);
            if(childNode != null)
            {
                // Each child node becomes one entry, and ToDictionary throws if two nodes carry
                // the same character pair.
                Dictionary = childNode.GetChildStorages().ToDictionary(
                    node => new CharSimilarityKey(node.ReadAttribute<char>("Char1"), node.ReadAttribute<char>("Char2")),
                    node => node.ReadAttribute<double>("Value"));
            }
            else
            {
                Dictionary = null;
            }
        }
    }
}
