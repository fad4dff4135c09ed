using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

// Object storage of the Dalledor base library (missing from the repository), written from its callers in the Recar2
// engine: a tree of named nodes with attributes, kept as XML. A parameter is a child node whose "Value" attribute
// (or another named attribute) holds the value; values are written in the invariant culture, enums by name.
namespace Dalledor.Storage
{
    [Flags]
    public enum SerializationFlags
    {
        None = 0,
        CommonOnly = 1,
    }

    /// <summary>An object that writes itself into a storage node (items of WriteCollection).</summary>
    public interface ISupportSerialization
    {
        void Save(IObjectStorageWriter writer);
    }

    public interface IObjectStorageWriter
    {
        IObjectStorageWriter BeginChildObject(string name);

        void EndChildObject(IObjectStorageWriter child);

        void WriteAttribute<T>(string name, T value);

        void WriteParameter<T>(string name, T value);

        void WriteParameter<T>(string name, string attributeName, T value);

        void WriteCollection<T>(string name, string itemName, IEnumerable<T> items, Action<IObjectStorageWriter, T> writeItem);

        void WriteCollection<T>(string name, IEnumerable<T> items) where T : ISupportSerialization;
    }

    public interface IObjectStorageReader
    {
        string Name { get; }

        IObjectStorageReader TryGetChildStorage(string name);

        /// <exception cref="InvalidOperationException">The node has no child of that name.</exception>
        IObjectStorageReader GetChildStorage(string name);

        IEnumerable<IObjectStorageReader> GetChildStorages();

        /// <exception cref="InvalidOperationException">The node has no such attribute.</exception>
        T ReadAttribute<T>(string name);

        T TryReadAttribute<T>(string name, T defaultValue);

        /// <exception cref="InvalidOperationException">The node has no such parameter.</exception>
        T ReadParameter<T>(string name);

        T TryReadParameter<T>(string name, T defaultValue);

        T TryReadParameter<T>(string name, string attributeName, T defaultValue);
    }

    /// <summary>A storage node over an XML element.</summary>
    public sealed class XmlObjectStorage : IObjectStorageReader, IObjectStorageWriter
    {
        private const string ValueAttribute = "Value";

        public XmlObjectStorage(XElement element)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
        }

        public XElement Element { get; }

        public string Name => Element.Name.LocalName;

        public IObjectStorageWriter BeginChildObject(string name)
        {
            var child = new XElement(name);
            Element.Add(child);
            return new XmlObjectStorage(child);
        }

        public void EndChildObject(IObjectStorageWriter child)
        {
        }

        public void WriteAttribute<T>(string name, T value) => Element.SetAttributeValue(name, ToText(value));

        public void WriteParameter<T>(string name, T value) => WriteParameter(name, ValueAttribute, value);

        public void WriteParameter<T>(string name, string attributeName, T value)
        {
            var child = new XElement(name);
            child.SetAttributeValue(attributeName, ToText(value));
            Element.Add(child);
        }

        public void WriteCollection<T>(string name, string itemName, IEnumerable<T> items, Action<IObjectStorageWriter, T> writeItem)
        {
            var collection = BeginChildObject(name);
            foreach (var item in items)
                writeItem(collection.BeginChildObject(itemName), item);
        }

        public void WriteCollection<T>(string name, IEnumerable<T> items) where T : ISupportSerialization
        {
            var collection = BeginChildObject(name);
            foreach (var item in items)
                item.Save(collection.BeginChildObject(typeof(T).Name));
        }

        public IObjectStorageReader TryGetChildStorage(string name)
        {
            var child = Element.Element(name);
            return child == null ? null : new XmlObjectStorage(child);
        }

        public IObjectStorageReader GetChildStorage(string name) =>
            TryGetChildStorage(name) ?? throw new InvalidOperationException($"Storage '{Name}' has no child '{name}'.");

        public IEnumerable<IObjectStorageReader> GetChildStorages() => Element.Elements().Select(e => (IObjectStorageReader)new XmlObjectStorage(e)).ToList();

        public T ReadAttribute<T>(string name)
        {
            var attribute = Element.Attribute(name) ?? throw new InvalidOperationException($"Storage '{Name}' has no attribute '{name}'.");
            return FromText<T>(attribute.Value);
        }

        public T TryReadAttribute<T>(string name, T defaultValue)
        {
            var attribute = Element.Attribute(name);
            return attribute == null ? defaultValue : TryFromText(attribute.Value, defaultValue);
        }

        public T ReadParameter<T>(string name) => GetChildStorage(name).ReadAttribute<T>(ValueAttribute);

        public T TryReadParameter<T>(string name, T defaultValue) => TryReadParameter(name, ValueAttribute, defaultValue);

        public T TryReadParameter<T>(string name, string attributeName, T defaultValue)
        {
            var child = TryGetChildStorage(name);
            return child == null ? defaultValue : child.TryReadAttribute(attributeName, defaultValue);
        }

        private static string ToText<T>(T value) =>
            value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;

        private static T TryFromText<T>(string text, T defaultValue)
        {
            try
            {
                return FromText<T>(text);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        private static T FromText<T>(string text)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)Enum.Parse(type, text, true);
            if (type == typeof(TimeSpan))
                return (T)(object)TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(Guid))
                return (T)(object)Guid.Parse(text);
            if (type == typeof(DateTime))
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Reads and writes a storage tree as an XML document with a "Root" element.</summary>
    public static class XmlDataFormat
    {
        private const string RootName = "Root";

        public static void SerializeTo(string fileName, Action<IObjectStorageWriter> save)
        {
            var root = new XElement(RootName);
            save(new XmlObjectStorage(root));
            new XDocument(root).Save(fileName);
        }

        public static void SerializeTo(Stream stream, Action<IObjectStorageWriter> save)
        {
            var root = new XElement(RootName);
            save(new XmlObjectStorage(root));
            new XDocument(root).Save(stream);
        }

        public static void DeserializeFrom(string fileName, Action<IObjectStorageReader> load)
        {
            load(new XmlObjectStorage(XDocument.Load(fileName).Root));
        }

        public static T DeserializeFrom<T>(Stream stream, Func<IObjectStorageReader, T> load)
        {
            return load(new XmlObjectStorage(XDocument.Load(stream).Root));
        }
    }
}
